namespace PrineZo;

public sealed class BudgetTotals
{
    public decimal IncomeBudget { get; set; }
    public decimal ExpenseBudget { get; set; }
    public decimal NetBudget { get; set; }
    public decimal IncomeActual { get; set; }
    public decimal ExpenseActual { get; set; }
    public decimal NetActual { get; set; }
}

// The outcome of a budget action: whether it went through, whether it clashed
// with a newer save, and the stored line when there is one.
public sealed class BudgetActionResult
{
    public bool Ok { get; init; }
    public bool Conflict { get; init; }
    public int Count { get; init; }
    public BudgetLineModel? Stored { get; init; }
    public string Code { get; init; } = string.Empty;

    public static BudgetActionResult Fail(string code, BudgetLineModel? stored = null) =>
        new BudgetActionResult { Ok = false, Conflict = code == "Conflict", Code = code, Stored = stored };

    public static BudgetActionResult Done(string code, BudgetLineModel? stored = null, int count = 0) =>
        new BudgetActionResult { Ok = true, Code = code, Stored = stored, Count = count };
}
