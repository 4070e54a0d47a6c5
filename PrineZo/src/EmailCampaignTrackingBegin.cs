using System;

namespace PrineZo;

/// <summary>Begins tracked sends: records the send and picks how its copies are tracked.</summary>
public static class EmailCampaignTracking
{
    /// <summary>Begins a send on the program's own tracking store and collector.</summary>
    public static EmailSendBatch Begin(EmailSendRequest request)
        => Begin(request, EmailTrackingServices.Store, EmailTrackingServices.Collector);

    /// <summary>
    /// Records the send and returns its batch. Transactional mail is never tracked; with tracking
    /// off only delivery is logged; with a public collector the program tracks opens and clicks
    /// itself, otherwise Brevo's own tracking is used. A store that cannot be written gives a
    /// batch that records nothing, so the mail still goes out.
    /// </summary>
    public static EmailSendBatch Begin(EmailSendRequest request, IEmailTrackingStore store, IEmailTrackingCollector collector)
    {
        if (request == null || store == null || request.Kind == EmailSendKind.Transactional) return EmailSendBatch.Passthrough(request);
        try
        {
            var mode = !store.TrackingEnabled
                ? EmailTrackingMode.LogOnly
                : (collector != null && collector.HasPublicEndpoint ? EmailTrackingMode.Own : EmailTrackingMode.Brevo);
            var send = new EmailSendRecord
            {
                PublicId = EmailBodyInstrumenter.NewPublicId(),
                Kind = request.Kind,
                Subject = request.Subject ?? string.Empty,
                ExternalRef = request.ExternalRef ?? string.Empty,
                ParentPublicId = request.ParentPublicId ?? string.Empty,
                CreatedUtc = DateTime.UtcNow,
                Mode = mode
            };
            var secret = mode == EmailTrackingMode.Own ? store.Secret() : string.Empty;
            store.SaveSend(send);
            return new EmailSendBatch(store, collector, send, secret, mode, appendUnsubscribe: true);
        }
        catch (Exception error)
        {
            EmailTrackingSync.NoteCollectorMiss("A tracked send could not be recorded.", error);
            return EmailSendBatch.Passthrough(request);
        }
    }
}
