using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using PdfiumViewer;
using QuestPDF.Fluent;
using Color = System.Drawing.Color;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo {
	/// <summary>Turns only the documents we can render into files we can safely watermark for viewers.</summary>
	public static class RestrictedDocumentFiles {
		/// <summary>
		/// Matches any angle-bracket tag, so markup can be stripped from document XML.
		/// </summary>
		static readonly Regex XmlTag = new(@"<[^>]+>", RegexOptions.Compiled);

		/// <summary>
		/// Either test is enough: "report.PDF" with no mime type, or "application/pdf" under any
		/// name.
		/// </summary>
		public static bool IsPdf(string fileName, string mime) => (mime ?? string.Empty).Contains("pdf", StringComparison.OrdinalIgnoreCase) ||
			Path.GetExtension(fileName ?? string.Empty).Equals(".pdf", StringComparison.OrdinalIgnoreCase);

		/// <summary>Only PDFs use the PDF renderer. Other known types are plain text, including DOCX content.</summary>
		public static string PreviewText(string fileName, string mime, byte[] data) {
			// Empty data returns before any type check, and PDFs yield no text here.
			if (data == null || data.Length == 0 || IsPdf(fileName, mime)) return string.Empty;
			var extension = Path.GetExtension(fileName ?? string.Empty);
			// DOCX is chosen by extension only, whatever the mime type says.
			if (extension.Equals(".docx", StringComparison.OrdinalIgnoreCase)) return TrimPreview(ReadDocx(data));
			if (extension.Equals(".txt", StringComparison.OrdinalIgnoreCase) || extension.Equals(".csv", StringComparison.OrdinalIgnoreCase) ||
				(mime ?? string.Empty).StartsWith("text/", StringComparison.OrdinalIgnoreCase)) return TrimPreview(Encoding.UTF8.GetString(data));
			return string.Empty; // Unknown binaries stay blocked rather than risking an empty or mislabeled render.
		}

		/// <summary>
		/// On success the caller owns image and must dispose it, and pageCount holds the document's
		/// total pages.
		/// </summary>
		public static bool TryRender(byte[] pdf, int pageIndex, string watermark, out Bitmap image, out int pageCount) {
			image = null;
			pageCount = 0;
			if (pdf == null || pdf.Length == 0) return false;
			try {
				using var stream = new MemoryStream(pdf.ToArray());
				using var document = PdfDocument.Load(stream);
				pageCount = document.PageCount;
				if (pageCount <= 0) return false;
				// For example, page 9 of a 3-page file shows page index 2, and -1 shows index 0.
				var index = Math.Clamp(pageIndex, 0, pageCount - 1);
				// Draws an 850 by 1100 pixel page at 96 dpi, annotations included.
				using var rendered = document.Render(index, 850, 1100, 96f, 96f, PdfRenderFlags.Annotations);
				// Copied so the image outlives the rendered page and document disposed at the end
				// of the try.
				var bitmap = new Bitmap(rendered);
				if (!string.IsNullOrWhiteSpace(watermark)) PaintWatermark(bitmap, watermark.Trim());
				image = bitmap;
				return true;
			} catch (Exception ex) {
				SimpleFileLogger.WriteWarning("Could not draw a restricted document page. " + ex.GetType().Name + ": " + ex.Message);
				// On failure every output is reset to its empty value.
				image?.Dispose();
				image = null;
				pageCount = 0;
				return false;
			}
		}

		public static byte[] SamplePage(string title, string body) {
			// Set before each generation so QuestPDF will build the document.
			QuestPDF.Settings.License = LicenseType.Community;
			return Document.Create(container => {
				container.Page(page => {
					page.Size(PageSizes.Letter);
					page.Margin(48);
					page.Content().Column(column => {
						column.Item().Text(title ?? string.Empty).FontSize(22).Bold();
						column.Item().PaddingTop(16).Text(body ?? string.Empty).FontSize(14);
					});
				});
			}).GeneratePdf();
		}

		/// <summary>Burns a line through every page so an exported copy still names who it came from.</summary>
		public static bool TryStamp(byte[] pdf, string line, out byte[] stamped) {
			// Returns false with empty output on blank input, zero or more than 50 pages, any
			// failure, or an empty result.
			stamped = Array.Empty<byte>();
			if (pdf == null || pdf.Length == 0 || string.IsNullOrWhiteSpace(line)) return false;
			var pages = new System.Collections.Generic.List<byte[]>();
			try {
				using (var stream = new MemoryStream(pdf.ToArray()))
				using (var document = PdfDocument.Load(stream)) {
					if (document.PageCount <= 0 || document.PageCount > 50) return false;
					// Each page is rasterized as TryRender does, so the stamped PDF holds page
					// images rather than the original text.
					for (var index = 0; index < document.PageCount; index++) {
						using var rendered = document.Render(index, 850, 1100, 96f, 96f, PdfRenderFlags.Annotations);
						using var drawing = new Bitmap(rendered);
						PaintWatermark(drawing, line.Trim());
						using var png = new MemoryStream();
						drawing.Save(png, ImageFormat.Png);
						pages.Add(png.ToArray());
					}
				}
				QuestPDF.Settings.License = LicenseType.Community;
				stamped = Document.Create(container => {
					foreach (var png in pages) {
						// Each PNG fills a Letter page with no margin, scaled to fit.
						container.Page(page => {
							page.Size(PageSizes.Letter);
							page.Margin(0);
							page.Content().Image(png).FitArea();
						});
					}
				}).GeneratePdf();
				return stamped.Length > 0;
			} catch (Exception ex) {
				SimpleFileLogger.LogError("Error stamping a restricted document", ex);
				stamped = Array.Empty<byte>();
				return false;
			}
		}

		/// <summary>Diagonal, transparent line across the center.</summary>
		public static void PaintWatermark(Bitmap bitmap, string line) {
			using var graphics = Graphics.FromImage(bitmap);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using var font = new Font("Segoe UI", 28, FontStyle.Bold, GraphicsUnit.Point);
			// Alpha 90 of 255 keeps the line translucent over the page.
			using var brush = new SolidBrush(Color.FromArgb(90, 30, 64, 120));
			var state = graphics.Save();
			// Moves the origin to the centre and turns it by -32 degrees; offsetting by half the
			// measured size centres the line there.
			graphics.TranslateTransform(bitmap.Width / 2f, bitmap.Height / 2f);
			graphics.RotateTransform(-32);
			var size = graphics.MeasureString(line, font);
			graphics.DrawString(line, font, brush, -size.Width / 2, -size.Height / 2);
			// Returns the graphics to its saved transform.
			graphics.Restore(state);
		}

		/// <summary>
		/// Paragraph ends become newlines before tags are stripped, and entities are decoded last.
		/// For example, "&lt;w:p&gt;&lt;w:t&gt;A &amp;amp; B&lt;/w:t&gt;&lt;/w:p&gt;" gives "A
		/// &amp; B" and a newline.
		/// </summary>
		static string ReadDocx(byte[] data) {
			try {
				using var stream = new MemoryStream(data.ToArray());
				using var archive = new ZipArchive(stream, ZipArchiveMode.Read, false);
				var entry = archive.GetEntry("word/document.xml");
				if (entry == null) return string.Empty;
				using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
				var xml = reader.ReadToEnd().Replace("</w:p>", "\n", StringComparison.Ordinal);
				var text = XmlTag.Replace(xml, string.Empty);
				return WebUtility.HtmlDecode(text);
			} catch (Exception ex) {
				SimpleFileLogger.LogError("Error reading a restricted Word document", ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Trims first, then keeps at most the first 20000 characters.
		/// </summary>
		static string TrimPreview(string text) {
			var trimmed = (text ?? string.Empty).Trim();
			return trimmed.Length > 20000 ? trimmed.Substring(0, 20000) : trimmed;
		}
	}
}
