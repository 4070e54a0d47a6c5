/*
 * Builds a CCLI usage report from worship plans, fills it in from the song library, and writes it
 * as CSV or as a PDF table. Build counts finalized plans in a date range, producing one row per
 * song. ApplyAuthors then fills in authors and missing CCLI numbers and rebuilds the list of
 * titles still without a number. ToCsv and WritePdf only render the rows as given, so any author
 * lookup must happen before they are called.
 */
using System.Globalization;
using System.Text;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo;

/// <summary>One line of the CCLI SongSelect usage report.</summary>
public sealed class CcliReportRow
{
	public string CcliNumber { get; set; } = string.Empty;
	public string Title { get; set; } = string.Empty;
	public string Author { get; set; } = string.Empty;
	/// <summary>
	/// Rises by one for each counted service that uses the song; Copies, Streaming and Other rise
	/// only when that service's plan sets the matching flag.
	/// </summary>
	public int TimesUsed { get; set; }
	public int Copies { get; set; }
	public int Streaming { get; set; }
	public int Other { get; set; }
}

/// <summary>The report for a date range, plus the songs LorleVel could not attribute.</summary>
public sealed class CcliReport
{
	/// <summary>
	/// Kept sorted by title, then by CCLI number, as Build leaves it.
	/// </summary>
	public List<CcliReportRow> Rows { get; set; } = new List<CcliReportRow>();
	/// <summary>Song titles from finalized plans with no CCLI number to count them under.</summary>
	public List<string> MissingNumbers { get; set; } = new List<string>();
}

public static class CcliReportBuilder
{
	/// <summary>
	/// The column order SongSelect expects on the upload sheet.
	/// </summary>
	public const string CsvHeader = "CCLI Number,Song Title,Author,Times Used,Copies,Streaming,Other";

