/*
 * Fetches MUX.com video assets and viewer metrics over HTTP Basic auth, and turns them into an
 * iframe embed snippet or unique-viewer counts. One group of methods shows a dialog on errors; it
 * reads the single newest asset or the ten newest, and sends metric requests on the shared static
 * client. A quiet group never opens a dialog: it makes its own client per call, pages through up
 * to five pages of assets, and returns reason strings. TryViewersForDateAsync builds per-asset
 * viewer facts and hands them to WorshipServiceHeadcountRules for grouping by service date. The
 * shared state is the static client's Authorization header, which is rewritten before each
 * request, and the _muxCredentialsMissing flag, which callers check to avoid stacking error
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using PrineZo;

namespace MuxHelper;

public static class MuxAssetEmbed
{
    /// <summary>
    /// Constant concatenation with the endpoint and query strings below happens at compile time, so
    /// the built request strings are themselves const.
    /// </summary>
    private const string MUX_API_BASE_URL = "https://api.mux.com/video/v1/";
    private const string MUX_API_ASSETS_ENDPOINT = "assets";

    /// <summary>
    /// Shared by the dialog-showing paths; ApplyMuxCredentials rewrites its Authorization header
    /// before every request, so edited settings take effect on the next call.
    /// </summary>
    private static readonly HttpClient _httpClient;
    /// <summary>
    /// Every Deserialize call in this class uses these options.
    /// </summary>
    private static readonly JsonSerializerOptions JsonSerializerOptions;
    /// <summary>
    /// Set when the credentials are blank and cleared once they are present; callers read it after
    /// a null result so the credentials prompt is not followed by a second error dialog.
    /// </summary>
    private static bool _muxCredentialsMissing;

    /// <summary>
    /// Passed verbatim as the relative timeframe[] query value; the 30-day calls use "30:days".
    /// </summary>
    public const string PastWeekTimeframe = "7:days";

    static MuxAssetEmbed()
    {
        // The Accept header is added once here and stays on every request sent through the shared
        // client.
        _httpClient = new HttpClient();
        _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

        JsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
    }

    /// <summary>
    /// Applies Basic auth to the client from the configured MUX.com credentials.
    /// Prompts once and returns false if either is blank.
    /// </summary>
    private static bool ApplyMuxCredentials(HttpClient client)
    {
        // Both values are re-read on every call rather than cached.
        string tokenId = MelronorIntegrationDefaults.EffectiveMuxTokenID;
        string secretKey = MelronorIntegrationDefaults.EffectiveMuxSecretKey;
        if (tokenId.Length == 0 || secretKey.Length == 0)
        {
            // Two calls with blank credentials show the prompt only the first time; a later
            // successful apply resets the flag, so blank credentials after that prompt again.
            if (!_muxCredentialsMissing)
            {
                _muxCredentialsMissing = true;
                PrineZoMain.Instance.PromptForResponse("MUX.com", "Paste the MUX.com Token ID and Token Secret on App Settings.", "OK");
            }
            return false;
        }

        _muxCredentialsMissing = false;
        // HTTP Basic scheme: the UTF-8 bytes of "tokenId:secret" encoded as base64.
        string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{tokenId}:{secretKey}"));
        // Assigning replaces any earlier Authorization value instead of adding a second one.
        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", credentials);
        return true;
    }

    /// <summary>
    /// Returns the embed HTML for the most recent public MUX.com asset,
    /// or an empty string if nothing usable was found.
    /// </summary>
    public static async Task<string> GetLatestAssetEmbedCodeAsync(CancellationToken ct = default)
    {
        // Null covers missing credentials, a non-success status, an empty data array and a newest
        // asset without a public playback entry.
        AssetResponse? latestAsset = await GetLatestPublicAssetAsync(ct);
        if (latestAsset == null)
        {
            // When the null came from blank credentials, the prompt was already shown, so no
            // second dialog appears.
            if (!_muxCredentialsMissing)
            {
                PrineZoMain.Instance.PromptForResponse("MUX.com Error", "No public MUX.com asset was found.", "OK");
            }
            return string.Empty;
        }

        // The fetch guaranteed a public entry, but its Id can still be null or empty, which the
        // next check reports.
        string? playbackId = latestAsset.PlaybackIds.Find(p => p.Policy?.Equals("public", StringComparison.OrdinalIgnoreCase) == true)?.Id;

        if (string.IsNullOrEmpty(playbackId))
        {
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", "No public playback ID was found on the latest MUX.com asset.", "OK");
            return string.Empty;
        }

        // The playback ID is inserted into the player source unescaped.
        return $"<iframe src=\"https://player.mux.com/{playbackId}\" " +
               $"style=\"width: 100%; border: none; aspect-ratio: 16/9;\" " +
               $"allow=\"accelerometer; gyroscope; autoplay; encrypted-media; picture-in-picture;\" " +
               $"allowfullscreen></iframe>";
    }

    private static async Task<AssetResponse?> GetLatestPublicAssetAsync(CancellationToken ct = default)
    {
        if (!ApplyMuxCredentials(_httpClient))
        {
            return null;
        }

        // With limit=1 and newest-first ordering, only the single newest asset is examined; if it
        // is not public, the result is null even when older public assets exist.
        const string url = MUX_API_BASE_URL + MUX_API_ASSETS_ENDPOINT + "?limit=1&order_by=created_at&order_direction=desc";

        using HttpResponseMessage response = await _httpClient.GetAsync(url, ct);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        string jsonContent = await response.Content.ReadAsStringAsync(ct);

        // The whole body is parsed only to reach data[0]; then just that element's raw text is
        // deserialized. Malformed JSON throws to the caller here.
        using var doc = JsonDocument.Parse(jsonContent);
        if (!doc.RootElement.TryGetProperty("data", out var dataElement) || dataElement.GetArrayLength() == 0)
        {
            return null;
        }

        var firstAsset = dataElement[0];
        var assetResponse = JsonSerializer.Deserialize<AssetResponse>(firstAsset.GetRawText(), JsonSerializerOptions);

        // A null PlaybackIds list makes the comparison null, and null != true rejects the asset,
        // as does a list with no public policy (case-insensitive).
        if (assetResponse == null || assetResponse.PlaybackIds?.Any(p => p.Policy?.Equals("public", StringComparison.OrdinalIgnoreCase) == true) != true)
        {
            return null;
        }

        return assetResponse;
    }

    /// <summary>
    /// Returns the embed HTML for the asset recorded on the given date.
    /// </summary>
    public static async Task<string> GetLatestAssetEmbedCodeByDateAsync(DateTime targetDate, CancellationToken ct = default)
    {
        // listOk false with a null list means the credentials were blank; false with an empty list
        // means a non-success HTTP status.
        var (listOk, assets) = await ListRecentAssetsAsync(ct);
        // The credentials prompt has already been shown, so this returns silently.
        if (!listOk && assets == null)
        {
            return string.Empty;
        }

        if (!listOk)
        {
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", "The MUX.com service could not be reached. Please try again later.", "OK");
            return string.Empty;
        }

        // A successful call whose data array is empty, missing or malformed lands here, because
        // ReadAssetList returns an empty list for all of these.
        if (assets == null || assets.Count == 0)
        {
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", "No MUX.com assets were found.", "OK");
            return string.Empty;
        }

        // Only the ten newest assets are searched, so a date older than all of them finds no
        // match.
        AssetResponse? matchedAsset = MatchPublicAssetForDate(assets, targetDate);
        // PublicPlaybackId accepts a null asset, so a missed date reaches the prompt below.
        string? playbackId = PublicPlaybackId(matchedAsset);
        if (string.IsNullOrEmpty(playbackId))
        {
            // The "d" format prints the date in the current culture's short date pattern.
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", $"No public MUX.com asset was found for {targetDate:d}.", "OK");
            return string.Empty;
        }

        return $"<iframe src=\"https://player.mux.com/{playbackId}\" style=\"width: 100%; border: none; aspect-ratio: 16/9;\" allow=\"accelerometer; gyroscope; autoplay; encrypted-media; picture-in-picture\" allowfullscreen></iframe>";
    }

    /// <summary>
    /// Returns the MUX.com asset that matches the requested date when one can be found.
    /// </summary>
    public static async Task<AssetResponse?> GetPublicAssetForDateAsync(DateTime targetDate, CancellationToken ct = default)
    {
        var (listOk, assets) = await ListRecentAssetsAsync(ct);
        // Credential and HTTP failures both give a silent null, the same result as finding no
        // asset for the date.
        if (!listOk || assets == null)
        {
            return null;
        }

        return MatchPublicAssetForDate(assets, targetDate);
    }

    /// <summary>
    /// Picks the asset uploaded on the target date with a public playback ID.
    /// </summary>
    public static AssetResponse? MatchPublicAssetForDate(IEnumerable<AssetResponse> assets, DateTime targetDate)
    {
        AssetResponse? bestMatch = null;
        // Holds Unix seconds, not ticks; starting at long.MinValue lets the first qualifying asset
        // always win.
        long newestTicks = long.MinValue;

        if (assets == null)
        {
            return null;
        }

        foreach (var asset in assets)
        {
            string? playbackId = PublicPlaybackId(asset);
            if (string.IsNullOrEmpty(playbackId))
            {
                continue;
            }

            // CreatedAt is a string of Unix seconds; an asset with a non-numeric value is skipped
            // instead of failing the whole search.
            if (!long.TryParse(asset.CreatedAt, out var secondsSinceEpoch))
            {
                continue;
            }

            // The creation time is compared as a UTC date against targetDate.Date, and
            // targetDate's Kind is ignored, so a recording late in a local evening can fall on the
            // next UTC day.
            var assetDateTime = DateTimeOffset.FromUnixTimeSeconds(secondsSinceEpoch).UtcDateTime;
            if (assetDateTime.Date != targetDate.Date)
            {
                continue;
            }

            // Keeps the newest same-day asset whatever the input order; on equal seconds the first
            // one seen stays.
            if (secondsSinceEpoch > newestTicks)
            {
                newestTicks = secondsSinceEpoch;
                bestMatch = asset;
            }
        }

        return bestMatch;
    }

    /// <summary>
    /// Parses a MUX.com "List Assets" JSON response into its <c>data</c> records.
    /// Returns an empty list when the payload is missing or malformed.
    /// </summary>
    public static List<AssetResponse> ReadAssetList(string json)
    {
        var assets = new List<AssetResponse>();
        // Blank input returns the empty list without parsing.
        if (string.IsNullOrWhiteSpace(json))
        {
            return assets;
        }

        try
        {
            using var doc = JsonDocument.Parse(json);
            // A missing data property or a non-array data value both give an empty list.
            if (!doc.RootElement.TryGetProperty("data", out var dataElement) || dataElement.ValueKind != JsonValueKind.Array)
            {
                return assets;
            }

            foreach (var assetElement in dataElement.EnumerateArray())
            {
                // Each element is deserialized on its own, and null results are dropped.
                var assetResponse = JsonSerializer.Deserialize<AssetResponse>(assetElement.GetRawText(), JsonSerializerOptions);
                if (assetResponse != null)
                {
                    assets.Add(assetResponse);
                }
            }
        }
        catch (JsonException)
        {
            // Malformed JSON throws away any records already read and returns a new empty list.
            return new List<AssetResponse>();
        }

        return assets;
    }

    /// <summary>
    /// Lists the ten newest assets. <c>listOk</c> is false when the
    /// credentials are missing or the request was not successful; callers
    /// decide what an empty list means.
    /// </summary>
    private static async Task<(bool listOk, List<AssetResponse>? assets)> ListRecentAssetsAsync(
        CancellationToken ct)
    {
        const string url = MUX_API_BASE_URL + MUX_API_ASSETS_ENDPOINT + "?limit=10&order_by=created_at&order_direction=desc";

        // A per-call client that is disposed on return, so the shared client is not used here; it
        // carries no Accept header.
        using var httpClient = new HttpClient();
        if (!ApplyMuxCredentials(httpClient))
        {
            return (false, null);
        }

        // The status check comes before the body is read, so an error body is never inspected.
        HttpResponseMessage response = await httpClient.GetAsync(url, ct);
        if (!response.IsSuccessStatusCode)
        {
            return (false, new List<AssetResponse>());
        }

        string jsonContent = await response.Content.ReadAsStringAsync(ct);
        // A successful status with an unreadable body still reports listOk true, with an empty
        // list.
        return (true, ReadAssetList(jsonContent));
    }

    /// <summary>
    /// Returns the public playback ID attached to the asset, if present.
    /// </summary>
    private static string? PublicPlaybackId(AssetResponse? asset)
    {
        if (asset == null)
        {
            return null;
        }

        var playbackIds = asset.PlaybackIds;
        if (playbackIds == null)
        {
            return null;
        }

        // An entry needs a public policy (case-insensitive) and a non-empty Id; the first such
        // entry in list order is returned.
        return playbackIds.FirstOrDefault(playback =>
                playback.Policy?.Equals("public", StringComparison.OrdinalIgnoreCase) == true &&
                !string.IsNullOrEmpty(playback.Id))
            ?.Id;
    }

    /// <summary>
    /// Returns the unique viewer count (last 30 days) for the latest public asset.
    /// </summary>
    public static Task<int> GetUniqueViewersForLatestRecordingAsync(CancellationToken ct = default)
    {
        // The same value as the default timeframe of GetUniqueViewersForAssetAsync.
        return UniqueViewersForLatestAssetAsync("30:days", ct);
    }

    /// <summary>
    /// Returns the unique viewer count for the past 7 days for the latest public asset.
    /// </summary>
    public static Task<int> GetUniqueViewersForPastWeekAsync(CancellationToken ct = default)
    {
        return UniqueViewersForLatestAssetAsync(PastWeekTimeframe, ct);
    }

    /// <summary>
    /// Returns the unique viewer count for the given timeframe for the latest public asset.
    /// </summary>
    private static async Task<int> UniqueViewersForLatestAssetAsync(string timeframe, CancellationToken ct)
    {
        // Uses the single newest asset; if it is not public, the result is 0.
        AssetResponse? asset = await GetLatestPublicAssetAsync(ct);
        if (asset == null)
        {
            // Blank credentials already prompted, so only other failures show this dialog.
            if (!_muxCredentialsMissing)
            {
                PrineZoMain.Instance.PromptForResponse("MUX.com Error", "No public MUX.com asset was found.", "OK");
            }
            return 0;
        }

        if (string.IsNullOrWhiteSpace(asset.Id))
        {
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", "Latest MUX.com asset has no id.", "OK");
            return 0;
        }

        return await GetUniqueViewersForAssetAsync(asset.Id, timeframe, ct);
    }

    /// <summary>
    /// Returns the unique viewer count for a MUX.com asset.
    /// </summary>
    public static async Task<int> GetUniqueViewersForAssetAsync(
        string assetId,
        string timeframe = "30:days",
        CancellationToken ct = default)
    {
        // A blank ID is rejected before credentials or network are touched.
        if (string.IsNullOrWhiteSpace(assetId))
        {
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", "A MUX.com asset id is required to look up unique viewers.", "OK");
            return 0;
        }

        if (!ApplyMuxCredentials(_httpClient))
        {
            return 0;
        }

        // EscapeDataString encodes the colon, so "7:days" is sent as "7%3Adays" and "asset_id:" +
        // id as "asset_id%3A" + id; the brackets stay literal.
        string url =
            "https://api.mux.com/data/v1/metrics/unique_viewers/overall" +
            "?timeframe[]=" + Uri.EscapeDataString(timeframe) +
            "&filters[]=" + Uri.EscapeDataString("asset_id:" + assetId);

        HttpResponseMessage response = await _httpClient.GetAsync(url, ct);
        // Every non-success status is shown to the user as the service being unreachable.
        if (!response.IsSuccessStatusCode)
        {
            PrineZoMain.Instance.PromptForResponse("MUX.com Error", "The MUX.com service could not be reached. Please try again later.", "OK");
            return 0;
        }

        string jsonContent = await response.Content.ReadAsStringAsync(ct);
        return ReadUniqueViewerCount(jsonContent);
    }

    /// <summary>
    /// Pulls total.value off a MUX.com metrics/unique_viewers/overall
    /// response. Returns 0 when the body is blank or the field is missing.
    /// </summary>
    public static int ReadUniqueViewerCount(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return 0;
        }

        // A malformed non-blank body throws here; the quiet path catches that in
        // TryUniqueViewersQuietAsync.
        var metric = JsonSerializer.Deserialize<OverallMetricResponse>(json, JsonSerializerOptions);
        // Zero is returned when the metric, its Data or its Value is missing.
        return metric?.Data?.Value ?? 0;
    }

    /// <summary>
    /// Synchronous convenience wrapper for callers that cannot await.
    /// </summary>
    public static int GetUniqueViewersForLatestRecording()
    {
        try
        {
            // Blocks the calling thread until the request chain finishes; GetResult rethrows the
            // original exception rather than wrapping it.
            return GetUniqueViewersForLatestRecordingAsync().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // An AggregateException is still unwrapped in case one arrives wrapped.
            Exception inner = ex is AggregateException agg && agg.InnerException != null ? agg.InnerException : ex;
            string detail = inner.Message?.Trim() ?? string.Empty;
            string message = "Could not get unique viewer counts from MUX.com.";
            // The message text is appended only when it is 1 to 180 characters, on one line and
            // without " at ", which keeps stack-trace text out of the dialog.
            if (detail.Length > 0 && detail.Length <= 180 && !detail.Contains('\n') && !detail.Contains(" at "))
            {
                message += " " + detail;
            }

            PrineZoMain.Instance.PromptForResponse("MUX.com Error", message, "OK");
            return 0;
        }
    }

    // ------------------------------------------------------------------
    // Worship viewers: every service on a date
    // ------------------------------------------------------------------

    /// <summary>
    /// Unique viewers for every worship service on a date, grouped by
    /// <see cref="WorshipServiceHeadcountRules"/>. Never opens a dialog.
    /// </summary>
    public static async Task<MuxSundayViewers> TryViewersForDateAsync(
        DateTime serviceDate, TimeZoneInfo? zone = null, CancellationToken ct = default)
    {
        // Its own client, disposed on return, so the credentials applied here never touch the
        // shared client.
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        if (!TryApplyMuxCredentialsQuiet(client, out string credentialDetail))
        {
            // Failures come back as reason codes ("not-configured", "call-failed", "no-recording")
            // plus a detail string.
            return MuxSundayViewers.Failed("not-configured", credentialDetail);
        }

        // Fetches up to five pages of 100, so at most 500 assets, newest first.
        var (listOk, assets, listDetail) = await ListAssetsQuietAsync(client, ct);
        if (!listOk)
        {
            return MuxSundayViewers.Failed("call-failed", listDetail);
        }

        var facts = new List<MuxAssetFact>();
        if (assets != null)
        {
            foreach (AssetResponse asset in assets)
            {
                // Assets without a public playback ID, an Id or a numeric creation time never
                // reach the grouping step.
                if (string.IsNullOrEmpty(PublicPlaybackId(asset)) || string.IsNullOrWhiteSpace(asset.Id))
                {
                    continue;
                }

                if (!long.TryParse(asset.CreatedAt, out var seconds))
                {
                    continue;
                }

                DateTime created = DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
                // The window runs from the asset's creation to one day past now, so all views up
                // to the present count. Requests go one asset at a time, so a full listing means
                // up to 500 metric calls.
                var (viewers, detail) = await TryUniqueViewersQuietAsync(
                    client, asset.Id, created, DateTime.UtcNow.AddDays(1), ct);
                // A null viewer count is tagged "call-failed" and keeps its detail, so grouping
                // can tell a failed call from zero viewers.
                facts.Add(new MuxAssetFact(
                    asset.Id,
                    created,
                    asset.Title ?? string.Empty,
                    viewers,
                    viewers.HasValue ? string.Empty : "call-failed",
                    detail));
            }
        }

        // Date filtering and service grouping are left to WorshipServiceHeadcountRules, with
        // serviceDate and zone passed through unchanged.
        IReadOnlyList<ServiceViewerGroup> groups =
            WorshipServiceHeadcountRules.GroupForDate(facts, serviceDate, zone);
        if (groups.Count == 0)
        {
            return MuxSundayViewers.Failed("no-recording", string.Empty);
        }

        // With no total, a reason is taken from the groups, and "call-failed" is used when they
        // give none.
        int? worshipTotal = WorshipServiceHeadcountRules.SumViewers(groups);
        string reason = string.Empty;
        if (!worshipTotal.HasValue)
        {
            reason = WorshipServiceHeadcountRules.FirstReason(groups, out _);
            if (reason.Length == 0)
            {
                reason = "call-failed";
            }
        }

        return new MuxSundayViewers
        {
            Services = groups,
            SundayTotal = worshipTotal,
            Reason = reason,
            Detail = DetailOf(groups)
        };
    }

    /// <summary>
    /// Same as <see cref="ApplyMuxCredentials"/> but never opens a dialog;
    /// a blank credential comes back as a detail string instead.
    /// </summary>
    private static bool TryApplyMuxCredentialsQuiet(HttpClient client, out string detail)
    {
        // Same checks as ApplyMuxCredentials, but _muxCredentialsMissing is left unchanged.
        string tokenId = MelronorIntegrationDefaults.EffectiveMuxTokenID;
        string secretKey = MelronorIntegrationDefaults.EffectiveMuxSecretKey;
        if (tokenId.Length == 0 || secretKey.Length == 0)
        {
            detail = "Token ID or Token Secret is blank.";
            return false;
        }

        string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{tokenId}:{secretKey}"));
        client.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", credentials);
        detail = string.Empty;
        return true;
    }

    /// <summary>
    /// All assets, newest first, fetched with cursor paging (at most five
    /// pages). On failure returns an empty list and a detail string.
    /// </summary>
    public static async Task<(IReadOnlyList<AssetResponse> assets, string detail)> ListForWorshipAsync(
        CancellationToken ct = default)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        if (!TryApplyMuxCredentialsQuiet(client, out string credentialDetail))
        {
            return (Array.Empty<AssetResponse>(), credentialDetail);
        }

        // On any paging failure, only an empty array and the detail are returned; assets from
        // pages read before the failure are dropped.
        var (listOk, assets, detail) = await ListAssetsQuietAsync(client, ct);
        if (!listOk || assets == null)
        {
            return (Array.Empty<AssetResponse>(), detail);
        }

        return (assets, string.Empty);
    }

    /// <summary>
    /// Walks MUX.com asset pages using next_cursor. A failed request or an
    /// HTTP error comes back as (false, null, detail).
    /// </summary>
    private static async Task<(bool listOk, List<AssetResponse>? assets, string detail)> ListAssetsQuietAsync(
        HttpClient client, CancellationToken ct)
    {
        var all = new List<AssetResponse>();
        string? cursor = null;
        for (int page = 0; page < 5; page++)
        {
            // The limit of 100 per page times the five-page cap gives at most 500 assets.
            string url = "https://api.mux.com/video/v1/assets?limit=100&order_by=created_at&order_direction=desc";
            if (!string.IsNullOrEmpty(cursor))
            {
                // The cursor is URL-escaped before being appended as a query value.
                url += "&cursor=" + Uri.EscapeDataString(cursor);
            }

            HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(url, ct);
            }
            catch (Exception ex)
            {
                // Any exception from the send, cancellation included, ends paging with no assets
                // and a shortened message as detail.
                return (false, null, ShortDetail(ex.Message));
            }

            // The body is read before the status check so an error response's text can go into the
            // detail, for example "401 " followed by the body.
            string body = await response.Content.ReadAsStringAsync(ct);
            if (!response.IsSuccessStatusCode)
            {
                return (false, null, ShortDetail($"{(int)response.StatusCode} {body}"));
            }

            // A malformed page adds nothing and yields no cursor, so paging stops but earlier
            // pages are kept.
            all.AddRange(ReadAssetList(body));
            cursor = NextCursor(body);
            // A missing or empty next_cursor marks the last page; otherwise the loop stops after
            // the fifth page anyway.
            if (string.IsNullOrEmpty(cursor))
            {
                break;
            }
        }

        return (true, all, string.Empty);
    }

    /// <summary>
    /// Unique viewers for one asset over a window, returned as a value/detail
    /// pair. Null with a reason in <c>detail</c> when the call fails, so the
    /// caller can tell "no viewers" from "MUX did not answer".
    /// </summary>
    private static async Task<(int? viewers, string detail)> TryUniqueViewersQuietAsync(
        HttpClient client, string assetId, DateTime fromUtc, DateTime toUtc, CancellationToken ct)
    {
        // SpecifyKind makes the clock reading count as UTC without conversion, so a Local value is
        // not shifted by its offset.
        long start = new DateTimeOffset(DateTime.SpecifyKind(fromUtc, DateTimeKind.Utc)).ToUnixTimeSeconds();
        long end = new DateTimeOffset(DateTime.SpecifyKind(toUtc, DateTimeKind.Utc)).ToUnixTimeSeconds();
        // If the window is empty or reversed, it becomes one day: end = start + 86400 seconds.
        if (end <= start)
        {
            end = start + 86400;
        }

        // Two timeframe[] values give an absolute start and end in Unix seconds; invariant culture
        // keeps the digits free of group separators.
        string url =
            "https://api.mux.com/data/v1/metrics/unique_viewers/overall" +
            "?timeframe[]=" + start.ToString(System.Globalization.CultureInfo.InvariantCulture) +
            "&timeframe[]=" + end.ToString(System.Globalization.CultureInfo.InvariantCulture) +
            "&filters[]=" + Uri.EscapeDataString("asset_id:" + assetId);

        try
        {
            HttpResponseMessage response = await client.GetAsync(url, ct);
            string body = await response.Content.ReadAsStringAsync(ct);
            if (!response.IsSuccessStatusCode)
            {
                return (null, ShortDetail($"{(int)response.StatusCode} {body}"));
            }

            // A body without a "value" token counts as failure, not zero, so missing data can be
            // told apart from no viewers.
            if (string.IsNullOrWhiteSpace(body) || !body.Contains("\"value\"", StringComparison.Ordinal))
            {
                return (null, ShortDetail(body));
            }

            // A malformed body throws inside ReadUniqueViewerCount and is caught below as a null
            // result.
            return (ReadUniqueViewerCount(body), string.Empty);
        }
        catch (Exception ex)
        {
            return (null, ShortDetail(ex.Message));
        }
    }

    /// <summary>
    /// Returns an empty string for a blank or malformed body, a missing next_cursor, or a
    /// non-string value such as JSON null.
    /// </summary>
    private static string NextCursor(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return string.Empty;
        }

        try
        {
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.TryGetProperty("next_cursor", out var cursorElement) &&
                cursorElement.ValueKind == JsonValueKind.String)
            {
                return cursorElement.GetString() ?? string.Empty;
            }
        }
        catch (JsonException)
        {
            return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// First non-empty detail among the groups, so a failure reason survives
    /// even when only one of two services had one.
    /// </summary>
    private static string DetailOf(IReadOnlyList<ServiceViewerGroup> groups)
    {
        // Groups are checked in the order given, and the first non-blank detail wins.
        foreach (ServiceViewerGroup group in groups)
        {
            if (!string.IsNullOrWhiteSpace(group.Detail))
            {
                return group.Detail;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Flattens the text onto one line, caps it at 180 characters and cuts it
    /// before any " at " so a detail string stays short and log-friendly.
    /// </summary>
    private static string ShortDetail(string text)
    {
        // Carriage returns and line feeds become spaces, so a multi-line message ends up on one
        // line.
        string clean = (text ?? string.Empty).Trim().Replace('\r', ' ').Replace('\n', ' ');
        if (clean.Length > 180)
        {
            // The 180-character cap is applied before searching, so a " at " beyond that point no
            // longer matters.
            clean = clean.Substring(0, 180);
        }

        int atStack = clean.IndexOf(" at ", StringComparison.Ordinal);
        // The text is already trimmed, so " at " cannot be at index 0; for example, "Timeout at
        // Foo.Bar()" becomes "Timeout".
        if (atStack > 0)
        {
            clean = clean.Substring(0, atStack).Trim();
        }

        return clean;
    }
}
