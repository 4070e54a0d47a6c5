using System;

namespace PrineZo;

/// <summary>
/// Pure arming rules for the follow-advance hold.
///
/// The hold waits between a slide match and moving the output slide. A pending hold
/// matches only on the same place and song.
/// </summary>
public static class FollowAdvanceHold
{
    /// <summary>A match on a place the operator has already armed is discarded so a repeat does not restart the timer.</summary>
    public static (FollowHold Hold, FollowHoldAction Action) OnMatch(FollowHold current, FollowHold match, int delaySeconds, long nowUtcTicks, bool usesGlobal)
    {
        int seconds = FollowAdvanceDelay.Clamp(delaySeconds);

        if (seconds <= 0)
        {
            // No delay means the match fires at once even on an already armed place, skipping the
            // repeat check below.
            FollowHold fire = match with
            {
                Pending = true,
                ArmedUtcTicks = nowUtcTicks,
                DelaySeconds = 0,
                UsesGlobal = usesGlobal,
                SongKey = match.SongKey ?? string.Empty
            };
            return (fire, FollowHoldAction.FireNow);
        }

        // Only an exact repeat of the pending hold is ignored, so the original arming time keeps
        // counting.
        if (SamePlace(current, match))
        {
            return (current, FollowHoldAction.Ignore);
        }

        // A match on any other place replaces the pending hold and restarts the timer from now.
        FollowHold arm = match with
        {
            Pending = true,
            ArmedUtcTicks = nowUtcTicks,
            DelaySeconds = seconds,
            UsesGlobal = usesGlobal,
            SongKey = match.SongKey ?? string.Empty
        };
        return (arm, FollowHoldAction.Arm);
    }

    /// <summary>
    /// A change of the configured delay while one is pending. Shortening to no delay, or past
    /// the slide's due moment, fires now; otherwise the time left is recomputed from the
    /// original arming time so the shorter value does not restart the wait.
    /// </summary>
    public static (FollowHold Hold, FollowHoldAction Action) OnDelayEdited(FollowHold current, int newDelaySeconds, long nowUtcTicks, bool usesGlobal)
    {
        if (!current.Pending)
        {
            return (FollowHold.None, FollowHoldAction.Ignore);
        }

        // The due moment is measured from the original ArmedUtcTicks, so shortening from 10 to 4
        // seconds after 6 have passed fires now.
        int seconds = FollowAdvanceDelay.Clamp(newDelaySeconds);
        if (seconds <= 0 || nowUtcTicks >= DueTicks(current.ArmedUtcTicks, seconds))
        {
            return (current, FollowHoldAction.FireNow);
        }

        FollowHold hold = current with
        {
            DelaySeconds = seconds,
            UsesGlobal = usesGlobal
        };
        return (hold, FollowHoldAction.Arm);
    }

    /// <summary>
    /// Whether a hold can still be applied: still pending, still following, and still about
    /// the same plan, item, slide and song.
    /// </summary>
    public static bool StillCurrent(FollowHold hold, int generation, int planId, int item, int itemId, int slide, string songKey, bool following)
    {
        // Generation is compared first so a hold armed before a reset never applies afterwards.
        if (!hold.Pending || !following || hold.Generation != generation || hold.PlanId != planId)
        {
            return false;
        }

        if (hold.Item != item || hold.ItemId != itemId || hold.Slide != slide)
        {
            return false;
        }

        // Null and empty song keys compare equal, matching how OnMatch stores a null key as empty.
        return string.Equals(hold.SongKey ?? string.Empty, songKey ?? string.Empty, StringComparison.Ordinal);
    }

    public static bool Due(FollowHold hold, long nowUtcTicks)
    {
        return hold.Pending && nowUtcTicks >= DueTicks(hold.ArmedUtcTicks, hold.DelaySeconds);
    }

    /// <summary>
    /// Clamping here keeps Due and OnDelayEdited on the same bound; 3 seconds adds 30,000,000
    /// ticks.
    /// </summary>
    public static long DueTicks(long armedUtcTicks, int delaySeconds)
    {
        return armedUtcTicks + (long)FollowAdvanceDelay.Clamp(delaySeconds) * TimeSpan.TicksPerSecond;
    }

    private static bool SamePlace(FollowHold current, FollowHold match)
    {
        // Target takes part here but not in StillCurrent, so a match with a new target rearms.
        return current.Pending
            && current.Generation == match.Generation
            && current.PlanId == match.PlanId
            && current.Item == match.Item
            && current.ItemId == match.ItemId
            && current.Slide == match.Slide
            && current.Target == match.Target
            && string.Equals(current.SongKey ?? string.Empty, match.SongKey ?? string.Empty, StringComparison.Ordinal);
    }
}
