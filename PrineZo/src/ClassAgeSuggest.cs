using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The class finder's lower panel: an optional grade and age-band focus plus a
/// scrollable list of the classes that fit each person's age. Each class row
/// carries a Print and an Add button; Add uses the one green in the palette so it
/// reads at a glance as the thing to press. The matching itself comes from
/// <see cref="ClassAgeRules"/> and the person's birthday.
/// </summary>
public sealed class ClassAgeSuggestBoard : Panel
{
    private readonly Label _title;
    private readonly Label _gradeLabel;
    private readonly ComboBox _grade;
    private readonly Label _bandLabel;
    private readonly ComboBox _band;
    private readonly Panel _list;
    private readonly Label _status;

    private bool _showBand;
    private bool _showGrade;
    private bool _drawing;
    private int _drawnWidth;
    private IReadOnlyDictionary<int, HashSet<int>>? _enrolled;
    private IReadOnlyList<ClassAgePerson> _people = Array.Empty<ClassAgePerson>();
    private IReadOnlyList<ClassAgeOption> _classes = Array.Empty<ClassAgeOption>();
    private bool _enroll = true;

    public event EventHandler? BandChanged;
    public event EventHandler? GradeChanged;
    public event EventHandler<ClassAgeAddRequest>? AddRequested;
    public event EventHandler<int>? PrintRequested;

    public ClassAgeSuggestBoard()
    {
        Name = nameof(ClassAgeSuggestBoard);
        BackColor = RockTheme.Card;
        Font = new Font("Segoe UI", 12F);

        _title = new Label
        {
            Name = "LabelClassAgeTitle",
            Text = Strings.Get("ClassAge_Title"),
            Font = new Font("Segoe UI Semibold", 12F),
            AutoEllipsis = true,
            AutoSize = false
        };
        _gradeLabel = new Label
        {
            Name = "LabelClassGrade", Text = Strings.Get("ClassGrade_Label"),
            Font = new Font("Segoe UI", 12F), AutoEllipsis = true, AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft, Visible = false
        };
        _grade = new ComboBox
        {
            Name = "ComboClassGrade", DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12F), IntegralHeight = false, Visible = false
        };
        LorleVelToolTips.Set(_grade, "ClassGrade_Person_ToolTip");
        // Leading blank = any grade; the other picks show a full caption
        // (Pre-K, Nursery, College …) rather than a bare code.
        ClassGradeList.Fill(_grade, blankFirst: true);
        ClassGradeList.Select(_grade, null, OnGradeChanged);

