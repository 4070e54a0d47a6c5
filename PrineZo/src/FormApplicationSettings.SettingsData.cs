using System.Windows.Forms;
using PrineZo.UI;
using Renci.SshNet;



namespace PrineZo
{
    /// <summary>
    /// The Application Settings form.
    /// </summary>
    public partial class FormApplicationSettings : Form
    {
        /// <summary>
        /// Flat payload of the application settings.
        /// </summary>
        public class SettingsData
        {
            /// <summary>
            /// This is a flat payload of public fields. Strings without an initializer start null,
            /// so readers have to allow for null as well as empty.
            /// </summary>
            public string MinistryName;
            public string MinistryAddress;
            public string MinistryCity;
            public string MinistryStateProvince;
            public string MinistryCountry;
            public string MinistryZipCode;
            public string MinistryPhone;
            public string MinistryEmail;
            public string FormNoticeEmail;
            public string MinistryWebsite;
            public string MinistryServiceTimes;
            public string MinistryStatementOfFaith;
            public string MinistryWhatWeBelieveUrl;

            public string DatabaseURL;
            public string DatabaseName;
            public string DatabaseUser;
            /// <summary>
            /// Passwords, keys and tokens sit in this same plain payload as the other settings.
            /// </summary>
            public string DatabasePassword;
            public string DatabaseSslMode;
            public string WordPressUsername;
            public string WordPressAppPassword;
            public string WebsiteDatabaseUser;
            public string WebsiteDatabaseHost;

            public string PathToPrayerRequestsPowerPoints;
            public string PathToAnnouncementsPowerPoints;
            public string PathToSermonPowerPoints;
            public string PathToSermonNotes;
            public string PathToCalendarWordDocuments;
            public string PathToMonthlyCalendarBackgrounds;
            public string PathToSermonPowerPointSlideBackground;
            public string PathToPrayerRequestPowerPointSlideBackground;
            public string ObsStudioPath;
            public string OpenLpPath;
            public string ObsWebSocketPassword;

            public string LiveStreamPptMailbox;
            public string LiveStreamPptMailboxPassword;

            // Camera preview.
            public string CameraKind;
            /// <summary>
            /// This address goes with the CameraKind above, and the user name, password and pin
            /// that follow belong to the same camera.
            /// </summary>
            public string CameraAddress;
            public string CameraUserName;
            public string CameraPassword;
            public string CameraCertificatePin;

            // Sound routing.
            public string SoundDeviceStaff;
            /// <summary>
            /// Each sound slot (staff, kiosk and calendar) holds its own device choice.
            /// </summary>
            public string SoundDeviceKiosk;
            public string SoundDeviceCalendar;

            // One-shot prompts, each shown once.
            public bool ExternalProgramsOfferDone = false;
            public bool OfficeComponentsWarningDone = false;

            public string SermonNotesEmailUrl;
            public string SermonNotesUserName;
            public string SermonNotesPassword;
            public string PrayerRequestsEmailUrl;
            public string PrayerRequestsUserName;
            public string PrayerRequestsPassword;

            public string MuxTokenID;
            public string MuxSecretKey;
            public string MuxPlaybackId;
            public string MuxIngestUrl;
            public string MuxStreamKey;

            public string YouTubeIngestUrl;
            public string YouTubeStreamKey;
            public string YouTubeWatchUrl;

            public string FacebookIngestUrl;
            public string FacebookStreamKey;
            public string FacebookWatchUrl;

            public string VimeoIngestUrl;
            public string VimeoStreamKey;
            public string VimeoWatchUrl;

            public string BrevoApiKey;

            public string TwilioAccountSid;
            public string TwilioAuthToken;
            public string TwilioFromPhoneNumber;
            public string TwilioStudioFlowSid;

            public string GoogleCalendarApiKey;

            public string VirtualKeyboardSize;
            public string UiLanguage;
            /// <summary>
            /// These three default to true, so a fresh settings payload has them on until someone
            /// turns them off.
            /// </summary>
            public bool ShareChurchPhoneWithSupport = true;
            public bool CheckForUpdatesAtStartup = true;
            public bool UseHardwareVideoAcceleration = true;
            /// <summary>
            /// This is the default port when none has been saved. It is kept as an int, and nothing
            /// here checks that it is a valid port number.
            /// </summary>
            public int PhonePagePort = 48231;
            public bool KioskMode = false;
            public bool StaffOfficePc = false;
            public bool KioskEditsNeedApproval = false;
            public string EmailErrorReports;
            public string SendErrorReportsToSupport;
            /// <summary>
            /// This starts as an empty string rather than null. Most other string fields here have
            /// no initializer and start null.
            /// </summary>
            public string SendErrorReportsTo = string.Empty;

