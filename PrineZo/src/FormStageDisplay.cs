/*
 * Drives the stage monitor window that follows a presenter program. It subscribes to the program's
 * SlideChanged event, keeps the current and next cues, and turns them with the service lines into
 * a StageViewSnapshot through StageView.Build. That snapshot feeds the captions, clock, countdown,
 * message line, lyric stack and two thumbnail panes. Slide changes pass through NoteThumbs, where
 * a coalescer either rebuilds at once or leaves a pending flag for the thumbnail timer; Rebuild
 * then builds the snapshot, runs LayoutChrome and can repaint the thumbnails. LayoutChrome sizes
 * everything from the client area, draws the band surface or fits the lyric stack, and splits long
 * chord charts into pages that the advance and retreat keys step through. Layout requests do
 * nothing until every control exists and _chromeReady is set.
 */
using System.Globalization;

namespace PrineZo;

internal sealed class FormStageDisplay : Form
{
    /// <summary>
    /// True only for the instance built by OpenForScreenCheck; it gives the window a sizable frame
    /// and makes Place return without moving it.
    /// </summary>
    private readonly bool _sample;

    /// <summary>
    /// Slide index each pane should jump to once its slides finish loading. ShowRendered adds an
    /// entry, ShowWords removes it, and ThumbReady removes it once the jump is made or is no longer
    /// possible.
    /// </summary>
    private readonly Dictionary<WorshipPreviewPane, int> _thumbIndex = [];
    /// <summary>
    /// Decides through Push and Flush whether a slide change may repaint now; its Gap also sets the
    /// thumbnail timer's interval.
    /// </summary>
    private readonly SlideRefreshCoalesce _thumbCoalesce = new();
    private readonly Panel _currentFrame;
    private readonly Panel _nextFrame;
    private readonly WorshipPreviewPane _currentPane;
    private readonly WorshipPreviewPane _nextPane;
    private readonly Label _currentCaption;
    private readonly Label _nextCaption;
    private readonly Label _clock;
    private readonly Label _countdown;
    private readonly Label _coverNote;
    private readonly StageLyricStack _lyricStack;
    private readonly Label _nextSong;
    private readonly Label _messageLine;
    /// <summary>
    /// Ticks once a second and refreshes only the clock and countdown text.
    /// </summary>
    private readonly System.Windows.Forms.Timer _clockTimer;
    /// <summary>
    /// Started by NoteThumbs and stopped by FlushThumbs once no repaint is pending.
    /// </summary>
    private readonly System.Windows.Forms.Timer _thumbTimer;
    /// <summary>A slide arrived too soon after the last repaint, so flush it on the timer.</summary>
    private bool _thumbsWaiting;

    /// <summary>
    /// Indexed by a cue's ItemIndex; reads go through LineAt or LineFor, which return null for
    /// out-of-range indices.
    /// </summary>
    private IReadOnlyList<PresenterLine> _lines = Array.Empty<PresenterLine>();
    /// <summary>
    /// May be a Control; LiveSlides treats a disposed one as absent.
    /// </summary>
    private IStageSlideSource _slides;
    private PresenterProgram _program;
    private PresenterCue _current;
    private PresenterCue _next;
    private DateTime? _serviceStart;
    private string _operatorMessage = string.Empty;
    /// <summary>
    /// Created on the first colour fade and reused by later ones.
    /// </summary>
    private System.Windows.Forms.Timer _colorFadeTimer;
    /// <summary>
    /// Created on the first fade step and drawn over the current pane.
    /// </summary>
    private PresenterCoverVeil _colorVeil;
    private Color _colorFadeColor = Color.Black;
    /// <summary>
    /// Fade length in milliseconds; BeginColorFade keeps it at 1 or more.
    /// </summary>
    private int _colorFadeDuration = 800;
    private bool _colorFadeActive;
    /// <summary>
    /// Environment.TickCount64 value when the fade began; elapsed time is measured from it.
    /// </summary>
    private long _colorFadeStart;
    /// <summary>
    /// Last snapshot built by Rebuild or RefreshClock; null until one exists, so readers substitute
    /// an empty snapshot.
    /// </summary>
    private StageViewSnapshot _snapshot;
    /// <summary>
    /// While true the fallback board covers the lyric area and the current thumbnail shows the
    /// fallback words.
    /// </summary>
    private bool _showingFallback;
    private string _fallbackWords = string.Empty;
    private string _fallbackPath = string.Empty;
    private WorshipSlideLook _fallbackLook;
    private PresenterSlideBoard _fallbackBoard;

    private StageLayoutProfile _layout = StageLayoutProfile.Classic();
    /// <summary>
    /// True while an image supplied from outside owns the next pane, so PaintThumbs leaves that
    /// pane alone.
    /// </summary>
    private bool _sharedNext;
    /// <summary>
    /// Set while ThumbReady moves a pane to its slide, so a SlidesChanged event raised by that move
    /// is ignored.
    /// </summary>
    private bool _movingThumb;
    private bool _windowed;
    private readonly StageBandSurface _band;
    /// <summary>
    /// Inputs of the last chord pagination; an identical key reuses _stageChordPages without
    /// measuring again.
    /// </summary>
    private string _stageChordKey = string.Empty;
    private IReadOnlyList<WorshipSlidePage> _stageChordPages = Array.Empty<WorshipSlidePage>();
    /// <summary>
    /// Set at the end of the constructor, once every control is built; until then LayoutChrome,
    /// RefreshClock and OnResize return early.
    /// </summary>
    private bool _chromeReady;
    /// <summary>
    /// Counts clock ticks so the chord choice reloads every fifteenth tick.
    /// </summary>
    private int _chordPoll;
    /// <summary>
    /// Page of the current chord chart on screen; reset to 0 when the cue changes.
    /// </summary>
    private int _stageChordPage;

    public FormStageDisplay() : this(false)
    {
    }

