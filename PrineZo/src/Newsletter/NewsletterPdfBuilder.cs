/*
 * Builds the printed newsletter as PDF bytes with QuestPDF's fluent layout. The first page is
 * portrait Letter size and stacks the church name, the title and the month name above a rule, then
 * the front text at the caller's font size. When a month grid is given, a second landscape page
 * draws a seven-column calendar from the grid's cells and then lists its extra items under "Also
 * this month". Text uses the document font family named by OutputFonts, and month names and day
 * numbers follow the current culture.
 */
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo.Newsletter;

/// <summary>
/// The printed newsletter: a front page with the church name, title, month and the fitted text,
/// then the month's calendar page from the wall calendar.
/// </summary>
public static class NewsletterPdfBuilder
{
    public static byte[] Build(string churchName, string title, DateTime month, string frontText, float frontSize, NewsletterMonthGrid grid)
    {
        // The license is a process-wide QuestPDF setting, assigned here on every call before the
        // document is built.
        QuestPDF.Settings.License = LicenseType.Professional;

        string church = (churchName ?? string.Empty).Trim();
        string heading = (title ?? string.Empty).Trim();
        string monthName = month.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
        // Sunday first, as NewsletterMonthLayout lays out the cells.
        string[] weekdays = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;

        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.Letter);
                page.Margin(0.6f, Unit.Inch);
                page.DefaultTextStyle(style => style.FontSize(11).FontFamily(OutputFonts.DocumentFamily));

                page.Content().Column(column =>
                {
                    if (church.Length > 0)
                    {
                        column.Item().Text(church).FontSize(16).SemiBold();
                    }
                    if (heading.Length > 0)
                    {
                        column.Item().PaddingTop(4).Text(heading).FontSize(26).SemiBold();
                    }
                    column.Item().PaddingTop(2).Text(monthName).FontSize(14);
                    column.Item().PaddingVertical(8).LineHorizontal(1);
                    // A front size of zero or below falls back to 11, the page's default size.
                    column.Item().Text(frontText ?? string.Empty).FontSize(frontSize > 0 ? frontSize : 11);
                });
            });

            // Returning from the lambda only skips the calendar page, so without a grid the PDF
            // has the front page alone.
            if (grid == null)
            {
                return;
            }

            container.Page(page =>
            {
                page.Size(PageSizes.Letter.Landscape());
                page.Margin(0.4f, Unit.Inch);
                page.DefaultTextStyle(style => style.FontSize(8).FontFamily(OutputFonts.DocumentFamily));

                page.Content().Column(column =>
                {
                    column.Item().AlignCenter().Text(monthName).FontSize(20).SemiBold();
                    // Cells are placed in the order grid.Cells lists them, seven to a row. Blank
                    // cells must come first for the days of the month to line up under the weekday
                    // header.
                    column.Item().PaddingTop(6).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                columns.RelativeColumn();
                            }
                        });

                        table.Header(header =>
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                header.Cell().Border(0.5f).Background(Colors.Grey.Lighten3).Padding(3).AlignCenter().Text(weekdays[i]).SemiBold();
                            }
                        });

                        foreach (NewsletterDayCell cell in grid.Cells)
                        {
                            table.Cell().Border(0.5f).MinHeight(62).Padding(3).Column(day =>
                            {
                                // A cell with a day of zero or less is a filler. It keeps its
                                // border and minimum height but prints nothing.
                                if (cell.Day <= 0)
                                {
                                    return;
                                }
                                day.Item().Text(cell.Day.ToString(CultureInfo.CurrentCulture)).FontSize(10).SemiBold();
                                foreach (string line in cell.Lines)
                                {
                                    day.Item().Text(line);
                                }
                                // Extra is printed as a count after the cell's lines, so a value
                                // of 2 shows as "+2".
                                if (cell.Extra > 0)
                                {
                                    day.Item().Text("+" + cell.Extra.ToString(CultureInfo.CurrentCulture)).Italic();
                                }
                            });
                        }
                    });

                    if (grid.AlsoThisMonth.Count > 0)
                    {
                        column.Item().PaddingTop(8).Text("Also this month").FontSize(11).SemiBold();
                        foreach (string line in grid.AlsoThisMonth)
                        {
                            column.Item().Text(line);
                        }
                        // MoreCount is read only inside this block, so nothing about it prints
                        // when AlsoThisMonth is empty. A count of 4 adds "…and 4 more".
                        if (grid.MoreCount > 0)
                        {
                            column.Item().Text(string.Format(CultureInfo.CurrentCulture, "…and {0} more", grid.MoreCount)).Italic();
                        }
                    }
                });
            });
        }).GeneratePdf();
    }
}
