namespace PrineZo;

/// <summary>
/// Keeps a multi-column slide list scrolled to the slide that is on screen. The
/// arithmetic stays here and testable; the list supplies measured geometry and
/// <see cref="WorshipListScroll"/> does the clamping.
/// </summary>
public static class PresenterGridFollow
{
    /// <summary>Four seconds: long enough to read what was said, short enough that the service is never the loser.</summary>
    public const int HoldMilliseconds = 4000;

    /// <summary>A target that moves less than this isn't worth the scroll animation.</summary>
    public const int ComfortSlack = 12;

    /// <summary>
    /// Clear space kept above and below a highlighted card when bringing it into view.
    /// </summary>
    public const int EdgeMargin = 12;

    /// <summary>True while a manual scroll is still holding the list.</summary>
    public static bool Holding(DateTime utcNow, DateTime holdUntil) => utcNow < holdUntil;

    /// <summary>The row a slide lives on: the presenter deals left to right down the screen.</summary>
    public static int RowOf(int slideIndex, int columns)
    {
        // Example: slide 7 with 3 columns is on row 2. Zero or negative columns count as one.
        int width = Math.Max(1, columns);
        int slide = Math.Max(0, slideIndex);
        return slide / width;
    }

    /// <summary>
    /// The scroll value that puts the row containing <paramref name="slideIndex"/> on
    /// screen. When there is a following row and both fit, that row is kept in view
    /// as well, so the next lyric shows ahead of time.
    /// </summary>
    public static int Target(
        int currentScroll,
        int viewHeight,
        int contentHeight,
        int slideIndex,
        int slideCount,
        int columns,
        int cellHeight,
        int cardInset)
    {
        int count = Math.Max(0, slideCount);
        // With nothing to measure, the list stays where it is, and a negative scroll is read as 0.
        if (count == 0 || viewHeight <= 0 || cellHeight <= 0)
        {
            return currentScroll >= 0 ? currentScroll : 0;
        }

        int width = Math.Max(1, columns);
        int clampedSlide = slideIndex < 0 ? 0 : slideIndex;
        if (clampedSlide >= count)
        {
            clampedSlide = count - 1;
        }

        int row = RowOf(clampedSlide, width);
        // Ceiling division: 7 slides in 3 columns make 3 rows.
        int rows = (count + width - 1) / width;
        int inset = Math.Max(0, cardInset);

        int cardTop = inset + row * cellHeight;
        int cardHeight = Math.Max(1, cellHeight - inset);

        // Keep the following row in view as well when there is one and both fit.
        // This is only a scroll target; it never changes presenter state.
        bool havePrevious = row + 1 < rows;
        // The next row takes one inset gap plus one card height.
        int previousReserve = havePrevious ? inset + cardHeight : 0;
        int spanHeight = cardHeight;
        // If the card plus the next row would not fit in the view, only the card is kept in view.
        if (havePrevious && cardHeight + previousReserve <= Math.Max(1, viewHeight))
        {
            spanHeight = cardHeight + previousReserve;
        }

        int offLimit = WorshipListScroll.AfterRebuild(currentScroll, cardTop, spanHeight, viewHeight, contentHeight);
        // Close enough to where the list already is: don't start a scroll for a few pixels.
        if (Math.Abs(offLimit - Math.Max(0, currentScroll)) <= ComfortSlack)
        {
            return currentScroll >= 0 ? currentScroll : 0;
        }

        return offLimit;
    }

    /// <summary>
    /// The scroll value that brings a card onto the screen — and keeps the next card
    /// there with it when both fit together. A range too tall for the view is scrolled
    /// so its bottom edge lands at the bottom of the view.
    /// </summary>
    public static int IntoView(
        int currentScroll,
        int viewHeight,
        int contentHeight,
        int cardTop,
        int cardBottom,
        int nextTop,
        int nextBottom)
    {
        int window = Math.Max(1, viewHeight);
        int content = Math.Max(0, contentHeight);
        // Content shorter than the view gives a maximum of 0, so the list never scrolls.
        int maximum = Math.Max(0, content - window);
        int current = currentScroll < 0 ? 0 : currentScroll;
        if (current > maximum)
        {
            current = maximum;
        }

        // An empty or inverted card gives no range to show, so the current scroll is kept.
        if (cardBottom <= cardTop)
        {
            return current;
        }

        int must = cardTop - EdgeMargin;
        int shouldBottom = cardBottom + EdgeMargin;
        // The next card only counts if it starts at or below this card and has some height.
        if (nextTop >= cardTop && nextBottom > nextTop)
        {
            int together = nextBottom + EdgeMargin - must;
            if (together <= window)
            {
                shouldBottom = nextBottom + EdgeMargin;
            }
        }

        if (must < 0)
        {
            must = 0;
        }

        // The range is kept at least 1 px tall, so the height passed on is positive.
        if (shouldBottom < must + 1)
        {
            shouldBottom = must + 1;
        }

        // The range is as tall as the view or taller, so its bottom is aligned with the bottom of
        // the view and the card's top may be cut off.
        if (shouldBottom - must >= window)
        {
            int top = shouldBottom - window;
            if (top < 0)
            {
                top = 0;
            }

            return top <= maximum ? top : maximum;
        }

        int answered = WorshipListScroll.AfterRebuild(current, must, shouldBottom - must, window, content);
        // The slack only applies when the range is already fully visible; a card that is partly
        // off screen always gets scrolled.
        bool needed = must >= current && shouldBottom <= current + window;
        if (needed && Math.Abs(answered - current) <= ComfortSlack)
        {
            return current;
        }

        return answered <= maximum ? answered : maximum;
    }
}
