using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// A text box that stays readable when it is disabled.
///
/// <para>
/// A disabled <see cref="TextBox"/> is drawn by the OS in pale gray, which is hard to read.
/// This one paints its own black-on-white face while disabled.
/// </para>
/// </summary>
public sealed class ContrastTextBox : TextBox
{
    public ContrastTextBox()
    {
        // The same colours the disabled paint below uses.
        ForeColor = Color.Black;
        BackColor = Color.White;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);

        // Own the whole of paint while disabled, double-buffered.
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, !Enabled);
        if (IsHandleCreated)
        {
            // UpdateStyles needs a window handle. Before the handle exists, the styles take effect
            // when it is created.
            UpdateStyles();
        }

        Invalidate();
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);

        if (!Enabled)
        {
            // While disabled, a text change must repaint the custom face.
            Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        if (Enabled)
        {
            base.OnPaint(e);
            return;
        }

        Color face = Color.White;
        Color ink = Color.Black;
        Color border = Color.FromArgb(30, 41, 59);

        e.Graphics.Clear(face);

        // One line, vertically centred, six pixels in from each side.
        var area = new Rectangle(6, 0, Math.Max(0, ClientSize.Width - 12), ClientSize.Height);
        TextRenderer.DrawText(e.Graphics, Text, Font, area, ink, face,
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
            | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);

        // A one-pixel border over the whole client area, drawn last so the text cannot cover it.
        ControlPaint.DrawBorder(e.Graphics, ClientRectangle, border, ButtonBorderStyle.Solid);
    }
}
