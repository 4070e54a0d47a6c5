/*
 * Shows a fixed-size window with two card buttons: one opens the worship planner and the other
 * opens the media library. ShowChooser keeps a single instance in a static field, builds a new one
 * only after the previous one has been disposed, and shows it owned in front of the owner. The
 * constructor lays out a header, a prompt, the two cards and a footer with help and close buttons.
 */
namespace PrineZo;

/// <summary>
/// The question the "choose media" button asks: open the service planner
/// or the media library?
/// </summary>
public sealed class FormWorshipMediaChooser : Form
{
    /// <summary>
    /// Shared instance, so repeated requests bring back one window instead of opening more.
    /// </summary>
    private static FormWorshipMediaChooser? _open;

    /// <summary>Opens the chooser as an owned, dialog-like window.</summary>
    public static void ShowChooser(Form? owner)
    {
        // A closed chooser has been disposed, so a fresh one is built in its place.
        if (_open is null || _open.IsDisposed)
            _open = new FormWorshipMediaChooser();
        OwnedDialog.ShowOwnedInFront(owner, _open);
    }

    /// <summary>Builds the two options the button offers.</summary>
    public FormWorshipMediaChooser()
    {
        Text = Strings.Get("WorshipMedia_Title");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(900, 420);
        BackColor = PrineZo.UI.RockTheme.Page;
        StartPosition = FormStartPosition.CenterParent;

        Panel titleBar = new()
        {
            Dock = DockStyle.Top,
            Height = 64,
            BackColor = PrineZo.UI.RockTheme.Header
        };
        titleBar.Controls.Add(new Label
        {
            Text = Strings.Get("WorshipMedia_Title"),
            ForeColor = Color.White,
            Font = new Font("Segoe UI Semibold", 18f),
            AutoSize = true,
            Location = new Point(24, 16)
        });
        Controls.Add(titleBar);

        PrineZo.UI.RockBottomBar bottom = new()
        {
            Dock = DockStyle.Bottom,
            Height = 72
        };
        // Help opens the general help window with this chooser's title and help text.
        PrineZo.UI.RockPillButton help = WorshipChrome.Help((_, _) =>
            PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Get("WorshipMedia_Title"), Strings.Get("WorshipMedia_Help"), "Media Library"));
        PrineZo.UI.RockPillButton close = WorshipChrome.Close((_, _) => Close());
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);
        Controls.Add(bottom);
        // Footer buttons are measured after the real fonts are in hand.
        Load += (_, _) => WorshipChrome.Place(bottom, help, close);

        // Placed at a fixed position above the cards; the window size is fixed, so it does not
        // move.
        Controls.Add(new Label
        {
            Name = "LabelWorshipMediaPrompt",
            Text = Strings.Get("WorshipMedia_Prompt"),
            Font = new Font("Segoe UI", 14f),
            ForeColor = Color.Black,
            AutoSize = true,
            Location = new Point(280, 88)
        });

        // Cards sit at x 48 and x 480: with 360 pixel widths the first ends at 408, leaving a 72
        // pixel gap, and the second ends at 840, leaving 60 pixels in the 900 wide client area.
        PrineZo.UI.RockCardButton planner = Choice(
            "ButtonOpenWorshipPlanner",
            Strings.Get("WorshipMedia_Planner"),
            Strings.Get("WorshipMedia_PlannerDetail"),
            "WorshipMedia_Planner_ToolTip",
            PrineZo.Properties.Resources.LucideCalendar,
            48,
            (_, _) => FormWorshipPlanner.ShowPlanner(this));
        PrineZo.UI.RockCardButton library = Choice(
            "ButtonOpenMediaLibrary",
            Strings.Get("WorshipMedia_Library"),
            Strings.Get("WorshipMedia_LibraryDetail"),
            "WorshipMedia_Library_ToolTip",
            PrineZo.Properties.Resources.LucideBookOpen,
            480,
            async (_, _) => await MediaLibraryOpen.ShowAsync(this));
        Controls.Add(planner);
        Controls.Add(library);
        // Escape triggers the close button.
        CancelButton = close;
    }

    /// <summary>Builds one of the two main card buttons, so they cannot drift apart.</summary>
    private static PrineZo.UI.RockCardButton Choice(string name, string title, string detail, string tip, Image icon, int left, EventHandler click)
    {
        // Both cards share the accent colour, top position, size and font here, and differ only in
        // text, icon and left edge.
        PrineZo.UI.RockCardButton button = new()
        {
            Name = name,
            Text = title,
            Subtitle = detail,
            Icon = icon,
            AccentColor = Color.FromArgb(29, 78, 216),
            Location = new Point(left, 140),
            Size = new Size(360, 180),
            Font = new Font("Segoe UI Semibold", 16f)
        };
        PrineZo.UI.LorleVelToolTips.Set(button, tip);
        button.Click += click;
        return button;
    }
}
