using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Builds the delete confirmation text. Appends the tag/contact name after a type so the user can read which item will be removed.
/// </summary>
public static class DeleteConfirmText
{
    /// <summary>Longest tag/contact name shown. Keeps confirm boxes readable for very long names.</summary>
    public const int MaxNameLength = 80;

    private static readonly Regex Spaces = new(@"\s+", RegexOptions.CultureInvariant);

    /// <summary>Trims, collapses whitespace, and shortens a tag/contact name for display in confirmation text.</summary>
    public static string ItemName(string? name, int maxLength = MaxNameLength)
    {
        string trimmed = Spaces.Replace(name ?? string.Empty, " ").Trim();
        // A limit under 1 turns off shortening.
        if (maxLength < 1 || trimmed.Length <= maxLength) return trimmed;
        int take = maxLength;
        // Steps back one so a surrogate pair is never cut in half; the result may then be one
        // character shorter than the limit.
        if (char.IsHighSurrogate(trimmed[take - 1])) take--;
        // The ellipsis is added after the cut, so the shown text can be one character longer than
        // maxLength.
        return trimmed[..take].TrimEnd() + "\u2026";
    }

    /// <summary>
    /// Builds confirmation body text: the type phrase from the resource file plus the item name, then the caller's own warning text.
    /// </summary>
    public static string Ask(string? name, string? note = null)
    {
        string item = ItemName(name);
        // An empty or whitespace-only name uses the unnamed phrasing and does not show empty
        // quotes.
        string sentence = item.Length == 0
            ? Strings.Get("Delete_ConfirmUnnamed")
            : string.Format(CultureInfo.CurrentCulture, Strings.Get("Delete_ConfirmNamed"), item);
        string more = (note ?? string.Empty).Trim();
        return more.Length == 0 ? sentence : sentence + " " + more;
    }

    /// <summary>Confirmation text for a template that has a {0} placeholder for the item name.</summary>
    public static string Format(string? template, string? name)
    {
        string item = ItemName(name);
        // Falls back to the standard question when the template has no {0} or there is no name to
        // fill in.
        if (item.Length == 0 || string.IsNullOrEmpty(template) || !template.Contains("{0}"))
            return Ask(name);
        // The shortened name is inserted, not the raw one.
        return string.Format(CultureInfo.CurrentCulture, template, item);
    }
}
