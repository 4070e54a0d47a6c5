/*
 * Holds pure rules for turning a door conversation into a person record. Match compares the typed
 * name, phone and email with known people in a fixed order: phone, then email, then name. The
 * CanvassMatch it returns tells the caller to reuse one person, offer a choice, ask for a
 * distinguishing detail, create a prospect, or do nothing. TryPeopleInHome validates the people
 * count, VisitTask drafts a follow-up due a week out, and ToListPerson shapes a known person for a
 * choice list.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>Door answers saved with a Canvass visit; people count is optional.</summary>
public sealed class CanvassDoorFields
{
    public int? PeopleInHome { get; init; }

    public bool HasChurchHome { get; init; }

    public bool ConsentToContact { get; init; }

    public string Phone { get; init; } = string.Empty;

    public string Email { get; init; } = string.Empty;

    public string Interests { get; init; } = string.Empty;
}

/// <summary>A person already known before this door result is applied.</summary>
public sealed class CanvassKnownPerson
{
    public int PersonId { get; init; }

    public bool IsVisitor { get; init; }

    public bool IsMember { get; init; }

    public bool IsProspect { get; init; }

    public bool IsUnconfirmed { get; init; }

    public string FirstName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;

    public string Phone { get; init; } = string.Empty;

    public string Email { get; init; } = string.Empty;

    public string Comments { get; init; } = string.Empty;

    public PeopleDatabase.Person ToListPerson()
    {
        // Prospect outranks visitor, which outranks member, then unconfirmed; the chosen word goes
        // into ListTieBreaker.
        string category = string.Empty;
        if (IsProspect)
        {
            category = Strings.Get("Canvass_Prospect");
        }
        else if (IsVisitor)
        {
            category = Strings.Get("Canvass_VisitorWord");
        }
        else if (IsMember)
        {
            category = Strings.Get("Canvass_MemberWord");
        }
        else if (this.IsUnconfirmed)
        {
            category = Strings.Get("People_Unconfirmed");
        }

        return new PeopleDatabase.Person
        {
            PersonId = this.PersonId,
            FirstName = this.FirstName,
            LastName = this.LastName,
            CellPhone = this.Phone,
            Email = this.Email,
            Comments = this.Comments,
            ListTieBreaker = category,
        };
    }
}

/// <summary>Whether a door result should reuse a person or ask for help.</summary>
public sealed class CanvassMatch
{
    /// <summary>
    /// Kind values mean the following: None when a name is missing, UseExisting with PersonId,
    /// Choice with Options, NeedDistinct when more detail is needed, and Create for a new prospect.
    /// </summary>
    public const string None = "none";

    public const string UseExisting = "use";

    public const string Create = "create";

    public const string Choice = "choice";

    public const string NeedDistinct = "distinct";

    public string Kind { get; init; } = None;

    public int PersonId { get; init; }

    public bool BecomeProspect { get; init; }

    public IReadOnlyList<CanvassKnownPerson> Options { get; init; } = Array.Empty<CanvassKnownPerson>();
}

/// <summary>Pure rules for converting door-to-door prospects.</summary>
public static class CanvassProspectRules
{
    /// <summary>
    /// Upper bound checked by TryPeopleInHome.
    /// </summary>
    public const int MaxPeopleInHome = 30;

    public const int VisitTaskDays = 7;

    /// <summary>Empty is allowed; otherwise 1 through 30.</summary>
    public static bool TryPeopleInHome(string text, out int? count)
    {
        count = null;
        string compact = (text ?? string.Empty).Trim();
        if (compact.Length == 0)
        {
            return true;
        }

        // NumberStyles.None rejects signs, decimals and group separators, so "+3", "3.0" and
        // "1,000" fail; outer spaces were already trimmed.
        if (!int.TryParse(compact, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int parsed))
        {
            return false;
        }

        // "0" and "31" both fail, and a failed parse leaves count null.
        if (parsed < 1 || parsed > MaxPeopleInHome)
        {
            return false;
        }

        count = parsed;
        return true;
    }

    /// <summary>
    /// Decides what to do when a door conversation may already be on file.
    /// Phone wins, then email, then first and last name. A checked new-person
    /// box skips a single name match that is not a prospect. Never merges at random.
    /// </summary>
    public static CanvassMatch Match(
        string first,
        string last,
        string phone,
        string email,
        string comment,
        string address,
        IReadOnlyList<CanvassKnownPerson>? known,
        bool forceNew)
    {
        string firstName = (first ?? string.Empty).Trim();
        string lastName = (last ?? string.Empty).Trim();
        // Both names are required before any lookup, even when phone or email alone would match
        // someone.
        if (firstName.Length == 0 || lastName.Length == 0)
        {
            return new CanvassMatch { Kind = CanvassMatch.None };
        }

        IReadOnlyList<CanvassKnownPerson> list = known ?? Array.Empty<CanvassKnownPerson>();
        // One phone match is reused and several become a choice; in either case email and name are
        // not consulted.
        List<CanvassKnownPerson> byPhone = list.Where(person => SamePhone(person.Phone, phone)).ToList();
        if (byPhone.Count == 1)
        {
            return Use(byPhone[0]);
        }

        if (byPhone.Count > 1)
        {
            return Choose(byPhone);
        }

        List<CanvassKnownPerson> byEmail = list.Where(person => SameEmail(person.Email, email)).ToList();
        if (byEmail.Count == 1)
        {
            return Use(byEmail[0]);
        }

        if (byEmail.Count > 1)
        {
            return Choose(byEmail);
        }

        List<CanvassKnownPerson> byName = list
            .Where(person => PersonIdentity.SameName(person.FirstName, person.LastName, firstName, lastName))
            .ToList();
        // Several name matches always become a choice, even when forceNew is set.
        if (byName.Count > 1)
        {
            return Choose(byName);
        }

        // With forceNew, a single non-prospect match is skipped and falls through to the
        // distinguisher check rather than going straight to Create; a prospect match is still
        // reused.
        if (byName.Count == 1 && (byName[0].IsProspect || !forceNew))
        {
            return Use(byName[0]);
        }

        if (!PersonIdentity.HasDistinguisher(
                phone ?? string.Empty,
                email ?? string.Empty,
                address ?? string.Empty,
                comment ?? string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                string.Empty,
                firstName,
                string.Empty))
        {
            // Returned when PersonIdentity.HasDistinguisher returns false for the typed phone,
            // email, address and comment.
            return new CanvassMatch { Kind = CanvassMatch.NeedDistinct };
        }

        return new CanvassMatch
        {
            Kind = CanvassMatch.Create,
            BecomeProspect = true,
        };
    }

    /// <summary>Conversion means no duplicate and no extra upsert.</summary>
    public static bool ConvertsWithoutDuplicate(int prospectPersonId, int savedPersonId)
    {
        // Zero ids never count, so 0 and 0 give false, while 12 and 12 give true.
        return prospectPersonId > 0 && prospectPersonId == savedPersonId;
    }

    /// <summary>One due-by-next-week visit task when the person asked for a visit.</summary>
    public static FollowUpTaskDraft? VisitTask(
        bool wantsVisit,
        int subjectPersonId,
        string subjectLabel,
        int assigneePersonId,
        string assigneeName,
        DateTime today)
    {
        // No task is drafted without a visit request, positive ids for both people and non-blank
        // labels.
        if (!wantsVisit || subjectPersonId <= 0 || assigneePersonId <= 0)
        {
            return null;
        }

        string subject = (subjectLabel ?? string.Empty).Trim();
        string assignee = (assigneeName ?? string.Empty).Trim();
        if (subject.Length == 0 || assignee.Length == 0)
        {
            return null;
        }

        // DueOn drops the time of day: called at 10:30 on a Monday, the task is due at midnight
        // the following Monday.
        return new FollowUpTaskDraft
        {
            SubjectKind = "person",
            SubjectPersonId = subjectPersonId,
            SubjectLabel = subject,
            AssigneePersonId = assigneePersonId,
            AssigneeName = assignee,
            TaskType = "visit",
            DueOn = today.Date.AddDays(VisitTaskDays),
            Note = Strings.Get("Canvass_VisitTaskNote"),
        };
    }

    private static CanvassMatch Use(CanvassKnownPerson person)
    {
        // BecomeProspect is true for anyone who is neither member nor visitor, including
        // unconfirmed people and existing prospects.
        return new CanvassMatch
        {
            Kind = CanvassMatch.UseExisting,
            PersonId = person.PersonId,
            BecomeProspect = !person.IsMember && !person.IsVisitor,
        };
    }

    /// <summary>
    /// Options is the passed list itself, kept in the order of the known list.
    /// </summary>
    private static CanvassMatch Choose(List<CanvassKnownPerson> options)
    {
        return new CanvassMatch
        {
            Kind = CanvassMatch.Choice,
            Options = options,
        };
    }

    private static bool SamePhone(string stored, string typed)
    {
        string lhs = Digits(stored);
        string rhs = Digits(typed);
        // Fewer than seven digits on either side never matches, so a short fragment matches
        // nothing.
        if (lhs.Length < 7 || rhs.Length < 7)
        {
            return false;
        }

        // Suffix matching lets a number with a country code match one without: "+1 (512) 555-0100"
        // reduces to "15125550100", which ends with "5125550100".
        return lhs == rhs
            || lhs.EndsWith(rhs, StringComparison.Ordinal)
            || rhs.EndsWith(lhs, StringComparison.Ordinal);
    }

    private static bool SameEmail(string stored, string typed)
    {
        string a = (stored ?? string.Empty).Trim();
        string b = (typed ?? string.Empty).Trim();
        // Only typed text containing an @ is compared, and then as a whole, case-insensitively,
        // not by domain or partial text.
        if (a.Length == 0 || b.Length == 0 || !b.Contains('@', StringComparison.Ordinal))
        {
            return false;
        }

        return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    private static string Digits(string value)
    {
        System.Text.StringBuilder builder = new();
        string text = value ?? string.Empty;
        foreach (char c in text)
        {
            if (char.IsDigit(c))
            {
                builder.Append(c);
            }
        }

        return builder.ToString();
    }
}
