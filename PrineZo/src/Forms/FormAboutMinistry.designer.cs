namespace PrineZo.Forms;

partial class FormAboutMinistry
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAboutMinistry));
        this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        this.LabelBrand = new System.Windows.Forms.Label();
        this.LabelPageTitle = new System.Windows.Forms.Label();
        this.PanelBody = new System.Windows.Forms.Panel();
        this.CardMinistry = new PrineZo.UI.RockCardPanel();
        this.PictureBoxChurchLogo = new System.Windows.Forms.PictureBox();
        this.TextBoxMinistryAbout = new System.Windows.Forms.TextBox();
        this.RockBottomBar = new PrineZo.UI.RockBottomBar();
        this.ButtonClose = new PrineZo.UI.RockPillButton();
        this.RockHeaderBar.SuspendLayout();
        this.PanelBody.SuspendLayout();
        this.CardMinistry.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.PictureBoxChurchLogo)).BeginInit();
        this.RockBottomBar.SuspendLayout();
        this.SuspendLayout();

        int formWidth = 860;
        int commandBarHeight = 72;
        int headerHeight = 64;

        this.RockHeaderBar.Controls.Add(this.LabelBrand);
        this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
        this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
        this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
        this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
        this.RockHeaderBar.Name = "RockHeaderBar";
        this.RockHeaderBar.Size = new System.Drawing.Size(formWidth, headerHeight);
        this.RockHeaderBar.TabIndex = 0;

        this.LabelBrand.AutoSize = false;
        this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelBrand.Location = new System.Drawing.Point(20, 16);
        this.LabelBrand.Name = "LabelBrand";
        this.LabelBrand.Size = new System.Drawing.Size(220, 32);
        this.LabelBrand.TabIndex = 0;
        this.LabelBrand.Text = Strings.AboutMinistry_LabelBrand_Text;
        this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        this.LabelPageTitle.AutoSize = false;
        this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
        this.LabelPageTitle.Name = "LabelPageTitle";
        this.LabelPageTitle.Size = new System.Drawing.Size(590, 40);
        this.LabelPageTitle.TabIndex = 1;
        this.LabelPageTitle.Text = Strings.AboutMinistry_LabelPageTitle_Text;
        this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
        this.PanelBody.Controls.Add(this.CardMinistry);
        this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
        this.PanelBody.Location = new System.Drawing.Point(0, headerHeight);
        this.PanelBody.Name = "PanelBody";
        this.PanelBody.Padding = new System.Windows.Forms.Padding(12);
        this.PanelBody.Size = new System.Drawing.Size(formWidth, 384);
        this.PanelBody.TabIndex = 1;

        this.CardMinistry.Controls.Add(this.PictureBoxChurchLogo);
        this.CardMinistry.Controls.Add(TextBoxMinistryAbout);
        this.CardMinistry.BackColor = PrineZo.UI.RockTheme.Card;
        this.CardMinistry.Dock = System.Windows.Forms.DockStyle.Fill;
        this.CardMinistry.Location = new System.Drawing.Point(12, 12);
        this.CardMinistry.Name = "CardMinistry";
        this.CardMinistry.Size = new System.Drawing.Size(formWidth - 24, 360);
        this.CardMinistry.TabIndex = 0;

        this.PictureBoxChurchLogo.Image = global::PrineZo.Properties.Resources.cropped_melronor_logo_2_transparent_shadow_2_300x219;
        this.PictureBoxChurchLogo.Location = new System.Drawing.Point(16, 16);
        this.PictureBoxChurchLogo.Name = "PictureBoxChurchLogo";
        this.PictureBoxChurchLogo.Size = new System.Drawing.Size(280, 328);
        this.PictureBoxChurchLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.PictureBoxChurchLogo.TabIndex = 0;
        this.PictureBoxChurchLogo.TabStop = false;

        this.TextBoxMinistryAbout.BackColor = System.Drawing.Color.White;
        this.TextBoxMinistryAbout.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.TextBoxMinistryAbout.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.TextBoxMinistryAbout.ForeColor = PrineZo.UI.RockTheme.Label;
        this.TextBoxMinistryAbout.Location = new System.Drawing.Point(312, 16);
        this.TextBoxMinistryAbout.Multiline = true;
        this.TextBoxMinistryAbout.Name = "TextBoxMinistryAbout";
        this.TextBoxMinistryAbout.ReadOnly = true;
        this.TextBoxMinistryAbout.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.TextBoxMinistryAbout.Size = new System.Drawing.Size(540 - 32, 328);
        this.TextBoxMinistryAbout.TabIndex = 1;
        this.TextBoxMinistryAbout.TabStop = false;
        this.TextBoxMinistryAbout.Text = resources.GetString("TextBoxMinistryAbout.Text");

        this.RockBottomBar.Controls.Add(this.ButtonClose);
        this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
        this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.RockBottomBar.Location = new System.Drawing.Point(0, 448);
        this.RockBottomBar.Name = "RockBottomBar";
        this.RockBottomBar.Size = new System.Drawing.Size(formWidth, commandBarHeight);
        this.RockBottomBar.TabIndex = 2;

        this.ButtonClose.BackColor = PrineZo.UI.RockTheme.Header;
        this.ButtonClose.CenterText = true;
        this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ButtonClose.ForeColor = System.Drawing.Color.White;
        this.ButtonClose.IsPrimary = true;
        this.ButtonClose.Location = new System.Drawing.Point(formWidth - 16 - 160, (commandBarHeight - 48) / 2);
        this.ButtonClose.Name = "ButtonClose";
        this.ButtonClose.Size = new System.Drawing.Size(160, 48);
        this.ButtonClose.TabIndex = 1;
        this.ButtonClose.Text = Strings.AboutMinistry_ButtonClose_Text;
        this.ButtonClose.UseVisualStyleBackColor = false;
        this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);

        this.AcceptButton = ButtonClose;
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.BackColor = PrineZo.UI.RockTheme.Page;
        this.CancelButton = ButtonClose;
        this.ClientSize = new System.Drawing.Size(formWidth, 560);
        this.Controls.Add(this.PanelBody);
        this.Controls.Add(this.RockBottomBar);
        this.Controls.Add(this.RockHeaderBar);
        this.ActiveControl = ButtonClose;
        this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FormAboutMinistry";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = Strings.AboutMinistry_Form_Text;
        this.TopMost = true;

        this.RockHeaderBar.ResumeLayout(false);
        this.PanelBody.ResumeLayout(false);
        this.CardMinistry.ResumeLayout(false);
        this.CardMinistry.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.PictureBoxChurchLogo)).EndInit();
        this.RockBottomBar.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion

    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private PrineZo.UI.RockCardPanel CardMinistry;
    private System.Windows.Forms.PictureBox PictureBoxChurchLogo;
    private System.Windows.Forms.TextBox TextBoxMinistryAbout;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private PrineZo.UI.RockPillButton ButtonClose;
}
