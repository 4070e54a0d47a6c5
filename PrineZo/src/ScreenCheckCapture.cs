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
        Directory.CreateDirectory(Path.GetDirectoryName(path) is { Length: > 0 } folder ? folder : ".");
        using var window = new Bitmap(Math.Max(1, form.Width), Math.Max(1, form.Height));
        form.DrawToBitmap(window, new Rectangle(0, 0, window.Width, window.Height));
        Point windowOrigin = form.Parent?.PointToScreen(form.Location) ?? form.Location;
        Point clientOrigin = form.PointToScreen(Point.Empty);
        // .NET draws the title bar and borders too, so the client area is cut out at its offset;
        // Mono draws the client area alone, from the corner.
        Point offset = Type.GetType("Mono.Runtime") == null ? new Point(windowOrigin.X - clientOrigin.X, windowOrigin.Y - clientOrigin.Y) : Point.Empty;
        using var bitmap = new Bitmap(width, height);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.DrawImage(window, new Rectangle(offset.X, offset.Y, window.Width, window.Height));
        }
        bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
    }
}
