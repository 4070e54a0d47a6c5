// A small working replacement of the PdfiumViewer package (not served by any registry): PDF page
// counts, page sizes, page pictures, page text and printing. Pages are drawn by the served Docnet.Core package
// (native pdfium) where its library loads; where it does not (no pdfium for this machine), the page
// count and sizes come from PDFsharp and each page picture is a blank white page.
// Docnet's pdfium.so (soname libpdfium.so) is loaded by its full path first, so that Mono's lookup of
// "libpdfium.so" finds the library already loaded.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0,
        Annotations = 0x1,
        LcdText = 0x2,
        NoNativeText = 0x4,
        Grayscale = 0x8,
        ForPrinting = 0x800,
        CorrectFromDpi = 0x1000,
        Transparent = 0x2000
    }

    public sealed class PdfDocument : IDisposable
    {
        private static bool? _pdfiumLoads;
        private static readonly object Gate = new object();
        private readonly byte[] _bytes;
        private readonly List<SizeF> _sizes = new List<SizeF>();

        private PdfDocument(byte[] bytes)
        {
            _bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));
            if (PdfiumLoads())
            {
                lock (Gate)
                using (var reader = DocLib.Instance.GetDocReader(_bytes, new PageDimensions(1.0)))
                {
                    for (int i = 0; i < reader.GetPageCount(); i++)
                        using (var page = reader.GetPageReader(i))
                            _sizes.Add(new SizeF(page.GetPageWidth(), page.GetPageHeight()));
                }
            }
            else
            {
                using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(_bytes), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                    foreach (PdfSharp.Pdf.PdfPage page in pdf.Pages)
                        _sizes.Add(new SizeF((float)page.Width.Point, (float)page.Height.Point));
            }
        }

        /// <summary>True when Docnet's native pdfium library loads on this machine.</summary>
        private static bool PdfiumLoads()
        {
            lock (Gate)
            {
                if (_pdfiumLoads.HasValue) return _pdfiumLoads.Value;
                try
                {
                    PreloadPdfium();
                    DocLib.Instance.GetLastError();
                    _pdfiumLoads = true;
                }
                catch (Exception ex) when (ex is DllNotFoundException || ex is BadImageFormatException || ex is EntryPointNotFoundException || ex is TypeInitializationException)
                {
                    _pdfiumLoads = false;
                }
                return _pdfiumLoads.Value;
            }
        }

        [DllImport("libdl.so.2", EntryPoint = "dlopen")]
        private static extern IntPtr DlOpen(string fileName, int flags);

        /// <summary>On Linux, loads the pdfium.so that the Docnet.Core package puts beside it.</summary>
        private static void PreloadPdfium()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix) return;
            string folder = Path.GetDirectoryName(typeof(DocLib).Assembly.Location) ?? string.Empty;
            string arch = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "linux-arm64"
                : RuntimeInformation.ProcessArchitecture == Architecture.Arm ? "linux-arm" : "linux";
            foreach (string candidate in new[] { Path.Combine(folder, "runtimes", arch, "native", "pdfium.so"), Path.Combine(folder, "pdfium.so") })
            {
                if (!File.Exists(candidate)) continue;
                try
                {
                    if (DlOpen(candidate, 0x102) != IntPtr.Zero) return; // RTLD_NOW | RTLD_GLOBAL
                }
                catch (DllNotFoundException)
                {
                    return;
                }
                catch (EntryPointNotFoundException)
                {
                    return;
                }
            }
        }

        public static PdfDocument Load(string path) => new PdfDocument(File.ReadAllBytes(path));

        public static PdfDocument Load(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return new PdfDocument(copy.ToArray());
            }
        }

        public int PageCount => _sizes.Count;

        /// <summary>Each page's size in points.</summary>
        public IList<SizeF> PageSizes => _sizes.AsReadOnly();

        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            if (page < 0 || page >= _sizes.Count) throw new ArgumentOutOfRangeException(nameof(page));
            int width = Math.Max(1, (int)Math.Round(_sizes[page].Width * dpiX / 72f));
            int height = Math.Max(1, (int)Math.Round(_sizes[page].Height * dpiY / 72f));
            return Render(page, width, height, dpiX, dpiY, flags);
        }

        public Image Render(int page, int width, int height, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            if (page < 0 || page >= _sizes.Count) throw new ArgumentOutOfRangeException(nameof(page));
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb);
            bitmap.SetResolution(dpiX, dpiY);
            bool transparent = (flags & PdfRenderFlags.Transparent) != 0;
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(transparent ? Color.Transparent : Color.White);
            if (!PdfiumLoads()) return bitmap;

            byte[] pixels;
            int rendered, renderedHeight;
            lock (Gate)
            using (var reader = DocLib.Instance.GetDocReader(_bytes, new PageDimensions(bitmap.Width, bitmap.Height)))
            using (var pageReader = reader.GetPageReader(page))
            {
                // Of the render flags, only Annotations reaches pdfium here, and Transparent only
                // chooses the background colour. Grayscale, LcdText, ForPrinting and the rest are
                // ignored, whereas PdfiumViewer passes them to pdfium's renderer.
                pixels = pageReader.GetImage((flags & PdfRenderFlags.Annotations) != 0 ? RenderFlags.RenderAnnotations : 0);
                rendered = pageReader.GetPageWidth();
                renderedHeight = pageReader.GetPageHeight();
            }
            using (var pageImage = new Bitmap(rendered, renderedHeight, PixelFormat.Format32bppArgb))
            {
                BitmapData data = pageImage.LockBits(new Rectangle(0, 0, rendered, renderedHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < renderedHeight; y++)
                        Marshal.Copy(pixels, y * rendered * 4, data.Scan0 + y * data.Stride, rendered * 4);
                }
                finally
                {
                    pageImage.UnlockBits(data);
                }
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.DrawImage(pageImage, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            return bitmap;
        }

        /// <summary>The text of one page, read by pdfium; empty where pdfium does not load here.</summary>
        public string GetPdfText(int page)
        {
            if (page < 0 || page >= _sizes.Count) throw new ArgumentOutOfRangeException(nameof(page));
            if (!PdfiumLoads()) return string.Empty;
            lock (Gate)
            using (var reader = DocLib.Instance.GetDocReader(_bytes, new PageDimensions(1.0)))
            using (var pageReader = reader.GetPageReader(page))
                return pageReader.GetText() ?? string.Empty;
        }

        /// <summary>A print job that draws each page fitted to the printable area.</summary>
        public PrintDocument CreatePrintDocument() => new PdfPrintDocument(this);

        /// <summary>
        /// Does nothing in this stub, because no native document is held between calls;
        /// PdfiumViewer's PdfDocument closes its pdfium document here.
        /// </summary>
        public void Dispose()
        {
        }

        private sealed class PdfPrintDocument : PrintDocument
        {
            private readonly PdfDocument _document;
            private int _page;
            private int _last;

            public PdfPrintDocument(PdfDocument document)
            {
                _document = document;
            }

            protected override void OnBeginPrint(PrintEventArgs e)
            {
                bool range = PrinterSettings.PrintRange == PrintRange.SomePages;
                _page = range ? Math.Max(0, PrinterSettings.FromPage - 1) : 0;
                _last = range ? Math.Min(_document.PageCount - 1, PrinterSettings.ToPage - 1) : _document.PageCount - 1;
                // Each job goes on paper of the PDF's own page size: Mono gives every printer
                // settings object after its first an A4 default, which would shrink a Letter sheet.
                if (_document.PageCount > 0)
                {
                    SizeF size = _document.PageSizes[Math.Min(_page, _document.PageCount - 1)];
                    DefaultPageSettings.PaperSize = new PaperSize("PDF page", (int)Math.Round(size.Width * 100 / 72), (int)Math.Round(size.Height * 100 / 72));
                }
                base.OnBeginPrint(e);
            }

            protected override void OnPrintPage(PrintPageEventArgs e)
            {
                base.OnPrintPage(e);
                if (_page <= _last && _page < _document.PageCount)
                {
                    RectangleF area = e.PageSettings.PrintableArea;
                    // Mono leaves the printable area empty; the whole page stands in for it.
                    if (area.Width <= 0 || area.Height <= 0) area = e.PageBounds;
                    using (Image image = _document.Render(_page, 150f, 150f, PdfRenderFlags.Annotations | PdfRenderFlags.ForPrinting))
                    {
                        float scale = Math.Min(area.Width / image.Width, area.Height / image.Height);
                        e.Graphics.DrawImage(image, area.X, area.Y, image.Width * scale, image.Height * scale);
                    }
                }
                _page++;
                e.HasMorePages = _page <= _last;
            }
        }
    }
}
