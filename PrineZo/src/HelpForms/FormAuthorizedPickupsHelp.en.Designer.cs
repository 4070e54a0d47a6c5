using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms {

    public class FormAuthorizedPickupsHelp : System.Windows.Forms.Form {

        public const string HelpText =
"Authorized pickups\r\n\r\n" +
"First and Last are required. Phone and Email may be left blank. If you type them, they must be valid. Phone is formatted as you type. Preferred or Nickname is not stored on this screen.\r\n\r\n" +
"Type two letters in First or Last. A Matches list opens with people already on file. Tap a name to fill the name, phone, and email.\r\n\r\n" +
"Relationship is how this adult is connected to the child. Choose Mother, Father, Sister, Brother, Grandmother, Grandfather, Family Friend, or Other.\r\n\r\n" +
"The Authorized Pickups pulldown is this child\'s saved pickup list. It is filled again the next time that child is checked in. Choose one to update them, or type a new name.\r\n\r\n" +
"Take Picture stores the pickup photo. A photo is required. Save / Update Authorized Pickup appears after a first and last name are entered. Phone and email may be left blank. Save writes the pickup person and adds them to this child\'s pulldown.\r\n\r\n" +
"Link to People stores the same person on the People list. The pickup name on this screen stays. The line reads Not linked to People, or Linked to People with a number.\r\n\r\n" +
"Matching Number is the number printed on the child label and the pickup label.\r\n\r\n" +
"Remove Entry deletes the pickup after you confirm. Clear Form blanks this screen. Close returns to child check-in.";

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        // RockUI canvas -- header / page / card / body text / bottom bar.
        private PrineZo.UI.RockHeaderBar            RockHeaderBar;
        private System.Windows.Forms.Label         LabelBrand;
        private System.Windows.Forms.Label         LabelPageTitle;
        private System.Windows.Forms.Panel         PanelBody;
        private PrineZo.UI.RockCardPanel            CardHelp;
        private System.Windows.Forms.RichTextBox   richTextBox1;
        private PrineZo.UI.RockBottomBar            RockBottomBar;
        private PrineZo.UI.RockPillButton            ButtonAnnunciate;
        private PrineZo.UI.RockPillButton            ButtonUserManual;
        private PrineZo.UI.RockPillButton            ButtonAskLorleVel;
        private PrineZo.UI.RockPillButton            ButtonClose;

        public FormAuthorizedPickupsHelp() {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            richTextBox1!.Text = UserManualLanguage.TextFor("Authorized pickups", HelpText);
            HelpManualFigures.Append(richTextBox1!, "Authorized pickups");
            HelpAsk.Apply(ButtonAskLorleVel, richTextBox1!);
        }

        private void ButtonAnnunciate_Click(object sender, System.EventArgs e) {
            HelpAnnunciator.Toggle(ButtonAnnunciate!, richTextBox1!.Text, null);
        }

        private void ButtonClose_Click(object sender, System.EventArgs e) {
            // Stop the help audio before the form closes, or the speech keeps
            // playing on the screen behind it.
            FormVoiceSupport.Instance.StopSpeaking();
            this.Close();
        }

        private void ButtonUserManual_Click(object sender, System.EventArgs e) {
            UserManualPdf.OpenSection("Authorized pickups");
        }

        private void ButtonAskLorleVel_Click(object sender, System.EventArgs e) {
            FormAskLorleVel.Show(this);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardHelp = new PrineZo.UI.RockCardPanel();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonAnnunciate = new PrineZo.UI.RockPillButton();
            this.ButtonUserManual = new PrineZo.UI.RockPillButton();
            this.ButtonAskLorleVel = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardHelp.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar -- brand left, page title
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(920, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.AuthorizedPickupsHelp_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(240, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(660, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.AuthorizedPickupsHelp_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody -- fixed content area
            //
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardHelp);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
            this.PanelBody.Size = new System.Drawing.Size(920, 424);
            this.PanelBody.TabIndex = 1;
            //
            // CardHelp -- help text card
            //
            this.CardHelp.BackColor = PrineZo.UI.RockTheme.Card;
            this.CardHelp.Controls.Add(this.richTextBox1);
            this.CardHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardHelp.Location = new System.Drawing.Point(12, 8);
            this.CardHelp.Name = "CardHelp";
            this.CardHelp.Padding = new System.Windows.Forms.Padding(16, 16, 16, 16);
            this.CardHelp.Size = new System.Drawing.Size(896, 408);
            this.CardHelp.TabIndex = 0;
            //
            // richTextBox1
            //
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.ForeColor = PrineZo.UI.RockTheme.Label;
            this.richTextBox1.Location = new System.Drawing.Point(16, 16);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(864, 376);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = "";
            //
            // RockBottomBar -- annunciate, user manual, ask lorlevel, close
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonAnnunciate);
            this.RockBottomBar.Controls.Add(this.ButtonUserManual);
            this.RockBottomBar.Controls.Add(this.ButtonAskLorleVel);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 488);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(920, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonAnnunciate -- read the help text aloud
            //
            this.ButtonAnnunciate.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonAnnunciate.CenterText = true;
            this.ButtonAnnunciate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonAnnunciate.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonAnnunciate.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonAnnunciate.IsLight = true;
            this.ButtonAnnunciate.Location = new System.Drawing.Point(16, 12);
            this.ButtonAnnunciate.Name = "ButtonAnnunciate";
            this.ButtonAnnunciate.Size = new System.Drawing.Size(220, 48);
            this.ButtonAnnunciate.TabIndex = 0;
            this.ButtonAnnunciate.Text = Strings.AuthorizedPickupsHelp_ButtonAnnunciate_Text;
            this.ButtonAnnunciate.UseVisualStyleBackColor = false;
            this.ButtonAnnunciate.Click += new System.EventHandler(this.ButtonAnnunciate_Click);
            //
            // ButtonUserManual -- opens the user manual at the section
            //
            this.ButtonUserManual.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonUserManual.CenterText = true;
            this.ButtonUserManual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonUserManual.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonUserManual.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonUserManual.IsLight = true;
            this.ButtonUserManual.Location = new System.Drawing.Point(252, 12);
            this.ButtonUserManual.Name = "ButtonUserManual";
            this.ButtonUserManual.Size = new System.Drawing.Size(200, 48);
            this.ButtonUserManual.TabIndex = 1;
            this.ButtonUserManual.Text = Strings.AuthorizedPickupsHelp_ButtonUserManual_Text;
            this.ButtonUserManual.UseVisualStyleBackColor = false;
            this.ButtonUserManual.Click += new System.EventHandler(this.ButtonUserManual_Click);
            //
            // ButtonAskLorleVel
            //
            this.ButtonAskLorleVel.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonAskLorleVel.CenterText = true;
            this.ButtonAskLorleVel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonAskLorleVel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonAskLorleVel.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonAskLorleVel.IsLight = true;
            this.ButtonAskLorleVel.Location = new System.Drawing.Point(468, 12);
            this.ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            this.ButtonAskLorleVel.Size = new System.Drawing.Size(220, 48);
            this.ButtonAskLorleVel.TabIndex = 3;
            this.ButtonAskLorleVel.Text = Strings.AuthorizedPickupsHelp_ButtonAskLorleVel_Text;
            this.ButtonAskLorleVel.UseVisualStyleBackColor = false;
            this.ButtonAskLorleVel.Visible = false;
            this.ButtonAskLorleVel.Click += new System.EventHandler(this.ButtonAskLorleVel_Click);
            //
            // ButtonClose -- primary
            //
            this.ButtonClose.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClose.ForeColor = System.Drawing.Color.White;
            this.ButtonClose.IsPrimary = true;
            this.ButtonClose.Location = new System.Drawing.Point(744, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonClose.TabIndex = 2;
            this.ButtonClose.Text = Strings.AuthorizedPickupsHelp_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // FormAuthorizedPickupsHelp
            //
            this.AcceptButton = this.ButtonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new System.Drawing.Size(920, 560);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ButtonClose;
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthorizedPickupsHelp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Strings.AuthorizedPickupsHelp_Form_Text;
            this.TopMost = true;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardHelp.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
