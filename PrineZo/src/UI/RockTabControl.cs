/*
 * Owner-draws a TabControl with fixed 168×48 headers along the top, a card-colored panel behind
 * the pages, and each header filled according to whether it is selected, hovered or idle. Mouse
 * movement records the header under the pointer in _hoverIndex and repaints only when that index
 * changes; a selection change also forces a repaint. OnPaint fills the background and panel, then
 * draws every unselected header, then the selected one last. DrawTab fits each caption through
 * DrawFittingCaption, which tries one line, then wrapped lines, then smaller font sizes, and
 * finally an ellipsis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>Tab bar with flat cards and a blue underline under the selected tab.</summary>
[ToolboxItem(true)]
public class RockTabControl : TabControl
{
    /// <summary>
    /// -1 means no header is under the pointer; DrawTab compares it with real indexes, so -1
    /// highlights nothing.
    /// </summary>
    private int _hoverIndex = -1;

    public RockTabControl()
    {
        // UserPaint with AllPaintingInWmPaint sends all drawing through OnPaintBackground and
        // OnPaint, and double buffering keeps hover repaints from flickering.
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        DrawMode = TabDrawMode.OwnerDrawFixed;
        // Fixed size mode gives every header the ItemSize width whatever its caption length, which
        // is why captions have to be fitted into the header.
        SizeMode = TabSizeMode.Fixed;
        Alignment = TabAlignment.Top;
        ItemSize = new Size(168, 48);
        Padding = new Point(12, 6);
        Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point);
        BackColor = RockTheme.Page;
        ForeColor = RockTheme.Label;
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
        base.OnControlAdded(e);
        // Pages added at any time take the card colors; turning off UseVisualStyleBackColor lets
        // the assigned BackColor show.
        if (e.Control is TabPage page)
        {
            page.UseVisualStyleBackColor = false;
            page.BackColor = RockTheme.Card;
            page.ForeColor = RockTheme.Label;
        }
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        base.OnSelectedIndexChanged(e);
        Invalidate();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        // HitIndex returns -1 outside every header, so moving into the page area clears the hover.
        var index = HitIndex(e.Location);
        // An unchanged index returns early, so moving within one header causes no repaint.
        if (index == _hoverIndex)
            return;
        _hoverIndex = index;
        Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (_hoverIndex < 0)
            return;
        _hoverIndex = -1;
        Invalidate();
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
        using var page = new SolidBrush(RockTheme.Page);
        pevent.Graphics.FillRectangle(page, ClientRectangle);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var graphics = e.Graphics;
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        using (var page = new SolidBrush(RockTheme.Page))
            graphics.FillRectangle(page, ClientRectangle);

        if (TabCount > 0)
        {
            // DisplayRectangle is the page area below the headers; inflating it by 1 puts the card
            // border just outside the page so the page does not cover it.
            var panel = DisplayRectangle;
            panel.Inflate(1, 1);
            using (var cardFill = new SolidBrush(RockTheme.Card))
            using (var cardBorder = new Pen(RockTheme.CardBorder))
            {
                graphics.FillRectangle(cardFill, panel);
                graphics.DrawRectangle(cardBorder, panel);
            }
        }

        for (var index = 0; index < TabCount; index++)
        {
            if (index == SelectedIndex)
                continue;
            DrawTab(graphics, index);
        }

        // SelectedIndex is -1 when nothing is selected. The selected header is drawn last so its
        // extra height lies over anything drawn before it.
        if (SelectedIndex >= 0 && SelectedIndex < TabCount)
            DrawTab(graphics, SelectedIndex);
    }

    private void DrawTab(Graphics graphics, int index)
    {
        var tab = GetTabRect(index);
        // Headers with almost no area are skipped instead of being drawn with negative insets.
        if (tab.Width < 4 || tab.Height < 4)
            return;

        var selected = index == SelectedIndex;
        var hover = index == _hoverIndex && !selected;

        // The selected header reaches 2 pixels further down than the others.
        if (selected)
            tab.Height += 2;

        // The chip is 12 pixels taller than the clip rectangle, so the lower 12 pixels of the
        // shape FillRounded draws, including any bottom corners and bottom border, are cut off and
        // only its top part shows.
        var chip = tab;
        chip.Height += 12;

        var container = selected ? RockTheme.Card : hover ? RockTheme.CardHover : RockTheme.Page;
        graphics.SetClip(tab);
        RockPaint.FillRounded(graphics, chip, 10, container, RockTheme.CardBorder, 1);
        graphics.ResetClip();

        // Null text becomes empty, and DrawFittingCaption returns at once on empty text.
        var caption = TabPages[index].Text ?? string.Empty;
        var captionColor = selected ? RockTheme.Icon : RockTheme.Label;
        DrawFittingCaption(graphics, caption, Font, tab, captionColor);

        if (!selected)
            return;

        // A 3-pixel primary line, 3 pixels above the header bottom and inset 16 on each side; for
        // a 168-wide header at x 0 it runs from 16 to 152.
        var indicatorY = tab.Bottom - 3;
        using var indicator = new Pen(RockTheme.Primary, 3F);
        graphics.DrawLine(indicator, tab.Left + 16, indicatorY, tab.Right - 16, indicatorY);
    }

    /// <summary>
    /// Linear scan over header rectangles; returns the first index containing the point, or -1.
    /// </summary>
    private int HitIndex(Point location)
    {
        for (var index = 0; index < TabCount; index++)
        {
            if (GetTabRect(index).Contains(location))
                return index;
        }

        return -1;
    }

    /// <summary>
    /// Fits a tab caption into its own strip: on one line if it fits, else on two lines,
    /// else with a smaller font down to 9, and finally shortened with an ellipsis.
    /// </summary>
    private static void DrawFittingCaption(Graphics graphics, string caption, Font font,
        Rectangle tab, Color color)
    {
        if (caption.Length == 0)
            return;

        // An 8×4 inset gives the caption a margin, so a 168×48 header yields a 152×40 box; if the
        // header is too small for the inset, the full header is used.
        var box = tab;
        box.Inflate(-8, -4);
        if (box.Width <= 0 || box.Height <= 0)
            box = tab;

        // An unbounded single-line measurement gives the caption's natural one-line width.
        var measureFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine;
        var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter |
                    TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

        var fontSize = font.Size;
        // Holds a font this method creates only after shrinking; the caller's font is never
        // disposed here.
        Font? scaled = null;
        try
        {
            while (true)
            {
                var currentFont = scaled ?? font;
                var single = TextRenderer.MeasureText(graphics, caption, currentFont,
                    new Size(int.MaxValue, int.MaxValue), measureFlags);
                if (single.Width <= box.Width)
                {
                    TextRenderer.DrawText(graphics, caption, currentFont, box, color,
                        flags | TextFormatFlags.SingleLine);
                    return;
                }

                // Wrapping is tried only when the box can hold two lines of the current font.
                if (box.Height >= currentFont.Height * 2)
                {
                    var wrapFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.WordBreak;
                    // Keeps the measuring width at least 1.
                    var width = Math.Max(1, box.Width);
                    var wrapped = TextRenderer.MeasureText(graphics, caption, currentFont,
                        new Size(width, int.MaxValue), wrapFlags);
                    if (wrapped.Height <= box.Height)
                    {
                        TextRenderer.DrawText(graphics, caption, currentFont, box, color,
                            flags | TextFormatFlags.WordBreak);
                        return;
                    }
                }

                // At 9 points shrinking stops: the caption is drawn on one line and EndEllipsis
                // cuts its end.
                if (fontSize <= 9F)
                {
                    TextRenderer.DrawText(graphics, caption, currentFont, box, color,
                        flags | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
                    return;
                }

                // Each pass shrinks by half a point, clamped at 9; for the 14-point constructor
                // font the sizes go 13.5, 13, … 9, so at most 10 fonts are created before the
                // 9-point branch ends the loop.
                var reducedSize = Math.Max(9F, fontSize - 0.5F);
                // The previous shrunken font is released before being replaced, so only one exists
                // at a time.
                scaled?.Dispose();
                scaled = new Font(font.FontFamily, reducedSize, font.Style, GraphicsUnit.Point);
                fontSize = reducedSize;
            }
        }
        finally
        {
            // Releases the last shrunken font on every return path.
            scaled?.Dispose();
        }
    }
}
