/*
 * Listens to a chosen microphone, turns speech into verse references the operator can put on
 * screen, and keeps a list of the verses planned for a service. Device setup runs FillDevices,
 * then BindDevices, then SelectSaved, then EnsureOpen, which registers OnSamples with
 * ScriptureCaptureHub. OnSamples collects audio into chunks and, one request at a time, sends each
 * chunk to the transcriber; the text comes back through AcceptTranscript into a
 * ScriptureListenQueue, whose waiting cards BindCards draws. The verse list is built by Compose
 * from sermon-note rows, written-in verses and verses heard and shown, and BindSermon redraws it.
 * Background work reaches the controls only through Post or BeginInvoke, and the counters
 * _openTicket and _sermonLoad let late results from replaced work be dropped.
 */
using PrineZo.UI;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// Most members read and write controls directly and expect the UI thread. Only ShowNotice,
    /// ClearNotice and MarkSermonShown marshal themselves, and background work comes back through
    /// Post.
    /// </summary>
    public sealed class ScriptureListenPanel : UserControl
    {
        /// <summary>
        /// Where a verse-list row came from. Added rows get a Remove button, Heard rows never get a
        /// paste box, and SendVerse sends a Heard row's stored line as it stands.
        /// </summary>
        private enum VerseOrigin
        {
            Planned,
            Added,
            Heard
        }

        /// <summary>
        /// One row of the composed verse list. Key is the match key used to drop duplicates, look
        /// up sent marks and drafts, and find the row to scroll to. Line is filled only for Heard
        /// rows, and Heard decides whether the tick shows.
        /// </summary>
        private readonly record struct VerseLine(SermonVerseRow Row, VerseOrigin Origin, string Key, string Line, bool Heard);
        /// <summary>
        /// A verse sent from a heard card that was on neither the planned nor the added list, kept
        /// with the stage line that was shown and its match key.
        /// </summary>
        private readonly record struct HeardVerse(string Display, string Line, string Key);

        /// <summary>
        /// Set only by ShowSampleEditWords; while true, SaveSermonPaste returns before writing
        /// anything.
        /// </summary>
        private bool _screenshotWords;
        /// <summary>
        /// True when the panel runs without capture. Listening, testing, device picking and
        /// settings reloads all return early while it is set.
        /// </summary>
        private bool _sample;
        private Label _title = null!;
        private Label _deviceLabel = null!;
        private ComboBox _device = null!;
        private RockToggle _listenSwitch = null!;
        private RockPillButton _test = null!;
        private Label _deviceNote = null!;
        private RockPillButton _listen = null!;
        private RockPillButton _stop = null!;
        private Label _thresholdLabel = null!;
        private NumericUpDown _threshold = null!;
        private RockToggle _auto = null!;
        private Label _levelCaption = null!;
        private ProgressBar _level = null!;
        private Label _heard = null!;
        private FlowLayoutPanel _cards = null!;
        private Label _recentCaption = null!;
        private Label _status = null!;
        /// <summary>
        /// The designer font of the status label, put back by StatusText after ShowNotice switches
        /// to the bold copy.
        /// </summary>
        private Font? _statusFont;
        /// <summary>
        /// A bold copy of the status font made in AdoptDesignerControls, used by ShowNotice and
        /// disposed in Dispose.
        /// </summary>
        private Font? _statusBold;
        private Label _editLabel = null!;
        private TextBox _edit = null!;
        private RockPillButton _apply = null!;
        private ComboBox _sermonTranslation = null!;
        private FlowLayoutPanel _sermonFlow = null!;
        private Label _referenceNote = null!;
        /// <summary>
        /// Planned rows collected from the current sermon body; ApplySermon and ShowNoSermon
        /// replace the whole list.
        /// </summary>
        private readonly List<SermonVerseRow> _sermon = [];
        /// <summary>
        /// Written-in verse texts for _sermonDate, reloaded from SermonVerseAdded whenever a sermon
        /// is applied.
        /// </summary>
        private readonly List<string> _added = [];
        /// <summary>
        /// Verses sent from cards that are not otherwise listed, newest first, held to 12 entries
        /// by Remember.
        /// </summary>
        private readonly List<HeardVerse> _heardOnly = [];
        /// <summary>
        /// Match keys of every verse sent from a card or from the sermon list; Compose ticks the
        /// rows whose key is here.
        /// </summary>
        private readonly HashSet<string> _heardKeys = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keys reported through MarkSermonShown. A row in this set shows the sent label and a
        /// Resend button, and BindSermon skips it when choosing the row to scroll to.
        /// </summary>
        private readonly HashSet<string> _sermonSent = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Typed paste-box text by row key. BindSermon disposes and rebuilds every row, so unsaved
        /// words live here between rebuilds.
        /// </summary>
        private readonly Dictionary<string, string> _sermonDraft = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Raised while FillSermonTranslations fills the combo, so the selection changes it makes
        /// do not rebuild the list.
        /// </summary>
        private bool _fillingSermon;
        /// <summary>
        /// Generation count for sermon loads. ShowSermonNotes and LoadSermonVerses each raise it,
        /// and a mailbox lookup applies its result only if the count has not moved since it
        /// started.
        /// </summary>
        private int _sermonLoad;
        private DateTime _sermonDate;
        /// <summary>
        /// Key of the row whose paste box is open; an empty string means no box is open.
        /// </summary>
        private string _pasteKey = string.Empty;
        /// <summary>
        /// Re-entry guard for Arrange, whose rebuilds can cause layout and resize calls that come
        /// back into it.
        /// </summary>
        private bool _arranging;
        /// <summary>
        /// Set while code itself changes the device combo or saves the device choice, so
        /// OnDevicePicked and OnSettingsChanged can tell those changes from the operator's.
        /// </summary>
        private bool _binding;
        /// <summary>
        /// Set by SetSwitch so the CheckedChanged its change raises does not run OnSwitch.
        /// </summary>
        private bool _syncSwitch;
        private bool _listening;
        private bool _testing;
        /// <summary>
        /// Set when the device fails or does not open in time; FinishTest then ends a test without
        /// sending audio.
        /// </summary>
        private bool _openFailed;
        /// <summary>
        /// Name of the last device reported open; MarkOpened uses it to treat a repeat open as a
        /// refresh.
        /// </summary>
        private string _openedFor = string.Empty;
        /// <summary>
        /// Each EnsureOpen takes the next number and Dispose raises it too. The background open
        /// compares its own number with this field and drops its result when a newer open or a
        /// dispose has happened.
        /// </summary>
        private int _openTicket;
        /// <summary>
        /// Time of the last silence log line, so silence is logged at most once a second.
        /// </summary>
        private DateTime _silenceLogged;
        /// <summary>
        /// Cancelled in Dispose, which stops pending transcriptions and the test timer in
        /// WatchTest.
        /// </summary>
        private readonly CancellationTokenSource _life = new();
        private IScriptureTranscriber? _transcriber;

        private static readonly Color SendGreen = Color.FromArgb(21, 128, 61);
        private static readonly Color ViewBlue = Color.FromArgb(29, 78, 216);

        /// <summary>
        /// Lock for _chunk and _testSamples. OnSamples appends to them, and the start, test and
        /// finish paths clear or copy them.
        /// </summary>
        private readonly object _audioGate = new();
        private readonly List<float> _chunk = [];
        /// <summary>
        /// Zero when no speech request is running and one while a request is running. It is only
        /// changed through Interlocked, so only one chunk is transcribed at a time.
        /// </summary>
        private int _busy;
        /// <summary>
        /// DateTime.MaxValue until MarkOpened sets a real deadline 10 seconds after the device
        /// opens.
        /// </summary>
        private DateTime _testEnds;
        private readonly List<float> _testSamples = [];
        private DateTime _levelLogged;
        /// <summary>
        /// Last device list found by FillDevices. Post drops work when no handle exists yet, so
        /// OnHandleCreated binds this list itself.
        /// </summary>
        private IReadOnlyList<ScriptureCaptureDevice>? _pendingDevices;

        /// <summary>
        /// Holds the cards waiting to be sent. ReadChoices copies the threshold and auto-show
        /// choices into it before each transcript is considered.
        /// </summary>
        private readonly ScriptureListenQueue _queue = new();
        private List<ScriptureCaptureDevice> _devices = [];
        /// <summary>
        /// Id of the card whose reference is in the edit box. Guid.Empty means Apply adds
        /// written-in verses instead of replacing a card.
        /// </summary>
        private Guid _editing;

        /// <summary>
        /// Designer-made controls. AdoptDesignerControls copies them into the short fields used
        /// everywhere else; note that PanelScriptureRecent becomes the verse list _sermonFlow.
        /// </summary>
        private Label LabelScriptureListen = null!;
        private Label LabelScriptureDevice = null!;
        private ComboBox ComboScriptureDevice = null!;
        private Label LabelScriptureLevel = null!;
        private ProgressBar ProgressScriptureLevel = null!;
        private RockToggle ToggleScriptureListen = null!;
        private RockPillButton ButtonScriptureTest = null!;
        private Label LabelScriptureDeviceNote = null!;
        private FlowLayoutPanel FlowScriptureListen = null!;
        private RockPillButton ButtonScriptureListen = null!;
        private RockPillButton ButtonScriptureStop = null!;
        private FlowLayoutPanel FlowScriptureConfidence = null!;
        private Label LabelScriptureThreshold = null!;
        private NumericUpDown NumberScriptureThreshold = null!;
        private RockToggle ToggleScriptureAuto = null!;
        private Label LabelScriptureHeard = null!;
        private FlowLayoutPanel PanelScriptureCards = null!;
        private Label LabelScriptureRecent = null!;
        private FlowLayoutPanel PanelScriptureRecent = null!;
        private Label LabelScriptureStatus = null!;
        private FlowLayoutPanel FlowScriptureEdit = null!;
        private Label LabelScriptureEdit = null!;
        private TextBox TextScriptureEdit = null!;
        private RockPillButton ButtonScriptureApply = null!;
        private ComboBox ComboScriptureSermonTranslation = null!;
        private Label LabelScriptureReferenceNote = null!;

        /// <summary>
        /// Raised with the finished stage line whenever a card, a sermon row or a heard row is
        /// sent.
        /// </summary>
        public event Action<string>? ShowRequested;
        /// <summary>
        /// Raised just before ShowRequested for a sermon row, with the reference, its words and the
        /// translation name.
        /// </summary>
        public event Action<string, string, string>? PrepareSermon;

        /// <summary>
        /// Hidden from the designer and never serialized into designer code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<ScriptureQueueCard, bool>? AutoShowAllowed { get; set; }

        /// <summary>
        /// Builds and wires the controls but does not call StartLive. No device is listed, no
        /// settings event is joined and no verses load until StartLive(bool) is called.
        /// </summary>
        public ScriptureListenPanel()
        {
            InitializeComponent();
            AdoptDesignerControls();
            ApplyWords();
            WireEvents();
        }

        /// <summary>
        /// A sample panel gets no transcriber; a live one gets a new ChurchScriptureTranscriber.
        /// </summary>
        public ScriptureListenPanel(bool sample)
            : this(sample, sample ? null : new ChurchScriptureTranscriber())
        {
        }

        /// <summary>
        /// The order matters: ApplyWords and WireEvents use the short fields that
        /// AdoptDesignerControls sets, and StartLive needs both done.
        /// </summary>
        public ScriptureListenPanel(bool sample, IScriptureTranscriber? transcriber)
        {
            InitializeComponent();
            AdoptDesignerControls();
            ApplyWords();
            WireEvents();
            StartLive(sample, transcriber);
        }

        /// <summary>
        /// Maps each designer control to the short field the rest of the class uses, then keeps the
        /// status font and makes its bold copy.
        /// </summary>
        private void AdoptDesignerControls()
        {
            _title = LabelScriptureListen;
            _deviceLabel = LabelScriptureDevice;
            _device = ComboScriptureDevice;
            _listenSwitch = ToggleScriptureListen;
            _test = ButtonScriptureTest;
            _deviceNote = LabelScriptureDeviceNote;
            _listen = ButtonScriptureListen;
            _stop = ButtonScriptureStop;
            _thresholdLabel = LabelScriptureThreshold;
            _threshold = NumberScriptureThreshold;
            _auto = ToggleScriptureAuto;
            _levelCaption = LabelScriptureLevel;
            _level = ProgressScriptureLevel;
            _heard = LabelScriptureHeard;
            _cards = PanelScriptureCards;
            _recentCaption = LabelScriptureRecent;
            _editLabel = LabelScriptureEdit;
            _edit = TextScriptureEdit;
            _apply = ButtonScriptureApply;
            _sermonTranslation = ComboScriptureSermonTranslation;
            _sermonFlow = PanelScriptureRecent;
            _referenceNote = LabelScriptureReferenceNote;
            _status = LabelScriptureStatus;
            _statusFont = _status.Font;
            _statusBold = new Font(_status.Font, FontStyle.Bold);
        }

        /// <summary>
        /// Sets an ordinary, non-problem status line in dark text and normal weight. If the
        /// reference note currently holds text, the new status is stored but stays hidden behind
        /// the note; otherwise the status shows and the note hides.
        /// </summary>
        private string StatusText
        {
            set
            {
                _status.ForeColor = Color.FromArgb(17, 17, 17);
                _status.Font = _statusFont!;
                _status.Text = value;
                if (_referenceNote is not null && _referenceNote.Text.Length > 0)
                {
                    _status.Visible = false;
                    _referenceNote.Visible = true;
                    return;
                }
                _status.Visible = true;
                if (_referenceNote is not null)
                {
                    _referenceNote.Visible = false;
                }
            }
        }

        /// <summary>
        /// Shows a bold status line, dark red when problem is true. It clears the reference note so
        /// the notice is not hidden behind it; a null message shows as an empty line.
        /// </summary>
        public void ShowNotice(string message, bool problem)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowNotice(message, problem)));
                return;
            }
            _status.Font = _statusBold;
            _status.ForeColor = problem ? Color.FromArgb(127, 29, 29) : Color.FromArgb(17, 17, 17);
            _status.Text = message ?? string.Empty;
            _status.Visible = true;
            if (_referenceNote is not null)
            {
                _referenceNote.Text = string.Empty;
                _referenceNote.Visible = false;
            }
        }

        /// <summary>
        /// Goes through StatusText, which also puts back the normal font and color a notice may
        /// have set.
        /// </summary>
        public void ClearNotice()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ClearNotice));
                return;
            }
            StatusText = string.Empty;
        }

        /// <summary>
        /// Fills every caption from Strings. The level caption starts at 0 until the first sample
        /// arrives. The reference note is emptied before StatusText runs, so the empty-state status
        /// is visible.
        /// </summary>
        private void ApplyWords()
        {
            _title.Text = Strings.Get("ScriptureListen_Title");
            _deviceLabel.Text = Strings.Get("ScriptureListen_DeviceLabel");
            _listenSwitch.Text = Strings.Get("ScriptureListen_Switch");
            _test.Text = Strings.Get("ScriptureListen_Test");
            _listen.Text = Strings.Get("ScriptureListen_Listen");
            _stop.Text = Strings.Get("ScriptureListen_Stop");
            _thresholdLabel.Text = Strings.Get("ScriptureListen_ThresholdLabel");
            _auto.Text = Strings.Get("ScriptureListen_Auto");
            _levelCaption.Text = Strings.Get("ScriptureListen_Level") + " 0";
            _heard.Text = Strings.Get("ScriptureListen_HeardLine");
            _recentCaption.Text = Strings.Get("ScriptureVerse_Label");
            _editLabel.Text = Strings.Get("ScriptureListen_EditLabel");
            _apply.Text = Strings.Get("ScriptureVerse_Add");
            _referenceNote.Text = string.Empty;
            FillSermonTranslations();
            StatusText = Strings.Get("ScriptureListen_Empty");
        }

        /// <summary>
        /// Typing in the reference box clears any reference note at once; the tooltips are bound to
        /// the designer controls by their resource keys.
        /// </summary>
        private void WireEvents()
        {
            _device.SelectedIndexChanged += (_, _) => OnDevicePicked();
            _listenSwitch.CheckedChanged += (_, _) => OnSwitch();
            _test.Click += (_, _) => BeginTest();
            _listen.Click += (_, _) => StartListen();
            _stop.Click += (_, _) => StopListen();
            _apply.Click += (_, _) => ApplyEdit();
            _edit.TextChanged += (_, _) => ReferenceNote(string.Empty);
            _sermonTranslation.SelectedIndexChanged += (_, _) => OnSermonTranslationChanged();
            LorleVelToolTips.Set(ComboScriptureDevice, "ScriptureListen_Device_ToolTip");
            LorleVelToolTips.Set(ToggleScriptureListen, "ScriptureListen_Switch_ToolTip");
            LorleVelToolTips.Set(ButtonScriptureTest, "ScriptureListen_Test_ToolTip");
            LorleVelToolTips.Set(LabelScriptureDeviceNote, "ScriptureListen_DeviceNote_ToolTip");
            LorleVelToolTips.Set(ButtonScriptureListen, "ScriptureListen_Listen_ToolTip");
            LorleVelToolTips.Set(ButtonScriptureStop, "ScriptureListen_Stop_ToolTip");
            LorleVelToolTips.Set(NumberScriptureThreshold, "ScriptureListen_Threshold_ToolTip");
            LorleVelToolTips.Set(ToggleScriptureAuto, "ScriptureListen_Auto_ToolTip");
            LorleVelToolTips.Set(ProgressScriptureLevel, "ScriptureListen_Level_ToolTip");
            LorleVelToolTips.Set(LabelScriptureHeard, "ScriptureListen_HeardLine_ToolTip");
            LorleVelToolTips.Set(LabelScriptureRecent, "ScriptureListen_Recent_ToolTip");
            LorleVelToolTips.Set(TextScriptureEdit, "ScriptureListen_EditBox_ToolTip");
            LorleVelToolTips.Set(ButtonScriptureApply, "ScriptureListen_ApplyEdit_ToolTip");
            LorleVelToolTips.Set(ComboScriptureSermonTranslation, "ScriptureSermon_Translation_ToolTip");
        }

        /// <summary>
        /// Public entry for panels built with the parameterless constructor; it picks the
        /// transcriber the same way the one-argument constructor does.
        /// </summary>
        public void StartLive(bool sample)
        {
            StartLive(sample, sample ? null : new ChurchScriptureTranscriber());
        }

        /// <summary>
        /// Joins the static capture-failure event (live only) and the settings event; Dispose
        /// leaves both. A sample panel gets a single placeholder device, selected under _binding so
        /// OnDevicePicked ignores it. A live panel lists real devices in the background.
        /// </summary>
        private void StartLive(bool sample, IScriptureTranscriber? transcriber)
        {
            _sample = sample;
            _transcriber = transcriber;
            if (!sample)
            {
                ScriptureCaptureHub.Failed += OnCaptureFailed;
            }
            ScriptureListenSettings.Changed += OnSettingsChanged;
            if (sample)
            {
                _device.Items.Add(Strings.Get("ScriptureListen_SampleDevice"));
                _binding = true;
                _device.SelectedIndex = 0;
                _binding = false;
            }
            else
            {
                FillDevices();
            }
            LoadSermonVerses();
        }

        /// <summary>
        /// Count of cards in the queue that have not been sent or dismissed.
        /// </summary>
        public int WaitingCount => _queue.Waiting.Count;

        /// <summary>
        /// Drives the sample through the same paths as live use. It sets a hint, passes two fixed
        /// transcripts with fixed times to AcceptTranscript, and loads fixed sermon-note text
        /// through ShowSermonNotes, which also makes any pending mailbox load stale.
        /// </summary>
        public void ShowSample()
        {
            _queue.SetHints([new ScriptureReference("Romans", 8, 28, 28)]);
            AcceptTranscript("Turn to Romans chapter eight verse twenty-eight", new DateTime(2026, 10, 25, 11, 0, 0, DateTimeKind.Utc));
            AcceptTranscript("Now verse four", new DateTime(2026, 10, 25, 11, 0, 5, DateTimeKind.Utc));
            var sample = "Scripture Reference(s): John 3:16" + Environment.NewLine +
                "Major Bullet Point 1: The range" + Environment.NewLine +
                "Verse number(s) for Major Bullet Point 1: John 3:16-18" + Environment.NewLine +
                "Major Bullet Point 2: The word" + Environment.NewLine +
                "Verse number(s) for Major Bullet Point 2: John 1:1" + Environment.NewLine;
            ShowSermonNotes(sample, new DateTime(2026, 10, 25));
            StatusText = Strings.Get("ScriptureListen_Sample");
            Arrange();
        }

        /// <summary>
        /// Builds the sample with an open paste box. It selects the translation named NIV if the
        /// combo has it, then opens a box with placeholder words on the single John 3:16 row. A row
        /// whose display has a dash is a range and is passed over.
        /// </summary>
        public void ShowSampleEditWords()
        {
            _screenshotWords = true;
            ShowSample();
            for (var index = 0; index < _sermonTranslation.Items.Count; index++)
            {
                if (string.Equals(_sermonTranslation.Items[index]?.ToString(), "NIV", StringComparison.OrdinalIgnoreCase))
                {
                    _sermonTranslation.SelectedIndex = index;
                    break;
                }
            }
            foreach (var item in Compose())
            {
                if (item.Row.Display.Contains("John 3:16", StringComparison.OrdinalIgnoreCase) &&
                    !item.Row.Display.Contains('-'))
                {
                    _sermonDraft[item.Key] = "Sample words for this verse.";
                    _pasteKey = item.Key;
                    BindSermon();
                    WidenSamplePasteBox();
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the paste box by its control name. It makes the box at least 28 pixels tall and
        /// grows its row to the box bottom plus 4, then stops at the first match.
        /// </summary>
        private void WidenSamplePasteBox()
        {
            if (_sermonFlow == null)
            {
                return;
            }
            foreach (Control row in _sermonFlow.Controls)
            {
                foreach (Control child in row.Controls)
                {
                    if (string.Equals(child.Name, "TextScriptureSermonPaste", StringComparison.Ordinal))
                    {
                        if (child.Height < 28)
                        {
                            child.Height = 28;
                        }
                        if (row.Height < child.Bottom + 4)
                        {
                            row.Height = child.Bottom + 4;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raising _sermonLoad makes any mailbox lookup still running from LoadSermonVerses discard
        /// its result. Only the date part of serviceDate is kept.
        /// </summary>
        public void ShowSermonNotes(string body, DateTime serviceDate)
        {
            _sermonLoad++;
            _sermonDate = serviceDate.Date;
            ApplySermon(body);
        }

        /// <summary>
        /// The note label shows only when it has text. With text, its tooltip is the note followed
        /// on a new line by the standard device-note help, unless the two are the same; with no
        /// text, the standard help key is put back.
        /// </summary>
        private void SetDeviceNote(string text)
        {
            _deviceNote.Text = text ?? string.Empty;
            _deviceNote.Visible = _deviceNote.Text.Length > 0;
            // The help tip holds the hint whenever something else occupies the line.
            if (_deviceNote.Text.Length == 0)
            {
                LorleVelToolTips.Set(_deviceNote, "ScriptureListen_DeviceNote_ToolTip", true);
                return;
            }
            var baseline = Strings.Get("ScriptureListen_DeviceNote_ToolTip");
            var shown = _deviceNote.Text;
            if (baseline.Length > 0 && !string.Equals(baseline, shown, StringComparison.Ordinal))
            {
                shown += Environment.NewLine + baseline;
            }
            LorleVelToolTips.SetWords(_deviceNote, shown, false);
        }

        /// <summary>
        /// Rebuilds the cards and the verse list. It returns during InitializeComponent, where
        /// setting Size raises OnResize before _cards is assigned, and while a rebuild is already
        /// running.
        /// </summary>
        public void Arrange()
        {
            if (_arranging || IsDisposed || _cards == null)
            {
                return;
            }
            _arranging = true;
            try
            {
                BindCards();
                BindSermon();
            }
            finally
            {
                _arranging = false;
            }
        }

        /// <summary>
        /// Devices listed before the handle existed could not be posted, so they are bound here
        /// once the handle is created.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_pendingDevices != null && !_sample)
            {
                BindDevices(_pendingDevices);
            }
        }

        /// <summary>
        /// Card and row widths come from the panels' client widths, so any resize rebuilds both
        /// lists.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Arrange();
        }

        /// <summary>
        /// Runs on the UI thread (live transcripts arrive through Post). The threshold is read
        /// first, so a control value of 75 becomes 0.75 for Consider. Previews are filled only for
        /// new cards. The heard line and log always update, but the status changes only when a card
        /// was added. The decision is returned so callers can see the counts.
        /// </summary>
        public ScriptureQueueDecision AcceptTranscript(string heard, DateTime? utcNow = null)
        {
            ReadChoices();
            var decision = _queue.Consider(heard, utcNow ?? DateTime.UtcNow);
            foreach (var queued in decision.Added)
            {
                queued.Preview = ScriptureReferenceCheck.Preview(queued.Reference);
            }
            BindCards();
            _heard.Text = Strings.Get("ScriptureListen_HeardLine") + " " + (heard ?? string.Empty).Trim();
            SimpleFileLogger.LogInfo("Live scripture transcript. " + (heard ?? string.Empty).Trim());
            SimpleFileLogger.LogInfo("Live scripture parse. Added " + decision.Added.Count.ToString(CultureInfo.InvariantCulture) +
                ", below confidence " + decision.RejectedLow.ToString(CultureInfo.InvariantCulture) + ", repeated " +
                decision.RejectedRepeat.ToString(CultureInfo.InvariantCulture) + ".");
            foreach (var queued in decision.Added)
            {
                SimpleFileLogger.LogInfo("Live scripture card created. " + queued.Reference.Display);
            }
            if (decision.Added.Count > 0)
            {
                StatusText = Strings.Get("ScriptureListen_Heard");
            }
            return decision;
        }

        /// <summary>
        /// Raising _openTicket makes a device open still in flight drop its result, and cancelling
        /// _life stops transcriptions and the test timer. Unlisten runs on a pool thread so
        /// releasing the device does not hold up disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _openTicket++;
                _life.Cancel();
                ScriptureListenSettings.Changed -= OnSettingsChanged;
                ScriptureCaptureHub.Failed -= OnCaptureFailed;
                _statusBold?.Dispose();
                _statusBold = null;
                _ = Task.Run(() => ScriptureCaptureHub.Unlisten(this));
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Device listing is given 4 seconds off the UI thread. The result goes into
        /// _pendingDevices before it is posted, so OnHandleCreated can bind it if Post found no
        /// handle.
        /// </summary>
        private void FillDevices()
        {
            StatusText = Strings.Get("ScriptureListen_Listing");
            _ = Task.Run(() =>
            {
                var devices = ScriptureCaptureDevices.ListWithin(TimeSpan.FromSeconds(4));
                _pendingDevices = devices;
                Post(() => BindDevices(devices));
            });
        }

        /// <summary>
        /// Copies the list and refills the combo under _binding so the refill does not count as a
        /// pick, then lets SelectSaved choose and open the saved device.
        /// </summary>
        private void BindDevices(IReadOnlyList<ScriptureCaptureDevice> devices)
        {
            if (IsDisposed)
            {
                return;
            }
            _devices = [.. devices];
            _binding = true;
            try
            {
                _device.Items.Clear();
                foreach (var device in _devices)
                {
                    _device.Items.Add(device);
                }
            }
            finally
            {
                _binding = false;
            }
            SelectSaved();
        }

        /// <summary>Selects the remembered microphone, or says it is not plugged in.</summary>
        private void SelectSaved()
        {
            if (IsDisposed || _sample)
            {
                return;
            }
            // The saved device is matched by Id with an ordinal comparison; the name is used only
            // for messages.
            var (id, name) = ScriptureListenSettings.Read();
            var index = _devices.FindIndex(device => string.Equals(device.Id, id, StringComparison.Ordinal));
            _binding = true;
            try
            {
                // With no match the index is -1, which leaves the combo with nothing selected.
                _device.SelectedIndex = index;
            }
            finally
            {
                _binding = false;
            }
            // With no match: a saved name means the saved device is absent, so it is reported
            // missing. With nothing saved and no devices, the no-devices note shows. With nothing
            // saved but devices present, the panel waits for a pick.
            if (index < 0)
            {
                if (name.Length > 0)
                {
                    ShowMissing(name);
                    return;
                }
                if (_devices.Count == 0)
                {
                    SetDeviceNote(Strings.Get("ScriptureListen_NoDevices"));
                    StatusText = _deviceNote.Text;
                    Arrange();
                }
                return;
            }
            // The saved device is present: clear any old note and open it.
            SetDeviceNote(string.Empty);
            EnsureOpen();
        }

        /// <summary>
        /// The settings event is posted to the UI thread before it touches the combo. The _binding
        /// test runs when the posted action runs, not when the event is raised.
        /// </summary>
        private void OnSettingsChanged()
        {
            Post(() =>
            {
                if (_binding || _sample)
                {
                    return;
                }
                SelectSaved();
            });
        }

        /// <summary>
        /// Operator picks are saved as the remembered device, and _openFailed is cleared so the new
        /// device gets a fresh open.
        /// </summary>
        private void OnDevicePicked()
        {
            if (_binding || _sample)
            {
                return;
            }
            if (_device.SelectedItem is not ScriptureCaptureDevice device)
            {
                return;
            }
            _binding = true;
            try
            {
                ScriptureListenSettings.Save(device.Id, device.Name);
            }
            finally
            {
                _binding = false;
            }
            SetDeviceNote(string.Empty);
            _openFailed = false;
            EnsureOpen();
        }

        /// <summary>
        /// Turning the switch on runs the whole StartListen path. Turning it off only clears
        /// _listening: the device stays open, the level meter keeps moving and no more chunks are
        /// collected.
        /// </summary>
        private void OnSwitch()
        {
            if (_syncSwitch)
            {
                return;
            }
            if (_listenSwitch.Checked)
            {
                StartListen();
                return;
            }
            _listening = false;
            StatusText = Strings.Get("ScriptureListen_Stopped");
            SimpleFileLogger.LogInfo("Live scripture listening switched off.");
        }

        /// <summary>
        /// The control holds whole percents from 50 to 99, so 80 becomes 0.80.
        /// </summary>
        private void ReadChoices()
        {
            _queue.Threshold = (double)_threshold.Value / 100D;
            _queue.AutoShow = _auto.Checked;
        }

        /// <summary>
        /// Each refusal turns the switch back off through SetSwitch so OnSwitch does not run again.
        /// A successful start reloads the note hints and the verse list, and it empties _chunk so
        /// audio from before the press is not sent.
        /// </summary>
        private void StartListen()
        {
            if (_sample || _transcriber == null)
            {
                StatusText = Strings.Get("ScriptureListen_Sample");
                SetSwitch(false);
                return;
            }
            SimpleFileLogger.LogInfo("Live scripture Listen pressed. Device " + DeviceName() + ".");
            if (_device.SelectedItem is not ScriptureCaptureDevice)
            {
                StatusText = Strings.Get("ScriptureListen_NoDevice");
                SetSwitch(false);
                return;
            }
            if (_transcriber is ChurchScriptureTranscriber live && !live.KeyReady)
            {
                SimpleFileLogger.LogWarning("Live scripture speech request was not sent. Accounts, AI Services has no xAI key.");
                StatusText = Strings.Get("ScriptureListen_NeedKey");
                SetSwitch(false);
                return;
            }
            ReadChoices();
            LoadHints();
            LoadSermonVerses();
            lock (_audioGate)
            {
                _chunk.Clear();
            }
            _listening = true;
            _openFailed = false;
            SetSwitch(true);
            StatusText = Strings.Get("ScriptureListen_Listening");
            EnsureOpen();
        }

        /// <summary>
        /// Ends listening and any test. The device is not closed here, so EnsureOpen on the next
        /// start may find it already open.
        /// </summary>
        private void StopListen()
        {
            _listening = false;
            _testing = false;
            SetSwitch(false);
            StatusText = Strings.Get("ScriptureListen_Stopped");
            SimpleFileLogger.LogInfo("Live scripture Stop pressed.");
        }

        /// <summary>
        /// The device id and name are read on the UI thread, and the open runs on the pool under a
        /// new ticket.
        /// </summary>
        private void EnsureOpen()
        {
            if (_sample || _device.SelectedItem is not ScriptureCaptureDevice device)
            {
                return;
            }
            var ticket = ++_openTicket;
            var id = device.Id;
            var name = device.Name;
            // The open happens off the UI thread, so a slow microphone never
            // freezes what is on the operator's screen. A failure is observed
            // here, never thrown unobserved.
            _ = Task.Run(() =>
            {
                // Another open or a dispose has happened since this one was queued, so this one
                // does nothing.
                if (ticket != _openTicket)
                {
                    return;
                }
                try
                {
                    // Listen runs in its own task so the wait can be bounded at 5 seconds; a late
                    // open does not report back.
                    var open = Task.Run(() => ScriptureCaptureHub.Listen(this, id, OnSamples));
                    var finished = open.Wait(TimeSpan.FromSeconds(5));
                    if (ticket != _openTicket)
                    {
                        return;
                    }
                    if (!finished)
                    {
                        SimpleFileLogger.LogWarning("Live scripture device did not open in time. " + name + ".");
                        Post(() => ShowTimeout(name));
                        return;
                    }
                    // Rethrows any failure from the open as the original exception, which the
                    // catch below logs and shows.
                    open.GetAwaiter().GetResult();
                    if (ticket != _openTicket)
                    {
                        return;
                    }
                    Post(() => MarkOpened(name));
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Live scripture device did not open. " + name + ". " + exception.Message, exception);
                    if (ticket == _openTicket)
                    {
                        Post(() => ShowMissing(name));
                    }
                }
            });
        }

        /// <summary>
        /// Clears failure state and the note. Only a first open of a new device name starts the
        /// test deadline and is logged. Starting the deadline here means a slow open does not eat
        /// into the 10 seconds of test audio.
        /// </summary>
        private void MarkOpened(string name)
        {
            if (IsDisposed)
            {
                return;
            }
            _openFailed = false;
            SetDeviceNote(string.Empty);
            // A repeated open of the same device changes nothing else.
            if (string.Equals(_openedFor, name, StringComparison.Ordinal))
            {
                Arrange();
                return;
            }
            _openedFor = name;
            if (_testing)
            {
                _testEnds = DateTime.UtcNow.AddSeconds(10);
            }
            SimpleFileLogger.LogInfo("Live scripture device opened. " + name + ".");
            Arrange();
        }

        /// <summary>
        /// Ends listening and testing, turns the switch off, and puts the same formatted message on
        /// the device note and the status line.
        /// </summary>
        private void ShowMissing(string name)
        {
            _openFailed = true;
            _listening = false;
            _testing = false;
            SetSwitch(false);
            var text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_DeviceMissing"), name);
            SetDeviceNote(text);
            StatusText = text;
            SimpleFileLogger.LogWarning("Live scripture device missing. " + name + ".");
            Arrange();
        }

        /// <summary>
        /// Same reset as ShowMissing, with the timeout text; the log line for this case is written
        /// in EnsureOpen.
        /// </summary>
        private void ShowTimeout(string name)
        {
            _openFailed = true;
            _listening = false;
            _testing = false;
            SetSwitch(false);
            var text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_OpenTimeout"), name);
            SetDeviceNote(text);
            StatusText = text;
            Arrange();
        }

        /// <summary>
        /// The device name is read when the event arrives. If no name is known, the exception
        /// message stands in the name's place in the missing-device text.
        /// </summary>
        private void OnCaptureFailed(Exception exception)
        {
            var name = DeviceName();
            Post(() =>
            {
                SimpleFileLogger.LogError("Live scripture device stopped. " + name + ". " + exception.Message, exception);
                ShowMissing(name.Length == 0 ? exception.Message : name);
            });
        }

        /// <summary>
        /// Uses today's sermon notes, if any, as reference hints for the queue. A read failure is
        /// logged and leaves the earlier hints in place.
        /// </summary>
        private void LoadHints()
        {
            try
            {
                if (SermonNotesStore.ForActiveChurch().TryGet(DateTime.Today, out var body))
                {
                    var seen = SpokenScripture.Parse(body);
                    _queue.SetHints(seen.Hits.Select(hit => hit.Reference));
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read sermon notes for scripture hints.", exception);
            }
        }

        /// <summary>
        /// Every callback clamps the level to 0 through 100 and posts it to the meter; the level
        /// log line is written at most once a second. While testing, every sample is kept, silent
        /// or not. Once the deadline passes, each callback posts FinishTest until FinishTest clears
        /// _testing, and its guard makes the extra posts do nothing.
        /// </summary>
        private void OnSamples(float[] samples, int level)
        {
            var shown = Math.Clamp(level, 0, 100);
            if ((DateTime.UtcNow - _levelLogged).TotalSeconds >= 1)
            {
                _levelLogged = DateTime.UtcNow;
                SimpleFileLogger.LogInfo("Live scripture audio level " + shown.ToString(CultureInfo.InvariantCulture) + ".");
            }
            Post(() => ShowLevel(shown));
            if (_testing)
            {
                lock (_audioGate)
                {
                    _testSamples.AddRange(samples);
                }
                if (DateTime.UtcNow >= _testEnds)
                {
                    Post(FinishTest);
                }
                return;
            }
            if (!_listening || _transcriber == null)
            {
                return;
            }
            // Callbacks with level 0 are left out of the chunk, so a chunk gathers only callbacks
            // that had sound.
            if (shown <= 0)
            {
                if ((DateTime.UtcNow - _silenceLogged).TotalSeconds >= 1)
                {
                    _silenceLogged = DateTime.UtcNow;
                    SimpleFileLogger.LogInfo("Live scripture speech request skipped. The microphone was silent.");
                }
                return;
            }
            float[]? copy = null;
            lock (_audioGate)
            {
                _chunk.AddRange(samples);
                // A chunk is sent once it reaches 64000 samples. For example, callbacks of 1600
                // samples fill one after 40 non-silent callbacks; the copy lets the list be
                // cleared at once under the lock.
                if (_chunk.Count >= 64000)
                {
                    copy = [.. _chunk];
                    _chunk.Clear();
                }
            }
            if (copy == null)
            {
                return;
            }
            // One request a time.
            if (Interlocked.CompareExchange(ref _busy, 1, 0) != 0)
            {
                SimpleFileLogger.LogInfo("Live scripture audio dropped. A speech request is already running.");
                return;
            }
            _ = Task.Run(async () =>
            {
                try
                {
                    // The request uses _life's token, so Dispose cancels it; a cancellation skips
                    // the error log and status message.
                    var text = await _transcriber.TranscribeAsync(copy, _life.Token).ConfigureAwait(false);
                    if (IsDisposed || text.Length == 0)
                    {
                        if (!IsDisposed)
                        {
                            SimpleFileLogger.LogInfo("Live scripture transcript was empty.");
                        }
                        return;
                    }
                    Post(() => AcceptTranscript(text));
                }
                catch (Exception exception) when (exception is not OperationCanceledException)
                {
                    SimpleFileLogger.LogError("Live scripture speech response failed. " + exception.Message, exception);
                    Post(() => StatusText = Strings.Get("ScriptureListen_SpeechFailed"));
                }
                finally
                {
                    // The flag is released on success, empty text and failure alike, so the next
                    // full chunk can be sent.
                    Interlocked.Exchange(ref _busy, 0);
                }
            });
        }

        /// <summary>
        /// Level values arrive already clamped to 0 through 100, the bar's range.
        /// </summary>
        private void ShowLevel(int shown)
        {
            if (IsDisposed)
            {
                return;
            }
            _level.Value = shown;
            _levelCaption.Text = Strings.Get("ScriptureListen_Level") + " " + shown.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Shows whatever the microphone carries for a few seconds.</summary>
        private void BeginTest()
        {
            if (_sample || _transcriber == null)
            {
                StatusText = Strings.Get("ScriptureListen_Sample");
                return;
            }
            // A second press during a running test is ignored.
            if (_testing)
            {
                return;
            }
            // With nothing selected, a remembered device name means the saved microphone is
            // absent, and that is reported; otherwise the operator is asked to pick one.
            if (_device.SelectedItem is not ScriptureCaptureDevice device)
            {
                var (_, name) = ScriptureListenSettings.Read();
                if (name.Length > 0)
                {
                    ShowMissing(name);
                    return;
                }
                StatusText = Strings.Get("ScriptureListen_NoDevice");
                return;
            }
            if (_transcriber is ChurchScriptureTranscriber live && !live.KeyReady)
            {
                SimpleFileLogger.LogWarning("Live scripture speech request was not sent. Accounts, AI Services has no xAI key.");
                StatusText = Strings.Get("ScriptureListen_NeedKey");
                return;
            }
            // The deadline stays at DateTime.MaxValue until MarkOpened sets it, and WatchTest ends
            // the test after 18 seconds whatever happens.
            _testing = true;
            _openFailed = false;
            _testEnds = DateTime.MaxValue;
            lock (_audioGate)
            {
                _testSamples.Clear();
            }
            StatusText = Strings.Get("ScriptureListen_Testing");
            _heard.Text = Strings.Get("ScriptureListen_Testing");
            SimpleFileLogger.LogInfo("Live scripture test started. Device " + device.Name + ".");
            EnsureOpen();
            _ = WatchTest();
        }

        /// <summary>
        /// Ends the test after 18 seconds even if the device never opened or sent nothing. Dispose
        /// cancels the delay, and the posted FinishTest does nothing once the test is already over.
        /// </summary>
        private async Task WatchTest()
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(18), _life.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            Post(FinishTest);
        }

        /// <summary>
        /// _testing is cleared first so later posted calls return at once. After a failed open, the
        /// failure message is already showing, so nothing more is done.
        /// </summary>
        private void FinishTest()
        {
            if (!_testing || IsDisposed)
            {
                return;
            }
            _testing = false;
            if (_openFailed)
            {
                return;
            }
            float[] copy;
            lock (_audioGate)
            {
                copy = [.. _testSamples];
                _testSamples.Clear();
            }
            // No test audio, or no transcriber, means the silent-test message is shown on both the
            // status and the heard line.
            if (copy.Length == 0 || _transcriber == null)
            {
                StatusText = Strings.Get("ScriptureListen_TestSilent");
                _heard.Text = _status.Text;
                SimpleFileLogger.LogInfo("Live scripture test heard nothing.");
                return;
            }
            StatusText = Strings.Get("ScriptureListen_Testing");
            // The transcriber is kept in a local for the background task.
            var transcriber = _transcriber;
            _ = Task.Run(async () =>
            {
                try
                {
                    var text = await transcriber.TranscribeAsync(copy, _life.Token).ConfigureAwait(false);
                    Post(() => ShowTestHeard(text));
                }
                catch (Exception exception) when (exception is not OperationCanceledException)
                {
                    SimpleFileLogger.LogError("Live scripture speech response failed. " + exception.Message, exception);
                    Post(() => StatusText = Strings.Get("ScriptureListen_SpeechFailed"));
                }
            });
        }

        /// <summary>
        /// Empty or whitespace text is treated as silence; otherwise the words are shown in the
        /// test-heard message on both lines.
        /// </summary>
        private void ShowTestHeard(string text)
        {
            if (IsDisposed)
            {
                return;
            }
            var words = (text ?? string.Empty).Trim();
            if (words.Length == 0)
            {
                StatusText = Strings.Get("ScriptureListen_TestSilent");
                _heard.Text = _status.Text;
                SimpleFileLogger.LogInfo("Live scripture test heard nothing.");
                return;
            }
            var line = string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_TestHeard"), words);
            StatusText = line;
            _heard.Text = line;
            SimpleFileLogger.LogInfo("Live scripture test heard. " + words);
        }

        /// <summary>Writes out what is in the reference box, as words or a reference.</summary>
        private void ApplyEdit()
        {
            ReferenceNote(string.Empty);
            // Only rows the parser could read are used; unreadable text alone gives the
            // edit-failed note.
            var typed = SermonVerseList.ParseWritten(_edit.Text);
            var parsed = new List<SermonVerseRow>();
            foreach (var item in typed)
            {
                if (item.Parsed)
                {
                    parsed.Add(item);
                }
            }
            if (parsed.Count == 0)
            {
                ReferenceNote(Strings.Get("ScriptureListen_EditFailed"));
                return;
            }
            // When editing a card, the first readable reference replaces the card's reference and
            // any further ones are ignored. If the card is gone from the queue, the replace fails
            // and the note says so.
            if (_editing != Guid.Empty)
            {
                if (!_queue.TryReplace(_editing, parsed[0].Reference.GetValueOrDefault()))
                {
                    ReferenceNote(Strings.Get("ScriptureListen_EditFailed"));
                    return;
                }
                // The replaced card lost its preview, so blank previews are filled before the
                // cards are redrawn.
                FillPreviews();
                _editing = Guid.Empty;
                _edit.Text = string.Empty;
                ReferenceNote(string.Empty);
                BindCards();
                return;
            }
            // When adding, each new reference is saved for the service date before it joins
            // _added. On the first failed save the method stops, leaves the box text as it is, and
            // skips the rebuild, though rows saved before the failure are already saved and in
            // _added.
            var added = false;
            foreach (var row in parsed)
            {
                if (AlreadyListed(row))
                {
                    continue;
                }
                if (!SermonVerseAdded.Add(_sermonDate, row.Display))
                {
                    ReferenceNote(Strings.Get("ScriptureSermon_SaveFailed"));
                    return;
                }
                _added.Add(row.Display);
                added = true;
            }
            _edit.Text = string.Empty;
            // If every reference was already listed, the note says so; either way the box is
            // cleared.
            ReferenceNote(added ? string.Empty : Strings.Get("ScriptureVerse_Already"));
            BindSermon();
        }

        /// <summary>Puts the hint under the reference box, where the fault is.</summary>
        private void ReferenceNote(string message)
        {
            if (_referenceNote == null)
            {
                return;
            }
            _referenceNote.Text = message ?? string.Empty;
            // The same red a problem notice uses on the status line.
            _referenceNote.ForeColor = Color.FromArgb(127, 29, 29);
            // The note and the status line share one spot on the panel, so showing one hides the
            // other.
            var showing = _referenceNote.Text.Length > 0;
            _referenceNote.Visible = showing;
            if (_status != null)
            {
                _status.Visible = !showing;
            }
        }

        /// <summary>
        /// Gives a preview to any waiting card that lacks one.
        /// </summary>
        private void FillPreviews()
        {
            foreach (var card in _queue.Waiting)
            {
                if (string.IsNullOrWhiteSpace(card.Preview))
                {
                    card.Preview = ScriptureReferenceCheck.Preview(card.Reference);
                }
            }
        }

        /// <summary>
        /// TryTake removes the card from the queue, so a second click on a stale card does nothing.
        /// Remember is called with sermon set to false, so the verse can join the heard-only rows.
        /// </summary>
        private void Send(Guid id)
        {
            if (!_queue.TryTake(id, out var card))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(card.Preview))
            {
                card.Preview = ScriptureReferenceCheck.Preview(card.Reference);
            }
            var line = ScriptureListenQueue.StageLine(card);
            Remember(card.Reference.Display, line, false);
            SimpleFileLogger.LogInfo("Live scripture sent live. " + card.Reference.Display);
            ShowRequested?.Invoke(line);
            BindCards();
            Arrange();
        }

        /// <summary>Keeps a shown verse on the list and lets it be shown again.</summary>
        private void Remember(string display, string line, bool sermon)
        {
            // The key is added to _heardKeys in every case, which puts a tick on any matching row.
            var key = MatchKey(display);
            _heardKeys.Add(key);
            // Sermon sends and verses already on the list are only ticked. Any other verse moves
            // to the front of the heard-only rows, and a 13th distinct verse pushes out the
            // oldest.
            if (sermon || Listed(key))
            {
                return;
            }
            _heardOnly.RemoveAll(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));
            _heardOnly.Insert(0, new HeardVerse(display, line, key));
            while (_heardOnly.Count > 12)
            {
                _heardOnly.RemoveAt(_heardOnly.Count - 1);
            }
        }

        private void BindCards()
        {
            // All old cards are taken out before new ones are built, and the layout is held until
            // all are in.
            var retired = _cards.Controls.Cast<Control>().ToList();
            _cards.SuspendLayout();
            _cards.Controls.Clear();
            foreach (var control in retired)
            {
                // Each card's label and buttons own the font BuildCard gave them.
                var fonts = new List<Font>();
                foreach (Control child in control.Controls)
                {
                    fonts.Add(child.Font);
                }
                // BuildCard gives each child a new font. The fonts are gathered before the card is
                // disposed and are disposed after it.
                control.Dispose();
                fonts.ForEach(font => font.Dispose());
            }
            try
            {
                // An empty queue leaves the panel empty; the finally still resumes layout.
                if (_queue.Waiting.Count == 0)
                {
                    return;
                }
                foreach (var card in _queue.Waiting)
                {
                    _cards.Controls.Add(BuildCard(card));
                }
            }
            finally
            {
                _cards.ResumeLayout();
            }
        }

        private Control BuildCard(ScriptureQueueCard card)
        {
            // Cards fill the panel width less 24, but never less than 240; for example a client
            // width of 400 gives cards 376 wide.
            var height = CardHeight();
            const int minWidth = 240;
            var width = Math.Max(minWidth, _cards.ClientSize.Width - 24);
            var panel = new Panel
            {
                Name = "ScriptureCard" + card.Id.ToString("N"),
                Size = new Size(width, height),
                BackColor = Color.White,
                Margin = new Padding(0)
            };
            // The card id is copied so the button handlers act on this card even after the queue
            // changes.
            var id = card.Id;
            var show = new RockPillButton
            {
                Name = "ButtonScriptureShow",
                Text = Strings.Get("ScriptureListen_SendLive"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 9F),
                ForeColor = Color.White
            };
            show.SetChromeFace(SendGreen);
            LorleVelToolTips.Set(show, "ScriptureListen_SendLive_ToolTip");
            show.Click += (_, _) => Send(id);
            var edit = new RockPillButton
            {
                Name = "ButtonScriptureEdit",
                Text = Strings.Get("ScriptureListen_Edit"),
                CenterText = true,
                IsPrimary = true,
                Font = new Font("Segoe UI Semibold", 9F),
                ForeColor = Color.White
            };
            LorleVelToolTips.Set(edit, "ScriptureListen_Edit_ToolTip");
            // Edit only loads the reference into the box and remembers the card; the Apply button
            // does the replace.
            edit.Click += (_, _) =>
            {
                _editing = id;
                _edit.Text = card.Reference.Display;
            };
            var dismiss = new RockPillButton
            {
                Name = "ButtonScriptureDismiss",
                Text = Strings.Get("ScriptureListen_Dismiss"),
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 9F)
            };
            LorleVelToolTips.Set(dismiss, "ScriptureListen_Dismiss_ToolTip");
            // Dismiss removes the card and redraws at once.
            dismiss.Click += (_, _) =>
            {
                _queue.TryDismiss(id);
                BindCards();
            };
            var buttonHeight = Math.Max(28, show.Font.Height + 12);
            const int gap = 6;
            var widthShow = TextWidth(show);
            var widthEdit = TextWidth(edit);
            var widthDismiss = TextWidth(dismiss);
            var total = widthShow + widthEdit + widthDismiss;
            // The three buttons share the width less two 6-pixel margins and two gaps. If their
            // measured widths do not fit, they are shrunk in proportion: a 240-wide card leaves
            // 216, and widths 130, 90 and 110 become 85, 58 and 73.
            var available = width - 12 - gap * 2;
            if (total > available && total > 0)
            {
                widthShow = Math.Max(64, available * widthShow / total);
                widthEdit = Math.Max(52, available * widthEdit / total);
                widthDismiss = Math.Max(52, available - widthShow - widthEdit);
            }
            // Buttons sit along the bottom with a 6-pixel margin; the text label takes the space
            // above them.
            var buttonTop = height - buttonHeight - 6;
            var left = 6;
            show.SetBounds(left, buttonTop, widthShow, buttonHeight);
            edit.SetBounds(show.Right + gap, buttonTop, widthEdit, buttonHeight);
            dismiss.SetBounds(edit.Right + gap, buttonTop, widthDismiss, buttonHeight);
            var textWidth = Math.Max(80, width - 12);
            var textHeight = Math.Max(18, buttonTop - 8);
            var from = card.FromNotes ? " · " + Strings.Get("ScriptureListen_FromNotes") : string.Empty;
            var preview = card.Preview ?? string.Empty;
            // A verse of 0 or less stands for a whole chapter, so the chapter-ready note is added
            // to the preview.
            if (card.Reference.Verse <= 0)
            {
                var chapter = Strings.Get("ScriptureListen_ChapterReady");
                preview = preview.Length == 0 ? chapter : preview + " " + chapter;
            }
            panel.Controls.Add(new Label
            {
                AutoSize = false,
                AutoEllipsis = true,
                Location = new Point(6, 4),
                Size = new Size(textWidth, textHeight),
                Font = new Font("Segoe UI", 10F),
                ForeColor = Color.Black,
                BackColor = Color.White,
                Text = card.Reference.Display + "  " + card.Confidence.ToString("P0", CultureInfo.CurrentCulture) + from + "\n" + preview
            });
            panel.Controls.Add(show);
            panel.Controls.Add(edit);
            panel.Controls.Add(dismiss);
            return panel;
        }

        /// <summary>
        /// Allows four lines of the Listen button's font plus 36 pixels, never less than 112. A
        /// 15-pixel font counts as 16, giving 100, so 112 is used; a 22-pixel font gives 124.
        /// </summary>
        private int CardHeight()
        {
            var line = Math.Max(16, _listen.Font.Height);
            return Math.Max(112, line * 4 + 36);
        }

        /// <summary>Sets the switch without running handing the decision back.</summary>
        private void SetSwitch(bool on)
        {
            _syncSwitch = true;
            try
            {
                _listenSwitch.Checked = on;
            }
            finally
            {
                _syncSwitch = false;
            }
        }

        /// <summary>
        /// Falls back to the remembered device name when nothing is selected, so messages still
        /// name the device.
        /// </summary>
        private string DeviceName()
        {
            if (_device.SelectedItem is ScriptureCaptureDevice device)
            {
                return device.Name;
            }
            return ScriptureListenSettings.Read().DeviceName;
        }

        /// <summary>
        /// Drops the action when the panel is disposed or has no handle yet. An
        /// InvalidOperationException from BeginInvoke, such as when the handle goes away between
        /// the check and the call, is swallowed too.
        /// </summary>
        private void Post(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// The single-line text width plus 28 pixels for the pill's padding, never less than 48.
        /// </summary>
        private static int TextWidth(Control control)
        {
            var size = TextRenderer.MeasureText(control.Text ?? string.Empty, control.Font,
                new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            return Math.Max(48, size.Width + 28);
        }

        private void LoadSermonVerses()
        {
            // Does nothing in the designer or in the sample, where the verse list comes only from
            // ShowSample.
            if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }
            if (_sample)
            {
                return;
            }
            // This load's generation number; ShowSermonNotes or a later load makes it stale.
            var ticket = ++_sermonLoad;
            var body = string.Empty;
            var found = false;
            var today = DateTime.Today;
            // Next Sunday is the default date if the notes store cannot be read at all.
            var serviceDate = SermonVerseList.NextSunday(today);
            try
            {
                found = SermonNotesStore.ForActiveChurch().TryNextOrNewest(today, out serviceDate, out body);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read sermon notes for the sermon verse list.", exception);
            }
            // The first choice is made without the mailbox. If it already has a sermon, it is
            // applied at once.
            var first = SermonVerseList.Choose(today, found, serviceDate, body, false, false, null);
            if (first.HasSermon)
            {
                _sermonDate = first.ServiceDate;
                ApplySermon(first.Body);
                return;
            }
            var wanted = first.ServiceDate;
            // A Sunday with no note on file can still be found in its mailbox.
            _sermonDate = wanted;
            // The mailbox is read off the UI thread, and its result is applied only if no newer
            // load or ShowSermonNotes has run and the panel is still alive.
            _ = Task.Run(() =>
            {
                var mail = string.Empty;
                var ok = false;
                try
                {
                    ok = SermonMailboxReader.TryForDate(wanted, out mail);
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Could not read the sermon mailbox for the sermon verse list.", exception);
                }
                Post(() =>
                {
                    if (ticket != _sermonLoad || IsDisposed)
                    {
                        return;
                    }
                    // The second choice is given both the note-store result and the mailbox
                    // result. With neither giving a sermon, the list shows only added and heard
                    // verses.
                    var second = SermonVerseList.Choose(today, found, serviceDate, body, true, ok, mail);
                    _sermonDate = second.ServiceDate;
                    if (!second.HasSermon)
                    {
                        ShowNoSermon();
                        return;
                    }
                    ApplySermon(second.Body);
                });
            });
        }

        /// <summary>
        /// Callers set _sermonDate first, because the heading and the added verses both read it.
        /// Any open paste box is closed, since its row may not exist in the new list.
        /// </summary>
        private void ApplySermon(string body)
        {
            _pasteKey = string.Empty;
            ShowVerseHeading();
            _sermon.Clear();
            _sermon.AddRange(SermonVerseList.Collect(body));
            ReloadAdded();
            BindSermon();
        }

        /// <summary>
        /// The no-sermon status shows only when there are no planned, added or heard verses to list
        /// at all.
        /// </summary>
        private void ShowNoSermon()
        {
            _pasteKey = string.Empty;
            _sermon.Clear();
            ShowVerseHeading();
            ReloadAdded();
            if (_sermon.Count == 0 && _added.Count == 0 && _heardOnly.Count == 0)
            {
                StatusText = Strings.Get("ScriptureSermon_None");
            }
            BindSermon();
        }

        /// <summary>
        /// Heads the verse list with the service date in the current culture's long date form.
        /// </summary>
        private void ShowVerseHeading()
        {
            _recentCaption.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureVerse_Heading"),
                _sermonDate.ToString("D", CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Written-in verses are stored per service date, so changing the date swaps the whole
        /// list.
        /// </summary>
        private void ReloadAdded()
        {
            _added.Clear();
            foreach (var written in SermonVerseAdded.Read(_sermonDate))
            {
                _added.Add(written);
            }
        }

        /// <summary>
        /// Marshals itself to the UI thread. The reference is turned into a match key, so text that
        /// parses to the same reference matches the row however it is written.
        /// </summary>
        public void MarkSermonShown(string reference)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => MarkSermonShown(reference)));
                return;
            }
            var display = (reference ?? string.Empty).Trim();
            if (display.Length == 0)
            {
                return;
            }
            _sermonSent.Add(MatchKey(display));
            BindSermon();
        }

        /// <summary>
        /// Lists the translations from ScriptureQuotation.Choices and selects the saved one; a
        /// saved name not in the list selects the first. The _fillingSermon guard stops these
        /// changes from rebuilding the list.
        /// </summary>
        private void FillSermonTranslations()
        {
            _fillingSermon = true;
            try
            {
                _sermonTranslation.Items.Clear();
                foreach (var rule in ScriptureQuotation.Choices)
                {
                    _sermonTranslation.Items.Add(rule.Name);
                }
                var saved = ScriptureQuotation.Find(ScriptureTranslationSettings.Read()).Name;
                var index = _sermonTranslation.FindStringExact(saved);
                _sermonTranslation.SelectedIndex = index >= 0 ? index : 0;
            }
            finally
            {
                _fillingSermon = false;
            }
        }

        /// <summary>
        /// A new translation changes the words, the language label and whether paste boxes show, so
        /// the list is rebuilt.
        /// </summary>
        private void OnSermonTranslationChanged()
        {
            if (_fillingSermon)
            {
                return;
            }
            BindSermon();
        }

        /// <summary>
        /// Resolves the combo's displayed name back to a translation id through
        /// ScriptureQuotation.Find.
        /// </summary>
        private string SermonTranslationId()
        {
            return ScriptureQuotation.Find(_sermonTranslation.SelectedItem?.ToString()).Id;
        }

        /// <summary>
        /// Unreadable rows only raise a notice. When no words are held for the chosen translation,
        /// the row's paste box opens and the notice names the verse. With words, the verse is
        /// remembered as a sermon send, and PrepareSermon is raised before ShowRequested.
        /// </summary>
        private void SendSermon(SermonVerseRow row, string key)
        {
            if (!row.Parsed)
            {
                ShowNotice(Strings.Get("ScriptureSermon_Unreadable"), true);
                return;
            }
            var translation = SermonTranslationId();
            var words = SermonVerseList.WordsFor(_sermonDate, row.Reference.GetValueOrDefault(), translation);
            if (string.IsNullOrWhiteSpace(words))
            {
                _pasteKey = key;
                ShowNotice(string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureSermon_NeedWords"), row.Display), true);
                BindSermon();
                return;
            }
            var name = ScriptureQuotation.Find(translation).Name;
            var line = SermonVerseList.StageLine(row.Display, words, name);
            Remember(row.Display, line, true);
            SimpleFileLogger.LogInfo("Sermon verse sent live. " + row.Display);
            PrepareSermon?.Invoke(row.Display, words, name);
            ShowRequested?.Invoke(line);
            Arrange();
        }

        /// <summary>
        /// Saves the words for this date, verse and translation. On success it keeps the cleaned
        /// words as the draft, closes the box, and shows a non-problem notice; on failure it shows
        /// a problem notice and leaves the box open.
        /// </summary>
        private void SaveSermonPaste(SermonVerseRow row, string words)
        {
            if (_screenshotWords)
            {
                return;
            }
            var translation = SermonTranslationId();
            if (!SermonVersePaste.Save(_sermonDate, row.Display, translation, words))
            {
                ShowNotice(Strings.Get("ScriptureSermon_SaveFailed"), true);
                return;
            }
            _sermonDraft[row.Key] = SermonVersePaste.Clean(words);
            _pasteKey = string.Empty;
            ShowNotice(string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureSermon_Saved"), row.Display), false);
            BindSermon();
        }

        /// <summary>Edit on a verse whose words are saved reopens its box.</summary>
        private void OpenSavedPaste(VerseLine item)
        {
            // Dropping the draft makes the reopened box load the stored words, not older typed
            // text.
            _sermonDraft.Remove(item.Key);
            _pasteKey = item.Key;
            BindSermon();
        }

        /// <summary>
        /// Closes the box if it is the open one. The draft is removed after the rebuild, because
        /// BindSermon first copies any open box's text back into _sermonDraft.
        /// </summary>
        private void CancelPaste(string key)
        {
            if (string.Equals(_pasteKey, key, StringComparison.OrdinalIgnoreCase))
            {
                _pasteKey = string.Empty;
            }
            BindSermon();
            _sermonDraft.Remove(key);
        }

        private void BindSermon()
        {
            if (_sermonFlow == null)
            {
                return;
            }
            // Typed text is copied into _sermonDraft before the rows are disposed, or it would be
            // lost.
            RememberSermonDrafts();
            var retired = new List<Control>();
            foreach (Control control in _sermonFlow.Controls)
            {
                retired.Add(control);
            }
            _sermonFlow.SuspendLayout();
            _sermonFlow.Controls.Clear();
            foreach (var control in retired)
            {
                control.Dispose();
            }
            try
            {
                // Rows leave room for a vertical scroll bar and 8 pixels, never narrower than 80.
                var viewWidth = Math.Max(80, _sermonFlow.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 8);
                var lines = Compose();
                foreach (var item in lines)
                {
                    _sermonFlow.Controls.Add(BuildSermonRow(item, viewWidth));
                }
            }
            finally
            {
                _sermonFlow.ResumeLayout();
            }
            // An open paste box is scrolled into view first; otherwise the list scrolls to the
            // first row not yet sent.
            if (_pasteKey.Length > 0)
            {
                foreach (Control control in _sermonFlow.Controls)
                {
                    if (control.Tag is string key && string.Equals(key, _pasteKey, StringComparison.OrdinalIgnoreCase))
                    {
                        _sermonFlow.ScrollControlIntoView(control);
                        return;
                    }
                }
            }
            // Planned, added, then heard-only. The first row whose verse is not
            // sent yet is the one to be at.
            foreach (Control control in _sermonFlow.Controls)
            {
                if (control.Tag is string key && !_sermonSent.Contains(key))
                {
                    _sermonFlow.ScrollControlIntoView(control);
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the text of every paste box into _sermonDraft under its row key; rows without a
        /// string key are skipped.
        /// </summary>
        private void RememberSermonDrafts()
        {
            foreach (Control control in _sermonFlow.Controls)
            {
                if (control.Tag is not string key)
                {
                    continue;
                }
                foreach (Control child in control.Controls)
                {
                    if (child is TextBox paste)
                    {
                        _sermonDraft[key] = paste.Text;
                    }
                }
            }
        }

        private Control BuildSermonRow(VerseLine item, int width)
        {
            var row = item.Row;
            var translation = ScriptureQuotation.Find(SermonTranslationId());
            // A row gets paste and edit controls only when it is readable, did not come from a
            // heard card, and the chosen translation is licensed or not public domain.
            var boxed = row.Parsed && item.Origin != VerseOrigin.Heard && (translation.Licensed || !ScriptureLibrary.IsPublicDomain(translation.Id));
            var editing = boxed && string.Equals(_pasteKey, item.Key, StringComparison.OrdinalIgnoreCase);
            // Saved means words are already held for this date, verse and translation, which
            // brings the Edit-words button.
            var saved = boxed && !string.IsNullOrWhiteSpace(SermonVerseList.WordsFor(_sermonDate, row.Reference.GetValueOrDefault(), translation.Id));
            // The row line is 22 logical units tall but never more than a third of the list's
            // height, so a 60-pixel list gives 20-pixel lines.
            var idle = LogicalToDeviceUnits(22);
            // A row is never taller than a third of what its parent can show.
            var viewHeight = _sermonFlow.ClientSize.Height;
            if (viewHeight >= 3)
            {
                idle = Math.Min(idle, viewHeight / 3);
            }
            var fieldHeight = LogicalToDeviceUnits(20);
            var noteHeight = row.Parsed ? 0 : LogicalToDeviceUnits(18);
            // Height is the line, plus a note line for unreadable rows, plus a gap and a field
            // when the paste box is open; at 96 DPI an open readable row is 22 + 2 + 20 = 44.
            var height = idle + noteHeight + (editing ? LogicalToDeviceUnits(2) + fieldHeight : 0);
            var sent = _sermonSent.Contains(item.Key);
            // A sent row or a heard row is offered as Resend instead of Send.
            var resend = sent || item.Origin == VerseOrigin.Heard;
            var panel = new Panel
            {
                Name = "ScriptureSermonRow",
                Tag = item.Key,
                Size = new Size(width, height),
                Margin = new Padding(0),
                BackColor = Color.White
            };
            var captured = item;
            var show = new RockPillButton
            {
                Name = resend ? "ButtonScriptureResend" : "ButtonScriptureSermonSend",
                Text = Strings.Get(resend ? "ScriptureListen_Resend" : "ScriptureListen_SendLive"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 9F),
                ForeColor = Color.White
            };
            show.SetChromeFace(SendGreen);
            if (resend)
            {
                LorleVelToolTips.Set(show, "ScriptureListen_Resend_ToolTip");
            }
            else
            {
                LorleVelToolTips.Set(show, "ScriptureSermon_Send_ToolTip");
            }
            show.Click += (_, _) => SendVerse(captured);
            // Controls are laid out from the right edge: Send, then Remove, then Edit, then the
            // sent label, the tick, the source, the translation name, and the reference, which
            // takes what is left. Send is its measured width but at most a quarter of the row, and
            // never capped below 72.
            var showWidth = Math.Min(TextWidth(show), Math.Max(72, width / 4));
            show.SetBounds(Math.Max(4, width - showWidth - 4), 1, showWidth, Math.Max(18, idle - 2));
            var rightEdge = show.Left;
            // Only an added verse can be removed; a planned one comes from the sermon notes.
            if (item.Origin == VerseOrigin.Added)
            {
                // Only a written-in verse is removable; a planned one comes off
                // the sermon notes, which stay the source of truth.
                var remove = new RockPillButton
                {
                    Name = "ButtonScriptureVerseRemove",
                    Text = Strings.Get("ScriptureVerse_Remove"),
                    CenterText = true,
                    IsDanger = true,
                    Font = new Font("Segoe UI Semibold", 9F)
                };
                LorleVelToolTips.Set(remove, "ScriptureVerse_Remove_ToolTip");
                remove.Click += (_, _) => AskRemoveAdded(captured);
                var removeWidth = Math.Min(TextWidth(remove), Math.Max(64, width / 5));
                remove.SetBounds(Math.Max(4, show.Left - removeWidth - 4), 1, removeWidth, Math.Max(18, idle - 2));
                panel.Controls.Add(remove);
                rightEdge = remove.Left;
            }
            // The Edit-words button shows only when words are held and the box is not already
            // open.
            if (saved && !editing)
            {
                // One tap to look at or change words already held, instead of
                // retyping them for every repeat of the verse.
                var edit = new RockPillButton
                {
                    Name = "ButtonScriptureSermonEdit",
                    Text = Strings.Get("ScriptureSermon_EditWords"),
                    CenterText = true,
                    Font = new Font("Segoe UI Semibold", 9F),
                    ForeColor = Color.White
                };
                edit.SetChromeFace(ViewBlue);
                LorleVelToolTips.Set(edit, "ScriptureSermon_EditWords_ToolTip");
                edit.Click += (_, _) => OpenSavedPaste(captured);
                var editWidth = Math.Min(TextWidth(edit), Math.Max(72, width / 4));
                edit.SetBounds(Math.Max(4, rightEdge - editWidth - 4), 1, editWidth, Math.Max(18, idle - 2));
                panel.Controls.Add(edit);
                rightEdge = edit.Left;
            }
            var sentLabel = new Label
            {
                Name = "LabelScriptureSermonSent",
                AutoSize = false,
                AutoEllipsis = true,
                Font = new Font("Segoe UI Semibold", 9F),
                ForeColor = Color.FromArgb(20, 83, 45),
                BackColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = sent ? Strings.Get("ScriptureSermon_Sent") : string.Empty
            };
            var sentWidth = LogicalToDeviceUnits(48);
            sentLabel.SetBounds(Math.Max(4, rightEdge - sentWidth - 2), 1, sentWidth, Math.Max(18, idle - 2));
            var heardTick = new Label
            {
                Name = "LabelScriptureVerseHeard",
                AutoSize = false,
                Font = new Font("Segoe UI", 10F),
                ForeColor = Color.FromArgb(20, 83, 45),
                BackColor = Color.White,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = item.Heard ? "✓" : string.Empty
            };
            var tickWidth = LogicalToDeviceUnits(22);
            heardTick.SetBounds(Math.Max(4, sentLabel.Left - tickWidth), 1, tickWidth, Math.Max(18, idle - 2));
            var source = new Label
            {
                Name = "LabelScriptureVerseSource",
                AutoSize = false,
                AutoEllipsis = true,
                Font = new Font("Segoe UI", 9F),
                ForeColor = Color.Black,
                BackColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = SourceName(item.Origin)
            };
            var sourceWidth = LogicalToDeviceUnits(70);
            source.SetBounds(Math.Max(4, heardTick.Left - sourceWidth - 2), 1, sourceWidth, Math.Max(18, idle - 2));
            var language = new Label
            {
                AutoSize = false,
                AutoEllipsis = true,
                Font = new Font("Segoe UI", 9F),
                ForeColor = Color.Black,
                BackColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = row.Parsed ? translation.Name : string.Empty
            };
            var languageWidth = LogicalToDeviceUnits(40);
            language.SetBounds(Math.Max(4, source.Left - languageWidth - 2), 1, languageWidth, Math.Max(18, idle - 2));
            var refs = new Label
            {
                AutoSize = false,
                AutoEllipsis = true,
                Font = new Font("Segoe UI", 10F),
                ForeColor = Color.Black,
                BackColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = row.Display
            };
            refs.SetBounds(4, 1, Math.Max(40, language.Left - 8), Math.Max(18, idle - 2));
            panel.Controls.Add(refs);
            panel.Controls.Add(language);
            panel.Controls.Add(source);
            panel.Controls.Add(heardTick);
            panel.Controls.Add(sentLabel);
            panel.Controls.Add(show);
            // Unreadable rows get a red note under the main line in the space counted by
            // noteHeight.
            if (!row.Parsed)
            {
                panel.Controls.Add(new Label
                {
                    AutoSize = false,
                    AutoEllipsis = true,
                    Font = new Font("Segoe UI", 9F),
                    ForeColor = Color.FromArgb(127, 29, 29),
                    BackColor = Color.White,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Text = Strings.Get("ScriptureSermon_Unreadable"),
                    Bounds = new Rectangle(4, idle, Math.Max(40, width - 8), noteHeight)
                });
            }
            if (editing)
            {
                // The box starts with the draft if one exists, then the stored words, else empty.
                var text = _sermonDraft.TryGetValue(item.Key, out var held)
                    ? held ?? string.Empty
                    : SermonVersePaste.TryGet(_sermonDate, row.Display, translation.Id, out var stored)
                        ? stored
                        : string.Empty;
                var paste = new TextBox
                {
                    Name = "TextScriptureSermonPaste",
                    Font = new Font("Segoe UI", 10F),
                    BackColor = Color.White,
                    ForeColor = Color.Black,
                    Text = text,
                    PlaceholderText = string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureSermon_NeedWords"), row.Display)
                };
                // Each keystroke updates the draft, so a rebuild from any cause keeps the text.
                paste.TextChanged += (_, _) => _sermonDraft[captured.Key] = paste.Text;
                LorleVelToolTips.Set(paste, "ScriptureSermon_Paste_ToolTip");
                var save = new RockPillButton
                {
                    Name = "ButtonScriptureSermonSave",
                    Text = Strings.Get("ScriptureSermon_Save"),
                    CenterText = true,
                    Font = new Font("Segoe UI Semibold", 9F),
                    ForeColor = Color.White
                };
                save.SetChromeFace(SendGreen);
                LorleVelToolTips.Set(save, "ScriptureSermon_Save_ToolTip");
                var cancel = new RockPillButton
                {
                    Name = "ButtonScriptureSermonCancel",
                    Text = Strings.Get("ScriptureSermon_Cancel"),
                    CenterText = true,
                    Font = new Font("Segoe UI Semibold", 9F),
                    ForeColor = Color.White
                };
                cancel.SetChromeFace(ViewBlue);
                LorleVelToolTips.Set(cancel, "ScriptureSermon_Cancel_ToolTip");
                cancel.Click += (_, _) => CancelPaste(captured.Key);
                var saveWidth = Math.Min(TextWidth(save), Math.Max(64, width / 5));
                var cancelWidth = Math.Min(TextWidth(cancel), Math.Max(64, width / 5));
                var boxTop = idle + LogicalToDeviceUnits(2);
                save.SetBounds(Math.Max(4, width - saveWidth - 4), boxTop, saveWidth, fieldHeight);
                cancel.SetBounds(Math.Max(4, save.Left - cancelWidth - 4), boxTop, cancelWidth, fieldHeight);
                paste.SetBounds(4, boxTop, Math.Max(40, cancel.Left - 8), fieldHeight);
                // Save reads the box text at click time, not when the row was built.
                save.Click += (_, _) => SaveSermonPaste(captured.Row, paste.Text);
                panel.Controls.Add(paste);
                panel.Controls.Add(cancel);
                panel.Controls.Add(save);
            }
            return panel;
        }

        /// <summary>
        /// A heard row with no stored line falls through to the normal sermon send.
        /// </summary>
        private void SendVerse(VerseLine item)
        {
            // A heard line already is the reference cut, so it goes as it stands.
            if (item.Origin == VerseOrigin.Heard && item.Line.Length > 0)
            {
                ShowRequested?.Invoke(item.Line);
                Arrange();
                return;
            }
            SendSermon(item.Row, item.Key);
        }

        /// <summary>
        /// Acts only on added rows. After the operator confirms, the verse is removed from the
        /// store for the service date, then from _added, and the list is rebuilt. A failed removal
        /// leaves both as they were.
        /// </summary>
        private void AskRemoveAdded(VerseLine item)
        {
            if (item.Origin != VerseOrigin.Added)
            {
                return;
            }
            var answer = OwnedDialog.ShowMessage(
                FindForm(),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("ScriptureVerse_RemoveAsk"), item.Row.Display),
                Strings.Common_LorleVelCaption,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.None);
            if (answer != DialogResult.Yes)
            {
                return;
            }
            if (!SermonVerseAdded.Remove(_sermonDate, item.Row.Display))
            {
                ShowNotice(Strings.Get("ScriptureSermon_SaveFailed"), true);
                return;
            }
            _added.RemoveAll(text => string.Equals(text, item.Row.Display, StringComparison.OrdinalIgnoreCase));
            BindSermon();
        }

        /// <summary>
        /// Rows are built as planned, then added, then heard-only, and the first row with a given
        /// key wins. For example, a verse both planned and written in shows once, as planned.
        /// Unreadable planned rows keep their own key; unreadable added rows are skipped.
        /// Heard-only rows are always ticked, and one that no longer parses shows as an unreadable
        /// row.
        /// </summary>
        private List<VerseLine> Compose()
        {
            var lines = new List<VerseLine>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in _sermon)
            {
                var key = row.Parsed ? MatchKey(row.Reference) : row.Key;
                if (!seen.Add(key))
                {
                    continue;
                }
                lines.Add(new VerseLine(row, VerseOrigin.Planned, key, string.Empty, _heardKeys.Contains(key)));
            }
            foreach (var written in _added)
            {
                var rows = SermonVerseList.ParseWritten(written);
                foreach (var row in rows)
                {
                    if (!row.Parsed)
                    {
                        continue;
                    }
                    var key = MatchKey(row.Reference);
                    if (!seen.Add(key))
                    {
                        continue;
                    }
                    lines.Add(new VerseLine(row, VerseOrigin.Added, key, string.Empty, _heardKeys.Contains(key)));
                }
            }
            foreach (var heard in _heardOnly)
            {
                if (!seen.Add(heard.Key))
                {
                    continue;
                }
                var rows = SermonVerseList.ParseWritten(heard.Display);
                var row = rows.Count > 0 && rows[0].Parsed
                    ? rows[0]
                    : new SermonVerseRow { Written = heard.Display, Parsed = false };
                lines.Add(new VerseLine(row, VerseOrigin.Heard, heard.Key, heard.Line, true));
            }
            return lines;
        }

        /// <summary>
        /// Readable rows compare by reference key, and unreadable ones by their own key.
        /// </summary>
        private bool AlreadyListed(SermonVerseRow row)
        {
            return Listed(row.Parsed ? MatchKey(row.Reference) : row.Key);
        }

        /// <summary>
        /// Checks planned rows, added texts and heard-only keys. Added texts are keyed through
        /// MatchKey(string), which uses only the first reference in the text.
        /// </summary>
        private bool Listed(string key)
        {
            foreach (var row in _sermon)
            {
                var match = row.Parsed ? MatchKey(row.Reference) : row.Key;
                if (string.Equals(match, key, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            foreach (var written in _added)
            {
                if (string.Equals(MatchKey(written), key, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            foreach (var heard in _heardOnly)
            {
                if (string.Equals(heard.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null reference gives an empty key.
        /// </summary>
        private static string MatchKey(ScriptureReference? reference) => reference?.Key ?? string.Empty;

        /// <summary>
        /// Text that parses uses its first reference's key. Otherwise the key is RAW| followed by
        /// the trimmed, upper-cased text, so "  abc " and "ABC" share one key.
        /// </summary>
        private static string MatchKey(string display)
        {
            var rows = SermonVerseList.ParseWritten(display);
            return rows.Count > 0 && rows[0].Parsed ? MatchKey(rows[0].Reference) : "RAW|" + (display ?? string.Empty).Trim().ToUpperInvariant();
        }

        /// <summary>
        /// The key is the library book name upper-cased, then chapter, verse and end verse, joined
        /// by bars: a reference to chapter 8, verses 28 to 28 ends in |8|28|28. Different spellings
        /// of a book that map to one library name therefore match.
        /// </summary>
        private static string MatchKey(ScriptureReference reference)
        {
            return ScriptureReferenceCheck.LibraryName(reference.Book).ToUpperInvariant() + "|" +
                reference.Chapter.ToString(CultureInfo.InvariantCulture) + "|" +
                reference.Verse.ToString(CultureInfo.InvariantCulture) + "|" +
                reference.VerseEnd.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Any origin other than Planned or Added is labelled as heard.
        /// </summary>
        private static string SourceName(VerseOrigin origin)
        {
            return origin switch
            {
                VerseOrigin.Planned => Strings.Get("ScriptureVerse_Planned"),
                VerseOrigin.Added => Strings.Get("ScriptureVerse_Added"),
                _ => Strings.Get("ScriptureVerse_Heard")
            };
        }

        /// <summary>
        /// Designer layout for a 600 by 404 panel at 96 DPI, scaled by DPI. The status label and
        /// the reference note share one spot, the threshold allows 50 to 99 and starts at 75, and
        /// PanelScriptureRecent is the panel that becomes the verse list.
        /// </summary>
        private void InitializeComponent()
        {
            LabelScriptureListen = new Label();
            LabelScriptureDevice = new Label();
            ComboScriptureDevice = new ComboBox();
            LabelScriptureLevel = new Label();
            ProgressScriptureLevel = new ProgressBar();
            ToggleScriptureListen = new RockToggle();
            ButtonScriptureTest = new RockPillButton();
            LabelScriptureDeviceNote = new Label();
            FlowScriptureListen = new FlowLayoutPanel();
            ButtonScriptureListen = new RockPillButton();
            ButtonScriptureStop = new RockPillButton();
            FlowScriptureConfidence = new FlowLayoutPanel();
            LabelScriptureThreshold = new Label();
            NumberScriptureThreshold = new NumericUpDown();
            ToggleScriptureAuto = new RockToggle();
            LabelScriptureHeard = new Label();
            PanelScriptureCards = new FlowLayoutPanel();
            LabelScriptureRecent = new Label();
            PanelScriptureRecent = new FlowLayoutPanel();
            LabelScriptureStatus = new Label();
            FlowScriptureEdit = new FlowLayoutPanel();
            LabelScriptureEdit = new Label();
            TextScriptureEdit = new TextBox();
            ButtonScriptureApply = new RockPillButton();
            ComboScriptureSermonTranslation = new ComboBox();
            LabelScriptureReferenceNote = new Label();
            ((ISupportInitialize)NumberScriptureThreshold).BeginInit();
            FlowScriptureListen.SuspendLayout();
            FlowScriptureConfidence.SuspendLayout();
            FlowScriptureEdit.SuspendLayout();
            SuspendLayout();
            // 
            // LabelScriptureListen
            // 
            LabelScriptureListen.Font = new Font("Segoe UI Semibold", 12F);
            LabelScriptureListen.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureListen.Location = new Point(0, 0);
            LabelScriptureListen.Name = "LabelScriptureListen";
            LabelScriptureListen.Size = new Size(600, 22);
            LabelScriptureListen.Text = "Live scripture";
            // 
            // LabelScriptureDevice
            // 
            LabelScriptureDevice.AutoEllipsis = true;
            LabelScriptureDevice.Font = new Font("Segoe UI", 10F);
            LabelScriptureDevice.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureDevice.Location = new Point(0, 22);
            LabelScriptureDevice.Name = "LabelScriptureDevice";
            LabelScriptureDevice.Size = new Size(130, 26);
            LabelScriptureDevice.Text = "Microphone";
            // 
            // ComboScriptureDevice
            // 
            ComboScriptureDevice.BackColor = Color.White;
            ComboScriptureDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboScriptureDevice.Font = new Font("Segoe UI", 10F);
            ComboScriptureDevice.ForeColor = Color.Black;
            ComboScriptureDevice.Location = new Point(138, 22);
            ComboScriptureDevice.Name = "ComboScriptureDevice";
            ComboScriptureDevice.Size = new Size(200, 26);
            // 
            // LabelScriptureLevel
            // 
            LabelScriptureLevel.Font = new Font("Segoe UI", 10F);
            LabelScriptureLevel.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureLevel.Location = new Point(346, 22);
            LabelScriptureLevel.Name = "LabelScriptureLevel";
            LabelScriptureLevel.Size = new Size(72, 26);
            LabelScriptureLevel.Text = "Level  0";
            // 
            // ProgressScriptureLevel
            // 
            ProgressScriptureLevel.Location = new Point(424, 27);
            ProgressScriptureLevel.Maximum = 100;
            ProgressScriptureLevel.Name = "ProgressScriptureLevel";
            ProgressScriptureLevel.Size = new Size(168, 16);
            ProgressScriptureLevel.Style = ProgressBarStyle.Continuous;
            // 
            // ToggleScriptureListen
            // 
            ToggleScriptureListen.AutoSize = false;
            ToggleScriptureListen.Font = new Font("Segoe UI", 10F);
            ToggleScriptureListen.Location = new Point(0, 48);
            ToggleScriptureListen.Name = "ToggleScriptureListen";
            ToggleScriptureListen.Size = new Size(240, 34);
            ToggleScriptureListen.Text = "Listen for scripture";
            // 
            // ButtonScriptureTest
            // 
            ButtonScriptureTest.AutoSize = false;
            ButtonScriptureTest.CenterText = true;
            ButtonScriptureTest.Font = new Font("Segoe UI Semibold", 11F);
            ButtonScriptureTest.IsLight = true;
            ButtonScriptureTest.Location = new Point(248, 48);
            ButtonScriptureTest.Name = "ButtonScriptureTest";
            ButtonScriptureTest.Size = new Size(100, 34);
            ButtonScriptureTest.Text = "Test";
            // 
            // LabelScriptureDeviceNote
            // 
            LabelScriptureDeviceNote.AutoEllipsis = true;
            LabelScriptureDeviceNote.Font = new Font("Segoe UI", 10F);
            LabelScriptureDeviceNote.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureDeviceNote.Location = new Point(0, 82);
            LabelScriptureDeviceNote.Name = "LabelScriptureDeviceNote";
            LabelScriptureDeviceNote.Size = new Size(600, 18);
            LabelScriptureDeviceNote.Visible = false;
            // 
            // FlowScriptureListen
            // 
            FlowScriptureListen.Controls.Add(ButtonScriptureListen);
            FlowScriptureListen.Controls.Add(ButtonScriptureStop);
            FlowScriptureListen.FlowDirection = FlowDirection.LeftToRight;
            FlowScriptureListen.Location = new Point(356, 48);
            FlowScriptureListen.Margin = new Padding(0);
            FlowScriptureListen.Name = "FlowScriptureListen";
            FlowScriptureListen.Size = new Size(244, 34);
            FlowScriptureListen.WrapContents = false;
            // 
            // ButtonScriptureListen
            // 
            ButtonScriptureListen.AutoSize = false;
            ButtonScriptureListen.CenterText = true;
            ButtonScriptureListen.Font = new Font("Segoe UI Semibold", 11F);
            ButtonScriptureListen.IsPrimary = true;
            ButtonScriptureListen.Margin = new Padding(0, 0, 8, 0);
            ButtonScriptureListen.Name = "ButtonScriptureListen";
            ButtonScriptureListen.Size = new Size(112, 34);
            ButtonScriptureListen.Text = "Listen";
            // 
            // ButtonScriptureStop
            // 
            ButtonScriptureStop.AutoSize = false;
            ButtonScriptureStop.CenterText = true;
            ButtonScriptureStop.Font = new Font("Segoe UI Semibold", 11F);
            ButtonScriptureStop.IsDanger = true;
            ButtonScriptureStop.Margin = new Padding(0);
            ButtonScriptureStop.Name = "ButtonScriptureStop";
            ButtonScriptureStop.Size = new Size(120, 34);
            ButtonScriptureStop.Text = "Stop";
            // 
            // FlowScriptureConfidence
            // 
            FlowScriptureConfidence.Controls.Add(LabelScriptureThreshold);
            FlowScriptureConfidence.Controls.Add(NumberScriptureThreshold);
            FlowScriptureConfidence.Controls.Add(ToggleScriptureAuto);
            FlowScriptureConfidence.FlowDirection = FlowDirection.LeftToRight;
            FlowScriptureConfidence.Location = new Point(0, 100);
            FlowScriptureConfidence.Margin = new Padding(0);
            FlowScriptureConfidence.Name = "FlowScriptureConfidence";
            FlowScriptureConfidence.Size = new Size(600, 30);
            FlowScriptureConfidence.WrapContents = false;
            // 
            // LabelScriptureThreshold
            // 
            LabelScriptureThreshold.AutoSize = true;
            LabelScriptureThreshold.Font = new Font("Segoe UI", 10F);
            LabelScriptureThreshold.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureThreshold.Margin = new Padding(0, 6, 8, 0);
            LabelScriptureThreshold.Name = "LabelScriptureThreshold";
            LabelScriptureThreshold.Text = "Minimum confidence";
            // 
            // NumberScriptureThreshold
            // 
            NumberScriptureThreshold.Font = new Font("Segoe UI", 10F);
            NumberScriptureThreshold.Margin = new Padding(0, 2, 8, 0);
            NumberScriptureThreshold.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            NumberScriptureThreshold.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            NumberScriptureThreshold.Name = "NumberScriptureThreshold";
            NumberScriptureThreshold.Size = new Size(72, 26);
            NumberScriptureThreshold.Value = new decimal(new int[] { 75, 0, 0, 0 });
            // 
            // ToggleScriptureAuto
            // 
            ToggleScriptureAuto.AutoSize = false;
            ToggleScriptureAuto.Font = new Font("Segoe UI", 9F);
            ToggleScriptureAuto.Margin = new Padding(0);
            ToggleScriptureAuto.Name = "ToggleScriptureAuto";
            ToggleScriptureAuto.Size = new Size(280, 30);
            ToggleScriptureAuto.Text = "Auto-show";
            // 
            // LabelScriptureHeard
            // 
            LabelScriptureHeard.AutoEllipsis = true;
            LabelScriptureHeard.Font = new Font("Segoe UI", 10F);
            LabelScriptureHeard.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureHeard.Location = new Point(0, 130);
            LabelScriptureHeard.Name = "LabelScriptureHeard";
            LabelScriptureHeard.Size = new Size(600, 18);
            LabelScriptureHeard.Text = "Heard:";
            // 
            // PanelScriptureCards
            // 
            PanelScriptureCards.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            PanelScriptureCards.AutoScroll = true;
            PanelScriptureCards.BackColor = RockTheme.Page;
            PanelScriptureCards.FlowDirection = FlowDirection.TopDown;
            PanelScriptureCards.Location = new Point(0, 148);
            PanelScriptureCards.Margin = new Padding(0);
            PanelScriptureCards.Name = "PanelScriptureCards";
            PanelScriptureCards.Size = new Size(600, 120);
            PanelScriptureCards.WrapContents = false;
            // 
            // LabelScriptureRecent
            // 
            LabelScriptureRecent.AutoEllipsis = true;
            LabelScriptureRecent.Font = new Font("Segoe UI Semibold", 10F);
            LabelScriptureRecent.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureRecent.Location = new Point(0, 270);
            LabelScriptureRecent.Name = "LabelScriptureRecent";
            LabelScriptureRecent.Size = new Size(400, 22);
            LabelScriptureRecent.Text = "Verses";
            // 
            // ComboScriptureSermonTranslation
            // 
            ComboScriptureSermonTranslation.BackColor = Color.White;
            ComboScriptureSermonTranslation.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboScriptureSermonTranslation.FlatStyle = FlatStyle.Flat;
            ComboScriptureSermonTranslation.Font = new Font("Segoe UI", 10F);
            ComboScriptureSermonTranslation.ForeColor = Color.Black;
            ComboScriptureSermonTranslation.Location = new Point(420, 268);
            ComboScriptureSermonTranslation.Name = "ComboScriptureSermonTranslation";
            ComboScriptureSermonTranslation.Size = new Size(168, 26);
            // 
            // PanelScriptureRecent
            // 
            PanelScriptureRecent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            PanelScriptureRecent.AutoScroll = true;
            PanelScriptureRecent.BackColor = RockTheme.Page;
            PanelScriptureRecent.FlowDirection = FlowDirection.TopDown;
            PanelScriptureRecent.Location = new Point(0, 294);
            PanelScriptureRecent.Margin = new Padding(0);
            PanelScriptureRecent.Name = "PanelScriptureRecent";
            PanelScriptureRecent.Size = new Size(600, 66);
            PanelScriptureRecent.WrapContents = false;
            // 
            // LabelScriptureStatus
            // 
            LabelScriptureStatus.AutoEllipsis = true;
            LabelScriptureStatus.Font = new Font("Segoe UI", 9F);
            LabelScriptureStatus.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureStatus.Location = new Point(0, 388);
            LabelScriptureStatus.Name = "LabelScriptureStatus";
            LabelScriptureStatus.Size = new Size(600, 16);
            LabelScriptureStatus.Text = "Waiting for a reference";
            // 
            // FlowScriptureEdit
            // 
            FlowScriptureEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            FlowScriptureEdit.Controls.Add(LabelScriptureEdit);
            FlowScriptureEdit.Controls.Add(TextScriptureEdit);
            FlowScriptureEdit.Controls.Add(ButtonScriptureApply);
            FlowScriptureEdit.FlowDirection = FlowDirection.LeftToRight;
            FlowScriptureEdit.Location = new Point(0, 360);
            FlowScriptureEdit.Margin = new Padding(0);
            FlowScriptureEdit.Name = "FlowScriptureEdit";
            FlowScriptureEdit.Size = new Size(600, 28);
            FlowScriptureEdit.WrapContents = false;
            // 
            // LabelScriptureEdit
            // 
            LabelScriptureEdit.AutoSize = true;
            LabelScriptureEdit.Font = new Font("Segoe UI", 10F);
            LabelScriptureEdit.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureEdit.Margin = new Padding(0, 3, 8, 0);
            LabelScriptureEdit.Name = "LabelScriptureEdit";
            LabelScriptureEdit.Text = "Reference";
            // 
            // TextScriptureEdit
            // 
            TextScriptureEdit.BackColor = Color.White;
            TextScriptureEdit.Font = new Font("Segoe UI", 10F);
            TextScriptureEdit.ForeColor = Color.Black;
            TextScriptureEdit.Margin = new Padding(0, 1, 8, 0);
            TextScriptureEdit.Name = "TextScriptureEdit";
            TextScriptureEdit.Size = new Size(220, 26);
            // 
            // ButtonScriptureApply
            // 
            ButtonScriptureApply.AutoSize = false;
            ButtonScriptureApply.CenterText = true;
            ButtonScriptureApply.Font = new Font("Segoe UI Semibold", 10F);
            ButtonScriptureApply.IsPrimary = true;
            ButtonScriptureApply.Margin = new Padding(0, 1, 0, 0);
            ButtonScriptureApply.Name = "ButtonScriptureApply";
            ButtonScriptureApply.Size = new Size(110, 26);
            ButtonScriptureApply.Text = "Add";
            // 
            // LabelScriptureReferenceNote
            // 
            LabelScriptureReferenceNote.AutoEllipsis = true;
            LabelScriptureReferenceNote.Font = new Font("Segoe UI", 9F);
            LabelScriptureReferenceNote.ForeColor = Color.FromArgb(127, 29, 29);
            LabelScriptureReferenceNote.Location = new Point(0, 388);
            LabelScriptureReferenceNote.Name = "LabelScriptureReferenceNote";
            LabelScriptureReferenceNote.Size = new Size(600, 16);
            LabelScriptureReferenceNote.Visible = false;
            // 
            // ScriptureListenPanel
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            Controls.Add(LabelScriptureDeviceNote);
            Controls.Add(LabelScriptureListen);
            Controls.Add(LabelScriptureDevice);
            Controls.Add(ComboScriptureDevice);
            Controls.Add(LabelScriptureLevel);
            Controls.Add(ProgressScriptureLevel);
            Controls.Add(ToggleScriptureListen);
            Controls.Add(ButtonScriptureTest);
            Controls.Add(FlowScriptureListen);
            Controls.Add(FlowScriptureConfidence);
            Controls.Add(LabelScriptureHeard);
            Controls.Add(PanelScriptureCards);
            Controls.Add(LabelScriptureRecent);
            Controls.Add(PanelScriptureRecent);
            Controls.Add(LabelScriptureStatus);
            Controls.Add(FlowScriptureEdit);
            Controls.Add(ComboScriptureSermonTranslation);
            Controls.Add(LabelScriptureReferenceNote);
            Name = "ScriptureListenPanel";
            Size = new Size(600, 404);
            ((ISupportInitialize)NumberScriptureThreshold).EndInit();
            FlowScriptureListen.ResumeLayout(false);
            FlowScriptureListen.PerformLayout();
            FlowScriptureConfidence.ResumeLayout(false);
            FlowScriptureConfidence.PerformLayout();
            FlowScriptureEdit.ResumeLayout(false);
            FlowScriptureEdit.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
