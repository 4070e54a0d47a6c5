namespace PrineZo
{
    partial class FormGivingAccountantExport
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
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonExport = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.LabelNote = new System.Windows.Forms.Label();
            this.LabelFrom = new System.Windows.Forms.Label();
            this.DateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.LabelTo = new System.Windows.Forms.Label();
            this.DateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.LabelPreview = new System.Windows.Forms.Label();
            this.ButtonExportPdf = new PrineZo.UI.RockPillButton();
            this.SuspendLayout();
            // 
            // LabelNote
            // 
            this.LabelNote.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelNote.Location = new System.Drawing.Point(24, 16);
            this.LabelNote.Name = "LabelNote";
            this.LabelNote.Size = new System.Drawing.Size(920, 110);
            this.LabelNote.Text = Strings.StripeGiving_GrossNote;
            // 
            // LabelFrom
            // 
            this.LabelFrom.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelFrom.Location = new System.Drawing.Point(24, 140);
            this.LabelFrom.Name = "LabelFrom";
            this.LabelFrom.Size = new System.Drawing.Size(80, 32);
            this.LabelFrom.Text = Strings.StripeGiving_Export_LabelFrom_Text;
            // 
            // DateTimePickerFrom
            // 
            this.DateTimePickerFrom.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DateTimePickerFrom.Location = new System.Drawing.Point(110, 136);
            this.DateTimePickerFrom.Name = "DateTimePickerFrom";
            this.DateTimePickerFrom.Size = new System.Drawing.Size(260, 34);
            // 
            // LabelTo
            // 
            this.LabelTo.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelTo.Location = new System.Drawing.Point(400, 140);
            this.LabelTo.Name = "LabelTo";
            this.LabelTo.Size = new System.Drawing.Size(80, 32);
            this.LabelTo.Text = Strings.StripeGiving_Export_LabelTo_Text;
            // 
            // DateTimePickerTo
            // 
            this.DateTimePickerTo.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DateTimePickerTo.Location = new System.Drawing.Point(480, 136);
            this.DateTimePickerTo.Name = "DateTimePickerTo";
            this.DateTimePickerTo.Size = new System.Drawing.Size(260, 34);
            // 
            // LabelPreview
            // 
            this.LabelPreview.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPreview.Location = new System.Drawing.Point(24, 190);
            this.LabelPreview.Name = "LabelPreview";
            this.LabelPreview.Size = new System.Drawing.Size(920, 80);
            this.LabelPreview.Text = "";
            // 
            // ButtonExportPdf
            // 
            this.ButtonExportPdf.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonExportPdf.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonExportPdf.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonExportPdf.Location = new System.Drawing.Point(24, 280);
            this.ButtonExportPdf.Name = "ButtonExportPdf";
            this.ButtonExportPdf.CenterText = true;
            this.ButtonExportPdf.IsLight = true;
            this.ButtonExportPdf.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonExportPdf.Size = new System.Drawing.Size(620, 48);
            this.ButtonExportPdf.Text = Strings.StripeGiving_Export_SavePdf_Text;
            this.ButtonExportPdf.UseVisualStyleBackColor = false;
            this.ButtonExportPdf.Click += new System.EventHandler(ButtonExportPdf_Click);
            // 
            // ButtonExport
            // 
            this.ButtonExport.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonExport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonExport.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonExport.Location = new System.Drawing.Point(12, 12);
            this.ButtonExport.Name = "ButtonExport";
            this.ButtonExport.CenterText = true;
            this.ButtonExport.IsPrimary = true;
            this.ButtonExport.Size = new System.Drawing.Size(620, 48);
            this.ButtonExport.Text = Strings.StripeGiving_Export_SaveCsv_Text;
            this.ButtonExport.UseVisualStyleBackColor = false;
            this.ButtonExport.Click += new System.EventHandler(ButtonExport_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClose.Location = new System.Drawing.Point(820, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.CenterText = true;
            this.ButtonClose.IsLight = true;
            this.ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonClose.Size = new System.Drawing.Size(130, 48);
            this.ButtonClose.Text = Strings.StripeGiving_Export_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(ButtonClose_Click);
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(980, 64);
            // 
            // LabelBrand
            // 
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.Text = Strings.StripeGiving_Export_LabelBrand_Text;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(700, 36);
            this.LabelPageTitle.Text = Strings.StripeGiving_Export_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PanelBody
            // 
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Controls.Add(this.ButtonExport);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Size = new System.Drawing.Size(980, 72);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(688, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.Text = Strings.StripeGiving_Export_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new System.EventHandler(ButtonHelp_Click);
            // 
            // FormGivingAccountantExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(980, 640);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.PanelBody.Controls.Add(this.LabelNote);
            this.PanelBody.Controls.Add(this.LabelFrom);
            this.PanelBody.Controls.Add(this.DateTimePickerFrom);
            this.PanelBody.Controls.Add(this.LabelTo);
            this.PanelBody.Controls.Add(this.DateTimePickerTo);
            this.PanelBody.Controls.Add(this.LabelPreview);
            this.PanelBody.Controls.Add(this.ButtonExportPdf);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.DateTimePickerFrom;
            this.Name = "FormGivingAccountantExport";
            this.Text = Strings.StripeGiving_Export_Form_Text;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label LabelNote;
        private System.Windows.Forms.Label LabelFrom;
        private System.Windows.Forms.DateTimePicker DateTimePickerFrom;
        private System.Windows.Forms.Label LabelTo;
        private System.Windows.Forms.DateTimePicker DateTimePickerTo;
        private System.Windows.Forms.Label LabelPreview;
        private PrineZo.UI.RockPillButton ButtonExport;
        private PrineZo.UI.RockPillButton ButtonExportPdf;
        private PrineZo.UI.RockPillButton ButtonClose;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;

        private PrineZo.UI.RockPillButton ButtonHelp;
    }
}
