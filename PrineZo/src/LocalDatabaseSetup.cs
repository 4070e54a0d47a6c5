/*
 * Installs or reuses a local MariaDB server and provisions a dedicated database and user for the
 * application, reporting progress as a 0–100 value with a message. Run marks the setup pending,
 * then branches. If a database service already exists, ProvisionExisting tries the stored secret.
 * Otherwise Run fetches the Visual C++ runtime, downloads and hash-checks the pinned MSI, installs
 * it silently, waits for the service and creates the database and user through TryProvision. Only
 * a successful path calls WriteReady, which stores the secret and ends the pending state.
 */
using System.Diagnostics;
using System.ServiceProcess;
using Microsoft.Win32;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Silent database provisioning behind one click: MariaDB from the pinned
/// MSI, started as a service, with its own database and user.
/// </summary>
internal static class LocalDatabaseSetup
{
    /// <summary>
    /// Returns 0 on success, 2 when the MSI download fails, 3 when the downloaded MSI fails its
    /// hash check, 5 when an existing server cannot be used, and 4 for every other failure,
    /// including any exception thrown here.
    /// </summary>
    public static int Run(Action<int, string> report)
    {
        try
        {
            // Other users must see the same machine record.
            PrineZoDataFolder.TryShareMachineFolder();

            // Recorded before any work starts, so a run that dies is still undone.
            LocalDatabaseSettings.WritePending();

            // Without the pin file there is no version, URL or hash to work from, so setup stops
            // before touching the network.
            var pinPath = MariaDbPin.PathBeside(AppContext.BaseDirectory);
            if (!File.Exists(pinPath))
            {
                report(0, "The MariaDB download address was not found next to this program.");
                return 4;
            }

            var pin = MariaDbPin.Load(pinPath);
            // The first service whose name matches a database server decides the path, so an
            // installed server is never overwritten by a second install.
            var existingService = FindDatabaseServiceName();
            if (existingService != null)
            {
                report(15, "A database server is already installed on this PC.");
                return ProvisionExisting(pin, existingService, report);
            }

            report(5, "Checking the Microsoft Visual C++ runtime.");
            // A runtime failure is only reported; the MSI install below still runs.
            if (!EnsureVcRedist(pin, report))
            {
                report(10, "The Visual C++ runtime could not be downloaded. Setup will still try the database server.");
            }

            var cacheFolder = Path.Combine(LocalDatabaseSettings.DataDirectory, "cache");
            Directory.CreateDirectory(cacheFolder);
            var msiName = "mariadb-" + pin.Version.Trim() + "-winx64.msi";
            var msiPath = Path.Combine(cacheFolder, msiName);

            // A cached MSI is reused only if its hash matches the pin; otherwise it is downloaded
            // again.
            if (!File.Exists(msiPath) || !LocalDatabaseChoice.Sha256MatchesFile(pin.Sha256, msiPath))
            {
                report(10, "Downloading MariaDB " + pin.Version.Trim() + ".");
                // Download percent 0–100 is mapped onto overall progress 10–60 with integer
                // division, e.g. 37% gives 10 + 18 = 28.
                if (!TryDownload(pin.MsiUrl, msiPath, percent =>
                {
                    report(10 + (percent / 2), "Downloading MariaDB " + pin.Version.Trim() + ".");
                }))
                {
                    report(10, "The MariaDB download did not finish.");
                    return 2;
                }
            }

            // Checked again after a fresh download, so no unverified file reaches msiexec; a
            // mismatch deletes the file so the next run downloads it again.
            if (!LocalDatabaseChoice.Sha256MatchesFile(pin.Sha256, msiPath))
            {
                TryDelete(msiPath);
                report(60, "The download did not match the expected file. It was not installed.");
                return 3;
            }

            // The server's own password and the application password are
            // different values, so a database that is ready is never relying
            // on its default root password.
            var rootPassword = LocalDatabaseChoice.CreateInstallPassword(32);
            // Both passwords are freshly generated on every install attempt; only the root one is
            // passed to the installer.
            var appPassword = LocalDatabaseChoice.CreateInstallPassword(32);

            report(65, "Installing MariaDB. This can take a few minutes.");
            if (!RunMsiexec(msiPath, pin, rootPassword))
            {
                report(70, "MariaDB did not install.");
                return 4;
            }

            // Installation can report success before the service is running, so the service is
            // started or awaited before any sign-in is tried.
            if (!WaitForService(pin.ServiceName, report))
            {
                report(80, "The MariaDB service did not start.");
                return 4;
            }

            var secret = new LocalDatabaseSecret
            {
                Server = "127.0.0.1",
                Port = pin.Port,
                Database = pin.DatabaseName.Trim(),
                User = pin.UserName.Trim(),
                Password = appPassword,
                RootPassword = rootPassword,
                InstalledByPrineZo = true,
            };

            // True here removes the remote root account, because this branch owns the server it
            // just installed.
            if (!TryProvision(secret, report, true))
            {
                report(90, "MariaDB is installed, but the LorleVel™ database user was not created.");
                return 4;
            }

            // Looked up after installation, when the MSI's uninstall entry exists; it may be null
            // if no matching entry is found.
            var productCode = FindMariaDbProductCode(pin.Version);
            // The secret and the record that makes it readable move together;
            // writing the record is what ends the pending state.
            LocalDatabaseSettings.WriteReady(secret, productCode);
            report(100, "The database on this PC is ready.");
            return 0;
        }
        catch (Exception)
        {
            // Nothing sensitive may ever leave this step: not the path written
            // next to the executable, not the connection string in an
            // exception, and not the secret file anywhere in it.
            report(0, "The database setup stopped before it finished.");
            return 4;
        }
    }

