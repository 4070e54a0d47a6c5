/*
 * Lays out a Letter-size PDF with one summary table and returns its bytes, headed by an optional
 * church name and a translated title. Rows are written in the order given, one table row each. Any
 * error while building the document is logged and yields an empty byte array.
 */
using QuestPDF.Fluent;

namespace PrineZo
{
    /// <summary>
    /// Builds a plain PDF with one line per summary row, for printing.
    /// </summary>
    public static class CanvassSummaryPdf
    {
        /// <summary>A table of area, team, class or group, visited, prospects, visit requests and prayers, in the order it is handed in.</summary>
        public static byte[] Build(string church, System.Collections.Generic.IReadOnlyList<CanvassSummaryRow> rows)
        {
            PrineZo.Forms.FormBulletin.ConfigureQuestPDF();
            System.Collections.Generic.IReadOnlyList<CanvassSummaryRow> lines = rows ?? System.Array.Empty<CanvassSummaryRow>();
            string ministry = church ?? string.Empty;
            try
            {
                return Document.Create(container =>
                {
                    container.Page(page =>
                    {
                        page.Size(QuestPDF.Helpers.PageSizes.Letter);
                        page.Margin(0.55f, QuestPDF.Infrastructure.Unit.Inch);
                        page.DefaultTextStyle(style => style.FontSize(11).FontFamily(OutputFonts.DocumentFamily));

                        page.Header().Column(column =>
                        {
                            // The church line is left out when the name is null or empty, so the
                            // title moves to the top of the header.
                            if (ministry.Length > 0)
                            {
                                column.Item().Text(ministry).FontSize(14).SemiBold();
                            }

                            column.Item().Text(Strings.Get("Canvass_SummaryTitle")).FontSize(18).SemiBold();
                        });

                        page.Content().PaddingTop(8).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // The seven widths add to 13 parts. With 7.4 inches inside the
                                // margins, each name column gets about 1.7 inches and each count
                                // column about 0.57 inches.
                                columns.RelativeColumn(3);
                                columns.RelativeColumn(3);
                                columns.RelativeColumn(3);
                                columns.RelativeColumn(1);
                                columns.RelativeColumn(1);
                                columns.RelativeColumn(1);
                                columns.RelativeColumn(1);
                            });
                            // The table fills cells left to right, so the seven header cells must
                            // match the seven columns. A new column needs a cell here and in every
                            // row.
                            table.Header(header =>
                            {
                                header.Cell().Text(Strings.Get("Canvass_ColArea")).SemiBold();
                                header.Cell().Text(Strings.Get("Canvass_ColTeam")).SemiBold();
                                header.Cell().Text(Strings.Get("Canvass_ColClass")).SemiBold();
                                header.Cell().Text(Strings.Get("Canvass_ColVisited")).SemiBold();
                                header.Cell().Text(Strings.Get("Canvass_ColProspects")).SemiBold();
                                header.Cell().Text(Strings.Get("Canvass_ColVisitRequests")).SemiBold();
                                header.Cell().Text(Strings.Get("Canvass_ColPrayers")).SemiBold();
                            });

                            // Each row adds exactly seven cells in column order; a null or empty
                            // rows list gives a table with headers only.
                            foreach (CanvassSummaryRow row in lines)
                            {
                                table.Cell().PaddingTop(6).Text(row.Area);
                                table.Cell().PaddingTop(6).Text(row.Team);
                                table.Cell().PaddingTop(6).Text(row.ClassOrGroup);
                                table.Cell().PaddingTop(6).Text(row.Visited.ToString(System.Globalization.CultureInfo.CurrentCulture));
                                table.Cell().PaddingTop(6).Text(row.Prospects.ToString(System.Globalization.CultureInfo.CurrentCulture));
                                table.Cell().PaddingTop(6).Text(row.VisitRequests.ToString(System.Globalization.CultureInfo.CurrentCulture));
                                table.Cell().PaddingTop(6).Text(row.PrayerRequests.ToString(System.Globalization.CultureInfo.CurrentCulture));
                            }
                        });
                    });
                }).GeneratePdf();
            }
            catch (System.Exception ex)
            {
                // A zero-length result is the only sign of failure the caller receives.
                SimpleFileLogger.LogWarning("The canvass summary could not be printed.", ex);
                return System.Array.Empty<byte>();
            }
        }
    }
}
