/*
 * Runs the single Live Stream window, which hides instead of closing so the same instance can be
 * shown again. The operator rows show or hide by the chosen presentation software. They take their
 * pause, last-switch and warning state from the OBS scene watch service and the saved scene plan.
 * The start/stop button moves through StreamTogglePhase values, and the OBS calls run on
 * background tasks whose results come back through RunOnUi. The OBS client and its connected flag
 * are shared between threads under _obsClientGate, and TrySyncOpenConnection reuses them.
 * Presenter programs and PowerPoint decks are started here, and each deck window is placed by
 * finding a visible window whose title holds the deck's name.
 */
using PrineZo.UI;

namespace PrineZo;

public partial class FormLiveStream : Form
{
    /// <summary>
    /// Created once, when the type is first used; other code reaches the window through this
    /// property or TryGetOpen.
    /// </summary>
    public static FormLiveStream Instance { get; } = new FormLiveStream();
    /// <summary>
    /// While set, PaintObsSceneOperator returns at once and leaves every operator control as it is.
    /// </summary>
    private bool _screenshotPresentation;
    private static FormLiveStream _instance => Instance;
    // Presentation choice list and its shown state.
    private bool _fillingPresentation, _listeningPresentation, _refreshingInstall, _forcePresentationMissing;
    /// <summary>
    /// _shownPresentation is the name the click handlers compare against to choose the setup form
    /// and whether the open button turns into a close button.
    /// </summary>
    private string _presentationChoice = string.Empty, _shownPresentation = string.Empty, _forcedMissingCode = string.Empty;
    private string? _externalPresenterChoice;
    /// <summary>
    /// Set only when a presenter other than the one with the close-button swap starts;
    /// PresenterStepDone reads it.
    /// </summary>
    private bool _externalPresenterOpened;
    /// <summary>
    /// Starts at Start; SetStreamPhase is the only place here that changes it, so caption and
    /// enabled state follow it.
    /// </summary>
    private StreamTogglePhase _streamPhase = StreamTogglePhase.Start;
    private Size _designedClientSize;
    private bool _designedClientSizeReady;
    private bool _screenSample;
    /// <summary>
    /// These two fields belong together: ReleaseLivePowerPoint clears both and releases the COM
    /// object on the STA thread that made it.
    /// </summary>
    private PowerPointSta? _livePowerPointSta;
    private Microsoft.Office.Interop.PowerPoint.Application? _livePowerPointApp;
    // Scripture on OBS: the passage, its slides and what is on screen.
    private bool _fillingLiveTranslation, _fillingSlideLimit;
    private bool _sermonReady;
    private string _sermonReference = string.Empty, _sermonWords = string.Empty, _sermonAbbreviation = string.Empty;
    private string _obsWords = string.Empty, _obsReference = string.Empty, _obsAbbreviation = string.Empty, _obsNote = string.Empty;
    private bool _obsSermonVerse, _obsPassageOpen, _obsOnScreen, _obsSceneSwitched;
    private List<string> _obsWordSlides = new(), _obsSlides = new();
    private int _obsSlideIndex, _obsShownIndex = -1, _obsJob;
    private string _obsReturnScene = string.Empty;
    /// <summary>
    /// Guards reads and writes of obs and isConnected, because background tasks and UI handlers
    /// both touch them.
    /// </summary>
    private readonly object _obsClientGate = new();
    // The OBS connection the stream steps share.
    private OBSWebsocketDotNet.OBSWebsocket? obs;
    private bool isConnected;

