/*
 * Outcome of a check-in: succeeded, no changes, canceled, or one of three failures.
 */
namespace PrineZo;

public enum CheckInStatus
{
    Succeeded,
    NoChanges,
    Canceled,
    AuthFailed,
    PushRejected,
    Failed
}
