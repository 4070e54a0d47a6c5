/*
 * Renders worship attendance as Letter-size PDF bytes with QuestPDF, in two forms: one Sunday's
 * roll grouped by family, with a present or absent mark and a member, guest or extra word per
 * person, and a table of present counts per person across a date range. Both builders configure
 * QuestPDF first and treat a null list as empty. They share ConfigureSheet for page size, margins
 * and font, and HeaderCell and BodyCell for cell styling, so the two reports look alike. Labels
 * come from Strings when the PDF is built, and dates are formatted in the current culture.
 */
using System.Drawing;
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo
{
    public static class WorshipRollReports
    {
        /// <summary>
        /// All strings are resolved before Document.Create, so the layout lambdas only read
        /// captured locals; the result is the whole PDF as one byte array from GeneratePdf.
        /// </summary>
        public static byte[] BuildSundayPdf(DateTime sunday, IReadOnlyList<WorshipRollLine> lines)
        {
            // Both builders call this before any layout or generation.
            FormBulletin.ConfigureQuestPDF();

            string title = Strings.Get("WorshipRoll_Form_Text");
            string meeting = sunday.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            // Local clock time, so the stamp shows the day the PDF was made, not the Sunday being
            // reported.
            string printed = DateTime.Now.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            string noFamily = Strings.Get("WorshipRoll_NoFamily");
            // A null list becomes an empty one, so the page shows the empty message instead of
            // failing; ToList also gives the layout its own fixed copy of the rows.
            var rows = lines == null ? new List<WorshipRollLine>() : lines.ToList();

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    // Report header (title bar with date and printed stamp).
                    page.Header().Column(column =>
                    {
                        column.Item().Text(title).FontSize(20).SemiBold();
                        column.Item().PaddingTop(4).Text(meeting).FontSize(14);
                        column.Item().PaddingTop(2)
                            .Text(string.Format(CultureInfo.CurrentCulture, Strings.Gen_Pdf_Printed, printed))
                            .FontSize(10).FontColor(Colors.Grey.Darken1);
                    });

                    page.Content().PaddingTop(16).Column(column =>
                    {
                        // The return leaves only this content lambda; the header and footer still
                        // render on the page.
                        if (rows.Count == 0)
                        {
                            column.Item().Text(Strings.Get("WorshipRoll_RangeEmpty"));
                            return;
                        }

                        // GroupBy keeps families in order of first appearance and keeps row order
                        // within each family; it does not sort. Keys are trimmed but compared
                        // case-sensitively, so " Smith" joins "Smith" while "smith" forms its own
                        // section. Example: families A, B, A give section A with two rows, then
                        // section B.
                        foreach (var family in rows.GroupBy(line => Family(line, noFamily)))
                        {
                            column.Item().PaddingTop(10).Text(family.Key).FontSize(14).SemiBold();
                            // Each family gets its own table with its own header row.
                            column.Item().PaddingTop(4).Table(table =>
                            {
                                table.ColumnsDefinition(columns =>
                                {
                                    // The fixed 90-point mark column is taken first; name and
                                    // how-listed then split the remaining width 4 to 2.
                                    columns.RelativeColumn(4);
                                    columns.ConstantColumn(90);
                                    columns.RelativeColumn(2);
                                });
                                table.Header(header =>
                                {
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                    HeaderCell(header.Cell(), Strings.Get("WorshipRoll_ColMark"));
                                    HeaderCell(header.Cell(), Strings.Get("WorshipRoll_ColHow"));
                                });
                                foreach (WorshipRollLine line in family)
                                {
                                    BodyCell(table.Cell(), line.Name);
                                    // The mark depends only on Present; How decides the third
                                    // column on its own.
                                    BodyCell(table.Cell(), line.Present ? Strings.Gen_Pdf_Present : Strings.Gen_Pdf_Absent);
                                    BodyCell(table.Cell(), How(line));
                                }
                            });
                        }
                    });

                    // Shows the page label followed by the current page number; no page total is
                    // printed.
                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>Family label for a roster row.</summary>
        private static string Family(WorshipRollLine line, string noFamily)
        {
            // Whitespace-only names count as missing; real names are trimmed so stray spaces don't
            // create separate groups.
            return string.IsNullOrWhiteSpace(line.FamilyName) ? noFamily : line.FamilyName.Trim();
        }

        /// <summary>
        /// Totals across a date range: every person in the given totals with a Present
        /// count and a family column.
        /// </summary>
        public static byte[] BuildRangePdf(DateTime start, DateTime end, IReadOnlyList<WorshipPresentTotal> totals)
        {
            FormBulletin.ConfigureQuestPDF();

            string title = Strings.Get("WorshipRoll_RangeForm_Text");
            // The two dates are joined with an en dash; the code does not check that start comes
            // before end.
            string range = start.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture) + " – "
                         + end.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            var rows = totals == null ? new List<WorshipPresentTotal>() : totals.ToList();

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    page.Header().Column(column =>
                    {
                        column.Item().Text(title).FontSize(20).SemiBold();
                        column.Item().PaddingTop(4).Text(range).FontSize(12);
                    });

                    // Element takes a single child, which here is either the empty message or one
                    // table.
                    page.Content().PaddingTop(16).Element(content =>
                    {
                        if (rows.Count == 0)
                        {
                            content.Text(Strings.Get("WorshipRoll_RangeEmpty"));
                            return;
                        }

                        content.Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(3);
                                columns.RelativeColumn(3);
                                columns.ConstantColumn(80);
                            });
                            table.Header(header =>
                            {
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Family);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Present);
                            });
                            // Rows print in the order given, with no grouping or sorting, and
                            // family names are printed untrimmed.
                            foreach (WorshipPresentTotal row in rows)
                            {
                                BodyCell(table.Cell(), row.Name);
                                BodyCell(table.Cell(), string.IsNullOrWhiteSpace(row.FamilyName)
                                    ? Strings.Get("WorshipRoll_NoFamily") : row.FamilyName);
                                // The count is formatted in the current culture, the same culture
                                // used for the dates.
                                BodyCell(table.Cell(), row.PresentCount.ToString(CultureInfo.CurrentCulture));
                            }
                        });
                    });

                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>How the person is on the roll: Member, Guest, or Extra.</summary>
        private static string How(WorshipRollLine line)
        {
            // OneSundayOnly is checked first, so it wins over How; a row marked for one Sunday
            // with How "extra" still prints the guest word. Matching is ordinal and
            // case-sensitive, so "Guest", "EXTRA", null or any other value falls through to the
            // member word.
            if (line.OneSundayOnly || string.Equals(line.How, "guest", StringComparison.Ordinal))
            {
                return Strings.Get("WorshipRoll_GuestWord");
            }
            if (string.Equals(line.How, "extra", StringComparison.Ordinal))
            {
                return Strings.Get("WorshipRoll_ExtraWord");
            }
            return Strings.Get("WorshipRoll_MemberWord");
        }

        /// <summary>Letter size, 0.6 inch margins, document font at 12pt.</summary>
        private static void ConfigureSheet(PageDescriptor page)
        {
            page.Size(PageSizes.Letter);
            page.Margin(0.6f, Unit.Inch);
            // Titles and headings set their own FontSize, which overrides this 12pt default.
            page.DefaultTextStyle(style => style.FontSize(12).FontFamily(OutputFonts.DocumentFamily));
        }

        private static void HeaderCell(IContainer cell, string text)
        {
            // Header cells get a grey background and semi-bold text to stand apart from body
            // cells.
            cell.Background(Colors.Grey.Lighten2)
                .Border(0.5f).BorderColor(Colors.Grey.Medium)
                .Padding(4).Text(text).SemiBold();
        }

        private static void BodyCell(IContainer cell, string? text)
        {
            // A null value prints as empty, and MinHeight keeps blank cells from collapsing the
            // row.
            cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1)
                .Padding(4).MinHeight(22).Text(text ?? string.Empty);
        }
    }
}
