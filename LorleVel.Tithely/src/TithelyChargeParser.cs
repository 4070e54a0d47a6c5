/*
 * Turns Tithe.ly JSON bodies into TithelyCharge values, accepting several shapes and field
 * spellings. ParseList reads one page of the charge list, ParseOne reads a single charge, and
 * HasMore decides whether the client should request another page. ParseCharge maps one object
 * through small readers that each take a list of candidate property names and return the first
 * usable value. The readers return empty, null or false for anything that is not a JSON object,
 * including the default JsonElement returned when nothing matches, so absent nested objects need
 * no separate checks. Problems come back as messages through out parameters, and only
 * JsonException is caught.
 */
using System.Text.Json;

namespace LorleVel.Tithely;

public static class TithelyChargeParser
{
    /// <summary>
    /// Parse one page of the <c>charges-list</c> response. Returns the charges on the page and, through
    /// <paramref name="error"/>, a non-empty message when the response does not carry a charge list.
    /// An empty page is distinguished from an error: the list was present but held no charges.
    /// </summary>
    public static IReadOnlyList<TithelyCharge> ParseList(string? json, out string error)
    {
        // A missing or blank body counts as an empty page with no error, so the caller keeps what
        // it has. HasMore then returns false because the page count is zero.
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(json))
            return [];

        try
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            if (root.ValueKind == JsonValueKind.Object)
            {
                // An object whose status or result field reads error or failed, in any case, is
                // treated as a refusal even if it also carries a list.
                var status = ReadString(root, "status", "result");
                if (status.Equals("error", StringComparison.OrdinalIgnoreCase) || status.Equals("failed", StringComparison.OrdinalIgnoreCase))
                {
                    error = "Tithe.ly did not return gifts.";
                    return [];
                }
            }

            // The list may be the root array itself or the first array property among data,
            // charges, results and items, in that order.
            var list = FindList(root);
            if (list.ValueKind != JsonValueKind.Array)
            {
                error = "Tithe.ly did not return a gift list.";
                return [];
            }

            var charges = new List<TithelyCharge>();
            foreach (var item in list.EnumerateArray())
            {
                // Elements that are not objects are skipped without an error, so a page may yield
                // fewer charges than it held and HasMore sees the smaller count.
                if (item.ValueKind == JsonValueKind.Object)
                    charges.Add(ParseCharge(item));
            }

