using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    partial class FormRequireNewPassword
    {
        private System.ComponentModel.IContainer components = null;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardPassword;
        private Label LabelPrompt;
        private Label labelNew;
        private TextBox TextBoxNewPassword;
        private Label labelConfirm;
        private TextBox TextBoxNewPasswordConfirm;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonModuleHelp;
        private RockPillButton ButtonCancel;
        private RockPillButton ButtonSave;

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
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardPassword = new RockCardPanel();
            LabelPrompt = new Label();
            labelNew = new Label();
            TextBoxNewPassword = new TextBox();
            labelConfirm = new Label();
            TextBoxNewPasswordConfirm = new TextBox();
            RockBottomBar = new RockBottomBar();
            ButtonModuleHelp = new RockPillButton();
            ButtonCancel = new RockPillButton();
            ButtonSave = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardPassword.SuspendLayout();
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
            RockHeaderBar.Size = new Size(760, 64);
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
            LabelBrand.Text = Strings.RequireNewPassword_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(490, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.RequireNewPassword_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardPassword);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(760, 364);
            PanelBody.TabIndex = 1;
            // 
            // CardPassword
            // 
            CardPassword.BackColor = RockTheme.Card;
            CardPassword.Controls.Add(LabelPrompt);
            CardPassword.Controls.Add(labelNew);
            CardPassword.Controls.Add(TextBoxNewPassword);
            CardPassword.Controls.Add(labelConfirm);
            CardPassword.Controls.Add(TextBoxNewPasswordConfirm);
            CardPassword.Dock = DockStyle.Fill;
            CardPassword.Location = new Point(12, 12);
            CardPassword.Name = "CardPassword";
            CardPassword.Size = new Size(736, 340);
            CardPassword.TabIndex = 0;
            // 
            // LabelPrompt
            // 
            LabelPrompt.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPrompt.ForeColor = RockTheme.Label;
            LabelPrompt.Location = new Point(20, 16);
            LabelPrompt.Name = "LabelPrompt";
            LabelPrompt.Size = new Size(696, 72);
            LabelPrompt.TabIndex = 4;
            LabelPrompt.Text = Strings.RequireNewPassword_LabelPrompt_Text;
            // 
            // labelNew
            // 
            labelNew.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelNew.ForeColor = RockTheme.Label;
            labelNew.Location = new Point(20, 108);
            labelNew.Name = "labelNew";
            labelNew.Size = new Size(280, 36);
            labelNew.TabIndex = 5;
            labelNew.Text = Strings.RequireNewPassword_labelNew_Text;
            labelNew.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxNewPassword
            // 
            TextBoxNewPassword.BackColor = Color.White;
            TextBoxNewPassword.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxNewPassword.ForeColor = RockTheme.Label;
            TextBoxNewPassword.Location = new Point(310, 104);
            TextBoxNewPassword.Name = "TextBoxNewPassword";
            TextBoxNewPassword.Size = new Size(400, 43);
            TextBoxNewPassword.TabIndex = 0;
            TextBoxNewPassword.UseSystemPasswordChar = true;
            // 
            // labelConfirm
            // 
            labelConfirm.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelConfirm.ForeColor = RockTheme.Label;
            labelConfirm.Location = new Point(20, 176);
            labelConfirm.Name = "labelConfirm";
            labelConfirm.Size = new Size(280, 64);
            labelConfirm.TabIndex = 6;
            labelConfirm.Text = Strings.RequireNewPassword_labelConfirm_Text;
            // 
            // TextBoxNewPasswordConfirm
            // 
            TextBoxNewPasswordConfirm.BackColor = Color.White;
            TextBoxNewPasswordConfirm.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxNewPasswordConfirm.ForeColor = RockTheme.Label;
            TextBoxNewPasswordConfirm.Location = new Point(310, 184);
            TextBoxNewPasswordConfirm.Name = "TextBoxNewPasswordConfirm";
            TextBoxNewPasswordConfirm.Size = new Size(400, 43);
            TextBoxNewPasswordConfirm.TabIndex = 1;
            TextBoxNewPasswordConfirm.UseSystemPasswordChar = true;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonCancel);
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 428);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonModuleHelp
            // 
            ButtonModuleHelp.AccessibleName = Strings.RequireNewPassword_ButtonModuleHelp_AccessibleName;
            ButtonModuleHelp.BackColor = RockTheme.Header;
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
            ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonModuleHelp.ForeColor = RockTheme.Danger;
            ButtonModuleHelp.IsDanger = true;
            ButtonModuleHelp.Location = new Point(454, 12);
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.Size = new Size(120, 48);
            ButtonModuleHelp.TabIndex = 4;
            ButtonModuleHelp.TabStop = false;
            ButtonModuleHelp.Text = Strings.RequireNewPassword_ButtonModuleHelp_Text;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Click += ButtonModuleHelp_Click;
            // 
            // ButtonCancel
            // 
            ButtonCancel.BackColor = RockTheme.Header;
            ButtonCancel.CenterText = true;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.FlatStyle = FlatStyle.Flat;
            ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCancel.ForeColor = RockTheme.Header;
            ButtonCancel.IsLight = true;
            ButtonCancel.Location = new Point(586, 12);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(160, 48);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = Strings.RequireNewPassword_ButtonCancel_Text;
            ButtonCancel.UseVisualStyleBackColor = false;
            // 
            // ButtonSave
            // 
            ButtonSave.BackColor = RockTheme.Header;
            ButtonSave.CenterText = true;
            ButtonSave.FlatStyle = FlatStyle.Flat;
            ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSave.ForeColor = Color.White;
            ButtonSave.IsPrimary = true;
            ButtonSave.Location = new Point(282, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new Size(160, 48);
            ButtonSave.TabIndex = 2;
            ButtonSave.Text = Strings.RequireNewPassword_ButtonSave_Text;
            ButtonSave.UseVisualStyleBackColor = false;
            ButtonSave.Click += ButtonSave_Click;
            // 
            // FormRequireNewPassword
            // 
            AcceptButton = ButtonSave;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonCancel;
            ClientSize = new Size(760, 500);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextBoxNewPassword;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormRequireNewPassword";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.RequireNewPassword_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardPassword.ResumeLayout(false);
            CardPassword.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
