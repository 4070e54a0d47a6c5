using PrineZo.UI;

namespace PrineZo.Forms
{
    partial class FormSecondSignInSetup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private PrineZo.UI.RockHeaderBar HeaderBar;
        private System.Windows.Forms.Label LabelHeader;
        private PrineZo.UI.RockCardPanel PanelSetup;
        private System.Windows.Forms.Label LabelIntro;
        private System.Windows.Forms.PictureBox PictureQr;
        private System.Windows.Forms.Label LabelKey;
        private System.Windows.Forms.TextBox TextBoxKey;
        private System.Windows.Forms.Label LabelConfirm;
        private System.Windows.Forms.TextBox TextBoxCode;
        private System.Windows.Forms.CheckBox CheckSms;
        private System.Windows.Forms.CheckBox CheckEmail;
        private System.Windows.Forms.Label LabelStatus;
        private PrineZo.UI.RockPillButton ButtonSave;
        private PrineZo.UI.RockPillButton ButtonCancel;
        private PrineZo.UI.RockCardPanel PanelCodes;
        private System.Windows.Forms.Label LabelCodes;
        private System.Windows.Forms.TextBox TextBoxCodes;
        private PrineZo.UI.RockPillButton ButtonSavedCodes;

        private void InitializeComponent()
        {
            HeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelHeader = new System.Windows.Forms.Label();
            PanelSetup = new PrineZo.UI.RockCardPanel();
            LabelIntro = new System.Windows.Forms.Label();
            PictureQr = new System.Windows.Forms.PictureBox();
            LabelKey = new System.Windows.Forms.Label();
            TextBoxKey = new System.Windows.Forms.TextBox();
            LabelConfirm = new System.Windows.Forms.Label();
            TextBoxCode = new System.Windows.Forms.TextBox();
            CheckSms = new System.Windows.Forms.CheckBox();
            CheckEmail = new System.Windows.Forms.CheckBox();
            LabelStatus = new System.Windows.Forms.Label();
            ButtonSave = new PrineZo.UI.RockPillButton();
            ButtonCancel = new PrineZo.UI.RockPillButton();
            PanelCodes = new PrineZo.UI.RockCardPanel();
            LabelCodes = new System.Windows.Forms.Label();
            TextBoxCodes = new System.Windows.Forms.TextBox();
            ButtonSavedCodes = new PrineZo.UI.RockPillButton();

            HeaderBar.SuspendLayout();
            PanelSetup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureQr).BeginInit();
            PanelCodes.SuspendLayout();
            SuspendLayout();

            //
            // HeaderBar
            //
            HeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            HeaderBar.Controls.Add(LabelHeader);
            HeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            HeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            HeaderBar.Location = new System.Drawing.Point(0, 0);
            HeaderBar.Name = "HeaderBar";
            HeaderBar.Size = new System.Drawing.Size(760, 64);

            //
            // LabelHeader
            //
            LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            LabelHeader.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelHeader.Location = new System.Drawing.Point(16, 14);
            LabelHeader.Name = "LabelHeader";
            LabelHeader.Size = new System.Drawing.Size(720, 36);
            LabelHeader.Text = Strings.SecondStep_Form_Text;

            //
            // PanelSetup
            //
            PanelSetup.BackColor = PrineZo.UI.RockTheme.Card;
            PanelSetup.Controls.Add(LabelIntro);
            PanelSetup.Controls.Add(PictureQr);
            PanelSetup.Controls.Add(LabelKey);
            PanelSetup.Controls.Add(TextBoxKey);
            PanelSetup.Controls.Add(LabelConfirm);
            PanelSetup.Controls.Add(TextBoxCode);
            PanelSetup.Controls.Add(CheckSms);
            PanelSetup.Controls.Add(CheckEmail);
            PanelSetup.Controls.Add(LabelStatus);
            PanelSetup.Controls.Add(ButtonSave);
            PanelSetup.Controls.Add(ButtonCancel);
            PanelSetup.Location = new System.Drawing.Point(16, 80);
            PanelSetup.Name = "PanelSetup";
            PanelSetup.Size = new System.Drawing.Size(728, 560);

            //
            // LabelIntro
            //
            LabelIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelIntro.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelIntro.Location = new System.Drawing.Point(16, 16);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Size = new System.Drawing.Size(400, 96);
            LabelIntro.Text = Strings.SecondStep_Intro;

            //
            // PictureQr
            //
            PictureQr.Location = new System.Drawing.Point(440, 16);
            PictureQr.Name = "PictureQr";
            PictureQr.Size = new System.Drawing.Size(260, 260);
            PictureQr.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            PictureQr.TabStop = false;

            //
            // LabelKey
            //
            LabelKey.AutoSize = true;
            LabelKey.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            LabelKey.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelKey.Location = new System.Drawing.Point(16, 128);
            LabelKey.Name = "LabelKey";
            LabelKey.Text = Strings.SecondStep_LabelKey_Text;

            //
            // TextBoxKey
            //
            TextBoxKey.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxKey.Location = new System.Drawing.Point(16, 160);
            TextBoxKey.Name = "TextBoxKey";
            TextBoxKey.ReadOnly = true;
            TextBoxKey.Size = new System.Drawing.Size(400, 29);

