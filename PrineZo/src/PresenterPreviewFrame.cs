namespace PrineZo;

/// <summary>Where a 16:9 slide sits inside a preview or output area.</summary>
public static class PresenterPreviewFrame
{
    /// <summary>The largest 16:9 rectangle centred in <paramref name="area"/>; at least 1 by 1.</summary>
    public static Rectangle Slide(Rectangle area)
    {
        int width = Math.Max(1, area.Width);
        int height = Math.Max(1, area.Height);
        int fitWidth = width;
        int fitHeight = (int)Math.Round(width * 9d / 16d);
        if (fitHeight > height)
        {
            fitHeight = height;
            fitWidth = (int)Math.Round(height * 16d / 9d);
        }
        fitWidth = Math.Max(1, Math.Min(width, fitWidth));
        fitHeight = Math.Max(1, Math.Min(height, fitHeight));
        return new Rectangle(area.X + (width - fitWidth) / 2, area.Y + (height - fitHeight) / 2, fitWidth, fitHeight);
    }
}
