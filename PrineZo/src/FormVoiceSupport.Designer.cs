using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;

namespace PrineZo;

partial class FormVoiceSupport
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer? components = null;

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelDictationRow = new Label();
        PanelDictationEngine = new Panel();
        ComboBoxDictationEngine = new ComboBox();
        ButtonListen = new UI.RockPillButton();
        ButtonClear = new UI.RockPillButton();
        LabelAnnouncementRow = new Label();
        PanelAnnouncementEngine = new Panel();
        ComboBoxAnnouncementEngine = new ComboBox();
        LabelVoiceType = new Label();
        PanelVoicePicker = new Panel();
        ComboBoxVoiceType = new ComboBox();
        ComboBoxWindowsVoice = new ComboBox();
        ButtonSpeak = new UI.RockPillButton();
        LabelVoiceText = new Label();
        TextBoxVoice = new TextBox();
        LabelEngineNote = new Label();
        PanelVoiceProgramMissing = new Panel();
        LabelVoiceProgramMissing = new Label();
        ButtonDownloadVoiceProgram = new UI.RockPillButton();
        ButtonUseWindowsVoice = new UI.RockPillButton();
        RockBottomBar = new UI.RockBottomBar();
        ButtonToggleVoiceSupport = new UI.RockPillButton();
        ButtonModuleHelp = new UI.RockPillButton();
        ButtonClose = new UI.RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        PanelDictationEngine.SuspendLayout();
        PanelAnnouncementEngine.SuspendLayout();
        PanelVoicePicker.SuspendLayout();
        PanelVoiceProgramMissing.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        RockHeaderBar.BackColor = UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(DesignedClientWidth, 64);
        // 
        // LabelBrand
        // 
        LabelBrand.BackColor = UI.RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
        LabelBrand.ForeColor = UI.RockTheme.HeaderText;
        LabelBrand.Location = new Point(16, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(200, 32);
        LabelBrand.Text = Strings.VoiceSupport_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = UI.RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point);
        LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(440, 16);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(712, 32);
        LabelPageTitle.Text = Strings.VoiceSupport_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

        // 
        // PanelBody
        // 
        PanelBody.BackColor = UI.RockTheme.Page;
        PanelBody.Controls.Add(LabelDictationRow);
        PanelBody.Controls.Add(PanelDictationEngine);
        PanelBody.Controls.Add(ButtonListen);
        PanelBody.Controls.Add(ButtonClear);
        PanelBody.Controls.Add(LabelAnnouncementRow);
        PanelBody.Controls.Add(PanelAnnouncementEngine);
        PanelBody.Controls.Add(LabelVoiceType);
        PanelBody.Controls.Add(PanelVoicePicker);
        PanelBody.Controls.Add(ButtonSpeak);
        PanelBody.Controls.Add(LabelVoiceText);
        PanelBody.Controls.Add(TextBoxVoice);
        PanelBody.Controls.Add(LabelEngineNote);
        PanelBody.Controls.Add(PanelVoiceProgramMissing);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.ForeColor = UI.RockTheme.Label;
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(DesignedClientWidth, 372);
        // 
        // LabelDictationRow
        // 
        LabelDictationRow.BackColor = UI.RockTheme.Page;
        LabelDictationRow.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
        LabelDictationRow.ForeColor = UI.RockTheme.Label;
        LabelDictationRow.Location = new Point(16, 20);
        LabelDictationRow.Name = "LabelDictationRow";
        LabelDictationRow.Size = new Size(260, 36);
        LabelDictationRow.Text = Strings.ApplicationSettings_LabelDictation_Text;
        LabelDictationRow.TextAlign = ContentAlignment.MiddleLeft;

        // 
        // PanelDictationEngine
        // 
        PanelDictationEngine.BackColor = UI.RockTheme.Page;
        PanelDictationEngine.Controls.Add(ComboBoxDictationEngine);
        PanelDictationEngine.Location = new Point(284, 23);
        PanelDictationEngine.Name = "PanelDictationEngine";
        PanelDictationEngine.Size = new Size(300, 30);
        // 
        // ComboBoxDictationEngine
        // 
        ComboBoxDictationEngine.BackColor = Color.White;
        ComboBoxDictationEngine.Dock = DockStyle.Fill;
        ComboBoxDictationEngine.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxDictationEngine.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        ComboBoxDictationEngine.ForeColor = Color.Black;
        ComboBoxDictationEngine.FormattingEnabled = true;
        ComboBoxDictationEngine.Name = "ComboBoxDictationEngine";
        ComboBoxDictationEngine.Size = new Size(300, 29);
        ComboBoxDictationEngine.TabIndex = 0;
        ComboBoxDictationEngine.SelectedIndexChanged += ComboBoxDictationEngine_SelectedIndexChanged;
        // 
        // ButtonListen
        // 
        ButtonListen.BackColor = UI.RockTheme.Header;
        ButtonListen.CenterText = true;
        ButtonListen.FlatStyle = FlatStyle.Flat;
        ButtonListen.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonListen.ForeColor = UI.RockTheme.Header;
        ButtonListen.IsLight = true;
        ButtonListen.Location = new Point(800, 14);
        ButtonListen.Name = "ButtonListen";
        ButtonListen.Size = new Size(220, 48);
        ButtonListen.TabIndex = 1;
        ButtonListen.Text = Strings.VoiceSupport_ButtonListen_Text;
        ButtonListen.UseVisualStyleBackColor = false;
        ButtonListen.Click += ButtonListen_Click;
        // 
        // ButtonClear
        // 
        ButtonClear.BackColor = UI.RockTheme.Header;
        ButtonClear.CenterText = true;
        ButtonClear.FlatStyle = FlatStyle.Flat;
        ButtonClear.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonClear.ForeColor = UI.RockTheme.Header;
        ButtonClear.IsLight = true;
        ButtonClear.Location = new Point(1032, 14);
        ButtonClear.Name = "ButtonClear";
        ButtonClear.Size = new Size(120, 48);
        ButtonClear.TabIndex = 2;
        ButtonClear.Text = Strings.VoiceSupport_ButtonClear_Text;
        ButtonClear.UseVisualStyleBackColor = false;
        ButtonClear.Click += ButtonClear_Click;
        // 
        // LabelAnnouncementRow
        // 
        LabelAnnouncementRow.BackColor = UI.RockTheme.Page;
        LabelAnnouncementRow.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
        LabelAnnouncementRow.ForeColor = UI.RockTheme.Label;
        LabelAnnouncementRow.Location = new Point(16, 80);
        LabelAnnouncementRow.Name = "LabelAnnouncementRow";
        LabelAnnouncementRow.Size = new Size(260, 36);
        LabelAnnouncementRow.Text = Strings.ApplicationSettings_LabelAnnouncementEngine_Text;
        LabelAnnouncementRow.TextAlign = ContentAlignment.MiddleLeft;

        // 
        // PanelAnnouncementEngine
        // 
        PanelAnnouncementEngine.BackColor = UI.RockTheme.Page;
        PanelAnnouncementEngine.Controls.Add(ComboBoxAnnouncementEngine);
        PanelAnnouncementEngine.Location = new Point(284, 83);
        PanelAnnouncementEngine.Name = "PanelAnnouncementEngine";
        PanelAnnouncementEngine.Size = new Size(300, 30);
        // 
        // ComboBoxAnnouncementEngine
        // 
        ComboBoxAnnouncementEngine.BackColor = Color.White;
        ComboBoxAnnouncementEngine.Dock = DockStyle.Fill;
        ComboBoxAnnouncementEngine.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxAnnouncementEngine.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        ComboBoxAnnouncementEngine.ForeColor = Color.Black;
        ComboBoxAnnouncementEngine.FormattingEnabled = true;
        ComboBoxAnnouncementEngine.Name = "ComboBoxAnnouncementEngine";
        ComboBoxAnnouncementEngine.Size = new Size(300, 29);
        ComboBoxAnnouncementEngine.TabIndex = 3;
        ComboBoxAnnouncementEngine.SelectedIndexChanged += ComboBoxAnnouncementEngine_SelectedIndexChanged;
        // 
        // LabelVoiceType
        // 
        LabelVoiceType.BackColor = UI.RockTheme.Page;
        LabelVoiceType.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
        LabelVoiceType.ForeColor = UI.RockTheme.Label;
        LabelVoiceType.Location = new Point(16, 136);
        LabelVoiceType.Name = "LabelVoiceType";
        LabelVoiceType.Size = new Size(260, 36);
        LabelVoiceType.Text = Strings.Get("VoiceSupport_LabelVoiceType_Text");
        LabelVoiceType.TextAlign = ContentAlignment.MiddleLeft;

        // 
        // PanelVoicePicker
        // 
        PanelVoicePicker.BackColor = UI.RockTheme.Page;
        PanelVoicePicker.Controls.Add(ComboBoxVoiceType);
        PanelVoicePicker.Controls.Add(ComboBoxWindowsVoice);
        PanelVoicePicker.Location = new Point(284, 139);
        PanelVoicePicker.Name = "PanelVoicePicker";
        PanelVoicePicker.Size = new Size(500, 30);
        PanelVoicePicker.TabIndex = 4;
        // 
        // ComboBoxVoiceType
        // 
        ComboBoxVoiceType.BackColor = Color.White;
        ComboBoxVoiceType.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxVoiceType.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        ComboBoxVoiceType.ForeColor = Color.Black;
        ComboBoxVoiceType.FormattingEnabled = true;
        ComboBoxVoiceType.Dock = DockStyle.Fill;
        ComboBoxVoiceType.Name = "ComboBoxVoiceType";
        ComboBoxVoiceType.Size = new Size(500, 29);
        ComboBoxVoiceType.TabIndex = 0;
        ComboBoxVoiceType.SelectedIndexChanged += ComboBoxVoiceType_SelectedIndexChanged;
        // 
        // ComboBoxWindowsVoice
        // 
        ComboBoxWindowsVoice.BackColor = Color.White;
        ComboBoxWindowsVoice.Dock = DockStyle.Fill;
        ComboBoxWindowsVoice.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxWindowsVoice.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        ComboBoxWindowsVoice.ForeColor = Color.Black;
        ComboBoxWindowsVoice.FormattingEnabled = true;
        ComboBoxWindowsVoice.Name = "ComboBoxWindowsVoice";
        ComboBoxWindowsVoice.Size = new Size(500, 29);
        ComboBoxWindowsVoice.TabIndex = 1;
        ComboBoxWindowsVoice.Visible = false;
        ComboBoxWindowsVoice.SelectedIndexChanged += ComboBoxWindowsVoice_SelectedIndexChanged;
        // 
        // ButtonSpeak
        // 
        ButtonSpeak.BackColor = UI.RockTheme.Header;
        ButtonSpeak.CenterText = true;
        ButtonSpeak.FlatStyle = FlatStyle.Flat;
        ButtonSpeak.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonSpeak.ForeColor = UI.RockTheme.Header;
        ButtonSpeak.IsLight = true;
        ButtonSpeak.Location = new Point(800, 74);
        ButtonSpeak.Name = "ButtonSpeak";
        ButtonSpeak.Size = new Size(220, 48);
        ButtonSpeak.TabIndex = 5;
        ButtonSpeak.Text = Strings.VoiceSupport_ButtonSpeak_Text;
        ButtonSpeak.UseVisualStyleBackColor = false;
        ButtonSpeak.Click += ButtonSpeak_Click;
        // 
        // LabelVoiceText
        // 
        LabelVoiceText.BackColor = UI.RockTheme.Page;
        LabelVoiceText.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
        LabelVoiceText.ForeColor = UI.RockTheme.Label;
        LabelVoiceText.Location = new Point(16, 192);
        LabelVoiceText.Name = "LabelVoiceText";
        LabelVoiceText.Size = new Size(260, 36);
        LabelVoiceText.Text = Strings.Get("VoiceSupport_LabelVoiceText_Text");
        LabelVoiceText.TextAlign = ContentAlignment.MiddleLeft;

        // 
        // TextBoxVoice
        // 
        TextBoxVoice.BackColor = Color.White;
        TextBoxVoice.BorderStyle = BorderStyle.FixedSingle;
        TextBoxVoice.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        TextBoxVoice.ForeColor = Color.Black;
        TextBoxVoice.Location = new Point(284, 192);
        TextBoxVoice.Multiline = true;
        TextBoxVoice.Name = "TextBoxVoice";
        TextBoxVoice.ScrollBars = ScrollBars.Vertical;
        TextBoxVoice.Size = new Size(868, 72);
        TextBoxVoice.TabIndex = 6;

        // 
        // LabelEngineNote
        // 
        LabelEngineNote.BackColor = UI.RockTheme.Page;
        LabelEngineNote.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point);
        LabelEngineNote.ForeColor = UI.RockTheme.Label;
        LabelEngineNote.Location = new Point(16, 276);
        LabelEngineNote.Name = "LabelEngineNote";
        LabelEngineNote.Size = new Size(1136, 84);
        LabelEngineNote.Text = "";
