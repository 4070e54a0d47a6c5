namespace PrineZo;
partial class FormFieldHelp
{
    private System.ComponentModel.IContainer components;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private PrineZo.UI.RockCardPanel CardHelp;
    private System.Windows.Forms.Label LabelTitle;
    private System.Windows.Forms.TextBox TextBoxBody;
    private System.Windows.Forms.LinkLabel LinkPage;
    private System.Windows.Forms.Label LabelSafety;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private PrineZo.UI.RockPillButton ButtonClose;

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
        this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        this.LabelBrand = new System.Windows.Forms.Label();
        this.LabelPageTitle = new System.Windows.Forms.Label();
        this.PanelBody = new System.Windows.Forms.Panel();
        this.CardHelp = new PrineZo.UI.RockCardPanel();
        this.LabelTitle = new System.Windows.Forms.Label();
        this.TextBoxBody = new System.Windows.Forms.TextBox();
        this.LinkPage = new System.Windows.Forms.LinkLabel();
        this.LabelSafety = new System.Windows.Forms.Label();
        this.RockBottomBar = new PrineZo.UI.RockBottomBar();
        this.ButtonClose = new PrineZo.UI.RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        CardHelp.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();

        RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
        RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        RockHeaderBar.Location = new System.Drawing.Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new System.Drawing.Size(720, 64);
        RockHeaderBar.TabIndex = 0;

        LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
        LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        LabelBrand.Location = new System.Drawing.Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new System.Drawing.Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = "LorleVel™";
        LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
        LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        LabelPageTitle.Location = new System.Drawing.Point(250, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new System.Drawing.Size(450, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = "What's this?";
        LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
        PanelBody.Controls.Add(CardHelp);
        PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
        PanelBody.Location = new System.Drawing.Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Padding = new System.Windows.Forms.Padding(12);
        PanelBody.Size = new System.Drawing.Size(720, 424);
        PanelBody.TabIndex = 1;

        CardHelp.BackColor = PrineZo.UI.RockTheme.Card;
        CardHelp.Controls.Add(LabelTitle);
        CardHelp.Controls.Add(TextBoxBody);
        CardHelp.Controls.Add(LinkPage);
        CardHelp.Controls.Add(LabelSafety);
        CardHelp.Dock = System.Windows.Forms.DockStyle.Fill;
        CardHelp.Location = new System.Drawing.Point(12, 12);
        CardHelp.Name = "CardHelp";
        CardHelp.Size = new System.Drawing.Size(696, 400);
        CardHelp.TabIndex = 0;

        LabelTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        LabelTitle.BackColor = PrineZo.UI.RockTheme.Card;
        LabelTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
        LabelTitle.ForeColor = PrineZo.UI.RockTheme.Label;
        LabelTitle.Location = new System.Drawing.Point(16, 12);
        LabelTitle.Name = "LabelTitle";
        LabelTitle.Size = new System.Drawing.Size(664, 32);
        LabelTitle.TabIndex = 0;
        LabelTitle.Text = "What's this?";

        TextBoxBody.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        TextBoxBody.BackColor = System.Drawing.Color.White;
        TextBoxBody.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        TextBoxBody.Font = new System.Drawing.Font("Segoe UI", 12F);
        TextBoxBody.ForeColor = PrineZo.UI.RockTheme.Label;
        TextBoxBody.Location = new System.Drawing.Point(16, 48);
        TextBoxBody.Multiline = true;
        TextBoxBody.Name = "TextBoxBody";
        TextBoxBody.ReadOnly = true;
        TextBoxBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        TextBoxBody.Size = new System.Drawing.Size(664, 200);
        TextBoxBody.TabIndex = 1;

        LinkPage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        LinkPage.AutoEllipsis = true;
        LinkPage.BackColor = PrineZo.UI.RockTheme.Card;
        LinkPage.Font = new System.Drawing.Font("Segoe UI", 12F);
        LinkPage.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
        LinkPage.LinkColor = PrineZo.UI.RockTheme.Header;
        LinkPage.Location = new System.Drawing.Point(16, 256);
        LinkPage.Name = "LinkPage";
        LinkPage.Size = new System.Drawing.Size(664, 28);
        LinkPage.TabIndex = 2;
        LinkPage.TabStop = true;
        LinkPage.Text = "Open the official page";
        LinkPage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        LabelSafety.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        LabelSafety.BackColor = PrineZo.UI.RockTheme.Card;
        LabelSafety.Font = new System.Drawing.Font("Segoe UI", 12F);
        LabelSafety.ForeColor = PrineZo.UI.RockTheme.Label;
        LabelSafety.Location = new System.Drawing.Point(16, 292);
        LabelSafety.Name = "LabelSafety";
        LabelSafety.Size = new System.Drawing.Size(664, 92);
        LabelSafety.TabIndex = 3;
        LabelSafety.Text = "Keep this private. Do not paste it into email or a shared note.";

        RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
        RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        RockBottomBar.Location = new System.Drawing.Point(0, 488);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new System.Drawing.Size(720, 72);
        RockBottomBar.TabIndex = 2;

        ButtonClose.BackColor = PrineZo.UI.RockTheme.Header;
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
        ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new System.Drawing.Point(584, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new System.Drawing.Size(120, 48);
        ButtonClose.TabIndex = 0;
        ButtonClose.Text = "Close";
        ButtonClose.UseVisualStyleBackColor = false;

        AcceptButton = ButtonClose;
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        BackColor = PrineZo.UI.RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new System.Drawing.Size(720, 560);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new System.Drawing.Font("Segoe UI", 12F);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormFieldHelp";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "What's this?";
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        CardHelp.ResumeLayout(false);
        CardHelp.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
