/*
 * Picks Sunday school classes that fit one person and ranks them best first. Suggest keeps active
 * classes with positive ids, works out an age from the birth date, and hands grade, age or age
 * band to RankPerson, which collects matches and orders them with CompareFit. When nothing
 * matches, every active class not limited to children is offered instead, sorted by name, and the
 * result is flagged as an adult fallback. Classes the person already attends are then removed, and
 * FirstMatchId reads the top entry only when it came from a real match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    public readonly record struct ClassAgePerson(
        int PersonId, string Name, DateTime? Birth, int? BandMin, int? BandMax, string Grade = null, bool UseGrade = false);

    /// <summary>
    /// Span is the width of the class range, in grades for grade matches and in years otherwise;
    /// ContainsBand is true for every age or grade match, and for band matches only when the class
    /// range covers the whole band.
    /// </summary>
    public readonly record struct ClassAgeMatch(ClassAgeOption Option, int Span, bool ContainsBand, bool ByGrade = false);

    public sealed class ClassAgeResult
    {
        public ClassAgePerson Person { get; init; }
        public int? Age { get; init; }
        public bool AdultFallback { get; init; }
        public IReadOnlyList<ClassAgeMatch> Matches { get; init; } = Array.Empty<ClassAgeMatch>();
    }

    public static class ClassAgeRules
    {
        /// <summary>
        /// Upper age used wherever a class leaves AgeMax unset; an unset AgeMin counts as 0.
        /// </summary>
        public const int Oldest = 120;

        public static readonly IReadOnlyList<ClassAgeBand> Bands = new[]
        {
            new ClassAgeBand("under18", 0, 17),
            new ClassAgeBand("18", 18, 29),
            new ClassAgeBand("30", 30, 39),
            new ClassAgeBand("40", 40, 49),
            new ClassAgeBand("50", 50, 59),
            new ClassAgeBand("60", 60, 69),
            new ClassAgeBand("70", 70, 120),
        };

        /// <summary>
        /// Age on the person's last birthday, or null when the birth is unknown.
        /// </summary>
        public static int? AgeOn(DateTime? birth, DateTime today)
        {
            return birth == null ? (int?)null : CalendarDay.Age(birth, today);
        }

        /// <summary>
        /// True for a class limited to children, judged by grade or age caps.
        /// </summary>
        public static bool IsChildOnly(ClassAgeOption option)
        {
            // A parsable grade range decides by grade alone: the class is child-only when its top
            // grade sorts below college, even if age caps are also set.
            if (SchoolGrade.TrySpan(option.GradeMin, option.GradeMax, out _, out int classMax))
                return classMax < SchoolGrade.IndexOf("college");
            return option.AgeMax.HasValue && option.AgeMax.Value < 18;
        }

        /// <summary>
        /// One class can claim a person when their age or band falls inside its range.
        /// </summary>
        /// <remarks>
        /// Children are grade-first. When a class sets a grade range and the person has a usable grade, matching uses that grade.
        /// Birthdate and age band remain fallbacks for classes without a grade range.
        /// </remarks>
        public static ClassAgeResult Suggest(ClassAgePerson person, IReadOnlyList<ClassAgeOption> classes, DateTime today, IReadOnlySet<int> enrolledClassIds = null)
        {
            var active = new List<ClassAgeOption>();
            if (classes != null)
                foreach (var option in classes)
                    if (option.Active && option.Id > 0) active.Add(option);

            int? age = AgeOn(person.Birth, today);
            // Grade matching applies only when UseGrade is set; otherwise RankPerson receives a
            // null grade.
            string gradeForMatch = person.UseGrade ? SchoolGrade.At(SchoolGrade.IndexOf(person.Grade)) : null;
            var matches = new List<ClassAgeMatch>();
            bool fallback = false;
            // Ranking runs only when there is something to match on: a grade, a known age, or a
            // band whose max is not below its min; otherwise matches stays empty and the adult
            // fallback follows.
            if (gradeForMatch != null || age != null
                || (person.BandMin.HasValue && person.BandMax.HasValue && person.BandMax.Value >= person.BandMin.Value))
                matches = RankPerson(active, age, gradeForMatch, person.BandMin, person.BandMax);
            if (matches.Count == 0) { fallback = true; matches = AdultClasses(active); }

            bool filteredAll = false;
            // Enrolled classes are removed after the fallback choice, so a person already in every
            // adult class ends with an empty list and AdultFallback false rather than an empty
            // fallback.
            if (enrolledClassIds != null && enrolledClassIds.Count > 0 && matches.Count > 0)
            {
                int beforeFilter = matches.Count;
                matches.RemoveAll(match => enrolledClassIds.Contains(match.Option.Id));
                filteredAll = matches.Count == 0 && beforeFilter > 0;
            }

            return new ClassAgeResult { Person = person, Age = age, AdultFallback = fallback && !filteredAll, Matches = matches };
        }

        /// <summary>
        /// Id of the top-ranked class, or null when the result fell back to adult classes or has no match.
        /// </summary>
        public static int? FirstMatchId(ClassAgeResult result)
        {
            if (result == null || result.AdultFallback || result.Matches.Count == 0) return null;
            return result.Matches[0].Option.Id;
        }

        private static List<ClassAgeMatch> RankPerson(List<ClassAgeOption> classes, int? age, string grade, int? bandMin, int? bandMax)
        {
            int gradeIdx = SchoolGrade.IndexOf(grade);
            // Band matching is used only when no age is known, so a known age always wins over the
            // band for classes without grades. For a band 30–39, a class 18–49 covers it and gets
            // ContainsBand true, while a class 35–60 only overlaps and ranks below it.
            bool bandOnly = age == null && bandMin.HasValue && bandMax.HasValue && bandMax.Value >= bandMin.Value;
            var matches = new List<ClassAgeMatch>();

            foreach (var option in classes)
            {
                // A grade-tagged class is judged only by grade; a person outside its grade range
                // is not matched by age or band either.
                if (SchoolGrade.ClassUsesGrades(option.GradeMin, option.GradeMax))
                {
                    // Grade-first matching wins for grade-tagged classes.
                    if (SchoolGrade.TrySpan(option.GradeMin, option.GradeMax, out int classMin, out int classMax)
                        && gradeIdx >= classMin && gradeIdx <= classMax)
                        matches.Add(new ClassAgeMatch(option, classMax - classMin, true, true));
                }
                else if (age != null && ContainsAge(option, age.Value))
                    matches.Add(new ClassAgeMatch(option, Span(option), true, false));
                else if (bandOnly && OverlapsBand(option, bandMin.Value, bandMax.Value))
                    matches.Add(new ClassAgeMatch(option, Span(option),
                        (option.AgeMin ?? 0) <= bandMin.Value && (option.AgeMax ?? Oldest) >= bandMax.Value, false));
            }
            matches.Sort(CompareFit);
            return matches;
        }

        /// <summary>
        /// Orders grade matches first, then classes covering the person's band, then narrower
        /// spans, then name ignoring case, with id as the final tie-break so the order is stable.
        /// Example: age 35 matches 30–39 (span 9) and 18–99 (span 81), and the 30–39 class comes
        /// first.
        /// </summary>
        private static int CompareFit(ClassAgeMatch left, ClassAgeMatch right)
        {
            int byGrade = right.ByGrade.CompareTo(left.ByGrade);
            if (byGrade != 0) return byGrade;
            int contains = right.ContainsBand.CompareTo(left.ContainsBand);
            if (contains != 0) return contains;
            int span = left.Span.CompareTo(right.Span);
            if (span != 0) return span;
            int name = string.Compare(left.Option.Name ?? string.Empty, right.Option.Name ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            if (name != 0) return name;
            return left.Option.Id.CompareTo(right.Option.Id);
        }

        private static List<ClassAgeMatch> AdultClasses(List<ClassAgeOption> classes)
        {
            var matches = new List<ClassAgeMatch>();
            foreach (var option in classes)
                if (!IsChildOnly(option))
                    matches.Add(new ClassAgeMatch(option, Span(option), false, false));
            matches.Sort((left, right) =>
            {
                int name = string.Compare(left.Option.Name ?? string.Empty, right.Option.Name ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                return name != 0 ? name : left.Option.Id.CompareTo(right.Option.Id);
            });
            return matches;
        }

        /// <summary>
        /// A class with neither limit claims no one by age; either bound alone still works, so
        /// AgeMin 65 with no AgeMax matches age 70.
        /// </summary>
        private static bool ContainsAge(ClassAgeOption option, int age)
        {
            if (option.AgeMin == null && option.AgeMax == null) return false;
            if (option.AgeMin != null && age < option.AgeMin.Value) return false;
            if (option.AgeMax != null && age > option.AgeMax.Value) return false;
            return true;
        }

        private static bool OverlapsBand(ClassAgeOption option, int bandMin, int bandMax)
        {
            // As in ContainsAge, a class with no age limits never overlaps a band.
            if (option.AgeMin == null && option.AgeMax == null) return false;
            int lower = option.AgeMin ?? 0;
            int upper = option.AgeMax ?? Oldest;
            return lower <= bandMax && upper >= bandMin;
        }

        /// <summary>
        /// Inverted limits clamp to 0; AgeMin 65 with no AgeMax gives 120 − 65 = 55.
        /// </summary>
        private static int Span(ClassAgeOption option)
        {
            int lower = option.AgeMin ?? 0;
            int upper = option.AgeMax ?? Oldest;
            return Math.Max(0, upper - lower);
        }
    }
}
