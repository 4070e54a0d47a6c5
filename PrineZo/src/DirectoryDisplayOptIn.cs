using System.Text;

namespace PrineZo;

/// <summary>
/// One person as read for the cleanup, with the family and names used to match kept families.
/// </summary>
public sealed class DirectoryDisplayPersonRow
{
    public int PersonId { get; init; }
    public int FamilyId { get; init; }
    public string LastName { get; init; } = string.Empty;
    public string HouseholdName { get; init; } = string.Empty;
    /// <summary>
    /// True when any of the person's directory switches is on; only such people are cleared.
    /// </summary>
    public bool AnyDirectoryFlagOn { get; init; }
}

public sealed class DirectoryDisplayHouseholdRow
{
    public int FamilyId { get; init; }
    public string Name { get; init; } = string.Empty;
    public bool AnyDirectoryFlagOn { get; init; }
}

public sealed class DirectoryDisplayCleanupPlan
{
    /// <summary>People whose directory switches must be cleared.</summary>
    public IReadOnlyList<int> PeopleToClear { get; init; } = Array.Empty<int>();

    /// <summary>Households whose directory switches must be cleared.</summary>
    public IReadOnlyList<int> HouseholdsToClear { get; init; } = Array.Empty<int>();

    /// <summary>People of the kept families, left as they are.</summary>
    public int PeopleKept { get; init; }

    /// <summary>Households of the kept families, left as they are.</summary>
    public int HouseholdsKept { get; init; }
}

/// <summary>
/// Decides what the one-time directory cleanup job must clear: every person and household
/// with a directory switch on, except the members of the kept families. A family counts as
/// kept when its household name or any member's last name is a kept name.
/// </summary>
public static class DirectoryDisplayOptIn
{
    /// <summary>Name of the one-time cleanup job.</summary>
    public const string MelronorJobName = "melronor-directory-display-off";

    /// <summary>True when the household or last name marks a kept family.</summary>
    public static bool Keeps(string? householdName, string? lastName)
        => IsKeptName(householdName) || IsKeptName(lastName);

    /// <summary>
    /// True for a kept family name, in any form that <see cref="CanonicalName"/> reduces to it —
    /// with or without punctuation, a leading article, or a trailing "family" or "household".
    /// </summary>
    public static bool IsKeptName(string? name)
    {
        string canonical = CanonicalName(name);
        // Compared after canonicalising, so "The Dunmore Family" and "dunmore's" both match.
        return canonical is "marlowe" or "dunmore" or "dunmores";
    }

    /// <summary>
    /// Lowercases, drops apostrophes, turns other punctuation into spaces, strips a leading
    /// "the", and removes trailing "family"/"household" words, so whatever form the family
    /// record chose yields one canonical name.
    /// </summary>
    public static string CanonicalName(string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return string.Empty;
        }
        var cleaned = new StringBuilder(name.Length);
        foreach (char c in name.Trim())
        {
            // Apostrophes, straight or curly, are dropped rather than spaced, so "Dunmore's"
            // becomes "dunmores".
            if (c is '\'' or '’' or '‘')
            {
                continue;
            }
            cleaned.Append(char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ');
        }
        string canonical = CollapseSpaces(cleaned.ToString());
        if (canonical.StartsWith("the ", StringComparison.Ordinal))
        {
            // Only one leading "the" is removed.
            canonical = canonical[4..].Trim();
        }
        string[] roles = { " households", " household", " families", " family" };
        bool stripped = true;
        // Repeats until no suffix is left, so "Marlowe Family Household" reduces to "marlowe"; the
        // length check leaves a bare "family" as it is.
        while (stripped)
        {
            stripped = false;
            foreach (var role in roles)
            {
                if (canonical.EndsWith(role, StringComparison.Ordinal) && canonical.Length > role.Length)
                {
                    canonical = canonical[..^role.Length].Trim();
                    stripped = true;
                }
            }
        }
        return canonical;
    }

    /// <summary>
    /// Decides every switch to clear: members and households of the kept families stay; every
    /// other person or household with a directory switch on is cleared.
    /// </summary>
    public static DirectoryDisplayCleanupPlan Plan(
        IEnumerable<DirectoryDisplayPersonRow> people,
        IEnumerable<DirectoryDisplayHouseholdRow> households)
    {
        var personRows = (people ?? Enumerable.Empty<DirectoryDisplayPersonRow>()).ToList();
        var householdRows = (households ?? Enumerable.Empty<DirectoryDisplayHouseholdRow>()).ToList();

        // A family is kept if either its household row or any member's row names a kept family, so
        // one matching spelling spares the whole family.
        var keptFamilies = new HashSet<int>();
        foreach (var household in householdRows)
        {
            if (household.FamilyId > 0 && IsKeptName(household.Name))
            {
                keptFamilies.Add(household.FamilyId);
            }
        }
        foreach (var person in personRows)
        {
            if (person.FamilyId > 0 && (IsKeptName(person.HouseholdName) || IsKeptName(person.LastName)))
            {
                keptFamilies.Add(person.FamilyId);
            }
        }

        var peopleOff = new List<int>();
        int peopleKept = 0;
        foreach (var person in personRows)
        {
            // A matching last name alone keeps the person even without a family id.
            bool keep = IsKeptName(person.LastName) || (person.FamilyId > 0 && keptFamilies.Contains(person.FamilyId));
            if (keep)
            {
                peopleKept++;
            }
            else if (person.AnyDirectoryFlagOn && person.PersonId > 0)
            {
                peopleOff.Add(person.PersonId);
            }
        }

        var householdsOff = new List<int>();
        int householdsKept = 0;
        foreach (var household in householdRows)
        {
            // Households with no valid id are neither counted nor cleared.
            if (household.FamilyId <= 0)
            {
                continue;
            }
            if (keptFamilies.Contains(household.FamilyId))
            {
                householdsKept++;
            }
            else if (household.AnyDirectoryFlagOn)
            {
                householdsOff.Add(household.FamilyId);
            }
        }

        return new DirectoryDisplayCleanupPlan
        {
            PeopleToClear = peopleOff,
            HouseholdsToClear = householdsOff,
            PeopleKept = peopleKept,
            HouseholdsKept = householdsKept,
        };
    }

    private static string CollapseSpaces(string text)
    {
        var result = new StringBuilder(text.Length);
        bool previousSpace = false;
        foreach (char c in text)
        {
            if (c == ' ')
            {
                // Leading spaces are dropped, and a trailing run is never appended, so the result
                // comes out trimmed.
                if (result.Length > 0)
                {
                    previousSpace = true;
                }
                continue;
            }
            if (previousSpace)
            {
                result.Append(' ');
                previousSpace = false;
            }
            result.Append(c);
        }
        return result.ToString();
    }
}
