using PrineZo.UI;

namespace PrineZo.HelpForms
{
    partial class FormGivingDrivesHelp
    {
        private System.ComponentModel.IContainer components = null;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonAnnunciateHelp;
        private RockPillButton ButtonUserManual;
        private RockPillButton ButtonCloseHelp;
        private RockPillButton ButtonAskLorleVel;
        private RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private RockCardPanel CardHelp;
        private System.Windows.Forms.RichTextBox RichTextBoxHelp;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.RockBottomBar = new RockBottomBar();
            this.ButtonAnnunciateHelp = new RockPillButton();
            this.ButtonUserManual = new RockPillButton();
            this.ButtonCloseHelp = new RockPillButton();
            this.ButtonAskLorleVel = new RockPillButton();
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardHelp = new RockCardPanel();
            this.RichTextBoxHelp = new System.Windows.Forms.RichTextBox();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardHelp.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // ----- bottom bar -----
            this.ButtonAnnunciateHelp.CenterText = true;
            this.ButtonAnnunciateHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonAnnunciateHelp.IsLight = true;
            this.ButtonAnnunciateHelp.Location = new System.Drawing.Point(16, 12);
            this.ButtonAnnunciateHelp.Name = "ButtonAnnunciateHelp";
            this.ButtonAnnunciateHelp.Size = new System.Drawing.Size(220, 48);
            this.ButtonAnnunciateHelp.Text = Strings.Get("GivingDrivesHelp_ButtonAnnunciateHelp_Text");
            this.ButtonAnnunciateHelp.Click += new System.EventHandler(this.ButtonAnnunciateHelp_Click);

            // ButtonUserManual
            this.ButtonUserManual.CenterText = true;
            this.ButtonUserManual.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonUserManual.IsLight = true;
            this.ButtonUserManual.Location = new System.Drawing.Point(248, 12);
            this.ButtonUserManual.Name = "ButtonUserManual";
            this.ButtonUserManual.Size = new System.Drawing.Size(200, 48);
            this.ButtonUserManual.Text = Strings.Get("GivingDrivesHelp_ButtonUserManual_Text");
            this.ButtonUserManual.Click += new System.EventHandler(this.ButtonUserManual_Click);

            // ButtonAskLorleVel
            this.ButtonAskLorleVel.CenterText = true;
            this.ButtonAskLorleVel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonAskLorleVel.IsLight = true;
            this.ButtonAskLorleVel.Location = new System.Drawing.Point(468, 12);
            this.ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            this.ButtonAskLorleVel.Size = new System.Drawing.Size(220, 48);
            this.ButtonAskLorleVel.Text = Strings.Get("GivingDrivesHelp_ButtonAskLorleVel_Text");
            this.ButtonAskLorleVel.Visible = false;
            this.ButtonAskLorleVel.Click += new System.EventHandler(this.ButtonAskLorleVel_Click);

            // ButtonCloseHelp
            this.ButtonCloseHelp.CenterText = true;
            this.ButtonCloseHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonCloseHelp.ForeColor = System.Drawing.Color.White;
            this.ButtonCloseHelp.IsPrimary = true;
            this.ButtonCloseHelp.Location = new System.Drawing.Point(744, 12);
            this.ButtonCloseHelp.Name = "ButtonCloseHelp";
            this.ButtonCloseHelp.Size = new System.Drawing.Size(160, 48);
            this.ButtonCloseHelp.Text = Strings.Get("GivingDrivesHelp_ButtonCloseHelp_Text");
            this.ButtonCloseHelp.Click += new System.EventHandler(this.ButtonCloseHelp_Click);

            // ----- header -----
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(920, 64);

            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.Text = Strings.Get("GivingDrivesHelp_LabelBrand_Text");

            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(650, 36);
            this.LabelPageTitle.Text = Strings.Get("GivingDrivesHelp_LabelPageTitle_Text");
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // ----- body and card -----
            this.RichTextBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RichTextBoxHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RichTextBoxHelp.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.RichTextBoxHelp.Location = new System.Drawing.Point(12, 48);
            this.RichTextBoxHelp.Name = "RichTextBoxHelp";
            this.RichTextBoxHelp.ReadOnly = true;
            this.RichTextBoxHelp.Size = new System.Drawing.Size(860, 340);
            this.RichTextBoxHelp.TabStop = false;

            this.CardHelp.Controls.Add(this.RichTextBoxHelp);
            this.CardHelp.Location = new System.Drawing.Point(16, 12);
            this.CardHelp.Name = "CardHelp";
            this.CardHelp.Size = new System.Drawing.Size(888, 400);
            this.CardHelp.Title = Strings.Get("GivingDrivesHelp_LabelPageTitle_Text");

            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardHelp);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(920, 424);

            // ----- bottom bar -----
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonAnnunciateHelp);
            this.RockBottomBar.Controls.Add(this.ButtonUserManual);
            this.RockBottomBar.Controls.Add(this.ButtonAskLorleVel);
            this.RockBottomBar.Controls.Add(this.ButtonCloseHelp);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 488);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(920, 72);

            // ----- form -----
            this.CancelButton = this.ButtonCloseHelp;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(920, 560);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGivingDrivesHelp";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Strings.Get("GivingDrivesHelp_Form_Text");
            this.ActiveControl = this.ButtonCloseHelp;
            this.RockHeaderBar.ResumeLayout(false);
            this.CardHelp.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
