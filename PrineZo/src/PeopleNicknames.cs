/*
 * Decides whether two given names are different forms of the same first name by looking them up in
 * a fixed table of name groups. Both inputs pass through PeopleImportPlanner.Normalize, and the
 * results are looked up in an index from each name to the groups that contain it. The pair matches
 * when the two index entries share at least one group. The index is built once, when the class is
 * first used.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

public static class PeopleNicknames
{
    /// <summary>
    /// Each inner array holds one set of equivalent lowercase names. A name may sit in more than
    /// one group, such as "harry" in the harold and henry groups, or "al" in the albert and
    /// alexander groups.
    /// </summary>
    private static readonly string[][] Groups =
    {
        new[] { "william", "bill", "billy", "will", "willie", "liam" },
        new[] { "robert", "bob", "bobby", "rob", "robbie", "bert" },
        new[] { "richard", "rick", "ricky", "rich", "dick" },
        new[] { "james", "jim", "jimmy", "jamie" },
        new[] { "john", "johnny", "jack" },
        new[] { "joseph", "joe", "joey" },
        new[] { "michael", "mike", "mikey", "mick" },
        new[] { "thomas", "tom", "tommy" },
        new[] { "charles", "charlie", "chuck", "chaz" },
        new[] { "edward", "ed", "eddie", "ted", "ned" },
        new[] { "daniel", "dan", "danny" },
        new[] { "david", "dave", "davey" },
        new[] { "steven", "stephen", "steve" },
        new[] { "anthony", "tony" },
        new[] { "andrew", "andy", "drew" },
        new[] { "christopher", "chris", "kit" },
        new[] { "matthew", "matt" },
        new[] { "nicholas", "nick", "nicky" },
        new[] { "benjamin", "ben", "benny" },
        new[] { "samuel", "sam", "sammy" },
        new[] { "gregory", "greg" },
        new[] { "jonathan", "jon" },
        new[] { "timothy", "tim", "timmy" },
        new[] { "kenneth", "ken", "kenny" },
        new[] { "donald", "don", "donnie" },
        new[] { "ronald", "ron", "ronnie" },
        new[] { "raymond", "ray" },
        new[] { "lawrence", "larry" },
        new[] { "gerald", "jerry" },
        new[] { "harold", "harry", "hal" },
        new[] { "henry", "hank", "harry" },
        new[] { "frederick", "fred", "freddie" },
        new[] { "franklin", "frank" },
        new[] { "francis", "frank", "fran" },
        new[] { "douglas", "doug" },
        new[] { "phillip", "philip", "phil" },
        new[] { "leonard", "leo", "len", "lenny" },
        new[] { "eugene", "gene" },
        new[] { "albert", "al", "bert" },
        new[] { "alexander", "alex", "al" },
        new[] { "elizabeth", "liz", "beth", "betty", "betsy", "eliza", "lizzie" },
        new[] { "margaret", "maggie", "peggy", "meg", "marge" },
        new[] { "katherine", "catherine", "kathryn", "kathy", "kate", "katie", "cathy", "kay" },
        new[] { "patricia", "pat", "patty", "trish" },
        new[] { "jennifer", "jenny", "jen" },
        new[] { "susan", "sue", "susie" },
        new[] { "deborah", "debra", "debbie", "deb" },
        new[] { "rebecca", "becky", "becca" },
        new[] { "barbara", "barb", "barbie" },
        new[] { "dorothy", "dot", "dottie" },
        new[] { "judith", "judy" },
        new[] { "pamela", "pam" },
        new[] { "cynthia", "cindy" },
        new[] { "sandra", "sandy" },
        new[] { "victoria", "vicky", "tori" },
        new[] { "christine", "christina", "chris", "tina" },
        new[] { "jacqueline", "jackie" },
        new[] { "kimberly", "kim" },
        new[] { "virginia", "ginny" },
        new[] { "frances", "fran", "frannie" },
        new[] { "theresa", "teresa", "terry", "tess" },
        new[] { "abigail", "abby" },
        new[] { "samantha", "sam", "sammy" },
        new[] { "alexandra", "alex", "sandy" },
        new[] { "mary", "molly", "polly" },
        new[] { "ann", "anne", "anna", "annie", "nancy" },
        new[] { "carolyn", "caroline", "carol", "carrie" },
        new[] { "jessica", "jess", "jessie" },
        new[] { "sarah", "sara", "sally" },
        new[] { "helen", "nell", "ellie" },
        new[] { "eleanor", "ellie", "nora" }
    };

    /// <summary>
    /// This initializer must stay below Groups, because static field initializers run in textual
    /// order; if it ran first, BuildIndex would read a null Groups.
    /// </summary>
    private static readonly Dictionary<string, HashSet<int>> GroupsByName = BuildIndex();

    /// <summary>
    /// Matching is not transitive: Same("harry", "hank") is true through group 30, but
    /// Same("harold", "hank") is false, because harold maps to {29} and hank to {30}.
    /// </summary>
    public static bool Same(string? a, string? b)
    {
        var left = PeopleImportPlanner.Normalize(a);
        var right = PeopleImportPlanner.Normalize(b);
        // Empty names never match, and neither do names that are identical after normalizing; the
        // method reports only a pair that is equivalent but spelled differently.
        if (left.Length == 0 || right.Length == 0 || left == right) return false;
        // Both names must be in the table; a name that is not listed gives false, even against
        // itself in another form. For example, "bill" and "liam" both map to {0}, so the sets
        // overlap and the result is true.
        return GroupsByName.TryGetValue(left, out var groupsForLeft)
            && GroupsByName.TryGetValue(right, out var groupsForRight)
            && groupsForLeft.Overlaps(groupsForRight);
    }

    private static Dictionary<string, HashSet<int>> BuildIndex()
    {
        // Ordinal comparison means a lookup hits only when the normalized text exactly equals the
        // lowercase table spelling.
        var index = new Dictionary<string, HashSet<int>>(StringComparer.Ordinal);
        for (var groupIndex = 0; groupIndex < Groups.Length; groupIndex++)
        {
            foreach (var name in Groups[groupIndex])
            {
                // A new set is created on a name's first appearance, so a name listed in several
                // groups collects all of their indices.
                if (!index.TryGetValue(name, out var groups)) { groups = new HashSet<int>(); index[name] = groups; }
                groups.Add(groupIndex);
            }
        }
        return index;
    }
}
