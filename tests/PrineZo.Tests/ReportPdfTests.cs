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
}
