/*
 * Lowercase kinds for follow-up task history events, from created through reopened and changed.
 */
namespace PrineZo;

public static class FollowUpTaskEventKind
{
    public const string Created = "created";
    public const string Assigned = "assigned";
    public const string Reassigned = "reassigned";
    public const string Snoozed = "snoozed";
    public const string Completed = "completed";
    public const string Reopened = "reopened";
    public const string Changed = "changed";
}
