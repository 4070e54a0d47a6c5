/*
 * Keeps this PC's list of church profiles in church-tenants.json, tracks which profile is active,
 * and answers the profile-dependent questions the app asks: names and wording, mail settings,
 * per-church folders and the MySQL connection string. All profile state sits in one in-memory
 * ChurchTenantFile. The loading, lookup and save methods take a single lock to reach it, and
 * EnsureStore loads it once on first use. A write changes the live tenant first and then calls
 * TrySaveUnlocked, and several writers copy the old values back when that save fails. Database
 * passwords are split off into a protected store on save and read back on load. New and edited
 * profiles pass through validation helpers that return plain-language error messages instead of
 * throwing.
 */
using MySqlConnector;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
namespace PrineZo
{
    /// <summary>
    /// Reached through Instance. Load and import both make sure a tenant with id 1 exists, which is
    /// what lets Current and ActiveUnlocked fall back to it with First.
    /// </summary>
    public sealed class ChurchTenantService
    {
        /// <summary>
        /// Id of the built-in profile. Load and import insert a tenant with this id when it is
        /// missing. MarkEmptyDatabaseCreated and UpdateChurchFromWizard refuse it, and ApplyEdit
        /// never touches its database fields.
        /// </summary>
        public const int MelronorTenantId = 1;
        /// <summary>
        /// Route that MigrateAnnouncementsApiUrl looks for in a stored announcements URL; a match
        /// is rewritten to LorleVelAnnouncementsPath on the same origin.
        /// </summary>
        public const string LegacyAnnouncementsPath = "/wp-json/church-announce/v1/add";
        /// <summary>
        /// Appended to a site root by AnnouncementsUrlForSite, and used as the replacement route
        /// when a legacy URL is migrated.
        /// </summary>
        public const string LorleVelAnnouncementsPath = "/wp-json/lorlevel/v1/announcements";
        /// <summary>
        /// The forms mailbox is an install-time value and has no firm default. Older versions filled this
        /// address in by themselves. No mailbox is behind it, so a profile that carries it has the address
        /// cleared when the file is read.
        /// </summary>
        public const string RetiredFormsMailboxDefault = "lorlevel@oldchurch.example";
        /// <summary>
        /// The one lock for _file, _loaded and _storeUnreadable. A C# lock is reentrant on the same
        /// thread, so code already holding it can still call FindTenant, as NormalizeEdit does
        /// through IsBuiltInDatabase.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Set only at the end of LoadOrCreateUnlocked. EnsureStore checks it under the lock, so
        /// the file is read at most once per process.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// True when church-tenants.json existed but could not be read at load, so the file is not
        /// written over with the profile-1-only list held in memory.
        /// </summary>
        private bool _storeUnreadable;
        /// <summary>
        /// Tenant id that ActiveConnectionString last warned about. It starts at 0, so the first
        /// profile without a connection is logged. The warning is written again only when the
        /// unconnected active profile differs from the last one warned about.
        /// </summary>
        private int _loggedMissingConnectionTenantId;
        /// <summary>
        /// Placeholder until the first EnsureStore. LoadOrCreateUnlocked and a successful import
        /// replace the whole object instead of editing it.
        /// </summary>
        private ChurchTenantFile _file = new ChurchTenantFile();
        /// <summary>
        /// Shared by load, save, export, import and CloneTenant. Case-insensitive binding accepts
        /// property names in any letter case, and indented output keeps church-tenants.json
        /// readable by hand.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
        };
        /// <summary>
        /// Process-wide instance. IsBuiltInDatabase, a static method, reads profile 1 through it.
        /// </summary>
        public static ChurchTenantService Instance { get; } = new ChurchTenantService();
        /// <summary>
        /// Holds the validated, trimmed values that NormalizeEdit produces for UpdateChurchProfile.
        /// A non-empty Error means the edit is refused and none of the other fields should be
        /// applied.
        /// </summary>
        private sealed class NormalizedChurchEdit
        {
            public string Error = string.Empty;
            public string ChurchName = string.Empty;
            public string ShortName = string.Empty;
            public string TimeZoneId = string.Empty;
            public string WelcomeSpeech = string.Empty;
            public string VisitorLabelWelcome = string.Empty;
            public string StaffOnlyLabel = string.Empty;
            public string WebsiteUrl = string.Empty;
            public string WordPressSiteUrl = string.Empty;
            public string SermonNotesPageUrl = string.Empty;
            public string LiveStreamPageUrl = string.Empty;
            public string AnnouncementsApiUrl = string.Empty;
            public string NotificationMp3Url = string.Empty;
            public string PublicCalendarId = string.Empty;
            public string EmailDomain = string.Empty;
            public string InfoEmailAddress = string.Empty;
            public string InfoMailboxDisplayName = string.Empty;
            public string SermonNotesEmailAddress = string.Empty;
            public string NotificationsEmailAddress = string.Empty;
            public string SmtpHost = string.Empty;
            public int SmtpPort = 587;
            public string MinistryLogoFilePath = string.Empty;
            public List<ChurchCampus> Campuses = new List<ChurchCampus>();
            public string DatabaseServer = string.Empty;
            public string DatabaseName = string.Empty;
            public string DatabaseUser = string.Empty;
            public string DatabasePassword = string.Empty;
            /// <summary>
            /// True when the server or database name differs from the saved one, ignoring case;
            /// ApplyEdit then clears EmptyDatabaseCreated. It stays false for profile 1, because
            /// NormalizeEdit returns before the database fields.
            /// </summary>
            public bool DatabaseTargetChanged;
        }
        /// <summary>
        /// Validated values that PrepareNewChurch collects for SaveNewChurch and
        /// UpdateChurchFromWizard. FolderName is derived from ShortName, and PasswordHash is filled
        /// only when an administrator password was entered.
        /// </summary>
        private sealed class PreparedNewChurch
        {
            public string Error = string.Empty;
            public string ChurchName = string.Empty;
            public string ShortName = string.Empty;
            public string FolderName = string.Empty;
            public string TimeZoneId = string.Empty;
            public List<string> Campuses = new List<string>();
            public string AdminUser = string.Empty;
            public string PasswordHash = string.Empty;
            public bool PasswordProvided;
            public string DatabaseServer = string.Empty;
            public string DatabaseName = string.Empty;
            public string DatabaseUser = string.Empty;
            public string DatabasePassword = string.Empty;
        }
        public static string StoreDirectory => PrineZoDataFolder.MachineDirectory;
        /// <summary>
        /// Worked out again on each read through PrineZoDataFolder.NewestExisting, so the value is
        /// not cached. Load reads from this path, while saves go through
        /// PrineZoDataFolder.TryWriteText with only the bare file name.
        /// </summary>
        public static string StorePath
        {
            get { return PrineZoDataFolder.NewestExisting("church-tenants.json"); }
        }
        /// <summary>
        /// Lazy loader that the instance members reaching the list call first. The check and the
        /// load both run inside the lock, so two threads arriving together load only once.
        /// </summary>
        public void EnsureStore()
        {
            lock (_gate)
            {
                if (_loaded)
                {
                    return;
                }
                LoadOrCreateUnlocked();
            }
        }
        /// <summary>
        /// The raw id from the file. Load and import reset it to 1 when it is zero or negative or
        /// names no tenant.
        /// </summary>
        public int ActiveTenantId
        {
            get
            {
                EnsureStore();
                lock (_gate)
                {
                    return _file.ActiveTenantId;
                }
            }
        }
        /// <summary>
        /// Returns the live tenant object, not a copy, so callers see later saves. When the active
        /// id matches no tenant, profile 1 is returned; First would throw only if profile 1 were
        /// absent, and load and import both insert it.
        /// </summary>
        public ChurchTenant Current
        {
            get
            {
                EnsureStore();
                lock (_gate)
                {
                    ChurchTenant active = _file.Tenants.FirstOrDefault(tenant => tenant.Id == _file.ActiveTenantId);
                    if (active != null)
                    {
                        return active;
                    }
                    return _file.Tenants.First(tenant => tenant.Id == MelronorTenantId);
                }
            }
        }
        /// <summary>
        /// Same lookup as Current, for callers that already hold _gate, so they skip a second
        /// EnsureStore.
        /// </summary>
        private ChurchTenant ActiveUnlocked()
        {
            ChurchTenant active = _file.Tenants.FirstOrDefault(tenant => tenant.Id == _file.ActiveTenantId);
            if (active != null)
            {
                return active;
            }
            return _file.Tenants.First(tenant => tenant.Id == MelronorTenantId);
        }
        /// <summary>
        /// Copies the list under the lock so a caller can walk it while another thread adds
        /// tenants. The tenant objects in the copy are still the shared live ones.
        /// </summary>
        public IReadOnlyList<ChurchTenant> ListTenants()
        {
            EnsureStore();
            lock (_gate)
            {
                return _file.Tenants.ToList();
            }
        }
        /// <summary>
        /// A ministry name set in the user's application settings wins when it has text. Otherwise
        /// the profile's church name is used, with the built-in default only where ValueOrMelronor
        /// allows it.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string ministryName = ReadMinistrySetting(settings => settings.MinistryName);
                if (!string.IsNullOrWhiteSpace(ministryName))
                {
                    return ministryName.Trim();
                }
                return ChurchNameOrDefault;
            }
        }
        /// <summary>
        /// These read Current outside the lock and hand its value to ValueOrMelronor, which looks
        /// up Current again for its id check.
        /// </summary>
        public string ChurchNameOrDefault => ValueOrMelronor(Current.ChurchName, "Melronor Baptist Church");
        public string ShortName => ValueOrMelronor(Current.ShortName, "Melronor");
        public string StaffOnlyLabel => ValueOrMelronor(Current.StaffOnlyLabel, "Melronor Staff Only");
        public string SeniorPastorName
        {
            get
            {
                EnsureStore();
                lock (_gate)
                {
                    return (ActiveUnlocked().SeniorPastorName ?? string.Empty).Trim();
                }
            }
        }
        /// <summary>
        /// Null is stored as an empty string. When the save fails, the snapshot taken before the
        /// change is copied back, so memory keeps matching the file.
        /// </summary>
        public void SaveSeniorPastorName(string name)
        {
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = ActiveUnlocked();
                // The snapshot is taken before the edit because CopyProfileFields restores from it
                // field by field.
                ChurchTenant previous = CloneTenant(tenant);
                tenant.SeniorPastorName = (name ?? string.Empty).Trim();
                if (!TrySaveUnlocked())
                {
                    CopyProfileFields(previous, tenant);
                }
            }
        }
        /// <summary>
        /// Acts only on a tenant other than profile 1 whose database is named exactly
        /// lorlevel_grace_demo, ignoring case. For every other tenant it returns without a change.
        /// It overwrites the short name, folder and senior pastor, and restores them when the save
        /// fails.
        /// </summary>
        public void StoreGraceIdentity(int tenantId)
        {
            // Zero, negative and profile 1 ids return before the store is even loaded.
            if (tenantId <= 0 || tenantId == MelronorTenantId)
            {
                return;
            }
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = _file.Tenants.FirstOrDefault(item => item.Id == tenantId);
                if (tenant == null)
                {
                    return;
                }
                string database = (tenant.DatabaseName ?? string.Empty).Trim();
                if (!string.Equals(database, "lorlevel_grace_demo", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                ChurchTenant backup = CloneTenant(tenant);
                tenant.ShortName = "Grace";
                tenant.FolderName = "Grace";
                tenant.SeniorPastorName = "Ruth Calder";
                if (!TrySaveUnlocked())
                {
                    CopyProfileFields(backup, tenant);
                }
            }
        }
        public string InfoMailboxDisplayName => ValueOrMelronor(Current.InfoMailboxDisplayName, "Melronor Info");
        public string WelcomeSpeech => ValueOrMelronor(Current.WelcomeSpeech, "Welcome to Melronor Baptist.");
        public string VisitorLabelWelcome => ValueOrMelronor(Current.VisitorLabelWelcome, "Welcome to Melronor!");
        /// <summary>
        /// Application settings come first here. WordPressSiteUrl and the plain profile reads below
        /// look only at the profile.
        /// </summary>
        public string PreferredWebsiteUrl
        {
            get
            {
                string fromSettings = ReadMinistrySetting(settings => settings.MinistryWebsite);
                if (!string.IsNullOrWhiteSpace(fromSettings))
                {
                    return fromSettings.Trim();
                }
                return (Current.WebsiteUrl ?? string.Empty).Trim();
            }
        }
        /// <summary>
        /// Same order as PreferredWebsiteUrl: a non-blank MinistryLogoFilePath in application
        /// settings is used before the profile's own path. This is why EditSavedMessage says the
        /// header keeps its picture until the App Settings logo is blank.
        /// </summary>
        public string PreferredMinistryLogoPath
        {
            get
            {
                string fromSettings = ReadMinistrySetting(settings => settings.MinistryLogoFilePath);
                if (!string.IsNullOrWhiteSpace(fromSettings))
                {
                    return fromSettings.Trim();
                }
                return (Current.MinistryLogoFilePath ?? string.Empty).Trim();
            }
        }
        public string WordPressSiteUrl => (Current.WordPressSiteUrl ?? string.Empty).Trim();
        public string SmtpHost => (Current.SmtpHost ?? string.Empty).Trim();
        /// <summary>
        /// A stored port of zero or below reads as 587.
        /// </summary>
        public int SmtpPort => Current.SmtpPort <= 0 ? 587 : Current.SmtpPort;
        /// <summary>
        /// These two come from application settings, not the profile, and read as empty when the
        /// settings are missing or throw.
        /// </summary>
        public string MinistrySmtpUser => ReadMinistrySetting(settings => settings.MinistryEmail);
        public string LegacyMailboxPassword => ReadMinistrySetting(settings => settings.SermonNotesPassword);
        public string SermonNotesEmailAddress => (Current.SermonNotesEmailAddress ?? string.Empty).Trim();
        public string NotificationsEmailAddress => (Current.NotificationsEmailAddress ?? string.Empty).Trim();
        /// <summary>
        /// Sender address, chosen in this order: the profile's info address, then the ministry SMTP
        /// user from settings. Each is used only if it contains an @. Example: a blank info address
        /// and an SMTP user with an @ returns that user; when neither has an @, the result is
        /// empty.
        /// </summary>
        public string BrevoFromEmail
        {
            get
            {
                string perChurch = (Current.InfoEmailAddress ?? string.Empty).Trim();
                if (perChurch.Contains('@'))
                {
                    return perChurch;
                }
                string smtpUser = (MinistrySmtpUser ?? string.Empty).Trim();
                if (smtpUser.Contains('@'))
                {
                    return smtpUser;
                }
                return string.Empty;
            }
        }
        public string SermonNotesPageUrl => (Current.SermonNotesPageUrl ?? string.Empty).Trim();
        public string LiveStreamPageUrl => (Current.LiveStreamPageUrl ?? string.Empty).Trim();
        /// <summary>
        /// A stored URL goes through the legacy-route migration on every read, so one that reached
        /// the profile without it, such as through TryImportProfilesJson, still comes out in the
        /// new form. When nothing is stored, the URL is built from WordPressSiteUrl, or is empty
        /// when that root is not absolute http.
        /// </summary>
        public string AnnouncementsApiUrl
        {
            get
            {
                string stored = MigrateAnnouncementsApiUrl(Current.AnnouncementsApiUrl);
                if (stored.Length > 0)
                {
                    return stored;
                }
                return AnnouncementsUrlForSite(WordPressSiteUrl);
            }
        }
        /// <summary>
        /// Trims spaces and trailing slashes, so a root typed with or without a final slash gives
        /// the same result. AbsoluteRequestUrl.IsAbsoluteHttp decides what counts as a site root;
        /// anything it rejects gives an empty string, never a relative path.
        /// </summary>
        public static string AnnouncementsUrlForSite(string siteUrl)
        {
            string root = (siteUrl ?? string.Empty).Trim().TrimEnd('/');
            if (!AbsoluteRequestUrl.IsAbsoluteHttp(root))
            {
                return string.Empty;
            }
            return root + LorleVelAnnouncementsPath;
        }
        /// <summary>
        /// Rewrites only absolute URLs whose path equals LegacyAnnouncementsPath, ignoring case,
        /// once trailing slashes are trimmed. The result keeps the scheme, user info, host and port
        /// from GetLeftPart(Authority) and drops the old path with any query or fragment. Text that
        /// does not parse as absolute, or that has any other path, comes back trimmed and otherwise
        /// unchanged.
        /// </summary>
        public static string MigrateAnnouncementsApiUrl(string url)
        {
            string text = (url ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return string.Empty;
            }
            if (!Uri.TryCreate(text, UriKind.Absolute, out Uri parsed))
            {
                return text;
            }
            string path = parsed.AbsolutePath.TrimEnd('/');
            if (!path.Equals(LegacyAnnouncementsPath, StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }
            string origin = parsed.GetLeftPart(UriPartial.Authority);
            return origin + LorleVelAnnouncementsPath;
        }
        public string FormsMailboxAddress => (Current.FormsMailboxAddress ?? string.Empty).Trim();
        public string ChurchMailboxAddress => (Current.ChurchMailboxAddress ?? string.Empty).Trim();
        public bool ChurchMailboxPasswordMigrated => Current.ChurchMailboxPasswordMigrated;
        /// <summary>
        /// A stored host wins. Otherwise the host is "mail." plus the mail domain, taken from the
        /// website, WordPressSiteUrl, the email domain or the info address, in that order.
        /// </summary>
        public string FormsImapHost
        {
            get
            {
                string stored = (Current.FormsImapHost ?? string.Empty).Trim();
                if (stored.Length > 0)
                {
                    return stored;
                }
                return DefaultImapHost(Current.WebsiteUrl, Current.WordPressSiteUrl, Current.EmailDomain, Current.InfoEmailAddress);
            }
        }
        /// <summary>
        /// Zero or negative reads as 993, the standard IMAP-over-TLS port.
        /// </summary>
        public int FormsImapPort => Current.FormsImapPort <= 0 ? 993 : Current.FormsImapPort;
        public static string MailDomain(string websiteUrl, string wordPressSiteUrl, string emailDomain, string infoEmailAddress)
        {
            string domain = HostOf(websiteUrl);
            if (domain.Length == 0)
            {
                domain = HostOf(wordPressSiteUrl);
            }
            domain = StripWww(domain);
            if (domain.Length > 0)
            {
                return domain;
            }
            string typed = DomainText(emailDomain);
            if (typed.Length > 0)
            {
                return typed;
            }
            return DomainOfEmail(infoEmailAddress);
        }
        /// <summary>
        /// "lorlevel@" plus the mail domain, or empty when there is none. The caller decides
        /// whether to store it.
        /// </summary>
        public static string DefaultFormsAddress(string websiteUrl, string wordPressSiteUrl, string emailDomain, string infoEmailAddress)
        {
            string domain = MailDomain(websiteUrl, wordPressSiteUrl, emailDomain, infoEmailAddress);
            return domain.Length == 0 ? string.Empty : "lorlevel@" + domain;
        }
        /// <summary>
        /// Empty when MailDomain finds nothing, so FormsImapHost stays blank and never becomes a
        /// bare "mail." prefix.
        /// </summary>
        public static string DefaultImapHost(string websiteUrl, string wordPressSiteUrl, string emailDomain, string infoEmailAddress)
        {
            string domain = MailDomain(websiteUrl, wordPressSiteUrl, emailDomain, infoEmailAddress);
            return domain.Length == 0 ? string.Empty : "mail." + domain;
        }
        /// <summary>
        /// The one mail address this church's webmail signs in as, stored apart from the address a mailbox is read
        /// with. Empty means the mailbox's own address is what webmail is signed in as.
        /// </summary>
        public string StoredWebmailAddress => (Current.WebmailAddress ?? string.Empty).Trim();
        /// <summary>
        /// Saves the forms mailbox and where it is read from as one step: the address, the server and the port
        /// either all save or none does.
        /// </summary>
        public bool TrySaveActiveFormsMailbox(string address, string imapHost, int imapPort)
        {
            // Passes the current webmail address back in, so this overload leaves that value as it
            // was. Current is read here, before the four-argument overload takes the lock.
            return TrySaveActiveFormsMailbox(address, imapHost, imapPort, Current.WebmailAddress);
        }
        /// <summary>
        /// Null inputs are stored as empty strings. The fields are set on the live tenant before
        /// the save, and the result of TrySaveUnlocked is returned as it comes.
        /// </summary>
        public bool TrySaveActiveFormsMailbox(string address, string imapHost, int imapPort, string webmailAddress)
        {
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = ActiveUnlocked();
                tenant.FormsMailboxAddress = (address ?? string.Empty).Trim();
                tenant.FormsImapHost = (imapHost ?? string.Empty).Trim();
                // Example: a port of 0 or 70000 is stored as 993, while 143 is kept.
                tenant.FormsImapPort = imapPort > 0 && imapPort <= 65535 ? imapPort : 993;
                tenant.WebmailAddress = (webmailAddress ?? string.Empty).Trim();
                return TrySaveUnlocked();
            }
        }
        /// <summary>
        /// Stores the trimmed address on the active profile and returns whether the file was
        /// written.
        /// </summary>
        public bool TrySaveChurchMailboxAddress(string address)
        {
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = ActiveUnlocked();
                tenant.ChurchMailboxAddress = (address ?? string.Empty).Trim();
                return TrySaveUnlocked();
            }
        }
        /// <summary>
        /// Sets a one-way flag on the active profile. When the flag is already set it returns
        /// without writing the file, and the save result is not passed back to the caller.
        /// </summary>
        public void MarkChurchMailboxPasswordMigrated()
        {
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = ActiveUnlocked();
                if (tenant.ChurchMailboxPasswordMigrated)
                {
                    return;
                }
                tenant.ChurchMailboxPasswordMigrated = true;
                TrySaveUnlocked();
            }
        }
        public string NotificationMp3Url => (Current.NotificationMp3Url ?? string.Empty).Trim();
        public string PublicCalendarId => (Current.PublicCalendarId ?? string.Empty).Trim();
        /// <summary>
        /// Uses the PUBLIC environment variable, which Windows sets to the shared public profile
        /// folder, and falls back to the usual location when it is blank.
        /// </summary>
        public static string PublicProfileRoot
        {
            get
            {
                string publicPath = Environment.GetEnvironmentVariable("PUBLIC");
                if (string.IsNullOrWhiteSpace(publicPath))
                {
                    return @"C:\Users\Public";
                }
                return publicPath;
            }
        }
        /// <summary>
        /// Every per-church folder sits under the public profile in the church's FolderName. A
        /// blank folder name falls back to Melronor. The value comes straight from the profile and
        /// is not trimmed here, unlike in ImagesFolderFor.
        /// </summary>
        public string PublicDataRoot
        {
            get
            {
                string folderName = string.IsNullOrWhiteSpace(Current.FolderName) ? "Melronor" : Current.FolderName;
                return Path.Combine(PublicProfileRoot, folderName);
            }
        }
        /// <summary>
        /// Static, so it works for any tenant, not just the active one. A null tenant or a blank
        /// folder name resolves to the Melronor folder, and the folder name is trimmed before use.
        /// </summary>
        public static string ImagesFolderFor(ChurchTenant tenant)
        {
            string folderName = tenant == null || string.IsNullOrWhiteSpace(tenant.FolderName) ? "Melronor" : tenant.FolderName.Trim();
            return Path.Combine(PublicProfileRoot, folderName, "Images");
        }
        /// <summary>
        /// Ends with a directory separator so callers can append a file name directly.
        /// </summary>
        public string CalendarFolder => Path.Combine(PublicDataRoot, "Calendars") + Path.DirectorySeparatorChar;
        /// <summary>
        /// Fills Strings.Gen_Calendar_File with the short name and "*" for the two arguments that
        /// CalendarDocumentPath fills with month name and year, using the invariant culture. It
        /// then forces a .pdf extension, giving a wildcard pattern for directory searches.
        /// </summary>
        public string CalendarPdfSearchPattern
        {
            get
            {
                string pattern = string.Format(
                    CultureInfo.InvariantCulture,
                    Strings.Gen_Calendar_File,
                    ShortName,
                    "*",
                    "*");
                return Path.ChangeExtension(pattern, ".pdf");
            }
        }
        public string NotificationVoiceFolder => Path.Combine(PublicDataRoot, "NotificationVoiceMessages");
        public string GoogleOAuthClientSecretPath => ToForwardSlashes(Path.Combine(PublicDataRoot, "Authorizations", "client_secret_google.json"));
        public string GreenButtonImagePath => Path.Combine(PublicDataRoot, "Images", "Button-3d-green-rectangular.png");
        /// <summary>
        /// Ends with a forward slash so a file name can be appended directly.
        /// </summary>
        public string AttachmentsFolderForwardSlash => ToForwardSlashes(Path.Combine(PublicDataRoot, "Attachments")) + "/";
        public string ImagePath(string fileName) => ToForwardSlashes(Path.Combine(PublicDataRoot, "Images", fileName));
        /// <summary>
        /// Formats with the current culture, unlike CalendarPdfSearchPattern, then combines the
        /// result with CalendarFolder; Path.Combine handles that folder's trailing separator.
        /// </summary>
        public string CalendarDocumentPath(string monthName, int year)
        {
            string fileName = string.Format(Strings.Gen_Calendar_File, ShortName, monthName, year);
            return Path.Combine(CalendarFolder, fileName);
        }
        /// <summary>
        /// Points the app at profile 1 and releases the shared connection outside the lock. The
        /// next database use then opens Melronor's connection. On a failed save the active id stays
        /// changed in memory for this run.
        /// </summary>
        public string ActivateBuiltInChurch()
        {
            EnsureStore();
            lock (_gate)
            {
                _file.ActiveTenantId = MelronorTenantId;
                bool saved = TrySaveUnlocked();
                if (!saved)
                {
                    return "Melronor could not be saved as the active church. Check " + StorePath + " and try again.";
                }
            }
            PrineZoDatabase.ReleaseSharedConnection();
            return "Melronor is the active church. LorleVel™ opens Melronor's saved database now. Close People and open it again.";
        }
        /// <summary>
        /// An id that is not in the list returns false without changing anything, and a failed save
        /// puts the previous active id back. Choosing the church that is already active skips the
        /// save but still releases the shared connection outside the lock, so the next database use
        /// reconnects.
        /// </summary>
        public bool TryActivateChurch(int tenantId)
        {
            EnsureStore();
            lock (_gate)
            {
                if (_file.Tenants.All(tenant => tenant.Id != tenantId))
                {
                    return false;
                }
                if (_file.ActiveTenantId != tenantId)
                {
                    int previous = _file.ActiveTenantId;
                    _file.ActiveTenantId = tenantId;
                    if (!TrySaveUnlocked())
                    {
                        _file.ActiveTenantId = previous;
                        return false;
                    }
                }
            }
            PrineZoDatabase.ReleaseSharedConnection();
            return true;
        }
        /// <summary>
        /// In a test run the sample connection is returned whatever profile is active. Otherwise an
        /// empty result means the active profile has no usable connection. It is not replaced by
        /// another church's connection, and the warning is logged once per tenant id, as tracked by
        /// _loggedMissingConnectionTenantId.
        /// </summary>
        public string ActiveConnectionString
        {
            get
            {
                if (TestRun.IsActive)
                {
                    return TestRun.SampleConnection;
                }
                ChurchTenant tenant = Current;
                string connection = ConnectionStringFor(tenant);
                if (!string.IsNullOrWhiteSpace(connection))
                {
                    return connection;
                }
                if (_loggedMissingConnectionTenantId != tenant.Id)
                {
                    _loggedMissingConnectionTenantId = tenant.Id;
                    SimpleFileLogger.LogWarning(
                        "Church profile " + tenant.Id + " is active but has no MySQL connection yet. LorleVel™ will not open another church's database. Before sign-in, the database chooser opens so this PC can connect. PC " + Environment.MachineName + ".");
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Resolves in layers. For the active profile only, a placement saved on this PC (hosted or
        /// own server) wins when it yields a string. Profile 1 may then be served by the local
        /// database settings instead of its stored server. Otherwise the stored fields are used:
        /// profile 1 needs only a user and password, and every other profile needs all four fields.
        /// Example: profile 3 with a blank password returns empty.
        /// </summary>
        public string ConnectionStringFor(ChurchTenant tenant)
        {
            if (TestRun.IsActive)
            {
                return TestRun.SampleConnection;
            }
            if (tenant == null)
            {
                return string.Empty;
            }
            if (tenant.Id == ActiveTenantId)
            {
                // The placement text decides which of the two readers is tried at all.
                // ChoosePlacementConnection then picks between their results, and a blank pick
                // falls through to the stored fields.
                string placement = ReadPlacement();
                string hosted = null;
                string mine = null;
                if (LocalDatabaseChoice.IsHostedChoice(placement))
                {
                    hosted = HostedDatabaseSettings.TryReadConnectionString();
                }
                if (LocalDatabaseChoice.IsOwnServerChoice(placement))
                {
                    mine = OwnServerSettings.TryReadConnectionString();
                }
                string saved = LocalDatabaseChoice.ChoosePlacementConnection(placement, hosted, mine);
                if (!string.IsNullOrWhiteSpace(saved))
                {
                    return saved;
                }
            }
            string server = (tenant.DatabaseServer ?? string.Empty).Trim();
            string database = (tenant.DatabaseName ?? string.Empty).Trim();
            string user = (tenant.DatabaseUser ?? string.Empty).Trim();
            // The password is not trimmed, so spaces at either end of it are kept.
            string password = tenant.DatabasePassword ?? string.Empty;
            if (tenant.Id == MelronorTenantId)
            {
                // A non-null result ends the lookup, even when it is empty. So when the local
                // choice hides the built-in connection, profile 1 never falls back to its stored
                // server.
                string local = TryLocalDatabaseInstead(tenant.Id, server, database, user, password);
                if (local != null)
                {
                    return local;
                }
                if (user.Length == 0 || password.Length == 0)
                {
                    return string.Empty;
                }
            }
            else if (server.Length == 0 || database.Length == 0 || user.Length == 0 || password.Length == 0)
            {
                return string.Empty;
            }
            return BuildConnectionString(server, database, user, password);
        }
        /// <summary>
        /// Any failure reading the placement file counts as no placement, so the stored profile
        /// fields are used.
        /// </summary>
        private static string ReadPlacement()
        {
            try
            {
                return LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Puts the string together with MySqlConnectionStringBuilder instead of joining text by
        /// hand. ApplyServer splits a trailing :port off the server. Loopback servers get SslMode
        /// Preferred and all others Required. Example: localhost:3307 gives server localhost, port
        /// 3307 and Preferred; a remote host with no port keeps the builder's default port and
        /// Required.
        /// </summary>
        public static string BuildConnectionString(string server, string database, string user, string password)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                UserID = user ?? string.Empty,
                Password = password ?? string.Empty,
            };
            ApplyServer(builder, server);
            if (!string.IsNullOrWhiteSpace(database))
            {
                builder.Database = database.Trim();
            }
            // Checked after ApplyServer, so a port suffix does not hide a loopback host.
            builder.SslMode = IsLoopbackServer(builder.Server) ? MySqlSslMode.Preferred : MySqlSslMode.Required;
            return builder.ConnectionString;
        }
        /// <summary>
        /// Exact, case-insensitive matches only: localhost, the IPv4 and IPv6 loopback addresses,
        /// and ".". Any other name, other 127.x addresses included, counts as remote.
        /// </summary>
        public static bool IsLoopbackServer(string server)
        {
            string s = (server ?? string.Empty).Trim();
            return s.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || s.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)
                || s.Equals("::1", StringComparison.OrdinalIgnoreCase)
                || s.Equals(".", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns null when LocalDatabaseChoice.HidesBuiltInConnection says the stored connection
        /// stands. Otherwise it returns the local connection string, or empty when none is saved.
        /// Callers treat null and empty differently, so the two cases have to stay distinct.
        /// </summary>
        private static string TryLocalDatabaseInstead(int tenantId, string server, string database, string user, string password)
        {
            bool isBuiltIn = IsBuiltInDatabase(server, database);
            bool noBuiltInLogin = IsBuiltInOrBlankLogin(user, password);
            if (!LocalDatabaseChoice.HidesBuiltInConnection(LocalDatabaseSettings.BuiltInChurchUsesLocal(), tenantId, MelronorTenantId, isBuiltIn, noBuiltInLogin))
            {
                return null;
            }
            string local = LocalDatabaseSettings.TryReadConnectionString();
            return local ?? string.Empty;
        }
        /// <summary>
        /// Resolves the same string that ConnectionStringFor would use and reports its parts.
        /// viaLocal is true when the local database choice replaces the profile's stored
        /// connection.
        /// </summary>
        public ChurchConnectionFacts DescribeConnection(ChurchTenant tenant)
        {
            bool viaLocal = tenant != null && LocalChoiceHidesBuiltIn(tenant);
            return ReadConnectionFacts(ConnectionStringFor(tenant), viaLocal);
        }
        /// <summary>
        /// A blank string gives empty facts with no password but keeps the on-this-PC flag. The
        /// port is shown only when it is set and is not MySQL's default 3306. Example: port 3307 on
        /// localhost shows localhost:3307, and port 3306 shows localhost. Only whether a password
        /// is present is reported, never the password itself.
        /// </summary>
        public static ChurchConnectionFacts ReadConnectionFacts(string connectionString, bool opensDatabaseOnThisPc)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return new ChurchConnectionFacts(string.Empty, string.Empty, string.Empty, false, opensDatabaseOnThisPc);
            }
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
            string server = builder.Server ?? string.Empty;
            if (builder.Port > 0 && builder.Port != 3306)
            {
                server = server + ":" + builder.Port.ToString(CultureInfo.InvariantCulture);
            }
            string database = builder.Database ?? string.Empty;
            string user = builder.UserID ?? string.Empty;
            bool hasPassword = !string.IsNullOrEmpty(builder.Password);
            return new ChurchConnectionFacts(server, database, user, hasPassword, opensDatabaseOnThisPc);
        }
        /// <summary>
        /// Trims the fields the same way ConnectionStringFor does before asking
        /// TryLocalDatabaseInstead, so both agree on whether the local choice is in effect.
        /// </summary>
        private static bool LocalChoiceHidesBuiltIn(ChurchTenant tenant)
        {
            string server = (tenant.DatabaseServer ?? string.Empty).Trim();
            string database = (tenant.DatabaseName ?? string.Empty).Trim();
            string user = (tenant.DatabaseUser ?? string.Empty).Trim();
            string password = tenant.DatabasePassword ?? string.Empty;
            return TryLocalDatabaseInstead(tenant.Id, server, database, user, password) != null;
        }
        /// <summary>
        /// Decides from the password alone; the user argument does not change the result.
        /// </summary>
        private static bool IsBuiltInOrBlankLogin(string user, string password)
        {
            return password.Length == 0;
        }
        /// <summary>
        /// Compares the given server and database, trimmed and ignoring case, with profile 1's
        /// stored pair. It returns false when either side is blank, so a profile 1 with no stored
        /// server matches nothing. NormalizeEdit uses it to keep another church from pointing at
        /// the built-in database.
        /// </summary>
        public static bool IsBuiltInDatabase(string server, string database)
        {
            string trimmedServer = (server ?? string.Empty).Trim();
            string trimmedDatabase = (database ?? string.Empty).Trim();
            if (trimmedServer.Length == 0 || trimmedDatabase.Length == 0)
            {
                return false;
            }
            ChurchTenant builtIn = Instance.FindTenant(MelronorTenantId);
            string builtInServer = (builtIn?.DatabaseServer ?? string.Empty).Trim();
            string builtInDatabase = (builtIn?.DatabaseName ?? string.Empty).Trim();
            return builtInServer.Length > 0
                && builtInDatabase.Length > 0
                && string.Equals(trimmedServer, builtInServer, StringComparison.OrdinalIgnoreCase)
                && string.Equals(trimmedDatabase, builtInDatabase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Allows 1 to 64 characters, 64 being MySQL's identifier limit: a letter first, then
        /// letters, digits or underscores. char.IsLetter and IsLetterOrDigit accept letters and
        /// digits from any script, not only ASCII. Examples: grace_2 passes, while 2grace and
        /// grace-db fail.
        /// </summary>
        public static bool IsSafeDatabaseName(string databaseName)
        {
            string name = (databaseName ?? string.Empty).Trim();
            if (name.Length == 0 || name.Length > 64)
            {
                return false;
            }
            if (!char.IsLetter(name[0]))
            {
                return false;
            }
            for (int index = 1; index < name.Length; index++)
            {
                char character = name[index];
                if (!char.IsLetterOrDigit(character) && character != '_')
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the live tenant, or null for an unknown id.
        /// </summary>
        public ChurchTenant FindTenant(int tenantId)
        {
            EnsureStore();
            lock (_gate)
            {
                return _file.Tenants.FirstOrDefault(tenant => tenant.Id == tenantId);
            }
        }
        /// <summary>
        /// Refuses profile 1 and unknown ids. The profile note is written only after the flag is
        /// saved, and it is told whether this tenant is the active one.
        /// </summary>
        public bool MarkEmptyDatabaseCreated(int tenantId)
        {
            if (tenantId == MelronorTenantId)
            {
                return false;
            }
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = _file.Tenants.FirstOrDefault(item => item.Id == tenantId);
                if (tenant == null)
                {
                    return false;
                }
                tenant.EmptyDatabaseCreated = true;
                bool saved = TrySaveUnlocked();
                if (saved)
                {
                    ChurchDatabaseBootstrap.WriteProfileNote(tenant, tenant.Id == _file.ActiveTenantId);
                }
                return saved;
            }
        }
        /// <summary>
        /// Saves a new church and, when asked, makes it the church LorleVel™ opens. The database and its
        /// administrator are not made here: that work touches MySQL and has to be able to fail on its own,
        /// so it happens when Create Empty Database or the first sign-in runs, like every other church.
        /// </summary>
        public ChurchProfileSaveResult SaveNewChurch(NewChurchProfileRequest request)
        {
            PreparedNewChurch prepared = PrepareNewChurch(request, true);
            if (prepared.Error.Length > 0)
            {
                return Fail(prepared.Error);
            }
            EnsureStore();
            lock (_gate)
            {
                // Folder names must be unique, ignoring case, because PublicDataRoot names each
                // church's data folder after FolderName. PrepareNewChurch has already reduced the
                // short name to this folder name.
                if (_file.Tenants.Any(tenant => string.Equals(tenant.FolderName, prepared.FolderName, StringComparison.OrdinalIgnoreCase)))
                {
                    return Fail("Another church profile already uses the folder " + prepared.FolderName + ".");
                }
                // New ids start at 2 and go one past the highest id in the list, so an id still in
                // use is never handed out again. Example: ids 1, 2 and 5 give 6, and a list
                // holding only profile 1 gives 2.
                int newId = 2;
                foreach (ChurchTenant existing in _file.Tenants)
                {
                    if (existing.Id >= newId)
                    {
                        newId = existing.Id + 1;
                    }
                }
                // Labels and greetings are built from the names entered. The administrator name
                // and hash are kept as pending values, since the database work runs later.
                ChurchTenant tenant = new ChurchTenant
                {
                    Id = newId,
                    ChurchName = prepared.ChurchName,
                    ShortName = prepared.ShortName,
                    FolderName = prepared.FolderName,
                    TimeZoneId = prepared.TimeZoneId,
                    StaffOnlyLabel = prepared.ShortName + " Staff Only",
                    InfoMailboxDisplayName = prepared.ShortName + " Info",
                    WelcomeSpeech = "Welcome to " + prepared.ChurchName + ".",
                    VisitorLabelWelcome = "Welcome to " + prepared.ShortName + "!",
                    SmtpPort = 587,
                    DatabaseServer = prepared.DatabaseServer,
                    DatabaseName = prepared.DatabaseName,
                    DatabaseUser = prepared.DatabaseUser,
                    DatabasePassword = prepared.DatabasePassword,
                    PendingAdminUserName = prepared.AdminUser,
                    PendingAdminPasswordHash = prepared.PasswordHash,
                };
                ApplyCampuses(tenant, prepared);
                _file.Tenants.Add(tenant);
                if (request.MakeActive)
                {
                    _file.ActiveTenantId = tenant.Id;
                }
                // On a failed save the new tenant is removed. If it had been made active, the
                // active id is set to 1, not to whatever id was active before.
                if (!TrySaveUnlocked())
                {
                    _file.Tenants.Remove(tenant);
                    if (request.MakeActive)
                    {
                        _file.ActiveTenantId = MelronorTenantId;
                    }
                    return Fail("The church profile could not be written to " + StorePath + ". Melronor is still the active church.");
                }
                // Workspace folders and the profile note are created only after the file has been
                // saved.
                ChurchDatabaseBootstrap.PrepareWorkspace(tenant);
                ChurchDatabaseBootstrap.WriteProfileNote(tenant, tenant.Id == _file.ActiveTenantId);
                return SavedChurchResult(tenant, tenant.Id == _file.ActiveTenantId, true);
            }
        }
        /// <summary>
        /// Writes back what the New Church wizard collects when the church being created is already saved,
        /// for example after the wizard's Back button was used.
        /// </summary>
        public ChurchProfileSaveResult UpdateChurchFromWizard(int tenantId, NewChurchProfileRequest request)
        {
            if (tenantId == MelronorTenantId)
            {
                return Fail("The built-in church is not changed from New Church.");
            }
            EnsureStore();
            ChurchTenant current;
            // The tenant is read under the lock and the lock is let go while PrepareNewChurch
            // runs. It is looked up again under the lock before anything changes.
            lock (_gate)
            {
                current = _file.Tenants.FirstOrDefault(tenant => tenant.Id == tenantId);
            }
            if (current == null)
            {
                return Fail("That church profile is no longer on this computer.");
            }
            // A blank pending hash makes PrepareNewChurch require both the administrator password
            // and the MySQL password. A tenant that already holds a hash may leave both blank.
            bool createdAdministrator = string.IsNullOrWhiteSpace(current.PendingAdminPasswordHash);
            PreparedNewChurch prepared = PrepareNewChurch(request, createdAdministrator);
            if (prepared.Error.Length > 0)
            {
                return Fail(prepared.Error);
            }
            // A blank MySQL password keeps the one already stored; if both are blank, the update
            // is refused.
            if (prepared.DatabasePassword.Length == 0)
            {
                prepared.DatabasePassword = current.DatabasePassword ?? string.Empty;
            }
            if (prepared.DatabasePassword.Length == 0)
            {
                return Fail("Enter the MySQL password for this church.");
            }
            lock (_gate)
            {
                ChurchTenant target = _file.Tenants.FirstOrDefault(item => item.Id == tenantId);
                if (target == null || target.Id == MelronorTenantId)
                {
                    return Fail("That church profile is no longer on this computer.");
                }
                target.ChurchName = prepared.ChurchName;
                target.ShortName = prepared.ShortName;
                target.TimeZoneId = prepared.TimeZoneId;
                target.StaffOnlyLabel = prepared.ShortName + " Staff Only";
                target.InfoMailboxDisplayName = prepared.ShortName + " Info";
                target.WelcomeSpeech = "Welcome to " + prepared.ChurchName + ".";
                target.VisitorLabelWelcome = "Welcome to " + prepared.ShortName + "!";
                target.DatabaseServer = prepared.DatabaseServer;
                target.DatabaseName = prepared.DatabaseName;
                target.DatabaseUser = prepared.DatabaseUser;
                target.DatabasePassword = prepared.DatabasePassword;
                target.PendingAdminUserName = prepared.AdminUser;
                // A blank administrator password keeps the earlier hash, while the user name is
                // always replaced.
                if (prepared.PasswordHash.Length > 0)
                {
                    target.PendingAdminPasswordHash = prepared.PasswordHash;
                }
                ApplyCampuses(target, prepared);
                if (request.MakeActive)
                {
                    _file.ActiveTenantId = target.Id;
                }
                if (!TrySaveUnlocked())
                {
                    return Fail("The church profile could not be written to " + StorePath + ".");
                }
                ChurchDatabaseBootstrap.PrepareWorkspace(target);
                ChurchDatabaseBootstrap.WriteProfileNote(target, target.Id == _file.ActiveTenantId);
                return SavedChurchResult(target, target.Id == _file.ActiveTenantId, false);
            }
        }
        /// <summary>
        /// Validates the request against the stored tenant and applies it. When the file cannot be
        /// written, the profile fields are restored from a JSON copy. The shared connection is
        /// released when the edited church is active or when profile 1's use-local choice was
        /// cleared, so the next database use picks up the change.
        /// </summary>
        public ChurchProfileSaveResult UpdateChurchProfile(ChurchProfileEditRequest request)
        {
            if (request == null)
            {
                return Fail("Nothing was entered.");
            }
            EnsureStore();
            lock (_gate)
            {
                ChurchTenant tenant = _file.Tenants.FirstOrDefault(item => item.Id == request.TenantId);
                if (tenant == null)
                {
                    return Fail("That church profile is no longer on this computer.");
                }
                NormalizedChurchEdit edited = NormalizeEdit(request, tenant);
                if (edited.Error.Length > 0)
                {
                    return Fail(edited.Error);
                }
                ChurchTenant backup = CloneTenant(tenant);
                ApplyEdit(tenant, edited);
                if (!TrySaveUnlocked())
                {
                    CopyProfileFields(backup, tenant);
                    return Fail("The church profile could not be written to " + StorePath + ".");
                }
                bool active = tenant.Id == _file.ActiveTenantId;
                bool builtInMovedOffThisPc = false;
                if (tenant.Id == MelronorTenantId)
                {
                    // For profile 1 a saved edit always clears the use-local-database choice. The
                    // returned flag is true when that changed something, and it adds the extra
                    // message below.
                    builtInMovedOffThisPc = LocalDatabaseSettings.ClearBuiltInChurchUsesLocal();
                }
                ChurchDatabaseBootstrap.PrepareWorkspace(tenant);
                ChurchDatabaseBootstrap.WriteProfileNote(tenant, active);
                if (active || builtInMovedOffThisPc)
                {
                    PrineZoDatabase.ReleaseSharedConnection();
                }
                string message = EditSavedMessage(tenant, edited, active);
                if (builtInMovedOffThisPc)
                {
                    message += " LorleVel™ is no longer opening the database on this PC for Melronor. It opens the saved server. Close People and open it again.";
                }
                return new ChurchProfileSaveResult
                {
                    Succeeded = true,
                    Message = message,
                    Tenant = tenant,
                };
            }
        }
        /// <summary>
        /// Reads one value from the user's application settings through the selector. Missing
        /// settings, a null value and any exception all give an empty string, so the profile values
        /// take over.
        /// </summary>
        private static string ReadMinistrySetting(Func<FormApplicationSettings.SettingsData, string> read)
        {
            try
            {
                FormApplicationSettings.SettingsData settings = FormApplicationSettings.Instance.UserSettings;
                if (settings == null)
                {
                    return string.Empty;
                }
                return read(settings) ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Profile 1 with the built-in church in use gets the Melronor wording when its own value is
        /// blank. Any other church, or a PC that started without the built-in church, gets an empty
        /// string instead, so Melronor wording never shows for another church.
        /// </summary>
        private string ValueOrMelronor(string current, string melronorDefault)
        {
            if (!string.IsNullOrWhiteSpace(current))
            {
                return current.Trim();
            }
            if (Current.Id == MelronorTenantId && !_file.NoBuiltInChurch)
            {
                return melronorDefault;
            }
            return string.Empty;
        }
        /// <summary>
        /// Runs once, under _gate, from EnsureStore. It reads the file, repairs what it finds and
        /// writes back only when something changed or no file existed. A file that exists but
        /// cannot be read or parsed leaves profile 1 active in memory and sets _storeUnreadable, so
        /// later saves do not replace the unread file.
        /// </summary>
        private void LoadOrCreateUnlocked()
        {
            ChurchTenantFile loaded = null;
            bool fileExisted = false;
            bool readFailed = false;
            try
            {
                if (File.Exists(StorePath))
                {
                    fileExisted = true;
                    string json = File.ReadAllText(StorePath);
                    loaded = JsonSerializer.Deserialize<ChurchTenantFile>(json, JsonOptions);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read church profiles. Melronor stays active.", ex);
                loaded = null;
                readFailed = true;
                // Checked again here because the exception may have come from File.Exists or from
                // the read itself; only a file that still exists blocks saving.
                fileExisted = File.Exists(StorePath);
            }
            // A JSON null becomes an empty file object and a missing Tenants array becomes an
            // empty list, so the steps below never see null.
            if (loaded == null)
            {
                loaded = new ChurchTenantFile();
            }
            if (loaded.Tenants == null)
            {
                loaded.Tenants = new List<ChurchTenant>();
            }
            // Profile 1 starts blank only on a PC with no profile file and no sign of an earlier
            // install. A PC that ran an older build keeps the built-in Melronor defaults.
            if (!fileExisted && !EarlierInstallOnThisPc())
            {
                loaded.NoBuiltInChurch = true;
            }
            // Profile 1 is added at the front when missing: blank on a new PC, the built-in
            // defaults otherwise. An existing profile 1 has only its blank fields filled from the
            // defaults, and only while the built-in church is in use.
            ChurchTenant melronor = loaded.Tenants.FirstOrDefault(tenant => tenant.Id == MelronorTenantId);
            if (melronor == null)
            {
                loaded.Tenants.Insert(0, loaded.NoBuiltInChurch ? CreateBlankFirstTenant() : CreateMelronorTenant());
            }
            else if (!loaded.NoBuiltInChurch)
            {
                FillMelronorBlanks(melronor, CreateMelronorTenant());
            }
            // Both repairs always run and report whether they changed anything; that decides the
            // save below.
            bool migrated = MigrateStoredAnnouncementsUrls(loaded);
            bool clearedRetiredMailbox = ClearRetiredFormsMailboxDefault(loaded);
            // An active id that is zero or negative, or that names no tenant, falls back to
            // profile 1.
            if (loaded.ActiveTenantId <= 0 || loaded.Tenants.All(tenant => tenant.Id != loaded.ActiveTenantId))
            {
                loaded.ActiveTenantId = MelronorTenantId;
            }
            _file = loaded;
            // Only an unreadable file that still exists blocks saving; a missing file is created
            // by the save below.
            _storeUnreadable = readFailed && fileExisted;
            _loaded = true;
            // A password is no longer written into church-tenants.json. One still found in the
            // file is written through the protected store when the file is saved again without it.
            // A file that did not exist yet has nothing to migrate.
            bool passwordsMigrated = RestoreChurchPasswords(fileExisted);
            // When the file was unreadable, TrySaveUnlocked refuses this save.
            if (!fileExisted || migrated || clearedRetiredMailbox || passwordsMigrated)
            {
                TrySaveUnlocked();
            }
        }
        // A church whose password is not in the file reads it back from the protected store.
        private bool RestoreChurchPasswords(bool fileExisted)
        {
            if (!fileExisted)
            {
                return false;
            }
            // The result is true only when at least one tenant still had a password in the file,
            // and that triggers the save that moves it to the protected store. A tenant with no
            // password in the file or in the store keeps an empty one.
            bool foundOneInTheFile = false;
            foreach (ChurchTenant tenant in _file.Tenants)
            {
                if (!string.IsNullOrEmpty(tenant.DatabasePassword))
                {
                    foundOneInTheFile = true;
                    continue;
                }
                string fromStore = AppSettingsSecretStore.ReadChurchPassword(tenant.Id);
                if (fromStore.Length > 0)
                {
                    tenant.DatabasePassword = fromStore;
                }
            }
            return foundOneInTheFile;
        }
        /// <summary>
        /// Looks only at profile 1. It clears the forms mailbox when that equals
        /// RetiredFormsMailboxDefault after trimming, ignoring case, logs a warning each time, and
        /// returns whether it changed anything so the caller can save.
        /// </summary>
        private static bool ClearRetiredFormsMailboxDefault(ChurchTenantFile file)
        {
            ChurchTenant melronor = file.Tenants.FirstOrDefault(tenant => tenant.Id == MelronorTenantId);
            if (melronor == null || !string.Equals((melronor.FormsMailboxAddress ?? string.Empty).Trim(), RetiredFormsMailboxDefault, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            melronor.FormsMailboxAddress = string.Empty;
            SimpleFileLogger.LogWarning(
                "The forms mailbox on church profile 1 was " + RetiredFormsMailboxDefault
                    + ", the address older versions filled in by themselves. That mailbox does not exist, so it was cleared."
                    + " Type the real address on the Mail tab.");
            return true;
        }
        /// <summary>
        /// Serializes the whole in-memory file and passes it through
        /// ChurchProfileFile.WithoutPasswords; the passwords dictionary that call fills is not used
        /// here. A failure is logged and gives an empty string.
        /// </summary>
        public string ExportProfilesJson()
        {
            EnsureStore();
            lock (_gate)
            {
                try
                {
                    string json = JsonSerializer.Serialize(_file, JsonOptions);
                    return ChurchProfileFile.WithoutPasswords(json, out Dictionary<int, string> passwords);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Church profiles could not be read for the settings file. They were left out of the file.", ex);
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Replaces the whole profile list with one from a settings file. Each tenant's password
        /// comes from the first non-empty of these: the incoming JSON, filePasswords, the protected
        /// store, then the same id in the current list. Profile 1 is inserted when absent and the
        /// active id is repaired as on load. If the file cannot be written, the previous list is
        /// put back and problem says why.
        /// </summary>
        public bool TryImportProfilesJson(string json, IReadOnlyDictionary<int, string> filePasswords, out string problem)
        {
            problem = string.Empty;
            if (string.IsNullOrWhiteSpace(json))
            {
                problem = "The settings file has an empty church profile list.";
                return false;
            }
            ChurchTenantFile incoming;
            try
            {
                incoming = JsonSerializer.Deserialize<ChurchTenantFile>(json, JsonOptions);
            }
            catch (Exception ex)
            {
                problem = "The church profile list in the settings file is not valid JSON: " + ex.Message;
                return false;
            }
            if (incoming == null || incoming.Tenants == null || incoming.Tenants.Count == 0)
            {
                problem = "The settings file has no church profiles.";
                return false;
            }
            EnsureStore();
            lock (_gate)
            {
                // Keeps the old file object for password lookups, and for putting it back if the
                // save fails.
                ChurchTenantFile backup = _file;
                // A list without profile 1 gets one inserted first, blank or built-in according to
                // the incoming NoBuiltInChurch flag.
                if (incoming.Tenants.All(tenant => tenant.Id != MelronorTenantId))
                {
                    incoming.Tenants.Insert(0, incoming.NoBuiltInChurch ? CreateBlankFirstTenant() : CreateMelronorTenant());
                }
                foreach (ChurchTenant tenant in incoming.Tenants)
                {
                    if (!string.IsNullOrEmpty(tenant.DatabasePassword))
                    {
                        continue;
                    }
                    if (filePasswords != null && filePasswords.TryGetValue(tenant.Id, out string found) && !string.IsNullOrEmpty(found))
                    {
                        tenant.DatabasePassword = found;
                        continue;
                    }
                    string fromStore = AppSettingsSecretStore.ReadChurchPassword(tenant.Id);
                    if (fromStore.Length == 0)
                    {
                        ChurchTenant current = backup.Tenants.FirstOrDefault(item => item.Id == tenant.Id);
                        fromStore = current?.DatabasePassword ?? string.Empty;
                    }
                    tenant.DatabasePassword = fromStore;
                }
                if (incoming.ActiveTenantId <= 0 || incoming.Tenants.All(tenant => tenant.Id != incoming.ActiveTenantId))
                {
                    incoming.ActiveTenantId = MelronorTenantId;
                }
                ClearRetiredFormsMailboxDefault(incoming);
                // The new object becomes _file before saving because TrySaveUnlocked writes
                // whatever _file holds.
                _file = incoming;
                if (TrySaveUnlocked())
                {
                    return true;
                }
                _file = backup;
                problem = "church-tenants.json could not be written on this PC.";
                return false;
            }
        }
        /// <summary>
        /// Compares ordinally, so even a change that only trims the URL counts as a change and
        /// causes a save.
        /// </summary>
        private static bool MigrateStoredAnnouncementsUrls(ChurchTenantFile file)
        {
            bool changed = false;
            foreach (ChurchTenant tenant in file.Tenants)
            {
                string raw = tenant.AnnouncementsApiUrl ?? string.Empty;
                string migrated = MigrateAnnouncementsApiUrl(raw);
                if (!string.Equals(raw, migrated, StringComparison.Ordinal))
                {
                    tenant.AnnouncementsApiUrl = migrated;
                    changed = true;
                }
            }
            return changed;
        }
        /// <summary>
        /// Must be called with _gate held. It refuses when the store was unreadable at load.
        /// Passwords are split off and handed to the protected store along with the list of all
        /// tenant ids. The password-free JSON is written only when that store save succeeds;
        /// otherwise the full JSON is written. Exceptions are logged and return false, and callers
        /// decide whether to roll back.
        /// </summary>
        private bool TrySaveUnlocked()
        {
            try
            {
                if (_storeUnreadable)
                {
                    SimpleFileLogger.LogError("Church profiles were not read, so church-tenants.json was not written.");
                    return false;
                }
                string fullJson = JsonSerializer.Serialize(_file, JsonOptions);
                string onDisk = ChurchProfileFile.WithoutPasswords(fullJson, out Dictionary<int, string> passwords);
                List<int> everyTenant = _file.Tenants.Select(tenant => tenant.Id).ToList();
                bool passwordsWritten = AppSettingsSecretStore.TrySaveChurchPasswords(passwords, everyTenant);
                if (passwordsWritten)
                {
                    fullJson = onDisk;
                }
                if (PrineZoDataFolder.TryWriteText("church-tenants.json", fullJson))
                {
                    return true;
                }
                SimpleFileLogger.LogError("Could not write church profiles.");
                return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not write church profiles.", ex);
                return false;
            }
        }
        /// <summary>
        /// Fills each blank text field on profile 1 from the defaults and trims the fields it
        /// keeps. Ports of zero or below and an empty campus list are replaced too. The forms
        /// mailbox, senior pastor, logo path and database fields are not touched.
        /// </summary>
        private static void FillMelronorBlanks(ChurchTenant target, ChurchTenant defaults)
        {
            target.ChurchName = FirstText(target.ChurchName, defaults.ChurchName);
            target.ShortName = FirstText(target.ShortName, defaults.ShortName);
            target.FolderName = FirstText(target.FolderName, defaults.FolderName);
            target.TimeZoneId = FirstText(target.TimeZoneId, defaults.TimeZoneId);
            target.WebsiteUrl = FirstText(target.WebsiteUrl, defaults.WebsiteUrl);
            target.WordPressSiteUrl = FirstText(target.WordPressSiteUrl, defaults.WordPressSiteUrl);
            target.EmailDomain = FirstText(target.EmailDomain, defaults.EmailDomain);
            target.InfoEmailAddress = FirstText(target.InfoEmailAddress, defaults.InfoEmailAddress);
            target.InfoMailboxDisplayName = FirstText(target.InfoMailboxDisplayName, defaults.InfoMailboxDisplayName);
            target.SermonNotesEmailAddress = FirstText(target.SermonNotesEmailAddress, defaults.SermonNotesEmailAddress);
            target.NotificationsEmailAddress = FirstText(target.NotificationsEmailAddress, defaults.NotificationsEmailAddress);
            target.FormsImapHost = FirstText(target.FormsImapHost, defaults.FormsImapHost);
            if (target.FormsImapPort <= 0)
            {
                target.FormsImapPort = defaults.FormsImapPort;
            }
            target.SmtpHost = FirstText(target.SmtpHost, defaults.SmtpHost);
            if (target.SmtpPort <= 0)
            {
                target.SmtpPort = defaults.SmtpPort;
            }
            target.SermonNotesPageUrl = FirstText(target.SermonNotesPageUrl, defaults.SermonNotesPageUrl);
            target.LiveStreamPageUrl = FirstText(target.LiveStreamPageUrl, defaults.LiveStreamPageUrl);
            target.AnnouncementsApiUrl = FirstText(target.AnnouncementsApiUrl, defaults.AnnouncementsApiUrl);
            target.NotificationMp3Url = FirstText(target.NotificationMp3Url, defaults.NotificationMp3Url);
            target.PublicCalendarId = FirstText(target.PublicCalendarId, defaults.PublicCalendarId);
            target.StaffOnlyLabel = FirstText(target.StaffOnlyLabel, defaults.StaffOnlyLabel);
            target.WelcomeSpeech = FirstText(target.WelcomeSpeech, defaults.WelcomeSpeech);
            target.VisitorLabelWelcome = FirstText(target.VisitorLabelWelcome, defaults.VisitorLabelWelcome);
            if (target.Campuses == null || target.Campuses.Count == 0)
            {
                // The caller passes a fresh CreateMelronorTenant result, so taking its list does
                // not share it with another tenant.
                target.Campuses = defaults.Campuses;
            }
        }
        /// <summary>
        /// Profile 1 for a PC that starts without the built-in church: only the folder name and the
        /// machine's time zone are set, and the campus list is empty. With NoBuiltInChurch set,
        /// ValueOrMelronor returns empty for its blank labels.
        /// </summary>
        public static ChurchTenant CreateBlankFirstTenant()
        {
            return new ChurchTenant
            {
                Id = MelronorTenantId,
                FolderName = "Church",
                TimeZoneId = TimeZoneInfo.Local.Id,
                Campuses = new List<ChurchCampus>(),
            };
        }
        /// <summary>
        /// A saved database placement file, or a database URL or user in the program's saved
        /// settings, counts as an earlier install. When the check itself throws, the PC is treated
        /// as new and profile 1 starts blank.
        /// </summary>
        private static bool EarlierInstallOnThisPc()
        {
            try
            {
                if (File.Exists(LocalDatabaseSettings.PlacementPath))
                {
                    return true;
                }
                Properties.Settings fromFile = Properties.Settings.Default;
                return !string.IsNullOrWhiteSpace(fromFile.DatabaseURL) || !string.IsNullOrWhiteSpace(fromFile.DatabaseUser);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Church profiles: could not tell whether this PC had an earlier install. Profile 1 starts blank.",
                    ex);
                return false;
            }
        }
        /// <summary>
        /// Full default profile 1: names, folder, a fixed time zone, the usual SMTP submission and
        /// IMAP-over-TLS ports and one primary campus, with the mail and web fields blank.
        /// FillMelronorBlanks takes missing fields from a fresh result of this method.
        /// </summary>
        public static ChurchTenant CreateMelronorTenant()
        {
            return new ChurchTenant
            {
                Id = MelronorTenantId,
                ChurchName = "Melronor Baptist Church",
                ShortName = "Melronor",
                FolderName = "Melronor",
                TimeZoneId = "Eastern Standard Time",
                WebsiteUrl = string.Empty,
                WordPressSiteUrl = string.Empty,
                EmailDomain = string.Empty,
                InfoEmailAddress = string.Empty,
                InfoMailboxDisplayName = "Melronor Info",
                SermonNotesEmailAddress = string.Empty,
                NotificationsEmailAddress = string.Empty,
                SmtpHost = string.Empty,
                SmtpPort = 587,
                SermonNotesPageUrl = string.Empty,
                LiveStreamPageUrl = string.Empty,
                AnnouncementsApiUrl = string.Empty,
                FormsMailboxAddress = string.Empty,
                FormsImapHost = string.Empty,
                FormsImapPort = 993,
                NotificationMp3Url = string.Empty,
                PublicCalendarId = string.Empty,
                StaffOnlyLabel = "Melronor Staff Only",
                WelcomeSpeech = "Welcome to Melronor Baptist.",
                VisitorLabelWelcome = "Welcome to Melronor!",
                Campuses = new List<ChurchCampus>
                {
                    new ChurchCampus
                    {
                        Name = "Melronor",
                        TimeZoneId = "Eastern Standard Time",
                        IsPrimary = true,
                        StateProvince = "Georgia - GA",
                        PostalCode = "00000",
                        Country = "United States - US",
                    },
                },
            };
        }
        private static string HostOf(string url)
        {
            string text = (url ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return string.Empty;
            }
            if (!text.Contains("://", StringComparison.Ordinal))
            {
                text = "https://" + text;
            }
            if (!Uri.TryCreate(text, UriKind.Absolute, out Uri uri))
            {
                return string.Empty;
            }
            return (uri.Host ?? string.Empty).Trim().ToLowerInvariant();
        }
        private static string StripWww(string host)
        {
            if (host.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                return host.Substring(4);
            }
            return host;
        }
        private static string DomainText(string emailDomain)
        {
            string text = (emailDomain ?? string.Empty).Trim().TrimStart('@').ToLowerInvariant();
            int at = text.LastIndexOf('@');
            if (at >= 0 && at < text.Length - 1)
            {
                text = text.Substring(at + 1);
            }
            return text;
        }
        /// <summary>
        /// Returns what follows the last @, lowercased, or empty when there is no @ or nothing
        /// follows it.
        /// </summary>
        private static string DomainOfEmail(string address)
        {
            string text = (address ?? string.Empty).Trim().ToLowerInvariant();
            int at = text.LastIndexOf('@');
            if (at < 0 || at >= text.Length - 1)
            {
                return string.Empty;
            }
            return text.Substring(at + 1);
        }
        /// <summary>
        /// Blank or whitespace-only input returns the fallback as given, or empty for a null
        /// fallback; a real value is trimmed.
        /// </summary>
        private static string FirstText(string value, string fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback ?? string.Empty;
            }
            return value.Trim();
        }
        /// <summary>
        /// Validates and tidies a new-church request in a fixed order and stops at the first
        /// problem, leaving Error set while earlier fields may already be filled. passwordRequired
        /// makes both the MySQL and administrator passwords mandatory. Without it, blank passwords
        /// are allowed, and a MySQL password that is given only has to be free of control
        /// characters.
        /// </summary>
        private static PreparedNewChurch PrepareNewChurch(NewChurchProfileRequest request, bool passwordRequired)
        {
            PreparedNewChurch prepared = new PreparedNewChurch();
            if (request == null)
            {
                prepared.Error = "Nothing was entered.";
                return prepared;
            }
            prepared.ChurchName = (request.ChurchName ?? string.Empty).Trim();
            if (prepared.ChurchName.Length == 0)
            {
                prepared.Error = "Enter the church name.";
                return prepared;
            }
            prepared.ShortName = (request.ShortName ?? string.Empty).Trim();
            if (prepared.ShortName.Length == 0)
            {
                // A blank short name takes the first word of the church name. Example: Hope
                // Fellowship gives Hope, which also becomes the folder name.
                prepared.ShortName = FirstWord(prepared.ChurchName);
            }
            // The folder name keeps only letters and digits. Example: a short name of St. Mark's
            // gives StMarks, and a short name of punctuation alone fails.
            prepared.FolderName = LettersAndDigits(prepared.ShortName);
            if (prepared.FolderName.Length == 0)
            {
                prepared.Error = "The short name needs at least one letter or number. That name is used as the folder.";
                return prepared;
            }
            // The built-in church's folder name is reserved, ignoring case, so a new church cannot
            // share profile 1's data folder.
            if (string.Equals(prepared.FolderName, "Melronor", StringComparison.OrdinalIgnoreCase))
            {
                prepared.Error = "The folder name Melronor belongs to the built-in church. Choose a different short name.";
                return prepared;
            }
            prepared.TimeZoneId = (request.TimeZoneId ?? string.Empty).Trim();
            if (!IsKnownTimeZone(prepared.TimeZoneId))
            {
                prepared.Error = "Choose a time zone from the list.";
                return prepared;
            }
            // Blank and whitespace-only lines are dropped, and at least one campus must remain.
            if (request.CampusNames != null)
            {
                foreach (string name in request.CampusNames)
                {
                    string trimmed = (name ?? string.Empty).Trim();
                    if (trimmed.Length > 0)
                    {
                        prepared.Campuses.Add(trimmed);
                    }
                }
            }
            if (prepared.Campuses.Count == 0)
            {
                prepared.Error = "Enter at least one campus, one per line.";
                return prepared;
            }
            prepared.AdminUser = (request.AdminUserName ?? string.Empty).Trim();
            if (prepared.AdminUser.Length == 0)
            {
                prepared.Error = "Enter an administrator user name.";
                return prepared;
            }
            prepared.DatabaseServer = (request.DatabaseServer ?? string.Empty).Trim();
            prepared.DatabaseName = (request.DatabaseName ?? string.Empty).Trim();
            prepared.DatabaseUser = (request.DatabaseUser ?? string.Empty).Trim();
            prepared.DatabasePassword = request.DatabasePassword ?? string.Empty;
            if (!IsAcceptableServer(prepared.DatabaseServer))
            {
                prepared.Error = "Enter the MySQL server name for this church.";
                return prepared;
            }
            if (!IsSafeDatabaseName(prepared.DatabaseName))
            {
                prepared.Error = "Enter a MySQL database name that starts with a letter and uses only letters, digits, and underscores.";
                return prepared;
            }
            // Spaces, semicolons and single quotes in the user name are refused, the same three
            // characters IsAcceptableServer refuses along with control characters.
            if (prepared.DatabaseUser.Length == 0 || prepared.DatabaseUser.IndexOfAny(new[] { ' ', ';', '\'' }) >= 0)
            {
                prepared.Error = "Enter the MySQL user name for this church.";
                return prepared;
            }
            if (passwordRequired && !IsAcceptableSecret(prepared.DatabasePassword))
            {
                prepared.Error = "Enter the MySQL password for this church.";
                return prepared;
            }
            if (!passwordRequired && prepared.DatabasePassword.Length > 0 && !IsAcceptableSecret(prepared.DatabasePassword))
            {
                prepared.Error = "The MySQL password cannot include a line break.";
                return prepared;
            }
            if (!passwordRequired && prepared.DatabasePassword.Length == 0)
            {
                prepared.DatabasePassword = string.Empty;
            }
            // The administrator password is hashed here and only the hash is kept. A hashing
            // failure becomes an error message instead of an exception.
            if (string.IsNullOrEmpty(request.AdminPassword))
            {
                if (passwordRequired)
                {
                    prepared.Error = "Enter an administrator password. It is stored only as a hash.";
                    return prepared;
                }
            }
            else
            {
                try
                {
                    prepared.PasswordHash = PasswordHasher.Hash(request.AdminPassword);
                    prepared.PasswordProvided = true;
                }
                catch (Exception ex)
                {
                    prepared.Error = "The administrator password could not be saved. " + ex.Message;
                    return prepared;
                }
            }
            return prepared;
        }
        /// <summary>
        /// Replaces the tenant's campuses with one entry per name, each in the church's time zone,
        /// and marks only the first as primary.
        /// </summary>
        private static void ApplyCampuses(ChurchTenant tenant, PreparedNewChurch prepared)
        {
            tenant.Campuses = new List<ChurchCampus>();
            for (int index = 0; index < prepared.Campuses.Count; index++)
            {
                tenant.Campuses.Add(new ChurchCampus
                {
                    Name = prepared.Campuses[index],
                    TimeZoneId = prepared.TimeZoneId,
                    IsPrimary = index == 0,
                });
            }
        }
        /// <summary>
        /// Builds the success message. The wording depends on whether the church is now the active
        /// one and whether it was created or updated.
        /// </summary>
        private static ChurchProfileSaveResult SavedChurchResult(ChurchTenant tenant, bool madeActive, bool created)
        {
            string folderPath = Path.Combine(PublicProfileRoot, tenant.FolderName);
            string verb = created ? "Saved " : "Updated ";
            string message = madeActive
                ? verb + tenant.ChurchName
                    + " as church profile " + tenant.Id + ". Folders are under " + folderPath
                    + ". After you restart, LorleVel™ opens database " + tenant.DatabaseName
                    + " on " + tenant.DatabaseServer + ". Press Create Empty Database before that restart if you have not already."
                : verb + tenant.ChurchName
                    + " as church profile " + tenant.Id + ". Folders are under " + folderPath
                    + ". Melronor is still the active church, so this computer still opens the built-in database."
                    + " Press Create Empty Database when you are ready to create " + tenant.DatabaseName + ".";
            return new ChurchProfileSaveResult
            {
                Succeeded = true,
                Message = message,
                Tenant = tenant,
            };
        }
        /// <summary>
        /// Splits host:port only when there is exactly one colon with text on both sides and the
        /// port parses as 1 to 65535; otherwise the whole text becomes the server. Examples:
        /// localhost:3307 splits, ::1 has several colons and stays whole, and host:0 or host:abc
        /// stay whole.
        /// </summary>
        private static void ApplyServer(MySqlConnectionStringBuilder builder, string server)
        {
            string text = (server ?? string.Empty).Trim();
            int colon = text.LastIndexOf(':');
            if (colon > 0 && colon == text.IndexOf(':') && colon < text.Length - 1)
            {
                string host = text.Substring(0, colon);
                string portText = text.Substring(colon + 1);
                if (host.Length > 0 && uint.TryParse(portText, out uint port) && port > 0 && port <= 65535)
                {
                    builder.Server = host;
                    builder.Port = port;
                    return;
                }
            }
            builder.Server = text;
        }
        /// <summary>
        /// Blank is refused, and the length is capped at 253, the longest DNS host name.
        /// </summary>
        private static bool IsAcceptableServer(string server)
        {
            if (string.IsNullOrWhiteSpace(server) || server.Length > 253)
            {
                return false;
            }
            // Spaces, quotes, and semicolons are what let a value break out of its own
            // name=value pair and start another, which is how a connection's parts are
            // smuggled in.
            foreach (char ch in server)
            {
                if (char.IsControl(ch) || ch == ';' || ch == ' ' || ch == '\'')
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Requires at least one character and no control characters, which covers line breaks and
        /// tabs. Spaces and quotes are allowed in passwords.
        /// </summary>
        private static bool IsAcceptableSecret(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (char ch in value)
            {
                if (char.IsControl(ch))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks each field in turn and stops at the first error. For profile 1 a blank entry
        /// keeps the stored value; for any other profile a blank optional entry clears the field.
        /// Profile 1 returns before the database fields, so its MySQL settings are never taken from
        /// the request.
        /// </summary>
        private static NormalizedChurchEdit NormalizeEdit(ChurchProfileEditRequest request, ChurchTenant current)
        {
            NormalizedChurchEdit edited = new NormalizedChurchEdit();
            bool builtIn = current.Id == MelronorTenantId;
            if (!TryEditedText(builtIn, request.ChurchName, current.ChurchName, 200, "the church name", false, out edited.ChurchName, out string error))
            {
                edited.Error = error;
                return edited;
            }
            // TryEditedText reports a missing or too-long name. When only IsAcceptableShortName
            // fails, error is empty, and that selects the message about forbidden characters.
            if (!TryEditedText(builtIn, request.ShortName, current.ShortName, 80, "a short name", false, out edited.ShortName, out error) || !IsAcceptableShortName(edited.ShortName))
            {
                edited.Error = error.Length > 0 ? error : "Enter a short name. Do not use \\ / : * ? \" < > |.";
                return edited;
            }
            // Only profile 1 may keep the short name Melronor, ignoring case.
            if (!builtIn && string.Equals(edited.ShortName, "Melronor", StringComparison.OrdinalIgnoreCase))
            {
                edited.Error = "The short name Melronor belongs to the built-in church.";
                return edited;
            }
            // Profile 1 may leave the time zone blank and keep its stored one; for another profile
            // a blank zone fails IsKnownTimeZone.
            edited.TimeZoneId = (request.TimeZoneId ?? string.Empty).Trim();
            if (builtIn && edited.TimeZoneId.Length == 0)
            {
                edited.TimeZoneId = (current.TimeZoneId ?? string.Empty).Trim();
            }
            if (!IsKnownTimeZone(edited.TimeZoneId))
            {
                edited.Error = "Choose a time zone from the list.";
                return edited;
            }
            if (!TryOptionalText(builtIn, request.WelcomeSpeech, current.WelcomeSpeech, 400, out edited.WelcomeSpeech, out error)
                || !TryOptionalText(builtIn, request.VisitorLabelWelcome, current.VisitorLabelWelcome, 200, out edited.VisitorLabelWelcome, out error)
                || !TryOptionalText(builtIn, request.StaffOnlyLabel, current.StaffOnlyLabel, 80, out edited.StaffOnlyLabel, out error)
                || !TryOptionalText(builtIn, request.InfoMailboxDisplayName, current.InfoMailboxDisplayName, 120, out edited.InfoMailboxDisplayName, out error))
            {
                edited.Error = error;
                return edited;
            }
            if (!TryOptionalUrl(builtIn, request.WebsiteUrl, current.WebsiteUrl, out edited.WebsiteUrl, out error)
                || !TryOptionalUrl(builtIn, request.WordPressSiteUrl, current.WordPressSiteUrl, out edited.WordPressSiteUrl, out error)
                || !TryOptionalUrl(builtIn, request.SermonNotesPageUrl, current.SermonNotesPageUrl, out edited.SermonNotesPageUrl, out error)
                || !TryOptionalUrl(builtIn, request.LiveStreamPageUrl, current.LiveStreamPageUrl, out edited.LiveStreamPageUrl, out error)
                || !TryOptionalUrl(builtIn, request.AnnouncementsApiUrl, current.AnnouncementsApiUrl, out edited.AnnouncementsApiUrl, out error)
                || !TryOptionalUrl(builtIn, request.NotificationMp3Url, current.NotificationMp3Url, out edited.NotificationMp3Url, out error))
            {
                edited.Error = error;
                return edited;
            }
            // A URL typed with the legacy announcements route is saved already migrated.
            edited.AnnouncementsApiUrl = MigrateAnnouncementsApiUrl(edited.AnnouncementsApiUrl);
            if (!TryOptionalText(builtIn, request.PublicCalendarId, current.PublicCalendarId, 254, out edited.PublicCalendarId, out error))
            {
                edited.Error = error;
                return edited;
            }
            if (edited.PublicCalendarId.IndexOf(' ') >= 0)
            {
                edited.Error = "Enter the public calendar id without spaces, or leave it blank.";
                return edited;
            }
            if (!TryOptionalText(builtIn, request.EmailDomain, current.EmailDomain, 253, out edited.EmailDomain, out error))
            {
                edited.Error = error;
                return edited;
            }
            // An email domain with an @ or a space is refused here, even though DomainText would
            // accept a leading @ when it reads the stored value.
            if (edited.EmailDomain.IndexOf('@') >= 0 || edited.EmailDomain.IndexOf(' ') >= 0)
            {
                edited.Error = "Enter the email domain without an @ sign.";
                return edited;
            }
            if (!TryOptionalEmail(builtIn, request.InfoEmailAddress, current.InfoEmailAddress, out edited.InfoEmailAddress)
                || !TryOptionalEmail(builtIn, request.SermonNotesEmailAddress, current.SermonNotesEmailAddress, out edited.SermonNotesEmailAddress)
                || !TryOptionalEmail(builtIn, request.NotificationsEmailAddress, current.NotificationsEmailAddress, out edited.NotificationsEmailAddress))
            {
                edited.Error = "Enter a mailbox address with one @ sign, or leave it blank.";
                return edited;
            }
            // The SMTP host follows the same rule as a database server, so spaces, semicolons and
            // quotes are refused; blank is allowed.
            string smtpHost = (request.SmtpHost ?? string.Empty).Trim();
            if (builtIn && smtpHost.Length == 0)
            {
                smtpHost = (current.SmtpHost ?? string.Empty).Trim();
            }
            if (smtpHost.Length > 0 && !IsAcceptableServer(smtpHost))
            {
                edited.Error = "Enter an SMTP host, or leave it blank.";
                return edited;
            }
            edited.SmtpHost = smtpHost;
            // A blank port keeps profile 1's stored port or becomes 587. Example: "25" is
            // accepted, while "0", "70000" or "abc" is an error.
            string portText = (request.SmtpPortText ?? string.Empty).Trim();
            if (portText.Length == 0)
            {
                edited.SmtpPort = builtIn && current.SmtpPort > 0 ? current.SmtpPort : 587;
            }
            else if (!int.TryParse(portText, out edited.SmtpPort) || edited.SmtpPort < 1 || edited.SmtpPort > 65535)
            {
                edited.Error = "Enter an SMTP port from 1 to 65535.";
                return edited;
            }
            // The logo path may be blank and its file is not looked for here; EditSavedMessage
            // warns when the file is missing.
            edited.MinistryLogoFilePath = (request.MinistryLogoFilePath ?? string.Empty).Trim();
            if (!IsAcceptablePath(edited.MinistryLogoFilePath))
            {
                edited.Error = "The logo path is too long or contains a line break.";
                return edited;
            }
            if (!TryNormalizeCampuses(request.Campuses, out edited.Campuses, out error))
            {
                edited.Error = error;
                return edited;
            }
            if (builtIn)
            {
                return edited;
            }
            edited.DatabaseServer = (request.DatabaseServer ?? string.Empty).Trim();
            edited.DatabaseName = (request.DatabaseName ?? string.Empty).Trim();
            edited.DatabaseUser = (request.DatabaseUser ?? string.Empty).Trim();
            if (!IsAcceptableServer(edited.DatabaseServer))
            {
                edited.Error = "Enter the MySQL server name for this church.";
                return edited;
            }
            if (!IsSafeDatabaseName(edited.DatabaseName))
            {
                edited.Error = "Enter a MySQL database name that starts with a letter and uses only letters, digits, and underscores.";
                return edited;
            }
            // Another church may not use profile 1's server and database pair, compared ignoring
            // case.
            if (IsBuiltInDatabase(edited.DatabaseServer, edited.DatabaseName))
            {
                edited.Error = "That server and database belong to the built-in church. Choose a different database name.";
                return edited;
            }
            if (edited.DatabaseUser.Length == 0 || edited.DatabaseUser.IndexOfAny(new[] { ' ', ';', '\'' }) >= 0)
            {
                edited.Error = "Enter the MySQL user name for this church.";
                return edited;
            }
            // A blank password keeps the stored one; when none is stored either, the edit is
            // refused.
            string password = request.DatabasePassword ?? string.Empty;
            if (password.Length == 0)
            {
                edited.DatabasePassword = current.DatabasePassword ?? string.Empty;
            }
            else
            {
                if (!IsAcceptableSecret(password))
                {
                    edited.Error = "The MySQL password cannot include a line break.";
                    return edited;
                }
                edited.DatabasePassword = password;
            }
            if (edited.DatabasePassword.Length == 0)
            {
                edited.Error = "Enter the MySQL password for this church.";
                return edited;
            }
            // Only a change of server or database name counts as a new target; a changed user or
            // password does not reset EmptyDatabaseCreated.
            edited.DatabaseTargetChanged = !string.Equals((current.DatabaseServer ?? string.Empty).Trim(), edited.DatabaseServer, StringComparison.OrdinalIgnoreCase)
                || !string.Equals((current.DatabaseName ?? string.Empty).Trim(), edited.DatabaseName, StringComparison.OrdinalIgnoreCase);
            return edited;
        }
        /// <summary>
        /// Copies the validated values onto the live tenant. Profile 1 stops before the database
        /// fields, so an edit never overwrites its connection settings.
        /// </summary>
        private static void ApplyEdit(ChurchTenant tenant, NormalizedChurchEdit edited)
        {
            tenant.ChurchName = edited.ChurchName;
            tenant.ShortName = edited.ShortName;
            tenant.TimeZoneId = edited.TimeZoneId;
            tenant.WelcomeSpeech = edited.WelcomeSpeech;
            tenant.VisitorLabelWelcome = edited.VisitorLabelWelcome;
            tenant.StaffOnlyLabel = edited.StaffOnlyLabel;
            tenant.WebsiteUrl = edited.WebsiteUrl;
            tenant.WordPressSiteUrl = edited.WordPressSiteUrl;
            tenant.SermonNotesPageUrl = edited.SermonNotesPageUrl;
            tenant.LiveStreamPageUrl = edited.LiveStreamPageUrl;
            tenant.AnnouncementsApiUrl = edited.AnnouncementsApiUrl;
            tenant.NotificationMp3Url = edited.NotificationMp3Url;
            tenant.PublicCalendarId = edited.PublicCalendarId;
            tenant.EmailDomain = edited.EmailDomain;
            tenant.InfoEmailAddress = edited.InfoEmailAddress;
            tenant.InfoMailboxDisplayName = edited.InfoMailboxDisplayName;
            tenant.SermonNotesEmailAddress = edited.SermonNotesEmailAddress;
            tenant.NotificationsEmailAddress = edited.NotificationsEmailAddress;
            tenant.SmtpHost = edited.SmtpHost;
            tenant.SmtpPort = edited.SmtpPort;
            tenant.MinistryLogoFilePath = edited.MinistryLogoFilePath;
            tenant.Campuses = edited.Campuses;
            if (tenant.Id == MelronorTenantId)
            {
                return;
            }
            tenant.DatabaseServer = edited.DatabaseServer;
            tenant.DatabaseName = edited.DatabaseName;
            tenant.DatabaseUser = edited.DatabaseUser;
            tenant.DatabasePassword = edited.DatabasePassword;
            if (edited.DatabaseTargetChanged)
            {
                tenant.EmptyDatabaseCreated = false;
            }
        }
        /// <summary>
        /// Trims the entry and, for profile 1, uses the stored value when the entry is blank. It
        /// then checks non-blank when allowBlank is false, the length limit and control characters.
        /// The label appears only in the blank message.
        /// </summary>
        private static bool TryEditedText(bool builtIn, string incoming, string current, int maxLength, string label, bool allowBlank, out string value, out string error)
        {
            value = (incoming ?? string.Empty).Trim();
            if (builtIn && value.Length == 0)
            {
                value = (current ?? string.Empty).Trim();
            }
            if (!allowBlank && value.Length == 0)
            {
                error = "Enter " + label + ".";
                return false;
            }
            if (value.Length > maxLength || HasControlCharacter(value))
            {
                error = "That field is too long or contains a line break.";
                return false;
            }
            error = string.Empty;
            return true;
        }
        private static bool TryOptionalText(bool builtIn, string incoming, string current, int maxLength, out string value, out string error)
        {
            return TryEditedText(builtIn, incoming, current, maxLength, string.Empty, true, out value, out error);
        }
        private static bool TryOptionalUrl(bool builtIn, string incoming, string current, out string value, out string error)
        {
            if (!TryOptionalText(builtIn, incoming, current, 500, out value, out error))
            {
                return false;
            }
            if (!IsAcceptableUrl(value))
            {
                error = "Enter a web address without spaces, or leave it blank.";
                return false;
            }
            return true;
        }
        /// <summary>
        /// The error text is dropped because the caller shows one message for all three addresses.
        /// </summary>
        private static bool TryOptionalEmail(bool builtIn, string incoming, string current, out string value)
        {
            if (!TryOptionalText(builtIn, incoming, current, 254, out value, out string unused))
            {
                return false;
            }
            return IsAcceptableEmail(value);
        }
        /// <summary>
        /// Builds fresh campus objects from the request, skipping null and nameless entries; at
        /// least one must remain. Exactly one ends up primary: the first flagged campus keeps the
        /// flag, later ones lose it, and when none is flagged the first campus is chosen. Example:
        /// flags false, true, true become false, true, false.
        /// </summary>
        private static bool TryNormalizeCampuses(IReadOnlyList<ChurchCampus> incoming, out List<ChurchCampus> campuses, out string error)
        {
            campuses = new List<ChurchCampus>();
            if (incoming != null)
            {
                foreach (ChurchCampus campus in incoming)
                {
                    if (campus == null)
                    {
                        continue;
                    }
                    string name = (campus.Name ?? string.Empty).Trim();
                    if (name.Length == 0)
                    {
                        continue;
                    }
                    if (name.Length > 120 || HasControlCharacter(name))
                    {
                        error = "Enter a campus name without a line break.";
                        return false;
                    }
                    string zone = (campus.TimeZoneId ?? string.Empty).Trim();
                    // A blank campus zone is allowed and stored blank; a non-blank one must be a
                    // known zone.
                    if (zone.Length > 0 && !IsKnownTimeZone(zone))
                    {
                        error = "Choose a campus time zone from the list, or leave it blank to use the church time zone.";
                        return false;
                    }
                    string stateProvince = (campus.StateProvince ?? string.Empty).Trim();
                    string postalCode = (campus.PostalCode ?? string.Empty).Trim();
                    string country = (campus.Country ?? string.Empty).Trim();
                    if (!IsAcceptablePlain(stateProvince, 80) || !IsAcceptablePlain(postalCode, 20) || !IsAcceptablePlain(country, 80))
                    {
                        error = "Campus address fields are too long or contain a line break.";
                        return false;
                    }
                    campuses.Add(new ChurchCampus
                    {
                        Name = name,
                        TimeZoneId = zone,
                        IsPrimary = campus.IsPrimary,
                        StateProvince = stateProvince,
                        PostalCode = postalCode,
                        Country = country,
                    });
                }
            }
            if (campuses.Count == 0)
            {
                error = "Enter at least one campus.";
                return false;
            }
            int primaryIndex = -1;
            for (int index = 0; index < campuses.Count; index++)
            {
                if (campuses[index].IsPrimary)
                {
                    if (primaryIndex >= 0)
                    {
                        campuses[index].IsPrimary = false;
                    }
                    else
                    {
                        primaryIndex = index;
                    }
                }
            }
            if (primaryIndex < 0)
            {
                campuses[0].IsPrimary = true;
            }
            error = string.Empty;
            return true;
        }
        /// <summary>
        /// Blank passes. Otherwise only spaces and control characters are refused; no scheme or
        /// format is checked.
        /// </summary>
        private static bool IsAcceptableUrl(string value)
        {
            if (value.Length == 0)
            {
                return true;
            }
            if (value.IndexOf(' ') >= 0)
            {
                return false;
            }
            return !HasControlCharacter(value);
        }
        private static bool IsAcceptableEmail(string value)
        {
            if (value.Length == 0)
            {
                return true;
            }
            if (value.IndexOf(' ') >= 0 || value.IndexOf(';') >= 0)
            {
                return false;
            }
            int at = value.IndexOf('@');
            return at > 0 && at < value.Length - 1 && value.IndexOf('@', at + 1) < 0 && !HasControlCharacter(value);
        }
        /// <summary>
        /// The forbidden characters are the ones Windows does not allow in file names, since the
        /// short name goes into calendar file names and, for new churches, the folder name.
        /// </summary>
        private static bool IsAcceptableShortName(string value)
        {
            if (value.Length == 0 || value.Length > 80 || HasControlCharacter(value))
            {
                return false;
            }
            return value.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0;
        }
        private static bool IsAcceptablePlain(string value, int maxLength)
        {
            return value.Length <= maxLength && !HasControlCharacter(value);
        }
        private static bool IsAcceptablePath(string value)
        {
            return value.Length <= 1024 && !HasControlCharacter(value);
        }
        private static bool HasControlCharacter(string value)
        {
            foreach (char ch in value)
            {
                if (char.IsControl(ch))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Deep copy by a JSON round trip with the shared options, so only serialized properties
        /// are copied. If deserialization gives null, the original object is returned, and a later
        /// restore from it changes nothing.
        /// </summary>
        private static ChurchTenant CloneTenant(ChurchTenant source)
        {
            string json = JsonSerializer.Serialize(source, JsonOptions);
            return JsonSerializer.Deserialize<ChurchTenant>(json, JsonOptions) ?? source;
        }
        /// <summary>
        /// Writes each listed field of source onto target in place, keeping the target object
        /// itself so references held elsewhere stay valid. It undoes an edit after a failed save,
        /// and a null campus list becomes an empty one.
        /// </summary>
        private static void CopyProfileFields(ChurchTenant source, ChurchTenant target)
        {
            target.Id = source.Id;
            target.ChurchName = source.ChurchName;
            target.ShortName = source.ShortName;
            target.FolderName = source.FolderName;
            target.TimeZoneId = source.TimeZoneId;
            target.WebsiteUrl = source.WebsiteUrl;
            target.WordPressSiteUrl = source.WordPressSiteUrl;
            target.EmailDomain = source.EmailDomain;
            target.InfoEmailAddress = source.InfoEmailAddress;
            target.InfoMailboxDisplayName = source.InfoMailboxDisplayName;
            target.SermonNotesEmailAddress = source.SermonNotesEmailAddress;
            target.NotificationsEmailAddress = source.NotificationsEmailAddress;
            target.SmtpHost = source.SmtpHost;
            target.SmtpPort = source.SmtpPort;
            target.SermonNotesPageUrl = source.SermonNotesPageUrl;
            target.LiveStreamPageUrl = source.LiveStreamPageUrl;
            target.AnnouncementsApiUrl = source.AnnouncementsApiUrl;
            target.FormsMailboxAddress = source.FormsMailboxAddress;
            target.ChurchMailboxAddress = source.ChurchMailboxAddress;
            target.ChurchMailboxPasswordMigrated = source.ChurchMailboxPasswordMigrated;
            target.FormsImapHost = source.FormsImapHost;
            target.FormsImapPort = source.FormsImapPort;
            target.WebmailAddress = source.WebmailAddress;
            target.NotificationMp3Url = source.NotificationMp3Url;
            target.PublicCalendarId = source.PublicCalendarId;
            target.StaffOnlyLabel = source.StaffOnlyLabel;
            target.SeniorPastorName = source.SeniorPastorName;
            target.WelcomeSpeech = source.WelcomeSpeech;
            target.VisitorLabelWelcome = source.VisitorLabelWelcome;
            target.MinistryLogoFilePath = source.MinistryLogoFilePath;
            target.DatabaseServer = source.DatabaseServer;
            target.DatabaseName = source.DatabaseName;
            target.DatabaseUser = source.DatabaseUser;
            target.DatabasePassword = source.DatabasePassword;
            target.EmptyDatabaseCreated = source.EmptyDatabaseCreated;
            target.PendingAdminUserName = source.PendingAdminUserName;
            target.PendingAdminPasswordHash = source.PendingAdminPasswordHash;
            target.Campuses = source.Campuses ?? new List<ChurchCampus>();
        }
        /// <summary>
        /// Builds the message in three parts: database wording by profile kind and by whether the
        /// target changed, then whether the church is active, then a warning when a given logo file
        /// does not exist.
        /// </summary>
        private static string EditSavedMessage(ChurchTenant tenant, NormalizedChurchEdit edited, bool active)
        {
            string message = "Saved " + tenant.ChurchName + " (profile " + tenant.Id + "). ";
            if (tenant.Id == MelronorTenantId)
            {
                message += "The built-in MySQL user and password stayed in the program and were not written to the profile file. ";
            }
            else if (edited.DatabaseTargetChanged)
            {
                message += "MySQL for this church is " + tenant.DatabaseName + " on " + tenant.DatabaseServer
                    + ". The server or database name changed, so press Create Empty Database again before this church is used. ";
            }
            else
            {
                message += "MySQL for this church is " + tenant.DatabaseName + " on " + tenant.DatabaseServer
                    + ". Press Create Empty Database again if you changed the user or password. ";
            }
            message += active
                ? "This church is already the active church. Saving did not switch churches. Close a screen that is already open and open it again. The database follows the active church immediately."
                : "This church was not made active. Saving did not switch the database this computer opens.";
            if (edited.MinistryLogoFilePath.Length > 0 && !LogoFileExists(edited.MinistryLogoFilePath))
            {
                message += " The logo file was not found, so the header keeps its current picture until that file is there and Ministry Logo in App Settings is blank.";
            }
            return message;
        }
        /// <summary>
        /// Any exception from the check counts as not found.
        /// </summary>
        private static bool LogoFileExists(string path)
        {
            try
            {
                return File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }
        private static ChurchProfileSaveResult Fail(string message)
        {
            return new ChurchProfileSaveResult
            {
                Succeeded = false,
                Message = message,
            };
        }
        /// <summary>
        /// Cuts at the first space; a name with no space, or starting with one, is returned whole.
        /// </summary>
        private static string FirstWord(string churchName)
        {
            int space = churchName.IndexOf(' ');
            if (space <= 0)
            {
                return churchName;
            }
            return churchName.Substring(0, space);
        }
        private static string LettersAndDigits(string value)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char ch in value)
            {
                if (char.IsLetterOrDigit(ch))
                {
                    builder.Append(ch);
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// A zone counts as known when TimeZoneInfo.FindSystemTimeZoneById finds it on this
        /// machine, so the set of valid ids depends on the PC's time zone data. Blank ids and any
        /// lookup failure are refused.
        /// </summary>
        private static bool IsKnownTimeZone(string timeZoneId)
        {
            if (string.IsNullOrWhiteSpace(timeZoneId))
            {
                return false;
            }
            try
            {
                TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Null becomes empty, and each backslash becomes a forward slash.
        /// </summary>
        private static string ToForwardSlashes(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/');
        }
        /// <summary>
        /// The shape of church-tenants.json. ActiveTenantId starts at 1 for a file that lacks it.
        /// NoBuiltInChurch marks a PC that started without the built-in Melronor church.
        /// </summary>
        public sealed class ChurchTenantFile
        {
            public int ActiveTenantId { get; set; } = 1;
            public bool NoBuiltInChurch { get; set; }
            /// <summary>
            /// Load and import replace a null list with an empty one before use.
            /// </summary>
            public List<ChurchTenant> Tenants { get; set; } = new List<ChurchTenant>();
        }
    }
}
