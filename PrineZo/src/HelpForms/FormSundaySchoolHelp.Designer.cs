using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms;

partial class FormSundaySchoolHelp
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new System.Windows.Forms.Label();
        LabelPageTitle = new System.Windows.Forms.Label();
        PanelBody = new Panel();
        CardHelp = new RockCardPanel();
        RichTextBoxSundaySchoolHelp = new System.Windows.Forms.RichTextBox();
        RockBottomBar = new RockBottomBar();
        ButtonSundaySchoolHelpAnnunciate = new RockPillButton();
        ButtonSundaySchoolHelpUserManual = new RockPillButton();
        ButtonAskLorleVel = new RockPillButton();
        ButtonSundaySchoolHelpClose = new RockPillButton();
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
        LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.SundaySchoolHelp_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(240, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(660, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.SundaySchoolHelp_LabelPageTitle_Text;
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
        CardHelp.Controls.Add(RichTextBoxSundaySchoolHelp);
        CardHelp.Dock = DockStyle.Fill;
        CardHelp.Location = new Point(12, 8);
        CardHelp.Name = "CardHelp";
        CardHelp.Padding = new Padding(16);
        CardHelp.Size = new Size(896, 408);
        CardHelp.TabIndex = 0;
        //
        // RichTextBoxSundaySchoolHelp
        //
        RichTextBoxSundaySchoolHelp.BackColor = Color.White;
        RichTextBoxSundaySchoolHelp.BorderStyle = BorderStyle.None;
        RichTextBoxSundaySchoolHelp.Dock = DockStyle.Fill;
        RichTextBoxSundaySchoolHelp.Font = new Font("Segoe UI", 14F);
        RichTextBoxSundaySchoolHelp.ForeColor = RockTheme.Label;
        RichTextBoxSundaySchoolHelp.Location = new Point(16, 16);
        RichTextBoxSundaySchoolHelp.Name = "RichTextBoxSundaySchoolHelp";
        RichTextBoxSundaySchoolHelp.ReadOnly = true;
        RichTextBoxSundaySchoolHelp.Size = new Size(864, 376);
        RichTextBoxSundaySchoolHelp.TabIndex = 0;
        RichTextBoxSundaySchoolHelp.TabStop = false;
        RichTextBoxSundaySchoolHelp.Text = "";
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonSundaySchoolHelpAnnunciate);
        RockBottomBar.Controls.Add(ButtonSundaySchoolHelpUserManual);
        RockBottomBar.Controls.Add(ButtonAskLorleVel);
        RockBottomBar.Controls.Add(ButtonSundaySchoolHelpClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 488);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(920, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonSundaySchoolHelpAnnunciate
        //
        ButtonSundaySchoolHelpAnnunciate.BackColor = RockTheme.Header;
        ButtonSundaySchoolHelpAnnunciate.CenterText = true;
        ButtonSundaySchoolHelpAnnunciate.FlatStyle = FlatStyle.Flat;
        ButtonSundaySchoolHelpAnnunciate.Font = new Font("Segoe UI Semibold", 15F);
        ButtonSundaySchoolHelpAnnunciate.ForeColor = RockTheme.Header;
        ButtonSundaySchoolHelpAnnunciate.IsLight = true;
        ButtonSundaySchoolHelpAnnunciate.Location = new Point(16, 12);
        ButtonSundaySchoolHelpAnnunciate.Name = "ButtonSundaySchoolHelpAnnunciate";
        ButtonSundaySchoolHelpAnnunciate.Size = new Size(220, 48);
        ButtonSundaySchoolHelpAnnunciate.TabIndex = 0;
        ButtonSundaySchoolHelpAnnunciate.Text = Strings.SundaySchoolHelp_ButtonSundaySchoolHelpAnnunciate_Text;
        ButtonSundaySchoolHelpAnnunciate.UseVisualStyleBackColor = false;
        ButtonSundaySchoolHelpAnnunciate.Click += ButtonSundaySchoolHelpAnnunciate_Click;
        //
        // ButtonSundaySchoolHelpUserManual
        //
        ButtonSundaySchoolHelpUserManual.BackColor = RockTheme.Header;
        ButtonSundaySchoolHelpUserManual.CenterText = true;
        ButtonSundaySchoolHelpUserManual.FlatStyle = FlatStyle.Flat;
        ButtonSundaySchoolHelpUserManual.Font = new Font("Segoe UI Semibold", 15F);
        ButtonSundaySchoolHelpUserManual.ForeColor = RockTheme.Header;
        ButtonSundaySchoolHelpUserManual.IsLight = true;
        ButtonSundaySchoolHelpUserManual.Location = new Point(252, 12);
        ButtonSundaySchoolHelpUserManual.Name = "ButtonSundaySchoolHelpUserManual";
        ButtonSundaySchoolHelpUserManual.Size = new Size(200, 48);
        ButtonSundaySchoolHelpUserManual.TabIndex = 1;
        ButtonSundaySchoolHelpUserManual.Text = Strings.SundaySchoolHelp_ButtonSundaySchoolHelpUserManual_Text;
        ButtonSundaySchoolHelpUserManual.UseVisualStyleBackColor = false;
        ButtonSundaySchoolHelpUserManual.Click += ButtonUserManual_Click;
        //
        // ButtonAskLorleVel
        //
        ButtonAskLorleVel.BackColor = RockTheme.Header;
        ButtonAskLorleVel.CenterText = true;
        ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
        ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAskLorleVel.ForeColor = RockTheme.Header;
        ButtonAskLorleVel.IsLight = true;
        ButtonAskLorleVel.Location = new Point(468, 12);
        ButtonAskLorleVel.Name = "ButtonAskLorleVel";
        ButtonAskLorleVel.Size = new Size(220, 48);
        ButtonAskLorleVel.TabIndex = 3;
        ButtonAskLorleVel.Text = Strings.SundaySchoolHelp_ButtonAskLorleVel_Text;
        ButtonAskLorleVel.UseVisualStyleBackColor = false;
        ButtonAskLorleVel.Visible = false;
        ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;
        //
        // ButtonSundaySchoolHelpClose
        //
        ButtonSundaySchoolHelpClose.BackColor = RockTheme.Header;
        ButtonSundaySchoolHelpClose.CenterText = true;
        ButtonSundaySchoolHelpClose.DialogResult = DialogResult.Cancel;
        ButtonSundaySchoolHelpClose.FlatStyle = FlatStyle.Flat;
        ButtonSundaySchoolHelpClose.Font = new Font("Segoe UI Semibold", 15F);
        ButtonSundaySchoolHelpClose.ForeColor = Color.White;
        ButtonSundaySchoolHelpClose.IsPrimary = true;
        ButtonSundaySchoolHelpClose.Location = new Point(744, 12);
        ButtonSundaySchoolHelpClose.Name = "ButtonSundaySchoolHelpClose";
        ButtonSundaySchoolHelpClose.Size = new Size(160, 48);
        ButtonSundaySchoolHelpClose.TabIndex = 2;
        ButtonSundaySchoolHelpClose.Text = Strings.SundaySchoolHelp_ButtonSundaySchoolHelpClose_Text;
        ButtonSundaySchoolHelpClose.UseVisualStyleBackColor = false;
        ButtonSundaySchoolHelpClose.Click += ButtonSundaySchoolHelpClose_Click;
        //
        // FormSundaySchoolHelp
        //
        AcceptButton = ButtonSundaySchoolHelpClose;
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonSundaySchoolHelpClose;
        ClientSize = new Size(920, 560);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        ActiveControl = ButtonSundaySchoolHelpClose;
        Font = new System.Drawing.Font("Segoe UI", 12F);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormSundaySchoolHelp";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.SundaySchoolHelp_Form_Text;
        TopMost = true;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        CardHelp.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    private RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private Panel PanelBody;
    private RockCardPanel CardHelp;
    private System.Windows.Forms.RichTextBox RichTextBoxSundaySchoolHelp;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonSundaySchoolHelpAnnunciate;
    private RockPillButton ButtonSundaySchoolHelpUserManual;
    private RockPillButton ButtonAskLorleVel;
    private RockPillButton ButtonSundaySchoolHelpClose;
}
