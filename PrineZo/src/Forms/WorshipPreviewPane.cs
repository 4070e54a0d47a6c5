/*
 * Shows one worship item as pages inside a pane. Text modes are split into pages, a picture
 * becomes one page, and PDF or PowerPoint decks are turned into page images on a background task.
 * Countdowns are driven by a one-second timer, and any other mode becomes a single title card.
 * ShowModel resets the pane's state and bumps a generation counter. When a deck finishes, the
 * result is posted back to the UI thread, and DeckLoaded ignores results whose generation is out
 * of date. _pages drives the slide count and stepping, and _pictures holds page images at the same
 * indexes. Prime prepares text pages ahead of time, and the next ShowModel with that same model
 * instance uses them.
 */
using System.IO;

namespace PrineZo;

/// <summary>
/// Shows one worship item the way the congregation sees it: lyric and scripture cards, a
/// picture, the pages of a PDF or PowerPoint deck, a running countdown, or a plain card for what
/// cannot play here (video, audio, web). One pane serves the item viewer, the projector window
/// and the stage display's current and next thumbnails.
/// </summary>
public sealed class WorshipPreviewPane : UserControl
{
    /// <summary>
    /// Height of the pager row; LayoutPager also uses it to centre the 36-pixel buttons vertically:
    /// (44 - 36) / 2 = 4.
    /// </summary>
    private const int PagerRow = 44;

    private readonly Panel _pageBar;
    private readonly Button _previous;
    private readonly Button _next;
    private readonly Label _pageLabel;
    private readonly System.Windows.Forms.Timer _countdownTimer;

    private WorshipPreviewModel _model = new WorshipPreviewModel();
    private WorshipSlideLook _look = new WorshipSlideLook();
    private List<WorshipSlidePage> _pages = new List<WorshipSlidePage>();
    private List<Image> _pictures = new List<Image>();
    private Image? _background;
    private Image? _shared;
    /// <summary>
    /// Index into _pages of the slide being shown.
    /// </summary>
    private int _index;
    /// <summary>
    /// False only while a deck's page images are being rendered; TryStep refuses to move then, and
    /// OnPaint shows the title instead.
    /// </summary>
    private bool _ready = true;
    private bool _projector;
    private bool _stageThumb;
    /// <summary>
    /// Null means words are drawn at the card's own size; a positive value comes from
    /// UseAsStagePicture.
    /// </summary>
    private float? _stagePixels;
    /// <summary>
    /// Set by SetPlayback and not reset by ShowModel, so a paused state carries over to the next
    /// countdown shown.
    /// </summary>
    private bool _running = true;
    private int _countdown;
    /// <summary>
    /// When above zero, the pager shows this count instead of the real page count; ShowModel resets
    /// it to 0.
    /// </summary>
    private int _sampleCount;
    /// <summary>
    /// Incremented by ShowModel and ShowPreparedPage; a deck load carries the value it started
    /// with, and DeckLoaded drops its result if the value has changed since.
    /// </summary>
    private int _generation;
    /// <summary>
    /// Matched by reference in ShowModel; it is cleared after every ShowModel, so a primed page
    /// list is used at most once.
    /// </summary>
    private WorshipPreviewModel? _primed;
    private IReadOnlyList<WorshipSlidePage>? _primedPages;

    public WorshipPreviewPane()
    {
        // The slide rectangle depends on the pane size, so ResizeRedraw repaints the whole pane on
        // every resize; double buffering keeps these repaints from flickering.
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = Color.Black;

        _previous = new Button { Name = "ButtonPreviewPrevious", Text = "\u25C0", Size = new Size(56, 36), FlatStyle = FlatStyle.Flat };
        _next = new Button { Name = "ButtonPreviewNext", Text = "\u25B6", Size = new Size(56, 36), FlatStyle = FlatStyle.Flat };
        _pageLabel = new Label { Name = "LabelPreviewPage", AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Size = new Size(160, 36) };
        _previous.Click += (_, _) => TryStep(-1);
        _next.Click += (_, _) => TryStep(1);
        _pageBar = new Panel { Name = "PanelPreviewPager", Dock = DockStyle.Bottom, Height = PagerRow, BackColor = Color.White, Visible = false };
        _pageBar.Controls.Add(_previous);
        _pageBar.Controls.Add(_pageLabel);
        _pageBar.Controls.Add(_next);
        _pageBar.Resize += (_, _) => LayoutPager(_pageBar.ClientSize.Width);
        Controls.Add(_pageBar);

        _countdownTimer = new System.Windows.Forms.Timer { Interval = 1000 };
        _countdownTimer.Tick += (_, _) => CountdownTick();
        // Stops the timer and disposes every image the pane owns: page pictures, the background
        // and the shared slide copy.
        Disposed += (_, _) =>
        {
            _countdownTimer.Stop();
            _countdownTimer.Dispose();
            ReleasePictures();
            _shared?.Dispose();
            _shared = null;
        };
    }

