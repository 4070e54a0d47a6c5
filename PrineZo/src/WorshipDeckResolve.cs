/*
 * Gathers the files one service date needs for its announcement, prayer and sermon slots. Load
 * runs the name-based locator, asks WorshipDeckPdfs for each slot's PDF, and keeps only paths that
 * exist. Show prefers the PDF for previewing, while Build prefers the PowerPoint. KeepExisting
 * returns whatever WorshipDeckPreviewSource would open for a local deck and its cache copy, and
 * PdfNextTo reuses its timing check. ForBuild copies a plan and turns generated items into the
 * speaker, prayer or announcements kind that their source names.
 */
using System;
using System.IO;
namespace PrineZo;
/// <summary>
/// Every path defaults to empty, which stands for nothing found. The Expected fields hold the note
/// WorshipDeckPdfs returns for the sermon and prayer searches.
/// </summary>
public sealed class WorshipDeckFiles
{
    public WorshipDecks Located { get; init; } = new();
    public string AnnouncePdf { get; init; } = string.Empty;
    public string PrayerPdf { get; init; } = string.Empty;
    public string SermonPdf { get; init; } = string.Empty;
    public string SermonExpected { get; init; } = string.Empty;
    public string PrayerExpected { get; init; } = string.Empty;
    /// <summary>
    /// Show paths prefer the slot's PDF and fall back to its PowerPoint, each only when the file
    /// exists.
    /// </summary>
    public string AnnounceShow { get; init; } = string.Empty;
    public string PrayerShow { get; init; } = string.Empty;
    public string SermonShow { get; init; } = string.Empty;
    /// <summary>
    /// Build paths reverse that preference: the PowerPoint when it exists, else the PDF.
    /// </summary>
    public string AnnounceBuild { get; init; } = string.Empty;
    public string PrayerBuild { get; init; } = string.Empty;
    public string SermonBuild { get; init; } = string.Empty;
}

/// <summary>Resolves the announcement, prayer and sermon decks and their PDFs for one service date.</summary>
public static class WorshipDeckResolve
{
    /// <summary>
    /// The notes folder reaches the locator as its sermon notes folder. Every path stored in the
    /// result passes an existence check.
    /// </summary>
    public static WorshipDeckFiles Load(DateTime serviceDate, string announcementsFolder, string prayerFolder, string sermonFolder, string notesFolder, string mediaRoot)
    {
        var located = WorshipDeckLocator.Find(serviceDate, announcementsFolder, prayerFolder, sermonFolder, mediaRoot, notesFolder);
        // Only the sermon and prayer searches return a note. The announcements search uses the
        // overload without one, so no expected text exists for that slot.
        var sermonPdf = WorshipDeckPdfs.Find("speaker", serviceDate, located.Sermon, sermonFolder, notesFolder, out var sermonNote);
        var prayerPdf = WorshipDeckPdfs.Find("prayer", serviceDate, located.Prayer, prayerFolder, notesFolder, out var prayerNote);
        var announcePdf = WorshipDeckPdfs.Find("announcements", serviceDate, located.Announcements, announcementsFolder, notesFolder);
        return new WorshipDeckFiles
        {
            Located = located,
            AnnouncePdf = Existing(announcePdf),
            PrayerPdf = Existing(prayerPdf),
            SermonPdf = Existing(sermonPdf),
            SermonExpected = sermonNote ?? string.Empty,
            PrayerExpected = prayerNote ?? string.Empty,
            AnnounceShow = Show(announcePdf, located.Announcements),
            PrayerShow = Show(prayerPdf, located.Prayer),
            SermonShow = Show(sermonPdf, located.Sermon),
            AnnounceBuild = Build(located.Announcements, announcePdf),
            PrayerBuild = Build(located.Prayer, prayerPdf),
            SermonBuild = Build(located.Sermon, sermonPdf)
        };
    }

