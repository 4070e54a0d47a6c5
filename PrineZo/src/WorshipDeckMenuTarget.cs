/*
 * Finds the plan row that a generate-deck menu command applies to, returning its index or -1.
 * Index tries the selected row first and otherwise scans from the top. For each row, Match tests
 * the role against the row's kind, deck id or generated source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Which plan row a right-clicked “Generate deck” belongs to. Prefers the selected row so
/// duplicate sources each get their own deck; falls back to the first matching source.
/// </summary>
public static class WorshipDeckMenuTarget
{
    public static int Index(
        IReadOnlyList<WorshipPlanItem> items,
        int selected,
        string role,
        Func<int, string> sourceOf)
    {
        if (items is null || string.IsNullOrEmpty(role) || sourceOf is null)
        {
            return -1;
        }

        // An out-of-range selection such as -1 fails here, and the scan runs instead.
        int preferred = Match(items, selected, role, sourceOf);
        if (preferred >= 0)
        {
            return preferred;
        }

        for (int i = 0; i < items.Count; i++)
        {
            int fallback = Match(items, i, role, sourceOf);
            if (fallback >= 0)
            {
                return fallback;
            }
        }

        return -1;
    }

    private static int Match(IReadOnlyList<WorshipPlanItem> items, int index, string role, Func<int, string> sourceOf)
    {
        if (index < 0 || index >= items.Count)
        {
            return -1;
        }

        WorshipPlanItem item = items[index];
        string kind = WorshipItemKinds.Normalize(item.Kind);
        // A role like "deck:7" matches only a generated row with deck id 7. Text after the prefix
        // that is not an integer falls through to the plain kind test.
        if (role.StartsWith("deck:", StringComparison.Ordinal) && int.TryParse(role["deck:".Length..], NumberStyles.Integer, CultureInfo.InvariantCulture, out int deckId))
        {
            if (kind != WorshipItemKinds.Generated || item.GeneratedDeckId != deckId)
            {
                return -1;
            }

            return index;
        }

        if (kind == role)
        {
            return index;
        }

        if (kind != WorshipItemKinds.Generated)
        {
            return -1;
        }

        // When no source is recorded, a hint built from the row's kind and title is used instead.
        string source = sourceOf(item.GeneratedDeckId) ?? string.Empty;
        if (source.Length == 0)
        {
            source = WorshipGeneratedDeckMatch.SourceHint(item.Kind, item.Title);
        }

        // Generated rows match a role through their source, compared without case: CheckEmail for
        // Speaker, Prayer for Prayer and Calendar for Announcements.
        if (role == WorshipItemKinds.Speaker && source.Equals(WorshipGeneratedSource.CheckEmail, StringComparison.OrdinalIgnoreCase))
        {
            return index;
        }

        if (role == WorshipItemKinds.Prayer && source.Equals(WorshipGeneratedSource.Prayer, StringComparison.OrdinalIgnoreCase))
        {
            return index;
        }

        if (role == WorshipItemKinds.Announcements && source.Equals(WorshipGeneratedSource.Calendar, StringComparison.OrdinalIgnoreCase))
        {
            return index;
        }

        return -1;
    }
}