    /// <summary>
    /// Paints the OBS pause button, paused badge, last-switch line and warning, then the
    /// service-order row and layout. If plan is null, autoEnabled and paused are both false and the
    /// button is disabled. The last-switch line then falls back to the auto-off text.
    /// </summary>
    private void PaintObsSceneOperator(ObsSceneLinkStatus status, ObsScenePlan plan)
    {
        if (_screenshotPresentation)
        {
            return;
        }

        // When the chosen software has no pause, the whole row is hidden and its text cleared. The
        // service-order row and layout are still repainted so they follow the same choice.
        if (!PresentationOperatorVisibility.ShowsPause(PresentationSoftware.Current))
        {
            ButtonPauseObsScenes.Visible = false;
            PanelPauseObsRow.Visible = false;
            ButtonPauseObsScenes.Enabled = false;
            LabelObsScenePaused.Visible = false;
            LabelObsSceneWarning.Visible = false;
            LabelObsSceneLastSwitch.Visible = false;
            LabelObsSceneLastSwitch.Text = string.Empty;
            PaintServiceOrderPause();
            LayoutPresentationOperator();
            return;
        }

        ButtonPauseObsScenes.Visible = true;
        PanelPauseObsRow.Visible = true;
        var autoEnabled = plan != null && plan.AutoSwitch;
        // Paused counts only while auto-switching is on. With no live status it falls back to the
        // watch service's own flag.
        var paused = autoEnabled && (status?.Paused ?? ObsSceneWatchService.Instance.Paused);
        ButtonPauseObsScenes.Enabled = autoEnabled;
        ButtonPauseObsScenes.Text = paused
            ? Strings.LiveStream_ButtonResumeObsScenes_Text
            : Strings.LiveStream_ButtonPauseObsScenes_Text;
        LorleVelToolTips.Set(ButtonPauseObsScenes,
            paused ? "LiveStream_ButtonResumeObsScenes_ToolTip" : "LiveStream_ButtonPauseObsScenes_ToolTip", true);
        LabelObsScenePaused.Visible = PresentationOperatorVisibility.ShowsPausedBadge(PresentationSoftware.Current, paused);
        LabelObsScenePaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;

        LabelObsSceneLastSwitch.Visible = true;
        // The live status's last switch is preferred; the plan's saved one is used only when the
        // status has none.
        var sceneSwitch = status?.LastSwitch ?? plan?.LastSwitch;
        LabelObsSceneLastSwitch.Text = ObsSceneSwitchText.Line(sceneSwitch, Strings.LiveStream_ObsSceneLastFormat,
            autoEnabled ? Strings.LiveStream_ObsSceneLastNone : Strings.LiveStream_ObsSceneAutoOff);

        var warning = "";
        // Warnings appear only after a link attempt with auto-switching on. A wrong password wins
        // over link-down messages. If both links are down the combined text is used, otherwise the
        // one that is down is named.
        if (autoEnabled && status != null && status.Attempted)
        {
            var pro = status.ProPresenter == ObsSceneLink.Down;
            var obs = status.Obs == ObsSceneLink.Down;
            if (status.WrongPassword)
            {
                warning = Strings.LiveStream_ObsSceneWarningPassword;
            }
            else if (pro && obs)
            {
                warning = Strings.LiveStream_ObsSceneWarningBoth;
            }
            else if (pro)
            {
                warning = Strings.LiveStream_ObsSceneWarningProPresenter;
            }
            else if (obs)
            {
                warning = Strings.LiveStream_ObsSceneWarningObs;
            }
        }

        LabelObsSceneWarning.Text = warning;
        // Shown only when the text is non-empty and the chosen software allows a warning.
        LabelObsSceneWarning.Visible = PresentationOperatorVisibility.ShowsWarning(PresentationSoftware.Current, warning.Length > 0);
        PaintServiceOrderPause();
        LayoutPresentationOperator();
    }

    /// <summary>Repaints the OBS scene operator row from the watch service's live status and the saved plan.</summary>
    private void RefreshObsSceneOperator() => PaintObsSceneOperator(ObsSceneWatchService.Instance.Status, ObsScenePlanStore.Load());

