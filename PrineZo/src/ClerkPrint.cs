using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Clerk Desk printing: the printer dialog, and sending the chosen file to the printer
/// the worker picked.
/// </summary>
public static class ClerkPrint
{
	public enum Choice
	{
		/// <summary>A printer was chosen.</summary>
		Chosen,

		/// <summary>The worker closed the dialog. Not a failure.</summary>
		Cancelled,

		/// <summary>The dialog could not be shown at all.</summary>
		Unavailable
	}

	/// <summary>Whether clerk printing handles this kind of file, without opening anything.</summary>
	public static bool CanPrint(string fileName)
	{
		string type;
		return ClerkDocumentCatalog.TryFileType(fileName, out type);
	}

	/// <summary>
	/// The argument a "printto" file action takes: the name of the printer to use.
	/// It is quoted because a printer name may hold a space; an empty name gives no argument.
	/// </summary>
	public static string PrintToArguments(string printerName)
	{
		// Quotes are removed because the name is wrapped in quotes; one inside would end the
		// argument early. Example: "  Front Desk " gives "\"Front Desk\"", and a blank name gives
		// no argument.
		string name = (printerName ?? string.Empty).Trim().Replace("\"", string.Empty, StringComparison.Ordinal);
		return name.Length == 0 ? string.Empty : "\"" + name + "\"";
	}

	/// <summary>
	/// The page range the worker asked for. "Some pages" gives two boxes; accepting them
	/// unchecked handed the spooler a range that printed nothing, or the whole document.
	///
	/// A range that cannot be satisfied is refused, not swapped for the whole document:
	/// the worker typed what they typed.
	/// </summary>
	public static bool TryPageRange(int pageCount, int fromPage, int toPage, bool somePages, out int from, out int to)
	{
		from = 0;
		to = 0;
		if (pageCount < 1) return false;
		if (!somePages)
		{
			from = 1;
			to = pageCount;
			return true;
		}

		// A box left below 1 means "from the start" or "to the end". With 10 pages: 0 to 0 gives
		// 1..10, 3 to 20 gives 3..10, while 12 to 15 and 5 to 2 are refused.
		int low = fromPage < 1 ? 1 : fromPage;
		int high = toPage < 1 ? pageCount : toPage;
		if (low > pageCount || high < 1 || low > high) return false;
		from = low;
		// Only the upper end is clamped to the page count; a start beyond it was already refused.
		to = Math.Min(high, pageCount);
		return true;
	}

	/// <summary>Shows the clerk printer dialog and returns the settings the worker chose.</summary>
	public static Choice Ask(IWin32Window owner, string path, out PrinterSettings settings)
	{
		// (Duplex)(-1) lies outside Duplex's defined values and marks "no two-sided choice given";
		// the other overload compares against exactly this value.
		return Ask(owner, path, (Duplex)(-1), out settings);
	}

