using PrineZo.CustomControls;
using PrineZo.UI;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

public partial class FormBenevolenceRequest
{
    private IContainer components;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private PersonNameContactControl PersonAsking;
    private Label LabelKind;
    private ComboBox ComboKind;
    private Label LabelNeeded;
    private DateTimePicker DateNeeded;
    private Label LabelAmount;
    private TextBox TextAmount;
    private Label LabelFund;
    private ComboBox ComboFund;
    private Label LabelNotes;
    private TextBox TextNotes;
    private Label LabelFiles;
    private ListBox ListFiles;
    private RockPillButton ButtonAttach;
    private RockPillButton ButtonRemoveFile;
    private Label LabelHistory;
    private TextBox TextHistory;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonSave;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        PersonAsking = new PersonNameContactControl();
        LabelKind = new Label();
        ComboKind = new ComboBox();
        LabelNeeded = new Label();
        DateNeeded = new DateTimePicker();
        LabelAmount = new Label();
        TextAmount = new TextBox();
        LabelFund = new Label();
        ComboFund = new ComboBox();
        LabelNotes = new Label();
        TextNotes = new TextBox();
        LabelFiles = new Label();
        ListFiles = new ListBox();
        ButtonAttach = new RockPillButton();
        ButtonRemoveFile = new RockPillButton();
        LabelHistory = new Label();
        TextHistory = new TextBox();
        RockBottomBar = new RockBottomBar();
        ButtonSave = new RockPillButton();
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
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
        RockHeaderBar.Size = new Size(1080, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelBrand
        //
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.BenevolenceRequest_LabelBrand_Text;
        //
        // LabelPageTitle
        //
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(800, 36);
        LabelPageTitle.Text = Strings.BenevolenceRequest_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(PersonAsking);
        PanelBody.Controls.Add(LabelKind);
        PanelBody.Controls.Add(ComboKind);
        PanelBody.Controls.Add(LabelNeeded);
        PanelBody.Controls.Add(DateNeeded);
        PanelBody.Controls.Add(LabelAmount);
        PanelBody.Controls.Add(TextAmount);
        PanelBody.Controls.Add(LabelFund);
        PanelBody.Controls.Add(ComboFund);
        PanelBody.Controls.Add(LabelNotes);
        PanelBody.Controls.Add(TextNotes);
        PanelBody.Controls.Add(LabelFiles);
        PanelBody.Controls.Add(ListFiles);
        PanelBody.Controls.Add(ButtonAttach);
        PanelBody.Controls.Add(ButtonRemoveFile);
        PanelBody.Controls.Add(LabelHistory);
        PanelBody.Controls.Add(TextHistory);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1080, 724);
        PanelBody.TabIndex = 1;
        //
        // PersonAsking
        //
        PersonAsking.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        PersonAsking.Location = new Point(16, 8);
        PersonAsking.Name = "PersonAsking";
        PersonAsking.Size = new Size(1040, 150);
        //
        // LabelKind
        //
        LabelKind.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelKind.Location = new Point(24, 176);
        LabelKind.Name = "LabelKind";
        LabelKind.Size = new Size(140, 32);
        LabelKind.Text = Strings.BenevolenceRequest_LabelKind_Text;
        //
        // ComboKind
        //
        ComboKind.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboKind.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboKind.Location = new Point(180, 172);
        ComboKind.Name = "ComboKind";
        ComboKind.Size = new Size(280, 33);
        //
        // LabelNeeded
        //
        LabelNeeded.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelNeeded.Location = new Point(480, 176);
        LabelNeeded.Name = "LabelNeeded";
        LabelNeeded.Size = new Size(140, 32);
        LabelNeeded.Text = Strings.BenevolenceRequest_LabelNeeded_Text;
        //
        // DateNeeded
        //
        DateNeeded.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        DateNeeded.Format = DateTimePickerFormat.Short;
        DateNeeded.Location = new Point(630, 172);
        DateNeeded.Name = "DateNeeded";
        DateNeeded.Size = new Size(180, 32);
        //
        // LabelAmount
        //
        LabelAmount.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelAmount.Location = new Point(24, 228);
        LabelAmount.Name = "LabelAmount";
        LabelAmount.Size = new Size(200, 32);
        LabelAmount.Text = Strings.BenevolenceRequest_LabelAmount_Text;
        //
        // TextAmount
        //
        TextAmount.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextAmount.Location = new Point(230, 224);
        TextAmount.Name = "TextAmount";
        TextAmount.Size = new Size(180, 32);
        //
        // LabelFund
        //
        LabelFund.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelFund.Location = new Point(430, 228);
        LabelFund.Name = "LabelFund";
        LabelFund.Size = new Size(80, 32);
        LabelFund.Text = Strings.BenevolenceRequest_LabelFund_Text;
        //
        // ComboFund
        //
        ComboFund.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboFund.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboFund.Location = new Point(520, 224);
        ComboFund.Name = "ComboFund";
        ComboFund.Size = new Size(520, 33);
        //
        // LabelNotes
        //
        LabelNotes.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelNotes.Location = new Point(24, 276);
        LabelNotes.Name = "LabelNotes";
        LabelNotes.Size = new Size(140, 32);
        LabelNotes.Text = Strings.BenevolenceRequest_LabelNotes_Text;
        //
        // TextNotes
        //
        TextNotes.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextNotes.Location = new Point(180, 272);
        TextNotes.Multiline = true;
        TextNotes.Name = "TextNotes";
        TextNotes.ScrollBars = ScrollBars.Vertical;
        TextNotes.Size = new Size(860, 80);
        //
        // LabelFiles
        //
        LabelFiles.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelFiles.Location = new Point(24, 368);
        LabelFiles.Name = "LabelFiles";
        LabelFiles.Size = new Size(140, 32);
        LabelFiles.Text = Strings.BenevolenceRequest_LabelFiles_Text;
        //
        // ListFiles
        //
        ListFiles.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListFiles.Location = new Point(180, 364);
        ListFiles.Name = "ListFiles";
        ListFiles.Size = new Size(620, 108);
        //
        // ButtonAttach
        //
        ButtonAttach.CenterText = true;
        ButtonAttach.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAttach.IsLight = true;
        ButtonAttach.Location = new Point(820, 364);
        ButtonAttach.Name = "ButtonAttach";
        ButtonAttach.Size = new Size(220, 48);
        ButtonAttach.Text = Strings.BenevolenceRequest_ButtonAttach_Text;
        ButtonAttach.Click += ButtonAttach_Click;
        //
        // ButtonRemoveFile
        //
        ButtonRemoveFile.CenterText = true;
        ButtonRemoveFile.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveFile.IsDanger = true;
        ButtonRemoveFile.Location = new Point(820, 424);
        ButtonRemoveFile.Name = "ButtonRemoveFile";
        ButtonRemoveFile.Size = new Size(220, 48);
        ButtonRemoveFile.Text = Strings.BenevolenceRequest_ButtonRemoveFile_Text;
        ButtonRemoveFile.Click += ButtonRemoveFile_Click;
        //
        // LabelHistory
        //
        LabelHistory.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelHistory.Location = new Point(24, 488);
        LabelHistory.Name = "LabelHistory";
        LabelHistory.Size = new Size(400, 32);
        LabelHistory.Text = Strings.BenevolenceRequest_LabelHistory_Text;
        //
        // TextHistory
        //
        TextHistory.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextHistory.Location = new Point(24, 524);
        TextHistory.Multiline = true;
        TextHistory.Name = "TextHistory";
        TextHistory.ReadOnly = true;
        TextHistory.ScrollBars = ScrollBars.Vertical;
        TextHistory.Size = new Size(1032, 160);
        //
        // ButtonSave
        //
        ButtonSave.CenterText = true;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new Point(16, 12);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new Size(240, 48);
        ButtonSave.Text = Strings.BenevolenceRequest_ButtonSave_Text;
        ButtonSave.Click += ButtonSave_Click;
        //
        // ButtonHelp
        //
        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(776, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.Text = Strings.BenevolenceRequest_ButtonHelp_Text;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonClose
        //
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = DialogResult.Cancel;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(908, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.BenevolenceRequest_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonSave);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 788);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1080, 72);
        RockBottomBar.TabIndex = 2;
        //
        // FormBenevolenceRequest
        //
        AcceptButton = ButtonSave;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(1080, 860);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormBenevolenceRequest";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.BenevolenceRequest_Form_Text;
        Shown += FormBenevolenceRequest_Shown;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
