/*
 * Action a follow hold can take: ignore, fire now, arm, or cancel.
 */
namespace PrineZo;

public enum FollowHoldAction
{
    Ignore,
    FireNow,
    Arm,
    Cancel
}
