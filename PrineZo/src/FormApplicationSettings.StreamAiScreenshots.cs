/*
 * Handles part of the settings window: the error-report switch and log buttons, the ministry logo
 * and mission statement, which streaming providers are on and which is active, the OBS sync status
 * label, the AI key box and check-reading switch, and staging the window for screenshots. Provider
 * changes go through StreamProviders, and the form is then refilled from what it returns. The
 * _fillingStreamChoices flag makes the provider handlers ignore changes the code makes itself.
 * While _screenshotChoicesHeld is set, refills and handlers do nothing, so the forced screenshot
 * state stays until RestoreStreamChoicesAfterScreenshot puts the saved checks back.
 */
using PrineZo.UI;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        void CheckBoxSendErrorReportsToSupport_CheckedChanged(
            object sender,
            EventArgs e)
        {
            // The setting is stored as the text "true" or "false" in both UserSettings and the
            // application settings, and saved at once.
            bool sendToSupport = CheckBoxSendErrorReportsToSupport.Checked;
            string value = sendToSupport ? "true" : "false";

            if (UserSettings != null)
                UserSettings.SendErrorReportsToSupport = value;

            PrineZo.Properties.Settings.Default
                .SendErrorReportsToSupport = value;
            PrineZo.Properties.Settings.Default.Save();
        }

        public void ShowSendErrorReportsToSupport(bool sendToSupport)
        {
            // Setting Checked to the value it already has raises no CheckedChanged, so in that
            // case UserSettings is updated here. Otherwise the assignment below raises the
            // handler, which updates and saves both stores.
            if (CheckBoxSendErrorReportsToSupport.Checked == sendToSupport)
            {
                if (UserSettings != null)
                    UserSettings.SendErrorReportsToSupport =
                        sendToSupport ? "true" : "false";

                return;
            }

            CheckBoxSendErrorReportsToSupport.Checked = sendToSupport;
        }

        void ButtonCheckForUpdates_Click(object sender, EventArgs e)
        {
            LorleVelUpdates.BeginManualCheck(this);
        }

        void ButtonViewLog_Click(object sender, EventArgs e)
        {
            string today = SimpleFileLogger.TodayLogPath;

            // Only today's log is offered; when it doesn't exist yet the person is told so and no
            // program is started.
            if (!System.IO.File.Exists(today))
            {
                OwnedDialog.ShowMessage(this,
                    "There is no log for today yet.",
                    "View Log",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                return;
            }

            // The path is wrapped in quotes so a folder name with spaces reaches the program as
            // one argument.
            Process.Start(new ProcessStartInfo
            {
                FileName = "notepad.exe",
                Arguments = "\"" + today + "\"",
                UseShellExecute = true
            });
        }

        void ButtonOpenLogFolder_Click(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = "\"" + SimpleFileLogger.LogFolder + "\"",
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Walks up from the control's parent and selects every TabPage on the way in its own
        /// TabControl, so nested tabs all show the control. The walk starts at the parent, so a
        /// TabPage passed in is not itself selected.
        /// </summary>
        static void SelectAncestorTabs(Control control)
        {
            for (Control cursor = control.Parent; cursor != null;
                cursor = cursor.Parent)
            {
                TabPage page = cursor as TabPage;

                if (page == null)
                    continue;

                TabControl tabs = page.Parent as TabControl;

                if (tabs != null)
                    tabs.SelectedTab = page;
            }
        }

        async void PictureBoxMinistryLogo_Click(object sender, EventArgs e)
        {
            // A null choice means the picker was closed without a pick, and nothing changes.
            MediaLibraryPictureChoice choice =
                await MediaLibraryPicture.ChooseAsync(this, null, false, true);

            if (choice == null)
                return;

            string path = choice.Path;

            try
            {
                // The kept copy's path, not the picked one, is what gets shown and saved. A
                // failure at any step shows the error prompt, and the steps before it stay done.
                path = MinistryLogoStore.KeepCopy(path);
                Image image = System.Drawing.Image.FromFile(path);
                PictureBoxMinistryLogo.Image = image;
                PictureBoxMinistryLogo.Tag = path;
                UserSettings.MinistryLogoFilePath = path;
                Properties.Settings.Default.MinistryLogoFilePath = path;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Error",
                    "Failed to load logo: " + ex.Message,
                    "OK",
                    false,
                    "",
                    "",
                    false,
                    "",
                    false);
            }
        }

        private void TextBoxMissionStatement_LostFocus(object sender, EventArgs e)
        {
            // Settings are written only when the text really changed, so moving focus away without
            // editing saves nothing.
            if (UserSettings.MinistryMissionStatement != TextBoxMinistryMissionStatement.Text)
            {
                UserSettings.MinistryMissionStatement = TextBoxMinistryMissionStatement.Text;
                Properties.Settings.Default.MinistryMissionStatement = UserSettings.MinistryMissionStatement;
                Properties.Settings.Default.Save();
            }
        }

        void WireStreamProviderChoices()
        {
            // The four provider checkboxes share one handler, which rereads all four boxes
            // whichever one changed.
            CheckBoxStreamMux.CheckedChanged += StreamProviderCheckedChanged;
            CheckBoxStreamYouTube.CheckedChanged += StreamProviderCheckedChanged;
            CheckBoxStreamFacebook.CheckedChanged += StreamProviderCheckedChanged;
            CheckBoxStreamVimeo.CheckedChanged += StreamProviderCheckedChanged;
            ComboBoxActiveStreamProvider.SelectedIndexChanged +=
                ComboBoxActiveStreamProvider_SelectedIndexChanged;
            // Each link opens that provider's own site through ChurchFeatureSetup.
            LinkLabelYouTube.LinkClicked += (_, _) =>
                ChurchFeatureSetup.OpenVendorSite("https://studio.youtube.com");
            LinkLabelFacebook.LinkClicked += (_, _) =>
                ChurchFeatureSetup.OpenVendorSite(
                    "https://www.facebook.com/live/producer");
            LinkLabelVimeo.LinkClicked += (_, _) =>
                ChurchFeatureSetup.OpenVendorSite("https://vimeo.com/live");
        }

        public void FillActiveStreamService()
        {
            // While screenshot choices are held, the forced checks must not be overwritten by the
            // saved provider list.
            if (_screenshotChoicesHeld)
                return;

            // The assignments below raise CheckedChanged and SelectedIndexChanged. With the flag
            // set, those handlers return early, so they neither save again nor call back into this
            // method.
            _fillingStreamChoices = true;

            try
            {
                IReadOnlyList<string> enabled = StreamProviders.Enabled();

                CheckBoxStreamMux.Checked = enabled.Contains("Mux");
                CheckBoxStreamYouTube.Checked = enabled.Contains("YouTube");
                CheckBoxStreamFacebook.Checked = enabled.Contains("Facebook");
                CheckBoxStreamVimeo.Checked = enabled.Contains("Vimeo");
                // The combo lists only the enabled providers, in the order StreamProviders.Enabled
                // gives them.
                ComboBoxActiveStreamProvider.Items.Clear();
                foreach (string id in enabled)
                    ComboBoxActiveStreamProvider.Items.Add(
                        new StreamProviderChoice(id, StreamProviders.DisplayName(id)));

                string activeId = StreamProviders.ActiveId();
                // Clearing the items leaves nothing selected. If the active id is not among the
                // enabled providers, the combo stays blank.
                for (int i = 0; i < ComboBoxActiveStreamProvider.Items.Count; i++)
                {
                    if (ComboBoxActiveStreamProvider.Items[i] is not StreamProviderChoice choice ||
                        choice.Id != activeId)
                        continue;

                    ComboBoxActiveStreamProvider.SelectedIndex = i;
                    break;
                }

                // Whether the active choice can be changed is decided by StreamProviders from the
                // enabled list.
                ComboBoxActiveStreamProvider.Enabled =
                    !StreamProviders.ActiveChoiceIsLocked(enabled);
                ApplyStreamProviderTabs(activeId);
            }
            finally
            {
                // The flag is reset in finally so an exception cannot leave the provider handlers
                // silenced for good.
                _fillingStreamChoices = false;
            }

            // Runs after the flag is cleared, so the live-stream window sees the finished state.
            FormLiveStream.RefreshOpenStreamServiceCombo();
        }

        void ApplyStreamProviderTabs(string activeId)
        {
            if (_screenshotChoicesHeld)
                return;

            // The tabs are rebuilt in the fixed order Mux, YouTube, Facebook, Vimeo, whatever
            // order the enabled list has. For example, only YouTube and Vimeo enabled gives two
            // tabs.
            tabControl1.TabPages.Clear();

            IReadOnlyList<string> enabled = StreamProviders.Enabled();
            if (enabled.Contains("Mux"))
                tabControl1.TabPages.Add(TabPageMuxCom);
            if (enabled.Contains("YouTube"))
                tabControl1.TabPages.Add(TabPageYouTube);
            if (enabled.Contains("Facebook"))
                tabControl1.TabPages.Add(TabPageFacebook);
            if (enabled.Contains("Vimeo"))
                tabControl1.TabPages.Add(TabPageVimeo);

            TabPage activePage = PageForProvider(activeId);

            // The active provider's tab is selected only when it is one of the tabs just added.
            if (activePage != null && tabControl1.TabPages.Contains(activePage))
                tabControl1.SelectedTab = activePage;
        }

        void ParentStreamTabForControl(string controlName)
        {
            // Maps a stream field's name to the tab that holds it. An unknown name maps to null
            // and nothing is done.
            TabPage page = controlName switch
            {
                "TextBoxMuxTokenID" or "TextBoxMuxSecretKey" or
                    "TextBoxMuxIngestUrl" or "TextBoxMuxStreamKey" or
                    "TextBoxMuxPlaybackId" => TabPageMuxCom,

                "TextBoxYouTubeIngestUrl" or "TextBoxYouTubeStreamKey" or
                    "TextBoxYouTubeWatchUrl" => TabPageYouTube,

                "TextBoxFacebookWatchUrl" or "TextBoxFacebookIngestUrl" or
                    "TextBoxFacebookStreamKey" => TabPageFacebook,

                "TextBoxVimeoWatchUrl" or "TextBoxVimeoIngestUrl" or
                    "TextBoxVimeoStreamKey" => TabPageVimeo,

                _ => null,
            };

            // A page hidden because its provider is off is put back as the first tab so that field
            // can be reached. A page already present is left where it is.
            if (page != null && !tabControl1.TabPages.Contains(page))
                tabControl1.TabPages.Insert(0, page);
        }

        static TabPage PageForProvider(string id) => id switch
        {
            "YouTube" => Instance.TabPageYouTube,
            "Facebook" => Instance.TabPageFacebook,
            "Vimeo" => Instance.TabPageVimeo,
            "Mux" => Instance.TabPageMuxCom,
            _ => null,
        };

        /// <summary>
        /// The ids come back in the same fixed order as the tabs, whichever boxes were clicked and
        /// in what order.
        /// </summary>
        List<string> CheckedStreamProviders()
        {
            var ids = new List<string>();
            if (CheckBoxStreamMux.Checked) ids.Add("Mux");
            if (CheckBoxStreamYouTube.Checked) ids.Add("YouTube");
            if (CheckBoxStreamFacebook.Checked) ids.Add("Facebook");
            if (CheckBoxStreamVimeo.Checked) ids.Add("Vimeo");
            return ids;
        }

        string SelectedActiveStreamProvider()
        {
            // With nothing selected in the combo, the stored active id is used instead.
            return ComboBoxActiveStreamProvider.SelectedItem is StreamProviderChoice choice
                ? choice.Id
                : StreamProviders.ActiveId();
        }

        void StreamProviderCheckedChanged(object sender, EventArgs e)
        {
            if (_fillingStreamChoices || _screenshotChoicesHeld)
                return;

            // The active id is read before saving so a change in it can be detected after the
            // refill.
            string before = StreamProviders.ActiveId();
            StreamProviders.SaveEnabled(CheckedStreamProviders());
            FillActiveStreamService();

            // OBS is asked to sync only when the active provider reads differently afterward.
            // Turning on an extra provider that leaves the active one alone sends no request.
            if (StreamProviders.ActiveId() != before)
                ObsStreamSync.RequestSync();
        }

        void ComboBoxActiveStreamProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_fillingStreamChoices || _screenshotChoicesHeld)
                return;

            // A choice by the person is saved at once and always asks OBS to sync.
            StreamProviders.SaveActive(SelectedActiveStreamProvider());
            FormLiveStream.RefreshOpenStreamServiceCombo();
            ObsStreamSync.RequestSync();
        }

        public void ShowObsSyncStatus(ObsSyncReport report)
        {
            // Reports can come from another thread. The call is posted to the UI thread and
            // returns without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => ShowObsSyncStatus(report)));
                return;
            }

            ObsStreamSync.ApplyLabel(LabelObsSyncStatus, report);
            // AutoSize is turned off so the height set below is kept.
            LabelObsSyncStatus.AutoSize = false;
            LabelObsSyncStatus.AutoEllipsis = false;
            LabelObsSyncStatus.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            int measured = ObsStatusLayout.MeasureHeight(report.Status,
                LabelObsSyncStatus.Font, LabelObsSyncStatus.Width);
            // The height is at least 32 pixels, and 32 when the status is empty. A measured 20
            // gives 32, and a measured 50 gives 50.
            LabelObsSyncStatus.Height = report.Status.Length == 0 ? 32
                : Math.Max(32, measured);
            LayoutStreamTabsForObsStatus();
        }

        void LayoutStreamTabsForObsStatus()
        {
            // The tab control's first position and height are saved once, so each layout works
            // from them and repeated calls don't push the tabs down step by step.
            if (!_streamTabHomeSaved)
            {
                _streamTabHome = tabControl1.Location;
                _streamTabHomeHeight = tabControl1.Height;
                _streamTabHomeSaved = true;
            }

            // The tabs start 6 pixels below the label, or stay home when the label ends higher.
            // For example, home Y 100 and label bottom 120 give a drop of 26, so the tabs move to
            // Y 126 and a home height of 300 becomes 274. The height never goes under 120.
            int drop = Math.Max(
                0, LabelObsSyncStatus.Bottom + 6 - _streamTabHome.Y);
            tabControl1.Location = new Point(
                _streamTabHome.X, _streamTabHome.Y + drop);
            tabControl1.Height = Math.Max(120, _streamTabHomeHeight - drop);
        }

        void ShowMuxStreamTabForScreenshot_Click(object sender, EventArgs e)
        {
            ShowStreamTabForScreenshot(TabPageMuxCom, TextBoxMuxStreamKey);
        }

        async void ButtonTestMuxViewers_Click(object sender, EventArgs e)
        {
            // The test always uses the Sunday before today, as WorshipServiceHeadcountRules works
            // it out.
            DateTime sunday = WorshipServiceHeadcountRules.PreviousSunday(
                DateTime.Today);
            MuxHelper.MuxSundayViewers result;

            try
            {
                result = await WorshipHeadcountMuxPull.PullDateAsync(
                    sunday, false);
            }
            catch (Exception ex)
            {
                // A thrown exception becomes a failed result, so the person always gets the
                // message box rather than an unhandled error.
                result = MuxHelper.MuxSundayViewers.Failed(
                    "call-failed", ex.Message);
            }

            OwnedDialog.ShowMessage(
                this,
                WorshipHeadcountMuxPull.TestMessage(sunday, result),
                Strings.Get("Headcount_MuxTestTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        void ShowYouTubeStreamTabForScreenshot_Click(object sender, EventArgs e)
        {
            ShowStreamTabForScreenshot(TabPageYouTube, TextBoxYouTubeWatchUrl);
        }

        void ShowFacebookStreamTabForScreenshot_Click(object sender, EventArgs e)
        {
            ShowStreamTabForScreenshot(
                TabPageFacebook,
                TextBoxFacebookWatchUrl);
        }

        void ShowVimeoStreamTabForScreenshot_Click(object sender, EventArgs e)
        {
            ShowStreamTabForScreenshot(TabPageVimeo, TextBoxVimeoWatchUrl);
        }

        /// <summary>
        /// Brings the settings window forward on the tab with the AI service keys, focus in the
        /// xAI key box.
        /// </summary>
        public void ShowAiServicesTab()
        {
            // The method returns on a disposed form. A hidden or minimized window is shown or
            // restored before it is activated.
            if (IsDisposed) return;
            if (!Visible) Show();
            if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
            Activate();
            if (TextBoxXaiApiKey == null) return;
            // The key box may sit inside nested tabs and a scrolled area, so its tabs are selected
            // and it is scrolled into view before focusing.
            SelectAncestorTabs(TextBoxXaiApiKey);
            ScrollControlIntoView(TextBoxXaiApiKey);
            if (TextBoxXaiApiKey.CanFocus) TextBoxXaiApiKey.Focus();
        }

        /// <summary>The AI setup being edited (provider, keys, feature switches); saved with the form.</summary>
        internal AiSetupDraft AiDraft => _aiDraft;

        internal bool CheckReadingWanted => _checkReadingWanted;

        /// <summary>The catalog id of the provider shown, never blank.</summary>
        internal string CurrentAiProviderId => AiProviderCatalog.Get(_aiDraft.ProviderId).Id;

        /// <summary>The key for the shown provider: what was typed, else the one on file.</summary>
        internal string CurrentAiKeyText()
        {
            // A key typed as spaces only counts as nothing typed, so the stored key is returned.
            // Typed text is returned untrimmed.
            string typed = EditedSecretText(TextBoxXaiApiKey);
            return typed.Trim().Length > 0 ? typed : _aiDraft.Key(CurrentAiProviderId);
        }

        /// <summary>
        /// Switches the key box to another provider: a key typed for the old one is filed under it
        /// first, and the box starts empty (masked) for the new one.
        /// </summary>
        internal void ShowAiProvider(string providerId)
        {
            string typed = EditedSecretText(TextBoxXaiApiKey);
            // The typed key is filed under the old provider before ProviderId changes, because
            // CurrentAiProviderId reads ProviderId. Swapping these two lines would file the key
            // under the new provider.
            if (typed.Trim().Length > 0) _aiDraft.SetKey(CurrentAiProviderId, typed);
            _aiDraft.ProviderId = AiProviderCatalog.Get(providerId).Id;
            if (TextBoxXaiApiKey != null)
            {
                // Any revealed key is hidden before the box is emptied for the new provider.
                ForgetRevealedSecret(TextBoxXaiApiKey, releasePurgeWindow: false);
                TextBoxXaiApiKey.Text = string.Empty;
            }
        }

        internal void ApplyAiFeatureFlags(bool useHelp, bool useImages, bool readChecks, bool useWriting)
        {
            _aiDraft.UseHelp = useHelp;
            _aiDraft.UseImages = useImages;
            _aiDraft.UseWriting = useWriting;
            // The wish is stored here. Whether the switch can really be on depends on a key, which
            // ShowCheckReadingSwitch applies.
            _checkReadingWanted = readChecks;
            if (CheckBoxUseGrokVisionForCheckAmounts != null) CheckBoxUseGrokVisionForCheckAmounts.Checked = readChecks;
        }

        /// <summary>
        /// The check-reading switch works only with an AI key: without one it is off and greyed;
        /// with one it shows what the person wants.
        /// </summary>
        void ShowCheckReadingSwitch()
        {
            if (CheckBoxUseGrokVisionForCheckAmounts == null) return;
            bool hasKey = !string.IsNullOrWhiteSpace(CurrentAiKeyText());
            // The flag keeps the CheckedChanged handler from treating this forced value as the
            // person's choice. For example, wanted on with no key shows the switch off and greyed,
            // yet the wish stays on and comes back once a key is present.
            _showingCheckReading = true;
            try
            {
                CheckBoxUseGrokVisionForCheckAmounts.Enabled = hasKey;
                CheckBoxUseGrokVisionForCheckAmounts.Checked = hasKey && _checkReadingWanted;
            }
            finally
            {
                _showingCheckReading = false;
            }
        }

        /// <summary>A change the person makes is remembered; changes made by ShowCheckReadingSwitch are not.</summary>
        void CheckReadingSwitch_CheckedChanged(object sender, EventArgs e)
        {
            if (_showingCheckReading || CheckBoxUseGrokVisionForCheckAmounts == null) return;
            _checkReadingWanted = CheckBoxUseGrokVisionForCheckAmounts.Checked;
        }

        /// <summary>Selects the Kiosk page (and every tab that holds it).</summary>
        internal void ShowKioskPage()
        {
            if (TabPageKiosk == null) return;
            // The Kiosk page itself is selected here, because SelectAncestorTabs starts at its
            // parent and only selects the tabs above it.
            if (TabPageKiosk.Parent is TabControl tabs) tabs.SelectedTab = TabPageKiosk;
            SelectAncestorTabs(TabPageKiosk);
        }

        void ShowAiServicesTabForScreenshot_Click(object sender, EventArgs e)
        {
            // The live-stream window is kept hidden first, so it stays out of the shot.
            FormLiveStream.KeepHiddenForScreenshot();
            ShowAiServicesTab();
        }

        void ShowDiagnosticsForScreenshot_Click(object sender, EventArgs e)
        {
            SelectAncestorTabs(TextBoxSendErrorReportsTo);
            ScrollControlIntoView(TextBoxSendErrorReportsTo);
            // Update repaints at once, so the shot shows the scrolled view.
            Update();
        }

        void ShowObsPasswordForScreenshot_Click(object sender, EventArgs e)
        {
            // The window is shown and every service check forced on before the live programs group
            // is brought into view.
            ShowSettingsForScreenshot();
            HoldServiceChecksForScreenshot();
            SelectAncestorTabs(GroupBoxLivePrograms);
            ScrollControlIntoView(GroupBoxLivePrograms);
            GroupBoxLivePrograms.Focus();
            Update();
        }

        void RestoreStreamTabsForScreenshot_Click(object sender, EventArgs e)
        {
            RestoreStreamChoicesAfterScreenshot();
        }

        void ShowStreamTabForScreenshot(TabPage page, Control scrollTarget)
        {
            ShowSettingsForScreenshot();
            // All four provider tabs are added whatever is enabled, so every provider's page can
            // be shown. Refills stay paused until the restore.
            HoldServiceChecksForScreenshot();
            SelectAncestorTabs(tabControl1);
            tabControl1.TabPages.Clear();
            tabControl1.TabPages.Add(TabPageMuxCom);
            tabControl1.TabPages.Add(TabPageYouTube);
            tabControl1.TabPages.Add(TabPageFacebook);
            tabControl1.TabPages.Add(TabPageVimeo);
            int index = tabControl1.TabPages.IndexOf(page);

            if (index < 0)
                return;

            // When the wanted page is already selected, selection moves to another tab first
            // (index 1 for page 0, else 0), so the next assignment is a real change.
            if (tabControl1.TabPages.Count > 1 && index == tabControl1.SelectedIndex)
                tabControl1.SelectedIndex = index == 0 ? 1 : 0;

            tabControl1.SelectedIndex = index;
            tabControl1.SelectedTab = page;
            SelectAncestorTabs(page);
            ScrollControlIntoView(tabControl1);
            // The page and then the form are scrolled, so the target field is visible inside both
            // scrolled areas.
            page.ScrollControlIntoView(scrollTarget);
            ScrollControlIntoView(scrollTarget);
            tabControl1.Refresh();
            Update();
        }

        void ShowSettingsForScreenshot()
        {
            if (IsDisposed)
                return;

            if (!Visible)
            {
                // When the main window exists, it brings this window forward. Without it, the
                // window is shown only while no manual capture session is open.
                if (PrineZoMain.IsInstanceCreated && !PrineZoMain.Instance.IsDisposed)
                    PrineZoMain.Instance.ShowInFront(this);
                else if (!FormManualScreenshotCapture.IsSessionOpen)
                    Show();
            }

            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
        }

        void HoldServiceChecksForScreenshot()
        {
            FormLiveStream.KeepHiddenForScreenshot();

            // The real values are saved only on the first hold, so a second screenshot doesn't
            // save the forced all-on values as the ones to restore.
            if (!_screenshotChoicesHeld)
            {
                _heldMux = CheckBoxStreamMux.Checked;
                _heldYouTube = CheckBoxStreamYouTube.Checked;
                _heldFacebook = CheckBoxStreamFacebook.Checked;
                _heldVimeo = CheckBoxStreamVimeo.Checked;
                _heldGrok = CheckBoxUseGrokVisionForCheckAmounts.Checked;
                _screenshotChoicesHeld = true;
            }

            // The forced checks are not saved as provider choices, because the provider handlers
            // return while this flag is set.
            _fillingStreamChoices = true;

            try
            {
                CheckBoxStreamMux.Checked = true;
                CheckBoxStreamYouTube.Checked = true;
                CheckBoxStreamFacebook.Checked = true;
                CheckBoxStreamVimeo.Checked = true;
                CheckBoxUseGrokVisionForCheckAmounts.Checked = true;
            }
            finally
            {
                _fillingStreamChoices = false;
            }
        }

        /// <summary>
        /// Nothing happens unless a hold is active, so calling it twice restores once.
        /// </summary>
        internal void RestoreStreamChoicesAfterScreenshot()
        {
            if (IsDisposed || !_screenshotChoicesHeld)
                return;

            _fillingStreamChoices = true;

            try
            {
                CheckBoxStreamMux.Checked = _heldMux;
                CheckBoxStreamYouTube.Checked = _heldYouTube;
                CheckBoxStreamFacebook.Checked = _heldFacebook;
                CheckBoxStreamVimeo.Checked = _heldVimeo;
                CheckBoxUseGrokVisionForCheckAmounts.Checked = _heldGrok;
            }
            finally
            {
                _fillingStreamChoices = false;
                // The hold is cleared before the tab rebuild below, because
                // ApplyStreamProviderTabs does nothing while it is set.
                _screenshotChoicesHeld = false;
            }

            // The tabs are rebuilt from the enabled providers, removing the extra tabs the
            // screenshot added.
            ApplyStreamProviderTabs(StreamProviders.ActiveId());
            // Scrolls the form back to the top, undoing the scrolling done for the screenshot.
            AutoScrollPosition = Point.Empty;
        }

        internal void MaskConnectionForScreenshot()
        {
            // A second mask would overwrite the saved real values with the fixed text, so it
            // returns while masked.
            if (_connectionMasked)
                return;

            _maskedHost = TextBoxDatabaseURL.Text;
            _maskedDatabase = TextBoxDatabaseName.Text;
            _maskedUser = TextBoxDatabaseUser.Text;
            _maskedWordPressUser = TextBoxWordPressUsername.Text;

            // Fixed text replaces the database and WordPress fields, so real connection details
            // don't show in the image. Only the Text properties change here.
            TextBoxDatabaseURL.Text = "db.example.org";
            TextBoxDatabaseName.Text = "church_example";
            TextBoxDatabaseUser.Text = "dbuser";
            TextBoxWordPressUsername.Text = "site-editor";
            _connectionMasked = true;
        }

        internal void RestoreConnectionAfterScreenshot()
        {
            // The saved values are put back only after a mask, and the flag is cleared so the next
            // mask saves fresh values.
            if (!_connectionMasked)
                return;

            TextBoxDatabaseURL.Text = _maskedHost;
            TextBoxDatabaseName.Text = _maskedDatabase;
            TextBoxDatabaseUser.Text = _maskedUser;
            TextBoxWordPressUsername.Text = _maskedWordPressUser;
            _connectionMasked = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components container, when there is one, when called from
            // Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
