namespace PrineZo
{
    // Saves a household's mailing address without going through the family
    // editor form. Backs the "Move Address" check-in action, where every
    // person checked in comes home at the same place.
    public static class HouseholdAddress
    {
        // Writes the address onto one household. Returns false if the household
        // is missing or the write fails; problem says why, for the caller to show.
        public static bool Save(int familyId, string street, string apartment,
            string city, string state, string zip, string country, out string problem)
        {
            // Ids of zero or below are never real households, so this rejects them before any
            // database call.
            if (familyId <= 0)
            {
                problem = "Choose a household before saving the address. The household name is not the last name.";
                return false;
            }

            var family = FamilyDatabase.Instance.GetFamilyById(familyId);
            // A lookup that finds nothing yields a family whose id is not positive, not null; that
            // case is checked here.
            if (family.FamilyId <= 0)
            {
                problem = "The household could not be loaded.";
                return false;
            }

            // Null parts are stored as empty strings, so a null argument clears that field instead
            // of leaving the old value.
            family.Address = street ?? string.Empty;
            family.ApartmentNumber = apartment ?? string.Empty;
            family.City = city ?? string.Empty;
            family.State = state ?? string.Empty;
            family.Zip = zip ?? string.Empty;
            family.Country = country ?? string.Empty;

            if (!FamilyDatabase.Instance.UpdateFamily(family))
            {
                problem = "The household address could not be saved.";
                return false;
            }

            problem = string.Empty;
            return true;
        }
    }
}