// 
// PanelVoiceProgramMissing
// 
        PanelVoiceProgramMissing.BackColor = UI.RockTheme.Header;
        PanelVoiceProgramMissing.Controls.Add(LabelVoiceProgramMissing);
        PanelVoiceProgramMissing.Controls.Add(ButtonDownloadVoiceProgram);
        PanelVoiceProgramMissing.Controls.Add(ButtonUseWindowsVoice);
        PanelVoiceProgramMissing.Location = new Point(16, 366);
        PanelVoiceProgramMissing.Name = "PanelVoiceProgramMissing";
        PanelVoiceProgramMissing.Size = new Size(1136, 120);
        PanelVoiceProgramMissing.TabIndex = 7;
        PanelVoiceProgramMissing.Visible = false;
        // 
        // LabelVoiceProgramMissing
        // 
        LabelVoiceProgramMissing.BackColor = UI.RockTheme.Header;
        LabelVoiceProgramMissing.ForeColor = UI.RockTheme.HeaderText;
        LabelVoiceProgramMissing.Location = new Point(12, 8);
        LabelVoiceProgramMissing.Name = "LabelVoiceProgramMissing";
        LabelVoiceProgramMissing.Size = new Size(1112, 52);
        LabelVoiceProgramMissing.TabIndex = 0;
        LabelVoiceProgramMissing.Text = Strings.VoiceSupport_LabelVoiceProgramMissing_Text;
        // 
        // ButtonDownloadVoiceProgram
        // 
        ButtonDownloadVoiceProgram.BackColor = UI.RockTheme.Header;
        ButtonDownloadVoiceProgram.CenterText = true;
        ButtonDownloadVoiceProgram.FlatStyle = FlatStyle.Flat;
        ButtonDownloadVoiceProgram.Font = new Font("Segoe UI Semibold", 11F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonDownloadVoiceProgram.ForeColor = Color.White;
        ButtonDownloadVoiceProgram.IsPrimary = true;
        ButtonDownloadVoiceProgram.Location = new Point(12, 68);
        ButtonDownloadVoiceProgram.Name = "ButtonDownloadVoiceProgram";
        ButtonDownloadVoiceProgram.Size = new Size(360, 40);
        ButtonDownloadVoiceProgram.TabIndex = 1;
        ButtonDownloadVoiceProgram.Text = Strings.VoiceSupport_ButtonDownloadVoiceProgram_Text;
        ButtonDownloadVoiceProgram.UseVisualStyleBackColor = false;
        ButtonDownloadVoiceProgram.Click += DownloadVoiceProgram_Click;
        // 
        // ButtonUseWindowsVoice
        // 
        ButtonUseWindowsVoice.BackColor = UI.RockTheme.Header;
        ButtonUseWindowsVoice.CenterText = true;
        ButtonUseWindowsVoice.FlatStyle = FlatStyle.Flat;
        ButtonUseWindowsVoice.Font = new Font("Segoe UI Semibold", 11F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonUseWindowsVoice.ForeColor = UI.RockTheme.Header;
        ButtonUseWindowsVoice.IsLight = true;
        ButtonUseWindowsVoice.Location = new Point(388, 68);
        ButtonUseWindowsVoice.Name = "ButtonUseWindowsVoice";
        ButtonUseWindowsVoice.Size = new Size(360, 40);
        ButtonUseWindowsVoice.TabIndex = 2;
        ButtonUseWindowsVoice.Text = Strings.VoiceSupport_ButtonUseWindowsVoice_Text;
        ButtonUseWindowsVoice.UseVisualStyleBackColor = false;
        ButtonUseWindowsVoice.Click += UseWindowsVoice_Click;
        // 
        // RockBottomBar
        // 
        RockBottomBar.BackColor = UI.RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonToggleVoiceSupport);
        RockBottomBar.Controls.Add(ButtonModuleHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(DesignedClientWidth, 72);
        // 
        // ButtonToggleVoiceSupport
        // 
        ButtonToggleVoiceSupport.BackColor = UI.RockTheme.Header;
        ButtonToggleVoiceSupport.CenterText = true;
        ButtonToggleVoiceSupport.FlatStyle = FlatStyle.Flat;
        ButtonToggleVoiceSupport.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonToggleVoiceSupport.ForeColor = UI.RockTheme.Header;
        ButtonToggleVoiceSupport.IsLight = true;
        ButtonToggleVoiceSupport.Location = new Point(16, 12);
        ButtonToggleVoiceSupport.Name = "ButtonToggleVoiceSupport";
        ButtonToggleVoiceSupport.Size = new Size(160, 48);
        ButtonToggleVoiceSupport.TabIndex = 8;
        ButtonToggleVoiceSupport.Text = Strings.VoiceSupport_ButtonToggleVoiceSupport_Text;
        ButtonToggleVoiceSupport.UseVisualStyleBackColor = false;
        ButtonToggleVoiceSupport.Click += ButtonEnableVoice_Click;
        // 
        // ButtonModuleHelp
        // 
        ButtonModuleHelp.BackColor = UI.RockTheme.Header;
        ButtonModuleHelp.CenterText = true;
        ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
        ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonModuleHelp.ForeColor = UI.RockTheme.Danger;
        ButtonModuleHelp.IsDanger = true;
        ButtonModuleHelp.Location = new Point(900, 12);
        ButtonModuleHelp.Name = "ButtonModuleHelp";
        ButtonModuleHelp.Size = new Size(120, 48);
        ButtonModuleHelp.TabIndex = 9;
        ButtonModuleHelp.Text = Strings.VoiceSupport_ButtonModuleHelp_Text;
        ButtonModuleHelp.UseVisualStyleBackColor = false;
        ButtonModuleHelp.Click += ButtonModuleHelp_Click;
        // 
        // ButtonClose
        // 
        ButtonClose.BackColor = UI.RockTheme.Header;
        ButtonClose.CenterText = true;
        ButtonClose.FlatStyle = FlatStyle.Flat;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonClose.ForeColor = Color.White;
        ButtonClose.IsPrimary = true;
        ButtonClose.Location = new Point(1032, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(120, 48);
        ButtonClose.TabIndex = 10;
        ButtonClose.Text = Strings.VoiceSupport_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        // 
        // FormVoiceSupport
        //
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = UI.RockTheme.Page;
        ClientSize = new Size(DesignedClientWidth, DesignedClientHeight);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        ForeColor = UI.RockTheme.HeaderText;
        Margin = new Padding(4);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        Name = "FormVoiceSupport";
        Text = Strings.VoiceSupport_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelDictationEngine.ResumeLayout(false);
        PanelAnnouncementEngine.ResumeLayout(false);
        PanelVoicePicker.ResumeLayout(false);
        PanelVoiceProgramMissing.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion

    private UI.RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelDictationRow;
    private Panel PanelDictationEngine;
    private ComboBox ComboBoxDictationEngine;
    private UI.RockPillButton ButtonListen;
    public UI.RockPillButton ButtonClear;
    private Label LabelAnnouncementRow;
    private Panel PanelAnnouncementEngine;
    private ComboBox ComboBoxAnnouncementEngine;
    private Label LabelVoiceType;
    private Panel PanelVoicePicker;
    private ComboBox ComboBoxVoiceType;
    private ComboBox ComboBoxWindowsVoice;
    private UI.RockPillButton ButtonSpeak;
    private Label LabelVoiceText;
    private TextBox TextBoxVoice;
    private Label LabelEngineNote;
    private Panel PanelVoiceProgramMissing;
    private Label LabelVoiceProgramMissing;
    private UI.RockPillButton ButtonDownloadVoiceProgram;
    private UI.RockPillButton ButtonUseWindowsVoice;
    private UI.RockBottomBar RockBottomBar;
    public UI.RockPillButton ButtonToggleVoiceSupport;
    private UI.RockPillButton ButtonModuleHelp;
    private UI.RockPillButton ButtonClose;
}
