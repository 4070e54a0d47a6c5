/*
 * Handles the church side of linking a Stripe account: AuthorizeUrl and TryReadConnectedAccount
 * build the OAuth link and check its reply, while StripeConnectClient talks to the hosted hub. The
 * expected flow is StartAsync for an authorize page and poll token, then repeated PollAsync calls
 * with that token until Ready or Terminal, and later CancelAsync with the account id and church
 * token that polling returned. Each client call opens its own HttpClient and resolves the hub
 * address through BaseUrl. Each one turns any exception into a failed tuple with a readable
 * message instead of throwing.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Connects a church's own Stripe account. OAuth approval is church-owned.
/// </summary>
public static class StripeConnect
{
    public const string AccountType = "standard";
    public const string RedirectUri = "https://hosted.lorlevel.example/v1/stripe/connect/callback";

    public static string AuthorizeUrl(string clientId, string redirectUri, string state)
    {
        // Every caller-supplied part is URL-encoded and null becomes empty, so a state containing
        // & or = cannot split into extra parameters.
        var query = "response_type=code"
            + "&client_id=" + WebUtility.UrlEncode(clientId ?? string.Empty)
            + "&scope=read_write"
            + "&redirect_uri=" + WebUtility.UrlEncode(redirectUri ?? string.Empty)
            + "&state=" + WebUtility.UrlEncode(state ?? string.Empty);
        return "https://connect.stripe.com/oauth/authorize?" + query;
    }

    public static bool TryReadConnectedAccount(string? json, out string accountId, out string error)
    {
        accountId = string.Empty;
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(json))
        {
            error = "Stripe did not return an account id.";
            return false;
        }

        try
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            // A refusal from Stripe is checked first, so a body carrying error_description fails
            // with that text even if it also has stripe_user_id.
            if (root.TryGetProperty("error_description", out var description))
            {
                error = description.GetString() ?? "Stripe refused the connection.";
                return false;
            }
            if (root.TryGetProperty("stripe_user_id", out var user))
                accountId = user.GetString() ?? string.Empty;
        }
        catch (JsonException)
        {
            error = "Stripe's connection response could not be read.";
            return false;
        }

        // A missing or malformed stripe_user_id lands here too, and the out value is cleared so
        // callers never see a rejected id.
        if (!IsAccountId(accountId))
        {
            error = "Stripe did not return a connected account id.";
            accountId = string.Empty;
            return false;
        }
        return true;
    }

    public static bool IsAccountId(string? value)
    {
        value = (value ?? string.Empty).Trim();
        // Accepts 8 to 40 characters after trimming, starting with acct_ and made only of ASCII
        // letters, digits and underscores: acct_123 passes, acct_12 is too short, and acct-123
        // fails the prefix.
        if (value.Length < 8 || value.Length > 40
            || !value.StartsWith("acct_", StringComparison.Ordinal)) return false;
        foreach (var ch in value)
        {
            if (!char.IsAsciiLetterOrDigit(ch) && ch != '_') return false;
        }
        return true;
    }
}

/// <summary>
/// Runs LorleVel's own Stripe create/poll Worker on this church's behalf.
/// One button, and the church leaves with a connection of its own.
/// </summary>
public static class StripeConnectClient
{
    /// <summary>Asks the hub to start a connection. Secret key stays there.</summary>
    public static async Task<(bool OK, string AuthorizeUrl, string PollToken,
        string Error)> StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var client = new HttpClient();
            using var response = await client.PostAsync(BaseUrl() + "/v1/stripe/connect/start",
                content: null, cancellationToken);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            // An empty body is parsed as {} so Text falls back to its default message; a body that
            // is not JSON throws and ends in the catch.
            using var document = JsonDocument.Parse(
                string.IsNullOrWhiteSpace(body) ? "{}" : body);
            var root = document.RootElement;
            if (!response.IsSuccessStatusCode)
            {
                return (false, string.Empty, string.Empty,
                    Text(root, "error", "LorleVel could not start the Stripe connection."));
            }
            var url = Text(root, "authorizeUrl", string.Empty);
            var token = Text(root, "pollToken", string.Empty);
            // A success counts only if the page is on Stripe's connect host and a poll token came
            // back; otherwise no partial values are returned.
            if (!url.StartsWith("https://connect.stripe.com/", StringComparison.Ordinal)
                || token.Length == 0)
            {
                return (false, string.Empty, string.Empty,
                    "LorleVel did not return a Stripe connection page.");
            }
            return (true, url, token, string.Empty);
        }
        catch (Exception)
        {
            // Network failures, unreadable bodies and cancellation all arrive here and read as the
            // hub being unreachable.
            return (false, string.Empty, string.Empty,
                "LorleVel could not be reached to connect Stripe.");
        }
    }

    /// <summary>
    /// Polls once. `Ready` means the single-use credential came back too
    /// and `ChurchToken` is what the church keeps.
    /// </summary>
    public static async Task<(bool Ready, bool Terminal, string AccountId,
        string ChurchToken, string Error)> PollAsync(
        string pollToken,
        CancellationToken cancellationToken)
    {
        try
        {
            using var client = new HttpClient();
            using var response = await client.GetAsync(
                BaseUrl() + "/v1/stripe/connect/result?token="
                + Uri.EscapeDataString(pollToken ?? string.Empty),
                cancellationToken);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            using var document = JsonDocument.Parse(
                string.IsNullOrWhiteSpace(body) ? "{}" : body);
            var root = document.RootElement;

            // 410 Gone is the only terminal answer: the poll token expired and polling should
            // stop.
            if (response.StatusCode == HttpStatusCode.Gone)
            {
                return (false, true, string.Empty, string.Empty,
                    Text(root, "error", "That Stripe connection expired. Try again."));
            }
            // Other error codes are neither ready nor terminal and carry no error text, so a
            // caller can keep polling.
            if (!response.IsSuccessStatusCode)
            {
                // Still waiting on Stripe, or a hub hiccup; the caller decides.
                return (false, false, string.Empty, string.Empty, string.Empty);
            }

            // Ready is true only for a JSON literal true; a string "true" or a missing field stays
            // false. The account id and token are returned even when not ready.
            var ready = root.TryGetProperty("ready", out var readyProperty)
                && readyProperty.ValueKind == JsonValueKind.True;
            return (ready, false,
                Text(root, "accountId", string.Empty),
                Text(root, "churchToken", string.Empty),
                string.Empty);
        }
        catch (Exception)
        {
            // Exceptions carry a message but are still reported as non-terminal.
            return (false, false, string.Empty, string.Empty,
                "LorleVel could not be reached to finish the Stripe connection.");
        }
    }

    /// <summary>Cancels one connected account's repeating gift; the platform key stays server-side.</summary>
    public static async Task<(bool OK, string Error)> CancelAsync(
        string accountId,
        string churchToken,
        string subscriptionId,
        CancellationToken cancellationToken)
    {
        try
        {
            using var client = new HttpClient();
            // The anonymous object is sent as JSON with the property names accountId, churchToken
            // and subscriptionId.
            using var response = await client.PostAsJsonAsync(
                BaseUrl() + "/v1/stripe/connect/cancel",
                new { accountId, churchToken, subscriptionId },
                cancellationToken);
            // On success the body is not read; only a failure is parsed for the hub's error text.
            if (response.IsSuccessStatusCode)
                return (true, string.Empty);

            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            using var document = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body);
            return (false, Text(document.RootElement, "error", "Stripe did not cancel that schedule."));
        }
        catch (Exception)
        {
            return (false, "LorleVel could not be reached to cancel that schedule.");
        }
    }

    private static string BaseUrl()
    {
        var configured = Environment.GetEnvironmentVariable("LORLEVEL_HOSTED_URL") ?? string.Empty;
        // A non-blank environment value overrides the built-in address; trailing slashes are
        // trimmed so the /v1 paths join with a single slash.
        if (!string.IsNullOrWhiteSpace(configured))
            return configured.Trim().TrimEnd('/');
        return "https://hosted.lorlevel.example";
    }

    private static string Text(JsonElement root, string name, string fallback)
    {
        // Returns the fallback when the root is not an object, the property is absent, or its
        // string is null or blank.
        if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty(name, out var value))
            return fallback;
        var text = value.GetString();
        return string.IsNullOrWhiteSpace(text) ? fallback : text;
    }
}
