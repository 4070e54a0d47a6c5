/*
 * Keeps email tracking data in memory behind one lock: sends, recipients, links, clicks,
 * suppressions, seen event keys, and resend schedules with their per-recipient body copies.
 * Records are copied when saved and when returned, so callers never hold the stored rows. Provider
 * and own events first pass a dedupe set; then FindRecipient resolves the recipient row, which
 * ApplyStatus, NoteOpen or NoteClick updates. Reporting is delegated to EmailTrackingMath over the
 * live lists under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using LorleVel.HostedDb;

namespace PrineZo;

public sealed class MemoryEmailTrackingStore : IEmailTrackingStore
{
    /// <summary>
    /// Guards every collection and field below; the private helpers assume it is already held.
    /// </summary>
    readonly object _gate = new();
    readonly List<EmailSendRecord> _sends = new();
    readonly List<EmailRecipientRecord> _recipients = new();
    readonly List<EmailLinkRecord> _links = new();
    readonly List<EmailClickRecord> _clicks = new();
    /// <summary>
    /// Dedupe keys of received events. Keys are never removed, not even by DeleteOlderThan, so a
    /// replayed event is refused for the lifetime of the instance.
    /// </summary>
    readonly HashSet<string> _events = new(StringComparer.Ordinal);
    /// <summary>
    /// Suppressed addresses mapped to a reason, keyed by trimmed, lower-cased email.
    /// </summary>
    readonly Dictionary<string, string> _suppressed = new(StringComparer.OrdinalIgnoreCase);
    readonly List<EmailResendSchedule> _resends = new();
    readonly List<EmailResendCopy> _copies = new();
    string _secret = string.Empty;
    bool _enabled = true;

    public bool TrackingEnabled
    {
        get { lock (_gate) return _enabled; }
        set { lock (_gate) _enabled = value; }
    }

    /// <summary>
    /// Creates a random 32-byte secret on first call and returns the same value afterwards; it
    /// lives only as long as this instance.
    /// </summary>
    public string Secret()
    {
        lock (_gate)
        {
            if (_secret.Length == 0) _secret = LorleVel.HostedDb.EmailTrackToken.Base64Url(RandomNumberGenerator.GetBytes(32));
            return _secret;
        }
    }

    public void SaveSend(EmailSendRecord send)
    {
        lock (_gate) _sends.Add(Clone(send));
    }

    public void SaveRecipient(EmailRecipientRecord recipient)
    {
        lock (_gate) _recipients.Add(Clone(recipient));
    }

    public void SaveLink(EmailLinkRecord link)
    {
        lock (_gate) _links.Add(new EmailLinkRecord { PublicId = link.PublicId, SendPublicId = link.SendPublicId, Url = link.Url });
    }

    public bool IsSuppressed(string email)
    {
        var key = Normalize(email);
        if (key.Length == 0) return false;
        lock (_gate) return _suppressed.ContainsKey(key);
    }

    public void Suppress(string email, string reason, DateTime utc)
    {
        var key = Normalize(email);
        if (key.Length == 0) return;
        lock (_gate) _suppressed[key] = reason ?? string.Empty;
    }

    /// <summary>
    /// A delivered or bounced status, which a provider event may already have set, is kept; only
    /// other states become "sent". The message ID and send time are always overwritten.
    /// </summary>
    public void MarkSent(string recipientPublicId, string messageId, DateTime utc)
    {
        lock (_gate)
        {
            var row = FindRecipient(recipientPublicId, string.Empty, string.Empty, string.Empty);
            if (row == null) return;
            row.MessageId = messageId ?? string.Empty;
            row.SentUtc = utc;
            if (row.Status is not ("delivered" or "bounced")) row.Status = "sent";
        }
    }

    /// <summary>
    /// Failure overrides any status, and the detail is cut to 300 characters.
    /// </summary>
    public void MarkFailed(string recipientPublicId, string detail, DateTime utc)
    {
        lock (_gate)
        {
            var row = FindRecipient(recipientPublicId, string.Empty, string.Empty, string.Empty);
            if (row == null) return;
            row.Status = "failed";
            row.Detail = Trim(detail, 300);
        }
    }

    /// <summary>
    /// The dedupe key is consumed before any other check. An event dropped because tracking is off
    /// or its recipient is unknown is therefore also refused if it arrives again. An event with a
    /// null or empty key is always refused.
    /// </summary>
    public bool ApplyProviderEvent(EmailProviderEvent providerEvent)
    {
        lock (_gate)
        {
            if (!Remember(providerEvent.DedupeKey)) return false;
            if (providerEvent.Kind is EmailProviderEventKind.Opened or EmailProviderEventKind.Clicked && !_enabled)
                return false;
            var row = FindRecipient(
                providerEvent.RecipientPublicId,
                providerEvent.SendPublicId,
                providerEvent.Email,
                providerEvent.MessageId);
            // Unsubscribe suppresses the matched recipient's address, or the event's own address
            // when no row matches. It returns true even when neither exists.
            if (providerEvent.Kind == EmailProviderEventKind.Unsubscribed)
            {
                if (row != null) _suppressed[Normalize(row.Email)] = "provider";
                else if (providerEvent.Email.Length > 0) _suppressed[Normalize(providerEvent.Email)] = "provider";
                return true;
            }
            if (row == null) return false;
            ApplyStatus(row, providerEvent.Kind, providerEvent.OccurredUtc, providerEvent.Link);
            return true;
        }
    }

    /// <summary>
    /// Own events use string kinds; only "open", "click" and "unsubscribe" are handled, and any
    /// other kind returns false after its key is recorded. Lookup uses only the recipient and send
    /// IDs.
    /// </summary>
    public bool ApplyOwn(EmailOwnEvent ownEvent)
    {
        lock (_gate)
        {
            if (!Remember(ownEvent.DedupeKey)) return false;
            var signal = ownEvent.Kind is "open" or "click";
            if (signal && !_enabled) return false;
            var row = FindRecipient(ownEvent.RecipientPublicId, ownEvent.SendPublicId, string.Empty, string.Empty);
            if (ownEvent.Kind == "unsubscribe")
            {
                if (row != null) _suppressed[Normalize(row.Email)] = "unsubscribe";
                // Unlike the provider path, an unsubscribe with no matching recipient suppresses
                // nothing and returns false.
                return row != null;
            }
            if (row == null) return false;
            if (ownEvent.Kind == "open")
            {
                NoteOpen(row, ownEvent.AtUtc);
                return true;
            }
            if (ownEvent.Kind == "click")
            {
                NoteClick(row.SendPublicId, row.PublicId, ownEvent.LinkPublicId, ownEvent.Url, ownEvent.AtUtc);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Cascades by send: every row tied to a send created before the cutoff is removed, while
    /// suppressions and remembered event keys stay.
    /// </summary>
    public void DeleteOlderThan(DateTime cutoffUtc)
    {
        lock (_gate)
        {
            var drop = new HashSet<string>(_sends.Where(send => send.CreatedUtc < cutoffUtc).Select(send => send.PublicId), StringComparer.Ordinal);
            _sends.RemoveAll(send => drop.Contains(send.PublicId));
            _recipients.RemoveAll(row => drop.Contains(row.SendPublicId));
            _links.RemoveAll(row => drop.Contains(row.SendPublicId));
            _clicks.RemoveAll(row => drop.Contains(row.SendPublicId));
            _resends.RemoveAll(row => drop.Contains(row.SendPublicId));
            _copies.RemoveAll(row => drop.Contains(row.SendPublicId));
        }
    }

    public IReadOnlyList<EmailSendSummary> Sends(DateTime fromUtc, DateTime toUtc, EmailSendKind? kind)
    {
        // EmailTrackingMath reads the live lists, so the call stays inside the lock.
        lock (_gate) return EmailTrackingMath.Summarize(_sends, _recipients, _clicks, fromUtc, toUtc, kind);
    }

    public IReadOnlyList<EmailLinkTotal> TopLinks(string sendPublicId, int take)
    {
        lock (_gate) return EmailTrackingMath.TopLinks(_clicks, sendPublicId, take);
    }

    public IReadOnlyList<EmailPersonRow> PersonHistory(string query)
    {
        lock (_gate) return EmailTrackingMath.PersonHistory(_sends, _recipients, _clicks, query);
    }

    public IReadOnlyList<EmailExportRow> Export(
        DateTime fromUtc,
        DateTime toUtc,
        EmailSendKind? kind,
        string personQuery,
        Func<EmailSendKind, string> typeName,
        string resendType = null)
    {
        lock (_gate)
        {
            return EmailTrackingMath.Export(
                _sends,
                _recipients,
                _clicks,
                fromUtc,
                toUtc,
                kind,
                personQuery,
                typeName,
                resendType);
        }
    }

    /// <summary>
    /// Accepts a resend only for an existing send whose kind EmailResendRules allows and which has
    /// no parent send. Any existing schedule for that send, even a cancelled or sent one, blocks
    /// another. Copies without a recipient ID are dropped and the rest are stored under the
    /// schedule's send ID; if none remain, nothing is stored.
    /// </summary>
    public bool TryScheduleResend(EmailResendSchedule schedule, IReadOnlyList<EmailResendCopy> copies)
    {
        lock (_gate)
        {
            var parent = _sends.FirstOrDefault(row => string.Equals(row.PublicId, schedule.SendPublicId, StringComparison.Ordinal));
            if (parent == null || !EmailResendRules.Allows(parent.Kind) || parent.ParentPublicId.Length > 0) return false;
            if (_resends.Any(row => string.Equals(row.SendPublicId, schedule.SendPublicId, StringComparison.Ordinal))) return false;
            if (copies == null || copies.Count == 0) return false;
            var stored = new List<EmailResendCopy>();
            foreach (var copy in copies)
            {
                if (string.IsNullOrEmpty(copy.RecipientPublicId)) continue;
                stored.Add(new EmailResendCopy
                {
                    SendPublicId = schedule.SendPublicId,
                    RecipientPublicId = copy.RecipientPublicId,
                    Body = copy.Body ?? string.Empty,
                    IsHtml = copy.IsHtml
                });
            }
            if (stored.Count == 0) return false;
            _resends.Add(Clone(schedule));
            _copies.AddRange(stored);
            return true;
        }
    }

    /// <summary>
    /// Only a schedule still in "scheduled" can be cancelled. Its body copies are discarded, but
    /// the row stays, so TryScheduleResend keeps refusing that send.
    /// </summary>
    public bool TryCancelResend(string sendPublicId)
    {
        lock (_gate)
        {
            var row = _resends.FirstOrDefault(item => string.Equals(item.SendPublicId, sendPublicId, StringComparison.Ordinal));
            if (row == null || row.Status != "scheduled") return false;
            row.Status = "cancelled";
            _copies.RemoveAll(copy => string.Equals(copy.SendPublicId, sendPublicId, StringComparison.Ordinal));
            return true;
        }
    }

    public EmailResendSchedule ResendSchedule(string sendPublicId)
    {
        lock (_gate)
        {
            var row = _resends.FirstOrDefault(item => string.Equals(item.SendPublicId, sendPublicId, StringComparison.Ordinal));
            return row == null ? null : Clone(row);
        }
    }

    /// <summary>
    /// Includes schedules due at or before the given time; due 10:00 with utcNow 10:00 is returned.
    /// The results are copies, so status changes only through TryCancelResend or FinishResend.
    /// </summary>
    public IReadOnlyList<EmailResendSchedule> DueResends(DateTime utcNow)
    {
        lock (_gate)
        {
            return _resends
                .Where(row => row.Status == "scheduled" && row.DueUtc <= utcNow)
                .Select(Clone)
                .ToList();
        }
    }

    public IReadOnlyList<EmailResendCopy> ResendCopies(string sendPublicId)
    {
        lock (_gate)
        {
            return _copies
                .Where(row => string.Equals(row.SendPublicId, sendPublicId, StringComparison.Ordinal))
                .Select(row => new EmailResendCopy
                {
                    SendPublicId = row.SendPublicId,
                    RecipientPublicId = row.RecipientPublicId,
                    Body = row.Body,
                    IsHtml = row.IsHtml
                })
                .ToList();
        }
    }

    /// <summary>
    /// Marks the schedule sent whatever its current status, records the new send's ID and frees the
    /// body copies. An unknown send ID is ignored.
    /// </summary>
    public void FinishResend(string sendPublicId, string resendPublicId)
    {
        lock (_gate)
        {
            var row = _resends.FirstOrDefault(item => string.Equals(item.SendPublicId, sendPublicId, StringComparison.Ordinal));
            if (row == null) return;
            row.Status = "sent";
            row.ResendPublicId = resendPublicId ?? string.Empty;
            _copies.RemoveAll(copy => string.Equals(copy.SendPublicId, sendPublicId, StringComparison.Ordinal));
        }
    }

    public EmailSendRecord FindSend(string publicId)
    {
        lock (_gate)
        {
            var row = _sends.FirstOrDefault(item => string.Equals(item.PublicId, publicId, StringComparison.Ordinal));
            return row == null ? null : Clone(row);
        }
    }

    public IReadOnlyList<EmailRecipientRecord> RecipientsFor(string sendPublicId)
    {
        lock (_gate)
        {
            var list = new List<EmailRecipientRecord>();
            foreach (var row in _recipients)
            {
                if (!string.Equals(row.SendPublicId, sendPublicId, StringComparison.Ordinal)) continue;
                list.Add(Clone(row));
            }
            return list;
        }
    }

    /// <summary>
    /// Returns distinct recipient IDs with at least one recorded click on the send; clicks without
    /// a recipient ID are left out.
    /// </summary>
    public IReadOnlyList<string> ClickedRecipientIds(string sendPublicId)
    {
        lock (_gate)
        {
            return _clicks
                .Where(row => string.Equals(row.SendPublicId, sendPublicId, StringComparison.Ordinal)
                              && row.RecipientPublicId.Length > 0)
                .Select(row => row.RecipientPublicId)
                .Distinct(StringComparer.Ordinal)
                .ToList();
        }
    }

    /// <summary>
    /// True only for a non-empty key not seen before, which it records.
    /// </summary>
    bool Remember(string key)
    {
        if (string.IsNullOrEmpty(key)) return false;
        return _events.Add(key);
    }

    /// <summary>
    /// Tries three keys in order: the recipient ID, then send ID plus email, then message ID plus
    /// email, comparing emails after trimming and lower-casing. The first match wins. Every
    /// argument is read through Length, so unused keys are passed as empty strings, not null.
    /// </summary>
    EmailRecipientRecord FindRecipient(string recipientPublicId, string sendPublicId, string email, string messageId)
    {
        if (recipientPublicId.Length > 0)
        {
            var direct = _recipients.FirstOrDefault(row => string.Equals(row.PublicId, recipientPublicId, StringComparison.Ordinal));
            if (direct != null) return direct;
        }
        if (sendPublicId.Length > 0 && email.Length > 0)
        {
            var hit = _recipients.FirstOrDefault(row =>
                string.Equals(row.SendPublicId, sendPublicId, StringComparison.Ordinal)
                && string.Equals(Normalize(row.Email), Normalize(email), StringComparison.Ordinal));
            if (hit != null) return hit;
        }
        if (messageId.Length > 0 && email.Length > 0)
        {
            return _recipients.FirstOrDefault(row =>
                string.Equals(row.MessageId, messageId, StringComparison.Ordinal)
                && string.Equals(Normalize(row.Email), Normalize(email), StringComparison.Ordinal));
        }
        return null;
    }

    /// <summary>
    /// Delivered keeps the first delivery time and never replaces a bounced status. Bounced keeps
    /// the first bounce time and always sets bounced, so a later delivery cannot undo it.
    /// </summary>
    void ApplyStatus(EmailRecipientRecord row, EmailProviderEventKind kind, DateTime when, string link)
    {
        if (kind == EmailProviderEventKind.Delivered)
        {
            row.DeliveredUtc ??= when;
            if (row.Status != "bounced") row.Status = "delivered";
            return;
        }
        if (kind == EmailProviderEventKind.Bounced)
        {
            row.BouncedUtc ??= when;
            row.Status = "bounced";
            return;
        }
        if (kind == EmailProviderEventKind.Opened)
        {
            NoteOpen(row, when);
            return;
        }
        if (kind == EmailProviderEventKind.Clicked)
        {
            NoteClick(row.SendPublicId, row.PublicId, string.Empty, link, when);
        }
    }

    /// <summary>
    /// Every open adds to the count, while first and last are the earliest and latest times seen,
    /// so out-of-order events still give the right range. Opens at 10:05 then 10:01 give count 2,
    /// first 10:01 and last 10:05.
    /// </summary>
    static void NoteOpen(EmailRecipientRecord row, DateTime when)
    {
        row.Opened = true;
        row.OpenCount += 1;
        if (row.FirstOpenUtc == null || when < row.FirstOpenUtc.Value) row.FirstOpenUtc = when;
        if (row.LastOpenUtc == null || when > row.LastOpenUtc.Value) row.LastOpenUtc = when;
    }

    /// <summary>
    /// An empty URL is looked up from the link ID. A link row is added the first time a URL appears
    /// for a send, reusing the given link ID or creating a new one. The click itself is always
    /// recorded, even with an empty URL.
    /// </summary>
    void NoteClick(string sendPublicId, string recipientPublicId, string linkPublicId, string url, DateTime when)
    {
        var address = url ?? string.Empty;
        if (address.Length == 0 && linkPublicId.Length > 0)
            address = _links.FirstOrDefault(row => string.Equals(row.PublicId, linkPublicId, StringComparison.Ordinal))?.Url ?? string.Empty;
        if (address.Length > 0 && !_links.Any(row =>
                string.Equals(row.SendPublicId, sendPublicId, StringComparison.Ordinal)
                && string.Equals(row.Url, address, StringComparison.Ordinal)))
        {
            _links.Add(new EmailLinkRecord
            {
                PublicId = linkPublicId.Length > 0 ? linkPublicId : EmailBodyInstrumenter.NewPublicId(),
                SendPublicId = sendPublicId,
                Url = address
            });
        }
        _clicks.Add(new EmailClickRecord
        {
            SendPublicId = sendPublicId,
            RecipientPublicId = recipientPublicId,
            LinkPublicId = linkPublicId,
            Url = address,
            ClickedUtc = when
        });
    }

    static string Normalize(string email)
    {
        // Null becomes empty, which callers treat as no address.
        return (email ?? string.Empty).Trim().ToLowerInvariant();
    }

    /// <summary>
    /// Keeps at most max characters, so a 450-character detail keeps its first 300; null becomes
    /// empty.
    /// </summary>
    static string Trim(string value, int max)
    {
        var text = value ?? string.Empty;
        return text.Length <= max ? text : text.Substring(0, max);
    }

    /// <summary>
    /// ParentPublicId defaults to empty so TryScheduleResend can read its Length.
    /// </summary>
    static EmailSendRecord Clone(EmailSendRecord send)
    {
        return new EmailSendRecord
        {
            PublicId = send.PublicId,
            Kind = send.Kind,
            Subject = send.Subject,
            ExternalRef = send.ExternalRef,
            CreatedUtc = send.CreatedUtc,
            Mode = send.Mode,
            ParentPublicId = send.ParentPublicId ?? string.Empty
        };
    }

    static EmailResendSchedule Clone(EmailResendSchedule row)
    {
        return new EmailResendSchedule
        {
            SendPublicId = row.SendPublicId,
            DueUtc = row.DueUtc,
            Audience = row.Audience,
            Subject = row.Subject ?? string.Empty,
            Status = row.Status ?? string.Empty,
            ResendPublicId = row.ResendPublicId ?? string.Empty,
            CreatedUtc = row.CreatedUtc
        };
    }

    static EmailRecipientRecord Clone(EmailRecipientRecord row)
    {
        return new EmailRecipientRecord
        {
            PublicId = row.PublicId,
            SendPublicId = row.SendPublicId,
            PersonId = row.PersonId,
            Email = row.Email,
            DisplayName = row.DisplayName,
            MessageId = row.MessageId,
            Status = row.Status,
            Detail = row.Detail,
            SentUtc = row.SentUtc,
            DeliveredUtc = row.DeliveredUtc,
            BouncedUtc = row.BouncedUtc,
            Opened = row.Opened,
            OpenCount = row.OpenCount,
            FirstOpenUtc = row.FirstOpenUtc,
            LastOpenUtc = row.LastOpenUtc
        };
    }
}
