/*
 * Calls the hosted service's HTTP API for signup, subscription, backups and restores, cloud
 * notifications, website grants, exports and a giving-key integration. Most public methods are
 * thin routes into SendAsync. SendAsync builds a client through Create, adds a bearer header when
 * a key or token is given, sends the body as JSON and decodes the reply into the requested type,
 * ignoring case in property names. SyncWebsiteGrantsAsync, RestoreSqlAsync and DownloadExportAsync
 * build their own requests, since they send an empty POST, stream an upload or return raw bytes.
 * Every request is addressed from HostedDatabaseSettings.ServiceBaseUrl, and in the decoding paths
 * an empty or non-JSON reply becomes null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Reply of both StartSignupAsync and PollSignupAsync; string properties default to empty, so a
/// property missing from the JSON reads as an empty string, not null.
/// </summary>
public sealed class HostedSignupResult
{
    public string ChurchId { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string SignupToken { get; set; } = string.Empty;
    public string CheckoutUrl { get; set; } = string.Empty;
    public string Server { get; set; } = string.Empty;
    public int Port { get; set; }
    public string Database { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string WebsiteUser { get; set; } = string.Empty;
    public string WebsitePassword { get; set; } = string.Empty;
    public bool Provisioned { get; set; }
    public bool SecretsIncluded { get; set; }

    /// <summary>
    /// Builds the stored secret from a provisioned reply. The service URL comes from current
    /// settings, not from the reply, and a Port of zero or less falls back to 3306, so Port 0 gives
    /// 3306 while 3307 is kept.
    /// </summary>
    public HostedDatabaseSecret ToSecret(int tenantId)
    {
        return new HostedDatabaseSecret
        {
            TenantId = tenantId,
            ChurchId = ChurchId,
            ApiKey = ApiKey,
            ServiceBaseUrl = HostedDatabaseSettings.ServiceBaseUrl,
            Server = Server,
            Port = Port <= 0 ? 3306 : Port,
            Database = Database,
            User = User,
            Password = Password,
            WebsiteUser = WebsiteUser,
            WebsitePassword = WebsitePassword
        };
    }
}

public static class HostedServiceClient
{
    public const string DefaultBaseUrl = "https://hosted.service.example";

    // Used when decoding the small JSON responses from the service. A JSON decode failure
    // is converted into a null result so the caller can tell the user.
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Matches a reply whose top-level object holds a backups array; the name match ignores case
    /// through JsonOptions.
    /// </summary>
    private sealed class BackupList
    {
        public HostedBackupItem[]? Backups { get; set; }
    }

    // GET /v1/restic/snapshots
    private sealed class HostedResticList
    {
        public HostedResticSnapshot[]? Snapshots { get; set; }
    }

    /// <summary>
    /// No bearer is sent here. The anonymous object serializes with the property names churchName
    /// and email as written, because JsonOptions sets no naming policy.
    /// </summary>
    public static Task<HostedSignupResult?> StartSignupAsync(string churchName, string email, CancellationToken cancellationToken)
    {
        return SendAsync<HostedSignupResult>(HttpMethod.Post, "/v1/signups", null, new { churchName, email }, cancellationToken);
    }

    public static Task<HostedSignupResult?> PollSignupAsync(string churchId, string signupToken, CancellationToken cancellationToken)
    {
        // The signup token, not an API key, goes in the Authorization header; the church id is
        // escaped, so a value such as a/b becomes a%2Fb in the path.
        return SendAsync<HostedSignupResult>(HttpMethod.Get, $"/v1/signups/{Uri.EscapeDataString(churchId)}", signupToken, null, cancellationToken);
    }

    public static Task<HostedSubscriptionInfo?> GetSubscriptionAsync(string apiKey, CancellationToken cancellationToken = default)
    {
        return SendAsync<HostedSubscriptionInfo>(HttpMethod.Get, "/v1/subscription", apiKey, null, cancellationToken);
    }

    public static async Task<IReadOnlyList<HostedBackupItem>> ListBackupsAsync(string apiKey, CancellationToken cancellationToken = default)
    {
        var response = await SendAsync<BackupList>(HttpMethod.Get, "/v1/backups", apiKey, null, cancellationToken).ConfigureAwait(false);
        // A null reply (empty or non-JSON body) and a missing array both yield an empty list, so
        // callers never receive null.
        return response?.Backups ?? Array.Empty<HostedBackupItem>();
    }

    // The restic snapshots of this church's tenant.
    public static async Task<IReadOnlyList<HostedResticSnapshot>> ListResticSnapshotsAsync(string apiKey, string churchId, CancellationToken cancellationToken)
    {
        var response = await SendAsync<HostedResticList>(HttpMethod.Get, "/v1/restic/snapshots", apiKey, null, cancellationToken).ConfigureAwait(false);
        // Same empty-list rule as ListBackupsAsync when the reply or its array is missing.
        if (response?.Snapshots == null) return Array.Empty<HostedResticSnapshot>();

        // Only snapshots and paths that belong to this church are kept.
        var wantedTag = LorleVel.HostedDb.ResticChurchScope.TagFor(churchId);
        var kept = new List<HostedResticSnapshot>();
        foreach (var snapshot in response.Snapshots)
        {
            if (snapshot == null) continue;
            if (!string.Equals(snapshot.Tag, wantedTag, StringComparison.Ordinal)) continue;

            // A catalog church id on the snapshot, when present, overrides the caller's id for the
            // path check only; the tag check above still used the caller's id.
            var churchIdForPaths = string.IsNullOrWhiteSpace(snapshot.CatalogChurchId)
                ? churchId
                : snapshot.CatalogChurchId;

            var safePaths = new List<string>();
            if (snapshot.Paths != null)
            {
                foreach (var path in snapshot.Paths)
                {
                    if (LorleVel.HostedDb.ResticChurchScope.PathBelongsToChurch(path, churchIdForPaths))
                    {
                        safePaths.Add(path);
                    }
                }
            }

            // The snapshot's own Paths list is replaced by the filtered one. For example, a
            // snapshot with three paths of which one belongs is returned with that one path, while
            // a snapshot with none is dropped.
            snapshot.Paths = safePaths;
            if (safePaths.Count > 0) kept.Add(snapshot);
        }
        return kept;
    }

    public static Task<HostedResticRestore?> StartResticRestoreAsync(string apiKey, string snapshotId, string confirmation, CancellationToken cancellationToken)
    {
        // The confirmation string is passed through unchanged in the JSON body next to the
        // snapshot id.
        return SendAsync<HostedResticRestore>(HttpMethod.Post, "/v1/restic/restores", apiKey, new { snapshotId, confirmation }, cancellationToken);
    }

    public static Task<HostedRestoreInfo?> StartRestoreAsync(string apiKey, string backupId, string confirmation, CancellationToken cancellationToken = default)
    {
        return SendAsync<HostedRestoreInfo>(HttpMethod.Post, "/v1/restores", apiKey, new { backupId, confirmation }, cancellationToken);
    }

    public static Task<HostedRestoreInfo?> GetRestoreAsync(string apiKey, string restoreId, CancellationToken cancellationToken = default)
    {
        return SendAsync<HostedRestoreInfo>(HttpMethod.Get, $"/v1/restores/{Uri.EscapeDataString(restoreId)}", apiKey, null, cancellationToken);
    }

    /// <summary>Tests a database through the service.</summary>
    public static Task<CloudNotificationCallResult?> ProbeDatabaseAsync(string host, int port, string database, string user, string password, CancellationToken cancellationToken)
    {
        // Sent without a bearer, so no API key is needed; the database credentials travel in the
        // JSON body.
        return SendAsync<CloudNotificationCallResult>(HttpMethod.Post, "/v1/cloud-notifications/probe", null,
            new { host, port, database, user, password }, cancellationToken);
    }

    /// <summary>Switches cloud notifications on for this church.</summary>
    public static Task<CloudNotificationCallResult?> EnableCloudNotificationsAsync(string apiKey, object body, CancellationToken cancellationToken)
    {
        // The caller's object is serialized as is, so its property names become the JSON field
        // names.
        return SendAsync<CloudNotificationCallResult>(HttpMethod.Post, "/v1/cloud-notifications/enable", apiKey, body, cancellationToken);
    }

    public static Task<CloudNotificationCallResult?> DisableCloudNotificationsAsync(string apiKey, CancellationToken cancellationToken)
    {
        // An empty anonymous object posts a {} JSON body, whereas a null body would leave the
        // request with no content at all.
        return SendAsync<CloudNotificationCallResult>(HttpMethod.Post, "/v1/cloud-notifications/disable", apiKey, new { }, cancellationToken);
    }

    public static Task<CloudNotificationCallResult?> CloudNotificationStatusAsync(string apiKey, CancellationToken cancellationToken)
    {
        return SendAsync<CloudNotificationCallResult>(HttpMethod.Get, "/v1/cloud-notifications/status", apiKey, null, cancellationToken);
    }

    /// <summary>
    /// Tells the hosted service to (re)grant its website accounts from the plugin access
    /// this church currently holds.
    /// </summary>
    /// <returns>True only when the service confirmed the sync.</returns>
    public static async Task<bool> SyncWebsiteGrantsAsync(string apiKey, CancellationToken cancellationToken)
    {
        // A blank key returns false before any client is created.
        if (string.IsNullOrWhiteSpace(apiKey)) return false;

        using var client = Create(apiKey);
        // Only the status code decides the result, and the reply body is never read; network
        // failures and cancellation surface as exceptions, not as false.
        using var response = await client
            .PostAsync($"{HostedDatabaseSettings.ServiceBaseUrl}/v1/website-grants", new ByteArrayContent(Array.Empty<byte>()), cancellationToken)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode;
    }

    public static async Task<HostedRestoreInfo?> RestoreSqlAsync(string apiKey, Stream sql, string confirmation, CancellationToken cancellationToken)
    {
        // The thirty-minute timeout below replaces the five minutes set by Create and has to be
        // assigned before the client sends anything.
        using var client = Create(apiKey);

        // A whole church database; the default timeout would abort a slow upload.
        client.Timeout = TimeSpan.FromMinutes(30);

        using var request = new HttpRequestMessage(HttpMethod.Post, $"{HostedDatabaseSettings.ServiceBaseUrl}/v1/restores/sql");
        // A null confirmation is sent as an empty header value; TryAddWithoutValidation skips
        // header-format checks on the text.
        request.Headers.TryAddWithoutValidation("X-Restore-Confirmation", confirmation ?? string.Empty);
        // The SQL is streamed from the caller's stream rather than loaded into a string first.
        request.Content = new StreamContent(sql);
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/sql");

        using var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        // The status code is not checked: any JSON reply, whether error or success, is decoded,
        // and an empty body gives null.
        if (string.IsNullOrWhiteSpace(body)) return null;

        // A proxy error page is not JSON.
        try
        {
            return JsonSerializer.Deserialize<HostedRestoreInfo>(body, JsonOptions);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static async Task<byte[]?> DownloadExportAsync(string apiKey, CancellationToken cancellationToken = default)
    {
        using var client = Create(apiKey);
        using var response = await client.PostAsync($"{HostedDatabaseSettings.ServiceBaseUrl}/v1/exports", new ByteArrayContent(Array.Empty<byte>()), cancellationToken).ConfigureAwait(false);
        // A failing status gives null; on success the whole export is buffered in memory as one
        // byte array.
        if (!response.IsSuccessStatusCode) return null;

        return await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
    }

    public static Task<HostedTithelyStatus?> TithelyStatusAsync(string apiKey, CancellationToken cancellationToken)
    {
        return SendAsync<HostedTithelyStatus>(HttpMethod.Get, "/v1/tithely/status", apiKey, null, cancellationToken);
    }

    /// <summary>
    /// Both keys and the live flag go in the JSON body.
    /// </summary>
    public static Task<HostedTithelySave?> SaveTithelyKeysAsync(string apiKey, string organizationId, string publicKey, string privateKey, bool live, CancellationToken cancellationToken)
    {
        return SendAsync<HostedTithelySave>(HttpMethod.Post, "/v1/tithely/keys", apiKey,
            new { organizationId, publicKey, privateKey, live }, cancellationToken);
    }

    /// <summary>A connection test through the service.</summary>
    public static Task<HostedTithelyTest?> TestTithelyAsync(string apiKey, string organizationId, string publicKey, string privateKey, bool live, bool sample, CancellationToken cancellationToken)
    {
        // Sends the same fields as SaveTithelyKeysAsync plus the sample flag.
        return SendAsync<HostedTithelyTest>(HttpMethod.Post, "/v1/tithely/test", apiKey,
            new { organizationId, publicKey, privateKey, live, sample }, cancellationToken);
    }

    public static Task<HostedTithelySync?> SyncTithelyAsync(string apiKey, bool sample, CancellationToken cancellationToken)
    {
        return SendAsync<HostedTithelySync>(HttpMethod.Post, "/v1/tithely/sync", apiKey, new { sample }, cancellationToken);
    }

    /// <summary>
    /// Content is attached only for a non-null body, so GET calls carry none. The status code is
    /// never checked, so an error reply with a JSON body is decoded into T with only the matching
    /// properties filled and the rest left at their defaults.
    /// </summary>
    private static async Task<T?> SendAsync<T>(HttpMethod method, string path, string? bearer, object? body, CancellationToken cancellationToken) where T : class
    {
        using var client = Create(bearer);
        using var request = new HttpRequestMessage(method, HostedDatabaseSettings.ServiceBaseUrl + path);
        if (body != null)
        {
            request.Content = new StringContent(JsonSerializer.Serialize(body, JsonOptions), Encoding.UTF8, "application/json");
        }

        using var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(text)) return null;

        // A 5xx without a JSON body (a proxy error page) would throw and crash the caller.
        try
        {
            return JsonSerializer.Deserialize<T>(text, JsonOptions);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Each call gets a new client with a five-minute timeout. A blank bearer adds no Authorization
    /// header, and a padded one is trimmed, so " abc " is sent as Bearer abc.
    /// </summary>
    private static HttpClient Create(string? bearer)
    {
        var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        if (!string.IsNullOrWhiteSpace(bearer))
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer.Trim());
        }

        return client;
    }
}
