namespace PrineZo;

/// <summary>FormLiveStream's construction, the static calls other windows make on it, and the
/// monitor / website / save-to-website buttons.</summary>
public partial class FormLiveStream
{
    /// <summary>Set by a screenshot step: the shared Live Stream window stays hidden while the
    /// screenshot session is open, so a sample window is not joined by the live one.</summary>
    private static bool _hiddenForScreenshot;

    public FormLiveStream() : this(false)
    {
    }

    /// <summary>A screen sample shows the window with sample content and sends nothing to OBS,
    /// ProPresenter or the clipboard.</summary>
    public FormLiveStream(bool screenSample)
    {
        _screenSample = screenSample;
        InitializeComponent();

        ScriptureListen.ShowRequested += SendScripture;
        ScriptureListen.PrepareSermon += PrepareSermonVerse;
        ButtonScripturePrevious.Click += (_, _) => MoveScriptureSlide(-1);
        ButtonScriptureNext.Click += (_, _) => MoveScriptureSlide(1);
        ButtonScriptureHide.Click += (_, _) => HideScriptureFromObs();
        ButtonShowNextService.Click += (_, _) => ShowNextServiceItem();
        ComboScriptureLiveTranslation.SelectedIndexChanged += (_, _) => OnLiveTranslationChanged();
        NumberScriptureSlideCharacters.ValueChanged += (_, _) => OnSlideCharactersChanged();
        TextScriptureObsScene.Leave += (_, _) => RememberObsNames();
        TextScriptureObsSource.Leave += (_, _) => RememberObsNames();
        ComboBoxActiveStreamProvider.SelectedIndexChanged += ComboBoxActiveStreamProvider_SelectedIndexChanged;

        RememberClientSize();
        FillPresentationSoftware();
        FillStreamServices();
        RefreshObsNameBoxes();
        FillScriptureObsChoices();
        ScriptureListen.StartLive(screenSample);
        RefreshObsSceneOperator();
        ApplyStepGates();
        Shown += (_, _) => { FitStreamPage(); TryConnectObsWhenAlreadyRunning(); };
        if (screenSample)
        {
            ShowSampleStream();
        }
    }

    /// <summary>Shows the stored slide length and translation without saving them again.</summary>
    private void FillScriptureObsChoices()
    {
        _fillingSlideLimit = true;
        NumberScriptureSlideCharacters.Value = ScriptureObsShow.SlideLimit();
        _fillingSlideLimit = false;

        _fillingLiveTranslation = true;
        string translation = ScriptureObsShow.Translation();
        for (int i = 0; i < ComboScriptureLiveTranslation.Items.Count; i++)
        {
            if (string.Equals(ComboScriptureLiveTranslation.Items[i]?.ToString(), translation, StringComparison.OrdinalIgnoreCase))
            {
                ComboScriptureLiveTranslation.SelectedIndex = i;
                break;
            }
        }
        _fillingLiveTranslation = false;
    }

    /// <summary>A separate sample copy for the screen check, closed for real when done.</summary>
    public static FormLiveStream OpenForScreenCheck() => new FormLiveStream(true);

    /// <summary>Hides the shared Live Stream window for the rest of the screenshot session.</summary>
    public static void KeepHiddenForScreenshot()
    {
        _hiddenForScreenshot = true;
        if (TryGetOpen(out FormLiveStream live) && live.Visible)
        {
            live.Hide();
        }
    }

    protected override void SetVisibleCore(bool value)
    {
        // The hold ends with the screenshot session that asked for it.
        if (!FormManualScreenshotCapture.IsSessionOpen)
        {
            _hiddenForScreenshot = false;
        }
        else if (value && _hiddenForScreenshot && !_screenSample)
        {
            value = false;
        }
        base.SetVisibleCore(value);
    }

    /// <summary>Refills the open Live Stream window's stream service list after App Settings
    /// changed the enabled or active services.</summary>
    public static void RefreshOpenStreamServiceCombo()
    {
        if (TryGetOpen(out FormLiveStream live))
        {
            live.RunOnUi(live.FillStreamServices);
        }
    }

    /// <summary>Drops the open window's OBS link, made with the old password, and connects
    /// again with the password just saved.</summary>
    public static void ReconnectAfterPasswordSave()
    {
        if (!TryGetOpen(out FormLiveStream live) || live._screenSample)
        {
            return;
        }

        OBSWebsocketDotNet.OBSWebsocket? held;
        lock (live._obsClientGate)
        {
            held = live.obs;
            live.obs = null;
            live.isConnected = false;
        }

        if (held == null)
        {
            return;
        }

        _ = Task.Run(() =>
        {
            try
            {
                if (held.IsConnected) held.Disconnect();
                ObsSyncReport? report = live.ConnectObsForStreaming();
                live.RunOnUi(() =>
                {
                    if (report != null) live.ShowObsSyncStatus(report);
                    live.ApplyStepGates();
                });
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Live Stream: could not reconnect to OBS after the password was saved.", ex);
            }
        });
    }

    /// <summary>Fills the stream service list with the enabled services and selects the active one.</summary>
    private void FillStreamServices()
    {
        IReadOnlyList<string> enabled = StreamProviders.Enabled();
        string activeId = StreamProviders.ActiveId();
        _fillingStreamServices = true;
        try
        {
            ComboBoxActiveStreamProvider.Items.Clear();
            foreach (string id in enabled)
            {
                ComboBoxActiveStreamProvider.Items.Add(new StreamProviderChoice(id, StreamProviders.DisplayName(id)));
                if (id == activeId)
                {
                    ComboBoxActiveStreamProvider.SelectedIndex = ComboBoxActiveStreamProvider.Items.Count - 1;
                }
            }
            ComboBoxActiveStreamProvider.Enabled = !StreamProviders.ActiveChoiceIsLocked(enabled);
        }
        finally
        {
            _fillingStreamServices = false;
        }
    }

    private bool _fillingStreamServices;

    private void ComboBoxActiveStreamProvider_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (_fillingStreamServices || _screenSample || ComboBoxActiveStreamProvider.SelectedItem is not StreamProviderChoice choice)
        {
            return;
        }

        StreamProviders.SaveActive(choice.Id);
        ObsStreamSync.RequestSync();
    }

    /// <summary>Shows the active stream service's watch page in the preview.</summary>
    private void ButtonMonitorStream_Click(object? sender, EventArgs e)
    {
        string url = StreamProviders.CurrentWatchUrl();
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri? watch))
        {
            SimpleFileLogger.LogWarning("Live Stream: the active stream service has no watch address to monitor.", null);
            return;
        }
        WebView2LiveStream.Source = watch;
    }

    /// <summary>Opens the church website, where the live stream is shown, in the browser.</summary>
    private void ButtonWebsiteLiveStream_Click(object? sender, EventArgs e)
    {
        string site = Properties.Settings.Default.MinistryWebsite;
        if (!Uri.TryCreate(site, UriKind.Absolute, out _))
        {
            SimpleFileLogger.LogWarning($"Live Stream: the ministry website '{site}' is not a web address.", null);
            return;
        }
        ChurchFeatureSetup.OpenVendorSite(site);
    }

    /// <summary>Opens the window that saves the stream as a sermon on the church website.</summary>
    private void ButtonSaveStreamToWebsite_Click(object? sender, EventArgs e)
    {
        FormSaveStreamToJetEngine save = FormSaveStreamToJetEngine.Instance();
        if (save.Visible)
        {
            save.Activate();
            return;
        }
        save.Show(this);
    }
}
