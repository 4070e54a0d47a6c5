/*
 * Creates the suggest pill button, places it next to the parent's control named ButtonBlockouts
 * when that control exists, wires the caller's click handler, adds the button to the parent and
 * attaches a tooltip.
 */
namespace PrineZo.Forms;

using PrineZo.UI;
using System.Drawing;
using System.Windows.Forms;

public static class RotationSuggestButton
{
    public static void Place(Control parent, EventHandler click)
    {
        RockPillButton suggest = new()
        {
            Name = "ButtonSuggest",
            Text = Strings.Get("Rotation_Suggest"),
            Font = new Font("Segoe UI Semibold", 15F),
            CenterText = true,
            ForeColor = Color.White,
            Location = new Point(320, 420),
            Size = new Size(220, 48),
        };
        suggest.SetChromeFace(Color.FromArgb(29, 78, 216));
        // Without ButtonBlockouts, the fixed design location and size stay. With it, the button
        // sits 12 pixels to its right, aligned to its top, and is at least 44 pixels tall.
        Control? anchor = parent.Controls["ButtonBlockouts"];
        if (anchor != null)
        {
            suggest.Location = new Point(anchor.Right + 12, anchor.Top);
            suggest.Size = new Size(220, Math.Max(44, anchor.Height));
        }

        suggest.Click += click;
        parent.Controls.Add(suggest);
        LorleVelToolTips.Set(suggest, "Rotation_Suggest_ToolTip", false);
    }
}
