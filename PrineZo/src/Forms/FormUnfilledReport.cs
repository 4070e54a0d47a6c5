/*
 * Shows a fixed-size dialog listing unfilled team positions found by UnfilledDatabase for a chosen
 * number of weeks from today. The constructor builds and places every control, then calls
 * LoadReport once so the list is filled when the dialog opens. The Refresh button calls LoadReport
 * again with the current week count. LoadReport has three outcomes: sorted rows in the list, an
 * empty-state label over the list, or a database message in the status line.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

public sealed class FormUnfilledReport : Form
{
    private static readonly Color Ink = Color.FromArgb(17, 17, 17);
    private static readonly Color ViewBlue = Color.FromArgb(29, 78, 216);
    private readonly NumericUpDown _weeks = new();
    private readonly ListView _list = new();
    private readonly Label _empty = new();
    private readonly Label _status = new();

    public FormUnfilledReport()
    {
        Text = Strings.Get("Unfilled_Title");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(960, 640);
        BackColor = Color.White;
        ForeColor = Ink;
        Font = new Font("Segoe UI", 14f);

        var labelWeeks = new Label
        {
            Name = "LabelUnfilledWeeks",
            Text = Strings.Get("Unfilled_Weeks"),
            Font = new Font("Segoe UI Semibold", 14f),
            ForeColor = Ink,
            BackColor = Color.White,
            Location = new Point(24, 20),
            Size = new Size(180, 32)
        };
        _weeks.Name = "NumericWeeks";
        _weeks.Font = new Font("Segoe UI", 14f);
        _weeks.ForeColor = Ink;
        _weeks.Location = new Point(210, 16);
        _weeks.Size = new Size(100, 32);
        // The spinner allows 1 to 16 weeks and starts at 4, and LoadReport still passes the value
        // through UnfilledRules.ClampWeeks.
        _weeks.Minimum = 1;
        _weeks.Maximum = 16;
        _weeks.Value = 4;
        var buttonRefresh = new RockPillButton
        {
            Name = "ButtonUnfilledRefresh",
            Text = Strings.Get("Unfilled_Refresh"),
            Font = new Font("Segoe UI Semibold", 15f),
            CenterText = true,
            ForeColor = Color.White,
            Location = new Point(330, 12),
            Size = new Size(180, 44)
        };
        buttonRefresh.SetChromeFace(ViewBlue);
        // Changing the spinner does not reload on its own; the report is only fetched again when
        // Refresh is clicked.
        buttonRefresh.Click += (_, _) => LoadReport();

        _list.Name = "ListUnfilled";
        _list.View = View.Details;
        _list.FullRowSelect = true;
        _list.GridLines = true;
        _list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        _list.Font = new Font("Segoe UI", 14f);
        _list.ForeColor = Ink;
        _list.BackColor = Color.White;
        _list.Location = new Point(24, 72);
        _list.Size = new Size(912, 480);
        _list.Columns.Add(Strings.Get("Unfilled_Date"), 180);
        _list.Columns.Add(Strings.Get("Unfilled_Team"), 320);
        _list.Columns.Add(Strings.Get("Unfilled_Position"), 380);

        _empty.Name = "LabelUnfilledEmpty";
        _empty.Text = Strings.Get("Unfilled_Empty");
        _empty.Font = new Font("Segoe UI", 14f);
        _empty.ForeColor = Ink;
        _empty.BackColor = Color.White;
        _empty.Location = new Point(36, 120);
        _empty.Size = new Size(860, 64);
        // This label sits inside the list's bounds and starts hidden; LoadReport decides when it
        // shows.
        _empty.Visible = false;

        _status.Name = "LabelUnfilledStatus";
        _status.Font = new Font("Segoe UI", 12f);
        _status.ForeColor = Ink;
        _status.BackColor = Color.White;
        _status.Location = new Point(24, 564);
        _status.Size = new Size(620, 48);

        var buttonClose = new RockPillButton
        {
            Name = "ButtonUnfilledClose",
            Text = Strings.Get("Unfilled_Close"),
            Font = new Font("Segoe UI Semibold", 15f),
            CenterText = true,
            ForeColor = Color.White,
            Location = new Point(756, 568),
            Size = new Size(180, 44)
        };
        buttonClose.SetChromeFace(ViewBlue);
        buttonClose.Click += (_, _) => Close();

        Controls.Add(labelWeeks);
        Controls.Add(_weeks);
        Controls.Add(buttonRefresh);
        Controls.Add(_list);
        Controls.Add(_empty);
        Controls.Add(_status);
        Controls.Add(buttonClose);
        // Enter runs Refresh and Esc closes the dialog.
        AcceptButton = buttonRefresh;
        CancelButton = buttonClose;
        LorleVelToolTips.Set(_weeks, "Unfilled_Weeks_ToolTip");
        LorleVelToolTips.Set(_list, "Unfilled_List_ToolTip");
        LorleVelToolTips.Set(buttonRefresh, "Unfilled_Refresh_ToolTip");
        LorleVelToolTips.Set(buttonClose, "Unfilled_Close_ToolTip");

        // The first load uses the default of 4 weeks.
        LoadReport();
    }

    private void LoadReport()
    {
        var weeks = UnfilledRules.ClampWeeks((int)_weeks.Value);
        var fetched = UnfilledDatabase.Instance.Report(DateTime.Today, weeks);
        // Rows are cleared before the null check, so a failed fetch never leaves the previous
        // report on screen.
        _list.Items.Clear();
        // A null result is handled as a database problem, not as an empty report: the empty label
        // is hidden so it cannot suggest there are no gaps.
        if (fetched is null)
        {
            _empty.Visible = false;
            _status.Text = Strings.Get("Unfilled_Database");
            return;
        }

        _status.Text = string.Empty;
        // Rows sort by date, then by team name, then by position, with names compared
        // case-insensitively in the current culture; for example, teams "alpha" and "Beta" on the
        // same date list "alpha" first.
        var report = fetched
            .OrderBy(gap => gap.Date)
            .ThenBy(gap => gap.TeamName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(gap => gap.Position, StringComparer.CurrentCultureIgnoreCase);
        foreach (var gap in report)
        {
            // An empty position string is shown with the localized whole-team text instead of a
            // blank cell.
            var position = gap.Position.Length == 0 ? Strings.Get("Unfilled_WholeTeam") : gap.Position;
            // The date uses the current culture's short date pattern.
            var row = new ListViewItem(gap.Date.ToString("d", System.Globalization.CultureInfo.CurrentCulture));
            row.SubItems.Add(gap.TeamName);
            row.SubItems.Add(position);
            row.ForeColor = Ink;
            _list.Items.Add(row);
        }

        // The empty label shows only when the fetch succeeded but gave no rows, and BringToFront
        // keeps it drawn above the overlapping list.
        _empty.Visible = _list.Items.Count == 0;
        _empty.BringToFront();
    }
}
