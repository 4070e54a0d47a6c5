namespace PrineZo.Forms;

using PrineZo.UI;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Gives the lists we host on a tile an explicit colour, so they do not
/// depend on what they inherit from the surrounding panel.
/// </summary>
public static class HostedListContrast
{
    /// <summary>Colours only.</summary>
    public static void Apply(ListBox list)
    {
        // The list text uses the theme label colour on a fixed white background, whatever the
        // parent panel's colours are.
        list.ForeColor = RockTheme.Label;
        list.BackColor = Color.White;
    }
}
