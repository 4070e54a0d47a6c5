using System.Globalization;
using System.Text;

namespace PrineZo;

// The rules behind the Budget page: the yearly budget and its line items, who may
// open it, the comparison of budget to actual, the totals, the conflict check, and
// the export of the comparison.
public static class BudgetRules
{
    public static readonly string[] PermissionKeys = new[]
    {
        "BudgetView", "BudgetEdit", "BudgetComment", "BudgetApprove", "BudgetAdopt"
    };

    public const string ViewPermission = "BudgetView";
    public const string EditPermission = "BudgetEdit";
    public const string CommentPermission = "BudgetComment";
    public const string ApprovePermission = "BudgetApprove";
    public const string AdoptPermission = "BudgetAdopt";

    // The highlight words the grid shows and the report reproduces exactly.
    public const string HighlightOver = "Over budget";
    public const string HighlightNear = "Near budget";

    // A line at or above this share of its budget is near. A line over its budget
    // is over. A line with no budget is over as soon as anything is counted on it.
    public const decimal NearPercent = 90m;

    // ----- Access -----

    public static bool DefaultGrant(bool isAdmin, bool hasFinance) => isAdmin || hasFinance;

    public static bool CanOpen(bool canView, bool canEdit, bool canComment, bool canApprove, bool canAdopt) =>
        canView || canEdit || canComment || canApprove || canAdopt;

    // ----- Year -----

    // A budget year is an ordinary year or a fiscal year that starts in
    // fiscalStartMonth. A fiscal year 2026 with fiscal start 7 runs from 1 July
    // 2026 through 30 June 2027.
    public static (DateTime Start, DateTime End) YearRange(int year, string yearKind, int fiscalStartMonth)
    {
        if (string.Equals(yearKind, "Fiscal", StringComparison.OrdinalIgnoreCase)
            && fiscalStartMonth >= 1 && fiscalStartMonth <= 12)
        {
            var start = new DateTime(year, fiscalStartMonth, 1);
            // The end is the day before the same date a year on. Fiscal start 7, year 2026: 1 July
            // 2026 plus one year less a day is 30 June 2027. A fiscal start outside 1 to 12 falls
            // back to the calendar year.
            return (start, start.AddYears(1).AddDays(-1));
        }
        return (new DateTime(year, 1, 1), new DateTime(year, 12, 31));
    }

    // ----- Comparison ranges -----

    // The same-point budget comparison runs from the start of the year through the
    // as-of date, or through the end when the as-of date is past it. A date before
    // the year itself has nothing to compare with.
    public static (DateTime Start, DateTime End) Through(DateTime start, DateTime end, DateTime asOf)
    {
        var point = asOf.Date;
        // An as-of date before the year gives an empty one-day range at the start rather than a
        // negative span.
        if (point < start.Date) return (start.Date, start.Date);
        if (point > end.Date) return (start.Date, end.Date);
        return (start.Date, point);
    }

    // Last year's actuals over the same span, a year back.
    public static (DateTime Start, DateTime End) LastYearSamePoint(DateTime start, DateTime end) =>
        (start.Date.AddYears(-1), end.Date.AddYears(-1));

    public static (DateTime Start, DateTime End)? Intersect(DateTime aStart, DateTime aEnd, DateTime bStart, DateTime bEnd)
    {
        // The later of the two starts and the earlier of the two ends; when they cross there is no
        // overlap and the result is null.
        var start = aStart.Date > bStart.Date ? aStart.Date : bStart.Date;
        var end = aEnd.Date < bEnd.Date ? aEnd.Date : bEnd.Date;
        return end < start ? null : (start, end);
    }

    // ----- Copying a year -----

    // A budget carries from one year to the next with a chosen percent of change.
    // A negative change that is too far becomes a zero budget, never a negative
    // one.
    public static decimal ApplyPercent(decimal amount, decimal percentChange)
    {
        // Clamping at -100 keeps the factor at zero or above; -150 is treated as -100, giving
        // 0.00.
        if (percentChange < -100m) percentChange = -100m;
        // Rounded to cents, halves away from zero: 100.00 at 2.5 percent is 102.50, and 10.01 at
        // 50 percent is 15.015, which becomes 15.02.
        var applied = decimal.Round(amount * (1 + percentChange / 100m), 2, MidpointRounding.AwayFromZero);
        return applied < 0 ? 0 : applied;
    }

