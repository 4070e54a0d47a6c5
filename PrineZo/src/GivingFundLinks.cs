/*
 * Builds and normalizes the giving page addresses used for links and QR codes. PageAddress joins
 * the church site's origin with a saved folder, or accepts a full http(s) address. FundAddress and
 * AllFundsAddress add or strip the fund query value, and PageToStore decides what text to save.
 * All parsing goes through TryHttp, so only absolute http and https addresses survive, and
 * rebuilding a query through WithQuery drops any fragment.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>Urls for &quot;pay one fund&quot; on the church site and helpers for the projector.</summary>
public static class GivingFundLinks
{
    /// <summary>
    /// Fund id 0 stands for every fund; FundAddress returns empty for it and for any negative id.
    /// </summary>
    public const int AllFundsId = 0;
    public const string DefaultPagePath = "giving";
    public const string MediaTag = "giving";

    /// <summary>True when Stripe giving is enabled and the account id is valid.</summary>
    public static bool StripeGivingIsOn(bool enabled, string? accountId) =>
        enabled && StripeConnect.IsAccountId(accountId);

    /// <summary>
    /// Address people open for church giving, usually <c>{church site}/giving</c>.
    /// Full <c>http</c> links are kept as-is (fund lines removed for the page address).
    /// Otherwise <paramref name="savedPage"/> is a folder name under the church site; empty uses <see cref="DefaultPagePath"/>.
    /// </summary>
    public static string PageAddress(string? website, string? savedPage)
    {
        string typed = (savedPage ?? string.Empty).Trim();
        // A full http(s) page address ignores the website entirely, and any fund value in it is
        // removed.
        if (IsHttp(typed))
        {
            return WithoutFund(typed);
        }
        if (!TryOrigin(website, out string origin))
        {
            return string.Empty;
        }
        // An empty folder uses the default. Slashes at either end are trimmed, so "/giving/" and
        // "giving" both give the origin plus /giving.
        string page = typed.Length == 0 ? DefaultPagePath : typed.Trim().Trim('/');
        // A rejected folder returns empty rather than a partial address.
        if (!IsPagePath(page))
        {
            return string.Empty;
        }
        return origin + "/" + page;
    }

    /// <summary>Same address as <see cref="PageAddress"/> with <c>?fund=</c> for one fund.</summary>
    public static string FundAddress(string? pageAddress, int fundId)
    {
        if (fundId <= 0 || !TryHttp(pageAddress, out var uri))
        {
            return string.Empty;
        }
        // Existing fund values are removed before the new one is appended. The result therefore
        // has exactly one fund pair, placed after any other query values.
        var pairs = QueryPairs(uri!.Query);
        pairs.RemoveAll(pair => pair.Key.Equals("fund", StringComparison.OrdinalIgnoreCase));
        pairs.Add(new KeyValuePair<string, string>("fund", fundId.ToString(CultureInfo.InvariantCulture)));
        return WithQuery(uri, pairs);
    }

    public static string AllFundsAddress(string? pageAddress) =>
        IsHttp(pageAddress) ? WithoutFund(pageAddress!) : string.Empty;

    /// <summary>What to store, or <c>null</c> when the text cannot become a link.</summary>
    public static string? PageToStore(string? website, string? typed)
    {
        // Each return value means something different: empty means use the default page, null
        // means the text cannot become a link, and anything else is saved.
        string text = (typed ?? string.Empty).Trim();
        if (text.Length == 0)
        {
            return string.Empty;
        }
        string address = PageAddress(website, text);
        if (address.Length == 0)
        {
            return null;
        }
        string defaultAddress = PageAddress(website, string.Empty);
        // An address equal to the default, ignoring case and a trailing slash, is stored as empty
        // so that it follows later website changes.
        if (defaultAddress.Length > 0 && SameAddress(address, defaultAddress))
        {
            return string.Empty;
        }
        if (IsHttp(text))
        {
            return WithoutFund(text);
        }
        // Relative folders are stored trimmed of slashes, matching how PageAddress reads them
        // back.
        return text.Trim().Trim('/');
    }

    public static string ExternalAddress(string? url)
    {
        if (!TryHttp(url, out var uri))
        {
            return string.Empty;
        }
        string address = uri!.AbsoluteUri;
        // AbsoluteUri is the normalized, escaped form. Anything over 500 characters is refused as
        // empty.
        return address.Length > 500 ? string.Empty : address;
    }

    /// <summary>File name for a saved QR picture; slug from the fund title.</summary>
    public static string DownloadName(int fundId, string? fundName, bool slide) =>
        "giving-" + (fundId <= 0 ? "all-funds" : Slug(fundName)) + (slide ? "-slide" : "-print") + ".png";

    /// <summary>
    /// Lower-cases the name, keeps ASCII letters and digits, and collapses each run of other
    /// characters into one hyphen that never leads; a trailing hyphen is trimmed. "Building Fund!"
    /// becomes building-fund, so DownloadName gives giving-building-fund-slide.png for a slide. A
    /// name with no ASCII letters or digits becomes fund.
    /// </summary>
    private static string Slug(string? name)
    {
        var sb = new System.Text.StringBuilder();
        foreach (char c in (name ?? string.Empty).Trim().ToLowerInvariant())
        {
            if (char.IsAsciiLetterOrDigit(c))
            {
                sb.Append(c);
            }
            else if (sb.Length > 0 && sb[^1] != '-')
            {
                sb.Append('-');
            }
        }
        string slug = sb.ToString().Trim('-');
        return slug.Length == 0 ? "fund" : slug;
    }

    /// <summary>
    /// Forward slashes are allowed for nested folders. Empty or over-200-character paths, parent
    /// steps, backslashes, whitespace and the ?, # and : characters are rejected.
    /// </summary>
    private static bool IsPagePath(string path) =>
        path.Length > 0 && path.Length <= 200
        && !path.Contains("..", StringComparison.Ordinal) && !path.Contains('\\')
        && path.All(c => !char.IsWhiteSpace(c) && c != '?' && c != '#' && c != ':');

    private static bool SameAddress(string left, string right) =>
        string.Equals(TrimSlash(left), TrimSlash(right), StringComparison.OrdinalIgnoreCase);

    private static string TrimSlash(string address) => address.Trim().TrimEnd('/');

    /// <summary>Drops <c>fund</c> from a full address; other query lines stay.</summary>
    private static string WithoutFund(string address)
    {
        if (!TryHttp(address, out var uri))
        {
            return string.Empty;
        }
        var pairs = QueryPairs(uri!.Query);
        pairs.RemoveAll(pair => pair.Key.Equals("fund", StringComparison.OrdinalIgnoreCase));
        return WithQuery(uri, pairs);
    }

    private static string WithQuery(Uri uri, List<KeyValuePair<string, string>> pairs)
    {
        // GetLeftPart(Path) keeps scheme, host, port and path, dropping the old query and any
        // fragment. With no pairs left, the address ends without a question mark.
        string basePart = uri.GetLeftPart(UriPartial.Path);
        if (pairs.Count == 0)
        {
            return basePart;
        }
        // Keys and values are re-escaped with EscapeDataString, so spaces become %20.
        string query = string.Join("&", pairs.Select(pair =>
            Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
        return basePart + "?" + query;
    }

    private static List<KeyValuePair<string, string>> QueryPairs(string query)
    {
        var pairs = new List<KeyValuePair<string, string>>();
        // Pieces without = keep an empty value and pieces with an empty key are dropped.
        // UnescapeDataString leaves + as it is rather than turning it into a space.
        string text = query.TrimStart('?');
        if (text.Length == 0)
        {
            return pairs;
        }
        foreach (string piece in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int at = piece.IndexOf('=');
            string key = Uri.UnescapeDataString(at < 0 ? piece : piece[..at]);
            string value = at < 0 ? string.Empty : Uri.UnescapeDataString(piece[(at + 1)..]);
            if (key.Length > 0)
            {
                pairs.Add(new KeyValuePair<string, string>(key, value));
            }
        }
        return pairs;
    }

    private static bool TryOrigin(string? website, out string origin)
    {
        origin = string.Empty;
        if (!TryHttp(website, out var uri))
        {
            return false;
        }
        // Authority keeps scheme, host and any non-default port, so a site address with a path
        // still yields just the origin.
        origin = uri!.GetLeftPart(UriPartial.Authority).TrimEnd('/');
        return origin.Length > 0;
    }

    private static bool IsHttp(string? address) => TryHttp(address, out _);

    private static bool TryHttp(string? address, out Uri? uri)
    {
        uri = null;
        // The out value is set only inside the final clause, so it stays null unless the text is
        // an absolute http or https address.
        return Uri.TryCreate((address ?? string.Empty).Trim(), UriKind.Absolute, out var result)
               && result is not null
               && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps)
               && (uri = result) is not null;
    }
}
