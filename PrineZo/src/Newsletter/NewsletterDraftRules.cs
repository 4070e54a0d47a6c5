/*
 * Small pure helpers for editing a newsletter draft. They pick the default month, decide when
 * saving must ask before replacing another marked draft, and round-trip the mail format through a
 * stored text setting. They also check the optional web page address against the church site and
 * spot prayer wording in sections.
 */
namespace PrineZo.Newsletter;

public sealed class NewsletterPublishChoice
{
    public bool PostToBlog { get; set; } = true;
    public bool PostToUrl { get; set; }
    public string PageUrl { get; set; } = string.Empty;
}

public static class NewsletterDraftRules
{
    public static DateTime DefaultMonth(DateTime today)
    {
        // First day of the following month; mid-December gives January 1 of the next year, and the
        // 31st of a month gives the 1st of the next.
        return new DateTime(today.Year, today.Month, 1).AddMonths(1);
    }

    /// <summary>True when a saved draft is marked and it is not the one being edited.</summary>
    public static bool NeedsReplaceConfirm(bool marked, int? savedId, int? editingId)
    {
        // No saved draft (null savedId) never asks. A saved id with a null editing id always
        // differs, so it asks.
        return marked && savedId.HasValue && savedId != editingId;
    }

    public static NewsletterMailFormat ParseFormat(string? stored)
    {
        // Null, blank or unknown stored text falls back to Both. The names written by
        // FormatSetting parse back to the same value in any letter case.
        if (string.Equals(stored, nameof(NewsletterMailFormat.HtmlOnly), StringComparison.OrdinalIgnoreCase))
        {
            return NewsletterMailFormat.HtmlOnly;
        }

        if (string.Equals(stored, nameof(NewsletterMailFormat.PdfOnly), StringComparison.OrdinalIgnoreCase))
        {
            return NewsletterMailFormat.PdfOnly;
        }

        return NewsletterMailFormat.Both;
    }

    public static string FormatSetting(NewsletterMailFormat format)
    {
        return format switch
        {
            NewsletterMailFormat.HtmlOnly => nameof(NewsletterMailFormat.HtmlOnly),
            NewsletterMailFormat.PdfOnly => nameof(NewsletterMailFormat.PdfOnly),
            _ => nameof(NewsletterMailFormat.Both)
        };
    }

    /// <summary>Returns an error key, or null when the optional page is fine.</summary>
    public static string? PublishBlock(NewsletterPublishChoice? choice, string churchSite)
    {
        // Only the PostToUrl choice is checked; PostToBlog plays no part here.
        if (choice == null || !choice.PostToUrl)
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(choice.PageUrl))
        {
            // Returns resource keys, not display text, so callers look up the message.
            return "Newsletter_UrlRequired";
        }

        if (!SameChurchSite(choice.PageUrl, churchSite))
        {
            return "Newsletter_UrlOtherSite";
        }

        return null;
    }

    public static bool SameChurchSite(string pageUrl, string churchSite)
    {
        // Both addresses must parse as absolute URIs after trimming; relative or blank input
        // fails.
        if (!Uri.TryCreate((pageUrl ?? string.Empty).Trim(), UriKind.Absolute, out var page))
        {
            return false;
        }

        if (!Uri.TryCreate((churchSite ?? string.Empty).Trim(), UriKind.Absolute, out var site))
        {
            return false;
        }

        if (page.Scheme != Uri.UriSchemeHttp && page.Scheme != Uri.UriSchemeHttps)
        {
            return false;
        }

        if (site.Scheme != Uri.UriSchemeHttp && site.Scheme != Uri.UriSchemeHttps)
        {
            return false;
        }

        return string.Equals(page.Host, site.Host, StringComparison.OrdinalIgnoreCase);
    }

    public static bool MentionsPrayer(IEnumerable<NewsletterSection>? sections)
    {
        if (sections == null)
        {
            return false;
        }

        foreach (var section in sections)
        {
            var text = (section.Heading ?? string.Empty) + " " + (section.Body ?? string.Empty);
            // A plain substring test, so "prayers" or "Prayer list" also match, in heading or
            // body.
            if (text.Contains("prayer", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
}
