/*
 * Builds a Letter-size PDF whose content is one text block from BudgetRules.ReportText. The block
 * sits under a title header with a rule and above a right-aligned page-number footer. Empty report
 * text and any failure during generation both return an empty byte array, so an empty result
 * stands for either case.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace PrineZo
{
  /// <summary>
  /// Turns a budget into a printable PDF.
  /// </summary>
  public static class BudgetReport
  {
    public static byte[] BuildPdf(BudgetModel budget, IReadOnlyList<BudgetComparisonRow> rows, DateTime rangeStart, DateTime rangeEnd, string church)
    {
      FormBulletin.ConfigureQuestPDF();
      var body = BudgetRules.ReportText(budget, rows, rangeStart, rangeEnd, church);
      if (body.Length == 0) return Array.Empty<byte>();
      // A null budget still gets a title: 'Budget report ' with no year.
      var title = "Budget report " + (budget != null ? budget.Year.ToString(CultureInfo.InvariantCulture) : string.Empty);
      try
      {
        return Document.Create(container =>
        {
          container.Page(page =>
          {
            page.Size(PageSizes.Letter);
            page.Margin(0.6f, Unit.Inch);
            page.DefaultTextStyle(style => style.FontSize(11f).FontFamily(OutputFonts.DocumentFamily));
            page.Header().Column(column =>
            {
              column.Item().Text(title).FontSize(20f).SemiBold();
              column.Item().PaddingTop(6f).LineHorizontal(1f);
            });
            // The whole report is one Text element, so long content flows onto further pages, and
            // each page repeats the header and footer.
            page.Content().PaddingTop(12f).Text(body);
            page.Footer().AlignRight().Text(text =>
            {
              text.Span("Page ");
              text.CurrentPageNumber();
            });
          });
        }).GeneratePdf();
      }
      catch (Exception exception)
      {
        // The exception is logged and not rethrown, so a failed build returns the same empty array
        // as an empty report.
        SimpleFileLogger.LogError("Could not build the budget PDF.", exception);
        return Array.Empty<byte>();
      }
    }
  }
}
