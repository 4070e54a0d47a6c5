/*
 * Builds the roll PDF: a first page with church, meeting and time headings and the text lines that
 * ClerkRollRules.PdfPlan lays out, followed by one page per non-empty scan image. Localized
 * summary, met, not-met and visitor words come from Strings for the given culture and are handed
 * to the plan.
 */
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
    public static class ClerkRollPdf
    {
        public static byte[] Build(string church, string meeting, string when, RollTotals totals, IReadOnlyList<RollPerson> people, IReadOnlyList<byte[]> scans, CultureInfo culture)
        {
            // The QuestPDF Community license is set on every call, before the document is
            // generated.
            QuestPDF.Settings.License = LicenseType.Community;
            // The met word follows totals.Met, while the not-met word is also passed to the plan
            // on its own.
            string metWord = Strings.Get(totals.Met ? "ClerkRoll_Met" : "ClerkRoll_NotMet", culture);
            // The plan receives the raw scan count, null and empty entries included, while only
            // non-empty arrays get image pages below.
            List<RollPdfLine> plan = ClerkRollRules.PdfPlan(
                totals,
                people,
                scans != null ? scans.Count : 0,
                Strings.Get("ClerkRoll_PdfSummary", culture),
                metWord,
                Strings.Get("ClerkRoll_NotMet", culture),
                Strings.Get("ClerkRoll_PdfVisitor", culture));
            var images = new List<byte[]>();
            if (scans != null)
            {
                foreach (var one in scans)
                {
                    if (one != null && one.Length > 0)
                    {
                        images.Add(one);
                    }
                }
            }

            byte[] document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(48);
                    page.DefaultTextStyle(style => style.FontFamily("Segoe UI").FontSize(12).FontColor("#1C1917"));
                    page.Header().Column(column =>
                    {
                        column.Item().Text(church ?? string.Empty).FontSize(13);
                        column.Item().Text(meeting ?? string.Empty).FontSize(18);
                        column.Item().Text(when ?? string.Empty).FontSize(12);
                    });
                    page.Content().PaddingTop(12).Column(column =>
                    {
                        foreach (RollPdfLine row in plan)
                        {
                            // Rows with role scan produce no text here; the scans appear as their
                            // own pages after the first.
                            if (row.Role == "scan")
                            {
                                continue;
                            }
                            // Summary rows use 14 point text with no top gap; other rows get 4
                            // points of padding at 12 point.
                            column.Item().PaddingTop(row.Role == "summary" ? 0 : 4).Text(row.Text)
                                .FontSize(row.Role == "summary" ? 14 : 12);
                        }
                    });
                });
                // Each image gets a Letter page with a narrower 24 point margin and is scaled to
                // fit the content area.
                foreach (var image in images)
                {
                    container.Page(page =>
                    {
                        page.Size(PageSizes.Letter);
                        page.Margin(24);
                        page.Content().Image(image).FitArea();
                    });
                }
            }).GeneratePdf();
            return document;
        }
    }
}
