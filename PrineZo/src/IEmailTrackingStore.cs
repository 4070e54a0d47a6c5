/*
 * Storage for email tracking: sends, recipients and links are saved, recipients are marked sent or
 * failed, and provider or own events are applied. It also keeps a suppression list, deletes rows
 * older than a cutoff, answers report queries over UTC ranges, and schedules, lists, cancels and
 * finishes resends. Sends and resends are looked up by public id strings.
 */
using LorleVel.HostedDb;

namespace PrineZo;

public interface IEmailTrackingStore
{
    bool TrackingEnabled { get; set; }

    string Secret();
    void SaveSend(EmailSendRecord send);
    void SaveRecipient(EmailRecipientRecord recipient);
    void SaveLink(EmailLinkRecord link);
    bool IsSuppressed(string email);
    void Suppress(string email, string reason, DateTime utc);
    void MarkSent(string recipientPublicId, string messageId, DateTime utc);
    void MarkFailed(string recipientPublicId, string detail, DateTime utc);
    bool ApplyProviderEvent(EmailProviderEvent providerEvent);
    bool ApplyOwn(EmailOwnEvent ownEvent);
    void DeleteOlderThan(DateTime cutoffUtc);
    IReadOnlyList<EmailSendSummary> Sends(DateTime fromUtc, DateTime toUtc, EmailSendKind? kind);
    IReadOnlyList<EmailLinkTotal> TopLinks(string sendPublicId, int take);
    IReadOnlyList<EmailPersonRow> PersonHistory(string query);
    /// <summary>
    /// resendType defaults to null so callers can omit it; typeName turns each send kind into the
    /// text written to the export.
    /// </summary>
    IReadOnlyList<EmailExportRow> Export(DateTime fromUtc, DateTime toUtc, EmailSendKind? kind, string personQuery, Func<EmailSendKind, string> typeName, string resendType = null);
    bool TryScheduleResend(EmailResendSchedule schedule, IReadOnlyList<EmailResendCopy> copies);
    bool TryCancelResend(string sendPublicId);
    EmailResendSchedule ResendSchedule(string sendPublicId);
    IReadOnlyList<EmailResendSchedule> DueResends(DateTime utcNow);
    IReadOnlyList<EmailResendCopy> ResendCopies(string sendPublicId);
    void FinishResend(string sendPublicId, string resendPublicId);
    EmailSendRecord FindSend(string publicId);
    IReadOnlyList<EmailRecipientRecord> RecipientsFor(string sendPublicId);
    IReadOnlyList<string> ClickedRecipientIds(string sendPublicId);
}
