/*
 * Sorts a checkout webhook JSON payload into three cases: not a license sale, a refused sale, or a
 * ready order, and pulls out the buyer's details. Read takes only completed or
 * async-payment-succeeded checkout events. It picks the license kind from the metadata product and
 * tier, or from a configured price id. It then refuses the sale unless there is a session id, the
 * session is paid, and the USD total in cents equals the fixed price for that kind. The field
 * readers return empty strings instead of throwing. AppLicenseDates computes support end dates as
 * yyyy-MM-dd strings one year ahead.
 */
using System.Globalization;
using System.Text.Json;

namespace LorleVel.HostedDb;

public static class AppLicenseCheckout
{
    public static bool IsAppLicense(string payload, AppLicensePrices prices)
    {
        // True for both Ready and Refused, so an underpaid or unpaid license checkout still counts
        // as a license event.
        return Read(payload, prices).Kind != AppLicenseReadKind.NotLicense;
    }

    public static AppLicenseRead Read(string payload, AppLicensePrices prices)
    {
        // A null price set has only empty ids, so only the metadata product names can then
        // identify a license.
        prices ??= new AppLicensePrices();
        if (string.IsNullOrWhiteSpace(payload))
        {
            return new AppLicenseRead(AppLicenseReadKind.NotLicense, null, string.Empty);
        }
        try
        {
            using JsonDocument document = JsonDocument.Parse(payload);
            JsonElement root = document.RootElement;
            string kind = Text(root, "type");
            // Any other event type, or a missing type, means the payload is not handled here.
            if (kind != "checkout.session.completed" && kind != "checkout.session.async_payment_succeeded")
            {
                return new AppLicenseRead(AppLicenseReadKind.NotLicense, null, string.Empty);
            }
            if (!root.TryGetProperty("data", out JsonElement data) || !data.TryGetProperty("object", out JsonElement body))
            {
                return new AppLicenseRead(AppLicenseReadKind.NotLicense, null, string.Empty);
            }

            string product = Meta(body, "product");
            string priceId = PriceId(body);
            string tier = Meta(body, "tier");
            // A checkout that matches no product name and no configured price id is treated as
            // someone else's sale, not as a refusal.
            if (!TryKind(product, tier, priceId, prices, out AppLicenseKind licenseKind))
            {
                return new AppLicenseRead(AppLicenseReadKind.NotLicense, null, string.Empty);
            }

            long? amount = Amount(body, "amount_total");
            // An async-payment-succeeded event counts as paid even when payment_status says
            // otherwise.
            bool paid = string.Equals(Text(body, "payment_status"), "paid", StringComparison.OrdinalIgnoreCase)
                || kind == "checkout.session.async_payment_succeeded";
            // First returns the first non-blank candidate, trimmed, so metadata wins over the
            // checkout custom fields.
            string church = First(Meta(body, "church"), Custom(body, "church"), Custom(body, "churchname"));
            string email = First(Nested(body, "customer_details", "email"), Text(body, "customer_email"));
            string contact = First(Meta(body, "contact"), Custom(body, "contact"), Custom(body, "contactname"), Nested(body, "customer_details", "name"));
            string language = LicenseMail.NormalizeLanguage(First(Meta(body, "language"), Text(body, "locale")));
            string support = First(Meta(body, "support_number"), Meta(body, "supportnumber"));
            string session = Text(body, "id");
            string eventId = Text(root, "id");
            // The order is built before the checks so that Refused results still carry the buyer
            // details. Only the first failing check supplies the Reason.
            AppLicenseOrder order = new()
            {
                SessionId = session,
                EventId = eventId,
                Kind = licenseKind,
                Church = church,
                Email = email,
                ContactName = contact,
                Language = language,
                SupportNumber = support,
                Paid = paid,
            };
            if (session.Length == 0)
            {
                return new AppLicenseRead(AppLicenseReadKind.Refused, order, "The checkout has no session id.");
            }
            if (!paid)
            {
                return new AppLicenseRead(AppLicenseReadKind.Refused, order, "The checkout is not paid yet.");
            }
            if (!amount.HasValue)
            {
                return new AppLicenseRead(AppLicenseReadKind.Refused, order, "The checkout has no amount.");
            }
            int expected = AppLicensePrices.CentsFor(licenseKind);
            // A missing currency reads as empty and is refused. For example, RenewalTier1 expects
            // 4900: an amount_total of 4900 with currency "USD" passes, while 9900 or "eur" is
            // refused.
            if (amount.Value != expected || !string.Equals(Text(body, "currency"), "usd", StringComparison.OrdinalIgnoreCase))
            {
                return new AppLicenseRead(
                    AppLicenseReadKind.Refused,
                    order,
                    "The checkout amount is not the LorleVel™ license price.");
            }
            return new AppLicenseRead(AppLicenseReadKind.Ready, order, string.Empty);
        }
        catch (JsonException)
        {
            // Malformed JSON is reported as not a license rather than as an error.
            return new AppLicenseRead(AppLicenseReadKind.NotLicense, null, string.Empty);
        }
    }

