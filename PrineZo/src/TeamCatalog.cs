/*
 * Holds rules for recurring team slides: visibility values, URL-style slugs, preview keys, tab
 * captions and description cleanup. Visibility is reduced to one of three constants before any
 * website check. Public descriptions pass through NormalizeDescription and then a contact-detail
 * filter. PreviewKey and TryParsePreviewKey round-trip positive ids.
 */
using System;
using System.Globalization;
using System.Text;

namespace PrineZo;

/// <summary>Run-time catalog rules for recurring team presentation slides.</summary>
public static class TeamCatalog
{
    public const string Hidden = "hidden";
    public const string Members = "members";
    public const string Public = "public";

    /// <summary>
    /// Case and surrounding spaces are ignored, and any unknown, empty or null value falls to
    /// Hidden, so a stored value outside the three constants hides the team.
    /// </summary>
    public static string NormalizeVisibility(string? value)
    {
        return (value ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            Public => Public,
            Members => Members,
            _ => Hidden
        };
    }

    /// <summary>
    /// Members visibility depends on the caller's signedIn flag, and hidden is never shown.
    /// </summary>
    public static bool ShownOnWebsite(string? visibility, bool signedIn)
    {
        return NormalizeVisibility(visibility) switch
        {
            Public => true,
            Members => signedIn,
            _ => false
        };
    }

    public static string SlugFromName(string? name)
    {
        StringBuilder builder = new();
        bool lastDash = false;
        // Keeps ASCII letters and digits and turns each run of other characters into one dash; "
        // Youth & Kids!" builds "youth-kids-" and trims to "youth-kids". Accented letters count as
        // separators.
        foreach (char ch in (name ?? string.Empty).Trim().ToLowerInvariant())
        {
            if (ch is >= 'a' and <= 'z' or >= '0' and <= '9')
            {
                builder.Append(ch);
                lastDash = false;
                continue;
            }
            // The builder-length check stops leading separators from producing a dash.
            if (builder.Length > 0 && !lastDash)
            {
                builder.Append('-');
                lastDash = true;
            }
        }
        string slug = builder.ToString().Trim('-');
        // The slug is cut to 64 characters and trimmed again, because the cut can end on a dash.
        if (slug.Length > 64)
            slug = slug[..64].Trim('-');
        return slug.Length == 0 ? "team" : slug;
    }

    public static string PreviewKey(int teamId)
    {
        // Non-positive ids give an empty key, which TryParsePreviewKey also rejects.
        return teamId <= 0 ? string.Empty : "team-" + teamId.ToString(CultureInfo.InvariantCulture);
    }

    public static string DefaultDescription(string builtInKey)
    {
        return (builtInKey ?? string.Empty).Trim() switch
        {
            "nursery" => Strings.Team_DescNursery,
            "security" => Strings.Team_DescSecurity,
            "deacons" => Strings.Team_DescDeacons,
            "trustees" => Strings.Team_DescTrustees,
            "staff" => Strings.Team_DescStaff,
            "military" => Strings.Team_DescMilitary,
            _ => string.Empty
        };
    }

    /// <summary>Caption for the team's presentation tab: the tab name when
    /// one is set, otherwise the team name.</summary>
    public static string TabCaption(string? name, string? tabName)
    {
        string tab = NormalizeTabName(tabName);
        return tab.Length > 0 ? tab : (name ?? string.Empty).Trim();
    }

    public static string NormalizeTabName(string? value)
    {
        // Line breaks become spaces and repeated spaces collapse to one before the 40-character
        // cap.
        string text = (value ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ').Trim();
        while (text.Contains("  ", StringComparison.Ordinal))
            text = text.Replace("  ", " ", StringComparison.Ordinal);
        if (text.Length > 40)
            text = text[..40].Trim();
        return text;
    }

    public static string NormalizeDescription(string? value)
    {
        // Line endings become LF before trimming and the 1000-character cap.
        string text = (value ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Trim();
        if (text.Length > 1000)
            text = text[..1000].Trim();
        return text;
    }

    /// <summary>Description safe for a public/members page. Text that holds
    /// contact details (email or phone) is dropped rather than published;
    /// the stored text is left as it is.</summary>
    public static string PublicDescription(string? value)
    {
        string text = NormalizeDescription(value);
        return text.Length == 0 || RecurringSlideRegistry.IsContactDetail(text) ? string.Empty : text;
    }

    public static bool TryParsePreviewKey(string? key, out int teamId)
    {
        teamId = 0;
        // NumberStyles.None accepts only digits after "team-", so signs, spaces and decimals fail,
        // and "team-0" fails the positive check.
        return !string.IsNullOrWhiteSpace(key)
            && key.StartsWith("team-", StringComparison.Ordinal)
            && int.TryParse(key.AsSpan(5), NumberStyles.None, CultureInfo.InvariantCulture, out teamId)
            && teamId > 0;
    }

    public static string ScheduleLine(DateTime? date, string? name, string? post)
    {
        string volunteer = RecurringSlideRegistry.PublicRosterLine(name, post);
        // An empty roster line or a missing date returns the roster line alone; otherwise a
        // month-and-day prefix is added, such as "March 5 — ..." in an English culture.
        if (volunteer.Length == 0 || date is null)
            return volunteer;
        string when = date.Value.ToString("MMMM d", CultureInfo.CurrentCulture);
        return when + " — " + volunteer;
    }
}
