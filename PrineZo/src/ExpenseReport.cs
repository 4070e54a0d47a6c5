/*
 * Lays out one expense request as a Letter-size PDF with QuestPDF and returns its bytes. BuildPdf
 * reads the ministry name once, then composes a page with a header (name and title), a body and a
 * page-numbered footer. The body stacks the summary, purpose, account lines, receipts and
 * submission time in that order. Each Compose method appends items to the shared column, and the
 * small cell helpers keep borders, shading and alignment the same across tables.
 */
using System;
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
	/// <summary>
	/// Builds the PDF for an expense request: the request details, one line per
	/// account, the receipt files and when the request was submitted.
	/// </summary>
	public static class ExpenseReport
	{
		public static byte[] BuildPdf(ExpensesDatabase.ExpenseRequest request)
		{
			// Returns an empty array rather than null, so a caller can check Length without a null
			// test.
			if (request == null) { return Array.Empty<byte>(); }
			// Runs the shared QuestPDF setup before any document is built, on every call.
			PrineZo.Forms.FormBulletin.ConfigureQuestPDF();

			// Read before the layout lambda, so the header is composed from a single value.
			string ministryName = MinistryName();

			return Document.Create(container =>
			{
				container.Page(page =>
				{
					ConfigureSheet(page);
					page.Header().Element(header => ComposeHeader(header, ministryName));
					// Room between the ministry header and the request body.
					page.Content().PaddingTop(14).Element(content => ComposeBody(content, request));
					page.Footer().AlignRight().Text(text =>
					{
					  text.Span(Strings.Gen_Pdf_Page);
						text.CurrentPageNumber();
					});
				});
			}).GeneratePdf();
		}

		/// <summary>File name for the request's PDF.</summary>
		public static string AttachmentFileName(ExpensesDatabase.ExpenseRequest request)
		{
			// Unsaved requests (id 0 or less) get the generic name. An id of 42 gives
			// Expense-reimbursement-42.pdf.
			if (request == null || request.RequestId <= 0) { return "Expense-reimbursement.pdf"; }
			return "Expense-reimbursement-" + request.RequestId.ToString(CultureInfo.InvariantCulture) + ".pdf";
		}

		private static string MinistryName()
		{
			string ministry = PrineZo.Properties.Settings.Default.MinistryName;
			// A whitespace-only name counts as missing and becomes empty, which makes
			// ComposeHeader drop the ministry line.
			if (!string.IsNullOrWhiteSpace(ministry)) { return ministry.Trim(); }
			return string.Empty;
		}

		private static void ConfigureSheet(PageDescriptor page)
		{
			page.Size(PageSizes.Letter);
			page.Margin(0.6f, Unit.Inch);
			// The 12-point document font applies wherever a cell sets no size of its own.
			page.DefaultTextStyle(style => style.FontSize(12).FontFamily(OutputFonts.DocumentFamily));
		}

		private static void ComposeHeader(IContainer header, string ministryName)
		{
			header.Column(column =>
			{
				if (!string.IsNullOrWhiteSpace(ministryName))
				{
					column.Item().Text(ministryName.Trim()).FontSize(16).SemiBold();
				}
				// The gap above the title is 2 only when the ministry line sits above it;
				// otherwise the title starts flush.
				column.Item().PaddingTop(string.IsNullOrWhiteSpace(ministryName) ? 0 : 2)
					.Text(Strings.Gen_Pdf_ExpenseTitle).FontSize(20).SemiBold();
				column.Item().PaddingTop(6).LineHorizontal(1);
			});
		}

		/// <summary>
		/// The call order here is the order of the sections on the page.
		/// </summary>
		private static void ComposeBody(IContainer content, ExpensesDatabase.ExpenseRequest request)
		{
			content.Column(column =>
			{
				ComposeSummary(column, request);
				ComposePurpose(column, request);
				ComposeLines(column, request);
				ComposeReceipts(column, request);
				ComposeSubmitted(column, request);
			});
		}

		/// <summary>
		/// Builds a two-column fact table with a fixed 150-point label column and a value column
		/// taking the rest. Payee and amount are bold, while date and status are plain.
		/// </summary>
		private static void ComposeSummary(ColumnDescriptor column, ExpensesDatabase.ExpenseRequest request)
		{
			column.Item().Table(table =>
			{
				table.ColumnsDefinition(columns =>
				{
					columns.ConstantColumn(150);
					columns.RelativeColumn();
				});
				AddFact(table, Strings.Gen_Pdf_Payee, Show(request.PayeeName), true);
				AddFact(table, Strings.Gen_Pdf_ExpenseDate, request.RequestDate.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture), false);
				// Shows request.Amount as stored. The account lines table below sums its own total
				// from the lines.
				AddFact(table, Strings.Gen_Pdf_Amount, Money(request.Amount), true);
				AddFact(table, Strings.Gen_Pdf_Status, Show(ExpensesDatabase.DescribeStatus(request.Status)), false);
			});
		}

		private static void ComposePurpose(ColumnDescriptor column, ExpensesDatabase.ExpenseRequest request)
		{
			SectionTitle(column, Strings.Gen_Pdf_Purpose);
			column.Item().PaddingTop(4).Text(PurposeText(request.Purpose));
		}

		private static void ComposeLines(ColumnDescriptor column, ExpensesDatabase.ExpenseRequest request)
		{
			SectionTitle(column, Strings.Gen_Pdf_AccountLines);
			// Null or empty lines show the none text instead of an empty table.
			if (request.Lines == null || request.Lines.Count == 0)
			{
				column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_None);
				return;
			}

			// The total is summed from the line amounts and is not taken from request.Amount.
			decimal lineTotal = 0;
			foreach (ExpensesDatabase.ExpenseLine line in request.Lines) { lineTotal += line.Amount; }

			column.Item().PaddingTop(6).Table(table =>
			{
				table.ColumnsDefinition(columns =>
				{
					// Account (3 parts) and note (4 parts) share the width left after the fixed
					// 90-point amount column.
					columns.RelativeColumn(3);
					columns.ConstantColumn(90);
					columns.RelativeColumn(4);
				});

				// A QuestPDF table header is repeated on each page when the table breaks across
				// pages.
				table.Header(header =>
				{
					HeaderCell(header.Cell(), Strings.Gen_Pdf_Account);
					HeaderMoneyCell(header.Cell(), Strings.Gen_Pdf_Amount);
					HeaderCell(header.Cell(), Strings.Gen_Pdf_Note);
				});

				foreach (ExpensesDatabase.ExpenseLine line in request.Lines)
				{
					BodyCell(table.Cell(), line.AccountName);
					MoneyCell(table.Cell(), Money(line.Amount));
					BodyCell(table.Cell(), (line.Note ?? string.Empty).Trim());
				}

				TotalLabelCell(table.Cell(), Strings.Gen_Pdf_Total);
				TotalMoneyCell(table.Cell(), Money(lineTotal));
				// The empty shaded third cell completes the three-column total row, so the note
				// column is shaded too.
				TotalLabelCell(table.Cell(), string.Empty);
			});
		}

		private static void ComposeReceipts(ColumnDescriptor column, ExpensesDatabase.ExpenseRequest request)
		{
			SectionTitle(column, Strings.Gen_Pdf_Receipts);
			if (request.ReceiptPaths == null || request.ReceiptPaths.Count == 0)
			{
				column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_None);
				return;
			}

			column.Item().PaddingTop(6).Table(table =>
			{
				table.ColumnsDefinition(columns =>
				{
					columns.RelativeColumn();
				});

				table.Header(header =>
				{
					HeaderCell(header.Cell(), Strings.Gen_Pdf_FileName);
				});

				foreach (string path in request.ReceiptPaths)
				{
					// Only the file name from each path is printed, via
					// ExpensesDatabase.ReceiptFileName.
					BodyCell(table.Cell(), ExpensesDatabase.ReceiptFileName(path));
				}
			});
		}

		private static void ComposeSubmitted(ColumnDescriptor column, ExpensesDatabase.ExpenseRequest request)
		{
			// "h:mm tt" writes a 12-hour time with the current culture's AM/PM designator.
			string submitted = request.SubmittedAt.ToString("MMMM d, yyyy h:mm tt", CultureInfo.CurrentCulture);
			column.Item().PaddingTop(16).Border(0.5f).BorderColor(Colors.Grey.Medium)
				.Background(Colors.Grey.Lighten2).Padding(8).Column(box =>
				{
					box.Item().Text(Strings.Gen_Pdf_Submitted).FontSize(11).FontColor(Colors.Grey.Darken1);
					box.Item().PaddingTop(2).Text(submitted).FontSize(13).SemiBold();
				});
		}

		private static void SectionTitle(ColumnDescriptor column, string title)
		{
			column.Item().PaddingTop(14).Text(title).FontSize(14).SemiBold();
		}

		/// <summary>
		/// Writes two cells, label then value, which fill one row of the two-column summary table.
		/// A null value prints as empty.
		/// </summary>
		private static void AddFact(TableDescriptor table, string label, string value, bool emphasize)
		{
			table.Cell().Background(Colors.Grey.Lighten2).Border(0.5f).BorderColor(Colors.Grey.Medium)
				.Padding(6).Text(label).SemiBold();
			IContainer valueCell = table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(6);
			if (emphasize)
			{
					valueCell.Text(value ?? string.Empty).SemiBold();
			}
			else
			{
				valueCell.Text(value ?? string.Empty);
			}
		}

		private static string PurposeText(string purpose)
		{
			// CRLF and lone CR both become LF, so each stored line break renders once. A blank
			// purpose prints the none text.
			string normalized = (purpose ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Trim();
			if (normalized.Length == 0) { return Strings.Gen_Pdf_None; }
			return normalized;
		}

		/// <summary>
		/// Returns the trimmed value, or the none text when the value is null or blank, so summary
		/// rows never show empty.
		/// </summary>
		private static string Show(string value)
		{
			string trimmed = (value ?? string.Empty).Trim();
			if (trimmed.Length == 0) { return Strings.Gen_Pdf_None; }
			return trimmed;
		}

		private static string Money(decimal amount)
		{
			// "C2" uses the current culture's currency symbol with two decimals; for example, 12.5
			// shows as $12.50 under en-US.
			return amount.ToString("C2", CultureInfo.CurrentCulture);
		}

		private static void HeaderCell(IContainer cell, string text)
		{
			cell.Background(Colors.Grey.Lighten2).Border(0.5f).BorderColor(Colors.Grey.Medium)
				.Padding(4).Text(text).SemiBold();
		}

		/// <summary>
		/// The right-aligned heading lines up with the right-aligned values written by MoneyCell.
		/// </summary>
		private static void HeaderMoneyCell(IContainer cell, string text)
		{
			cell.Background(Colors.Grey.Lighten2).Border(0.5f).BorderColor(Colors.Grey.Medium)
				.Padding(4).AlignRight().Text(text).SemiBold();
		}

		private static void BodyCell(IContainer cell, string text)
		{
			// MinHeight 22 keeps a row with empty text as tall as a filled one.
			cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4)
				.MinHeight(22).Text(text ?? string.Empty);
		}

		private static void MoneyCell(IContainer cell, string text)
		{
			cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4)
				.MinHeight(22).AlignRight().Text(text ?? string.Empty);
		}

		private static void TotalLabelCell(IContainer cell, string text)
		{
			// Total cells reuse the header shading and bold text, which sets the total row apart.
			cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Background(Colors.Grey.Lighten2)
				.Padding(4).MinHeight(22).Text(text ?? string.Empty).SemiBold();
		}

		private static void TotalMoneyCell(IContainer cell, string text)
		{
			cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Background(Colors.Grey.Lighten2)
				.Padding(4).MinHeight(22).AlignRight().Text(text ?? string.Empty).SemiBold();
		}
	}
}
