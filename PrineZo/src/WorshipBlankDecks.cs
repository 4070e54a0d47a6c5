using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Rules for “blank” PowerPoints that are really plain speaker/prayer/notices slots.
/// </summary>
public static class WorshipBlankDecks
{
    /// <summary>True when every saved item is a simple <see cref="WorshipItemKinds.Header"/> line.</summary>
    public static bool IsBlank(IEnumerable<string> kinds)
    {
        // A null list counts as blank, and so does an empty one, because the loop never finds a
        // non-Header kind.
        if (kinds is null)
        {
            return true;
        }

        foreach (string? k in kinds)
        {
            if (WorshipItemKinds.Normalize(k) != WorshipItemKinds.Header)
            {
                return false;
            }
        }

        return true;
    }
}
