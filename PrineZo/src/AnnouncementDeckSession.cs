using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
    /// <summary>
    /// One working copy of one deck, with every change applied to the copy rather than to the file the rest of the app reads.
    /// </summary>
    public sealed class AnnouncementDeckSession : IDisposable
    {
        private readonly List<byte[]> _pages;
        private readonly bool _temp;
        private bool _disposed;

        private AnnouncementDeckSession(string sourcePowerPoint, string sourcePdf, string workingPowerPoint, List<byte[]> pages, string renderer, bool approximate, bool temp)
        {
            SourcePowerPoint = sourcePowerPoint;
            SourcePdf = sourcePdf;
            WorkingPowerPoint = workingPowerPoint;
            _pages = pages;
            Renderer = renderer;
            Approximate = approximate;
            _temp = temp;
            // Editing needs both a working copy and at least one page. A deck opened from a PDF
            // alone can be viewed but not changed.
            CanEdit = workingPowerPoint.Length > 0 && pages.Count > 0;
        }

        public string SourcePowerPoint { get; }
        public string SourcePdf { get; private set; }
        public string WorkingPowerPoint { get; }
        public string Renderer { get; private set; }
        public bool Approximate { get; private set; }
        public bool CanEdit { get; }
        public bool Dirty { get; private set; }
        public int Index { get; private set; }
        public int Count => _pages.Count;
        /// <summary>
        /// This throws when there are no pages. TryOpen and Open only return sessions with at least
        /// one page.
        /// </summary>
        public byte[] CurrentPage => _pages[Index];

        /// <summary>
        /// The newest deck in the folder, turned into pictures and kept as an editable copy.
        /// False when there is nothing to open, so the form can say so instead of showing a blank page.
        /// </summary>
        public static bool TryOpen(string folder, out AnnouncementDeckSession session, out string notice)
        {
            session = null;
            notice = string.Empty;
            var file = AnnouncementDeckCatalog.Newest(folder);
            if (file == null)
                return false;
            try
            {
                session = Open(file);
                // A deck with no slides returns false, but the session is still handed back to the
                // caller.
                return session.Count > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The latest announcements deck could not be opened. PowerPoint: " + file.PowerPointPath + " PDF: " + file.PdfPath, ex);
                notice = Strings.Get("Preview_DeckOpenFailed");
                session = null;
                return false;
            }
        }

        /// <summary>
        /// A two-slide deck that can be saved back to a real PowerPoint file in a temporary folder.
        /// </summary>
        public static AnnouncementDeckSession Sample()
        {
            var folder = Path.Combine(Path.GetTempPath(), "LorleVel-announcement-sample-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var powerPoint = Path.Combine(folder, "Announcements sample.pptx");
            SlideDeckExport.WritePptx(new OneOffDeck
            {
                Name = "Announcements",
                Slides = new List<OneOffSlide>
                {
                    new OneOffSlide { Title = "Welcome", Body = "Sunday worship" },
                    new OneOffSlide { Title = "Fellowship supper", Body = "Saturday at 6:00 PM" }
                }
            }, powerPoint);
            var pages = AnnouncementDeckRenderer.RenderPowerPoint(powerPoint);
            // The sample's source and working files are the same file. Save then skips the backup
            // and copy and only writes the PDF.
            return new AnnouncementDeckSession(powerPoint, string.Empty, powerPoint, pages, AnnouncementDeckRenderer.PictureName, false, true);
        }

        /// <summary>Moves one slide back or forward. Returns false at the ends.</summary>
        public bool Move(int delta)
        {
            var next = Index + delta;
            if (next < 0 || next >= _pages.Count)
                return false;
            Index = next;
            return true;
        }

        /// <summary>Removes the current slide. The deck always keeps one slide, so a deck cannot be emptied and saved.</summary>
        public bool DeleteCurrent()
        {
            // The deck always keeps at least one slide. The file is changed first, and the page
            // list only after the file changed.
            if (!CanEdit || _pages.Count <= 1)
                return false;
            if (!AnnouncementDeckEditor.Delete(WorkingPowerPoint, Index))
                return false;
            _pages.RemoveAt(Index);
            // After deleting the last slide the index moves back, so it stays in range.
            if (Index >= _pages.Count)
                Index = _pages.Count - 1;
            Dirty = true;
            return true;
        }

        /// <summary>Copies the current slide right after itself.</summary>
        public void DuplicateCurrent()
        {
            RequireEdit();
            AnnouncementDeckEditor.Duplicate(WorkingPowerPoint, Index);
            // The page bytes are copied, so the two slides do not share one array.
            _pages.Insert(Index + 1, _pages[Index].ToArray());
            Index++;
            Dirty = true;
        }

        /// <summary>Adds a new slide with one picture filling it, right after the current slide.</summary>
        public void InsertPicture(byte[] image)
        {
            RequireEdit();
            AnnouncementDeckEditor.InsertPicture(WorkingPowerPoint, Index, image);
            // The new page is drawn from the picture straight away rather than read back from the
            // file, so the preview matches what was inserted.
            _pages.Insert(Index + 1, AnnouncementDeckPictures.Cover(image, AnnouncementDeckRenderer.PageWidth, AnnouncementDeckRenderer.PageHeight));
            Index++;
            Dirty = true;
        }

        /// <summary>Copies one slide in from another deck, right after the current slide.</summary>
        public void InsertFrom(string sourcePath, int sourceIndex)
        {
            RequireEdit();
            AnnouncementDeckEditor.InsertFrom(sourcePath, sourceIndex, WorkingPowerPoint, Index);
            var image = AnnouncementDeckRenderer.RenderSlide(sourcePath, sourceIndex);
            _pages.Insert(Index + 1, image);
            Index++;
            Dirty = true;
        }

        /// <summary>Puts a picture behind the slide's own content, so the change is seen and saved together.</summary>
        public void SetBackground(byte[] image)
        {
            RequireEdit();
            AnnouncementDeckEditor.SetBackground(WorkingPowerPoint, Index, image);
            // The preview shows the background with the slide's own words on top, so the page
            // that Save writes into the PDF keeps the slide's content.
            _pages[Index] = BackgroundPage(image, _pages[Index], WorkingPowerPoint, Index);
            Dirty = true;
        }

        /// <summary>
        /// Saves the PowerPoint and writes a new PDF beside it, keeping the file name, after backing up the old two.
        /// Returns the paths of the backups.
        /// </summary>
        public IReadOnlyList<string> Save()
        {
            RequireEdit();
            if (SourcePowerPoint.Length == 0)
                throw new InvalidOperationException("This deck has no PowerPoint file to save.");
            var written = new List<string>();
            // The backups are taken before anything is overwritten. The source PowerPoint is
            // backed up only when it is a different file from the working copy.
            if (File.Exists(SourcePowerPoint) && !string.Equals(SourcePowerPoint, WorkingPowerPoint, StringComparison.OrdinalIgnoreCase))
                written.Add(AnnouncementDeckCatalog.Backup(SourcePowerPoint));
            if (SourcePdf.Length > 0 && File.Exists(SourcePdf))
                written.Add(AnnouncementDeckCatalog.Backup(SourcePdf));
            var folder = Path.GetDirectoryName(SourcePowerPoint);
            if (!string.IsNullOrWhiteSpace(folder))
                Directory.CreateDirectory(folder);
            if (!string.Equals(SourcePowerPoint, WorkingPowerPoint, StringComparison.OrdinalIgnoreCase))
                File.Copy(WorkingPowerPoint, SourcePowerPoint, true);
            var pdf = AnnouncementPdfNames.Intended(SourcePowerPoint);
            // The PDF is built from the preview pictures, one page per slide, so built-from-parts
            // pages go into it as they look on screen.
            WritePagePdf(pdf, _pages);
            SourcePdf = pdf;
            // Reading the new PDF back gives every page the PDF look. When the count differs, the
            // old pages stay.
            RefreshFromSavedPdf(pdf);
            Dirty = false;
            return written;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            if (!_temp || WorkingPowerPoint.Length == 0)
                return;
            try
            {
                if (File.Exists(WorkingPowerPoint))
                    File.Delete(WorkingPowerPoint);
                var folder = Path.GetDirectoryName(WorkingPowerPoint);
                // Only a folder whose name carries the sample prefix is removed. The announcements
                // working copy sits straight in the temp folder, so only that file is deleted.
                if (!string.IsNullOrWhiteSpace(folder) && folder.Contains("LorleVel-announcement-sample-", StringComparison.Ordinal) && Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("A temporary announcements deck could not be deleted. " + WorkingPowerPoint, ex); }
        }

        /// <summary>
        /// The new background covering the page, with the slide's words drawn over it. A slide with
        /// pictures and no words keeps its page, since its pictures sit in front of the background.
        /// </summary>
        private static byte[] BackgroundPage(byte[] image, byte[] page, string powerPointPath, int index)
        {
            string text;
            bool pictures;
            using (var presentation = DocumentFormat.OpenXml.Packaging.PresentationDocument.Open(powerPointPath, false))
            {
                var slide = AnnouncementDeckEditor.Slide(presentation, index).Slide;
                text = string.Join(Environment.NewLine, slide
                    .Descendants<DocumentFormat.OpenXml.Drawing.Text>()
                    .Select(node => node.Text?.Trim() ?? string.Empty)
                    .Where(value => value.Length > 0));
                pictures = slide.Descendants<DocumentFormat.OpenXml.Presentation.Picture>().Any();
            }
            if (text.Length == 0 && pictures)
                return page;
            var cover = AnnouncementDeckPictures.Cover(image, AnnouncementDeckRenderer.PageWidth, AnnouncementDeckRenderer.PageHeight);
            if (text.Length == 0)
                return cover;
            using var source = new MemoryStream(cover, writable: false);
            using var drawn = new System.Drawing.Bitmap(source);
            using (var graphics = System.Drawing.Graphics.FromImage(drawn))
            using (var font = new System.Drawing.Font("Segoe UI", 28, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point))
            using (var shadow = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(160, 0, 0, 0)))
            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
            {
                // The same inset as a text card; a dark copy two pixels down keeps the words
                // readable on a light picture.
                graphics.DrawString(text, font, shadow, new System.Drawing.RectangleF(50, 50, drawn.Width - 96, drawn.Height - 96));
                graphics.DrawString(text, font, brush, new System.Drawing.RectangleF(48, 48, drawn.Width - 96, drawn.Height - 96));
            }
            return AnnouncementDeckPictures.Png(drawn);
        }

        /// <summary>Writes one picture per slide, full width, in the order given.</summary>
        public static void WritePagePdf(string path, IReadOnlyList<byte[]> pages)
        {
            if (pages == null || pages.Count == 0)
                throw new InvalidOperationException("There is no slide to write.");
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrWhiteSpace(folder))
                Directory.CreateDirectory(folder);
            QuestPDF.Settings.License = LicenseType.Community;
            // 960x540 points is 16:9, the same shape as the 1280x720 page pictures.
            const float pointWidth = 960;
            const float pointHeight = 540;
            Document.Create(container =>
            {
                foreach (var png in pages)
                    container.Page(page =>
                    {
                        page.Size(pointWidth, pointHeight, Unit.Point);
                        page.Margin(0, Unit.Point);
                        page.Content().Image(png).FitArea();
                    });
            }).GeneratePdf(path);
        }

        private static AnnouncementDeckSession Open(AnnouncementDeckFile file)
        {
            var render = AnnouncementDeckRenderer.Render(file);
            if (render.Pages.Count == 0)
                throw new InvalidDataException("The deck has no slides.");
            var working = string.Empty;
            var temp = false;
            if (file.PowerPointPath.Length > 0 && File.Exists(file.PowerPointPath))
            {
                // Every edit goes to a copy in the temp folder, so the deck the rest of the app
                // reads is untouched until Save.
                working = Path.Combine(Path.GetTempPath(), "LorleVel-announcements-" + Guid.NewGuid().ToString("N") + ".pptx");
                File.Copy(file.PowerPointPath, working, true);
                temp = true;
                var count = AnnouncementDeckEditor.Count(working);
                // The count is checked again against the working copy. On a mismatch, every page
                // is redrawn from the PowerPoint, so slide n and page n always match.
                if (count != render.Pages.Count)
                {
                    render = new AnnouncementDeckRender(AnnouncementDeckRenderer.RenderPowerPoint(working), AnnouncementDeckRenderer.PictureName, true);
                    SimpleFileLogger.LogWarning("The PDF page count did not match the PowerPoint, so the slides are drawn from the PowerPoint file. " + file.PowerPointPath, null);
                }
            }
            return new AnnouncementDeckSession(file.PowerPointPath, file.PdfPath, working, render.Pages.ToList(), render.Renderer, render.Approximate, temp);
        }

        private void RefreshFromSavedPdf(string pdf)
        {
            try
            {
                var pages = AnnouncementDeckRenderer.RenderPdf(pdf, AnnouncementDeckRenderer.PageWidth, AnnouncementDeckRenderer.PageHeight);
                if (pages.Count != _pages.Count)
                {
                    SimpleFileLogger.LogWarning("The saved announcements PDF has " + pages.Count.ToString(CultureInfo.InvariantCulture) + " pages and the deck has " + _pages.Count.ToString(CultureInfo.InvariantCulture) + " slides. The pages already on screen stay. " + pdf, null);
                    return;
                }
                _pages.Clear();
                _pages.AddRange(pages);
                Renderer = AnnouncementDeckRenderer.PdfiumName;
                Approximate = false;
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The saved announcements PDF could not be drawn again. The pages already on screen stay. " + pdf, ex); }
        }

        private void RequireEdit()
        {
            if (!CanEdit || WorkingPowerPoint.Length == 0 || !File.Exists(WorkingPowerPoint))
                throw new InvalidOperationException("This deck cannot be changed because the PowerPoint file is missing.");
        }
    }
}
