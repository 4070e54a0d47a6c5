using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using PdfiumViewer;

namespace PrineZo
{
    /// <summary>
    /// One deck as pictures, and how they were drawn.
    /// </summary>
    public sealed class AnnouncementDeckRender
    {
        public AnnouncementDeckRender(IReadOnlyList<byte[]> pages, string renderer, bool approximate)
        {
            Pages = pages;
            Renderer = renderer ?? string.Empty;
            Approximate = approximate;
        }

        /// <summary>Each slide as PNG bytes.</summary>
        public IReadOnlyList<byte[]> Pages { get; }

        /// <summary>Pdfium or PowerPoint pictures. Named so the page can say how the preview was made.</summary>
        public string Renderer { get; }

        /// <summary>True when each slide was built from its parts rather than drawn from the PDF.</summary>
        public bool Approximate { get; }
    }

    /// <summary>
    /// Draws one deck without running PowerPoint to paint it.
    ///
    /// The PDF beside the PowerPoint is drawn page for page when its page count matches the slides.
    /// Otherwise each slide is drawn from what is in it: the largest picture among the slide's parts,
    /// or else its text on a plain card.
    /// </summary>
    public static class AnnouncementDeckRenderer
    {
        public const string PdfiumName = "Pdfium";
        public const string PictureName = "PowerPoint pictures";

        public const int PageWidth = 1280;
        public const int PageHeight = 720;

        public const string Reason = "Pdfium draws the PDF saved beside the " +
            "PowerPoint. PowerPoint is not used to paint the preview, because Office is often missing or busy, and the Open XML SDK cannot paint a slide.";

        /// <summary>
        /// The deck as pictures: from its PDF when the page count matches the PowerPoint, otherwise from the PowerPoint file.
        /// </summary>
        public static AnnouncementDeckRender Render(AnnouncementDeckFile file)
        {
            if (file == null)
                return new AnnouncementDeckRender(Array.Empty<byte[]>(), string.Empty, true);

            var expected = 0;
            // A count of 0 means the PowerPoint could not be counted. The PDF is then trusted on
            // its own.
            if (file.PowerPointPath.Length > 0 && File.Exists(file.PowerPointPath))
            {
                try { expected = AnnouncementDeckEditor.Count(file.PowerPointPath); }
                catch (Exception ex) { SimpleFileLogger.LogWarning("The PowerPoint slide count could not be read. " + file.PowerPointPath, ex); }
            }

            if (file.PdfPath.Length > 0 && File.Exists(file.PdfPath))
            {
                try
                {
                    var pages = RenderPdf(file.PdfPath, PageWidth, PageHeight);
                    // A PDF whose page count differs from the slide count is left out, because
                    // page n would not be slide n.
                    if (pages.Count > 0 && (expected == 0 || pages.Count == expected))
                        return new AnnouncementDeckRender(pages, PdfiumName, false);
                    SimpleFileLogger.LogWarning("The announcements PDF has " + pages.Count.ToString(CultureInfo.InvariantCulture) + " pages and the PowerPoint has " + expected.ToString(CultureInfo.InvariantCulture) + " slides, so the PDF was not used. " + file.PdfPath, null);
                }
                catch (Exception ex) { SimpleFileLogger.LogWarning("The announcements PDF could not be drawn. " + file.PdfPath, ex); }
            }
            else if (file.PowerPointPath.Length > 0)
                SimpleFileLogger.LogWarning("No PDF was found beside the announcements PowerPoint, so each slide is drawn from the pictures and words in the file. " + file.PowerPointPath, null);

            if (file.PowerPointPath.Length > 0 && File.Exists(file.PowerPointPath))
                return new AnnouncementDeckRender(RenderPowerPoint(file.PowerPointPath), PictureName, true);

            return new AnnouncementDeckRender(Array.Empty<byte[]>(), string.Empty, true);
        }