            //
            // LabelConfirm
            //
            LabelConfirm.AutoSize = true;
            LabelConfirm.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            LabelConfirm.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelConfirm.Location = new System.Drawing.Point(16, 208);
            LabelConfirm.Name = "LabelConfirm";
            LabelConfirm.Text = Strings.SecondStep_LabelCode_Text;

            //
            // TextBoxCode
            //
            TextBoxCode.Font = new System.Drawing.Font("Segoe UI", 16F);
            TextBoxCode.Location = new System.Drawing.Point(16, 240);
            TextBoxCode.Name = "TextBoxCode";
            TextBoxCode.Size = new System.Drawing.Size(200, 36);

            //
            // CheckSms
            //
            CheckSms.AutoSize = false;
            CheckSms.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            CheckSms.ForeColor = PrineZo.UI.RockTheme.Label;
            CheckSms.Location = new System.Drawing.Point(16, 296);
            CheckSms.Name = "CheckSms";
            CheckSms.Size = new System.Drawing.Size(400, 36);
            CheckSms.Text = Strings.SecondStep_CheckSms_Text;

            //
            // CheckEmail
            //
            CheckEmail.AutoSize = false;
            CheckEmail.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            CheckEmail.ForeColor = PrineZo.UI.RockTheme.Label;
            CheckEmail.Location = new System.Drawing.Point(16, 340);
            CheckEmail.Name = "CheckEmail";
            CheckEmail.Size = new System.Drawing.Size(400, 36);
            CheckEmail.Text = Strings.SecondStep_CheckEmail_Text;

            //
            // LabelStatus
            //
            LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelStatus.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelStatus.Location = new System.Drawing.Point(16, 388);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(696, 48);

            //
            // ButtonSave
            //
            ButtonSave.CenterText = true;
            ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ButtonSave.IsPrimary = true;
            ButtonSave.Location = new System.Drawing.Point(16, 448);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new System.Drawing.Size(280, 48);
            ButtonSave.Text = Strings.SecondStep_ButtonSave_Text;
            ButtonSave.Click += new System.EventHandler(ButtonSave_Click);

            //
            // ButtonCancel
            //
            ButtonCancel.CenterText = true;
            ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ButtonCancel.IsLight = true;
            ButtonCancel.Location = new System.Drawing.Point(312, 448);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(180, 48);
            ButtonCancel.Text = Strings.SecondStep_ButtonCancel_Text;
            ButtonCancel.Click += new System.EventHandler(ButtonCancel_Click);

            //
            // PanelCodes
            //
            PanelCodes.BackColor = PrineZo.UI.RockTheme.Card;
            PanelCodes.Controls.Add(LabelCodes);
            PanelCodes.Controls.Add(TextBoxCodes);
            PanelCodes.Controls.Add(ButtonSavedCodes);
            PanelCodes.Location = new System.Drawing.Point(16, 80);
            PanelCodes.Name = "PanelCodes";
            PanelCodes.Size = new System.Drawing.Size(728, 560);
            PanelCodes.Visible = false;

            //
            // LabelCodes
            //
            LabelCodes.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelCodes.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelCodes.Location = new System.Drawing.Point(16, 16);
            LabelCodes.Name = "LabelCodes";
            LabelCodes.Size = new System.Drawing.Size(696, 80);
            LabelCodes.Text = Strings.SecondStep_CodesIntro;

            //
            // TextBoxCodes
            //
            TextBoxCodes.Font = new System.Drawing.Font("Segoe UI", 16F);
            TextBoxCodes.Location = new System.Drawing.Point(16, 112);
            TextBoxCodes.Multiline = true;
            TextBoxCodes.Name = "TextBoxCodes";
            TextBoxCodes.ReadOnly = true;
            TextBoxCodes.Size = new System.Drawing.Size(696, 280);

            //
            // ButtonSavedCodes
            //
            ButtonSavedCodes.CenterText = true;
            ButtonSavedCodes.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ButtonSavedCodes.IsPrimary = true;
            ButtonSavedCodes.Location = new System.Drawing.Point(16, 420);
            ButtonSavedCodes.Name = "ButtonSavedCodes";
            ButtonSavedCodes.Size = new System.Drawing.Size(360, 48);
            ButtonSavedCodes.Text = Strings.SecondStep_ButtonSavedCodes_Text;
            ButtonSavedCodes.Click += new System.EventHandler(ButtonSavedCodes_Click);

            //
            // FormSecondSignInSetup
            //
            AcceptButton = ButtonSave;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonCancel;
            ClientSize = new System.Drawing.Size(760, 660);
            Controls.Add(PanelCodes);
            Controls.Add(PanelSetup);
            Controls.Add(HeaderBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSecondSignInSetup";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = Strings.SecondStep_Form_Text;

            HeaderBar.ResumeLayout(false);
            PanelSetup.ResumeLayout(false);
            PanelSetup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)PictureQr).EndInit();
            PanelCodes.ResumeLayout(false);
            PanelCodes.PerformLayout();
            ResumeLayout(false);
        }
    }
}
