/*
 * Turns one service date's offering gifts into a PDF byte array. BuildPdf sorts the gifts into
 * sections by their exact GiftType string and computes the totals. It then lays out one Letter
 * page flow with the AddGiftSection and AddLooseSection tables, the AddTotals block and an
 * optional AddFundBreakdown matrix. The small cell and Money helpers keep borders, padding and
 * currency formatting the same across all tables. Gifts whose status
 * OfferingDatabase.GiftStatusSkipsTotals flags are still listed under checks and cash, but they
 * are left out of every total and of the online lists.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo;

/// <summary>
/// Builds a printable PDF of the offering recorded for one service date.
/// Money, dates and labels are formatted with CultureInfo.CurrentCulture.
/// </summary>
public static class OfferingReport
{
	/// <summary>
	/// Lays out the grouped offering report: checks, named cash, loose cash,
	/// then Tithely and Stripe lists. Voided gifts show but do not
	/// count toward the totals.
	/// </summary>
	public static byte[] BuildPdf(DateTime offeringDate, IReadOnlyList<OfferingDatabase.OfferingGift> gifts, bool breakDownByFund)
	{
		// A null list is treated as empty, so the report still renders with every section saying
		// none and all totals at zero.
		gifts ??= Array.Empty<OfferingDatabase.OfferingGift>();
		// This runs before Document.Create so that library setup is in place before any layout or
		// font is used.
		FormBulletin.ConfigureQuestPDF();

		// Matching is exact and case-sensitive. A gift whose type is none of the five strings
		// appears in no section and no total, yet it still counts in the header's gift count.
		List<OfferingDatabase.OfferingGift> checks = gifts.Where(static gift => gift.GiftType == "Check").ToList();
		List<OfferingDatabase.OfferingGift> namedCash = gifts.Where(static gift => gift.GiftType == "NamedCash").ToList();
		List<OfferingDatabase.OfferingGift> looseCash = gifts.Where(static gift => gift.GiftType == "LooseCash").ToList();
		// Unlike checks and cash, skipped online gifts are removed here, so they are never listed
		// at all.
		List<OfferingDatabase.OfferingGift> tithely = gifts.Where(static gift => gift.GiftType == "Tithely" && !OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus)).ToList();
		List<OfferingDatabase.OfferingGift> stripe = gifts.Where(static gift => gift.GiftType == "Stripe" && !OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus)).ToList();

		// Skipped gifts are filtered only when summing. For example, a 100.00 check and a voided
		// 50.00 check both print, but checkTotal is 100.00.
		decimal checkTotal = checks.Where(static gift => !OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus)).Sum(static gift => gift.Amount);
		decimal cashTotal = namedCash.Where(static gift => !OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus)).Sum(static gift => gift.Amount)
			+ looseCash.Where(static gift => !OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus)).Sum(static gift => gift.Amount);
		// These two lists were already filtered, so a plain sum is correct.
		decimal tithelyTotal = tithely.Sum(static gift => gift.Amount);
		decimal stripeTotal = stripe.Sum(static gift => gift.Amount);
		decimal grandTotal = checkTotal + cashTotal + tithelyTotal + stripeTotal;

		// The print stamp uses local machine time, not the offering date.
		string printed = DateTime.Now.ToString("MMMM d, yyyy h:mm tt", System.Globalization.CultureInfo.CurrentCulture);

		return Document.Create(container =>
		{
			container.Page(page =>
			{
				ConfigureSheet(page);
				page.Header().Column(column =>
				{
					column.Item().Text(Strings.Gen_Pdf_Offering).FontSize(20f).SemiBold();
					column.Item().PaddingTop(4f).Text(offeringDate.ToString("dddd, MMMM d, yyyy", System.Globalization.CultureInfo.CurrentCulture)).FontSize(14f);
					// This count is taken over the whole input, including skipped and unmatched
					// gifts, so it can exceed the rows printed.
					column.Item().Text(string.Format(Strings.Gen_Pdf_Gifts, gifts.Count)).FontSize(12f);
					column.Item().PaddingTop(2f).Text(string.Format(Strings.Gen_Pdf_Printed, printed)).FontSize(10f).FontColor(Colors.Grey.Darken1);
				});
				page.Content().PaddingTop(16f).Column(column =>
				{
					AddGiftSection(column, Strings.Gen_Pdf_Checks, checks, includeCheckNumber: true);
					AddGiftSection(column, Strings.Gen_Pdf_NamedCash, namedCash, includeCheckNumber: false);
					AddLooseSection(column, looseCash);
					AddGiftSection(column, "Tithely", tithely, includeCheckNumber: false);
					AddGiftSection(column, "Stripe", stripe, includeCheckNumber: false);
					AddTotals(column, checkTotal, cashTotal, tithelyTotal, stripeTotal, grandTotal);
					// The matrix is skipped for an empty day. If every gift is skipped, it prints
					// with a header and no rows.
					if (breakDownByFund && gifts.Count > 0)
					{
						AddFundBreakdown(column, gifts);
					}
				});
				// The page number goes in the footer so it repeats on every page when the tables
				// overflow.
				page.Footer().AlignRight().Text(text =>
				{
					text.Span(Strings.Gen_Pdf_Page);
					text.CurrentPageNumber();
				});
			});
		}).GeneratePdf();
	}

	/// <summary>Writes a titled gift table with one row per fund allocation.</summary>
	private static void AddGiftSection(ColumnDescriptor column, string title, List<OfferingDatabase.OfferingGift> rows, bool includeCheckNumber)
	{
		column.Item().PaddingTop(8f).Text(title).FontSize(14f).SemiBold();
		// An empty section still prints its title, followed by a none sentence instead of an empty
		// table.
		if (rows.Count == 0)
		{
			column.Item().PaddingTop(4f).Text(Strings.Gen_Pdf_NoneSentence);
			return;
		}

		column.Item().PaddingTop(6f).Table(table =>
		{
			table.ColumnsDefinition(columns =>
			{
				columns.RelativeColumn(3f);
				// The same flag controls the column definition, the header and each body row. All
				// three must agree, or cells shift into the wrong columns.
				if (includeCheckNumber)
				{
					columns.ConstantColumn(80f);
				}

				columns.RelativeColumn(2f);
				columns.ConstantColumn(90f);
			});
			table.Header(header =>
			{
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
				if (includeCheckNumber)
				{
					HeaderCell(header.Cell(), Strings.Gen_Pdf_CheckNumber);
				}

				HeaderCell(header.Cell(), Strings.Gen_Pdf_Fund);
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Amount);
			});
			foreach (OfferingDatabase.OfferingGift gift in rows)
			{
				// A gift split across funds yields one row per allocation, each with the giver's
				// name repeated. For example, 60/40 across two funds gives two rows.
				foreach (OfferingDatabase.OfferingAllocation allocation in OfferingDatabase.FundLines(gift))
				{
					BodyCell(table.Cell(), gift.GiverName);
					if (includeCheckNumber)
					{
						BodyCell(table.Cell(), gift.CheckNumber);
					}

					BodyCell(table.Cell(), allocation.FundName);
					MoneyCell(table.Cell(), Money(allocation.Amount));
				}
			}
		});
	}

	/// <summary>Writes the loose cash section; it has no giver name or check number.</summary>
	private static void AddLooseSection(ColumnDescriptor column, List<OfferingDatabase.OfferingGift> rows)
	{
		column.Item().PaddingTop(12f).Text(Strings.Gen_Pdf_LooseCash).FontSize(14f).SemiBold();
		if (rows.Count == 0)
		{
			column.Item().PaddingTop(4f).Text(Strings.Gen_Pdf_NoneSentence);
			return;
		}

		// Two columns match the two cells written per allocation below.
		column.Item().PaddingTop(6f).Table(table =>
		{
			table.ColumnsDefinition(columns =>
			{
				columns.RelativeColumn(3f);
				columns.ConstantColumn(90f);
			});
			table.Header(header =>
			{
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Fund);
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Amount);
			});
			foreach (OfferingDatabase.OfferingGift gift in rows)
			{
				foreach (OfferingDatabase.OfferingAllocation allocation in OfferingDatabase.FundLines(gift))
				{
					BodyCell(table.Cell(), allocation.FundName);
					MoneyCell(table.Cell(), Money(allocation.Amount));
				}
			}
		});
	}

	/// <summary>Writes the grand-total block.</summary>
	private static void AddTotals(ColumnDescriptor column, decimal checkTotal, decimal cashTotal, decimal tithelyTotal, decimal stripeTotal, decimal grandTotal)
	{
		column.Item().PaddingTop(14f).Text(Strings.Gen_Pdf_Totals).FontSize(14f).SemiBold();
		// Each label is a format string that gets the already-formatted currency text as its first
		// argument.
		column.Item().PaddingTop(4f).Text(string.Format(Strings.Gen_Pdf_ChecksAmount, Money(checkTotal)));
		column.Item().Text(string.Format(Strings.Gen_Pdf_CashAmount, Money(cashTotal)));
		column.Item().Text(string.Format(Strings.Gen_Pdf_TithelyAmount, Money(tithelyTotal)));
		column.Item().Text(string.Format(Strings.Gen_Pdf_StripeAmount, Money(stripeTotal)));
		// Only the grand total is bold, to set it apart from the subtotals above it.
		column.Item().Text(string.Format(Strings.Gen_Pdf_GrandTotal, Money(grandTotal))).SemiBold();
	}

	/// <summary>Roll-up matrix of each fund's gift-type subtotals, skipping gifts whose status keeps them out of totals.</summary>
	private static void AddFundBreakdown(ColumnDescriptor column, IReadOnlyList<OfferingDatabase.OfferingGift> gifts)
	{
		List<FundTotal> funds = [];
		foreach (OfferingDatabase.OfferingGift gift in gifts)
		{
			if (OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus))
			{
				continue;
			}

			foreach (OfferingDatabase.OfferingAllocation line in OfferingDatabase.FundLines(gift))
			{
				// Funds are found by a linear search on FundId. The first allocation seen fixes
				// the fund's display name and sort order.
				FundTotal? fund = funds.FirstOrDefault(item => item.FundId == line.FundId);
				if (fund is null)
				{
					// The fund row is created before the type test, so an allocation of an
					// unmatched gift type still adds a row whose amounts are all zero.
					fund = new FundTotal { FundId = line.FundId, Name = line.FundName, SortOrder = line.FundSortOrder };
					funds.Add(fund);
				}

				// Tithely and Stripe both accumulate into the Tithely field, which is shown under
				// the Online column.
				if (gift.GiftType == "Check")
					fund.Checks += line.Amount;
				else if (gift.GiftType == "NamedCash")
					fund.NamedCash += line.Amount;
				else if (gift.GiftType == "LooseCash")
					fund.LooseCash += line.Amount;
				else if (gift.GiftType == "Tithely" || gift.GiftType == "Stripe")
					fund.Tithely += line.Amount;
			}
		}

		// Rows are sorted only after all accumulation, so insertion order does not affect the
		// output.
		funds.Sort(CompareFunds);

		column.Item().PaddingTop(14f).Text(Strings.Gen_Pdf_ByFund).FontSize(14f).SemiBold();
		// Six columns pair with the six cells written per fund below. Money columns use fixed
		// widths and the name column takes the rest.
		column.Item().PaddingTop(6f).Table(table =>
		{
			table.ColumnsDefinition(columns =>
			{
				columns.RelativeColumn(3f);
				columns.ConstantColumn(70f);
				columns.ConstantColumn(78f);
				columns.ConstantColumn(70f);
				columns.ConstantColumn(70f);
				columns.ConstantColumn(78f);
			});
			table.Header(header =>
			{
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Fund);
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Checks);
				HeaderCell(header.Cell(), Strings.Gen_Pdf_NamedCash);
				HeaderCell(header.Cell(), Strings.Gen_Pdf_LooseCash);
				HeaderCell(header.Cell(), "Online");
				HeaderCell(header.Cell(), Strings.Gen_Pdf_Total);
			});
			foreach (FundTotal fund in funds)
			{
				BodyCell(table.Cell(), fund.Name);
				MoneyCell(table.Cell(), Money(fund.Checks));
				MoneyCell(table.Cell(), Money(fund.NamedCash));
				MoneyCell(table.Cell(), Money(fund.LooseCash));
				MoneyCell(table.Cell(), Money(fund.Tithely));
				// The row total is recomputed from the four subtotals rather than stored.
				MoneyCell(table.Cell(), Money(fund.Checks + fund.NamedCash + fund.LooseCash + fund.Tithely));
			}
		});
	}

	/// <summary>Formats an amount using the same culture as labels and dates.</summary>
	private static string Money(decimal amount)
	{
		// C2 uses the current culture's currency symbol and separators, with exactly two decimals.
		// For example, 1234.5 prints as $1,234.50 under en-US.
		return amount.ToString("C2", System.Globalization.CultureInfo.CurrentCulture);
	}

	/// <summary>Letter-size, 0.6-inch margins, app body font.</summary>
	private static void ConfigureSheet(PageDescriptor page)
	{
		page.Size(PageSizes.Letter);
		// A 0.6-inch margin on all four sides leaves a 7.3 by 9.8 inch content area on Letter.
		page.Margin(0.6f, Unit.Inch);
		page.DefaultTextStyle(style => style.FontSize(12f).FontFamily(OutputFonts.DocumentFamily));
	}

	/// <summary>Shaded header cell with a thin outlined box.</summary>
	private static void HeaderCell(IContainer cell, string text)
	{
		// The darker fill and bold text mark the header row, which the table repeats on each page.
		cell.Background(Colors.Grey.Lighten2).Border(0.5f).BorderColor(Colors.Grey.Medium).Padding(4f).Text(text).SemiBold();
	}

	/// <summary>Standard body cell: thin outlined box with padding.</summary>
	private static void BodyCell(IContainer cell, string text)
	{
		// Null text becomes empty, and the minimum height keeps blank cells from collapsing the
		// row.
		cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4f).MinHeight(22f).Text(text ?? string.Empty);
	}

	/// <summary>Body cell that right-aligns its text, for money columns.</summary>
	private static void MoneyCell(IContainer cell, string text)
	{
		cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4f).MinHeight(22f).AlignRight().Text(text ?? string.Empty);
	}

	/// <summary>Orders funds by explicit sort order, then name.</summary>
	private static int CompareFunds(FundTotal left, FundTotal right)
	{
		int byOrder = left.SortOrder.CompareTo(right.SortOrder);
		// Equal sort orders fall back to a case-insensitive name compare, so "general" and
		// "General" tie here.
		return byOrder != 0 ? byOrder : string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase);
	}

	/// <summary>Accumulates one fund's subtotals for the roll-up matrix.</summary>
	private sealed class FundTotal
	{
		/// <summary>Fund ID.</summary>
		public int FundId { get; init; }

		/// <summary>Fund name, for display.</summary>
		public string Name { get; init; } = string.Empty;

		/// <summary>Fund sort order, for stable ordering.</summary>
		public int SortOrder { get; init; }

		/// <summary>Subtotal from check allocations.</summary>
		public decimal Checks { get; set; }

		/// <summary>Subtotal from named-cash allocations.</summary>
		public decimal NamedCash { get; set; }

		/// <summary>Subtotal from loose-cash allocations.</summary>
		public decimal LooseCash { get; set; }

		/// <summary>Subtotal from Tithely and Stripe allocations.</summary>
		public decimal Tithely { get; set; }
	}
}
