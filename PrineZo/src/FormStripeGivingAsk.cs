/*
 * Builds the question dialog's layout: a header bar with brand and title, a body panel holding the
 * question, three disclosure labels and the Yes, Later and No buttons, and a bottom bar with Help.
 * InitializeComponent wires each button's Click to the handlers in the other partial, and the
 * constructor calls it first so the controls exist before tooltips and mnemonics are attached.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormStripeGivingAsk : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label LabelQuestion;
        private System.Windows.Forms.Label LabelFee;
        private System.Windows.Forms.Label LabelMerchant;
        private System.Windows.Forms.Label LabelGross;
        private PrineZo.UI.RockPillButton ButtonYes;
        private PrineZo.UI.RockPillButton ButtonLater;
        private PrineZo.UI.RockPillButton ButtonNo;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonHelp;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form adds PanelBody before both bars, and WinForms docks the last-added controls
        /// first, so the header and bottom bars take their edges and the Fill panel gets the space
        /// between them. Setting ActiveControl gives Yes the initial focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.ButtonHelp = new RockPillButton();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonYes = new RockPillButton();
            this.ButtonLater = new RockPillButton();
            this.ButtonNo = new RockPillButton();
            this.LabelQuestion = new Label();
            this.LabelFee = new Label();
            this.LabelMerchant = new Label();
            this.LabelGross = new Label();
            this.SuspendLayout();
            //
            // LabelQuestion
            //
            this.LabelQuestion.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            this.LabelQuestion.Location = new Point(24, 24);
            this.LabelQuestion.Name = "LabelQuestion";
            this.LabelQuestion.Size = new Size(860, 80);
            this.LabelQuestion.Text = Strings.StripeGiving_Ask_Question_Text;
            //
            // LabelFee
            //
            this.LabelFee.Font = new Font("Segoe UI", 12F);
            this.LabelFee.Location = new Point(24, 120);
            this.LabelFee.Name = "LabelFee";
            this.LabelFee.Size = new Size(860, 72);
            this.LabelFee.Text = Strings.StripeGiving_FeeDisclosure;
            //
            // LabelMerchant
            //
            this.LabelMerchant.Font = new Font("Segoe UI", 12F);
            this.LabelMerchant.Location = new Point(24, 196);
            this.LabelMerchant.Name = "LabelMerchant";
            this.LabelMerchant.Size = new Size(860, 40);
            this.LabelMerchant.Text = Strings.StripeGiving_MerchantOfRecord;
            //
            // LabelGross
            //
            this.LabelGross.Font = new Font("Segoe UI", 12F);
            this.LabelGross.Location = new Point(24, 240);
            this.LabelGross.Name = "LabelGross";
            this.LabelGross.Size = new Size(860, 36);
            this.LabelGross.Text = Strings.StripeGiving_GrossRecorded;
            //
            // ButtonYes
            //
            this.ButtonYes.BackColor = Color.WhiteSmoke;
            this.ButtonYes.FlatStyle = FlatStyle.Popup;
            this.ButtonYes.Font = new Font("Segoe UI Semibold", 14F);
            this.ButtonYes.Location = new Point(24, 292);
            this.ButtonYes.Name = "ButtonYes";
            this.ButtonYes.CenterText = true;
            this.ButtonYes.IsPrimary = true;
            this.ButtonYes.Size = new Size(280, 48);
            this.ButtonYes.Text = Strings.StripeGiving_Ask_Yes_Text;
            this.ButtonYes.UseVisualStyleBackColor = false;
            this.ButtonYes.Click += new System.EventHandler(this.ButtonYes_Click);
            //
            // ButtonLater
            //
            this.ButtonLater.BackColor = Color.WhiteSmoke;
            this.ButtonLater.FlatStyle = FlatStyle.Popup;
            this.ButtonLater.Font = new Font("Segoe UI Semibold", 14F);
            this.ButtonLater.Location = new Point(320, 292);
            this.ButtonLater.Name = "ButtonLater";
            this.ButtonLater.CenterText = true;
            this.ButtonLater.IsLight = true;
            this.ButtonLater.ForeColor = RockTheme.Header;
            this.ButtonLater.Size = new Size(180, 48);
            this.ButtonLater.Text = Strings.StripeGiving_Ask_Later_Text;
            this.ButtonLater.UseVisualStyleBackColor = false;
            this.ButtonLater.Click += new System.EventHandler(this.ButtonLater_Click);
            //
            // ButtonNo
            //
            this.ButtonNo.BackColor = Color.WhiteSmoke;
            this.ButtonNo.FlatStyle = FlatStyle.Popup;
            this.ButtonNo.Font = new Font("Segoe UI Semibold", 14F);
            this.ButtonNo.Location = new Point(516, 292);
            this.ButtonNo.Name = "ButtonNo";
            this.ButtonNo.CenterText = true;
            this.ButtonNo.IsLight = true;
            this.ButtonNo.ForeColor = RockTheme.Header;
            this.ButtonNo.Size = new Size(140, 48);
            this.ButtonNo.Text = Strings.StripeGiving_Ask_No_Text;
            this.ButtonNo.UseVisualStyleBackColor = false;
            this.ButtonNo.Click += new System.EventHandler(this.ButtonNo_Click);
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(920, 64);
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.StripeGiving_Ask_LabelBrand_Text;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(640, 36);
            this.LabelPageTitle.Text = Strings.StripeGiving_Ask_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Size = new Size(920, 72);
            //
            // ButtonHelp
            //
            this.ButtonHelp.BackColor = RockTheme.Header;
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = FlatStyle.Flat;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonHelp.ForeColor = RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(16, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.Text = Strings.StripeGiving_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
            //
            // FormStripeGivingAsk
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new Size(920, 560);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.PanelBody.Controls.Add(this.LabelQuestion);
            this.PanelBody.Controls.Add(this.LabelFee);
            this.PanelBody.Controls.Add(this.LabelMerchant);
            this.PanelBody.Controls.Add(this.LabelGross);
            this.PanelBody.Controls.Add(this.ButtonYes);
            this.PanelBody.Controls.Add(this.ButtonLater);
            this.PanelBody.Controls.Add(this.ButtonNo);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ButtonYes;
            this.Name = "FormStripeGivingAsk";
            this.Text = Strings.StripeGiving_Ask_Form_Text;
            this.ResumeLayout(false);
        }
    }
}
