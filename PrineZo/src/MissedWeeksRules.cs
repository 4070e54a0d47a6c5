using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrineZo
{
    /// <summary>One person, for the missed weeks list.</summary>
    public sealed class MissedWeeksLine
    {
        public string Name { get; init; } = string.Empty;
        public string Household { get; init; } = string.Empty;
        public DateTime LastAttended { get; init; }
        public string Place { get; init; } = string.Empty;
        /// <summary>How many closed weeks have passed since they were last seen.</summary>
        public int WeeksMissed { get; init; }
        /// <summary>blank, or when a hold keeps them off the list for a while.</summary>
        public string Snooze { get; init; } = string.Empty;
    }

    /// <summary>Rules for finding regular attenders who have stopped coming.</summary>
    public static class MissedWeeksRules
    {
        public const string ChildCheckIn = "ChildCheckIn";
        public const string AdultKiosk = "AdultKiosk";
        public const string SundaySchool = "SundaySchool";
        public const string Worship = "Worship";
        public const string Group = "Group";
        public const int DefaultMissedWeeks = 3;
        public const int DefaultRegularAtLeast = 4;
        public const int DefaultRegularWindow = 8;
        public const int MinWeeks = 1;
        public const int MaxShortWeeks = 26;
        public const int MaxWindow = 52;

        /// <summary>Attendance is grouped by the Sunday on or before the day.</summary>
        public static DateTime SundayOnOrBefore(DateTime day)
        {
            var date = day.Date;
            // Adding 7 before the modulo keeps the value in 0..6; Sunday is 0, so a Sunday maps to
            // itself and a Saturday steps back 6 days.
            var fromSunday = ((int)date.DayOfWeek + 7) % 7;
            return date.AddDays(-fromSunday);
        }

        /// <summary>the newest week that should have had a chance already.</summary>
        public static DateTime NewestClosedSunday(DateTime today)
        {
            var thisWeek = SundayOnOrBefore(today);
            // When today is Sunday its own week has only begun, so the week before is the newest
            // closed one. For example, on Sunday 14 it returns Sunday 7, and on Wednesday 17 it
            // returns Sunday 14.
            return thisWeek >= today.Date ? thisWeek.AddDays(-7) : thisWeek;
        }

        public static MissedWeeksSettings Normalize(MissedWeeksSettings? settings)
        {
            var raw = settings ?? new MissedWeeksSettings();
            // A zero or negative value falls back to the default, and a value out of range is
            // pulled to the nearest end, so the window always lies in 1..52.
            var window = Clamp(raw.RegularWindow, MinWeeks, MaxWindow, DefaultRegularWindow);
            var atLeast = Clamp(raw.RegularAtLeast, MinWeeks, MaxShortWeeks, DefaultRegularAtLeast);
            // The regular count can never exceed the window, or no one could ever qualify. With a
            // window of 5 and at least 10, the count becomes 5.
            if (atLeast > window) atLeast = window;
            return new MissedWeeksSettings
            {
                MissedWeeks = Clamp(raw.MissedWeeks, MinWeeks, MaxShortWeeks, DefaultMissedWeeks),
                RegularAtLeast = atLeast,
                RegularWindow = window,
                IncludeChildCheckIn = raw.IncludeChildCheckIn,
                IncludeAdultKiosk = raw.IncludeAdultKiosk,
                IncludeSundaySchool = raw.IncludeSundaySchool,
                IncludeWorship = raw.IncludeWorship,
                IncludeGroups = raw.IncludeGroups
            };
        }

        /// <summary>Anyone who may open the missed weeks screen.</summary>
        public static bool CanView(bool isAdmin, bool members, bool sundaySchool, bool worship)
        {
            return isAdmin || members || sundaySchool || worship;
        }

        /// <summary>a source counts only when its setting is on.</summary>
        public static bool Includes(MissedWeeksSettings settings, string source)
        {
            if (string.Equals(source, ChildCheckIn, StringComparison.Ordinal)) return settings.IncludeChildCheckIn;
            if (string.Equals(source, AdultKiosk, StringComparison.Ordinal)) return settings.IncludeAdultKiosk;
            if (string.Equals(source, SundaySchool, StringComparison.Ordinal)) return settings.IncludeSundaySchool;
            if (string.Equals(source, Worship, StringComparison.Ordinal)) return settings.IncludeWorship;
            if (string.Equals(source, Group, StringComparison.Ordinal)) return settings.IncludeGroups;
            // An unknown or null source never counts, whatever the settings say.
            return false;
        }

        /// <summary>Finds the people who fit both rules, whatever order they come in.</summary>
        public static List<MissedWeeksRow> Find(
            IEnumerable<AttendanceVisit>? visits,
            MissedWeeksSettings settings,
            DateTime today)
        {
            // The rules are normalized here too, so a caller may pass raw or null settings.
            var rules = Normalize(settings);
            var day = today.Date;
            var closed = NewestClosedSunday(day);
            var thisWeek = SundayOnOrBefore(day);

            // group the included visits only, per person
            var grouped = new Dictionary<int, List<AttendanceVisit>>();
            if (visits != null)
            {
                foreach (var visit in visits)
                {
                    // Rows with no real person id are dropped before grouping.
                    if (visit.PersonId <= 0) continue;
                    // Visits dated after today are ignored, so they can never become the last
                    // visit.
                    if (visit.When.Date > day) continue;
                    if (!Includes(rules, visit.Source)) continue;
                    if (!grouped.TryGetValue(visit.PersonId, out var list))
                    {
                        list = new List<AttendanceVisit>();
                        grouped.Add(visit.PersonId, list);
                    }
                    list.Add(visit);
                }
            }

            var result = new List<MissedWeeksRow>();
            foreach (var pair in grouped)
            {
                var row = Evaluate(pair.Key, pair.Value, rules, day, closed, thisWeek);
                if (row != null) result.Add(row);
            }
            // A visit can arrive in any order, and grouping by dictionary has no order either, so
            // the sort alone fixes the order of the output.
            result.Sort(CompareRows);
            return result;
        }

        /// <summary>True when the hold is dismissed or runs until today or later.</summary>
        public static bool IsHeld(MissedWeeksHold? hold, DateTime today)
        {
            if (hold == null) return false;
            if (hold.Dismissed) return true;
            // A hold with no end date and not dismissed does not hold. An end date equal to today
            // still holds for the whole of today.
            return hold.Until.HasValue && hold.Until.Value.Date >= today.Date;
        }

        /// <summary>the shared full name rule, so every screen sorts and prints alike.</summary>
        public static string PersonName(string? preferred, string? first, string? last)
        {
            // A blank or whitespace preferred name falls back to the first name. If both names are
            // empty the result is empty, not a single space.
            var head = string.IsNullOrWhiteSpace(preferred) ? (first ?? string.Empty).Trim() : preferred!.Trim();
            var tail = (last ?? string.Empty).Trim();
            return (head + " " + tail).Trim();
        }

        /// <summary>what to show under Place. A real name always wins.</summary>
        public static string PlaceLabel(string source, string? place,
            string child, string adult, string worship, string group, string sundaySchool)
        {
            // The source labels are passed in by the caller, so this class carries no display text
            // of its own.
            if (!string.IsNullOrWhiteSpace(place)) return place.Trim();
            if (string.Equals(source, ChildCheckIn, StringComparison.Ordinal)) return child;
            if (string.Equals(source, AdultKiosk, StringComparison.Ordinal)) return adult;
            if (string.Equals(source, Worship, StringComparison.Ordinal)) return worship;
            if (string.Equals(source, Group, StringComparison.Ordinal)) return group;
            if (string.Equals(source, SundaySchool, StringComparison.Ordinal)) return sundaySchool;
            return string.Empty;
        }

        /// <summary>The list as CSV with a header row; a comma or quote in a name does not break the file.</summary>
        public static string ToCsv(IEnumerable<MissedWeeksLine>? lines,
            string name, string household, string last, string place, string weeks, string snooze)
        {
            var text = new StringBuilder();
            // The header row goes out even when the list is null or empty.
            text.Append(Cell(name)).Append(',')
                .Append(Cell(household)).Append(',')
                .Append(Cell(last)).Append(',')
                .Append(Cell(place)).Append(',')
                .Append(Cell(weeks)).Append(',')
                .Append(Cell(snooze)).Append('\n');
            if (lines != null)
            {
                var invariant = CultureInfo.InvariantCulture;
                foreach (var line in lines)
                {
                    text.Append(Cell(line.Name)).Append(',')
                        .Append(Cell(line.Household)).Append(',')
                        .Append(line.LastAttended.ToString("yyyy-MM-dd", invariant)).Append(',')
                        .Append(Cell(line.Place)).Append(',')
                        .Append(line.WeeksMissed.ToString(invariant)).Append(',')
                        .Append(Cell(line.Snooze)).Append('\n');
                }
            }
            return text.ToString();
        }

        /// <summary>A last visit can count only when that whole week had a chance.</summary>
        private static MissedWeeksRow? Evaluate(int personId, List<AttendanceVisit> visits,
            MissedWeeksSettings rules, DateTime today, DateTime closed, DateTime thisWeek)
        {
            // the latest visit wins; on a tie the longer place name
            AttendanceVisit? last = null;
            var earliest = DateTime.MaxValue;
            var weeks = new HashSet<DateTime>();
            foreach (var visit in visits)
            {
                var week = SundayOnOrBefore(visit.When);
                weeks.Add(week);
                // The earliest week is kept to show there was history that reaches back to the
                // start of the window.
                if (week < earliest) earliest = week;
                // On a tie in time, the visit with the longer place name wins, so a named place
                // beats a blank one. If the lengths are equal, the first one seen stays.
                if (last == null || visit.When > last.When
                    || (visit.When == last.When && (visit.Place ?? string.Empty).Length > (last.Place ?? string.Empty).Length))
                {
                    last = visit;
                }
            }
            if (last == null) return null;

            var lastWeek = SundayOnOrBefore(last.When);
            if (lastWeek == thisWeek) return null; // this week may still be happening
            // This test is reached only if the last visit is dated after today's week, which the
            // filter in Find rules out. It is kept as a guard for other callers.
            if (lastWeek > closed) return null;    // that week cannot be judged yet

            // Both dates are Sundays, so the division is exact. Last seen March 2 with March 23 as
            // the closed week gives 3.
            var missed = (int)((closed - lastWeek).TotalDays / 7);
            if (missed < rules.MissedWeeks) return null;

            // the regularity window ends at the week they were last seen
            var windowStart = lastWeek.AddDays(-7 * (rules.RegularWindow - 1));
            // Someone whose history is shorter than the window is never listed, even if every week
            // in it was attended.
            if (earliest > windowStart) return null; // not regular before they stopped

            var attended = 0;
            var walk = windowStart;
            for (var i = 0; i < rules.RegularWindow; i++)
            {
                if (weeks.Contains(walk)) attended++;
                walk = walk.AddDays(7);
            }
            if (attended < rules.RegularAtLeast) return null;

            return new MissedWeeksRow
            {
                PersonId = personId,
                LastAttended = last.When,
                Place = last.Place ?? string.Empty,
                Source = last.Source ?? string.Empty,
                WeeksMissed = missed
            };
        }

        /// <summary>who missed most first, then by person id.</summary>
        private static int CompareRows(MissedWeeksRow left, MissedWeeksRow right)
        {
            // The order is descending by weeks missed, and the person id breaks a tie, so the
            // order is stable from run to run.
            var missed = right.WeeksMissed.CompareTo(left.WeeksMissed);
            return missed != 0 ? missed : left.PersonId.CompareTo(right.PersonId);
        }

        private static int Clamp(int value, int min, int max, int fallback)
        {
            // Only zero and negative values get the fallback. A positive value below the minimum
            // is raised to the minimum.
            if (value < min) return value > 0 ? min : fallback;
            return value > max ? max : value;
        }

        /// <summary>Plain values stay plain. Quotes, commas and line breaks are quoted so they do not change the columns.</summary>
        private static string Cell(string? value)
        {
            var text = value ?? string.Empty;
            // A carriage return also forces quoting, so a lone CR inside a name cannot split a
            // row.
            if (text.IndexOfAny(new[] { '"', ',', '\n', '\r' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
        }
    }
}
