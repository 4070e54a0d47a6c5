/*
 * Reads website form submissions and decides which users may act on them. Submission bodies made
 * of "Label: value" lines are turned into a sign-in request or an announcement draft. When a label
 * is missing, the value falls back to the submitter fields or to the subject. Subject text is
 * mapped to a submission kind, each kind maps to a menu permission key, and the approval checks
 * test that key against the current user context. A place hint taken from a draft can then be
 * matched against a list of facility ids and names.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>One slide from website announcement form — title and body go to hosted page and Announcements window.</summary>
public sealed class AnnouncementSlideItem
{
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public DateTime? EventOn { get; set; }
    public string Place { get; set; } = string.Empty;
    public string CalendarEventId { get; set; } = string.Empty;
    public int FacilityReservationId { get; set; }

    public int FacilityId { get; set; }
}

/// <summary>Parsed website announcement from Approval Queue detail.</summary>
public sealed class AnnouncementDraft
{
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    /// <summary>
    /// Holds only the date part of any parsed value, or null when no date label parsed.
    /// </summary>
    public DateTime? EventOn { get; set; }
    public string Place { get; set; } = string.Empty;
    public string CalendarEventId { get; set; } = string.Empty;
    /// <summary>
    /// Stays 0 unless the body carries a positive integer reservation number.
    /// </summary>
    public int FacilityReservationId { get; set; }
}

/// <summary>Member self-service sign-in details submitted from the website.</summary>
public sealed class MemberSignInRequest
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Language { get; set; } = "en";
    /// <summary>
    /// True only when the value starts with "yes", ignoring case, so "Yes (link clicked)" counts
    /// but "true" does not.
    /// </summary>
    public bool EmailConfirmed { get; set; }
    public string EmailConfirmedAt { get; set; } = string.Empty;

    /// <summary>
    /// Stays null when no birth-date label is present or its value does not parse.
    /// </summary>
    public DateTime? BirthDate { get; set; }

    /// <summary>
    /// Each recognised label overwrites the field, so a repeated label keeps its last value. Labels
    /// are matched whole and ignoring case, which keeps "Email confirmed at" from being taken as
    /// "Email confirmed".
    /// </summary>
    public static MemberSignInRequest Parse(string? body, string? submitterName, string? submitterEmail)
    {
        var request = new MemberSignInRequest();
        foreach (var raw in (body ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
        {
            var line = raw.Trim();
            int colon = line.IndexOf(':');
            // Skips lines with no colon and lines that begin with a colon, which would have an
            // empty label.
            if (colon <= 0)
                continue;

            var label = line[..colon].Trim();
            // Only the first colon splits the line, so "Email confirmed at: 10:30" yields the
            // value "10:30".
            var value = line[(colon + 1)..].Trim();
            if (label.Equals("First name", StringComparison.OrdinalIgnoreCase)) request.FirstName = value;
            else if (label.Equals("Last name", StringComparison.OrdinalIgnoreCase)) request.LastName = value;
            else if (label.Equals("Email", StringComparison.OrdinalIgnoreCase)) request.Email = value;
            else if (label.Equals("Phone", StringComparison.OrdinalIgnoreCase)) request.Phone = value;
            else if (label.Equals("Language", StringComparison.OrdinalIgnoreCase)) request.Language = value;
            else if (label.Equals("Email confirmed", StringComparison.OrdinalIgnoreCase))
                request.EmailConfirmed = value.StartsWith("yes", StringComparison.OrdinalIgnoreCase);
            else if (label.Equals("Email confirmed at", StringComparison.OrdinalIgnoreCase)) request.EmailConfirmedAt = value;
            else if (label.Equals("Birth date", StringComparison.OrdinalIgnoreCase)
                || label.Equals("Birthdate", StringComparison.OrdinalIgnoreCase)
                || label.Equals("Birthday", StringComparison.OrdinalIgnoreCase)
                || label.Equals("Date of birth", StringComparison.OrdinalIgnoreCase))
                request.BirthDate = ReadDate(value);
        }

        // The submitter email is used only when the body gave no Email line.
        if (request.Email.Length == 0)
            request.Email = (submitterEmail ?? string.Empty).Trim();

        // Runs only when both name fields are empty. If one of them was given, the other stays
        // empty.
        if (request.FirstName.Length == 0 && request.LastName.Length == 0)
        {
            var name = (submitterName ?? string.Empty).Trim();
            // Splits at the last space, so "Mary Ann Lee" gives first name "Mary Ann" and last
            // name "Lee". A single word goes wholly into FirstName.
            var space = name.LastIndexOf(' ');
            if (space > 0)
            {
                request.FirstName = name[..space].Trim();
                request.LastName = name[(space + 1)..].Trim();
            }
            else
            {
                request.FirstName = name;
            }
        }

        return request;
    }

    private static DateTime? ReadDate(string value)
    {
        // Fixed formats are tried first with the invariant culture, so "03/04/2024" matches
        // M/d/yyyy as March 4. Other text is then parsed with the current culture, and any time
        // part is dropped.
        var formats = new[] { "yyyy-MM-dd", "M/d/yyyy", "MM/dd/yyyy", "yyyy/MM/dd" };
        if (DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var exact))
            return exact.Date;
        return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed)
            ? parsed.Date
            : null;
    }
}

/// <summary>Website form inbox catalog, parsers, and church permission keys.</summary>
public static class WebsiteFormCatalog
{
    /// <summary>
    /// Kind values are compared exactly and case-sensitively after trimming by PermissionKey and
    /// IsVisibleInApprovalQueue.
    /// </summary>
    public const string Prayer = "Prayer";
    public const string Sermon = "Sermon";
    public const string Notification = "Notification";
    public const string Announcement = "Announcement";
    public const string Visitor = "Visitor";

    /// <summary>Guest visitation request — separate queue row from the Visitors permission tab.</summary>
    public const string Visitation = "Visitation";

    /// <summary>Member or staff follow-up request — separate queue row from the Visitors permission tab.</summary>
    public const string Information = "Information";

    public const string Website = "Website";
    public const string Signup = "Sign-up";
    public const string FacilityMail = "Facility mail";
    public const string Benevolence = "Benevolence";
    public const string Vbs = "VBS";
    public const string VbsVolunteer = "VBS volunteer";
    public const string GroupJoin = "Group join";
    public const string FamilyInfo = "Family info";
    public const string Volunteer = "Volunteer";
    public const string VolunteerSwap = "Volunteer swap";
    public const string MemberSignIn = "Member sign-in";
    /// <summary>
    /// Status values. Of these, SermonMayBeUsed accepts only Approved.
    /// </summary>
    public const string Pending = "Pending";
    public const string Approved = "Approved";
    public const string Rejected = "Rejected";
    public const string Closed = "Closed";

    /// <summary>Church menu tab that gates approve / apply for this submission kind.</summary>
    public static string PermissionKey(string? kind)
    {
        // An empty, null or unrecognised kind falls through to "UserSettings". Several kinds share
        // one key, for example all four visitor-style kinds use "Visitors".
        return (kind ?? string.Empty).Trim() switch
        {
            Prayer => "PrayerRequests",
            Sermon => "SermonNotes",
            Notification => "Notifications",
            Announcement => "Announcements",
            Visitor => "Visitors",
            Visitation => "Visitors",
            Information => "Visitors",
            Website => "Visitors",
            Signup => "Notifications",
            FacilityMail => "FacilityApprove",
            Benevolence => "BenevolenceApprove",
            Vbs => "VbsManage",
            VbsVolunteer => "VbsManage",
            GroupJoin => "Notifications",
            FamilyInfo => "ChildCheckIn",
            Volunteer => "Announcements",
            VolunteerSwap => "Announcements",
            MemberSignIn => "Members",
            _ => "UserSettings",
        };
    }

    /// <summary>Kinds shown in Approval Queue (prayer and facility have their own queues).</summary>
    public static bool IsVisibleInApprovalQueue(string? kind)
    {
        // Every other kind is visible, including an empty or unknown one.
        var k = (kind ?? string.Empty).Trim();
        return !string.Equals(k, Prayer, StringComparison.Ordinal) &&
               !string.Equals(k, FacilityMail, StringComparison.Ordinal);
    }

    public static bool CurrentUserCanApprove(string? kind)
    {
        // Prayer approval uses its own approver rule instead of the Prayer permission key.
        if (string.Equals((kind ?? string.Empty).Trim(), Prayer, StringComparison.Ordinal))
            return PrayerApprovers.MayApproveChurch();
        return PrineZo.Security.UserContext.CanUpdate(PermissionKey(kind));
    }

    public static bool CurrentUserCanOpenQueue()
    {
        // Returns true as soon as any check passes. Visitor and Information are not tested by
        // name, but they map to the "Visitors" key, and that key is checked near the end.
        return CurrentUserCanApprove(Prayer)
               || CurrentUserCanApprove(Sermon)
               || CurrentUserCanApprove(Notification)
               || CurrentUserCanApprove(Announcement)
               || CurrentUserCanApprove(Visitation)
               || CurrentUserCanApprove(Website)
               || CurrentUserCanApprove(Signup)
               || BenevolenceAccess.CanSee()
               || VbsAccess.CanSee()
               || CurrentUserCanApprove(FamilyInfo)
               || CurrentUserCanApprove(Volunteer)
               || CurrentUserCanApprove(MemberSignIn)
               || FacilityReservationWorkflow.CanApprove
               || PrineZo.Security.UserContext.CanUpdate("VisitorFollowUpView")
               || PrineZo.Security.UserContext.CanUpdate("VisitorFollowUpAct")
               || PrineZo.Security.UserContext.CanUpdate("FollowUpTasks")
               || PrineZo.Security.UserContext.CanUpdate("Visitors")
               || PrineZo.Security.UserContext.CanUpdate("Announcements");
    }

    public static string KindFromSubject(string? subject)
    {
        var s = subject ?? string.Empty;
        // The bracketed tags are checked first and case-sensitively. The looser words after them
        // ignore case and win in order, so "Sermon notification" becomes Notification and "Prayer
        // Request announcement" becomes Prayer. A subject matching nothing gives an empty string.
        if (s.Contains("[LorleVel Benevolence]", StringComparison.Ordinal))
            return Benevolence;
        if (s.Contains("[LorleVel VBS Volunteer]", StringComparison.Ordinal))
            return VbsVolunteer;
        if (s.Contains("[LorleVel VBS]", StringComparison.Ordinal))
            return Vbs;
        if (s.Contains("[LorleVel Group Join]", StringComparison.Ordinal))
            return GroupJoin;
        if (s.Contains("[LorleVel Family Info]", StringComparison.Ordinal))
            return FamilyInfo;
        if (s.Contains("[LorleVel Volunteer Swap]", StringComparison.Ordinal))
            return VolunteerSwap;
        if (s.Contains("[LorleVel Volunteer]", StringComparison.Ordinal))
            return Volunteer;
        if (s.Contains("[LorleVel Sign-up]", StringComparison.OrdinalIgnoreCase))
            return Signup;
        if (s.Contains("[LorleVel Notification]", StringComparison.OrdinalIgnoreCase)
            || s.Contains(Notification, StringComparison.OrdinalIgnoreCase))
            return Notification;
        if (s.Contains("[LorleVel Prayer Request]", StringComparison.OrdinalIgnoreCase)
            || s.Contains("Prayer Request", StringComparison.OrdinalIgnoreCase))
            return Prayer;
        if (s.Contains("[LorleVel Sermon]", StringComparison.OrdinalIgnoreCase)
            || s.Contains(Sermon, StringComparison.OrdinalIgnoreCase))
            return Sermon;
        if (s.Contains(Announcement, StringComparison.OrdinalIgnoreCase))
            return Announcement;
        if (s.Contains(Visitor, StringComparison.OrdinalIgnoreCase))
            return Visitor;
        if (s.Contains(Visitation, StringComparison.OrdinalIgnoreCase))
            return Visitation;
        if (s.Contains(Information, StringComparison.OrdinalIgnoreCase))
            return Information;
        if (s.Contains("Facility", StringComparison.OrdinalIgnoreCase))
            return FacilityMail;
        if (s.Contains(Website, StringComparison.OrdinalIgnoreCase)
            || s.Contains("Contact", StringComparison.OrdinalIgnoreCase))
            return Website;
        return string.Empty;
    }

    public static bool SermonMayBeUsed(string? status)
    {
        // Requires the exact, case-sensitive Approved value. Null or any other status gives false.
        return string.Equals(status, Approved, StringComparison.Ordinal);
    }

    public static AnnouncementDraft ParseAnnouncement(string? subject, string? body)
    {
        // The defaults are the subject without its leading bracket tag and the whole trimmed body.
        // Labelled lines below replace them only when present.
        var draft = new AnnouncementDraft
        {
            Title = StripKindPrefix(subject ?? string.Empty),
            Body = (body ?? string.Empty).Trim()
        };
        var text = body ?? string.Empty;
        // LineAfter also accepts a label followed by more words, so a line such as "Title of
        // event:" supplies the title too.
        var title = LineAfter(text, "Title");
        if (title.Length > 0)
            draft.Title = title;

        // The first non-blank of Date, When and Event date is parsed, first with the invariant
        // culture and then with the current culture. Blank or unparseable text leaves EventOn
        // null.
        var dateText = FirstNonEmpty(LineAfter(text, "Date"), LineAfter(text, "When"), LineAfter(text, "Event date"));
        if (DateTime.TryParse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var dt)
            || DateTime.TryParse(dateText, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            draft.EventOn = dt.Date;

        // The first non-blank label wins in the order Facility, Room, Where, Place. With no match,
        // Place is empty.
        draft.Place = FirstNonEmpty(
            LineAfter(text, "Facility"),
            LineAfter(text, "Room"),
            LineAfter(text, "Where"),
            LineAfter(text, "Place"));
        // The "Calendar event" label already accepts a "Calendar event id:" line through
        // LineAfter's prefix match.
        draft.CalendarEventId = FirstNonEmpty(LineAfter(text, "Calendar event"), LineAfter(text, "Event id"), LineAfter(text, "Calendar event id"));
        var reservationText = FirstNonEmpty(LineAfter(text, "Reservation"), LineAfter(text, "Reservation id"));
        // Text that is not an integer, and values of 0 or less, leave FacilityReservationId at 0.
        if (int.TryParse(reservationText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var reservationId) && reservationId > 0)
            draft.FacilityReservationId = reservationId;

        // Only the text on the labelled line is taken. When such a line exists, it replaces the
        // whole-body default.
        var msg = FirstNonEmpty(
            LineAfter(text, "Message"),
            LineAfter(text, "Details"),
            LineAfter(text, Announcement));
        if (msg.Length > 0)
            draft.Body = msg;

        // An empty subject with no Title line still gives the title "Announcement".
        if (draft.Title.Length == 0)
            draft.Title = Announcement;

        return draft;
    }

    /// <summary>Maps free-text facility hints to a <c>facilities.id</c>, or 0 when unknown.</summary>
    public static int MatchFacilityId(string? place, IEnumerable<(int Id, string Name)>? facilities)
    {
        var wanted = PrayerJunkFlags.Normalize(place);
        // Returns 0 for a blank hint or a null list.
        if (wanted.Length == 0 || facilities == null)
            return 0;

        int partialId = 0;
        int partialCount = 0;
        int best = 0;

        // An exact match on the normalized forms ends the scan. Otherwise a name counts as partial
        // when either normalized string contains the other, and a partial id is returned only when
        // exactly one name matched. For example, a hint "hall" against "main hall" and "fellowship
        // hall" gives 0.
        foreach ((int id, string name) in facilities)
        {
            var normalized = PrayerJunkFlags.Normalize(name);
            // Names that normalize to empty are skipped, because an empty string would be
            // contained in every hint.
            if (normalized.Length == 0)
                continue;
            if (string.Equals(normalized, wanted, StringComparison.Ordinal))
            {
                best = id;
                break;
            }

            if (wanted.Contains(normalized, StringComparison.Ordinal)
                || normalized.Contains(wanted, StringComparison.Ordinal))
            {
                partialId = id;
                partialCount++;
            }
        }

        if (best > 0)
            return best;
        return partialCount == 1 ? partialId : 0;
    }

    private static string StripKindPrefix(string subject)
    {
        var s = (subject ?? string.Empty).Trim();
        // A leading "[...]" tag is removed only when text follows it. "[Tag] Spring picnic"
        // becomes "Spring picnic", while "[Tag]" alone is kept.
        int close = s.IndexOf(']');
        if (s.StartsWith("[", StringComparison.Ordinal) && close > 0 && close < s.Length - 1)
            s = s[(close + 1)..].Trim();
        return s;
    }

    /// <summary>
    /// Returns the first value that is not blank, trimmed, or an empty string when all are blank.
    /// </summary>
    private static string FirstNonEmpty(params string[] values)
    {
        foreach (var raw in values)
        {
            if (!string.IsNullOrWhiteSpace(raw))
                return raw.Trim();
        }

        return string.Empty;
    }

    private static string LineAfter(string body, string label)
    {
        // Lines are also split on a literal lowercase "<br>". The first matching line wins, and
        // the key matches the label exactly or as the label plus a space and more words, ignoring
        // case.
        foreach (var raw in body.Split(new[] { "\r\n", "\n", "<br>" }, StringSplitOptions.None))
        {
            var line = raw.Trim();
            int colon = line.IndexOf(':');
            if (colon <= 0)
                continue;
            var key = line[..colon].Trim();
            if (key.Equals(label, StringComparison.OrdinalIgnoreCase)
                || key.StartsWith(label + " ", StringComparison.OrdinalIgnoreCase))
                return line[(colon + 1)..].Trim();
        }

        return string.Empty;
    }

}
