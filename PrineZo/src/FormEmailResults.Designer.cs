using PrineZo.UI;

namespace PrineZo
{
    partial class FormEmailResults
    {
        private System.ComponentModel.IContainer components = null;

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
            this.LabelNote = new System.Windows.Forms.Label();
            this.LabelFrom = new System.Windows.Forms.Label();
            this.DateFrom = new System.Windows.Forms.DateTimePicker();
            this.LabelTo = new System.Windows.Forms.Label();
            this.DateTo = new System.Windows.Forms.DateTimePicker();
            this.LabelType = new System.Windows.Forms.Label();
            this.ComboKind = new System.Windows.Forms.ComboBox();
            this.GridSends = new System.Windows.Forms.DataGridView();
            this.LabelTopLinks = new System.Windows.Forms.Label();
            this.GridLinks = new System.Windows.Forms.DataGridView();
            this.LabelPerson = new System.Windows.Forms.Label();
            this.TextBoxPerson = new System.Windows.Forms.TextBox();
            this.ButtonHistory = new PrineZo.UI.RockPillButton();
            this.GridHistory = new System.Windows.Forms.DataGridView();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.ButtonRefresh = new PrineZo.UI.RockPillButton();
            this.ButtonCancelResend = new PrineZo.UI.RockPillButton();
            this.LabelSchedule = new System.Windows.Forms.Label();
            this.ButtonExport = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();

            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridSends)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridLinks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridHistory)).BeginInit();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1240, 72);
            this.RockHeaderBar.TabIndex = 0;

            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 40);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.EmailResults_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(360, 16);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(860, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.EmailResults_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelNote);
            this.PanelBody.Controls.Add(this.LabelFrom);
            this.PanelBody.Controls.Add(this.DateFrom);
            this.PanelBody.Controls.Add(this.LabelTo);
            this.PanelBody.Controls.Add(this.DateTo);
            this.PanelBody.Controls.Add(this.LabelType);
            this.PanelBody.Controls.Add(this.ComboKind);
            this.PanelBody.Controls.Add(this.GridSends);
            this.PanelBody.Controls.Add(this.LabelSchedule);
            this.PanelBody.Controls.Add(this.LabelTopLinks);
            this.PanelBody.Controls.Add(this.GridLinks);
            this.PanelBody.Controls.Add(this.LabelPerson);
            this.PanelBody.Controls.Add(this.TextBoxPerson);
            this.PanelBody.Controls.Add(this.ButtonHistory);
            this.PanelBody.Controls.Add(this.GridHistory);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 72);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(1240, 756);
            this.PanelBody.TabIndex = 1;

            this.LabelNote.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelNote.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelNote.Location = new System.Drawing.Point(16, 8);
            this.LabelNote.Name = "LabelNote";
            this.LabelNote.Size = new System.Drawing.Size(1208, 64);
            this.LabelNote.Text = Strings.EmailResults_LabelNote_Text;

            this.LabelFrom.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelFrom.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelFrom.Location = new System.Drawing.Point(16, 80);
            this.LabelFrom.Name = "LabelFrom";
            this.LabelFrom.Size = new System.Drawing.Size(80, 28);
            this.LabelFrom.Text = Strings.EmailResults_LabelFrom_Text;

            this.DateFrom.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DateFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateFrom.Location = new System.Drawing.Point(100, 76);
            this.DateFrom.Name = "DateFrom";
            this.DateFrom.Size = new System.Drawing.Size(160, 29);

            this.LabelTo.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelTo.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelTo.Location = new System.Drawing.Point(280, 80);
            this.LabelTo.Name = "LabelTo";
            this.LabelTo.Size = new System.Drawing.Size(80, 28);
            this.LabelTo.Text = Strings.EmailResults_LabelTo_Text;

            this.DateTo.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DateTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTo.Location = new System.Drawing.Point(364, 76);
            this.DateTo.Name = "DateTo";
            this.DateTo.Size = new System.Drawing.Size(160, 29);

            this.LabelType.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelType.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelType.Location = new System.Drawing.Point(544, 80);
            this.LabelType.Name = "LabelType";
            this.LabelType.Size = new System.Drawing.Size(140, 28);
            this.LabelType.Text = Strings.EmailResults_LabelType_Text;

            this.ComboKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboKind.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComboKind.Location = new System.Drawing.Point(690, 76);
            this.ComboKind.Name = "ComboKind";
            this.ComboKind.Size = new System.Drawing.Size(280, 29);

            this.GridSends.AllowUserToAddRows = false;
            this.GridSends.AllowUserToDeleteRows = false;
            this.GridSends.BackgroundColor = PrineZo.UI.RockTheme.Page;
            this.GridSends.Location = new System.Drawing.Point(16, 116);
            this.GridSends.MultiSelect = false;
            this.GridSends.Name = "GridSends";
            this.GridSends.ReadOnly = true;
            this.GridSends.RowHeadersVisible = false;
            this.GridSends.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridSends.Size = new System.Drawing.Size(1208, 200);
            this.GridSends.SelectionChanged += new System.EventHandler(this.GridSends_SelectionChanged);

            // Under the send list because it is about the send highlighted in it.
            this.LabelSchedule.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelSchedule.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelSchedule.Location = new System.Drawing.Point(16, 324);
            this.LabelSchedule.Name = "LabelSchedule";
            this.LabelSchedule.Size = new System.Drawing.Size(1208, 48);
            this.LabelSchedule.Text = "";

            this.LabelTopLinks.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelTopLinks.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelTopLinks.Location = new System.Drawing.Point(16, 376);
            this.LabelTopLinks.Name = "LabelTopLinks";
            this.LabelTopLinks.Size = new System.Drawing.Size(400, 28);
            this.LabelTopLinks.Text = Strings.EmailResults_LabelTopLinks_Text;

            this.GridLinks.AllowUserToAddRows = false;
            this.GridLinks.AllowUserToDeleteRows = false;
            this.GridLinks.BackgroundColor = PrineZo.UI.RockTheme.Page;
            this.GridLinks.Location = new System.Drawing.Point(16, 408);
            this.GridLinks.Name = "GridLinks";
            this.GridLinks.ReadOnly = true;
            this.GridLinks.RowHeadersVisible = false;
            this.GridLinks.Size = new System.Drawing.Size(1208, 96);

            this.LabelPerson.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPerson.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelPerson.Location = new System.Drawing.Point(16, 528);
            this.LabelPerson.Name = "LabelPerson";
            this.LabelPerson.Size = new System.Drawing.Size(100, 28);
            this.LabelPerson.Text = Strings.EmailResults_LabelPerson_Text;

            this.TextBoxPerson.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxPerson.Location = new System.Drawing.Point(120, 524);
            this.TextBoxPerson.Name = "TextBoxPerson";
            this.TextBoxPerson.Size = new System.Drawing.Size(400, 29);

            this.ButtonHistory.CenterText = true;
            this.ButtonHistory.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonHistory.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonHistory.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonHistory.IsLight = true;
            this.ButtonHistory.Location = new System.Drawing.Point(540, 514);
            this.ButtonHistory.Name = "ButtonHistory";
            this.ButtonHistory.Size = new System.Drawing.Size(200, 48);
            this.ButtonHistory.Text = Strings.EmailResults_ButtonHistory_Text;
            this.ButtonHistory.UseVisualStyleBackColor = false;
            this.ButtonHistory.Click += new System.EventHandler(this.ButtonHistory_Click);

            this.GridHistory.AllowUserToAddRows = false;
            this.GridHistory.AllowUserToDeleteRows = false;
            this.GridHistory.BackgroundColor = PrineZo.UI.RockTheme.Page;
            this.GridHistory.Location = new System.Drawing.Point(16, 572);
            this.GridHistory.Name = "GridHistory";
            this.GridHistory.ReadOnly = true;
            this.GridHistory.RowHeadersVisible = false;
            this.GridHistory.Size = new System.Drawing.Size(1208, 168);

            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Controls.Add(this.ButtonExport);
            this.RockBottomBar.Controls.Add(this.ButtonCancelResend);
            this.RockBottomBar.Controls.Add(this.ButtonRefresh);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 828);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1240, 72);
            this.RockBottomBar.TabIndex = 2;

            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(932, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.TabStop = false;
            this.ButtonHelp.Text = Strings.EmailResults_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);

            this.ButtonRefresh.CenterText = true;
            this.ButtonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.ButtonRefresh.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonRefresh.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonRefresh.IsLight = true;
            this.ButtonRefresh.Location = new System.Drawing.Point(16, 12);
            this.ButtonRefresh.Name = "ButtonRefresh";
            this.ButtonRefresh.Size = new System.Drawing.Size(160, 48);
            this.ButtonRefresh.Text = Strings.EmailResults_ButtonRefresh_Text;
            this.ButtonRefresh.UseVisualStyleBackColor = false;
            this.ButtonRefresh.Click += new System.EventHandler(this.ButtonRefresh_Click);

            this.ButtonCancelResend.CenterText = true;
            this.ButtonCancelResend.Enabled = false;
            this.ButtonCancelResend.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.ButtonCancelResend.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCancelResend.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCancelResend.IsLight = true;
            this.ButtonCancelResend.Location = new System.Drawing.Point(192, 12);
            this.ButtonCancelResend.Name = "ButtonCancelResend";
            this.ButtonCancelResend.Size = new System.Drawing.Size(340, 48);
            this.ButtonCancelResend.Text = Strings.EmailResults_ButtonCancelResend_Text;
            this.ButtonCancelResend.UseVisualStyleBackColor = false;
            this.ButtonCancelResend.Click += new System.EventHandler(this.ButtonCancelResend_Click);

            this.ButtonExport.CenterText = true;
            this.ButtonExport.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.ButtonExport.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonExport.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonExport.IsLight = true;
            this.ButtonExport.Location = new System.Drawing.Point(720, 12);
            this.ButtonExport.Name = "ButtonExport";
            this.ButtonExport.Size = new System.Drawing.Size(200, 48);
            this.ButtonExport.Text = Strings.EmailResults_ButtonExport_Text;
            this.ButtonExport.UseVisualStyleBackColor = false;
            this.ButtonExport.Click += new System.EventHandler(this.ButtonExport_Click);

            this.ButtonClose.CenterText = true;
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new System.Drawing.Point(1064, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonClose.Text = Strings.EmailResults_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(1240, 900);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEmailResults";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.EmailResults_Form_Text;

            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridSends)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridLinks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridHistory)).EndInit();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelNote;
        private System.Windows.Forms.Label LabelFrom;
        private System.Windows.Forms.DateTimePicker DateFrom;
        private System.Windows.Forms.Label LabelTo;
        private System.Windows.Forms.DateTimePicker DateTo;
        private System.Windows.Forms.Label LabelType;
        private System.Windows.Forms.ComboBox ComboKind;
        private System.Windows.Forms.DataGridView GridSends;
        private System.Windows.Forms.Label LabelTopLinks;
        private System.Windows.Forms.DataGridView GridLinks;
        private System.Windows.Forms.Label LabelPerson;
        private System.Windows.Forms.TextBox TextBoxPerson;
        private PrineZo.UI.RockPillButton ButtonHistory;
        private System.Windows.Forms.DataGridView GridHistory;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonRefresh;
        private PrineZo.UI.RockPillButton ButtonCancelResend;
        private System.Windows.Forms.Label LabelSchedule;
        private PrineZo.UI.RockPillButton ButtonExport;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}
