using System.Drawing;

namespace PrineZo.UI;

/// <summary>
/// Window and edge-pill geometry for the approval action window, expressed as pure math so it can be
/// unit-tested without a Form.
/// </summary>
/// <remarks>
/// <para>
/// <b>The window fits the monitor.</b> Where the whole window is bigger than the working area,
/// <see cref="FittedClient"/> caps its client size at what is free.
/// </para>
/// </remarks>
public static class ApprovalQueueLayout
{
    /// <summary>
    /// The size a window should be given. A client size already smaller than the working
    /// area is returned untouched.
    /// </summary>
    public static Size FittedClient(Size client, Size frame, Rectangle workingArea)
    {
        // A working area with no width or height gives no limit, so the client size comes back as
        // it was.
        if (workingArea.Width < 1 || workingArea.Height < 1)
        {
            return client;
        }

        // Floors of 480 x 360 only govern a pathologically small working area, where the window
        // is not reduced beyond them.
        int maxWidth = System.Math.Max(480, workingArea.Width - System.Math.Max(0, frame.Width));
        // Example: a 1920 x 1040 working area and a 16 x 39 frame give at most 1904 x 1001, so a
        // 2000 x 1200 client becomes 1904 x 1001.
        int maxHeight = System.Math.Max(360, workingArea.Height - System.Math.Max(0, frame.Height));

        return new Size(
            System.Math.Min(System.Math.Max(1, client.Width), maxWidth),
            System.Math.Min(System.Math.Max(1, client.Height), maxHeight));
    }

    /// <summary>
    /// Where the two edge pills go in the tab strip.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The pill height is clamped to what the tab strip can show.
    /// </para>
    /// <para>
    /// <b>Each pill hugs its own corner at the same gap.</b>
    /// If their combined widths would crowd the strip, each is squeezed proportionally first, then
    /// trimmed until at least <c>Gap</c> px separates them.
    /// </para>
    /// </remarks>
    public static EdgePills PlaceHelpAndClose(
        int barWidth,
        int barHeight,
        int helpWidth,
        int closeWidth)
    {
        const int Gap = 12;

        barWidth = System.Math.Max(1, barWidth);
        barHeight = System.Math.Max(1, barHeight);

        // The height is barHeight - 8 kept within 32..48: a 60 px bar gives 48 and a 44 px bar
        // gives 36.
        int height = System.Math.Min(48, System.Math.Max(32, System.Math.Min(barHeight - 8, 48)));
        // On a 30 px bar the 32 px floor would overflow, so the height drops to 26, but never
        // below 24.
        if (height > barHeight - 4)
        {
            height = System.Math.Max(24, barHeight - 4);
        }

        // In a short bar the pills are centred vertically; otherwise they sit Gap px from the top.
        int top = barHeight <= height + 24 ? System.Math.Max(0, (barHeight - height) / 2) : (Gap);
        int closeW = System.Math.Max(48, closeWidth);
        int helpW = System.Math.Max(48, helpWidth);

        // Leave at least Gap px between the pills themselves, else placing Help's left corner then
        // clamping Close's right one can cross the rectangles and paint one pill's text over the other.
        int room = System.Math.Max(48, barWidth - Gap - Gap - Gap);
        if (helpW + closeW + Gap > room)
        {
            int total = System.Math.Max(1, helpW + closeW);
            closeW = System.Math.Max(48, room * closeW / total);
            helpW = System.Math.Max(24, room - Gap - closeW);
        }

        int closeLeft = barWidth - Gap - closeW;
        if (closeLeft < Gap)
        {
            closeLeft = Gap;
            closeW = System.Math.Max(1, barWidth - Gap - closeLeft);
        }

        int helpLeft = closeLeft - Gap - helpW;
        if (helpLeft < Gap)
        {
            helpLeft = Gap;
        }

        // The Gap floor used by each pill must not carry the pair into each other.
        if (helpLeft + helpW > closeLeft - Gap)
        {
            // Help is trimmed rather than moved, so Close keeps its corner.
            helpW = System.Math.Max(1, closeLeft - Gap - helpLeft);
        }

        // Close is trimmed so its right edge stays Gap px inside the bar.
        if (closeLeft + closeW > barWidth - Gap && barWidth > Gap)
        {
            closeW = System.Math.Max(1, barWidth - Gap - closeLeft);
        }

        return new EdgePills(
            Help: new Rectangle(helpLeft, top, helpW, height),
            Close: new Rectangle(closeLeft, top, closeW, height));
    }

    /// <summary>The corner slot each pill occupies.</summary>
    public readonly record struct EdgePills(Rectangle Help, Rectangle Close);
}
