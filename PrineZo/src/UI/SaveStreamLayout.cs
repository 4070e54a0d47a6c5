/*
 * Turns a card's actual width into rectangles by scaling fixed design measurements by cardWidth /
 * designWidth with integer arithmetic, then clamping each result to a minimum. Margin and Gap are
 * the shared scaling steps: the card methods call them and then place or clamp their boxes around
 * them. StatusUnderUpload scales by dpi instead, relative to 96, and works from the edges of
 * neighbouring controls. Every method is pure and static, so it can be called again on each
 * resize.
 */
using System.Drawing;

namespace PrineZo.UI;

/// <summary>Layout arithmetic for the cards: buttons, fields and status rows placed with margins and
/// gaps scaled from each card's design width.</summary>
public static class SaveStreamLayout
{
    /// <summary>
    /// These are the design widths the scaled values are taken against, e.g. value * cardWidth /
    /// 418.
    /// </summary>
    public const int AnnouncementsCardWidth = 418;
    public const int ThumbnailCardWidth = 450;
    public const int SermonNotesCardWidth = 293;

    public readonly record struct ThumbnailRow(Rectangle Generate, Rectangle FileOpen, Rectangle ShowImages);

    /// <summary>The pill: 150 of 418 wide, right-aligned inside the card's margin.</summary>
    public static Rectangle AnnouncementsOpenButton(int cardWidth, int y, int height)
    {
        int margin = Margin(cardWidth, AnnouncementsCardWidth);
        // Worked example: a card 836 wide gets margin 836*16/418 = 32 and button 836*150/418 =
        // 300, so RightPill puts it at left 836-32-300 = 504.
        int button = cardWidth * 150 / AnnouncementsCardWidth;
        return RightPill(cardWidth, margin, button, y, height);
    }

    /// <summary>The path field beside the button on one row: it starts at the margin and ends a
    /// scaled gap before the button, but is never narrower than 40.</summary>
    public static Rectangle PathBesideButton(
        int cardWidth,
        int designWidth,
        int y,
        int height,
        Rectangle openButton)
    {
        int margin = Margin(cardWidth, designWidth);
        int gap = Gap(cardWidth, designWidth);
        // The field ends one gap before the button's left edge; the floor of 40 applies even when
        // the button leaves less room than that.
        int width = openButton.X - gap - margin;
        if (width < 40)
            width = 40;
        return new Rectangle(margin, y, width, height);
    }

    /// <summary>A full-width box inside the card's scaled margin, at least 40 wide.</summary>
    public static Rectangle InsetBox(int cardWidth, int designWidth, int y, int height)
    {
        int margin = Margin(cardWidth, designWidth);
        int width = cardWidth - margin * 2;
        if (width < 40)
            width = 40;
        return new Rectangle(margin, y, width, height);
    }

    public static ThumbnailRow ThumbnailButtons(int cardWidth, int y, int height)
    {
        int margin = Margin(cardWidth, ThumbnailCardWidth);
        int gap = Gap(cardWidth, ThumbnailCardWidth);
        int inner = Math.Max(0, cardWidth - margin * 2);
        // Three equal buttons share the inner width minus two gaps. At width 450: margin 16, gap
        // 8, inner 418, each (418-16)/3 = 134; pixels lost to truncation stay at the right end.
        int width = (inner - gap * 2) / 3;
        if (width < 1)
        {
            width = 1;
            // With no room the buttons become 1 wide with no gap, so they sit at consecutive
            // pixels.
            gap = 0;
        }

        int left = margin;
        return new ThumbnailRow(
            new Rectangle(left, y, width, height),
            new Rectangle(left + width + gap, y, width, height),
            new Rectangle(left + (width + gap) * 2, y, width, height));
    }

    public static Rectangle SermonNotesOpenButton(int cardWidth, int y, int height)
    {
        int margin = Margin(cardWidth, SermonNotesCardWidth);
        int button = cardWidth * 176 / SermonNotesCardWidth;
        int inner = Math.Max(1, cardWidth - margin * 2);
        if (button > inner)
            button = inner;
        if (button < 1)
            button = 1;

        // The button is centred, then pushed back inside the margins if centring put it outside
        // them.
        int left = (cardWidth - button) / 2;
        if (left < margin)
            left = margin;
        if (left + button > cardWidth - margin)
            left = Math.Max(0, cardWidth - margin - button);

        return new Rectangle(left, y, button, height);
    }

    /// <summary>The status readout and the progress bar placed between the upload button and the
    /// scripture field.</summary>
    public readonly record struct StatusRow(Rectangle Status, Rectangle Progress);

    public static StatusRow StatusUnderUpload(
        int uploadLeft,
        int uploadBottom,
        int cancelLeft,
        int scriptureTop,
        int progressHeight,
        int dpi)
    {
        // Values below 96 are raised, so the insets never fall below their sizes at 96 dpi.
        if (dpi < 96)
            dpi = 96;
        int inset = 8 * dpi / 96;
        int gap = 6 * dpi / 96;
        int tight = 4 * dpi / 96;
        int right = cancelLeft - inset;
        int statusTop = uploadBottom + gap;
        int fieldTop = scriptureTop - tight;
        if (progressHeight < 8)
            progressHeight = 8;
        int width = right - uploadLeft;
        if (width < 40)
            width = 40;
        // bottomLimit is the progress bar's top, which puts its bottom at fieldTop; it is never
        // placed above the status row's top.
        int bottomLimit = fieldTop - progressHeight;
        if (bottomLimit < statusTop)
            bottomLimit = statusTop;
        int bar = Math.Max(4 * dpi / 96, progressHeight / 5);
        // Example at 96 dpi: uploadBottom 100 gives statusTop 106, scriptureTop 200 gives fieldTop
        // 196, and progressHeight 20 gives bottomLimit 176 and bar 4, so status = 176-106-4 = 66.
        int status = bottomLimit - statusTop - bar;
        if (status < 28 * dpi / 96)
        {
            // When less than 28 scaled pixels remain, the status takes the whole band down to
            // fieldTop, and at least 28.
            status = Math.Max(28 * dpi / 96, fieldTop - statusTop);
        }

        return new StatusRow(
            new Rectangle(uploadLeft, statusTop, width, status),
            new Rectangle(uploadLeft, bottomLimit, width, progressHeight));
    }

    public static bool Inside(Rectangle bounds, int cardWidth, int margin)
        => bounds.Width > 0 && bounds.X >= margin && bounds.Right <= cardWidth - margin;

    public static int Margin(int cardWidth, int designWidth)
    {
        if (designWidth < 1)
            designWidth = 1;
        // Integer division truncates; at width 209 against 418 the margin is 8, and it never drops
        // below 4.
        int margin = cardWidth * 16 / designWidth;
        if (margin < 4)
            margin = 4;
        return margin;
    }

    public static int Gap(int cardWidth, int designWidth)
    {
        if (designWidth < 1)
            designWidth = 1;
        int gap = cardWidth * 8 / designWidth;
        // The floor of 2 applies only above width 80, so narrower cards can get a gap of 0 or 1.
        if (gap < 2 && cardWidth > 80)
            gap = 2;
        return gap;
    }

    private static Rectangle RightPill(int cardWidth, int margin, int button, int y, int height)
    {
        int inner = Math.Max(1, cardWidth - margin * 2);
        if (button > inner)
            button = inner;
        if (button < 1)
            button = 1;
        // The button is right-aligned inside the margin; when it fills the inner width, left lands
        // on the margin.
        int left = cardWidth - margin - button;
        if (left < margin)
            left = margin;
        return new Rectangle(left, y, button, height);
    }
}
