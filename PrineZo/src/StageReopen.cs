/*
 * Decides whether a saved stage monitor id can be used again by checking it against the connected
 * ids. Ids are trimmed and compared without regard to case. IdToSave keeps a used id only when it
 * is connected. NoteKey returns a text key explaining why the saved id is not reused, or empty
 * when it is available.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

public static class StageReopen
{
    /// <summary>
    /// A blank saved id or a null list is never allowed; null entries in the list count as empty.
    /// </summary>
    public static bool Allowed(string savedId, IReadOnlyList<string> connectedIds, string projectorId)
    {
        string saved = (savedId ?? string.Empty).Trim();
        if (saved.Length == 0 || connectedIds == null)
        {
            return false;
        }

        foreach (string connected in connectedIds)
        {
            if (string.Equals((connected ?? string.Empty).Trim(), saved, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    public static string IdToSave(string usedId, IReadOnlyList<string> connectedIds, string projectorId)
    {
        string used = (usedId ?? string.Empty).Trim();
        if (!Allowed(used, connectedIds, projectorId))
        {
            return string.Empty;
        }

        return used;
    }

    /// <summary>
    /// Example: saved "" gives Stage_NoMonitorSaved; saved "B" with connected ["b"] gives an empty
    /// key; with ["A"] or a null list it gives Stage_SavedMissing.
    /// </summary>
    public static string NoteKey(string savedId, IReadOnlyList<string> connectedIds, string projectorId)
    {
        string saved = (savedId ?? string.Empty).Trim();
        if (saved.Length == 0)
        {
            return "Stage_NoMonitorSaved";
        }

        if (Allowed(saved, connectedIds, projectorId))
        {
            return string.Empty;
        }

        return "Stage_SavedMissing";
    }
}
