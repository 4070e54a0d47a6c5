/*
 * Gathers waiting work from several sources into one grid so staff can decide on each item. The
 * sources are website prayer requests, benevolence requests, pending facility reservations,
 * pending website forms, approved forms that still carry media, and overdue work items. Reload
 * rebuilds the _lines list and the grid rows together, and each row's Tag holds its index into
 * _lines. Selected reads that index back, and ShowSelected uses the line to fill the detail box
 * and to set which buttons are shown and enabled. Each action handler re-reads the selected line,
 * routes it by its flags and kind to a database or workflow call, and then calls Reload. A static
 * _open field lets Open reuse one window, and layout passes on resize, DPI change and scaling are
 * guarded by re-entry flags.
 */
using System.Drawing;
using System.Globalization;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Approval queue for pending website forms and prayer requests.</summary>
public sealed class FormWebsiteApproval : Form
{
    /// <summary>
    /// Id of the line the family close strip was last reset for. ShowFamilyClose compares it so
    /// SendNoEmail goes back to true only when a different request is shown. Zero means the strip
    /// is hidden.
    /// </summary>
    private int _familyCloseFor;

    /// <summary>
    /// One shared font for every queue pill. StyleQueuePill measures captions with this same font,
    /// so the fixed widths it sets match the drawn text.
    /// </summary>
    private static readonly Font QueuePillFont = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Pixel);

    /// <summary>
    /// The one queue window that Open reuses instead of creating a second. FormClosed sets it back
    /// to null, and ContinueMemberSignIn reloads it once a new person is saved.
    /// </summary>
    private static FormWebsiteApproval? _open;
    /// <summary>
    /// When true, AddLine drops every line that is not a benevolence request, AddDirectWork adds
    /// nothing, and FocusWaitingBenevolence selects the first row. Open changes it on a reused
    /// window before reloading.
    /// </summary>
    private bool _benevolenceOnly;
    /// <summary>
    /// Set once the Load handler for screen-check selection is attached. ShowScreenCheckQueue runs
    /// on every Reload, and without this guard it would stack a new handler each time.
    /// </summary>
    private bool _screenCheckLoadHooked;
    /// <summary>
    /// Kept so PlaceHeaderTitle can reposition the title after resizing and scaling. It is null
    /// only before the constructor assigns it.
    /// </summary>
    private Label? _headerTitle;
    private RockHeaderBar? _header;

    /// <summary>True while <see cref="Form.ScaleControl"/> is resizing the caption font.</summary>
    private bool _scaling;

    /// <summary>True while bottom bar pills are being positioned.</summary>
    private bool _arranging;

    /// <summary>True while bar updates are queued for the message loop.</summary>
    private bool _chromeQueued;

    /// <summary>True while the window is being fitted to the working area.</summary>
    private bool _fittingWindow;
    private readonly DataGridView _grid = new DataGridView();
    private readonly RichTextBox _body = new RichTextBox();
    private readonly Label _empty = new Label();
    private readonly Button _approve = new RockPillButton();
    private readonly Button _reject = new RockPillButton();
    private readonly Button _done = new RockPillButton();
    private readonly Button _snooze = new RockPillButton();
    private readonly Button _openRecord = new RockPillButton();
    private readonly Button _library = new RockPillButton();
    private readonly FamilyInfoCloseStrip _familyClose = new FamilyInfoCloseStrip();
    private readonly Label _amountLabel = new Label();
    private readonly TextBox _amount = new TextBox();
    private readonly Label _noteLabel = new Label();
    private readonly TextBox _note = new TextBox();
    private readonly Button _approveAmount = new RockPillButton();
    private readonly Button _declineNote = new RockPillButton();
    private readonly Button _askInfo = new RockPillButton();
    private readonly TableLayoutPanel _layout = new TableLayoutPanel();
    private readonly FlowLayoutPanel _amountRow = new FlowLayoutPanel();
    private readonly RockBottomBar _bottomBar = new RockBottomBar();
    private readonly RockPillButton _help = new RockPillButton();
    private readonly RockPillButton _close = new RockPillButton();
    /// <summary>
    /// Runs parallel to the grid rows. AddLine stores each line's index here in its row's Tag, and
    /// Reload clears both together so no Tag can point past the end of the list.
    /// </summary>
    private readonly List<QueueLine> _lines = new List<QueueLine>();

    /// <summary>Ministry-local approval-queue snoozes. Missing tables show every row.</summary>
    private HashSet<string> _heldKeys = new HashSet<string>(StringComparer.Ordinal);

    /// <summary>
    /// Data for one queue row, whichever source produced it. IsPrayer, IsBenevolence, IsFacility
    /// and WorkKey decide which path the approve, reject, done, snooze and open handlers take.
    /// </summary>
    private sealed class QueueLine
    {
        /// <summary>
        /// Set for pending prayers and for approved media forms of kind "Prayer". Approval calls
        /// then go to the prayer table rather than the website form table.
        /// </summary>
        public bool IsPrayer { get; set; }

        /// <summary>True when this row is a benevolence request.</summary>
        public bool IsBenevolence { get; set; }

        /// <summary>
        /// Row id in the line's own source: a prayer request, benevolence request, reservation,
        /// website form or work item. QueueKeyFor supplies the matching key, so snoozes and
        /// decisions reach the right table.
        /// </summary>
        public int Id { get; set; }

        /// <summary>Person a waiting work row points at, when there is one.</summary>
        public int RecordPersonId { get; set; }

        /// <summary>Person the benevolence request is about.</summary>
        public int PersonId { get; set; }

        /// <summary>Money requested, for the amount box.</summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Website form behind the line. It is zero for benevolence, facility and direct work
        /// lines. Reload uses it to avoid listing an approved media form twice, and AddToLibrary
        /// uses it to mark media as imported.
        /// </summary>
        public int WebsiteFormId { get; set; }

        /// <summary>
        /// True only for lines from ListApprovedFormsWithMedia. Approve, reject, done and snooze
        /// are disabled for such lines, so only the media send stays open.
        /// </summary>
        public bool AlreadyApproved { get; set; }

        public bool StaffOnly { get; set; }

        /// <summary>Facility reservation id when this row is a facility request, otherwise zero.</summary>
        public int ReservationId { get; set; }

        /// <summary>
        /// Facility lines are marked only by a positive reservation id, so every other source must
        /// leave ReservationId at zero.
        /// </summary>
        public bool IsFacility => ReservationId > 0;

        /// <summary>
        /// Text shown in the first grid column. For prayers it is "Prayer request", while
        /// PermissionKind stays "Prayer".
        /// </summary>
        public string Kind { get; set; } = string.Empty;

        /// <summary>
        /// Key passed to permission checks and compared with literal kinds such as "Family info" or
        /// "Member sign-in" to pick the decision path. For direct work it holds the item's
        /// permission key.
        /// </summary>
        public string PermissionKind { get; set; } = string.Empty;

        public string From { get; set; } = string.Empty;

        public string Summary { get; set; } = string.Empty;

        public string Body { get; set; } = string.Empty;

        /// <summary>Extra notes shown with the body of the row.</summary>
        public string Notes { get; set; } = string.Empty;

        public string Detail { get; set; } = string.Empty;

        /// <summary>
        /// Review text from the junk checks, or the status text on benevolence lines. AddLine
        /// localizes it for the grid, and ShowBody uses the raw value to find passages to
        /// highlight.
        /// </summary>
        public string Flags { get; set; } = string.Empty;

        public string Email { get; set; } = string.Empty;

        public string SubmitterName { get; set; } = string.Empty;

        /// <summary>
        /// Read by WebsiteFormMedia.Read. A non-empty result shows the library button and feeds
        /// AddToLibrary.
        /// </summary>
        public string MediaJson { get; set; } = string.Empty;

        public string Phone { get; set; } = string.Empty;

        /// <summary>Direct work row kind; empty for approval-table rows.</summary>
        public string WorkKey { get; set; } = string.Empty;
    }

    /// <summary>
    /// Private, so only Open and the screen-check factories create the window. Controls are built
    /// and wired first, and Reload runs last so the grid is filled before the first show.
    /// </summary>
    private FormWebsiteApproval(bool benevolenceOnly)
    {
        LorleVelToolTips.Set(_amount, "WebsiteApproval_Amount_ToolTip");
        LorleVelToolTips.Set(_note, "WebsiteApproval_Note_ToolTip");
        LorleVelToolTips.Set(_body, "WebsiteApproval_Body_ToolTip");
        _benevolenceOnly = benevolenceOnly;
        // Decisions made here change the main window's queue badge, so closing the queue asks it
        // to recount.
        FormClosed += delegate
        {
            PrineZoMain.Instance?.RefreshApprovalQueueCount();
        };

        LorleVelToolTips.Set(_grid, "WebsiteApproval_Grid_ToolTip");
        LorleVelToolTips.Set(_approve, "WebsiteApproval_ButtonApprove_ToolTip");
        LorleVelToolTips.Set(_reject, "WebsiteApproval_ButtonReject_ToolTip");
        LorleVelToolTips.Set(_done, "WebsiteApproval_ButtonMarkDone_ToolTip");
        LorleVelToolTips.Set(_snooze, "WebsiteApproval_ButtonSnooze_ToolTip");
        LorleVelToolTips.Set(_openRecord, "WebsiteApproval_ButtonOpenRecord_ToolTip");
        LorleVelToolTips.Set(_library, "WebsiteApproval_ButtonAddToLibrary_ToolTip");
        LorleVelToolTips.Attach(this);

        // Designed at 96 DPI. The ScaleControl override below catches the rescale this triggers on
        // other displays.
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96F, 96F);
        Text = Strings.Get("WebsiteApproval_Form_Text");
        StartPosition = FormStartPosition.CenterScreen;
        // Starting size. FitQueueToWorkingArea may shrink it and the minimum size on smaller
        // screens once the handle exists.
        ClientSize = new Size(1280, 820);
        MinimumSize = new Size(1180, 700);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12f);

        // The local alias is the reference added to Controls at the end, after the body, strip and
        // bottom bar.
        _header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64, BackColor = RockTheme.Header };
        var header = _header;
        _header.Controls.Add(new Label
        {
            Text = "LorleVel™",
            Font = new Font("Segoe UI Semibold", 16f),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Location = new Point(20, 16),
            AutoSize = true
        });
        // Initial bounds only. PlaceHeaderTitle recomputes the top, width and height whenever the
        // header resizes or scaling finishes.
        _headerTitle = new Label
        {
            Text = Strings.Get("WebsiteApproval_Form_Text"),
            Font = new Font("Segoe UI Semibold", 20f),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            TextAlign = ContentAlignment.MiddleRight,
            AutoSize = false,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            Location = new Point(250, 12),
            Size = new Size(810, 40)
        };
        _header.Controls.Add(_headerTitle);
        // Keeps the title's width tied to the header's width as the window changes size.
        _header.Resize += delegate
        {
            if (_header != null)
            {
                PlaceHeaderTitle(_header);
            }
        };

        // Headings are read before the columns are added, so the longest one can be passed to the
        // header styling below.
        var kindHeader = Strings.Get("WebsiteApproval_ColumnForm");
        var fromHeader = Strings.Get("WebsiteApproval_ColumnFrom");
        var summaryHeader = Strings.Get("WebsiteApproval_ColumnSummary");
        var flagsHeader = Strings.Get("WebsiteApproval_ColumnReview");

        _grid.Dock = DockStyle.Fill;
        _grid.ReadOnly = true;
        _grid.AllowUserToAddRows = false;
        _grid.AllowUserToDeleteRows = false;
        _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        _grid.MultiSelect = false;
        _grid.RowHeadersVisible = false;
        _grid.AutoGenerateColumns = false;
        _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        _grid.BackgroundColor = RockTheme.Page;
        _grid.BorderStyle = BorderStyle.None;
        _grid.GridColor = RockTheme.CardBorder;
        _grid.Font = new Font("Segoe UI", 14f);
        _grid.RowTemplate.Height = 44;
        _grid.DefaultCellStyle.BackColor = Color.White;
        _grid.DefaultCellStyle.ForeColor = RockTheme.Label;
        _grid.DefaultCellStyle.SelectionBackColor = Color.FromArgb(219, 234, 254);
        _grid.DefaultCellStyle.SelectionForeColor = RockTheme.Label;
        // Cell order here is the order AddLine passes values: kind, sender, summary, then
        // localized flags.
        _grid.Columns.Add("Kind", kindHeader);
        _grid.Columns.Add("From", fromHeader);
        _grid.Columns.Add("Summary", summaryHeader);
        _grid.Columns.Add("Flags", flagsHeader);

        // The longest heading sets the column.
        var widest = kindHeader;
        // Compares character counts, and the strict greater-than keeps the earlier heading on a
        // tie. For example, headings of 4, 4, 7 and 6 characters pick the 7-character summary
        // heading.
        foreach (var byName in new[] { fromHeader, summaryHeader, flagsHeader })
        {
            if (byName.Length > widest.Length)
            {
                widest = byName;
            }
        }

        // Header styling receives the bold font and the widest heading text chosen above.
        OfferingGridHeader.Apply(_grid, new Font("Segoe UI Semibold", 12f), widest);

        // Every change of current row rebuilds the detail box and the button states from the newly
        // selected line.
        _grid.SelectionChanged += delegate
        {
            ShowSelected();
        };

        // Shown in place of the grid when Reload finds no lines. Both share one host panel, so
        // whichever is visible fills the cell.
        _empty.Text = Strings.Get("WebsiteApproval_Empty");
        _empty.Font = new Font("Segoe UI", 16f);
        _empty.ForeColor = RockTheme.Label;
        _empty.BackColor = RockTheme.Page;
        _empty.Dock = DockStyle.Fill;
        _empty.TextAlign = ContentAlignment.MiddleLeft;
        _empty.Visible = false;

        // Read-only for the user. ShowBody lifts ReadOnly briefly while it resets and highlights
        // the text.
        _body.Name = "TextApprovalBody";
        _body.ReadOnly = true;
        _body.DetectUrls = false;
        _body.Multiline = true;
        _body.WordWrap = true;
        _body.ScrollBars = RichTextBoxScrollBars.Vertical;
        _body.BorderStyle = BorderStyle.FixedSingle;
        _body.BackColor = Color.White;
        _body.ForeColor = RockTheme.Label;
        _body.Font = new Font("Segoe UI", 12f);
        _body.Dock = DockStyle.Fill;
        _body.HideSelection = true;

        _approve.Text = Strings.Get("WebsiteApproval_ButtonApprove_Text");
        // Approve goes through ApproveAsync, which sends facility lines to the reservation
        // workflow and all others to the form path.
        _approve.Click += async delegate
        {
            await ApproveAsync();
        };

        _reject.Text = Strings.Get("WebsiteApproval_ButtonReject_Text");
        _reject.Click += async delegate
        {
            await RejectSelectedAsync();
        };

        _done.Name = "ButtonMarkDone";
        _done.Text = Strings.Get("WebsiteApproval_ButtonMarkDone_Text");
        _done.Click += async delegate
        {
            await MarkDoneAsync();
        };

        // Hidden until ShowFamilyClose sees a "Family info" line. Its close request runs
        // CloseFamilyQuiet, which records the request without applying it.
        _familyClose.Name = "FamilyInfoCloseStrip";
        _familyClose.Visible = false;
        _familyClose.CloseRequested += delegate
        {
            CloseFamilyQuiet();
        };

        _snooze.Name = "ButtonSnoozeQueue";
        _snooze.Text = Strings.Get("WebsiteApproval_ButtonSnooze_Text");
        _snooze.Click += delegate
        {
            SnoozeSelected();
        };

        _openRecord.Name = "ButtonOpenRecord";
        _openRecord.Text = Strings.Get("WebsiteApproval_ButtonOpenRecord_Text");
        _openRecord.Click += delegate
        {
            OpenSelectedRecord();
        };

        // Hidden until a selected line has media. Clicking it approves the form if needed and
        // sends its files to the media inbox.
        _library.Name = "ButtonAddToLibrary";
        _library.Text = Strings.WebsiteApproval_SendToInbox;
        ((RockPillButton)_library).IsPrimary = true;
        _library.ForeColor = Color.White;
        _library.Visible = false;
        _library.Click += delegate
        {
            AddToLibrary();
        };
        _approve.Name = "ButtonApprove";
        _reject.Name = "ButtonReject";
        _close.Name = "ButtonClose";
        _close.Text = Strings.Get("WebsiteApproval_ButtonClose_Text");
        LorleVelToolTips.Set(_close, "WebsiteApproval_ButtonClose_ToolTip");
        _close.Click += delegate
        {
            Close();
        };
        _close.IsLight = true;
        _close.ForeColor = RockTheme.Header;
        _help.Name = "ButtonHelp";
        _help.Text = Strings.Get("WebsiteApproval_ButtonHelp_Text");
        _help.IsDanger = true;
        LorleVelToolTips.Set(_help, "WebsiteApproval_ButtonHelp_ToolTip");
        _help.Click += delegate
        {
            ShowHelp();
        };

        // Colors are set before StyleQueuePill gives every pill the shared font and a fixed width
        // based on its caption.
        PaintQueueActions();

        StyleQueuePill(_close);
        StyleQueuePill(_help);
        StyleQueuePill(_library);
        StyleQueuePill(_approve);
        StyleQueuePill(_reject);
        StyleQueuePill(_done);
        StyleQueuePill(_snooze);
        StyleQueuePill(_openRecord);

        // The amount and note controls start hidden. ShowBenevolenceActions shows them together
        // with their row for benevolence lines.
        _amountLabel.Text = Strings.WebsiteApproval_LabelAmount_Text;
        _amountLabel.Font = new Font("Segoe UI", 12f);
        _amountLabel.AutoSize = true;
        _amountLabel.Margin = new Padding(0, 8, 8, 0);
        _amountLabel.Visible = false;

        _amount.Font = new Font("Segoe UI", 14f);
        _amount.Size = new Size(160, 32);
        _amount.Margin = new Padding(0, 4, 16, 0);
        _amount.Visible = false;

        _noteLabel.Text = Strings.WebsiteApproval_LabelNote_Text;
        _noteLabel.Font = new Font("Segoe UI", 12f);
        _noteLabel.AutoSize = true;
        _noteLabel.Margin = new Padding(0, 8, 8, 0);
        _noteLabel.Visible = false;

        _note.Font = new Font("Segoe UI", 14f);
        _note.Size = new Size(420, 32);
        _note.Margin = new Padding(0, 4, 0, 0);
        _note.Visible = false;

        _approveAmount.Name = "ButtonApproveAmount";
        _approveAmount.Text = Strings.WebsiteApproval_ButtonApproveAmount_Text;
        ((RockPillButton)_approveAmount).IsPrimary = true;
        _approveAmount.ForeColor = Color.White;
        _approveAmount.Visible = false;
        LorleVelToolTips.Set(_approveAmount, "WebsiteApproval_ButtonApproveAmount_ToolTip");
        // These three buttons pass "approve", "decline" or "info" to DecideSelected, which hands
        // the word, the amount box and the note to BenevolenceDecision.Apply.
        _approveAmount.Click += delegate { DecideSelected("approve"); };

        _declineNote.Name = "ButtonDeclineNote";
        _declineNote.Text = Strings.WebsiteApproval_ButtonDeclineNote_Text;
        ((RockPillButton)_declineNote).IsDanger = true;
        _declineNote.Visible = false;
        LorleVelToolTips.Set(_declineNote, "WebsiteApproval_ButtonDeclineNote_ToolTip");
        _declineNote.Click += delegate { DecideSelected("decline"); };

        _askInfo.Name = "ButtonAskInfo";
        _askInfo.Text = Strings.WebsiteApproval_ButtonAskInfo_Text;
        ((RockPillButton)_askInfo).IsLight = true;
        _askInfo.Visible = false;
        LorleVelToolTips.Set(_askInfo, "WebsiteApproval_ButtonAskInfo_ToolTip");
        _askInfo.Click += delegate { DecideSelected("info"); };

        StyleQueuePill(_approveAmount);
        StyleQueuePill(_declineNote);
        StyleQueuePill(_askInfo);

        // Three rows: grid, detail body and amount row. ShowDetailBox and ShowBenevolenceActions
        // replace RowStyles by index 0, 1 and 2, so the order in which rows are added must stay
        // the same.
        _layout.Name = "TableApprovalBody";
        _layout.Dock = DockStyle.Fill;
        _layout.BackColor = RockTheme.Page;
        _layout.Padding = new Padding(16, 12, 16, 12);
        _layout.ColumnCount = 1;
        _layout.RowCount = 3;
        _layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        _layout.RowStyles.Add(new RowStyle(SizeType.Percent, 55f));
        _layout.RowStyles.Add(new RowStyle(SizeType.Percent, 45f));
        _layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 0f));
        // The grid and the empty label share one host cell, and Reload toggles which one is
        // visible.
        var gridHost = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
        gridHost.Controls.Add(_grid);
        gridHost.Controls.Add(_empty);
        _layout.Controls.Add(gridHost, 0, 0);
        _layout.Controls.Add(_body, 0, 1);

        // Sits in the third layout row, whose style is zero height until a benevolence line is
        // shown.
        _amountRow.Dock = DockStyle.Fill;
        _amountRow.AutoSize = true;
        _amountRow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _amountRow.WrapContents = true;
        _amountRow.FlowDirection = FlowDirection.LeftToRight;
        _amountRow.BackColor = RockTheme.Page;
        _amountRow.Padding = new Padding(0, 8, 0, 4);
        _amountRow.Visible = false;
        _amountRow.Controls.Add(_amountLabel);
        _amountRow.Controls.Add(_amount);
        _amountRow.Controls.Add(_noteLabel);
        _amountRow.Controls.Add(_note);
        _layout.Controls.Add(_amountRow, 0, 2);

        _bottomBar.Name = "BarBottom";
        _bottomBar.Dock = DockStyle.Bottom;
        _bottomBar.Height = 72;
        // Every pill lives on the bottom bar. A change in any pill's visibility re-runs the
        // layout, so hidden pills leave no gaps.
        foreach (var pill in new Control[]
        {
            _approve, _reject, _done, _snooze, _openRecord,
            _approveAmount, _declineNote, _askInfo, _library, _help, _close
        })
        {
            _bottomBar.Controls.Add(pill);
            pill.VisibleChanged += delegate { ArrangeBottomBar(); };
        }

        RockBottomBarLayout.Skip(_bottomBar);
        _bottomBar.Resize += delegate { ArrangeBottomBar(); };
        DpiChanged += delegate { ArrangeBottomBar(); };
        Load += delegate { ArrangeBottomBar(); };
        // The window is fitted to its screen first, so the bar is laid out at the final width.
        Resize += delegate
        {
            FitQueueToWorkingArea();
            ArrangeBottomBar();
        };

        // The fill layout is added first. Docking then places the header, bottom bar and strip,
        // and the body takes whatever space remains.
        Controls.Add(_layout);
        Controls.Add(_familyClose);
        Controls.Add(_bottomBar);
        Controls.Add(header);
        RockMnemonic.Apply(this);
        // Fills the grid once all controls exist. In a screen-check session this shows sample rows
        // instead.
        Reload();
    }

    /// <summary>
    /// Colors the main queue actions: green for Approve and Mark done, red for
    /// Reject, blue for Open record and yellow with dark type for Snooze.
    /// </summary>
    private void PaintQueueActions()
    {
        var green = Color.FromArgb(22, 101, 52);
        var red = Color.FromArgb(185, 28, 28);
        var blue = Color.FromArgb(29, 78, 216);
        var yellow = Color.FromArgb(250, 204, 21);

        // PaintAction clears each pill's preset style flags first, so these face colors are not
        // overridden by primary, light or danger styling.
        PaintAction(_approve, green, Color.White);
        PaintAction(_done, green, Color.White);
        PaintAction(_reject, red, Color.White);
        PaintAction(_openRecord, blue, Color.White);
        PaintAction(_snooze, yellow, Color.Black);
    }

    /// <summary>
    /// Only RockPillButton instances are changed; any other button is left as it is. The three
    /// style flags are cleared before the custom face is applied.
    /// </summary>
    private static void PaintAction(Button button, Color face, Color text)
    {
        if (button is RockPillButton pill)
        {
            pill.IsPrimary = false;
            pill.IsLight = false;
            pill.IsDanger = false;
            pill.SetChromeFace(face);
            pill.ForeColor = text;
        }
    }

    /// <summary>
    /// Sizes a pill to its caption: at least 160 pixels wide and 48 tall.
    /// </summary>
    private static void StyleQueuePill(Button button)
    {
        // Plain buttons skip the font and centering but still get the fixed size below.
        if (button is RockPillButton pill)
        {
            pill.CenterText = true;
            pill.Font = QueuePillFont;
        }

        // Measured without padding or mnemonic processing on one unbounded line, so the result is
        // just the caption's width.
        var measured = TextRenderer.MeasureText(
            button.Text,
            QueuePillFont,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        // Adds 36 pixels for the rounded ends, with 160 as the floor. A 100-pixel caption becomes
        // 136 and is raised to 160, and a 150-pixel caption gives 186.
        var width = Math.Max(160, measured.Width + 36);
        button.AutoSize = false;
        // Minimum and maximum both equal the size, so layout cannot stretch or squeeze the pill.
        // ApplyBarPill later replaces these limits with its own bounds.
        button.MinimumSize = new Size(width, 48);
        button.MaximumSize = new Size(width, 48);
        button.Size = new Size(width, 48);
        button.Margin = new Padding(0, 0, 12, 8);
    }

    /// <summary>
    /// _scaling is raised while the base class rescales, so PlaceHeaderTitle and ArrangeBottomBar
    /// return early mid-scale. The finally block clears it even if scaling throws, and the real
    /// layout is then queued.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        _scaling = true;
        try
        {
            base.ScaleControl(factor, specified);
        }
        finally
        {
            _scaling = false;
        }

        QueueChrome();
    }

    /// <summary>
    /// Runs after the handle exists, which FitQueueToWorkingArea and the bar layout need for their
    /// first real pass.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        FitQueueToWorkingArea();
        ArrangeBottomBar();
    }

    /// <summary>
    /// Keeps the window inside the working area of its screen.
    /// </summary>
    private void FitQueueToWorkingArea()
    {
        // Changing ClientSize, Top or Left raises Resize, which calls this method again. The flag
        // stops that nesting. Minimized windows and windows without a handle are left alone.
        if (_fittingWindow || IsDisposed || !IsHandleCreated || WindowState == FormWindowState.Minimized)
        {
            return;
        }

        _fittingWindow = true;
        try
        {
            FitQueueToWorkingAreaCore();
        }
        finally
        {
            _fittingWindow = false;
        }
    }

    /// <summary>
    /// Repeats the guard checks because this method is only reached through the re-entry wrapper
    /// above.
    /// </summary>
    private void FitQueueToWorkingAreaCore()
    {
        if (IsDisposed || !IsHandleCreated || WindowState == FormWindowState.Minimized)
        {
            return;
        }

        // Uses the screen the window is on now, so a window on a second monitor is fitted to that
        // monitor.
        var screen = Screen.FromControl(this).WorkingArea;
        // Border and caption size, taken as outer size minus client size and clamped at zero. For
        // example, a 1296 by 859 window with a 1280 by 820 client gives a 16 by 39 frame.
        var frame = new Size(
            Math.Max(0, Width - ClientSize.Width),
            Math.Max(0, Height - ClientSize.Height));
        // The minimum is fitted with an empty frame because MinimumSize applies to the outer size,
        // while ClientSize needs the frame taken into account.
        var client = ApprovalQueueLayout.FittedClient(ClientSize, frame, screen);
        var minimum = ApprovalQueueLayout.FittedClient(MinimumSize, Size.Empty, screen);

        // The minimum only moves down when the screen cannot hold it, with a floor of 480 by 360.
        // A fitted 1000 by 650 becomes the new minimum, while a fitted 400 by 300 becomes 480 by
        // 360.
        if (minimum.Width < MinimumSize.Width || minimum.Height < MinimumSize.Height)
        {
            MinimumSize = new Size(
                Math.Max(480, minimum.Width),
                Math.Max(360, minimum.Height));
        }

        // Only ever shrinks the client. A larger screen leaves the chosen size as it is.
        if (client.Width < ClientSize.Width || client.Height < ClientSize.Height)
        {
            ClientSize = client;
        }

        // Top and left are pinned first. The bottom and right moves use Max, so a window taller
        // than the area stays at the top edge: a 1100-high window on a 0 to 1040 area gets Top 0,
        // not minus 60.
        if (Top < screen.Top)
        {
            Top = screen.Top;
        }

        if (Left < screen.Left)
        {
            Left = screen.Left;
        }

        if (Bottom > screen.Bottom)
        {
            Top = Math.Max(screen.Top, screen.Bottom - Height);
        }

        if (Right > screen.Right)
        {
            Left = Math.Max(screen.Left, screen.Right - Width);
        }
    }

    /// <summary>
    /// Defers header and pill layout to the message loop until scaling has finished.
    /// </summary>
    private void QueueChrome()
    {
        // Several ScaleControl calls during one DPI change post only one deferred pass.
        // BeginInvoke needs a handle, so the method returns before one exists.
        if (_chromeQueued || IsDisposed || !IsHandleCreated)
        {
            return;
        }

        _chromeQueued = true;
        BeginInvoke(new Action(() =>
        {
            // The flag is cleared before the work so a later scale can queue another pass. The
            // window may have closed before the posted call runs.
            _chromeQueued = false;
            if (IsDisposed)
            {
                return;
            }

            if (_header != null)
            {
                PlaceHeaderTitle(_header);
            }

            FitQueueToWorkingArea();
            ArrangeBottomBar();
        }));
    }

    private void PlaceHeaderTitle(Control header)
    {
        if (_scaling || _headerTitle == null || header.IsDisposed)
        {
            return;
        }

        // Fixed Top and Size fight the cap once DPI scaling changes font height.
        var strip = Math.Max(28, Math.Min(header.ClientSize.Height - 16, _headerTitle.Font.Height + 12));
        // The strip is the title font height plus 12, capped at the header height less 16, with 28
        // as the floor. With a 64-pixel header and 36-pixel font that is min(48, 48) = 48,
        // centered at top (64 - 48) / 2 = 8.
        var top = Math.Max(4, (header.ClientSize.Height - strip) / 2);
        var titleLeft = 250;
        // Fills from x 250 to 16 pixels before the right edge, but never narrower than 80.
        var titleWidth = Math.Max(80, header.ClientSize.Width - titleLeft - 16);
        // Top-left anchoring lets SetBounds set the title's place directly instead of anchors
        // moving it on resize.
        _headerTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        _headerTitle.SetBounds(titleLeft, top, titleWidth, strip);
    }

    /// <summary>
    /// Places Help and Close on the bottom bar, then the other visible pills
    /// in rows from the left edge, growing the bar when they need more room.
    /// </summary>
    private void ArrangeBottomBar()
    {
        // ApplyBarPill and the bar height change raise Resize and VisibleChanged, which call back
        // here. The _arranging flag blocks those nested passes, and scaling postpones layout to
        // QueueChrome.
        if (_scaling || _arranging || _bottomBar.IsDisposed)
        {
            return;
        }

        _arranging = true;
        try
        {
            ArrangeBottomBarCore();
        }
        finally
        {
            _arranging = false;
        }
    }

    private void ArrangeBottomBarCore()
    {
        // Clamped to 1 so a bar that has not been sized yet still gives positive numbers.
        var inner = Math.Max(1, _bottomBar.ClientSize.Width);
        var strip = Math.Max(1, _bottomBar.ClientSize.Height);

        // Help and Close get their places first. Their positions set where the first row of other
        // pills starts and ends.
        var edges = ApprovalQueueLayout.PlaceHelpAndClose(
            inner,
            strip,
            CaptionWidth(_help),
            CaptionWidth(_close));

        ApplyBarPill(_help, edges.Help);
        ApplyBarPill(_close, edges.Close);

        const int gap = 12;
        const int edgeGap = 12;
        // The first row shares Close's top and height. Every pill uses that height, so all rows
        // match.
        var rowY = edges.Close.Y;
        var rowHeight = edges.Close.Height;
        // The first row stops one gap short of Help. Wrapped rows use the whole bar width less the
        // edge gap.
        var rowRight = edges.Help.Left - gap;
        var maxBottom = edges.Close.Bottom;
        var left = edgeGap;

        // The order of this array is the left-to-right order on the bar, with benevolence actions
        // first. The foreach casts each entry, so each must be a RockPillButton.
        foreach (RockPillButton pill in new Button[]
        {
            _approveAmount, _declineNote, _askInfo, _approve, _reject,
            _done, _snooze, _openRecord, _library
        })
        {
            if (!pill.Visible)
            {
                continue;
            }

            var width = CaptionWidth(pill);
            // Wraps only when the pill is not already first on its row. For example, with a 1200
            // bar and Help at 1000, rowRight is 988, and 200-wide pills sit at 12, 224, 436 and
            // 648. The next, at 860, would end at 1060, so it moves to a new row.
            if (left > edgeGap && left + width > rowRight)
            {
                rowY = maxBottom + 8;
                left = edgeGap;
                rowRight = inner - edgeGap;
            }

            // A pill wider than even an empty row is narrowed to fit, but never below 48 pixels.
            if (left + width > rowRight)
            {
                width = Math.Max(48, rowRight - left);
            }

            var bounds = new Rectangle(left, rowY, width, rowHeight);
            ApplyBarPill(pill, bounds);
            left += width + gap;
            maxBottom = Math.Max(maxBottom, bounds.Bottom);
        }

        // The bar grows to hold every row plus a bottom edge gap. It never shrinks back on this
        // path.
        var required = maxBottom + edgeGap;
        if (required > _bottomBar.Height)
        {
            _bottomBar.Height = required;
        }
    }

    /// <summary>
    /// Pins a pill to the given bounds by fixing its minimum and maximum size.
    /// </summary>
    private static void ApplyBarPill(RockPillButton pill, Rectangle bounds)
    {
        // Limits are cleared first, because otherwise SetBounds would be clamped to the size fixed
        // by StyleQueuePill or by a previous pass.
        pill.MinimumSize = Size.Empty;
        pill.MaximumSize = Size.Empty;
        pill.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        pill.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        pill.MinimumSize = bounds.Size;
        pill.MaximumSize = bounds.Size;
    }

    /// <summary>
    /// Caption width plus room for the rounded ends, at least 72 pixels.
    /// </summary>
    private static int CaptionWidth(Control pill)
    {
        // Measured the same way as StyleQueuePill but with the pill's own font. Empty text counts
        // as zero width.
        var measured = TextRenderer.MeasureText(
            pill.Text ?? string.Empty,
            pill.Font,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        // Adds 36 for the rounded ends, with 72 as the floor. A 20-pixel caption gives 72, and a
        // 90-pixel caption gives 126.
        return Math.Max(72, measured.Width + 36);
    }

    private void ShowHelp()
    {
        FormGeneralHelp.Show(this, Strings.Get("WebsiteApproval_Form_Text"), Strings.Get("WebsiteApproval_Help"), "Approval queue");
    }

    /// <summary>
    /// Opens the full queue with no benevolence filter. Permission is checked inside the private
    /// overload.
    /// </summary>
    public static void Open(IWin32Window owner)
    {
        Open(owner, false);
    }

    /// <summary>
    /// Opens the staff queue filtered to benevolence requests awaiting approval,
    /// used by the Approve Benevolence toolbar action.
    /// </summary>
    public static void OpenBenevolence(IWin32Window owner)
    {
        Open(owner, true);
    }

    /// <summary>
    /// Checks permission before any window is made. Benevolence mode fails silently, while the
    /// website-form queue shows an access message.
    /// </summary>
    private static void Open(IWin32Window owner, bool benevolenceOnly)
    {
        // A benevolence gift is its own authority, not a website-form grant.
        if (benevolenceOnly)
        {
            if (!BenevolenceAccess.CanApprove())
            {
                return;
            }
        }
        else if (!WebsiteFormCatalog.CurrentUserCanOpenQueue())
        {
            OwnedDialog.ShowMessage(
                "You do not have permission to approve website forms.",
                "Access Denied",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            return;
        }

        // A disposed owner form, or an owner that is only a control, is replaced with the form
        // that contains the control. If neither is usable the owner stays null.
        var ownerForm = owner as Form;
        if (ownerForm == null || ownerForm.IsDisposed)
        {
            if (owner is Control control && !control.IsDisposed)
            {
                ownerForm = control.FindForm();
            }
        }

        // A live window is reused. The filter is switched, and Reload runs before Present so it
        // shows current rows.
        if (_open != null && CapturePassLanguage.Keep(_open))
        {
            _open._benevolenceOnly = benevolenceOnly;
            _open.Reload();
            // If the form we just refreshed was left behind another window,
            // bring it back where it was opened.
            Present(_open, ownerForm);
            return;
        }

        // Only this path creates the shared window. Its FormClosed handler clears _open so the
        // next Open builds a fresh one.
        _open = new FormWebsiteApproval(benevolenceOnly);
        _open.FormClosed += delegate
        {
            _open = null;
        };

        Present(_open, ownerForm);
    }

    /// <summary>
    /// Shows the queue in front of the form that asked for it, owned by that
    /// form when there is one.
    /// </summary>
    private static void Present(FormWebsiteApproval form, Form? ownerForm)
    {
        if (ownerForm != null && !ownerForm.IsDisposed)
        {
            // A visible queue owned by another form is hidden first so it can
            // be shown again under the new owner.
            if (form.Visible && form.Owner != ownerForm)
            {
                form.Hide();
            }

            // Shows the queue owned by the caller, so it stays in front of that form.
            OwnedDialog.ShowOwnedInFront(ownerForm, form);
        }
        else
        {
            OwnedDialog.ShowOwnedInFront(null, form);
        }

        // In benevolence mode this selects the first row after showing, so the first waiting
        // request is ready to decide.
        form.FocusWaitingBenevolence();
    }

    /// <summary>
    /// Adds the approval-queue launcher used by ministry menu forms.
    /// </summary>
    public static void AddLauncher(Control parent, Point location, int width = 200)
    {
        // The button does not check permission when it is made. Each click goes through Open,
        // which checks permission then.
        var button = new RockPillButton
        {
            Name = "ButtonWebsiteApprovalQueue",
            Text = Strings.Get("WebsiteApproval_ButtonWebsiteApprovalQueue_Text"),
            Size = new Size(width, 48),
            Location = location
        };
        LorleVelToolTips.Set(button, "WebsiteApproval_ButtonWebsiteApprovalQueue_ToolTip");
        button.Click += delegate
        {
            Open(parent.FindForm());
        };
        parent.Controls.Add(button);
    }

    /// <summary>Count for the approval-queue badge; mirrors <see cref="Reload"/>.</summary>
    public static int PendingCountForCurrentUser()
    {
        // Follows the same visibility rules as Reload so the badge and the grid agree. If snoozes
        // cannot be read, the set is empty and nothing is hidden.
        HashSet<string> held;
        try
        {
            held = PrineZoDatabase.Instance.ReadApprovalSnoozeKeys(DateTime.Now);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not read Approval Queue snoozes for the main menu.", ex);
            held = new HashSet<string>(StringComparer.Ordinal);
        }

        // Each source is counted inside CountSource, so a failure in one adds zero without
        // stopping the rest. Prayers need the "Prayer" approval right.
        var total = 0;
        total += CountSource("website prayer requests", () =>
        {
            if (!WebsiteFormCatalog.CurrentUserCanApprove("Prayer"))
            {
                return 0;
            }

            return PrineZoDatabase.Instance.GetPendingWebsitePrayers().Count(
                prayer => !Held(held, "prayer_request", prayer.Id));
        });
        // Benevolence rows need only the see right here, matching Reload's check, and snoozes are
        // keyed "benevolence".
        total += CountSource("benevolence requests", () =>
        {
            if (!BenevolenceAccess.CanSee())
            {
                return 0;
            }

            return PrineZoDatabase.Instance.ListWaitingBenevolence().Count(
                request => !Held(held, "benevolence", request.RequestId));
        });
        // Website forms are counted per kind: hidden kinds are dropped, as are kinds the user
        // cannot approve and forms snoozed under "approval_queue".
        total += CountSource("website forms", () =>
            PrineZoDatabase.Instance.GetPendingWebsiteForms().Count(
                item => !IsFacilityNotice(item)
                    && WebsiteFormCatalog.CurrentUserCanApprove(item.Kind)
                    && !Held(held, "approval_queue", item.Id)));
        // Reservations snoozed under "facility_request" by reservation id are left out.
        total += CountSource("pending facility reservations", () =>
        {
            if (!FacilityReservationWorkflow.CanApprove)
            {
                return 0;
            }

            return FacilityApprovalActions.LoadPending()
                .Count(r => !Held(held, "facility_request", r.ReservationId));
        });
        // Counts only overdue items whose queue key is direct work and which MaySeeWork allows,
        // the same filter AddDirectWork applies.
        total += CountSource("visitor follow-ups, tasks, and other waiting work", () =>
        {
            var count = 0;
            foreach (var item in PrineZoDatabase.Instance.ListOverdueWorkItems(DateTime.Now))
            {
                if (ApprovalQueueRoster.IsDirectWork(item.QueueKey) && MaySeeWork(item))
                {
                    count++;
                }
            }

            return count;
        });
        return total;
    }

    /// <summary>True when this item is snoozed in the queue.</summary>
    private static bool Held(HashSet<string> held, string queueKey, int itemId)
    {
        // The held set stores combined keys from ApprovalQueueRoster.Key. A null set holds
        // nothing.
        return held != null && held.Contains(ApprovalQueueRoster.Key(queueKey, itemId));
    }

    /// <summary>
    /// One broken source must not make every other staff task invisible.
    /// Exceptions are recorded locally and the remaining counts continue.
    /// </summary>
    private static int CountSource(string source, Func<int> counter)
    {
        try
        {
            // Negative counts are clamped to zero so they cannot lower the total.
            return Math.Max(0, counter());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning(
                "Could not count " + source + " for the main menu Approval Queue button.",
                ex);
            return 0;
        }
    }

    private void Reload()
    {
        // A screen-check session shows fictional rows and never reads the database.
        if (ScreenCheckSession.IsActive)
        {
            ShowScreenCheckQueue();
            return;
        }

        // Pending prayer and facility notices are sent before the lists are read, on every reload.
        WebsiteFormIntake.SendMissingPrayerNotices();
        PrineZoDatabase.Instance.NotifyUnsentFacilityRequests();
        // Both lists are cleared together, which keeps each row's Tag a valid index into _lines.
        _lines.Clear();
        _grid.Rows.Clear();
        try
        {
            // If the read fails, the snooze set is empty and every row is shown rather than none.
            _heldKeys = PrineZoDatabase.Instance.ReadApprovalSnoozeKeys(DateTime.Now);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not read Approval Queue snoozes.", ex);
            _heldKeys = new HashSet<string>(StringComparer.Ordinal);
        }

        if (WebsiteFormCatalog.CurrentUserCanApprove("Prayer"))
        {
            // Read once and reused for every pending prayer in the loop below.
            var existing = PrineZoDatabase.Instance.GetPrayerSummariesForDuplicateCheck();
            foreach (var prayer in PrineZoDatabase.Instance.GetPendingWebsitePrayers())
            {
                var others = new List<string>();
                var skipped = false;
                // Only the first summary that matches the pending prayer once normalized is
                // dropped. For example, existing [A, A, B] and a prayer A give others [A, B], so
                // the second A still reaches Evaluate.
                foreach (var summary in existing)
                {
                    if (!skipped
                        && string.Equals(
                            PrayerJunkFlags.Normalize(summary),
                            PrayerJunkFlags.Normalize(prayer.Summary),
                            StringComparison.Ordinal))
                    {
                        skipped = true;
                        continue;
                    }

                    others.Add(summary);
                }

                // The flags are scored against the other summaries and joined into one text for
                // the Flags column.
                var flags = PrayerJunkFlags.Join(
                    PrayerJunkFlags.Evaluate(prayer.Summary, prayer.Full, others));
                // Returns the media list and also gives back the website form id the prayer came
                // from, stored as WebsiteFormId.
                var media = PrineZoDatabase.Instance.MediaFilesForPrayer(prayer.Id, out var websiteFormId);
                // Body falls back to the summary when the full text is blank. The trimmed name
                // drops the space when one part is empty.
                AddLine(new QueueLine
                {
                    IsPrayer = true,
                    Id = prayer.Id,
                    WebsiteFormId = websiteFormId,
                    Kind = "Prayer request",
                    PermissionKind = "Prayer",
                    From = (prayer.FirstName + " " + prayer.LastName).Trim(),
                    Summary = prayer.Summary,
                    Body = string.IsNullOrWhiteSpace(prayer.Full) ? prayer.Summary : prayer.Full,
                    Detail = prayer.Full,
                    Flags = flags,
                    Email = prayer.Email,
                    Phone = prayer.Phone,
                    StaffOnly = prayer.StaffOnly,
                    SubmitterName = (prayer.FirstName + " " + prayer.LastName).Trim(),
                    MediaJson = media
                });
            }
        }

        if (BenevolenceAccess.CanSee())
        {
            // Read once, so each request's recipient can be checked without another query.
            var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            foreach (var request in PrineZoDatabase.Instance.ListWaitingBenevolence())
            {
                // Requests whose recipient is not active, including deceased people, are left out
                // of the grid.
                if (!PersonStatus.IsActive(request.RecipientPersonId, deceased))
                {
                    continue;
                }

                // "NeedsInfo" and "SentBack" get their own status text. Any other status shows as
                // pending.
                var status = request.Status == "NeedsInfo"
                    ? Strings.Benevolence_StatusNeedsInfo
                    : request.Status == "SentBack"
                        ? Strings.BenevolenceAid_StatusSentBack
                        : Strings.Benevolence_StatusPending;
                // Body holds the request's own notes, while Notes holds the kind, amount and
                // earlier help. Amount fills the amount box when the row is selected.
                AddLine(new QueueLine
                {
                    IsBenevolence = true,
                    Id = request.RequestId,
                    Kind = Strings.Overdue_QueueBenevolence,
                    PermissionKind = "Benevolence",
                    From = request.Name,
                    Summary = request.Summary,
                    Body = request.Notes,
                    Notes = BenevolenceNotes(request),
                    Detail = BenevolenceDetail(request),
                    Flags = status,
                    Email = request.Email,
                    Phone = request.Phone,
                    SubmitterName = request.Name,
                    PersonId = request.RecipientPersonId,
                    Amount = request.AmountRequested
                });
            }
        }

        if (FacilityReservationWorkflow.CanApprove)
        {
            // Only users who may approve reservations see them.
            foreach (var reservation in FacilityApprovalActions.LoadPending())
            {
                // Id and ReservationId are the same, so IsFacility is true and the snooze key uses
                // the reservation id. From falls back to the contact email. The summary adds " —
                // place" only when Where is not empty.
                AddLine(new QueueLine
                {
                    ReservationId = reservation.ReservationId,
                    Id = reservation.ReservationId,
                    Kind = Strings.Get("WebsiteApproval_FacilityKind"),
                    PermissionKind = "Facility mail",
                    From = string.IsNullOrWhiteSpace(reservation.ContactName)
                        ? reservation.ContactEmail ?? string.Empty
                        : reservation.ContactName,
                    Summary = reservation.Title + " — "
                        + reservation.StartDateTime.ToString("g", CultureInfo.CurrentCulture)
                        + (FacilityApprovalActions.Where(reservation).Length == 0
                            ? string.Empty
                            : " — " + FacilityApprovalActions.Where(reservation)),
                    Detail = FacilityApprovalActions.Describe(reservation),
                    Email = reservation.ContactEmail ?? string.Empty,
                    Phone = reservation.ContactPhone ?? string.Empty,
                    SubmitterName = reservation.ContactName ?? string.Empty
                });
            }
        }

        // Hidden kinds, and kinds this user cannot approve, never reach the grid.
        foreach (var item in PrineZoDatabase.Instance.GetPendingWebsiteForms())
        {
            if (IsFacilityNotice(item) || !WebsiteFormCatalog.CurrentUserCanApprove(item.Kind))
            {
                continue;
            }

            // Null others means no duplicate comparison for forms, only checks on the title and
            // body themselves.
            var flags = PrayerJunkFlags.Join(PrayerJunkFlags.Evaluate(item.Title, item.Body, null));
            // A notification's payload is parsed here only to flag a PIN mismatch. ApproveAsync
            // reads it again before sending.
            if (item.Kind == "Notification")
            {
                var payload = QueuedNotificationPayload.FromJson(item.Payload);
                if (!payload.PinOk)
                {
                    // Appended with a comma when flags already exist: "X" becomes "X, PIN did not
                    // match".
                    flags = string.IsNullOrEmpty(flags) ? "PIN did not match" : flags + ", PIN did not match";
                }
            }

            AddLine(new QueueLine
            {
                IsPrayer = false,
                Id = item.Id,
                WebsiteFormId = item.Id,
                Kind = item.Kind,
                PermissionKind = item.Kind,
                From = string.IsNullOrWhiteSpace(item.SubmitterName) ? item.SubmitterEmail : item.SubmitterName,
                Summary = item.Title,
                Body = item.Body,
                Notes = Describe(item),
                Detail = Describe(item),
                Flags = flags,
                Email = item.SubmitterEmail,
                SubmitterName = item.SubmitterName,
                MediaJson = item.MediaFiles
            });
        }

        // Photos, stories and prayers a ministry already approved can still
        // be waiting in the inbox, so the queue offers the send again.
        foreach (var item in PrineZoDatabase.Instance.ListApprovedFormsWithMedia())
        {
            // Skips a form already listed as pending. The WebsiteFormId > 0 test stops lines with
            // no form from matching a zero id.
            if (IsFacilityNotice(item) || !WebsiteFormCatalog.CurrentUserCanApprove(item.Kind)
                || _lines.Exists(line => line.WebsiteFormId == item.Id && line.WebsiteFormId > 0))
            {
                continue;
            }

            // Id prefers the prayer request id, so prayer approval calls act on the prayer table.
            // AlreadyApproved limits the line to the media send.
            AddLine(new QueueLine
            {
                IsPrayer = item.Kind == "Prayer",
                Id = item.PrayerRequestId > 0 ? item.PrayerRequestId : item.Id,
                WebsiteFormId = item.Id,
                Kind = item.Kind == "Prayer" ? "Prayer request" : item.Kind,
                PermissionKind = item.Kind,
                From = string.IsNullOrWhiteSpace(item.SubmitterName) ? item.SubmitterEmail : item.SubmitterName,
                Summary = item.Title,
                Body = item.Body,
                Notes = Describe(item),
                Detail = Describe(item),
                Email = item.SubmitterEmail,
                SubmitterName = item.SubmitterName,
                MediaJson = item.MediaFiles,
                AlreadyApproved = true
            });
        }

        // Direct work is added last, so it appears after every approval source.
        AddDirectWork();
        // The empty label and the grid swap, so exactly one of them shows.
        _empty.Visible = _lines.Count == 0;
        _grid.Visible = _lines.Count > 0;
        // Selection comes first, so the detail box below reflects the chosen row.
        FocusWaitingBenevolence();
        ShowSelected();
    }

    private void FocusWaitingBenevolence()
    {
        // Acts only in benevolence mode and only when there is a cell to select.
        if (!_benevolenceOnly || _grid.Rows.Count == 0 || _grid.Columns.Count == 0)
        {
            return;
        }

        // If the grid rejects the current-cell change with InvalidOperationException, the row is
        // left unselected.
        try
        {
            _grid.ClearSelection();
            _grid.Rows[0].Selected = true;
            _grid.CurrentCell = _grid.Rows[0].Cells[0];
        }
        catch (InvalidOperationException)
        {
        }
    }

    private void AddLine(QueueLine line)
    {
        // In benevolence mode, lines from every other source are dropped here, so sources need no
        // filter of their own.
        if (_benevolenceOnly && !line.IsBenevolence)
        {
            return;
        }

        // Snoozed lines are skipped using the same key that SnoozeSelected writes.
        if (Held(_heldKeys, QueueKeyFor(line), line.Id))
        {
            return;
        }

        // Only the grid shows the localized flags. The line keeps the raw text for highlighting.
        var row = _grid.Rows.Add(line.Kind, line.From, line.Summary, ApprovalQueueBody.LocalizeFlags(line.Flags));
        // The Tag is the index the line is about to take: with two lines already stored, the third
        // row gets Tag 2.
        _grid.Rows[row].Tag = _lines.Count;
        _lines.Add(line);
    }

    /// <summary>Adds overdue work items the user may see, such as visitor follow-ups and tasks.</summary>
    private void AddDirectWork()
    {
        // AddLine would drop these rows in benevolence mode anyway, so the query is skipped.
        if (_benevolenceOnly)
        {
            return;
        }

        // If the query fails, the rows from the other sources stay in the grid.
        List<OverdueWorkItem> items;
        try
        {
            items = PrineZoDatabase.Instance.ListOverdueWorkItems(DateTime.Now);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Other waiting work could not be added to the Approval Queue.", ex);
            return;
        }

        foreach (var item in items)
        {
            // Only direct-work queue keys that this user may see are added.
            if (!ApprovalQueueRoster.IsDirectWork(item.QueueKey) || !MaySeeWork(item))
            {
                continue;
            }

            // A blank title falls back to the queue label, and that text is used as From, Summary
            // and Body.
            var label = OverdueAlertRules.QueueLabel(item.QueueKey);
            var title = string.IsNullOrWhiteSpace(item.Title) ? label : item.Title.Trim();
            AddLine(new QueueLine
            {
                Id = item.ItemId,
                WorkKey = item.QueueKey,
                RecordPersonId = item.RecordPersonId,
                Kind = label,
                PermissionKind = item.PermissionKey,
                From = title,
                Summary = title,
                Body = title,
                Detail = label + ": " + title
            });
        }
    }

    private static string QueueKeyFor(QueueLine line)
    {
        // A direct-work line's own queue key is its snooze key.
        if (!string.IsNullOrEmpty(line.WorkKey))
        {
            return line.WorkKey;
        }

        // Prayer is tested before benevolence and facility, so a prayer line always snoozes under
        // "prayer_request".
        return line.IsPrayer
            ? "prayer_request"
            : line.IsBenevolence
                ? "benevolence"
                : line.IsFacility
                    ? "facility_request"
                    : "approval_queue";
    }

    private void ApplyWorkButtons(QueueLine? line)
    {
        // Direct work is detected by the line's WorkKey, which is empty for approval-table lines.
        var apply = line != null;
        var direct = apply && ApprovalQueueRoster.IsDirectWork(line!.WorkKey);

        // Done, Snooze and Open record stay visible even with no selection. They are only enabled
        // when a line is selected and not already approved.
        _done.Visible = true;
        _snooze.Visible = true;
        _openRecord.Visible = true;
        _done.Enabled = apply && !line!.AlreadyApproved;
        _snooze.Enabled = apply && !line!.AlreadyApproved;
        _openRecord.Enabled = apply;

        // Direct work has no approve, reject or media path, so those pills are hidden.
        // ShowSelected calls this last, so these settings win over its earlier choices.
        if (direct)
        {
            _approve.Visible = false;
            _reject.Visible = false;
            _library.Visible = false;
            _library.Enabled = false;
        }
    }

    /// <summary>
    /// Whether the signed-in user may see one waiting work row.
    /// </summary>
    private static bool MaySeeWork(OverdueWorkItem item)
    {
        try
        {
            // Zero when no one is signed in. The assignee tests below also require a positive id,
            // so zero never matches.
            var userId = UserContext.Current?.PersonId ?? 0;

            // Visitor follow-ups are decided only by the view or act right, regardless of who is
            // assigned.
            if (item.QueueKey == "visitor_followup")
            {
                return UserContext.CanUpdate("VisitorFollowUpView")
                    || UserContext.CanUpdate("VisitorFollowUpAct");
            }

            // Follow-up tasks show to managers and to the person assigned.
            if (item.QueueKey == "follow_up_tasks")
            {
                return FollowUpTaskApp.CanManage()
                    || (item.AssignedPersonId.HasValue
                        && (item.AssignedPersonId ?? 0) > 0
                        && item.AssignedPersonId == userId);
            }

            // Any other item assigned to this user shows without a permission check.
            if (item.AssignedPersonId.HasValue
                && (item.AssignedPersonId ?? 0) > 0
                && item.AssignedPersonId == userId)
            {
                return true;
            }

            // Otherwise the item's own permission key decides. A blank key makes it visible to
            // everyone.
            var needed = item.PermissionKey;
            if (string.IsNullOrWhiteSpace(needed))
            {
                return true;
            }

            return UserContext.CanUpdate(needed);
        }
        catch (Exception ex)
        {
            // If the check fails, the row is hidden rather than shown.
            SimpleFileLogger.LogWarning("Could not check who may see an Approval Queue row.", ex);
            return false;
        }
    }

    private async Task MarkDoneAsync()
    {
        // Nothing happens with no selection, or for approved media lines, whose only action is the
        // media send.
        var line = Selected();
        if (line == null || line.AlreadyApproved)
        {
            return;
        }

        // Each direct-work kind is finished by its own store. Finish reports failure or reloads.
        if (line.WorkKey == "visitor_followup")
        {
            var who = UserContext.Current?.Username ?? string.Empty;
            Finish(PrineZoDatabase.Instance.MarkVisitorFollowUpDone(
                line.Id, who, string.Empty, DateTime.Now, "follow-up"));
            return;
        }

        if (line.WorkKey == "follow_up_tasks")
        {
            var outcome = FollowUpTaskApp.Complete(line.Id, string.Empty, DateTime.Now);
            Finish(outcome.Ok);
            return;
        }

        if (line.WorkKey == "visitation")
        {
            Finish(PrineZoDatabase.Instance.MarkVisitationCompleted(line.Id));
            return;
        }

        if (line.WorkKey == "team_availability")
        {
            Finish(PrineZoDatabase.Instance.MarkAvailabilityAnswered(line.Id));
            return;
        }

        if (line.WorkKey == "benevolence_expense")
        {
            Finish(PrineZoDatabase.Instance.MarkBenevolenceExpenseApproved(line.Id));
            return;
        }

        // Mark done on a benevolence line approves it with whatever amount and note are in the
        // boxes.
        if (line.IsBenevolence)
        {
            DecideSelected("approve");
            return;
        }

        // Every remaining line goes through the normal approve path, including facility lines.
        await ApproveAsync();
    }

    private void SnoozeSelected()
    {
        var line = Selected();
        if (line == null || line.AlreadyApproved)
        {
            return;
        }

        // Every snooze lasts one day from now.
        var until = DateTime.Now.AddDays(1);

        // Visitor follow-ups and tasks keep their own snooze state. All other lines go to the
        // queue's snooze table under QueueKeyFor.
        if (line.WorkKey == "visitor_followup")
        {
            Finish(PrineZoDatabase.Instance.SnoozeVisitorFollowUp(line.Id, until, "1day"));
            return;
        }

        if (line.WorkKey == "follow_up_tasks")
        {
            var outcome = FollowUpTaskApp.Snooze(line.Id, until, DateTime.Now);
            Finish(outcome.Ok);
            return;
        }

        Finish(PrineZoDatabase.Instance.SnoozeQueuedItem(QueueKeyFor(line), line.Id, until));
    }

    private void OpenSelectedRecord()
    {
        // Each branch below returns after opening its record, so the first matching branch wins.
        var line = Selected();
        if (line == null)
        {
            return;
        }

        try
        {
            if (line.WorkKey == "visitor_followup")
            {
                // With no person linked, the staff follow-up list opens instead.
                if (line.RecordPersonId > 0)
                {
                    PrineZo.Forms.FormPeople.ShowPerson(line.RecordPersonId);
                }
                else
                {
                    FormVisitorFollowUp.ShowForStaff(this);
                }
                return;
            }

            if (line.WorkKey == "follow_up_tasks")
            {
                FormFollowUpTaskEdit.ShowExisting(this, line.Id);
                return;
            }

            if (line.WorkKey == "visitation")
            {
                OwnedDialog.ShowOwnedInFront(this, new PrineZo.Forms.FormVisitation());
                return;
            }

            // Availability rows without a person fall through to the later checks.
            if (line.WorkKey == "team_availability" && line.RecordPersonId > 0)
            {
                PrineZo.Forms.FormPeople.ShowPerson(line.RecordPersonId);
                return;
            }

            if (line.IsPrayer)
            {
                OwnedDialog.ShowOwnedInFront(this, FormPrayerRequests.Instance);
                return;
            }

            // Facility lines and benevolence expense rows both open the facilities window.
            if (line.IsFacility || line.WorkKey == "benevolence_expense")
            {
                OwnedDialog.ShowOwnedInFront(this, FormFacilities.Instance);
                return;
            }

            // Any other line with a linked person opens that person, before the benevolence
            // fallback.
            if (line.RecordPersonId > 0)
            {
                PrineZo.Forms.FormPeople.ShowPerson(line.RecordPersonId);
                return;
            }

            if (line.IsBenevolence && line.PersonId > 0)
            {
                PrineZo.Forms.FormPeople.ShowPerson(line.PersonId);
            }
        }
        catch (Exception ex)
        {
            // A failure to open a window is logged, and a message is shown instead of being thrown
            // to the button.
            SimpleFileLogger.LogError("The record for an Approval Queue row could not be opened.", ex);
            OwnedDialog.ShowMessage(this, Strings.Get("WebsiteApproval_ActionFailed"), Text);
        }
    }

    private void Finish(bool saved)
    {
        // On failure nothing reloads, so the row stays selected and can be tried again.
        if (!saved)
        {
            OwnedDialog.ShowMessage(
                this,
                Strings.Get("WebsiteApproval_ActionFailed"),
                Text);
            return;
        }

        // After a successful save the grid is rebuilt and the main badge is recounted.
        Reload();
        PrineZoMain.Instance?.RefreshApprovalQueueCount();
    }

    private void ShowSelected()
    {
        // May be null when the grid has no current row or the Tag is out of range.
        var line = Selected();
        // The detail box shows whenever any lines exist, even if none is selected.
        ShowDetailBox(_lines.Count > 0);
        if (line == null)
        {
            // With lines but no selection, the box shows how many are waiting, formatted in the
            // current culture. With no lines it is blank.
            ShowBody(_lines.Count == 0 ? string.Empty : string.Format(Strings.Get("WebsiteApproval_Waiting"), _lines.Count.ToString(CultureInfo.CurrentCulture)), null);
            _approve.Enabled = false;
            _reject.Enabled = false;
            _approve.Visible = true;
            _reject.Visible = true;
            ShowBenevolenceActions(false, false, 0m);
            ShowFamilyClose(false, false, 0);
            ApplyWorkButtons(null);
            return;
        }

        // Facility lines show their plain description with no highlights, and approval rights come
        // from the reservation workflow.
        if (line.IsFacility)
        {
            var allowed = FacilityReservationWorkflow.CanApprove;
            ShowBody(line.Detail, null);
            _approve.Visible = true;
            _reject.Visible = true;
            _approve.Enabled = allowed;
            _reject.Enabled = allowed;
            _library.Visible = false;
            _library.Enabled = false;
            ShowBenevolenceActions(false, false, 0m);
            ShowFamilyClose(false, false, 0);
            ApplyWorkButtons(line);
            return;
        }

        // Media presence decides both the library pill and a hint in the composed body.
        var hasMedia = WebsiteFormMedia.Read(line.MediaJson).Count > 0;
        var body = ApprovalQueueBody.Compose(new ApprovalQueueText
        {
            Kind = line.Kind,
            PermissionKind = line.PermissionKind,
            From = line.From,
            Summary = line.Summary,
            Body = line.Body,
            Flags = line.Flags,
            Notes = line.Notes,
            HasMedia = hasMedia
        });
        // The flags and summary guide which passages ShowBody highlights.
        ShowBody(body, line.Flags, line.Summary);
        var benevolence = line.IsBenevolence;
        // Benevolence decisions use the benevolence right, and every other line uses the approval
        // right for its PermissionKind.
        var allowedDecision = benevolence ? BenevolenceAccess.CanApprove() : WebsiteFormCatalog.CurrentUserCanApprove(line.PermissionKind);
        _approve.Visible = !benevolence;
        _reject.Visible = !benevolence;
        // Approve and Reject are disabled for benevolence lines, which use the amount-row buttons
        // instead.
        _approve.Enabled = allowedDecision && !line.AlreadyApproved && !benevolence;
        _reject.Enabled = allowedDecision && !line.AlreadyApproved && !benevolence;
        // The library pill shows when the form has media even if the user cannot approve, but it
        // is only enabled when they can.
        _library.Visible = hasMedia && !benevolence;
        _library.Enabled = hasMedia && allowedDecision && !benevolence;
        // Benevolence buttons are disabled for approved lines or users who may not decide. The
        // amount box is filled from the line.
        ShowBenevolenceActions(benevolence, allowedDecision && !line.AlreadyApproved, line.Amount);

        // The quiet close strip only applies to pending family information requests.
        var familyInfo = !benevolence && line.PermissionKind == "Family info";
        ShowFamilyClose(familyInfo, familyInfo && allowedDecision && !line.AlreadyApproved, line.Id);

        // Runs last so Done, Snooze and Open record, and any hiding for direct work, override the
        // choices above.
        ApplyWorkButtons(line);
    }

    private void ShowFamilyClose(bool show, bool enabled, int lineId)
    {
        // Switching to a different request resets the no-email choice to true. Reselecting the
        // same request, including after a reload, keeps what staff set.
        if (show && _familyCloseFor != lineId)
        {
            _familyClose.SendNoEmail = true;
            _familyCloseFor = lineId;
        }

        // Hiding the strip forgets the line, so the next family request starts with no email
        // again.
        if (!show)
        {
            _familyCloseFor = 0;
        }

        _familyClose.Visible = show;
        _familyClose.CloseEnabled = enabled;
    }

    /// <summary>
    /// Waiting means staff cancelled the person-match prompt. Approval then stops without an error
    /// message and the request stays pending.
    /// </summary>
    private enum FamilyInfoOutcome
    {
        Failed,
        Waiting,
        Done
    }

    private async Task ApproveAsync()
    {
        // Facility lines use the reservation workflow and skip every form check below.
        var line = Selected();
        if (line != null && line.IsFacility)
        {
            await DecideFacilityAsync(line, true);
            return;
        }

        // Benevolence lines are never approved here. Users without approval rights for the kind
        // get no action.
        if (line == null || line.IsBenevolence || !WebsiteFormCatalog.CurrentUserCanApprove(line.PermissionKind))
        {
            return;
        }

        // The form is read again so the stored payload, not the line's flags, decides whether the
        // notification may be sent.
        if (!line.IsPrayer && line.PermissionKind == "Notification")
        {
            var form = PrineZoDatabase.Instance.GetWebsiteForm(line.Id);
            var payload = QueuedNotificationPayload.FromJson(form?.Payload);
            // A PIN mismatch is never sent. Staff are told to reject it and the form stays
            // pending.
            if (!payload.PinOk)
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), "The PIN did not match. Reject this notification.", "Continue");
                return;
            }

            // A payload with no groups goes to "All".
            if (payload.Groups.Count == 0)
            {
                payload.Groups.Add("All");
            }

            // Approve, Reject and Mark done are disabled while delivery runs, so a second click
            // cannot send the notification again. ShowSelected in finally turns them back on.
            _approve.Enabled = false;
            _reject.Enabled = false;
            _done.Enabled = false;
            try
            {
                // With cloud delivery on, the form is only marked pending for dispatch. Otherwise
                // it is delivered here. Any failure returns before the approval is saved, so the
                // form stays waiting.
                if (CloudNotificationSettings.IsEnabled())
                {
                    if (!PrineZoDatabase.Instance.MarkNotificationCloudDispatch(line.Id, "pending"))
                    {
                        PrineZoMain.Instance.PromptForResponse(
                            Strings.Get("WebsiteApproval_Form_Text"),
                            "LorleVel™ could not take this notification, so it is still waiting.",
                            "Continue");
                        return;
                    }
                }
                else
                {
                    await FormNotifications.Instance.DeliverApprovedNotificationAsync(payload.Groups.ToArray(), payload.MessageText);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An approved notification could not be sent.", ex);
                PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), "The notification was not sent, so it is still waiting.", "Continue");
                return;
            }
            finally
            {
                // Runs on every exit, including the returns above, so the disabled buttons come
                // back unless the window has closed.
                if (!IsDisposed)
                {
                    ShowSelected();
                }
            }
        }

        // FinishMemberSignIn shows its own messages. False here also covers the new-person path,
        // where ContinueMemberSignIn approves the form later.
        if (line.PermissionKind == "Member sign-in" && !FinishMemberSignIn(line.Id))
        {
            return;
        }
        // Each kind-specific step must succeed before the form is marked approved. A false result
        // shows that kind's unreadable message and leaves it pending.
        if (line.PermissionKind == "Group join"
            && !FinishGroupJoin(line.Id, approve: true))
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.GroupJoin_Unreadable,
                "Continue");
            return;
        }

        if (line.PermissionKind == "Family info")
        {
            var outcome = FinishFamilyInfo(line.Id, approve: true);
            // Waiting returns quietly because staff chose to cancel the match prompt.
            if (outcome == FamilyInfoOutcome.Waiting)
            {
                return;
            }

            if (outcome == FamilyInfoOutcome.Failed)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("WebsiteApproval_Form_Text"),
                    Strings.FamilyInfo_Unreadable,
                    "Continue");
                return;
            }
        }

        if (line.PermissionKind == "Volunteer"
            && !FinishVolunteer(line.Id, approve: true))
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.Volunteer_Unreadable,
                "Continue");
            return;
        }

        if (line.PermissionKind == "Volunteer swap"
            && !FinishVolunteerSwap(line.Id, approve: true))
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.VolunteerSwap_Unreadable,
                "Continue");
            return;
        }

        // Visitation approval first creates a visit request for the approving staff member.
        // FinishVisitation shows its own message when no person matches.
        if (line.PermissionKind == WebsiteFormCatalog.Visitation && !FinishVisitation(line.Id))
        {
            return;
        }

        // Prayers update the prayer table. Forms update the website form with the approver's user
        // id, or 0 when no one is signed in.
        var saved = line.IsPrayer
            ? PrineZoDatabase.Instance.SetPrayerApproval(line.Id, true)
            : PrineZoDatabase.Instance.SetWebsiteFormApproval(line.Id, true, UserContext.Current?.UserId ?? 0);

        // The VBS registration is updated only after the form itself was saved as approved.
        if (saved && line.PermissionKind == "VBS")
        {
            ApplyVbsDecision(line.Id, "Approved");
        }

        // A prayer's website form record is brought in line with the prayer's approval.
        if (saved && line.IsPrayer)
        {
            PrineZoDatabase.Instance.SetWebsiteFormStatusForPrayer(line.Id, true);
        }

        // False means another path already decided the request. The grid reloads either way to
        // drop stale rows.
        if (!saved)
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), "That request is no longer waiting.", "Continue");
        }

        Reload();
    }

    private async Task RejectSelectedAsync()
    {
        // Facility lines go through the reservation workflow. All others use the synchronous
        // Reject.
        var line = Selected();
        if (line != null && line.IsFacility)
        {
            await DecideFacilityAsync(line, false);
            return;
        }

        Reject();
    }

    private async Task DecideFacilityAsync(QueueLine line, bool approve)
    {
        // Returns quietly without the reservation right, matching the disabled buttons.
        if (!FacilityReservationWorkflow.CanApprove)
        {
            return;
        }

        // A reservation that no longer exists is reported, and both the grid and the badge are
        // refreshed to remove it.
        if (!FacilityApprovalActions.TryReload(line.ReservationId, out var reservation))
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), Strings.Get("WebsiteApproval_FacilityGone"), "Continue");
            Reload();
            PrineZoMain.Instance.RefreshApprovalQueueCount();
            return;
        }

        // Both buttons stay disabled while the workflow call runs, so a second click cannot send a
        // second decision.
        _approve.Enabled = false;
        _reject.Enabled = false;
        bool changed;
        try
        {
            changed = approve
                ? await FacilityApprovalActions.ApproveAsync(reservation)
                : await FacilityApprovalActions.RejectAsync(reservation);
        }
        finally
        {
            if (!IsDisposed)
            {
                ShowSelected();
            }
        }

        // Reloads only when the workflow reports a change. The badge is recounted either way.
        if (changed && !IsDisposed)
        {
            Reload();
        }

        PrineZoMain.Instance.RefreshApprovalQueueCount();
    }

    /// <summary>True for form kinds the approval queue does not show.</summary>
    private static bool IsFacilityNotice(WebsiteFormQueueItem item)
    {
        // Any kind the catalog hides from the queue counts, not only facility notices.
        return !WebsiteFormCatalog.IsVisibleInApprovalQueue(item.Kind);
    }

    private void Reject()
    {
        // Same gate as approval: no selection, benevolence lines and kinds the user cannot approve
        // do nothing.
        var line = Selected();
        if (line == null || line.IsBenevolence || !WebsiteFormCatalog.CurrentUserCanApprove(line.PermissionKind))
        {
            return;
        }

        // Group, family, volunteer and swap requests are declined in their own stores before the
        // form is marked rejected.
        if (line.PermissionKind == "Group join"
            && !FinishGroupJoin(line.Id, approve: false))
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.GroupJoin_Unreadable,
                "Continue");
            return;
        }

        // Only Failed stops here. Declining never asks for person matches, so Waiting cannot come
        // back.
        if (line.PermissionKind == "Family info"
            && FinishFamilyInfo(line.Id, approve: false) == FamilyInfoOutcome.Failed)
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.FamilyInfo_Unreadable,
                "Continue");
            return;
        }

        if (line.PermissionKind == "Volunteer"
            && !FinishVolunteer(line.Id, approve: false))
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.Volunteer_Unreadable,
                "Continue");
            return;
        }

        if (line.PermissionKind == "Volunteer swap"
            && !FinishVolunteerSwap(line.Id, approve: false))
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.Get("WebsiteApproval_Form_Text"),
                Strings.VolunteerSwap_Unreadable,
                "Continue");
            return;
        }

        MemberSignInRequest? memberRequest = null;
        // The sign-in request is parsed before the status changes, so the rejection email uses the
        // submitted name, address and language.
        if (line.PermissionKind == "Member sign-in")
        {
            var form = PrineZoDatabase.Instance.GetWebsiteForm(line.Id);
            if (form != null)
            {
                memberRequest = MemberSignInRequest.Parse(form.Body, form.SubmitterName, form.SubmitterEmail);
            }
        }

        // Prayers update the prayer table. Forms are marked rejected with the reviewer's user id.
        var saved = line.IsPrayer
            ? PrineZoDatabase.Instance.SetPrayerApproval(line.Id, false)
            : PrineZoDatabase.Instance.SetWebsiteFormApproval(line.Id, false, UserContext.Current?.UserId ?? 0);
        // The rejection email is sent only after the decision was saved.
        if (saved && memberRequest != null)
        {
            EmailMemberSignInRejection(memberRequest);
        }

        if (saved && line.PermissionKind == "VBS")
        {
            ApplyVbsDecision(line.Id, "Declined");
        }

        if (saved && line.IsPrayer)
        {
            PrineZoDatabase.Instance.SetWebsiteFormStatusForPrayer(line.Id, false);
        }

        if (!saved)
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), "That request is no longer waiting.", "Continue");
        }

        Reload();
    }

    private void AddToLibrary()
    {
        // No selection, or no approval right for the kind, does nothing.
        var line = Selected();
        if (line == null || !WebsiteFormCatalog.CurrentUserCanApprove(line.PermissionKind))
        {
            return;
        }

        if (!UserContext.CanAccess("MediaLibrary"))
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), "Media Library is not turned on for this role.", "Continue");
            return;
        }

        // A line with no readable media stops silently.
        var media = WebsiteFormMedia.Read(line.MediaJson);
        if (media.Count == 0)
        {
            return;
        }

        // Approved lines are only asked about the send. Pending ones are told the form will be
        // approved too.
        string question = line.AlreadyApproved
            ? "Send these pictures and videos to the inbox? They are not in the library until you add at least one tag and accept them. The person who sent the form is kept on each item."
            : "Approve this form and send its pictures and videos to the inbox? They are not in the library until you add at least one tag and accept them. The person who sent the form is kept on each item.";
        if (OwnedDialog.ShowMessage(this, question, "Media Library",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }

        // A pending form is approved before the import. If approval fails, nothing is imported and
        // the grid reloads.
        if (!line.AlreadyApproved)
        {
            var approved = line.IsPrayer
                ? PrineZoDatabase.Instance.SetPrayerApproval(line.Id, true)
                : PrineZoDatabase.Instance.SetWebsiteFormApproval(line.Id, true, UserContext.Current?.UserId ?? 0);
            if (!approved)
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"), "That request is no longer waiting.", "Continue");
                Reload();
                return;
            }

            if (line.IsPrayer)
            {
                PrineZoDatabase.Instance.SetWebsiteFormStatusForPrayer(line.Id, true);
            }
        }

        // Files are tagged with the submitter's name and email, and the return value is how many
        // reached the inbox.
        var imported = WebsiteFormMedia.Import(media, line.SubmitterName, line.Email);
        // The form is marked imported only when at least one file arrived and the line has a form
        // id, so prayer-only lines with no form are skipped.
        if (imported > 0 && line.WebsiteFormId > 0)
        {
            PrineZoDatabase.Instance.MarkWebsiteFormMediaImported(line.WebsiteFormId);
        }

        PrineZoMain.Instance.PromptForResponse("Media Library",
            imported == 0
                ? "Those files were not placed in the inbox."
                : "Sent " + imported.ToString(CultureInfo.InvariantCulture) + (imported == 1
                    ? " item to the inbox. Add at least one tag, then accept it."
                    : " items to the inbox. Add at least one tag, then accept them."),
            "Continue");
        Reload();
    }

    private void ShowDetailBox(bool show)
    {
        // The guard protects the row-style replacements below, which use indexes 0 and 1.
        _body.Visible = show;
        if (_layout.RowStyles.Count < 2)
        {
            return;
        }

        // Shown: grid 55 percent and body 45 percent. Hidden: grid 100 percent and body zero
        // height.
        _layout.RowStyles[0] = new RowStyle(SizeType.Percent, show ? 55f : 100f);
        _layout.RowStyles[1] = show
            ? new RowStyle(SizeType.Percent, 45f)
            : new RowStyle(SizeType.Absolute, 0f);
    }

    private void ShowBody(string text, string? flags, string? summary = null)
    {
        // ReadOnly is lifted while the text and colors are set and restored at the end.
        _body.ReadOnly = false;
        _body.DetectUrls = false;
        _body.Text = text ?? string.Empty;
        // The whole text is reset to the base colors first, so highlights from the previous line
        // do not remain.
        _body.SelectAll();
        _body.SelectionBackColor = _body.BackColor;
        _body.SelectionColor = _body.ForeColor;
        _body.Select(0, 0);

        // Highlights apply only when the line has flags.
        if (!string.IsNullOrWhiteSpace(flags))
        {
            foreach (var area in ApprovalQueueBody.Highlights(_body.Text, flags, summary))
            {
                // Areas that are empty or start outside the text are skipped.
                if (area.Length <= 0 || area.Start < 0 || area.Start >= _body.TextLength)
                {
                    continue;
                }

                // Areas running past the end are clipped: with 100 characters, start 90 and length
                // 20 give a span of 10.
                var span = Math.Min(area.Length, _body.TextLength - area.Start);
                _body.Select(area.Start, span);
                _body.SelectionBackColor = Color.FromArgb(254, 240, 138);
                _body.SelectionColor = RockTheme.Label;
            }
        }

        _body.Select(0, 0);
        // The caret goes back to the start before the box becomes read-only again.
        _body.ReadOnly = true;
    }

    /// <summary>
    /// Shows the amount and note controls for a benevolence row, disabled
    /// when the reviewer may not approve it.
    /// </summary>
    private void ShowBenevolenceActions(bool show, bool enabled, decimal amount)
    {
        _amountRow.Visible = show;
        // Row 2 auto-sizes to fit the amount row when shown, and has zero height when hidden.
        _layout.RowStyles[2] = show
            ? new RowStyle(SizeType.AutoSize)
            : new RowStyle(SizeType.Absolute, 0f);
        _amountLabel.Visible = show;
        _amount.Visible = show;
        _noteLabel.Visible = show;
        _note.Visible = show;
        _approveAmount.Visible = show;
        _declineNote.Visible = show;
        _askInfo.Visible = show;
        _approveAmount.Enabled = enabled;
        _declineNote.Enabled = enabled;
        _askInfo.Enabled = enabled;

        if (show)
        {
            // The amount uses the invariant format with two decimals, so 150 becomes "150.00". The
            // note is cleared for each benevolence line shown.
            _amount.Text = amount.ToString("0.00", CultureInfo.InvariantCulture);
            _note.Text = string.Empty;
        }
    }

    private void DecideSelected(string action)
    {
        // Only benevolence lines, and only for users with the benevolence approve right.
        var line = Selected();
        if (line == null || !line.IsBenevolence || !BenevolenceAccess.CanApprove())
        {
            return;
        }

        // Apply takes the original amount, the typed amount and note, the action word and the
        // summary. It returns a string resource key, empty when there is nothing to report.
        var notice = BenevolenceDecision.Apply(line.Id, line.Amount, _amount.Text, _note.Text, action, line.Summary);
        // A non-empty key is looked up and shown. The grid reloads in every case.
        if (notice.Length > 0)
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Overdue_QueueBenevolence, Strings.Get(notice), "Continue");
        }

        Reload();
    }

    /// <summary>The queue line's notes: what was asked for and recent help.</summary>
    private static string BenevolenceNotes(BenevolenceRequestEntry request)
    {
        // First line: kind label and requested amount in US dollars, for example "label —
        // $250.00", whatever the current culture.
        var parts = new List<string>
        {
            BenevolenceKind.Label(request.Kind) + " — "
                + request.AmountRequested.ToString("C", CultureInfo.GetCultureInfo("en-US"))
        };
        // The needed-by date uses a fixed month/day/year pattern.
        if (request.NeededOn.HasValue)
        {
            parts.Add(request.NeededOn.Value.ToString("M/d/yyyy", CultureInfo.InvariantCulture));
        }

        // History is looked up by the recipient's id and name and formatted as the last part.
        parts.Add(BenevolenceDecision.FormatEarlierHelp(
            PrineZoDatabase.Instance.ListBenevolenceHistory(request.RecipientPersonId, request.Name)));

        return string.Join("\r\n", parts);
    }

    /// <summary>The request's own notes followed by the queue line's notes.</summary>
    private static string BenevolenceDetail(BenevolenceRequestEntry request)
    {
        var notes = BenevolenceNotes(request);
        // A request with empty notes shows only the generated notes, without a leading blank line.
        return request.Notes.Length == 0 ? notes : request.Notes + "\r\n" + notes;
    }

    private QueueLine? Selected()
    {
        // A missing or non-integer Tag becomes -1.
        var index = _grid.CurrentRow?.Tag is int value ? value : -1;
        // Out-of-range indexes return null rather than throwing.
        return index >= 0 && index < _lines.Count ? _lines[index] : null;
    }

    private static string Describe(WebsiteFormQueueItem item)
    {
        var parts = new List<string>();
        // Only announcements get several lines. The other named kinds get one note each, and any
        // other kind returns an empty string.
        if (item.Kind == "Announcement")
        {
            if (item.EventOn.HasValue)
            {
                parts.Add(string.Format(Strings.Get("WebsiteApproval_DateLine"), item.EventOn.Value.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture)));
            }

            if (!string.IsNullOrWhiteSpace(item.FacilityName))
            {
                // A facility linked by id uses the linked wording, while a name alone uses the
                // plain place line.
                var place = item.FacilityId > 0
                    ? string.Format(Strings.Get("WebsiteApproval_PlaceLinked"), item.FacilityName)
                    : string.Format(Strings.Get("WebsiteApproval_PlaceLine"), item.FacilityName);
                parts.Add(place);
            }

            if (!string.IsNullOrWhiteSpace(item.CalendarEventId))
            {
                parts.Add(string.Format(Strings.Get("WebsiteApproval_CalendarLine"), item.CalendarEventId));
            }

            if (item.FacilityReservationId > 0)
            {
                parts.Add(string.Format(Strings.Get("WebsiteApproval_ReservationLine"), item.FacilityReservationId.ToString(CultureInfo.CurrentCulture)));
            }

            parts.Add(Strings.Get("WebsiteApproval_AnnouncementNote"));
        }
        else if (item.Kind == "Sermon")
        {
            parts.Add(Strings.Get("WebsiteApproval_SermonNote"));
        }
        else if (item.Kind == "Notification")
        {
            parts.Add(Strings.Get("WebsiteApproval_NotificationNote"));
        }
        else if (item.Kind == "Facility mail")
        {
            parts.Add(Strings.Get("WebsiteApproval_FacilityNote"));
        }
        else if (item.Kind == "Family info")
        {
            parts.Add(Strings.FamilyInfo_QueueNote);
        }
        else if (item.Kind == "Member sign-in")
        {
            parts.Add(Strings.Get("WebsiteApproval_MemberSignInNote"));
            var request = MemberSignInRequest.Parse(item.Body, item.SubmitterName, item.SubmitterEmail);
            // Adds whether the submitter confirmed their email, with the confirmation time when
            // they did.
            parts.Add(request.EmailConfirmed
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignIn_EmailConfirmed"), request.EmailConfirmedAt)
                : Strings.Get("MemberSignIn_EmailUnconfirmed"));
        }

        // Lines are joined with CRLF for the rich text box.
        return string.Join("\r\n", parts);
    }

    private bool FinishMemberSignIn(int formId)
    {
        var title = Strings.Get("WebsiteApproval_Form_Text");
        // A missing form is reported as no longer waiting.
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        if (item == null)
        {
            PrineZoMain.Instance.PromptForResponse(title, "That request is no longer waiting.", "Continue");
            return false;
        }

        // Name and request are read from the form body, falling back to the submitter fields.
        var request = MemberSignInRequest.Parse(item.Body, item.SubmitterName, item.SubmitterEmail);
        var name = RequestName(request);
        var matches = FindMemberSignInMatches(request);
        // An exact match skips the choice dialog. The invite goes to the request email once the
        // person is confirmed as a member.
        var exact = matches.FirstOrDefault(match => match.IsExact);
        if (exact != null)
        {
            if (!ConfirmMemberCategory(exact.Person, name))
            {
                return false;
            }

            return SendMemberSignInInvite(exact.Person.PersonId, name, request.Email, request.Language);
        }

        // Without the Members right, non-exact requests cannot be matched or added, so staff get
        // both messages and the request stays waiting.
        if (!UserContext.CanUpdate("Members"))
        {
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("WebsiteApproval_MemberSignInNoPerson"), name, request.Email)
                    + "\r\n\r\n" + Strings.Get("MemberSignInMatch_NoMembersPermission"),
                "Continue");
            return false;
        }

        // Staff choose an existing person, a new person, a new person in a household, or nothing.
        var choice = MemberSignInChoice.Ask(this, name, matches);
        switch (choice.Decision)
        {
            case MemberSignInDecision.UseExisting:
                var person = choice.Person;
                // A person with no name on record falls back to the requested name.
                var pickedName = (person.FirstName + " " + person.LastName).Trim();
                if (pickedName.Length == 0)
                {
                    pickedName = name;
                }

                if (!ConfirmMemberCategory(person, pickedName))
                {
                    return false;
                }

                // A null email means staff cancelled or the record update failed, so no invite is
                // sent.
                var email = ChooseInviteEmail(person, pickedName, request.Email);
                return email != null && SendMemberSignInInvite(person.PersonId, pickedName, email, request.Language);

            case MemberSignInDecision.AddNew:
            case MemberSignInDecision.AddToHousehold:
                // Household id 0 means a new person with no household.
                var householdId = choice.Decision == MemberSignInDecision.AddToHousehold ? choice.FamilyId : 0;
                // The People window saves the person later. The first callback then finishes the
                // sign-in, and the second runs if nothing was saved.
                var opened = PrineZo.Forms.FormPeople.ShowNewPersonFromRequest(
                    request.FirstName,
                    request.LastName,
                    request.Email,
                    request.Phone,
                    householdId,
                    personId => ContinueMemberSignIn(formId, personId, name),
                    () => PrineZoMain.Instance.PromptForResponse(
                        title,
                        string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignInMatch_NotSaved"), name),
                        "Continue"));
                if (!opened)
                {
                    PrineZoMain.Instance.PromptForResponse(
                        title,
                        string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignInMatch_PeopleNotOpened"), name),
                        "Continue");
                }

                // False in both cases, so ApproveAsync stops. The form stays pending until
                // ContinueMemberSignIn approves it.
                return false;

            // Any other decision leaves the request waiting and says so.
            default:
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignInMatch_StillWaiting"), name),
                    "Continue");
                return false;
        }
    }

    /// <summary>
    /// Sign-in invites only go to church members. A person who is not a member
    /// yet keeps their category unless a staff member confirms the change here;
    /// otherwise the request stays waiting.
    /// </summary>
    private static bool ConfirmMemberCategory(PeopleDatabase.Person person, string personName)
    {
        // Unknown people, with id 0 or below, and existing members pass without a prompt.
        if (person.PersonId <= 0 || MemberInviteDispatch.IsChurchMember(person.PersonId))
        {
            return true;
        }

        var title = Strings.Get("WebsiteApproval_Form_Text");
        var needed = string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("MemberSignInMatch_StillWaiting"),
            personName);

        // The current category label depends on whether the person is still marked Unconfirmed.
        var wasUnconfirmed = CanvassDatabase.Instance.IsUnconfirmed(person.PersonId);
        var currentLabel = Strings.Get(wasUnconfirmed ? "People_Unconfirmed" : "MemberSignInCategory_NotMember");

        // Without the Members right, the category cannot change and the request waits.
        if (!UserContext.CanUpdate("Members"))
        {
            SimpleFileLogger.LogInfo(
                $"Member sign-in: person {person.PersonId} is not a church member and the signed-in user cannot update Members, so the category was left alone.");
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.Get("MemberSignInCategory_NoPermission"),
                    personName,
                    currentLabel)
                    + "\r\n\r\n"
                    + needed,
                "Continue");
            return false;
        }

        var yes = Strings.Get("MemberSignInCategory_ButtonMakeMember_Text");
        var cancel = Strings.Get("MemberSignInMatch_Cancel");
        var prompt = string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("MemberSignInCategory_Ask"),
            personName,
            currentLabel);
        // The prompt returns the caption of the chosen button, so the answer is compared with the
        // yes caption.
        var answer = PrineZoMain.Instance.PromptForResponse(
            title,
            prompt,
            yes,
            false,
            "",
            cancel,
            false,
            "",
            true);

        if (answer != yes)
        {
            SimpleFileLogger.LogInfo(
                $"Member sign-in: staff kept the category for person {person.PersonId}; the request stays waiting.");
            PrineZoMain.Instance.PromptForResponse(title, needed, "Continue");
            return false;
        }

        try
        {
            var ok = false;
            // An existing member row is reactivated. Otherwise a new active row is added, and an
            // id above zero counts as success.
            var existing = PrineZo.Database.ChurchMembers.Instance.GetMemberByPersonId(person.PersonId);
            if (existing.HasValue)
            {
                var member = existing.Value;
                member.IsActive = true;
                ok = PrineZo.Database.ChurchMembers.Instance.UpdateMember(member);
            }
            else
            {
                ok = PrineZo.Database.ChurchMembers.Instance.AddMember(new PrineZo.Database.ChurchMembers.ChurchMember
                {
                    PersonId = person.PersonId,
                    FamilyId = person.FamilyId,
                    IsActive = true,
                    DateAdded = DateTime.Now
                }) > 0;
            }

            // A failed save leaves the category as it was and keeps the request waiting.
            if (!ok)
            {
                SimpleFileLogger.LogWarning(
                    $"Member sign-in: person {person.PersonId} could not be made a church member.");
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    Strings.Get("MemberSignInCategory_SaveFailed") + "\r\n\r\n" + needed,
                    "Continue");
                return false;
            }

            // A full church member is neither an Unconfirmed visitor nor a prospect.
            CanvassDatabase.Instance.SetUnconfirmed(person.PersonId, false);
            CanvassDatabase.Instance.SetProspectCategory(person.PersonId, false);
            SimpleFileLogger.LogInfo(
                $"Member sign-in: staff approved changing person {person.PersonId} from {(wasUnconfirmed ? "Unconfirmed" : "not a member")} to Member.");
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning(
                $"Member sign-in: person {person.PersonId} could not be made a church member.",
                ex);
            PrineZoMain.Instance.PromptForResponse(
                title,
                Strings.Get("MemberSignInCategory_SaveFailed") + "\r\n\r\n" + needed,
                "Continue");
            return false;
        }
    }

    private static string RequestName(MemberSignInRequest request)
    {
        // An empty first and last name fall back to a generic phrase.
        var name = (request.FirstName + " " + request.LastName).Trim();
        return name.Length == 0 ? Strings.MemberInvite_ThisPerson : name;
    }

    private static List<MemberSignInMatch> FindMemberSignInMatches(MemberSignInRequest request)
    {
        try
        {
            // Searches all people, passing false to GetAllPeople, for likely matches to the
            // request.
            var matches = MemberSignInMatches.Find(PeopleDatabase.Instance.GetAllPeople(false), request);
            var households = new Dictionary<int, string>();
            foreach (var match in matches)
            {
                var householdId = match.Person.FamilyId;
                if (householdId <= 0)
                {
                    continue;
                }

                // Household names are cached per family id. Three matches in one household cause
                // one lookup, and matches with no household keep their default name.
                if (!households.TryGetValue(householdId, out var householdName))
                {
                    householdName = FamilyDatabase.Instance.GetFamilyById(householdId).FamilyName ?? string.Empty;
                    households[householdId] = householdName;
                }

                match.HouseholdName = householdName;
            }

            return matches;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("People could not be searched for a website sign-in request.", ex);
            return new List<MemberSignInMatch>();
        }
    }

    private static string? ChooseInviteEmail(PeopleDatabase.Person person, string personName, string requestEmail)
    {
        var title = Strings.Get("WebsiteApproval_Form_Text");
        // Both addresses are trimmed, and null is treated as empty.
        var request = (requestEmail ?? string.Empty).Trim();
        var record = (person.Email ?? string.Empty).Trim();
        // An email on record that matches the request, ignoring case, is used without asking.
        if (record.Length > 0 && string.Equals(record, request, StringComparison.OrdinalIgnoreCase))
        {
            return record;
        }

        // The use-record button is offered only when the email on record passes the invite email
        // rules.
        var recordOk = MemberInviteRules.EmailOk(record);
        var useRequest = Strings.Get("MemberSignInEmail_ButtonUseRequest_Text");
        var useRecord = Strings.Get("MemberSignInEmail_ButtonUseRecord_Text");
        var cancel = Strings.Get("MemberSignInMatch_Cancel");
        var question = string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("MemberSignInEmail_Warning"),
            request.Length > 0 ? request : Strings.Get("MemberSignInEmail_None"),
            personName,
            record.Length > 0 ? record : Strings.Get("MemberSignInEmail_None"));
        // The prompt returns the caption of the pressed button. Without a usable record email,
        // only use-request and cancel are offered.
        var answer = recordOk
            ? PrineZoMain.Instance.PromptForResponse(title, question, useRequest, false, "", useRecord, false, cancel, true)
            : PrineZoMain.Instance.PromptForResponse(title, question, useRequest, false, "", cancel, false, "", true);

        // Choosing the record leaves the person's data untouched.
        if (recordOk && answer == useRecord)
        {
            SimpleFileLogger.LogInfo($"Member sign-in: staff chose to send the invite to the email on record for person {person.PersonId}.");
            return record;
        }

        // Any answer other than use-request cancels, and the request stays waiting.
        if (answer != useRequest)
        {
            SimpleFileLogger.LogInfo($"Member sign-in: staff cancelled the invite for person {person.PersonId} because the request email differs from the record.");
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignInMatch_StillWaiting"), personName),
                "Continue");
            return null;
        }

        SimpleFileLogger.LogInfo($"Member sign-in: staff chose to send the invite to the request email and update the record for person {person.PersonId}.");
        // Using the request email also writes it to the person's record. If that write fails, null
        // is returned and no invite is sent.
        return UpdateRecordEmail(person.PersonId, personName, request) ? request : null;
    }

    private static bool UpdateRecordEmail(int personId, string personName, string email)
    {
        var title = Strings.Get("WebsiteApproval_Form_Text");
        var needed = string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("MemberSignInMatch_StillWaiting"),
            personName);
        // Changing a person's email needs the Members right.
        if (!UserContext.CanUpdate("Members"))
        {
            SimpleFileLogger.LogInfo(
                $"Member sign-in: the email for person {personId} was not updated because the signed-in user cannot update Members.");
            PrineZoMain.Instance.PromptForResponse(
                title,
                Strings.Get("MemberSignInEmail_NoPermission")
                + "\r\n\r\n"
                + needed,
                "Continue");
            return false;
        }

        try
        {
            // Reloaded fresh before editing, passing true to GetPersonById.
            var person = PeopleDatabase.Instance.GetPersonById(personId, true);
            // A returned id different from the one asked for means the person was not found.
            if (person.PersonId != personId)
            {
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    Strings.Get("MemberSignInEmail_UpdateFailed")
                    + "\r\n\r\n"
                    + needed,
                    "Continue");
                return false;
            }

            // The new email is checked together with the cell phone already stored.
            if (!PersonValidator.TryValidateContact(person.CellPhone ?? string.Empty, email, out var reason))
            {
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    reason
                    + "\r\n\r\n"
                    + needed,
                    "Continue");
                return false;
            }

            // Only the email changes before the whole person is saved.
            person.Email = email;
            if (!PeopleDatabase.Instance.UpdatePerson(person))
            {
                SimpleFileLogger.LogWarning($"Member sign-in: the email for person {personId} could not be saved.");
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    Strings.Get("MemberSignInEmail_UpdateFailed")
                    + "\r\n\r\n"
                    + needed,
                    "Continue");
                return false;
            }

            SimpleFileLogger.LogInfo($"Member sign-in: the email for person {personId} was updated from the website request.");
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning($"Member sign-in: the email for person {personId} could not be saved.", ex);
            PrineZoMain.Instance.PromptForResponse(
                title,
                Strings.Get("MemberSignInEmail_UpdateFailed")
                + "\r\n\r\n"
                + needed,
                "Continue");
            return false;
        }
    }

    private static bool SendMemberSignInInvite(int personId, string name, string email, string language)
    {
        var title = Strings.Get("WebsiteApproval_Form_Text");
        // The temporary password is saved before the email is sent, so the mail holds a password
        // that already works.
        var password = MemberSignInMail.TemporaryPassword();
        var users = new UsersDatabase();
        // The sign-in record is written with an expiry computed from now.
        var write = users.IssueTemporaryWebsiteSignIn(
            personId,
            email,
            password,
            SignInPassword.ExpiresAt(DateTime.Now));
        // Nothing is emailed if the password could not be stored.
        if (!write.Saved)
        {
            SimpleFileLogger.LogWarning($"Member sign-in: a temporary password was not saved for person {personId}.");
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignIn_PasswordNotSaved"), name),
                "Continue");
            return false;
        }

        var minister = MinistryName();
        var website = WebsiteAddress();
        var (subject, text, html) = MemberSignInMail.Approved(language, minister, name, email, password, website);
        var sent = false;
        try
        {
            // An exception while sending counts the same as a failed send.
            sent = MemberInviteDispatch.Send(email.Trim(), subject, text, html);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A temporary member sign-in password could not be emailed.", ex);
        }

        // A failed send undoes the password write, so no unknown password stays active.
        if (!sent)
        {
            // A newly created user is deleted. An existing one gets its previous password stamp
            // back, but only if one was found. The result is only logged.
            var rolledBack = write.Created
                ? users.DeleteUser(write.UserId)
                : write.Previous.Found && users.RestoreSignInPasswordStamp(write.UserId, write.Previous);
            SimpleFileLogger.LogWarning($"Member sign-in: the temporary password email was not sent for person {personId}. Restored: {rolledBack}.");
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignIn_PasswordNotSent"), name, email),
                "Continue");
            return false;
        }

        SimpleFileLogger.LogInfo($"Member sign-in: a temporary password was emailed for person {personId}.");
        PrineZoMain.Instance.PromptForResponse(
            title,
            string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignIn_PasswordSent"), name, email),
            "Continue");
        return true;
    }

    private static string MinistryName()
    {
        try
        {
            // A blank display name, or a failed read, falls back to "your church".
            var name = ChurchTenantService.Instance.DisplayName;
            return string.IsNullOrWhiteSpace(name) ? "your church" : name.Trim();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The ministry name could not be read for a member sign-in email.", ex);
            return "your church";
        }
    }

    private static string WebsiteAddress()
    {
        try
        {
            // A null address, or a failed read, gives an empty string.
            return ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The church website address could not be read for a member sign-in email.", ex);
            return string.Empty;
        }
    }

    private static void EmailMemberSignInRejection(MemberSignInRequest request)
    {
        var title = Strings.Get("WebsiteApproval_Form_Text");
        var name = RequestName(request);
        // Null becomes empty and spaces are trimmed before checking.
        var email = (request.Email ?? string.Empty).Trim();
        // An address that fails the invite email rules gets no email, and staff are told it was
        // not sent.
        if (!MemberInviteRules.EmailOk(email))
        {
            SimpleFileLogger.LogWarning("Member sign-in rejection was not emailed because the request has no email address.");
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignIn_RejectedNotSent"), name, email),
                "Continue");
            return;
        }

        // The rejection mail uses the request's language and the ministry name.
        var (subject, text, html) = MemberSignInMail.Rejected(request.Language, MinistryName(), name);
        var sent = false;
        try
        {
            sent = MemberInviteDispatch.Send(email, subject, text, html);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A member sign-in rejection could not be emailed.", ex);
        }

        // Staff see a sent or not-sent message either way. Only the failure is logged.
        var message = sent ? "MemberSignIn_RejectedSent" : "MemberSignIn_RejectedNotSent";
        if (!sent)
        {
            SimpleFileLogger.LogWarning($"Member sign-in rejection email was not sent to {email}.");
        }

        PrineZoMain.Instance.PromptForResponse(
            title,
            string.Format(CultureInfo.CurrentCulture, Strings.Get(message), name, email),
            "Continue");
    }

    /// <summary>
    /// Static, because People calls it after saving, possibly after the queue window has closed. It
    /// finishes the sign-in for the new person and then approves the form.
    /// </summary>
    private static void ContinueMemberSignIn(int formId, int personId, string name)
    {
        var title = Strings.Get("WebsiteApproval_Form_Text");
        try
        {
            // Permission is checked again because time has passed since the approve click.
            if (!WebsiteFormCatalog.CurrentUserCanApprove("Member sign-in"))
            {
                return;
            }

            // The form must still be pending, compared without regard to case, or another reviewer
            // has decided it.
            var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
            if (item == null || !string.Equals(item.Status, "Pending", StringComparison.OrdinalIgnoreCase))
            {
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    "That request is no longer waiting.",
                    "Continue");
                return;
            }

            var request = MemberSignInRequest.Parse(item.Body, item.SubmitterName, item.SubmitterEmail);
            // The saved person is read back, passing false to GetPersonById, and a blank name
            // falls back to the requested one.
            var person = PeopleDatabase.Instance.GetPersonById(personId, false);
            var personName = (person.FirstName + " " + person.LastName).Trim();
            if (personName.Length == 0)
            {
                personName = name;
            }

            // A newly saved person must already be a church member. Otherwise the request stays
            // pending.
            if (!MemberInviteDispatch.IsChurchMember(personId))
            {
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("MemberSignInMatch_NotMemberYet"),
                        personName),
                    "Continue");
                return;
            }

            // The form is approved only after an invite was actually sent.
            var email = ChooseInviteEmail(person, personName, request.Email);
            if (email == null || !SendMemberSignInInvite(personId, personName, email, request.Language))
            {
                return;
            }

            if (!PrineZoDatabase.Instance.SetWebsiteFormApproval(formId, true, UserContext.Current?.UserId ?? 0))
            {
                PrineZoMain.Instance.PromptForResponse(title, "That request is no longer waiting.", "Continue");
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A Member sign-in request could not be finished after People saved the person.", ex);
            PrineZoMain.Instance.PromptForResponse(
                title,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberSignInMatch_StillWaiting"), name),
                "Continue");
        }
        finally
        {
            // Runs on every path so any open queue and the badge show the latest state.
            if (_open != null && !_open.IsDisposed)
            {
                _open.Reload();
            }

            PrineZoMain.Instance.RefreshApprovalQueueCount();
        }
    }

    /// <summary>Records the decision on a group join request and emails the result when it changed.</summary>
    private static bool FinishGroupJoin(int formId, bool approve)
    {
        // A missing form or an unreadable body fails before any decision is recorded.
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        if (item == null || !GroupJoinRules.TryParseMail(item.Body, out var draft))
        {
            return false;
        }

        // The decider's person id is passed, or 0 when no one is signed in.
        var outcome = NotificationsDatabase.Instance.DecideGroupJoin(
            draft.RequestId,
            draft.GroupId,
            draft.PersonId,
            approve,
            UserContext.Current?.PersonId ?? 0);
        // A decision that did not reach the request fails, so the form stays pending.
        if (!outcome.Reached)
        {
            return false;
        }

        // Mail goes out only when the decision changed something, preferring stored values over
        // the parsed draft.
        if (outcome.Changed)
        {
            var email = outcome.Email.Length > 0 ? outcome.Email : draft.Email;
            var groupName = outcome.GroupName.Length > 0 ? outcome.GroupName : draft.GroupName;
            GroupJoinMail.TrySend(email, GroupJoinRules.ResultSubject(approve), GroupJoinRules.ResultBody(approve, groupName));
        }

        return true;
    }

    /// <summary>
    /// Applies a family information change. When an added person may already
    /// exist, staff choose how to match first; cancelling leaves it waiting.
    /// </summary>
    private FamilyInfoOutcome FinishFamilyInfo(int formId, bool approve)
    {
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        if (item == null || !FamilyInfoRules.TryParseMail(item.Body, out var draft))
        {
            return FamilyInfoOutcome.Failed;
        }

        // The default plan inserts. Matching is asked only when approving a change that adds a
        // person.
        var plan = FamilyAddPlan.Insert();
        // Declines and changes that add nobody skip matching.
        if (approve && FamilyPersonMatch.AddsPerson(draft.Kind))
        {
            if (!PrineZoDatabase.Instance.TryFindFamilyPersonMatches(draft.First, draft.Preferred, draft.Last, draft.FamilyId, out var hits))
            {
                return FamilyInfoOutcome.Failed;
            }

            // A failed match search fails the whole request. An empty result keeps the insert
            // plan.
            if (hits.Count > 0)
            {
                var personName = (draft.First + " " + draft.Last).Trim();
                var decision = FormFamilyPersonMatch.Ask(this, personName, hits, draft.Kind, draft.Allergies, draft.Medical, out var chosenId);
                // Cancelling leaves the request waiting instead of failing it.
                if (decision == FamilyAddDecision.Cancel)
                {
                    return FamilyInfoOutcome.Waiting;
                }

                plan = FamilyPersonMatch.Plan(draft.Kind, hits, decision, chosenId);
            }
        }

        // The decision is applied with the chosen plan. A false result reports failure and nothing
        // is emailed.
        if (!PrineZoDatabase.Instance.FinishFamilyChange(draft, approve, plan))
        {
            return FamilyInfoOutcome.Failed;
        }

        // The reply says a child record changed only for approved kinds that change child records,
        // and only when an existing person was not reused.
        var childChanged = approve
            && FamilyPersonMatch.ChangesChildRecord(draft.Kind)
            && plan.Decision != FamilyAddDecision.UseExisting;
        // The family is emailed after every successful approve or decline.
        FamilyInfoMail.TrySend(draft.Email, FamilyInfoRules.ResultSubject(approve), FamilyInfoRules.ResultBody(approve, draft, childChanged));
        return FamilyInfoOutcome.Done;
    }

    /// <summary>Closes a family information request without applying it, emailing only when asked.</summary>
    private void CloseFamilyQuiet()
    {
        // Quiet close is disabled during a screen check, so sample rows write nothing.
        if (ScreenCheckSession.IsActive)
        {
            return;
        }

        var line = Selected();
        // Only pending "Family info" lines can be closed quietly.
        if (line == null || line.AlreadyApproved || line.PermissionKind != "Family info")
        {
            return;
        }

        if (!WebsiteFormCatalog.CurrentUserCanApprove(line.PermissionKind))
        {
            return;
        }

        var title = Strings.Get("WebsiteApproval_Form_Text");
        // Staff must confirm before the request is closed.
        if (OwnedDialog.ShowMessage(this, Strings.Get("FamilyInfo_CloseConfirm"), title,
                MessageBoxButtons.YesNo, MessageBoxIcon.None) != DialogResult.Yes)
        {
            return;
        }

        var item = PrineZoDatabase.Instance.GetWebsiteForm(line.Id);
        if (item == null || !FamilyInfoRules.TryParseMail(item.Body, out var draft))
        {
            PrineZoMain.Instance.PromptForResponse(title, Strings.FamilyInfo_Unreadable, "Continue");
            return;
        }

        var userId = UserContext.Current?.UserId ?? 0;
        // Closes the family request and its form together under the current user's id.
        if (!PrineZoDatabase.Instance.CloseFamilyInfoQuiet(draft.RequestId, line.Id, userId))
        {
            PrineZoMain.Instance.PromptForResponse(title, Strings.FamilyInfo_Unreadable, "Continue");
            return;
        }

        // A closing email is sent only when the strip's no-email option is cleared.
        if (!_familyClose.SendNoEmail)
        {
            FamilyInfoMail.TrySend(draft.Email, FamilyInfoRules.ClosedSubject(), FamilyInfoRules.ClosedBody(draft));
        }

        Reload();
        PrineZoMain.Instance?.RefreshApprovalQueueCount();
    }

    /// <summary>Records the decision on a volunteer signup and emails the result when it changed.</summary>
    private static bool FinishVolunteer(int formId, bool approve)
    {
        // A missing form or an unreadable signup body fails before the team is touched.
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        if (item == null || !VolunteerRules.TryParseSignup(item.Body, out var signup))
        {
            return false;
        }

        // The decider's user id is passed, or 0 when no one is signed in.
        var outcome = VolunteerDatabase.Instance.DecideSignup(
            signup.SignupId,
            signup.TeamId,
            signup.PersonId,
            approve,
            UserContext.Current?.UserId ?? 0);
        if (!outcome.Reached)
        {
            return false;
        }

        // Mail goes out only when the decision changed something, preferring stored email and team
        // name over the parsed signup.
        if (outcome.Changed)
        {
            var email = outcome.Email.Length > 0 ? outcome.Email : signup.Email;
            var teamName = outcome.TeamName.Length > 0 ? outcome.TeamName : signup.TeamName;
            VolunteerMail.TrySend(email, null, VolunteerRules.SignupSubject(approve), VolunteerRules.SignupBody(approve, teamName));
        }

        return true;
    }

    /// <summary>
    /// Makes the pastoral visit request a guest sent from the website. The staff member who approves
    /// it is the one to visit, so it waits in their queue and in Visitation until it is done.
    /// </summary>
    private static bool FinishVisitation(int formId)
    {
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        if (item == null)
        {
            return false;
        }

        // The person is found by the sender address taken from the submitter email. No match stops
        // approval with a message.
        var personId = PrineZoDatabase.Instance.FindPersonIdByEmail(VisitorWelcomeFormText.SenderEmail(item.SubmitterEmail));
        if (personId <= 0)
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Get("WebsiteApproval_Form_Text"),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("WebsiteApproval_VisitationNoPerson"), item.SubmitterEmail), "Continue");
            return false;
        }

        // The approving staff member becomes the visitor, or no one when no person id is known.
        var visitor = UserContext.Current?.PersonId ?? 0;
        // The same person is both requester and visited. The date is the submit date, or today
        // when that is unset. An id above zero means saved.
        return new VisitationRequestsDatabase().AddVisitationRequest(new VisitationRequestsDatabase.VisitationRequest
        {
            RequestorPersonId = personId,
            VisitedPersonId = personId,
            RequestedDate = item.SubmittedAt > DateTime.MinValue ? item.SubmittedAt.Date : DateTime.Today,
            Reason = item.Title,
            Comments = item.Body,
            VisitedByPersonId = visitor > 0 ? visitor : null,
        }) > 0;
    }

    /// <summary>Records the decision on a volunteer swap and emails the result when it changed.</summary>
    private static bool FinishVolunteerSwap(int formId, bool approve)
    {
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        if (item == null || !VolunteerRules.TryParseSwap(item.Body, out var swap))
        {
            return false;
        }

        // A swap decision needs only the swap id.
        var outcome = VolunteerDatabase.Instance.DecideSwap(swap.SwapId, approve);
        if (!outcome.Reached)
        {
            return false;
        }

        if (outcome.Changed)
        {
            var teamName = outcome.TeamName.Length > 0 ? outcome.TeamName : swap.TeamName;
            // A blank stored date falls back to the parsed service date in year-month-day form.
            var when = outcome.When.Length > 0
                ? outcome.When
                : swap.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The second address passed is the outcome's AcceptedEmail.
            VolunteerMail.TrySend(
                outcome.Email.Length > 0 ? outcome.Email : swap.Email,
                outcome.AcceptedEmail,
                VolunteerRules.SwapSubject(approve),
                VolunteerRules.SwapBody(approve, teamName, when));
        }

        return true;
    }

    /// <summary>
    /// Applies a staff decision to the local VBS registration row saved from
    /// the form, when the form body names one.
    /// </summary>
    private static void ApplyVbsDecision(int formId, string status)
    {
        var item = PrineZoDatabase.Instance.GetWebsiteForm(formId);
        // A missing form or a body with no saved id gives 0 or less, and nothing changes.
        var savedId = VbsRules.SavedIdFromBody(item?.Body);
        if (savedId <= 0)
        {
            return;
        }

        // The status word is "Approved" or "Declined", as passed by the approve and reject paths.
        PrineZoDatabase.Instance.SetVbsRegistrationStatus(savedId, status);
    }

    /// <summary>
    /// Opens the queue for a screen check, with or without a sample row.
    /// </summary>
    internal static Form OpenForScreenCheck(bool withRow)
    {
        // Session flags are set before the constructor, because its Reload reads them to choose
        // the sample.
        ScreenCheckSession.QueueHasRow = withRow;
        ScreenCheckSession.QueueFamilyInfo = false;
        return new FormWebsiteApproval(benevolenceOnly: false);
    }

    /// <summary>Family information row so full-size screens show Close data.</summary>
    internal static Form OpenFamilyInfoForScreenCheck()
    {
        // Same as above, but asks for the family information sample so the close strip shows.
        ScreenCheckSession.QueueHasRow = true;
        ScreenCheckSession.QueueFamilyInfo = true;
        return new FormWebsiteApproval(benevolenceOnly: false);
    }

    /// <summary>
    /// Fills the queue with fictional sample rows for a screen check, without
    /// reading the database.
    /// </summary>
    private void ShowScreenCheckQueue()
    {
        // Both lists are cleared, and an empty snooze set means the sample line is never hidden.
        _lines.Clear();
        _grid.Rows.Clear();
        _heldKeys = new HashSet<string>(StringComparer.Ordinal);

        // The family-info sample takes priority over the prayer sample. With no row asked for, the
        // grid stays empty.
        if (ScreenCheckSession.QueueHasRow && ScreenCheckSession.QueueFamilyInfo)
        {
            AddLine(new QueueLine
            {
                Id = 42,
                Kind = "Family info",
                PermissionKind = "Family info",
                From = "Ada Nguyen",
                Summary = "Ada Nguyen",
                Body = "Kind: AddAdult\r\nThis is fictional sample text for the screen check.",
                Detail = "This is fictional sample text for the screen check. It is not a real family request.",
                Email = "ada.nguyen@example.com"
            });
        }
        else if (ScreenCheckSession.QueueHasRow)
        {
            AddLine(new QueueLine
            {
                IsPrayer = true,
                Id = 41,
                Kind = "Prayer request",
                PermissionKind = "Prayer",
                From = "Ada Okonkwo",
                Summary = "A sample prayer for a safe week",
                Body = "This is fictional sample text for the screen check. It is not a real prayer request.",
                Detail = "This is fictional sample text for the screen check. It is not a real prayer request.",
                Email = "ada.okonkwo@example.com",
                Phone = "(404) 555-0148"
            });
        }

        // Same empty-or-grid swap as a normal reload.
        _empty.Visible = _lines.Count == 0;
        _grid.Visible = _lines.Count > 0;

        // Selection may fail before the window loads, so it is tried now and again on Load. The
        // hook is attached once.
        if (!_screenCheckLoadHooked)
        {
            _screenCheckLoadHooked = true;
            Load += delegate { FinishScreenCheckSelection(); };
        }

        // An early failure is only logged. The Load hook tries again.
        try
        {
            FinishScreenCheckSelection();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The screen check could not select the sample queue row yet.", ex);
        }
    }

    /// <summary>Shows the sample and enables every button the shared user may use.</summary>
    private void FinishScreenCheckSelection()
    {
        if (!ScreenCheckSession.IsActive)
        {
            return;
        }

        // Selects the sample row when the grid has one, ignoring an InvalidOperationException the
        // grid may raise.
        if (ScreenCheckSession.QueueHasRow && _grid.Rows.Count > 0 && _grid.Columns.Count > 0)
        {
            try
            {
                _grid.ClearSelection();
                _grid.Rows[0].Selected = true;
                _grid.CurrentCell = _grid.Rows[0].Cells[0];
            }
            catch (InvalidOperationException)
            {
            }
        }

        // ShowSelected sets the normal states first. The forced enables below then override them.
        ShowSelected();

        // With no sample row there is nothing to enable.
        if (!ScreenCheckSession.QueueHasRow)
        {
            return;
        }

        // Buttons are forced on so screen captures show them enabled, whatever the shared user's
        // rights.
        _approve.Enabled = true;
        _reject.Enabled = true;
        _done.Enabled = true;
        _snooze.Enabled = true;
        _openRecord.Enabled = true;

        // The family sample also shows the close strip enabled, with no email selected.
        if (ScreenCheckSession.QueueFamilyInfo)
        {
            _familyClose.Visible = true;
            _familyClose.CloseEnabled = true;
            _familyClose.SendNoEmail = true;
        }
    }
}
