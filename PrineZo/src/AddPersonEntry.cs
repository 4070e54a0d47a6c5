using System;
using System.Linq;

namespace PrineZo;

/// <summary>
/// Small rules for the add-a-family-member dialog: when Save is ready and the
/// caption used by the household choices.
/// A name and a household — chosen or created — are all a person needs to be
/// added.
/// </summary>
public static class AddPersonEntry
{
    /// <summary>
    /// True only when everything a person needs to be added is there: both
    /// names and a household. <paramref name="householdReady"/> is true when a
    /// household is ready to be used.
    /// </summary>
    public static bool CanSave(string? firstName, string? lastName, bool householdReady)
    {
        // Whitespace-only names count as missing.
        return !string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(lastName) && householdReady;
    }

    /// <summary>
    /// Which required items are missing.
    /// </summary>
    public static void Missing(string? firstName, string? lastName, bool householdReady, out bool firstMissing, out bool lastMissing, out bool householdMissing)
    {
        firstMissing = string.IsNullOrWhiteSpace(firstName);
        lastMissing = string.IsNullOrWhiteSpace(lastName);
        householdMissing = !householdReady;
    }

    /// <summary>
    /// The caption shown in the household choices: the family's name followed by
    /// its city. When the family has no city, its street is used instead.
    /// </summary>
    public static string Caption(string? familyName, string? city, string? street)
    {
        var name = (familyName ?? string.Empty).Trim();
        var where = (city ?? string.Empty).Trim();
        // When the city is blank, the street is shown instead, for example "Smith — 12 Oak St".
        if (where.Length == 0)
            where = (street ?? string.Empty).Trim();

        // With only one of the two parts present, no separator is added; with neither, the caption
        // is empty.
        if (name.Length == 0)
            return where;

        if (where.Length == 0)
            return name;

        return name + " — " + where;
    }

    /// <summary>
    /// Builds a brand-new household from the details typed for this person,
    /// each trimmed.
    /// </summary>
    public static FamilyDatabase.Family NewHousehold(
        string? lastName, string? phone, string? street, string? apartment, string? city, string? state, string? zip, string? country)
    {
        // The household takes the person's last name as its family name.
        return new FamilyDatabase.Family
        {
            FamilyName = (lastName ?? string.Empty).Trim(),
            HomePhone = (phone ?? string.Empty).Trim(),
            Address = (street ?? string.Empty).Trim(),
            ApartmentNumber = (apartment ?? string.Empty).Trim(),
            City = (city ?? string.Empty).Trim(),
            State = (state ?? string.Empty).Trim(),
            Zip = (zip ?? string.Empty).Trim(),
            Country = (country ?? string.Empty).Trim(),
        };
    }

    /// <summary>
    /// True when the address changed and other people share it, so the change
    /// must be confirmed first. No other people, or no address change, means
    /// there is nothing to confirm.
    /// </summary>
    public static bool SharedAddressNeedsConfirm(int otherPeople, bool addressChanged)
    {
        // A negative count of other people is treated like zero.
        return addressChanged && otherPeople > 0;
    }
}
