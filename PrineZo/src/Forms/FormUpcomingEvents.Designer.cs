using PrineZo.UI;

namespace PrineZo.Forms;

public partial class FormUpcomingEvents {
    private System.ComponentModel.IContainer components = null;

    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;
    private RockPillButton ButtonSaveCategory;
    private RockBottomBar RockBottomBar;
    private RockHeaderBar RockHeaderBar;
    private System.Windows.Forms.Label LabelBrand;
    private System.Windows.Forms.Label LabelPageTitle;
    private System.Windows.Forms.Panel PanelBody;
    private System.Windows.Forms.Label LabelPeriod;
    private System.Windows.Forms.ListBox ListBoxEvents;
    private System.Windows.Forms.Label LabelCategory;
    private System.Windows.Forms.ComboBox ComboBoxCategory;
    private System.Windows.Forms.Panel PanelSwatch;
    private System.Windows.Forms.Label LabelPreview;
    private System.Windows.Forms.TextBox TextBoxPreview;

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        ButtonSaveCategory = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelPeriod = new Label();
        ListBoxEvents = new ListBox();
        LabelCategory = new Label();
        ComboBoxCategory = new ComboBox();
        PanelSwatch = new Panel();
        LabelPreview = new Label();
        TextBoxPreview = new TextBox();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // ButtonHelp
        //
        ButtonHelp.BackColor = Color.WhiteSmoke;
        ButtonHelp.FlatStyle = FlatStyle.Popup;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15.00F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(792, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.CenterText = true;
        ButtonHelp.AccessibleName = Strings.Upcoming_ButtonHelp_AccessibleName;
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabIndex = 0;
        ButtonHelp.Text = Strings.Upcoming_ButtonHelp_Text;
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonClose
        //
        ButtonClose.BackColor = Color.WhiteSmoke;
        ButtonClose.FlatStyle = FlatStyle.Popup;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15.00F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(928, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.CenterText = true;
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.TabIndex = 1;
        ButtonClose.Text = Strings.Upcoming_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        //
        // ButtonSaveCategory
        //
        ButtonSaveCategory.BackColor = Color.WhiteSmoke;
        ButtonSaveCategory.FlatStyle = FlatStyle.Popup;
        ButtonSaveCategory.Font = new Font("Segoe UI Semibold", 15.00F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSaveCategory.ForeColor = RockTheme.Header;
        ButtonSaveCategory.IsPrimary = true;
        ButtonSaveCategory.Location = new Point(544, 220);
        ButtonSaveCategory.Name = "ButtonSaveCategory";
        ButtonSaveCategory.CenterText = true;
        ButtonSaveCategory.Size = new Size(220, 48);
        ButtonSaveCategory.TabIndex = 4;
        ButtonSaveCategory.Text = Strings.Upcoming_ButtonSave_Text;
        ButtonSaveCategory.UseVisualStyleBackColor = false;
        ButtonSaveCategory.Click += ButtonSaveCategory_Click;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 736);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1100, 72);
        RockBottomBar.TabIndex = 1;
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1100, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelBrand
        //
        LabelBrand.AutoSize = false;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16.00F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.Upcoming_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.AutoSize = false;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18.00F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(820, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.Upcoming_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelPeriod);
        PanelBody.Controls.Add(ListBoxEvents);
        PanelBody.Controls.Add(LabelCategory);
        PanelBody.Controls.Add(ComboBoxCategory);
        PanelBody.Controls.Add(PanelSwatch);
        PanelBody.Controls.Add(ButtonSaveCategory);
        PanelBody.Controls.Add(LabelPreview);
        PanelBody.Controls.Add(TextBoxPreview);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1100, 672);
        PanelBody.TabIndex = 2;
        //
        // LabelPeriod
        //
        LabelPeriod.Font = new Font("Segoe UI", 14.00F);
        LabelPeriod.ForeColor = RockTheme.Label;
        LabelPeriod.Location = new Point(24, 16);
        LabelPeriod.Name = "LabelPeriod";
        LabelPeriod.Size = new Size(1040, 32);
        LabelPeriod.TabIndex = 0;
        LabelPeriod.Text = Strings.Upcoming_Period;
        //
        // ListBoxEvents
        //
        ListBoxEvents.Font = new Font("Segoe UI", 14.00F);
        ListBoxEvents.Location = new Point(24, 56);
        ListBoxEvents.Name = "ListBoxEvents";
        ListBoxEvents.Size = new Size(500, 520);
        ListBoxEvents.TabIndex = 1;
        ListBoxEvents.SelectedIndexChanged += ListBoxEvents_SelectedIndexChanged;
        //
        // LabelCategory
        //
        LabelCategory.Font = new Font("Segoe UI", 14.00F);
        LabelCategory.ForeColor = RockTheme.Label;
        LabelCategory.Location = new Point(544, 56);
        LabelCategory.Name = "LabelCategory";
        LabelCategory.Size = new Size(360, 28);
        LabelCategory.TabIndex = 2;
        LabelCategory.Text = Strings.Upcoming_LabelCategory_Text;
        //
        // ComboBoxCategory
        //
        ComboBoxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxCategory.Font = new Font("Segoe UI", 14.00F);
        ComboBoxCategory.Location = new Point(544, 92);
        ComboBoxCategory.Name = "ComboBoxCategory";
        ComboBoxCategory.Size = new Size(280, 33);
        ComboBoxCategory.TabIndex = 3;
        //
        // PanelSwatch
        //
        PanelSwatch.Location = new Point(840, 92);
        PanelSwatch.Name = "PanelSwatch";
        PanelSwatch.Size = new Size(48, 33);
        PanelSwatch.TabIndex = 5;
        //
        // LabelPreview
        //
        LabelPreview.Font = new Font("Segoe UI", 14.00F);
        LabelPreview.ForeColor = RockTheme.Label;
        LabelPreview.Location = new Point(544, 288);
        LabelPreview.Name = "LabelPreview";
        LabelPreview.Size = new Size(500, 28);
        LabelPreview.TabIndex = 6;
        LabelPreview.Text = Strings.Upcoming_LabelPreview_Text;
        //
        // TextBoxPreview
        //
        TextBoxPreview.Font = new Font("Segoe UI", 12.00F);
        TextBoxPreview.Location = new Point(544, 324);
        TextBoxPreview.Multiline = true;
        TextBoxPreview.Name = "TextBoxPreview";
        TextBoxPreview.ReadOnly = true;
        TextBoxPreview.ScrollBars = ScrollBars.Vertical;
        TextBoxPreview.Size = new Size(500, 220);
        TextBoxPreview.TabIndex = 7;
        //
        // FormUpcomingEvents
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(1100, 808);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormUpcomingEvents";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Upcoming_Form_Text;
        TopMost = true;
        ActiveControl = ComboBoxCategory;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
