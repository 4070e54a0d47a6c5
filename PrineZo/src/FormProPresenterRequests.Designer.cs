using PrineZo.UI;

namespace PrineZo;

partial class FormProPresenterRequests
{
    private System.ComponentModel.IContainer? components = null;

    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelNotice;
    private Label LabelColumnCode;
    private Label LabelColumnBy;
    private Label LabelColumnTime;
    private Panel PanelRows;
    private Label LabelEmpty;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonClose;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelNotice = new Label();
        LabelColumnCode = new Label();
        LabelColumnBy = new Label();
        LabelColumnTime = new Label();
        PanelRows = new Panel();
        LabelEmpty = new Label();
        RockBottomBar = new RockBottomBar();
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
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1040, 64);
        //
        // LabelBrand
        //
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.ProPresenterRequests_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(770, 36);
        LabelPageTitle.Text = Strings.ProPresenterRequests_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(PanelRows);
        PanelBody.Controls.Add(LabelColumnTime);
        PanelBody.Controls.Add(LabelColumnBy);
        PanelBody.Controls.Add(LabelColumnCode);
        PanelBody.Controls.Add(LabelNotice);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1040, 504);
        //
        // LabelNotice
        //
        LabelNotice.BackColor = Color.FromArgb(254, 243, 199);
        LabelNotice.Font = new Font("Segoe UI Semibold", 16F);
        LabelNotice.ForeColor = RockTheme.Danger;
        LabelNotice.Location = new Point(16, 8);
        LabelNotice.Name = "LabelNotice";
        LabelNotice.Size = new Size(1008, 44);
        LabelNotice.Text = Strings.ProPresenterRequests_LabelNotice_Text;
        LabelNotice.TextAlign = ContentAlignment.MiddleCenter;
        LabelNotice.Visible = false;
        //
        // LabelColumnCode
        //
        LabelColumnCode.Font = new Font("Segoe UI Semibold", 12F);
        LabelColumnCode.ForeColor = RockTheme.Label;
        LabelColumnCode.Location = new Point(24, 60);
        LabelColumnCode.Name = "LabelColumnCode";
        LabelColumnCode.Size = new Size(140, 28);
        LabelColumnCode.Text = Strings.ProPresenterRequests_ColumnCode_Text;
        //
        // LabelColumnBy
        //
        LabelColumnBy.Font = new Font("Segoe UI Semibold", 12F);
        LabelColumnBy.ForeColor = RockTheme.Label;
        LabelColumnBy.Location = new Point(176, 60);
        LabelColumnBy.Name = "LabelColumnBy";
        LabelColumnBy.Size = new Size(200, 28);
        LabelColumnBy.Text = Strings.ProPresenterRequests_ColumnBy_Text;
        //
        // LabelColumnTime
        //
        LabelColumnTime.Font = new Font("Segoe UI Semibold", 12F);
        LabelColumnTime.ForeColor = RockTheme.Label;
        LabelColumnTime.Location = new Point(388, 60);
        LabelColumnTime.Name = "LabelColumnTime";
        LabelColumnTime.Size = new Size(160, 28);
        LabelColumnTime.Text = Strings.ProPresenterRequests_ColumnTime_Text;
        //
        // PanelRows
        //
        PanelRows.AutoScroll = true;
        PanelRows.BackColor = RockTheme.Page;
        PanelRows.Controls.Add(LabelEmpty);
        PanelRows.Location = new Point(16, 92);
        PanelRows.Name = "PanelRows";
        PanelRows.Size = new Size(1008, 400);
        //
        // LabelEmpty
        //
        LabelEmpty.Font = new Font("Segoe UI", 14F);
        LabelEmpty.ForeColor = RockTheme.Label;
        LabelEmpty.Location = new Point(8, 12);
        LabelEmpty.Name = "LabelEmpty";
        LabelEmpty.Size = new Size(960, 40);
        LabelEmpty.Text = Strings.ProPresenterRequests_LabelWaiting_Text;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1040, 72);
        //
        // ButtonClose
        //
        ButtonClose.CenterText = true;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(868, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.ProPresenterRequests_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;
        //
        // FormProPresenterRequests
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1040, 640);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = true;
        Name = "FormProPresenterRequests";
        ShowIcon = false;
        ShowInTaskbar = true;
        StartPosition = FormStartPosition.CenterScreen;
        Text = Strings.ProPresenterRequests_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
