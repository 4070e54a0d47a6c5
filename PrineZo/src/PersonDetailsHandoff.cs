/*
 * Helpers for moving person details between screens: one merges an edited person onto a stored
 * one, and one builds a single-line address from a family record.
 */
namespace PrineZo
{
    public static class PersonDetailsHandoff
    {
        /// <summary>
        /// Only fields the incoming record actually sets are copied. A null string leaves the
        /// stored value unchanged, but an empty string overwrites it. A FamilyId of zero or below
        /// never replaces the stored family.
        /// </summary>
        public static PeopleDatabase.Person OverlayPeopleScreen(PeopleDatabase.Person stored, PeopleDatabase.Person incoming)
        {
            if (incoming.FirstName != null) stored.FirstName = incoming.FirstName;
            if (incoming.LastName != null) stored.LastName = incoming.LastName;
            if (incoming.PreferredName != null) stored.PreferredName = incoming.PreferredName;
            if (incoming.CellPhone != null) stored.CellPhone = incoming.CellPhone;
            if (incoming.Email != null) stored.Email = incoming.Email;
            if (incoming.Comments != null) stored.Comments = incoming.Comments;
            if (incoming.FamilyId > 0) stored.FamilyId = incoming.FamilyId;
            return stored;
        }

        public static string FormatAddress(FamilyDatabase.Family family)
        {
            // A family with no positive id gives an empty string, not a partial address.
            if (family.FamilyId <= 0) return string.Empty;
            var parts = new System.Collections.Generic.List<string>();
            if (!string.IsNullOrWhiteSpace(family.Address)) parts.Add(family.Address.Trim());
            if (!string.IsNullOrWhiteSpace(family.ApartmentNumber))
                parts.Add((Strings.People_label24_Text + " " + family.ApartmentNumber.Trim()).Trim());
            string city = (family.City ?? string.Empty).Trim();
            // State and zip share one piece separated by a space; if either is blank, the outer
            // Trim drops the stray space.
            string stateZip = ((family.State ?? string.Empty).Trim() + " " + (family.Zip ?? string.Empty).Trim()).Trim();
            var cityLine = new System.Collections.Generic.List<string>();
            if (city.Length > 0) cityLine.Add(city);
            if (stateZip.Length > 0) cityLine.Add(stateZip);
            // City and state/zip join with ", " and become one part. For example, Address "12 Oak
            // St", City "Springfield", State "IL", Zip "62701" and Country "USA" give "12 Oak St,
            // Springfield, IL 62701, USA".
            if (cityLine.Count > 0) parts.Add(string.Join(", ", cityLine));
            if (!string.IsNullOrWhiteSpace(family.Country)) parts.Add(family.Country.Trim());
            return string.Join(", ", parts);
        }
    }
}
