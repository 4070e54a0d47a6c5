using System.Runtime.InteropServices;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using static System.Net.Mime.MediaTypeNames;
using PrineZo;

public static class TouchKeyboard
{
    [DllImport("user32.dll", SetLastError = true)]
    private static extern nint FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    private static readonly string[] WindowClasses = { "IPTip_Main_Window", "ApplicationFrameWindow" };

    [DllImport("oleacc.dll")]
    private static extern uint GetProcessIdForWindow(IntPtr hWnd, out uint processId);
    /// <summary>
    /// Gets the width for the touch keyboard window in pixels.
    /// </summary>
    public static int TouchKeyboardWidth => 800;

    /// <summary>
    /// Gets the height for the touch keyboard window in pixels.
    /// </summary>
    public static int TouchKeyboardHeight => 320; 

    /// <summary>
    /// Tells the user to use the on-screen keyboard from the main window.
    /// </summary>
    public static void Show()
    {
        PrineZoMain.Instance.PromptForResponse("Touch Keyboard", "Use the on-screen keyboard from the main window instead.", "Continue", false);
    }

    public static nint GetTouchKeyboardWindowHandle()
    {
        foreach (var className in WindowClasses)
        {
            var hWnd = FindWindow(className, null);
            if (hWnd != IntPtr.Zero)
            {
                // Verify it's a keyboard window by checking process
                uint processId;
                // GetProcessIdForWindow returns 0 on success here, so only then is the process id
                // usable.
                if (GetProcessIdForWindow(hWnd, out processId) == 0)
                {
                    try
                    {
                        // This throws if the process has exited; the empty catch then moves on to
                        // the next window class.
                        Process.GetProcessById((int)processId);
                        // A window with a matching class counts only when it belongs to a TabTip
                        // process, because the second class name is shared by many app windows.
                        var keyboardProcess = Process.GetProcessesByName("TabTip")
                            .FirstOrDefault(p => p.Id == processId);

                        if (keyboardProcess != null)
                            return hWnd;
                    }
                    catch { }
                }
            }
        }

        // Fallback to process-based detection
        var processes = Process.GetProcessesByName("TabTip");
        // MainWindowHandle can be zero when the process has no visible main window, so callers
        // must still check for IntPtr.Zero.
        if (processes.Length > 0)
            return processes[0].MainWindowHandle;

        return IntPtr.Zero;
    }
}
