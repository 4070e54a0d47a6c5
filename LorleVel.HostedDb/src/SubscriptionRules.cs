/*
 * Decides from statuses and dates when a hosted church is lapsed, read-only, due for deletion, due
 * a notice, or covered by support. Paid lapses run on a clock from LapsedAtUtc: read-only at 30
 * days and deletion at 90. Unpaid trials run on a separate clock from TrialEndsAtUtc: read-only at
 * trial end, a reminder from 7 days, and deletion at 15. Notice checks take one day value that
 * must appear in a HostedTerms list, and report true only from that day until the next entry in
 * the list takes over.
 */
namespace LorleVel.HostedDb;

public static class SubscriptionRules
{
    public static bool RestoreAllowed(HostedSubscriptionStatus status)
    {
        return status is HostedSubscriptionStatus.Active
            or HostedSubscriptionStatus.Trialing;
    }

    /// <summary>
    /// PastDue, Unpaid and Canceled are the lapsed statuses; Trialing and Active are not.
    /// </summary>
    public static bool IsLapsed(HostedSubscriptionStatus status)
    {
        return status is HostedSubscriptionStatus.PastDue
            or HostedSubscriptionStatus.Unpaid
            or HostedSubscriptionStatus.Canceled;
    }

    /// <summary>
    /// A church lapsed at moment L becomes read-only from L plus 30 days inclusive. A non-lapsed
    /// status returns false even when a stale timestamp remains.
    /// </summary>
    public static bool IsReadOnly(
        HostedSubscriptionStatus status, DateTime? lapsedAtUtc, DateTime utcNow)
    {
        if (!IsLapsed(status) || lapsedAtUtc == null)
        {
            return false;
        }
        return utcNow >= lapsedAtUtc.Value.AddDays(30);
    }

    public static bool ShouldDeleteDatabase(
        HostedSubscriptionStatus status, DateTime? lapsedAtUtc, DateTime utcNow)
    {
        if (!IsLapsed(status) || lapsedAtUtc == null)
        {
            return false;
        }
        return utcNow >= lapsedAtUtc.Value.AddDays(90);
    }

    /// <summary>
    /// True when the Stripe period end still sits inside the configured notice
    /// window.
    /// </summary>
    public static bool ShouldSendHostingRenewalNotice(
        ChurchRecord? church, DateTime utcNow, int daysBefore)
    {
        if (church == null || !church.HasPaid || church.DatabaseDeleted ||
            church.Status != HostedSubscriptionStatus.Active ||
            church.HostingPeriodEndUtc == null)
        {
            return false;
        }
        // The period end is passed both as the end and as notAfter, so every renewal notice window
        // closes at the renewal moment itself.
        return InNoticeWindow(
            church.HostingPeriodEndUtc.Value,
            utcNow,
            daysBefore,
            HostedTerms.HostingRenewalNoticeDays,
            church.HostingPeriodEndUtc.Value);
    }

    /// <summary>
    /// True when a lapsed paid church has reached a warning day and the next
    /// warning day has not yet come.
    /// </summary>
    public static bool ShouldSendHostingLapseNotice(
        ChurchRecord? church, DateTime utcNow, int day)
    {
        if (church == null || !church.HasPaid || church.DatabaseDeleted ||
            church.LapsedAtUtc == null || !IsLapsed(church.Status))
        {
            return false;
        }

        // Any day value not in the list returns false. The last listed day's span runs until day
        // 90, the deletion point.
        var days = HostedTerms.HostingLapseNoticeDays;
        var index = Array.IndexOf(days, day);
        if (index < 0)
        {
            return false;
        }

        var lapsed = church.LapsedAtUtc.Value;
        if (utcNow < lapsed.AddDays(day))
        {
            return false;
        }
        // With a list of 7 then 21, day 7 is true from L+7 until L+21, and day 21 is true from
        // L+21 until L+90.
        var next = index + 1 < days.Length
            ? lapsed.AddDays(days[index + 1])
            : lapsed.AddDays(90);
        return utcNow < next;
    }

    /// <summary>
    /// With days 14 then 3 and daysBefore 14, the result is true from end minus 14 days until end
    /// minus 3 days, when the value 3 takes over; the window never reaches notAfter.
    /// </summary>
    private static bool InNoticeWindow(
        DateTime end, DateTime utcNow, int daysBefore, int[] days,
        DateTime notAfter)
    {
        var index = Array.IndexOf(days, daysBefore);
        if (index < 0)
        {
            return false;
        }
        if (utcNow < end.AddDays(-daysBefore) || utcNow >= notAfter)
        {
            return false;
        }
        if (index + 1 < days.Length && utcNow >= end.AddDays(-days[index + 1]))
        {
            return false;
        }
        return true;
    }

    public static bool HasHostedDatabase(ChurchRecord? church)
    {
        return church != null
            && church.Provisioned
            && church.DatabaseDeleted == false
            && !string.IsNullOrWhiteSpace(church.DatabaseName);
    }

    /// <summary>
    /// Unpaid sites read-only at trial end and delete near day 15.
    /// </summary>
    public static DateTime UnpaidTrialDeletionUtc(DateTime trialEndsAtUtc)
        => trialEndsAtUtc.AddDays(15);

