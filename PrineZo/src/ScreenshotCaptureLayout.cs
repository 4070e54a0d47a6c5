/*
 * Keeps a form inside its screen's work area and scrolls containers so a named control is shown
 * before capture. FitToWorkArea shrinks and moves the form. BringIntoView finds the control,
 * preferring one visible up to its form, and scrolls each scrollable ancestor from the innermost
 * outward. All scrolling goes through ApplyScroll, which sets AutoScrollPosition and then the
 * scroll bar values, clamped to their reachable range.
 */
using System;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Keeps handler forms inside their display's work area before a capture.
/// Any part outside the screen would be missing from the screenshot.
/// </summary>
public static class ScreenshotCaptureLayout
{
    /// <summary>
    /// Pixels subtracted from the work-area width and height; each dimension loses the whole
    /// margin, not half per side.
    /// </summary>
    private const int Margin = 24;

    public static void FitToWorkArea(Form form)
    {
        if (form is null || form.IsDisposed)
        {
            return;
        }
        // Leaves the maximized state first so the size and location set below apply to the normal
        // window.
        if (form.WindowState == FormWindowState.Maximized)
        {
            form.WindowState = FormWindowState.Normal;
        }

        Screen screen;
        try
        {
            screen = Screen.FromControl(form);
        }
        catch (ObjectDisposedException)
        {
            return;
        }
        catch (InvalidOperationException)
        {
            screen = Screen.PrimaryScreen;
        }
        if (screen is null)
        {
            return;
        }

        var work = screen.WorkingArea;
        // The margin is floored at 320x240: a 1920x1040 work area gives a 1896x1016 limit. A work
        // area narrower than 344 px still allows a 320 px wide form, which then overhangs it.
        var maxWidth = Math.Max(320, work.Width - Margin);
        var maxHeight = Math.Max(240, work.Height - Margin);
        if (form.Width > maxWidth)
        {
            form.Width = maxWidth;
        }
        if (form.Height > maxHeight)
        {
            form.Height = maxHeight;
        }

        var x = form.Location.X;
        var y = form.Location.Y;
        // The left and top edges are clamped first, then the right and bottom; Math.Max lets left
        // and top win when the form is larger than the area. Example: in a work area spanning 0 to
        // 1920, a form 1000 wide at x 1500 moves to x 920.
        if (x < work.Left)
        {
            x = work.Left;
        }
        if (y < work.Top)
        {
            y = work.Top;
        }
        if (x + form.Width > work.Right)
        {
            x = Math.Max(work.Left, work.Right - form.Width);
        }
        if (y + form.Height > work.Bottom)
        {
            y = Math.Max(work.Top, work.Bottom - form.Height);
        }
        form.Location = new System.Drawing.Point(x, y);
    }

