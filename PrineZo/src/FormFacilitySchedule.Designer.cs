namespace PrineZo
{
    partial class FormFacilitySchedule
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
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardSchedule = new PrineZo.UI.RockCardPanel();
            this.DateTimePickerWeek = new System.Windows.Forms.DateTimePicker();
            this.LabelWeekRange = new System.Windows.Forms.Label();
            this.ListBoxSchedule = new System.Windows.Forms.ListBox();
            this.LabelScheduleEmpty = new System.Windows.Forms.Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonScheduleHelp = new PrineZo.UI.RockPillButton();
            this.ButtonThisWeek = new PrineZo.UI.RockPillButton();
            this.ButtonOpenSchedule = new PrineZo.UI.RockPillButton();
            this.ButtonScheduleClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardSchedule.SuspendLayout();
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
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1080, 64);
            this.RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.FacilitySchedule_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(810, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.FacilitySchedule_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardSchedule);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12);
            this.PanelBody.Size = new System.Drawing.Size(1080, 504);
            this.PanelBody.TabIndex = 1;
            // 
            // CardSchedule
            // 
            this.CardSchedule.BackColor = PrineZo.UI.RockTheme.Card;
            this.CardSchedule.Controls.Add(this.DateTimePickerWeek);
            this.CardSchedule.Controls.Add(this.LabelWeekRange);
            this.CardSchedule.Controls.Add(this.LabelScheduleEmpty);
            this.CardSchedule.Controls.Add(this.ListBoxSchedule);
            this.CardSchedule.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardSchedule.Location = new System.Drawing.Point(12, 12);
            this.CardSchedule.Name = "CardSchedule";
            this.CardSchedule.Size = new System.Drawing.Size(1056, 480);
            this.CardSchedule.TabIndex = 0;
            // 
            // DateTimePickerWeek
            // 
            this.DateTimePickerWeek.CalendarFont = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DateTimePickerWeek.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DateTimePickerWeek.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerWeek.Location = new System.Drawing.Point(16, 16);
            this.DateTimePickerWeek.Name = "DateTimePickerWeek";
            this.DateTimePickerWeek.Size = new System.Drawing.Size(220, 43);
            this.DateTimePickerWeek.TabIndex = 0;
            this.DateTimePickerWeek.ValueChanged += new System.EventHandler(this.DateTimePickerWeek_ValueChanged);
            // 
            // LabelWeekRange
            // 
            this.LabelWeekRange.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelWeekRange.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelWeekRange.Location = new System.Drawing.Point(252, 16);
            this.LabelWeekRange.Name = "LabelWeekRange";
            this.LabelWeekRange.Size = new System.Drawing.Size(788, 43);
            this.LabelWeekRange.Text = "";
            this.LabelWeekRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ListBoxSchedule
            // 
            this.ListBoxSchedule.BackColor = System.Drawing.Color.White;
            this.ListBoxSchedule.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ListBoxSchedule.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ListBoxSchedule.ForeColor = PrineZo.UI.RockTheme.Label;
            this.ListBoxSchedule.IntegralHeight = false;
            this.ListBoxSchedule.Location = new System.Drawing.Point(16, 72);
            this.ListBoxSchedule.Name = "ListBoxSchedule";
            this.ListBoxSchedule.Size = new System.Drawing.Size(1024, 392);
            this.ListBoxSchedule.TabIndex = 1;
            this.ListBoxSchedule.DoubleClick += new System.EventHandler(this.ListBoxSchedule_DoubleClick);
            // 
            // LabelScheduleEmpty
            // 
            this.LabelScheduleEmpty.BackColor = System.Drawing.Color.White;
            this.LabelScheduleEmpty.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelScheduleEmpty.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelScheduleEmpty.Location = new System.Drawing.Point(28, 120);
            this.LabelScheduleEmpty.Name = "LabelScheduleEmpty";
            this.LabelScheduleEmpty.Size = new System.Drawing.Size(700, 40);
            this.LabelScheduleEmpty.Text = Strings.FacilitySchedule_LabelScheduleEmpty_Text;
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonScheduleHelp);
            this.RockBottomBar.Controls.Add(this.ButtonThisWeek);
            this.RockBottomBar.Controls.Add(this.ButtonOpenSchedule);
            this.RockBottomBar.Controls.Add(this.ButtonScheduleClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 568);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1080, 72);
            this.RockBottomBar.TabIndex = 2;
            // 
            // ButtonScheduleHelp
            // 
            this.ButtonScheduleHelp.AccessibleName = Strings.FacilitySchedule_ButtonScheduleHelp_AccessibleName;
            this.ButtonScheduleHelp.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonScheduleHelp.CenterText = true;
            this.ButtonScheduleHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonScheduleHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonScheduleHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonScheduleHelp.IsDanger = true;
            this.ButtonScheduleHelp.Location = new System.Drawing.Point(776, 12);
            this.ButtonScheduleHelp.Name = "ButtonScheduleHelp";
            this.ButtonScheduleHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonScheduleHelp.TabIndex = 4;
            this.ButtonScheduleHelp.TabStop = false;
            this.ButtonScheduleHelp.Text = Strings.FacilitySchedule_ButtonScheduleHelp_Text;
            this.ButtonScheduleHelp.UseVisualStyleBackColor = false;
            this.ButtonScheduleHelp.Click += new System.EventHandler(this.ButtonScheduleHelp_Click);
            // 
            // ButtonThisWeek
            // 
            this.ButtonThisWeek.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonThisWeek.CenterText = true;
            this.ButtonThisWeek.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonThisWeek.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonThisWeek.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonThisWeek.IsLight = true;
            this.ButtonThisWeek.Location = new System.Drawing.Point(472, 12);
            this.ButtonThisWeek.Name = "ButtonThisWeek";
            this.ButtonThisWeek.Size = new System.Drawing.Size(160, 48);
            this.ButtonThisWeek.TabIndex = 2;
            this.ButtonThisWeek.Text = Strings.FacilitySchedule_ButtonThisWeek_Text;
            this.ButtonThisWeek.UseVisualStyleBackColor = false;
            this.ButtonThisWeek.Click += new System.EventHandler(this.ButtonThisWeek_Click);
            // 
            // ButtonOpenSchedule
            // 
            this.ButtonOpenSchedule.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonOpenSchedule.CenterText = true;
            this.ButtonOpenSchedule.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonOpenSchedule.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonOpenSchedule.ForeColor = System.Drawing.Color.White;
            this.ButtonOpenSchedule.IsPrimary = true;
            this.ButtonOpenSchedule.Location = new System.Drawing.Point(644, 12);
            this.ButtonOpenSchedule.Name = "ButtonOpenSchedule";
            this.ButtonOpenSchedule.Size = new System.Drawing.Size(120, 48);
            this.ButtonOpenSchedule.TabIndex = 3;
            this.ButtonOpenSchedule.Text = Strings.FacilitySchedule_ButtonOpenSchedule_Text;
            this.ButtonOpenSchedule.UseVisualStyleBackColor = false;
            this.ButtonOpenSchedule.Click += new System.EventHandler(this.ButtonOpenSchedule_Click);
            // 
            // ButtonScheduleClose
            // 
            this.ButtonScheduleClose.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonScheduleClose.CenterText = true;
            this.ButtonScheduleClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonScheduleClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonScheduleClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonScheduleClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonScheduleClose.IsLight = true;
            this.ButtonScheduleClose.Location = new System.Drawing.Point(908, 12);
            this.ButtonScheduleClose.Name = "ButtonScheduleClose";
            this.ButtonScheduleClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonScheduleClose.TabIndex = 4;
            this.ButtonScheduleClose.Text = Strings.FacilitySchedule_ButtonScheduleClose_Text;
            this.ButtonScheduleClose.UseVisualStyleBackColor = false;
            this.ButtonScheduleClose.Click += new System.EventHandler(this.ButtonScheduleClose_Click);
            // 
            // FormFacilitySchedule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonScheduleClose;
            this.ClientSize = new System.Drawing.Size(1080, 640);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.DateTimePickerWeek;
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFacilitySchedule";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.FacilitySchedule_Form_Text;
            this.TopMost = true;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardSchedule.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockCardPanel CardSchedule;
        private System.Windows.Forms.DateTimePicker DateTimePickerWeek;
        private System.Windows.Forms.Label LabelWeekRange;
        private System.Windows.Forms.ListBox ListBoxSchedule;
        private System.Windows.Forms.Label LabelScheduleEmpty;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonScheduleHelp;
        private PrineZo.UI.RockPillButton ButtonThisWeek;
        private PrineZo.UI.RockPillButton ButtonOpenSchedule;
        private PrineZo.UI.RockPillButton ButtonScheduleClose;
    }
}
