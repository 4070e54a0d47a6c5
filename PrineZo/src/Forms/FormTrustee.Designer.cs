namespace PrineZo.Forms
{
    partial class FormTrustee
    {
        private System.ComponentModel.IContainer components;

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
            components = new System.ComponentModel.Container();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            LabelIntro = new System.Windows.Forms.Label();
            GridRows = new System.Windows.Forms.DataGridView();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonRefresh = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GridRows).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(800, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Trustee_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(530, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Trustee_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new System.Drawing.Size(800, 450);
            PanelBody.TabIndex = 1;
            //
            // LabelIntro
            //
            LabelIntro.Dock = System.Windows.Forms.DockStyle.Top;
            LabelIntro.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelIntro.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelIntro.Location = new System.Drawing.Point(0, 0);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Padding = new System.Windows.Forms.Padding(16, 8, 16, 0);
            LabelIntro.Size = new System.Drawing.Size(800, 40);
            LabelIntro.Text = Strings.Trustee_LabelIntro_Text;
            LabelIntro.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // GridRows
            //
            GridRows.AllowUserToAddRows = false;
            GridRows.AllowUserToDeleteRows = false;
            GridRows.BackgroundColor = PrineZo.UI.RockTheme.Page;
            GridRows.BorderStyle = System.Windows.Forms.BorderStyle.None;
            GridRows.Dock = System.Windows.Forms.DockStyle.Fill;
            GridRows.Name = "GridRows";
            GridRows.ReadOnly = true;
            GridRows.RowHeadersVisible = false;
            GridRows.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            //
            // ButtonHelp
            //
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(492, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.Text = Strings.Trustee_ButtonHelp_Text;
            ButtonHelp.Click += new System.EventHandler(ButtonHelp_Click);
            //
            // ButtonRefresh
            //
            ButtonRefresh.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonRefresh.IsLight = true;
            ButtonRefresh.Location = new System.Drawing.Point(16, 12);
            ButtonRefresh.Name = "ButtonRefresh";
            ButtonRefresh.CenterText = true;
            ButtonRefresh.Size = new System.Drawing.Size(160, 48);
            ButtonRefresh.Text = Strings.Trustee_ButtonRefresh_Text;
            ButtonRefresh.Click += new System.EventHandler(ButtonRefresh_Click);
            //
            // ButtonClose
            //
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(624, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.Text = Strings.Trustee_ButtonClose_Text;
            ButtonClose.Click += new System.EventHandler(ButtonClose_Click);
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonRefresh);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 514);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(800, 72);
            RockBottomBar.TabIndex = 2;
            //
            // FormTrustee
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            ClientSize = new System.Drawing.Size(800, 586);
            PanelBody.Controls.Add(GridRows);
            PanelBody.Controls.Add(LabelIntro);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormTrustee";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = Strings.Trustee_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)GridRows).EndInit();
            ResumeLayout(false);
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelIntro;
        private System.Windows.Forms.DataGridView GridRows;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonRefresh;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}
