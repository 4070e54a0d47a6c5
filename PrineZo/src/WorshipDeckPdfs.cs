/*
 * Finds the PDF for one worship deck and service date, returning an empty string when none is
 * found. Find first works out the expected path with ExpectedPdf. Speaker and prayer kinds then go
 * to PdfFromThisDeck, which accepts only that exact file and just logs what the folders hold.
 * Other kinds try the PDF named after the PowerPoint, then MatchInFolder's scan of the folder. All
 * folder listings go through ListPdfs, so a blank, missing or unreadable folder yields no
 * candidates rather than an exception.
 */
using System.Globalization;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

// Finds the PDF of a worship deck. Sermon and prayer decks only accept the PDF named after
// their PowerPoint. Other decks take the PDF beside the PowerPoint, or else the newest PDF in
// the folder named for the service date, then for the service week. Lock files starting with
// a tilde are skipped, and every candidate is logged.
public static class WorshipDeckPdfs
{
    /// <summary>
    /// Same lookup as the overload below, with the expected path discarded.
    /// </summary>
    public static string Find(string kind, DateTime serviceDate, string powerPoint, string folder, string notesFolder)
    {
        string expected;
        return Find(kind, serviceDate, powerPoint, folder, notesFolder, out expected);
    }

    public static string Find(
        string kind,
        DateTime serviceDate,
        string powerPoint,
        string folder,
        string notesFolder,
        out string expected)
    {
        string normalized = WorshipItemKinds.Normalize(kind);
        // The expected path is set before branching, so callers of the out overload receive it for
        // every kind, even when a different PDF is returned.
        expected = ExpectedPdf(normalized, serviceDate, powerPoint, folder);
        // Kinds are compared after normalizing, and "speaker" is the kind used for the sermon
        // deck.
        if (normalized == "speaker" || normalized == "prayer")
        {
            return PdfFromThisDeck(normalized, expected, powerPoint, folder, notesFolder);
        }

        string beside = Beside(powerPoint);
        if (beside.Length > 0)
        {
            SimpleFileLogger.LogInfo("PDF beside the PowerPoint " + beside);
            return beside;
        }

        return MatchInFolder(folder, serviceDate);
    }

    // The PDF named after the PowerPoint, or else after the configured file name for the date.
    public static string ExpectedPdf(string kind, DateTime serviceDate, string powerPoint, string folder)
    {
        // A known PowerPoint fixes the name and the folder argument is ignored, so
        // C:\Decks\Talk.pptx gives C:\Decks\Talk.pdf.
        if (!string.IsNullOrWhiteSpace(powerPoint))
        {
            return Path.ChangeExtension(powerPoint, ".pdf");
        }

        string normalized = WorshipItemKinds.Normalize(kind);
        // Any kind other than prayer or announcements, including speaker and generated, falls back
        // to the sermon file name setting.
        string key = normalized == WorshipDeckPresence.Prayer ? "Gen_Ppt_PrayerFile"
            : normalized == WorshipDeckPresence.Announcements ? "Gen_Ppt_AnnouncementsFile"
            : "Gen_Ppt_SermonFile";
        // The month abbreviation comes from the current culture, so the expected name can differ
        // between machines with different culture settings.
        string dateText = serviceDate.ToString("MMM dd yyyy", CultureInfo.CurrentCulture);
        // The configured string is treated as a format pattern, with the formatted date as its
        // only argument.
        string fileName = string.Format(CultureInfo.CurrentCulture, Strings.Get(key), dateText);
        // ChangeExtension replaces whatever extension the configured name carries, or appends .pdf
        // if it has none.
        string pdf = Path.ChangeExtension(fileName, ".pdf");

        string parent = (folder ?? string.Empty).Trim();
        // With no folder, the result is a bare relative file name.
        if (parent.Length == 0)
        {
            return pdf;
        }

        return Path.Combine(parent, pdf);
    }

