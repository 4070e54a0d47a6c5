/*
 * Holds one Stripe event flattened into init-only values for storage; nothing here parses or
 * validates, so every field keeps whatever its builder set.
 */
namespace PrineZo;

/// <summary>
/// One Stripe event reduced to what the Recorder stores.
/// </summary>
public sealed class StripeGivingEvent
{
    public string EventId { get; init; } = string.Empty;
    public string EventType { get; init; } = string.Empty;

    /// <summary>record, refund, fail, deposit, payout, or ignore.</summary>
    public string Action { get; init; } = "ignore";

    public string PaymentIntentId { get; init; } = string.Empty;
    public string ChargeId { get; init; } = string.Empty;
    public string SubscriptionId { get; init; } = string.Empty;
    public string Currency { get; init; } = string.Empty;
    /// <summary>
    /// Held as decimal dollars, unlike the integer cents passed to Checkout.
    /// </summary>
    public decimal AmountDollars { get; init; }
    public string GiverName { get; init; } = string.Empty;
    public string DonorEmail { get; init; } = string.Empty;
    public int FundId { get; init; }
    public DateTime GiftDateUtc { get; init; }
    public string IntervalUnit { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to paid, while Action defaults to ignore.
    /// </summary>
    public string Status { get; init; } = "paid";
}
