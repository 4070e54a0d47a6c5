using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    partial class FormVisitorHelp
    {
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardHelp;
        private RichTextBox RichTextBoxVisitorHelp;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonVisitorHelpAnnunciate;
        private RockPillButton ButtonVisitorHelpUserManual;
        private RockPillButton ButtonAskLorleVel;
        private RockPillButton ButtonVisitorHelpClose;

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
            CardHelp = new RockCardPanel();
            RichTextBoxVisitorHelp = new RichTextBox();
            RockBottomBar = new RockBottomBar();
            ButtonVisitorHelpAnnunciate = new RockPillButton();
            ButtonVisitorHelpUserManual = new RockPillButton();
            ButtonAskLorleVel = new RockPillButton();
            ButtonVisitorHelpClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardHelp.SuspendLayout();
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
            RockHeaderBar.Size = new Size(920, 64);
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
            LabelBrand.Text = Strings.VisitorHelp_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(660, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.VisitorHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardHelp);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12, 8, 12, 8);
            PanelBody.Size = new Size(920, 424);
            PanelBody.TabIndex = 1;
            //
            // CardHelp
            //
            CardHelp.BackColor = RockTheme.Card;
            CardHelp.Controls.Add(RichTextBoxVisitorHelp);
            CardHelp.Dock = DockStyle.Fill;
            CardHelp.Location = new Point(12, 8);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new Padding(16, 16, 16, 16);
            CardHelp.Size = new Size(896, 408);
            CardHelp.TabIndex = 0;
            //
            // RichTextBoxVisitorHelp
            //
            RichTextBoxVisitorHelp.BackColor = Color.White;
            RichTextBoxVisitorHelp.BorderStyle = BorderStyle.None;
            RichTextBoxVisitorHelp.Dock = DockStyle.Fill;
            RichTextBoxVisitorHelp.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RichTextBoxVisitorHelp.ForeColor = RockTheme.Label;
            RichTextBoxVisitorHelp.Location = new Point(16, 16);
            RichTextBoxVisitorHelp.Name = "RichTextBoxVisitorHelp";
            RichTextBoxVisitorHelp.ReadOnly = true;
            RichTextBoxVisitorHelp.Size = new Size(864, 376);
            RichTextBoxVisitorHelp.TabIndex = 0;
            RichTextBoxVisitorHelp.TabStop = false;
            RichTextBoxVisitorHelp.Text = "";
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonVisitorHelpAnnunciate);
            RockBottomBar.Controls.Add(ButtonVisitorHelpUserManual);
            RockBottomBar.Controls.Add(ButtonAskLorleVel);
            RockBottomBar.Controls.Add(ButtonVisitorHelpClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonVisitorHelpAnnunciate
            //
            ButtonVisitorHelpAnnunciate.BackColor = RockTheme.Header;
            ButtonVisitorHelpAnnunciate.CenterText = true;
            ButtonVisitorHelpAnnunciate.FlatStyle = FlatStyle.Flat;
            ButtonVisitorHelpAnnunciate.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonVisitorHelpAnnunciate.ForeColor = RockTheme.Header;
            ButtonVisitorHelpAnnunciate.IsLight = true;
            ButtonVisitorHelpAnnunciate.Location = new Point(16, 12);
            ButtonVisitorHelpAnnunciate.Name = "ButtonVisitorHelpAnnunciate";
            ButtonVisitorHelpAnnunciate.Size = new Size(220, 48);
            ButtonVisitorHelpAnnunciate.TabIndex = 0;
            ButtonVisitorHelpAnnunciate.Text = Strings.VisitorHelp_ButtonVisitorHelpAnnunciate_Text;
            ButtonVisitorHelpAnnunciate.UseVisualStyleBackColor = false;
            ButtonVisitorHelpAnnunciate.Click += ButtonVisitorHelpAnnunciate_Click;
            //
            // ButtonVisitorHelpUserManual
            //
            ButtonVisitorHelpUserManual.BackColor = RockTheme.Header;
            ButtonVisitorHelpUserManual.CenterText = true;
            ButtonVisitorHelpUserManual.FlatStyle = FlatStyle.Flat;
            ButtonVisitorHelpUserManual.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonVisitorHelpUserManual.ForeColor = RockTheme.Header;
            ButtonVisitorHelpUserManual.IsLight = true;
            ButtonVisitorHelpUserManual.Location = new Point(252, 12);
            ButtonVisitorHelpUserManual.Name = "ButtonVisitorHelpUserManual";
            ButtonVisitorHelpUserManual.Size = new Size(200, 48);
            ButtonVisitorHelpUserManual.TabIndex = 1;
            ButtonVisitorHelpUserManual.Text = Strings.VisitorHelp_ButtonVisitorHelpUserManual_Text;
            ButtonVisitorHelpUserManual.UseVisualStyleBackColor = false;
            ButtonVisitorHelpUserManual.Click += ButtonUserManual_Click;
            //
            // ButtonAskLorleVel
            //
            ButtonAskLorleVel.BackColor = RockTheme.Header;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
            ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAskLorleVel.ForeColor = RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new Point(468, 12);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new Size(220, 48);
            ButtonAskLorleVel.TabIndex = 3;
            ButtonAskLorleVel.Text = Strings.VisitorHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;
            //
            // ButtonVisitorHelpClose
            //
            ButtonVisitorHelpClose.BackColor = RockTheme.Header;
            ButtonVisitorHelpClose.CenterText = true;
            ButtonVisitorHelpClose.DialogResult = DialogResult.Cancel;
            ButtonVisitorHelpClose.FlatStyle = FlatStyle.Flat;
            ButtonVisitorHelpClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonVisitorHelpClose.ForeColor = Color.White;
            ButtonVisitorHelpClose.IsPrimary = true;
            ButtonVisitorHelpClose.Location = new Point(744, 12);
            ButtonVisitorHelpClose.Name = "ButtonVisitorHelpClose";
            ButtonVisitorHelpClose.Size = new Size(160, 48);
            ButtonVisitorHelpClose.TabIndex = 2;
            ButtonVisitorHelpClose.Text = Strings.VisitorHelp_ButtonVisitorHelpClose_Text;
            ButtonVisitorHelpClose.UseVisualStyleBackColor = false;
            ButtonVisitorHelpClose.Click += ButtonVisitorHelpClose_Click;
            //
            // FormVisitorHelp
            //
            AcceptButton = ButtonVisitorHelpClose;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonVisitorHelpClose;
            ClientSize = new Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonVisitorHelpClose;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormVisitorHelp";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.VisitorHelp_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
