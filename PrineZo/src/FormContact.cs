/*
 * Shows a ministry's saved contact details beside a request form that visitors fill in. Each time
 * the form becomes visible, ShowMinistryInformation rereads the settings, loads the logo, fills
 * each card and sizes it to its text, shrinks long notes to fit above an optional row of webmail
 * buttons, and then stacks the visible cards from the top. Send checks the fields, stores the
 * request in the database, tries an email copy when the ministry has an address, and reports the
 * outcome. One shared instance is reused and only hidden when the user closes it, while Screen
 * Check gets separate copies. Webmail windows opened from the mailbox buttons are tracked, and the
 * form turns TopMost off while any of them is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// A modeless dialog whose controls are built in InitializeComponent with starting positions,
    /// then resized, hidden and moved in code on every refresh.
    /// </summary>
    public class FormContact : Form
    {
        /// <summary>
        /// True only while TextPhone_TextChanged is writing the phone box, so the TextChanged that
        /// this write raises returns at once.
        /// </summary>
        private bool _formattingPhone;
        /// <summary>
        /// Set for the whole of one Send click, including the awaited email, and cleared in its
        /// finally block. A second click that arrives in that time returns at once.
        /// </summary>
        private bool _sending;

        private IContainer components;
        private Label _labelMinistryName;
        /// <summary>
        /// Card holding the four caption and value label pairs. Its height comes from
        /// LayoutReachGroup, which adds up the rows that have text.
        /// </summary>
        private RockCardPanel _groupReach;
        private Label _captionAddress;
        private Label _valueAddress;
        private Label _captionPhone;
        private Label _valuePhone;
        private Label _captionEmail;
        private Label _valueEmail;
        private Label _captionWebsite;
        private Label _valueWebsite;
        /// <summary>
        /// Shows the ministry logo. Its image is a copy owned by this form, and ClearMinistryLogo
        /// disposes that copy when it is replaced or removed.
        /// </summary>
        private PictureBox _logo;
        private RockCardPanel _groupMission;
        /// <summary>
        /// Panel docked to fill the mission card. Its padding sets the margin around the read-only
        /// text box inside it.
        /// </summary>
        private Panel _panelMission;
        private TextBox _textMission;
        private RockCardPanel _groupMeet;
        private Panel _panelMeet;
        private TextBox _textServiceTimes;
        private RockCardPanel _groupBelieve;
        private Panel _panelBelieve;
        private TextBox _textBeliefs;
        private RockCardPanel _groupRequest;
        private Label _labelRequestHint;
        private Label _labelName;
        private TextBox _textName;
        private Label _labelPhone;
        private TextBox _textPhone;
        private Label _labelEmail;
        private TextBox _textEmail;
        private Label _labelTopic;
        private ComboBox _comboTopic;
        private Label _labelMessage;
        private TextBox _textMessage;
        /// <summary>
        /// Shown only to administrators. Its visibility is recomputed on every refresh and again
        /// when it is clicked.
        /// </summary>
        private RockPillButton _buttonUnanswered;
        private RockPillButton _buttonClear;
        private RockPillButton _buttonSend;
        private RockPillButton _buttonClose;
        private RockPillButton _buttonHelp;
        /// <summary>
        /// Hidden until PlaceMailboxButtons finds an address for it. It shows that address as its
        /// text.
        /// </summary>
        private RockPillButton _buttonFormsEmail;
        private RockPillButton _buttonChurchEmail;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        /// <summary>
        /// Parent of every card and of the mailbox buttons. Its client height is the limit the card
        /// stack must fit within.
        /// </summary>
        private Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;

        /// <summary>
        /// Always returns the single form created when the type is first used, whether or not that
        /// form is currently visible.
        /// </summary>
        public static FormContact Instance => _instance;

        /// <summary>
        /// Items of the topic drop-down, in this order. The chosen string is stored with the
        /// request and also forms the email subject after "Contact request: ".
        /// </summary>
        public static readonly string[] Topics = new string[]
        {
            "Service times",
            "Ministries",
            "Beliefs",
            "Visit planning",
            "Prayer",
            "Other"
        };

        /// <summary>
        /// Every caller of Instance gets this one form. Separate copies from OpenForScreenCheck are
        /// closed for real rather than hidden.
        /// </summary>
        private static readonly FormContact _instance = new FormContact();

        /// <summary>
        /// Fonts shared by every refresh. They are swapped onto controls rather than created on
        /// each call, so repeated refreshes allocate no new fonts.
        /// </summary>
        private static readonly Font ReachPlainFont = new Font("Segoe UI", 20F);
        /// <summary>
        /// Underlined font for the beliefs card heading when a page link is saved. ReachPlainFont
        /// replaces it when no link is saved.
        /// </summary>
        private static readonly Font WebsiteLinkFont = new Font("Segoe UI", 20F, FontStyle.Underline);
        /// <summary>
        /// Plain and underlined caption fonts for the website row, chosen by StyleWebsiteValue.
        /// </summary>
        private static readonly Font WebsiteCaptionPlainFont = new Font("Segoe UI", 16F);
        private static readonly Font WebsiteCaptionLinkFont = new Font("Segoe UI", 16F, FontStyle.Underline);

        /// <summary>
        /// Trimmed page link for the beliefs card, set by ShowBeliefs on every refresh and read
        /// when the card heading is clicked.
        /// </summary>
        private string _whatWeBelieveUrl = string.Empty;
        /// <summary>
        /// Trimmed path of the image now in _logo, or empty when no logo is loaded.
        /// TryShowMinistryLogo compares against it to skip reloading the same file.
        /// </summary>
        private string _logoPathShown = string.Empty;

        // Webmail windows this form opened and has not heard close yet. While any are open, the form steps aside with TopMost off.
        private readonly HashSet<Form> _mailboxWindows = new HashSet<Form>();

        /// <summary>
        /// The ministry details are not read here. They first appear when ShowOnSameMonitor or a
        /// visibility change runs ShowMinistryInformation.
        /// </summary>
        public FormContact()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Must follow InitializeComponent, because the combo box exists only after that call.
            _comboTopic.Items.AddRange(Topics);

            // Runs after InitializeComponent, so its fore color and face replace the white text
            // set there.
            StyleMailboxButton(_buttonFormsEmail);
            StyleMailboxButton(_buttonChurchEmail);
            // Both mailbox buttons start hidden. ApplyMailboxButton turns on only those that have
            // an address on a later refresh.
            _buttonFormsEmail.Visible = false;
            _buttonChurchEmail.Visible = false;
        }

        /// <summary>
        /// Returns a new form, never the shared one. Because it is not _instance, OnFormClosing
        /// lets a user close end it for real.
        /// </summary>
        public static FormContact OpenForScreenCheck()
        {
            return new FormContact();
        }

        /// <summary>
        /// Places the form centered on the owner's monitor, refreshes the details, and shows it
        /// without blocking. The owner is optional.
        /// </summary>
        public void ShowOnSameMonitor(Form? owner)
        {
            // A disposed owner is treated as no owner, both here and when the form is shown.
            Rectangle area = DialogScreenHost.WorkingArea(owner is not null && !owner.IsDisposed ? owner : null, this);
            // Manual start position makes Windows Forms use the Location set next instead of its
            // own placement. Example: in a working area 1920 wide from 0 with a form 1300 wide,
            // the left edge is (1920 - 1300) / 2 = 310.
            StartPosition = FormStartPosition.Manual;
            // Centers the form in the working area. A form larger than the area is pinned to its
            // top-left corner instead of being given a negative offset.
            Location = new Point(
                area.Left + Math.Max(0, (area.Width - Width) / 2),
                area.Top + Math.Max(0, (area.Height - Height) / 2));
            // OpenMailbox turns this off while a webmail window it opened is still open.
            TopMost = true;

            // The details are laid out while the form is still hidden. FormContact_VisibleChanged
            // runs the same refresh again once Show makes it visible.
            ShowMinistryInformation();
            if (owner is not null && !owner.IsDisposed)
            {
                // Shown as an owned window, so it stays above its owner and is minimized along
                // with it.
                Show(owner);
            }
            else
            {
                Show();
            }
        }

        /// <summary>
        /// The ministry details are read again each time the form becomes visible, so changes to
        /// the settings show without a restart.
        /// </summary>
        private void FormContact_VisibleChanged(object? sender, EventArgs e)
        {
            // Hiding the form also raises VisibleChanged, so this returns to skip a refresh nobody
            // would see.
            if (!Visible)
            {
                return;
            }

            ShowMinistryInformation();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared instance only hides when the user closes it, so it can be shown again.
            // Other close reasons, and any other instance, close normally.
            if (e.CloseReason == CloseReason.UserClosing && ReferenceEquals(this, _instance))
            {
                // Cancelling stops the close from disposing the shared form, so later callers of
                // Instance still get a form they can use.
                e.Cancel = true;
                Hide();
                return;
            }

            // Lets the close go ahead and raises any FormClosing handlers.
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Only the website caption acts as a link. It turns blue and underlined with a hand cursor
        /// when a website is saved, while the value label always stays plain black.
        /// </summary>
        private void StyleWebsiteValue(string? website)
        {
            bool hasLink = HasSavedText(website);
            _captionWebsite.Font = hasLink ? WebsiteCaptionLinkFont : WebsiteCaptionPlainFont;
            _captionWebsite.ForeColor = hasLink ? Color.Blue : Color.Black;
            _captionWebsite.Cursor = hasLink ? Cursors.Hand : Cursors.Default;

            _valueWebsite.Font = ReachPlainFont;
            _valueWebsite.ForeColor = Color.Black;
            _valueWebsite.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Wired to the website caption's Click in InitializeComponent. It checks the value label,
        /// which holds the trimmed website, so a click with no saved website does nothing.
        /// Otherwise it passes the same sender and arguments to the main window's website handler.
        /// </summary>
        private void ValueWebsite_Click(object? sender, EventArgs e)
        {
            if (!HasSavedText(_valueWebsite.Text))
            {
                return;
            }

            PrineZoMain.Instance.ButtonMainWebsite_Click(sender, e);
        }

        /// <summary>
        /// Attached to the beliefs card only while a link is saved. The check makes a click do
        /// nothing if the link has since been cleared.
        /// </summary>
        private void LinkWhatWeBelieve_Click(object? sender, EventArgs e)
        {
            if (!HasSavedText(_whatWeBelieveUrl))
            {
                return;
            }

            PrineZoMain.Instance.OpenChurchWebsite(_whatWeBelieveUrl);
        }

        /// <summary>
        /// Entry point for other code after settings change. It returns without work once this form
        /// is disposed, for example a Screen Check copy that was closed.
        /// </summary>
        public void RefreshFromMinistry()
        {
            if (IsDisposed)
            {
                return;
            }

            ShowMinistryInformation();
        }

        /// <summary>
        /// Step order matters. Text is set before FitMinistryText measures it, notes are fitted
        /// before they are shrunk, shrinking happens before cards are placed, and the mailbox
        /// buttons are placed last so they draw over the cards.
        /// </summary>
        private void ShowMinistryInformation()
        {
            // Each read below falls back to an empty string when the settings or a field are null.
            // Blank values then hide their rows or cards.
            FormApplicationSettings settingsPage = FormApplicationSettings.Instance;
            // Settings are loaded on first use, so the layout still works if the settings page has
            // never been opened.
            if (settingsPage.UserSettings is null)
            {
                settingsPage.LoadSettings();
            }

            FormApplicationSettings.SettingsData? settings = settingsPage.UserSettings;

            // Trimming first means a name of only spaces falls back to the "Contact Us" heading.
            string name = (settings?.MinistryName ?? string.Empty).Trim();
            _labelMinistryName.Text = name.Length == 0 ? "Contact Us" : name;

            // Builds up to three lines: street, city line and country. An empty result hides the
            // address row.
            string address = FormatMinistryAddress(settings);
            string phone = (settings?.MinistryPhone ?? string.Empty).Trim();
            string email = (settings?.MinistryEmail ?? string.Empty).Trim();
            string website = (settings?.MinistryWebsite ?? string.Empty).Trim();
            string meet = (settings?.MinistryServiceTimes ?? string.Empty).Trim();
            string believe = (settings?.MinistryStatementOfFaith ?? string.Empty).Trim();
            string believePage = (settings?.MinistryWhatWeBelieveUrl ?? string.Empty).Trim();
            string mission = (settings?.MinistryMissionStatement ?? string.Empty).Trim();

            // The logo goes in first because its presence decides where the header ends and where
            // the sections start.
            bool logoShown = TryShowMinistryLogo(ChurchTenantService.Instance.PreferredMinistryLogoPath);
            // The return value is 64 without a logo or 116 with one. It is where the first card
            // begins.
            int top = PlaceMinistryHeader(logoShown);

            LayoutReachRow(_captionAddress, _valueAddress, address);
            LayoutReachRow(_captionPhone, _valuePhone, phone);
            LayoutReachRow(_captionEmail, _valueEmail, email);
            LayoutReachRow(_captionWebsite, _valueWebsite, website);
            // Styling runs after LayoutReachRow so it uses the trimmed website text.
            StyleWebsiteValue(website);
            // False when all four rows are empty, and then the reach card is hidden.
            bool reachShown = LayoutReachGroup();

            ShowReadOnlyBlock(_groupMission, _textMission, mission);
            ShowReadOnlyBlock(_groupMeet, _textServiceTimes, meet);
            // Takes both the statement text and the page link, because the beliefs card shows when
            // either one is saved.
            ShowBeliefs(believe, believePage);

            // Notes are sized to their text first, then may be shrunk by PlaceInfoSections to fit
            // above the mailbox row.
            FitMinistryText(_groupMission, _textMission);
            FitMinistryText(_groupMeet, _textServiceTimes);
            FitMinistryText(_groupBelieve, _textBeliefs);

            // Both buttons stay hidden unless MailboxButtonsAllowed returns true.
            bool mailboxShown = false;
            bool ministryMailboxShown = false;
            string mailboxAddress = string.Empty;
            string churchAddress = string.Empty;
            if (MailboxButtonsAllowed())
            {
                // The mailbox details are read fresh on every refresh, so new logins or addresses
                // show without a restart.
                MailboxOpen forms = FormsMailboxNow();
                MailboxOpen church = ChurchMailboxNow();

                mailboxAddress = forms.Address;
                churchAddress = church.Address;

                mailboxShown = forms.HasAddress;
                ministryMailboxShown = church.HasAddress;

                // Screen Check: real mailboxes never open here. A sample address shows so the row
                // draws in the walk-through, and OpenMailbox opens nothing during Screen Check.
                if (ScreenCheckSession.IsActive)
                {
                    mailboxAddress = "forms@sample.church";
                    churchAddress = "info@sample.church";
                    mailboxShown = true;
                    ministryMailboxShown = true;
                }
            }

            // The shown flags repeat each card's own visibility rule, so the stack height matches
            // what is drawn. The 64 reserve keeps room for the 48-high button row. In an 864 body
            // the buttons start at 804, and a stack that fits ends its last card by 780.
            PlaceInfoSections(
                top,
                HasSavedText(mission),
                reachShown,
                HasSavedText(meet),
                HasSavedText(believe) || HasSavedText(believePage),
                mailboxShown || ministryMailboxShown ? 64 : 0);

            // Set again on every refresh from the current user, so a change of user or rights
            // shows the next time the form appears.
            _buttonUnanswered.Visible = CanReviewRequests();
            // Placed after the cards, so the buttons' BringToFront puts them above any card that
            // still reaches the button row.
            PlaceMailboxButtons(mailboxShown, mailboxAddress, ministryMailboxShown, churchAddress);
        }

        /// <summary>
        /// Makes Send visible and resets the admin button from the current user. It does not lay
        /// out the cards again.
        /// </summary>
        public void ApplyPublicRequestChrome()
        {
            _buttonSend.Visible = true;
            _buttonUnanswered.Visible = CanReviewRequests();
        }

        /// <summary>
        /// A null user or a null IsAdmin compares unequal to true, so both give false.
        /// </summary>
        private static bool CanReviewRequests()
        {
            CurrentUser? user = UserContext.Current;
            return user?.IsAdmin == true;
        }

        // ChurchWebmail.MayOpen decides from the user's role, admin rights and kiosk mode.
        private static bool MailboxButtonsAllowed()
        {
            // With no signed-in user, MayOpen receives a null role and false for admin.
            CurrentUser? user = UserContext.Current;
            bool kiosk;
            try
            {
                // Any exception while checking kiosk mode is treated as not kiosk.
                kiosk = PcDisplayHost.IsKioskRole || KioskSinglePcGuard.SavedKioskMode();
            }
            catch (Exception)
            {
                kiosk = false;
            }

            // The result decides whether any mailbox button can appear.
            return ChurchWebmail.MayOpen(user?.RoleName, user?.IsAdmin == true, kiosk);
        }

        // Read on every Show, never at construction.
        private static MailboxOpen FormsMailboxNow()
        {
            try
            {
                // The login's address and password go straight into the MailboxOpen. Its
                // HasAddress then decides whether the forms button shows.
                FormsMailboxLogin login = FormsMailboxLogin.ForActiveChurch();
                return new MailboxOpen(login.Address, login.Password);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the method goes on to return the empty
                // mailbox.
                SimpleFileLogger.LogWarning("Contact Us could not read the forms mailbox. " + ex.Message);
            }

            // When the forms mailbox cannot be read, an empty address is returned, and that hides
            // its button.
            return new MailboxOpen(string.Empty, string.Empty);
        }

        // The church info address, and the ministry mailbox with the church's SMTP account when it has one.
        private static MailboxOpen ChurchMailboxNow()
        {
            // Stays null when reading the settings throws. The settings mailbox values then reach
            // ChurchMailbox as null.
            FormApplicationSettings.SettingsData? settings = null;
            try
            {
                settings = FormApplicationSettings.Instance.UserSettings;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Contact Us could not read the ministry mailbox. " + ex.Message);
            }

            string ownMailbox = string.Empty;
            string ownPassword = string.Empty;
            string infoAddress = string.Empty;
            // Each read is caught on its own, so a failure here still leaves the settings-based
            // mailbox values in use.
            try
            {
                ChurchTenantService? tenant = ChurchTenantService.Instance;
                ownMailbox = tenant.MinistrySmtpUser;
                ownPassword = tenant.LegacyMailboxPassword;
                infoAddress = tenant.Current.InfoEmailAddress;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Contact Us could not read the church info address. " + ex.Message);
            }

            // The settings mailbox and password, the tenant's own mailbox and password, and the
            // info address all go to ChurchWebmail.ChurchMailbox, which builds the MailboxOpen.
            // Any value that could not be read arrives as null or empty.
            return ChurchWebmail.ChurchMailbox(
                settings?.LiveStreamPptMailbox,
                settings?.LiveStreamPptMailboxPassword,
                ownMailbox,
                ownPassword,
                infoAddress);
        }

        // Navigation face and text color from ChurchWebmail, text centered.
        private static void StyleMailboxButton(RockPillButton button)
        {
            // Called from the constructor after InitializeComponent, so this color and face
            // replace the white text set there.
            button.ForeColor = ChurchWebmail.NavigationText;
            button.CenterText = true;
            button.SetChromeFace(ChurchWebmail.NavigationBlue);
        }

        // Current mailbox rows belong on the left under any sections still showing.
        private void PlaceMailboxButtons(bool formsShown, string? formsAddress, bool churchShown, string? churchAddress)
        {
            // Both buttons are updated before the early return below, so a button whose mailbox is
            // gone is hidden even when neither shows.
            ApplyMailboxButton(_buttonFormsEmail, formsShown, formsAddress);
            ApplyMailboxButton(_buttonChurchEmail, churchShown, churchAddress);

            if (!formsShown && !churchShown)
            {
                return;
            }

            // Pin the row to the bottom of the body panel. The panel's height can go stale
            // while the form is hidden, so a small height falls back to the form's client area
            // less the header and bottom bars.
            int bodyHeight = PanelBody.ClientSize.Height;
            if (bodyHeight < 200)
            {
                // Example: a hidden body that reports 0 falls back to 1000 - 64 - 72 = 864 with
                // the form's default client size and bar heights. The result is never below 200.
                bodyHeight = Math.Max(200, ClientSize.Height - RockHeaderBar.Height - RockBottomBar.Height);
            }

            // The 48-high row ends 12 above the body's bottom. In an 864 body it spans 804 to 852.
            int rowTop = bodyHeight - 48 - 12;

            // Each row gets 620 wide when it is alone and 304 with its neighbor showing.
            int width = churchShown && formsShown ? 304 : 620;

            if (formsShown)
            {
                _buttonFormsEmail.Location = new Point(16, rowTop);
                _buttonFormsEmail.Size = new Size(width, 48);
                // Brought to the front so the button draws over a card that still reaches this row
                // when the notes could not shrink enough.
                _buttonFormsEmail.BringToFront();
            }

            if (churchShown)
            {
                // With both rows showing, the church row starts at 16 + 304 + 12 = 332. Two 304
                // rows and the 12 gap fill the same 620 a single row takes.
                int churchLeft = formsShown ? 16 + width + 12 : 16;
                _buttonChurchEmail.Location = new Point(churchLeft, rowTop);
                _buttonChurchEmail.Size = new Size(width, 48);
                _buttonChurchEmail.BringToFront();
            }
        }

        /// <summary>
        /// Shows the trimmed address itself as the button text and accessible name.
        /// </summary>
        private static void ApplyMailboxButton(RockPillButton button, bool shown, string? address)
        {
            // When shown is false, the address is ignored and treated as empty.
            string text = shown ? (address ?? string.Empty).Trim() : string.Empty;
            bool present = text.Length > 0;
            // An empty address keeps the button's existing text but hides and disables it, so a
            // click cannot open a mailbox with no address.
            button.Text = present ? text : button.Text;
            button.AccessibleName = present ? text : string.Empty;
            button.Visible = present;
            button.Enabled = present;
        }

        /// <summary>
        /// Opens or brings forward the webmail window for one mailbox and keeps this form's TopMost
        /// in step with the webmail windows that are open.
        /// </summary>
        private void OpenMailbox(MailboxOpen mailbox)
        {
            // Screen Check shows sample addresses and must never open a real mailbox.
            if (ScreenCheckSession.IsActive || !mailbox.HasAddress)
            {
                return;
            }

            string service = string.Empty;
            try
            {
                ChurchTenantService? tenant = ChurchTenantService.Instance;
                // Built from the tenant's stored webmail address and forms IMAP host. If reading
                // these throws, service stays empty and the message below is shown.
                service = ChurchWebmail.WebmailUrl(tenant.StoredWebmailAddress, tenant.FormsImapHost);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Contact Us could not read the webmail address. " + ex.Message);
            }

            // When no webmail address can be built, the user is told and no window is created or
            // tracked.
            if (service.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Webmail_NoAddress"), mailbox.Address, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Created only after a webmail address is known.
            FormChurchWebmail window = FormChurchWebmail.FindOrCreate(mailbox.Address, mailbox.Password, service);

            // While a webmail window is open, this form gives up TopMost; it takes it back
            // when the last one closes.
            if (_mailboxWindows.Count == 0)
            {
                // Only the first window to open turns TopMost off. Later windows find it already
                // off.
                TopMost = false;
            }

            // Add returns false for a window that is already tracked, so a window handed back
            // again does not get a second FormClosed handler.
            if (_mailboxWindows.Add(window))
            {
                window.FormClosed += (_, _) =>
                {
                    _mailboxWindows.Remove(window);
                    // The IsDisposed check keeps a webmail window that closes after this form was
                    // disposed from setting TopMost on a disposed form.
                    if (_mailboxWindows.Count == 0 && !IsDisposed)
                    {
                        TopMost = true;
                    }
                };
            }

            // The main window owns the webmail window when it exists and is not disposed.
            // Otherwise this form does.
            Form? owner = PrineZoMain.IsInstanceCreated && !PrineZoMain.Instance.IsDisposed
                ? PrineZoMain.Instance
                : (Form)this;

            // Showing it in front of its owner brings it forward even while this form is on top of
            // the main window.
            OwnedDialog.ShowOwnedInFront(owner, window);
        }

        /// <summary>
        /// The login is read again at click time, so a change since the form was shown is used.
        /// </summary>
        private void ButtonFormsEmail_Click(object? sender, EventArgs e)
        {
            OpenMailbox(FormsMailboxNow());
        }

        /// <summary>
        /// The church mailbox is read again at click time, not taken from the last refresh.
        /// </summary>
        private void ButtonChurchEmail_Click(object? sender, EventArgs e)
        {
            OpenMailbox(ChurchMailboxNow());
        }

        /// <summary>
        /// Each line is added only when it is not blank after trimming, and the lines are joined
        /// with the platform's line break. Null settings or all-blank fields give an empty string.
        /// </summary>
        private static string FormatMinistryAddress(FormApplicationSettings.SettingsData? settings)
        {
            if (settings is null)
            {
                return string.Empty;
            }

            List<string> lines = new List<string>();

            string line1 = (settings.MinistryAddress ?? string.Empty).Trim();
            if (line1.Length > 0)
            {
                lines.Add(line1);
            }

            string cityLine = JoinCityLine(settings.MinistryCity, settings.MinistryStateProvince, settings.MinistryZipCode);
            if (cityLine.Length > 0)
            {
                lines.Add(cityLine);
            }

            string country = (settings.MinistryCountry ?? string.Empty).Trim();
            if (country.Length > 0)
            {
                lines.Add(country);
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Example: "Town", "ST" and "12345" give "Town, ST 12345". "Town" with a blank state and
        /// zip gives "Town". A blank city with "ST" and "12345" gives "ST 12345". Inner trimming
        /// drops the stray space when only the state or only the zip is set.
        /// </summary>
        private static string JoinCityLine(string? city, string? state, string? zip)
        {
            string cityText = (city ?? string.Empty).Trim();
            string stateText = (state ?? string.Empty).Trim();
            string zipText = (zip ?? string.Empty).Trim();
            string stateZip = (stateText + " " + zipText).Trim();

            if (cityText.Length == 0)
            {
                return stateZip;
            }

            if (stateZip.Length == 0)
            {
                return cityText;
            }

            return cityText + ", " + stateZip;
        }

        /// <summary>
        /// Stores the trimmed text in the value label. PlaceReachRow and ValueWebsite_Click later
        /// read that label rather than the setting.
        /// </summary>
        private static void LayoutReachRow(Label caption, Label value, string? text)
        {
            string resolved = (text ?? string.Empty).Trim();
            bool shown = resolved.Length > 0;
            caption.Visible = shown;
            value.Visible = shown;
            value.Text = resolved;
        }

        /// <summary>
        /// False for null, empty or whitespace-only text.
        /// </summary>
        private static bool HasSavedText(string? text)
        {
            return !string.IsNullOrWhiteSpace(text);
        }

        // Sizes the reach group to its rows and returns whether it shows.
        private bool LayoutReachGroup()
        {
            // The first row begins below the group title. The group shows only when at least one
            // row moved past that start.
            int minHeight = Math.Max(40, _groupReach.Font.Height + 8);
            int nextTop = minHeight;

            nextTop = PlaceReachRow(_captionAddress, _valueAddress, nextTop);
            nextTop = PlaceReachRow(_captionPhone, _valuePhone, nextTop);
            nextTop = PlaceReachRow(_captionEmail, _valueEmail, nextTop);
            nextTop = PlaceReachRow(_captionWebsite, _valueWebsite, nextTop);

            // Example: with a 40 start and only the phone row measuring 36, nextTop is 40 + 36 + 8
            // = 84, so the card shows with height 92.
            bool shown = nextTop > minHeight;
            _groupReach.Visible = shown;
            // The height is never less than 80, even when every row is hidden.
            _groupReach.Height = Math.Max(80, nextTop + 8);

            // The card is put back into the body panel if it was moved elsewhere, so it is placed
            // against the body's coordinates.
            if (shown && !ReferenceEquals(_groupReach.Parent, PanelBody))
            {
                PanelBody.Controls.Add(_groupReach);
            }

            return shown;
        }

        // Lays out one caption+value row of the reach group and returns the top for the next row.
        // The value height follows its text, between 36 and 140. Hidden rows take no height.
        private static int PlaceReachRow(Label caption, Label value, int top)
        {
            // The value text is the one LayoutReachRow stored, so a blank value hides the whole
            // row.
            if (string.IsNullOrWhiteSpace(value.Text))
            {
                caption.Visible = false;
                value.Visible = false;
                return top;
            }

            caption.Visible = true;
            value.Visible = true;

            // Measured at the value label's 400 width so the wrap matches what is drawn. NoPrefix
            // keeps an ampersand as a literal character, matching the labels' UseMnemonic false.
            Size measured = TextRenderer.MeasureText(
                value.Text,
                value.Font,
                new Size(400, 400),
                TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);

            // Row height follows the wrapped text, held between 36 and 140. Example: a three-line
            // address measuring 108 gets a row of 108, and the next row starts at top + 116.
            int rowHeight = Math.Max(36, Math.Min(140, measured.Height));

            caption.AutoSize = false;
            caption.Size = new Size(120, Math.Max(30, rowHeight));
            value.AutoSize = false;
            value.Size = new Size(400, rowHeight);
            // The caption spans 16 to 136, the value starts 4 later at 140, and the caption sits 4
            // below the value's top.
            caption.Location = new Point(16, top + 4);
            value.Location = new Point(140, top);
            caption.BringToFront();
            value.BringToFront();

            return top + rowHeight + 8;
        }

        private bool TryShowMinistryLogo(string? path)
        {
            string resolved = (path ?? string.Empty).Trim();
            bool present;
            try
            {
                // A blank path is never checked on disk, and an exception from File.Exists counts
                // as no file.
                present = resolved.Length > 0 && File.Exists(resolved);
            }
            catch (Exception)
            {
                present = false;
            }

            if (!present)
            {
                ClearMinistryLogo();
                return false;
            }

            // The same path is not loaded again. The path compare ignores case, matching Windows
            // paths.
            if (string.Equals(resolved, _logoPathShown, StringComparison.OrdinalIgnoreCase) && _logo.Image is not null)
            {
                return true;
            }

            ClearMinistryLogo();
            try
            {
                using Image source = Image.FromFile(resolved);
                // Image.FromFile keeps the file open while the image lives. Copying into a new
                // Bitmap lets the using statement release the file right away.
                _logo.Image = new Bitmap(source);
            }
            catch (Exception)
            {
                ClearMinistryLogo();
                return false;
            }

            _logoPathShown = resolved;
            // A new load records its path only after the copy is in place, so a failed load leaves
            // _logoPathShown empty.
            return _logo.Image is not null;
        }

        private void ClearMinistryLogo()
        {
            // The old image is detached before it is disposed, so the PictureBox never paints a
            // disposed image.
            Image? previous = _logo.Image;
            _logo.Image = null;
            _logoPathShown = string.Empty;
            if (previous is not null)
            {
                previous.Dispose();
            }
        }

        /// <summary>
        /// Shows or hides the logo, moves the ministry name beside it or across the top, and
        /// returns where the first card starts.
        /// </summary>
        private int PlaceMinistryHeader(bool logoShown)
        {
            _logo.Visible = logoShown;
            if (!logoShown)
            {
                _labelMinistryName.Location = new Point(16, 8);
                // Without a logo the name spans 16 to 636, the same right edge as the cards.
                _labelMinistryName.Size = new Size(620, 48);
                _labelMinistryName.BringToFront();
                // Without a logo, the sections start 64 down, just below the one-line name.
                return 64;
            }

            // The logo is put back into the body panel before it is positioned.
            if (!ReferenceEquals(_logo.Parent, PanelBody))
            {
                PanelBody.Controls.Add(_logo);
            }

            _logo.Location = new Point(16, 8);
            _logo.Size = new Size(112, 96);

            // Beside the logo the name starts at 140 and is 496 wide, so it still ends at 636.
            _labelMinistryName.Location = new Point(140, 8);
            _labelMinistryName.Size = new Size(496, 48);

            _logo.BringToFront();
            _labelMinistryName.BringToFront();

            // With a logo, the sections start 12 below the logo, which is 8 + 96 + 12 = 116.
            return _logo.Bottom + 12;
        }

        /// <summary>
        /// The card can show with only a link. The text box is then hidden, and the clickable
        /// heading is the whole card.
        /// </summary>
        private void ShowBeliefs(string? beliefs, string? pageUrl)
        {
            string resolved = (beliefs ?? string.Empty).Trim();
            // Stored for the click handler, replacing the link from any earlier refresh.
            _whatWeBelieveUrl = (pageUrl ?? string.Empty).Trim();

            bool hasText = resolved.Length > 0;
            bool hasLink = _whatWeBelieveUrl.Length > 0;

            _textBeliefs.Text = resolved;
            _textBeliefs.Visible = hasText;

            bool shown = hasText || hasLink;
            StyleBeliefsHeading(hasLink);
            _groupBelieve.Visible = shown;
            if (shown && !ReferenceEquals(_groupBelieve.Parent, PanelBody))
            {
                PanelBody.Controls.Add(_groupBelieve);
            }
        }

        private void StyleBeliefsHeading(bool link)
        {
            // The handler is removed first, so repeated refreshes never attach it twice.
            _groupBelieve.Click -= LinkWhatWeBelieve_Click;
            _groupBelieve.Font = link ? WebsiteLinkFont : ReachPlainFont;
            _groupBelieve.ForeColor = link ? Color.Blue : Color.Black;
            _groupBelieve.Cursor = link ? Cursors.Hand : Cursors.Default;

            if (link)
            {
                _groupBelieve.Click += LinkWhatWeBelieve_Click;
            }
        }

        private void ShowReadOnlyBlock(Panel group, TextBox body, string? text)
        {
            string resolved = (text ?? string.Empty).Trim();
            body.Text = resolved;
            bool shown = resolved.Length > 0;
            // The text box always stays visible inside its group, and the group's Visible alone
            // decides whether the block shows.
            body.Visible = true;
            group.Visible = shown;
            if (shown && !ReferenceEquals(group.Parent, PanelBody))
            {
                PanelBody.Controls.Add(group);
            }
        }

        // Each section's top comes from the one above it instead of a fixed ladder.
        private void PlaceInfoSections(int top, bool missionShown, bool reachShown, bool meetShown, bool believeShown, int bottomReserve)
        {
            // Notes must shrink before PlaceSection assigns tops, because each top comes from the
            // heights above it.
            ShrinkMinistryTextToFit(top, missionShown, reachShown, meetShown, believeShown, bottomReserve);

            // Cards stack in this order: mission, reach, service times, beliefs. Each hidden card
            // passes top on unchanged.
            top = PlaceSection(_groupMission, top, missionShown);
            top = PlaceSection(_groupReach, top, reachShown);
            top = PlaceSection(_groupMeet, top, meetShown);
            top = PlaceSection(_groupBelieve, top, believeShown);

            // Brought to the front last so the name and logo stay above any card that overlaps the
            // header.
            _labelMinistryName.BringToFront();
            _logo.BringToFront();
        }

        // Sizes one note to its saved text so nothing sits empty above the buttons. A note
        // that needs more than the tallest size scrolls instead of growing past the screen.
        private static void FitMinistryText(Panel group, TextBox body)
        {
            string text = (body.Text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                // An empty note keeps its height. Its card is hidden in any case.
                return;
            }

            // Measures at no less than 480 wide so a narrow group cannot make the wrapped text
            // unreasonably tall.
            int textWidth = Math.Max(480, group.Width - 48);
            // Example: a 620-wide card measures its text at 572, while any card narrower than 528
            // is measured at 480.
            Size measured = TextRenderer.MeasureText(
                text,
                body.Font,
                new Size(textWidth, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);

            // The 96 leaves room for the card title and the panel padding. Heights are held
            // between 140 and 260, and above 260 the note scrolls. Example: text measuring 120
            // gives 216 with no scroll bar, and text measuring 200 gives 296, which is held to 260
            // with a scroll bar.
            int wanted = measured.Height + 96;
            if (wanted < 140)
            {
                wanted = 140;
            }

            if (wanted > 260)
            {
                wanted = 260;
                body.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                body.ScrollBars = ScrollBars.None;
            }

            group.Height = wanted;
        }

        // The ministry and service notes are the only part that gives ground when the stack
        // would run past the space above the buttons.
        private void ShrinkMinistryTextToFit(int top, bool missionShown, bool reachShown, bool meetShown, bool believeShown, int bottomReserve)
        {
            // Matches the 8 that PlaceSection adds after each placed card.
            const int SectionGap = 8;

            // Adds each shown section's height plus its 8 gap, matching what PlaceSection adds for
            // each placed section.
            int StackBottom()
            {
                // Recomputed on every loop pass, so each 16 taken off shows up in the next
                // comparison.
                int stackBottom = top;
                if (missionShown)
                {
                    stackBottom += _groupMission.Height + SectionGap;
                }

                if (reachShown)
                {
                    stackBottom += _groupReach.Height + SectionGap;
                }

                if (meetShown)
                {
                    stackBottom += _groupMeet.Height + SectionGap;
                }

                if (believeShown)
                {
                    stackBottom += _groupBelieve.Height + SectionGap;
                }

                return stackBottom;
            }

            // Space above the mailbox row. Example: a body 864 high with a 64 reserve gives a
            // limit of 864 - 12 - 64 = 788.
            int limit = PanelBody.ClientSize.Height - 12 - Math.Max(0, bottomReserve);

            // The tallest shown note above 140 gives up 16 at a time and scrolls.
            List<(Panel Group, TextBox Body, bool Shown)> notes = new List<(Panel, TextBox, bool)>
            {
                (_groupMission, _textMission, missionShown),
                (_groupMeet, _textServiceTimes, meetShown),
                (_groupBelieve, _textBeliefs, believeShown)
            };

            // Each pass takes 16 from the tallest shown note still above 140 and turns on its
            // scroll bar. The loop ends once the stack fits or no note is above 140, so a stack
            // that still overflows stays as it is. Example: with notes of 260 and 200 and 70 too
            // much, the 260 note drops to 196, then to 180 after the 200 note gets its turn.
            while (StackBottom() > limit)
            {
                (Panel Group, TextBox Body, bool Shown) tallest = default;
                foreach ((Panel group, TextBox body, bool shown) in notes)
                {
                    if (!shown || group.Height <= 140)
                    {
                        continue;
                    }

                    // The comparison is strictly greater, so notes of equal height give way in
                    // list order: mission, then service times, then beliefs.
                    if (tallest.Group is null || group.Height > tallest.Group.Height)
                    {
                        tallest = (group, body, shown);
                    }
                }

                // No shown note is above 140, so the loop stops and the stack stays as tall as it
                // is.
                if (tallest.Group is null)
                {
                    break;
                }

                // A note just above 140 can drop below it. For example, 150 becomes 134, and it
                // then takes no further part. PlaceSection still holds it to at least 80.
                tallest.Group.Height -= 16;
                tallest.Body.ScrollBars = ScrollBars.Vertical;
            }
        }

        /// <summary>
        /// Places one card at top and returns the top for the next card, which is this card's
        /// bottom plus an 8 gap.
        /// </summary>
        private int PlaceSection(Panel group, int top, bool show)
        {
            // Visibility is set here again, so the flags passed to PlaceInfoSections decide what
            // is drawn.
            group.Visible = show;
            if (!show)
            {
                return top;
            }

            if (!ReferenceEquals(group.Parent, PanelBody))
            {
                PanelBody.Controls.Add(group);
            }

            // Every card is placed at left 16, lined up with the ministry name and the mailbox
            // buttons.
            group.Location = new Point(16, top);
            // Narrow or short groups get fallback sizes of 560 wide and 80 high.
            if (group.Width < 200)
            {
                group.Width = 560;
            }

            if (group.Height < 80)
            {
                group.Height = 80;
            }

            group.BringToFront();
            return top + group.Height + 8;
        }

        /// <summary>
        /// Rewrites the phone box as the user types, using the formatter's AsEntered result.
        /// </summary>
        private void TextPhone_TextChanged(object? sender, EventArgs e)
        {
            // Setting Text below raises TextChanged again. This flag stops that from going round
            // again.
            if (_formattingPhone)
            {
                return;
            }

            _formattingPhone = true;
            try
            {
                FormatPhoneNumber formatter = new FormatPhoneNumber();
                // A null Text is passed as an empty string. The box is written only when the
                // formatted text differs, which keeps the caret where it is on unchanged input.
                string formatted = formatter.AsEntered(_textPhone.Text ?? string.Empty);
                if (!string.Equals(formatted, _textPhone.Text, StringComparison.Ordinal))
                {
                    _textPhone.Text = formatted;
                    // After reformatting, the caret goes to the end, because the formatted text
                    // can differ in length from what was typed.
                    _textPhone.SelectionStart = _textPhone.Text.Length;
                }
            }
            finally
            {
                // Cleared in finally so that one exception from the formatter cannot leave later
                // typing unformatted.
                _formattingPhone = false;
            }
        }

        /// <summary>
        /// Focus goes back to the name box, the first field that validation checks.
        /// </summary>
        private void ButtonClear_Click(object? sender, EventArgs e)
        {
            ClearRequest();
            _textName.Focus();
        }

        private void ClearRequest()
        {
            _textName.Clear();
            _textPhone.Clear();
            _textEmail.Clear();
            // An index of -1 leaves no topic selected, so TryValidateRequest asks for one on the
            // next send.
            _comboTopic.SelectedIndex = -1;
            _textMessage.Clear();
        }

        /// <summary>
        /// Guarded by _sending and the disabled Send button, so a second click during the awaited
        /// email cannot save the same request twice. Both are restored in finally, even when the
        /// save returns no id or the email step throws.
        /// </summary>
        private async void ButtonSendRequest_Click(object? sender, EventArgs e)
        {
            if (_sending)
            {
                return;
            }

            // A failed check shows its message and leaves _sending and the button untouched.
            if (!TryValidateRequest(out string problem))
            {
                PrineZoMain.Instance.PromptForResponse("Contact Us", problem, "OK", false, "", "", false, "", false);
                return;
            }

            // All values are read before the await, so edits made while the email is in flight
            // change neither the saved request nor the email.
            string name = _textName.Text.Trim();
            string phone = _textPhone.Text.Trim();
            string email = _textEmail.Text.Trim();
            // The topic is the selected Topics string. Validation has already made sure one is
            // chosen.
            string topic = _comboTopic.SelectedItem?.ToString() ?? string.Empty;
            string message = _textMessage.Text.Trim();

            _sending = true;
            // The button is disabled only after validation passes. An exception from the save is
            // not caught here, but finally still re-enables the button.
            _buttonSend.Enabled = false;

            try
            {
                // The request is stored before any email is tried, so a failed or queued email
                // never loses it. An id of zero or less ends the click quietly, with no
                // confirmation and the fields left filled in.
                int id = PrineZoDatabase.Instance.AddContactRequest(name, phone, email, topic, message);
                if (id <= 0)
                {
                    return;
                }

                // The settings are read again here, so the confirmation and email target use the
                // values current at send time.
                FormApplicationSettings.SettingsData? settings = FormApplicationSettings.Instance.UserSettings;
                string ministryEmail = (settings?.MinistryEmail ?? string.Empty).Trim();

                // An email is tried only when the ministry has a saved address. With none, the
                // confirmation says the request was saved and says nothing about email.
                bool attemptedEmail = ministryEmail.Length > 0;
                bool emailed = false;
                bool queued = false;
                if (attemptedEmail)
                {
                    (emailed, queued) = await TryEmailMinistryAsync(ministryEmail, name, phone, email, topic, message);
                }

                // A queued email switches the title to the offline title, and the body comes from
                // BuildSavedMessage.
                PrineZoMain.Instance.PromptForResponse(
                    queued ? Strings.Offline_EmailTitle : "Request saved",
                    BuildSavedMessage(settings, attemptedEmail, emailed, queued),
                    "OK",
                    false,
                    "",
                    "",
                    false,
                    "",
                    true);

                // The fields are cleared only after a successful save and the confirmation. Every
                // early return leaves them filled.
                ClearRequest();
            }
            finally
            {
                _sending = false;
                _buttonSend.Enabled = true;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: name, a way to reply, the contact format, topic, then
        /// message. The first failure focuses its field and returns its message.
        /// </summary>
        private bool TryValidateRequest(out string problem)
        {
            if (string.IsNullOrWhiteSpace(_textName.Text))
            {
                problem = "Enter your name.";
                _textName.Focus();
                return false;
            }

            string phone = _textPhone.Text.Trim();
            string email = _textEmail.Text.Trim();
            // At least one way to reply is required. The validator then checks whichever one was
            // given.
            if (phone.Length == 0 && email.Length == 0)
            {
                problem = "Enter a phone number or an email address.";
                _textPhone.Focus();
                return false;
            }

            // Receives the trimmed phone and email, either of which may be empty, and sets problem
            // when it fails.
            if (!PersonValidator.TryValidateContact(phone, email, out problem))
            {
                // Focus moves to the email box when the validator's message mentions email,
                // otherwise to the phone box.
                if (problem.IndexOf("email", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _textEmail.Focus();
                }
                else
                {
                    _textPhone.Focus();
                }

                return false;
            }

            if (_comboTopic.SelectedItem is null)
            {
                problem = "Choose a topic.";
                _comboTopic.Focus();
                return false;
            }

            if (string.IsNullOrWhiteSpace(_textMessage.Text))
            {
                problem = "Enter a message.";
                _textMessage.Focus();
                return false;
            }

            problem = string.Empty;
            return true;
        }

        // Returns (sent now, queued for later). A saved request that was queued is still saved.
        private static async Task<(bool emailed, bool queued)> TryEmailMinistryAsync(string ministryEmail, string name, string phone, string email, string topic, string message)
        {
            try
            {
                // Filled by the send with failure details. WasQueued reads this list to tell a
                // queued send from a real one.
                List<string> detail = new List<string>();
                bool outcome = await BrevoEmail.Instance.SendChurchNotificationAsync(
                    "Contact request: " + topic,
                    new List<string> { ministryEmail },
                    BuildStaffEmailBody(name, phone, email, topic, message),
                    failureDetail: detail);

                // The send can report success yet only have queued the message. Queued counts as
                // not emailed, so the result is (false, true) and the offline title and text are
                // shown.
                bool queued = BrevoEmail.WasQueued(detail);
                // Example: a send that reports true while the detail list shows it was queued
                // gives (false, true). A plain success gives (true, false), and a plain failure
                // gives (false, false).
                return (outcome && !queued, queued);
            }
            catch (Exception)
            {
                // Any exception counts as neither sent nor queued, so the confirmation says no
                // copy was emailed.
                return (false, false);
            }
        }

        /// <summary>
        /// Builds the plain-text email body. Phone and email lines appear only when they were
        /// given, and the message follows after a blank line.
        /// </summary>
        private static string BuildStaffEmailBody(string name, string phone, string email, string topic, string message)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("A Contact Us request was saved in LorleVel™.");
            text.AppendLine();
            text.Append("Name: ").AppendLine(name);

            if (!string.IsNullOrWhiteSpace(phone))
            {
                text.Append("Phone: ").AppendLine(phone.Trim());
            }

            if (!string.IsNullOrWhiteSpace(email))
            {
                text.Append("Email: ").AppendLine(email.Trim());
            }

            text.Append("Topic: ").AppendLine(topic);
            text.AppendLine();
            text.Append(message);
            return text.ToString();
        }

        /// <summary>
        /// The email sentence is chosen in order: queued first, then emailed, then tried but
        /// failed. With no email address, nothing is added after the ministry's contact lines.
        /// </summary>
        private static string BuildSavedMessage(FormApplicationSettings.SettingsData? settings, bool attemptedEmail, bool emailed, bool queued = false)
        {
            string ministryName = (settings?.MinistryName ?? string.Empty).Trim();
            if (ministryName.Length == 0)
            {
                // A blank name reads as "the ministry" in the follow-up sentence.
                ministryName = "the ministry";
            }

            string ministryPhone = (settings?.MinistryPhone ?? string.Empty).Trim();
            string ministryEmail = (settings?.MinistryEmail ?? string.Empty).Trim();

            StringBuilder text = new StringBuilder();
            text.AppendLine("Your request was saved.");
            text.Append("Someone from ").Append(ministryName).AppendLine(" will follow up.");
            if (ministryPhone.Length > 0)
            {
                text.Append("Phone: ").AppendLine(ministryPhone);
            }

            if (ministryEmail.Length > 0)
            {
                text.Append("Email: ").AppendLine(ministryEmail);
            }

            if (queued)
            {
                text.Append(Strings.Offline_EmailQueued);
            }
            else if (emailed)
            {
                text.Append("A copy of this request was emailed to ").Append(ministryEmail).Append('.');
            }
            else if (attemptedEmail)
            {
                text.Append("A copy was not emailed. The request is still saved here.");
            }

            // The Trim removes the trailing line break when no email line follows.
            return text.ToString().Trim();
        }

        /// <summary>
        /// Hides this instance whichever it is, shared or Screen Check copy. OnFormClosing does not
        /// run, so nothing is disposed.
        /// </summary>
        private void ButtonClose_Click(object? sender, EventArgs e)
        {
            Hide();
        }

        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            // Speech is stopped before the help window opens.
            FormVoiceSupport.Instance.StopSpeaking();
            // The help form is disposed when OwnedDialog.Show returns.
            using (PrineZo.HelpForms.FormContactHelp helpForm = new PrineZo.HelpForms.FormContactHelp())
            {
                OwnedDialog.Show(this, helpForm);
            }
        }

        private void ButtonUnanswered_Click(object? sender, EventArgs e)
        {
            // Rights are checked again at click time, because they may have changed since the
            // button was last shown.
            if (!CanReviewRequests())
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Access Denied",
                    "Reviewing contact requests is restricted to administrators.",
                    "OK",
                    false, "", "", false, "", false);
                // Someone whose admin rights were lost after the form was shown gets a denial, and
                // the button is hidden.
                _buttonUnanswered.Visible = false;
                return;
            }

            // This form is passed as the owner of the request list.
            FormContactRequests.ShowForStaff(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here. The shared static fonts stay alive
            // for every instance.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control with starting sizes and places. The refresh code later moves,
        /// resizes and hides many of them, and the VisibleChanged wiring here drives those
        /// refreshes.
        /// </summary>
        private void InitializeComponent()
        {
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            _labelMinistryName = new Label();
            _logo = new PictureBox();
            _groupReach = new RockCardPanel();
            _captionAddress = new Label();
            _valueAddress = new Label();
            _captionPhone = new Label();
            _valuePhone = new Label();
            _captionEmail = new Label();
            _valueEmail = new Label();
            _captionWebsite = new Label();
            _valueWebsite = new Label();
            _groupMission = new RockCardPanel();
            _panelMission = new Panel();
            _textMission = new TextBox();
            _groupMeet = new RockCardPanel();
            _panelMeet = new Panel();
            _textServiceTimes = new TextBox();
            _groupBelieve = new RockCardPanel();
            _panelBelieve = new Panel();
            _textBeliefs = new TextBox();
            _groupRequest = new RockCardPanel();
            _labelRequestHint = new Label();
            _labelName = new Label();
            _textName = new TextBox();
            _labelPhone = new Label();
            _textPhone = new TextBox();
            _labelEmail = new Label();
            _textEmail = new TextBox();
            _labelTopic = new Label();
            _comboTopic = new ComboBox();
            _labelMessage = new Label();
            _textMessage = new TextBox();
            _buttonUnanswered = new RockPillButton();
            _buttonClear = new RockPillButton();
            _buttonSend = new RockPillButton();
            _buttonClose = new RockPillButton();
            _buttonHelp = new RockPillButton();
            _buttonFormsEmail = new RockPillButton();
            _buttonChurchEmail = new RockPillButton();
            ((ISupportInitialize)_logo).BeginInit();
            _groupReach.SuspendLayout();
            _groupMission.SuspendLayout();
            _panelMission.SuspendLayout();
            _groupMeet.SuspendLayout();
            _panelMeet.SuspendLayout();
            _groupBelieve.SuspendLayout();
            _panelBelieve.SuspendLayout();
            _groupRequest.SuspendLayout();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // _labelMinistryName
            //
            _labelMinistryName.AutoEllipsis = true;
            _labelMinistryName.Font = new Font("Segoe UI", 28F, FontStyle.Bold);
            _labelMinistryName.ForeColor = Color.Black;
            _labelMinistryName.Location = new Point(16, 8);
            _labelMinistryName.Name = "_labelMinistryName";
            _labelMinistryName.Size = new Size(1200, 48);
            _labelMinistryName.TabIndex = 0;
            _labelMinistryName.Text = Strings.Contact__labelMinistryName_Text;
            //
            // _logo
            //
            _logo.Location = new Point(16, 8);
            _logo.Name = "_logo";
            _logo.Size = new Size(112, 96);
            _logo.SizeMode = PictureBoxSizeMode.Zoom;
            _logo.TabIndex = 1;
            _logo.TabStop = false;
            _logo.Visible = false;
            //
            // _groupReach
            //
            _groupReach.Controls.Add(_captionAddress);
            _groupReach.Controls.Add(_valueAddress);
            _groupReach.Controls.Add(_captionPhone);
            _groupReach.Controls.Add(_valuePhone);
            _groupReach.Controls.Add(_captionEmail);
            _groupReach.Controls.Add(_valueEmail);
            _groupReach.Controls.Add(_captionWebsite);
            _groupReach.Controls.Add(_valueWebsite);
            _groupReach.Font = new Font("Segoe UI", 20F);
            _groupReach.ForeColor = Color.Black;
            _groupReach.Location = new Point(16, 64);
            _groupReach.MinimumSize = new Size(560, 80);
            _groupReach.Name = "_groupReach";
            _groupReach.Size = new Size(620, 210);
            _groupReach.TabIndex = 2;
            _groupReach.TabStop = false;
            _groupReach.Title = Strings.Contact__groupReach_Title;
            _groupReach.CompactTitle = true;
            //
            // _captionAddress
            //
            _captionAddress.Font = new Font("Segoe UI", 16F);
            _captionAddress.ForeColor = Color.Black;
            _captionAddress.Location = new Point(16, 44);
            _captionAddress.Name = "_captionAddress";
            _captionAddress.Size = new Size(120, 36);
            _captionAddress.TabIndex = 0;
            _captionAddress.Text = Strings.Contact__captionAddress_Text;
            _captionAddress.UseMnemonic = false;
            //
            // _valueAddress
            //
            _valueAddress.Font = new Font("Segoe UI", 20F);
            _valueAddress.ForeColor = Color.Black;
            _valueAddress.Location = new Point(140, 40);
            _valueAddress.MaximumSize = new Size(400, 140);
            _valueAddress.Name = "_valueAddress";
            _valueAddress.Size = new Size(400, 36);
            _valueAddress.TabIndex = 1;
            _valueAddress.UseMnemonic = false;
            //
            // _captionPhone
            //
            _captionPhone.Font = new Font("Segoe UI", 16F);
            _captionPhone.ForeColor = Color.Black;
            _captionPhone.Location = new Point(16, 88);
            _captionPhone.Name = "_captionPhone";
            _captionPhone.Size = new Size(120, 36);
            _captionPhone.TabIndex = 2;
            _captionPhone.Text = Strings.Contact__captionPhone_Text;
            _captionPhone.UseMnemonic = false;
            //
            // _valuePhone
            //
            _valuePhone.Font = new Font("Segoe UI", 20F);
            _valuePhone.ForeColor = Color.Black;
            _valuePhone.Location = new Point(140, 84);
            _valuePhone.MaximumSize = new Size(400, 140);
            _valuePhone.Name = "_valuePhone";
            _valuePhone.Size = new Size(400, 36);
            _valuePhone.TabIndex = 3;
            _valuePhone.UseMnemonic = false;
            //
            // _captionEmail
            //
            _captionEmail.Font = new Font("Segoe UI", 16F);
            _captionEmail.ForeColor = Color.Black;
            _captionEmail.Location = new Point(16, 132);
            _captionEmail.Name = "_captionEmail";
            _captionEmail.Size = new Size(120, 36);
            _captionEmail.TabIndex = 4;
            _captionEmail.Text = Strings.Contact__captionEmail_Text;
            _captionEmail.UseMnemonic = false;
            //
            // _valueEmail
            //
            _valueEmail.Font = new Font("Segoe UI", 20F);
            _valueEmail.ForeColor = Color.Black;
            _valueEmail.Location = new Point(140, 128);
            _valueEmail.MaximumSize = new Size(400, 140);
            _valueEmail.Name = "_valueEmail";
            _valueEmail.Size = new Size(400, 36);
            _valueEmail.TabIndex = 5;
            _valueEmail.UseMnemonic = false;
            //
            // _captionWebsite
            //
            _captionWebsite.Font = new Font("Segoe UI", 16F);
            _captionWebsite.ForeColor = Color.Black;
            _captionWebsite.Location = new Point(16, 176);
            _captionWebsite.Name = "_captionWebsite";
            _captionWebsite.Size = new Size(120, 36);
            _captionWebsite.TabIndex = 6;
            _captionWebsite.Text = Strings.Contact__captionWebsite_Text;
            _captionWebsite.UseMnemonic = false;
            //
            // _valueWebsite
            //
            _valueWebsite.Font = new Font("Segoe UI", 20F);
            _valueWebsite.ForeColor = Color.Black;
            _valueWebsite.Location = new Point(140, 172);
            _valueWebsite.MaximumSize = new Size(400, 140);
            _valueWebsite.Name = "_valueWebsite";
            _valueWebsite.Size = new Size(400, 36);
            _valueWebsite.TabIndex = 7;
            _valueWebsite.UseMnemonic = false;
            _captionWebsite.Click += ValueWebsite_Click;
            //
            // _groupMission
            //
            _groupMission.Controls.Add(_panelMission);
            _groupMission.Font = new Font("Segoe UI", 20F);
            _groupMission.ForeColor = Color.Black;
            _groupMission.Location = new Point(16, 220);
            _groupMission.MinimumSize = new Size(560, 80);
            _groupMission.Name = "_groupMission";
            _groupMission.Size = new Size(620, 130);
            _groupMission.TabIndex = 3;
            _groupMission.TabStop = false;
            _groupMission.Title = Strings.Contact__groupMission_Title;
            _groupMission.CompactTitle = true;
            _groupMission.Visible = false;
            //
            // _panelMission
            //
            _panelMission.Controls.Add(_textMission);
            _panelMission.Dock = DockStyle.Fill;
            _panelMission.Location = new Point(3, 39);
            _panelMission.Name = "_panelMission";
            _panelMission.Padding = new Padding(12, 8, 12, 12);
            _panelMission.Size = new Size(554, 38);
            _panelMission.TabIndex = 0;
            //
            // _textMission
            //
            _textMission.BackColor = Color.White;
            _textMission.BorderStyle = BorderStyle.None;
            _textMission.Dock = DockStyle.Fill;
            _textMission.Font = new Font("Segoe UI", 16F);
            _textMission.ForeColor = Color.Black;
            _textMission.Location = new Point(12, 8);
            _textMission.Multiline = true;
            _textMission.Name = "_textMission";
            _textMission.ReadOnly = true;
            _textMission.ScrollBars = ScrollBars.None;
            _textMission.Size = new Size(530, 48);
            _textMission.TabIndex = 0;
            _textMission.TabStop = false;
            //
            // _groupMeet
            //
            _groupMeet.Controls.Add(_panelMeet);
            _groupMeet.Font = new Font("Segoe UI", 20F);
            _groupMeet.ForeColor = Color.Black;
            _groupMeet.Location = new Point(16, 300);
            _groupMeet.MinimumSize = new Size(560, 80);
            _groupMeet.Name = "_groupMeet";
            _groupMeet.Size = new Size(620, 160);
            _groupMeet.TabIndex = 4;
            _groupMeet.TabStop = false;
            _groupMeet.Title = Strings.Contact__groupMeet_Title;
            _groupMeet.CompactTitle = true;
            _groupMeet.Visible = false;
            //
            // _panelMeet
            //
            _panelMeet.Controls.Add(_textServiceTimes);
            _panelMeet.Dock = DockStyle.Fill;
            _panelMeet.Location = new Point(3, 39);
            _panelMeet.Name = "_panelMeet";
            _panelMeet.Padding = new Padding(12, 8, 12, 12);
            _panelMeet.Size = new Size(554, 98);
            _panelMeet.TabIndex = 0;
            //
            // _textServiceTimes
            //
            _textServiceTimes.BackColor = Color.White;
            _textServiceTimes.BorderStyle = BorderStyle.None;
            _textServiceTimes.Dock = DockStyle.Fill;
            _textServiceTimes.Font = new Font("Segoe UI", 16F);
            _textServiceTimes.ForeColor = Color.Black;
            _textServiceTimes.Location = new Point(12, 8);
            _textServiceTimes.Multiline = true;
            _textServiceTimes.Name = "_textServiceTimes";
            _textServiceTimes.ReadOnly = true;
            _textServiceTimes.ScrollBars = ScrollBars.None;
            _textServiceTimes.Size = new Size(530, 78);
            _textServiceTimes.TabIndex = 0;
            _textServiceTimes.TabStop = false;
            //
            // _groupBelieve
            //
            _groupBelieve.Controls.Add(_panelBelieve);
            _groupBelieve.Font = new Font("Segoe UI", 20F);
            _groupBelieve.ForeColor = Color.Black;
            _groupBelieve.Location = new Point(16, 448);
            _groupBelieve.MinimumSize = new Size(560, 80);
            _groupBelieve.Name = "_groupBelieve";
            _groupBelieve.Size = new Size(620, 200);
            _groupBelieve.TabIndex = 5;
            _groupBelieve.TabStop = false;
            _groupBelieve.Title = Strings.Contact__groupBelieve_Title;
            _groupBelieve.CompactTitle = true;
            _groupBelieve.Visible = false;
            //
            // _panelBelieve
            //
            _panelBelieve.Controls.Add(_textBeliefs);
            _panelBelieve.Dock = DockStyle.Fill;
            _panelBelieve.Location = new Point(3, 39);
            _panelBelieve.Name = "_panelBelieve";
            _panelBelieve.Padding = new Padding(12, 8, 12, 12);
            _panelBelieve.Size = new Size(554, 108);
            _panelBelieve.TabIndex = 0;
            //
            // _textBeliefs
            //
            _textBeliefs.BackColor = Color.White;
            _textBeliefs.BorderStyle = BorderStyle.None;
            _textBeliefs.Dock = DockStyle.Fill;
            _textBeliefs.Font = new Font("Segoe UI", 16F);
            _textBeliefs.ForeColor = Color.Black;
            _textBeliefs.Location = new Point(12, 8);
            _textBeliefs.Multiline = true;
            _textBeliefs.Name = "_textBeliefs";
            _textBeliefs.ReadOnly = true;
            _textBeliefs.ScrollBars = ScrollBars.None;
            _textBeliefs.Size = new Size(530, 48);
            _textBeliefs.TabIndex = 0;
            _textBeliefs.TabStop = false;
            //
            // _groupRequest
            //
            _groupRequest.Controls.Add(_labelRequestHint);
            _groupRequest.Controls.Add(_labelName);
            _groupRequest.Controls.Add(_textName);
            _groupRequest.Controls.Add(_labelPhone);
            _groupRequest.Controls.Add(_textPhone);
            _groupRequest.Controls.Add(_labelEmail);
            _groupRequest.Controls.Add(_textEmail);
            _groupRequest.Controls.Add(_labelTopic);
            _groupRequest.Controls.Add(_comboTopic);
            _groupRequest.Controls.Add(_labelMessage);
            _groupRequest.Controls.Add(_textMessage);
            _groupRequest.Font = new Font("Segoe UI", 20F);
            _groupRequest.Location = new Point(652, 16);
            _groupRequest.Name = "_groupRequest";
            _groupRequest.Size = new Size(612, 820);
            _groupRequest.TabIndex = 6;
            _groupRequest.TabStop = false;
            _groupRequest.Title = Strings.Contact__groupRequest_Title;
            _groupRequest.CompactTitle = true;
            //
            // _labelRequestHint
            //
            _labelRequestHint.Font = new Font("Segoe UI", 14F);
            _labelRequestHint.ForeColor = Color.Black;
            _labelRequestHint.Location = new Point(16, 36);
            _labelRequestHint.Name = "_labelRequestHint";
            _labelRequestHint.Size = new Size(590, 52);
            _labelRequestHint.TabIndex = 0;
            _labelRequestHint.Text = Strings.Contact__labelRequestHint_Text;
            //
            // _labelName
            //
            _labelName.AutoSize = true;
            _labelName.Font = new Font("Segoe UI", 16F);
            _labelName.ForeColor = Color.Black;
            _labelName.Location = new Point(16, 96);
            _labelName.Name = "_labelName";
            _labelName.Size = new Size(71, 30);
            _labelName.TabIndex = 1;
            _labelName.Text = Strings.Contact__labelName_Text;
            //
            // _textName
            //
            _textName.Font = new Font("Segoe UI", 20F);
            _textName.Location = new Point(16, 124);
            _textName.MaxLength = 255;
            _textName.Name = "_textName";
            _textName.Size = new Size(590, 43);
            _textName.TabIndex = 2;
            //
            // _labelPhone
            //
            _labelPhone.AutoSize = true;
            _labelPhone.Font = new Font("Segoe UI", 16F);
            _labelPhone.ForeColor = Color.Black;
            _labelPhone.Location = new Point(16, 176);
            _labelPhone.Name = "_labelPhone";
            _labelPhone.Size = new Size(74, 30);
            _labelPhone.TabIndex = 3;
            _labelPhone.Text = Strings.Contact__labelPhone_Text;
            //
            // _textPhone
            //
            _textPhone.Font = new Font("Segoe UI", 20F);
            _textPhone.Location = new Point(16, 204);
            _textPhone.MaxLength = 32;
            _textPhone.Name = "_textPhone";
            _textPhone.Size = new Size(590, 43);
            _textPhone.TabIndex = 4;
            _textPhone.TextChanged += TextPhone_TextChanged;
            //
            // _labelEmail
            //
            _labelEmail.AutoSize = true;
            _labelEmail.Font = new Font("Segoe UI", 16F);
            _labelEmail.ForeColor = Color.Black;
            _labelEmail.Location = new Point(16, 256);
            _labelEmail.Name = "_labelEmail";
            _labelEmail.Size = new Size(64, 30);
            _labelEmail.TabIndex = 5;
            _labelEmail.Text = Strings.Contact__labelEmail_Text;
            //
            // _textEmail
            //
            _textEmail.Font = new Font("Segoe UI", 20F);
            _textEmail.Location = new Point(16, 284);
            _textEmail.MaxLength = 255;
            _textEmail.Name = "_textEmail";
            _textEmail.Size = new Size(590, 43);
            _textEmail.TabIndex = 6;
            //
            // _labelTopic
            //
            _labelTopic.AutoSize = true;
            _labelTopic.Font = new Font("Segoe UI", 16F);
            _labelTopic.ForeColor = Color.Black;
            _labelTopic.Location = new Point(16, 336);
            _labelTopic.Name = "_labelTopic";
            _labelTopic.Size = new Size(64, 30);
            _labelTopic.TabIndex = 7;
            _labelTopic.Text = Strings.Contact__labelTopic_Text;
            //
            // _comboTopic
            //
            _comboTopic.DropDownHeight = 400;
            _comboTopic.DropDownStyle = ComboBoxStyle.DropDownList;
            _comboTopic.Font = new Font("Segoe UI", 20F);
            _comboTopic.IntegralHeight = false;
            _comboTopic.Location = new Point(16, 368);
            _comboTopic.Name = "_comboTopic";
            _comboTopic.Size = new Size(590, 45);
            _comboTopic.TabIndex = 8;
            //
            // _labelMessage
            //
            _labelMessage.AutoSize = true;
            _labelMessage.Font = new Font("Segoe UI", 16F);
            _labelMessage.ForeColor = Color.Black;
            _labelMessage.Location = new Point(16, 420);
            _labelMessage.Name = "_labelMessage";
            _labelMessage.Size = new Size(99, 30);
            _labelMessage.TabIndex = 9;
            _labelMessage.Text = Strings.Contact__labelMessage_Text;
            //
            // _textMessage
            //
            _textMessage.Font = new Font("Segoe UI", 18F);
            _textMessage.Location = new Point(16, 452);
            _textMessage.MaxLength = 8000;
            _textMessage.Multiline = true;
            _textMessage.Name = "_textMessage";
            _textMessage.ScrollBars = ScrollBars.Vertical;
            _textMessage.Size = new Size(574, 280);
            _textMessage.TabIndex = 10;
            //
            // _buttonUnanswered
            //
            _buttonUnanswered.BackColor = Color.WhiteSmoke;
            _buttonUnanswered.FlatStyle = FlatStyle.Popup;
            _buttonUnanswered.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonUnanswered.ForeColor = Color.White;
            _buttonUnanswered.Location = new Point(296, 12);
            _buttonUnanswered.Name = "_buttonUnanswered";
            _buttonUnanswered.CenterText = true;
            _buttonUnanswered.IsLight = true;
            _buttonUnanswered.ForeColor = RockTheme.Header;
            _buttonUnanswered.Size = new Size(280, 48);
            _buttonUnanswered.TabIndex = 7;
            _buttonUnanswered.Text = Strings.Contact__buttonUnanswered_Text;
            _buttonUnanswered.UseVisualStyleBackColor = false;
            _buttonUnanswered.Visible = false;
            _buttonUnanswered.Click += ButtonUnanswered_Click;
            //
            // _buttonClear
            //
            _buttonClear.BackColor = Color.WhiteSmoke;
            _buttonClear.FlatStyle = FlatStyle.Popup;
            _buttonClear.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonClear.ForeColor = Color.White;
            _buttonClear.Location = new Point(588, 12);
            _buttonClear.Name = "_buttonClear";
            _buttonClear.CenterText = true;
            _buttonClear.IsLight = true;
            _buttonClear.ForeColor = RockTheme.Header;
            _buttonClear.Size = new Size(160, 48);
            _buttonClear.TabIndex = 8;
            _buttonClear.Text = Strings.Contact__buttonClear_Text;
            _buttonClear.UseVisualStyleBackColor = false;
            _buttonClear.Click += ButtonClear_Click;
            //
            // _buttonSend
            //
            _buttonSend.BackColor = Color.WhiteSmoke;
            _buttonSend.FlatStyle = FlatStyle.Popup;
            _buttonSend.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonSend.ForeColor = Color.White;
            _buttonSend.Location = new Point(760, 12);
            _buttonSend.Name = "_buttonSend";
            _buttonSend.CenterText = true;
            _buttonSend.IsPrimary = true;
            _buttonSend.ForeColor = Color.White;
            _buttonSend.Size = new Size(200, 48);
            _buttonSend.TabIndex = 9;
            _buttonSend.Text = Strings.Contact__buttonSend_Text;
            _buttonSend.UseVisualStyleBackColor = false;
            _buttonSend.Click += ButtonSendRequest_Click;
            //
            // _buttonClose
            //
            _buttonClose.BackColor = Color.WhiteSmoke;
            _buttonClose.FlatStyle = FlatStyle.Popup;
            _buttonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonClose.ForeColor = Color.White;
            _buttonClose.Location = new Point(1104, 12);
            _buttonClose.Name = "_buttonClose";
            _buttonClose.CenterText = true;
            _buttonClose.IsLight = true;
            _buttonClose.ForeColor = RockTheme.Header;
            _buttonClose.Size = new Size(160, 48);
            _buttonClose.TabIndex = 10;
            _buttonClose.Text = Strings.Contact__buttonClose_Text;
            _buttonClose.UseVisualStyleBackColor = false;
            _buttonClose.Click += ButtonClose_Click;
            //
            // _buttonHelp
            //
            _buttonHelp.BackColor = Color.WhiteSmoke;
            _buttonHelp.FlatAppearance.BorderSize = 0;
            _buttonHelp.FlatStyle = FlatStyle.Flat;
            _buttonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonHelp.ForeColor = Color.White;
            _buttonHelp.Location = new Point(972, 12);
            _buttonHelp.Name = "_buttonHelp";
            _buttonHelp.CenterText = true;
            _buttonHelp.IsPrimary = false;
            _buttonHelp.IsLight = false;
            _buttonHelp.IsDanger = true;
            _buttonHelp.ForeColor = RockTheme.Danger;
            _buttonHelp.AccessibleName = Strings.Contact__buttonHelp_AccessibleName;
            _buttonHelp.TabStop = false;
            _buttonHelp.Text = Strings.Contact__buttonHelp_Text;
            _buttonHelp.Size = new Size(120, 48);
            _buttonHelp.TabIndex = 11;
            _buttonHelp.UseVisualStyleBackColor = false;
            _buttonHelp.Click += ButtonHelp_Click;
            //
            // _buttonFormsEmail
            //
            _buttonFormsEmail.BackColor = Color.WhiteSmoke;
            _buttonFormsEmail.FlatStyle = FlatStyle.Flat;
            _buttonFormsEmail.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonFormsEmail.ForeColor = Color.White;
            _buttonFormsEmail.Location = new Point(16, 800);
            _buttonFormsEmail.Name = "_buttonFormsEmail";
            _buttonFormsEmail.CenterText = true;
            _buttonFormsEmail.Size = new Size(304, 48);
            _buttonFormsEmail.TabIndex = 12;
            _buttonFormsEmail.Text = Strings.Contact__buttonFormsEmail_Text;
            _buttonFormsEmail.UseVisualStyleBackColor = false;
            _buttonFormsEmail.Click += ButtonFormsEmail_Click;
            //
            // _buttonChurchEmail
            //
            _buttonChurchEmail.BackColor = Color.WhiteSmoke;
            _buttonChurchEmail.FlatStyle = FlatStyle.Flat;
            _buttonChurchEmail.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _buttonChurchEmail.ForeColor = Color.White;
            _buttonChurchEmail.Location = new Point(332, 800);
            _buttonChurchEmail.Name = "_buttonChurchEmail";
            _buttonChurchEmail.CenterText = true;
            _buttonChurchEmail.Size = new Size(304, 48);
            _buttonChurchEmail.TabIndex = 13;
            _buttonChurchEmail.Text = Strings.Contact__buttonChurchEmail_Text;
            _buttonChurchEmail.UseVisualStyleBackColor = false;
            _buttonChurchEmail.Click += ButtonChurchEmail_Click;
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1280, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Contact_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(1010, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Contact_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1280, 864);
            PanelBody.TabIndex = 1;
            PanelBody.AutoScroll = false;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 928);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(_buttonClose);
            RockBottomBar.Controls.Add(_buttonSend);
            RockBottomBar.Controls.Add(_buttonClear);
            RockBottomBar.Controls.Add(_buttonUnanswered);
            RockBottomBar.Controls.Add(_buttonHelp);
            RockBottomBar.Size = new Size(1280, 72);
            RockBottomBar.TabIndex = 2;
            //
            // FormContact
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(1280, 1000);
            PanelBody.Controls.Add(_labelMinistryName);
            PanelBody.Controls.Add(_logo);
            PanelBody.Controls.Add(_groupReach);
            PanelBody.Controls.Add(_groupMission);
            PanelBody.Controls.Add(_groupMeet);
            PanelBody.Controls.Add(_groupBelieve);
            PanelBody.Controls.Add(_groupRequest);
            PanelBody.Controls.Add(_buttonFormsEmail);
            PanelBody.Controls.Add(_buttonChurchEmail);
            Font = new Font("Segoe UI", 16F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = _textName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormContact";
            StartPosition = FormStartPosition.Manual;
            Text = Strings.Contact_Form_Text;
            TopMost = true;
            VisibleChanged += FormContact_VisibleChanged;
            ((ISupportInitialize)_logo).EndInit();
            _groupReach.ResumeLayout(false);
            _groupMission.ResumeLayout(false);
            _panelMission.ResumeLayout(false);
            _panelMission.PerformLayout();
            _groupMeet.ResumeLayout(false);
            _panelMeet.ResumeLayout(false);
            _panelMeet.PerformLayout();
            _groupBelieve.ResumeLayout(false);
            _panelBelieve.ResumeLayout(false);
            _panelBelieve.PerformLayout();
            _groupRequest.ResumeLayout(false);
            _groupRequest.PerformLayout();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
