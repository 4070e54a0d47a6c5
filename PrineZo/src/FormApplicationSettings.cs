/*
 * Holds the App Settings form's controls, its private state fields and a fixed block of help text,
 * and handles the Help button. Most members are control references or bool, int and other fields
 * with no initializer, so each starts as null, false or zero when the form object is constructed
 * and stays that way until something assigns it. The two pixel constants and the help string are
 * compile-time constants, so none of them can change while the program runs. The one method, run
 * on a Help click, hands the form itself, a window title, the help string and a topic name to a
 * general help display. Because the string is a constant, Help shows the same text on every click.
 * NAudio types hold a sound test player and its reader, and a CancellationTokenSource holds a way
 * to cancel a scripture test.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        /// <summary>
        /// A WinForms ComboBox reports SelectedIndex -1 and SelectedItem null while nothing is
        /// picked, so code that reads this box must handle the case where no device is chosen.
        /// </summary>
        private ComboBox _followDevice;
        private PresenterLevelMeter _followMeter;
        private Label _followSpeech;
        /// <summary>
        /// Like the device box above, it can have no selection, and then SelectedItem is null
        /// rather than a default choice.
        /// </summary>
        private ComboBox _followOverride;
        private Label _followResult;
        private PresenterFollowAudio _followListen;
        /// <summary>
        /// Like every bool field in this class that has no initializer, it starts false when the
        /// form object is constructed and changes only when code assigns it.
        /// </summary>
        private bool _followLoading;
        private RockCardPanel CardAutomaticUpdates;
        private RockToggle ToggleInstallUpdatesAfterHours;
        private Label LabelAutoUpdateFrom;
        /// <summary>
        /// It is separate from the To box below, so the control itself does not keep From earlier
        /// than To. Any order between the two has to be checked by code that reads both boxes.
        /// </summary>
        private ComboBox ComboBoxAutoUpdateFrom;
        private Label LabelAutoUpdateTo;
        /// <summary>
        /// SelectedIndex is -1 until an item is chosen, so reading Items at SelectedIndex without a
        /// check would throw ArgumentOutOfRangeException.
        /// </summary>
        private ComboBox ComboBoxAutoUpdateTo;
        private Label LabelAutoUpdateHelp;
        private Label LabelAutoUpdateStatus;
        private Label LabelUpdateAvailableNote;
        private RockCardPanel GroupBoxNetworkCamera;
        private Label LabelCameraAddress;
        private TextBox TextBoxCameraAddress;
        private Label LabelCameraUserName;
        private TextBox TextBoxCameraUserName;
        private Label LabelCameraPassword;
        private TextBox TextBoxCameraPassword;
        private RockPillButton ButtonShowCameraPassword;
        private RockPillButton ButtonTestCameraConnection;
        private RockPillButton ButtonShowCameraSetupSteps;
        private Label LabelCameraStatus;
        private Label LabelCameraHelp;
        /// <summary>
        /// It is a plain bool, not an interlocked or locked value, so it is only meaningful when it
        /// is read and written on the UI thread.
        /// </summary>
        private bool _cameraTestRunning;

        private TextBox _ccliLicense;
        private ComboBox _ccliFont;
        /// <summary>
        /// A TextBox holds text only and does no number check of its own, so a value typed here has
        /// to be parsed before it can be used as a number. For example, "12a" fails int.TryParse,
        /// which then yields 0.
        /// </summary>
        private TextBox _ccliPoints;
        /// <summary>
        /// Like the points box, it is text, so a blank or non-numeric entry has to be handled at
        /// parse time rather than by the control.
        /// </summary>
        private TextBox _ccliOutlineWidth;
        private TextBox _ccliSpacing;
        private RockToggle _ccliBold;
        private RockToggle _ccliOutline;
        private RockToggle _ccliShadow;
        private Label _ccliStatus;
        /// <summary>
        /// A TabPage shows nothing until it is added to a TabControl's TabPages, and a hidden tab
        /// has to be removed from that collection, because TabPage.Visible does not hide the tab
        /// header.
        /// </summary>
        private TabPage TabPageCensus;
        private TextBox TextBoxCensusKey;
        private Label LabelCensusStatus;
        private RockCardPanel CardChurchMailbox;
        private Label LabelChurchMailbox;
        private TextBox TextBoxChurchMailbox;
        private Label LabelChurchMailboxPassword;
        private TextBox TextBoxChurchMailboxPassword;
        private RockPillButton ButtonShowChurchMailboxPassword;
        private RockPillButton ButtonTestFormsSignIn;
        private RockPillButton ButtonTestChurchSignIn;
        private Label LabelFormsSignInResult;
        private Label LabelChurchSignInResult;
        private Label LabelChurchMailboxReadOnly;
        /// <summary>
        /// It starts false, so any check of it before the first assignment sees false.
        /// </summary>
        private bool _layingOutMail;

        /// <summary>
        /// When nothing is picked, SelectedIndex is -1, so a day read from it needs a fallback for
        /// the no-selection case.
        /// </summary>
        private ComboBox _classScheduleDay;
        /// <summary>
        /// DateTimePicker.Value is always a DateTime and is kept between MinDate and MaxDate.
        /// Assigning a value outside that range throws ArgumentOutOfRangeException.
        /// </summary>
        private DateTimePicker _classScheduleStart;
        /// <summary>
        /// The start and end pickers are independent controls, so nothing in them stops an end time
        /// earlier than the start time. Any such order has to be checked where both values are
        /// read.
        /// </summary>
        private DateTimePicker _classScheduleEnd;
        /// <summary>
        /// This width and ClearSavedGap below are pixel constants, so changing one moves every
        /// control that is placed with it.
        /// </summary>
        private const int ClearSavedWidth = 120;
        /// <summary>
        /// A const is copied into each place that uses it when the code is compiled, so a change
        /// here takes effect only after a rebuild.
        /// </summary>
        private const int ClearSavedGap = 6;

        private bool _clerkSettingsLoadedOnce;
        private bool _trackEmailReady;

        private bool _showingCheckReading;

        /// <summary>
        /// A reference field with no initializer, so it is null until assigned, and a member call
        /// on it before then throws NullReferenceException.
        /// </summary>
        private FormsMailboxPasswordSave _formsMailboxPasswordSave;
        private System.Windows.Forms.Label LabelFormNoticeEmail;
        private bool _bindingLanguage;
        private System.Windows.Forms.TextBox TextBoxFormNoticeEmail;
        private System.Windows.Forms.TextBox TextBoxBrevoTestEmail;

        /// <summary>
        /// The keys are strings and the values are boxed objects. With the default comparer, a
        /// lookup must use the same key spelling, including case, that was used when the value was
        /// stored.
        /// </summary>
        private Dictionary<string, object> _valuesAtFormLoad;
        /// <summary>
        /// Held as one const so the concatenation is folded at compile time into a single string.
        /// Paragraphs are split with \r\n because a multiline Windows Forms TextBox breaks lines
        /// only on CRLF. Keep this text matching the tab and button names on the screen, because
        /// the help names them so an administrator can find a setting.
        /// </summary>
        private const string AppSettingsHelpText =
            "App Settings\r\n\r\n" +
            "App Settings is only for an administrator. Treat passwords, keys, and the " +
            "database password as private. Password, key, and token boxes are dotted. " +
            "Press the eye beside a box to read it, then press the eye again to hide it. " +
            "This help names the groups so you can find a setting. It does not tell you " +
            "what to type into a vendor account.\r\n\r\n" +
            "App Settings is arranged in tabs: Ministry, Accounts, Stream, Files, Kiosk, " +
            "Tools, and Diagnostics.\r\n" +
            "Save Settings stores the settings on this computer. Close leaves the screen. " +
            "Help is the red button on the bottom bar.\r\n" +
            "Tools has Features, Wall Calendar, Voice Interface, Label Printer, Enter License, " +
            "Media Library, Import from CSV, New Church, Edit Church, Use Built-in Church, and " +
            "Create Empty Database. Import from CSV asks what you are importing, then reads a CSV. " +
            "Save the workbook from Excel as CSV UTF-8, one sheet per file. Check the mapping, preview, " +
            "then import. A match starts as Skip until you choose for that row. Import never deletes " +
            "anyone. Sermon archive has no table, so that type cannot be imported.\r\n" +
            "New Church saves another church profile (name, time zone, campuses, an administrator, and that " +
            "church's MySQL server, database name, user, and password). The built-in church stays the one " +
            "LorleVel™ opens unless you turn on Open this church on this PC after restart. Save Church does " +
            "not create a database and does not change another church's MySQL server, database, user, or " +
            "password. On the Database tab, This PC, Church's own server, and Hosted by LorleVel™ are the " +
            "three choices. This PC fills this new church's boxes. It does not point Maple Ridge at that database. " +
            "Hosted by LorleVel™ starts sign-up, fills the boxes, and does not switch the church already in use. " +
            "Create Empty Database, in New Church or on this screen, creates that church's database, builds the " +
            "tables, and adds the administrator. It does not change the built-in database. Use Built-in Church " +
            "makes that original church active again. The next screen that loads data uses that church. Close " +
            "People and open it again.\r\n" +
            "Edit Church changes a church that is already saved, including the built-in church, without making it " +
            "the active church. You can change the website, mail host and mailbox addresses, campuses, and logo " +
            "path. Database shows the MySQL server, database name, and user. The password box is dotted. On the " +
            "built-in church, Save opens the saved server again if a database on this PC had been chosen for " +
            "Maple Ridge. The password is not written into the profile file. For any other church, you can correct the " +
            "MySQL server, database, user, and password, then press Create Empty Database again. The built-in " +
            "mailbox password is not copied to another church.\r\n" +
            "Load Saved reads the settings LorleVel™ already stored on this computer. Load From File and Save " +
            "To File copy the settings to a file you choose. Load From File also applies the database server, " +
            "database name, user, password, and SSL from that file, stores the password on this computer, and " +
            "opens that database. An administrator can type those same database fields under Accounts, on " +
            "Database. Test Connection checks them. Use this connection, or Save Settings, stores the password on " +
            "this computer and opens that database. Choose where the database is kept… opens This PC, Church's " +
            "own server, and Hosted by LorleVel™. Choosing Hosted by LorleVel™ offers Start a new, empty hosted " +
            "database and Move this database to LorleVel™ Hosting…. A switch asks first. The database you leave " +
            "is not deleted. The move copies every table, checks that each table has the same number of rows, and " +
            "switches only after you confirm. The original database is not changed. The database already installed " +
            "on this PC is left in place.\r\n\r\n" +
            "Ministry Information is what Contact Us shows, and what prints at the top of an expense report when " +
            "the name is filled in. The fields are Name, Address, City, State/Region, ZIP, Country, Phone, Email, " +
            "Website, Service times, What we believe, What we believe URL, Mission Stmnt, and Ministry Logo. Share " +
            "our church phone number with LorleVel™ Support so they recognize our calls is checked unless you " +
            "clear it. Save Settings keeps that choice. When it is checked, LorleVel™ can send the church phone " +
            "with a license activation so Support recognizes the call. When it is clear, the phone is not sent. " +
            "The church name on the license is still sent. No member or ministry list is sent. Website is a link " +
            "when that box has an address. What we believe is a link when What we believe URL has an address. A " +
            "blank address leaves that label as plain text.\r\n\r\n" +
            "AI Services, under Accounts, has the API key, Dictation, AI features, and Use AI to read checks. " +
            "The switch stays off until that key has a value. When Amount is blank, this reading uses the courtesy " +
            "box and the written dollars line. When Amount is known, the same switch sends the memo line so a " +
            "fund split can fill the fund rows. The rest of the check is not sent. You can record gifts with the switch off. The same key creates announcement slide artwork (Grok Imagine) " +
            "and the sermon pictures on Save Stream To Website. xAI bills the church directly at xAI's rates. " +
            "LorleVel™ does not add a charge.\r\n\r\n" +
            "AI Services has Dictation (speech in). Windows speech is the usual choice. Selected AI provider sends the " +
            "recording with the church key. If that call fails, or no key is saved, LorleVel™ uses Windows speech " +
            "and says so. Every microphone uses that choice, including Ask LorleVel™, Voice Interface, Record " +
            "Message, and the on-screen keyboard Mic. Annunciation (speech out) is the next list and is not tied to " +
            "Dictation. Downloaded voices (Piper) with en_US-amy-medium is the default. " +
            "Windows speech speaks with a Windows voice, picked on Voice Support. Downloaded voices (Piper) speak on this " +
            "computer with the voice picked on Voice Support and are not billed. Selected AI provider speaks " +
            "announcements when that provider can speak and a key is saved. If that call fails, no key is saved, or " +
            "the provider cannot speak, LorleVel™ uses Windows speech and says so. Annunciate Help, Speak, and notification " +
            "voice use Annunciation (speech out). They do not follow Dictation.\r\n\r\n" +
            "Voice Interface turns voice assist on or off and picks a voice. The voice form has Enable Voice, Speak, Start Listening, Clear, and Close.\r\n" +
            "Label Printer sets Printer Name. Print Test Label prints one label. Visitor labels and child check-in " +
            "labels use this printer. Reset Printer is on that same screen.\r\n" +
            "The Kiosk tab has Virtual Keyboard, Kiosk Mode, and This PC's displays. Virtual Keyboard is the size of the on-screen keyboard. Kiosk Mode controls whether the Windows touch keyboard " +
            "is brought up with each screen. A line says Applies only on PCs set up as a kiosk. Member, Visitor, Staff, Pastor, and Admin each have a time in seconds. Newsletter post author, category, and the default page address stay on the Kiosk tab. This PC is a staff office PC, " +
            "the office sign-out minutes, and the office Still there countdown are on Accounts, Sign-in security, in Website sign-in codes, " +
            "under Office sign-out. The switch is off until you check it. Office sign-out is in minutes. Zero is Off. " +
            "Save second-step secret, Show second-step secret, Send sign-in code key to website, and Check website sign-in code key " +
            "are in that same Website sign-in codes group.\r\n" +
            "The Diagnostics tab is last. View Log opens today's log in Notepad. Open Log Folder opens the Logs " +
            "folder. When today has no log yet, View Log says so. Use hardware video acceleration plays video with the graphics card. " +
            "Leave it on unless a graphics reset made the picture fail. Save Settings keeps that choice.\r\n\r\n" +
            "File Paths is where generated files are kept: Monthly Calendar Documents, Monthly Calendar Background Images, Sermon " +
            "Notes, Sermon PowerPoints, Sermon PowerPoint Background Image, Announcements PowerPoints, Prayer Requests " +
            "PowerPoints, and Prayer Requests Background Image. When those boxes are still blank, LorleVel™ fills them from the templates installed with the program.\r\n\r\n" +
            "Live programs is on the Files tab: OBS Studio, OpenLP, and the OBS WebSocket password. LorleVel™ does not install OBS or OpenLP. The password is the one set in OBS 28 or later under " +
            "Tools, WebSocket Server Settings. Leave it blank when OBS has no password.\r\n\r\n" +
            "The Mail tab has two cards. Forms mailbox is the forms address, its password, IMAP host, IMAP " +
            "port, and Notification PIN. Church mailbox is the address staff also read. Leave that address blank to use Ministry Email. Its password is saved on this PC. Test sign-in on each card shows success or the server's reply and does not mark mail as read. " +
            "Website form pages is on the WordPress tab: Sermon Notes form page and Prayer Requests form page. " +
            "Leave a box blank to use the church's own page. One mailbox named lorlevel@ and the church domain receives sermon, prayer, and notification mail. Leave the password and PIN blank to keep a value already saved. " +
            "Sync to website sends only the address. Sermon Notes Fill Out Form and Prayer Requests Read Emails use these.\r\n\r\n" +
            "Backups is the button on the Database tab. It opens one screen with Database, Website, and Put a copy " +
            "back. Database keeps the church database in any mix of Backblaze, a USB drive, a folder on this PC, " +
            "and the church network. The usual counts are 7 daily, 4 weekly, and 12 monthly. Website keeps the older " +
            "saved files, the website files, and the website database. The backup password and confirm password are " +
            "at the top of Website, once, for those three. Remember backup password on this PC stores that password " +
            "for this Windows user. Scheduled backups use it with nobody at the keyboard. LorleVel data, Website " +
            "files, and Website database each have On, a schedule, how many copies to keep, and destination folders. " +
            "Each folder has a large switch. A folder with the switch on receives a copy. A missing folder is " +
            "skipped. The other folders still receive a copy. Back up now for LorleVel data uses the password at the " +
            "top and writes an encrypted file you can open on another PC. Back up now for website files or the " +
            "website database asks for the password and the password again. The eye shows or hides what you typed. " +
            "The backup starts when you press Start. LorleVel checks the church website first. Website backup " +
            "needs the LorleVel plugin 1.1.7 or newer. When that plugin is missing or older, the window says this " +
            "website needs the LorleVel plugin updated. When the website has the free WordPress.org edition of the " +
            "LorleVel plugin, the window says this website has the free WordPress.org edition of the LorleVel " +
            "plugin. Website backup needs the full LorleVel plugin from plugins.example. A bar shows the work. Cancel " +
            "stops it and does not keep a partial file. Help is just left of Cancel. A problem is written in the log on this PC " +
            "and is not emailed to Support. Daily, Weekly, and Monthly choose how many of each to keep. The newest " +
            "good backup stays. View backup log lists each backup, restore, removal of an old file, and copy. " +
            "Filter by result or location, and export a CSV file. The log keeps 12 months on this PC and in " +
            "the database when the database can be reached. The backup password is not written in the log. " +
            "Website files can be wp-content or the full site. A full site backup includes wp-config.php. " +
            "The website database is the WordPress database. Either one can also run with each database backup. " +
            "Test website connection is not a backup. LorleVel™ does not restore the website. Write the password down. " +
            "Another PC cannot open the file without it. Forget saved password removes it from this PC. The backup " +
            "password is not written in a settings file. Restore asks for the backup password and an administrator " +
            "sign-in. Put a copy back lists copies from the places that are on. Choose a saved file opens an older " +
            ".swbak file. Putting a copy back, or restoring into the database this PC opens now, saves a fresh copy first.\r\n" +
            "Database LorleVel™ opens is on the Accounts tab: MySQL server, database name, user, and a dotted password. Those boxes are the connection the active church is using right now. They are not a second connection. Save Settings does not change them. Edit " +
            "Church shows the same connection. A database installed on this PC for another church does not replace Maple Ridge's saved server.\r\n" +
            "Website WordPress Information is User Name and App Password. Live Stream Save Stream To Website and announcement upload use the " +
            "website connection.\r\n\r\n" +
            "Services this ministry uses lists MUX.com, YouTube, Facebook, and Vimeo. Check each service the ministry will send to. Active streaming service, above those tabs, is the one OBS sends. OBS Studio has one stream output, so a second service is not sent at the same time. When only one service is checked, that service is selected and the list cannot be changed. The same list is on Live Stream, above Start Streaming, so a Sunday switch does not require this screen. When this list changes, when Live Stream connects to OBS, and again before Start Streaming, LorleVel™ compares the server address and stream key in OBS with the active service. When they differ, and a stream key is saved, LorleVel™ writes them into OBS and the status says OBS updated to that service. The stream key is not shown. When OBS is already streaming, LorleVel™ does not change it. A blank stream key leaves OBS as it is.\r\n" +
            "MUX.com Streaming Information is Token ID, Token Secret, Playback ID, Server URL, and Stream Key. The server address is already filled in. The stream key stays saved. Leave the stream key blank only when OBS is already pointed at that service. YouTube, Facebook, and Vimeo each have Server URL, Stream Key, and Watch page. Save Stream To Website and the viewer count use Token ID and Token Secret when MUX.com is the active service. " +
            "Monitor Stream opens the player for Playback ID when MUX.com is active, and the watch page when another service is active. " +
            "LorleVel™ does not create the YouTube broadcast, the Facebook live video, or the Vimeo event.\r\n" +
            "AI Services is a tab under Accounts, not under Stream. It holds the API key, in the group xAI (Grok) API. AI features picks the provider and turns Help, check reading, and images on or off. The same key is used for the features that are on. Use AI to read checks is on this same tab.\r\n" +
            "Brevo is API Key. Notification email uses it. Email error reports is on unless you turn it off. When it is off, the local log is the only copy. Send error reports to LorleVel™ support is on unless you turn it off. When it is on, the report goes to support. Send error reports to, on the Diagnostics tab, is the only church copy. A blank box sends no church copy. When the support switch is off, only that address receives the report. Prayer request text, member names, phone numbers, email addresses, street addresses, passwords, connection strings, and server addresses are removed. The church name, version, screen, exception type, and stack trace stay. The same switch is a step in first-run setup and in Guided Setup, before Features.\r\n" +
            "Twilio is Account SID, Auth Token, From, and Flow SID. Text and voice use Account SID, Auth Token, and From. Voice also uses Flow SID.\r\n" +
            "Notifications, on the Accounts tab next to Brevo and Twilio, names the one PC that watches the forms " +
            "mailbox. This PC watches the forms mailbox is on only for that one PC. The line under the switch names " +
            "that PC and its last check-in. When no PC is watching, the line says No PC is watching the forms " +
            "mailbox. Turning the switch on makes this PC the one that watches, unless another PC checked in " +
            "recently. Turning it off while Notifications is on asks you to confirm, so the mailbox is not left " +
            "with nobody watching. A PC that has not checked in for 45 minutes can be replaced. LorleVel™ checks in " +
            "about every 15 minutes while that PC is running. When Notifications is turned off in Features, the " +
            "mailbox is not watched and LorleVel™ does not ask.\r\n" +
            "Google Calendar is API Key. Monthly Calendar uses that key to read the public calendar. Adding and changing " +
            "reservations still uses Authorize Google Calendar and the Desktop client file on Manage Facilities.\r\n" +
            "When the MUX.com, Brevo, Twilio, or Google Calendar boxes are still blank, the built-in church shows and uses " +
            "the values it used before those boxes existed. A box that already has something saved is left as it is. Another church does not receive the built-in church's values.";

        /// <summary>
        /// The signature matches EventHandler, so the method can be attached to a control's Click
        /// event. Neither sender nor e is read.
        /// </summary>
        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            // The text passed is the compile-time constant above, so changing what Help shows
            // means editing that constant and rebuilding. Nothing is loaded at run time.
            PrineZo.HelpForms.FormGeneralHelp.Show(this, "App Settings Help", AppSettingsHelpText, "App Settings", null, null);
        }

        /// <summary>
        /// All five fields are declared in one statement and share the TextBox type.
        /// </summary>
        private TextBox _kioskMember, _kioskVisitor, _kioskStaff, _kioskPastor, _kioskAdmin;
        private TextBox _kioskWarning;
        /// <summary>
        /// CheckBox.Checked reports only true or false. A third Indeterminate state appears in
        /// CheckState only when ThreeState is turned on.
        /// </summary>
        private CheckBox _staffOfficePc;
        private RockToggle _autoKeyboard;
        private bool _showingAutoKeyboard;
        /// <summary>
        /// Held as text, so a minutes value has to be parsed, and input such as blank or letters
        /// has to be handled by the code that reads it.
        /// </summary>
        private TextBox _officeMinutes;
        private TextBox _officeWarning;
        /// <summary>
        /// Unlike the RockToggle fields nearby, this is a standard WinForms CheckBox, so its state
        /// is read through Checked or CheckState.
        /// </summary>
        private CheckBox _kioskApproval;
        private TextBox _newsletterAuthor;
        private TextBox _newsletterCategory;
        private TextBox _newsletterPageUrl;

        private TextBox _secondStepSecret;

        private TextBox _websiteDbUser;
        private TextBox _websiteDbHost;
        private TextBox _websiteGrantCommands;
        private Label _websiteIncluded;
        /// <summary>
        /// A LinkLabel raises LinkClicked when its link area is pressed, and the handler gets
        /// LinkLabelLinkClickedEventArgs naming which link was hit.
        /// </summary>
        private LinkLabel _websiteLearnMore;

        private Button _websiteDashboard;

        /// <summary>
        /// Public, so other classes can read or replace the settings object this form works on.
        /// </summary>
        public SettingsData UserSettings;

        private bool _shownDatabasePasswordSaved;

        private bool _fillingDatabase;

        private bool _sslChosenByAdmin;
        private bool _databaseConnectionBusy;

        /// <summary>
        /// A reference field with no initializer, so it is null until assigned, and any comparison
        /// with it has to treat null as nothing applied yet.
        /// </summary>
        private DatabaseLogin _lastAppliedDatabase;

        private Label _formsMailboxHint;
        private bool _formsHintWired;

        private bool _fillingKeyboardChoices;
        private bool _showingNotificationWatcher;
        private bool _showingCloudSwitch;
        /// <summary>
        /// Initialized at construction, so the field is never null before its first assignment, and
        /// calls such as Equals or Length on it do not throw at that point.
        /// </summary>
        private string _cloudProbeToken = string.Empty;

        private bool _fillingStreamChoices;
        private bool _screenshotChoicesHeld;
        private bool _heldMux;
        private bool _heldYouTube;
        private bool _heldFacebook;
        private bool _heldVimeo;
        private bool _heldGrok;
        private bool _streamTabHomeSaved;
        /// <summary>
        /// System.Drawing.Point is a value type, so an unassigned field reads as (0, 0). The Point
        /// itself cannot show whether a position was ever stored or is simply the origin.
        /// </summary>
        private System.Drawing.Point _streamTabHome;
        /// <summary>
        /// An int field with no initializer starts at 0, so a height read before it is assigned is
        /// zero pixels.
        /// </summary>
        private int _streamTabHomeHeight;
        private bool _connectionMasked;

        /// <summary>
        /// IContainer keeps a list of IComponent objects, and disposing the container disposes each
        /// component it holds.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelLanguage;
        private ComboBox ComboBoxUiLanguage;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockTabControl TabsSettings;
        private TabPage TabPageChurch;
        private RockCardPanel GrouBoxMinistryInformation;
        private Label label6;
        private TextBox TextBoxMinistryName;
        private Label label2;
        private TextBox TextBoxMinistryAddress;
        private Label label68;
        private TextBox TextBoxMinistryCity;
        private Label label69;
        /// <summary>
        /// Reading Text gives whatever is typed or shown, while SelectedItem stays null for typed
        /// text that matches no list item when the style allows typing.
        /// </summary>
        private ComboBox ComboBoxMinistryStateProvince;
        private Label label70;
        private TextBox TextBoxMinistryZipCode;
        private Label label79;
        private ComboBox ComboBoxMinistryCountry;
        private Label label3;
        private TextBox TextBoxMinistryPhone;
        private RockToggle CheckBoxShareChurchPhone;
        private Label label4;
        private TextBox TextBoxMinistryEmail;
        private Label LabelSeniorPastor;
        private TextBox TextBoxSeniorPastor;
        private LinkLabel label8;
        private TextBox TextBoxMinistryWebsite;
        private Label LabelMinistryServiceTimes;
        private TextBox TextBoxMinistryServiceTimes;
        private Label LabelMinistryWhatWeBelieveUrl;
        private TextBox TextBoxMinistryWhatWeBelieveUrl;
        private LinkLabel LabelMinistryStatementOfFaith;
        private TextBox TextBoxMinistryStatementOfFaith;
        private Label label83;
        private TextBox TextBoxMinistryMissionStatement;
        private Label label82;
        /// <summary>
        /// Setting PictureBox.Image does not dispose the Image it replaces, so an old image has to
        /// be disposed by the code that created it, or its memory and any file handle stay held.
        /// </summary>
        private PictureBox PictureBoxMinistryLogo;
        private TabPage TabPageAccounts;
        private RockTabControl TabsAccounts;
        private TabPage TabPageDatabase;
        private RockCardPanel groupBox1;
        private Label label12;
        private TextBox TextBoxDatabaseURL;
        private Label label11;
        private TextBox TextBoxDatabaseName;
        private Label label10;
        private TextBox TextBoxDatabaseUser;
        private Label label5;
        /// <summary>
        /// PasswordChar and UseSystemPasswordChar hide the characters only on screen. Text still
        /// returns the full typed value to code.
        /// </summary>
        private TextBox TextBoxDatabasePassword;
        private RockPillButton ButtonShowDatabasePassword;
        private Label LabelDatabaseSsl;
        /// <summary>
        /// A ComboBox in DropDownList style allows only listed items, while other styles let free
        /// text through Text, so reading this box depends on its DropDownStyle.
        /// </summary>
        private ComboBox ComboBoxDatabaseSsl;
        private RockPillButton ButtonTestDatabase;
        private RockPillButton ButtonUseConnection;
        private RockPillButton ButtonChooseDatabase;
        private RockPillButton ButtonMemberFieldKey;
        private RockPillButton ButtonDatabaseCopies;
        private TabPage TabPageWordPress;
        private RockCardPanel CardWebsiteFormPages;
        private RockCardPanel groupBox2;
        private Label label15;
        private TextBox TextBoxWordPressUsername;
        private Label label14;
        private TextBox TextBoxWordPressAppPassword;
        private RockPillButton ButtonShowWordPressAppPassword;
        private TabPage TabPageMail;
        private RockCardPanel groupBox4;
        private Label label24;
        private TextBox TextBoxSermonNotesEmailUrl;
        private Label label23;
        private TextBox TextBoxFormsMailbox;
        private RockPillButton ButtonSyncFormsMailbox;
        private Label label77;
        private TextBox TextBoxFormsMailboxPassword;
        private RockPillButton ButtonShowFormsMailboxPassword;
        private Label label22;
        private TextBox TextBoxPrayerRequestsEmailUrl;
        private Label label21;
        private TextBox TextBoxFormsImapHost;
        private Label LabelWebmailAddress;
        private TextBox TextBoxWebmailAddress;
        private Label label78;
        /// <summary>
        /// A port typed here is text, so it has to be parsed and range-checked by the code that
        /// reads it. For example, "993" parses to 993, but "99x" fails int.TryParse.
        /// </summary>
        private TextBox TextBoxFormsImapPort;
        private Label LabelNotificationPin;
        /// <summary>
        /// Being a TextBox, it shows the PIN in plain text unless PasswordChar or
        /// UseSystemPasswordChar is set on it.
        /// </summary>
        private TextBox TextBoxNotificationPin;
        private RockPillButton ButtonShowNotificationPin;
        private TabPage TabPageTwilio;
        private RockCardPanel GroupBoxTwilio;
        private Label LabelTwilioAccountSid;
        private TextBox TextBoxTwilioAccountSid;
        private RockPillButton ButtonShowTwilioAccountSid;
        private Label LabelTwilioAuthToken;
        private TextBox TextBoxTwilioAuthToken;
        private RockPillButton ButtonShowTwilioAuthToken;
        private Label LabelTwilioFrom;
        private TextBox TextBoxTwilioFromPhoneNumber;
        private RockPillButton ButtonShowTwilioFromPhoneNumber;
        private Label LabelTwilioStudioFlowSid;
        private TextBox TextBoxTwilioStudioFlowSid;
        private RockPillButton ButtonShowTwilioStudioFlowSid;
        private TabPage TabPageBrevo;
        private RockCardPanel GroupBoxBrevo;
        private Label LabelBrevoApiKey;
        private TextBox TextBoxBrevoApiKey;
        private RockPillButton ButtonShowBrevoApiKey;
        private RockToggle CheckBoxEmailErrorReports;
        private RockToggle CheckBoxSendErrorReportsToSupport;
        private RockToggle CheckBoxTrackEmail;
        private Label LabelTrackEmailNote;
        private TabPage TabPageNotifications;
        private RockCardPanel GroupBoxNotifications;
        private Label LabelNotificationPrimary;
        private RockToggle CheckBoxNotificationPrimary;
        private RockPillButton ButtonOpenOverdueAlerts;
        private Label LabelCloudNotifications;
        private RockToggle CheckBoxCloudNotifications;
        private RockPillButton ButtonCheckCloudDatabase;
        private Label LabelCloudNotificationStatus;
        private Label LabelNotificationWatcherStatus;
        private TabPage TabPageGoogle;
        private RockCardPanel GroupBoxGoogleCalendar;
        private Label LabelGoogleCalendarApiKey;
        private TextBox TextBoxGoogleCalendarApiKey;
        private RockPillButton ButtonShowGoogleCalendarApiKey;
        private TabPage TabPageOfferingSettings;
        private TabPage TabPageOffering;
        private RockCardPanel GroupBoxGrokAmountOcr;
        private RockCardPanel GroupBoxStripeGiving;
        private Label LabelStripeFee;
        private Label LabelStripeMerchant;
        private Label LabelStripeGross;
        private RockPillButton ButtonStripeGivingSetup;
        private RockPillButton ButtonStripeGivingExport;
        private RockToggle CheckBoxUseGrokVisionForCheckAmounts;
        private Label LabelOfferingXaiNote;
        private TabPage TabPageStream;
        private Panel PanelStream;
        private Label LabelStreamServices;
        private RockToggle CheckBoxStreamMux;
        private RockToggle CheckBoxStreamYouTube;
        private RockToggle CheckBoxStreamFacebook;
        private RockToggle CheckBoxStreamVimeo;
        private Label LabelActiveStreamService;
        /// <summary>
        /// When the list is empty or nothing is picked, SelectedIndex is -1 and SelectedItem is
        /// null.
        /// </summary>
        private ComboBox ComboBoxActiveStreamProvider;
        private Label LabelObsSyncStatus;
        /// <summary>
        /// The tabs on a TabControl follow the order of TabPages, and SelectedIndex is -1 only when
        /// the control has no pages.
        /// </summary>
        private RockTabControl tabControl1;
        private TabPage TabPageMuxCom;
        private RockCardPanel groupBox5;
        private Label LabelMuxIngestUrl;
        private TextBox TextBoxMuxIngestUrl;
        private Label LabelMuxStreamKey;
        private TextBox TextBoxMuxStreamKey;
        private RockPillButton ButtonShowMuxStreamKey;
        private Label LabelMuxPlaybackId;
        private TextBox TextBoxMuxPlaybackId;
        private Label label31;
        private TextBox TextBoxMuxTokenID;
        private RockPillButton ButtonShowMuxTokenID;
        private Label label30;
        private TextBox TextBoxMuxSecretKey;
        private RockPillButton ButtonShowMuxSecretKey;
        private RockPillButton ButtonTestMuxViewers;
        private TabPage TabPageYouTube;
        private RockCardPanel GroupBoxYouTube;
        private Label LabelYouTubeIngestUrl;
        private TextBox TextBoxYouTubeIngestUrl;
        private Label LabelYouTubeStreamKey;
        private TextBox TextBoxYouTubeStreamKey;
        private RockPillButton ButtonShowYouTubeStreamKey;
        private Label LabelYouTubeWatchUrl;
        private TextBox TextBoxYouTubeWatchUrl;
        /// <summary>
        /// Clicking the link does not open anything by itself. A LinkLabel only raises LinkClicked,
        /// and a handler has to act on it.
        /// </summary>
        private LinkLabel LinkLabelYouTube;
        private Label LabelYouTubeHelp;
        private TabPage TabPageFacebook;
        private RockCardPanel GroupBoxFacebook;
        private Label LabelFacebookIngestUrl;
        private TextBox TextBoxFacebookIngestUrl;
        private Label LabelFacebookStreamKey;
        private TextBox TextBoxFacebookStreamKey;
        private RockPillButton ButtonShowFacebookStreamKey;
        private Label LabelFacebookWatchUrl;
        private TextBox TextBoxFacebookWatchUrl;
        private LinkLabel LinkLabelFacebook;
        private Label LabelFacebookHelp;
        private TabPage TabPageVimeo;
        private RockCardPanel GroupBoxVimeo;
        private Label LabelVimeoIngestUrl;
        private TextBox TextBoxVimeoIngestUrl;
        private Label LabelVimeoStreamKey;
        private TextBox TextBoxVimeoStreamKey;
        private RockPillButton ButtonShowVimeoStreamKey;
        private Label LabelVimeoWatchUrl;
        private TextBox TextBoxVimeoWatchUrl;
        private LinkLabel LinkLabelVimeo;
        private Label LabelVimeoHelp;
        private RockCardPanel GroupBoxXai;
        private Label LabelXaiApiKey;
        private TextBox TextBoxXaiApiKey;
        private RockPillButton ButtonShowXaiApiKey;
        private RockPillButton ButtonTestXaiApiKey;
        private Label LabelXaiModel;
        /// <summary>
        /// Text from a TextBox can carry leading or trailing spaces, so a value such as a model
        /// name is taken exactly as typed unless it is trimmed.
        /// </summary>
        private TextBox TextBoxXaiModel;
        private Label LabelGrokAmountOcrHelp;
        private Label LabelDictation;
        /// <summary>
        /// SelectedIndex is -1 until an entry is chosen, so code reading the chosen engine needs a
        /// fallback for no selection.
        /// </summary>
        private ComboBox ComboBoxDictationEngine;
        private Label LabelAnnouncementEngine;
        private ComboBox ComboBoxAnnouncementEngine;
        private RockPillButton ButtonAiFeatures;
        private TabPage TabPageFiles;
        private Panel PanelFiles;
        private RockCardPanel GroupBoxLivePrograms;
        private Label LabelObsStudioPath;
        private TextBox TextBoxObsStudioPath;
        private Label LabelOpenLpPath;
        private TextBox TextBoxOpenLpPath;
        private Label LabelObsWebSocketPassword;
        private TextBox TextBoxObsWebSocketPassword;
        private RockPillButton ButtonShowObsWebSocketPassword;
        private Label LabelObsWebSocketPasswordHelp;
        private RockCardPanel groupBox3;
        private Label label1;
        private TextBox TextBoxPathToCalendarWordDocuments;
        private Label label71;
        private TextBox TextBoxPathToMonthlyCalendarBackgrounds;
        private Label label13;
        private TextBox TextBoxPathToSermonNotes;
        private Label label16;
        private TextBox TextBoxPathToSermonPowerPoints;
        private Label label19;
        private TextBox TextBoxPathToSermonPowerPointSlideBackground;
        private Label label17;
        private TextBox TextBoxPathToAnnouncementsPowerPoints;
        private Label label18;
        private TextBox TextBoxPathToPrayerRequestsPowerPoints;
        private Label label20;
        private TextBox TextBoxPathToPrayerRequestPowerPointSlideBackground;
        private TabPage TabPageKiosk;
        private Panel PanelKiosk;
        private TabPage TabPageDiagnostics;
        private TabPage TabPageClerkDocuments;
        private ClerkDocumentsSettingsControl ClerkDocumentsSettings;
        private Panel PanelDiagnostics;
        private Label label81;
        /// <summary>
        /// Public, unlike the other controls here, so code outside this form can reach this toggle
        /// directly.
        /// </summary>
        public RockToggle CheckBoxKioskMode;
        private Label label80;
        /// <summary>
        /// When nothing is chosen, SelectedItem is null, so a size read from it has to handle the
        /// no-selection case.
        /// </summary>
        private ComboBox ComboBoxVirtualKeyboardSize;
        private RockCardPanel CardDiagnostics;
        private RockToggle ToggleCheckForUpdatesAtStartup;
        private RockPillButton ButtonCheckForUpdates;
        private RockPillButton ButtonViewLog;
        private RockPillButton ButtonOpenLogFolder;
        private Label LabelSendErrorReportsTo;
        /// <summary>
        /// A TextBox allows any text, so an address entered here is not checked for form by the
        /// control.
        /// </summary>
        private TextBox TextBoxSendErrorReportsTo;
        private TabPage TabPageTools;
        private Panel PanelTools;
        private RockCardButton ButtonGuidedSetup;
        private RockCardButton ButtonWallCalendar;
        private RockCardButton ButtonVoice;
        private RockCardButton ButtonPrinter;
        private RockCardButton ButtonEnterLicense;
        private RockPillButton ButtonImportCsv;
        private RockPillButton ButtonMediaLibrary;
        private RockCardPanel groupBox10;
        private RockCardButton ButtonNewChurch;
        private RockCardButton ButtonEditChurch;
        private RockCardButton ButtonUseBuiltInChurch;
        private RockCardButton ButtonCreateEmptyDatabase;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonModuleHelp;
        private RockPillButton ButtonLoadSettings;
        private RockPillButton ButtonLoadFromFile;
        private RockPillButton ButtonSaveToFile;
        private RockPillButton ButtonSaveSettings;
        private RockPillButton ButtonClose;
        /// <summary>
        /// One ToolTip component serves many controls. SetToolTip stores separate text for each
        /// control, and GetToolTip returns an empty string for a control that has none.
        /// </summary>
        private ToolTip ToolTipSettings;
        private Panel _displayCard;
        private Label _displayTitle;
        private Label _displayStatus;
        private Label _displayValidation;
        /// <summary>
        /// FlowLayoutPanel places its children in the order of its Controls collection, following
        /// FlowDirection and wrapping when WrapContents is on, so adding or removing a row moves
        /// the rows after it without setting Location.
        /// </summary>
        private FlowLayoutPanel _displayRows;
        private RockToggle _displayStart;
        private RockToggle _displayMouse;
        private RockToggle _displayScheduleToggle;
        private RockPillButton _displayIdentify;
        private RockPillButton _displayTouch;
        private RockPillButton _displayEdit;
        private RockPillButton _displaySave;
        private RockPillButton _displayReset;
        private bool _kioskTouchOk;
        /// <summary>
        /// It starts false, like the other unassigned bool fields here.
        /// </summary>
        private bool _displaySample;
        private RockCardPanel _firstGiftCard;
        private FirstGiftThanksSettingsControl _firstGiftSettings;
        private RockToggle _hardwareVideo;
        /// <summary>
        /// It starts false when the form object is constructed.
        /// </summary>
        private bool _loadingHardware;
        private RockCardPanel GroupBoxLiveStreamMailbox;
        private Label LabelLiveStreamPptMailbox;
        private TextBox TextBoxLiveStreamPptMailbox;
        private Label LabelLiveStreamPptMailboxPassword;
        private TextBox TextBoxLiveStreamPptMailboxPassword;
        private RockPillButton ButtonShowLiveStreamPptMailboxPassword;
        private Label LabelLiveStreamPptMailboxHelp;
        private TabPage TabPageOutreachNetwork;
        private RockCardPanel CardOutreachNetwork;
        private RockToggle ToggleShareCoverage;
        private Label LabelNetworkJoinCode;
        private TextBox TextBoxNetworkJoinCode;
        private RockPillButton ButtonTestNetwork;
        private RockPillButton ButtonSendCoverageNow;
        private RockPillButton ButtonApplyJoinCode;
        private Label LabelNetworkStatus;
        private bool _networkLoading;
        /// <summary>
        /// NumericUpDown.Value is a decimal kept between Minimum and Maximum, so using it as a
        /// whole number needs a cast such as (int). Assigning a value outside that range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private NumericUpDown NumericPhonePagePort;
        private Label LabelPhonePhotosStatus;
        private CheckBox _presEnable;
        private ComboBox _presSoftware;
        private TextBox _presFolder;
        private Label _presExeLabel;
        private TextBox _presExe;
        private RockPillButton _presExeButton;
        private Label _presMethodLabel;
        private ComboBox _presMethod;
        private Label _presLibraryLabel;
        private TextBox _presLibrary;
        private RockPillButton _presLibraryButton;
        private RockPillButton _presRegister;
        private RockPillButton _presSignup;
        private TextBox _presChurchName;
        private TextBox _presEmail;
        private TextBox _presTime;
        /// <summary>
        /// Like the port box, its Value is a decimal kept within Minimum and Maximum, and it rounds
        /// to DecimalPlaces when shown.
        /// </summary>
        private NumericUpDown _presKeep;
        private TextBox _presCode;
        /// <summary>
        /// A ListBox shows each item's ToString() result, and SelectedIndex is -1 when no row is
        /// picked.
        /// </summary>
        private ListBox _presDevices;
        private Label _presNote;
        /// <summary>
        /// An int field with no initializer, so it starts at 0 until assigned.
        /// </summary>
        private int _presSoftwareKeep;
        private RockCardPanel GroupBoxScriptureListen;
        private Label LabelScriptureListenInput;
        /// <summary>
        /// When the list has no entries or nothing is chosen, SelectedItem is null.
        /// </summary>
        private ComboBox ComboScriptureListen;
        private RockPillButton ButtonScriptureListenTest;
        private Label LabelScriptureListenLevel;
        /// <summary>
        /// ProgressBar.Value must stay between Minimum and Maximum. Setting a number outside that
        /// range throws ArgumentOutOfRangeException, so level readings have to be clamped before
        /// they are assigned.
        /// </summary>
        private ProgressBar ProgressScriptureListen;
        private Label LabelScriptureListenStatus;
        /// <summary>
        /// A CancellationTokenSource is IDisposable, so a source that is replaced should be
        /// cancelled and disposed first.
        /// </summary>
        private CancellationTokenSource _scriptureTest;
        private bool _scriptureBinding;
        /// <summary>
        /// It starts false, and being a plain field, it carries no thread guard, so it is only
        /// consistent when read and written on the UI thread.
        /// </summary>
        private bool _scriptureTesting;
        /// <summary>
        /// Typed as IReadOnlyList, so code that holds this reference cannot add or remove devices
        /// through it.
        /// </summary>
        private IReadOnlyList<ScriptureCaptureDevice> _pendingScriptureDevices;
        /// <summary>
        /// A TabPage field is null until a page is created and assigned, and a page appears only
        /// after it is added to a TabControl.
        /// </summary>
        private TabPage _signInSecurityPage;
        private RockCardPanel _signInSecurityCard;
        private Label _signInSecurityBody;
        private Label _signInSecurityRoles;
        private RockPillButton _signInSecurityOpen;
        private RockCardPanel GroupBoxSound;
        private Label LabelSoundStatus;
        /// <summary>
        /// IWavePlayer is IDisposable in NAudio, so a player should be stopped and disposed before
        /// it is replaced.
        /// </summary>
        private IWavePlayer _soundTestPlayer;
        /// <summary>
        /// WaveStream is a Stream, so it holds its source open until it is disposed.
        /// </summary>
        private WaveStream _soundTestReader;
    }
}
