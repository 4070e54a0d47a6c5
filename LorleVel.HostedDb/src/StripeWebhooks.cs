/*
 * Verifies signed Stripe webhook bodies and turns their events into subscription updates that are
 * then merged into a church record. Decide first checks the secret. It then checks the "t=…,v1=…"
 * signature header against an HMAC-SHA256 of the timestamp and body, and only after that parses
 * the JSON. Sign builds a header in the same form, so the two round-trip. ReadEvent maps each
 * handled event type to a SubscriptionUpdate, pulling ids, metadata, price and period end from
 * several possible nesting shapes. Apply and ApplySupport merge such an update into the hosting
 * fields or the support fields of a ChurchRecord, using SubscriptionRules for lapse handling.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace LorleVel.HostedDb;

public static class StripeWebhooks
{
    /// <summary>
    /// Allowed clock skew in either direction between the signed timestamp and utcNow. For a header
    /// timestamp of 1000 seconds, a utcNow between 700 and 1300 seconds passes.
    /// </summary>
    public static readonly TimeSpan Tolerance = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Returns a rejection with an error text when the secret is blank or the signature fails.
    /// Otherwise it returns ReadEvent's result, which is accepted but may carry a null update for
    /// events that need no change. The signature is checked before the body is parsed.
    /// </summary>
    public static WebhookDecision Decide(
        string payload, string signatureHeader, string webhookSecret, DateTime utcNow)
    {
        // Checked before the header, so a missing configuration is reported as such rather than as
        // a signature mismatch.
        if (string.IsNullOrWhiteSpace(webhookSecret))
        {
            return new WebhookDecision(
                false, "Webhook secret is not configured.", null);
        }
        // A null payload is signed and parsed as the empty string in both calls, so the HMAC
        // covers exactly the text that is later parsed.
        if (!TryValidSignature(
            payload ?? string.Empty, signatureHeader, webhookSecret, utcNow,
            out var error))
        {
            return new WebhookDecision(false, error, null);
        }

        return ReadEvent(payload ?? string.Empty);
    }

    /// <summary>
    /// Produces a header that TryValidSignature accepts for the same payload and secret, provided
    /// the check runs within Tolerance of this utcNow.
    /// </summary>
    public static string Sign(
        string payload, string webhookSecret, DateTime utcNow)
    {
        // SpecifyKind treats the given value as UTC whatever its Kind, so the clock value is not
        // shifted before being converted to Unix seconds.
        var unix = new DateTimeOffset(
            DateTime.SpecifyKind(utcNow, DateTimeKind.Utc)).ToUnixTimeSeconds();
        var hex = ComputeHex(webhookSecret, unix, payload ?? string.Empty);
        return "t=" + unix.ToString(CultureInfo.InvariantCulture) + ",v1=" + hex;
    }

    public static void Apply(
        ChurchRecord church, SubscriptionUpdate update, DateTime utcNow)
    {
        ArgumentNullException.ThrowIfNull(church);
        ArgumentNullException.ThrowIfNull(update);

        // A blank id or a null period end leaves the stored value untouched, so an event that
        // lacks a field never erases what an earlier event recorded.
        if (!string.IsNullOrWhiteSpace(update.CustomerId))
        {
            church.StripeCustomerId = update.CustomerId;
        }
        if (!string.IsNullOrWhiteSpace(update.SubscriptionId))
        {
            church.StripeSubscriptionId = update.SubscriptionId;
        }
        if (update.PeriodEndUtc != null)
        {
            church.HostingPeriodEndUtc = update.PeriodEndUtc;
        }

        // A checkout that starts a trial for a church not already Trialing or Active. It is folded
        // into sameStatus below, so it neither marks the church paid nor changes its status. For
        // example, a PastDue church completing checkout stays PastDue until a later subscription
        // event.
        var setupTrial = update.FromCheckout
            && update.Status == HostedSubscriptionStatus.Trialing
            && church.Status is not (HostedSubscriptionStatus.Trialing
                or HostedSubscriptionStatus.Active);
        // A nonzero invoice.paid carries MarkPaid and Active, so it sets HasPaid. The same event
        // with amount_paid 0 has ZeroAmount set and no status, so nothing here changes.
        var payingCharge = !update.ZeroAmount
            && (update.MarkPaid || update.Status == HostedSubscriptionStatus.Active)
            && !setupTrial;
        if (payingCharge)
        {
            church.HasPaid = true;
        }

        // Covers three cases: no status, an unchanged status, and setupTrial. In all of them the
        // status and StatusChangedAtUtc stay as they are.
        var sameStatus = setupTrial || update.Status == null
            || update.Status == church.Status;
        // A paid charge that does not move the status still lifts an applied read-only lapse. For
        // example, an Active church with ReadOnlyApplied that receives a nonzero invoice.paid is
        // cleared without any status change.
        if (sameStatus && !setupTrial && !update.ZeroAmount
            && church.ReadOnlyApplied && (update.MarkPaid
                || church.Status == HostedSubscriptionStatus.Active))
        {
            ClearPaidLapse(church);
        }
        if (sameStatus)
        {
            RememberCancelAtPeriodEnd(church, update);
            return;
        }

        // Status cannot be null here, because sameStatus is true whenever update.Status is null.
        church.Status = update.Status!.Value;
        church.StatusChangedAtUtc = utcNow;
        if (church.Status == HostedSubscriptionStatus.Active)
        {
            // Reaching Active through any event counts as paid, even without MarkPaid.
            church.HasPaid = true;
        }
        if (SubscriptionRules.IsLapsed(church.Status))
        {
            // ??= keeps the first lapse moment when moving between lapsed statuses, such as
            // PastDue then Canceled, so the 30- and 90-day clocks in SubscriptionRules do not
            // restart.
            church.LapsedAtUtc ??= utcNow;
        }
        else if (church.Status is HostedSubscriptionStatus.Active
            or HostedSubscriptionStatus.Trialing)
        {
            // Only a return to Active or Trialing resets the lapse. Any other non-lapsed status
            // leaves LapsedAtUtc and ReadOnlyApplied as they are.
            ClearPaidLapse(church);
        }
        RememberCancelAtPeriodEnd(church, update);
    }

    /// <summary>
    /// Resets the lapse timestamp, the read-only marker and the stored lapse notices together, so
    /// they cannot disagree.
    /// </summary>
    private static void ClearPaidLapse(ChurchRecord church)
    {
        church.LapsedAtUtc = null;
        church.ReadOnlyApplied = false;
        church.ClearHostingLapseNotices();
    }

    /// <summary>
    /// A null flag, from a field that is absent or not a boolean, leaves the stored value
    /// unchanged.
    /// </summary>
    private static void RememberCancelAtPeriodEnd(
        ChurchRecord church, SubscriptionUpdate update)
    {
        if (update.CancelAtPeriodEnd != null)
        {
            church.HostingCancelAtPeriodEnd = update.CancelAtPeriodEnd.Value;
        }
    }

    /// <summary>
    /// Performs the same kind of merge for the separate support subscription. It writes only the
    /// customer id and the support fields, never hosting Status, HasPaid or lapse data. Zero-amount
    /// updates still record ids and period end, but not tier or status.
    /// </summary>
    public static void ApplySupport(
        ChurchRecord church, SubscriptionUpdate update, DateTime utcNow)
    {
        ArgumentNullException.ThrowIfNull(church);
        ArgumentNullException.ThrowIfNull(update);

        if (!string.IsNullOrWhiteSpace(update.CustomerId))
        {
            church.StripeCustomerId = update.CustomerId;
        }
        if (!string.IsNullOrWhiteSpace(update.SubscriptionId))
        {
            church.StripeSupportSubscriptionId = update.SubscriptionId;
        }
        if (update.PeriodEndUtc != null)
        {
            church.SupportPeriodEndUtc = update.PeriodEndUtc;
        }
        // An update whose tier is None keeps the stored tier.
        if (!update.ZeroAmount && update.Tier != SupportTier.None)
        {
            church.SupportTier = update.Tier;
        }
        if (update.ZeroAmount || update.Status == null
            || update.Status == church.SupportStatus)
        {
            return;
        }
        // A checkout never moves support status away from Active, so a late checkout event cannot
        // demote an already active support subscription.
        if (update.FromCheckout
            && church.SupportStatus == HostedSubscriptionStatus.Active)
        {
            return;
        }

        church.SupportStatus = update.Status.Value;
        church.SupportStatusChangedAtUtc = utcNow;
    }

    /// <summary>
    /// Splits the header on commas into key=value parts. A later "t" overrides an earlier one, and
    /// every nonempty "v1" is kept. Any one matching v1 is enough to accept.
    /// </summary>
    private static bool TryValidSignature(
        string payload, string signatureHeader, string webhookSecret,
        DateTime utcNow, out string error)
    {
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(signatureHeader))
        {
            error = "Stripe signature is missing.";
            return false;
        }

        string? timestamp = null;
        var signatures = new List<string>();
        foreach (var part in signatureHeader.Split(','))
        {
            var item = part.Trim();
            var split = item.IndexOf('=');
            // Skips parts with no '=' and parts with an empty key, such as "=abc".
            if (split <= 0)
            {
                continue;
            }

            var key = item[..split];
            var value = item[(split + 1)..];
            if (key == "t")
            {
                timestamp = value;
            }
            else if (key == "v1" && value.Length > 0)
            {
                signatures.Add(value);
            }
        }

        // For example, "t=abc,v1=ff" or a bare "t=100" fails here.
        if (!long.TryParse(timestamp, out var unix) || signatures.Count == 0)
        {
            error = "Stripe signature is not complete.";
            return false;
        }

        var moment = DateTimeOffset.FromUnixTimeSeconds(unix);
        // Rejects timestamps too far in the past and too far in the future.
        if (utcNow - moment.UtcDateTime > Tolerance
            || moment.UtcDateTime - utcNow > Tolerance)
        {
            error = "Stripe signature is outside the allowed time.";
            return false;
        }

        var expected = ComputeHex(webhookSecret, unix, payload);
        var expectedBytes = Encoding.ASCII.GetBytes(expected);
        foreach (var candidate in signatures)
        {
            // Candidates are trimmed and lowercased to match ComputeHex's lowercase output, so an
            // uppercase hex signature is still accepted.
            var bytes = Encoding.ASCII.GetBytes(candidate.Trim().ToLowerInvariant());
            if (bytes.Length == expectedBytes.Length
                && CryptographicOperations.FixedTimeEquals(
                    bytes, expectedBytes))
            {
                return true;
            }
        }

        error = "Stripe signature does not match.";
        return false;
    }

    /// <summary>
    /// Signs the text "&lt;unix&gt;.&lt;payload&gt;" with the UTF-8 secret; for unix 100 and
    /// payload "{}" the signed text is "100.{}". The result is 64 lowercase hex characters.
    /// </summary>
    private static string ComputeHex(string secret, long unix, string payload)
    {
        var signed = unix.ToString(CultureInfo.InvariantCulture) + "." + payload;
        var key = Encoding.UTF8.GetBytes(secret);
        var data = Encoding.UTF8.GetBytes(signed);
        var hash = HMACSHA256.HashData(key, data);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// Invalid JSON is rejected. A body without data.object, or an event type not handled below, is
    /// accepted with no update, so the caller acknowledges it without changing any record.
    /// </summary>
    private static WebhookDecision ReadEvent(string payload)
    {
        try
        {
            using var document = JsonDocument.Parse(payload);
            var root = document.RootElement;
            var type = ReadString(root, "type");
            var eventId = ReadString(root, "id");
            if (!root.TryGetProperty("data", out var outer) ||
                !outer.TryGetProperty("object", out var body))
            {
                return new(true, string.Empty, null);
            }

            // Metadata on the event object itself wins over metadata found through subscription
            // details or the first line.
            var churchId = FirstText(ReadMetadata(body, "church_id"),
                ReadSubscriptionMetadata(body, "church_id"));
            var product = FirstText(ReadMetadata(body, "product"),
                ReadSubscriptionMetadata(body, "product"));
            var customer = FirstText(ReadString(body, "customer"), ReadMetadata(body, "customer"));
            var subscription = ReadString(body, "subscription");
            // The subscription id is sought in this order: a "subscription" string, then
            // subscription_details under the object or its parent. Only for
            // customer.subscription.* events is the object's own id used last, since that object
            // is the subscription.
            if (string.IsNullOrWhiteSpace(subscription))
            {
                subscription = ReadSubscriptionId(body);
            }
            if (string.IsNullOrWhiteSpace(subscription)
                && type.StartsWith("customer.subscription.", StringComparison.Ordinal))
            {
                subscription = ReadString(body, "id");
            }

            var priceId = ReadPriceId(body);
            var periodEnd = ReadPeriodEnd(body);
            // Null when amount_paid is absent or not an integer, so zero is true only for an
            // explicit amount of 0.
            var amount = ReadAmount(body, "amount_paid");
            var cancelAtPeriodEnd = ReadBool(body, "cancel_at_period_end");
            var zero = amount == 0;

            // Builds every update from the values read above, so each event branch supplies only
            // its status, provisioning flag and MarkPaid.
            SubscriptionUpdate Base(
                HostedSubscriptionStatus? status, bool provision,
                bool markPaid) => new(
                churchId, customer, subscription, status, provision)
                {
                    MarkPaid = markPaid,
                    ZeroAmount = zero,
                    Product = product,
                    EventId = eventId,
                    PeriodEndUtc = periodEnd,
                    PriceId = priceId,
                    FromCheckout = type == "checkout.session.completed",
                    CancelAtPeriodEnd = cancelAtPeriodEnd,
                };

            if (type == "checkout.session.completed")
            {
                // Only the exact, case-sensitive product "support" gets a null status and no
                // provisioning, which Apply treats as no status change. Every other checkout
                // requests Trialing with provisioning.
                var support = string.Equals(product, "support", StringComparison.Ordinal);
                return new WebhookDecision(
                    true, string.Empty,
                    Base(support ? null : HostedSubscriptionStatus.Trialing,
                        !support, false));
            }
            if (type == "invoice.payment_failed")
            {
                return new WebhookDecision(true, string.Empty,
                    Base(HostedSubscriptionStatus.PastDue, false, false));
            }
            if (type == "customer.subscription.deleted")
            {
                return new WebhookDecision(true, string.Empty,
                    Base(HostedSubscriptionStatus.Canceled, false, false));
            }
            if (type is "customer.subscription.updated"
                or "customer.subscription.created")
            {
                // Status strings FromStripeStatus does not recognise become Unpaid.
                var status = SubscriptionRules.FromStripeStatus(ReadString(body, "status"));
                return new WebhookDecision(true, string.Empty,
                    Base(status, false, false));
            }
            if (type == "invoice.paid")
            {
                // A zero-amount invoice carries no status and no MarkPaid, so Apply records only
                // its ids, period end and cancel flag.
                if (zero)
                {
                    return new WebhookDecision(true, string.Empty,
                        Base(null, false, false));
                }
                return new WebhookDecision(true, string.Empty,
                    Base(HostedSubscriptionStatus.Active, false, true));
            }

            return new WebhookDecision(true, string.Empty, null);
        }
        catch (JsonException)
        {
            // Only JSON parse failures are turned into a rejection.
            return new WebhookDecision(false, "Webhook body is not JSON.", null);
        }
    }

    private static string ReadMetadata(JsonElement body, string name)
    {
        if (!body.TryGetProperty("metadata", out var metadata) ||
            metadata.ValueKind != JsonValueKind.Object)
        {
            return string.Empty;
        }
        return ReadString(metadata, name);
    }

    /// <summary>
    /// Returns empty for a non-object element, so callers can pass the default element from Nested
    /// without checking it first.
    /// </summary>
    private static string ReadString(JsonElement element, string name)
    {
        if (element.ValueKind != JsonValueKind.Object ||
            !element.TryGetProperty(name, out var property) ||
            property.ValueKind != JsonValueKind.String)
        {
            return string.Empty;
        }
        return property.GetString() ?? string.Empty;
    }

    private static bool? ReadBool(JsonElement element, string name)
    {
        if (element.ValueKind != JsonValueKind.Object ||
            !element.TryGetProperty(name, out var property))
        {
            return null;
        }
        if (property.ValueKind == JsonValueKind.True)
        {
            return true;
        }
        if (property.ValueKind == JsonValueKind.False)
        {
            return false;
        }
        return null;
    }

    private static string FirstText(string preferred, string fallback)
    {
        if (!string.IsNullOrWhiteSpace(preferred))
        {
            return preferred;
        }
        return fallback;
    }

    /// <summary>
    /// Looks in body.subscription_details.metadata, then in parent.subscription_details.metadata.
    /// When a parent property exists its result is returned even if empty, so line metadata is read
    /// only for objects without a parent.
    /// </summary>
    private static string ReadSubscriptionMetadata(JsonElement body, string name)
    {
        var direct = ReadPathMetadata(
            body, name, "subscription_details");
        if (direct.Length > 0)
        {
            return direct;
        }
        if (body.TryGetProperty("parent", out var parent))
        {
            return ReadPathMetadata(parent, name, "subscription_details");
        }
        return ReadLineMetadata(body, name);
    }

    private static string ReadPathMetadata(
        JsonElement body, string name, string objectName)
    {
        if (!body.TryGetProperty(objectName, out var nested))
        {
            return string.Empty;
        }
        return ReadMetadata(nested, name);
    }

    private static string ReadLineMetadata(JsonElement body, string name)
    {
        if (!TryFirst(body, "lines", out var line))
        {
            return string.Empty;
        }
        return ReadMetadata(line, name);
    }

    private static string ReadSubscriptionId(JsonElement body)
    {
        var direct = ReadString(
            Nested(body, "subscription_details"), "subscription");
        if (direct.Length > 0)
        {
            return direct;
        }
        if (body.TryGetProperty("parent", out var parent))
        {
            return ReadString(
                Nested(parent, "subscription_details"), "subscription");
        }
        return string.Empty;
    }

    /// <summary>
    /// A missing property yields the default element, whose kind is Undefined, and ReadString turns
    /// that into an empty string.
    /// </summary>
    private static JsonElement Nested(JsonElement body, string name)
    {
        if (!body.TryGetProperty(name, out var nested))
        {
            return default;
        }
        return nested;
    }

    /// <summary>
    /// A price from the first subscription item wins. Otherwise the first invoice line's price is
    /// returned, even if empty.
    /// </summary>
    private static string ReadPriceId(JsonElement body)
    {
        if (TryFirst(body, "items", out var item))
        {
            var fromItem = ReadPrice(item);
            if (fromItem.Length > 0)
            {
                return fromItem;
            }
        }
        if (TryFirst(body, "lines", out var line))
        {
            return ReadPrice(line);
        }
        return string.Empty;
    }

    /// <summary>
    /// Prefers an expanded price object's id, then falls back to a pricing.price_details.price
    /// string.
    /// </summary>
    private static string ReadPrice(JsonElement item)
    {
        if (item.TryGetProperty("price", out var price) &&
            price.ValueKind == JsonValueKind.Object)
        {
            var id = ReadString(price, "id");
            if (id.Length > 0)
            {
                return id;
            }
        }
        if (item.TryGetProperty("pricing", out var pricing) &&
            pricing.TryGetProperty("price_details", out var details))
        {
            return ReadString(details, "price");
        }
        return string.Empty;
    }

    /// <summary>
    /// Tries the object's own current_period_end, then the first item's, then the end of the first
    /// line's period.
    /// </summary>
    private static DateTime? ReadPeriodEnd(JsonElement body)
    {
        var direct = UnixTime(body, "current_period_end");
        if (direct != null)
        {
            return direct;
        }
        if (TryFirst(body, "items", out var item))
        {
            var fromItem = UnixTime(item, "current_period_end");
            if (fromItem != null)
            {
                return fromItem;
            }
        }
        if (TryFirst(body, "lines", out var line) &&
            line.TryGetProperty("period", out var period))
        {
            return UnixTime(period, "end");
        }
        return null;
    }

    /// <summary>
    /// Zero, negative, non-integer and non-number values all give null, so a period end of 0 counts
    /// as missing.
    /// </summary>
    private static DateTime? UnixTime(JsonElement body, string name)
    {
        if (!body.TryGetProperty(name, out var property) ||
            property.ValueKind != JsonValueKind.Number ||
            !property.TryGetInt64(out var unix) || unix <= 0)
        {
            return null;
        }
        return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime;
    }

    private static long? ReadAmount(JsonElement body, string name)
    {
        if (!body.TryGetProperty(name, out var property) ||
            property.ValueKind != JsonValueKind.Number ||
            !property.TryGetInt64(out var value))
        {
            return null;
        }
        return value;
    }

    /// <summary>
    /// Accepts either a plain array or a list object whose "data" holds the array; for example,
    /// {"data":[x]} yields x. Empty or non-array values return false with a default element.
    /// </summary>
    private static bool TryFirst(
        JsonElement body, string arrayName, out JsonElement first)
    {
        first = default;
        if (!body.TryGetProperty(arrayName, out var value))
        {
            return false;
        }
        if (value.ValueKind == JsonValueKind.Object &&
            value.TryGetProperty("data", out var data))
        {
            value = data;
        }
        if (value.ValueKind != JsonValueKind.Array || value.GetArrayLength() == 0)
        {
            return false;
        }
        first = value[0];
        return true;
    }
}
