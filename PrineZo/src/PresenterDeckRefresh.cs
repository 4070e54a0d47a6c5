using System.IO;

namespace PrineZo;

/// <summary>One service deck and the PDF its slides are drawn from, as found on disk.</summary>
public sealed class PresenterDeckCheck
{
    public string PowerPoint { get; init; } = string.Empty;
    public string Pdf { get; init; } = string.Empty;
    /// <summary>The PDF's last write time (UTC ticks); 0 when there is no PDF.</summary>
    public long PdfTicks { get; init; }
    /// <summary>The PowerPoint is newer than its PDF, or has none: the PDF must be made again.</summary>
    public bool Regenerate { get; init; }
    /// <summary>A PDF exists but is older than the PowerPoint, so the slides drawn from it are out of date.</summary>
    public bool CacheOlder { get; init; }
    public string Reason { get; init; } = string.Empty;
}

/// <summary>Finds service decks whose PDF is missing or older than the PowerPoint, and makes those PDFs again.</summary>
public static class PresenterDeckRefresh
{
    /// <summary>Checks each (PowerPoint, PDF) pair; a blank PDF means the one beside the PowerPoint. Missing decks are left out.</summary>
    public static IReadOnlyList<PresenterDeckCheck> InspectAll(IEnumerable<(string PowerPoint, string Pdf)> pairs, string reason)
    {
        var checks = new List<PresenterDeckCheck>();
        foreach (var (powerPoint, pdfPath) in pairs ?? Array.Empty<(string, string)>())
        {
            string deck = (powerPoint ?? string.Empty).Trim();
            if (deck.Length == 0 || !File.Exists(deck)) continue;
            string pdf = string.IsNullOrWhiteSpace(pdfPath) ? WorshipDeckPdfFile.Beside(deck) : pdfPath.Trim();
            long deckTicks = File.GetLastWriteTimeUtc(deck).Ticks;
            bool havePdf = pdf.Length > 0 && File.Exists(pdf);
            long pdfTicks = havePdf ? File.GetLastWriteTimeUtc(pdf).Ticks : 0L;
            checks.Add(new PresenterDeckCheck
            {
                PowerPoint = deck,
                Pdf = havePdf ? pdf : string.Empty,
                PdfTicks = pdfTicks,
                Regenerate = !havePdf || pdfTicks < deckTicks,
                CacheOlder = havePdf && pdfTicks < deckTicks,
                Reason = reason ?? string.Empty,
            });
        }
        return checks;
    }

    /// <summary>
    /// Makes the PDF again for every check that needs it, one after another off the caller's
    /// thread, then calls <paramref name="done"/> with whether any PDF was written.
    /// </summary>
    public static Task RegenerateAsync(IReadOnlyList<PresenterDeckCheck> checks, IProgress<string>? progress, Action<bool> done)
    {
        var wanted = (checks ?? Array.Empty<PresenterDeckCheck>()).Where(check => check != null && check.Regenerate).ToList();
        return Task.Run(() =>
        {
            bool wrote = false;
            foreach (PresenterDeckCheck check in wanted)
            {
                try
                {
                    progress?.Report(check.PowerPoint);
                    SimpleFileLogger.LogInfo("Making the slides PDF again (" + check.Reason + ") for " + check.PowerPoint);
                    string beside = WorshipDeckPdfFile.Beside(check.PowerPoint);
                    long before = File.Exists(beside) ? File.GetLastWriteTimeUtc(beside).Ticks : 0L;
                    WorshipDeckPdfFile.ExportBeside(check.PowerPoint);
                    if (File.Exists(beside) && File.GetLastWriteTimeUtc(beside).Ticks > before)
                    {
                        wrote = true;
                        // A PDF kept under another name is brought up to date from the new one.
                        if (check.Pdf.Length > 0 && !string.Equals(Path.GetFullPath(check.Pdf), Path.GetFullPath(beside), StringComparison.OrdinalIgnoreCase))
                        {
                            File.Copy(beside, check.Pdf, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The slides PDF could not be made for " + check.PowerPoint, ex);
                }
            }
            done?.Invoke(wrote);
        });
    }
}
