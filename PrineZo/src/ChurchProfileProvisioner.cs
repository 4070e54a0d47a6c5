/*
 * Plain data shapes for a church tenant and for the requests and results around creating it,
 * editing it and setting up its database; the file holds no logic. ChurchTenant gathers per-church
 * settings such as names, web links, mail accounts, a database target and a list of ChurchCampus
 * records. NewChurchProfileRequest and ChurchProfileEditRequest carry input that overlaps many
 * tenant fields, and the two result types pair a Succeeded flag with a Message. Every string
 * property starts as string.Empty and every list starts empty, so readers see no null unless a
 * caller assigns one.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// One site of a church, with its location kept as separate state, postal code and country strings
/// rather than one address line.
/// </summary>
public sealed class ChurchCampus
{
  public string Name { get; set; } = string.Empty;
  public bool IsPrimary { get; set; }
  /// <summary>
  /// Each campus has its own time zone id, separate from the tenant-wide ChurchTenant.TimeZoneId.
  /// </summary>
  public string TimeZoneId { get; set; } = string.Empty;
  public string StateProvince { get; set; } = string.Empty;
  public string PostalCode { get; set; } = string.Empty;
  public string Country { get; set; } = string.Empty;
}

public sealed class ChurchTenant
{
  /// <summary>
  /// Matches the int type of ChurchProfileEditRequest.TenantId and stays 0 until something assigns
  /// it.
  /// </summary>
  public int Id { get; set; }
  public string ChurchName { get; set; } = string.Empty;
  public string ShortName { get; set; } = string.Empty;
  public string FolderName { get; set; } = string.Empty;
  public string TimeZoneId { get; set; } = string.Empty;
  public string WebsiteUrl { get; set; } = string.Empty;
  public string WordPressSiteUrl { get; set; } = string.Empty;
  public string EmailDomain { get; set; } = string.Empty;
  public string InfoEmailAddress { get; set; } = string.Empty;
  public string InfoMailboxDisplayName { get; set; } = string.Empty;
  public string SermonNotesEmailAddress { get; set; } = string.Empty;
  public string NotificationsEmailAddress { get; set; } = string.Empty;
  public string SmtpHost { get; set; } = string.Empty;
  /// <summary>
  /// Starts at 587, the standard SMTP submission port, rather than at 0 like FormsImapPort.
  /// </summary>
  public int SmtpPort { get; set; } = 587;
  public string SermonNotesPageUrl { get; set; } = string.Empty;
  public string LiveStreamPageUrl { get; set; } = string.Empty;
  public string AnnouncementsApiUrl { get; set; } = string.Empty;
  public string FormsMailboxAddress { get; set; } = string.Empty;
  public string ChurchMailboxAddress { get; set; } = string.Empty;
  public string FormsImapHost { get; set; } = string.Empty;
  /// <summary>
  /// IMAP port for FormToSmtp (993 implicit TLS, 143 STARTTLS). 0 = unknown.
  /// </summary>
  public int FormsImapPort { get; set; }
  public string WebmailAddress { get; set; } = string.Empty;
  public string NotificationMp3Url { get; set; } = string.Empty;
  public string PublicCalendarId { get; set; } = string.Empty;
  public string StaffOnlyLabel { get; set; } = string.Empty;
  public string SeniorPastorName { get; set; } = string.Empty;
  public string WelcomeSpeech { get; set; } = string.Empty;
  public string VisitorLabelWelcome { get; set; } = string.Empty;
  public string MinistryLogoFilePath { get; set; } = string.Empty;
  public string DatabaseServer { get; set; } = string.Empty;
  public string DatabaseName { get; set; } = string.Empty;
  public string DatabaseUser { get; set; } = string.Empty;
  public string DatabasePassword { get; set; } = string.Empty;
  /// <summary>
  /// Full campus records, whereas NewChurchProfileRequest supplies only campus names.
  /// </summary>
  public List<ChurchCampus> Campuses { get; set; } = new();
  public string PendingAdminUserName { get; set; } = string.Empty;
  /// <summary>
  /// The tenant has only a hash field for the pending admin, while NewChurchProfileRequest carries
  /// AdminPassword as typed.
  /// </summary>
  public string PendingAdminPasswordHash { get; set; } = string.Empty;
  /// <summary>One-time IMAP → tenant migration has run for this church.</summary>
  public bool ChurchMailboxPasswordMigrated { get; set; }
  /// <summary>Additive empty-database one-action flow has completed for this church.</summary>
  public bool EmptyDatabaseCreated { get; set; }
}

public sealed class NewChurchProfileRequest
{
  public string ChurchName { get; set; } = string.Empty;
  public string ShortName { get; set; } = string.Empty;
  public string TimeZoneId { get; set; } = string.Empty;
  /// <summary>
  /// Defaults to an empty array rather than null, so enumerating it needs no null check unless a
  /// caller assigns null.
  /// </summary>
  public IReadOnlyList<string> CampusNames { get; set; } = Array.Empty<string>();
  public string AdminUserName { get; set; } = string.Empty;
  public string AdminPassword { get; set; } = string.Empty;
  public bool MakeActive { get; set; }
  /// <summary>Optional per-church database target snapshotted from this tenant's DB settings.</summary>
  public string DatabaseServer { get; set; } = string.Empty;
  public string DatabaseName { get; set; } = string.Empty;
  public string DatabaseUser { get; set; } = string.Empty;
  public string DatabasePassword { get; set; } = string.Empty;
}

public sealed class EmptyDatabaseResult
{
  public bool Succeeded { get; set; }
  public string Message { get; set; } = string.Empty;
}

public sealed class ChurchProfileSaveResult
{
  public bool Succeeded { get; set; }
  /// <summary>
  /// Nullable, so check it before use rather than relying on Succeeded alone, since nothing here
  /// ties the two together.
  /// </summary>
  public ChurchTenant? Tenant { get; set; }
  public string Message { get; set; } = string.Empty;
}

public sealed class ChurchProfileEditRequest
{
  /// <summary>
  /// The only key in the edit request; its int type matches ChurchTenant.Id.
  /// </summary>
  public int TenantId { get; set; }
  public string ChurchName { get; set; } = string.Empty;
  public string ShortName { get; set; } = string.Empty;
  public string TimeZoneId { get; set; } = string.Empty;
  public string WelcomeSpeech { get; set; } = string.Empty;
  public string VisitorLabelWelcome { get; set; } = string.Empty;
  public string StaffOnlyLabel { get; set; } = string.Empty;
  public string WebsiteUrl { get; set; } = string.Empty;
  public string WordPressSiteUrl { get; set; } = string.Empty;
  public string SermonNotesPageUrl { get; set; } = string.Empty;
  public string LiveStreamPageUrl { get; set; } = string.Empty;
  public string AnnouncementsApiUrl { get; set; } = string.Empty;
  public string NotificationMp3Url { get; set; } = string.Empty;
  public string PublicCalendarId { get; set; } = string.Empty;
  public string EmailDomain { get; set; } = string.Empty;
  public string InfoEmailAddress { get; set; } = string.Empty;
  public string InfoMailboxDisplayName { get; set; } = string.Empty;
  public string SermonNotesEmailAddress { get; set; } = string.Empty;
  public string NotificationsEmailAddress { get; set; } = string.Empty;
  public string SmtpHost { get; set; } = string.Empty;
  /// <summary>
  /// Held as text, unlike the int ChurchTenant.SmtpPort, so applying an edit needs a conversion,
  /// and empty or non-numeric text has to be handled at that point.
  /// </summary>
  public string SmtpPortText { get; set; } = string.Empty;
  public string MinistryLogoFilePath { get; set; } = string.Empty;
  /// <summary>
  /// Full campus records, so an edit can change the primary flag, time zone and location of each
  /// campus, not just its name.
  /// </summary>
  public List<ChurchCampus> Campuses { get; set; } = new();
  public string DatabaseServer { get; set; } = string.Empty;
  public string DatabaseName { get; set; } = string.Empty;
  public string DatabaseUser { get; set; } = string.Empty;
  public string DatabasePassword { get; set; } = string.Empty;
}
