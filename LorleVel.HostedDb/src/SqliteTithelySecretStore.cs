/*
 * Keeps one row of encrypted Tithely credentials per church in a SQLite file, plus a table of
 * dates used to claim the nightly run once per date. The constructor creates the directory and
 * both tables, and every method then opens its own short-lived connection through Open. Save
 * encrypts each value with the caller's master key and Read decrypts with the same key. Read turns
 * a missing row or any failure while decrypting into null, which HasKeys relies on.
 */
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace LorleVel.HostedDb;

/// <summary>
/// Per-church Tithely keys, stored encrypted in SQLite, plus the record of nightly runs.
/// </summary>
public sealed class SqliteTithelySecretStore
{
    private readonly string _path;

    public SqliteTithelySecretStore(string path)
    {
        _path = path ?? throw new System.ArgumentNullException(nameof(path));
        var directory = System.IO.Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory)) System.IO.Directory.CreateDirectory(directory);
        // IF NOT EXISTS lets the store be constructed repeatedly against the same file without
        // error.
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "CREATE TABLE IF NOT EXISTS tithely_keys (\r\n    church_id TEXT PRIMARY KEY,\r\n    organization_protected TEXT NOT NULL,\r\n    public_protected TEXT NOT NULL,\r\n    private_protected TEXT NOT NULL,\r\n    use_live INTEGER NOT NULL\r\n);\r\nCREATE TABLE IF NOT EXISTS tithely_nightly (\r\n    et_date TEXT PRIMARY KEY\r\n);";
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// A blank organization id, public key or private key deletes the church's row instead of
    /// saving, so passing empty values clears a church. The id and all values are trimmed first, so
    /// " a " and "a" address the same row.
    /// </summary>
    public void Save(string churchId, string organizationId, string publicKey, string privateKey, bool live, byte[] masterKey)
    {
        if (string.IsNullOrWhiteSpace(churchId)) throw new System.ArgumentException("A church id is required.", nameof(churchId));
        using var connection = Open();
        using var command = connection.CreateCommand();
        if (string.IsNullOrWhiteSpace(publicKey) || string.IsNullOrWhiteSpace(privateKey) || string.IsNullOrWhiteSpace(organizationId))
        {
            command.CommandText = "DELETE FROM tithely_keys WHERE church_id = $id";
            command.Parameters.AddWithValue("$id", churchId.Trim());
            command.ExecuteNonQuery();
            return;
        }
        // ON CONFLICT overwrites the existing row's columns, keeping one row per church id.
        command.CommandText = "INSERT INTO tithely_keys (church_id, organization_protected, public_protected, private_protected, use_live)\r\nVALUES ($id, $org, $public, $private, $live)\r\nON CONFLICT(church_id) DO UPDATE SET\r\n    organization_protected = excluded.organization_protected,\r\n    public_protected = excluded.public_protected,\r\n    private_protected = excluded.private_protected,\r\n    use_live = excluded.use_live;";
        command.Parameters.AddWithValue("$id", churchId.Trim());
        command.Parameters.AddWithValue("$org", SecretBox.Encrypt(organizationId.Trim(), masterKey));
        command.Parameters.AddWithValue("$public", SecretBox.Encrypt(publicKey.Trim(), masterKey));
        command.Parameters.AddWithValue("$private", SecretBox.Encrypt(privateKey.Trim(), masterKey));
        command.Parameters.AddWithValue("$live", live ? 1 : 0);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns null for a blank id, for a missing row, or when reading or decrypting any column
    /// throws, such as with a master key unlike the one used in Save; callers cannot tell these
    /// cases apart.
    /// </summary>
    public TithelyStoredKeys? Read(string churchId, byte[] masterKey)
    {
        if (string.IsNullOrWhiteSpace(churchId)) return null;
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT organization_protected, public_protected, private_protected, use_live\r\nFROM tithely_keys WHERE church_id = $id";
        command.Parameters.AddWithValue("$id", churchId.Trim());
        using var reader = command.ExecuteReader();
        if (!reader.Read()) return null;
        try
        {
            return new TithelyStoredKeys
            {
                ChurchId = churchId.Trim(),
                OrganizationId = SecretBox.Decrypt(reader.GetString(0), masterKey),
                PublicKey = SecretBox.Decrypt(reader.GetString(1), masterKey),
                PrivateKey = SecretBox.Decrypt(reader.GetString(2), masterKey),
                Live = reader.GetInt64(3) != 0
            };
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    public bool HasKeys(string churchId, byte[] masterKey)
    {
        var keys = Read(churchId, masterKey);
        // True only when a row decrypts and all three credentials are non-empty.
        return keys is not null && keys.PrivateKey.Length > 0 && keys.PublicKey.Length > 0 && keys.OrganizationId.Length > 0;
    }

    /// <summary>
    /// Returns ids as stored (trimmed by Save) without decrypting anything, so no master key is
    /// needed.
    /// </summary>
    public IReadOnlyList<string> ListChurchIds()
    {
        var ids = new List<string>();
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT church_id FROM tithely_keys";
        using var reader = command.ExecuteReader();
        while (reader.Read()) ids.Add(reader.GetString(0));
        return ids;
    }

    /// <summary>
    /// The insert affects one row the first time a trimmed date string is seen and zero rows
    /// afterwards, so only the first call per date returns true, even across store instances on the
    /// same file. Blank input returns false without touching the database.
    /// </summary>
    public bool TryBeginNightly(string easternDate)
    {
        if (string.IsNullOrWhiteSpace(easternDate)) return false;
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "INSERT INTO tithely_nightly (et_date) VALUES ($date) ON CONFLICT(et_date) DO NOTHING";
        command.Parameters.AddWithValue("$date", easternDate.Trim());
        return command.ExecuteNonQuery() == 1;
    }

    /// <summary>
    /// Returns an open connection that the caller owns and must dispose, as each method does with
    /// using.
    /// </summary>
    private SqliteConnection Open()
    {
        var connection = new SqliteConnection("Data Source=" + _path);
        connection.Open();
        return connection;
    }
}

public sealed class TithelyStoredKeys
{
    public string ChurchId { get; init; } = string.Empty;
    public string OrganizationId { get; init; } = string.Empty;
    public string PublicKey { get; init; } = string.Empty;
    public string PrivateKey { get; init; } = string.Empty;
    public bool Live { get; init; }
}
