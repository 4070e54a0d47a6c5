/*
 * Displays whole-church events as a full-screen month or week grid that a touch screen can browse.
 * ReadEvents produces an EventLoad snapshot, either read beforehand and handed over through
 * UseReady or read on the refresh timer off the UI thread. ShowView reuses that snapshot when it
 * covers the requested range and otherwise reads synchronously. BuildDays then rebuilds every day
 * cell from the snapshot, and a click is mapped back to an event line to open a detail popup or a
 * day list. The fields _week, _anchor, _load and _fonts are shared by all of these, so UseReady
 * must run before PlaceOn or PlaceOnBounds for a preloaded snapshot to be kept.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// The wall calendar: a full-screen month (six weeks) or week of whole-church events for a
/// hallway display, in the saved theme, font and wallpaper. A tap on an event opens its
/// details; after the idle time it returns to today, and the events are read again on the
/// refresh interval.
/// </summary>
public sealed class FormWallCalendar : Form
{
    /// <summary>Events read for one view, off the UI thread.</summary>
    public readonly struct EventLoad
    {
        /// <summary>
        /// Records which view and anchor the snapshot was read for, so ShowView and PlaceOnBounds
        /// can tell whether it still matches the screen.
        /// </summary>
        public bool WeekView { get; init; }
        public DateTime Anchor { get; init; }
        public DateTime From { get; init; }
        public DateTime To { get; init; }
        /// <summary>
        /// Null only in a default struct; UseReady treats that as nothing loaded.
        /// </summary>
        public IReadOnlyList<EventsDatabase.WholeChurchEvent> Events { get; init; }
        /// <summary>False when the church database could not be read.</summary>
        public bool Read { get; init; }
        /// <summary>
        /// Shown in the status line as the time of the last successful read.
        /// </summary>
        public DateTime ReadAt { get; init; }
    }

    private readonly Panel PanelHeader;
    private readonly Label LabelBrand;
    private readonly Label LabelTitle;
    private readonly Button ButtonPrevious;
    private readonly Button ButtonToday;
    private readonly Button ButtonNext;
    private readonly Button ButtonMonth;
    private readonly Button ButtonWeek;
    private readonly Button ButtonExit;
    private readonly TableLayoutPanel TableDayNames;
    private readonly TableLayoutPanel TableDays;
    private readonly Label LabelStatus;
    private readonly System.Windows.Forms.Timer _idleTimer;
    private readonly System.Windows.Forms.Timer _refreshTimer;
    /// <summary>
    /// Owns the current cell font so it can be disposed when BuildDays replaces it or the form is
    /// disposed.
    /// </summary>
    private readonly List<Font> _fonts = new List<Font>();
    /// <summary>
    /// Localized day names indexed by DayOfWeek (Sunday is 0), used to relabel the header columns
    /// for views that do not start on Sunday.
    /// </summary>
    private readonly string[] _dayNames;

    private WallCalendarAppearance _appearance;
    private WallCalendarPalette _palette = WallCalendarTheme.Light;
    private Image? _wallpaper;
    private int _overlayPercent = WallCalendarTheme.DefaultOverlayPercent;
    private bool _week;
    private DateTime _anchor = DateTime.Today;
    /// <summary>
    /// The events behind the grid; a failed refresh leaves the last good snapshot here.
    /// </summary>
    private EventLoad _load;
    private bool _loaded;
    /// <summary>
    /// Set while a timed refresh is in flight, so a tick that arrives during a slow read does not
    /// start a second one.
    /// </summary>
    private bool _reading;
    /// <summary>
    /// Zero or less means the idle reset is switched off; Activity checks this before restarting
    /// the timer.
    /// </summary>
    private int _idleMinutes;
    private FormWallCalendarEvent? _popup;
    private FormWallCalendarDay? _day;

    public FormWallCalendar()
    {
        Name = "FormWallCalendar";
        Text = Strings.WallCalendar_Form_Text;
        FormBorderStyle = FormBorderStyle.None;
        StartPosition = FormStartPosition.Manual;
        ShowInTaskbar = false;
        KeyPreview = true;
        // The form font only seeds the defaults; day cells get their own font from the saved
        // appearance in BuildDays.
        Font = new Font(WallCalendarFonts.DefaultFamily, 14F);

        PanelHeader = new Panel { Name = "PanelHeader", Dock = DockStyle.Top, Height = 72 };
        LabelBrand = new Label { Name = "LabelBrand", Text = Strings.WallCalendar_LabelBrand_Text, AutoSize = false, Location = new Point(16, 12), Size = new Size(260, 48), TextAlign = ContentAlignment.MiddleLeft, Font = new Font(WallCalendarFonts.DefaultFamily, 16F, FontStyle.Bold) };
        LabelTitle = new Label { Name = "LabelTitle", Text = Strings.WallCalendar_LabelTitle_Text, AutoSize = false, Location = new Point(280, 12), Size = new Size(420, 48), TextAlign = ContentAlignment.MiddleLeft, Font = new Font(WallCalendarFonts.DefaultFamily, 20F, FontStyle.Bold) };
        ButtonPrevious = HeaderButton("ButtonPrevious", Strings.WallCalendar_ButtonPrevious_Text);
        ButtonToday = HeaderButton("ButtonToday", Strings.WallCalendar_ButtonToday_Text);
        ButtonNext = HeaderButton("ButtonNext", Strings.WallCalendar_ButtonNext_Text);
        ButtonMonth = HeaderButton("ButtonMonth", Strings.WallCalendar_ButtonMonth_Text);
        ButtonWeek = HeaderButton("ButtonWeek", Strings.WallCalendar_ButtonWeek_Text);
        ButtonExit = HeaderButton("ButtonExit", Strings.WallCalendar_ButtonExit_Text);
        // Only the brand label keeps a fixed position; the buttons and the title width are laid
        // out by PlaceHeader whenever the header is resized.
        PanelHeader.Controls.AddRange(new Control[] { LabelBrand, LabelTitle, ButtonPrevious, ButtonToday, ButtonNext, ButtonMonth, ButtonWeek, ButtonExit });
        PanelHeader.Resize += (_, _) => PlaceHeader();

        TableDayNames = new TableLayoutPanel { Name = "TableDayNames", Dock = DockStyle.Top, Height = 36, ColumnCount = 7, RowCount = 1 };
        string[] names =
        {
            Strings.WallCalendar_LabelSun_Text, Strings.WallCalendar_LabelMon_Text, Strings.WallCalendar_LabelTue_Text,
            Strings.WallCalendar_LabelWed_Text, Strings.WallCalendar_LabelThu_Text, Strings.WallCalendar_LabelFri_Text,
            Strings.WallCalendar_LabelSat_Text,
        };
        _dayNames = names;
        string[] controlNames = { "LabelSun", "LabelMon", "LabelTue", "LabelWed", "LabelThu", "LabelFri", "LabelSat" };
        for (int i = 0; i < 7; i++)
        {
            // Seven equal columns, each 100/7 percent, to line up with the seven columns of
            // TableDays.
            TableDayNames.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 7f));
            TableDayNames.Controls.Add(new Label { Name = controlNames[i], Text = names[i], Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Margin = Padding.Empty }, i, 0);
        }

        TableDays = new TableLayoutPanel { Name = "TableDays", Dock = DockStyle.Fill, ColumnCount = 7, Margin = Padding.Empty, CellBorderStyle = TableLayoutPanelCellBorderStyle.Single };
        LabelStatus = new Label { Name = "LabelStatus", Dock = DockStyle.Bottom, Height = 28, TextAlign = ContentAlignment.MiddleRight, Padding = new Padding(0, 0, 12, 0) };

        // WinForms docks the last-added control first, so the header takes the top, the day names
        // sit under it, the status line takes the bottom and TableDays fills what is left.
        Controls.Add(TableDays);
        Controls.Add(LabelStatus);
        Controls.Add(TableDayNames);
        Controls.Add(PanelHeader);

        ButtonPrevious.Click += (_, _) => Step(-1);
        ButtonNext.Click += (_, _) => Step(1);
        // Today keeps the current month or week mode; only the idle timeout switches back to the
        // saved mode.
        ButtonToday.Click += (_, _) => ShowView(_week, DateTime.Today);
        ButtonMonth.Click += (_, _) => ShowView(false, _anchor);
        ButtonWeek.Click += (_, _) => ShowView(true, _anchor);
        ButtonExit.Click += (_, _) => Close();
        // KeyPreview lets the form see keys before a focused child does, so Escape closes the
        // calendar from anywhere.
        KeyDown += (_, e) => { Activity(); if (e.KeyCode == Keys.Escape) Close(); };
        MouseMove += (_, _) => Activity();

        _idleTimer = new System.Windows.Forms.Timer();
        // The idle timer stops itself, so it fires once per idle spell until Activity restarts it.
        // A popup is always closed, but the view is rebuilt only when it is not already on today
        // in the saved mode.
        _idleTimer.Tick += (_, _) => { _idleTimer.Stop(); ClosePopup(); if (!IsOnToday()) ShowView(_appearance.WeekView, DateTime.Today); };
        _refreshTimer = new System.Windows.Forms.Timer();
        // ConfigureAwait(true) resumes on the UI thread, which RefreshAsync needs in order to
        // touch the grid.
        _refreshTimer.Tick += async (_, _) => await RefreshAsync().ConfigureAwait(true);
        FormClosed += (_, _) =>
        {
            _idleTimer.Stop();
            _refreshTimer.Stop();
            // Closes the popup and day list together with the calendar, since they are owned
            // windows shown over it.
            ClosePopup();
        };
        Disposed += (_, _) =>
        {
            _idleTimer.Dispose();
            _refreshTimer.Dispose();
            _wallpaper?.Dispose();
            _wallpaper = null;
            // Disposes the cell fonts still in use; fonts that were replaced earlier have already
            // been disposed by BuildDays.
            foreach (Font font in _fonts) font.Dispose();
            _fonts.Clear();
        };
        _appearance = WallCalendarAppearance.FromUserConfig();
    }

    /// <summary>When set, showing the calendar does not take the focus (a pinned kiosk calendar).</summary>
    public bool SuppressActivation { get; set; }

    /// <summary>
    /// With SuppressActivation set, showing the form does not take focus from whatever the kiosk
    /// user is working in.
    /// </summary>
    protected override bool ShowWithoutActivation => SuppressActivation;

    /// <summary>True when a wallpaper is loaded; day cells then paint their slice of it.</summary>
    public bool HasWallpaper => _wallpaper is not null;

    /// <summary>Reads the whole-church events of the month or week around <paramref name="today"/>.</summary>
    public static EventLoad ReadEvents(bool weekView, DateTime today)
    {
        // Database errors are caught below and returned as Read = false with no events, so
        // callers, including Task.Run in RefreshAsync, get a result instead of an exception.
        var (from, to) = WallCalendarRange.View(weekView, today);
        try
        {
            // The database range is inclusive of both days; To is exclusive.
            var events = EventsDatabase.Instance.ListWholeChurchEvents(from, to.AddDays(-1));
            return new EventLoad { WeekView = weekView, Anchor = today.Date, From = from, To = to, Events = events, Read = true, ReadAt = DateTime.Now };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The wall calendar events could not be read.", ex);
            // The range and anchor are kept even on failure, so ShowView counts this empty load as
            // covering the view and does not retry on every navigation.
            return new EventLoad { WeekView = weekView, Anchor = today.Date, From = from, To = to, Events = Array.Empty<EventsDatabase.WholeChurchEvent>(), Read = false, ReadAt = DateTime.Now };
        }
    }

    /// <summary>Uses events already read by the opener, so the first paint needs no database trip.</summary>
    public void UseReady(EventLoad ready)
    {
        _load = ready;
        // A default EventLoad has null Events, so passing one leaves the form to read for itself.
        _loaded = ready.Events is not null;
        _week = ready.WeekView;
        // A default anchor means the opener gave none; today is used instead.
        _anchor = ready.Anchor == default ? DateTime.Today : ready.Anchor;
    }

    /// <summary>Fills <paramref name="screen"/> with the calendar and shows it.</summary>
    public void PlaceOn(Screen screen, bool weekView, int idleMinutes, int refreshMinutes)
    {
        // A null screen falls back to the primary screen.
        Rectangle bounds = (screen ?? Screen.PrimaryScreen).Bounds;
        PlaceOnBounds(bounds, weekView, idleMinutes, refreshMinutes);
        // Kept on top so other windows do not cover the hallway display; the popups copy this
        // flag.
        TopMost = true;
        if (!Visible) Show();
    }

    /// <summary>Places the calendar on exact bounds without showing it.</summary>
    public void PlaceOnBounds(Rectangle bounds, bool weekView, int idleMinutes, int refreshMinutes)
    {
        Bounds = bounds;
        ApplyAppearance(WallCalendarAppearance.FromUserConfig());
        SetTimers(idleMinutes, refreshMinutes);
        // A preloaded snapshot keeps its anchor only when it was read today for the same mode;
        // otherwise the view starts fresh on today. Either way ShowView decides whether a new read
        // is needed.
        if (!_loaded || _load.WeekView != weekView || _load.Anchor != DateTime.Today)
        {
            _week = weekView;
            _anchor = DateTime.Today;
        }
        ShowView(weekView, _anchor);
    }

    /// <summary>Applies the saved display, idle and refresh settings to the open calendar.</summary>
    public void ApplySettings(Screen screen, int idleMinutes, int refreshMinutes)
    {
        // Rereads the saved appearance so that theme, font and wallpaper changes take effect
        // without reopening the form.
        ApplyAppearance(WallCalendarAppearance.FromUserConfig());
        if (screen is not null) MoveToBoundsIfNeeded(screen.Bounds);
        SetTimers(idleMinutes, refreshMinutes);
        // The grid is rebuilt because cell colours and fonts are set per cell when the cells are
        // created.
        BuildDays();
    }

    public void MoveToBoundsIfNeeded(Rectangle bounds)
    {
        if (WallCalendarPlacement.NeedsReposition(Bounds, bounds)) Bounds = bounds;
    }

    /// <summary>The cell tint over the wallpaper, 0 to 100 percent.</summary>
    public void SetOverlayOpacity(int percent)
    {
        _overlayPercent = WallCalendarTheme.NormalizeOverlay(percent);
        // Invalidate(true) also repaints the child cells, which draw the tint themselves through
        // TryPaintWallpaper.
        TableDays.Invalidate(true);
    }

    /// <summary>
    /// Compares by reference, so only the exact palette instance that was last applied counts as
    /// showing.
    /// </summary>
    public bool IsShowingPalette(WallCalendarPalette palette) => ReferenceEquals(_palette, palette);

    public void ShowPalette(WallCalendarPalette palette)
    {
        // A null palette is ignored and the current colours stay.
        if (palette is null) return;
        _palette = palette;
        ApplyColors();
        BuildDays();
    }

    /// <summary>Paints the slice of the wallpaper behind <paramref name="cell"/>, tinted with the cell's colour.</summary>
    public bool TryPaintWallpaper(Graphics graphics, Control cell)
    {
        // Returns false when there is nothing to draw or when the form or cell has no window
        // handle yet, because the screen coordinates below need both handles.
        if (_wallpaper is null || cell is null || !IsHandleCreated || !cell.IsHandleCreated) return false;
        // Both rectangles are in screen coordinates, so the wallpaper is laid out over the whole
        // client area and each cell draws only the part that lies under it.
        Rectangle destination = RectangleToScreen(ClientRectangle);
        Rectangle cellScreen = cell.RectangleToScreen(cell.ClientRectangle);
        WallCalendarWallpaper.DrawCell(graphics, _wallpaper, _appearance.WallpaperFit, destination, cellScreen);
        // The tint uses the cell's own back colour, so today, weekend and out-of-month cells keep
        // their look over the wallpaper.
        using var tint = new SolidBrush(Color.FromArgb(WallCalendarTheme.OverlayAlpha(_overlayPercent), cell.BackColor));
        graphics.FillRectangle(tint, cell.ClientRectangle);
        return true;
    }

    private Button HeaderButton(string name, string text)
    {
        var button = new Button { Name = name, Text = text, Size = new Size(120, 48), FlatStyle = FlatStyle.Flat, Font = new Font(WallCalendarFonts.DefaultFamily, 13F, FontStyle.Bold) };
        button.FlatAppearance.BorderSize = 0;
        // Every header button also counts as activity and restarts the idle wait.
        button.Click += (_, _) => Activity();
        return button;
    }

    private void PlaceHeader()
    {
        // Buttons are placed right to left with a 16-pixel right margin and 8-pixel gaps. On a
        // 1920-pixel header, Exit lands at x = 1784 and Previous at x = 1136 - 120 + 8... more
        // precisely the six buttons use 768 pixels, leaving right = 1136, so the title gets 1136 -
        // 280 - 8 = 848 pixels.
        int right = PanelHeader.ClientSize.Width - 16;
        foreach (Button button in new[] { ButtonExit, ButtonWeek, ButtonMonth, ButtonNext, ButtonToday, ButtonPrevious })
        {
            right -= button.Width;
            button.Location = new Point(right, 12);
            right -= 8;
        }
        // The title is never narrowed below 80 pixels, even when the buttons overlap it on a
        // narrow screen.
        LabelTitle.Width = Math.Max(80, right - LabelTitle.Left - 8);
    }

    private void ApplyAppearance(WallCalendarAppearance appearance)
    {
        _appearance = appearance;
        // The saved theme is resolved against the system light or dark app setting, so an
        // automatic theme follows Windows.
        _palette = WallCalendarTheme.Resolve(appearance.Theme, WallCalendarTheme.ReadAppsUseLightTheme());
        _overlayPercent = appearance.OverlayOpacity;
        // The old wallpaper image is disposed before it is replaced; a blank path leaves the
        // calendar with no wallpaper.
        _wallpaper?.Dispose();
        _wallpaper = string.IsNullOrWhiteSpace(appearance.WallpaperPath) ? null : WallCalendarWallpaper.TryLoad(appearance.WallpaperPath);
        ApplyColors();
    }

    private void ApplyColors()
    {
        BackColor = _palette.Window;
        ForeColor = _palette.Text;
        PanelHeader.BackColor = _palette.Header;
        LabelBrand.ForeColor = _palette.Text;
        LabelTitle.ForeColor = _palette.Text;
        TableDayNames.BackColor = _palette.Header;
        foreach (Control label in TableDayNames.Controls) label.ForeColor = _palette.MutedText;
        TableDays.BackColor = _palette.Grid;
        LabelStatus.BackColor = _palette.Window;
        LabelStatus.ForeColor = _palette.MutedText;
        foreach (Button button in new[] { ButtonPrevious, ButtonToday, ButtonNext, ButtonMonth, ButtonWeek, ButtonExit })
        {
            // Highlights whichever of Month or Week matches the current mode; ShowView calls this
            // so the highlight follows every mode switch.
            bool active = (button == ButtonMonth && !_week) || (button == ButtonWeek && _week);
            button.BackColor = active ? _palette.ButtonActive : _palette.Button;
            button.ForeColor = _palette.ButtonText;
        }
    }

    private void SetTimers(int idleMinutes, int refreshMinutes)
    {
        _idleTimer.Stop();
        _refreshTimer.Stop();
        _idleMinutes = idleMinutes;
        if (idleMinutes > 0)
        {
            // The multiplication is done in long and capped at int.MaxValue, so a large setting
            // cannot overflow the interval. For example, 10 minutes gives 600,000 ms.
            _idleTimer.Interval = (int)Math.Min(int.MaxValue, idleMinutes * 60_000L);
            _idleTimer.Start();
        }
        // A refresh interval of zero or less leaves both the timer and the automatic rereading
        // off.
        if (refreshMinutes > 0)
        {
            _refreshTimer.Interval = (int)Math.Min(int.MaxValue, refreshMinutes * 60_000L);
            _refreshTimer.Start();
        }
    }

    // Any touch or key starts the idle wait again.
    private void Activity()
    {
        if (_idleMinutes <= 0) return;
        _idleTimer.Stop();
        // Stop followed by Start restarts the countdown from the full interval.
        _idleTimer.Start();
    }

    private bool IsOnToday()
    {
        var (from, to) = WallCalendarRange.View(_week, _anchor);
        // Being on today also requires the saved month or week mode, so an idle reset restores the
        // mode as well as the date.
        return DateTime.Today >= from && DateTime.Today < to && _week == _appearance.WeekView;
    }

    private void Step(int direction)
    {
        // Month steps start from the first of the month, so March 15 with direction -1 gives
        // February 1 and a long month never spills into the next one.
        DateTime anchor = _week ? _anchor.AddDays(7 * direction) : new DateTime(_anchor.Year, _anchor.Month, 1).AddMonths(direction);
        ShowView(_week, anchor);
    }

    private void ShowView(bool week, DateTime anchor)
    {
        _week = week;
        _anchor = anchor.Date;
        ApplyColors();
        // A month view is anchored on its first day, so the title and the range lookup both use
        // that month.
        DateTime monthAnchor = week ? _anchor : new DateTime(_anchor.Year, _anchor.Month, 1);
        LabelTitle.Text = week
            ? WallCalendarRange.View(true, _anchor).From.ToString("MMMM d", CultureInfo.CurrentCulture) + " \u2013 " + _anchor.AddDays(6).ToString("MMMM d, yyyy", CultureInfo.CurrentCulture)
            : monthAnchor.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
        var (from, to) = WallCalendarRange.View(week, week ? _anchor : monthAnchor);
        // Reuses the snapshot only when its mode and exact range match; otherwise the events are
        // read here on the UI thread.
        bool covered = _loaded && _load.WeekView == week && _load.From == from && _load.To == to;
        if (!covered)
        {
            _load = ReadEvents(week, week ? _anchor : monthAnchor);
            _loaded = true;
        }
        // Cells are rebuilt even when the snapshot was reused, because the anchor or mode may have
        // changed.
        BuildDays();
        ShowStatus();
    }

    private async Task RefreshAsync()
    {
        if (_reading || IsDisposed) return;
        _reading = true;
        try
        {
            bool week = _week;
            // Mode and anchor are captured before the await, so a read started for one view is not
            // mixed up with later navigation state.
            DateTime anchor = week ? _anchor : new DateTime(_anchor.Year, _anchor.Month, 1);
            EventLoad load = await Task.Run(() => ReadEvents(week, anchor)).ConfigureAwait(true);
            // The form may have been closed and disposed while the read ran on the pool thread.
            if (IsDisposed) return;
            // A failed read keeps the previous events on screen, and the status line then reports
            // that they did not refresh.
            if (load.Read)
            {
                _load = load;
                _loaded = true;
                BuildDays();
            }
            ShowStatus(load.Read);
        }
        finally
        {
            _reading = false;
        }
    }

    private void ShowStatus(bool refreshed = true)
    {
        string updated = Strings.WallCalendar_UpdatedAt + " " + _load.ReadAt.ToString("t", CultureInfo.CurrentCulture);
        // The update time is shown only when this call came from a successful read and the
        // snapshot itself was read; otherwise the "did not refresh" text is shown.
        LabelStatus.Text = refreshed && _load.Read ? updated : Strings.WallCalendar_PublicDidNotRefresh;
    }

    private void BuildDays()
    {
        var (from, to) = WallCalendarRange.View(_week, _week ? _anchor : new DateTime(_anchor.Year, _anchor.Month, 1));
        int days = (to - from).Days;
        // Seven days make one row and a 42-day month view makes six rows; the minimum of one keeps
        // the row percentages defined.
        int rows = Math.Max(1, days / 7);
        int screenHeight = Math.Max(1, Height);
        var choice = WallCalendarFonts.Resolve(_appearance.FontName, _appearance.FontSize, _appearance.FontBold, _appearance.FontItalic,
            screenHeight, WallCalendarFonts.DpiForScreen(Screen.FromControl(this)));
        float points = _week ? WallCalendarFonts.WeekEventPoints(choice.EventPoints) : choice.EventPoints;
        // The font is sized from the screen height and DPI, with event text reduced further in
        // week view through WeekEventPoints.
        Font cellFont = WallCalendarFonts.Create(choice.Family, points, choice.Style);
        // The old fonts are kept until after the old cells are removed and disposed, because those
        // cells still draw with them.
        var replaced = new List<Font>(_fonts);
        _fonts.Clear();
        _fonts.Add(cellFont);

        TableDays.SuspendLayout();
        // The list is copied first because removing controls changes the collection being
        // enumerated.
        foreach (Control old in TableDays.Controls.Cast<Control>().ToList())
        {
            TableDays.Controls.Remove(old);
            old.Dispose();
        }
        TableDays.ColumnStyles.Clear();
        TableDays.RowStyles.Clear();
        TableDays.RowCount = rows;
        for (int c = 0; c < 7; c++) TableDays.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 7f));
        for (int r = 0; r < rows; r++) TableDays.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / rows));

        // A week starts on its anchor day, so each column names the day under it (a month starts on Sunday).
        for (int c = 0; c < 7; c++) TableDayNames.Controls[c].Text = _dayNames[(int)from.AddDays(c).DayOfWeek];

        // In week view no date is greyed, so -1 simply never matches a month.
        int monthShown = _week ? -1 : new DateTime(_anchor.Year, _anchor.Month, 1).Month;
        for (int i = 0; i < days; i++)
        {
            DateTime date = from.AddDays(i);
            var events = EventsOn(date);
            int limit = WallCalendarDayText.EventLineLimit(_week);
            var lines = events.Take(limit).Select(EventLine).ToList();
            // The last visible line is replaced by a count of the events not shown. With a limit
            // of 4 and 6 events, three names show and the last line reads "+3".
            if (events.Count > limit) lines[lines.Count - 1] = "+" + (events.Count - limit + 1).ToString(CultureInfo.CurrentCulture);
            bool inMonth = _week || date.Month == monthShown;
            bool weekend = date.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;
            bool today = date == DateTime.Today;
            var cell = new WallCalendarDayCell
            {
                Name = "LabelDay" + i.ToString(CultureInfo.InvariantCulture),
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = new Padding(6, 4, 6, 4),
                Font = cellFont,
                BackColor = WallCalendarTheme.CellColor(_palette, inMonth, weekend, today, false),
                ForeColor = WallCalendarTheme.CellText(_palette, inMonth, today),
                Text = WallCalendarDayText.Format(date, lines, _week),
                EventLineCount = lines.Count,
                HeaderLineCount = WallCalendarDayText.HeaderLines(_week),
                EventChipColors = lines.Select(_ => WallCalendarTheme.EventChip(string.Empty, _palette.IsDark)).ToArray(),
                Tag = date,
            };
            cell.MouseMove += (_, _) => Activity();
            cell.MouseClick += (_, e) => CellClicked(cell, date, e.Location);
            // Day i goes to column i % 7 and row i / 7, so day 8 lands in column 1 of row 1.
            TableDays.Controls.Add(cell, i % 7, i / 7);
        }
        TableDays.ResumeLayout();
        // The fonts collected before the rebuild are handed over for disposal now that no cell
        // uses them.
        WallCalendarFonts.DisposeReplaced(replaced, _fonts);
    }

    private List<EventsDatabase.WholeChurchEvent> EventsOn(DateTime date)
    {
        var events = new List<EventsDatabase.WholeChurchEvent>();
        foreach (var item in _load.Events ?? Array.Empty<EventsDatabase.WholeChurchEvent>())
        {
            // Events with no start time never appear on the grid.
            if (item.StartDateTime is not DateTime start) continue;
            DateTime end = item.EndDateTime ?? start;
            // A missing end counts as a one-day event, and a multi-day event shows on every day it
            // spans. For example, an event from Friday evening to Sunday noon appears on Friday,
            // Saturday and Sunday.
            if (start.Date <= date && end.Date >= date) events.Add(item);
        }
        return events.OrderBy(e => e.StartDateTime).ToList();
    }

    private static string EventLine(EventsDatabase.WholeChurchEvent item)
    {
        string name = (item.EventName ?? string.Empty).Trim();
        // A start at exactly midnight is shown without a time, which treats it as an all-day
        // event.
        return item.StartDateTime is DateTime start && start.TimeOfDay != TimeSpan.Zero
            ? start.ToString("h:mm tt", CultureInfo.CurrentCulture) + " " + name
            : name;
    }

    private void CellClicked(WallCalendarDayCell cell, DateTime date, Point location)
    {
        Activity();
        // The line height is measured from the cell font and kept at least 1, so a zero
        // measurement cannot reach the index calculation.
        int lineHeight = Math.Max(1, TextRenderer.MeasureText("Ag", cell.Font).Height);
        int index = WallCalendarDayText.EventIndex(location.Y, cell.Padding.Top, lineHeight, cell.HeaderLineCount);
        // The list is rebuilt with the same ordering as BuildDays, so the index matches the line
        // that was clicked.
        var events = EventsOn(date);
        // Clicks on the date header or below the last event line do nothing.
        if (index < 0 || index >= cell.EventLineCount) return;
        // A crowded day's last line reads "+N" and opens the day's list.
        if (events.Count > cell.EventLineCount && index == cell.EventLineCount - 1) ShowDay(date, events);
        else ShowEvent(events[index]);
    }

    private void ShowDay(DateTime date, List<EventsDatabase.WholeChurchEvent> events)
    {
        ClosePopup();
        // The day list formats times with WhenText and opens a chosen event through ShowEvent,
        // which closes the list first; it also reports touches through Activity so the idle timer
        // keeps resetting.
        _day = new FormWallCalendarDay(date, events, _palette, WhenText, ShowEvent, Activity) { TopMost = TopMost };
        _day.Show(this);
    }

    private static string WhenText(EventsDatabase.WholeChurchEvent item)
    {
        return item.StartDateTime is DateTime start
            ? start.ToString("dddd, MMMM d, h:mm tt", CultureInfo.CurrentCulture)
              + (item.EndDateTime is DateTime end && end > start ? " \u2013 " + end.ToString(end.Date == start.Date ? "h:mm tt" : "dddd, MMMM d, h:mm tt", CultureInfo.CurrentCulture) : string.Empty)
            : string.Empty;
    }

    private void ShowEvent(EventsDatabase.WholeChurchEvent item)
    {
        // Only one popup or day list is open at a time.
        ClosePopup();
        string when = WhenText(item);
        _popup = new FormWallCalendarEvent();
        _popup.ApplyTheme(_palette);
        // The popup uses the same font resolution as the month cells, without the week reduction.
        _popup.ApplyScale(WallCalendarFonts.Resolve(_appearance.FontName, _appearance.FontSize, _appearance.FontBold, _appearance.FontItalic,
            Math.Max(1, Height), WallCalendarFonts.DpiForScreen(Screen.FromControl(this))).EventPoints);
        _popup.Apply(item.EventName, when, item.Location, item.GroupName,
            WallCalendarEventDetails.ToPlainText(item.Description),
            WallCalendarEventDetails.Collect(item.Description, null));
        _popup.BindActivity(Activity);
        _popup.StartPosition = FormStartPosition.CenterParent;
        _popup.TopMost = TopMost;
        _popup.Show(this);
    }

    private void ClosePopup()
    {
        if (_popup is not null && !_popup.IsDisposed) _popup.Close();
        // The fields are cleared even when the window was already disposed, so a later check does
        // not reach a dead form.
        _popup = null;
        if (_day is not null && !_day.IsDisposed) _day.Close();
        _day = null;
    }
}
