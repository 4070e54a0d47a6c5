/*
 * Reads hand-filled birthday and anniversary rows through PeopleImportDatabase on a worker thread,
 * has PeopleImportPlanner turn them into a plan, and lists each plan row in a grid with a per-row
 * choice. The form's Shown event and the Preview button both run PreviewAsync, which stores the
 * source and plan and calls FillGrid; FillGrid tags each grid row with its PeopleImportRow.
 * Choices picked in the combo column are written back to that row's Choice by
 * Grid_CellValueChanged, which matches the localized text. ApplyAsync counts the open choices,
 * asks for confirmation, hands the plan to the database on a worker, reports the counts and then
 * reads everything again. The _busy flag keeps runs from overlapping, and the _filling flag stops
 * write-backs while the grid is being rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// The Birthday and Anniversary import review. It reads the two hand-filled tables, shows every row
    /// under one of four decisions - Link, Create new, Skip and Later - and applies them on the button
    /// click. Every query runs on a worker, so the screen keeps painting on a slow connection.
    /// </summary>
    public sealed class FormBirthdayImport : Form
    {
        /// <summary>
        /// One preview read, kept together so a failed read still has a result to return.
        /// </summary>
        private sealed record PreviewRead(PeopleImportSource? Source, PeopleImportPlan? Plan, string Problem);

        private readonly Label _intro;
        private readonly Label _summary;
        private readonly CheckBox _showDone;
        private readonly DataGridView _grid;
        private readonly RockPillButton _preview;
        private readonly RockPillButton _apply;
        private readonly RockPillButton _close;
        private readonly DataGridViewComboBoxColumn _actionColumn;

        /// <summary>
        /// Set together by PreviewAsync, so after a read they are either both null or both
        /// non-null; ApplyAsync does nothing unless both are present.
        /// </summary>
        private PeopleImportSource? _source;
        private PeopleImportPlan? _plan;
        /// <summary>
        /// True while a worker is running; PreviewAsync and ApplyAsync return at once when it is
        /// set, so a second click during a read or an apply starts nothing.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Raised by FillGrid so that CellValueChanged events fired while cells are filled in are
        /// not written back into the plan rows.
        /// </summary>
        private bool _filling;

        public FormBirthdayImport()
        {
            Name = "FormBirthdayImport";
            Text = Strings.Get("BirthdayImport_Title");
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(1180, 720);
            MinimumSize = new Size(900, 520);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11f);
            ShowInTaskbar = false;
            MinimizeBox = false;

            _intro = new Label
            {
                Name = "LabelBirthdayImportIntro",
                Text = Strings.Get("BirthdayImport_Intro"),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 72,
                Padding = new Padding(12, 10, 12, 0),
                ForeColor = RockTheme.Label
            };
            LorleVelToolTips.Set(_intro, "BirthdayImport_LabelBirthdayImportIntro_ToolTip", false);

            _summary = new Label
            {
                Name = "LabelBirthdayImportSummary",
                Text = Strings.Get("BirthdayImport_Loading"),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 32,
                Padding = new Padding(12, 4, 12, 0),
                Font = new Font("Segoe UI Semibold", 11f),
                ForeColor = RockTheme.Header
            };
            LorleVelToolTips.Set(_summary, "BirthdayImport_LabelBirthdayImportSummary_ToolTip", false);

            _showDone = new CheckBox
            {
                Name = "CheckBoxBirthdayImportShowDone",
                Text = Strings.Get("BirthdayImport_ShowDone"),
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(12, 0, 0, 4)
            };
            LorleVelToolTips.Set(_showDone, "BirthdayImport_CheckBoxBirthdayImportShowDone_ToolTip", false);
            // Toggling only rebuilds the grid from the plan already held; it does not query the
            // database again.
            _showDone.CheckedChanged += (_, _) => FillGrid();

            _grid = new DataGridView
            {
                Name = "GridBirthdayImport",
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White,
                EditMode = DataGridViewEditMode.EditOnEnter
            };
            LorleVelToolTips.Set(_grid, "BirthdayImport_GridBirthdayImport_ToolTip", false);

            AddTextColumn("ColumnSource", "BirthdayImport_ColumnSource", 10f);
            AddTextColumn("ColumnNames", "BirthdayImport_ColumnNames", 18f);
            AddTextColumn("ColumnDate", "BirthdayImport_ColumnDate", 10f);
            AddTextColumn("ColumnStatus", "BirthdayImport_ColumnStatus", 11f);
            AddTextColumn("ColumnReason", "BirthdayImport_ColumnReason", 20f);
            AddTextColumn("ColumnMatch", "BirthdayImport_ColumnMatch", 22f);

            _actionColumn = new DataGridViewComboBoxColumn
            {
                Name = "ColumnAction",
                HeaderText = Strings.Get("BirthdayImport_ColumnAction"),
                FillWeight = 18f,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton,
                FlatStyle = FlatStyle.Flat,
                ToolTipText = Strings.Get("BirthdayImport_ColumnAction_ToolTip")
            };
            _grid.Columns.Add(_actionColumn);
            _grid.CellValueChanged += Grid_CellValueChanged;
            // Committing as soon as the cell is dirty makes a combo pick raise CellValueChanged at
            // once, rather than when focus leaves the cell, so row.Choice is already current when
            // Apply is clicked.
            _grid.CurrentCellDirtyStateChanged += (_, _) =>
            {
                if (_grid.IsCurrentCellDirty)
                {
                    _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            _grid.DataError += (_, args) =>
            {
                // A combo box rejects a value that is not one of its items; logging it keeps the dialog up.
                SimpleFileLogger.LogWarning("Birthday import: the review list rejected a value.", args.Exception);
                // Clearing ThrowException suppresses the grid's default error dialog for the
                // rejected value.
                args.ThrowException = false;
            };

            FlowLayoutPanel buttons = new()
            {
                Name = "FlowBirthdayImportButtons",
                Dock = DockStyle.Bottom,
                Height = 60,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(8, 10, 8, 8),
                BackColor = RockTheme.Page
            };

            _close = Pill("ButtonBirthdayImportClose", "BirthdayImport_Close", primary: false);
            _apply = Pill("ButtonBirthdayImportApply", "BirthdayImport_Apply", primary: true);
            _preview = Pill("ButtonBirthdayImportPreview", "BirthdayImport_Preview", primary: false);

            _close.Click += (_, _) => Close();
            // ConfigureAwait(true) resumes on the UI thread, which the code after each await needs
            // because it touches controls.
            _apply.Click += async (_, _) => await ApplyAsync().ConfigureAwait(true);
            _preview.Click += async (_, _) => await PreviewAsync().ConfigureAwait(true);

            buttons.Controls.Add(_close);
            buttons.Controls.Add(_apply);
            buttons.Controls.Add(_preview);

            // WinForms docks the last-added control first, so the buttons claim the bottom and the
            // intro, summary and checkbox stack down from the top; the grid, added first, fills
            // only the space left over.
            Controls.Add(_grid);
            Controls.Add(_showDone);
            Controls.Add(_summary);
            Controls.Add(_intro);
            Controls.Add(buttons);

            // The first read waits until the window is visible, so the loading caption shows while
            // the query runs.
            Shown += async (_, _) => await PreviewAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Columns are read-only and sort on a header click; FillWeight values are relative shares
        /// of the width, so weights of 10 and 20 split their space 1:2.
        /// </summary>
        private void AddTextColumn(string name, string headerKey, float weight)
        {
            DataGridViewTextBoxColumn column = new()
            {
                Name = name,
                HeaderText = Strings.Get(headerKey),
                ReadOnly = true,
                FillWeight = weight,
                SortMode = DataGridViewColumnSortMode.Automatic
            };
            _grid.Columns.Add(column);
        }

        /// <summary>
        /// The tooltip key is built from the control name, so "ButtonBirthdayImportClose" looks up
        /// "BirthdayImport_ButtonBirthdayImportClose_ToolTip"; a non-primary button gets the light
        /// style with header-coloured text.
        /// </summary>
        private static RockPillButton Pill(string name, string textKey, bool primary)
        {
            RockPillButton button = new()
            {
                Name = name,
                Text = Strings.Get(textKey),
                AccessibleName = Strings.Get(textKey),
                Font = new Font("Segoe UI Semibold", 12f),
                Size = new Size(190, 38),
                CenterText = true,
                IsLight = !primary,
                ForeColor = primary ? Color.White : RockTheme.Header,
                UseVisualStyleBackColor = false,
                Margin = new Padding(8, 0, 0, 0)
            };
            LorleVelToolTips.Set(button, "BirthdayImport_" + name + "_ToolTip", false);
            return button;
        }

        /// <summary>
        /// Reads the two tables and builds the plan on a worker, so the window stays responsive.
        /// </summary>
        private async Task PreviewAsync()
        {
            if (_busy || IsDisposed)
            {
                return;
            }

            SetBusy(true, Strings.Get("BirthdayImport_Loading"));
            PreviewRead read;
            try
            {
                // The database read and planning run off the UI thread, and the continuation comes
                // back to it.
                read = await Task.Run(ReadPreview).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Birthday import: the preview could not be built.", ex);
                // A thrown failure becomes a read with no source and no plan, so the null branch
                // below handles it the same way as a ReadSource call that returned null with a
                // problem text.
                read = new PreviewRead(null, null, ex.Message);
            }

            // The window may have been closed while the worker ran, and touching its disposed
            // controls would throw.
            if (IsDisposed)
            {
                return;
            }

            (PeopleImportSource? source, PeopleImportPlan? plan, string problem) = read;
            // SetBusy(false) leaves the summary text alone; FillGrid then overwrites it and sets
            // the Apply button's final state.
            SetBusy(false, string.Empty);
            if (source == null || plan == null)
            {
                // Dropping both the old source and the old plan empties the grid and disables
                // Apply, so rows from an earlier read can't be applied after a failed one.
                _source = null;
                _plan = null;
                FillGrid();
                OwnedDialog.ShowMessage(this,
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("BirthdayImport_ReadFailed"), problem),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _source = source;
            _plan = plan;
            FillGrid();
        }

        /// <summary>
        /// Runs on the worker; a plan is built only when ReadSource returned a source, and its
        /// problem text is passed on either way.
        /// </summary>
        private static PreviewRead ReadPreview()
        {
            PeopleImportSource? source = PeopleImportDatabase.Instance.ReadSource(out string problem);
            PeopleImportPlan? plan = source == null ? null : PeopleImportPlanner.Build(source);
            return new PreviewRead(source, plan, problem);
        }

        private async Task ApplyAsync()
        {
            if (_busy || _plan == null || _source == null)
            {
                return;
            }

            // Ends any combo edit still open so that the counts below see the latest pick.
            _grid.EndEdit();
            // Done rows are left out, and Later is not counted. For example, 3 Link rows plus 2
            // Later rows give a confirmation of 3, 0, 0; if every open row is Later, the Nothing
            // message appears instead.
            List<PeopleImportRow> open = _plan.Rows.Where(row => row.Kind != PeopleImportKind.Done).ToList();
            int link = open.Count(row => row.Choice == PeopleImportChoice.Link);
            int create = open.Count(row => row.Choice == PeopleImportChoice.CreateNew);
            int skip = open.Count(row => row.Choice == PeopleImportChoice.Skip);
            if (link + create + skip == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("BirthdayImport_Nothing"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string question = string.Format(CultureInfo.CurrentCulture, Strings.Get("BirthdayImport_ConfirmApply"), link, create, skip);
            if (OwnedDialog.ShowMessage(this, question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                != DialogResult.Yes)
            {
                return;
            }

            SetBusy(true, Strings.Get("BirthdayImport_Applying"));
            // Non-null locals are captured for the worker lambda, so it does not read the nullable
            // fields from another thread.
            PeopleImportPlan plan = _plan;
            PeopleImportSource source = _source;
            PeopleImportApplyResult result;
            try
            {
                result = await Task.Run(() => PeopleImportDatabase.Instance.Apply(plan, source)).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Birthday import: Apply stopped before it finished.", ex);
                // The exception message is wrapped in a result so that the branch below reports it
                // like any other outcome.
                result = new PeopleImportApplyResult { Problem = ex.Message };
            }

            if (IsDisposed)
            {
                return;
            }

            SetBusy(false, string.Empty);
            // The Applied format takes six values in this order: linked, created, households
            // created, skipped, birth dates filled and anniversaries filled; the name-skip summary
            // is appended after them.
            if (result.Saved)
            {
                OwnedDialog.ShowMessage(this,
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("BirthdayImport_Applied"),
                        result.Linked, result.Created, result.HouseholdsCreated, result.Skipped, result.BirthDatesFilled, result.AnniversariesFilled)
                        + PersonNameRules.SkippedSummary(result.NameSkips),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                OwnedDialog.ShowMessage(this,
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("BirthdayImport_ApplyFailed"), result.Problem),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Re-read after Apply, so the window shows what the database now holds rather than the old plan.
            await PreviewAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Apply is enabled only when a plan exists and nothing is running; the caption is written
        /// only when work starts, and whatever runs next replaces it.
        /// </summary>
        private void SetBusy(bool busy, string caption)
        {
            _busy = busy;
            _preview.Enabled = !busy;
            _apply.Enabled = !busy && _plan != null;
            _grid.Enabled = !busy;
            _showDone.Enabled = !busy;
            UseWaitCursor = busy;
            if (busy)
            {
                _summary.Text = caption;
            }
        }

        private void FillGrid()
        {
            _filling = true;
            try
            {
                // Clearing first keeps a show-done toggle or a second read from duplicating rows.
                _grid.Rows.Clear();
                if (_plan == null)
                {
                    _summary.Text = string.Empty;
                    _apply.Enabled = false;
                    return;
                }

                // The summary gets five counts: Sure, Review, New, Done, and rows without a name.
                _summary.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("BirthdayImport_Summary"),
                    _plan.Count(PeopleImportKind.Sure), _plan.Count(PeopleImportKind.Review),
                    _plan.Count(PeopleImportKind.New), _plan.Count(PeopleImportKind.Done), _plan.RowsWithoutName);

                // Done rows are hidden unless the checkbox is ticked; Review rows come first, then
                // New, then Sure, then everything else. OrderBy is stable, so rows of the same
                // kind keep the plan's order.
                IEnumerable<PeopleImportRow> shown = _plan.Rows.Where(row => _showDone.Checked || row.Kind != PeopleImportKind.Done)
                    .OrderBy(row => KindOrder(row.Kind));
                foreach (PeopleImportRow row in shown)
                {
                    // The values follow the column order, and the trailing null fills the action
                    // column, which is set below. Table "birthdays" gets the birthday label and
                    // any other table the anniversary label; the reason key is
                    // "BirthdayImport_Reason" followed by the enum name.
                    int index = _grid.Rows.Add(
                        Strings.Get(row.SourceTable == "birthdays" ? "BirthdayImport_SourceBirthday" : "BirthdayImport_SourceAnniversary"),
                        row.Names,
                        row.Date.HasValue ? row.Date.Value.ToString("d", CultureInfo.CurrentCulture) : string.Empty,
                        KindText(row.Kind),
                        row.Reason == PeopleImportReason.None ? string.Empty : Strings.Get("BirthdayImport_Reason" + row.Reason),
                        MatchText(row),
                        null);
                    DataGridViewRow gridRow = _grid.Rows[index];
                    gridRow.Tag = row;

                    // The combo items are the localized texts of the allowed choices. A row with
                    // no allowed choice gets a single empty item and becomes read-only, because a
                    // combo cell raises DataError for a value that is not among its items.
                    DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)gridRow.Cells[_actionColumn.Index];
                    IReadOnlyList<PeopleImportChoice> allowed = PeopleImportPlanner.AllowedChoices(row);
                    if (allowed.Count == 0)
                    {
                        cell.Items.Add(string.Empty);
                        cell.Value = string.Empty;
                        cell.ReadOnly = true;
                    }
                    else
                    {
                        foreach (PeopleImportChoice choice in allowed)
                        {
                            cell.Items.Add(ChoiceText(choice));
                        }
                        // This resets the plan row itself, not just the display, so a later Apply
                        // also sees Later for that row.
                        if (!allowed.Contains(row.Choice))
                        {
                            row.Choice = PeopleImportChoice.Later;
                        }
                        cell.Value = ChoiceText(row.Choice);
                    }

                    // Review rows get a pale yellow background and Done rows grey text, so the
                    // rows still needing a decision stand out.
                    if (row.Kind == PeopleImportKind.Review)
                    {
                        gridRow.DefaultCellStyle.BackColor = Color.FromArgb(255, 248, 225);
                    }
                    else if (row.Kind == PeopleImportKind.Done)
                    {
                        gridRow.DefaultCellStyle.ForeColor = Color.DimGray;
                    }
                }

                // This counts every non-Done row in the plan, not only the rows shown in the grid.
                _apply.Enabled = !_busy && _plan.Rows.Any(row => row.Kind != PeopleImportKind.Done);
            }
            finally
            {
                _filling = false;
            }
        }

        /// <summary>
        /// Maps the displayed text back to a choice by comparing it ordinally with ChoiceText for
        /// each choice allowed on the tagged row; when nothing matches, row.Choice is left as it
        /// was.
        /// </summary>
        private void Grid_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
        {
            if (_filling || e.RowIndex < 0 || e.ColumnIndex != _actionColumn.Index)
            {
                return;
            }
            DataGridViewRow gridRow = _grid.Rows[e.RowIndex];
            if (gridRow.Tag is not PeopleImportRow row)
            {
                return;
            }

            string picked = Convert.ToString(gridRow.Cells[e.ColumnIndex].Value, CultureInfo.CurrentCulture) ?? string.Empty;
            foreach (PeopleImportChoice choice in PeopleImportPlanner.AllowedChoices(row))
            {
                if (string.Equals(ChoiceText(choice), picked, StringComparison.Ordinal))
                {
                    row.Choice = choice;
                    break;
                }
            }
        }

        /// <summary>
        /// Gives the display order used by FillGrid: Review 0, New 1, Sure 2, and 3 for any other
        /// kind, including Done.
        /// </summary>
        private static int KindOrder(PeopleImportKind kind) =>
            kind switch
            {
                PeopleImportKind.Review => 0,
                PeopleImportKind.New => 1,
                PeopleImportKind.Sure => 2,
                _ => 3
            };

        /// <summary>
        /// The resource key is the prefix plus the enum name, so Review looks up
        /// "BirthdayImport_KindReview"; ChoiceText below builds its keys the same way.
        /// </summary>
        private static string KindText(PeopleImportKind kind) => Strings.Get("BirthdayImport_Kind" + kind);

        private static string ChoiceText(PeopleImportChoice choice) => Strings.Get("BirthdayImport_Choice" + choice);

        /// <summary>
        /// For each slot linked to a positive PersonId found among its candidates, adds the name
        /// followed by the household, birth date and count of other candidates in parentheses;
        /// three candidates, for example, show 2 others. A slot without a person but with a pending
        /// key adds the pending label, and any other slot adds nothing. The parts are joined with
        /// "; ".
        /// </summary>
        private static string MatchText(PeopleImportRow row)
        {
            List<string> bits = new();
            foreach (PeopleImportSlot slot in row.Slots)
            {
                if (slot.PersonId > 0)
                {
                    PeopleImportPerson? person = slot.Candidates.FirstOrDefault(candidate => candidate.PersonId == slot.PersonId);
                    if (person != null)
                    {
                        // Trim removes the joining space when the first or last name is empty.
                        string who = (person.FirstName + " " + person.LastName).Trim();
                        List<string> also = new();
                        if (person.HouseholdName.Length > 0)
                        {
                            also.Add(person.HouseholdName);
                        }
                        if (person.BirthDate.HasValue)
                        {
                            also.Add(CalendarDay.Format(person.BirthDate));
                        }
                        if (slot.Candidates.Count > 1)
                        {
                            also.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("BirthdayImport_MatchOthers"), slot.Candidates.Count - 1));
                        }
                        bits.Add(also.Count == 0 ? who : who + " (" + string.Join(", ", also) + ")");
                    }
                }
                else if (slot.PendingKey.Length > 0)
                {
                    bits.Add(Strings.Get("BirthdayImport_MatchPending"));
                }
            }
            return string.Join("; ", bits);
        }
    }
}