    // A sermon and a prayer only take the expected PDF; the folders are logged for checking.
    private static string PdfFromThisDeck(
        string kind,
        string expected,
        string powerPoint,
        string folder,
        string notesFolder)
    {
        List<string> log = new List<string>();
        log.Add(kind + " PowerPoint " + (string.IsNullOrWhiteSpace(powerPoint) ? "(not found)" : powerPoint));
        log.Add("Expected PDF " + (expected.Length == 0 ? "(blank)" : expected));
        NoteFolder(log, "PowerPoint folder", folder);
        if (kind == "speaker")
        {
            NoteFolder(log, "Sermon notes folder", notesFolder);
        }

        // A blank expected path is rejected before File.Exists is called.
        bool found = expected.Length > 0 && File.Exists(expected);
        log.Add(found ? "Using " + expected : "No matching PDF. Expected " + expected);
        SimpleFileLogger.LogInfo("Worship deck PDF. " + string.Join(" | ", log));
        // The folders are only logged, never searched, so any PDF other than the expected one is
        // ignored here.
        return found ? expected : string.Empty;
    }

    private static void NoteFolder(List<string> log, string label, string folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            log.Add(label + " is blank.");
            return;
        }

        log.Add(label + " " + folder);
        if (!Directory.Exists(folder))
        {
            log.Add(label + " does not exist.");
            return;
        }

        // NoteFolder has already confirmed the folder exists, but listing it can still fail, in
        // which case nothing is added.
        foreach (string one in ListPdfs(folder) ?? Array.Empty<string>())
        {
            log.Add("Checked " + one);
        }
    }

    private static string Beside(string powerPoint)
    {
        if (string.IsNullOrWhiteSpace(powerPoint))
        {
            return string.Empty;
        }

        string pdf = Path.ChangeExtension(powerPoint, ".pdf");
        return File.Exists(pdf) ? pdf : string.Empty;
    }

    private static string MatchInFolder(string folder, DateTime serviceDate)
    {
        SimpleFileLogger.LogInfo("PDF folder scan " + (string.IsNullOrWhiteSpace(folder) ? "(blank)" : folder));
        string bestInString = null;
        string bestInWeek = null;
        DateTime stringWrote = DateTime.MinValue;
        DateTime weekWrote = DateTime.MinValue;

        foreach (string path in ListPdfs(folder ?? string.Empty) ?? Array.Empty<string>())
        {
            string name = Path.GetFileName(path);
            // Ordinal comparison, so only names starting with exactly "~$" are skipped.
            if (name.StartsWith("~$", StringComparison.Ordinal))
            {
                continue; // Lock file of an open document.
            }

            // The last write time decides between several matches, and the newest one wins.
            DateTime wrote = File.GetLastWriteTime(path);
            if (WorshipDeckLocator.NameMatchesDate(name, serviceDate))
            {
                SimpleFileLogger.LogInfo("PDF matches the service date " + path);
                // The comparison is strict, so when write times tie, the file listed first is
                // kept.
                if (bestInString == null || wrote > stringWrote)
                {
                    bestInString = path;
                    stringWrote = wrote;
                }
            }
            else if (WorshipDeckLocator.NameMatchesWeek(name, serviceDate))
            {
                // Another day this week. A service day's own PDF sorts first when present.
                if (bestInWeek == null || wrote > weekWrote)
                {
                    SimpleFileLogger.LogInfo("PDF matches the service week " + path);
                    bestInWeek = path;
                    weekWrote = wrote;
                }
            }
        }

        // A date match always beats a week match, whatever their write times.
        string chosen = bestInString ?? bestInWeek ?? string.Empty;
        SimpleFileLogger.LogInfo(chosen.Length == 0 ? "No PDF in " + folder : "Chose PDF " + chosen);
        return chosen;
    }

    private static IEnumerable<string> ListPdfs(string folder)
    {
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            return Array.Empty<string>();
        }

        try
        {
            // Only the top folder is searched, and subfolders are not visited.
            return Directory.GetFiles(folder, "*.pdf");
        }
        catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
        {
            // The folder cannot be read; move on without a PDF.
            return Array.Empty<string>();
        }
    }
}
