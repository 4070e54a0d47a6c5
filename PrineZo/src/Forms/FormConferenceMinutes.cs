/*
 * Shows conference minutes in a read-only, three-column grid of date, location and agenda, filled
 * from ConferenceMinutesDatabase when the form loads and again on each Refresh click. The
 * constructor builds the controls through InitializeComponent, then adds the columns and wrap
 * settings before the Load handler can run RefreshList, so rows always go into defined columns. A
 * failed read is logged and never shown to the user.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public class FormConferenceMinutes : Form
    {
        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelIntro;
        private DataGridView GridRows;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonRefresh;
        private RockPillButton ButtonClose;

        public FormConferenceMinutes()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Fill mode shares spare width by each column's FillWeight, 30:34:36. MinimumWidth
            // keeps each column at or above its floor, so the three columns together never shrink
            // below 180+220+280 = 680 pixels.
            GridRows.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            GridRows.Columns.Add(WideColumn("Date", Strings.ConferenceMinutes_ColumnDate, 180, 30));
            GridRows.Columns.Add(WideColumn("Location", Strings.ConferenceMinutes_ColumnLocation, 220, 34));
            GridRows.Columns.Add(WideColumn("Agenda", Strings.ConferenceMinutes_ColumnAgenda, 280, 36));
            // Wrapping combined with AllCells row sizing lets long agenda text make a row taller
            // instead of cutting the text off.
            GridRows.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            GridRows.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            // The first read waits for Load, so it happens when the form is first shown rather
            // than when it is constructed.
            Load += (_, _) => RefreshList();
        }

        private static DataGridViewTextBoxColumn WideColumn(string name, string header, int minimum, int weight)
        {
            var c = new DataGridViewTextBoxColumn();
            c.Name = name;
            c.HeaderText = header;
            c.MinimumWidth = minimum;
            c.FillWeight = weight;
            // NotSortable keeps rows in the order GetAllConferenceMinutes yields them, and
            // clicking a header does not reorder them.
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
            return c;
        }

        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.ConferenceMinutes_HelpTopic, Strings.ConferenceMinutes_HelpBody);
        }

        private void ButtonRefresh_Click(object? sender, EventArgs e)
        {
            RefreshList();
        }

        private void ButtonClose_Click(object? sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lists conference minutes from the database; a failed read is logged and leaves the
        /// list empty rather than failing the form.
        /// </summary>
        private void RefreshList()
        {
            // Clearing first makes a refresh replace the rows instead of appending to them. If the
            // read throws partway through, the rows added before the failure stay in the grid.
            GridRows.Rows.Clear();
            try
            {
                foreach (ConferenceMinutesDatabase.ConferenceMinute minute
                    in new ConferenceMinutesDatabase().GetAllConferenceMinutes())
                {
                    // The date is written with the full month name, the day without a leading zero
                    // and a four-digit year, using the current culture's month names.
                    GridRows.Rows.Add(
                        minute.MeetingDate.ToString("MMMM d, yyyy"),
                        minute.Location,
                        minute.Agenda);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read conference minutes.", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Components are disposed only when disposing is true, meaning the call came from
            // Dispose() and not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelIntro = new Label();
            GridRows = new DataGridView();
            RockBottomBar = new RockBottomBar();
            ButtonHelp = new RockPillButton();
            ButtonRefresh = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((ISupportInitialize)GridRows).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(800, 64);
            RockHeaderBar.TabIndex = 0;

            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.ConferenceMinutes_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(530, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ConferenceMinutes_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(800, 450);
            PanelBody.TabIndex = 1;

            LabelIntro.Dock = DockStyle.Top;
            LabelIntro.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelIntro.ForeColor = RockTheme.Label;
            LabelIntro.Location = new Point(0, 0);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Padding = new Padding(16, 8, 16, 0);
            LabelIntro.Size = new Size(800, 40);
            LabelIntro.Text = Strings.ConferenceMinutes_LabelIntro_Text;
            LabelIntro.TextAlign = ContentAlignment.MiddleLeft;

            GridRows.AllowUserToAddRows = false;
            GridRows.AllowUserToDeleteRows = false;
            GridRows.BackgroundColor = RockTheme.Page;
            GridRows.BorderStyle = BorderStyle.None;
            GridRows.Dock = DockStyle.Fill;
            GridRows.Name = "GridRows";
            GridRows.ReadOnly = true;
            GridRows.RowHeadersVisible = false;
            GridRows.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(492, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.ConferenceMinutes_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;

            ButtonRefresh.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonRefresh.IsLight = true;
            ButtonRefresh.Location = new Point(16, 12);
            ButtonRefresh.Name = "ButtonRefresh";
            ButtonRefresh.CenterText = true;
            ButtonRefresh.Size = new Size(160, 48);
            ButtonRefresh.Text = Strings.ConferenceMinutes_ButtonRefresh_Text;
            ButtonRefresh.Click += ButtonRefresh_Click;

            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(624, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.ConferenceMinutes_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;

            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonRefresh);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 514);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(800, 72);
            RockBottomBar.TabIndex = 2;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(800, 586);
            PanelBody.Controls.Add(GridRows);
            PanelBody.Controls.Add(LabelIntro);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormConferenceMinutes";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.ConferenceMinutes_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((ISupportInitialize)GridRows).EndInit();
            ResumeLayout(false);
        }
    }
}
