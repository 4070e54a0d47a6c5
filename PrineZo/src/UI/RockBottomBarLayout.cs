namespace PrineZo.UI;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// Keeps a dialog's bottom-bar pills where a person can reach them.
///
/// A bar first keeps its designed row whenever the pills fit in it at their own size
/// (<see cref="RowsFit"/>). Where they do not fit, every pill keeps its designed size and
/// <see cref="Wrap"/> walks them onto as many lines as they need, and the bar grows by the
/// height those lines cost. Order is kept the whole way along, wrapping included.
/// </summary>
public static class RockBottomBarLayout
{
    /// <summary>
    /// Re-entry guard. SetBounds and the bar's height change can raise Resize, VisibleChanged or
    /// TextChanged, which call ArrangeForm again. This flag turns those nested calls into no-ops.
    /// It is static, so it is shared by every form on the thread.
    /// </summary>
    private static bool _applying;

    /// <summary>
    /// Remembers every bar and pill, at the size the window was designed around.
    /// </summary>
    /// <remarks>
    /// Call before the window has been resized, so the remembered sizes are the designed ones.
    /// </remarks>
    public static void Capture(Control? root)
    {
        if (root is null) return;

        foreach (RockBottomBar bar in FindBars(root))
        {
            // The first capture wins, so later calls after a resize keep the designed width. Width
            // is at least 1.
            if (!BarSizes.TryGetValue(bar, out _))
                BarSizes.Add(bar, new BarSize { Width = Math.Max(1, bar.ClientSize.Width) });

            foreach (Control child in bar.Controls)
                if (child is RockPillButton) Remember(child);
        }
    }

    /// <summary>Keeps a form's bottom bars laid out while it is open.</summary>
    public static void Attach(Form form)
    {
        if (form is null || form.IsDisposed) return;

        Watch watch = Watches.GetOrCreateValue(form);
        // Repeated Attach calls must not add a second set of handlers.
        if (watch.Attached) return;
        watch.Attached = true;

        form.Load += (_, _) =>
        {
            watch.Ready = true;
            ArrangeForm(form);
        };
        form.DpiChanged += (_, _) => ArrangeForm(form);

        // Maximized/restored/dragged corner.
        form.Resize += (_, _) =>
        {
            // Resize can fire before Load. Those calls are ignored until the form is Ready.
            if (watch.Ready) ArrangeForm(form);
        };

        // When the window already exists, the bar can be laid out straight away.
        if (form.IsHandleCreated)
        {
            watch.Ready = true;
            ArrangeForm(form);
        }
    }

    /// <summary>
    /// Remembers a pill's bounds the first time it is seen.
    /// </summary>
    public static void Remember(Control? pill)
    {
        // Only the first bounds seen are kept, so later calls after a relayout do not overwrite
        // the design.
        if (pill is null || Designs.TryGetValue(pill, out _)) return;
        Designs.Add(pill, new Design
        {
            X = pill.Left,
            Y = pill.Top,
            Width = Math.Max(1, pill.Width),
            Height = Math.Max(1, pill.Height),
        });
        WatchCaption(pill);
    }

    /// <summary>
    /// Re-lays the bar when a pill's caption or visibility changes.
    /// </summary>
    static void WatchCaption(Control pill)
    {
        if (Watched.TryGetValue(pill, out _)) return;
        Watched.Add(pill, new object());
        // FindForm is null while the pill is off any form; ArrangeForm returns on null.
        pill.TextChanged += (_, _) => ArrangeForm(pill.FindForm());
        pill.VisibleChanged += (_, _) => ArrangeForm(pill.FindForm());
    }

    /// <summary>Lays out every bar under a form - see <see cref="Arrange"/>.</summary>
    public static void ArrangeForm(Form? form)
    {
        if (form is null || form.IsDisposed || _applying || !form.IsHandleCreated) return;
        _applying = true;
        try
        {
            foreach (RockBottomBar bar in FindBars(form))
                Arrange(bar);
        }
        finally
        {
            _applying = false;
        }
    }

    /// <summary>
    /// Opts a bar out of re-laying.
    /// </summary>
    public static void Skip(RockBottomBar bar)
    {
        if (bar is null) return;
        Skipped.GetOrCreateValue(bar);
    }