        /// <summary>
        /// One slide as picture bytes: its PDF page when the deck has one, otherwise the pictures
        /// and words in the slide.
        /// </summary>
        public static byte[] RenderSlide(string powerPointPath, int index)
        {
            var pdf = AnnouncementPdfNames.Intended(powerPointPath);
            // When the intended PDF name is missing, a PDF written under another name is looked
            // for instead.
            if (!File.Exists(pdf))
                pdf = AnnouncementPdfNames.FindWritten(pdf) ?? string.Empty;
            if (pdf.Length > 0 && File.Exists(pdf))
            {
                try
                {
                    var count = AnnouncementDeckEditor.Count(powerPointPath);
                    var pages = RenderPdf(pdf, PageWidth, PageHeight);
                    // The PDF page is used only when its count matches the slides and the index is
                    // in range. Any other case falls back to the slide's own parts.
                    if (pages.Count == count && index >= 0 && index < pages.Count)
                        return pages[index];
                }
                catch (Exception ex) { SimpleFileLogger.LogWarning("One slide could not be read from the PDF. " + pdf, ex); }
            }
            return RenderPowerPointSlide(powerPointPath, index);
        }

        public static List<byte[]> RenderPowerPoint(string powerPointPath)
        {
            var count = AnnouncementDeckEditor.Count(powerPointPath);
            var pages = new List<byte[]>(count);
            for (var i = 0; i < count; i++)
                pages.Add(RenderPowerPointSlide(powerPointPath, i));
            return pages;
        }

        /// <summary>
        /// Draws every page of a PDF as PNG bytes.
        /// </summary>
        public static List<byte[]> RenderPdf(string pdfPath, int width, int height)
        {
            var pages = new List<byte[]>();
            using (var document = PdfDocument.Load(pdfPath))
            {
                for (var i = 0; i < document.PageCount; i++)
                {
                    // Every page is drawn to the same fixed pixel size whatever the page shape, so
                    // every slide picture has one size.
                    using var page = document.Render(i, width, height, PdfRenderFlags.Annotations);
                    pages.Add(AnnouncementDeckPictures.Png(page));
                }
                return pages;
            }
        }

        private static byte[] RenderPowerPointSlide(string powerPointPath, int index)
        {
            using var presentation = PresentationDocument.Open(powerPointPath, false);
            var slide = AnnouncementDeckEditor.Slide(presentation, index);
            var image = LargestImage(slide);
            var text = SlideText(slide);
            // A picture that cannot be drawn falls through to the text card, so a slide always
            // gets a page.
            if (image != null && image.Length > 0)
            {
                try { return AnnouncementDeckPictures.Cover(image, PageWidth, PageHeight); }
                catch (Exception ex) { SimpleFileLogger.LogWarning("A slide picture could not be drawn. " + powerPointPath, ex); }
            }
            // A slide with no picture and no text gives a blank card.
            return AnnouncementDeckPictures.TextCard(text, PageWidth, PageHeight);
        }

        /// <summary>
        /// The largest picture among the slide's parts. A smaller one is usually a logo or a photo
        /// credit and is a poor cover for the slide.
        /// </summary>
        private static byte[] LargestImage(SlidePart slide)
        {
            byte[] best = null;
            foreach (var part in slide.ImageParts)
            {
                try
                {
                    using var stream = part.GetStream();
                    using var copy = new MemoryStream();
                    stream.CopyTo(copy);
                    var bytes = copy.ToArray();
                    // Size in bytes stands in for picture size, so a small file with many pixels
                    // may lose to a larger one.
                    if (best == null || bytes.Length > best.Length)
                        best = bytes;
                }
                catch (Exception ex) { SimpleFileLogger.LogWarning("A picture inside a slide could not be read.", ex); }
            }
            return best;
        }

        private static string SlideText(SlidePart slide)
        {
            var text = new StringBuilder();
            // Each non-blank text run goes on its own line, so words split into several runs in
            // one paragraph come out on separate lines.
            foreach (var node in slide.Slide.Descendants<Text>())
            {
                var value = node.Text?.Trim() ?? string.Empty;
                if (value.Length == 0)
                    continue;
                if (text.Length > 0)
                    text.AppendLine();
                text.Append(value);
            }
            return text.ToString();
        }
    }
}
