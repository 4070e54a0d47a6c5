namespace PrineZo;

/// <summary>
/// Keeping the selected row in view across a rebuild without jumping the
/// scroll: the old position is clamped to the new content, then moved only
/// as far as needed to show the selected row.
/// </summary>
public static class WorshipListScroll
{
    public static int AfterRebuild(
        int previousScroll, int selectedTop, int selectedHeight, int viewHeight, int contentHeight)
    {
        // The view height is at least 1, so a collapsed list still clamps its scroll to a range
        // that makes sense.
        int view = Math.Max(1, viewHeight);
        int maxScroll = Math.Max(0, contentHeight - view);
        int scroll = previousScroll < 0 ? 0 : previousScroll;
        if (scroll > maxScroll)
        {
            scroll = maxScroll;
        }

        if (selectedTop < 0 || selectedHeight <= 0)
        {
            return scroll;
        }

        int selected = selectedTop;
        // A row taller than the view is pinned at its top edge. Example: view 100, row at 250 with
        // height 40, scroll 0 gives 190.
        if (selectedHeight >= view)
        {
            scroll = selected;
        }
        else if (selected < scroll)
        {
            scroll = selected;
        }
        else if (selected + selectedHeight > scroll + view)
        {
            scroll = selected + selectedHeight - view;
        }

        if (scroll < 0)
        {
            return 0;
        }

        return scroll > maxScroll ? maxScroll : scroll;
    }
}
