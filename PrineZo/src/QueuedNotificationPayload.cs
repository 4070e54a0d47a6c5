/*
 * Holds a queued notification's target groups, message text, requestor, PIN flag and dispatch
 * string, and round-trips it through System.Text.Json. Blank input, a JSON null or malformed JSON
 * gives a default payload instead of an exception.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace PrineZo
{
    public sealed class QueuedNotificationPayload
    {
        public List<string> Groups { get; set; } = new List<string>();
        public string MessageText { get; set; } = string.Empty;
        public string Requestor { get; set; } = string.Empty;
        public bool PinOk { get; set; }
        public string CloudDispatch { get; set; } = string.Empty;

        public string ToJson()
        {
            return JsonSerializer.Serialize(this);
        }

        public static QueuedNotificationPayload FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new QueuedNotificationPayload();
            try
            {
                // A JSON literal null deserializes to null, hence the fallback.
                return JsonSerializer.Deserialize<QueuedNotificationPayload>(json)
                    ?? new QueuedNotificationPayload();
            }
            catch (JsonException)
            {
                return new QueuedNotificationPayload();
            }
        }
    }
}
