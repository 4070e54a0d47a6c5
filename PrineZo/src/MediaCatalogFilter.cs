namespace PrineZo;

/// <summary>
/// Picks out the slides that match what the producer has typed and the kind
/// of file they want, before the result is written out to the workflow.
///
/// This stands alone on purpose: the Media Library window is tied to the
/// database and to the screen. It is kept here so that it can be checked
/// without a database, and so that the search box and the stopping-point
/// error always agree on what counts as a match.
/// </summary>
public static class MediaCatalogFilter
{
    /// <summary>
    /// Matches against the title, the tags, the notes, the file name and the
    /// credit. An empty search matches every slide of that kind.
    /// </summary>
    /// <param name="requiredUse">
    /// When given, keep only the slides cleared for that use. Blank means
    /// keep them all.
    /// </param>
    public static List<MediaItem> Match(
        IReadOnlyList<MediaItem>? items,
        string? text,
        string? kind,
        string? requiredUse = null,
        DateTime? today = null)
    {
        List<MediaItem> matches = new();
        // Null or empty input gives an empty list, never null.
        if (items is null || items.Count == 0)
        {
            return matches;
        }

        // The search text is trimmed, so a query of only spaces matches every item that passes the
        // other filters.
        string query = (text ?? string.Empty).Trim();

        foreach (MediaItem item in items)
        {
            // Items with a reserved tag are always hidden, even with an empty search.
            if (RestrictedDocumentRules.HasReservedTag(item.Tags)) continue;
            if (!MediaKinds.Matches(item, kind)) continue;
            if (query.Length > 0 && !TitleOrTagContains(item, query)) continue;
            // Rights are checked against today's date unless a date is passed, so tests can fix
            // the day.
            if (!string.IsNullOrWhiteSpace(requiredUse)
                && !MediaRightsRules.ClearedFor(item.Rights, requiredUse, today ?? DateTime.Today))
                continue;
            matches.Add(item);
        }
        return matches;
    }

    /// <summary>
    /// Ordinal case-insensitive, the same as the rest of this codebase.
    /// </summary>
    private static bool TitleOrTagContains(MediaItem item, string query)
    {
        // The title is checked first because it is the most likely match; the other fields are
        // checked only when it fails.
        if ((item.Title ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // A longer note, the file name or a credit is searchable too.
        if ((item.Notes ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase)
            || (item.FileName ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase)
            || (item.Rights?.Credit ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (item.Tags is null)
        {
            return false;
        }

        foreach (string tag in item.Tags)
        {
            // A null tag counts as empty and does not throw.
            if ((tag ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
}
