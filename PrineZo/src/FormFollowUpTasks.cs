/*
 * Shows a modal list of follow-up tasks, filtered by a bucket (open, soon, overdue, done) and, for
 * users who can manage, by task type, a due-date range and an assignee, with a history panel for
 * the selected task. It runs in one of two modes: sample mode builds an in-memory service seeded
 * with five tasks and passes a fixed actor on each call, while staff mode sends each data call to
 * FollowUpTaskApp. Every filter change, bucket click and successful action ends in LoadList, which
 * rebuilds the rows and tries to keep the previous selection; each selection change then refills
 * the history through ShowSelected. Print and CSV export both read the rows last loaded, so they
 * match what is on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Follow-up Tasks: what is due, what is coming up, and proof that someone was
    /// reached.
    /// </summary>
    public class FormFollowUpTasks : Form
    {
        /// <summary>
        /// True when opened through ShowSample; NewTask and ChangeTask then open the sample editor,
        /// and the permission checks in PrintList and ExportCsv are skipped.
        /// </summary>
        private readonly bool _sample;
        /// <summary>
        /// Non-null only in sample mode; each data call tests this field to choose between the
        /// in-memory service and FollowUpTaskApp.
        /// </summary>
        private readonly FollowUpTaskService _sampleService;
        /// <summary>
        /// Actor passed with every sample-service call; SeedSample builds its own actor with the
        /// same id, so seeded tasks and later sample actions share one actor.
        /// </summary>
        private readonly FollowUpActor _sampleActor = new FollowUpActor(42, "Pastor Lee");

        private readonly ListView _list = new ListView();
        private readonly ListBox _history = new ListBox();
        private readonly TextBox _outcome = new TextBox();
        private readonly DateTimePicker _snoozeUntil = new DateTimePicker();
        private readonly DateTimePicker _dueFrom = new DateTimePicker();
        private readonly DateTimePicker _dueTo = new DateTimePicker();
        private readonly ComboBox _type = new ComboBox();
        private readonly RockToggle _all = new RockToggle();
        private readonly PersonNameContactControl _assignee = new PersonNameContactControl() { Name = "PickerTaskFilterAssignee" };
        private readonly Label _assigneeLabel = new Label();
        /// <summary>
        /// Assigned in the constructor from FieldLabel and kept so ShowAllFilters can hide these
        /// labels along with their pickers.
        /// </summary>
        private readonly Label _dueFromLabel;
        private readonly Label _dueToLabel;
        private readonly RockPillButton _change;
        /// <summary>
        /// Bucket buttons in creation order; each Tag holds its bucket key, which PaintBuckets
        /// compares with _bucket.
        /// </summary>
        private readonly List<RockPillButton> _buckets = new List<RockPillButton>();

        /// <summary>
        /// Current bucket key. It starts at "open" and only ever takes one of the four keys passed
        /// to AddBucket.
        /// </summary>
        private string _bucket = "open";
        /// <summary>
        /// Task id whose history is shown, or 0 for none; LoadList reads it to restore the
        /// selection after rebuilding the list.
        /// </summary>
        private int _selectedId;
        /// <summary>
        /// Rows from the last LoadList, in list order. Print and CSV use this list instead of
        /// querying again, so they follow the current filters.
        /// </summary>
        private List<FollowUpTaskRecord> _visible = new List<FollowUpTaskRecord>();

        /// <summary>
        /// Opens the live dialog modally; the using block disposes the form once the dialog closes.
        /// </summary>
        public static void ShowForStaff(Form owner)
        {
            using (var form = new FormFollowUpTasks(false))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>
        /// Opens the same dialog in sample mode, where list, history, snooze, complete and reopen
        /// go to an in-memory store seeded by SeedSample.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            using (var form = new FormFollowUpTasks(true))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        private FormFollowUpTasks(bool sample)
        {
            LorleVelToolTips.Set(_list, "FollowUpTasks_ListFollowUpTasks_ToolTip", false);
            LorleVelToolTips.Set(_history, "FollowUpTasks_ListFollowUpTaskHistory_ToolTip", false);
            LorleVelToolTips.Set(_outcome, "FollowUpTasks_TextFollowUpOutcome_ToolTip", false);
            LorleVelToolTips.Set(_snoozeUntil, "FollowUpTasks_PickerSnoozeFollowUp_ToolTip", false);
            LorleVelToolTips.Set(_dueFrom, "FollowUpTasks_PickerDueFrom_ToolTip", false);
            LorleVelToolTips.Set(_dueTo, "FollowUpTasks_PickerDueTo_ToolTip", false);
            LorleVelToolTips.Set(_type, "FollowUpTasks_ComboFilterTaskType_ToolTip", false);

            _sample = sample;
            // The sample service must exist before Shown fires, because LoadList picks its data
            // source by testing _sampleService.
            if (sample) _sampleService = SeedSample();

            Text = Strings.Get("FollowUpTasks_Title");
            Name = "FormFollowUpTasks";
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1280, 860);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11f);

            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Name = "LabelFollowUpTasksTitle",
                Text = Strings.Get("FollowUpTasks_Title"),
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 18f),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 1100, 36),
                TextAlign = ContentAlignment.MiddleLeft
            });

            var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            // Right-aligned bottom buttons: with a client width of 1280, Close starts at 1280 - 16
            // - 140 = 1124 and Help at 1124 - 12 - 120 = 992.
            int closeLeft = ClientSize.Width - 16 - 140;
            int helpLeft = closeLeft - 12 - 120;
            var newTask = MakeButton("ButtonNewFollowUpTask", Strings.Get("FollowUpTasks_New"), "FollowUpTasks_New_ToolTip", (_, _) => NewTask());
            newTask.Bounds = new Rectangle(16, 12, 180, 48);
            var print = MakeButton("ButtonPrintFollowUpTasks", Strings.Get("FollowUpTasks_Print"), "FollowUpTasks_Print_ToolTip", (_, _) => PrintList());
            print.Bounds = new Rectangle(208, 12, 140, 48);
            var csv = MakeButton("ButtonCsvFollowUpTasks", Strings.Get("FollowUpTasks_Csv"), "FollowUpTasks_Csv_ToolTip", (_, _) => ExportCsv());
            csv.Bounds = new Rectangle(360, 12, 160, 48);
            // Print and CSV are shown only in sample mode or to managers; PrintList and ExportCsv
            // repeat the same check when clicked.
            print.Visible = sample || FollowUpTaskApp.CanManage();
            csv.Visible = print.Visible;
            var help = MakeButton("ButtonHelpFollowUpTasks", Strings.Get("FollowUpTasks_Help"), "FollowUpTasks_Help_ToolTip", (_, _) => ShowHelp());
            help.IsDanger = true;
            help.ForeColor = RockTheme.Danger;
            help.Bounds = new Rectangle(helpLeft, 12, 120, 48);
            var close = MakeButton("ButtonCloseFollowUpTasks", Strings.Get("FollowUpTasks_Close"), "FollowUpTasks_Close_ToolTip", (_, _) => Close());
            close.Bounds = new Rectangle(closeLeft, 12, 140, 48);
            bottom.Controls.Add(newTask);
            bottom.Controls.Add(print);
            bottom.Controls.Add(csv);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);

            var content = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };

            // Bucket buttons are 150 wide and placed 160 apart, leaving a 10 pixel gap between
            // them.
            AddBucket(content, "ButtonBucketOpen", "open", Strings.Get("FollowUpTasks_OpenBucket"), 16);
            AddBucket(content, "ButtonBucketSoon", "soon", Strings.Get("FollowUpTasks_SoonBucket"), 176);
            AddBucket(content, "ButtonBucketOverdue", "overdue", Strings.Get("FollowUpTasks_OverdueBucket"), 336);
            AddBucket(content, "ButtonBucketDone", "done", Strings.Get("FollowUpTasks_DoneBucket"), 496);

            _all.Name = "ToggleAllFollowUpTasks";
            _all.Text = Strings.Get("FollowUpTasks_All");
            _all.Font = new Font("Segoe UI Semibold", 14f);
            _all.Bounds = new Rectangle(680, 8, 360, 52);
            // The toggle is hidden from users who cannot manage; ShowAllFilters then keeps the
            // advanced filters hidden even if the toggle is checked.
            _all.Visible = sample || FollowUpTaskApp.CanManage();
            LorleVelToolTips.Set(_all, "FollowUpTasks_All_ToolTip", false);
            // Visibility is updated before the reload so that the shown filters and the query
            // change together.
            _all.CheckedChanged += (_, _) => { ShowAllFilters(); LoadList(); };
            content.Controls.Add(_all);

            _type.Name = "ComboFilterTaskType";
            _type.DropDownStyle = ComboBoxStyle.DropDownList;
            _type.Bounds = new Rectangle(16, 72, 220, 32);
            // The first entry carries an empty key, the same value CurrentQuery sends when the
            // toggle is off.
            _type.Items.Add(new TypeChoice(string.Empty, Strings.Get("FollowUpTasks_TypeAny")));
            foreach (string key in FollowUpTaskType.All)
                _type.Items.Add(new TypeChoice(key, FollowUpTaskRules.TypeLabel(key)));
            _type.SelectedIndex = 0;
            _type.SelectedIndexChanged += (_, _) => LoadList();
            content.Controls.Add(_type);

            _dueFromLabel = FieldLabel("LabelDueFrom", Strings.Get("FollowUpTasks_DueFrom"), 250, 72);
            content.Controls.Add(_dueFromLabel);
            _dueFrom.Name = "PickerDueFrom";
            _dueFrom.Format = DateTimePickerFormat.Short;
            // With the check box cleared the picker sets no bound; CurrentQuery sends null unless
            // both this box and the toggle are checked.
            _dueFrom.ShowCheckBox = true;
            _dueFrom.Checked = false;
            _dueFrom.Bounds = new Rectangle(250, 96, 180, 32);
            _dueFrom.ValueChanged += (_, _) => LoadList();
            content.Controls.Add(_dueFrom);

            _dueToLabel = FieldLabel("LabelDueTo", Strings.Get("FollowUpTasks_DueTo"), 444, 72);
            content.Controls.Add(_dueToLabel);
            _dueTo.Name = "PickerDueTo";
            _dueTo.Format = DateTimePickerFormat.Short;
            _dueTo.ShowCheckBox = true;
            _dueTo.Checked = false;
            _dueTo.Bounds = new Rectangle(444, 96, 180, 32);
            _dueTo.ValueChanged += (_, _) => LoadList();
            content.Controls.Add(_dueTo);

            _assigneeLabel.Name = "LabelFilterAssignee";
            _assigneeLabel.Text = Strings.Get("FollowUpTasks_AssigneeFilter");
            _assigneeLabel.Bounds = new Rectangle(680, 68, 300, 24);
            _assigneeLabel.ForeColor = RockTheme.Label;
            content.Controls.Add(_assigneeLabel);
            _assignee.PlaceNamesOnly(content, 680, 92, 520);
            if (sample) _assignee.SuppressLookup = true;
            // Both choosing a person and leaving the name fields reload the list, so a typed or
            // erased name takes effect without another click.
            _assignee.PersonChosen += (_, _) => LoadList();
            _assignee.NamesLeave += (_, _) => LoadList();

            _list.Name = "ListFollowUpTasks";
            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.GridLines = false;
            _list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _list.Bounds = new Rectangle(16, 180, 760, 500);
            _list.Columns.Add(Strings.Get("FollowUpTasks_ColSubject"), 180);
            _list.Columns.Add(Strings.Get("FollowUpTasks_ColType"), 110);
            _list.Columns.Add(Strings.Get("FollowUpTasks_ColDue"), 100);
            _list.Columns.Add(Strings.Get("FollowUpTasks_ColStatus"), 150);
            _list.Columns.Add(Strings.Get("FollowUpTasks_ColAssignee"), 200);
            // This also fires while LoadList clears and reselects rows, which is why LoadList
            // saves the selected id before clearing.
            _list.SelectedIndexChanged += (_, _) => ShowSelected();
            content.Controls.Add(_list);

            var detail = new RockCardPanel
            {
                Name = "GroupFollowUpTaskDetail",
                Title = Strings.Get("FollowUpTasks_History"),
                CompactTitle = true,
                Bounds = new Rectangle(792, 180, 468, 500)
            };
            _history.Name = "ListFollowUpTaskHistory";
            _history.Bounds = new Rectangle(16, 40, 436, 180);
            _outcome.Name = "TextFollowUpOutcome";
            _outcome.Multiline = true;
            _outcome.Bounds = new Rectangle(16, 230, 436, 56);
            var outcomeLabel = FieldLabel("LabelFollowUpOutcome", Strings.Get("FollowUpTasks_Outcome"), 16, 204);

            // Snooze dates are computed at click time from today's date: clicked on a Monday,
            // Snooze3 gives Thursday at midnight.
            var snooze1 = MakeButton("ButtonSnoozeFollowUp1", Strings.Get("FollowUpTasks_Snooze1"), "FollowUpTasks_Snooze1_ToolTip", (_, _) => Snooze(DateTime.Today.AddDays(1)));
            snooze1.Bounds = new Rectangle(16, 296, 210, 40);
            var snooze3 = MakeButton("ButtonSnoozeFollowUp3", Strings.Get("FollowUpTasks_Snooze3"), "FollowUpTasks_Snooze3_ToolTip", (_, _) => Snooze(DateTime.Today.AddDays(3)));
            snooze3.Bounds = new Rectangle(236, 296, 216, 40);
            _snoozeUntil.Name = "PickerSnoozeFollowUp";
            _snoozeUntil.Format = DateTimePickerFormat.Short;
            _snoozeUntil.Bounds = new Rectangle(16, 346, 160, 32);
            // Defaults to tomorrow; it is set only once, when the form is built.
            _snoozeUntil.Value = DateTime.Today.AddDays(1);
            var snoozeDate = MakeButton("ButtonSnoozeFollowUpDate", Strings.Get("FollowUpTasks_SnoozeDate"), "FollowUpTasks_SnoozeDate_ToolTip", (_, _) => Snooze(_snoozeUntil.Value));
            snoozeDate.Bounds = new Rectangle(184, 342, 268, 40);

            var complete = MakeButton("ButtonCompleteFollowUpTask", Strings.Get("FollowUpTasks_Complete"), "FollowUpTasks_Complete_ToolTip", (_, _) => Complete());
            complete.Bounds = new Rectangle(16, 396, 210, 40);
            var reopen = MakeButton("ButtonReopenFollowUpTask", Strings.Get("FollowUpTasks_Reopen"), "FollowUpTasks_Reopen_ToolTip", (_, _) => Reopen());
            reopen.Bounds = new Rectangle(236, 396, 216, 40);
            _change = MakeButton("ButtonChangeFollowUpTask", Strings.Get("FollowUpTasks_Change"), "FollowUpTasks_Change_ToolTip", (_, _) => ChangeTask());
            _change.Bounds = new Rectangle(16, 444, 436, 40);
            _change.Visible = sample || FollowUpTaskApp.CanManage();

            detail.Controls.Add(_history);
            detail.Controls.Add(outcomeLabel);
            detail.Controls.Add(_outcome);
            detail.Controls.Add(snooze1);
            detail.Controls.Add(snooze3);
            detail.Controls.Add(_snoozeUntil);
            detail.Controls.Add(snoozeDate);
            detail.Controls.Add(complete);
            detail.Controls.Add(reopen);
            detail.Controls.Add(_change);
            content.Controls.Add(detail);

            // The fill panel is added before the docked bars, so the bars claim their edges first
            // and the panel takes the space that remains.
            Controls.Add(content);
            Controls.Add(bottom);
            Controls.Add(header);

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // The first load waits until the form is shown, after all controls exist; filter
            // visibility is applied in the same step.
            Shown += (_, _) => { ShowAllFilters(); LoadList(); };
        }

        /// <summary>
        /// Creates one bucket button whose Tag holds its key; a click stores that key, repaints the
        /// buttons and reloads the list.
        /// </summary>
        private void AddBucket(Control parent, string name, string bucket, string text, int x)
        {
            var b = MakeButton(name, text, "FollowUpTasks_Bucket_ToolTip", (_, _) =>
            {
                _bucket = bucket;
                PaintBuckets();
                LoadList();
            });
            b.Bounds = new Rectangle(x, 12, 150, 44);
            b.Tag = bucket;
            _buckets.Add(b);
            parent.Controls.Add(b);
        }

        /// <summary>
        /// The button whose Tag matches _bucket by ordinal comparison gets the filled style with
        /// white text; every other button gets the light style with header-coloured text.
        /// </summary>
        private void PaintBuckets()
        {
            foreach (RockPillButton b in _buckets)
            {
                bool active = string.Equals(b.Tag as string, _bucket, StringComparison.Ordinal);
                b.IsLight = !active;
                b.ForeColor = active ? Color.White : RockTheme.Header;
            }
        }

        /// <summary>
        /// Advanced filters appear only when the toggle is both checked and visible.
        /// </summary>
        private void ShowAllFilters()
        {
            bool advanced = _all.Checked && _all.Visible;
            _type.Visible = advanced;
            _dueFrom.Visible = advanced;
            _dueTo.Visible = advanced;
            _dueFromLabel.Visible = advanced;
            _dueToLabel.Visible = advanced;
            _assignee.Visible = advanced;
            _assigneeLabel.Visible = advanced;
        }

        /// <summary>
        /// Fetches rows for the current query, rebuilds the list and restores the selection. If the
        /// kept task has dropped out of the filter, for example a task completed while the open
        /// bucket is shown, the first row is selected instead; if no rows remain, the selection id
        /// is reset and the history shows an empty message.
        /// </summary>
        private void LoadList()
        {
            // Repainting here keeps the bucket highlight correct on the first load, before any
            // bucket has been clicked.
            PaintBuckets();
            var query = CurrentQuery();
            var rows = _sampleService != null
                ? _sampleService.Visible(query, _sampleActor, true, DateTime.Today)
                : FollowUpTaskApp.Visible(query, DateTime.Today);
            _visible = rows.ToList();
            // Captured before Items.Clear, because clearing fires SelectedIndexChanged and
            // ShowSelected then sets _selectedId to 0.
            int keepId = _selectedId;
            _list.BeginUpdate();
            _list.Items.Clear();
            foreach (FollowUpTaskRecord row in _visible)
            {
                // The Tag holds the task id as an int; SelectedId reads it back from there.
                var item = new ListViewItem(row.SubjectLabel) { Tag = row.TaskId };
                item.SubItems.Add(FollowUpTaskRules.TypeLabel(row.TaskType));
                // Due dates use the current culture's short date pattern ("d").
                item.SubItems.Add(row.DueOn.ToString("d", CultureInfo.CurrentCulture));
                // Status is computed against today's date, so the same task can read differently
                // on another day.
                item.SubItems.Add(FollowUpTaskRules.StatusLabel(row, DateTime.Today));
                item.SubItems.Add(row.AssigneeName);
                _list.Items.Add(item);
                if (row.TaskId == keepId) item.Selected = true;
            }
            _list.EndUpdate();
            if (_list.SelectedItems.Count == 0 && _list.Items.Count > 0)
                _list.Items[0].Selected = true;
            if (_list.Items.Count == 0)
            {
                _selectedId = 0;
                _history.Items.Clear();
                _history.Items.Add(Strings.Get("FollowUpTasks_Empty"));
            }
        }

        /// <summary>
        /// Builds the query from the controls. Type, assignee and due range count only while the
        /// toggle is checked. The assignee counts only with a positive id and a non-blank name: if
        /// person 12 was chosen and the names were then erased, 0 is sent.
        /// </summary>
        private FollowUpTaskQuery CurrentQuery()
        {
            var choice = _all.Checked ? _type.SelectedItem as TypeChoice : null;
            string type = choice == null ? string.Empty : choice.Key;
            int assigneeId = _all.Checked && _assignee.PersonId > 0
                && !string.IsNullOrWhiteSpace(_assignee.FirstName + _assignee.LastName)
                ? _assignee.PersonId : 0;
            return new FollowUpTaskQuery
            {
                Bucket = _bucket,
                AllTasks = _all.Checked,
                AssigneePersonId = assigneeId,
                TaskType = type,
                DueFrom = _all.Checked && _dueFrom.Checked ? _dueFrom.Value.Date : (DateTime?)null,
                DueTo = _all.Checked && _dueTo.Checked ? _dueTo.Value.Date : (DateTime?)null
            };
        }

        /// <summary>
        /// Stores the selected id and refills the history. With no selection the history stays
        /// blank; a task with no events shows a single message; otherwise each event becomes one
        /// line through HistoryLine.
        /// </summary>
        private void ShowSelected()
        {
            _selectedId = SelectedId();
            _history.Items.Clear();
            if (_selectedId <= 0) return;
            IReadOnlyList<FollowUpTaskEvent> events = _sampleService != null
                ? _sampleService.History(_selectedId, _sampleActor, true)
                : FollowUpTaskApp.History(_selectedId);
            if (events.Count == 0)
            {
                _history.Items.Add(Strings.Get("FollowUpTasks_NoHistory"));
                return;
            }
            foreach (FollowUpTaskEvent ev in events)
                _history.Items.Add(FollowUpTaskRules.HistoryLine(ev));
        }

        private int SelectedId()
        {
            // Anything other than an int Tag, or an empty selection, yields 0, which callers treat
            // as no selection.
            return _list.SelectedItems.Count == 0 ? 0 : (_list.SelectedItems[0].Tag is int id ? id : 0);
        }

        /// <summary>
        /// In sample mode the sample editor opens and the list is not reloaded. In live mode the
        /// user's permission is checked first, and the list reloads after the editor closes
        /// whatever was done in it.
        /// </summary>
        private void NewTask()
        {
            if (_sample) { FormFollowUpTaskEdit.ShowSample(this); return; }
            if (!FollowUpTaskApp.CanManage())
            {
                OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NotAllowed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            FormFollowUpTaskEdit.ShowNew(this, null);
            LoadList();
        }

        /// <summary>
        /// Needs a selected task; the list reloads after the editor closes so that changes to due
        /// date, type or assignee re-sort and re-filter the rows.
        /// </summary>
        private void ChangeTask()
        {
            if (_sample) { FormFollowUpTaskEdit.ShowSample(this); return; }
            int id = SelectedId();
            if (id <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NeedSelection"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            FormFollowUpTaskEdit.ShowExisting(this, id);
            LoadList();
        }

        /// <summary>
        /// The chosen date is the snooze target, and DateTime.Now is passed as the time of the
        /// action.
        /// </summary>
        private void Snooze(DateTime until)
        {
            Act(id => _sampleService != null
                ? _sampleService.Snooze(id, until, _sampleActor, true, DateTime.Now)
                : FollowUpTaskApp.Snooze(id, until, DateTime.Now));
        }

        private void Complete()
        {
            // The outcome is read before Act runs; Act clears the box only on success, so a failed
            // completion keeps the typed text.
            string outcome = _outcome.Text;
            Act(id => _sampleService != null
                ? _sampleService.Complete(id, outcome, _sampleActor, true, DateTime.Now)
                : FollowUpTaskApp.Complete(id, outcome, DateTime.Now));
        }

        private void Reopen()
        {
            Act(id => _sampleService != null
                ? _sampleService.Reopen(id, _sampleActor, true, DateTime.Now)
                : FollowUpTaskApp.Reopen(id, DateTime.Now));
        }

        /// <summary>
        /// Shared path for snooze, complete and reopen: it requires a selection, runs the action on
        /// the selected id, and on failure shows FollowUpTaskApp.Explain for the error, in sample
        /// mode too, leaving the outcome text and the list unchanged. On success it clears the
        /// outcome and reloads, which keeps the task selected if it is still visible.
        /// </summary>
        private void Act(Func<int, FollowUpTaskResult> action)
        {
            int id = SelectedId();
            if (id <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NeedSelection"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            FollowUpTaskResult r = action(id);
            if (!r.Ok)
            {
                OwnedDialog.ShowMessage(this, FollowUpTaskApp.Explain(r.Error), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            _outcome.Clear();
            LoadList();
        }

        /// <summary>
        /// The lines are built once from _visible. Index lives outside the PrintPage handler, so
        /// each page resumes where the previous page stopped.
        /// </summary>
        private void PrintList()
        {
            if (!_sample && !FollowUpTaskApp.CanManage())
            {
                OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NotAllowed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            List<string> lines = FollowUpTaskRules.PrintLines(_visible, DateTime.Today);
            int index = 0;
            using (var document = new PrintDocument())
            {
                document.DocumentName = Strings.Get("FollowUpTasks_PrintTitle");
                document.PrintPage += (_, e) =>
                {
                    // Without a graphics surface nothing can be drawn, so the job ends.
                    if (e.Graphics == null) { e.HasMorePages = false; return; }
                    float y = e.MarginBounds.Top;
                    using (var font = new Font("Segoe UI", 11f))
                    using (var brush = new SolidBrush(Color.Black))
                    {
                        // Each line takes the font height plus 4 points: at a height of 20 that is
                        // 24, and a 900-tall margin fits 37 lines, since a 38th would end at 912.
                        float line = font.GetHeight(e.Graphics) + 4f;
                        while (index < lines.Count)
                        {
                            // When the page is full, the line is not drawn and index is not
                            // advanced, so that line opens the next page.
                            if (y + line > e.MarginBounds.Bottom)
                            {
                                e.HasMorePages = true;
                                return;
                            }
                            e.Graphics.DrawString(lines[index], font, brush, e.MarginBounds.Left, y);
                            y += line;
                            index++;
                        }
                        e.HasMorePages = false;
                    }
                };
                using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
                {
                    // Printing starts only when the print dialog returns OK.
                    if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                        TestRun.TryPrint(document);
                }
            }
        }

        /// <summary>
        /// Writes the visible rows as CSV to a path the user chooses, with a suggested file name. A
        /// write failure is logged and reported, and the dialog stays open.
        /// </summary>
        private void ExportCsv()
        {
            if (!_sample && !FollowUpTaskApp.CanManage())
            {
                OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NotAllowed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            using (var dialog = new SaveFileDialog { Filter = Strings.Get("FollowUpTasks_CsvFilter"), FileName = "follow-up-tasks.csv" })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                try
                {
                    File.WriteAllText(dialog.FileName, FollowUpTaskRules.ToCsv(_visible, DateTime.Today));
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The follow-up task CSV was not saved.", ex);
                    OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_SaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
        }

        private void ShowHelp()
        {
            FormGeneralHelp.Show(this, Strings.Get("FollowUpTasks_Help"), Strings.Get("FollowUpTasks_HelpBody"), "People and households", null, null);
        }

        /// <summary>
        /// Builds an in-memory service holding five tasks whose due dates run from ten days ago to
        /// twelve days ahead. One task is snoozed, one is completed with an outcome, and one has a
        /// different assignee id, so the buckets and the assignee filter all have varied rows. The
        /// last argument of each call is the time recorded for that step, set to days relative to
        /// today so the history shows past times. The snooze and complete steps run only if their
        /// save returned a task.
        /// </summary>
        private static FollowUpTaskService SeedSample()
        {
            var service = new FollowUpTaskService(new MemoryFollowUpTaskStore());
            var who = new FollowUpActor(42, "Pastor Lee");
            DateTime today = DateTime.Today;
            FollowUpTaskResult r = service.Save(Draft("Alex Rivera", 11, "call", today.AddDays(-1), "Call after a hospital stay", 42, "Pastor Lee"), who, true, today.AddDays(-4));
            if (r.Task != null) service.Snooze(r.Task.TaskId, today.AddDays(-1), who, true, today.AddDays(-3));
            service.Save(Draft("Jordan Blake", 12, "visit", today.AddDays(2), "Visit a shut-in", 42, "Pastor Lee"), who, true, today.AddDays(-1));
            service.Save(Draft("Sam Patel", 13, "welcome", today.AddDays(12), "Welcome a new member", 42, "Pastor Lee"), who, true, today);
            r = service.Save(Draft("Riley Chen", 14, "care", today.AddDays(-10), "Check on someone who has been away", 42, "Pastor Lee"), who, true, today.AddDays(-12));
            if (r.Task != null) service.Complete(r.Task.TaskId, "Reached them. They are doing well.", who, true, today.AddDays(-2));
            service.Save(Draft("Morgan Diaz", 15, "other", today.AddDays(1), "Bring a meal", 7, "Office volunteer"), who, true, today);
            return service;
        }

        /// <summary>
        /// Every sample draft has a person as its subject.
        /// </summary>
        private static FollowUpTaskDraft Draft(string name, int personId, string type, DateTime due, string note, int assigneeId, string assignee)
        {
            return new FollowUpTaskDraft
            {
                SubjectKind = "person",
                SubjectPersonId = personId,
                SubjectLabel = name,
                AssigneePersonId = assigneeId,
                AssigneeName = assignee,
                TaskType = type,
                DueOn = due,
                Note = note
            };
        }

        /// <summary>
        /// Labels are fixed at 180 by 22 and do not size to their text.
        /// </summary>
        private static Label FieldLabel(string name, string text, int x, int y)
        {
            return new Label { Name = name, Text = text, AutoSize = false, Bounds = new Rectangle(x, y, 180, 22), ForeColor = RockTheme.Label };
        }

        /// <summary>
        /// Buttons start light with header-coloured text; PaintBuckets later restyles the bucket
        /// buttons, and the click handler is attached here once.
        /// </summary>
        private static RockPillButton MakeButton(string name, string text, string toolTipKey, EventHandler click)
        {
            var b = new RockPillButton { Name = name, Text = text, CenterText = true, IsLight = true, ForeColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 11f) };
            LorleVelToolTips.Set(b, toolTipKey, false);
            b.Click += click;
            return b;
        }

        /// <summary>
        /// The combo box shows each item's ToString, the label, while CurrentQuery reads Key to get
        /// the type sent in the query.
        /// </summary>
        private sealed class TypeChoice
        {
            public TypeChoice(string key, string label) { Key = key; Label = label; }
            public string Key { get; }
            public string Label { get; }
            public override string ToString() => Label;
        }
    }
}
