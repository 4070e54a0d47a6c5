/*
 * Shows a fixed-size dialog with a read-only, two-column grid of active staff names and positions.
 * The grid is filled when the form loads and again on each Refresh click. Each fill reads a new
 * StaffDatabase and logs any read failure instead of showing an error. The bottom bar also has
 * Help, which opens built-in help text, and Close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public class FormStaff : Form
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

        public FormStaff()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The designer code defines no grid columns, so they are added here after
            // InitializeComponent has created the grid.
            GridRows.Columns.Add("Name", Strings.Staff_ColumnName);
            GridRows.Columns.Add("Position", Strings.Staff_ColumnPosition);
            GridRows.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            foreach (DataGridViewColumn col in GridRows.Columns)
            {
                col.MinimumWidth = 160;
            }

            // Loading is deferred to the Load event rather than run during construction.
            Load += (_, _) => RefreshList();
            TeamsEditAccess.ApplyViewOnly(this);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            TeamHelp.ShowBuiltIn(this, "staff", Strings.Staff_HelpTopic, Strings.Staff_HelpBody);
        }

        private void ButtonRefresh_Click(object sender, EventArgs e) => RefreshList();

        private void ButtonClose_Click(object sender, EventArgs e) => Close();

        private void RefreshList()
        {
            // Rows are cleared first, so a read that throws partway keeps only the rows added
            // before the failure.
            GridRows.Rows.Clear();
            try
            {
                foreach (var (person, entry) in new StaffDatabase().GetActiveStaff())
                {
                    // Trim drops the joining space when a name part is empty; for example, "" + "
                    // " + "Lee" gives "Lee".
                    GridRows.Rows.Add(BackgroundCheckLookup.Decorate(
                        (person.FirstName + " " + person.LastName).Trim(), person.PersonId),
                        entry.Position);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the staff list.", ex);
            }
        }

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
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(800, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Staff_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(530, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Staff_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(800, 450);
            PanelBody.TabIndex = 1;
            // 
            // LabelIntro
            // 
            LabelIntro.Dock = DockStyle.Top;
            LabelIntro.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelIntro.ForeColor = RockTheme.Label;
            LabelIntro.Location = new Point(0, 0);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Padding = new Padding(16, 8, 16, 0);
            LabelIntro.Size = new Size(800, 40);
            LabelIntro.Text = Strings.Staff_LabelIntro_Text;
            LabelIntro.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // GridRows
            // 
            GridRows.AllowUserToAddRows = false;
            GridRows.AllowUserToDeleteRows = false;
            GridRows.BackgroundColor = RockTheme.Page;
            GridRows.BorderStyle = BorderStyle.None;
            GridRows.Dock = DockStyle.Fill;
            GridRows.Name = "GridRows";
            GridRows.ReadOnly = true;
            GridRows.RowHeadersVisible = false;
            GridRows.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // ButtonHelp
            // 
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(492, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Staff_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // ButtonRefresh
            // 
            ButtonRefresh.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonRefresh.IsLight = true;
            ButtonRefresh.Location = new Point(16, 12);
            ButtonRefresh.Name = "ButtonRefresh";
            ButtonRefresh.CenterText = true;
            ButtonRefresh.Size = new Size(160, 48);
            ButtonRefresh.Text = Strings.Staff_ButtonRefresh_Text;
            ButtonRefresh.Click += ButtonRefresh_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(624, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.Staff_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // RockBottomBar
            // 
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
            // 
            // FormStaff
            // 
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
            Name = "FormStaff";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.Staff_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((ISupportInitialize)GridRows).EndInit();
            ResumeLayout(false);
        }
    }
}
