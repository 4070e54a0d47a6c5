namespace PrineZo.Forms
{
    partial class FormWorshipHeadcountConfirm
    {
        private System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;
        private PrineZo.UI.RockPillButton ButtonSave;
        private PrineZo.UI.RockToggle ToggleReplace;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelCount;
        private System.Windows.Forms.ListView ListViewRows;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            ButtonSave = new PrineZo.UI.RockPillButton();
            ToggleReplace = new PrineZo.UI.RockToggle();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            LabelCount = new System.Windows.Forms.Label();
            ListViewRows = new System.Windows.Forms.ListView();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // ButtonHelp
            // 
            ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(672, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.Text = PrineZo.Strings.Headcount_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new System.Drawing.Point(808, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.Text = PrineZo.Strings.Headcount_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // ButtonSave
            // 
            ButtonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonSave.IsPrimary = true;
            ButtonSave.Location = new System.Drawing.Point(24, 480);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.CenterText = true;
            ButtonSave.Size = new System.Drawing.Size(280, 48);
            ButtonSave.Text = PrineZo.Strings.Get("Headcount_ButtonConfirm_Text");
            ButtonSave.UseVisualStyleBackColor = false;
            ButtonSave.Click += ButtonSave_Click;
            // 
            // ToggleReplace
            // 
            ToggleReplace.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            ToggleReplace.Location = new System.Drawing.Point(24, 420);
            ToggleReplace.Name = "ToggleReplace";
            ToggleReplace.Size = new System.Drawing.Size(640, 48);
            ToggleReplace.Text = PrineZo.Strings.Get("Headcount_ReplaceToggle");
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(980, 72);
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(980, 64);
            // 
            // LabelBrand
            // 
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.Text = PrineZo.Strings.Headcount_LabelBrand_Text;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(700, 36);
            LabelPageTitle.Text = PrineZo.Strings.Get("Headcount_ConfirmTitle");
            // 
            // PanelBody
            // 
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(LabelCount);
            PanelBody.Controls.Add(ListViewRows);
            PanelBody.Controls.Add(ToggleReplace);
            PanelBody.Controls.Add(ButtonSave);
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            // 
            // LabelCount
            // 
            LabelCount.Font = new System.Drawing.Font("Segoe UI", 14F);
            LabelCount.Location = new System.Drawing.Point(24, 16);
            LabelCount.Name = "LabelCount";
            LabelCount.Size = new System.Drawing.Size(920, 32);
            // 
            // ListViewRows
            // 
            ListViewRows.Font = new System.Drawing.Font("Segoe UI", 12F);
            ListViewRows.FullRowSelect = true;
            ListViewRows.Location = new System.Drawing.Point(24, 56);
            ListViewRows.Name = "ListViewRows";
            ListViewRows.Size = new System.Drawing.Size(932, 340);
            ListViewRows.View = System.Windows.Forms.View.Details;
            ListViewRows.Columns.Add(PrineZo.Strings.Get("Headcount_ColumnDate"), 140);
            ListViewRows.Columns.Add(PrineZo.Strings.Get("Headcount_ColumnService"), 180);
            ListViewRows.Columns.Add(PrineZo.Strings.Get("Headcount_ColumnCampus"), 160);
            ListViewRows.Columns.Add(PrineZo.Strings.Get("Headcount_ColumnInPerson"), 120);
            ListViewRows.Columns.Add(PrineZo.Strings.Get("Headcount_ColumnOnline"), 120);
            ListViewRows.Columns.Add(PrineZo.Strings.Get("Headcount_ColumnSource"), 180);
            // 
            // FormWorshipHeadcountConfirm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(980, 680);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormWorshipHeadcountConfirm";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = PrineZo.Strings.Get("Headcount_ConfirmTitle");
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
