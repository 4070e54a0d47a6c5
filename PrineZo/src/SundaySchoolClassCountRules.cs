using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// <para>
    /// The pure decision logic behind the Sunday school class attendance counts
    /// (the screen where a teacher enters the number of children, and the report,
    /// the reminder and the service slide that reuse the same numbers). None of it
    /// touches the database, the screen or the clock, so a developer can check it
    /// in a unit test without standing anything up.
    /// </para>
    /// <para>
    /// The save rules are here: a count is a number from zero to 20,000 (nobody has
    /// a twenty-thousand-child Sunday school), the appreciation note is at most 500
    /// characters, and it is the assigned teacher who may save it (a senior Sunday
    /// school leader may always save one by hand). The roll total is only ever a
    /// prefill the teacher still confirms or changes, never a saved value.
    /// </para>
    /// <para>
    /// The totals (per class, per age group, per day, the weekly and monthly sums,
    /// the same range last year) and the reminder/slide rules live here as well, so
    /// every place that shows the numbers gives the same answer.
    /// </para>
    /// </summary>
    public static class SundaySchoolClassCountRules
    {
        /// <summary>The most children one class could honestly have.</summary>
        public const int Maximum = 20000;

        /// <summary>How many characters an appreciation note may run.</summary>
        public const int NoteMaximum = 500;

        /// <summary>The em dash shown when there is no number to show, because a card can never be blank.</summary>
        public const string Dash = "—";

        /// <summary>The reminder's fallback send time when the install has never set one: 11:00 am.</summary>
        public const int DefaultReminderMinutes = 11 * 60;

        /// <summary>True when the typed count is a whole number inside the rules, parsed the same way everywhere.</summary>
        public static bool TryParse(string typed, out int count)
        {
            // On any failure the out value is left at zero, so callers must check the return value
            // rather than the number.
            count = 0;
            if (string.IsNullOrWhiteSpace(typed)) return false;
            // Commas are stripped first so "1,200" is accepted as 1200. NumberStyles.None then
            // rejects signs, decimal points and spaces inside the number, so "-3", "1.5" and "1
            // 200" all fail. The Trim is needed because None does not allow surrounding whitespace
            // either.
            string cleaned = typed.Trim().Replace(",", string.Empty, StringComparison.Ordinal);
            if (!int.TryParse(cleaned, NumberStyles.None, CultureInfo.InvariantCulture, out int value)) return false;
            // Both ends are allowed: 0 is a valid count and so is exactly 20,000.
            if (value < 0 || value > Maximum) return false;
            count = value;
            return true;
        }

        /// <summary>
        /// Visitors are optional: blank (or whitespace) is a clean zero rather than an
        /// error, because most weeks nobody new walks in; anything present must still
        /// pass the same number rules as a count.
        /// </summary>
        public static bool TryVisitors(string typed, out int visitors)
        {
            if (string.IsNullOrWhiteSpace(typed)) { visitors = 0; return true; }
            return TryParse(typed, out visitors);
        }

        /// <summary>
        /// The note is optional; the only rule is the length cap, and saving trims
        /// the ends (an all spaces note is no note at all, the same as leaving the
        /// box empty).
        /// </summary>
        public static bool TryNote(string typed, out string note)
        {
            // A null note is treated as empty. The length is checked after trimming, so 490
            // characters padded with 20 spaces still passes.
            note = (typed ?? string.Empty).Trim();
            return note.Length <= NoteMaximum;
        }

        /// <summary>True when this person may save the class: the assigned teacher, or a senior Sunday school leader.</summary>
        public static bool CanEdit(bool assignedTeacher, bool sundaySchoolStaff)
        {
            // Either role is enough on its own.
            return assignedTeacher || sundaySchoolStaff;
        }

        /// <summary>
        /// The roll's total as a starting point, or nothing when there is nothing
        /// worth suggesting: there is no roll, the teacher already decided (even to
        /// save zero), or the roll's count is negative.
        /// </summary>
        public static int? RollSuggestion(bool rollSaved, int presentCount, bool countSaved)
        {
            // countSaved is checked first so that a saved zero is never overwritten by the roll's
            // number.
            if (countSaved || !rollSaved) return null;
            if (presentCount < 0) return null;
            return presentCount;
        }

        /// <summary>
        /// The number box's starting text: the saved count when the teacher already
        /// entered one, otherwise the roll suggestion, otherwise blank (never a zero
        /// the teacher would have to delete).
        /// </summary>
        public static string Prefill(bool countSaved, int savedCount, int? suggestion)
        {
            // A saved count is shown even when it is zero, because the teacher chose it.
            if (countSaved) return savedCount.ToString(CultureInfo.InvariantCulture);
            if (suggestion.HasValue) return suggestion.Value.ToString(CultureInfo.InvariantCulture);
            return string.Empty;
        }

        /// <summary>
        /// The day's total: the sum of the class counts. Null when there are no
        /// counts at all, so the caller can show the dash instead of a zero.
        /// </summary>
        public static int? DayTotal(IEnumerable<int> classCounts)
        {
            if (classCounts == null) return null;
            bool any = false;
            int total = 0;
            foreach (int value in classCounts)
            {
                any = true;
                total += value;
            }
            // An empty sequence gives null, but counts of {0, 0} give 0. A day with entries that
            // are all zero shows 0, not the dash.
            return any ? total : null;
        }

        /// <summary>The service's number for the Sunday school slide: the day's total, or the dash.</summary>
        public static string SlideCount(int? total)
        {
            if (!total.HasValue) return Dash;
            return total.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The Sunday school slide's body line with the day's total.</summary>
        public static string SlideLine(int? total)
        {
            // The slide text's resource string receives the count or the dash as its only
            // argument.
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Gen_Ppt_SundaySchool"), SlideCount(total));
        }

        /// <summary>
        /// True when the reminder is due: reminders are on, today is the chosen day,
        /// the chosen time of day has arrived, and it was not already sent today, so
        /// the email never goes out twice. The time is given in minutes since midnight.
        /// </summary>
        public static bool ReminderDue(DateTime now, bool enabled, DayOfWeek day, int minutesFromMidnight, DateTime? lastSent)
        {
            if (!enabled) return false;
            // Valid times run from 0 to 1439 (23:59). Any time outside that range means the
            // reminder is never due.
            if (minutesFromMidnight < 0 || minutesFromMidnight > 23 * 60 + 59) return false;
            if (now.DayOfWeek != day) return false;
            // Only the calendar date is compared. A send at 11:05 blocks the rest of that day, and
            // the same weekday next week is allowed again.
            if (lastSent.HasValue && lastSent.Value.Date == now.Date) return false;
            int nowMinutes = now.Hour * 60 + now.Minute;
            // This is "at or after", not "exactly at". With the default 660 (11:00), 10:59 (659)
            // is not due, while 15:30 (930) is still due if nothing was sent earlier that day.
            return nowMinutes >= minutesFromMidnight;
        }

        /// <summary>
        /// A stable key to group a class by from the ages it serves. Grouping uses
        /// the key and never the shown text.
        /// </summary>
        public static string AgeGroupKey(int? ageMin, int? ageMax)
        {
            // Example keys are "3-5" (both ages), "6+" (only a minimum), "-12" (only a maximum)
            // and "none".
            if (!ageMin.HasValue && !ageMax.HasValue) return "none";
            if (ageMin.HasValue && ageMax.HasValue) return ageMin.Value.ToString(CultureInfo.InvariantCulture) + "-" + ageMax.Value.ToString(CultureInfo.InvariantCulture);
            if (ageMin.HasValue) return ageMin.Value.ToString(CultureInfo.InvariantCulture) + "+";
            return "-" + ageMax.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The current language's words for the same key, formatted with the ages.</summary>
        public static string AgeGroupLabel(int? ageMin, int? ageMax)
        {
            if (!ageMin.HasValue && !ageMax.HasValue) return Strings.Get("ClassCount_AgeNone");
            if (ageMin.HasValue && ageMax.HasValue) return string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_AgeRange"), ageMin.Value, ageMax.Value);
            if (ageMin.HasValue) return string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_AgeMin"), ageMin.Value);
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_AgeMax"), ageMax.Value);
        }

        /// <summary>
        /// Everything the report shows, computed once from the entered rows and the
        /// same range last year. A class's average is its total over the Sundays it
        /// has counts for; an age group's average is its total over the distinct
        /// (class, day) entries. Visitors are summed separately and never enter the
        /// totals or the averages.
        /// </summary>
        public static ClassCountSummary Summarize(DateTime from, DateTime to, IReadOnlyList<ClassCountEntry> rows, IReadOnlyList<ClassCountEntry> priorYear, IReadOnlyList<ClassCountEdit> edits)
        {
            var entries = rows ?? (IReadOnlyList<ClassCountEntry>)Array.Empty<ClassCountEntry>();
            // Classes are sorted by name with current-culture, case-insensitive comparison. The
            // name is the first non-blank name among the class's rows, or empty.
            var byClass = entries.GroupBy(row => row.ClassId).Select(group =>
            {
                int total = group.Sum(row => row.Count);
                int visitors = group.Sum(row => row.Visitors);
                // The denominator counts distinct dates. Two rows for the same class on one Sunday
                // add both counts to the total but count as one Sunday.
                int sundays = group.Select(row => row.Date.Date).Distinct().Count();
                string name = group.Select(row => row.ClassName).FirstOrDefault(text => !string.IsNullOrWhiteSpace(text)) ?? string.Empty;
                return new ClassCountClassTotal(name, sundays, total, visitors, Average(total, sundays));
            }).OrderBy(row => row.Name, StringComparer.CurrentCultureIgnoreCase).ToList();

            var byGroup = entries.GroupBy(row => AgeGroupKey(row.AgeMin, row.AgeMax)).Select(group =>
            {
                // Every row in a group shares the same key, so the first row's ages stand for the
                // whole group.
                var sample = group.First();
                int total = group.Sum(row => row.Count);
                int visitors = group.Sum(row => row.Visitors);
                // Entries are counted per class and per day. Two classes on the same Sunday make
                // two entries, so a group with 12 and 8 children that day averages 10, not 20.
                int sundays = group.Select(row => row.ClassId.ToString() + ":" + row.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Distinct().Count();
                return new ClassCountGroupTotal(group.Key, sample.AgeMin, sample.AgeMax, sundays, total, visitors, Average(total, sundays));
            }).OrderBy(row => row.AgeMin ?? int.MaxValue).ThenBy(row => row.AgeMax ?? int.MaxValue).ToList();

            var days = DayTotals(entries);
            // DayOfWeek.Sunday is 0, so each week starts on its Sunday. A Wednesday steps back 3
            // days.
            var weeks = Periods(days, date => date.AddDays(-(int)date.DayOfWeek));
            // Months are keyed by their first day, so every date in a month falls into one period.
            var months = Periods(days, date => new DateTime(date.Year, date.Month, 1));
            // A null prior-year list is treated as empty, which leaves PriorHasCounts false.
            var priorDays = DayTotals(priorYear ?? (IReadOnlyList<ClassCountEntry>)Array.Empty<ClassCountEntry>());
            var year = new ClassCountYearCompare(
                days.Sum(day => day.Total), Average(days.Sum(day => day.Total), days.Count),
                priorDays.Sum(day => day.Total), Average(priorDays.Sum(day => day.Total), priorDays.Count),
                priorDays.Count > 0);
            return new ClassCountSummary(from, to, byClass, byGroup, days, weeks, months, year, edits);
        }

        private static List<ClassCountDayTotal> DayTotals(IReadOnlyList<ClassCountEntry> rows)
        {
            // Classes is the number of distinct classes with an entry that day. Totals leave out
            // visitors, and visitors are carried separately.
            return rows.GroupBy(row => row.Date.Date).Select(group => new ClassCountDayTotal(group.Key, group.Sum(row => row.Count), group.Sum(row => row.Visitors), group.Select(row => row.ClassId).Distinct().Count())).OrderBy(day => day.Date).ToList();
        }

        private static List<ClassCountPeriodTotal> Periods(IReadOnlyList<ClassCountDayTotal> days, Func<DateTime, DateTime> startOf)
        {
            return days.GroupBy(day => startOf(day.Date)).Select(group =>
            {
                int total = group.Sum(day => day.Total);
                int dayCount = group.Count();
                return new ClassCountPeriodTotal(group.Key, total, group.Sum(day => day.Visitors), Average(total, dayCount), dayCount);
            }).OrderBy(period => period.Start).ToList();
        }

        private static double Average(int total, int days)
        {
            // With no days the average is 0 instead of the NaN a division by zero would give.
            if (days <= 0) return 0;
            // Rounded to one decimal place: 47 children over 3 Sundays gives 15.666…, shown as
            // 15.7.
            return Math.Round(total / (double)days, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>The readable export: every section of the report, ending with the edits when asked.</summary>
        public static string FormatText(ClassCountSummary summary, bool includeEdits = true)
        {
            // A null summary becomes an empty report dated today, so the export always has its
            // headings.
            if (summary == null) summary = Summarize(DateTime.Today, DateTime.Today, null, null, null);
            var text = new System.Text.StringBuilder();
            text.AppendLine(RangeLine(summary.From, summary.To));
            text.AppendLine(Strings.Get("ClassCount_DayTotalRule"));
            text.AppendLine();
            AppendClassText(text, summary);
            AppendGroupText(text, summary);
            AppendDayText(text, summary);
            AppendPeriodText(text, Strings.Get("ClassCount_SectionWeek"), summary.ByWeek, week: true);
            AppendPeriodText(text, Strings.Get("ClassCount_SectionMonth"), summary.ByMonth, week: false);
            AppendYearText(text, summary.YearOverYear);
            // With includeEdits false, the edit section and its heading are left out entirely.
            if (includeEdits) AppendEditText(text, summary.Edits);
            // TrimEnd drops the blank line each section leaves after itself, so the text never
            // ends with empty lines.
            return text.ToString().TrimEnd();
        }

        /// <summary>Spreadsheet columns: section first so one file can hold every part of the report.</summary>
        public static string FormatCsv(ClassCountSummary summary)
        {
            if (summary == null) summary = Summarize(DateTime.Today, DateTime.Today, null, null, null);
            var text = new System.Text.StringBuilder();
            // The header row is built from the same resource strings as the section labels, so the
            // columns follow the current language.
            text.AppendLine(string.Join(",", Csv(Strings.Get("ClassCount_ColSection")), Csv(Strings.Get("ClassCount_ColClass")), Csv(Strings.Get("ClassCount_ColGroup")), Csv(Strings.Get("ClassCount_ColDate")), Csv(Strings.Get("ClassCount_ColCount")), Csv(Strings.Get("ClassCount_ColVisitors")), Csv(Strings.Get("ClassCount_ColAverage")), Csv(Strings.Get("ClassCount_ColSundays")), Csv(Strings.Get("ClassCount_ColEditor"))));
            foreach (var row in summary.ByClass) text.AppendLine(Line(Strings.Get("ClassCount_SectionClass"), row.Name, string.Empty, string.Empty, row.Total, row.Visitors, row.Average, row.Sundays, string.Empty));
            foreach (var row in summary.ByAgeGroup) text.AppendLine(Line(Strings.Get("ClassCount_SectionGroup"), string.Empty, AgeGroupLabel(row.AgeMin, row.AgeMax), string.Empty, row.Total, row.Visitors, row.Average, row.Sundays, string.Empty));
            // For days, the Sundays column holds the number of classes counted that day, and there
            // is no average.
            foreach (var row in summary.ByDay) text.AppendLine(Line(Strings.Get("ClassCount_SectionDay"), string.Empty, string.Empty, Iso(row.Date), row.Total, row.Visitors, null, row.Classes, string.Empty));
            foreach (var row in summary.ByWeek) text.AppendLine(Line(Strings.Get("ClassCount_SectionWeek"), string.Empty, string.Empty, Iso(row.Start), row.Total, row.Visitors, row.Average, row.Days, string.Empty));
            foreach (var row in summary.ByMonth) text.AppendLine(Line(Strings.Get("ClassCount_SectionMonth"), string.Empty, string.Empty, Iso(row.Start), row.Total, row.Visitors, row.Average, row.Days, string.Empty));
            // The current-period line is dated at the range start. Visitors and Sundays stay blank
            // here because the yearly figures carry neither.
            text.AppendLine(Line(Strings.Get("ClassCount_ThisYear"), string.Empty, string.Empty, Iso(summary.From), summary.YearOverYear.ThisTotal, null, summary.YearOverYear.ThisAverage, null, string.Empty));
            // The prior-year row is written only when last year had counts, so a missing year
            // never appears as a zero row.
            if (summary.YearOverYear.PriorHasCounts) text.AppendLine(Line(Strings.Get("ClassCount_Prior"), string.Empty, string.Empty, Iso(summary.From.AddYears(-1)), summary.YearOverYear.PriorTotal, null, summary.YearOverYear.PriorAverage, null, string.Empty));
            foreach (var edit in summary.Edits)
            {
                // In the spreadsheet the old and new count share the group column as text such as
                // "12 -> 15", with the dash when there was no earlier count.
                string before = edit.OldCount.HasValue ? edit.OldCount.Value.ToString(CultureInfo.InvariantCulture) : "—";
                string value = before + " -> " + edit.NewCount.ToString(CultureInfo.InvariantCulture);
                text.AppendLine(Line(Strings.Get("ClassCount_SectionEdits"), edit.ClassName, value, Iso(edit.Date), edit.NewCount, edit.NewVisitors, null, null, edit.Editor));
            }
            return text.ToString();
        }

        private static void AppendClassText(System.Text.StringBuilder text, ClassCountSummary summary)
        {
            text.AppendLine(Strings.Get("ClassCount_SectionClass"));
            // Only the class section prints an explicit empty message. The other sections print
            // just their heading when there are no rows.
            if (summary.ByClass.Count == 0) { text.AppendLine(Strings.Get("ClassCountReport_Empty")); text.AppendLine(); return; }
            foreach (var row in summary.ByClass) text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_ClassLine"), row.Name, row.Total, row.Visitors, row.Average, row.Sundays));
            text.AppendLine();
        }

        private static void AppendGroupText(System.Text.StringBuilder text, ClassCountSummary summary)
        {
            text.AppendLine(Strings.Get("ClassCount_SectionGroup"));
            foreach (var row in summary.ByAgeGroup) text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_ClassLine"), AgeGroupLabel(row.AgeMin, row.AgeMax), row.Total, row.Visitors, row.Average, row.Sundays));
            text.AppendLine();
        }

        private static void AppendDayText(System.Text.StringBuilder text, ClassCountSummary summary)
        {
            text.AppendLine(Strings.Get("ClassCount_SectionDay"));
            foreach (var row in summary.ByDay) text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_DayLine"), row.Date.ToString("d", CultureInfo.CurrentCulture), row.Total, row.Visitors, row.Classes));
            text.AppendLine();
        }

        private static void AppendPeriodText(System.Text.StringBuilder text, string title, IReadOnlyList<ClassCountPeriodTotal> rows, bool week)
        {
            text.AppendLine(title);
            foreach (var row in rows)
            {
                string label = week ? string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_WeekOf"), row.Start.ToString("d", CultureInfo.CurrentCulture)) : row.Start.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
                text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_PeriodLine"), label, row.Total, row.Visitors, row.Average, row.Days));
            }
            text.AppendLine();
        }

        private static void AppendYearText(System.Text.StringBuilder text, ClassCountYearCompare year)
        {
            text.AppendLine(Strings.Get("ClassCount_SectionYear"));
            text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_YearLine"), Strings.Get("ClassCount_ThisYear"), year.ThisTotal, year.ThisAverage));
            text.AppendLine(year.PriorHasCounts ? string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_YearLine"), Strings.Get("ClassCount_Prior"), year.PriorTotal, year.PriorAverage) : Strings.Get("ClassCount_NoPrior"));
            text.AppendLine();
        }

        private static void AppendEditText(System.Text.StringBuilder text, IReadOnlyList<ClassCountEdit> edits)
        {
            text.AppendLine(Strings.Get("ClassCount_SectionEdits"));
            if (edits.Count == 0) { text.AppendLine(Strings.Get("ClassCount_NoEdits")); return; }
            foreach (var edit in edits)
            {
                // The readable export uses the current culture for numbers, while the spreadsheet
                // uses the invariant culture so its values read the same on every machine.
                string before = edit.OldCount.HasValue ? edit.OldCount.Value.ToString(CultureInfo.CurrentCulture) : "—";
                string oldVisitors = edit.OldVisitors.HasValue ? edit.OldVisitors.Value.ToString(CultureInfo.CurrentCulture) : "—";
                text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_EditLine"), edit.When.ToString("g", CultureInfo.CurrentCulture), edit.ClassName, edit.Date.ToString("d", CultureInfo.CurrentCulture), before, edit.NewCount, oldVisitors, edit.NewVisitors, edit.Editor));
            }
        }

        private static string RangeLine(DateTime from, DateTime to)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_Range"), from.ToString("d", CultureInfo.CurrentCulture), to.ToString("d", CultureInfo.CurrentCulture));
        }

        private static string Line(string section, string name, string group, string date, int? count, int? visitors, double? average, int? sundays, string editor)
        {
            // Averages are written with the invariant culture and "0.0". In cultures that use a
            // decimal comma, 15.7 would otherwise become "15,7" and need quoting to stay in one
            // column.
            return string.Join(",", Csv(section), Csv(name), Csv(group), Csv(date), Csv(count.HasValue ? count.Value.ToString(CultureInfo.InvariantCulture) : string.Empty), Csv(visitors.HasValue ? visitors.Value.ToString(CultureInfo.InvariantCulture) : string.Empty), Csv(average.HasValue ? average.Value.ToString("0.0", CultureInfo.InvariantCulture) : string.Empty), Csv(sundays.HasValue ? sundays.Value.ToString(CultureInfo.InvariantCulture) : string.Empty), Csv(editor));
        }

        private static string Iso(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Csv(string value)
        {
            string text = value ?? string.Empty;
            // A field is quoted only when it holds a quote, a comma or a line break. Quotes inside
            // are doubled, so a"b becomes "a""b".
            if (text.IndexOfAny(new[] { '"', ',', '\n', '\r' }) < 0) return text;
            return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
        }
    }
}
