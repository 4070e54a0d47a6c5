/*
 * Represents one Sunday school roster row as a value type with empty-string defaults, and provides
 * name and age formatting helpers for roster display. PersonLabel builds a "Last, Given" label.
 * AgeText and RosterAgeText turn an optional birth date into age text as of today, and
 * RosterAgeText also blanks ages above RosterMaxAge.
 */
using MySqlConnector;
using System;

namespace PrineZo
{
    public struct SundaySchoolRegular
    {
        public int PersonId { get; set; }
        public int ChildId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CellPhone { get; set; }
        public int FamilyId { get; set; }
        public int PresentCount { get; set; }
        public string TieBreaker { get; set; }

        /// <summary>
        /// Setting every string to empty lets ToString concatenate names without null checks, but
        /// only for instances made with new; default(SundaySchoolRegular) skips this constructor
        /// and leaves the strings null.
        /// </summary>
        public SundaySchoolRegular()
        {
            PersonId = 0;
            ChildId = 0;
            FamilyId = 0;
            PresentCount = 0;
            FirstName = string.Empty;
            LastName = string.Empty;
            CellPhone = string.Empty;
            TieBreaker = string.Empty;
        }

        public override string ToString()
        {
            // Trim drops the joining space when one name is empty, so FirstName "Ann" with an
            // empty LastName gives "Ann". The flag is true only when TieBreaker holds
            // non-whitespace text.
            return PersonIdentity.WithTie((FirstName + " " + LastName).Trim(), TieBreaker, !string.IsNullOrWhiteSpace(TieBreaker));
        }
    }

    public static class SundaySchoolNames
    {
        // Preferred label: LastName, FirstName/Preferred. Preferred falls back to FirstName.
        public static string PersonLabel(string firstName, string lastName, string preferredName)
        {
            // Example: "Robert", "Smith", "Bob" gives "Smith, Bob". With a blank preferred name it
            // gives "Smith, Robert", and with a null first name it gives just "Smith".
            string given = string.IsNullOrWhiteSpace(preferredName) ? (firstName ?? string.Empty).Trim() : preferredName.Trim();
            string last = (lastName ?? string.Empty).Trim();
            if (last.Length == 0) return given;
            if (given.Length == 0) return last;
            return last + ", " + given;
        }

        public static string AgeText(DateTime? birthDate)
        {
            int? age = PrineZo.CalendarDay.Age(birthDate, DateTime.Today);
            return age.HasValue ? age.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) : string.Empty;
        }

        // A parseable age of the roster maximum (21) or younger shows in the
        // column, anything else is left blank.
        public static string RosterAgeText(DateTime? birthDate)
        {
            string text = AgeText(birthDate);
            // AgeText returns an empty string when no age is known, so TryParse fails and the
            // result is blank.
            return (int.TryParse(text, out int age) && age <= RosterMaxAge) ? text : string.Empty;
        }

        public const int RosterMaxAge = 21;
    }
}
