using PrineZo.UI;

namespace PrineZo
{
    partial class FormGoogleSignInWait
    {
        private System.ComponentModel.IContainer components = null;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardWait;
        private Label LabelMessage;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonCancelWait;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardWait = new PrineZo.UI.RockCardPanel();
            this.LabelMessage = new System.Windows.Forms.Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonCancelWait = new PrineZo.UI.RockPillButton();

            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardWait.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // ***** Header band *****
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(680, 64);
            this.RockHeaderBar.TabIndex = 0;

            // ***** LabelBrand *****
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.GoogleSignInWait_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // ***** LabelPageTitle — centered in the band *****
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(410, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.GoogleSignInWait_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // ***** Page body — the single card filling it *****
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardWait);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12);
            this.PanelBody.Size = new System.Drawing.Size(680, 204);
            this.PanelBody.TabIndex = 1;

            // ***** CardWait *****
            this.CardWait.BackColor = RockTheme.Card;
            this.CardWait.Controls.Add(this.LabelMessage);
            this.CardWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardWait.Location = new System.Drawing.Point(12, 12);
            this.CardWait.Name = "CardWait";
            this.CardWait.Size = new System.Drawing.Size(656, 180);
            this.CardWait.TabIndex = 0;

            // ***** LabelMessage — the wait line, large enough to read across the room *****
            this.LabelMessage.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.LabelMessage.ForeColor = RockTheme.Label;
            this.LabelMessage.Location = new System.Drawing.Point(20, 20);
            this.LabelMessage.Name = "LabelMessage";
            this.LabelMessage.Size = new System.Drawing.Size(616, 140);
            this.LabelMessage.TabIndex = 0;
            this.LabelMessage.Text = Strings.GoogleSignInWait_LabelMessage_Text;

            // ***** RockBottomBar — the one band with a button, anchored to the form bottom *****
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonCancelWait);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 268);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(680, 72);
            this.RockBottomBar.TabIndex = 2;

            // ***** ButtonCancelWait *****
            this.ButtonCancelWait.BackColor = RockTheme.Header;
            this.ButtonCancelWait.CenterText = true;
            this.ButtonCancelWait.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancelWait.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancelWait.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonCancelWait.ForeColor = System.Drawing.Color.White;
            this.ButtonCancelWait.IsPrimary = true;
            this.ButtonCancelWait.Location = new System.Drawing.Point(504, 12);
            this.ButtonCancelWait.Name = "ButtonCancelWait";
            this.ButtonCancelWait.Size = new System.Drawing.Size(160, 48);
            this.ButtonCancelWait.TabIndex = 1;
            this.ButtonCancelWait.Text = Strings.GoogleSignInWait_ButtonCancelWait_Text;
            this.ButtonCancelWait.UseVisualStyleBackColor = false;
            this.ButtonCancelWait.Click += new System.EventHandler(this.ButtonCancelWait_Click);

            // ***** FormGoogleSignInWait *****
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonCancelWait;
            this.ClientSize = new System.Drawing.Size(680, 340);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ButtonCancelWait;
            this.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGoogleSignInWait";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.GoogleSignInWait_Form_Text;
            this.TopMost = true;

            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardWait.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
