using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    public static class PersonDirectoryColumns
    {
        public const string Picture = "ShowPictureInDirectory";
        public const string Email = "ShowEmailInDirectory";
        public const string Phone = "ShowPhoneInDirectory";
        public const string Address = "ShowAddressInDirectory";

        /// <summary>
        /// All four directory flag column names, in one fixed order.
        /// </summary>
        public static readonly string[] All = new string[] { Picture, Email, Phone, Address };
    }

    /// <summary>
    /// A member's directory opt-out settings — four independent flags.
    /// </summary>
    public sealed class PersonDirectoryChoice
    {
        /// <summary>
        /// A new choice shows everything until a flag is turned off.
        /// </summary>
        public bool ShowPicture { get; set; } = true;
        public bool ShowEmail { get; set; } = true;
        public bool ShowPhone { get; set; } = true;
        public bool ShowAddress { get; set; } = true;

        /// <summary>A choice with every flag turned off at once.</summary>
        public static PersonDirectoryChoice OptedOut() => new PersonDirectoryChoice
        {
            ShowPicture = false, ShowEmail = false, ShowPhone = false, ShowAddress = false
        };
    }

    /// <summary>
    /// The effective directory flags: a household-level flag combined with
    /// each person's own flag. The household shows an address only while
    /// every member shares theirs.
    /// </summary>
    public static class PersonDirectoryRules
    {
        /// <summary>
        /// Email, phone and picture each need both the household flag and the person's own flag;
        /// either one off hides it.
        /// </summary>
        public static bool ShowsEmail(FamilyDatabase.Family family, PeopleDatabase.Person person) =>
            family.IncludeEmailInDirectory && person.ShowEmailInDirectory;

        public static bool ShowsPhone(FamilyDatabase.Family family, PeopleDatabase.Person person) =>
            family.IncludePhoneInDirectory && person.ShowPhoneInDirectory;

        public static bool ShowsPicture(FamilyDatabase.Family family, PeopleDatabase.Person person) =>
            family.IncludePictureInDirectory && person.ShowPictureInDirectory;

        /// <summary>The derived household-level address rule: the household's
        /// own directory flag on, and every member fed in opted in too. A null
        /// or empty list leaves the household-level flag standing on its own.</summary>
        public static bool ShowsAddress(FamilyDatabase.Family family, IEnumerable<PeopleDatabase.Person> people)
        {
            // The household flag is checked first and overrides every member's choice.
            if (!family.IncludeAddressInDirectory) return false;
            if (people == null) return true;
            foreach (var person in people)
            {
                // One member who opted out hides the address for the whole household.
                if (!person.ShowAddressInDirectory) return false;
            }
            return true;
        }

        /// <summary>The picture a tile may carry for `person`: empty when the
        /// person has opted out of showing a picture.</summary>
        public static byte[] Portrait(PeopleDatabase.Person person) =>
            person.ShowPictureInDirectory ? person.Portrait : Array.Empty<byte>();

        /// <summary>Stamps a member editor's opt-out choice onto a person.
        /// A null choice leaves the person's current flags alone.</summary>
        public static PeopleDatabase.Person Apply(PeopleDatabase.Person person, PersonDirectoryChoice choice)
        {
            // The person is changed in place, and the same object comes back so calls can be
            // chained.
            if (choice == null) return person;
            person.ShowPictureInDirectory = choice.ShowPicture;
            person.ShowEmailInDirectory = choice.ShowEmail;
            person.ShowPhoneInDirectory = choice.ShowPhone;
            person.ShowAddressInDirectory = choice.ShowAddress;
            return person;
        }
    }
}
