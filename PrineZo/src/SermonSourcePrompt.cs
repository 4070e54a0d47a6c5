using System.Globalization;

namespace PrineZo;

/// <summary>Builds the sermon-source question and its answers. Pure text.</summary>
public static class SermonSourcePrompt
{
    private static string UnknownDate => Strings.Get("SermonSource_NoDate");

    public static string ShortDay(DateTime? day)
    {
        // Years before 2000 count as no date, which catches a default DateTime as well as null.
        if (day is null || day.Value.Year < 2000)
        {
            return UnknownDate;
        }
        return day.Value.ToString("MMM d", CultureInfo.CurrentCulture);
    }

    public static string LongDay(DateTime? day)
    {
        if (day is null || day.Value.Year < 2000)
        {
            return UnknownDate;
        }
        return day.Value.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
    }

    /// <summary>The email answer names its own day.</summary>
    public static string EmailButton(DateTime? received) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonSource_UseEmail"), ShortDay(received));

    /// <summary>The saved-app answer names its day too.</summary>
    public static string AppButton(DateTime? saved) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonSource_UseApp"), ShortDay(saved));

    /// <summary>The cancel answer.</summary>
    public static string CancelButton() => Strings.Get("SermonSource_Cancel");

    /// <summary>What cancelling says.</summary>
    public static string Cancelled() => Strings.Get("SermonSource_Cancelled");

    /// <summary>The choice as the pastor sees it: each source, with
    /// <see cref="SermonBodyChoice.ShowEmailFirst"/> picking which one is listed first.</summary>
    public static string Message(SermonOffer email, SermonOffer app)
    {
        string emailLine = EmailLine(email);
        string appLine = AppLine(app);
        // ShowEmailFirst only picks the order; both lines always appear in the question.
        bool emailFirst = SermonBodyChoice.ShowEmailFirst(email.ShownDate, app.ShownDate);
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonSource_Ask"),
            emailFirst ? emailLine : appLine,
            emailFirst ? appLine : emailLine);
    }

    /// <summary>Reports that the email sermon is used. It names the shown date, else the service date.</summary>
    public static string UsingEmail(SermonOffer offer) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_UsingEmail"),
            TitleOf(offer), ShortDay(offer.ShownDate ?? offer.ServiceDate));

    /// <summary>The saved-app counterpart to <see cref="UsingEmail"/>.</summary>
    public static string UsingApp(SermonOffer offer) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_UsingApp"),
            TitleOf(offer), ShortDay(offer.ShownDate ?? offer.ServiceDate));

    /// <summary>Prefixes the mailbox status to the saved-app line. Empty <paramref name="mailboxStatus"/>
    /// → just the plain "Using saved sermon…" line, so no stray leading space is produced.</summary>
    public static string UsingAppAfterMiss(string mailboxStatus, SermonOffer offer)
    {
        string prefix = (mailboxStatus ?? string.Empty).Trim();
        string line = UsingApp(offer);
        return prefix.Length == 0 ? line : prefix + " " + line;
    }

    /// <summary>When the SermonApp sermon was saved, as a local calendar day. Without a save time
    /// the service date is used, and without either there is no day.</summary>
    public static DateTime? SavedDay(DateTime savedUtc, DateTime serviceDate)
    {
        // A save time before 2000 is read as unset, so the service date is tried next.
        if (savedUtc.Year >= 2000)
        {
            // An Unspecified kind is taken as UTC already; ToUniversalTime would treat it as local
            // and shift it.
            DateTime utc = savedUtc.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(savedUtc, DateTimeKind.Utc)
                : savedUtc.ToUniversalTime();
            // Only the local calendar day is kept, so a late-evening UTC save can land on the next
            // day.
            return utc.ToLocalTime().Date;
        }
        // With no usable save time or service date the result is null, and ShortDay then shows the
        // no-date text.
        return serviceDate.Year >= 2000 ? serviceDate.Date : null;
    }

    private static string EmailLine(SermonOffer offer) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonSource_EmailLine"),
            TitleOf(offer), ShortDay(offer.ShownDate), LongDay(offer.ServiceDate));

    private static string AppLine(SermonOffer offer) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonSource_AppLine"),
            TitleOf(offer), ShortDay(offer.ShownDate), LongDay(offer.ServiceDate));

    private static string TitleOf(SermonOffer offer)
    {
        // A null or blank title becomes the untitled text, so format slots never go empty.
        string title = (offer.Title ?? string.Empty).Trim();
        return title.Length == 0 ? Strings.Get("SermonSource_Untitled") : title;
    }
}