    /// <summary>Paints the service-order pause row like the OBS one: shown when the chosen software
    /// has a pause, enabled only while ProPresenter's service order is on.</summary>
    private void PaintServiceOrderPause()
    {
        bool shows = PresentationOperatorVisibility.ShowsPause(PresentationSoftware.Current);
        bool enabled = shows && ProPresenterSettings.ServiceOrderEnabled;
        // Paused requires the row to be enabled. With the service order off, a paused advance
        // service still shows the pause caption, no badge and the unavailable tooltip.
        bool paused = enabled && ServiceOrderAdvanceService.Instance.Paused;
        ButtonPauseServiceOrder.Visible = shows;
        PanelPauseServiceRow.Visible = shows;
        ButtonPauseServiceOrder.Enabled = enabled;
        ButtonPauseServiceOrder.Text = paused
            ? Strings.LiveStream_ButtonResumeServiceOrder_Text
            : Strings.LiveStream_ButtonPauseServiceOrder_Text;
        // The unavailable tooltip is checked first, so a disabled button never shows the pause or
        // resume tip.
        LorleVelToolTips.Set(ButtonPauseServiceOrder, !enabled ? "LiveStream_ButtonPauseServiceOrderUnavailable_ToolTip"
            : paused ? "LiveStream_ButtonResumeServiceOrder_ToolTip" : "LiveStream_ButtonPauseServiceOrder_ToolTip", true);
        LabelServiceOrderPaused.Visible = paused;
    }

    /// <summary>The presenter step is done once the external presenter was opened, or OpenLP is open
    /// (its button then reads as the close button).</summary>
    private bool PresenterStepDone() => _externalPresenterOpened || ButtonOpenOpenLP.Text == Strings.LiveStream_CloseOpenLp;

    /// <summary>The Live Stream window, when it is open (created and not disposed).</summary>
    public static bool TryGetOpen(out FormLiveStream live)
    {
        live = Instance;
        // Requires a live handle as well as no disposal, so the eagerly made instance does not
        // count as open before its handle exists.
        return !live.IsDisposed && live.IsHandleCreated;
    }

    /// <summary>Shows an OBS stream-settings sync result under the stream steps.</summary>
    internal void ShowObsSyncStatus(ObsSyncReport report) => ObsStreamSync.ApplyLabel(LabelObsSyncStatus, report);

    /// <summary>Applies the stream settings through the OBS connection the open Live Stream window
    /// already holds; false when there is none, so the caller opens its own.</summary>
    public static bool TrySyncOpenConnection()
    {
        if (!TryGetOpen(out FormLiveStream live))
        {
            return false;
        }

        OBSWebsocketDotNet.OBSWebsocket? held;
        lock (live._obsClientGate)
        {
            // A snapshot under the gate. It needs the flag, a client and the library's own
            // IsConnected, so a client whose link dropped is not reused.
            held = live.isConnected && live.obs != null && live.obs.IsConnected ? live.obs : null;
        }

        if (held == null)
        {
            return false;
        }

        // Returns true before the sync finishes. The report is posted back through RunOnUi, which
        // drops it if the window is gone by then.
        _ = Task.Run(() =>
        {
            ObsSyncReport report = ObsStreamSync.Apply(held);
            live.RunOnUi(() => live.ShowObsSyncStatus(report));
        });
        return true;
    }

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>Opens this window's OBS connection and keeps it; null when it is open, else the
    /// report saying why it could not be opened.</summary>
    private ObsSyncReport ConnectObsForStreaming()
    {
        // A new client on each call. The event is set by Connected, or by Disconnected only when
        // the link never opened, so a refused connection ends the wait before the four seconds.
        var client = new OBSWebsocketDotNet.OBSWebsocket();
        using var connected = new ManualResetEventSlim(false);
        int opened = 0, closeCode = -1;
        client.Connected += (_, _) => { Interlocked.Exchange(ref opened, 1); connected.Set(); };
        client.Disconnected += (_, info) =>
        {
            Interlocked.Exchange(ref closeCode, (int)info.ObsCloseCode);
            isConnected = false;
            if (Volatile.Read(ref opened) == 0) connected.Set();
        };
        try
        {
            ObsWebSocketConnect.Connect(client, ObsWebSocketSettings.Url(), ObsStreamSync.WebSocketPassword() ?? "");
            // Timing out, a disconnect before opening, or a client not reporting connected all
            // fail. Only close code 4009 is reported as a wrong password; any other failure is
            // reported as unavailable.
            if (!connected.Wait(TimeSpan.FromSeconds(4)) || Volatile.Read(ref opened) == 0 || !client.IsConnected)
            {
                return closeCode == 4009 ? ObsStreamSync.WrongPassword() : ObsStreamSync.Unavailable();
            }
        }
        catch (Exception ex)
        {
            return ObsStreamSync.FromConnectException(ex);
        }

        // The client is published to the shared fields only after it has connected.
        lock (_obsClientGate)
        {
            obs = client;
            isConnected = true;
        }
        return null;
    }

