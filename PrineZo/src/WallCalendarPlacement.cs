using SD = System.Drawing;

namespace PrineZo;

/// <summary>
/// Keeps a weekly-calendar window fitted to the display where it lives.
/// </summary>
public static class WallCalendarPlacement
{
    /// <summary>True when the window must be put back onto its display's work area.</summary>
    public static bool NeedsReposition(SD.Rectangle current, SD.Rectangle wanted)
    {
        // An empty or negative wanted area means the display is unknown, so the window is left
        // where it is.
        if (wanted.Width <= 0 || wanted.Height <= 0)
            return false;
        return current != wanted;
    }
}
