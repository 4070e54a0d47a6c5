using PrineZo.UI;

namespace PrineZo;

partial class FormAiFeatures
{
    private System.ComponentModel.IContainer components = null;
    private RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private RockCardPanel CardAi;
    private System.Windows.Forms.Label LabelProvider;
    private System.Windows.Forms.ComboBox ComboBoxAiProvider;
    private System.Windows.Forms.Label LabelGap;
    private RockToggle CheckBoxUseAiHelp;
    private RockToggle CheckBoxUseAiChecks;
    private RockToggle CheckBoxUseAiImages;
    private RockToggle CheckBoxUseAiWriting;
    private System.Windows.Forms.Label LabelTone;
    private System.Windows.Forms.TextBox TextBoxTone;
    private System.Windows.Forms.Label LabelToneExample;
    private System.Windows.Forms.Label LabelSwitchNote;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonClose;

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
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new System.Windows.Forms.Label();
        LabelPageTitle = new System.Windows.Forms.Label();
        PanelBody = new System.Windows.Forms.Panel();
        CardAi = new PrineZo.UI.RockCardPanel();
        LabelProvider = new System.Windows.Forms.Label();
        ComboBoxAiProvider = new System.Windows.Forms.ComboBox();
        LabelGap = new System.Windows.Forms.Label();
        CheckBoxUseAiHelp = new PrineZo.UI.RockToggle();
        CheckBoxUseAiChecks = new PrineZo.UI.RockToggle();
        CheckBoxUseAiImages = new PrineZo.UI.RockToggle();
        CheckBoxUseAiWriting = new PrineZo.UI.RockToggle();
        LabelTone = new System.Windows.Forms.Label();
        TextBoxTone = new System.Windows.Forms.TextBox();
        LabelToneExample = new System.Windows.Forms.Label();
        LabelSwitchNote = new System.Windows.Forms.Label();
        RockBottomBar = new PrineZo.UI.RockBottomBar();
        ButtonClose = new PrineZo.UI.RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        CardAi.SuspendLayout();
        RockBottomBar.SuspendLayout();
        this.SuspendLayout();
        // 
        // RockHeaderBar
        // 
        RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new System.Drawing.Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new System.Drawing.Size(920, 64);
        RockHeaderBar.TabIndex = 0;
        // 
        // LabelBrand
        // 
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new System.Drawing.Point(20, 16);
        LabelBrand.Name = nameof(LabelBrand);
        LabelBrand.Size = new System.Drawing.Size(280, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.AiFeatures_LabelBrand_Text;
        LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new System.Drawing.Point(320, 12);
        LabelPageTitle.Name = nameof(LabelPageTitle);
        LabelPageTitle.Size = new System.Drawing.Size(580, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.AiFeatures_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // PanelBody
        // 
        PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(CardAi);
        PanelBody.Location = new System.Drawing.Point(0, 64);
        PanelBody.Name = nameof(PanelBody);
        PanelBody.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
        PanelBody.Size = new System.Drawing.Size(920, 624);
        PanelBody.TabIndex = 1;
        // 
        // CardAi
        // 
        CardAi.Dock = System.Windows.Forms.DockStyle.Fill;
        CardAi.BackColor = RockTheme.Card;
        CardAi.Title = Strings.AiFeatures_CardAi_Title;
        CardAi.Controls.Add(LabelSwitchNote);
        CardAi.Controls.Add(LabelToneExample);
        CardAi.Controls.Add(TextBoxTone);
        CardAi.Controls.Add(LabelTone);
        CardAi.Controls.Add(CheckBoxUseAiWriting);
        CardAi.Controls.Add(CheckBoxUseAiImages);
        CardAi.Controls.Add(CheckBoxUseAiChecks);
        CardAi.Controls.Add(CheckBoxUseAiHelp);
        CardAi.Controls.Add(LabelGap);
        CardAi.Controls.Add(ComboBoxAiProvider);
        CardAi.Controls.Add(LabelProvider);
        CardAi.Location = new System.Drawing.Point(12, 8);
        CardAi.Name = nameof(CardAi);
        CardAi.Size = new System.Drawing.Size(896, 608);
        CardAi.TabIndex = 0;
        // 
        // LabelProvider
        // 
        LabelProvider.BackColor = RockTheme.Card;
        LabelProvider.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelProvider.ForeColor = RockTheme.Label;
        LabelProvider.Location = new System.Drawing.Point(16, 56);
        LabelProvider.Name = nameof(LabelProvider);
        LabelProvider.Size = new System.Drawing.Size(150, 28);
        LabelProvider.TabIndex = 0;
        LabelProvider.Text = Strings.AiFeatures_LabelProvider_Text;
        LabelProvider.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // ComboBoxAiProvider
        // 
        ComboBoxAiProvider.BackColor = System.Drawing.Color.White;
        ComboBoxAiProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        ComboBoxAiProvider.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        ComboBoxAiProvider.ForeColor = System.Drawing.Color.Black;
        ComboBoxAiProvider.Items.AddRange(new object[] { "xAI Grok", "Anthropic Claude", "OpenAI", "Google Gemini" });
        ComboBoxAiProvider.Location = new System.Drawing.Point(180, 52);
        ComboBoxAiProvider.Name = nameof(ComboBoxAiProvider);
        ComboBoxAiProvider.Size = new System.Drawing.Size(420, 33);
        ComboBoxAiProvider.TabIndex = 1;
        ComboBoxAiProvider.SelectedIndexChanged += ComboBoxAiProvider_SelectedIndexChanged;
        // 
        // LabelGap
        // 
        LabelGap.BackColor = RockTheme.Card;
        LabelGap.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelGap.ForeColor = RockTheme.Label;
        LabelGap.Location = new System.Drawing.Point(16, 100);
        LabelGap.Name = nameof(LabelGap);
        LabelGap.Size = new System.Drawing.Size(860, 80);
        LabelGap.TabIndex = 2;
        LabelGap.Text = Strings.AiFeatures_LabelGap_Text;
        // 
        // CheckBoxUseAiHelp
        // 
        CheckBoxUseAiHelp.BackColor = RockTheme.Card;
        CheckBoxUseAiHelp.Checked = true;
        CheckBoxUseAiHelp.CheckState = System.Windows.Forms.CheckState.Checked;
        CheckBoxUseAiHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        CheckBoxUseAiHelp.ForeColor = RockTheme.Label;
        CheckBoxUseAiHelp.Location = new System.Drawing.Point(16, 188);
        CheckBoxUseAiHelp.Name = nameof(CheckBoxUseAiHelp);
        CheckBoxUseAiHelp.Size = new System.Drawing.Size(860, 36);
        CheckBoxUseAiHelp.TabIndex = 3;
        CheckBoxUseAiHelp.Text = Strings.AiFeatures_CheckBoxUseAiHelp_Text;
        // 
        // CheckBoxUseAiChecks
        // 
        CheckBoxUseAiChecks.BackColor = RockTheme.Card;
        CheckBoxUseAiChecks.Checked = true;
        CheckBoxUseAiChecks.CheckState = System.Windows.Forms.CheckState.Checked;
        CheckBoxUseAiChecks.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        CheckBoxUseAiChecks.ForeColor = RockTheme.Label;
        CheckBoxUseAiChecks.Location = new System.Drawing.Point(16, 232);
        CheckBoxUseAiChecks.Name = nameof(CheckBoxUseAiChecks);
        CheckBoxUseAiChecks.Size = new System.Drawing.Size(860, 36);
        CheckBoxUseAiChecks.TabIndex = 4;
        CheckBoxUseAiChecks.Text = Strings.AiFeatures_CheckBoxUseAiChecks_Text;
        // 
        // CheckBoxUseAiImages
        // 
        CheckBoxUseAiImages.BackColor = RockTheme.Card;
        CheckBoxUseAiImages.Checked = true;
        CheckBoxUseAiImages.CheckState = System.Windows.Forms.CheckState.Checked;
        CheckBoxUseAiImages.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        CheckBoxUseAiImages.ForeColor = RockTheme.Label;
        CheckBoxUseAiImages.Location = new System.Drawing.Point(16, 276);
        CheckBoxUseAiImages.Name = nameof(CheckBoxUseAiImages);
        CheckBoxUseAiImages.Size = new System.Drawing.Size(860, 36);
        CheckBoxUseAiImages.TabIndex = 5;
        CheckBoxUseAiImages.Text = Strings.AiFeatures_CheckBoxUseAiImages_Text;
        // 
        // CheckBoxUseAiWriting
        // 
        CheckBoxUseAiWriting.BackColor = RockTheme.Card;
        CheckBoxUseAiWriting.Checked = true;
        CheckBoxUseAiWriting.CheckState = System.Windows.Forms.CheckState.Checked;
        CheckBoxUseAiWriting.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        CheckBoxUseAiWriting.ForeColor = RockTheme.Label;
        CheckBoxUseAiWriting.Location = new System.Drawing.Point(16, 320);
        CheckBoxUseAiWriting.Name = nameof(CheckBoxUseAiWriting);
        CheckBoxUseAiWriting.Size = new System.Drawing.Size(860, 36);
        CheckBoxUseAiWriting.TabIndex = 6;
        CheckBoxUseAiWriting.Text = Strings.AiFeatures_CheckBoxUseAiWriting_Text;
        // 
        // LabelTone
        // 
        LabelTone.BackColor = RockTheme.Card;
        LabelTone.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelTone.ForeColor = RockTheme.Label;
        LabelTone.Location = new System.Drawing.Point(16, 360);
        LabelTone.Name = nameof(LabelTone);
        LabelTone.Size = new System.Drawing.Size(860, 28);
        LabelTone.TabIndex = 7;
        LabelTone.Text = Strings.AiFeatures_LabelTone_Text;
        LabelTone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // TextBoxTone
        // 
        TextBoxTone.BackColor = System.Drawing.Color.White;
        TextBoxTone.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        TextBoxTone.Multiline = true;
        TextBoxTone.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        TextBoxTone.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        TextBoxTone.ForeColor = System.Drawing.Color.Black;
        TextBoxTone.Location = new System.Drawing.Point(16, 392);
        TextBoxTone.Name = nameof(TextBoxTone);
        TextBoxTone.Size = new System.Drawing.Size(860, 56);
        TextBoxTone.TabIndex = 8;
        // 
        // LabelToneExample
        // 
        LabelToneExample.BackColor = RockTheme.Card;
        LabelToneExample.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelToneExample.ForeColor = RockTheme.Label;
        LabelToneExample.Location = new System.Drawing.Point(16, 450);
        LabelToneExample.Name = nameof(LabelToneExample);
        LabelToneExample.Size = new System.Drawing.Size(860, 24);
        LabelToneExample.TabIndex = 9;
        LabelToneExample.Text = Strings.AiFeatures_LabelToneExample_Text;
        // 
        // LabelSwitchNote
        // 
        LabelSwitchNote.BackColor = RockTheme.Card;
        LabelSwitchNote.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelSwitchNote.ForeColor = RockTheme.Label;
        LabelSwitchNote.Location = new System.Drawing.Point(16, 476);
        LabelSwitchNote.Name = nameof(LabelSwitchNote);
        LabelSwitchNote.Size = new System.Drawing.Size(860, 100);
        LabelSwitchNote.TabIndex = 10;
        LabelSwitchNote.Text = Strings.AiFeatures_LabelSwitchNote_Text;
        // 
        // RockBottomBar
        // 
        RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Location = new System.Drawing.Point(0, 688);
        RockBottomBar.Name = nameof(RockBottomBar);
        RockBottomBar.Size = new System.Drawing.Size(920, 72);
        RockBottomBar.TabIndex = 2;
        // 
        // ButtonClose
        //
        ButtonClose.BackColor = RockTheme.Header;
        ButtonClose.CenterText = true;
        ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        ButtonClose.ForeColor = System.Drawing.Color.White;
        ButtonClose.IsPrimary = true;
        ButtonClose.Location = new System.Drawing.Point(744, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new System.Drawing.Size(160, 48);
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Text = Strings.AiFeatures_ButtonClose_Text;
        ButtonClose.TabIndex = 0;
        ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        ButtonClose.Click += ButtonClose_Click;
        // 
        // FormAiFeatures
        // 
        AcceptButton = ButtonClose;
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new System.Drawing.Size(920, 760);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormAiFeatures";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = Strings.AiFeatures_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        CardAi.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