    /// <summary>Lets go of the PowerPoint instance this window opened and ends its STA thread.</summary>
    private void ReleaseLivePowerPoint()
    {
        // The fields are cleared first, so later calls see no instance even while the release is
        // still queued on the STA thread.
        var app = _livePowerPointApp;
        var sta = _livePowerPointSta;
        _livePowerPointApp = null;
        _livePowerPointSta = null;
        if (app != null && sta != null)
        {
            // The COM reference is released on the thread that made it.
            _ = sta.InvokeAsync(() => System.Runtime.InteropServices.Marshal.ReleaseComObject(app));
        }
        sta?.Dispose();
    }

    /// <summary>Saves the latest deck emails of one mailbox into the deck folders, showing progress
    /// in the open-PowerPoints box. The IMAP server is the church's Forms mailbox server.</summary>
    private async Task DownloadLatestPowerPointsFromEmailAsync(string address, string password, LiveStreamMailboxRole role)
    {
        // The IMAP host and port come from the active church's login.
        var server = FormsMailboxLogin.ForActiveChurch();
        // The download is limited to 60 seconds and cannot be cancelled. Each progress line is
        // written to the open-PowerPoints box on the UI thread.
        LiveStreamDeckDownloadOutcome result = await LiveStreamDeckDownload.DownloadAsync(server.Host, server.Port, address, password,
            TimeSpan.FromSeconds(60), text => RunOnUi(() => TextBoxOpenPowerPoints.Text = text), CancellationToken.None, role);
        if (result.Kind != LiveStreamDeckDownloadKind.Completed)
        {
            // The password is stripped from the detail before logging; a completed download logs
            // only when it has detail to report.
            SimpleFileLogger.LogWarning($"Open PowerPoints: {role} mailbox {address} download {result.Kind}: "
                + FormsMailboxLogin.WithoutSecret(result.Detail, password), null);
        }
        else if (result.Detail.Length > 0)
        {
            SimpleFileLogger.LogInfo($"Open PowerPoints: {role} mailbox {address}: {result.Detail}");
        }
    }

