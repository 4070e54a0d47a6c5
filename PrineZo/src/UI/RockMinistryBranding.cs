using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Puts the church's own name and logo in a window's header: the sign-in card and the main
/// menu corner. The logo file is lent to the picture box through a <see cref="RockLogoLease"/>,
/// so the window hands it back when it closes or shows something else there.
/// </summary>
public static class RockMinistryBranding
{
    /// <summary>Where the branding is shown.</summary>
    public enum Place
    {
        /// <summary>The sign-in card: its logo shows only when the church has one.</summary>
        SignIn,
        /// <summary>The main menu corner: it always shows a logo, the default when the church has none.</summary>
        MainMenu
    }

    public static void Apply(Place place, Label nameLabel, PictureBox logoBox, Image fallback, RockLogoLease lease)
    {
        ApplyChurchName(place, nameLabel);
        ApplyLogo(place, logoBox, fallback, lease);
    }

    /// <summary>
    /// The ministry name from the app settings, else the church profile's name.
    /// </summary>
    public static void ApplyChurchName(Place place, Label label)
    {
        if (label == null || label.IsDisposed) return;

        // A church called "Smith & Sons" must not underline the S.
        label.UseMnemonic = false;
        label.Text = ChurchTenantService.Instance.DisplayName;
        label.Visible = label.Text.Length > 0;
    }

    /// <summary>
    /// Lends the church's saved logo to the box, or shows <paramref name="fallback"/> when there
    /// is none or it cannot be read.
    /// </summary>
    public static void ApplyLogo(Place place, PictureBox logoBox, Image fallback, RockLogoLease lease)
    {
        if (logoBox == null || logoBox.IsDisposed || lease == null) return;

        bool own = lease.Lend(logoBox, ChurchTenantService.Instance.PreferredMinistryLogoPath, fallback);
        logoBox.Visible = own || place == Place.MainMenu;
    }
}
