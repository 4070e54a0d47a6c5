using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using MySqlConnector;
using PrineZo.Properties;

namespace PrineZo;

/// <summary>
/// Starts LorleVel™ with a database it can use, and lets the producer choose another one.
/// </summary>
public static class LocalDatabaseStartup
{
    /// <summary>
    /// Makes sure a database opens before sign-in. Asks which database only when none
    /// opens on its own.
    /// </summary>
    public static bool EnsureReady()
    {
        // In a test run only the sample database may open; the saved connection and every adoption
        // path are skipped.
        if (TestRun.IsActive)
            return OpenTestRun();

        if (SavedConnectionSkipsChooser())
            return true;

        // Adoption can rewrite the placement file or switch the active church, so the saved
        // connection is checked again afterwards instead of trusting the adoption's own answer.
        if (TryAdoptExistingConfiguration() && SavedConnectionSkipsChooser())
            return true;

        // Both splashes are closed before the chooser so it cannot open behind them; the wait lets
        // the sign-in splash finish going away first.
        StartupSplash.Close();
        SignInSplash.CloseAndWait(2000);
        AppLanguage.EnsureSetupChoice(null);
        bool chosen;
        using (FormChooseDatabase chooseDialog = new())
            chosen = OwnedDialog.ShowDialogInFront(null, chooseDialog) == DialogResult.OK;
        // Cancelling the chooser stops startup before sign-in.
        if (!chosen)
            return false;

        // The chooser has just written the connection. Bring the splash back so the
        // open does not look as though the application has halted.
        SignInSplash.Open((Form?)null, "SignInSplash_ConnectingDatabase", 0, SignInSplash.StartupLifetime);
        // OK only means the chooser saved something. This confirms that the saved connection
        // belongs with the church's database and opens now.
        if (SavedConnectionSkipsChooser())
            return true;

        // The splash that was reopened above is closed before returning false, so no window is
        // left showing.
        SignInSplash.CloseAndWait(2000);
        SimpleFileLogger.LogWarning(
            "Database chooser closed with OK, but the saved connection did not open afterwards. "
            + "LorleVel™ stops before sign-in.");
        return false;
    }

    /// <summary>
    /// Starting up without showing the chooser or opening any window.
    /// True when a saved or earlier file opens now.
    /// </summary>
    public static bool TryQuiet()
    {
        // This has the same order as EnsureReady, but it never closes splashes or shows the
        // chooser, so it can run where no window may appear; a sample database that cannot be
        // made is logged, not shown in a message box.
        if (TestRun.IsActive)
        {
            if (TestRunDatabase.Ensure(out string? message)) return true;
            SimpleFileLogger.LogWarning("The test run's sample database could not be opened. " + message);
            return false;
        }

        if (SavedConnectionSkipsChooser())
            return true;

        return TryAdoptExistingConfiguration() && SavedConnectionSkipsChooser();
    }

    /// <summary>
    /// True when the saved connection belongs with the church's own database and that
    /// database answers now. Only those connections skip the choice.
    /// </summary>
    private static bool SavedConnectionSkipsChooser()
    {
        // The placement text, whether the own-server secret file exists and a live open all go to
        // the rule. A connection that opens but does not match the placement still leads to the
        // chooser.
        string placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
        bool ownFile = File.Exists(OwnServerSettings.SecretPath);
        return LocalDatabaseChoice.SkipsDatabaseChooser(placement, ownFile, CanOpenActive());
    }

    /// <summary>True when the saved connection opens right now.</summary>
    public static bool CanOpenActive()
        => TryOpen(ChurchTenantService.Instance.ActiveConnectionString);

    /// <summary>True when this connection opens right now.</summary>
    public static bool CanOpen(string? connectionString)
        => TryOpen(connectionString);

