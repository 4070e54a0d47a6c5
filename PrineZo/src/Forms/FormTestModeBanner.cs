/*
 * Builds a resizable window whose whole client area is one large label on the page colour, then
 * passes the finished form to TestModeBanner.Attach with force set. OpenForScreenCheck only
 * constructs it.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

public sealed class FormTestModeBanner : Form
{
    public FormTestModeBanner()
    {
        Name = "FormTestModeBanner";
        Text = Strings.Get("TestMode_BannerTitle");
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.Sizable;
        BackColor = RockTheme.Page;
        ForeColor = Color.Black;
        Font = new Font("Segoe UI", 12f);
        AutoScaleMode = AutoScaleMode.Dpi;
        // Sizes below are at 96 DPI and scale with the screen; at 144 DPI the 1400 by 280 client
        // becomes 2100 by 420.
        AutoScaleDimensions = new SizeF(96f, 96f);
        ClientSize = new Size(1400, 280);
        MinimumSize = new Size(960, 240);

        Label labelPage = new Label
        {
            Name = "LabelTestModePage",
            Dock = DockStyle.Fill,
            Text = Strings.Get("TestMode_BannerPage"),
            Font = new Font("Segoe UI", 16f),
            ForeColor = Color.Black,
            BackColor = RockTheme.Page,
            TextAlign = ContentAlignment.TopLeft,
            Padding = new Padding(16)
        };
        Controls.Add(labelPage);

        // Runs last, so Attach sees the form with its label already in place.
        TestModeBanner.Attach(this, force: true);
    }

    /// <summary>Opens the banner the way the live system does, for the screen check.</summary>
    public static FormTestModeBanner OpenForScreenCheck()
    {
        // Returned unshown; the caller shows and disposes it.
        return new FormTestModeBanner();
    }
}
