/*
 * Flattens offering gifts and expense requests into ExportRow records, sorts them with CompareRows
 * and writes each field through Csv. Each gift becomes one row per fund line, and each approved
 * request becomes one row per expense line. A null input list is skipped, so with both lists null
 * the result is only the header line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrineZo
{
	/// <summary>
	/// Builds a CSV with one row per account line: offering fund lines with a
	/// <c>Type</c> of <c>Money in</c>, and lines of approved expense requests with a
	/// <c>Type</c> of <c>Money out</c>. Rows are sorted by date, type, name and account.
	/// </summary>
	public static class ExpenseExport
	{
		public static string Build(IReadOnlyList<ExpensesDatabase.ExpenseRequest> requests, IReadOnlyList<OfferingDatabase.OfferingGift> gifts)
		{
			var exportRows = new List<ExportRow>();
			if (gifts != null)
			{
				foreach (OfferingDatabase.OfferingGift gift in gifts)
				{
					// FundLines decides how a gift splits across funds. Each returned line becomes
					// its own row, with the gift's date, giver and check number repeated on it.
					foreach (OfferingDatabase.OfferingAllocation line in OfferingDatabase.FundLines(gift))
					{
						exportRows.Add(new ExportRow
						{
							Date = gift.OfferingDate.Date,
							Type = "Money in",
							Name = gift.GiverName ?? string.Empty,
							Account = line.FundName ?? string.Empty,
							Amount = line.Amount,
							Reference = gift.CheckNumber ?? string.Empty,
							Note = string.Empty,
							ReceiptFiles = string.Empty
						});
					}
				}
			}

			if (requests != null)
			{
				foreach (ExpensesDatabase.ExpenseRequest request in requests)
				{
					// Only requests whose Status is exactly "Approved" (ordinal, case-sensitive)
					// are exported. Null requests and requests with no line list are skipped
					// instead of failing.
					if (request == null || request.Status != "Approved" || request.Lines == null) { continue; }
					// Receipt names are built once per request and repeated on each of its lines.
					string receipts = ReceiptNames(request);
					foreach (ExpensesDatabase.ExpenseLine line in request.Lines)
					{
						exportRows.Add(new ExportRow
						{
							Date = request.RequestDate.Date,
							Type = "Money out",
							Name = request.PayeeName ?? string.Empty,
							Account = line.AccountName ?? string.Empty,
							Amount = line.Amount,
							Reference = request.Reference ?? string.Empty,
							Note = LineNote(request.Purpose, line.Note),
							ReceiptFiles = receipts
						});
					}
				}
			}

			// Type compares ordinally, so on the same date "Money in" sorts before "Money out"
			// ('i' before 'o'). List.Sort is not stable, so rows equal on all four keys keep no
			// fixed order.
			exportRows.Sort(CompareRows);

			var sb = new StringBuilder();
			sb.AppendLine("Date,Type,Name,Account,Amount,Reference,Note,Receipt Files");
			foreach (ExportRow row in exportRows)
			{
				// Invariant formats keep the file the same under any user culture. The date is
				// always yyyy-MM-dd, and an amount of 12.5 is written as 12.50 with a period
				// separator.
				sb.Append(Csv(row.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
				sb.Append(',');
				sb.Append(Csv(row.Type));
				sb.Append(',');
				sb.Append(Csv(row.Name));
				sb.Append(',');
				sb.Append(Csv(row.Account));
				sb.Append(',');
				sb.Append(Csv(row.Amount.ToString("0.00", CultureInfo.InvariantCulture)));
				sb.Append(',');
				sb.Append(Csv(row.Reference));
				sb.Append(',');
				sb.Append(Csv(row.Note));
				sb.Append(',');
				sb.Append(Csv(row.ReceiptFiles));
				sb.AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Drops empty names returned by ReceiptFileName and joins the rest with "; ". For example,
		/// three paths where one yields a blank name give "a.pdf; b.jpg".
		/// </summary>
		private static string ReceiptNames(ExpensesDatabase.ExpenseRequest request)
		{
			if (request.ReceiptPaths == null || request.ReceiptPaths.Count == 0) { return string.Empty; }
			var names = new List<string>();
			foreach (string path in request.ReceiptPaths)
			{
				string name = ExpensesDatabase.ReceiptFileName(path);
				if (name.Length > 0) { names.Add(name); }
			}
			return string.Join("; ", names);
		}

		/// <summary>
		/// Trims both parts and joins them with " — " only when both are present, so "Supplies" and
		/// "paper" give "Supplies — paper". Either part alone is returned as is, and both blank
		/// give an empty note.
		/// </summary>
		private static string LineNote(string purpose, string lineNote)
		{
			string main = (purpose ?? string.Empty).Trim();
			string extra = (lineNote ?? string.Empty).Trim();
			if (main.Length == 0) { return extra; }
			if (extra.Length == 0) { return main; }
			return main + " — " + extra;
		}

		private static int CompareRows(ExportRow left, ExportRow right)
		{
			int byDate = left.Date.CompareTo(right.Date);
			if (byDate != 0) { return byDate; }
			int byType = string.Compare(left.Type, right.Type, StringComparison.Ordinal);
			if (byType != 0) { return byType; }
			int byName = string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase);
			if (byName != 0) { return byName; }
			return string.Compare(left.Account, right.Account, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Quotes a field only when it holds a quote, comma, CR or LF, and doubles any inner
		/// quotes. For example, 5" pipe becomes "5"" pipe". A null value writes an empty field.
		/// </summary>
		private static string Csv(string value)
		{
			if (value == null) { value = string.Empty; }
			if (value.IndexOfAny(new[] { '"', ',', '\n', '\r' }) < 0) { return value; }
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Holds one CSV line. Its string fields default to empty, so unset text writes as an empty
		/// field.
		/// </summary>
		private sealed class ExportRow
		{
			public DateTime Date { get; set; }
			public string Type { get; set; } = string.Empty;
			public string Name { get; set; } = string.Empty;
			public string Account { get; set; } = string.Empty;
			public decimal Amount { get; set; }
			public string Reference { get; set; } = string.Empty;
			public string Note { get; set; } = string.Empty;
			public string ReceiptFiles { get; set; } = string.Empty;
		}
	}
}
