/*
 * A 64-pixel header control laid out as a three-column table holding a logo, a name label and a
 * right-aligned page title, all in header theme colours. At run time Load hides the logo and sets
 * fixed name text, PageTitle shows the title label only when it has text, and Dispose releases the
 * logo through the lease.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Header strip used across LorleVel windows.
/// Supports theme colours, optional ministry logo, centre church line and a page title on the right.
/// </summary>
[System.ComponentModel.ToolboxItem(true)]
[System.ComponentModel.DefaultProperty(nameof(PageTitle))]
public class RockStyleHeader : UserControl
{
    private System.ComponentModel.IContainer components;
    private TableLayoutPanel TableHeader;
    private PictureBox PictureBoxMinistryLogo;
    private Label LabelChurchName;
    private Label LabelPageTitle;
    private readonly RockLogoLease _lease = new();

    public RockStyleHeader()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    private void RockStyleHeader_Load(object sender, System.EventArgs e)
    {
        // Design-time hosts skip these changes, so the designer shows the state set by
        // InitializeComponent.
        if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime) return;
        if (Site != null && Site.DesignMode) return;

        PictureBoxMinistryLogo.Visible = false;
        LabelChurchName.Text = "LorleVel™";
        LabelChurchName.UseMnemonic = false;
        LabelChurchName.Visible = true;
        LabelPageTitle.UseMnemonic = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The logo lease is released before the components container is disposed.
            _lease.Release(PictureBoxMinistryLogo);
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("Page title drawn on the right of the header. Empty hides it.")]
    [System.ComponentModel.DefaultValue("")]
    public string PageTitle
    {
        get => LabelPageTitle.Text ?? string.Empty;
        set
        {
            LabelPageTitle.Text = value ?? string.Empty;
            // Null is stored as empty text, and empty text hides the label.
            LabelPageTitle.Visible = LabelPageTitle.Text.Length > 0;
        }
    }

    private void InitializeComponent()
    {
        TableHeader = new TableLayoutPanel();
        PictureBoxMinistryLogo = new PictureBox();
        LabelChurchName = new Label();
        LabelPageTitle = new Label();
        TableHeader.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)PictureBoxMinistryLogo).BeginInit();
        SuspendLayout();
        //
        // TableHeader
        //
        TableHeader.BackColor = RockTheme.Header;
        TableHeader.ColumnCount = 3;
        TableHeader.ColumnStyles.Clear();
        TableHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 16F));
        TableHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
        TableHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        TableHeader.Controls.Add(PictureBoxMinistryLogo, 0, 0);
        TableHeader.Controls.Add(LabelChurchName, 1, 0);
        TableHeader.Controls.Add(LabelPageTitle, 2, 0);
        TableHeader.Dock = DockStyle.Fill;
        TableHeader.Location = new Point(0, 0);
        TableHeader.Margin = new Padding(0);
        TableHeader.Name = "TableHeader";
        TableHeader.RowCount = 1;
        TableHeader.RowStyles.Clear();
        TableHeader.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        TableHeader.Size = new Size(960, 64);
        TableHeader.TabIndex = 0;
        //
        // PictureBoxMinistryLogo
        //
        PictureBoxMinistryLogo.BackColor = RockTheme.Header;
        PictureBoxMinistryLogo.Dock = DockStyle.Fill;
        PictureBoxMinistryLogo.Image = PrineZo.Properties.Resources.MelronorHeaderLogo;
        PictureBoxMinistryLogo.Visible = false;
        PictureBoxMinistryLogo.Location = new Point(10, 6);
        PictureBoxMinistryLogo.Margin = new Padding(10, 6, 4, 6);
        PictureBoxMinistryLogo.Name = "PictureBoxMinistryLogo";
        PictureBoxMinistryLogo.Size = new Size(58, 52);
        PictureBoxMinistryLogo.SizeMode = PictureBoxSizeMode.Zoom;
        PictureBoxMinistryLogo.TabIndex = 0;
        PictureBoxMinistryLogo.TabStop = false;
        //
        // LabelChurchName
        //
        LabelChurchName.AutoEllipsis = true;
        LabelChurchName.BackColor = RockTheme.Header;
        LabelChurchName.Dock = DockStyle.Fill;
        LabelChurchName.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelChurchName.ForeColor = RockTheme.HeaderText;
        LabelChurchName.Location = new Point(72, 4);
        LabelChurchName.Margin = new Padding(4, 4, 8, 4);
        LabelChurchName.Name = "LabelChurchName";
        LabelChurchName.Size = new Size(200, 56);
        LabelChurchName.TabIndex = 1;
        LabelChurchName.Text = Strings.RockStyleHeader_LabelChurchName_Text;
        LabelChurchName.TextAlign = ContentAlignment.MiddleLeft;
        LabelChurchName.UseMnemonic = false;
        LabelChurchName.Visible = true;
        //
        // LabelPageTitle
        //
        LabelPageTitle.AutoEllipsis = true;
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Dock = DockStyle.Fill;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(560, 4);
        LabelPageTitle.Margin = new Padding(8, 4, 16, 4);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(384, 56);
        LabelPageTitle.TabIndex = 2;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        LabelPageTitle.Visible = false;
        //
        // RockStyleHeader
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Header;
        Controls.Add(TableHeader);
        ForeColor = RockTheme.HeaderText;
        Margin = new Padding(0);
        Name = "RockStyleHeader";
        Size = new Size(960, 64);
        Load += RockStyleHeader_Load;
        TableHeader.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)PictureBoxMinistryLogo).EndInit();
        ResumeLayout(false);
    }
}
