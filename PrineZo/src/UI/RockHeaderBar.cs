using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Navy title band across the top of a window. The brand label, page title and any header
/// buttons are the caller's own child controls; the bar only paints the band under them.
/// </summary>
[ToolboxItem(true)]
public class RockHeaderBar : Panel
{
    public RockHeaderBar()
    {
        // Same painting set-up as RockBottomBar: the bar fills itself on every resize.
        SetStyle(ControlStyles.UserPaint |
                 ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.OptimizedDoubleBuffer |
                 ControlStyles.ResizeRedraw, true);
        DoubleBuffered = true;

        BackColor = RockTheme.Header;
        ForeColor = RockTheme.HeaderText;
        Height = 64;
        Dock = DockStyle.None;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // UserPaint with AllPaintingInWmPaint skips the default erase, so the band is filled
        // here, then a one-pixel darker line marks its lower edge against the page.
        using var bg = new SolidBrush(BackColor);
        e.Graphics.FillRectangle(bg, ClientRectangle);
        if (Height > 1)
        {
            using var edge = new Pen(ControlPaint.Dark(BackColor, 0.1f));
            e.Graphics.DrawLine(edge, 0, Height - 1, Width, Height - 1);
        }

        base.OnPaint(e);
    }
}
