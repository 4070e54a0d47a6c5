/*
 * Finds the announcement, prayer and sermon PowerPoint files and the sermon notes PDF for one
 * service date by matching date stamps in file names. It also collects a readable trace of every
 * folder and file it considered. Find sends each deck slot through First, which tries templated
 * exact names, then the best .pptx in the folder for the service week, then a week folder from the
 * slide library. Date matching rests on the strings Stamps produces, and week matching repeats the
 * date test for each day from Monday to Sunday. The trace goes to the caller's optional list and
 * to the log as one joined line.
 */
using System.Globalization;
using System.IO;

namespace PrineZo;

/// <summary>
/// Finds the service decks by the dates in their file names — the exact date first,
/// then any date in the same week, then an undated deck.pptx.
/// </summary>
public static class WorshipDeckLocator
{
    /// <summary>
    /// Returns the located paths, with an empty string for any slot that found nothing. When
    /// searched is given, the trace lines are appended to it only after all four searches finish,
    /// so it also receives every rejected file and missing folder.
    /// </summary>
    public static WorshipDecks Find(
        DateTime serviceDate,
        string announcementsFolder,
        string prayerFolder,
        string sermonFolder,
        string mediaRoot,
        string? sermonNotesFolder = null,
        IList<string>? searched = null)
    {
        // The first trace line records the computed Monday-to-Sunday range, which shows which week
        // the week-name checks used.
        var log = new List<string>
        {
            FormattableString.Invariant($"Service date {serviceDate:yyyy-MM-dd} week {WeekStart(serviceDate):yyyy-MM-dd} through {WeekEnd(serviceDate):yyyy-MM-dd}")
        };

        // The four searches run in this fixed order, so the trace lists announcements, prayer,
        // sermon, then the sermon PDF.
        var decks = new WorshipDecks
        {
            Announcements = First(announcementsFolder, serviceDate, "Gen_Ppt_AnnouncementsFile", "announcements", mediaRoot, log),
            Prayer = First(prayerFolder, serviceDate, "Gen_Ppt_PrayerFile", "prayers", mediaRoot, log),
            Sermon = First(sermonFolder, serviceDate, "Gen_Ppt_SermonFile", "sermons", mediaRoot, log),

            // The sermon notes PDF lives in its own folder, separate from the sermon slides.
            SermonPdf = FindSermonPdf(serviceDate, sermonNotesFolder, sermonFolder, log)
        };

        if (searched != null)
        {
            foreach (string line in log)
            {
                searched.Add(line);
            }
        }

        // All trace lines go into one log entry separated by " | ", so one search reads as one
        // record.
        SimpleFileLogger.LogInfo("Worship deck search. " + string.Join(" | ", log));

        return decks;
    }

    /// <summary>
    /// The Monday-to-Sunday week one church date belongs to, so a search can cover
    /// the whole week rather than one exact date.
    /// </summary>
    public static DateTime WeekStart(DateTime serviceDate)
    {
        // Dropping the time of day makes both week bounds midnight values, so the day loop in
        // NameMatchesWeek ends on the Sunday itself.
        DateTime day = serviceDate.Date;

        // Forward to the week's Sunday, then back six days to its Monday.
        int daysToSunday = ((int)DayOfWeek.Sunday - (int)day.DayOfWeek + 7) % 7;

        // Worked cases: a Wednesday gives (0 - 3 + 7) % 7 = 4, forward to Sunday, back six to
        // Monday. A Sunday gives 0 and moves back to the preceding Monday. A Monday gives 6 and
        // lands back on itself.
        return day.AddDays(daysToSunday).AddDays(-6);
    }

    /// <summary>
    /// The Sunday that closes the week; NameMatchesWeek includes it.
    /// </summary>
    public static DateTime WeekEnd(DateTime serviceDate) => WeekStart(serviceDate).AddDays(6);