    /// <summary>The pager row (previous, page n of m, next); a host may move it into its own footer.</summary>
    public Panel PageBar => _pageBar;

    /// <summary>Why the item is being shown (show, step, follow...), for the log.</summary>
    public string EntryReason { get; set; } = "show";

    /// <summary>Raised when the slides change: a new item, a new slide, or slides that finished loading.</summary>
    public event EventHandler? SlidesChanged;
    public event EventHandler? CountdownFinished;
    public event EventHandler? CountdownTicked;

    public int SlideIndex => _index;
    public int SlideCount => _pages.Count;
    /// <summary>False while a deck's pages are still being drawn.</summary>
    public bool SlidesReady => _ready;
    /// <summary>
    /// Builds a new list on each read; pages without a body give empty strings.
    /// </summary>
    public IReadOnlyList<string> TextSlides => _pages.Select(page => page.Body ?? string.Empty).ToList();
    public string CurrentSlideWords => _index >= 0 && _index < _pages.Count ? _pages[_index].Body ?? string.Empty : string.Empty;
    public string CurrentSection => SectionAt(_index);
    public int CountdownSeconds => _countdown;
    public WorshipPreviewModel CountdownModel => _model;

    public string SectionAt(int index) => index >= 0 && index < _pages.Count ? _pages[index].Section ?? string.Empty : string.Empty;

    public string StageChordsAt(int index) => index >= 0 && index < _pages.Count ? _pages[index].StageChords ?? string.Empty : string.Empty;

    /// <summary>The projector look: black around the slide and no pager.</summary>
    public void UseOnProjector()
    {
        _projector = true;
        _pageBar.Visible = false;
        BackColor = Color.Black;
        Invalidate();
    }

    /// <summary>The stage thumbnail look: the slide fills the pane, words at the card's own size.</summary>
    public void UseAsStageThumb()
    {
        _stageThumb = true;
        _stagePixels = null;
        _pageBar.Visible = false;
        Invalidate();
    }

    /// <summary>A stage picture: words drawn at <paramref name="pixels"/> over the slide.</summary>
    public void UseAsStagePicture(float pixels)
    {
        _stageThumb = true;
        // A zero or negative size falls back to null, meaning the card's own word size.
        _stagePixels = pixels > 0 ? pixels : null;
        _pageBar.Visible = false;
        Invalidate();
    }

    /// <summary>Gets the next item ready so showing it is quick.</summary>
    public void Prime(WorshipPreviewModel model)
    {
        if (model is null) return;
        _primed = model;
        // Pages are prepared only for text modes; for other modes the model is recorded but
        // ShowModel still builds them in the usual way. A later Prime replaces an earlier one.
        _primedPages = IsText(model.Mode) ? TextPages(model, ResolveLook(model)) : null;
    }

