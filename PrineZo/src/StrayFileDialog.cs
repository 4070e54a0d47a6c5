/*
 * Closes visible windows whose captions look like file-open dialogs. CloseOpen first closes
 * matching WinForms forms of this application, then on Windows walks every top-level window
 * through user32 and posts WM_CLOSE to visible ones whose caption passes IsFileOpenTitle. Failures
 * in either pass are logged and not rethrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// The first Worship Words picture pass should choose Yes or No, never File Open.
/// </summary>
public static class StrayFileDialog
{
  private const uint WM_CLOSE = 0x0010;

  /// <summary>
  /// Matching ignores case after trimming: "open" and " File Open " match, "Select Image" and
  /// "Select a file" match, while "Select Folder" and "Opening" do not.
  /// </summary>
  public static bool IsFileOpenTitle(string title)
  {
    if (string.IsNullOrWhiteSpace(title))
      return false;
    string text = title.Trim();
    if (text.Equals("Open", StringComparison.OrdinalIgnoreCase) ||
        text.Equals("File Open", StringComparison.OrdinalIgnoreCase))
    {
      return true;
    }
    return text.StartsWith("Select ", StringComparison.OrdinalIgnoreCase) &&
           (text.Contains("File", StringComparison.OrdinalIgnoreCase) ||
            text.Contains("Image", StringComparison.OrdinalIgnoreCase));
  }

  public static void CloseOpen()
  {
    // Application windows already representing these dialogs.
    try
    {
      // Closing a form removes it from OpenForms, so the forms are copied first; the index check
      // guards against the collection shrinking while copying.
      Form[] copy = new Form[Application.OpenForms.Count];
      for (int i = 0; i < copy.Length; i++)
      {
        if (i < Application.OpenForms.Count)
          copy[i] = Application.OpenForms[i];
      }
      foreach (Form form in copy)
      {
        if (form != null && !form.IsDisposed && form.Visible &&
            IsFileOpenTitle(form.Text))
        {
          form.Close();
        }
      }
    }
    catch (InvalidOperationException ex)
    {
      SimpleFileLogger.LogError("Could not close a file window before the picture.", ex);
    }

    // Native common-dialog safety net for editor baggage not owned as Forms.
    if (!OperatingSystem.IsWindows())
      return;
    try
    {
      // Every branch returns true, which keeps EnumWindows visiting all top-level windows instead
      // of stopping at the first match.
      EnumWindowsProc proc = delegate(IntPtr hwnd, IntPtr _)
      {
        if (!IsWindowVisible(hwnd))
          return true;
        // Captions longer than the 512-character buffer come back cut short.
        StringBuilder caption = new StringBuilder(512);
        GetWindowText(hwnd, caption, caption.Capacity);
        if (!IsFileOpenTitle(caption.ToString()))
          return true;
        // PostMessage queues the close and returns at once, so the enumeration does not wait on
        // the target window.
        PostMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        return true;
      };
      EnumWindows(proc, IntPtr.Zero);
    }
    catch (Exception ex)
    {
      SimpleFileLogger.LogError("Could not close a file window before the picture.", ex);
    }
  }

  [DllImport("user32.dll")]
  private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

  [DllImport("user32.dll")]
  private static extern bool IsWindowVisible(IntPtr hWnd);

  [DllImport("user32.dll", CharSet = CharSet.Unicode)]
  private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

  [DllImport("user32.dll")]
  private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

  private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
}
