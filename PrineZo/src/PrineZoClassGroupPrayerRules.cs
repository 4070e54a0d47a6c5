using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// One prayer line: what shows on the page, the full words behind it, and
    /// whether anything off that page quotes this line's own words.
    /// </summary>
    public sealed class ClassGroupPrayerLine
    {
        public string Summary { get; set; } = string.Empty;

        public string Full { get; set; } = string.Empty;

        public string Flags { get; set; } = string.Empty;

        public bool IncludeOnHandout { get; set; } = true;

        public int Id { get; set; }

        public bool ClassPrivate { get; set; }

        public bool StaffOnly { get; set; }

        public bool IncludeInPresentation { get; set; }

        public int SourceRequestId { get; set; }
    }

    /// <summary>What was printed, and how many lines would not fit (nothing in silence).</summary>
    public sealed class PrayerHandoutFit
    {
        public List<string> Lines { get; set; } = new();

        public int LeftOff { get; set; }
    }

    /// <summary>
    /// The rules the printed prayer handout is built by, with no printing in them.
    /// What comes off the page must never go further than what was chosen, and
    /// what does not fit must be said rather than quietly dropped.
    /// </summary>
    public static class ClassGroupPrayerRules
    {
        /// <summary>
        /// These are US Letter sizes in points: 792 tall.
        /// </summary>
        public const int PageHeight = 792;

        public const int Margin = 43;

        public const int HeaderHeight = 70;

        public const int LineHeight = 28;

        public const int CharactersPerLine = 46;

        /// <summary>
        /// (792 - 43 - 113) / 28 = 636 / 28 = 22 slots, using integer division.
        /// </summary>
        public static int LineSlots =>
            (PageHeight - Margin - (Margin + HeaderHeight)) / LineHeight;

        /// <summary>
        /// True only when at least one line is going on the page and every one of
        /// them was left private by this class.
        /// </summary>
        public static bool OnlyPrivateChosen(
            IEnumerable<ClassGroupPrayerLine> rows,
            bool leavePrivateOff)
        {
            // With the private switch off, private lines print, so this is always false.
            if (rows is null || !leavePrivateOff)
                return false;
            bool anyChosen = false;
            foreach (ClassGroupPrayerLine row in rows)
            {
                if (row is null || !row.IncludeOnHandout)
                    continue;
                // Blank summaries count neither way, matching ChosenLines.
                if ((row.Summary ?? string.Empty).Trim().Length == 0)
                    continue;
                if (!row.ClassPrivate)
                    return false;
                anyChosen = true;
            }
            return anyChosen;
        }

        /// <summary>The page's lines, with what the class left private taken off.</summary>
        public static List<string> ChosenLines(
            IEnumerable<ClassGroupPrayerLine> rows,
            bool leavePrivateOff)
        {
            List<string> lines = new();
            if (rows is null)
                return lines;
            foreach (ClassGroupPrayerLine row in rows)
            {
                if (row is null || !row.IncludeOnHandout)
                    continue;
                if (leavePrivateOff && row.ClassPrivate)
                    continue;
                string text = (row.Summary ?? string.Empty).Trim();
                if (text.Length == 0)
                    continue;
                lines.Add(text);
            }
            return lines;
        }

        /// <summary>
        /// Lays the lines onto the page, beginning to end. A line that does not
        /// fit is counted in <see cref="PrayerHandoutFit.LeftOff"/>, and once one
        /// does not fit none after it is added either: a later line can never be
        /// printed ahead of one that did not.
        /// </summary>
        public static PrayerHandoutFit Fit(IEnumerable<string> lines)
        {
            PrayerHandoutFit fit = new();
            if (lines is null)
                return fit;
            int used = 0;
            int slots = LineSlots;
            bool stopped = false;
            foreach (string raw in lines)
            {
                string text = (raw ?? string.Empty).Trim();
                if (text.Length == 0)
                    continue;
                int size = SlotsFor(text);
                // Once stopped is set, even short later lines are skipped and counted, so order is
                // kept.
                if (stopped || used + size > slots)
                {
                    stopped = true;
                    fit.LeftOff++;
                    continue;
                }
                fit.Lines.Add(text);
                used += size;
            }
            return fit;
        }

        /// <summary>How many page lines this text takes, word-wrapped at 46 characters.</summary>
        public static int SlotsFor(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            // Empty text still takes one slot.
            if (trimmed.Length == 0)
                return 1;
            int result = 0;
            int linePos = 0;
            foreach (string word in trimmed.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int length = word.Length;
                if (linePos == 0)
                {
                    result++;
                    linePos = length;
                }
                else if (linePos + 1 + length > CharactersPerLine)
                {
                    result++;
                    linePos = length;
                }
                else
                    linePos += 1 + length;
            }
            return result < 1 ? 1 : result;
        }

        /// <summary>
        /// Checks each waiting line's words against the other summaries, less one
        /// copy of its own, and keeps the answer on that line's <c>Flags</c>.
        /// </summary>
        public static void ApplyFlags(
            IEnumerable<ClassGroupPrayerLine> waiting,
            IEnumerable<string> otherSummaries)
        {
            if (waiting is null)
                return;
            List<string> shorter = new();
            if (otherSummaries != null)
                shorter.AddRange(otherSummaries);
            foreach (ClassGroupPrayerLine line in waiting)
            {
                if (line is null)
                    continue;
                // Each line gets a fresh copy, so a removal for one line does not affect the next.
                List<string> others = new(shorter);
                string mine = PrayerJunkFlags.Normalize(line.Summary);
                bool removed = false;
                // Only the first copy of its own normalized summary is removed, so a true
                // duplicate elsewhere still counts.
                others.RemoveAll(summary =>
                {
                    if (removed || !string.Equals(
                        PrayerJunkFlags.Normalize(summary), mine, StringComparison.Ordinal))
                        return false;
                    removed = true;
                    return true;
                });
                line.Flags = PrayerJunkFlags.Join(
                    PrayerJunkFlags.Evaluate(line.Summary, line.Full, others));
            }
        }

        /// <summary>
        /// Whether the churchwide copy of this page may carry its slide group.
        /// Two switches have to be on, and neither bends for the other: the person
        /// asked for the slide, and the staff did not leave the page to one class.
        /// </summary>
        public static bool SlidesOnChurchCopy(
            bool requestedForPresentation,
            bool staffOnly,
            bool classPrivate)
        {
            // Both conditions must hold; either one alone keeps the slides off.
            return requestedForPresentation
                && PrayerPresentationRules.MayPromoteToSlides(staffOnly, classPrivate);
        }
    }
}