    /// <summary>
    /// Lays one bar's pills out from their designed size, scaled to the bar's own size and DPI,
    /// keeping a single row wherever one fits and wrapping when it does not.
    /// </summary>
    public static void Arrange(RockBottomBar bar)
    {
        if (bar is null || bar.IsDisposed) return;
        if (Skipped.TryGetValue(bar, out _)) return;

        // DPI below 96 is treated as 96, so pills are never scaled below their designed size.
        int dpi = Math.Max(96, bar.DeviceDpi);

        List<RockPillButton> tracked = [];
        List<BarPill> pills = [];
        foreach (Control child in bar.Controls)
        {
            if (child is not RockPillButton pill || !pill.Visible) continue;
            Remember(pill);
            if (!Designs.TryGetValue(pill, out Design? d))
                d = new Design { X = pill.Left, Y = pill.Top, Width = pill.Width, Height = pill.Height };
            tracked.Add(pill);

            // Close and Help are told apart by the pill's name.
            bool close = pill.Name.Contains("Close", StringComparison.OrdinalIgnoreCase);
            // A name containing both words counts as close only.
            bool help = !close && pill.Name.Contains("Help", StringComparison.OrdinalIgnoreCase);
            pills.Add(new BarPill(d.X, d.Y, d.Width, d.Height,
                CaptionWidth(pill), pill.IsPrimary, close, help));
        }
        // With no visible pills, the bar's height is left as it is.
        if (tracked.Count == 0) return;

        BarSizes.TryGetValue(bar, out BarSize? baked);
        BarLayout layout = Plan(bar.ClientSize.Width, dpi, pills, baked?.Width ?? 0);
        for (int i = 0; i < tracked.Count; i++)
        {
            Rectangle target = layout.Bounds[i];
            RockPillButton pill = tracked[i];
            // Within 1px counts as placed, which avoids SetBounds churn and the layout events it
            // raises.
            if (Nearly(pill.Bounds, target)) continue;

            // Placed bounds are absolute, so the pill is anchored top-left.
            pill.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            pill.SetBounds(target.X, target.Y, target.Width, target.Height);
        }

        if (bar.Height != layout.Height) bar.Height = layout.Height;
    }

    /// <summary>
    /// Where a bar's pills go at a given width and zoom (<paramref name="dpi"/>).
    /// </summary>
    public static BarLayout Plan(int barWidth, int dpi, IReadOnlyList<BarPill> pills, int designBarWidth = 0)
    {
        // Metrics are fixed at 96 dpi and scaled here. At 144 dpi, margin and gap become 18 and
        // rowGap becomes 12.
        int scaled = Math.Max(96, dpi);
        int margin = Scale(12, scaled);
        int gap = Scale(12, scaled);
        int rowGap = Scale(8, scaled);

        Rectangle[] used = new Rectangle[pills.Count];
        for (int i = 0; i < pills.Count; i++)
        {
            BarPill p = pills[i];
            // The caption fits too. Width only - the height is scaled by DPI.
            int width = Math.Max(Scale(p.Width, scaled), p.Needed);
            int height = Math.Max(1, Scale(p.Height, scaled));
            used[i] = new Rectangle(Scale(p.X, scaled), Scale(p.Y, scaled), width, height);
        }

        // One row, when the pills will fit across it at their own size; otherwise wrap.
        if (barWidth > margin * 2 && RowsFit(used, barWidth, margin, gap, scaled))
        {
            SlideRightEdge(used, pills, barWidth, designBarWidth, scaled, margin, gap);
            return new BarLayout(ContentHeight(used, margin), used);
        }

        return Wrap(used, pills, Math.Max(barWidth, margin * 2), margin, gap, rowGap);
    }

