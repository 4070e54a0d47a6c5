using System.Drawing;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo;

public partial class FormAiWriting
{
    private System.ComponentModel.IContainer? components = null;

    private RockHeaderBar RockHeaderBar;

    private Label LabelBrand;

    private Label LabelPageTitle;

    private Panel PanelBody;

    private RockCardPanel CardWriting;

    private Label LabelInstruction;

    private TextBox TextBoxInstruction;

    private Label LabelExample;

    private RockPillButton ButtonPresetShorter;

    private RockPillButton ButtonPresetFriendlier;

    private RockPillButton ButtonPresetClearer;

    private RockPillButton ButtonPresetGrammar;

    private RockPillButton ButtonPresetFormal;

    private RockPillButton ButtonPresetCustom;

    private Label LabelSms;

    private Label LabelNotSent;

    private RockPillButton ButtonCreate;

    private RockPillButton ButtonOpenAiServices;

    private Label LabelStatus;

    private Label LabelPreview;

    private TextBox TextBoxPreview;

    private RockBottomBar RockBottomBar;

    private RockPillButton ButtonDiscard;

    private RockPillButton ButtonInsert;

    private RockPillButton ButtonReplace;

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
        CardWriting = new RockCardPanel();
        TextBoxPreview = new TextBox();
        LabelPreview = new Label();
        LabelStatus = new Label();
        ButtonOpenAiServices = new RockPillButton();
        ButtonCreate = new RockPillButton();
        LabelNotSent = new Label();
        LabelSms = new Label();
        ButtonPresetCustom = new RockPillButton();
        ButtonPresetFormal = new RockPillButton();
        ButtonPresetGrammar = new RockPillButton();
        ButtonPresetClearer = new RockPillButton();
        ButtonPresetFriendlier = new RockPillButton();
        ButtonPresetShorter = new RockPillButton();
        LabelExample = new Label();
        TextBoxInstruction = new TextBox();
        LabelInstruction = new Label();
        RockBottomBar = new RockBottomBar();
        ButtonReplace = new RockPillButton();
        ButtonInsert = new RockPillButton();
        ButtonDiscard = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        CardWriting.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(960, 64);
        RockHeaderBar.TabIndex = 0;
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(280, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.AiWriting_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(320, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(620, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.AiWriting_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(CardWriting);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Padding = new Padding(12, 8, 12, 8);
        PanelBody.Size = new Size(960, 684);
        PanelBody.TabIndex = 1;
        CardWriting.BackColor = RockTheme.Card;
        CardWriting.Controls.Add(TextBoxPreview);
        CardWriting.Controls.Add(LabelPreview);
        CardWriting.Controls.Add(LabelStatus);
        CardWriting.Controls.Add(ButtonOpenAiServices);
        CardWriting.Controls.Add(ButtonCreate);
        CardWriting.Controls.Add(LabelNotSent);
        CardWriting.Controls.Add(LabelSms);
        CardWriting.Controls.Add(ButtonPresetCustom);
        CardWriting.Controls.Add(ButtonPresetFormal);
        CardWriting.Controls.Add(ButtonPresetGrammar);
        CardWriting.Controls.Add(ButtonPresetClearer);
        CardWriting.Controls.Add(ButtonPresetFriendlier);
        CardWriting.Controls.Add(ButtonPresetShorter);
        CardWriting.Controls.Add(LabelExample);
        CardWriting.Controls.Add(TextBoxInstruction);
        CardWriting.Controls.Add(LabelInstruction);
        CardWriting.Dock = DockStyle.Fill;
        CardWriting.Location = new Point(12, 8);
        CardWriting.Name = "CardWriting";
        CardWriting.Size = new Size(936, 668);
        CardWriting.TabIndex = 0;
        CardWriting.Title = "";
        LabelInstruction.BackColor = RockTheme.Card;
        LabelInstruction.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelInstruction.ForeColor = RockTheme.Label;
        LabelInstruction.Location = new Point(16, 16);
        LabelInstruction.Name = "LabelInstruction";
        LabelInstruction.Size = new Size(900, 28);
        LabelInstruction.TabIndex = 0;
        LabelInstruction.Text = Strings.AiWriting_LabelInstruction_Text;
        LabelInstruction.TextAlign = ContentAlignment.MiddleLeft;
        TextBoxInstruction.BackColor = Color.White;
        TextBoxInstruction.BorderStyle = BorderStyle.FixedSingle;
        TextBoxInstruction.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxInstruction.ForeColor = Color.Black;
        TextBoxInstruction.Location = new Point(16, 48);
        TextBoxInstruction.Multiline = true;
        TextBoxInstruction.Name = "TextBoxInstruction";
        TextBoxInstruction.ScrollBars = ScrollBars.Vertical;
        TextBoxInstruction.Size = new Size(900, 72);
        TextBoxInstruction.TabIndex = 1;
        LabelExample.BackColor = RockTheme.Card;
        LabelExample.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelExample.ForeColor = RockTheme.Label;
        LabelExample.Location = new Point(16, 124);
        LabelExample.Name = "LabelExample";
        LabelExample.Size = new Size(900, 28);
        LabelExample.TabIndex = 2;
        LabelExample.Text = Strings.AiWriting_LabelExample_Text;
        ButtonPresetShorter.BackColor = RockTheme.Card;
        ButtonPresetShorter.CenterText = true;
        ButtonPresetShorter.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresetShorter.ForeColor = RockTheme.Label;
        ButtonPresetShorter.IsLight = true;
        ButtonPresetShorter.Location = new Point(16, 160);
        ButtonPresetShorter.Name = "ButtonPresetShorter";
        ButtonPresetShorter.Size = new Size(292, 40);
        ButtonPresetShorter.TabIndex = 3;
        ButtonPresetShorter.Text = Strings.AiWriting_PresetShorter_Text;
        ButtonPresetShorter.UseVisualStyleBackColor = false;
        ButtonPresetFriendlier.BackColor = RockTheme.Card;
        ButtonPresetFriendlier.CenterText = true;
        ButtonPresetFriendlier.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresetFriendlier.ForeColor = RockTheme.Label;
        ButtonPresetFriendlier.IsLight = true;
        ButtonPresetFriendlier.Location = new Point(320, 160);
        ButtonPresetFriendlier.Name = "ButtonPresetFriendlier";
        ButtonPresetFriendlier.Size = new Size(292, 40);
        ButtonPresetFriendlier.TabIndex = 4;
        ButtonPresetFriendlier.Text = Strings.AiWriting_PresetFriendlier_Text;
        ButtonPresetFriendlier.UseVisualStyleBackColor = false;
        ButtonPresetClearer.BackColor = RockTheme.Card;
        ButtonPresetClearer.CenterText = true;
        ButtonPresetClearer.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresetClearer.ForeColor = RockTheme.Label;
        ButtonPresetClearer.IsLight = true;
        ButtonPresetClearer.Location = new Point(624, 160);
        ButtonPresetClearer.Name = "ButtonPresetClearer";
        ButtonPresetClearer.Size = new Size(292, 40);
        ButtonPresetClearer.TabIndex = 5;
        ButtonPresetClearer.Text = Strings.AiWriting_PresetClearer_Text;
        ButtonPresetClearer.UseVisualStyleBackColor = false;
        ButtonPresetGrammar.BackColor = RockTheme.Card;
        ButtonPresetGrammar.CenterText = true;
        ButtonPresetGrammar.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresetGrammar.ForeColor = RockTheme.Label;
        ButtonPresetGrammar.IsLight = true;
        ButtonPresetGrammar.Location = new Point(16, 208);
        ButtonPresetGrammar.Name = "ButtonPresetGrammar";
        ButtonPresetGrammar.Size = new Size(292, 40);
        ButtonPresetGrammar.TabIndex = 6;
        ButtonPresetGrammar.Text = Strings.AiWriting_PresetGrammar_Text;
        ButtonPresetGrammar.UseVisualStyleBackColor = false;
        ButtonPresetFormal.BackColor = RockTheme.Card;
        ButtonPresetFormal.CenterText = true;
        ButtonPresetFormal.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresetFormal.ForeColor = RockTheme.Label;
        ButtonPresetFormal.IsLight = true;
        ButtonPresetFormal.Location = new Point(320, 208);
        ButtonPresetFormal.Name = "ButtonPresetFormal";
        ButtonPresetFormal.Size = new Size(292, 40);
        ButtonPresetFormal.TabIndex = 7;
        ButtonPresetFormal.Text = Strings.AiWriting_PresetFormal_Text;
        ButtonPresetFormal.UseVisualStyleBackColor = false;
        ButtonPresetCustom.BackColor = RockTheme.Card;
        ButtonPresetCustom.CenterText = true;
        ButtonPresetCustom.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresetCustom.ForeColor = RockTheme.Label;
        ButtonPresetCustom.IsLight = true;
        ButtonPresetCustom.Location = new Point(624, 208);
        ButtonPresetCustom.Name = "ButtonPresetCustom";
        ButtonPresetCustom.Size = new Size(292, 40);
        ButtonPresetCustom.TabIndex = 8;
        ButtonPresetCustom.Text = Strings.AiWriting_PresetCustom_Text;
        ButtonPresetCustom.UseVisualStyleBackColor = false;
        LabelSms.BackColor = RockTheme.Card;
        LabelSms.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSms.ForeColor = RockTheme.Label;
        LabelSms.Location = new Point(16, 256);
        LabelSms.Name = "LabelSms";
        LabelSms.Size = new Size(900, 48);
        LabelSms.TabIndex = 9;
        LabelSms.Text = Strings.AiWriting_LabelSms_Text;
        LabelSms.Visible = false;
        LabelNotSent.BackColor = RockTheme.Card;
        LabelNotSent.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelNotSent.ForeColor = RockTheme.Label;
        LabelNotSent.Location = new Point(16, 308);
        LabelNotSent.Name = "LabelNotSent";
        LabelNotSent.Size = new Size(900, 48);
        LabelNotSent.TabIndex = 10;
        LabelNotSent.Text = Strings.AiWriting_LabelNotSent_Text;
        ButtonCreate.BackColor = RockTheme.Card;
        ButtonCreate.CenterText = true;
        ButtonCreate.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCreate.ForeColor = Color.White;
        ButtonCreate.IsPrimary = true;
        ButtonCreate.Location = new Point(16, 364);
        ButtonCreate.Name = "ButtonCreate";
        ButtonCreate.Size = new Size(320, 48);
        ButtonCreate.TabIndex = 11;
        ButtonCreate.Text = Strings.AiWriting_WriteDraft_Text;
        ButtonCreate.UseVisualStyleBackColor = false;
        ButtonCreate.Click += ButtonCreate_Click;
        ButtonOpenAiServices.BackColor = RockTheme.Card;
        ButtonOpenAiServices.CenterText = true;
        ButtonOpenAiServices.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonOpenAiServices.ForeColor = RockTheme.Label;
        ButtonOpenAiServices.IsLight = true;
        ButtonOpenAiServices.Location = new Point(348, 364);
        ButtonOpenAiServices.Name = "ButtonOpenAiServices";
        ButtonOpenAiServices.Size = new Size(280, 48);
        ButtonOpenAiServices.TabIndex = 12;
        ButtonOpenAiServices.Text = Strings.AiWriting_ButtonOpenAiServices_Text;
        ButtonOpenAiServices.UseVisualStyleBackColor = false;
        ButtonOpenAiServices.Visible = false;
        ButtonOpenAiServices.Click += ButtonOpenAiServices_Click;
        LabelStatus.BackColor = RockTheme.Card;
        LabelStatus.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelStatus.ForeColor = RockTheme.Label;
        LabelStatus.Location = new Point(16, 420);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new Size(900, 48);
        LabelStatus.TabIndex = 13;
        LabelPreview.BackColor = RockTheme.Card;
        LabelPreview.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPreview.ForeColor = RockTheme.Label;
        LabelPreview.Location = new Point(16, 472);
        LabelPreview.Name = "LabelPreview";
        LabelPreview.Size = new Size(900, 28);
        LabelPreview.TabIndex = 14;
        LabelPreview.Text = Strings.AiWriting_LabelPreview_Text;
        LabelPreview.TextAlign = ContentAlignment.MiddleLeft;
        TextBoxPreview.BackColor = Color.White;
        TextBoxPreview.BorderStyle = BorderStyle.FixedSingle;
        TextBoxPreview.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxPreview.ForeColor = Color.Black;
        TextBoxPreview.Location = new Point(16, 504);
        TextBoxPreview.Multiline = true;
        TextBoxPreview.Name = "TextBoxPreview";
        TextBoxPreview.ScrollBars = ScrollBars.Vertical;
        TextBoxPreview.Size = new Size(900, 140);
        TextBoxPreview.TabIndex = 15;
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonReplace);
        RockBottomBar.Controls.Add(ButtonInsert);
        RockBottomBar.Controls.Add(ButtonDiscard);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 748);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(960, 72);
        RockBottomBar.TabIndex = 2;
        ButtonDiscard.BackColor = RockTheme.Header;
        ButtonDiscard.CenterText = true;
        ButtonDiscard.DialogResult = DialogResult.Cancel;
        ButtonDiscard.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonDiscard.ForeColor = Color.White;
        ButtonDiscard.IsLight = true;
        ButtonDiscard.Location = new Point(16, 12);
        ButtonDiscard.Name = "ButtonDiscard";
        ButtonDiscard.Size = new Size(160, 48);
        ButtonDiscard.TabIndex = 0;
        ButtonDiscard.Text = Strings.AiWriting_ButtonDiscard_Text;
        ButtonDiscard.UseVisualStyleBackColor = false;
        ButtonDiscard.Click += ButtonDiscard_Click;
        ButtonInsert.BackColor = RockTheme.Header;
        ButtonInsert.CenterText = true;
        ButtonInsert.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonInsert.ForeColor = Color.White;
        ButtonInsert.IsLight = true;
        ButtonInsert.Location = new Point(548, 12);
        ButtonInsert.Name = "ButtonInsert";
        ButtonInsert.Size = new Size(190, 48);
        ButtonInsert.TabIndex = 1;
        ButtonInsert.Text = Strings.AiWriting_ButtonInsert_Text;
        ButtonInsert.UseVisualStyleBackColor = false;
        ButtonInsert.Click += ButtonInsert_Click;
        ButtonReplace.BackColor = RockTheme.Header;
        ButtonReplace.CenterText = true;
        ButtonReplace.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonReplace.ForeColor = Color.White;
        ButtonReplace.IsPrimary = true;
        ButtonReplace.Location = new Point(750, 12);
        ButtonReplace.Name = "ButtonReplace";
        ButtonReplace.Size = new Size(194, 48);
        ButtonReplace.TabIndex = 2;
        ButtonReplace.Text = Strings.AiWriting_ButtonReplace_Text;
        ButtonReplace.UseVisualStyleBackColor = false;
        ButtonReplace.Click += ButtonReplace_Click;
        AcceptButton = ButtonCreate;
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonDiscard;
        ClientSize = new Size(960, 820);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormAiWriting";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.AiWriting_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        CardWriting.ResumeLayout(false);
        CardWriting.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
