namespace PrineZo;

/// <summary>
/// The presenter window's body: the order column on the left, an 8-pixel splitter, the slide
/// grid in the middle and the live and next previews stacked on the right.
/// </summary>
public static class PresenterDesk
{
    public const int Splitter = 8;
    public const int Gap = 8;
    /// <summary>The margin the operator's live picture keeps for its red frame.</summary>
    public const int LiveFrame = 8;

    public readonly record struct Layout(Rectangle Order, Rectangle Slides, Rectangle PreviewColumn);

    /// <summary>
    /// Places the three parts in <paramref name="width"/> by <paramref name="height"/> at
    /// (<paramref name="left"/>, <paramref name="top"/>); an order width of 0 takes the default.
    /// </summary>
    public static Layout Place(int left, int top, int width, int height, int orderWidth)
    {
        int inner = Math.Max(1, width);
        int tall = Math.Max(1, height);
        int order = orderWidth > 0 ? orderWidth : PresenterOrderWidth.Choose(0, inner, Splitter, PresenterOrderWidth.Minimum);
        order = Math.Max(1, Math.Min(order, inner - Splitter - 2));
        var orderBox = new Rectangle(left, top, order, tall);

        int restLeft = orderBox.Right + Splitter;
        int rest = Math.Max(2, left + inner - restLeft);
        // The previews take about 45% of what is left, at least 240 pixels while the slide grid
        // keeps 200.
        int preview = Math.Max(Math.Min(240, rest / 2), rest * 45 / 100);
        preview = Math.Min(preview, Math.Max(rest / 2, rest - 200 - Gap));
        int slides = Math.Max(1, rest - preview - Gap);
        var slidesBox = new Rectangle(restLeft, top, slides, tall);
        var previewBox = new Rectangle(slidesBox.Right + Gap, top, Math.Max(1, left + inner - slidesBox.Right - Gap), tall);
        return new Layout(orderBox, slidesBox, previewBox);
    }

    /// <summary>Splits the preview column into the live label and board above the next label and board.</summary>
    public static void StackLiveAbovePreview(Rectangle column, int labelHeight, int gap,
        out Rectangle liveLabel, out Rectangle liveBoard, out Rectangle nextLabel, out Rectangle nextBoard)
    {
        int label = Math.Max(1, labelHeight);
        int space = Math.Max(0, gap);
        int board = Math.Max(1, (column.Height - label * 2 - space * 3) / 2);
        // A board never needs to be taller than a 16:9 slide across the column.
        board = Math.Min(board, Math.Max(1, (int)Math.Round(column.Width * 9d / 16d)) + LiveFrame * 2);
        liveLabel = new Rectangle(column.X, column.Y, column.Width, label);
        liveBoard = new Rectangle(column.X, liveLabel.Bottom + space, column.Width, board);
        nextLabel = new Rectangle(column.X, liveBoard.Bottom + space, column.Width, label);
        nextBoard = new Rectangle(column.X, nextLabel.Bottom + space, column.Width, board);
    }

    /// <summary>The operator's live picture inside its red frame.</summary>
    public static Rectangle LivePicture(Rectangle client)
    {
        var inner = Rectangle.Inflate(client, -LiveFrame, -LiveFrame);
        return inner.Width < 1 || inner.Height < 1 ? new Rectangle(client.X, client.Y, Math.Max(1, client.Width), Math.Max(1, client.Height)) : inner;
    }

    /// <summary>A logical (96 dpi) grid size in pixels at <paramref name="deviceDpi"/>.</summary>
    public static Size GridPixels(int logicalWidth, int logicalHeight, int deviceDpi)
    {
        int dpi = deviceDpi > 0 ? deviceDpi : 96;
        return new Size(
            Math.Max(1, (int)Math.Round(logicalWidth * dpi / 96d)),
            Math.Max(1, (int)Math.Round(logicalHeight * dpi / 96d)));
    }
}
