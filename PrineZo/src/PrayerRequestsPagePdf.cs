/*
 * Writes the dated Prayer Requests page as a letter-size PDF straight to a path, and names that
 * file for a PowerPoints folder. Write lays out a header that repeats on each page, one block per
 * request line, and a "page X of Y" footer. FillPrayerItem decides how each block's summary and
 * detail appear. Labels and the file name pattern come from localized strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
    public static class PrayerRequestsPagePdf
    {
        public static string FileName(DateTime day)
        {
            // The localized pattern receives the day as a short month name, a two-digit day and a
            // four-digit year in the current culture.
            return string.Format(
                CultureInfo.CurrentCulture,
                Strings.Gen_Pdf_PrayerFile,
                day.ToString("MMM dd yyyy", CultureInfo.CurrentCulture));
        }

        // The Prayer Requests PDF path inside the given PowerPoints folder, or empty when no
        // folder is set.
        public static string PathInPowerPointsFolder(string powerPointsFolder, DateTime day)
        {
            string folder = (powerPointsFolder ?? string.Empty).Trim();
            // A whitespace-only folder counts as unset, and the empty result means there is
            // nowhere to save.
            return folder.Length == 0 ? string.Empty : Path.Combine(folder, FileName(day));
        }

        public static void Write(string path, DateTime day, IReadOnlyList<PrayerRequestsPagePdf.Line> lines)
        {
            QuestPDF.Settings.License = LicenseType.Professional;
            IReadOnlyList<PrayerRequestsPagePdf.Line> printed = lines;

            Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(48);
                    page.DefaultTextStyle(style => style.FontSize(12));
                    page.Header().Column(column =>
                    {
                        column.Item().Text(Strings.Gen_Pdf_PrayerTitle).FontSize(22).SemiBold();
                        column.Item().PaddingTop(4).Text(day.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture)).FontSize(14);
                    });
                    page.Content().PaddingTop(18).Column(column =>
                    {
                        // An empty list prints a localized "none" message instead of leaving the
                        // page body empty.
                        if (printed.Count == 0)
                        {
                            column.Item().Text(Strings.Gen_Pdf_PrayerNone);
                            return;
                        }

                        foreach (PrayerRequestsPagePdf.Line item in printed)
                        {
                            // Both fields pass through StripLeadingMarker before the emptiness
                            // check, so a line is skipped only when nothing remains of either.
                            string summary = PrintedListText.StripLeadingMarker(item.Summary);
                            string detail = PrintedListText.StripLeadingMarker(item.Detail);
                            if (summary.Length == 0 && detail.Length == 0)
                            {
                                continue;
                            }

                            // The column passed to FillPrayerItem is a fresh inner column for this
                            // request, padded off from the next one.
                            column.Item().PaddingBottom(12).Column(item => FillPrayerItem(item, summary, detail));
                        }
                    });
                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                        text.Span(Strings.Gen_Pdf_Of);
                        text.TotalPages();
                    });
                });
            }).GeneratePdf(path);
        }

        private static void FillPrayerItem(ColumnDescriptor item, string summary, string detail)
        {
            // The heading is the summary, or the detail when the summary is empty.
            item.Item().Text(summary.Length == 0 ? detail : summary).FontSize(14).SemiBold();
            // When summary and detail are identical, only the heading appears.
            if (detail.Length > 0 && !string.Equals(detail, summary, StringComparison.Ordinal))
            {
                item.Item().PaddingTop(2).Text(detail);
            }
        }

        /// <summary>
        /// Both properties are init-only. A default Line carries null strings, which
        /// StripLeadingMarker receives as they are.
        /// </summary>
        public readonly struct Line
        {
            public string Summary { get; init; }

            public string Detail { get; init; }
        }
    }
}
