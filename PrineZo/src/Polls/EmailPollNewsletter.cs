using MimeKit;

namespace PrineZo.Polls;

/// <summary>
/// One poll link, in the option's own order.
/// </summary>
public readonly struct EmailPollLink
{
    public string? Label { get; init; }
    public string Url { get; init; }
}

/// <summary>
/// Who gets the newsletter at all.
/// </summary>
public interface INewsletterSubscriberSource
{
    /// <summary>
    /// Lets a caller see that the source is not connected before it sends to an empty list.
    /// </summary>
    bool IsConnected { get; }
    IReadOnlyList<EmailPollPerson> Subscribers();
}


/// <summary>No newsletter service is connected, so the poll reaches nobody. Replace before send.</summary>
public sealed class UnconnectedNewsletterSubscribers : INewsletterSubscriberSource
{
    /// <summary>
    /// Reports not connected and returns no one, so a poll sent through it reaches nobody.
    /// </summary>
    public bool IsConnected => false;
    public IReadOnlyList<EmailPollPerson> Subscribers() => Array.Empty<EmailPollPerson>();
}

public sealed class EmailPollNewsletterSection : INewsletterPollSection
{
    public string Html(string question, IReadOnlyList<EmailPollLink> links)
        => EmailPollMail.Html(question, links);
}

/// <summary>
/// The newsletter seam, held where the newsletter is built.
/// </summary>
public static class NewsletterPolls
{
    /// <summary>
    /// Replaced with the connected email service before a poll is sent to the congregation.
    /// Until then it reports "not connected".
    /// </summary>
    public static INewsletterSubscriberSource Subscribers { get; set; }
        = new UnconnectedNewsletterSubscribers();

    public static INewsletterPollSection Section { get; } = new EmailPollNewsletterSection();
}
