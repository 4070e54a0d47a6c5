/*
 * Builds a landscape Letter PDF table of neighborhood statistics and returns its bytes. QuestPDF
 * is set up first, then a single page template holds a header (optional church name, title, source
 * line), a table whose age columns follow CensusNeighborhoods.AgeBands, and a page-number footer.
 * Null inputs become empty values, so a missing list still yields a titled table with only its
 * header row. Any exception during generation is logged and an empty byte array comes back, so
 * callers test the length rather than catch.
 */
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo;

/// <summary>
/// The PDF of the neighborhoods' statistics — miles, homes, visited and the age bands.
/// Landscape, one row per neighborhood. When it cannot be built, the failure is logged and
/// an empty array comes back.
/// </summary>
public static class CensusAgeReportPdf
{
    public static byte[] Build(string church, IReadOnlyList<CensusNeighborhood> places)
    {
        // Called before Document.Create, so the shared QuestPDF setup is in place before any page
        // is laid out.
        FormBulletin.ConfigureQuestPDF();
        var rows = places ?? [];
        var ministry = church ?? string.Empty;
        try
        {
            var bytes = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter.Landscape());
                    page.Margin(0.5f, Unit.Inch);
                    page.DefaultTextStyle(style => style.FontSize(10).FontFamily(OutputFonts.DocumentFamily));

                    page.Header().Column(column =>
                    {
                        // With no church name the line is left out, and the report title becomes
                        // the top line.
                        if (ministry.Length > 0)
                            column.Item().Text(ministry).FontSize(13).SemiBold();
                        column.Item().Text(Strings.Get("Census_AgeReport")).FontSize(17).SemiBold();
                        column.Item().Text(string.Format(CultureInfo.CurrentCulture, Strings.Get("Census_Source"),
                            2024)).FontSize(9);
                    });

                    page.Content().PaddingTop(8).Table(table =>
                    {
                        // Four fixed columns, then one per age band. QuestPDF fills cells left to
                        // right and wraps by column count, so the header and each row must add
                        // exactly this many cells in this order, or every later cell shifts. With
                        // five bands, for example, the widths total 4 + 1.4 × 8 = 15.2, so the
                        // neighborhood column gets about 26% of the width.
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(4);
                            columns.RelativeColumn(1.4f);
                            columns.RelativeColumn(1.4f);
                            columns.RelativeColumn(1.4f);
                            foreach (var _ in CensusNeighborhoods.AgeBands) columns.RelativeColumn(1.4f);
                        });
                        table.Header(header =>
                        {
                            header.Cell().Text(Strings.Get("Census_ColNeighborhood")).SemiBold();
                            header.Cell().AlignRight().Text(Strings.Get("Census_ColMiles")).SemiBold();
                            header.Cell().AlignRight().Text(Strings.Get("Census_ColHomes")).SemiBold();
                            header.Cell().AlignRight().Text(Strings.Get("Census_ColVisited")).SemiBold();
                            // Each band value doubles as the Strings key for its column heading.
                            foreach (var value in CensusNeighborhoods.AgeBands)
                                header.Cell().AlignRight().Text(Strings.Get(value)).SemiBold();
                        });

                        foreach (var place in rows)
                        {
                            table.Cell().PaddingTop(4).Text(place.Label);
                            table.Cell().PaddingTop(4).AlignRight().Text(place.Miles.ToString("0.0", CultureInfo.CurrentCulture));
                            // Homes is null until loaded and prints a dash; N0 groups digits in
                            // the current culture, so 1234 reads "1,234" under en-US.
                            table.Cell().PaddingTop(4).AlignRight()
                                .Text(place.Homes is { } homes ? homes.ToString("N0", CultureInfo.CurrentCulture) : "—");
                            table.Cell().PaddingTop(4).AlignRight().Text(place.Visited.ToString("N0", CultureInfo.CurrentCulture));
                            // Loops over AgeBands rather than place.Ages, so every row has the
                            // same cell count: Ages that are empty or short get dashes for the
                            // missing bands, and any extra entries are dropped.
                            for (var i = 0; i < CensusNeighborhoods.AgeBands.Length; i++)
                            {
                                var value = i < place.Ages.Length ? place.Ages[i].ToString("N0", CultureInfo.CurrentCulture) : "—";
                                table.Cell().PaddingTop(4).AlignRight().Text(value);
                            }
                        }
                    });

                    // Prints "current / total", such as "2 / 3".
                    page.Footer().AlignCenter().Text(text =>
                    {
                        text.CurrentPageNumber();
                        text.Span(" / ");
                        text.TotalPages();
                    });
                });
            }).GeneratePdf();
            return bytes;
        }
        catch (Exception ex)
        {
            // Any failure ends with a log entry and an empty array.
            SimpleFileLogger.LogWarning("The neighborhood Age report could not be printed.", ex);
            return Array.Empty<byte>();
        }
    }
}
