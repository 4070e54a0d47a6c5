/*
 * Decides which copy of a deck holds the edited slides, and whether Preview should open that deck
 * or the PDF saved beside it. Each DeckCopy naming an existing PowerPoint becomes a DeckFile keyed
 * by its full path and carrying a content hash. Beats compares these by content, shared revision,
 * source time and rank. The three-path overload ranks the church PowerPoint 0, the local deck 1
 * and the cache 2. The winner's time is then compared with the beside PDF's UTC write time, and
 * only a PDF at least as new is opened. When no deck exists, an existing PDF among the copies is
 * offered instead.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.IO;

/// <summary>One existing editable announcement, prayer, or sermon file.</summary>
/// <remarks>
/// Ticks belong only to an on-disk deck. A generated cache file receives a fresh clock, so it
/// cannot be judged by its file date.
/// </remarks>
public readonly record struct WorshipDeckPreviewSource
{
    /// <summary>
    /// The winning deck's full path, or empty when no copy named an existing PowerPoint.
    /// </summary>
    public string PowerPoint { get; init; }
    public string SourceRole { get; init; }
    public string Pdf { get; init; }
    /// <summary>
    /// PdfCurrent and PdfOlder both stay false when the winning deck has zero ticks, as a cache
    /// copy made with no source time does.
    /// </summary>
    public bool PdfCurrent { get; init; }
    public bool PdfOlder { get; init; }
    public bool PdfMissing { get; init; }
    /// <summary>
    /// The path Preview opens: the beside PDF only when PdfCurrent holds, otherwise the deck.
    /// Without a deck, it is the PDF fallback described at the no-deck return.
    /// </summary>
    public string OpenPath { get; init; }
    public string Reason { get; init; }

    /// <summary>Choose the newest existing slide deck, not only a deck under the named church folders.</summary>
    public static WorshipDeckPreviewSource Choose(string localDeck, string churchPowerPoint, string cache) =>
        Choose(new[]
        {
            DeckCopy.OnDisk(churchPowerPoint, "local generated deck", 0),
            DeckCopy.OnDisk(localDeck, "resolved deck", 1),
            DeckCopy.Cached(cache, 0, 0)
        });

    /// <summary>Choose one slot from every available local copy.</summary>
    public static WorshipDeckPreviewSource Choose(IReadOnlyList<DeckCopy> copies)
    {
        // Keys ignore case, so two spellings of one full path collapse into one entry.
        var found = new Dictionary<string, DeckFile>(StringComparer.OrdinalIgnoreCase);
        foreach (var copy in copies ?? Array.Empty<DeckCopy>()) Consider(found, copy);
        var deckFound = false;
        var sourceFile = default(DeckFile);
        // A candidate replaces the current choice only when it beats it, so on a full tie the
        // earlier entry stays.
        foreach (var candidate in found.Values)
        {
            if (deckFound && !Beats(candidate, sourceFile)) continue;
            sourceFile = candidate;
            deckFound = true;
        }
        // A PDF listed directly among the copies, or else the first non-blank path, is kept for
        // the case where no PowerPoint exists.
        var pdfCopy = FirstPdf(copies);
        if (pdfCopy.Length == 0) pdfCopy = FirstPath(copies);
        if (!deckFound)
        {
            var openOnly = ExistingPdf(pdfCopy);
            // Without a deck, OpenPath is that PDF, or else the first non-blank path even if no
            // file is there.
            return new WorshipDeckPreviewSource
            {
                PowerPoint = string.Empty,
                SourceRole = string.Empty,
                Pdf = openOnly,
                PdfCurrent = false,
                PdfOlder = false,
                PdfMissing = false,
                OpenPath = openOnly.Length > 0 ? openOnly : (pdfCopy ?? string.Empty).Trim(),
                Reason = openOnly.Length > 0
                    ? "No PowerPoint is on this PC. Preview opens the PDF " + openOnly + "."
                    : "No PowerPoint and no PDF are on this PC."
            };
        }
        var pdf = WorshipDeckPdfFile.Beside(sourceFile.Path);
        var hasPdf = pdf.Length > 0 && File.Exists(pdf);
        var pdfTicks = hasPdf ? File.GetLastWriteTimeUtc(pdf).Ticks : 0;
        // Both sides are UTC ticks. For example, deck ticks 500 with PDF ticks 400 marks the PDF
        // older and the deck is exported; PDF ticks of 500 or more mark it current, and it is
        // opened.
        var older = hasPdf && sourceFile.Ticks > 0 && pdfTicks < sourceFile.Ticks;
        var current = hasPdf && sourceFile.Ticks > 0 && pdfTicks >= sourceFile.Ticks;
        var note =
            !hasPdf ? "No PDF beside this PowerPoint. Preview exports this PowerPoint." :
            older ? "PDF is older " + pdf + " ticks " + pdfTicks.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                ". Preview exports this PowerPoint. The older PDF is not the current slides." :
            "PDF is current " + pdf + " ticks " + pdfTicks.ToString(System.Globalization.CultureInfo.InvariantCulture) +
            ". Preview opens this PDF because it is not older than the PowerPoint.";
        // Reason records the winner's role, path, ticks and revision so the choice can be traced
        // afterwards.
        return new WorshipDeckPreviewSource
        {
            PowerPoint = sourceFile.Path,
            SourceRole = sourceFile.Role,
            Pdf = hasPdf ? pdf : string.Empty,
            PdfCurrent = current,
            PdfOlder = older,
            PdfMissing = !hasPdf,
            OpenPath = current ? pdf : sourceFile.Path,
            Reason = "Edited source is the " + sourceFile.Role + " " + sourceFile.Path +
            " source ticks " + sourceFile.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture) +
            " revision " + sourceFile.Revision.ToString(System.Globalization.CultureInfo.InvariantCulture) + ". " +
            (sourceFile.Materialized ? "Chosen from the shared revision, not the cache file clock. " : "Cache file clock was not used. ") +
            note
        };
    }

    /// <summary>True when the beside-pair PDF exists and is not earlier than the PowerPoint.</summary>
    public static bool PdfIsCurrent(string powerPoint) => TryPair(powerPoint, out _, out var pdf, out var deckTicks, out var pdfTicks) &&
        pdf.Length > 0 && pdfTicks >= deckTicks;

    /// <summary>True when the beside-pair PDF exists but is earlier than the PowerPoint.</summary>
    public static bool PdfIsOlder(string powerPoint) => TryPair(powerPoint, out _, out var pdf, out var deckTicks, out var pdfTicks) &&
        pdf.Length > 0 && pdfTicks < deckTicks;

    /// <summary>
    /// Returns false only for a blank path, a path that is not .ppt or .pptx, or a missing file. A
    /// deck without a beside PDF still returns true with an empty pdf, and both PdfIsCurrent and
    /// PdfIsOlder then report false.
    /// </summary>
    private static bool TryPair(string powerPoint, out string deck, out string pdf, out long deckTicks, out long pdfTicks)
    {
        deck = (powerPoint ?? string.Empty).Trim();
        pdf = string.Empty;
        deckTicks = 0;
        pdfTicks = 0;
        if (deck.Length == 0 || !IsPowerPoint(deck) || !File.Exists(deck)) return false;
        deckTicks = File.GetLastWriteTimeUtc(deck).Ticks;
        var beside = WorshipDeckPdfFile.Beside(deck);
        if (beside.Length == 0 || !File.Exists(beside)) return true;
        pdf = beside;
        pdfTicks = File.GetLastWriteTimeUtc(beside).Ticks;
        return true;
    }

    /// <summary>
    /// Ticks is the source time used for ordering, not necessarily the file's own clock.
    /// </summary>
    private readonly record struct DeckFile(
        string Path,
        long Ticks,
        string Role,
        int Rank,
        bool Materialized,
        int Revision,
        string Sha);

    /// <summary>
    /// Skips paths that are not existing PowerPoint files. An on-disk copy with no source ticks
    /// takes its file's UTC write time, while cached copies keep the ticks they were given, so a
    /// fresh cache file date never counts. Negative revisions become 0. When a path repeats, the
    /// lower rank is kept, and on equal ranks the first copy stays.
    /// </summary>
    private static void Consider(Dictionary<string, DeckFile> found, DeckCopy copy)
    {
        var path = (copy.Path ?? string.Empty).Trim();
        if (!IsPowerPoint(path) || !File.Exists(path)) return;
        var full = Path.GetFullPath(path);
        var sourceTicks = copy.SourceTicks;
        if (!copy.Materialized && sourceTicks <= 0) sourceTicks = File.GetLastWriteTimeUtc(full).Ticks;
        var file = new DeckFile(full, sourceTicks, copy.Role, copy.Rank, copy.Materialized, Math.Max(0, copy.Revision), PlanAssetIdentity.HashFile(full));
        if (!found.TryGetValue(full, out var current) || file.Rank < current.Rank) found[full] = file;
    }

    /// <summary>
    /// Rules in order: identical 64-character hashes mean the same content, so the lower rank wins.
    /// Then, if both revisions are positive and differ, the higher wins; then newer ticks; then
    /// lower rank. Example: on-disk ticks 900 with revision 0 against a cache copy with revision 3
    /// and ticks 0 skips the revision rule, and 900 beats 0.
    /// </summary>
    private static bool Beats(DeckFile candidate, DeckFile current)
    {
        if (candidate.Sha.Length == 64 && candidate.Sha == current.Sha) return candidate.Rank < current.Rank;
        if (candidate.Revision > 0 && current.Revision > 0 && candidate.Revision != current.Revision) return candidate.Revision > current.Revision;
        if (candidate.Ticks != current.Ticks) return candidate.Ticks > current.Ticks;
        return candidate.Rank < current.Rank;
    }

    /// <summary>
    /// Returns the full path of the first copy whose path is an existing .pdf, or empty.
    /// </summary>
    private static string FirstPdf(IReadOnlyList<DeckCopy>? copies)
    {
        if (copies == null) return string.Empty;
        foreach (var copy in copies)
        {
            var pdf = ExistingPdf(copy.Path);
            if (pdf.Length > 0) return pdf;
        }
        return string.Empty;
    }

    private static string FirstPath(IReadOnlyList<DeckCopy>? copies)
    {
        if (copies == null) return string.Empty;
        foreach (var copy in copies)
        {
            var path = (copy.Path ?? string.Empty).Trim();
            if (path.Length > 0) return path;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns a full path only for a non-blank, existing file ending in .pdf, ignoring case;
    /// anything else gives empty.
    /// </summary>
    private static string ExistingPdf(string? path)
    {
        var trimmed = (path ?? string.Empty).Trim();
        if (trimmed.Length == 0 || !trimmed.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) || !File.Exists(trimmed)) return string.Empty;
        return Path.GetFullPath(trimmed);
    }

    /// <summary>
    /// Both .ppt and .pptx count, ignoring case.
    /// </summary>
    private static bool IsPowerPoint(string path) =>
        path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase);
}
