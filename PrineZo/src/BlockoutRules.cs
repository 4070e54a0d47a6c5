using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    public static class BlockoutRules
    {
        // Longer than any note anyone should need: an audit line, not an essay
        public const int NoteLimit = 500;

        // One day, inclusive of both ends; a range arriving backwards still
        // means the days between its two ends
        public static bool Covers(DateTime start, DateTime end, DateTime day)
        {
            DateTime from = start.Date;
            DateTime to = end.Date;
            // Swapped ends are reordered, so a span from 10 March to 8 March still covers the 9th.
            if (to < from)
            {
                DateTime swap = to;
                to = from;
                from = swap;
            }
            DateTime probe = day.Date;
            return probe >= from && probe <= to;
        }

        // The dates as one whole-day range, an empty end meaning one day;
        // false when a year is out of any plausible range
        public static bool TryRange(DateTime start, DateTime? end, out DateTime from, out DateTime to)
        {
            from = start.Date;
            to = (end ?? start).Date;
            if (to < from)
            {
                DateTime swap = to;
                to = from;
                from = swap;
            }
            // Both ends are whole dates, and years outside 1990 to 2200 are refused even though
            // the range is still handed back.
            return from.Year >= 1990 && to.Year <= 2200;
        }

        // Whether one person has any blockout covering the date
        public static bool PersonBlocked(int personId, DateTime day, IEnumerable<BlockoutSpan>? spans)
        {
            // Non-positive ids never count as blocked.
            if (personId <= 0 || spans == null)
            {
                return false;
            }
            foreach (BlockoutSpan span in spans)
            {
                if (span.PersonId == personId && Covers(span.Start, span.End, day))
                {
                    return true;
                }
            }
            return false;
        }

        // Which candidates stand blocked for a date, unique, roster order kept
        public static List<int> BlockedIds(IEnumerable<int>? candidates, DateTime day,
            IEnumerable<BlockoutSpan>? spans)
        {
            var hit = new List<int>();
            if (candidates == null)
            {
                return hit;
            }
            var seen = new HashSet<int>();
            foreach (int id in candidates)
            {
                // Non-positive ids and repeats are skipped; the first occurrence keeps its roster
                // position.
                if (id <= 0 || !seen.Add(id))
                {
                    continue;
                }
                if (PersonBlocked(id, day, spans))
                {
                    hit.Add(id);
                }
            }
            return hit;
        }

        // Every (person, date) pair in people x dates a blockout turns away
        public static List<(int PersonId, DateTime Day)> SkippedPairs(IEnumerable<int>? people,
            IEnumerable<DateTime>? dates, IEnumerable<BlockoutSpan>? spans)
        {
            var pairs = new List<(int, DateTime)>();
            if (people == null || dates == null)
            {
                return pairs;
            }
            // The roster is deduplicated once outside the date loop; the pairs come out date by
            // date, then in roster order.
            var roster = people.Where(id => id > 0).Distinct().ToList();
            foreach (DateTime day in dates)
            {
                foreach (int id in roster)
                {
                    if (PersonBlocked(id, day, spans))
                    {
                        // The day is stored without its time, so pairs compare by date.
                        pairs.Add((id, day.Date));
                    }
                }
            }
            return pairs;
        }

        // Scheduling is allowed when the person is not blocked, or the block is overridden
        public static bool AllowSchedule(bool blocked, bool overrideYes)
        {
            return !blocked || overrideYes;
        }

        // One line only: blockout notes are sentences about people's plans,
        // not a place for pasted stories or line breaks
        public static string ClipNote(string? note)
        {
            string cleaned = (note ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ').Trim();
            // Repeated passes collapse any run of spaces to a single space.
            while (cleaned.Contains("  ", StringComparison.Ordinal))
            {
                cleaned = cleaned.Replace("  ", " ", StringComparison.Ordinal);
            }
            // Cut to NoteLimit characters after cleaning; for example 620 characters become 500.
            return cleaned.Length <= NoteLimit ? cleaned : cleaned.Substring(0, NoteLimit);
        }
    }
}