    /// <summary>Names the file stamps the decks use for a given date — "Jun 07 2026", "2026-06-07", "6-7-2026".</summary>
    public static bool NameMatchesDate(string fileName, DateTime serviceDate)
    {
        string name = Path.GetFileName(fileName ?? string.Empty);

        // Empty names and Office lock files, which start with "~$", never count as a match even
        // when they carry the date.
        if (name.Length == 0 || name.StartsWith("~$", StringComparison.Ordinal))
        {
            return false;
        }

        // Sermon notes PDFs have their own naming.
        if (SermonNotesPdfMatch.FileNameMatches(name, serviceDate))
        {
            return true;
        }

        // A stamp anywhere in the name matches, ignoring case, so words before or after the stamp
        // do not matter.
        foreach (string stamp in Stamps(serviceDate))
        {
            if (name.Contains(stamp, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    public static bool NameMatchesWeek(string fileName, DateTime serviceDate)
    {
        // Each of the seven days is tested separately, so a name stamped with any day from Monday
        // through Sunday of the service week matches. A stamp from the following Monday does not.
        for (DateTime day = WeekStart(serviceDate); day <= WeekEnd(serviceDate); day = day.AddDays(1))
        {
            if (NameMatchesDate(fileName, day))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first hit of three stages, and the trace shows which stage produced it. An empty
    /// result means all stages failed, including the case of a blank folder with no media root.
    /// </summary>
    private static string First(string folder, DateTime serviceDate, string formatKey, string purpose, string mediaRoot, List<string> log)
    {
        log.Add($"{formatKey} folder {(string.IsNullOrWhiteSpace(folder) ? "(blank)" : folder)}");

        // Exact-name files first.
        string exact = Exact(folder, serviceDate, formatKey);

        if (exact.Length > 0)
        {
            log.Add($"Exact file {exact}");

            return exact;
        }

        // Then anything from this week — a one-file-per-date folder, or a dated name off by a day or two.
        string hit = NewestMatching(folder, serviceDate, log);

        if (hit.Length > 0)
        {
            return hit;
        }

        // Then the slide library under the media root.
        if (string.IsNullOrWhiteSpace(mediaRoot))
        {
            log.Add($"No media root for {purpose}");

            return string.Empty;
        }

        // The purpose ("announcements", "prayers" or "sermons") and the date pick the library
        // folder. That folder gets the week search but no templated exact-name pass.
        string slideFolder = SlideLibraryLayout.DeckFolder(purpose, serviceDate, mediaRoot);
        log.Add($"Slide library {slideFolder}");

        return NewestMatching(slideFolder, serviceDate, log);
    }

    /// <summary>The newest .pptx in the folder from this week — dated name first, week name second, deck.pptx last.</summary>
    public static string NewestMatching(string folder, DateTime serviceDate)
        => NewestMatching(folder, serviceDate, null);

    /// <summary>
    /// Sorts each .pptx into one of three tiers: the name carries the service date, the name
    /// carries another date of that week, or the name is exactly deck.pptx. Within a tier the
    /// newest write time wins, and on equal times the file listed first stays. A blank, missing or
    /// unreadable folder returns empty after a trace line.
    /// </summary>
    private static string NewestMatching(string folder, DateTime serviceDate, List<string>? log)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            log?.Add("Skipped a blank folder.");

            return string.Empty;
        }

        if (!Directory.Exists(folder))
        {
            log?.Add($"Folder does not exist: {folder}");

            return string.Empty;
        }

        log?.Add($"Listing PowerPoint files in {folder}");

        string dated = string.Empty;
        string weekly = string.Empty;
        string fallback = string.Empty;
        DateTime datedWrite = DateTime.MinValue;
        DateTime weeklyWrite = DateTime.MinValue;
        DateTime fallbackWrite = DateTime.MinValue;

        string[] files;

        try
        {
            // Only the folder itself is listed, not its subfolders.
            files = Directory.GetFiles(folder, "*.pptx");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            log?.Add($"Could not list {folder}. {ex.Message}");

            return string.Empty;
        }

        foreach (string file in files)
        {
            string name = Path.GetFileName(file);

            // Lock files and the default announcements template are never candidates, even under a
            // matching name.
            if (name.StartsWith("~$", StringComparison.Ordinal) || string.Equals(name, "DefaultAnnouncementsTemplate.pptx", StringComparison.OrdinalIgnoreCase))
            {
                log?.Add($"Skipped {file}");

                continue;
            }

            // The last write time breaks a tie between files of the same rank.
            DateTime write = File.GetLastWriteTime(file);

            // The date test comes before the week test because every exact-date name also matches
            // its week.
            if (NameMatchesDate(name, serviceDate))
            {
                log?.Add($"Exact date name {file}");

                if (dated.Length == 0 || write > datedWrite)
                {
                    dated = file;
                    datedWrite = write;
                }
            }
            else if (NameMatchesWeek(name, serviceDate))
            {
                log?.Add($"Same week name {file}");

                if (weekly.Length == 0 || write > weeklyWrite)
                {
                    weekly = file;
                    weeklyWrite = write;
                }
            }
            else if (string.Equals(name, "deck.pptx", StringComparison.OrdinalIgnoreCase) && (fallback.Length == 0 || write > fallbackWrite))
            {
                log?.Add($"Undated deck.pptx {file}");

                fallback = file;
                fallbackWrite = write;
            }
            else
            {
                log?.Add($"Not this week {file}");
            }
        }

        // Tier decides before time. A week-name file written later still loses to any file whose
        // name has the exact date.
        string chosen = dated.Length > 0 ? dated : weekly.Length > 0 ? weekly : fallback;

        log?.Add(chosen.Length == 0 ? $"No PowerPoint chosen in {folder}" : $"Chose {chosen}");

        return chosen;
    }

    /// <summary>
    /// Produces each distinct text form a date may take in a file name. These are four month-name
    /// forms in the current culture and in the invariant culture, then the ISO and month-day-year
    /// numeric forms. For day 7 of a month, "dd" gives "07" and "d" gives "7", so padded and
    /// unpadded names both match. Order matters to Exact, which stops at the first stamp that
    /// yields a file.
    /// </summary>
    public static string[] Stamps(DateTime serviceDate)
    {
        var stamps = new List<string>();

        foreach (CultureInfo culture in new[] { CultureInfo.CurrentCulture, CultureInfo.InvariantCulture })
        {
            AddStamp(stamps, serviceDate.ToString("MMM dd yyyy", culture));
            AddStamp(stamps, serviceDate.ToString("MMM d yyyy", culture));
            AddStamp(stamps, serviceDate.ToString("MMM dd, yyyy", culture));
            AddStamp(stamps, serviceDate.ToString("MMM d, yyyy", culture));
        }

        AddStamp(stamps, serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        AddStamp(stamps, serviceDate.ToString("M-d-yyyy", CultureInfo.InvariantCulture));

        return stamps.ToArray();
    }

    private static void AddStamp(List<string> stamps, string stamp)
    {
        if (stamp.Length == 0)
        {
            return;
        }

        // The comparison ignores case, so a current-culture form equal to the invariant form is
        // kept once, at its first position.
        foreach (string existing in stamps)
        {
            if (string.Equals(existing, stamp, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
        }

        stamps.Add(stamp);
    }

    /// <summary>
    /// Builds candidate names from the localized name template for formatKey, with the stamp as
    /// argument {0}, and returns the first one that exists in the folder. Only announcements also
    /// try numbered copies, with copy numbers 2 through 12 as {1}. For each stamp the unnumbered
    /// name is tried before its copies.
    /// </summary>
    private static string Exact(string folder, DateTime serviceDate, string formatKey)
    {
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            return string.Empty;
        }

        string format = Strings.Get(formatKey);
        string numbered = Strings.Get("Gen_Ppt_AnnouncementsFileN");

        foreach (string stamp in Stamps(serviceDate))
        {
            string dated = string.Format(CultureInfo.CurrentCulture, format, stamp);
            string full = Path.Combine(folder, dated);

            if (File.Exists(full))
            {
                return full;
            }

            if (formatKey != "Gen_Ppt_AnnouncementsFile")
            {
                continue;
            }

            for (int copy = 2; copy <= 12; copy++)
            {
                string numberedName = string.Format(CultureInfo.CurrentCulture, numbered, stamp, copy);
                string numberedFull = Path.Combine(folder, numberedName);

                if (File.Exists(numberedFull))
                {
                    return numberedFull;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Tries, in order: a SermonNotesPdfMatch hit in the notes folder and then the sermon folder,
    /// the newest service-week PDF in the notes folder, and the newest in the sermon folder. A
    /// blank notes folder is logged and skipped.
    /// </summary>
    private static string FindSermonPdf(DateTime serviceDate, string? notesFolder, string sermonFolder, List<string> log)
    {
        foreach (string? folder in new[] { notesFolder, sermonFolder })
        {
            log.Add(string.IsNullOrWhiteSpace(folder) ? "Sermon notes folder is blank." : $"Sermon PDF folder {folder}");
        }

        // The notes folder first, the sermon folder second.
        string exact = SermonNotesPdfMatch.FirstMatch(
            [notesFolder, sermonFolder],
            serviceDate,
            folder => ListPdfs(folder, log));

        if (!string.IsNullOrEmpty(exact))
        {
            log.Add($"Sermon PDF {exact}");

            return exact;
        }

        string fromNotes = NewestPdfInWeek(notesFolder, serviceDate, log);

        return fromNotes.Length > 0 ? fromNotes : NewestPdfInWeek(sermonFolder, serviceDate, log);
    }

    /// <summary>
    /// Keeps the PDF with the latest write time among names stamped within the week; on equal times
    /// the first listed stays. The week test also accepts sermon notes naming, because
    /// NameMatchesDate checks that first.
    /// </summary>
    private static string NewestPdfInWeek(string? folder, DateTime serviceDate, List<string> log)
    {
        string best = string.Empty;
        DateTime bestWhen = DateTime.MinValue;

        foreach (string file in ListPdfs(folder, log))
        {
            string name = Path.GetFileName(file);

            if (!NameMatchesWeek(name, serviceDate))
            {
                log.Add($"PDF not this week {file}");

                continue;
            }

            DateTime when = File.GetLastWriteTime(file);

            log.Add($"PDF in the service week {file}");

            if (best.Length == 0 || when > bestWhen)
            {
                best = file;
                bestWhen = when;
            }
        }

        if (best.Length > 0)
        {
            log.Add($"Chose sermon PDF {best}");
        }

        return best;
    }

    /// <summary>
    /// A blank folder returns empty without a trace line, since FindSermonPdf has already logged
    /// it. Missing folders and I/O or access errors are traced and also yield an empty list.
    /// </summary>
    private static IEnumerable<string> ListPdfs(string? folder, List<string> log)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return [];
        }

        if (!Directory.Exists(folder))
        {
            log.Add($"PDF folder does not exist: {folder}");

            return [];
        }

        try
        {
            return Directory.GetFiles(folder, "*.pdf");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            log.Add($"Could not list PDFs in {folder}. {ex.Message}");

            return [];
        }
    }
}
