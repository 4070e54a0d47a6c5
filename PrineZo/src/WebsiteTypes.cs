using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>One form sent in from the church website, waiting in (or past) the approval queue.</summary>
public sealed class WebsiteFormQueueItem
{
    public int Id { get; set; }
    /// <summary>The form's kind, such as PrayerRequest, Announcement or FacilityReservation.</summary>
    public string Kind { get; set; } = string.Empty;
    /// <summary>Pending, Approved or Rejected.</summary>
    public string Status { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string SubmitterName { get; set; } = string.Empty;
    public string SubmitterEmail { get; set; } = string.Empty;
    public int PrayerRequestId { get; set; }
    public string CalendarEventId { get; set; } = string.Empty;
    public int FacilityId { get; set; }
    public int FacilityReservationId { get; set; }
    public string FacilityName { get; set; } = string.Empty;
    /// <summary>The event's date, for forms about a dated event.</summary>
    public DateTime? EventOn { get; set; }
    /// <summary>The form's own fields, as sent.</summary>
    public string Payload { get; set; } = string.Empty;
    /// <summary>The uploaded files that came with the form.</summary>
    public string MediaFiles { get; set; } = string.Empty;
    public bool NoticeSent { get; set; }
    public DateTime SubmittedAt { get; set; }
}

/// <summary>The saved SFTP sign-in for copying the church website; the password is kept apart.</summary>
public sealed class WebsiteSftpSettings
{
    public string HostId { get; init; } = string.Empty;
    public string Server { get; init; } = string.Empty;
    public int Port { get; init; } = 22;
    public string UserName { get; init; } = string.Empty;
    public string KeyPath { get; init; } = string.Empty;
    public bool Remember { get; init; }
    public bool UsePlugin { get; init; } = true;
}

/// <summary>
/// How an SFTP connection test ended: Ok with the website folder found, or a code ("password",
/// "no-wordpress", "need-fields", "unreachable").
/// </summary>
public sealed class WebsiteSftpOutcome
{
    public bool Ok { get; init; }
    public string Code { get; init; } = string.Empty;
    public string Folder { get; init; } = string.Empty;
}

/// <summary>One website host the setup window offers, with its sign-in steps.</summary>
public sealed class WebsiteHostChoice
{
    public string Id { get; init; } = string.Empty;
    /// <summary>Strings key of the host's name.</summary>
    public string LabelKey { get; init; } = string.Empty;
    /// <summary>Strings key of the steps shown for this host.</summary>
    public string StepsKey { get; init; } = string.Empty;
    public int Port { get; init; } = 22;
    /// <summary>False when the host is reached without an SFTP sign-in (the plugin does the work).</summary>
    public bool NeedsSignIn { get; init; }
    public bool UsesKeyFile { get; init; }
    /// <summary>The host's own page on how to find the SFTP sign-in; empty shows the built-in help.</summary>
    public string HelpUrl { get; init; } = string.Empty;
}

/// <summary>When the church website is backed up, what is included, where it goes and how many are kept.</summary>
public sealed class WebsiteBackupSchedule
{
    public bool Enabled { get; set; }
    /// <summary>daily, weekly, monthly or with-database.</summary>
    public string Frequency { get; set; } = "daily";
    public int Weekday { get; set; }
    public int MonthDay { get; set; } = 1;
    public int Hour { get; set; } = 2;
    public int Minute { get; set; }
    /// <summary>What the website backup takes in.</summary>
    public string Include { get; set; } = string.Empty;
    public int DailyKeep { get; set; } = 7;
    public int WeeklyKeep { get; set; } = 4;
    public int MonthlyKeep { get; set; } = 12;
    /// <summary>The places the backup is written to.</summary>
    public List<WebsiteBackupPlace> Places { get; set; } = new();
    /// <summary>The last scheduled try (UTC roundtrip), or empty.</summary>
    public string LastRunUtc { get; set; } = string.Empty;
    /// <summary>ok, failed or cancelled.</summary>
    public string LastResult { get; set; } = string.Empty;
    /// <summary>The file the last ok run wrote.</summary>
    public string LastFile { get; set; } = string.Empty;
}

/// <summary>One folder a website backup can be written to, and whether it is used.</summary>
public sealed class WebsiteBackupPlace
{
    public string Path { get; set; } = string.Empty;
    public bool Checked { get; set; }
}
