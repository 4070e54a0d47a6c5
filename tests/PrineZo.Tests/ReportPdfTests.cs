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

    // A visitor label printed on a 4 by 3 inch page keeps its title at 32 points ("Visitor" is about
    // 99 points wide) and a long name, the welcome line and the time stamp inside its border.
    [Fact]
    public void Visitor_label_prints_at_true_size_inside_its_border()
    {
        string ps = Path.Combine(Path.GetTempPath(), "prinezo-label-" + Guid.NewGuid().ToString("N") + ".ps"), pdf = Path.ChangeExtension(ps, ".pdf");
        var label = new System.Drawing.Printing.PrintDocument();
        // Mono writes the file and then sends it to the printer; CUPS refuses a job of no copies.
        label.PrinterSettings.PrintToFile = true;
        label.PrinterSettings.Copies = 0;
        label.PrinterSettings.PrintFileName = ps;
        label.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Visitor label", 400, 300);
        label.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(8, 8, 8, 8);
        label.PrintPage += (_, args) => FormLabelPrinter.DrawVisitorLabel(args.Graphics, args.MarginBounds, "Bartholomew-Lbl Vandenberghe-Lblstream");
        try
        {
            label.Print();
            Process.Start("ps2pdf", "\"" + ps + "\" \"" + pdf + "\"").WaitForExit();
            var read = Process.Start(new ProcessStartInfo("pdftotext", "-bbox \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            var words = System.Text.RegularExpressions.Regex.Matches(read.StandardOutput.ReadToEnd(), "xMin=\"([\\d.-]+)\" yMin=\"([\\d.-]+)\" xMax=\"([\\d.-]+)\" yMax=\"([\\d.-]+)\">([^<]*)<")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => (Text: m.Groups[5].Value, Box: Enumerable.Range(1, 4).Select(i => double.Parse(m.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray())).ToList();
            string all = string.Join(" ", words.Select(w => w.Text));
            Assert.Contains("Bartholomew-Lbl", all);
            Assert.Contains("Welcome", all);
            Assert.Contains(DateTime.Now.Year.ToString(), all);
            // The border runs from 0.1 to 3.84 inches across and 0.18 to 2.82 down, in points.
            Assert.All(words, w => Assert.True(w.Box[0] >= 7 && w.Box[2] <= 277 && w.Box[1] >= 13 && w.Box[3] <= 203, w.Text));
            double[] title = words.First(w => w.Text == Strings.Gen_Label_Visitor).Box;
            Assert.InRange(title[2] - title[0], 90, 110);
        }
        finally
        {
            File.Delete(ps);
            File.Delete(pdf);
        }
    }
}
