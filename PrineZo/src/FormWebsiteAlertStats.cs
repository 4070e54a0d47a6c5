/*
 * A fixed-size dialog that lists subscriber, delivered and clicked counts per alert topic and
 * edits three alert settings: event reminders on or off, reminder lead hours, and the livestream
 * alert. ShowForCurrentUser checks "Notifications" access before it builds and shows the form. The
 * constructor only lays out controls and wires events. On Load, LoadCounts reads the stored
 * settings and topic stats from ChurchAlertStore into the controls. SaveSettings writes the three
 * control values back to that store. The three setting fields are the only state shared between
 * loading and saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo;

/// <summary>Stats and pause switches for LorleVel website alerts across your churches.</summary>
public sealed class FormWebsiteAlertStats : Form
{
    /// <summary>
    /// The layout coordinates below assume this client area at 96 DPI, and AutoScaleMode.Dpi scales
    /// them on other screens, for example to 1650 wide at 144 DPI.
    /// </summary>
    public const int DesignWidth = 1100;
    public const int DesignHeight = 720;

    /// <summary>
    /// Holds one row per topic, or a single placeholder row when the store reports no topics.
    /// </summary>
    private readonly ListView _list;
    /// <summary>
    /// The true defaults on these toggles are only seen until Load, because LoadCounts overwrites
    /// them with the stored settings.
    /// </summary>
    private readonly RockToggle _reminders;
    /// <summary>
    /// Its range of 1 to 48 must match the clamp in LoadCounts, because setting Value outside
    /// Minimum and Maximum throws.
    /// </summary>
    private readonly NumericUpDown _hours;
    private readonly RockToggle _livestream;

    /// <summary>
    /// When access is denied, the method returns without showing anything. Otherwise the using
    /// block disposes the form once the dialog call returns.
    /// </summary>
    public static void ShowForCurrentUser(IWin32Window? owner)
    {
        if (!UserContext.CanAccess("Notifications")) return;
        using var form = new FormWebsiteAlertStats();
        OwnedDialog.ShowDialogInFront(owner, form);
    }

    public FormWebsiteAlertStats()
    {
        LorleVelToolTips.Attach(this);
        Text = Strings.Get("WebsiteAlertStats_Form_Text");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(DesignWidth, DesignHeight);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12F);

        // The brand label sits at x=20 and the page title at x=280, each with its own width, so
        // the two labels do not overlap in the 1100 px bar.
        var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 72, Name = "RockHeaderBar" };
        header.Controls.Add(HeaderLabel(Strings.Get("WebsiteAlertStats_LabelBrand_Text"), 20, 240, ContentAlignment.MiddleLeft));
        header.Controls.Add(HeaderLabel(Strings.Get("WebsiteAlertStats_PageTitle_Text"), 280, 800, ContentAlignment.MiddleRight));

        var body = new Panel { Name = "PanelBody", Dock = DockStyle.Fill, BackColor = RockTheme.Page, Padding = new Padding(16) };
        // The four columns total 460 + 3 × 180 = 1000 px, which fits inside this 1052 px list
        // without a horizontal scrollbar.
        _list = new ListView
        {
            Name = "ListWebsiteAlertCounts",
            Location = new Point(16, 16),
            Size = new Size(1052, 400),
            View = View.Details,
            FullRowSelect = true,
            GridLines = true,
            HeaderStyle = ColumnHeaderStyle.Nonclickable,
            Font = new Font("Segoe UI", 14F),
        };
        LorleVelToolTips.Set(_list, "WebsiteAlertStats_ListWebsiteAlertCounts_ToolTip");
        _list.Columns.Add(Strings.Get("WebsiteAlertStats_ColumnTopic"), 460);
        _list.Columns.Add(Strings.Get("WebsiteAlertStats_ColumnSubscribers"), 180);
        _list.Columns.Add(Strings.Get("WebsiteAlertStats_ColumnDelivered"), 180);
        _list.Columns.Add(Strings.Get("WebsiteAlertStats_ColumnClicked"), 180);

        var lblRem = new Label
        {
            Name = "LabelReminders",
            Text = Strings.Get("WebsiteAlertStats_Reminders"),
            Location = new Point(16, 436),
            Size = new Size(520, 36),
            ForeColor = RockTheme.Label,
        };
        _reminders = new RockToggle { Name = "ToggleEventReminders", Location = new Point(560, 432), Size = new Size(88, 40), Checked = true };
        LorleVelToolTips.Set(_reminders, "WebsiteAlertStats_ToggleEventReminders_ToolTip");

        var lblHrs = new Label
        {
            Name = "LabelHours",
            Text = Strings.Get("WebsiteAlertStats_Hours"),
            Location = new Point(16, 488),
            Size = new Size(360, 32),
            ForeColor = RockTheme.Label,
        };
        _hours = new NumericUpDown { Name = "NumericReminderHours", Location = new Point(390, 484), Size = new Size(80, 32), Minimum = 1, Maximum = 48, Value = 2 };
        LorleVelToolTips.Set(_hours, "WebsiteAlertStats_NumericReminderHours_ToolTip");

        var lblLive = new Label
        {
            Name = "LabelLivestream",
            Text = Strings.Get("WebsiteAlertStats_Live"),
            Location = new Point(16, 540),
            Size = new Size(700, 36),
            ForeColor = RockTheme.Label,
        };
        _livestream = new RockToggle { Name = "ToggleLivestreamAlert", Location = new Point(730, 536), Size = new Size(88, 40), Checked = true };
        LorleVelToolTips.Set(_livestream, "WebsiteAlertStats_ToggleLivestreamAlert_ToolTip");

        body.Controls.Add(_list);
        body.Controls.Add(lblRem);
        body.Controls.Add(_reminders);
        body.Controls.Add(lblHrs);
        body.Controls.Add(_hours);
        body.Controls.Add(lblLive);
        body.Controls.Add(_livestream);

        var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72, Name = "RockBottomBar" };
        var save = new RockPillButton
        {
            Name = "ButtonSaveAlertSettings",
            Text = Strings.Get("WebsiteAlertStats_Save"),
            CenterText = true,
            IsPrimary = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Location = new Point(16, 12),
            Size = new Size(280, 48),
        };
        LorleVelToolTips.Set(save, "WebsiteAlertStats_ButtonSaveAlertSettings_ToolTip");
        // Saving leaves the dialog open. Only the close button dismisses it.
        save.Click += (_, _) => SaveSettings();

        var help = new RockPillButton
        {
            Name = "ButtonWebsiteAlertHelp",
            Text = Strings.Get("WebsiteAlertStats_Help"),
            CenterText = true,
            IsDanger = true,
            ForeColor = RockTheme.Danger,
            Font = new Font("Segoe UI Semibold", 15F),
            Location = new Point(796, 12),
            Size = new Size(120, 48),
        };
        LorleVelToolTips.Set(help, "WebsiteAlertStats_ButtonWebsiteAlertHelp_ToolTip");
        help.Click += ButtonWebsiteAlertHelp_Click;

        var close = new RockPillButton
        {
            Name = "ButtonWebsiteAlertClose",
            Text = Strings.Get("WebsiteAlertStats_Close"),
            CenterText = true,
            IsLight = true,
            ForeColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 15F),
            Location = new Point(928, 12),
            Size = new Size(160, 48),
        };
        LorleVelToolTips.Set(close, "WebsiteAlertStats_ButtonWebsiteAlertClose_ToolTip");
        close.Click += (_, _) => Close();

        bottom.Controls.Add(save);
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);

        // WinForms docks controls from the highest index down. The header and bottom bar, added
        // after the body, claim the top and bottom edges first, and the Fill body takes the space
        // left between them.
        Controls.Add(body);
        Controls.Add(bottom);
        Controls.Add(header);

        RockMnemonic.Apply(this);
        // Counts load on Load rather than in the constructor, so each newly created dialog reads
        // the store when it is first shown.
        Load += (_, _) => LoadCounts();
    }

    private void ButtonWebsiteAlertHelp_Click(object? sender, EventArgs e)
    {
        OwnedDialog.ShowMessage(this, Strings.Get("WebsiteAlertStats_HelpText"), Strings.Get("WebsiteAlertStats_Form_Text"));
    }

    private void LoadCounts()
    {
        var s = ChurchAlertStore.ReadSettings();
        _reminders.Checked = s.RemindersEnabled;
        // Stored hours outside 1 to 48 would make the NumericUpDown assignment throw. A stored 0
        // shows as 1 and a stored 72 shows as 48, and the clamped value is what a later save
        // writes back.
        var h = Math.Clamp(s.ReminderHours, 1, 48);
        _hours.Value = h;
        _livestream.Checked = s.LivestreamEnabled;
        // Clearing first keeps the list from gaining duplicate rows if this method runs again.
        _list.Items.Clear();
        var stats = ChurchAlertStore.TopicStats();
        // With no stats, the list gets a single row holding the empty-state text and zeros in the
        // three count columns, instead of staying blank.
        if (stats.Count == 0)
        {
            _list.Items.Add(new ListViewItem(new[] { Strings.Get("WebsiteAlertStats_Empty"), "0", "0", "0" }));
            return;
        }

        foreach (var row in stats)
        {
            _list.Items.Add(new ListViewItem(new[]
            {
                row.Topic,
                row.Subscribers.ToString(),
                row.Delivered.ToString(),
                row.Clicked.ToString(),
            }));
        }
    }

    private void SaveSettings()
    {
        // The hours control sets no decimal places, so its value is a whole number from 1 to 48
        // that the int cast keeps unchanged.
        ChurchAlertStore.SaveSettings(_reminders.Checked, (int)_hours.Value, _livestream.Checked);
        OwnedDialog.ShowMessage(this, Strings.Get("WebsiteAlertStats_Saved"), Strings.Get("WebsiteAlertStats_Form_Text"));
    }

    /// <summary>
    /// The right-aligned page title gets an 18 pt font and every other header label gets 16 pt.
    /// Both sit at y=16 with a height of 40 inside the 72 px bar.
    /// </summary>
    private static Label HeaderLabel(string text, int x, int width, ContentAlignment align) => new()
    {
        Text = text,
        Location = new Point(x, 16),
        Size = new Size(width, 40),
        ForeColor = RockTheme.HeaderText,
        BackColor = RockTheme.Header,
        Font = new Font("Segoe UI Semibold", align == ContentAlignment.MiddleRight ? 18F : 16F),
        TextAlign = align,
    };
}
