/*
 * Renders a classroom sheet onto whatever Graphics surface it is handed. Draw clears the page,
 * decides whether a QR code appears from whether the sheet has a phone URL, counts the optional
 * meeting and age lines, and asks ClassLocationLayout.Place for the header, campus, floor and QR
 * rectangles. DrawHeading stacks text down the header, with each Line call returning where the
 * next line starts. Both maps go through DrawMap, which fits the picture without stretching and
 * places pins as fractions of the fitted image. On the floor map the class's own pin is drawn
 * larger and in red. DrawQr builds a PNG code and scales it into its square.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace PrineZo;

/// <summary>
/// Draws the classroom sheet. One routine serves the printer, the on-screen preview and the
/// rendered bitmap, so what prints is what the screen shows.
/// </summary>
public static class ClassLocationMapPainter
{
    /// <summary>
    /// Returns without drawing anything for a null graphics or sheet, or for a page narrower or
    /// shorter than 2 pixels.
    /// </summary>
    public static void Draw(Graphics graphics, Rectangle page, ClassLocationSheet sheet)
    {
        if (graphics is null || sheet is null || page.Width < 2 || page.Height < 2)
        {
            return;
        }

        // These quality settings are left on the caller's Graphics; nothing here restores the
        // earlier values.
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.CompositingQuality = CompositingQuality.HighQuality;
        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        // The whole page is cleared to white first, so a bitmap or preview surface starts as blank
        // paper, as a printed page does.
        graphics.FillRectangle(Brushes.White, page);

        // The code is only drawn when there is an address for it.
        bool showQr = !string.IsNullOrWhiteSpace(sheet.PhoneUrl);

        // Only these two lines change the header size. Place clamps the count to 0–2 and divides
        // the inner height by 5 minus it, so with an inner height of 1000 the header gets 200 px
        // with no extra lines and 333 px with both.
        int extraLines = 0;
        if (!string.IsNullOrWhiteSpace(sheet.MeetingLine)) { extraLines++; }
        if (!string.IsNullOrWhiteSpace(sheet.AgeLine)) { extraLines++; }

        ClassMapSlots slots = ClassLocationLayout.Place(page, showQr, extraLines);

        DrawHeading(graphics, slots.Header, sheet, showQr);

        // highlightLarge false makes the building that holds the class a black dot 1.7 times the
        // base radius, not the larger red one used on the floor plan.
        DrawMap(graphics, slots.Campus, sheet.CampusPicture, sheet.CampusPins, Strings.Get("ClassMap_Campus"), highlightLarge: false);

        // The floor box is captioned with the room's floor name when there is one, and with the
        // generic localized caption otherwise.
        string floorCaption = string.IsNullOrWhiteSpace(sheet.FloorName)
            ? Strings.Get("ClassMap_Floor")
            : sheet.FloorName.Trim();
        DrawMap(graphics, slots.Floor, sheet.FloorPicture, sheet.RoomPins, floorCaption, highlightLarge: true);

        if (showQr)
        {
            if (!slots.Qr.IsEmpty)
            {
                DrawQr(graphics, sheet.PhoneUrl, slots.Qr);
            }
        }
    }

    /// <summary>
    /// Font sizes follow the header height: for a 210 px header the name is max(14, 30) = 30 px,
    /// the body text is 16.5 px and the notes are 14.85 px, with floors of 14, 9 and 8 px for small
    /// headers.
    /// </summary>
    private static void DrawHeading(Graphics graphics, Rectangle header, ClassLocationSheet sheet, bool showQr)
    {
        float nameSize = Math.Max(14f, header.Height / 7f);
        float bodySize = Math.Max(9f, nameSize * 0.55f);

        using Font nameFont = new("Segoe UI", nameSize, FontStyle.Bold, GraphicsUnit.Pixel);
        using Font bodyFont = new("Segoe UI", bodySize, FontStyle.Regular, GraphicsUnit.Pixel);
        using Font noteFont = new("Segoe UI", Math.Max(8f, bodySize * 0.9f), FontStyle.Regular, GraphicsUnit.Pixel);

        // y is a running cursor. Each drawn line moves it down by the line's measured, wrapped
        // height plus 2 px, so wrapped text pushes everything after it further down.
        float y = header.Y;

        y = Line(graphics, sheet.ClassName, nameFont, Brushes.Black, header, y);

        // An empty teacher list gives the localized "no teachers" text. Otherwise the names are
        // joined with commas into the localized teachers format.
        string teachers = sheet.Teachers.Count == 0
            ? Strings.Get("ClassMap_NoTeachers")
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ClassMap_Teachers"), string.Join(", ", sheet.Teachers));
        y = Line(graphics, teachers, bodyFont, Brushes.Black, header, y);

        // The room, meeting, age and place lines are each skipped when empty, in this fixed order,
        // so no blank gap is left.
        string room = RoomLine(sheet);
        if (room.Length > 0)
        {
            y = Line(graphics, room, bodyFont, Brushes.Black, header, y);
        }

        string meeting = (sheet.MeetingLine ?? string.Empty).Trim();
        if (meeting.Length > 0)
        {
            y = Line(graphics, meeting, bodyFont, Brushes.Black, header, y);
        }

        string ageGrade = (sheet.AgeLine ?? string.Empty).Trim();
        if (ageGrade.Length > 0)
        {
            y = Line(graphics, ageGrade, bodyFont, Brushes.Black, header, y);
        }

        string place = PlaceLine(sheet);
        if (place.Length > 0)
        {
            y = Line(graphics, place, bodyFont, Brushes.Black, header, y);
        }

        if (showQr)
        {
            y = Line(graphics, Strings.Get("ClassMap_Scan"), noteFont, Brushes.Black, header, y);
        }

        // The break only ends the loop early. Line itself already returns without drawing once y
        // reaches the bottom, so any line started past the header is never drawn anyway.
        foreach (string noteKey in sheet.NoteKeys())
        {
            y = Line(graphics, Strings.Get(noteKey), noteFont, Brushes.Black, header, y);
            if (y >= header.Bottom)
            {
                // Room for everything recorded, but never drawn off the page.
                break;
            }
        }
    }

    /// <summary>
    /// Worked cases: number "12" with description "Hall" gives the room format for 12 followed by "
    /// — Hall". A description equal to the number, ignoring case, gives only the room format. A
    /// blank number gives the description on its own.
    /// </summary>
    private static string RoomLine(ClassLocationSheet sheet)
    {
        string number = (sheet.RoomNumber ?? string.Empty).Trim();
        string description = (sheet.RoomDescription ?? string.Empty).Trim();

        if (number.Length == 0 && description.Length == 0)
        {
            return string.Empty;
        }

        if (number.Length == 0)
        {
            return description;
        }

        // A room whose description is just its number is not worth saying twice.
        if (description.Length == 0 || string.Equals(number, description, StringComparison.OrdinalIgnoreCase))
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ClassMap_Room"), number);
        }

        return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ClassMap_Room"), number) + " — " + description;
    }

    /// <summary>
    /// Joins building and floor with a middle dot. Either one appears alone when the other is
    /// blank, and both blank gives an empty line that the caller skips.
    /// </summary>
    private static string PlaceLine(ClassLocationSheet sheet)
    {
        string building = (sheet.BuildingName ?? string.Empty).Trim();
        string floor = (sheet.FloorName ?? string.Empty).Trim();
        if (building.Length == 0) { return floor; }
        if (floor.Length == 0) { return building; }
        return building + " · " + floor;
    }

    /// <summary>
    /// The text is wrapped to the bounds width and drawn in a box cut off at the header's bottom.
    /// The returned y still adds the full measured height, so text that overflows pushes y past the
    /// bottom and stops every later line. Blank text leaves y unchanged.
    /// </summary>
    private static float Line(Graphics graphics, string text, Font font, Brush brush, Rectangle bounds, float y)
    {
        if (string.IsNullOrWhiteSpace(text) || y >= bounds.Bottom)
        {
            return y;
        }

        RectangleF box = new(bounds.X, y, bounds.Width, Math.Max(1, bounds.Bottom - y));
        SizeF measured = graphics.MeasureString(text, font, (int)box.Width);
        graphics.DrawString(text, font, brush, box);
        return y + measured.Height + 2f;
    }

    /// <summary>
    /// Each map box gets a 2 px border and a bold caption at its top left. The picture area starts
    /// below the caption and is inset 4 px on the left, right and bottom.
    /// </summary>
    private static void DrawMap(Graphics graphics, Rectangle slot, byte[] picture, IReadOnlyList<ClassMapPin> pins, string caption, bool highlightLarge)
    {
        using Pen border = new(Color.Black, 2f);
        graphics.DrawRectangle(border, slot);

        using Font captionFont = new("Segoe UI", Math.Max(11f, slot.Height / 28f), FontStyle.Bold, GraphicsUnit.Pixel);
        float captionHeight = graphics.MeasureString(caption, captionFont).Height + 4;
        graphics.DrawString(caption, captionFont, Brushes.Black, slot.X + 6, slot.Y + 2);

        // The caption height is rounded up, so the picture area always starts below the caption's
        // last pixel.
        Rectangle drawing = new(slot.X + 4, slot.Y + (int)Math.Ceiling(captionHeight), Math.Max(1, slot.Width - 8), Math.Max(1, slot.Height - (int)Math.Ceiling(captionHeight) - 4));

        using Image? map = FacilityMapPictures.FromBytes(picture);
        if (map is null)
        {
            // No map recorded: the box keeps only its caption.
            return;
        }

        // Fit keeps the aspect ratio. For example, a 400×300 area with an 800×400 map uses scale
        // min(0.5, 0.75) = 0.5, giving 400×200 centred with 50 px above and below.
        Rectangle fit = ClassLocationLayout.Fit(drawing, map.Width, map.Height);
        if (fit.IsEmpty)
        {
            return;
        }

        graphics.DrawImage(map, fit);

        // The base pin radius follows the fitted image's shorter side: 200 px / 28 ≈ 7.1 px, and
        // never less than 6 px.
        float radius = Math.Max(6f, Math.Min(fit.Width, fit.Height) / 28f);

        // Pin coordinates are fractions of the fitted image, clamped to 0–1 so a stray value lands
        // on the edge. Pins missing either coordinate are skipped. For example, X 0.25 on a fit at
        // X 10 and 400 px wide draws at 110.
        foreach (ClassMapPin pin in pins)
        {
            if (!pin.X.HasValue || !pin.Y.HasValue)
            {
                continue;
            }

            float px = fit.X + (float)(Clamp(pin.X.Value) * fit.Width);
            float py = fit.Y + (float)(Clamp(pin.Y.Value) * fit.Height);
            DrawPin(graphics, px, py, radius, pin, highlightLarge);
        }
    }

    private static double Clamp(double value)
    {
        if (value < 0) { return 0; }
        if (value > 1) { return 1; }
        return value;
    }

    /// <summary>
    /// size is the circle's radius. A highlighted pin uses 2.4 times the base radius with a red
    /// fill on the floor plan, or 1.7 times with a black fill on the campus map. Every other pin
    /// uses 0.75 times, with a translucent grey fill and a thin outline.
    /// </summary>
    private static void DrawPin(Graphics graphics, float x, float y, float radius, ClassMapPin pin, bool roomMap)
    {
        bool own = pin.Highlight;
        float size = own ? radius * (roomMap ? 2.4f : 1.7f) : radius * 0.75f;

        Color fill = own ? (roomMap ? Color.FromArgb(220, 38, 38) : Color.Black) : Color.FromArgb(170, 148, 163, 184);
        Color outline = own ? Color.Black : Color.FromArgb(100, 116, 139);

        RectangleF ellipse = new(x - size, y - size, size * 2, size * 2);
        using (SolidBrush fillBrush = new(fill)) using (Pen outlinePen = new(outline, own ? 2.5f : 1f))
        {
            graphics.FillEllipse(fillBrush, ellipse);
            graphics.DrawEllipse(outlinePen, ellipse);
        }

        // Other rooms keep their dot but carry no text, so a busy plan stays readable.
        if (!own || string.IsNullOrWhiteSpace(pin.Label))
        {
            return;
        }

        using Font labelFont = new("Segoe UI", Math.Max(10f, size), FontStyle.Bold, GraphicsUnit.Pixel);
        SizeF measured = graphics.MeasureString(pin.Label, labelFont);
        RectangleF tag = new(x + size + 3, y - measured.Height / 2, measured.Width + 8, measured.Height + 2);

        using SolidBrush tagBrush = new(Color.White);
        using Pen tagBorder = new(Color.Black, 1.5f);
        graphics.FillRectangle(tagBrush, tag);
        graphics.DrawRectangle(tagBorder, tag.X, tag.Y, tag.Width, tag.Height);
        graphics.DrawString(pin.Label, labelFont, Brushes.Black, tag.X + 4, tag.Y + 1);
    }

    private static void DrawQr(Graphics graphics, string url, Rectangle slot)
    {
        // The white square and border are painted before the code is generated, so if generation
        // fails the slot still shows an empty framed box.
        graphics.FillRectangle(Brushes.White, slot);
        using Pen border = new(Color.Black, 2f);
        graphics.DrawRectangle(border, slot);

        // The code uses error-correction level M, 8 pixels per module and its quiet zone. It is
        // decoded from PNG bytes and scaled into the slot 4 px inside the border. Only argument
        // and out-of-memory failures are logged here; any other exception reaches the caller.
        try
        {
            using QRCoder.QRCodeGenerator generator = new();
            using QRCoder.QRCodeData data = generator.CreateQrCode(url.Trim(), QRCoder.QRCodeGenerator.ECCLevel.M);
            using QRCoder.PngByteQRCode png = new(data);
            byte[] pngBytes = png.GetGraphic(8, Color.Black, Color.White, drawQuietZones: true);

            using MemoryStream stream = new(pngBytes);
            using Image code = Image.FromStream(stream);
            int inset = 4;
            graphics.DrawImage(code, new Rectangle(slot.X + inset, slot.Y + inset, Math.Max(1, slot.Width - inset * 2), Math.Max(1, slot.Height - inset * 2)));
        }
        catch (Exception ex) when (ex is ArgumentException or OutOfMemoryException)
        {
            SimpleFileLogger.LogWarning("The class map code could not be drawn.", ex);
        }
    }
}
