namespace PrineZo;

public partial class FormOverdueAlertInbox
{
    private System.ComponentModel.IContainer? components = null;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private System.Windows.Forms.Label LabelIntro;
    private System.Windows.Forms.ListBox ListInbox;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private PrineZo.UI.RockPillButton ButtonMarkRead;
    private PrineZo.UI.RockPillButton ButtonHelp;
    private PrineZo.UI.RockPillButton ButtonClose;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelIntro = new Label();
        ListInbox = new ListBox();
        RockBottomBar = new PrineZo.UI.RockBottomBar();
        ButtonMarkRead = new PrineZo.UI.RockPillButton();
        ButtonHelp = new PrineZo.UI.RockPillButton();
        ButtonClose = new PrineZo.UI.RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        RockHeaderBar.BackColor = UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(880, 64);
        RockHeaderBar.TabIndex = 0;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
        LabelBrand.ForeColor = UI.RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.OverdueInbox_LabelBrand_Text;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
        LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(610, 36);
        LabelPageTitle.Text = Strings.OverdueInbox_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        PanelBody.BackColor = UI.RockTheme.Page;
        PanelBody.Controls.Add(LabelIntro);
        PanelBody.Controls.Add(ListInbox);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(880, 384);
        PanelBody.TabIndex = 1;
        LabelIntro.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
        LabelIntro.ForeColor = UI.RockTheme.Label;
        LabelIntro.Location = new Point(24, 16);
        LabelIntro.Name = "LabelIntro";
        LabelIntro.Size = new Size(832, 48);
        LabelIntro.Text = Strings.OverdueInbox_LabelIntro_Text;
        ListInbox.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        ListInbox.IntegralHeight = false;
        ListInbox.Location = new Point(24, 72);
        ListInbox.Name = "ListInbox";
        ListInbox.Size = new Size(832, 288);
        ListInbox.TabIndex = 1;
        ButtonMarkRead.CenterText = true;
        ButtonMarkRead.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonMarkRead.IsPrimary = true;
        ButtonMarkRead.Location = new Point(16, 12);
        ButtonMarkRead.Name = "ButtonMarkRead";
        ButtonMarkRead.Size = new Size(300, 48);
        ButtonMarkRead.Text = Strings.OverdueInbox_ButtonMarkRead_Text;
        ButtonMarkRead.Click += ButtonMarkRead_Click;
        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(576, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.Text = Strings.OverdueInbox_ButtonHelp_Text;
        ButtonHelp.Click += ButtonHelp_Click;
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = DialogResult.Cancel;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(708, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.OverdueInbox_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;
        RockBottomBar.BackColor = UI.RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonMarkRead);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 448);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(880, 72);
        RockBottomBar.TabIndex = 2;
        AcceptButton = ButtonMarkRead;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = UI.RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(880, 520);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormOverdueAlertInbox";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.OverdueInbox_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
