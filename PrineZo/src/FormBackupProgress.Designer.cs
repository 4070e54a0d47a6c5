using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;
#pragma warning disable format
namespace PrineZo
{
    public partial class FormBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            HeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelHeader = new Label();
            CardProgress = new PrineZo.UI.RockCardPanel();
            LabelExplain = new Label();
            LabelPassword = new Label();
            TextBoxPassword = new TextBox();
            ButtonShowPassword = new PrineZo.UI.RockPillButton();
            LabelConfirm = new Label();
            TextBoxConfirm = new TextBox();
            ButtonShowConfirm = new PrineZo.UI.RockPillButton();
            CheckBoxRemember = new PrineZo.UI.RockToggle();
            LabelWriteDown = new Label();
            ProgressBarWork = new ProgressBar();
            LabelStatus = new Label();
            BottomBar = new PrineZo.UI.RockBottomBar();
            ButtonStart = new PrineZo.UI.RockPillButton();
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonCancel = new PrineZo.UI.RockPillButton();
            ButtonForget = new PrineZo.UI.RockPillButton();
            HeaderBar.SuspendLayout();
            CardProgress.SuspendLayout();
            BottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // HeaderBar
            // 
            HeaderBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            HeaderBar.Controls.Add(LabelHeader);
            HeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            HeaderBar.ForeColor = System.Drawing.Color.White;
            HeaderBar.Location = new System.Drawing.Point(0, 0);
            HeaderBar.Name = "HeaderBar";
            HeaderBar.Size = new System.Drawing.Size(720, 72);
            // 
            // LabelHeader
            // 
            LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Bold);
            LabelHeader.ForeColor = System.Drawing.Color.White;
            LabelHeader.Location = new System.Drawing.Point(24, 16);
            LabelHeader.Name = "LabelHeader";
            LabelHeader.Size = new System.Drawing.Size(672, 40);
            LabelHeader.Text = Strings.BackupProgress_LabelHeader_Text;;
            // 
            // CardProgress
            // 
            CardProgress.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            CardProgress.Controls.Add(LabelExplain);
            CardProgress.Controls.Add(LabelPassword);
            CardProgress.Controls.Add(TextBoxPassword);
            CardProgress.Controls.Add(ButtonShowPassword);
            CardProgress.Controls.Add(LabelConfirm);
            CardProgress.Controls.Add(TextBoxConfirm);
            CardProgress.Controls.Add(ButtonShowConfirm);
            CardProgress.Controls.Add(CheckBoxRemember);
            CardProgress.Controls.Add(LabelWriteDown);
            CardProgress.Controls.Add(ProgressBarWork);
            CardProgress.Controls.Add(LabelStatus);
            CardProgress.Location = new System.Drawing.Point(16, 84);
            CardProgress.Name = "CardProgress";
            CardProgress.Size = new System.Drawing.Size(688, 360);
            CardProgress.Title = Strings.BackupProgress_Card_Title;;
            // 
            // LabelExplain
            // 
            LabelExplain.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelExplain.Location = new System.Drawing.Point(16, 52);
            LabelExplain.Name = "LabelExplain";
            LabelExplain.Size = new System.Drawing.Size(656, 40);
            LabelExplain.Text = Strings.BackupProgress_LabelExplain_Text;;
            // 
            // LabelPassword
            // 
            LabelPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelPassword.Location = new System.Drawing.Point(16, 104);
            LabelPassword.Name = "LabelPassword";
            LabelPassword.Size = new System.Drawing.Size(180, 28);
            LabelPassword.Text = Strings.BackupProgress_LabelPassword_Text;;
            // 
            // TextBoxPassword
            // 
            TextBoxPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxPassword.Location = new System.Drawing.Point(210, 100);
            TextBoxPassword.Name = "TextBoxPassword";
            TextBoxPassword.Size = new System.Drawing.Size(390, 29);
            TextBoxPassword.UseSystemPasswordChar = true;
            // 
            // ButtonShowPassword
            // 
            ButtonShowPassword.CenterText = true;
            ButtonShowPassword.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonShowPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            ButtonShowPassword.IsLight = true;
            ButtonShowPassword.Location = new System.Drawing.Point(608, 100);
            ButtonShowPassword.Name = "ButtonShowPassword";
            ButtonShowPassword.Size = new System.Drawing.Size(44, 28);
            ButtonShowPassword.TabStop = false;
            ButtonShowPassword.Tag = "TextBoxPassword";
            ButtonShowPassword.Text = "";
            ButtonShowPassword.Click += ButtonShowSecret_Click;
            // 
            // LabelConfirm
            // 
            LabelConfirm.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelConfirm.Location = new System.Drawing.Point(16, 148);
            LabelConfirm.Name = "LabelConfirm";
            LabelConfirm.Size = new System.Drawing.Size(180, 28);
            LabelConfirm.Text = Strings.BackupProgress_LabelConfirm_Text;;
            // 
            // TextBoxConfirm
            // 
            TextBoxConfirm.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxConfirm.Location = new System.Drawing.Point(210, 144);
            TextBoxConfirm.Name = "TextBoxConfirm";
            TextBoxConfirm.Size = new System.Drawing.Size(390, 29);
            TextBoxConfirm.UseSystemPasswordChar = true;
            // 
            // ButtonShowConfirm
            // 
            ButtonShowConfirm.CenterText = true;
            ButtonShowConfirm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonShowConfirm.Font = new System.Drawing.Font("Segoe UI", 12F);
            ButtonShowConfirm.IsLight = true;
            ButtonShowConfirm.Location = new System.Drawing.Point(608, 144);
            ButtonShowConfirm.Name = "ButtonShowConfirm";
            ButtonShowConfirm.Size = new System.Drawing.Size(44, 28);
            ButtonShowConfirm.TabStop = false;
            ButtonShowConfirm.Tag = "TextBoxConfirm";
            ButtonShowConfirm.Text = "";
            ButtonShowConfirm.Click += ButtonShowSecret_Click;
            // 
            // CheckBoxRemember
            // 
            CheckBoxRemember.Font = new System.Drawing.Font("Segoe UI", 12F);
            CheckBoxRemember.Location = new System.Drawing.Point(16, 180);
            CheckBoxRemember.Name = "CheckBoxRemember";
            CheckBoxRemember.Size = new System.Drawing.Size(656, 28);
            CheckBoxRemember.Text = Strings.Backup_RememberPassword;
            // 
            // LabelWriteDown
            // 
            LabelWriteDown.Font = new System.Drawing.Font("Segoe UI", 11F);
            LabelWriteDown.Location = new System.Drawing.Point(16, 212);
            LabelWriteDown.Name = "LabelWriteDown";
            LabelWriteDown.Size = new System.Drawing.Size(656, 32);
            LabelWriteDown.Text = Strings.Backup_WriteDownPassword;
            // 
            // ProgressBarWork
            // 
            ProgressBarWork.Location = new System.Drawing.Point(16, 248);
            ProgressBarWork.Name = "ProgressBarWork";
            ProgressBarWork.Size = new System.Drawing.Size(656, 28);
            // 
            // LabelStatus
            // 
            LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelStatus.Location = new System.Drawing.Point(16, 280);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(656, 68);
            LabelStatus.Text = "";
            // 
            // BottomBar
            // 
            BottomBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            BottomBar.Controls.Add(ButtonStart);
            BottomBar.Controls.Add(ButtonHelp);
            BottomBar.Controls.Add(ButtonCancel);
            BottomBar.Controls.Add(ButtonForget);
            BottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            BottomBar.Location = new System.Drawing.Point(0, 460);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new System.Drawing.Size(720, 80);
            // 
            // ButtonStart
            // 
            ButtonStart.AutoSize = false;
            ButtonStart.CenterText = true;
            ButtonStart.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ButtonStart.IsPrimary = true;
            ButtonStart.Location = new System.Drawing.Point(16, 16);
            ButtonStart.Name = "ButtonStart";
            ButtonStart.Size = new System.Drawing.Size(130, 48);
            ButtonStart.Text = Strings.BackupProgress_ButtonStart_Text;;
            ButtonStart.Click += ButtonStart_Click;
            // 
            // ButtonHelp
            // 
            ButtonHelp.AutoSize = false;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(416, 16);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.Text = Strings.BackupProgress_ButtonHelp_Text;;
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // ButtonCancel
            // 
            ButtonCancel.AutoSize = false;
            ButtonCancel.CenterText = true;
            ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ButtonCancel.IsLight = true;
            ButtonCancel.Location = new System.Drawing.Point(548, 16);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(160, 48);
            ButtonCancel.Text = Strings.BackupProgress_ButtonCancel_Text;;
            ButtonCancel.Click += ButtonCancel_Click;
            // 
            // ButtonForget
            // 
            ButtonForget.AutoSize = false;
            ButtonForget.CenterText = true;
            ButtonForget.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            ButtonForget.IsLight = true;
            ButtonForget.Location = new System.Drawing.Point(158, 16);
            ButtonForget.Name = "ButtonForget";
            ButtonForget.Size = new System.Drawing.Size(246, 48);
            ButtonForget.Text = Strings.Backup_ForgetPassword;
            ButtonForget.Click += ButtonForget_Click;
            // 
            // FormBackupProgress
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
            CancelButton = ButtonCancel;
            ClientSize = new System.Drawing.Size(720, 540);
            Controls.Add(CardProgress);
            Controls.Add(HeaderBar);
            Controls.Add(BottomBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBackupProgress";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = Strings.BackupProgress_Form_Text;;
            Shown += FormBackupProgress_Shown;
            HeaderBar.ResumeLayout(false);
            CardProgress.ResumeLayout(false);
            CardProgress.PerformLayout();
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
        private PrineZo.UI.RockHeaderBar HeaderBar;
        private Label LabelHeader;
        private PrineZo.UI.RockCardPanel CardProgress;
        private Label LabelExplain;
        private Label LabelPassword;
        private TextBox TextBoxPassword;
        private PrineZo.UI.RockPillButton ButtonShowPassword;
        private Label LabelConfirm;
        private TextBox TextBoxConfirm;
        private PrineZo.UI.RockPillButton ButtonShowConfirm;
        private PrineZo.UI.RockToggle CheckBoxRemember;
        private Label LabelWriteDown;
        private ProgressBar ProgressBarWork;
        private Label LabelStatus;
        private PrineZo.UI.RockBottomBar BottomBar;
        private PrineZo.UI.RockPillButton ButtonStart;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonCancel;
        private PrineZo.UI.RockPillButton ButtonForget;
    }
}