            return charges;
        }
        catch (JsonException)
        {
            error = "Tithe.ly sent a response that could not be read.";
            return [];
        }
    }

    public static TithelyCharge? ParseOne(string? json, out string error)
    {
        error = string.Empty;
        // Unlike ParseList, a blank body is an error here, because a single lookup must produce a
        // charge.
        if (string.IsNullOrWhiteSpace(json))
        {
            error = "Tithe.ly did not return that gift.";
            return null;
        }

        try
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                error = "Tithe.ly did not return that gift.";
                return null;
            }

            var status = ReadString(root, "status", "result");
            if (status.Equals("error", StringComparison.OrdinalIgnoreCase) || status.Equals("failed", StringComparison.OrdinalIgnoreCase))
            {
                error = "Tithe.ly did not return that gift.";
                return null;
            }

            // A data object is the charge, and a data array gives its first object element.
            // Anything else, including an empty array, falls through to checking the root.
            if (root.TryGetProperty("data", out var data))
            {
                if (data.ValueKind == JsonValueKind.Object)
                    return ParseCharge(data);
                if (data.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in data.EnumerateArray())
                    {
                        if (item.ValueKind == JsonValueKind.Object)
                            return ParseCharge(item);
                    }
                }
            }

            // A root with a charge_id or id property is taken as the charge itself; the status
            // check above has already ruled out error bodies.
            if (root.TryGetProperty("charge_id", out _) || root.TryGetProperty("id", out _))
                return ParseCharge(root);

            error = "Tithe.ly did not return that gift.";
            return null;
        }
        catch (JsonException)
        {
            error = "Tithe.ly sent a response that could not be read.";
            return null;
        }
    }

    /// <summary>
    /// An empty page always stops paging, even if the body says has_more. Otherwise an explicit
    /// has_more or hasMore flag wins. Failing that, a full page means more may follow: with
    /// pageSize 100, 100 charges give true and 99 give false.
    /// </summary>
    public static bool HasMore(string? json, int pageCount, int pageSize)
    {
        if (pageCount <= 0)
            return false;

        if (!string.IsNullOrWhiteSpace(json))
        {
            try
            {
                using var document = JsonDocument.Parse(json);
                if (document.RootElement.ValueKind == JsonValueKind.Object
                    && TryBool(document.RootElement, out var more, "has_more", "hasMore"))
                {
                    return more;
                }
            }
            catch (JsonException)
            {
            }
        }

        // Reached when the body is blank, unreadable or not an object, or when it has no
        // recognizable flag.
        return pageCount >= pageSize;
    }

    /// <summary>
    /// Currency is read first because every money field needs it to decide on minor units.
    /// </summary>
    private static TithelyCharge ParseCharge(JsonElement item)
    {
        // donor is the first of donor, payer, customer or account that holds an object.
        // donor_account and organization count here only when they are objects; when they are
        // plain strings, the top-level reads below pick them up instead.
        var donor = Nested(item, "donor", "payer", "customer", "account");
        var donorAccount = ObjectProperty(item, "donor_account");
        var organization = ObjectProperty(item, "organization");
        var currency = ReadString(item, "currency", "currency_code");

        // In each fallback chain the first non-blank value wins. DonorId, for example, takes an id
        // inside a donor_account object, then top-level id fields, then the donor object. FundName
        // reads a nested fund object's name only when no listed field is a string, since
        // ReadString skips object values. Numeric ids become their JSON text.
        return new TithelyCharge
        {
            ChargeId = FirstNonEmpty(ReadString(item, "charge_id", "chargeId", "transaction_id", "transactionId", "id"), ReadString(donor, "charge_id")),
            Status = ReadString(item, "charge_status", "chargeStatus", "status", "payment_status", "state"),
            Amount = ReadMoney(item, currency, "amount", "gross_amount", "gross", "total"),
            NetAmount = ReadMoney(item, currency, "net_amount", "netAmount", "net"),
            Fees = ReadMoney(item, currency, "fees", "fee"),
            RefundedAmount = ReadMoney(item, currency, "refunded_amount", "amount_refunded", "refund_amount"),
            GiftDate = ReadDate(item, "charge_date", "chargeDate", "created_at", "created", "date", "paid_at"),
            DepositDate = ReadDate(item, "deposit_date", "depositDate"),
            FundName = FirstNonEmpty(
                ReadString(item, "giving_type", "givingType", "fund", "fund_name", "fundName", "designation"),
                ReadString(Nested(item, "fund"), "name", "fund_name")),
            DonorId = FirstNonEmpty(
                ReadString(donorAccount, "account_id", "id", "donor_id", "user_id"),
                ReadString(item, "donor_account", "donor_id", "donorId", "account_id", "accountId", "user_id"),
                ReadString(donor, "account_id", "id", "donor_id", "user_id")),
            Email = FirstNonEmpty(
                ReadString(item, "email", "donor_email", "donorEmail", "payer_email"),
                ReadString(donorAccount, "email", "email_address"),
                ReadString(donor, "email", "email_address")),
            DonorName = FirstNonEmpty(
                ReadString(item, "donor_name", "donorName", "name", "billing_name"),
                JoinName(donorAccount),
                JoinName(donor)),
            Currency = currency,
            OrganizationId = FirstNonEmpty(ReadString(organization, "organization_id", "id"), ReadString(item, "organization")),
            RecurringTransaction = ReadBool(item, "recurring_transaction", "recurringTransaction"),
            FeesCovered = ReadBool(item, "fees_covered", "feesCovered"),
        };
    }

    /// <summary>
    /// Returns default, whose ValueKind is Undefined, when no array is found; ParseList reports
    /// that as a missing gift list.
    /// </summary>
    private static JsonElement FindList(JsonElement root)
    {
        if (root.ValueKind == JsonValueKind.Array)
            return root;
        if (root.ValueKind != JsonValueKind.Object)
            return default;

        foreach (var name in new[] { "data", "charges", "results", "items" })
        {
            if (root.TryGetProperty(name, out var property) && property.ValueKind == JsonValueKind.Array)
                return property;
        }

        return default;
    }

    /// <summary>
    /// Gives the named property only when it is an object, so a plain string value such as an id
    /// yields default.
    /// </summary>
    private static JsonElement ObjectProperty(JsonElement item, string name)
        => item.ValueKind == JsonValueKind.Object && item.TryGetProperty(name, out var property) && property.ValueKind == JsonValueKind.Object
            ? property
            : default;

    /// <summary>
    /// Returns the first named property that holds an object; a name whose value is a string or
    /// array is passed over.
    /// </summary>
    private static JsonElement Nested(JsonElement item, params string[] names)
    {
        if (item.ValueKind != JsonValueKind.Object)
            return default;

        foreach (var name in names)
        {
            if (item.TryGetProperty(name, out var property) && property.ValueKind == JsonValueKind.Object)
                return property;
        }

        return default;
    }

    /// <summary>
    /// A full-name field wins. Otherwise first and last are joined with a space and trimmed, so a
    /// lone first name comes back without a trailing space and two blanks give an empty string.
    /// </summary>
    private static string JoinName(JsonElement donor)
    {
        if (donor.ValueKind != JsonValueKind.Object)
            return string.Empty;

        var full = ReadString(donor, "name", "full_name", "donor_name");
        if (full.Length > 0)
            return full;

        var first = ReadString(donor, "first_name", "firstName", "given_name");
        var last = ReadString(donor, "last_name", "lastName", "family_name");
        return (first + " " + last).Trim();
    }

    /// <summary>
    /// Tithe.ly reports money in the account's minor unit. Normalize to decimal major units. A value
    /// that reads as a whole number is treated as minor units for currencies that have them; JPY/KRW
    /// have no minor unit so a whole number is already major.
    /// </summary>
    private static decimal? ReadMoney(JsonElement item, string currency, params string[] names)
    {
        if (item.ValueKind != JsonValueKind.Object)
            return null;

        foreach (var name in names)
        {
            if (!item.TryGetProperty(name, out var property))
                continue;

            // A property name containing "cent" forces minor units, however the value is written.
            var fromMinor = name.Contains("cent", StringComparison.OrdinalIgnoreCase);
            // A JSON number written without a decimal point is taken as minor units: 2700 becomes
            // 27.00, while 27.5 stays 27.50 and 50.00 stays 50.00.
            if (property.ValueKind == JsonValueKind.Number && property.TryGetDecimal(out var number))
                return ToDollars(number, currency, fromMinor || (number == decimal.Truncate(number) && !property.GetRawText().Contains('.', StringComparison.Ordinal)));

            if (property.ValueKind == JsonValueKind.String)
            {
                var text = property.GetString()?.Trim() ?? string.Empty;
                if (text.Length > 0)
                {
                    // For strings a comma also counts as a decimal point. So "2700" becomes 27.00,
                    // while "1,000" parses as 1000 with the thousands separator and stays 1000.00.
                    var hasDecimalPoint = text.Contains('.', StringComparison.Ordinal) || text.Contains(',', StringComparison.Ordinal);
                    if (decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var parsed)
                        || decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out parsed))
                    {
                        return ToDollars(parsed, currency, fromMinor || !hasDecimalPoint);
                    }
                }
            }
        }

        // Null means no listed name held a readable amount, which keeps a missing amount apart
        // from zero; unreadable values move the search on to the next name.
        return null;
    }

    /// <summary>
    /// Divides by 100 only when asked and only when the currency has a minor unit, then rounds to
    /// two places away from zero. USD 12345 from minor units gives 123.45, JPY 2700 stays 2700.00,
    /// and the string "10.005" gives 10.01. The code is trimmed and upper-cased, so "jpy" also
    /// matches.
    /// </summary>
    private static decimal? ToDollars(decimal value, string currency, bool wholeNumberIsCents)
    {
        var code = currency.Trim().ToUpperInvariant();
        var noMinorUnit = code == "JPY" || code == "KRW";
        if (!noMinorUnit && wholeNumberIsCents)
            value = value / 100m;
        return decimal.Round(value, 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Reads Unix seconds or milliseconds, given as a number or a digit string, or else a date
    /// string, and returns only the UTC calendar day.
    /// </summary>
    private static DateTime? ReadDate(JsonElement item, params string[] names)
    {
        if (item.ValueKind != JsonValueKind.Object)
            return null;

        foreach (var name in names)
        {
            if (!item.TryGetProperty(name, out var property))
                continue;

            // A whole-number value ends the search even when FromUnix rejects it, returning null
            // without trying later names.
            if (property.ValueKind == JsonValueKind.Number && property.TryGetInt64(out var unixNumber))
                return FromUnix(unixNumber);

            if (property.ValueKind == JsonValueKind.String)
            {
                var text = property.GetString()?.Trim() ?? string.Empty;
                if (text.Length == 0)
                    continue;

                // A digit string outside FromUnix's range is not given up; it is tried again as
                // date text below.
                if (long.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var unixText))
                {
                    var fromUnix = FromUnix(unixText);
                    if (fromUnix != null)
                        return fromUnix;
                }

                // AssumeUniversal makes text without an offset read as UTC, and the time of day is
                // then dropped.
                if (DateTimeOffset.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var date))
                    return date.UtcDateTime.Date;
            }
        }

        return null;
    }

    /// <summary>
    /// Values above 10000000000 are taken as milliseconds and divided by 1000. The result must lie
    /// between 1000000000 and 4000000000 seconds, or null comes back. For example, 1700000000123
    /// becomes 1700000000 and is kept, while 12345 is rejected.
    /// </summary>
    private static DateTime? FromUnix(long unix)
    {
        try
        {
            if (unix > 10000000000L)
                unix = unix / 1000L;
            if (unix < 1000000000L || unix > 4000000000L)
                return null;
            return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime.Date;
        }
        catch (ArgumentOutOfRangeException)
        {
            return null;
        }
    }

    /// <summary>
    /// Only strings and numbers count. A blank string moves on to the next name, a number returns
    /// its raw JSON text, and objects, arrays, booleans and null are skipped.
    /// </summary>
    private static string ReadString(JsonElement item, params string[] names)
    {
        if (item.ValueKind != JsonValueKind.Object)
            return string.Empty;

        foreach (var name in names)
        {
            if (!item.TryGetProperty(name, out var property))
                continue;

            if (property.ValueKind == JsonValueKind.String)
            {
                var text = property.GetString()?.Trim() ?? string.Empty;
                if (text.Length > 0)
                    return text;
            }
            else if (property.ValueKind == JsonValueKind.Number)
            {
                return property.ToString();
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// An absent or unrecognized value reads as false.
    /// </summary>
    private static bool ReadBool(JsonElement item, params string[] names)
        => TryBool(item, out var value, names) && value;

    /// <summary>
    /// Reports whether a recognizable boolean was found, so HasMore can tell a missing flag from
    /// false. It accepts JSON true and false, the numbers 0 and 1, and the strings true, false, 1
    /// and 0 in any case. Any other value passes on to the next name.
    /// </summary>
    private static bool TryBool(JsonElement item, out bool value, params string[] names)
    {
        value = false;
        if (item.ValueKind != JsonValueKind.Object)
            return false;

        foreach (var name in names)
        {
            if (!item.TryGetProperty(name, out var property))
                continue;

            if (property.ValueKind == JsonValueKind.True || property.ValueKind == JsonValueKind.False)
            {
                value = property.GetBoolean();
                return true;
            }

            if (property.ValueKind == JsonValueKind.Number && property.TryGetInt32(out var number) && number is 0 or 1)
            {
                value = number == 1;
                return true;
            }

            if (property.ValueKind == JsonValueKind.String)
            {
                var text = property.GetString()?.Trim() ?? string.Empty;
                if (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1")
                {
                    value = true;
                    return true;
                }
                if (text.Equals("false", StringComparison.OrdinalIgnoreCase) || text == "0")
                {
                    value = false;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first value that is not null, empty or whitespace, trimmed, or an empty string
    /// when there is none.
    /// </summary>
    private static string FirstNonEmpty(params string[] values)
    {
        foreach (var value in values)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return value.Trim();
        }

        return string.Empty;
    }
}
