/*
 * Lowercase string codes for follow-up tasks: list buckets, the two statuses, and subject kinds.
 * DueSoon's value is "soon", not its name.
 */
namespace PrineZo;

public static class FollowUpTaskBucket
{
    public const string Open = "open";
    public const string DueSoon = "soon";
    public const string Overdue = "overdue";
    public const string Done = "done";
}

public static class FollowUpTaskStatus
{
    public const string Open = "open";
    public const string Done = "done";
}

public static class FollowUpTaskSubject
{
    public const string Person = "person";
    public const string Household = "household";
}
