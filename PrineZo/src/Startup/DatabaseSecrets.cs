using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using MySqlConnector;

namespace PrineZo;

/// <summary>The sign-in of the database installed on this PC (local-database.bin).</summary>
public sealed class LocalDatabaseSecret
{
    public string Server { get; set; } = "127.0.0.1";
    public int Port { get; set; } = 3306;
    public string Database { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    /// <summary>The server's own root password, kept only for a server LorleVel installed or was given.</summary>
    public string RootPassword { get; set; } = string.Empty;

    public bool InstalledByPrineZo { get; set; }

    /// <summary>The application's connection; empty while the database, user or password is missing.</summary>
    public string ToConnectionString()
    {
        return DatabaseSecretText.Build(Server, Port, Database, User, Password, null);
    }

    /// <summary>The server's root connection, with no default database; empty without a root password.</summary>
    public string ToRootConnectionString()
    {
        if (string.IsNullOrEmpty(RootPassword))
        {
            return string.Empty;
        }
        return DatabaseSecretText.Build(Server, Port, null, "root", RootPassword, null);
    }
}

/// <summary>The church's own database server, typed into the database chooser (own-server.bin).</summary>
public sealed class OwnServerSecret
{
    public int TenantId { get; set; }
    public string Server { get; set; } = string.Empty;
    public int Port { get; set; } = 3306;
    public string Database { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    /// <summary>A MySqlConnector SSL mode name; blank lets the server's place decide.</summary>
    public string SslMode { get; set; } = string.Empty;

    public string ToConnectionString()
    {
        return DatabaseSecretText.Build(Server, Port, Database, User, Password, SslMode);
    }
}

/// <summary>The hosted database and the hosted service's key (hosted-database.bin).</summary>
public sealed class HostedDatabaseSecret
{
    public int TenantId { get; set; }
    public string ChurchId { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string ServiceBaseUrl { get; set; } = string.Empty;
    public string Server { get; set; } = string.Empty;
    public int Port { get; set; } = 3306;
    public string Database { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string WebsiteUser { get; set; } = string.Empty;
    public string WebsitePassword { get; set; } = string.Empty;

    public string ToConnectionString()
    {
        return DatabaseSecretText.Build(Server, Port, Database, User, Password, null);
    }
}

/// <summary>Reads and seals local-database.bin.</summary>
public static class LocalDatabaseSecrets
{
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("PrineZo-local-database-v1");

    public static byte[] Protect(LocalDatabaseSecret secret)
    {
        return DatabaseSecretText.Seal(secret, Entropy);
    }

    /// <summary>The secret in the file, or null when it is missing, from another PC or unreadable.</summary>
    public static LocalDatabaseSecret? Read(string path)
    {
        return DatabaseSecretText.Open<LocalDatabaseSecret>(path, Entropy);
    }
}

/// <summary>This PC's record of the church's own database server.</summary>
public static class OwnServerSettings
{
    private const string FileName = "own-server.bin";
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("PrineZo-own-server-v1");

    public static string SecretPath => PrineZoDataFolder.NewestExisting(FileName);

    public static OwnServerSecret? Read()
    {
        return DatabaseSecretText.Open<OwnServerSecret>(SecretPath, Entropy);
    }

    /// <summary>The saved connection, or null when nothing usable is saved.</summary>
    public static string? TryReadConnectionString()
    {
        string? connection = Read()?.ToConnectionString();
        return string.IsNullOrWhiteSpace(connection) ? null : connection;
    }

    /// <summary>Saves the server and makes it this PC's placement, in one commit.</summary>
    public static bool TrySaveChoice(OwnServerSecret secret)
    {
        if (secret == null || string.IsNullOrWhiteSpace(secret.ToConnectionString()))
        {
            return false;
        }
        try
        {
            bool saved = PrineZoDataFolder.TryCommit(new List<(string RelativePath, byte[] Bytes)>
            {
                (FileName, DatabaseSecretText.Seal(secret, Entropy)),
                ("database-placement.txt", Encoding.UTF8.GetBytes(LocalDatabaseChoice.OwnServer)),
            });
            if (saved)
            {
                LocalDatabaseSettings.Refresh();
            }
            return saved;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The church's own database server could not be saved on this PC.", ex);
            return false;
        }
    }
}

/// <summary>This PC's record of the hosted database and the hosted service.</summary>
public static class HostedDatabaseSettings
{
    private const string FileName = "hosted-database.bin";
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("PrineZo-hosted-database-v1");

    /// <summary>The hosted service's address: the one saved with the hosted secret, else the default.</summary>
    public static string ServiceBaseUrl
    {
        get
        {
            string saved = (Read()?.ServiceBaseUrl ?? string.Empty).Trim().TrimEnd('/');
            return saved.Length > 0 ? saved : HostedServiceClient.DefaultBaseUrl;
        }
    }

    public static HostedDatabaseSecret? Read()
    {
        return DatabaseSecretText.Open<HostedDatabaseSecret>(PrineZoDataFolder.NewestExisting(FileName), Entropy);
    }

    public static string? TryReadConnectionString()
    {
        string? connection = Read()?.ToConnectionString();
        return string.IsNullOrWhiteSpace(connection) ? null : connection;
    }

    /// <summary>Saves the hosted secret and leaves the placement as it is.</summary>
    public static bool TrySave(HostedDatabaseSecret secret)
    {
        if (secret == null)
        {
            return false;
        }
        try
        {
            return PrineZoDataFolder.TryWriteBytes(FileName, DatabaseSecretText.Seal(secret, Entropy));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The hosted database could not be saved on this PC.", ex);
            return false;
        }
    }

    /// <summary>Saves the hosted secret and makes hosting this PC's placement, in one commit.</summary>
    public static bool TrySaveChoice(HostedDatabaseSecret secret)
    {
        if (secret == null)
        {
            return false;
        }
        try
        {
            string placement = string.IsNullOrWhiteSpace(secret.ToConnectionString())
                ? LocalDatabaseChoice.HostedPending
                : LocalDatabaseChoice.Hosted;
            bool saved = PrineZoDataFolder.TryCommit(new List<(string RelativePath, byte[] Bytes)>
            {
                (FileName, DatabaseSecretText.Seal(secret, Entropy)),
                ("database-placement.txt", Encoding.UTF8.GetBytes(placement)),
            });
            if (saved)
            {
                LocalDatabaseSettings.Refresh();
            }
            return saved;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The hosted database could not be saved on this PC.", ex);
            return false;
        }
    }

    /// <summary>After a hosted restore into a new database, the saved secret names it.</summary>
    public static bool UpdateDatabaseName(string database)
    {
        HostedDatabaseSecret? secret = Read();
        string name = (database ?? string.Empty).Trim();
        if (secret == null || name.Length == 0)
        {
            return false;
        }
        secret.Database = name;
        return TrySave(secret);
    }
}

/// <summary>The shared sealing and connection-string building of the three secret files.</summary>
internal static class DatabaseSecretText
{
    public static string Build(string server, int port, string? database, string user, string password, string? sslMode)
    {
        string host = (server ?? string.Empty).Trim();
        string name = (database ?? string.Empty).Trim();
        string login = (user ?? string.Empty).Trim();
        if (host.Length == 0 || login.Length == 0 || string.IsNullOrEmpty(password) || database != null && name.Length == 0)
        {
            return string.Empty;
        }
        var builder = new MySqlConnectionStringBuilder
        {
            Server = host,
            Port = (uint)(port <= 0 || port > 65535 ? 3306 : port),
            UserID = login,
            Password = password,
        };
        if (name.Length > 0)
        {
            builder.Database = name;
        }
        builder.SslMode = Enum.TryParse((sslMode ?? string.Empty).Trim(), true, out MySqlSslMode mode)
            ? mode
            : ChurchTenantService.IsLoopbackServer(host) ? MySqlSslMode.Preferred : MySqlSslMode.Required;
        return builder.ConnectionString;
    }

    public static byte[] Seal<T>(T secret, byte[] entropy)
    {
        byte[] plain = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(secret));
        return ProtectedData.Protect(plain, entropy, DataProtectionScope.LocalMachine);
    }

    public static T? Open<T>(string path, byte[] entropy) where T : class
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return null;
            }
            byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(path), entropy, DataProtectionScope.LocalMachine);
            return JsonSerializer.Deserialize<T>(Encoding.UTF8.GetString(plain));
        }
        catch (Exception)
        {
            // A file sealed on another PC, or damaged, counts as no secret.
            return null;
        }
    }
}
