/*
 * Builds one landscape Letter-size PDF from a list of aid entries that has already been filtered.
 * The page has a header with the optional ministry name and the form title, an eight-column table
 * with one row per entry, a right-aligned total, and a footer with the page number. BuildPdf sets
 * up QuestPDF, reads the ministry name from settings, lays out the whole document and then renders
 * it to bytes in a single GeneratePdf call. Header and Cell keep the styling of heading cells and
 * body cells the same. Nothing here sorts or filters, so rows print in list order.
 */
namespace PrineZo;

using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

/// <summary>
/// Turns a prepared list of past help history into a landscape PDF.
/// </summary>
public static class BenevolenceReport
{
    /// <summary>
    /// Builds a landscape PDF over the prepared list. One line each, under the
    /// column labels.
    /// </summary>
    /// <param name="rows">Already filtered.</param>
    public static byte[] BuildPdf(IReadOnlyList<BenevolenceLogEntry> rows)
    {
        // This runs before any document is described or generated, so it has to stay ahead of
        // Document.Create.
        FormBulletin.ConfigureQuestPDF();
        var ministry = MinistryName();
        // A null list is treated as empty, which gives a table with only its heading row and a
        // total computed over no entries.
        var lines = rows ?? Array.Empty<BenevolenceLogEntry>();
        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.Letter.Landscape());
                page.Margin(0.6f, Unit.Inch);
                page.DefaultTextStyle(style => style.FontSize(11).FontFamily(OutputFonts.DocumentFamily));

                page.Header().Column(column =>
                {
                    if (ministry.Length > 0)
                    {
                        column.Item().Text(ministry).FontSize(16).SemiBold();
                    }

                    // With no ministry line the top padding drops to zero, so the title sits at
                    // the top of the header.
                    column.Item().PaddingTop(ministry.Length == 0 ? 0 : 2).Text(Strings.Get("BenevolenceAid_Form_Text")).FontSize(20).SemiBold();
                    column.Item().PaddingTop(6).LineHorizontal(1);
                });

                page.Content().PaddingTop(12).Column(body =>
                {
                    body.Item().Table(table =>
                    {
                        // There are eight relative widths with a sum of 10.7, so the person column
                        // gets 1.8/10.7, about 17% of the width. The eight Header calls and the
                        // eight Cell calls per row must match this count, because QuestPDF fills
                        // cells left to right and one extra or missing cell shifts every later
                        // cell.
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(1.1f);
                            columns.RelativeColumn(1.8f);
                            columns.RelativeColumn(1.2f);
                            columns.RelativeColumn(1.2f);
                            columns.RelativeColumn(1.1f);
                            columns.RelativeColumn(1.6f);
                            columns.RelativeColumn(1.3f);
                            columns.RelativeColumn(1.4f);
                        });

                        // QuestPDF repeats a table header on each page, so long lists keep their
                        // column labels.
                        table.Header(header =>
                        {
                            Header(header, Strings.Get("BenevolenceAid_ColumnDate"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnPerson"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnKind"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnRequested"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnGiven"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnStatus"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnFund"));
                            Header(header, Strings.Get("BenevolenceAid_ColumnPaid"));
                        });

                        foreach (var row in lines)
                        {
                            // The invariant culture keeps the date as month/day/four-digit year
                            // with no leading zeros, whatever the machine culture is.
                            Cell(table, row.RequestedOn.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                            Cell(table, row.RecipientName);
                            Cell(table, BenevolenceKind.Label(row.HelpKind));
                            // Currency is always shown in en-US format, so 1234.5 prints as
                            // $1,234.50 on any machine.
                            Cell(table, row.AmountRequested.ToString("C", System.Globalization.CultureInfo.GetCultureInfo("en-US")));
                            var given = BenevolenceRules.GivenAmount(row);
                            // A given amount of zero or less leaves the cell blank instead of
                            // printing $0.00.
                            Cell(table, given > 0m ? given.ToString("C", System.Globalization.CultureInfo.GetCultureInfo("en-US")) : string.Empty);
                            // The status shown depends on both the stored status and the pay
                            // method.
                            Cell(table, BenevolenceLife.Label(BenevolenceLife.FromStored(row.Status, row.PayMethod)));
                            Cell(table, row.FundName);
                            var paid = BenevolencePay.Label(row.PayMethod);
                            // When the pay label is empty, only the detail is shown. Otherwise the
                            // two are joined with a space, so label L and detail D give "L D".
                            if (row.PayDetail.Length > 0)
                            {
                                paid = paid.Length == 0 ? row.PayDetail : paid + " " + row.PayDetail;
                            }

                            Cell(table, paid);
                        }
                    });

                    // The total text is built from the same lines as the table, so it covers
                    // exactly the printed rows.
                    body.Item().PaddingTop(10).AlignRight().Text(BenevolenceRules.TotalGivenLabel(lines))
                        .FontSize(12).SemiBold();
                });

                page.Footer().AlignRight().Text(text =>
                {
                    text.Span(Strings.Gen_Pdf_Page);
                    text.CurrentPageNumber();
                });
            });
        });

        return document.GeneratePdf();
    }

    private static void Header(TableCellDescriptor header, string text)
    {
        // Heading cells use 9-point semibold text with 4 points of padding below.
        header.Cell().PaddingBottom(4).Text(text).FontSize(9).SemiBold();
    }

    private static void Cell(TableDescriptor table, string text)
    {
        // A null value prints as an empty cell, so each row still fills all eight columns.
        table.Cell().PaddingVertical(2).Text(text ?? string.Empty).FontSize(9);
    }

    private static string MinistryName()
    {
        // A blank or whitespace-only setting counts as no ministry name, which drops the name line
        // from the header.
        var value = Properties.Settings.Default.MinistryName;
        if (!string.IsNullOrWhiteSpace(value))
        {
            return value.Trim();
        }

        return string.Empty;
    }
}
