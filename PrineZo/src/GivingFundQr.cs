/*
 * Renders a giving link as a QR code PNG. It also places that code beside a title, an optional
 * detail line and the address on a white page that QuestPDF rasterizes to a PNG, sized for a
 * printed letter sign or a 16:9 slide. PngSize reads the pixel size back from a PNG's header.
 */
using QRCoder;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo;

/// <summary>Church fund link QR plus giving title (PNG) for printed signs and projector bulletin.</summary>
public static class GivingFundQr
{
    /// <summary>Letter portrait at 300 dpi.</summary>
    public const int PrintWidth = 2550;
    public const int PrintHeight = 3300;

    /// <summary>16:9 slide raster.</summary>
    public const int SlideWidth = 1920;
    public const int SlideHeight = 1080;

    /// <summary>
    /// Blank input returns an empty array instead of a code. Otherwise the trimmed text is encoded
    /// at error correction level Q with 12 pixels per module.
    /// </summary>
    public static byte[] CodePng(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return Array.Empty<byte>();
        }
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(url.Trim(), QRCodeGenerator.ECCLevel.Q);
        using var code = new PngByteQRCode(data);
        return code.GetGraphic(12, true);
    }

    /// <summary>
    /// Page width is 2550 / 300 * 72 = 612 points, and rendering at 300 dpi gives back 2550 pixels
    /// across, with the height close to 3300.
    /// </summary>
    public static byte[] PrintPng(string url, string? heading, string? line) =>
        Card(url, heading, line, PrintWidth / 300f * 72f, 792.1f,
            dpi: 300, titleSize: 42, codePoints: 320);

    /// <summary>
    /// The page is 1920 / 96 * 72 = 1440 by 1080 / 96 * 72 = 810 points, which at 96 dpi renders
    /// back to 1920 by 1080 pixels. The code area is 640 points wide here, against 320 on the print
    /// card.
    /// </summary>
    public static byte[] SlidePng(string url, string? heading, string? line) =>
        Card(url, heading, line, SlideWidth / 96f * 72f, SlideHeight / 96f * 72f,
            dpi: 96, titleSize: 36, codePoints: 640);

    /// <summary>
    /// Returns (0, 0) for null, for anything under 24 bytes, or for data that does not start with
    /// the PNG signature. Otherwise it reads two big-endian 32-bit values at offsets 16 and 20,
    /// which are the width and height in a PNG's first header chunk.
    /// </summary>
    public static (int Width, int Height) PngSize(byte[]? png)
    {
        if (png is null || png.Length < 24
            || png[0] != 137 || png[1] != 80 || png[2] != 78 || png[3] != 71)
        {
            return (0, 0);
        }
        int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
        int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
        return (width, height);
    }

    /// <summary>QR left, title right. Ratio uses points; <paramref name="dpi"/> picks raw PNG size.</summary>
    private static byte[] Card(string url, string? heading, string? line,
        float width, float height, int dpi, int titleSize, float codePoints)
    {
        byte[] code = CodePng(url);
        if (code.Length == 0)
        {
            return Array.Empty<byte>();
        }
        // The QuestPDF license is set globally before rendering.
        QuestPDF.Settings.License = LicenseType.Professional;
        // With no heading, the line becomes the title, and the detail check below then keeps the
        // same text from showing twice.
        string title = string.IsNullOrWhiteSpace(heading) ? (line ?? string.Empty).Trim() : heading.Trim();
        string detail = (line ?? string.Empty).Trim();
        string address = url.Trim();
        var document = QuestPDF.Fluent.Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(width, height);
                page.Margin(48);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(style => style.FontColor("#0F2547"));
                page.Content().AlignMiddle().Row(row =>
                {
                    row.ConstantItem(codePoints).AlignCenter().AlignMiddle().Image(code).FitArea();
                    row.RelativeItem().PaddingLeft(28).AlignMiddle().Column(column =>
                    {
                        if (title.Length > 0)
                        {
                            column.Item().Text(title).FontSize(titleSize).SemiBold();
                        }
                        if (detail.Length > 0 && !string.Equals(detail, title, StringComparison.Ordinal))
                        {
                            // The detail size is half the title size but at least 16: 21 for print
                            // and 18 for slides.
                            column.Item().PaddingTop(12).Text(detail).FontSize(Math.Max(16, titleSize / 2));
                        }
                        column.Item().PaddingTop(18).Text(address).FontSize(14).FontColor(Colors.Grey.Darken2);
                    });
                });
            });
        });
        // Only the first rendered page is kept; if no image is produced, an empty array is
        // returned.
        byte[]? image = document
            .GenerateImages(new ImageGenerationSettings { RasterDpi = dpi })
            .FirstOrDefault();
        return image ?? Array.Empty<byte>();
    }
}