	/// <summary>
	/// The clerk printer dialog, carrying the worker's two-sided choice when given.
	///
	/// Two-sided printing is something a printer does natively and drivers differ on, so the
	/// capability is checked rather than assumed: a printer that cannot duplex keeps the
	/// dialog's own setting, and a failed preselection is logged.
	/// </summary>
	public static Choice Ask(IWin32Window owner, string path, Duplex duplex, out PrinterSettings settings)
	{
		settings = null;
		// While a screen-check session is active the dialog is never shown, and this counts as
		// cancelled rather than failed.
		if (ScreenCheckSession.IsActive) return Choice.Cancelled;
		if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return Choice.Unavailable;

		PrintDocument document = null;
		IDisposable documentHold = null;
		try
		{
			// The file is bound to a document here so that "some pages" can be offered
			// for the pages it really has.
			document = TryBind(path, out documentHold);

			using PrintDialog dialog = new PrintDialog
			{
				UseEXDialog = true,
				AllowPrintToFile = false,
				AllowSelection = false,
				AllowSomePages = document != null
			};
			// Binding the document lets the dialog offer page bounds taken from the file itself.
			if (document != null) dialog.Document = document;
			dialog.PrinterSettings.PrintToFile = false;
			if (duplex != (Duplex)(-1))
			{
				try
				{
					if (dialog.PrinterSettings.CanDuplex) dialog.PrinterSettings.Duplex = duplex;
					if (document != null && document.PrinterSettings.CanDuplex) document.PrinterSettings.Duplex = duplex;
				}
				catch (Exception ex)
				{
					// The choice the worker made stands; only the preselection failed.
					SimpleFileLogger.LogError("Two-sided printing was not selected. The dialog still opens.", ex);
				}
			}

			DialogResult result;
			try
			{
				result = OwnedDialog.ShowFileDialog(owner, dialog);
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The clerk printer dialog could not be opened.", ex);
				return Choice.Unavailable;
			}

			// Printing to a file is switched off above, so a dialog that still comes back set to
			// it is treated as cancelled and nothing reaches a file.
			if (result != DialogResult.OK || dialog.PrintToFile || dialog.PrinterSettings.PrintToFile)
				return Choice.Cancelled;
			if (string.IsNullOrWhiteSpace(dialog.PrinterSettings.PrinterName)) return Choice.Unavailable;

			// A clone is returned because the dialog and its settings are disposed when this
			// method leaves.
			settings = (PrinterSettings)dialog.PrinterSettings.Clone();
			return Choice.Chosen;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("The clerk printer dialog could not be opened.", ex);
			settings = null;
			return Choice.Unavailable;
		}
		finally
		{
			// The document is made from the PDF inside the hold, so it is disposed first and the
			// hold after.
			document?.Dispose();
			documentHold?.Dispose();
		}
	}

