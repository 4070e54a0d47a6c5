/*
 * Turns a gift into the ordered name/value pairs of a Checkout Session form body, using bracketed
 * keys for nested line items and metadata. It also offers two scans over any such list: one for
 * application-fee keys and one for keys that look like card data. SessionFields never emits either
 * kind, so both scans return false on its output. Every value passes through Pair, so no null
 * reaches the list.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Builds the Checkout Session form here, because the desktop never holds a
/// payment method.
/// </summary>
public static class StripeCheckout
{
    public static IReadOnlyList<KeyValuePair<string, string>> SessionFields(
        long amountCents,
        string currency,
        string productName,
        int fundId,
        string giverName,
        string donorEmail,
        string successUrl,
        string cancelUrl,
        string recurringInterval,
        bool includeAch = false)
    {
        // Only week, month or year, after trimming and lowercasing, makes the gift recurring;
        // null, blank or any other text such as "day" gives a one-time payment.
        var interval = (recurringInterval ?? string.Empty).Trim().ToLowerInvariant();
        var recurring = interval is "week" or "month" or "year";

        var fields = new List<KeyValuePair<string, string>>
        {
            Pair("mode", recurring ? "subscription" : "payment"),
            Pair("success_url", successUrl ?? string.Empty),
            Pair("cancel_url", cancelUrl ?? string.Empty),
            Pair("payment_method_types[0]", "card")
        };
        // ACH is appended as the second payment method index, so card always stays at index 0.
        if (includeAch) fields.Add(Pair("payment_method_types[1]", "us_bank_account"));

        // A blank currency falls back to usd and a blank product name to Gift. The amount is
        // written with invariant culture in the smallest unit, so 2500 stays "2500" under any
        // locale.
        fields.AddRange(new[]
        {
            Pair("line_items[0][quantity]", "1"),
            Pair("line_items[0][price_data][currency]",
                string.IsNullOrWhiteSpace(currency) ? "usd" : currency.Trim().ToLowerInvariant()),
            Pair("line_items[0][price_data][unit_amount]",
                amountCents.ToString(CultureInfo.InvariantCulture)),
            Pair("line_items[0][price_data][product_data][name]",
                string.IsNullOrWhiteSpace(productName) ? "Gift" : productName.Trim()),

            Pair("metadata[fund_id]", fundId.ToString(CultureInfo.InvariantCulture)),
            Pair("metadata[giver_name]", giverName ?? string.Empty),
            Pair("metadata[donor_email]", donorEmail ?? string.Empty),
            Pair("metadata[gift_source]", "Stripe")
        });

        // Subscriptions copy the same metadata onto subscription_data as well as the session, and
        // add the interval to the line item's price.
        if (recurring)
        {
            fields.Add(Pair("line_items[0][price_data][recurring][interval]", interval));
            fields.Add(Pair("subscription_data[metadata][fund_id]",
                fundId.ToString(CultureInfo.InvariantCulture)));
            fields.Add(Pair("subscription_data[metadata][giver_name]", giverName ?? string.Empty));
            fields.Add(Pair("subscription_data[metadata][donor_email]", donorEmail ?? string.Empty));
            fields.Add(Pair("subscription_data[metadata][gift_source]", "Stripe"));
        }

        // customer_email is sent only for a non-blank address, while the metadata keeps the raw
        // value, which may be empty.
        if (!string.IsNullOrWhiteSpace(donorEmail))
            fields.Add(Pair("customer_email", donorEmail.Trim()));

        return fields;
    }

    /// <summary>
    /// LorleVel's flat D2C product has no cost basis, card fee, or processing
    /// allocation. A Connect charge must not create one.
    /// </summary>
    public static bool ChargesAnApplicationFee(
        IEnumerable<KeyValuePair<string, string>> fields)
    {
        if (fields is null) return false;
        foreach (var field in fields)
        {
            // Matches the substring anywhere in a key, ignoring case, so nested names that contain
            // application_fee also count.
            if (field.Key.Contains("application_fee", StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    public static bool ContainsCardData(IEnumerable<KeyValuePair<string, string>> fields)
    {
        if (fields is null) return false;
        foreach (var field in fields)
        {
            // Underscores and hyphens are stripped before matching, so card_number and card-number
            // both become cardnumber; cvc and pan are also matched as substrings of the joined
            // key.
            var key = field.Key.Replace("_", string.Empty, StringComparison.Ordinal)
                .Replace("-", string.Empty, StringComparison.Ordinal);
            if (key.Contains("cardnumber", StringComparison.OrdinalIgnoreCase) ||
                key.Contains("cvc", StringComparison.OrdinalIgnoreCase) ||
                key.Contains("pan", StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private static KeyValuePair<string, string> Pair(string name, string value)
        => new(name, value ?? string.Empty);
}
