/*
 * Keeps the presentation software choice, its buttons and panels, and the sending of scripture
 * lines in step with the saved PresentationSoftware setting. A choice arrives from the combo box
 * or from the setting's Changed event. It then goes through ApplyPresentationSoftware to
 * ApplyPresentationChrome, which sets the setup and open buttons, the install notice, the operator
 * panel and the step gates, in that order. Programmatic selections raise _fillingPresentation so
 * the combo box handler does not save them back. Screenshot handlers set _screenshotPresentation
 * and _forcePresentationMissing to hold fixed states until restored. Scripture slides are sent on
 * background tasks, where a shared job counter makes older sends stop early.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormLiveStream : Form
    {
        private void FillPresentationSoftware()
        {
            // Raised while the list is rebuilt and selected, so the selection changes below do not
            // reach the handler that saves the choice.
            _fillingPresentation = true;
            ComboBoxPresentationSoftware.Items.Clear();
            foreach (string code in PresentationSoftware.Choices)
            {
                ComboBoxPresentationSoftware.Items.Add(new PresentationChoice(code, CaptionFor(code)));
            }

            // ShownChoice turns an empty canonical code into "None", so an unset setting selects
            // the None entry.
            _presentationChoice = ShownChoice(PresentationSoftware.Current);
            SelectPresentation(_presentationChoice);
            _fillingPresentation = false;

            // The flag keeps repeated fills from subscribing the handler more than once, which
            // would run each setting change several times.
            if (!_listeningPresentation)
            {
                PresentationSoftware.Changed += OnPresentationSettingChanged;
                _listeningPresentation = true;
            }

            ApplyPresentationSoftware();
        }

        private void OnPresentationSettingChanged(object? sender, EventArgs e)
        {
            // The subscription can outlive the form, so a change that arrives after disposal
            // unhooks the handler instead of touching disposed controls.
            if (IsDisposed)
            {
                PresentationSoftware.Changed -= OnPresentationSettingChanged;
                return;
            }

            // The handler can be raised off the UI thread, so it is posted back to the UI thread
            // with BeginInvoke rather than touching controls from the raising thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnPresentationSettingChanged(sender, e)));
                return;
            }

            // The combo box is moved under the filling flag, so SelectedIndexChanged does not call
            // Remember and echo the change back into the setting.
            string code = ShownChoice(PresentationSoftware.Current);
            _fillingPresentation = true;
            SelectPresentation(code);
            _presentationChoice = code;
            _fillingPresentation = false;
            ApplyPresentationSoftware();
            RefreshObsSceneOperator();
        }

        /// <summary>
        /// Any code not listed here, including "None" or an unknown value, gets the none caption.
        /// </summary>
        private static string CaptionFor(string code)
        {
            if (code == "FreeShow") return Strings.LiveStream_PresentationFreeShow;
            if (code == "ProPresenter") return Strings.LiveStream_PresentationProPresenter;
            if (code == "OpenLP") return Strings.LiveStream_PresentationOpenLp;
            if (code == "EasyWorship") return Strings.Get("LiveStream_PresentationEasyWorship");
            if (code == "LorleVel") return Strings.Get("LiveStream_PresentationLorleVel");
            return Strings.LiveStream_PresentationNone;
        }

        private static string ShownChoice(string code)
        {
            // An empty canonical result becomes "None", otherwise the canonical form is used; for
            // example, if Canonical returns "" for an unknown code, the combo box shows None.
            return PresentationSoftware.Canonical(code).Length == 0 ? "None" : PresentationSoftware.Canonical(code);
        }

        /// <summary>
        /// Looks for an exact, case-sensitive code match first, then falls back to the None entry;
        /// if neither is in the list, the selection is left as it was.
        /// </summary>
        private void SelectPresentation(string code)
        {
            for (int i = 0; i < ComboBoxPresentationSoftware.Items.Count; i++)
            {
                if (ComboBoxPresentationSoftware.Items[i] is PresentationChoice c
                    && string.Equals(c.Code, code, StringComparison.Ordinal))
                {
                    ComboBoxPresentationSoftware.SelectedIndex = i;
                    return;
                }
            }

            for (int i = 0; i < ComboBoxPresentationSoftware.Items.Count; i++)
            {
                if (ComboBoxPresentationSoftware.Items[i] is PresentationChoice c && c.Code == "None")
                {
                    ComboBoxPresentationSoftware.SelectedIndex = i;
                    return;
                }
            }
        }

        private void ComboBoxPresentationSoftware_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Only user picks reach the rest of this method; fills and programmatic selections set
            // the flag and are skipped here.
            if (_fillingPresentation)
            {
                return;
            }

            // A cleared selection gives a null SelectedItem, which fails this pattern and is
            // ignored.
            if (ComboBoxPresentationSoftware.SelectedItem is not PresentationChoice choice)
            {
                return;
            }

            _presentationChoice = choice.Code;
            // Remember runs before ApplyPresentationSoftware because the chrome is drawn from
            // PresentationSoftware.Current, not from choice.Code.
            PresentationSoftware.Remember(choice.Code);
            StageUrgentAlert.ApplyPresentationChoice(choice.Code);
            ApplyPresentationSoftware();
            RefreshObsSceneOperator();

            // Open setup windows are told of the new choice so they switch with it; the property
            // is null when no window is open.
            if (FormProPresenterSetup.OpenInstance != null)
            {
                FormProPresenterSetup.OpenInstance.ApplySoftwareChoice();
            }

            FormUrgentStageAlert.OpenInstance?.ApplySoftwareChoice();
        }

        private void ApplyPresentationSoftware()
        {
            // Reads the saved setting each time rather than _presentationChoice, so the chrome
            // always follows PresentationSoftware.Current.
            ApplyPresentationChrome(ShownChoice(PresentationSoftware.Current));
        }

        /// <summary>Sets the setup button, the open button, the install notice and the step gates
        /// for the chosen presentation software.</summary>
        private void ApplyPresentationChrome(string code)
        {
            // Later steps in this method and LayoutPresentationOperator and ApplyStepGates read
            // _shownPresentation, so it must be set before them.
            _shownPresentation = ShownChoice(code);

            bool isOpenLp = code == "OpenLP";
            bool isFreeShow = code == "FreeShow";

            // The setup button is enabled only while it is shown, so a hidden button cannot be
            // clicked through a shortcut key. Both follow the choice, since Visible reads false
            // until the window itself is on screen.
            bool showsSetup = PresentationSoftware.ShowsSetup(code);
            ButtonProPresenterSetup.Visible = showsSetup;
            ButtonProPresenterSetup.Enabled = showsSetup;
            // Codes other than "FreeShow" and "OpenLP" get the ProPresenter caption and tool tip;
            // when ShowsSetup is false the button is hidden anyway.
            if (isFreeShow)
            {
                ButtonProPresenterSetup.Text = Strings.LiveStream_ButtonFreeShowSetup_Text;
                LorleVelToolTips.Set(ButtonProPresenterSetup, "LiveStream_ButtonFreeShowSetup_ToolTip");
            }
            else if (isOpenLp)
            {
                ButtonProPresenterSetup.Text = Strings.LiveStream_ButtonOpenLpSetup_Text;
                LorleVelToolTips.Set(ButtonProPresenterSetup, "LiveStream_ButtonOpenLpSetup_ToolTip");
            }
            else
            {
                ButtonProPresenterSetup.Text = Strings.LiveStream_ButtonProPresenterSetup_Text;
                LorleVelToolTips.Set(ButtonProPresenterSetup, "LiveStream_ButtonProPresenterSetup_ToolTip");
            }

            // A different choice of software means a different program to open, so the step
            // that said it was done steps back to waiting.
            if (!string.Equals(_externalPresenterChoice, _shownPresentation, StringComparison.Ordinal))
            {
                // For example, going from "ProPresenter" to "FreeShow" clears the opened flag and
                // records "FreeShow"; applying "FreeShow" again keeps the flag as it is.
                _externalPresenterOpened = false;
                _externalPresenterChoice = _shownPresentation;
            }

            // ApplyOpenButton runs before the install notice because it enables the open button,
            // and the notice then disables it when the program is missing; it also reads the close
            // caption that button may carry.
            ApplyOpenButton(code, isOpenLp);
            ApplyPresentationInstallNotice(code);
            LayoutPresentationOperator();
            ApplyStepGates();
        }

        private bool PowerPointsStepDone()
        {
            // The caption doubles as the step's state: once the open action has changed it from
            // the open caption, the step counts as done.
            return ButtonOpenPowerPoints.Text != Strings.LiveStream_ButtonOpenPowerPoints_Text;
        }

        private bool ObsStepReady()
        {
            // A changed OBS button caption counts as ready; otherwise the connected flag, a
            // non-null client and the client's own connection state must all hold.
            if (ButtonOpenObsStudio.Text != Strings.LiveStream_ButtonOpenObsStudio_Text)
            {
                return true;
            }

            return isConnected && obs != null && obs.IsConnected;
        }

        /// <summary>Sets the buttons that depend on earlier steps: START is open only once OBS
        /// has been opened or connected, and OPEN OBS is freed by the steps before it.</summary>
        private void ApplyStepGates()
        {
            // Computed once and handed to both the PowerPoints gate and the OBS gate.
            bool presenterOpened = PresenterStepDone();
            bool powerPointsOpened = PowerPointsStepDone();

            // While the progress bar shows, an open is running, so the button's Enabled state is
            // left alone.
            if (!ProgressBarOpenPowerPoints.Visible)
            {
                // A finished step stays enabled; an unfinished one is freed by LiveStreamStepGate
                // from the shown code and whether the presenter step is done.
                ButtonOpenPowerPoints.Enabled = PowerPointsStepDone()
                    ? true
                    : LiveStreamStepGate.CanOpenPowerPoints(_shownPresentation, presenterOpened);
            }

            ApplyObsButtonGate(presenterOpened, powerPointsOpened);

            // START is gated only in the Start phase; in other phases its Enabled state is left to
            // the stream toggle.
            if (_streamPhase == StreamTogglePhase.Start)
            {
                ButtonStartStreaming.Enabled = LiveStreamStepGate.CanStartStreaming(ObsStepReady());
            }
        }

        private void ApplyObsButtonGate(bool presenterOpened, bool powerPointsOpened)
        {
            // While the stream shows live, the OBS button is disabled whatever the earlier steps
            // say.
            if (StreamToggle.Describe(_streamPhase).ShowsLive)
            {
                ButtonOpenObsStudio.Enabled = false;
                return;
            }

            // A changed caption means the OBS step already happened, so the button stays usable
            // without checking earlier steps.
            if (ButtonOpenObsStudio.Text != Strings.LiveStream_ButtonOpenObsStudio_Text)
            {
                ButtonOpenObsStudio.Enabled = true;
                return;
            }

            ButtonOpenObsStudio.Enabled = LiveStreamStepGate.CanOpenObs(
                _shownPresentation, presenterOpened, powerPointsOpened);
        }

        /// <summary>Brings the operator panel to what the current software shows: the status
        /// note and the next-service-item button, then fits the page to its rows.</summary>
        private void LayoutPresentationOperator()
        {
            // Uses the normalised code stored by ApplyPresentationChrome, so this must run after
            // that field is set.
            string code = _shownPresentation;

            PresentationOperatorVisibility.StatusKind kind = PresentationOperatorVisibility.StatusFor(code);
            bool showsStatus = kind != PresentationOperatorVisibility.StatusKind.Hidden;

            LabelPresentationNote.Visible = showsStatus;
            // The text is set even when the label is hidden, so it is correct when a later choice
            // shows it.
            LabelPresentationNote.Text = PresentationOperatorVisibility.StatusText(code);

            ButtonShowNextService.Visible =
                PresentationOperatorVisibility.ShowsServiceItem(code);

            // Showing or hiding these controls changes the step list's preferred height, so the
            // page is refitted.
            FitStreamPage();
        }

        /// <summary>Grows the window when the step list asks for more height than it has.</summary>
        private void FitStreamPage()
        {
            // Can be reached while the form is still being built or torn down, when these controls
            // may be null or disposed.
            if (FlowStreamSteps == null || FlowStreamSteps.IsDisposed
                || PanelBody == null || PanelBody.IsDisposed)
            {
                return;
            }

            // Positive when the step list wants more height than it has; zero or negative means it
            // already fits.
            int shortfall = FlowStreamSteps.PreferredSize.Height - FlowStreamSteps.ClientSize.Height;
            // Gaps of up to 8 pixels are left alone, so small layout rounding does not make the
            // window grow. For example, a preferred height of 530 and a client height of 500 adds
            // 30 pixels.
            // Never past the screen's working area, so the bottom bar's Close stays in reach.
            Rectangle area = Screen.FromControl(this).WorkingArea;
            if (shortfall > 8)
            {
                // The cap is the working area height minus the window's border and title height;
                // for example, an area of 1040 and a frame of 40 allow at most 1000, so a client
                // of 980 with a shortfall of 30 becomes 1000, not 1010.
                ClientSize = new Size(ClientSize.Width, Math.Min(ClientSize.Height + shortfall, area.Height - (Height - ClientSize.Height)));
            }
            // Slides the window up so its bottom stays in the working area, but never above the
            // area's top; for example, area 0 to 1040, Height 1000 and Top 100 give Top 40.
            Top = Math.Max(area.Top, Math.Min(Top, area.Bottom - Height));
        }

        /// <summary>Advances the service order by one item and shows how that went.</summary>
        private async void ShowNextServiceItem()
        {
            // Software whose operator panel has no service-item button does nothing here.
            if (!PresentationOperatorVisibility.ShowsServiceItem(_shownPresentation))
            {
                return;
            }

            // The PowerPoints status text box doubles as the place where the advance's progress
            // and result are shown.
            TextBoxOpenPowerPoints.Text = Strings.Get("Worship_NextWorking");
            TextBoxOpenPowerPoints.Visible = true;

            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which is needed to set the text
                // box afterwards.
                ServiceOrderAdvanceStep step = await ServiceOrderAdvanceService.Instance.ShowNextAsync().ConfigureAwait(true);
                TextBoxOpenPowerPoints.Text = FormWorshipPlanner.NextStatus(step);
            }
            catch (Exception ex)
            {
                // Nothing awaits this async void method, so every failure is caught, logged and
                // shown here rather than left to escape.
                SimpleFileLogger.LogError("Show next service item did not finish.", ex);
                TextBoxOpenPowerPoints.Text = Strings.Get("Worship_NextUnreachable");
            }
        }

        private void ApplyOpenButton(string code, bool openLp)
        {
            // None and LorleVel have no program to open, so the button is hidden and set back to
            // its open handler and caption, ready for the next choice.
            if (code == "None" || code == "LorleVel")
            {
                ButtonOpenOpenLP.Visible = false;
                RestoreOpenClick();
                ButtonOpenOpenLP.Text = Strings.LiveStream_ButtonOpenOpenLP_Text;
                return;
            }

            ButtonOpenOpenLP.Visible = true;
            // While OpenLP is open, the button carries its close caption and close handler; it
            // returns early so RestoreOpenClick does not swap the close handler out.
            if (openLp && ButtonOpenOpenLP.Text == Strings.LiveStream_CloseOpenLp)
            {
                ButtonOpenOpenLP.Enabled = true;
                LorleVelToolTips.Set(ButtonOpenOpenLP, "LiveStream_ButtonCloseOpenLp_ToolTip");
                return;
            }

            // Every other state goes back to the open handler; the final else covers "OpenLP" and
            // any code not named above.
            RestoreOpenClick();
            ButtonOpenOpenLP.Enabled = true;
            if (code == "ProPresenter")
            {
                ButtonOpenOpenLP.Text = Strings.LiveStream_ButtonOpenProPresenter_Text;
                LorleVelToolTips.Set(ButtonOpenOpenLP, "LiveStream_ButtonOpenProPresenter_ToolTip");
            }
            else if (code == "FreeShow")
            {
                ButtonOpenOpenLP.Text = Strings.LiveStream_ButtonOpenFreeShow_Text;
                LorleVelToolTips.Set(ButtonOpenOpenLP, "LiveStream_ButtonOpenFreeShow_ToolTip");
            }
            else if (code == "EasyWorship")
            {
                ButtonOpenOpenLP.Text = Strings.Get("LiveStream_ButtonOpenEasyWorship_Text");
                LorleVelToolTips.Set(ButtonOpenOpenLP, "LiveStream_ButtonOpenEasyWorship_ToolTip");
            }
            else
            {
                ButtonOpenOpenLP.Text = Strings.LiveStream_ButtonOpenOpenLP_Text;
                LorleVelToolTips.Set(ButtonOpenOpenLP, "LiveStream_ButtonOpenOpenLP_ToolTip");
            }
        }

        private void RestoreOpenClick()
        {
            // Removing both handlers before adding one leaves exactly one open handler, whatever
            // was attached; removing a handler that is not attached has no effect.
            ButtonOpenOpenLP.Click -= ButtonCloseOpenLP_Click;
            ButtonOpenOpenLP.Click -= ButtonOpenOpenLP_Click;
            ButtonOpenOpenLP.Click += ButtonOpenOpenLP_Click;
        }

        private void ShowProPresenterSetupForScreenshot_Click(object? sender, EventArgs e)
        {
            FormProPresenterSetup.OpenForCapture(this);
        }

        private void ShowFreeShowSetupForScreenshot_Click(object? sender, EventArgs e)
        {
            FormFreeShowSetup.Open();
        }

        private void ShowProPresenterOperatorForScreenshot_Click(object? sender, EventArgs e)
        {
            // Marks screenshot mode, so ApplyCaptureLanguage redraws sample captions instead of
            // refreshing from live state.
            _screenshotPresentation = true;
            _fillingPresentation = true;
            // Selected under the filling flag so the saved setting is untouched, and the chrome is
            // applied with the fixed code rather than the setting.
            SelectPresentation("ProPresenter");
            _fillingPresentation = false;
            ApplyPresentationChrome("ProPresenter");

            // The pause rows are forced on with sample captions, whatever the real connection
            // state is.
            ButtonPauseObsScenes.Visible = true;
            PanelPauseObsRow.Visible = true;
            ButtonPauseObsScenes.Enabled = true;
            ButtonPauseObsScenes.Text = Strings.LiveStream_ButtonPauseObsScenes_Text;
            ButtonPauseServiceOrder.Visible = true;
            PanelPauseServiceRow.Visible = true;
            ButtonPauseServiceOrder.Enabled = true;
            ButtonPauseServiceOrder.Text = Strings.LiveStream_ButtonPauseServiceOrder_Text;
            LabelObsScenePaused.Visible = true;
            LabelObsScenePaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;
            LabelObsSceneWarning.Visible = false;
            LabelObsSceneLastSwitch.Visible = true;
            LabelObsSceneLastSwitch.Text = Strings.LiveStream_ObsSceneLastNone;
            // Run again after the rows above are shown, so the page height takes them into
            // account.
            LayoutPresentationOperator();
        }

        /// <summary>Redraws the captions in the capture language without changing any state.</summary>
        internal void ApplyCaptureLanguage()
        {
            // The forced missing notice is checked first, and in that case only the notice is
            // redrawn.
            if (_screenshotPresentation && _forcePresentationMissing)
            {
                ApplyPresentationInstallNotice(_forcedMissingCode);
                return;
            }

            if (_screenshotPresentation)
            {
                ButtonPauseObsScenes.Text = Strings.LiveStream_ButtonPauseObsScenes_Text;
                ButtonPauseServiceOrder.Text = Strings.LiveStream_ButtonPauseServiceOrder_Text;
                LabelObsScenePaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;
                LabelServiceOrderPaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;
                LabelObsSceneLastSwitch.Text = Strings.LiveStream_ObsSceneLastNone;
                LayoutPresentationOperator();
                return;
            }

            // Outside screenshot mode the captions come from live state.
            RefreshObsSceneOperator();
        }

        private void RestorePresentationSoftwareForScreenshot_Click(object? sender, EventArgs e)
        {
            // All screenshot flags are cleared before reselecting, so the install check and the
            // operator panel read real state again.
            _screenshotPresentation = false;
            _forcePresentationMissing = false;
            _forcedMissingCode = string.Empty;
            _fillingPresentation = true;
            SelectPresentation(ShownChoice(PresentationSoftware.Current));
            _fillingPresentation = false;
            ApplyPresentationSoftware();
            RefreshObsSceneOperator();
        }

        /// <summary>Rereads whether a presentation program is installed on the open Live Stream
        /// window, if there is one.</summary>
        public static void RefreshOpenInstallNotice()
        {
            // Returns quietly when no Live Stream window is open or the last one has been closed.
            if (_instance == null || _instance.IsDisposed)
            {
                return;
            }

            _instance.RefreshInstallNotice();
        }

        /// <summary>Rereads whether the chosen presentation program is on this PC and settles the
        /// notice for it, here and in an open FreeShow setup window.</summary>
        public void RefreshInstallNotice()
        {
            // A refresh that leads back here while one is already running returns at once instead
            // of recursing; the finally block clears the flag even if a step throws.
            if (_refreshingInstall)
            {
                return;
            }

            _refreshingInstall = true;
            try
            {
                // Drops any forced screenshot state, so the notice reflects real detection.
                _forcePresentationMissing = false;
                _forcedMissingCode = string.Empty;
                ApplyPresentationSoftware();
                FormFreeShowSetup.RefreshOpenInstallNotice();
            }
            finally
            {
                _refreshingInstall = false;
            }
        }

        private void ShowFreeShowMissingForScreenshot_Click(object? sender, EventArgs e)
        {
            ShowMissingForScreenshot("FreeShow");
        }

        private void ShowOpenLpMissingForScreenshot_Click(object? sender, EventArgs e)
        {
            ShowMissingForScreenshot("OpenLP");
        }

        private void ButtonDownloadPresentation_Click(object? sender, EventArgs e)
        {
            // The page follows MissingCode, so a forced screenshot code picks the page too; any
            // code other than "OpenLP" gets the other page.
            string address = MissingCode() == "OpenLP"
                ? "https://openlp.org/#downloads"
                : "https://freeshow.app";

            // On failure the address and the reason are shown together in a warning dialog owned
            // by this window.
            if (!DesktopProgramLocator.TryOpenWebPage(address, out string? failure))
            {
                OwnedDialog.ShowMessage(
                    this,
                    address + " " + failure,
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        private void ButtonFindOpenLp_Click(object? sender, EventArgs e)
        {
            using OpenFileDialog dlg = new OpenFileDialog
            {
                Title = Strings.OpenLp_FindTitle,
                Filter = Strings.OpenLp_FindFilter,
                CheckFileExists = true,
                FileName = "OpenLP.exe"
            };
            // A cancelled dialog leaves the saved path unchanged.
            if (OwnedDialog.ShowFileDialog(this, dlg) != DialogResult.OK)
            {
                return;
            }

            string path = dlg.FileName ?? string.Empty;
            // Only a file whose name ends in the expected program name is taken, with case
            // ignored; any other pick is dropped without a message.
            if (!path.EndsWith("OpenLP.exe", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // After the path is saved, forced state is cleared and the chrome reapplied, so the
            // install notice is checked again.
            FormApplicationSettings.Instance.RememberOpenLpPath(path);
            _forcePresentationMissing = false;
            _forcedMissingCode = string.Empty;
            ApplyPresentationSoftware();
        }

        private void ButtonCheckPresentationAgain_Click(object? sender, EventArgs e)
        {
            RefreshInstallNotice();
        }

        private void ApplyPresentationInstallNotice(string code)
        {
            // When OpenLP is already open, as shown by the close caption, the notice is hidden
            // without detection, unless a screenshot forces it.
            if (code == "OpenLP" && ButtonOpenOpenLP.Text == Strings.LiveStream_CloseOpenLp && !_forcePresentationMissing)
            {
                HidePresentationMissing();
                return;
            }

            bool missing = PresentationIsMissing(code);
            if (!missing)
            {
                HidePresentationMissing();
                return;
            }

            bool isOpenLp = code == "OpenLP";
            // Only "FreeShow" and "OpenLP" can be missing, so every other branch of these texts is
            // the FreeShow one.
            LabelPresentationMissing.Text = isOpenLp ? Strings.OpenLp_NotInstalled : Strings.FreeShow_NotInstalled;
            ButtonDownloadPresentation.Text = isOpenLp ? Strings.OpenLp_ButtonDownload_Text : Strings.FreeShow_ButtonDownload_Text;
            ButtonCheckPresentationAgain.Text = isOpenLp ? Strings.OpenLp_ButtonCheckAgain_Text : Strings.FreeShow_ButtonCheckAgain_Text;
            ButtonFindOpenLp.Text = Strings.OpenLp_ButtonFind_Text;
            ButtonFindOpenLp.Visible = isOpenLp;
            ButtonDownloadPresentation.Visible = true;
            ButtonCheckPresentationAgain.Visible = true;
            LorleVelToolTips.Set(ButtonDownloadPresentation, isOpenLp
                ? "LiveStream_ButtonDownloadOpenLp_ToolTip"
                : "LiveStream_ButtonDownloadFreeShow_ToolTip");
            LorleVelToolTips.Set(ButtonFindOpenLp, "LiveStream_ButtonFindOpenLp_ToolTip");
            LorleVelToolTips.Set(ButtonCheckPresentationAgain, "LiveStream_ButtonCheckPresentationAgain_ToolTip");

            // The size is saved before the panel grows the window, so HidePresentationMissing can
            // return to it.
            RememberClientSize();

            PanelPresentationMissing.Visible = true;
            // Disabled after ApplyOpenButton has enabled it, so a missing program cannot be
            // opened.
            ButtonOpenOpenLP.Enabled = false;
            FitStreamPage();
        }

        private void ShowMissingForScreenshot(string code)
        {
            // The forcing flags make PresentationIsMissing report this code as missing; the chrome
            // is applied with the fixed code rather than the saved setting.
            _screenshotPresentation = true;
            _forcePresentationMissing = true;
            _forcedMissingCode = code;
            _fillingPresentation = true;
            SelectPresentation(code);
            _fillingPresentation = false;
            ApplyPresentationChrome(code);
        }

        private bool PresentationIsMissing(string code)
        {
            if ((code != "FreeShow" && code != "OpenLP") )
            {
                return false;
            }

            // The forced result is checked before the capture session test, so a forced notice
            // still shows while real detection is skipped.
            if (_forcePresentationMissing && _forcedMissingCode == code)
            {
                return true;
            }

            // During a capture session the real install check is skipped and the program counts as
            // installed.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                return false;
            }

            if (code == "FreeShow")
            {
                return !DesktopProgramLocator.DetectFreeShow().IsInstalled;
            }

            DesktopProgramHit hit = DesktopProgramLocator.DetectOpenLp();
            if (hit.IsInstalled)
            {
                // A copy found in place may also update the saved path, as a side effect of this
                // check.
                RememberOpenLpIfNeeded(hit.ExecutablePath);
                return false;
            }

            return true;
        }

        /// <summary>Remembers the found copy's path if the saved one is empty or outdated,
        /// so a program found in its default place does not need looking for again.</summary>
        private void RememberOpenLpIfNeeded(string foundPath)
        {
            // Nothing is saved during a capture session or before the settings instance exists.
            if (FormManualScreenshotCapture.IsSessionOpen || FormApplicationSettings.Instance == null)
            {
                return;
            }

            // The user setting comes first; a blank one falls back to the default application
            // setting.
            string saved = FormApplicationSettings.Instance.UserSettings?.OpenLpPath;
            if (string.IsNullOrWhiteSpace(saved))
            {
                saved = Properties.Settings.Default.OpenLpPath;
            }

            if (DesktopProgramLocator.ShouldRememberOpenLpPath(saved, foundPath))
            {
                // A null found path is stored as an empty string.
                FormApplicationSettings.Instance.RememberOpenLpPath(foundPath ?? string.Empty);
            }
        }

        private void HidePresentationMissing()
        {
            PanelPresentationMissing.Visible = false;
            ButtonFindOpenLp.Visible = false;
            ButtonDownloadPresentation.Visible = false;
            ButtonCheckPresentationAgain.Visible = false;

            // The size is restored only once one has been remembered; otherwise the window keeps
            // its current size.
            if (_designedClientSizeReady)
            {
                ClientSize = _designedClientSize;
            }
        }

        private void RememberClientSize()
        {
            // Only the first call records, so the size kept is the one from before any missing
            // panel grew the window.
            if (_designedClientSizeReady)
            {
                return;
            }

            _designedClientSize = ClientSize;
            _designedClientSizeReady = true;
        }

        private string MissingCode()
        {
            // A non-empty forced code wins; otherwise the saved setting decides.
            if (_forcePresentationMissing && _forcedMissingCode.Length > 0)
            {
                return _forcedMissingCode;
            }

            return ShownChoice(PresentationSoftware.Current);
        }

        /// <summary>Shows the stream page with its sample content for screenshots.</summary>
        private void ShowDesignerForScreenshot_Click(object? sender, EventArgs e)
        {
            ShowSampleStream();
        }

        private void ShowEditWordsForScreenshot_Click(object? sender, EventArgs e)
        {
            // The sample stream is shown first so the Live Stream tab is selected before the edit
            // words sample opens.
            ShowSampleStream();
            ScriptureListen.ShowSampleEditWords();
        }

        private void ShowVersesForScreenshot_Click(object? sender, EventArgs e)
        {
            ShowSampleStream();
        }

        private void ShowObsScriptureForScreenshot_Click(object? sender, EventArgs e)
        {
            ShowSampleStream();
        }

        /// <summary>Opens the Live Stream tab with sample scene and source names.</summary>
        private void ShowSampleStream()
        {
            TabsLiveStream.SelectedTab = TabLiveStream;
            TextScriptureObsScene.Text = "LorleVel Scripture";
            TextScriptureObsSource.Text = "LorleVel Scripture Text";
            ScriptureListen.ShowSample();
        }

        /// <summary>
        /// Puts a verse where the people and OBS will see it. ProPresenter gets it as a stage message,
        /// the other programs get it on the clipboard to paste, and OBS shows it as a text source.
        /// </summary>
        private void SendScripture(string line)
        {
            // While the screen sample is on, nothing is sent anywhere.
            if (_screenSample)
            {
                return;
            }

            bool isProPresenter = false;
            try
            {
                // If reading the setting fails, the error is logged and the line goes to the
                // clipboard.
                isProPresenter = PresentationSoftware.IsProPresenter;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the presentation software for scripture.", ex);
            }

            if (isProPresenter)
            {
                // The task is not awaited; all its work, including its clipboard fallback, is
                // inside its own try blocks.
                _ = SendScriptureToProPresenterAsync(line);
            }
            else
            {
                try
                {
                    Clipboard.SetText(line);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not copy the scripture for EasyWorship.", ex);
                }
            }

            // The OBS display starts right after the send begins, without waiting for it to
            // finish.
            ShowScriptureOnObs(line);
        }

        private async Task SendScriptureToProPresenterAsync(string line)
        {
            try
            {
                string host = ProPresenterConnectionSettings.Host();
                int port = ProPresenterConnectionSettings.Port();
                // A new client is made for each line and disposed once the message has gone.
                using var client = new ProPresenterClient(host, port, null, null);
                // Resuming on the UI thread keeps the clipboard fallback below on the thread that
                // set the clipboard elsewhere in this method.
                await client.ShowStageMessageAsync(line, CancellationToken.None).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not show scripture in ProPresenter.", ex);
                // When the stage message fails, the line is put on the clipboard so it can still
                // be pasted by hand.
                try
                {
                    Clipboard.SetText(line);
                }
                catch (Exception clipboardEx)
                {
                    SimpleFileLogger.LogError("Could not copy scripture after ProPresenter failed.", clipboardEx);
                }
            }
        }

        private void ShowScriptureOnObs(string line)
        {
            // The reference is the text before the first double space; for example, "John 3:16
            // For God so loved" gives "John 3:16". A null line gives an empty reference.
            string reference = (line ?? string.Empty).Trim();
            int dots = reference.IndexOf("  ", StringComparison.Ordinal);
            if (dots > 0)
            {
                reference = reference.Substring(0, dots).Trim();
            }

            IReadOnlyList<WorshipPlanItem> plan = TodayScripturePlan();

            // Words typed in Edit Words for this same reference are shown as typed.
            bool sermonWords = _sermonReady
                && string.Equals((_sermonReference ?? String.Empty).Trim(), reference, StringComparison.OrdinalIgnoreCase);
            // Cleared on each send, so prepared words are used at most once, and a send for
            // another reference discards them.
            _sermonReady = false;

            string words;
            string curated;
            string abbreviation;
            if (sermonWords)
            {
                words = _sermonWords ?? String.Empty;
                curated = String.Empty;
                abbreviation = _sermonAbbreviation ?? String.Empty;
                // Marks the words as hand-typed, so a later translation change leaves them alone.
                _obsSermonVerse = true;
            }
            else
            {
                words = ScriptureObsShow.TextFor(reference, plan);
                curated = ScriptureObsShow.ScreenNote(reference, plan);
                abbreviation = ScriptureObsShow.Abbreviation(reference, plan);
                _obsSermonVerse = false;
            }

            // The passage is stored for slide building, later slide moves and translation changes.
            _obsWords = words;
            _obsReference = reference;
            _obsAbbreviation = abbreviation;
            _obsNote = curated;
            _obsPassageOpen = true;
            BuildObsSlides(0);

            // With no slides, a notice names the reference and the slide view is repainted, but
            // nothing is sent.
            if (_obsSlides.Count == 0)
            {
                ScriptureListen.ShowNotice(string.Format(Strings.Get("ScriptureObs_NoWords"), reference), problem: true);
                PaintScriptureSlide();
                return;
            }

            QueueObsSlide();
        }

        /// <summary>Holds an OBS line typed in Edit Words for the coming send.</summary>
        private void PrepareSermonVerse(string reference, string words, string abbreviation)
        {
            // Read by the next ShowScriptureOnObs, which uses the words only when its reference
            // matches; nulls become empty strings.
            _sermonReady = true;
            _sermonReference = reference ?? string.Empty;
            _sermonWords = words ?? string.Empty;
            _sermonAbbreviation = abbreviation ?? string.Empty;
        }

        /// <summary>Runs when the translation changes while a passage is on screen, so the same
        /// place in the passage is shown again from the new translation.</summary>
        private void OnLiveTranslationChanged()
        {
            // Skipped while the translation list is being filled.
            if (_fillingLiveTranslation)
            {
                return;
            }

            // Saved before the passage checks, so the scene, source and translation are stored
            // even when no passage is open.
            ScriptureObsShow.Save(
                TextScriptureObsScene.Text,
                TextScriptureObsSource.Text,
                ComboScriptureLiveTranslation.SelectedItem?.ToString());

            if (!_obsPassageOpen)
            {
                return;
            }

            if (_obsSermonVerse)
            {
                // Words typed by hand are kept as they are.
                return;
            }

            // The current position is taken before rebuilding and passed to BuildObsSlides, so the
            // new slides start from the same place.
            int wasAt = ScriptureObsShow.OffsetOf(_obsWordSlides, _obsSlideIndex);

            IReadOnlyList<WorshipPlanItem> plan = TodayScripturePlan();
            _obsWords = ScriptureObsShow.TextFor(_obsReference, plan);
            _obsAbbreviation = ScriptureObsShow.Abbreviation(_obsReference, plan);
            _obsNote = ScriptureObsShow.ScreenNote(_obsReference, plan);

            BuildObsSlides(wasAt);
            if (_obsSlides.Count == 0)
            {
                ScriptureListen.ShowNotice(string.Format(Strings.Get("ScriptureObs_NoWords"), _obsReference), problem: true);
                PaintScriptureSlide();
                return;
            }

            QueueObsSlide();
        }

        /// <summary>Shows the current slide again.</summary>
        private void ShowCurrentScriptureSlide()
        {
            QueueObsSlide();
        }

        /// <summary>Sends the current slide to OBS on a background job; a newer job supersedes this one.</summary>
        private void QueueObsSlide()
        {
            // The names are remembered even when there is no slide to send.
            RememberObsNames();

            // No slides, or an index outside 0 to Count - 1, only repaints the view.
            if (_obsSlides.Count == 0 || _obsSlideIndex < 0 || _obsSlideIndex >= _obsSlides.Count)
            {
                PaintScriptureSlide();
                return;
            }

            // Each queued send takes a new job number; a send that later finds a different number
            // has been superseded.
            int job = Interlocked.Increment(ref _obsJob);
            // The slide text is read here, on the UI thread, so the background task does not touch
            // the list.
            string slide = _obsSlides[_obsSlideIndex];

            PaintScriptureSlide();

            // Not awaited; SendObsSlide catches its own failures.
            Task.Run(() => SendObsSlide(job, slide));
        }

        private void SendObsSlide(int job, string slide)
        {
            try
            {
                // For example, if jobs 5 and 6 are queued quickly, job 5 finds 6 here and stops
                // before connecting or showing anything.
                if (job != Volatile.Read(ref _obsJob))
                {
                    return;
                }

                ScriptureObsShow.ScriptureObsResult result = ConnectThenShow(job, slide);

                // Checked again after the slow connect and show, so a superseded job does not
                // report its result.
                if (job != Volatile.Read(ref _obsJob))
                {
                    return;
                }

                RunOnUi(() => ApplyObsResult(job, result));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not show scripture in OBS.", ex);
                // A failure is still reported through ApplyObsResult with this job's number.
                RunOnUi(() => ApplyObsResult(job, ScriptureObsShow.ScriptureObsResult.Failed));
            }
        }

        /// <summary>
        /// Connects to a running OBS if we are not, then puts up the text source. A program that is not
        /// running is reported as that, because "OBS is not running" and "OBS refused" are different
        /// faults with different fixes.
        /// </summary>
        private ScriptureObsShow.ScriptureObsResult ConnectThenShow(int job, string slide)
        {
            if (obs == null || !isConnected || !obs.IsConnected)
            {
                // The connection is made on this background thread; a non-null report means it
                // failed.
                ObsSyncReport report = ConnectObsForScripture();
                if (job != Volatile.Read(ref _obsJob))
                {
                    return ScriptureObsShow.ScriptureObsResult.Failed;
                }

                // When the connection fails, a running process gives NotConnected and no process
                // gives NotRunning.
                if (report != null || obs == null || !isConnected || !obs.IsConnected)
                {
                    return ObsStreamSync.IsProcessRunning()
                        ? ScriptureObsShow.ScriptureObsResult.NotConnected
                        : ScriptureObsShow.ScriptureObsResult.NotRunning;
                }
            }

            // The lock lets one job at a time use the client; the job is checked again because
            // waiting for the lock can take time.
            lock (_obsClientGate)
            {
                if (job != Volatile.Read(ref _obsJob))
                {
                    return ScriptureObsShow.ScriptureObsResult.Failed;
                }

                // _obsReturnScene is passed by reference and only touched under the lock.
                return ScriptureObsShow.Show(obs, slide, ref _obsReturnScene);
            }
        }

        /// <summary>Connects to OBS unless already connected; null means connected.</summary>
        private ObsSyncReport ConnectObsForScripture()
        {
            // Already connected also returns null, the same as a successful connect.
            if (isConnected && obs != null && obs.IsConnected)
            {
                return null;
            }

            return ConnectObsForStreaming();
        }

        /// <summary>
        /// Connects to an OBS that is already running. The connection waits out its timeout in a
        /// task, so an unreachable OBS never freezes the window.
        /// </summary>
        private void TryConnectObsWhenAlreadyRunning()
        {
            // Returns at once in sample mode, when already connected, or when no OBS process is
            // found.
            if (_screenSample)
            {
                return;
            }

            if (isConnected && obs != null && obs.IsConnected)
            {
                return;
            }

            if (!ObsStreamSync.IsProcessRunning())
            {
                return;
            }

            // The connect runs on a pool thread and is not awaited; any failure is logged there.
            Task.Run(() =>
            {
                try
                {
                    ConnectObsForScripture();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not connect to OBS for scripture.", ex);
                }
            });
        }
    }
}
