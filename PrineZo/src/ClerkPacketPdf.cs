/*
 * Merges several PDFs into one packet. Every page of each input is rendered to a PNG at 120 DPI
 * with PdfiumViewer and placed on its own zero-margin Letter page with QuestPDF. TryAppend adds
 * page images to a shared list, Compose turns that list into the final document, and Join runs
 * both over a whole set. Because pages become images, their text is no longer selectable.
 */
using PdfiumViewer;
using QuestPDF.Fluent;
namespace PrineZo
{
    public static class ClerkPacketPdf
    {
        public static byte[] Join(IReadOnlyList<byte[]> pdfs)
        {
            var pages=new List<byte[]>();
            foreach(var pdf in pdfs)
                TryAppend(pages,pdf);
            return Compose(pages);
        }
        public static bool TryAppend(List<byte[]> pages,byte[] pdf)
        {
            // Returns false with the list unchanged for null arguments, empty input, unreadable
            // files (which are logged) and files with no pages.
            if(pages==null||pdf==null||pdf.Length==0)
                return false;
            List<byte[]> images;
            try
            {
                images=RenderPages(pdf);
            }catch(Exception exception)
            {
                SimpleFileLogger.LogError("A packet file could not be read.",exception);
                return false;
            }
            if(images.Count==0)
                return false;
            // A blank page is added when the list has an odd count, so each file starts on an odd
            // page. For example, after a 3-page file the blank fills page 4 and the next file
            // begins at page 5.
            if(pages.Count%2==1)
                pages.Add([]);
            pages.AddRange(images);
            return true;
        }
        public static byte[] Compose(IReadOnlyList<byte[]> pages)
        {
            QuestPDF.Settings.License=QuestPDF.Infrastructure.LicenseType.Community;
            return Document.Create(container=>
            {
                foreach(var pageBytes in pages)
                {
                    container.Page(page=>
                    {
                        page.Size(QuestPDF.Helpers.PageSizes.Letter);
                        page.Margin(0,QuestPDF.Infrastructure.Unit.Point);
                        // An empty array marks a blank padding page; Extend fills the content area
                        // with nothing.
                        if(pageBytes.Length==0)
                            page.Content().Extend();else
                            page.Content().Image(pageBytes).FitArea();
                    });
                }
            }).GeneratePdf();
        }
        private static List<byte[]> RenderPages(byte[] pdf)
        {
            var result=new List<byte[]>();
            using(var stream=new MemoryStream(pdf))
            using(var document=PdfDocument.Load(stream))
            {
                for(var page=0;page<document.PageCount;page++)
                {
                    // Renders each page at 120 DPI on both axes, annotations included; each bitmap
                    // and stream is disposed per page and only the PNG bytes are kept.
                    using(var image=document.Render(page,120f,120f,PdfRenderFlags.Annotations))
                    using(var output=new MemoryStream())
                    {
                        image.Save(output,System.Drawing.Imaging.ImageFormat.Png);
                        result.Add(output.ToArray());
                    }
                }
            }
            return result;
        }
    }
}
