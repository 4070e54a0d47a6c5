using System;
using System.Collections.Generic;

namespace LorleVel.HostedDb;

/// <summary>A church on the hosted service: its sign-up, Stripe state, database and notices sent.</summary>
public sealed class ChurchRecord
{
    private readonly Dictionary<int, DateTime> _trialEndingNotices = new();
    private readonly Dictionary<int, DateTime> _hostingRenewalNotices = new();
    private readonly Dictionary<int, DateTime> _hostingLapseNotices = new();

    public string Id { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string ApiKeyHash { get; set; } = string.Empty;

    public HostedSubscriptionStatus Status { get; set; }
    public DateTime? StatusChangedAtUtc { get; set; }
    public DateTime? LapsedAtUtc { get; set; }
    public DateTime? TrialEndsAtUtc { get; set; }
    public bool HasPaid { get; set; }
    public bool ReadOnlyApplied { get; set; }

    public string StripeCustomerId { get; set; } = string.Empty;
    public string StripeSubscriptionId { get; set; } = string.Empty;
    public DateTime? HostingPeriodEndUtc { get; set; }
    public bool HostingCancelAtPeriodEnd { get; set; }

    public string StripeSupportSubscriptionId { get; set; } = string.Empty;
    public SupportTier SupportTier { get; set; }
    public HostedSubscriptionStatus SupportStatus { get; set; }
    public DateTime? SupportStatusChangedAtUtc { get; set; }
    public DateTime? SupportPeriodEndUtc { get; set; }
    public DateTime? SupportThroughUtc { get; set; }

    public bool Provisioned { get; set; }
    public bool DatabaseDeleted { get; set; }
    public string DatabaseName { get; set; } = string.Empty;
    public string DatabaseUser { get; set; } = string.Empty;
    public string DatabasePasswordProtected { get; set; } = string.Empty;
    public string WebsiteUser { get; set; } = string.Empty;
    public string WebsitePasswordProtected { get; set; } = string.Empty;

    public string ExportTokenHash { get; set; } = string.Empty;
    public string ExportTokenProtected { get; set; } = string.Empty;
    public DateTime? ExportTokenExpiresAtUtc { get; set; }
    public DateTime? TrialExportEmailedAtUtc { get; set; }
    public DateTime? TrialReminderEmailedAtUtc { get; set; }

    /// <summary>When the trial-ending notice for that many days before was sent, or null.</summary>
    public DateTime? TrialEndingNoticeSentAt(int daysBefore)
        => _trialEndingNotices.TryGetValue(daysBefore, out var at) ? at : null;

    public void MarkTrialEndingNoticeSent(int daysBefore, DateTime utcNow)
        => _trialEndingNotices[daysBefore] = utcNow;

    /// <summary>The hosting period end the renewal notice for that day was sent for, or null.</summary>
    public DateTime? HostingRenewalNoticeFor(int daysBefore)
        => _hostingRenewalNotices.TryGetValue(daysBefore, out var periodEnd) ? periodEnd : null;

    public void MarkHostingRenewalNotice(int daysBefore, DateTime periodEndUtc)
        => _hostingRenewalNotices[daysBefore] = periodEndUtc;

    /// <summary>When the lapse notice for that lapse day was sent, or null.</summary>
    public DateTime? HostingLapseNoticeSentAt(int day)
        => _hostingLapseNotices.TryGetValue(day, out var at) ? at : null;

    public void MarkHostingLapseNoticeSent(int day, DateTime utcNow)
        => _hostingLapseNotices[day] = utcNow;

    public void ClearHostingLapseNotices() => _hostingLapseNotices.Clear();
}

/// <summary>One kept backup of a hosted church's database.</summary>
public sealed class BackupEntry
{
    public string Id { get; set; } = string.Empty;
    public string ChurchId { get; set; } = string.Empty;
    public DateTime CreatedAtUtc { get; set; }
}

/// <summary>A one-time support Checkout: where to send the person, and its session.</summary>
public sealed record SupportOrder(string CheckoutUrl, string SessionId);
