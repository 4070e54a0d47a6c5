/*
 * Moves the application settings between the settings form, the saved settings and a settings
 * file, and runs the cloud-notification and second-step secret actions of the form. SaveSettings
 * checks the kiosk and office times first and stops if one is refused. Otherwise it copies every
 * box into UserSettings, settles the database boxes, writes the settings out and then saves the
 * side stores: email tracking, class schedule and senior pastor. The AI key and model boxes work
 * through _aiDraft: ShowVisibleAiFields fills the boxes from it, and StashVisibleAiFields files
 * the boxes back before the key is read. Several Show methods raise a flag while they set a
 * control so that a change made by code is not taken as the person's choice; the notification and
 * cloud switch handlers below return early while their flag is set. The hosted-service and website
 * calls report each outcome in a status label or a message box.
 */
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        /// <summary>
        /// The names a settings file carries the other AI vendors' keys under, and the provider
        /// each one belongs to. The xAI key travels as the XaiApiKey field of the settings.
        /// </summary>
        static readonly KeyValuePair<string, string>[] ExtraAiKeyNames =
        {
            new KeyValuePair<string, string>("AnthropicApiKey", "anthropic"),
            new KeyValuePair<string, string>("OpenAiApiKey", "openai"),
            new KeyValuePair<string, string>("GeminiApiKey", "gemini"),
        };

        /// <summary>
        /// Reads every field of the form into the settings object, checks the kiosk and office
        /// times, and writes the settings out. A time that cannot be saved is shown and nothing is
        /// written.
        /// </summary>
        void SaveSettings()
        {
            // Without a loaded settings object the fields are read into a fresh SettingsData, so
            // every assignment below has a target.
            if (UserSettings == null) UserSettings = new SettingsData();
            // This runs before any secret box is read through KeepSecretIfBlank below.
            TrimSecretFields();
            // The time checks come first; when one is refused the method returns before the other
            // fields are copied and before anything is written out. Role times accepted earlier in
            // that check may already be in UserSettings.
            if (!ReadKioskIdleSettings()) return;

            UserSettings.MinistryName = TextBoxMinistryName.Text;
            UserSettings.MinistryAddress = TextBoxMinistryAddress.Text;
            UserSettings.MinistryCity = TextBoxMinistryCity.Text;
            UserSettings.MinistryCountry = ComboBoxMinistryCountry.Text;
            UserSettings.MinistryStateProvince = CountryStateSelector.NormalizeStoredRegion(ComboBoxMinistryStateProvince.Text);
            UserSettings.MinistryZipCode = TextBoxMinistryZipCode.Text;
            UserSettings.MinistryPhone = TextBoxMinistryPhone.Text;
            UserSettings.ShareChurchPhoneWithSupport = CheckBoxShareChurchPhone.Checked;
            UserSettings.CheckForUpdatesAtStartup = ToggleCheckForUpdatesAtStartup.Checked;
            ReadHardwareVideoToggle();
            UserSettings.MinistryEmail = TextBoxMinistryEmail.Text;
            UserSettings.FormNoticeEmail = TextBoxFormNoticeEmail.Text.Trim();
            UserSettings.MinistryWebsite = TextBoxMinistryWebsite.Text;
            UserSettings.MinistryServiceTimes = TextBoxMinistryServiceTimes.Text;
            UserSettings.MinistryStatementOfFaith = TextBoxMinistryStatementOfFaith.Text;
            UserSettings.MinistryWhatWeBelieveUrl = TextBoxMinistryWhatWeBelieveUrl.Text.Trim();
            UserSettings.MinistryMissionStatement = TextBoxMinistryMissionStatement.Text;
            UserSettings.WordPressUsername = TextBoxWordPressUsername.Text.Trim();
            UserSettings.WordPressAppPassword = KeepSecretIfBlank(TextBoxWordPressAppPassword, UserSettings.WordPressAppPassword);
            // The website database boxes may not exist. When the user box is null, the stored
            // website user and host keep their current values.
            if (_websiteDbUser != null)
            {
                UserSettings.WebsiteDatabaseUser = _websiteDbUser.Text.Trim();
                // The host box is checked on its own; when it is missing, an empty host is stored.
                UserSettings.WebsiteDatabaseHost = _websiteDbHost?.Text.Trim() ?? string.Empty;
            }

            UserSettings.PathToPrayerRequestsPowerPoints = TextBoxPathToPrayerRequestsPowerPoints.Text.Trim();
            UserSettings.PathToAnnouncementsPowerPoints = TextBoxPathToAnnouncementsPowerPoints.Text.Trim();
            UserSettings.PathToSermonPowerPoints = TextBoxPathToSermonPowerPoints.Text.Trim();
            UserSettings.PathToSermonNotes = TextBoxPathToSermonNotes.Text.Trim();
            UserSettings.PathToCalendarWordDocuments = TextBoxPathToCalendarWordDocuments.Text.Trim();
            UserSettings.PathToMonthlyCalendarBackgrounds = TextBoxPathToMonthlyCalendarBackgrounds.Text.Trim();
            UserSettings.PathToSermonPowerPointSlideBackground = TextBoxPathToSermonPowerPointSlideBackground.Text.Trim();
            UserSettings.PathToPrayerRequestPowerPointSlideBackground = TextBoxPathToPrayerRequestPowerPointSlideBackground.Text.Trim();

            UserSettings.ObsStudioPath = TextBoxObsStudioPath.Text.Trim();
            UserSettings.OpenLpPath = TextBoxOpenLpPath.Text.Trim();
            UserSettings.ObsWebSocketPassword = KeepSecretIfBlank(TextBoxObsWebSocketPassword, UserSettings.ObsWebSocketPassword);
            ReadLiveStreamMailboxIntoSettings();
            ReadNetworkCameraIntoSettings();
            ReadSoundDevicesIntoSettings();
            ReadPhonePhotosIntoSettings();

            UserSettings.SermonNotesEmailUrl = TextBoxSermonNotesEmailUrl.Text.Trim();
            UserSettings.PrayerRequestsEmailUrl = TextBoxPrayerRequestsEmailUrl.Text.Trim();

            // For the Mux token and secret, KeepSecretIfBlank first settles the box against the
            // current value. StoreIntegrationBox then gets the current value, that result and the
            // integration's built-in value.
            UserSettings.MuxTokenID = StoreIntegrationBox(UserSettings.MuxTokenID, KeepSecretIfBlank(TextBoxMuxTokenID, UserSettings.MuxTokenID), "YOUR_MUX_TOKEN_ID");
            UserSettings.MuxSecretKey = StoreIntegrationBox(UserSettings.MuxSecretKey, KeepSecretIfBlank(TextBoxMuxSecretKey, UserSettings.MuxSecretKey), "YOUR_MUX_SECRET_KEY");
            // The playback id is not read through KeepSecretIfBlank; its raw box text goes
            // straight to StoreIntegrationBox.
            UserSettings.MuxPlaybackId = StoreIntegrationBox(UserSettings.MuxPlaybackId, TextBoxMuxPlaybackId.Text, "YOUR_MUX_PLAYBACK_ID");
            // Ingest and watch addresses are plain text and are only trimmed. Each service's
            // stream key is read through KeepSecretIfBlank like the other secrets.
            UserSettings.MuxIngestUrl = TextBoxMuxIngestUrl.Text.Trim();
            UserSettings.MuxStreamKey = KeepSecretIfBlank(TextBoxMuxStreamKey, UserSettings.MuxStreamKey);
            UserSettings.YouTubeIngestUrl = TextBoxYouTubeIngestUrl.Text.Trim();
            UserSettings.YouTubeStreamKey = KeepSecretIfBlank(TextBoxYouTubeStreamKey, UserSettings.YouTubeStreamKey);
            UserSettings.YouTubeWatchUrl = TextBoxYouTubeWatchUrl.Text.Trim();
            UserSettings.FacebookIngestUrl = TextBoxFacebookIngestUrl.Text.Trim();
            UserSettings.FacebookStreamKey = KeepSecretIfBlank(TextBoxFacebookStreamKey, UserSettings.FacebookStreamKey);
            UserSettings.FacebookWatchUrl = TextBoxFacebookWatchUrl.Text.Trim();
            UserSettings.VimeoIngestUrl = TextBoxVimeoIngestUrl.Text.Trim();
            UserSettings.VimeoStreamKey = KeepSecretIfBlank(TextBoxVimeoStreamKey, UserSettings.VimeoStreamKey);
            UserSettings.VimeoWatchUrl = TextBoxVimeoWatchUrl.Text.Trim();
            // The service checks and the active service are saved the moment they change, so the
            // stored choice is what goes back out here.
            UserSettings.EnabledStreamProviders = Properties.Settings.Default.EnabledStreamProviders;
            UserSettings.ActiveStreamProvider = Properties.Settings.Default.ActiveStreamProvider;

            // The messaging and calendar keys take the same two-step path as the Mux token and
            // secret.
            UserSettings.BrevoApiKey = StoreIntegrationBox(UserSettings.BrevoApiKey, KeepSecretIfBlank(TextBoxBrevoApiKey, UserSettings.BrevoApiKey), "YOUR_BREVO_API_KEY");
            UserSettings.TwilioAccountSid = StoreIntegrationBox(UserSettings.TwilioAccountSid, KeepSecretIfBlank(TextBoxTwilioAccountSid, UserSettings.TwilioAccountSid), "YOUR_TWILIO_ACCOUNT_SID");
            UserSettings.TwilioAuthToken = StoreIntegrationBox(UserSettings.TwilioAuthToken, KeepSecretIfBlank(TextBoxTwilioAuthToken, UserSettings.TwilioAuthToken), "YOUR_TWILIO_AUTH_TOKEN");
            UserSettings.TwilioFromPhoneNumber = StoreIntegrationBox(UserSettings.TwilioFromPhoneNumber, KeepSecretIfBlank(TextBoxTwilioFromPhoneNumber, UserSettings.TwilioFromPhoneNumber), "YOUR_TWILIO_FROM_PHONE_NUMBER");
            UserSettings.TwilioStudioFlowSid = StoreIntegrationBox(UserSettings.TwilioStudioFlowSid, KeepSecretIfBlank(TextBoxTwilioStudioFlowSid, UserSettings.TwilioStudioFlowSid), "YOUR_TWILIO_STUDIO_FLOW_SID");
            UserSettings.GoogleCalendarApiKey = StoreIntegrationBox(UserSettings.GoogleCalendarApiKey, KeepSecretIfBlank(TextBoxGoogleCalendarApiKey, UserSettings.GoogleCalendarApiKey), "YOUR_GOOGLE_CALENDAR_API_KEY");

            // The keyboard size is stored as the id of the selected KeyboardChoiceItem, not as the
            // caption shown in the list.
            UserSettings.VirtualKeyboardSize = KeyboardChoice.IdOf(ComboBoxVirtualKeyboardSize.SelectedItem);
            UserSettings.KioskMode = CheckBoxKioskMode.Checked;
            // This must come after KioskMode is set above, because the switch is compared with
            // what the saved choice gives under the kiosk mode now in UserSettings.
            ReadAutoKeyboardToggle();

            // These two flags are stored as the strings "true" and "false", not as booleans.
            UserSettings.EmailErrorReports = CheckBoxEmailErrorReports.Checked ? "true" : "false";
            UserSettings.SendErrorReportsToSupport = CheckBoxSendErrorReportsToSupport.Checked ? "true" : "false";
            UserSettings.SendErrorReportsTo = TextBoxSendErrorReportsTo.Text.Trim();

            // The AI boxes are filed into _aiDraft first, so the key read on the next line
            // includes anything just typed. Only the xai key is copied into the settings object
            // here.
            StashVisibleAiFields();
            UserSettings.XaiApiKey = _aiDraft.Key("xai");
            UserSettings.UseGrokVisionForCheckAmounts = _checkReadingWanted;
            UserSettings.VoiceEnabled = FormVoiceSupport.Instance.VoiceEnabled;
            UserSettings.SelectedVoice = FormVoiceSupport.Instance.SelectedVoice;

            // The database boxes only change the connection when the administrator changed them;
            // an untouched set reports Unchanged and shows nothing.
            DatabaseApplyNotice notice = ApplyDatabaseFromBoxes(force: false);
            // The applied connection is copied into UserSettings before the settings are written
            // out two lines down, so the new database is saved with everything else.
            if (notice == DatabaseApplyNotice.Applied) CopyAppliedDatabaseToUserSettings();

            // This runs only after every field above is in UserSettings; the steps after it save
            // to other stores.
            WriteUserSettingsToProperties();
            SaveTrackEmailSwitch();
            SaveChurchClassScheduleFromForm();
            // A failure to save the pastor name is logged. It does not stop the save or the
            // database notice below.
            try { ChurchTenantService.Instance.SaveSeniorPastorName(TextBoxSeniorPastor.Text); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("App Settings: the senior pastor name was not saved.", ex); }

            // The opened database is shown only after an applied change, while ShowDatabaseNotice
            // is called with every outcome.
            if (notice == DatabaseApplyNotice.Applied) ShowOpenedDatabase();
            ShowDatabaseNotice(notice);
        }

        /// <summary>
        /// Asks for a settings file and its password, then applies it the same way as before
        /// sign-in: settings, carried secrets and the database login, and shows what came across.
        /// </summary>
        void LoadSettingsFromFile()
        {
            // One title is used for every dialog of the load, so all its messages read as one
            // action.
            string title = Strings.Get("SettingsFile_LoadTitle");
            string path;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*";
                dialog.Title = title;
                // A cancelled file dialog ends the load with nothing changed.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                path = dialog.FileName;
            }

            string content;
            // A file that cannot be read is logged with its path and reported with the same
            // message a damaged file gets.
            try { content = File.ReadAllText(path); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Load Settings File: " + path + " could not be read.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("SettingsFile_Invalid"), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The first open is tried without a password. Only a file that reports NeedsPassword
            // prompts, and the second open replaces the first result.
            SettingsFileOpen opened = SettingsFile.Open(content, null);
            if (opened.Kind == SettingsFileKind.NeedsPassword)
            {
                // Cancelling the password prompt ends the load with nothing applied.
                if (!SettingsFilePasswordPrompt.TryAsk(this, false, out string entered)) return;
                opened = SettingsFile.Open(content, entered);
            }
            // The checks run in this order: Rejected for a wrong password, then Invalid or not
            // applicable, then LegacyPlaintext, which only warns and still goes on to load.
            if (opened.Kind == SettingsFileKind.Rejected)
            {
                SimpleFileLogger.LogWarning("Load Settings File: the file password did not match for " + path + ". Nothing was loaded.", null);
                OwnedDialog.ShowMessage(this, Strings.Get("SettingsFile_PasswordRejected"), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A file of a known kind can still be refused when CanApply is false.
            if (opened.Kind == SettingsFileKind.Invalid || !opened.CanApply)
            {
                SimpleFileLogger.LogWarning("Load Settings File: " + path + " is not a LorleVel settings file or is damaged (" + opened.Kind + "). Nothing was loaded.", null);
                OwnedDialog.ShowMessage(this, Strings.Get("SettingsFile_Invalid"), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (opened.Kind == SettingsFileKind.LegacyPlaintext)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SettingsFile_LegacyWarning"), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            PreSignInImportResult imported;
            // The wait cursor is cleared in finally, so an import that throws does not leave it
            // on.
            UseWaitCursor = true;
            try { imported = ImportSettingsFileBeforeSignIn(opened, path); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Load Settings File: applying " + path + " failed.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("SettingsFile_CouldNotApply"), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally { UseWaitCursor = false; }

            // The report says what came across; a database problem is added after a blank line.
            string report = imported.Report.Describe();
            if (imported.DatabaseProblem.Length > 0)
            {
                report += Environment.NewLine + Environment.NewLine
                    + string.Format(CultureInfo.CurrentCulture, Strings.Get("PreSignInLoad_DatabaseProblem"), imported.DatabaseProblem);
            }
            // The opened database is shown only when the import applied one.
            if (imported.DatabaseApplied) ShowOpenedDatabase();
            // The icon is Information only when the report is complete and there is no database
            // problem; otherwise it is Warning.
            OwnedDialog.ShowMessage(this, report, title, MessageBoxButtons.OK,
                imported.Report.IsComplete && imported.DatabaseProblem.Length == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The integration values a settings file carries, one per integration setting: what is
        /// stored, else what is in memory, else what the box shows (a built-in default the church
        /// has not replaced is left out).
        /// </summary>
        Dictionary<string, string> IntegrationValuesForFile()
        {
            // This is read once and passed to every ValueForFile call below.
            bool builtIn = MelronorIntegrationDefaults.IsBuiltInChurch;
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            // This local helper keeps each integration to one line. It reads the stored setting by
            // name, which gives null through the as cast when the setting is missing or not a
            // string, and files ValueForFile's choice under the same name.
            void Add(string name, string inMemory, TextBox box, string builtInValue)
            {
                string stored = Properties.Settings.Default[name] as string;
                values[name] = SettingsFile.ValueForFile(stored, inMemory, EditedSecretText(box), builtInValue, builtIn, true);
            }
            // nameof keeps each key equal to the SettingsData field name, which is also the
            // saved-setting name that Add reads.
            Add(nameof(SettingsData.MuxPlaybackId), UserSettings?.MuxPlaybackId, TextBoxMuxPlaybackId, "YOUR_MUX_PLAYBACK_ID");
            Add(nameof(SettingsData.BrevoApiKey), UserSettings?.BrevoApiKey, TextBoxBrevoApiKey, "YOUR_BREVO_API_KEY");
            Add(nameof(SettingsData.TwilioAccountSid), UserSettings?.TwilioAccountSid, TextBoxTwilioAccountSid, "YOUR_TWILIO_ACCOUNT_SID");
            Add(nameof(SettingsData.TwilioAuthToken), UserSettings?.TwilioAuthToken, TextBoxTwilioAuthToken, "YOUR_TWILIO_AUTH_TOKEN");
            Add(nameof(SettingsData.TwilioFromPhoneNumber), UserSettings?.TwilioFromPhoneNumber, TextBoxTwilioFromPhoneNumber, "YOUR_TWILIO_FROM_PHONE_NUMBER");
            Add(nameof(SettingsData.TwilioStudioFlowSid), UserSettings?.TwilioStudioFlowSid, TextBoxTwilioStudioFlowSid, "YOUR_TWILIO_STUDIO_FLOW_SID");
            Add(nameof(SettingsData.GoogleCalendarApiKey), UserSettings?.GoogleCalendarApiKey, TextBoxGoogleCalendarApiKey, "YOUR_GOOGLE_CALENDAR_API_KEY");
            return values;
        }

        /// <summary>The other AI vendors' saved keys, under the names a settings file carries them; blank ones are left out.</summary>
        Dictionary<string, string> ExtraSecretsForFile()
        {
            var extra = new Dictionary<string, string>(StringComparer.Ordinal);
            // Each pair maps a file name, its Key, to a provider id, its Value; for example, the
            // "openai" key is read and goes out as OpenAiApiKey.
            foreach (KeyValuePair<string, string> name in ExtraAiKeyNames)
            {
                string key = XaiApiKeyStore.ReadProviderKey(name.Value);
                // A provider with no saved key gets no entry, so the file carries only keys that
                // exist.
                if (!string.IsNullOrEmpty(key)) extra[name.Key] = key;
            }
            return extra;
        }

        /// <summary>
        /// Files the other AI vendors' keys a settings file carried into the AI setup being
        /// edited, so the next save stores them; blank ones leave the key on file as it is.
        /// </summary>
        void ApplyExtraAiKeys(SettingsFileOpen opened)
        {
            // Without an opened file there is nothing to apply.
            if (opened == null) return;
            foreach (KeyValuePair<string, string> name in ExtraAiKeyNames)
            {
                // Only non-blank keys are taken. They are trimmed and filed into _aiDraft under
                // the provider id; nothing is written to storage here.
                if (opened.Secrets.TryGetValue(name.Key, out string key) && !string.IsNullOrWhiteSpace(key))
                    _aiDraft.SetKey(name.Value, key.Trim());
            }
        }

        /// <summary>
        /// Shows the AI setup being edited: the key box starts empty (masked) for the provider on
        /// file, and the model box shows that provider's model.
        /// </summary>
        void ShowVisibleAiFields()
        {
            // Each box is checked for null on its own, so a form without one of them still shows
            // the other.
            if (TextBoxXaiApiKey != null)
            {
                // The key box is emptied rather than filled with the stored key, so a saved key is
                // not put on screen; its revealed state is dropped first.
                ForgetRevealedSecret(TextBoxXaiApiKey, releasePurgeWindow: false);
                TextBoxXaiApiKey.Text = string.Empty;
            }
            // The model box shows the draft's model for whichever provider is current.
            if (TextBoxXaiModel != null) TextBoxXaiModel.Text = _aiDraft.Model(CurrentAiProviderId);
        }

        /// <summary>Files what the AI key and model boxes show now into the AI setup being edited.</summary>
        void StashVisibleAiFields()
        {
            string provider = CurrentAiProviderId;
            string typed = EditedSecretText(TextBoxXaiApiKey);
            // A box holding only spaces counts as empty and keeps the draft's key. Otherwise the
            // typed text is kept as typed, untrimmed; for example, " abc" stays " abc".
            string key = typed.Trim().Length > 0 ? typed : _aiDraft.Key(provider);
            // When the model box is missing, the draft's own model is kept.
            _aiDraft.Set(provider, key, TextBoxXaiModel?.Text ?? _aiDraft.Model(provider));
        }

        /// <summary>Keeps a copy of every loaded setting, as the state the form started from.</summary>
        void RememberSettingsAtLoad()
        {
            // The dictionary is replaced even when UserSettings is null, which leaves it empty.
            _valuesAtFormLoad = new Dictionary<string, object>(StringComparer.Ordinal);
            if (UserSettings == null) return;
            // Only public instance fields of SettingsData are taken, keyed by field name;
            // properties are not included.
            foreach (FieldInfo field in typeof(SettingsData).GetFields(BindingFlags.Instance | BindingFlags.Public))
                _valuesAtFormLoad[field.Name] = field.GetValue(UserSettings);
        }

        /// <summary>The language code picked in the language list.</summary>
        string SelectedLanguageCode()
        {
            // The index maps to a code only because ShowLanguageChoice adds the items in the order
            // of AppLanguage.Choices.
            return AppLanguage.CodeAt(ComboBoxUiLanguage.SelectedIndex);
        }

        /// <summary>Fills the language list once and selects the saved language.</summary>
        void ShowLanguageChoice()
        {
            // _bindingLanguage is set while the list is filled and selected, and the finally
            // clears it even if that throws.
            _bindingLanguage = true;
            try
            {
                // The list is refilled only when its item count differs from the choices, so a
                // later call just reselects.
                if (ComboBoxUiLanguage.Items.Count != AppLanguage.Choices.Count)
                {
                    ComboBoxUiLanguage.Items.Clear();
                    foreach (AppLanguage.LanguageChoice choice in AppLanguage.Choices)
                        ComboBoxUiLanguage.Items.Add(choice.Endonym);
                }
                // When UserSettings is null, a null language is looked up.
                ComboBoxUiLanguage.SelectedIndex = AppLanguage.IndexOf(UserSettings?.UiLanguage);
            }
            finally
            {
                _bindingLanguage = false;
            }
        }

        /// <summary>Fills the on-screen keyboard sizes and selects the saved one (Medium when unknown).</summary>
        void FillKeyboardChoices(string size)
        {
            // _fillingKeyboardChoices marks the refill and selection as done by code; the finally
            // clears it.
            _fillingKeyboardChoices = true;
            try
            {
                // Unlike the language list, this list is cleared and refilled on every call.
                ComboBoxVirtualKeyboardSize.Items.Clear();
                foreach (string id in KeyboardChoice.Ids)
                {
                    // A single id gets a translated caption and every other id shows as itself;
                    // KeyboardChoiceItem keeps the id apart from the caption.
                    string caption = KeyboardChoice.IsLorleVel(id) ? Strings.Get("ApplicationSettings_Keyboard_LorleVel") : id;
                    ComboBoxVirtualKeyboardSize.Items.Add(new KeyboardChoiceItem(id, caption));
                }
                // Items are matched by id against the normalized size. If no id matches, nothing
                // is selected, because the clear has left the list with no selection.
                string wanted = KeyboardChoice.Normalize(size);
                for (int i = 0; i < ComboBoxVirtualKeyboardSize.Items.Count; i++)
                {
                    if (((KeyboardChoiceItem)ComboBoxVirtualKeyboardSize.Items[i]).Id == wanted)
                    {
                        ComboBoxVirtualKeyboardSize.SelectedIndex = i;
                        break;
                    }
                }
            }
            finally
            {
                _fillingKeyboardChoices = false;
            }
        }

        /// <summary>The on-screen keyboard switch shows whether the keyboard comes up by itself on this PC.</summary>
        void ShowAutoKeyboardToggle()
        {
            // A form without the switch has nothing to show.
            if (_autoKeyboard == null) return;
            _showingAutoKeyboard = true;
            try
            {
                // The switch shows the result of kiosk mode combined with the saved choice, not
                // the saved choice itself; the flag marks the change as made by code.
                _autoKeyboard.Checked = OnScreenKeyboardPolicy.AutoShow(UserSettings.KioskMode, UserSettings.AutoOnScreenKeyboard);
            }
            finally
            {
                _showingAutoKeyboard = false;
            }
        }

        /// <summary>
        /// A switch that still matches what the saved choice gives keeps that choice (so "follow
        /// kiosk mode" stays); a different position is saved as On or Off.
        /// </summary>
        void ReadAutoKeyboardToggle()
        {
            if (_autoKeyboard == null) return;
            // For example, if AutoShow gives true for the current settings and the switch is
            // checked, the saved choice is kept. An unchecked switch saves ForceOff instead.
            if (_autoKeyboard.Checked == OnScreenKeyboardPolicy.AutoShow(UserSettings.KioskMode, UserSettings.AutoOnScreenKeyboard)) return;
            UserSettings.AutoOnScreenKeyboard = _autoKeyboard.Checked ? OnScreenKeyboardPolicy.ForceOn : OnScreenKeyboardPolicy.ForceOff;
        }

        /// <summary>Shows the kiosk role times, the office sign-out times and the newsletter defaults.</summary>
        void ShowKioskIdleSettings()
        {
            // Role times are parsed into a name-to-seconds map. A role missing from it shows an
            // empty box.
            Dictionary<string, int> roles = IdleSignOutPolicy.ParseRoles(UserSettings.KioskRoleTimeouts);
            void ShowRole(TextBox box, string role)
            {
                if (box == null) return;
                // Invariant digits are used, matching the invariant parsing in
                // ReadKioskIdleSettings.
                box.Text = roles.TryGetValue(role, out int seconds) ? seconds.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
            ShowRole(_kioskMember, "Member");
            ShowRole(_kioskVisitor, "Visitor");
            ShowRole(_kioskStaff, "Staff");
            ShowRole(_kioskPastor, "Pastor");
            ShowRole(_kioskAdmin, "Admin");
            // Each optional box is set only when it exists.
            if (_kioskWarning != null) _kioskWarning.Text = UserSettings.KioskIdleWarningSeconds.ToString(CultureInfo.InvariantCulture);
            if (_staffOfficePc != null) _staffOfficePc.Checked = UserSettings.StaffOfficePc;
            if (_officeMinutes != null) _officeMinutes.Text = UserSettings.OfficeIdleMinutes.ToString(CultureInfo.InvariantCulture);
            if (_officeWarning != null) _officeWarning.Text = UserSettings.OfficeIdleWarningSeconds.ToString(CultureInfo.InvariantCulture);
            if (_kioskApproval != null) _kioskApproval.Checked = UserSettings.KioskEditsNeedApproval;
            if (_newsletterAuthor != null) _newsletterAuthor.Text = UserSettings.NewsletterPostAuthor ?? string.Empty;
            if (_newsletterCategory != null) _newsletterCategory.Text = UserSettings.NewsletterPostCategory ?? string.Empty;
            if (_newsletterPageUrl != null) _newsletterPageUrl.Text = UserSettings.NewsletterDefaultPageUrl ?? string.Empty;
        }

        /// <summary>
        /// Reads the kiosk and office fields back. A time out of range is shown, its box gets the
        /// focus, and false says nothing may be saved.
        /// </summary>
        bool ReadKioskIdleSettings()
        {
            string title = Strings.Get("ApplicationSettings_TabPageKiosk_Text");
            if (_kioskMember != null)
            {
                // All five role boxes are joined into one string such as
                // "Member=300;Visitor=;Staff=600;Pastor=;Admin=" and checked as a whole. A missing
                // box gives an empty value.
                string roles = "Member=" + _kioskMember.Text.Trim()
                    + ";Visitor=" + (_kioskVisitor?.Text ?? string.Empty).Trim()
                    + ";Staff=" + (_kioskStaff?.Text ?? string.Empty).Trim()
                    + ";Pastor=" + (_kioskPastor?.Text ?? string.Empty).Trim()
                    + ";Admin=" + (_kioskAdmin?.Text ?? string.Empty).Trim();
                string error = IdleSignOutPolicy.RoleTimeoutError(roles);
                if (error != null)
                {
                    // The message is the checker's text for the whole set. The box to fix is then
                    // found by checking each box alone as "Role=" plus its text, and the Member
                    // box is used when none fails by itself.
                    OwnedDialog.ShowMessage(this, error, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // The first role box whose own time is refused gets the focus.
                    FocusBox(Array.Find(new[] { _kioskMember, _kioskVisitor, _kioskStaff, _kioskPastor, _kioskAdmin },
                        box => box != null && IdleSignOutPolicy.RoleTimeoutError("Role=" + box.Text.Trim()) != null) ?? _kioskMember);
                    // The role times are not stored when the set is refused.
                    return false;
                }
                UserSettings.KioskRoleTimeouts = roles;
            }
            if (_kioskWarning != null)
            {
                // A warning time must parse as an invariant integer of 0 or more; "-5" or "ten" is
                // refused, and "0" is kept.
                if (!int.TryParse(_kioskWarning.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int warning) || warning < 0)
                {
                    OwnedDialog.ShowMessage(this, "Type the warning time in seconds, 0 or more.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    FocusBox(_kioskWarning);
                    return false;
                }
                // Each accepted value is stored at once, so a refusal further down leaves the
                // earlier values set in UserSettings.
                UserSettings.KioskIdleWarningSeconds = warning;
            }
            if (_officeMinutes != null)
            {
                // When parsing fails, minutes is 0, so the message is the error for 0, or the
                // error for -1 when 0 has none.
                if (!int.TryParse(_officeMinutes.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int minutes)
                    || IdleSignOutPolicy.OfficeMinutesError(minutes) != null)
                {
                    OwnedDialog.ShowMessage(this, IdleSignOutPolicy.OfficeMinutesError(minutes) ?? IdleSignOutPolicy.OfficeMinutesError(-1),
                        title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    FocusBox(_officeMinutes);
                    return false;
                }
                UserSettings.OfficeIdleMinutes = minutes;
            }
            if (_officeWarning != null)
            {
                if (!int.TryParse(_officeWarning.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int officeWarning) || officeWarning < 0)
                {
                    OwnedDialog.ShowMessage(this, "Type the warning time in seconds, 0 or more.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    FocusBox(_officeWarning);
                    return false;
                }
                UserSettings.OfficeIdleWarningSeconds = officeWarning;
            }
            // The switches and newsletter texts are read only after every time has passed its
            // check.
            if (_staffOfficePc != null) UserSettings.StaffOfficePc = _staffOfficePc.Checked;
            if (_kioskApproval != null) UserSettings.KioskEditsNeedApproval = _kioskApproval.Checked;
            if (_newsletterAuthor != null) UserSettings.NewsletterPostAuthor = _newsletterAuthor.Text.Trim();
            if (_newsletterCategory != null) UserSettings.NewsletterPostCategory = _newsletterCategory.Text.Trim();
            if (_newsletterPageUrl != null) UserSettings.NewsletterDefaultPageUrl = _newsletterPageUrl.Text.Trim();
            return true;
        }

        /// <summary>Brings a box that needs a change into view, with its text selected.</summary>
        void FocusBox(TextBox box)
        {
            // The box's tab pages are selected first, because a control on a page that is not
            // shown cannot take the focus.
            SelectAncestorTabs(box);
            ScrollControlIntoView(box);
            box.Focus();
            box.SelectAll();
        }

        /// <summary>Shows the GRANT commands the website's database account needs on the church database.</summary>
        void ShowWebsiteGrantCommands()
        {
            // The commands need both the commands box and the website user box.
            if (_websiteGrantCommands == null || _websiteDbUser == null) return;
            string user = _websiteDbUser.Text.Trim();
            string host = _websiteDbHost?.Text.Trim() ?? string.Empty;
            string database = TextBoxDatabaseName.Text.Trim();
            // Without a user or a database name the box is cleared. Otherwise the generated text's
            // \n line ends become Environment.NewLine, so the box shows them as separate lines.
            _websiteGrantCommands.Text = user.Length == 0 || database.Length == 0
                ? string.Empty
                : WebsiteGrantSql.Text(database, user, host).Replace("\n", Environment.NewLine);
        }

        /// <summary>The email tracking switch shows what the church database holds.</summary>
        void ShowTrackEmailSwitch()
        {
            if (CheckBoxTrackEmail == null) return;
            // _trackEmailReady stays false unless the read succeeds. A failed read leaves the
            // switch disabled and makes SaveTrackEmailSwitch skip, so a value that was never read
            // is not written back.
            _trackEmailReady = false;
            try
            {
                CheckBoxTrackEmail.Checked = EmailTrackingServices.Store.TrackingEnabled;
                _trackEmailReady = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("App Settings: the email tracking switch could not be read.", ex);
            }
            CheckBoxTrackEmail.Enabled = _trackEmailReady;
        }

        /// <summary>Writes the email tracking switch back, only when it was read and then changed.</summary>
        void SaveTrackEmailSwitch()
        {
            if (CheckBoxTrackEmail == null || !_trackEmailReady) return;
            try
            {
                // The store is written only when its value differs from the switch.
                if (EmailTrackingServices.Store.TrackingEnabled != CheckBoxTrackEmail.Checked)
                    EmailTrackingServices.Store.TrackingEnabled = CheckBoxTrackEmail.Checked;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("App Settings: the email tracking switch was not saved.", ex);
            }
        }

        /// <summary>
        /// The Website and What we believe labels are links only while their box holds an
        /// address; a blank address leaves the label as plain text.
        /// </summary>
        void StyleMinistryPageLinks()
        {
            StyleLink(label8, TextBoxMinistryWebsite.Text);
            StyleLink(LabelMinistryStatementOfFaith, TextBoxMinistryWhatWeBelieveUrl.Text);
        }

        static void StyleLink(LinkLabel label, string address)
        {
            if (label == null) return;
            bool link = !string.IsNullOrWhiteSpace(address);
            // A link area over the whole text makes the label act as a link, and a zero-length
            // area makes it plain. TabStop follows, so Tab skips a plain label.
            label.LinkArea = link ? new LinkArea(0, label.Text.Length) : new LinkArea(0, 0);
            label.TabStop = link;
        }

        /// <summary>Shows which PC watches the forms mailbox; the switch is set without counting as the person's choice.</summary>
        internal void ShowNotificationWatcher(NotificationPrimaryStatus status)
        {
            if (status == null) return;
            if (LabelNotificationWatcherStatus != null)
            {
                LabelNotificationWatcherStatus.Text = status.Text;
                LabelNotificationWatcherStatus.ForeColor = status.Warning ? RockTheme.Danger : RockTheme.Label;
            }
            // The label updates even for an unknown status. The switch moves only when the status
            // is known, with the flag set so CheckBoxNotificationPrimary_CheckedChanged ignores
            // the change.
            if (CheckBoxNotificationPrimary == null || !status.Known) return;
            _showingNotificationWatcher = true;
            try
            {
                CheckBoxNotificationPrimary.Checked = status.ThisPcWatches;
            }
            finally
            {
                _showingNotificationWatcher = false;
            }
        }

        /// <summary>Shows whether LorleVel™ watches the forms mailbox in the cloud for this church.</summary>
        void ApplyCloudNotificationUi()
        {
            if (CheckBoxCloudNotifications == null) return;
            bool on = CloudNotificationSettings.IsEnabled();
            // The flag keeps CheckBoxCloudNotifications_CheckedChanged from calling the hosted
            // service for this change made by code.
            _showingCloudSwitch = true;
            try
            {
                CheckBoxCloudNotifications.Checked = on;
            }
            finally
            {
                _showingCloudSwitch = false;
            }
            if (LabelCloudNotificationStatus != null)
                LabelCloudNotificationStatus.Text = on ? Strings.CloudNotifications_Status_On : Strings.CloudNotifications_Status_Off;
        }

        /// <summary>The person's own flip of the watcher switch claims or gives up the forms mailbox for this PC.</summary>
        void CheckBoxNotificationPrimary_CheckedChanged(object sender, EventArgs e)
        {
            // A change made by ShowNotificationWatcher is not the person's choice and is ignored.
            if (_showingNotificationWatcher) return;
            // The checked state is captured on the UI thread before the work moves off it, and the
            // coordinator calls are given this form.
            bool watch = CheckBoxNotificationPrimary.Checked;
            StartupSteps.RunOffUi("Notification mailbox switch", () =>
            {
                if (watch) NotificationPrimaryCoordinator.UserWantsToWatch(this);
                else NotificationPrimaryCoordinator.UserWantsToStop(this);
            });
        }

        /// <summary>Has the hosted service try the church database; a good check gives the ticket the cloud switch needs.</summary>
        async void ButtonCheckCloudDatabase_Click(object sender, EventArgs e)
        {
            // The current connection string is split into server, port, database, user and
            // password for the probe; the port is cast to int for the call.
            var login = new MySqlConnector.MySqlConnectionStringBuilder(PrineZoDatabase.ConnectionAuthorization);
            CloudNotificationCallResult result = await CallCloudAsync(() => HostedServiceClient.ProbeDatabaseAsync(login.Server, (int)login.Port, login.Database, login.UserID, login.Password, System.Threading.CancellationToken.None));
            // A null result means CallCloudAsync has already shown the unreachable line.
            if (result == null) return;
            // A null token is stored as empty, so the length checks here and in the cloud switch
            // handler always work on a string.
            _cloudProbeToken = result.Token ?? string.Empty;
            // With a token, the status reads Off, because the switch handler only tries enabling
            // once a token exists. Without one, the status asks for the check again.
            ShowCloudResult(result, _cloudProbeToken.Length > 0 ? Strings.CloudNotifications_Status_Off : Strings.CloudNotifications_Status_NeedCheck);
        }

        /// <summary>Turns cloud sending on or off at the hosted service, then records it; a failed call puts the switch back.</summary>
        async void CheckBoxCloudNotifications_CheckedChanged(object sender, EventArgs e)
        {
            // A switch put back by code must not start another call.
            if (_showingCloudSwitch) return;
            bool on = CheckBoxCloudNotifications.Checked;
            // A missing hosted setting or a missing key gives an empty key.
            string apiKey = (HostedDatabaseSettings.Read()?.ApiKey ?? string.Empty).Trim();
            CloudNotificationCallResult result = null;
            // Turning on needs a probe token from the database check, and turning off needs the
            // API key. When one is missing, only the label changes, result stays null and the
            // switch is put back below. Enabling sends the probe token, the messaging secrets from
            // UserSettings and the active notification PIN.
            if (on && _cloudProbeToken.Length == 0)
                LabelCloudNotificationStatus.Text = Strings.CloudNotifications_Status_NeedCheck;
            else if (!on && apiKey.Length == 0)
                LabelCloudNotificationStatus.Text = Strings.CloudNotifications_Status_NeedKeys;
            else
                result = await CallCloudAsync(() => on
                    ? HostedServiceClient.EnableCloudNotificationsAsync(apiKey, new
                    {
                        probeToken = _cloudProbeToken,
                        secrets = new
                        {
                            brevoApiKey = UserSettings.BrevoApiKey,
                            twilioAccountSid = UserSettings.TwilioAccountSid,
                            twilioAuthToken = UserSettings.TwilioAuthToken,
                            twilioFrom = UserSettings.TwilioFromPhoneNumber,
                            twilioFlowSid = UserSettings.TwilioStudioFlowSid,
                            notificationPin = ChurchSecretStore.ReadActive(ChurchSecretStore.NotificationPin)
                        }
                    }, System.Threading.CancellationToken.None)
                    : HostedServiceClient.DisableCloudNotificationsAsync(apiKey, System.Threading.CancellationToken.None));
            // The change fails with no result, with a result whose Enabled differs from the wanted
            // state, or when the local record cannot be set. Because || stops early, SetEnabled
            // runs only when the first two checks pass.
            if (result == null || result.Enabled != on || !CloudNotificationSettings.SetEnabled(on))
            {
                // A failed call has already shown the unreachable line, so only a real answer is
                // shown here.
                if (result != null) ShowCloudResult(result, Strings.CloudNotifications_Status_NeedKeys);
                // The flag is set around the put-back so this handler ignores the change it
                // causes.
                _showingCloudSwitch = true;
                CheckBoxCloudNotifications.Checked = !on;
                _showingCloudSwitch = false;
                return;
            }
            // Turning on releases this PC's mailbox watch off the UI thread; turning off refreshes
            // the watcher status.
            if (on) StartupSteps.RunOffUi("Cloud notifications", NotificationPrimaryCoordinator.ReleaseForCloud);
            else NotificationPrimaryCoordinator.RefreshStatus();
            ShowCloudResult(result, on ? Strings.CloudNotifications_Status_On : Strings.CloudNotifications_Status_Off);
        }

        /// <summary>Runs one hosted-service call; no answer shows the unreachable line and returns null.</summary>
        async System.Threading.Tasks.Task<CloudNotificationCallResult> CallCloudAsync(Func<System.Threading.Tasks.Task<CloudNotificationCallResult>> call)
        {
            // Any exception is logged and becomes a null result, so callers only check for null.
            CloudNotificationCallResult result = null;
            try
            {
                result = await call();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("App Settings: the LorleVel™ service did not answer about cloud notifications.", ex);
            }
            // The label is touched only while the form is not disposed, because the await can
            // finish after the form has closed.
            if (result == null && !IsDisposed) LabelCloudNotificationStatus.Text = Strings.CloudNotifications_Status_Unreachable;
            return result;
        }

        /// <summary>The service's own reason or last error wins over the line the step would show.</summary>
        void ShowCloudResult(CloudNotificationCallResult result, string line)
        {
            // Reason wins over LastError. When both are blank, the line passed in by the step is
            // shown. For example, an empty Reason with a LastError of "timeout" shows the
            // last-error line filled with "timeout".
            string error = string.IsNullOrWhiteSpace(result.Reason) ? result.LastError : result.Reason;
            LabelCloudNotificationStatus.Text = string.IsNullOrWhiteSpace(error) ? line
                : string.Format(CultureInfo.CurrentCulture, Strings.CloudNotifications_Status_LastError, error);
        }

        /// <summary>Only administrators handle the website sign-in code key; others are told so.</summary>
        bool SecondStepAdmin()
        {
            // Administrators pass quietly; anyone else gets a message and false, and every
            // second-step action stops.
            if (DatabaseAdmin()) return true;
            OwnedDialog.ShowMessage(this, Strings.Get("ApplicationSettings_SecretRevealAdminOnly"), Strings.Get("SignInSecurity_WebsiteCodes_Title"));
            return false;
        }

        /// <summary>Stores the typed second-step secret for the active church; a blank box changes nothing.</summary>
        void SaveSecondStepSecret()
        {
            if (_secondStepSecret == null || !SecondStepAdmin()) return;
            string title = Strings.Get("SignInSecurity_WebsiteCodes_Title");
            // The blank check is made on the TrimSecret result, not on the raw box text.
            string secret = TrimSecret(_secondStepSecret.Text);
            if (secret.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SecondStep_SecretMissing"), title);
                return;
            }
            // A refused save leaves the typed secret in the box so it can be tried again.
            if (!ChurchSecretStore.TrySaveActive(ChurchSecretStore.SecondStepSecret, secret))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SecondStep_NotSaved"), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // After a save, the box is emptied and masked again so the secret does not stay on
            // screen.
            _secondStepSecret.Text = string.Empty;
            _secondStepSecret.UseSystemPasswordChar = true;
            SimpleFileLogger.LogInfo("App Settings: an administrator saved the second-step secret.");
            OwnedDialog.ShowMessage(this, Strings.Login_SecondStepSaved, title);
        }

        /// <summary>Shows the saved second-step secret in its box, or hides it again when it shows.</summary>
        void ShowSecondStepSecret()
        {
            if (_secondStepSecret == null || !SecondStepAdmin()) return;
            // The box's mask works as a toggle. An unmasked box is showing the secret, so it is
            // emptied and masked; a masked box gets the saved secret, shown unmasked.
            if (!_secondStepSecret.UseSystemPasswordChar)
            {
                _secondStepSecret.Text = string.Empty;
                _secondStepSecret.UseSystemPasswordChar = true;
                return;
            }
            string saved = ChurchSecretStore.ReadActive(ChurchSecretStore.SecondStepSecret);
            // When nothing is saved, the box stays masked and empty.
            if (saved.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SecondStep_SecretMissing"), Strings.Get("SignInSecurity_WebsiteCodes_Title"));
                return;
            }
            _secondStepSecret.UseSystemPasswordChar = false;
            _secondStepSecret.Text = saved;
        }

        /// <summary>Sends the saved second-step secret to the church website, which checks website sign-in codes with it.</summary>
        void SendSecondStepSecret()
        {
            if (!SecondStepAdmin()) return;
            string secret = ChurchSecretStore.ReadActive(ChurchSecretStore.SecondStepSecret);
            string title = Strings.Get("SignInSecurity_WebsiteCodes_Title");
            if (secret.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SecondStep_SecretMissing"), title);
                return;
            }
            // The push runs on the UI thread under the wait cursor, which the finally clears even
            // if the push throws.
            UseWaitCursor = true;
            WebsiteSignInKeySync.Result result;
            try { result = WebsiteSignInKeySync.Push(secret); }
            finally { UseWaitCursor = false; }
            // The icon follows the result, and the message text comes from the sync result itself.
            OwnedDialog.ShowMessage(this, result.Message, title, MessageBoxButtons.OK,
                result.Succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>Asks the church website whether it holds the same second-step secret as this PC.</summary>
        void CheckSecondStepSecret()
        {
            if (!SecondStepAdmin()) return;
            string secret = ChurchSecretStore.ReadActive(ChurchSecretStore.SecondStepSecret);
            string title = Strings.Get("SignInSecurity_WebsiteCodes_Title");
            if (secret.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SecondStep_SecretMissing"), title);
                return;
            }
            // The check follows the same steps as sending; only the website call differs.
            UseWaitCursor = true;
            WebsiteSignInKeySync.Result result;
            try { result = WebsiteSignInKeySync.Check(secret); }
            finally { UseWaitCursor = false; }
            OwnedDialog.ShowMessage(this, result.Message, title, MessageBoxButtons.OK,
                result.Succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }
    }
}
