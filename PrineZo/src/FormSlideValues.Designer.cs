#pragma warning disable SA1024 // simple = []

using PrineZo.UI;


namespace PrineZo;

partial class FormSlideValues
{
    private System.ComponentModel.IContainer components = null;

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
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        PanelRows = new Panel();
        RockBottomBar = new RockBottomBar();
        ButtonUse = new RockPillButton();
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();

        // RockHeaderBar
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new System.Drawing.Size(900, 64);

        // LabelBrand
        LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new System.Drawing.Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new System.Drawing.Size(220, 32);
        LabelBrand.Text = Strings.Get("SlideValues_Brand");

        // LabelPageTitle
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new System.Drawing.Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new System.Drawing.Size(630, 36);
        LabelPageTitle.Text = Strings.Get("SlideValues_LabelPageTitle_Text");
        LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        // PanelBody
        PanelBody.AutoScroll = true;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(PanelRows);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new System.Drawing.Size(900, 504);

        PanelRows.Location = new System.Drawing.Point(24, 16);
        PanelRows.Name = "PanelRows";
        PanelRows.Size = new System.Drawing.Size(840, 470);

        // RockBottomBar
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonUse);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new System.Drawing.Size(900, 72);

        // ButtonUse
        ButtonUse.CenterText = true;
        ButtonUse.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
        ButtonUse.IsPrimary = true;
        ButtonUse.Location = new System.Drawing.Point(16, 12);
        ButtonUse.Name = "ButtonUse";
        ButtonUse.Size = new System.Drawing.Size(220, 48);
        ButtonUse.Text = Strings.Get("SlideValues_ButtonUse_Text");
        ButtonUse.Click += ButtonUse_Click;

        // ButtonHelp
        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new System.Drawing.Point(608, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new System.Drawing.Size(120, 48);
        ButtonHelp.Text = Strings.Get("SlideValues_ButtonHelp_Text");
        ButtonHelp.Click += ButtonHelp_Click;

        // ButtonClose
        ButtonClose.CenterText = true;
        ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new System.Drawing.Point(740, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new System.Drawing.Size(140, 48);
        ButtonClose.Text = Strings.Get("SlideValues_ButtonClose_Text");
        ButtonClose.Click += ButtonClose_Click;

        // FormSlideValues
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new System.Drawing.Size(900, 640);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormSlideValues";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("SlideValues_Form_Text");
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Panel PanelRows;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonUse;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;
}
