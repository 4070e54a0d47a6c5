/*
 * Shows a fixed-size help dialog whose read-only text comes from the localized string
 * "ClerkDocumentsHelp_Body", loaded after InitializeComponent builds the controls. Bottom-bar
 * buttons toggle read-aloud of that text, open the user manual at the "Church Clerk" section, or
 * close the form; Escape also closes it through CancelButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Help for the church-clerk documents hub: meeting agendas and meeting
    /// minutes. "Read it out loud" uses the same HelpAnnunciator as every
    /// other help form.
    /// </summary>
    public class FormClerkDocumentsHelp : Form
    {
        private IContainer components;
        private ToolTip ToolTipHelp;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardHelp;
        private RichTextBox RichTextHelp;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonAnnunciate;
        private RockPillButton ButtonUserManual;
        private RockPillButton ButtonClose;

        public FormClerkDocumentsHelp()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // This must come after InitializeComponent, which creates RichTextHelp and leaves it
            // empty.
            RichTextHelp.Text = Strings.Get("ClerkDocumentsHelp_Body");
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            UserManualPdf.OpenSection("Church Clerk");
        }

        /// <summary>
        /// Headless walkthrough helper — builds and constructs the form so a
        /// screenshot can be taken. No message boxes, save dialogs, or
        /// ShowDialog calls inside.
        /// </summary>
        public static FormClerkDocumentsHelp OpenForScreenCheck()
        {
            // Returns the constructed form without showing it; disposing it is left to the caller.
            return new FormClerkDocumentsHelp();
        }

        private void ButtonAnnunciate_Click(object sender, EventArgs e)
        {
            // The text is read at click time, so read-aloud speaks exactly what the box currently
            // shows.
            HelpAnnunciator.Toggle(ButtonAnnunciate, RichTextHelp.Text, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components is null if InitializeComponent never ran; it owns ToolTipHelp, so
            // disposing it releases the tooltips.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ToolTipHelp = new ToolTip(components);
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardHelp = new RockCardPanel();
            RichTextHelp = new RichTextBox();
            RockBottomBar = new RockBottomBar();
            ButtonAnnunciate = new RockPillButton();
            ButtonUserManual = new RockPillButton();
            ButtonClose = new RockPillButton();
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
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(240, 32);
            LabelBrand.Text = Strings.ClerkDocumentsHelp_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(260, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(640, 40);
            LabelPageTitle.Text = Strings.ClerkDocumentsHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardHelp);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(920, 504);
            PanelBody.TabIndex = 1;
            //
            // CardHelp
            //
            CardHelp.BackColor = RockTheme.Card;
            CardHelp.Controls.Add(RichTextHelp);
            CardHelp.Dock = DockStyle.Fill;
            CardHelp.Location = new Point(12, 12);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new Padding(16);
            CardHelp.Size = new Size(896, 480);
            CardHelp.TabIndex = 0;
            //
            // RichTextHelp
            //
            RichTextHelp.BackColor = Color.White;
            RichTextHelp.BorderStyle = BorderStyle.None;
            RichTextHelp.Dock = DockStyle.Fill;
            RichTextHelp.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RichTextHelp.ForeColor = RockTheme.Label;
            RichTextHelp.Location = new Point(16, 16);
            RichTextHelp.Name = "RichTextHelp";
            RichTextHelp.ReadOnly = true;
            RichTextHelp.Size = new Size(864, 448);
            RichTextHelp.TabIndex = 0;
            RichTextHelp.Text = "";
            ToolTipHelp.SetToolTip(RichTextHelp, Strings.ClerkDocumentsHelp_RichTextHelp_ToolTip);
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonAnnunciate);
            RockBottomBar.Controls.Add(ButtonUserManual);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 568);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonAnnunciate
            //
            ButtonAnnunciate.CenterText = true;
            ButtonAnnunciate.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAnnunciate.ForeColor = RockTheme.Header;
            ButtonAnnunciate.IsLight = true;
            ButtonAnnunciate.Location = new Point(16, 12);
            ButtonAnnunciate.Name = "ButtonAnnunciate";
            ButtonAnnunciate.Size = new Size(220, 48);
            ButtonAnnunciate.TabIndex = 0;
            ButtonAnnunciate.Text = Strings.ClerkDocumentsHelp_ButtonAnnunciate_Text;
            ToolTipHelp.SetToolTip(ButtonAnnunciate, Strings.ClerkDocumentsHelp_ButtonAnnunciate_ToolTip);
            ButtonAnnunciate.Click += ButtonAnnunciate_Click;
            //
            // ButtonUserManual
            //
            ButtonUserManual.CenterText = true;
            ButtonUserManual.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonUserManual.ForeColor = RockTheme.Header;
            ButtonUserManual.IsLight = true;
            ButtonUserManual.Location = new Point(252, 12);
            ButtonUserManual.Name = "ButtonUserManual";
            ButtonUserManual.Size = new Size(220, 48);
            ButtonUserManual.TabIndex = 1;
            ButtonUserManual.Text = Strings.ClerkDocumentsHelp_ButtonUserManual_Text;
            ToolTipHelp.SetToolTip(ButtonUserManual, Strings.ClerkDocumentsHelp_ButtonUserManual_ToolTip);
            ButtonUserManual.Click += ButtonUserManual_Click;
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new Point(704, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(200, 48);
            ButtonClose.TabIndex = 2;
            ButtonClose.Text = Strings.ClerkDocumentsHelp_ButtonClose_Text;
            ToolTipHelp.SetToolTip(ButtonClose, Strings.ClerkDocumentsHelp_ButtonClose_ToolTip);
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormClerkDocumentsHelp
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(920, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormClerkDocumentsHelp";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.ClerkDocumentsHelp_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
