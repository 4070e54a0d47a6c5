using System;
using System.Windows.Forms;

namespace PrineZo.CustomControls;

/// <summary>
/// Shared name-search behavior for match lists and dropdowns.
/// Searches need 2+ characters; keep at least 3 matches visible.
/// </summary>
public static class NameLookupRules
{
    /// <summary>Minimum characters before loading match panels.</summary>
    public const int MinLetters = 2;

    /// <summary>Visible height target for <see cref="ListBox"/> or dropdown exact-match matches.</summary>
    public const int MinVisibleMatches = 3;

    /// <summary>True when the stripped search text is long enough to look up.</summary>
    public static bool LongEnough(string? text) => (text ?? string.Empty).Trim().Length >= MinLetters;

    /// <summary>Trimmed search text when long enough to look up; otherwise empty.</summary>
    public static string Prefix(string? text)
    {
        // Text shorter than MinLetters after trimming becomes empty, so callers can treat an empty
        // result as meaning no search.
        string stripped = (text ?? string.Empty).Trim();
        return stripped.Length < MinLetters ? string.Empty : stripped;
    }

    /// <summary>Approximate pixel height for three full rows in a list.</summary>
    public static int HeightForRows(int rowHeight) => Math.Max(16, rowHeight) * MinVisibleMatches + 6;

    /// <summary>Height that shows three complete rows (never smaller than requested).</summary>
    public static int MatchListHeight(ListBox? list, int requested)
    {
        // Row height is never taken below 16; a 20px row gives 20 * 3 + 6 = 66px.
        int fromItems = HeightForRows(list?.ItemHeight ?? 20);
        return Math.Max(requested, fromItems);
    }

    /// <summary>
    /// Prefer at least three comboBox rows when Items exist (bulk picks, promo lists).
    /// </summary>
    public static void ShowAtLeastThree(ComboBox? combo)
    {
        if (combo is null)
        {
            return;
        }

        combo.IntegralHeight = false;
        if (combo.MaxDropDownItems < 8)
        {
            combo.MaxDropDownItems = 8;
        }

        // The dropdown shows between 3 and 8 rows; with 0 items it still makes room for 3.
        int visible = Math.Max(MinVisibleMatches, Math.Min(combo.Items.Count, 8));
        int wantDrop = Math.Max(16, combo.ItemHeight) * visible + 4;
        if (combo.DropDownHeight < wantDrop)
        {
            combo.DropDownHeight = wantDrop;
        }
    }

    /// <summary>
    /// Returns the Y in <paramref name="parent"/> for a control that lives in a nested panel
    /// (match lists are often parented above their field row).
    /// </summary>
    public static int? TopOver(Control? parent, Control? target)
    {
        if (parent is null || target?.Parent is null || target.IsDisposed || parent.IsDisposed)
        {
            return null;
        }

        // Goes through screen coordinates so the offset is right even when target and parent sit
        // in different containers.
        var screen = target.Parent.PointToScreen(target.Location);
        return parent.PointToClient(screen).Y;
    }

    /// <summary>
    /// Seeds match list Top from <paramref name="target"/> (first name / company box)
    /// before heights are applied, so the list stacks over the field instead of the anchor's column.
    /// </summary>
    public static void ShowListOver(ListBox? list, Control? target)
    {
        if (list is null)
        {
            return;
        }

        if (TopOver(list.Parent, target) is { } top)
        {
            // The top is kept at 0 or more so the list never starts above its parent's edge.
            list.Top = Math.Max(0, top);
        }

        // IntegralHeight is turned off first, or the list would snap its height down to whole rows
        // and could lose the third match.
        list.IntegralHeight = false;
        list.Height = MatchListHeight(list, list.Height);
        list.BringToFront();
    }

    /// <summary>Hide KnownAs nick when it merely repeats first name.</summary>
    public static string DistinctNick(string? nick, string? first)
    {
        // The nickname counts only if it is at least MinLetters long after trimming; a one-letter
        // nickname is hidden.
        string stripped = Prefix(nick);
        string f = (first ?? string.Empty).Trim();
        if (stripped.Length == 0 || string.Equals(stripped, f, StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }

        return stripped;
    }
}
