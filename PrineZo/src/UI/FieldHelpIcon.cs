/*
 * A flat, borderless button that paints its own help glyph: a ring with a dot above a short
 * vertical bar, in the theme icon colour, or the disabled label colour when the button is
 * disabled.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrineZo.UI
{
    public sealed class FieldHelpIcon : Button
    {
        public FieldHelpIcon()
        {
            // UserPaint hands all drawing to OnPaint, and ResizeRedraw repaints on every resize,
            // so the glyph, whose sizes come from Width and Height, is redrawn to fit.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            FlatStyle = FlatStyle.Flat;
            Text = string.Empty;
            Cursor = Cursors.Hand;
            TabStop = true;
            UseVisualStyleBackColor = false;
            FlatAppearance.BorderSize = 0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            // A BackColor with any transparency is not used; the theme card colour fills the
            // client area instead, so the glyph is drawn on an opaque background.
            Color backdrop = BackColor.A == 255 ? BackColor : RockTheme.Card;
            using (SolidBrush brush = new SolidBrush(backdrop))
                graphics.FillRectangle(brush, ClientRectangle);

            // Below 8 pixels in either direction, only the background is painted.
            if (Width < 8 || Height < 8)
                return;

            Color icon = Enabled ? RockTheme.Icon : RockTheme.LabelDisabled;
            // Stroke width is a tenth of the shorter side, at least 1.25; for example, 24x24 gives
            // 2.4, an inset of 2.9 and a ring 17.2 wide.
            float pen = System.Math.Max(1.25f, System.Math.Min(Width, Height) / 10f);
            float inset = pen + 0.5f;
            RectangleF circle = new RectangleF(inset, inset, Width - inset * 2f - 1f, Height - inset * 2f - 1f);
            using (Pen stroke = new Pen(icon, pen))
            using (SolidBrush fill = new SolidBrush(icon))
            {
                graphics.DrawEllipse(stroke, circle);

                float centerX = Width / 2f;
                // Dot and bar widths follow Width, but their vertical positions and the bar length
                // follow Height.
                float dotSize = System.Math.Max(2f, Width * 0.16f);
                graphics.FillEllipse(fill, centerX - dotSize / 2f, Height * 0.26f, dotSize, dotSize);

                float barWidth = System.Math.Max(1.6f, Width * 0.12f);
                graphics.FillRectangle(fill, centerX - barWidth / 2f, Height * 0.48f, barWidth, Height * 0.26f);
            }
        }
    }
}
