/*
 * Plain data holders for yearly budgets. A BudgetModel owns its lines and history, each line owns
 * its comments and may carry one open amendment, and the comparison, actual, presence and settings
 * types stand alone. Nothing here checks values: every property is a public get/set with a
 * default. Strings start empty or at fixed words such as Expense, Draft, Proposed and Calendar,
 * and lists start empty, so every string and list property is non-null on a new object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace PrineZo
{
  /// <summary>One note on a budget line.</summary>
  public sealed class BudgetCommentModel
  {
    public int CommentId { get; set; }
    public int LineId { get; set; }
    public int AuthorUserId { get; set; }
    public string AuthorName { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
  }

  /// <summary>An open proposal to change a line's amount.</summary>
  public sealed class BudgetAmendmentModel
  {
    public int AmendmentId { get; set; }
    public int LineId { get; set; }
    public decimal PreviousAmount { get; set; }
    public decimal ProposedAmount { get; set; }
    /// <summary>
    /// Starts as 'Proposed'; the class itself never changes it.
    /// </summary>
    public string Status { get; set; } = "Proposed";
    public string Note { get; set; } = string.Empty;
    public string ActorName { get; set; } = string.Empty;
    public int RowVersion { get; set; }
    /// <summary>
    /// Nullable here, unlike the comment and history timestamps, so an amendment can be held
    /// without a time.
    /// </summary>
    public DateTime? CreatedAt { get; set; }
  }

  /// <summary>One account or fund on a budget.</summary>
  public sealed class BudgetLineModel
  {
    public int LineId { get; set; }
    public int BudgetId { get; set; }
    public int AccountId { get; set; }
    public string Kind { get; set; } = "Expense";
    public string Name { get; set; } = string.Empty;
    public decimal BudgetedAmount { get; set; }
    public string Notes { get; set; } = string.Empty;
    public DateTime? ChangedAt { get; set; }
    public string ChangedByName { get; set; } = string.Empty;
    public int RowVersion { get; set; }
    /// <summary>
    /// Created with the line, so items can be added without a null check. The setter can still
    /// replace it with null.
    /// </summary>
    public List<BudgetCommentModel> Comments { get; set; } = new List<BudgetCommentModel>();
    /// <summary>
    /// Null by default. This shape holds at most one open amendment per line.
    /// </summary>
    public BudgetAmendmentModel OpenAmendment { get; set; }
  }

  /// <summary>One change in a budget's history.</summary>
  public sealed class BudgetHistoryModel
  {
    public int HistoryId { get; set; }
    public string Action { get; set; } = string.Empty;
    public string LineName { get; set; } = string.Empty;
    public string ActorName { get; set; } = string.Empty;
    public string Note { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
  }

  /// <summary>Someone looking at a budget.</summary>
  public sealed class BudgetPresenceRow
  {
    public int UserId { get; set; }
    public string Name { get; set; } = string.Empty;
    public DateTime LastSeen { get; set; }
  }

  /// <summary>The budget for one year.</summary>
  public sealed class BudgetModel
  {
    public int BudgetId { get; set; }
    public int Year { get; set; }
    public string YearKind { get; set; } = "Calendar";
    /// <summary>
    /// Starts at 1 alongside YearKind 'Calendar'. No range check is made, so any int can be stored.
    /// </summary>
    public int FiscalStartMonth { get; set; } = 1;
    public string Status { get; set; } = "Draft";
    public int RowVersion { get; set; }
    public DateTime? ApprovedAt { get; set; }
    public string ApprovedByName { get; set; } = string.Empty;
    public DateTime? AdoptedAt { get; set; }
    public string AdoptedByName { get; set; } = string.Empty;
    public DateTime? ChangedAt { get; set; }
    public string ChangedByName { get; set; } = string.Empty;
    public List<BudgetLineModel> Lines { get; set; } = new List<BudgetLineModel>();
    public List<BudgetHistoryModel> History { get; set; } = new List<BudgetHistoryModel>();
  }

  /// <summary>How a church year begins.</summary>
  public sealed class BudgetSettingsModel
  {
    public string YearKind { get; set; } = "Calendar";
    public int FiscalStartMonth { get; set; } = 1;
  }

  /// <summary>The actual money booked to one account.</summary>
  public sealed class BudgetActualLine
  {
    public int AccountId { get; set; }
    public string Kind { get; set; } = "Expense";
    public string Name { get; set; } = string.Empty;
    public decimal Amount { get; set; }
  }

  /// <summary>One account on the budget against the money booked to it and against last year.</summary>
  public sealed class BudgetComparisonRow
  {
    public int LineId { get; set; }
    public int AccountId { get; set; }
    public string Kind { get; set; } = "Expense";
    public string Name { get; set; } = string.Empty;
    public decimal Budgeted { get; set; }
    public decimal Actual { get; set; }
    public decimal Remaining { get; set; }
    /// <summary>
    /// Nullable, so an unset percentage stays distinct from zero.
    /// </summary>
    public decimal? PercentUsed { get; set; }
    public decimal LastYearActual { get; set; }
    public decimal DifferenceFromLastYear { get; set; }
    /// <summary>
    /// Null means no pending figure, which is kept apart from a pending amount of zero.
    /// </summary>
    public decimal? PendingAmount { get; set; }
    /// <summary>
    /// Empty by default; no values for it are defined in these classes.
    /// </summary>
    public string Highlight { get; set; } = string.Empty;
  }
}