    /// <summary>
    /// Builds every label, frame, pane and timer before any layout runs, then sizes the window and
    /// starts the clock.
    /// </summary>
    private FormStageDisplay(bool sample)
    {
        _sample = sample;
        // A fixed, distinct name so the audio choice catches this window.
        Name = "FormStageDisplay";
        Text = Strings.Get("Stage_Window");

        Font = new Font("Segoe UI", 14f);
        BackColor = Color.Black;
        ForeColor = Color.White;
        StartPosition = FormStartPosition.Manual;
        ShowInTaskbar = false;
        // Key events reach the form before its child controls.
        KeyPreview = true;
        AutoScroll = false;

        _currentCaption = CaptionLabel("LabelStageCurrent");
        _nextCaption = CaptionLabel("LabelStageNext");
        _clock = new Label
        {
            Name = "LabelStageClock",
            ForeColor = Color.FromArgb(255, 210, 63),
            BackColor = Color.Black,
            Font = new Font("Segoe UI Semibold", 28f),
            TextAlign = ContentAlignment.MiddleRight,
            AutoSize = false
        };
        _countdown = new Label
        {
            Name = "LabelStageCountdown",
            ForeColor = Color.FromArgb(255, 210, 63),
            BackColor = Color.Black,
            Font = new Font("Segoe UI Semibold", 18f),
            TextAlign = ContentAlignment.TopRight,
            AutoSize = false
        };
        _coverNote = new Label
        {
            Name = "LabelStageProjectorCover",
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            Font = new Font("Segoe UI Semibold", 14f),
            TextAlign = ContentAlignment.MiddleLeft,
            AutoSize = false,
            Visible = false,
            Padding = new Padding(12, 4, 12, 4)
        };
        _lyricStack = new StageLyricStack { Name = "StageLyricStack" };
        // A static event; Dispose unsubscribes this handler, since otherwise the static event
        // would keep the disposed form reachable.
        StageChordChoice.Changed += OnStageChordsChanged;
        _nextSong = new Label
        {
            Name = "LabelStageNextSong",
            ForeColor = Color.FromArgb(255, 210, 63),
            BackColor = Color.Black,
            Font = new Font("Segoe UI Semibold", 22f),
            TextAlign = ContentAlignment.MiddleLeft,
            AutoSize = false
        };
        _messageLine = new Label
        {
            Name = "LabelStageMessage",
            ForeColor = Color.FromArgb(255, 210, 63),
            BackColor = Color.Black,
            Font = new Font("Segoe UI Semibold", 26f),
            TextAlign = ContentAlignment.MiddleLeft,
            AutoSize = false,
            Visible = false
        };

        _currentFrame = ThumbFrame("PanelStageCurrent");
        _nextFrame = ThumbFrame("PanelStageNext");
        _currentPane = new WorshipPreviewPane { Dock = DockStyle.Fill, Name = "StageCurrentPreview" };
        _nextPane = new WorshipPreviewPane { Dock = DockStyle.Fill, Name = "StageNextPreview" };
        // Both panes start in thumbnail style; PrepareStagePane switches each pane between
        // thumbnail and picture style for every card.
        _currentPane.UseAsStageThumb();
        _nextPane.UseAsStageThumb();
        // When a pane finishes loading, ThumbReady can move it to the slide recorded in
        // _thumbIndex.
        _currentPane.SlidesChanged += (_, _) => ThumbReady(_currentPane);
        _nextPane.SlidesChanged += (_, _) => ThumbReady(_nextPane);
        _currentFrame.Controls.Add(_currentPane);
        _nextFrame.Controls.Add(_nextPane);

        Controls.Add(_currentCaption);
        Controls.Add(_nextCaption);
        Controls.Add(_currentFrame);
        Controls.Add(_nextFrame);
        Controls.Add(_clock);
        Controls.Add(_countdown);
        Controls.Add(_coverNote);
        Controls.Add(_lyricStack);
        Controls.Add(_nextSong);
        Controls.Add(_messageLine);

        _clockTimer = new System.Windows.Forms.Timer { Interval = 1000 };
        _clockTimer.Tick += (_, _) => RefreshClock();
        // Ticks at the coalescer's gap, the soonest a held repaint may run.
        _thumbTimer = new System.Windows.Forms.Timer { Interval = _thumbCoalesce.Gap };
        _thumbTimer.Tick += (_, _) => FlushThumbs();

        // Added last so it sits over the cards but under nothing it should
        // not - both stay hidden until a band layout is chosen.
        _band = new StageBandSurface { Name = "StageBandSurface", Visible = false };
        Controls.Add(_band);

        // Layout needs the chrome above; resizes before this point are ignored.
        _chromeReady = true;

        // Both branches start at 1280x720; Place later resizes the live window to its monitor, but
        // leaves the sample untouched.
        if (sample)
        {
            // A normal framed window so a phone camera can focus on it.
            FormBorderStyle = FormBorderStyle.Sizable;
            ClientSize = new Size(1280, 720);
        }
        else
        {
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(1280, 720);
        }
        // No cue exists yet, so this lays out the chrome with an empty snapshot and the local
        // time.
        LayoutChrome();

        // The thumbnail timer is not started here; only a slide change starts it.
        _clockTimer.Start();
    }

    /// <summary>
    /// Raised by ProcessCmdKey when an advance key is not used up by a chord page.
    /// </summary>
    public event EventHandler NextRequested;
    public event EventHandler PreviousRequested;

    // Builds the window exactly as the operator sees it, so its every rule
    // is proven from the project without the theatre's hardware.
    internal static FormStageDisplay OpenForScreenCheck()
    {
        // Fills the window with two song lines and hand-made cues, without calling Follow, so no
        // program event is subscribed.
        var stage = new FormStageDisplay(true);
        var first = new PresenterLine
        {
            Title = "Amazing Grace",
            Kind = "song",
            Model = new WorshipPreviewModel
            {
                Mode = "lyrics",
                Kind = "song",
                Title = "Amazing Grace",
                Author = "John Newton",
                Ccli = "22025",
                Message = "Amazing grace, how sweet the sound\r\nThat saved a wretch like me."
            }
        };
        var second = new PresenterLine
        {
            Title = "How Great Thou Art",
            Kind = "song",
            Model = new WorshipPreviewModel
            {
                Mode = "lyrics",
                Kind = "song",
                Title = "How Great Thou Art",
                Message = "Then sings my soul, my Savior God, to Thee."
            }
        };
        const bool sample = true;
        var now = new PresenterCue { ItemIndex = 0, Title = first.Title, Kind = first.Kind, SlideIndex = 0, SlideCount = 1, SlidesReady = sample };
        var after = new PresenterCue { ItemIndex = 1, Title = second.Title, Kind = second.Kind, SlideIndex = 0, SlideCount = 1, SlidesReady = !sample };
        stage._lines = new[] { first, second };
        stage._current = now;
        stage._next = after;
        // A service start twelve minutes ahead gives the countdown something to count.
        stage._serviceStart = DateTime.Now.AddMinutes(12);
        stage._operatorMessage = "Watch the key change on the last verse.";
        // A full rebuild so the captions, lyrics and both thumbnails are painted before the window
        // is returned.
        stage.Rebuild(true);
        return stage;
    }

    /// <summary>
    /// Switches the window to a new program. The old program's handler is removed first so two
    /// programs never drive the window at once.
    /// </summary>
    public void Follow(PresenterProgram program, IReadOnlyList<PresenterLine> lines,
        IStageSlideSource slides, DateTime? serviceStart, string operatorMessage)
    {
        if (_program is not null)
        {
            _program.SlideChanged -= OnSlideChanged;
        }
        _program = program;
        _lines = lines ?? Array.Empty<PresenterLine>();
        _slides = slides;
        _serviceStart = serviceStart;
        _operatorMessage = operatorMessage ?? string.Empty;
        // The program is dereferenced without a check, so callers must pass a non-null one.
        _program.SlideChanged += OnSlideChanged;
        // Called after subscribing, so anything it reports goes through OnSlideChanged.
        _program.Announce();
    }

    /// <summary>
    /// Starts or restarts a timed colour veil over the current pane; each tick raises its alpha
    /// until it reaches 255.
    /// </summary>
    internal void BeginColorFade(Color color, int milliseconds)
    {
        _colorFadeActive = true;
        _colorFadeColor = color;
        // A zero or negative length becomes 1 ms, so the fade completes on the next step.
        _colorFadeDuration = Math.Max(1, milliseconds);
        _colorFadeStart = Environment.TickCount64;
        _colorFadeTimer ??= new System.Windows.Forms.Timer { Interval = 30 };
        // Removing before adding keeps exactly one handler when a fade is started again while
        // another runs.
        _colorFadeTimer.Tick -= StepColorFade;
        _colorFadeTimer.Tick += StepColorFade;
        _colorFadeTimer.Start();
        // Draws the first step now instead of 30 ms later.
        StepColorFade(this, EventArgs.Empty);
    }

    /// <summary>
    /// Ends a fade that reached full strength. A fade card was not rendered while the veil covered
    /// it, so it is rendered here.
    /// </summary>
    internal void FinishColorFade()
    {
        _colorFadeActive = false;
        _colorFadeTimer?.Stop();
        _colorVeil?.HideCover();
        if (IsDisposed || _current is null)
        {
            return;
        }
        var line = LineAt(_current.ItemIndex);
        if (line is not null && line.Model.Mode == "fade")
        {
            ShowRendered(_currentPane, line.Model, 0);
        }
    }

    /// <summary>
    /// Stops a fade without rendering the card behind it.
    /// </summary>
    internal void CancelColorFade()
    {
        _colorFadeActive = false;
        _colorFadeTimer?.Stop();
        _colorVeil?.HideCover();
    }

