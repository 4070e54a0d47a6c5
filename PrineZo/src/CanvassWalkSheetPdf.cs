/*
 * Lays out printable canvass walk sheets. CanvassSheetPlan.Pages splits the walk lines into
 * sheets, and BuildDocument renders one page definition per sheet. Each page has a header carrying
 * the sheet's code and QR image, then one bordered form block per address with tick boxes and
 * write-in lines. The result pairs the PDF bytes with the sheet plan, so a caller can print the
 * bytes and pass the pages to Remember to store the codes. Failures in rendering, QR drawing and
 * storing are logged and turned into empty results rather than thrown.
 */
using QuestPDF.Fluent;

namespace PrineZo;

/// <summary>
/// One stop on a walk route, used as input to the sheet planner. Its string members default to
/// empty rather than null.
/// </summary>
public sealed class CanvassWalkLine
{
    public int StopId { get; init; }
    public int StreetId { get; init; }
    public int AreaId { get; init; }
    public int TeamId { get; init; }
    public int ClassId { get; init; }
    public int GroupId { get; init; }
    public bool DoNotReturn { get; init; }
    public bool MemberHome { get; init; }
    public string Street { get; init; } = string.Empty;
    public string Address { get; init; } = string.Empty;
    public string Place { get; init; } = string.Empty;
}

/// <summary>
/// Both members default to empty arrays, which is also what a failed build returns, so an empty Pdf
/// means nothing was produced.
/// </summary>
public sealed class CanvassWalkSheetDocument
{
    public byte[] Pdf { get; init; } = System.Array.Empty<byte>();
    public System.Collections.Generic.IReadOnlyList<CanvassSheetPage> Pages { get; init; } = System.Array.Empty<CanvassSheetPage>();
}

public static class CanvassWalkSheetPdf
{
    public static byte[] Build(string title, string church, System.Collections.Generic.IReadOnlyList<CanvassWalkLine> lines)
    {
        // A convenience wrapper that discards the sheet plan and keeps only the bytes.
        return BuildDocument(title, church, lines).Pdf;
    }

    public static CanvassWalkSheetDocument BuildDocument(string title, string church, System.Collections.Generic.IReadOnlyList<CanvassWalkLine> lines)
    {
        // Passing null teamLabels leaves the team line off every sheet header.
        return BuildDocument(title, church, lines, null);
    }

