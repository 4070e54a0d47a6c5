using System.Globalization;

namespace PrineZo;

/// <summary>
/// Resolved sermon text from one authoring channel (Church app vs sermon form).
/// Speaker and date text come from the parsed body outline.
/// </summary>
public sealed class SermonText
{
    public DateTime? ServiceDate { get; init; }
    public string Body { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Scripture { get; init; } = string.Empty;
    public string Speaker { get; init; } = string.Empty;
    public string DateText { get; init; } = string.Empty;

    public bool HasContent
        => !string.IsNullOrWhiteSpace(Title)
            || !string.IsNullOrWhiteSpace(Scripture)
            || !string.IsNullOrWhiteSpace(Body);

    /// <summary>
    /// Parses a body into an outline-backed snapshot.
    /// Returns null when the body is empty.
    /// </summary>
    public static SermonText? From(DateTime? serviceDate, string? body)
    {
        // Whitespace-only bodies give null, so callers treat them the same as no saved sermon.
        if (string.IsNullOrWhiteSpace(body)) return null;
        var outline = SermonNotesOutline.Parse(body);
        return new SermonText
        {
            ServiceDate = serviceDate?.Date ?? outline.ServiceDate?.Date,
            Body = body,
            Title = (outline.Title ?? string.Empty).Trim(),
            Scripture = (outline.Scripture ?? string.Empty).Trim(),
            Speaker = (outline.Speaker ?? string.Empty).Trim(),
            DateText = (outline.DateText ?? string.Empty).Trim()
        };
    }
}

/// <summary>
/// Latest saved sermon text from the church app and from the sermon form,
/// keyed by service date.
/// </summary>
public sealed class SermonSources
{
    public SermonText? InAppOnDate { get; init; }
    public SermonText? EmailOnDate { get; init; }
    public SermonText? InAppLatest { get; init; }
    public SermonText? EmailLatest { get; init; }
}

public sealed class SermonPick
{
    public SermonPickKind Kind { get; init; }

    /// <summary>
    /// The one app / email source when exactly one saved sermon matches the
    /// target Sunday.
    /// </summary>
    public SermonText? Chosen { get; init; }

    public SermonText? InApp { get; init; }
    public SermonText? Email { get; init; }

    /// <summary>
    /// Fallback source for the speaker when Chosen lacks one.
    /// </summary>
    public SermonText? SpeakerForm { get; init; }

    // Other-date group.
    public DateTime? LatestDate { get; init; }
    public SermonText? LatestInApp { get; init; }
    public SermonText? LatestEmail { get; init; }
}

public static class SermonAnnouncementChoice
{
    /// <summary>
    /// Pure decision for the fixed slide keyed to <paramref name="target"/>.
    /// On a date mismatch only the latest saved sermon date with content may
    /// supply Title/Scripture; this never requires that date to be the upcoming
    /// Sunday.
    /// </summary>
    public static SermonPick Evaluate(DateTime target, SermonSources sources)
    {
        sources ??= new SermonSources();
        var day = target.Date;

        // The "latest" snapshot can stand in only when it is dated for the target day or carries
        // no date at all.
        var inApp = OnDate(sources.InAppOnDate, day) ?? OnDate(sources.InAppLatest, day);
        var email = OnDate(sources.EmailOnDate, day) ?? OnDate(sources.EmailLatest, day);

        // When both channels have text for the day, neither is chosen automatically and the caller
        // must resolve the conflict.
        if (HasText(inApp) && HasText(email))
        {
            // Conflict: both sources are kept; the app snapshot is the speaker source.
            return new SermonPick
            {
                Kind = SermonPickKind.Conflict,
                InApp = inApp,
                Email = email,
                SpeakerForm = inApp
            };
        }

        if (HasText(inApp))
            return new SermonPick { Kind = SermonPickKind.Ready, Chosen = inApp, SpeakerForm = inApp };
        if (HasText(email))
            return new SermonPick { Kind = SermonPickKind.Ready, Chosen = email, SpeakerForm = inApp };

        // Reached only when neither channel has text for the target day.
        var (latestInApp, latestEmail, latestDate) = LatestOther(day, sources);
        if (latestDate.HasValue)
        {
            return new SermonPick
            {
                Kind = SermonPickKind.OtherDate,
                LatestDate = latestDate,
                LatestInApp = latestInApp,
                LatestEmail = latestEmail,
                SpeakerForm = latestInApp
            };
        }

        return new SermonPick { Kind = SermonPickKind.Missing };
    }

    public static string Speaker(SermonText? chosen, SermonText? sermonForm)
    {
        var speaker = (chosen?.Speaker ?? string.Empty).Trim();
        if (speaker.Length > 0) return speaker;
        return (sermonForm?.Speaker ?? string.Empty).Trim();
    }

    public static string ShortDate(DateTime date)
        => date.ToString("MMM d", CultureInfo.CurrentCulture);

    public static string MissingMessage(DateTime target, DateTime? latest)
    {
        var targetText = ShortDate(target);
        // The message keys are formatted with the target date, plus the latest date when one
        // exists.
        if (latest is null)
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMissing_None"), targetText);
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMissing_Latest"),
            targetText, ShortDate(latest.Value));
    }

    private static SermonText? OnDate(SermonText? text, DateTime day)
    {
        // Snapshots without any title, scripture or body never count as a match.
        if (!HasText(text)) return null;
        // A date-stamped row for another Sunday is not reusable here. Only
        // date-less snapshots are tolerated on the target passthrough.
        if (text!.ServiceDate is not null && text.ServiceDate.Value.Date != day)
            return null;
        return text;
    }

    private static bool HasText(SermonText? text) => text is not null && text.HasContent;

    private static (SermonText? inApp, SermonText? email, DateTime? date) LatestOther(
        DateTime target, SermonSources sources)
    {
        var inAppOther = Other(sources.InAppLatest, target);
        var emailOther = Other(sources.EmailLatest, target);
        // The later of the two other-date snapshots sets the date. On a tie, both sources are
        // kept.
        var latest = Later(inAppOther?.ServiceDate, emailOther?.ServiceDate);
        if (latest is null) return (null, null, null);

        // Only a row on the latest other date supports the slide; an older
        // other-date row must not leak with a true latest date.
        if (inAppOther?.ServiceDate?.Date != latest.Value.Date) inAppOther = null;
        if (emailOther?.ServiceDate?.Date != latest.Value.Date) emailOther = null;
        return (inAppOther, emailOther, latest);
    }

    private static SermonText? Other(SermonText? text, DateTime target)
    {
        // A date-less snapshot cannot be placed in time, so it is excluded from the other-date
        // fallback.
        if (!HasText(text) || text!.ServiceDate is null) return null;
        // A snapshot on the target day is excluded here because it was already considered by
        // OnDate.
        return text.ServiceDate.Value.Date == target.Date ? null : text;
    }

    private static DateTime? Later(DateTime? left, DateTime? right)
    {
        if (left is null) return right is null ? null : right.Value.Date;
        if (right is null) return left.Value.Date;
        return left.Value.Date >= right.Value.Date ? left.Value.Date : right.Value.Date;
    }
}
