/*
 * Turns a list of file paths into one flat list of scanned pages, each holding the page's
 * extracted text and a JPEG rendering of it. Open checks each path and sends a PDF straight to
 * OpenPdf. OpenZip unpacks each PDF entry of a zip into a fresh temporary folder and passes it to
 * OpenPdf under the entry's own name. All three methods add to the list the caller receives, so
 * pages come out in path order and, within a file, in page order. Errors are logged and skipped,
 * not thrown.
 */
using System.Drawing;
using System.IO.Compression;
using PdfiumViewer;

namespace PrineZo
{
    /// <summary>
    /// Reads scanned walk sheets off disk, page by page, keeping each page's text and a picture of it.
    /// </summary>
    public static class CanvassScanFiles
    {
        /// <summary>
        /// Each path may be a PDF or a zip of PDFs. A missing file, or one of any other kind, is logged and skipped.
        /// </summary>
        public static System.Collections.Generic.List<CanvassScanPage> Open(System.Collections.Generic.IReadOnlyList<string> paths)
        {
            // The list exists before the null check, so a null input still returns an empty list
            // rather than null.
            System.Collections.Generic.List<CanvassScanPage> pages = new System.Collections.Generic.List<CanvassScanPage>();
            if (paths == null)
            {
                return pages;
            }

            foreach (string raw in paths)
            {
                // A blank or nonexistent path is logged, with an empty string in place of null,
                // and does not stop the loop.
                if (string.IsNullOrWhiteSpace(raw) || !System.IO.File.Exists(raw))
                {
                    SimpleFileLogger.LogWarning("A scanned walk sheet file was missing. " + (raw ?? string.Empty));
                    continue;
                }

                // The kind of file is decided only by its extension, ignoring case, so
                // "SHEETS.ZIP" counts as a zip.
                if (raw.EndsWith(".zip", System.StringComparison.OrdinalIgnoreCase))
                {
                    OpenZip(raw, pages);
                }
                else if (raw.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase))
                {
                    OpenPdf(raw, System.IO.Path.GetFileName(raw), pages);
                }
                else
                {
                    SimpleFileLogger.LogWarning("This file is not a PDF or a zip. " + System.IO.Path.GetFileName(raw));
                }
            }

            return pages;
        }

        private static void OpenZip(string path, System.Collections.Generic.List<CanvassScanPage> pages)
        {
            // A new GUID in the folder name keeps two zips, or two imports, from sharing a folder.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorlevel-scan-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(path))
                {
                    foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                    {
                        string name = entry.Name ?? string.Empty;
                        // Directory entries have an empty Name, and entries that are not PDFs are
                        // passed over without a warning.
                        if (name.Length == 0 || !name.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // No name on the entry is taken from inside the zip, so an entry cannot be written outside the
                        // folder it is unpacked into.
                        string full = entry.FullName ?? string.Empty;
                        if (full.Contains("..", System.StringComparison.Ordinal))
                        {
                            SimpleFileLogger.LogWarning("A file inside the zip was skipped. " + name);
                            continue;
                        }

                        // Each extracted file gets its own GUID name, so two entries named alike
                        // in different zip folders cannot collide; the pages are still labelled
                        // with the entry's name.
                        string target = System.IO.Path.Combine(folder, System.Guid.NewGuid().ToString("N") + ".pdf");
                        entry.ExtractToFile(target);
                        OpenPdf(target, name, pages);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An error partway through ends the rest of this zip, but pages already added from
                // earlier entries stay in the list.
                SimpleFileLogger.LogWarning("A zip of walk sheets could not be opened. " + System.IO.Path.GetFileName(path), ex);
            }
            finally
            {
                try
                {
                    // The folder can go because OpenPdf has disposed each document, and the pages
                    // keep only bytes and text, not the extracted files.
                    System.IO.Directory.Delete(folder, true);
                }
                catch (System.Exception ex)
                {
                    SimpleFileLogger.LogWarning("A temporary scan folder could not be removed.", ex);
                }
            }
        }

        private static void OpenPdf(string path, string sourceName, System.Collections.Generic.List<CanvassScanPage> pages)
        {
            try
            {
                using (PdfiumViewer.PdfDocument document = PdfiumViewer.PdfDocument.Load(path))
                {
                    // Page indexes here start at zero; FilePage below adds one, so the first page
                    // is 1.
                    for (int index = 0; index < document.PageCount; index ++)
                    {
                        string text = string.Empty;
                        try
                        {
                            // A null text result becomes empty, so code that matches on Text never
                            // sees null.
                            text = document.GetPdfText(index) ?? string.Empty;
                        }
                        catch (System.Exception ex)
                        {
                            SimpleFileLogger.LogWarning("Text on a scanned walk sheet could not be read. " + sourceName, ex);
                        }

                        // The JPEG is kept because it is what is then read into the boxes that were filled in, but a page
                        // that cannot be drawn still comes through with its text, since its code may be there to match on.
                        byte[] jpeg = System.Array.Empty<byte>();
                        try
                        {
                            // Drawn at 140 dots per inch each way with annotations; an 8.5 by 11
                            // inch page comes out at 1190 by 1540 pixels.
                            using (System.Drawing.Image image = document.Render(index, 140, 140, PdfRenderFlags.Annotations))
                            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                            {
                                image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                jpeg = stream.ToArray();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            SimpleFileLogger.LogWarning("A scanned walk sheet page could not be drawn. " + sourceName, ex);
                        }

                        // A page is added even if both its text and its image failed, so both Jpeg
                        // and Text can be empty.
                        pages.Add(new CanvassScanPage { SourceName = sourceName, FilePage = index + 1, Jpeg = jpeg, Text = text });
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A PDF that fails to load adds nothing, while one that fails partway keeps the
                // pages added before the failure.
                SimpleFileLogger.LogWarning("A scanned walk sheet PDF could not be opened. " + sourceName, ex);
            }
        }
    }
}