            // Streaming platforms: a comma list of provider codes.
            public string EnabledStreamProviders = "Mux";
            /// <summary>
            /// The default matches the only provider in EnabledStreamProviders, so the active one
            /// starts in the enabled list.
            /// </summary>
            public string ActiveStreamProvider = "Mux";

            // On-screen keyboard and idle timeouts.
            public string AutoOnScreenKeyboard = string.Empty;
            /// <summary>
            /// These are Role=value pairs separated by semicolons, with one pair each for Member,
            /// Visitor, Staff, Pastor and Admin. The staff and admin roles get longer values than
            /// members and visitors.
            /// </summary>
            public string KioskRoleTimeouts = "Member=60;Visitor=60;Staff=180;Pastor=180;Admin=300";
            /// <summary>
            /// This is in seconds, while OfficeIdleMinutes below is in minutes. Keep the units
            /// apart when comparing them.
            /// </summary>
            public int KioskIdleWarningSeconds = 10;
            public int OfficeIdleMinutes = 60;
            public int OfficeIdleWarningSeconds = 60;

            public string MinistryLogoFilePath;
            public string MinistryMissionStatement;

            public string LabelPrinterLabelSize;
            public string LabelPrinterName;

            public bool VoiceEnabled;
            public string SelectedVoice;
            public string WindowsVoice;

            public string FacilitiesCalendarId;
            public string PublicCalendarId;

            public string XaiApiKey;
            /// <summary>
            /// This flag defaults to false, so check amounts are not read with the xAI key unless
            /// someone turns it on.
            /// </summary>
            public bool UseGrokVisionForCheckAmounts = false;

            // Monthly newsletter
            public string NewsletterMailFormat = "Both";
            public string NewsletterPostAuthor = string.Empty;
            public string NewsletterPostCategory = string.Empty;
            public string NewsletterDefaultPageUrl = string.Empty;
            public bool NotificationPrimary = true;

            // Always-on wall calendar
            public string WallCalendarDisplayId;
            /// <summary>
            /// These ints have no initializer, so they start at zero unless a saved value is
            /// loaded.
            /// </summary>
            public int WallCalendarIdleMinutes;
            public int WallCalendarRefreshMinutes;
            public bool WallCalendarWeekView = false;
            public bool WallCalendarStartWithPrineZo = false;
            public string WallCalendarWallpaperPath;
            public string WallCalendarWallpaperFit;
            /// <summary>
            /// The font name and theme start empty rather than null, unlike the wallpaper path and
            /// fit above.
            /// </summary>
            public string WallCalendarFontName = "";
            public int WallCalendarFontSize;
            public bool WallCalendarFontBold = false;
            public bool WallCalendarFontItalic = false;
            public string WallCalendarTheme = "";
            /// <summary>
            /// This is the only wall-calendar number with a non-zero default (70).
            /// </summary>
            public int WallCalendarOverlayOpacity = 70;
        }

        /// <summary>One row of the role picker.</summary>
        private sealed class RoleItem(string code, string label)
        {
            public string Code { get; } = code;
            public string Label { get; } = label;
            /// <summary>
            /// List boxes draw an item with ToString, so the picker shows Label while the selected
            /// item still carries Code.
            /// </summary>
            public override string ToString() => Label;
        }

        /// <summary>One row of a device pick-list: an id to store and the caption people read.</summary>
        private sealed class DevicePick(string id, string caption)
        {
            public string Id { get; } = id;
            public string Caption { get; } = caption;
            /// <summary>
            /// ToString returns the caption so the pick-list shows it, while Id stays on the item
            /// as the value to store.
            /// </summary>
            public override string ToString() => Caption;
        }

        /// <summary>One output device as the sound routing sees it.</summary>
        private sealed record SoundChoice(string Id, string Name)
        {
            /// <summary>
            /// Returning Name makes a list of these show only the device name. Record equality
            /// still compares both Id and Name.
            /// </summary>
            public override string ToString() => Name;
        }

        /// <summary>
        /// What to tell the user about the database settings, and whether to commit them.
        /// </summary>
        private enum DatabaseApplyNotice
        {
            /// <summary>Nothing has changed, so no notice is due at all.</summary>
            Unchanged,

            /// <summary>The new settings have been applied.</summary>
            Applied,

            /// <summary><i>Test connection</i> was pressed, and it succeeded.</summary>
            Tested,

            /// <summary>The settings work but their password did not, so the application is staying on the previous settings.</summary>
            Incomplete,

            /// <summary>The settings were changed without a password to go with them, so nothing was changed.</summary>
            PasswordRequired,

            /// <summary>The settings could not make a connection, so the application is staying on its previous settings.</summary>
            ConnectionFailed,

            /// <summary>The settings connected and were written, but the password could not be stored.</summary>
            CouldNotStore,

            /// <summary>The settings would not have made a connection, so they were declined and the application stays on its previous settings.</summary>
            Declined,
        }
    }
}
