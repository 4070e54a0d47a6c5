using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Wave;
using PiperSharp;
using PiperSharp.Models;
using System.Configuration;

namespace PrineZo
{
    public partial class FormVoiceSupport : Form
    {
        private PiperProvider? _piperProvider;

        public bool VoiceEnabled = false;

        private const int DesignedClientWidth = 1168;
        private const int DesignedClientHeight = 508;

        /// <summary>
        /// True while the engine and voice lists are being filled or set, so their change
        /// events do not save what is only being shown.
        /// </summary>
        private bool _showingEngines = false;

        private bool InitializationComplete = false;

        private IWavePlayer? _currentWaveOut;
        private SoundScreen _soundScreen;
        private bool _soundScreenFromSpeakOut;
        private int _utterance;
        private CancellationTokenSource? _speakCancel;
        private SpeechPcmQueue? _speechQueue;
        private WaveStream? _playbackReader;
        private bool _windowsSpeaking;

        public bool CanListen => VoiceEnabled == true && InitializationComplete == true;

        /// <summary>
        /// Capture only. Forces the missing-voice-program panel to show.
        /// </summary>
        public void ShowVoiceInterfaceForCapture()
        {
            this._forceMissingVoicePanel = true;
            this.ShowMissingVoiceProgram(true);
        }

        /// <summary>
        /// Capture only. Grows the window so every visible control on the body fits,
        /// then lays it out and repaints it.
        /// </summary>
        public void FitCaptureWindow()
        {
            if (IsDisposed == true)
            {
                return;
            }

            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            const int _logicalWidth = DesignedClientWidth;
            const int _logicalHeight = DesignedClientHeight;

            int _width = LogicalToDeviceUnits(_logicalWidth);
            int _height = LogicalToDeviceUnits(_logicalHeight);

            foreach (Control _child in PanelBody.Controls)
            {
                if (_child.Visible == false)
                {
                    continue;
                }

                // The width grows to each visible child's right edge plus 16. The height grows to
                // the header, the child's bottom, a 12-unit gap and the bottom bar. All of these
                // are device units.
                if (_child.Right + LogicalToDeviceUnits(16) > _width)
                {
                    _width = _child.Right + LogicalToDeviceUnits(16);
                }

                int _needed = RockHeaderBar.Height + _child.Bottom + LogicalToDeviceUnits(12) + RockBottomBar.Height;

                if (_needed > _height)
                {
                    _height = _needed;
                }
            }

            // The window only grows. A larger size set elsewhere is kept.
            if (ClientSize.Width < _width || ClientSize.Height < _height)
            {
                ClientSize = new Size(Math.Max(ClientSize.Width, _width), Math.Max(ClientSize.Height, _height));
            }

            PerformLayout();
            Refresh();
        }

        #region Enable / Disable Voice Support
        public void ToggleVoiceSupport()
        {
            VoiceEnabled = !VoiceEnabled;
            ShowVoiceState();

            if (VoiceEnabled == true)
            {
                Say(Strings.Gen_Voice_Enabled);
            }
        }

        public void ShowVoiceState()
        {
            if (IsDisposed == true)
            {
                return;
            }

            ButtonToggleVoiceSupport.Text = VoiceEnabled == true
                ? Strings.Get("VoiceSupport_ButtonToggleVoiceSupport_Disable_Text")
                : Strings.VoiceSupport_ButtonToggleVoiceSupport_Text;
        }

        #region Module Help

        private void ButtonEnableVoice_Click(object sender, EventArgs e)
        {
            ToggleVoiceSupport();
        }

        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            // Line endings are first turned into LF and then all into CRLF. So a mix of CRLF and
            // bare LF never ends up doubled as CR CR LF.
            string _helpText = Strings.Get("VoiceSupport_HelpText")
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace("\n", "\r\n", StringComparison.Ordinal);

            HelpForms.FormGeneralHelp.Show(this,
                Strings.Get("VoiceSupport_HelpTitle_Text"),
                _helpText,
                "Voice Interface");
        }
        #endregion

        public static FormVoiceSupport Instance
        {
            get
            {
                // A new form is built once the previous one has been disposed. The static handlers
                // it adds in its constructor come with it.
                if (_instance == null || _instance.IsDisposed == true)
                {
                    _instance = new FormVoiceSupport();
                }

                return _instance;
            }
        }

        public string SelectedVoice = string.Empty;
        string _priorSaying = string.Empty;

        /// <summary>
        /// The title to put back once the sample panel has been dismissed.
        /// </summary>
        string _titleBeforeMissingSample = string.Empty;

