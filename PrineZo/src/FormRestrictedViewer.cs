/*
 * Shows one version of a restricted document in a dialog, and lets the user page, print or
 * download it only when the store allows it. On Load, OpenFile asks the store to prepare the file
 * for "view" and caches its bytes, name, MIME type and watermark flag. It then reads the
 * document's AllowPrinting flag to decide whether the print and download buttons appear. PDFs are
 * drawn one page at a time into the picture box, with an optional watermark line, while other
 * files get preview text. Print and download each ask the store again under their own action name
 * and record the action through the store's Log.
 */
namespace PrineZo;

public sealed class FormRestrictedViewer : Form
{
	private readonly IRestrictedDocumentStore _store;
	private readonly RestrictedActor _actor;
	private readonly int _documentId;
	private readonly int _version;
	private readonly PictureBox _page = new();
	private readonly TextBox _text = new();
	private readonly Label _status = new();
	private readonly PrineZo.UI.RockPillButton _print;
	private readonly PrineZo.UI.RockPillButton _download;
	/// <summary>
	/// Filled by OpenFile from the prepared "view" result; until then they stay empty, and ShowPage
	/// and PrintDocument read them later.
	/// </summary>
	private byte[] _bytes = Array.Empty<byte>();
	private string _fileName = "";
	private string _mime = "";
	private bool _watermark;
	private bool _allowPrint;
	/// <summary>
	/// Zero-based page shown; _pageCount comes from TryRender's out value and is zero until a
	/// render has run.
	/// </summary>
	private int _pageIndex;
	private int _pageCount;
	/// <summary>
	/// Set only when Log reports success.
	/// </summary>
	private bool _loggedView;

	/// <summary>
	/// The using block disposes the form as soon as OwnedDialog.Show returns.
	/// </summary>
	public static void ShowViewer(
		Form? owner,
		IRestrictedDocumentStore store,
		RestrictedActor actor,
		int documentId,
		int version)
	{
		using FormRestrictedViewer form = new(store, actor, documentId, version);
		OwnedDialog.Show(owner, form);
	}

	public static void ShowForScreenshot(
		Form? owner,
		IRestrictedDocumentStore store,
		RestrictedActor actor,
		int documentId,
		int version)
	{
		using FormRestrictedViewer form = new(store, actor, documentId, version);
		OwnedDialog.Show(owner, form);
	}

	public FormRestrictedViewer(
		IRestrictedDocumentStore store,
		RestrictedActor actor,
		int documentId,
		int version)
	{
		PrineZo.UI.LorleVelToolTips.Set(_text, "RestrictedViewer_Text_ToolTip", false);
		_store = store;
		_actor = actor;
		_documentId = documentId;
		_version = version;
		string title = RestrictedDocumentText.Get("Restricted_ViewerTitle");
		RestrictedDocumentChrome.Apply(this, title);
		KeyPreview = true;

		PrineZo.UI.RockHeaderBar header = RestrictedDocumentChrome.Header(title);
		PrineZo.UI.RockBottomBar bottombar = new()
		{
			Dock = DockStyle.Bottom,
			Height = 72
		};

		_page.Location = new Point(24, 80);
		_page.Size = new Size(700, 560);
		_page.SizeMode = PictureBoxSizeMode.Zoom;
		_page.BackColor = Color.White;
		_text.Location = new Point(740, 80);
		_text.Size = new Size(436, 520);
		_text.Multiline = true;
		_text.ReadOnly = true;
		_text.ScrollBars = ScrollBars.Vertical;
		_text.Font = new Font("Segoe UI", 12f);
		_status.Location = new Point(740, 608);
		_status.Size = new Size(436, 28);
		_status.Font = new Font("Segoe UI", 12f);

		PrineZo.UI.RockPillButton previous = BarButton("ButtonPreviousPage", "Restricted_Previous", "Restricted_ButtonPreviousPage_ToolTip", 16, false);
		previous.Click += (_, _) => ChangePage(-1);
		PrineZo.UI.RockPillButton next = BarButton("ButtonNextPage", "Restricted_Next", "Restricted_ButtonNextPage_ToolTip", 180, false);
		next.Click += (_, _) => ChangePage(1);
		// Print and download stay hidden until OpenFile learns whether the document allows
		// printing.
		_print = BarButton("ButtonPrintDocument", "Restricted_Print", "Restricted_ButtonPrintDocument_ToolTip", 344, false);
		_print.Visible = false;
		_print.Click += (_, _) => PrintDocument();
		_download = BarButton("ButtonDownloadDocument", "Restricted_Download", "Restricted_ButtonDownloadDocument_ToolTip", 544, false);
		_download.Size = new Size(220, 48);
		_download.Visible = false;
		_download.Click += (_, _) => DownloadDocument();
		PrineZo.UI.RockPillButton help = RestrictedDocumentChrome.Help((_, _) =>
			PrineZo.HelpForms.FormGeneralHelp.Show(this, title, RestrictedDocumentText.Get("Restricted_ViewerHelp"), "Media Library"));
		PrineZo.UI.RockPillButton close = RestrictedDocumentChrome.Close((_, _) => Close());
		RestrictedDocumentChrome.Place(help, close);

		bottombar.Controls.Add(previous);
		bottombar.Controls.Add(next);
		bottombar.Controls.Add(_print);
		bottombar.Controls.Add(_download);
		bottombar.Controls.Add(help);
		bottombar.Controls.Add(close);
		Controls.Add(header);
		Controls.Add(_page);
		Controls.Add(_text);
		Controls.Add(_status);
		Controls.Add(bottombar);
		// Makes Escape act like the close button.
		CancelButton = close;
		PrineZo.UI.LorleVelToolTips.Attach(this);
		PrineZo.UI.RockMnemonic.Apply(this);
		// Loading waits for Load, so a denied or failed preparation is shown in the form's own
		// status and text boxes.
		Load += (_, _) => OpenFile();
		// ShowPage disposes only the images it replaces, so the last rendered bitmap is released
		// here.
		FormClosed += (_, _) => _page.Image?.Dispose();
	}

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		// Ctrl+P is always consumed and never reaches the base handler, even when printing is not
		// allowed.
		if (keyData == (Keys.Control | Keys.P))
		{
			if (_allowPrint) PrintDocument();
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}

