/*
 * Panel that fills its whole client area with its BackColor, which starts as the theme header
 * color, at 64 pixels tall and undocked.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Dedicated bottom bar, painted in the theme's header color.
/// </summary>
[ToolboxItem(true)]
public class RockBottomBar : Panel
{
    public RockBottomBar()
    {
        // With these styles all drawing goes through OnPaint, and resizing redraws the full bar.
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
        using var bg = new SolidBrush(BackColor);
        e.Graphics.FillRectangle(bg, ClientRectangle);
    }
}
