/*
 * A bordered strip docked at the top of a form marks each window while a test run is active. It
 * holds a large title label, a smaller detail label and a thin black bottom edge. WatchOpenForms
 * hooks Application.Idle, and each idle pass copies the open-form list and calls Attach on every
 * form. Attach adds at most one banner per form and does nothing for a null or disposed form, or
 * when no run is active unless force is set.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo;

// Shown on every visible window while lorlevel_test_run is the only database in
// use. Someone who looks in on the church PC must not mistake the sample for
// saved church records.
public sealed class TestModeBanner : Panel
{
    public TestModeBanner()
    {
        Name = "PanelTestMode";
        Dock = DockStyle.Top;
        Height = 88;
        BackColor = Color.FromArgb(0xFF, 0xD6, 0x00);
        ForeColor = Color.Black;

        // The labels copy the banner's BackColor so they blend into it. Their fixed heights stack
        // them: the title runs from 8 to 44 and the detail from 44 to 76, which leaves an 8-pixel
        // gap above the 4-pixel edge at 84 to 88.
        var title = new Label
        {
            Name = "LabelTestMode",
            Text = Strings.Get("TestMode_Banner"),
            Font = new Font("Segoe UI Semibold", 22f),
            ForeColor = Color.Black,
            BackColor = BackColor,
            AutoSize = false,
            AutoEllipsis = false,
            Location = new Point(16, 8),
            Size = new Size(640, 36),
            TextAlign = ContentAlignment.MiddleLeft,
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
        };

        var detail = new Label
        {
            Name = "LabelTestModeDetail",
            Text = Strings.Get("TestMode_BannerDetail"),
            Font = new Font("Segoe UI", 14f),
            ForeColor = Color.Black,
            BackColor = BackColor,
            AutoSize = false,
            AutoEllipsis = false,
            Location = new Point(16, 44),
            Size = new Size(640, 32),
            TextAlign = ContentAlignment.MiddleLeft,
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
        };

        var edge = new Panel
        {
            Name = "PanelTestModeEdge",
            Dock = DockStyle.Bottom,
            Height = 4,
            BackColor = Color.Black
        };

        Controls.Add(edge);
        Controls.Add(title);
        Controls.Add(detail);

        // Both labels sit inside this banner, so Fit follows the banner's own width. It also runs
        // once now, before any resize has happened.
        Resize += (_, _) => Fit(title, detail);
        Fit(title, detail);
    }

    public static void Attach(Form? form, bool force = false)
    {
        if (form == null || form.IsDisposed)
        {
            return;
        }
        if (!force && !TestRun.IsActive)
        {
            return;
        }
        // Only direct children are checked, so repeated calls from every idle pass leave a single
        // banner.
        if (form.Controls.OfType<TestModeBanner>().Any())
        {
            return;
        }

        var banner = new TestModeBanner();
        form.Controls.Add(banner);
        // Index 0 is the front of the form's z-order, so other controls cannot cover the banner.
        form.Controls.SetChildIndex(banner, 0);
    }

    // Every form the user can see, around the whole running copy. Forms that are
    // already open when this starts are covered in the same pass.
    public static void WatchOpenForms()
    {
        // Removing the handler first means that calling this more than once still leaves exactly
        // one handler.
        Application.Idle -= OnIdle;
        Application.Idle += OnIdle;
    }

    private static void OnIdle(object? sender, EventArgs e)
    {
        if (!TestRun.IsActive)
        {
            return;
        }

        // The count is read once. If a form closes while the list is being copied, the indexer
        // throws and this pass gives up, and the next idle pass tries again.
        var count = Application.OpenForms.Count;
        var forms = new Form?[count];
        for (var i = 0; i < count; i++)
        {
            try
            {
                forms[i] = Application.OpenForms[i];
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
        }

        foreach (var form in forms)
        {
            Attach(form);
        }
    }

    private static void Fit(Label title, Label detail)
    {
        const int margin = 16;
        const int floor = 200;
        // A banner 800 wide gives 768-wide labels. A banner 150 wide would give 86, which the 200
        // floor raises to 200. The 640 fallback applies only to an unparented label.
        var width = Math.Max(floor, (title.Parent?.ClientSize.Width ?? 640) - margin * 2);
        title.Width = width;
        detail.Width = width;
    }
}
