/*
 * Builds the status line for a presentation PC. When nothing has been sent it shows a fixed
 * message; otherwise it fills a localized template with the send time.
 */
using System;
using System.Globalization;

namespace PrineZo;

/// <summary>Words and time behind a presentation PC's sent line.</summary>
public static class PresentationSentLine
{
    public static string Text(DateTime? sentLocal)
    {
        if (sentLocal is null)
        {
            return Strings.Get("Worship_WeekBuilt");
        }

        // The pattern is fixed, but the date separator, time separator and AM/PM marker still come
        // from the current culture.
        var time = sentLocal.Value.ToString("M/d/yyyy h:mm tt", CultureInfo.CurrentCulture);
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SentLine"), time);
    }
}
