/*
 * Builds the application settings form and handles its saved secrets: passwords, API keys and
 * stream keys. The constructor runs InitializeComponent, then adds the code-built cards in a set
 * order; several cards measure the controls already on a page to place themselves below them.
 * Secret boxes start empty. An administrator's eye click fetches the stored value through
 * SavedSecretFor and records it in _revealedSecrets. EditedSecretText then treats that value, left
 * unchanged, as untouched, so KeepSecretIfBlank and SaveFormsMailboxLocal keep the stored secret
 * instead of rewriting it. Clear saved buttons run per-box actions that blank a secret in every
 * store that holds it.
 */
using Google.Cloud.Speech.V1;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MySqlConnector;
using NAudio.Wave;
using Newtonsoft.Json;
using OBSWebsocketDotNet;
using PrineZo.Properties;
using PrineZo.UI;
using LorleVel.Tithely;
using System.Globalization;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        private PresenterAutoFollowSettings _followSettings = new();
        private readonly List<string> _followDeviceNames = new();
        /// <summary>
        /// Maps each secret box to the action that blanks its stored value. AddClearSaved fills it
        /// and ClearSavedSecret looks the box up in it; a box missing from the map cannot be
        /// cleared.
        /// </summary>
        private readonly Dictionary<TextBox, Action> _clearSavedActions = new();
        /// <summary>
        /// Every Clear saved button created by AddClearSaved, kept so one Load handler can show or
        /// hide them all by administrator status.
        /// </summary>
        private readonly List<RockPillButton> _clearSavedButtons = new();
        private AiSetupDraft _aiDraft = new();
        private bool _checkReadingWanted = true;
        private readonly CountryStateSelector _ministryCountryState = new();
        /// <summary>
        /// Box to the saved value the eye put into it. An entry lives only while that box shows a
        /// revealed value; ForgetRevealedSecret and ClearSavedSecret remove it.
        /// </summary>
        private readonly Dictionary<TextBox, string> _revealedSecrets = new();
        /// <summary>
        /// The database login last shown on the form. SavedSecretFor builds a DatabaseLogin from
        /// these three fields to look up the stored database password, so the lookup follows what
        /// was shown, not what is typed.
        /// </summary>
        private string _shownDatabaseServer = string.Empty;
        private string _shownDatabaseName = string.Empty;
        private string _shownDatabaseUser = string.Empty;
        /// <summary>
        /// Starts as "Required", the same value the constructor passes to FillSslChoices.
        /// </summary>
        private string _shownDatabaseSsl = "Required";
        private string _databaseProbeDetail = string.Empty;
        private string _maskedHost = "";
        private string _maskedDatabase = "";
        private string _maskedUser = "";
        private string _maskedWordPressUser = "";

        /// <summary>
        /// Colors kept as #RRGGBB hex strings: a light gray fill and a black outline by default.
        /// </summary>
        private string _ccliColor = "#F4F4F4";
        private string _ccliOutlineColor = "#000000";
        private PcDisplaySchedule _displaySchedule = new();
        private readonly List<CheckBox> _presDays = new();
        private List<ScriptureCaptureDevice> _scriptureDevices = new();
        private readonly Dictionary<SoundScreen, ComboBox> _soundLists = new();
        private readonly Dictionary<SoundScreen, PrineZo.UI.RockPillButton> _soundTests = new();

        private void ShowChurchClassSchedule()
        {
            // The class controls are built by AddClassScheduleControls; until they exist there is
            // nothing to fill.
            if (_classScheduleDay == null || _classScheduleStart == null || _classScheduleEnd == null) { return; }
            ClassMeeting? meeting = null;
            // A failed database read is handled like a church with no class schedule, so the form
            // still opens.
            try { meeting = PrineZoDatabase.Instance.ReadChurchClassSchedule(); }
            catch (Exception) { meeting = null; }
            // No schedule: select "No class" and show a default of 8:00 to 9:00 today.
            if (meeting == null) { _classScheduleDay.SelectedIndex = 0; _classScheduleStart.Value = DateTime.Today.AddHours(8); _classScheduleEnd.Value = DateTime.Today.AddHours(9); return; }
            // Item 0 of the day list is "No class", so a stored day of 0 to 6 moves up by one. A
            // stored day of 3 selects item 4. Out-of-range days are clamped first, so a 9 shows as
            // item 7.
            _classScheduleDay.SelectedIndex = Math.Clamp(meeting.Value.Day, 0, 6) + 1;
            // Times are stored as minutes after midnight and shown as today's date plus those
            // minutes: 570 shows as 9:30 AM.
            _classScheduleStart.Value = DateTime.Today.AddMinutes(meeting.Value.StartMinutes);
            _classScheduleEnd.Value = DateTime.Today.AddMinutes(meeting.Value.EndMinutes);
        }
        /// <summary>
        /// Reverses ShowChurchClassSchedule. Item 0 saves null, which removes the schedule. Any
        /// other item saves the day as index minus one, with each time as hour × 60 + minute: item
        /// 4 at 7:15 PM saves day 3 and 1155. A meeting that fails ClassMeetingText.IsValid is not
        /// saved; the ClassSchedule_EndBeforeStart message is shown instead.
        /// </summary>
        private void SaveChurchClassScheduleFromForm() { if (_classScheduleDay == null || _classScheduleStart == null || _classScheduleEnd == null) { return; } if (_classScheduleDay.SelectedIndex <= 0) { PrineZoDatabase.Instance.SaveChurchClassSchedule(null); return; } ClassMeeting meeting = new(_classScheduleDay.SelectedIndex - 1, (_classScheduleStart.Value.Hour * 60) + _classScheduleStart.Value.Minute, (_classScheduleEnd.Value.Hour * 60) + _classScheduleEnd.Value.Minute); if (!ClassMeetingText.IsValid(meeting)) { OwnedDialog.ShowMessage(this, Strings.Get("ClassSchedule_EndBeforeStart"), Strings.Get("ApplicationSettings_LabelClassSchedule_Text"), MessageBoxButtons.OK, MessageBoxIcon.None); return; } PrineZoDatabase.Instance.SaveChurchClassSchedule(meeting); }
        /// <summary>
        /// A time-only spin picker. "h:mm tt" shows values such as 8:00 AM. Its date part is
        /// ignored, because the save reads only Hour and Minute.
        /// </summary>
        private static DateTimePicker ClassScheduleClock(string name, string toolTipKey, Point location) { DateTimePicker picker = new() { Name = name, Format = DateTimePickerFormat.Custom, CustomFormat = "h:mm tt", ShowUpDown = true, Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point), Location = location, Size = new Size(150, 28), Value = DateTime.Today.AddHours(8) }; PrineZo.UI.LorleVelToolTips.Set(picker, toolTipKey, false); return picker; }

        /// <summary>
        /// Returns the stored value when the box is empty, holds only spaces, or still shows the
        /// unchanged revealed value; otherwise returns the typed text untrimmed. A null saved value
        /// gives an empty string. With "abc" revealed and left alone, EditedSecretText gives "" and
        /// the result is the saved "abc".
        /// </summary>
        private string KeepSecretIfBlank(TextBox box, string saved)
        {
            string edited = EditedSecretText(box);
            return edited.Trim().Length == 0 ? (saved ?? string.Empty) : edited;
        }

        private void AddClearSavedSecretButtons()
        {
            // Each call pairs a secret box and its eye button with the action that blanks the
            // stored value. ClearSettingsSecret handles the secrets kept under a settings name.
            AddClearSaved(TextBoxWordPressAppPassword, ButtonShowWordPressAppPassword, () => ClearSettingsSecret("WordPressAppPassword", d => d.WordPressAppPassword = string.Empty));
            // The OBS password is saved through ObsWebSocketSettings, so it is blanked there and
            // in the in-memory settings instead of through ClearSettingsSecret.
            AddClearSaved(TextBoxObsWebSocketPassword, ButtonShowObsWebSocketPassword, () => { ObsWebSocketSettings.SavePassword(string.Empty); if (UserSettings != null) { UserSettings.ObsWebSocketPassword = string.Empty; } });
            AddClearSaved(TextBoxMuxStreamKey, ButtonShowMuxStreamKey, () => ClearSettingsSecret("MuxStreamKey", d => d.MuxStreamKey = string.Empty));
            AddClearSaved(TextBoxMuxTokenID, ButtonShowMuxTokenID, () => ClearSettingsSecret("MuxTokenID", d => d.MuxTokenID = string.Empty));
            AddClearSaved(TextBoxMuxSecretKey, ButtonShowMuxSecretKey, () => ClearSettingsSecret("MuxSecretKey", d => d.MuxSecretKey = string.Empty));
            AddClearSaved(TextBoxYouTubeStreamKey, ButtonShowYouTubeStreamKey, () => ClearSettingsSecret("YouTubeStreamKey", d => d.YouTubeStreamKey = string.Empty));
            AddClearSaved(TextBoxFacebookStreamKey, ButtonShowFacebookStreamKey, () => ClearSettingsSecret("FacebookStreamKey", d => d.FacebookStreamKey = string.Empty));
            AddClearSaved(TextBoxVimeoStreamKey, ButtonShowVimeoStreamKey, () => ClearSettingsSecret("VimeoStreamKey", d => d.VimeoStreamKey = string.Empty));
            AddClearSaved(TextBoxBrevoApiKey, ButtonShowBrevoApiKey, () => ClearSettingsSecret("BrevoApiKey", d => d.BrevoApiKey = string.Empty));
            AddClearSaved(TextBoxTwilioAccountSid, ButtonShowTwilioAccountSid, () => ClearSettingsSecret("TwilioAccountSid", d => d.TwilioAccountSid = string.Empty));
            AddClearSaved(TextBoxTwilioAuthToken, ButtonShowTwilioAuthToken, () => ClearSettingsSecret("TwilioAuthToken", d => d.TwilioAuthToken = string.Empty));
            AddClearSaved(TextBoxTwilioStudioFlowSid, ButtonShowTwilioStudioFlowSid, () => ClearSettingsSecret("TwilioStudioFlowSid", d => d.TwilioStudioFlowSid = string.Empty));
            AddClearSaved(TextBoxGoogleCalendarApiKey, ButtonShowGoogleCalendarApiKey, () => ClearSettingsSecret("GoogleCalendarApiKey", d => d.GoogleCalendarApiKey = string.Empty));
            // AI keys are stored per provider. The provider id comes from the catalog entry for
            // the draft's current provider. The key is blanked in the saved draft, which is
            // loaded, changed and saved, and in the form's own draft, so both copies agree.
            AddClearSaved(TextBoxXaiApiKey, ButtonShowXaiApiKey, () => { string providerId = AiProviderCatalog.Get(_aiDraft.ProviderId).Id; AiSetupDraft f = AiSetupDraft.Load(); f.SetKey(providerId, string.Empty); f.Save(); _aiDraft.SetKey(providerId, string.Empty); });
            // Mailbox passwords are stored per church under the owner church id. Refilling the
            // cards afterwards resets the "Saved on this computer" placeholder.
            AddClearSaved(TextBoxFormsMailboxPassword, ButtonShowFormsMailboxPassword, () => { ChurchSecretStore.TrySave("forms-mailbox-password", FormsMailboxLogin.OwnerChurchId(), string.Empty); ShowFormsMailbox(); });
            // These boxes are created in code, not by the designer, so they are checked for null
            // before being wired.
            if (TextBoxChurchMailboxPassword != null && ButtonShowChurchMailboxPassword != null) { AddClearSaved(TextBoxChurchMailboxPassword, ButtonShowChurchMailboxPassword, () => { ChurchSecretStore.TrySave("church-mailbox-password", FormsMailboxLogin.OwnerChurchId(), string.Empty); ShowChurchMailbox(); }); }
            // The notification PIN is stored for the active church, not under the owner church id.
            AddClearSaved(TextBoxNotificationPin, ButtonShowNotificationPin, () => { ChurchSecretStore.TrySaveActive("notification-pin", string.Empty); ShowFormsMailbox(); });
            if (TextBoxLiveStreamPptMailboxPassword != null && ButtonShowLiveStreamPptMailboxPassword != null) { AddClearSaved(TextBoxLiveStreamPptMailboxPassword, ButtonShowLiveStreamPptMailboxPassword, () => { ClearSettingsSecret("LiveStreamPptMailboxPassword", d => d.LiveStreamPptMailboxPassword = string.Empty); ShowLiveStreamMailbox(); }); }
            if (TextBoxCameraPassword != null && ButtonShowCameraPassword != null) { AddClearSaved(TextBoxCameraPassword, ButtonShowCameraPassword, () => { ClearSettingsSecret("CameraPassword", s => s.CameraPassword = string.Empty); ShowNetworkCamera(); }); }
            // Buttons are hidden unless DatabaseAdmin() is true when the form loads.
            // ClearSavedSecret checks again at click time, so visibility alone does not decide
            // whether the clear happens.
            Load += (_, _) => { bool admin = DatabaseAdmin(); foreach (RockPillButton clear in _clearSavedButtons) { clear.Visible = admin; } };
        }

        /// <summary>
        /// Makes room on the row for a Clear saved button: the box shrinks by the button width plus
        /// a 6-pixel gap, and the eye slides left by the same amount. If ClearSavedWidth were 100,
        /// a 520-pixel box would become 414, but it never shrinks below ClearSavedWidth.
        /// </summary>
        private void AddClearSaved(TextBox box, Button eye, Action clear)
        {
            // A box not yet placed on any container gets no button and no clear action.
            if (box.Parent == null) { return; }
            const int gap = 6;
            box.Width = Math.Max(ClearSavedWidth, box.Width - (ClearSavedWidth + gap));
            eye.Left -= ClearSavedWidth + gap;
            // The button name drops the "TextBox" prefix, so TextBoxMuxStreamKey gives
            // ButtonClearSavedMuxStreamKey. Tag keeps the box name, and the button sits just right
            // of the moved eye, at the eye's height.
            RockPillButton clearButton = new() { Name = "ButtonClearSaved" + (box.Name.StartsWith("TextBox", StringComparison.Ordinal) ? box.Name["TextBox".Length..] : box.Name), CenterText = true, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, 0), ForeColor = PrineZo.UI.RockTheme.Header, IsLight = true, Location = new Point(eye.Right + gap, eye.Top), Size = new Size(ClearSavedWidth, eye.Height), TabStop = true, Tag = box.Name, Text = Strings.Get("ApplicationSettings_ClearSavedSecret_Text"), AccessibleName = Strings.Get("ApplicationSettings_ClearSavedSecret_Text"), UseVisualStyleBackColor = false };
            box.Parent.Controls.Add(clearButton);
            PrineZo.UI.LorleVelToolTips.Set(clearButton, "ApplicationSettings_ClearSavedSecret_ToolTip", false);
            // The indexer means a later registration for the same box replaces its clear action.
            _clearSavedActions[box] = clear;
            _clearSavedButtons.Add(clearButton);
            // The box is captured, so the click handler finds its action and saved value through
            // it.
            clearButton.Click += (_, _) => ClearSavedSecret(box);
        }

        // Clears the stored secret behind the box. The store that held it is
        // rewritten without it, and the box is emptied.
        private void ClearSavedSecret(TextBox box) { if (!DatabaseAdmin()) { SimpleFileLogger.LogWarning("App Settings: Clear saved for " + box.Name + " was refused because the signed-in person is not an administrator."); OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_AdminOnly"), Text); return; } string saved; try { saved = SavedSecretFor(box); } catch (Exception ex) { SimpleFileLogger.LogWarning("App Settings: the saved value for " + box.Name + " could not be read before Clear saved. " + ex.Message); saved = "?"; } if (string.IsNullOrEmpty(saved)) { OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_NothingSaved"), Text); return; } DialogResult confirmed = OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_Confirm"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning); if (confirmed != DialogResult.Yes || !_clearSavedActions.TryGetValue(box, out Action? clear)) { return; } try { clear(); _revealedSecrets.Remove(box); box.Text = string.Empty; PrineZo.Properties.Settings.Default.Save(); SimpleFileLogger.LogInfo("App Settings: an administrator cleared the saved value for " + box.Name + "."); OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_Done"), Text); } catch (Exception ex) { SimpleFileLogger.LogWarning("App Settings: Clear saved for " + box.Name + " failed. " + ex.Message); OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_Failed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning); } }

        /// <summary>
        /// Blanks one secret in up to three places: the in-memory UserSettings,
        /// AppSettingsSecretStore under the given name, and the application settings property of
        /// the same name. ClearSavedSecret then calls Settings.Default.Save to persist the last of
        /// these.
        /// </summary>
        private void ClearSettingsSecret(string name, Action<FormApplicationSettings.SettingsData> clearField)
        {
            if (UserSettings != null) { clearField(UserSettings); }
            AppSettingsSecretStore.TryPut(name, string.Empty);
            // Settings has no property for some names. The check avoids assigning through the
            // indexer to a name it does not define, which throws.
            if (PrineZo.Properties.Settings.Default.Properties[name] != null) { PrineZo.Properties.Settings.Default[name] = string.Empty; }
        }

        private void WireClerkDocumentsSettings()
        {
            // The first time the Clerk Documents tab is selected, only the flag is set. Every
            // later selection of that tab calls Reload. Selecting any other tab does nothing here.
            TabsSettings.SelectedIndexChanged += (_, _) => { if (TabsSettings.SelectedTab != TabPageClerkDocuments) { return; } if (!_clerkSettingsLoadedOnce) { _clerkSettingsLoadedOnce = true; return; } ClerkDocumentsSettings.Reload(); };
        }

        public void SelectClerkDocumentsTab()
        {
            TabsSettings.SelectedTab = TabPageClerkDocuments;
        }

        /// <summary>
        /// One shared settings form. A form that was closed and disposed is replaced by a new one,
        /// so callers always get a usable form.
        /// </summary>
        public static FormApplicationSettings Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormApplicationSettings();
                }
                return _instance;
            }
        }

        public FormApplicationSettings()
        {
            // The designer controls must exist first: the Add methods below attach cards to
            // designer pages and measure the controls already there to place themselves.
            InitializeComponent();
            WireClerkDocumentsSettings();
            AddKioskIdleSettings();
            AddThisPcDisplaysCard();
            AddPresentationPcCard();
            AddCcliCard();
            AddAutoFollowCard();
            AddStageLayoutCard();
            AddWebsiteHostingNotice();
            // Runs after AddWebsiteHostingNotice so that it measures the hosting card and stacks
            // below it on the WordPress tab.
            AddWebsiteBackupCard();
            AddLiveStreamMailboxCard();
            AddScriptureListenCard();
            AddNetworkCameraCard();
            AddSoundCard();
            AddPhonePhotosCard();
            // Creates the church mailbox boxes and eye button. AddClearSavedSecretButtons on the
            // next line and WireSecretVisibilityButtons further down both need them to exist
            // already.
            AddChurchMailboxCard();
            AddClearSavedSecretButtons();
            AddAutoUpdateCard();
            AddOutreachNetworkCard();
            AddCensusKeyCard();
            AddServiceRecapSettings();
            AddClassScheduleControls();
            AddHardwareVideoToggle();
            // Tooltips, mnemonics and help buttons are attached after the cards are added, so the
            // controls those cards created are already on the form.
            PrineZo.UI.LorleVelToolTips.Attach(this);
            ApplyDatabaseCopiesButton();
            PrineZo.UI.RockMnemonic.Apply(this);
            FieldHelpButtons.Attach(this);
            WireSpeechEngineLists();
            WireVoiceEngineSync();
            ComboBoxMinistryCountry.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxMinistryStateProvince.DropDownStyle = ComboBoxStyle.DropDownList;
            // Both lists are drop-down-only before the country and state selector takes them over.
            _ministryCountryState.Initialize(ComboBoxMinistryCountry, ComboBoxMinistryStateProvince);
            // Starts empty; SavedSecretFor and ClearSettingsSecret read and blank fields on this
            // object.
            UserSettings = new SettingsData();
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            // Load handlers run in the order they were added, so the Clear saved visibility
            // handler from AddClearSavedSecretButtons runs before MainForm_Load.
            Load += MainForm_Load;
            ComboBoxUiLanguage.SelectedIndexChanged += ComboBoxUiLanguage_SelectedIndexChanged;
            WireSecretVisibilityButtons();
            // Saves the mailbox on this computer first, then pushes it to the website. The local
            // result is passed on so a single report covers both.
            ButtonSyncFormsMailbox.Click += (_, _) => { FormsMailboxPasswordSave storedLocally = SaveFormsMailboxLocal(); ReportFormsMailboxSync(storedLocally); };
            // The notice address row is created here, but its position is set by LayoutMailTab
            // below, which replaces these bounds.
            LabelFormNoticeEmail = new Label { AutoEllipsis = true, Font = new Font("Segoe UI", 12F), ForeColor = PrineZo.UI.RockTheme.Label, BackColor = PrineZo.UI.RockTheme.Card, Location = new Point(16, 252), Name = "LabelFormNoticeEmail", Size = new Size(480, 22), Text = Strings.Settings_ChurchAdminEmail };
            TextBoxFormNoticeEmail = new TextBox { BackColor = Color.White, Font = new Font("Segoe UI", 12F), ForeColor = Color.Black, Location = new Point(16, 276), Name = "TextBoxFormNoticeEmail", Size = new Size(480, 28) };
            PrineZo.UI.LorleVelToolTips.Set(TextBoxFormNoticeEmail, "ApplicationSettings_TextBoxFormNoticeEmail_ToolTip", false);
            groupBox4.Controls.Add(LabelFormNoticeEmail);
            groupBox4.Controls.Add(TextBoxFormNoticeEmail);
            // Also moves the church mailbox card, which AddChurchMailboxCard placed below
            // groupBox4 before groupBox4 was resized here.
            LayoutMailTab();
            WireStreamProviderChoices();
            WireMinistryPageLinks();
            // The check-reading switch is refreshed on every change to the AI key box.
            TextBoxXaiApiKey.TextChanged += (_, _) => ShowCheckReadingSwitch();
            CheckBoxUseGrokVisionForCheckAmounts.CheckedChanged += CheckReadingSwitch_CheckedChanged;
            TabsAccounts.SelectedIndexChanged += AiServicesTab_Selected;
            FillSslChoices("Required");
            // A change counts as the administrator's own choice only when it is not made while the
            // form is filling the database fields.
            ComboBoxDatabaseSsl.SelectedIndexChanged += (_, _) => { if (!_fillingDatabase) { _sslChosenByAdmin = true; } };
            // SuggestSslForServer is called on every keystroke in the server address box.
            TextBoxDatabaseURL.TextChanged += (_, _) => SuggestSslForServer();
            AddBrevoTestEmailControls();
            AddBirthdayImportButton();
            AddSignInSecurityCard();
            AddFirstGiftCard();
        }

        private void AddBrevoTestEmailControls()
        {
            // The label sits at y 240 and the box at y 236, so their text lines up with the
            // 36-pixel button at y 232.
            Label label = new() { AutoEllipsis = true, Font = new Font("Segoe UI", 12F), ForeColor = PrineZo.UI.RockTheme.Label, BackColor = PrineZo.UI.RockTheme.Card, Location = new Point(16, 240), Name = "LabelBrevoTestEmail", Size = new Size(200, 24), Text = "Test email address" };
            TextBoxBrevoTestEmail = new TextBox { BackColor = Color.White, Font = new Font("Segoe UI", 12F), ForeColor = Color.Black, Location = new Point(226, 236), Name = "TextBoxBrevoTestEmail", Size = new Size(420, 28) };
            PrineZo.UI.LorleVelToolTips.Set(TextBoxBrevoTestEmail, "ApplicationSettings_TextBoxBrevoTestEmail_ToolTip", false);
            PrineZo.UI.RockPillButton send = new() { Name = "ButtonBrevoSendTestEmail", Text = Strings.Mail_ButtonSendTestEmail_Text, AccessibleName = Strings.Mail_ButtonSendTestEmail_Text, Font = new Font("Segoe UI Semibold", 12F), Location = new Point(660, 232), Size = new Size(200, 36), CenterText = true, IsLight = true, ForeColor = PrineZo.UI.RockTheme.Header, UseVisualStyleBackColor = false };
            PrineZo.UI.LorleVelToolTips.Set(send, "ApplicationSettings_ButtonBrevoSendTestEmail_ToolTip", false);
            send.Click += ButtonBrevoSendTestEmail_Click;
            GroupBoxBrevo.Controls.Add(label);
            GroupBoxBrevo.Controls.Add(TextBoxBrevoTestEmail);
            GroupBoxBrevo.Controls.Add(send);
        }

        /// <summary>
        /// TryRecipient either gives the recipient to use or a reason it cannot be used. After a
        /// Yes, the probe is sent on the UI thread under a wait cursor; the finally restores the
        /// cursor whether or not the send throws. The dialog title and icon follow sent.Accepted.
        /// </summary>
        private void ButtonBrevoSendTestEmail_Click(object? sender, EventArgs e) { string entered = TextBoxBrevoTestEmail.Text ?? string.Empty; if (!CalendarMailDelivery.TryRecipient(entered, out string recipient, out string reason)) { OwnedDialog.ShowMessage(this, reason, "Send test email", MessageBoxButtons.OK, MessageBoxIcon.Information); return; } DialogResult confirmed = OwnedDialog.ShowMessage(this, "Send a short test message, and a second message with a small attachment, to " + recipient + "?", "Send test email", MessageBoxButtons.YesNo, MessageBoxIcon.Question); if (confirmed != DialogResult.Yes) { return; } UseWaitCursor = true; MinistryOutboundMail.SettingsTestResult sent; try { sent = MinistryOutboundMail.SendSettingsProbe(recipient); } finally { UseWaitCursor = false; } OwnedDialog.ShowMessage(this, sent.UserText, sent.Accepted ? "Email accepted" : "Email not sent", MessageBoxButtons.OK, sent.Accepted ? MessageBoxIcon.Information : MessageBoxIcon.Warning); }

        private void WireSecretVisibilityButtons()
        {
            // Some of these buttons are created in code, so the array can hold nulls. Buttons left
            // out of this list get no reveal behavior.
            Button[] buttons = new[] { ButtonShowDatabasePassword, ButtonShowWordPressAppPassword, ButtonShowFormsMailboxPassword, ButtonShowNotificationPin, ButtonShowChurchMailboxPassword, ButtonShowMuxSecretKey, ButtonShowMuxTokenID, ButtonShowBrevoApiKey, ButtonShowTwilioAccountSid, ButtonShowTwilioAuthToken, ButtonShowTwilioFromPhoneNumber, ButtonShowTwilioStudioFlowSid, ButtonShowGoogleCalendarApiKey, ButtonShowXaiApiKey, ButtonShowObsWebSocketPassword, ButtonShowMuxStreamKey, ButtonShowYouTubeStreamKey, ButtonShowFacebookStreamKey, ButtonShowVimeoStreamKey };
            List<Button> owned = new();
            // Only non-null buttons get the click handler and are handed to SecretEye.Bind.
            foreach (Button? button in buttons) { if (button == null) { continue; } button.Click += ButtonShowSecret_Click; owned.Add(button); }
            PrineZo.UI.SecretEye.Bind(this, owned);
        }

        /// <summary>
        /// The button's Tag names its box, and Controls.Find searches the whole form for it. A box
        /// counts as masked under either masking property. Going from masked to shown, an empty box
        /// fetches the saved value and a box with typed text simply shows it; even when fetching is
        /// refused, the empty box is unmasked. Going from shown to masked, the revealed value is
        /// forgotten first, emptying the box if it is unchanged.
        /// </summary>
        private void ButtonShowSecret_Click(object? sender, EventArgs e) { if (sender is not Button button || button.Tag is not string name) { return; } Control[] found = Controls.Find(name, true); if (found.Length == 0 || found[0] is not TextBox box) { return; } bool masked = box.UseSystemPasswordChar || box.PasswordChar != '\0'; if (masked) { if (box.Text.Length == 0) { RevealSavedSecret(box); } } else { ForgetRevealedSecret(box, releasePurgeWindow: true); } ApplySecretMask(box, !masked); if (button is PrineZo.UI.RockPillButton pill) { PrineZo.UI.SecretEye.Show(pill, !masked); } }

        private void RevealSavedSecret(TextBox textBox)
        {
            // Only administrators may see a stored value; the refusal is logged with the box name
            // but not the value.
            if (!DatabaseAdmin())
            {
                SimpleFileLogger.LogWarning("App Settings: a saved secret for " + textBox.Name + " was not shown because the signed-in person is not an administrator.");
                OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_SecretRevealAdminOnly"), Text);
                return;
            }
            string saved;
            // A read that throws is reported as a failure to decrypt on this PC, and the box stays
            // empty.
            try { saved = SavedSecretFor(textBox); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("App Settings: the saved secret for " + textBox.Name + " could not be decrypted on this PC.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_SecretRevealFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Nothing is stored: the box stays empty and nothing is remembered.
            if (string.IsNullOrEmpty(saved)) { return; }
            textBox.Text = saved;
            // Remembered so a later save finds the box unchanged and keeps the stored value
            // instead of writing it back.
            _revealedSecrets[textBox] = saved;
        }
            /// <summary>
        /// The text the person typed into a secret box. A revealed saved value that was left as it
        /// was counts as untouched, so it reads as empty.
        /// </summary>
        private string EditedSecretText(TextBox box)
        {
            if (box == null) return string.Empty;
            string text = box.Text ?? string.Empty;
            // The comparison is exact. With "abc" revealed, an untouched box gives "" but "abcd"
            // gives "abcd", so any edit makes the whole text count as typed.
            return _revealedSecrets.TryGetValue(box, out string revealed) && text == revealed ? string.Empty : text;
        }

        /// <summary>
        /// Drops a revealed saved value: the box is emptied if it still shows it, and it is no
        /// longer remembered. releasePurgeWindow is true when the person masks the box again.
        /// </summary>
        private void ForgetRevealedSecret(TextBox box, bool releasePurgeWindow)
        {
            // Boxes with no revealed value are left alone, typed text included.
            if (box == null || !_revealedSecrets.TryGetValue(box, out string revealed)) return;
            // Text the person has edited stays in the box. Only the memory of the saved value
            // goes, so that text now counts as typed.
            if (box.Text == revealed) box.Text = string.Empty;
            _revealedSecrets.Remove(box);
        }

        /// <summary>
        /// Showing a box must clear PasswordChar too, because a PasswordChar set in the designer
        /// still masks the box once UseSystemPasswordChar is off. Masking needs only
        /// UseSystemPasswordChar, which takes precedence when set.
        /// </summary>
        private static void ApplySecretMask(TextBox box, bool masked)
        {
            if (box == null) return;
            box.UseSystemPasswordChar = masked;
            if (!masked) box.PasswordChar = '\0';
        }

        /// <summary>
        /// Fills the forms mailbox part of the Mail tab from the active church. The password and
        /// the notification PIN never show on load: the boxes stay empty, and the eye fetches the
        /// saved value for an administrator.
        /// </summary>
        private void ShowFormsMailbox()
        {
            ChurchTenantService church = ChurchTenantService.Instance;
            TextBoxFormsMailbox.Text = church.FormsMailboxAddress;
            TextBoxFormsImapHost.Text = church.FormsImapHost;
            // Written with the invariant culture so the invariant parse in SaveFormsMailboxLocal
            // reads it back the same way.
            TextBoxFormsImapPort.Text = church.FormsImapPort.ToString(CultureInfo.InvariantCulture);
            TextBoxWebmailAddress.Text = church.StoredWebmailAddress;
            // The remembered value is dropped before the box is emptied, so a stale entry cannot
            // match later text.
            ForgetRevealedSecret(TextBoxFormsMailboxPassword, releasePurgeWindow: false);
            TextBoxFormsMailboxPassword.Text = string.Empty;
            TextBoxFormsMailboxPassword.PlaceholderText = FormsMailboxLogin.HasPassword() ? "Saved on this computer" : string.Empty;
            ForgetRevealedSecret(TextBoxNotificationPin, releasePurgeWindow: false);
            TextBoxNotificationPin.Text = string.Empty;
            TextBoxNotificationPin.PlaceholderText = ChurchSecretStore.ReadActive(ChurchSecretStore.NotificationPin).Length > 0 ? "Saved on this computer" : string.Empty;
            // A freshly filled form has nothing pending, so the save state returns to Kept.
            _formsMailboxPasswordSave = FormsMailboxPasswordSave.Kept;
            ShowChurchMailbox();
        }

        /// <summary>
        /// Fills the church mailbox card. A blank address means the Ministry Email login, which
        /// the empty box names as its placeholder.
        /// </summary>
        private void ShowChurchMailbox()
        {
            // The card's boxes exist only after AddChurchMailboxCard has run.
            if (TextBoxChurchMailbox == null || TextBoxChurchMailboxPassword == null) { return; }
            ChurchTenantService church = ChurchTenantService.Instance;
            TextBoxChurchMailbox.Text = church.ChurchMailboxAddress;
            string ministryMailbox = (church.MinistrySmtpUser ?? string.Empty).Trim();
            TextBoxChurchMailbox.PlaceholderText = ministryMailbox;
            ForgetRevealedSecret(TextBoxChurchMailboxPassword, releasePurgeWindow: false);
            TextBoxChurchMailboxPassword.Text = string.Empty;
            TextBoxChurchMailboxPassword.PlaceholderText = ChurchMailboxLogin.ReadPassword().Length > 0 ? "Saved on this computer" : string.Empty;
            // Both parts are optional. With Ministry user U, host H and port 993 the label reads
            // "A blank address uses the Ministry Email, U. Mail is read from H:993." Trim drops
            // the trailing space when there is no server part.
            string fallback = ministryMailbox.Length == 0 ? string.Empty : "A blank address uses the Ministry Email, " + ministryMailbox + ". ";
            string server = church.FormsImapHost.Length == 0 ? string.Empty : "Mail is read from " + church.FormsImapHost + ":" + church.FormsImapPort.ToString(CultureInfo.InvariantCulture) + ".";
            LabelChurchMailboxReadOnly.Text = (fallback + server).Trim();
            // Earlier sign-in test results are cleared so they do not describe mailbox values that
            // have since changed.
            LabelFormsSignInResult.Text = string.Empty;
            LabelChurchSignInResult.Text = string.Empty;
        }

        /// <summary>
        /// The value stored behind a secret box, read from the store that box is saved to. A box
        /// with no store behind it gives an empty string.
        /// </summary>
        private string SavedSecretFor(TextBox box)
        {
            // The database password is looked up from the login that was shown on the form,
            // through ReusedDatabasePassword.
            if (box == TextBoxDatabasePassword)
            {
                return ReusedDatabasePassword(new DatabaseLogin { Server = _shownDatabaseServer, Database = _shownDatabaseName, User = _shownDatabaseUser });
            }
            // These stores are checked before the UserSettings guard, so they still answer when
            // UserSettings is null. Exceptions from any store pass to the caller; both callers
            // catch them.
            if (box == TextBoxFormsMailboxPassword) { return FormsMailboxLogin.ReadPassword(); }
            if (box == TextBoxChurchMailboxPassword) { return ChurchMailboxLogin.ReadPassword(); }
            if (box == TextBoxNotificationPin) { return ChurchSecretStore.ReadActive(ChurchSecretStore.NotificationPin); }
            // Reads the key for the draft's current provider from the saved draft on disk, not
            // from the in-memory draft.
            if (box == TextBoxXaiApiKey) { return AiSetupDraft.Load().Key(AiProviderCatalog.Get(_aiDraft.ProviderId).Id); }
            if (box == TextBoxCensusKey) { return CensusKeyStore.Read(); }
            // Every box after this point is backed by a UserSettings field. Without settings each
            // gives an empty string, and a null field also gives empty.
            if (UserSettings == null) { return string.Empty; }
            if (box == TextBoxWordPressAppPassword) { return UserSettings.WordPressAppPassword ?? string.Empty; }
            if (box == TextBoxObsWebSocketPassword) { return UserSettings.ObsWebSocketPassword ?? string.Empty; }
            if (box == TextBoxMuxStreamKey) { return UserSettings.MuxStreamKey ?? string.Empty; }
            if (box == TextBoxMuxTokenID) { return UserSettings.MuxTokenID ?? string.Empty; }
            if (box == TextBoxMuxSecretKey) { return UserSettings.MuxSecretKey ?? string.Empty; }
            if (box == TextBoxYouTubeStreamKey) { return UserSettings.YouTubeStreamKey ?? string.Empty; }
            if (box == TextBoxFacebookStreamKey) { return UserSettings.FacebookStreamKey ?? string.Empty; }
            if (box == TextBoxVimeoStreamKey) { return UserSettings.VimeoStreamKey ?? string.Empty; }
            if (box == TextBoxBrevoApiKey) { return UserSettings.BrevoApiKey ?? string.Empty; }
            if (box == TextBoxTwilioAccountSid) { return UserSettings.TwilioAccountSid ?? string.Empty; }
            if (box == TextBoxTwilioAuthToken) { return UserSettings.TwilioAuthToken ?? string.Empty; }
            if (box == TextBoxTwilioFromPhoneNumber) { return UserSettings.TwilioFromPhoneNumber ?? string.Empty; }
            if (box == TextBoxTwilioStudioFlowSid) { return UserSettings.TwilioStudioFlowSid ?? string.Empty; }
            if (box == TextBoxGoogleCalendarApiKey) { return UserSettings.GoogleCalendarApiKey ?? string.Empty; }
            if (box == TextBoxLiveStreamPptMailboxPassword) { return UserSettings.LiveStreamPptMailboxPassword ?? string.Empty; }
            if (box == TextBoxCameraPassword) { return UserSettings.CameraPassword ?? string.Empty; }
            return string.Empty;
        }

        /// <summary>
        /// Adds the kiosk sign-out card under the controls already on the Kiosk page: the
        /// on-screen keyboard switch, the time in seconds for each role, the warning seconds
        /// before a kiosk signs out, whether kiosk edits wait for approval, and the newsletter
        /// post author, category and default page address.
        /// </summary>
        private void AddKioskIdleSettings()
        {
            Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            int cardTop = 16;
            // The card goes 20 pixels below the lowest control already on the page, and never
            // higher than y 16.
            foreach (Control existing in PanelKiosk.Controls) { cardTop = Math.Max(cardTop, existing.Bottom + 20); }
            // A height of 548 fits the last row at y 496, which is 28 high, with margin below.
            RockCardPanel card = new() { Name = "CardKioskIdle", BackColor = RockTheme.Card, Location = new Point(8, cardTop), Size = new Size(990, 548), Title = "Kiosk sign-out" };
            // One row: the label on the left and its box on the right.
            TextBox Row(string name, string text, int top, int width)
            {
                card.Controls.Add(new Label { Name = "Label" + name, AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, top), Size = new Size(600, 28), TextAlign = ContentAlignment.MiddleLeft, Text = text });
                TextBox box = new() { Name = "TextBox" + name, BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(630, top), Size = new Size(width, 28) };
                card.Controls.Add(box);
                return box;
            }
            _autoKeyboard = new RockToggle { Name = "ToggleAutoOnScreenKeyboard", AutoSize = false, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 56), Size = new Size(940, 32), Text = "Show the on-screen keyboard when a box is chosen" };
            card.Controls.Add(_autoKeyboard);
            _kioskMember = Row("KioskMember", "Member time in seconds", 100, 80);
            _kioskVisitor = Row("KioskVisitor", "Visitor time in seconds", 144, 80);
            _kioskStaff = Row("KioskStaff", "Staff time in seconds", 188, 80);
            _kioskPastor = Row("KioskPastor", "Pastor time in seconds", 232, 80);
            _kioskAdmin = Row("KioskAdmin", "Admin time in seconds", 276, 80);
            // The warning row is built by hand with the same positions Row uses, at y 320.
            Label warningLabel = new() { Name = "LabelKioskWarning", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 320), Size = new Size(600, 28), TextAlign = ContentAlignment.MiddleLeft, Text = "Seconds of warning before a kiosk signs out" };
            _kioskWarning = new TextBox { Name = "TextBoxKioskWarning", BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(630, 320), Size = new Size(80, 28) };
            _kioskApproval = new CheckBox { Name = "CheckBoxKioskApproval", AutoSize = false, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 364), Size = new Size(940, 32), Text = "Changes made at a kiosk wait for staff approval" };
            card.Controls.Add(warningLabel);
            card.Controls.Add(_kioskWarning);
            card.Controls.Add(_kioskApproval);
            _newsletterAuthor = Row("NewsletterAuthor", "Newsletter post author", 408, 330);
            _newsletterCategory = Row("NewsletterCategory", "Newsletter post category", 452, 330);
            _newsletterPageUrl = Row("NewsletterPageUrl", "Newsletter default page address", 496, 330);
            PanelKiosk.Controls.Add(card);
        }

        /// <summary>
        /// Adds the website card to the WordPress tab. When the church's website is hosted by
        /// LorleVel™ the card says so, because the hosting service looks after the website
        /// database. Otherwise it holds the website database user and host, and the grant
        /// commands for them.
        /// </summary>
        private void AddWebsiteHostingNotice()
        {
            Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            int cardTop = 8;
            // Stacks 12 pixels below the lowest control already on the WordPress tab.
            foreach (Control existing in TabPageWordPress.Controls) { cardTop = Math.Max(cardTop, existing.Bottom + 12); }
            RockCardPanel card = new() { Name = "CardWebsiteHosting", BackColor = RockTheme.Card, Location = new Point(8, cardTop), Size = new Size(1016, 120), Title = "Website database" };
            TabPageWordPress.Controls.Add(card);
            // With hosting active, only the notice label is added. The user, host and
            // grant-command fields are not created by this method, and the card keeps its
            // 120-pixel height.
            if (WebsiteHostingEntitlement.WebsiteHostingActive)
            {
                _websiteIncluded = new Label { Name = "LabelWebsiteIncluded", AutoSize = false, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 56), Size = new Size(976, 52), Text = "This church's website is hosted by LorleVel™. The hosting service looks after the website database and its grants." };
                card.Controls.Add(_websiteIncluded);
                return;
            }
            Label userLabel = new() { Name = "LabelWebsiteDbUser", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 56), Size = new Size(300, 28), TextAlign = ContentAlignment.MiddleLeft, Text = "Website database user" };
            _websiteDbUser = new TextBox { Name = "TextBoxWebsiteDbUser", BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(330, 56), Size = new Size(520, 28) };
            Label hostLabel = new() { Name = "LabelWebsiteDbHost", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 96), Size = new Size(300, 28), TextAlign = ContentAlignment.MiddleLeft, Text = "Website server address" };
            _websiteDbHost = new TextBox { Name = "TextBoxWebsiteDbHost", BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(330, 96), Size = new Size(520, 28) };
            // Read-only Consolas with no wrapping keeps each grant command on its own line, with
            // scroll bars for long lists.
            _websiteGrantCommands = new TextBox { Name = "TextBoxWebsiteGrantCommands", BackColor = Color.White, ForeColor = Color.Black, Font = new Font("Consolas", 10F), Location = new Point(20, 140), Size = new Size(976, 120), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, WordWrap = false };
            card.Controls.Add(userLabel);
            card.Controls.Add(_websiteDbUser);
            card.Controls.Add(hostLabel);
            card.Controls.Add(_websiteDbHost);
            card.Controls.Add(_websiteGrantCommands);
            // The card grows to fit the grant box: 140 + 120 + 16 gives 276.
            card.Height = _websiteGrantCommands.Bottom + 16;
        }

        /// <summary>
        /// Adds the website backup card to the WordPress tab, below the website database card: the
        /// website's host and server sign-in (Website Setup) and the website backup schedule
        /// (Website Backup). Both work from the website address and login on this tab.
        /// </summary>
        private void AddWebsiteBackupCard()
        {
            int cardTop = 8;
            // Measured again at this point, so the card lands below the website database card just
            // added.
            foreach (Control existing in TabPageWordPress.Controls) { cardTop = Math.Max(cardTop, existing.Bottom + 12); }
            RockCardPanel card = new() { Name = "CardWebsiteBackup", BackColor = RockTheme.Card, Location = new Point(8, cardTop), Size = new Size(1016, 120), Title = Strings.Get("ApplicationSettings_CardWebsiteBackup_Title") };
            RockPillButton setup = SecretPill("ButtonWebsiteSetup", Strings.Get("WebsiteSetup_Form_Text"), "ApplicationSettings_ButtonWebsiteSetup_ToolTip");
            setup.Location = new Point(20, 56);
            // using disposes each dialog once it closes, so every click builds a new one.
            setup.Click += (_, _) => { using FormWebsiteSetup form = new(); OwnedDialog.ShowDialogInFront(this, form); };
            RockPillButton backup = SecretPill("ButtonWebsiteBackup", Strings.WebsiteBackup_Form, "ApplicationSettings_ButtonWebsiteBackup_ToolTip");
            backup.Location = new Point(setup.Right + 12, 56);
            backup.Click += (_, _) => { using FormWebsiteBackup form = new(); OwnedDialog.ShowDialogInFront(this, form); };
            card.Controls.Add(setup);
            card.Controls.Add(backup);
            TabPageWordPress.Controls.Add(card);
        }

        /// <summary>
        /// Adds the church mailbox card to the Mail tab: the address and app password of the
        /// mailbox the church reads its own mail from, and a sign-in test for it and for the
        /// forms mailbox.
        /// </summary>
        private void AddChurchMailboxCard()
        {
            Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            // Placed below groupBox4 for now; LayoutMailTab moves it again after groupBox4 is
            // resized.
            CardChurchMailbox = new RockCardPanel { Name = "CardChurchMailbox", BackColor = RockTheme.Card, Location = new Point(8, groupBox4.Bottom + 12), Size = new Size(1016, 300), Title = "Church mailbox" };
            LabelChurchMailbox = new Label { Name = "LabelChurchMailbox", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 56), Size = new Size(300, 28), TextAlign = ContentAlignment.MiddleLeft, Text = "Church mailbox address" };
            TextBoxChurchMailbox = new TextBox { Name = "TextBoxChurchMailbox", BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(330, 56), Size = new Size(520, 28) };
            LabelChurchMailboxPassword = new Label { Name = "LabelChurchMailboxPassword", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(20, 96), Size = new Size(300, 28), TextAlign = ContentAlignment.MiddleLeft, Text = "Church mailbox app password" };
            TextBoxChurchMailboxPassword = new TextBox { Name = "TextBoxChurchMailboxPassword", BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(330, 96), Size = new Size(520, 28), UseSystemPasswordChar = true };
            // The Tag names the password box so ButtonShowSecret_Click can find it. The click is
            // wired later by WireSecretVisibilityButtons, which runs after this method in the
            // constructor.
            ButtonShowChurchMailboxPassword = new RockPillButton { Name = "ButtonShowChurchMailboxPassword", CenterText = true, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), ForeColor = RockTheme.Header, IsLight = true, Location = new Point(860, 96), Size = new Size(44, 28), TabStop = false, Tag = "TextBoxChurchMailboxPassword", Text = string.Empty, UseVisualStyleBackColor = false };
            LabelChurchMailboxReadOnly = new Label { Name = "LabelChurchMailboxReadOnly", AutoSize = false, BackColor = RockTheme.Card, ForeColor = Color.DimGray, Font = inputFont, Location = new Point(20, 136), Size = new Size(976, 48) };
            ButtonTestFormsSignIn = new RockPillButton { Name = "ButtonTestFormsSignIn", CenterText = true, Font = new Font("Segoe UI Semibold", 12F), ForeColor = RockTheme.Header, IsLight = true, Location = new Point(20, 192), Size = new Size(300, 40), Text = "Test forms mailbox sign-in", UseVisualStyleBackColor = false };
            LabelFormsSignInResult = new Label { Name = "LabelFormsSignInResult", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(330, 198), Size = new Size(666, 28) };
            ButtonTestChurchSignIn = new RockPillButton { Name = "ButtonTestChurchSignIn", CenterText = true, Font = new Font("Segoe UI Semibold", 12F), ForeColor = RockTheme.Header, IsLight = true, Location = new Point(20, 244), Size = new Size(300, 40), Text = "Test church mailbox sign-in", UseVisualStyleBackColor = false };
            LabelChurchSignInResult = new Label { Name = "LabelChurchSignInResult", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(330, 250), Size = new Size(666, 28) };
            CardChurchMailbox.Controls.Add(LabelChurchMailbox);
            CardChurchMailbox.Controls.Add(TextBoxChurchMailbox);
            CardChurchMailbox.Controls.Add(LabelChurchMailboxPassword);
            CardChurchMailbox.Controls.Add(TextBoxChurchMailboxPassword);
            CardChurchMailbox.Controls.Add(ButtonShowChurchMailboxPassword);
            CardChurchMailbox.Controls.Add(LabelChurchMailboxReadOnly);
            CardChurchMailbox.Controls.Add(ButtonTestFormsSignIn);
            CardChurchMailbox.Controls.Add(LabelFormsSignInResult);
            CardChurchMailbox.Controls.Add(ButtonTestChurchSignIn);
            CardChurchMailbox.Controls.Add(LabelChurchSignInResult);
            TabPageMail.Controls.Add(CardChurchMailbox);
            ButtonTestFormsSignIn.Click += async (_, _) =>
            {
                // Tests the values on screen before they are saved. A password left empty, or one
                // still showing the unchanged revealed value, falls back to the stored password.
                string password = EditedSecretText(TextBoxFormsMailboxPassword);
                if (password.Length == 0) { password = FormsMailboxLogin.ReadPassword(); }
                // An unparsable port leaves 0, and the login is passed on with that 0.
                int.TryParse(TextBoxFormsImapPort.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int port);
                await TestMailboxSignInAsync(new FormsMailboxLogin(TextBoxFormsMailbox.Text, password, TextBoxFormsImapHost.Text, port), ButtonTestFormsSignIn, LabelFormsSignInResult);
            };
            ButtonTestChurchSignIn.Click += async (_, _) =>
            {
                // Host and port always come from the active church's saved login; only the address
                // and password can come from the boxes.
                ChurchMailboxLogin saved = ChurchMailboxLogin.ForActiveChurch();
                string address = TextBoxChurchMailbox.Text.Trim().Length > 0 ? TextBoxChurchMailbox.Text : saved.Address;
                string password = EditedSecretText(TextBoxChurchMailboxPassword);
                if (password.Length == 0) { password = saved.Password; }
                await TestMailboxSignInAsync(new FormsMailboxLogin(address, password, saved.Host, saved.Port), ButtonTestChurchSignIn, LabelChurchSignInResult);
            };
        }

        /// <summary>
        /// Signs in to the mailbox over IMAP with SSL and signs out again, off the UI thread, and
        /// shows the outcome beside the button. The password is taken out of any error text.
        /// </summary>
        private async Task TestMailboxSignInAsync(FormsMailboxLogin login, Button button, Label result)
        {
            // An incomplete login is rejected before any connection, with the message shown in the
            // danger color.
            if (!login.IsReady)
            {
                result.ForeColor = RockTheme.Danger;
                result.Text = "Fill in the address, the password and the mail server first.";
                return;
            }
            // The button stays disabled until the attempt ends, so a second click cannot start an
            // overlapping sign-in.
            button.Enabled = false;
            result.ForeColor = RockTheme.Label;
            result.Text = "Signing in…";
            string outcome;
            bool ok;
            try
            {
                // The blocking MailKit calls run on a worker thread. The await resumes on the UI
                // thread, so the controls below can be updated directly.
                await Task.Run(() =>
                {
                    using ImapClient client = new ImapClient();
                    // The timeout is in milliseconds: 30 seconds per operation.
                    client.Timeout = 30000;
                    // true asks MailKit for SSL on connect, not for an upgrade after a plain
                    // connection.
                    client.Connect(login.Host, login.Port, true);
                    client.Authenticate(login.Address, login.Password);
                    // true sends a proper logout before closing, so the test leaves no session
                    // open.
                    client.Disconnect(true);
                });
                ok = true;
                outcome = "Signed in to " + login.Address + ".";
            }
            catch (Exception ex)
            {
                ok = false;
                // The password is taken out of the error text before it is shown or logged.
                outcome = login.SignInFailedMessage + ": " + FormsMailboxLogin.WithoutSecret(ex.Message, login.Password);
                SimpleFileLogger.LogWarning("App Settings: " + outcome);
            }
            // The form may have been closed during the wait; its controls are then disposed and
            // must not be touched.
            if (IsDisposed) { return; }
            button.Enabled = true;
            result.ForeColor = ok ? RockTheme.Label : RockTheme.Danger;
            result.Text = outcome;
        }

        /// <summary>
        /// Adds the Census tab under Accounts, with the Census key used to find the neighborhoods
        /// around the church. The key is saved as soon as Save key is pressed.
        /// </summary>
        private void AddCensusKeyCard()
        {
            Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TabPageCensus = new TabPage { Name = "TabPageCensus", AutoScroll = true, BackColor = RockTheme.Page, Text = "Census" };
            RockCardPanel card = new() { Name = "CardCensusKey", BackColor = RockTheme.Card, Location = new Point(24, 24), Size = new Size(980, 220), Title = "Census" };
            Label keyLabel = new() { Name = "LabelCensusKey", AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(24, 56), Size = new Size(220, 28), TextAlign = ContentAlignment.MiddleLeft, Text = Strings.Get("Census_KeyLabel") };
            // The box is filled with the saved key when the card is built and stays masked.
            TextBoxCensusKey = new TextBox { Name = "TextBoxCensusKey", BackColor = Color.White, ForeColor = Color.Black, Font = inputFont, Location = new Point(250, 56), Size = new Size(420, 28), UseSystemPasswordChar = true, Text = CensusKeyStore.Read() };
            RockPillButton saveKey = new() { Name = "ButtonSaveCensusKey", CenterText = true, Font = new Font("Segoe UI Semibold", 12F), ForeColor = RockTheme.Header, IsLight = true, Location = new Point(684, 50), Size = new Size(260, 40), Text = Strings.Get("Census_SaveKey"), UseVisualStyleBackColor = false };
            LinkLabel keyLink = new() { Name = "LinkGetCensusKey", AutoSize = true, BackColor = RockTheme.Card, Font = inputFont, Location = new Point(24, 104), LinkBehavior = LinkBehavior.HoverUnderline, Text = Strings.Get("Census_GetKeyLink") };
            LabelCensusStatus = new Label { Name = "LabelCensusStatus", AutoSize = false, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(24, 144), Size = new Size(920, 56) };
            // Save key writes at once, separate from the form's other saves. The status line
            // reports whether CensusKeyStore.Save succeeded.
            saveKey.Click += (_, _) => LabelCensusStatus.Text = CensusKeyStore.Save(TextBoxCensusKey.Text) ? Strings.Get("Census_KeySaved") : Strings.Get("Census_KeyNotSaved");
            keyLink.LinkClicked += (_, _) => CensusKeyStore.OpenSignupPage();
            LorleVelToolTips.Set(TextBoxCensusKey, "Census_Key_ToolTip");
            LorleVelToolTips.Set(saveKey, "Census_SaveKey_ToolTip");
            LorleVelToolTips.Set(keyLink, "Census_KeyLink_ToolTip");
            card.Controls.Add(keyLabel);
            card.Controls.Add(TextBoxCensusKey);
            card.Controls.Add(saveKey);
            card.Controls.Add(keyLink);
            card.Controls.Add(LabelCensusStatus);
            TabPageCensus.Controls.Add(card);
            TabsAccounts.Controls.Add(TabPageCensus);
        }

        /// <summary>
        /// Adds the Service Recap settings on the Stream page, under the stream services. The
        /// settings control saves each change itself.
        /// </summary>
        private void AddServiceRecapSettings()
        {
            // Placed 16 pixels below the stream services tab control on the Stream page.
            ServiceRecapSettingsHost recap = new() { Name = "ServiceRecapSettings", Location = new Point(8, tabControl1.Bottom + 16) };
            PanelStream.Controls.Add(recap);
        }

        /// <summary>
        /// Adds the church's class time under the ministry information: a day, where the first
        /// entry means no class, and the start and end times.
        /// </summary>
        private void AddClassScheduleControls()
        {
            Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RockCardPanel card = new() { Name = "CardClassSchedule", BackColor = RockTheme.Card, Location = new Point(8, GrouBoxMinistryInformation.Bottom + 12), Size = new Size(1016, 110), Title = Strings.Get("ApplicationSettings_LabelClassSchedule_Text") };
            _classScheduleDay = new ComboBox { Name = "ComboBoxClassScheduleDay", DropDownStyle = ComboBoxStyle.DropDownList, Font = inputFont, Location = new Point(20, 56), Size = new Size(220, 28) };
            // Item 0 means no class. Items 1 to 7 are days 0 to 6, matching the offset of one in
            // ShowChurchClassSchedule and SaveChurchClassScheduleFromForm.
            _classScheduleDay.Items.Add("No class");
            for (int day = 0; day < 7; day++) { _classScheduleDay.Items.Add(Strings.Get("ClassSchedule_Days_" + day.ToString(CultureInfo.InvariantCulture))); }
            _classScheduleDay.SelectedIndex = 0;
            _classScheduleStart = ClassScheduleClock("DateTimePickerClassScheduleStart", "ApplicationSettings_ClassScheduleStart_ToolTip", new Point(260, 56));
            Label to = new() { Name = "LabelClassScheduleTo", AutoSize = false, BackColor = RockTheme.Card, ForeColor = RockTheme.Label, Font = inputFont, Location = new Point(420, 56), Size = new Size(40, 28), TextAlign = ContentAlignment.MiddleCenter, Text = "–" };
            _classScheduleEnd = ClassScheduleClock("DateTimePickerClassScheduleEnd", "ApplicationSettings_ClassScheduleEnd_ToolTip", new Point(470, 56));
            // The end time defaults to 9:00, an hour after the start time's default.
            _classScheduleEnd.Value = DateTime.Today.AddHours(9);
            card.Controls.Add(_classScheduleDay);
            card.Controls.Add(_classScheduleStart);
            card.Controls.Add(to);
            card.Controls.Add(_classScheduleEnd);
            TabPageChurch.Controls.Add(card);
        }

        /// <summary>
        /// A language picked in the header is saved and used from now on. Filling the picker
        /// while the form loads does not count as a pick.
        /// </summary>
        private void ComboBoxUiLanguage_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (_bindingLanguage) { return; }
            string code = SelectedLanguageCode();
            AppLanguage.SaveChoice(code);
            // Keeps the in-memory settings in step with the choice just saved.
            if (UserSettings != null) { UserSettings.UiLanguage = code; }
        }

        /// <summary>
        /// Keeps the forms mailbox on this computer: the address with the server it is read from,
        /// the webmail address, the notification PIN and the church mailbox. A password box left
        /// empty keeps the saved password. The result says what happened to the forms mailbox
        /// password.
        /// </summary>
        private FormsMailboxPasswordSave SaveFormsMailboxLocal()
        {
            ChurchTenantService church = ChurchTenantService.Instance;
            // An unparsable port leaves 0, and that 0 is passed to the save.
            int.TryParse(TextBoxFormsImapPort.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int port);
            // A failed address save is only logged; the passwords below are still attempted.
            if (!church.TrySaveActiveFormsMailbox(TextBoxFormsMailbox.Text, TextBoxFormsImapHost.Text, port, TextBoxWebmailAddress.Text))
            {
                SimpleFileLogger.LogWarning("App Settings: the forms mailbox address could not be saved on this computer.");
            }
            FormsMailboxPasswordSave result = FormsMailboxPasswordSave.Kept;
            string password = EditedSecretText(TextBoxFormsMailboxPassword);
            // A blank, whitespace-only or unchanged revealed password leaves the result as Kept. A
            // new password is stored exactly as typed, spaces included.
            if (password.Trim().Length > 0)
            {
                result = ChurchSecretStore.TrySave(ChurchSecretStore.FormsMailboxPassword, FormsMailboxLogin.OwnerChurchId(), password)
                    ? FormsMailboxPasswordSave.Stored : FormsMailboxPasswordSave.StoreFailed;
            }
            string pin = EditedSecretText(TextBoxNotificationPin);
            // Unlike the passwords, the PIN is trimmed before it is stored. Its failure is only
            // logged and does not change the result.
            if (pin.Trim().Length > 0 && !ChurchSecretStore.TrySaveActive(ChurchSecretStore.NotificationPin, pin.Trim()))
            {
                SimpleFileLogger.LogWarning("App Settings: the notification PIN could not be saved on this computer.");
            }
            if (TextBoxChurchMailbox != null && TextBoxChurchMailboxPassword != null)
            {
                if (!church.TrySaveChurchMailboxAddress(TextBoxChurchMailbox.Text))
                {
                    SimpleFileLogger.LogWarning("App Settings: the church mailbox address could not be saved on this computer.");
                }
                string churchPassword = EditedSecretText(TextBoxChurchMailboxPassword);
                // The church mailbox password follows the same blank-keeps-saved rule. Its failure
                // is logged but is not reflected in the result, which describes only the forms
                // mailbox password.
                if (churchPassword.Trim().Length > 0 && !ChurchSecretStore.TrySave(ChurchSecretStore.ChurchMailboxPassword, FormsMailboxLogin.OwnerChurchId(), churchPassword))
                {
                    SimpleFileLogger.LogWarning("App Settings: the church mailbox password could not be saved on this computer.");
                }
            }
            // Kept on the form as well as returned.
            _formsMailboxPasswordSave = result;
            return result;
        }

        /// <summary>
        /// Sends the forms mailbox and the notice address to the church website, then tells the
        /// person in one message what was kept here and what the website kept.
        /// </summary>
        private void ReportFormsMailboxSync(FormsMailboxPasswordSave storedLocally)
        {
            // Read before ShowFormsMailbox empties the box at the end of this method.
            string password = EditedSecretText(TextBoxFormsMailboxPassword);
            FormsMailboxSyncResult website;
            UseWaitCursor = true;
            // The push runs on the UI thread under a wait cursor; the finally restores the cursor
            // even if the push throws.
            try { website = FormsMailboxSync.Push(TextBoxFormsMailbox.Text, TextBoxFormNoticeEmail?.Text); }
            finally { UseWaitCursor = false; }
            string report = FormsMailboxSync.CombineReport(storedLocally, website, password);
            SimpleFileLogger.LogInfo("App Settings: " + report);
            // The icon is a warning if either the website push failed or the local password store
            // failed.
            OwnedDialog.ShowMessage(this, report, Strings.Get("ApplicationSettings_ButtonSyncFormsMailbox_Text"), MessageBoxButtons.OK,
                website.Succeeded && storedLocally != FormsMailboxPasswordSave.StoreFailed ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            // Refreshes both mail cards, which also empties their password boxes.
            ShowFormsMailbox();
        }

        /// <summary>
        /// Puts the notice address row under the last row of the mail card, fits the card to its
        /// rows and places the church mailbox card below it.
        /// </summary>
        private void LayoutMailTab()
        {
            // A nested call made while a layout is under way returns at once. The finally clears
            // the flag even if a step throws.
            if (_layingOutMail) { return; }
            _layingOutMail = true;
            try
            {
                int bottom = 0;
                foreach (Control control in groupBox4.Controls)
                {
                    // The notice row itself is left out of the measure, so repeated layouts do not
                    // push it lower each time.
                    if (control == LabelFormNoticeEmail || control == TextBoxFormNoticeEmail) { continue; }
                    bottom = Math.Max(bottom, control.Bottom);
                }
                // If the lowest other control ends at 240, the row goes at y 252 and groupBox4
                // becomes 252 + 28 + 20 = 300 high.
                int rowTop = bottom + 12;
                LabelFormNoticeEmail.Bounds = new Rectangle(20, rowTop, 300, 28);
                LabelFormNoticeEmail.TextAlign = ContentAlignment.MiddleLeft;
                TextBoxFormNoticeEmail.Bounds = new Rectangle(330, rowTop, 520, 28);
                groupBox4.Height = TextBoxFormNoticeEmail.Bottom + 20;
                if (CardChurchMailbox != null) { CardChurchMailbox.Top = groupBox4.Bottom + 12; }
            }
            finally { _layingOutMail = false; }
        }

        /// <summary>
        /// The Website and What we believe labels open their addresses when they are links, and
        /// are styled again as the addresses are typed.
        /// </summary>
        private void WireMinistryPageLinks()
        {
            // label8 opens whatever is in the Website box at the moment it is clicked.
            label8.LinkClicked += (_, _) => OpenMinistryPage(TextBoxMinistryWebsite.Text);
            LabelMinistryStatementOfFaith.LinkClicked += (_, _) => OpenMinistryPage(TextBoxMinistryWhatWeBelieveUrl.Text);
            // Every change to either address box restyles both labels.
            TextBoxMinistryWebsite.TextChanged += (_, _) => StyleMinistryPageLinks();
            TextBoxMinistryWhatWeBelieveUrl.TextChanged += (_, _) => StyleMinistryPageLinks();
        }

        /// <summary>
        /// Opens a typed page address in the browser. An address typed without http:// or
        /// https:// is opened as https. A blank address opens nothing.
        /// </summary>
        private static void OpenMinistryPage(string typed)
        {
            string address = (typed ?? string.Empty).Trim();
            if (address.Length == 0) { return; }
            if (!address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !address.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) { address = "https://" + address; }
            // A browser failure is only logged, with the address; the person sees no message.
            try { ChurchFeatureSetup.OpenVendorSite(address); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("App Settings: the page " + address + " could not be opened in the browser.", ex); }
        }
    }
}
