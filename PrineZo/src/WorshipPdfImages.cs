/*
 * Renders a chosen page range of a PDF file into PNG files in a folder and returns the names of
 * the files written. Write checks its inputs, asks Range to turn a "start-end" text into
 * zero-based page indexes clamped to the document, then renders each page at 144 DPI with
 * annotations and saves it. Any failure is logged as a warning, and the names saved before the
 * failure are still returned.
 */
using System.Drawing.Imaging;
using System.Globalization;
using PdfiumViewer;

namespace PrineZo;

public static class WorshipPdfImages
{
    public static IReadOnlyList<string> Write(string pdfPath, string folder, string number, string pages)
    {
        var names = new List<string>();
        // Blank paths or a missing PDF return an empty list without touching the disk.
        if (string.IsNullOrWhiteSpace(pdfPath) || string.IsNullOrWhiteSpace(folder) || !File.Exists(pdfPath)) return names;
        try
        {
            using var document = PdfDocument.Load(pdfPath);
            var (first, last) = Range(pages, document.PageCount);
            Directory.CreateDirectory(folder);
            for (var page = first; page <= last; page++)
            {
                // Names use the one-based page number: number "07" with page index 2 gives
                // "07-page-3.png", and a null number becomes "00".
                var name = (number ?? "00") + "-page-" + (page + 1).ToString(CultureInfo.InvariantCulture) + ".png";
                using var image = document.Render(page, 144, 144, PdfRenderFlags.Annotations);
                image.Save(Path.Combine(folder, name), ImageFormat.Png);
                names.Add(name);
            }
        }
        catch (Exception failure)
        {
            SimpleFileLogger.LogWarning("A PDF was not turned into images. " + failure.Message);
        }
        return names;
    }

    private static (int First, int Last) Range(string? pages, int count)
    {
        // The pair (0, -1) makes the loop in Write run zero times.
        if (count <= 0) return (0, -1);
        var text = (pages ?? string.Empty).Trim();
        if (text.Length == 0) return (0, count - 1);
        var parts = text.Split('-');
        // NumberStyles.None rejects signs and words, so "all" or "-3" (empty first part) fall back
        // to every page.
        if (!int.TryParse(parts[0].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var start)) return (0, count - 1);
        var end = start;
        // A failed parse leaves end at 0, which clamps to page 1: "5-x" on ten pages gives 4 and
        // 0, swapped to 0..4.
        if (parts.Length > 1) int.TryParse(parts[1].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out end);
        // "3-99" on a ten-page file gives indexes 2..9, and "0" gives index 0.
        var first = Math.Clamp(start, 1, count) - 1;
        var last = Math.Clamp(end, 1, count) - 1;
        if (last < first) (first, last) = (last, first);
        return (first, last);
    }
}
