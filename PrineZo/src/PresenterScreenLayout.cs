using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

/// <remarks>
/// One screen of the two-screen operator layout: the service list on one half and the
/// slide preview on the other. Geometry only.
/// </remarks>
public static class PresenterScreenLayout
{
    /// <summary>
    /// A window is used when only one display is connected, or when the target screen is
    /// the operator's own.
    /// </summary>
    public static bool UseWindow(int connectedScreens, bool targetIsOperatorScreen)
    {
        // One display, or a target on the operator's own screen, means a window instead of full
        // screen.
        return connectedScreens <= 1 || targetIsOperatorScreen;
    }

    /// <summary>
    /// Splits a screen's working area in two: the service list on one half, the slide
    /// preview on the other. Side by side where the screen is large enough, stacked otherwise.
    /// </summary>
    public static void Split(Rectangle working, out Rectangle service, out Rectangle preview)
    {
        int gap = 12;
        int edge = 8;
        int left = working.X + edge;
        int top = working.Y + edge;
        int width = Math.Max(1, working.Width - edge * 2);
        int height = Math.Max(1, working.Height - edge * 2);

        // Side by side needs at least 1200 by 480 usable pixels after the 8-pixel edge.
        if (width >= 1200 && height >= 480)
        {
            // The list takes 62% with at least 520; at 1400 wide it takes 868, leaving 520 for the
            // preview.
            int serviceWidth = Math.Max(520, width * 62 / 100);
            int previewWidth = width - gap - serviceWidth;
            // When the preview falls under 480 it is given up to 480 and the list keeps the rest,
            // at least 320.
            if (previewWidth < 480)
            {
                previewWidth = Math.Min(480, Math.Max(1, width - gap - 520));
                serviceWidth = Math.Max(320, width - gap - previewWidth);
            }

            service = new Rectangle(left, top, serviceWidth, height);
            preview = new Rectangle(left + serviceWidth + gap, top, Math.Max(1, previewWidth), height);
            return;
        }

        // Stacked: list on top with 48%; if the 12-pixel gap leaves no room below, the split falls
        // back to halves.
        int topHeight = Math.Max(1, height * 48 / 100);
        int bottomHeight = height - gap - topHeight;
        if (bottomHeight < 1)
        {
            topHeight = Math.Max(1, height / 2);
            bottomHeight = Math.Max(1, height - gap - topHeight);
        }

        service = new Rectangle(left, top, width, topHeight);
        preview = new Rectangle(left, top + topHeight + gap, width, bottomHeight);
    }

    /// <summary>
    /// The two-screen layout with a third stage window: the preview half splits again,
    /// host preview stacked above stage preview. The service list keeps its half.
    /// </summary>
    public static void SplitThree(Rectangle working, out Rectangle service, out Rectangle preview, out Rectangle stage)
    {
        Split(working, out service, out Rectangle right);
        int gap = 12;
        // The preview half is cut in two around a 12-pixel gap; stage takes whatever remains to
        // the bottom.
        int topHeight = Math.Max(1, (right.Height - gap) / 2);
        preview = new Rectangle(right.X, right.Y, right.Width, topHeight);
        int stageTop = right.Y + topHeight + gap;
        int stageHeight = Math.Max(1, right.Bottom - stageTop);
        stage = new Rectangle(right.X, stageTop, right.Width, stageHeight);
    }
}
