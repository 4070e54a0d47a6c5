/*
 * Reads gifts from the Tithe.ly REST API with HTTP GET requests and passes each response body to
 * TithelyChargeParser. HTTP and parse failures come back as a failed TithelyFetchResult with a
 * user-facing message. ListChargesAsync pages through charges-list, taking the cursor for each
 * request from the last charge of the previous page. GetChargeAsync fetches one charge by id, and
 * TestAsync checks the keys with a one-page list. All three go through GetAsync, which attaches
 * the credentials and turns network errors and timeouts into a 503 status that callers report as
 * unreachable.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;

namespace LorleVel.Tithely;

public sealed class TithelyApiClient : IDisposable
{
    public static readonly Uri LiveRoot = new("https://tithe.ly/api/v1/");
    public static readonly Uri TestRoot = new("https://tithelydev.com/api/v1/");

    private readonly HttpClient _http;
    private readonly bool _ownsClient;

    /// <summary>
    /// The handler passes through TithelyReadOnly.Guard before it backs the HttpClient.
    /// disposeHandler: false leaves the handler with the caller, and a null root selects LiveRoot.
    /// </summary>
    public TithelyApiClient(HttpMessageHandler handler, Uri? root = null)
        : this(new HttpClient(TithelyReadOnly.Guard(handler), disposeHandler: false), root ?? LiveRoot, ownsClient: true)
    {
    }

    /// <summary>
    /// BaseAddress lets the relative paths passed to GetAsync resolve under the chosen root. When
    /// the 60-second Timeout expires it surfaces as a TaskCanceledException, which GetAsync maps to
    /// 503.
    /// </summary>
    private TithelyApiClient(HttpClient http, Uri root, bool ownsClient)
    {
        _http = http;
        _http.BaseAddress = root;
        _http.Timeout = TimeSpan.FromSeconds(60);
        _ownsClient = ownsClient;
    }

    /// <summary>
    /// Builds a client over the in-memory sample handler, so no network is used. Keys must still be
    /// complete, because every public method checks IsComplete first.
    /// </summary>
    public static TithelyApiClient CreateSample() => new(new TithelySampleHandler());

    public Task<TithelyFetchResult> ListChargesAsync(TithelyCredentials credentials, DateTimeOffset createdAfterUtc, CancellationToken cancellationToken)
        => ListChargesAsync(credentials, createdAfterUtc, maxPages: 40, cancellationToken);

    /// <summary>
    /// A failure on any page discards the charges gathered from earlier pages. When maxPages runs
    /// out while more pages remain, the charges read so far are returned as a success. At most
    /// maxPages × 100 charges come back, which is 4000 with the default of 40.
    /// </summary>
    public async Task<TithelyFetchResult> ListChargesAsync(TithelyCredentials credentials, DateTimeOffset createdAfterUtc, int maxPages, CancellationToken cancellationToken)
    {
        if (credentials is not { IsComplete: true })
            return Failed("Save Tithe.ly API keys before syncing.");

        if (maxPages < 1)
            maxPages = 1;

        var charges = new List<TithelyCharge>();
        string? cursor = null;
        var seenCursors = new HashSet<string>(StringComparer.Ordinal);
        for (var page = 0; page < maxPages; page++)
        {
            // BuildQuery asks for 100 charges per page in ascending order, and starting_after
            // carries the last charge id seen, so each request continues after the previous page.
            var query = BuildQuery(credentials.OrganizationId, createdAfterUtc, cursor);
            var response = await GetAsync("charges-list" + query, credentials, cancellationToken).ConfigureAwait(false);
            // Rejected keys get their own message here, because the range check below would
            // otherwise report them as unreachable.
            if (response.Status == HttpStatusCode.Unauthorized || response.Status == HttpStatusCode.Forbidden)
                return Failed("Tithe.ly did not accept those keys.");
            // Surface a transport failure rather than silently treating it as an empty gift list.
            if (response.Status is < HttpStatusCode.OK or >= HttpStatusCode.MultipleChoices)
                return Failed("Tithe.ly could not be reached. Check the internet connection and try again.");

            // A page that lacks a charge list or reports an error status stops the whole fetch; an
            // empty but well-formed page does not.
            var parsed = TithelyChargeParser.ParseList(response.Body, out var parseError);
            if (parseError.Length > 0)
                return Failed(parseError);

            charges.AddRange(parsed);
            // The 100 here must match the limit in BuildQuery, since HasMore falls back to
            // treating a full page as a sign that more pages follow.
            if (!TithelyChargeParser.HasMore(response.Body, parsed.Count, 100))
                break;

            // An empty or repeated cursor ends the loop, so a server that returns the same last
            // charge again cannot make the client request the same page forever.
            var nextCursor = parsed.Count == 0 ? string.Empty : parsed[^1].ChargeId;
            if (nextCursor.Length == 0 || !seenCursors.Add(nextCursor))
                break;

            cursor = nextCursor;
        }

        return new TithelyFetchResult { Ok = true, Charges = charges };
    }

    /// <summary>
    /// The id is checked with TithelyReadOnly.IsSafeChargeId before it is trimmed and placed into
    /// the path. A 404 gets its own message so that a missing gift reads differently from an
    /// outage.
    /// </summary>
    public async Task<TithelyFetchResult> GetChargeAsync(TithelyCredentials credentials, string chargeId, CancellationToken cancellationToken)
    {
        if (credentials is not { IsComplete: true })
            return Failed("Save Tithe.ly API keys before syncing.");
        if (!TithelyReadOnly.IsSafeChargeId(chargeId))
            return Failed("That Tithe.ly charge id cannot be read.");

        var response = await GetAsync("charges/" + chargeId.Trim(), credentials, cancellationToken).ConfigureAwait(false);
        if (response.Status == HttpStatusCode.Unauthorized || response.Status == HttpStatusCode.Forbidden)
            return Failed("Tithe.ly did not accept those keys.");
        if (response.Status == HttpStatusCode.NotFound)
            return Failed("Tithe.ly did not return that gift.");
        if (response.Status is < HttpStatusCode.OK or >= HttpStatusCode.MultipleChoices)
            return Failed("Tithe.ly could not be reached. Check the internet connection and try again.");

        // ParseOne sets parseError on every path where it returns null, so the failed result
        // always carries a message.
        var charge = TithelyChargeParser.ParseOne(response.Body, out var parseError);
        return charge != null
            ? new TithelyFetchResult { Ok = true, Charges = new[] { charge } }
            : Failed(parseError);
    }

    public async Task<TithelyFetchResult> TestAsync(TithelyCredentials credentials, CancellationToken cancellationToken)
    {
        // Lists one page of charges created in the last day. A success shows that the keys and
        // organization were accepted, but it may hold no charges. On success the result is rebuilt
        // with Error set to empty; failures pass through unchanged.
        var result = await ListChargesAsync(credentials, DateTimeOffset.UtcNow.AddDays(-1), maxPages: 1, cancellationToken).ConfigureAwait(false);
        return result.Ok ? new TithelyFetchResult { Ok = true, Charges = result.Charges, Error = string.Empty } : result;
    }

    /// <summary>
    /// Returns the status and body of any HTTP response, whatever its code, so each caller decides
    /// what a status means.
    /// </summary>
    private async Task<(HttpStatusCode Status, string Body)> GetAsync(string relative, TithelyCredentials credentials, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, relative);
        // Keys are trimmed and sent twice. One copy is a Basic authorization value, the Base64 of
        // public:private in UTF-8. The other is a pair of separate username and password headers,
        // added through TryAddWithoutValidation, which skips header-format checks.
        var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials.PublicKey.Trim() + ":" + credentials.PrivateKey.Trim()));
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", encoded);
        request.Headers.TryAddWithoutValidation("username", credentials.PublicKey.Trim());
        request.Headers.TryAddWithoutValidation("password", credentials.PrivateKey.Trim());
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        try
        {
            using var response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return (response.StatusCode, body);
        }
        catch (HttpRequestException)
        {
            // A connection failure becomes a synthetic 503 with an empty body, which callers turn
            // into the unreachable message.
            return (HttpStatusCode.ServiceUnavailable, string.Empty);
        }
        catch (TaskCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            return (HttpStatusCode.ServiceUnavailable, string.Empty);
        }
    }

    /// <summary>
    /// Example: organization " org1 ", a start at Unix second 1700000000 and no cursor give
    /// ?organization_id=org1&amp;created_after=1700000000&amp;limit=100&amp;order_by=ASC. Values
    /// are escaped and formatted with the invariant culture, so the query does not depend on the
    /// machine's locale.
    /// </summary>
    private static string BuildQuery(string organizationId, DateTimeOffset createdAfterUtc, string? startingAfter)
    {
        var builder = new StringBuilder();
        builder.Append("?organization_id=");
        builder.Append(Uri.EscapeDataString(organizationId.Trim()));
        builder.Append("&created_after=");
        builder.Append(createdAfterUtc.ToUnixTimeSeconds().ToString(System.Globalization.CultureInfo.InvariantCulture));
        builder.Append("&limit=");
        builder.Append(100.ToString(System.Globalization.CultureInfo.InvariantCulture));
        builder.Append("&order_by=ASC");
        if (!string.IsNullOrWhiteSpace(startingAfter))
        {
            builder.Append("&starting_after=");
            builder.Append(Uri.EscapeDataString(startingAfter.Trim()));
        }

        return builder.ToString();
    }

    private static TithelyFetchResult Failed(string error) => new() { Ok = false, Error = error };

    /// <summary>
    /// Only a client that built its own HttpClient disposes it. The handler is not disposed here,
    /// because the HttpClient was created with disposeHandler: false.
    /// </summary>
    public void Dispose()
    {
        if (_ownsClient)
            _http.Dispose();
    }

    /// <summary>
    /// Offline Tithe.ly call-flow simulator. Answers the charge-by-id request and the list request with
    /// sample data, so the client can be exercised without a live connection.
    /// </summary>
    private sealed class TithelySampleHandler : HttpMessageHandler
    {
        private const string FirstPage = "{\r\n  \"status\": \"success\",\r\n  \"type\": \"List\",\r\n  \"data\": [\r\n    {\r\n      \"charge_id\": \"ch_sample_general\",\r\n      \"charge_status\": \"charged\",\r\n      \"amount\": \"2700\",\r\n      \"net_amount\": \"2591\",\r\n      \"fees\": 109,\r\n      \"currency\": \"USD\",\r\n      \"giving_type\": \"General Fund\",\r\n      \"charge_date\": \"1789862400\",\r\n      \"payment_method\": \"pm_sample\",\r\n      \"organization\": \"org_sample\",\r\n      \"donor_account\": \"user_ada\",\r\n      \"donor\": { \"email\": \"ada@example.com\", \"first_name\": \"Ada\", \"last_name\": \"Lovelace\" }\r\n    },\r\n    {\r\n      \"charge_id\": \"ch_sample_building\",\r\n      \"charge_status\": \"charged\",\r\n      \"amount\": \"5000\",\r\n      \"currency\": \"USD\",\r\n      \"giving_type\": \"Building\",\r\n      \"charge_date\": \"1789948800\",\r\n      \"donor_account\": \"user_grace\",\r\n      \"email\": \"grace@example.com\",\r\n      \"donor_name\": \"Grace Hopper\"\r\n    },\r\n    {\r\n      \"charge_id\": \"ch_sample_unknown\",\r\n      \"charge_status\": \"charged\",\r\n      \"amount\": \"1000\",\r\n      \"currency\": \"USD\",\r\n      \"giving_type\": \"Youth Camp\",\r\n      \"charge_date\": \"1790035200\",\r\n      \"donor_account\": \"user_new\",\r\n      \"email\": \"newgiver@example.com\",\r\n      \"donor_name\": \"New Giver\"\r\n    },\r\n    {\r\n      \"charge_id\": \"ch_sample_refund\",\r\n      \"charge_status\": \"refunded\",\r\n      \"amount\": \"2500\",\r\n      \"currency\": \"USD\",\r\n      \"giving_type\": \"Offering\",\r\n      \"charge_date\": \"1789776000\",\r\n      \"donor_account\": \"user_ada\"\r\n    }\r\n  ]\r\n}";

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A relative request URI is matched by its original text and an absolute one by its
            // path alone, so the query string never reaches TithelyReadOnly.TryChargeId. A null
            // URI is treated as an empty path.
            if (TithelyReadOnly.TryChargeId(request.RequestUri is null ? string.Empty : request.RequestUri.IsAbsoluteUri ? request.RequestUri.AbsolutePath : request.RequestUri.OriginalString, out var chargeId))
            {
                // An empty sample for the id becomes a 404, which GetChargeAsync reports as a gift
                // Tithe.ly did not return.
                var charge = TithelySample.ChargeJson(chargeId);
                return Task.FromResult(charge.Length == 0
                    ? Json(HttpStatusCode.NotFound, "{\"status\":\"error\"}")
                    : Json(HttpStatusCode.OK, charge));
            }

            // Every other request, including each paged list request whatever its cursor, receives
            // this same page.
            return Task.FromResult(Json(HttpStatusCode.OK, FirstPage));
        }

        private static HttpResponseMessage Json(HttpStatusCode status, string body) => new(status)
        {
            Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json"),
        };
    }
}
