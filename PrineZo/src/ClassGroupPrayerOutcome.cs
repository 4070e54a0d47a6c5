/*
 * Outcome of a class or group prayer action, with Ok as zero.
 */
namespace PrineZo;

public enum ClassGroupPrayerOutcome
{
    Ok,
    NotAllowed,
    Missing,
    AlreadyWaiting,
    Failed,
    AlreadyOnChurch,
    SameTextElsewhere
}
