/*
 * Prepare takes a secret; the URL methods turn tokens into open, click and unsubscribe links; Pull
 * returns pending events and Ack passes ids back.
 */
using LorleVel.HostedDb;

namespace PrineZo;

public interface IEmailTrackingCollector
{
    bool HasPublicEndpoint { get; }

    bool UseBrevoEvents { get; }

    void Prepare(string secret);
    string OpenUrl(string token);
    string ClickUrl(string token);
    string UnsubscribeUrl(string token);
    IReadOnlyList<EmailTrackPending> Pull();
    void Ack(IReadOnlyList<string> ids);
}