    /// <summary>
    /// Uses an already-installed server: a stored secret that still opens is accepted as-is;
    /// otherwise the stored root password is needed to recreate the database and user. Returns 0 or
    /// 5.
    /// </summary>
    private static int ProvisionExisting(MariaDbPin pin, string serviceName, Action<int, string> report)
    {
        // A secret that cannot be read is treated like an absent one below, so an unknown server
        // yields 5.
        var existing = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath);
        if (existing != null && CanOpen(existing.ToConnectionString()))
        {
            LocalDatabaseSettings.WriteReady(existing, ReadProductCodeOrNull());
            report(100, "This PC is already using its LorleVel™ database.");
            return 0;
        }

        // Without the root password of a server that is already there, no
        // database or user can be created on it.
        if (existing == null || string.IsNullOrWhiteSpace(existing.RootPassword))
        {
            report(20, "A database server named " + serviceName + " is already on this PC. LorleVel™ does not know its password.");
            return 5;
        }

        // The service may be stopped; the database and user cannot be created until it runs.
        if (!WaitForService(serviceName, report))
        {
            report(30, "The database service on this PC did not start.");
            return 5;
        }

        // Connection fields are reset to the pinned values, while the stored passwords are kept
        // when present.
        existing.Server = "127.0.0.1";
        existing.Port = pin.Port;
        existing.Database = pin.DatabaseName.Trim();
        existing.User = pin.UserName.Trim();

        if (string.IsNullOrWhiteSpace(existing.Password))
        {
            // A blank application password is replaced so the user is never created without one.
            existing.Password = LocalDatabaseChoice.CreateInstallPassword(32);
        }

        // False keeps the remote root account as it is, since this server was not installed here.
        if (!TryProvision(existing, report, false))
        {
            report(40, "LorleVel™ could not sign in to the database server that is already on this PC.");
            return 5;
        }