        _bandLabel = new Label
        {
            Name = "LabelClassAgeBand",
            Text = Strings.Get("ClassAge_Band"),
            Font = new Font("Segoe UI", 12F),
            AutoEllipsis = true,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft
        };
        _band = new ComboBox
        {
            Name = "ComboClassAgeBand",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12F),
            IntegralHeight = false
        };
        LorleVelToolTips.Set(_band, "ClassAge_Band_ToolTip");
        // This blank first item is the "no band" pick. It puts every band one index past its
        // position in ClassAgeRules.Bands.
        _band.Items.Add(string.Empty);
        foreach (var band in ClassAgeRules.Bands)
        {
            _band.Items.Add(BandCaption(band.Key));
        }
        _band.SelectedIndex = 0;
        _band.SelectedIndexChanged += OnBandChanged;

        // Placed by LayoutBoard in the middle of the board.
        _list = new Panel
        {
            Name = "PanelClassAgeList", AutoScroll = false, BackColor = RockTheme.Card
        };

        _status = new Label
        {
            Name = "LabelClassAgeStatus", AutoEllipsis = true, AutoSize = false,
            Font = new Font("Segoe UI", 11F)
        };

        Controls.Add(_title);
        Controls.Add(_gradeLabel);
        Controls.Add(_grade);
        Controls.Add(_bandLabel);
        Controls.Add(_band);
        Controls.Add(_list);
        Controls.Add(_status);

        // Hidden until ShowBand turns them on.
        _band.Visible = false;
        _bandLabel.Visible = false;
    }

    /// <summary>Shows or hides the grade focus.</summary>
    public void ShowGrade(bool show)
    {
        _showGrade = show;
        _grade.Visible = show;
        _gradeLabel.Visible = show;
        LayoutBoard();
    }

    /// <summary>Selects a grade by code ("" = any). Silent.</summary>
    public void SelectGrade(string? code)
    {
        ClassGradeList.Select(_grade, code, OnGradeChanged);
    }

    /// <summary>Resets the focus to any grade, silent.</summary>
    public void ResetGrade()
    {
        ClassGradeList.Select(_grade, null, OnGradeChanged);
    }

    /// <summary>The grade code in force, or null for any grade.</summary>
    public string? ReadGrade()
    {
        // While the grade focus is hidden, this reports any grade, even if a grade is still
        // selected in the combo.
        return _showGrade ? ClassGradeList.Code(_grade) : null;
    }

    public bool GradeIsShown()
    {
        return _showGrade;
    }

    /// <summary>Shows or hides the age-band focus.</summary>
    public void ShowBand(bool show)
    {
        _showBand = show;
        _band.Visible = show;
        _bandLabel.Visible = show;
        LayoutBoard();
    }

    /// <summary>Clears the focus back to no band, silent and cheap.</summary>
    public void ResetBand()
    {
        // The handler is detached during the reset so clearing the band raises no BandChanged. It
        // is attached again afterwards.
        _band.SelectedIndexChanged -= OnBandChanged;
        if (_band.Items.Count > 0)
        {
            _band.SelectedIndex = 0;
        }
        _band.SelectedIndexChanged += OnBandChanged;
    }

    /// <summary>Reads the band in force as an age range; either end null when open.</summary>
    public void ReadBand(out int? min, out int? max)
    {
        min = null;
        max = null;
        // While the band focus is hidden, both ends stay open, whatever the combo still has
        // selected.
        if (!_showBand || _band.SelectedIndex <= 0)
        {
            return;
        }

        // Item 0 is the blank "no band" pick, so combo index n maps to Bands[n - 1]. For example,
        // index 3 gives Bands[2].
        int position = _band.SelectedIndex - 1;
        if (position < 0 || position >= ClassAgeRules.Bands.Count)
        {
            return;
        }

        ClassAgeBand band = ClassAgeRules.Bands[position];
        min = band.Min;
        max = band.Max;
    }

    /// <summary>
    /// Shows the result for the loaded people. <paramref name="enroll"/> chooses
    /// the Add button's tooltip: Add puts the person in the class, otherwise it adds
    /// a child. <paramref name="enrolled"/> holds, per person, the classes they
    /// already belong to.
    /// </summary>
    public void ShowPeople(
        IReadOnlyList<ClassAgePerson> people,
        IReadOnlyList<ClassAgeOption> classes,
        bool enroll,
        IReadOnlyDictionary<int, HashSet<int>>? enrolled = null)
    {
        _enroll = enroll;
        // Null lists are replaced with empty ones, so the build loops never see null.
        _people = people ?? Array.Empty<ClassAgePerson>();
        _classes = classes ?? Array.Empty<ClassAgeOption>();
        _enrolled = enrolled;
        _status.Text = string.Empty;
        DrawRows();
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        LayoutBoard();
        // Rows are built at a fixed width, so redraw them once the size has moved
        // far enough from the width they were drawn at.
        int width = RowWidth();
        // Rows are rebuilt only when the width has moved more than 24 px from the drawn width, so
        // small resizes do not tear down every row. The `_drawing` check keeps a resize caused by
        // the build itself from starting another build.
        if (!_drawing && Math.Abs(width - _drawnWidth) > 24)
        {
            DrawRows();
        }
    }

    // Lays out, builds the rows, and lays out again; if the vertical scroll bar
    // then narrows the list below the drawn width, the rows are built once more.
    // `_drawing` keeps the resize from recursing back in.
    private void DrawRows()
    {
        // DrawRows can be reached again through OnResize while LayoutBoard is resizing controls.
        // This guard makes that nested call do nothing.
        if (_drawing)
        {
            return;
        }
        _drawing = true;

        try
        {
            LayoutBoard();
            BuildRows();

            LayoutBoard();
            // The scroll bar can appear only after the first build, and it narrows the client
            // area. Rows built at the old width would then stick out under the bar, so they are
            // built again at the narrower width. For example, with a client width of 400 the rows
            // are drawn at 392. If the bar shrinks the client to 383, then 392 > 379 and the rows
            // are rebuilt.
            if (_list.VerticalScroll.Visible && _drawnWidth > _list.ClientSize.Width - 4)
            {
                BuildRows();
                LayoutBoard();
            }
        }
        finally
        {
            _drawing = false;
        }
    }

    private void BuildRows()
    {
        // Old rows are removed from the front and disposed one at a time, so their handles and
        // fonts are released before new rows are built.
        while (_list.Controls.Count > 0)
        {
            Control control = _list.Controls[0];
            _list.Controls.RemoveAt(0);
            control.Dispose();
        }

        int y = 0;
        int width = RowWidth();
        _drawnWidth = width;

        // Work the rule once per person, so the count matches what is drawn.
        var resolved = new List<(ClassAgePerson Person, ClassAgeResult Result)>();
        // The suggestions are worked once per person and reused for drawing. That keeps the total
        // in step with the rows drawn.
        int total = 0;
        foreach (ClassAgePerson person in _people)
        {
            var result = ClassAgeRules.Suggest(person, _classes, DateTime.Today,
                EnrolledClasses(person.PersonId));
            resolved.Add((person, result));
            total += result.Matches.Count;
        }

        // When no one has a match, a single "none" label replaces the whole list, including the
        // person headings.
        if (total == 0)
        {
            var none = new Label
            {
                Name = "LabelClassAgeNone", AutoSize = false, AutoEllipsis = true,
                Font = new Font("Segoe UI", 12F), Text = Strings.Get("ClassAge_None"),
                Location = new Point(0, 0), Size = new Size(width, 22)
            };
            _list.Controls.Add(none);
            return;
        }

        foreach ((ClassAgePerson person, ClassAgeResult result) in resolved)
        {
            var heading = new Label
            {
                AutoSize = false, AutoEllipsis = true,
                Font = new Font("Segoe UI Semibold", 12F),
                Text = Heading(person, result),
                Location = new Point(0, y), Size = new Size(width, 22)
            };
            _list.Controls.Add(heading);
            y += 24;

            // This extra note line is shown only when the result fell back to adult classes.
            if (result.AdultFallback)
            {
                var note = new Label
                {
                    AutoSize = false, AutoEllipsis = true,
                    Text = Strings.Get("ClassAge_NoteAdults"),
                    Location = new Point(0, y), Size = new Size(width, 20)
                };
                _list.Controls.Add(note);
                y += 22;
            }

            foreach (ClassAgeMatch match in result.Matches)
            {
                Panel row = ClassRow(match, person.PersonId, y, width);
                _list.Controls.Add(row);
                y += row.Height + 2;
            }
        }
    }

    /// <summary>The classes the person already belongs to, or null when unknown.</summary>
    private IReadOnlySet<int>? EnrolledClasses(int personId)
    {
        // A person id of 0 or less, or an id missing from the map, means the enrolled classes are
        // unknown, which is passed on as null.
        if (personId <= 0 || _enrolled == null ||
            !_enrolled.TryGetValue(personId, out HashSet<int>? classes))
        {
            return null;
        }

        return classes;
    }

    // All the rows share this width; the list has no horizontal scroll.
    private int RowWidth()
    {
        // A client width of 40 or less means the list has not been laid out yet, so the board
        // width minus 20 is used instead. For example, Width 500 gives 480, and the row width is
        // 472. Rows are never narrower than 280, even if that clips them.
        int width = _list.ClientSize.Width > 40 ? _list.ClientSize.Width : (Width - 20);
        return Math.Max(280, width - 8);
    }

    /// <summary>
    /// How tall this board wants its card to be, measured from the rows already
    /// drawn; the band focus adds its own row, capped.
    /// </summary>
    public int PreferredCardHeight()
    {
        int rows = 0;
        foreach (Control row in _list.Controls)
        {
            // Only visible rows count toward the height, each with a 2 px gap below.
            if (row.Visible)
            {
                rows = Math.Max(rows, row.Bottom + 2);
            }
        }

        int height = PeopleFormLayout.SuggestedClassesHeight(rows);
        if (_showBand)
        {
            // The band row adds 32 px, but the total is capped at 528.
            height = Math.Min(528, height + 32);
        }

        return height;
    }

    /// <summary>Sets the status line (judged match count, or empty).</summary>
    public void SetStatus(string text)
    {
        _status.Text = text ?? string.Empty;
    }

    private void OnBandChanged(object? sender, EventArgs e)
    {
        BandChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnGradeChanged(object? sender, EventArgs e)
    {
        GradeChanged?.Invoke(this, EventArgs.Empty);
    }

    // A margin on every edge instead of flush corners.
    private void LayoutBoard()
    {
        int gap = 4;
        int top = gap;

        if (_showGrade)
        {
            // Width is sized to the card, within bounds.
            int comboWidth = Math.Min(180, Math.Max(100, Width / 3));
            // The combo is a third of the board, kept between 100 and 180, and set against the
            // right edge. For example, Width 450 gives a combo 150 wide at x 292, with its label
            // at 214.
            _grade.SetBounds(Math.Max(120, Width - comboWidth - 8), top, comboWidth, 28);
            _gradeLabel.SetBounds(Math.Max(70, _grade.Left - 78), top, 74, 28);
            _title.SetBounds(8, top, Math.Max(40, _gradeLabel.Left - 12), 22);
        }
        else
        {
            _title.SetBounds(8, top, Math.Max(40, Width - 16), 22);
        }

        top = _title.Bottom + 2;

        if (_showBand)
        {
            _bandLabel.SetBounds(8, top, 150, 28);
            _band.SetBounds(162, top, Math.Max(80, Width - 174), 28);
            top = Math.Max(_bandLabel.Bottom, _band.Bottom) + 4;
        }

        // The status line takes its own reserved strip at the bottom so a judged
        // count can never cover a class name; the result list owns the middle.
        // Both positions are clamped inside the board.
        int statusHeight = 20;
        // The status strip is reserved at the bottom and the list fills what is between. For
        // example, Height 300 with top 60 gives status at 274 and a list of 212. If the board is
        // shorter than its header, bottom is held at top and the list height clamps to 0.
        int bottom = Height - statusHeight - 6;
        if (bottom < top)
        {
            bottom = top;
        }

        if (bottom + statusHeight > Height)
        {
            statusHeight = Math.Max(0, Height - bottom);
        }

        int listHeight = bottom - top - 2;
        if (listHeight < 0 || (top + listHeight) > Height)
        {
            listHeight = Math.Max(0, Math.Min(bottom - top, Height - top));
        }

        _status.SetBounds(8, bottom, Math.Max(0, Width - 16), statusHeight);
        _list.SetBounds(6, top, Math.Max(0, Width - 12), listHeight);
        FitListScroll();
    }

    // The vertical scroll bar appears only while it has a row to reach. The
    // scroll state is cleared first, then the range and AutoScroll are set from
    // the bottom of the visible rows.
    private void FitListScroll()
    {
        // The scroll state is cleared before the new range is read from the rows, so a stale
        // minimum size cannot keep a scroll bar showing.
        _list.AutoScroll = false;
        _list.AutoScrollMinSize = System.Drawing.Size.Empty;
        _list.AutoScroll = false;

        int rowsBottom = 0;
        foreach (Control row in _list.Controls)
        {
            if (row.Visible)
            {
                rowsBottom = Math.Max(rowsBottom, row.Bottom);
            }
        }

        // Only visible rows count toward the scroll range. The range is set only when the list
        // actually scrolls.
        bool scrolls = PeopleFormLayout.SuggestedClassesListScrolls(rowsBottom, _list.Height);
        _list.AutoScroll = scrolls;
        _list.AutoScrollMinSize = scrolls ? new Size(0, rowsBottom) : System.Drawing.Size.Empty;
        _list.AutoScroll = scrolls;
    }

    private Panel ClassRow(ClassAgeMatch match, int personId, int y, int width)
    {
        string meetings = (match.Option.Meetings ?? string.Empty).Trim();
        int rowHeight = meetings.Length > 0 ? 58 : 40;

        var row = new Panel
        {
            Location = new Point(0, y), Size = new Size(width, rowHeight),
            BackColor = RockTheme.Card
        };

        string tail = match.Option.Room.Length == 0
            ? string.Empty
            : Strings.Get("ClassAge_Room") + " " + match.Option.Room;
        string teachers = match.Option.Teachers.Length == 0
            ? Strings.Get("ClassAge_NoTeacher")
            : Strings.Get("ClassAge_Teachers") + " " + match.Option.Teachers;
        string name = match.Option.Name ?? string.Empty;
        if (tail.Length > 0)
        {
            name = name + "  ·  " + tail;
        }

        int textWidth = Math.Max(80, width - 8);
        var nameFont = new Font("Segoe UI", 12F);
        var nameSize = TextRenderer.MeasureText(
            name,
            nameFont,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        bool wideEnough = width >= 420;
        // The name shares its line with the buttons only when the row is at least 420 wide and the
        // measured name plus 8 fits in the width minus the 340 px the buttons take. For example, a
        // width of 600 leaves 260, so the measured name may be up to 252.
        bool nameFits = nameSize.Width + 8 <= width - 340;
        bool buttonBelow = !wideEnough || !nameFits;
        int nameWidth = !buttonBelow
            ? Math.Max(nameSize.Width + 8, width - 340)
            : textWidth;
        int line2 = 36, line3 = 58;
        // This replaces the first height estimate. With buttons beside the name, rows are 60 tall,
        // or 82 with a meeting line. With buttons below, the text lines move up and 40 px is added
        // for the buttons: 88, or 110 with a meeting line.
        rowHeight = meetings.Length > 0 ? 82 : 60;
        if (buttonBelow)
        {
            line2 = 24;
            line3 = 46;
            rowHeight = (meetings.Length > 0 ? 70 : 48) + 40;
        }
        row.Size = new Size(width, rowHeight);

        var nameLabel = new Label
        {
            AutoSize = false, AutoEllipsis = false, Font = nameFont,
            Text = name,
            Location = new Point(0, 2), Size = new Size(nameWidth, 22)
        };
        row.Controls.Add(nameLabel);

        var teacherLabel = new Label
        {
            Name = "LabelClassTeacherLine", AutoSize = false, AutoEllipsis = false,
            Text = teachers,
            Location = new Point(0, line2), Size = new Size(Math.Max(80, width - 8), 22)
        };
        row.Controls.Add(teacherLabel);

        if (meetings.Length > 0)
        {
            var meetingLabel = new Label
            {
                Name = "LabelClassMeetingLine", AutoSize = false, AutoEllipsis = false,
                Text = meetings,
                Location = new Point(0, line3),
                Size = new Size(Math.Max(80, width - 8), 22)
            };
            row.Controls.Add(meetingLabel);
        }

        // When the buttons sit below, they go in the last 40 px of the row.
        int actionTop = buttonBelow ? rowHeight - 40 : 2;
        // Add sits at the right edge and Print one button-slot to its left, and neither may start
        // before 0. For example, width 500 puts Add at 336 and Print at 168.
        int addLeft = Math.Max(0, width - 164);
        int printLeft = Math.Max(0, width - 332);
        if (addLeft + 156 > width)
        {
            addLeft = Math.Max(0, width - 156);
        }
        if (printLeft + 156 > addLeft)
        {
            printLeft = Math.Max(0, addLeft - 164);
        }

        var printButton = new RockPillButton
        {
            Name = "ButtonClassAgePrint", Text = Strings.Get("ClassMap_CheckInPrint"),
            Font = new Font("Segoe UI Semibold", 11F),
            Size = new Size(Math.Min(156, Math.Max(1, width - printLeft)), 32),
            Location = new Point(printLeft, actionTop),
            CenterText = true, IsLight = true, ForeColor = RockTheme.Header
        };
        LorleVelToolTips.Set(printButton, "ClassMap_CheckInPrint_ToolTip");

        // The id is copied into a local so each row's handlers report that row's class.
        int classId = match.Option.Id;
        printButton.Click += (_, _) => PrintRequested?.Invoke(this, classId);

        // Add is the green the palette reserves for "go ahead", so it reads at a
        // glance as the thing to press.
        var addButton = new RockPillButton
        {
            Name = "ButtonClassAgeAdd", Text = Strings.Get("ClassAge_Add"),
            Font = new Font("Segoe UI Semibold", 11F),
            Size = new Size(Math.Min(156, Math.Max(1, width - addLeft)), 32),
            Location = new Point(addLeft, actionTop), CenterText = true,
            ForeColor = Color.White
        };
        addButton.SetChromeFace(AddFace);
        if (_enroll)
        {
            LorleVelToolTips.Set(addButton, "ClassAge_Add_ToolTip");
        }
        else
        {
            LorleVelToolTips.Set(addButton, "ClassAge_AddChild_ToolTip");
        }
        string className = match.Option.Name ?? string.Empty;
        addButton.Click += (_, _) => AddRequested?.Invoke(
            this, new ClassAgeAddRequest(personId, classId, className));

        row.Controls.Add(printButton);
        row.Controls.Add(addButton);
        return row;
    }

    /// <summary>
    /// This is the only green in the palette. It is kept for Add.
    /// </summary>
    private static readonly Color AddFace = Color.FromArgb(21, 128, 61);

    private static string Heading(ClassAgePerson person, ClassAgeResult result)
    {
        string name = (person.Name ?? string.Empty).Trim();
        // Without an age, the heading is just the name. With an empty name, it is just the age.
        if (result.Age == null)
        {
            return name;
        }

        string age = string.Format(Strings.Get("ClassAge_Age"), result.Age.Value);
        return name.Length == 0 ? age : name + "  ·  " + age;
    }

    // The band captions come from the string table by band key.
    private static string BandCaption(string key)
    {
        // Any key not listed here, including an unknown one, gets the 70+ caption.
        return key switch
        {
            "under18" => Strings.Get("ClassAge_BandUnder18"),
            "18" => Strings.Get("ClassAge_Band18"),
            "30" => Strings.Get("ClassAge_Band30"),
            "40" => Strings.Get("ClassAge_Band40"),
            "50" => Strings.Get("ClassAge_Band50"),
            "60" => Strings.Get("ClassAge_Band60"),
            _ => Strings.Get("ClassAge_Band70")
        };
    }
}

/// <summary>One pick in the class finder's grade combo.</summary>
public sealed class GradePick
{
    /// <summary>School-grade code ("" = any grade) — <see cref="SchoolGrade"/>'s form.</summary>
    public string Code { get; }

    /// <summary>The spelled-out caption shown in the combo.</summary>
    public string Caption { get; }

    public GradePick(string code, string caption)
    {
        Code = code ?? string.Empty;
        Caption = caption ?? string.Empty;
    }

    // ToString is what the list and the closed face paint, so a pick
    // must read as its caption.
    public override string ToString() => Caption;
}

/// <summary>
/// The grade list a desk combo binds to — grade captions are spelled out
/// ("Pre-K", "Nursery", "College") for the named grades.
/// Binds by <see cref="SchoolGrade"/> code.
/// </summary>
public static class ClassGradeList
{
    /// <summary>The caption for a grade code; "" for an unknown grade.</summary>
    public static string Caption(string? code)
    {
        switch ((code ?? string.Empty).Trim().ToLowerInvariant())
        {
            case "nursery":
                return Strings.Get("ClassGrade_Nursery");
            case "prek":
                return Strings.Get("ClassGrade_PreK");
            case "k":
                return Strings.Get("ClassGrade_K");
            case "college":
                return Strings.Get("ClassGrade_College");
            case "1":
            case "2":
            case "3":
            case "4":
            case "5":
            case "6":
            case "7":
            case "8":
            case "9":
            case "10":
            case "11":
            case "12":
                // A null code becomes empty and falls to the default case, so code is never null
                // here. The trimmed digits are returned as the caption.
                return code!.Trim();
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Loads the combo with the grades, with a leading blank pick (any grade) first
    /// when <paramref name="blankFirst"/>.
    /// </summary>
    public static void Fill(ComboBox box, bool blankFirst)
    {
        box.Items.Clear();
        if (blankFirst)
        {
            box.Items.Add(new GradePick(string.Empty, string.Empty));
        }
        foreach (string code in SchoolGrade.Order)
        {
            box.Items.Add(new GradePick(code, Caption(code)));
        }
    }

    /// <summary>Selects a grade by code ("" = the blank pick). Silent.</summary>
    public static void Select(ComboBox box, string? code, EventHandler changed)
    {
        // The handler is detached so a selection made in code raises no change event. The finally
        // block reattaches it even if selecting throws.
        box.SelectedIndexChanged -= changed;
        try
        {
            int index = IndexOf(box, code);
            if (index >= 0)
            {
                box.SelectedIndex = index;
            }
            else if (box.Items.Count > 0 && box.Items[0] is GradePick head && head.Code.Length == 0)
            {
                // An unknown code falls back to the blank pick when the list has one. Otherwise
                // the combo is left with no selection.
                box.SelectedIndex = 0;
            }
            else
            {
                box.SelectedIndex = -1;
            }
        }
        finally
        {
            box.SelectedIndexChanged += changed;
        }
    }

    /// <summary>The grade code in the combo, or null for the blank pick.</summary>
    public static string? Code(ComboBox box)
    {
        if (!(box.SelectedItem is GradePick pick) || pick.Code.Length == 0)
        {
            return null;
        }

        // The code is returned in SchoolGrade's own form, found by its position, rather than as
        // stored in the pick.
        return SchoolGrade.At(SchoolGrade.IndexOf(pick.Code));
    }

    private static int IndexOf(ComboBox box, string? code)
    {
        string key = (code ?? string.Empty).Trim();
        if (key.Length == 0)
        {
            // An empty code matches only a leading blank pick. Without one it finds nothing.
            return box.Items.Count > 0 && box.Items[0] is GradePick head && head.Code.Length == 0
                ? 0 : -1;
        }

        for (int i = 0; i < box.Items.Count; i++)
        {
            if (box.Items[i] is GradePick pick &&
                string.Equals(pick.Code, key, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }

        return -1;
    }
}
