using PrineZo.UI;

namespace PrineZo
{
    partial class FormProPresenterSlideLog
    {
        private System.ComponentModel.IContainer components = null!;

        private RockHeaderBar RockHeaderBar = null!;
        private System.Windows.Forms.Label LabelBrand = null!;
        private System.Windows.Forms.Label LabelPageTitle = null!;
        private System.Windows.Forms.Panel PanelBody = null!;
        private System.Windows.Forms.Label LabelHelp = null!;
        private System.Windows.Forms.Label LabelServiceDate = null!;
        private System.Windows.Forms.DateTimePicker DateTimePickerServiceDate = null!;
        private System.Windows.Forms.DataGridView GridLog = null!;
        private System.Windows.Forms.Label LabelEmpty = null!;
        private RockPillButton ButtonCsv = null!;
        private RockPillButton ButtonPdf = null!;
        private RockBottomBar RockBottomBar = null!;
        private RockPillButton ButtonHelp = null!;
        private RockPillButton ButtonClose = null!;

        // The grid's columns are added after start-up rather than by the designer.
        private readonly System.Windows.Forms.DataGridViewTextBoxColumn _timeColumn =
            new System.Windows.Forms.DataGridViewTextBoxColumn();
        private readonly System.Windows.Forms.DataGridViewTextBoxColumn _presentationColumn =
            new System.Windows.Forms.DataGridViewTextBoxColumn();
        private readonly System.Windows.Forms.DataGridViewTextBoxColumn _slideColumn =
            new System.Windows.Forms.DataGridViewTextBoxColumn();
        private readonly System.Windows.Forms.DataGridViewTextBoxColumn _labelColumn =
            new System.Windows.Forms.DataGridViewTextBoxColumn();
        private readonly System.Windows.Forms.DataGridViewTextBoxColumn _dateColumn =
            new System.Windows.Forms.DataGridViewTextBoxColumn();

        /// <summary>
        /// The rows currently shown, kept so the exports use exactly what is visible.
        /// </summary>
        private System.Collections.Generic.List<ProPresenterSlideLogRow> _rows =
            new System.Collections.Generic.List<ProPresenterSlideLogRow>();

