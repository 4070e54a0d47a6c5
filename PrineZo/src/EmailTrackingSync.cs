using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>
/// Applies what the mail provider reports to this app's history — one place for the background
/// timer and the autonomous tests. Each waiting event is one JSON body exactly as it arrived.
/// </summary>
public static class EmailTrackingSync
{
    /// <summary>
    /// Pulls every waiting provider report into the store and acknowledges what was dealt with,
    /// so a handled report is never read twice.
    /// </summary>
    public static int PullInto(IEmailTrackingStore store, IEmailTrackingCollector collector)
    {
        IReadOnlyList<EmailTrackPending> waiting;
        try
        {
            // A collector that cannot be read counts as no change; nothing is acknowledged, so
            // every event waits for the next pull.
            waiting = collector.Pull();
        }
        catch (Exception ex)
        {
            NoteCollectorMiss("Email tracking could not read waiting events.", ex);
            return 0;
        }

        var changed = 0;
        var handled = new List<string>();
        foreach (EmailTrackPending pending in waiting)
        {
            try
            {
                // A body that is blank or not JSON returns false without throwing, so it is still
                // acknowledged and dropped rather than retried forever.
                if (ApplyBody(store, pending.Body))
                {
                    changed++;
                }

                // An event with no id can never be acknowledged and comes back on every pull;
                // ApplyBody has to tolerate seeing it again.
                if (!string.IsNullOrEmpty(pending.Id))
                {
                    handled.Add(pending.Id);
                }
            }
            catch (Exception ex)
            {
                // A throwing event keeps its id out of the acknowledgement, so the collector hands
                // it back next time; the rest of the batch still goes on.
                SimpleFileLogger.LogError("Email tracking left one event to try again.", ex);
            }
        }

        if (handled.Count > 0)
        {
            try
            {
                // One acknowledgement for the whole batch. If it fails, the same events come back
                // and are applied again, which is why each carries a DedupeKey.
                collector.Ack(handled);
            }
            catch (Exception ex)
            {
                NoteCollectorMiss("Email tracking could not acknowledge events.", ex);
            }
        }

        return changed;
    }

    /// <summary>
    /// A pull that could not reach the collector is one of two things: the internet is out,
    /// which is only a warning, or the collector is not answering, which is logged as an error.
    /// </summary>
    public static void NoteCollectorMiss(string message, Exception ex)
    {
        if (InternetReachability.IsNetworkFailure(ex))
        {
            SimpleFileLogger.LogWarning(message, ex);
        }
        else
        {
            SimpleFileLogger.LogError(message, ex);
        }
    }

    /// <summary>
    /// One waiting entry in either of its two shapes: the website's own event, which names its
    /// kind, or Brevo's report, bare or wrapped under "brevo".
    /// </summary>
    public static bool ApplyBody(IEmailTrackingStore store, string body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return false;
        }

        try
        {
            using JsonDocument document = JsonDocument.Parse(body);
            JsonElement root = document.RootElement;
            // Any string "kind" other than "brevo" is the website's own event; a missing kind, or
            // kind "brevo", falls through to the Brevo parser.
            if (root.ValueKind == JsonValueKind.Object
                && root.TryGetProperty("kind", out JsonElement shape)
                && shape.ValueKind == JsonValueKind.String
                && !string.Equals(shape.GetString(), "brevo", StringComparison.OrdinalIgnoreCase))
            {
                return store.ApplyOwn(ReadOwn(root));
            }

            // A root that is not an object (a bare array) goes straight to the Brevo parser, since
            // TryGetProperty is only tried once the value is an object.
            string raw = root.ValueKind == JsonValueKind.Object
                && root.TryGetProperty("brevo", out JsonElement wrapped) ? wrapped.GetRawText() : body;
            var changed = false;
            foreach (EmailProviderEvent parsed in EmailBrevoEvents.Parse(raw))
            {
                if (store.ApplyProviderEvent(parsed))
                {
                    changed = true;
                }
            }

            return changed;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static EmailOwnEvent ReadOwn(JsonElement root)
    {
        string kind = Text(root, "kind");
        string send = Text(root, "send");
        string recipient = Text(root, "recipient");
        string link = Text(root, "link");
        string url = Text(root, "url");
        string spooled = Text(root, "at");
        // The spooled time is read as UTC. When it is missing or unreadable the arrival time
        // stands in, but the DedupeKey still uses the raw text, so a redelivered event keeps the
        // same key.
        DateTime at = DateTime.TryParse(spooled, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime parsed)
            ? DateTime.SpecifyKind(parsed, DateTimeKind.Utc)
            : DateTime.UtcNow;
        return new EmailOwnEvent
        {
            Kind = kind,
            SendPublicId = send,
            RecipientPublicId = recipient,
            LinkPublicId = link,
            Url = url,
            AtUtc = at,
            // the same click, acknowledged twice because the first acknowledgement was lost
            // in the network, is one click — a real second press spools a later time
            DedupeKey = kind + "|" + send + "|" + recipient + "|" + link + "|" + url + "|" + spooled
        };
    }

    private static string Text(JsonElement root, string name)
    {
        // A missing field, or one that is not a string (a number, null), reads as empty text, so
        // ReadOwn never sees null.
        return root.TryGetProperty(name, out JsonElement value)
               && value.ValueKind == JsonValueKind.String
            ? value.GetString() ?? string.Empty
            : string.Empty;
    }
}