    public static CanvassWalkSheetDocument BuildDocument(string title, string church, System.Collections.Generic.IReadOnlyList<CanvassWalkLine> lines, System.Collections.Generic.IReadOnlyDictionary<int, string> teamLabels)
    {
        PrineZo.Forms.FormBulletin.ConfigureQuestPDF();
        // A blank or whitespace title falls back to the localized walk title; any other title is
        // trimmed.
        var heading = string.IsNullOrWhiteSpace(title) ? Strings.Get("Canvass_WalkTitle") : title.Trim();
        var ministry = church ?? string.Empty;
        // Planning runs before the try, so only rendering errors are caught below.
        var pages = CanvassSheetPlan.Pages(lines);
        try
        {
            var pdf = global::QuestPDF.Fluent.Document.Create(container =>
            {
                foreach (var sheet in pages)
                {
                    // The QR image is drawn once per sheet, outside the page lambda. It may be
                    // empty if drawing failed.
                    var qr = Qr(sheet.Code);
                    container.Page(page =>
                    {
                        page.Size(global::QuestPDF.Helpers.PageSizes.Letter);
                        page.Margin(0.5f, global::QuestPDF.Infrastructure.Unit.Inch);
                        page.DefaultTextStyle(style => style.FontSize(11).FontFamily(OutputFonts.DocumentFamily));
                        page.Header().Row(row =>
                        {
                            row.RelativeItem().Column(column =>
                            {
                                if (ministry.Length > 0)
                                {
                                    column.Item().Text(ministry).FontSize(12).SemiBold();
                                }
                                column.Item().Text(heading).FontSize(16).SemiBold();
                                if (sheet.Street.Length > 0)
                                {
                                    column.Item().Text(sheet.Street).FontSize(13);
                                }
                                // The date printed is the date at build time, not a visit date.
                                column.Item().Text(System.DateTime.Now.ToString("d", System.Globalization.CultureInfo.CurrentCulture)).FontSize(10);
                                if (teamLabels != null)
                                {
                                    // When labels are supplied, a TeamId of zero or below, or one
                                    // missing from the dictionary, prints the no-team label. Every
                                    // sheet still shows a team line in that case.
                                    var teamLabel = sheet.TeamId > 0 && teamLabels.TryGetValue(sheet.TeamId, out var found) ? found : Strings.Get("Canvass_SheetNoTeam");
                                    column.Item().PaddingTop(2).Text(teamLabel).FontSize(11).SemiBold();
                                }
                                column.Item().PaddingTop(2).Text(Strings.Get("Canvass_Page") + " " + sheet.PageNumber.ToString(System.Globalization.CultureInfo.CurrentCulture));
                                // The code is also printed as text, so the sheet can be matched by
                                // hand when no QR image is drawn.
                                column.Item().PaddingTop(2).Text(sheet.Code).FontSize(14).SemiBold();
                            });
                            // A fixed 78-point column holds the 72-point QR square. The caption
                            // appears even when the image is absent.
                            row.ConstantItem(78).AlignRight().Column(column =>
                            {
                                if (qr.Length != 0)
                                {
                                    column.Item().Width(72).Height(72).Image(qr);
                                }
                                column.Item().Text(Strings.Get("Canvass_SheetCode")).FontSize(8);
                            });
                        });
                        page.Content().PaddingTop(8).Column(column =>
                        {
                            // A sheet with no lines still gets a page, with a no-rows message in
                            // place of form blocks.
                            if (sheet.Lines.Count == 0)
                            {
                                column.Item().Text(Strings.Get("Canvass_NoRows"));
                                return;
                            }
                            // Numbering restarts at 1 on each sheet because the counter lives
                            // inside the page lambda.
                            var shown = 1;
                            foreach (var line in sheet.Lines)
                            {
                                // The counter is copied so the block lambda captures this
                                // iteration's number, not the shared variable that is incremented
                                // at the end of the loop.
                                var blockNumber = shown;
                                column.Item().PaddingTop(8).Border(0.6f).BorderColor(global::QuestPDF.Helpers.Colors.Grey.Medium).Padding(6).Column(block =>
                                {
                                    var label = blockNumber.ToString(System.Globalization.CultureInfo.CurrentCulture) + ". " + line.Address;
                                    block.Item().Text(label).FontSize(13).SemiBold();
                                    var detail = line.Place ?? string.Empty;
                                    // The do-not-return label is appended to the place after a
                                    // dash, or stands alone when there is no place.
                                    if (line.DoNotReturn)
                                    {
                                        detail = detail.Length == 0 ? Strings.Get("Canvass_DoNotReturn") : detail + " — " + Strings.Get("Canvass_DoNotReturn");
                                    }
                                    if (detail.Length > 0)
                                    {
                                        block.Item().Text(detail).FontSize(10);
                                    }
                                    if (line.MemberHome)
                                    {
                                        block.Item().Text("★ " + Strings.Get("Canvass_MemberLivesHere")).FontSize(10).SemiBold();
                                    }
                                    // The six result boxes are split into two rows of three taken
                                    // from MarkOrder. Ticks stops at the end of MarkOrder, so a
                                    // shorter list leaves the second row short or empty.
                                    block.Item().PaddingTop(4).Row(ticks =>
                                    {
                                        Ticks(ticks, 0, 3);
                                    });
                                    block.Item().PaddingTop(2).Row(ticks =>
                                    {
                                        Ticks(ticks, 3, 3);
                                    });
                                    block.Item().PaddingTop(4).Text(Strings.Get("Canvass_First") + " ____________________    " + Strings.Get("Canvass_Last") + " ____________________").FontSize(10);
                                    block.Item().PaddingTop(2).Text(Strings.Get("Canvass_Phone") + " ____________________    " + Strings.Get("Canvass_Email") + " ____________________").FontSize(10);
                                    block.Item().PaddingTop(2).Text(Strings.Get("Canvass_PeopleInHome") + " ______").FontSize(10);
                                    block.Item().PaddingTop(2).Row(flags =>
                                    {
                                        Tick(flags, Strings.Get("Canvass_HasChurchHome"));
                                        Tick(flags, Strings.Get("Canvass_Consent"));
                                    });
                                    // One box is drawn per outreach mark, in the same Marks order
                                    // that StepsText uses when reading the steps back.
                                    block.Item().PaddingTop(2).Row(steps =>
                                    {
                                        foreach (var mark in CanvassOutreach.Marks)
                                        {
                                            Tick(steps, Strings.Get(CanvassOutreach.LabelKey(mark)));
                                        }
                                    });
                                    block.Item().PaddingTop(2).Text(Strings.Get("Canvass_Note") + " ________________________________").FontSize(10);
                                    block.Item().PaddingTop(2).Text(Strings.Get("Canvass_PrayerLine") + " ________________________________").FontSize(10);
                                });
                                shown++;
                            }
                        });
                        // Each page footer carries the OpenStreetMap credit.
                        page.Footer().Text(Strings.Get("Canvass_OsmCredit")).FontSize(8);
                    });
                }
            }).GeneratePdf();
            // Pages is returned alongside the bytes, so the caller can store the same codes that
            // were printed.
            return new CanvassWalkSheetDocument { Pdf = pdf, Pages = pages };
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("OpenStreetMap walk sheet could not be built. " + heading, ex);
            // A failed build returns empty bytes and empty pages, which leaves Remember nothing to
            // store.
            return new CanvassWalkSheetDocument();
        }
    }

