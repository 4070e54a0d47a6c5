/*
 * Converts a simulated 1920x1080 display into logical sizes at 100% or 125% scaling for screenshot
 * runs.
 */
using System.Drawing;

namespace PrineZo;

/// <summary>Simulated 1920x1080 monitor at 100% or 125% scale; the working area leaves out the taskbar.</summary>
public static class ScreenCheckMonitor
{
    public const int PhysicalWidth = 1920;

    public const int PhysicalHeight = 1080;

    public const int Taskbar = 48;

    /// <summary>
    /// Any percent other than 125 is treated as 100%.
    /// </summary>
    public static int Dpi(int dpiPercent) => dpiPercent == 125 ? 120 : 96;

    public static float Scale(int dpiPercent) =>
        dpiPercent == 125 ? 1.25f : 1f;

    public static Rectangle WorkingArea(int dpiPercent)
    {
        var scale = Scale(dpiPercent);
        var width = (int)Math.Round(PhysicalWidth / scale);
        // At 125%, the width is 1920/1.25 = 1536 and the height is (1080 - 48)/1.25 = 825.6,
        // rounded to 826.
        var height = (int)Math.Round((PhysicalHeight - Taskbar) / scale);
        return new Rectangle(0, 0, Math.Max(320, width), Math.Max(240, height));
    }

    public static Size LogicalKiosk(int dpiPercent)
    {
        var scale = Scale(dpiPercent);
        // Full screen without the taskbar, for example 1536 by 864 at 125%.
        return new Size((int)Math.Round(PhysicalWidth / scale), (int)Math.Round(PhysicalHeight / scale));
    }

    public static readonly Size PhysicalKiosk = new(PhysicalWidth, PhysicalHeight);
}
