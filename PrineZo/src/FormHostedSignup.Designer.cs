using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo;

partial class FormHostedSignup
{
    private System.ComponentModel.IContainer? components = null;

    private RockHeaderBar HeaderBar = null!;
    private System.Windows.Forms.Label LabelHeader = null!;
    private RockCardPanel CardSignup = null!;
    private System.Windows.Forms.Label LabelPrice = null!;
    private System.Windows.Forms.Label LabelChurchName = null!;
    private System.Windows.Forms.TextBox TextBoxChurchName = null!;
    private System.Windows.Forms.Label LabelEmail = null!;
    private System.Windows.Forms.TextBox TextBoxEmail = null!;
    private System.Windows.Forms.Label LabelStatus = null!;
    private RockBottomBar BottomBar = null!;
    private RockPillButton ButtonContinue = null!;
    private RockPillButton ButtonClose = null!;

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
        HeaderBar = new RockHeaderBar();
        LabelHeader = new System.Windows.Forms.Label();
        CardSignup = new RockCardPanel();
        LabelPrice = new System.Windows.Forms.Label();
        LabelChurchName = new System.Windows.Forms.Label();
        TextBoxChurchName = new System.Windows.Forms.TextBox();
        LabelEmail = new System.Windows.Forms.Label();
        TextBoxEmail = new System.Windows.Forms.TextBox();
        LabelStatus = new System.Windows.Forms.Label();
        BottomBar = new RockBottomBar();
        ButtonContinue = new RockPillButton();
        ButtonClose = new RockPillButton();
        HeaderBar.SuspendLayout();
        CardSignup.SuspendLayout();
        BottomBar.SuspendLayout();
        SuspendLayout();

        HeaderBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
        HeaderBar.Controls.Add(LabelHeader);
        HeaderBar.ForeColor = System.Drawing.Color.White;
        HeaderBar.Location = new System.Drawing.Point(0, 0);
        HeaderBar.Name = "HeaderBar";
        HeaderBar.Size = new System.Drawing.Size(760, 88);

        LabelHeader.AutoSize = false;
        LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 22F, System.Drawing.FontStyle.Bold);
        LabelHeader.ForeColor = System.Drawing.Color.White;
        LabelHeader.Location = new System.Drawing.Point(24, 22);
        LabelHeader.Name = "LabelHeader";
        LabelHeader.Size = new System.Drawing.Size(712, 44);
        LabelHeader.Text = Strings.HostedSignup_LabelHeader_Text;

        CardSignup.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
        CardSignup.Controls.Add(LabelPrice);
        CardSignup.Controls.Add(LabelChurchName);
        CardSignup.Controls.Add(TextBoxChurchName);
        CardSignup.Controls.Add(LabelEmail);
        CardSignup.Controls.Add(TextBoxEmail);
        CardSignup.Controls.Add(LabelStatus);
        CardSignup.Location = new System.Drawing.Point(16, 100);
        CardSignup.Name = "CardSignup";
        CardSignup.Size = new System.Drawing.Size(728, 300);
        CardSignup.Title = Strings.HostedSignup_CardSignup_Title;

        LabelPrice.Font = new System.Drawing.Font("Segoe UI", 13F);
        LabelPrice.Location = new System.Drawing.Point(20, 52);
        LabelPrice.Name = "LabelPrice";
        LabelPrice.Size = new System.Drawing.Size(688, 56);
        LabelPrice.Text = Strings.HostedSignup_LabelPrice_Text;

        LabelChurchName.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelChurchName.Location = new System.Drawing.Point(20, 120);
        LabelChurchName.Name = "LabelChurchName";
        LabelChurchName.Size = new System.Drawing.Size(160, 28);
        LabelChurchName.Text = Strings.HostedSignup_LabelChurchName_Text;

        TextBoxChurchName.Font = new System.Drawing.Font("Segoe UI", 12F);
        TextBoxChurchName.Location = new System.Drawing.Point(190, 118);
        TextBoxChurchName.Name = "TextBoxChurchName";
        TextBoxChurchName.Size = new System.Drawing.Size(500, 29);

        LabelEmail.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelEmail.Location = new System.Drawing.Point(20, 164);
        LabelEmail.Name = "LabelEmail";
        LabelEmail.Size = new System.Drawing.Size(160, 28);
        LabelEmail.Text = Strings.HostedSignup_LabelEmail_Text;

        TextBoxEmail.Font = new System.Drawing.Font("Segoe UI", 12F);
        TextBoxEmail.Location = new System.Drawing.Point(190, 162);
        TextBoxEmail.Name = "TextBoxEmail";
        TextBoxEmail.Size = new System.Drawing.Size(500, 29);

        LabelStatus.Font = new System.Drawing.Font("Segoe UI", 13F);
        LabelStatus.Location = new System.Drawing.Point(20, 210);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new System.Drawing.Size(688, 72);
        LabelStatus.Text = Strings.HostedSignup_LabelStatus_Text;

        BottomBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
        BottomBar.Controls.Add(ButtonContinue);
        BottomBar.Controls.Add(ButtonClose);
        BottomBar.Location = new System.Drawing.Point(0, 416);
        BottomBar.Name = "BottomBar";
        BottomBar.Size = new System.Drawing.Size(760, 80);

        ButtonContinue.AutoSize = false;
        ButtonContinue.CenterText = true;
        ButtonContinue.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
        ButtonContinue.IsPrimary = true;
        ButtonContinue.Location = new System.Drawing.Point(276, 16);
        ButtonContinue.Name = "ButtonContinue";
        ButtonContinue.Size = new System.Drawing.Size(280, 48);
        ButtonContinue.Text = Strings.HostedSignup_ButtonContinue_Text;
        ButtonContinue.Click += ButtonContinue_Click;

        ButtonClose.AutoSize = false;
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = DialogResult.Cancel;
        ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new System.Drawing.Point(568, 16);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new System.Drawing.Size(180, 48);
        ButtonClose.Text = Strings.HostedSignup_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;

        AcceptButton = ButtonContinue;
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
        CancelButton = ButtonClose;
        ClientSize = new System.Drawing.Size(760, 496);
        Controls.Add(HeaderBar);
        Controls.Add(CardSignup);
        Controls.Add(BottomBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormHostedSignup";
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.HostedSignup_Form_Text;
        Shown += FormHostedSignup_Shown;
        HeaderBar.ResumeLayout(false);
        CardSignup.ResumeLayout(false);
        CardSignup.PerformLayout();
        BottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
