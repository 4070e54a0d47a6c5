/*
 * Shows and edits the plan for one year. The year box picks the year. RefreshPlan makes sure a
 * plan exists in the shared YearPlanDatabase, records the user as present, reloads the items into
 * _items and redraws the month-grouped list, the totals and the line naming other users who have
 * the plan open. Each action (remove, submit, approve, send back) works on the selected item
 * together with its RowVersion, shows the message for the code that comes back and then refreshes
 * silently; adding and editing go through a FormYearPlanItem dialog and refresh only when it
 * returns OK. A timer, started once the form is shown, repeats the silent refresh. Compare builds
 * _comparison from approved expense lines, and later refreshes and the PDF reuse it.
 */
namespace PrineZo.Forms
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using PrineZo.Security;

    public class FormYearPlan : Form
    {
        // Holds the ministry comparison once the user has clicked Compare.
        private System.Collections.Generic.List<YearPlanMinistryComparison> _comparison;

        // Holds the plan id while the form is open.
        private int _planId;

        // Stops the year control from refreshing
        // while the form sets its first year.
        private bool _loadingYear;

        // Whether this user can change plan items.
        private bool _canEdit;

        // Whether this user has the Approve permission.
        private bool _canApprove;

        private System.ComponentModel.IContainer components;
        private Label LabelYear;
        private NumericUpDown NumericUpDownYear;
        private Label LabelAlsoOpen;
        private Label LabelItems;
        private ListView ListViewItems;
        private Label LabelTotals;
        private TextBox TextBoxTotals;
        private Label LabelSendBack;
        private TextBox TextBoxSendBack;
        /// <summary>
        /// These buttons all sit on the bottom bar; the constructor enables the ones that change
        /// items or approve them according to the user's permissions.
        /// </summary>
        private PrineZo.UI.RockPillButton ButtonCopyLastYear;
        private PrineZo.UI.RockPillButton ButtonAdd;
        private PrineZo.UI.RockPillButton ButtonEdit;
        private PrineZo.UI.RockPillButton ButtonRemove;
        private PrineZo.UI.RockPillButton ButtonSubmit;
        private PrineZo.UI.RockPillButton ButtonRefresh;
        private PrineZo.UI.RockPillButton ButtonApprove;
        private PrineZo.UI.RockPillButton ButtonSendBack;
        private PrineZo.UI.RockPillButton ButtonPrint;
        private PrineZo.UI.RockPillButton ButtonSavePdf;
        private PrineZo.UI.RockPillButton ButtonCompare;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;

        /// <summary>
        /// Every plan call this form makes goes through this shared instance: ensuring the plan,
        /// presence, listing, copying, removing, submitting, approving and sending back.
        /// </summary>
        private readonly YearPlanDatabase _plans = YearPlanDatabase.Instance;
        /// <summary>
        /// Never reassigned, only cleared and refilled by RefreshPlan. Selected, FillList,
        /// ShowTotals, Compare and BuildPdf all read it, so a load that returns null leaves the
        /// previous items in place.
        /// </summary>
        private readonly System.Collections.Generic.List<YearPlanItemModel> _items =
            new System.Collections.Generic.List<YearPlanItemModel>();
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the refresh it starts can touch
        /// controls directly; OnFormClosed stops and disposes it.
        /// </summary>
        private readonly System.Windows.Forms.Timer _refresh = new System.Windows.Forms.Timer();

        public FormYearPlan()
        {
            // Must run first, because everything below uses the controls it creates.
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);

            // The permissions are read once here. Each handler checks the same flags again, so an
            // action still refuses if its button is somehow enabled without the right.
            this._canEdit = PrineZo.Security.UserContext.CanUpdate("YearPlan");
            this._canApprove = PrineZo.Security.UserContext.CanUpdate("YearPlanApprove");
            this.ButtonCopyLastYear.Enabled = this._canEdit;
            this.ButtonAdd.Enabled = this._canEdit;
            this.ButtonEdit.Enabled = this._canEdit;
            this.ButtonRemove.Enabled = this._canEdit;
            this.ButtonSubmit.Enabled = this._canEdit;
            this.ButtonApprove.Enabled = this._canApprove;
            this.ButtonSendBack.Enabled = this._canApprove;

            // Columns are added in the order FillList adds subitems: title, ministry, status,
            // cost, room, staffing, changed; widths are in pixels.
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnItem"), 220);
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnMinistry"), 140);
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnStatus"), 110);
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnCost"), 100);
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnRoom"), 140);
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnStaffing"), 140);
            this.ListViewItems.Columns.Add(Strings.Get("YearPlan_ColumnChanged"), 180);

            // While _loadingYear is set, NumericUpDownYear_ValueChanged does nothing, so this
            // assignment does not trigger a load and the first refresh waits for Shown. The
            // default is next year, e.g. 2027 when today is in 2026. The value must lie in the
            // box's range of 2000 to 2100, or NumericUpDown throws.
            this._loadingYear = true;
            this.NumericUpDownYear.Value = System.DateTime.Today.Year + 1;
            this._loadingYear = false;

            // TotalMilliseconds is a double; the cast drops any fraction of a millisecond.
            this._refresh.Interval = (int)YearPlanRules.RefreshEvery.TotalMilliseconds;
            // Timer ticks refresh silently, so a failed load does not pop up a message on every
            // interval.
            this._refresh.Tick += (_, _) => this.RefreshPlan(true);
            // The first load runs on Shown rather than in the constructor, so a message from this
            // non-silent load appears over a visible form. The timer starts only after that first
            // load.
            this.Shown += (_, _) =>
            {
                this.RefreshPlan(false);
                this._refresh.Start();
            };
        }

        // Stops the refresh timer when the form closes.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer is stopped before the base close handling so no later tick runs a refresh
            // against a closing form.
            this._refresh.Stop();
            this._refresh.Dispose();
            base.OnFormClosed(e);
        }

        private void NumericUpDownYear_ValueChanged(object sender, EventArgs e)
        {
            // Skips the change the constructor makes while it sets the first year.
            if (this._loadingYear)
            {
                return;
            }

            // A comparison belongs to one year. It is dropped before loading the new year;
            // otherwise RefreshPlan would rebuild it from the old year's spent amounts.
            this._comparison = null;
            this.RefreshPlan(false);
        }

        private void ButtonRefresh_Click(object sender, EventArgs e)
        {
            this.RefreshPlan(false);
        }

        private void ButtonCopyLastYear_Click(object sender, EventArgs e)
        {
            if (!this._canEdit)
            {
                this.Tell(Strings.Get("YearPlan_NeedEdit"));
                return;
            }

            (int userId, string userName, int _) = Actor();
            // CopyLastYear returns how many items it copied into the year shown. Zero gives the
            // nothing-copied text; any other count is formatted into YearPlan_CopyDone.
            int copied = this._plans.CopyLastYear((int)this.NumericUpDownYear.Value, userId, userName);
            this.Tell(copied == 0
                ? Strings.Get("YearPlan_CopyNone")
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("YearPlan_CopyDone"), copied));
            this.RefreshPlan(true);
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            if (!this._canEdit)
            {
                this.Tell(Strings.Get("YearPlan_NeedEdit"));
                return;
            }

            using (FormYearPlanItem form = new FormYearPlanItem())
            {
                // The new item is tied to the _planId and year from the last refresh. _planId is
                // not positive when EnsurePlan returned no plan.
                form.PrepareNew(this._planId, (int)this.NumericUpDownYear.Value);
                // The list reloads only when the dialog returns OK; a cancelled dialog changes
                // nothing here.
                if (OwnedDialog.Show(this, form) == DialogResult.OK)
                {
                    this.RefreshPlan(true);
                }
            }
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            this.EditSelected();
        }

        private void ListViewItems_DoubleClick(object sender, EventArgs e)
        {
            this.EditSelected();
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            if (!this._canEdit)
            {
                this.Tell(Strings.Get("YearPlan_NeedEdit"));
                return;
            }

            YearPlanItemModel item = this.Selected();
            if (item == null)
            {
                this.Tell(Strings.Get("YearPlan_SelectItem"));
                return;
            }

            // The RowVersion from the last load goes with the request. Whatever code comes back is
            // turned into a message, and the list is reloaded to show the current state.
            YearPlanActionResult result = this._plans.RemoveItem(item.ItemId, item.RowVersion);
            this.Tell(YearPlanMessages.For(result.Code));
            this.RefreshPlan(true);
        }

        private void ButtonSubmit_Click(object sender, EventArgs e)
        {
            if (!this._canEdit)
            {
                this.Tell(Strings.Get("YearPlan_NeedEdit"));
                return;
            }

            YearPlanItemModel item = this.Selected();
            if (item == null)
            {
                this.Tell(Strings.Get("YearPlan_SelectItem"));
                return;
            }

            (int userId, string userName, int _) = Actor();
            // As with Remove, the version read at the last refresh is sent, and the result is
            // reported and reloaded whether it succeeded or not.
            YearPlanActionResult result = this._plans.Submit(item.ItemId, item.RowVersion, userId, userName);
            this.Tell(YearPlanMessages.For(result.Code));
            this.RefreshPlan(true);
        }

        private void ButtonApprove_Click(object sender, EventArgs e)
        {
            if (!this._canApprove)
            {
                this.Tell(Strings.Get("YearPlan_NeedApprove"));
                return;
            }

            YearPlanItemModel item = this.Selected();
            if (item == null)
            {
                this.Tell(Strings.Get("YearPlan_SelectItem"));
                return;
            }

            (int userId, string userName, int personId) = Actor();
            // The final false marks the first attempt. The call is repeated with true only after
            // the user agrees below.
            YearPlanActionResult result = this._plans.Approve(
                item.ItemId, item.RowVersion, userId, userName, personId, false);

            // The room is already booked. Do not refuse:
            // show it and offer the choice of continuing.
            if (result.Code == "RoomAsk")
            {
                // With no main window there is nothing to ask through, so the approval stops
                // without a message or refresh.
                if (PrineZoMain.Instance == null)
                {
                    return;
                }

                string answer = PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("YearPlan_Form_Text"),
                    Strings.Get("YearPlan_RoomAsk"),
                    Strings.Get("YearPlan_Yes"),
                    false,
                    string.Empty,
                    Strings.Get("YearPlan_No"),
                    false,
                    "",
                    false);
                // Anything but the exact Yes text cancels, leaving the item as it was.
                if (answer != Strings.Get("YearPlan_Yes"))
                {
                    return;
                }

                // The retry uses the RowVersion of the stored row returned with RoomAsk when there
                // is one, so it matches what the database last reported; otherwise it reuses the
                // version from the list.
                int version = result.Stored != null ? result.Stored.RowVersion : item.RowVersion;
                result = this._plans.Approve(item.ItemId, version, userId, userName, personId, true);
            }

            // Reports the final result: the first call's result when no room question came up,
            // otherwise the retry's result.
            this.Tell(YearPlanMessages.For(result.Code));
            this.RefreshPlan(true);
        }

        private void ButtonSendBack_Click(object sender, EventArgs e)
        {
            if (!this._canApprove)
            {
                this.Tell(Strings.Get("YearPlan_NeedApprove"));
                return;
            }

            YearPlanItemModel item = this.Selected();
            if (item == null)
            {
                this.Tell(Strings.Get("YearPlan_SelectItem"));
                return;
            }

            (int userId, string userName, int _) = Actor();
            // The reason in TextBoxSendBack is sent exactly as typed, even when empty. It is
            // cleared only when the result is Ok, so a refused send-back keeps the text for
            // another try.
            YearPlanActionResult result = this._plans.SendBack(
                item.ItemId, item.RowVersion, this.TextBoxSendBack.Text, userId, userName);
            this.Tell(YearPlanMessages.For(result.Code));
            if (result.Ok)
            {
                this.TextBoxSendBack.Clear();
            }

            this.RefreshPlan(true);
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            // BuildPdf reports failure as an empty array, which is checked before any preview
            // opens.
            byte[] pdf = this.BuildPdf();
            if (pdf.Length == 0)
            {
                this.Tell(Strings.Get("YearPlan_PdfFailed"));
                return;
            }

            // PdfName gives the suggested file name, e.g. Year-plan-2027.pdf.
            PdfSheetPrint.PreviewThenChoosePrinter(this, pdf, this.PdfName(), Strings.Get("YearPlan_PrintTitle"));
        }

        private void ButtonSavePdf_Click(object sender, EventArgs e)
        {
            byte[] pdf = this.BuildPdf();
            if (pdf.Length == 0)
            {
                this.Tell(Strings.Get("YearPlan_PdfFailed"));
                return;
            }

            // The dialog is created inside using, so it is disposed on every path, including the
            // cancel and failure returns.
            using (SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = this.PdfName(),
                Filter = "PDF|*.pdf",
                Title = Strings.Get("YearPlan_ButtonSavePdf_Text")
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                // Only IO and access errors are caught and logged; the saved message appears only
                // after the write completes.
                try
                {
                    File.WriteAllBytes(dialog.FileName, pdf);
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    SimpleFileLogger.LogError("Could not save the year plan PDF.", exception);
                    this.Tell(Strings.Get("YearPlan_PdfFailed"));
                    return;
                }

                this.Tell(Strings.Get("YearPlan_PdfSaved"));
            }
        }

        private void ButtonCompare_Click(object sender, EventArgs e)
        {
            // The expense search spans 1 January to 31 December of the year shown.
            int year = (int)this.NumericUpDownYear.Value;

            // The expense requests approved in the year,
            // taken per line so that each line keeps its own
            // account name.
            System.Collections.Generic.List<YearPlanMoneyLine> spent =
                new System.Collections.Generic.List<YearPlanMoneyLine>();
            try
            {
                System.Collections.Generic.List<ExpensesDatabase.ExpenseRequest> requests =
                    ExpensesDatabase.Instance.GetRequests(
                        new System.DateTime(year, 1, 1), new System.DateTime(year, 12, 31), null, null);
                foreach (ExpensesDatabase.ExpenseRequest request in requests)
                {
                    // Only requests whose status is exactly "Approved" count; any other status
                    // adds nothing.
                    if (request.Status != "Approved")
                    {
                        continue;
                    }

                    foreach (ExpensesDatabase.ExpenseLine line in request.Lines)
                    {
                        // Each line becomes its own money line named by its account, e.g. two
                        // lines of 30 and 20 give two entries; YearPlanRules.Compare matches them
                        // against the planned totals.
                        spent.Add(new YearPlanMoneyLine
                        {
                            Name = line.AccountName,
                            Amount = line.Amount
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure while reading expenses is logged and reported, and the return leaves
                // any earlier comparison as it was.
                SimpleFileLogger.LogError("Could not compare the year plan with Expenses.", exception);
                this.Tell(Strings.Get("YearPlan_CompareFailed"));
                return;
            }

            // Uses the items from the last refresh. Once _comparison is set, ShowTotals and later
            // refreshes switch into comparison mode until the year changes.
            this._comparison = YearPlanRules.Compare(YearPlanRules.PlannedTotals(this._items), spent).ToList();
            this.ShowTotals();
        }

        /// <summary>
        /// Opens the help for this form.
        /// </summary>
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // The help text comes from the string table, under the topic and body keys for this
            // form.
            PrineZo.HelpForms.FormGeneralHelp.Show(
                this,
                Strings.Get("YearPlan_HelpTopic"),
                Strings.Get("YearPlan_HelpBody"),
                "Monthly calendar");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // Also reached through Escape, since ButtonClose is the form's CancelButton; closing
            // runs OnFormClosed, which stops the timer.
            this.Close();
        }

        /// <summary>
        /// Opens the conflict dialog filled with two fixed sample versions of one item; nothing
        /// from the plan is read or changed.
        /// </summary>
        private void ShowYearPlanConflictForScreenshot_Click(object sender, EventArgs e)
        {
            using (FormYearPlanConflict form = new FormYearPlanConflict())
            {
                form.ShowVersions(
                    "Choir rehearsal\n2027-01-03 09:00\nDraft\n40.00",
                    "Choir rehearsal\n2027-01-03 10:00\nProposed\n40.00\nSam Carter");
                OwnedDialog.Show(this, form);
            }
        }

        private void EditSelected()
        {
            // Shared by the Edit button and double-click, so both follow the same permission and
            // selection checks.
            if (!this._canEdit)
            {
                this.Tell(Strings.Get("YearPlan_NeedEdit"));
                return;
            }

            YearPlanItemModel item = this.Selected();
            if (item == null)
            {
                this.Tell(Strings.Get("YearPlan_SelectItem"));
                return;
            }

            using (FormYearPlanItem form = new FormYearPlanItem())
            {
                // The dialog loads the item by its id rather than taking this list's copy.
                form.LoadItem(item.ItemId);
                if (OwnedDialog.Show(this, form) == DialogResult.OK)
                {
                    this.RefreshPlan(true);
                }
            }
        }

        private void RefreshPlan(bool silent)
        {
            // The plan id is worked out again for the year shown on every refresh, so _planId
            // always follows the year box.
            int year = (int)this.NumericUpDownYear.Value;
            (int userId, string userName, int _) = Actor();

            // EnsurePlan runs on every refresh, timer ticks included. A non-positive id means
            // there is no plan: presence is not recorded and no other users are looked up.
            this._planId = this._plans.EnsurePlan(year, userId, userName);
            if (this._planId > 0)
            {
                this._plans.TouchPresence(this._planId, userId, userName);
            }

            System.Collections.Generic.List<YearPlanItemModel> items = this._plans.ListItems(year);
            // A null list means the load failed. The items, list and totals stay as they were, and
            // only a non-silent refresh says so.
            if (items == null)
            {
                if (!silent)
                {
                    this.Tell(Strings.Get("YearPlan_NotFound"));
                }

                return;
            }

            this._items.Clear();
            this._items.AddRange(items);

            // If the comparison is already on, refresh it as well,
            // so that a completed item gets its spent amount
            // without needing to click Compare again.
            if (this._comparison != null)
            {
                // The right-hand side is evaluated before the assignment, so SpentFromComparison
                // still reads the old rows while the new comparison is built.
                this._comparison = YearPlanRules.Compare(
                    YearPlanRules.PlannedTotals(this._items),
                    this.SpentFromComparison()).ToList();
            }

            this.FillList();
            this.ShowTotals();

            // The other users who have this plan open, excluding this user; with no plan an empty
            // list is used, so the label reads that nobody else is there.
            System.Collections.Generic.IReadOnlyList<string> others = this._planId > 0
                ? this._plans.OthersOpen(this._planId, userId, System.DateTime.Now)
                : System.Array.Empty<string>();
            this.LabelAlsoOpen.Text = others.Count == 0
                ? Strings.Get("YearPlan_NobodyElse")
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("YearPlan_AlsoOpen"), string.Join(", ", others));

            // A non-empty headcount line is appended after two spaces; an empty one adds nothing.
            string headcount = WorshipHeadcountExposure.YearLine(year);
            if (headcount.Length > 0)
            {
                this.LabelAlsoOpen.Text += "  " + headcount;
            }
        }

        // Fills the list, grouped by the month each item starts in.
        private void FillList()
        {
            // The selected item's id is saved before the list is cleared and is reselected below,
            // so a timer refresh keeps the user's selection. A Tag that is not an int counts as no
            // selection.
            int? selectedId = this.ListViewItems.SelectedItems.Count > 0 && this.ListViewItems.SelectedItems[0].Tag is int id
                ? id
                : (int?)null;
            // BeginUpdate holds off redrawing until EndUpdate, so the list does not repaint once
            // for every item added.
            this.ListViewItems.BeginUpdate();
            this.ListViewItems.Items.Clear();
            this.ListViewItems.Groups.Clear();

            System.Collections.Generic.Dictionary<string, ListViewGroup> groups =
                new System.Collections.Generic.Dictionary<string, ListViewGroup>();
            // Items are sorted by start time, then by title ignoring case. Groups are therefore
            // created in calendar order, each by the first item of its month.
            foreach (YearPlanItemModel item in this._items.OrderBy(item => item.StartsAt).ThenBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase))
            {
                // The invariant key, e.g. "2027-03", gives one group per month whatever the
                // culture; the header uses the local month name, e.g. "March 2027".
                string key = item.StartsAt.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                if (!groups.TryGetValue(key, out ListViewGroup group))
                {
                    group = new ListViewGroup(item.StartsAt.ToString("MMMM yyyy", CultureInfo.CurrentCulture));
                    groups[key] = group;
                    this.ListViewItems.Groups.Add(group);
                }

                ListViewItem entry = new ListViewItem(item.Title) { Tag = item.ItemId, Group = group };
                // A blank ministry shows the no-ministry text, matching how ShowTotals labels the
                // same case.
                entry.SubItems.Add(string.IsNullOrWhiteSpace(item.Ministry) ? Strings.Get("YearPlan_NoMinistry") : item.Ministry);
                entry.SubItems.Add(YearPlanMessages.Status(item.Status));
                entry.SubItems.Add(item.PlannedCost.ToString("C", CultureInfo.CurrentCulture));
                entry.SubItems.Add(item.RoomName);
                entry.SubItems.Add(StaffSummary(item));
                // The changed cell is the name, then a space and the short date and time, e.g.
                // "ana 03/01/2027 10:00"; with no time it is just the name, and a null name with a
                // time leaves a leading space.
                string when = item.ChangedAt.HasValue
                    ? " " + item.ChangedAt.Value.ToString("g", CultureInfo.CurrentCulture)
                    : string.Empty;
                entry.SubItems.Add((item.ChangedByName ?? string.Empty) + when);
                this.ListViewItems.Items.Add(entry);
                // If the previously selected item is gone after the reload, nothing is selected.
                if (selectedId == item.ItemId)
                {
                    entry.Selected = true;
                }
            }

            this.ListViewItems.EndUpdate();
        }

        // Fills the totals and, after Compare, the comparison with Expenses.
        private void ShowTotals()
        {
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            // Without a comparison, each planned total is listed with its amount; with one, each
            // row shows both planned and spent, in currency format.
            if (this._comparison == null)
            {
                foreach (YearPlanMoneyLine total in YearPlanRules.PlannedTotals(this._items))
                {
                    string ministry = string.IsNullOrWhiteSpace(total.Name) ? Strings.Get("YearPlan_NoMinistry") : total.Name;
                    lines.Add(ministry + "  " + total.Amount.ToString("C", CultureInfo.CurrentCulture));
                }
            }
            else
            {
                foreach (YearPlanMinistryComparison row in this._comparison)
                {
                    string ministry = string.IsNullOrWhiteSpace(row.Ministry) ? Strings.Get("YearPlan_NoMinistry") : row.Ministry;
                    lines.Add(ministry
                        + "  " + Strings.Get("YearPlan_PlannedWord") + " " + row.Planned.ToString("C", CultureInfo.CurrentCulture)
                        + "  " + Strings.Get("YearPlan_SpentWord") + " " + row.Spent.ToString("C", CultureInfo.CurrentCulture));
                }
            }

            // An empty line list shows the no-totals text instead of a blank box.
            this.TextBoxTotals.Text = lines.Count == 0
                ? Strings.Get("YearPlan_NoTotals")
                : string.Join(Environment.NewLine, lines);
        }

        private System.Collections.Generic.List<YearPlanMoneyLine> SpentFromComparison()
        {
            // After Compare, the spent amounts are inside the comparison;
            // take them back out so that the refresh keeps them.
            System.Collections.Generic.List<YearPlanMoneyLine> result =
                new System.Collections.Generic.List<YearPlanMoneyLine>();
            if (this._comparison == null)
            {
                return result;
            }

            foreach (YearPlanMinistryComparison row in this._comparison)
            {
                // Rows with zero spent are dropped, so Compare receives spent lines only for
                // ministries that had some spending.
                if (row.Spent != 0)
                {
                    // Each line is named by the row's ministry, not by the expense account names
                    // that the Compare button used.
                    result.Add(new YearPlanMoneyLine { Name = row.Ministry, Amount = row.Spent });
                }
            }

            return result;
        }

        private byte[] BuildPdf()
        {
            // If the setting cannot be read, the failure is logged and the sheet is built with an
            // empty name.
            string church = string.Empty;
            try
            {
                church = PrineZo.Properties.Settings.Default.MinistryName ?? string.Empty;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the ministry name for the year plan.", exception);
            }

            // Without a comparison, the summary is still given the planned amounts
            // and zero spent, so the sheet never prints empty columns.
            System.Collections.Generic.IReadOnlyList<YearPlanMinistryComparison> comparison =
                this._comparison ?? YearPlanRules.Compare(
                    YearPlanRules.PlannedTotals(this._items), System.Array.Empty<YearPlanMoneyLine>());

            // Callers treat an empty array from here as failure.
            return YearPlanSummary.BuildPdf(
                (int)this.NumericUpDownYear.Value, this._items, comparison, church);
        }

        private string PdfName()
        {
            // Invariant digits keep the year plain in the file name, e.g. Year-plan-2027.pdf.
            return "Year-plan-" + ((int)this.NumericUpDownYear.Value).ToString(CultureInfo.InvariantCulture) + ".pdf";
        }

        private YearPlanItemModel Selected()
        {
            // Returns null when nothing is selected, the Tag is not an int, or the id is no longer
            // in _items, e.g. after a refresh removed it. Every caller then shows the select-item
            // message.
            if (this.ListViewItems.SelectedItems.Count == 0 ||
                !(this.ListViewItems.SelectedItems[0].Tag is int itemId))
            {
                return null;
            }

            foreach (YearPlanItemModel item in this._items)
            {
                if (item.ItemId == itemId)
                {
                    return item;
                }
            }

            return null;
        }

        private static string StaffSummary(YearPlanItemModel item)
        {
            // Null or empty staffing gives an empty cell. Otherwise each need is shown as count
            // and role, joined by commas, e.g. "2 Usher, 1 Sound".
            if (item.Staffing == null || item.Staffing.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(", ", item.Staffing.Select(need => need.Count.ToString(CultureInfo.CurrentCulture) + " " + need.RoleName));
        }

        // Always the signed-in screen user, never a name typed anywhere.
        private static (int UserId, string UserName, int PersonId) Actor()
        {
            // With no signed-in user the actor is id 0, name "Unknown" and person 0. A blank
            // username also becomes "Unknown"; any other is trimmed.
            PrineZo.Security.CurrentUser current = PrineZo.Security.UserContext.Current;
            if (current == null)
            {
                return (0, "Unknown", 0);
            }

            string name = string.IsNullOrWhiteSpace(current.Username) ? "Unknown" : current.Username.Trim();
            return (current.UserId, name, current.PersonId);
        }

        private void Tell(string message)
        {
            // Every message from this form goes through here, so all of them carry the form's
            // title as their caption.
            OwnedDialog.ShowMessage(this, message, Strings.Get("YearPlan_Form_Text"));
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only when it exists and disposal is explicit.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a header bar on top, the button bar docked at the bottom and the body
        /// panel filling the rest, holding the year box, item list, totals and send-back text.
        /// PanelBody is added to the form first; WinForms docks the last-added controls first, so
        /// the two bars take their space before the Fill panel gets what is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.ButtonCopyLastYear = new PrineZo.UI.RockPillButton();
            this.ButtonAdd = new PrineZo.UI.RockPillButton();
            this.ButtonEdit = new PrineZo.UI.RockPillButton();
            this.ButtonRemove = new PrineZo.UI.RockPillButton();
            this.ButtonSubmit = new PrineZo.UI.RockPillButton();
            this.ButtonRefresh = new PrineZo.UI.RockPillButton();
            this.ButtonApprove = new PrineZo.UI.RockPillButton();
            this.ButtonSendBack = new PrineZo.UI.RockPillButton();
            this.ButtonPrint = new PrineZo.UI.RockPillButton();
            this.ButtonSavePdf = new PrineZo.UI.RockPillButton();
            this.ButtonCompare = new PrineZo.UI.RockPillButton();
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.LabelYear = new Label();
            this.NumericUpDownYear = new NumericUpDown();
            this.LabelAlsoOpen = new Label();
            this.LabelItems = new Label();
            this.ListViewItems = new ListView();
            this.LabelTotals = new Label();
            this.TextBoxTotals = new TextBox();
            this.LabelSendBack = new Label();
            this.TextBoxSendBack = new TextBox();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.NumericUpDownYear).BeginInit();
            this.SuspendLayout();

            // LabelYear
            this.LabelYear.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelYear.Location = new System.Drawing.Point(16, 8);
            this.LabelYear.Name = "LabelYear";
            this.LabelYear.Size = new System.Drawing.Size(140, 28);
            this.LabelYear.TabIndex = 1;
            this.LabelYear.Text = Strings.Get("YearPlan_LabelYear_Text");

            // NumericUpDownYear
            this.NumericUpDownYear.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.NumericUpDownYear.Location = new System.Drawing.Point(16, 40);
            this.NumericUpDownYear.Maximum = 2100M;
            this.NumericUpDownYear.Minimum = 2000M;
            this.NumericUpDownYear.Name = "NumericUpDownYear";
            this.NumericUpDownYear.Size = new System.Drawing.Size(140, 32);
            this.NumericUpDownYear.TabIndex = 2;
            this.NumericUpDownYear.Value = 2027M;
            this.NumericUpDownYear.ValueChanged += this.NumericUpDownYear_ValueChanged;

            // LabelAlsoOpen
            this.LabelAlsoOpen.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelAlsoOpen.Location = new System.Drawing.Point(176, 40);
            this.LabelAlsoOpen.Name = "LabelAlsoOpen";
            this.LabelAlsoOpen.Size = new System.Drawing.Size(1388, 32);
            this.LabelAlsoOpen.TabIndex = 3;
            this.LabelAlsoOpen.Text = Strings.Get("YearPlan_NobodyElse");
            this.LabelAlsoOpen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // LabelItems
            this.LabelItems.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelItems.Location = new System.Drawing.Point(16, 84);
            this.LabelItems.Name = "LabelItems";
            this.LabelItems.Size = new System.Drawing.Size(980, 28);
            this.LabelItems.TabIndex = 4;
            this.LabelItems.Text = Strings.Get("YearPlan_LabelItems_Text");

            // ListViewItems
            this.ListViewItems.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListViewItems.FullRowSelect = true;
            this.ListViewItems.GridLines = true;
            this.ListViewItems.HideSelection = false;
            this.ListViewItems.Location = new System.Drawing.Point(16, 116);
            this.ListViewItems.MultiSelect = false;
            this.ListViewItems.Name = "ListViewItems";
            this.ListViewItems.Size = new System.Drawing.Size(980, 430);
            this.ListViewItems.TabIndex = 5;
            this.ListViewItems.UseCompatibleStateImageBehavior = false;
            this.ListViewItems.View = View.Details;
            this.ListViewItems.DoubleClick += this.ListViewItems_DoubleClick;

            // LabelTotals
            this.LabelTotals.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelTotals.Location = new System.Drawing.Point(1012, 84);
            this.LabelTotals.Name = "LabelTotals";
            this.LabelTotals.Size = new System.Drawing.Size(560, 28);
            this.LabelTotals.TabIndex = 6;
            this.LabelTotals.Text = Strings.Get("YearPlan_LabelTotals_Text");

            // TextBoxTotals
            this.TextBoxTotals.BackColor = System.Drawing.Color.White;
            this.TextBoxTotals.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextBoxTotals.Location = new System.Drawing.Point(1012, 116);
            this.TextBoxTotals.Multiline = true;
            this.TextBoxTotals.Name = "TextBoxTotals";
            this.TextBoxTotals.ReadOnly = true;
            this.TextBoxTotals.ScrollBars = ScrollBars.Vertical;
            this.TextBoxTotals.Size = new System.Drawing.Size(560, 430);
            this.TextBoxTotals.TabIndex = 7;

            // LabelSendBack
            this.LabelSendBack.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelSendBack.Location = new System.Drawing.Point(16, 556);
            this.LabelSendBack.Name = "LabelSendBack";
            this.LabelSendBack.Size = new System.Drawing.Size(980, 28);
            this.LabelSendBack.TabIndex = 8;
            this.LabelSendBack.Text = Strings.Get("YearPlan_LabelSendBack_Text");

            // TextBoxSendBack
            this.TextBoxSendBack.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxSendBack.Location = new System.Drawing.Point(16, 588);
            this.TextBoxSendBack.Multiline = true;
            this.TextBoxSendBack.Name = "TextBoxSendBack";
            this.TextBoxSendBack.ScrollBars = ScrollBars.Vertical;
            this.TextBoxSendBack.Size = new System.Drawing.Size(1556, 88);
            this.TextBoxSendBack.TabIndex = 9;

            // ButtonCopyLastYear
            this.ButtonCopyLastYear.CenterText = true;
            this.ButtonCopyLastYear.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonCopyLastYear.IsLight = true;
            this.ButtonCopyLastYear.Location = new System.Drawing.Point(16, 12);
            this.ButtonCopyLastYear.Name = "ButtonCopyLastYear";
            this.ButtonCopyLastYear.Size = new System.Drawing.Size(420, 48);
            this.ButtonCopyLastYear.TabIndex = 20;
            this.ButtonCopyLastYear.Text = Strings.Get("YearPlan_ButtonCopyLastYear_Text");
            this.ButtonCopyLastYear.Click += this.ButtonCopyLastYear_Click;

            // ButtonAdd
            this.ButtonAdd.CenterText = true;
            this.ButtonAdd.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonAdd.IsLight = true;
            this.ButtonAdd.Location = new System.Drawing.Point(448, 12);
            this.ButtonAdd.Name = "ButtonAdd";
            this.ButtonAdd.Size = new System.Drawing.Size(180, 48);
            this.ButtonAdd.TabIndex = 21;
            this.ButtonAdd.Text = Strings.Get("YearPlan_ButtonAdd_Text");
            this.ButtonAdd.Click += this.ButtonAdd_Click;

            // ButtonEdit
            this.ButtonEdit.CenterText = true;
            this.ButtonEdit.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonEdit.IsLight = true;
            this.ButtonEdit.Location = new System.Drawing.Point(640, 12);
            this.ButtonEdit.Name = "ButtonEdit";
            this.ButtonEdit.Size = new System.Drawing.Size(180, 48);
            this.ButtonEdit.TabIndex = 22;
            this.ButtonEdit.Text = Strings.Get("YearPlan_ButtonEdit_Text");
            this.ButtonEdit.Click += this.ButtonEdit_Click;

            // ButtonRemove
            this.ButtonRemove.CenterText = true;
            this.ButtonRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonRemove.IsDanger = true;
            this.ButtonRemove.Location = new System.Drawing.Point(832, 12);
            this.ButtonRemove.Name = "ButtonRemove";
            this.ButtonRemove.Size = new System.Drawing.Size(200, 48);
            this.ButtonRemove.TabIndex = 23;
            this.ButtonRemove.Text = Strings.Get("YearPlan_ButtonRemove_Text");
            this.ButtonRemove.Click += this.ButtonRemove_Click;

            // ButtonSubmit
            this.ButtonSubmit.CenterText = true;
            this.ButtonSubmit.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSubmit.IsLight = true;
            this.ButtonSubmit.Location = new System.Drawing.Point(1044, 12);
            this.ButtonSubmit.Name = "ButtonSubmit";
            this.ButtonSubmit.Size = new System.Drawing.Size(220, 48);
            this.ButtonSubmit.TabIndex = 24;
            this.ButtonSubmit.Text = Strings.Get("YearPlan_ButtonSubmit_Text");
            this.ButtonSubmit.Click += this.ButtonSubmit_Click;

            // ButtonRefresh
            this.ButtonRefresh.CenterText = true;
            this.ButtonRefresh.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonRefresh.IsLight = true;
            this.ButtonRefresh.Location = new System.Drawing.Point(1276, 12);
            this.ButtonRefresh.Name = "ButtonRefresh";
            this.ButtonRefresh.Size = new System.Drawing.Size(160, 48);
            this.ButtonRefresh.TabIndex = 25;
            this.ButtonRefresh.Text = Strings.Get("YearPlan_ButtonRefresh_Text");
            this.ButtonRefresh.Click += this.ButtonRefresh_Click;

            // ButtonApprove
            this.ButtonApprove.CenterText = true;
            this.ButtonApprove.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonApprove.IsPrimary = true;
            this.ButtonApprove.Location = new System.Drawing.Point(16, 68);
            this.ButtonApprove.Name = "ButtonApprove";
            this.ButtonApprove.Size = new System.Drawing.Size(250, 48);
            this.ButtonApprove.TabIndex = 26;
            this.ButtonApprove.Text = Strings.Get("YearPlan_ButtonApprove_Text");
            this.ButtonApprove.Click += this.ButtonApprove_Click;

            // ButtonSendBack
            this.ButtonSendBack.CenterText = true;
            this.ButtonSendBack.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSendBack.IsLight = true;
            this.ButtonSendBack.Location = new System.Drawing.Point(278, 68);
            this.ButtonSendBack.Name = "ButtonSendBack";
            this.ButtonSendBack.Size = new System.Drawing.Size(250, 48);
            this.ButtonSendBack.TabIndex = 27;
            this.ButtonSendBack.Text = Strings.Get("YearPlan_ButtonSendBack_Text");
            this.ButtonSendBack.Click += this.ButtonSendBack_Click;

            // ButtonPrint
            this.ButtonPrint.CenterText = true;
            this.ButtonPrint.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonPrint.IsLight = true;
            this.ButtonPrint.Location = new System.Drawing.Point(540, 68);
            this.ButtonPrint.Name = "ButtonPrint";
            this.ButtonPrint.Size = new System.Drawing.Size(210, 48);
            this.ButtonPrint.TabIndex = 28;
            this.ButtonPrint.Text = Strings.Get("YearPlan_ButtonPrint_Text");
            this.ButtonPrint.Click += this.ButtonPrint_Click;

            // ButtonSavePdf
            this.ButtonSavePdf.CenterText = true;
            this.ButtonSavePdf.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSavePdf.IsLight = true;
            this.ButtonSavePdf.Location = new System.Drawing.Point(762, 68);
            this.ButtonSavePdf.Name = "ButtonSavePdf";
            this.ButtonSavePdf.Size = new System.Drawing.Size(240, 48);
            this.ButtonSavePdf.TabIndex = 29;
            this.ButtonSavePdf.Text = Strings.Get("YearPlan_ButtonSavePdf_Text");
            this.ButtonSavePdf.Click += this.ButtonSavePdf_Click;

            // ButtonCompare
            this.ButtonCompare.CenterText = true;
            this.ButtonCompare.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonCompare.IsLight = true;
            this.ButtonCompare.Location = new System.Drawing.Point(1014, 68);
            this.ButtonCompare.Name = "ButtonCompare";
            this.ButtonCompare.Size = new System.Drawing.Size(250, 48);
            this.ButtonCompare.TabIndex = 30;
            this.ButtonCompare.Text = Strings.Get("YearPlan_ButtonCompare_Text");
            this.ButtonCompare.Click += this.ButtonCompare_Click;

            // ButtonHelp
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = FlatStyle.Flat;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(1296, 68);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.TabIndex = 31;
            this.ButtonHelp.Text = Strings.Get("YearPlan_ButtonHelp_Text");
            this.ButtonHelp.Click += this.ButtonHelp_Click;

            // ButtonClose
            this.ButtonClose.CenterText = true;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new System.Drawing.Point(1428, 68);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonClose.TabIndex = 32;
            this.ButtonClose.Text = Strings.Get("YearPlan_ButtonClose_Text");
            this.ButtonClose.Click += this.ButtonClose_Click;

            // RockBottomBar
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonCopyLastYear);
            this.RockBottomBar.Controls.Add(this.ButtonAdd);
            this.RockBottomBar.Controls.Add(this.ButtonEdit);
            this.RockBottomBar.Controls.Add(this.ButtonRemove);
            this.RockBottomBar.Controls.Add(this.ButtonSubmit);
            this.RockBottomBar.Controls.Add(this.ButtonRefresh);
            this.RockBottomBar.Controls.Add(this.ButtonApprove);
            this.RockBottomBar.Controls.Add(this.ButtonSendBack);
            this.RockBottomBar.Controls.Add(this.ButtonPrint);
            this.RockBottomBar.Controls.Add(this.ButtonSavePdf);
            this.RockBottomBar.Controls.Add(this.ButtonCompare);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 772);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1600, 128);
            this.RockBottomBar.TabIndex = 2;

            // RockHeaderBar
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1600, 64);
            this.RockHeaderBar.TabIndex = 0;

            // LabelBrand
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.Get("YearPlan_LabelBrand_Text");
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // LabelPageTitle
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(1330, 36);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.Get("YearPlan_LabelPageTitle_Text");
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // PanelBody
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelYear);
            this.PanelBody.Controls.Add(this.NumericUpDownYear);
            this.PanelBody.Controls.Add(this.LabelAlsoOpen);
            this.PanelBody.Controls.Add(this.LabelItems);
            this.PanelBody.Controls.Add(this.ListViewItems);
            this.PanelBody.Controls.Add(this.LabelTotals);
            this.PanelBody.Controls.Add(this.TextBoxTotals);
            this.PanelBody.Controls.Add(this.LabelSendBack);
            this.PanelBody.Controls.Add(this.TextBoxSendBack);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(1600, 708);
            this.PanelBody.TabIndex = 1;

            // FormYearPlan
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new System.Drawing.Size(1600, 900);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormYearPlan";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.Get("YearPlan_Form_Text");
            this.TopMost = true;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.NumericUpDownYear).EndInit();
            this.ResumeLayout(false);
        }
    }
}
