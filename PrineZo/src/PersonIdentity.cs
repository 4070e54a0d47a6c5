/*
 * Builds case-insensitive name keys for people and, where two or more rows share a first and last
 * name, attaches a short tie-breaker so they can be told apart in lists. WithPersonTies and
 * WithNameTies both count every key in a first pass and use those counts in a second pass, so a
 * row is marked only when its name really repeats in the given list. TieBreaker and CommentSnippet
 * choose the tie text, WithTie and DirectoryLabel turn it into a display label, and
 * HasDistinguisher reports whether a person has any detail beyond the bare name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    public static class PersonIdentity
    {
        public static string Normalize(string value)
        {
            return (value ?? string.Empty).Trim();
        }

        public static string NameKey(string firstName, string lastName)
        {
            // The newline separator keeps ("ab","c") and ("a","bc") apart. Trimming and invariant
            // lower-casing make " Ann " and "ann" produce the same key.
            return Normalize(firstName).ToLowerInvariant() + "\n" + Normalize(lastName).ToLowerInvariant();
        }

        public static bool SameName(string firstA, string lastA, string firstB, string lastB)
        {
            return NameKey(firstA, lastA) == NameKey(firstB, lastB);
        }

        public static bool HasDistinguisher(string phone, string email, string address,
            string comment, string prefix = "", string middleName = "", string suffix = "",
            DateTime? birthDate = null, string preferredName = "", string firstName = "",
            string gender = "")
        {
            // A preferred name counts only when it differs from the first name, ignoring case, so
            // "ann" beside "Ann" does not count as a distinguishing detail.
            bool hasPreferred = Normalize(preferredName).Length > 0
                && !string.Equals(Normalize(preferredName), Normalize(firstName),
                       StringComparison.OrdinalIgnoreCase);
            // Returns true if any single field has non-blank text, or if there is a real birth
            // date or a distinct preferred name.
            return HasText(phone) || HasText(email) || HasText(address) || HasText(comment)
                || HasText(prefix) || HasText(middleName) || HasText(suffix)
                || HasBirthDate(birthDate) || hasPreferred || HasText(gender);
        }

        private static bool HasText(string value)
        {
            return Normalize(value).Length > 0;
        }

        private static bool HasBirthDate(DateTime? birthDate)
        {
            // A year of 1 is treated as no date, so default(DateTime) or DateTime.MinValue does
            // not count as a birth date.
            return birthDate.HasValue && birthDate.Value.Year > 1;
        }

        public static string CommentSnippet(string comment)
        {
            // Line breaks become spaces and repeated spaces are collapsed until only single spaces
            // remain, so a multi-line comment reads as one line.
            string flat = Normalize(comment).Replace('\r', ' ').Replace('\n', ' ');
            while (flat.Contains("  "))
                flat = flat.Replace("  ", " ");
            const int max = 48;
            // Text longer than 48 characters keeps its first 45, drops trailing spaces and adds
            // "...", so the result never exceeds 48 characters.
            return flat.Length <= max ? flat : flat.Substring(0, max - 3).TrimEnd() + "...";
        }

        public static string TieBreaker(string household, string phone, string email, string comment)
        {
            // Checks in priority order: household name, then phone, then email, then a snippet of
            // the comment. The first one that is not blank wins.
            if (Normalize(household).Length > 0) return Normalize(household);
            if (Normalize(phone).Length > 0) return Normalize(phone);
            if (Normalize(email).Length > 0) return Normalize(email);
            return CommentSnippet(comment);
        }

        public static string WithTie(string label, string tie, bool collides)
        {
            string baseLabel = Normalize(label);
            // No suffix is added when the names do not collide or the tie text is blank, so unique
            // names show only the trimmed label.
            if (!collides || Normalize(tie).Length == 0) return baseLabel;
            return baseLabel + " — " + Normalize(tie);
        }

        public static string DirectoryLabel(PeopleDatabase.Person person)
        {
            string last = Normalize(person.LastName);
            string first = Normalize(person.FirstName);
            // Gives "Lee, Ann" when both names exist, or whichever single name is present.
            string baseLabel = last.Length == 0 ? first
                : first.Length == 0 ? last
                : last + ", " + first;
            // The collision flag comes from whether ListTieBreaker is set. A tie-breaker filled in
            // earlier by WithPersonTies therefore always shows.
            return WithTie(baseLabel, person.ListTieBreaker, Normalize(person.ListTieBreaker).Length > 0);
        }

        public static List<PeopleDatabase.Person> WithPersonTies(
            IReadOnlyList<PeopleDatabase.Person> people, Func<int, string> householdName = null)
        {
            var result = new List<PeopleDatabase.Person>();
            if (people == null || people.Count == 0) return result;

            // Ordinal comparison is enough here because NameKey has already normalised case and
            // whitespace.
            var counts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (PeopleDatabase.Person person in people)
            {
                string key = NameKey(person.FirstName, person.LastName);
                counts.TryGetValue(key, out int current);
                counts[key] = current + 1;
            }

            foreach (PeopleDatabase.Person row in people)
            {
                PeopleDatabase.Person clone = row;
                string key = NameKey(clone.FirstName, clone.LastName);
                bool collides = counts[key] > 1;
                if (collides)
                {
                    // The ?? applies only to the delegate's result. Without a delegate, the row's
                    // own HouseholdName is passed to TieBreaker as it is.
                    string household = householdName == null ? clone.HouseholdName : householdName(clone.FamilyId) ?? string.Empty;
                    clone.ListTieBreaker = TieBreaker(household, clone.CellPhone, clone.Email, clone.Comments);
                }
                else
                {
                    // Rows with a unique name get an empty tie-breaker, which clears any earlier
                    // value so DirectoryLabel shows no suffix.
                    clone.ListTieBreaker = string.Empty;
                }
                result.Add(clone);
            }
            return result;
        }

        public static List<T> WithNameTies<T>(
            IReadOnlyList<T> rows,
            Func<T, string> firstName,
            Func<T, string> lastName,
            Func<T, string> tie,
            Func<T, string, T> apply)
        {
            var result = new List<T>();
            // Without an apply delegate there is no way to build output rows, so the result is an
            // empty list.
            if (rows == null || rows.Count == 0 || apply == null) return result;

            var counts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (T row in rows)
            {
                string key = NameKey(firstName(row), lastName(row));
                counts.TryGetValue(key, out int current);
                counts[key] = current + 1;
            }

            foreach (T row in rows)
            {
                string key = NameKey(firstName(row), lastName(row));
                bool collides = counts[key] > 1;
                // The tie delegate is called only for rows whose name repeats. Unique rows get an
                // empty suffix from apply.
                string suffix = collides ? (tie(row) ?? string.Empty) : string.Empty;
                result.Add(apply(row, suffix));
            }
            return result;
        }
    }
}