        // A product-code file on record marks the server as one this setup installed.
        existing.InstalledByPrineZo = File.Exists(LocalDatabaseSettings.ProductCodePath);
        LocalDatabaseSettings.WriteReady(existing, ReadProductCodeOrNull());
        report(100, "The database on this PC is ready.");
        return 0;
    }

    /// <summary>
    /// Signs in as root and creates the database, the user for both hosts and the grants, then
    /// proves the new credentials by opening a connection with them. An empty root connection
    /// string fails at once.
    /// </summary>
    private static bool TryProvision(LocalDatabaseSecret secret, Action<int, string> report, bool removeRemoteRoot)
    {
        var rootConnectionString = secret.ToRootConnectionString();
        if (rootConnectionString.Length == 0)
        {
            return false;
        }

        // Up to 30 attempts with 2-second pauses give a freshly started server roughly a minute to
        // accept sign-ins. Only MySqlException is retried; other exceptions reach the caller.
        for (var attempt = 1; attempt <= 30; attempt++)
        {
            try
            {
                using (var connection = new MySqlConnection(rootConnectionString))
                {
                    connection.Open();
                    // Backticks are doubled so the name stays one quoted identifier, e.g. a`b
                    // becomes a``b.
                    var database = secret.Database.Trim().Replace("`", "``");
                    Execute(connection, "CREATE DATABASE IF NOT EXISTS `" + database + "` CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci");

                    // A user is an (account, host) pair: a connection over TCP
                    // presents 127.0.0.1 as its host, and local socket
                    // connections present as localhost, so both names are
                    // covered.
                    EnsureUser(connection, secret.User.Trim(), "127.0.0.1", secret.Password, database);
                    EnsureUser(connection, secret.User.Trim(), "localhost", secret.Password, database);

                    if (removeRemoteRoot)
                    {
                        // The server is reachable over loopback only, so its
                        // root identity is closed to other machines.
                        try
                        {
                            Execute(connection, "DELETE FROM mysql.user WHERE User='root' AND Host='%'");
                        }
                        catch (MySqlException)
                        {
                            // No remote identity exists to remove.
                        }
                    }

                    // Makes the direct change to mysql.user take effect alongside the account
                    // statements.
                    Execute(connection, "FLUSH PRIVILEGES");
                    report(95, "Created the LorleVel™ database and its user.");

                    // A user that was created but cannot open either account is
                    // not provisioned: the app's first query fails the same way.
                    return CanOpen(secret.ToConnectionString());
                }
            }
            catch (MySqlException)
            {
                // The server is not ready yet or refused the sign-in; try again.
                report(80, "Waiting for MariaDB to accept a sign-in.");
                Thread.Sleep(TimeSpan.FromSeconds(2));
            }
        }

        return false;
    }

    /// <summary>
    /// Idempotent: CREATE USER IF NOT EXISTS leaves an existing account alone, and the ALTER that
    /// follows sets its password to the given one either way, so a rerun updates a changed
    /// password.
    /// </summary>
    private static void EnsureUser(MySqlConnection connection, string user, string host, string password, string database)
    {
        var literal = LocalDatabaseChoice.EscapeSqlLiteral(password);
        // User and host are escaped separately and quoted as 'user'@'host'; the database argument
        // arrives already backtick-escaped.
        var account = "'" + LocalDatabaseChoice.EscapeSqlLiteral(user) + "'@'" + LocalDatabaseChoice.EscapeSqlLiteral(host) + "'";
        Execute(connection, "CREATE USER IF NOT EXISTS " + account + " IDENTIFIED BY '" + literal + "'");

        // CREATE USER IDENTIFIED BY may choose a scheme the client refuses at
        // login. ALTER ... IDENTIFIED VIA pins mysql_native_password; the
        // plain form is kept as the fallback for a server too old to name the
        // scheme in ALTER.
        try
        {
            Execute(connection, "ALTER USER " + account + " IDENTIFIED VIA mysql_native_password USING PASSWORD('" + literal + "')");
        }
        catch (MySqlException)
        {
            Execute(connection, "ALTER USER " + account + " IDENTIFIED BY '" + literal + "'");
        }

        // The grant is limited to the one database, not the whole server.
        Execute(connection, "GRANT ALL PRIVILEGES ON `" + database + "`.* TO " + account);
    }

    private static void Execute(MySqlConnection connection, string sql)
    {
        using (var command = new MySqlCommand(sql, connection))
        {
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Proves a connection string works end to end by running SELECT 1; any exception, or a blank
    /// string, yields false.
    /// </summary>
    private static bool CanOpen(string connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            return false;
        }

        try
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new MySqlCommand("SELECT 1", connection))
                {
                    command.ExecuteScalar();
                    return true;
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true when the runtime is already present or the installer reports an accepted exit
    /// code; a missing URL or a failed download returns false.
    /// </summary>
    private static bool EnsureVcRedist(MariaDbPin pin, Action<int, string> report)
    {
        if (VcRedistInstalled())
        {
            return true;
        }

        if (string.IsNullOrWhiteSpace(pin.VcRedistUrl))
        {
            return false;
        }

        var cacheFolder = Path.Combine(LocalDatabaseSettings.DataDirectory, "cache");
        Directory.CreateDirectory(cacheFolder);
        var destination = Path.Combine(cacheFolder, "vc_redist.x64.exe");

        report(8, "Downloading the Microsoft Visual C++ runtime.");
        // The progress value stays at 8 throughout; only the message is repeated.
        if (!TryDownload(pin.VcRedistUrl, destination, percent => report(8, "Downloading the Microsoft Visual C++ runtime.")))
        {
            return false;
        }

        var exitCode = RunProcess("vc_redist.x64.exe", "/install /quiet /norestart", Path.GetDirectoryName(destination) ?? cacheFolder, destination);
        // These three exit codes are all treated as success.
        return exitCode is 0 or 1638 or 3010;
    }

    private static bool VcRedistInstalled()
    {
        using (var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x64"))
        {
            // The runtime counts as installed only when the Installed value is a DWORD equal to 1;
            // a missing key or value gives false.
            return (key?.GetValue("Installed") is int installed) && installed == 1;
        }
    }

    /// <summary>
    /// Downloads to a temporary name and moves it only when every byte arrived.
    /// A partially downloaded MSI must never be runnable.
    /// </summary>
    private static bool TryDownload(string url, string destination, Action<int> reportPercent)
    {
        // All bytes go to the .partial name; only after the stream is fully copied is the live
        // name replaced.
        var partial = destination + ".partial";
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(30) })
            using (var response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                // -1 marks an unknown length, in which case no percent is reported at all.
                var total = response.Content.Headers.ContentLength ?? -1L;

                using (var source = response.Content.ReadAsStream())
                using (var stream = new FileStream(partial, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    var lastReported = -1;
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        received += read;
                        if (total > 0)
                        {
                            // Reported only when the whole number changes, e.g. 40,960 of 81,920
                            // bytes gives 50, and further chunks that still give 50 are skipped.
                            var percent = (int)Math.Min(100, received * 100 / total);
                            if (percent != lastReported)
                            {
                                lastReported = percent;
                                reportPercent(percent);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any failure, including a non-success HTTP status, removes the partial file and
            // leaves an earlier destination file untouched.
            TryDelete(partial);
            return false;
        }

        // The old destination is removed first so the move does not collide with it.
        TryDelete(destination);
        File.Move(partial, destination);
        return true;
    }

    private static bool RunMsiexec(string msiPath, MariaDbPin pin, string rootPassword)
    {
        // The service name and port come from the pin, so a later search finds the service under
        // the same name that WaitForService uses.
        var arguments = "/i \"" + msiPath + "\" /qn /norestart"
                      + " SERVICENAME=" + pin.ServiceName.Trim()
                      + " PORT=" + pin.Port
                      + " PASSWORD=" + rootPassword
                      + " ALLOWREMOTEROOTLOGIN=0"
                      + " UTF8=1";
        var exitCode = RunProcess("msiexec.exe", arguments, Path.GetTempPath(), "msiexec.exe");
        // Exit codes 0 and 3010 are both accepted as installed.
        return exitCode == 0 || exitCode == 3010;
    }

    private static int RunProcess(string fileName, string arguments, string workingDirectory, string resolvedFile)
    {
        var info = new ProcessStartInfo
        {
            FileName = resolvedFile,
            Arguments = fileName == "msiexec.exe" ? arguments : arguments,
            WorkingDirectory = workingDirectory,
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        // vc_redist.x64.exe is a bootstrapper, not a system file: it must come
        // from the downloaded copy and is never checked against a system path.
        if (fileName == "vc_redist.x64.exe")
        {
            info.FileName = resolvedFile;
            info.Arguments = arguments;
        }

        // Waits with no time limit; a process that could not be started reports 1, which every
        // caller treats as failure.
        using (var process = Process.Start(info))
        {
            if (process == null)
            {
                return 1;
            }

            process.WaitForExit();
            return process.ExitCode;
        }
    }

    /// <summary>
    /// Starts the service if needed and waits up to 90 seconds for Running. A missing service or a
    /// timeout throws, which is reported and returned as false.
    /// </summary>
    private static bool WaitForService(string serviceName, Action<int, string> report)
    {
        try
        {
            // Under Mono the service controller is not used; a separate helper starts the service.
            if (MonoServiceControl.IsMono)
            {
                return MonoServiceControl.EnsureRunning(serviceName);
            }

            using (var controller = new ServiceController(serviceName))
            {
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }

                // A service already starting is only waited for; calling Start on it would throw.
                if (controller.Status == ServiceControllerStatus.StartPending)
                {
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(90));
                    return controller.Status == ServiceControllerStatus.Running;
                }

                controller.Start();
                controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(90));
                return controller.Status == ServiceControllerStatus.Running;
            }
        }
        catch (Exception)
        {
            report(75, "Waiting for the database service.");
            return false;
        }
    }

    /// <summary>
    /// Matches on either the internal or the display name and returns the internal name, which
    /// ServiceController needs. Returns null when nothing matches.
    /// </summary>
    private static string? FindDatabaseServiceName()
    {
        if (MonoServiceControl.IsMono)
        {
            return MonoServiceControl.Names().FirstOrDefault(LocalDatabaseChoice.IsDatabaseServiceName);
        }

        var services = ServiceController.GetServices();
        try
        {
            foreach (var service in services)
            {
                if (LocalDatabaseChoice.IsDatabaseServiceName(service.ServiceName) || LocalDatabaseChoice.IsDatabaseServiceName(service.DisplayName))
                {
                    return service.ServiceName;
                }
            }
        }
        finally
        {
            // Every controller returned by GetServices is disposed, including the ones after an
            // early return.
            foreach (var service in services)
            {
                service.Dispose();
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the 64-bit uninstall view first, then the 32-bit WOW6432Node view.
    /// </summary>
    private static string? FindMariaDbProductCode(string version)
    {
        var code = FindProductCodeUnder("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", version);
        if (code != null)
        {
            return code;
        }

        return FindProductCodeUnder("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", version);
    }

    /// <summary>
    /// Returns the first uninstall subkey whose display name starts with MariaDB, contains the
    /// version, and has a braced name such as {GUID}. An empty version matches any MariaDB entry.
    /// </summary>
    private static string? FindProductCodeUnder(string root, string version)
    {
        using (var uninstall = Registry.LocalMachine.OpenSubKey(root))
        {
            if (uninstall == null)
            {
                return null;
            }

            foreach (var name in uninstall.GetSubKeyNames())
            {
                using (var key = uninstall.OpenSubKey(name))
                {
                    var displayName = key?.GetValue("DisplayName") as string ?? string.Empty;
                    if (!displayName.StartsWith("MariaDB", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (version.Length > 0 && !displayName.Contains(version, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    if (name.StartsWith('{') && name.EndsWith('}'))
                    {
                        return name;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// An empty or missing product-code file gives null, so callers can store the absence.
    /// </summary>
    private static string? ReadProductCodeOrNull()
    {
        var text = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.ProductCodePath);
        return text.Length == 0 ? null : text;
    }

    /// <summary>
    /// Failures are swallowed; a file left behind is overwritten or checked again on the next run.
    /// </summary>
    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception)
        {
        }
    }
}
