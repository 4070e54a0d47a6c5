using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>A pupil's grade of day-school: nursery, pre-K, kindergarten, then first through twelfth
    /// grade, then college (age eighteen and older).
    /// </summary>
    public static class SchoolGrade
    {
        /// <summary>An age below four: nursery school.</summary>
        public const string Nursery = "nursery";
        /// <summary>Age four: pre-kindergarten.</summary>
        public const string PreK = "prek";
        /// <summary>Age five: kindergarten, written as <c>k</c> rather than a number.</summary>
        public const string Kindergarten = "k";
        /// <summary>Age eighteen and older: college, separate from every grade before it.</summary>
        public const string College = "college";

        /// <summary>Every value a grade may take, in order. A class may be constrained to any span of it.</summary>
        public static readonly IReadOnlyList<string> Order = BuildOrder();

        /// <summary>The position of <paramref name="grade"/> in <see cref="Order"/>, or <c>-1</c> for a grade this
        /// code does not recognise. A blank or stale grade sorts rather than being refused.</summary>
        public static int IndexOf(string grade)
        {
            // Case and surrounding spaces are ignored, so " K " matches "k".
            string value = (grade ?? string.Empty).Trim().ToLowerInvariant();
            if (value.Length == 0)
            {
                return -1;
            }
            for (int i = 0; i < Order.Count; i++)
            {
                if (string.Equals(Order[i], value, StringComparison.Ordinal))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The grade at <paramref name="index"/>, which a combo box reports as its selected position.</summary>
        public static string? At(int index) => index < 0 || index >= Order.Count ? null : Order[index];

        /// <summary>The grade a person of <paramref name="birth"/> age belongs to as of <paramref name="today"/>,
        /// using the <paramref name="month"/>/<paramref name="day"/> school-year cut-off. A
        /// missing birth date has no grade to guess.</summary>
        public static string? FromBirthday(DateTime? birth, DateTime today, int month, int day)
        {
            // Age is taken at the start of the current school year, not today, so a pupil keeps
            // one grade for the whole year.
            int? age = ClassAgeRules.AgeOn(birth, SchoolYear.Start(today, month, day));
            if (age is null)
            {
                return null;
            }
            if (age < 4)
            {
                return Nursery;
            }
            if (age == 4)
            {
                return PreK;
            }
            if (age == 5)
            {
                return Kindergarten;
            }
            if (age >= 18)
            {
                return College;
            }
            // Ages 6 to 17 map to grades 1 to 12, e.g. age 11 gives "6".
            return (age - 5).ToString();
        }

        /// <summary>The grade a pupil should be shown at now, given the one recorded for them and the school year
        /// it was recorded in. The stored grade stays as of the <paramref name="savedYear"/> school year,
        /// so this advances it one place for each school year since, capped at college.
        /// </summary>
        public static string? Advance(string grade, int savedYear, int schoolYear)
        {
            int index = IndexOf(grade);
            if (index < 0)
            {
                return null;
            }
            int years = schoolYear - savedYear;
            // A saved year in the future, or this year, shows the grade as recorded, with casing
            // and spacing normalised.
            if (years <= 0)
            {
                return Order[index];
            }
            // Capped at the last entry, so grade 11 saved three years ago shows as college, not
            // out of range.
            int advanced = Math.Min(Order.Count - 1, index + years);
            return Order[advanced];
        }

        /// <summary>The grade a pupil is shown under right now. A recorded grade shows advanced to the current
        /// school year; one never recorded falls back to their birthday.
        /// </summary>
        public static string? Effective(string? savedGrade, int savedYear, DateTime? birth, DateTime today, int month, int day)
        {
            // The saved grade is used only with a known year; without one it could not be
            // advanced, so the birthday decides.
            if (IndexOf(savedGrade) >= 0 && savedYear > 0)
            {
                return Advance(savedGrade!, savedYear, SchoolYear.Year(today, month, day));
            }
            return FromBirthday(birth, today, month, day);
        }

        /// <summary>Whether a class constrains its pupils by grade at all. A class with neither end set answers
        /// by age alone.</summary>
        public static bool ClassUsesGrades(string? gradeMin, string? gradeMax) =>
            IndexOf(gradeMin) >= 0 || IndexOf(gradeMax) >= 0;

        /// <summary>The inclusive span of positions a class's grade bounds allow, written so either end may be
        /// left blank. A class with no grades at all has no span. A band that runs the wrong way is read as no
        /// band at all rather than as a grade a pupil can never be placed in.</summary>
        public static bool TrySpan(string? gradeMin, string? gradeMax, out int low, out int high)
        {
            int from = IndexOf(gradeMin);
            int to = IndexOf(gradeMax);
            if (from < 0 && to < 0)
            {
                low = -1;
                high = -1;
                return false;
            }
            // A blank end takes the other end, so min "3" alone is a one-grade span of grade 3.
            from = from < 0 ? to : from;
            to = to < 0 ? from : to;
            if (from > to)
            {
                low = -1;
                high = -1;
                return false;
            }
            low = from;
            high = to;
            return true;
        }

        private static string[] BuildOrder()
        {
            // 3 named grades, 12 numbered ones and college make 16; indexes 3 to 14 hold "1" to
            // "12".
            string[] order = new string[16];
            order[0] = Nursery;
            order[1] = PreK;
            order[2] = Kindergarten;
            for (int number = 1; number <= 12; number++)
            {
                order[number + 2] = number.ToString();
            }
            order[15] = College;
            return order;
        }
    }
}
