namespace PrineZo.Polls;

public interface INewsletterSubscriberSource
{
    /// <summary>
    /// Callers should check this before reading subscribers.
    /// </summary>
    bool IsConnected { get; }

    IReadOnlyList<EmailPollPerson> Subscribers();
}
