/*
 * Filters group names down to those that, once trimmed, equal one of a fixed set of staff words
 * ignoring case, keeping each once in input order.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Picks notification groups for a church staff alert. Only whole group
/// names that mean staff count, each kept once.
/// </summary>
public static class StaffGroupMatch
{
    /// <summary>
    /// Matches are on whole names only, so adding a word here widens who receives urgent alerts.
    /// </summary>
    private static readonly string[] Names = { "staff", "personal", "equipo", "equipe", "직원", "스태프", "교역자" };

    public static IReadOnlyList<string> Choose(IEnumerable<string>? groupNames)
    {
        var found = new List<string>();
        if (groupNames == null)
        {
            return found;
        }
        foreach (string name in groupNames)
        {
            string trimmed = (name ?? string.Empty).Trim();
            // Duplicates are compared ignoring case, so ["Staff", " staff ", "Staff Meeting",
            // "Equipo"] gives ["Staff", "Equipo"]. The first spelling is kept, and partial names
            // never match.
            if (trimmed.Length == 0 || found.Exists(item => string.Equals(item, trimmed, StringComparison.OrdinalIgnoreCase)))
            {
                continue;
            }
            if (IsStaff(trimmed))
            {
                found.Add(trimmed);
            }
        }
        return found;
    }

    private static bool IsStaff(string name)
    {
        foreach (string word in Names)
        {
            if (string.Equals(name, word, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
}
