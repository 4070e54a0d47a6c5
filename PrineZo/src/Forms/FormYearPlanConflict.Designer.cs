using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormYearPlanConflict : Form
    {
        private System.ComponentModel.IContainer components = null;

        private Label LabelMine;
        private TextBox TextBoxMine;
        private Label LabelTheirs;
        private TextBox TextBoxTheirs;

        private RockPillButton ButtonKeepMine;
        private RockPillButton ButtonKeepTheirs;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ButtonKeepMine = new RockPillButton();
            ButtonKeepTheirs = new RockPillButton();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelMine = new Label();
            TextBoxMine = new TextBox();
            LabelTheirs = new Label();
            TextBoxTheirs = new TextBox();

            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            // === PANEL BODY ===
            LabelMine.Font = new Font("Segoe UI", 14F);
            LabelMine.Location = new Point(16, 8);
            LabelMine.Name = "LabelMine";
            LabelMine.Size = new Size(460, 28);
            LabelMine.Text = Strings.Get("YearPlanConflict_LabelMine_Text");

            TextBoxMine.BackColor = Color.White;
            TextBoxMine.Font = new Font("Segoe UI", 12F);
            TextBoxMine.Location = new Point(16, 40);
            TextBoxMine.Multiline = true;
            TextBoxMine.Name = "TextBoxMine";
            TextBoxMine.ReadOnly = true;
            TextBoxMine.ScrollBars = ScrollBars.Vertical;
            TextBoxMine.Size = new Size(460, 300);

            LabelTheirs.Font = new Font("Segoe UI", 14F);
            LabelTheirs.Location = new Point(492, 8);
            LabelTheirs.Name = "LabelTheirs";
            LabelTheirs.Size = new Size(460, 28);
            LabelTheirs.Text = Strings.Get("YearPlanConflict_LabelTheirs_Text");

            TextBoxTheirs.BackColor = Color.White;
            TextBoxTheirs.Font = new Font("Segoe UI", 12F);
            TextBoxTheirs.Location = new Point(492, 40);
            TextBoxTheirs.Multiline = true;
            TextBoxTheirs.Name = "TextBoxTheirs";
            TextBoxTheirs.ReadOnly = true;
            TextBoxTheirs.ScrollBars = ScrollBars.Vertical;
            TextBoxTheirs.Size = new Size(460, 300);

            // === BOTTOM BAR BUTTONS ===
            ButtonKeepMine.CenterText = true;
            ButtonKeepMine.DialogResult = DialogResult.OK;
            ButtonKeepMine.Font = new Font("Segoe UI Semibold", 12F);
            ButtonKeepMine.IsPrimary = true;
            ButtonKeepMine.Location = new Point(16, 12);
            ButtonKeepMine.Name = "ButtonKeepMine";
            ButtonKeepMine.Size = new Size(220, 48);
            ButtonKeepMine.Text = Strings.Get("YearPlanConflict_ButtonKeepMine_Text");

            ButtonKeepTheirs.CenterText = true;
            ButtonKeepTheirs.DialogResult = DialogResult.No;
            ButtonKeepTheirs.Font = new Font("Segoe UI Semibold", 12F);
            ButtonKeepTheirs.IsLight = true;
            ButtonKeepTheirs.Location = new Point(248, 12);
            ButtonKeepTheirs.Name = "ButtonKeepTheirs";
            ButtonKeepTheirs.Size = new Size(260, 48);
            ButtonKeepTheirs.Text = Strings.Get("YearPlanConflict_ButtonKeepTheirs_Text");

            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(676, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Get("YearPlanConflict_ButtonHelp_Text");
            ButtonHelp.Click += new System.EventHandler(ButtonHelp_Click);

            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(808, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.Get("YearPlanConflict_ButtonClose_Text");

            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonKeepMine);
            RockBottomBar.Controls.Add(ButtonKeepTheirs);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 448);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(980, 72);

            // === HEADER BAR ===
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.Get("YearPlanConflict_LabelBrand_Text");

            LabelPageTitle.Font = new Font("Segoe UI Semibold", 14F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(710, 36);
            LabelPageTitle.Text = Strings.Get("YearPlanConflict_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(980, 64);

            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelMine);
            PanelBody.Controls.Add(TextBoxMine);
            PanelBody.Controls.Add(LabelTheirs);
            PanelBody.Controls.Add(TextBoxTheirs);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(980, 384);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(980, 520);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormYearPlanConflict";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("YearPlanConflict_Form_Text");
            TopMost = true;

            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
