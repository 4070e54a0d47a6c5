/*
 * Shows a fixed-size dialog of read-only help for choosing a household. The constructor builds the
 * controls first, then fills the text box through TextFor and passes that box to the figure and
 * ask helpers. The bottom buttons read the text aloud, open the manual section, show the ask form
 * or close the dialog, with speech stopped before closing.
 */
using PrineZo.UI;
using PrineZo.ViewModels;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.HelpForms;

/// <summary>
/// Help for household/family lookup.
/// </summary>
public class FormFamilyHelp : Form
{
    private System.ComponentModel.IContainer? components;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private RockCardPanel CardHelp;
    private RichTextBox RichTextBoxHelp;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonAnnunciateHelp;
    private RockPillButton ButtonUserManual;
    private RockPillButton ButtonAskLorleVel;
    private RockPillButton ButtonCloseHelp;

    public FormFamilyHelp()
    {
        // Must run first, because every control used by the lines below is created here.
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // The shown text comes from TextFor with the section key and HelpText, not from HelpText
        // directly; the same key string is passed to Append and OpenSection.
        RichTextBoxHelp.Text = UserManualLanguage.TextFor("Choose a household", HelpText);
        // Runs after the text is set, so it receives the box already holding that text.
        HelpManualFigures.Append(RichTextBoxHelp, "Choose a household");
        HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxHelp);
    }

    /// <summary>
    /// Paragraphs are separated by CRLF pairs, which the RichTextBox shows as blank lines.
    /// </summary>
    public const string HelpText =
        "Family / Household\r\n\r\n" +
        "The household name is the family name. It is not a person's last name. Two people can share this household and still have different last names.\r\n\r\n" +
        "Type the household name. After two letters, a list below the name shows households that start with those letters, with city, state, and number of people. Click a row, double-click it, or press Enter to load that household, then Save Family / Continue to update it. Esc or Keep entering new household closes the list so you can keep typing a new one. If you typed a phone or address first, you are asked before it is replaced.\r\n\r\n" +
        "A household name is required. Save Family / Continue creates a new household when you did not pick one from the list. Two households may use the same name. Picking the row is what updates an existing household.\r\n\r\n" +
        "Home phone is optional. If you type it, it must be valid, and it is formatted as you type. Street, apartment, city, state, zip, and country are the household address. People and Visitor show this same address when that person is linked here.\r\n\r\n" +
        "Members lists the people in the household on this screen. Add person to this household saves this household, then opens a new person on People. The last name, address, and phone are filled in. Save on People writes that person into this household.\r\n\r\n" +
        "Merge into moves every person into the household you pick, then deletes this one, after you confirm. Delete household removes this household when it has no people, after you confirm. Delete all empty households removes every household that has no people, after you confirm. Household names lists last names that look like household labels. It does not rename anyone.\r\n\r\n" +
        "Remove Entry deletes this household after you confirm. Clear Form blanks this screen. Close leaves without choosing a household. After a successful save, this screen closes and the person or visitor you came from keeps the household you saved.";

    private void ButtonAnnunciate_Click(object? sender, EventArgs e)
    {
        // Passes the box's current text, so it works on what is displayed rather than on the
        // constant.
        HelpAnnunciator.Toggle(ButtonAnnunciateHelp, RichTextBoxHelp.Text, null);
    }

    private void ButtonClose_Click(object? sender, EventArgs e)
    {
        // Speech is stopped before Close, and because Enter and Esc both click this button,
        // closing by keyboard also goes through this call.
        FormVoiceSupport.Instance.StopSpeaking();
        Close();
    }

    private void ButtonUserManual_Click(object? sender, EventArgs e)
    {
        UserManualPdf.OpenSection("Choose a household");
    }

    private void ButtonAskLorleVel_Click(object? sender, EventArgs e)
    {
        FormAskLorleVel.Show(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// ButtonCloseHelp is both AcceptButton and CancelButton and starts with focus, so Enter and
    /// Esc click it and run ButtonClose_Click. The ask button starts hidden.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        CardHelp = new RockCardPanel();
        RichTextBoxHelp = new RichTextBox();
        RockBottomBar = new RockBottomBar();
        ButtonAnnunciateHelp = new RockPillButton();
        ButtonUserManual = new RockPillButton();
        ButtonAskLorleVel = new RockPillButton();
        ButtonCloseHelp = new RockPillButton();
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
        LabelBrand.Text = Strings.FamilyHelp_LabelBrand_Text;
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
        LabelPageTitle.Text = Strings.FamilyHelp_LabelPageTitle_Text;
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
        CardHelp.Controls.Add(RichTextBoxHelp);
        CardHelp.Dock = DockStyle.Fill;
        CardHelp.Location = new Point(12, 8);
        CardHelp.Name = "CardHelp";
        CardHelp.Padding = new Padding(16, 16, 16, 16);
        CardHelp.Size = new Size(896, 408);
        CardHelp.TabIndex = 0;
        //
        // RichTextBoxHelp
        //
        RichTextBoxHelp.BackColor = Color.White;
        RichTextBoxHelp.BorderStyle = BorderStyle.None;
        RichTextBoxHelp.Dock = DockStyle.Fill;
        RichTextBoxHelp.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        RichTextBoxHelp.ForeColor = RockTheme.Label;
        RichTextBoxHelp.Location = new Point(16, 16);
        RichTextBoxHelp.Name = "RichTextBoxHelp";
        RichTextBoxHelp.ReadOnly = true;
        RichTextBoxHelp.Size = new Size(864, 376);
        RichTextBoxHelp.TabIndex = 0;
        RichTextBoxHelp.TabStop = false;
        RichTextBoxHelp.Text = "";
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonAnnunciateHelp);
        RockBottomBar.Controls.Add(ButtonUserManual);
        RockBottomBar.Controls.Add(ButtonAskLorleVel);
        RockBottomBar.Controls.Add(ButtonCloseHelp);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 488);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(920, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonAnnunciateHelp
        //
        ButtonAnnunciateHelp.BackColor = RockTheme.Header;
        ButtonAnnunciateHelp.CenterText = true;
        ButtonAnnunciateHelp.FlatStyle = FlatStyle.Flat;
        ButtonAnnunciateHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAnnunciateHelp.ForeColor = RockTheme.Header;
        ButtonAnnunciateHelp.IsLight = true;
        ButtonAnnunciateHelp.Location = new Point(16, 12);
        ButtonAnnunciateHelp.Name = "ButtonAnnunciateHelp";
        ButtonAnnunciateHelp.Size = new Size(220, 48);
        ButtonAnnunciateHelp.TabIndex = 0;
        ButtonAnnunciateHelp.Text = Strings.FamilyHelp_ButtonAnnunciateHelp_Text;
        ButtonAnnunciateHelp.UseVisualStyleBackColor = false;
        ButtonAnnunciateHelp.Click += ButtonAnnunciate_Click;
        //
        // ButtonUserManual
        //
        ButtonUserManual.BackColor = RockTheme.Header;
        ButtonUserManual.CenterText = true;
        ButtonUserManual.FlatStyle = FlatStyle.Flat;
        ButtonUserManual.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonUserManual.ForeColor = RockTheme.Header;
        ButtonUserManual.IsLight = true;
        ButtonUserManual.Location = new Point(252, 12);
        ButtonUserManual.Name = "ButtonUserManual";
        ButtonUserManual.Size = new Size(200, 48);
        ButtonUserManual.TabIndex = 1;
        ButtonUserManual.Text = Strings.FamilyHelp_ButtonUserManual_Text;
        ButtonUserManual.UseVisualStyleBackColor = false;
        ButtonUserManual.Click += ButtonUserManual_Click;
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
        ButtonAskLorleVel.Text = Strings.FamilyHelp_ButtonAskLorleVel_Text;
        ButtonAskLorleVel.UseVisualStyleBackColor = false;
        ButtonAskLorleVel.Visible = false;
        ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;
        //
        // ButtonCloseHelp
        //
        ButtonCloseHelp.BackColor = RockTheme.Header;
        ButtonCloseHelp.CenterText = true;
        ButtonCloseHelp.DialogResult = DialogResult.Cancel;
        ButtonCloseHelp.FlatStyle = FlatStyle.Flat;
        ButtonCloseHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCloseHelp.ForeColor = Color.White;
        ButtonCloseHelp.IsPrimary = true;
        ButtonCloseHelp.Location = new Point(744, 12);
        ButtonCloseHelp.Name = "ButtonCloseHelp";
        ButtonCloseHelp.Size = new Size(160, 48);
        ButtonCloseHelp.TabIndex = 2;
        ButtonCloseHelp.Text = Strings.FamilyHelp_ButtonCloseHelp_Text;
        ButtonCloseHelp.UseVisualStyleBackColor = false;
        ButtonCloseHelp.Click += ButtonClose_Click;
        //
        // FormFamilyHelp
        //
        AcceptButton = ButtonCloseHelp;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonCloseHelp;
        ClientSize = new Size(920, 560);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        ActiveControl = ButtonCloseHelp;
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormFamilyHelp";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.FamilyHelp_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        CardHelp.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