    public static List<BudgetLineModel> CopyLines(IEnumerable<BudgetLineModel>? sources, decimal percentChange)
    {
        var result = new List<BudgetLineModel>();
        if (sources is null) return result;
        foreach (var src in sources)
        {
            if (src is null) continue;
            // Copies carry no LineId, BudgetId, RowVersion or open amendment, so each copied line
            // starts fresh in the new year.
            result.Add(new BudgetLineModel
            {
                Kind = src.Kind ?? BudgetLineKind.Expense,
                AccountId = src.AccountId,
                Name = src.Name ?? string.Empty,
                BudgetedAmount = ApplyPercent(src.BudgetedAmount, percentChange),
                Notes = src.Notes ?? string.Empty,
            });
        }
        return result;
    }

    // ----- Workflow -----

    public static bool CanSubmit(string status) => status == BudgetStatus.Draft;

    /// <summary>
    /// Approval is a one-time step on a Proposed budget; once approvedAt is set only adoption
    /// remains.
    /// </summary>
    public static bool CanApprove(string status, DateTime? approvedAt) =>
        status == BudgetStatus.Proposed && approvedAt is null;

    public static bool CanAdopt(string status, DateTime? approvedAt) =>
        status == BudgetStatus.Proposed && approvedAt is not null;

    public static bool CanSendBack(string status) => status == BudgetStatus.Proposed;

    public static bool IsLocked(string status) => status == BudgetStatus.Adopted;

    // Changing an amount on an adopted budget is an amendment rather than a change
    // to the adopted figure. Entering the amount the line already has is neither.
    public static bool ChangeIsAmendment(string status, decimal storedAmount, decimal typedAmount) =>
        IsLocked(status) && storedAmount != typedAmount;

    // Changing an amount on a Proposed budget clears its approval.
    public static bool EditClearsApproval(string status, decimal storedAmount, decimal typedAmount) =>
        status == BudgetStatus.Proposed && storedAmount != typedAmount;

    // ----- Amendments -----

    // An amendment still waiting on a decision.
    public static bool IsOpenAmendment(string status) =>
        status == BudgetAmendmentStatus.Proposed || status == BudgetAmendmentStatus.Approved;

    // An amendment is approved, then adopted, and may be sent back at either stage.
    public static bool CanApproveAmendment(string status) => status == BudgetAmendmentStatus.Proposed;
    public static bool CanAdoptAmendment(string status) => status == BudgetAmendmentStatus.Approved;
    /// <summary>
    /// Sending back is allowed at both open stages, Proposed and Approved.
    /// </summary>
    public static bool CanSendBackAmendment(string status) => IsOpenAmendment(status);

    // ----- Amounts, notes, funds -----

    // Zero is allowed. Less than zero is not a budget at all.
    public static string? ValidateAmount(decimal amount) => amount < 0 ? "NeedAmount" : null;

    public static string? ValidateNote(string? note) =>
        string.IsNullOrWhiteSpace(note) ? "NeedNote" : null;

    public static string? ValidateFund(string? fundName) =>
        string.IsNullOrWhiteSpace(fundName) ? "NeedFund" : null;


    // ----- Conflict -----

    public const string KeepMine = "KeepMine";
    public const string KeepTheirs = "KeepTheirs";

    // A save travels with the number of saves this screen last saw. A number that
    // no longer matches the stored budget is a conflict, never a silent overwrite.
    // A budget still at version zero has never been saved and has nothing to clash
    // with.
    public static bool IsConflict(int expectedVersion, int storedVersion) =>
        storedVersion > 0 && expectedVersion != storedVersion;

    // Keep mine takes the stored number as the version to carry, so the save goes
    // through. Keep theirs returns the stored figures for the screen to redraw.
    public static BudgetLineModel? ResolveConflict(string choice, BudgetLineModel? mine, BudgetLineModel? theirs)
    {
        // Either side missing, or a choice that is neither constant, gives null, and the caller
        // has nothing to save.
        if (mine is null || theirs is null) return null;
        if (string.Equals(choice, KeepTheirs, StringComparison.Ordinal)) return theirs;
        if (!string.Equals(choice, KeepMine, StringComparison.Ordinal)) return null;
        // Taking the stored version, id and budget makes the next save match the stored row and
        // pass IsConflict, while the typed figures stay.
        mine.RowVersion = theirs.RowVersion;
        mine.LineId = theirs.LineId;
        mine.BudgetId = theirs.BudgetId;
        return mine;
    }

    // ----- Highlighting -----

