namespace PrineZo;

/// <summary>
/// How many times the order editor is allowed to re-measure itself before
/// it fits, and what "fits" means.  Real sizes may arrive a pass or two
/// after the first measure; the cap on passes keeps re-measuring from
/// looping, and a scrollbar is the worst case.
/// </summary>
public static class WorshipOrderFit
{
    public const int MaxPasses = 3;

    /// <summary>
    /// A slide list needs a scrollbar when its content is taller than its board.
    /// </summary>
    public static bool Overflows(int count, int contentHeight, int boardHeight)
    {
        // An empty list never scrolls, even if the content height it reports is larger than the
        // board.
        return count > 0 && contentHeight > boardHeight;
    }

    /// <summary>
    /// True while a re-Configure would not change a slide list's scrollbar
    /// decision: the list already scrolls exactly when it overflows, and its
    /// minimum height is already what that decision sets (the content height
    /// when it overflows, zero when it does not).
    /// </summary>
    public static bool ScrollUnchanged(bool scrolling, int minimumHeight, bool overflow, int contentHeight)
    {
        if (scrolling != overflow)
        {
            return false;
        }

        if (!overflow)
        {
            return minimumHeight == 0;
        }

        return minimumHeight == contentHeight;
    }

    /// <summary>
    /// True when the width changed by exactly a scrollbar's thickness - the
    /// client size settling after a scrollbar appeared or went away.
    /// </summary>
    public static bool IsScrollbarResize(int previousWidth, int width, int scrollbarWidth)
    {
        return previousWidth > 0 && scrollbarWidth > 0 && Math.Abs(width - previousWidth) == scrollbarWidth;
    }

    /// <summary>
    /// True while another measure-and-fill pass is still allowed in the
    /// current re-fit run.
    /// </summary>
    public static bool AllowPass(int passesFinished)
    {
        return passesFinished < MaxPasses;
    }

    /// <summary>
    /// Starts or continues one self-measuring run. Fresh work (a new plan,
    /// geometry, or slides) always gets pass 1. A deferred check is the next
    /// pass of the same run while the cap allows. Once the cap is spent, a
    /// deferred check opens no further pass.
    /// </summary>
    public static bool BeginPass(bool fresh, int passesFinished, out int pass)
    {
        // Fresh work always starts over at pass 1 no matter how many passes are spent, so the cap
        // only limits deferred checks.
        if (!fresh && !AllowPass(passesFinished))
        {
            pass = passesFinished;
            return false;
        }

        pass = fresh ? 1 : passesFinished + 1;
        return true;
    }

    /// <summary>
    /// The height a section's slide list is given: its rows times the row
    /// height, at least 36, or 0 when there are no rows or no row height.
    /// </summary>
    public static int SlideListHeight(int rows, int rowHeight)
    {
        if (rows <= 0 || rowHeight <= 0)
        {
            return 0;
        }

        // The 36-pixel minimum keeps a single short row from giving a list too small to use.
        return Math.Max(36, rows * rowHeight);
    }

    /// <summary>
    /// True when at least one pass has run and another is still allowed,
    /// so a follow-up re-fit is worth scheduling.
    /// </summary>
    public static bool AllowFollowUp(int passesFinished)
    {
        return passesFinished > 0 && passesFinished < MaxPasses;
    }
}
