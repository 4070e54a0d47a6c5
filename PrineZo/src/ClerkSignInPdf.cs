/*
 * Builds a sign-in sheet as PDF bytes, one Letter page per entry in sides, in list order. The
 * localized labels are fetched once. Each page then gets a header with church, meeting, date,
 * place, face and page count beside a QR code of the side's mark, followed by two columns of name
 * slots. DrawCornerRow marks the corners, and DrawColumn fills each column with its slots.
 */
using System.Globalization;
using QRCoder;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo;

/// <summary>The sign-in sheet to print to paper; this draws every page. Each side carries the church,
/// the meeting, and the date, so paper that falls loose is still identifiable.</summary>
public static class ClerkSignInPdf
{
    public static byte[] Build(string church, string meeting, string when, string place,
        IReadOnlyList<SignInSide> sides, CultureInfo culture)
    {
        QuestPDF.Settings.License = LicenseType.Professional;

        var front = Strings.Get("ClerkRoll_Front", culture);
        var back = Strings.Get("ClerkRoll_Back", culture);
        var pageWord = Strings.Get("ClerkAgenda_Page", culture);
        var visitor = Strings.Get("ClerkRoll_VisitorLine", culture);

        return Document.Create(document =>
        {
            foreach (var side in sides)
            {
                // The QR image is made once per side, before the page layout runs, and the Image
                // call in the header reuses its PNG bytes.
                var qr = Qr(side.Mark);
                document.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    // With no margin, the 24 + 744 + 24 point rows exactly fill the 792-point
                    // height of a Letter page, so the corner marks sit at the paper's edges.
                    page.Margin(0);
                    page.DefaultTextStyle(style => style.FontFamily("Segoe UI").FontSize(11).FontColor("#1C1917"));
                    page.Content().Column(sheet =>
                    {
                        sheet.Item().Height(24).Row(row => DrawCornerRow(row, top: true));
                        sheet.Item().Height(744).PaddingHorizontal(36).PaddingTop(12).Column(body =>
                        {
                            body.Item().Height(72).Row(row =>
                            {
                                // Church, meeting and date print on every page, beside the mark.
                                var whenLine = when ?? string.Empty;
                                if (!string.IsNullOrWhiteSpace(place))
                                {
                                    // A blank or whitespace place is skipped; otherwise it is
                                    // trimmed and joined with two spaces, so when "Sunday" and
                                    // place " Hall " give "Sunday  Hall".
                                    whenLine += "  " + place.Trim();
                                }

                                row.RelativeItem().Column(column =>
                                {
                                    column.Item().Height(16).Text(church ?? string.Empty).FontSize(13);
                                    column.Item().Height(18).Text(meeting ?? string.Empty).FontSize(16);
                                    // The face label follows the Front flag; with PageNumber 2 and
                                    // PageCount 4 the line ends with the page word and "2 / 4".
                                    column.Item().Height(16)
                                        .Text(whenLine + "  "
                                              + (side.Front ? front : back) + "  "
                                              + pageWord + " " + side.PageNumber + " / " + side.PageCount)
                                        .FontSize(12);
                                    column.Item().Height(16).Width(280).Border(1).BorderColor("#1C1917")
                                        .PaddingLeft(4).AlignMiddle()
                                        .Text(side.Mark).FontSize(9).FontFamily("Courier New");
                                });
                                // The 58-point QR square sits right of the text column, inside the
                                // 72-point header row.
                                row.ConstantItem(58).Height(58).Image(qr);
                            });

                            body.Item().Row(row =>
                            {
                                // Slots with Column 0 fill the left column and Column 1 the right,
                                // with a 12-point gap between them.
                                row.RelativeItem().Column(column => DrawColumn(column, side, 0, visitor));
                                row.ConstantItem(12);
                                row.RelativeItem().Column(column => DrawColumn(column, side, 1, visitor));
                            });
                        });
                        sheet.Item().Height(24).Row(row => DrawCornerRow(row, top: false));
                    });
                });
            }
        }).GeneratePdf();
    }

    private static void DrawCornerRow(RowDescriptor row, bool top)
    {
        // Both rows are inset 14 points at each end. The top row has a 10-point square at the left
        // and an 18-by-6 bar at the right; the bottom row has a 6-by-18 bar at the left and a
        // 10-point square at the right, so no two corners carry the same shape.
        row.ConstantItem(14);
        if (top)
        {
            row.ConstantItem(10).AlignBottom().Height(10).Background("#1C1917");
            row.RelativeItem();
            row.ConstantItem(18).AlignBottom().Height(6).Background("#1C1917");
        }
        else
        {
            row.ConstantItem(6).Height(18).Background("#1C1917");
            row.RelativeItem();
            row.ConstantItem(10).Height(10).Background("#1C1917");
        }

        row.ConstantItem(14);
    }

    private static void DrawColumn(ColumnDescriptor column, SignInSide side, int columnIndex, string visitor)
    {
        foreach (var slot in side.Slots)
        {
            // Slots keep their order from side.Slots, and a slot whose Column is neither 0 nor 1
            // is never drawn by Build.
            if (slot.Column != columnIndex)
            {
                continue;
            }

            // Each slot takes a 21-point line, starting with an empty 43-by-16 box on the left.
            column.Item().Height(21).Row(line =>
            {
                line.ConstantItem(43).Height(16).Border(1).BorderColor("#1C1917");
                // Write-in slots leave the 16-point strip beside the box, which the scan reads, blank
                // for the written name, and print the localized visitor line small beneath it.
                if (slot.WriteIn)
                    line.RelativeItem().PaddingLeft(4).PaddingTop(16).Text(visitor).FontSize(4);
                else
                    line.RelativeItem().PaddingLeft(4).AlignMiddle().Text(slot.DisplayName).FontSize(11);
            });
        }
    }

    private static byte[] Qr(string text)
    {
        using var generator = new QRCodeGenerator();
        // A blank mark is replaced by a fixed text so the generator always gets content; error
        // correction is level M.
        using var data = generator.CreateQrCode(string.IsNullOrWhiteSpace(text) ? "SW" : text, QRCodeGenerator.ECCLevel.M);
        using var code = new PngByteQRCode(data);
        // Two pixels per module; the page scales the PNG to 58 points.
        return code.GetGraphic(2);
    }
}
