/*
 * Bundles the results computed for one date range (totals by class, by age group, by day, by week
 * and by month, a year-over-year comparison, and a list of edits) into an immutable object whose
 * list properties are never null.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One record shape is used for both the weekly and the monthly rows, and Average is stored as
    /// given rather than worked out here from Total and Days.
    /// </summary>
    public readonly record struct ClassCountPeriodTotal(DateTime Start, int Total, int Visitors, double Average, int Days);

    /// <summary>
    /// PriorHasCounts is kept separately from PriorTotal, so a prior total of zero does not by
    /// itself show whether the prior period had data.
    /// </summary>
    public readonly record struct ClassCountYearCompare(int ThisTotal, double ThisAverage, int PriorTotal, double PriorAverage, bool PriorHasCounts);

    /// <summary>
    /// Everything the Class Count tab needs to render.
    /// </summary>
    public sealed class ClassCountSummary
    {
        public ClassCountSummary(DateTime from, DateTime to,
            IReadOnlyList<ClassCountClassTotal> byClass, IReadOnlyList<ClassCountGroupTotal> byAgeGroup,
            IReadOnlyList<ClassCountDayTotal> byDay, IReadOnlyList<ClassCountPeriodTotal> byWeek,
            IReadOnlyList<ClassCountPeriodTotal> byMonth, ClassCountYearCompare yearOverYear,
            IReadOnlyList<ClassCountEdit> edits)
        {
            // Taking .Date drops the time of day, so a bound of 15:30 on a date is stored as
            // midnight of that date.
            From = from.Date;
            To = to.Date;
            // Each null list is replaced with an empty array, so callers can read Count or
            // enumerate without null checks.
            ByClass = byClass ?? Array.Empty<ClassCountClassTotal>();
            ByAgeGroup = byAgeGroup ?? Array.Empty<ClassCountGroupTotal>();
            ByDay = byDay ?? Array.Empty<ClassCountDayTotal>();
            ByWeek = byWeek ?? Array.Empty<ClassCountPeriodTotal>();
            ByMonth = byMonth ?? Array.Empty<ClassCountPeriodTotal>();
            YearOverYear = yearOverYear;
            Edits = edits ?? Array.Empty<ClassCountEdit>();
        }

        public DateTime From { get; }
        public DateTime To { get; }
        public IReadOnlyList<ClassCountClassTotal> ByClass { get; }
        public IReadOnlyList<ClassCountGroupTotal> ByAgeGroup { get; }
        public IReadOnlyList<ClassCountDayTotal> ByDay { get; }
        public IReadOnlyList<ClassCountPeriodTotal> ByWeek { get; }
        public IReadOnlyList<ClassCountPeriodTotal> ByMonth { get; }
        public ClassCountYearCompare YearOverYear { get; }
        public IReadOnlyList<ClassCountEdit> Edits { get; }

        /// <summary>
        /// Only ByDay decides emptiness, so a summary with edits but no day rows still reports
        /// IsEmpty as true.
        /// </summary>
        public bool IsEmpty => ByDay.Count == 0;
    }
}