    /// <summary>
    /// Product names are checked first after lowercasing and turning '_' into '-', so "App_License"
    /// becomes "app-license" and gives New. Price ids are the fallback. The length checks stop an
    /// empty configured id from matching an empty price id. On false, kind stays New.
    /// </summary>
    private static bool TryKind(string product, string tier, string priceId, AppLicensePrices prices, out AppLicenseKind kind)
    {
        kind = AppLicenseKind.New;
        string p = product.Trim().ToLowerInvariant().Replace('_', '-');
        if (p == "app-license-renewal" || p == "license-renewal")
        {
            kind = RenewalTier(tier, priceId, prices);
            return true;
        }
        if (p == "app-license" || p == "license" || p == "lorlevel-license")
        {
            kind = AppLicenseKind.New;
            return true;
        }
        if (priceId.Length > 0 && priceId == prices.NewLicensePriceId && prices.NewLicensePriceId.Length > 0)
        {
            kind = AppLicenseKind.New;
            return true;
        }
        if (priceId.Length > 0 && priceId == prices.RenewalTier1PriceId && prices.RenewalTier1PriceId.Length > 0)
        {
            kind = AppLicenseKind.RenewalTier1;
            return true;
        }
        if (priceId.Length > 0 && priceId == prices.RenewalTier2PriceId && prices.RenewalTier2PriceId.Length > 0)
        {
            kind = AppLicenseKind.RenewalTier2;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A configured renewal price id wins over the tier metadata. Otherwise "Tier_2", "tier-2" and
    /// "2" all normalize to Tier 2, and any other tier, including empty, gives Tier 1.
    /// </summary>
    private static AppLicenseKind RenewalTier(string tier, string priceId, AppLicensePrices prices)
    {
        if (priceId.Length > 0 && priceId == prices.RenewalTier2PriceId && prices.RenewalTier2PriceId.Length > 0)
        {
            return AppLicenseKind.RenewalTier2;
        }
        if (priceId.Length > 0 && priceId == prices.RenewalTier1PriceId && prices.RenewalTier1PriceId.Length > 0)
        {
            return AppLicenseKind.RenewalTier1;
        }
        string t = tier.Trim().ToLowerInvariant().Replace("_", string.Empty).Replace("-", string.Empty);
        return t == "2" || t == "tier2" ? AppLicenseKind.RenewalTier2 : AppLicenseKind.RenewalTier1;
    }

    /// <summary>
    /// Metadata price_id comes first. After that, only the first line item's price.id is read.
    /// line_items may be a bare array or an object wrapping the array under "data".
    /// </summary>
    private static string PriceId(JsonElement body)
    {
        string fromMeta = Meta(body, "price_id");
        if (fromMeta.Length > 0)
        {
            return fromMeta;
        }
        if (body.TryGetProperty("line_items", out JsonElement lines))
        {
            JsonElement data = lines;
            if (lines.ValueKind == JsonValueKind.Object && lines.TryGetProperty("data", out JsonElement nested))
            {
                data = nested;
            }
            if (data.ValueKind == JsonValueKind.Array && data.GetArrayLength() > 0)
            {
                JsonElement item = data[0];
                if (item.TryGetProperty("price", out JsonElement price))
                {
                    string id = Text(price, "id");
                    if (id.Length > 0)
                    {
                        return id;
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Keys are compared case-insensitively. A matching field without a "text" object is skipped,
    /// and the search goes on to later fields.
    /// </summary>
    private static string Custom(JsonElement body, string key)
    {
        if (!body.TryGetProperty("custom_fields", out JsonElement fields) || fields.ValueKind != JsonValueKind.Array)
        {
            return string.Empty;
        }
        foreach (JsonElement field in fields.EnumerateArray())
        {
            string name = Text(field, "key");
            if (!string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            if (field.TryGetProperty("text", out JsonElement text))
            {
                return Text(text, "value");
            }
        }
        return string.Empty;
    }

    private static string Meta(JsonElement body, string name)
    {
        if (!body.TryGetProperty("metadata", out JsonElement metadata) || metadata.ValueKind != JsonValueKind.Object)
        {
            return string.Empty;
        }
        return Text(metadata, name);
    }

    private static string Nested(JsonElement body, string objectName, string name)
    {
        if (!body.TryGetProperty(objectName, out JsonElement value))
        {
            return string.Empty;
        }
        return Text(value, name);
    }

    /// <summary>
    /// Returns empty for a non-object element, a missing property, or a non-string value, so
    /// numbers and nulls are never turned into text.
    /// </summary>
    private static string Text(JsonElement element, string name)
    {
        if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(name, out JsonElement value) || value.ValueKind != JsonValueKind.String)
        {
            return string.Empty;
        }
        return value.GetString() ?? string.Empty;
    }

    /// <summary>
    /// Null when the field is absent, not a number, or does not fit Int64, such as a fractional
    /// 49.5.
    /// </summary>
    private static long? Amount(JsonElement body, string name)
    {
        if (!body.TryGetProperty(name, out JsonElement value) || value.ValueKind != JsonValueKind.Number || !value.TryGetInt64(out long number))
        {
            return null;
        }
        return number;
    }

    private static string First(params string[] values)
    {
        foreach (string value in values)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value.Trim();
            }
        }
        return string.Empty;
    }
}

public static class AppLicenseDates
{
    /// <summary>
    /// AddYears keeps the day of the month, except that a leap day becomes February 28 of the next
    /// year.
    /// </summary>
    public static string NewSupportThrough(DateTime today)
    {
        DateTime next = today.Date.AddYears(1);
        return next.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Extends from the later of today or the current end date. A current end date that is missing,
    /// unparseable or already past restarts the year from today. For example, an end date three
    /// months ahead moves to fifteen months ahead.
    /// </summary>
    public static string ExtendSupportThrough(DateTime today, string? current)
    {
        DateTime start = today.Date;
        if (DateTime.TryParseExact(current?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) && date.Date > start)
        {
            start = date.Date;
        }
        return start.AddYears(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
