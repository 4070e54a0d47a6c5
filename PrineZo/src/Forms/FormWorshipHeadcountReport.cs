/*
 * Lets the user pick a date range and a service, then shows the matching headcount records in a
 * list and a summary text built from them and from the same range one year earlier. ShowReport is
 * the single path to that result. It reads the pickers and combo box, queries the database twice,
 * and stores the built report and its text in _report and _letter. The print, CSV and PDF handlers
 * each call ShowReport first and then export those stored values, so output always matches the
 * current selections. The CSV export also appends an edit trail after the report rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms;

public class FormWorshipHeadcountReport : Form
{
    private IContainer? components;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;
    private RockPillButton ButtonShow;
    private RockPillButton ButtonPrint;
    private RockPillButton ButtonCsv;
    private RockPillButton ButtonPdf;
    private RockBottomBar RockBottomBar;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelFrom;
    private DateTimePicker DateTimePickerFrom;
    private Label LabelTo;
    private DateTimePicker DateTimePickerTo;
    private Label LabelService;
    private ComboBox ComboBoxService;
    private ListView ListViewRows;
    private TextBox TextBoxSummary;

    /// <summary>
    /// Last built report, replaced on each ShowReport call; the CSV export writes its Rows.
    /// </summary>
    private WorshipHeadcountReport _report = new();
    /// <summary>
    /// Summary text from the last ShowReport. It fills the summary box and is the only source for
    /// printing and PDF.
    /// </summary>
    private string _letter = string.Empty;

    public FormWorshipHeadcountReport(DateTime focus)
    {
        InitializeComponent();

        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        // In the designer the lookups and database calls below are skipped, leaving the combo box
        // empty and no report loaded.
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        {
            return;
        }

        // The entry with an empty key goes first and is selected below; ShowReport passes that
        // empty key to ListRange and Build just as it passes a real one.
        ComboBoxService.Items.Add(new ServiceChoice(string.Empty, Strings.Get("Headcount_ReportAll")));
        foreach (string key in WorshipServiceKeys.All)
        {
            ComboBoxService.Items.Add(new ServiceChoice(key, WorshipServiceKeys.Label(key)));
        }
        ComboBoxService.SelectedIndex = 0;

        DateTimePickerTo.Value = focus.Date;
        // The default range is 84 days (twelve weeks) ending on the focus day; a focus on day 85
        // of a year gives a From of day 1.
        DateTimePickerFrom.Value = focus.Date.AddDays(-84);
        ShowReport();
    }

    private void ShowReport()
    {
        DateTime from = DateTimePickerFrom.Value.Date;
        DateTime to = DateTimePickerTo.Value.Date;
        // A reversed range is swapped rather than rejected, so picking To before From still gives
        // results.
        if (to < from)
        {
            (from, to) = (to, from);
        }

        // With no selection, the empty key is used, the same as the first combo entry.
        string serviceKey = ComboBoxService.SelectedItem is ServiceChoice c ? c.Key : string.Empty;
        List<WorshipServiceRecord> rows = WorshipHeadcountDatabase.Instance.ListRange(from, to, serviceKey);
        // The comparison range is the same span shifted back one year; AddYears turns a Feb 29
        // into Feb 28.
        List<WorshipServiceRecord> prior = WorshipHeadcountDatabase.Instance.ListRange(
            from.AddYears(-1), to.AddYears(-1), serviceKey);

        _report = WorshipServiceHeadcountRules.Build(from, to, serviceKey, rows, prior);
        _letter = WorshipServiceHeadcountRules.ReportText(_report, from, to);

        ListViewRows.BeginUpdate();
        ListViewRows.Items.Clear();
        foreach (WorshipServiceRecord r in _report.Rows)
        {
            // Dates use a fixed yyyy-MM-dd format whatever the user's culture.
            var item = new ListViewItem(r.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            item.SubItems.Add(WorshipServiceKeys.Label(r.ServiceKey));
            // An empty campus key is shown with the localized primary-campus label.
            item.SubItems.Add(r.CampusKey.Length == 0 ? Strings.Get("Headcount_CampusPrimary") : r.CampusKey);
            // A missing count shows the dash string rather than a blank or zero.
            item.SubItems.Add(r.InPerson?.ToString(CultureInfo.CurrentCulture) ?? Strings.Get("Headcount_ExposureDash"));
            item.SubItems.Add(r.OnlineViewers?.ToString(CultureInfo.CurrentCulture) ?? Strings.Get("Headcount_ExposureDash"));
            item.SubItems.Add(r.Note);
            ListViewRows.Items.Add(item);
        }
        ListViewRows.EndUpdate();
        TextBoxSummary.Text = _letter;
    }

    private void ButtonShow_Click(object? sender, EventArgs e) => ShowReport();

    private void ButtonPrint_Click(object? sender, EventArgs e)
    {
        // Refresh first so the printout reflects the current pickers even if Show was not pressed.
        ShowReport();
        try
        {
            using var doc = new PrintDocument();
            doc.DocumentName = Strings.Get("Headcount_ReportTitle");
            string text = _letter;
            // The PrintPage lambda captures this counter, so it persists between pages and each
            // page resumes where the last one stopped.
            int line = 0;
            // Turning CRLF into LF before splitting on LF keeps stray carriage returns out of the
            // printed lines.
            string[] lines = text.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n');
            doc.PrintPage += (_, args) =>
            {
                float y = args.MarginBounds.Top;
                using var font = new Font("Segoe UI", 11f);
                // A line is drawn only if it fits above the bottom margin; each line advances by
                // the font height plus a 4-pixel gap.
                while (line < lines.Length && y + font.Height < args.MarginBounds.Bottom)
                {
                    args.Graphics?.DrawString(lines[line], font, Brushes.Black, args.MarginBounds.Left, y);
                    y += font.Height + 4;
                    line++;
                }

                // Another page is requested while any lines remain.
                args.HasMorePages = line < lines.Length;
            };
            using var dialog = new PrintDialog { Document = doc, UseEXDialog = true };
            // The document prints only when the dialog returns OK.
            if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
            {
                TestRun.TryPrint(doc);
            }
        }
        catch (Exception ex)
        {
            // Failures here are reported in a message box instead of propagating.
            OwnedDialog.ShowMessage(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void ButtonCsv_Click(object? sender, EventArgs e)
    {
        ShowReport();
        using var save = new SaveFileDialog
        {
            Filter = "CSV (*.csv)|*.csv",
            FileName = "headcount.csv",
            Title = Strings.Get("Headcount_ReportCsv")
        };
        // On cancel nothing is built or written.
        if (OwnedDialog.ShowFileDialog(this, save) != DialogResult.OK)
        {
            return;
        }

        try
        {
            // The file holds the report CSV, then a blank line, then a second header and one row
            // per edit.
            string csv = WorshipServiceHeadcountRules.ToCsv(_report.Rows);
            var trail = new StringBuilder();
            trail.AppendLine();
            trail.AppendLine("edited_at,service,campus,date,old_in_person,new_in_person,old_online,new_online,editor");
            WorshipHeadcountDatabase db = WorshipHeadcountDatabase.Instance;
            foreach (WorshipHeadcountEdit ed in db.ListEdits(DateTimePickerFrom.Value.Date, DateTimePickerTo.Value.Date))
            {
                trail.Append(ed.When.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)).Append(',');
                trail.Append(ed.ServiceKey).Append(',');
                trail.Append(ed.CampusKey).Append(',');
                trail.Append(ed.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Append(',');
                // A missing old or new count is written as an empty field.
                trail.Append(ed.OldInPerson?.ToString(CultureInfo.InvariantCulture) ?? string.Empty).Append(',');
                trail.Append(ed.NewInPerson?.ToString(CultureInfo.InvariantCulture) ?? string.Empty).Append(',');
                trail.Append(ed.OldOnline?.ToString(CultureInfo.InvariantCulture) ?? string.Empty).Append(',');
                trail.Append(ed.NewOnline?.ToString(CultureInfo.InvariantCulture) ?? string.Empty).Append(',');
                trail.AppendLine(ed.Editor);
            }

            // Both sections go into one file, replacing any existing one.
            File.WriteAllText(save.FileName, csv + trail);
        }
        catch (Exception ex)
        {
            OwnedDialog.ShowMessage(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void ButtonPdf_Click(object? sender, EventArgs e)
    {
        ShowReport();
        using var save = new SaveFileDialog
        {
            Filter = "PDF (*.pdf)|*.pdf",
            FileName = "headcount.pdf",
            Title = Strings.Get("Headcount_ReportPdf")
        };
        if (OwnedDialog.ShowFileDialog(this, save) != DialogResult.OK)
        {
            return;
        }

        try
        {
            byte[] bytes = WorshipHeadcountReportPdf.Build(_letter);
            // An empty PDF result shows a message and writes no file.
            if (bytes.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Headcount_ReportEmpty"), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            File.WriteAllBytes(save.FileName, bytes);
        }
        catch (Exception ex)
        {
            OwnedDialog.ShowMessage(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        // Opens the shared help window with this report's title and help text.
        FormGeneralHelp.Show(this, Strings.Get("Headcount_ReportTitle"), Strings.Get("Headcount_ReportHelp"),
            "Announcements", null, null);
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Disposes designer-owned components before the base form releases its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        ButtonShow = new RockPillButton();
        ButtonPrint = new RockPillButton();
        ButtonCsv = new RockPillButton();
        ButtonPdf = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelFrom = new Label();
        DateTimePickerFrom = new DateTimePicker();
        LabelTo = new Label();
        DateTimePickerTo = new DateTimePicker();
        LabelService = new Label();
        ComboBoxService = new ComboBox();
        ListViewRows = new ListView();
        TextBoxSummary = new TextBox();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // ButtonHelp
        //
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15f);
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(672, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.CenterText = true;
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.Text = Strings.Headcount_ButtonHelp_Text;
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonClose
        //
        ButtonClose.FlatStyle = FlatStyle.Flat;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15f);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsPrimary = true;
        ButtonClose.Location = new Point(808, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.CenterText = true;
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.Headcount_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        //
        // ButtonShow
        //
        ButtonShow.FlatStyle = FlatStyle.Flat;
        ButtonShow.Font = new Font("Segoe UI Semibold", 15f);
        ButtonShow.IsPrimary = true;
        ButtonShow.Location = new Point(24, 96);
        ButtonShow.Name = "ButtonShow";
        ButtonShow.CenterText = true;
        ButtonShow.Size = new Size(160, 48);
        ButtonShow.Text = Strings.Get("Headcount_ReportShow");
        ButtonShow.UseVisualStyleBackColor = false;
        ButtonShow.Click += ButtonShow_Click;
        //
        // ButtonPrint
        //
        ButtonPrint.FlatStyle = FlatStyle.Flat;
        ButtonPrint.Font = new Font("Segoe UI Semibold", 15f);
        ButtonPrint.IsLight = true;
        ButtonPrint.Location = new Point(200, 96);
        ButtonPrint.Name = "ButtonPrint";
        ButtonPrint.CenterText = true;
        ButtonPrint.Size = new Size(160, 48);
        ButtonPrint.Text = Strings.Get("Headcount_ReportPrint");
        ButtonPrint.UseVisualStyleBackColor = false;
        ButtonPrint.Click += ButtonPrint_Click;
        //
        // ButtonCsv
        //
        ButtonCsv.FlatStyle = FlatStyle.Flat;
        ButtonCsv.Font = new Font("Segoe UI Semibold", 15f);
        ButtonCsv.IsLight = true;
        ButtonCsv.Location = new Point(376, 96);
        ButtonCsv.Name = "ButtonCsv";
        ButtonCsv.CenterText = true;
        ButtonCsv.Size = new Size(160, 48);
        ButtonCsv.Text = Strings.Get("Headcount_ReportCsv");
        ButtonCsv.UseVisualStyleBackColor = false;
        ButtonCsv.Click += ButtonCsv_Click;
        //
        // ButtonPdf
        //
        ButtonPdf.FlatStyle = FlatStyle.Flat;
        ButtonPdf.Font = new Font("Segoe UI Semibold", 15f);
        ButtonPdf.IsLight = true;
        ButtonPdf.Location = new Point(552, 96);
        ButtonPdf.Name = "ButtonPdf";
        ButtonPdf.CenterText = true;
        ButtonPdf.Size = new Size(160, 48);
        ButtonPdf.Text = Strings.Get("Headcount_ReportPdf");
        ButtonPdf.UseVisualStyleBackColor = false;
        ButtonPdf.Click += ButtonPdf_Click;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(980, 72);
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(980, 64);
        //
        // LabelBrand
        //
        LabelBrand.Font = new Font("Segoe UI Semibold", 16f);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.Headcount_LabelBrand_Text;
        //
        // LabelPageTitle
        //
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(700, 36);
        LabelPageTitle.Text = Strings.Get("Headcount_ReportTitle");
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelFrom);
        PanelBody.Controls.Add(DateTimePickerFrom);
        PanelBody.Controls.Add(LabelTo);
        PanelBody.Controls.Add(DateTimePickerTo);
        PanelBody.Controls.Add(LabelService);
        PanelBody.Controls.Add(ComboBoxService);
        PanelBody.Controls.Add(ButtonShow);
        PanelBody.Controls.Add(ButtonPrint);
        PanelBody.Controls.Add(ButtonCsv);
        PanelBody.Controls.Add(ButtonPdf);
        PanelBody.Controls.Add(ListViewRows);
        PanelBody.Controls.Add(TextBoxSummary);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        //
        // LabelFrom
        //
        LabelFrom.Font = new Font("Segoe UI", 14f);
        LabelFrom.Location = new Point(24, 16);
        LabelFrom.Name = "LabelFrom";
        LabelFrom.Size = new Size(160, 28);
        LabelFrom.Text = Strings.Get("Headcount_ReportFrom");
        //
        // DateTimePickerFrom
        //
        DateTimePickerFrom.Font = new Font("Segoe UI", 14f);
        DateTimePickerFrom.Format = DateTimePickerFormat.Short;
        DateTimePickerFrom.Location = new Point(24, 48);
        DateTimePickerFrom.Name = "DateTimePickerFrom";
        DateTimePickerFrom.Size = new Size(200, 33);
        //
        // LabelTo
        //
        LabelTo.Font = new Font("Segoe UI", 14f);
        LabelTo.Location = new Point(240, 16);
        LabelTo.Name = "LabelTo";
        LabelTo.Size = new Size(160, 28);
        LabelTo.Text = Strings.Get("Headcount_ReportTo");
        //
        // DateTimePickerTo
        //
        DateTimePickerTo.Font = new Font("Segoe UI", 14f);
        DateTimePickerTo.Format = DateTimePickerFormat.Short;
        DateTimePickerTo.Location = new Point(240, 48);
        DateTimePickerTo.Name = "DateTimePickerTo";
        DateTimePickerTo.Size = new Size(200, 33);
        //
        // LabelService
        //
        LabelService.Font = new Font("Segoe UI", 14f);
        LabelService.Location = new Point(460, 16);
        LabelService.Name = "LabelService";
        LabelService.Size = new Size(280, 28);
        LabelService.Text = Strings.Get("Headcount_ReportService");
        //
        // ComboBoxService
        //
        ComboBoxService.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxService.Font = new Font("Segoe UI", 14f);
        ComboBoxService.Location = new Point(460, 48);
        ComboBoxService.Name = "ComboBoxService";
        ComboBoxService.Size = new Size(280, 33);
        //
        // ListViewRows
        //
        ListViewRows.Font = new Font("Segoe UI", 12f);
        ListViewRows.FullRowSelect = true;
        ListViewRows.Location = new Point(24, 160);
        ListViewRows.Name = "ListViewRows";
        ListViewRows.Size = new Size(932, 280);
        ListViewRows.View = View.Details;
        ListViewRows.Columns.Add(Strings.Get("Headcount_ColumnDate"), 140);
        ListViewRows.Columns.Add(Strings.Get("Headcount_ColumnService"), 180);
        ListViewRows.Columns.Add(Strings.Get("Headcount_ColumnCampus"), 160);
        ListViewRows.Columns.Add(Strings.Get("Headcount_ColumnInPerson"), 120);
        ListViewRows.Columns.Add(Strings.Get("Headcount_ColumnOnline"), 120);
        ListViewRows.Columns.Add(Strings.Get("Headcount_ColumnNote"), 200);
        //
        // TextBoxSummary
        //
        TextBoxSummary.Font = new Font("Segoe UI", 12f);
        TextBoxSummary.Location = new Point(24, 456);
        TextBoxSummary.Multiline = true;
        TextBoxSummary.Name = "TextBoxSummary";
        TextBoxSummary.ReadOnly = true;
        TextBoxSummary.ScrollBars = ScrollBars.Vertical;
        TextBoxSummary.Size = new Size(932, 220);
        //
        // FormWorshipHeadcountReport
        //
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(980, 820);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormWorshipHeadcountReport";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("Headcount_ReportTitle");
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// Pairs a service key with its display label for the combo box; an empty key is allowed and
    /// marks the first entry.
    /// </summary>
    private sealed class ServiceChoice
    {
        public ServiceChoice(string key, string label)
        {
            Key = key;
            Label = label;
        }

        public string Key { get; }

        public string Label { get; }

        /// <summary>
        /// With no DisplayMember set, the combo box shows each item's ToString, so the label is
        /// what the user sees.
        /// </summary>
        public override string ToString() => Label;
    }
}
