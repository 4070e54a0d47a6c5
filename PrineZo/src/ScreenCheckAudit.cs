namespace PrineZo;

/// <summary>A problem found on one screen, worded so a person can tell what to fix.</summary>
public readonly record struct ScreenCheckFinding(string Kind, string Control, string Detail);

/// <summary>
/// Reads an open window and reports what is wrong with its layout:
///   - a control that reaches off the edge of its parent;
///   - two unrelated controls laid over each other;
///   - a control whose text is wider or taller than the control itself;
///   - a grid whose header row is shorter than its caption font needs;
///   - a window or panel that shows a scroll bar even though every control fits.
/// </summary>
public static class ScreenCheckAudit
{
    /// <summary>Slack, in pixels, before an edge counts as past another.</summary>
    const int Edge = 4;

    /// <summary>
    /// Every layout problem on one screen. When <paramref name="kiosk"/> is set,
    /// the window must also fit <paramref name="kioskLimit"/>.
    /// </summary>
    public static List<ScreenCheckFinding> Check(Form form, bool kiosk, Size kioskLimit)
    {
        // The list is returned even when empty, so a window with no problems yields zero findings
        // rather than null.
        var findings = new List<ScreenCheckFinding>();
        if (form.IsDisposed)
        {
            findings.Add(new ScreenCheckFinding("Error", form.Name, "The window was already closed."));
            return findings;
        }

        // The kiosk check compares the whole window size, borders included, and either side too
        // large is enough to report.
        if (kiosk && (form.Width > kioskLimit.Width || form.Height > kioskLimit.Height))
        {
            findings.Add(new ScreenCheckFinding("Kiosk", form.Name,
                $"The window is {form.Width} by {form.Height}. A kiosk screen must fit {kioskLimit.Width} by {kioskLimit.Height}."));
        }

        Walk(form, form, findings);

        // Only the first 40 findings are kept, and one summary line is added, so a capped list
        // holds 41 entries; for 55 findings, 15 are dropped and reported as "15 more".
        if (findings.Count > 40)
        {
            int more = findings.Count - 40;
            findings.RemoveRange(40, more);
            findings.Add(new ScreenCheckFinding("More", form.Name, $"{more} more findings were left out of this list."));
        }
        return findings;
    }

    /// <summary>True when two rectangles cover the same area, not just touch edges.</summary>
    public static bool Overlaps(Rectangle a, Rectangle b)
    {
        if (!a.IntersectsWith(b))
        {
            return false;
        }
        // Any rectangle under 8 pixels on a side never counts as overlapping, so hairline
        // separators and tiny controls are ignored.
        if (a.Width < 8 || a.Height < 8 || b.Width < 8 || b.Height < 8)
        {
            return false;
        }
        var both = Rectangle.Intersect(a, b);
        // A shared strip of Edge pixels or less is treated as touching edges, not covering.
        if (both.Width <= Edge || both.Height <= Edge)
        {
            return false;
        }
        int area = both.Width * both.Height;
        // Each area is held to at least 1 so the percentage below cannot divide by zero.
        int smaller = Math.Min(Math.Max(1, a.Width * a.Height), Math.Max(1, b.Width * b.Height));
        // The shared area must be at least 80 pixels and at least 12 percent of the smaller
        // control; a 10 by 10 overlap on a 100 by 50 control is 100 of 5000, 2 percent, so it is
        // not reported.
        return area >= 80 && (area * 100 / smaller) >= 12;
    }

    /// <summary>
    /// Content up to Edge pixels past the client size still counts as fitting, matching the slack
    /// used for clipping.
    /// </summary>
    public static bool ContentFits(int childRight, int childBottom, int clientWidth, int clientHeight)
        => childRight <= clientWidth + Edge && childBottom <= clientHeight + Edge;

    static void Walk(Form form, Control parent, List<ScreenCheckFinding> findings)
    {
        // Composite controls such as grids, text boxes and tool strips manage their own inner
        // parts, so their children are not walked.
        if (parent.IsDisposed || SkipChildren(parent))
        {
            return;
        }

        var visible = new List<Control>();
        foreach (Control child in parent.Controls)
        {
            // Hidden, disposed and controls under 2 pixels on a side take no part in any check
            // below, including overlap and scroll fit.
            if (child is not null && !child.IsDisposed && child.Visible && child.Width >= 2 && child.Height >= 2)
            {
                visible.Add(child);
            }
        }

        NoteScroll(parent, visible, findings);

        for (int i = 0; i < visible.Count; i++)
        {
            NotePlacement(form, parent, visible[i], findings);
            NoteText(visible[i], findings);
            NoteGridHeader(visible[i], findings);
            // Starting j at i + 1 compares each sibling pair once, so a pair is never reported
            // twice.
            for (int j = i + 1; j < visible.Count; j++)
            {
                NoteOverlap(parent, visible[i], visible[j], findings);
            }
            // Recursion happens after the siblings are checked, so findings for a parent's level
            // come before those of its children.
            Walk(form, visible[i], findings);
        }
    }

