using PrineZo.UI;

namespace PrineZo;

partial class FormWallCalendarIdentify
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Label LabelNumber;
    private System.Windows.Forms.Label LabelCaption;
    private System.Windows.Forms.Timer TimerClose;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        this.LabelBrand = new System.Windows.Forms.Label();
        this.LabelPageTitle = new System.Windows.Forms.Label();
        this.LabelNumber = new System.Windows.Forms.Label();
        this.LabelCaption = new System.Windows.Forms.Label();
        this.TimerClose = new System.Windows.Forms.Timer(this.components);
        this.RockHeaderBar.SuspendLayout();
        this.SuspendLayout();
        // 
        // RockHeaderBar
        // 
        this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
        this.RockHeaderBar.Controls.Add(this.LabelBrand);
        this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
        this.RockHeaderBar.Dock = DockStyle.Top;
        this.RockHeaderBar.Name = "RockHeaderBar";
        this.RockHeaderBar.Size = new Size(800, 64);
        // 
        // LabelBrand
        // 
        this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelBrand.Location = new Point(20, 16);
        this.LabelBrand.Name = "LabelBrand";
        this.LabelBrand.Size = new Size(220, 32);
        this.LabelBrand.Text = Strings.WallCalendarIdentify_LabelBrand_Text;
        this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelPageTitle.Location = new Point(250, 14);
        this.LabelPageTitle.Name = "LabelPageTitle";
        this.LabelPageTitle.Size = new Size(530, 36);
        this.LabelPageTitle.Text = Strings.WallCalendarIdentify_LabelPageTitle_Text;
        this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        // 
        // LabelNumber
        // 
        this.LabelNumber.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelNumber.Dock = DockStyle.Fill;
        this.LabelNumber.Font = new Font("Segoe UI Semibold", 160F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.LabelNumber.ForeColor = Color.White;
        this.LabelNumber.Name = "LabelNumber";
        this.LabelNumber.Size = new Size(800, 456);
        this.LabelNumber.Text = "1";
        this.LabelNumber.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // LabelCaption
        // 
        this.LabelCaption.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelCaption.Dock = DockStyle.Bottom;
        this.LabelCaption.Font = new Font("Segoe UI Semibold", 28F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.LabelCaption.ForeColor = Color.White;
        this.LabelCaption.Name = "LabelCaption";
        this.LabelCaption.Size = new Size(800, 80);
        this.LabelCaption.Text = Strings.WallCalendarIdentify_LabelCaption_Text;
        this.LabelCaption.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // TimerClose
        // 
        this.TimerClose.Interval = 4000;
        this.TimerClose.Tick += new EventHandler(TimerClose_Tick);
        // 
        // FormWallCalendarIdentify
        // 
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.BackColor = PrineZo.UI.RockTheme.Header;
        this.ClientSize = new Size(800, 600);
        this.Controls.Add(this.LabelNumber);
        this.Controls.Add(this.LabelCaption);
        this.Controls.Add(this.RockHeaderBar);
        this.FormBorderStyle = FormBorderStyle.None;
        this.Name = "FormWallCalendarIdentify";
        this.StartPosition = FormStartPosition.Manual;
        this.Text = Strings.WallCalendarIdentify_Form_Text;
        this.RockHeaderBar.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
