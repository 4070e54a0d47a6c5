/*
 * Holds billing helpers: BillingPriceMap turns a Stripe price id into a support tier, and two
 * records carry subscription and renewal figures. MemoryStripeEventStore offers Seen and Remember
 * over a set of event ids held only in process memory.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using LorleVel.Licensing;
namespace LorleVel.HostedDb;

///<summary>Maps Stripe price ids to support tiers.</summary>
public sealed class BillingPriceMap
{
    ///<summary>The Stripe price id for hosting.</summary>
    public string HostingPriceId { get; init; } = string.Empty;
    ///<summary>Support tier 1 price id.</summary>
    public string SupportTier1PriceId { get; init; } = string.Empty;
    ///<summary>Support tier 2 price id.</summary>
    public string SupportTier2PriceId { get; init; } = string.Empty;

    /// <summary>
    /// The comparison is ordinal and case-sensitive, and tier 1 is checked first, so if both tier
    /// ids were equal a match returns Tier1. An empty priceId or an unset tier id yields None; for
    /// example, priceId "" with SupportTier1PriceId "" returns None.
    /// </summary>
    public SupportTier TierForPrice(string priceId)
    {
        // An unset tier price id must never match an empty price id.
        if (!string.IsNullOrWhiteSpace(priceId)
            && string.Equals(priceId, SupportTier1PriceId, StringComparison.Ordinal) && SupportTier1PriceId.Length > 0)
        {
            return SupportTier.Tier1;
        }
        if (!string.IsNullOrWhiteSpace(priceId)
            && string.Equals(priceId, SupportTier2PriceId, StringComparison.Ordinal) && SupportTier2PriceId.Length > 0)
        {
            return SupportTier.Tier2;
        }
        return SupportTier.None;
    }
}

public sealed record StripeSubscriptionSnapshot(string SubscriptionId, string CustomerId,
    string Status, string ChurchId, string Product, string PriceId, DateTime? PeriodEndUtc);

public sealed record HostingRenewalQuote(DateTime RenewsAtUtc, long AmountMinor,
    string Currency, bool CancelAtPeriodEnd);

public sealed class MemoryStripeEventStore : IStripeEventStore
{
    private readonly HashSet<string> _ids = new(StringComparer.Ordinal);
    /// <summary>
    /// Blank ids are never reported as seen, and Remember never stores them.
    /// </summary>
    public bool Seen(string eventId)
        => !string.IsNullOrWhiteSpace(eventId) && _ids.Contains(eventId);
    public void Remember(string eventId)
    {
        if (string.IsNullOrWhiteSpace(eventId)) { return; }
        _ids.Add(eventId);
    }
}
