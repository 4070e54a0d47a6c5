/*
 * Enums and surface ids for AI writing: whether text is drafted or improved, how the result is
 * placed, and why a writing request stopped.
 */
namespace PrineZo;

public enum AiWritingMode
{
    Draft,
    Improve
}

public enum AiWritingPlacement
{
    StackUnder,
    SideBySide
}

public enum AiWritingStop
{
    /// <summary>
    /// None is the first member, so an unset AiWritingStop reads as None.
    /// </summary>
    None,
    Off,
    NeedKey,
    NeedInstruction,
    Blocked,
    Tags,
    SmsLong,
    SmsChars,
    Failed
}

public static class AiWritingSurfaces
{
    /// <summary>
    /// Surface ids are lowercase hyphenated strings, unlike their member names.
    /// </summary>
    public const string Notifications = "notifications";
    public const string TeamMessage = "team-message";
    public const string EmailManual = "email-manual";
    public const string NewsletterTemplate = "newsletter-template";
    public const string NewsletterCalendar = "newsletter-calendar";
    public const string WelcomeSeries = "welcome-series";
    public const string EmailPoll = "email-poll";
}
