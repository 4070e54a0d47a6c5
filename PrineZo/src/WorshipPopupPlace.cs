/*
 * Works out and applies where a small window opens. Beside sizes the window to fit the home
 * monitor, at least 320 by 240 when the monitor allows. It places the window right of the area to
 * keep clear, or else left of it, with an 8-pixel gap, and otherwise centres it on the home
 * monitor. Place hands positioning to DialogScreenHost before the form is shown and repeats it on
 * Shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>Where a small window opens: beside the main window, and on the monitor it opened on.</summary>
public static class WorshipPopupPlace
{
    /// <summary>The rectangle a form of roughly <paramref name="desired"/> occupies, clear of <paramref name="keepClear"/>.</summary>
    public static Rectangle Beside(Rectangle keepClear, Rectangle home, Rectangle otherMonitor, Size desired)
    {
        // A home rectangle with no area yields Rectangle.Empty.
        if (home.Width <= 0 || home.Height <= 0) return Rectangle.Empty;

        int width = Math.Min(home.Width, Math.Max(320, desired.Width));
        int height = Math.Min(home.Height, Math.Max(240, desired.Height));
        if (keepClear.Width > 0 && keepClear.Height > 0)
        {
            // Example: home spans x 0..1920 and keepClear ends at 1200, so right = 1920 - 1200 - 8
            // = 712, which is at least 320. A 500-wide request is then placed at x 1208 with width
            // 500.
            int right = home.Right - keepClear.Right - 8;
            if (right >= 320)
            {
                int useWidth = Math.Min(width, right);
                return Clamp(home, new Rectangle(keepClear.Right + 8, Top(home, keepClear, height), useWidth, height));
            }
            // The left side is only tried when the right side has less than 320 pixels free.
            int left = keepClear.Left - home.Left - 8;
            if (left >= 320)
            {
                int useWidth = Math.Min(width, left);
                return Clamp(home, new Rectangle(keepClear.Left - useWidth - 8, Top(home, keepClear, height), useWidth, height));
            }
        }

        return DialogPlacement.Center(new DialogMonitor("home", home, home, false), new Size(width, height));
    }

    /// <summary>Places a small window on its owner's screen, before it appears and again once it is shown.</summary>
    public static void Place(Form form, Rectangle keepClear)
    {
        if (form is null || form.IsDisposed) return;
        DialogScreenHost.Place(form, form.Owner, keepClear);
        form.Shown += (_, _) =>
        {
            // Disposal is checked again because the form may have closed before Shown fires.
            if (!form.IsDisposed) DialogScreenHost.Place(form, form.Owner, keepClear);
        };
    }

    /// <summary>
    /// Shrinks the rectangle to the monitor and then shifts it inside. For example, with home
    /// spanning 0..1000, a rectangle placed at x 900 with width 300 moves to x 700.
    /// </summary>
    static Rectangle Clamp(Rectangle home, Rectangle placed)
    {
        int width = Math.Min(placed.Width, home.Width);
        int height = Math.Min(placed.Height, home.Height);
        int x = Math.Max(home.Left, Math.Min(placed.Left, home.Right - width));
        int y = Math.Max(home.Top, Math.Min(placed.Top, home.Bottom - height));
        return new Rectangle(x, y, width, height);
    }

    static int Top(Rectangle home, Rectangle clear, int height)
    {
        // Aligns with the top of the clear area, but moves up if the window would run past the
        // monitor bottom, never above home's top.
        int y = Math.Max(home.Top, clear.Top);
        if (y + height > home.Bottom)
            y = Math.Max(home.Top, home.Bottom - height);
        return y;
    }
}
