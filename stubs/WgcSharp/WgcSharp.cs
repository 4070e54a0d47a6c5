// A plain stand-in of WgcSharp (Windows Graphics Capture; not served by any registry). Windows
// Graphics Capture is part of the Windows host, which does not run here: no window can be
// captured this way, so every capture answers null and the caller's fallbacks take their turn.
// Only the members this program calls are here.
using System;
using System.Drawing;

namespace WgcSharp
{
    public enum CaptureStrategy
    {
        Auto,
    }

    public static class WindowCapture
    {
        /// <summary>Null: there is no Windows Graphics Capture on this host.</summary>
        public static Bitmap? CaptureWindow(IntPtr handle, CaptureStrategy strategy, int timeoutMs)
        {
            return null;
        }
    }
}
