/*
 * Renders the names-and-phone-numbers section as QuestPDF pages. AddPages has
 * ChurchDirectoryPhoneList.Paginate split the sorted entries into pages of columns, then adds one
 * page per chunk, each drawn by ComposePage with its 1-based number and the total count.
 * ComposePage applies the shared binder layout, then draws a foreground footer, a title header
 * with a rule, and a two-column list whose row heights come from
 * ChurchDirectoryPhoneList.LinesFor. When pagination yields nothing, no page is added unless an
 * empty page is requested.
 */
using System.Collections.Generic;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using Color = QuestPDF.Infrastructure.Color;

namespace PrineZo;

/// <summary>
/// Church Directory의 NAMES AND PHONE NUMBERS 섹션.
/// </summary>
public static class ChurchDirectoryPhoneListPages
{
    /// <summary>
    /// Fill for odd-indexed rows (1, 3, 5…) in each column, giving alternating bands.
    /// </summary>
    public const string BandColor = "#F1F3F6";

    /// <summary>
    /// Tried after the caller's font family so Korean text still finds glyphs when that family
    /// lacks them.
    /// </summary>
    private static readonly string[] KoreanFallback = ["Malgun Gothic", "NanumGothic"];

    /// <summary>
    /// Convenience overload: an empty entry list adds no page at all.
    /// </summary>
    public static void AddPages(
        IDocumentContainer container,
        IReadOnlyList<PhoneListEntry> sorted,
        string language,
        string printedOn,
        string fontFamily)
        => AddPages(container, sorted, language, printedOn, fontFamily, keepEmptyPage: false);

    public static void AddPages(
        IDocumentContainer container,
        IReadOnlyList<PhoneListEntry> sorted,
        string language,
        string printedOn,
        string fontFamily,
        bool keepEmptyPage)
    {
        // Each page is a list of columns, each column a list of entries; zero pages means nothing
        // to print.
        var pages = ChurchDirectoryPhoneList.Paginate(sorted);
        if (pages.Count == 0)
        {
            // The placeholder is numbered 1 of 1 and shows only the header and the empty-list
            // message.
            if (keepEmptyPage)
                container.Page(page => ComposePage(page, new List<List<PhoneListEntry>>(), language, printedOn, fontFamily, 1, 1));
            return;
        }
        for (var p = 0; p < pages.Count; p++)
        {
            // Copied into per-iteration locals because the for variable p is shared across
            // iterations; a lambda capturing p would see its final value if Page runs it later.
            var columns = pages[p];
            var number = p + 1;
            container.Page(page => ComposePage(page, columns, language, printedOn, fontFamily, number, pages.Count));
        }
    }

