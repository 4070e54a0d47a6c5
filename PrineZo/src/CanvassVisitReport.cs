/*
 * Prepares canvass visit rows for display and printing. Filter narrows rows to one person and to
 * one class-and-group pair. Pins collapses the rows to one map stop per StopId. Pdf renders a
 * landscape "who visited where" table and calls StepsText to turn each row's stored outreach steps
 * into localized labels. Pdf returns an empty byte array when rendering fails, so callers must
 * check the length before saving or showing it.
 */
using System.Linq;
using QuestPDF.Fluent;

namespace PrineZo;

public static class CanvassVisitReport
{
    /// <summary>
    /// A personId of zero or below turns off the person filter. Because &amp;&amp; binds tighter
    /// than ||, the class test passes when classId and groupId are both zero or below, and
    /// otherwise needs both to match exactly. For example, classId 3 with groupId 0 keeps only rows
    /// with ClassId 3 and GroupId 0, not every row of class 3.
    /// </summary>
    public static System.Collections.Generic.List<CanvassVisitReportRow> Filter(System.Collections.Generic.IEnumerable<CanvassVisitReportRow> rows, int personId, int classId, int groupId)
    {
        if (rows == null)
        {
            // Null input gives a fresh empty list rather than null.
            return new System.Collections.Generic.List<CanvassVisitReportRow>();
        }

        return rows.Where(row => personId <= 0 || row.PersonId == personId)
            .Where(row => classId <= 0 && groupId <= 0 || row.ClassId == classId && row.GroupId == groupId)
            .ToList();
    }

    public static System.Collections.Generic.List<CanvassStopRow> Pins(System.Collections.Generic.IEnumerable<CanvassVisitReportRow> rows)
    {
        if (rows == null)
        {
            return new System.Collections.Generic.List<CanvassStopRow>();
        }

        // Rows are grouped by StopId, and the first row of each group in input order supplies the
        // pin. A stop visited three times therefore shows the result and steps of whichever visit
        // came first in rows.
        return rows.GroupBy(row => row.StopId)
            .Select(group => group.First())
            .Select(row => new CanvassStopRow
            {
                StopId = row.StopId,
                Street = row.Street,
                Address = row.Address,
                Latitude = row.Latitude,
                Longitude = row.Longitude,
                ClassId = row.ClassId,
                GroupId = row.GroupId,
                TeamId = row.TeamId,
                Result = row.Result,
                OutreachSteps = row.OutreachSteps
            })
            .ToList();
    }

    public static string StepsText(string steps)
    {
        var wanted = CanvassOutreach.Parse(steps);
        // Labels come out in the order of CanvassOutreach.Marks, not the order stored in steps. A
        // parsed mark that is not listed in Marks is dropped.
        return string.Join(", ", CanvassOutreach.Marks.Where(wanted.Contains).Select(mark => Strings.Get(CanvassOutreach.LabelKey(mark))));
    }

    public static byte[] Pdf(string church, string range, System.Collections.Generic.IReadOnlyList<CanvassVisitReportRow> rows, System.Func<int, int, string> ownerName)
    {
        PrineZo.Forms.FormBulletin.ConfigureQuestPDF();
        // Null rows and a null church are replaced here, so the layout below never has to test for
        // them.
        var lines = rows ?? System.Array.Empty<CanvassVisitReportRow>();
        var ministry = church ?? string.Empty;
        try
        {
            return global::QuestPDF.Fluent.Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(global::QuestPDF.Helpers.PageSizes.Letter.Landscape());
                    page.Margin(0.5f, global::QuestPDF.Infrastructure.Unit.Inch);
                    page.DefaultTextStyle(style => style.FontSize(10).FontFamily(OutputFonts.DocumentFamily));
                    page.Header().Column(column =>
                    {
                        if (ministry.Length > 0)
                        {
                            column.Item().Text(ministry).FontSize(13).SemiBold();
                        }
                        column.Item().Text(Strings.Get("Canvass_WhoVisited")).FontSize(17).SemiBold();
                        column.Item().Text(range).FontSize(10);
                    });
                    page.Content().PaddingTop(8).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            // Six relative widths that sum to 17, so the address column gets 4/17
                            // of the line. The count must match the six header cells and the six
                            // cells added per visit, because the table fills cells left to right.
                            columns.RelativeColumn(3);
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(4);
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(3);
                            columns.RelativeColumn(3);
                        });
                        // A table header is repeated on every page the table spans.
                        table.Header(header =>
                        {
                            header.Cell().Text(Strings.Get("Canvass_ColPerson")).SemiBold();
                            header.Cell().Text(Strings.Get("Canvass_ColDate")).SemiBold();
                            header.Cell().Text(Strings.Get("Canvass_ColAddress")).SemiBold();
                            header.Cell().Text(Strings.Get("Canvass_ColResult")).SemiBold();
                            header.Cell().Text(Strings.Get("Canvass_ColSteps")).SemiBold();
                            header.Cell().Text(Strings.Get("Canvass_ColClass")).SemiBold();
                        });
                        foreach (var visit in lines)
                        {
                            // An empty walker name falls back to a localized unknown-walker label.
                            table.Cell().PaddingTop(4).Text(visit.PersonName.Length > 0 ? visit.PersonName : Strings.Get("Canvass_VisitsUnknownWalker"));
                            // The visit date is printed as a short date in the current culture.
                            table.Cell().PaddingTop(4).Text(visit.VisitedAt.ToString("d", System.Globalization.CultureInfo.CurrentCulture));
                            table.Cell().PaddingTop(4).Text(visit.Address);
                            table.Cell().PaddingTop(4).Text(CanvassResults.Label(visit.Result));
                            table.Cell().PaddingTop(4).Text(StepsText(visit.OutreachSteps));
                            // The class column text comes from the caller's ownerName callback,
                            // which is given the row's ClassId and GroupId.
                            table.Cell().PaddingTop(4).Text(ownerName(visit.ClassId, visit.GroupId));
                        }
                    });
                    // The footer prints "current / total" page numbers.
                    page.Footer().AlignCenter().Text(text =>
                    {
                        text.CurrentPageNumber();
                        text.Span(" / ");
                        text.TotalPages();
                    });
                });
            }).GeneratePdf();
        }
        catch (System.Exception ex)
        {
            // Any rendering failure is logged and turned into an empty array instead of being
            // thrown.
            SimpleFileLogger.LogWarning("The Who visited where report could not be printed.", ex);
            return System.Array.Empty<byte>();
        }
    }
}
