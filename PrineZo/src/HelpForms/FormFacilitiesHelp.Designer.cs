namespace PrineZo.HelpForms
{
    partial class FormFacilitiesHelp
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support.</summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            CardHelp = new UI.RockCardPanel();
            RichTextBoxFacilitiesHelp = new System.Windows.Forms.RichTextBox();
            RockBottomBar = new UI.RockBottomBar();
            ButtonFacilitiesHelpAnnunciate = new UI.RockPillButton();
            ButtonFacilitiesHelpUserManual = new UI.RockPillButton();
            ButtonAskLorleVel = new UI.RockPillButton();
            ButtonFacilitiesHelpClose = new UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardHelp.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.FacilitiesHelp_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(660, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.FacilitiesHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = UI.RockTheme.Page;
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
            CardHelp.BackColor = UI.RockTheme.Card;
            CardHelp.Controls.Add(RichTextBoxFacilitiesHelp);
            CardHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            CardHelp.Location = new System.Drawing.Point(12, 8);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new System.Windows.Forms.Padding(16);
            CardHelp.Size = new System.Drawing.Size(896, 408);
            CardHelp.TabIndex = 0;
            // 
            // RichTextBoxFacilitiesHelp
            // 
            RichTextBoxFacilitiesHelp.BackColor = System.Drawing.Color.White;
            RichTextBoxFacilitiesHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            RichTextBoxFacilitiesHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            RichTextBoxFacilitiesHelp.Font = new System.Drawing.Font("Segoe UI", 14F);
            RichTextBoxFacilitiesHelp.ForeColor = UI.RockTheme.Label;
            RichTextBoxFacilitiesHelp.Location = new System.Drawing.Point(16, 16);
            RichTextBoxFacilitiesHelp.Name = "RichTextBoxFacilitiesHelp";
            RichTextBoxFacilitiesHelp.ReadOnly = true;
            RichTextBoxFacilitiesHelp.Size = new System.Drawing.Size(864, 376);
            RichTextBoxFacilitiesHelp.TabIndex = 0;
            RichTextBoxFacilitiesHelp.TabStop = false;
            RichTextBoxFacilitiesHelp.Text = "";
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonFacilitiesHelpAnnunciate);
            RockBottomBar.Controls.Add(ButtonFacilitiesHelpUserManual);
            RockBottomBar.Controls.Add(ButtonAskLorleVel);
            RockBottomBar.Controls.Add(ButtonFacilitiesHelpClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(920, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonFacilitiesHelpAnnunciate
            // 
            ButtonFacilitiesHelpAnnunciate.BackColor = UI.RockTheme.Header;
            ButtonFacilitiesHelpAnnunciate.CenterText = true;
            ButtonFacilitiesHelpAnnunciate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonFacilitiesHelpAnnunciate.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonFacilitiesHelpAnnunciate.ForeColor = UI.RockTheme.Header;
            ButtonFacilitiesHelpAnnunciate.IsLight = true;
            ButtonFacilitiesHelpAnnunciate.Location = new System.Drawing.Point(16, 12);
            ButtonFacilitiesHelpAnnunciate.Name = "ButtonFacilitiesHelpAnnunciate";
            ButtonFacilitiesHelpAnnunciate.Size = new System.Drawing.Size(220, 48);
            ButtonFacilitiesHelpAnnunciate.TabIndex = 0;
            ButtonFacilitiesHelpAnnunciate.Text = Strings.FacilitiesHelp_ButtonFacilitiesHelpAnnunciate_Text;
            ButtonFacilitiesHelpAnnunciate.UseVisualStyleBackColor = false;
            ButtonFacilitiesHelpAnnunciate.Click += ButtonFacilitiesHelpAnnunciate_Click;
            // 
            // ButtonFacilitiesHelpUserManual
            // 
            ButtonFacilitiesHelpUserManual.BackColor = UI.RockTheme.Header;
            ButtonFacilitiesHelpUserManual.CenterText = true;
            ButtonFacilitiesHelpUserManual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonFacilitiesHelpUserManual.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonFacilitiesHelpUserManual.ForeColor = UI.RockTheme.Header;
            ButtonFacilitiesHelpUserManual.IsLight = true;
            ButtonFacilitiesHelpUserManual.Location = new System.Drawing.Point(252, 12);
            ButtonFacilitiesHelpUserManual.Name = "ButtonFacilitiesHelpUserManual";
            ButtonFacilitiesHelpUserManual.Size = new System.Drawing.Size(200, 48);
            ButtonFacilitiesHelpUserManual.TabIndex = 1;
            ButtonFacilitiesHelpUserManual.Text = Strings.FacilitiesHelp_ButtonFacilitiesHelpUserManual_Text;
            ButtonFacilitiesHelpUserManual.UseVisualStyleBackColor = false;
            ButtonFacilitiesHelpUserManual.Click += ButtonUserManual_Click;
            // 
            // ButtonAskLorleVel
            // 
            ButtonAskLorleVel.BackColor = UI.RockTheme.Header;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonAskLorleVel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonAskLorleVel.ForeColor = UI.RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new System.Drawing.Point(468, 12);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new System.Drawing.Size(220, 48);
            ButtonAskLorleVel.TabIndex = 3;
            ButtonAskLorleVel.Text = Strings.FacilitiesHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;
            // 
            // ButtonFacilitiesHelpClose
            // 
            ButtonFacilitiesHelpClose.BackColor = UI.RockTheme.Header;
            ButtonFacilitiesHelpClose.CenterText = true;
            ButtonFacilitiesHelpClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonFacilitiesHelpClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonFacilitiesHelpClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonFacilitiesHelpClose.ForeColor = System.Drawing.Color.White;
            ButtonFacilitiesHelpClose.IsPrimary = true;
            ButtonFacilitiesHelpClose.Location = new System.Drawing.Point(744, 12);
            ButtonFacilitiesHelpClose.Name = "ButtonFacilitiesHelpClose";
            ButtonFacilitiesHelpClose.Size = new System.Drawing.Size(160, 48);
            ButtonFacilitiesHelpClose.TabIndex = 2;
            ButtonFacilitiesHelpClose.Text = Strings.FacilitiesHelp_ButtonFacilitiesHelpClose_Text;
            ButtonFacilitiesHelpClose.UseVisualStyleBackColor = false;
            ButtonFacilitiesHelpClose.Click += ButtonFacilitiesHelpClose_Click;
            // 
            // FormFacilitiesHelp
            // 
            AcceptButton = ButtonFacilitiesHelpClose;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            CancelButton = ButtonFacilitiesHelpClose;
            ClientSize = new System.Drawing.Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonFacilitiesHelpClose;
            Font = new System.Drawing.Font("Segoe UI", 12F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormFacilitiesHelp";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = Strings.FacilitiesHelp_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private UI.RockCardPanel CardHelp;
        private System.Windows.Forms.RichTextBox RichTextBoxFacilitiesHelp;
        private UI.RockBottomBar RockBottomBar;
        private UI.RockPillButton ButtonFacilitiesHelpAnnunciate;
        private UI.RockPillButton ButtonFacilitiesHelpUserManual;
        private UI.RockPillButton ButtonAskLorleVel;
        private UI.RockPillButton ButtonFacilitiesHelpClose;
    }
}
