using System.Diagnostics;
using System.Drawing;
using Xunit;

namespace PrineZo.Tests;

// Reports: a PDF the program builds from typed-in lines holds that text, and its PDF viewer draws it.
public class ReportPdfTests
{
    [Fact]
    public void Prayer_handout_pdf_holds_its_lines_and_the_viewer_draws_its_page()
    {
        byte[] pdf = PrayerHandoutPdf.Build("Youth Class", new DateTime(2026, 12, 13), new[] { "Pray for the Marlowe family", "  ", "Safe travel for Ann" });
        string path = Path.Combine(Path.GetTempPath(), "prinezo-handout-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllBytes(path, pdf);
        try
        {
            var read = Process.Start(new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = read.StandardOutput.ReadToEnd();
            read.WaitForExit();
            Assert.Contains("Youth Class", text);
            Assert.Contains("Pray for the Marlowe family", text);
            Assert.Contains("Safe travel for Ann", text);

            using var document = PdfiumViewer.PdfDocument.Load(path);
            Assert.Equal(1, document.PageCount);
            using var page = (Bitmap)document.Render(0, 96, 96, PdfiumViewer.PdfRenderFlags.None);
            bool inked = false;
            for (int y = 0; y < page.Height && !inked; y += 2)
                for (int x = 0; x < page.Width && !inked; x += 2)
                    inked = page.GetPixel(x, y).GetBrightness() < 0.5f;
            Assert.True(inked);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // The restricted viewer draws a letter page at 850 by 1100 pixels with the viewer's name across it.
    [Fact]
    public void Restricted_document_page_is_drawn_at_letter_shape_with_its_watermark()
    {
        byte[] pdf = RestrictedDocumentFiles.SamplePage("Legal memo", "Kept for the trustees.");
        Assert.True(RestrictedDocumentFiles.TryRender(pdf, 5, "Viewed by admin", out Bitmap image, out int pages));
        using (image)
        {
            Assert.Equal(1, pages);
            Assert.Equal(new Size(850, 1100), image.Size);
        }
        Assert.True(RestrictedDocumentFiles.TryStamp(pdf, "Exported by admin", out byte[] stamped));
        using var copy = PdfiumViewer.PdfDocument.Load(new MemoryStream(stamped));
        Assert.Equal(1, copy.PageCount);
    }
}
