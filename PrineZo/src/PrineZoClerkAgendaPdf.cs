/*
 * Renders a meeting agenda as a Letter-size PDF with QuestPDF and returns the file's bytes. Build
 * puts the church name in the page header, then the meeting title, time and optional place, then
 * walks the print lines in order. For each line it asks ClerkAgendaRules.NextPrintedHeading
 * whether a section heading goes first, and it prints a localized placeholder for empty sections.
 * A footer shows a localized page label and the page number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
    /// <summary>One agenda line in print order — a heading when the section changes.</summary>
    public sealed class ClerkAgendaPrintLine
    {
        public string Section { get; init; } = string.Empty;

        public string Title { get; init; } = string.Empty;

        /// <summary>
        /// Marks a section with no items; the line prints the localized none text instead of its
        /// title.
        /// </summary>
        public bool EmptySection { get; init; }
    }

    public static class ClerkAgendaPdf
    {
        public static byte[] Build(
            string church,
            string meeting,
            string when,
            string place,
            IReadOnlyList<ClerkAgendaPrintLine> lines,
            CultureInfo culture)
        {
            QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Professional;
            // Looked up once before layout and reused for every empty section.
            string none = Strings.Get("ClerkAgenda_None", culture);
            return Document.Create(container => container.Page(page =>
            {
                page.Size(PageSizes.Letter);
                page.Margin(48);
                page.DefaultTextStyle(style => style.FontFamily("Segoe UI").FontSize(12).FontColor("#1C1917"));
                page.Header().Text(church ?? string.Empty).FontSize(13);
                page.Content().PaddingTop(12).Column(column =>
                {
                    column.Item().Text(meeting ?? string.Empty).FontSize(18);
                    column.Item().PaddingTop(4).Text(when ?? string.Empty).FontSize(12);
                    if (!string.IsNullOrWhiteSpace(place))
                        column.Item().Text(place).FontSize(12);
                    string lastSection = string.Empty;
                    int itemOrdinal = 0;
                    foreach (ClerkAgendaPrintLine entry in lines)
                    {
                        // Both counters are passed by reference and carried from line to line, so
                        // each decision depends on the sections already seen; null means no new
                        // heading is printed.
                        string heading = ClerkAgendaRules.NextPrintedHeading(
                            ref lastSection,
                            ref itemOrdinal,
                            entry.Section);
                        if (heading != null)
                            column.Item().PaddingTop(12).Text(heading).FontSize(14);
                        if (entry.EmptySection)
                            column.Item().PaddingTop(4).Text(none).FontSize(12);
                        else if (!ClerkAgendaRules.SameHeading(entry.Section, entry.Title))
                            column.Item().PaddingTop(4).Text(entry.Title).FontSize(12);
                    }
                });
                page.Footer().AlignRight().Text(text =>
                {
                    text.Span(Strings.Get("ClerkAgenda_Page", culture) + " ").FontSize(10);
                    // QuestPDF fills in the number separately on each page.
                    text.CurrentPageNumber().FontSize(10);
                });
            })).GeneratePdf();
        }
    }
}