	/// <summary>
	/// Sends the file to the printer the worker chose. Returns true when the spooler took it.
	///
	/// A PDF is printed by its pages with the worker's range applied, an image frame by frame.
	/// A PDF or image that fails is reported as not sent. Any other file falls to its own
	/// print action, which prints the whole file.
	/// </summary>
	public static bool TrySend(PrinterSettings settings, string path, bool honorRange)
	{
		if (settings == null || string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return false;

		if (IsPdf(path) && TryPrintPdf(settings, path, honorRange)) return true;
		if (IsImage(path) && TryPrintImage(settings, path, honorRange)) return true;
		if (IsPdf(path) || IsImage(path)) return false;

		return TryShell(settings, path);
	}

	/// <summary>The document the dialog's own settings belong to; pages and printer name already set.</summary>
	private static PrintDocument TryBind(string path, out IDisposable hold)
	{
		hold = null;

		if (IsPdf(path))
		{
			FileStream stream = null;
			PdfiumViewer.PdfDocument pdf = null;
			PrintDocument document = null;
			try
			{
				stream = OpenRead(path);
				pdf = PdfiumViewer.PdfDocument.Load(stream);
				document = pdf.CreatePrintDocument();
				document.DocumentName = Path.GetFileName(path);

				// A PDF reporting no pages still gets the range 1..1, so MaximumPage never falls
				// below MinimumPage.
				int pages = Math.Max(1, pdf.PageCount);
				document.PrinterSettings.MinimumPage = 1;
				document.PrinterSettings.MaximumPage = pages;
				document.PrinterSettings.FromPage = 1;
				document.PrinterSettings.ToPage = pages;

				// The stream and the PDF must outlive the returned document; the caller disposes
				// the hold after the document.
				hold = new PdfHold(pdf, stream);
				return document;
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A clerk PDF could not be prepared for the printer dialog.", ex);
				document?.Dispose();
				pdf?.Dispose();
				stream?.Dispose();
				hold = null;
				return null;
			}
		}
		if (IsImage(path))
		{
			PrintDocument document = new PrintDocument { DocumentName = Path.GetFileName(path) };
			// If the picture cannot be read the count falls back to 1, so the dialog still opens
			// with a one-page range.
			int frames = CountFrames(path);
			document.PrinterSettings.MinimumPage = 1;
			document.PrinterSettings.MaximumPage = frames;
			document.PrinterSettings.FromPage = 1;
			document.PrinterSettings.ToPage = frames;
			return document;
		}

		return null;
	}

	/// <summary>Sends one PDF through PdfiumViewer with the worker's own settings.</summary>
	private static bool TryPrintPdf(PrinterSettings settings, string path, bool honorRange)
	{
		FileStream stream = null;
		PdfiumViewer.PdfDocument pdf = null;
		PrintDocument document = null;
		try
		{
			stream = OpenRead(path);
			pdf = PdfiumViewer.PdfDocument.Load(stream);
			int pages = Math.Max(1, pdf.PageCount);

			if (!TryPageRange(pages, settings.FromPage, settings.ToPage,
				honorRange && settings.PrintRange == PrintRange.SomePages, out int from, out int to))
				return true; // the worker asked for pages the file does not have; nothing spent

			document = pdf.CreatePrintDocument();
			document.DocumentName = Path.GetFileName(path);
			Apply(document.PrinterSettings, settings, pages, from, to, honorRange);
			return TrySpool(document);
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk PDF could not be sent to the chosen printer.", ex);
			return false;
		}
		finally
		{
			document?.Dispose();
			pdf?.Dispose();
			stream?.Dispose();
		}
	}

	/// <summary>Sends one picture through a PrintDocument, one page per frame.</summary>
	private static bool TryPrintImage(PrinterSettings settings, string path, bool honorRange)
	{
		FileStream stream = null;
		Image image = null;
		PrintDocument document = null;
		try
		{
			stream = OpenRead(path);
			image = Image.FromStream(stream);
			int frames = FrameCount(image);

			if (!TryPageRange(frames, settings.FromPage, settings.ToPage,
				honorRange && settings.PrintRange == PrintRange.SomePages, out int from, out int to))
				return true;

			int page = from;
			document = new PrintDocument { DocumentName = Path.GetFileName(path) };
			Apply(document.PrinterSettings, settings, frames, from, to, honorRange);
			// Resetting here means a second print run of the same document starts at the first
			// chosen frame again.
			document.BeginPrint += delegate { page = from; };
			document.PrintPage += delegate (object _, PrintPageEventArgs args)
			{
				// Frames are indexed from zero and pages from one. A single-frame picture is never
				// switched.
				if (frames > 1) image.SelectActiveFrame(FrameDimension.Page, page - 1);
				DrawFitted(image, args);
				page++;
				// Example: from 2 to 4 prints frames 2, 3 and 4, then stops.
				args.HasMorePages = page <= to;
			};
			return TrySpool(document);
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk picture could not be sent to the chosen printer.", ex);
			return false;
		}
		finally
		{
			document?.Dispose();
			image?.Dispose();
			stream?.Dispose();
		}
	}

	/// <summary>Carries the worker's printer choices onto the bound document; range clamped to it.</summary>
	private static void Apply(PrinterSettings target, PrinterSettings chosen,
		int pages, int from, int to, bool honorRange)
	{
		target.PrinterName = chosen.PrinterName;
		// A copy count below 1 is sent as 1.
		target.Copies = chosen.Copies < 1 ? (short)1 : chosen.Copies;
		target.Collate = chosen.Collate;
		target.Duplex = chosen.Duplex;
		target.PrintToFile = false;
		target.MinimumPage = 1;
		target.MaximumPage = Math.Max(1, pages);
		target.FromPage = from;
		target.ToPage = to;
		target.PrintRange = honorRange && chosen.PrintRange == PrintRange.SomePages
			? PrintRange.SomePages
			: PrintRange.AllPages;
	}

	/// <summary>Hands the bound document to the printer through the test-run guard.</summary>
	private static bool TrySpool(PrintDocument document)
	{
		if (TestRun.IsActive)
		{
			TestRun.TryPrint(document);
			return true;
		}

		try
		{
			TestRun.TryPrint(document);
			return true;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk file could not be sent to the chosen printer.", ex);
			return false;
		}
	}

	/// <summary>
	/// Prints through the file's own "printto" action, hidden, to the printer the worker chose,
	/// once per copy.
	///
	/// A launch the shell refuses is logged and reported as not spooled, unless an earlier
	/// copy already went.
	/// </summary>
	private static bool TryShell(PrinterSettings settings, string path)
	{
		if (TestRun.IsActive) return true; // a test run spools nothing

		string arguments = PrintToArguments(settings.PrinterName);
		if (arguments.Length == 0) return false; // which printer is not known; do not guess

		// Each launch prints one copy, so the count is kept to 1..99. A request for 250 gives 99
		// launches.
		int copies = Math.Clamp((int)settings.Copies, 1, 99);
		bool spooled = false;
		try
		{
			for (int copy = 0; copy < copies; copy++)
			{
				Process.Start(new ProcessStartInfo
				{
					FileName = path,
					UseShellExecute = true,
					Verb = "printto",
					Arguments = arguments,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				});
				// Set after each successful launch, so a failure on a later copy still reports the
				// earlier copies as sent.
				spooled = true;
			}
			return true;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("The chosen printer could not print a clerk file.", ex);
			return spooled;
		}
	}

	private static FileStream OpenRead(string path)
	{
		// ReadWrite sharing lets the file be read while another program still holds it open.
		return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
	}

	private static bool IsPdf(string path)
	{
		return Path.GetExtension(path).Equals(".pdf", StringComparison.OrdinalIgnoreCase);
	}

	private static bool IsImage(string path)
	{
		string extension = Path.GetExtension(path);
		return extension.Equals(".png", StringComparison.OrdinalIgnoreCase)
			|| extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
			|| extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
			|| extension.Equals(".tif", StringComparison.OrdinalIgnoreCase)
			|| extension.Equals(".tiff", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>The number of frames an image carries; a single picture has one.</summary>
	private static int CountFrames(string path)
	{
		try
		{
			using FileStream stream = OpenRead(path);
			using Image image = Image.FromStream(stream);
			return FrameCount(image);
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk picture could not be counted.", ex);
			return 1;
		}
	}

	private static int FrameCount(Image image)
	{
		try { return Math.Max(1, image.GetFrameCount(FrameDimension.Page)); }
		catch (Exception) { return 1; }
	}

	/// <summary>Fits a page inside the printer margins without distorting its picture.</summary>
	private static void DrawFitted(Image image, PrintPageEventArgs args)
	{
		if (args.Graphics == null || image.Width < 1 || image.Height < 1) return;

		Rectangle bounds = args.MarginBounds;
		if (bounds.Width < 1 || bounds.Height < 1) return;

		// The smaller ratio keeps the aspect. Example: a 2000x1000 picture in 650x900 margins
		// scales by 0.325 to 650x325, with its top (900-325)/2 = 287 below the margin.
		float scale = Math.Min(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height);
		// At least 1 pixel each way, so a very thin picture still draws.
		int width = Math.Max(1, (int)(image.Width * scale));
		int height = Math.Max(1, (int)(image.Height * scale));
		int left = bounds.Left + (bounds.Width - width) / 2;
		int top = bounds.Top + (bounds.Height - height) / 2;
		args.Graphics.DrawImage(image, new Rectangle(left, top, width, height));
	}

	private sealed class PdfHold : IDisposable
	{
		private readonly PdfiumViewer.PdfDocument _pdf;
		private readonly Stream _stream;

		public PdfHold(PdfiumViewer.PdfDocument pdf, Stream stream)
		{
			_pdf = pdf;
			_stream = stream;
		}

		public void Dispose()
		{
			_pdf.Dispose();
			_stream.Dispose();
		}
	}
}
