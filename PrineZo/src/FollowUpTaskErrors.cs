/*
 * Snake_case error codes for follow-up tasks, covering permission, missing fields, task state and
 * save failure.
 */
namespace PrineZo;

public static class FollowUpTaskErrors
{
    public const string NotAllowed = "not_allowed";
    public const string NeedSubject = "need_subject";
    public const string NeedHousehold = "need_household";
    public const string NeedAssignee = "need_assignee";
    public const string NeedType = "need_type";
    public const string NoteLong = "note_long";
    public const string NotFound = "not_found";
    public const string NotOpen = "not_open";
    public const string NotDone = "not_done";
    /// <summary>
    /// The value is "snooze_not_future", so match on the constant, not the member name.
    /// </summary>
    public const string SnoozeFuture = "snooze_not_future";
    public const string SaveFailed = "save_failed";
}
