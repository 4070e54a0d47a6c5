/*
 * Manages notification accounts whose provider keys are stored encrypted with SecretBox under the
 * master key, while the account's API key is kept only as a peppered hash. A hosted church is
 * enabled in one step. An own-server database must first pass ProbeOwnServerAsync, which rejects
 * private hosts, test-connects and stores a ten-minute ticket keyed by the hash of a one-time
 * token. EnableOwnServer redeems that token, copies the ticket's encrypted login and returns a new
 * API key once. Later calls find the account through Find, and two interchangeable stores hold
 * accounts and tickets: one in memory behind a lock, one as JSON rows in SQLite.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using MySqlConnector;

namespace LorleVel.HostedDb;

public sealed class CloudProviderSecrets
{
    public string BrevoApiKey { get; set; } = string.Empty;
    public string SenderEmail { get; set; } = string.Empty;
    public string SenderName { get; set; } = string.Empty;
    public string TwilioAccountSid { get; set; } = string.Empty;
    public string TwilioAuthToken { get; set; } = string.Empty;
    public string TwilioFrom { get; set; } = string.Empty;
    public string TwilioFlowSid { get; set; } = string.Empty;
    public string MailboxHost { get; set; } = string.Empty;
    public int MailboxPort { get; set; } = 993;
    public string MailboxUser { get; set; } = string.Empty;
    public string MailboxPassword { get; set; } = string.Empty;
    public string NotificationPin { get; set; } = string.Empty;
    public string AdminEmail { get; set; } = string.Empty;

    /// <summary>
    /// Email needs the Brevo key and a sender containing '@', SMS needs the three Twilio fields,
    /// and the mailbox and PIN must also be set. The password is not trimmed, so a whitespace-only
    /// password passes. JsonIgnore keeps this computed flag out of the encrypted JSON.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore] public bool CanSend =>
        BrevoApiKey.Trim().Length > 0
        && SenderEmail.Contains('@', StringComparison.Ordinal)
        && TwilioAccountSid.Trim().Length > 0
        && TwilioAuthToken.Trim().Length > 0
        && TwilioFrom.Trim().Length > 0
        && MailboxHost.Trim().Length > 0
        && MailboxUser.Contains('@', StringComparison.Ordinal)
        && MailboxPassword.Length > 0
        && NotificationPin.Trim().Length > 0;

    /// <summary>
    /// Voice additionally needs the Studio flow SID, so VoiceReady implies CanSend.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore] public bool VoiceReady => CanSend && TwilioFlowSid.Trim().Length > 0;
}

public sealed class CloudDatabaseLogin
{
    public string Host { get; set; } = string.Empty;
    public int Port { get; set; } = 3306;
    public string Database { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

/// <summary>
/// Snapshot returned to callers; VoiceReady is computed from the decrypted secrets, not stored on
/// the account.
/// </summary>
public sealed class CloudNotificationStatus
{
    public bool Enabled { get; set; }
    public bool VoiceReady { get; set; }
    public DateTime? LastRunUtc { get; set; }
    public string LastError { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
}

/// <summary>
/// Both encrypted blobs on an account, secrets and database login, use the same master key. Both
/// API-key and probe-token hashes use the same pepper.
/// </summary>
public sealed class CloudNotificationService
{
    private readonly ICloudNotificationStore _store;
    private readonly byte[] _masterKey;
    private readonly string _pepper;
    private readonly ICloudDatabaseProbe _probe;
    private readonly IHostAddressLookup _lookup;

    public CloudNotificationService(ICloudNotificationStore store, byte[] masterKey, string pepper, ICloudDatabaseProbe probe, IHostAddressLookup lookup)
    {
        _store = store;
        _masterKey = masterKey;
        _pepper = pepper ?? string.Empty;
        _probe = probe;
        _lookup = lookup;
    }

    /// <summary>
    /// Returns (false, "", "Private") for a null login or a private host, (false, "", "Unverified")
    /// if the test connection fails, and otherwise a fresh token with "Reachable".
    /// </summary>
    public async Task<(bool Ok, string ProbeToken, string Reason)> ProbeOwnServerAsync(
        CloudDatabaseLogin login, DateTime utcNow, CancellationToken cancellationToken)
    {
        if (login is null || CloudNotificationEligibility.IsPrivateHost(login.Host))
        { return (false, string.Empty, "Private"); }
        // A literal IP skips DNS; a host name is resolved so that a public name pointing at a
        // private address is also refused.
        if (!IPAddress.TryParse(login.Host.Trim(), out _))
        {
            if (CloudNotificationEligibility.IsPrivateResolution(await _lookup.LookupAsync(login.Host.Trim(), cancellationToken).ConfigureAwait(false)))
            { return (false, string.Empty, "Private"); }
        }
        if (!await _probe.CanConnectAsync(login, cancellationToken).ConfigureAwait(false))
        { return (false, string.Empty, "Unverified"); }
        // 32 random bytes encode to 44 base64 characters with one '='. Trimming the '=' and
        // swapping to URL-safe characters leaves 43, plus the prefix.
        var token = "swp_" + Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // Only the token's hash is stored, so the raw token exists only in the return value. The
        // full login, password included, is serialized and encrypted into the ticket.
        _store.SaveProbe(new CloudProbeTicket
        {
            TokenHash = ApiKeys.Hash(token, _pepper),
            ExpiresUtc = utcNow.AddMinutes(10),
            Host = login.Host.Trim(),
            DatabaseProtected = SecretBox.Encrypt(JsonSerializer.Serialize(login), _masterKey)
        });
        return (true, token, "Reachable");
    }

    /// <summary>
    /// Throws on a missing, unprovisioned or deleted church, or on secrets that fail CanSend.
    /// </summary>
    public CloudNotificationStatus EnableHosted(ChurchRecord church, CloudProviderSecrets secrets)
    {
        if (church is null || !church.Provisioned || church.DatabaseDeleted || secrets is null || !secrets.CanSend)
        { throw new HostedRequestException("Notification keys are incomplete."); }
        // Re-enabling reuses the church's existing account, whose id is derived from the church
        // id, so repeated calls never create duplicates.
        var account = _store.FindByHostedChurch(church.Id) ?? new CloudNotificationAccount { Id = "cloud-" + church.Id, HostedChurchId = church.Id, ApiKeyHash = church.ApiKeyHash };
        // The church's own API key hash is copied, so the church's existing key authenticates
        // notification calls too.
        account.ApiKeyHash = church.ApiKeyHash;
        account.Enabled = true;
        account.SecretsProtected = SecretBox.Encrypt(JsonSerializer.Serialize(secrets), _masterKey);
        // Hosted accounts keep no stored database login, so ReadLogin returns null for them.
        account.DatabaseProtected = string.Empty;
        account.LastError = string.Empty;
        _store.Save(account);
        return Describe(account, secrets, "Hosted");
    }

    public (CloudNotificationStatus Status, string ApiKey) EnableOwnServer(string probeToken, CloudProviderSecrets secrets, DateTime utcNow)
    {
        if (secrets is null || !secrets.CanSend)
        { throw new HostedRequestException("Notification keys are incomplete."); }
        // The token is hashed the same way as in ProbeOwnServerAsync; a wrong, unknown or expired
        // token throws before anything is saved.
        var probe = _store.FindProbe(ApiKeys.Hash(probeToken ?? string.Empty, _pepper), utcNow)
            ?? throw new HostedRequestException("Check the database from LorleVel™ again.");
        // Each call creates a new account with a random id. The plaintext key leaves only in the
        // return value; the account stores just its hash.
        var apiKey = ApiKeys.Generate();
        var account = new CloudNotificationAccount
        {
            Id = "cloud-" + Guid.NewGuid().ToString("N"), ApiKeyHash = ApiKeys.Hash(apiKey, _pepper), Enabled = true,
            SecretsProtected = SecretBox.Encrypt(JsonSerializer.Serialize(secrets), _masterKey),
            DatabaseProtected = probe.DatabaseProtected, LastError = string.Empty
        };
        _store.Save(account);
        return (Describe(account, secrets, "Reachable"), apiKey);
    }

    public CloudNotificationStatus? StatusFor(string apiKey, string reason)
    {
        var account = Find(apiKey);
        if (account is null) { return null; }
        var secrets = ReadSecrets(account);
        return Describe(account, secrets, reason);
    }

    public CloudNotificationStatus? Disable(string apiKey, string reason)
    {
        var account = Find(apiKey);
        if (account is null) { return null; }
        account.Enabled = false;
        _store.Save(account);
        return Describe(account, ReadSecrets(account), reason);
    }

    public IReadOnlyList<CloudNotificationAccount> ListEnabled() => _store.ListEnabled();

    /// <summary>
    /// Returns null for a blank key. The trimmed key is hashed to locate the row, then
    /// ApiKeys.Matches re-checks it against the stored hash before the account is returned.
    /// </summary>
    public CloudNotificationAccount? Find(string apiKey)
    {
        if (string.IsNullOrWhiteSpace(apiKey)) { return null; }
        var hash = ApiKeys.Hash(apiKey.Trim(), _pepper);
        var account = _store.FindByApiKeyHash(hash);
        return account is not null && ApiKeys.Matches(apiKey.Trim(), account.ApiKeyHash, _pepper) ? account : null;
    }

    /// <summary>
    /// Any decrypt or JSON failure yields empty secrets, whose CanSend and VoiceReady are false, so
    /// Describe still works for a damaged account.
    /// </summary>
    public CloudProviderSecrets ReadSecrets(CloudNotificationAccount account)
    {
        if (account is null || string.IsNullOrWhiteSpace(account.SecretsProtected))
        { return new CloudProviderSecrets(); }
        try { return JsonSerializer.Deserialize<CloudProviderSecrets>(SecretBox.Decrypt(account.SecretsProtected, _masterKey)) ?? new CloudProviderSecrets(); }
        catch (Exception) { return new CloudProviderSecrets(); }
    }

    /// <summary>
    /// Unlike ReadSecrets, this returns null both when no login is stored and when decryption or
    /// parsing fails.
    /// </summary>
    public CloudDatabaseLogin? ReadLogin(CloudNotificationAccount account)
    {
        if (account is null || string.IsNullOrWhiteSpace(account.DatabaseProtected)) { return null; }
        try { return JsonSerializer.Deserialize<CloudDatabaseLogin>(SecretBox.Decrypt(account.DatabaseProtected, _masterKey)); }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// A null pass or a pass with no error clears LastError; the run time is saved either way.
    /// </summary>
    public void Record(CloudNotificationAccount account, CloudNotificationPass pass, DateTime utcNow)
    {
        account.LastRunUtc = utcNow;
        account.LastError = pass?.Error ?? string.Empty;
        _store.Save(account);
    }

    private static CloudNotificationStatus Describe(CloudNotificationAccount account, CloudProviderSecrets secrets, string reason) => new()
    {
        Enabled = account.Enabled, VoiceReady = secrets.VoiceReady, LastRunUtc = account.LastRunUtc,
        LastError = account.LastError ?? string.Empty, Reason = reason ?? string.Empty
    };
}

public sealed class CloudNotificationAccount
{
    public string Id { get; set; } = string.Empty;
    public string ApiKeyHash { get; set; } = string.Empty;
    public string HostedChurchId { get; set; } = string.Empty;
    public string SecretsProtected { get; set; } = string.Empty;
    public string DatabaseProtected { get; set; } = string.Empty;
    public bool Enabled { get; set; }
    public DateTime? LastRunUtc { get; set; }
    public string LastError { get; set; } = string.Empty;
}

/// <summary>
/// Short-lived record linking a hashed probe token to the encrypted login it verified, with its
/// expiry.
/// </summary>
public sealed class CloudProbeTicket
{
    public string TokenHash { get; set; } = string.Empty;
    public DateTime ExpiresUtc { get; set; }
    public string DatabaseProtected { get; set; } = string.Empty;
    public string Host { get; set; } = string.Empty;
}

/// <summary>
/// Holds live instances rather than copies, so changes made to a returned account are visible here
/// even before Save.
/// </summary>
public sealed class MemoryCloudNotificationStore : ICloudNotificationStore
{
    private readonly object _gate = new();
    private readonly Dictionary<string, CloudNotificationAccount> _accounts = new(StringComparer.Ordinal);
    /// <summary>
    /// Probe hashes are matched case-insensitively here, like account hashes in FindByApiKeyHash.
    /// </summary>
    private readonly Dictionary<string, CloudProbeTicket> _probes = new(StringComparer.OrdinalIgnoreCase);

    public void Save(CloudNotificationAccount account)
    {
        ArgumentNullException.ThrowIfNull(account);
        lock (_gate) { _accounts[account.Id] = account; }
    }

    public CloudNotificationAccount? FindByApiKeyHash(string hash)
    { lock (_gate) { return _accounts.Values.FirstOrDefault(row => string.Equals(row.ApiKeyHash, hash, StringComparison.OrdinalIgnoreCase)); } }

    public CloudNotificationAccount? FindByHostedChurch(string churchId)
    { lock (_gate) { return _accounts.Values.FirstOrDefault(row => string.Equals(row.HostedChurchId, churchId, StringComparison.Ordinal)); } }

    public IReadOnlyList<CloudNotificationAccount> ListEnabled()
    { lock (_gate) { return _accounts.Values.Where(row => row.Enabled).ToList(); } }

    public void SaveProbe(CloudProbeTicket ticket)
    {
        ArgumentNullException.ThrowIfNull(ticket);
        lock (_gate) { _probes[ticket.TokenHash] = ticket; }
    }

    /// <summary>
    /// Expiry is strict: at exactly ExpiresUtc the ticket is treated as gone. Expired tickets are
    /// not removed, only hidden.
    /// </summary>
    public CloudProbeTicket? FindProbe(string tokenHash, DateTime utcNow)
    {
        lock (_gate)
        {
            if (!_probes.TryGetValue(tokenHash ?? string.Empty, out var ticket)) { return null; }
            return ticket.ExpiresUtc > utcNow ? ticket : null;
        }
    }
}

/// <summary>
/// Every operation opens and disposes its own connection. Lookups other than probes load every
/// account row and filter in memory.
/// </summary>
public sealed class SqliteCloudNotificationStore : ICloudNotificationStore
{
    /// <summary>
    /// Camel-case naming is used for both writing and reading rows, so the two must stay the same
    /// or stored rows stop deserializing.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
    private readonly string _connectionString;

    /// <summary>
    /// Creates both key/JSON tables on first use, so a new path needs no separate setup.
    /// </summary>
    public SqliteCloudNotificationStore(string path)
    {
        _connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = """
            CREATE TABLE IF NOT EXISTS cloud_accounts (
                id TEXT PRIMARY KEY,
                json TEXT NOT NULL
            );
            """;
        command.ExecuteNonQuery();
        command.CommandText = """
            CREATE TABLE IF NOT EXISTS cloud_probes (
                token_hash TEXT PRIMARY KEY,
                json TEXT NOT NULL
            );
            """;
        command.ExecuteNonQuery();
    }

    public void Save(CloudNotificationAccount account)
    {
        ArgumentNullException.ThrowIfNull(account);
        using var connection = Open();
        using var command = connection.CreateCommand();
        // Upsert by id: saving an existing account replaces its whole JSON row.
        command.CommandText = "INSERT INTO cloud_accounts (id, json) VALUES ($id, $json)\nON CONFLICT(id) DO UPDATE SET json = excluded.json;";
        command.Parameters.AddWithValue("$id", account.Id);
        command.Parameters.AddWithValue("$json", JsonSerializer.Serialize(account, JsonOptions));
        command.ExecuteNonQuery();
    }

    public CloudNotificationAccount? FindByApiKeyHash(string hash) => List().FirstOrDefault(row => string.Equals(row.ApiKeyHash, hash, StringComparison.OrdinalIgnoreCase));

    public CloudNotificationAccount? FindByHostedChurch(string churchId) => List().FirstOrDefault(row => string.Equals(row.HostedChurchId, churchId, StringComparison.Ordinal));

    public IReadOnlyList<CloudNotificationAccount> ListEnabled() => List().Where(row => row.Enabled).ToList();

    public void SaveProbe(CloudProbeTicket ticket)
    {
        ArgumentNullException.ThrowIfNull(ticket);
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "INSERT INTO cloud_probes (token_hash, json) VALUES ($id, $json)\nON CONFLICT(token_hash) DO UPDATE SET json = excluded.json;";
        command.Parameters.AddWithValue("$id", ticket.TokenHash);
        command.Parameters.AddWithValue("$json", JsonSerializer.Serialize(ticket, JsonOptions));
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Looks up the ticket by exact token hash, then applies the same strict expiry test as the
    /// memory store.
    /// </summary>
    public CloudProbeTicket? FindProbe(string tokenHash, DateTime utcNow)
    {
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT json FROM cloud_probes WHERE token_hash = $id;";
        command.Parameters.AddWithValue("$id", tokenHash ?? string.Empty);
        var value = command.ExecuteScalar();
        if (value is null || value == DBNull.Value) { return null; }
        var ticket = JsonSerializer.Deserialize<CloudProbeTicket>(Convert.ToString(value) ?? string.Empty, JsonOptions);
        return ticket is not null && ticket.ExpiresUtc > utcNow ? ticket : null;
    }

    private List<CloudNotificationAccount> List()
    {
        var result = new List<CloudNotificationAccount>();
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT json FROM cloud_accounts;";
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            // Rows that deserialize to null are skipped rather than failing the whole list.
            var account = JsonSerializer.Deserialize<CloudNotificationAccount>(reader.GetString(0), JsonOptions);
            if (account is not null) { result.Add(account); }
        }
        return result;
    }

    /// <summary>
    /// Returns an already opened connection that the caller must dispose.
    /// </summary>
    private SqliteConnection Open()
    {
        var connection = new SqliteConnection(_connectionString);
        connection.Open();
        return connection;
    }
}
