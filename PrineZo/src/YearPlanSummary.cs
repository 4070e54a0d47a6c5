/*
 * Renders the year plan summary as a Letter-size PDF with 0.6-inch margins. The header shows the
 * trimmed ministry name when given, a 'Year plan' title and a rule. The body is the text from
 * YearPlanRules.SummaryText, and the footer numbers the pages. An exception while building or
 * generating the document is logged and returns an empty array, so callers must treat zero length
 * as failure. The QuestPDF setup call and the text building sit outside that guard.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo;

public static class YearPlanSummary
{
    public static byte[] BuildPdf(int year, IReadOnlyList<YearPlanItemModel>? items, IReadOnlyList<YearPlanMinistryComparison>? comparison, string? ministryName)
    {
        FormBulletin.ConfigureQuestPDF();
        string body = YearPlanRules.SummaryText(year, items, comparison);
        string church = string.IsNullOrWhiteSpace(ministryName) ? string.Empty : ministryName.Trim();
        try
        {
            Document document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(0.6f, Unit.Inch);
                    page.DefaultTextStyle(style => style.FontSize(12f).FontFamily(OutputFonts.DocumentFamily));
                    page.Header().Column(column =>
                    {
                        if (church.Length > 0)
                        {
                            column.Item().Text(church).FontSize(16f).SemiBold();
                        }
                        // The title drops its top padding when no ministry line sits above it.
                        column.Item().PaddingTop(church.Length > 0 ? 2f : 0f).Text("Year plan " + year.ToString(System.Globalization.CultureInfo.InvariantCulture)).FontSize(20f).SemiBold();
                        column.Item().PaddingTop(6f).LineHorizontal(1f);
                    });
                    page.Content().PaddingTop(12f).Text(body);
                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span("Page ");
                        text.CurrentPageNumber();
                    });
                });
            });
            return document.GeneratePdf();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not build the year plan PDF.", ex);
            return Array.Empty<byte>();
        }
    }
}