    public static string Highlight(string kind, decimal budgeted, decimal actual)
    {
        // Only Income and Expense lines are highlighted; any other kind, including null, gets no
        // highlight.
        if (!string.Equals(kind, BudgetLineKind.Expense, StringComparison.Ordinal)
            && !string.Equals(kind, BudgetLineKind.Income, StringComparison.Ordinal))
            return string.Empty;

        // With no budget, percent cannot be computed; any positive actual counts as over, and zero
        // or negative actual gives nothing.
        if (budgeted <= 0)
            return actual > 0 ? HighlightOver : string.Empty;

        // Exactly 100 percent is near, not over: 900 of 1000 is 90 percent and near, 1001 of 1000
        // is over.
        var percent = actual / budgeted * 100m;
        if (percent > 100m) return HighlightOver;
        if (percent >= NearPercent) return HighlightNear;
        return string.Empty;
    }

    // ----- The comparison -----

    // An expense line with an account counts the actuals posted to that account,
    // even when it has been renamed. Any other line counts the actuals of its kind
    // that carry its name.
    public static IReadOnlyList<BudgetComparisonRow> Compare(
        IEnumerable<BudgetLineModel>? lines,
        IEnumerable<BudgetActualLine>? actuals,
        IEnumerable<BudgetActualLine>? lastYear)
    {
        var rows = new List<BudgetComparisonRow>();
        if (lines is null) return rows;

        foreach (var line in lines)
        {
            if (line is null) continue;
            var actual = SumMatching(actuals, line);
            var comparison = SumMatching(lastYear, line);
            // PercentUsed is null when nothing is budgeted, so no division by zero; 123.45 of 1000
            // rounds to 12.3.
            decimal? percent = line.BudgetedAmount > 0
                ? decimal.Round(actual / line.BudgetedAmount * 100m, 1, MidpointRounding.AwayFromZero)
                : null;

            rows.Add(new BudgetComparisonRow
            {
                LineId = line.LineId,
                Kind = line.Kind ?? BudgetLineKind.Expense,
                AccountId = line.AccountId,
                Name = line.Name ?? string.Empty,
                Budgeted = line.BudgetedAmount,
                Actual = actual,
                Remaining = line.BudgetedAmount - actual,
                PercentUsed = percent,
                LastYearActual = comparison,
                DifferenceFromLastYear = actual - comparison,
                Highlight = Highlight(line.Kind, line.BudgetedAmount, actual),
                PendingAmount = line.OpenAmendment is not null && IsOpenAmendment(line.OpenAmendment.Status)
                    ? line.OpenAmendment.ProposedAmount
                    : null,
            });
        }

        rows.Sort(CompareRows);
        return rows;
    }

    // The category and fund filters on the page. A category shows only expense
    // rows, a fund only the other rows.
    public static IReadOnlyList<BudgetComparisonRow> Filter(IEnumerable<BudgetComparisonRow>? rows, string? category, string? fund)
    {
        var result = new List<BudgetComparisonRow>();
        if (rows is null) return result;

        var anyCategory = IsAll(category);
        var anyFund = IsAll(fund);

        foreach (var row in rows)
        {
            if (row is null) continue;
            var isExpense = string.Equals(row.Kind, BudgetLineKind.Expense, StringComparison.Ordinal);

            // A category keeps only expense rows whose name matches, and drops every non-expense
            // row.
            if (!anyCategory && isExpense && !string.Equals(row.Name, category!.Trim(), StringComparison.OrdinalIgnoreCase))
                continue;
            if (!anyCategory && !isExpense)
                continue;
            // A fund keeps only non-expense rows whose name matches, and drops every expense row.
            // Choosing both a category and a fund therefore leaves no rows.
            if (!anyFund && !isExpense && !string.Equals(row.Name, fund!.Trim(), StringComparison.OrdinalIgnoreCase))
                continue;
            if (!anyFund && isExpense)
                continue;

            result.Add(row);
        }
        return result;
    }