    static void NoteScroll(Control parent, List<Control> visible, List<ScreenCheckFinding> findings)
    {
        // A parent with no visible children is skipped, since there is nothing to measure a scroll
        // bar against.
        if (parent is not ScrollableControl scrollable || !CheckScroll(parent) || visible.Count == 0)
        {
            return;
        }
        bool vertical = scrollable.VerticalScroll.Visible;
        bool horizontal = scrollable.HorizontalScroll.Visible;
        if (!vertical && !horizontal)
        {
            return;
        }

        int right = 0, bottom = 0;
        foreach (var child in visible)
        {
            right = Math.Max(right, child.Right);
            bottom = Math.Max(bottom, child.Bottom);
        }
        // A scroll bar is only reported when every visible child fits; if some child reaches past
        // the client area, the bar is needed.
        if (!ContentFits(right, bottom, scrollable.ClientSize.Width, scrollable.ClientSize.Height))
        {
            return;
        }

        string which = vertical && horizontal ? "vertical and horizontal" : vertical ? "vertical" : "horizontal";
        findings.Add(new ScreenCheckFinding("ScrollBar", PathOf(parent),
            $"A {which} scroll bar is showing and the controls fit in {scrollable.ClientSize.Width} by {scrollable.ClientSize.Height}."));
    }

    static void NotePlacement(Form form, Control parent, Control child, List<ScreenCheckFinding> findings)
    {
        // Only the left and top edges are tested here; a child slightly left of or above the
        // parent within Edge pixels is allowed.
        bool leftedges = child.Left >= -Edge && child.Top >= -Edge;
        bool insideparent = leftedges
                            && child.Right <= parent.ClientSize.Width + Edge
                            && child.Bottom <= parent.ClientSize.Height + Edge;
        if (insideparent)
        {
            return;
        }

        // A control in an auto-scrolling parent may reach past the visible client
        // area as long as it lies within the area the parent can scroll to.
        if (parent is ScrollableControl scroll && scroll.AutoScroll && InsideScroll(scroll, child))
        {
            return;
        }

        findings.Add(new ScreenCheckFinding("Clipped", PathOf(child),
            $"Extends outside {PathOf(parent)} ({child.Left},{child.Top} {child.Width} by {child.Height} in a {parent.ClientSize.Width} by {parent.ClientSize.Height} client)."));

        // The child's position is summed through each parent up to the form, ignoring any scroll
        // offset.
        Rectangle onwindow = BoundsRelative(form, child);
        // The second finding is added only when the child is also off the window entirely and no
        // auto-scrolling ancestor can bring it into view.
        if (!form.ClientRectangle.IntersectsWith(onwindow) && !InsideAnyScroll(form, child))
        {
            findings.Add(new ScreenCheckFinding("Outside", PathOf(child),
                "Does not intersect the window and no parent can scroll it into view."));
        }
    }

    /// <summary>
    /// Reports two sibling controls that cover each other.
    /// </summary>
    static void NoteOverlap(Control parent, Control a, Control b, List<ScreenCheckFinding> findings)
    {
        // A small count badge or a due-date tag is meant to rest on the control it describes.
        if (IsBadge(a) || IsBadge(b))
        {
            return;
        }
        if (!Overlaps(a.Bounds, b.Bounds))
        {
            return;
        }

        findings.Add(new ScreenCheckFinding("Overlap", $"{PathOf(a)} and {NameOf(b)}",
            $"They cover each other inside {PathOf(parent)}."));
    }

    static void NoteText(Control control, List<ScreenCheckFinding> findings)
    {
        // Auto-sized controls grow to their text, so they cannot cut it off.
        if (control.AutoSize || control.ClientSize.Width < 8 || control.ClientSize.Height < 8)
        {
            return;
        }
        if (control is not (Label or Button or CheckBox or RadioButton))
        {
            return;
        }
        string text = control.Text ?? string.Empty;
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        // Text is treated as wrapping when it holds a line break, or when a label is at least two
        // font lines tall.
        bool wraps = text.Contains('\n') || (control is Label && control.Height >= control.Font.Height * 2);
        TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix;
        if (wraps)
        {
            flags |= TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl;
            // Wrapped text is measured at the control's width for the height it takes.
            var wrappedsize = TextRenderer.MeasureText(text, control.Font,
                new Size(Math.Max(1, control.ClientSize.Width), int.MaxValue), flags);
            // Six pixels of slack allow for rounding between measured and drawn height.
            if (wrappedsize.Height <= control.ClientSize.Height + 6)
            {
                return;
            }
            findings.Add(new ScreenCheckFinding("Truncated", PathOf(control),
                $"The text needs about {wrappedsize.Height} pixels and the control is {control.ClientSize.Height} tall. \"{Snip(text)}\""));
            return;
        }

        flags |= TextFormatFlags.SingleLine;
        var one = TextRenderer.MeasureText(text, control.Font, new Size(int.MaxValue, int.MaxValue), flags);
        // Buttons keep some space at each end, and a checkbox spends part of its own width on the square mark.
        int pad = control is Button or CheckBox or RadioButton ? 16 : 6;
        // For a 100-pixel-wide button, text up to 84 pixels fits; a 100-pixel label allows 94.
        if (one.Width <= control.ClientSize.Width - pad)
        {
            return;
        }
        findings.Add(new ScreenCheckFinding("Truncated", PathOf(control),
            $"The text is about {one.Width} pixels and the control is {control.ClientSize.Width} wide. \"{Snip(text)}\""));
    }

