using System;
using System.Collections.Generic;
using PeopleDatabase = PrineZo.PeopleDatabase;
using FamilyDatabase = PrineZo.FamilyDatabase;

namespace PrineZo;

/// <summary>
/// The loaded People universe — every person plus the lookup sets the all-people
/// capabilities need: household (family) data, church-membership flags, and
/// has-website-sign-in flags. Prefix matching runs in memory against it.
/// </summary>
public sealed class PeopleDirectory
{
    /// <param name="categories">The CanvassProspects category ids (see PeopleCategoryIds).</param>
    public PeopleDirectory(IReadOnlyList<PeopleDatabase.Person> people,
        IReadOnlyDictionary<int, FamilyDatabase.Family> families,
        IReadOnlySet<int> activeMemberIds, IReadOnlySet<int> websiteSignInIds,
        PeopleCategoryIds categories = null)
    {
        Categories = categories ?? new PeopleCategoryIds();
        // A null people list becomes empty, while null families and id sets are stored as given.
        this.People = people ?? new List<PeopleDatabase.Person>();
        Families = families;
        ActiveMemberIds = activeMemberIds;
        WebsiteSignInIds = websiteSignInIds;
    }

    public IReadOnlyList<PeopleDatabase.Person> People { get; }
    public IReadOnlyDictionary<int, FamilyDatabase.Family> Families { get; }
    public IReadOnlySet<int> ActiveMemberIds { get; }
    public IReadOnlySet<int> WebsiteSignInIds { get; }

    /// <summary>The CanvassProspects category ids loaded with the directory.</summary>
    public PeopleCategoryIds Categories { get; }

    /// <summary>Load every part of the PeopleDirectory universe in one go. When the
    /// family roster can't be read, Families is null.</summary>
    public static PeopleDirectory Load()
    {
        var people = PeopleDatabase.Instance.GetAllPeople(false) ?? new List<PeopleDatabase.Person>();
        var families = ReadFamilies();
        var members = Database.ChurchMembers.Instance.ListActivePersonIds();
        var signIns = new UsersDatabase().ListWebsiteSignInPersonIds();
        var categories = CanvassDatabase.Instance.ListCategoryIds("Needs contact info");
        return new PeopleDirectory(people, families, members, signIns, categories);
    }

    /// <summary>
    /// People whose name starts like the typed text: First name or Preferred
    /// (Nickname) against firstPrefix, and Last name against lastPrefix. A prefix
    /// under two characters is ignored; when all are under two characters nothing
    /// matches. nickPrefix, when it differs from firstPrefix, additionally requires
    /// the Preferred (Nickname) to start with it. Case-insensitive; capped at
    /// MatchLimit.
    /// </summary>
    public static List<PeopleDatabase.Person> MatchPrefix(IEnumerable<PeopleDatabase.Person> people,
        string firstPrefix, string lastPrefix, string nickPrefix = null)
    {
        var hits = new List<PeopleDatabase.Person>();
        string first = (firstPrefix ?? string.Empty).Trim();
        string last = (lastPrefix ?? string.Empty).Trim();
        string nick = (nickPrefix ?? string.Empty).Trim();
        // Blank, null and one-character prefixes are dropped after trimming, so typing "J" alone
        // returns an empty list instead of most of the roster.
        if (people == null || (first.Length < 2 && last.Length < 2 && nick.Length < 2)) return hits;
        bool wantFirst = first.Length >= 2;
        bool wantLast = last.Length >= 2;
        // A nickname equal to the first-name prefix adds nothing, because the first-name test
        // already accepts the Preferred name, so it is not required twice.
        bool wantNick = nick.Length >= 2
            && !string.Equals(nick, first, StringComparison.OrdinalIgnoreCase);
        foreach (var p in people)
        {
            // The first-name prefix passes on either First or Preferred name, so "Bob" finds a
            // person whose First name is Robert and whose Preferred name is Bob.
            if (wantFirst && !StartsWith(p.FirstName, first) && !StartsWith(p.PreferredName, first)) continue;
            if (wantLast && !StartsWith(p.LastName, last)) continue;
            if (wantNick && !StartsWith(p.PreferredName, nick)) continue;
            hits.Add(p);
            // Stops at MatchLimit in roster order, so a short prefix returns the first 40 hits
            // found rather than the best 40.
            if (hits.Count >= MatchLimit) break;
        }
        return hits;
    }

    public const int MatchLimit = 40;

    /// <summary>
    /// A null name counts as empty and never matches a prefix of two or more characters.
    /// </summary>
    private static bool StartsWith(string value, string prefix) =>
        (value ?? string.Empty).StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

    /// <summary>Index every family row by FamilyId; null when the roster can't be
    /// read.</summary>
    private static Dictionary<int, FamilyDatabase.Family> ReadFamilies()
    {
        var families = FamilyDatabase.Instance.TryGetAllFamilies();
        // Null is passed through so callers can tell an unreadable roster apart from one with no
        // families.
        if (families == null) return null;
        var map = new Dictionary<int, FamilyDatabase.Family>(families.Count);
        foreach (var f in families)
            if (f.FamilyId > 0) map[f.FamilyId] = f;
        return map;
    }
}
