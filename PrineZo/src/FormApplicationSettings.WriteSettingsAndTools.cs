/*
 * Copies the settings window's in-memory SettingsData into the application's saved settings, and
 * handles the tool buttons of that window. WriteUserSettingsToProperties is the full write path.
 * It puts each field through PutSetting and sends some secrets to separate protected stores. It
 * then saves, refreshes the at-load snapshot, reconnects the live stream, and queues a registry
 * note when phone sharing changed. SaveWallCalendarSettings updates only the wall-calendar fields
 * and then runs that full path, while RememberOpenLpPath and SaveLiveProgramFields write just a
 * few settings directly. The other handlers open owned dialogs, test an AI key from the screen
 * without saving it, focus a named field through nested tabs, and export settings to a
 * password-protected JSON file.
 */
using PrineZo.UI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        /// <summary>
        /// Returns without writing anything when UserSettings is null, so nothing is stored before
        /// settings have been loaded or created. The earlier phone values are read before the
        /// MinistryPhone and ShareChurchPhoneWithSupport puts below, and are compared with the new
        /// values only after Properties.Settings.Default.Save has run.
        /// </summary>
        void WriteUserSettingsToProperties()
        {
            if (UserSettings == null)
                return;

            // Church listing status before this save, so we can tell whether opting
            // in or changing the published phone number needs to go to LorleVel.
            bool priorShareChurchPhone = Properties.Settings.Default.ShareChurchPhoneWithSupport;
            // A null phone becomes empty so the Trim comparison near the end cannot throw; a phone
            // that was never set compares as an empty string against the new one.
            string priorMinistryPhone  = Properties.Settings.Default.MinistryPhone ?? string.Empty;

            PutSetting("MinistryName", UserSettings.MinistryName);
            PutSetting("MinistryAddress", UserSettings.MinistryAddress);
            PutSetting("MinistryCity", UserSettings.MinistryCity);
            PutSetting("MinistryStateProvince", UserSettings.MinistryStateProvince);
            PutSetting("MinistryCountry", UserSettings.MinistryCountry);
            PutSetting("MinistryZipCode", UserSettings.MinistryZipCode);
            PutSetting("MinistryPhone", UserSettings.MinistryPhone);
            PutSetting("ShareChurchPhoneWithSupport", UserSettings.ShareChurchPhoneWithSupport);
            PutSetting("CheckForUpdatesAtStartup", UserSettings.CheckForUpdatesAtStartup);
            PutSetting("UseHardwareVideoAcceleration", UserSettings.UseHardwareVideoAcceleration);
            PutAutoUpdateSettings();
            PutSetting("MinistryEmail", UserSettings.MinistryEmail);
            // Fields written with ?? string.Empty or ?? "" store a null property as an empty
            // string; fields without that fallback, such as MinistryEmail, are passed through as
            // they are.
            PutSetting("FormNoticeEmail", UserSettings.FormNoticeEmail ?? string.Empty);
            PutSetting("MinistryWebsite", UserSettings.MinistryWebsite);
            PutSetting("MinistryServiceTimes", UserSettings.MinistryServiceTimes ?? string.Empty);
            PutSetting("MinistryStatementOfFaith", UserSettings.MinistryStatementOfFaith ?? string.Empty);
            PutSetting("MinistryWhatWeBelieveUrl", UserSettings.MinistryWhatWeBelieveUrl ?? string.Empty);
            PutSetting("DatabaseURL", UserSettings.DatabaseURL);
            PutSetting("DatabaseName", UserSettings.DatabaseName);
            PutSetting("DatabaseUser", UserSettings.DatabaseUser);
            PutSetting("DatabasePassword", UserSettings.DatabasePassword);

            // When the credential store accepts the WordPress pair, both plain settings are
            // blanked so they no longer carry the credentials; when it refuses, the plain settings
            // keep the pair as the fallback, with null stored as empty.
            if (ChurchWordPressCredentialStore.TrySaveActive(UserSettings.WordPressUsername, UserSettings.WordPressAppPassword))
            {
                PutSetting("WordPressUsername", string.Empty);
                PutSetting("WordPressAppPassword", string.Empty);
            }
            else
            {
                PutSetting("WordPressUsername", UserSettings.WordPressUsername ?? string.Empty);
                PutSetting("WordPressAppPassword", UserSettings.WordPressAppPassword ?? string.Empty);
            }
            PutSetting("WebsiteDatabaseUser", UserSettings.WebsiteDatabaseUser ?? string.Empty);
            PutSetting("WebsiteDatabaseHost", UserSettings.WebsiteDatabaseHost ?? string.Empty);
            // The path settings are passed as they stand, with no empty-string fallback.
            PutSetting("PathToPrayerRequestsPowerPoints", UserSettings.PathToPrayerRequestsPowerPoints);
            PutSetting("PathToAnnouncementsPowerPoints", UserSettings.PathToAnnouncementsPowerPoints);
            PutSetting("PathToSermonPowerPoints", UserSettings.PathToSermonPowerPoints);
            PutSetting("PathToSermonNotes", UserSettings.PathToSermonNotes);
            PutSetting("PathToCalendarWordDocuments", UserSettings.PathToCalendarWordDocuments);
            PutSetting("PathToMonthlyCalendarBackgrounds", UserSettings.PathToMonthlyCalendarBackgrounds);
            PutSetting("PathToSermonPowerPointSlideBackground", UserSettings.PathToSermonPowerPointSlideBackground);
            PutSetting("PathToPrayerRequestPowerPointSlideBackground", UserSettings.PathToPrayerRequestPowerPointSlideBackground);
            PutSetting("ObsStudioPath", UserSettings.ObsStudioPath ?? "");
            PutSetting("OpenLpPath", UserSettings.OpenLpPath ?? "");
            PutSetting("ObsWebSocketPassword", UserSettings.ObsWebSocketPassword ?? "");
            PutSetting("LiveStreamPptMailbox", UserSettings.LiveStreamPptMailbox ?? "");
            PutSetting("LiveStreamPptMailboxPassword", UserSettings.LiveStreamPptMailboxPassword ?? "");
            PutSetting("CameraKind", UserSettings.CameraKind ?? "");
            PutSetting("CameraAddress", UserSettings.CameraAddress ?? "");
            PutSetting("CameraUserName", UserSettings.CameraUserName ?? "");
            PutSetting("CameraPassword", UserSettings.CameraPassword ?? "");
            PutSetting("CameraCertificatePin", UserSettings.CameraCertificatePin ?? "");
            PutSetting("SoundDeviceStaff", UserSettings.SoundDeviceStaff ?? "");
            PutSetting("SoundDeviceKiosk", UserSettings.SoundDeviceKiosk ?? "");
            PutSetting("SoundDeviceCalendar", UserSettings.SoundDeviceCalendar ?? "");
            // The stored port is whatever MediaPhoneRules.FirstPort returns for the entered value,
            // not the raw text.
            PutSetting("PhonePagePort", MediaPhoneRules.FirstPort(UserSettings.PhonePagePort));
            PutSetting("ExternalProgramsOfferDone", UserSettings.ExternalProgramsOfferDone);
            PutSetting("OfficeComponentsWarningDone", UserSettings.OfficeComponentsWarningDone);
            PutSetting("SermonNotesEmailUrl", UserSettings.SermonNotesEmailUrl);
            // Both email user-name settings are written empty on every save, whatever UserSettings
            // holds; only the URL and the password come from the form.
            PutSetting("SermonNotesEmailUserName", string.Empty);
            PutSetting("SermonNotesPassword", UserSettings.SermonNotesPassword ?? string.Empty);
            PutSetting("PrayerRequestsEmailUrl", UserSettings.PrayerRequestsEmailUrl);
            PutSetting("PrayerRequestsEmailUserName", string.Empty);
            PutSetting("PrayerRequestsPassword", UserSettings.PrayerRequestsPassword ?? string.Empty);
            PutSetting("MuxTokenID", UserSettings.MuxTokenID ?? "");
            PutSetting("MuxSecretKey", UserSettings.MuxSecretKey ?? "");
            PutSetting("MuxPlaybackId", UserSettings.MuxPlaybackId ?? "");
            PutSetting("MuxIngestUrl", UserSettings.MuxIngestUrl ?? "");
            PutSetting("MuxStreamKey", UserSettings.MuxStreamKey ?? "");
            PutSetting("YouTubeIngestUrl", UserSettings.YouTubeIngestUrl ?? "");
            PutSetting("YouTubeStreamKey", UserSettings.YouTubeStreamKey ?? "");
            PutSetting("YouTubeWatchUrl", UserSettings.YouTubeWatchUrl ?? "");
            PutSetting("FacebookIngestUrl", UserSettings.FacebookIngestUrl ?? "");
            PutSetting("FacebookStreamKey", UserSettings.FacebookStreamKey ?? "");
            PutSetting("FacebookWatchUrl", UserSettings.FacebookWatchUrl ?? "");
            PutSetting("VimeoIngestUrl", UserSettings.VimeoIngestUrl ?? "");
            PutSetting("VimeoStreamKey", UserSettings.VimeoStreamKey ?? "");
            PutSetting("VimeoWatchUrl", UserSettings.VimeoWatchUrl ?? "");
            // A null enabled list or active provider falls back to "Mux", so both settings still
            // name a provider after a save.
            PutSetting("EnabledStreamProviders", UserSettings.EnabledStreamProviders ?? "Mux");
            PutSetting("ActiveStreamProvider", UserSettings.ActiveStreamProvider ?? "Mux");
            PutSetting("BrevoApiKey", UserSettings.BrevoApiKey ?? "");
            PutSetting("TwilioAccountSid", UserSettings.TwilioAccountSid ?? "");
            PutSetting("TwilioAuthToken", UserSettings.TwilioAuthToken ?? "");
            PutSetting("TwilioFromPhoneNumber", UserSettings.TwilioFromPhoneNumber ?? "");
            PutSetting("TwilioStudioFlowSid", UserSettings.TwilioStudioFlowSid ?? "");
            PutSetting("GoogleCalendarApiKey", UserSettings.GoogleCalendarApiKey ?? "");
            PutSetting("VirtualKeyboardSize", UserSettings.VirtualKeyboardSize);
            // The language is read from the selector on screen rather than from UserSettings, and
            // is written back into UserSettings first so the in-memory copy matches what is
            // stored.
            UserSettings.UiLanguage = SelectedLanguageCode();
            PutSetting("UiLanguage", UserSettings.UiLanguage);
            PutSetting("KioskMode", UserSettings.KioskMode);
            PutSetting("AutoOnScreenKeyboard", UserSettings.AutoOnScreenKeyboard ?? string.Empty);
            // A null timeout list is stored as this default string, which pairs each role with a
            // number, e.g. Staff=180.
            PutSetting("KioskRoleTimeouts", UserSettings.KioskRoleTimeouts
                ?? "Member=60;Visitor=60;Staff=180;Pastor=180;Admin=300");
            PutSetting("KioskIdleWarningSeconds", UserSettings.KioskIdleWarningSeconds);
            PutSetting("StaffOfficePc", UserSettings.StaffOfficePc);
            PutSetting("OfficeIdleMinutes", UserSettings.OfficeIdleMinutes);
            PutSetting("OfficeIdleWarningSeconds", UserSettings.OfficeIdleWarningSeconds);
            PutSetting("KioskEditsNeedApproval", UserSettings.KioskEditsNeedApproval);
            PutSetting("NewsletterMailFormat", UserSettings.NewsletterMailFormat ?? "Both");
            PutSetting("NewsletterPostAuthor", UserSettings.NewsletterPostAuthor ?? "");
            PutSetting("NewsletterPostCategory", UserSettings.NewsletterPostCategory ?? "");
            PutSetting("NewsletterDefaultPageUrl", UserSettings.NewsletterDefaultPageUrl ?? "");
            // The key goes to the encrypted store; the legacy plain field is cleared.
            if (!string.IsNullOrWhiteSpace(UserSettings.XaiApiKey))
            {
                _aiDraft.SetKey("xai", UserSettings.XaiApiKey);
            }
            // Save runs even when the box is blank; in that case SetKey is skipped, so the draft
            // keeps whatever key it already held. The plain XaiApiKey setting is emptied either
            // way.
            _aiDraft.Save();
            PutSetting("XaiApiKey", "");
            PutSetting("MinistryLogoFilePath", UserSettings.MinistryLogoFilePath);
            PutSetting("MinistryMissionStatement", UserSettings.MinistryMissionStatement);
            PutSetting("LabelPrinterLabelSize", UserSettings.LabelPrinterLabelSize);
            PutSetting("LabelPrinterName", UserSettings.LabelPrinterName);
            PutSetting("VoiceEnabled", UserSettings.VoiceEnabled);
            PutSetting("SelectedVoice", UserSettings.SelectedVoice);
            PutSetting("WindowsVoice", UserSettings.WindowsVoice ?? "");
            PutSetting("FacilitiesCalendarId", UserSettings.FacilitiesCalendarId ?? "");
            PutSetting("PublicCalendarId", UserSettings.PublicCalendarId ?? "");
            PutSetting("UseGrokVisionForCheckAmounts", UserSettings.UseGrokVisionForCheckAmounts);
            PutSetting("WallCalendarDisplayId", UserSettings.WallCalendarDisplayId ?? "");
            PutSetting("WallCalendarIdleMinutes", UserSettings.WallCalendarIdleMinutes);
            PutSetting("WallCalendarRefreshMinutes", UserSettings.WallCalendarRefreshMinutes);
            PutSetting("WallCalendarWeekView", UserSettings.WallCalendarWeekView);
            PutSetting("WallCalendarStartWithPrineZo", UserSettings.WallCalendarStartWithPrineZo);
            PutSetting("WallCalendarWallpaperPath", UserSettings.WallCalendarWallpaperPath ?? "");
            PutSetting("WallCalendarWallpaperFit", UserSettings.WallCalendarWallpaperFit ?? "");
            PutSetting("WallCalendarFontName", UserSettings.WallCalendarFontName ?? "");
            PutSetting("WallCalendarFontSize", UserSettings.WallCalendarFontSize);
            PutSetting("WallCalendarFontBold", UserSettings.WallCalendarFontBold);
            PutSetting("WallCalendarFontItalic", UserSettings.WallCalendarFontItalic);
            PutSetting("WallCalendarTheme", UserSettings.WallCalendarTheme ?? "");
            PutSetting("WallCalendarOverlayOpacity", UserSettings.WallCalendarOverlayOpacity);
            PutSetting("NotificationPrimary", UserSettings.NotificationPrimary);
            PutSetting("EmailErrorReports", UserSettings.EmailErrorReports ?? "");
            PutSetting("SendErrorReportsToSupport", UserSettings.SendErrorReportsToSupport ?? "");
            PutSetting("SendErrorReportsTo", UserSettings.SendErrorReportsTo ?? "");
            // Store-only secrets must reach the protected store itself, not just this
            // holder object — otherwise they are held in memory and never written out.
            AppSettingsSecretStore.TryStore(UserSettings);

            // Settings are saved before RememberSettingsAtLoad and the live-stream reconnect run,
            // so both work from the stored values.
            Properties.Settings.Default.Save();
            RememberSettingsAtLoad();
            FormLiveStream.ReconnectAfterPasswordSave();

            // Opting the church in, opting it out, or a changed published phone number
            // all need a fresh license note queued so LorleVel™ records the right state
            // for this church.
            bool newShareChurchPhone = UserSettings.ShareChurchPhoneWithSupport;
            string newMinistryPhone  = UserSettings.MinistryPhone ?? string.Empty;
            bool phonePrivacyChanged = priorShareChurchPhone != newShareChurchPhone;
            // Example: sharing stays on and the phone goes from " 555-0100" to "555-0100". After
            // Trim they match, so nothing is queued. Turning sharing off queues a note even if the
            // number is unchanged, and a number change while sharing is off never queues one.
            bool phoneNumberChanged  = newShareChurchPhone
                && !string.Equals(priorMinistryPhone.Trim(), newMinistryPhone.Trim(), StringComparison.Ordinal);
            if (phonePrivacyChanged || phoneNumberChanged)
            {
                ChurchRegistryReport.QueueInstalledLicense(newShareChurchPhone, newMinistryPhone);
            }
        }

        // Called after the OpenLP program is located automatically, so the
        // field shows where the program is and the choice is remembered for
        // the next start. Runs on the window's thread when it is showing.
        public void RememberOpenLpPath(string path)
        {
            // Null is stored as empty. The setting is saved first and UserSettings is updated only
            // if one exists, so the path is kept even when the form holds no settings or is
            // already disposed.
            string found = path ?? string.Empty;
            Properties.Settings.Default.OpenLpPath = found;
            Properties.Settings.Default.Save();
            if (UserSettings != null) UserSettings.OpenLpPath = found;
            if (IsDisposed) return;
            // When called from another thread, the text box update is posted with BeginInvoke and
            // checks IsDisposed again inside, because the window may close before the posted call
            // runs.
            if (InvokeRequired) BeginInvoke(new Action(() =>
            {
                if (!IsDisposed) TextBoxOpenLpPath.Text = found;
            }));
            else TextBoxOpenLpPath.Text = found;
        }

        // The live program fields can also be changed from the save window, which
        // does not reload this form. Writing them through the shared settings
        // store leaves every other field untouched (the form may hold unsaved
        // edits elsewhere) and still keeps the encrypted-store fallback rule.
        public void SaveLiveProgramFields()
        {
            // Returns with nothing saved when UserSettings is null. Only the two paths, the OBS
            // password and the two one-time flags are set before the single Save.
            if (UserSettings == null) return;
            Properties.Settings.Default.ObsStudioPath = UserSettings.ObsStudioPath ?? "";
            Properties.Settings.Default.OpenLpPath = UserSettings.OpenLpPath ?? "";
            // The OBS password goes to the protected store when it accepts it; the plain setting
            // is written only when the store refuses, and is cleared otherwise.
            ObsWebSocketSettings.PutPassword(UserSettings.ObsWebSocketPassword);
            Properties.Settings.Default.ExternalProgramsOfferDone = UserSettings.ExternalProgramsOfferDone;
            Properties.Settings.Default.OfficeComponentsWarningDone = UserSettings.OfficeComponentsWarningDone;
            // Save comes after PutPassword, so the plain password setting it wrote or cleared is
            // stored in the same save.
            Properties.Settings.Default.Save();
            FormLiveStream.ReconnectAfterPasswordSave();
            // Show the values just saved.
            TextBoxObsStudioPath.Text = UserSettings.ObsStudioPath ?? "";
            TextBoxOpenLpPath.Text = UserSettings.OpenLpPath ?? "";
            TextBoxObsWebSocketPassword.Text = UserSettings.ObsWebSocketPassword ?? "";
        }

        /// <summary>
        /// Copies only the wall-calendar fields from incoming into UserSettings and then runs the
        /// full WriteUserSettingsToProperties, so every other field is saved with whatever
        /// UserSettings holds at that moment. If no settings are held it first tries LoadSettings,
        /// and if that still leaves none it starts from a new SettingsData, so the write cannot
        /// return early on null. incoming itself is read without a null check.
        /// </summary>
        public void SaveWallCalendarSettings(SettingsData incoming)
        {
            if (UserSettings == null) LoadSettings();
            if (UserSettings == null) UserSettings = new SettingsData();
            UserSettings.WallCalendarDisplayId = incoming.WallCalendarDisplayId ?? "";
            UserSettings.WallCalendarIdleMinutes = incoming.WallCalendarIdleMinutes;
            UserSettings.WallCalendarRefreshMinutes = incoming.WallCalendarRefreshMinutes;
            UserSettings.WallCalendarWeekView = incoming.WallCalendarWeekView;
            UserSettings.WallCalendarStartWithPrineZo = incoming.WallCalendarStartWithPrineZo;
            UserSettings.WallCalendarWallpaperPath = incoming.WallCalendarWallpaperPath ?? "";
            UserSettings.WallCalendarWallpaperFit = incoming.WallCalendarWallpaperFit ?? "";
            UserSettings.WallCalendarFontName = incoming.WallCalendarFontName ?? "";
            UserSettings.WallCalendarFontSize = incoming.WallCalendarFontSize;
            UserSettings.WallCalendarFontBold = incoming.WallCalendarFontBold;
            UserSettings.WallCalendarFontItalic = incoming.WallCalendarFontItalic;
            UserSettings.WallCalendarTheme = incoming.WallCalendarTheme ?? "";
            // Overlay opacity is the only value passed through a normalizer; the other numbers and
            // flags are copied as given, and strings have null turned into empty.
            UserSettings.WallCalendarOverlayOpacity = WallCalendarTheme.NormalizeOverlay(incoming.WallCalendarOverlayOpacity);
            WriteUserSettingsToProperties();
        }

        /// <summary>Shows the overdue alert list on top of this window.</summary>
        void ButtonOpenOverdueAlerts_Click(object sender, EventArgs e)
        {
            // A fresh dialog is built for each click and disposed when the using block ends after
            // OwnedDialog.Show returns.
            using (var form = new FormOverdueAlerts())
            {
                OwnedDialog.Show(this, form);
            }
        }

        /// <summary>Opens the wall-display settings dialog, then brings the wall calendar back above this window.</summary>
        void ButtonWallCalendar_Click(object sender, EventArgs e)
        {
            using (var form = new FormWallCalendarSettings())
            {
                OwnedDialog.Show(this, form);
                // Runs after the settings dialog returns and before it is disposed.
                WallCalendarHost.BringAboveUserSettings();
            }
        }

        /// <summary>
        /// Shows voice support in front of this window. It is the one voice window the program
        /// keeps, whose Close only hides it, so it is shown modeless and not disposed here.
        /// </summary>
        void ButtonVoice_Click(object sender, EventArgs e)
        {
            OwnedDialog.ShowOwnedInFront(this, FormVoiceSupport.Instance);
        }

        /// <summary>
        /// Shows the label printer window, where the printer and label size of visitor and
        /// child check-in labels are chosen. Its Close only hides it, as voice support's does.
        /// </summary>
        void ButtonPrinter_Click(object sender, EventArgs e)
        {
            OwnedDialog.ShowOwnedInFront(this, FormLabelPrinter.Instance);
        }

        /// <summary>
        /// Lets the user enter the LorleVel™ license key; the license form handles its own checks.
        /// </summary>
        void ButtonEnterLicense_Click(object sender, EventArgs e)
        {
            using (var form = new FormEnterLicense())
            {
                OwnedDialog.Show(this, form);

                // The key changes what the title bar should say (licensed / trial / expired),
                // so put a fresh title on the main window for the user straight away.
                if (PrineZoMain.IsInstanceCreated)
                {
                    // The title is rebuilt from the current version info only when the main window
                    // already exists, so entering a key earlier does not reach for an instance
                    // that has not been created.
                    PrineZoMain.Instance.Text = PrineZoLicense.WindowTitle(PrineZoMain.Instance.GetSoftwareVersionInfo());
                }
            }
        }

        /// <summary>
        /// Opens the membership import for administrators.
        /// </summary>
        void ButtonImportCsv_Click(object sender, EventArgs e)
        {
            FormMembershipImport.ShowForAdmin(this);
        }

        /// <summary>
        /// Adds the birthday report import button to the tools panel.
        /// </summary>
        void AddBirthdayImportButton()
        {
            // Built here with a fixed location and size inside PanelTools; its Name and
            // AccessibleName come from the same localized string as its text.
            var buttonBirthdayImport = new RockPillButton
            {
                Name = "ButtonBirthdayImport",
                Text = Strings.Get("ApplicationSettings_ButtonBirthdayImport_Text"),
                AccessibleName = Strings.Get("ApplicationSettings_ButtonBirthdayImport_Text"),
                Font = new System.Drawing.Font("Segoe UI Semibold", 12F),
                Location = new System.Drawing.Point(448, 328),
                Size = new System.Drawing.Size(300, 36),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                UseVisualStyleBackColor = false
            };
            LorleVelToolTips.Set(buttonBirthdayImport, "ApplicationSettings_ButtonBirthdayImport_ToolTip", false);
            // The click handler is attached before the button joins the panel, so the button is
            // wired as soon as it appears.
            buttonBirthdayImport.Click += ButtonBirthdayImport_Click;
            PanelTools.Controls.Add(buttonBirthdayImport);
        }

        void ButtonBirthdayImport_Click(object sender, EventArgs e)
        {
            // A non-administrator gets a logged warning and an information message, and the import
            // dialog is never created.
            if (!DatabaseAdmin())
            {
                SimpleFileLogger.LogWarning("Birthday import was refused because the signed-in person is not an administrator.");
                OwnedDialog.ShowMessage(this,
                    Strings.Get("BirthdayImport_AdminOnly"),
                    Strings.Get("BirthdayImport_Title"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            using (var form = new FormBirthdayImport())
            {
                // This tool uses ShowDialogInFront, unlike the OwnedDialog.Show calls of the other
                // tool buttons.
                OwnedDialog.ShowDialogInFront(this, form);
            }
        }

        /// <summary>
        /// Opens the Media Library: the shared place for stills, videos, and sounds.
        /// </summary>
        async void ButtonMediaLibrary_Click(object sender, EventArgs e)
        {
            // The click handler is async void so it can await the library's opening; the button is
            // handed to ShowAsync together with the owner window.
            await MediaLibraryOpen.ShowAsync(this, ButtonMediaLibrary);
        }

        /// <summary>Shows the Stripe giving setup window.</summary>
        void ButtonStripeGivingSetup_Click(object sender, EventArgs e)
        {
            FormStripeGiving.ShowFor(this);
        }

        /// <summary>Opens the giving export for the accountant.</summary>
        void ButtonStripeGivingExport_Click(object sender, EventArgs e)
        {
            // During a screenshot session the export window goes to ScreenshotSampleWindow instead
            // of a using block, so it is not disposed here, and a failure to open it is logged and
            // not rethrown.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                // Shown as a sample for the screenshot session.
                try
                {
                    ScreenshotSampleWindow.Show(new FormGivingAccountantExport(), this);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The giving summary did not open for the picture.", ex);
                }
                return;
            }
            using (var form = new FormGivingAccountantExport())
            {
                OwnedDialog.Show(this, form);
            }
        }

        void ShowStripeGivingQuestion_Click(object sender, EventArgs e)
        {
            // Same split as the export button: a sample window during a screenshot session, and
            // otherwise an owned dialog that is disposed after Show returns.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                // Shown as a sample for the screenshot session.
                try
                {
                    ScreenshotSampleWindow.Show(new FormStripeGivingAsk(), this);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The Stripe giving question did not open for the picture.", ex);
                }
                return;
            }
            using (var form = new FormStripeGivingAsk())
            {
                OwnedDialog.Show(this, form);
            }
        }

        void ButtonAiFeatures_Click(object sender, EventArgs e)
        {
            // StashVisibleAiFields runs first, so whatever it stores is in place before
            // FormAiFeatures opens.
            StashVisibleAiFields();
            FormAiFeatures.Show(this);
        }

        /// <summary>
        /// When the AI services tab is picked, puts the keyboard focus in the API key box.
        /// </summary>
        void AiServicesTab_Selected(object sender, EventArgs e)
        {
            // Acts only when the selected tab is TabPageOffering; any other tab change does
            // nothing. CanFocus is false for a box that is hidden or disabled, so such a box is
            // not focused.
            if (!ReferenceEquals(TabsAccounts.SelectedTab, TabPageOffering)) return;
            if (TextBoxXaiApiKey.CanFocus) TextBoxXaiApiKey.Focus();
        }

        // Staged here so Test checks exactly what would be saved, without first
        // writing real settings behind the user's back.
        async void ButtonTestXaiApiKey_Click(object sender, EventArgs e)
        {
            // The button stays disabled during the await and is re-enabled in finally, so a second
            // click cannot start a parallel test, and the early return or a failed test still
            // re-enables it.
            ButtonTestXaiApiKey.Enabled = false;
            try
            {
                if (string.IsNullOrWhiteSpace(TextBoxXaiApiKey.Text))
                {
                    TextBoxXaiApiKey.Focus();
                    OwnedDialog.ShowMessage(this,
                        "Paste an API key first. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.",
                        "AI Services",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.None);
                    return;
                }

                // The provider comes from the draft's ProviderId, while the key and model are read
                // straight from the text boxes, so the test uses the unsaved values on screen.
                IAiProvider provider = AiProviderCatalog.Get(_aiDraft.ProviderId);
                AskLorleVelResult result = await provider.TestKeyAsync(TextBoxXaiApiKey.Text, TextBoxXaiModel.Text);
                // A success with no text shows the stock message, and a failure shows
                // result.Error.
                string message = result.Ok
                    ? (string.IsNullOrWhiteSpace(result.Text) ? "The API key works." : result.Text)
                    : result.Error;
                OwnedDialog.ShowMessage(this, message, "Ask LorleVel™", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            finally
            {
                ButtonTestXaiApiKey.Enabled = true;
            }
        }

        void ButtonSaveSettings_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Opens the church-setup wizard, then refreshes the active stream service choice.
        /// </summary>
        void ButtonGuidedSetup_Click(object sender, EventArgs e)
        {
            Forms.ChurchGuidedSetup.Run(this);
            // Runs after the wizard returns, so the active stream service list reflects whatever
            // the wizard changed.
            FillActiveStreamService();
        }

        /// <summary>
        /// The window is shown even when no control has the given name; it then returns before any
        /// tab, scroll or focus change. For a match, every enclosing TabPage is selected in its
        /// TabControl while walking up the parents, so a field nested two tabs deep becomes visible
        /// before it is scrolled to and focused. Text boxes also get their whole text selected.
        /// </summary>
        public void FocusSettingField(string controlName)
        {
            ParentStreamTabForControl(controlName);
            Control target = FindNamedControl(this, controlName);
            Show();
            if (target == null) return;
            for (Control parent = target.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage page && page.Parent is TabControl tabs)
                {
                    tabs.SelectedTab = page;
                }
            }
            ScrollControlIntoView(target);
            Activate();
            target.Focus();
            if (target is TextBoxBase box)
            {
                box.SelectAll();
            }
        }

        public void RestoreTopMost()
        {
            // Only sets TopMost back to true; nothing else about the window changes.
            TopMost = true;
        }

        /// <summary>
        /// Depth-first search that checks the control itself before its children, in Controls
        /// order, and returns the first match. With duplicate names the earliest one in that order
        /// wins, and null means no control in the tree has the name.
        /// </summary>
        static Control FindNamedControl(Control parent, string controlName)
        {
            if (parent.Name == controlName) return parent;
            foreach (Control child in parent.Controls)
            {
                Control found = FindNamedControl(child, controlName);
                if (found != null) return found;
            }
            return null;
        }

        void ButtonLoadSettings_Click(object sender, EventArgs e)
        {
            LoadSettings();
        }

        void ButtonSaveToFile_Click(object sender, EventArgs e)
        {
            SaveSettingsToFile();
        }

        void ButtonLoadFromFile_Click(object sender, EventArgs e)
        {
            LoadSettingsFromFile();
        }

        /// <summary>
        /// The password is asked for before the file dialog, and cancelling either one ends with
        /// nothing saved. Secret fields are trimmed and the sealed integration values collected
        /// before SaveSettings runs. The extra secrets are gathered only after it, so values
        /// SaveSettings just wrote into the settings are included in the file.
        /// </summary>
        void SaveSettingsToFile()
        {
            if (!SettingsFilePasswordPrompt.TryAsk(this, true, out string password))
            {
                return;
            }
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*";
                dialog.Title = Strings.SettingsFile_SaveTitle;
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                {
                    string path = dialog.FileName;
                    TrimSecretFields();
                    Dictionary<string, string> sealedValues = IntegrationValuesForFile();
                    SaveSettings();
                    try
                    {
                        // Pick up any PC-carry secrets just written into Settings.
                        Dictionary<string, string> extraSecrets = ExtraSecretsForFile();
                        SettingsPortableSecrets.CollectInto(extraSecrets);
                        SettingsPcCarry.CollectInto(extraSecrets);
                        string json = SettingsFile.SerializeProtected(UserSettings, password, sealedValues, extraSecrets, 600000);
                        // WriteAllText replaces any existing file at the path. Any exception from
                        // gathering, serializing or writing is logged with the path and shown as a
                        // warning, but SaveSettings has already stored the settings by then.
                        File.WriteAllText(path, json);
                        OwnedDialog.ShowMessage(this, Strings.SettingsFile_Saved, Strings.SettingsFile_SaveTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception exception)
                    {
                        SimpleFileLogger.LogWarning("Could not write the settings file " + path + ".", exception);
                        OwnedDialog.ShowMessage(this,
                            Strings.SettingsFile_CouldNotSave,
                            Strings.SettingsFile_SaveTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
            }
        }
    }
}
