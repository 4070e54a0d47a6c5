/*
 * Renders a letter-size PDF handout with a title, a long-form date and one text block per
 * non-blank line, and returns the file as bytes. When no list name is given, the title falls back
 * to a localized default.
 */
using System;
using System.Collections.Generic;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
    // Builds the per-class prayer handout for printing.
    //
    // The lines are printed in the order given; this does no reordering.
    public static class PrayerHandoutPdf
    {
        public static byte[] Build(string listName, DateTime when, IReadOnlyList<string> lines)
        {
            // The QuestPDF license is set on every call, before any document is built, because
            // generation requires it.
            QuestPDF.Settings.License = LicenseType.Professional;

            string title = string.IsNullOrWhiteSpace(listName)
                ? Strings.Get("ClassPrayer_PrintTitle")
                : listName.Trim();
            // The "D" format is the current culture's long date pattern.
            string date = when.ToString("D");

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(0.6f, Unit.Inch);
                    page.DefaultTextStyle(style =>
                        style.FontSize(20).FontFamily(OutputFonts.DocumentFamily));

                    page.Content().Column(column =>
                    {
                        column.Item().Text(title).FontSize(28).SemiBold();
                        column.Item().PaddingTop(4).Text(date).FontSize(16);

                        // A null list still produces a valid page holding just the title and date.
                        if (lines == null)
                        {
                            return;
                        }

                        foreach (string raw in lines)
                        {
                            // Null entries become empty, and whitespace-only entries are then
                            // dropped rather than printed as blank gaps.
                            string line = (raw ?? string.Empty).Trim();
                            if (line.Length == 0)
                            {
                                continue;
                            }

                            column.Item().PaddingTop(8).Text(line);
                        }
                    });
                });
            }).GeneratePdf();
        }
    }
}