    /// <summary>
    /// Timer step: works out the alpha from elapsed time and places the veil, finishing the fade
    /// once alpha reaches 255.
    /// </summary>
    private void StepColorFade(object sender, EventArgs e)
    {
        // A fade cancelled or finished between ticks, or a disposed window, only stops the timer.
        if (!_colorFadeActive || IsDisposed)
        {
            _colorFadeTimer?.Stop();
            return;
        }
        int alpha = PresenterFade.Alpha(Environment.TickCount64 - _colorFadeStart, _colorFadeDuration);
        _colorVeil ??= new PresenterCoverVeil();
        // The veil is placed only once the pane has a window handle; until then steps only advance
        // the alpha.
        if (_currentPane.IsHandleCreated)
        {
            _colorVeil.Place(_currentPane, _colorFadeColor, alpha);
        }
        if (alpha >= 255)
        {
            FinishColorFade();
        }
    }

    /// <summary>
    /// Stops media playback in both panes; the clock and thumbnail timers keep running.
    /// </summary>
    public void StopClocks()
    {
        _currentPane.SetPlayback(false);
        _nextPane.SetPlayback(false);
    }

    /// <summary>
    /// Only text changes, so Rebuild(false) lays out again without repainting the thumbnails.
    /// </summary>
    public void SetOperatorMessage(string message)
    {
        _operatorMessage = message ?? string.Empty;
        Rebuild(false);
    }

    /// <summary>The layout comes from the leader's settings only, never the room.</summary>
    public void UseLayout(StageLayoutProfile profile)
    {
        // A null profile falls back to the classic layout, and Clamp runs before any layout reads
        // the sizes.
        _layout = profile ?? StageLayoutProfile.Classic();
        _layout.Clamp();
        if (_chromeReady)
        {
            Rebuild(true);
        }
    }

    /// <summary>Gives the window the operator's display until the next hop.</summary>
    public void UseSlides(IStageSlideSource slides)
    {
        _slides = slides;
        Rebuild(true);
    }