    /// <summary>
    /// Stores the printed sheet codes through the shared CanvassDatabase instance. A storage
    /// failure is logged and not rethrown, so it does not stop printing.
    /// </summary>
    public static void Remember(System.Collections.Generic.IReadOnlyList<CanvassSheetPage> pages)
    {
        try
        {
            CanvassDatabase.Instance.RememberSheets(pages);
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("Printed walk sheet codes could not be stored.", ex);
        }
    }

    private static void Ticks(global::QuestPDF.Fluent.RowDescriptor row, int start, int count)
    {
        // Draws up to count boxes starting at index start, bounded by MarkOrder.Length. For
        // example, start 3 and count 3 with five marks draws only indexes 3 and 4.
        for (var index = start; index < start + count && index < CanvassSheetPlan.MarkOrder.Length; index++)
        {
            Tick(row, CanvassResults.Label(CanvassSheetPlan.MarkOrder[index]));
        }
    }

    private static void Tick(global::QuestPDF.Fluent.RowDescriptor row, string label)
    {
        // A fixed 12-point bordered square forms the box. The label takes a relative share of the
        // remaining row width, so the labels in one row split the space evenly.
        row.ConstantItem(12).AlignMiddle().Width(12).Height(12).Border(1).BorderColor(global::QuestPDF.Helpers.Colors.Black);
        row.RelativeItem().AlignMiddle().PaddingLeft(4).PaddingRight(6).Text(label).FontSize(9);
    }

    private static byte[] Qr(string code)
    {
        try
        {
            // On failure this returns an empty array, so the header simply leaves out the image.
            return PrineZo.Signup.SignupQr.Png(code);
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("A walk sheet code could not be drawn. " + code, ex);
            return System.Array.Empty<byte>();
        }
    }
}
