using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>A verse line that fits instead of overfilling. The font shrinks in half-point steps,
/// down to eight points, until the text fits on two lines, and it is then drawn centred. Text that
/// still does not fit at the smallest size is drawn in a two-line slot and shortened with "...".</summary>
[ToolboxItem(true)]
public class RockVerseLabel : Label
{
    // NoPrefix and NoPadding are not defaults for Label and have to be stated on every measure and
    // draw; without NoPrefix an "&" in the text is taken as a mnemonic underline.
    private const TextFormatFlags WrapFlags = TextFormatFlags.Left | TextFormatFlags.Top |
        TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl |
        TextFormatFlags.NoPadding;

    /// <summary>
    /// Every property set here must stay consistent with OnPaint, which draws all text itself and
    /// ignores TextAlign.
    /// </summary>
    public RockVerseLabel()
    {
        // Opaque means Windows paints no background behind this control, so OnPaint must fill the
        // whole client area before drawing text.
        SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        AutoSize = false;
        BackColor = RockTheme.Header;
        ForeColor = RockTheme.HeaderText;
        Font = new Font("Segoe UI", 13F, FontStyle.Italic, GraphicsUnit.Point);
        TextAlign = ContentAlignment.MiddleCenter;
        UseCompatibleTextRendering = false;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The background takes the parent's colour when that is opaque, otherwise the label's own.
        Color fill;
        if (Parent != null && Parent.BackColor.A == byte.MaxValue)
            fill = Parent.BackColor;
        else
            fill = BackColor;
        using (SolidBrush backdrop = new SolidBrush(fill))
            e.Graphics.FillRectangle(backdrop, ClientRectangle);

        // Below 8 pixels in either direction only the background is painted.
        if (string.IsNullOrEmpty(Text) || ClientSize.Width < 8 || ClientSize.Height < 8)
            return;

        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        float size = Font.SizeInPoints;
        bool twoLines = true;
        // The 7.99 bound lets 8 itself be tried despite float rounding. From 13 points the trials
        // are 13, 12.5 … 8, eleven in all.
        for (float candidate = Font.SizeInPoints; candidate >= 7.99f; candidate -= 0.5f)
        {
            using (Font trial = new Font(Font.FontFamily, candidate, Font.Style, GraphicsUnit.Point))
            {
                if (FitsOnTwoLines(trial, ClientSize.Width, ClientSize.Height))
                {
                    size = candidate;
                    twoLines = false;
                    break;
                }

                // Kept on every failed trial, so when nothing fits the last, smallest size tried
                // is the one drawn.
                size = candidate;
            }
        }

        using Font font = new Font(Font.FontFamily, size, Font.Style, GraphicsUnit.Point);
        Rectangle slot = ClientRectangle;
        TextFormatFlags flags = WrapFlags | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
        if (twoLines)
        {
            // The slot is clipped to two line heights so EndEllipsis cuts after the second line.
            // It is centred by hand through top because VerticalCenter is not set here.
            int height = Math.Min(ClientSize.Height, LineHeight(font) * 2);
            int top = Math.Max(0, (ClientSize.Height - height) / 2);
            slot = new Rectangle(0, top, ClientSize.Width, height);
            flags = WrapFlags | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis;
        }

        TextRenderer.DrawText(e.Graphics, Text, font, slot, ForeColor, flags);
    }

    private bool FitsOnTwoLines(Font font, int width, int height)
    {
        int line = LineHeight(font);
        Size measured = TextRenderer.MeasureText(Text, font, new Size(width, int.MaxValue), WrapFlags);
        // The 2-pixel slack absorbs rounding between the "Ag" line height and the wrapped
        // measurement. The text must also fit the client height.
        return measured.Height <= line * 2 + 2 && measured.Height <= height;
    }

    /// <summary>
    /// Never less than 1, so height arithmetic on it never works with a zero line.
    /// </summary>
    private static int LineHeight(Font font)
        => Math.Max(1, TextRenderer.MeasureText("Ag", font, new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Height);
}
