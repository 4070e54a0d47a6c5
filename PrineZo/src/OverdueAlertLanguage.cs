/*
 * Decides whether overdue alert passes may run and which language each alert uses. A hold count, a
 * running language refresh or an open manual screenshot capture session each pause passes, and
 * Hold and Release must be paired. SupportedCode reduces language values to es, pt, ko or en. Each
 * chain falls back from saved languages to the church default and then to English. Errors while
 * reading settings or capture state are logged and replaced by the next fallback, or by a pause.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// The language an overdue alert is sent in.
/// </summary>
public static class OverdueAlertLanguage
{
    /// <summary>
    /// Detail of a send result that was skipped because overdue alerts were paused.
    /// </summary>
    public const string PausedDetail =
        "Manual screenshot capture or a language refresh is running.";

    /// <summary>
    /// Count of outstanding Hold calls, read with Volatile and changed only through Interlocked.
    /// </summary>
    private static int _holds;

    /// <summary>
    /// When not null, ReadChurchDefault uses this value instead of the machine setting.
    /// </summary>
    public static string ChurchDefaultOverride { get; set; }

    /// <summary>
    /// True while a pass that reads or sends overdue alerts must stand down.
    /// </summary>
    public static bool IsPaused
    {
        get
        {
            // Holds and the refresh flag are checked first, so the capture session is not queried
            // when either already pauses.
            if (System.Threading.Volatile.Read(ref _holds) > 0 ||
                ManualScreenshotLanguageRefresh.IsApplying)
            {
                return true;
            }
            try
            {
                return FormManualScreenshotCapture.IsSessionOpen;
            }
            catch (Exception error)
            {
                // If capture state cannot be read, an unattended pass stands down instead of
                // treating a possibly busy app as clear.
                SimpleFileLogger.LogWarning(
                    "Overdue alerts could not tell whether manual screenshot capture is open. " +
                    "This pass will not send.", error);
                return true;
            }
        }
    }

    /// <summary>
    /// Each Hold needs a matching Release, and IsPaused stays true until it comes.
    /// </summary>
    public static void Hold()
    {
        System.Threading.Interlocked.Increment(ref _holds);
    }

    /// <summary>
    /// A compare-and-swap loop that decrements without going below zero, so an extra Release is
    /// ignored. It retries when another thread changed the count between the read and the swap.
    /// </summary>
    public static void Release()
    {
        int current;
        do
        {
            current = System.Threading.Volatile.Read(ref _holds);
            if (current <= 0)
                return;
        }
        while (System.Threading.Interlocked.CompareExchange(ref _holds, current - 1, current) !=
            current);
    }

    /// <summary>The sendable language token, or null so blank and unsupported values are skipped.</summary>
    public static string SupportedCode(string code)
    {
        // Checks run in order: Spanish, Portuguese, Korean, then the three English spellings. A
        // value that no check accepts gives null.
        if (string.IsNullOrWhiteSpace(code))
            return null;
        string trimmed = code.Trim();
        if (AppLanguage.IsSpanish(trimmed))
            return "es";
        if (AppLanguage.IsPortuguese(trimmed))
            return "pt";
        if (AppLanguage.IsKorean(trimmed))
            return "ko";
        if (IsEnglishToken(trimmed))
            return "en";
        return null;
    }

    public static string FirstSaved(string personLanguage, string userLanguage,
        string appUserSetting = null)
    {
        // Example: a blank person language with a user language of pt gives pt. If all three are
        // unsupported, the result is an empty string, not null.
        return SupportedCode(personLanguage) ?? SupportedCode(userLanguage) ??
            SupportedCode(appUserSetting) ?? string.Empty;
    }

    /// <summary>Person or account language first, then church default, then English.</summary>
    public static string Resolve(string savedLanguage, string churchDefault)
    {
        return SupportedCode(savedLanguage) ?? SupportedCode(churchDefault) ?? "en";
    }

    public static CultureInfo CultureFor(string savedLanguage, string churchDefault)
    {
        return AppLanguage.CultureFor(Resolve(savedLanguage, churchDefault));
    }

    /// <summary>The culture to send under: the message's language, then the recipient's, then the default.</summary>
    public static CultureInfo CultureOf(OverdueAlertMessage message, string churchDefault = null)
    {
        // An unsupported message language falls back to the recipient's language, and a null
        // churchDefault reads the stored default.
        string saved = message?.LanguageCode ?? string.Empty;
        if (SupportedCode(saved) == null)
            saved = message?.Recipient?.LanguageCode ?? string.Empty;
        string fallback = churchDefault ?? ReadChurchDefault();
        return CultureFor(saved, fallback);
    }

    public static void ApplySignedInAppSetting(IEnumerable<OverdueAlertRecipient> people,
        int signedInPersonId, string appUserSetting)
    {
        string code = SupportedCode(appUserSetting);
        // Fills in only a blank language on the signed-in person, so a language already on the
        // record is kept. Nothing changes without a positive id or a supported app setting.
        if (people == null || signedInPersonId <= 0 || code == null)
            return;
        foreach (OverdueAlertRecipient person in people)
        {
            if (person != null && person.PersonId == signedInPersonId &&
                string.IsNullOrWhiteSpace(person.LanguageCode))
            {
                person.LanguageCode = code;
            }
        }
    }

    public static string ReadAppUserSetting()
    {
        try
        {
            // An unsupported saved value comes back as an empty string.
            return SupportedCode(Properties.Settings.Default.UiLanguage) ?? string.Empty;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "The saved app language could not be read for an overdue alert. The church " +
                "default or English will be used.", error);
            return string.Empty;
        }
    }

    public static string ReadChurchDefault()
    {
        // Example: an empty override gives an empty result without reading the machine file, while
        // a null override goes on to read it.
        if (ChurchDefaultOverride != null)
            return SupportedCode(ChurchDefaultOverride) ?? string.Empty;
        string raw = null;
        try
        {
            raw = AppLanguage.ReadMachine();
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "The church language file could not be read for an overdue alert. The saved " +
                "app language or English will be used.", error);
        }
        string code = SupportedCode(raw);
        // A machine value that cannot be read or is unsupported falls back to the app user
        // setting.
        return code ?? ReadAppUserSetting();
    }

    public static bool IsPausedResult(OverdueSendResult result)
    {
        // Recognizes a paused skip by an exact ordinal match on PausedDetail.
        return result != null && !result.Accepted &&
            string.Equals(result.Detail, PausedDetail, StringComparison.Ordinal);
    }

    /// <summary>
    /// Names a skipped overdue alert in the durable log. Safe from inside a catch block when
    /// <paramref name="ex"/> is the failed hold read being reported.
    /// </summary>
    public static void LogSuppressed(string where, Exception ex = null)
    {
        // Each state read is caught on its own, so a failing read does not stop the log entry. The
        // first caught exception is attached only when the caller passed none.
        bool capture = false;
        bool refresh = false;
        try
        {
            capture = FormManualScreenshotCapture.IsSessionOpen;
        }
        catch (Exception error)
        {
            ex = ex ?? error;
        }
        try
        {
            refresh = ManualScreenshotLanguageRefresh.IsApplying;
        }
        catch (Exception error)
        {
            ex = ex ?? error;
        }
        string message = "Overdue alerts were not scanned or sent. " + (where ?? string.Empty) +
            " Manual screenshot capture is " + (capture ? "open" : "closed") +
            ". Language refresh is " + (refresh ? "running" : "not running") +
            ". Extra holds: " + System.Threading.Volatile.Read(ref _holds)
                .ToString(CultureInfo.InvariantCulture) + ".";
        if (ex == null)
            SimpleFileLogger.LogWarning(message);
        else
            SimpleFileLogger.LogWarning(message, ex);
    }

    private static bool IsEnglishToken(string trimmed)
    {
        return string.Equals(trimmed, "en", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(trimmed, "en-US", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(trimmed, "English", StringComparison.OrdinalIgnoreCase);
    }
}
