/*
 * Walks a WinForms control tree and widens or heightens labels, pill buttons, toggles and
 * fixed-size tab strips whose text would not fit, but only when the larger size stays inside the
 * parent and clear of counted siblings. Fit starts the recursion, and Visit picks a fitter by
 * control type before descending into the children. Each fitter measures text with TextRenderer
 * and compares it with the current size. It then resizes the control, shifts its row, turns on
 * ellipsis, or records the control in the shared ClippingRisks list through Note. The list is
 * cleared only when Fit starts at a Form, so a call on a sub-control adds to the entries left from
 * the last form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

public static class StyleCTextGuard
{
    /// <summary>
    /// Pills at least 48 px tall snap to these widths, and shorter pills use CompactWidths; both
    /// lists are in ascending order so the first large-enough candidate wins.
    /// </summary>
    private static readonly int[] StandardWidths = [120, 160, 200, 220, 280, 340];
    private static readonly int[] CompactWidths = [80, 100, 120, 140, 160, 200, 220, 280];
    /// <summary>
    /// Entries are "FormType.ControlName" with no duplicates; they describe controls that were left
    /// at a size too small for their text.
    /// </summary>
    public static readonly List<string> ClippingRisks = new();

    public static void Fit(Control root)
    {
        if (root is Form)
        {
            ClippingRisks.Clear();
        }

        Visit(root);
    }

    private static void Visit(Control control)
    {
        if (control is Label label)
        {
            FitLabel(label);
        }
        else if (control is RockPillButton pill)
        {
            FitPill(pill);
        }
        else if (control is RockToggle toggle)
        {
            FitToggle(toggle);
        }
        else if (control is RockTabControl tabs)
        {
            FitTabs(tabs);
        }

        foreach (Control child in control.Controls)
        {
            Visit(child);
        }
    }

    private static void FitLabel(Label label)
    {
        // AutoSize and docked labels are sized by layout, so only fixed, undocked labels with text
        // are measured.
        if (label.AutoSize || label.Dock != DockStyle.None || string.IsNullOrEmpty(label.Text)) return;
        // The floor of 1 keeps the wrap bound positive when the padding is as wide as the label.
        var textWidth = Math.Max(1, label.ClientSize.Width - label.Padding.Horizontal);
        var natural = TextRenderer.MeasureText(
            label.Text,
            label.Font,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        // The text fits on one line, so the label and its AutoEllipsis setting are left as they
        // are.
        if (natural.Width <= textWidth) return;

        var wrapped = TextRenderer.MeasureText(
            label.Text,
            label.Font,
            new Size(textWidth, int.MaxValue),
            TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        // For example, a 20 px label whose wrapped text measures 34 px gives growth 14 and a trial
        // height of 34.
        var growth = wrapped.Height - label.Height;
        // The label is already tall enough, so it keeps its height and only gains ellipsis.
        if (growth <= 0)
        {
            label.AutoEllipsis = true;
            return;
        }

        var grown = new Rectangle(label.Left, label.Top, label.Width, label.Height + growth);
        // A grown label that hits a sibling or runs past the parent's bottom keeps its height,
        // shows an ellipsis and is recorded.
        if (OverlapsSibling(label, grown))
        {
            label.AutoEllipsis = true;
            Note(label);
            return;
        }

        // Ellipsis is turned off so the taller label shows the full wrapped text.
        label.AutoEllipsis = false;
        label.Height = grown.Height;
    }

    private static void FitPill(RockPillButton pill)
    {
        if (pill.Dock != DockStyle.None || string.IsNullOrEmpty(pill.Text)) return;
        // The eye toggle is an intentional short mono glyph.
        if (pill.Text.Contains("👁", StringComparison.Ordinal)) return;

        var needed = PreferredPillWidth(pill);
        if (needed <= pill.Width) return;

        // GrowOnly lets the flow layout widen the pill to its text without ever shrinking it.
        if (CanAutoSize(pill, needed))
        {
            pill.AutoSizeMode = AutoSizeMode.GrowOnly;
            pill.AutoSize = true;
            return;
        }

        var height = pill.Height;
        var widths = height >= 48 ? StandardWidths : CompactWidths;
        var width = pill.Width;
        // Takes the first candidate at or above needed. With the compact list, needed 130 gives
        // 140; needed 300 ends at 280 and is raised to 300 below.
        foreach (var candidate in widths)
        {
            if (candidate >= needed)
            {
                width = candidate;
                break;
            }

            width = candidate;
        }

        if (width < needed) width = needed;
        // Pills inside a RockBottomBar are left at their width and are not recorded.
        if (pill.Parent is RockBottomBar) return;

        var extra = width - pill.Width;
        if (!RoomInParent(pill, extra))
        {
            Note(pill);
            return;
        }

        // A collision is acceptable if the controls to the right can be pushed along by the same
        // amount.
        if (WouldCoverSibling(pill, width) && !ShiftRow(pill, extra))
        {
            Note(pill);
            return;
        }

        pill.Width = width;
    }

    private static bool WouldCoverSibling(Control control, int width)
    {
        if (control.Parent is null) return false;

        var candidate = new Rectangle(control.Left, control.Top, width, control.Height);
        foreach (Control sibling in control.Parent.Controls)
        {
            // Docked siblings are ignored, and hidden ones are ignored as Counts decides.
            if (sibling == control || !Counts(sibling, control) || sibling.Dock != DockStyle.None) continue;
            if (candidate.IntersectsWith(sibling.Bounds))
            {
                return true;
            }
        }

        return false;
    }

    private static bool ShiftRow(Control control, int extra)
    {
        // A non-positive extra needs no move and succeeds; a positive extra with no parent fails.
        if (extra <= 0 || control.Parent is null) return extra <= 0;
        var parent = control.Parent;
        var row = new List<Control>();
        foreach (Control sibling in parent.Controls)
        {
            if (sibling == control || !Counts(sibling, control) || sibling.Dock != DockStyle.None)
            {
                continue;
            }

            // The row is every sibling starting at or past the control's right edge, with 4 px of
            // tolerance, that shares more than 8 px of height with it.
            if (sibling.Left >= control.Right - 4 && VerticallyOverlaps(control, sibling))
            {
                row.Add(sibling);
            }
        }

        if (row.Count == 0) return true;

        var rightMost = 0;
        foreach (var sibling in row)
        {
            if (sibling.Right > rightMost)
            {
                rightMost = sibling.Right;
            }
        }

        // For example, with client width 600, right padding 10, the rightmost edge at 560 and
        // extra 40, 600 exceeds 590 and nothing moves.
        if (rightMost + extra > parent.ClientSize.Width - parent.Padding.Right)
        {
            return false;
        }

        // Every sibling in the row moves by the same amount, so their spacing is kept; the sort
        // handles the rightmost first.
        row.Sort((left, rightControl) => rightControl.Left.CompareTo(left.Left));
        foreach (var sibling in row)
        {
            sibling.Left += extra;
        }

        return true;
    }

    private static bool VerticallyOverlaps(Control left, Control right)
    {
        var top = Math.Max(left.Top, right.Top);
        var bottom = Math.Min(left.Bottom, right.Bottom);
        // Rows that only touch or overlap by 8 px or less do not count as sharing a line.
        return bottom - top > 8;
    }

    private static void FitToggle(RockToggle toggle)
    {
        if (string.IsNullOrEmpty(toggle.Text)) return;
        var needed = toggle.GetPreferredSize(Size.Empty);
        if (needed.Width <= toggle.Width) return;

        var extra = needed.Width - toggle.Width;
        if (!RoomInParent(toggle, extra))
        {
            // Without room to widen, the toggle counts as fine if its caption wraps inside its
            // current size.
            if (!WrappedCaptionFits(toggle)) Note(toggle);
            return;
        }

        toggle.Width = needed.Width;
    }

    private static bool WrappedCaptionFits(RockToggle toggle)
    {
        var dpi = Math.Max(96, toggle.DeviceDpi);
        // The indicator's 78 px at 96 DPI is scaled, and DPI is floored at 96; at 144 DPI it
        // reserves 117 px.
        var indicatorRight = (int)Math.Round(78F * (dpi / 96F));
        var available = toggle.ClientSize.Width - indicatorRight;
        // Under 40 px of text width, or less than one line plus 4 px of height, is treated as not
        // fitting.
        if (available < 40 || toggle.ClientSize.Height < toggle.Font.Height + 4) return false;
        var wrapped = TextRenderer.MeasureText(
            toggle.Text,
            toggle.Font,
            new Size(available, int.MaxValue),
            TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        return wrapped.Height <= toggle.ClientSize.Height;
    }

    private static void FitTabs(RockTabControl tabs)
    {
        if (tabs.SizeMode != TabSizeMode.Fixed || tabs.TabCount == 0) return;
        var itemWidth = tabs.ItemSize.Width;
        foreach (TabPage page in tabs.TabPages)
        {
            var measured = TextRenderer.MeasureText(page.Text ?? "", tabs.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            // Each tab gets 28 px beyond its text, and the widest need sets one width for all
            // tabs.
            var needed = measured.Width + 28;
            if (needed > itemWidth) itemWidth = needed;
        }

        if (itemWidth <= tabs.ItemSize.Width) return;
        var total = itemWidth * tabs.TabCount;
        // For example, 5 tabs at 130 px need 650 px, which must not exceed the control width minus
        // 8.
        if (total > tabs.Width - 8)
        {
            Note(tabs);
            return;
        }

        tabs.ItemSize = new Size(itemWidth, tabs.ItemSize.Height);
    }

    private static bool CanAutoSize(RockPillButton pill, int needed)
    {
        // Danger pills and pills outside a flow panel never auto-size; a wrapping panel always
        // allows it because it can move items to the next line.
        if (pill.IsDanger || pill.Parent is not FlowLayoutPanel panel) return false;
        if (panel.WrapContents) return true;
        return RoomInParent(pill, needed - pill.Width);
    }

    private static int PreferredPillWidth(RockPillButton pill)
    {
        var measured = TextRenderer.MeasureText(
            pill.Text,
            pill.Font,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        // With an icon and 90 px of text, the preferred width is 90 + 28 + 36 = 154.
        var icon = pill.Icon is null ? 0 : 28;
        return measured.Width + icon + 36;
    }

    private static bool RoomInParent(Control control, int extra)
    {
        if (extra <= 0 || control.Parent is null) return extra <= 0;
        // A non-wrapping flow panel lays items in one line, so the padding plus every visible
        // child's width and margin, including this control, plus extra must fit the client width.
        if (control.Parent is FlowLayoutPanel panel && !panel.WrapContents)
        {
            var width = panel.Padding.Horizontal;
            foreach (Control sibling in panel.Controls)
            {
                if (sibling.Visible)
                {
                    width += sibling.Width + sibling.Margin.Horizontal;
                }
            }

            return width + extra <= panel.ClientSize.Width;
        }

        // In any other parent only this control's right edge moves, and it must stay inside the
        // right padding.
        var right = control.Right + extra;
        return right <= control.Parent.ClientSize.Width - control.Parent.Padding.Right;
    }

    private static bool OverlapsSibling(Control control, Rectangle grown)
    {
        if (control.Parent is null) return false;
        foreach (Control sibling in control.Parent.Controls)
        {
            // Unlike WouldCoverSibling, docked siblings are counted here.
            if (sibling == control || !Counts(sibling, control)) continue;
            if (grown.IntersectsWith(sibling.Bounds))
            {
                return true;
            }
        }

        return grown.Bottom > control.Parent.ClientSize.Height;
    }

    /// <summary>
    /// A hidden sibling is skipped only while the control itself shows: before its window or card
    /// is shown every control reads as hidden, and its siblings still take their place.
    /// </summary>
    private static bool Counts(Control sibling, Control control)
    {
        return sibling.Visible || !control.Visible;
    }

    private static void Note(Control control)
    {
        // With no form found, the null type name concatenates as empty, giving ".ControlName".
        var name = control.FindForm()?.GetType().Name + "." + control.Name;
        if (!ClippingRisks.Contains(name))
        {
            ClippingRisks.Add(name);
        }
    }
}