    public static bool StatusMatches(string status, string? statusFilter)
    {
        if (IsAll(statusFilter)) return true;
        return string.Equals(status, statusFilter!.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    public static BudgetTotals Totals(IEnumerable<BudgetComparisonRow>? rows)
    {
        var totals = new BudgetTotals();
        if (rows is null) return totals;
        foreach (var row in rows)
        {
            if (row is null) continue;
            // Anything not exactly Income is totalled as expense, including an unknown or null
            // kind.
            if (string.Equals(row.Kind, BudgetLineKind.Income, StringComparison.Ordinal))
            {
                totals.IncomeBudget += row.Budgeted;
                totals.IncomeActual += row.Actual;
            }
            else
            {
                totals.ExpenseBudget += row.Budgeted;
                totals.ExpenseActual += row.Actual;
            }
        }
        // Net is income less expense: income 5000 and expense 4200 gives a net of 800.
        totals.NetBudget = totals.IncomeBudget - totals.ExpenseBudget;
        totals.NetActual = totals.IncomeActual - totals.ExpenseActual;
        return totals;
    }

    // ----- Others here -----

    public static readonly TimeSpan RefreshEvery = TimeSpan.FromSeconds(4);
    public static readonly TimeSpan OpenWindow = TimeSpan.FromSeconds(20);

    // The names seen on the page within OpenWindow, the user's own row left out,
    // each name once, sorted.
    public static IReadOnlyList<string> OthersHere(
        IEnumerable<BudgetPresenceRow>? rows, int selfUserId, DateTime now)
    {
        var result = new List<string>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (rows is null) return result;
        foreach (var row in rows)
        {
            if (row is null) continue;
            // A selfUserId of zero or less leaves out no one.
            if (selfUserId > 0 && row.UserId == selfUserId) continue;
            // Rows last seen more than OpenWindow (20 seconds) before now are dropped; a LastSeen
            // after now always counts.
            if (now - row.LastSeen > OpenWindow) continue;
            if (string.IsNullOrWhiteSpace(row.Name)) continue;
            var name = row.Name.Trim();
            // Names are trimmed and then compared without case, so "Ann" and "ann " appear once,
            // as first seen.
            if (!seen.Add(name)) continue;
            result.Add(name);
        }
        result.Sort(StringComparer.OrdinalIgnoreCase);
        return result;
    }

    // ----- Describing a line -----

    // A line is described by its stored figures with an open amendment's pending
    // number beside it.
    public static string Describe(BudgetLineModel? line)
    {
        if (line is null) return string.Empty;
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(line.Kind ?? string.Empty);
        sb.AppendLine(line.Name ?? string.Empty);
        sb.Append("Budgeted ");
        sb.AppendLine(line.BudgetedAmount.ToString("0.00", CultureInfo.InvariantCulture));
        if (line.OpenAmendment is not null && IsOpenAmendment(line.OpenAmendment.Status))
        {
            sb.Append("Pending ");
            sb.AppendLine(line.OpenAmendment.ProposedAmount.ToString("0.00", CultureInfo.InvariantCulture));
        }
        sb.Append(line.ChangedByName ?? string.Empty);
        // TrimEnd removes the trailing newline when ChangedByName is empty.
        return sb.ToString().TrimEnd();
    }

    // ----- Export -----

    // The comparison as CSV.
    public static string Csv(IReadOnlyList<BudgetComparisonRow>? rows, string status)
    {
        var sb = new StringBuilder();
        sb.AppendLine("Kind,Name,Budgeted,Actual,Remaining,Percent used,Last year at this point,Difference from last year,Highlight,Pending amendment,Budget status");
        if (rows is null) return sb.ToString();
        foreach (var row in rows)
        {
            sb.Append(CsvCell(row.Kind)).Append(',');
            sb.Append(CsvCell(row.Name)).Append(',');
            sb.Append(Money(row.Budgeted)).Append(',');
            sb.Append(Money(row.Actual)).Append(',');
            sb.Append(Money(row.Remaining)).Append(',');
            // An empty cell stands for no percent; it is never written as zero.
            sb.Append(row.PercentUsed is null ? string.Empty : row.PercentUsed.Value.ToString("0.0", CultureInfo.InvariantCulture)).Append(',');
            sb.Append(Money(row.LastYearActual)).Append(',');
            sb.Append(Money(row.DifferenceFromLastYear)).Append(',');
            sb.Append(CsvCell(row.Highlight)).Append(',');
            sb.Append(row.PendingAmount is null ? string.Empty : Money(row.PendingAmount.Value)).Append(',');
            // Rows end with '\n' whatever the platform, while the header line uses AppendLine,
            // which ends with the platform newline.
            sb.Append(CsvCell(status ?? string.Empty)).Append('\n');
        }
        return sb.ToString();
    }

    // A plain report of the comparison, for printing or filing.
    public static string ReportText(BudgetModel? budget, IReadOnlyList<BudgetComparisonRow>? rows,
                                    DateTime rangeStart, DateTime rangeEnd, string church)
    {
        if (budget is null) return string.Empty;

        var sb = new StringBuilder();
        if (!string.IsNullOrWhiteSpace(church)) sb.AppendLine(church.Trim());
        sb.Append("Budget report ").AppendLine(budget.Year.ToString(CultureInfo.InvariantCulture));
        sb.Append("Status ").AppendLine(budget.Status ?? string.Empty);
        // The budget year line always shows the full year; the actuals line shows the range the
        // caller passes in.
        var (yearStart, yearEnd) = YearRange(budget.Year, budget.YearKind, budget.FiscalStartMonth);
        sb.Append("Budget year ").Append(yearStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
          .Append(" through ").AppendLine(yearEnd.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        sb.Append("Actuals ").Append(rangeStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
          .Append(" through ").AppendLine(rangeEnd.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        sb.AppendLine();

        if (rows is not null)
        {
            foreach (var row in rows)
            {
                sb.Append(row.Kind).Append("  ").Append(row.Name);
                sb.Append("  Budgeted ").Append(Money(row.Budgeted));
                sb.Append("  Actual ").Append(Money(row.Actual));
                sb.Append("  Remaining ").Append(Money(row.Remaining));
                sb.Append("  Percent used ").Append(row.PercentUsed is null ? string.Empty : row.PercentUsed.Value.ToString("0.0", CultureInfo.InvariantCulture));
                sb.Append("  Last year ").Append(Money(row.LastYearActual));
                if (!string.IsNullOrEmpty(row.Highlight))
                {
                    sb.Append("  ").Append(row.Highlight);
                }
                sb.AppendLine();
            }
        }

        // Totals are worked out from the rows shown, so a filtered report totals only those rows.
        var totals = Totals(rows);
        sb.AppendLine();
        sb.Append("Income budget ").Append(Money(totals.IncomeBudget))
          .Append("  Expense budget ").Append(Money(totals.ExpenseBudget))
          .Append("  Net budget ").AppendLine(Money(totals.NetBudget));
        sb.Append("Income actual ").Append(Money(totals.IncomeActual))
          .Append("  Expense actual ").Append(Money(totals.ExpenseActual))
          .Append("  Net actual ").Append(Money(totals.NetActual));
        return sb.ToString();
    }

    // ----- private -----

    private static bool IsAll(string? value)
    {
        // Blank or null means no filter, the same as any of the "All ..." labels.
        if (string.IsNullOrWhiteSpace(value)) return true;
        var text = value.Trim();
        return text.Equals("All", StringComparison.OrdinalIgnoreCase)
            || text.Equals("All categories", StringComparison.OrdinalIgnoreCase)
            || text.Equals("All funds", StringComparison.OrdinalIgnoreCase)
            || text.Equals("All statuses", StringComparison.OrdinalIgnoreCase);
    }

    private static decimal SumMatching(IEnumerable<BudgetActualLine>? actuals, BudgetLineModel line)
    {
        if (actuals is null) return 0m;
        decimal total = 0;
        foreach (var actual in actuals)
        {
            if (actual is null) continue;
            if (!string.Equals(actual.Kind, line.Kind, StringComparison.Ordinal)) continue;

            // Account matching is used only when both the expense line and the actual carry an
            // account; otherwise the name is matched without case. An account actual under another
            // account is never counted, even when the name is the same.
            if (string.Equals(line.Kind, BudgetLineKind.Expense, StringComparison.Ordinal)
                && line.AccountId > 0 && actual.AccountId > 0)
            {
                if (actual.AccountId == line.AccountId) total += actual.Amount;
            }
            else if (string.Equals(actual.Name, line.Name, StringComparison.OrdinalIgnoreCase))
            {
                total += actual.Amount;
            }
        }
        return total;
    }

    // Expense rows first, income second, each group by name.
    private static int CompareRows(BudgetComparisonRow left, BudgetComparisonRow right)
    {
        var kind = string.Compare(left.Kind, right.Kind, StringComparison.Ordinal);
        // The kinds differ here, so an expense row goes first; an unknown kind sorts after expense
        // whichever side it is on.
        if (kind != 0) return string.Equals(left.Kind, BudgetLineKind.Expense, StringComparison.Ordinal) ? -1 : 1;
        return string.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase);
    }

    private static string Money(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

    private static string CsvCell(string? value)
    {
        var text = value ?? string.Empty;
        // A cell with a comma, quote or line break is quoted, and inner quotes are doubled: a"b
        // becomes "a""b".
        if (text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0) return text;
        return "\"" + text.Replace("\"", "\"\"") + "\"";
    }
}
