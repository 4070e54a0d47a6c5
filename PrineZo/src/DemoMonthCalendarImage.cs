/*
 * Renders a month calendar entirely in memory as a 1600 by 1280 bitmap with a heading, a
 * Sunday-first seven-column grid of six week rows, and each day's entry texts inside its cell.
 * Entries are first grouped by day number, then each day of the month is placed by its weekday
 * offset from the first. The caller supplies only the year, month and a flat entry list, and owns
 * the returned bitmap.
 */
using System.Drawing;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Draws a public-facing month grid for the calendar image generator.
/// Why it exists: demo mode must preview and export a month image without a live
/// calendar account or any file read from disk.
/// </summary>
public static class DemoMonthCalendarImage
{
    public static Bitmap Draw(string shortName, int year, int month, IReadOnlyList<DemoCalendarEntry> entries)
    {
        const int width = 1600;
        const int height = 1280;
        // The bitmap is not in a using block because it is returned, so the caller must dispose
        // it.
        var bitmap = new Bitmap(width, height);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.Clear(Color.White);
        using var dark = new SolidBrush(Color.FromArgb(16, 32, 51));
        using var line = new Pen(Color.FromArgb(16, 32, 51), 2f);
        using var title = new Font("Segoe UI", 28f, FontStyle.Bold, GraphicsUnit.Pixel);
        using var dayName = new Font("Segoe UI", 18f, FontStyle.Bold, GraphicsUnit.Pixel);
        using var dayNumber = new Font("Segoe UI", 22f, FontStyle.Bold, GraphicsUnit.Pixel);
        using var eventFont = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Pixel);
        var church = string.IsNullOrWhiteSpace(shortName) ? "Grace" : shortName.Trim();
        var heading = church + " Calendar for " + new DateTime(year, month, 1).ToString("MMMM yyyy", CultureInfo.GetCultureInfo("en-US"));
        graphics.DrawString(heading, title, dark, 24, 16);
        const int left = 24;
        const int top = 80;
        var totalWidth = width - (left * 2);
        var bottom = height - top - 24;
        // Integer division gives 1552 / 7 = 221-pixel columns, so the grid is 1547 wide and ends 5
        // pixels short of the right margin.
        var cellWidth = totalWidth / 7;
        const int headerHeight = 36;
        // bottom is the grid's whole height (1176), not a y coordinate. Taking away the 36-pixel
        // header leaves 1140, or 190 pixels per row.
        var rowHeight = (bottom - headerHeight) / 6;
        // The en-US abbreviated names begin with Sunday, as DayOfWeek does with Sunday as 0, so
        // the header columns line up with slot % 7 below.
        var names = CultureInfo.GetCultureInfo("en-US").DateTimeFormat.AbbreviatedDayNames;
        for (var day = 0; day < 7; day++)
        {
            var x = left + (day * cellWidth);
            graphics.DrawString(names[day], dayName, dark, x + 8, top + 6);
        }
        graphics.DrawRectangle(line, left, top, cellWidth * 7, headerHeight + (rowHeight * 6));
        for (var day = 1; day < 7; day++)
        {
            graphics.DrawLine(line, left + (day * cellWidth), top, left + (day * cellWidth), top + headerHeight + (rowHeight * 6));
        }
        for (var row = 0; row <= 6; row++)
        {
            graphics.DrawLine(line, left, top + headerHeight + (row * rowHeight), left + (cellWidth * 7), top + headerHeight + (row * rowHeight));
        }
        var byDay = new Dictionary<int, List<string>>();
        foreach (var item in entries)
        {
            // Entries with a day below 1 or blank text are dropped. A day past the month's end is
            // grouped but never drawn. Several entries on one day keep their input order.
            if (item.Day < 1 || string.IsNullOrWhiteSpace(item.Text))
            {
                continue;
            }
            if (!byDay.TryGetValue(item.Day, out var list))
            {
                list = new List<string>();
                byDay[item.Day] = list;
            }
            list.Add(item.Text.Trim());
        }
        var start = (int)new DateTime(year, month, 1).DayOfWeek;
        var daysInMonth = DateTime.DaysInMonth(year, month);
        for (var day = 1; day <= daysInMonth; day++)
        {
            // Example: when the first falls on a Saturday (start 6), day 31 lands at slot 36,
            // which is row 5, column 1.
            var slot = (day - 1) + start;
            var row = slot / 7;
            var column = slot % 7;
            // Start is at most 6 and a month has at most 31 days, so slot peaks at 36 (row 5) and
            // this guard only protects the six-row layout.
            if (row > 5)
            {
                break;
            }
            var x = left + (column * cellWidth);
            var y = top + headerHeight + (row * rowHeight);
            graphics.DrawString(day.ToString(CultureInfo.InvariantCulture), dayNumber, dark, x + 8, y + 4);
            if (byDay.TryGetValue(day, out var bucket))
            {
                var at = y + 32;
                foreach (var text in bucket)
                {
                    // Lines sit 22 pixels apart from y+32 and stop past y+170 (190 minus 20), so
                    // offsets 32 through 164 fit seven entries. Any further entries are not drawn.
                    if (at > y + rowHeight - 20)
                    {
                        break;
                    }
                    // Each entry is clipped to a 22-pixel-high box 16 pixels narrower than the
                    // cell, so long text is cut off instead of spilling into the next entry or
                    // cell.
                    graphics.DrawString(text, eventFont, dark, new RectangleF(x + 8, at, cellWidth - 16, 22));
                    at += 22;
                }
            }
        }
        return bitmap;
    }
}