    public static void ComposePage(
        PageDescriptor page,
        List<List<PhoneListEntry>> columns,
        string language,
        string printedOn,
        string fontFamily,
        int pageNumber,
        int pageCount)
    {
        ChurchDirectoryBookPages.ApplyBinderLayout(page, string.Empty, fontFamily);

        var accent = Color.FromHex("#0F2747");
        var soft = Color.FromHex("#5B6472");
        var ink = Color.FromHex("#1A1A1A");
        var band = Color.FromHex(BandColor);
        // Fallback chain reused for every text element: caller's family first, then the Korean
        // fallbacks.
        var fonts = new List<string> { fontFamily };
        fonts.AddRange(KoreanFallback);

        // The footer sits in the foreground layer, pushed to the bottom inside 72pt left and 36pt
        // right padding, so it takes no height from the list's content flow.
        page.Foreground()
            .PaddingLeft(72, Unit.Point)
            .PaddingRight(36, Unit.Point)
            .AlignBottom()
            .PaddingBottom(14, Unit.Point)
            .Column(bottom =>
            {
                bottom
                    .Item()
                    .AlignCenter()
                    .Text(ChurchDirectoryBook.PhoneListFooter(language, pageNumber, pageCount))
                    .FontFamily(fonts.ToArray())
                    .FontSize(8)
                    .FontColor(ink);

                // The printed-on line is skipped for null, empty or whitespace-only text.
                if (!string.IsNullOrWhiteSpace(printedOn))
                {
                    bottom
                        .Item()
                        .PaddingTop(2, Unit.Point)
                        .AlignCenter()
                        .Text(printedOn)
                        .FontFamily(fonts.ToArray())
                        .FontSize(7.5f)
                        .FontColor(soft);
                }
            });

        page.DefaultTextStyle(style => style
            .FontFamily(fonts.ToArray())
            .FontSize(8.5f)
            .FontColor(ink)
            .LineHeight(1.1f));

        page.Content()
            .Column(column =>
            {
                // Header: title on the left, page indicator at the right margin.
                column.Item().Row(row =>
                {
                    row.RelativeItem().AlignBottom().Text(ChurchDirectoryBook.PhoneListTitle(language))
                        .FontSize(16)
                        .Bold()
                        .FontColor(accent)
                        .LineHeight(1);

                    // A single-page list gets no page indicator; with pageCount 3, page 2 shows
                    // the PhoneListPageLine text.
                    if (pageCount > 1)
                    {
                        row.AutoItem().AlignBottom().Text(ChurchDirectoryBook.PhoneListPageLine(language, pageNumber, pageCount))
                            .FontSize(8)
                            .FontColor(soft)
                            .LineHeight(1);
                    }
                });
                column.Item().PaddingTop(4, Unit.Point).PaddingBottom(8, Unit.Point)
                    .LineHorizontal(1, Unit.Point).LineColor(accent);

                // Stays false for a page with no columns or only empty ones; the empty-list
                // message then appears above the still-drawn two-column row.
                var anyEntries = false;
                foreach (var col in columns)
                {
                    if (col.Count > 0)
                    {
                        anyEntries = true;
                    }
                }
                if (!anyEntries)
                {
                    column.Item()
                        .PaddingTop(8, Unit.Point)
                        .Text(ChurchDirectoryBook.PhoneListEmpty(language))
                        .FontSize(11);
                }

                column.Item().Row(row =>
                {
                    // Always exactly two columns with an 18pt gutter; a column absent from the
                    // list is drawn empty so the other keeps half the width.
                    for (var c = 0; c < 2; c++)
                    {
                        if (c > 0)
                        {
                            row.ConstantItem(18, Unit.Point);
                        }
                        var entries = c < columns.Count ? columns[c] : new List<PhoneListEntry>();
                        row.RelativeItem().Column(list =>
                        {
                            for (var i = 0; i < entries.Count; i++)
                            {
                                var entry = entries[i];
                                var lines = ChurchDirectoryPhoneList.LinesFor(entry);
                                // Height is fixed at 11pt per line, so LinesFor = 2 gives 22pt;
                                // the text is clamped to the same line count so it cannot overflow
                                // the box.
                                IContainer rowContainer = list.Item().Height(lines * 11f, Unit.Point);
                                if (i % 2 == 1)
                                {
                                    rowContainer = rowContainer.Background(band);
                                }
                                rowContainer.PaddingHorizontal(2, Unit.Point).AlignMiddle().Row(line =>
                                {
                                    line.RelativeItem().Text(text =>
                                    {
                                        text.ClampLines(lines, "…");
                                        // Shows "Last, First" with the last name semibold; the
                                        // comma appears only when both parts exist, otherwise just
                                        // the first name.
                                        if (entry.Last.Length > 0)
                                        {
                                            text.Span(entry.Last).SemiBold();
                                            if (entry.First.Length > 0)
                                            {
                                                text.Span(", " + entry.First);
                                            }
                                        }
                                        else
                                        {
                                            text.Span(entry.First);
                                        }
                                    });
                                    // Fixed 72pt, one-line phone cell; when the phone is empty it
                                    // is omitted and the name spans the full row.
                                    if (entry.Phone.Length > 0)
                                    {
                                        line.ConstantItem(72, Unit.Point)
                                            .AlignRight()
                                            .Text(entry.Phone)
                                            .ClampLines(1, "…");
                                    }
                                });
                            }
                        });
                    }
                });
            });
    }
}
