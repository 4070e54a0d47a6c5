/*
 * Produces PDF bytes with QuestPDF for two outputs: year-end giving statements, one per person,
 * and a reconciliation list of unassigned gifts for a year. Both entry points replace a null list
 * with an empty one, call FormBulletin.ConfigureQuestPDF, and then build the document through
 * shared helpers for page setup, table cells and currency text. Gifts are split into rows with
 * OfferingDatabase.FundLines, so one gift can yield several table rows and fund subtotals. A
 * statement page set carries the letterhead and year total in its header, followed by the gift
 * table, fund subtotals, the total again, optional pledge progress and optional envelope scans.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo;

/// <summary>
/// Renders giving statement letters and the unassigned-gift reconciliation report.
/// </summary>
public static class GivingStatementReport
{
    /// <summary>Gets the standard block above a contribution list.</summary>
    public static string DefaultAcknowledgment => Strings.Gen_Pdf_GivingAck;

    /// <summary>
    /// Builds one letter per statement.
    /// </summary>
    public static byte[] BuildStatements(GivingLetterhead? letterhead,
        IReadOnlyList<GivingStatement> statements)
    {
        // A null list is treated as empty, so the no-statements page below is produced instead of
        // a failure on Count.
        statements ??= Array.Empty<GivingStatement>();
        FormBulletin.ConfigureQuestPDF();

        return Document.Create(container =>
        {
            // With no statements, a single page holding only the "none" message is emitted, so
            // callers still get a one-page PDF.
            if (statements.Count == 0)
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);
                    page.Content().Text(Strings.Gen_Pdf_GivingNone);
                });
                return;
            }

            // Each statement gets its own page set. When a long gift table overflows, QuestPDF
            // repeats that statement's header and footer on every page it spans.
            foreach (GivingStatement statement in statements)
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    page.Header().Column(column =>
                        ComposeHeader(column, letterhead, statement));

                    page.Content().PaddingTop(12).Column(column =>
                        ComposeBody(column, statement));

                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        // CurrentPageNumber counts pages across the whole document, not within one
                        // statement, so the second letter's first page can read as page 3.
                        text.CurrentPageNumber();
                    });
                });
            }
        }).GeneratePdf();
    }

    /// <summary>
    /// Builds the unassigned-gift report for reconciliation.
    /// </summary>
    public static byte[] BuildUnassigned(GivingLetterhead? letterhead, int year,
        IReadOnlyList<OfferingDatabase.OfferingGift> gifts)
    {
        gifts ??= Array.Empty<OfferingDatabase.OfferingGift>();
        FormBulletin.ConfigureQuestPDF();
        // The total sums whole gift amounts rather than fund lines. For example, gifts of 10, 20
        // and 5.50 give 35.50 with a count of 3, even if a split gift makes the table show more
        // than three rows.
        decimal total = 0m;
        foreach (var g in gifts) total += g.Amount;

        return Document.Create(container =>
        {
            container.Page(page =>
            {
                ConfigureSheet(page);
                page.Header().Column(column =>
                {
                    // With no letterhead, the church name line is printed as empty text rather
                    // than omitted.
                    column.Item().Text(letterhead?.ChurchName ?? string.Empty)
                        .FontSize(16).SemiBold();
                    column.Item().PaddingTop(4).Text(
                        string.Format(Strings.Gen_Pdf_UnassignedTitle, year)).FontSize(20).SemiBold();
                    column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_UnassignedBody);
                    column.Item().PaddingTop(2).Text(
                        string.Format(Strings.Gen_Pdf_GiftsTotal, gifts.Count, Money(total))).FontSize(12);
                });

                page.Content().PaddingTop(14).Column(column =>
                    ComposeUnassignedTable(column, gifts));

                page.Footer().AlignRight().Text(text =>
                {
                    text.Span(Strings.Gen_Pdf_Page);
                    text.CurrentPageNumber();
                });
            });
        }).GeneratePdf();
    }

    /// <summary>
    /// Fills the page header, which repeats on every page of the statement: optional logo, church
    /// name, letterhead lines, year title, giver name and address, and finally the year total band.
    /// </summary>
    private static void ComposeHeader(ColumnDescriptor column, GivingLetterhead? letterhead,
        GivingStatement statement)
    {
        // The pattern accepts only a non-null logo with at least one byte. The image is capped at
        // 56 points high and scaled to fit that area.
        if (letterhead?.Logo is { Length: > 0 } logo)
        {
            column.Item().MaxHeight(56).Image(logo).FitArea();
        }

        column.Item().PaddingTop(4).Text(letterhead?.ChurchName ?? string.Empty).FontSize(18).SemiBold();
        if (letterhead is not null)
        {
            foreach (string line in letterhead.Lines)
            {
                column.Item().Text(line).FontSize(11);
            }
        }

        column.Item().PaddingTop(10).Text(
            string.Format(Strings.Gen_Pdf_GivingYear, statement.Year)).FontSize(16).SemiBold();
        column.Item().PaddingTop(8).Text(statement.PersonName).FontSize(13).SemiBold();
        foreach (string line in statement.AddressLines)
        {
            column.Item().Text(line).FontSize(12);
        }

        ComposeYearTotal(column, statement);
    }

    /// <summary>
    /// Lays out the acknowledgment text, the per-fund-line gift table, subtotals per fund, the year
    /// total, and then the optional pledge and scan sections in that order.
    /// </summary>
    private static void ComposeBody(ColumnDescriptor column, GivingStatement statement)
    {
        column.Item().Text(DefaultAcknowledgment).FontSize(11);
        column.Item().PaddingTop(8).Text(Strings.Gen_Pdf_GivingLines).FontSize(11);

        column.Item().PaddingTop(12).Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                // Date and amount columns are fixed widths. Type and fund share the remaining
                // width in a 2:3 ratio.
                columns.ConstantColumn(110);
                columns.RelativeColumn(2);
                columns.RelativeColumn(3);
                columns.ConstantColumn(90);
            });

            table.Header(header =>
            {
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Date);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Type);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Fund);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Amount);
            });

            // A split gift becomes one row per fund line, with its date and type repeated. For
            // example, a 100 gift split 60/40 between two funds prints two rows of 60 and 40.
            foreach (var gift in statement.Gifts)
            {
                foreach (var line in OfferingDatabase.FundLines(gift))
                {
                    BodyCell(table.Cell(), gift.OfferingDate.ToString("MMMM d, yyyy",
                        System.Globalization.CultureInfo.CurrentCulture));
                    BodyCell(table.Cell(), OfferingDatabase.StatementTypeLabel(gift.GiftType));
                    BodyCell(table.Cell(), line.FundName);
                    MoneyCell(table.Cell(), Money(line.Amount));
                }
            }
        });

        column.Item().PaddingTop(12).Text(Strings.Gen_Pdf_FundTotals).FontSize(13).SemiBold();
        // Subtotals come from the same fund lines as the table rows, so the rows under each fund
        // add up to that fund's subtotal.
        foreach (var subtotal in FundSubtotals(statement.Gifts))
        {
            column.Item().Text($"{subtotal.Name}  {Money(subtotal.Amount)}");
        }

        ComposeYearTotal(column, statement);
        ComposePledges(column, statement);
        ComposeCheckImages(column, statement);
    }

    /// <summary>
    /// Pledge progress block, between the year total and the check images.
    /// </summary>
    private static void ComposePledges(ColumnDescriptor column, GivingStatement statement)
    {
        // A null or empty pledge list leaves the section out entirely, including its heading.
        if (statement.Pledges is null || statement.Pledges.Count == 0)
        {
            return;
        }

        column.Item().PaddingTop(14).Text(Strings.Get("GivingDrives_StatementHeading")).FontSize(13).SemiBold();
        column.Item().Text(Strings.Get("GivingDrives_StatementNote")).FontSize(10);

        foreach (var pledge in statement.Pledges)
        {
            // Cancelled pledges stay listed, with the status word appended after the given amount.
            string cancelled = pledge.Cancelled ? "  " + Strings.Get("GivingDrives_StatusCancelled") : string.Empty;
            column.Item().Text(
                $"{pledge.CampaignName}  {Strings.Get("GivingDrives_ColumnPledged")} {Money(pledge.Pledged)}  " +
                $"{Strings.Get("GivingDrives_ColumnGiven")} {Money(pledge.Given)}{cancelled}");
        }
    }

    /// <summary>
    /// Only scans that are non-null and carry non-empty image bytes are kept. If none remain, no
    /// break or heading is added.
    /// </summary>
    private static void ComposeCheckImages(ColumnDescriptor column, GivingStatement statement)
    {
        List<GivingCheckImage> copies = new();
        if (statement.CheckImages is not null)
        {
            foreach (var copy in statement.CheckImages)
            {
                if (copy is not null && copy.Image is { Length: > 0 })
                {
                    copies.Add(copy);
                }
            }
        }

        if (copies.Count == 0)
        {
            return;
        }

        // Scans start on a fresh page, and each later scan gets its own page, so one image appears
        // per page under its caption.
        column.Item().PageBreak();
        column.Item().Text(Strings.Gen_Pdf_EnvelopeScans).FontSize(16).SemiBold();
        column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_EnvelopeBody).FontSize(11);
        for (int i = 0; i < copies.Count; i++)
        {
            if (i > 0)
            {
                column.Item().PageBreak();
            }
            GivingCheckImage copy = copies[i];
            column.Item().PaddingTop(8).Text(CheckCaption(copy)).FontSize(12);
            // The image is capped at 5.2 inches high. The null-forgiving operator relies on the
            // Length check in the filter above.
            column.Item().PaddingTop(6).MaxHeight(5.2f, Unit.Inch).Image(copy.Image!).FitArea();
        }
    }

    /// <summary>
    /// Joins the present parts with " · ". For example, a check numbered 1042 for 50 with a fund
    /// summary gives the date, the formatted check word, the summary and the currency amount. A
    /// blank number or summary is dropped rather than left as an empty segment.
    /// </summary>
    private static string CheckCaption(GivingCheckImage copy)
    {
        List<string> parts = new() { copy.OfferingDate.ToString("MMMM d, yyyy",
            System.Globalization.CultureInfo.CurrentCulture) };
        if (!string.IsNullOrWhiteSpace(copy.CheckNumber))
        {
            parts.Add(string.Format(Strings.Gen_Pdf_CheckWord, copy.CheckNumber.Trim()));
        }
        if (!string.IsNullOrWhiteSpace(copy.FundSummary))
        {
            parts.Add(copy.FundSummary.Trim());
        }
        parts.Add(Money(copy.Amount));
        return string.Join(" · ", parts);
    }

    private static void ComposeYearTotal(ColumnDescriptor column, GivingStatement statement)
    {
        // A blank giver name falls back to the generic total label, so the band text never starts
        // with an empty name.
        string name = string.IsNullOrWhiteSpace(statement.PersonName)
            ? Strings.Gen_Pdf_TotalGiven
            : statement.PersonName.Trim();
        column.Item().PaddingTop(10).Background(Colors.Grey.Lighten3).Border(1).BorderColor(Colors.Grey.Medium)
            .Padding(8).Column(band =>
            {
                band.Item().Text(string.Format(Strings.Gen_Pdf_TotalGivenIn,
                    name, statement.Year)).FontSize(12);
                band.Item().PaddingTop(2).Text(Money(statement.Total)).FontSize(22).SemiBold();
            });
    }

    private static void ComposeUnassignedTable(ColumnDescriptor column,
        IReadOnlyList<OfferingDatabase.OfferingGift> gifts)
    {
        // With no gifts, a message replaces the table, so no header row is drawn on its own.
        if (gifts.Count == 0)
        {
            column.Item().Text(Strings.Gen_Pdf_NoUnassigned);
            return;
        }

        column.Item().Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(100);
                columns.RelativeColumn(2);
                columns.RelativeColumn(3);
                columns.RelativeColumn(3);
                columns.RelativeColumn(2);
                columns.ConstantColumn(80);
            });

            table.Header(header =>
            {
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Date);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Type);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Email);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Fund);
                HeaderCell(header.Cell(), Strings.Gen_Pdf_Amount);
            });

            foreach (var gift in gifts)
            {
                foreach (var line in OfferingDatabase.FundLines(gift))
                {
                    // The short month form is used here, unlike the full month in statements,
                    // which keeps the date column narrow in this six-column table.
                    BodyCell(table.Cell(), gift.OfferingDate.ToString("MMM d, yyyy",
                        System.Globalization.CultureInfo.CurrentCulture));
                    BodyCell(table.Cell(), OfferingDatabase.StatementTypeLabel(gift.GiftType));
                    BodyCell(table.Cell(), gift.GiverName);
                    BodyCell(table.Cell(), gift.DonorEmail);
                    BodyCell(table.Cell(), line.FundName);
                    MoneyCell(table.Cell(), Money(line.Amount));
                }
            }
        });
    }

    /// <summary>
    /// Running per-fund accumulator. Amount stays settable because it grows as lines are added,
    /// while the identity fields are fixed at creation.
    /// </summary>
    private sealed class FundSubtotal
    {
        public int FundId { get; init; }
        public string Name { get; init; } = string.Empty;
        public int SortOrder { get; init; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Groups fund lines by FundId in the order funds are first seen. The name and sort order come
    /// from the first line seen for each fund. The list is then sorted with CompareFunds.
    /// </summary>
    private static List<FundSubtotal> FundSubtotals(IReadOnlyList<OfferingDatabase.OfferingGift> gifts)
    {
        List<FundSubtotal> list = new();
        foreach (var gift in gifts)
        {
            foreach (var line in OfferingDatabase.FundLines(gift))
            {
                // Linear search over funds seen so far, which is adequate while the number of
                // funds stays small.
                FundSubtotal? running = list.FirstOrDefault(item => item.FundId == line.FundId);
                if (running is null)
                {
                    running = new FundSubtotal
                    {
                        FundId = line.FundId,
                        Name = line.FundName,
                        SortOrder = line.FundSortOrder,
                    };
                    list.Add(running);
                }
                running.Amount += line.Amount;
            }
        }
        list.Sort(CompareFunds);
        return list;
    }

    /// <summary>
    /// Currency with two decimals in the current culture; under en-US, 1234.5 becomes "$1,234.50".
    /// </summary>
    private static string Money(decimal amount) => amount.ToString("C2", System.Globalization.CultureInfo.CurrentCulture);

    /// <summary>
    /// Both reports use US Letter pages, 0.7-inch margins and a 12-point default in the shared
    /// document font.
    /// </summary>
    private static void ConfigureSheet(PageDescriptor page)
    {
        page.Size(PageSizes.Letter);
        page.Margin(0.7f, Unit.Inch);
        page.DefaultTextStyle(style => style.FontSize(12).FontFamily(OutputFonts.DocumentFamily));
    }

    private static void HeaderCell(IContainer cell, string text) =>
        cell.Background(Colors.Grey.Lighten2).Border(0.5f).BorderColor(Colors.Grey.Medium)
            .Padding(4).Text(text).SemiBold();

    /// <summary>
    /// The minimum height keeps rows with empty text from collapsing, and null text prints as an
    /// empty cell.
    /// </summary>
    private static void BodyCell(IContainer cell, string text) =>
        cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4).MinHeight(20)
            .Text(text ?? string.Empty);

    private static void MoneyCell(IContainer cell, string text) =>
        cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4).MinHeight(20)
            .AlignRight().Text(text ?? string.Empty);

    /// <summary>
    /// Orders funds by SortOrder first, then by name ignoring case in the current culture. For
    /// example, SortOrder 1 "missions" precedes SortOrder 2 "Building", and two funds with equal
    /// SortOrder fall back to alphabetical order.
    /// </summary>
    private static int CompareFunds(FundSubtotal left, FundSubtotal right)
    {
        int order = left.SortOrder.CompareTo(right.SortOrder);
        if (order != 0)
        {
            return order;
        }
        return string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase);
    }
}
