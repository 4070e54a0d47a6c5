using System.Text.Json.Serialization;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// The deck's place: an entry index, or -1 when nothing is on air, and whether the
/// screen is blanked.
/// </summary>
public readonly record struct PresenterLivePlace(int Index, bool Blank)
{
    /// <summary>Off air — nothing is being presented.</summary>
    public static PresenterLivePlace OffAir { get; } = new(-1, false);
}

/// <summary>
/// Keeps the deck's place honest when the plan is cut, moved or reordered while
/// the service is running.
///
/// These are pure arithmetic; the presenter supplies the indices and nothing here
/// touches WinForms or the stream.
/// </summary>
public static class PresenterPlanEdit
{
    /// <summary>
    /// Where the pointer must land after entry <paramref name="removed"/> of
    /// <paramref name="count"/> is deleted.
    ///
    /// Survivors keep their place relative to the removal. Anything out of range
    /// leaves the place alone.
    /// </summary>
    public static PresenterLivePlace AfterRemove(int live, int removed, int count)
    {
        // Off Air stays Off Air whatever was removed.
        if (live < 0)
        {
            return PresenterLivePlace.OffAir;
        }

        if (removed < 0 || removed >= count)
        {
            // The blank flag is cleared on this path too, so a screen that was blanked comes back
            // unblanked.
            return new PresenterLivePlace(live, false);
        }

        if (live == removed)
        {
            // The last entry was live and removed: nothing follows it, so the screen
            // goes blank with no entry on air.
            if (live + 1 >= count)
            {
                return new PresenterLivePlace(-1, true);
            }

            // Entries below shift up into the slot it occupied, so the same index is
            // now the next entry.
            return new PresenterLivePlace(live, false);
        }

        // An entry removed above the live one moves the live index up by one.
        if (live > removed)
        {
            return new PresenterLivePlace(live - 1, false);
        }

        return new PresenterLivePlace(live, false);
    }

    /// <summary>
    /// Where the pointer lands after entries <paramref name="from"/> and
    /// <paramref name="to"/> swap. Only a live pointer moves; Off Air stays Off Air.
    /// </summary>
    public static int AfterMove(int live, int from, int to)
    {
        if (live < 0)
        {
            return -1;
        }

        // This is a swap: the entry at "to" moves into "from", so a pointer on it follows.
        if (live == from)
        {
            return to;
        }

        if (live == to)
        {
            return from;
        }

        return live;
    }

    /// <summary>
    /// Where the pointer lands after a new entry is inserted at <paramref name="at"/>:
    /// an insert at or before the live entry pushes it down by one.
    /// </summary>
    public static int AfterInsert(int live, int at)
    {
        if (live < 0)
        {
            return -1;
        }

        // Example: with live at 3, an insert at 3 gives 4 and an insert at 5 leaves 3.
        return at > live ? live : live + 1;
    }

    /// <summary>
    /// Where the pointer lands after an entry is moved from <paramref name="from"/> to
    /// <paramref name="to"/> — entries in between shift by one, and the pointer with them.
    /// </summary>
    public static int AfterReorder(int live, int from, int to)
    {
        if (live < 0 || from == to)
        {
            return live;
        }

        if (live == from)
        {
            return to;
        }

        // Moving down: the entries between from and to move up by one. Example: moving 1 to 4 with
        // live at 3 gives 2.
        if (from < to && live > from && live <= to)
        {
            return live - 1;
        }

        // Moving up: the entries between to and from move down by one.
        if (to < from && live >= to && live < from)
        {
            return live + 1;
        }

        return live;
    }
}
