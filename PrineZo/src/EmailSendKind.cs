/*
 * Kinds of email send, and the three modes for tracking them.
 */
namespace PrineZo;

public enum EmailSendKind
{
    Newsletter,
    NewsletterAndCalendar,
    WelcomeSeries,
    Poll,
    Other,
    Transactional
}

public enum EmailTrackingMode
{
    LogOnly,
    Brevo,
    Own
}
