using Google.Cloud.Speech.V1;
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
        private readonly Dictionary<TextBox, Action> _clearSavedActions = new();
        private readonly List<RockPillButton> _clearSavedButtons = new();
        private AiSetupDraft _aiDraft = new();
        private bool _checkReadingWanted = true;
        private readonly CountryStateSelector _ministryCountryState = new();
        private readonly Dictionary<TextBox, string> _revealedSecrets = new();
        private string _shownDatabaseServer = string.Empty;
        private string _shownDatabaseName = string.Empty;
        private string _shownDatabaseUser = string.Empty;
        private string _shownDatabaseSsl = "Required";
        private string _databaseProbeDetail = string.Empty;
        private string _maskedHost = "";
        private string _maskedDatabase = "";
        private string _maskedUser = "";
        private string _maskedWordPressUser = "";

        private string _ccliColor = "#F4F4F4";
        private string _ccliOutlineColor = "#000000";
        private PcDisplaySchedule _displaySchedule = new();
        private readonly List<CheckBox> _presDays = new();
        private List<ScriptureCaptureDevice> _scriptureDevices = new();
        private readonly Dictionary<SoundScreen, ComboBox> _soundLists = new();
        private readonly Dictionary<SoundScreen, PrineZo.UI.RockPillButton> _soundTests = new();

        private void ShowChurchClassSchedule()
        {
            // These pickers exist only after AddClassScheduleControls has run. Before that, this
            // method does nothing.
            if (_classScheduleDay == null || _classScheduleStart == null || _classScheduleEnd == null) { return; }
            ClassMeeting? meeting = null;
            // A failed read is treated the same as no schedule, so the settings screen still
            // opens.
            try { meeting = PrineZoDatabase.Instance.ReadChurchClassSchedule(); }
            catch (Exception) { meeting = null; }
            // When nothing is stored, or the read failed, the screen shows "no class" with an 8:00
            // to 9:00 placeholder.
            if (meeting == null) { _classScheduleDay.SelectedIndex = 0; _classScheduleStart.Value = DateTime.Today.AddHours(8); _classScheduleEnd.Value = DateTime.Today.AddHours(9); return; }
            // List index 0 stands for "no class", so weekday 0..6 sits at index 1..7. A stored day
            // outside 0..6 is clamped rather than rejected.
            _classScheduleDay.SelectedIndex = Math.Clamp(meeting.Value.Day, 0, 6) + 1;
            _classScheduleStart.Value = DateTime.Today.AddMinutes(meeting.Value.StartMinutes);
            _classScheduleEnd.Value = DateTime.Today.AddMinutes(meeting.Value.EndMinutes);
        }
        /// <summary>
        /// Index 0 clears the stored schedule. Otherwise the day is the index minus 1 and the times
        /// are minutes after midnight, e.g. 9:30 AM gives 9*60+30 = 570. Seconds and the picker's
        /// date are dropped. A meeting that fails ClassMeetingText.IsValid shows a message and
        /// nothing is saved.
        /// </summary>
        private void SaveChurchClassScheduleFromForm() { if (_classScheduleDay == null || _classScheduleStart == null || _classScheduleEnd == null) { return; } if (_classScheduleDay.SelectedIndex <= 0) { PrineZoDatabase.Instance.SaveChurchClassSchedule(null); return; } ClassMeeting meeting = new(_classScheduleDay.SelectedIndex - 1, (_classScheduleStart.Value.Hour * 60) + _classScheduleStart.Value.Minute, (_classScheduleEnd.Value.Hour * 60) + _classScheduleEnd.Value.Minute); if (!ClassMeetingText.IsValid(meeting)) { OwnedDialog.ShowMessage(this, Strings.Get("ClassSchedule_EndBeforeStart"), Strings.Get("ApplicationSettings_LabelClassSchedule_Text"), MessageBoxButtons.OK, MessageBoxIcon.None); return; } PrineZoDatabase.Instance.SaveChurchClassSchedule(meeting); }
        /// <summary>
        /// The time-only up/down picker starts at 8:00 AM today. Only its hour and minute are used
        /// when saving.
        /// </summary>
        private static DateTimePicker ClassScheduleClock(string name, string toolTipKey, Point location) { DateTimePicker picker = new() { Name = name, Format = DateTimePickerFormat.Custom, CustomFormat = "h:mm tt", ShowUpDown = true, Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point), Location = location, Size = new Size(150, 28), Value = DateTime.Today.AddHours(8) }; PrineZo.UI.LorleVelToolTips.Set(picker, toolTipKey, false); return picker; }

        /// <summary>
        /// Returns the saved value when the box is empty or holds only whitespace, so an untouched
        /// masked field does not erase the stored secret. Any other text is returned untrimmed. A
        /// null saved value becomes an empty string.
        /// </summary>
        private string KeepSecretIfBlank(TextBox box, string saved)
        {
            string edited = EditedSecretText(box);
            return edited.Trim().Length == 0 ? (saved ?? string.Empty) : edited;
        }

        /// <summary>
        /// These buttons must be added after the cards that create the mailbox and camera boxes.
        /// Those boxes are null-checked here and would otherwise get no clear button.
        /// </summary>
        private void AddClearSavedSecretButtons()
        {
            AddClearSaved(TextBoxWordPressAppPassword, ButtonShowWordPressAppPassword, () => ClearSettingsSecret("WordPressAppPassword", d => d.WordPressAppPassword = string.Empty));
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
            // The AI key is cleared both in the stored draft and in the draft held by this form.
            // Clearing only the stored one would let the next save write the old key back.
            AddClearSaved(TextBoxXaiApiKey, ButtonShowXaiApiKey, () => { string providerId = AiProviderCatalog.Get(_aiDraft.ProviderId).Id; AiSetupDraft f = AiSetupDraft.Load(); f.SetKey(providerId, string.Empty); f.Save(); _aiDraft.SetKey(providerId, string.Empty); });
            // The mailbox section is shown again after the clear so the box and its state match
            // the store.
            AddClearSaved(TextBoxFormsMailboxPassword, ButtonShowFormsMailboxPassword, () => { ChurchSecretStore.TrySave("forms-mailbox-password", FormsMailboxLogin.OwnerChurchId(), string.Empty); ShowFormsMailbox(); });
            if (TextBoxChurchMailboxPassword != null && ButtonShowChurchMailboxPassword != null) { AddClearSaved(TextBoxChurchMailboxPassword, ButtonShowChurchMailboxPassword, () => { ChurchSecretStore.TrySave("church-mailbox-password", FormsMailboxLogin.OwnerChurchId(), string.Empty); ShowChurchMailbox(); }); }
            AddClearSaved(TextBoxNotificationPin, ButtonShowNotificationPin, () => { ChurchSecretStore.TrySaveActive("notification-pin", string.Empty); ShowFormsMailbox(); });
            if (TextBoxLiveStreamPptMailboxPassword != null && ButtonShowLiveStreamPptMailboxPassword != null) { AddClearSaved(TextBoxLiveStreamPptMailboxPassword, ButtonShowLiveStreamPptMailboxPassword, () => { ClearSettingsSecret("LiveStreamPptMailboxPassword", d => d.LiveStreamPptMailboxPassword = string.Empty); ShowLiveStreamMailbox(); }); }
            if (TextBoxCameraPassword != null && ButtonShowCameraPassword != null) { AddClearSaved(TextBoxCameraPassword, ButtonShowCameraPassword, () => { ClearSettingsSecret("CameraPassword", s => s.CameraPassword = string.Empty); ShowNetworkCamera(); }); }
            // Visibility is decided when the form loads, so only administrators see the clear
            // buttons. ClearSavedSecret checks again on click.
            Load += (_, _) => { bool admin = DatabaseAdmin(); foreach (RockPillButton clear in _clearSavedButtons) { clear.Visible = admin; } };
        }

        /// <summary>
        /// Shrinks the box, moves its eye button left, and puts the clear button to the right of
        /// the eye in the space this frees.
        /// </summary>
        private void AddClearSaved(TextBox box, Button eye, Action clear)
        {
            // A box with no parent gets no button and no clear action.
            if (box.Parent == null) { return; }
            const int gap = 6;
            // The box loses the button width plus the gap, but is never narrower than
            // ClearSavedWidth.
            box.Width = Math.Max(ClearSavedWidth, box.Width - (ClearSavedWidth + gap));
            eye.Left -= ClearSavedWidth + gap;
            // The name is built from the box name, e.g. "TextBoxMuxStreamKey" gives
            // "ButtonClearSavedMuxStreamKey". Tag keeps the box name.
            RockPillButton clearButton = new() { Name = "ButtonClearSaved" + (box.Name.StartsWith("TextBox", StringComparison.Ordinal) ? box.Name["TextBox".Length..] : box.Name), CenterText = true, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, 0), ForeColor = PrineZo.UI.RockTheme.Header, IsLight = true, Location = new Point(eye.Right + gap, eye.Top), Size = new Size(ClearSavedWidth, eye.Height), TabStop = true, Tag = box.Name, Text = Strings.Get("ApplicationSettings_ClearSavedSecret_Text"), AccessibleName = Strings.Get("ApplicationSettings_ClearSavedSecret_Text"), UseVisualStyleBackColor = false };
            box.Parent.Controls.Add(clearButton);
            PrineZo.UI.LorleVelToolTips.Set(clearButton, "ApplicationSettings_ClearSavedSecret_ToolTip", false);
            // The action is keyed by box, so adding a box twice replaces its earlier action.
            _clearSavedActions[box] = clear;
            _clearSavedButtons.Add(clearButton);
            clearButton.Click += (_, _) => ClearSavedSecret(box);
        }

        // Clears the stored secret behind the box. The store that held it is
        // rewritten without it, and the box is emptied.
        private void ClearSavedSecret(TextBox box) { if (!DatabaseAdmin()) { SimpleFileLogger.LogWarning("App Settings: Clear saved for " + box.Name + " was refused because the signed-in person is not an administrator."); OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_AdminOnly"), Text); return; } string saved; try { saved = SavedSecretFor(box); } catch (Exception ex) { SimpleFileLogger.LogWarning("App Settings: the saved value for " + box.Name + " could not be read before Clear saved. " + ex.Message); saved = "?"; } if (string.IsNullOrEmpty(saved)) { OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_NothingSaved"), Text); return; } DialogResult confirmed = OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_Confirm"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning); if (confirmed != DialogResult.Yes || !_clearSavedActions.TryGetValue(box, out Action? clear)) { return; } try { clear(); _revealedSecrets.Remove(box); box.Text = string.Empty; PrineZo.Properties.Settings.Default.Save(); SimpleFileLogger.LogInfo("App Settings: an administrator cleared the saved value for " + box.Name + "."); OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_Done"), Text); } catch (Exception ex) { SimpleFileLogger.LogWarning("App Settings: Clear saved for " + box.Name + " failed. " + ex.Message); OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_ClearSavedSecret_Failed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning); } }

        /// <summary>
        /// The value is cleared in three places: the in-memory UserSettings, the app secret store,
        /// and the matching Settings.Default property when one by that name exists. Saving
        /// Settings.Default is left to the caller.
        /// </summary>
        private void ClearSettingsSecret(string name, Action<FormApplicationSettings.SettingsData> clearField)
        {
            if (UserSettings != null) { clearField(UserSettings); }
            AppSettingsSecretStore.TryPut(name, string.Empty);
            // The property lookup guards the indexer, because not every secret name has a settings
            // property.
            if (PrineZo.Properties.Settings.Default.Properties[name] != null) { PrineZo.Properties.Settings.Default[name] = string.Empty; }
        }

        private void WireClerkDocumentsSettings()
        {
            // The first time the tab is chosen after the flag is set, the call only sets the flag.
            // Every later time, the tab is reloaded.
            TabsSettings.SelectedIndexChanged += (_, _) => { if (TabsSettings.SelectedTab != TabPageClerkDocuments) { return; } if (!_clerkSettingsLoadedOnce) { _clerkSettingsLoadedOnce = true; return; } ClerkDocumentsSettings.Reload(); };
        }

        public void SelectClerkDocumentsTab()
        {
            TabsSettings.SelectedTab = TabPageClerkDocuments;
        }

        public static FormApplicationSettings Instance
        {
            get
            {
                // A closed form is disposed, so the next request builds a new form instead of
                // returning the dead one.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormApplicationSettings();
                }
                return _instance;
            }
        }

        public FormApplicationSettings()
        {
            InitializeComponent();
            WireClerkDocumentsSettings();
            AddKioskIdleSettings();
            AddThisPcDisplaysCard();
            AddPresentationPcCard();
            AddCcliCard();
            AddAutoFollowCard();
            AddStageLayoutCard();
            AddWebsiteHostingNotice();
            AddLiveStreamMailboxCard();
            AddScriptureListenCard();
            AddNetworkCameraCard();
            AddSoundCard();
            AddPhonePhotosCard();
            AddChurchMailboxCard();
            // This runs after every card that may create a secret box and before the tooltip and
            // mnemonic passes, so the new buttons are included in those passes.
            AddClearSavedSecretButtons();
            AddAutoUpdateCard();
            AddOutreachNetworkCard();
            AddCensusKeyCard();
            AddServiceRecapSettings();
            AddClassScheduleControls();
            AddHardwareVideoToggle();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            ApplyDatabaseCopiesButton();
            PrineZo.UI.RockMnemonic.Apply(this);
            FieldHelpButtons.Attach(this);
            WireVoiceEngineSync();
            ComboBoxMinistryCountry.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxMinistryStateProvince.DropDownStyle = ComboBoxStyle.DropDownList;
            _ministryCountryState.Initialize(ComboBoxMinistryCountry, ComboBoxMinistryStateProvince);
            // UserSettings is null until this line. The clear actions check it for null when they
            // run, not when they are wired.
            UserSettings = new SettingsData();
            StartPosition = FormStartPosition.CenterScreen;
            // TopMost keeps this window above the main window while it is open.
            TopMost = true;
            Load += MainForm_Load;
            ComboBoxUiLanguage.SelectedIndexChanged += ComboBoxUiLanguage_SelectedIndexChanged;
            WireSecretVisibilityButtons();
            ButtonSyncFormsMailbox.Click += (_, _) => { FormsMailboxPasswordSave storedLocally = SaveFormsMailboxLocal(); ReportFormsMailboxSync(storedLocally); };
            LabelFormNoticeEmail = new Label { AutoEllipsis = true, Font = new Font("Segoe UI", 12F), ForeColor = PrineZo.UI.RockTheme.Label, BackColor = PrineZo.UI.RockTheme.Card, Location = new Point(16, 252), Name = "LabelFormNoticeEmail", Size = new Size(480, 22), Text = Strings.Settings_ChurchAdminEmail };
            TextBoxFormNoticeEmail = new TextBox { BackColor = Color.White, Font = new Font("Segoe UI", 12F), ForeColor = Color.Black, Location = new Point(16, 276), Name = "TextBoxFormNoticeEmail", Size = new Size(480, 28) };
            PrineZo.UI.LorleVelToolTips.Set(TextBoxFormNoticeEmail, "ApplicationSettings_TextBoxFormNoticeEmail_ToolTip", false);
            groupBox4.Controls.Add(LabelFormNoticeEmail);
            groupBox4.Controls.Add(TextBoxFormNoticeEmail);
            LayoutMailTab();
            WireStreamProviderChoices();
            WireMinistryPageLinks();
            TextBoxXaiApiKey.TextChanged += (_, _) => ShowCheckReadingSwitch();
            CheckBoxUseGrokVisionForCheckAmounts.CheckedChanged += CheckReadingSwitch_CheckedChanged;
            TabsAccounts.SelectedIndexChanged += AiServicesTab_Selected;
            FillSslChoices("Required");
            // Only a change made by the person counts as a chosen SSL mode. Changes made while the
            // database fields are being filled do not, so automatic SSL suggestions can still
            // apply.
            ComboBoxDatabaseSsl.SelectedIndexChanged += (_, _) => { if (!_fillingDatabase) { _sslChosenByAdmin = true; } };
            TextBoxDatabaseURL.TextChanged += (_, _) => SuggestSslForServer();
            AddBrevoTestEmailControls();
            AddBirthdayImportButton();
            AddSignInSecurityCard();
            AddFirstGiftCard();
        }

        private void AddBrevoTestEmailControls()
        {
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
        /// The address is checked first, and the person must confirm before anything is sent. The
        /// send blocks the UI thread. The finally clears the wait cursor even when the send throws.
        /// </summary>
        private void ButtonBrevoSendTestEmail_Click(object? sender, EventArgs e) { string entered = TextBoxBrevoTestEmail.Text ?? string.Empty; if (!CalendarMailDelivery.TryRecipient(entered, out string recipient, out string reason)) { OwnedDialog.ShowMessage(this, reason, "Send test email", MessageBoxButtons.OK, MessageBoxIcon.Information); return; } DialogResult confirmed = OwnedDialog.ShowMessage(this, "Send a short test message, and a second message with a small attachment, to " + recipient + "?", "Send test email", MessageBoxButtons.YesNo, MessageBoxIcon.Question); if (confirmed != DialogResult.Yes) { return; } UseWaitCursor = true; MinistryOutboundMail.SettingsTestResult sent; try { sent = MinistryOutboundMail.SendSettingsProbe(recipient); } finally { UseWaitCursor = false; } OwnedDialog.ShowMessage(this, sent.UserText, sent.Accepted ? "Email accepted" : "Email not sent", MessageBoxButtons.OK, sent.Accepted ? MessageBoxIcon.Information : MessageBoxIcon.Warning); }

        private void WireSecretVisibilityButtons()
        {
            // Some of these buttons belong to optional cards and can be null.
            Button[] buttons = new[] { ButtonShowDatabasePassword, ButtonShowWordPressAppPassword, ButtonShowFormsMailboxPassword, ButtonShowNotificationPin, ButtonShowChurchMailboxPassword, ButtonShowMuxSecretKey, ButtonShowMuxTokenID, ButtonShowBrevoApiKey, ButtonShowTwilioAccountSid, ButtonShowTwilioAuthToken, ButtonShowTwilioFromPhoneNumber, ButtonShowTwilioStudioFlowSid, ButtonShowGoogleCalendarApiKey, ButtonShowXaiApiKey, ButtonShowObsWebSocketPassword, ButtonShowMuxStreamKey, ButtonShowYouTubeStreamKey, ButtonShowFacebookStreamKey, ButtonShowVimeoStreamKey };
            List<Button> owned = new();
            // Null buttons are skipped, so SecretEye binds only the buttons that exist.
            foreach (Button? button in buttons) { if (button == null) { continue; } button.Click += ButtonShowSecret_Click; owned.Add(button); }
            PrineZo.UI.SecretEye.Bind(this, owned);
        }

        /// <summary>
        /// Each eye button's Tag names its text box. The stored secret is fetched only when the box
        /// is masked and empty, so text typed by the person is never overwritten. Masking the box
        /// again forgets the revealed value.
        /// </summary>
        private void ButtonShowSecret_Click(object? sender, EventArgs e) { if (sender is not Button button || button.Tag is not string name) { return; } Control[] found = Controls.Find(name, true); if (found.Length == 0 || found[0] is not TextBox box) { return; } bool masked = box.UseSystemPasswordChar || box.PasswordChar != '\0'; if (masked) { if (box.Text.Length == 0) { RevealSavedSecret(box); } } else { ForgetRevealedSecret(box, releasePurgeWindow: true); } ApplySecretMask(box, !masked); if (button is PrineZo.UI.RockPillButton pill) { PrineZo.UI.SecretEye.Show(pill, !masked); } }

        /// <summary>
        /// Only administrators can see a stored secret. A failure to read the secret is logged and
        /// reported, and the box stays empty.
        /// </summary>
        private void RevealSavedSecret(TextBox textBox)
        {
            if (!DatabaseAdmin())
            {
                SimpleFileLogger.LogWarning("App Settings: a saved secret for " + textBox.Name + " was not shown because the signed-in person is not an administrator.");
                OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_SecretRevealAdminOnly"), Text);
                return;
            }
            string saved;
            try { saved = SavedSecretFor(textBox); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("App Settings: the saved secret for " + textBox.Name + " could not be decrypted on this PC.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_SecretRevealFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An empty stored value leaves the box blank and records nothing.
            if (string.IsNullOrEmpty(saved)) { return; }
            textBox.Text = saved;
            // The revealed value is remembered per box, so it can be forgotten when the box is
            // masked or cleared.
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
            return _revealedSecrets.TryGetValue(box, out string revealed) && text == revealed ? string.Empty : text;
        }

        /// <summary>
        /// Drops a revealed saved value: the box is emptied if it still shows it, and it is no
        /// longer remembered. releasePurgeWindow is true when the person masks the box again.
        /// </summary>
        private void ForgetRevealedSecret(TextBox box, bool releasePurgeWindow)
        {
            if (box == null || !_revealedSecrets.TryGetValue(box, out string revealed)) return;
            if (box.Text == revealed) box.Text = string.Empty;
            _revealedSecrets.Remove(box);
        }

        private static void ApplySecretMask(TextBox box, bool masked)
        {
            if (box == null) return;
            box.UseSystemPasswordChar = masked;
            if (!masked) box.PasswordChar = '\0';
        }
    }
}
