using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo;

/// <summary>
/// The pure math under the <b>Worship Deck's</b> vertical page stack: every page is stacked top
/// to bottom at the fill width, and these routines are that stack's geometry and draw policy,
/// kept free of any control state.
/// </summary>
/// <remarks>
/// A <b>page</b> is one deck slide. Pages are laid out at the shared column width, their height
/// following their own aspect and capped at <see cref="MaxEdge"/>.
/// <list type="bullet">
/// <item><description>
/// <b>Render admission</b> — a rendered page is stored only when its top band isn't mostly
/// white; otherwise the surface keeps its previous bytes.
/// </description></item>
/// <item><description>
/// <b>Drawn pages</b> — a page that already holds an on-screen render keeps it.
/// </description></item>
/// </list>
/// </remarks>
public static class WorshipDeckPageLayout
{
    /// <summary>
    /// Drag distance (DIPs) before a pane press counts as a scroll drag.
    /// </summary>
    public const int DragSlop = 6;

    /// <summary>
    /// Vertical gap between two stacked pages.
    /// </summary>
    public const int PageGap = 8;

    /// <summary>
    /// Margin around the stack, DIPs.
    /// </summary>
    public const int PageInset = 4;

    /// <summary>
    /// Largest page height in DIPs; a taller page is capped here and its width scaled down to keep
    /// its aspect.
    /// </summary>
    public const int MaxEdge = 4096;

    /// <summary>
    /// Number of pages drawn ahead of the bottom-most on-screen page.
    /// </summary>
    public const int Lookahead = 2;

    /// <summary>
    /// Store-or-not for a rendered page: a render whose top band was mostly white is not stored,
    /// so the surface keeps its previous bytes.
    /// </summary>
    /// <param name="mostlyWhite">Whether the render's top band was mostly white.</param>
    public static bool StoreRenderedPage(bool mostlyWhite) => !mostlyWhite;

    /// <summary>
    /// Whether a page that already holds an on-screen render keeps its bytes.
    /// </summary>
    /// <param name="alreadyDrawn">Whether the page has an on-screen draw.</param>
    public static bool KeepDrawnPage(bool alreadyDrawn) => alreadyDrawn;

    /// <summary>
    /// The pane's outer width: the client width plus the detail bar's width while the bar is shown.
    /// </summary>
    /// <param name="clientWidth">The pane's client width right now.</param>
    /// <param name="barVisible">Whether the detail bar is shown.</param>
    /// <param name="barWidth">The bar's width, used when <paramref name="barVisible"/>.</param>
    public static int OuterWidth(int clientWidth, bool barVisible, int barWidth)
    {
        // A negative bar width adds nothing, and a hidden bar adds nothing whatever its width.
        int bar = barVisible ? Math.Max(0, barWidth) : 0;
        return Math.Max(0, clientWidth) + bar;
    }

    /// <summary>
    /// Whether the outer width stayed within the 2px dead zone, so a sub-2px refit doesn't count
    /// as a width change.
    /// </summary>
    public static bool SameOuterWidth(int previousOuter, int outerNow) =>
        Math.Abs(outerNow - previousOuter) < 2;

    /// <summary>
    /// The page to drop when the pack outgrows its limit: the OLDEST packed page that is not on
    /// screen, or <c>-1</c> when the pack is within the limit or holds nothing but on-screen pages.
    /// </summary>
    public static int PageToDrop(IEnumerable<int> oldestFirst, IReadOnlySet<int> onScreen, int limit)
    {
        int count = 0, victim = -1;
        foreach (var index in oldestFirst)
        {
            count++;
            // Only the first off-screen page seen is taken, which is the oldest since the input
            // runs oldest first.
            if (victim < 0 && !onScreen.Contains(index)) victim = index;
        }
        // The victim is picked before the count is known, so the whole sequence is always walked;
        // a pack over its limit holding only on-screen pages yields -1.
        return count > limit ? victim : -1;
    }

    /// <summary>
    /// Whether a pane press has moved past the drag slop — the gate between the scroll drag
    /// and a click.
    /// </summary>
    /// <param name="start">The press point.</param>
    /// <param name="now">The pointer's current point.</param>
    /// <param name="slop">Threshold in DIPs, default <see cref="DragSlop"/>.</param>
    public static bool MovedFarEnough(Point start, Point now, int slop = DragSlop)
    {
        // A slop below 1 is raised to 1 so a press with no movement is never a drag.
        slop = Math.Max(1, slop);
        // Each axis is tested on its own (a square, not a circle), so 6 DIPs on either axis is
        // enough.
        return Math.Abs(now.X - start.X) >= slop || Math.Abs(now.Y - start.Y) >= slop;
    }