    /// <summary>True when this computer has a database running.</summary>
    public static bool HasLocalDatabaseService()
    {
        try
        {
            using RegistryKey? services = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services");
            if (services is null) return false;
            foreach (string name in services.GetSubKeyNames())
            {
                // The key name is checked first because it is cheap; the display name needs the
                // key to be opened.
                if (LocalDatabaseChoice.IsDatabaseServiceName(name))
                    return true;
                try
                {
                    using RegistryKey? service = services.OpenSubKey(name);
                    if (service?.GetValue("DisplayName") is string display
                        && LocalDatabaseChoice.IsDatabaseServiceName(display))
                        return true;
                }
                catch (Exception) { /* Not every service can be read. Move on. */ }
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not look for a local database service.", ex);
        }

        // Any error while reading the registry also ends here as false. It is logged above and
        // never thrown.
        return false;
    }

    /// <summary>
    /// When the open connection is not the one saved in the local settings, a pending local choice
    /// is dropped. An empty or whitespace saved value always clears it.
    /// </summary>
    public static void NoteOpenedConnection()
    {
        string current = ChurchTenantService.Instance.ActiveConnectionString ?? string.Empty;
        string server = LocalDatabaseSettings.TryReadConnectionString();
        // Ordinal comparison: two strings that differ only in case or spacing count as different
        // connections and clear the pending choice.
        if (!string.IsNullOrWhiteSpace(server)
            && string.Equals(current, server, StringComparison.Ordinal))
            return;
        LocalDatabaseSettings.ClearPending();
    }

    /// <summary>
    /// Starts the local database helper with administrator rights and waits for it
    /// to finish.
    /// </summary>
    public static HelperLaunchResult LaunchElevatedHelper()
    {
        IReadOnlyList<string> folders = HelperSearchFolders();
        string? helper = FindHelperExecutable(folders);
        // Code 6 is kept for "helper not found"; its message lists the folders that were searched.
        if (helper is null)
            return new HelperLaunchResult(6,
                LocalDatabaseChoice.MessageForMissingHelper(folders));

        try
        {
            // The "runas" verb works only with UseShellExecute set to true. Windows then shows the
            // elevation prompt.
            ProcessStartInfo start = new()
            {
                FileName = helper,
                UseShellExecute = true,
                Verb = "runas",
                WorkingDirectory = Path.GetDirectoryName(helper) ?? AppContext.BaseDirectory
            };

            using Process? process = Process.Start(start);
            // Process.Start can return null with shell execute, so no process could be watched;
            // this is reported as the general start failure, code 4.
            if (process is null)
                return Result(4);

            // This blocks the calling thread until the helper exits, so the caller gets the
            // helper's own exit code.
            process.WaitForExit();
            return Result(process.ExitCode);
        }
        catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
        {
            // Native error 1223 means the user declined the elevation prompt. It is reported as
            // code 7, not logged as a failure.
            return Result(7);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not start the local database setup.", ex);
            return Result(4);
        }
    }

    private static HelperLaunchResult Result(int exitCode)
        => new(exitCode, LocalDatabaseChoice.MessageForExitCode(exitCode));

    /// <summary>
    /// The result of trying to start the database helper. ExitCode is 0 when it went
    /// through; otherwise a code that names what happened.
    /// </summary>
    public readonly struct HelperLaunchResult
    {
        public HelperLaunchResult(int exitCode, string statusText)
        {
            ExitCode = exitCode;
            // A null message becomes empty, so callers can show StatusText without checking it.
            StatusText = statusText ?? string.Empty;
        }

        public int ExitCode { get; }
        public string StatusText { get; }
    }

    /// <summary>
    /// The helper sits in a LocalDb folder or next to the program.
    /// </summary>
    public static string? FindHelperExecutable(IEnumerable<string> folders)
    {
        foreach (string folder in folders)
        {
            // Blank entries are skipped, so a list built from unset paths is accepted.
            if (string.IsNullOrWhiteSpace(folder)) continue;
            string candidate = Path.Combine(folder, "SymeVo.exe");
            if (File.Exists(candidate))
                return candidate;
        }
        return null;
    }

    /// <summary>Where to look for the helper, nearest first.</summary>
    public static IReadOnlyList<string> HelperSearchFolders()
    {
        // The order sets the search priority, because FindHelperExecutable returns the first
        // match. The LocalDb subfolders come before the program folders.
        List<string> folders = new();
        string output = AppContext.BaseDirectory;
        // ProcessPath can be null or differ from BaseDirectory, for example when the program runs
        // through a host; both are searched.
        string? executableFolder = Path.GetDirectoryName(Environment.ProcessPath);

        AddFolder(folders, Path.Combine(output, "LocalDb"));
        if (!string.IsNullOrWhiteSpace(executableFolder))
            AddFolder(folders, Path.Combine(executableFolder, "LocalDb"));
        AddFolder(folders, output);
        AddFolder(folders, executableFolder);

        // The project directory comes from the build's assembly metadata. When that entry is
        // absent, only the folders next to the program are searched.
        string? projectDirectory = ProjectDirectoryFromBuild();
        if (!string.IsNullOrWhiteSpace(projectDirectory) && Directory.Exists(projectDirectory))
        {
            string buildRoot = Path.Combine(projectDirectory, "Tools", "SymeVo", "bin");
            foreach (string configuration in new[] { "Debug", "Release" })
            {
                string configurationFolder = Path.Combine(buildRoot, configuration);
                AddFolder(folders, configurationFolder);

                if (Directory.Exists(configurationFolder))
                {
                    // Every subfolder of each configuration is searched, because build outputs can
                    // sit in nested target folders.
                    foreach (string folder in Directory.EnumerateDirectories(
                                 configurationFolder, "*", SearchOption.AllDirectories))
                        AddFolder(folders, folder);
                }
            }
        }

        return folders;
    }

    private static void AddFolder(List<string> folders, string? folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
            return;
        string full;
        try
        {
            // Paths are made full so that the same folder reached by two routes is added only
            // once. A path that GetFullPath rejects is skipped rather than aborting the search.
            full = Path.GetFullPath(folder);
        }
        catch (Exception)
        {
            return;
        }

        // Duplicates are found without regard to case, as paths are on Windows.
        if (folders.Exists(existing => string.Equals(
                existing, full, StringComparison.OrdinalIgnoreCase)))
            return;
        folders.Add(full);
    }

    private static string? ProjectDirectoryFromBuild()
        => typeof(LocalDatabaseStartup).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(attribute => attribute.Key == "ProjectDirectory")
            ?.Value;

    /// <summary>
    /// The program may have been set up before this placement file existed, or placed by
    /// any of the setups before the church's own one. Whatever points at a database that
    /// opens now decides where it lives.
    /// </summary>
    private static bool TryAdoptExistingConfiguration()
    {
        // The order sets precedence: own server, then hosted, then this PC, then saved logins. The
        // first source that opens wins and later ones are never tried.
        try
        {
            if (TryAdoptOwnServerFile()) return true;
            if (TryAdoptHostedFile()) return true;
            if (TryAdoptLocalFile()) return true;
            if (TryAdoptSavedLogins()) return true;
        }
        catch (Exception ex)
        {
            // An exception from any source ends the whole adoption as false; the remaining sources
            // are not tried.
            SimpleFileLogger.LogError("Could not use a database that was already set up.", ex);
        }

        return false;
    }

    private static bool TryAdoptOwnServerFile()
    {
        string? connection = OwnServerSettings.TryReadConnectionString();
        if (!CanOpen(connection))
            return false;

        string? placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
        // The placement is rewritten only when it differs, so a matching file is left as it is.
        if (LocalDatabaseChoice.IsOwnServerChoice(placement))
            return true;

        // Adoption fails if the placement cannot be written, even though the connection opened.
        // Without the file, the chooser check would fail again.
        return LocalDatabaseSettings.WritePlacement("OwnServer");
    }

    private static bool TryAdoptHostedFile()
    {
        string? connection = HostedDatabaseSettings.TryReadConnectionString();
        if (!CanOpen(connection))
            return false;

        string? placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
        if (LocalDatabaseChoice.IsHostedChoice(placement))
            return true;

        return LocalDatabaseSettings.WritePlacement("Hosted");
    }

    private static bool TryAdoptLocalFile()
    {
        string? placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
        // Either a "this PC" placement or the built-in church's local flag is enough to try the
        // local database.
        bool localChoice = LocalDatabaseChoice.IsThisPcChoice(placement)
            || LocalDatabaseSettings.BuiltInChurchUsesLocal();
        if (!localChoice)
            return false;

        string? connection = LocalDatabaseSettings.TryReadConnectionString();
        // When the settings hold no connection string, the secret file is the fallback.
        if (string.IsNullOrWhiteSpace(connection))
            connection = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)?.ToConnectionString();
        if (!CanOpen(connection))
            return false;

        // The placement is written only when it does not already read "Local", ignoring case.
        if (!string.Equals(placement, "Local", StringComparison.OrdinalIgnoreCase)
            && !LocalDatabaseSettings.WritePlacement("Local"))
            return false;
        // Church id 1 is treated here as the built-in church. Its local flag is set once, so a
        // later start can find the local database even without a placement file.
        if (ChurchTenantService.Instance.ActiveTenantId == 1
            && !LocalDatabaseSettings.BuiltInChurchUsesLocal())
            LocalDatabaseSettings.MarkBuiltInChurchUsesLocal();

        return SavedConnectionSkipsChooser();
    }

