using PrineZo.UI;

namespace PrineZo.Forms;

partial class FormTeamSchedule
{
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label LabelMonth;
    private System.Windows.Forms.ComboBox ComboBoxMonth;
    private System.Windows.Forms.Label LabelYear;
    private System.Windows.Forms.NumericUpDown NumericUpDownYear;
    private System.Windows.Forms.Label LabelSundays;
    private System.Windows.Forms.ListBox ListBoxSundays;
    private System.Windows.Forms.Label LabelServing;
    private System.Windows.Forms.ListBox ListBoxServers;
    private System.Windows.Forms.Label LabelPosition;
    private System.Windows.Forms.ComboBox ComboPosition;
    private PrineZo.UI.RockPillButton ButtonAddServer;
    private PrineZo.UI.RockPillButton ButtonRemoveServer;
    private PrineZo.UI.RockPillButton ButtonCloseSchedule;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private PrineZo.UI.RockPillButton ButtonHelp;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.ButtonHelp = new PrineZo.UI.RockPillButton();
        this.RockBottomBar = new PrineZo.UI.RockBottomBar();
        this.LabelMonth = new System.Windows.Forms.Label();
        this.ComboBoxMonth = new System.Windows.Forms.ComboBox();
        this.LabelYear = new System.Windows.Forms.Label();
        this.NumericUpDownYear = new System.Windows.Forms.NumericUpDown();
        this.LabelSundays = new System.Windows.Forms.Label();
        this.ListBoxSundays = new System.Windows.Forms.ListBox();
        this.LabelServing = new System.Windows.Forms.Label();
        this.ListBoxServers = new System.Windows.Forms.ListBox();
        this.LabelPosition = new System.Windows.Forms.Label();
        this.ComboPosition = new System.Windows.Forms.ComboBox();
        this.ButtonAddServer = new PrineZo.UI.RockPillButton();
        this.ButtonRemoveServer = new PrineZo.UI.RockPillButton();
        this.ButtonCloseSchedule = new PrineZo.UI.RockPillButton();
        ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownYear)).BeginInit();
        this.SuspendLayout();
        //
        // LabelMonth
        //
        this.LabelMonth.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.LabelMonth.Location = new System.Drawing.Point(16, 12);
        this.LabelMonth.Name = "LabelMonth";
        this.LabelMonth.Size = new System.Drawing.Size(80, 32);
        this.LabelMonth.TabIndex = 2;
        this.LabelMonth.Text = Strings.Nursery_LabelMonth_Text;
        //
        // ComboBoxMonth
        //
        this.ComboBoxMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ComboBoxMonth.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.ComboBoxMonth.Location = new System.Drawing.Point(100, 8);
        this.ComboBoxMonth.Name = "ComboBoxMonth";
        this.ComboBoxMonth.Size = new System.Drawing.Size(180, 33);
        this.ComboBoxMonth.TabIndex = 3;
        this.ComboBoxMonth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxMonth_SelectedIndexChanged);
        //
        // LabelYear
        //
        this.LabelYear.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.LabelYear.Location = new System.Drawing.Point(300, 12);
        this.LabelYear.Name = "LabelYear";
        this.LabelYear.Size = new System.Drawing.Size(60, 32);
        this.LabelYear.TabIndex = 4;
        this.LabelYear.Text = Strings.Nursery_LabelYear_Text;
        //
        // NumericUpDownYear
        //
        this.NumericUpDownYear.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.NumericUpDownYear.Location = new System.Drawing.Point(370, 8);
        this.NumericUpDownYear.Maximum = new decimal(new int[] { 2100, 0, 0, 0 });
        this.NumericUpDownYear.Minimum = new decimal(new int[] { 2000, 0, 0, 0 });
        this.NumericUpDownYear.Name = "NumericUpDownYear";
        this.NumericUpDownYear.Size = new System.Drawing.Size(120, 32);
        this.NumericUpDownYear.TabIndex = 5;
        this.NumericUpDownYear.Value = new decimal(new int[] { 2026, 0, 0, 0 });
        this.NumericUpDownYear.ValueChanged += new System.EventHandler(this.NumericUpDownYear_ValueChanged);
        //
        // LabelSundays
        //
        this.LabelSundays.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.LabelSundays.Location = new System.Drawing.Point(16, 56);
        this.LabelSundays.Name = "LabelSundays";
        this.LabelSundays.Size = new System.Drawing.Size(280, 28);
        this.LabelSundays.TabIndex = 6;
        this.LabelSundays.Text = Strings.Nursery_LabelSundays_Text;
        //
        // ListBoxSundays
        //
        this.ListBoxSundays.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.ListBoxSundays.IntegralHeight = false;
        this.ListBoxSundays.Location = new System.Drawing.Point(16, 88);
        this.ListBoxSundays.Name = "ListBoxSundays";
        this.ListBoxSundays.Size = new System.Drawing.Size(280, 360);
        this.ListBoxSundays.TabIndex = 7;
        this.ListBoxSundays.SelectedIndexChanged += new System.EventHandler(this.ListBoxSundays_SelectedIndexChanged);
        //
        // LabelServing
        //
        this.LabelServing.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.LabelServing.Location = new System.Drawing.Point(320, 56);
        this.LabelServing.Name = "LabelServing";
        this.LabelServing.Size = new System.Drawing.Size(540, 28);
        this.LabelServing.TabIndex = 8;
        this.LabelServing.Text = Strings.Nursery_LabelServing_Text;
        //
        // ListBoxServers
        //
        this.ListBoxServers.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.ListBoxServers.IntegralHeight = false;
        this.ListBoxServers.Location = new System.Drawing.Point(320, 88);
        this.ListBoxServers.Name = "ListBoxServers";
        this.ListBoxServers.Size = new System.Drawing.Size(560, 320);
        this.ListBoxServers.TabIndex = 9;
        //
        // LabelPosition
        //
        this.LabelPosition.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.LabelPosition.Location = new System.Drawing.Point(320, 420);
        this.LabelPosition.Name = "LabelPosition";
        this.LabelPosition.Size = new System.Drawing.Size(160, 28);
        this.LabelPosition.TabIndex = 13;
        this.LabelPosition.Text = Strings.TeamSetup_Post_Text;
        //
        // ComboPosition
        //
        this.ComboPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ComboPosition.Font = new System.Drawing.Font("Segoe UI", 14F);
        this.ComboPosition.Location = new System.Drawing.Point(490, 416);
        this.ComboPosition.Name = "ComboPosition";
        this.ComboPosition.Size = new System.Drawing.Size(280, 33);
        this.ComboPosition.TabIndex = 14;
        //
        // ButtonAddServer
        //
        this.ButtonAddServer.CenterText = true;
        this.ButtonAddServer.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ButtonAddServer.IsPrimary = true;
        this.ButtonAddServer.Location = new System.Drawing.Point(300, 12);
        this.ButtonAddServer.Name = "ButtonAddServer";
        this.ButtonAddServer.Size = new System.Drawing.Size(276, 48);
        this.ButtonAddServer.TabIndex = 10;
        this.ButtonAddServer.Text = Strings.Nursery_ButtonAddServer_Text;
        this.ButtonAddServer.Click += new System.EventHandler(this.ButtonAddServer_Click);
        //
        // ButtonRemoveServer - Remove, at the start of the strip.
        //
        this.ButtonRemoveServer.CenterText = true;
        this.ButtonRemoveServer.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ButtonRemoveServer.IsDanger = true;
        this.ButtonRemoveServer.ForeColor = PrineZo.UI.RockTheme.Danger;
        this.ButtonRemoveServer.Location = new System.Drawing.Point(12, 12);
        this.ButtonRemoveServer.Name = "ButtonRemoveServer";
        this.ButtonRemoveServer.Size = new System.Drawing.Size(280, 48);
        this.ButtonRemoveServer.TabIndex = 11;
        this.ButtonRemoveServer.Text = Strings.Nursery_ButtonRemoveServer_Text;
        this.ButtonRemoveServer.Click += new System.EventHandler(this.ButtonRemoveServer_Click);
        //
        // ButtonCloseSchedule
        //
        this.ButtonCloseSchedule.CenterText = true;
        this.ButtonCloseSchedule.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ButtonCloseSchedule.IsLight = true;
        this.ButtonCloseSchedule.Location = new System.Drawing.Point(728, 12);
        this.ButtonCloseSchedule.Name = "ButtonCloseSchedule";
        this.ButtonCloseSchedule.Size = new System.Drawing.Size(160, 48);
        this.ButtonCloseSchedule.TabIndex = 12;
        this.ButtonCloseSchedule.Text = Strings.Nursery_ButtonCloseNursery_Text;
        this.ButtonCloseSchedule.Click += new System.EventHandler(this.ButtonCloseSchedule_Click);
        //
        // Header, body panel and bottom bar.
        //
        this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        this.LabelBrand = new System.Windows.Forms.Label();
        this.LabelPageTitle = new System.Windows.Forms.Label();
        this.PanelBody = new System.Windows.Forms.Panel();
        this.RockHeaderBar.SuspendLayout();
        this.PanelBody.SuspendLayout();
        this.RockBottomBar.SuspendLayout();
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
        this.RockHeaderBar.Size = new System.Drawing.Size(900, 64);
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
        this.LabelBrand.Text = Strings.Nursery_LabelBrand_Text;
        this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
        this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
        this.LabelPageTitle.Name = "LabelPageTitle";
        this.LabelPageTitle.Size = new System.Drawing.Size(630, 40);
        this.LabelPageTitle.TabIndex = 1;
        this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // PanelBody
        // 
        this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
        this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
        this.PanelBody.Location = new System.Drawing.Point(0, 64);
        this.PanelBody.Name = "PanelBody";
        this.PanelBody.Size = new System.Drawing.Size(900, 576);
        this.PanelBody.TabIndex = 1;
        // 
        // RockBottomBar
        // 
        this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
        this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.RockBottomBar.Location = new System.Drawing.Point(0, 640);
        this.RockBottomBar.Name = "RockBottomBar";
        this.RockBottomBar.Controls.Add(this.ButtonCloseSchedule);
        this.RockBottomBar.Controls.Add(this.ButtonRemoveServer);
        this.RockBottomBar.Controls.Add(this.ButtonAddServer);
        this.RockBottomBar.Controls.Add(this.ButtonHelp);
        this.RockBottomBar.Size = new System.Drawing.Size(900, 72);
        this.RockBottomBar.TabIndex = 2;
        //
        // ButtonHelp
        //
        this.ButtonHelp.BackColor = PrineZo.UI.RockTheme.Header;
        this.ButtonHelp.CenterText = true;
        this.ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
        // FormTeamSchedule
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.BackColor = PrineZo.UI.RockTheme.Page;
        this.ClientSize = new System.Drawing.Size(900, 712);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.ShowIcon = false;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.CancelButton = this.ButtonCloseSchedule;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.TopMost = true;
        this.PanelBody.Controls.Add(this.LabelMonth);
        this.PanelBody.Controls.Add(this.ComboBoxMonth);
        this.PanelBody.Controls.Add(this.LabelYear);
        this.PanelBody.Controls.Add(this.NumericUpDownYear);
        this.PanelBody.Controls.Add(this.LabelSundays);
        this.PanelBody.Controls.Add(this.ListBoxSundays);
        this.PanelBody.Controls.Add(this.LabelServing);
        this.PanelBody.Controls.Add(this.ListBoxServers);
        this.PanelBody.Controls.Add(this.LabelPosition);
        this.PanelBody.Controls.Add(this.ComboPosition);
        this.Controls.Add(this.PanelBody);
        this.Controls.Add(this.RockBottomBar);
        this.Controls.Add(this.RockHeaderBar);
        this.Name = "FormTeamSchedule";
        this.Text = Strings.Teams_Form_Text;
        ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownYear)).EndInit();
        this.RockHeaderBar.ResumeLayout(false);
        this.PanelBody.ResumeLayout(false);
        this.RockBottomBar.ResumeLayout(false);
        this.PanelBody.PerformLayout();
        this.ResumeLayout(false);
    }
}
