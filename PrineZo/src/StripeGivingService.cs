/*
 * Plain data holders for Stripe giving: a recurring gift together with its giver, fund, interval
 * and status, and the outcome of applying one gift.
 */
namespace PrineZo;

public sealed class StripeRecurringGift
{
    public int RecurringId { get; set; }

    public int FundId { get; set; }

    public decimal Amount { get; set; }

    public string SubscriptionId { get; set; } = string.Empty;

    public string GiverName { get; set; } = string.Empty;

    public string DonorEmail { get; set; } = string.Empty;

    public string FundName { get; set; } = string.Empty;

    public string IntervalUnit { get; set; } = string.Empty;

    public string Status { get; set; } = string.Empty;
}

public sealed class StripeApplyResult
{
    public bool Applied { get; set; }

    /// <summary>
    /// A duplicate is reported separately from Applied, and Error carries a message.
    /// </summary>
    public bool Duplicate { get; set; }

    public int GiftId { get; set; }

    public string Error { get; set; } = string.Empty;
}