    /// <summary>
    /// Stacks every page top to bottom at the fill width: each page takes the shared column width
    /// with its height following its own aspect; a page taller than <see cref="MaxEdge"/> is capped
    /// there, its width scaled to keep the aspect and centred in the column. Pages step down by
    /// <see cref="PageGap"/>. Pane-local DIP rects, <c>X</c> already inset by <see cref="PageInset"/>.
    /// </summary>
    /// <param name="pageDips">Every page's size in DIP, in order.</param>
    /// <param name="contentWidth">The scroll content width — the pane's client width.</param>
    public static IReadOnlyList<DeckPageBox> Stack(IReadOnlyList<(double Width, double Height)> pageDips, int contentWidth)
    {
        // Column width is at least 1 even when the content is narrower than the two insets.
        int column = Math.Max(1, contentWidth - PageInset * 2);
        var result = new List<DeckPageBox>(pageDips.Count);
        int top = PageInset;
        for (int i = 0; i < pageDips.Count; i++)
        {
            // Sizes of 1 or less, including zero or negative, clamp to 1 so the division below
            // never divides by zero.
            double refWidth = pageDips[i].Width > 1 ? pageDips[i].Width : 1;
            double refHeight = pageDips[i].Height > 1 ? pageDips[i].Height : 1;
            int width = column;
            // Height follows the page's aspect at the column width, e.g. a 1000x750 page in a 400
            // column gets 300.
            int height = Math.Max(1, (int)Math.Round(refHeight * (column / refWidth)));
            if (height > MaxEdge)
            {
                height = MaxEdge;
                // When the height is capped, width is scaled by the same factor, e.g. a 100x10000
                // page becomes 41 wide and 4096 high.
                width = Math.Max(1, (int)Math.Round(refWidth * (MaxEdge / refHeight)));
            }
            // A capped page narrower than the column is centred; a full-width page gets an offset
            // of zero.
            int x = PageInset + Math.Max(0, (column - width) / 2);
            result.Add(new DeckPageBox(i, x, top, width, height));
            // Each page's top is the previous top plus its height and the gap, so the Y values
            // rise strictly.
            top += height + PageGap;
        }
        return result;
    }

    /// <summary>
    /// The stack's total height — the scroll bound. Empty means just the inset.
    /// </summary>
    public static int DocumentHeight(IReadOnlyList<DeckPageBox> boxes) =>
        boxes.Count == 0 ? PageInset : boxes[boxes.Count - 1].Y + boxes[boxes.Count - 1].Height + PageInset;

    /// <summary>
    /// The pages to draw this tick: every on-screen page (partially visible counts), the page just
    /// above the on-screen ones, and <paramref name="lookahead"/> extra pages forward.
    /// </summary>
    /// <param name="boxes">All pages, in order.</param>
    /// <param name="offset">The scroll offset.</param>
    /// <param name="viewHeight">The viewport height.</param>
    /// <param name="lookahead">Forward pages beyond the bottom-most on-screen one.</param>
    public static IReadOnlyList<int> PagesToDraw(IReadOnlyList<DeckPageBox> boxes, int offset, int viewHeight, int lookahead)
    {
        var result = new List<int>();
        if (boxes.Count == 0) return result;
        // A zero or negative view height is treated as one DIP so the visible band is never empty.
        int top = offset, bottom = offset + Math.Max(1, viewHeight);
        int first = -1, last = -1;
        for (int i = 0; i < boxes.Count; i++)
        {
            var b = boxes[i];
            // Edges are inclusive: a page whose bottom touches the viewport top, or whose top
            // touches its bottom, still counts as visible.
            if (b.Y + b.Height < top || b.Y > bottom) continue; // wholly off screen
            result.Add(b.Index);
            first = i;
            last = i;
        }
        // With no page in view, the first page is still drawn so the pane never renders nothing
        // while pages exist.
        if (first < 0) // no page in view — draw the first page
        {
            result.Add(boxes[0].Index);
            return result;
        }
        // The loop sets first and last to the same bottom-most visible index, so the top-most one
        // is recovered by counting back; this relies on visible pages being contiguous in the
        // stack.
        int prev = first - result.Count + 1; // index of the top-most on-screen page
        // Adds only the one page directly above the visible run, and only when a page exists above
        // it.
        if (prev > 0) result.Insert(0, boxes[prev - 1].Index);
        int ahead = Math.Max(0, lookahead);
        // Forward pages stop at the end of the stack, so fewer than lookahead may be added near
        // the bottom.
        for (int i = 1; i <= ahead && last + i < boxes.Count; i++) result.Add(boxes[last + i].Index);
        return result;
    }
}
