using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo {
    partial class FormClerkDuplicate {
        IContainer components;
        ToolTip ToolTipDuplicate;
        RockHeaderBar RockHeaderBar;
        Label LabelPageTitle;
        Panel PanelBody;
        Label LabelPrompt;
        RockBottomBar RockBottomBar;
        RockPillButton ButtonYes;
        RockPillButton ButtonNo;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ToolTipDuplicate = new System.Windows.Forms.ToolTip(this.components);
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.LabelPrompt = new System.Windows.Forms.Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonYes = new PrineZo.UI.RockPillButton();
            this.ButtonNo = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // RockHeaderBar
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(720, 64);
            this.RockHeaderBar.TabIndex = 0;

            // LabelPageTitle
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(16, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(688, 40);
            this.LabelPageTitle.TabIndex = 0;
            this.LabelPageTitle.Text = Strings.ClerkDuplicate_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;

            // PanelBody
            this.PanelBody.AutoScroll = false;
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelPrompt);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new Padding(16);
            this.PanelBody.Size = new Size(720, 204);
            this.PanelBody.TabIndex = 1;

            // LabelPrompt
            this.LabelPrompt.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPrompt.ForeColor = RockTheme.Label;
            this.LabelPrompt.Location = new Point(16, 16);
            this.LabelPrompt.Name = "LabelPrompt";
            this.LabelPrompt.Size = new Size(688, 140);
            this.LabelPrompt.TabIndex = 0;
            this.LabelPrompt.Text = Strings.ClerkFile_Duplicate;

            // RockBottomBar
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonYes);
            this.RockBottomBar.Controls.Add(this.ButtonNo);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Location = new Point(0, 268);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(720, 72);
            this.RockBottomBar.TabIndex = 2;

            // ButtonYes - solid green
            this.ButtonYes.BackColor = Color.FromArgb(0x16, 0xA3, 0x4A);
            this.ButtonYes.CenterText = true;
            this.ButtonYes.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonYes.ForeColor = Color.White;
            this.ButtonYes.Location = new Point(16, 12);
            this.ButtonYes.Name = "ButtonYes";
            this.ButtonYes.Size = new Size(180, 48);
            this.ButtonYes.TabIndex = 1;
            this.ButtonYes.Text = Strings.ClerkDuplicate_ButtonYes_Text;
            this.ToolTipDuplicate.SetToolTip(this.ButtonYes, Strings.ClerkDuplicate_ButtonYes_ToolTip);
            this.ButtonYes.Click += new System.EventHandler(this.ButtonYes_Click);

            // ButtonNo
            this.ButtonNo.CenterText = true;
            this.ButtonNo.DialogResult = DialogResult.No;
            this.ButtonNo.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonNo.ForeColor = Color.White;
            this.ButtonNo.IsPrimary = true;
            this.ButtonNo.Location = new Point(400, 12);
            this.ButtonNo.Name = "ButtonNo";
            this.ButtonNo.Size = new Size(304, 48);
            this.ButtonNo.TabIndex = 0;
            this.ButtonNo.Text = Strings.ClerkDuplicate_ButtonNo_Text;
            this.ToolTipDuplicate.SetToolTip(this.ButtonNo, Strings.ClerkDuplicate_ButtonNo_ToolTip);
            this.ButtonNo.Click += new System.EventHandler(this.ButtonNo_Click);

            // FormClerkDuplicate
            this.AcceptButton = this.ButtonNo;     // Enter keeps the safe choice
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonNo;
            this.ClientSize = new Size(720, 340);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormClerkDuplicate";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.ClerkDuplicate_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
