/*
 * Turns a class-count summary into PDF bytes with QuestPDF. Each page gets a header with the
 * optional ministry name, the title and the date range, then the summary's formatted text, then a
 * footer page number. A null summary is replaced by one for today alone. Any failure while
 * composing is logged and returns an empty array instead of throwing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;

using QuestPDF.Fluent;
using QuestPDF.Helpers;

using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo
{
    /// <summary>
    /// The Sunday School class-count letter as a PDF: the ministry's name, the title, the date range, the
    /// count summary, and page numbers.
    /// </summary>
    public static class SundaySchoolClassCountPdf
    {
        public static byte[] Build(ClassCountSummary summary, string? ministryName)
        {
            if (summary is null)
            {
                // Both ends of the range are today and the other inputs are null, so the letter
                // still has a range to print.
                summary = SundaySchoolClassCountRules.Summarize(DateTime.Today, DateTime.Today, null, null, null);
            }
            FormBulletin.ConfigureQuestPDF();
            // A blank name becomes empty, and the header then leaves out the name row.
            string church = string.IsNullOrWhiteSpace(ministryName) ? string.Empty : ministryName.Trim();
            string body = SundaySchoolClassCountRules.FormatText(summary, false);
            try
            {
                return Document.Create(container => container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(0.6f, Unit.Inch);
                    page.DefaultTextStyle(style => style.FontSize(11).FontFamily(OutputFonts.DocumentFamily));
                    page.Header().Column(column =>
                    {
                        if (church.Length > 0)
                        {
                            column.Item().Text(church).FontSize(16).SemiBold();
                        }
                        // The 2-point gap is added only when a name row sits above the title.
                        column.Item().PaddingTop(church.Length > 0 ? 2 : 0).Text(Strings.Get("ClassCount_LetterTitle")).FontSize(18).SemiBold();
                        column.Item().PaddingTop(4).Text(string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_Range"), summary.From.ToString("d", CultureInfo.CurrentCulture), summary.To.ToString("d", CultureInfo.CurrentCulture)));
                        column.Item().PaddingTop(6).LineHorizontal(1);
                    });
                    page.Content().PaddingTop(12).Text(body);
                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Get("ClassCount_Page") + " ");
                        text.CurrentPageNumber();
                    });
                })).GeneratePdf();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not build the Sunday School class-count PDF.", ex);
                // Callers must treat a zero-length result as no PDF.
                return Array.Empty<byte>();
            }
        }
    }


}
