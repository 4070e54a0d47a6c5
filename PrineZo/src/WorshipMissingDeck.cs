/*
 * Builds localized messages for a worship item whose notes or PDF are missing. Each method picks a
 * resource string by the item's normalized kind and formats the service date as a long weekday
 * date in the current culture. When no folder or expected PDF path is given, the folder-settings
 * string is named in its place.
 */
using System;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Plain-English copy for "ProPresenter opened without your notes" cases.
/// </summary>
public static class WorshipMissingDeck
{
    public static string Line(string? kind, DateTime? serviceDate, string? folder)
    {
        string normalized = WorshipItemKinds.Normalize(kind);
        // With no service date, only a short message can be given; any kind other than
        // announcements or prayer gets the sermon text.
        if (serviceDate is null)
        {
            if (normalized == "announcements")
            {
                return Strings.Get("Worship_MissingAnnouncements");
            }

            if (normalized == "prayer")
            {
                return Strings.Get("Worship_MissingPrayer");
            }

            return Strings.Get("Worship_MissingSermon");
        }

        string stamp = serviceDate.Value.ToString(
            "dddd, MMMM d, yyyy", CultureInfo.CurrentCulture);
        // A blank or whitespace-only folder falls back to the folder-settings string, so the
        // message always names somewhere to look.
        string files = (folder ?? string.Empty).Trim();
        if (files.Length == 0)
        {
            files = Strings.Get("Worship_FolderSettings");
        }

        // The date stamp is the first format argument and the folder the second, so each detail
        // string must use them in that order.
        return string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get(normalized == "announcements"
                ? "Worship_MissingAnnouncementsDetail"
                : normalized == "prayer"
                    ? "Worship_MissingPrayerDetail"
                    : "Worship_MissingSermonDetail"),
            stamp,
            files);
    }

    /// <summary>
    /// Copy for a sermon or prayer with no PDF for the service date, naming
    /// where the PDF was expected.
    /// </summary>
    public static string MissingPdf(string kind, DateTime serviceDate, string expectedPdf)
    {
        string stamp = serviceDate.ToString("dddd, MMMM d, yyyy", CultureInfo.CurrentCulture);
        string folder = string.IsNullOrWhiteSpace(expectedPdf)
            ? Strings.Get("Worship_FolderSettings")
            : expectedPdf;
        // Any kind other than prayer, including an empty one, gets the sermon text.
        string key = WorshipItemKinds.Normalize(kind) == "prayer"
            ? "Worship_MissingPrayerPdf"
            : "Worship_MissingSermonPdf";
        return string.Format(CultureInfo.CurrentCulture, Strings.Get(key), stamp, folder);
    }

    public static string NoNotes(DateTime serviceDate)
    {
        string stamp = serviceDate.ToString(
            "dddd, MMMM d, yyyy", CultureInfo.CurrentCulture);
        return string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("Worship_MissingSermonNotes"),
            stamp);
    }
}
