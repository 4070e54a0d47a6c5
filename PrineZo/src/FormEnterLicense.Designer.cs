using PrineZo.UI;

namespace PrineZo
{
    partial class FormEnterLicense
    {
        private System.ComponentModel.IContainer components = null;

        private RockStyleHeader RockStyleHeader;
        private System.Windows.Forms.Panel PanelBody;
        private RockCardPanel PanelCard;
        private System.Windows.Forms.Label LabelInstructions;
        private System.Windows.Forms.TextBox TextBoxLicense;
        private System.Windows.Forms.Label LabelLicenseMessage;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonModuleHelp;
        private RockPillButton ButtonBrowse;
        private RockPillButton ButtonActivate;
        private RockPillButton ButtonClose;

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
            RockStyleHeader = new RockStyleHeader();
            PanelBody = new System.Windows.Forms.Panel();
            PanelCard = new RockCardPanel();
            LabelInstructions = new System.Windows.Forms.Label();
            TextBoxLicense = new System.Windows.Forms.TextBox();
            LabelLicenseMessage = new System.Windows.Forms.Label();
            RockBottomBar = new RockBottomBar();
            ButtonModuleHelp = new RockPillButton();
            ButtonBrowse = new RockPillButton();
            ButtonClose = new RockPillButton();
            ButtonActivate = new RockPillButton();
            PanelBody.SuspendLayout();
            PanelCard.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockStyleHeader
            // 
            RockStyleHeader.BackColor = RockTheme.Header;
            RockStyleHeader.Dock = System.Windows.Forms.DockStyle.Top;
            RockStyleHeader.ForeColor = RockTheme.HeaderText;
            RockStyleHeader.Location = new System.Drawing.Point(0, 0);
            RockStyleHeader.Margin = new System.Windows.Forms.Padding(0);
            RockStyleHeader.Name = "RockStyleHeader";
            RockStyleHeader.PageTitle = "Enter License";
            RockStyleHeader.Size = new System.Drawing.Size(860, 64);
            RockStyleHeader.TabIndex = 0;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(PanelCard);
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new System.Windows.Forms.Padding(12);
            PanelBody.Size = new System.Drawing.Size(860, 384);
            PanelBody.TabIndex = 1;
            // 
            // PanelCard
            // 
            PanelCard.BackColor = RockTheme.Card;
            PanelCard.Controls.Add(LabelInstructions);
            PanelCard.Controls.Add(TextBoxLicense);
            PanelCard.Controls.Add(LabelLicenseMessage);
            PanelCard.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelCard.Location = new System.Drawing.Point(12, 12);
            PanelCard.Name = "PanelCard";
            PanelCard.Size = new System.Drawing.Size(836, 360);
            PanelCard.TabIndex = 0;
            // 
            // LabelInstructions
            // 
            LabelInstructions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            LabelInstructions.BackColor = RockTheme.Card;
            LabelInstructions.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelInstructions.ForeColor = RockTheme.Label;
            LabelInstructions.Location = new System.Drawing.Point(16, 12);
            LabelInstructions.Name = "LabelInstructions";
            LabelInstructions.AutoSize = false;
            LabelInstructions.Size = new System.Drawing.Size(804, 72);
            LabelInstructions.TabIndex = 0;
            LabelInstructions.Text = Strings.EnterLicense_LabelInstructions_Text;
            // 
            // TextBoxLicense
            // 
            TextBoxLicense.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            TextBoxLicense.BackColor = System.Drawing.Color.White;
            TextBoxLicense.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            TextBoxLicense.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxLicense.ForeColor = RockTheme.Label;
            TextBoxLicense.Location = new System.Drawing.Point(16, 92);
            TextBoxLicense.Multiline = true;
            TextBoxLicense.Name = "TextBoxLicense";
            TextBoxLicense.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            TextBoxLicense.Size = new System.Drawing.Size(804, 204);
            TextBoxLicense.TabIndex = 1;
            // 
            // LabelLicenseMessage
            // 
            LabelLicenseMessage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            LabelLicenseMessage.BackColor = RockTheme.Card;
            LabelLicenseMessage.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelLicenseMessage.ForeColor = RockTheme.Label;
            LabelLicenseMessage.Location = new System.Drawing.Point(16, 304);
            LabelLicenseMessage.Name = "LabelLicenseMessage";
            LabelLicenseMessage.Size = new System.Drawing.Size(804, 44);
            LabelLicenseMessage.TabIndex = 2;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonBrowse);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonActivate);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 448);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(860, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonModuleHelp
            // 
            ButtonModuleHelp.AccessibleName = Strings.EnterLicense_ButtonModuleHelp_AccessibleName;
            ButtonModuleHelp.BackColor = RockTheme.Header;
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonModuleHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonModuleHelp.ForeColor = RockTheme.Danger;
            ButtonModuleHelp.IsDanger = true;
            ButtonModuleHelp.Location = new System.Drawing.Point(554, 12);
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.Size = new System.Drawing.Size(120, 48);
            ButtonModuleHelp.TabIndex = 6;
            ButtonModuleHelp.TabStop = false;
            ButtonModuleHelp.Text = Strings.EnterLicense_ButtonModuleHelp_Text;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Click += new System.EventHandler(ButtonModuleHelp_Click);
            // 
            // ButtonBrowse
            // 
            ButtonBrowse.BackColor = RockTheme.Header;
            ButtonBrowse.CenterText = true;
            ButtonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonBrowse.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonBrowse.ForeColor = RockTheme.Header;
            ButtonBrowse.IsLight = true;
            ButtonBrowse.Location = new System.Drawing.Point(16, 12);
            ButtonBrowse.Name = "ButtonBrowse";
            ButtonBrowse.Size = new System.Drawing.Size(160, 48);
            ButtonBrowse.TabIndex = 3;
            ButtonBrowse.Text = Strings.EnterLicense_ButtonBrowse_Text;
            ButtonBrowse.UseVisualStyleBackColor = false;
            ButtonBrowse.Click += new System.EventHandler(ButtonBrowse_Click);
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(688, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.TabIndex = 5;
            ButtonClose.Text = Strings.EnterLicense_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += new System.EventHandler(ButtonClose_Click);
            // 
            // ButtonActivate
            // 
            ButtonActivate.BackColor = RockTheme.Header;
            ButtonActivate.CenterText = true;
            ButtonActivate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonActivate.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonActivate.ForeColor = System.Drawing.Color.White;
            ButtonActivate.IsPrimary = true;
            ButtonActivate.Location = new System.Drawing.Point(188, 12);
            ButtonActivate.Name = "ButtonActivate";
            ButtonActivate.Size = new System.Drawing.Size(160, 48);
            ButtonActivate.TabIndex = 4;
            ButtonActivate.Text = Strings.EnterLicense_ButtonActivate_Text;
            ButtonActivate.UseVisualStyleBackColor = false;
            ButtonActivate.Click += new System.EventHandler(ButtonActivate_Click);
            // 
            // FormEnterLicense
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(860, 520);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockStyleHeader);
            Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormEnterLicense";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = Strings.EnterLicense_Form_Text;
            PanelBody.ResumeLayout(false);
            PanelCard.ResumeLayout(false);
            PanelCard.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