	/// <summary>
	/// Counts every finalized plan service date inside the inclusive range. Draft plans do
	/// not count, and a song used in two segments of one service still counts once.
	/// </summary>
	public static CcliReport Build(IEnumerable<WorshipPlan> plans, DateTime from, DateTime to)
	{
		var report = new CcliReport();
		// A null plan list yields an empty report.
		if (plans == null) return report;
		DateTime start = from.Date;
		DateTime end = to.Date;
		// Only the date parts are compared and both ends are inclusive; a reversed range is
		// swapped instead of producing nothing.
		if (end < start)
		{
			DateTime swap = start;
			start = end;
			end = swap;
		}
		// Rows are keyed by ItemKey, so a song with a library id and the same song without one
		// become two rows.
		var bySong = new Dictionary<string, CcliReportRow>(StringComparer.Ordinal);
		foreach (WorshipPlan plan in plans)
		{
			if (plan == null || !plan.Done || plan.Items == null) continue;
			DateTime date = plan.ServiceDate.Date;
			if (date < start || date > end) continue;
			// A new set for each service, so a song repeated within one plan adds only one use.
			var countedThisService = new HashSet<string>(StringComparer.Ordinal);
			foreach (WorshipPlanItem item in plan.Items)
			{
				if (item == null) continue;
				if (!string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal)) continue;
				string key = ItemKey(item);
				if (!countedThisService.Add(key)) continue;
				if (!bySong.TryGetValue(key, out CcliReportRow row))
				{
					// The first item seen sets the number and title; later items only fill
					// whichever of those is still blank.
					row = new CcliReportRow { CcliNumber = (item.CcliNumber ?? string.Empty).Trim(), Title = (item.Title ?? string.Empty).Trim(), Author = string.Empty };
					bySong[key] = row;
				}
				if (row.CcliNumber.Length == 0) row.CcliNumber = (item.CcliNumber ?? string.Empty).Trim();
				if (row.Title.Length == 0) row.Title = (item.Title ?? string.Empty).Trim();
				row.TimesUsed++;
				// For example, a song in three counted services, two of which set CountStreaming,
				// ends with TimesUsed 3 and Streaming 2.
				if (plan.CountCopies) row.Copies++;
				if (plan.CountStreaming) row.Streaming++;
				if (plan.CountOther) row.Other++;
			}
		}
		report.Rows = bySong.Values
			.OrderBy(row => row.Title, StringComparer.CurrentCultureIgnoreCase)
			.ThenBy(row => row.CcliNumber, StringComparer.Ordinal)
			.ToList();
		// Rows with neither a number nor a title stay in Rows but are not listed here.
		report.MissingNumbers = report.Rows
			.Where(row => row.CcliNumber.Length == 0 && row.Title.Length > 0)
			.Select(row => row.Title)
			.Distinct(StringComparer.CurrentCultureIgnoreCase)
			.ToList();
		return report;
	}

	/// <summary>
	/// Fills in authors (and library CCLI numbers) from the song library by CCLI number,
	/// then by normalized title. A song that is not in the library stays as it was.
	/// </summary>
	public static void ApplyAuthors(CcliReport report, IEnumerable<WorshipSong> songs)
	{
		if (report == null || songs == null) return;
		var byNumber = new Dictionary<string, WorshipSong>(StringComparer.OrdinalIgnoreCase);
		var byTitle = new Dictionary<string, WorshipSong>(StringComparer.OrdinalIgnoreCase);
		foreach (WorshipSong song in songs)
		{
			if (song == null) continue;
			string number = (song.CcliNumber ?? string.Empty).Trim();
			// When two songs share a number or a normalized title, the first one seen wins.
			if (number.Length > 0 && !byNumber.ContainsKey(number)) byNumber[number] = song;
			string title = WorshipSongMatch.Normalize(song.Title);
			if (title.Length > 0 && !byTitle.ContainsKey(title)) byTitle[title] = song;
		}
		foreach (CcliReportRow row in report.Rows)
		{
			WorshipSong found = null;
			if (row.CcliNumber.Length > 0) byNumber.TryGetValue(row.CcliNumber, out found);
			// Falls back to the title when the row has no number or the library lacks that number.
			if (found == null) byTitle.TryGetValue(WorshipSongMatch.Normalize(row.Title), out found);
			if (found == null) continue;
			// Only blank fields are filled, so existing values are never overwritten; Build always
			// leaves Author blank.
			if (row.Author.Length == 0) row.Author = (found.Author ?? string.Empty).Trim();
			if (row.CcliNumber.Length == 0) row.CcliNumber = (found.CcliNumber ?? string.Empty).Trim();
		}
		// Rebuilt because this method may have filled in numbers that were missing.
		report.MissingNumbers = report.Rows
			.Where(row => row.CcliNumber.Length == 0 && row.Title.Length > 0)
			.Select(row => row.Title)
			.Distinct(StringComparer.CurrentCultureIgnoreCase)
			.ToList();
	}

	/// <summary>
	/// Always starts with the header and ends every line with CRLF; a null report yields the header
	/// alone. Counts are written in invariant culture.
	/// </summary>
	public static string ToCsv(CcliReport report)
	{
		var output = new StringBuilder();
		output.Append(CsvHeader);
		output.Append("\r\n");
		if (report?.Rows == null) return output.ToString();
		foreach (CcliReportRow row in report.Rows)
		{
			output.Append(Cell(row.CcliNumber));
			output.Append(',');
			output.Append(Cell(row.Title));
			output.Append(',');
			output.Append(Cell(row.Author));
			output.Append(',');
			output.Append(row.TimesUsed.ToString(CultureInfo.InvariantCulture));
			output.Append(',');
			output.Append(row.Copies.ToString(CultureInfo.InvariantCulture));
			output.Append(',');
			output.Append(row.Streaming.ToString(CultureInfo.InvariantCulture));
			output.Append(',');
			output.Append(row.Other.ToString(CultureInfo.InvariantCulture));
			output.Append("\r\n");
		}
		return output.ToString();
	}

	public static void WritePdf(string path, CcliReport report, DateTime from, DateTime to, string churchName)
	{
		QuestPDF.Settings.License = LicenseType.Professional;
		CcliReport printed = report ?? new CcliReport();
		// The dates are printed in the order given; unlike Build, this method does not swap a
		// reversed range.
		string range = from.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture) + " – " + to.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
		Document.Create(container =>
		{
			container.Page(page =>
			{
				page.Size(PageSizes.Letter);
				page.Margin(48);
				page.DefaultTextStyle(style => style.FontSize(11));
				page.Header().Column(column =>
				{
					column.Item().Text("CCLI report").FontSize(22).SemiBold();
					if (!string.IsNullOrWhiteSpace(churchName)) column.Item().PaddingTop(4).Text(churchName.Trim());
					column.Item().PaddingTop(2).Text(range);
				});
				page.Content().PaddingTop(16).Table(table =>
				{
					// Seven columns in header order. The text columns share the leftover width in
					// a 2:3:2 ratio, and the count columns have fixed widths.
					table.ColumnsDefinition(columns =>
					{
						columns.RelativeColumn(2f);
						columns.RelativeColumn(3f);
						columns.RelativeColumn(2f);
						columns.ConstantColumn(48);
						columns.ConstantColumn(48);
						columns.ConstantColumn(56);
						columns.ConstantColumn(40);
					});
					table.Header(header =>
					{
						header.Cell().PaddingBottom(6).Text("CCLI number").SemiBold();
						header.Cell().PaddingBottom(6).Text("Title").SemiBold();
						header.Cell().PaddingBottom(6).Text("Author").SemiBold();
						header.Cell().PaddingBottom(6).Text("Times").SemiBold();
						header.Cell().PaddingBottom(6).Text("Copies").SemiBold();
						header.Cell().PaddingBottom(6).Text("Streaming").SemiBold();
						header.Cell().PaddingBottom(6).Text("Other").SemiBold();
					});
					if (printed.Rows.Count == 0)
					{
						// An empty report prints a single message cell spanning all seven columns.
						table.Cell().ColumnSpan(7).PaddingTop(8).Text("No songs were used in that range.");
						return;
					}
					foreach (CcliReportRow row in printed.Rows)
					{
						// Cells fill the table row by row, seven per row, so this order must match
						// the column definitions.
						table.Cell().PaddingBottom(4).Text(row.CcliNumber);
						table.Cell().PaddingBottom(4).Text(row.Title);
						table.Cell().PaddingBottom(4).Text(row.Author);
						table.Cell().PaddingBottom(4).Text(row.TimesUsed.ToString(CultureInfo.CurrentCulture));
						table.Cell().PaddingBottom(4).Text(row.Copies.ToString(CultureInfo.CurrentCulture));
						table.Cell().PaddingBottom(4).Text(row.Streaming.ToString(CultureInfo.CurrentCulture));
						table.Cell().PaddingBottom(4).Text(row.Other.ToString(CultureInfo.CurrentCulture));
					}
				});
			});
		}).GeneratePdf(path);
	}

	private static string ItemKey(WorshipPlanItem item)
	{
		// A song id of 12 gives "id:12"; the prefixes keep id keys and title keys from ever
		// colliding.
		if (item.SongId > 0) return "id:" + item.SongId.ToString(CultureInfo.InvariantCulture);
		return "title:" + WorshipSongMatch.Normalize(item.Title);
	}

	private static string Cell(string value)
	{
		string text = value ?? string.Empty;
		// A value is quoted only when it contains a comma, a quote or a line break, and inner
		// quotes are doubled; a,"b" becomes "a,""b""".
		if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return text;
		return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
	}
}
