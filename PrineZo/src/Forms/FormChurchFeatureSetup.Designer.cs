using System.Drawing;
using System.Windows.Forms;
using PrineZo;
using PrineZo.UI;

namespace PrineZo.Forms;

partial class FormChurchFeatureSetup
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
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        TabsFeature = new RockTabControl();
        TabPageFeatures = new TabPage();
        CardFeatures = new RockCardPanel();
        LabelIntro = new Label();
        CheckBoxFeatureVisitor = new RockToggle();
        CheckBoxFeatureMonthlyCalendar = new RockToggle();
        CheckBoxFeatureAnnouncements = new RockToggle();
        CheckBoxFeatureChildren = new RockToggle();
        CheckBoxFeaturePrayerRequests = new RockToggle();
        CheckBoxFeatureSermonNotes = new RockToggle();
        CheckBoxFeaturePeople = new RockToggle();
        CheckBoxFeatureDirectory = new RockToggle();
        CheckBoxFeatureFacilities = new RockToggle();
        CheckBoxFeatureContactUs = new RockToggle();
        CheckBoxFeatureNotifications = new RockToggle();
        CheckBoxFeatureSundaySchool = new RockToggle();
        CheckBoxFeatureLiveStream = new RockToggle();
        CheckBoxFeatureChurchWebsite = new RockToggle();
        CheckBoxFeatureOffering = new RockToggle();
        CheckBoxFeatureExpenses = new RockToggle();
        TabPageLiveStream = new TabPage();
        GroupBoxStreamProviders = new RockCardPanel();
        LabelStreamOneOutput = new Label();
        CheckBoxStreamMux = new RockToggle();
        CheckBoxStreamYouTube = new RockToggle();
        CheckBoxStreamFacebook = new RockToggle();
        CheckBoxStreamVimeo = new RockToggle();
        LabelStreamMuxHelp = new Label();
        LinkLabelStreamMux = new LinkLabel();
        LabelStreamYouTubeHelp = new Label();
        LinkLabelStreamYouTube = new LinkLabel();
        LabelStreamFacebookHelp = new Label();
        LinkLabelStreamFacebook = new LinkLabel();
        LabelStreamVimeoHelp = new Label();
        LinkLabelStreamVimeo = new LinkLabel();
        RockBottomBar = new RockBottomBar();
        ButtonModuleHelp = new RockPillButton();
        ButtonCancel = new RockPillButton();
        ButtonContinue = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        TabsFeature.SuspendLayout();
        TabPageFeatures.SuspendLayout();
        CardFeatures.SuspendLayout();
        TabPageLiveStream.SuspendLayout();
        GroupBoxStreamProviders.SuspendLayout();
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
        LabelBrand.Font = new Font("Segoe UI Semibold", 16.0F);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(180, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.ChurchFeatureSetup_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(400, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(480, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.ChurchFeatureSetup_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        // 
        // PanelBody
        // 
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(TabsFeature);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(900, 424);
        PanelBody.TabIndex = 1;
        // 
        // TabsFeature
        // 
        TabsFeature.Controls.Add(TabPageFeatures);
        TabsFeature.Controls.Add(TabPageLiveStream);
        TabsFeature.Dock = DockStyle.Fill;
        TabsFeature.Location = new Point(0, 0);
        TabsFeature.Name = "TabsFeature";
        TabsFeature.SelectedIndex = 0;
        TabsFeature.Size = new Size(900, 424);
        TabsFeature.TabIndex = 0;
        // 
        // TabPageFeatures
        // 
        TabPageFeatures.BackColor = RockTheme.Page;
        TabPageFeatures.Controls.Add(CardFeatures);
        TabPageFeatures.Location = new Point(4, 52);
        TabPageFeatures.Name = "TabPageFeatures";
        TabPageFeatures.Size = new Size(892, 368);
        TabPageFeatures.TabIndex = 0;
        TabPageFeatures.Text = Strings.ChurchFeatureSetup_TabPageFeatures_Text;
        // 
        // CardFeatures
        // 
        CardFeatures.BackColor = RockTheme.Card;
        CardFeatures.Controls.Add(LabelIntro);
        CardFeatures.Controls.Add(CheckBoxFeatureVisitor);
        CardFeatures.Controls.Add(CheckBoxFeatureMonthlyCalendar);
        CardFeatures.Controls.Add(CheckBoxFeatureAnnouncements);
        CardFeatures.Controls.Add(CheckBoxFeatureChildren);
        CardFeatures.Controls.Add(CheckBoxFeaturePrayerRequests);
        CardFeatures.Controls.Add(CheckBoxFeatureSermonNotes);
        CardFeatures.Controls.Add(CheckBoxFeaturePeople);
        CardFeatures.Controls.Add(CheckBoxFeatureDirectory);
        CardFeatures.Controls.Add(CheckBoxFeatureFacilities);
        CardFeatures.Controls.Add(CheckBoxFeatureContactUs);
        CardFeatures.Controls.Add(CheckBoxFeatureNotifications);
        CardFeatures.Controls.Add(CheckBoxFeatureSundaySchool);
        CardFeatures.Controls.Add(CheckBoxFeatureLiveStream);
        CardFeatures.Controls.Add(CheckBoxFeatureChurchWebsite);
        CardFeatures.Controls.Add(CheckBoxFeatureOffering);
        CardFeatures.Controls.Add(CheckBoxFeatureExpenses);
        CardFeatures.Dock = DockStyle.Fill;
        CardFeatures.Location = new Point(0, 0);
        CardFeatures.Name = "CardFeatures";
        CardFeatures.Size = new Size(892, 368);
        CardFeatures.TabIndex = 0;
        // 
        // LabelIntro
        // 
        LabelIntro.BackColor = RockTheme.Card;
        LabelIntro.Font = new Font("Segoe UI", 12.0F);
        LabelIntro.ForeColor = RockTheme.Label;
        LabelIntro.Location = new Point(16, 8);
        LabelIntro.Name = "LabelIntro";
        LabelIntro.Size = new Size(860, 46);
        LabelIntro.TabIndex = 0;
        LabelIntro.Text = Strings.ChurchFeatureSetup_LabelIntro_Text;
        // 
        // CheckBoxFeatureVisitor
        // 
        CheckBoxFeatureVisitor.BackColor = RockTheme.Card;
        CheckBoxFeatureVisitor.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureVisitor.ForeColor = RockTheme.Label;
        CheckBoxFeatureVisitor.Location = new Point(16, 58);
        CheckBoxFeatureVisitor.Name = "CheckBoxFeatureVisitor";
        CheckBoxFeatureVisitor.Size = new Size(276, 36);
        CheckBoxFeatureVisitor.TabIndex = 1;
        CheckBoxFeatureVisitor.Tag = "Visitor";
        CheckBoxFeatureVisitor.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureVisitor_Text;
        // 
        // CheckBoxFeatureMonthlyCalendar
        // 
        CheckBoxFeatureMonthlyCalendar.BackColor = RockTheme.Card;
        CheckBoxFeatureMonthlyCalendar.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureMonthlyCalendar.ForeColor = RockTheme.Label;
        CheckBoxFeatureMonthlyCalendar.Location = new Point(16, 98);
        CheckBoxFeatureMonthlyCalendar.Name = "CheckBoxFeatureMonthlyCalendar";
        CheckBoxFeatureMonthlyCalendar.Size = new Size(276, 36);
        CheckBoxFeatureMonthlyCalendar.TabIndex = 2;
        CheckBoxFeatureMonthlyCalendar.Tag = "MonthlyCalendar";
        CheckBoxFeatureMonthlyCalendar.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureMonthlyCalendar_Text;
        // 
        // CheckBoxFeatureAnnouncements
        // 
        CheckBoxFeatureAnnouncements.BackColor = RockTheme.Card;
        CheckBoxFeatureAnnouncements.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureAnnouncements.ForeColor = RockTheme.Label;
        CheckBoxFeatureAnnouncements.Location = new Point(16, 138);
        CheckBoxFeatureAnnouncements.Name = "CheckBoxFeatureAnnouncements";
        CheckBoxFeatureAnnouncements.Size = new Size(276, 36);
        CheckBoxFeatureAnnouncements.TabIndex = 3;
        CheckBoxFeatureAnnouncements.Tag = "Announcements";
        CheckBoxFeatureAnnouncements.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureAnnouncements_Text;
        // 
        // CheckBoxFeatureChildren
        // 
        CheckBoxFeatureChildren.BackColor = RockTheme.Card;
        CheckBoxFeatureChildren.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureChildren.ForeColor = RockTheme.Label;
        CheckBoxFeatureChildren.Location = new Point(16, 178);
        CheckBoxFeatureChildren.Name = "CheckBoxFeatureChildren";
        CheckBoxFeatureChildren.Size = new Size(276, 36);
        CheckBoxFeatureChildren.TabIndex = 4;
        CheckBoxFeatureChildren.Tag = "Children";
        CheckBoxFeatureChildren.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureChildren_Text;
        // 
        // CheckBoxFeaturePrayerRequests
        // 
        CheckBoxFeaturePrayerRequests.BackColor = RockTheme.Card;
        CheckBoxFeaturePrayerRequests.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeaturePrayerRequests.ForeColor = RockTheme.Label;
        CheckBoxFeaturePrayerRequests.Location = new Point(16, 218);
        CheckBoxFeaturePrayerRequests.Name = "CheckBoxFeaturePrayerRequests";
        CheckBoxFeaturePrayerRequests.Size = new Size(276, 36);
        CheckBoxFeaturePrayerRequests.TabIndex = 5;
        CheckBoxFeaturePrayerRequests.Tag = "PrayerRequests";
        CheckBoxFeaturePrayerRequests.Text = Strings.ChurchFeatureSetup_CheckBoxFeaturePrayerRequests_Text;
        // 
        // CheckBoxFeatureSermonNotes
        // 
        CheckBoxFeatureSermonNotes.BackColor = RockTheme.Card;
        CheckBoxFeatureSermonNotes.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureSermonNotes.ForeColor = RockTheme.Label;
        CheckBoxFeatureSermonNotes.Location = new Point(304, 58);
        CheckBoxFeatureSermonNotes.Name = "CheckBoxFeatureSermonNotes";
        CheckBoxFeatureSermonNotes.Size = new Size(276, 36);
        CheckBoxFeatureSermonNotes.TabIndex = 6;
        CheckBoxFeatureSermonNotes.Tag = "SermonNotes";
        CheckBoxFeatureSermonNotes.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureSermonNotes_Text;
        // 
        // CheckBoxFeaturePeople
        // 
        CheckBoxFeaturePeople.BackColor = RockTheme.Card;
        CheckBoxFeaturePeople.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeaturePeople.ForeColor = RockTheme.Label;
        CheckBoxFeaturePeople.Location = new Point(304, 98);
        CheckBoxFeaturePeople.Name = "CheckBoxFeaturePeople";
        CheckBoxFeaturePeople.Size = new Size(276, 36);
        CheckBoxFeaturePeople.TabIndex = 7;
        CheckBoxFeaturePeople.Tag = "People";
        CheckBoxFeaturePeople.Text = Strings.ChurchFeatureSetup_CheckBoxFeaturePeople_Text;
        // 
        // CheckBoxFeatureDirectory
        // 
        CheckBoxFeatureDirectory.BackColor = RockTheme.Card;
        CheckBoxFeatureDirectory.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureDirectory.ForeColor = RockTheme.Label;
        CheckBoxFeatureDirectory.Location = new Point(304, 138);
        CheckBoxFeatureDirectory.Name = "CheckBoxFeatureDirectory";
        CheckBoxFeatureDirectory.Size = new Size(276, 36);
        CheckBoxFeatureDirectory.TabIndex = 8;
        CheckBoxFeatureDirectory.Tag = "Directory";
        CheckBoxFeatureDirectory.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureDirectory_Text;
        // 
        // CheckBoxFeatureFacilities
        // 
        CheckBoxFeatureFacilities.BackColor = RockTheme.Card;
        CheckBoxFeatureFacilities.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureFacilities.ForeColor = RockTheme.Label;
        CheckBoxFeatureFacilities.Location = new Point(304, 178);
        CheckBoxFeatureFacilities.Name = "CheckBoxFeatureFacilities";
        CheckBoxFeatureFacilities.Size = new Size(276, 36);
        CheckBoxFeatureFacilities.TabIndex = 9;
        CheckBoxFeatureFacilities.Tag = "Facilities";
        CheckBoxFeatureFacilities.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureFacilities_Text;
        // 
        // CheckBoxFeatureContactUs
        // 
        CheckBoxFeatureContactUs.BackColor = RockTheme.Card;
        CheckBoxFeatureContactUs.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureContactUs.ForeColor = RockTheme.Label;
        CheckBoxFeatureContactUs.Location = new Point(304, 218);
        CheckBoxFeatureContactUs.Name = "CheckBoxFeatureContactUs";
        CheckBoxFeatureContactUs.Size = new Size(276, 36);
        CheckBoxFeatureContactUs.TabIndex = 10;
        CheckBoxFeatureContactUs.Tag = "ContactUs";
        CheckBoxFeatureContactUs.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureContactUs_Text;
        // 
        // CheckBoxFeatureNotifications
        // 
        CheckBoxFeatureNotifications.BackColor = RockTheme.Card;
        CheckBoxFeatureNotifications.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureNotifications.ForeColor = RockTheme.Label;
        CheckBoxFeatureNotifications.Location = new Point(592, 58);
        CheckBoxFeatureNotifications.Name = "CheckBoxFeatureNotifications";
        CheckBoxFeatureNotifications.Size = new Size(276, 36);
        CheckBoxFeatureNotifications.TabIndex = 11;
        CheckBoxFeatureNotifications.Tag = "Notifications";
        CheckBoxFeatureNotifications.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureNotifications_Text;
        // 
        // CheckBoxFeatureSundaySchool
        // 
        CheckBoxFeatureSundaySchool.BackColor = RockTheme.Card;
        CheckBoxFeatureSundaySchool.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureSundaySchool.ForeColor = RockTheme.Label;
        CheckBoxFeatureSundaySchool.Location = new Point(592, 98);
        CheckBoxFeatureSundaySchool.Name = "CheckBoxFeatureSundaySchool";
        CheckBoxFeatureSundaySchool.Size = new Size(276, 36);
        CheckBoxFeatureSundaySchool.TabIndex = 12;
        CheckBoxFeatureSundaySchool.Tag = "SundaySchool";
        CheckBoxFeatureSundaySchool.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureSundaySchool_Text;
        // 
        // CheckBoxFeatureLiveStream
        // 
        CheckBoxFeatureLiveStream.BackColor = RockTheme.Card;
        CheckBoxFeatureLiveStream.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureLiveStream.ForeColor = RockTheme.Label;
        CheckBoxFeatureLiveStream.Location = new Point(592, 138);
        CheckBoxFeatureLiveStream.Name = "CheckBoxFeatureLiveStream";
        CheckBoxFeatureLiveStream.Size = new Size(276, 36);
        CheckBoxFeatureLiveStream.TabIndex = 13;
        CheckBoxFeatureLiveStream.Tag = "LiveStream";
        CheckBoxFeatureLiveStream.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureLiveStream_Text;
        // 
        // CheckBoxFeatureChurchWebsite
        // 
        CheckBoxFeatureChurchWebsite.BackColor = RockTheme.Card;
        CheckBoxFeatureChurchWebsite.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureChurchWebsite.ForeColor = RockTheme.Label;
        CheckBoxFeatureChurchWebsite.Location = new Point(592, 178);
        CheckBoxFeatureChurchWebsite.Name = "CheckBoxFeatureChurchWebsite";
        CheckBoxFeatureChurchWebsite.Size = new Size(276, 36);
        CheckBoxFeatureChurchWebsite.TabIndex = 14;
        CheckBoxFeatureChurchWebsite.Tag = "ChurchWebsite";
        CheckBoxFeatureChurchWebsite.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureChurchWebsite_Text;
        // 
        // CheckBoxFeatureOffering
        // 
        CheckBoxFeatureOffering.BackColor = RockTheme.Card;
        CheckBoxFeatureOffering.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureOffering.ForeColor = RockTheme.Label;
        CheckBoxFeatureOffering.Location = new Point(592, 218);
        CheckBoxFeatureOffering.Name = "CheckBoxFeatureOffering";
        CheckBoxFeatureOffering.Size = new Size(276, 36);
        CheckBoxFeatureOffering.TabIndex = 15;
        CheckBoxFeatureOffering.Tag = "Offering";
        CheckBoxFeatureOffering.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureOffering_Text;
        // 
        // CheckBoxFeatureExpenses
        // 
        CheckBoxFeatureExpenses.BackColor = RockTheme.Card;
        CheckBoxFeatureExpenses.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxFeatureExpenses.ForeColor = RockTheme.Label;
        CheckBoxFeatureExpenses.Location = new Point(16, 258);
        CheckBoxFeatureExpenses.Name = "CheckBoxFeatureExpenses";
        CheckBoxFeatureExpenses.Size = new Size(276, 36);
        CheckBoxFeatureExpenses.TabIndex = 16;
        CheckBoxFeatureExpenses.Tag = "Expenses";
        CheckBoxFeatureExpenses.Text = Strings.ChurchFeatureSetup_CheckBoxFeatureExpenses_Text;
        // 
        // TabPageLiveStream
        // 
        TabPageLiveStream.BackColor = RockTheme.Page;
        TabPageLiveStream.Controls.Add(GroupBoxStreamProviders);
        TabPageLiveStream.Location = new Point(4, 52);
        TabPageLiveStream.Name = "TabPageLiveStream";
        TabPageLiveStream.Size = new Size(892, 368);
        TabPageLiveStream.TabIndex = 1;
        TabPageLiveStream.Text = Strings.ChurchFeatureSetup_TabPageLiveStream_Text;
        // 
        // GroupBoxStreamProviders
        // 
        GroupBoxStreamProviders.BackColor = RockTheme.Card;
        GroupBoxStreamProviders.Controls.Add(LabelStreamOneOutput);
        GroupBoxStreamProviders.Controls.Add(CheckBoxStreamMux);
        GroupBoxStreamProviders.Controls.Add(CheckBoxStreamYouTube);
        GroupBoxStreamProviders.Controls.Add(CheckBoxStreamFacebook);
        GroupBoxStreamProviders.Controls.Add(CheckBoxStreamVimeo);
        GroupBoxStreamProviders.Controls.Add(LabelStreamMuxHelp);
        GroupBoxStreamProviders.Controls.Add(LinkLabelStreamMux);
        GroupBoxStreamProviders.Controls.Add(LabelStreamYouTubeHelp);
        GroupBoxStreamProviders.Controls.Add(LinkLabelStreamYouTube);
        GroupBoxStreamProviders.Controls.Add(LabelStreamFacebookHelp);
        GroupBoxStreamProviders.Controls.Add(LinkLabelStreamFacebook);
        GroupBoxStreamProviders.Controls.Add(LabelStreamVimeoHelp);
        GroupBoxStreamProviders.Controls.Add(LinkLabelStreamVimeo);
        GroupBoxStreamProviders.Dock = DockStyle.Fill;
        GroupBoxStreamProviders.Location = new Point(0, 0);
        GroupBoxStreamProviders.Name = "GroupBoxStreamProviders";
        GroupBoxStreamProviders.Size = new Size(892, 420);
        GroupBoxStreamProviders.TabIndex = 0;
        GroupBoxStreamProviders.Title = Strings.ChurchFeatureSetup_GroupBoxStreamProviders_Title;
        GroupBoxStreamProviders.Visible = false;
        // 
        // LabelStreamOneOutput
        // 
        LabelStreamOneOutput.BackColor = RockTheme.Card;
        LabelStreamOneOutput.Font = new Font("Segoe UI", 12.0F);
        LabelStreamOneOutput.ForeColor = RockTheme.Label;
        LabelStreamOneOutput.Location = new Point(16, 64);
        LabelStreamOneOutput.Name = "LabelStreamOneOutput";
        LabelStreamOneOutput.Size = new Size(860, 44);
        LabelStreamOneOutput.TabIndex = 0;
        LabelStreamOneOutput.Text = Strings.ChurchFeatureSetup_LabelStreamOneOutput_Text;
        // 
        // CheckBoxStreamMux
        // 
        CheckBoxStreamMux.BackColor = RockTheme.Card;
        CheckBoxStreamMux.Checked = true;
        CheckBoxStreamMux.CheckState = CheckState.Checked;
        CheckBoxStreamMux.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxStreamMux.ForeColor = RockTheme.Label;
        CheckBoxStreamMux.Location = new Point(16, 112);
        CheckBoxStreamMux.Name = "CheckBoxStreamMux";
        CheckBoxStreamMux.Size = new Size(180, 36);
        CheckBoxStreamMux.TabIndex = 1;
        CheckBoxStreamMux.Tag = "Mux";
        CheckBoxStreamMux.Text = Strings.ChurchFeatureSetup_CheckBoxStreamMux_Text;
        // 
        // CheckBoxStreamYouTube
        // 
        CheckBoxStreamYouTube.BackColor = RockTheme.Card;
        CheckBoxStreamYouTube.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxStreamYouTube.ForeColor = RockTheme.Label;
        CheckBoxStreamYouTube.Location = new Point(210, 112);
        CheckBoxStreamYouTube.Name = "CheckBoxStreamYouTube";
        CheckBoxStreamYouTube.Size = new Size(200, 36);
        CheckBoxStreamYouTube.TabIndex = 2;
        CheckBoxStreamYouTube.Tag = "YouTube";
        CheckBoxStreamYouTube.Text = Strings.ChurchFeatureSetup_CheckBoxStreamYouTube_Text;
        // 
        // CheckBoxStreamFacebook
        // 
        CheckBoxStreamFacebook.BackColor = RockTheme.Card;
        CheckBoxStreamFacebook.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxStreamFacebook.ForeColor = RockTheme.Label;
        CheckBoxStreamFacebook.Location = new Point(420, 112);
        CheckBoxStreamFacebook.Name = "CheckBoxStreamFacebook";
        CheckBoxStreamFacebook.Size = new Size(200, 36);
        CheckBoxStreamFacebook.TabIndex = 3;
        CheckBoxStreamFacebook.Tag = "Facebook";
        CheckBoxStreamFacebook.Text = Strings.ChurchFeatureSetup_CheckBoxStreamFacebook_Text;
        // 
        // CheckBoxStreamVimeo
        // 
        CheckBoxStreamVimeo.BackColor = RockTheme.Card;
        CheckBoxStreamVimeo.Font = new Font("Segoe UI Semibold", 12.0F);
        CheckBoxStreamVimeo.ForeColor = RockTheme.Label;
        CheckBoxStreamVimeo.Location = new Point(630, 112);
        CheckBoxStreamVimeo.Name = "CheckBoxStreamVimeo";
        CheckBoxStreamVimeo.Size = new Size(180, 36);
        CheckBoxStreamVimeo.TabIndex = 4;
        CheckBoxStreamVimeo.Tag = "Vimeo";
        CheckBoxStreamVimeo.Text = Strings.ChurchFeatureSetup_CheckBoxStreamVimeo_Text;
        // 
        // LabelStreamMuxHelp
        // 
        LabelStreamMuxHelp.BackColor = RockTheme.Card;
        LabelStreamMuxHelp.Font = new Font("Segoe UI", 11.0F);
        LabelStreamMuxHelp.ForeColor = RockTheme.Label;
        LabelStreamMuxHelp.Location = new Point(16, 150);
        LabelStreamMuxHelp.Name = "LabelStreamMuxHelp";
        LabelStreamMuxHelp.Size = new Size(680, 48);
        LabelStreamMuxHelp.TabIndex = 5;
        LabelStreamMuxHelp.Text = Strings.ChurchFeatureSetup_LabelStreamMuxHelp_Text;
        // 
        // LinkLabelStreamMux
        // 
        LinkLabelStreamMux.ActiveLinkColor = RockTheme.Icon;
        LinkLabelStreamMux.AutoSize = true;
        LinkLabelStreamMux.BackColor = RockTheme.Card;
        LinkLabelStreamMux.Font = new Font("Segoe UI Semibold", 12.0F);
        LinkLabelStreamMux.LinkColor = RockTheme.Icon;
        LinkLabelStreamMux.Location = new Point(710, 158);
        LinkLabelStreamMux.Name = "LinkLabelStreamMux";
        LinkLabelStreamMux.TabIndex = 6;
        LinkLabelStreamMux.TabStop = true;
        LinkLabelStreamMux.Text = Strings.ChurchFeatureSetup_LinkLabelStreamMux_Text;
        LinkLabelStreamMux.VisitedLinkColor = RockTheme.Icon;
        LinkLabelStreamMux.LinkClicked += LinkLabelStreamMux_LinkClicked;
        // 
        // LabelStreamYouTubeHelp
        // 
        LabelStreamYouTubeHelp.BackColor = RockTheme.Card;
        LabelStreamYouTubeHelp.Font = new Font("Segoe UI", 11.0F);
        LabelStreamYouTubeHelp.ForeColor = RockTheme.Label;
        LabelStreamYouTubeHelp.Location = new Point(16, 204);
        LabelStreamYouTubeHelp.Name = "LabelStreamYouTubeHelp";
        LabelStreamYouTubeHelp.Size = new Size(680, 48);
        LabelStreamYouTubeHelp.TabIndex = 7;
        LabelStreamYouTubeHelp.Text = Strings.ChurchFeatureSetup_LabelStreamYouTubeHelp_Text;
        // 
        // LinkLabelStreamYouTube
        // 
        LinkLabelStreamYouTube.ActiveLinkColor = RockTheme.Icon;
        LinkLabelStreamYouTube.AutoSize = true;
        LinkLabelStreamYouTube.BackColor = RockTheme.Card;
        LinkLabelStreamYouTube.Font = new Font("Segoe UI Semibold", 12.0F);
        LinkLabelStreamYouTube.LinkColor = RockTheme.Icon;
        LinkLabelStreamYouTube.Location = new Point(710, 212);
        LinkLabelStreamYouTube.Name = "LinkLabelStreamYouTube";
        LinkLabelStreamYouTube.TabIndex = 8;
        LinkLabelStreamYouTube.TabStop = true;
        LinkLabelStreamYouTube.Text = Strings.ChurchFeatureSetup_LinkLabelStreamYouTube_Text;
        LinkLabelStreamYouTube.VisitedLinkColor = RockTheme.Icon;
        LinkLabelStreamYouTube.LinkClicked += LinkLabelStreamYouTube_LinkClicked;
        // 
        // LabelStreamFacebookHelp
        // 
        LabelStreamFacebookHelp.BackColor = RockTheme.Card;
        LabelStreamFacebookHelp.Font = new Font("Segoe UI", 11.0F);
        LabelStreamFacebookHelp.ForeColor = RockTheme.Label;
        LabelStreamFacebookHelp.Location = new Point(16, 258);
        LabelStreamFacebookHelp.Name = "LabelStreamFacebookHelp";
        LabelStreamFacebookHelp.Size = new Size(680, 48);
        LabelStreamFacebookHelp.TabIndex = 9;
        LabelStreamFacebookHelp.Text = Strings.ChurchFeatureSetup_LabelStreamFacebookHelp_Text;
        // 
        // LinkLabelStreamFacebook
        // 
        LinkLabelStreamFacebook.ActiveLinkColor = RockTheme.Icon;
        LinkLabelStreamFacebook.AutoSize = true;
        LinkLabelStreamFacebook.BackColor = RockTheme.Card;
        LinkLabelStreamFacebook.Font = new Font("Segoe UI Semibold", 12.0F);
        LinkLabelStreamFacebook.LinkColor = RockTheme.Icon;
        LinkLabelStreamFacebook.Location = new Point(710, 266);
        LinkLabelStreamFacebook.Name = "LinkLabelStreamFacebook";
        LinkLabelStreamFacebook.TabIndex = 10;
        LinkLabelStreamFacebook.TabStop = true;
        LinkLabelStreamFacebook.Text = Strings.ChurchFeatureSetup_LinkLabelStreamFacebook_Text;
        LinkLabelStreamFacebook.VisitedLinkColor = RockTheme.Icon;
        LinkLabelStreamFacebook.LinkClicked += LinkLabelStreamFacebook_LinkClicked;
        // 
        // LabelStreamVimeoHelp
        // 
        LabelStreamVimeoHelp.BackColor = RockTheme.Card;
        LabelStreamVimeoHelp.Font = new Font("Segoe UI", 11.0F);
        LabelStreamVimeoHelp.ForeColor = RockTheme.Label;
        LabelStreamVimeoHelp.Location = new Point(16, 312);
        LabelStreamVimeoHelp.Name = "LabelStreamVimeoHelp";
        LabelStreamVimeoHelp.Size = new Size(680, 48);
        LabelStreamVimeoHelp.TabIndex = 11;
        LabelStreamVimeoHelp.Text = Strings.ChurchFeatureSetup_LabelStreamVimeoHelp_Text;
        // 
        // LinkLabelStreamVimeo
        // 
        LinkLabelStreamVimeo.ActiveLinkColor = RockTheme.Icon;
        LinkLabelStreamVimeo.AutoSize = true;
        LinkLabelStreamVimeo.BackColor = RockTheme.Card;
        LinkLabelStreamVimeo.Font = new Font("Segoe UI Semibold", 12.0F);
        LinkLabelStreamVimeo.LinkColor = RockTheme.Icon;
        LinkLabelStreamVimeo.Location = new Point(710, 320);
        LinkLabelStreamVimeo.Name = "LinkLabelStreamVimeo";
        LinkLabelStreamVimeo.TabIndex = 12;
        LinkLabelStreamVimeo.TabStop = true;
        LinkLabelStreamVimeo.Text = Strings.ChurchFeatureSetup_LinkLabelStreamVimeo_Text;
        LinkLabelStreamVimeo.VisitedLinkColor = RockTheme.Icon;
        LinkLabelStreamVimeo.LinkClicked += LinkLabelStreamVimeo_LinkClicked;
        // 
        // RockBottomBar
        // 
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonModuleHelp);
        RockBottomBar.Controls.Add(ButtonCancel);
        RockBottomBar.Controls.Add(ButtonContinue);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 488);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(900, 72);
        RockBottomBar.TabIndex = 2;
        // 
        // ButtonModuleHelp
        // 
        ButtonModuleHelp.AccessibleName = Strings.ChurchFeatureSetup_ButtonModuleHelp_AccessibleName;
        ButtonModuleHelp.BackColor = RockTheme.Header;
        ButtonModuleHelp.CenterText = true;
        ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
        ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F);
        ButtonModuleHelp.ForeColor = RockTheme.Danger;
        ButtonModuleHelp.IsDanger = true;
        ButtonModuleHelp.Location = new Point(594, 12);
        ButtonModuleHelp.Name = "ButtonModuleHelp";
        ButtonModuleHelp.Size = new Size(120, 48);
        ButtonModuleHelp.TabIndex = 0;
        ButtonModuleHelp.TabStop = false;
        ButtonModuleHelp.Text = Strings.ChurchFeatureSetup_ButtonModuleHelp_Text;
        ButtonModuleHelp.UseVisualStyleBackColor = false;
        ButtonModuleHelp.Click += ButtonModuleHelp_Click;
        // 
        // ButtonCancel
        // 
        ButtonCancel.BackColor = RockTheme.Header;
        ButtonCancel.CenterText = true;
        ButtonCancel.DialogResult = DialogResult.Cancel;
        ButtonCancel.FlatStyle = FlatStyle.Flat;
        ButtonCancel.Font = new Font("Segoe UI Semibold", 15F);
        ButtonCancel.ForeColor = RockTheme.Header;
        ButtonCancel.IsLight = true;
        ButtonCancel.Location = new Point(726, 12);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Size = new Size(160, 48);
        ButtonCancel.TabIndex = 1;
        ButtonCancel.Text = Strings.ChurchFeatureSetup_ButtonCancel_Text;
        ButtonCancel.UseVisualStyleBackColor = false;
        ButtonCancel.Click += ButtonCancel_Click;
        // 
        // ButtonContinue
        // 
        ButtonContinue.BackColor = RockTheme.Header;
        ButtonContinue.CenterText = true;
        ButtonContinue.FlatStyle = FlatStyle.Flat;
        ButtonContinue.Font = new Font("Segoe UI Semibold", 15F);
        ButtonContinue.ForeColor = Color.White;
        ButtonContinue.IsPrimary = true;
        ButtonContinue.Location = new Point(422, 12);
        ButtonContinue.Name = "ButtonContinue";
        ButtonContinue.Size = new Size(160, 48);
        ButtonContinue.TabIndex = 2;
        ButtonContinue.Text = Strings.ChurchFeatureSetup_ButtonContinue_Text;
        ButtonContinue.UseVisualStyleBackColor = false;
        ButtonContinue.Click += ButtonContinue_Click;
        // 
        // FormChurchFeatureSetup
        // 
        AcceptButton = ButtonContinue;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonCancel;
        ClientSize = new Size(900, 560);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormChurchFeatureSetup";
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.ChurchFeatureSetup_Form_Text;
        TopMost = true;
        Load += FormChurchFeatureSetup_Load;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        TabsFeature.ResumeLayout(false);
        TabPageFeatures.ResumeLayout(false);
        CardFeatures.ResumeLayout(false);
        TabPageLiveStream.ResumeLayout(false);
        GroupBoxStreamProviders.ResumeLayout(false);
        GroupBoxStreamProviders.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private RockTabControl TabsFeature;
    private TabPage TabPageFeatures;
    private RockCardPanel CardFeatures;
    private Label LabelIntro;
    private RockToggle CheckBoxFeatureVisitor;
    private RockToggle CheckBoxFeatureMonthlyCalendar;
    private RockToggle CheckBoxFeatureAnnouncements;
    private RockToggle CheckBoxFeatureChildren;
    private RockToggle CheckBoxFeaturePrayerRequests;
    private RockToggle CheckBoxFeatureSermonNotes;
    private RockToggle CheckBoxFeaturePeople;
    private RockToggle CheckBoxFeatureDirectory;
    private RockToggle CheckBoxFeatureFacilities;
    private RockToggle CheckBoxFeatureContactUs;
    private RockToggle CheckBoxFeatureNotifications;
    private RockToggle CheckBoxFeatureSundaySchool;
    private RockToggle CheckBoxFeatureLiveStream;
    private RockToggle CheckBoxFeatureChurchWebsite;
    private RockToggle CheckBoxFeatureOffering;
    private RockToggle CheckBoxFeatureExpenses;
    private TabPage TabPageLiveStream;
    private RockCardPanel GroupBoxStreamProviders;
    private Label LabelStreamOneOutput;
    private RockToggle CheckBoxStreamMux;
    private RockToggle CheckBoxStreamYouTube;
    private RockToggle CheckBoxStreamFacebook;
    private RockToggle CheckBoxStreamVimeo;
    private Label LabelStreamMuxHelp;
    private LinkLabel LinkLabelStreamMux;
    private Label LabelStreamYouTubeHelp;
    private LinkLabel LinkLabelStreamYouTube;
    private Label LabelStreamFacebookHelp;
    private LinkLabel LinkLabelStreamFacebook;
    private Label LabelStreamVimeoHelp;
    private LinkLabel LinkLabelStreamVimeo;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonModuleHelp;
    private RockPillButton ButtonCancel;
    private RockPillButton ButtonContinue;
}
