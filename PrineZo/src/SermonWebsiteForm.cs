namespace PrineZo;

/// <summary>The address of the sermon form on the church website.</summary>
public static class SermonWebsiteForm
{
    /// <summary>
    /// The sermon notes URL from the app settings wins; the sermon page URL is the fallback.
    /// Only absolute http or https addresses with a host count.
    /// </summary>
    public static string Url(string? appSettingsSermonNotesUrl, string? sermonPageUrl)
    {
        var fromFile = Http(appSettingsSermonNotesUrl);
        // An invalid or non-http notes URL falls through to the page URL; if both fail the result
        // is empty.
        return fromFile.Length > 0 ? fromFile : Http(sermonPageUrl);
    }

    /// <summary>A web preview URL with no real scheme is a page that will never load.</summary>
    public static bool IsHttp(string? value)
        => Http(value).Length > 0;

    private static string Http(string? value)
    {
        var text = (value ?? string.Empty).Trim();
        // Relative addresses and schemes such as ftp or file give empty.
        if (!Uri.TryCreate(text, UriKind.Absolute, out var uri)) return string.Empty;
        if (!uri.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
            && !uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            return string.Empty;
        // The trimmed input is returned as typed, not the normalised Uri text.
        return string.IsNullOrEmpty(uri.Host) ? string.Empty : text;
    }
}
