namespace PrineZo.Polls;

public interface INewsletterSubscriberSource
{
    /// <summary>
    /// Callers should check this before reading subscribers, since the shown code gives no rule for
    /// a disconnected source.
    /// </summary>
    bool IsConnected { get; }

    IReadOnlyList<EmailPollPerson> Subscribers();
}
