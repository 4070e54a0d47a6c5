using PrineZo;
using PrineZo.UI;

namespace PrineZo
{
    partial class FormUrgentStageAlert
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            LabelHelp = new System.Windows.Forms.Label();
            LabelAlert = new System.Windows.Forms.Label();
            TextBoxAlert = new System.Windows.Forms.TextBox();
            LabelNotice = new System.Windows.Forms.Label();
            LabelStatus = new System.Windows.Forms.Label();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonShow = new PrineZo.UI.RockPillButton();
            ButtonClear = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1000, 64);
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.Text = Strings.UrgentStageAlert_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(720, 36);
            LabelPageTitle.Text = Strings.UrgentStageAlert_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelHelp);
            PanelBody.Controls.Add(LabelAlert);
            PanelBody.Controls.Add(TextBoxAlert);
            PanelBody.Controls.Add(LabelNotice);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            //
            // LabelHelp
            //
            LabelHelp.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelHelp.ForeColor = RockTheme.Label;
            LabelHelp.Location = new System.Drawing.Point(24, 16);
            LabelHelp.Name = "LabelHelp";
            LabelHelp.Size = new System.Drawing.Size(952, 72);
            LabelHelp.Text = Strings.UrgentStageAlert_LabelHelp_Text;
            //
            // LabelAlert
            //
            LabelAlert.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelAlert.ForeColor = RockTheme.Label;
            LabelAlert.Location = new System.Drawing.Point(24, 96);
            LabelAlert.Name = "LabelAlert";
            LabelAlert.Size = new System.Drawing.Size(420, 24);
            LabelAlert.Text = Strings.UrgentStageAlert_LabelAlert_Text;
            //
            // TextBoxAlert
            //
            TextBoxAlert.Font = new System.Drawing.Font("Segoe UI", 14F);
            TextBoxAlert.Location = new System.Drawing.Point(24, 124);
            TextBoxAlert.MaxLength = 400;
            TextBoxAlert.Multiline = true;
            TextBoxAlert.Name = "TextBoxAlert";
            TextBoxAlert.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            TextBoxAlert.Size = new System.Drawing.Size(952, 96);
            //
            // LabelNotice
            //
            LabelNotice.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelNotice.ForeColor = RockTheme.Label;
            LabelNotice.Location = new System.Drawing.Point(24, 228);
            LabelNotice.Name = "LabelNotice";
            LabelNotice.Size = new System.Drawing.Size(952, 56);
            //
            // LabelStatus
            //
            LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            LabelStatus.ForeColor = RockTheme.Label;
            LabelStatus.Location = new System.Drawing.Point(24, 288);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(952, 36);
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonShow);
            RockBottomBar.Controls.Add(ButtonClear);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(1000, 72);
            //
            // ButtonShow
            //
            ButtonShow.CenterText = true;
            ButtonShow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonShow.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            ButtonShow.ForeColor = System.Drawing.Color.White;
            ButtonShow.IsPrimary = true;
            ButtonShow.Location = new System.Drawing.Point(16, 12);
            ButtonShow.Name = "ButtonShow";
            ButtonShow.Size = new System.Drawing.Size(340, 48);
            ButtonShow.Text = Strings.UrgentStageAlert_ButtonShow_Text;
            ButtonShow.UseVisualStyleBackColor = false;
            ButtonShow.Click += new System.EventHandler(ButtonShow_Click);
            //
            // ButtonClear
            //
            ButtonClear.CenterText = true;
            ButtonClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonClear.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            ButtonClear.ForeColor = RockTheme.Header;
            ButtonClear.IsLight = true;
            ButtonClear.Location = new System.Drawing.Point(368, 12);
            ButtonClear.Name = "ButtonClear";
            ButtonClear.Size = new System.Drawing.Size(420, 48);
            ButtonClear.Text = Strings.UrgentStageAlert_ButtonClear_Text;
            ButtonClear.UseVisualStyleBackColor = false;
            ButtonClear.Click += new System.EventHandler(ButtonClear_Click);
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(804, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.Text = Strings.UrgentStageAlert_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += new System.EventHandler(ButtonClose_Click);
            //
            // FormUrgentStageAlert
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new System.Drawing.Size(1000, 480);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormUrgentStageAlert";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = Strings.UrgentStageAlert_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelHelp;
        private System.Windows.Forms.Label LabelAlert;
        private System.Windows.Forms.TextBox TextBoxAlert;
        private System.Windows.Forms.Label LabelNotice;
        private System.Windows.Forms.Label LabelStatus;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonShow;
        private PrineZo.UI.RockPillButton ButtonClear;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}