	private void OpenFile()
	{
		// On failure _allowPrint stays false, so print, download and Ctrl+P stay inert.
		if (!_store.TryPrepare(_actor, _documentId, _version, "view", out RestrictedFileResult? file, out string problem) || file is null)
		{
			_status.Text = RestrictedDocumentText.Problem(problem);
			_text.Text = RestrictedDocumentText.Get("Restricted_Denied");
			return;
		}
		_bytes = file.Data;
		_fileName = file.FileName;
		_mime = file.MimeType;
		_watermark = file.Watermark;
		// A null document lookup counts as no permission, because only an exact true passes.
		_allowPrint = _store.Document(_actor, _documentId)?.AllowPrinting == true;
		_print.Visible = _allowPrint;
		_download.Visible = _allowPrint;
		if (!_allowPrint)
		{
			_status.Text = RestrictedDocumentText.Get("Restricted_ViewOnly");
		}
		if (!_loggedView)
		{
			_loggedView = _store.Log(_actor, _documentId, file.Version, "view", file.FileName);
		}
		// ShowPage returns at once for non-PDF files, and the preview text below fills _text
		// instead.
		ShowPage();
		if (!RestrictedDocumentFiles.IsPdf(_fileName, _mime))
		{
			string preview = RestrictedDocumentFiles.PreviewText(_fileName, _mime, _bytes);
			// An empty preview falls back to the "not PDF" message followed by the file name.
			_text.Text = preview.Length == 0
				? RestrictedDocumentText.Get("Restricted_NotPdf") + " " + _fileName
				: preview;
		}
	}

	private void ChangePage(int delta)
	{
		// With five pages, index 4 plus 1 clamps back to 4, and index 0 minus 1 stays 0.
		if (_pageCount <= 1) return;
		_pageIndex = Math.Clamp(_pageIndex + delta, 0, _pageCount - 1);
		ShowPage();
	}

	private void ShowPage()
	{
		if (!RestrictedDocumentFiles.IsPdf(_fileName, _mime)) return;
		// The watermark line is built at render time from the actor's name and today's date.
		string? line = _watermark ? RestrictedDocumentRules.WatermarkLine(_actor.Name, DateTime.Today) : null;
		// Each render refreshes _pageCount; on failure the previous image stays and only the text
		// changes.
		if (!RestrictedDocumentFiles.TryRender(_bytes, _pageIndex, line, out Bitmap? page, out _pageCount) || page is null)
		{
			_text.Text = RestrictedDocumentText.Get("Restricted_NotPdf") + " " + _fileName;
			return;
		}
		// The new image is assigned before the old one is disposed, so the box never holds a
		// disposed image.
		Image? old = _page.Image;
		_page.Image = page;
		old?.Dispose();
		// The page number is shown one-based, and Max keeps the total at least 1; index 0 of 3
		// pages displays 1 and 3.
		_text.Text = string.Format(
			RestrictedDocumentText.Get("Restricted_Page"),
			_pageIndex + 1,
			Math.Max(_pageCount, 1));
	}

