using PrineZo.UI;

namespace PrineZo;

partial class FormWallCalendarSettings
{
    private System.ComponentModel.IContainer? components = null;

    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        TabsCalendar = new RockTabControl();
        TabPageDisplay = new TabPage();
        CardDisplay = new RockCardPanel();
        LabelExplanation = new Label();
        LabelMonitors = new Label();
        ListBoxDisplays = new ListBox();
        LabelSaved = new Label();
        ButtonIdentify = new RockPillButton();
        LabelIdle = new Label();
        NumericUpDownIdle = new NumericUpDown();
        LabelIdleUnit = new Label();
        LabelRefresh = new Label();
        NumericUpDownRefresh = new NumericUpDown();
        LabelRefreshUnit = new Label();
        LabelView = new Label();
        RadioButtonMonth = new RadioButton();
        RadioButtonWeek = new RadioButton();
        CheckBoxStart = new RockToggle();
        TabPageLook = new TabPage();
        CardLook = new RockCardPanel();
        LabelTheme = new Label();
        PanelTheme = new Panel();
        RadioButtonLight = new RadioButton();
        RadioButtonDark = new RadioButton();
        RadioButtonWindows = new RadioButton();
        LabelWallpaper = new Label();
        TextBoxWallpaper = new TextBox();
        ButtonWallpaperBrowse = new RockPillButton();
        ButtonWallpaperClear = new RockPillButton();
        ComboBoxWallpaperFit = new ComboBox();
        LabelOverlay = new Label();
        TrackBarOverlay = new TrackBar();
        LabelOverlayPercent = new Label();
        LabelFont = new Label();
        ButtonChooseFont = new RockPillButton();
        NumericUpDownFontSize = new NumericUpDown();
        LabelFontPreview = new Label();
        TabPageTouch = new TabPage();
        CardTouch = new RockCardPanel();
        LabelTouch = new Label();
        ButtonCalibrateTouch = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        ButtonModuleHelp = new RockPillButton();
        ButtonOpenDisplay = new RockPillButton();
        ButtonSave = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        TabsCalendar.SuspendLayout();
        TabPageDisplay.SuspendLayout();
        CardDisplay.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)NumericUpDownIdle).BeginInit();
        ((System.ComponentModel.ISupportInitialize)NumericUpDownRefresh).BeginInit();
        TabPageLook.SuspendLayout();
        CardLook.SuspendLayout();
        PanelTheme.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)TrackBarOverlay).BeginInit();
        ((System.ComponentModel.ISupportInitialize)NumericUpDownFontSize).BeginInit();
        TabPageTouch.SuspendLayout();
        CardTouch.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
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
        RockHeaderBar.Size = new Size(900, 64);
        RockHeaderBar.TabIndex = 0;
        // 
        // LabelBrand
        // 
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(180, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.WallCalendarSettings_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(360, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(520, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.WallCalendarSettings_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        // 
        // PanelBody
        // 
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(TabsCalendar);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(900, 344);
        PanelBody.TabIndex = 1;
        // 
        // TabsCalendar
        // 
        TabsCalendar.Controls.Add(TabPageDisplay);
        TabsCalendar.Controls.Add(TabPageLook);
        TabsCalendar.Controls.Add(TabPageTouch);
        TabsCalendar.Dock = DockStyle.Fill;
        TabsCalendar.Location = new Point(0, 0);
        TabsCalendar.Name = "TabsCalendar";
        TabsCalendar.SelectedIndex = 0;
        TabsCalendar.Size = new Size(900, 344);
        TabsCalendar.TabIndex = 0;
        // 
        // TabPageDisplay
        // 
        TabPageDisplay.BackColor = RockTheme.Page;
        TabPageDisplay.Controls.Add(CardDisplay);
        TabPageDisplay.Location = new Point(4, 52);
        TabPageDisplay.Name = "TabPageDisplay";
        TabPageDisplay.Size = new Size(892, 288);
        TabPageDisplay.TabIndex = 0;
        TabPageDisplay.Text = Strings.WallCalendarSettings_TabPageDisplay_Text;
        // 
        // CardDisplay
        // 
        CardDisplay.BackColor = RockTheme.Card;
        CardDisplay.Controls.Add(LabelExplanation);
        CardDisplay.Controls.Add(LabelMonitors);
        CardDisplay.Controls.Add(ListBoxDisplays);
        CardDisplay.Controls.Add(LabelSaved);
        CardDisplay.Controls.Add(ButtonIdentify);
        CardDisplay.Controls.Add(LabelIdle);
        CardDisplay.Controls.Add(NumericUpDownIdle);
        CardDisplay.Controls.Add(LabelIdleUnit);
        CardDisplay.Controls.Add(LabelRefresh);
        CardDisplay.Controls.Add(NumericUpDownRefresh);
        CardDisplay.Controls.Add(LabelRefreshUnit);
        CardDisplay.Controls.Add(LabelView);
        CardDisplay.Controls.Add(RadioButtonMonth);
        CardDisplay.Controls.Add(RadioButtonWeek);
        CardDisplay.Controls.Add(CheckBoxStart);
        CardDisplay.Dock = DockStyle.Fill;
        CardDisplay.Location = new Point(0, 0);
        CardDisplay.Name = "CardDisplay";
        CardDisplay.Size = new Size(892, 288);
        CardDisplay.TabIndex = 0;
        // 
        // LabelExplanation
        // 
        LabelExplanation.BackColor = RockTheme.Card;
        LabelExplanation.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelExplanation.ForeColor = RockTheme.Label;
        LabelExplanation.Location = new Point(16, 12);
        LabelExplanation.Name = "LabelExplanation";
        LabelExplanation.Size = new Size(860, 64);
        LabelExplanation.Text = Strings.WallCalendarSettings_LabelExplanation_Text;
        // 
        // LabelMonitors
        // 
        LabelMonitors.BackColor = RockTheme.Card;
        LabelMonitors.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelMonitors.ForeColor = RockTheme.Label;
        LabelMonitors.Location = new Point(16, 84);
        LabelMonitors.Name = "LabelMonitors";
        LabelMonitors.Size = new Size(400, 24);
        LabelMonitors.Text = Strings.WallCalendarSettings_LabelMonitors_Text;
        // 
        // ListBoxDisplays
        // 
        ListBoxDisplays.BackColor = Color.White;
        ListBoxDisplays.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListBoxDisplays.ForeColor = RockTheme.Label;
        ListBoxDisplays.IntegralHeight = false;
        ListBoxDisplays.Location = new Point(16, 108);
        ListBoxDisplays.Name = "ListBoxDisplays";
        ListBoxDisplays.Size = new Size(860, 80);
        ListBoxDisplays.SelectedIndexChanged += ListBoxDisplays_SelectedIndexChanged;
        // 
        // LabelSaved
        // 
        LabelSaved.BackColor = RockTheme.Card;
        LabelSaved.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSaved.ForeColor = RockTheme.Danger;
        LabelSaved.Location = new Point(16, 196);
        LabelSaved.Name = "LabelSaved";
        LabelSaved.Size = new Size(860, 28);
        LabelSaved.Text = "";
        // 
        // ButtonIdentify
        // 
        ButtonIdentify.BackColor = RockTheme.Card;
        ButtonIdentify.CenterText = true;
        ButtonIdentify.FlatStyle = FlatStyle.Flat;
        ButtonIdentify.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonIdentify.ForeColor = RockTheme.Header;
        ButtonIdentify.IsLight = true;
        ButtonIdentify.Location = new Point(16, 320);
        ButtonIdentify.Name = "ButtonIdentify";
        ButtonIdentify.Size = new Size(160, 48);
        ButtonIdentify.Text = Strings.WallCalendarSettings_ButtonIdentify_Text;
        ButtonIdentify.UseVisualStyleBackColor = false;
        ButtonIdentify.Click += ButtonIdentify_Click;
        // 
        // LabelIdle
        // 
        LabelIdle.BackColor = RockTheme.Card;
        LabelIdle.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelIdle.ForeColor = RockTheme.Label;
        LabelIdle.Location = new Point(16, 232);
        LabelIdle.Name = "LabelIdle";
        LabelIdle.Size = new Size(210, 32);
        LabelIdle.Text = Strings.WallCalendarSettings_LabelIdle_Text;
        LabelIdle.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // NumericUpDownIdle
        // 
        NumericUpDownIdle.BackColor = Color.White;
        NumericUpDownIdle.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        NumericUpDownIdle.ForeColor = RockTheme.Label;
        NumericUpDownIdle.Location = new Point(230, 232);
        NumericUpDownIdle.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
        NumericUpDownIdle.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        NumericUpDownIdle.Name = "NumericUpDownIdle";
        NumericUpDownIdle.Size = new Size(64, 29);
        NumericUpDownIdle.Value = new decimal(new int[] { 3, 0, 0, 0 });
        // 
        // LabelIdleUnit
        // 
        LabelIdleUnit.BackColor = RockTheme.Card;
        LabelIdleUnit.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelIdleUnit.ForeColor = RockTheme.Label;
        LabelIdleUnit.Location = new Point(300, 232);
        LabelIdleUnit.Name = "LabelIdleUnit";
        LabelIdleUnit.Size = new Size(72, 32);
        LabelIdleUnit.Text = Strings.WallCalendarSettings_LabelIdleUnit_Text;
        LabelIdleUnit.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelRefresh
        // 
        LabelRefresh.BackColor = RockTheme.Card;
        LabelRefresh.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelRefresh.ForeColor = RockTheme.Label;
        LabelRefresh.Location = new Point(390, 232);
        LabelRefresh.Name = "LabelRefresh";
        LabelRefresh.Size = new Size(132, 32);
        LabelRefresh.Text = Strings.WallCalendarSettings_LabelRefresh_Text;
        LabelRefresh.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // NumericUpDownRefresh
        // 
        NumericUpDownRefresh.BackColor = Color.White;
        NumericUpDownRefresh.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        NumericUpDownRefresh.ForeColor = RockTheme.Label;
        NumericUpDownRefresh.Location = new Point(526, 232);
        NumericUpDownRefresh.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
        NumericUpDownRefresh.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        NumericUpDownRefresh.Name = "NumericUpDownRefresh";
        NumericUpDownRefresh.Size = new Size(64, 29);
        NumericUpDownRefresh.Value = new decimal(new int[] { 5, 0, 0, 0 });
        // 
        // LabelRefreshUnit
        // 
        LabelRefreshUnit.BackColor = RockTheme.Card;
        LabelRefreshUnit.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelRefreshUnit.ForeColor = RockTheme.Label;
        LabelRefreshUnit.Location = new Point(590, 232);
        LabelRefreshUnit.Name = "LabelRefreshUnit";
        LabelRefreshUnit.Size = new Size(80, 32);
        LabelRefreshUnit.Text = Strings.WallCalendarSettings_LabelRefreshUnit_Text;
        LabelRefreshUnit.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelView
        // 
        LabelView.BackColor = RockTheme.Card;
        LabelView.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelView.ForeColor = RockTheme.Label;
        LabelView.Location = new Point(16, 276);
        LabelView.Name = "LabelView";
        LabelView.Size = new Size(80, 36);
        LabelView.Text = Strings.WallCalendarSettings_LabelView_Text;
        LabelView.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // RadioButtonMonth
        // 
        RadioButtonMonth.BackColor = RockTheme.Card;
        RadioButtonMonth.Checked = true;
        RadioButtonMonth.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        RadioButtonMonth.ForeColor = RockTheme.Label;
        RadioButtonMonth.Location = new Point(100, 276);
        RadioButtonMonth.Name = "RadioButtonMonth";
        RadioButtonMonth.Size = new Size(110, 36);
        RadioButtonMonth.TabStop = true;
        RadioButtonMonth.Text = Strings.WallCalendarSettings_RadioButtonMonth_Text;
        // 
        // RadioButtonWeek
        // 
        RadioButtonWeek.BackColor = RockTheme.Card;
        RadioButtonWeek.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        RadioButtonWeek.ForeColor = RockTheme.Label;
        RadioButtonWeek.Location = new Point(220, 276);
        RadioButtonWeek.Name = "RadioButtonWeek";
        RadioButtonWeek.Size = new Size(100, 36);
        RadioButtonWeek.Text = Strings.WallCalendarSettings_RadioButtonWeek_Text;
        // 
        // CheckBoxStart
        // 
        CheckBoxStart.BackColor = RockTheme.Card;
        CheckBoxStart.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        CheckBoxStart.ForeColor = RockTheme.Label;
        CheckBoxStart.Location = new Point(200, 324);
        CheckBoxStart.Name = "CheckBoxStart";
        CheckBoxStart.Size = new Size(420, 40);
        CheckBoxStart.Text = Strings.WallCalendarSettings_CheckBoxStart_Text;
        // 
        // TabPageLook
        // 
        TabPageLook.BackColor = RockTheme.Page;
        TabPageLook.Controls.Add(CardLook);
        TabPageLook.Location = new Point(4, 52);
        TabPageLook.Name = "TabPageLook";
        TabPageLook.Size = new Size(892, 288);
        TabPageLook.TabIndex = 1;
        TabPageLook.Text = Strings.WallCalendarSettings_TabPageLook_Text;
        // 
        // CardLook
        // 
        CardLook.BackColor = RockTheme.Card;
        CardLook.Controls.Add(LabelTheme);
        CardLook.Controls.Add(PanelTheme);
        CardLook.Controls.Add(LabelWallpaper);
        CardLook.Controls.Add(TextBoxWallpaper);
        CardLook.Controls.Add(ButtonWallpaperBrowse);
        CardLook.Controls.Add(ButtonWallpaperClear);
        CardLook.Controls.Add(ComboBoxWallpaperFit);
        CardLook.Controls.Add(LabelOverlay);
        CardLook.Controls.Add(TrackBarOverlay);
        CardLook.Controls.Add(LabelOverlayPercent);
        CardLook.Controls.Add(LabelFont);
        CardLook.Controls.Add(ButtonChooseFont);
        CardLook.Controls.Add(NumericUpDownFontSize);
        CardLook.Controls.Add(LabelFontPreview);
        CardLook.Dock = DockStyle.Fill;
        CardLook.Location = new Point(0, 0);
        CardLook.Name = "CardLook";
        CardLook.Size = new Size(892, 288);
        CardLook.TabIndex = 0;
        // 
        // LabelTheme
        // 
        LabelTheme.BackColor = RockTheme.Card;
        LabelTheme.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelTheme.ForeColor = RockTheme.Label;
        LabelTheme.Location = new Point(16, 16);
        LabelTheme.Name = "LabelTheme";
        LabelTheme.Size = new Size(70, 32);
        LabelTheme.Text = Strings.WallCalendarSettings_LabelTheme_Text;
        LabelTheme.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // PanelTheme
        // 
        PanelTheme.BackColor = RockTheme.Card;
        PanelTheme.Controls.Add(RadioButtonLight);
        PanelTheme.Controls.Add(RadioButtonDark);
        PanelTheme.Controls.Add(RadioButtonWindows);
        PanelTheme.Location = new Point(90, 12);
        PanelTheme.Name = "PanelTheme";
        PanelTheme.Size = new Size(620, 40);
        // 
        // RadioButtonLight
        // 
        RadioButtonLight.BackColor = RockTheme.Card;
        RadioButtonLight.Checked = true;
        RadioButtonLight.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        RadioButtonLight.ForeColor = RockTheme.Label;
        RadioButtonLight.Location = new Point(0, 4);
        RadioButtonLight.Name = "RadioButtonLight";
        RadioButtonLight.Size = new Size(100, 32);
        RadioButtonLight.TabStop = true;
        RadioButtonLight.Text = Strings.WallCalendarSettings_RadioButtonLight_Text;
        // 
        // RadioButtonDark
        // 
        RadioButtonDark.BackColor = RockTheme.Card;
        RadioButtonDark.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        RadioButtonDark.ForeColor = RockTheme.Label;
        RadioButtonDark.Location = new Point(110, 4);
        RadioButtonDark.Name = "RadioButtonDark";
        RadioButtonDark.Size = new Size(100, 32);
        RadioButtonDark.Text = Strings.WallCalendarSettings_RadioButtonDark_Text;
        // 
        // RadioButtonWindows
        // 
        RadioButtonWindows.BackColor = RockTheme.Card;
        RadioButtonWindows.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        RadioButtonWindows.ForeColor = RockTheme.Label;
        RadioButtonWindows.Location = new Point(220, 4);
        RadioButtonWindows.Name = "RadioButtonWindows";
        RadioButtonWindows.Size = new Size(220, 32);
        RadioButtonWindows.Text = Strings.WallCalendarSettings_RadioButtonWindows_Text;
        // 
        // LabelWallpaper
        // 
        LabelWallpaper.BackColor = RockTheme.Card;
        LabelWallpaper.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelWallpaper.ForeColor = RockTheme.Label;
        LabelWallpaper.Location = new Point(16, 68);
        LabelWallpaper.Name = "LabelWallpaper";
        LabelWallpaper.Size = new Size(100, 32);
        LabelWallpaper.Text = Strings.WallCalendarSettings_LabelWallpaper_Text;
        LabelWallpaper.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // TextBoxWallpaper
        // 
        TextBoxWallpaper.BackColor = Color.White;
        TextBoxWallpaper.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxWallpaper.ForeColor = RockTheme.Label;
        TextBoxWallpaper.Location = new Point(120, 68);
        TextBoxWallpaper.Name = "TextBoxWallpaper";
        TextBoxWallpaper.ReadOnly = true;
        TextBoxWallpaper.Size = new Size(250, 29);
        // 
        // ButtonWallpaperBrowse
        // 
        ButtonWallpaperBrowse.BackColor = RockTheme.Card;
        ButtonWallpaperBrowse.CenterText = true;
        ButtonWallpaperBrowse.FlatStyle = FlatStyle.Flat;
        ButtonWallpaperBrowse.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonWallpaperBrowse.ForeColor = RockTheme.Header;
        ButtonWallpaperBrowse.IsLight = true;
        ButtonWallpaperBrowse.Location = new Point(382, 62);
        ButtonWallpaperBrowse.Name = "ButtonWallpaperBrowse";
        ButtonWallpaperBrowse.Size = new Size(120, 48);
        ButtonWallpaperBrowse.Text = Strings.WallCalendarSettings_ButtonWallpaperBrowse_Text;
        ButtonWallpaperBrowse.UseVisualStyleBackColor = false;
        ButtonWallpaperBrowse.Click += ButtonWallpaperBrowse_Click;
        // 
        // ButtonWallpaperClear
        // 
        ButtonWallpaperClear.BackColor = RockTheme.Card;
        ButtonWallpaperClear.CenterText = true;
        ButtonWallpaperClear.FlatStyle = FlatStyle.Flat;
        ButtonWallpaperClear.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonWallpaperClear.ForeColor = RockTheme.Header;
        ButtonWallpaperClear.IsLight = true;
        ButtonWallpaperClear.Location = new Point(514, 62);
        ButtonWallpaperClear.Name = "ButtonWallpaperClear";
        ButtonWallpaperClear.Size = new Size(120, 48);
        ButtonWallpaperClear.Text = Strings.WallCalendarSettings_ButtonWallpaperClear_Text;
        ButtonWallpaperClear.UseVisualStyleBackColor = false;
        ButtonWallpaperClear.Click += ButtonWallpaperClear_Click;
        // 
        // ComboBoxWallpaperFit
        // 
        ComboBoxWallpaperFit.BackColor = Color.White;
        ComboBoxWallpaperFit.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxWallpaperFit.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboBoxWallpaperFit.ForeColor = RockTheme.Label;
        ComboBoxWallpaperFit.Items.AddRange(new object[] { "Fill", "Stretch", "Center" });
        ComboBoxWallpaperFit.Location = new Point(646, 68);
        ComboBoxWallpaperFit.Name = "ComboBoxWallpaperFit";
        ComboBoxWallpaperFit.Size = new Size(220, 29);
        ComboBoxWallpaperFit.SelectedIndex = 0;
        // 
        // LabelOverlay
        // 
        LabelOverlay.BackColor = RockTheme.Card;
        LabelOverlay.Enabled = false;
        LabelOverlay.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelOverlay.ForeColor = RockTheme.Label;
        LabelOverlay.Location = new Point(16, 124);
        LabelOverlay.Name = "LabelOverlay";
        LabelOverlay.Size = new Size(176, 32);
        LabelOverlay.Text = Strings.WallCalendarSettings_LabelOverlay_Text;
        LabelOverlay.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // TrackBarOverlay
        // 
        TrackBarOverlay.BackColor = RockTheme.Card;
        TrackBarOverlay.Enabled = false;
        TrackBarOverlay.LargeChange = 10;
        TrackBarOverlay.Location = new Point(196, 116);
        TrackBarOverlay.Minimum = 0;
        TrackBarOverlay.Maximum = 100;
        TrackBarOverlay.Name = "TrackBarOverlay";
        TrackBarOverlay.Size = new Size(496, 45);
        TrackBarOverlay.TickFrequency = 10;
        TrackBarOverlay.Value = 70;
        TrackBarOverlay.ValueChanged += TrackBarOverlay_ValueChanged;
        // 
        // LabelOverlayPercent
        // 
        LabelOverlayPercent.BackColor = RockTheme.Card;
        LabelOverlayPercent.Enabled = false;
        LabelOverlayPercent.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelOverlayPercent.ForeColor = RockTheme.Label;
        LabelOverlayPercent.Location = new Point(700, 124);
        LabelOverlayPercent.Name = "LabelOverlayPercent";
        LabelOverlayPercent.Size = new Size(72, 32);
        LabelOverlayPercent.Text = "70%";
        LabelOverlayPercent.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelFont
        // 
        LabelFont.BackColor = RockTheme.Card;
        LabelFont.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelFont.ForeColor = RockTheme.Label;
        LabelFont.Location = new Point(16, 184);
        LabelFont.Name = "LabelFont";
        LabelFont.Size = new Size(60, 32);
        LabelFont.Text = Strings.WallCalendarSettings_LabelFont_Text;
        LabelFont.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // ButtonChooseFont
        // 
        ButtonChooseFont.BackColor = RockTheme.Card;
        ButtonChooseFont.CenterText = true;
        ButtonChooseFont.FlatStyle = FlatStyle.Flat;
        ButtonChooseFont.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonChooseFont.ForeColor = RockTheme.Header;
        ButtonChooseFont.IsLight = true;
        ButtonChooseFont.Location = new Point(80, 176);
        ButtonChooseFont.Name = "ButtonChooseFont";
        ButtonChooseFont.Size = new Size(200, 48);
        ButtonChooseFont.Text = Strings.WallCalendarSettings_ButtonChooseFont_Text;
        ButtonChooseFont.UseVisualStyleBackColor = false;
        ButtonChooseFont.Click += ButtonChooseFont_Click;
        // 
        // NumericUpDownFontSize
        // 
        NumericUpDownFontSize.BackColor = Color.White;
        NumericUpDownFontSize.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        NumericUpDownFontSize.ForeColor = RockTheme.Label;
        NumericUpDownFontSize.Location = new Point(280, 184);
        NumericUpDownFontSize.Maximum = new decimal(new int[] { 96, 0, 0, 0 });
        NumericUpDownFontSize.Minimum = new decimal(new int[] { 8, 0, 0, 0 });
        NumericUpDownFontSize.Name = "NumericUpDownFontSize";
        NumericUpDownFontSize.Size = new Size(72, 29);
        NumericUpDownFontSize.Value = new decimal(new int[] { 14, 0, 0, 0 });
        NumericUpDownFontSize.ValueChanged += NumericUpDownFontSize_ValueChanged;
        // 
        // LabelFontPreview
        // 
        LabelFontPreview.AutoEllipsis = true;
        LabelFontPreview.BackColor = Color.White;
        LabelFontPreview.BorderStyle = BorderStyle.FixedSingle;
        LabelFontPreview.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelFontPreview.ForeColor = RockTheme.Label;
        LabelFontPreview.Location = new Point(364, 176);
        LabelFontPreview.Name = "LabelFontPreview";
        LabelFontPreview.Padding = new Padding(8, 0, 8, 0);
        LabelFontPreview.Size = new Size(500, 44);
        LabelFontPreview.Text = Strings.WallCalendarSettings_LabelFontPreview_Text;
        LabelFontPreview.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // TabPageTouch
        // 
        TabPageTouch.BackColor = RockTheme.Page;
        TabPageTouch.Controls.Add(CardTouch);
        TabPageTouch.Location = new Point(4, 52);
        TabPageTouch.Name = "TabPageTouch";
        TabPageTouch.Size = new Size(892, 288);
        TabPageTouch.TabIndex = 2;
        TabPageTouch.Text = Strings.WallCalendarSettings_TabPageTouch_Text;
        // 
        // CardTouch
        // 
        CardTouch.BackColor = RockTheme.Card;
        CardTouch.Controls.Add(LabelTouch);
        CardTouch.Controls.Add(ButtonCalibrateTouch);
        CardTouch.Dock = DockStyle.Fill;
        CardTouch.Location = new Point(0, 0);
        CardTouch.Name = "CardTouch";
        CardTouch.Size = new Size(892, 288);
        CardTouch.TabIndex = 0;
        // 
        // LabelTouch
        // 
        LabelTouch.BackColor = RockTheme.Card;
        LabelTouch.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelTouch.ForeColor = RockTheme.Label;
        LabelTouch.Location = new Point(16, 20);
        LabelTouch.Name = "LabelTouch";
        LabelTouch.Size = new Size(860, 48);
        LabelTouch.Text = Strings.WallCalendarSettings_LabelTouch_Text;
        LabelTouch.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // ButtonCalibrateTouch
        // 
        ButtonCalibrateTouch.BackColor = RockTheme.Card;
        ButtonCalibrateTouch.CenterText = true;
        ButtonCalibrateTouch.FlatStyle = FlatStyle.Flat;
        ButtonCalibrateTouch.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCalibrateTouch.ForeColor = RockTheme.Header;
        ButtonCalibrateTouch.IsLight = true;
        ButtonCalibrateTouch.Location = new Point(16, 80);
        ButtonCalibrateTouch.Name = "ButtonCalibrateTouch";
        ButtonCalibrateTouch.Size = new Size(340, 48);
        ButtonCalibrateTouch.Text = Strings.WallCalendarSettings_ButtonCalibrateTouch_Text;
        ButtonCalibrateTouch.UseVisualStyleBackColor = false;
        ButtonCalibrateTouch.Click += ButtonCalibrateTouch_Click;
        // 
        // RockBottomBar
        // 
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonModuleHelp);
        RockBottomBar.Controls.Add(ButtonOpenDisplay);
        RockBottomBar.Controls.Add(ButtonSave);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 408);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(900, 72);
        RockBottomBar.TabIndex = 2;
        // 
        // ButtonModuleHelp
        // 
        ButtonModuleHelp.BackColor = RockTheme.Header;
        ButtonModuleHelp.CenterText = true;
        ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
        ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonModuleHelp.ForeColor = RockTheme.Danger;
        ButtonModuleHelp.IsDanger = true;
        ButtonModuleHelp.Location = new Point(594, 12);
        ButtonModuleHelp.Name = "ButtonModuleHelp";
        ButtonModuleHelp.Size = new Size(120, 48);
        ButtonModuleHelp.TabIndex = 0;
        ButtonModuleHelp.Text = Strings.WallCalendarSettings_ButtonModuleHelp_Text;
        ButtonModuleHelp.UseVisualStyleBackColor = false;
        ButtonModuleHelp.Click += ButtonModuleHelp_Click;
        // 
        // ButtonOpenDisplay
        // 
        ButtonOpenDisplay.BackColor = RockTheme.Header;
        ButtonOpenDisplay.CenterText = true;
        ButtonOpenDisplay.FlatStyle = FlatStyle.Flat;
        ButtonOpenDisplay.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonOpenDisplay.ForeColor = RockTheme.Header;
        ButtonOpenDisplay.IsLight = true;
        ButtonOpenDisplay.Location = new Point(16, 12);
        ButtonOpenDisplay.Name = "ButtonOpenDisplay";
        ButtonOpenDisplay.Size = new Size(280, 48);
        ButtonOpenDisplay.Text = Strings.WallCalendarSettings_ButtonOpenDisplay_Text;
        ButtonOpenDisplay.UseVisualStyleBackColor = false;
        ButtonOpenDisplay.Click += ButtonOpenDisplay_Click;
        // 
        // ButtonSave
        // 
        ButtonSave.BackColor = RockTheme.Header;
        ButtonSave.CenterText = true;
        ButtonSave.FlatStyle = FlatStyle.Flat;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSave.ForeColor = Color.White;
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new Point(308, 12);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new Size(160, 48);
        ButtonSave.Text = Strings.WallCalendarSettings_ButtonSave_Text;
        ButtonSave.UseVisualStyleBackColor = false;
        ButtonSave.Click += ButtonSave_Click;
        // 
        // ButtonClose
        // 
        ButtonClose.BackColor = RockTheme.Header;
        ButtonClose.CenterText = true;
        ButtonClose.FlatStyle = FlatStyle.Flat;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(728, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.WallCalendarSettings_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        // 
        // FormWallCalendarSettings
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(900, 600);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormWallCalendarSettings";
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.WallCalendarSettings_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        TabsCalendar.ResumeLayout(false);
        TabPageDisplay.ResumeLayout(false);
        CardDisplay.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)NumericUpDownIdle).EndInit();
        ((System.ComponentModel.ISupportInitialize)NumericUpDownRefresh).EndInit();
        TabPageLook.ResumeLayout(false);
        CardLook.ResumeLayout(false);
        PanelTheme.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)TrackBarOverlay).EndInit();
        ((System.ComponentModel.ISupportInitialize)NumericUpDownFontSize).EndInit();
        TabPageTouch.ResumeLayout(false);
        CardTouch.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private RockTabControl TabsCalendar;
    private TabPage TabPageDisplay;
    private RockCardPanel CardDisplay;
    private Label LabelExplanation;
    private Label LabelMonitors;
    private ListBox ListBoxDisplays;
    private Label LabelSaved;
    private RockPillButton ButtonIdentify;
    private Label LabelIdle;
    private NumericUpDown NumericUpDownIdle;
    private Label LabelIdleUnit;
    private Label LabelRefresh;
    private NumericUpDown NumericUpDownRefresh;
    private Label LabelRefreshUnit;
    private Label LabelView;
    private RadioButton RadioButtonMonth;
    private RadioButton RadioButtonWeek;
    private RockToggle CheckBoxStart;
    private TabPage TabPageLook;
    private RockCardPanel CardLook;
    private Label LabelTheme;
    private Panel PanelTheme;
    private RadioButton RadioButtonLight;
    private RadioButton RadioButtonDark;
    private RadioButton RadioButtonWindows;
    private Label LabelWallpaper;
    private TextBox TextBoxWallpaper;
    private RockPillButton ButtonWallpaperBrowse;
    private RockPillButton ButtonWallpaperClear;
    private ComboBox ComboBoxWallpaperFit;
    private Label LabelOverlay;
    private TrackBar TrackBarOverlay;
    private Label LabelOverlayPercent;
    private Label LabelFont;
    private RockPillButton ButtonChooseFont;
    private NumericUpDown NumericUpDownFontSize;
    private Label LabelFontPreview;
    private TabPage TabPageTouch;
    private RockCardPanel CardTouch;
    private Label LabelTouch;
    private RockPillButton ButtonCalibrateTouch;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonModuleHelp;
    private RockPillButton ButtonOpenDisplay;
    private RockPillButton ButtonSave;
    private RockPillButton ButtonClose;
}
