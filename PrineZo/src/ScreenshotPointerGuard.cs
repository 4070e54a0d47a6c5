using System;

namespace PrineZo;

/// <summary>
/// Decides which mouse messages are ignored while a screenshot pass is
/// running: all mouse moves, and activation of windows other than the
/// capture window.
/// </summary>
public static class ScreenshotPointerGuard
{
    public const int MouseMove = 0x0200;
    public const int MouseActivate = 0x0021;
    public const int LeftButtonDown = 0x0201;

    /// <summary>
    /// Every mouse move is ignored; activation is ignored only for windows other than the capture
    /// window. Button messages pass through.
    /// </summary>
    public static bool ShouldIgnore(int message, nint window, nint captureWindow)
    {
        if (message == MouseMove)
        {
            return true;
        }

        if (message == MouseActivate && window != captureWindow)
        {
            return true;
        }

        return false;
    }
}
