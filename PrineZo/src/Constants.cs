/*
 * Named string and integer constants, grouped into static classes, each holding one set of codes,
 * statuses, keys, SQL text or layout sizes. Because every member is const, its value is copied
 * into the calling code at compile time. Changing a value therefore requires rebuilding every
 * assembly that uses it. The classes only give names to literals and do not check any value.
 */
namespace PrineZo;

public static class MediaLibraryModule
{
  public const string Key = "MediaLibrary";
}

public static class NameIndexes
{
  /// <summary>
  /// This must agree with the 64 written literally into each index SQL string below. Nothing ties
  /// them together, so changing one does not change the others.
  /// </summary>
  public const int PrefixCharacters = 64;
  public const string PeopleLastFirst = "idx_people_last_first";
  public const string PeopleFirst = "idx_people_first_name";
  public const string ChildrenLastFirst = "idx_children_last_first";
  public const string ChildrenFirst = "idx_children_first_name";
  /// <summary>
  /// Each statement indexes only the first 64 characters of every named column, using MySQL
  /// prefix-index syntax. This composite index puts the last name before the first name.
  /// </summary>
  public const string PeopleLastFirstSql = "ALTER TABLE people ADD INDEX idx_people_last_first (LastName(64), FirstName(64))";
  public const string PeopleFirstSql = "ALTER TABLE people ADD INDEX idx_people_first_name (FirstName(64))";
  /// <summary>
  /// The same pattern for the children table, whose columns use snake_case names, unlike the people
  /// table.
  /// </summary>
  public const string ChildrenLastFirstSql = "ALTER TABLE children ADD INDEX idx_children_last_first (child_last_name(64), child_first_name(64))";
  public const string ChildrenFirstSql = "ALTER TABLE children ADD INDEX idx_children_first_name (child_first_name(64))";
}

public static class OneOffFolderCodes
{
  public const string Ok = "";
  public const string InvalidName = "invalid-name";
  public const string Exists = "exists";
  public const string Missing = "missing";
  public const string Empty = "empty";
  public const string Music = "music";
}

public static class OverdueAlertCadence
{
  public const string Daily = "daily";
  public const string Each = "each";
}

public static class OverdueAlertChannel
{
  public const string Email = "email";
  public const string Text = "text";
  public const string InApp = "inapp";
}

/// <summary>
/// The values are lowercase snake_case strings, unlike the member names, so search for the value
/// text when tracing where a queue is used.
/// </summary>
public static class OverdueAlertQueue
{
  public const string VisitorFollowUp = "visitor_followup";
  public const string Approval = "approval_queue";
  public const string Prayer = "prayer_request";
  public const string Benevolence = "benevolence";
  public const string BenevolenceExpense = "benevolence_expense";
  public const string Facility = "facility_request";
  public const string Visitation = "visitation";
  public const string Availability = "team_availability";
  public const string FollowUpTasks = "follow_up_tasks";
}

public static class OverdueAlertWho
{
  public const string Assigned = "assigned";
  public const string Pastor = "pastor";
  public const string Person = "person";
}

public static class PeopleImportSources
{
  public const string Birthdays = "birthdays";
  public const string Anniversaries = "anniversaries";
  public const string RolePerson = "person";
  public const string RoleHusband = "husband";
  public const string RoleWife = "wife";
  public const string OutcomeLinked = "linked";
  public const string OutcomeCreated = "created";
  public const string OutcomeSkipped = "skipped";
  public const string TagFromBirthdays = "Imported from birthdays";
  public const string TagFromAnniversaries = "Imported from anniversaries";
  public const string TagNeedsContactInfo = "Needs contact info";
}

public static class PledgeCodes
{
  /// <summary>
  /// Each PledgeCodes value is identical to its member name.
  /// </summary>
  public const string Ok = "Ok";
  public const string NeedName = "NeedName";
  public const string NeedFund = "NeedFund";
  public const string NeedDates = "NeedDates";
  public const string NeedGoal = "NeedGoal";
  public const string NeedPerson = "NeedPerson";
  public const string NeedAmount = "NeedAmount";
  public const string NeedFrequency = "NeedFrequency";
  public const string NeedActive = "NeedActive";
  public const string NotPublished = "NotPublished";
}

public static class PledgeStatus
{
  public const string Active = "Active";
  public const string Cancelled = "Cancelled";
}

public static class PrayerPeopleScopes
{
  public const string Church = "church";
  /// <summary>
  /// Here the member name and value differ: ClassList holds "class".
  /// </summary>
  public const string ClassList = "class";
  public const string ClassRoleValue = "Prayer Requests";
}

public static class PresenterSlideGrid
{
  /// <summary>
  /// A cell is 510 wide and a thumbnail 486, leaving 24 units across. A row is 330 high and a
  /// thumbnail 270, leaving 60 units down. The thumbnail ratio, 486 to 270, is 1.8.
  /// </summary>
  public const int ThumbWidth = 486;
  public const int ThumbHeight = 270;
  public const int CellWidth = 510;
  public const int RowHeight = 330;
}

