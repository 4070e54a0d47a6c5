/*
 * Owner-draws each TreeView node as a row: a highlight when selected, a switch showing the node's
 * Checked value, then the node text cut with an ellipsis. Built-in checkboxes are off, so checking
 * happens here: a mouse-down inside a node's switch area flips Checked and selects the node, and
 * Space flips the selected node. NodeAt finds the node under the pointer, and SwitchBounds derives
 * the hit area from the same track sizing OnDrawNode uses. PaintSwitch draws the track and thumb
 * and restores the caller's smoothing mode.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Tree view whose check marks render as on/off switches (checkbox columns hidden).
/// Toggling works by clicking the switch; space toggles the selected node.
/// </summary>
public class RockToggleTree : TreeView
{
    public RockToggleTree()
    {
        // OwnerDrawText passes OnDrawNode the node's label bounds, so the switch is drawn at the
        // start of that area.
        DrawMode = TreeViewDrawMode.OwnerDrawText;
        CheckBoxes = false;
        ItemHeight = 40;
        HideSelection = false;
    }

    protected override void OnDrawNode(DrawTreeNodeEventArgs e)
    {
        if (e.Node is null)
            return;

        var graphics = e.Graphics;
        var bounds = e.Bounds;
        var selected = (e.State & TreeNodeStates.Selected) != 0;

        // The row fill runs from the label to the client's right edge, wider than the label
        // bounds.
        var rowBounds = new Rectangle(bounds.Left, bounds.Top, Math.Max(0, ClientSize.Width - bounds.Left), bounds.Height);
        using (var row = new SolidBrush(selected ? Color.FromArgb(219, 234, 254) : BackColor))
            graphics.FillRectangle(row, rowBounds);

        // Track height is the row height minus 10, clamped to 16 through 28; a 40-pixel row gives
        // a 56×28 track with a top offset of 6.
        var trackH = Math.Max(16, Math.Min(28, bounds.Height - 10));
        var trackW = trackH * 2;
        var track = new Rectangle(bounds.Left + 2, bounds.Top + Math.Max(0, (bounds.Height - trackH) / 2), trackW, trackH);
        PaintSwitch(graphics, track, e.Node.Checked, Enabled);

        // Text begins 8 pixels past the track and stops 12 pixels before the client's right edge.
        var textBounds = new Rectangle(track.Right + 8, bounds.Top, Math.Max(0, ClientSize.Width - track.Right - 12), bounds.Height);
        var textColor = Enabled ? ForeColor : RockTheme.LabelDisabled;
        TextRenderer.DrawText(graphics, e.Node.Text, Font, textBounds, textColor,
            TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix |
            TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        var node = NodeAt(e.Location);
        // Only presses inside the switch area toggle; any other press goes to the base handler.
        if (node is not null && SwitchBounds(node).Contains(e.Location))
        {
            // The Checked setter raises BeforeCheck and AfterCheck itself, and skips the change
            // when BeforeCheck cancels it.
            node.Checked = !node.Checked;
            // Selecting the node makes a later Space act on the same node.
            SelectedNode = node;
            Invalidate();
            return;
        }

        base.OnMouseDown(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Space && SelectedNode is not null)
        {
            // As with a click, the Checked setter raises BeforeCheck and AfterCheck itself.
            SelectedNode.Checked = !SelectedNode.Checked;
            Invalidate();
            e.Handled = true;
            // SuppressKeyPress keeps the space from also reaching the tree's own key handling.
            e.SuppressKeyPress = true;
            return;
        }

        base.OnKeyDown(e);
    }

    private TreeNode? NodeAt(Point location)
    {
        var node = GetNodeAt(location);
        if (node is not null)
            return node;

        // GetNodeAt can miss the padded switch row; resolve by vertical band instead.
        for (var visible = TopNode; visible is not null; visible = visible.NextVisibleNode)
        {
            // Takes the first visible node, starting from TopNode, whose row band contains the Y
            // and whose left edge is at or left of the X.
            if (location.Y >= visible.Bounds.Top && location.Y < visible.Bounds.Bottom &&
                location.X >= visible.Bounds.Left)
            {
                return visible;
            }
        }

        return null;
    }

    private Rectangle SwitchBounds(TreeNode node)
    {
        var bounds = node.Bounds;
        var trackH = Math.Max(16, Math.Min(28, bounds.Height - 10));
        var trackW = trackH * 2;
        // Hit area starts at the label's left edge and spans the track width plus 8 at full row
        // height: 56 + 8 = 64 for a 40-pixel row, covering the track drawn at left + 2.
        return new Rectangle(bounds.Left, bounds.Top, trackW + 8, bounds.Height);
    }

    private static void PaintSwitch(Graphics graphics, Rectangle track, bool on, bool enabled)
    {
        // Saves the caller's smoothing mode so it can be restored after drawing.
        var previous = graphics.SmoothingMode;
        graphics.SmoothingMode = SmoothingMode.AntiAlias;

        var fill = !enabled ? RockTheme.LabelDisabled : on ? RockTheme.Primary : Color.FromArgb(203, 213, 225);
        RockPaint.FillRounded(graphics, track, track.Height / 2, fill, Color.Transparent, 0);

        // Thumb is the track height minus 8, at least 8, placed 4 pixels in from the end: a 28
        // track gives a 20 thumb, at right - 24 when on.
        var diameter = Math.Max(8, track.Height - 8);
        var thumbX = on ? track.Right - diameter - 4 : track.Left + 4;
        var thumbY = track.Top + (track.Height - diameter) / 2;
        RockPaint.FillRounded(graphics, new Rectangle(thumbX, thumbY, diameter, diameter),
            diameter / 2, Color.White, Color.Transparent, 0);

        graphics.SmoothingMode = previous;
    }
}
