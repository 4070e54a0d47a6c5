namespace PrineZo.Forms;

partial class FormNursery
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
            this.ButtonHelp = new UI.RockPillButton();
            this.RockBottomBar = new UI.RockBottomBar();
            this.LabelHeading = new System.Windows.Forms.Label();
            this.LabelInstructions = new System.Windows.Forms.Label();
            this.LabelMonth = new System.Windows.Forms.Label();
            this.ComboBoxMonth = new System.Windows.Forms.ComboBox();
            this.LabelYear = new System.Windows.Forms.Label();
            this.NumericUpDownYear = new System.Windows.Forms.NumericUpDown();
            this.LabelSundays = new System.Windows.Forms.Label();
            this.ListBoxSundays = new System.Windows.Forms.ListBox();
            this.LabelServing = new System.Windows.Forms.Label();
            this.ListBoxServers = new System.Windows.Forms.ListBox();
            this.ButtonAddServer = new UI.RockPillButton();
            this.ButtonRemoveServer = new UI.RockPillButton();
            this.ButtonCloseNursery = new UI.RockPillButton();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownYear)).BeginInit();
            this.SuspendLayout();
            // 
            // LabelHeading
            // 
            this.LabelHeading.Font = new System.Drawing.Font("Segoe UI", 20f, System.Drawing.FontStyle.Bold);
            this.LabelHeading.Location = new System.Drawing.Point(16, 12);
            this.LabelHeading.Name = "LabelHeading";
            this.LabelHeading.Visible = false;
            this.LabelHeading.Size = new System.Drawing.Size(860, 36);
            this.LabelHeading.TabIndex = 0;
            this.LabelHeading.Text = Strings.Nursery_LabelHeading_Text;
            // 
            // LabelInstructions
            // 
            this.LabelInstructions.Font = new System.Drawing.Font("Segoe UI", 12f);
            this.LabelInstructions.Location = new System.Drawing.Point(16, 12);
            this.LabelInstructions.Name = "LabelInstructions";
            this.LabelInstructions.Size = new System.Drawing.Size(860, 48);
            this.LabelInstructions.TabIndex = 1;
            this.LabelInstructions.Text = Strings.Nursery_LabelInstructions_Text;
            // 
            // LabelMonth
            // 
            this.LabelMonth.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.LabelMonth.Location = new System.Drawing.Point(16, 72);
            this.LabelMonth.Name = "LabelMonth";
            this.LabelMonth.Size = new System.Drawing.Size(80, 32);
            this.LabelMonth.TabIndex = 2;
            this.LabelMonth.Text = Strings.Nursery_LabelMonth_Text;
            // 
            // ComboBoxMonth
            // 
            this.ComboBoxMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxMonth.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.ComboBoxMonth.Items.AddRange(new object[] {
            "January",
            "February",
            "March",
            "April",
            "May",
            "June",
            "July",
            "August",
            "September",
            "October",
            "November",
            "December"});
            this.ComboBoxMonth.Location = new System.Drawing.Point(100, 68);
            this.ComboBoxMonth.Name = "ComboBoxMonth";
            this.ComboBoxMonth.Size = new System.Drawing.Size(180, 33);
            this.ComboBoxMonth.TabIndex = 3;
            this.ComboBoxMonth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxMonth_SelectedIndexChanged);
            // 
            // LabelYear
            // 
            this.LabelYear.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.LabelYear.Location = new System.Drawing.Point(300, 72);
            this.LabelYear.Name = "LabelYear";
            this.LabelYear.Size = new System.Drawing.Size(60, 32);
            this.LabelYear.TabIndex = 4;
            this.LabelYear.Text = Strings.Nursery_LabelYear_Text;
            // 
            // NumericUpDownYear
            // 
            this.NumericUpDownYear.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.NumericUpDownYear.Location = new System.Drawing.Point(370, 68);
            this.NumericUpDownYear.Maximum = new decimal(new int[] {
            2100,
            0,
            0,
            0});
            this.NumericUpDownYear.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.NumericUpDownYear.Name = "NumericUpDownYear";
            this.NumericUpDownYear.Size = new System.Drawing.Size(120, 32);
            this.NumericUpDownYear.TabIndex = 5;
            this.NumericUpDownYear.Value = new decimal(new int[] {
            2026,
            0,
            0,
            0});
            this.NumericUpDownYear.ValueChanged += new System.EventHandler(this.NumericUpDownYear_ValueChanged);
            // 
            // LabelSundays
            // 
            this.LabelSundays.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.LabelSundays.Location = new System.Drawing.Point(16, 120);
            this.LabelSundays.Name = "LabelSundays";
            this.LabelSundays.Size = new System.Drawing.Size(280, 28);
            this.LabelSundays.TabIndex = 6;
            this.LabelSundays.Text = Strings.Nursery_LabelSundays_Text;
            // 
            // ListBoxSundays
            // 
            this.ListBoxSundays.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.ListBoxSundays.IntegralHeight = false;
            this.ListBoxSundays.Location = new System.Drawing.Point(16, 152);
            this.ListBoxSundays.Name = "ListBoxSundays";
            this.ListBoxSundays.Size = new System.Drawing.Size(280, 320);
            this.ListBoxSundays.TabIndex = 7;
            this.ListBoxSundays.SelectedIndexChanged += new System.EventHandler(this.ListBoxSundays_SelectedIndexChanged);
            // 
            // LabelServing
            // 
            this.LabelServing.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.LabelServing.Location = new System.Drawing.Point(320, 120);
            this.LabelServing.Name = "LabelServing";
            this.LabelServing.Size = new System.Drawing.Size(540, 28);
            this.LabelServing.TabIndex = 8;
            this.LabelServing.Text = Strings.Nursery_LabelServing_Text;
            // 
            // ListBoxServers
            // 
            this.ListBoxServers.Font = new System.Drawing.Font("Segoe UI", 14f);
            this.ListBoxServers.IntegralHeight = false;
            this.ListBoxServers.Location = new System.Drawing.Point(320, 152);
            this.ListBoxServers.Name = "ListBoxServers";
            this.ListBoxServers.Size = new System.Drawing.Size(560, 320);
            this.ListBoxServers.TabIndex = 9;
            // 
            // ButtonAddServer
            // 
            this.ButtonAddServer.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonAddServer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonAddServer.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonAddServer.Location = new System.Drawing.Point(300, 12);
            this.ButtonAddServer.Name = "ButtonAddServer";
            this.ButtonAddServer.CenterText = true;
            this.ButtonAddServer.IsPrimary = true;
            this.ButtonAddServer.ForeColor = System.Drawing.Color.White;
            this.ButtonAddServer.Size = new System.Drawing.Size(276, 48);
            this.ButtonAddServer.TabIndex = 10;
            this.ButtonAddServer.Text = Strings.Nursery_ButtonAddServer_Text;
            this.ButtonAddServer.UseVisualStyleBackColor = false;
            this.ButtonAddServer.Click += new System.EventHandler(this.ButtonAddServer_Click);
            // 
            // ButtonRemoveServer
            // 
            this.ButtonRemoveServer.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonRemoveServer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonRemoveServer.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonRemoveServer.Location = new System.Drawing.Point(12, 12);
            this.ButtonRemoveServer.Name = "ButtonRemoveServer";
            this.ButtonRemoveServer.CenterText = true;
            this.ButtonRemoveServer.IsDanger = true;
            this.ButtonRemoveServer.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonRemoveServer.Size = new System.Drawing.Size(280, 48);
            this.ButtonRemoveServer.TabIndex = 11;
            this.ButtonRemoveServer.Text = Strings.Nursery_ButtonRemoveServer_Text;
            this.ButtonRemoveServer.UseVisualStyleBackColor = false;
            this.ButtonRemoveServer.Click += new System.EventHandler(this.ButtonRemoveServer_Click);
            // 
            // ButtonCloseNursery
            // 
            this.ButtonCloseNursery.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonCloseNursery.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonCloseNursery.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCloseNursery.Location = new System.Drawing.Point(728, 12);
            this.ButtonCloseNursery.Name = "ButtonCloseNursery";
            this.ButtonCloseNursery.CenterText = true;
            this.ButtonCloseNursery.IsLight = true;
            this.ButtonCloseNursery.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCloseNursery.Size = new System.Drawing.Size(160, 48);
            this.ButtonCloseNursery.TabIndex = 12;
            this.ButtonCloseNursery.Text = Strings.Nursery_ButtonCloseNursery_Text;
            this.ButtonCloseNursery.UseVisualStyleBackColor = false;
            this.ButtonCloseNursery.Click += new System.EventHandler(this.ButtonCloseNursery_Click);
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.RockHeaderBar.SuspendLayout();
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(900, 64);
            this.RockHeaderBar.TabIndex = 0;
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.Nursery_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(630, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.Nursery_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody = new System.Windows.Forms.Panel();
            this.PanelBody.SuspendLayout();
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(900, 576);
            this.PanelBody.TabIndex = 1;
            this.PanelBody.Controls.Add(this.LabelHeading);
            this.PanelBody.Controls.Add(this.LabelInstructions);
            this.PanelBody.Controls.Add(this.LabelMonth);
            this.PanelBody.Controls.Add(this.ComboBoxMonth);
            this.PanelBody.Controls.Add(this.LabelYear);
            this.PanelBody.Controls.Add(this.NumericUpDownYear);
            this.PanelBody.Controls.Add(this.LabelSundays);
            this.PanelBody.Controls.Add(this.ListBoxSundays);
            this.PanelBody.Controls.Add(this.LabelServing);
            this.PanelBody.Controls.Add(this.ListBoxServers);
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.SuspendLayout();
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 640);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonCloseNursery);
            this.RockBottomBar.Controls.Add(this.ButtonRemoveServer);
            this.RockBottomBar.Controls.Add(this.ButtonAddServer);
            this.RockBottomBar.Size = new System.Drawing.Size(900, 72);
            this.RockBottomBar.TabIndex = 2;
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(600, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.TabStop = false;
            this.ButtonHelp.Text = Strings.Nursery_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
            // 
            // FormNursery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(900, 712);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.CancelButton = this.ButtonCloseNursery;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.Controls.Add(PanelBody);
            this.Controls.Add(RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ComboBoxMonth;
            this.Name = "FormNursery";
            this.Text = Strings.Nursery_Form_Text;
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownYear)).EndInit();
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Label LabelHeading;
    private System.Windows.Forms.Label LabelInstructions;
    private System.Windows.Forms.Label LabelMonth;
    private System.Windows.Forms.ComboBox ComboBoxMonth;
    private System.Windows.Forms.Label LabelYear;
    private System.Windows.Forms.NumericUpDown NumericUpDownYear;
    private System.Windows.Forms.Label LabelSundays;
    private System.Windows.Forms.ListBox ListBoxSundays;
    private System.Windows.Forms.Label LabelServing;
    private System.Windows.Forms.ListBox ListBoxServers;
    private PrineZo.UI.RockPillButton ButtonAddServer;
    private PrineZo.UI.RockPillButton ButtonRemoveServer;
    private PrineZo.UI.RockPillButton ButtonCloseNursery;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private PrineZo.UI.RockPillButton ButtonHelp;
}