    /// <summary>
    /// The header row is one <c>ColumnHeadersHeight</c> for every column, so it
    /// has to be tall enough for the header font and padding. Derived from the
    /// grid rather than from a remembered pixel count.
    /// </summary>
    static void NoteGridHeader(Control control, List<ScreenCheckFinding> findings)
    {
        if (control is not DataGridView grid || !grid.ColumnHeadersVisible || grid.Columns.Count == 0)
        {
            return;
        }

        Font? font = grid.ColumnHeadersDefaultCellStyle.Font ?? grid.Font;
        int needed = GridHeaderFit.Needed(font, grid.ColumnHeadersDefaultCellStyle.Padding);
        if (GridHeaderFit.Fits(grid.ColumnHeadersHeight, needed))
        {
            return;
        }

        findings.Add(new ScreenCheckFinding("Truncated", $"{PathOf(grid)} column headers",
            $"The header row is {grid.ColumnHeadersHeight} pixels and the caption needs about {needed}."));
    }

    static bool InsideScroll(ScrollableControl scroll, Control child)
    {
        // The reachable area is the largest of the client size, the minimum scroll size and the
        // display rectangle.
        int width = Math.Max(scroll.ClientSize.Width, Math.Max(scroll.AutoScrollMinSize.Width, scroll.DisplayRectangle.Width));
        int height = Math.Max(scroll.ClientSize.Height, Math.Max(scroll.AutoScrollMinSize.Height, scroll.DisplayRectangle.Height));
        return child.Left >= -Edge && child.Top >= -Edge && child.Right <= width + Edge && child.Bottom <= height + Edge;
    }

    static bool InsideAnyScroll(Form form, Control child)
    {
        // The walk stops at the form itself, so the form's own scrolling is not considered.
        for (var parent = child.Parent; parent is not null && parent != form; parent = parent.Parent)
        {
            if (parent is ScrollableControl scroll && scroll.AutoScroll && InsideScroll(scroll, child))
            {
                return true;
            }
        }
        return false;
    }

    static Rectangle BoundsRelative(Control ancestor, Control control)
    {
        int x = 0, y = 0;
        for (Control? current = control; current is not null && current != ancestor; current = current.Parent)
        {
            x += current.Left;
            y += current.Top;
        }
        return new Rectangle(x, y, control.Width, control.Height);
    }

    static bool SkipChildren(Control control) =>
        control is DataGridView || control is TextBoxBase || control is ListControl || control is DateTimePicker
        || control is UpDownBase || control is PropertyGrid || control is ToolStrip || control is WebBrowser
        || control is ProgressBar || control is TrackBar || control is MonthCalendar;

    static bool CheckScroll(Control control) =>
        control is ScrollableControl && control is not TextBoxBase && control is not ListControl
        && control is not DataGridView && control is not UpDownBase;

    /// <summary>
    /// Small count or due-date tags that are drawn over the top of the thing they
    /// describe, by design. Told apart from layout drift by name.
    /// </summary>
    static bool IsBadge(Control control)
    {
        // Matching is by name alone and ignores case, so any control whose name contains "Badge"
        // or "Due" is exempt from overlap checks.
        string name = control.Name ?? string.Empty;
        return name.Contains("Badge", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Due", StringComparison.OrdinalIgnoreCase);
    }

    static string PathOf(Control control)
    {
        var parts = new List<string>();
        for (Control? current = control; current is not null; current = current.Parent)
        {
            parts.Add(NameOf(current));
            // The path stops at the first form, so a window hosted inside another control is named
            // from its own form down.
            if (current is Form)
            {
                break;
            }
        }
        parts.Reverse();
        return string.Join("/", parts);
    }

    static string NameOf(Control control) =>
        string.IsNullOrWhiteSpace(control.Name) ? control.GetType().Name : control.Name;

    static string Snip(string text)
    {
        string flat = text.Replace('\r', ' ').Replace('\n', ' ').Trim();
        // Line breaks become spaces and the text is cut to 70 characters, keeping each finding on
        // one line.
        return flat.Length > 70 ? flat[..70] + "..." : flat;
    }
}
