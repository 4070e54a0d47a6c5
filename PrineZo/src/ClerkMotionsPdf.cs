/*
 * Builds a Letter-size PDF listing motions and votes. The church name sits in the header, followed
 * by title, time and optional attendance, then each non-blank line as its own paragraph, with
 * "current / total" page numbers in the footer. Lines are printed as given, without the Markdown
 * handling used for minutes.
 */
using QuestPDF.Fluent;
namespace PrineZo
{
    public static class ClerkMotionsPdf
    {
        /// <summary>
        /// Fixed download name, unlike the title-based minutes name.
        /// </summary>
        public const string FileName="motions-and-votes.pdf";
        public static byte[] Build(string? church,string? title,string? when,string? attendance,IReadOnlyList<string> lines)
        {
            QuestPDF.Settings.License=QuestPDF.Infrastructure.LicenseType.Community;
            return Document.Create(container=>container.Page(page=>
            {
                page.Size(QuestPDF.Helpers.PageSizes.Letter);
                page.Margin(48,QuestPDF.Infrastructure.Unit.Point);
                page.DefaultTextStyle(style=>style.FontFamily("Segoe UI").FontSize(12).FontColor("#1C1917"));
                page.Header().Text(church??string.Empty).FontSize(13);
                page.Content().PaddingTop(12).Column(column=>
                {
                    column.Item().Text(title??string.Empty).FontSize(18);
                    column.Item().PaddingTop(4).Text(when??string.Empty).FontSize(12);
                    // Only attendance is skipped when blank; church, title and time are printed
                    // even when empty.
                    if(!string.IsNullOrWhiteSpace(attendance))
                        column.Item().PaddingTop(4).Text(attendance).FontSize(12);
                    foreach(var line in lines)
                    {
                        if(string.IsNullOrWhiteSpace(line))
                            continue;
                        column.Item().PaddingTop(8).Text(line).FontSize(12);
                    }
                });
                page.Footer().AlignRight().Text(text=>
                {
                    text.CurrentPageNumber().FontSize(10);
                    text.Span(" / ").FontSize(10);
                    text.TotalPages().FontSize(10);
                });
            })).GeneratePdf();
        }
    }
}
