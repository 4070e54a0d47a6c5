using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo {
    partial class FormClerkDocumentsSettings {
        IContainer components;
        ToolTip ToolTipSettingsDialog;
        RockHeaderBar RockHeaderBar;
        Label LabelBrand;
        Label LabelPageTitle;
        Panel PanelBody;
        ClerkDocumentsSettingsControl ClerkSettings;
        RockBottomBar RockBottomBar;
        RockPillButton ButtonClose;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ToolTipSettingsDialog = new System.Windows.Forms.ToolTip(this.components);
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.ClerkSettings = new ClerkDocumentsSettingsControl();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // RockHeaderBar
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(1040, 64);
            this.RockHeaderBar.TabIndex = 0;

            // LabelBrand
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(240, 32);
            this.LabelBrand.Text = Strings.ClerkDocumentsSettings_LabelBrand_Text;
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            // LabelPageTitle
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(280, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(740, 40);
            this.LabelPageTitle.Text = Strings.ClerkDocumentsSettings_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            // PanelBody
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.ClerkSettings);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new Padding(8);
            this.PanelBody.Size = new Size(1040, 624);
            this.PanelBody.TabIndex = 1;

            // ClerkSettings
            this.ClerkSettings.Dock = DockStyle.Fill;
            this.ClerkSettings.Location = new Point(8, 8);
            this.ClerkSettings.Name = "ClerkSettings";
            this.ClerkSettings.Size = new Size(1024, 608);
            this.ClerkSettings.TabIndex = 0;

            // RockBottomBar
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Location = new Point(0, 688);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(1040, 72);
            this.RockBottomBar.TabIndex = 2;

            // ButtonClose - the primary button
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = DialogResult.Cancel;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonClose.ForeColor = Color.White;
            this.ButtonClose.IsPrimary = true;
            this.ButtonClose.Location = new Point(824, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(200, 48);
            this.ButtonClose.TabIndex = 0;
            this.ButtonClose.Text = Strings.ClerkDocumentsSettings_ButtonClose_Text;
            this.ToolTipSettingsDialog.SetToolTip(this.ButtonClose, Strings.ClerkDocumentsSettings_ButtonClose_ToolTip);
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);

            // FormClerkDocumentsSettings
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new Size(1040, 760);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormClerkDocumentsSettings";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Strings.ClerkDocumentsSettings_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
