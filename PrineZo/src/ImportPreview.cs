using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>
/// What to do when a row matches a person in the chapter already.
/// Same rules for every import screen so staff do not get odd behavior.
/// </summary>
public sealed class ImportContext
{
    public IReadOnlyList<MembershipExistingPerson> People { get; init; } = [];

    public IReadOnlyList<string> DuplicateKeys { get; init; } = [];

    /// <summary>
    /// What is already in this chapter now (identity key to field to value)
    /// so the preview can show what would change before anything is written.
    /// </summary>
    public IReadOnlyDictionary<string, Dictionary<string, string>> ExistingFields { get; init; } =
        new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);

    public IReadOnlyList<string> ExistingTags { get; init; } = [];

    public IReadOnlyList<string> KnownNames { get; init; } = [];

    /// <summary>When off, a person already here is skipped and left alone.</summary>
    public bool UpdateMatches { get; set; }

    public bool CreateMissingFunds { get; set; }
}

/// <summary> Result of finding a person already in the chapter. </summary>
public sealed class ImportPersonHit
{
    public MembershipExistingPerson Person { get; init; } = new MembershipExistingPerson();

    public string Reason { get; init; } = string.Empty;

    /// <summary>True when several people matched, so staff must choose in the list.</summary>
    public bool Multiple { get; init; }
}

/// <summary>
/// How the system decides "is this person already in the chapter?" for import rows.
/// </summary>
public static class ImportPersonMatcher
{
    /// <summary>
    /// Same name plus at least one sure field: email, phone, or birthday.
    /// Without people to compare against, never a match.
    /// </summary>
    public static ImportPersonHit? Match(
        string first,
        string last,
        string email,
        string phone,
        DateTime? birthDate,
        IReadOnlyList<MembershipExistingPerson>? people)
    {
        // Empty lists return no hit rather than an empty hit.
        if (people == null || people.Count == 0)
        {
            return null;
        }

        // A blank first or last name never matches, even if email or phone agree.
        if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(last))
        {
            return null;
        }

        string wantedName = NameKey(first, last);
        List<(MembershipExistingPerson Person, int Score, string Reason)> hits = new List<(MembershipExistingPerson, int, string)>();

        foreach (MembershipExistingPerson person in people)
        {
            // Name alone is never enough; at least one of email, phone or birthday must also
            // agree.
            if (NameKey(person.FirstName, person.LastName) != wantedName)
            {
                continue;
            }

            List<string> signs = new List<string>();
            if (SameEmail(email, person.Email))
            {
                signs.Add("email");
            }

            if (MembershipText.SamePhone(phone, person.CellPhone))
            {
                signs.Add("phone");
            }

            // Only the date part counts, so a stored time of day does not block a birthday match.
            if (birthDate.HasValue && person.BirthDate.HasValue
                                   && birthDate.Value.Date == person.BirthDate.Value.Date)
            {
                signs.Add("birthday");
            }

            if (signs.Count == 0)
            {
                continue;
            }

            // Score is the number of agreeing fields, 1 to 3; e.g. name, email and phone gives 2
            // and reason "Same name and email and phone".
            hits.Add((person, signs.Count, "Same name and " + string.Join(" and ", signs)));
        }

        if (hits.Count == 0)
        {
            return null;
        }

        // The most agreeing fields wins; on a tie the lowest PersonId is picked, so the result is
        // stable between runs.
        var best = hits
            .OrderByDescending(item => item.Score)
            .ThenBy(item => item.Person.PersonId)
            .First();

        return new ImportPersonHit
        {
            Person = best.Person,
            Reason = best.Reason,
            Multiple = hits.Count > 1
        };
    }

    private static string NameKey(string first, string last) => MembershipText.MatchKey(first) + "|" + MembershipText.MatchKey(last);

    private static bool SameEmail(string left, string right)
    {
        // Two blank emails are not a match.
        if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
        {
            return false;
        }

        return string.Equals(left.Trim(), right.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>One spreadsheet row mapped to Rock text before anything is written.</summary>
public sealed class ImportRowPlan
{
    public int SpreadsheetRow { get; init; }

    public string Group { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Detail { get; set; } = string.Empty;

    public string WhatHappens { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to skip so a row nobody planned is never written.
    /// </summary>
    public string Action { get; set; } = "Skip";

    public DuplicateChoice Choice { get; set; }

    public bool IsDuplicate { get; set; }

    public bool NeedsPersonPick { get; set; }

    public int? MatchPersonId { get; set; }

    public int? MatchFamilyId { get; set; }

    public bool Blocked { get; set; }

    public bool MissingRequired { get; set; }

    public bool RequiresPerson { get; set; }

    public bool AllowWithoutPerson { get; set; }

    public bool HasPersonName { get; set; }

    /// <summary>The row would add a fund that does not exist yet.</summary>
    public bool FundIsNew { get; set; }

    /// <summary>Columns that would change on the person already in Rock.</summary>
    public List<DuplicateFieldCompare> Compare { get; } = new List<DuplicateFieldCompare>();

    public List<string> Warnings { get; } = new List<string>();

    public Dictionary<string, string> Values { get; } = new Dictionary<string, string>(StringComparer.Ordinal);

    public string DuplicateKey { get; set; } = string.Empty;

    /// <summary>What kind of key this is: id, email, phone, or name plus birthday.</summary>
    public string KeyKind { get; set; } = string.Empty;

    public string MatchReason { get; set; } = string.Empty;

    public List<string> Tags { get; } = new List<string>();
}
