// PrineZo · NUMBER-KEYED ANNOUNCEMENT SLIDE MUTATIONS
//
// PowerPoint slide numbers are not stable identities: every add, delete or
// move changes the numbers of the slides it shifted. These are the pure
// mapping functions that keep the planner's numbers in step with the deck.
namespace PrineZo;

using System;
using System.Collections.Generic;

public static class AnnouncementSlideNumbers
{
    // Maps a set of slide numbers (given against the pre-mutation deck) to
    // the plan order. Removed positions are applied first: every surviving
    // number shifts down by the count removed before it, and a number that
    // is 0 or less stays a gap. Then each slot is brought to its 1-based
    // position in order: a gap is offered to insertAt, a slide at another
    // number is reported to move, and the remaining numbers follow each
    // insertion and move.
    public static int[] Renumber(
        IReadOnlyList<int>? sourceNumbers,
        IReadOnlyList<int>? removed,
        Func<int, bool>? insertAt = null,
        Action<int, int>? move = null)
    {
        // With no callback every gap is treated as inserted, so gaps get numbers too.
        insertAt ??= _ => true;
        move ??= (_, _) => { };

        // A null source list yields an empty result; every later step is skipped.
        var count = sourceNumbers?.Count ?? 0;
        var mapped = new int[count];
        for (var slot = 0; slot < count; slot++)
        {
            var number = sourceNumbers![slot];
            // A gap keeps 0 here so the second pass can offer it to insertAt.
            if (number <= 0) { continue; }

            var below = 0;
            if (removed is not null)
            {
                foreach (var position in removed)
                {
                    // Only positions strictly below the number count: removing slide 3 turns 5
                    // into 4 and leaves 2 alone. A duplicate position is counted twice.
                    if (position < number) { below++; }
                }
            }
            mapped[slot] = number - below;
        }

        for (var slot = 0; slot < count; slot++)
        {
            // Slot 0 must end as slide 1, slot 1 as slide 2, and so on.
            var target = slot + 1;
            if (mapped[slot] <= 0)
            {
                // A refused insert leaves the slot at 0 and shifts nothing.
                if (insertAt(target))
                {
                    // Later slots are shifted before this slot takes its number, so it is not
                    // pushed past its own target.
                    NoteInsert(mapped, target);
                    mapped[slot] = target;
                }
            }
            else if (mapped[slot] != target)
            {
                var from = mapped[slot];
                move(from, target);
                // The other slots shift before the moved slot is set; NoteMove skips the slot
                // still holding from.
                NoteMove(mapped, from, target);
                mapped[slot] = target;
            }
        }
        return mapped;
    }

    // Applies a list of slide numbers to a plan in the same order. Rows
    // without a positive number keep theirs.
    public static void Assign(IReadOnlyList<AnnouncementPlannedSlide>? plan, IReadOnlyList<int>? numbers)
    {
        if (plan is null || numbers is null) { return; }

        // Extra rows or numbers beyond the shorter list are ignored.
        var count = Math.Min(plan.Count, numbers.Count);
        for (var index = 0; index < count; index++)
        {
            var number = numbers[index];
            if (number > 0) { plan[index].SourceNumber = number; }
        }
    }

    // A confirmed deletion shifts down exactly the entities that pointed
    // past it.
    public static void AfterDelete(IReadOnlyList<AnnouncementPlannedSlide>? plan, int deletedNumber)
    {
        if (plan is null || deletedNumber < 1) { return; }

        foreach (var entity in plan)
        {
            if (entity is not null && entity.SourceNumber > deletedNumber) { entity.SourceNumber--; }
        }
    }

    // An insertion at a position pushes that position and every later one down.
    private static void NoteInsert(int[] numbers, int at)
    {
        for (var slot = 0; slot < numbers.Length; slot++)
        {
            // Inserting at 3 turns 3, 4, 5 into 4, 5, 6; gaps at 0 stay put.
            if (numbers[slot] >= at) { numbers[slot]++; }
        }
    }

    // A move shifts the slides between its two ends by one; the moved slide
    // itself is left for the caller.
    private static void NoteMove(int[] numbers, int from, int to)
    {
        for (var slot = 0; slot < numbers.Length; slot++)
        {
            var number = numbers[slot];
            if (number <= 0 || number == from) { continue; }

            // Moving 2 to 5 turns 3, 4, 5 into 2, 3, 4; moving 5 to 2 turns 2, 3, 4 into 3, 4, 5.
            if (from < to && number > from && number <= to) { numbers[slot] = number - 1; }
            else if (to < from && number >= to && number < from) { numbers[slot] = number + 1; }
        }
    }
}
