/*
 * Builds a Letter-size PDF listing totals per fund and per donor for a date range. The sums come
 * from GivingAccountantExport.Totals, so rows it skips are left out here too, and the private
 * Table helper draws each list under the page header.
 */
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo;

/// <summary>Small PDF for accountants: totals by fund and by donor.</summary>
public static class GivingAccountantPdf
{
    public static byte[] Build(string churchName, DateTime start, DateTime end, IReadOnlyList<GivingExportRow> rows)
    {
        // QuestPDF setup is done through FormBulletin before the document is created.
        FormBulletin.ConfigureQuestPDF();
        // A null row list yields empty totals, so each table prints its None line.
        rows ??= Array.Empty<GivingExportRow>();
        var (funds, donors) = GivingAccountantExport.Totals(rows);
        // A blank church name falls back to the generic title.
        string title = string.IsNullOrWhiteSpace(churchName) ? "Giving summary" : churchName.Trim();
        var document = QuestPDF.Fluent.Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.Letter);
                page.Margin(36);
                page.DefaultTextStyle(style => style.FontSize(11));
                page.Header().Column(column =>
                {
                    column.Item().Text(title).FontSize(18).SemiBold();
                    // Header dates use the current culture, unlike the invariant dates in the CSV
                    // and the e-mail.
                    column.Item().PaddingTop(4).Text(
                        "Giving summary " + start.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture)
                        + " – " + end.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture));
                    column.Item().PaddingTop(6).Text(Strings.StripeGiving_GrossNote).FontSize(9).FontColor(Colors.Grey.Darken2);
                });
                page.Content().PaddingTop(16).Column(column =>
                {
                    column.Item().Text("By fund").FontSize(14).SemiBold();
                    Table(column, funds);
                    column.Item().PaddingTop(16).Text("By donor").FontSize(14).SemiBold();
                    Table(column, donors);
                });
                // The footer shows the running page number when the lists run past one page.
                page.Footer().AlignRight().Text(text =>
                {
                    text.Span("Page ");
                    text.CurrentPageNumber();
                });
            });
        });
        return document.GeneratePdf();
    }

    /// <summary>
    /// Draws two columns: names take the remaining width and amounts a fixed 90 points,
    /// right-aligned in invariant 0.00 form. An empty list still gets one None row with 0.00, so a
    /// section is never blank.
    /// </summary>
    private static void Table(ColumnDescriptor column, List<KeyValuePair<string, decimal>> rows)
    {
        column.Item().PaddingTop(6).Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                columns.RelativeColumn();
                columns.ConstantColumn(90);
            });
            table.Header(header =>
            {
                header.Cell().Text("Name").SemiBold();
                header.Cell().AlignRight().Text("Amount").SemiBold();
            });
            if (rows.Count == 0)
            {
                table.Cell().Text("None");
                table.Cell().AlignRight().Text("0.00");
                return;
            }
            foreach (var pair in rows)
            {
                table.Cell().Text(pair.Key);
                table.Cell().AlignRight().Text(pair.Value.ToString("0.00", CultureInfo.InvariantCulture));
            }
        });
    }
}
