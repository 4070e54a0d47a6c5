/*
 * Turns Brevo webhook payloads into EmailProviderEvent records and builds the body that registers
 * the webhook. Parse accepts a single event object, an array, or an object holding an events
 * array, recursing through Collect down to ReadOne. Each recognised event gets a normalised kind,
 * a timestamp, two ids taken from tagged text anywhere in its raw JSON, and a dedupe key.
 * Malformed JSON and unknown event names produce no events instead of errors.
 */
using System.Text.Json;

namespace LorleVel.HostedDb;

public sealed class EmailProviderEvent
{
    public EmailProviderEventKind Kind { get; init; }
    public string Email { get; init; } = string.Empty;
    public string MessageId { get; init; } = string.Empty;
    public string Link { get; init; } = string.Empty;
    public DateTime OccurredUtc { get; init; }
    public string SendPublicId { get; init; } = string.Empty;
    public string RecipientPublicId { get; init; } = string.Empty;
    public string DedupeKey { get; init; } = string.Empty;
}

public static class EmailBrevoEvents
{
    /// <summary>
    /// Event names subscribed at registration; the registration body also marks the webhook as
    /// transactional.
    /// </summary>
    public static readonly string[] WebhookEvents = ["delivered", "opened", "click", "hardBounce", "softBounce", "blocked", "unsubscribed"];

    public static string RegistrationJson(string webhookUrl) => JsonSerializer.Serialize(new
    {
        url = webhookUrl,
        description = "LorleVel email results",
        events = WebhookEvents,
        type = "transactional"
    });

    public static IReadOnlyList<EmailProviderEvent> Parse(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) { return Array.Empty<EmailProviderEvent>(); }
        try
        {
            using var document = JsonDocument.Parse(json);
            var found = new List<EmailProviderEvent>();
            Collect(document.RootElement, found);
            return found;
        }
        catch (JsonException) { return Array.Empty<EmailProviderEvent>(); }
    }

    private static void Collect(JsonElement element, List<EmailProviderEvent> found)
    {
        if (element.ValueKind == JsonValueKind.Array)
        { foreach (var item in element.EnumerateArray()) { Collect(item, found); } return; }
        if (element.ValueKind != JsonValueKind.Object) { return; }
        // An object with an events array is treated as a wrapper and only its array is read, not
        // its own fields.
        if (element.TryGetProperty("events", out var nested) && nested.ValueKind == JsonValueKind.Array)
        { Collect(nested, found); return; }
        var one = ReadOne(element);
        if (one is not null) { found.Add(one); }
    }

    private static EmailProviderEvent? ReadOne(JsonElement element)
    {
        var kind = Map(Text(element, "event"));
        if (kind == EmailProviderEventKind.Ignored) { return null; }
        // The ids are searched in the event's whole raw JSON text, so they are found in any field,
        // such as tags or headers.
        var raw = element.GetRawText();
        var email = Text(element, "email");
        var message = Text(element, "message-id");
        if (message.Length == 0) { message = Text(element, "messageId"); }
        var link = Text(element, "link");
        var occurred = When(element);
        var sendId = TaggedId(raw, "sws-");
        var recipientId = TaggedId(raw, "swr-");
        // The key joins kind, message id, lower-cased email, UTC ticks, link and both ids with
        // '|', so the same event delivered twice yields the same key.
        var key = kind + "|" + message + "|" + email.ToLowerInvariant() + "|" + occurred.ToUniversalTime().Ticks + "|" + link + "|" + sendId + "|" + recipientId;
        return new EmailProviderEvent
        {
            Kind = kind,
            Email = email.Trim(),
            MessageId = message.Trim(),
            Link = link.Trim(),
            SendPublicId = sendId,
            RecipientPublicId = recipientId,
            OccurredUtc = occurred,
            DedupeKey = key
        };
    }

    private static EmailProviderEventKind Map(string name)
    {
        // Underscores are removed and case is dropped, so "hard_bounce" and "hardBounce" both
        // become Bounced, along with soft bounces and blocks.
        return (name ?? string.Empty).Trim().Replace("_", string.Empty).ToLowerInvariant() switch
        {
            "delivered" => EmailProviderEventKind.Delivered,
            "hardbounce" or "softbounce" or "blocked" => EmailProviderEventKind.Bounced,
            "proxyopen" or "opened" or "uniqueopened" => EmailProviderEventKind.Opened,
            "clicks" or "click" => EmailProviderEventKind.Clicked,
            "unsubscribed" or "unsubscribe" => EmailProviderEventKind.Unsubscribed,
            _ => EmailProviderEventKind.Ignored
        };
    }

    private static DateTime When(JsonElement element)
    {
        // Precedence is ts_epoch in milliseconds, then ts in seconds, then a date string forced to
        // UTC kind. Without any of them the parse time is used, which then also goes into the
        // dedupe key.
        if (element.TryGetProperty("ts_epoch", out var milliseconds) && milliseconds.TryGetInt64(out var value) && value > 0)
        { return DateTimeOffset.FromUnixTimeMilliseconds(value).UtcDateTime; }
        if (element.TryGetProperty("ts", out var seconds) && seconds.TryGetInt64(out var unix) && unix > 0)
        { return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime; }
        if (DateTime.TryParse(Text(element, "date"), out var date))
        { return DateTime.SpecifyKind(date, DateTimeKind.Utc); }
        return DateTime.UtcNow;
    }

    private static string Text(JsonElement element, string name)
    {
        if (!element.TryGetProperty(name, out var value)) { return string.Empty; }
        // Non-string values return their JSON text, so a numeric message-id 42 becomes "42".
        return value.ValueKind == JsonValueKind.String ? value.GetString() ?? string.Empty : value.ToString();
    }

    /// <summary>
    /// Takes the first occurrence of the prefix and reads letters, digits, '_' and '-' after it.
    /// For example, "sws-ab12" inside quotes gives "ab12", because the closing quote stops the
    /// scan.
    /// </summary>
    private static string TaggedId(string raw, string prefix)
    {
        var start = raw.IndexOf(prefix, StringComparison.Ordinal);
        if (start < 0) { return string.Empty; }
        var offset = start + prefix.Length;
        var end = offset;
        for (; end < raw.Length; end++)
        {
            var character = raw[end]; bool okay = character is >= 'a' and <= 'z' or >= 'A' and <= 'Z' or >= '0' and <= '9' or '_' or '-';
            if (!okay) { break; }
        }
        return end > offset ? raw[offset..end] : string.Empty;
    }
}

public sealed class EmailTrackPending
{
    public string Id { get; init; } = string.Empty;
    public string Body { get; init; } = string.Empty;
}
