namespace PrineZo.HelpForms
{
    partial class FormNotificationsHelp
    {
        private System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockCardPanel CardHelp;
        private System.Windows.Forms.RichTextBox RichTextBoxNotificationsHelp;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonNotificationsHelpAnnunciate;
        private PrineZo.UI.RockPillButton ButtonNotificationsHelpUserManual;
        private PrineZo.UI.RockPillButton ButtonAskLorleVel;
        private PrineZo.UI.RockPillButton ButtonNotificationsHelpClose;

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
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            CardHelp = new PrineZo.UI.RockCardPanel();
            RichTextBoxNotificationsHelp = new System.Windows.Forms.RichTextBox();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonNotificationsHelpAnnunciate = new PrineZo.UI.RockPillButton();
            ButtonNotificationsHelpUserManual = new PrineZo.UI.RockPillButton();
            ButtonAskLorleVel = new PrineZo.UI.RockPillButton();
            ButtonNotificationsHelpClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardHelp.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = global::PrineZo.Strings.NotificationsHelp_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(660, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = global::PrineZo.Strings.NotificationsHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(CardHelp);
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
            PanelBody.Size = new System.Drawing.Size(920, 424);
            PanelBody.TabIndex = 1;
            // 
            // CardHelp
            // 
            CardHelp.BackColor = PrineZo.UI.RockTheme.Card;
            CardHelp.Controls.Add(RichTextBoxNotificationsHelp);
            CardHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            CardHelp.Location = new System.Drawing.Point(12, 8);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new System.Windows.Forms.Padding(16);
            CardHelp.Size = new System.Drawing.Size(896, 408);
            CardHelp.TabIndex = 0;
            // 
            // RichTextBoxNotificationsHelp
            // 
            RichTextBoxNotificationsHelp.BackColor = System.Drawing.Color.White;
            RichTextBoxNotificationsHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            RichTextBoxNotificationsHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            RichTextBoxNotificationsHelp.Font = new System.Drawing.Font("Segoe UI", 14F);
            RichTextBoxNotificationsHelp.ForeColor = PrineZo.UI.RockTheme.Label;
            RichTextBoxNotificationsHelp.Location = new System.Drawing.Point(16, 16);
            RichTextBoxNotificationsHelp.Name = "RichTextBoxNotificationsHelp";
            RichTextBoxNotificationsHelp.ReadOnly = true;
            RichTextBoxNotificationsHelp.Size = new System.Drawing.Size(864, 376);
            RichTextBoxNotificationsHelp.TabIndex = 0;
            RichTextBoxNotificationsHelp.TabStop = false;
            RichTextBoxNotificationsHelp.Text = "";
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonNotificationsHelpAnnunciate);
            RockBottomBar.Controls.Add(ButtonNotificationsHelpUserManual);
            RockBottomBar.Controls.Add(ButtonAskLorleVel);
            RockBottomBar.Controls.Add(ButtonNotificationsHelpClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(920, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonNotificationsHelpAnnunciate
            // 
            ButtonNotificationsHelpAnnunciate.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonNotificationsHelpAnnunciate.CenterText = true;
            ButtonNotificationsHelpAnnunciate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonNotificationsHelpAnnunciate.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonNotificationsHelpAnnunciate.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonNotificationsHelpAnnunciate.IsLight = true;
            ButtonNotificationsHelpAnnunciate.Location = new System.Drawing.Point(16, 12);
            ButtonNotificationsHelpAnnunciate.Name = "ButtonNotificationsHelpAnnunciate";
            ButtonNotificationsHelpAnnunciate.Size = new System.Drawing.Size(220, 48);
            ButtonNotificationsHelpAnnunciate.TabIndex = 0;
            ButtonNotificationsHelpAnnunciate.Text = global::PrineZo.Strings.NotificationsHelp_ButtonNotificationsHelpAnnunciate_Text;
            ButtonNotificationsHelpAnnunciate.UseVisualStyleBackColor = false;
            ButtonNotificationsHelpAnnunciate.Click += ButtonNotificationsHelpAnnunciate_Click;
            // 
            // ButtonNotificationsHelpUserManual
            // 
            ButtonNotificationsHelpUserManual.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonNotificationsHelpUserManual.CenterText = true;
            ButtonNotificationsHelpUserManual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonNotificationsHelpUserManual.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonNotificationsHelpUserManual.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonNotificationsHelpUserManual.IsLight = true;
            ButtonNotificationsHelpUserManual.Location = new System.Drawing.Point(252, 12);
            ButtonNotificationsHelpUserManual.Name = "ButtonNotificationsHelpUserManual";
            ButtonNotificationsHelpUserManual.Size = new System.Drawing.Size(200, 48);
            ButtonNotificationsHelpUserManual.TabIndex = 1;
            ButtonNotificationsHelpUserManual.Text = global::PrineZo.Strings.NotificationsHelp_ButtonNotificationsHelpUserManual_Text;
            ButtonNotificationsHelpUserManual.UseVisualStyleBackColor = false;
            ButtonNotificationsHelpUserManual.Click += ButtonUserManual_Click;
            // 
            // ButtonAskLorleVel
            // 
            ButtonAskLorleVel.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonAskLorleVel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonAskLorleVel.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new System.Drawing.Point(468, 12);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new System.Drawing.Size(220, 48);
            ButtonAskLorleVel.TabIndex = 3;
            ButtonAskLorleVel.Text = global::PrineZo.Strings.NotificationsHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;
            // 
            // ButtonNotificationsHelpClose
            // 
            ButtonNotificationsHelpClose.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonNotificationsHelpClose.CenterText = true;
            ButtonNotificationsHelpClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonNotificationsHelpClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonNotificationsHelpClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonNotificationsHelpClose.ForeColor = System.Drawing.Color.White;
            ButtonNotificationsHelpClose.IsPrimary = true;
            ButtonNotificationsHelpClose.Location = new System.Drawing.Point(744, 12);
            ButtonNotificationsHelpClose.Name = "ButtonNotificationsHelpClose";
            ButtonNotificationsHelpClose.Size = new System.Drawing.Size(160, 48);
            ButtonNotificationsHelpClose.TabIndex = 2;
            ButtonNotificationsHelpClose.Text = global::PrineZo.Strings.NotificationsHelp_ButtonNotificationsHelpClose_Text;
            ButtonNotificationsHelpClose.UseVisualStyleBackColor = false;
            ButtonNotificationsHelpClose.Click += ButtonNotificationsHelpClose_Click;
            // 
            // FormNotificationsHelp
            // 
            AcceptButton = ButtonNotificationsHelpClose;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonNotificationsHelpClose;
            ClientSize = new System.Drawing.Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonNotificationsHelpClose;
            Font = new System.Drawing.Font("Segoe UI", 12F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormNotificationsHelp";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = global::PrineZo.Strings.NotificationsHelp_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
