/*
 * Plain data holders with init-only properties for the Sunday School report documents: roster,
 * roll, date range, absentee and not-enrolled. SundaySchoolReportLine is the shared person row
 * inside them. Strings default to empty and lists to new empty lists, so a document built with
 * only some properties set can be read without null checks on the omitted ones.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One person row, used for teachers, members and roll rows alike; every property can only be
    /// set at construction.
    /// </summary>
    public sealed class SundaySchoolReportLine
    {
        public string Name { get; init; } = string.Empty;
        public string Detail { get; init; } = string.Empty;
        public string Phone { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
        /// <summary>
        /// Defaults to false when not given.
        /// </summary>
        public bool Present { get; init; }
    }

    public sealed class SundaySchoolRosterDocument
    {
        public string ClassName { get; init; } = string.Empty;
        public string Location { get; init; } = string.Empty;
        public string Description { get; init; } = string.Empty;
        public string AgeRange { get; init; } = string.Empty;
        /// <summary>
        /// Teachers and Members are separate lists, so ShowAge looks only at Members.
        /// </summary>
        public List<SundaySchoolReportLine> Teachers { get; init; } = [];
        public List<SundaySchoolReportLine> Members { get; init; } = [];

        /// <summary>True when any member carries a detail to show.</summary>
        public bool ShowAge => Members.Exists(member => !string.IsNullOrWhiteSpace(member.Detail));
    }

    public sealed class SundaySchoolRollDocument
    {
        public string ClassName { get; init; } = string.Empty;
        public string Location { get; init; } = string.Empty;
        /// <summary>
        /// The type's default value when not set, since nothing here requires it.
        /// </summary>
        public DateTime SessionDate { get; init; }
        public List<SundaySchoolReportLine> Teachers { get; init; } = [];
        public List<SundaySchoolReportLine> Rows { get; init; } = [];

        public bool Blank { get; init; }
    }

    public sealed class SundaySchoolRangeDocument
    {
        public string ClassName { get; init; } = string.Empty;
        public DateTime Start { get; init; }
        public DateTime End { get; init; }
        public List<SundaySchoolRangePerson> People { get; init; } = [];
        public List<SundaySchoolRangeSession> Sessions { get; init; } = [];
    }

    public sealed class SundaySchoolAbsenteeDocument
    {
        public string ClassName { get; init; } = string.Empty;
        /// <summary>
        /// These two counts are stored as given; nothing here checks them against each other or
        /// against the rows.
        /// </summary>
        public int AbsentAtLeast { get; init; }
        public int OfLastSundays { get; init; }
        public List<SundaySchoolAbsentee> Rows { get; init; } = [];
    }

    public sealed class SundaySchoolNotEnrolledDocument
    {
        public string ClassName { get; init; } = string.Empty;
        public List<SundaySchoolNotEnrolled> Rows { get; init; } = [];
    }
}