    /// <summary>
    /// Scrolls every scrollable ancestor so the named control is brought into
    /// view before the screenshot.
    /// </summary>
    public static void BringIntoView(Form form, string controlName)
    {
        if (form is null || form.IsDisposed || string.IsNullOrWhiteSpace(controlName))
        {
            return;
        }

        var control = Find(form, controlName);
        if (control is null)
        {
            return;
        }

        // Walks from the control's nearest parent out to the form, so inner panels scroll before
        // outer ones. A disposed control stops the walk, while an InvalidOperationException only
        // skips that ancestor.
        for (var parent = control.Parent; parent is not null; parent = parent.Parent)
        {
            if (parent is ScrollableControl scroll)
            {
                try
                {
                    ScrollNestedIntoView(scroll, control);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }

    public static System.Drawing.Point ContentPoint(int displayX, int displayY, int scrollX, int scrollY)
    {
        // Negative scroll amounts count as zero: display (50, 40) with scroll (0, 300) gives
        // content point (50, 340).
        return new System.Drawing.Point(displayX + Math.Max(0, scrollX), displayY + Math.Max(0, scrollY));
    }

    private static void ScrollNestedIntoView(ScrollableControl scroll, Control control)
    {
        scroll.ScrollControlIntoView(control);
        System.Drawing.Point scrollOrigin;
        System.Drawing.Point controlOrigin;
        try
        {
            // PointToScreen of Point.Empty gives each control's client origin in screen
            // coordinates, so their difference is the control's position inside the container's
            // client area.
            scrollOrigin = scroll.PointToScreen(System.Drawing.Point.Empty);
            controlOrigin = control.PointToScreen(System.Drawing.Point.Empty);
        }
        catch (ObjectDisposedException)
        {
            return;
        }
        catch (InvalidOperationException)
        {
            return;
        }

        var displayX = controlOrigin.X - scrollOrigin.X;
        var displayY = controlOrigin.Y - scrollOrigin.Y;
        var controlBounds = new System.Drawing.Rectangle(displayX, displayY, Math.Max(1, control.Width), Math.Max(1, control.Height));
        var viewport = new System.Drawing.Rectangle(0, 0, Math.Max(1, scroll.ClientSize.Width), Math.Max(1, scroll.ClientSize.Height));
        if (ManualScreenshotViewCheck.EnoughOnScreen(viewport, controlBounds))
        {
            return;
        }

        // AutoScrollPosition is negative when content is scrolled. The required
        // content offset is the control's display position plus the current
        // scroll amount, expressed in WinForms' positive scroll coordinates.
        var currentScrollX = Math.Max(0, -scroll.AutoScrollPosition.X);
        var currentScrollY = Math.Max(0, -scroll.AutoScrollPosition.Y);
        var content = ContentPoint(displayX, displayY, currentScrollX, currentScrollY);
        // Places the control 12 px from the viewport's top-left. Example: a control shown at y 900
        // with AutoScrollPosition.Y of -200 gives content y 1100 and a target of 1088.
        ApplyScroll(scroll, Math.Max(0, content.X - 12), Math.Max(0, content.Y - 12));
    }

    /// <summary>Returns the scroll container to its first content position.</summary>
    public static void ScrollToOrigin(ScrollableControl panel)
    {
        if (panel is null || panel.IsDisposed)
        {
            return;
        }

        panel.AutoScroll = true;
        ResetScroll(panel);
    }

    /// <summary>
    /// Places the given content row near the top of its scroll container,
    /// leaving a small margin above it.
    /// </summary>
    public static void ScrollContentToTop(ScrollableControl panel, Control row)
    {
        if (panel is null || panel.IsDisposed || row is null || row.IsDisposed)
        {
            return;
        }

        panel.AutoScroll = true;
        // Scrolling to zero and laying out first makes the Top values summed below true content
        // offsets, not positions shifted by the current scroll.
        ResetScroll(panel);
        panel.PerformLayout();

        var y = row.Top;
        // Adds the Top of each container between the row and the panel: a row at Top 30 inside a
        // group at Top 400 gives y 430 and a target of 422.
        for (Control parent = row.Parent; parent is not null && !ReferenceEquals(parent, panel); parent = parent.Parent)
        {
            y += parent.Top;
        }

        // Keep an 8 px margin above the row.
        ApplyScroll(panel, 0, Math.Max(0, y - 8));
    }

    private static void ResetScroll(ScrollableControl panel)
    {
        try
        {
            // Bar values are set only when the bar has a range. Exceptions from an out-of-range
            // value are ignored, and ApplyScroll then also sets the position through
            // AutoScrollPosition.
            if (panel.HorizontalScroll.Maximum > 0)
            {
                panel.HorizontalScroll.Value = 0;
            }
            if (panel.VerticalScroll.Maximum > 0)
            {
                panel.VerticalScroll.Value = 0;
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        catch (ArgumentException)
        {
        }
        catch (InvalidOperationException)
        {
        }

        ApplyScroll(panel, 0, 0);
    }

    private static void ApplyScroll(ScrollableControl panel, int x, int y)
    {
        panel.AutoScrollPosition = new System.Drawing.Point(x, y);
        panel.AutoScrollPosition = new System.Drawing.Point(x, y);

        try
        {
            if (panel.HorizontalScroll.Maximum > 0)
            {
                // Maximum - LargeChange + 1 is the highest value the bar can reach: Maximum 1000
                // with LargeChange 300 allows 701, so a target of 900 is set as 701.
                var maximum = Math.Max(0, panel.HorizontalScroll.Maximum - panel.HorizontalScroll.LargeChange + 1);
                panel.HorizontalScroll.Value = Math.Min(Math.Max(0, x), maximum);
            }
            if (panel.VerticalScroll.Maximum > 0)
            {
                var maximum = Math.Max(0, panel.VerticalScroll.Maximum - panel.VerticalScroll.LargeChange + 1);
                panel.VerticalScroll.Value = Math.Min(Math.Max(0, y), maximum);
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        catch (ArgumentException)
        {
        }
        catch (InvalidOperationException)
        {
        }
    }

    public static Control Find(Control parent, string name)
    {
        Control hidden = null;
        // Returns the first match that is visible through its chain up to a form; otherwise the
        // first hidden match; otherwise null.
        return FindShown(parent, name, ref hidden) ?? hidden;
    }

    // A duplicate form can contain the same control name while its ancestors are
    // hidden. Prefer a displayable control and retain the first hidden match only
    // as a fallback.
    private static Control FindShown(Control parent, string name, ref Control hidden)
    {
        if (string.Equals(parent.Name, name, StringComparison.Ordinal))
        {
            if (ShownThroughParents(parent))
            {
                return parent;
            }
            hidden ??= parent;
        }
        foreach (Control child in parent.Controls)
        {
            var match = FindShown(child, name, ref hidden);
            if (match is not null) return match;
        }
        return null;
    }

    private static bool ShownThroughParents(Control control)
    {
        // Any hidden control on the way up fails the check. Reaching a Form ends the walk, and a
        // control with no Form ancestor never counts as shown.
        for (var current = control; current is not null; current = current.Parent)
        {
            if (!current.Visible)
            {
                return false;
            }
            if (current is Form)
            {
                return current.Visible;
            }
        }
        return false;
    }
}
