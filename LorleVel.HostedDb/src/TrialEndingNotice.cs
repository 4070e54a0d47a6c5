/*
 * Holds the timing and links for a trial-ending notice; deletion and download are optional.
 */
using System;

namespace LorleVel.HostedDb;

public sealed record TrialEndingNotice(int DaysBefore, DateTime TrialEndsAtUtc, string LicenseUrl, string SupportUrl, string HostingUrl, DateTime? DeletesAtUtc = null, string? DownloadUrl = null);
