using System.Drawing;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo;

partial class FormHostedKeepChoice
{
    private System.ComponentModel.IContainer? components = null;

    private RockHeaderBar RockHeaderBar = null!;
    private System.Windows.Forms.Label LabelBrand = null!;
    private System.Windows.Forms.Label LabelPageTitle = null!;
    private System.Windows.Forms.Label LabelBody = null!;
    private RockPillButton ButtonStart = null!;
    private RockPillButton ButtonMove = null!;
    private RockPillButton ButtonCancelChoice = null!;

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
        LabelBrand = new System.Windows.Forms.Label();
        LabelPageTitle = new System.Windows.Forms.Label();
        LabelBody = new System.Windows.Forms.Label();
        ButtonStart = new RockPillButton();
        ButtonMove = new RockPillButton();
        ButtonCancelChoice = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        SuspendLayout();
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(760, 64);
        RockHeaderBar.TabIndex = 0;

        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(180, 32);
        LabelBrand.Text = Strings.ChooseDatabase_LabelHeader_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(220, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(520, 40);
        LabelPageTitle.Text = Strings.HostedKeep_Form_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

        LabelBody.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBody.ForeColor = RockTheme.Label;
        LabelBody.Location = new Point(24, 80);
        LabelBody.Name = "LabelBody";
        LabelBody.Size = new Size(712, 96);
        LabelBody.Text = Strings.HostedKeep_LabelBody_Text;

        ButtonStart.AutoSize = false;
        ButtonStart.CenterText = true;
        ButtonStart.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonStart.IsPrimary = true;
        ButtonStart.Location = new Point(24, 188);
        ButtonStart.Name = "ButtonStart";
        ButtonStart.Size = new Size(712, 48);
        ButtonStart.TabIndex = 1;
        ButtonStart.Text = Strings.HostedKeep_ButtonStart_Text;
        ButtonStart.Click += ButtonStart_Click;

        ButtonMove.AutoSize = false;
        ButtonMove.CenterText = true;
        ButtonMove.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonMove.IsLight = true;
        ButtonMove.Location = new Point(24, 248);
        ButtonMove.Name = "ButtonMove";
        ButtonMove.Size = new Size(712, 48);
        ButtonMove.TabIndex = 2;
        ButtonMove.Text = Strings.HostedKeep_ButtonMove_Text;
        ButtonMove.Click += ButtonMove_Click;

        ButtonCancelChoice.AutoSize = false;
        ButtonCancelChoice.CenterText = true;
        ButtonCancelChoice.DialogResult = DialogResult.Cancel;
        ButtonCancelChoice.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCancelChoice.IsLight = true;
        ButtonCancelChoice.Location = new Point(24, 308);
        ButtonCancelChoice.Name = "ButtonCancelChoice";
        ButtonCancelChoice.Size = new Size(200, 48);
        ButtonCancelChoice.TabIndex = 3;
        ButtonCancelChoice.Text = Strings.HostedKeep_ButtonCancel_Text;
        ButtonCancelChoice.Click += ButtonCancelChoice_Click;

        AcceptButton = ButtonStart;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonCancelChoice;
        ClientSize = new Size(760, 380);
        Controls.Add(ButtonCancelChoice);
        Controls.Add(ButtonMove);
        Controls.Add(ButtonStart);
        Controls.Add(LabelBody);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormHostedKeepChoice";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.HostedKeep_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
