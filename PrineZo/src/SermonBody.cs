using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// A pastor's automatic choice for a service with both an in-app draft and a notes email.
/// </summary>
public static class SermonBodyChoice
{
    /// <summary>True when the saved body came from the notes email or the in-app draft.</summary>
    public static bool SavesAttachments(SermonBodyOrigin origin)
    {
        return origin == SermonBodyOrigin.Email || origin == SermonBodyOrigin.InApp;
    }

    /// <summary>True when the pastor has both notes for the same day and must be asked which to use.</summary>
    public static bool NeedsChoice(
        bool hasInApp,
        System.DateTime? inAppDate,
        bool hasEmail,
        System.DateTime? emailDate,
        System.DateTime? today = null)
    {
        return Classify(hasInApp, inAppDate, hasEmail, emailDate, today) == UpcomingChoice.Ask;
    }

    /// <summary>
    /// Which saved body the automatic choice uses, with the pastor's answer used only when the two
    /// notes' dates cannot settle the question on their own. Returns
    /// <see cref="SermonBodyOrigin.None"/> when there is nothing to choose from.
    /// </summary>
    public static SermonBodyOrigin Pick(
        bool hasInApp,
        System.DateTime? inAppDate,
        bool hasEmail,
        System.DateTime? emailDate,
        bool userChoseEmail,
        System.DateTime? today = null)
    {
        switch (Classify(hasInApp, inAppDate, hasEmail, emailDate, today))
        {
            case UpcomingChoice.InApp:
                return SermonBodyOrigin.InApp;

            case UpcomingChoice.Email:
                return SermonBodyOrigin.Email;

            case UpcomingChoice.Ask:
                // An Ask is settled by the pastor's answer; every other outcome ignores it.
                return userChoseEmail ? SermonBodyOrigin.Email : SermonBodyOrigin.InApp;
        }

        return SermonBodyOrigin.None;
    }

    /// <summary>True when the most recently shown upcoming notes were the email and not the in-app draft.</summary>
    public static bool ShowEmailFirst(System.DateTime? emailShown, System.DateTime? appShown)
    {
        if (emailShown == null || appShown == null)
        {
            // With one time missing, the email comes first only when it alone was shown; neither
            // shown means in-app first.
            return emailShown != null && appShown == null;
        }

        return emailShown.Value > appShown.Value;
    }

    /// <summary>True when the notes describe a service day that has already happened.</summary>
    private static bool IsPast(System.DateTime? serviceDate, System.DateTime today)
    {
        // A note with no date is never past, so it stays usable as a fallback.
        return serviceDate != null && serviceDate.Value.Date < today;
    }

    /// <summary>True when the notes are for today or a later day.</summary>
    private static bool IsUpcoming(System.DateTime? serviceDate, System.DateTime today)
    {
        return serviceDate != null && serviceDate.Value.Date >= today;
    }

    /// <summary>
    /// Which saved body the automatic choice is able to use before any answer is needed.
    /// A note with no date carries no service day at all, so it is a last resort, not an equal choice.
    /// </summary>
    private static UpcomingChoice Classify(
        bool hasInApp,
        System.DateTime? inAppDate,
        bool hasEmail,
        System.DateTime? emailDate,
        System.DateTime? today)
    {
        System.DateTime day = (today ?? System.DateTime.Today).Date;
        // Past notes are ruled out before anything else, so a stale draft never beats a current
        // email.
        bool inAppUsable = hasInApp && !IsPast(inAppDate, day);
        bool emailUsable = hasEmail && !IsPast(emailDate, day);
        if (!inAppUsable && !emailUsable)
        {
            return UpcomingChoice.None;
        }

        if (inAppUsable && !emailUsable)
        {
            return UpcomingChoice.InApp;
        }

        if (!inAppUsable)
        {
            return UpcomingChoice.Email;
        }

        bool bothUpcoming = IsUpcoming(inAppDate, day) && IsUpcoming(emailDate, day);
        if (bothUpcoming)
        {
            // Both are upcoming, so the nearer service wins; only the same day needs the pastor's
            // answer. Example: draft on the 14th, email on the 21st gives InApp.
            int comparison = inAppDate.Value.Date.CompareTo(emailDate.Value.Date);
            if (comparison == 0)
            {
                return UpcomingChoice.Ask;
            }

            return comparison > 0 ? UpcomingChoice.Email : UpcomingChoice.InApp;
        }

        // Here one note has no date; the dated upcoming note is preferred over it.
        if (IsUpcoming(inAppDate, day))
        {
            return UpcomingChoice.InApp;
        }

        if (IsUpcoming(emailDate, day))
        {
            return UpcomingChoice.Email;
        }

        // Both usable yet neither upcoming means both lack a date, and the in-app draft wins.
        return UpcomingChoice.InApp;
    }

    /// <summary>
    /// The pastor's exact picked button for the upcoming ask, read as the origin it chose. Matching is
    /// exact on the button's own caption: a dialog that vanished, or an answer that fits neither
    /// caption, is a shut dialog rather than a silent choice between the two notes.
    /// </summary>
    public static SermonBodyOrigin FromAnswer(string answer, string appCaption, string emailCaption)
    {
        string text = answer ?? string.Empty;
        // The length check stops an empty answer from matching an empty caption and counting as a
        // choice.
        if (text.Length > 0 && string.Equals(text, emailCaption, System.StringComparison.Ordinal))
        {
            return SermonBodyOrigin.Email;
        }

        if (text.Length > 0 && string.Equals(text, appCaption, System.StringComparison.Ordinal))
        {
            return SermonBodyOrigin.InApp;
        }

        return SermonBodyOrigin.Cancelled;
    }

    /// <summary>The outcome of comparing the two saved notes.</summary>
    private enum UpcomingChoice
    {
        None = 0,
        InApp = 1,
        Email = 2,
        Ask = 3,
    }
}

/// <summary>
/// What one slide becomes once the notes are fetched and split.
/// </summary>
public sealed class SermonSlidePlan
{
    /// <summary>Which kind of slide this is.</summary>
    public SermonSlideRole Role { get; init; }

    /// <summary>The slide's own heading text.</summary>
    public string Heading { get; init; } = string.Empty;

    /// <summary>The slide's body text.</summary>
    public string Body { get; init; } = string.Empty;

    /// <summary>Additional text for the slide.</summary>
    public string Extra { get; init; } = string.Empty;

    /// <summary>Point display text.</summary>
    public string PointText { get; init; } = string.Empty;

    /// <summary>Child points of the slide's point.</summary>
    public IReadOnlyList<string> PointMinors { get; init; }

    /// <summary>Media Library row to put on the slide as a picture.</summary>
    public int MediaId { get; init; }

    /// <summary>Picture shown as the slide image, or empty for none.</summary>
    public string PicturePath { get; init; } = string.Empty;

    /// <summary>Picture filled behind the whole slide, or empty for none.</summary>
    public string BackgroundPath { get; init; } = string.Empty;
}

/// <summary>One heading or body paragraph on imported slide notes.</summary>
public sealed class SermonDocumentBlock
{
    /// <summary>The paragraph's kind, "body" by default.</summary>
    public string Kind { get; init; } = "body";

    /// <summary>The paragraph's text.</summary>
    public string Text { get; init; } = string.Empty;
}
