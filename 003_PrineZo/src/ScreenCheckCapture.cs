namespace PrineZo;

/// <summary>
/// Draws an open window's client area into a PNG file, so it can be inspected afterwards.
/// </summary>
public static class ScreenCheckCapture
{
    public static void Save(Form form, string path)
    {
        // Each side is held to at least 1 pixel, since a bitmap cannot have a zero size.
        int width = Math.Max(1, form.ClientSize.Width);
        int height = Math.Max(1, form.ClientSize.Height);
        // Windows over 8000 pixels on either side are refused before allocating the bitmap.
        if (width > 8000 || height > 8000)
        {
            throw new InvalidOperationException($"The window is {width} by {height}, which is too large to save.");
        }

        // The target folder is created first; a bare file name saves into the current directory.
        Directory.CreateDirectory(Path.GetDirectoryName(path) ?? ".");
        using var bitmap = new Bitmap(width, height);
        form.DrawToBitmap(bitmap, new Rectangle(0, 0, width, height));
        bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
    }
}
