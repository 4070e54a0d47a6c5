/*
 * Loads the stored user settings into a SettingsData snapshot and copies that snapshot into the
 * settings form's controls. It also provides get and save helpers for the two calendar ids, button
 * handlers for church profiles and the empty church database, and trimming of pasted secrets.
 * LoadSettings is the hub. It rereads the stored settings, builds UserSettings from them and from
 * the credential stores, and lets the secret store and template helpers adjust the object. Only
 * then does it push values into the controls and record the loaded state. The calendar-id getters
 * look in UserSettings first and fall back to Properties.Settings, while the savers call
 * LoadSettings first when UserSettings is still null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        /// <summary>
        /// Order matters throughout: the snapshot must be complete, overlaid and path-filled before
        /// any control reads it, and RememberSettingsAtLoad runs only after every control has been
        /// filled. Calling it again discards any unsaved edits in the form, because every control
        /// is overwritten from stored values.
        /// </summary>
        public void LoadSettings()
        {
            // Reload rereads the persisted settings, so in-memory values changed but not yet saved
            // are dropped before anything is copied.
            Properties.Settings.Default.Reload();
            // Runs between two reloads: the settings are fresh before the migration looks at them.
            AppSettingsSecretStore.MigratePlainUserSettings();
            // The second Reload rereads the persisted state after the migration step, so the
            // values copied below come from storage and not from the in-memory copy taken by the
            // first Reload.
            Properties.Settings.Default.Reload();
            // The WordPress username and app password come from the active login in the credential
            // store, not from Properties.Settings.
            ChurchWordPressCredentialStore.Login wordpress = ChurchWordPressCredentialStore.ReadActive();
            // read from the Properties.Settings object and store in public properties
            UserSettings = new SettingsData()
            {
                MinistryName = Properties.Settings.Default.MinistryName,
                MinistryAddress = Properties.Settings.Default.MinistryAddress,
                MinistryCity = Properties.Settings.Default.MinistryCity,
                MinistryCountry = Properties.Settings.Default.MinistryCountry,
                MinistryStateProvince = Properties.Settings.Default.MinistryStateProvince,
                MinistryZipCode = Properties.Settings.Default.MinistryZipCode,
                MinistryPhone = Properties.Settings.Default.MinistryPhone,
                ShareChurchPhoneWithSupport = Properties.Settings.Default.ShareChurchPhoneWithSupport,
                CheckForUpdatesAtStartup = Properties.Settings.Default.CheckForUpdatesAtStartup,
                UseHardwareVideoAcceleration = Properties.Settings.Default.UseHardwareVideoAcceleration,
                MinistryEmail = Properties.Settings.Default.MinistryEmail,
                FormNoticeEmail = Properties.Settings.Default.FormNoticeEmail,
                MinistryWebsite = Properties.Settings.Default.MinistryWebsite,
                MinistryServiceTimes = Properties.Settings.Default.MinistryServiceTimes,
                MinistryStatementOfFaith = Properties.Settings.Default.MinistryStatementOfFaith,
                MinistryWhatWeBelieveUrl = Properties.Settings.Default.MinistryWhatWeBelieveUrl,
                DatabaseURL = Properties.Settings.Default.DatabaseURL,
                DatabaseName = Properties.Settings.Default.DatabaseName,
                DatabaseUser = Properties.Settings.Default.DatabaseUser,
                DatabasePassword = Properties.Settings.Default.DatabasePassword,
                WordPressUsername = wordpress.Username,
                WordPressAppPassword = wordpress.AppPassword,
                WebsiteDatabaseUser = Properties.Settings.Default.WebsiteDatabaseUser ?? string.Empty,
                WebsiteDatabaseHost = Properties.Settings.Default.WebsiteDatabaseHost ?? string.Empty,
                PathToPrayerRequestsPowerPoints = Properties.Settings.Default.PathToPrayerRequestsPowerPoints?.Trim(),
                PathToAnnouncementsPowerPoints = Properties.Settings.Default.PathToAnnouncementsPowerPoints?.Trim(),
                PathToSermonPowerPoints = Properties.Settings.Default.PathToSermonPowerPoints?.Trim(),
                PathToSermonNotes = Properties.Settings.Default.PathToSermonNotes?.Trim(),
                PathToCalendarWordDocuments = Properties.Settings.Default.PathToCalendarWordDocuments?.Trim(),
                PathToMonthlyCalendarBackgrounds = Properties.Settings.Default.PathToMonthlyCalendarBackgrounds?.Trim(),
                PathToSermonPowerPointSlideBackground = Properties.Settings.Default.PathToSermonPowerPointSlideBackground?.Trim(),
                PathToPrayerRequestPowerPointSlideBackground = Properties.Settings.Default.PathToPrayerRequestPowerPointSlideBackground?.Trim(),
                SermonNotesEmailUrl = Properties.Settings.Default.SermonNotesEmailUrl,
                SermonNotesUserName = Properties.Settings.Default.SermonNotesEmailUserName,
                SermonNotesPassword = Properties.Settings.Default.SermonNotesPassword,
                PrayerRequestsEmailUrl = Properties.Settings.Default.PrayerRequestsEmailUrl,
                PrayerRequestsUserName = Properties.Settings.Default.PrayerRequestsEmailUserName,
                PrayerRequestsPassword = Properties.Settings.Default.PrayerRequestsPassword,
                MuxTokenID = Properties.Settings.Default.MuxTokenID,
                MuxSecretKey = Properties.Settings.Default.MuxSecretKey,
                MuxPlaybackId = Properties.Settings.Default.MuxPlaybackId,
                // which player is live, and where each one sends the live stream (blank URL = that
                // provider's own)
                EnabledStreamProviders = Properties.Settings.Default.EnabledStreamProviders,
                ActiveStreamProvider = Properties.Settings.Default.ActiveStreamProvider,
                MuxIngestUrl = Properties.Settings.Default.MuxIngestUrl,
                MuxStreamKey = Properties.Settings.Default.MuxStreamKey,
                YouTubeIngestUrl = Properties.Settings.Default.YouTubeIngestUrl,
                YouTubeStreamKey = Properties.Settings.Default.YouTubeStreamKey,
                YouTubeWatchUrl = Properties.Settings.Default.YouTubeWatchUrl,
                FacebookIngestUrl = Properties.Settings.Default.FacebookIngestUrl,
                FacebookStreamKey = Properties.Settings.Default.FacebookStreamKey,
                FacebookWatchUrl = Properties.Settings.Default.FacebookWatchUrl,
                VimeoIngestUrl = Properties.Settings.Default.VimeoIngestUrl,
                VimeoStreamKey = Properties.Settings.Default.VimeoStreamKey,
                VimeoWatchUrl = Properties.Settings.Default.VimeoWatchUrl,
                BrevoApiKey = Properties.Settings.Default.BrevoApiKey,
                TwilioAccountSid = Properties.Settings.Default.TwilioAccountSid,
                TwilioAuthToken = Properties.Settings.Default.TwilioAuthToken,
                TwilioFromPhoneNumber = Properties.Settings.Default.TwilioFromPhoneNumber,
                TwilioStudioFlowSid = Properties.Settings.Default.TwilioStudioFlowSid,
                GoogleCalendarApiKey = Properties.Settings.Default.GoogleCalendarApiKey,
                VirtualKeyboardSize = Properties.Settings.Default.VirtualKeyboardSize,
                UiLanguage = Properties.Settings.Default.UiLanguage ?? string.Empty,
                KioskMode = Properties.Settings.Default.KioskMode,
                AutoOnScreenKeyboard = Properties.Settings.Default.AutoOnScreenKeyboard ?? string.Empty,
                KioskRoleTimeouts = Properties.Settings.Default.KioskRoleTimeouts,
                KioskIdleWarningSeconds = Properties.Settings.Default.KioskIdleWarningSeconds,
                StaffOfficePc = Properties.Settings.Default.StaffOfficePc,
                OfficeIdleMinutes = Properties.Settings.Default.OfficeIdleMinutes,
                OfficeIdleWarningSeconds = Properties.Settings.Default.OfficeIdleWarningSeconds,
                KioskEditsNeedApproval = Properties.Settings.Default.KioskEditsNeedApproval,
                NewsletterMailFormat = Properties.Settings.Default.NewsletterMailFormat,
                NewsletterPostAuthor = Properties.Settings.Default.NewsletterPostAuthor,
                NewsletterPostCategory = Properties.Settings.Default.NewsletterPostCategory,
                NewsletterDefaultPageUrl = Properties.Settings.Default.NewsletterDefaultPageUrl,
                NotificationPrimary = Properties.Settings.Default.NotificationPrimary,
                EmailErrorReports = Properties.Settings.Default.EmailErrorReports,
                SendErrorReportsToSupport = Properties.Settings.Default.SendErrorReportsToSupport,
                SendErrorReportsTo = Properties.Settings.Default.SendErrorReportsTo ?? string.Empty,

                MinistryLogoFilePath = Properties.Settings.Default.MinistryLogoFilePath,
                MinistryMissionStatement = Properties.Settings.Default.MinistryMissionStatement,

                LabelPrinterLabelSize = Properties.Settings.Default.LabelPrinterLabelSize,
                LabelPrinterName = Properties.Settings.Default.LabelPrinterName,

                VoiceEnabled = Properties.Settings.Default.VoiceEnabled,
                SelectedVoice = Properties.Settings.Default.SelectedVoice,
                WindowsVoice = Properties.Settings.Default.WindowsVoice ?? "",
                FacilitiesCalendarId = Properties.Settings.Default.FacilitiesCalendarId,
                PublicCalendarId = Properties.Settings.Default.PublicCalendarId,

                // key comes out of the credential store, never out of the settings row
                XaiApiKey = XaiApiKeyStore.PeekKey(),
                UseGrokVisionForCheckAmounts = Properties.Settings.Default.UseGrokVisionForCheckAmounts,

                WallCalendarDisplayId = Properties.Settings.Default.WallCalendarDisplayId ?? "",
                WallCalendarIdleMinutes = Properties.Settings.Default.WallCalendarIdleMinutes,
                WallCalendarRefreshMinutes = Properties.Settings.Default.WallCalendarRefreshMinutes,
                WallCalendarWeekView = Properties.Settings.Default.WallCalendarWeekView,
                WallCalendarStartWithPrineZo = Properties.Settings.Default.WallCalendarStartWithPrineZo,
                WallCalendarWallpaperPath = Properties.Settings.Default.WallCalendarWallpaperPath ?? "",
                WallCalendarWallpaperFit = Properties.Settings.Default.WallCalendarWallpaperFit ?? "",
                WallCalendarFontName = Properties.Settings.Default.WallCalendarFontName ?? "",
                WallCalendarFontSize = Properties.Settings.Default.WallCalendarFontSize,
                WallCalendarFontBold = Properties.Settings.Default.WallCalendarFontBold,
                WallCalendarFontItalic = Properties.Settings.Default.WallCalendarFontItalic,
                WallCalendarTheme = Properties.Settings.Default.WallCalendarTheme ?? "",
                // read through, so a saved value left over from another value set falls back clean
                WallCalendarOverlayOpacity = WallCalendarTheme.NormalizeOverlay(
                    Properties.Settings.Default.WallCalendarOverlayOpacity),

                ObsStudioPath = Properties.Settings.Default.ObsStudioPath ?? "",
                OpenLpPath = Properties.Settings.Default.OpenLpPath ?? "",
                ObsWebSocketPassword = Properties.Settings.Default.ObsWebSocketPassword ?? "",
                LiveStreamPptMailbox = Properties.Settings.Default.LiveStreamPptMailbox ?? "",
                LiveStreamPptMailboxPassword = Properties.Settings.Default.LiveStreamPptMailboxPassword ?? "",
                CameraKind = Properties.Settings.Default.CameraKind ?? "",
                CameraAddress = Properties.Settings.Default.CameraAddress ?? "",
                CameraUserName = Properties.Settings.Default.CameraUserName ?? "",
                CameraPassword = Properties.Settings.Default.CameraPassword ?? "",
                CameraCertificatePin = Properties.Settings.Default.CameraCertificatePin ?? "",
                SoundDeviceStaff = Properties.Settings.Default.SoundDeviceStaff ?? "",
                SoundDeviceKiosk = Properties.Settings.Default.SoundDeviceKiosk ?? "",
                SoundDeviceCalendar = Properties.Settings.Default.SoundDeviceCalendar ?? "",
                PhonePagePort = MediaPhoneRules.FirstPort(Properties.Settings.Default.PhonePagePort),
                ExternalProgramsOfferDone = Properties.Settings.Default.ExternalProgramsOfferDone,
                OfficeComponentsWarningDone = Properties.Settings.Default.OfficeComponentsWarningDone
            };

            // Runs after the initializer, so any field it writes replaces the value just copied
            // from Properties.Settings.
            AppSettingsSecretStore.Overlay(UserSettings);
            // FillBlankPaths comes before EnsureDirectories so that the second call works on the
            // filled-in paths as well as the stored ones.
            InstalledTemplates.FillBlankPaths(UserSettings);
            InstalledTemplates.EnsureDirectories(UserSettings);

            // put the settings values to the form fields where they can be seen/edited
            TextBoxMinistryName.Text = UserSettings.MinistryName;
            // From here on the controls are fed from UserSettings, meaning values already adjusted
            // by the overlay and the template path filling.
            TextBoxMinistryAddress.Text = UserSettings.MinistryAddress;
            TextBoxMinistryCity.Text = UserSettings.MinistryCity;
            // Country and state/province are set in one call on the helper instead of being
            // written to two separate text boxes.
            _ministryCountryState.SelectCountryAndRegion(UserSettings.MinistryCountry, UserSettings.MinistryStateProvince);
            TextBoxMinistryZipCode.Text = UserSettings.MinistryZipCode;
            TextBoxMinistryPhone.Text = UserSettings.MinistryPhone;
            // Several later lines call Show... helpers instead of assigning controls directly;
            // they read UserSettings themselves, so they must stay after the object is built.
            CheckBoxShareChurchPhone.Checked = UserSettings.ShareChurchPhoneWithSupport;
            ToggleCheckForUpdatesAtStartup.Checked = UserSettings.CheckForUpdatesAtStartup;
            ShowHardwareVideoToggle();
            // The stored hardware acceleration preference is applied to the current graphics
            // session at load time, not only when the form is saved.
            GraphicsDeviceSession.Current.ApplyPreference(UserSettings.UseHardwareVideoAcceleration);
            ShowAutoUpdateSettings();
            TextBoxMinistryEmail.Text = UserSettings.MinistryEmail;
            TextBoxFormNoticeEmail.Text = UserSettings.FormNoticeEmail ?? string.Empty;
            // The senior pastor name comes from the church tenant service rather than from the
            // settings. Any exception leaves the box empty, so a tenant lookup failure does not
            // stop the rest of the load.
            try { TextBoxSeniorPastor.Text = ChurchTenantService.Instance.SeniorPastorName; }
            catch (Exception) { TextBoxSeniorPastor.Text = string.Empty; }
            // Fields that may be null in settings get "?? string.Empty" here; others are assigned
            // as they are, and a null Text on a TextBox shows as empty.
            TextBoxMinistryWebsite.Text = UserSettings.MinistryWebsite;
            TextBoxMinistryServiceTimes.Text = UserSettings.MinistryServiceTimes ?? string.Empty;
            ShowChurchClassSchedule();
            TextBoxMinistryStatementOfFaith.Text = UserSettings.MinistryStatementOfFaith ?? string.Empty;
            TextBoxMinistryWhatWeBelieveUrl.Text = UserSettings.MinistryWhatWeBelieveUrl ?? string.Empty;
            // The database fields are filled through ShowOpenedDatabase instead of directly from
            // the DatabaseURL, DatabaseName and DatabaseUser values copied above.
            ShowOpenedDatabase();
            TextBoxWordPressUsername.Text = UserSettings.WordPressUsername;
            TextBoxWordPressAppPassword.Text = UserSettings.WordPressAppPassword;
            // The website database boxes are fields that can be null. When _websiteDbUser is null,
            // both boxes and the grant-command display are skipped, and _websiteDbHost is assumed
            // to exist whenever _websiteDbUser does.
            if (_websiteDbUser != null)
            {
                _websiteDbUser.Text = UserSettings.WebsiteDatabaseUser ?? string.Empty;
                _websiteDbHost.Text = UserSettings.WebsiteDatabaseHost ?? string.Empty;
                // Called after both boxes are filled, so it sees the loaded user and host.
                ShowWebsiteGrantCommands();
            }

            // These path values were trimmed in the initializer and may have been filled by
            // FillBlankPaths, so a blank stored path can still show a path here.
            TextBoxPathToPrayerRequestsPowerPoints.Text = UserSettings.PathToPrayerRequestsPowerPoints;
            TextBoxPathToAnnouncementsPowerPoints.Text = UserSettings.PathToAnnouncementsPowerPoints;
            TextBoxPathToSermonPowerPoints.Text = UserSettings.PathToSermonPowerPoints;
			TextBoxPathToSermonNotes.Text = UserSettings.PathToSermonNotes;
			TextBoxPathToCalendarWordDocuments.Text = UserSettings.PathToCalendarWordDocuments;
			TextBoxPathToMonthlyCalendarBackgrounds.Text = UserSettings.PathToMonthlyCalendarBackgrounds;
			TextBoxPathToSermonPowerPointSlideBackground.Text = UserSettings.PathToSermonPowerPointSlideBackground;
			TextBoxPathToPrayerRequestPowerPointSlideBackground.Text = UserSettings.PathToPrayerRequestPowerPointSlideBackground;

			// The null-coalescing here repeats the one in the initializer, which already turned
			// null into "".
			TextBoxObsStudioPath.Text = UserSettings.ObsStudioPath ?? "";
            TextBoxOpenLpPath.Text = UserSettings.OpenLpPath ?? "";
            TextBoxObsWebSocketPassword.Text = UserSettings.ObsWebSocketPassword ?? "";
            // The mailbox, camera, sound device and phone photo sections are filled by their own
            // helpers instead of inline assignments.
            ShowLiveStreamMailbox();
            ShowNetworkCamera();
            ShowSoundDevices();
            ShowPhonePhotos();

            // Only the URLs are shown directly; the user names and passwords for these two
            // mailboxes are not written to controls in this method.
            TextBoxSermonNotesEmailUrl.Text = UserSettings.SermonNotesEmailUrl;
            TextBoxPrayerRequestsEmailUrl.Text = UserSettings.PrayerRequestsEmailUrl;
            // The forms mailbox controls are filled by ShowFormsMailbox, which comes after the two
            // URL boxes above.
            ShowFormsMailbox();

            // Each integration value is passed to ShowIntegrationBox together with a placeholder
            // string, and whatever it returns becomes the box text.
            TextBoxMuxTokenID.Text = ShowIntegrationBox(UserSettings.MuxTokenID, "YOUR_MUX_TOKEN_ID");
            TextBoxMuxSecretKey.Text = ShowIntegrationBox(UserSettings.MuxSecretKey, "YOUR_MUX_SECRET_KEY");
            TextBoxMuxPlaybackId.Text = ShowIntegrationBox(UserSettings.MuxPlaybackId, "YOUR_MUX_PLAYBACK_ID");
            // The second argument is that provider's public ingest endpoint. IngestOrDefault is
            // given it so a blank stored URL still shows an address, in line with the
            // blank-means-provider-default rule on these settings.
            TextBoxMuxIngestUrl.Text = StreamProviders.IngestOrDefault(UserSettings.MuxIngestUrl, "rtmps://global-live.mux.com:443/app");
            // Stream keys and watch URLs have no default; a null value shows as an empty box.
            TextBoxMuxStreamKey.Text = UserSettings.MuxStreamKey ?? "";
            TextBoxYouTubeIngestUrl.Text = StreamProviders.IngestOrDefault(UserSettings.YouTubeIngestUrl, "rtmp://a.rtmp.youtube.com/live2");
            TextBoxYouTubeStreamKey.Text = UserSettings.YouTubeStreamKey ?? "";
            TextBoxYouTubeWatchUrl.Text = UserSettings.YouTubeWatchUrl ?? "";
            TextBoxFacebookIngestUrl.Text = StreamProviders.IngestOrDefault(UserSettings.FacebookIngestUrl, "rtmps://live-api-s.facebook.com:443/rtmp/");
            TextBoxFacebookStreamKey.Text = UserSettings.FacebookStreamKey ?? "";
            TextBoxFacebookWatchUrl.Text = UserSettings.FacebookWatchUrl ?? "";
            TextBoxVimeoIngestUrl.Text = StreamProviders.IngestOrDefault(UserSettings.VimeoIngestUrl, "rtmps://rtmp-global.cloud.vimeo.com:443/live");
            TextBoxVimeoStreamKey.Text = UserSettings.VimeoStreamKey ?? "";
            TextBoxVimeoWatchUrl.Text = UserSettings.VimeoWatchUrl ?? "";
            // Runs after every provider's boxes are filled, so choosing the active stream service
            // sees the loaded ingest URLs and keys.
            FillActiveStreamService();

            TextBoxBrevoApiKey.Text = ShowIntegrationBox(UserSettings.BrevoApiKey, "YOUR_BREVO_API_KEY");
            TextBoxTwilioAccountSid.Text = ShowIntegrationBox(UserSettings.TwilioAccountSid, "YOUR_TWILIO_ACCOUNT_SID");
            TextBoxTwilioAuthToken.Text = ShowIntegrationBox(UserSettings.TwilioAuthToken, "YOUR_TWILIO_AUTH_TOKEN");
            TextBoxTwilioFromPhoneNumber.Text = ShowIntegrationBox(UserSettings.TwilioFromPhoneNumber, "YOUR_TWILIO_FROM_PHONE_NUMBER");
            TextBoxTwilioStudioFlowSid.Text = ShowIntegrationBox(UserSettings.TwilioStudioFlowSid, "YOUR_TWILIO_STUDIO_FLOW_SID");
            TextBoxGoogleCalendarApiKey.Text = ShowIntegrationBox(UserSettings.GoogleCalendarApiKey, "YOUR_GOOGLE_CALENDAR_API_KEY");
            // The stored keyboard size is passed in as the value to select among the choices being
            // filled.
            FillKeyboardChoices(UserSettings.VirtualKeyboardSize);
            ShowLanguageChoice();
            CheckBoxKioskMode.Checked = UserSettings.KioskMode;
            ShowAutoKeyboardToggle();
            ShowKioskIdleSettings();
            // RefreshStatus on the coordinator runs before ApplyCloudNotificationUi, so the UI is
            // laid out from a refreshed status.
            NotificationPrimaryCoordinator.RefreshStatus();
            ApplyCloudNotificationUi();
            // The stored values go through ReportingIsOn to become the checkbox state instead of
            // being assigned directly.
            CheckBoxEmailErrorReports.Checked = ErrorReport.ReportingIsOn(UserSettings.EmailErrorReports);
            CheckBoxSendErrorReportsToSupport.Checked = ErrorReport.ReportingIsOn(UserSettings.SendErrorReportsToSupport);
            TextBoxSendErrorReportsTo.Text = UserSettings.SendErrorReportsTo ?? string.Empty;
            ShowTrackEmailSwitch();
            StyleMinistryPageLinks();
            // The AI setup draft is loaded fresh on every load and replaces any earlier draft held
            // in _aiDraft.
            _aiDraft = AiSetupDraft.Load();
            // The xAI key is pushed into the draft only when it is non-blank. An empty key from
            // the credential store therefore never overwrites whatever key the loaded draft
            // already holds.
            if (!string.IsNullOrWhiteSpace(UserSettings.XaiApiKey)) _aiDraft.SetKey("xai", UserSettings.XaiApiKey);
            // The wanted state is stored before ShowVisibleAiFields and ShowCheckReadingSwitch
            // run, so those helpers can use it.
            _checkReadingWanted = UserSettings.UseGrokVisionForCheckAmounts;
            ShowVisibleAiFields();
            ShowSpeechEngines();
            ShowCheckReadingSwitch();
            // Tag keeps the logo path, including an empty string, so the path can be read back
            // without going through ImageLocation.
            PictureBoxMinistryLogo.Tag = UserSettings.MinistryLogoFilePath ?? string.Empty;
            // For a blank path, both ImageLocation and Image are cleared so a logo shown by an
            // earlier load does not stay on screen; otherwise the PictureBox loads the image from
            // the path.
            if (String.IsNullOrWhiteSpace(UserSettings.MinistryLogoFilePath))
            {
                PictureBoxMinistryLogo.ImageLocation = string.Empty;
                PictureBoxMinistryLogo.Image = null;
            }
            else
                PictureBoxMinistryLogo.ImageLocation = UserSettings.MinistryLogoFilePath;
            TextBoxMinistryMissionStatement.Text = UserSettings.MinistryMissionStatement;

            // The voice support form is a shared instance, so loading settings here changes its
            // state for the whole application.
            FormVoiceSupport.Instance.VoiceEnabled = UserSettings.VoiceEnabled;
            // The selected voice is read straight from Properties.Settings.Default, not from
            // UserSettings like VoiceEnabled on the line above.
            FormVoiceSupport.Instance.SelectedVoice = Properties.Settings.Default.SelectedVoice;
            // Called after both voice values are set, so the display reflects the pair.
            FormVoiceSupport.Instance.ShowVoiceState();
            // Comes after every control and helper has run, so what is remembered is the state the
            // user actually sees at load.
            RememberSettingsAtLoad();
            // Only while a manual screenshot session is open is the capture language pinned after
            // the load.
            if (FormManualScreenshotCapture.IsSessionOpen)
                FormManualScreenshotCapture.PinCaptureLanguage();
        }

        /// <summary>
        /// A non-blank value in UserSettings wins and is returned trimmed. Otherwise the stored
        /// setting is used, with null turned into "". For example, UserSettings holding "  " and
        /// the setting " cal@x " gives "cal@x". UserSettings being null also falls through to the
        /// setting.
        /// </summary>
        public string GetFacilitiesCalendarId()
        {
            if (!string.IsNullOrWhiteSpace(UserSettings?.FacilitiesCalendarId))
                return UserSettings.FacilitiesCalendarId.Trim();
            return (Properties.Settings.Default.FacilitiesCalendarId ?? "").Trim();
        }

        /// <summary>
        /// If UserSettings is null, LoadSettings runs first so the object exists, which also
        /// refills every control from stored values. The id is trimmed once, with null becoming "",
        /// and that same value goes into both UserSettings and Properties.Settings. Save then
        /// persists every pending setting, not just this one.
        /// </summary>
        public void SaveFacilitiesCalendarId(string calendarId)
        {
            if (UserSettings == null)
                LoadSettings();
            UserSettings.FacilitiesCalendarId = (calendarId ?? "").Trim();
            Properties.Settings.Default.FacilitiesCalendarId = UserSettings.FacilitiesCalendarId;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Public Google Calendar id for this church.
        /// </summary>
        public string GetPublicCalendarId()
        {
            // Three sources are tried in order: UserSettings, then the stored setting, then the
            // tenant service. A blank id moves on to the next source.
            string id = UserSettings?.PublicCalendarId;
            if (string.IsNullOrWhiteSpace(id))
                id = Properties.Settings.Default.PublicCalendarId;
            if (string.IsNullOrWhiteSpace(id))
                return ChurchTenantService.Instance.PublicCalendarId;
            return id.Trim();
        }

        private void ButtonCreateEmptyDatabase_Click(object sender, EventArgs e)
        {
            // The tenant with Id 1 is left out; the message below calls it the built-in church
            // database. An empty list after filtering stops the handler with an explanation.
            List<ChurchTenant> churches = ChurchTenantService.Instance.ListTenants().Where(tenant => tenant.Id != 1).ToList();
            if (churches.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "Save a church with New Church first. Create Empty Database does not change the built-in church database.",
                    "Create Empty Database", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // With exactly one saved church, it becomes the target without showing the picker.
            ChurchTenant target = churches[0];
            if (churches.Count > 1)
            {
                using (FormSelectChurchProfile picker = new FormSelectChurchProfile(churches))
                {
                    // Cancelling the picker, or closing it with nothing selected, ends the handler
                    // before any confirmation is shown.
                    if (OwnedDialog.Show(this, picker) != DialogResult.OK || picker.Selected == null)
                        return;
                    target = picker.Selected;
                }
            }

            // The confirmation text is built from the chosen tenant, so the user sees which church
            // will be affected before answering.
            DialogResult confirmation = OwnedDialog.ShowMessage(this, ChurchDatabaseBootstrap.ConfirmationText(target),
                    "Create Empty Database", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            // Anything other than Yes cancels. The null check on target is a second guard after
            // the picker.
            if (confirmation != DialogResult.Yes || target == null)
                return;

            // CreateEmptyDatabase works from the tenant id only. Its Succeeded flag chooses
            // between the information and warning icons for its message.
            EmptyDatabaseResult result = ChurchDatabaseBootstrap.CreateEmptyDatabase(target.Id);
            OwnedDialog.ShowMessage(this, result.Message, "Create Empty Database",
                MessageBoxButtons.OK, result.Succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void ButtonNewChurch_Click(object sender, EventArgs e)
        {
            // Outside a screenshot session the setup language choice is made first. Inside one,
            // the live stream form is kept hidden instead and the language step is skipped.
            if (!FormManualScreenshotCapture.IsSessionOpen)
                AppLanguage.EnsureSetupChoice(this);
            else
                FormLiveStream.KeepHiddenForScreenshot();
            // The wizard is disposed when the dialog closes. Its result is not checked, and the
            // settings are not reloaded afterward.
            using (FormNewChurchWizard wizard = new FormNewChurchWizard())
                OwnedDialog.Show(this, wizard);
        }

        private void ButtonEditChurch_Click(object sender, EventArgs e)
        {
            // As with the wizard, the editor's dialog result is ignored and the form is not
            // refreshed here.
            using (FormChurchProfileEditor editor = new FormChurchProfileEditor())
                OwnedDialog.Show(this, editor);
        }

        private void ButtonUseBuiltInChurch_Click(object sender, EventArgs e)
        {
            // ActivateBuiltInChurch returns the text to show, and that text is displayed with an
            // information icon whatever it says.
            string result = ChurchTenantService.Instance.ActivateBuiltInChurch();
            OwnedDialog.ShowMessage(this, result, "Use Built-in Church", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Works like SaveFacilitiesCalendarId: it may trigger a full LoadSettings first, writes
        /// the trimmed id to both places and saves all pending settings.
        /// </summary>
        public void SavePublicCalendarId(string calendarId)
        {
            if (UserSettings == null)
                LoadSettings();
            UserSettings.PublicCalendarId = (calendarId ?? "").Trim();
            Properties.Settings.Default.PublicCalendarId = UserSettings.PublicCalendarId;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Strips the stray spaces and line breaks that ride along when a secret is copied.
        /// </summary>
        public static string TrimSecret(string value)
        {
            // A null value gives "". Trim removes leading and trailing whitespace, which includes
            // line breaks, so "  key\r\n" becomes "key", while inner spaces stay.
            return (value ?? string.Empty).Trim();
        }

        /// <summary>
        /// Trims every secret box listed here plus the optional second-step box. A box that also
        /// needs trimming has to be added to the array, or its pasted whitespace stays.
        /// </summary>
        private void TrimSecretFields()
        {
            TextBox[] secrets = {TextBoxDatabasePassword, TextBoxWordPressAppPassword,
                TextBoxFormsMailboxPassword, TextBoxChurchMailboxPassword, TextBoxNotificationPin,
                TextBoxMuxTokenID, TextBoxMuxSecretKey, TextBoxMuxStreamKey, TextBoxYouTubeStreamKey,
                TextBoxFacebookStreamKey, TextBoxVimeoStreamKey, TextBoxBrevoApiKey,
                TextBoxTwilioAccountSid, TextBoxTwilioAuthToken, TextBoxTwilioFromPhoneNumber,
                TextBoxTwilioStudioFlowSid, TextBoxGoogleCalendarApiKey, TextBoxXaiApiKey,
                TextBoxObsWebSocketPassword};
            // Text is assigned only when trimming changed it, so a box that is already clean is
            // not rewritten and raises no extra text change.
            foreach (TextBox secret in secrets)
            {
                string trimmed = TrimSecret(secret.Text);
                // Ordinal comparison checks the exact characters, so any removed whitespace counts
                // as a change.
                if (!string.Equals(secret.Text, trimmed, StringComparison.Ordinal))
                    secret.Text = trimmed;
            }
            // _secondStepSecret can be null and is therefore kept out of the array and handled on
            // its own, with the same compare-then-assign rule.
            if (_secondStepSecret != null)
            {
                string trimmed = TrimSecret(_secondStepSecret.Text);
                if (!string.Equals(_secondStepSecret.Text, trimmed, StringComparison.Ordinal))
                    _secondStepSecret.Text = trimmed;
            }
        }

    }
}
