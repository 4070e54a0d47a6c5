using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Advice about the sermon and prayer website form settings.
/// </summary>
/// <remarks>
/// They must be web addresses, not filenames.
/// </remarks>
public static class WebsiteFormUrlHint
{
    public static bool NeedsWebPage(string? value)
    {
        var text = (value ?? string.Empty).Trim();
        // An empty or whitespace value is not flagged. Only a non-empty value that is not http is
        // flagged.
        return text.Length > 0 && !SermonWebsiteForm.IsHttp(text);
    }

    /// <summary>The advice for whichever of the two settings cannot be used; empty when both can.</summary>
    public static string Describe(string? sermon, string? prayer, CultureInfo? culture = null)
    {
        // Uses the current UI culture when none is given.
        var resource = culture ?? CultureInfo.CurrentUICulture;
        var broken = new List<string>();
        if (NeedsWebPage(sermon))
        {
            broken.Add(string.Format(resource, Strings.Get("ApplicationSettings_WebsiteFormNotUrlSermon", resource), (sermon ?? string.Empty).Trim()));
        }

        if (NeedsWebPage(prayer))
        {
            broken.Add(string.Format(resource, Strings.Get("ApplicationSettings_WebsiteFormNotUrlPrayer", resource), (prayer ?? string.Empty).Trim()));
        }

        if (broken.Count == 0)
        {
            return string.Empty;
        }

        // One broken setting is inserted alone. Two are joined by the "And" format before going
        // into the outer message.
        return string.Format(resource, Strings.Get("ApplicationSettings_WebsiteFormNotUrl", resource), broken.Count == 1 ? broken[0] : string.Format(resource, Strings.Get("ApplicationSettings_WebsiteFormNotUrlAnd", resource), broken[0], broken[1]));
    }
}
