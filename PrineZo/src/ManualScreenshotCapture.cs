/*
 * Captures a WinForms window into a PNG file and checks that the file landed on disk. SavePngAsync
 * is the entry point: it requires a live handle, calls
 * ScreenshotCapturePrivacy.ParkPointerOutside, then has CaptureAsync try Windows Graphics Capture
 * while the form is repeatedly invalidated, falling back to PrintWindow and then to BitBlt of the
 * window DC. A picture is accepted only when a sparse pixel scan finds something other than black,
 * and the first attempt must also come within 16 pixels of the form's size. Captures of two named
 * calendar forms wider than 1600 pixels are scaled down before saving.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace PrineZo;

[SupportedOSPlatform("windows10.0.17134.0")]
public static class ManualScreenshotCapture
{
    /// <summary>
    /// Width cap that ScaleLobby passes to FitWidth for the two calendar forms.
    /// </summary>
    public const int LobbyCaptureMaxWidth = 1600;

    private const uint PW_RENDERFULLCONTENT = 0x00000002;
    private const uint SRCCOPY = 0x00CC0020;
    private const uint CAPTUREBLT = 0x40000000;

    /// <summary>
    /// Accepts a capture only when it is no more than 16 pixels narrower or shorter than the window
    /// and is not all black. For example, with a 1200x800 window, a 1190x790 bitmap passes while a
    /// 1180-wide one fails. A zero or negative window size skips that dimension's check.
    /// </summary>
    private static bool CoversWindow(Bitmap? bitmap, int width, int height)
    {
        if (bitmap == null) return false;
        if (width > 0 && bitmap.Width < width - 16) return false;
        if (height > 0 && bitmap.Height < height - 16) return false;
        return HasVisiblePixels(bitmap);
    }

    public static async Task<string> SavePngAsync(
        Form target,
        string imagesDirectory,
        string fileName,
        CancellationToken cancellationToken)
    {
        // Capturing needs the HWND, and reading Handle on a form without one would create it
        // instead of failing.
        if (target.IsDisposed || !target.IsHandleCreated)
        {
            throw new InvalidOperationException("The window does not have a handle yet.");
        }

        ScreenshotCapturePrivacy.ParkPointerOutside(target);

        using Bitmap bitmap = await CaptureAsync(target, cancellationToken);
        // ScaleLobby returns null when no resize is needed, so toSave falls back to the original,
        // which the using statement already disposes.
        Bitmap? scaled = ScaleLobby(target, bitmap);
        Bitmap toSave = scaled ?? bitmap;

        Directory.CreateDirectory(imagesDirectory);
        string path = Path.Combine(imagesDirectory, fileName);
        try
        {
            toSave.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        }
        finally
        {
            // Only the scaled copy is owned here; it is disposed even when Save throws.
            scaled?.Dispose();
        }

        // A missing or zero-length file turns into an exception, so callers never receive a path
        // to an empty picture.
        if (!SavedFileIsPresent(path))
        {
            throw new InvalidOperationException($"The picture file was not written: {fileName}");
        }

        return path;
    }

    /// <summary>
    /// Shrinks to maxWidth while keeping the aspect ratio and never scales up. For example,
    /// 2000x1000 with a 1600 cap gives a factor of 0.8, so the result is 1600x800. Sizes already
    /// within the cap, or any non-positive input, come back unchanged except that negatives are
    /// clamped to 0.
    /// </summary>
    public static Size FitWidth(int width, int height, int maxWidth)
    {
        if (width <= maxWidth || width <= 0 || height <= 0 || maxWidth <= 0)
        {
            return new Size(Math.Max(width, 0), Math.Max(height, 0));
        }

        int resizedHeight = (int)Math.Round(height * (maxWidth / (double)width));
        // A very wide, short image can round to 0 rows, which would make an invalid Bitmap, so the
        // height is held at 1.
        if (resizedHeight < 1)
        {
            resizedHeight = 1;
        }

        return new Size(maxWidth, resizedHeight);
    }

    private static Bitmap? ScaleLobby(Form target, Bitmap bitmap)
    {
        string windowName = target.GetType().Name;
        // The match is on the exact runtime type name, ordinal, so subclasses or renamed forms are
        // not scaled.
        if (!string.Equals(windowName, "FormWallCalendar", StringComparison.Ordinal)
            && !string.Equals(windowName, "FormWallCalendarIdentify", StringComparison.Ordinal))
        {
            return null;
        }

        Size fit = FitWidth(bitmap.Width, bitmap.Height, LobbyCaptureMaxWidth);
        if (fit.Width == bitmap.Width && fit.Height == bitmap.Height)
        {
            return null;
        }

        // The caller owns and must dispose the new bitmap.
        return new Bitmap(bitmap, fit);
    }

    /// <summary>
    /// IO and permission errors count as "not present", so this check never throws for those cases.
    /// </summary>
    public static bool SavedFileIsPresent(string path)
    {
        try
        {
            var info = new FileInfo(path);
            return info.Exists && info.Length > 0;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    private static async Task<Bitmap> CaptureAsync(Form target, CancellationToken cancellationToken)
    {
        // Read on the calling thread, because TryWgc runs on the thread pool and must not touch
        // the form.
        IntPtr handle = target.Handle;

        // WGC first, while the window keeps repainting so a fresh frame is
        // available for the capture.
        Bitmap? wgc = await CaptureWgcWhilePaintingAsync(target, handle, cancellationToken);
        // Only WGC is held to the size check; the fallbacks just have to show some non-black
        // pixel.
        if (CoversWindow(wgc, target.Width, target.Height)) return wgc!;
        wgc?.Dispose();

        // PrintWindow and BitBlt only rescue a capture that did not cover the window.
        Bitmap? prints = TryPrintWindow(handle, target.Width, target.Height);
        if (HasVisiblePixels(prints)) return prints!;
        prints?.Dispose();

        Bitmap? bitBlt = TryBitBlt(handle, target.Width, target.Height);
        if (HasVisiblePixels(bitBlt)) return bitBlt!;
        bitBlt?.Dispose();

        throw new InvalidOperationException(
            "Windows Graphics Capture did not return a picture. Leave the window open and press Next again.");
    }

    private static async Task<Bitmap?> CaptureWgcWhilePaintingAsync(
        Form target,
        IntPtr handle,
        CancellationToken cancellationToken)
    {
        // The capture runs on the thread pool while this loop keeps invalidating the form on the
        // caller's thread every 60 ms, so the capture has new frames to receive.
        RequestAnotherFrame(target);
        Task<Bitmap?> capture = Task.Run(() => TryWgc(handle));
        try
        {
            while (!capture.IsCompleted)
            {
                RequestAnotherFrame(target);
                // Cancellation only stops the waiting. The background capture keeps running until
                // its own timeout, which is why its result is handed to DiscardLater.
                await Task.Delay(60, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            DiscardLater(capture);
            throw;
        }

        return await capture;
    }

    private static Bitmap? TryWgc(IntPtr handle)
    {
        try
        {
            // Any exception is logged and mapped to null so that CaptureAsync moves on to
            // PrintWindow and BitBlt.
            return WgcSharp.WindowCapture.CaptureWindow(
                handle,
                WgcSharp.CaptureStrategy.Auto,
                WgcTimeoutMs);
        }
        catch (Exception ex)
        {
            GraphicsWebView.Note(ex, "Window capture", string.Empty);
            return null;
        }
    }

    /// <summary>
    /// Timeout in milliseconds that TryWgc passes to WgcSharp for one capture.
    /// </summary>
    private const int WgcTimeoutMs = 1500;
    private const uint RDW_INVALIDATE = 0x0001;
    private const uint RDW_ERASE = 0x0004;
    private const uint RDW_ALLCHILDREN = 0x0080;
    private const uint RDW_FRAME = 0x0400;

    /// <summary>
    /// Disposes the bitmap of a capture that completes after it was cancelled.
    /// </summary>
    private static void DiscardLater(Task<Bitmap?> capture)
    {
        // ExecuteSynchronously on the default scheduler keeps the disposal off the UI context.
        // Faulted or cancelled captures have no bitmap to free.
        capture.ContinueWith(
            t =>
            {
                if (t.Status == TaskStatus.RanToCompletion) t.Result?.Dispose();
            },
            CancellationToken.None,
            TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default);
    }

    [DllImport("user32.dll", EntryPoint = "RedrawWindow")]
    private static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

    private static void RequestAnotherFrame(Form target)
    {
        // Skips closed, handle-less or hidden forms. The catches below cover the form closing
        // between this check and the calls.
        if (target.IsDisposed || !target.IsHandleCreated || !target.Visible) return;
        try
        {
            target.Invalidate(true);
            // Invalidate(true) repaints the WinForms children, and RedrawWindow also invalidates
            // the non-client frame and erases the background, so the whole window redraws.
            RedrawWindow(
                target.Handle,
                IntPtr.Zero,
                IntPtr.Zero,
                RDW_INVALIDATE | RDW_ERASE | RDW_ALLCHILDREN | RDW_FRAME);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (InvalidOperationException)
        {
        }
    }

    private static Bitmap? TryPrintWindow(IntPtr hwnd, int width, int height)
    {
        // Sizes of 1 or less are rejected early, since HasVisiblePixels would refuse such a bitmap
        // anyway.
        if (width <= 1 || height <= 1)
        {
            return null;
        }

        var bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            IntPtr hdc = graphics.GetHdc();
            try
            {
                // PW_RENDERFULLCONTENT is tried first, and plain PrintWindow with no flags is the
                // retry when that call fails.
                bool ok = PrintWindow(hwnd, hdc, PW_RENDERFULLCONTENT)
                    || PrintWindow(hwnd, hdc, 0);
                if (!ok)
                {
                    bitmap.Dispose();
                    return null;
                }
            }
            finally
            {
                // The HDC has to be released before the Graphics object is disposed.
                graphics.ReleaseHdc(hdc);
            }
        }

        return bitmap;
    }

    private static Bitmap? TryBitBlt(IntPtr hwnd, int width, int height)
    {
        if (width <= 1 || height <= 1)
        {
            return null;
        }

        // GetWindowDC covers the whole window including its frame, matching the Width and Height
        // of the form's outer bounds.
        IntPtr windowDc = GetWindowDC(hwnd);
        if (windowDc == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            var bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using var graphics = Graphics.FromImage(bitmap);
            IntPtr destDc = graphics.GetHdc();
            try
            {
                // CAPTUREBLT also copies layered windows over the source area.
                if (!BitBlt(destDc, 0, 0, width, height, windowDc, 0, 0, SRCCOPY | CAPTUREBLT))
                {
                    bitmap.Dispose();
                    return null;
                }
            }
            finally
            {
                graphics.ReleaseHdc(destDc);
            }

            return bitmap;
        }
        finally
        {
            // The window DC is released on every path after it has been obtained, including the
            // failure return.
            ReleaseDC(hwnd, windowDc);
        }
    }

    private static bool HasVisiblePixels(Bitmap? bitmap)
    {
        if (bitmap == null || bitmap.Width < 2 || bitmap.Height < 2)
        {
            return false;
        }

        // Scan a sparse grid; a fully black result means the capture missed
        // the window content.
        int xStep = Math.Max(1, bitmap.Width / 16);
        int yStep = Math.Max(1, bitmap.Height / 16);
        for (int y = 0; y < bitmap.Height; y += yStep)
        {
            for (int x = 0; x < bitmap.Width; x += xStep)
            {
                System.Drawing.Color pixel = bitmap.GetPixel(x, y);
                // Alpha is ignored, and any channel above zero counts as visible content.
                if (pixel.R != 0 || pixel.G != 0 || pixel.B != 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    [DllImport("user32.dll", SetLastError = false)]
    private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

    [DllImport("user32.dll")]
    private static extern IntPtr GetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("gdi32.dll")]
    private static extern bool BitBlt(
        IntPtr hdcDest,
        int x,
        int y,
        int cx,
        int cy,
        IntPtr hdcSrc,
        int x1,
        int y1,
        uint rop);
}