public static class ProPresenterApproval
{
  public const string Immediate = "Immediate";
  public const string AskFirst = "AskFirst";
}

public static class ProPresenterRequestStatus
{
  public const string Pending = "Pending";
  public const string Shown = "Shown";
  public const string Rejected = "Rejected";
  public const string Cleared = "Cleared";
}

public static class ServiceOrderAdvanceCode
{
  public const string Off = "Off";
  public const string NotProPresenter = "NotProPresenter";
  public const string NotWatching = "NotWatching";
  public const string Paused = "Paused";
  public const string NotDue = "NotDue";
  public const string AlreadyFired = "AlreadyFired";
  public const string SkippedNoCue = "SkippedNoCue";
  public const string SkippedSuperseded = "SkippedSuperseded";
  public const string Advanced = "Advanced";
  public const string Finished = "Finished";
  public const string Unreachable = "Unreachable";
}

public static class VbsPay
{
  public const string Stripe = "stripe";
  public const string Cash = "cash";
  public const string Check = "check";
  public const string Waived = "waived";
}

public static class VbsPlacement
{
  public const string Registered = "Registered";
  public const string Waitlist = "Waitlist";
}

public static class VbsSource
{
  public const string Staff = "staff";
  public const string Website = "website";
}

public static class VbsStatus
{
  public const string Pending = "Pending";
  public const string Approved = "Approved";
  public const string Declined = "Declined";
}

public static class VisitorLookupSql
{
  /// <summary>
  /// The LEFT JOIN keeps every visitors row even when no people row matches. In that case
  /// LinkedPersonId and the other people columns come back null, while VisitorPersonId still holds
  /// v.person_id. The text has no WHERE clause, so as written it returns all visitors.
  /// </summary>
  public const string ListByPersonId =
    "\r\nSELECT v.person_id AS VisitorPersonId,\r\n       p.PersonId AS LinkedPersonId,\r\n       p.FamilyId,\r\n       p.FirstName,\r\n       p.LastName,\r\n       p.CellPhone,\r\n       p.Email,\r\n       p.Comments\r\nFROM visitors v\r\nLEFT JOIN people p ON p.PersonId = v.person_id";

  /// <summary>
  /// Names match ignoring case and surrounding spaces, so a stored " Ann " matches the parameter
  /// "ann". The INNER JOIN drops visitors with no people row. When several people share the name,
  /// ORDER BY PersonId with LIMIT 1 returns a row for the lowest PersonId. Several visitor rows of
  /// that same person are not ordered any further.
  /// </summary>
  public const string OneByPersonName =
    "\r\nSELECT v.id, v.person_id, v.please_contact, v.attendance_date, v.last_attendance_date,\r\n       v.first_attendance_date, v.number_visits, v.comments, v.how_heard\r\nFROM visitors v\r\nINNER JOIN people p ON p.PersonId = v.person_id\r\nWHERE LOWER(TRIM(p.FirstName)) = LOWER(TRIM(@FirstName))\r\n  AND LOWER(TRIM(p.LastName)) = LOWER(TRIM(@LastName))\r\nORDER BY p.PersonId\r\nLIMIT 1";
}

public static class WorshipPlannerModule
{
  public const string Key = "WorshipPlanner";
}

public static class WorshipPreviewModes
{
  public const string Countdown = "countdown";
  public const string Picture = "picture";
  public const string Video = "video";
  public const string Pdf = "pdf";
  public const string Slides = "slides";
  public const string Audio = "audio";
  public const string Web = "web";
  public const string Text = "text";
  public const string Lyrics = "lyrics";
  public const string Scripture = "scripture";
  public const string Missing = "missing";
  public const string NotGenerated = "notgenerated";
  public const string Fade = "fade";
}

public static class WorshipSlideExportProblems
{
  /// <summary>
  /// NoPowerPoint holds the shorter value "noppt", so its value differs from its name.
  /// </summary>
  public const string NoPowerPoint = "noppt";
  public const string Failed = "failed";
}

public static class YearPlanCodes
{
  public const string Saved = "Saved";
  public const string SavedRoomSkipped = "SavedRoomSkipped";
  public const string Conflict = "Conflict";
  public const string WrongStatus = "WrongStatus";
  public const string NeedNote = "NeedNote";
  public const string NeedTitle = "NeedTitle";
  public const string NeedEnd = "NeedEnd";
  public const string NeedCost = "NeedCost";
  public const string NeedStaff = "NeedStaff";
  public const string RoomBlocked = "RoomBlocked";
  public const string RoomAsk = "RoomAsk";
  public const string NotFound = "NotFound";
  public const string CalendarFailed = "CalendarFailed";
  public const string Removed = "Removed";
  public const string RemoveBlocked = "RemoveBlocked";
}

public static class YearPlanStatus
{
  public const string Draft = "Draft";
  public const string Proposed = "Proposed";
  public const string Approved = "Approved";
  public const string SentBack = "SentBack";
}