    /// <summary>Bar metrics are at 96 dpi.</summary>
    public static int Scale(int px, int dpi) => (int)Math.Round(px * (Math.Max(96, dpi) / 96d));
    /// <summary>
    /// Pills are grouped into rows by their designed top. Each pill is pushed right of its left
    /// neighbour plus the gap. This rewrites entries of used in place. On a false return some
    /// entries are already moved, but Wrap then assigns every index again.
    /// </summary>
    static bool RowsFit(Rectangle[] used, int barWidth, int margin, int gap, int dpi)
    {
        // Pills whose tops lie within this of the row's top belong to the same row.
        int rowSlop = Scale(8, dpi);
        List<int> rest = [];
        for (int i = 0; i < used.Length; i++) rest.Add(i);

        while (rest.Count > 0)
        {
            int top = rest.Min(index => used[index].Y);
            // Within a row, pills are ordered by X so the overlap push runs left to right. At 96
            // dpi a pill whose top is within 8px of the lowest top joins that row.
            List<int> row = [.. rest.Where(index => Math.Abs(used[index].Y - top) <= rowSlop).OrderBy(index => used[index].X)];
            rest.RemoveAll(row.Contains);

            // From the bar's left margin, never left of the designed position.
            int x = margin;
            foreach (int index in row)
            {
                Rectangle bounds = used[index];
                int left = Math.Max(bounds.X, x);
                // One pill crossing the right margin rejects the single-row layout for the whole
                // bar.
                if (left + bounds.Width > barWidth - margin) return false;
                used[index] = new Rectangle(left, bounds.Y, bounds.Width, bounds.Height);
                x = used[index].Right + gap;
            }
        }

        return true;
    }

    /// <summary>
    /// In a row that fits, keeps every pill at its designed size and moves only the pill that
    /// sits against the designed right edge, to the right by what the bar has grown.
    /// </summary>
    static void SlideRightEdge(
        Rectangle[] used, IReadOnlyList<BarPill> pills, int barWidth, int designBarWidth,
        int dpi, int margin, int gap)
    {
        if (designBarWidth <= 0) return;
        // Room the bar has gained over its captured width.
        int shortfall = barWidth - Scale(designBarWidth, dpi);
        // Shortfall is zero or negative when the bar has not grown, so nothing slides then.
        if (shortfall <= 1) return;   // a 1px difference is noise

        int rightLimit = Scale(designBarWidth, dpi) - margin;
        int rowSlop = Scale(8, dpi);

        List<int> rest = [];
        for (int i = 0; i < used.Length; i++) rest.Add(i);

        while (rest.Count > 0)
        {
            int top = rest.Min(index => used[index].Y);
            List<int> row = [.. rest.Where(index => Math.Abs(used[index].Y - top) <= rowSlop)];
            rest.RemoveAll(row.Contains);

            // Only a pill that already sits against the designed right edge moves.
            // Ties go to the one furthest right.
            int anchored = -1;
            foreach (int index in row)
            {
                int right = Scale(pills[index].X + pills[index].Width, dpi);
                // Counts as "against the edge" when the pill's designed right is within rowSlop of
                // the designed right limit.
                if (right < rightLimit - rowSlop) continue;
                // Compares designed X, not the pushed X from RowsFit.
                if (anchored >= 0 && pills[index].X <= pills[anchored].X) continue;
                anchored = index;
            }
            if (anchored < 0) continue;

            Rectangle bounds = used[anchored];
            int left = bounds.X;
            foreach (int index in row)
            {
                if (index == anchored) continue;
                if (used[index].X >= bounds.X) continue;   // not to this pill's left
                left = Math.Max(left, used[index].Right + gap);
            }

            // The move is capped so the pill stays inside the right margin. It is skipped if it
            // would run back over a pill on its left.
            int target = Math.Min(bounds.X + shortfall, barWidth - margin - bounds.Width);
            if (target < left || target + bounds.Width > barWidth - margin) continue;
            used[anchored] = new Rectangle(target, bounds.Y, bounds.Width, bounds.Height);
        }
    }

