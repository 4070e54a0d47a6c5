/*
 * Geometry helpers that keep the Staff window and pointer on Staff monitors while Kiosk or
 * Calendar screens are blocked. SnapBack moves a window whose centre sits on a blocked screen to
 * the nearest Staff monitor. Clip chooses the rectangle the pointer is held in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo;

public static class StaffWindowSnap
{
    /// <summary>
    /// When the window's centre has ended up on one of the blocked monitors, the rectangle to put it back in on Staff.
    /// </summary>
    public static Rectangle? SnapBack(Rectangle window, IReadOnlyList<Rectangle> staffMonitors, IReadOnlyList<Rectangle> blockedMonitors)
    {
        if (window.Width <= 0 || window.Height <= 0 || staffMonitors.Count == 0 || blockedMonitors.Count == 0)
            return null;
        var centre = new Point(window.Left + window.Width / 2, window.Top + window.Height / 2);
        var overBlocked = false;
        foreach (var blocked in blockedMonitors)
        {
            if (blocked.Contains(centre))
            {
                overBlocked = true;
                break;
            }
        }
        if (!overBlocked) return null;
        // The Staff monitor whose centre is nearest the window centre wins. On a tie, the earlier
        // monitor is kept.
        var best = staffMonitors[0];
        var bestDistance = Distance(centre, CenterOf(best));
        for (var i = 1; i < staffMonitors.Count; i++)
        {
            var candidate = Distance(centre, CenterOf(staffMonitors[i]));
            if (candidate < bestDistance)
            {
                bestDistance = candidate;
                best = staffMonitors[i];
            }
        }
        // The window keeps its size but is shrunk to leave an 8-pixel margin on each side, with a
        // minimum of 1. For example, a 2000×1200 window moved onto a 1920×1080 monitor at 0,0
        // becomes 8,8,1904,1064.
        var width = Math.Min(window.Width, Math.Max(1, best.Width - 16));
        var height = Math.Min(window.Height, Math.Max(1, best.Height - 16));
        return new Rectangle(best.Left + 8, best.Top + 8, width, height);
    }

    private static Point CenterOf(Rectangle rectangle) =>
        new(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2);

    /// <summary>
    /// Returns the squared distance as a long, so big coordinate differences cannot overflow and no
    /// square root is needed to compare.
    /// </summary>
    private static long Distance(Point left, Point right)
    {
        var dx = (long)(left.X - right.X);
        var dy = (long)(left.Y - right.Y);
        return dx * dx + dy * dy;
    }
}

public static class StaffPointerRegion
{
    /// <summary>The virtual area a Staff pointer is kept inside, or null when there are no Staff monitors.</summary>
    public static Rectangle? Clip(IReadOnlyList<Rectangle> staffMonitors, IReadOnlyList<Rectangle> blockedMonitors, Point cursor)
    {
        if (staffMonitors.Count == 0) return null;
        var region = staffMonitors[0];
        for (var i = 1; i < staffMonitors.Count; i++)
            region = Rectangle.Union(region, staffMonitors[i]);
        // Suppose Staff monitors sit at x 0 and x 3840 with a 1920-wide Kiosk at x 1920. The union
        // then covers the Kiosk's centre, so the pointer is held on the single Staff monitor under
        // it, or on the first Staff monitor.
        var plugged = false;
        foreach (var blocked in blockedMonitors)
        {
            var centre = new Point(blocked.Left + blocked.Width / 2, blocked.Top + blocked.Height / 2);
            if (region.Contains(centre))
            {
                plugged = true;
                break;
            }
        }
        if (!plugged) return region;
        foreach (var staff in staffMonitors)
            if (staff.Contains(cursor)) return staff;
        return staffMonitors[0];
    }
}