	private void PrintDocument()
	{
		if (!_allowPrint) return;
		// Printing sends the rendered page image, so a non-PDF file or a failed render is refused
		// here.
		if (_page.Image is null)
		{
			OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_NotPdf") + " " + _fileName, Text);
			return;
		}
		// A separate "print" preparation must succeed, but only its title, version and file name
		// are used.
		if (!_store.TryPrepare(_actor, _documentId, _version, "print", out RestrictedFileResult? file, out string problem) || file is null)
		{
			OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(problem), Text);
			return;
		}
		using System.Drawing.Printing.PrintDocument document = new();
		document.DocumentName = file.Title;
		// Each PrintPage call stretches the currently displayed page over the margin bounds;
		// HasMorePages is left false, so one page prints.
		document.PrintPage += (_, args) =>
		{
			Image? image = _page.Image;
			if (image is not null && args.Graphics is not null)
			{
				args.Graphics.DrawImage(image, args.MarginBounds);
			}
		};
		using PrintDialog dialog = new()
		{
			Document = document,
			UseEXDialog = true
		};
		if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
		// The print is logged after the dialog is confirmed and before printing; if logging fails,
		// nothing is printed.
		if (!_store.Log(_actor, _documentId, file.Version, "print", file.FileName))
		{
			OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_Failed"), Text);
			return;
		}
		TestRun.TryPrint(document);
	}

	private void DownloadDocument()
	{
		if (!_allowPrint) return;
		if (!_store.TryPrepare(_actor, _documentId, _version, "download", out RestrictedFileResult? file, out string problem) || file is null)
		{
			OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(problem), Text);
			return;
		}
		// The raw data is saved as is unless the result asks for a watermark and is a PDF.
		byte[] output = file.Data;
		if (file.Watermark && RestrictedDocumentFiles.IsPdf(file.FileName, file.MimeType))
		{
			string line = RestrictedDocumentRules.WatermarkLine(_actor.Name, DateTime.Today);
			// If stamping fails the download stops before the save dialog opens.
			if (!RestrictedDocumentFiles.TryStamp(file.Data, line, out output))
			{
				OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_StampFailed"), Text);
				return;
			}
		}
		using SaveFileDialog dialog = new()
		{
			Title = RestrictedDocumentText.Get("Restricted_Download"),
			FileName = file.FileName,
			Filter = RestrictedDocumentText.Get("Restricted_FileFilter"),
		};
		if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
		try
		{
			File.WriteAllBytes(dialog.FileName, output);
		}
		catch (Exception error)
		{
			SimpleFileLogger.LogError("Error saving a restricted document copy", error);
			OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_Failed"), Text);
			return;
		}
		// The copy is written before it is logged; if logging fails the file is deleted, so no
		// unrecorded copy is kept.
		if (!_store.Log(_actor, _documentId, file.Version, "download", file.FileName))
		{
			try
			{
				File.Delete(dialog.FileName);
			}
			catch (Exception error)
			{
				// A failed delete is only written to the log, and the failure message below is
				// still shown.
				SimpleFileLogger.LogError("Error removing an unlogged restricted document copy", error);
			}
			OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_Failed"), Text);
		}
	}

	/// <summary>
	/// Builds a bar button at the given x, 12 pixels from the bar's top and 156 by 48 in size;
	/// primary switches it to the white-text primary style.
	/// </summary>
	private static PrineZo.UI.RockPillButton BarButton(
		string name,
		string textKey,
		string tipKey,
		int x,
		bool primary)
	{
		PrineZo.UI.RockPillButton button = new()
		{
			Name = name,
			Text = RestrictedDocumentText.Get(textKey),
			CenterText = true,
			IsPrimary = primary,
			IsLight = !primary,
			ForeColor = primary ? Color.White : PrineZo.UI.RockTheme.Header,
			Font = new Font("Segoe UI Semibold", 12f),
			Location = new Point(x, 12),
			Size = new Size(156, 48)
		};
		PrineZo.UI.LorleVelToolTips.Set(button, tipKey, false);
		return button;
	}
}