    static BarLayout Wrap(
        Rectangle[] used, IReadOnlyList<BarPill> pills, int barWidth,
        int margin, int gap, int rowGap)
    {
        // The close button stays in the bottom-right cluster.
        int closeIndex = -1;
        for (int i = 0; i < pills.Count; i++)
            if (pills[i].Close && (closeIndex < 0 || pills[i].X > pills[closeIndex].X)) closeIndex = i;

        if (closeIndex >= 0)
            return PinCloseToTheRight(used, pills, closeIndex, barWidth, margin, gap, rowGap);

        // The primary pill keeps its place on the right of the first line; the other pills
        // flow from the left in design order.
        int pinned = -1;
        for (int i = 0; i < pills.Count; i++)
            if (pills[i].Primary && (pinned < 0 || pills[i].X > pills[pinned].X)) pinned = i;

        int rowHeight = used.Max(static bounds => bounds.Height);
        int left = margin;
        int y = margin;
        int rightLimit = barWidth - margin;

        if (pinned >= 0)
        {
            Rectangle bounds = used[pinned];
            // If the bar is narrower than the pill, the pill is clipped to the inner width and
            // kept at least 1px.
            int visible = Math.Min(bounds.Width, Math.Max(1, rightLimit - margin));
            used[pinned] = new Rectangle(barWidth - margin - visible, y, visible, bounds.Height);
            // The first line's flowing pills must stop a gap short of the pinned pill.
            rightLimit = used[pinned].Left - gap;
        }

        // Flow follows designed reading order, top then left, so wrapping keeps the designed
        // sequence.
        List<int> order = [.. Enumerable.Range(0, used.Length).Where(index => index != pinned).OrderBy(index => pills[index].Y).ThenBy(index => pills[index].X)];
        // Only the first line shares space with the pinned pill. After the first wrap, lines use
        // the full width.
        bool tucked = true;

        foreach (int index in order)
        {
            Rectangle bounds = used[index];
            int visible = Math.Min(bounds.Width, Math.Max(1, barWidth - margin * 2));
            int limit = tucked ? rightLimit : barWidth - margin;
            // A pill at the start of a line never wraps. If it is too wide, it is clipped below
            // instead, so the loop can never emit an empty line.
            // On the first line beside the pinned pill, a pill that does not fit moves down whole.
            if ((left > margin || (tucked && pinned >= 0)) && left + visible > limit)
            {
                y += rowHeight + rowGap;
                left = margin;
                tucked = false;
                limit = barWidth - margin;
            }
            if (left + visible > limit) visible = Math.Max(1, limit - left);
            used[index] = new Rectangle(left, y, visible, bounds.Height);
            left = used[index].Right + gap;
        }

        return new BarLayout(ContentHeight(used, margin), used);
    }

    static BarLayout PinCloseToTheRight(Rectangle[] used, IReadOnlyList<BarPill> pills, int close, int barWidth, int margin, int gap, int rowGap)
    {
        // Primary pills, then help, then close form a right-aligned cluster.
        List<int> cluster = [];
        List<int> helpOrb = [];
        for (int i = 0; i < pills.Count; i++)
        {
            if (i == close) continue;
            if (pills[i].Help) helpOrb.Add(i);
            else if (pills[i].Primary) cluster.Add(i);
        }
        // List.Sort is not stable, so equal X falls back to index to keep designed order.
        cluster.Sort((a, b) => { int c = pills[a].X.CompareTo(pills[b].X); return c == 0 ? a.CompareTo(b) : c; });
        helpOrb.Sort((a, b) => { int c = pills[a].X.CompareTo(pills[b].X); return c == 0 ? a.CompareTo(b) : c; });
        // Help pills follow the primaries, and close is always last, so it lands rightmost.
        cluster.AddRange(helpOrb);
        cluster.Add(close);

        int rowHeight = used.Max(static b => b.Height);
        int left = margin, y = margin;
        int innerLimit = barWidth - margin;

        // Everything outside the cluster flows from the left, in designed reading order.
        List<int> rest = [.. Enumerable.Range(0, used.Length).Where(index => !cluster.Contains(index)).OrderBy(index => pills[index].Y).ThenBy(index => pills[index].X)];
        foreach (int index in rest)
        {
            Rectangle bounds = used[index];
            int visible = Math.Min(bounds.Width, Math.Max(1, barWidth - margin * 2));
            if (left > margin && left + visible > innerLimit)
            {
                y += rowHeight + rowGap;
                left = margin;
            }
            if (left + visible > innerLimit) visible = Math.Max(1, innerLimit - left);
            used[index] = new Rectangle(left, y, visible, bounds.Height);
            left = used[index].Right + gap;
        }

        int total = 0;
        int[] widths = new int[cluster.Count];
        for (int i = 0; i < cluster.Count; i++)
        {
            int visible = Math.Min(used[cluster[i]].Width, Math.Max(1, barWidth - margin * 2));
            widths[i] = visible;
            total += visible;
            if (i > 0) total += gap;
        }

        // With no other pills the cluster sits on the first line. Otherwise it shares the last
        // flowed line if it fits after it, or starts a new line below.
        int rowY = rest.Count == 0 ? margin : y;
        if (rest.Count > 0 && left > margin && left + total > innerLimit) rowY += rowHeight + rowGap;

        // Lines of the cluster are counted from the bottom, so the close pill stays bottom-right.
        int lines = 0;
        int[] lineOf = new int[cluster.Count];
        for (int i = cluster.Count - 1, r = barWidth - margin; i >= 0; i--)
        {
            if (r < barWidth - margin && r - widths[i] < margin) { lines++; r = barWidth - margin; }
            lineOf[i] = lines;
            r -= widths[i] + gap;
        }

        int right = barWidth - margin;
        // Placed right to left, so the close pill takes the right margin first and the others
        // stack leftward.
        for (int i = cluster.Count - 1; i >= 0; i--)
        {
            if (i < cluster.Count - 1 && lineOf[i] != lineOf[i + 1]) right = barWidth - margin;
            int visible = Math.Min(widths[i], Math.Max(1, right - margin));
            int start = right - visible;
            // Start is clamped at the left margin.
            if (start < margin) start = margin;
            used[cluster[i]] = new Rectangle(start, rowY + (lines - lineOf[i]) * (rowHeight + rowGap), visible, used[cluster[i]].Height);
            right = start - gap;
        }

        return new BarLayout(ContentHeight(used, margin), used);
    }