    /// <summary>Copies the plan for a build, giving each generated item the deck kind its source names.</summary>
    public static WorshipPlan ForBuild(WorshipPlan plan, System.Collections.Generic.IReadOnlyList<GeneratedDeckDefinition> decks)
    {
        // A null plan gives an empty plan, and a plan without items gives a copy of its header
        // fields only.
        var planResult = new WorshipPlan();
        if (plan == null) return planResult;
        planResult.PlanId = plan.PlanId;
        planResult.ServiceDate = plan.ServiceDate;
        planResult.ServiceName = plan.ServiceName;
        planResult.Done = plan.Done;
        planResult.CountCopies = plan.CountCopies;
        planResult.CountStreaming = plan.CountStreaming;
        planResult.CountOther = plan.CountOther;
        planResult.SeriesJson = plan.SeriesJson ?? string.Empty;
        if (plan.Items == null) return planResult;
        foreach (var item in plan.Items)
        {
            // Null items are dropped rather than copied.
            if (item == null) continue;
            // Each item is a new object, so changing its kind here leaves the caller's plan
            // unchanged.
            var resolved = new WorshipPlanItem
            {
                ItemId = item.ItemId,
                SortOrder = item.SortOrder,
                Kind = item.Kind,
                Title = item.Title,
                Note = item.Note,
                SongId = item.SongId,
                PersonId = item.PersonId,
                Scripture = item.Scripture,
                SongKey = item.SongKey,
                ArrangementId = item.ArrangementId,
                CcliNumber = item.CcliNumber,
                StartTime = item.StartTime,
                Video = item.Video,
                ItemJson = item.ItemJson,
                GeneratedDeckId = item.GeneratedDeckId,
                DurationSeconds = item.DurationSeconds
            };
            if (WorshipItemKinds.Normalize(resolved.Kind) == "generated")
            {
                var source = WorshipGeneratedDeckMatch.SourceFor(resolved.Kind, resolved.Title, resolved.GeneratedDeckId, decks);
                // The source comparison ignores case: "check-email" becomes speaker, "prayer"
                // becomes prayer and "calendar" becomes announcements. Any other source leaves the
                // kind as it was.
                if (source.Equals("check-email", StringComparison.OrdinalIgnoreCase)) resolved.Kind = "speaker";
                else if (source.Equals("prayer", StringComparison.OrdinalIgnoreCase)) resolved.Kind = "prayer";
                else if (source.Equals("calendar", StringComparison.OrdinalIgnoreCase)) resolved.Kind = "announcements";
            }
            planResult.Items.Add(resolved);
        }
        return planResult;
    }

    /// <summary>Preview what audiences saw. Prefer the PDF when the church deck has one.</summary>
    public static string Show(string pdf, string powerPoint) => string.IsNullOrWhiteSpace(Existing(pdf)) ? Existing(powerPoint) : Existing(pdf);

    /// <summary>Returns what Preview would open for the local deck and its shared cache copy, else the local path.</summary>
    public static string KeepExisting(string local, string cache) => WorshipDeckPreviewSource.Choose(local, string.Empty, cache) is { OpenPath: { Length: > 0 } path }
        ? path
        : (local ?? string.Empty).Trim();

    /// <summary>Use only a current PDF with the same slide deck. A stale PDF reflects an edit that Show did not include.</summary>
    public static string PdfNextTo(string primary, string alternate)
    {
        // Returns the beside PDF only when it exists and is not older than primary. A missing,
        // older or non-PowerPoint primary gives empty.
        if (!WorshipDeckPreviewSource.PdfIsCurrent(primary)) return string.Empty;
        return WorshipDeckPdfFile.Beside(primary);
    }

    /// <summary>Reuse a saved deck.</summary>
    public static string Build(string powerPoint, string pdf) => string.IsNullOrWhiteSpace(Existing(powerPoint)) ? Existing(pdf) : Existing(powerPoint);

    /// <summary>
    /// Trims the path and returns empty when it is blank or the file is missing, so each result
    /// either names an existing file or is empty.
    /// </summary>
    private static string Existing(string path) { var trimmed = (path ?? string.Empty).Trim(); return trimmed.Length > 0 && File.Exists(trimmed) ? trimmed : string.Empty; }
}
