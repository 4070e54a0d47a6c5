namespace PrineZo
{
    partial class FormSundaySchoolReports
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
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.LabelReport = new System.Windows.Forms.Label();
            this.ComboBoxReport = new System.Windows.Forms.ComboBox();
            this.LabelClass = new System.Windows.Forms.Label();
            this.ComboBoxClass = new System.Windows.Forms.ComboBox();
            this.LabelFrom = new System.Windows.Forms.Label();
            this.DateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.LabelTo = new System.Windows.Forms.Label();
            this.DateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
            this.LabelAbsent = new System.Windows.Forms.Label();
            this.NumericUpDownAbsent = new System.Windows.Forms.NumericUpDown();
            this.LabelOfLast = new System.Windows.Forms.Label();
            this.NumericUpDownSundays = new System.Windows.Forms.NumericUpDown();
            this.CheckBoxAgeRange = new PrineZo.UI.RockToggle();
            this.ListBoxResults = new System.Windows.Forms.ListBox();
            this.ButtonShowReport = new PrineZo.UI.RockPillButton();
            this.ButtonPrintReport = new PrineZo.UI.RockPillButton();
            this.ButtonEnroll = new PrineZo.UI.RockPillButton();
            this.ButtonShowVirtualKeyboard = new PrineZo.UI.RockPillButton();
            this.ButtonReportsClose = new PrineZo.UI.RockPillButton();
            this.ButtonReportsHelp = new PrineZo.UI.RockPillButton();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownAbsent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownSundays)).BeginInit();
            this.SuspendLayout();
            // 
            // LabelReport
            // 
            this.LabelReport.AutoSize = true;
            this.LabelReport.Font = new System.Drawing.Font("Segoe UI", 15.75F);
            this.LabelReport.Location = new System.Drawing.Point(12, 16);
            this.LabelReport.Name = "LabelReport";
            this.LabelReport.Size = new System.Drawing.Size(67, 30);
            this.LabelReport.TabIndex = 0;
            this.LabelReport.Text = global::PrineZo.Strings.SundaySchoolReports_LabelReport_Text;
            // 
            // ComboBoxReport
            // 
            this.ComboBoxReport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxReport.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.ComboBoxReport.FormattingEnabled = true;
            this.ComboBoxReport.Location = new System.Drawing.Point(110, 12);
            this.ComboBoxReport.Name = "ComboBoxReport";
            this.ComboBoxReport.Size = new System.Drawing.Size(280, 38);
            this.ComboBoxReport.TabIndex = 1;
            // 
            // LabelClass
            // 
            this.LabelClass.AutoSize = true;
            this.LabelClass.Font = new System.Drawing.Font("Segoe UI", 15.75F);
            this.LabelClass.Location = new System.Drawing.Point(410, 16);
            this.LabelClass.Name = "LabelClass";
            this.LabelClass.Size = new System.Drawing.Size(58, 30);
            this.LabelClass.TabIndex = 2;
            this.LabelClass.Text = global::PrineZo.Strings.SundaySchoolReports_LabelClass_Text;
            // 
            // ComboBoxClass
            // 
            this.ComboBoxClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxClass.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.ComboBoxClass.FormattingEnabled = true;
            this.ComboBoxClass.Location = new System.Drawing.Point(480, 12);
            this.ComboBoxClass.Name = "ComboBoxClass";
            this.ComboBoxClass.Size = new System.Drawing.Size(350, 38);
            this.ComboBoxClass.TabIndex = 3;
            // 
            // LabelFrom
            // 
            this.LabelFrom.AutoSize = true;
            this.LabelFrom.Font = new System.Drawing.Font("Segoe UI", 15.75F);
            this.LabelFrom.Location = new System.Drawing.Point(12, 68);
            this.LabelFrom.Name = "LabelFrom";
            this.LabelFrom.Size = new System.Drawing.Size(57, 30);
            this.LabelFrom.TabIndex = 4;
            this.LabelFrom.Text = global::PrineZo.Strings.SundaySchoolReports_LabelFrom_Text;
            // 
            // DateTimePickerStart
            // 
            this.DateTimePickerStart.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.DateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerStart.Location = new System.Drawing.Point(80, 66);
            this.DateTimePickerStart.Name = "DateTimePickerStart";
            this.DateTimePickerStart.Size = new System.Drawing.Size(140, 32);
            this.DateTimePickerStart.TabIndex = 5;
            // 
            // LabelTo
            // 
            this.LabelTo.AutoSize = true;
            this.LabelTo.Font = new System.Drawing.Font("Segoe UI", 15.75F);
            this.LabelTo.Location = new System.Drawing.Point(230, 68);
            this.LabelTo.Name = "LabelTo";
            this.LabelTo.Size = new System.Drawing.Size(31, 30);
            this.LabelTo.TabIndex = 6;
            this.LabelTo.Text = global::PrineZo.Strings.SundaySchoolReports_LabelTo_Text;
            // 
            // DateTimePickerEnd
            // 
            this.DateTimePickerEnd.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.DateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerEnd.Location = new System.Drawing.Point(270, 66);
            this.DateTimePickerEnd.Name = "DateTimePickerEnd";
            this.DateTimePickerEnd.Size = new System.Drawing.Size(140, 32);
            this.DateTimePickerEnd.TabIndex = 7;
            // 
            // LabelAbsent
            // 
            this.LabelAbsent.AutoSize = true;
            this.LabelAbsent.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelAbsent.Location = new System.Drawing.Point(430, 70);
            this.LabelAbsent.Name = "LabelAbsent";
            this.LabelAbsent.Size = new System.Drawing.Size(64, 25);
            this.LabelAbsent.TabIndex = 8;
            this.LabelAbsent.Text = global::PrineZo.Strings.SundaySchoolReports_LabelAbsent_Text;
            // 
            // NumericUpDownAbsent
            // 
            this.NumericUpDownAbsent.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.NumericUpDownAbsent.Location = new System.Drawing.Point(500, 66);
            this.NumericUpDownAbsent.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.NumericUpDownAbsent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumericUpDownAbsent.Name = "NumericUpDownAbsent";
            this.NumericUpDownAbsent.Size = new System.Drawing.Size(70, 32);
            this.NumericUpDownAbsent.TabIndex = 9;
            this.NumericUpDownAbsent.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // LabelOfLast
            // 
            this.LabelOfLast.AutoSize = true;
            this.LabelOfLast.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.LabelOfLast.Location = new System.Drawing.Point(580, 70);
            this.LabelOfLast.Name = "LabelOfLast";
            this.LabelOfLast.Size = new System.Drawing.Size(58, 25);
            this.LabelOfLast.TabIndex = 10;
            this.LabelOfLast.Text = global::PrineZo.Strings.SundaySchoolReports_LabelOfLast_Text;
            // 
            // NumericUpDownSundays
            // 
            this.NumericUpDownSundays.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.NumericUpDownSundays.Location = new System.Drawing.Point(650, 66);
            this.NumericUpDownSundays.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.NumericUpDownSundays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumericUpDownSundays.Name = "NumericUpDownSundays";
            this.NumericUpDownSundays.Size = new System.Drawing.Size(70, 32);
            this.NumericUpDownSundays.TabIndex = 11;
            this.NumericUpDownSundays.Value = new decimal(new int[] { 4, 0, 0, 0 });
            // 
            // CheckBoxAgeRange
            // 
            this.CheckBoxAgeRange.AutoSize = false;
            this.CheckBoxAgeRange.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CheckBoxAgeRange.Location = new System.Drawing.Point(12, 112);
            this.CheckBoxAgeRange.Name = "CheckBoxAgeRange";
            this.CheckBoxAgeRange.Size = new System.Drawing.Size(560, 56);
            this.CheckBoxAgeRange.TabIndex = 12;
            this.CheckBoxAgeRange.Text = global::PrineZo.Strings.SundaySchoolReports_CheckBoxAgeRange_Text;
            this.CheckBoxAgeRange.UseVisualStyleBackColor = true;
            // 
            // ListBoxResults
            // 
            this.ListBoxResults.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ListBoxResults.FormattingEnabled = true;
            this.ListBoxResults.HorizontalScrollbar = true;
            this.ListBoxResults.IntegralHeight = false;
            this.ListBoxResults.Location = new System.Drawing.Point(12, 176);
            this.ListBoxResults.Name = "ListBoxResults";
            this.ListBoxResults.Size = new System.Drawing.Size(820, 470);
            this.ListBoxResults.TabIndex = 13;
            // 
            // ButtonShowReport
            // 
            this.ButtonShowReport.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonShowReport.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonShowReport.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonShowReport.ForeColor = System.Drawing.Color.White;
            this.ButtonShowReport.Location = new System.Drawing.Point(844, 12);
            this.ButtonShowReport.Name = "ButtonShowReport";
            this.ButtonShowReport.CenterText = true;
            this.ButtonShowReport.IsPrimary = true;
            this.ButtonShowReport.ForeColor = System.Drawing.Color.White;
            this.ButtonShowReport.Size = new System.Drawing.Size(220, 48);
            this.ButtonShowReport.Text = global::PrineZo.Strings.SundaySchoolReports_ButtonShowReport_Text;
            this.ButtonShowReport.UseVisualStyleBackColor = false;
            this.ButtonShowReport.TabIndex = 14;
            this.ButtonShowReport.Click += new System.EventHandler(this.ButtonShowReport_Click);
            // 
            // ButtonPrintReport
            // 
            this.ButtonPrintReport.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonPrintReport.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonPrintReport.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonPrintReport.ForeColor = System.Drawing.Color.White;
            this.ButtonPrintReport.Location = new System.Drawing.Point(844, 80);
            this.ButtonPrintReport.Name = "ButtonPrintReport";
            this.ButtonPrintReport.CenterText = true;
            this.ButtonPrintReport.IsLight = true;
            this.ButtonPrintReport.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonPrintReport.Size = new System.Drawing.Size(220, 48);
            this.ButtonPrintReport.Text = global::PrineZo.Strings.SundaySchoolReports_ButtonPrintReport_Text;
            this.ButtonPrintReport.UseVisualStyleBackColor = false;
            this.ButtonPrintReport.TabIndex = 15;
            this.ButtonPrintReport.Click += new System.EventHandler(this.ButtonPrintReport_Click);
            // 
            // ButtonEnroll
            // 
            this.ButtonEnroll.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonEnroll.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonEnroll.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonEnroll.ForeColor = System.Drawing.Color.White;
            this.ButtonEnroll.Location = new System.Drawing.Point(844, 148);
            this.ButtonEnroll.Name = "ButtonEnroll";
            this.ButtonEnroll.CenterText = true;
            this.ButtonEnroll.IsLight = true;
            this.ButtonEnroll.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonEnroll.Size = new System.Drawing.Size(220, 48);
            this.ButtonEnroll.Text = global::PrineZo.Strings.SundaySchoolReports_ButtonEnroll_Text;
            this.ButtonEnroll.UseVisualStyleBackColor = false;
            this.ButtonEnroll.TabIndex = 16;
            this.ButtonEnroll.Click += new System.EventHandler(this.ButtonEnroll_Click);
            // 
            // ButtonShowVirtualKeyboard
            // 
            this.ButtonShowVirtualKeyboard.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonShowVirtualKeyboard.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonShowVirtualKeyboard.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonShowVirtualKeyboard.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.ButtonShowVirtualKeyboard.Location = new System.Drawing.Point(500, 12);
            this.ButtonShowVirtualKeyboard.Name = "ButtonShowVirtualKeyboard";
            this.ButtonShowVirtualKeyboard.CenterText = true;
            this.ButtonShowVirtualKeyboard.IsLight = true;
            this.ButtonShowVirtualKeyboard.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonShowVirtualKeyboard.Size = new System.Drawing.Size(220, 48);
            this.ButtonShowVirtualKeyboard.Text = global::PrineZo.Strings.SundaySchoolReports_ButtonShowVirtualKeyboard_Text;
            this.ButtonShowVirtualKeyboard.UseVisualStyleBackColor = false;
            this.ButtonShowVirtualKeyboard.TabIndex = 17;
            this.ButtonShowVirtualKeyboard.Click += new System.EventHandler(this.ButtonShowVirtualKeyboard_Click);
            // 
            // ButtonReportsClose
            // 
            this.ButtonReportsClose.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonReportsClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonReportsClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonReportsClose.ForeColor = System.Drawing.Color.White;
            this.ButtonReportsClose.Location = new System.Drawing.Point(864, 12);
            this.ButtonReportsClose.Name = "ButtonReportsClose";
            this.ButtonReportsClose.CenterText = true;
            this.ButtonReportsClose.IsLight = true;
            this.ButtonReportsClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonReportsClose.Size = new System.Drawing.Size(220, 48);
            this.ButtonReportsClose.Text = global::PrineZo.Strings.SundaySchoolReports_ButtonReportsClose_Text;
            this.ButtonReportsClose.UseVisualStyleBackColor = false;
            this.ButtonReportsClose.TabIndex = 18;
            this.ButtonReportsClose.Click += new System.EventHandler(this.ButtonReportsClose_Click);
            // 
            // ButtonReportsHelp
            // 
            this.ButtonReportsHelp.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonReportsHelp.FlatAppearance.BorderSize = 0;
            this.ButtonReportsHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonReportsHelp.Location = new System.Drawing.Point(732, 12);
            this.ButtonReportsHelp.Name = "ButtonReportsHelp";
            this.ButtonReportsHelp.CenterText = true;
            this.ButtonReportsHelp.IsDanger = true;
            this.ButtonReportsHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonReportsHelp.AccessibleName = global::PrineZo.Strings.SundaySchoolReports_ButtonReportsHelp_AccessibleName;
            this.ButtonReportsHelp.TabStop = false;
            this.ButtonReportsHelp.Text = global::PrineZo.Strings.SundaySchoolReports_ButtonReportsHelp_Text;
            this.ButtonReportsHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonReportsHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonReportsHelp.UseVisualStyleBackColor = false;
            this.ButtonReportsHelp.TabIndex = 19;
            this.ButtonReportsHelp.Click += new System.EventHandler(this.ButtonReportsHelp_Click);
            // 
            // UI Shell
            //
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1100, 64);
            this.RockHeaderBar.TabIndex = 0;
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = global::PrineZo.Strings.SundaySchoolReports_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(830, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = global::PrineZo.Strings.SundaySchoolReports_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(1100, 668);
            this.PanelBody.TabIndex = 1;
            // 
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 732);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonReportsClose);
            this.RockBottomBar.Controls.Add(this.ButtonShowVirtualKeyboard);
            this.RockBottomBar.Controls.Add(this.ButtonReportsHelp);
            this.RockBottomBar.Size = new System.Drawing.Size(1100, 72);
            this.RockBottomBar.TabIndex = 2;
            // 
            // FormSundaySchoolReports
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(1100, 804);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.PanelBody.Controls.Add(this.LabelReport);
            this.PanelBody.Controls.Add(this.ComboBoxReport);
            this.PanelBody.Controls.Add(this.LabelClass);
            this.PanelBody.Controls.Add(this.ComboBoxClass);
            this.PanelBody.Controls.Add(this.LabelFrom);
            this.PanelBody.Controls.Add(this.DateTimePickerStart);
            this.PanelBody.Controls.Add(this.LabelTo);
            this.PanelBody.Controls.Add(this.DateTimePickerEnd);
            this.PanelBody.Controls.Add(this.LabelAbsent);
            this.PanelBody.Controls.Add(this.NumericUpDownAbsent);
            this.PanelBody.Controls.Add(this.LabelOfLast);
            this.PanelBody.Controls.Add(this.NumericUpDownSundays);
            this.PanelBody.Controls.Add(this.CheckBoxAgeRange);
            this.PanelBody.Controls.Add(this.ListBoxResults);
            this.PanelBody.Controls.Add(this.ButtonShowReport);
            this.PanelBody.Controls.Add(this.ButtonPrintReport);
            this.PanelBody.Controls.Add(this.ButtonEnroll);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ComboBoxReport;
            this.Name = "FormSundaySchoolReports";
            this.Text = global::PrineZo.Strings.SundaySchoolReports_Form_Text;
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownAbsent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownSundays)).EndInit();
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label LabelReport;
        private System.Windows.Forms.ComboBox ComboBoxReport;
        private System.Windows.Forms.Label LabelClass;
        private System.Windows.Forms.ComboBox ComboBoxClass;
        private System.Windows.Forms.Label LabelFrom;
        private System.Windows.Forms.DateTimePicker DateTimePickerStart;
        private System.Windows.Forms.Label LabelTo;
        private System.Windows.Forms.DateTimePicker DateTimePickerEnd;
        private System.Windows.Forms.Label LabelAbsent;
        private System.Windows.Forms.NumericUpDown NumericUpDownAbsent;
        private System.Windows.Forms.Label LabelOfLast;
        private System.Windows.Forms.NumericUpDown NumericUpDownSundays;
        private System.Windows.Forms.CheckBox CheckBoxAgeRange;
        private System.Windows.Forms.ListBox ListBoxResults;
        private PrineZo.UI.RockPillButton ButtonShowReport;
        private PrineZo.UI.RockPillButton ButtonPrintReport;
        private PrineZo.UI.RockPillButton ButtonEnroll;
        private PrineZo.UI.RockPillButton ButtonShowVirtualKeyboard;
        private PrineZo.UI.RockPillButton ButtonReportsClose;
        private PrineZo.UI.RockPillButton ButtonReportsHelp;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
    }
}