    private void ButtonLiveStreamClose_Click(object? sender, EventArgs e) => Close();

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The shared window only hides when the user closes it, so it can be shown again.
        if (!OwnedDialog.HideOnUserClose(this, Instance, e)) base.OnFormClosing(e);
    }

    /// <summary>Shows the Live Stream window's help: OBS scene switching and the service order.</summary>
    private void ButtonLiveStreamHelp_Click(object? sender, EventArgs e) =>
        HelpForms.FormGeneralHelp.Show(this, Text, Strings.LiveStream_ObsSceneHelp + Environment.NewLine + Environment.NewLine + Strings.LiveStream_ServiceOrderHelp);

    private void ButtonProPresenterSetup_Click(object? sender, EventArgs e)
    {
        // The button reads FreeShow Setup while FreeShow is the shown choice (ApplyPresentationChrome).
        if (_shownPresentation == "FreeShow") FormFreeShowSetup.Open();
        else FormProPresenterSetup.Open();
        // Repaints from a freshly loaded plan once the setup form's Open call returns.
        RefreshObsSceneOperator();
    }

    /// <summary>Pauses automatic OBS scene switching, or resumes it when paused.</summary>
    private void ButtonPauseObsScenes_Click(object? sender, EventArgs e)
    {
        // Toggles from the current flag, then repaints so the caption, badge and tooltip match.
        if (ObsSceneWatchService.Instance.Paused) ObsSceneWatchService.Instance.Resume();
        else ObsSceneWatchService.Instance.Pause();
        RefreshObsSceneOperator();
    }

    /// <summary>Pauses ProPresenter's service-order advance, or resumes it when paused.</summary>
    private void ButtonPauseServiceOrder_Click(object? sender, EventArgs e)
    {
        if (ServiceOrderAdvanceService.Instance.Paused) ServiceOrderAdvanceService.Instance.Resume();
        else ServiceOrderAdvanceService.Instance.Pause();
        PaintServiceOrderPause();
    }

    /// <summary>Sends the active stream service's server and key to OBS in the background.</summary>
    private void ButtonSendStreamSettings_Click(object? sender, EventArgs e) => ObsStreamSync.RequestSync();

    /// <summary>START starts the OBS stream; once live the same button asks, then stops it.</summary>
    private async void ButtonStartStreaming_Click(object? sender, EventArgs e)
    {
        // A phase whose command is Ignore does nothing. ConfirmStop asks first, and any answer but
        // Yes leaves the phase unchanged.
        StreamToggleCommand command = StreamToggle.Command(_streamPhase);
        if (command == StreamToggleCommand.Ignore) return;
        if (command == StreamToggleCommand.ConfirmStop
            && OwnedDialog.ShowMessage(this, Strings.Get("LiveStream_ConfirmStopStream"), "Live Stream", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }

        bool starting = command == StreamToggleCommand.Start;
        string service = StreamProviders.DisplayName(StreamProviders.ActiveId());
        string appSettings = Strings.Get("ApplicationSettings_Form_Text"), streamTab = Strings.ApplicationSettings_TabPageStream_Text;
        // Credentials are checked only when starting. The settings tab key uses the provider id,
        // except that Mux maps to "MuxCom", giving "ApplicationSettings_TabPageMuxCom_Text".
        string blocker = starting ? StreamCredentialCheck.EmptyMessage(StreamCredentialCheck.Missing(StreamProviders.CurrentIngestUrl(), StreamProviders.CurrentStreamKey()),
            service, appSettings, streamTab, Strings.Get("ApplicationSettings_TabPage" + (StreamProviders.ActiveId() == StreamProviderIds.Mux ? "MuxCom" : StreamProviders.ActiveId()) + "_Text"),
            Strings.Get("LiveStream_StreamKeyEmpty"), Strings.Get("LiveStream_StreamServerEmpty"), Strings.Get("LiveStream_StreamServerAndKeyEmpty")) : "";
        if (blocker.Length > 0)
        {
            OwnedDialog.ShowMessage(this, blocker, "Live Stream", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The in-progress phase is set before the await, so the button caption and enabled state
        // change while OBS works.
        SetStreamPhase(starting ? StreamTogglePhase.Starting : StreamTogglePhase.Stopping);
        Exception? error = null;
        ObsSyncReport? notConnected = null;
        bool rejected = false;
        // Connecting, the start or stop request and the status read all run off the UI thread. Any
        // exception is kept for the message rather than thrown.
        await Task.Run(() =>
        {
            try
            {
                notConnected = ConnectObsForScripture();
                if (notConnected == null) obs!.SendRequest(starting ? "StartStream" : "StopStream");
                // When not connected, the && stops evaluation, so obs is not touched.
                rejected = notConnected == null && StreamToggle.StartWasRejected(starting, StreamToggle.FromStatus(obs!.GetStreamStatus().IsActive, false));
            }
            catch (Exception ex)
            {
                error = ex;
            }
        });
        // The window may have been disposed while the task ran; nothing is painted then.
        if (IsDisposed) return;
        if (notConnected != null) ShowObsSyncStatus(notConnected);
        // A thrown error, a failed connection or a rejected start is logged, and the phase goes
        // back through AfterStartFailed or AfterStopFailed. A failed connection shows the connect
        // message; the other failures show the start or stop message with the reason.
        if (error != null || notConnected != null || rejected)
        {
            SimpleFileLogger.LogWarning("Live Stream: OBS " + (starting ? "start" : "stop") + " failed: "
                + StreamToggle.FailureReason(error, notConnected?.Status), null);
            SetStreamPhase(starting ? StreamToggle.AfterStartFailed() : StreamToggle.AfterStopFailed());
            OwnedDialog.ShowMessage(this, notConnected != null
                ? StreamCredentialCheck.ConnectFailedMessage(service, appSettings, streamTab, Strings.Get("LiveStream_StreamConnectFailed"))
                : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get(starting ? "LiveStream_StreamStartFailed" : "LiveStream_StreamStopFailed"), StreamToggle.FailureReason(error, null)),
                "Live Stream", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The livestream alert is queued only after a start that succeeded.
        if (starting) ChurchAlertStore.TryQueueLivestream();
        SetStreamPhase(starting ? StreamTogglePhase.Stop : StreamTogglePhase.Start);
    }

    private void SetStreamPhase(StreamTogglePhase phase)
    {
        _streamPhase = phase;
        ButtonStartStreaming.Text = StreamToggle.Caption(phase, Strings.LiveStream_ButtonStartStreaming_Text,
            Strings.Get("LiveStream_StreamStarting"), Strings.LiveStream_ButtonStopStreaming_Text, Strings.Get("LiveStream_StreamStopping"));
        // Enabling follows the phase's description; ApplyStepGates then updates the other steps
        // for the new phase.
        ButtonStartStreaming.Enabled = StreamToggle.Describe(phase).Enabled;
        ApplyStepGates();
    }

    /// <summary>Starts a program from its own folder; false when the path is empty or missing.</summary>
    private static bool StartProgram(string? path)
    {
        // Nothing is started for a blank or non-existent path.
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return false;
        // Started through the shell with the program's folder as working directory. The returned
        // Process, or null, is disposed at once because it is not tracked.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path)
        {
            UseShellExecute = true,
            WorkingDirectory = Path.GetDirectoryName(path) ?? string.Empty,
        })?.Dispose();
        return true;
    }

    /// <summary>Opens the chosen presentation program. OpenLP's button then becomes its close button.</summary>
    private void ButtonOpenOpenLP_Click(object? sender, EventArgs e)
    {
        bool openLp = _shownPresentation == "OpenLP";
        // The saved OpenLpPath is passed along for FindExecutable to use when finding the program.
        string? path = PresentationLauncher.FindExecutable(_shownPresentation, Properties.Settings.Default.OpenLpPath);
        if (!StartProgram(path))
        {
            SimpleFileLogger.LogWarning($"Live Stream: {_shownPresentation} could not be started from '{path}'.", null);
            // When the program cannot be started, it is logged and the install notice for that
            // choice is shown instead.
            ApplyPresentationInstallNotice(_shownPresentation);
            return;
        }

        // The Click handler is swapped so the same button closes the program, and its caption is
        // what PresenterStepDone checks. ButtonCloseOpenLP_Click swaps it back through
        // RestoreOpenClick.
        if (openLp)
        {
            ButtonOpenOpenLP.Text = Strings.LiveStream_CloseOpenLp;
            ButtonOpenOpenLP.Click -= ButtonOpenOpenLP_Click;
            ButtonOpenOpenLP.Click += ButtonCloseOpenLP_Click;
        }
        else
        {
            _externalPresenterOpened = true;
        }
        ApplyStepGates();
    }

    /// <summary>Asks OpenLP to close and gives the button back its open caption and handler.</summary>
    private void ButtonCloseOpenLP_Click(object? sender, EventArgs e)
    {
        // CloseMainWindow only asks each matching process to close; each Process object is
        // disposed after the request.
        foreach (var process in System.Diagnostics.Process.GetProcessesByName("OpenLP"))
        {
            using (process) process.CloseMainWindow();
        }
        ButtonOpenOpenLP.Text = Strings.LiveStream_ButtonOpenOpenLP_Text;
        RestoreOpenClick();
        ApplyStepGates();
    }

    /// <summary>Starts OBS Studio unless it runs already, then opens this window's OBS link.</summary>
    private void ButtonObsStudio_Click(object? sender, EventArgs e)
    {
        // OBS is started only when it is not already running. A failed start shows the unavailable
        // report without trying to connect.
        if (!ObsStreamSync.IsProcessRunning() && !StartProgram(Properties.Settings.Default.ObsStudioPath))
        {
            ShowObsSyncStatus(ObsStreamSync.Unavailable());
            return;
        }
        // Connects off the UI thread; the report and step gates are applied back on it.
        _ = Task.Run(() =>
        {
            ObsSyncReport? report = ConnectObsForScripture();
            RunOnUi(() =>
            {
                if (report != null) ShowObsSyncStatus(report);
                ApplyStepGates();
            });
        });
    }

    /// <summary>
    /// Window search and placement used by OpenPowerPointDeckAsync.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);
    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int maxCount);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool IsWindowVisible(IntPtr hWnd);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

    /// <summary>Starts PowerPoint through Interop on the STA thread; when Interop is refused the
    /// decks are opened through the shell instead (App is then null).</summary>
    private static async Task<PowerPointStart> AcquireLiveStreamPowerPointAsync(PowerPointSta sta, Func<bool> freshStart)
    {
        // The STA thread must be ready before COM work is posted to it, and Application is created
        // on that thread.
        await sta.Ready;
        try
        {
            var app = await sta.InvokeAsync(() => new Microsoft.Office.Interop.PowerPoint.Application());
            return new PowerPointStart(app, false);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Open PowerPoints: PowerPoint could not be started through Interop"
                + (freshStart() ? "" : " (reused start)") + "; the shell opens the decks.", ex);
            // The shell flag is true with a null app; OpenPowerPointDeckAsync checks both and then
            // uses the shell.
            return new PowerPointStart(null!, true);
        }
    }

    /// <summary>Opens one deck and places its window; the window handle, or zero when no window
    /// with the deck's name appeared within 30 seconds.</summary>
    private async Task<IntPtr> OpenPowerPointDeckAsync(PowerPointSta sta, Microsoft.Office.Interop.PowerPoint.Application app,
        string file, int x, int y, int width, int height, int order, bool shellLaunched, Action stillStarting)
    {
        // A missing file gives zero without launching anything.
        if (string.IsNullOrEmpty(file) || !File.Exists(file)) return IntPtr.Zero;
        try
        {
            if (shellLaunched || app == null)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true })?.Dispose();
            }
            else
            {
                // Opened not read-only, not untitled and with a window, so a visible window can be
                // found by title.
                await sta.InvokeAsync(() => app.Presentations.Open(file, Microsoft.Office.Core.MsoTriState.msoFalse,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue));
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning($"Open PowerPoints: deck {order} could not be opened: {Path.GetFileName(file)}", ex);
            return IntPtr.Zero;
        }

        // Matching is a case-insensitive substring of a visible top-level window's title, and
        // enumeration stops at the first match. For "Sunday.pptx" the title is "Sunday", so a
        // window titled "Sunday - PowerPoint" matches.
        string title = Path.GetFileNameWithoutExtension(file);
        // Up to 30 searches one second apart; stillStarting is called after each miss.
        for (int second = 0; second < 30; second++)
        {
            IntPtr found = IntPtr.Zero;
            EnumWindows((hWnd, _) =>
            {
                var text = new System.Text.StringBuilder(512);
                GetWindowText(hWnd, text, text.Capacity);
                if (IsWindowVisible(hWnd) && text.ToString().Contains(title, StringComparison.OrdinalIgnoreCase))
                {
                    found = hWnd;
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            if (found != IntPtr.Zero)
            {
                MoveWindow(found, x, y, width, height, true);
                return found;
            }
            stillStarting();
            await Task.Delay(1000);
        }
        return IntPtr.Zero;
    }

    /// <summary>Runs an action on the UI thread, unless the form is already gone.</summary>
    private void RunOnUi(Action action)
    {
        // Actions posted after disposal are dropped. From another thread, BeginInvoke queues the
        // action without waiting for it.
        if (IsDisposed || Disposing) return;
        if (InvokeRequired) BeginInvoke(action);
        else action();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        if (disposing)
        {
            // The WebView2 control is detached only during a managed dispose.
            WebView2Release.Detach(WebView2LiveStream);
        }

        // Unsubscribed on every call, so the shared setting event no longer reaches this instance.
        PresentationSoftware.Changed -= OnPresentationSettingChanged;
        base.Dispose(disposing);
    }
}
