/*
 * A WinForms user control that shows one budget year's lines beside their actual amounts for a
 * chosen date interval and the same interval a year earlier, and moves the budget through its
 * workflow actions. RefreshBudget is the central path. It rereads permissions, ensures and loads
 * the budget for the selected year and records presence, then ApplyYearControls, FillFilters and
 * FillRows rebuild the screen from that model in this order. The _loading flag is raised while
 * code sets control values, so their change handlers do not treat those changes as user edits.
 * _rows mirrors the grid row for row, so a grid index can be used to look up its comparison row.
 * Workflow buttons pass the loaded RowVersion to the database and then refresh, and once a refresh
 * succeeds a timer repeats it silently until Stop or disposal.
 */
using PrineZo.Security;
using PrineZo.UI;
using System.Globalization;
using System.Text;

namespace PrineZo.Forms;

// Budget year, comparison and workflow. Every number on the grid measures the same
// interval for the budget and for the year before, so the two columns can be compared
// to the cent.
public class BudgetWorkspace : UserControl
{
    /// <summary>
    /// Every load, presence and workflow call in this control goes through this one shared database
    /// instance.
    /// </summary>
    private readonly BudgetDatabase _budgets = BudgetDatabase.Instance;
    /// <summary>
    /// The interval is set in the constructor, but the timer only starts when a RefreshBudget call
    /// gets past both load checks.
    /// </summary>
    private readonly System.Windows.Forms.Timer _refresh = new();

    /// <summary>
    /// Null until a load succeeds, and set back to null whenever Load returns null, which is why
    /// nearly every handler checks it first.
    /// </summary>
    private BudgetModel? _budget;
    /// <summary>
    /// Holds exactly the rows added to GridLines, in the same order, so a grid row index is also an
    /// index here; Selected and GridLines_CellFormatting both depend on that.
    /// </summary>
    private readonly List<BudgetComparisonRow> _rows = new();

    /// <summary>
    /// Starts true so the ValueChanged events raised while the constructor sets NumericYear and
    /// NumericMonth neither refresh nor mark the year dirty; RefreshBudget returns at once while it
    /// is true.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// These flags are copied from UserContext by ReadPermissions on every refresh, so a change in
    /// rights shows up on the next timer tick.
    /// </summary>
    private bool _canEdit;
    private bool _canApprove;
    private bool _canAdopt;
    // True while the fiscal toggle or start month holds a change that has not been saved yet.
    private bool _yearDirty;

    /// <summary>
    /// Nothing is loaded here; the first budget appears only when RefreshBudget is called from
    /// outside or the user changes the year.
    /// </summary>
    public BudgetWorkspace()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        // ReadPermissions sets button states, so it has to run after InitializeComponent has
        // created the buttons.
        ReadPermissions();
        BuildGrid();

        // Minimum and Maximum are set before Value so the assigned value falls inside the range it
        // is checked against.
        NumericYear.Minimum = 2000;
        NumericYear.Maximum = 2100;
        NumericYear.Value = DateTime.Today.Year;
        NumericMonth.Minimum = 1;
        NumericMonth.Maximum = 12;
        NumericMonth.Value = 1;

        // The cast truncates any fractional milliseconds of the TimeSpan.
        _refresh.Interval = (int)BudgetRules.RefreshEvery.TotalMilliseconds;
        // Ticks refresh silently, so a failed background load shows no message box.
        _refresh.Tick += (_, _) => RefreshBudget(silent: true);