    /// <summary>
    /// One file can disappear after a reboot while the database it pointed at lives on.
    /// The saved logins keep the work through all of the old copies and the built-in
    /// defaults, with no setup file at all. The church listed for the host named in the
    /// logins becomes the one that opens; when no church is listed for it, the logins
    /// stay the way they were and the main window opens all the same.
    /// </summary>
    private static bool TryAdoptSavedLogins()
    {
        // Any read error leaves all four values empty. The candidate builder then gets empty
        // profile fields instead of an exception.
        ReadUserSettings(out string server, out string database, out string user, out string password);
        List<ExistingDatabaseConfiguration.ChurchLoginFields> churches = new();
        foreach (ChurchTenant church in ChurchTenantService.Instance.ListTenants())
        {
            churches.Add(new ExistingDatabaseConfiguration.ChurchLoginFields
            {
                Id = church.Id,
                Server = church.DatabaseServer ?? string.Empty,
                Database = church.DatabaseName ?? string.Empty,
                User = church.DatabaseUser ?? string.Empty,
                Password = church.DatabasePassword ?? string.Empty,
            });
        }

        IReadOnlyList<ExistingDatabaseConfiguration.SavedLoginCandidate> candidates =
            ExistingDatabaseConfiguration.Candidates(
                ChurchTenantService.Instance.ActiveTenantId,
                1,
                string.Empty,
                string.Empty,
                churches,
                server,
                database,
                user,
                password);

        // Candidates are tried in the order Candidates returns them, and the first that opens and
        // passes the chooser check wins.
        foreach (ExistingDatabaseConfiguration.SavedLoginCandidate candidate in candidates)
        {
            // The machine profile is the place to keep what works now.
            if (string.Equals(candidate.Source, "UserSettings", StringComparison.Ordinal))
            {
                // A profile candidate that fails is skipped; the search moves on to the next one
                // instead of trying it as a church profile.
                if (!TrySaveUserSettings(candidate))
                    continue;
                return true;
            }

            if (TryUseChurchProfile(candidate))
                return true;
        }

        return false;
    }

