using PrineZo.HelpForms;
using PrineZo.UI;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormSermonEntry
    {
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand, LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
        private Label LabelTitle;
        private TextBox TextBoxTitle;
        private Label LabelServiceDate;
        private DateTimePicker DateTimePickerServiceDate;
        private Label LabelServiceType;
        private ComboBox ComboBoxServiceType;
        private Label LabelSpeaker;
        private TextBox TextBoxSpeaker;
        private Label LabelScripture;
        private TextBox TextBoxScripture;
        private RockPillButton ButtonMicScripture;
        private Label LabelPoints;
        private RockPillButton ButtonAddPoint;
        private Panel PanelPoints;
        private FlowLayoutPanel FlowPoints;
        private Label LabelConclusion;
        private TextBox TextBoxConclusion;
        private RockPillButton ButtonMicConclusion;
        private Label LabelStatus;
        private LinkLabel LinkOpenWebsite;
        private RockPillButton ButtonSave, ButtonClose, ButtonHelp;
        private Label LabelFormat;
        private ComboBox ComboBoxFormat;
        #region Format sections: expository, narrative, topical, series, devotional
        private Panel PanelExpository;
        private Label LabelPassages;
        private RockPillButton ButtonAddPassage;
        private FlowLayoutPanel FlowPassages;

        private Panel PanelNarrative;
        private Label LabelScenes;
        private RockPillButton ButtonAddScene;
        private FlowLayoutPanel FlowScenes;
        private Label LabelLesson;
        private TextBox TextBoxLesson;
        private RockPillButton ButtonMicLesson;

        private Panel PanelTopical;
        private Label LabelTheme;
        private TextBox TextBoxTheme;
        private RockPillButton ButtonMicTheme;
        private Label LabelTopicalPassages;
        private RockPillButton ButtonAddTopicalPassage;
        private FlowLayoutPanel FlowTopical;
        private Label LabelSummary;
        private TextBox TextBoxSummary;
        private RockPillButton ButtonMicSummary;

        private Panel PanelSeries;
        private Label LabelSeries;
        private ComboBox ComboBoxSeries;
        private Label LabelSeriesLook;
        private TextBox TextBoxSeriesLook;
        private RockPillButton ButtonBrowseLook;
        private Label LabelTitleGraphic;
        private TextBox TextBoxTitleGraphic;
        private RockPillButton ButtonBrowseGraphic;
        private Label LabelRecap;
        private TextBox TextBoxRecap;
        private RockPillButton ButtonMicRecap;
        private Label LabelThisMessage;
        private TextBox TextBoxThisMessage;
        private RockPillButton ButtonMicThisMessage;

        private Panel PanelDevotional;
        private Label LabelSlides;
        private RockPillButton ButtonAddSlide;
        private FlowLayoutPanel FlowSlides;

        private Label LabelInvitation;
        private TextBox TextBoxInvitation;
        private RockPillButton ButtonMicInvitation;
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RockBottomBar = new RockBottomBar();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelFormat = new Label();
            ComboBoxFormat = new ComboBox();

            PanelExpository = new Panel();
            LabelPassages = new Label();
            ButtonAddPassage = new RockPillButton();
            FlowPassages = new FlowLayoutPanel();

            PanelNarrative = new Panel();
            LabelScenes = new Label();
            ButtonAddScene = new RockPillButton();
            FlowScenes = new FlowLayoutPanel();
            LabelLesson = new Label();
            TextBoxLesson = new TextBox();
            ButtonMicLesson = new RockPillButton();

            PanelTopical = new Panel();
            LabelTheme = new Label();
            TextBoxTheme = new TextBox();
            ButtonMicTheme = new RockPillButton();
            LabelTopicalPassages = new Label();
            ButtonAddTopicalPassage = new RockPillButton();
            FlowTopical = new FlowLayoutPanel();
            LabelSummary = new Label();
            TextBoxSummary = new TextBox();
            ButtonMicSummary = new RockPillButton();

            PanelSeries = new Panel();
            LabelSeries = new Label();
            ComboBoxSeries = new ComboBox();
            LabelSeriesLook = new Label();
            TextBoxSeriesLook = new TextBox();
            ButtonBrowseLook = new RockPillButton();
            LabelTitleGraphic = new Label();
            TextBoxTitleGraphic = new TextBox();
            ButtonBrowseGraphic = new RockPillButton();
            LabelRecap = new Label();
            TextBoxRecap = new TextBox();
            ButtonMicRecap = new RockPillButton();
            LabelThisMessage = new Label();
            TextBoxThisMessage = new TextBox();
            ButtonMicThisMessage = new RockPillButton();

            PanelDevotional = new Panel();
            LabelSlides = new Label();
            ButtonAddSlide = new RockPillButton();
            FlowSlides = new FlowLayoutPanel();

            LabelInvitation = new Label();
            TextBoxInvitation = new TextBox();
            ButtonMicInvitation = new RockPillButton();
            LabelTitle = new Label();
            TextBoxTitle = new TextBox();
            LabelServiceDate = new Label();
            DateTimePickerServiceDate = new DateTimePicker();
            LabelServiceType = new Label();
            ComboBoxServiceType = new ComboBox();
            LabelSpeaker = new Label();
            TextBoxSpeaker = new TextBox();
            LabelScripture = new Label();
            TextBoxScripture = new TextBox();
            ButtonMicScripture = new RockPillButton();
            LabelPoints = new Label();
            ButtonAddPoint = new RockPillButton();
            PanelPoints = new Panel();
            FlowPoints = new FlowLayoutPanel();
            LabelConclusion = new Label();
            TextBoxConclusion = new TextBox();
            ButtonMicConclusion = new RockPillButton();
            LabelStatus = new Label();
            LinkOpenWebsite = new LinkLabel();
            ButtonSave = new RockPillButton();
            ButtonClose = new RockPillButton();
            ButtonHelp = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            PanelPoints.SuspendLayout();
            PanelExpository.SuspendLayout();
            PanelNarrative.SuspendLayout();
            PanelTopical.SuspendLayout();
            PanelSeries.SuspendLayout();
            PanelDevotional.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1040, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.SermonEntry_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(770, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.SermonEntry_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LinkOpenWebsite);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Controls.Add(ButtonMicInvitation);
            PanelBody.Controls.Add(TextBoxInvitation);
            PanelBody.Controls.Add(LabelInvitation);
            PanelBody.Controls.Add(PanelDevotional);
            PanelBody.Controls.Add(PanelSeries);
            PanelBody.Controls.Add(PanelTopical);
            PanelBody.Controls.Add(PanelNarrative);
            PanelBody.Controls.Add(PanelExpository);
            PanelBody.Controls.Add(ButtonMicConclusion);
            PanelBody.Controls.Add(TextBoxConclusion);
            PanelBody.Controls.Add(LabelConclusion);
            PanelBody.Controls.Add(PanelPoints);
            PanelBody.Controls.Add(ButtonAddPoint);
            PanelBody.Controls.Add(LabelPoints);
            PanelBody.Controls.Add(ButtonMicScripture);
            PanelBody.Controls.Add(TextBoxScripture);
            PanelBody.Controls.Add(LabelScripture);
            PanelBody.Controls.Add(TextBoxSpeaker);
            PanelBody.Controls.Add(LabelSpeaker);
            PanelBody.Controls.Add(ComboBoxServiceType);
            PanelBody.Controls.Add(LabelServiceType);
            PanelBody.Controls.Add(DateTimePickerServiceDate);
            PanelBody.Controls.Add(LabelServiceDate);
            PanelBody.Controls.Add(TextBoxTitle);
            PanelBody.Controls.Add(LabelTitle);
            PanelBody.Controls.Add(ComboBoxFormat);
            PanelBody.Controls.Add(LabelFormat);
            PanelBody.AutoScroll = true;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new System.Drawing.Size(1040, 944);
            PanelBody.TabIndex = 1;
            // 
            // LabelFormat
            // 
            LabelFormat.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelFormat.Location = new System.Drawing.Point(16, 8);
            LabelFormat.Name = "LabelFormat";
            LabelFormat.Size = new System.Drawing.Size(140, 24);
            LabelFormat.TabIndex = 22;
            LabelFormat.Text = Strings.SermonEntry_LabelFormat_Text;
            // 
            // ComboBoxFormat
            // 
            ComboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFormat.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ComboBoxFormat.Location = new System.Drawing.Point(160, 4);
            ComboBoxFormat.Name = "ComboBoxFormat";
            ComboBoxFormat.Size = new System.Drawing.Size(480, 29);
            ComboBoxFormat.TabIndex = 23;
            // 
            // LabelTitle
            // 
            LabelTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelTitle.Location = new System.Drawing.Point(16, 44);
            LabelTitle.Name = "LabelTitle";
            LabelTitle.Size = new System.Drawing.Size(120, 24);
            LabelTitle.TabIndex = 0;
            LabelTitle.Text = Strings.SermonEntry_LabelTitle_Text;
            // 
            // TextBoxTitle
            // 
            TextBoxTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxTitle.Location = new System.Drawing.Point(16, 68);
            TextBoxTitle.Name = "TextBoxTitle";
            TextBoxTitle.Size = new System.Drawing.Size(1008, 29);
            TextBoxTitle.TabIndex = 1;
            // 
            // LabelServiceDate
            // 
            LabelServiceDate.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelServiceDate.Location = new System.Drawing.Point(16, 108);
            LabelServiceDate.Name = "LabelServiceDate";
            LabelServiceDate.Size = new System.Drawing.Size(140, 24);
            LabelServiceDate.TabIndex = 2;
            LabelServiceDate.Text = Strings.SermonEntry_LabelServiceDate_Text;
            // 
            // DateTimePickerServiceDate
            // 
            DateTimePickerServiceDate.CustomFormat = "MMMM d, yyyy";
            DateTimePickerServiceDate.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            DateTimePickerServiceDate.Format = DateTimePickerFormat.Custom;
            DateTimePickerServiceDate.Location = new System.Drawing.Point(160, 104);
            DateTimePickerServiceDate.Name = "DateTimePickerServiceDate";
            DateTimePickerServiceDate.Size = new System.Drawing.Size(240, 29);
            DateTimePickerServiceDate.TabIndex = 3;
            // 
            // LabelServiceType
            // 
            LabelServiceType.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelServiceType.Location = new System.Drawing.Point(420, 108);
            LabelServiceType.Name = "LabelServiceType";
            LabelServiceType.Size = new System.Drawing.Size(130, 24);
            LabelServiceType.TabIndex = 4;
            LabelServiceType.Text = Strings.SermonEntry_LabelServiceType_Text;
            // 
            // ComboBoxServiceType
            // 
            ComboBoxServiceType.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxServiceType.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ComboBoxServiceType.Location = new System.Drawing.Point(560, 104);
            ComboBoxServiceType.Name = "ComboBoxServiceType";
            ComboBoxServiceType.Size = new System.Drawing.Size(360, 29);
            ComboBoxServiceType.TabIndex = 5;
            // 
            // LabelSpeaker
            // 
            LabelSpeaker.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelSpeaker.Location = new System.Drawing.Point(16, 144);
            LabelSpeaker.Name = "LabelSpeaker";
            LabelSpeaker.Size = new System.Drawing.Size(120, 24);
            LabelSpeaker.TabIndex = 6;
            LabelSpeaker.Text = Strings.SermonEntry_LabelSpeaker_Text;
            // 
            // TextBoxSpeaker
            // 
            TextBoxSpeaker.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxSpeaker.Location = new System.Drawing.Point(160, 140);
            TextBoxSpeaker.Name = "TextBoxSpeaker";
            TextBoxSpeaker.Size = new System.Drawing.Size(760, 29);
            TextBoxSpeaker.TabIndex = 7;
            // 
            // LabelScripture
            // 
            LabelScripture.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelScripture.Location = new System.Drawing.Point(16, 180);
            LabelScripture.Name = "LabelScripture";
            LabelScripture.Size = new System.Drawing.Size(200, 24);
            LabelScripture.TabIndex = 8;
            LabelScripture.Text = Strings.SermonEntry_LabelScripture_Text;
            // 
            // TextBoxScripture
            // 
            TextBoxScripture.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxScripture.Location = new System.Drawing.Point(16, 204);
            TextBoxScripture.Multiline = true;
            TextBoxScripture.Name = "TextBoxScripture";
            TextBoxScripture.ScrollBars = ScrollBars.Vertical;
            TextBoxScripture.Size = new System.Drawing.Size(860, 64);
            TextBoxScripture.TabIndex = 9;
            // 
            // ButtonMicScripture
            // 
            ButtonMicScripture.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonMicScripture.FlatStyle = FlatStyle.Popup;
            ButtonMicScripture.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonMicScripture.Location = new System.Drawing.Point(888, 204);
            ButtonMicScripture.Name = "ButtonMicScripture";
            ButtonMicScripture.CenterText = true;
            ButtonMicScripture.IsLight = true;
            ButtonMicScripture.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMicScripture.Size = new System.Drawing.Size(120, 36);
            ButtonMicScripture.TabIndex = 10;
            ButtonMicScripture.Text = Strings.SermonEntry_ButtonMicScripture_Text;
            ButtonMicScripture.UseVisualStyleBackColor = false;
            ButtonMicScripture.Click += ButtonMicScripture_Click;
            // 
            // LabelPoints
            // 
            LabelPoints.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelPoints.Location = new System.Drawing.Point(16, 280);
            LabelPoints.Name = "LabelPoints";
            LabelPoints.Size = new System.Drawing.Size(80, 24);
            LabelPoints.TabIndex = 11;
            LabelPoints.Text = Strings.SermonEntry_LabelPoints_Text;
            // 
            // ButtonAddPoint
            // 
            ButtonAddPoint.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonAddPoint.FlatStyle = FlatStyle.Popup;
            ButtonAddPoint.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonAddPoint.Location = new System.Drawing.Point(140, 272);
            ButtonAddPoint.Name = "ButtonAddPoint";
            ButtonAddPoint.CenterText = true;
            ButtonAddPoint.IsLight = true;
            ButtonAddPoint.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonAddPoint.Size = new System.Drawing.Size(140, 36);
            ButtonAddPoint.TabIndex = 12;
            ButtonAddPoint.Text = Strings.SermonEntry_ButtonAddPoint_Text;
            ButtonAddPoint.UseVisualStyleBackColor = false;
            ButtonAddPoint.Click += ButtonAddPoint_Click;
            // 
            // PanelPoints
            // 
            PanelPoints.AutoScroll = true;
            PanelPoints.BackColor = RockTheme.Page;
            PanelPoints.Controls.Add(FlowPoints);
            PanelPoints.Location = new System.Drawing.Point(16, 312);
            PanelPoints.Name = "PanelPoints";
            PanelPoints.Size = new System.Drawing.Size(1008, 248);
            PanelPoints.TabIndex = 13;
            // 
            // FlowPoints
            // 
            FlowPoints.AutoSize = true;
            FlowPoints.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowPoints.FlowDirection = FlowDirection.TopDown;
            FlowPoints.Location = new System.Drawing.Point(0, 0);
            FlowPoints.Margin = new Padding(0);
            FlowPoints.Name = "FlowPoints";
            FlowPoints.Size = new System.Drawing.Size(980, 0);
            FlowPoints.TabIndex = 0;
            FlowPoints.WrapContents = false;
            // 
            // LabelConclusion
            // 
            LabelConclusion.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelConclusion.Location = new System.Drawing.Point(16, 568);
            LabelConclusion.Name = "LabelConclusion";
            LabelConclusion.Size = new System.Drawing.Size(160, 24);
            LabelConclusion.TabIndex = 14;
            LabelConclusion.Text = Strings.SermonEntry_LabelConclusion_Text;
            // 
            // TextBoxConclusion
            // 
            TextBoxConclusion.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxConclusion.Location = new System.Drawing.Point(16, 592);
            TextBoxConclusion.Multiline = true;
            TextBoxConclusion.Name = "TextBoxConclusion";
            TextBoxConclusion.ScrollBars = ScrollBars.Vertical;
            TextBoxConclusion.Size = new System.Drawing.Size(860, 64);
            TextBoxConclusion.TabIndex = 15;
            // 
            // ButtonMicConclusion
            // 
            ButtonMicConclusion.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonMicConclusion.FlatStyle = FlatStyle.Popup;
            ButtonMicConclusion.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonMicConclusion.Location = new System.Drawing.Point(888, 592);
            ButtonMicConclusion.Name = "ButtonMicConclusion";
            ButtonMicConclusion.CenterText = true;
            ButtonMicConclusion.IsLight = true;
            ButtonMicConclusion.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMicConclusion.Size = new System.Drawing.Size(120, 36);
            ButtonMicConclusion.TabIndex = 16;
            ButtonMicConclusion.Text = Strings.SermonEntry_ButtonMicConclusion_Text;
            ButtonMicConclusion.UseVisualStyleBackColor = false;
            ButtonMicConclusion.Click += ButtonMicConclusion_Click;
            // 
            // LabelStatus
            // 
            LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelStatus.Location = new System.Drawing.Point(16, 800);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(640, 28);
            LabelStatus.TabIndex = 17;
            // 
            // LinkOpenWebsite
            // 
            LinkOpenWebsite.AutoSize = true;
            LinkOpenWebsite.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LinkOpenWebsite.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            LinkOpenWebsite.Location = new System.Drawing.Point(680, 804);
            LinkOpenWebsite.Name = "LinkOpenWebsite";
            LinkOpenWebsite.Size = new System.Drawing.Size(139, 21);
            LinkOpenWebsite.TabIndex = 18;
            LinkOpenWebsite.TabStop = true;
            LinkOpenWebsite.Text = Strings.SermonEntry_LinkOpenWebsite_Text;
            LinkOpenWebsite.Visible = false;
            LinkOpenWebsite.LinkClicked += LinkOpenWebsite_LinkClicked;
            ConfigureFormatPanel(PanelExpository, LabelPassages, Strings.SermonEntry_LabelPassages_Text, ButtonAddPassage, Strings.SermonEntry_ButtonAddPassage_Text, FlowPassages, ButtonAddPassage_Click);
            ConfigureFormatPanel(PanelNarrative, LabelScenes, Strings.SermonEntry_LabelScenes_Text, ButtonAddScene, Strings.SermonEntry_ButtonAddScene_Text, FlowScenes, ButtonAddScene_Click);
            PlaceFlow(FlowScenes, 220);
            PlaceCaption(PanelNarrative, LabelLesson, Strings.SermonEntry_LabelLesson_Text, 272);
            PlaceMultiline(PanelNarrative, TextBoxLesson, ButtonMicLesson, 296, ButtonMicLesson_Click);

            ConfigureFormatPanel(PanelTopical, LabelTheme, Strings.SermonEntry_LabelTheme_Text, null, "");
            TextBoxTheme.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxTheme.Location = new System.Drawing.Point(0, 32);
            TextBoxTheme.Name = "TextBoxTheme";
            TextBoxTheme.Size = new System.Drawing.Size(860, 29);
            PanelTopical.Controls.Add(TextBoxTheme);
            PlaceMic(PanelTopical, ButtonMicTheme, new System.Drawing.Point(872, 28), ButtonMicTheme_Click);
            PlaceCaption(PanelTopical, LabelTopicalPassages, Strings.SermonEntry_LabelTopicalPassages_Text, 76);
            PlaceAdd(PanelTopical, ButtonAddTopicalPassage, Strings.SermonEntry_ButtonAddTopicalPassage_Text, 172, 70, ButtonAddTopicalPassage_Click);
            PanelTopical.Controls.Add(FlowTopical);
            PlaceFlow(FlowTopical, 210);
            FlowTopical.Location = new System.Drawing.Point(0, 112);
            PlaceCaption(PanelTopical, LabelSummary, Strings.SermonEntry_LabelSummary_Text, 300);
            PlaceMultiline(PanelTopical, TextBoxSummary, ButtonMicSummary, 324, ButtonMicSummary_Click);

            ConfigureFormatPanel(PanelSeries, LabelSeries, Strings.SermonEntry_LabelSeries_Text, null, "");
            ComboBoxSeries.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ComboBoxSeries.Location = new System.Drawing.Point(0, 32);
            ComboBoxSeries.Name = "ComboBoxSeries";
            ComboBoxSeries.Size = new System.Drawing.Size(1008, 29);
            PanelSeries.Controls.Add(ComboBoxSeries);
            PlaceCaption(PanelSeries, LabelSeriesLook, Strings.SermonEntry_LabelSeriesLook_Text, 72);
            TextBoxSeriesLook.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxSeriesLook.Location = new System.Drawing.Point(0, 100);
            TextBoxSeriesLook.Name = "TextBoxSeriesLook";
            TextBoxSeriesLook.Size = new System.Drawing.Size(860, 29);
            PanelSeries.Controls.Add(TextBoxSeriesLook);
            PlaceAdd(PanelSeries, ButtonBrowseLook, Strings.SermonEntry_ButtonBrowseLook_Text, 872, 96, ButtonBrowseLook_Click);
            PlaceCaption(PanelSeries, LabelTitleGraphic, Strings.SermonEntry_LabelTitleGraphic_Text, 140);
            TextBoxTitleGraphic.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxTitleGraphic.Location = new System.Drawing.Point(0, 168);
            TextBoxTitleGraphic.Name = "TextBoxTitleGraphic";
            TextBoxTitleGraphic.Size = new System.Drawing.Size(860, 29);
            PanelSeries.Controls.Add(TextBoxTitleGraphic);
            PlaceAdd(PanelSeries, ButtonBrowseGraphic, Strings.SermonEntry_ButtonBrowseGraphic_Text, 872, 164, ButtonBrowseGraphic_Click);
            PlaceCaption(PanelSeries, LabelRecap, Strings.SermonEntry_LabelRecap_Text, 208);
            PlaceMultiline(PanelSeries, TextBoxRecap, ButtonMicRecap, 236, ButtonMicRecap_Click);
            PlaceCaption(PanelSeries, LabelThisMessage, Strings.SermonEntry_LabelThisMessage_Text, 312);
            PlaceMultiline(PanelSeries, TextBoxThisMessage, ButtonMicThisMessage, 340, ButtonMicThisMessage_Click);

            ConfigureFormatPanel(PanelDevotional, LabelSlides, Strings.SermonEntry_LabelSlides_Text, ButtonAddSlide, Strings.SermonEntry_ButtonAddSlide_Text, FlowSlides, ButtonAddSlide_Click);

            LabelInvitation.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelInvitation.Location = new System.Drawing.Point(16, 684);
            LabelInvitation.Name = "LabelInvitation";
            LabelInvitation.Size = new System.Drawing.Size(240, 24);
            LabelInvitation.Text = Strings.SermonEntry_LabelInvitation_Text;
            TextBoxInvitation.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            TextBoxInvitation.Location = new System.Drawing.Point(16, 708);
            TextBoxInvitation.Multiline = true;
            TextBoxInvitation.Name = "TextBoxInvitation";
            TextBoxInvitation.ScrollBars = ScrollBars.Vertical;
            TextBoxInvitation.Size = new System.Drawing.Size(860, 64);
            ButtonMicInvitation.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonMicInvitation.FlatStyle = FlatStyle.Popup;
            ButtonMicInvitation.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonMicInvitation.Location = new System.Drawing.Point(888, 708);
            ButtonMicInvitation.Name = "ButtonMicInvitation";
            ButtonMicInvitation.CenterText = true;
            ButtonMicInvitation.IsLight = true;
            ButtonMicInvitation.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMicInvitation.Size = new System.Drawing.Size(120, 36);
            ButtonMicInvitation.Text = Strings.SermonEntry_ButtonMicInvitation_Text;
            ButtonMicInvitation.UseVisualStyleBackColor = false;
            ButtonMicInvitation.Click += ButtonMicInvitation_Click;
            // 
            // ButtonSave
            // 
            ButtonSave.BackColor = System.Drawing.Color.NavajoWhite;
            ButtonSave.FlatStyle = FlatStyle.Popup;
            ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonSave.Location = new System.Drawing.Point(600, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.CenterText = true;
            ButtonSave.IsPrimary = true;
            ButtonSave.Size = new System.Drawing.Size(160, 48);
            ButtonSave.TabIndex = 19;
            ButtonSave.Text = Strings.SermonEntry_ButtonSave_Text;
            ButtonSave.UseVisualStyleBackColor = false;
            ButtonSave.Click += ButtonSave_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonClose.FlatStyle = FlatStyle.Popup;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonClose.Location = new System.Drawing.Point(904, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.IsLight = true;
            ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonClose.Size = new System.Drawing.Size(120, 48);
            ButtonClose.TabIndex = 20;
            ButtonClose.Text = Strings.SermonEntry_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // ButtonHelp
            // 
            ButtonHelp.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonHelp.Location = new System.Drawing.Point(772, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.IsDanger = true;
            ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.TabIndex = 21;
            ButtonHelp.Text = Strings.SermonEntry_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 1008);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Size = new System.Drawing.Size(1040, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // FormSermonEntry
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(1040, 1080);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSermonEntry";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.SermonEntry_Form_Text;
            TopMost = true;
            ActiveControl = TextBoxTitle;
            FormClosing += FormSermonEntry_FormClosing;
            RockHeaderBar.ResumeLayout(false);
            PanelPoints.ResumeLayout(false);
            PanelPoints.PerformLayout();
            PanelExpository.ResumeLayout(false);
            PanelNarrative.ResumeLayout(false);
            PanelTopical.ResumeLayout(false);
            PanelSeries.ResumeLayout(false);
            PanelDevotional.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.PerformLayout();
            ResumeLayout(false);
        }

        private static void ConfigureFormatPanel(Panel panel, Label heading, string headingText,
            RockPillButton add, string addText, FlowLayoutPanel flow = null,
            System.EventHandler click = null)
        {
            panel.BackColor = RockTheme.Page;
            panel.Location = new System.Drawing.Point(16, 280);
            panel.Name = panel.Name;
            panel.Size = new System.Drawing.Size(1008, 390);
            panel.Visible = false;

            heading.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            heading.BackColor = System.Drawing.Color.Transparent;
            heading.AutoEllipsis = true;
            heading.Location = new System.Drawing.Point(0, 6);
            heading.Size = new System.Drawing.Size(160, 24);
            heading.Text = headingText;
            panel.Controls.Add(heading);

            if (add != null) PlaceAdd(panel, add, addText, 172, 0, click);
            if (flow != null)
            {
                panel.Controls.Add(flow);
                PlaceFlow(flow, 330);
            }
        }

        private static void PlaceAdd(Panel panel, RockPillButton button, string text,
            int x, int y, System.EventHandler click)
        {
            button.BackColor = System.Drawing.Color.WhiteSmoke;
            button.FlatStyle = FlatStyle.Popup;
            button.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            button.Location = new System.Drawing.Point(x, y);
            button.Size = new System.Drawing.Size(160, 36);
            button.CenterText = true;
            button.IsLight = true;
            button.ForeColor = PrineZo.UI.RockTheme.Header;
            button.Text = text;
            button.UseVisualStyleBackColor = false;
            if (click != null) button.Click += click;
            panel.Controls.Add(button);
        }

        private static void PlaceFlow(FlowLayoutPanel flow, int height)
        {
            flow.AutoScroll = false;
            flow.AutoSize = false;
            flow.FlowDirection = FlowDirection.TopDown;
            flow.Location = new System.Drawing.Point(0, 44);
            flow.Margin = new Padding(0);
            flow.Padding = new Padding(0);
            flow.Size = new System.Drawing.Size(1008, height);
            flow.WrapContents = false;
        }

        private static void PlaceCaption(Panel panel, Label label, string text, int y)
        {
            label.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label.BackColor = System.Drawing.Color.Transparent;
            label.AutoEllipsis = true;
            label.Location = new System.Drawing.Point(0, y);
            label.Size = new System.Drawing.Size(160, 24);
            label.Text = text;
            panel.Controls.Add(label);
        }

        private static void PlaceMultiline(Panel panel, TextBox box, RockPillButton mic, int y,
            System.EventHandler click)
        {
            box.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            box.Location = new System.Drawing.Point(0, y);
            box.Multiline = true;
            box.ScrollBars = ScrollBars.Vertical;
            box.Size = new System.Drawing.Size(860, 64);
            panel.Controls.Add(box);
            PlaceMic(panel, mic, new System.Drawing.Point(872, y), click);
        }

        private static void PlaceMic(Panel panel, RockPillButton button,
            System.Drawing.Point location, System.EventHandler click)
        {
            button.BackColor = System.Drawing.Color.WhiteSmoke;
            button.FlatStyle = FlatStyle.Popup;
            button.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            button.Location = location;
            button.Size = new System.Drawing.Size(120, 36);
            button.CenterText = true;
            button.IsLight = true;
            button.ForeColor = PrineZo.UI.RockTheme.Header;
            button.Text = Strings.SermonEntry_ButtonMicScripture_Text;
            button.UseVisualStyleBackColor = false;
            button.Click += click;
            panel.Controls.Add(button);
        }
    }
}