        // From here on, control changes are treated as user edits.
        _loading = false;
    }

    /// <summary>
    /// Only pauses the timer; the next RefreshBudget that gets past its load checks starts it
    /// again.
    /// </summary>
    public void Stop() => _refresh.Stop();

    /// <summary>
    /// Raised by ButtonShowExpenses with the selected account and the picker dates; this control
    /// does not handle it itself.
    /// </summary>
    public event EventHandler<BudgetExpenseRequest>? ExpensesRequested;

    public void RefreshBudget(bool silent)
    {
        if (_loading)
        {
            return;
        }
        // Permissions are reread before any button state is derived from them in
        // ApplyYearControls.
        ReadPermissions();

        int year = (int)NumericYear.Value;
        var (userId, userName) = Actor();
        // A non-positive id counts as failure; a silent refresh then leaves the screen as it was.
        int budgetId = _budgets.EnsureBudget(year, userId, userName);
        if (budgetId <= 0)
        {
            if (!silent)
            {
                Tell(Strings.Get("Budget_NotFound"));
            }
            return;
        }
        // Marks this user as having the budget open; OthersOpen below lists everyone else,
        // excluding this user id.
        _budgets.TouchPresence(budgetId, userId, userName);

        // Loads by year rather than by the id just returned, and the result replaces the current
        // model even when it is null.
        _budget = _budgets.Load(year);
        if (_budget is null)
        {
            if (!silent)
            {
                Tell(Strings.Get("Budget_NotFound"));
            }
            return;
        }

        if (!_loading)
        {
            // ApplyYearControls runs before FillRows because it may move DateFrom and DateTo into
            // the budget year, and FillRows reads those pickers.
            ApplyYearControls();
        }
        // FillFilters has to run before FillRows, since FillRows reads the category, fund and
        // status selections it rebuilds.
        FillFilters();
        FillRows();

        var others = _budgets.OthersOpen(_budget.BudgetId, userId, DateTime.Now);
        LabelAlsoOpen.Text = others.Count == 0
            ? Strings.Get("Budget_NobodyElse")
            : string.Format(CultureInfo.CurrentCulture, Strings.Get("Budget_AlsoOpen"), string.Join(", ", others));

        // Starting the timer only after a successful load means a first load that fails does not
        // start background refreshes; once running, the timer keeps running even through later
        // failures.
        if (!_refresh.Enabled)
        {
            _refresh.Start();
        }
    }

    // Change a line in place, or add one if the grid is empty.
    public void OpenLineForEditOrSample()
    {
        // Falls back to the new-income dialog when no row is selected, no budget is loaded, or the
        // selected row's LineId is not among the loaded lines.
        var row = Selected();
        if (row is null || _budget is null)
        {
            OpenIncome();
            return;
        }

        var line = FindLine(row.LineId);
        if (line is null)
        {
            OpenIncome();
            return;
        }
        using var dialog = new FormBudgetLine();
        // The dialog receives the budget's status together with the line.
        dialog.LoadLine(line, _budget.Status);
        // Only an OK result reloads; a cancelled dialog leaves the grid untouched.
        if (OwnedDialog.Show(FindForm(), dialog) == DialogResult.OK)
        {
            RefreshBudget(silent: true);
        }
    }

    // --- Controls ----------------------------------------------------------

    private void NumericYear_ValueChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }
        // A new year discards unsaved fiscal settings, so ApplyYearControls shows the new budget's
        // stored ones.
        _yearDirty = false;
        // The dates are computed from the toggle and month still showing; ApplyYearControls then
        // pulls them back inside the loaded budget's own year range if they fall outside it.
        ResetDatesToYear();
        RefreshBudget(silent: true);
    }

    private void NumericMonth_ValueChanged(object? sender, EventArgs e)
    {
        if (!_loading)
        {
            // Only user changes mark the settings dirty, but the month label below is updated in
            // both cases.
            _yearDirty = true;
        }
        LabelMonthName.Text = MonthName((int)NumericMonth.Value);
    }

    private void ToggleFiscal_CheckedChanged(object? sender, EventArgs e)
    {
        if (!_loading)
        {
            _yearDirty = true;
        }
        var locked = _budget is not null && BudgetRules.IsLocked(_budget.Status);
        // The start month can be edited only for a fiscal year, by an editor, and only while the
        // budget is not locked.
        NumericMonth.Enabled = _canEdit && !locked && ToggleFiscal.Checked;
        LabelMonthName.Text = MonthName((int)NumericMonth.Value);
    }

    private void ButtonSaveYear_Click(object? sender, EventArgs e)
    {
        if (_budget is null || !_canEdit)
        {
            Tell(Strings.Get("Budget_NeedEdit"));
            return;
        }

        var (userId, userName) = Actor();
        string kind = ToggleFiscal.Checked ? "Fiscal" : "Calendar";
        // The RowVersion from the last load is sent with the new kind and month, and the result
        // code becomes the message shown.
        var result = _budgets.SaveYearSettings(_budget.BudgetId, _budget.RowVersion,
            kind, (int)NumericMonth.Value, userId, userName);

        Tell(BudgetMessages.For(result.Code));
        // Cleared whatever the result, so after a refused save the refresh shows the stored
        // settings again instead of the rejected edit.
        _yearDirty = false;
        RefreshBudget(silent: true);
    }

    /// <summary>
    /// Rebuilds rows from the model already in memory without reloading, so date and filter changes
    /// take effect only here or on the next refresh.
    /// </summary>
    private void ButtonApplyFilter_Click(object? sender, EventArgs e) => FillRows();

    private void ButtonCopy_Click(object? sender, EventArgs e)
    {
        if (!_canEdit)
        {
            Tell(Strings.Get("Budget_NeedEdit"));
            return;
        }
        using var dialog = new FormBudgetCopy();
        if (OwnedDialog.Show(FindForm(), dialog) != DialogResult.OK)
        {
            return;
        }

        var (userId, userName) = Actor();
        // With no budget loaded, a RowVersion of 0 is passed.
        var result = _budgets.CopyLastYear((int)NumericYear.Value, dialog.PercentChange,
            _budget?.RowVersion ?? 0, userId, userName);

        string message = result.Ok
            ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Budget_CopyDone"), result.Count)
            : BudgetMessages.For(result.Code);
        Tell(message);
        RefreshBudget(silent: true);
    }

    private void ButtonAddIncome_Click(object? sender, EventArgs e)
    {
        if (!_canEdit)
        {
            Tell(Strings.Get("Budget_NeedEdit"));
            return;
        }
        OpenIncome();
    }

    private void ButtonEdit_Click(object? sender, EventArgs e) => OpenLineForEditOrSample();

    private void GridLines_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
    {
        // Double-clicks on the header row arrive with RowIndex -1 and are ignored.
        if (e.RowIndex >= 0)
        {
            OpenLineForEditOrSample();
        }
    }

    private void ButtonSubmit_Click(object? sender, EventArgs e)
    {
        // Submit, Approve and Adopt differ only in the permission flag, the denial text and the
        // database call, so each one goes through RunBudget.
        RunBudget(_canEdit, Strings.Get("Budget_NeedEdit"), (id, version, userId, name) =>
            _budgets.Submit(id, version, userId, name));
    }

    private void ButtonApprove_Click(object? sender, EventArgs e)
    {
        RunBudget(_canApprove, Strings.Get("Budget_NeedApprove"), (id, version, userId, name) =>
            _budgets.Approve(id, version, userId, name));
    }

    private void ButtonAdopt_Click(object? sender, EventArgs e)
    {
        RunBudget(_canAdopt, Strings.Get("Budget_NeedAdopt"), (id, version, userId, name) =>
            _budgets.Adopt(id, version, userId, name));
    }

    private void ButtonSendBack_Click(object? sender, EventArgs e)
    {
        if (!_canApprove || _budget is null)
        {
            Tell(Strings.Get("Budget_NeedApprove"));
            return;
        }
        var (userId, userName) = Actor();
        // The note text is sent exactly as typed, even when empty, and the box is not cleared
        // afterwards.
        var result = _budgets.SendBack(_budget.BudgetId, _budget.RowVersion,
            TextBoxNote.Text, userId, userName);
        Tell(BudgetMessages.For(result.Code));
        RefreshBudget(silent: true);
    }

    private void ButtonShowExpenses_Click(object? sender, EventArgs e)
    {
        var row = Selected();
        // A row with an AccountId of zero or less counts as no expense selected.
        if (row is null || row.AccountId <= 0)
        {
            Tell(Strings.Get("Budget_SelectExpense"));
            return;
        }
        ExpensesRequested?.Invoke(this, new BudgetExpenseRequest
        {
            AccountId = row.AccountId,
            From = DateFrom.Value.Date,
            To = DateTo.Value.Date
        });
    }

    private void ButtonPrint_Click(object? sender, EventArgs e)
    {
        // An empty array from BuildPdf means no budget is loaded.
        byte[] pdf = BuildPdf();
        if (pdf.Length == 0)
        {
            Tell(Strings.Get("Budget_NotFound"));
            return;
        }
        PdfSheetPrint.PreviewThenChoosePrinter(FindForm(), pdf, PdfName(), Strings.Get("Budget_PrintTitle"));
    }

    private void ButtonCsv_Click(object? sender, EventArgs e)
    {
        using var dialog = new SaveFileDialog
        {
            Filter = "CSV (*.csv)|*.csv",
            FileName = PdfName().Replace(".pdf", ".csv", StringComparison.OrdinalIgnoreCase),
            OverwritePrompt = true
        };
        if (OwnedDialog.ShowFileDialog(FindForm(), dialog) != DialogResult.OK)
        {
            return;
        }
        try
        {
            // Writes only the rows that the filters left in _rows; UTF8Encoding(true) puts a byte
            // order mark at the start of the file.
            File.WriteAllText(dialog.FileName, BudgetRules.Csv(_rows, _budget?.Status),
                new UTF8Encoding(true));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not save the budget CSV.", ex);
            Tell(Strings.Get("Budget_NotFound"));
        }
    }

    private void ButtonPdf_Click(object? sender, EventArgs e)
    {
        // The PDF is built before the save dialog opens, so with no budget loaded the user is
        // never asked for a file name.
        byte[] pdf = BuildPdf();
        if (pdf.Length == 0)
        {
            Tell(Strings.Get("Budget_NotFound"));
            return;
        }
        using var dialog = new SaveFileDialog
        {
            Filter = "PDF (*.pdf)|*.pdf",
            FileName = PdfName(),
            OverwritePrompt = true
        };
        if (OwnedDialog.ShowFileDialog(FindForm(), dialog) != DialogResult.OK)
        {
            return;
        }
        try
        {
            File.WriteAllBytes(dialog.FileName, pdf);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not save the budget PDF.", ex);
            Tell(Strings.Get("Budget_NotFound"));
        }
    }

    private void GridLines_CellFormatting(object? sender, DataGridViewCellFormattingEventArgs e)
    {
        // Rows outside _rows are skipped, so formatting never indexes past the list.
        if (e.RowIndex < 0 || e.RowIndex >= _rows.Count)
        {
            return;
        }
        string highlight = _rows[e.RowIndex].Highlight;
        // Highlight holds untranslated codes; HighlightWords turns them into display text for the
        // column, while the colour is chosen from the code itself.
        if (highlight == "Over budget")
        {
            e.CellStyle.BackColor = RockTheme.DangerFill;
        }
        else if (highlight == "Near budget")
        {
            e.CellStyle.BackColor = Color.FromArgb(0xFF, 0xED, 0xD5);
        }
    }

    // --- Loading -----------------------------------------------------------

    private void RunBudget(bool allowed, string denied, Func<int, int, int, string, BudgetActionResult> action)
    {
        // Each action gets the id and RowVersion of the model loaded last, then the screen reloads
        // to show the outcome.
        if (!allowed || _budget is null)
        {
            Tell(denied);
            return;
        }
        var (userId, userName) = Actor();
        var result = action(_budget.BudgetId, _budget.RowVersion, userId, userName);
        Tell(BudgetMessages.For(result.Code));
        RefreshBudget(silent: true);
    }

    // New income needs the funds Offering uses, so the user picks one instead of
    // inventing a name.
    private void OpenIncome()
    {
        var funds = new List<string>();
        try
        {
            // The true argument is passed on to GetFunds unchanged.
            foreach (var fund in OfferingDatabase.Instance.GetFunds(true))
            {
                funds.Add(fund.Name);
            }
        }
        catch (Exception ex)
        {
            // If reading the funds fails, the dialog still opens with whatever names were
            // collected, possibly none.
            SimpleFileLogger.LogError("Could not read Offering funds for the budget.", ex);
        }

        using var dialog = new FormBudgetLine();
        // With no budget loaded, the dialog gets id 0 and status Draft.
        dialog.PrepareNewIncome(_budget?.BudgetId ?? 0, funds, _budget?.Status ?? "Draft");
        if (OwnedDialog.Show(FindForm(), dialog) == DialogResult.OK)
        {
            RefreshBudget(silent: true);
        }
    }

    private void ApplyYearControls()
    {
        if (_budget is null)
        {
            return;
        }
        // Raised so that setting the toggle and month below does not mark the year settings dirty.
        _loading = true;

        // Unsaved year settings are kept, so a refresh does not undo them before Save. A budget
        // that has been locked meanwhile can no longer take them, so it shows its stored settings.
        if (BudgetRules.IsLocked(_budget.Status))
        {
            _yearDirty = false;
        }
        if (!_yearDirty)
        {
            ToggleFiscal.Checked = _budget.YearKind == "Fiscal";
            // A stored month outside 1 to 12 is shown as 1.
            int month = _budget.FiscalStartMonth is >= 1 and <= 12 ? _budget.FiscalStartMonth : 1;
            NumericMonth.Value = month;
            LabelMonthName.Text = MonthName(month);
        }

        // The range comes from the stored settings, not from unsaved edits in the controls.
        var (yearFrom, yearTo) = BudgetRules.YearRange(_budget.Year, _budget.YearKind, _budget.FiscalStartMonth);
        // A start date outside the budget year is moved to the year's first day; for example, a
        // DateFrom in the previous year becomes yearFrom.
        if (DateFrom.Value.Date < yearFrom || DateFrom.Value.Date > yearTo)
        {
            DateFrom.Value = yearFrom;
        }
        // The end date is replaced whenever it lies before the start or after the year's end,
        // using the end that Through works out from today.
        if (DateTo.Value.Date < DateFrom.Value.Date || DateTo.Value.Date > yearTo)
        {
            DateTo.Value = BudgetRules.Through(yearFrom, yearTo, DateTime.Today).Item2;
        }

        bool locked = BudgetRules.IsLocked(_budget.Status);
        ToggleFiscal.Enabled = _canEdit && !locked;
        // Repeats the rule from ToggleFiscal_CheckedChanged, because setting Checked above ran
        // that handler before the permission checks below.
        NumericMonth.Enabled = _canEdit && !locked && ToggleFiscal.Checked;
        ButtonSaveYear.Enabled = _canEdit && !locked;
        // Copying last year is offered only while the budget is a Draft.
        ButtonCopy.Enabled = _canEdit && _budget.Status == "Draft";
        ButtonSubmit.Enabled = _canEdit && BudgetRules.CanSubmit(_budget.Status);
        ButtonApprove.Enabled = _canApprove && BudgetRules.CanApprove(_budget.Status, _budget.ApprovedAt);
        ButtonAdopt.Enabled = _canAdopt && BudgetRules.CanAdopt(_budget.Status, _budget.ApprovedAt);
        ButtonSendBack.Enabled = _canApprove && BudgetRules.CanSendBack(_budget.Status);

        LabelStatus.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Budget_StatusLine"),
            StatusWords(_budget.Status),
            yearFrom.ToString("d", CultureInfo.CurrentCulture),
            yearTo.ToString("d", CultureInfo.CurrentCulture));

        _loading = false;
    }

    private void ResetDatesToYear()
    {
        // Uses the toggle and month as they show now, which may be unsaved edits.
        var (from, to) = BudgetRules.YearRange((int)NumericYear.Value, YearKind(), (int)NumericMonth.Value);
        var through = BudgetRules.Through(from, to, DateTime.Today);
        _loading = true;
        DateFrom.Value = through.Item1;
        DateTo.Value = through.Item2;
        _loading = false;
    }

    public void ApplyLanguage()
    {
        // Only the filter lists are rebuilt here, and nothing happens when no budget is loaded.
        FillFilters();
    }

    private string YearKind() => ToggleFiscal.Checked ? "Fiscal" : "Calendar";

    private void FillFilters()
    {
        if (_budget is null)
        {
            return;
        }

        // The current captions are captured before the lists are cleared; after a language switch
        // the old all caption is missing from the new list, so SelectOrFirst falls back to index
        // 0, the new all entry.
        string category = ComboCategory.SelectedItem as string ?? Strings.Get("Budget_AllCategories");
        string fund = ComboFund.SelectedItem as string ?? Strings.Get("Budget_AllFunds");

        _loading = true;

        ComboCategory.Items.Clear();
        ComboCategory.Items.Add(Strings.Get("Budget_AllCategories"));
        ComboFund.Items.Clear();
        ComboFund.Items.Add(Strings.Get("Budget_AllFunds"));

        foreach (var line in _budget.Lines)
        {
            // Expense lines fill the category list, and every other kind goes to the fund list; a
            // repeated name is added twice, and SelectOrFirst picks the first copy.
            if (line.Kind == "Expense")
            {
                ComboCategory.Items.Add(line.Name);
            }
            else
            {
                ComboFund.Items.Add(line.Name);
            }
        }
        SelectOrFirst(ComboCategory, category);
        SelectOrFirst(ComboFund, fund);

        // Rebuild the status list in the language now showing.
        var currentStatus = ComboStatus.SelectedItem is StatusChoice previous ? previous.Code : string.Empty;
        ComboStatus.Items.Clear();
        ComboStatus.Items.Add(new StatusChoice(string.Empty, Strings.Get("Budget_AllStatuses")));
        ComboStatus.Items.Add(new StatusChoice("Draft", Strings.Get("Budget_StatusDraft")));
        ComboStatus.Items.Add(new StatusChoice("Proposed", Strings.Get("Budget_StatusProposed")));
        ComboStatus.Items.Add(new StatusChoice("Adopted", Strings.Get("Budget_StatusAdopted")));
        // If the previous code is not found among the four entries, index 0, all statuses, is
        // selected.
        int index = 0;
        for (int i = 0; i < ComboStatus.Items.Count; i++)
        {
            if (ComboStatus.Items[i] is StatusChoice choice && choice.Code == currentStatus)
            {
                index = i;
                break;
            }
        }
        ComboStatus.SelectedIndex = index;

        _loading = false;
    }

    private void FillRows()
    {
        // _rows and the grid are cleared together to keep their indexes in step.
        _rows.Clear();
        GridLines.Rows.Clear();
        ListHistory.Items.Clear();
        if (_budget is null)
        {
            return;
        }

        string status = ComboStatus.SelectedItem is StatusChoice choice ? choice.Code : string.Empty;
        // When the budget's status fails the status filter, the grid, totals and history stay
        // empty apart from the hidden-status notice and the headcount line.
        if (!BudgetRules.StatusMatches(_budget.Status, status))
        {
            LabelTotals.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Budget_StatusHidden"),
                StatusWords(_budget.Status));
            AppendHeadcountYear();
            return;
        }

        // Both sides measure the same interval, clamped to the budget year itself.
        var (yearFrom, yearTo) = BudgetRules.YearRange(_budget.Year, _budget.YearKind, _budget.FiscalStartMonth);
        // When the chosen interval does not overlap the budget year, selected is null and both
        // actual lists stay empty, so every line is compared with no actuals.
        var selected = BudgetRules.Intersect(yearFrom, yearTo, DateFrom.Value.Date, DateTo.Value.Date);

        var actual = new List<BudgetActualLine>();
        var lastYear = new List<BudgetActualLine>();
        if (selected is not null)
        {
            actual = _budgets.Actuals(selected.Value.Item1, selected.Value.Item2);
            // The year-earlier interval comes from the clamped interval, not from the raw picker
            // dates.
            var earlier = BudgetRules.LastYearSamePoint(selected.Value.Item1, selected.Value.Item2);
            lastYear = _budgets.Actuals(earlier.Item1, earlier.Item2);
        }

        string? category = CategoryFilter();
        string? fund = FundFilter();

        foreach (var row in BudgetRules.Filter(BudgetRules.Compare(_budget.Lines, actual, lastYear), category, fund))
        {
            _rows.Add(row);
            // Argument order must match the column order built in BuildGrid, starting with the
            // hidden LineId.
            GridLines.Rows.Add(
                row.LineId,
                row.Kind == "Income" ? Strings.Get("Budget_KindIncome") : Strings.Get("Budget_KindExpense"),
                row.Name,
                row.Budgeted,
                row.Actual,
                row.Remaining,
                row.PercentUsed.HasValue ? row.PercentUsed.Value.ToString("0.0", CultureInfo.CurrentCulture) : string.Empty,
                row.LastYearActual,
                row.DifferenceFromLastYear,
                HighlightWords(row.Highlight),
                row.PendingAmount.HasValue ? row.PendingAmount.Value.ToString("C2", CultureInfo.CurrentCulture) : string.Empty);
        }

        // Totals are summed from the filtered rows only, so a category or fund filter changes them
        // too.
        var totals = BudgetRules.Totals(_rows);
        LabelTotals.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Budget_Totals"),
            totals.IncomeBudget.ToString("C2", CultureInfo.CurrentCulture),
            totals.ExpenseBudget.ToString("C2", CultureInfo.CurrentCulture),
            totals.NetBudget.ToString("C2", CultureInfo.CurrentCulture),
            totals.IncomeActual.ToString("C2", CultureInfo.CurrentCulture),
            totals.ExpenseActual.ToString("C2", CultureInfo.CurrentCulture),
            totals.NetActual.ToString("C2", CultureInfo.CurrentCulture));

        AppendHeadcountYear();

        foreach (var entry in _budget.History)
        {
            ListHistory.Items.Add(entry.CreatedAt.ToString("g", CultureInfo.CurrentCulture)
                + "  " + entry.ActorName + "  " + entry.Action
                + (string.IsNullOrWhiteSpace(entry.LineName) ? string.Empty : "  " + entry.LineName)
                + (string.IsNullOrWhiteSpace(entry.Note) ? string.Empty : "  " + entry.Note));
        }
    }

    private void AppendHeadcountYear()
    {
        // Uses the year shown in NumericYear rather than the loaded budget's Year, and appends
        // nothing when the line comes back empty.
        string line = WorshipHeadcountExposure.YearLine((int)NumericYear.Value);
        if (line.Length > 0)
        {
            LabelTotals.Text = LabelTotals.Text + "  " + line;
        }
    }

    private string? CategoryFilter()
    {
        string allCategories = Strings.Get("Budget_AllCategories");
        string category = ComboCategory.SelectedItem as string ?? allCategories;
        // Null means no filter; the comparison uses the caption in the current language, so it
        // holds after FillFilters rebuilds the list.
        return category == allCategories ? null : category;
    }

    private string? FundFilter()
    {
        string allFunds = Strings.Get("Budget_AllFunds");
        string fund = ComboFund.SelectedItem as string ?? allFunds;
        return fund == allFunds ? null : fund;
    }

    private void BuildGrid()
    {
        GridLines.AutoGenerateColumns = false;
        GridLines.AllowUserToAddRows = false;
        GridLines.AllowUserToDeleteRows = false;
        GridLines.ReadOnly = true;
        GridLines.RowHeadersVisible = false;
        GridLines.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        GridLines.MultiSelect = false;
        GridLines.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        GridLines.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        GridLines.ColumnHeadersHeight = 56;
        GridLines.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
        GridLines.RowTemplate.Height = 32;
        GridLines.Columns.Clear();
        // The hidden first column carries LineId; the visible columns follow in the order that
        // FillRows adds values.
        GridLines.Columns.Add(new DataGridViewTextBoxColumn { Name = "LineId", Visible = false });
        GridLines.Columns.Add(TextColumn("Kind", Strings.Get("Budget_ColumnKind")));
        GridLines.Columns.Add(TextColumn("Name", Strings.Get("Budget_ColumnName")));
        GridLines.Columns.Add(MoneyColumn("Budgeted", Strings.Get("Budget_ColumnBudgeted")));
        GridLines.Columns.Add(MoneyColumn("Actual", Strings.Get("Budget_ColumnActual")));
        GridLines.Columns.Add(MoneyColumn("Remaining", Strings.Get("Budget_ColumnRemaining")));
        GridLines.Columns.Add(TextColumn("Percent", Strings.Get("Budget_ColumnPercent")));
        GridLines.Columns.Add(WideMoney("LastYear", Strings.Get("Budget_ColumnLastYear")));
        GridLines.Columns.Add(WideMoney("Difference", Strings.Get("Budget_ColumnDifference")));
        GridLines.Columns.Add(TextColumn("Highlight", Strings.Get("Budget_ColumnHighlight")));
        GridLines.Columns.Add(TextColumn("Pending", Strings.Get("Budget_ColumnPending")));
    }

    private static DataGridViewTextBoxColumn TextColumn(string name, string header)
    {
        return new DataGridViewTextBoxColumn
        {
            Name = name,
            HeaderText = header,
            SortMode = DataGridViewColumnSortMode.NotSortable
        };
    }

    private static DataGridViewTextBoxColumn WideMoney(string name, string header)
    {
        var column = MoneyColumn(name, header);
        // A wide money column is a money column with a larger minimum width and fill weight.
        column.MinimumWidth = 168;
        column.FillWeight = 160f;
        return column;
    }

    private static DataGridViewTextBoxColumn MoneyColumn(string name, string header)
    {
        var column = TextColumn(name, header);
        // This format applies only to numeric cell values, so text put in these columns would show
        // unchanged.
        column.DefaultCellStyle.Format = "C2";
        column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        return column;
    }

    private BudgetComparisonRow? Selected()
    {
        // The index is checked against _rows as well as the grid, so a mismatch returns null
        // instead of throwing.
        if (GridLines.CurrentRow is null || GridLines.CurrentRow.Index < 0 || GridLines.CurrentRow.Index >= _rows.Count)
        {
            return null;
        }
        return _rows[GridLines.CurrentRow.Index];
    }

    private BudgetLineModel? FindLine(int lineId)
    {
        if (_budget is null)
        {
            return null;
        }
        // Linear search by LineId; returns null when the line is not in the loaded model.
        foreach (var line in _budget.Lines)
        {
            if (line.LineId == lineId)
            {
                return line;
            }
        }
        return null;
    }

    private byte[] BuildPdf()
    {
        if (_budget is null)
        {
            // The empty array is the signal that the print and PDF handlers treat as no budget.
            return Array.Empty<byte>();
        }
        string church = string.Empty;
        try
        {
            church = global::PrineZo.Properties.Settings.Default.MinistryName ?? string.Empty;
        }
        catch (Exception ex)
        {
            // If the setting cannot be read, the report is built with an empty name.
            SimpleFileLogger.LogError("Could not read the ministry name for the budget report.", ex);
        }
        // The report receives the filtered rows and the unclamped picker dates.
        return BudgetReport.BuildPdf(_budget, _rows, DateFrom.Value.Date, DateTo.Value.Date, church);
    }

    /// <summary>
    /// Invariant culture keeps the file name the same in every culture; year 2025 gives
    /// Budget-2025.pdf.
    /// </summary>
    private string PdfName() => "Budget-" + ((int)NumericYear.Value).ToString(CultureInfo.InvariantCulture) + ".pdf";

    private void ReadPermissions()
    {
        _canEdit = UserContext.CanUpdate("BudgetEdit");
        _canApprove = UserContext.CanUpdate("BudgetApprove");
        _canAdopt = UserContext.CanUpdate("BudgetAdopt");
        ButtonAddIncome.Enabled = _canEdit;
        // ButtonEdit stays enabled whatever the rights; the workflow buttons are enabled in
        // ApplyYearControls.
        ButtonEdit.Enabled = true;
    }

    private static void SelectOrFirst(ComboBox combo, string caption)
    {
        int index = combo.Items.IndexOf(caption);
        // A caption that is not in the list selects index 0, which FillFilters fills with the all
        // entry.
        combo.SelectedIndex = index >= 0 ? index : 0;
    }

    private static string MonthName(int month)
    {
        // Out-of-range months give an empty label instead of an exception from GetMonthName.
        if (month < 1 || month > 12)
        {
            return string.Empty;
        }
        return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
    }

    private static string StatusWords(string status)
    {
        if (status == "Proposed")
        {
            return Strings.Get("Budget_StatusProposed");
        }
        if (status == "Adopted")
        {
            return Strings.Get("Budget_StatusAdopted");
        }
        // Any status other than Proposed or Adopted is shown as Draft.
        return Strings.Get("Budget_StatusDraft");
    }

    private static string HighlightWords(string highlight)
    {
        if (highlight == "Over budget")
        {
            return Strings.Get("Budget_HighlightOver");
        }
        if (highlight == "Near budget")
        {
            return Strings.Get("Budget_HighlightNear");
        }
        return string.Empty;
    }

    private static (int userId, string name) Actor()
    {
        var user = UserContext.Current;
        if (user is null)
        {
            // With no signed-in user the actor is id 0 named Unknown, and a blank username also
            // becomes Unknown.
            return (0, "Unknown");
        }
        string name = string.IsNullOrWhiteSpace(user.Username) ? "Unknown" : user.Username.Trim();
        return (user.UserId, name);
    }

    private void Tell(string message)
    {
        // Every message uses the form's title, an OK button and no icon.
        OwnedDialog.ShowMessage(FindForm(), message, Strings.Get("Budget_Form_Text"),
            MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    private sealed class StatusChoice
    {
        public StatusChoice(string code, string caption)
        {
            Code = code;
            Caption = caption;
        }

        public string Code { get; }
        public string Caption { get; }
        /// <summary>
        /// ComboBox shows ToString, so the localized caption is displayed while Code stays
        /// untranslated for matching.
        /// </summary>
        public override string ToString() => Caption;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The timer is stopped before it is disposed so no tick arrives during disposal.
            _refresh.Stop();
            _refresh.Dispose();
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    // --- Designer ----------------------------------------------------------

    private System.ComponentModel.IContainer? components = null;
    private System.Windows.Forms.Label LabelYear = null!;
    private System.Windows.Forms.NumericUpDown NumericYear = null!;
    private PrineZo.UI.RockToggle ToggleFiscal = null!;
    private System.Windows.Forms.Label LabelFiscalMonth = null!;
    private System.Windows.Forms.NumericUpDown NumericMonth = null!;
    private System.Windows.Forms.Label LabelMonthName = null!;
    private PrineZo.UI.RockPillButton ButtonSaveYear = null!;
    private System.Windows.Forms.Label LabelFrom = null!;
    private System.Windows.Forms.DateTimePicker DateFrom = null!;
    private System.Windows.Forms.Label LabelTo = null!;
    private System.Windows.Forms.DateTimePicker DateTo = null!;
    private System.Windows.Forms.Label LabelCategory = null!;
    private System.Windows.Forms.ComboBox ComboCategory = null!;
    private System.Windows.Forms.Label LabelFund = null!;
    private System.Windows.Forms.ComboBox ComboFund = null!;
    private System.Windows.Forms.Label LabelStatusFilter = null!;
    private System.Windows.Forms.ComboBox ComboStatus = null!;
    private PrineZo.UI.RockPillButton ButtonApplyFilter = null!;
    private System.Windows.Forms.Label LabelStatus = null!;
    private System.Windows.Forms.Label LabelAlsoOpen = null!;
    private System.Windows.Forms.Label LabelLegend = null!;
    private System.Windows.Forms.DataGridView GridLines = null!;
    private System.Windows.Forms.Label LabelHistory = null!;
    private System.Windows.Forms.ListBox ListHistory = null!;
    private System.Windows.Forms.Label LabelNote = null!;
    private System.Windows.Forms.TextBox TextBoxNote = null!;
    private System.Windows.Forms.Label LabelTotals = null!;
    private PrineZo.UI.RockPillButton ButtonCopy = null!;
    private PrineZo.UI.RockPillButton ButtonAddIncome = null!;
    private PrineZo.UI.RockPillButton ButtonEdit = null!;
    private PrineZo.UI.RockPillButton ButtonSubmit = null!;
    private PrineZo.UI.RockPillButton ButtonApprove = null!;
    private PrineZo.UI.RockPillButton ButtonAdopt = null!;
    private PrineZo.UI.RockPillButton ButtonSendBack = null!;
    private PrineZo.UI.RockPillButton ButtonShowExpenses = null!;
    private PrineZo.UI.RockPillButton ButtonPrint = null!;
    private PrineZo.UI.RockPillButton ButtonCsv = null!;
    private PrineZo.UI.RockPillButton ButtonPdf = null!;

    /// <summary>
    /// Event handlers are wired here while _loading is still true, and the BeginInit, EndInit and
    /// layout suspension calls bracket all the property setup.
    /// </summary>
    private void InitializeComponent()
    {
        LabelYear = new System.Windows.Forms.Label();
        NumericYear = new System.Windows.Forms.NumericUpDown();
        ToggleFiscal = new PrineZo.UI.RockToggle();
        LabelFiscalMonth = new System.Windows.Forms.Label();
        NumericMonth = new System.Windows.Forms.NumericUpDown();
        LabelMonthName = new System.Windows.Forms.Label();
        ButtonSaveYear = new PrineZo.UI.RockPillButton();

        LabelFrom = new System.Windows.Forms.Label();
        DateFrom = new System.Windows.Forms.DateTimePicker();
        LabelTo = new System.Windows.Forms.Label();
        DateTo = new System.Windows.Forms.DateTimePicker();
        LabelCategory = new System.Windows.Forms.Label();
        ComboCategory = new System.Windows.Forms.ComboBox();
        LabelFund = new System.Windows.Forms.Label();
        ComboFund = new System.Windows.Forms.ComboBox();
        LabelStatusFilter = new System.Windows.Forms.Label();
        ComboStatus = new System.Windows.Forms.ComboBox();
        ButtonApplyFilter = new PrineZo.UI.RockPillButton();

        LabelStatus = new System.Windows.Forms.Label();
        LabelAlsoOpen = new System.Windows.Forms.Label();
        LabelLegend = new System.Windows.Forms.Label();
        GridLines = new System.Windows.Forms.DataGridView();
        LabelHistory = new System.Windows.Forms.Label();
        ListHistory = new System.Windows.Forms.ListBox();
        LabelNote = new System.Windows.Forms.Label();
        TextBoxNote = new System.Windows.Forms.TextBox();
        LabelTotals = new System.Windows.Forms.Label();

        ButtonCopy = new PrineZo.UI.RockPillButton();
        ButtonAddIncome = new PrineZo.UI.RockPillButton();
        ButtonEdit = new PrineZo.UI.RockPillButton();
        ButtonSubmit = new PrineZo.UI.RockPillButton();
        ButtonApprove = new PrineZo.UI.RockPillButton();
        ButtonAdopt = new PrineZo.UI.RockPillButton();
        ButtonSendBack = new PrineZo.UI.RockPillButton();
        ButtonShowExpenses = new PrineZo.UI.RockPillButton();
        ButtonPrint = new PrineZo.UI.RockPillButton();
        ButtonCsv = new PrineZo.UI.RockPillButton();
        ButtonPdf = new PrineZo.UI.RockPillButton();

        ((System.ComponentModel.ISupportInitialize)NumericYear).BeginInit();
        ((System.ComponentModel.ISupportInitialize)NumericMonth).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GridLines).BeginInit();
        SuspendLayout();

        // The year and how it is measured.
        LabelYear.Font = new System.Drawing.Font("Segoe UI", 14F);
        LabelYear.Location = new System.Drawing.Point(8, 8);
        LabelYear.Name = "LabelYear";
        LabelYear.Size = new System.Drawing.Size(70, 32);
        LabelYear.Text = Strings.Get("Budget_LabelYear_Text");

        NumericYear.Font = new System.Drawing.Font("Segoe UI", 14F);
        NumericYear.Location = new System.Drawing.Point(80, 6);
        NumericYear.Name = "NumericYear";
        NumericYear.Size = new System.Drawing.Size(90, 32);
        NumericYear.ValueChanged += new System.EventHandler(NumericYear_ValueChanged);

        ToggleFiscal.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
        ToggleFiscal.Location = new System.Drawing.Point(184, 4);
        ToggleFiscal.Name = "ToggleFiscal";
        ToggleFiscal.Size = new System.Drawing.Size(220, 40);
        ToggleFiscal.Text = Strings.Get("Budget_ToggleFiscal_Text");
        ToggleFiscal.CheckedChanged += new System.EventHandler(ToggleFiscal_CheckedChanged);

        LabelFiscalMonth.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelFiscalMonth.Location = new System.Drawing.Point(416, 8);
        LabelFiscalMonth.Name = "LabelFiscalMonth";
        LabelFiscalMonth.Size = new System.Drawing.Size(180, 32);
        LabelFiscalMonth.Text = Strings.Get("Budget_LabelFiscalMonth_Text");

        NumericMonth.Font = new System.Drawing.Font("Segoe UI", 14F);
        NumericMonth.Location = new System.Drawing.Point(600, 6);
        NumericMonth.Name = "NumericMonth";
        NumericMonth.Size = new System.Drawing.Size(64, 32);
        NumericMonth.ValueChanged += new System.EventHandler(NumericMonth_ValueChanged);

        LabelMonthName.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelMonthName.Location = new System.Drawing.Point(670, 8);
        LabelMonthName.Name = "LabelMonthName";
        LabelMonthName.Size = new System.Drawing.Size(140, 32);

        ButtonSaveYear.CenterText = true;
        ButtonSaveYear.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonSaveYear.IsLight = true;
        ButtonSaveYear.Location = new System.Drawing.Point(820, 2);
        ButtonSaveYear.Name = "ButtonSaveYear";
        ButtonSaveYear.Size = new System.Drawing.Size(340, 40);
        ButtonSaveYear.Text = Strings.Get("Budget_ButtonSaveYear_Text");
        ButtonSaveYear.Click += new System.EventHandler(ButtonSaveYear_Click);

        // The comparison and its filter.
        LabelFrom.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelFrom.Location = new System.Drawing.Point(8, 52);
        LabelFrom.Name = "LabelFrom";
        LabelFrom.Size = new System.Drawing.Size(50, 28);
        LabelFrom.Text = Strings.Get("Budget_LabelFrom_Text");

        DateFrom.Font = new System.Drawing.Font("Segoe UI", 12F);
        DateFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        DateFrom.Location = new System.Drawing.Point(60, 50);
        DateFrom.Name = "DateFrom";
        DateFrom.Size = new System.Drawing.Size(130, 29);

        LabelTo.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelTo.Location = new System.Drawing.Point(198, 52);
        LabelTo.Name = "LabelTo";
        LabelTo.Size = new System.Drawing.Size(36, 28);
        LabelTo.Text = Strings.Get("Budget_LabelTo_Text");

        DateTo.Font = new System.Drawing.Font("Segoe UI", 12F);
        DateTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        DateTo.Location = new System.Drawing.Point(236, 50);
        DateTo.Name = "DateTo";
        DateTo.Size = new System.Drawing.Size(130, 29);

        LabelCategory.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelCategory.Location = new System.Drawing.Point(374, 52);
        LabelCategory.Name = "LabelCategory";
        LabelCategory.Size = new System.Drawing.Size(80, 28);
        LabelCategory.Text = Strings.Get("Budget_LabelCategory_Text");

        ComboCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        ComboCategory.Font = new System.Drawing.Font("Segoe UI", 11F);
        ComboCategory.Location = new System.Drawing.Point(456, 50);
        ComboCategory.Name = "ComboCategory";
        ComboCategory.Size = new System.Drawing.Size(160, 28);

        LabelFund.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelFund.Location = new System.Drawing.Point(624, 52);
        LabelFund.Name = "LabelFund";
        LabelFund.Size = new System.Drawing.Size(50, 28);
        LabelFund.Text = Strings.Get("Budget_LabelFund_Text");

        ComboFund.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        ComboFund.Font = new System.Drawing.Font("Segoe UI", 11F);
        ComboFund.Location = new System.Drawing.Point(676, 50);
        ComboFund.Name = "ComboFund";
        ComboFund.Size = new System.Drawing.Size(140, 28);

        LabelStatusFilter.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelStatusFilter.Location = new System.Drawing.Point(824, 52);
        LabelStatusFilter.Name = "LabelStatusFilter";
        LabelStatusFilter.Size = new System.Drawing.Size(60, 28);
        LabelStatusFilter.Text = Strings.Get("Budget_LabelStatusFilter_Text");

        ComboStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        ComboStatus.Font = new System.Drawing.Font("Segoe UI", 11F);
        ComboStatus.Location = new System.Drawing.Point(886, 50);
        ComboStatus.Name = "ComboStatus";
        ComboStatus.Size = new System.Drawing.Size(120, 28);

        ButtonApplyFilter.CenterText = true;
        ButtonApplyFilter.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonApplyFilter.IsLight = true;
        ButtonApplyFilter.Location = new System.Drawing.Point(1014, 46);
        ButtonApplyFilter.Name = "ButtonApplyFilter";
        ButtonApplyFilter.Size = new System.Drawing.Size(150, 36);
        ButtonApplyFilter.Text = Strings.Get("Budget_ButtonApplyFilter_Text");
        ButtonApplyFilter.Click += new System.EventHandler(ButtonApplyFilter_Click);

        // Status, who else is involved, and the comparison.
        LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelStatus.Location = new System.Drawing.Point(8, 88);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new System.Drawing.Size(520, 28);

        LabelAlsoOpen.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelAlsoOpen.Location = new System.Drawing.Point(540, 88);
        LabelAlsoOpen.Name = "LabelAlsoOpen";
        LabelAlsoOpen.Size = new System.Drawing.Size(620, 28);

        LabelLegend.Font = new System.Drawing.Font("Segoe UI", 11F);
        LabelLegend.Location = new System.Drawing.Point(8, 116);
        LabelLegend.Name = "LabelLegend";
        LabelLegend.Size = new System.Drawing.Size(1150, 24);
        LabelLegend.Text = Strings.Get("Budget_LabelLegend_Text");

        GridLines.Location = new System.Drawing.Point(8, 144);
        GridLines.Name = "GridLines";
        GridLines.Size = new System.Drawing.Size(1160, 220);
        GridLines.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(GridLines_CellDoubleClick);
        GridLines.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(GridLines_CellFormatting);

        // History, totals, and the note used when sending a budget back.
        LabelHistory.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelHistory.Location = new System.Drawing.Point(8, 368);
        LabelHistory.Name = "LabelHistory";
        LabelHistory.Size = new System.Drawing.Size(400, 24);
        LabelHistory.Text = Strings.Get("Budget_LabelHistory_Text");

        ListHistory.Font = new System.Drawing.Font("Segoe UI", 10F);
        ListHistory.Location = new System.Drawing.Point(8, 394);
        ListHistory.Name = "ListHistory";
        ListHistory.Size = new System.Drawing.Size(760, 88);

        LabelTotals.Font = new System.Drawing.Font("Segoe UI", 11F);
        LabelTotals.Location = new System.Drawing.Point(776, 394);
        LabelTotals.Name = "LabelTotals";
        LabelTotals.Size = new System.Drawing.Size(390, 88);

        LabelNote.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelNote.Location = new System.Drawing.Point(8, 488);
        LabelNote.Name = "LabelNote";
        LabelNote.Size = new System.Drawing.Size(180, 28);
        LabelNote.Text = Strings.Get("Budget_LabelNote_Text");

        TextBoxNote.Font = new System.Drawing.Font("Segoe UI", 12F);
        TextBoxNote.Location = new System.Drawing.Point(190, 486);
        TextBoxNote.Name = "TextBoxNote";
        TextBoxNote.Size = new System.Drawing.Size(970, 28);

        // The work, in the order someone follows it: planning, workflow, then output.
        Place(ButtonCopy, "ButtonCopy", Strings.Get("Budget_ButtonCopy_Text"), 8, 524, 250);
        ButtonCopy.Click += new System.EventHandler(ButtonCopy_Click);

        Place(ButtonAddIncome, "ButtonAddIncome", Strings.Get("Budget_ButtonAddIncome_Text"), 266, 524, 180);
        ButtonAddIncome.Click += new System.EventHandler(ButtonAddIncome_Click);

        Place(ButtonEdit, "ButtonEdit", Strings.Get("Budget_ButtonEdit_Text"), 454, 524, 200);
        ButtonEdit.Click += new System.EventHandler(ButtonEdit_Click);

        Place(ButtonSubmit, "ButtonSubmit", Strings.Get("Budget_ButtonSubmit_Text"), 662, 524, 250);
        ButtonSubmit.Click += new System.EventHandler(ButtonSubmit_Click);

        Place(ButtonApprove, "ButtonApprove", Strings.Get("Budget_ButtonApprove_Text"), 920, 524, 240);
        ButtonApprove.Click += new System.EventHandler(ButtonApprove_Click);

        Place(ButtonAdopt, "ButtonAdopt", Strings.Get("Budget_ButtonAdopt_Text"), 8, 576, 250);
        ButtonAdopt.Click += new System.EventHandler(ButtonAdopt_Click);

        Place(ButtonSendBack, "ButtonSendBack", Strings.Get("Budget_ButtonSendBack_Text"), 266, 576, 210);
        ButtonSendBack.Click += new System.EventHandler(ButtonSendBack_Click);

        Place(ButtonShowExpenses, "ButtonShowExpenses", Strings.Get("Budget_ButtonShowExpenses_Text"), 484, 576, 210);
        ButtonShowExpenses.Click += new System.EventHandler(ButtonShowExpenses_Click);

        Place(ButtonPrint, "ButtonPrint", Strings.Get("Budget_ButtonPrint_Text"), 702, 576, 250);
        ButtonPrint.Click += new System.EventHandler(ButtonPrint_Click);

        Place(ButtonCsv, "ButtonCsv", Strings.Get("Budget_ButtonCsv_Text"), 960, 576, 200);
        ButtonCsv.Click += new System.EventHandler(ButtonCsv_Click);

        Place(ButtonPdf, "ButtonPdf", Strings.Get("Budget_ButtonPdf_Text"), 8, 628, 200);
        ButtonPdf.Click += new System.EventHandler(ButtonPdf_Click);

        BackColor = RockTheme.Page;
        Controls.Add(LabelYear);
        Controls.Add(NumericYear);
        Controls.Add(ToggleFiscal);
        Controls.Add(LabelFiscalMonth);
        Controls.Add(NumericMonth);
        Controls.Add(LabelMonthName);
        Controls.Add(ButtonSaveYear);
        Controls.Add(LabelFrom);
        Controls.Add(DateFrom);
        Controls.Add(LabelTo);
        Controls.Add(DateTo);
        Controls.Add(LabelCategory);
        Controls.Add(ComboCategory);
        Controls.Add(LabelFund);
        Controls.Add(ComboFund);
        Controls.Add(LabelStatusFilter);
        Controls.Add(ComboStatus);
        Controls.Add(ButtonApplyFilter);
        Controls.Add(LabelStatus);
        Controls.Add(LabelAlsoOpen);
        Controls.Add(LabelLegend);
        Controls.Add(GridLines);
        Controls.Add(LabelHistory);
        Controls.Add(ListHistory);
        Controls.Add(LabelTotals);
        Controls.Add(LabelNote);
        Controls.Add(TextBoxNote);
        Controls.Add(ButtonCopy);
        Controls.Add(ButtonAddIncome);
        Controls.Add(ButtonEdit);
        Controls.Add(ButtonSubmit);
        Controls.Add(ButtonApprove);
        Controls.Add(ButtonAdopt);
        Controls.Add(ButtonSendBack);
        Controls.Add(ButtonShowExpenses);
        Controls.Add(ButtonPrint);
        Controls.Add(ButtonCsv);
        Controls.Add(ButtonPdf);
        Name = "BudgetWorkspace";
        Size = new System.Drawing.Size(1180, 680);
        ((System.ComponentModel.ISupportInitialize)NumericYear).EndInit();
        ((System.ComponentModel.ISupportInitialize)NumericMonth).EndInit();
        ((System.ComponentModel.ISupportInitialize)GridLines).EndInit();
        ResumeLayout(false);
    }

    // Every button is set the same way, so the form reads as one family.
    private static void Place(RockPillButton button, string name, string text, int x, int y, int width)
    {
        button.CenterText = true;
        button.Font = new System.Drawing.Font("Segoe UI Semibold", 10F);
        button.IsLight = true;
        button.Location = new System.Drawing.Point(x, y);
        button.Name = name;
        // Every button is 44 pixels high; only position and width vary.
        button.Size = new System.Drawing.Size(width, 44);
        button.Text = text;
    }
}
