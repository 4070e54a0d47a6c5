using System;
using System.Collections.Generic;
using System.IO;

namespace PrineZo;

/// <summary>
/// Answers one question for one service date: for the sermon, prayer, and announcements, what is ready.
/// A deck is ready when its PowerPoint or its PDF exists.
/// </summary>
public static class WorshipDeckPresence
{
    public const string Sermon = "sermon";
    public const string Prayer = "prayer";
    public const string Announcements = "announcements";

    /// <summary>Maps a bulletin line to the deck it produces.</summary>
    public static string Role(string kind, string source)
    {
        string normalized = WorshipItemKinds.Normalize(kind);
        if (normalized == "speaker")
        {
            return Sermon;
        }

        if (normalized == Prayer)
        {
            return Prayer;
        }

        if (normalized == Announcements)
        {
            return Announcements;
        }

        // A generated line has no fixed kind, so name the deck from its source.
        if (normalized != "generated")
        {
            return string.Empty;
        }

        // Source names are matched after trimming and without regard to case, so " Calendar " maps
        // to the announcements deck.
        string trimmedSource = (source ?? string.Empty).Trim();
        if (trimmedSource.Equals("check-email", StringComparison.OrdinalIgnoreCase))
        {
            return Sermon;
        }

        if (trimmedSource.Equals(Prayer, StringComparison.OrdinalIgnoreCase))
        {
            return Prayer;
        }

        if (trimmedSource.Equals("calendar", StringComparison.OrdinalIgnoreCase))
        {
            return Announcements;
        }

        return string.Empty;
    }

    /// <summary>One deck. PowerPoint and PDF may be empty when not yet built.</summary>
    public sealed class Hit
    {
        public string PowerPoint { get; init; } = string.Empty;

        public string Pdf { get; init; } = string.Empty;

        public string ExpectedPdf { get; init; } = string.Empty;

        /// <summary>True when the PowerPoint or the PDF exists.</summary>
        public bool Ready =>
            File.Exists(PowerPoint) || File.Exists(Pdf);

        /// <summary>The file to open for this deck.</summary>
        public string Show
        {
            get
            {
                // Prefer the PDF; fall back to the PowerPoint.
                if (File.Exists(Pdf))
                {
                    return Pdf;
                }

                return File.Exists(PowerPoint) ? PowerPoint : string.Empty;
            }
        }

        /// <summary>
        /// One shared empty instance; its init-only properties keep it from being changed through
        /// Set.
        /// </summary>
        public static Hit None { get; } = new Hit();
    }

    public sealed class Set
    {
        public Hit Sermon { get; init; } = Hit.None;

        public Hit Prayer { get; init; } = Hit.None;

        public Hit Announcements { get; init; } = Hit.None;
    }

    /// <summary>
    /// Whether a generated bulletin line is still missing its file. Only generated lines can be missing:
    /// those without a deck role, and those whose deck file is not ready.
    /// </summary>
    public static bool GeneratedLineIsMissing(string kind, string source, bool fileReady)
    {
        if (WorshipItemKinds.Normalize(kind) != "generated")
        {
            return false;
        }

        string role = Role(kind, source);
        // A generated line whose source maps to no deck always counts as missing, even when
        // fileReady is true.
        return role.Length == 0 || !fileReady;
    }

    /// <summary>
    /// Resolves the decks from the configured folders, then from the extra paths
    /// (<paramref name="sermonExtra"/>, <paramref name="prayerExtra"/>, and
    /// <paramref name="announcementsExtra"/>).
    /// </summary>
    public static Set Resolve(
        DateTime serviceDate,
        string announcementsFolder,
        string prayerFolder,
        string sermonFolder,
        string notesFolder,
        string mediaRoot,
        IReadOnlyList<string> sermonExtra = null,
        IReadOnlyList<string> prayerExtra = null,
        IReadOnlyList<string> announcementsExtra = null)
    {
        WorshipDeckFiles local = WorshipDeckResolve.Load(
            serviceDate,
            announcementsFolder,
            prayerFolder,
            sermonFolder,
            notesFolder,
            mediaRoot);
        return FromChurch(serviceDate, local, sermonFolder, prayerFolder, announcementsFolder,
            sermonExtra, prayerExtra, announcementsExtra);
    }

    /// <summary>
    /// Combines the files found in the configured folders (<paramref name="local"/>) with the extra
    /// folders and files listed for each deck.
    /// </summary>
    public static Set FromChurch(
        DateTime serviceDate,
        WorshipDeckFiles local,
        string sermonFolder,
        string prayerFolder,
        string announcementsFolder,
        IReadOnlyList<string> sermonExtra = null,
        IReadOnlyList<string> prayerExtra = null,
        IReadOnlyList<string> announcementsExtra = null)
    {
        // A null local result is treated as an empty one, so the extra paths alone can still
        // supply the decks.
        WorshipDeckFiles church = local ?? new WorshipDeckFiles();
        return new Set
        {
            Sermon = Merge(serviceDate, Sermon, church.Located.Sermon, church.SermonPdf, church.SermonExpected,
                sermonFolder, sermonExtra),
            Prayer = Merge(serviceDate, Prayer, church.Located.Prayer, church.PrayerPdf, church.PrayerExpected,
                prayerFolder, prayerExtra),
            Announcements = Merge(serviceDate, Announcements, church.Located.Announcements, church.AnnouncePdf,
                WorshipDeckPdfs.ExpectedPdf(Announcements, serviceDate, church.Located.Announcements,
                    announcementsFolder),
                announcementsFolder, announcementsExtra)
        };
    }

