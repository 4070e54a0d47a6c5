using PrineZo.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormImportReplaceConfirm
    {
        private System.ComponentModel.IContainer components = null;
        
        private RockHeaderBar HeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Label LabelExplain;
        private Label LabelConfirmation;
        private TextBox TextBoxConfirmation;
        private Label LabelStatus;
        private RockBottomBar BottomBar;
        private RockPillButton ButtonCancel;
        private RockPillButton ButtonReplace;
        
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
            this.HeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.LabelExplain = new Label();
            this.LabelConfirmation = new Label();
            this.TextBoxConfirmation = new TextBox();
            this.LabelStatus = new Label();
            this.BottomBar = new RockBottomBar();
            this.ButtonCancel = new RockPillButton();
            this.ButtonReplace = new RockPillButton();

            this.HeaderBar.SuspendLayout();
            this.BottomBar.SuspendLayout();
            this.SuspendLayout();
            
            // HeaderBar
            this.HeaderBar.BackColor = RockTheme.Header;
            this.HeaderBar.Controls.Add(this.LabelBrand);
            this.HeaderBar.Controls.Add(this.LabelPageTitle);
            this.HeaderBar.Dock = DockStyle.Top;
            this.HeaderBar.ForeColor = RockTheme.HeaderText;
            this.HeaderBar.Location = new Point(0, 0);
            this.HeaderBar.Name = "HeaderBar";
            this.HeaderBar.Size = new Size(720, 64);
            
            // LabelBrand
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.ImportReplaceConfirm_LabelBrand_Text;
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            
            // LabelPageTitle
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(450, 40);
            this.LabelPageTitle.Text = Strings.ImportReplaceConfirm_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            // LabelExplain
            this.LabelExplain.Font = new Font("Segoe UI", 12F);
            this.LabelExplain.ForeColor = RockTheme.Label;
            this.LabelExplain.Location = new Point(24, 80);
            this.LabelExplain.Name = "LabelExplain";
            this.LabelExplain.Size = new Size(672, 180);
            this.LabelExplain.Text = "";

            // LabelConfirmation
            this.LabelConfirmation.Font = new Font("Segoe UI", 12F);
            this.LabelConfirmation.ForeColor = RockTheme.Label;
            this.LabelConfirmation.Location = new Point(24, 272);
            this.LabelConfirmation.Name = "LabelConfirmation";
            this.LabelConfirmation.Size = new Size(200, 28);
            this.LabelConfirmation.Text = Strings.ImportReplaceConfirm_LabelConfirmation_Text;

            // TextBoxConfirmation
            this.TextBoxConfirmation.Font = new Font("Segoe UI", 12F);
            this.TextBoxConfirmation.Location = new Point(24, 304);
            this.TextBoxConfirmation.Name = "TextBoxConfirmation";
            this.TextBoxConfirmation.Size = new Size(280, 29);

            // LabelStatus
            this.LabelStatus.Font = new Font("Segoe UI", 12F);
            this.LabelStatus.ForeColor = RockTheme.Danger;
            this.LabelStatus.Location = new Point(24, 344);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new Size(672, 48);
            this.LabelStatus.Text = "";

            // BottomBar
            this.BottomBar.BackColor = RockTheme.Header;
            this.BottomBar.Controls.Add(this.ButtonCancel);
            this.BottomBar.Controls.Add(this.ButtonReplace);
            this.BottomBar.Dock = DockStyle.Bottom;
            this.BottomBar.ForeColor = RockTheme.HeaderText;
            this.BottomBar.Location = new Point(0, 408);
            this.BottomBar.Name = "BottomBar";
            this.BottomBar.Size = new Size(720, 72);
            
            // ButtonCancel
            this.ButtonCancel.CenterText = true;
            this.ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonCancel.ForeColor = RockTheme.Header;
            this.ButtonCancel.IsLight = true;
            this.ButtonCancel.Location = new Point(584, 12);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(120, 48);
            this.ButtonCancel.Text = Strings.ImportReplaceConfirm_ButtonCancel_Text;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            
            // ButtonReplace
            this.ButtonReplace.CenterText = true;
            this.ButtonReplace.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonReplace.ForeColor = RockTheme.Danger;
            this.ButtonReplace.IsDanger = true;
            this.ButtonReplace.Location = new Point(412, 12);
            this.ButtonReplace.Name = "ButtonReplace";
            this.ButtonReplace.Size = new Size(160, 48);
            this.ButtonReplace.Text = Strings.ImportReplaceConfirm_ButtonReplace_Text;
            this.ButtonReplace.Click += new System.EventHandler(this.ButtonReplace_Click);

            // FormImportReplaceConfirm
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new Size(720, 480);
            this.Controls.Add(this.LabelExplain);
            this.Controls.Add(this.LabelConfirmation);
            this.Controls.Add(this.TextBoxConfirmation);
            this.Controls.Add(this.LabelStatus);
            this.Controls.Add(this.BottomBar);
            this.Controls.Add(this.HeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormImportReplaceConfirm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.ImportReplaceConfirm_Form_Text;

            this.HeaderBar.ResumeLayout(false);
            this.BottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