        /// <summary>
        /// Where downloaded voices are kept, under the user's local application data, so
        /// the program's own folder is never written to.
        /// </summary>
        static readonly string downloadedVoicesDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "PrineZo", "Voices");

        static readonly System.Threading.SemaphoreSlim PiperLookup = new(1, 1);

        /// <summary>
        /// Counts voice loads, so only the latest one may replace the provider.
        /// </summary>
        int _voiceLoadGeneration = 0;

        /// <summary>
        /// The instance is built when the type is first used. Instance makes a new one only after
        /// this one has been disposed.
        /// </summary>
        static FormVoiceSupport _instance = new FormVoiceSupport();

        /// <summary>
        /// The voice program once it has been found, so it is looked for once rather than
        /// once for every notification.
        /// </summary>
        static VoiceProgramLocation.Probe? _foundPiper = null;

        /// <summary>
        /// Whether the odd answer about the voice program has been logged, so one that
        /// has gone wrong is written once rather than over and over.
        /// </summary>
        static int _piperMissLogged = 0;

        /// <summary>
        /// Capture only. Keeps the missing-voice-program panel showing whether or not the
        /// voice program is found.
        /// </summary>
        bool _forceMissingVoicePanel = false;

        /// <summary>
        /// True while the owner is downloading the voice program, so that two downloads
        /// are not started at once.
        /// </summary>
        bool _downloadVoiceRunning = false;

        /// <summary>
        /// Whether the owner has chosen Windows speech, rather than waiting for the
        /// voice program.
        /// </summary>
        bool _useWindowsVoice = false;

        /// <summary>
        /// The voices folder of the voice program delivered with the application, in
        /// whichever of its folders holds one.
        /// </summary>
        static string BundledVoicesDirectory()
        {
            // The first app folder that has a "voices" subfolder wins. When none has one, the path
            // under the first folder (or under the base directory, if no folders are listed) is
            // returned anyway, and callers then find no files there.
            foreach (string _folder in VoiceProgramLocation.AppPiperFolders())
            {
                string _voices = Path.Combine(_folder, "voices");

                if (Directory.Exists(_voices) == true)
                {
                    return _voices;
                }
            }

            IReadOnlyList<string> _folders = VoiceProgramLocation.AppPiperFolders();

            return _folders.Count == 0
                ? Path.Combine(AppContext.BaseDirectory, "piper", "voices")
                : Path.Combine(_folders[0], "voices");
        }

        /// <summary>
        /// Looks for the voice program, remembering it once found, so later calls do not
        /// look again.
        /// </summary>
        static async Task<VoiceProgramLocation.Probe> FindPiperAsync()
        {
            // One lookup at a time. Without this, calls from notifications and from the window
            // could probe the folders together and race on _foundPiper.
            await PiperLookup.WaitAsync().ConfigureAwait(false);

            try
            {
                // Only a successful find is cached. A miss is looked for again every time, so a
                // voice program copied in later is picked up without a restart.
                if (_foundPiper?.ExecutablePath != null)
                {
                    return _foundPiper.Value;
                }

                VoiceProgramLocation.Probe _found = VoiceProgramLocation.ProbeAppFolder();

                if (_found.ExecutablePath != null)
                {
                    _foundPiper = _found;
                }

                return _found;
            }
            finally
            {
                PiperLookup.Release();
            }
        }

        /// <summary>
        /// Shows or hides the panel that offers to download the voice program or use
        /// Windows speech. The window grows to hold the panel, and goes back to its
        /// designed height once the panel is hidden. Runs on the form's own thread.
        /// </summary>
        void ShowMissingVoiceProgram(bool missing)
        {
            if (IsDisposed == true)
            {
                return;
            }

            // Probe results can arrive on a pool thread after ConfigureAwait(false). The change is
            // marshalled to the form's thread before any control is touched.
            if (InvokeRequired == true)
            {
                BeginInvoke(new Action(() => ShowMissingVoiceProgram(missing)));
                return;
            }

            if (missing == true)
            {
                LabelVoiceProgramMissing.Text = Strings.VoiceSupport_LabelVoiceProgramMissing_Text;
                ButtonDownloadVoiceProgram.Text = Strings.VoiceSupport_ButtonDownloadVoiceProgram_Text;
                ButtonUseWindowsVoice.Text = Strings.VoiceSupport_ButtonUseWindowsVoice_Text;

                // Wide enough to read the panel and tall enough to hold it.
                int _needed = RockHeaderBar.Height
                    + PanelVoiceProgramMissing.Bottom
                    + LogicalToDeviceUnits(12)
                    + RockBottomBar.Height;

                int _wide = Math.Max(ClientSize.Width, PanelVoiceProgramMissing.Right + LogicalToDeviceUnits(16));

                if (ClientSize.Height < _needed || ClientSize.Width < _wide)
                {
                    ClientSize = new Size(_wide, Math.Max(ClientSize.Height, _needed));
                }
            }

            PanelVoiceProgramMissing.Visible = missing;

            // Back to the designed height once the panel is hidden.
            if (missing == false)
            {
                // Only the height goes back to the design. Any extra width from showing the panel
                // is kept.
                int _designedHeight = LogicalToDeviceUnits(DesignedClientHeight);

                if (ClientSize.Height > _designedHeight)
                {
                    ClientSize = new Size(ClientSize.Width, _designedHeight);
                }
            }
        }

        /// <summary>
        /// Re-checks the voice program after the owner may have copied it in, and shows
        /// the panel for downloading or choosing Windows speech only if there is still
        /// no voice program anywhere to use.
        /// </summary>
        async Task RefreshMissingVoiceProgramAsync()
        {
            // During a download the panel shows progress text. A refresh now would hide the panel,
            // or overwrite that text.
            if (_downloadVoiceRunning == true)
            {
                return;
            }

            if (_forceMissingVoicePanel == true)
            {
                ShowMissingVoiceProgram(true);
                return;
            }

            // During a capture session, or once Windows speech has been chosen, the panel stays
            // hidden, whether or not the program is found.
            if (FormManualScreenshotCapture.IsSessionOpen == true || _useWindowsVoice == true)
            {
                ShowMissingVoiceProgram(false);
                return;
            }

            VoiceProgramLocation.Probe _found = await FindPiperAsync();

            if (_found.ExecutablePath != null)
            {
                ShowMissingVoiceProgram(false);
                return;
            }

            LogPiperMiss(_found);
            ShowMissingVoiceProgram(true);
        }

        /// <summary>
        /// Logs the odd answer about the voice program, once, so one that has gone
        /// wrong is not logged over and over.
        /// </summary>
        static void LogPiperMiss(VoiceProgramLocation.Probe voiceProgram)
        {
            // Exchange sets the flag and returns what it was before. Only the first caller sees 0,
            // so the warning is written once per process, even across threads.
            if (Interlocked.Exchange(ref _piperMissLogged, 1) == 0)
            {
                SimpleFileLogger.WriteWarning(voiceProgram.LogMessage);
            }
        }

        async void DownloadVoiceProgram_Click(object sender, EventArgs e)
        {
            if (_downloadVoiceRunning == true)
            {
                return;
            }

            // The flag and the disabled buttons block a second click until the finally below. Both
            // buttons come back whether the download worked or not.
            _downloadVoiceRunning = true;
            ButtonDownloadVoiceProgram.Enabled = false;
            ButtonUseWindowsVoice.Enabled = false;
            LabelVoiceProgramMissing.Text = Strings.VoiceSupport_LabelVoiceProgramDownloading_Text;

            try
            {
                VoiceProgramLocation.Probe _found = await VoiceProgramDownload.InstallAsync();

                if (_found.ExecutablePath == null)
                {
                    SimpleFileLogger.WriteWarning(_found.LogMessage);
                    LabelVoiceProgramMissing.Text = Strings.VoiceSupport_LabelVoiceProgramDownloadFailed_Text;
                    return;
                }

                // The download's result is cached here, so later lookups skip the folder probe.
                _foundPiper = _found;
                _useWindowsVoice = false;
                ShowMissingVoiceProgram(false);

                string _voiceKey = ComboBoxVoiceType.SelectedItem?.ToString();

                if (string.IsNullOrEmpty(_voiceKey))
                {
                    _voiceKey = DefaultVoiceKey;
                }

                // This runs with announceFailures false, so a voice load failure after a good
                // download stays quiet and leaves SelectedVoice alone only when it throws. When it
                // returns false, SelectedVoice is still set.
                await LoadVoiceModelFromHuggingFace(_voiceKey, false);
                SelectedVoice = _voiceKey;
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.WriteWarning($"Voice support could not download the voice program. {_exc.Message}", _exc);
                LabelVoiceProgramMissing.Text = Strings.VoiceSupport_LabelVoiceProgramDownloadFailed_Text;
            }
            finally
            {
                _downloadVoiceRunning = false;
                ButtonDownloadVoiceProgram.Enabled = true;
                ButtonUseWindowsVoice.Enabled = true;
            }
        }

        void UseWindowsVoice_Click(object sender, EventArgs e)
        {
            try
            {
                // The engine is saved first. If saving throws, the flag and the panel are left as
                // they were.
                XaiApiKeyStore.SaveAnnouncementEngine("windows");
                _useWindowsVoice = true;
                ShowMissingVoiceProgram(false);

                VoiceEngineChoice.RaiseChanged(VoiceEngineKind.Annunciation);
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.WriteWarning($"Voice support could not switch to the Windows voice. {_exc.Message}", _exc);
            }
        }

        /// <summary>
        /// Capture only. Forces the missing-voice-program panel on, retitles the window
        /// for it, and brings the window forward.
        /// </summary>
        void ShowMissingVoiceProgramForScreenshot_Click(object sender, EventArgs e)
        {
            _forceMissingVoicePanel = true;

            // The first title is kept when this runs more than once, so the title put back on hide
            // is never the sample title.
            if (string.IsNullOrEmpty(_titleBeforeMissingSample) == true)
            {
                _titleBeforeMissingSample = Text;
            }

            Text = Strings.VoiceSupport_MissingWindow_Text;
            ShowMissingVoiceProgram(true);

            if (Visible == false)
            {
                Show();
            }

            BringToFront();
        }

        void VoiceSupport_VisibleChanged(object? sender, EventArgs e)
        {
            if (IsDisposed == true)
            {
                return;
            }

            if (Visible == true)
            {
                ShowEngineChoices();
                return;
            }

            // Hiding ends any forced panel and puts the saved title back, so the next showing
            // starts normal.
            _forceMissingVoicePanel = false;

            if (string.IsNullOrEmpty(_titleBeforeMissingSample) == false)
            {
                Text = _titleBeforeMissingSample;
                _titleBeforeMissingSample = string.Empty;
            }
        }
        #endregion

        public FormVoiceSupport()
        {
            InitializeComponent();
            FillEngineLists();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            UI.MicGlyph.ShowReady(ButtonListen);
            KeepRowButtonsApart();

            VoiceEngineChoice.Changed += VoiceEngineChoice_Changed;
            // Unsubscribes on dispose. Otherwise the static Changed event would keep a disposed
            // form alive and call into it.
            Disposed += (_, _) => VoiceEngineChoice.Changed -= VoiceEngineChoice_Changed;
            Activated += (_, _) => ShowEngineChoices();

            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Load += OnFormLoad;
            Shown += OnFormShown;
            VisibleChanged += VoiceSupport_VisibleChanged;
            FormClosing += Form_FormClosing;
        }

        async void OnFormLoad(object? sender, EventArgs e)
        {
            try
            {
                await PopulateVoiceTypesAsync();
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("Voice support could not list voices", _exc);
            }

            // The saved voice is only selected when the list holds it. Otherwise the default, or
            // the first entry chosen while populating, stays selected.
            var _savedVoice = PrineZo.Properties.Settings.Default.SelectedVoice;

            if (!string.IsNullOrEmpty(_savedVoice) && ComboBoxVoiceType.Items.Contains(_savedVoice))
            {
                ComboBoxVoiceType.SelectedItem = _savedVoice;
            }

            // The saved downloaded voice is loaded only when it is the announcement
            // engine and no capture session is open.
            if (FormManualScreenshotCapture.IsSessionOpen == false
                && _useWindowsVoice == false
                && AnnouncementEngines.Normalize(XaiApiKeyStore.ReadStoredAnnouncementEngine()) == "piper")
            {
                await LoadSavedPiperVoiceAsync(announceFailures: false);
            }
            else if (FormManualScreenshotCapture.IsSessionOpen == true && _forceMissingVoicePanel == false)
            {
                // A capture session that did not ask for the panel keeps it hidden.
                ShowMissingVoiceProgram(false);
            }

            // From here on, Say speaks and the voice boxes react to changes.
            InitializationComplete = true;
            ShowEngineChoices();
        }

        /// <summary>
        /// Keeps the listen button clear of the clear button, and lines the speak button
        /// up with it.
        /// </summary>
        private void KeepRowButtonsApart()
        {
            // Keeps a 12-unit gap before the clear button. The listen button is moved left (not
            // past the dictation panel plus 12) and then narrowed to end at that gap. For example,
            // with clear at 1032 and listen 220 wide, listen moves to 800 and ends at 1020.
            if (ButtonListen.Right > ButtonClear.Left - 12)
            {
                ButtonListen.AutoSize = false;
                ButtonListen.Left = Math.Max(PanelDictationEngine.Right + 12, ButtonClear.Left - 12 - ButtonListen.Width);
                ButtonListen.Width = ButtonClear.Left - 12 - ButtonListen.Left;
            }

            ButtonSpeak.Left = ButtonListen.Left;
        }

        async void OnFormShown(object? sender, EventArgs e)
        {
            if (_forceMissingVoicePanel == true)
            {
                ShowMissingVoiceProgram(true);
                return;
            }

            if (FormManualScreenshotCapture.IsSessionOpen == true)
            {
                ShowMissingVoiceProgram(false);
                return;
            }

            try
            {
                await RefreshMissingVoiceProgramAsync();
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.WriteWarning($"Voice support could not check the voice program. {_exc.Message}", _exc);
            }
        }

        void Form_FormClosing(object? sender, FormClosingEventArgs e)
        {
            StopSpeaking();
        }

        async Task<bool> LoadSavedPiperVoiceAsync(bool announceFailures)
        {
            try
            {
                // The voice is chosen in this order: the box, then the saved setting, then
                // DefaultVoiceKey. An empty choice never reaches the loader.
                string _voice = ComboBoxVoiceType.SelectedItem?.ToString() ?? string.Empty;

                if (string.IsNullOrEmpty(_voice))
                {
                    _voice = PrineZo.Properties.Settings.Default.SelectedVoice ?? string.Empty;
                }

                if (string.IsNullOrEmpty(_voice))
                {
                    _voice = DefaultVoiceKey;
                }

                bool _loaded = await LoadVoiceModelFromHuggingFace(_voice, announceFailures);

                if (_loaded == true)
                {
                    SelectedVoice = _voice;
                }

                return _loaded;
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("Voice Support could not load the downloaded voice.", _exc);
                return false;
            }
        }

        /// <summary>
        /// True once a voice model is loaded for the downloaded voice program.
        /// </summary>
        bool PiperVoiceLoaded => _piperProvider?.Configuration?.Model != null;

        /// <summary>
        /// Speaks the words through the downloaded voice and returns them as MP3, for the
        /// recordings a notification keeps. Null when the voice could not be used.
        /// </summary>
        async Task<byte[]?> PiperMp3Async(string words)
        {
            try
            {
                // Loads the saved voice on first use, so a notification recording works before the
                // window has ever loaded one.
                if (PiperVoiceLoaded == false && await LoadSavedPiperVoiceAsync(false) == false)
                {
                    return null;
                }

                if (_piperProvider is not { } _piper)
                {
                    return null;
                }

                byte[] _wav = await _piper.InferAsync(words, AudioOutputType.Wav, CancellationToken.None);
                // Piper gives WAV, and the notification recordings are kept as MP3.
                return SpeechOutService.AsMp3(_wav);
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("The downloaded voice could not make the notification recording. Windows speech is used.", _exc);
                return null;
            }
        }


        #region MP3 Creation
        /// <summary>
        /// Creates an MP3 file from text using the announcement voice.
        /// </summary>
        /// <param name="messageText">Text to convert to speech.</param>
        /// <param name="outputPath">Path where the MP3 file will be saved.</param>
        /// <returns>Task that completes when the conversion is done.</returns>
        public async Task CreateMp3FromText(string messageText, string outputPath)
        {
            // Both checks return before any audio work. The owner is told with a blocking prompt,
            // unlike the nonblocking prompts for failures below.
            if (string.IsNullOrWhiteSpace(messageText))
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Voice Message",
                    "Message text is required to create an MP3.",
                    "Continue");

                return;
            }

            if (string.IsNullOrWhiteSpace(outputPath))
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Voice Message",
                    "An output path is required to save the MP3.",
                    "Continue");

                return;
            }

            try // Create MP3 from text
            {
                byte[]? _mp3Bytes = await CreateNotificationMp3Async(messageText);

                if (_mp3Bytes is null)
                {
                    SimpleFileLogger.LogWarning("Voice MP3 could not be created with Annunciation (speech out).");

                    PrineZoMain.Instance.PromptForResponse(
                        "Voice Message",
                        "The MP3 voice message could not be created.",
                        "Continue");

                    return;
                }

                // Writing is inside the try, so a path that cannot be written gets the same prompt
                // as a failed recording.
                await File.WriteAllBytesAsync(outputPath, _mp3Bytes);
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("Voice MP3 could not be saved.", _exc);

                PrineZoMain.Instance.PromptForResponse(
                    "Voice Message",
                    "The MP3 voice message could not be created.",
                    "Continue");
            }
        }
        #endregion

        public async void PiperSay(string text, bool interruptIfSpeaking = false, bool repeat = false, Action? playbackStarted = null, Action? playbackFinished = null)
        {
            if (VoiceEnabled == false || string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // The same text said twice in a row is skipped unless repeat is set. _priorSaying is
            // updated below, only after the early returns.
            if (repeat == false && text == _priorSaying)
            {
                return;
            }

            if (interruptIfSpeaking == false && _currentWaveOut?.PlaybackState == PlaybackState.Playing)
            {
                return;
            }

            // SpeakOut has already taken the sound screen on the UI thread; otherwise it
            // is taken here.
            if (_soundScreenFromSpeakOut == false)
            {
                _soundScreen = SoundRouting.CurrentScreen();
            }

            _soundScreenFromSpeakOut = false;

            var piper = _piperProvider;

            // No loaded model means nothing to speak. The call returns without calling
            // playbackFinished.
            if (piper == null || piper.Configuration?.Model == null)
            {
                return;
            }

            var context = SynchronizationContext.Current;
            // Each call takes a new utterance number. Every await below compares it with
            // _utterance, so a call that has been superseded returns quietly and never touches the
            // newer playback.
            int utteranceId = ++_utterance;
            _priorSaying = text;

            var cancelSource = new CancellationTokenSource();
            var token = cancelSource.Token;
            // Swaps in this utterance's cancel source and cancels the one before it, so the
            // earlier speak loop stops at its next token check. Interlocked keeps the swap whole,
            // even if two calls overlap.
            var priorCancel = Interlocked.Exchange(ref _speakCancel, cancelSource);
            priorCancel?.Cancel();
            priorCancel?.Dispose();

            // Stops the player and ends the piper processes before the new text starts, so two
            // voices never play at once.
            PiperStopSpeaking();
            KillPiperProcesses();

            IWavePlayer? waveOut = null;
            SpeechPcmQueue? queue = null;

            // Callbacks are posted back to the context that was current at the call. The utterance
            // is checked again when the post runs, because a newer speak may have started in
            // between.
            void PostIfCurrent(Action? action)
            {
                if (action == null)
                {
                    return;
                }

                if (context == null)
                {
                    if (utteranceId == _utterance) action();
                    return;
                }

                context.Post(_ =>
                {
                    if (utteranceId != _utterance)
                    {
                        return;
                    }

                    action();
                }, null);
            }

            try
            {
                var chunks = SpeechChunks.Split(text);

                for (int _chunkIndex = 0; _chunkIndex < chunks.Count; _chunkIndex++)
                {
                    if (utteranceId != _utterance || token.IsCancellationRequested)
                    {
                        return;
                    }

                    // WAV, so each chunk can be read as PCM. The first chunk starts playback
                    // immediately and later chunks are queued into the already-playing stream.
                    byte[] _audioBytes = await piper.InferAsync(
                        chunks[_chunkIndex],
                        AudioOutputType.Wav,
                        token);

                    if (utteranceId != _utterance || token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Chunks that are not readable WAV are skipped. The queue and player are made
                    // from the first good chunk's format, and later chunks are appended, on the
                    // assumption that they share that format.
                    if (TryReadPcm(_audioBytes, out var format, out var pcm) == true && format != null && pcm != null)
                    {
                        if (queue == null)
                        {
                            queue = new SpeechPcmQueue(format);
                            queue.Enqueue(pcm);
                            waveOut = SoundRouting.CreatePlayer(_soundScreen);
                            waveOut.Init(queue);
                            _speechQueue = queue;
                            _currentWaveOut = waveOut;
                            waveOut.Play();
                            PostIfCurrent(playbackStarted);
                        }
                        else
                        {
                            queue.Enqueue(pcm);
                        }
                    }
                }

                // Marks the end of input, so Drained can complete once the last queued bytes have
                // been read.
                queue?.Complete();

                // No chunk gave audio, for example when the text split into nothing usable.
                // Finished is still posted so the caller is not left waiting.
                if (waveOut == null || queue == null)
                {
                    if (utteranceId == _utterance)
                    {
                        PostIfCurrent(playbackFinished);
                    }

                    return;
                }

                // Drained only means the queue has handed over its bytes. The loop below waits
                // until the device has actually stopped, polling every 50 ms, or until this
                // utterance is replaced or cancelled.
                await queue.Drained;

                while (utteranceId == _utterance && token.IsCancellationRequested == false && waveOut.PlaybackState == PlaybackState.Playing)
                {
                    await Task.Delay(50, token);
                }

                if (utteranceId != _utterance)
                {
                    return;
                }

                // A newer speak may already have put its own player in the field. The field is
                // cleared only when it still holds this player.
                if (ReferenceEquals(_currentWaveOut, waveOut) == true)
                {
                    _currentWaveOut = null;
                    _speechQueue = null;
                }

                waveOut.Dispose();
                queue?.Dispose();
                PostIfCurrent(playbackFinished);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception _exc)
            {
                // Errors from a speak that has been superseded are dropped, so the owner only
                // hears about the playback that is current.
                if (utteranceId != _utterance || token.IsCancellationRequested)
                {
                    return;
                }

                PiperStopSpeaking();
                SimpleFileLogger.LogError($"Voice playback failed. piper.exe: {piper.Configuration?.ExecutableLocation}", _exc);
                PrineZoMain.Instance.PromptForResponse(
                    "Voice Playback",
                    "The voice message could not be played.",
                    "Continue");
            }

        }

        static bool TryReadPcm(byte[] audioBytes, out WaveFormat? format, out byte[]? pcm)
        {
            format = null;
            pcm = null;

            if (audioBytes == null || audioBytes.Length == 0)
            {
                return false;
            }

            using var _stream = new MemoryStream(audioBytes);
            using var _reader = new WaveFileReader(_stream);

            // The buffer is sized from the data length. Lengths of zero or more than int.MaxValue
            // cannot fill a single array, so they are refused.
            if (_reader.Length <= 0 || _reader.Length > int.MaxValue)
            {
                return false;
            }

            var _audio = new byte[(int)_reader.Length];
            int _offset = 0;

            // Read may return fewer bytes than asked for, so the loop reads until the buffer is
            // full or the reader returns 0.
            while (_offset < _audio.Length)
            {
                int _read = _reader.Read(_audio, _offset, _audio.Length - _offset);

                if (_read <= 0)
                {
                    break;
                }

                _offset += _read;
            }

            if (_offset <= 0)
            {
                return false;
            }

            // When the reader gave fewer bytes than its declared length, the array is trimmed.
            // Callers then never play the zeros left at the end.
            if (_offset != _audio.Length)
            {
                Array.Resize(ref _audio, _offset);
            }

            format = _reader.WaveFormat;
            pcm = _audio;
            return true;
        }

        public async Task<Dictionary<string, VoiceModel>> GetAvailableVoicesAsync()
        {
            return await PiperDownloader.GetHuggingFaceModelList();
        }

        public async Task<List<string>> GetAvailableVoiceKeysAsync()
        {
            var _models = await PiperDownloader.GetHuggingFaceModelList();

            return _models.Keys
                .OrderBy(k => k)
                .ToList();
        }

        /// <summary>
        /// The voice used when none has been chosen.
        /// </summary>
        public const string DefaultVoiceKey = "en_US-amy-medium";

        public async Task<bool> LoadVoiceModelFromHuggingFace(string voiceKey)
        {
            return await LoadVoiceModelFromHuggingFace(voiceKey, announceFailures: true);
        }

        // MP3 bytes for the notification recordings. The downloaded voice is used when it
        // is chosen and ready, the AI provider when that is chosen, and the built-in
        // Windows voice when neither gives audio. Null when there are no words to speak
        // or the recording could not be made.
        public async Task<byte[]?> CreateNotificationMp3Async(string messageText)
        {
            if (string.IsNullOrWhiteSpace(messageText))
            {
                return null;
            }

            try
            {
                // The note about the voice program is shown on every recording, whatever engine is
                // chosen. A failure to show it is logged and does not stop the recording.
                bool _ready = await PiperIsReadyAsync();

                try
                {
                    FormNotifications.Instance.ShowPiperNote(_ready == false);
                }
                catch (Exception _exc)
                {
                    SimpleFileLogger.LogError("Notifications could not show the voice-program note.", _exc);
                }

                // Falls back in order: the downloaded voice, then the provider, then Windows
                // speech. A failed engine adds a one-time explanation before dropping to the next.
                SpeechOutPlan.Choice _choice = SpeechOutService.Choose();

                if (string.IsNullOrEmpty(_choice.Notice) == false)
                {
                    SpeechOutService.ExplainOnce(_choice.Notice);
                }

                if (_choice.UsePiper == true)
                {
                    byte[]? _piper = await PiperMp3Async(messageText);

                    if (_piper != null)
                    {
                        return _piper;
                    }

                    SpeechOutService.ExplainOnce(
                        "The downloaded voice is not ready on this computer, so LorleVel™ is using Windows speech. Pick a voice on Voice Support, or download the voice program there.");
                }

                if (_choice.UseProvider == true)
                {
                    byte[]? _provider = await SpeechOutService.ProviderAudioAsync(messageText);

                    if (SpeechOutService.AsMp3(_provider) is { } _mp3)
                    {
                        return _mp3;
                    }

                    SpeechOutService.ExplainOnce(
                        "The AI provider could not speak that announcement, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.");
                }

                // Reached whenever neither engine above gave audio, so Windows speech is the last
                // resort.
                return SpeechOutService.WindowsMp3(messageText);
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogError("Announcement voice could not create the notification recording.", _exc);
                return null;
            }
        }

        /// <summary>
        /// Loads the downloaded voice from the copy delivered with the application, or
        /// downloads the copy that matches the selected voice. Nothing is downloaded when
        /// a voice is already available.
        /// </summary>
        public async Task<bool> LoadVoiceModelFromHuggingFace(string voiceKey, bool announceFailures)
        {
            if (string.IsNullOrWhiteSpace(voiceKey))
            {
                return false;
            }

            int _generation = Interlocked.Increment(ref _voiceLoadGeneration);

            VoiceProgramLocation.Probe _found = await FindPiperAsync();
            string? _executablePath = _found.ExecutablePath;

            // Without the program no voice can run, so the panel is offered and nothing is
            // downloaded.
            if (_executablePath == null)
            {
                // The voice program was not there: log it, and show the panel that offers
                // to download it.
                LogPiperMiss(_found);
                ShowMissingVoiceProgram(true);
                return false;
            }

            // A capture that forced the panel keeps it showing, even though the program was found.
            if (_forceMissingVoicePanel == false)
            {
                ShowMissingVoiceProgram(false);
            }

            string _bundledVoicesDir = BundledVoicesDirectory();

            // Failures are always logged. They are shown to the owner only when announceFailures
            // is true.
            void FailLoad(string title, string message)
            {
                // Only told to the owner when asked for, so loading while the window
                // opens stays quiet.
                if (announceFailures == true)
                {
                    PrineZoMain.Instance.PromptForResponse(title, message, "Continue", false, "", "", true);
                }
            }

            try
            {
                // The bundled copy needs no model.json. A downloaded copy must have it, and its
                // presence is taken here as the sign that a download finished.
                VoiceModel? _voice = await LoadVoiceFromFolderAsync(voiceKey, Path.Combine(_bundledVoicesDir, voiceKey), requireModelJson: false);

                if (_voice == null)
                {
                    // Then a voice downloaded earlier, before downloading it again.
                    string _downloadedFolder = Path.Combine(downloadedVoicesDir, voiceKey);
                    _voice = await LoadVoiceFromFolderAsync(voiceKey, _downloadedFolder, requireModelJson: true);

                    if (_voice == null)
                    {
                        VoiceModel? _downloadedVoice = await PiperDownloader.GetModelByKey(voiceKey);

                        if (_downloadedVoice == null)
                        {
                            SimpleFileLogger.LogError($"Voice support: voice '{voiceKey}' was not found.");
                            FailLoad("Invalid Voice", $"Voice '{voiceKey}' was not found on Hugging Face.");
                            return false;
                        }

                        // A folder without a loadable voice at this point is treated as a partial
                        // download. It is removed so the new files are not mixed with old ones.
                        if (Directory.Exists(_downloadedFolder))
                        {
                            // An incomplete earlier download; removed before downloading again.
                            Directory.Delete(_downloadedFolder, recursive: true);
                        }

                        Directory.CreateDirectory(downloadedVoicesDir);
                        // The downloader writes into the voices root. The voice is then read from
                        // its key-named subfolder, the same path checked above.
                        await PiperDownloader.DownloadModel(_downloadedVoice, downloadedVoicesDir);
                        _voice = await LoadVoiceFromFolderAsync(voiceKey, _downloadedFolder, requireModelJson: true);
                    }
                }

                if (_voice == null)
                {
                    SimpleFileLogger.LogError(
                        $"Voice support: the files for voice {voiceKey} were not found in {_bundledVoicesDir} or {downloadedVoicesDir}.");
                    FailLoad("Voice Setup", "The selected voice could not be loaded.");
                    return false;
                }

                // A newer load has started meanwhile, so this older voice is not put in use.
                if (_generation != Volatile.Read(ref _voiceLoadGeneration))
                {
                    return false;
                }

                // The provider is replaced only after a voice loads. On any failure the previously
                // loaded voice stays in use.
                _piperProvider = new PiperProvider(new PiperConfiguration
                {
                    ExecutableLocation = _executablePath,
                    WorkingDirectory = Path.GetDirectoryName(_executablePath),
                    Model = _voice
                });

                return true;
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogError($"Voice support could not load voice {voiceKey}. piper.exe: {_executablePath}. Downloaded voices: {downloadedVoicesDir}", _exc);
                FailLoad("Voice Setup", "The selected voice could not be loaded.");
                return false;
            }
        }

        /// <summary>
        /// Whether the downloaded voice program is present, without loading a voice.
        /// </summary>
        public async Task<bool> PiperIsReadyAsync()
        {
            VoiceProgramLocation.Probe _found = await FindPiperAsync();

            if (_found.ExecutablePath != null)
            {
                return true;
            }

            LogPiperMiss(_found);
            return false;
        }

        /// <summary>
        /// Reads a voice from a folder holding its .onnx and .onnx.json files (and
        /// model.json, when required), naming those two files on the model. Returns null
        /// when the files are not there or the definition does not read.
        /// </summary>
        static async Task<VoiceModel?> LoadVoiceFromFolderAsync(string voiceKey, string folder, bool requireModelJson)
        {
            string _onnxPath = Path.Combine(folder, voiceKey + ".onnx");
            string _configPath = _onnxPath + ".json";

            if (File.Exists(_onnxPath) == false || File.Exists(_configPath) == false)
            {
                return null;
            }

            if (requireModelJson == true && File.Exists(Path.Combine(folder, "model.json")) == false)
            {
                return null;
            }

            using var _stream = File.OpenRead(_configPath);
            VoiceModel? _model = await System.Text.Json.JsonSerializer.DeserializeAsync<VoiceModel>(_stream);

            if (_model == null)
            {
                return null;
            }

            // The key is forced to the one asked for, whatever the .onnx.json says, so later
            // lookups match the folder name.
            _model.Key = voiceKey;

            if (string.IsNullOrEmpty(_model.Name))
            {
                // With no name in the file, the second dash-separated part of the key is used, for
                // example "en_US-amy-medium" gives "amy". A key without a dash is used whole.
                string[] _parts = voiceKey.Split('-');
                _model.Name = _parts.Length > 1 ? _parts[1] : voiceKey;
            }

            // Only the two model files are listed on the model.
            _model.Files = new Dictionary<string, object?>
            {
                [voiceKey + ".onnx"] = null,
                [voiceKey + ".onnx.json"] = null,
            };

            _model.ModelLocation = folder;
            return _model;
        }

        /// <summary>
        /// The voices delivered with the application, which need no download.
        /// </summary>
        static List<string> GetBundledVoiceKeys()
        {
            var _keys = new List<string>();
            string _bundled = BundledVoicesDirectory();

            if (Directory.Exists(_bundled) == false)
            {
                return _keys;
            }

            // A subfolder counts as a voice only when it holds both files named after the folder.
            // Half-copied folders are left out of the list.
            foreach (string _folder in Directory.GetDirectories(_bundled))
            {
                string _key = Path.GetFileName(_folder);
                string _onnx = Path.Combine(_folder, _key + ".onnx");
                string _config = Path.Combine(_folder, _key + ".onnx.json");

                if (File.Exists(_onnx) == true && File.Exists(_config) == true)
                {
                    _keys.Add(_key);
                }
            }

            return _keys;
        }

        public void Say(string text, bool interruptIfSpeaking = false, bool repeat = false,
            Action? playbackStarted = null, Action? playbackFinished = null, Action<string>? playbackFailed = null)
        {
            // Nothing is spoken until the form has finished loading; playbackFinished still
            // runs so the caller is not left waiting.
            if (InitializationComplete == false)
            {
                playbackFinished?.Invoke();
                return;
            }

            SpeakOut(text, interruptIfSpeaking, repeat, playbackStarted, playbackFinished, playbackFailed);
        }

        /// <summary>
        /// Voice for a field prompt, for screens that already show the same words. Skipped when
        /// the church has Quiet mode on.
        /// </summary>
        public void SayFieldPrompt(string text, bool interruptIfSpeaking = true)
        {
            if (UI.MicPromptGate.Quiet == true)
            {
                return;
            }

            Say(text, interruptIfSpeaking);
        }

        /// <summary>
        /// Speaks the words through the chosen announcement engine: the downloaded voice,
        /// the AI provider, or Windows speech, which also speaks whenever the others cannot.
        /// </summary>
        async void SpeakOut(string text, bool interruptIfSpeaking, bool repeat, Action? playbackStarted, Action? playbackFinished, Action<string>? playbackFailed)
        {
            if (VoiceEnabled == false || string.IsNullOrWhiteSpace(text))
            {
                playbackFinished?.Invoke();
                return;
            }

            if (repeat == false && text == _priorSaying)
            {
                playbackFinished?.Invoke();
                return;
            }

            // Without interrupt, nothing new is said while Windows speech or a player is
            // still speaking.
            bool _windowsBusy = _windowsSpeaking == true;
            bool _pieceBusy = _currentWaveOut?.PlaybackState == PlaybackState.Playing;

            if (interruptIfSpeaking == false && (_windowsBusy == true || _pieceBusy == true))
            {
                playbackFinished?.Invoke();
                return;
            }

            // Taken here, on the UI thread, before anything is awaited.
            _soundScreen = SoundRouting.CurrentScreen();

            // A saved device id that is blank or only spaces means no device was chosen, and
            // Windows speech plays on its own default output.
            bool _routed = SoundRouting.SavedDeviceId(_soundScreen).Trim().Length > 0;

            var context = SynchronizationContext.Current;
            int utteranceId = ++_utterance;
            _priorSaying = text;

            var cancelSource = new CancellationTokenSource();
            var token = cancelSource.Token;
            var priorCancel = Interlocked.Exchange(ref _speakCancel, cancelSource);
            priorCancel?.Cancel();
            priorCancel?.Dispose();

            void PostIfCurrent(int id, Action? action)
            {
                if (action == null)
                {
                    return;
                }

                if (context == null)
                {
                    if (id == _utterance) action();
                    return;
                }

                context.Post(_ =>
                {
                    if (id != _utterance)
                    {
                        return;
                    }

                    action();
                }, null);
            }

            // Stop whatever is speaking, in either engine.
            SpeechOutService.CancelWindows();
            _windowsSpeaking = false;
            PiperStopSpeaking();

            // Which engine speaks, and any note the owner should be given about that.
            SpeechOutPlan.Choice _choice = SpeechOutService.Choose();

            if (string.IsNullOrEmpty(_choice.Notice) == false)
            {
                SpeechOutService.ExplainOnce(_choice.Notice);
            }

            if (_choice.UsePiper == true)
            {
                if (PiperVoiceLoaded == false)
                {
                    await LoadSavedPiperVoiceAsync(false);
                }

                // The load above awaited, so a newer speak may have taken over in the meantime.
                if (utteranceId != _utterance || token.IsCancellationRequested)
                {
                    return;
                }

                if (PiperVoiceLoaded == true)
                {
                    // Passes the screen read above to PiperSay. Repeat is true because
                    // _priorSaying already equals this text, and interrupt is true because the
                    // busy check has already been done here.
                    _soundScreenFromSpeakOut = true;
                    PiperSay(text, interruptIfSpeaking: true, repeat: true, playbackStarted, playbackFinished);
                    return;
                }

                SpeechOutService.ExplainOnce(
                    "The downloaded voice is not ready on this computer, so LorleVel™ is using Windows speech. Pick a voice on Voice Support, or download the voice program there.");
            }

            // The AI provider. A failure goes to playbackFailed when the caller gave one,
            // otherwise it is explained once, and Windows speech speaks instead.
            bool _toldFailure = false;

            if (_choice.UseProvider == true)
            {
                string? _failure = null;
                SpokenAudio _spoken;

                try
                {
                    _spoken = await SpeechOutService.SpeakProviderAsync(text, token);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested == true)
                {
                    return;
                }
                catch (Exception _exc)
                {
                    SimpleFileLogger.LogError("Announcement voice could not ask the AI provider.", _exc);
                    _spoken = SpokenAudio.Failed(
                        string.IsNullOrWhiteSpace(_exc.Message) == true ? "The AI provider did not answer." : _exc.Message.Trim());
                }

                if (utteranceId != _utterance || token.IsCancellationRequested || _spoken.Cancelled == true)
                {
                    return;
                }

                if (_spoken.Bytes != null && PlayProviderAudio(_spoken.Bytes, utteranceId, action => PostIfCurrent(utteranceId, action), playbackStarted, playbackFinished) == true)
                {
                    return;
                }

                _failure = string.IsNullOrWhiteSpace(_spoken.Error) == true
                    ? "The AI provider could not speak that announcement, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge."
                    : _spoken.Error.Trim();

                // Makes sure the message says Windows speech is taking over. It is added only when
                // the provider's own error does not already say so.
                if (_failure.Contains("Windows speech", StringComparison.Ordinal) == false)
                {
                    _failure += "\r\n\r\nLorleVel™ is using Windows speech.";
                }

                // A caller that handles failures is told through its callback instead of the
                // one-time explanation. _toldFailure stops a second report if Windows speech also
                // fails.
                if (playbackFailed != null)
                {
                    _toldFailure = true;
                    PostIfCurrent(utteranceId, () => playbackFailed(_failure));
                }
                else
                {
                    SpeechOutService.ExplainOnce(_failure);
                }
            }

            if (utteranceId != _utterance)
            {
                return;
            }

            // Windows speech plays on the default output, so when an output device is
            // chosen it is rendered to a WAV and played through the player instead.
            if (_routed == true)
            {
                // The WAV is rendered off the UI thread. If it cannot play on the chosen device,
                // it falls through to speaking on the default device.
                byte[]? _wav = await Task.Run(() => SpeechOutService.WindowsWav(text));

                if (utteranceId != _utterance || token.IsCancellationRequested)
                {
                    return;
                }

                if (_wav != null && PlayProviderAudio(_wav, utteranceId, action => PostIfCurrent(utteranceId, action), playbackStarted, playbackFinished) == true)
                {
                    return;
                }

                SimpleFileLogger.LogWarning("Sound: the Windows voice could not play on the chosen device. It is speaking on the Windows default device.");
            }

            // Set before SpeakWindows, so a new call that arrives while it speaks sees it as busy.
            // The completion callback clears it only for the current utterance.
            _windowsSpeaking = true;
            PostIfCurrent(utteranceId, playbackStarted);

            try
            {
                SpeechOutService.SpeakWindows(text, () =>
                {
                    if (utteranceId != _utterance)
                    {
                        return;
                    }

                    _windowsSpeaking = false;
                    PostIfCurrent(utteranceId, playbackFinished);
                });
            }
            catch (Exception _exc)
            {
                _windowsSpeaking = false;
                SimpleFileLogger.LogError("Windows speech could not speak the announcement.", _exc);

                if (utteranceId != _utterance)
                {
                    return;
                }

                PostIfCurrent(utteranceId, playbackFinished);

                // The caller is told, unless a provider failure was already told.
                if (_toldFailure == false && playbackFailed != null)
                {
                    string _message = string.IsNullOrWhiteSpace(_exc.Message) == true
                        ? "Windows speech could not speak the announcement."
                        : _exc.Message.Trim();

                    PostIfCurrent(utteranceId, () => playbackFailed(_message));
                }
            }

        }

        /// <summary>
        /// Plays WAV or MP3 bytes through the chosen output device, posting playbackStarted
        /// and, once it stops, playbackFinished. Returns false when the audio could not be
        /// read, so Windows speech says the words instead.
        /// </summary>
        private bool PlayProviderAudio(byte[] audio, int utteranceId, Action<Action?> postIfCurrent, Action? playbackStarted, Action? playbackFinished)
        {
            WaveStream? _reader = null;
            IWavePlayer? _player = null;

            try
            {
                var _source = new MemoryStream(audio);
                // The first four bytes decide the reader: "RIFF" means a WAV file, and anything
                // else is read as MP3. So the Windows WAV and the provider's MP3 can both come
                // through here.
                _reader = audio.Length >= 4
                    && audio[0] == (byte)'R' && audio[1] == (byte)'I'
                    && audio[2] == (byte)'F' && audio[3] == (byte)'F'
                        ? new WaveFileReader(_source)
                        : new Mp3FileReader(_source);

                _player = SoundRouting.CreatePlayer(_soundScreen);
                _player.Init(_reader);

                _playbackReader = _reader;
                _currentWaveOut = _player;

                // From here the player and reader belong to the form's fields. They are nulled
                // locally so the catch below does not dispose objects that PiperStopSpeaking now
                // owns.
                _player = null;
                _reader = null;

                // A playback that has been replaced does not report finished. A newer utterance
                // has already bumped _utterance, so its callbacks are the only ones that run.
                _currentWaveOut.PlaybackStopped += (_, _) =>
                {
                    if (utteranceId != _utterance)
                    {
                        return;
                    }

                    postIfCurrent(playbackFinished);
                };

                _currentWaveOut.Play();

                postIfCurrent(playbackStarted);
                return true;
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogError("Announcement audio could not be played.", _exc);
                PiperStopSpeaking();

                _player?.Dispose();
                _reader?.Dispose();
                return false;
            }
        }

        public void PiperStopSpeaking()
        {
            // The queue is cancelled first, so a speak loop still waiting on Drained is freed
            // before its player goes away.
            _speechQueue?.Cancel();
            _speechQueue = null;

            _currentWaveOut?.Stop();
            _currentWaveOut?.Dispose();
            _currentWaveOut = null;

            _playbackReader?.Dispose();
            _playbackReader = null;
        }

        public void StopSpeaking()
        {
            // Invalidate any speak previously spawned, then release NAudio and the Piper process.
            _utterance++;
            _windowsSpeaking = false;
            _speakCancel?.Cancel();
            SpeechOutService.CancelWindows();
            PiperStopSpeaking();
            KillPiperProcesses();
        }

        static void KillPiperProcesses()
        {
            System.Diagnostics.Process[] _piperProcesses;

            try
            {
                // Every process named "piper" on the machine is ended, with its child processes,
                // not only those this form started.
                _piperProcesses = System.Diagnostics.Process.GetProcessesByName("piper");
            }
            catch (InvalidOperationException)
            {
                return;
            }

            foreach (var _piperProcess in _piperProcesses)
            {
                try
                {
                    _piperProcess.Kill(entireProcessTree: true);
                }
                catch (Exception)
                {
                    // Process may have already exited.
                }
                finally
                {
                    // Each Process handle is disposed, whether the kill worked or not.
                    _piperProcess.Dispose();
                }
            }
        }

        public void ButtonListen_Click(object sender, EventArgs e)
        {
            // A second click while listening stops dictation. The button text and glyph are then
            // put back by the callback given to Tap.
            if (DictationService.IsListening == true)
            {
                DictationService.Stop();
                return;
            }

            ButtonListen.Text = Strings.Get("VoiceSupport_ButtonListen_Stop_Text");
            UI.MicGlyph.ShowRecording(ButtonListen);

            DictationService.Tap(this, (DictationOutcome outcome) =>
            {
                // The callback can arrive after the form is disposed. Controls are touched only
                // while it still exists.
                if (IsDisposed == false && string.IsNullOrWhiteSpace(outcome.Text) == false)
                {
                    CaretInsert.Into(TextBoxVoice, outcome.Text);
                }

                if (IsDisposed == false)
                {
                    ButtonListen.Text = Strings.VoiceSupport_ButtonListen_Text;
                    UI.MicGlyph.ShowReady(ButtonListen);
                }
            }, "Voice");
        }

        private void ButtonSpeak_Click(object sender, EventArgs e)
        {
            Say(TextBoxVoice.Text);
        }

        // Lists the English voices, those installed and those on Hugging Face, and
        // selects the default voice when it is there.
        private async Task PopulateVoiceTypesAsync()
        {
            // The sorted set removes keys that are both bundled and online, and keeps them in
            // ordinal order. If the online list fails, only the bundled voices remain.
            var _voiceKeys = new SortedSet<string>(GetBundledVoiceKeys(), StringComparer.Ordinal);

            try
            {
                foreach (string _onlineKey in await GetAvailableVoiceKeysAsync())
                {
                    _voiceKeys.Add(_onlineKey);
                }
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning(
                    "Voice support could not read the voice list from Hugging Face. Only installed voices are listed.", _exc);
            }

            ComboBoxVoiceType.Items.Clear();

            foreach (string voiceKey in _voiceKeys)
            {
                // Only keys that start with "en_" are shown. A saved non-English voice is
                // therefore never selected on load.
                if (voiceKey.StartsWith("en_")) // Only populate English keys
                {
                    ComboBoxVoiceType.Items.Add(voiceKey);
                }
            }

            if (ComboBoxVoiceType.Items.Contains(DefaultVoiceKey))
            {
                ComboBoxVoiceType.SelectedItem = DefaultVoiceKey;
            }
            else if (ComboBoxVoiceType.Items.Count > 0)
            {
                ComboBoxVoiceType.SelectedIndex = 0;
            }
        }

        private async void ComboBoxVoiceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // No voice is loaded while the form is loading or while the lists are being set.
            if (InitializationComplete == false || _showingEngines == true)
                return;

            // The group's rule is owner only, and the pickers enforce it: a non-owner
            // is put back by ShowEngineChoices, not told.
            if (VoiceEngineChoice.CanChange == false)
            {
                ShowEngineChoices();
                return;
            }

            // If voice is disabled, enable it
            if (VoiceEnabled == false)
            {
                ToggleVoiceSupport();
            }

            // Get the selected voice name
            string? voiceName = ComboBoxVoiceType.SelectedItem?.ToString();

            if (string.IsNullOrEmpty(voiceName))
            {
                return;
            }

            SelectedVoice = voiceName;

            // Convert voice name to spoken format (e.g. "United States English amy medium" instead of "en_US-amy-medium")
            string voiceNamePrompt = VoiceNameToPrompt(voiceName);

            // Say that the voice is loading, and give the load at least four seconds.
            PiperSay(string.Format(Strings.Gen_Voice_Loading, voiceNamePrompt), interruptIfSpeaking: true);
            var loadVoice = LoadVoiceModelFromHuggingFace(voiceName);
            // The load runs together with a 4000 ms delay, and the hello is said after the later
            // of the two. So the loading phrase is not cut off by a fast load. The voice is saved
            // to settings only when it loads.
            await Task.WhenAll(loadVoice, Task.Delay(4000)).ConfigureAwait(true);

            if (!await loadVoice.ConfigureAwait(true))
            {
                return;
            }

            // Get spoken name again for hello message
            voiceNamePrompt = VoiceNameToPrompt(voiceName);

            // Speak the test phrase
            PiperSay(string.Format(Strings.Gen_Voice_Hello, voiceNamePrompt), interruptIfSpeaking: true);

            // Save the selected voice to settings
            PrineZo.Properties.Settings.Default.SelectedVoice = voiceName;
            PrineZo.Properties.Settings.Default.Save();

        }

        /// <summary>
        /// Fills the Windows voice box with the installed system voices, after an
        /// Automatic entry.
        /// </summary>
        private void FillWindowsVoices()
        {
            // The flag is saved and put back rather than cleared, because this is also called from
            // within ShowEngineChoices, which set it itself.
            bool _was = _showingEngines;
            _showingEngines = true;

            try
            {
                ComboBoxWindowsVoice.Items.Clear();
                ComboBoxWindowsVoice.Items.Add(Strings.Get("VoiceSupport_WindowsVoiceAutomatic_Text"));

                foreach (string _name in SpeechOutService.InstalledWindowsVoices())
                {
                    ComboBoxWindowsVoice.Items.Add(_name);
                }
            }
            finally
            {
                _showingEngines = _was;
            }
        }

        /// <summary>
        /// Put the saved Windows voice into the box. Matched against the installed voices so a
        /// voice that is uninstalled, or a saved name this box has never seen, falls back to
        /// Automatic instead of leaving the box blank.
        /// </summary>
        private void ShowSavedWindowsVoice()
        {
            if (ComboBoxWindowsVoice.Items.Count == 0)
            {
                FillWindowsVoices();
            }

            string _saved = VoiceEngineChoice.ReadWindowsVoice();
            int _index = 0;

            // The search starts at 1, so Automatic at index 0 is never matched by name. A saved
            // name not found leaves index 0, which is Automatic.
            for (int _i = 1; _i < ComboBoxWindowsVoice.Items.Count; _i++)
            {
                if (string.Equals(ComboBoxWindowsVoice.Items[_i]?.ToString(), _saved, StringComparison.OrdinalIgnoreCase) == true)
                {
                    _index = _i;
                    break;
                }
            }

            // An empty box gets -1, since index 0 would be out of range.
            ComboBoxWindowsVoice.SelectedIndex = ComboBoxWindowsVoice.Items.Count > 0 ? _index : -1;
        }

        private void ComboBoxWindowsVoice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_showingEngines == true || InitializationComplete == false)
            {
                return;
            }

            if (VoiceEngineChoice.CanChange == false)
            {
                // The same protection the engine pickers have: a non-owner must not be able to
                // change the church's Windows voice.
                ShowEngineChoices();
                return;
            }

            // Index 0 is Automatic, saved as an empty string.
            string _selected = ComboBoxWindowsVoice.SelectedIndex > 0
                ? (ComboBoxWindowsVoice.SelectedItem?.ToString() ?? string.Empty)
                : string.Empty;

            // Setting the box back to the saved value does nothing, so ShowEngineChoices
            // refreshing it never saves or speaks.
            if (string.Equals(_selected, VoiceEngineChoice.ReadWindowsVoice(), StringComparison.OrdinalIgnoreCase) == true)
            {
                return;
            }

            // A failed save stops here, so the test phrase is only heard for a voice that was
            // stored.
            if (VoiceEngineChoice.SaveWindowsVoice(_selected) == false)
            {
                return;
            }

            if (VoiceEnabled == false)
            {
                ToggleVoiceSupport();
            }

            // Speak a test phrase back in the voice chosen. Interrupt whatever is speaking so the
            // test can be heard straight away, and repeat the phrase because it will usually be
            // the same one that was just said.
            string _spoken = string.Format(Strings.Gen_Voice_Hello,
                _selected.Length > 0 ? _selected : ComboBoxWindowsVoice.Text);
            Say(_spoken, interruptIfSpeaking: true, repeat: true);
        }

        /// <summary>
        /// Converts voice names to a more pleasant, spoken name (e.g. en_US-amy-medium to United States English amy medium)
        /// </summary>
        /// <param name="voiceName"></param>
        /// <returns>pronounceable version of the voice name</returns>
        private string VoiceNameToPrompt(string voiceName)
        {
            // Underscores and dashes become spaces, for example "en_US-amy-medium" gives "en US
            // amy medium", which becomes "United States English amy medium".
            string voiceNamePrompt = voiceName.Replace('_', ' ').Replace('-', ' ');

            if (voiceNamePrompt.StartsWith("en US"))
            {
                voiceNamePrompt = "United States English " + voiceNamePrompt.Substring("en US ".Length);
            }
            else if (voiceNamePrompt.StartsWith("en GB "))
            {
                voiceNamePrompt = "UK English " + voiceNamePrompt.Substring("en GB ".Length);
            }

            return voiceNamePrompt;
        }

        private void ButtonClear_Click(object sender, EventArgs e)
        {
            TextBoxVoice.Text = string.Empty;
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Fills the two engine boxes. _showingEngines is set meanwhile so filling them
        /// does not save a choice.
        /// </summary>
        private void FillEngineLists()
        {
            _showingEngines = true;

            try
            {
                object[] _engines =
                {
                    Strings.Get("VoiceSupport_EngineWindows_Text"),
                    Strings.Get("VoiceSupport_EngineProvider_Text")
                };

                ComboBoxDictationEngine.Items.Clear();
                // Both boxes share the same first two entries, so index 0 and 1 mean the same
                // engines in each. The downloaded voice is only index 2 of the announcement box.
                ComboBoxDictationEngine.Items.AddRange(_engines);
                ComboBoxAnnouncementEngine.Items.Clear();
                ComboBoxAnnouncementEngine.Items.AddRange(_engines);
                // Announcements only: the downloaded voice.
                ComboBoxAnnouncementEngine.Items.Add(Strings.Get("VoiceSupport_EnginePiper_Text"));
            }
            finally
            {
                _showingEngines = false;
            }
        }

        /// <summary>
        /// Shows the saved engines and voices, and whether this user may change them.
        /// Runs when the window is shown or activated, after a choice is saved here, and
        /// when the choice is changed elsewhere.
        /// </summary>
        private void ShowEngineChoices()
        {
            if (IsDisposed == true)
            {
                return;
            }

            if (InvokeRequired == true)
            {
                BeginInvoke(ShowEngineChoices);
                return;
            }

            string _dictation = "windows";
            string _annunciation = "windows";
            string _provider = "windows";

            try
            {
                // If reading fails, all three stay "windows", so the boxes show Windows speech and
                // are not left blank.
                _dictation = VoiceEngineChoice.ReadDictation();
                _annunciation = VoiceEngineChoice.ReadAnnunciation();
                _provider = XaiApiKeyStore.ReadStoredAnnouncementEngine();
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("Voice Support could not read the saved speech choices. Windows speech is shown.", _exc);
            }

            // Setting the selections fires their change events; _showingEngines keeps those
            // from saving what is only being shown.
            _showingEngines = true;

            try
            {
                // The engine lists are refilled only when they are missing.
                if (ComboBoxDictationEngine.Items.Count < 2 || ComboBoxAnnouncementEngine.Items.Count < 3)
                {
                    FillEngineLists();
                    // FillEngineLists clears the flag in its own finally, so it is set again
                    // before the selections below fire their events.
                    _showingEngines = true;
                }

                ComboBoxDictationEngine.SelectedIndex = DictationEngines.ToCombo(_dictation);
                ComboBoxAnnouncementEngine.SelectedIndex = AnnouncementEngines.ToCombo(_annunciation);

                ShowSavedWindowsVoice();
            }
            finally
            {
                _showingEngines = false;
            }

            // A non-owner can see the church's choices but not change them, and the
            // tips say why.
            bool _canChange = VoiceEngineChoice.CanChange;
            ComboBoxDictationEngine.Enabled = _canChange;
            ComboBoxAnnouncementEngine.Enabled = _canChange;
            string _dictationTip = _canChange == true ? "VoiceSupport_ComboBoxDictationEngine_ToolTip" : "VoiceSupport_EngineAdminOnly_ToolTip";
            string _annunciationTip = _canChange == true ? "VoiceSupport_ComboBoxAnnouncementEngine_ToolTip" : "VoiceSupport_EngineAdminOnly_ToolTip";
            PrineZo.UI.LorleVelToolTips.Set(ComboBoxDictationEngine, _dictationTip, true);
            PrineZo.UI.LorleVelToolTips.Set(PanelDictationEngine,
                _canChange == true ? "VoiceSupport_PanelDictationEngine_ToolTip" : _dictationTip, true);
            PrineZo.UI.LorleVelToolTips.Set(ComboBoxAnnouncementEngine, _annunciationTip, true);
            PrineZo.UI.LorleVelToolTips.Set(PanelAnnouncementEngine,
                _canChange == true ? "VoiceSupport_PanelAnnouncementEngine_ToolTip" : _annunciationTip, true);

            // The downloaded voices show when the downloaded voice is the stored engine;
            // otherwise the Windows voices.
            bool _provider_chosen = AnnouncementEngines.Normalize(_provider) == "piper";
            bool _hasSelectableVoices = VoiceEngineChoice.HasSelectableVoices(_provider);
            LabelVoiceType.Visible = _hasSelectableVoices;
            PanelVoicePicker.Visible = _hasSelectableVoices;
            // Each voice box shows only while the engine that chooses it is showing.
            ComboBoxVoiceType.Visible = _provider_chosen;
            ComboBoxWindowsVoice.Visible = _hasSelectableVoices && _provider_chosen == false;
            // A non-owner sees the choices but cannot make them.
            ComboBoxVoiceType.Enabled = _canChange;
            ComboBoxWindowsVoice.Enabled = _canChange;

            string _voiceTip = _canChange == false
                ? "VoiceSupport_VoiceAdminOnly_ToolTip"
                : _provider_chosen == true ? "VoiceSupport_ComboBoxVoiceType_ToolTip" : "VoiceSupport_ComboBoxWindowsVoice_ToolTip";
            PrineZo.UI.LorleVelToolTips.Set(ComboBoxVoiceType,
                _provider_chosen == true && _canChange == true ? "VoiceSupport_ComboBoxVoiceType_ToolTip" : _voiceTip, true);
            PrineZo.UI.LorleVelToolTips.Set(ComboBoxWindowsVoice,
                _provider_chosen == false && _canChange == true ? "VoiceSupport_ComboBoxWindowsVoice_ToolTip" : _voiceTip, true);
            PrineZo.UI.LorleVelToolTips.Set(PanelVoicePicker, _voiceTip, true);

            ShowEngineNote(_canChange);
        }

        /// <summary>
        /// One line per engine: how it is billed, or the Windows no-cost note.
        /// </summary>
        private void ShowEngineNote(bool canChange)
        {
            VoiceBillingNote _dictation = VoiceBillingNote.Windows;
            VoiceBillingNote _annunciation = VoiceBillingNote.Windows;

            try
            {
                _dictation = VoiceEngineChoice.DictationNote();
                _annunciation = VoiceEngineChoice.AnnunciationNote();
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("Voice Support could not check the AI key for the billing note.", _exc);
            }

            // One line per engine, each named as the label beside its own box.
            string _text =
                string.Format(Strings.Get(VoiceEngineChoice.NoteKey(_dictation)), Strings.ApplicationSettings_LabelDictation_Text)
                + "\r\n"
                + string.Format(Strings.Get(VoiceEngineChoice.NoteKey(_annunciation)), Strings.ApplicationSettings_LabelAnnouncementEngine_Text);

            // A non-owner is told why the boxes cannot be changed.
            if (canChange == false)
            {
                _text += "\r\n" + Strings.Get("VoiceSupport_NoteAdminOnly_Text");
            }

            LabelEngineNote.Text = _text;
        }

        private void ComboBoxDictationEngine_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_showingEngines == true)
            {
                return;
            }

            // Only the owner may change it; anyone else is put back.
            if (VoiceEngineChoice.CanChange == false)
            {
                ShowEngineChoices();
                return;
            }

            string _engine = DictationEngines.FromCombo(ComboBoxDictationEngine.SelectedIndex);

            // Refreshing the box to the saved engine fires this handler. An unchanged engine is
            // not saved again.
            if (_engine == VoiceEngineChoice.ReadDictation())
            {
                return;
            }

            VoiceEngineChoice.SaveDictation(_engine);
            ShowEngineChoices();
        }

        private void ComboBoxAnnouncementEngine_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_showingEngines == true)
            {
                return;
            }

            if (VoiceEngineChoice.CanChange == false)
            {
                ShowEngineChoices();
                return;
            }

            string _engine = AnnouncementEngines.FromCombo(ComboBoxAnnouncementEngine.SelectedIndex);

            if (_engine == VoiceEngineChoice.ReadAnnunciation())
            {
                return;
            }

            VoiceEngineChoice.SaveAnnunciation(_engine);
            ShowEngineChoices();

            // The downloaded voice chosen here is started now. StartPiperAfterChoiceAsync
            // catches and logs its own failures, so its task is not awaited.
            if (_engine == "piper")
            {
                StartPiperAfterChoiceAsync();
            }
        }

        /// <summary>
        /// Starts the downloaded voice once it has been chosen: checks that the voice
        /// program is there, then loads the saved voice.
        /// </summary>
        private async Task StartPiperAfterChoiceAsync()
        {
            try
            {
                // Choosing the downloaded voice undoes an earlier Windows-speech choice, so the
                // missing-program panel can show again.
                _useWindowsVoice = false;
                await RefreshMissingVoiceProgramAsync();
                await LoadSavedPiperVoiceAsync(announceFailures: true);
            }
            catch (Exception _exc)
            {
                SimpleFileLogger.LogWarning("Voice Support could not start the downloaded voice.", _exc);
            }
        }

        private void VoiceEngineChoice_Changed(object? sender, VoiceEngineChangedEventArgs changed)
        {
            // Changes can be raised before the handle exists or after dispose. At those times
            // there is nothing to update, and BeginInvoke would fail.
            if (IsDisposed == true || IsHandleCreated == false)
            {
                return;
            }

            ShowEngineChoices();
        }
    }
}