    /// <summary>
    /// Counts as an unpaid trial by HasPaid and a trial end alone, whatever the subscription
    /// status.
    /// </summary>
    public static bool IsUnpaidTrial(ChurchRecord? church)
    {
        return church != null
            && church.HasPaid == false
            && church.TrialEndsAtUtc != null;
    }

    /// <summary>
    /// True once an unpaid trial has run out. (No status needed — this is the
    /// "trial expired, never paid" state.)
    /// </summary>
    public static bool IsUnpaidTrialReadOnly(ChurchRecord? church, DateTime utcNow)
    {
        if (!IsUnpaidTrial(church) || church!.DatabaseDeleted)
        {
            return false;
        }
        return utcNow >= church.TrialEndsAtUtc!.Value;
    }

    /// <summary>
    /// Unpaid trial hit one of its warning days before the trial end.
    /// </summary>
    public static bool ShouldSendTrialEndingNotice(
        ChurchRecord? church, DateTime utcNow, int daysBefore)
    {
        if (!IsUnpaidTrial(church) || church!.DatabaseDeleted)
        {
            return false;
        }
        var days = HostedTerms.UnpaidTrialEndingNoticeDays;
        var index = Array.IndexOf(days, daysBefore);
        if (index < 0)
        {
            return false;
        }
        // Uses the same window logic as InNoticeWindow, with the trial end as both the end and the
        // closing bound.
        var trialEnd = church.TrialEndsAtUtc!.Value;
        if (utcNow < trialEnd.AddDays(-daysBefore) || utcNow >= trialEnd)
        {
            return false;
        }
        if (index + 1 < days.Length && utcNow >= trialEnd.AddDays(-days[index + 1]))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unpaid site is still read-only a week after trial end — the honest
    /// "your work is still there" reminder before the 15 day delete.
    /// </summary>
    public static bool ShouldRemindUnpaidTrial(ChurchRecord? church, DateTime utcNow)
    {
        if (!IsUnpaidTrial(church) || church!.DatabaseDeleted)
        {
            return false;
        }
        return utcNow >= church.TrialEndsAtUtc!.Value.AddDays(7);
    }

    /// <summary>
    /// Unpaid site reached the end of its trial retention window.
    /// </summary>
    public static bool ShouldDeleteUnpaidTrial(ChurchRecord? church, DateTime utcNow)
    {
        if (!IsUnpaidTrial(church) || church!.DatabaseDeleted)
        {
            return false;
        }
        return utcNow >= church.TrialEndsAtUtc!.Value.AddDays(15);
    }

    /// <summary>
    /// True when the church still holds its data and should be offered the
    /// export/back-up choices.
    /// </summary>
    public static bool ExportOffered(HostedSubscriptionStatus status, bool databaseDeleted)
    {
        // Deletion, whether from the flag or from the status, always wins. Any status not listed
        // below also returns false.
        if (databaseDeleted || status == HostedSubscriptionStatus.Deleted)
        {
            return false;
        }
        return status is HostedSubscriptionStatus.Trialing
            or HostedSubscriptionStatus.Active
            or HostedSubscriptionStatus.PastDue
            or HostedSubscriptionStatus.Unpaid
            or HostedSubscriptionStatus.Canceled;
    }

    /// <summary>
    /// Optional license support counts through its paid period.
    /// </summary>
    public static bool SupportIsActive(ChurchRecord church, DateTime utcNow)
    {
        return EffectiveSupportTier(church, utcNow) != SupportTier.None;
    }

    /// <summary>
    /// A paid tier counts while support is Active and before its period end; a null end sets no
    /// limit. Otherwise SupportThroughUtc grants Tier1 through that whole calendar day, because the
    /// comparison uses Date and ignores the time.
    /// </summary>
    public static SupportTier EffectiveSupportTier(
        ChurchRecord church, DateTime utcNow)
    {
        ArgumentNullException.ThrowIfNull(church);
        if (church.SupportTier != SupportTier.None &&
            church.SupportStatus == HostedSubscriptionStatus.Active &&
            (church.SupportPeriodEndUtc == null ||
                utcNow < church.SupportPeriodEndUtc.Value))
        {
            return church.SupportTier;
        }
        if (church.SupportThroughUtc != null &&
            utcNow.Date <= church.SupportThroughUtc.Value.Date)
        {
            return SupportTier.Tier1;
        }
        return SupportTier.None;
    }

    /// <summary>
    /// Case and surrounding spaces are ignored, and incomplete_expired maps to Canceled. Anything
    /// else, including null or empty, becomes Unpaid, which IsLapsed treats as lapsed.
    /// </summary>
    public static HostedSubscriptionStatus FromStripeStatus(string stripeStatus)
    {
        return (stripeStatus ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            "trialing" => HostedSubscriptionStatus.Trialing,
            "active" => HostedSubscriptionStatus.Active,
            "past_due" => HostedSubscriptionStatus.PastDue,
            "canceled" => HostedSubscriptionStatus.Canceled,
            "unpaid" => HostedSubscriptionStatus.Unpaid,
            "incomplete_expired" => HostedSubscriptionStatus.Canceled,
            _ => HostedSubscriptionStatus.Unpaid,
        };
    }
}

public sealed record WebhookHandleResult(bool Accepted, string Detail);
