/*
 * Handles a Stripe webhook by letting StripeWebhooks.Decide verify and parse it, skipping event
 * ids already remembered, filling missing church, customer, product and price from a subscription
 * lookup, finding the church, and classifying the event as support or hosting. Support events are
 * applied and saved directly; hosting events are applied, saved, may unlock a previously locked
 * database and may trigger provisioning. An event id is remembered only after it is fully applied,
 * so an early rejection or a thrown exception leaves it eligible to be processed again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorleVel.HostedDb;

/// <summary>
/// Applies verified Stripe subscription events to the church they belong to.
/// </summary>
public sealed class SubscriptionWebhookService
{
    private readonly IChurchStore _store;
    private readonly ProvisioningService _provisioning;
    private readonly IChurchDatabaseAdmin? _admin;
    private readonly IStripeSubscriptionLookup? _subscriptions;
    private readonly IStripeEventStore _events;
    private readonly BillingPriceMap _prices;
    private readonly Func<DateTime> _clock;

    /// <summary>
    /// The clock defaults to UtcNow, the event store to an in-memory one and the price map to a new
    /// default instance; without admin or subscriptions, database unlocking and subscription
    /// lookups are skipped.
    /// </summary>
    public SubscriptionWebhookService(IChurchStore store, ProvisioningService provisioning, Func<DateTime>? clock = null, IChurchDatabaseAdmin? admin = null, IStripeSubscriptionLookup? subscriptions = null, IStripeEventStore? events = null, BillingPriceMap? prices = null)
    {
        _store = store;
        _provisioning = provisioning;
        _clock = clock ?? (() => DateTime.UtcNow);
        _admin = admin;
        _subscriptions = subscriptions;
        _events = events ?? new MemoryStripeEventStore();
        _prices = prices ?? new BillingPriceMap();
    }

    /// <summary>Returns true when the event was accepted (including no-ops we do not use).</summary>
    public async Task<bool> HandleAsync(string payload, string signatureHeader, string? webhookSecret, CancellationToken cancellationToken)
        => (await HandleDetailedAsync(payload, signatureHeader, webhookSecret, cancellationToken).ConfigureAwait(false)).Accepted;

    /// <summary>Verifies a Stripe event, applies it, and reports what happened.</summary>
    public async Task<WebhookHandleResult> HandleDetailedAsync(string payload, string signatureHeader, string? webhookSecret, CancellationToken cancellationToken)
    {
        var decision = StripeWebhooks.Decide(payload, signatureHeader, webhookSecret, _clock());
        // Accepted with no update means a valid event of a kind not handled, which still reports
        // accepted; a rejected event carries Decide's reason.
        if (!decision.Accepted || decision.Update is null)
            return new WebhookHandleResult(decision.Accepted, decision.Accepted ? "Ignored. This Stripe event is not used." : decision.Rejection);
        if (_events.Seen(decision.Update.EventId))
            return new WebhookHandleResult(true, "Ignored. This Stripe event was already applied.");

        var update = await EnrichAsync(decision.Update, cancellationToken).ConfigureAwait(false);
        if (update is null) return new WebhookHandleResult(false, "The Stripe event did not name a church.");
        var church = Find(update);
        if (church is null) return new WebhookHandleResult(false, "The Stripe event did not match a church sign-up.");
        var product = ResolveProduct(update, church);
        if (product.Length == 0) return new WebhookHandleResult(false, "The Stripe event was not hosting or support.");
        // An explicit tier on the event wins; otherwise the price is mapped, and a price with no
        // tier leaves the update unchanged.
        var tier = update.Tier == SupportTier.None ? _prices.TierForPrice(update.PriceId) : update.Tier;
        if (tier != SupportTier.None) update = update with { Tier = tier };

        // A fresh clock reading is taken here, separate from the one passed to Decide.
        var now = _clock();
        if (product == "support")
        {
            StripeWebhooks.ApplySupport(church, update, now);
            _store.Save(church);
            _events.Remember(update.EventId);
            return new WebhookHandleResult(true, "Support subscription was updated.");
        }

        // Computed before Apply so that a change from locked to active can be detected afterwards.
        var wasLocked = church.ReadOnlyApplied || SubscriptionRules.IsReadOnly(church.Status, church.LapsedAtUtc, now) || SubscriptionRules.IsUnpaidTrialReadOnly(church, now);
        StripeWebhooks.Apply(church, update, now);
        _store.Save(church);
        // A database that was locked while unpaid is unlocked once the subscription is active again.
        if (wasLocked && !church.ReadOnlyApplied && church.Status == HostedSubscriptionStatus.Active && church.Provisioned && !church.DatabaseDeleted)
            await RestoreWriteAsync(church, cancellationToken).ConfigureAwait(false);
        // Provisioning runs after the record is saved and after any unlock.
        if (update.ProvisionRequested)
            await _provisioning.ProvisionExistingAsync(church.Id, cancellationToken).ConfigureAwait(false);
        _events.Remember(update.EventId);
        var message = update.ProvisionRequested ? "Hosting checkout was applied and the database is ready for the app to poll." : "Hosting subscription was updated.";
        return new WebhookHandleResult(true, message);
    }

    /// <summary>
    /// Fills in what the event did not carry (church, customer, product, price) from the
    /// subscription it names.
    /// </summary>
    private async Task<SubscriptionUpdate?> EnrichAsync(SubscriptionUpdate update, CancellationToken cancellationToken)
    {
        // No lookup happens when the event already names a church and either carries a product,
        // came from Checkout, or has a price mapped to a support tier; for example a church id
        // plus product "hosting" returns the update as is. When a lookup is needed but impossible
        // or finds nothing, an event without a church id becomes null and is rejected, while one
        // with a church id passes through unchanged.
        var unattributed = string.IsNullOrWhiteSpace(update.ChurchId);
        var needsPrice = string.IsNullOrWhiteSpace(update.Product) && !update.FromCheckout && _prices.TierForPrice(update.PriceId) == SupportTier.None;
        if (!unattributed && !needsPrice) return update;
        if (string.IsNullOrWhiteSpace(update.SubscriptionId) || _subscriptions is null)
            return unattributed ? null : update;
        var snapshot = await _subscriptions.TryGetAsync(update.SubscriptionId, cancellationToken).ConfigureAwait(false);
        if (snapshot is null) return unattributed ? null : update;
        // Only blank fields are filled from the snapshot.
        return update with
        {
            ChurchId = string.IsNullOrWhiteSpace(update.ChurchId) ? snapshot.ChurchId : update.ChurchId,
            CustomerId = string.IsNullOrWhiteSpace(update.CustomerId) ? snapshot.CustomerId : update.CustomerId,
            Product = string.IsNullOrWhiteSpace(update.Product) ? snapshot.Product : update.Product,
            PriceId = string.IsNullOrWhiteSpace(update.PriceId) ? snapshot.PriceId : update.PriceId,
            // The signed event's period end wins over the looked-up subscription.
            PeriodEndUtc = update.PeriodEndUtc ?? snapshot.PeriodEndUtc
        };
    }

    /// <summary>
    /// Checks run in order: explicit product, support price, hosting price, support subscription
    /// id, hosting subscription id, then Checkout; an empty result makes the caller reject the
    /// event. For example a blank product with a price mapped to a support tier yields support even
    /// when the subscription id equals the church's hosting subscription.
    /// </summary>
    private string ResolveProduct(SubscriptionUpdate update, ChurchRecord church)
    {
        if (update.Product is "hosting" or "support") return update.Product;
        // A configured price decides before Checkout identity.
        if (_prices.TierForPrice(update.PriceId) != SupportTier.None) return "support";
        if (!string.IsNullOrWhiteSpace(update.PriceId) && _prices.HostingPriceId.Length > 0 &&
            string.Equals(update.PriceId, _prices.HostingPriceId, StringComparison.Ordinal))
            return "hosting";
        if (!string.IsNullOrWhiteSpace(update.SubscriptionId) &&
            string.Equals(update.SubscriptionId, church.StripeSupportSubscriptionId, StringComparison.Ordinal))
            return "support";
        if (!string.IsNullOrWhiteSpace(update.SubscriptionId) &&
            string.Equals(update.SubscriptionId, church.StripeSubscriptionId, StringComparison.Ordinal))
            return "hosting";
        // A Checkout event with no other match is hosting.
        if (update.FromCheckout) return "hosting";
        return string.Empty;
    }

    /// <summary>
    /// Unlocks the church's database again once payment is restored.
    /// </summary>
    private async Task RestoreWriteAsync(ChurchRecord church, CancellationToken cancellationToken)
    {
        // Does nothing without an admin or without a stored database name and user.
        if (_admin is null || string.IsNullOrWhiteSpace(church.DatabaseName) || string.IsNullOrWhiteSpace(church.DatabaseUser)) return;
        // The website login is restored too.
        await _admin.RestoreWriteAsync(church.DatabaseName, church.DatabaseUser, church.WebsiteUser, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Tries the church id, then the Stripe subscription, then the customer; an id that matches no
    /// church falls through to the next key rather than failing.
    /// </summary>
    private ChurchRecord? Find(SubscriptionUpdate update)
    {
        if (!string.IsNullOrWhiteSpace(update.ChurchId))
        {
            var byId = _store.FindById(update.ChurchId);
            if (byId is not null) return byId;
        }
        if (!string.IsNullOrWhiteSpace(update.SubscriptionId))
        {
            var bySubscription = _store.FindByStripeSubscription(update.SubscriptionId);
            if (bySubscription is not null) return bySubscription;
        }
        if (!string.IsNullOrWhiteSpace(update.CustomerId)) return _store.FindByStripeCustomer(update.CustomerId);
        return null;
    }
}
