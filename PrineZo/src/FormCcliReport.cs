/*
 * Shows a dialog that lists song usage for a date range, with counts split into copies, streaming
 * and other, and warns about songs that have no CCLI number. The constructor builds the layout,
 * sets the range to the last three months and fills the grid right away. ShowRows rebuilds the
 * shared _report field, from fixed sample rows or from the planner database, and refreshes the
 * grid and warning label. Both export methods call ShowRows first and then pass that same _report
 * to CcliReportBuilder, so an exported file always reflects the current picker dates. The
 * screenshot entry point uses sample mode and has no access check.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

public class FormCcliReport : Form
{
    /// <summary>
    /// When true, ShowRows uses two hard-coded rows and never touches the database, so the grid and
    /// both exports work without stored plans.
    /// </summary>
    private readonly bool _sample;
    private readonly DateTimePicker _from = new();
    private readonly DateTimePicker _to = new();
    private readonly DataGridView _grid = new();
    private readonly Label _warning = new();
    /// <summary>
    /// Holds the most recently built report. Each ShowRows call replaces it, and the exports read
    /// it right after refreshing it.
    /// </summary>
    private CcliReport _report = new();

    public static void ShowReport(Form owner)
    {
        // If the access check fails, the method returns and no dialog is shown.
        if (!UserContext.RequireAccess("WorshipPlanner")) return;
        using var frm = new FormCcliReport(sample: false);
        OwnedDialog.Show(owner, frm);
    }

    /// <summary>On-screen walkthrough slot.</summary>
    public static void ShowForScreenshot(Form owner)
    {
        using var frm = new FormCcliReport(sample: true);
        OwnedDialog.Show(owner, frm);
    }

    public FormCcliReport(bool sample)
    {
        LorleVelToolTips.Set(_from, "CcliReport_DateFrom_ToolTip");
        LorleVelToolTips.Set(_to, "CcliReport_DateTo_ToolTip");
        LorleVelToolTips.Set(_grid, "CcliReport_GridCcli_ToolTip");
        LorleVelToolTips.Attach(this);
        _sample = sample;
        var title = Strings.Get("Worship_CcliTitle");
        WorshipChrome.Apply(this, title, 1100, 720);
        Controls.Add(WorshipChrome.Header(title, 1100));
        var bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
        var help = WorshipChrome.Help((_, _) => FormGeneralHelp.Show(this, title, Strings.Get("Worship_CcliHelp"), "Media Library"));
        var close = WorshipChrome.Close((_, _) => Close());
        bar.Controls.Add(help);
        bar.Controls.Add(close);
        Controls.Add(bar);
        Load += (_, _) => WorshipChrome.Place(bar, help, close);
        WorshipChrome.Place(bar, help, close);
        var root = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
        Controls.Add(root);
        // The fill panel is added after the header and bottom bar. Bringing it to the front makes
        // it dock last, so it takes only the space left between them instead of lying underneath.
        root.BringToFront();

        root.Controls.Add(new Label { Text = Strings.Get("Worship_From"), Location = new Point(16, 20), AutoSize = true });
        _from.Name = "DateFrom";
        _from.Location = new Point(80, 16);
        _from.Size = new Size(180, 32);
        _from.Format = DateTimePickerFormat.Short;
        root.Controls.Add(_from);
        root.Controls.Add(new Label { Text = Strings.Get("Worship_To"), Location = new Point(280, 20), AutoSize = true });
        _to.Name = "DateTo";
        _to.Location = new Point(320, 16);
        _to.Size = new Size(180, 32);
        _to.Format = DateTimePickerFormat.Short;
        root.Controls.Add(_to);
        Add(root, "ButtonShowReport", "Worship_ShowReport", "Worship_ButtonShowReport_ToolTip", (_, _) => ShowRows(), 520, 8, 200, true);
        Add(root, "ButtonExportCsv", "Worship_ExportCsv", "Worship_ButtonExportCsv_ToolTip", (_, _) => ExportCsv(), 16, 56, 280, false);
        Add(root, "ButtonExportPdf", "Worship_ExportPdf", "Worship_ButtonExportPdf_ToolTip", (_, _) => ExportPdf(), 306, 56, 280, false);
        _grid.Name = "GridCcli";
        _grid.Location = new Point(16, 120);
        _grid.Size = new Size(1068, 400);
        _grid.ReadOnly = true;
        _grid.AllowUserToAddRows = false;
        _grid.RowHeadersVisible = false;
        _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        _grid.BackgroundColor = Color.White;
        _grid.Columns.Add("Ccli", Strings.Get("Worship_CcliNumber"));
        _grid.Columns.Add("Title", Strings.Get("Worship_SongTitle"));
        _grid.Columns.Add("Author", Strings.Get("Worship_Author"));
        _grid.Columns.Add("Times", Strings.Get("Worship_Times"));
        _grid.Columns.Add("Copies", Strings.Get("Worship_CopiesColumn"));
        _grid.Columns.Add("Streaming", Strings.Get("Worship_StreamingColumn"));
        _grid.Columns.Add("Other", Strings.Get("Worship_OtherColumn"));
        WorshipChrome.ShowHeaderText(_grid);
        root.Controls.Add(_grid);

        _warning.Name = "LabelMissingCcli";
        _warning.Location = new Point(16, 530);
        _warning.Size = new Size(1068, 48);
        _warning.ForeColor = RockTheme.Header;
        root.Controls.Add(_warning);

        // Setting CancelButton makes the Escape key trigger the same Close handler as the button.
        CancelButton = close;
        // The default range runs from three months before today up to today. The ShowRows call
        // below then fills the grid as soon as the form is built.
        _from.Value = DateTime.Today.AddMonths(-3);
        _to.Value = DateTime.Today;
        ShowRows();
    }

    private void ShowRows()
    {
        // Existing rows are cleared first, so repeated calls from the button or the exports
        // replace the grid contents instead of adding to them.
        _grid.Rows.Clear();
        if (_sample)
        {
            _report = new CcliReport
            {
                Rows =
                {
                    new CcliReportRow { Title = "How Great Thou Art", Author = "Stuart K. Hine", CcliNumber = "14181", TimesUsed = 2, Streaming = 2 },
                    new CcliReportRow { Title = "Amazing Grace", Author = "John Newton", TimesUsed = 1, Copies = 1 }
                },
                MissingNumbers = { "Amazing Grace" }
            };
        }
        else
        {
            // All plans go to the builder together with the raw picker values, so the range
            // filtering happens inside Build. Authors are merged in afterwards from the song list.
            _report = CcliReportBuilder.Build(WorshipPlannerDatabase.Instance.AllPlans(), _from.Value, _to.Value);
            CcliReportBuilder.ApplyAuthors(_report, WorshipPlannerDatabase.Instance.ListSongs(false));
        }
        // The numeric counts are formatted with the current culture, so they follow the user's
        // locale.
        foreach (var row in _report.Rows)
            _grid.Rows.Add(row.CcliNumber, row.Title, row.Author, row.TimesUsed.ToString(CultureInfo.CurrentCulture),
                row.Copies.ToString(CultureInfo.CurrentCulture), row.Streaming.ToString(CultureInfo.CurrentCulture), row.Other.ToString(CultureInfo.CurrentCulture));
        // Missing numbers take priority over the other messages: the sample data gives the warning
        // text followed by "Amazing Grace". With no missing numbers, an empty report shows the
        // no-rows message. Otherwise the label is set to empty, which clears any earlier warning.
        _warning.Text = _report.MissingNumbers.Count == 0
            ? _report.Rows.Count == 0 ? Strings.Get("Worship_NoRows") : string.Empty
            : Strings.Get("Worship_CcliWarning") + " " + string.Join(", ", _report.MissingNumbers);
    }

    private void ExportCsv()
    {
        // Refreshing before the save dialog means the file uses the current dates even if the user
        // changed them without pressing Show Report.
        ShowRows();
        using var dlg = new SaveFileDialog { Filter = "CSV|*.csv", FileName = "ccli-report.csv" };
        if (OwnedDialog.ShowFileDialog(this, dlg) != DialogResult.OK) return;
        File.WriteAllText(dlg.FileName, CcliReportBuilder.ToCsv(_report));
    }

    private void ExportPdf()
    {
        ShowRows();
        using var dlg = new SaveFileDialog { Filter = "PDF|*.pdf", FileName = "ccli-report.pdf" };
        if (OwnedDialog.ShowFileDialog(this, dlg) != DialogResult.OK) return;
        // The church name falls back to an empty string when it is null or when reading it throws,
        // so the PDF is still written.
        var church = "";
        try { church = ChurchTenantService.Instance.Current.ChurchName ?? ""; }
        catch { church = ""; }
        CcliReportBuilder.WritePdf(dlg.FileName, _report, _from.Value, _to.Value, church);
    }

    /// <summary>
    /// Creates a pill button at absolute pixel coordinates with a fixed height of 48. A primary
    /// button gets the primary style, and every other button gets the light style.
    /// </summary>
    private static void Add(Control parent, string name, string textKey, string toolTipKey, EventHandler click, int x, int y, int width, bool primary)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = Strings.Get(textKey),
            CenterText = true,
            IsPrimary = primary,
            IsLight = !primary,
            Font = new Font("Segoe UI Semibold", 12),
            Size = new Size(width, 48),
            Location = new Point(x, y)
        };
        LorleVelToolTips.Set(button, toolTipKey);
        button.Click += click;
        parent.Controls.Add(button);
    }
}
