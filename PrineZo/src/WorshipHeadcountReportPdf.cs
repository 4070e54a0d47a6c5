using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo
{
    /// <summary>The headcount report as a PDF: the report's summary text on a letter page.</summary>
    public static class WorshipHeadcountReportPdf
    {
        /// <summary>One line of the summary a paragraph; an empty summary gives no PDF (an empty array).</summary>
        public static byte[] Build(string letter)
        {
            string text = (letter ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return Array.Empty<byte>();
            }

            // QuestPDF has to be configured before Document.Create runs.
            FormBulletin.ConfigureQuestPDF();
            string title = Strings.Get("Headcount_ReportTitle");
            string printed = DateTime.Now.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            string[] lines = text.Replace("\r\n", "\n").Split('\n');

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(0.6f, Unit.Inch);
                    page.DefaultTextStyle(style => style.FontSize(12).FontFamily(OutputFonts.DocumentFamily));
                    page.Header().Column(column =>
                    {
                        column.Item().Text(title).FontSize(20).SemiBold();
                        column.Item().PaddingTop(2)
                            .Text(string.Format(CultureInfo.CurrentCulture, Strings.Gen_Pdf_Printed, printed))
                            .FontSize(10).FontColor(Colors.Grey.Darken1);
                    });
                    page.Content().PaddingTop(16).Column(column =>
                    {
                        foreach (string line in lines)
                        {
                            column.Item().PaddingBottom(4).Text(line.TrimEnd());
                        }
                    });
                });
            }).GeneratePdf();
        }
    }
}
