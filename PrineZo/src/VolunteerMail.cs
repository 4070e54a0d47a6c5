/*
 * Holds the volunteer sign-up and swap rules: eligibility and status decisions, reminder timing,
 * notification subjects and bodies, and plain-text mail bodies that store a draft as "Label:
 * value" lines. SignupMailBody and SwapMailBody write those lines, and TryParseSignup and
 * TryParseSwap read them back through Field. OneLine keeps each written value on a single line so
 * that Field can find it by its label. VolunteerMail sends one message to each of up to two
 * recipients, skipping blanks and repeats and logging send failures instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

internal static class VolunteerMail
{
    public static void TrySend(string to, string also, string subject, string body)
    {
        // The set ignores case, so an address given in both arguments, even with different letter
        // case, is mailed only once.
        HashSet<string> sent = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        SendOne(to, subject, body, sent);
        SendOne(also, subject, body, sent);
    }

    private static void SendOne(string to, string subject, string body, HashSet<string> seen)
    {
        string address = (to ?? string.Empty).Trim();
        // A blank address, a blank subject or an address already used is skipped, because Add
        // returns false for a repeat.
        if (address.Length == 0 || string.IsNullOrWhiteSpace(subject) || !seen.Add(address))
        {
            return;
        }
        try
        {
            // The send is waited on synchronously, so the caller blocks until it finishes; any
            // exception is logged and not rethrown.
            BrevoEmail.Instance.SendChurchNotificationAsync(
                subject.Trim(),
                new List<string> { address },
                body ?? string.Empty).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("A volunteer email could not be sent.", ex);
        }
    }
}

/// <summary>
/// Holds the values written by SignupMailBody and read back by TryParseSignup; SignupId is 0 when
/// the body had none.
/// </summary>
public sealed class VolunteerSignupDraft
{
    public int TeamId { get; set; }
    public string TeamName { get; set; } = string.Empty;
    public int PersonId { get; set; }
    public string Role { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public int SignupId { get; set; }
}

/// <summary>
/// Holds the values written by SwapMailBody. TryParseSwap fills a draft only when every id is
/// positive, the date is yyyy-MM-dd and CanSwap accepts the Kind.
/// </summary>
public sealed class VolunteerSwapDraft
{
    public int SwapId { get; set; }
    public int TeamId { get; set; }
    public string TeamName { get; set; } = string.Empty;
    public int FromPersonId { get; set; }
    public int ToPersonId { get; set; }
    public DateTime ServiceDate { get; set; }
    public string Kind { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
}

public sealed class VolunteerOutcome
{
    public bool Reached { get; set; }
    public bool Changed { get; set; }
    public string TeamName { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public string When { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string AcceptedEmail { get; set; } = string.Empty;
}

/// <summary>
/// The approval and coverage decisions.
/// </summary>
public static class VolunteerRules
{
    /// <summary>
    /// TryAccept compares the status with Open ordinally, so the case of these values must match
    /// exactly.
    /// </summary>
    public const string Pending = "Pending";
    public const string Approved = "Approved";
    public const string Declined = "Declined";
    public const string Open = "Open";
    public const string Accepted = "Accepted";
    /// <summary>
    /// These are the kind values that ScheduleKind returns and CanSwap accepts.
    /// </summary>
    public const string Nursery = "nursery";
    public const string Security = "security";
    public const string Team = "team";
    public const int DefaultReminderDays = 2;

    public static int ClampDays(int days)
    {
        // Values outside 1 to 30 fall back to DefaultReminderDays; for example 0 or 45 give 2, and
        // 7 stays 7.
        return days >= 1 && days <= 30 ? days : DefaultReminderDays;
    }

    public static bool ReminderDue(DateTime serveDate, int reminderDays, DateTime today, bool alreadySent)
    {
        if (alreadySent)
        {
            return false;
        }
        // Only calendar days count. Serving on day 12 with today on day 10 gives a delta of 2,
        // which is due for a reminder window of 2 or more. The serve day itself (delta 0) and past
        // dates are never due.
        int delta = (serveDate.Date - today.Date).Days;
        return delta > 0 && delta <= ClampDays(reminderDays);
    }

    public static string ScheduleKind(string builtInKey)
    {
        // An empty or blank key means an ordinary team schedule. Only an exact lower-case nursery
        // or security key maps to its kind, and any other key returns empty, which CanSwap
        // rejects.
        string key = (builtInKey ?? string.Empty).Trim();
        if (key.Length == 0)
        {
            return Team;
        }
        if (string.Equals(key, Nursery, StringComparison.Ordinal))
        {
            return Nursery;
        }
        if (string.Equals(key, Security, StringComparison.Ordinal))
        {
            return Security;
        }
        return string.Empty;
    }

    public static bool CanSwap(string kind)
    {
        string value = kind ?? string.Empty;
        return value == Nursery || value == Security || value == Team;
    }

    /// <summary>Roster order with people already on the date, the requester and duplicates removed.</summary>
    public static List<int> Eligible(IEnumerable<int> roster, IEnumerable<int> alreadyOnDate, int requesterId)
    {
        // Ids of 0 or below are ignored, both as blockers and as roster entries.
        HashSet<int> blocked = new HashSet<int>();
        if (alreadyOnDate != null)
        {
            foreach (int id in alreadyOnDate)
            {
                if (id > 0)
                {
                    blocked.Add(id);
                }
            }
        }
        if (requesterId > 0)
        {
            blocked.Add(requesterId);
        }
        List<int> result = new List<int>();
        // The seen set keeps the first occurrence, so duplicates do not change roster order. For
        // example, roster [5,3,5,7] with [7] already on the date and requester 3 gives [5].
        HashSet<int> seen = new HashSet<int>();
        if (roster == null)
        {
            return result;
        }
        foreach (int id in roster)
        {
            if (id > 0 && !blocked.Contains(id) && seen.Add(id))
            {
                result.Add(id);
            }
        }
        return result;
    }

    public static bool TryAccept(string status, int toPersonId, int acceptorId, bool eligible, bool skipApproval, out string nextStatus)
    {
        nextStatus = status ?? string.Empty;
        // A swap can be accepted only when it is Open, no one is assigned yet, the acceptor id is
        // positive and the eligible flag is set. On failure, nextStatus keeps the incoming status,
        // with null turned into empty.
        if (!string.Equals(status, Open, StringComparison.Ordinal) || toPersonId > 0 || acceptorId <= 0 || !eligible)
        {
            return false;
        }
        // Skipping approval goes straight to Approved; otherwise the swap waits as Accepted.
        nextStatus = skipApproval ? Approved : Accepted;
        return true;
    }

    /// <summary>With no posts listed, only an empty role is accepted.</summary>
    public static bool RoleAllowed(IEnumerable<string> posts, string role)
    {
        // The role and the posts are compared after OneLine, ordinally and case-sensitively, and
        // blank posts are dropped before the empty-list rule applies.
        string selected = OneLine(role);
        List<string> list = new List<string>();
        if (posts != null)
        {
            foreach (string post in posts)
            {
                string value = OneLine(post);
                if (value.Length > 0)
                {
                    list.Add(value);
                }
            }
        }
        if (list.Count == 0)
        {
            return selected.Length == 0;
        }
        foreach (string post in list)
        {
            if (string.Equals(post, selected, StringComparison.Ordinal))
            {
                return true;
            }
        }
        return false;
    }

    public static string SignupIdentity(int signupId)
    {
        // Invariant formatting keeps the identity the same under any culture; for example, id 42
        // gives "volunteer:42".
        return "volunteer:" + signupId.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string SwapIdentity(int swapId)
    {
        return "volunteerswap:" + swapId.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string SignupTitle(VolunteerSignupDraft draft)
    {
        string name = string.IsNullOrWhiteSpace(draft.Name) ? "Member" : draft.Name.Trim();
        string team = string.IsNullOrWhiteSpace(draft.TeamName) ? "Team" : draft.TeamName.Trim();
        string role = OneLine(draft.Role);
        // A blank name, team "Greeters" and role "Usher" give "Member — Greeters — Usher"; with a
        // blank role the last part is left off.
        return role.Length == 0 ? name + " — " + team : name + " — " + team + " — " + role;
    }

    public static string SwapTitle(VolunteerSwapDraft draft)
    {
        string name = string.IsNullOrWhiteSpace(draft.Name) ? "Member" : draft.Name.Trim();
        string team = string.IsNullOrWhiteSpace(draft.TeamName) ? "Team" : draft.TeamName.Trim();
        // DateTime.MinValue marks an unset date, and the title then leaves off the date part.
        string when = draft.ServiceDate == DateTime.MinValue ? string.Empty : draft.ServiceDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        return when.Length == 0 ? name + " — " + team : name + " — " + team + " — " + when;
    }

    public static string SignupMailBody(VolunteerSignupDraft draft)
    {
        // Each text value passes through OneLine, so no value can run onto a new line that Field
        // would read as a different label.
        return "TeamId: " + draft.TeamId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nPersonId: " + draft.PersonId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nSignupId: " + draft.SignupId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nTeam: " + OneLine(draft.TeamName)
            + "\nRole: " + OneLine(draft.Role)
            + "\nName: " + OneLine(draft.Name)
            + "\nEmail: " + OneLine(draft.Email);
    }

    public static string SwapMailBody(VolunteerSwapDraft draft)
    {
        // An unset date writes an empty Date line, which TryParseSwap later rejects.
        string when = draft.ServiceDate == DateTime.MinValue ? string.Empty : draft.ServiceDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        return "SwapId: " + draft.SwapId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nTeamId: " + draft.TeamId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nFromPersonId: " + draft.FromPersonId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nToPersonId: " + draft.ToPersonId.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "\nDate: " + when
            + "\nKind: " + OneLine(draft.Kind)
            + "\nRole: " + OneLine(draft.Role)
            + "\nTeam: " + OneLine(draft.TeamName)
            + "\nName: " + OneLine(draft.Name)
            + "\nEmail: " + OneLine(draft.Email);
    }

    public static bool TryParseSignup(string body, out VolunteerSignupDraft draft)
    {
        draft = new VolunteerSignupDraft();
        string text = body ?? string.Empty;
        // NumberStyles.None accepts digits only, so a sign or a group separator fails the parse;
        // TeamId and PersonId must also be positive.
        if (!int.TryParse(Field(text, "TeamId"), System.Globalization.NumberStyles.None,
            System.Globalization.CultureInfo.InvariantCulture, out int teamId) || teamId <= 0)
        {
            return false;
        }
        if (!int.TryParse(Field(text, "PersonId"), System.Globalization.NumberStyles.None,
            System.Globalization.CultureInfo.InvariantCulture, out int personId) || personId <= 0)
        {
            return false;
        }
        // SignupId is optional: a missing or unparsable value leaves 0 and does not fail the
        // parse.
        int.TryParse(Field(text, "SignupId"), System.Globalization.NumberStyles.None,
            System.Globalization.CultureInfo.InvariantCulture, out int signupId);
        draft.TeamId = teamId;
        draft.PersonId = personId;
        draft.SignupId = signupId < 0 ? 0 : signupId;
        draft.TeamName = Field(text, "Team");
        draft.Role = Field(text, "Role");
        draft.Name = Field(text, "Name");
        draft.Email = Field(text, "Email");
        return true;
    }

    public static bool TryParseSwap(string body, out VolunteerSwapDraft draft)
    {
        draft = new VolunteerSwapDraft();
        string text = body ?? string.Empty;
        if (!int.TryParse(Field(text, "SwapId"), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int swapId) || swapId <= 0)
        {
            return false;
        }
        if (!int.TryParse(Field(text, "TeamId"), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int teamId) || teamId <= 0)
        {
            return false;
        }
        if (!int.TryParse(Field(text, "FromPersonId"), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int fromPersonId) || fromPersonId <= 0)
        {
            return false;
        }
        if (!int.TryParse(Field(text, "ToPersonId"), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int toPersonId) || toPersonId <= 0)
        {
            return false;
        }
        // The date must be exactly yyyy-MM-dd in the invariant culture; it is stored with any time
        // part dropped.
        if (!DateTime.TryParseExact(Field(text, "Date"), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime serviceDate))
        {
            return false;
        }
        string kind = Field(text, "Kind");
        // Kind must be one of the three swappable kinds, matched exactly.
        if (!CanSwap(kind))
        {
            return false;
        }
        draft.SwapId = swapId;
        draft.TeamId = teamId;
        draft.FromPersonId = fromPersonId;
        draft.ToPersonId = toPersonId;
        draft.ServiceDate = serviceDate.Date;
        draft.Kind = kind;
        draft.Role = Field(text, "Role");
        draft.TeamName = Field(text, "Team");
        draft.Name = Field(text, "Name");
        draft.Email = Field(text, "Email");
        return true;
    }

    public static string SignupSubject(bool approved)
    {
        return approved ? Strings.Volunteer_ApprovedSubject : Strings.Volunteer_DeclinedSubject;
    }

    public static string SignupBody(bool approved, string teamName)
    {
        string team = string.IsNullOrWhiteSpace(teamName) ? "the team" : teamName.Trim();
        string body = approved ? Strings.Volunteer_ApprovedBody : Strings.Volunteer_DeclinedBody;
        // The team name, or "the team" when it is blank, is the first format argument and is
        // formatted with the current culture.
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, body, team);
    }

    public static string SwapSubject(bool approved)
    {
        return approved ? Strings.VolunteerSwap_ApprovedSubject : Strings.VolunteerSwap_DeclinedSubject;
    }

    public static string SwapBody(bool approved, string teamName, string when)
    {
        string team = string.IsNullOrWhiteSpace(teamName) ? "the team" : teamName.Trim();
        string date = string.IsNullOrWhiteSpace(when) ? "the scheduled date" : when.Trim();
        string body = approved ? Strings.VolunteerSwap_ApprovedBody : Strings.VolunteerSwap_DeclinedBody;
        // The team and date are the first and second format arguments, and each falls back to a
        // generic phrase when blank.
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, body, team, date);
    }

    /// <summary>
    /// Returns the trimmed text after the first line that, once trimmed, starts with the label plus
    /// ": ". Labels are case-sensitive, and the colon and space keep Team from matching TeamId. A
    /// missing label gives an empty string.
    /// </summary>
    private static string Field(string body, string label)
    {
        string prefix = label + ": ";
        string[] lines = body.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n');
        foreach (string raw in lines)
        {
            string line = raw.Trim();
            if (line.StartsWith(prefix, StringComparison.Ordinal))
            {
                return line.Substring(prefix.Length).Trim();
            }
        }
        return string.Empty;
    }

    private static string OneLine(string value)
    {
        // Carriage returns and line feeds become spaces and the result is trimmed, with null
        // treated as empty; "a\r\nb" becomes "a  b".
        return (value ?? string.Empty).Replace("\r", " ", StringComparison.Ordinal)
            .Replace("\n", " ", StringComparison.Ordinal).Trim();
    }
}