    /// <summary>
    /// Puts the window on its display. Windowed is for shrinking (the operator
    /// drags it to another desk, or keeps working with it on screen); full
    /// screen is for the projector, and the same chrome is laid out for both.
    /// </summary>
    public void Place(Screen screen, bool windowed, Rectangle windowBounds)
    {
        if (_sample)
        {
            return;
        }
        var target = screen ?? StageMonitorPick.Choose();
        if (target is null)
        {
            return;
        }
        StartPosition = FormStartPosition.Manual;
        WindowState = FormWindowState.Normal;
        _windowed = windowed;
        if (windowed)
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            ShowInTaskbar = true;
            ControlBox = true;
            MinimizeBox = true;
            MaximizeBox = true;
            // Saved bounds are used only when they are at least 200x160; smaller or empty ones
            // fall back to the screen's working area.
            var placement = windowBounds.Width >= 200 && windowBounds.Height >= 160
                ? windowBounds
                : target.WorkingArea;
            // The minimum size never exceeds the placement: 1000x500 gives 640x360, while 300x200
            // gives 300x200.
            MinimumSize = new Size(Math.Min(640, Math.Max(200, placement.Width)), Math.Min(360, Math.Max(160, placement.Height)));
            Bounds = placement;
        }
        else
        {
            // Full screen drops the minimum size and covers the whole monitor, including the
            // taskbar area.
            MinimumSize = Size.Empty;
            ShowInTaskbar = false;
            MaximizeBox = false;
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Bounds = target.Bounds;
        }
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // With a cue this repaints the thumbnails; with no cue Rebuild only lays out, whatever the
        // flag says.
        Rebuild(_snapshot is null || _current is not null);
    }

    /// <summary>
    /// Pane sizes and picture pixel sizes depend on the client size, so a resize repaints the
    /// thumbnails too.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (!_chromeReady)
        {
            return;
        }
        Rebuild(true);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _clockTimer.Stop();
            _clockTimer.Dispose();
            _thumbTimer.Stop();
            _thumbTimer.Dispose();
            if (_colorFadeTimer is not null)
            {
                _colorFadeTimer.Stop();
                _colorFadeTimer.Dispose();
                _colorFadeTimer = null;
            }
            _colorVeil?.Dispose();
            _colorVeil = null;
            if (_program is not null)
            {
                _program.SlideChanged -= OnSlideChanged;
                _program = null;
            }
            // Unsubscribes the static chord event handler added in the constructor.
            StageChordChoice.Changed -= OnStageChordsChanged;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Only keys pressed without Shift, Ctrl or Alt are handled here; others go to the base class.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if ((keyData & Keys.Modifiers) == 0)
        {
            var base_ = keyData & Keys.KeyCode;
            bool advance = base_ is Keys.Space or Keys.PageDown
                or Keys.Right or Keys.Down;
            bool retreat = base_ is Keys.PageUp
                or Keys.Left or Keys.Up;

            // Chord pages belong to both arrow keys and space. When no long
            // song page is waiting, keep the original room cue passthrough.
            if (advance)
            {
                // A chord page step uses up the key first. On a chart split into three pages,
                // showing page 0, two Right presses reach page 2 and the third raises
                // NextRequested.
                if (StepStageChordPage(1))
                {
                    return true;
                }
                NextRequested?.Invoke(this, EventArgs.Empty);
                return true;
            }
            if (retreat)
            {
                if (StepStageChordPage(-1))
                {
                    return true;
                }
                PreviousRequested?.Invoke(this, EventArgs.Empty);
                return true;
            }
            // Escape closes the window.
            if (base_ == Keys.Escape)
            {
                Close();
                return true;
            }
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Takes the new cues from the program and sends the repaint through NoteThumbs, so bursts of
    /// changes are coalesced.
    /// </summary>
    private void OnSlideChanged(object sender, PresenterSlideEventArgs args)
    {
        if (IsDisposed)
        {
            return;
        }
        // Standing-by reads as the first service line, not as a blank window.
        if (args.Current.ItemIndex < 0 && _lines.Count > 0)
        {
            _current = StandbyCue(0);
            _next = _lines.Count > 1 ? StandbyCue(1) : null;
            NoteThumbs();
            return;
        }
        _current = args.Current;
        _next = args.Next;
        NoteThumbs();
    }

    /// <summary>
    /// Builds a ready single-slide cue for a line; the index must be in range, which OnSlideChanged
    /// checks through _lines.Count.
    /// </summary>
    private PresenterCue StandbyCue(int index)
    {
        var line = _lines[index];
        return new PresenterCue
        {
            ItemIndex = index,
            Title = line.Title ?? string.Empty,
            Kind = line.Kind ?? string.Empty,
            SlideIndex = 0,
            SlideCount = 1,
            SlidesReady = true
        };
    }

    /// <summary>
    /// The leader's once-a-second pulse reaches the window through here while
    /// its own timer is frozen. The seconds are never computed locally, so
    /// moving the window or its monitor cannot leave the two displays
    /// disagreeing about the moment.
    /// </summary>
    public void SyncCountdown(int seconds)
    {
        if (IsDisposed || _current is null)
        {
            return;
        }
        var line = LineAt(_current.ItemIndex);
        if (line is null || line.Model.Mode != "countdown")
        {
            return;
        }
        _currentPane.SetCountdownSeconds(seconds);
    }

    // Room cues arrive in order, but decoding a run of stills freezes the
    // window, so they collapse to one repaint. Stage layout changes repaint
    // at once - an operator who jumps straight into countdown needs nowhere
    // to wait.
    private void NoteThumbs()
    {
        if (_thumbCoalesce.Push(Environment.TickCount64))
        {
            _thumbsWaiting = false;
            Rebuild(true);
        }
        else
        {
            _thumbsWaiting = true;
        }
        // The timer runs after an immediate repaint too, so its next tick can stop it once nothing
        // is pending.
        if (!_thumbTimer.Enabled)
        {
            _thumbTimer.Start();
        }
    }

    /// <summary>
    /// Timer tick: lets the coalescer decide whether a pending repaint may run, and stops the timer
    /// once nothing is pending.
    /// </summary>
    private void FlushThumbs()
    {
        if (IsDisposed)
        {
            return;
        }
        if (_thumbCoalesce.Flush(Environment.TickCount64, _thumbsWaiting))
        {
            _thumbsWaiting = false;
            Rebuild(true);
        }
        if (!_thumbsWaiting)
        {
            _thumbTimer.Stop();
        }
    }

    // A second only changes the time box; repainting both thumbnails each
    // tick would strobe the audience's own operator screens.
    private void RefreshClock()
    {
        if (IsDisposed || !_chromeReady)
        {
            return;
        }
        // With no cue there is no snapshot to build; the local short time is shown instead.
        if (_current is null)
        {
            var clock = DateTime.Now.ToString("t", CultureInfo.CurrentCulture);
            _clock.Text = clock;
            if (StageLayoutKind.IsBand(_layout.Kind))
            {
                _band.UpdateClock(clock, string.Empty);
            }
            return;
        }
        _snapshot = StageView.Build(_lines, _current, _next, LiveSlides(), _serviceStart, DateTime.Now, _operatorMessage, CultureInfo.CurrentCulture);
        _clock.Text = _snapshot.ClockText;
        _countdown.Text = CountdownText(_snapshot);
        // At the 1000 ms interval this reloads the chord choice about every fifteen seconds.
        _chordPoll++;
        if (_chordPoll >= 15)
        {
            _chordPoll = 0;
            StageChordChoice.Load();
        }
        if (StageLayoutKind.IsBand(_layout.Kind))
        {
            _band.UpdateClock(_snapshot.ClockText, CountdownText(_snapshot));
        }
    }

    /// <summary>
    /// Rebuilds the snapshot from the current state and lays out; paintThumbs also repaints both
    /// panes. With no cue only the layout runs, reusing any older snapshot.
    /// </summary>
    private void Rebuild(bool paintThumbs)
    {
        if (_current is null)
        {
            LayoutChrome();
            return;
        }
        // The slides are read on the window's own thread, here and nowhere
        // else, so the coalesced clock timer never touches a controller that
        // is changing under it.
        var slides = LiveSlides();
        _snapshot = StageView.Build(_lines, _current, _next, slides, _serviceStart,
            DateTime.Now, _operatorMessage, CultureInfo.CurrentCulture);
        LayoutChrome();
        if (paintThumbs)
        {
            PaintThumbs(_snapshot, _current, _next);
        }
    }

    /// <summary>
    /// A source that is a disposed Control reads as null; sources that are not controls pass
    /// through unchanged.
    /// </summary>
    private IStageSlideSource LiveSlides()
    {
        var control = _slides as Control;
        return control is not null && control.IsDisposed
            ? null
            : _slides;
    }

    /// <summary>
    /// Covers the lyric area with a board showing a picture or video and the given words;
    /// LayoutChrome then places the board over the lyric stack's bounds.
    /// </summary>
    internal void ShowFallback(string words, Image picture, string mediaPath, WorshipSlideLook look)
    {
        _showingFallback = true;
        _fallbackWords = words ?? string.Empty;
        _fallbackPath = mediaPath ?? string.Empty;
        _fallbackLook = look;
        EnsureFallbackBoard();
        PaintFallbackBoard(picture);
        PaintFallbackThumb();
        ShowLyricWords(false);
        LayoutChrome();
    }

    /// <summary>
    /// Does nothing unless a fallback is showing; otherwise hides the board's media and repaints
    /// the normal thumbnails.
    /// </summary>
    internal void HideFallback()
    {
        if (!_showingFallback)
        {
            return;
        }
        _showingFallback = false;
        if (_fallbackBoard is not null)
        {
            _fallbackBoard.HideMedia();
            _fallbackBoard.Visible = false;
        }
        ShowLyricWords(true);
        Rebuild(true);
    }

    /// <summary>
    /// Creates the board again if it was never made or was disposed, and adds it to the form
    /// hidden.
    /// </summary>
    private void EnsureFallbackBoard()
    {
        if (_fallbackBoard is not null && !_fallbackBoard.IsDisposed)
        {
            return;
        }
        _fallbackBoard = new PresenterSlideBoard { Name = "BoardStageFallback", Visible = false };
        Controls.Add(_fallbackBoard);
    }

    private void PaintFallbackBoard(Image picture)
    {
        if (_fallbackBoard is null || _fallbackBoard.IsDisposed)
        {
            return;
        }
        var look = _fallbackLook;
        // A video is played only when the path is non-empty, exists on disk and has a video file
        // type; anything else shows the still picture.
        bool video = _fallbackPath.Length > 0 && File.Exists(_fallbackPath)
            && WorshipVideoRules.IsVideoFile(_fallbackPath);
        if (video)
        {
            _fallbackBoard.ShowVideo(_fallbackPath, _fallbackWords, look, null, null, null, null, false);
            return;
        }
        _fallbackBoard.ShowCover(picture, _fallbackWords, look,
            null, null, null, null, null);
    }

    /// <summary>
    /// Wraps the fallback words in a scripture-mode model and shows them in the current pane as
    /// prepared words.
    /// </summary>
    private void PaintFallbackThumb()
    {
        var model = new WorshipPreviewModel
        {
            Mode = "scripture",
            Message = _fallbackWords,
            Look = _fallbackLook,
            Title = string.Empty
        };
        ShowWords(_currentPane, model, _fallbackWords);
    }

    /// <summary>
    /// Chooses how the current pane shows its line: blank, a fade card, a countdown, prepared
    /// words, or a rendered slide. The next pane is painted too unless a shared image holds it.
    /// </summary>
    private void PaintThumbs(StageViewSnapshot snapshot, PresenterCue current, PresenterCue next)
    {
        if (_showingFallback)
        {
            PaintFallbackThumb();
            if (!_sharedNext)
            {
                PaintNext(snapshot, next);
            }
            return;
        }
        var line = LineAt(current.ItemIndex);
        // No line, or a snapshot that shows no slide, leaves the pane blank.
        if (line is null || !snapshot.ShowsSlide)
        {
            ShowWords(_currentPane, null, string.Empty);
        }
        else if (line.Model.Mode == "fade")
        {
            // The veil stands in for the whole card; nothing renders behind it.
            if (!_colorFadeActive)
            {
                ShowRendered(_currentPane, line.Model, 0);
            }
        }
        else if (line.Model.Mode == "countdown")
        {
            // Its node is already part of the current cue, marked before the
            // clock starts and disposed again when the card stops showing.
            ShowRendered(_currentPane, line.Model, current.SlideIndex);
        }
        else if (PreferPrepared(line.Model) || snapshot.CurrentLyrics.Length > 0 && !IsPictureSlide(line.Model))
        {
            ShowWords(_currentPane, line.Model, snapshot.CurrentLyrics);
        }
        else
        {
            ShowRendered(_currentPane, line.Model, current.SlideIndex);
        }
        if (_sharedNext)
        {
            return;
        }
        PaintNext(snapshot, next);
    }

    /// <summary>
    /// Fills the next pane in the same order: blank, fade, countdown, then words when the snapshot
    /// has next words, and rendered slides only for picture kinds without prepared words.
    /// </summary>
    private void PaintNext(StageViewSnapshot snapshot, PresenterCue next)
    {
        if (next is null)
        {
            ShowWords(_nextPane, null, string.Empty);
            return;
        }
        var line = LineAt(next.ItemIndex);
        if (line is null)
        {
            ShowWords(_nextPane, null, string.Empty);
            return;
        }
        if (line.Model.Mode == "fade")
        {
            ShowRendered(_nextPane, line.Model, 0);
            return;
        }
        if (line.Model.Mode == "countdown")
        {
            ShowRendered(_nextPane, line.Model, next.SlideIndex);
            return;
        }
        if (snapshot.NextSlideWords.Length > 0 || snapshot.NextSlideSameItem && PreferPrepared(line.Model))
        {
            // Same-item prepared lines without snapshot words fall back to the line's message.
            string words = snapshot.NextSlideWords.Length > 0 ? snapshot.NextSlideWords : line.Model.Message;
            ShowWords(_nextPane, line.Model, words);
            return;
        }
        if (PreferPrepared(line.Model) || !IsPictureSlide(line.Model))
        {
            // Uses the message, or the title when the message is empty, so the pane is not blank.
            var fallback = line.Model.Message.Length > 0 ? line.Model.Message : line.Model.Title;
            ShowWords(_nextPane, line.Model, fallback);
            return;
        }
        ShowRendered(_nextPane, line.Model, next.SlideIndex);
    }

    /// <summary>
    /// Marks the next pane as held before an image arrives, so repaints in between leave it alone.
    /// </summary>
    internal void HoldSharedNext() { _sharedNext = true; }

    /// <summary>
    /// A null image releases the pane and clears it; a non-null image holds it and shows that
    /// image.
    /// </summary>
    internal void ShowNextImage(Image image)
    {
        if (image is null)
        {
            _sharedNext = false;
            _nextPane.ClearSharedSlide();
            _nextPane.ShowPreparedPage(null, string.Empty);
            return;
        }
        _sharedNext = true;
        _nextPane.ShowSharedSlide(image);
    }

    /// <summary>
    /// Hands the next pane back and repaints it from the last snapshot, if one exists.
    /// </summary>
    internal void ReleaseSharedNext()
    {
        _sharedNext = false;
        _nextPane.ClearSharedSlide();
        if (_snapshot is not null)
        {
            PaintNext(_snapshot, _next);
        }
    }

    /// <summary>
    /// Returns Size.Empty once the pane is disposed.
    /// </summary>
    internal Size NextSlideSize()
    {
        return _nextPane.IsDisposed ? Size.Empty : _nextPane.SharedSlideSize();
    }

    // Words already chosen and drawn - a service file's line, a scripture
    // passage - must never round-trip through a slide controller, because the
    // controller would replace them with its own still (for an unrendered
    // file: the file on its own, with no words beside it at all).
    private static bool PreferPrepared(WorshipPreviewModel model)
    {
        if (model.Mode is "video" or "audio" or "web" or "scripture")
        {
            return true;
        }
        if (model.Mode == "countdown" && WorshipVideoRules.IsVideoFile(model.Path))
        {
            return true;
        }
        return model.Mode is "lyrics" or "text" or "missing" or "notgenerated";
    }

    private static bool IsPictureSlide(WorshipPreviewModel model)
    {
        return model.Mode is "picture" or "pdf" or "slides" or "countdown";
    }

    /// <summary>
    /// Dropping the pending index stops a late SlidesChanged from moving a pane that now shows
    /// words.
    /// </summary>
    private void ShowWords(WorshipPreviewPane pane, WorshipPreviewModel model, string words)
    {
        _thumbIndex.Remove(pane);
        PrepareStagePane(pane, model);
        pane.ShowPreparedPage(model, words);
    }

    private void ShowRendered(WorshipPreviewPane pane, WorshipPreviewModel model, int slideIndex)
    {
        // Records the wanted slide before loading, so a SlidesChanged raised during ShowModel
        // already finds it; negative indices become 0.
        _thumbIndex[pane] = Math.Max(0, slideIndex);
        PrepareStagePane(pane, model);
        pane.ShowModel(model, loadMotion: false);
    }

    /// <summary>
    /// Lyric-kind models keep thumbnail style; everything else gets picture style sized from the
    /// layout's point size for that pane, scaled to the window.
    /// </summary>
    private void PrepareStagePane(WorshipPreviewPane pane, WorshipPreviewModel model)
    {
        bool text = model is not null && StageLiveKind.Of(model.Mode, true) == "lyrics";
        if (text)
        {
            pane.UseAsStageThumb();
            return;
        }
        int sizePoints = pane == _nextPane ? _layout.NextSizePt : _layout.CurrentSizePt;
        float pixels = StageBandFit.DrawPixels(sizePoints, Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
        pane.UseAsStagePicture(pixels);
    }

    // A decoded frame changes the pane's geometry, so the window asks again
    // after the controller's own event has finished - repainting inside it
    // would race the controller's disposal of the old frame.
    private void ThumbReady(WorshipPreviewPane pane)
    {
        if (_movingThumb || !_thumbIndex.TryGetValue(pane, out int index))
        {
            return;
        }
        // The request is dropped when slides are not ready, the pane is already on that slide, or
        // there is only one slide.
        if (!pane.SlidesReady || pane.SlideIndex == index || pane.SlideCount <= 1)
        {
            _thumbIndex.Remove(pane);
            return;
        }
        // ShowSlide can raise SlidesChanged again; the flag turns that nested call into a no-op.
        _movingThumb = true;
        try
        {
            pane.ShowSlide(index);
        }
        finally
        {
            _movingThumb = false;
        }
        _thumbIndex.Remove(pane);
    }

    /// <summary>
    /// Negative indices, such as those of a standby program, and indices past the end return null.
    /// </summary>
    private PresenterLine LineAt(int index)
    {
        if (index < 0 || index >= _lines.Count)
        {
            return null;
        }
        return _lines[index];
    }

    // Every rule that places chrome must be re-run whenever the operator
    // changes whose service is showing, not only when the window is resized -
    // the lyrics region inherits the next-song slot's height, so a stale
    // layout shrank one service's lyrics by another's banner.
    private void LayoutChrome()
    {
        if (!_chromeReady)
        {
            return;
        }
        int width = ClientSize.Width;
        int height = ClientSize.Height;
        // Below 80 pixels in either direction nothing is moved.
        if (width < 80 || height < 80)
        {
            return;
        }
        var snapshot = _snapshot ?? new StageViewSnapshot();
        _clock.Text = snapshot.ClockText.Length > 0 ? snapshot.ClockText : DateTime.Now.ToString("t", CultureInfo.CurrentCulture);
        _countdown.Text = CountdownText(snapshot);
        _nextSong.Text = NextSongText(snapshot);
        _currentCaption.Text = SlideCaption(Strings.Get("Stage_Current"), snapshot.ShowsSlide, snapshot.CurrentSlidesReady,
            snapshot.CurrentTitle, snapshot.CurrentSlideIndex, snapshot.CurrentSlideCount);
        _nextCaption.Text = snapshot.HasNextSlide ? SlideCaption(Strings.Get("Stage_Next"), true, snapshot.NextSlideCount > 0,
            snapshot.NextSlideTitle, snapshot.NextSlideIndex, snapshot.NextSlideCount) : Strings.Get("Stage_NoNextSlide");
        if (snapshot.ProjectorBlack)
        {
            _coverNote.Text = Strings.Get("Stage_ProjectorBlackNote");
            _coverNote.Visible = true;
        }
        else if (snapshot.ProjectorCleared)
        {
            _coverNote.Text = Strings.Get("Stage_ProjectorClearNote");
            _coverNote.Visible = true;
        }
        else
        {
            _coverNote.Visible = false;
            _coverNote.Text = string.Empty;
        }

        if (snapshot.OperatorMessage.Length > 0)
        {
            _messageLine.Text = snapshot.OperatorMessage;
            _messageLine.Visible = true;
        }
        else
        {
            _messageLine.Visible = false;
            _messageLine.Text = string.Empty;
        }

        const int margin = 16;
        const int gap = 12;
        // The clock column is a quarter of the width clamped to 240..420: at 1280 wide it is 320,
        // so previewWidth is 1280-32-12-320 = 916.
        int clockWidth = Math.Min(420, Math.Max(240, width / 4));
        int previewWidth = Math.Max(168, width - margin * 2 - gap - clockWidth);
        int previewSpan = StageBandFit.LiveSpan(previewWidth, gap, _layout.CurrentSizePt, _layout.NextSizePt);
        int nextWidth = Math.Max(40, previewWidth - gap - previewSpan);
        // Caption heights are measured with word wrap at their column width, plus 4 pixels, and
        // never under 28.
        int captionHeight = Math.Max(28, Wrapped(_currentCaption.Text, _currentCaption.Font, previewSpan).Height + 4);
        int captionHeightNext = Math.Max(28, Wrapped(_nextCaption.Text, _nextCaption.Font, nextWidth).Height + 4);
        int nextSongHeight = Math.Max(44, Wrapped(_nextSong.Text, _nextSong.Font, width - margin * 2).Height + 8);
        int messageHeight = 0;
        if (_messageLine.Visible)
        {
            messageHeight = Math.Max(56, Wrapped(_messageLine.Text, _messageLine.Font,
                width - margin * 2 - _messageLine.Padding.Horizontal).Height + 12);
        }
        int coverNoteHeight = 0;
        if (_coverNote.Visible)
        {
            coverNoteHeight = Math.Max(36, Wrapped(_coverNote.Text, _coverNote.Font,
                width - margin * 2 - _coverNote.Padding.Horizontal).Height + _coverNote.Padding.Vertical);
        }

        // Rows are stacked from the bottom: message line, then next-song line, then the previews
        // and lyrics above them.
        int bottomEdge = height - margin;
        if (messageHeight > 0)
        {
            _messageLine.SetBounds(margin, bottomEdge - messageHeight, width - margin * 2, messageHeight);
            bottomEdge -= messageHeight + gap;
        }
        _nextSong.SetBounds(margin, bottomEdge - nextSongHeight, width - margin * 2, nextSongHeight);
        bottomEdge -= nextSongHeight + gap;
        int lyricsTop = margin + Math.Max(captionHeight, captionHeightNext);

        // At 720 high, with 28-pixel captions, a 44-pixel next song and no message: bottomEdge
        // becomes 648, lyricsH 604, previewH min(300, max(96, 201)) = 201, previewTop 257 and
        // lyricsAvailable 391.
        int lyricsH = bottomEdge - margin - Math.Max(captionHeight, captionHeightNext);
        int previewH = Math.Min(300, Math.Max(96, lyricsH / 3));
        if (coverNoteHeight > 0)
        {
            lyricsH -= coverNoteHeight + gap;
            previewH = Math.Min(previewH, Math.Max(72, lyricsH / 3));
        }
        int previewTop = lyricsTop + previewH + gap;
        if (coverNoteHeight > 0)
        {
            previewTop += coverNoteHeight + gap;
        }
        int lyricsAvailable = bottomEdge - previewTop;
        // The lyrics get at least 96 pixels by shrinking the previews, but not below 72; if that
        // is still short, lyricsAvailable is floored at 48.
        if (lyricsAvailable < 96)
        {
            int give = 96 - lyricsAvailable;
            previewH = Math.Max(72, previewH - give);
            previewTop = lyricsTop + previewH + gap;
            if (coverNoteHeight > 0)
            {
                previewTop += coverNoteHeight + gap;
            }
            lyricsAvailable = Math.Max(48, bottomEdge - previewTop);
        }

        // A live preview mode owns its card's box alone. Sample pictures and
        // their words still serve the third zone under a leader's layout, so
        // timer/message/next-song keep typed defaults without a second window.
        bool liveCurrent = _current is not null && _current.ItemIndex >= 0 && !ShowsLyricCard(_current) && !_showingFallback;
        if (liveCurrent)
        {
            int coverNoteReserve = coverNoteHeight > 0 ? coverNoteHeight + gap : 0;
            int available = bottomEdge - lyricsTop - coverNoteReserve;
            if (available > previewH)
            {
                previewH = available;
            }
        }

        _currentCaption.SetBounds(margin, margin, previewSpan, captionHeight);
        _nextCaption.SetBounds(margin + previewSpan + gap, margin, nextWidth, captionHeightNext);
        _currentFrame.SetBounds(margin, lyricsTop, previewSpan, previewH);
        _nextFrame.SetBounds(margin + previewSpan + gap, lyricsTop, nextWidth, previewH);
        _currentFrame.Visible = true;
        _nextFrame.Visible = true;
        ShowLyricWords(!liveCurrent && !_showingFallback);

        // The clock column starts right of both previews and takes what is left of the width, at
        // least 80 pixels.
        int clockLeft = margin + previewSpan + gap + nextWidth + gap;
        int clockSpan = Math.Max(80, width - margin - clockLeft);
        _clock.SetBounds(clockLeft, margin, clockSpan, 64);
        // The countdown runs from under the clock to the bottom of the previews, at least 48
        // pixels tall.
        _countdown.SetBounds(clockLeft, margin + 68, clockSpan, Math.Max(48, lyricsTop + previewH - (margin + 68)));
        if (coverNoteHeight > 0)
        {
            int under = lyricsTop + previewH + gap;
            _coverNote.SetBounds(margin, under, width - margin * 2, coverNoteHeight);
        }

        // The band is shown first so ChordPageBox can measure its words box; PaintBand shows it
        // again with the paged card.
        if (StageLayoutKind.IsBand(_layout.Kind))
        {
            _band.Bounds = ClientRectangle;
            _band.Show(BandContent(snapshot), _layout);
        }
        // The chord card is worked out before the lyrics are fitted, so both use the same page.
        var card = StageCard(snapshot, previewTop, margin, width - margin * 2, lyricsAvailable);
        FitLyrics(previewTop, margin, width - margin * 2, lyricsAvailable, card);
        PaintBand(snapshot, card);
        // The fallback board takes the lyric stack's bounds and sits over it.
        if (_showingFallback && _fallbackBoard is not null && !_fallbackBoard.IsDisposed)
        {
            _fallbackBoard.Bounds = _lyricStack.Bounds;
            _fallbackBoard.Visible = true;
            _fallbackBoard.BringToFront();
            ShowLyricWords(false);
        }
    }

    private void ShowLyricWords(bool show)
    {
        _lyricStack.Visible = show;
    }

    /// <summary>
    /// True only when the cue's line maps to the lyrics kind; standby and out-of-range cues return
    /// false.
    /// </summary>
    private bool ShowsLyricCard(PresenterCue cue)
    {
        if (cue is null || cue.ItemIndex < 0)
        {
            return false;
        }
        var line = LineAt(cue.ItemIndex);
        return line is not null && StageLiveKind.Of(line.Model.Mode, true) is "lyrics";
    }

    private bool KeepsStageWords(PresenterCue cue)
    {
        var line = LineFor(cue);
        return line is not null && StageLiveKind.KeepsWords(line.Model.Mode, true);
    }

    private bool ShowsPictureCard(PresenterCue cue)
    {
        var line = LineFor(cue);
        return line is not null && StageLiveKind.ShowsPicture(line.Model.Mode, true);
    }

    private PresenterLine LineFor(PresenterCue cue)
    {
        if (cue is null || cue.ItemIndex < 0)
        {
            return null;
        }
        return LineAt(cue.ItemIndex);
    }

    // The band shows one line while the big words show the section beside it;
    // both refuse to trim here, because a screenful must add up to the file.
    private StageBandContent BandContent(StageViewSnapshot snapshot)
    {
        string nextWords = snapshot.NextSlideWords;
        string nextSection = string.Empty;
        if (_next is not null && _slides is not null)
        {
            nextSection = _slides.SectionAt(_next.SlideIndex);
        }
        if (nextWords.Length == 0 && snapshot.NextSlideSameItem && snapshot.CurrentSlidesReady && nextSection.Length > 0)
        {
            nextWords = nextSection;
        }
        else if (nextWords.Length == 0 && _next is not null)
        {
            var line = LineAt(_next.ItemIndex);
            nextWords = line is not null ? line.Model.Message ?? string.Empty : snapshot.NextSlideTitle;
            if (nextWords.Length == 0)
            {
                nextWords = snapshot.NextSlideTitle;
            }
        }
        string background = string.Empty;
        if (_layout.ShowSongBackground && _current is not null)
        {
            var line = LineAt(_current.ItemIndex);
            // The song's background is passed only when the layout asks for it.
            background = line?.Model.Look.Background ?? string.Empty;
        }
        return StageBandContent.From(
            snapshot,
            _layout,
            nextWords,
            nextSection,
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_BandPedal"),
                StagePedalKeys.Caption(_layout.PedalNext), StagePedalKeys.Caption(_layout.PedalBack)),
            AdvanceLine(_program?.LastEntry),
            CountdownText(snapshot),
            NextSongText(snapshot),
            background,
            KeepsStageWords(_current),
            KeepsStageWords(_next));
    }

    /// <summary>
    /// Hides the band for non-band layouts. Otherwise it fills the band with the current chord page
    /// and fits the next chart to the band's next box, showing only its first page.
    /// </summary>
    private void PaintBand(StageViewSnapshot snapshot, StageChordCard card)
    {
        bool band = StageLayoutKind.IsBand(_layout.Kind);
        _band.Visible = band;
        if (!band)
        {
            return;
        }
        var content = BandContent(snapshot);
        if (card.Split)
        {
            content.CurrentBody = card.Lyrics;
            content.CurrentChords = card.Chords;
        }
        var nextWordsBox = _band.NextWordsBox();
        if (nextWordsBox.Width > 1 && nextWordsBox.Height > 1
            && SongStageChart.HasChords(content.NextChords))
        {
            // CopyCardFonts hands out new fonts that are disposed below after measuring.
            _band.CopyCardFonts(false, out var lyricFont, out var chordFont);
            var nextPages = SongStageChart.SplitToFit(
                new[]
                {
                    new WorshipSlidePage
                    {
                        Body = content.NextBody,
                        StageChords = content.NextChords,
                        LyricFree = content.NextBody.Trim().Length == 0
                    }
                },
                lyricFont,
                chordFont,
                nextWordsBox.Width,
                nextWordsBox.Height);
            lyricFont.Dispose();
            chordFont.Dispose();
            if (nextPages.Count > 0)
            {
                content.NextBody = nextPages[0].Body ?? string.Empty;
                content.NextChords = nextPages[0].StageChords ?? string.Empty;
            }
        }
        _band.Bounds = ClientRectangle;
        _band.Show(content, _layout);
        _band.BringToFront();
        // Picture frames are placed after the band is shown, because they are moved on top of it.
        PlaceBandPictures();
    }

    // The coordinator stopped expanding these boxes to the body edge merely
    // because the row is quiet; the still proportion decides the boundary.
    private void PlaceBandPictures()
    {
        var measure = _band.Measure(ClientRectangle);
        bool currentPicture = ShowsPictureCard(_current);
        bool nextPicture = ShowsPictureCard(_next);
        _currentFrame.Visible = currentPicture;
        _nextFrame.Visible = nextPicture;
        if (currentPicture)
        {
            _currentFrame.Bounds = measure.CurrentText;
            _currentFrame.BringToFront();
        }
        if (nextPicture)
        {
            _nextFrame.Bounds = measure.NextText;
            _nextFrame.BringToFront();
        }
    }

    /// <summary>
    /// Returns an empty string for a blank or "hold" entry; otherwise states who advanced: pedal,
    /// auto-follow, or the operator for any other kind.
    /// </summary>
    private static string AdvanceLine(string entry)
    {
        string kind = StageAdvance.Kind(entry);
        string by = kind switch
        {
            "pedal" => Strings.Get("Stage_BandByPedal"),
            "auto-follow" => Strings.Get("Stage_BandByFollow"),
            _ => Strings.Get("Stage_BandByOperator")
        };
        if (string.Equals(entry, "hold", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(entry))
        {
            return string.Empty;
        }
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_BandAdvanced"), by);
    }

    /// <summary>
    /// Places the lyric stack and gives it the chart page or the full lyrics. Band layouts pass no
    /// chords because the band draws them.
    /// </summary>
    private void FitLyrics(int top, int left, int width, int height, StageChordCard card)
    {
        _lyricStack.SetBounds(left, top, width, Math.Max(1, height));
        string chords = card.Chords;
        string lyrics = LyricsText(_snapshot ?? new StageViewSnapshot());
        if (card.Split)
        {
            lyrics = card.Lyrics;
        }
        if (StageLayoutKind.IsBand(_layout.Kind))
        {
            chords = string.Empty;
        }
        var inkId = StagePalette.Paint(StagePalette.CurrentInks, _layout.ChordInkId(true));
        // A hidden stack gets empty lyrics, so a live card's text is not drawn behind it.
        _lyricStack.Apply(_lyricStack.Visible ? lyrics : string.Empty, chords, StageChordChoice.Load(),
            ClientSize, _layout.CurrentChordSizePt, inkId);
    }

    /// <summary>
    /// Paginates the current chart; a single page returns the full lyrics text unsplit, several
    /// pages return the chosen page marked as split.
    /// </summary>
    private StageChordCard StageCard(StageViewSnapshot snapshot, int lyricsTop, int pad, int lyricsW, int lyricsH)
    {
        var chords = snapshot.CurrentStageChords ?? string.Empty;
        var body = BodyForChords(snapshot);
        EnsureStageChordPages(body, chords, lyricsTop, pad, lyricsW, lyricsH);
        if (_stageChordPages.Count <= 1)
        {
            return new StageChordCard(LyricsText(snapshot), chords, false);
        }
        // Clamped in case the page count shrank since the page was chosen.
        int page = Math.Clamp(_stageChordPage, 0, _stageChordPages.Count - 1);
        var current = _stageChordPages[page];
        return new StageChordCard(current.Body ?? string.Empty, current.StageChords ?? string.Empty, true);
    }

    /// <summary>
    /// Moves one chord page and relays out; returns false at either end so the key falls through to
    /// the cue events.
    /// </summary>
    private bool StepStageChordPage(int delta)
    {
        var snapshot = _snapshot ?? new StageViewSnapshot();
        EnsureStageChordPages(BodyForChords(snapshot), snapshot.CurrentStageChords ?? string.Empty,
            _lyricStack.Top, _lyricStack.Left, _lyricStack.Width, _lyricStack.Height);
        int next = _stageChordPage + delta;
        if (next < 0 || next >= _stageChordPages.Count)
        {
            return false;
        }
        _stageChordPage = next;
        LayoutChrome();
        return true;
    }

    /// <summary>
    /// Splits the current chart into pages that fit the lyric box, reusing the last result when
    /// nothing that affects the split has changed.
    /// </summary>
    private void EnsureStageChordPages(string body, string chords, int lyricsTop, int pad, int lyricsW, int lyricsH)
    {
        var box = ChordPageBox(lyricsTop, pad, lyricsW, lyricsH);
        CopyChordPageFonts(out var lyricFont, out var chordFont);
        // Item and slide index form the cue part of the key, such as 3:2; the rest covers text,
        // box size, font sizes and layout kind.
        string pageKey = (_current?.ItemIndex ?? -1).ToString(CultureInfo.InvariantCulture) + ":" + (_current?.SlideIndex ?? -1).ToString(CultureInfo.InvariantCulture);
        var key = pageKey + "\n" + body + "\n" + chords
            + "\n" + box.Width.ToString(CultureInfo.InvariantCulture) + "x" + box.Height.ToString(CultureInfo.InvariantCulture)
            + ":" + _layout.CurrentChordSizePt.ToString(CultureInfo.InvariantCulture)
            + ":" + lyricFont.Size.ToString(CultureInfo.InvariantCulture)
            + ":" + chordFont.Size.ToString(CultureInfo.InvariantCulture)
            + ":" + _layout.Kind;
        if (string.Equals(key, _stageChordKey, StringComparison.Ordinal))
        {
            lyricFont.Dispose();
            chordFont.Dispose();
            return;
        }
        // A new key for the same cue, after a resize for instance, keeps the page; a key for
        // another cue, 3:3 after 3:2, goes back to page 0.
        bool sameCue = _stageChordKey.StartsWith(pageKey + "\n", StringComparison.Ordinal);
        _stageChordKey = key;
        if (!sameCue)
        {
            _stageChordPage = 0;
        }
        var source = new WorshipSlidePage
        {
            Body = body,
            StageChords = chords,
            // A trimmed chord-only section is not a song lyric, but it must
            // still flow through the paginator as one whole chart.
            LyricFree = body.Trim().Length == 0 && SongStageChart.HasChords(chords)
        };
        // Without chords, or with a box of 1 pixel or less, the chart stays one page.
        _stageChordPages = !SongStageChart.HasChords(chords) || box.Width <= 1 || box.Height <= 1
            ? new[] { source }
            : SongStageChart.SplitToFit(new[] { source }, lyricFont, chordFont, box.Width, box.Height);
        lyricFont.Dispose();
        chordFont.Dispose();
        // Keeps the kept page in range when the new split has fewer pages.
        if (_stageChordPage >= _stageChordPages.Count)
        {
            _stageChordPage = Math.Max(0, _stageChordPages.Count - 1);
        }
    }

    /// <summary>
    /// Band layouts use the band's measured words box when it is larger than 1x1; otherwise, and
    /// for other layouts, the lyric area passed in.
    /// </summary>
    private Rectangle ChordPageBox(int lyricsTop, int pad, int lyricsW, int lyricsH)
    {
        if (!StageLayoutKind.IsBand(_layout.Kind))
        {
            return new Rectangle(pad, lyricsTop, Math.Max(1, lyricsW), Math.Max(1, lyricsH));
        }
        var measured = _band.CurrentWordsBox();
        return measured.Width > 1 && measured.Height > 1
            ? measured
            : new Rectangle(pad, lyricsTop, Math.Max(1, lyricsW), Math.Max(1, lyricsH));
    }

    /// <summary>
    /// Band fonts are used when the band is over 20 pixels each way; otherwise a 54-point lyric
    /// font and a chord font scaled from the layout size. The caller disposes both.
    /// </summary>
    private void CopyChordPageFonts(out Font lyricFont, out Font chordFont)
    {
        if (StageLayoutKind.IsBand(_layout.Kind) && _band.Width > 20 && _band.Height > 20)
        {
            _band.CopyCardFonts(true, out lyricFont, out chordFont);
            return;
        }
        float pixels = StageChordPaint.Pixels(_layout.CurrentChordSizePt,
            Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
        lyricFont = new Font("Segoe UI", 54f, FontStyle.Regular, GraphicsUnit.Point);
        chordFont = new Font("Segoe UI", Math.Max(1f, pixels), FontStyle.Bold, GraphicsUnit.Pixel);
    }

    /// <summary>
    /// Drops a leading section line: section "Chorus" with lyrics "Chorus\nLine one" gives "Line
    /// one"; lyrics without that prefix are returned whole.
    /// </summary>
    private static string BodyForChords(StageViewSnapshot snapshot)
    {
        string lyrics = snapshot.CurrentLyrics ?? string.Empty;
        string section = snapshot.CurrentSection ?? string.Empty;
        if (section.Length > 0 && lyrics.StartsWith(section + "\n", StringComparison.Ordinal))
        {
            return lyrics[(section.Length + 1)..];
        }
        return lyrics;
    }

    /// <summary>
    /// May be raised off the UI thread, so the call is posted to it; before a handle exists it is
    /// ignored.
    /// </summary>
    private void OnStageChordsChanged()
    {
        if (IsDisposed || !IsHandleCreated)
        {
            return;
        }
        if (InvokeRequired)
        {
            BeginInvoke(new Action(OnStageChordsChanged));
            return;
        }
        // Arrow clicks in another window's grid must repaint without a window
        // resize; LayoutChrome changes nothing when the same page stays.
        LayoutChrome();
    }

    /// <summary>
    /// Picks the lyric text: empty note with no slide, opening note while nothing is ready, then
    /// the section or title when ready without lyrics, else the lyrics.
    /// </summary>
    private static string LyricsText(StageViewSnapshot snapshot)
    {
        if (!snapshot.ShowsSlide)
        {
            return Strings.Get("Stage_Empty");
        }
        if (!snapshot.CurrentSlidesReady && snapshot.CurrentLyrics.Length == 0)
        {
            return Strings.Get("Stage_Opening");
        }
        if (snapshot.CurrentLyrics.Length == 0)
        {
            return snapshot.CurrentSlidesReady && snapshot.CurrentSection.Length > 0 ? snapshot.CurrentSection : snapshot.CurrentTitle;
        }
        return snapshot.CurrentLyrics;
    }

    private static string NextSongText(StageViewSnapshot snapshot)
    {
        if (snapshot.NextSongTitle.Length == 0)
        {
            return Strings.Get("Stage_NoNextSong");
        }
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_NextSongLine"), snapshot.NextSongTitle);
    }

    /// <summary>
    /// No start time, started, or a formatted countdown, in that order.
    /// </summary>
    private static string CountdownText(StageViewSnapshot snapshot)
    {
        if (!snapshot.HasServiceStart)
        {
            return Strings.Get("Stage_CountdownNone");
        }
        if (snapshot.ServiceHasStarted)
        {
            return Strings.Get("Stage_ServiceStarted");
        }
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_UntilService"), snapshot.CountdownClock);
    }

    /// <summary>
    /// slideIndex is zero-based: index 2 of 5 is shown as 3 and 5. Not ready, or a count of 0,
    /// shows the name only; an empty title uses the label.
    /// </summary>
    private static string SlideCaption(string which, bool hasItem, bool ready, string title, int slideIndex, int slideCount)
    {
        if (!hasItem)
        {
            return which;
        }
        var name = title.Length == 0 ? which : title;
        if (!ready || slideCount <= 0)
        {
            return name;
        }
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_SlideCaption"), name, slideIndex + 1, Math.Max(1, slideCount));
    }

    private static Label CaptionLabel(string name)
    {
        return new Label
        {
            Name = name,
            ForeColor = Color.FromArgb(255, 210, 63),
            BackColor = Color.Black,
            Font = new Font("Segoe UI Semibold", 14f),
            TextAlign = ContentAlignment.MiddleLeft,
            AutoSize = false
        };
    }

    /// <summary>
    /// The 3-pixel padding leaves a yellow border around the docked pane.
    /// </summary>
    private static Panel ThumbFrame(string name)
    {
        return new Panel
        {
            Name = name,
            BackColor = Color.FromArgb(255, 210, 63),
            Padding = new Padding(3)
        };
    }

    /// <summary>
    /// Empty text is measured as a space so a blank label still gets one line of height; the width
    /// is at least 1.
    /// </summary>
    private static Size Wrapped(string text, Font font, int width)
    {
        return TextRenderer.MeasureText(
            string.IsNullOrEmpty(text) ? " " : text,
            font,
            new Size(Math.Max(1, width), int.MaxValue),
            TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
    }

    /// <summary>
    /// One page of a chord chart; Split is true only when the chart was divided into several pages.
    /// </summary>
    private readonly struct StageChordCard
    {
        public StageChordCard(string lyrics, string chords, bool split)
        {
            Lyrics = lyrics ?? string.Empty;
            Chords = chords ?? string.Empty;
            Split = split;
        }

        public string Lyrics { get; }
        public string Chords { get; }
        public bool Split { get; }
    }
}
