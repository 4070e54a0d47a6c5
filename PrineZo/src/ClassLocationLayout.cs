using System;
using System.Drawing;

namespace PrineZo;

/// <summary>
/// Pure geometry for the Sunday school classroom-map sheet, so the printed, preview and rendered
/// bitmaps all agree about where a picture or a label goes.
/// </summary>
public static class ClassLocationLayout
{
    /// <summary>
    /// Maps the old yes/no flag onto the line count: true reserves one extra header line, false
    /// none.
    /// </summary>
    public static ClassMapSlots Place(Rectangle page, bool showQr, bool tallHeading = false)
    {
        return Place(page, showQr, tallHeading ? 1 : 0);
    }

    /// <summary>
    /// <paramref name="extraLines"/> reserves room in the header for extra lines (max 2): the
    /// meeting times and age/grade line, each absent when there is nothing recorded.
    /// </summary>
    public static ClassMapSlots Place(Rectangle page, bool showQr, int extraLines)
    {
        // Margin is a twenty-fourth of the shorter side, never under 8. A 850×1100 page gets 35.
        int margin = Math.Max(8, Math.Min(page.Width, page.Height) / 24);
        int x = page.X + margin;
        int y = page.Y + margin;
        int width = Math.Max(1, page.Width - margin * 2);
        int height = Math.Max(1, page.Height - margin * 2);

        // Clamp to 0..2 so the divisor below stays 5, 4 or 3 and never reaches zero.
        int extras = extraLines < 0 ? 0 : extraLines > 2 ? 2 : extraLines;

        // Each extra line gives the header a bigger share of the height: one fifth with none, one
        // quarter with one, one third with two. With a 1030 high body and two extras that is 343.
        int headerHeight = Math.Max(64, height / (5 - extras));
        Rectangle header = new(x, y, width, headerHeight);

        int gap = Math.Max(6, margin / 2);
        // The code is the smaller of a fifth of the width and a sixth of the height, never under
        // 64, so it stays scannable on a small preview.
        int qr = showQr ? Math.Max(64, Math.Min(width / 5, height / 6)) : 0;

        int mapTop = header.Bottom + gap;
        int remaining = Math.Max(1, (y + height) - mapTop);
        // What is left below the header is split between the two maps, with one gap between them.
        int eachMap = Math.Max(1, (remaining - gap) / 2);

        Rectangle campus = new(x, mapTop, width, eachMap);
        int floorTop = campus.Bottom + gap;
        // The floor map takes everything down to the bottom margin, so integer rounding in eachMap
        // never leaves an unused strip.
        int floorHeight = Math.Max(1, (y + height) - floorTop);

        // The floor map gives way to the QR in the bottom-right corner, so the code sits next to
        // the map instead of being covered by it. The campus map keeps the full width above.
        int floorWidth = showQr ? Math.Max(1, width - qr - gap) : width;
        Rectangle floor = new(x, floorTop, floorWidth, floorHeight);

        // Anchored to the bottom-right corner of the content area, beside the narrowed floor map.
        Rectangle qrSlot = showQr
            ? new Rectangle(x + width - qr, y + height - qr, qr, qr)
            : Rectangle.Empty;

        return new ClassMapSlots(header, campus, floor, qrSlot);
    }

    /// <summary>Scale a bitmap into a slot without stretching it; it stays centred.</summary>
    public static Rectangle Fit(Rectangle slot, int pixelWidth, int pixelHeight)
    {
        if (pixelWidth <= 0 || pixelHeight <= 0 || slot.Width <= 0 || slot.Height <= 0)
        {
            return Rectangle.Empty;
        }

        // The smaller of the two ratios keeps the aspect ratio. A 400×200 bitmap in a 100×100 slot
        // scales by 0.25 to 100×50.
        double scale = Math.Min((double)slot.Width / pixelWidth, (double)slot.Height / pixelHeight);
        int width = Math.Max(1, (int)Math.Round(pixelWidth * scale));
        int height = Math.Max(1, (int)Math.Round(pixelHeight * scale));
        // Rounding can push a side one pixel past the slot, so each side is capped at the slot
        // size.
        if (width > slot.Width) { width = slot.Width; }
        if (height > slot.Height) { height = slot.Height; }

        int left = slot.X + (slot.Width - width) / 2;
        int top = slot.Y + (slot.Height - height) / 2;
        return new Rectangle(left, top, width, height);
    }

    /// <summary>
    /// Pure so it can be checked. <paramref name="wordPressSite"/> is preferred;
    /// <paramref name="churchWebsite"/> is only a fallback when the first has no usable origin.
    /// </summary>
    public static string PhoneAddress(string wordPressSite, string churchWebsite, int classId)
    {
        // Class ids of zero or less have no public page, so there is nothing to encode.
        if (classId <= 0)
        {
            return string.Empty;
        }

        string path = GroupPageKinds.PublicPath("sunday-school", classId);

        string origin = HttpOrigin(wordPressSite);
        if (origin.Length > 0)
        {
            return origin + path;
        }

        string fallback = HttpOrigin(churchWebsite);
        // Empty when neither setting gives an http or https origin, which turns the code off on
        // the sheet.
        return fallback.Length == 0 ? string.Empty : fallback + path;
    }

    /// <summary>
    /// http(s)://host[:port], or "" — the setting is free text typed by hand, so it is validated before
    /// it is encoded into an image a phone will scan.
    /// </summary>
    public static string HttpOrigin(string? value)
    {
        string raw = (value ?? string.Empty).Trim();
        // A relative or malformed entry is rejected, not guessed into an address.
        if (!Uri.TryCreate(raw, UriKind.Absolute, out Uri? uri))
        {
            return string.Empty;
        }

        // Only web schemes pass, so typed mailto:, file: or ftp: values never reach the code.
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
        {
            return string.Empty;
        }

        string s = uri.GetLeftPart(UriPartial.Authority);
        return s.TrimEnd('/');
    }
}
