/*
 * A Windows Forms dialog that builds a Sunday school class-count summary for a chosen date range
 * and either shows it as text or saves it as CSV or PDF. Each of the three actions calls Current,
 * which checks the dates and reads three things for the range: its entries, the entries for the
 * same range one year earlier, and its edits. It then passes all three to
 * SundaySchoolClassCountRules.Summarize. Only Show stores its result in _summary, and the exports
 * build a fresh summary, so a saved file follows the pickers at click time rather than the text on
 * screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Date-range class-count report with year-over-year comparison and edits,
    /// CSV export, and PDF export.
    /// </summary>
    public class FormSundaySchoolClassCountReports : Form
    {
        /// <summary>
        /// Set only by ButtonShow_Click. It becomes null when the dates are rejected, and nothing
        /// in this form reads it back.
        /// </summary>
        private ClassCountSummary _summary;
        private IContainer components;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;
        private RockPillButton ButtonShow;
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
        private RichTextBox TextBoxReport;

        public FormSundaySchoolClassCountReports()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // In design mode the constructor stops here, so the default range and date format are
            // applied only at run time.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            DateTimePickerTo.Value = DateTime.Today;
            // The default range runs from January 1 of the current year through today.
            DateTimePickerFrom.Value = new DateTime(DateTime.Today.Year, 1, 1);
            PrineZo.UI.PlainDateFormat.Apply(DateTimePickerFrom, "M/d/yyyy");
            PrineZo.UI.PlainDateFormat.Apply(DateTimePickerTo, "M/d/yyyy");
        }

        /// <summary>
        /// Returns null after telling the user when From is later than To. Equal dates are allowed.
        /// The .Date calls drop any time of day so whole days are compared. For example,
        /// 3/1/2024–3/31/2024 also loads 3/1/2023–3/31/2023 for comparison.
        /// </summary>
        private ClassCountSummary Current()
        {
            DateTime start = DateTimePickerFrom.Value.Date;
            DateTime end = DateTimePickerTo.Value.Date;
            if (start > end)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClassCountReport_BadDates"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            List<ClassCountEntry> entries = SundaySchoolClassCountDatabase.Instance.ListRange(start, end);
            List<ClassCountEntry> previous = SundaySchoolClassCountDatabase.Instance.ListRange(
                start.AddYears(-1),
                end.AddYears(-1));
            // Edits are read only for the current range, not for the prior-year range.
            List<ClassCountEdit> edits = SundaySchoolClassCountDatabase.Instance.ListEdits(start, end);
            return SundaySchoolClassCountRules.Summarize(start, end, entries, previous, edits);
        }

        private void ButtonShow_Click(object sender, EventArgs e)
        {
            _summary = Current();
            // On rejected dates the report box keeps whatever text it already showed.
            if (_summary == null)
            {
                return;
            }

            TextBoxReport.Text = SundaySchoolClassCountRules.FormatText(_summary, true);
        }

        private void ButtonCsv_Click(object sender, EventArgs e)
        {
            ClassCountSummary summary = Current();
            if (summary == null)
            {
                return;
            }

            using (var dialog = new SaveFileDialog
            {
                FileName = "sunday-school-class-counts.csv",
                Filter = "CSV|*.csv",
                Title = Strings.Get("ClassCountReport_ButtonCsv_Text")
            })
            {
                // If the user cancels, nothing is written and no confirmation is shown.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                // WriteAllText replaces any existing file at the chosen path.
                File.WriteAllText(
                    dialog.FileName,
                    SundaySchoolClassCountRules.FormatCsv(summary));
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("ClassCountReport_CsvSaved"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }

        private void ButtonPdf_Click(object sender, EventArgs e)
        {
            ClassCountSummary summary = Current();
            if (summary == null)
            {
                return;
            }

            // The church name is passed to the PDF builder along with the summary.
            string church = ChurchTenantService.Instance.ChurchNameOrDefault;
            byte[] bytes = SundaySchoolClassCountPdf.Build(summary, church);
            // An empty byte array is treated as a failed build. This is checked before the save
            // dialog, so the user is never asked for a path when there is nothing to save.
            if (bytes.Length == 0)
            {
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("ClassCountReport_PdfFailed"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            using (var dialog = new SaveFileDialog
            {
                FileName = "sunday-school-class-counts.pdf",
                Filter = "PDF|*.pdf",
                Title = Strings.Get("ClassCountReport_ButtonPdf_Text")
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                File.WriteAllBytes(dialog.FileName, bytes);
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("ClassCountReport_PdfSaved"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(
                this,
                Strings.Get("ClassCountReport_Form_Text"),
                Strings.Get("ClassCountReport_Help"),
                "Class counts",
                null,
                null);
        }

        private void ButtonClose_Click(object sender, EventArgs e) => Close();

        /// <summary>
        /// The components container is disposed only when disposing and when it exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The body panel is added before the bottom and header bars. Because WinForms docks
        /// later-added controls first, the header and bottom bars claim their edges and the
        /// Fill-docked panel takes the remaining space. CancelButton makes Escape act as Close.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            ButtonShow = new RockPillButton();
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
            TextBoxReport = new RichTextBox();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // ButtonHelp
            //
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(672, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabIndex = 0;
            ButtonHelp.Text = Strings.Get("ClassCountReport_ButtonHelp_Text");
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonClose
            //
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new Point(808, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 1;
            ButtonClose.Text = Strings.Get("ClassCountReport_ButtonClose_Text");
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            //
            // ButtonShow
            //
            ButtonShow.FlatStyle = FlatStyle.Flat;
            ButtonShow.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShow.ForeColor = RockTheme.Header;
            ButtonShow.IsPrimary = true;
            ButtonShow.Location = new Point(520, 40);
            ButtonShow.Name = "ButtonShow";
            ButtonShow.CenterText = true;
            ButtonShow.Size = new Size(420, 48);
            ButtonShow.TabIndex = 4;
            ButtonShow.Text = Strings.Get("ClassCountReport_ButtonShow_Text");
            ButtonShow.UseVisualStyleBackColor = false;
            ButtonShow.Click += ButtonShow_Click;
            //
            // ButtonCsv
            //
            ButtonCsv.FlatStyle = FlatStyle.Flat;
            ButtonCsv.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCsv.ForeColor = RockTheme.Header;
            ButtonCsv.IsLight = true;
            ButtonCsv.Location = new Point(16, 580);
            ButtonCsv.Name = "ButtonCsv";
            ButtonCsv.CenterText = true;
            ButtonCsv.Size = new Size(420, 48);
            ButtonCsv.TabIndex = 6;
            ButtonCsv.Text = Strings.Get("ClassCountReport_ButtonCsv_Text");
            ButtonCsv.UseVisualStyleBackColor = false;
            ButtonCsv.Click += ButtonCsv_Click;
            //
            // ButtonPdf
            //
            ButtonPdf.FlatStyle = FlatStyle.Flat;
            ButtonPdf.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPdf.ForeColor = RockTheme.Header;
            ButtonPdf.IsLight = true;
            ButtonPdf.Location = new Point(452, 580);
            ButtonPdf.Name = "ButtonPdf";
            ButtonPdf.CenterText = true;
            ButtonPdf.Size = new Size(420, 48);
            ButtonPdf.TabIndex = 7;
            ButtonPdf.Text = Strings.Get("ClassCountReport_ButtonPdf_Text");
            ButtonPdf.UseVisualStyleBackColor = false;
            ButtonPdf.Click += ButtonPdf_Click;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 708);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(980, 72);
            RockBottomBar.TabIndex = 1;
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(980, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Get("ClassCount_LabelBrand_Text");
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(700, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Get("ClassCountReport_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelFrom);
            PanelBody.Controls.Add(DateTimePickerFrom);
            PanelBody.Controls.Add(LabelTo);
            PanelBody.Controls.Add(DateTimePickerTo);
            PanelBody.Controls.Add(ButtonShow);
            PanelBody.Controls.Add(TextBoxReport);
            PanelBody.Controls.Add(ButtonCsv);
            PanelBody.Controls.Add(ButtonPdf);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(980, 644);
            PanelBody.TabIndex = 2;
            //
            // LabelFrom
            //
            LabelFrom.Font = new Font("Segoe UI", 14F);
            LabelFrom.ForeColor = RockTheme.Label;
            LabelFrom.Location = new Point(16, 12);
            LabelFrom.Name = "LabelFrom";
            LabelFrom.Size = new Size(200, 28);
            LabelFrom.TabIndex = 0;
            LabelFrom.Text = Strings.Get("ClassCountReport_LabelFrom_Text");
            //
            // DateTimePickerFrom
            //
            DateTimePickerFrom.Font = new Font("Segoe UI", 14F);
            DateTimePickerFrom.Format = DateTimePickerFormat.Short;
            DateTimePickerFrom.Location = new Point(16, 44);
            DateTimePickerFrom.Name = "DateTimePickerFrom";
            DateTimePickerFrom.Size = new Size(220, 33);
            DateTimePickerFrom.TabIndex = 1;
            //
            // LabelTo
            //
            LabelTo.Font = new Font("Segoe UI", 14F);
            LabelTo.ForeColor = RockTheme.Label;
            LabelTo.Location = new Point(260, 12);
            LabelTo.Name = "LabelTo";
            LabelTo.Size = new Size(200, 28);
            LabelTo.TabIndex = 2;
            LabelTo.Text = Strings.Get("ClassCountReport_LabelTo_Text");
            //
            // DateTimePickerTo
            //
            DateTimePickerTo.Font = new Font("Segoe UI", 14F);
            DateTimePickerTo.Format = DateTimePickerFormat.Short;
            DateTimePickerTo.Location = new Point(260, 44);
            DateTimePickerTo.Name = "DateTimePickerTo";
            DateTimePickerTo.Size = new Size(220, 33);
            DateTimePickerTo.TabIndex = 3;
            //
            // TextBoxReport
            //
            TextBoxReport.BackColor = Color.White;
            TextBoxReport.BorderStyle = BorderStyle.FixedSingle;
            TextBoxReport.Font = new Font("Segoe UI", 12F);
            TextBoxReport.ForeColor = RockTheme.Label;
            TextBoxReport.Location = new Point(16, 104);
            TextBoxReport.Name = "TextBoxReport";
            TextBoxReport.ReadOnly = true;
            TextBoxReport.Size = new Size(948, 460);
            TextBoxReport.TabIndex = 5;
            TextBoxReport.Text = "";
            //
            // FormSundaySchoolClassCountReports
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(980, 780);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSundaySchoolClassCountReports";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("ClassCountReport_Form_Text");
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
