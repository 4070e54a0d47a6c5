using System;
using System.Runtime.Versioning;

namespace PrineZo;

/// <summary>
/// The Database Installation window's decision and connection string for this computer. The decision is
/// <c>database-placement.txt</c> and the connection string is <c>local-database.bin</c>. We read each one from
/// whichever folder holds it more recently than the other.
/// </summary>
[SupportedOSPlatform("windows")]
public static class LocalDatabaseSettings
{
    /// <summary>
    /// All four cached fields below are read and reset only under this lock; EnsureLoaded fills
    /// them once until Refresh clears the loaded flag.
    /// </summary>
    private static readonly object Gate = new();
    private static bool _loaded;
    private static bool _thisPc;
    private static bool _builtInChurchUsesLocal;
    private static string? _connection;

    /// <summary>The machine-wide folder where settings are published.</summary>
    public static string DataDirectory => PrineZoDataFolder.MachineDirectory;

    /// <summary>Where the wizard's choice lives: the newer of the machine and user files.</summary>
    public static string PlacementPath => PrineZoDataFolder.NewestExisting("database-placement.txt");

    /// <summary>The protected connection string for the local database: the newer of the machine and user files.</summary>
    public static string SecretPath => PrineZoDataFolder.NewestExisting("local-database.bin");

    /// <summary>The MariaDB product that was installed.</summary>
    public static string ProductCodePath => PrineZoDataFolder.NewestExisting("mariadb-product-code.txt");

    /// <summary>The built-in church's own switch: <c>yes</c>, once it has been moved to this PC.</summary>
    public static string BuiltInUsesLocalPath => PrineZoDataFolder.NewestExisting("builtin-uses-local.txt");

    /// <summary>Re-reads every setting from disk on the next read.</summary>
    public static void Refresh()
    {
        lock (Gate)
        {
            _loaded = false;
            _thisPc = false;
            _builtInChurchUsesLocal = false;
            _connection = null;
        }
    }

    /// <summary>True when the choice records this PC as the database host.</summary>
    public static bool IsThisPcChosen()
    {
        EnsureLoaded();
        return _thisPc;
    }

    /// <summary>True once the built-in church itself has been moved to this PC's own database.</summary>
    public static bool BuiltInChurchUsesLocal()
    {
        EnsureLoaded();
        return _builtInChurchUsesLocal;
    }

    /// <summary>Records that the built-in church has been moved to this PC and refreshes the cached settings.</summary>
    public static void MarkBuiltInChurchUsesLocal()
    {
        if (PrineZoDataFolder.TryWriteText(BuiltInUsesLocalName, "yes"))
        {
            Refresh();
        }
    }

    /// <summary>Removes the built-in church's switch, so it goes back to where its own database says. True when a
    /// switch existed and was removed.</summary>
    public static bool ClearBuiltInChurchUsesLocal()
    {
        // Checked before superseding, because TrySupersede also reports true when there was
        // nothing to remove.
        bool had = System.IO.File.Exists(System.IO.Path.Combine(PrineZoDataFolder.MachineDirectory, BuiltInUsesLocalName))
            || System.IO.File.Exists(System.IO.Path.Combine(PrineZoDataFolder.UserDirectory, BuiltInUsesLocalName));
        bool superseded = PrineZoDataFolder.TrySupersede(BuiltInUsesLocalName);
        Refresh();
        // False both when no switch existed and when a machine copy could not be removed or
        // hidden.
        return had && superseded;
    }

    private const string BuiltInUsesLocalName = "builtin-uses-local.txt";
    private const string PlacementName = "database-placement.txt";
    private const string PathName = "local-database.bin";
    private const string ProductCodeName = "mariadb-product-code.txt";

    /// <summary>The connection string once this PC is the host and its secret could be read, or null.</summary>
    public static string? TryReadConnectionString()
    {
        EnsureLoaded();
        return string.IsNullOrWhiteSpace(_connection) ? null : _connection;
    }

    /// <summary>Records that this PC was chosen but its database is not ready yet.</summary>
    public static void WritePending() => WritePlacement("LocalPending");

    /// <summary>
    /// Records only the non-secret decision.
    /// </summary>
    public static bool WritePlacement(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        // The value is trimmed before saving, so " Local " is stored as "Local".
        bool written = PrineZoDataFolder.TryWriteText(PlacementName, value.Trim());
        if (written)
            Refresh();

        return written;
    }

    /// <summary>
    /// Commits the secret, the placement and, when given, the product code together.
    /// </summary>
    public static void WriteReady(LocalDatabaseSecret secret, string productCode)
    {
        // The secret and the "Local" placement go in one commit, so a reader never sees "Local"
        // beside a missing or older secret.
        var files = new System.Collections.Generic.List<(string RelativePath, byte[] Bytes)>
        {
            (PathName, LocalDatabaseSecrets.Protect(secret)),
            (PlacementName, System.Text.Encoding.UTF8.GetBytes("Local")),
        };

        // A blank product code leaves any previously saved product code file as it was.
        if (!string.IsNullOrWhiteSpace(productCode))
        {
            files.Add((ProductCodeName, System.Text.Encoding.UTF8.GetBytes(productCode.Trim())));
        }

        if (PrineZoDataFolder.TryCommit(files))
            Refresh();
    }

    /// <summary>Removes only the unactivated marker, so switching away from the PC cannot erase the existing connection.</summary>
    public static void ClearPending()
    {
        string? placement = LocalDatabaseChoice.ReadTrimmedText(PlacementPath);
        // Any placement other than "LocalPending", including "Local", is left alone so a ready
        // connection is kept.
        if (!placement.Equals("LocalPending", StringComparison.OrdinalIgnoreCase))
            return;

        PrineZoDataFolder.TryDeleteNewest(PlacementName);
        Refresh();
    }

    private static void EnsureLoaded()
    {
        lock (Gate)
        {
            if (_loaded)
                return;

            // Set before reading so a failure below still counts as loaded; the defaults stay
            // until the next Refresh instead of retrying on every call.
            _loaded = true;
            _thisPc = false;
            _builtInChurchUsesLocal = false;
            _connection = null;

            try
            {
                _builtInChurchUsesLocal = LocalDatabaseChoice.IsBuiltInChurchLocalChoice(
                    LocalDatabaseChoice.ReadTrimmedText(BuiltInUsesLocalPath));

                string? placement = LocalDatabaseChoice.ReadTrimmedText(PlacementPath);
                _thisPc = LocalDatabaseChoice.IsThisPcChoice(placement);
                // "LocalPending" can count as this PC yet has no secret to read, so only the exact
                // "Local" placement loads the connection string.
                if (!_thisPc || !placement.Equals("Local", StringComparison.OrdinalIgnoreCase))
                    return;

                var secret = LocalDatabaseSecrets.Read(SecretPath);
                _connection = secret?.ToConnectionString();
            }
            catch (Exception)
            {
                _thisPc = false;
                _builtInChurchUsesLocal = false;
                _connection = null;
            }
        }
    }
}