    private static bool TrySaveUserSettings(ExistingDatabaseConfiguration.SavedLoginCandidate candidate)
    {
        // The candidate's server may carry a port, so it is split into host and port to fit the
        // secret's separate fields.
        ExistingDatabaseConfiguration.SplitHostAndPort(candidate.Server, out string host, out int port);
        OwnServerSecret secret = new()
        {
            TenantId = candidate.ChurchId,
            Server = host,
            Port = port,
            Database = candidate.Database,
            User = candidate.User,
            Password = candidate.Password,
        };
        // The secret is saved only after its own connection string opens, so a failing login never
        // replaces a working file.
        if (!CanOpen(secret.ToConnectionString()))
            return false;
        return OwnServerSettings.TrySaveChoice(secret) && SavedConnectionSkipsChooser();
    }

    private static bool TryUseChurchProfile(ExistingDatabaseConfiguration.SavedLoginCandidate candidate)
    {
        string connection = ChurchTenantService.BuildConnectionString(
            candidate.Server, candidate.Database, candidate.User, candidate.Password);
        if (!CanOpen(connection))
            return false;

        // The church whose logins open becomes the one that opens, unless it is the
        // active one already.
        ChurchTenantService churches = ChurchTenantService.Instance;
        // If switching the church fails, this candidate is given up; the active church stays as it
        // was.
        if (candidate.ChurchId != churches.ActiveTenantId && !churches.TryActivateChurch(candidate.ChurchId))
            return false;

        // Activating the church may already name the right file. Otherwise the placement
        // file is set aside and read again.
        if (SavedConnectionSkipsChooser())
            return true;

        // The placement file is set aside so the refreshed settings follow the newly active church
        // instead of the old placement.
        PrineZoDataFolder.TrySupersede("database-placement.txt");
        LocalDatabaseSettings.Refresh();
        return SavedConnectionSkipsChooser();
    }

