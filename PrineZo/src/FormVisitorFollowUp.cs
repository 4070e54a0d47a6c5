/*
 * Shows the visitor follow-ups that still need a call, text or email, and lets staff snooze,
 * assign, mark done, remove or contact each one. The Shown event runs LoadAll, which fills the
 * staff picker and then LoadList. LoadList rebuilds the row panels from the database, or from
 * in-memory sample lists in sample mode, and keeps the selection by FollowUpId. ShowSelected then
 * fills the detail panes and applies the per-row grants. Each action reads Selected(), checks
 * VisitorFollowUpAccess.CanAct, saves, and calls LoadList again. Phone links set a pending
 * question that the Activated event asks when the window gets focus back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Visitors who are waiting on a call, text or email from the church staff.</summary>
public class FormVisitorFollowUp : Form
{
    /// <summary>
    /// Kept as fields so PaintSnooze can highlight the button that matches the selected row's
    /// snooze kind.
    /// </summary>
    private readonly RockPillButton _snooze1;
    private readonly RockPillButton _snooze3;
    private readonly RockPillButton _snoozeDate;
    private readonly RockPillButton _remove;
    private readonly RockPillButton _createTask;
    /// <summary>
    /// When true, every grant is given, nothing reaches the database, and changes go to _sampleRows
    /// and _sampleHistory instead.
    /// </summary>
    private readonly bool _sample;
    private readonly VisitorFollowUpGrants _grants;
    /// <summary>
    /// Counts only the real active users added to the picker; it stays 0 when the pastor fallback
    /// is used, and VisitorFollowUpPlan.Plan reads it to tell the two cases apart.
    /// </summary>
    private int _staffCount;
    /// <summary>
    /// FollowUpId of the selected row; 0 means nothing is selected, because Find treats any id of 0
    /// or less as no row.
    /// </summary>
    private int _selectedId;
    /// <summary>
    /// Set by BeginReach after a tel: or sms: link opened, and used once by AskPending to ask
    /// whether the visitor was reached.
    /// </summary>
    private bool _pendingReach;
    private int _pendingId;

    private readonly Panel _peopleHeader = new Panel();
    private readonly Panel _people = new Panel();
    private readonly ListView _timeline = new ListView();
    private readonly Label _callLine = new Label();
    private readonly Label _thoughtsLabel = new Label();
    private readonly TextBox _thoughts = new TextBox();
    private readonly Label _viewOnly = new Label();
    private readonly Label _snoozeStatus = new Label();
    private readonly Label _assignStatus = new Label();
    private readonly Label _doneStatus = new Label();
    private readonly TextBox _note = new TextBox();
    private readonly DateTimePicker _until = new DateTimePicker();
    private readonly ComboBox _staff = new ComboBox();
    private readonly RockToggle _includeDone = new RockToggle();
    /// <summary>
    /// The rows on screen right now, rebuilt on every LoadList.
    /// </summary>
    private readonly List<VisitorFollowUpItem> _rows = new List<VisitorFollowUpItem>();
    /// <summary>
    /// Source rows for sample mode; LoadList filters them by status, and Find also searches them.
    /// </summary>
    private readonly List<VisitorFollowUpItem> _sampleRows = new List<VisitorFollowUpItem>();
    /// <summary>
    /// Newest entry first, because RememberSample inserts at index 0; LatestAttempt depends on that
    /// order.
    /// </summary>
    private readonly List<VisitorFollowUpHistoryRow> _sampleHistory = new List<VisitorFollowUpHistoryRow>();
    /// <summary>
    /// Snooze, assign and mark buttons that ApplyRowAccess enables or disables together.
    /// </summary>
    private readonly List<RockPillButton> _actions = new List<RockPillButton>();
    /// <summary>
    /// Filled only when no active staff user was loaded, as the fallback assignee.
    /// </summary>
    private string _pastorName = string.Empty;
    private string _pendingChannel = string.Empty;
    /// <summary>
    /// Column widths in pixels; only the phone width is recomputed, on each LoadList, from the
    /// phone numbers with 180 and 240 passed to VisitorFollowUpPlan.ColumnWidth.
    /// </summary>
    private int _nameWidth = 140;
    private int _phoneWidth = 180;
    private int _callWidth = 88;
    private int _assignedWidth = 110;
    private int _snoozeWidth = 150;

    /// <summary>Open the list for the signed in staff person, if they may see it.</summary>
    /// <param name="owner">The window that owns the dialog.</param>
    public static void ShowForStaff(Form owner)
    {
        // Permission is checked before the form is built, so a denied user never triggers the
        // database loads.
        if (!VisitorWelcomeService.CurrentUserCanViewFollowUp())
        {
            PrineZoMain.Instance.PromptForResponse(Strings.Get("VisitorFollowUp_DeniedTitle"), Strings.Get("VisitorFollowUp_DeniedBody"), "OK", false, "", "", false, "", false);
            return;
        }

        // The using block disposes the form once the modal dialog returns, and the launchers are
        // told of changes only after it closes.
        using (var form = new FormVisitorFollowUp(false))
        {
            OwnedDialog.Show(owner, form);
            VisitorWelcomeLaunchers.NotifyChanged();
        }
    }

    /// <summary>Open the window with a sample visitor, for screenshots.</summary>
    /// <param name="owner">The window that owns the sample.</param>
    public static void ShowSample(Form owner)
    {
        // The sample form goes to ScreenshotSampleWindow.Show rather than being disposed here.
        ScreenshotSampleWindow.Show(new FormVisitorFollowUp(true), owner);
    }

    /// <summary>Build the window.</summary>
    /// <param name="sample">Show made-up data and save nothing.</param>
    public FormVisitorFollowUp(bool sample)
    {
        LorleVelToolTips.Set(_timeline, "VisitorFollowUp_Timeline_ToolTip", false);
        LorleVelToolTips.Set(_thoughts, "VisitorFollowUp_Thoughts_ToolTip", false);
        LorleVelToolTips.Set(_note, "VisitorFollowUp_Note_ToolTip", false);
        LorleVelToolTips.Set(_until, "VisitorFollowUp_Until_ToolTip", false);
        LorleVelToolTips.Set(_staff, "VisitorFollowUp_ComboAssignStaff_ToolTip", false);
        LorleVelToolTips.Set(_includeDone, "VisitorFollowUp_ToggleIncludeDone_ToolTip", false);
        _sample = sample;
        // Sample mode gets every grant so all buttons can be shown enabled; otherwise the grants
        // of the signed-in user are read once, here, and used for the life of the window.
        _grants = sample ? VisitorFollowUpGrants.All : VisitorWelcomeService.CurrentFollowUpGrants();
        Text = Strings.Get("VisitorFollowUp_Form_Text");
        Name = "FormVisitorFollowUp";
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(1400, 900);
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 11f);

        var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
        header.Controls.Add(new Label
        {
            Text = Strings.Get("VisitorFollowUp_Title"),
            ForeColor = RockTheme.HeaderText,
            Font = new Font("Segoe UI Semibold", 18f),
            AutoSize = false,
            Bounds = new Rectangle(20, 14, 1100, 36),
            TextAlign = ContentAlignment.MiddleLeft
        });

        var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
        _viewOnly.Text = Strings.Get("VisitorFollowUp_ViewOnly");
        _viewOnly.ForeColor = RockTheme.HeaderText;
        _viewOnly.BackColor = RockTheme.Header;
        _viewOnly.Font = new Font("Segoe UI Semibold", 14f);
        _viewOnly.Bounds = new Rectangle(16, 12, 240, 48);
        _viewOnly.TextAlign = ContentAlignment.MiddleLeft;
        _viewOnly.Visible = false;

        // Bottom buttons are placed right to left from the client width: close at 1400-16-140 =
        // 1244, help at 1244-12-140 = 1092, remove at 1092-12-300 = 780.
        var closeLeft = ClientSize.Width - 16 - 140;
        var helpLeft = closeLeft - 12 - 140;
        var removeLeft = helpLeft - 12 - 300;

        _remove = MakeButton("ButtonRemoveFollowUp", Strings.Get("VisitorFollowUp_Remove"), "VisitorFollowUp_Remove_ToolTip", (_, _) => RemoveSelected());
        _remove.Bounds = new Rectangle(removeLeft, 12, 300, 48);

        _createTask = MakeButton("ButtonCreateFollowUpTask", Strings.Get("FollowUpTasks_CreateFromVisitor"), "FollowUpTasks_CreateFromVisitor_ToolTip", (_, _) => CreateFollowUpTask());
        // Sits just right of the view-only label, which ends at x 256, leaving a 12 pixel gap.
        _createTask.Bounds = new Rectangle(268, 12, 300, 48);
        // Visibility is fixed here; ApplyRowAccess later enables the button per row, depending on
        // whether the row has a PersonId.
        _createTask.Visible = _sample || FollowUpTaskApp.CanManage();

        var help = MakeButton("ButtonHelpFollowUp", Strings.Get("VisitorFollowUp_Help"), "VisitorFollowUp_Help_ToolTip", (_, _) => ShowHelp());
        help.IsDanger = true;
        help.ForeColor = RockTheme.Danger;
        help.Bounds = new Rectangle(helpLeft, 12, 140, 48);

        var close = MakeButton("ButtonCloseFollowUp", Strings.Get("VisitorFollowUp_Close"), "VisitorFollowUp_Close_ToolTip", (_, _) => Close());
        close.Bounds = new Rectangle(closeLeft, 12, 140, 48);

        bottom.Controls.Add(_viewOnly);
        bottom.Controls.Add(_createTask);
        bottom.Controls.Add(_remove);
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);

        var body = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };

        _includeDone.Name = "ToggleIncludeDone";
        _includeDone.Text = Strings.Get("VisitorFollowUp_IncludeDone");
        _includeDone.Font = new Font("Segoe UI Semibold", 16f);
        _includeDone.Bounds = new Rectangle(16, 8, 800, 56);
        // Toggling the switch reloads the list, and LoadList keeps the current selection if that
        // row is still present.
        _includeDone.CheckedChanged += (_, _) => LoadList();

        _peopleHeader.Name = "PanelFollowUpHeader";
        _peopleHeader.BackColor = RockTheme.Card;
        _peopleHeader.Bounds = new Rectangle(16, 72, 804, 32);

        _people.Name = "PanelFollowUpPeople";
        _people.AutoScroll = true;
        _people.BackColor = RockTheme.Card;
        _people.Bounds = new Rectangle(16, 104, 804, 358);

        _callLine.Bounds = new Rectangle(16, 470, 804, 40);
        _callLine.AutoSize = false;
        _callLine.TextAlign = ContentAlignment.MiddleLeft;

        _thoughtsLabel.Name = "LabelVisitorThoughts";
        _thoughtsLabel.Text = Strings.Get("VisitorFollowUp_ThoughtsLabel");
        _thoughtsLabel.AutoSize = false;
        _thoughtsLabel.TextAlign = ContentAlignment.MiddleLeft;
        _thoughtsLabel.ForeColor = RockTheme.Label;
        _thoughtsLabel.Bounds = new Rectangle(16, 512, 804, 22);

        _thoughts.Name = "TextVisitorThoughts";
        _thoughts.Multiline = true;
        _thoughts.ReadOnly = true;
        _thoughts.WordWrap = true;
        _thoughts.ScrollBars = ScrollBars.Vertical;
        _thoughts.BorderStyle = BorderStyle.FixedSingle;
        _thoughts.BackColor = Color.White;
        _thoughts.ForeColor = RockTheme.Label;
        _thoughts.Font = new Font("Segoe UI", 12f);
        _thoughts.Bounds = new Rectangle(16, 536, 804, 68);

        _timeline.View = View.Details;
        _timeline.FullRowSelect = true;
        _timeline.GridLines = false;
        _timeline.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        _timeline.Bounds = new Rectangle(16, 608, 804, 144);
        _timeline.Columns.Add(Strings.Get("VisitorWelcome_ColWhen"), 150);
        _timeline.Columns.Add(Strings.Get("VisitorWelcome_ColChannel"), 110);
        _timeline.Columns.Add(Strings.Get("VisitorWelcome_ColStep"), 70);
        _timeline.Columns.Add(Strings.Get("VisitorWelcome_ColStatus"), 110);
        _timeline.Columns.Add(Strings.Get("VisitorWelcome_Subject"), 340);

        var snoozeCard = new RockCardPanel { Name = "GroupSnooze", Title = Strings.Get("VisitorFollowUp_SnoozeTitle"), CompactTitle = true, Bounds = new Rectangle(836, 8, 548, 216) };
        _snoozeStatus.Name = "LabelSnoozeStatus";
        _snoozeStatus.AutoSize = false;
        _snoozeStatus.Font = new Font("Segoe UI Semibold", 12f);
        _snoozeStatus.ForeColor = RockTheme.Label;
        _snoozeStatus.TextAlign = ContentAlignment.MiddleLeft;
        _snoozeStatus.Bounds = new Rectangle(16, 40, 516, 36);

        // DateTime.Now is read when the button is clicked, not when it is built; the kind strings
        // "1day", "3day" and "date" are the same ones PaintSnooze matches when it highlights a
        // button.
        _snooze1 = MakeButton("ButtonSnooze1", Strings.Get("VisitorFollowUp_Snooze1"), "VisitorFollowUp_Snooze1_ToolTip", (_, _) => Snooze(DateTime.Now.AddDays(1d), "1day"));
        _snooze1.Bounds = new Rectangle(16, 88, 250, 44);
        _snooze3 = MakeButton("ButtonSnooze3", Strings.Get("VisitorFollowUp_Snooze3"), "VisitorFollowUp_Snooze3_ToolTip", (_, _) => Snooze(DateTime.Now.AddDays(3d), "3day"));
        _snooze3.Bounds = new Rectangle(282, 88, 250, 44);
        _until.Format = DateTimePickerFormat.Short;
        _until.Bounds = new Rectangle(16, 152, 190, 32);
        // SnoozeDate turns the picker's day into a time, 09:00 or, if that has already passed,
        // 23:59.
        _snoozeDate = MakeButton("ButtonSnoozeDate", Strings.Get("VisitorFollowUp_SnoozeDate"), "VisitorFollowUp_SnoozeDate_ToolTip", (_, _) => Snooze(SnoozeDate(), "date"));
        _snoozeDate.Bounds = new Rectangle(220, 148, 312, 44);

        snoozeCard.Controls.Add(_snoozeStatus);
        snoozeCard.Controls.Add(_snooze1);
        snoozeCard.Controls.Add(_snooze3);
        snoozeCard.Controls.Add(_until);
        snoozeCard.Controls.Add(_snoozeDate);
        // Collected here so ApplyRowAccess can enable or disable them together.
        _actions.Add(_snooze1);
        _actions.Add(_snooze3);
        _actions.Add(_snoozeDate);

        var assignCard = new RockCardPanel { Name = "GroupAssign", Title = Strings.Get("VisitorFollowUp_AssignTitle"), CompactTitle = true, Bounds = new Rectangle(836, 236, 548, 196) };
        _assignStatus.Name = "LabelAssignStatus";
        _assignStatus.AutoSize = false;
        _assignStatus.Font = new Font("Segoe UI Semibold", 12f);
        _assignStatus.ForeColor = RockTheme.Label;
        _assignStatus.TextAlign = ContentAlignment.MiddleLeft;
        _assignStatus.Bounds = new Rectangle(16, 40, 516, 36);
        _staff.Name = "ComboAssignStaff";
        _staff.DropDownStyle = ComboBoxStyle.DropDownList;
        _staff.Bounds = new Rectangle(16, 88, 516, 32);
        var assign = MakeButton("ButtonAssignStaff", Strings.Get("VisitorFollowUp_Assign"), "VisitorFollowUp_Assign_ToolTip", (_, _) => Assign());
        assign.Bounds = new Rectangle(16, 136, 516, 44);
        assignCard.Controls.Add(_assignStatus);
        assignCard.Controls.Add(_staff);
        assignCard.Controls.Add(assign);
        _actions.Add(assign);

        var markCard = new RockCardPanel { Name = "GroupMark", Title = Strings.Get("VisitorFollowUp_MarkTitle"), CompactTitle = true, Bounds = new Rectangle(836, 444, 548, 156) };
        _doneStatus.Name = "LabelDoneStatus";
        _doneStatus.AutoSize = false;
        _doneStatus.Font = new Font("Segoe UI Semibold", 12f);
        _doneStatus.ForeColor = RockTheme.Label;
        _doneStatus.TextAlign = ContentAlignment.MiddleLeft;
        _doneStatus.Bounds = new Rectangle(16, 40, 516, 36);
        // The manual mark passes a null channel, so MarkDone uses the channel of the latest
        // attempt instead.
        var mark = MakeButton("ButtonMarkFollowUp", Strings.Get("VisitorFollowUp_Mark"), "VisitorFollowUp_Mark_ToolTip", (_, _) => MarkDone(null));
        mark.Bounds = new Rectangle(16, 88, 516, 44);
        markCard.Controls.Add(_doneStatus);
        markCard.Controls.Add(mark);
        _actions.Add(mark);

        var noteLabel = new Label { Text = Strings.Get("VisitorFollowUp_NoteLabel"), Bounds = new Rectangle(852, 612, 516, 24), ForeColor = RockTheme.Label };
        _note.Bounds = new Rectangle(852, 638, 516, 52);
        _note.Multiline = true;
        var noAutoCall = new Label { Text = Strings.Get("VisitorFollowUp_NoAutoCall"), Bounds = new Rectangle(852, 696, 516, 56), ForeColor = RockTheme.Label };

        body.Controls.Add(_includeDone);
        body.Controls.Add(_peopleHeader);
        body.Controls.Add(_people);
        body.Controls.Add(_callLine);
        body.Controls.Add(_thoughtsLabel);
        body.Controls.Add(_thoughts);
        body.Controls.Add(_timeline);
        body.Controls.Add(snoozeCard);
        body.Controls.Add(assignCard);
        body.Controls.Add(markCard);
        body.Controls.Add(noteLabel);
        body.Controls.Add(_note);
        body.Controls.Add(noAutoCall);

        // The Fill body is added before the docked bars, so the header and bottom bar are laid out
        // first and the body takes only the space left between them.
        Controls.Add(body);
        Controls.Add(bottom);
        Controls.Add(header);
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // When the window regains focus after a phone or text app opened, this asks the pending
        // question about reaching the visitor.
        Activated += (_, _) => AskPending();
        // Data loads only once the window is shown, not in the constructor.
        Shown += (_, _) => LoadAll();
        // Starts with no snooze button highlighted.
        PaintSnooze(string.Empty);
    }

    private void ShowHelp()
    {
        FormGeneralHelp.Show(this, Strings.Get("VisitorFollowUp_Help"), Strings.Get("VisitorFollowUp_HelpBody"), "Visitors", null, null);
    }

    private void LoadAll()
    {
        // The sample guest is added only once, so a second Shown event does not add it again.
        if (_sample && _sampleRows.Count == 0)
        {
            _sampleRows.Add(SampleGuest());
        }

        LoadStaff();
        LoadList();
    }

    /// <summary>
    /// Uses FollowUpId 1 because Find treats ids of 0 or less as no row.
    /// </summary>
    private static VisitorFollowUpItem SampleGuest()
    {
        return new VisitorFollowUpItem
        {
            FollowUpId = 1,
            PersonId = 1,
            Status = "snoozed",
            FirstName = "Ada",
            LastName = "Brooks",
            Phone = "(555) 201-0148",
            Email = "ada@example.com",
            CallOptIn = true,
            TextOptIn = true,
            EmailOptIn = true,
            AssignedName = "Pastor Lee",
            AssignedUserId = 1,
            SnoozeUntil = new DateTime(2026, 10, 15, 9, 0, 0),
            SnoozeKind = "date",
            CreatedAt = DateTime.Today,
            Source = "visitor_checkin",
            CallNote = "Asked about the service time.",
            Thoughts = "Glad to be here."
        };
    }

    private void LoadStaff()
    {
        // Clears the staff picker and its counters so each call starts fresh.
        _staff.Items.Clear();
        _staffCount = 0;
        _pastorName = string.Empty;
        if (_sample)
        {
            // Sample mode offers one made-up staff choice and counts it as real staff.
            _staff.Items.Add(new StaffChoice(1, "Pastor Lee"));
            _staff.SelectedIndex = 0;
            _staffCount = 1;
            return;
        }

        try
        {
            foreach (var user in new UsersDatabase().GetAllUsers())
            {
                // Only active users with a non-blank username are offered, and names are trimmed
                // before they are shown.
                if (user.IsActive && !string.IsNullOrWhiteSpace(user.Username))
                {
                    _staff.Items.Add(new StaffChoice(user.UserId, user.Username.Trim()));
                    _staffCount++;
                }
            }
        }
        catch (Exception err)
        {
            // On failure the error is logged and _staffCount stays where it was, which is 0 if
            // nothing loaded, so the pastor fallback below still runs.
            SimpleFileLogger.LogError("Visitor follow-up staff could not be loaded.", err);
        }

        // With no staff user, the pastor is offered as the only choice, with a null UserId; if no
        // pastor is found either, the picker stays empty.
        if (_staffCount == 0)
        {
            _pastorName = LookupPastor();
            if (_pastorName.Length > 0)
            {
                _staff.Items.Add(new StaffChoice(null, _pastorName));
                _staff.SelectedIndex = 0;
            }

            return;
        }

        // Selects the first staff user so Assign has a choice without extra clicks.
        if (_staff.Items.Count > 0)
        {
            _staff.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Tries the church's senior pastor name first, then the first entry marked as pastor on the
    /// follow-up recipient list. An error from either source is logged and that source is skipped.
    /// Returns an empty string when neither gives a name.
    /// </summary>
    private static string LookupPastor()
    {
        try
        {
            var name = ChurchTenantService.Instance.SeniorPastorName;
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name.Trim();
            }
        }
        catch (Exception err)
        {
            SimpleFileLogger.LogError("The senior pastor name could not be read.", err);
        }

        try
        {
            foreach (var recipient in PrineZoDatabase.Instance.ListVisitorFollowUpRecipients())
            {
                if (recipient.IsPastor && !string.IsNullOrWhiteSpace(recipient.DisplayName))
                {
                    return recipient.DisplayName.Trim();
                }
            }
        }
        catch (Exception err)
        {
            SimpleFileLogger.LogError("The pastor on the follow-up notice list could not be read.", err);
        }

        return string.Empty;
    }

    private void LoadList()
    {
        // Remembers the selected id so the same person stays selected after the panels are
        // rebuilt.
        var keep = _selectedId;
        _rows.Clear();
        if (_sample)
        {
            foreach (var row in _sampleRows)
            {
                // In sample mode, closed rows are filtered here; for real data the toggle is
                // passed to the database query instead.
                if (_includeDone.Checked || VisitorFollowUpPlan.IsOpen(row.Status))
                {
                    _rows.Add(row);
                }
            }
        }
        else
        {
            _rows.AddRange(PrineZoDatabase.Instance.ListVisitorFollowUps(_includeDone.Checked));
        }

        _phoneWidth = VisitorFollowUpPlan.ColumnWidth(_rows.Select(row => row.Phone), Font, 180, 240);
        // Header and rows are rebuilt from scratch because the phone column width can change
        // between loads.
        ClearPeople();
        AddHeader();
        foreach (var row in _rows)
        {
            AddPersonRow(row);
        }

        if (_rows.Count == 0)
        {
            _selectedId = 0;
            ShowSelected();
            return;
        }

        // If the old selection is no longer listed, for example a row just marked done while done
        // rows are hidden, the first row is selected instead.
        var kept = _rows.FirstOrDefault(row => row.FollowUpId == keep);
        _selectedId = kept != null ? kept.FollowUpId : _rows[0].FollowUpId;
        ShowSelected();
    }

    private void ClearPeople()
    {
        ClearPanel(_peopleHeader);
        ClearPanel(_people);
    }

    /// <summary>
    /// Removes and disposes children one at a time from index 0, because Controls.Clear would
    /// detach them without disposing them.
    /// </summary>
    private static void ClearPanel(Control panel)
    {
        while (panel.Controls.Count > 0)
        {
            var child = panel.Controls[0];
            panel.Controls.Remove(child);
            child.Dispose();
        }
    }

    private void AddHeader()
    {
        // Header cells use the same x offsets as the row cells; with the default widths they start
        // at 8, 148, 328, 416 and 526.
        var row = new Panel { Bounds = new Rectangle(0, 0, RowWidth(), 32), BackColor = RockTheme.Card };
        AddCell(row, Strings.Get("VisitorFollowUp_ColName"), 8, _nameWidth, true, 0);
        AddCell(row, Strings.Get("VisitorFollowUp_ColPhone"), 8 + _nameWidth, _phoneWidth, true, 0);
        AddCell(row, Strings.Get("VisitorFollowUp_ColCall"), 8 + _nameWidth + _phoneWidth, _callWidth, true, 0);
        AddCell(row, Strings.Get("VisitorFollowUp_ColAssigned"), 8 + _nameWidth + _phoneWidth + _callWidth, _assignedWidth, true, 0);
        AddCell(row, Strings.Get("VisitorFollowUp_ColSnooze"), 8 + _nameWidth + _phoneWidth + _callWidth + _assignedWidth, _snoozeWidth, true, 0);
        _peopleHeader.Controls.Add(row);
    }

    private void AddPersonRow(VisitorFollowUpItem row)
    {
        // Rows are stacked 48 pixels apart using the number already added, so the third row sits
        // at y 96; the header lives in a separate panel, so it does not shift them.
        var top = _people.Controls.Count * 48;
        // When the row cannot be acted on, the contact icons are still drawn but disabled.
        var canAct = VisitorFollowUpAccess.CanAct(_grants, row.Source);
        var panel = new Panel { Bounds = new Rectangle(0, top, RowWidth(), 48), Tag = row, Cursor = Cursors.Hand };
        // Clicking the panel background or any cell selects this row.
        panel.Click += (_, _) => Choose(row.FollowUpId);

        var name = PersonName(row);
        AddCell(panel, name, 8, _nameWidth, false, row.FollowUpId);
        var phone = AddCell(panel, row.Phone ?? string.Empty, 8 + _nameWidth, _phoneWidth, false, row.FollowUpId);
        phone.AutoEllipsis = false;
        var callLeft = 8 + _nameWidth + _phoneWidth;
        AddCell(panel, row.CallOptIn ? Strings.Get("VisitorWelcome_Yes") : Strings.Get("VisitorFollowUp_NotOptedIn"), callLeft, _callWidth, false, row.FollowUpId);
        var assignedLeft = callLeft + _callWidth;
        AddCell(panel, row.AssignedName ?? string.Empty, assignedLeft, _assignedWidth, false, row.FollowUpId);
        var snoozeLeft = assignedLeft + _assignedWidth;
        AddCell(panel, SnoozeCell(row), snoozeLeft, _snoozeWidth, false, row.FollowUpId);
        _people.Controls.Add(panel);

        // Icons follow the snooze column 40 pixels apart; with the default widths the first starts
        // at 676 and a third would end at 792, inside the 800-pixel row.
        var iconLeft = snoozeLeft + _snoozeWidth;
        if (row.CallOptIn)
        {
            panel.Controls.Add(MakeIcon(row, "ButtonCallFollowUp", VisitorFollowUpGlyphs.Call, "VisitorFollowUp_Call_ToolTip", string.Format(Strings.Get("VisitorFollowUp_CallPerson"), name), iconLeft, canAct, "call"));
            iconLeft += 40;
        }

        if (row.TextOptIn)
        {
            panel.Controls.Add(MakeIcon(row, "ButtonTextFollowUp", VisitorFollowUpGlyphs.Text, "VisitorFollowUp_Text_ToolTip", string.Format(Strings.Get("VisitorFollowUp_TextPerson"), name), iconLeft, canAct, "sms"));
            iconLeft += 40;
        }

        if (row.EmailOptIn)
        {
            panel.Controls.Add(MakeIcon(row, "ButtonEmailFollowUp", VisitorFollowUpGlyphs.Email, "VisitorFollowUp_Email_ToolTip", string.Format(Strings.Get("VisitorFollowUp_EmailPerson"), name), iconLeft, canAct, "email"));
        }
    }

    /// <summary>
    /// With the default widths this gives 8+140+180+88+110+150+124 = 800; the last 124 pixels hold
    /// up to three 36-pixel icons.
    /// </summary>
    private int RowWidth()
    {
        return 8 + _nameWidth + _phoneWidth + _callWidth + _assignedWidth + _snoozeWidth + 124;
    }

    /// <summary>
    /// The cell takes its height from the parent, so the parent's bounds must be set before this is
    /// called: 32 pixels in the header, 48 in a row.
    /// </summary>
    private Label AddCell(Control parent, string text, int x, int width, bool headerFont, int followUpId = 0)
    {
        var cell = new Label
        {
            Text = text,
            AutoSize = false,
            AutoEllipsis = false,
            Bounds = new Rectangle(x, 0, width, parent.Height),
            TextAlign = ContentAlignment.MiddleLeft,
            Font = headerFont ? new Font("Segoe UI Semibold", 11f) : Font,
            ForeColor = RockTheme.Label
        };
        // Only data cells are clickable; header cells get no click handler, so their followUpId of
        // 0 is never used.
        if (!headerFont)
        {
            cell.Cursor = Cursors.Hand;
            cell.Click += (_, _) => Choose(followUpId);
        }

        parent.Controls.Add(cell);
        return cell;
    }

    private RockPillButton MakeIcon(VisitorFollowUpItem row, string name, Image icon, string toolTipKey, string words, int x, bool enabled, string channel)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = string.Empty,
            Icon = icon,
            AccessibleName = words,
            CenterText = true,
            IsLight = true,
            Enabled = enabled,
            Bounds = new Rectangle(x, 6, 36, 36)
        };
        LorleVelToolTips.Set(button, toolTipKey, false);
        LorleVelToolTips.SetWords(button, words, false);
        // The row is selected before contacting, because MarkDone, which AskReached may call, acts
        // on Selected() and not on the row passed here.
        button.Click += (_, _) =>
        {
            Choose(row.FollowUpId);
            Contact(row, channel);
        };
        return button;
    }

    private void Choose(int followUpId)
    {
        _selectedId = followUpId;
        ShowSelected();
    }

    /// <summary>
    /// Done rows show the done word even if a snooze date remains; otherwise the date is shown in a
    /// short form such as "Thu, Oct 15".
    /// </summary>
    private static string SnoozeCell(VisitorFollowUpItem row)
    {
        if (string.Equals(row.Status, "call_done", StringComparison.Ordinal))
        {
            return Strings.Get("VisitorFollowUp_DoneWord");
        }

        if (!row.SnoozeUntil.HasValue)
        {
            return string.Empty;
        }

        return row.SnoozeUntil.Value.ToString("ddd, MMM d", CultureInfo.CurrentCulture);
    }

    private void ApplyRowAccess(VisitorFollowUpItem row)
    {
        // A null row disables every action, and acting depends on both the grants and the row's
        // Source.
        var canAct = row != null && VisitorFollowUpAccess.CanAct(_grants, row.Source);
        var careNotes = VisitorFollowUpAccess.CanCareNotes(_grants);
        foreach (var button in _actions)
        {
            button.Enabled = canAct;
        }

        // The note box is editable only when the user can act and also holds the care-notes grant.
        _note.Enabled = canAct & careNotes;
        // Without the care-notes grant the stored call note is not shown at all.
        _note.Text = careNotes && row != null ? row.CallNote : string.Empty;
        _until.Enabled = canAct;
        _staff.Enabled = canAct;
        _remove.Enabled = canAct;
        // Task creation ignores the follow-up grants and needs only a linked person; its own
        // permission check happens in CreateFollowUpTask.
        _createTask.Enabled = row != null && row.PersonId > 0;
        // The view-only badge shows only when a row is selected that the user cannot act on.
        _viewOnly.Visible = row != null && !canAct;
    }

    private void ShowSelected()
    {
        // The selection highlight is repainted before the detail panes are filled.
        PaintRows();
        _timeline.Items.Clear();
        var row = Selected();
        if (row == null)
        {
            _callLine.Text = Strings.Get("VisitorFollowUp_PickOne");
            _thoughts.Text = string.Empty;
            _snoozeStatus.Text = Strings.Get("VisitorFollowUp_NotSnoozed");
            _assignStatus.Text = Strings.Get("VisitorFollowUp_NotAssigned");
            _doneStatus.Text = Strings.Get("VisitorFollowUp_NotDone");
            PaintSnooze(string.Empty);
            ApplyRowAccess(null);
            return;
        }

        _thoughts.Text = row.Thoughts ?? string.Empty;
        var phone = string.IsNullOrWhiteSpace(row.Phone) ? Strings.Get("VisitorFollowUp_NoPhone") : row.Phone.Trim();
        _callLine.Text = row.CallOptIn ? string.Format(Strings.Get("VisitorFollowUp_CallYes"), phone) : string.Format(Strings.Get("VisitorFollowUp_CallNo"), phone);

        var done = string.Equals(row.Status, "call_done", StringComparison.Ordinal);
        // A done row is treated as not snoozed even if SnoozeUntil still has a value.
        if (!done && row.SnoozeUntil.HasValue)
        {
            _snoozeStatus.Text = VisitorFollowUpPlan.SnoozeCaption(row.SnoozeUntil.Value, Strings.Get("VisitorFollowUp_SnoozedUntil"), CultureInfo.CurrentCulture);
            PaintSnooze(VisitorFollowUpPlan.Highlight(row.SnoozeKind, row.SnoozeUntil));
            // Moves the picker to the current snooze date so "snooze to date" starts from it.
            _until.Value = row.SnoozeUntil.Value;
        }
        else
        {
            _snoozeStatus.Text = Strings.Get("VisitorFollowUp_NotSnoozed");
            PaintSnooze(string.Empty);
        }

        if (string.IsNullOrWhiteSpace(row.AssignedName))
        {
            _assignStatus.Text = Strings.Get("VisitorFollowUp_NotAssigned");
        }
        else
        {
            _assignStatus.Text = string.Format(Strings.Get("VisitorFollowUp_AssignedTo"), row.AssignedName.Trim());
            // If the assigned name is not in the picker, the picker keeps its previous selection.
            SelectStaff(row.AssignedName);
        }

        if (!done)
        {
            _doneStatus.Text = Strings.Get("VisitorFollowUp_NotDone");
        }
        else if (string.IsNullOrWhiteSpace(row.DoneChannel) || string.Equals(row.DoneChannel, "follow-up", StringComparison.OrdinalIgnoreCase))
        {
            _doneStatus.Text = Strings.Get("VisitorFollowUp_DonePlain");
        }
        else
        {
            _doneStatus.Text = string.Format(Strings.Get("VisitorFollowUp_DoneChannel"), ChannelWord(row.DoneChannel));
        }

        ApplyRowAccess(row);
        foreach (var line in Timeline(row))
        {
            // "g" is the short date and short time pattern of the current culture.
            var item = new ListViewItem(line.When.ToString("g"));
            item.SubItems.Add(line.Channel);
            item.SubItems.Add(line.Step);
            item.SubItems.Add(line.Status);
            item.SubItems.Add(line.Detail);
            _timeline.Items.Add(item);
        }
    }

    private void PaintRows()
    {
        // The selected row and its labels get a light blue background and every other row gets the
        // card color; icon buttons keep their own style.
        var selectedColor = Color.FromArgb(219, 234, 254);
        foreach (Control panel in _people.Controls)
        {
            if (panel.Tag is VisitorFollowUpItem row)
            {
                var color = row.FollowUpId == _selectedId ? selectedColor : RockTheme.Card;
                panel.BackColor = color;
                foreach (Control child in panel.Controls)
                {
                    if (child is Label)
                    {
                        child.BackColor = color;
                    }
                }
            }
        }
    }

    private void PaintSnooze(string kind)
    {
        // At most one button is highlighted, and an empty or unknown kind highlights none.
        PaintSnooze(_snooze1, string.Equals(kind, "1day", StringComparison.Ordinal));
        PaintSnooze(_snooze3, string.Equals(kind, "3day", StringComparison.Ordinal));
        PaintSnooze(_snoozeDate, string.Equals(kind, "date", StringComparison.Ordinal));
    }

    /// <summary>
    /// The chosen button turns primary with white text; the others stay light with header-colored
    /// text.
    /// </summary>
    private static void PaintSnooze(RockPillButton button, bool chosen)
    {
        button.IsPrimary = chosen;
        button.IsLight = !chosen;
        button.ForeColor = chosen ? Color.White : RockTheme.Header;
    }

    private void SelectStaff(string assignedName)
    {
        // Names are compared trimmed and case-insensitively; if nothing matches, the selection is
        // left as it was.
        for (var index = 0; index < _staff.Items.Count; index++)
        {
            if (_staff.Items[index] is StaffChoice choice && string.Equals(choice.Name, assignedName.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                _staff.SelectedIndex = index;
                return;
            }
        }
    }

    /// <summary>
    /// Merges welcome sends and contact history into one list sorted oldest first. A send shows its
    /// subject, or its body when the subject is blank. A history entry shows its trimmed note, or a
    /// generated phrase naming the channel when the note is empty. The Trim call expects Note to be
    /// non-null.
    /// </summary>
    private IEnumerable<TimelineLine> Timeline(VisitorFollowUpItem row)
    {
        var lines = new List<TimelineLine>();
        foreach (var send in SendsFor(row))
        {
            lines.Add(new TimelineLine
            {
                When = send.SentAt,
                Channel = ChannelWord(send.Channel),
                Step = send.StepNumber.ToString(),
                Status = send.Status,
                Detail = string.IsNullOrWhiteSpace(send.RenderedSubject) ? send.RenderedBody : send.RenderedSubject
            });
        }

        foreach (var history in HistoryFor(row))
        {
            var channel = ChannelWord(history.Channel);
            var isDone = string.Equals(history.Kind, "done", StringComparison.Ordinal);
            var detail = history.Note.Trim();
            if (detail.Length == 0)
            {
                detail = isDone ? string.Format(Strings.Get("VisitorFollowUp_HistoryDone"), channel) : string.Format(Strings.Get("VisitorFollowUp_HistoryAttempt"), channel);
            }

            lines.Add(new TimelineLine
            {
                When = history.HappenedAt,
                Channel = channel,
                Step = string.Empty,
                Status = isDone ? Strings.Get("VisitorFollowUp_HistoryKindDone") : Strings.Get("VisitorFollowUp_HistoryKindAttempt"),
                Detail = detail
            });
        }

        return lines.OrderBy(line => line.When);
    }

    /// <summary>
    /// Sends are looked up by PersonId, not FollowUpId, so every welcome send to the person
    /// appears; sample mode yields one fixed email.
    /// </summary>
    private IEnumerable<VisitorWelcomeSendRow> SendsFor(VisitorFollowUpItem row)
    {
        if (_sample)
        {
            yield return new VisitorWelcomeSendRow { SentAt = DateTime.Today, Channel = "email", StepNumber = 1, Status = "sent", RenderedSubject = "Welcome, Ada" };
            yield break;
        }

        foreach (var send in PrineZoDatabase.Instance.ListVisitorWelcomeSends(row.PersonId))
        {
            yield return send;
        }
    }

    /// <summary>
    /// Sample history is filtered to the row and returned newest first, the order LatestAttempt
    /// relies on.
    /// </summary>
    private IEnumerable<VisitorFollowUpHistoryRow> HistoryFor(VisitorFollowUpItem row)
    {
        if (_sample)
        {
            return _sampleHistory.Where(item => item.FollowUpId == row.FollowUpId).OrderByDescending(item => item.HappenedAt);
        }

        return PrineZoDatabase.Instance.ListVisitorFollowUpHistory(row.FollowUpId);
    }

    /// <summary>
    /// Email always goes through the compose window. Text goes through it only when
    /// VisitorFollowUpPlan.TwilioReady() is true; otherwise text is handled like a call, through a
    /// phone link. In sample mode nothing is sent, and the reached question is asked at once.
    /// </summary>
    private void Contact(VisitorFollowUpItem row, string channel)
    {
        if (!VisitorFollowUpAccess.CanAct(_grants, row.Source))
        {
            return;
        }

        if (string.Equals(channel, "email", StringComparison.Ordinal))
        {
            if (string.IsNullOrWhiteSpace(row.Email))
            {
                ShowInfo(Strings.Get("VisitorFollowUp_BadEmail"));
                return;
            }

            if (_sample || FormVisitorFollowUpCompose.TrySendEmail(this, row))
            {
                AskReached(row, channel);
            }

            return;
        }

        // When Twilio is not ready, a text falls through to the sms: link below.
        if (string.Equals(channel, "sms", StringComparison.Ordinal) && VisitorFollowUpPlan.TwilioReady())
        {
            if (_sample || FormVisitorFollowUpCompose.TrySendText(this, row))
            {
                AskReached(row, channel);
            }

            return;
        }

        // An empty result from ToE164 means no usable number was found, so the user is told and
        // nothing is opened.
        var number = VisitorFollowUpPlan.ToE164(row.Phone);
        if (number.Length == 0)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_BadPhone"));
            return;
        }

        if (_sample)
        {
            AskReached(row, channel);
            return;
        }

        // The E.164 number is prefixed with sms: or tel: so the app registered for that scheme in
        // the shell handles it.
        var uri = string.Equals(channel, "sms", StringComparison.Ordinal) ? "sms:" + number : "tel:" + number;
        if (!TryShell(uri))
        {
            OwnedDialog.ShowMessage(this, Strings.Get("VisitorFollowUp_PhoneLinkBody"), Strings.Get("VisitorFollowUp_PhoneLinkTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // The question is deferred because the phone app usually takes focus away from this
        // window.
        BeginReach(row, channel);
    }

    /// <summary>
    /// UseShellExecute is needed so the URI opens in its registered handler; any exception is
    /// logged and reported back as false.
    /// </summary>
    private static bool TryShell(string uri)
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri) { UseShellExecute = true });
            return true;
        }
        catch (Exception err)
        {
            SimpleFileLogger.LogError("Phone Link could not open " + uri, err);
            return false;
        }
    }

    private void BeginReach(VisitorFollowUpItem row, string channel)
    {
        _pendingReach = true;
        _pendingId = row.FollowUpId;
        _pendingChannel = channel;
        // If this window still has focus, the question is queued so it runs after the current
        // click handler finishes; otherwise the Activated event asks it when the user comes back.
        if (IsHandleCreated && ContainsFocus)
        {
            BeginInvoke(new Action(AskPending));
        }
    }

    private void AskPending()
    {
        // Does nothing when there is no pending question or the form is already disposed.
        if (!_pendingReach || IsDisposed)
        {
            return;
        }

        // The flag is cleared before the prompt, so an Activated event raised while the prompt is
        // open does not ask a second time.
        _pendingReach = false;
        var row = Find(_pendingId);
        if (row == null)
        {
            return;
        }

        // The row is found again by id, and the question is dropped if that row has left the list
        // since the link opened.
        AskReached(row, _pendingChannel);
    }

    private void AskReached(VisitorFollowUpItem row, string channel)
    {
        var yes = Strings.Get("VisitorFollowUp_ReachedYes");
        // The answer is compared with the yes label text; any other answer, including closing the
        // prompt, counts as an attempt.
        var answer = FormPromptResponse.Show(Strings.Get("VisitorFollowUp_ReachedTitle"), string.Format(Strings.Get("VisitorFollowUp_ReachedBody"), PersonName(row)), yes, false, string.Empty, Strings.Get("VisitorFollowUp_ReachedNotYet"), false, string.Empty, false, this, true, false, "", "", "", "", false, false);
        if (string.Equals(answer, yes, StringComparison.Ordinal))
        {
            MarkDone(channel);
            return;
        }

        LogAttempt(row, channel);
    }

    /// <summary>
    /// A null or blank channel falls back to LatestAttempt. In sample mode the row is changed in
    /// memory: status set to call_done, snooze cleared, and a history entry added. Otherwise the
    /// database saves the change, the list reloads even if saving failed, and only then is a
    /// failure shown.
    /// </summary>
    private void MarkDone(string channel)
    {
        var row = Selected();
        if (row == null)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_AssignNeedVisitor"));
            return;
        }

        if (!VisitorFollowUpAccess.CanAct(_grants, row.Source))
        {
            return;
        }

        // For example, after a logged "sms" attempt, a manual mark records "sms"; with no attempts
        // it records "follow-up".
        var doneChannel = string.IsNullOrWhiteSpace(channel) ? LatestAttempt(row) : channel.Trim();
        var actor = Actor();
        // NoteFor keeps the stored note for users without the care-notes grant, because their note
        // box is blank.
        var note = NoteFor(row);
        if (_sample)
        {
            row.Status = "call_done";
            row.CallDoneAt = DateTime.Now;
            row.CallDoneBy = actor;
            row.CallNote = note;
            row.SnoozeUntil = null;
            row.SnoozeKind = string.Empty;
            row.DoneChannel = doneChannel;
            RememberSample(row, doneChannel, "done", note, actor);
            LoadList();
            return;
        }

        var saved = PrineZoDatabase.Instance.MarkVisitorFollowUpDone(row.FollowUpId, actor, note, DateTime.Now, doneChannel);
        LoadList();
        // Tells the launchers of the change once the list has been reloaded.
        VisitorWelcomeLaunchers.NotifyChanged();
        if (!saved)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_MarkFailed"));
        }
    }

    /// <summary>
    /// An attempt is stored with an empty note, and Timeline later shows a generated phrase for it.
    /// </summary>
    private void LogAttempt(VisitorFollowUpItem row, string channel)
    {
        var actor = Actor();
        if (_sample)
        {
            RememberSample(row, channel, "attempt", string.Empty, actor);
            LoadList();
            return;
        }

        PrineZoDatabase.Instance.AddVisitorFollowUpHistory(row.FollowUpId, row.PersonId, channel, "attempt", string.Empty, actor, DateTime.Now);
        LoadList();
    }

    private void RememberSample(VisitorFollowUpItem row, string channel, string kind, string note, string actor)
    {
        // Inserted at index 0 so sample history stays newest first.
        _sampleHistory.Insert(0, new VisitorFollowUpHistoryRow { FollowUpId = row.FollowUpId, HappenedAt = DateTime.Now, Channel = channel, Kind = kind, Note = note, Actor = actor });
    }

    /// <summary>
    /// Returns the channel of the first attempt in HistoryFor's order, which is the newest in
    /// sample mode, or "follow-up" when there is none.
    /// </summary>
    private string LatestAttempt(VisitorFollowUpItem row)
    {
        foreach (var history in HistoryFor(row))
        {
            if (string.Equals(history.Kind, "attempt", StringComparison.Ordinal) && !string.IsNullOrWhiteSpace(history.Channel))
            {
                return history.Channel.Trim();
            }
        }

        return "follow-up";
    }

    private void Snooze(DateTime until, string kind)
    {
        var row = Selected();
        if (row == null)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_AssignNeedVisitor"));
            return;
        }

        if (!VisitorFollowUpAccess.CanAct(_grants, row.Source))
        {
            return;
        }

        // Sample mode refuses to snooze a done row itself; for real data the database call
        // decides, and its false result shows the same message.
        if (_sample)
        {
            if (string.Equals(row.Status, "call_done", StringComparison.Ordinal))
            {
                ShowInfo(Strings.Get("VisitorFollowUp_SnoozeFailed"));
                return;
            }

            row.Status = "snoozed";
            row.SnoozeUntil = until;
            row.SnoozeKind = kind;
            LoadList();
            return;
        }

        var saved = PrineZoDatabase.Instance.SnoozeVisitorFollowUp(row.FollowUpId, until, kind);
        LoadList();
        VisitorWelcomeLaunchers.NotifyChanged();
        if (!saved)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_SnoozeFailed"));
        }
    }

    /// <summary>
    /// The chosen day at 09:00, unless that time has passed; picking today at 10:00 gives today at
    /// 23:59.
    /// </summary>
    private DateTime SnoozeDate()
    {
        var morning = _until.Value.Date.AddHours(9d);
        if (morning <= DateTime.Now)
        {
            return _until.Value.Date.AddHours(23d).AddMinutes(59d);
        }

        return morning;
    }

    private void CreateFollowUpTask()
    {
        var row = Selected();
        // A task needs a linked person, so rows with PersonId 0 or less are refused.
        if (row == null || row.PersonId <= 0)
        {
            ShowInfo(Strings.Get("FollowUpTasks_NeedVisitor"));
            return;
        }

        if (_sample || !FollowUpTaskApp.CanManage())
        {
            ShowInfo(_sample ? Strings.Get("FollowUpTasks_SampleOnly") : Strings.Get("FollowUpTasks_NotAllowed"));
            return;
        }

        // The new task is seeded with the visitor's person id and names only.
        FormFollowUpTaskEdit.ShowNew(this, new FollowUpTaskSeed { PersonId = row.PersonId, FirstName = row.FirstName, LastName = row.LastName });
    }

    private void Assign()
    {
        var row = Selected();
        var choice = _staff.SelectedItem as StaffChoice;
        // Plan picks the outcome from whether a row is selected, the staff count, the chosen name
        // and id, and the pastor fallback; the kinds are checked in order below.
        var plan = VisitorFollowUpPlan.Plan(row != null, _staffCount, choice?.Name, choice?.UserId, _pastorName);
        if (plan.Kind == VisitorFollowUpPlan.ResultKind.NeedVisitor)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_AssignNeedVisitor"));
            return;
        }

        if (plan.Kind == VisitorFollowUpPlan.ResultKind.NeedStaff)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_AssignNeedStaff"));
            return;
        }

        if (plan.Kind == VisitorFollowUpPlan.ResultKind.NoPastor)
        {
            // The message fills in the names of the settings form, the ministry information box,
            // the senior pastor field and the People button, so it can tell the user where to set
            // a pastor.
            ShowInfo(string.Format(
                Strings.Get("VisitorFollowUp_AssignNoPastor"),
                Strings.Get("ApplicationSettings_Form_Text"),
                Strings.Get("ApplicationSettings_GrouBoxMinistryInformation_Title"),
                Strings.Get("ApplicationSettings_LabelSeniorPastor_Text"),
                Strings.Get("Main_ButtonPeople_Text")));
            return;
        }

        // The access check comes after the plan's messages, so a user who cannot act still sees
        // why assigning would fail.
        if (row == null || !VisitorFollowUpAccess.CanAct(_grants, row.Source))
        {
            return;
        }

        // Sample mode always counts as saved and changes the row in memory; the list is reloaded
        // whether or not saving succeeded.
        var saved = _sample || PrineZoDatabase.Instance.AssignVisitorFollowUp(row.FollowUpId, plan.UserId, plan.Name);
        if (saved && _sample)
        {
            row.AssignedName = plan.Name;
            row.AssignedUserId = plan.UserId;
        }

        LoadList();
        if (!saved)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_AssignFailed"));
            return;
        }

        // A pastor fallback gets its own message, which also names the People button.
        if (plan.Kind == VisitorFollowUpPlan.ResultKind.Pastor)
        {
            ShowInfo(string.Format(Strings.Get("VisitorFollowUp_AssignPastor"), plan.Name, Strings.Get("Main_ButtonPeople_Text")));
            return;
        }

        ShowInfo(string.Format(Strings.Get("VisitorFollowUp_AssignSaved"), PersonName(row), plan.Name));
    }

    private void RemoveSelected()
    {
        var row = Selected();
        if (row == null)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_AssignNeedVisitor"));
            return;
        }

        if (!VisitorFollowUpAccess.CanAct(_grants, row.Source))
        {
            return;
        }

        // Nothing is removed unless the user confirms.
        if (!FormVisitorFollowUpRemove.Confirm(this, PersonName(row)))
        {
            return;
        }

        // Sample mode drops the row and its history from memory.
        if (_sample)
        {
            _sampleRows.RemoveAll(item => item.FollowUpId == row.FollowUpId);
            _sampleHistory.RemoveAll(item => item.FollowUpId == row.FollowUpId);
            // The selection is cleared so LoadList selects the first remaining row.
            _selectedId = 0;
            LoadList();
            return;
        }

        var removed = PrineZoDatabase.Instance.RemoveVisitorFollowUp(row.FollowUpId);
        _selectedId = 0;
        LoadList();
        VisitorWelcomeLaunchers.NotifyChanged();
        if (!removed)
        {
            ShowInfo(Strings.Get("VisitorFollowUp_RemoveFailed"));
        }
    }

    private VisitorFollowUpItem Selected()
    {
        return Find(_selectedId);
    }

    private VisitorFollowUpItem Find(int followUpId)
    {
        if (followUpId <= 0)
        {
            return null;
        }

        // Looks in the shown rows first and then in the sample rows, which are empty outside
        // sample mode.
        return _rows.FirstOrDefault(row => row.FollowUpId == followUpId)
            ?? _sampleRows.FirstOrDefault(row => row.FollowUpId == followUpId);
    }

    private string NoteFor(VisitorFollowUpItem row)
    {
        // Without the care-notes grant the note box is blank, so the stored CallNote is kept
        // rather than overwritten.
        if (!VisitorFollowUpAccess.CanCareNotes(_grants))
        {
            return row.CallNote;
        }

        return _note.Text.Trim();
    }

    private static string Actor()
    {
        // Gives an empty actor name when no user is signed in.
        return UserContext.Current?.Username ?? string.Empty;
    }

    private static string PersonName(VisitorFollowUpItem row)
    {
        // Joins first and last name; a place line is appended after a dash unless the name already
        // contains it, so "Ada Brooks" with place "Room 2" gives "Ada Brooks — Room 2". If both
        // are empty, a fallback text is returned.
        var name = ((row.FirstName ?? string.Empty) + " " + (row.LastName ?? string.Empty)).Trim();
        if (!string.IsNullOrWhiteSpace(row.PlaceLine) && name.IndexOf(row.PlaceLine, StringComparison.OrdinalIgnoreCase) < 0)
        {
            name = name.Length == 0 ? row.PlaceLine.Trim() : name + " — " + row.PlaceLine.Trim();
        }

        if (name.Length != 0)
        {
            return name;
        }

        return Strings.Get("VisitorFollowUp_NoName");
    }

    /// <summary>
    /// Matches channel codes case-insensitively; any other value, including "follow-up", gets the
    /// generic follow-up word.
    /// </summary>
    private static string ChannelWord(string channel)
    {
        if (string.Equals(channel, "call", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("VisitorFollowUp_ChannelCall");
        }

        if (string.Equals(channel, "sms", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("VisitorFollowUp_ChannelText");
        }

        if (string.Equals(channel, "email", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("VisitorFollowUp_ChannelEmail");
        }

        return Strings.Get("VisitorFollowUp_ChannelFollowUp");
    }

    private void ShowInfo(string message)
    {
        // Uses the window title as the caption of every info message.
        OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private static RockPillButton MakeButton(string name, string text, string toolTipKey, EventHandler click)
    {
        // Every button starts light; PaintSnooze later switches the snooze buttons to primary when
        // they match.
        var button = new RockPillButton
        {
            Name = name,
            Text = text,
            CenterText = true,
            IsLight = true,
            ForeColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 11f)
        };
        LorleVelToolTips.Set(button, toolTipKey, false);
        button.Click += click;
        return button;
    }

    /// <summary>A staff person the visitor can be handed to.</summary>
    private sealed class StaffChoice
    {
        /// <summary>
        /// UserId is null for the pastor fallback, which has no user account.
        /// </summary>
        public StaffChoice(int? userId, string name)
        {
            UserId = userId;
            Name = name;
        }

        public int? UserId { get; }

        public string Name { get; }

        /// <summary>
        /// The combo box shows each choice through ToString, so it displays Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>One row of the welcome and follow-up history.</summary>
    private sealed class TimelineLine
    {
        /// <summary>
        /// Init-only values built by Timeline; the string columns default to empty so no ListView
        /// cell gets a null.
        /// </summary>
        public DateTime When { get; init; }

        public string Channel { get; init; } = string.Empty;

        public string Step { get; init; } = string.Empty;

        public string Status { get; init; } = string.Empty;

        public string Detail { get; init; } = string.Empty;
    }
}
