using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>Finds the people in People who may be the one asking for a member sign-in.</summary>
public static class MemberSignInMatches
{
    /// <summary>
    /// A person matches on email, phone, full name or a similar name; a birth date only adds to
    /// another reason. Exact matches come first, then those with more reasons.
    /// </summary>
    public static List<MemberSignInMatch> Find(IEnumerable<PeopleDatabase.Person> people, MemberSignInRequest request)
    {
        var matches = new List<MemberSignInMatch>();
        if (people == null || request == null)
        {
            return matches;
        }

        string email = Clean(request.Email);
        string phone = Phone(request.Phone);
        string first = Clean(request.FirstName);
        string last = Clean(request.LastName);

        foreach (PeopleDatabase.Person person in people)
        {
            if (person.Deceased)
            {
                continue;
            }

            var reason = MemberSignInMatchReason.None;
            if (email.Length > 0 && email == Clean(person.Email))
            {
                reason |= MemberSignInMatchReason.Email;
            }

            if (phone.Length >= 7 && phone == Phone(person.CellPhone))
            {
                reason |= MemberSignInMatchReason.Phone;
            }

            string personLast = Clean(person.LastName);
            bool sameFirst = first.Length > 0 && (first == Clean(person.FirstName) || first == Clean(person.PreferredName));
            if (last.Length > 0 && last == personLast && sameFirst)
            {
                reason |= MemberSignInMatchReason.Name;
            }
            else if (last.Length > 0 && first.Length > 0 && SimilarName(first, last, Clean(person.FirstName), Clean(person.PreferredName), personLast))
            {
                reason |= MemberSignInMatchReason.SimilarName;
            }

            if (reason == MemberSignInMatchReason.None)
            {
                continue;
            }

            if (request.BirthDate.HasValue && person.BirthDate.HasValue && request.BirthDate.Value.Date == person.BirthDate.Value.Date)
            {
                reason |= MemberSignInMatchReason.BirthDate;
            }

            matches.Add(new MemberSignInMatch { Person = person, Reason = reason });
        }

        return matches
            .OrderByDescending(match => match.IsExact)
            .ThenByDescending(match => Count(match.Reason))
            .ThenBy(match => match.Person.LastName ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(match => match.Person.FirstName ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Same last name with one first name starting the other (Jim, Jimmy), or a full name one or
    /// two typing slips away.
    /// </summary>
    private static bool SimilarName(string first, string last, string personFirst, string personPreferred, string personLast)
    {
        if (last == personLast)
        {
            foreach (string other in new[] { personFirst, personPreferred })
            {
                if (other.Length > 1 && first.Length > 1 && (other.StartsWith(first, StringComparison.Ordinal) || first.StartsWith(other, StringComparison.Ordinal)))
                {
                    return true;
                }
            }
        }

        if (personLast.Length == 0 || personFirst.Length == 0)
        {
            return false;
        }

        string full = first + " " + last;
        string personFull = personFirst + " " + personLast;
        return full.Length >= 6 && Distance(full, personFull) <= 2;
    }

    private static int Distance(string left, string right)
    {
        var previous = new int[right.Length + 1];
        var current = new int[right.Length + 1];
        for (int j = 0; j <= right.Length; j++)
        {
            previous[j] = j;
        }

        for (int i = 1; i <= left.Length; i++)
        {
            current[0] = i;
            for (int j = 1; j <= right.Length; j++)
            {
                int cost = left[i - 1] == right[j - 1] ? 0 : 1;
                current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
            }

            (previous, current) = (current, previous);
        }

        return previous[right.Length];
    }

    private static int Count(MemberSignInMatchReason reason)
    {
        int count = 0;
        for (int value = (int)reason; value != 0; value &= value - 1)
        {
            count++;
        }

        return count;
    }

    private static string Clean(string value)
    {
        return (value ?? string.Empty).Trim().ToLowerInvariant();
    }

    /// <summary>The last ten digits, so "+1 (555) 123-4567" and "555.123.4567" are the same phone.</summary>
    private static string Phone(string value)
    {
        string digits = new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
        return digits.Length > 10 ? digits.Substring(digits.Length - 10) : digits;
    }
}
