/*
 * Reflows a panel's children in rows whenever the panel resizes, its form's DPI changes, or a
 * child's text or visibility changes, and every one of those events ends in Arrange. Capture must
 * run first, because Arrange ignores any panel that lacks the recorded size and child bounds that
 * Capture stores. Arrange turns the visible children into BarPill items, Plan computes scaled
 * rectangles in the same order, and Arrange then applies them and resizes the panel. All state
 * sits in weak tables keyed by control, so it is held only as long as those controls are.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PrineZo.UI;

// Lays out a panel's child controls in rows from their captured design bounds,
// scaled to the current DPI. A row that no longer fits wraps onto further rows
// and the panel grows to hold them.
public static class RockRowLayout
{
    /// <summary>
    /// Child bounds as first remembered; Plan treats them as unscaled design values and nothing
    /// overwrites them.
    /// </summary>
    private sealed class Design
    {
        public int X, Y, Width, Height;
    }

    private sealed class PanelDesign
    {
        public int Width, Height;
    }

    /// <summary>
    /// Attached and Hooked make Attach and HookForm subscribe only once per panel. Ready stays
    /// false until the form has a handle or has loaded, and it holds back Resize and DpiChanged
    /// arrangements until then.
    /// </summary>
    private sealed class Watch
    {
        public bool Attached, Ready, Hooked;
    }

    private static readonly ConditionalWeakTable<Control, Design> Designs = new();
    private static readonly ConditionalWeakTable<Control, PanelDesign> Panels = new();
    private static readonly ConditionalWeakTable<Control, object> Watched = new();
    private static readonly ConditionalWeakTable<Control, Watch> Watches = new();
    /// <summary>
    /// Set during Arrange so that the Resize, TextChanged and VisibleChanged events raised by its
    /// own bound and height changes do not re-enter it; this one flag covers every panel.
    /// </summary>
    private static bool _applying;

    /// <summary>
    /// Only the first call records the panel size, and children keep their first-seen bounds, so
    /// calling it again after a layout only adds children that are new.
    /// </summary>
    public static void Capture(Control panel)
    {
        if (panel == null) return;

        if (!Panels.TryGetValue(panel, out _))
            Panels.Add(panel, new PanelDesign { Width = Math.Max(1, panel.ClientSize.Width), Height = Math.Max(1, panel.Height) });

        foreach (Control child in panel.Controls)
            Remember(child);
    }

    /// <summary>
    /// Repeat calls return at once. If the panel is not in a form yet, its current topmost
    /// ancestor's ParentChanged event retries HookForm later. Only children present at this moment
    /// get caption watches.
    /// </summary>
    public static void Attach(Control panel)
    {
        if (panel == null || panel.IsDisposed) return;

        var watch = Watches.GetOrCreateValue(panel);
        if (watch.Attached) return;
        watch.Attached = true;

        panel.Resize += (_, _) =>
        {
            if (watch.Ready) Arrange(panel);
        };
        HookForm(panel);

        if (!watch.Hooked)
        {
            var root = panel;
            while (root.Parent != null) root = root.Parent;
            root.ParentChanged += (_, _) =>
            {
                HookForm(panel);
            };
        }

        foreach (Control child in panel.Controls)
            WatchCaption(child, panel);
    }

    /// <summary>
    /// Each item is as wide as the larger of its scaled design width and its measured Needed width.
    /// Rows are laid out top to bottom, and shift pushes each later row down by as much as earlier
    /// rows grew through wrapping.
    /// </summary>
    public static RockBottomBarLayout.BarLayout Plan(
        int panelWidth,
        int dpi,
        IReadOnlyList<RockBottomBarLayout.BarPill> items,
        int designWidth,
        int designHeight = 0)
    {
        var d = Math.Max(96, dpi);
        var margin = RockBottomBarLayout.Scale(8, d);
        var rowGap = margin;
        var gap = margin;
        var used = new Rectangle[items.Count];

        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var width = Math.Max(RockBottomBarLayout.Scale(item.Width, d), Math.Max(1, item.Needed));
            var height = Math.Max(1, RockBottomBarLayout.Scale(item.Height, d));
            used[i] = new Rectangle(RockBottomBarLayout.Scale(item.X, d), RockBottomBarLayout.Scale(item.Y, d), width, height);
        }

        // Stays at least margin + 1 so that even a zero-width panel leaves room for a 1-pixel
        // control at x = margin.
        var limit = Math.Max(panelWidth - margin, margin + 1);

        var unplaced = Enumerable.Range(0, items.Count).OrderBy(index => items[index].Y).ToList();
        var shift = 0;
        while (unplaced.Count > 0)
        {
            var designTop = unplaced.Min(index => items[index].Y);
            // Items within 8 design units of the topmost remaining Y share a row; for example,
            // tops 10, 14 and 20 give rows {10, 14} and {20}.
            var row = unplaced.Where(index => Math.Abs(items[index].Y - designTop) <= 8)
                              .OrderBy(index => items[index].X)
                              .ToList();
            unplaced.RemoveAll(row.Contains);

            var top = RockBottomBarLayout.Scale(designTop, d) + shift;
            var height = row.Max(index => used[index].Height);
            var low = PlaceRow(used, items, row, top, height, margin, gap, rowGap, limit, d);
            // For example, top 40, height 30 and PlaceRow returning 100 give extra 30, which moves
            // every later row down by 30.
            var extra = low - (top + height);
            if (extra > 0) shift += extra;
        }

        SlideRightEdge(used, items, panelWidth, designWidth, d, margin, gap);

        var outlineBottom = margin;
        foreach (var rect in used) outlineBottom = Math.Max(outlineBottom, rect.Bottom + margin);
        if (designHeight > 0) outlineBottom = Math.Max(outlineBottom, RockBottomBarLayout.Scale(designHeight, d));
        return new RockBottomBarLayout.BarLayout(outlineBottom, used);
    }

    /// <summary>
    /// Returns the row's lowest bottom edge. It tries the whole row on one line first; otherwise it
    /// keeps a leading run on rowTop and flows the rest from margin, wrapping at limit.
    /// </summary>
    private static int PlaceRow(
        Rectangle[] used,
        IReadOnlyList<RockBottomBarLayout.BarPill> items,
        List<int> row,
        int rowTop,
        int rowHeight,
        int margin,
        int gap,
        int rowGap,
        int limit,
        int dpi)
    {
        if (TryPlaceInRow(used, row, rowTop, gap, limit)) return rowTop + rowHeight;

        // Keep the controls before the first one that grew past its natural
        // width on this row when they still fit there; wrap the rest below.
        var keep = 0;
        // If no control grew, or the first one did, keep stays 0 and the whole row flows from the
        // margin.
        for (var i = 0; i < row.Count; i++)
        {
            var naturalWidth = RockBottomBarLayout.Scale(items[row[i]].Width, dpi);
            if (used[row[i]].Width > naturalWidth)
            {
                keep = i;
                break;
            }
        }

        var placed = row.Take(keep).ToList();
        if (placed.Count > 0 && !TryPlaceInRow(used, placed, rowTop, gap, limit))
        {
            keep = 0;
            placed.Clear();
        }

        var y = placed.Count > 0 ? rowTop + rowHeight + rowGap : rowTop;
        var x = margin;
        var rowUsed = false;
        var rowBottom = placed.Count > 0 ? rowTop + rowHeight : rowTop;
        for (var i = keep; i < row.Count; i++)
        {
            var index = row[i];
            var width = used[index].Width;
            var height = used[index].Height;
            // A control wraps only when its line already holds one. For example, with limit 300,
            // margin and gap 8, and two 150-wide controls, the second would end at 316, so it
            // moves down by the row's tallest height plus rowGap and starts at x = 8.
            if (rowUsed && x + width > limit)
            {
                y += rowHeight + rowGap;
                x = margin;
                rowUsed = false;
            }
            var left = x;
            // A control wider than a whole line is clipped to end at limit, keeping a width of at
            // least 1.
            if (left + width > limit) width = Math.Max(1, limit - left);
            used[index] = new Rectangle(left, y, width, height);
            x = used[index].Right + gap;
            rowUsed = true;
            rowBottom = Math.Max(rowBottom, used[index].Bottom);
        }
        return rowBottom;
    }

    /// <summary>
    /// Each control keeps its X unless the previous one plus gap pushes it right; for example, a
    /// control spanning 8..108 followed by one at X 100 moves the second to 116. If any control
    /// would end past limit, every rectangle is restored and false is returned.
    /// </summary>
    private static bool TryPlaceInRow(Rectangle[] used, List<int> row, int rowTop, int gap, int limit)
    {
        if (row.Count == 0) return true;

        var original = new Rectangle[row.Count];
        for (var i = 0; i < row.Count; i++) original[i] = used[row[i]];

        var x = original[0].X;
        for (var i = 0; i < row.Count; i++)
        {
            var rect = original[i];
            var left = Math.Max(rect.X, x);
            if (left + rect.Width > limit)
            {
                for (var reset = 0; reset < row.Count; reset++) used[row[reset]] = original[reset];
                return false;
            }
            used[row[i]] = new Rectangle(left, rowTop, rect.Width, rect.Height);
            x = left + rect.Width + gap;
        }
        return true;
    }

    /// <summary>
    /// For each design row, picks the right-most control whose scaled design right edge ends no
    /// more than a scaled 8 units short of the design's right margin, and moves it right with the
    /// extra panel width when it fits.
    /// </summary>
    private static void SlideRightEdge(
        Rectangle[] used,
        IReadOnlyList<RockBottomBarLayout.BarPill> items,
        int panelWidth,
        int designWidth,
        int dpi,
        int margin,
        int gap)
    {
        if (designWidth <= 0) return;

        // If the window is wider than the saved design, move the right-most
        // control of each row right with the extra width when doing so does
        // not collide with the controls beside it.
        var slack = panelWidth - RockBottomBarLayout.Scale(designWidth, dpi);
        if (slack <= 1) return;

        var rightBound = RockBottomBarLayout.Scale(designWidth, dpi) - margin;
        var edgeTolerance = RockBottomBarLayout.Scale(8, dpi);
        var unmoved = Enumerable.Range(0, items.Count).ToList();

        while (unmoved.Count > 0)
        {
            var top = unmoved.Min(index => items[index].Y);
            var row = unmoved.Where(index => Math.Abs(items[index].Y - top) <= 8).ToList();
            unmoved.RemoveAll(row.Contains);

            var rightMost = -1;
            foreach (var index in row)
            {
                var designRight = RockBottomBarLayout.Scale(items[index].X + items[index].Width, dpi);
                if (designRight < rightBound - edgeTolerance) continue;
                if (rightMost < 0 || items[index].X > items[rightMost].X) rightMost = index;
            }
            if (rightMost < 0) continue;

            var rect = used[rightMost];
            var lowestLeft = rect.X;
            foreach (var index in row)
            {
                if (index == rightMost || used[index].Y != rect.Y || used[index].X >= rect.X) continue;
                lowestLeft = Math.Max(lowestLeft, used[index].Right + gap);
            }

            // For example, slack 200, X 500, width 80, panel 800 and margin 8 give min(700, 712) =
            // 700. lowestLeft is at least the old X and past any left neighbours on the same
            // placed line, so the control only moves right and never onto them.
            var right = Math.Min(rect.X + slack, panelWidth - margin - rect.Width);
            if (right >= lowestLeft && right + rect.Width <= panelWidth - margin)
                used[rightMost] = new Rectangle(right, rect.Y, rect.Width, rect.Height);
        }
    }

    /// <summary>
    /// Needs the panel to be in a form and to have a Watch from Attach. If the form's handle
    /// already exists the panel is arranged now; otherwise it is arranged on the form's Load.
    /// </summary>
    private static void HookForm(Control panel)
    {
        var form = panel.FindForm();
        if (form == null || !Watches.TryGetValue(panel, out var watch) || watch.Hooked) return;

        watch.Hooked = true;
        form.DpiChanged += (_, _) =>
        {
            if (watch.Ready) Arrange(panel);
        };
        if (form.IsHandleCreated)
        {
            watch.Ready = true;
            Arrange(panel);
        }
        else
        {
            form.Load += (_, _) =>
            {
                watch.Ready = true;
                Arrange(panel);
            };
        }
    }

    /// <summary>
    /// Returns early until Capture has run and the panel has a handle. Hidden children are skipped
    /// and take no space. Visible children added after Capture take their current bounds as design
    /// through Remember.
    /// </summary>
    private static void Arrange(Control panel)
    {
        if (panel.IsDisposed || _applying || !panel.IsHandleCreated || !Panels.TryGetValue(panel, out var originalPanel))
            return;

        _applying = true;
        try
        {
            var dpi = Math.Max(96, panel.DeviceDpi);
            var items = new List<RockBottomBarLayout.BarPill>();
            var children = new List<Control>();

            foreach (Control child in panel.Controls)
            {
                if (!child.Visible) continue;
                Remember(child);
                if (!Designs.TryGetValue(child, out var original)) continue;

                children.Add(child);
                items.Add(new RockBottomBarLayout.BarPill(
                    original.X,
                    original.Y,
                    original.Width,
                    original.Height,
                    NeededWidth(child),
                    false,
                    false,
                    false));
            }

            if (children.Count == 0) return;

            // Pass the saved design size alongside the panel's current width.
            var layout = Plan(panel.ClientSize.Width, dpi, items, originalPanel.Width, originalPanel.Height);

            for (var i = 0; i < children.Count; i++)
            {
                var target = layout.Bounds[i];
                var child = children[i];
                // Top-left anchoring keeps WinForms from shifting the children again when the
                // panel height changes below.
                child.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                if (child.Bounds != target) child.SetBounds(target.X, target.Y, target.Width, target.Height);
            }

            // Grows with wrapped rows but never drops below the scaled design height.
            var idealParentHeight = Math.Max(layout.Height, RockBottomBarLayout.Scale(originalPanel.Height, dpi));
            if (panel.Height != idealParentHeight) panel.Height = idealParentHeight;
        }
        finally
        {
            _applying = false;
        }
    }

    /// <summary>
    /// Keeps first-seen bounds only, so positions set by Arrange never replace the design; sizes
    /// are at least 1.
    /// </summary>
    private static void Remember(Control child)
    {
        if (Designs.TryGetValue(child, out _)) return;

        Designs.Add(child, new Design
        {
            X = child.Left,
            Y = child.Top,
            Width = Math.Max(1, child.Width),
            Height = Math.Max(1, child.Height)
        });
    }

    /// <summary>
    /// Subscribes once per child; Arrange's own guards decide whether anything actually happens.
    /// </summary>
    private static void WatchCaption(Control child, Control panel)
    {
        if (Watched.TryGetValue(child, out _)) return;

        // Labels are part of the same responsive row, so their text
        // or visibility can change after the initial capture.
        Watched.Add(child, new object());
        child.TextChanged += (_, _) => Arrange(panel);
        child.VisibleChanged += (_, _) => Arrange(panel);
    }

    /// <summary>
    /// Returns the single-line text width plus padding: a scaled 36 for a pill, plus 28 more when
    /// it has an icon, and a scaled 8 for a non-empty label. Anything else returns 0, which Plan
    /// raises to 1 so the design width wins.
    /// </summary>
    private static int NeededWidth(Control child)
    {
        if (child is RockPillButton pill)
        {
            var dpi = Math.Max(96, pill.DeviceDpi);
            var size = TextRenderer.MeasureText(pill.Text ?? string.Empty, pill.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            var icon = pill.Icon == null ? 0 : RockBottomBarLayout.Scale(28, dpi);
            return size.Width + icon + RockBottomBarLayout.Scale(36, dpi);
        }

        if (child is Label label && !string.IsNullOrEmpty(label.Text))
        {
            var size = TextRenderer.MeasureText(label.Text, label.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            return size.Width + RockBottomBarLayout.Scale(8, Math.Max(96, label.DeviceDpi));
        }

        return 0;
    }
}
