/*
 * String constants for budgets: amendment and budget statuses, line kinds, year kinds, and result
 * codes from budget operations. Each value equals its member name, so BudgetStatus.Adopted is
 * "Adopted".
 */
namespace PrineZo;

public static class BudgetAmendmentStatus
{
    /// <summary>
    /// Proposed and Adopted have the same text here and in BudgetStatus, so a bare string can't
    /// tell which status set it came from.
    /// </summary>
    public const string Proposed = "Proposed";
    public const string Approved = "Approved";
    public const string Adopted = "Adopted";
    public const string SentBack = "SentBack";
}

/// <summary>
/// Result codes are plain strings, so callers compare against these constants rather than typed
/// values.
/// </summary>
public static class BudgetCodes
{
    public const string Saved = "Saved";
    public const string Conflict = "Conflict";
    public const string WrongStatus = "WrongStatus";
    public const string NeedNote = "NeedNote";
    public const string NeedAmount = "NeedAmount";
    public const string NeedFund = "NeedFund";
    public const string NotFound = "NotFound";
    public const string CopyNone = "CopyNone";
    public const string Removed = "Removed";
    public const string NeedApproval = "NeedApproval";
}

public static class BudgetLineKind
{
    public const string Expense = "Expense";
    public const string Income = "Income";
}

public static class BudgetStatus
{
    public const string Draft = "Draft";
    public const string Proposed = "Proposed";
    public const string Adopted = "Adopted";
}

public static class BudgetYearKind
{
    public const string Calendar = "Calendar";
    public const string Fiscal = "Fiscal";
}