    /// <summary>Shows an item from its first slide, or from its last when stepping back into it.</summary>
    public void ShowModel(WorshipPreviewModel model, bool startAtEnd = false, bool loadMotion = true)
    {
        // Bumping the generation makes any deck still rendering for the previous item drop its
        // result when it arrives.
        _generation++;
        _countdownTimer.Stop();
        ReleasePictures();
        _model = model ?? new WorshipPreviewModel();
        _look = ResolveLook(_model);
        _pages = new List<WorshipSlidePage>();
        _ready = true;
        _sampleCount = 0;
        string mode = _model.Mode ?? string.Empty;

        if (IsText(mode))
        {
            // Reuse needs the very same instance that was primed; a different model with equal
            // content gets freshly split pages. Primed pages were split with the look resolved at
            // Prime time.
            var pages = ReferenceEquals(_model, _primed) && _primedPages is not null ? _primedPages : TextPages(_model, _look);
            _pages.AddRange(pages);
        }
        else if (mode == "picture")
        {
            AddPicture(_model.Path, _model.Title);
        }
        else if (mode is "pdf" or "slides")
        {
            LoadDeck(_model, startAtEnd, _generation);
        }
        else if (mode == "countdown")
        {
            // Negative seconds are clamped to 0.
            _countdown = Math.Max(0, _model.Seconds);
            _pages.Add(new WorshipSlidePage { Body = _model.Message ?? string.Empty, LyricFree = true });
            // For a video file, the still image beside it becomes the background; otherwise an
            // existing file at Path is loaded as the background image.
            if (WorshipVideoRules.IsVideoFile(_model.Path)) LoadStill(WorshipThumbStill.Beside(_model.Path));
            else if (File.Exists(_model.Path ?? string.Empty)) LoadBackground(_model.Path);
            // The timer starts even at 0 seconds; the first tick then stops it and, if
            // AdvanceWhenZero is set, raises CountdownFinished.
            if (_running) _countdownTimer.Start();
        }
        else if (mode is "video" or "audio" or "web")
        {
            // Media cannot play in this window; its still (when there is one) and its title stand in.
            if (mode == "video") LoadStill(WorshipThumbStill.Beside(_model.Path));
            _pages.Add(new WorshipSlidePage { Body = First(_model.Message, _model.Title), LyricFree = true });
        }
        else
        {
            // For an unknown mode the card shows Message, or Detail when Message is blank, or
            // Title when both are blank.
            _pages.Add(new WorshipSlidePage { Body = First(_model.Message, First(_model.Detail, _model.Title)), LyricFree = true });
        }

        // Guarantees at least one page, for example when splitting blank text yields no pages, so
        // _index 0 is always valid.
        if (_pages.Count == 0) _pages.Add(new WorshipSlidePage { Body = First(_model.Message, _model.Title), LyricFree = true });
        // With 3 pages, startAtEnd picks index 2. A deck that is still loading has only its
        // placeholder page here, so DeckLoaded applies startAtEnd again once the real pages
        // arrive.
        _index = startAtEnd ? Math.Max(0, _pages.Count - 1) : 0;
        _primed = null;
        _primedPages = null;
        UpdatePager();
        Invalidate();
        SlidesChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Shows given words on the item's look, as one prepared page; a null model blanks the pane.</summary>
    public void ShowPreparedPage(WorshipPreviewModel? model, string words)
    {
        _generation++;
        _countdownTimer.Stop();
        ReleasePictures();
        // A null model leaves _pages empty, and OnPaint then only clears the pane to its back
        // colour.
        _model = model ?? new WorshipPreviewModel { Mode = "text" };
        _look = ResolveLook(_model);
        _pages = new List<WorshipSlidePage>();
        if (model is not null)
        {
            // Blank words mark the page as free of lyrics.
            _pages.Add(new WorshipSlidePage { Body = words ?? string.Empty, LyricFree = string.IsNullOrWhiteSpace(words) });
        }
        _index = 0;
        _ready = true;
        UpdatePager();
        Invalidate();
    }

    public void ShowSlide(int index)
    {
        if (_pages.Count == 0) return;
        // An out-of-range index is clamped: with 5 pages, 9 becomes 4 and -3 becomes 0. Choosing
        // the current slide only repaints and raises no event.
        int target = Math.Clamp(index, 0, _pages.Count - 1);
        if (target == _index) { Invalidate(); return; }
        _index = target;
        UpdatePager();
        Invalidate();
        SlidesChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Moves <paramref name="delta"/> slides within the item; false at either end or while loading.</summary>
    public bool TryStep(int delta)
    {
        // Refused while a deck is loading or when delta is 0. Moving past either end returns false
        // and keeps the slide: at index 0, a delta of -1 gives target -1.
        if (!_ready || delta == 0) return false;
        int target = _index + delta;
        if (target < 0 || target >= _pages.Count) return false;
        ShowSlide(target);
        return true;
    }

    /// <summary>Decks shown here never loop on their own, so there is nothing to stop.</summary>
    public bool StopLoopingDeck() => false;

    /// <summary>Runs or pauses the countdown.</summary>
    public void SetPlayback(bool running)
    {
        _running = running;
        // Starts the timer only for a countdown that still has seconds left; every other case
        // stops it.
        if (running && _model.Mode == "countdown" && _countdown > 0) _countdownTimer.Start();
        else _countdownTimer.Stop();
    }

    public void SetCountdownSeconds(int seconds)
    {
        // Sets the remaining time without starting or stopping the timer.
        _countdown = Math.Max(0, seconds);
        Invalidate();
    }

    /// <summary>Paints a picture rendered elsewhere (the operator's shared next slide) instead of the item.</summary>
    public void ShowSharedSlide(Image image)
    {
        _shared?.Dispose();
        // The pane keeps its own copy, so the caller can dispose its image; passing null clears
        // the shared slide. OnPaint draws this copy in place of the item.
        _shared = image is null ? null : new Bitmap(image);
        Invalidate();
    }

    public void ClearSharedSlide()
    {
        _shared?.Dispose();
        _shared = null;
        Invalidate();
    }

    /// <summary>The size the slide is drawn at in this pane.</summary>
    public Size SharedSlideSize() => SlideBounds().Size;

    /// <summary>Shows the pager as for a deck of <paramref name="count"/> pages (screen checks).</summary>
    public void ShowSamplePager(int count)
    {
        // The label then reads "1 / count" and both step buttons are disabled; the bar shows only
        // when count is above 1 and the pane is neither on the projector nor a stage thumb.
        _sampleCount = Math.Max(0, count);
        UpdatePager();
    }

    /// <summary>Places the pager across <paramref name="width"/>; returns the row height it needs.</summary>
    public int LayoutPager(int width)
    {
        // The row is centred with an 8-pixel gap between controls. For width 400, 56-pixel buttons
        // and a 120-pixel label, the total is 248 and left is (400 - 248) / 2 = 76; left never
        // drops below 8.
        int w = Math.Max(1, width);
        int top = (PagerRow - _previous.Height) / 2;
        int labelWidth = Math.Max(120, TextRenderer.MeasureText(_pageLabel.Text ?? string.Empty, _pageLabel.Font).Width + 16);
        int total = _previous.Width + 8 + labelWidth + 8 + _next.Width;
        int left = Math.Max(8, (w - total) / 2);
        _previous.Location = new Point(left, top);
        _pageLabel.SetBounds(_previous.Right + 8, top, labelWidth, _previous.Height);
        _next.Location = new Point(_pageLabel.Right + 8, top);
        return PagerRow;
    }

    /// <summary>The width the pager needs to show without overlapping.</summary>
    public int PagerNeededWidth()
    {
        int labelWidth = Math.Max(120, TextRenderer.MeasureText(_pageLabel.Text ?? string.Empty, _pageLabel.Font).Width + 16);
        // The 16 is the 8-pixel minimum margin on each side.
        return 16 + _previous.Width + 8 + labelWidth + 8 + _next.Width;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Graphics graphics = e.Graphics;
        graphics.Clear(BackColor);
        Rectangle slide = SlideBounds();
        // A slide smaller than 2 pixels on either side is not drawn; only the background clear
        // shows.
        if (slide.Width < 2 || slide.Height < 2) return;

        if (_shared is not null)
        {
            graphics.DrawImage(_shared, slide);
            return;
        }
        if (_pages.Count == 0) return;

        if (_model.Mode == "countdown")
        {
            WorshipCountdownSlide.Paint(graphics, slide, _model, _countdown, _background is not null);
            return;
        }
        if (!_ready)
        {
            TextRenderer.DrawText(graphics, First(_model.Title, "…"), Font, slide, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            return;
        }
        // A null picture, such as a page that failed to decode, fails the type pattern and falls
        // through to drawing the page's text.
        if (_index < _pictures.Count && _pictures[_index] is Image page)
        {
            DrawFit(graphics, page, slide);
            return;
        }
        var current = _pages[Math.Clamp(_index, 0, _pages.Count - 1)];
        string credit = string.Empty;
        // The song credit is left off on stage thumbnails.
        if (_model.Kind == "song" && !_stageThumb)
        {
            credit = SongCredits.For(_model, current.Section ?? string.Empty, current.Body, null, current.LyricFree);
        }
        WorshipSlidePaint.Draw(graphics, slide, current.Body ?? string.Empty, string.Empty, _look, _background, _stagePixels, credit);
    }

    private Rectangle SlideBounds()
    {
        Rectangle area = ClientRectangle;
        // The pager's height is taken off only while the bar is still a child of this pane; once a
        // host moves it into its own footer, the slide uses the full client area.
        if (_pageBar.Visible && _pageBar.Parent == this)
        {
            area.Height = Math.Max(1, area.Height - _pageBar.Height);
        }
        return _stageThumb ? area : PresenterPreviewFrame.Slide(area);
    }

    private void UpdatePager()
    {
        // With 3 pages at index 1, the label reads "2 / 3" and both buttons are enabled. With one
        // page it reads "1 / 1" and the bar hides, since it needs a count above 1.
        int count = _sampleCount > 0 ? _sampleCount : _pages.Count;
        int shown = _sampleCount > 0 ? 1 : _index + 1;
        _pageLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} / {1}", shown, Math.Max(1, count));
        _previous.Enabled = _sampleCount == 0 && _index > 0;
        _next.Enabled = _sampleCount == 0 && _index + 1 < _pages.Count;
        _pageBar.Visible = !_projector && !_stageThumb && count > 1;
        LayoutPager(_pageBar.ClientSize.Width);
    }

    private void CountdownTick()
    {
        // The timer stops if the pane was disposed or a non-countdown item has replaced the
        // countdown.
        if (IsDisposed || _model.Mode != "countdown") { _countdownTimer.Stop(); return; }
        if (_countdown > 0) _countdown--;
        Invalidate();
        CountdownTicked?.Invoke(this, EventArgs.Empty);
        // CountdownTicked is raised before this check, so listeners also see the final tick that
        // reaches 0.
        if (_countdown <= 0)
        {
            _countdownTimer.Stop();
            if (_model.AdvanceWhenZero) CountdownFinished?.Invoke(this, EventArgs.Empty);
        }
    }

    // Deck pages are drawn off the UI thread; the pane shows the title until they arrive.
    private void LoadDeck(WorshipPreviewModel model, bool startAtEnd, int generation)
    {
        // The placeholder page shows the title, or the file name without its extension. A blank or
        // missing path keeps that page and leaves _ready true, so nothing loads.
        string path = (model.Path ?? string.Empty).Trim();
        _pages.Add(new WorshipSlidePage { Body = First(model.Title, Path.GetFileNameWithoutExtension(path)), LyricFree = true });
        if (path.Length == 0 || !File.Exists(path)) return;
        _ready = false;
        Task.Run(() =>
        {
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension == ".pdf")
            {
                // A PDF is rendered at the deck renderer's page size. Any other extension is
                // treated as PowerPoint and passed with a PDF found under the name
                // AnnouncementPdfNames expects, if one has been written.
                return (IReadOnlyList<byte[]>)AnnouncementDeckRenderer.RenderPdf(path, AnnouncementDeckRenderer.PageWidth, AnnouncementDeckRenderer.PageHeight);
            }
            return AnnouncementDeckRenderer.Render(new AnnouncementDeckFile
            {
                PowerPointPath = path,
                PdfPath = AnnouncementPdfNames.FindWritten(AnnouncementPdfNames.Intended(path)) ?? string.Empty,
            }).Pages;
        }).ContinueWith(task =>
        {
            // The continuation runs on the thread pool, so it returns to the UI thread through
            // BeginInvoke, and only while the pane still has a live handle.
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(() => DeckLoaded(task, startAtEnd, generation, path)));
            }
            catch (InvalidOperationException)
            {
                // The pane closed while the pages were drawn.
            }
        }, TaskScheduler.Default);
    }

    private void DeckLoaded(Task<IReadOnlyList<byte[]>> task, bool startAtEnd, int generation, string path)
    {
        // A result whose generation is out of date is dropped, for example when another item was
        // shown while this deck was rendering.
        if (IsDisposed || generation != _generation) return;
        _ready = true;
        // IsFaulted is checked first, so Result is read only from a task that completed. On
        // failure the placeholder page stays and the pane becomes steppable again.
        if (task.IsFaulted || task.Result is null || task.Result.Count == 0)
        {
            SimpleFileLogger.LogWarning("The deck pages could not be drawn for the preview. " + path, task.Exception?.GetBaseException());
            UpdatePager();
            Invalidate();
            SlidesChanged?.Invoke(this, EventArgs.Empty);
            return;
        }
        // The placeholder page and any earlier images are replaced; this also disposes the
        // background image.
        ReleasePictures();
        _pages = new List<WorshipSlidePage>();
        foreach (byte[] bytes in task.Result)
        {
            // Bytes that fail to decode give a null picture, and that page paints as an empty text
            // card.
            _pictures.Add(Decode(bytes));
            _pages.Add(new WorshipSlidePage { LyricFree = true });
        }
        _index = startAtEnd ? _pages.Count - 1 : 0;
        UpdatePager();
        Invalidate();
        SlidesChanged?.Invoke(this, EventArgs.Empty);
    }

    private void AddPicture(string path, string title)
    {
        _pictures.Add(LoadFile(path));
        // Picture mode always starts with an empty picture list, so the new image is at index 0.
        // If it failed to load, the page shows the title, or the path when the title is blank.
        _pages.Add(new WorshipSlidePage { Body = _pictures[0] is null ? First(title, path) : string.Empty, LyricFree = true });
    }

    private void LoadStill(string path)
    {
        if (!string.IsNullOrEmpty(path)) LoadBackground(path);
    }

    private void LoadBackground(string path)
    {
        _background?.Dispose();
        _background = LoadFile(path);
    }

    private static Image? LoadFile(string path)
    {
        string file = (path ?? string.Empty).Trim();
        if (file.Length == 0 || !File.Exists(file)) return null;
        try
        {
            using var source = Image.FromFile(file);
            // A copy, so the file is not held open while the preview shows.
            return new Bitmap(source);
        }
        catch (Exception ex) when (ex is IOException or ArgumentException or OutOfMemoryException)
        {
            // Only these load errors give null; any other exception reaches the caller.
            return null;
        }
    }

    private static Image? Decode(byte[] bytes)
    {
        if (bytes is null || bytes.Length == 0) return null;
        try
        {
            using var stream = new MemoryStream(bytes);
            using var source = Image.FromStream(stream);
            return new Bitmap(source);
        }
        catch (ArgumentException)
        {
            // Only ArgumentException is caught here; any other decoding error reaches the caller.
            return null;
        }
    }

    private void ReleasePictures()
    {
        foreach (Image? picture in _pictures) picture?.Dispose();
        // A new list is assigned rather than cleared, so any list held from before stays
        // untouched.
        _pictures = new List<Image>();
        _background?.Dispose();
        _background = null;
    }

    private static bool IsText(string mode) => mode is "lyrics" or "text" or "scripture";

    private static WorshipSlideLook ResolveLook(WorshipPreviewModel model)
    {
        // Either mode or kind "scripture" selects the scripture defaults and rules. The defaults
        // are loaded again on every call.
        bool scripture = model.Mode == "scripture" || model.Kind == "scripture";
        var defaults = WorshipSlideDefaults.Load(null);
        return WorshipSlideLook.Resolve(model.Look, scripture ? defaults.Scripture : defaults.Song, scripture);
    }

    private static IReadOnlyList<WorshipSlidePage> TextPages(WorshipPreviewModel model, WorshipSlideLook look)
    {
        string text = First(model.SlideBody, model.Message);
        bool scripture = model.Mode == "scripture" || model.Kind == "scripture";
        // Lyrics are split as a song with its title; text and scripture use the display split.
        IReadOnlyList<WorshipSlidePage> pages = model.Mode == "lyrics"
            ? WorshipSlideText.SplitSong(model.Title, text, look)
            : WorshipSlideText.SplitForDisplay(text, look, scripture);
        if (model.Mode == "lyrics" && !string.IsNullOrWhiteSpace(model.StageChords))
        {
            // Stage chords are attached only for lyrics that have a chord chart.
            pages = SongStageChart.Attach(pages, text, model.StageChords, model.DefaultKey, model.ServiceKey);
        }
        return pages;
    }

    private static void DrawFit(Graphics graphics, Image image, Rectangle box)
    {
        if (image.Width < 1 || image.Height < 1) return;
        // Scales by the tighter ratio and centres the result. A 1600x900 image in an 800x600 box
        // gets scale min(0.5, 0.667) = 0.5, is drawn 800x450, and is offset 75 pixels down.
        float scale = Math.Min((float)box.Width / image.Width, (float)box.Height / image.Height);
        float width = image.Width * scale;
        float height = image.Height * scale;
        graphics.DrawImage(image, box.X + (box.Width - width) / 2f, box.Y + (box.Height - height) / 2f, width, height);
    }

    private static string First(string? preferred, string? fallback)
    {
        // Both values are trimmed: ("  ", " Hymn ") gives "Hymn", and two nulls give an empty
        // string.
        string value = (preferred ?? string.Empty).Trim();
        return value.Length > 0 ? value : (fallback ?? string.Empty).Trim();
    }
}