        private bool _loading = true;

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
            this.components = new System.ComponentModel.Container();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.LabelHelp = new System.Windows.Forms.Label();
            this.LabelServiceDate = new System.Windows.Forms.Label();
            this.DateTimePickerServiceDate = new System.Windows.Forms.DateTimePicker();
            this.GridLog = new System.Windows.Forms.DataGridView();
            this.LabelEmpty = new System.Windows.Forms.Label();
            this.ButtonCsv = new PrineZo.UI.RockPillButton();
            this.ButtonPdf = new PrineZo.UI.RockPillButton();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            ((System.ComponentModel.ISupportInitialize)(this.GridLog)).BeginInit();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1100, 64);
            // 
            // LabelBrand
            // 
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(280, 32);
            this.LabelBrand.Text = PrineZo.Strings.ProPresenterSlideLog_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(320, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(750, 36);
            this.LabelPageTitle.Text = PrineZo.Strings.ProPresenterSlideLog_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelHelp);
            this.PanelBody.Controls.Add(this.LabelServiceDate);
            this.PanelBody.Controls.Add(this.DateTimePickerServiceDate);
            this.PanelBody.Controls.Add(this.GridLog);
            this.PanelBody.Controls.Add(this.LabelEmpty);
            this.PanelBody.Controls.Add(this.ButtonCsv);
            this.PanelBody.Controls.Add(this.ButtonPdf);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            // 
            // LabelHelp
            // 
            this.LabelHelp.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelHelp.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelHelp.Location = new System.Drawing.Point(16, 12);
            this.LabelHelp.Name = "LabelHelp";
            this.LabelHelp.Size = new System.Drawing.Size(1048, 88);
            this.LabelHelp.Text = PrineZo.Strings.ProPresenterSlideLog_LabelHelp_Text;
            // 
            // LabelServiceDate
            // 
            this.LabelServiceDate.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelServiceDate.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelServiceDate.Location = new System.Drawing.Point(16, 112);
            this.LabelServiceDate.Name = "LabelServiceDate";
            this.LabelServiceDate.Size = new System.Drawing.Size(280, 28);
            this.LabelServiceDate.Text = PrineZo.Strings.ProPresenterSlideLog_LabelServiceDate_Text;
            // 
            // DateTimePickerServiceDate
            // 
            this.DateTimePickerServiceDate.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.DateTimePickerServiceDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerServiceDate.Location = new System.Drawing.Point(308, 108);
            this.DateTimePickerServiceDate.Name = "DateTimePickerServiceDate";
            this.DateTimePickerServiceDate.Size = new System.Drawing.Size(220, 29);
            this.DateTimePickerServiceDate.ValueChanged += new System.EventHandler(this.DateTimePickerServiceDate_ValueChanged);
            // 
            // GridLog
            // 
            this.GridLog.AllowUserToAddRows = false;
            this.GridLog.AllowUserToDeleteRows = false;
            this.GridLog.BackgroundColor = PrineZo.UI.RockTheme.Page;
            this.GridLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.GridLog.Location = new System.Drawing.Point(16, 152);
            this.GridLog.MultiSelect = false;
            this.GridLog.Name = "GridLog";
            this.GridLog.ReadOnly = true;
            this.GridLog.RowHeadersVisible = false;
            this.GridLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridLog.Size = new System.Drawing.Size(1048, 380);
            // 
            // LabelEmpty
            // 
            this.LabelEmpty.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelEmpty.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelEmpty.Location = new System.Drawing.Point(16, 200);
            this.LabelEmpty.Name = "LabelEmpty";
            this.LabelEmpty.Size = new System.Drawing.Size(1048, 32);
            this.LabelEmpty.Text = PrineZo.Strings.ProPresenterSlideLog_Empty;
            this.LabelEmpty.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LabelEmpty.Visible = false;
            // 
            // ButtonCsv
            // 
            this.ButtonCsv.CenterText = true;
            this.ButtonCsv.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCsv.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonCsv.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCsv.IsLight = true;
            this.ButtonCsv.Location = new System.Drawing.Point(16, 548);
            this.ButtonCsv.Name = "ButtonCsv";
            this.ButtonCsv.Size = new System.Drawing.Size(240, 48);
            this.ButtonCsv.Text = PrineZo.Strings.ProPresenterSlideLog_ButtonCsv_Text;
            this.ButtonCsv.UseVisualStyleBackColor = false;
            this.ButtonCsv.Click += new System.EventHandler(this.ButtonCsv_Click);
            // 
            // ButtonPdf
            // 
            this.ButtonPdf.CenterText = true;
            this.ButtonPdf.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonPdf.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonPdf.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonPdf.IsLight = true;
            this.ButtonPdf.Location = new System.Drawing.Point(272, 548);
            this.ButtonPdf.Name = "ButtonPdf";
            this.ButtonPdf.Size = new System.Drawing.Size(240, 48);
            this.ButtonPdf.Text = PrineZo.Strings.ProPresenterSlideLog_ButtonPdf_Text;
            this.ButtonPdf.UseVisualStyleBackColor = false;
            this.ButtonPdf.Click += new System.EventHandler(this.ButtonPdf_Click);
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1100, 72);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonHelp.ForeColor = System.Drawing.Color.White;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(796, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.Text = PrineZo.Strings.ProPresenterSlideLog_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.CenterText = true;
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new System.Drawing.Point(928, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonClose.Text = PrineZo.Strings.ProPresenterSlideLog_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // FormProPresenterSlideLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(1100, 780);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProPresenterSlideLog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = PrineZo.Strings.ProPresenterSlideLog_Form_Text;
            this.Load += new System.EventHandler(this.FormProPresenterSlideLog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.GridLog)).EndInit();
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
