using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;
using LorleVel.HostedDb;

namespace PrineZo;

// The member-data key is stored bound to this PC through the data protection
// API. The only way it travels is the file the admin saves as the recovery
// key, so a new computer can be joined deliberately.
[SupportedOSPlatform("windows")]
public static class MemberFieldKeyStore
{
    // Fixed phrase bound into the data protection API.
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("LorleVel-member-field-key-v1");

    public static bool IsHostedConnection(string connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString)) return false;
        // The mark of hosted data is the public certificate of the server the
        // connection goes to, not its address.
        try
        {
            // A connection string that fails to parse counts as not hosted.
            return HostedCertificateCheck.UsesPublicCertificate(
                new MySqlConnectionStringBuilder(connectionString).Server);
        }
        catch (ArgumentException) { return false; }
    }

    // The database the key and the opt-in are tied to: the active database when
    // it is hosted, otherwise the one named in the hosted settings, otherwise
    // the active one.
    public static string KeyDatabase()
    {
        // Reads the active connection string through the tenant service; the hosted check is made
        // on that same string.
        string active = DatabaseName(ChurchTenantService.Instance.ActiveConnectionString);
        if (IsHostedConnection(ChurchTenantService.Instance.ActiveConnectionString))
            return active;

        HostedDatabaseSecret source = HostedDatabaseSettings.Read();
        // A blank database in the hosted settings falls back to the active database.
        if (source != null && !string.IsNullOrWhiteSpace(source.Database))
            return source.Database.Trim();
        return active;
    }

    public static bool OptedIn(string database)
    {
        string id = (database ?? string.Empty).Trim();
        // A blank name is never opted in, so an empty database id cannot enable protection.
        if (id.Length == 0) return false;
        string path = PrineZoDataFolder.NewestExisting("member-field-opt-in");
        if (!File.Exists(path)) return false;
        foreach (string line in File.ReadAllLines(path))
            if (line.Trim().Equals(id, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    public static bool SetOptIn(string database, bool enabled)
    {
        string id = (database ?? string.Empty).Trim();
        if (id.Length == 0) return false;
        var lines = new List<string>();
        string path = PrineZoDataFolder.NewestExisting("member-field-opt-in");
        if (File.Exists(path))
            lines.AddRange(File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0));
        // Removing first keeps at most one line per database, so enabling twice does not duplicate
        // it.
        lines.RemoveAll(line => line.Equals(id, StringComparison.OrdinalIgnoreCase));
        if (enabled) lines.Add(id);
        return PrineZoDataFolder.TryWriteText("member-field-opt-in", string.Join(Environment.NewLine, lines));
    }

    // Reads this machine's key, or null. Never generates one, so merely opening
    // a database cannot create a new identity by accident.
    public static MemberFieldKeys TryRead(string database)
    {
        string file = KeyFile(database);
        if (file.Length == 0) return null;
        string path = PrineZoDataFolder.NewestExisting(file);
        if (!File.Exists(path)) return null;
        try
        {
            byte[] material = ProtectedData.Unprotect(
                File.ReadAllBytes(path), Entropy, DataProtectionScope.LocalMachine);
            // Any failure to unprotect or parse, such as a file from another PC, is reported as no
            // key.
            return MemberFieldKeys.FromMaterial(material);
        }
        catch (Exception) { return null; }
    }

    // Creates and stores a brand-new key.
    public static MemberFieldKeys TryCreate(string database)
    {
        // Overwrites any stored key for this database; data already encrypted under the old key
        // needs that key's recovery file.
        MemberFieldKeys keys = MemberFieldKeys.Generate();
        if (!TryStore(database, keys)) return null;
        return keys;
    }

    // True when the recorded recovery export matches this key, so a lost
    // computer cannot lock out every member.
    public static bool RecoveryExported(string database, MemberFieldKeys keys)
    {
        if (keys == null) return false;
        string path = PrineZoDataFolder.NewestExisting(ExportFile(database));
        if (!File.Exists(path)) return false;
        string saved = File.ReadAllText(path).Trim();
        // Only a SHA-256 fingerprint of the key is recorded, so the export mark itself holds no
        // key material.
        string expected = Convert.ToHexString(SHA256.HashData(keys.Material()));
        return saved.Equals(expected, StringComparison.OrdinalIgnoreCase);
    }

    // Writing encrypted member data is allowed only when this PC holds the key
    // AND that key is backed up in a file. Presence alone is not enough.
    public static bool CanWrite(string database)
    {
        MemberFieldKeys keys = TryRead(database);
        return keys != null && RecoveryExported(database, keys);
    }

    // Saves the key under the path the admin chose and records the export.
    public static bool TrySaveRecovery(string database, string path, MemberFieldKeys keys)
    {
        if (keys == null || string.IsNullOrWhiteSpace(path)) return false;
        // The export is marked only after the recovery file is written, so a failed save never
        // lets CanWrite pass.
        if (!PrineZoDataFolder.TryWriteExact(path, keys.ToRecoveryText())) return false;
        return MarkExported(database, keys);
    }

    // Installs the key from a recovery file on a new computer.
    public static bool TryLoadRecovery(string database, string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return false;
        if (!MemberFieldKeys.TryParseRecovery(File.ReadAllText(path), out MemberFieldKeys keys)
            || keys == null)
            return false;
        // A loaded recovery file counts as exported, since the admin already holds it.
        if (!TryStore(database, keys)) return false;
        return MarkExported(database, keys);
    }

    private static bool TryStore(string database, MemberFieldKeys keys)
    {
        string file = KeyFile(database);
        if (file.Length == 0) return false;
        try
        {
            byte[] protectedKey = ProtectedData.Protect(
                keys.Material(), Entropy, DataProtectionScope.LocalMachine);
            return PrineZoDataFolder.TryWriteBytes(file, protectedKey);
        }
        catch (Exception) { return false; }
    }

    private static bool MarkExported(string database, MemberFieldKeys keys)
    {
        string fingerprint = Convert.ToHexString(SHA256.HashData(keys.Material()));
        return PrineZoDataFolder.TryWriteText(ExportFile(database), fingerprint);
    }

    // A key is scoped to the database it protects.
    private static string KeyFile(string database)
    {
        string part = Safe(database);
        // No file name for a blank database, so TryRead returns null and TryStore fails.
        return part.Length == 0 ? string.Empty : "member-field-key-" + part + ".bin";
    }

    private static string ExportFile(string database)
    {
        string part = Safe(database);
        // A blank database still gets a shared export file name, unlike KeyFile.
        return part.Length == 0 ? "member-field-exported.txt" : "member-field-exported-" + part + ".txt";
    }

    private static string Safe(string database)
    {
        string trimmed = (database ?? string.Empty).Trim();
        if (trimmed.Length == 0) return string.Empty;
        var sb = new StringBuilder(trimmed.Length);
        foreach (char c in trimmed)
            sb.Append(char.IsAsciiLetterOrDigit(c) || c == '_' ? c : '_');
        return sb.ToString();
    }

    private static string DatabaseName(string connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString)) return string.Empty;
        try { return new MySqlConnectionStringBuilder(connectionString).Database.Trim(); }
        catch (ArgumentException) { return string.Empty; }
    }
}
