namespace LorleVel.HostedDb;

/// <summary>A Stripe webhook's verified contents, normalised for processing.</summary>
public sealed record SubscriptionUpdate(
    string ChurchId, string CustomerId, string SubscriptionId,
    HostedSubscriptionStatus? Status, bool ProvisionRequested)
{
    /// <summary>True when a checkout session already marked an invoice paid
    /// (checkout.session.completed with payment_status=paid) — a later successful
    /// invoice must not record a duplicate payment.</summary>
    public bool MarkPaid { get; init; }
    /// <summary>True when an invoice succeeded for a £0 amount — a paid £0
    /// subscription renewal. Recorded as a zero payment that does not advance
    /// paidThroughUtc; Stripe Invoicing emails the invoice itself.</summary>
    public bool ZeroAmount { get; init; }
    /// <summary>Which product's invoice — empty for a product-less £0 recovery invoice.</summary>
    public string Product { get; init; } = string.Empty;

    /// <summary>The Stripe event id — recorded as the payment's idempotency key.</summary>
    public string EventId { get; init; } = string.Empty;

    /// <summary>The subscription's end of the current period — stored as the
    /// church's paid-through (a lapse date for subscription cancellations).</summary>
    public DateTime? PeriodEndUtc { get; init; }

    /// <summary>The support tier resolved from the subscription's price; None for other price ids or a missing price.</summary>
    public SupportTier Tier { get; init; } = SupportTier.None;

    /// <summary>The Stripe price id that resolved to Tier (empty when unresolved).</summary>
    public string PriceId { get; init; } = string.Empty;

    /// <summary>True when the subscription came from a Checkout signup.</summary>
    public bool FromCheckout { get; init; }

    /// <summary>The subscription's cancel_at_period_end flag (null when the event
    /// carried no subscription object).</summary>
    public bool? CancelAtPeriodEnd { get; init; }
}

/// <summary>The outcome of processing a verified webhook: Accepted with the update to
/// apply, or rejected with a reason. Ignorable events are Accepted with a null update.</summary>
public sealed record WebhookDecision(bool Accepted, string Rejection, SubscriptionUpdate? Update);