    static int ContentHeight(IReadOnlyList<Rectangle> used, int margin)
    {
        // Height is the lowest pill bottom plus a bottom margin.
        int bottom = margin;
        foreach (Rectangle bounds in used)
            if (bounds.Bottom + margin > bottom) bottom = bounds.Bottom + margin;
        // Never less than two margins: 24 at 96 dpi.
        return Math.Max(bottom, margin + margin);
    }

    /// <summary>
    /// The width the caption wants: text, icon and padding.
    /// </summary>
    static int CaptionWidth(RockPillButton pill)
    {
        Size measured = TextRenderer.MeasureText(pill.Text ?? string.Empty, pill.Font,
            new Size(int.MaxValue, int.MaxValue), TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        int dpi = Math.Max(96, pill.DeviceDpi);
        int icon = pill.Icon is null ? 0 : Scale(28, dpi);
        // Example at 96 dpi: a caption of 60px with an icon needs 60 + 28 + 36 = 124.
        return measured.Width + icon + Scale(36, dpi);
    }

    static IEnumerable<RockBottomBar> FindBars(Control root)
    {
        if (root is RockBottomBar self) yield return self;
        foreach (Control child in root.Controls)
            foreach (RockBottomBar bar in FindBars(child))
                yield return bar;
    }

    static bool Nearly(Rectangle left, Rectangle right)
    {
        return Math.Abs(left.X - right.X) <= 1
            && Math.Abs(left.Y - right.Y) <= 1
            && Math.Abs(left.Width - right.Width) <= 1
            && Math.Abs(left.Height - right.Height) <= 1;
    }

    /// <summary>
    /// Weak tables keep no control alive. Entries vanish with their control, so nothing needs
    /// unregistering.
    /// </summary>
    static readonly ConditionalWeakTable<Control, Design> Designs = new();
    static readonly ConditionalWeakTable<RockBottomBar, BarSize> BarSizes = new();
    static readonly ConditionalWeakTable<RockBottomBar, object> Skipped = new();
    static readonly ConditionalWeakTable<Control, object> Watched = new();
    static readonly ConditionalWeakTable<Form, Watch> Watches = new();

    sealed class Design { public int X, Y, Width, Height; }
    sealed class BarSize { public int Width; }
    sealed class Watch { public bool Attached, Ready; }

    /// <param name="Close">The close pill - kept on the right.</param>
    /// <param name="Help">The help pill - placed just ahead of Close.</param>
    public readonly record struct BarPill(
        int X, int Y, int Width, int Height, int Needed,
        bool Primary, bool Close = false, bool Help = false);

    public readonly record struct BarLayout(int Height, IReadOnlyList<Rectangle> Bounds);
}