    /*
     * One deck: the files found in the configured folder, then the extra paths and folders.
     * The first existing file wins.
     */
    private static Hit Merge(
        DateTime serviceDate,
        string role,
        string powerPoint,
        string pdf,
        string expected,
        string primaryFolder,
        IReadOnlyList<string> extra)
    {
        // Files from the configured folder fill the slots first; an extra path only fills a slot
        // that is still empty.
        string power = Existing(powerPoint);
        string pdfOut = Existing(pdf);
        if (extra != null)
        {
            foreach (string one in extra)
            {
                Consider(serviceDate, role, primaryFolder, one, ref power, ref pdfOut);
            }
        }

        // A PDF beside the chosen PowerPoint is tried only after every extra path has had a chance
        // to supply a PDF.
        if (pdfOut.Length == 0 && power.Length > 0)
        {
            pdfOut = Existing(Path.ChangeExtension(power, ".pdf"));
        }

        if (pdfOut.Length == 0)
        {
            string rooted = expected ?? string.Empty;
            // A relative expected name, made when no folder is configured, would be resolved
            // against the working directory, so it is not checked.
            if (Path.IsPathRooted(rooted))
            {
                pdfOut = Existing(rooted);
            }
        }

        return new Hit { PowerPoint = power, Pdf = pdfOut, ExpectedPdf = expected ?? string.Empty };
    }

    /// <summary>
    /// Looks at one extra path and fills the PowerPoint or PDF slot if still empty. A folder other than
    /// the configured one is scanned for the service date; a file must be named for the service date.
    /// </summary>
    private static void Consider(
        DateTime serviceDate,
        string role,
        string primaryFolder,
        string candidate,
        ref string powerPoint,
        ref string pdf)
    {
        string path = (candidate ?? string.Empty).Trim();
        if (path.Length == 0)
        {
            return;
        }

        if (Directory.Exists(path))
        {
            // The configured folder was already searched by the loader, so scanning it again would
            // only repeat that work.
            if (SameFolder(path, primaryFolder))
            {
                return;
            }

            // Another folder; scan it for this date's deck.
            WorshipDecks scanned = WorshipDeckLocator.Find(
                serviceDate,
                role == Announcements ? path : string.Empty,
                role == Prayer ? path : string.Empty,
                role == Sermon ? path : string.Empty,
                null,
                null,
                null);
            string picked = role == Announcements ? scanned.Announcements
                : role == Prayer ? scanned.Prayer
                : scanned.Sermon;
            if (powerPoint.Length == 0)
            {
                powerPoint = Existing(picked);
            }

            if (pdf.Length == 0)
            {
                // The PowerPoint passed in may be one found earlier, in the configured folder or
                // an earlier extra path, not just the one scanned here.
                pdf = Existing(WorshipDeckPdfs.Find(Kind(role), serviceDate, powerPoint, path, null));
            }

            return;
        }

        if (!File.Exists(path))
        {
            return;
        }

        // A single file is accepted only when its name matches the service date; a name that only
        // matches the week is refused.
        if (!WorshipDeckLocator.NameMatchesDate(path, serviceDate))
        {
            return;
        }

        if (path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            if (pdf.Length == 0)
            {
                pdf = path;
            }

            return;
        }

        // Files of any other extension are ignored even when their name matches the date.
        if (path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase))
        {
            if (powerPoint.Length == 0)
            {
                powerPoint = path;
            }
        }
    }

    /// <summary>
    /// The sermon role maps back to the "speaker" kind that WorshipDeckPdfs.Find expects.
    /// </summary>
    private static string Kind(string role) =>
        role == Prayer ? Prayer : role == Announcements ? Announcements : "speaker";

    private static bool SameFolder(string left, string right)
    {
        string other = (right ?? string.Empty).Trim();
        if (other.Length == 0)
        {
            return false;
        }

        try
        {
            // Full paths are compared without regard to case, so "C:\Decks\" and "c:\decks" count
            // as the same folder.
            return string.Equals(Path.GetFullPath(left), Path.GetFullPath(other), StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception exception) when (exception is ArgumentException || exception is NotSupportedException || exception is PathTooLongException)
        {
            // When a path cannot be expanded, the raw texts are compared instead.
            return string.Equals(left, other, StringComparison.OrdinalIgnoreCase);
        }
    }

    private static string Existing(string path)
    {
        string value = (path ?? string.Empty).Trim();
        return value.Length > 0 && File.Exists(value) ? value : string.Empty;
    }
}
