using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>
    /// Sunday attendance on the announcements slide. Two small decisions live
    /// here so they can be tested without PowerPoint: which of a slide's boxes
    /// carries the two counts, and which text those counts become.
    /// </summary>
    public static class AnnouncementAttendance
    {
        // -----------------------------------------------------------------
        // LorleVel (in person)
        // -----------------------------------------------------------------

        /// <summary>
        /// Sunday morning's unique viewers, or null when the report could not
        /// be read. Only the "sunday-morning" group counts.
        /// </summary>
        public static int? SundayMorningViewers(IEnumerable<ServiceViewerGroup>? groups)
        {
            if (groups == null) return null;
            foreach (ServiceViewerGroup group in groups)
            {
                // The match is exact and ordinal, so a key such as "Sunday-Morning" is not found.
                // The first matching group wins.
                if (string.Equals(group.ServiceKey, "sunday-morning", StringComparison.Ordinal))
                    return group.Viewers;
            }
            return null;
        }

        public static bool NeedsInPerson(int? inPerson) => inPerson == null;

        public static bool NeedsViewers(int? uniqueViewers) => uniqueViewers == null;

        public static bool NeedsSundaySchool(int? sundaySchool)
            => sundaySchool == null;

        public readonly struct TextBox
        {
            public string Text { get; init; }
            public float Left { get; init; }
            public float Top { get; init; }
        }

        /// <summary>
        /// Picks the two boxes that carry the counts. Prefers the count boxes
        /// nearest the "Last Week Attendance"/"Online Viewers" labels; without
        /// labels the count boxes are taken in reading order.
        /// </summary>
        public static (int inPerson, int viewers) ChooseCounts(IReadOnlyList<TextBox> boxes)
            => PairBoxes(boxes, write: false);

        /// <summary>
        /// Like <see cref="ChooseCounts"/>, but a dash placeholder also counts
        /// as a box to write into.
        /// </summary>
        public static (int inPerson, int viewers) ChooseWriteBoxes(IReadOnlyList<TextBox> boxes)
            => PairBoxes(boxes, write: true);

        /// <summary>
        /// Returns box indexes, with -1 for a count not found. A box matching a label wording is
        /// never a candidate, even if it also holds a number.
        /// </summary>
        private static (int inPerson, int viewers) PairBoxes(
            IReadOnlyList<TextBox> boxes,
            bool write)
        {
            if (boxes == null || boxes.Count == 0) return (-1, -1);
            var candidates = new List<int>();
            int inLabel = -1, viewLabel = -1, schoolLabel = -1;
            for (int i = 0; i < boxes.Count; i++)
            {
                string text = boxes[i].Text ?? string.Empty;
                string lower = text.ToLowerInvariant();
                // Sunday School is tested first, so a box that mentions it and also says "in
                // person" is still treated as the school label.
                if (lower.Contains("sunday school", StringComparison.Ordinal))
                    schoolLabel = i;
                else if (lower.Contains("last week attendance", StringComparison.Ordinal)
                    || lower.Contains("in person", StringComparison.Ordinal)
                    || lower.Contains("in-person", StringComparison.Ordinal))
                    inLabel = i;
                else if (lower.Contains("online viewer", StringComparison.Ordinal)
                    || lower.Contains("unique viewer", StringComparison.Ordinal))
                    viewLabel = i;
                else if (write ? IsWriteBox(text) : IsCount(text))
                    candidates.Add(i);
            }

            // The count under Sunday School is its own word card. Do not count
            // it. Keep legacy decks alive without its row.
            if (schoolLabel >= 0)
            {
                int school = Nearest(boxes, schoolLabel, -1, candidates);
                // The school count is kept only when an attendance label sits nearer to it than
                // the school label does.
                if (school >= 0 && !CloserToAttendance(boxes, school, schoolLabel, inLabel, viewLabel))
                    candidates.Remove(school);
            }

            // Nearest skips any box closer to the other label, so the two counts cannot both land
            // on the same side of the slide.
            int inPerson = Nearest(boxes, inLabel, viewLabel, candidates);
            if (inPerson >= 0) candidates.Remove(inPerson);
            int viewers = Nearest(boxes, viewLabel, inLabel, candidates);
            if (viewers >= 0) candidates.Remove(viewers);

            // No labels: take the count boxes in reading order. One box
            // receives In Person; two receive both counts.
            if (inLabel < 0 && viewLabel < 0 && candidates.Count > 0)
            {
                // Sorted top first, then left, so a row of two boxes gives in person on the left
                // and viewers on the right.
                candidates.Sort((left, right) =>
                {
                    int byTop = boxes[left].Top.CompareTo(boxes[right].Top);
                    return byTop != 0 ? byTop : boxes[left].Left.CompareTo(boxes[right].Left);
                });
                inPerson = candidates[0];
                viewers = candidates.Count > 1 ? candidates[1] : -1;
            }
            else if (inLabel < 0 && candidates.Count > 0)
                inPerson = candidates[0];
            else if (viewLabel < 0 && candidates.Count > 0)
                viewers = candidates[0];
            return (inPerson, viewers);
        }

        /// <summary>
        /// Reads the two counts at their roles, not their positions: it finds
        /// the box worded "In Person" (or "Last Week Attendance") and takes the
        /// count-shaped boxes nearest it.
        /// </summary>
        public static (int? inPerson, int? uniqueViewers) CountsFromBoxes(
            IReadOnlyList<TextBox>? boxes)
        {
            if (boxes == null || boxes.Count == 0)
                return (null, null);

            var (inI, viewI) = ChooseCounts(boxes);
            // ParseCount can still fail on a dash or an out-of-range number, which leaves that
            // count null.
            int? inPerson = inI >= 0 && inI < boxes.Count
                ? ParseCount(boxes[inI].Text) : null;
            int? viewers = viewI >= 0 && viewI < boxes.Count
                ? ParseCount(boxes[viewI].Text) : null;
            return (inPerson, viewers);
        }

        /// <summary>
        /// The counts found in a slide's own text.
        ///
        /// In order of preference:
        ///   1. An inline number in the label's own line - "Last Week
        ///      Attendance: 48", "Online Viewers 23".
        ///   2. A bare number on a later line - "Last Week Attendance:" over
        ///      the count.
        /// Label order decides meaning: a deck that gives the viewers line
        /// first still assigns the numbers correctly.
        /// </summary>
        public static (int? inPerson, int? uniqueViewers) CountsFromText(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return (null, null);

            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            var isInPerson = new List<bool>();
            var bareCounts = new List<int>();

            int? fromInPersonLine = null;
            int? fromViewersLine = null;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0) continue;
                string lower = line.ToLowerInvariant();

                // "Sunday School" and the count right below it are skipped.
                if (lower.Contains("sunday school", StringComparison.Ordinal))
                {
                    // Only the very next line is skipped, and only when it is a bare count.
                    if (i + 1 < lines.Length && IsCount(lines[i + 1].Trim()))
                        i++;
                    continue;
                }

                bool inPersonLine = lower.Contains("last week attendance", StringComparison.Ordinal)
                    || lower.Contains("in person", StringComparison.Ordinal)
                    || lower.Contains("in-person", StringComparison.Ordinal);
                bool viewersLine = lower.Contains("online viewer", StringComparison.Ordinal)
                    || lower.Contains("unique viewer", StringComparison.Ordinal);

                if (inPersonLine || viewersLine)
                {
                    // The labels are fed into a regex alternation; their spaces and hyphens are
                    // literal characters there.
                    int? inline = InlineCount(line, inPersonLine
                        ? "last week attendance|in person|in-person"
                        : "online viewers|unique viewers");
                    // An inline number on a later line of the same role overwrites an earlier one.
                    if (inPersonLine && inline != null) fromInPersonLine = inline;
                    else if (viewersLine && inline != null) fromViewersLine = inline;
                    // Every label is recorded, even one that had an inline number, so the pairing
                    // below can skip it and keep the label order.
                    isInPerson.Add(inPersonLine);
                    continue;
                }

                int? count = ParseCount(line);
                // IsCount rejects numbers with letters, such as "48 people", which ParseCount
                // alone would also reject. The check keeps bare-count rules in one place.
                if (count != null && IsCount(line))
                    bareCounts.Add(count.Value);
            }

            int? inPerson = fromInPersonLine;
            int? viewers = fromViewersLine;

            // Bare numbers pair with the labels still waiting, in the order
            // the labels came.
            int next = 0;
            // Example: "Online Viewers:", "Last Week Attendance:", "23", "48" gives viewers 23 and
            // in person 48. Surplus numbers are ignored.
            foreach (bool isInPersonLabel in isInPerson)
            {
                if (isInPersonLabel && inPersonKnown(inPerson)) continue;
                if (!isInPersonLabel && viewersKnown(viewers)) continue;
                if (next >= bareCounts.Count) break;
                if (isInPersonLabel) inPerson = bareCounts[next];
                else viewers = bareCounts[next];
                next++;
            }

            return (inPerson, viewers);

            static bool inPersonKnown(int? value) => value != null;
            static bool viewersKnown(int? value) => value != null;
        }

        /// <summary>
        /// "Last Week Attendance: 48" -> 48 on a label's own line.
        /// Returns null when the line has no number, so a bare wording slide
        /// is never mistaken for a counted one.
        /// </summary>
        private static int? InlineCount(string text, string labels)
        {
            // \D{0,16} allows up to 16 characters of punctuation or words between the label and
            // the number. "Online Viewers (approx.): 23" still yields 23.
            Match match = Regex.Match(
                text,
                @"(?:" + labels + @")\D{0,16}(\d+)",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return match.Success ? ParseCount(match.Groups[1].Value) : null;
        }

        private static int Nearest(
            IReadOnlyList<TextBox> boxes,
            int label,
            int other,
            List<int> counts)
        {
            // Returns -1 when the label is missing, or when every candidate is nearer the other
            // label.
            if (label < 0 || counts.Count == 0) return -1;
            int best = -1;
            float bestDistance = float.MaxValue;
            foreach (int index in counts)
            {
                float distance = Distance(boxes, index, label);
                if (other >= 0 && Distance(boxes, index, other) < distance)
                    continue;
                if (distance >= bestDistance) continue;
                best = index;
                bestDistance = distance;
            }
            return best;
        }

        private static bool CloserToAttendance(
            IReadOnlyList<TextBox> boxes,
            int count,
            int school,
            int inLabel,
            int viewLabel)
        {
            float toSchool = Distance(boxes, count, school);
            if (inLabel >= 0 && Distance(boxes, count, inLabel) < toSchool)
                return true;
            return viewLabel >= 0 && Distance(boxes, count, viewLabel) < toSchool;
        }

        /// <summary>
        /// Left matters more than top: "Last Week Attendance" stacks the label
        /// on the number, and the word card is wide enough that a same-column
        /// number can sit further from the label than a neighbouring column's.
        /// </summary>
        private static float Distance(IReadOnlyList<TextBox> boxes, int from, int to)
        {
            float dx = Math.Abs(boxes[from].Left - boxes[to].Left);
            float dy = Math.Abs(boxes[from].Top - boxes[to].Top);
            // Example: a box 10 to the left and 100 below scores 180. One 30 to the side and level
            // with it scores 240, so the stacked box wins.
            return dx * 8f + dy;
        }

        /// <summary>
        /// Whether a box holds nothing but a whole number. Labels and prose
        /// never qualify - "Online Viewers" would otherwise read as a count.
        /// </summary>
        private static bool IsCount(string? text)
        {
            string value = (text ?? string.Empty).Trim();
            // The letter check runs before parsing, because NumberStyles.Integer already rejects
            // letters but culture symbols could differ.
            if (value.Length == 0 || value.Any(char.IsLetter)) return false;
            return int.TryParse(
                value,
                NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out _);
        }

        private static bool IsWriteBox(string? text)
            => IsCount(text) || IsDash(text);
        private static bool IsDash(string? text)
        {
            string value = (text ?? string.Empty).Trim();
            // Em dash, en dash and hyphen-minus are accepted as empty placeholders.
            return value is "—" or "–" or "-";
        }

        /// <summary>
        /// The text that goes into the deck. The line break and the labels are
        /// fixed.
        /// </summary>
        public static string SlideText(string? inPerson, string? viewers)
        {
            // A fixed CRLF joins the two lines, so CountsFromText reads this output back as two
            // lines.
            const string br = "\r\n";
            string[] lines =
            {
                "Last Week Attendance: " + CountOrDash(inPerson),
                "Online Viewers: " + CountOrDash(viewers),
            };
            return string.Join(br, lines);
        }

        /// <summary>
        /// A readable count is written with invariant digits; anything else
        /// becomes the slide's placeholder from AnnouncementViewerCount.ForSlide.
        /// </summary>
        private static string CountOrDash(string? value)
        {
            int? count = ParseCount(value);
            if (count == null)
                return AnnouncementViewerCount.ForSlide(null);
            return count.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant culture first, then the current culture so hand-edited
        /// local numbers still read.
        /// </summary>
        private static int? ParseCount(string? value)
        {
            // Current culture is tried second, so it can only add readings, never change an
            // invariant one. Leading and trailing spaces are allowed; thousands separators are
            // not.
            if (int.TryParse(
                    value,
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture,
                    out int invariant))
                return invariant;
            if (int.TryParse(
                    value,
                    NumberStyles.Integer,
                    CultureInfo.CurrentCulture,
                    out int current))
                return current;
            return null;
        }
    }
}