    /// <summary>The saved sign-in details for the app, whatever was last kept there.</summary>
    private static void ReadUserSettings(out string server, out string database, out string user, out string password)
    {
        server = string.Empty;
        database = string.Empty;
        user = string.Empty;
        password = string.Empty;
        try
        {
            server = Settings.Default.DatabaseURL ?? string.Empty;
            database = Settings.Default.DatabaseName ?? string.Empty;
            user = Settings.Default.DatabaseUser ?? string.Empty;
            password = Settings.Default.DatabasePassword ?? string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the saved database settings.", ex);
        }
    }

    private static bool OpenTestRun()
    {
        if (TestRunDatabase.Ensure(out string? message))
            return true;

        // Both splashes are closed before the message, so the message is not hidden behind them.
        StartupSplash.Close();
        SignInSplash.CloseAndWait(2000);
        if (!string.IsNullOrWhiteSpace(message))
            OwnedDialog.ShowMessage(message);
        return false;
    }

    private static bool TryOpen(string? connectionString)
    {
        // The one runtime guard: no test command is run against the church's real data.
        if (!TestRun.AllowsOpen(connectionString))
        {
            SimpleFileLogger.LogError(
                "Test run refused a connection that is not the sample database.");
            return false;
        }

        if (string.IsNullOrWhiteSpace(connectionString))
            return false;

        // An 8-second connection timeout is appended after a trailing semicolon is ensured. For
        // example, "Server=x" becomes "Server=x;Connection Timeout=8;".
        string connect = connectionString.Trim();
        if (!connect.EndsWith(';')) connect += ";";
        connect += "Connection Timeout=8;";

        try
        {
            using MySqlConnection connection = TestRun.OpenConnection(connect);
            connection.Open();
            using MySqlCommand command = new("SELECT 1", connection) { CommandTimeout = 8 };
            command.ExecuteScalar();
            return true;
        }
        catch (MySqlException ex)
        {
            // The MySQL error number picks a readable cause for the log.
            SimpleFileLogger.LogError(
                "The database could not be opened at startup. " + DatabaseProbeMessages.ForMySqlNumber(ex.Number, ex), ex);
            return false;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError(
                "The database could not be opened at startup. " + DatabaseProbeMessages.ForException(ex), ex);
            return false;
        }
    }
}
