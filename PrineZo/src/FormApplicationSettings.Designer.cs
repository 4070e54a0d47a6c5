using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            PanelBody = new Panel();
            TabsSettings = new RockTabControl();
            TabPageChurch = new TabPage();
            GrouBoxMinistryInformation = new RockCardPanel();
            label6 = new Label();
            TextBoxMinistryName = new TextBox();
            label2 = new Label();
            TextBoxMinistryAddress = new TextBox();
            label68 = new Label();
            TextBoxMinistryCity = new TextBox();
            label69 = new Label();
            ComboBoxMinistryStateProvince = new ComboBox();
            label70 = new Label();
            TextBoxMinistryZipCode = new TextBox();
            label79 = new Label();
            ComboBoxMinistryCountry = new ComboBox();
            label3 = new Label();
            TextBoxMinistryPhone = new TextBox();
            CheckBoxShareChurchPhone = new RockToggle();
            label4 = new Label();
            TextBoxMinistryEmail = new TextBox();
            LabelSeniorPastor = new Label();
            TextBoxSeniorPastor = new TextBox();
            label8 = new LinkLabel();
            TextBoxMinistryWebsite = new TextBox();
            LabelMinistryServiceTimes = new Label();
            TextBoxMinistryServiceTimes = new TextBox();
            LabelMinistryWhatWeBelieveUrl = new Label();
            TextBoxMinistryWhatWeBelieveUrl = new TextBox();
            LabelMinistryStatementOfFaith = new LinkLabel();
            TextBoxMinistryStatementOfFaith = new TextBox();
            label83 = new Label();
            TextBoxMinistryMissionStatement = new TextBox();
            label82 = new Label();
            PictureBoxMinistryLogo = new PictureBox();
            TabPageAccounts = new TabPage();
            TabsAccounts = new RockTabControl();
            TabPageDatabase = new TabPage();
            groupBox1 = new RockCardPanel();
            label12 = new Label();
            TextBoxDatabaseURL = new TextBox();
            label11 = new Label();
            TextBoxDatabaseName = new TextBox();
            label10 = new Label();
            TextBoxDatabaseUser = new TextBox();
            label5 = new Label();
            TextBoxDatabasePassword = new TextBox();
            ButtonShowDatabasePassword = new RockPillButton();
            LabelDatabaseSsl = new Label();
            ComboBoxDatabaseSsl = new ComboBox();
            ButtonTestDatabase = new RockPillButton();
            ButtonUseConnection = new RockPillButton();
            ButtonChooseDatabase = new RockPillButton();
            ButtonMemberFieldKey = new RockPillButton();
            ButtonDatabaseCopies = new RockPillButton();
            TabPageWordPress = new TabPage();
            groupBox2 = new RockCardPanel();
            label15 = new Label();
            TextBoxWordPressUsername = new TextBox();
            label14 = new Label();
            TextBoxWordPressAppPassword = new TextBox();
            ButtonShowWordPressAppPassword = new RockPillButton();
            TabPageMail = new TabPage();
            groupBox4 = new RockCardPanel();
            label24 = new Label();
            TextBoxSermonNotesEmailUrl = new TextBox();
            label23 = new Label();
            TextBoxFormsMailbox = new TextBox();
            ButtonSyncFormsMailbox = new RockPillButton();
            label77 = new Label();
            TextBoxFormsMailboxPassword = new TextBox();
            ButtonShowFormsMailboxPassword = new RockPillButton();
            label22 = new Label();
            TextBoxPrayerRequestsEmailUrl = new TextBox();
            label21 = new Label();
            TextBoxFormsImapHost = new TextBox();
            LabelWebmailAddress = new Label();
            TextBoxWebmailAddress = new TextBox();
            label78 = new Label();
            TextBoxFormsImapPort = new TextBox();
            LabelNotificationPin = new Label();
            TextBoxNotificationPin = new TextBox();
            ButtonShowNotificationPin = new RockPillButton();
            TabPageTwilio = new TabPage();
            GroupBoxTwilio = new RockCardPanel();
            LabelTwilioAccountSid = new Label();
            TextBoxTwilioAccountSid = new TextBox();
            ButtonShowTwilioAccountSid = new RockPillButton();
            LabelTwilioAuthToken = new Label();
            TextBoxTwilioAuthToken = new TextBox();
            ButtonShowTwilioAuthToken = new RockPillButton();
            LabelTwilioFrom = new Label();
            TextBoxTwilioFromPhoneNumber = new TextBox();
            ButtonShowTwilioFromPhoneNumber = new RockPillButton();
            LabelTwilioStudioFlowSid = new Label();
            TextBoxTwilioStudioFlowSid = new TextBox();
            ButtonShowTwilioStudioFlowSid = new RockPillButton();
            TabPageBrevo = new TabPage();
            GroupBoxBrevo = new RockCardPanel();
            LabelBrevoApiKey = new Label();
            TextBoxBrevoApiKey = new TextBox();
            ButtonShowBrevoApiKey = new RockPillButton();
            CheckBoxEmailErrorReports = new RockToggle();
            CheckBoxSendErrorReportsToSupport = new RockToggle();
            CheckBoxTrackEmail = new RockToggle();
            LabelTrackEmailNote = new Label();
            TabPageNotifications = new TabPage();
            GroupBoxNotifications = new RockCardPanel();
            LabelNotificationPrimary = new Label();
            CheckBoxNotificationPrimary = new RockToggle();
            ButtonOpenOverdueAlerts = new RockPillButton();
            LabelCloudNotifications = new Label();
            CheckBoxCloudNotifications = new RockToggle();
            ButtonCheckCloudDatabase = new RockPillButton();
            LabelCloudNotificationStatus = new Label();
            LabelNotificationWatcherStatus = new Label();
            TabPageGoogle = new TabPage();
            GroupBoxGoogleCalendar = new RockCardPanel();
            LabelGoogleCalendarApiKey = new Label();
            TextBoxGoogleCalendarApiKey = new TextBox();
            ButtonShowGoogleCalendarApiKey = new RockPillButton();
            TabPageOffering = new TabPage();
            GroupBoxXai = new RockCardPanel();
            LabelXaiApiKey = new Label();
            TextBoxXaiApiKey = new TextBox();
            ButtonShowXaiApiKey = new RockPillButton();
            ButtonTestXaiApiKey = new RockPillButton();
            LabelXaiModel = new Label();
            TextBoxXaiModel = new TextBox();
            LabelDictation = new Label();
            ComboBoxDictationEngine = new ComboBox();
            LabelAnnouncementEngine = new Label();
            ComboBoxAnnouncementEngine = new ComboBox();
            ButtonAiFeatures = new RockPillButton();
            GroupBoxGrokAmountOcr = new RockCardPanel();
            CheckBoxUseGrokVisionForCheckAmounts = new RockToggle();
            LabelGrokAmountOcrHelp = new Label();
            LabelOfferingXaiNote = new Label();
            TabPageOfferingSettings = new TabPage();
            GroupBoxStripeGiving = new RockCardPanel();
            LabelStripeFee = new Label();
            LabelStripeMerchant = new Label();
            LabelStripeGross = new Label();
            ButtonStripeGivingSetup = new RockPillButton();
            ButtonStripeGivingExport = new RockPillButton();
            TabPageStream = new TabPage();
            PanelStream = new Panel();
            LabelStreamServices = new Label();
            CheckBoxStreamMux = new RockToggle();
            CheckBoxStreamYouTube = new RockToggle();
            CheckBoxStreamFacebook = new RockToggle();
            CheckBoxStreamVimeo = new RockToggle();
            LabelActiveStreamService = new Label();
            ComboBoxActiveStreamProvider = new ComboBox();
            LabelObsSyncStatus = new Label();
            tabControl1 = new RockTabControl();
            TabPageMuxCom = new TabPage();
            groupBox5 = new RockCardPanel();
            LabelMuxIngestUrl = new Label();
            TextBoxMuxIngestUrl = new TextBox();
            LabelMuxStreamKey = new Label();
            TextBoxMuxStreamKey = new TextBox();
            ButtonShowMuxStreamKey = new RockPillButton();
            LabelMuxPlaybackId = new Label();
            TextBoxMuxPlaybackId = new TextBox();
            label31 = new Label();
            TextBoxMuxTokenID = new TextBox();
            ButtonShowMuxTokenID = new RockPillButton();
            label30 = new Label();
            TextBoxMuxSecretKey = new TextBox();
            ButtonShowMuxSecretKey = new RockPillButton();
            ButtonTestMuxViewers = new RockPillButton();
            TabPageYouTube = new TabPage();
            GroupBoxYouTube = new RockCardPanel();
            LabelYouTubeIngestUrl = new Label();
            TextBoxYouTubeIngestUrl = new TextBox();
            LabelYouTubeStreamKey = new Label();
            TextBoxYouTubeStreamKey = new TextBox();
            ButtonShowYouTubeStreamKey = new RockPillButton();
            LabelYouTubeWatchUrl = new Label();
            TextBoxYouTubeWatchUrl = new TextBox();
            LinkLabelYouTube = new LinkLabel();
            LabelYouTubeHelp = new Label();
            TabPageFacebook = new TabPage();
            GroupBoxFacebook = new RockCardPanel();
            LabelFacebookIngestUrl = new Label();
            TextBoxFacebookIngestUrl = new TextBox();
            LabelFacebookStreamKey = new Label();
            TextBoxFacebookStreamKey = new TextBox();
            ButtonShowFacebookStreamKey = new RockPillButton();
            LabelFacebookWatchUrl = new Label();
            TextBoxFacebookWatchUrl = new TextBox();
            LinkLabelFacebook = new LinkLabel();
            LabelFacebookHelp = new Label();
            TabPageVimeo = new TabPage();
            GroupBoxVimeo = new RockCardPanel();
            LabelVimeoIngestUrl = new Label();
            TextBoxVimeoIngestUrl = new TextBox();
            LabelVimeoStreamKey = new Label();
            TextBoxVimeoStreamKey = new TextBox();
            ButtonShowVimeoStreamKey = new RockPillButton();
            LabelVimeoWatchUrl = new Label();
            TextBoxVimeoWatchUrl = new TextBox();
            LinkLabelVimeo = new LinkLabel();
            LabelVimeoHelp = new Label();
            TabPageFiles = new TabPage();
            PanelFiles = new Panel();
            GroupBoxLivePrograms = new RockCardPanel();
            LabelObsStudioPath = new Label();
            TextBoxObsStudioPath = new TextBox();
            LabelOpenLpPath = new Label();
            TextBoxOpenLpPath = new TextBox();
            LabelObsWebSocketPassword = new Label();
            TextBoxObsWebSocketPassword = new TextBox();
            ButtonShowObsWebSocketPassword = new RockPillButton();
            LabelObsWebSocketPasswordHelp = new Label();
            groupBox3 = new RockCardPanel();
            label1 = new Label();
            TextBoxPathToCalendarWordDocuments = new TextBox();
            label71 = new Label();
            TextBoxPathToMonthlyCalendarBackgrounds = new TextBox();
            label13 = new Label();
            TextBoxPathToSermonNotes = new TextBox();
            label16 = new Label();
            TextBoxPathToSermonPowerPoints = new TextBox();
            label19 = new Label();
            TextBoxPathToSermonPowerPointSlideBackground = new TextBox();
            label17 = new Label();
            TextBoxPathToAnnouncementsPowerPoints = new TextBox();
            label18 = new Label();
            TextBoxPathToPrayerRequestsPowerPoints = new TextBox();
            label20 = new Label();
            TextBoxPathToPrayerRequestPowerPointSlideBackground = new TextBox();
            TabPageKiosk = new TabPage();
            PanelKiosk = new Panel();
            label81 = new Label();
            CheckBoxKioskMode = new RockToggle();
            label80 = new Label();
            ComboBoxVirtualKeyboardSize = new ComboBox();
            TabPageTools = new TabPage();
            PanelTools = new Panel();
            ButtonGuidedSetup = new RockCardButton();
            ButtonWallCalendar = new RockCardButton();
            ButtonVoice = new RockCardButton();
            ButtonPrinter = new RockCardButton();
            ButtonEnterLicense = new RockCardButton();
            ButtonImportCsv = new RockPillButton();
            ButtonMediaLibrary = new RockPillButton();
            groupBox10 = new RockCardPanel();
            ButtonNewChurch = new RockCardButton();
            ButtonEditChurch = new RockCardButton();
            ButtonUseBuiltInChurch = new RockCardButton();
            ButtonCreateEmptyDatabase = new RockCardButton();
            TabPageDiagnostics = new TabPage();
            PanelDiagnostics = new Panel();
            CardDiagnostics = new RockCardPanel();
            ToggleCheckForUpdatesAtStartup = new RockToggle();
            ButtonCheckForUpdates = new RockPillButton();
            ButtonViewLog = new RockPillButton();
            ButtonOpenLogFolder = new RockPillButton();
            LabelSendErrorReportsTo = new Label();
            TextBoxSendErrorReportsTo = new TextBox();
            TabPageClerkDocuments = new TabPage();
            ClerkDocumentsSettings = new ClerkDocumentsSettingsControl();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            LabelLanguage = new Label();
            ComboBoxUiLanguage = new ComboBox();
            RockBottomBar = new RockBottomBar();
            ButtonModuleHelp = new RockPillButton();
            ButtonLoadSettings = new RockPillButton();
            ButtonLoadFromFile = new RockPillButton();
            ButtonSaveToFile = new RockPillButton();
            ButtonSaveSettings = new RockPillButton();
            ButtonClose = new RockPillButton();
            PanelBody.SuspendLayout();
            TabsSettings.SuspendLayout();
            TabPageChurch.SuspendLayout();
            GrouBoxMinistryInformation.SuspendLayout();
            TabPageAccounts.SuspendLayout();
            TabsAccounts.SuspendLayout();
            TabPageDatabase.SuspendLayout();
            groupBox1.SuspendLayout();
            TabPageWordPress.SuspendLayout();
            groupBox2.SuspendLayout();
            TabPageMail.SuspendLayout();
            groupBox4.SuspendLayout();
            TabPageTwilio.SuspendLayout();
            GroupBoxTwilio.SuspendLayout();
            TabPageBrevo.SuspendLayout();
            GroupBoxBrevo.SuspendLayout();
            TabPageNotifications.SuspendLayout();
            GroupBoxNotifications.SuspendLayout();
            TabPageGoogle.SuspendLayout();
            GroupBoxGoogleCalendar.SuspendLayout();
            TabPageOffering.SuspendLayout();
            GroupBoxXai.SuspendLayout();
            GroupBoxGrokAmountOcr.SuspendLayout();
            TabPageOfferingSettings.SuspendLayout();
            GroupBoxStripeGiving.SuspendLayout();
            TabPageStream.SuspendLayout();
            PanelStream.SuspendLayout();
            tabControl1.SuspendLayout();
            TabPageMuxCom.SuspendLayout();
            groupBox5.SuspendLayout();
            TabPageYouTube.SuspendLayout();
            GroupBoxYouTube.SuspendLayout();
            TabPageFacebook.SuspendLayout();
            GroupBoxFacebook.SuspendLayout();
            TabPageVimeo.SuspendLayout();
            GroupBoxVimeo.SuspendLayout();
            TabPageFiles.SuspendLayout();
            PanelFiles.SuspendLayout();
            GroupBoxLivePrograms.SuspendLayout();
            groupBox3.SuspendLayout();
            TabPageKiosk.SuspendLayout();
            PanelKiosk.SuspendLayout();
            TabPageTools.SuspendLayout();
            PanelTools.SuspendLayout();
            groupBox10.SuspendLayout();
            TabPageDiagnostics.SuspendLayout();
            PanelDiagnostics.SuspendLayout();
            CardDiagnostics.SuspendLayout();
            TabPageClerkDocuments.SuspendLayout();
            RockHeaderBar.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            PanelBody.Controls.Add(TabsSettings);
            //
            // PanelBody
            //
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Name = "PanelBody";
            PanelBody.TabIndex = 0;
            TabsSettings.Controls.Add(TabPageChurch);
            TabsSettings.Controls.Add(TabPageAccounts);
            TabsSettings.Controls.Add(TabPageStream);
            TabsSettings.Controls.Add(TabPageFiles);
            TabsSettings.Controls.Add(TabPageKiosk);
            TabsSettings.Controls.Add(TabPageTools);
            TabsSettings.Controls.Add(TabPageDiagnostics);
            TabsSettings.Controls.Add(TabPageClerkDocuments);
            //
            // TabsSettings
            //
            TabsSettings.Dock = DockStyle.Fill;
            TabsSettings.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            // Eight tabs of 130 fit the 1064 wide window, so Diagnostics shows whole.
            TabsSettings.ItemSize = new Size(130, 48);
            TabsSettings.Name = "TabsSettings";
            TabsSettings.TabIndex = 1;
            TabPageChurch.Controls.Add(GrouBoxMinistryInformation);
            //
            // TabPageChurch
            //
            TabPageChurch.AutoScroll = true;
            TabPageChurch.BackColor = RockTheme.Page;
            TabPageChurch.Padding = new Padding(8);
            TabPageChurch.Text = Strings.Get("ApplicationSettings_TabPageChurch_Text");
            TabPageChurch.Name = "TabPageChurch";
            TabPageChurch.TabIndex = 2;
            GrouBoxMinistryInformation.Controls.Add(label6);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryName);
            GrouBoxMinistryInformation.Controls.Add(label2);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryAddress);
            GrouBoxMinistryInformation.Controls.Add(label68);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryCity);
            GrouBoxMinistryInformation.Controls.Add(label69);
            GrouBoxMinistryInformation.Controls.Add(ComboBoxMinistryStateProvince);
            GrouBoxMinistryInformation.Controls.Add(label70);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryZipCode);
            GrouBoxMinistryInformation.Controls.Add(label79);
            GrouBoxMinistryInformation.Controls.Add(ComboBoxMinistryCountry);
            GrouBoxMinistryInformation.Controls.Add(label3);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryPhone);
            GrouBoxMinistryInformation.Controls.Add(CheckBoxShareChurchPhone);
            GrouBoxMinistryInformation.Controls.Add(label4);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryEmail);
            GrouBoxMinistryInformation.Controls.Add(LabelSeniorPastor);
            GrouBoxMinistryInformation.Controls.Add(TextBoxSeniorPastor);
            GrouBoxMinistryInformation.Controls.Add(label8);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryWebsite);
            GrouBoxMinistryInformation.Controls.Add(LabelMinistryServiceTimes);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryServiceTimes);
            GrouBoxMinistryInformation.Controls.Add(LabelMinistryWhatWeBelieveUrl);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryWhatWeBelieveUrl);
            GrouBoxMinistryInformation.Controls.Add(LabelMinistryStatementOfFaith);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryStatementOfFaith);
            GrouBoxMinistryInformation.Controls.Add(label83);
            GrouBoxMinistryInformation.Controls.Add(TextBoxMinistryMissionStatement);
            GrouBoxMinistryInformation.Controls.Add(label82);
            GrouBoxMinistryInformation.Controls.Add(PictureBoxMinistryLogo);
            //
            // GrouBoxMinistryInformation
            //
            GrouBoxMinistryInformation.BackColor = RockTheme.Card;
            GrouBoxMinistryInformation.Size = new Size(1016, 876);
            GrouBoxMinistryInformation.Location = new Point(8, 8);
            GrouBoxMinistryInformation.Title = Strings.Get("ApplicationSettings_GrouBoxMinistryInformation_Title");
            GrouBoxMinistryInformation.Name = "GrouBoxMinistryInformation";
            GrouBoxMinistryInformation.TabIndex = 3;
            //
            // label6
            //
            label6.Location = new Point(20, 48);
            label6.Size = new Size(300, 28);
            label6.AutoEllipsis = true;
            label6.TextAlign = ContentAlignment.MiddleLeft;
            label6.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label6.BackColor = RockTheme.Card;
            label6.ForeColor = RockTheme.Label;
            label6.Text = Strings.Get("ApplicationSettings_label6_Text");
            label6.Name = "label6";
            label6.TabIndex = 4;
            //
            // TextBoxMinistryName
            //
            TextBoxMinistryName.Location = new Point(330, 48);
            TextBoxMinistryName.Size = new Size(520, 28);
            TextBoxMinistryName.BackColor = Color.White;
            TextBoxMinistryName.ForeColor = Color.Black;
            TextBoxMinistryName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryName.Name = "TextBoxMinistryName";
            TextBoxMinistryName.TabIndex = 5;
            //
            // label2
            //
            label2.Location = new Point(20, 88);
            label2.Size = new Size(300, 28);
            label2.AutoEllipsis = true;
            label2.TextAlign = ContentAlignment.MiddleLeft;
            label2.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.BackColor = RockTheme.Card;
            label2.ForeColor = RockTheme.Label;
            label2.Text = Strings.Get("ApplicationSettings_label2_Text");
            label2.Name = "label2";
            label2.TabIndex = 6;
            //
            // TextBoxMinistryAddress
            //
            TextBoxMinistryAddress.Location = new Point(330, 88);
            TextBoxMinistryAddress.Size = new Size(520, 28);
            TextBoxMinistryAddress.BackColor = Color.White;
            TextBoxMinistryAddress.ForeColor = Color.Black;
            TextBoxMinistryAddress.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryAddress.Name = "TextBoxMinistryAddress";
            TextBoxMinistryAddress.TabIndex = 7;
            //
            // label68
            //
            label68.Location = new Point(20, 128);
            label68.Size = new Size(300, 28);
            label68.AutoEllipsis = true;
            label68.TextAlign = ContentAlignment.MiddleLeft;
            label68.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label68.BackColor = RockTheme.Card;
            label68.ForeColor = RockTheme.Label;
            label68.Text = Strings.Get("ApplicationSettings_label68_Text");
            label68.Name = "label68";
            label68.TabIndex = 8;
            //
            // TextBoxMinistryCity
            //
            TextBoxMinistryCity.Location = new Point(330, 128);
            TextBoxMinistryCity.Size = new Size(520, 28);
            TextBoxMinistryCity.BackColor = Color.White;
            TextBoxMinistryCity.ForeColor = Color.Black;
            TextBoxMinistryCity.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryCity.Name = "TextBoxMinistryCity";
            TextBoxMinistryCity.TabIndex = 9;
            //
            // label69
            //
            label69.Location = new Point(20, 168);
            label69.Size = new Size(300, 28);
            label69.AutoEllipsis = true;
            label69.TextAlign = ContentAlignment.MiddleLeft;
            label69.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label69.BackColor = RockTheme.Card;
            label69.ForeColor = RockTheme.Label;
            label69.Text = Strings.Get("ApplicationSettings_label69_Text");
            label69.Name = "label69";
            label69.TabIndex = 10;
            //
            // ComboBoxMinistryStateProvince
            //
            ComboBoxMinistryStateProvince.Location = new Point(330, 168);
            ComboBoxMinistryStateProvince.Size = new Size(520, 28);
            ComboBoxMinistryStateProvince.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxMinistryStateProvince.Name = "ComboBoxMinistryStateProvince";
            ComboBoxMinistryStateProvince.TabIndex = 11;
            //
            // label70
            //
            label70.Location = new Point(20, 208);
            label70.Size = new Size(300, 28);
            label70.AutoEllipsis = true;
            label70.TextAlign = ContentAlignment.MiddleLeft;
            label70.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label70.BackColor = RockTheme.Card;
            label70.ForeColor = RockTheme.Label;
            label70.Text = Strings.Get("ApplicationSettings_label70_Text");
            label70.Name = "label70";
            label70.TabIndex = 12;
            //
            // TextBoxMinistryZipCode
            //
            TextBoxMinistryZipCode.Location = new Point(330, 208);
            TextBoxMinistryZipCode.Size = new Size(520, 28);
            TextBoxMinistryZipCode.BackColor = Color.White;
            TextBoxMinistryZipCode.ForeColor = Color.Black;
            TextBoxMinistryZipCode.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryZipCode.Name = "TextBoxMinistryZipCode";
            TextBoxMinistryZipCode.TabIndex = 13;
            //
            // label79
            //
            label79.Location = new Point(20, 248);
            label79.Size = new Size(300, 28);
            label79.AutoEllipsis = true;
            label79.TextAlign = ContentAlignment.MiddleLeft;
            label79.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label79.BackColor = RockTheme.Card;
            label79.ForeColor = RockTheme.Label;
            label79.Text = Strings.Get("ApplicationSettings_label79_Text");
            label79.Name = "label79";
            label79.TabIndex = 14;
            //
            // ComboBoxMinistryCountry
            //
            ComboBoxMinistryCountry.Location = new Point(330, 248);
            ComboBoxMinistryCountry.Size = new Size(520, 28);
            ComboBoxMinistryCountry.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxMinistryCountry.Name = "ComboBoxMinistryCountry";
            ComboBoxMinistryCountry.TabIndex = 15;
            //
            // label3
            //
            label3.Location = new Point(20, 288);
            label3.Size = new Size(300, 28);
            label3.AutoEllipsis = true;
            label3.TextAlign = ContentAlignment.MiddleLeft;
            label3.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label3.BackColor = RockTheme.Card;
            label3.ForeColor = RockTheme.Label;
            label3.Text = Strings.Get("ApplicationSettings_label3_Text");
            label3.Name = "label3";
            label3.TabIndex = 16;
            //
            // TextBoxMinistryPhone
            //
            TextBoxMinistryPhone.Location = new Point(330, 288);
            TextBoxMinistryPhone.Size = new Size(520, 28);
            TextBoxMinistryPhone.BackColor = Color.White;
            TextBoxMinistryPhone.ForeColor = Color.Black;
            TextBoxMinistryPhone.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryPhone.Name = "TextBoxMinistryPhone";
            TextBoxMinistryPhone.TabIndex = 17;
            //
            // CheckBoxShareChurchPhone
            //
            CheckBoxShareChurchPhone.Location = new Point(20, 328);
            CheckBoxShareChurchPhone.Size = new Size(900, 32);
            CheckBoxShareChurchPhone.ForeColor = RockTheme.Label;
            CheckBoxShareChurchPhone.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxShareChurchPhone.Text = Strings.Get("ApplicationSettings_CheckBoxShareChurchPhone_Text");
            CheckBoxShareChurchPhone.Name = "CheckBoxShareChurchPhone";
            CheckBoxShareChurchPhone.TabIndex = 18;
            //
            // label4
            //
            label4.Location = new Point(20, 372);
            label4.Size = new Size(300, 28);
            label4.AutoEllipsis = true;
            label4.TextAlign = ContentAlignment.MiddleLeft;
            label4.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label4.BackColor = RockTheme.Card;
            label4.ForeColor = RockTheme.Label;
            label4.Text = Strings.Get("ApplicationSettings_label4_Text");
            label4.Name = "label4";
            label4.TabIndex = 19;
            //
            // TextBoxMinistryEmail
            //
            TextBoxMinistryEmail.Location = new Point(330, 372);
            TextBoxMinistryEmail.Size = new Size(520, 28);
            TextBoxMinistryEmail.BackColor = Color.White;
            TextBoxMinistryEmail.ForeColor = Color.Black;
            TextBoxMinistryEmail.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryEmail.Name = "TextBoxMinistryEmail";
            TextBoxMinistryEmail.TabIndex = 20;
            //
            // LabelSeniorPastor
            //
            LabelSeniorPastor.Location = new Point(20, 412);
            LabelSeniorPastor.Size = new Size(300, 28);
            LabelSeniorPastor.AutoEllipsis = true;
            LabelSeniorPastor.TextAlign = ContentAlignment.MiddleLeft;
            LabelSeniorPastor.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelSeniorPastor.BackColor = RockTheme.Card;
            LabelSeniorPastor.ForeColor = RockTheme.Label;
            LabelSeniorPastor.Text = Strings.Get("ApplicationSettings_LabelSeniorPastor_Text");
            LabelSeniorPastor.Name = "LabelSeniorPastor";
            LabelSeniorPastor.TabIndex = 21;
            //
            // TextBoxSeniorPastor
            //
            TextBoxSeniorPastor.Location = new Point(330, 412);
            TextBoxSeniorPastor.Size = new Size(520, 28);
            TextBoxSeniorPastor.BackColor = Color.White;
            TextBoxSeniorPastor.ForeColor = Color.Black;
            TextBoxSeniorPastor.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxSeniorPastor.Name = "TextBoxSeniorPastor";
            TextBoxSeniorPastor.TabIndex = 22;
            //
            // label8
            //
            label8.Location = new Point(20, 452);
            label8.Size = new Size(300, 28);
            label8.AutoEllipsis = true;
            label8.TextAlign = ContentAlignment.MiddleLeft;
            label8.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label8.BackColor = RockTheme.Card;
            label8.ForeColor = RockTheme.Label;
            label8.Text = Strings.Get("ApplicationSettings_label8_Text");
            label8.Name = "label8";
            label8.TabIndex = 23;
            //
            // TextBoxMinistryWebsite
            //
            TextBoxMinistryWebsite.Location = new Point(330, 452);
            TextBoxMinistryWebsite.Size = new Size(520, 28);
            TextBoxMinistryWebsite.BackColor = Color.White;
            TextBoxMinistryWebsite.ForeColor = Color.Black;
            TextBoxMinistryWebsite.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryWebsite.Name = "TextBoxMinistryWebsite";
            TextBoxMinistryWebsite.TabIndex = 24;
            //
            // LabelMinistryServiceTimes
            //
            LabelMinistryServiceTimes.Location = new Point(20, 492);
            LabelMinistryServiceTimes.Size = new Size(300, 28);
            LabelMinistryServiceTimes.AutoEllipsis = true;
            LabelMinistryServiceTimes.TextAlign = ContentAlignment.MiddleLeft;
            LabelMinistryServiceTimes.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMinistryServiceTimes.BackColor = RockTheme.Card;
            LabelMinistryServiceTimes.ForeColor = RockTheme.Label;
            LabelMinistryServiceTimes.Text = Strings.Get("ApplicationSettings_LabelMinistryServiceTimes_Text");
            LabelMinistryServiceTimes.Name = "LabelMinistryServiceTimes";
            LabelMinistryServiceTimes.TabIndex = 25;
            //
            // TextBoxMinistryServiceTimes
            //
            TextBoxMinistryServiceTimes.Location = new Point(330, 492);
            TextBoxMinistryServiceTimes.Size = new Size(520, 56);
            TextBoxMinistryServiceTimes.Multiline = true;
            TextBoxMinistryServiceTimes.BackColor = Color.White;
            TextBoxMinistryServiceTimes.ForeColor = Color.Black;
            TextBoxMinistryServiceTimes.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryServiceTimes.Name = "TextBoxMinistryServiceTimes";
            TextBoxMinistryServiceTimes.TabIndex = 26;
            //
            // LabelMinistryWhatWeBelieveUrl
            //
            LabelMinistryWhatWeBelieveUrl.Location = new Point(20, 560);
            LabelMinistryWhatWeBelieveUrl.Size = new Size(300, 28);
            LabelMinistryWhatWeBelieveUrl.AutoEllipsis = true;
            LabelMinistryWhatWeBelieveUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelMinistryWhatWeBelieveUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMinistryWhatWeBelieveUrl.BackColor = RockTheme.Card;
            LabelMinistryWhatWeBelieveUrl.ForeColor = RockTheme.Label;
            LabelMinistryWhatWeBelieveUrl.Text = Strings.Get("ApplicationSettings_LabelMinistryWhatWeBelieveUrl_Text");
            LabelMinistryWhatWeBelieveUrl.Name = "LabelMinistryWhatWeBelieveUrl";
            LabelMinistryWhatWeBelieveUrl.TabIndex = 27;
            //
            // TextBoxMinistryWhatWeBelieveUrl
            //
            TextBoxMinistryWhatWeBelieveUrl.Location = new Point(330, 560);
            TextBoxMinistryWhatWeBelieveUrl.Size = new Size(520, 28);
            TextBoxMinistryWhatWeBelieveUrl.BackColor = Color.White;
            TextBoxMinistryWhatWeBelieveUrl.ForeColor = Color.Black;
            TextBoxMinistryWhatWeBelieveUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryWhatWeBelieveUrl.Name = "TextBoxMinistryWhatWeBelieveUrl";
            TextBoxMinistryWhatWeBelieveUrl.TabIndex = 28;
            //
            // LabelMinistryStatementOfFaith
            //
            LabelMinistryStatementOfFaith.Location = new Point(20, 600);
            LabelMinistryStatementOfFaith.Size = new Size(300, 28);
            LabelMinistryStatementOfFaith.AutoEllipsis = true;
            LabelMinistryStatementOfFaith.TextAlign = ContentAlignment.MiddleLeft;
            LabelMinistryStatementOfFaith.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMinistryStatementOfFaith.BackColor = RockTheme.Card;
            LabelMinistryStatementOfFaith.ForeColor = RockTheme.Label;
            LabelMinistryStatementOfFaith.Text = Strings.Get("ApplicationSettings_LabelMinistryStatementOfFaith_Text");
            LabelMinistryStatementOfFaith.Name = "LabelMinistryStatementOfFaith";
            LabelMinistryStatementOfFaith.TabIndex = 29;
            //
            // TextBoxMinistryStatementOfFaith
            //
            TextBoxMinistryStatementOfFaith.Location = new Point(330, 600);
            TextBoxMinistryStatementOfFaith.Size = new Size(520, 56);
            TextBoxMinistryStatementOfFaith.Multiline = true;
            TextBoxMinistryStatementOfFaith.BackColor = Color.White;
            TextBoxMinistryStatementOfFaith.ForeColor = Color.Black;
            TextBoxMinistryStatementOfFaith.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryStatementOfFaith.Name = "TextBoxMinistryStatementOfFaith";
            TextBoxMinistryStatementOfFaith.TabIndex = 30;
            //
            // label83
            //
            label83.Location = new Point(20, 668);
            label83.Size = new Size(300, 28);
            label83.AutoEllipsis = true;
            label83.TextAlign = ContentAlignment.MiddleLeft;
            label83.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label83.BackColor = RockTheme.Card;
            label83.ForeColor = RockTheme.Label;
            label83.Text = Strings.Get("ApplicationSettings_label83_Text");
            label83.Name = "label83";
            label83.TabIndex = 31;
            //
            // TextBoxMinistryMissionStatement
            //
            TextBoxMinistryMissionStatement.Location = new Point(330, 668);
            TextBoxMinistryMissionStatement.Size = new Size(520, 56);
            TextBoxMinistryMissionStatement.Multiline = true;
            TextBoxMinistryMissionStatement.BackColor = Color.White;
            TextBoxMinistryMissionStatement.ForeColor = Color.Black;
            TextBoxMinistryMissionStatement.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMinistryMissionStatement.Name = "TextBoxMinistryMissionStatement";
            TextBoxMinistryMissionStatement.LostFocus += TextBoxMissionStatement_LostFocus;
            TextBoxMinistryMissionStatement.TabIndex = 32;
            //
            // label82
            //
            label82.Location = new Point(20, 736);
            label82.Size = new Size(300, 28);
            label82.AutoEllipsis = true;
            label82.TextAlign = ContentAlignment.MiddleLeft;
            label82.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label82.BackColor = RockTheme.Card;
            label82.ForeColor = RockTheme.Label;
            label82.Text = Strings.Get("ApplicationSettings_label82_Text");
            label82.Name = "label82";
            label82.TabIndex = 33;
            //
            // PictureBoxMinistryLogo
            //
            PictureBoxMinistryLogo.Location = new Point(330, 736);
            PictureBoxMinistryLogo.Size = new Size(160, 120);
            PictureBoxMinistryLogo.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxMinistryLogo.Cursor = Cursors.Hand;
            PictureBoxMinistryLogo.Name = "PictureBoxMinistryLogo";
            PictureBoxMinistryLogo.TabIndex = 34;
            PictureBoxMinistryLogo.Click += PictureBoxMinistryLogo_Click;
            TabPageAccounts.Controls.Add(TabsAccounts);
            //
            // TabPageAccounts
            //
            TabPageAccounts.AutoScroll = true;
            TabPageAccounts.BackColor = RockTheme.Page;
            TabPageAccounts.Padding = new Padding(8);
            TabPageAccounts.Text = Strings.Get("ApplicationSettings_TabPageAccounts_Text");
            TabPageAccounts.Name = "TabPageAccounts";
            TabPageAccounts.TabIndex = 35;
            TabsAccounts.Controls.Add(TabPageDatabase);
            TabsAccounts.Controls.Add(TabPageWordPress);
            TabsAccounts.Controls.Add(TabPageMail);
            TabsAccounts.Controls.Add(TabPageTwilio);
            TabsAccounts.Controls.Add(TabPageBrevo);
            TabsAccounts.Controls.Add(TabPageNotifications);
            TabsAccounts.Controls.Add(TabPageGoogle);
            TabsAccounts.Controls.Add(TabPageOffering);
            TabsAccounts.Controls.Add(TabPageOfferingSettings);
            //
            // TabsAccounts
            //
            TabsAccounts.Dock = DockStyle.Fill;
            TabsAccounts.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TabsAccounts.Name = "TabsAccounts";
            TabsAccounts.TabIndex = 36;
            TabPageDatabase.Controls.Add(groupBox1);
            //
            // TabPageDatabase
            //
            TabPageDatabase.AutoScroll = true;
            TabPageDatabase.BackColor = RockTheme.Page;
            TabPageDatabase.Padding = new Padding(8);
            TabPageDatabase.Text = Strings.Get("ApplicationSettings_TabPageDatabase_Text");
            TabPageDatabase.Name = "TabPageDatabase";
            TabPageDatabase.TabIndex = 37;
            groupBox1.Controls.Add(label12);
            groupBox1.Controls.Add(TextBoxDatabaseURL);
            groupBox1.Controls.Add(label11);
            groupBox1.Controls.Add(TextBoxDatabaseName);
            groupBox1.Controls.Add(label10);
            groupBox1.Controls.Add(TextBoxDatabaseUser);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(TextBoxDatabasePassword);
            groupBox1.Controls.Add(ButtonShowDatabasePassword);
            groupBox1.Controls.Add(LabelDatabaseSsl);
            groupBox1.Controls.Add(ComboBoxDatabaseSsl);
            groupBox1.Controls.Add(ButtonTestDatabase);
            groupBox1.Controls.Add(ButtonUseConnection);
            groupBox1.Controls.Add(ButtonChooseDatabase);
            groupBox1.Controls.Add(ButtonMemberFieldKey);
            groupBox1.Controls.Add(ButtonDatabaseCopies);
            //
            // groupBox1
            //
            groupBox1.BackColor = RockTheme.Card;
            groupBox1.Size = new Size(1016, 360);
            groupBox1.Location = new Point(8, 8);
            groupBox1.Title = Strings.Get("ApplicationSettings_groupBox1_Title");
            groupBox1.Name = "groupBox1";
            groupBox1.TabIndex = 38;
            //
            // label12
            //
            label12.Location = new Point(20, 48);
            label12.Size = new Size(300, 28);
            label12.AutoEllipsis = true;
            label12.TextAlign = ContentAlignment.MiddleLeft;
            label12.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label12.BackColor = RockTheme.Card;
            label12.ForeColor = RockTheme.Label;
            label12.Text = Strings.Get("ApplicationSettings_label12_Text");
            label12.Name = "label12";
            label12.TabIndex = 39;
            //
            // TextBoxDatabaseURL
            //
            TextBoxDatabaseURL.Location = new Point(330, 48);
            TextBoxDatabaseURL.Size = new Size(520, 28);
            TextBoxDatabaseURL.BackColor = Color.White;
            TextBoxDatabaseURL.ForeColor = Color.Black;
            TextBoxDatabaseURL.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxDatabaseURL.Name = "TextBoxDatabaseURL";
            TextBoxDatabaseURL.TabIndex = 40;
            //
            // label11
            //
            label11.Location = new Point(20, 88);
            label11.Size = new Size(300, 28);
            label11.AutoEllipsis = true;
            label11.TextAlign = ContentAlignment.MiddleLeft;
            label11.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label11.BackColor = RockTheme.Card;
            label11.ForeColor = RockTheme.Label;
            label11.Text = Strings.Get("ApplicationSettings_label11_Text");
            label11.Name = "label11";
            label11.TabIndex = 41;
            //
            // TextBoxDatabaseName
            //
            TextBoxDatabaseName.Location = new Point(330, 88);
            TextBoxDatabaseName.Size = new Size(520, 28);
            TextBoxDatabaseName.BackColor = Color.White;
            TextBoxDatabaseName.ForeColor = Color.Black;
            TextBoxDatabaseName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxDatabaseName.Name = "TextBoxDatabaseName";
            TextBoxDatabaseName.TabIndex = 42;
            //
            // label10
            //
            label10.Location = new Point(20, 128);
            label10.Size = new Size(300, 28);
            label10.AutoEllipsis = true;
            label10.TextAlign = ContentAlignment.MiddleLeft;
            label10.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label10.BackColor = RockTheme.Card;
            label10.ForeColor = RockTheme.Label;
            label10.Text = Strings.Get("ApplicationSettings_label10_Text");
            label10.Name = "label10";
            label10.TabIndex = 43;
            //
            // TextBoxDatabaseUser
            //
            TextBoxDatabaseUser.Location = new Point(330, 128);
            TextBoxDatabaseUser.Size = new Size(520, 28);
            TextBoxDatabaseUser.BackColor = Color.White;
            TextBoxDatabaseUser.ForeColor = Color.Black;
            TextBoxDatabaseUser.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxDatabaseUser.Name = "TextBoxDatabaseUser";
            TextBoxDatabaseUser.TabIndex = 44;
            //
            // label5
            //
            label5.Location = new Point(20, 168);
            label5.Size = new Size(300, 28);
            label5.AutoEllipsis = true;
            label5.TextAlign = ContentAlignment.MiddleLeft;
            label5.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label5.BackColor = RockTheme.Card;
            label5.ForeColor = RockTheme.Label;
            label5.Text = Strings.Get("ApplicationSettings_label5_Text");
            label5.Name = "label5";
            label5.TabIndex = 45;
            //
            // TextBoxDatabasePassword
            //
            TextBoxDatabasePassword.Location = new Point(330, 168);
            TextBoxDatabasePassword.Size = new Size(520, 28);
            TextBoxDatabasePassword.BackColor = Color.White;
            TextBoxDatabasePassword.ForeColor = Color.Black;
            TextBoxDatabasePassword.UseSystemPasswordChar = true;
            TextBoxDatabasePassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxDatabasePassword.Name = "TextBoxDatabasePassword";
            TextBoxDatabasePassword.TabIndex = 46;
            //
            // ButtonShowDatabasePassword
            //
            ButtonShowDatabasePassword.Location = new Point(860, 168);
            ButtonShowDatabasePassword.Size = new Size(44, 28);
            ButtonShowDatabasePassword.Tag = "TextBoxDatabasePassword";
            ButtonShowDatabasePassword.TabStop = false;
            ButtonShowDatabasePassword.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowDatabasePassword.FlatStyle = FlatStyle.Flat;
            ButtonShowDatabasePassword.CenterText = true;
            ButtonShowDatabasePassword.IsLight = true;
            ButtonShowDatabasePassword.ForeColor = RockTheme.Header;
            ButtonShowDatabasePassword.UseVisualStyleBackColor = false;
            ButtonShowDatabasePassword.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowDatabasePassword_AccessibleName");
            ButtonShowDatabasePassword.Text = string.Empty;
            ButtonShowDatabasePassword.Name = "ButtonShowDatabasePassword";
            ButtonShowDatabasePassword.TabIndex = 47;
            //
            // LabelDatabaseSsl
            //
            LabelDatabaseSsl.Location = new Point(20, 208);
            LabelDatabaseSsl.Size = new Size(300, 28);
            LabelDatabaseSsl.AutoEllipsis = true;
            LabelDatabaseSsl.TextAlign = ContentAlignment.MiddleLeft;
            LabelDatabaseSsl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelDatabaseSsl.BackColor = RockTheme.Card;
            LabelDatabaseSsl.ForeColor = RockTheme.Label;
            LabelDatabaseSsl.Text = Strings.Get("ApplicationSettings_LabelDatabaseSsl_Text");
            LabelDatabaseSsl.Name = "LabelDatabaseSsl";
            LabelDatabaseSsl.TabIndex = 48;
            //
            // ComboBoxDatabaseSsl
            //
            ComboBoxDatabaseSsl.Location = new Point(330, 208);
            ComboBoxDatabaseSsl.Size = new Size(520, 28);
            ComboBoxDatabaseSsl.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxDatabaseSsl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxDatabaseSsl.Name = "ComboBoxDatabaseSsl";
            ComboBoxDatabaseSsl.TabIndex = 49;
            //
            // ButtonTestDatabase
            //
            ButtonTestDatabase.Location = new Point(20, 248);
            ButtonTestDatabase.Size = new Size(260, 40);
            ButtonTestDatabase.Font = new Font("Segoe UI Semibold", 12F);
            ButtonTestDatabase.CenterText = true;
            ButtonTestDatabase.IsLight = true;
            ButtonTestDatabase.ForeColor = RockTheme.Header;
            ButtonTestDatabase.UseVisualStyleBackColor = false;
            ButtonTestDatabase.Text = Strings.Get("ApplicationSettings_ButtonTestDatabase_Text");
            ButtonTestDatabase.AccessibleName = Strings.Get("ApplicationSettings_ButtonTestDatabase_Text");
            ButtonTestDatabase.Name = "ButtonTestDatabase";
            ButtonTestDatabase.TabIndex = 50;
            ButtonTestDatabase.Click += ButtonTestDatabase_Click;
            //
            // ButtonUseConnection
            //
            ButtonUseConnection.Location = new Point(290, 248);
            ButtonUseConnection.Size = new Size(260, 40);
            ButtonUseConnection.Font = new Font("Segoe UI Semibold", 12F);
            ButtonUseConnection.CenterText = true;
            ButtonUseConnection.IsLight = true;
            ButtonUseConnection.ForeColor = RockTheme.Header;
            ButtonUseConnection.UseVisualStyleBackColor = false;
            ButtonUseConnection.Text = Strings.Get("ApplicationSettings_ButtonUseConnection_Text");
            ButtonUseConnection.AccessibleName = Strings.Get("ApplicationSettings_ButtonUseConnection_Text");
            ButtonUseConnection.Name = "ButtonUseConnection";
            ButtonUseConnection.TabIndex = 51;
            ButtonUseConnection.Click += ButtonUseConnection_Click;
            //
            // ButtonChooseDatabase
            //
            ButtonChooseDatabase.Location = new Point(560, 248);
            ButtonChooseDatabase.Size = new Size(380, 40);
            ButtonChooseDatabase.Font = new Font("Segoe UI Semibold", 12F);
            ButtonChooseDatabase.CenterText = true;
            ButtonChooseDatabase.IsLight = true;
            ButtonChooseDatabase.ForeColor = RockTheme.Header;
            ButtonChooseDatabase.UseVisualStyleBackColor = false;
            ButtonChooseDatabase.Text = Strings.Get("ApplicationSettings_ButtonChooseDatabase_Text");
            ButtonChooseDatabase.AccessibleName = Strings.Get("ApplicationSettings_ButtonChooseDatabase_Text");
            ButtonChooseDatabase.Name = "ButtonChooseDatabase";
            ButtonChooseDatabase.TabIndex = 52;
            ButtonChooseDatabase.Click += ButtonChooseDatabase_Click;
            //
            // ButtonMemberFieldKey
            //
            ButtonMemberFieldKey.Location = new Point(20, 300);
            ButtonMemberFieldKey.Size = new Size(260, 40);
            ButtonMemberFieldKey.Font = new Font("Segoe UI Semibold", 12F);
            ButtonMemberFieldKey.CenterText = true;
            ButtonMemberFieldKey.IsLight = true;
            ButtonMemberFieldKey.ForeColor = RockTheme.Header;
            ButtonMemberFieldKey.UseVisualStyleBackColor = false;
            ButtonMemberFieldKey.Text = "Member field key";
            ButtonMemberFieldKey.AccessibleName = "Member field key";
            ButtonMemberFieldKey.Name = "ButtonMemberFieldKey";
            ButtonMemberFieldKey.TabIndex = 53;
            ButtonMemberFieldKey.Click += ButtonMemberFieldKey_Click;
            //
            // ButtonDatabaseCopies
            //
            ButtonDatabaseCopies.Location = new Point(290, 300);
            ButtonDatabaseCopies.Size = new Size(260, 40);
            ButtonDatabaseCopies.Font = new Font("Segoe UI Semibold", 12F);
            ButtonDatabaseCopies.CenterText = true;
            ButtonDatabaseCopies.IsLight = true;
            ButtonDatabaseCopies.ForeColor = RockTheme.Header;
            ButtonDatabaseCopies.UseVisualStyleBackColor = false;
            ButtonDatabaseCopies.Text = "Backups";
            ButtonDatabaseCopies.AccessibleName = "Backups";
            ButtonDatabaseCopies.Name = "ButtonDatabaseCopies";
            ButtonDatabaseCopies.TabIndex = 54;
            ButtonDatabaseCopies.Click += ButtonDatabaseCopies_Click;
            TabPageWordPress.Controls.Add(groupBox2);
            //
            // TabPageWordPress
            //
            TabPageWordPress.AutoScroll = true;
            TabPageWordPress.BackColor = RockTheme.Page;
            TabPageWordPress.Padding = new Padding(8);
            TabPageWordPress.Text = Strings.Get("ApplicationSettings_TabPageWordPress_Text");
            TabPageWordPress.Name = "TabPageWordPress";
            TabPageWordPress.TabIndex = 55;
            groupBox2.Controls.Add(label15);
            groupBox2.Controls.Add(TextBoxWordPressUsername);
            groupBox2.Controls.Add(label14);
            groupBox2.Controls.Add(TextBoxWordPressAppPassword);
            groupBox2.Controls.Add(ButtonShowWordPressAppPassword);
            //
            // groupBox2
            //
            groupBox2.BackColor = RockTheme.Card;
            groupBox2.Size = new Size(1016, 136);
            groupBox2.Location = new Point(8, 8);
            groupBox2.Title = Strings.Get("ApplicationSettings_groupBox2_Title");
            groupBox2.Name = "groupBox2";
            groupBox2.TabIndex = 56;
            //
            // label15
            //
            label15.Location = new Point(20, 48);
            label15.Size = new Size(300, 28);
            label15.AutoEllipsis = true;
            label15.TextAlign = ContentAlignment.MiddleLeft;
            label15.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label15.BackColor = RockTheme.Card;
            label15.ForeColor = RockTheme.Label;
            label15.Text = Strings.Get("ApplicationSettings_label15_Text");
            label15.Name = "label15";
            label15.TabIndex = 57;
            //
            // TextBoxWordPressUsername
            //
            TextBoxWordPressUsername.Location = new Point(330, 48);
            TextBoxWordPressUsername.Size = new Size(520, 28);
            TextBoxWordPressUsername.BackColor = Color.White;
            TextBoxWordPressUsername.ForeColor = Color.Black;
            TextBoxWordPressUsername.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxWordPressUsername.Name = "TextBoxWordPressUsername";
            TextBoxWordPressUsername.TabIndex = 58;
            //
            // label14
            //
            label14.Location = new Point(20, 88);
            label14.Size = new Size(300, 28);
            label14.AutoEllipsis = true;
            label14.TextAlign = ContentAlignment.MiddleLeft;
            label14.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label14.BackColor = RockTheme.Card;
            label14.ForeColor = RockTheme.Label;
            label14.Text = Strings.Get("ApplicationSettings_label14_Text");
            label14.Name = "label14";
            label14.TabIndex = 59;
            //
            // TextBoxWordPressAppPassword
            //
            TextBoxWordPressAppPassword.Location = new Point(330, 88);
            TextBoxWordPressAppPassword.Size = new Size(520, 28);
            TextBoxWordPressAppPassword.BackColor = Color.White;
            TextBoxWordPressAppPassword.ForeColor = Color.Black;
            TextBoxWordPressAppPassword.UseSystemPasswordChar = true;
            TextBoxWordPressAppPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxWordPressAppPassword.Name = "TextBoxWordPressAppPassword";
            TextBoxWordPressAppPassword.TabIndex = 60;
            //
            // ButtonShowWordPressAppPassword
            //
            ButtonShowWordPressAppPassword.Location = new Point(860, 88);
            ButtonShowWordPressAppPassword.Size = new Size(44, 28);
            ButtonShowWordPressAppPassword.Tag = "TextBoxWordPressAppPassword";
            ButtonShowWordPressAppPassword.TabStop = false;
            ButtonShowWordPressAppPassword.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowWordPressAppPassword.FlatStyle = FlatStyle.Flat;
            ButtonShowWordPressAppPassword.CenterText = true;
            ButtonShowWordPressAppPassword.IsLight = true;
            ButtonShowWordPressAppPassword.ForeColor = RockTheme.Header;
            ButtonShowWordPressAppPassword.UseVisualStyleBackColor = false;
            ButtonShowWordPressAppPassword.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowWordPressAppPassword_AccessibleName");
            ButtonShowWordPressAppPassword.Text = string.Empty;
            ButtonShowWordPressAppPassword.Name = "ButtonShowWordPressAppPassword";
            ButtonShowWordPressAppPassword.TabIndex = 61;
            TabPageMail.Controls.Add(groupBox4);
            //
            // TabPageMail
            //
            TabPageMail.AutoScroll = true;
            TabPageMail.BackColor = RockTheme.Page;
            TabPageMail.Padding = new Padding(8);
            TabPageMail.Text = Strings.Get("ApplicationSettings_TabPageMail_Text");
            TabPageMail.Name = "TabPageMail";
            TabPageMail.TabIndex = 62;
            groupBox4.Controls.Add(label24);
            groupBox4.Controls.Add(TextBoxSermonNotesEmailUrl);
            groupBox4.Controls.Add(label23);
            groupBox4.Controls.Add(TextBoxFormsMailbox);
            groupBox4.Controls.Add(ButtonSyncFormsMailbox);
            groupBox4.Controls.Add(label77);
            groupBox4.Controls.Add(TextBoxFormsMailboxPassword);
            groupBox4.Controls.Add(ButtonShowFormsMailboxPassword);
            groupBox4.Controls.Add(label22);
            groupBox4.Controls.Add(TextBoxPrayerRequestsEmailUrl);
            groupBox4.Controls.Add(label21);
            groupBox4.Controls.Add(TextBoxFormsImapHost);
            groupBox4.Controls.Add(LabelWebmailAddress);
            groupBox4.Controls.Add(TextBoxWebmailAddress);
            groupBox4.Controls.Add(label78);
            groupBox4.Controls.Add(TextBoxFormsImapPort);
            groupBox4.Controls.Add(LabelNotificationPin);
            groupBox4.Controls.Add(TextBoxNotificationPin);
            groupBox4.Controls.Add(ButtonShowNotificationPin);
            //
            // groupBox4
            //
            groupBox4.BackColor = RockTheme.Card;
            groupBox4.Size = new Size(1016, 428);
            groupBox4.Location = new Point(8, 8);
            groupBox4.Title = Strings.Get("ApplicationSettings_groupBox4_Title");
            groupBox4.Name = "groupBox4";
            groupBox4.TabIndex = 63;
            //
            // label24
            //
            label24.Location = new Point(20, 48);
            label24.Size = new Size(300, 28);
            label24.AutoEllipsis = true;
            label24.TextAlign = ContentAlignment.MiddleLeft;
            label24.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label24.BackColor = RockTheme.Card;
            label24.ForeColor = RockTheme.Label;
            label24.Text = Strings.Get("ApplicationSettings_label24_Text");
            label24.Name = "label24";
            label24.TabIndex = 64;
            //
            // TextBoxSermonNotesEmailUrl
            //
            TextBoxSermonNotesEmailUrl.Location = new Point(330, 48);
            TextBoxSermonNotesEmailUrl.Size = new Size(520, 28);
            TextBoxSermonNotesEmailUrl.BackColor = Color.White;
            TextBoxSermonNotesEmailUrl.ForeColor = Color.Black;
            TextBoxSermonNotesEmailUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxSermonNotesEmailUrl.Name = "TextBoxSermonNotesEmailUrl";
            TextBoxSermonNotesEmailUrl.TabIndex = 65;
            //
            // label23
            //
            label23.Location = new Point(20, 88);
            label23.Size = new Size(300, 28);
            label23.AutoEllipsis = true;
            label23.TextAlign = ContentAlignment.MiddleLeft;
            label23.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label23.BackColor = RockTheme.Card;
            label23.ForeColor = RockTheme.Label;
            label23.Text = Strings.Get("ApplicationSettings_label23_Text");
            label23.Name = "label23";
            label23.TabIndex = 66;
            //
            // TextBoxFormsMailbox
            //
            TextBoxFormsMailbox.Location = new Point(330, 88);
            TextBoxFormsMailbox.Size = new Size(520, 28);
            TextBoxFormsMailbox.BackColor = Color.White;
            TextBoxFormsMailbox.ForeColor = Color.Black;
            TextBoxFormsMailbox.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFormsMailbox.Name = "TextBoxFormsMailbox";
            TextBoxFormsMailbox.TabIndex = 67;
            //
            // ButtonSyncFormsMailbox
            //
            ButtonSyncFormsMailbox.Location = new Point(20, 128);
            ButtonSyncFormsMailbox.Size = new Size(260, 40);
            ButtonSyncFormsMailbox.Font = new Font("Segoe UI Semibold", 12F);
            ButtonSyncFormsMailbox.CenterText = true;
            ButtonSyncFormsMailbox.IsLight = true;
            ButtonSyncFormsMailbox.ForeColor = RockTheme.Header;
            ButtonSyncFormsMailbox.UseVisualStyleBackColor = false;
            ButtonSyncFormsMailbox.Text = Strings.Get("ApplicationSettings_ButtonSyncFormsMailbox_Text");
            ButtonSyncFormsMailbox.AccessibleName = Strings.Get("ApplicationSettings_ButtonSyncFormsMailbox_Text");
            ButtonSyncFormsMailbox.Name = "ButtonSyncFormsMailbox";
            ButtonSyncFormsMailbox.TabIndex = 68;
            //
            // label77
            //
            label77.Location = new Point(20, 180);
            label77.Size = new Size(300, 28);
            label77.AutoEllipsis = true;
            label77.TextAlign = ContentAlignment.MiddleLeft;
            label77.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label77.BackColor = RockTheme.Card;
            label77.ForeColor = RockTheme.Label;
            label77.Text = Strings.Get("ApplicationSettings_label77_Text");
            label77.Name = "label77";
            label77.TabIndex = 69;
            //
            // TextBoxFormsMailboxPassword
            //
            TextBoxFormsMailboxPassword.Location = new Point(330, 180);
            TextBoxFormsMailboxPassword.Size = new Size(520, 28);
            TextBoxFormsMailboxPassword.BackColor = Color.White;
            TextBoxFormsMailboxPassword.ForeColor = Color.Black;
            TextBoxFormsMailboxPassword.UseSystemPasswordChar = true;
            TextBoxFormsMailboxPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFormsMailboxPassword.Name = "TextBoxFormsMailboxPassword";
            TextBoxFormsMailboxPassword.TabIndex = 70;
            //
            // ButtonShowFormsMailboxPassword
            //
            ButtonShowFormsMailboxPassword.Location = new Point(860, 180);
            ButtonShowFormsMailboxPassword.Size = new Size(44, 28);
            ButtonShowFormsMailboxPassword.Tag = "TextBoxFormsMailboxPassword";
            ButtonShowFormsMailboxPassword.TabStop = false;
            ButtonShowFormsMailboxPassword.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowFormsMailboxPassword.FlatStyle = FlatStyle.Flat;
            ButtonShowFormsMailboxPassword.CenterText = true;
            ButtonShowFormsMailboxPassword.IsLight = true;
            ButtonShowFormsMailboxPassword.ForeColor = RockTheme.Header;
            ButtonShowFormsMailboxPassword.UseVisualStyleBackColor = false;
            ButtonShowFormsMailboxPassword.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowFormsMailboxPassword_AccessibleName");
            ButtonShowFormsMailboxPassword.Text = string.Empty;
            ButtonShowFormsMailboxPassword.Name = "ButtonShowFormsMailboxPassword";
            ButtonShowFormsMailboxPassword.TabIndex = 71;
            //
            // label22
            //
            label22.Location = new Point(20, 220);
            label22.Size = new Size(300, 28);
            label22.AutoEllipsis = true;
            label22.TextAlign = ContentAlignment.MiddleLeft;
            label22.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label22.BackColor = RockTheme.Card;
            label22.ForeColor = RockTheme.Label;
            label22.Text = Strings.Get("ApplicationSettings_label22_Text");
            label22.Name = "label22";
            label22.TabIndex = 72;
            //
            // TextBoxPrayerRequestsEmailUrl
            //
            TextBoxPrayerRequestsEmailUrl.Location = new Point(330, 220);
            TextBoxPrayerRequestsEmailUrl.Size = new Size(520, 28);
            TextBoxPrayerRequestsEmailUrl.BackColor = Color.White;
            TextBoxPrayerRequestsEmailUrl.ForeColor = Color.Black;
            TextBoxPrayerRequestsEmailUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPrayerRequestsEmailUrl.Name = "TextBoxPrayerRequestsEmailUrl";
            TextBoxPrayerRequestsEmailUrl.TabIndex = 73;
            //
            // label21
            //
            label21.Location = new Point(20, 260);
            label21.Size = new Size(300, 28);
            label21.AutoEllipsis = true;
            label21.TextAlign = ContentAlignment.MiddleLeft;
            label21.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label21.BackColor = RockTheme.Card;
            label21.ForeColor = RockTheme.Label;
            label21.Text = Strings.Get("ApplicationSettings_label21_Text");
            label21.Name = "label21";
            label21.TabIndex = 74;
            //
            // TextBoxFormsImapHost
            //
            TextBoxFormsImapHost.Location = new Point(330, 260);
            TextBoxFormsImapHost.Size = new Size(520, 28);
            TextBoxFormsImapHost.BackColor = Color.White;
            TextBoxFormsImapHost.ForeColor = Color.Black;
            TextBoxFormsImapHost.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFormsImapHost.Name = "TextBoxFormsImapHost";
            TextBoxFormsImapHost.TabIndex = 75;
            //
            // LabelWebmailAddress
            //
            LabelWebmailAddress.Location = new Point(20, 300);
            LabelWebmailAddress.Size = new Size(300, 28);
            LabelWebmailAddress.AutoEllipsis = true;
            LabelWebmailAddress.TextAlign = ContentAlignment.MiddleLeft;
            LabelWebmailAddress.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelWebmailAddress.BackColor = RockTheme.Card;
            LabelWebmailAddress.ForeColor = RockTheme.Label;
            LabelWebmailAddress.Text = Strings.Get("ApplicationSettings_LabelWebmailAddress_Text");
            LabelWebmailAddress.Name = "LabelWebmailAddress";
            LabelWebmailAddress.TabIndex = 76;
            //
            // TextBoxWebmailAddress
            //
            TextBoxWebmailAddress.Location = new Point(330, 300);
            TextBoxWebmailAddress.Size = new Size(520, 28);
            TextBoxWebmailAddress.BackColor = Color.White;
            TextBoxWebmailAddress.ForeColor = Color.Black;
            TextBoxWebmailAddress.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxWebmailAddress.Name = "TextBoxWebmailAddress";
            TextBoxWebmailAddress.TabIndex = 77;
            //
            // label78
            //
            label78.Location = new Point(20, 340);
            label78.Size = new Size(300, 28);
            label78.AutoEllipsis = true;
            label78.TextAlign = ContentAlignment.MiddleLeft;
            label78.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label78.BackColor = RockTheme.Card;
            label78.ForeColor = RockTheme.Label;
            label78.Text = Strings.Get("ApplicationSettings_label78_Text");
            label78.Name = "label78";
            label78.TabIndex = 78;
            //
            // TextBoxFormsImapPort
            //
            TextBoxFormsImapPort.Location = new Point(330, 340);
            TextBoxFormsImapPort.Size = new Size(520, 28);
            TextBoxFormsImapPort.BackColor = Color.White;
            TextBoxFormsImapPort.ForeColor = Color.Black;
            TextBoxFormsImapPort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFormsImapPort.Name = "TextBoxFormsImapPort";
            TextBoxFormsImapPort.TabIndex = 79;
            //
            // LabelNotificationPin
            //
            LabelNotificationPin.Location = new Point(20, 380);
            LabelNotificationPin.Size = new Size(300, 28);
            LabelNotificationPin.AutoEllipsis = true;
            LabelNotificationPin.TextAlign = ContentAlignment.MiddleLeft;
            LabelNotificationPin.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelNotificationPin.BackColor = RockTheme.Card;
            LabelNotificationPin.ForeColor = RockTheme.Label;
            LabelNotificationPin.Text = Strings.Get("ApplicationSettings_LabelNotificationPin_Text");
            LabelNotificationPin.Name = "LabelNotificationPin";
            LabelNotificationPin.TabIndex = 80;
            //
            // TextBoxNotificationPin
            //
            TextBoxNotificationPin.Location = new Point(330, 380);
            TextBoxNotificationPin.Size = new Size(520, 28);
            TextBoxNotificationPin.BackColor = Color.White;
            TextBoxNotificationPin.ForeColor = Color.Black;
            TextBoxNotificationPin.UseSystemPasswordChar = true;
            TextBoxNotificationPin.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxNotificationPin.Name = "TextBoxNotificationPin";
            TextBoxNotificationPin.TabIndex = 81;
            //
            // ButtonShowNotificationPin
            //
            ButtonShowNotificationPin.Location = new Point(860, 380);
            ButtonShowNotificationPin.Size = new Size(44, 28);
            ButtonShowNotificationPin.Tag = "TextBoxNotificationPin";
            ButtonShowNotificationPin.TabStop = false;
            ButtonShowNotificationPin.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowNotificationPin.FlatStyle = FlatStyle.Flat;
            ButtonShowNotificationPin.CenterText = true;
            ButtonShowNotificationPin.IsLight = true;
            ButtonShowNotificationPin.ForeColor = RockTheme.Header;
            ButtonShowNotificationPin.UseVisualStyleBackColor = false;
            ButtonShowNotificationPin.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowNotificationPin_AccessibleName");
            ButtonShowNotificationPin.Text = string.Empty;
            ButtonShowNotificationPin.Name = "ButtonShowNotificationPin";
            ButtonShowNotificationPin.TabIndex = 82;
            TabPageTwilio.Controls.Add(GroupBoxTwilio);
            //
            // TabPageTwilio
            //
            TabPageTwilio.AutoScroll = true;
            TabPageTwilio.BackColor = RockTheme.Page;
            TabPageTwilio.Padding = new Padding(8);
            TabPageTwilio.Text = Strings.Get("ApplicationSettings_TabPageTwilio_Text");
            TabPageTwilio.Name = "TabPageTwilio";
            TabPageTwilio.TabIndex = 83;
            GroupBoxTwilio.Controls.Add(LabelTwilioAccountSid);
            GroupBoxTwilio.Controls.Add(TextBoxTwilioAccountSid);
            GroupBoxTwilio.Controls.Add(ButtonShowTwilioAccountSid);
            GroupBoxTwilio.Controls.Add(LabelTwilioAuthToken);
            GroupBoxTwilio.Controls.Add(TextBoxTwilioAuthToken);
            GroupBoxTwilio.Controls.Add(ButtonShowTwilioAuthToken);
            GroupBoxTwilio.Controls.Add(LabelTwilioFrom);
            GroupBoxTwilio.Controls.Add(TextBoxTwilioFromPhoneNumber);
            GroupBoxTwilio.Controls.Add(ButtonShowTwilioFromPhoneNumber);
            GroupBoxTwilio.Controls.Add(LabelTwilioStudioFlowSid);
            GroupBoxTwilio.Controls.Add(TextBoxTwilioStudioFlowSid);
            GroupBoxTwilio.Controls.Add(ButtonShowTwilioStudioFlowSid);
            //
            // GroupBoxTwilio
            //
            GroupBoxTwilio.BackColor = RockTheme.Card;
            GroupBoxTwilio.Size = new Size(1016, 216);
            GroupBoxTwilio.Location = new Point(8, 8);
            GroupBoxTwilio.Title = Strings.Get("ApplicationSettings_GroupBoxTwilio_Title");
            GroupBoxTwilio.Name = "GroupBoxTwilio";
            GroupBoxTwilio.TabIndex = 84;
            //
            // LabelTwilioAccountSid
            //
            LabelTwilioAccountSid.Location = new Point(20, 48);
            LabelTwilioAccountSid.Size = new Size(300, 28);
            LabelTwilioAccountSid.AutoEllipsis = true;
            LabelTwilioAccountSid.TextAlign = ContentAlignment.MiddleLeft;
            LabelTwilioAccountSid.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTwilioAccountSid.BackColor = RockTheme.Card;
            LabelTwilioAccountSid.ForeColor = RockTheme.Label;
            LabelTwilioAccountSid.Text = Strings.Get("ApplicationSettings_LabelTwilioAccountSid_Text");
            LabelTwilioAccountSid.Name = "LabelTwilioAccountSid";
            LabelTwilioAccountSid.TabIndex = 85;
            //
            // TextBoxTwilioAccountSid
            //
            TextBoxTwilioAccountSid.Location = new Point(330, 48);
            TextBoxTwilioAccountSid.Size = new Size(520, 28);
            TextBoxTwilioAccountSid.BackColor = Color.White;
            TextBoxTwilioAccountSid.ForeColor = Color.Black;
            TextBoxTwilioAccountSid.UseSystemPasswordChar = true;
            TextBoxTwilioAccountSid.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxTwilioAccountSid.Name = "TextBoxTwilioAccountSid";
            TextBoxTwilioAccountSid.TabIndex = 86;
            //
            // ButtonShowTwilioAccountSid
            //
            ButtonShowTwilioAccountSid.Location = new Point(860, 48);
            ButtonShowTwilioAccountSid.Size = new Size(44, 28);
            ButtonShowTwilioAccountSid.Tag = "TextBoxTwilioAccountSid";
            ButtonShowTwilioAccountSid.TabStop = false;
            ButtonShowTwilioAccountSid.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowTwilioAccountSid.FlatStyle = FlatStyle.Flat;
            ButtonShowTwilioAccountSid.CenterText = true;
            ButtonShowTwilioAccountSid.IsLight = true;
            ButtonShowTwilioAccountSid.ForeColor = RockTheme.Header;
            ButtonShowTwilioAccountSid.UseVisualStyleBackColor = false;
            ButtonShowTwilioAccountSid.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowTwilioAccountSid_AccessibleName");
            ButtonShowTwilioAccountSid.Text = string.Empty;
            ButtonShowTwilioAccountSid.Name = "ButtonShowTwilioAccountSid";
            ButtonShowTwilioAccountSid.TabIndex = 87;
            //
            // LabelTwilioAuthToken
            //
            LabelTwilioAuthToken.Location = new Point(20, 88);
            LabelTwilioAuthToken.Size = new Size(300, 28);
            LabelTwilioAuthToken.AutoEllipsis = true;
            LabelTwilioAuthToken.TextAlign = ContentAlignment.MiddleLeft;
            LabelTwilioAuthToken.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTwilioAuthToken.BackColor = RockTheme.Card;
            LabelTwilioAuthToken.ForeColor = RockTheme.Label;
            LabelTwilioAuthToken.Text = Strings.Get("ApplicationSettings_LabelTwilioAuthToken_Text");
            LabelTwilioAuthToken.Name = "LabelTwilioAuthToken";
            LabelTwilioAuthToken.TabIndex = 88;
            //
            // TextBoxTwilioAuthToken
            //
            TextBoxTwilioAuthToken.Location = new Point(330, 88);
            TextBoxTwilioAuthToken.Size = new Size(520, 28);
            TextBoxTwilioAuthToken.BackColor = Color.White;
            TextBoxTwilioAuthToken.ForeColor = Color.Black;
            TextBoxTwilioAuthToken.UseSystemPasswordChar = true;
            TextBoxTwilioAuthToken.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxTwilioAuthToken.Name = "TextBoxTwilioAuthToken";
            TextBoxTwilioAuthToken.TabIndex = 89;
            //
            // ButtonShowTwilioAuthToken
            //
            ButtonShowTwilioAuthToken.Location = new Point(860, 88);
            ButtonShowTwilioAuthToken.Size = new Size(44, 28);
            ButtonShowTwilioAuthToken.Tag = "TextBoxTwilioAuthToken";
            ButtonShowTwilioAuthToken.TabStop = false;
            ButtonShowTwilioAuthToken.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowTwilioAuthToken.FlatStyle = FlatStyle.Flat;
            ButtonShowTwilioAuthToken.CenterText = true;
            ButtonShowTwilioAuthToken.IsLight = true;
            ButtonShowTwilioAuthToken.ForeColor = RockTheme.Header;
            ButtonShowTwilioAuthToken.UseVisualStyleBackColor = false;
            ButtonShowTwilioAuthToken.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowTwilioAuthToken_AccessibleName");
            ButtonShowTwilioAuthToken.Text = string.Empty;
            ButtonShowTwilioAuthToken.Name = "ButtonShowTwilioAuthToken";
            ButtonShowTwilioAuthToken.TabIndex = 90;
            //
            // LabelTwilioFrom
            //
            LabelTwilioFrom.Location = new Point(20, 128);
            LabelTwilioFrom.Size = new Size(300, 28);
            LabelTwilioFrom.AutoEllipsis = true;
            LabelTwilioFrom.TextAlign = ContentAlignment.MiddleLeft;
            LabelTwilioFrom.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTwilioFrom.BackColor = RockTheme.Card;
            LabelTwilioFrom.ForeColor = RockTheme.Label;
            LabelTwilioFrom.Text = Strings.Get("ApplicationSettings_LabelTwilioFrom_Text");
            LabelTwilioFrom.Name = "LabelTwilioFrom";
            LabelTwilioFrom.TabIndex = 91;
            //
            // TextBoxTwilioFromPhoneNumber
            //
            TextBoxTwilioFromPhoneNumber.Location = new Point(330, 128);
            TextBoxTwilioFromPhoneNumber.Size = new Size(520, 28);
            TextBoxTwilioFromPhoneNumber.BackColor = Color.White;
            TextBoxTwilioFromPhoneNumber.ForeColor = Color.Black;
            TextBoxTwilioFromPhoneNumber.UseSystemPasswordChar = true;
            TextBoxTwilioFromPhoneNumber.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxTwilioFromPhoneNumber.Name = "TextBoxTwilioFromPhoneNumber";
            TextBoxTwilioFromPhoneNumber.TabIndex = 92;
            //
            // ButtonShowTwilioFromPhoneNumber
            //
            ButtonShowTwilioFromPhoneNumber.Location = new Point(860, 128);
            ButtonShowTwilioFromPhoneNumber.Size = new Size(44, 28);
            ButtonShowTwilioFromPhoneNumber.Tag = "TextBoxTwilioFromPhoneNumber";
            ButtonShowTwilioFromPhoneNumber.TabStop = false;
            ButtonShowTwilioFromPhoneNumber.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowTwilioFromPhoneNumber.FlatStyle = FlatStyle.Flat;
            ButtonShowTwilioFromPhoneNumber.CenterText = true;
            ButtonShowTwilioFromPhoneNumber.IsLight = true;
            ButtonShowTwilioFromPhoneNumber.ForeColor = RockTheme.Header;
            ButtonShowTwilioFromPhoneNumber.UseVisualStyleBackColor = false;
            ButtonShowTwilioFromPhoneNumber.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowTwilioFromPhoneNumber_AccessibleName");
            ButtonShowTwilioFromPhoneNumber.Text = string.Empty;
            ButtonShowTwilioFromPhoneNumber.Name = "ButtonShowTwilioFromPhoneNumber";
            ButtonShowTwilioFromPhoneNumber.TabIndex = 93;
            //
            // LabelTwilioStudioFlowSid
            //
            LabelTwilioStudioFlowSid.Location = new Point(20, 168);
            LabelTwilioStudioFlowSid.Size = new Size(300, 28);
            LabelTwilioStudioFlowSid.AutoEllipsis = true;
            LabelTwilioStudioFlowSid.TextAlign = ContentAlignment.MiddleLeft;
            LabelTwilioStudioFlowSid.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTwilioStudioFlowSid.BackColor = RockTheme.Card;
            LabelTwilioStudioFlowSid.ForeColor = RockTheme.Label;
            LabelTwilioStudioFlowSid.Text = Strings.Get("ApplicationSettings_LabelTwilioStudioFlowSid_Text");
            LabelTwilioStudioFlowSid.Name = "LabelTwilioStudioFlowSid";
            LabelTwilioStudioFlowSid.TabIndex = 94;
            //
            // TextBoxTwilioStudioFlowSid
            //
            TextBoxTwilioStudioFlowSid.Location = new Point(330, 168);
            TextBoxTwilioStudioFlowSid.Size = new Size(520, 28);
            TextBoxTwilioStudioFlowSid.BackColor = Color.White;
            TextBoxTwilioStudioFlowSid.ForeColor = Color.Black;
            TextBoxTwilioStudioFlowSid.UseSystemPasswordChar = true;
            TextBoxTwilioStudioFlowSid.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxTwilioStudioFlowSid.Name = "TextBoxTwilioStudioFlowSid";
            TextBoxTwilioStudioFlowSid.TabIndex = 95;
            //
            // ButtonShowTwilioStudioFlowSid
            //
            ButtonShowTwilioStudioFlowSid.Location = new Point(860, 168);
            ButtonShowTwilioStudioFlowSid.Size = new Size(44, 28);
            ButtonShowTwilioStudioFlowSid.Tag = "TextBoxTwilioStudioFlowSid";
            ButtonShowTwilioStudioFlowSid.TabStop = false;
            ButtonShowTwilioStudioFlowSid.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowTwilioStudioFlowSid.FlatStyle = FlatStyle.Flat;
            ButtonShowTwilioStudioFlowSid.CenterText = true;
            ButtonShowTwilioStudioFlowSid.IsLight = true;
            ButtonShowTwilioStudioFlowSid.ForeColor = RockTheme.Header;
            ButtonShowTwilioStudioFlowSid.UseVisualStyleBackColor = false;
            ButtonShowTwilioStudioFlowSid.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowTwilioStudioFlowSid_AccessibleName");
            ButtonShowTwilioStudioFlowSid.Text = string.Empty;
            ButtonShowTwilioStudioFlowSid.Name = "ButtonShowTwilioStudioFlowSid";
            ButtonShowTwilioStudioFlowSid.TabIndex = 96;
            TabPageBrevo.Controls.Add(GroupBoxBrevo);
            //
            // TabPageBrevo
            //
            TabPageBrevo.AutoScroll = true;
            TabPageBrevo.BackColor = RockTheme.Page;
            TabPageBrevo.Padding = new Padding(8);
            TabPageBrevo.Text = Strings.Get("ApplicationSettings_TabPageBrevo_Text");
            TabPageBrevo.Name = "TabPageBrevo";
            TabPageBrevo.TabIndex = 97;
            GroupBoxBrevo.Controls.Add(LabelBrevoApiKey);
            GroupBoxBrevo.Controls.Add(TextBoxBrevoApiKey);
            GroupBoxBrevo.Controls.Add(ButtonShowBrevoApiKey);
            GroupBoxBrevo.Controls.Add(CheckBoxEmailErrorReports);
            GroupBoxBrevo.Controls.Add(CheckBoxSendErrorReportsToSupport);
            GroupBoxBrevo.Controls.Add(CheckBoxTrackEmail);
            GroupBoxBrevo.Controls.Add(LabelTrackEmailNote);
            //
            // GroupBoxBrevo
            //
            GroupBoxBrevo.BackColor = RockTheme.Card;
            GroupBoxBrevo.Size = new Size(1016, 356);
            GroupBoxBrevo.Location = new Point(8, 8);
            GroupBoxBrevo.Title = Strings.Get("ApplicationSettings_GroupBoxBrevo_Title");
            GroupBoxBrevo.Name = "GroupBoxBrevo";
            GroupBoxBrevo.TabIndex = 98;
            //
            // LabelBrevoApiKey
            //
            LabelBrevoApiKey.Location = new Point(20, 48);
            LabelBrevoApiKey.Size = new Size(300, 28);
            LabelBrevoApiKey.AutoEllipsis = true;
            LabelBrevoApiKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelBrevoApiKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrevoApiKey.BackColor = RockTheme.Card;
            LabelBrevoApiKey.ForeColor = RockTheme.Label;
            LabelBrevoApiKey.Text = Strings.Get("ApplicationSettings_LabelBrevoApiKey_Text");
            LabelBrevoApiKey.Name = "LabelBrevoApiKey";
            LabelBrevoApiKey.TabIndex = 99;
            //
            // TextBoxBrevoApiKey
            //
            TextBoxBrevoApiKey.Location = new Point(330, 48);
            TextBoxBrevoApiKey.Size = new Size(520, 28);
            TextBoxBrevoApiKey.BackColor = Color.White;
            TextBoxBrevoApiKey.ForeColor = Color.Black;
            TextBoxBrevoApiKey.UseSystemPasswordChar = true;
            TextBoxBrevoApiKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxBrevoApiKey.Name = "TextBoxBrevoApiKey";
            TextBoxBrevoApiKey.TabIndex = 100;
            //
            // ButtonShowBrevoApiKey
            //
            ButtonShowBrevoApiKey.Location = new Point(860, 48);
            ButtonShowBrevoApiKey.Size = new Size(44, 28);
            ButtonShowBrevoApiKey.Tag = "TextBoxBrevoApiKey";
            ButtonShowBrevoApiKey.TabStop = false;
            ButtonShowBrevoApiKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowBrevoApiKey.FlatStyle = FlatStyle.Flat;
            ButtonShowBrevoApiKey.CenterText = true;
            ButtonShowBrevoApiKey.IsLight = true;
            ButtonShowBrevoApiKey.ForeColor = RockTheme.Header;
            ButtonShowBrevoApiKey.UseVisualStyleBackColor = false;
            ButtonShowBrevoApiKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowBrevoApiKey_AccessibleName");
            ButtonShowBrevoApiKey.Text = string.Empty;
            ButtonShowBrevoApiKey.Name = "ButtonShowBrevoApiKey";
            ButtonShowBrevoApiKey.TabIndex = 101;
            //
            // CheckBoxEmailErrorReports
            //
            CheckBoxEmailErrorReports.Location = new Point(20, 88);
            CheckBoxEmailErrorReports.Size = new Size(900, 32);
            CheckBoxEmailErrorReports.ForeColor = RockTheme.Label;
            CheckBoxEmailErrorReports.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxEmailErrorReports.Text = Strings.Get("ApplicationSettings_CheckBoxEmailErrorReports_Text");
            CheckBoxEmailErrorReports.Name = "CheckBoxEmailErrorReports";
            CheckBoxEmailErrorReports.TabIndex = 102;
            //
            // CheckBoxSendErrorReportsToSupport
            //
            CheckBoxSendErrorReportsToSupport.Location = new Point(20, 132);
            CheckBoxSendErrorReportsToSupport.Size = new Size(900, 32);
            CheckBoxSendErrorReportsToSupport.ForeColor = RockTheme.Label;
            CheckBoxSendErrorReportsToSupport.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxSendErrorReportsToSupport.Text = Strings.Get("ApplicationSettings_CheckBoxSendErrorReportsToSupport_Text");
            CheckBoxSendErrorReportsToSupport.Name = "CheckBoxSendErrorReportsToSupport";
            CheckBoxSendErrorReportsToSupport.TabIndex = 103;
            CheckBoxSendErrorReportsToSupport.CheckedChanged += CheckBoxSendErrorReportsToSupport_CheckedChanged;
            //
            // CheckBoxTrackEmail
            //
            CheckBoxTrackEmail.Location = new Point(20, 176);
            CheckBoxTrackEmail.Size = new Size(900, 32);
            CheckBoxTrackEmail.ForeColor = RockTheme.Label;
            CheckBoxTrackEmail.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxTrackEmail.Text = Strings.Get("ApplicationSettings_CheckBoxTrackEmail_Text");
            CheckBoxTrackEmail.Name = "CheckBoxTrackEmail";
            CheckBoxTrackEmail.TabIndex = 104;
            //
            // LabelTrackEmailNote
            //
            LabelTrackEmailNote.Size = new Size(900, 56);
            LabelTrackEmailNote.Location = new Point(20, 280);
            LabelTrackEmailNote.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTrackEmailNote.BackColor = RockTheme.Card;
            LabelTrackEmailNote.ForeColor = RockTheme.Label;
            LabelTrackEmailNote.Text = Strings.Get("ApplicationSettings_LabelTrackEmailNote_Text");
            LabelTrackEmailNote.Name = "LabelTrackEmailNote";
            LabelTrackEmailNote.TabIndex = 105;
            TabPageNotifications.Controls.Add(GroupBoxNotifications);
            //
            // TabPageNotifications
            //
            TabPageNotifications.AutoScroll = true;
            TabPageNotifications.BackColor = RockTheme.Page;
            TabPageNotifications.Padding = new Padding(8);
            TabPageNotifications.Text = Strings.Get("ApplicationSettings_TabPageNotifications_Text");
            TabPageNotifications.Name = "TabPageNotifications";
            TabPageNotifications.TabIndex = 106;
            GroupBoxNotifications.Controls.Add(LabelNotificationPrimary);
            GroupBoxNotifications.Controls.Add(CheckBoxNotificationPrimary);
            GroupBoxNotifications.Controls.Add(ButtonOpenOverdueAlerts);
            GroupBoxNotifications.Controls.Add(LabelCloudNotifications);
            GroupBoxNotifications.Controls.Add(CheckBoxCloudNotifications);
            GroupBoxNotifications.Controls.Add(ButtonCheckCloudDatabase);
            GroupBoxNotifications.Controls.Add(LabelCloudNotificationStatus);
            GroupBoxNotifications.Controls.Add(LabelNotificationWatcherStatus);
            //
            // GroupBoxNotifications
            //
            GroupBoxNotifications.BackColor = RockTheme.Card;
            GroupBoxNotifications.Size = new Size(1016, 464);
            GroupBoxNotifications.Location = new Point(8, 8);
            GroupBoxNotifications.Title = Strings.Get("ApplicationSettings_GroupBoxNotifications_Title");
            GroupBoxNotifications.Name = "GroupBoxNotifications";
            GroupBoxNotifications.TabIndex = 107;
            //
            // LabelNotificationPrimary
            //
            LabelNotificationPrimary.Location = new Point(20, 48);
            LabelNotificationPrimary.Size = new Size(300, 28);
            LabelNotificationPrimary.AutoEllipsis = true;
            LabelNotificationPrimary.TextAlign = ContentAlignment.MiddleLeft;
            LabelNotificationPrimary.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelNotificationPrimary.BackColor = RockTheme.Card;
            LabelNotificationPrimary.ForeColor = RockTheme.Label;
            LabelNotificationPrimary.Text = Strings.Get("ApplicationSettings_LabelNotificationPrimary_Text");
            LabelNotificationPrimary.Name = "LabelNotificationPrimary";
            LabelNotificationPrimary.TabIndex = 108;
            //
            // CheckBoxNotificationPrimary
            //
            CheckBoxNotificationPrimary.Location = new Point(20, 88);
            CheckBoxNotificationPrimary.Size = new Size(900, 32);
            CheckBoxNotificationPrimary.ForeColor = RockTheme.Label;
            CheckBoxNotificationPrimary.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxNotificationPrimary.AccessibleName = Strings.Get("ApplicationSettings_CheckBoxNotificationPrimary_AccessibleName");
            CheckBoxNotificationPrimary.Name = "CheckBoxNotificationPrimary";
            CheckBoxNotificationPrimary.TabIndex = 109;
            CheckBoxNotificationPrimary.CheckedChanged += CheckBoxNotificationPrimary_CheckedChanged;
            //
            // ButtonOpenOverdueAlerts
            //
            ButtonOpenOverdueAlerts.Location = new Point(20, 132);
            ButtonOpenOverdueAlerts.Size = new Size(260, 40);
            ButtonOpenOverdueAlerts.Font = new Font("Segoe UI Semibold", 12F);
            ButtonOpenOverdueAlerts.CenterText = true;
            ButtonOpenOverdueAlerts.IsLight = true;
            ButtonOpenOverdueAlerts.ForeColor = RockTheme.Header;
            ButtonOpenOverdueAlerts.UseVisualStyleBackColor = false;
            ButtonOpenOverdueAlerts.Text = Strings.Get("ApplicationSettings_ButtonOpenOverdueAlerts_Text");
            ButtonOpenOverdueAlerts.AccessibleName = Strings.Get("ApplicationSettings_ButtonOpenOverdueAlerts_Text");
            ButtonOpenOverdueAlerts.Name = "ButtonOpenOverdueAlerts";
            ButtonOpenOverdueAlerts.TabIndex = 110;
            ButtonOpenOverdueAlerts.Click += ButtonOpenOverdueAlerts_Click;
            //
            // LabelCloudNotifications
            //
            LabelCloudNotifications.Location = new Point(20, 184);
            LabelCloudNotifications.Size = new Size(300, 28);
            LabelCloudNotifications.AutoEllipsis = true;
            LabelCloudNotifications.TextAlign = ContentAlignment.MiddleLeft;
            LabelCloudNotifications.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelCloudNotifications.BackColor = RockTheme.Card;
            LabelCloudNotifications.ForeColor = RockTheme.Label;
            LabelCloudNotifications.Text = Strings.Get("ApplicationSettings_LabelCloudNotifications_Text");
            LabelCloudNotifications.Name = "LabelCloudNotifications";
            LabelCloudNotifications.TabIndex = 111;
            //
            // CheckBoxCloudNotifications
            //
            CheckBoxCloudNotifications.Location = new Point(20, 224);
            CheckBoxCloudNotifications.Size = new Size(900, 32);
            CheckBoxCloudNotifications.ForeColor = RockTheme.Label;
            CheckBoxCloudNotifications.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxCloudNotifications.AccessibleName = Strings.Get("ApplicationSettings_CheckBoxCloudNotifications_AccessibleName");
            CheckBoxCloudNotifications.Name = "CheckBoxCloudNotifications";
            CheckBoxCloudNotifications.TabIndex = 112;
            CheckBoxCloudNotifications.CheckedChanged += CheckBoxCloudNotifications_CheckedChanged;
            //
            // ButtonCheckCloudDatabase
            //
            ButtonCheckCloudDatabase.Location = new Point(20, 268);
            ButtonCheckCloudDatabase.Size = new Size(260, 40);
            ButtonCheckCloudDatabase.Font = new Font("Segoe UI Semibold", 12F);
            ButtonCheckCloudDatabase.CenterText = true;
            ButtonCheckCloudDatabase.IsLight = true;
            ButtonCheckCloudDatabase.ForeColor = RockTheme.Header;
            ButtonCheckCloudDatabase.UseVisualStyleBackColor = false;
            ButtonCheckCloudDatabase.Text = Strings.Get("ApplicationSettings_ButtonCheckCloudDatabase_Text");
            ButtonCheckCloudDatabase.AccessibleName = Strings.Get("ApplicationSettings_ButtonCheckCloudDatabase_Text");
            ButtonCheckCloudDatabase.Name = "ButtonCheckCloudDatabase";
            ButtonCheckCloudDatabase.TabIndex = 113;
            ButtonCheckCloudDatabase.Click += ButtonCheckCloudDatabase_Click;
            //
            // LabelCloudNotificationStatus
            //
            LabelCloudNotificationStatus.Location = new Point(20, 320);
            LabelCloudNotificationStatus.Size = new Size(900, 56);
            LabelCloudNotificationStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelCloudNotificationStatus.BackColor = RockTheme.Card;
            LabelCloudNotificationStatus.ForeColor = RockTheme.Label;
            LabelCloudNotificationStatus.Name = "LabelCloudNotificationStatus";
            LabelCloudNotificationStatus.TabIndex = 114;
            //
            // LabelNotificationWatcherStatus
            //
            LabelNotificationWatcherStatus.Location = new Point(20, 388);
            LabelNotificationWatcherStatus.Size = new Size(900, 56);
            LabelNotificationWatcherStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelNotificationWatcherStatus.BackColor = RockTheme.Card;
            LabelNotificationWatcherStatus.ForeColor = RockTheme.Label;
            LabelNotificationWatcherStatus.Text = Strings.Get("ApplicationSettings_LabelNotificationWatcherStatus_Text");
            LabelNotificationWatcherStatus.Name = "LabelNotificationWatcherStatus";
            LabelNotificationWatcherStatus.TabIndex = 115;
            TabPageGoogle.Controls.Add(GroupBoxGoogleCalendar);
            //
            // TabPageGoogle
            //
            TabPageGoogle.AutoScroll = true;
            TabPageGoogle.BackColor = RockTheme.Page;
            TabPageGoogle.Padding = new Padding(8);
            TabPageGoogle.Text = Strings.Get("ApplicationSettings_TabPageGoogle_Text");
            TabPageGoogle.Name = "TabPageGoogle";
            TabPageGoogle.TabIndex = 116;
            GroupBoxGoogleCalendar.Controls.Add(LabelGoogleCalendarApiKey);
            GroupBoxGoogleCalendar.Controls.Add(TextBoxGoogleCalendarApiKey);
            GroupBoxGoogleCalendar.Controls.Add(ButtonShowGoogleCalendarApiKey);
            //
            // GroupBoxGoogleCalendar
            //
            GroupBoxGoogleCalendar.BackColor = RockTheme.Card;
            GroupBoxGoogleCalendar.Size = new Size(1016, 96);
            GroupBoxGoogleCalendar.Location = new Point(8, 8);
            GroupBoxGoogleCalendar.Title = Strings.Get("ApplicationSettings_GroupBoxGoogleCalendar_Title");
            GroupBoxGoogleCalendar.Name = "GroupBoxGoogleCalendar";
            GroupBoxGoogleCalendar.TabIndex = 117;
            //
            // LabelGoogleCalendarApiKey
            //
            LabelGoogleCalendarApiKey.Location = new Point(20, 48);
            LabelGoogleCalendarApiKey.Size = new Size(300, 28);
            LabelGoogleCalendarApiKey.AutoEllipsis = true;
            LabelGoogleCalendarApiKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelGoogleCalendarApiKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelGoogleCalendarApiKey.BackColor = RockTheme.Card;
            LabelGoogleCalendarApiKey.ForeColor = RockTheme.Label;
            LabelGoogleCalendarApiKey.Text = Strings.Get("ApplicationSettings_LabelGoogleCalendarApiKey_Text");
            LabelGoogleCalendarApiKey.Name = "LabelGoogleCalendarApiKey";
            LabelGoogleCalendarApiKey.TabIndex = 118;
            //
            // TextBoxGoogleCalendarApiKey
            //
            TextBoxGoogleCalendarApiKey.Location = new Point(330, 48);
            TextBoxGoogleCalendarApiKey.Size = new Size(520, 28);
            TextBoxGoogleCalendarApiKey.BackColor = Color.White;
            TextBoxGoogleCalendarApiKey.ForeColor = Color.Black;
            TextBoxGoogleCalendarApiKey.UseSystemPasswordChar = true;
            TextBoxGoogleCalendarApiKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxGoogleCalendarApiKey.Name = "TextBoxGoogleCalendarApiKey";
            TextBoxGoogleCalendarApiKey.TabIndex = 119;
            //
            // ButtonShowGoogleCalendarApiKey
            //
            ButtonShowGoogleCalendarApiKey.Location = new Point(860, 48);
            ButtonShowGoogleCalendarApiKey.Size = new Size(44, 28);
            ButtonShowGoogleCalendarApiKey.Tag = "TextBoxGoogleCalendarApiKey";
            ButtonShowGoogleCalendarApiKey.TabStop = false;
            ButtonShowGoogleCalendarApiKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowGoogleCalendarApiKey.FlatStyle = FlatStyle.Flat;
            ButtonShowGoogleCalendarApiKey.CenterText = true;
            ButtonShowGoogleCalendarApiKey.IsLight = true;
            ButtonShowGoogleCalendarApiKey.ForeColor = RockTheme.Header;
            ButtonShowGoogleCalendarApiKey.UseVisualStyleBackColor = false;
            ButtonShowGoogleCalendarApiKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowGoogleCalendarApiKey_AccessibleName");
            ButtonShowGoogleCalendarApiKey.Text = string.Empty;
            ButtonShowGoogleCalendarApiKey.Name = "ButtonShowGoogleCalendarApiKey";
            ButtonShowGoogleCalendarApiKey.TabIndex = 120;
            TabPageOffering.Controls.Add(GroupBoxXai);
            TabPageOffering.Controls.Add(GroupBoxGrokAmountOcr);
            //
            // TabPageOffering
            //
            TabPageOffering.AutoScroll = true;
            TabPageOffering.BackColor = RockTheme.Page;
            TabPageOffering.Padding = new Padding(8);
            TabPageOffering.Text = Strings.Get("ApplicationSettings_TabPageOffering_Text");
            TabPageOffering.Name = "TabPageOffering";
            TabPageOffering.TabIndex = 121;
            GroupBoxXai.Controls.Add(LabelXaiApiKey);
            GroupBoxXai.Controls.Add(TextBoxXaiApiKey);
            GroupBoxXai.Controls.Add(ButtonShowXaiApiKey);
            GroupBoxXai.Controls.Add(ButtonTestXaiApiKey);
            GroupBoxXai.Controls.Add(LabelXaiModel);
            GroupBoxXai.Controls.Add(TextBoxXaiModel);
            GroupBoxXai.Controls.Add(LabelDictation);
            GroupBoxXai.Controls.Add(ComboBoxDictationEngine);
            GroupBoxXai.Controls.Add(LabelAnnouncementEngine);
            GroupBoxXai.Controls.Add(ComboBoxAnnouncementEngine);
            GroupBoxXai.Controls.Add(ButtonAiFeatures);
            //
            // GroupBoxXai
            //
            GroupBoxXai.BackColor = RockTheme.Card;
            GroupBoxXai.Size = new Size(1016, 320);
            GroupBoxXai.Location = new Point(8, 8);
            GroupBoxXai.Title = Strings.Get("ApplicationSettings_GroupBoxXai_Title");
            GroupBoxXai.Name = "GroupBoxXai";
            GroupBoxXai.TabIndex = 122;
            //
            // LabelXaiApiKey
            //
            LabelXaiApiKey.Location = new Point(20, 48);
            LabelXaiApiKey.Size = new Size(300, 28);
            LabelXaiApiKey.AutoEllipsis = true;
            LabelXaiApiKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelXaiApiKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelXaiApiKey.BackColor = RockTheme.Card;
            LabelXaiApiKey.ForeColor = RockTheme.Label;
            LabelXaiApiKey.Text = Strings.Get("ApplicationSettings_LabelXaiApiKey_Text");
            LabelXaiApiKey.Name = "LabelXaiApiKey";
            LabelXaiApiKey.TabIndex = 123;
            //
            // TextBoxXaiApiKey
            //
            TextBoxXaiApiKey.Location = new Point(330, 48);
            TextBoxXaiApiKey.Size = new Size(520, 28);
            TextBoxXaiApiKey.BackColor = Color.White;
            TextBoxXaiApiKey.ForeColor = Color.Black;
            TextBoxXaiApiKey.UseSystemPasswordChar = true;
            TextBoxXaiApiKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxXaiApiKey.Name = "TextBoxXaiApiKey";
            TextBoxXaiApiKey.TabIndex = 124;
            //
            // ButtonShowXaiApiKey
            //
            ButtonShowXaiApiKey.Location = new Point(860, 48);
            ButtonShowXaiApiKey.Size = new Size(44, 28);
            ButtonShowXaiApiKey.Tag = "TextBoxXaiApiKey";
            ButtonShowXaiApiKey.TabStop = false;
            ButtonShowXaiApiKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowXaiApiKey.FlatStyle = FlatStyle.Flat;
            ButtonShowXaiApiKey.CenterText = true;
            ButtonShowXaiApiKey.IsLight = true;
            ButtonShowXaiApiKey.ForeColor = RockTheme.Header;
            ButtonShowXaiApiKey.UseVisualStyleBackColor = false;
            ButtonShowXaiApiKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowXaiApiKey_AccessibleName");
            ButtonShowXaiApiKey.Text = string.Empty;
            ButtonShowXaiApiKey.Name = "ButtonShowXaiApiKey";
            ButtonShowXaiApiKey.TabIndex = 125;
            //
            // ButtonTestXaiApiKey
            //
            ButtonTestXaiApiKey.Location = new Point(20, 88);
            ButtonTestXaiApiKey.Size = new Size(260, 40);
            ButtonTestXaiApiKey.Font = new Font("Segoe UI Semibold", 12F);
            ButtonTestXaiApiKey.CenterText = true;
            ButtonTestXaiApiKey.IsLight = true;
            ButtonTestXaiApiKey.ForeColor = RockTheme.Header;
            ButtonTestXaiApiKey.UseVisualStyleBackColor = false;
            ButtonTestXaiApiKey.Text = Strings.Get("ApplicationSettings_ButtonTestXaiApiKey_Text");
            ButtonTestXaiApiKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonTestXaiApiKey_Text");
            ButtonTestXaiApiKey.Name = "ButtonTestXaiApiKey";
            ButtonTestXaiApiKey.TabIndex = 126;
            ButtonTestXaiApiKey.Click += ButtonTestXaiApiKey_Click;
            //
            // LabelXaiModel
            //
            LabelXaiModel.Location = new Point(20, 140);
            LabelXaiModel.Size = new Size(300, 28);
            LabelXaiModel.AutoEllipsis = true;
            LabelXaiModel.TextAlign = ContentAlignment.MiddleLeft;
            LabelXaiModel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelXaiModel.BackColor = RockTheme.Card;
            LabelXaiModel.ForeColor = RockTheme.Label;
            LabelXaiModel.Text = Strings.Get("ApplicationSettings_LabelXaiModel_Text");
            LabelXaiModel.Name = "LabelXaiModel";
            LabelXaiModel.TabIndex = 127;
            //
            // TextBoxXaiModel
            //
            TextBoxXaiModel.Location = new Point(330, 140);
            TextBoxXaiModel.Size = new Size(520, 28);
            TextBoxXaiModel.BackColor = Color.White;
            TextBoxXaiModel.ForeColor = Color.Black;
            TextBoxXaiModel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxXaiModel.Name = "TextBoxXaiModel";
            TextBoxXaiModel.TabIndex = 128;
            //
            // LabelDictation
            //
            LabelDictation.Location = new Point(20, 180);
            LabelDictation.Size = new Size(300, 28);
            LabelDictation.AutoEllipsis = true;
            LabelDictation.TextAlign = ContentAlignment.MiddleLeft;
            LabelDictation.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelDictation.BackColor = RockTheme.Card;
            LabelDictation.ForeColor = RockTheme.Label;
            LabelDictation.Text = Strings.Get("ApplicationSettings_LabelDictation_Text");
            LabelDictation.Name = "LabelDictation";
            LabelDictation.TabIndex = 129;
            //
            // ComboBoxDictationEngine
            //
            ComboBoxDictationEngine.Location = new Point(330, 180);
            ComboBoxDictationEngine.Size = new Size(520, 28);
            ComboBoxDictationEngine.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxDictationEngine.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxDictationEngine.Name = "ComboBoxDictationEngine";
            ComboBoxDictationEngine.TabIndex = 130;
            //
            // LabelAnnouncementEngine
            //
            LabelAnnouncementEngine.Location = new Point(20, 220);
            LabelAnnouncementEngine.Size = new Size(300, 28);
            LabelAnnouncementEngine.AutoEllipsis = true;
            LabelAnnouncementEngine.TextAlign = ContentAlignment.MiddleLeft;
            LabelAnnouncementEngine.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelAnnouncementEngine.BackColor = RockTheme.Card;
            LabelAnnouncementEngine.ForeColor = RockTheme.Label;
            LabelAnnouncementEngine.Text = Strings.Get("ApplicationSettings_LabelAnnouncementEngine_Text");
            LabelAnnouncementEngine.Name = "LabelAnnouncementEngine";
            LabelAnnouncementEngine.TabIndex = 131;
            //
            // ComboBoxAnnouncementEngine
            //
            ComboBoxAnnouncementEngine.Location = new Point(330, 220);
            ComboBoxAnnouncementEngine.Size = new Size(520, 28);
            ComboBoxAnnouncementEngine.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxAnnouncementEngine.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxAnnouncementEngine.Name = "ComboBoxAnnouncementEngine";
            ComboBoxAnnouncementEngine.TabIndex = 132;
            //
            // ButtonAiFeatures
            //
            ButtonAiFeatures.Location = new Point(20, 260);
            ButtonAiFeatures.Size = new Size(260, 40);
            ButtonAiFeatures.Font = new Font("Segoe UI Semibold", 12F);
            ButtonAiFeatures.CenterText = true;
            ButtonAiFeatures.IsLight = true;
            ButtonAiFeatures.ForeColor = RockTheme.Header;
            ButtonAiFeatures.UseVisualStyleBackColor = false;
            ButtonAiFeatures.Text = Strings.Get("ApplicationSettings_ButtonAiFeatures_Text");
            ButtonAiFeatures.AccessibleName = Strings.Get("ApplicationSettings_ButtonAiFeatures_Text");
            ButtonAiFeatures.Name = "ButtonAiFeatures";
            ButtonAiFeatures.TabIndex = 133;
            ButtonAiFeatures.Click += ButtonAiFeatures_Click;
            GroupBoxGrokAmountOcr.Controls.Add(CheckBoxUseGrokVisionForCheckAmounts);
            GroupBoxGrokAmountOcr.Controls.Add(LabelGrokAmountOcrHelp);
            GroupBoxGrokAmountOcr.Controls.Add(LabelOfferingXaiNote);
            //
            // GroupBoxGrokAmountOcr
            //
            GroupBoxGrokAmountOcr.BackColor = RockTheme.Card;
            GroupBoxGrokAmountOcr.Size = new Size(1016, 236);
            GroupBoxGrokAmountOcr.Location = new Point(8, 340);
            GroupBoxGrokAmountOcr.Title = Strings.Get("ApplicationSettings_GroupBoxGrokAmountOcr_Title");
            GroupBoxGrokAmountOcr.Name = "GroupBoxGrokAmountOcr";
            GroupBoxGrokAmountOcr.TabIndex = 134;
            //
            // CheckBoxUseGrokVisionForCheckAmounts
            //
            CheckBoxUseGrokVisionForCheckAmounts.Location = new Point(20, 48);
            CheckBoxUseGrokVisionForCheckAmounts.Size = new Size(900, 32);
            CheckBoxUseGrokVisionForCheckAmounts.ForeColor = RockTheme.Label;
            CheckBoxUseGrokVisionForCheckAmounts.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxUseGrokVisionForCheckAmounts.Text = Strings.Get("ApplicationSettings_CheckBoxUseGrokVisionForCheckAmounts_Text");
            CheckBoxUseGrokVisionForCheckAmounts.Name = "CheckBoxUseGrokVisionForCheckAmounts";
            CheckBoxUseGrokVisionForCheckAmounts.TabIndex = 135;
            //
            // LabelGrokAmountOcrHelp
            //
            LabelGrokAmountOcrHelp.Location = new Point(20, 92);
            LabelGrokAmountOcrHelp.Size = new Size(900, 56);
            LabelGrokAmountOcrHelp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelGrokAmountOcrHelp.BackColor = RockTheme.Card;
            LabelGrokAmountOcrHelp.ForeColor = RockTheme.Label;
            LabelGrokAmountOcrHelp.Name = "LabelGrokAmountOcrHelp";
            LabelGrokAmountOcrHelp.TabIndex = 136;
            //
            // LabelOfferingXaiNote
            //
            LabelOfferingXaiNote.Location = new Point(20, 160);
            LabelOfferingXaiNote.Size = new Size(900, 56);
            LabelOfferingXaiNote.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelOfferingXaiNote.BackColor = RockTheme.Card;
            LabelOfferingXaiNote.ForeColor = RockTheme.Label;
            LabelOfferingXaiNote.Text = Strings.Get("ApplicationSettings_LabelOfferingXaiNote_Text");
            LabelOfferingXaiNote.Name = "LabelOfferingXaiNote";
            LabelOfferingXaiNote.TabIndex = 137;
            TabPageOfferingSettings.Controls.Add(GroupBoxStripeGiving);
            //
            // TabPageOfferingSettings
            //
            TabPageOfferingSettings.AutoScroll = true;
            TabPageOfferingSettings.BackColor = RockTheme.Page;
            TabPageOfferingSettings.Padding = new Padding(8);
            TabPageOfferingSettings.Text = Strings.Get("ApplicationSettings_TabPageOfferingSettings_Text");
            TabPageOfferingSettings.Name = "TabPageOfferingSettings";
            TabPageOfferingSettings.TabIndex = 138;
            GroupBoxStripeGiving.Controls.Add(LabelStripeFee);
            GroupBoxStripeGiving.Controls.Add(LabelStripeMerchant);
            GroupBoxStripeGiving.Controls.Add(LabelStripeGross);
            GroupBoxStripeGiving.Controls.Add(ButtonStripeGivingSetup);
            GroupBoxStripeGiving.Controls.Add(ButtonStripeGivingExport);
            //
            // GroupBoxStripeGiving
            //
            GroupBoxStripeGiving.BackColor = RockTheme.Card;
            GroupBoxStripeGiving.Size = new Size(1016, 312);
            GroupBoxStripeGiving.Location = new Point(8, 8);
            GroupBoxStripeGiving.Title = Strings.Get("ApplicationSettings_GroupBoxStripeGiving_Title");
            GroupBoxStripeGiving.Name = "GroupBoxStripeGiving";
            GroupBoxStripeGiving.TabIndex = 139;
            GroupBoxStripeGiving.Click += ShowStripeGivingQuestion_Click;
            //
            // LabelStripeFee
            //
            LabelStripeFee.Location = new Point(20, 48);
            LabelStripeFee.Size = new Size(900, 56);
            LabelStripeFee.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStripeFee.BackColor = RockTheme.Card;
            LabelStripeFee.ForeColor = RockTheme.Label;
            LabelStripeFee.Name = "LabelStripeFee";
            LabelStripeFee.TabIndex = 140;
            //
            // LabelStripeMerchant
            //
            LabelStripeMerchant.Location = new Point(20, 116);
            LabelStripeMerchant.Size = new Size(900, 56);
            LabelStripeMerchant.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStripeMerchant.BackColor = RockTheme.Card;
            LabelStripeMerchant.ForeColor = RockTheme.Label;
            LabelStripeMerchant.Name = "LabelStripeMerchant";
            LabelStripeMerchant.TabIndex = 141;
            //
            // LabelStripeGross
            //
            LabelStripeGross.Location = new Point(20, 184);
            LabelStripeGross.Size = new Size(900, 56);
            LabelStripeGross.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStripeGross.BackColor = RockTheme.Card;
            LabelStripeGross.ForeColor = RockTheme.Label;
            LabelStripeGross.Name = "LabelStripeGross";
            LabelStripeGross.TabIndex = 142;
            //
            // ButtonStripeGivingSetup
            //
            ButtonStripeGivingSetup.Location = new Point(20, 252);
            ButtonStripeGivingSetup.Size = new Size(260, 40);
            ButtonStripeGivingSetup.Font = new Font("Segoe UI Semibold", 12F);
            ButtonStripeGivingSetup.CenterText = true;
            ButtonStripeGivingSetup.IsLight = true;
            ButtonStripeGivingSetup.ForeColor = RockTheme.Header;
            ButtonStripeGivingSetup.UseVisualStyleBackColor = false;
            ButtonStripeGivingSetup.Text = Strings.Get("ApplicationSettings_ButtonStripeGivingSetup_Text");
            ButtonStripeGivingSetup.AccessibleName = Strings.Get("ApplicationSettings_ButtonStripeGivingSetup_Text");
            ButtonStripeGivingSetup.Name = "ButtonStripeGivingSetup";
            ButtonStripeGivingSetup.TabIndex = 143;
            ButtonStripeGivingSetup.Click += ButtonStripeGivingSetup_Click;
            //
            // ButtonStripeGivingExport
            //
            ButtonStripeGivingExport.Location = new Point(290, 252);
            ButtonStripeGivingExport.Size = new Size(260, 40);
            ButtonStripeGivingExport.Font = new Font("Segoe UI Semibold", 12F);
            ButtonStripeGivingExport.CenterText = true;
            ButtonStripeGivingExport.IsLight = true;
            ButtonStripeGivingExport.ForeColor = RockTheme.Header;
            ButtonStripeGivingExport.UseVisualStyleBackColor = false;
            ButtonStripeGivingExport.Text = "Export giving";
            ButtonStripeGivingExport.AccessibleName = "Export giving";
            ButtonStripeGivingExport.Name = "ButtonStripeGivingExport";
            ButtonStripeGivingExport.TabIndex = 144;
            ButtonStripeGivingExport.Click += ButtonStripeGivingExport_Click;
            TabPageStream.Controls.Add(PanelStream);
            //
            // TabPageStream
            //
            TabPageStream.AutoScroll = true;
            TabPageStream.BackColor = RockTheme.Page;
            TabPageStream.Padding = new Padding(8);
            TabPageStream.Text = Strings.Get("ApplicationSettings_TabPageStream_Text");
            TabPageStream.Name = "TabPageStream";
            TabPageStream.TabIndex = 145;
            PanelStream.Controls.Add(LabelStreamServices);
            PanelStream.Controls.Add(CheckBoxStreamMux);
            PanelStream.Controls.Add(CheckBoxStreamYouTube);
            PanelStream.Controls.Add(CheckBoxStreamFacebook);
            PanelStream.Controls.Add(CheckBoxStreamVimeo);
            PanelStream.Controls.Add(LabelActiveStreamService);
            PanelStream.Controls.Add(ComboBoxActiveStreamProvider);
            PanelStream.Controls.Add(LabelObsSyncStatus);
            PanelStream.Controls.Add(tabControl1);
            //
            // PanelStream
            //
            PanelStream.Dock = DockStyle.Fill;
            PanelStream.AutoScroll = true;
            PanelStream.BackColor = RockTheme.Page;
            PanelStream.Name = "PanelStream";
            PanelStream.TabIndex = 146;
            //
            // LabelStreamServices
            //
            LabelStreamServices.Location = new Point(20, 16);
            LabelStreamServices.Size = new Size(300, 28);
            LabelStreamServices.AutoEllipsis = true;
            LabelStreamServices.TextAlign = ContentAlignment.MiddleLeft;
            LabelStreamServices.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStreamServices.BackColor = RockTheme.Page;
            LabelStreamServices.ForeColor = RockTheme.Label;
            LabelStreamServices.Text = Strings.Get("ApplicationSettings_LabelStreamServices_Text");
            LabelStreamServices.Name = "LabelStreamServices";
            LabelStreamServices.TabIndex = 147;
            //
            // CheckBoxStreamMux
            //
            CheckBoxStreamMux.Location = new Point(20, 56);
            CheckBoxStreamMux.Size = new Size(900, 32);
            CheckBoxStreamMux.ForeColor = RockTheme.Label;
            CheckBoxStreamMux.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxStreamMux.Text = Strings.Get("ApplicationSettings_CheckBoxStreamMux_Text");
            CheckBoxStreamMux.Name = "CheckBoxStreamMux";
            CheckBoxStreamMux.TabIndex = 148;
            //
            // CheckBoxStreamYouTube
            //
            CheckBoxStreamYouTube.Location = new Point(20, 100);
            CheckBoxStreamYouTube.Size = new Size(900, 32);
            CheckBoxStreamYouTube.ForeColor = RockTheme.Label;
            CheckBoxStreamYouTube.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxStreamYouTube.Text = Strings.Get("ApplicationSettings_CheckBoxStreamYouTube_Text");
            CheckBoxStreamYouTube.Name = "CheckBoxStreamYouTube";
            CheckBoxStreamYouTube.TabIndex = 149;
            //
            // CheckBoxStreamFacebook
            //
            CheckBoxStreamFacebook.Location = new Point(20, 144);
            CheckBoxStreamFacebook.Size = new Size(900, 32);
            CheckBoxStreamFacebook.ForeColor = RockTheme.Label;
            CheckBoxStreamFacebook.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxStreamFacebook.Text = Strings.Get("ApplicationSettings_CheckBoxStreamFacebook_Text");
            CheckBoxStreamFacebook.Name = "CheckBoxStreamFacebook";
            CheckBoxStreamFacebook.TabIndex = 150;
            //
            // CheckBoxStreamVimeo
            //
            CheckBoxStreamVimeo.Location = new Point(20, 188);
            CheckBoxStreamVimeo.Size = new Size(900, 32);
            CheckBoxStreamVimeo.ForeColor = RockTheme.Label;
            CheckBoxStreamVimeo.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxStreamVimeo.Text = Strings.Get("ApplicationSettings_CheckBoxStreamVimeo_Text");
            CheckBoxStreamVimeo.Name = "CheckBoxStreamVimeo";
            CheckBoxStreamVimeo.TabIndex = 151;
            //
            // LabelActiveStreamService
            //
            LabelActiveStreamService.Location = new Point(20, 232);
            LabelActiveStreamService.Size = new Size(300, 28);
            LabelActiveStreamService.AutoEllipsis = true;
            LabelActiveStreamService.TextAlign = ContentAlignment.MiddleLeft;
            LabelActiveStreamService.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelActiveStreamService.BackColor = RockTheme.Page;
            LabelActiveStreamService.ForeColor = RockTheme.Label;
            LabelActiveStreamService.Text = Strings.Get("ApplicationSettings_LabelActiveStreamService_Text");
            LabelActiveStreamService.Name = "LabelActiveStreamService";
            LabelActiveStreamService.TabIndex = 152;
            //
            // ComboBoxActiveStreamProvider
            //
            ComboBoxActiveStreamProvider.Location = new Point(330, 232);
            ComboBoxActiveStreamProvider.Size = new Size(520, 28);
            ComboBoxActiveStreamProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxActiveStreamProvider.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxActiveStreamProvider.Name = "ComboBoxActiveStreamProvider";
            ComboBoxActiveStreamProvider.TabIndex = 153;
            //
            // LabelObsSyncStatus
            //
            LabelObsSyncStatus.Location = new Point(20, 272);
            LabelObsSyncStatus.Size = new Size(900, 56);
            LabelObsSyncStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelObsSyncStatus.BackColor = RockTheme.Page;
            LabelObsSyncStatus.ForeColor = RockTheme.Label;
            LabelObsSyncStatus.Name = "LabelObsSyncStatus";
            LabelObsSyncStatus.TabIndex = 154;
            tabControl1.Controls.Add(TabPageMuxCom);
            tabControl1.Controls.Add(TabPageYouTube);
            tabControl1.Controls.Add(TabPageFacebook);
            tabControl1.Controls.Add(TabPageVimeo);
            //
            // tabControl1
            //
            tabControl1.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tabControl1.Location = new Point(8, 340);
            tabControl1.Size = new Size(1016, 560);
            tabControl1.Name = "tabControl1";
            tabControl1.TabIndex = 155;
            TabPageMuxCom.Controls.Add(groupBox5);
            //
            // TabPageMuxCom
            //
            TabPageMuxCom.AutoScroll = true;
            TabPageMuxCom.BackColor = RockTheme.Page;
            TabPageMuxCom.Padding = new Padding(8);
            TabPageMuxCom.Text = Strings.Get("ApplicationSettings_TabPageMuxCom_Text");
            TabPageMuxCom.Name = "TabPageMuxCom";
            TabPageMuxCom.TabIndex = 156;
            groupBox5.Controls.Add(LabelMuxIngestUrl);
            groupBox5.Controls.Add(TextBoxMuxIngestUrl);
            groupBox5.Controls.Add(LabelMuxStreamKey);
            groupBox5.Controls.Add(TextBoxMuxStreamKey);
            groupBox5.Controls.Add(ButtonShowMuxStreamKey);
            groupBox5.Controls.Add(LabelMuxPlaybackId);
            groupBox5.Controls.Add(TextBoxMuxPlaybackId);
            groupBox5.Controls.Add(label31);
            groupBox5.Controls.Add(TextBoxMuxTokenID);
            groupBox5.Controls.Add(ButtonShowMuxTokenID);
            groupBox5.Controls.Add(label30);
            groupBox5.Controls.Add(TextBoxMuxSecretKey);
            groupBox5.Controls.Add(ButtonShowMuxSecretKey);
            groupBox5.Controls.Add(ButtonTestMuxViewers);
            //
            // groupBox5
            //
            groupBox5.BackColor = RockTheme.Card;
            groupBox5.Size = new Size(1016, 308);
            groupBox5.Location = new Point(8, 8);
            groupBox5.Title = Strings.Get("ApplicationSettings_groupBox5_Title");
            groupBox5.Name = "groupBox5";
            groupBox5.TabIndex = 157;
            //
            // LabelMuxIngestUrl
            //
            LabelMuxIngestUrl.Location = new Point(20, 48);
            LabelMuxIngestUrl.Size = new Size(300, 28);
            LabelMuxIngestUrl.AutoEllipsis = true;
            LabelMuxIngestUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelMuxIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMuxIngestUrl.BackColor = RockTheme.Card;
            LabelMuxIngestUrl.ForeColor = RockTheme.Label;
            LabelMuxIngestUrl.Text = Strings.Get("ApplicationSettings_LabelMuxIngestUrl_Text");
            LabelMuxIngestUrl.Name = "LabelMuxIngestUrl";
            LabelMuxIngestUrl.TabIndex = 158;
            //
            // TextBoxMuxIngestUrl
            //
            TextBoxMuxIngestUrl.Location = new Point(330, 48);
            TextBoxMuxIngestUrl.Size = new Size(520, 28);
            TextBoxMuxIngestUrl.BackColor = Color.White;
            TextBoxMuxIngestUrl.ForeColor = Color.Black;
            TextBoxMuxIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMuxIngestUrl.Name = "TextBoxMuxIngestUrl";
            TextBoxMuxIngestUrl.TabIndex = 159;
            //
            // LabelMuxStreamKey
            //
            LabelMuxStreamKey.Location = new Point(20, 88);
            LabelMuxStreamKey.Size = new Size(300, 28);
            LabelMuxStreamKey.AutoEllipsis = true;
            LabelMuxStreamKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelMuxStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMuxStreamKey.BackColor = RockTheme.Card;
            LabelMuxStreamKey.ForeColor = RockTheme.Label;
            LabelMuxStreamKey.Text = Strings.Get("ApplicationSettings_LabelMuxStreamKey_Text");
            LabelMuxStreamKey.Name = "LabelMuxStreamKey";
            LabelMuxStreamKey.TabIndex = 160;
            //
            // TextBoxMuxStreamKey
            //
            TextBoxMuxStreamKey.Location = new Point(330, 88);
            TextBoxMuxStreamKey.Size = new Size(520, 28);
            TextBoxMuxStreamKey.BackColor = Color.White;
            TextBoxMuxStreamKey.ForeColor = Color.Black;
            TextBoxMuxStreamKey.UseSystemPasswordChar = true;
            TextBoxMuxStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMuxStreamKey.Name = "TextBoxMuxStreamKey";
            TextBoxMuxStreamKey.TabIndex = 161;
            //
            // ButtonShowMuxStreamKey
            //
            ButtonShowMuxStreamKey.Location = new Point(860, 88);
            ButtonShowMuxStreamKey.Size = new Size(44, 28);
            ButtonShowMuxStreamKey.Tag = "TextBoxMuxStreamKey";
            ButtonShowMuxStreamKey.TabStop = false;
            ButtonShowMuxStreamKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowMuxStreamKey.FlatStyle = FlatStyle.Flat;
            ButtonShowMuxStreamKey.CenterText = true;
            ButtonShowMuxStreamKey.IsLight = true;
            ButtonShowMuxStreamKey.ForeColor = RockTheme.Header;
            ButtonShowMuxStreamKey.UseVisualStyleBackColor = false;
            ButtonShowMuxStreamKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowMuxStreamKey_AccessibleName");
            ButtonShowMuxStreamKey.Text = string.Empty;
            ButtonShowMuxStreamKey.Name = "ButtonShowMuxStreamKey";
            ButtonShowMuxStreamKey.TabIndex = 162;
            //
            // LabelMuxPlaybackId
            //
            LabelMuxPlaybackId.Location = new Point(20, 128);
            LabelMuxPlaybackId.Size = new Size(300, 28);
            LabelMuxPlaybackId.AutoEllipsis = true;
            LabelMuxPlaybackId.TextAlign = ContentAlignment.MiddleLeft;
            LabelMuxPlaybackId.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMuxPlaybackId.BackColor = RockTheme.Card;
            LabelMuxPlaybackId.ForeColor = RockTheme.Label;
            LabelMuxPlaybackId.Text = Strings.Get("ApplicationSettings_LabelMuxPlaybackId_Text");
            LabelMuxPlaybackId.Name = "LabelMuxPlaybackId";
            LabelMuxPlaybackId.TabIndex = 163;
            //
            // TextBoxMuxPlaybackId
            //
            TextBoxMuxPlaybackId.Location = new Point(330, 128);
            TextBoxMuxPlaybackId.Size = new Size(520, 28);
            TextBoxMuxPlaybackId.BackColor = Color.White;
            TextBoxMuxPlaybackId.ForeColor = Color.Black;
            TextBoxMuxPlaybackId.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMuxPlaybackId.Name = "TextBoxMuxPlaybackId";
            TextBoxMuxPlaybackId.TabIndex = 164;
            //
            // label31
            //
            label31.Location = new Point(20, 168);
            label31.Size = new Size(300, 28);
            label31.AutoEllipsis = true;
            label31.TextAlign = ContentAlignment.MiddleLeft;
            label31.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label31.BackColor = RockTheme.Card;
            label31.ForeColor = RockTheme.Label;
            label31.Text = Strings.Get("ApplicationSettings_label31_Text");
            label31.Name = "label31";
            label31.TabIndex = 165;
            //
            // TextBoxMuxTokenID
            //
            TextBoxMuxTokenID.Location = new Point(330, 168);
            TextBoxMuxTokenID.Size = new Size(520, 28);
            TextBoxMuxTokenID.BackColor = Color.White;
            TextBoxMuxTokenID.ForeColor = Color.Black;
            TextBoxMuxTokenID.UseSystemPasswordChar = true;
            TextBoxMuxTokenID.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMuxTokenID.Name = "TextBoxMuxTokenID";
            TextBoxMuxTokenID.TabIndex = 166;
            //
            // ButtonShowMuxTokenID
            //
            ButtonShowMuxTokenID.Location = new Point(860, 168);
            ButtonShowMuxTokenID.Size = new Size(44, 28);
            ButtonShowMuxTokenID.Tag = "TextBoxMuxTokenID";
            ButtonShowMuxTokenID.TabStop = false;
            ButtonShowMuxTokenID.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowMuxTokenID.FlatStyle = FlatStyle.Flat;
            ButtonShowMuxTokenID.CenterText = true;
            ButtonShowMuxTokenID.IsLight = true;
            ButtonShowMuxTokenID.ForeColor = RockTheme.Header;
            ButtonShowMuxTokenID.UseVisualStyleBackColor = false;
            ButtonShowMuxTokenID.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowMuxTokenID_AccessibleName");
            ButtonShowMuxTokenID.Text = string.Empty;
            ButtonShowMuxTokenID.Name = "ButtonShowMuxTokenID";
            ButtonShowMuxTokenID.TabIndex = 167;
            //
            // label30
            //
            label30.Location = new Point(20, 208);
            label30.Size = new Size(300, 28);
            label30.AutoEllipsis = true;
            label30.TextAlign = ContentAlignment.MiddleLeft;
            label30.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label30.BackColor = RockTheme.Card;
            label30.ForeColor = RockTheme.Label;
            label30.Text = Strings.Get("ApplicationSettings_label30_Text");
            label30.Name = "label30";
            label30.TabIndex = 168;
            //
            // TextBoxMuxSecretKey
            //
            TextBoxMuxSecretKey.Location = new Point(330, 208);
            TextBoxMuxSecretKey.Size = new Size(520, 28);
            TextBoxMuxSecretKey.BackColor = Color.White;
            TextBoxMuxSecretKey.ForeColor = Color.Black;
            TextBoxMuxSecretKey.UseSystemPasswordChar = true;
            TextBoxMuxSecretKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMuxSecretKey.Name = "TextBoxMuxSecretKey";
            TextBoxMuxSecretKey.TabIndex = 169;
            //
            // ButtonShowMuxSecretKey
            //
            ButtonShowMuxSecretKey.Location = new Point(860, 208);
            ButtonShowMuxSecretKey.Size = new Size(44, 28);
            ButtonShowMuxSecretKey.Tag = "TextBoxMuxSecretKey";
            ButtonShowMuxSecretKey.TabStop = false;
            ButtonShowMuxSecretKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowMuxSecretKey.FlatStyle = FlatStyle.Flat;
            ButtonShowMuxSecretKey.CenterText = true;
            ButtonShowMuxSecretKey.IsLight = true;
            ButtonShowMuxSecretKey.ForeColor = RockTheme.Header;
            ButtonShowMuxSecretKey.UseVisualStyleBackColor = false;
            ButtonShowMuxSecretKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowMuxSecretKey_AccessibleName");
            ButtonShowMuxSecretKey.Text = string.Empty;
            ButtonShowMuxSecretKey.Name = "ButtonShowMuxSecretKey";
            ButtonShowMuxSecretKey.TabIndex = 170;
            //
            // ButtonTestMuxViewers
            //
            ButtonTestMuxViewers.Location = new Point(20, 248);
            ButtonTestMuxViewers.Size = new Size(260, 40);
            ButtonTestMuxViewers.Font = new Font("Segoe UI Semibold", 12F);
            ButtonTestMuxViewers.CenterText = true;
            ButtonTestMuxViewers.IsLight = true;
            ButtonTestMuxViewers.ForeColor = RockTheme.Header;
            ButtonTestMuxViewers.UseVisualStyleBackColor = false;
            ButtonTestMuxViewers.Text = "Test Mux viewers";
            ButtonTestMuxViewers.AccessibleName = "Test Mux viewers";
            ButtonTestMuxViewers.Name = "ButtonTestMuxViewers";
            ButtonTestMuxViewers.TabIndex = 171;
            ButtonTestMuxViewers.Click += ButtonTestMuxViewers_Click;
            TabPageYouTube.Controls.Add(GroupBoxYouTube);
            //
            // TabPageYouTube
            //
            TabPageYouTube.AutoScroll = true;
            TabPageYouTube.BackColor = RockTheme.Page;
            TabPageYouTube.Padding = new Padding(8);
            TabPageYouTube.Text = Strings.Get("ApplicationSettings_TabPageYouTube_Text");
            TabPageYouTube.Name = "TabPageYouTube";
            TabPageYouTube.TabIndex = 172;
            GroupBoxYouTube.Controls.Add(LabelYouTubeIngestUrl);
            GroupBoxYouTube.Controls.Add(TextBoxYouTubeIngestUrl);
            GroupBoxYouTube.Controls.Add(LabelYouTubeStreamKey);
            GroupBoxYouTube.Controls.Add(TextBoxYouTubeStreamKey);
            GroupBoxYouTube.Controls.Add(ButtonShowYouTubeStreamKey);
            GroupBoxYouTube.Controls.Add(LabelYouTubeWatchUrl);
            GroupBoxYouTube.Controls.Add(TextBoxYouTubeWatchUrl);
            GroupBoxYouTube.Controls.Add(LinkLabelYouTube);
            GroupBoxYouTube.Controls.Add(LabelYouTubeHelp);
            //
            // GroupBoxYouTube
            //
            GroupBoxYouTube.BackColor = RockTheme.Card;
            GroupBoxYouTube.Size = new Size(1016, 284);
            GroupBoxYouTube.Location = new Point(8, 8);
            GroupBoxYouTube.Name = "GroupBoxYouTube";
            GroupBoxYouTube.TabIndex = 173;
            //
            // LabelYouTubeIngestUrl
            //
            LabelYouTubeIngestUrl.Location = new Point(20, 48);
            LabelYouTubeIngestUrl.Size = new Size(300, 28);
            LabelYouTubeIngestUrl.AutoEllipsis = true;
            LabelYouTubeIngestUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelYouTubeIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelYouTubeIngestUrl.BackColor = RockTheme.Card;
            LabelYouTubeIngestUrl.ForeColor = RockTheme.Label;
            LabelYouTubeIngestUrl.Text = Strings.Get("ApplicationSettings_LabelYouTubeIngestUrl_Text");
            LabelYouTubeIngestUrl.Name = "LabelYouTubeIngestUrl";
            LabelYouTubeIngestUrl.TabIndex = 174;
            //
            // TextBoxYouTubeIngestUrl
            //
            TextBoxYouTubeIngestUrl.Location = new Point(330, 48);
            TextBoxYouTubeIngestUrl.Size = new Size(520, 28);
            TextBoxYouTubeIngestUrl.BackColor = Color.White;
            TextBoxYouTubeIngestUrl.ForeColor = Color.Black;
            TextBoxYouTubeIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxYouTubeIngestUrl.Name = "TextBoxYouTubeIngestUrl";
            TextBoxYouTubeIngestUrl.TabIndex = 175;
            //
            // LabelYouTubeStreamKey
            //
            LabelYouTubeStreamKey.Location = new Point(20, 88);
            LabelYouTubeStreamKey.Size = new Size(300, 28);
            LabelYouTubeStreamKey.AutoEllipsis = true;
            LabelYouTubeStreamKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelYouTubeStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelYouTubeStreamKey.BackColor = RockTheme.Card;
            LabelYouTubeStreamKey.ForeColor = RockTheme.Label;
            LabelYouTubeStreamKey.Text = Strings.Get("ApplicationSettings_LabelYouTubeStreamKey_Text");
            LabelYouTubeStreamKey.Name = "LabelYouTubeStreamKey";
            LabelYouTubeStreamKey.TabIndex = 176;
            //
            // TextBoxYouTubeStreamKey
            //
            TextBoxYouTubeStreamKey.Location = new Point(330, 88);
            TextBoxYouTubeStreamKey.Size = new Size(520, 28);
            TextBoxYouTubeStreamKey.BackColor = Color.White;
            TextBoxYouTubeStreamKey.ForeColor = Color.Black;
            TextBoxYouTubeStreamKey.UseSystemPasswordChar = true;
            TextBoxYouTubeStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxYouTubeStreamKey.Name = "TextBoxYouTubeStreamKey";
            TextBoxYouTubeStreamKey.TabIndex = 177;
            //
            // ButtonShowYouTubeStreamKey
            //
            ButtonShowYouTubeStreamKey.Location = new Point(860, 88);
            ButtonShowYouTubeStreamKey.Size = new Size(44, 28);
            ButtonShowYouTubeStreamKey.Tag = "TextBoxYouTubeStreamKey";
            ButtonShowYouTubeStreamKey.TabStop = false;
            ButtonShowYouTubeStreamKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowYouTubeStreamKey.FlatStyle = FlatStyle.Flat;
            ButtonShowYouTubeStreamKey.CenterText = true;
            ButtonShowYouTubeStreamKey.IsLight = true;
            ButtonShowYouTubeStreamKey.ForeColor = RockTheme.Header;
            ButtonShowYouTubeStreamKey.UseVisualStyleBackColor = false;
            ButtonShowYouTubeStreamKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowYouTubeStreamKey_AccessibleName");
            ButtonShowYouTubeStreamKey.Text = string.Empty;
            ButtonShowYouTubeStreamKey.Name = "ButtonShowYouTubeStreamKey";
            ButtonShowYouTubeStreamKey.TabIndex = 178;
            //
            // LabelYouTubeWatchUrl
            //
            LabelYouTubeWatchUrl.Location = new Point(20, 128);
            LabelYouTubeWatchUrl.Size = new Size(300, 28);
            LabelYouTubeWatchUrl.AutoEllipsis = true;
            LabelYouTubeWatchUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelYouTubeWatchUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelYouTubeWatchUrl.BackColor = RockTheme.Card;
            LabelYouTubeWatchUrl.ForeColor = RockTheme.Label;
            LabelYouTubeWatchUrl.Text = Strings.Get("ApplicationSettings_LabelYouTubeWatchUrl_Text");
            LabelYouTubeWatchUrl.Name = "LabelYouTubeWatchUrl";
            LabelYouTubeWatchUrl.TabIndex = 179;
            //
            // TextBoxYouTubeWatchUrl
            //
            TextBoxYouTubeWatchUrl.Location = new Point(330, 128);
            TextBoxYouTubeWatchUrl.Size = new Size(520, 28);
            TextBoxYouTubeWatchUrl.BackColor = Color.White;
            TextBoxYouTubeWatchUrl.ForeColor = Color.Black;
            TextBoxYouTubeWatchUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxYouTubeWatchUrl.Name = "TextBoxYouTubeWatchUrl";
            TextBoxYouTubeWatchUrl.TabIndex = 180;
            //
            // LinkLabelYouTube
            //
            LinkLabelYouTube.Location = new Point(20, 168);
            LinkLabelYouTube.Size = new Size(300, 28);
            LinkLabelYouTube.AutoEllipsis = true;
            LinkLabelYouTube.TextAlign = ContentAlignment.MiddleLeft;
            LinkLabelYouTube.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LinkLabelYouTube.BackColor = RockTheme.Card;
            LinkLabelYouTube.ForeColor = RockTheme.Label;
            LinkLabelYouTube.Text = Strings.Get("ApplicationSettings_LinkLabelYouTube_Text");
            LinkLabelYouTube.Name = "LinkLabelYouTube";
            LinkLabelYouTube.TabIndex = 181;
            //
            // LabelYouTubeHelp
            //
            LabelYouTubeHelp.Location = new Point(20, 208);
            LabelYouTubeHelp.Size = new Size(900, 56);
            LabelYouTubeHelp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelYouTubeHelp.BackColor = RockTheme.Card;
            LabelYouTubeHelp.ForeColor = RockTheme.Label;
            LabelYouTubeHelp.Name = "LabelYouTubeHelp";
            LabelYouTubeHelp.TabIndex = 182;
            TabPageFacebook.Controls.Add(GroupBoxFacebook);
            //
            // TabPageFacebook
            //
            TabPageFacebook.AutoScroll = true;
            TabPageFacebook.BackColor = RockTheme.Page;
            TabPageFacebook.Padding = new Padding(8);
            TabPageFacebook.Text = Strings.Get("ApplicationSettings_TabPageFacebook_Text");
            TabPageFacebook.Name = "TabPageFacebook";
            TabPageFacebook.TabIndex = 183;
            GroupBoxFacebook.Controls.Add(LabelFacebookIngestUrl);
            GroupBoxFacebook.Controls.Add(TextBoxFacebookIngestUrl);
            GroupBoxFacebook.Controls.Add(LabelFacebookStreamKey);
            GroupBoxFacebook.Controls.Add(TextBoxFacebookStreamKey);
            GroupBoxFacebook.Controls.Add(ButtonShowFacebookStreamKey);
            GroupBoxFacebook.Controls.Add(LabelFacebookWatchUrl);
            GroupBoxFacebook.Controls.Add(TextBoxFacebookWatchUrl);
            GroupBoxFacebook.Controls.Add(LinkLabelFacebook);
            GroupBoxFacebook.Controls.Add(LabelFacebookHelp);
            //
            // GroupBoxFacebook
            //
            GroupBoxFacebook.BackColor = RockTheme.Card;
            GroupBoxFacebook.Size = new Size(1016, 284);
            GroupBoxFacebook.Location = new Point(8, 8);
            GroupBoxFacebook.Name = "GroupBoxFacebook";
            GroupBoxFacebook.TabIndex = 184;
            //
            // LabelFacebookIngestUrl
            //
            LabelFacebookIngestUrl.Location = new Point(20, 48);
            LabelFacebookIngestUrl.Size = new Size(300, 28);
            LabelFacebookIngestUrl.AutoEllipsis = true;
            LabelFacebookIngestUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelFacebookIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFacebookIngestUrl.BackColor = RockTheme.Card;
            LabelFacebookIngestUrl.ForeColor = RockTheme.Label;
            LabelFacebookIngestUrl.Text = Strings.Get("ApplicationSettings_LabelFacebookIngestUrl_Text");
            LabelFacebookIngestUrl.Name = "LabelFacebookIngestUrl";
            LabelFacebookIngestUrl.TabIndex = 185;
            //
            // TextBoxFacebookIngestUrl
            //
            TextBoxFacebookIngestUrl.Location = new Point(330, 48);
            TextBoxFacebookIngestUrl.Size = new Size(520, 28);
            TextBoxFacebookIngestUrl.BackColor = Color.White;
            TextBoxFacebookIngestUrl.ForeColor = Color.Black;
            TextBoxFacebookIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFacebookIngestUrl.Name = "TextBoxFacebookIngestUrl";
            TextBoxFacebookIngestUrl.TabIndex = 186;
            //
            // LabelFacebookStreamKey
            //
            LabelFacebookStreamKey.Location = new Point(20, 88);
            LabelFacebookStreamKey.Size = new Size(300, 28);
            LabelFacebookStreamKey.AutoEllipsis = true;
            LabelFacebookStreamKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelFacebookStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFacebookStreamKey.BackColor = RockTheme.Card;
            LabelFacebookStreamKey.ForeColor = RockTheme.Label;
            LabelFacebookStreamKey.Text = Strings.Get("ApplicationSettings_LabelFacebookStreamKey_Text");
            LabelFacebookStreamKey.Name = "LabelFacebookStreamKey";
            LabelFacebookStreamKey.TabIndex = 187;
            //
            // TextBoxFacebookStreamKey
            //
            TextBoxFacebookStreamKey.Location = new Point(330, 88);
            TextBoxFacebookStreamKey.Size = new Size(520, 28);
            TextBoxFacebookStreamKey.BackColor = Color.White;
            TextBoxFacebookStreamKey.ForeColor = Color.Black;
            TextBoxFacebookStreamKey.UseSystemPasswordChar = true;
            TextBoxFacebookStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFacebookStreamKey.Name = "TextBoxFacebookStreamKey";
            TextBoxFacebookStreamKey.TabIndex = 188;
            //
            // ButtonShowFacebookStreamKey
            //
            ButtonShowFacebookStreamKey.Location = new Point(860, 88);
            ButtonShowFacebookStreamKey.Size = new Size(44, 28);
            ButtonShowFacebookStreamKey.Tag = "TextBoxFacebookStreamKey";
            ButtonShowFacebookStreamKey.TabStop = false;
            ButtonShowFacebookStreamKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowFacebookStreamKey.FlatStyle = FlatStyle.Flat;
            ButtonShowFacebookStreamKey.CenterText = true;
            ButtonShowFacebookStreamKey.IsLight = true;
            ButtonShowFacebookStreamKey.ForeColor = RockTheme.Header;
            ButtonShowFacebookStreamKey.UseVisualStyleBackColor = false;
            ButtonShowFacebookStreamKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowFacebookStreamKey_AccessibleName");
            ButtonShowFacebookStreamKey.Text = string.Empty;
            ButtonShowFacebookStreamKey.Name = "ButtonShowFacebookStreamKey";
            ButtonShowFacebookStreamKey.TabIndex = 189;
            //
            // LabelFacebookWatchUrl
            //
            LabelFacebookWatchUrl.Location = new Point(20, 128);
            LabelFacebookWatchUrl.Size = new Size(300, 28);
            LabelFacebookWatchUrl.AutoEllipsis = true;
            LabelFacebookWatchUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelFacebookWatchUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFacebookWatchUrl.BackColor = RockTheme.Card;
            LabelFacebookWatchUrl.ForeColor = RockTheme.Label;
            LabelFacebookWatchUrl.Text = Strings.Get("ApplicationSettings_LabelFacebookWatchUrl_Text");
            LabelFacebookWatchUrl.Name = "LabelFacebookWatchUrl";
            LabelFacebookWatchUrl.TabIndex = 190;
            //
            // TextBoxFacebookWatchUrl
            //
            TextBoxFacebookWatchUrl.Location = new Point(330, 128);
            TextBoxFacebookWatchUrl.Size = new Size(520, 28);
            TextBoxFacebookWatchUrl.BackColor = Color.White;
            TextBoxFacebookWatchUrl.ForeColor = Color.Black;
            TextBoxFacebookWatchUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxFacebookWatchUrl.Name = "TextBoxFacebookWatchUrl";
            TextBoxFacebookWatchUrl.TabIndex = 191;
            //
            // LinkLabelFacebook
            //
            LinkLabelFacebook.Location = new Point(20, 168);
            LinkLabelFacebook.Size = new Size(300, 28);
            LinkLabelFacebook.AutoEllipsis = true;
            LinkLabelFacebook.TextAlign = ContentAlignment.MiddleLeft;
            LinkLabelFacebook.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LinkLabelFacebook.BackColor = RockTheme.Card;
            LinkLabelFacebook.ForeColor = RockTheme.Label;
            LinkLabelFacebook.Text = Strings.Get("ApplicationSettings_LinkLabelFacebook_Text");
            LinkLabelFacebook.Name = "LinkLabelFacebook";
            LinkLabelFacebook.TabIndex = 192;
            //
            // LabelFacebookHelp
            //
            LabelFacebookHelp.Location = new Point(20, 208);
            LabelFacebookHelp.Size = new Size(900, 56);
            LabelFacebookHelp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFacebookHelp.BackColor = RockTheme.Card;
            LabelFacebookHelp.ForeColor = RockTheme.Label;
            LabelFacebookHelp.Name = "LabelFacebookHelp";
            LabelFacebookHelp.TabIndex = 193;
            TabPageVimeo.Controls.Add(GroupBoxVimeo);
            //
            // TabPageVimeo
            //
            TabPageVimeo.AutoScroll = true;
            TabPageVimeo.BackColor = RockTheme.Page;
            TabPageVimeo.Padding = new Padding(8);
            TabPageVimeo.Text = Strings.Get("ApplicationSettings_TabPageVimeo_Text");
            TabPageVimeo.Name = "TabPageVimeo";
            TabPageVimeo.TabIndex = 194;
            GroupBoxVimeo.Controls.Add(LabelVimeoIngestUrl);
            GroupBoxVimeo.Controls.Add(TextBoxVimeoIngestUrl);
            GroupBoxVimeo.Controls.Add(LabelVimeoStreamKey);
            GroupBoxVimeo.Controls.Add(TextBoxVimeoStreamKey);
            GroupBoxVimeo.Controls.Add(ButtonShowVimeoStreamKey);
            GroupBoxVimeo.Controls.Add(LabelVimeoWatchUrl);
            GroupBoxVimeo.Controls.Add(TextBoxVimeoWatchUrl);
            GroupBoxVimeo.Controls.Add(LinkLabelVimeo);
            GroupBoxVimeo.Controls.Add(LabelVimeoHelp);
            //
            // GroupBoxVimeo
            //
            GroupBoxVimeo.BackColor = RockTheme.Card;
            GroupBoxVimeo.Size = new Size(1016, 284);
            GroupBoxVimeo.Location = new Point(8, 8);
            GroupBoxVimeo.Name = "GroupBoxVimeo";
            GroupBoxVimeo.TabIndex = 195;
            //
            // LabelVimeoIngestUrl
            //
            LabelVimeoIngestUrl.Location = new Point(20, 48);
            LabelVimeoIngestUrl.Size = new Size(300, 28);
            LabelVimeoIngestUrl.AutoEllipsis = true;
            LabelVimeoIngestUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelVimeoIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelVimeoIngestUrl.BackColor = RockTheme.Card;
            LabelVimeoIngestUrl.ForeColor = RockTheme.Label;
            LabelVimeoIngestUrl.Text = Strings.Get("ApplicationSettings_LabelVimeoIngestUrl_Text");
            LabelVimeoIngestUrl.Name = "LabelVimeoIngestUrl";
            LabelVimeoIngestUrl.TabIndex = 196;
            //
            // TextBoxVimeoIngestUrl
            //
            TextBoxVimeoIngestUrl.Location = new Point(330, 48);
            TextBoxVimeoIngestUrl.Size = new Size(520, 28);
            TextBoxVimeoIngestUrl.BackColor = Color.White;
            TextBoxVimeoIngestUrl.ForeColor = Color.Black;
            TextBoxVimeoIngestUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxVimeoIngestUrl.Name = "TextBoxVimeoIngestUrl";
            TextBoxVimeoIngestUrl.TabIndex = 197;
            //
            // LabelVimeoStreamKey
            //
            LabelVimeoStreamKey.Location = new Point(20, 88);
            LabelVimeoStreamKey.Size = new Size(300, 28);
            LabelVimeoStreamKey.AutoEllipsis = true;
            LabelVimeoStreamKey.TextAlign = ContentAlignment.MiddleLeft;
            LabelVimeoStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelVimeoStreamKey.BackColor = RockTheme.Card;
            LabelVimeoStreamKey.ForeColor = RockTheme.Label;
            LabelVimeoStreamKey.Text = Strings.Get("ApplicationSettings_LabelVimeoStreamKey_Text");
            LabelVimeoStreamKey.Name = "LabelVimeoStreamKey";
            LabelVimeoStreamKey.TabIndex = 198;
            //
            // TextBoxVimeoStreamKey
            //
            TextBoxVimeoStreamKey.Location = new Point(330, 88);
            TextBoxVimeoStreamKey.Size = new Size(520, 28);
            TextBoxVimeoStreamKey.BackColor = Color.White;
            TextBoxVimeoStreamKey.ForeColor = Color.Black;
            TextBoxVimeoStreamKey.UseSystemPasswordChar = true;
            TextBoxVimeoStreamKey.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxVimeoStreamKey.Name = "TextBoxVimeoStreamKey";
            TextBoxVimeoStreamKey.TabIndex = 199;
            //
            // ButtonShowVimeoStreamKey
            //
            ButtonShowVimeoStreamKey.Location = new Point(860, 88);
            ButtonShowVimeoStreamKey.Size = new Size(44, 28);
            ButtonShowVimeoStreamKey.Tag = "TextBoxVimeoStreamKey";
            ButtonShowVimeoStreamKey.TabStop = false;
            ButtonShowVimeoStreamKey.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowVimeoStreamKey.FlatStyle = FlatStyle.Flat;
            ButtonShowVimeoStreamKey.CenterText = true;
            ButtonShowVimeoStreamKey.IsLight = true;
            ButtonShowVimeoStreamKey.ForeColor = RockTheme.Header;
            ButtonShowVimeoStreamKey.UseVisualStyleBackColor = false;
            ButtonShowVimeoStreamKey.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowVimeoStreamKey_AccessibleName");
            ButtonShowVimeoStreamKey.Text = string.Empty;
            ButtonShowVimeoStreamKey.Name = "ButtonShowVimeoStreamKey";
            ButtonShowVimeoStreamKey.TabIndex = 200;
            //
            // LabelVimeoWatchUrl
            //
            LabelVimeoWatchUrl.Location = new Point(20, 128);
            LabelVimeoWatchUrl.Size = new Size(300, 28);
            LabelVimeoWatchUrl.AutoEllipsis = true;
            LabelVimeoWatchUrl.TextAlign = ContentAlignment.MiddleLeft;
            LabelVimeoWatchUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelVimeoWatchUrl.BackColor = RockTheme.Card;
            LabelVimeoWatchUrl.ForeColor = RockTheme.Label;
            LabelVimeoWatchUrl.Text = Strings.Get("ApplicationSettings_LabelVimeoWatchUrl_Text");
            LabelVimeoWatchUrl.Name = "LabelVimeoWatchUrl";
            LabelVimeoWatchUrl.TabIndex = 201;
            //
            // TextBoxVimeoWatchUrl
            //
            TextBoxVimeoWatchUrl.Location = new Point(330, 128);
            TextBoxVimeoWatchUrl.Size = new Size(520, 28);
            TextBoxVimeoWatchUrl.BackColor = Color.White;
            TextBoxVimeoWatchUrl.ForeColor = Color.Black;
            TextBoxVimeoWatchUrl.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxVimeoWatchUrl.Name = "TextBoxVimeoWatchUrl";
            TextBoxVimeoWatchUrl.TabIndex = 202;
            //
            // LinkLabelVimeo
            //
            LinkLabelVimeo.Location = new Point(20, 168);
            LinkLabelVimeo.Size = new Size(300, 28);
            LinkLabelVimeo.AutoEllipsis = true;
            LinkLabelVimeo.TextAlign = ContentAlignment.MiddleLeft;
            LinkLabelVimeo.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LinkLabelVimeo.BackColor = RockTheme.Card;
            LinkLabelVimeo.ForeColor = RockTheme.Label;
            LinkLabelVimeo.Text = Strings.Get("ApplicationSettings_LinkLabelVimeo_Text");
            LinkLabelVimeo.Name = "LinkLabelVimeo";
            LinkLabelVimeo.TabIndex = 203;
            //
            // LabelVimeoHelp
            //
            LabelVimeoHelp.Location = new Point(20, 208);
            LabelVimeoHelp.Size = new Size(900, 56);
            LabelVimeoHelp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelVimeoHelp.BackColor = RockTheme.Card;
            LabelVimeoHelp.ForeColor = RockTheme.Label;
            LabelVimeoHelp.Text = Strings.Get("ApplicationSettings_LabelVimeoHelp_Text");
            LabelVimeoHelp.Name = "LabelVimeoHelp";
            LabelVimeoHelp.TabIndex = 204;
            TabPageFiles.Controls.Add(PanelFiles);
            //
            // TabPageFiles
            //
            TabPageFiles.AutoScroll = true;
            TabPageFiles.BackColor = RockTheme.Page;
            TabPageFiles.Padding = new Padding(8);
            TabPageFiles.Text = Strings.Get("ApplicationSettings_TabPageFiles_Text");
            TabPageFiles.Name = "TabPageFiles";
            TabPageFiles.TabIndex = 205;
            PanelFiles.Controls.Add(GroupBoxLivePrograms);
            PanelFiles.Controls.Add(groupBox3);
            //
            // PanelFiles
            //
            PanelFiles.Dock = DockStyle.Fill;
            PanelFiles.AutoScroll = true;
            PanelFiles.BackColor = RockTheme.Page;
            PanelFiles.Name = "PanelFiles";
            PanelFiles.TabIndex = 206;
            GroupBoxLivePrograms.Controls.Add(LabelObsStudioPath);
            GroupBoxLivePrograms.Controls.Add(TextBoxObsStudioPath);
            GroupBoxLivePrograms.Controls.Add(LabelOpenLpPath);
            GroupBoxLivePrograms.Controls.Add(TextBoxOpenLpPath);
            GroupBoxLivePrograms.Controls.Add(LabelObsWebSocketPassword);
            GroupBoxLivePrograms.Controls.Add(TextBoxObsWebSocketPassword);
            GroupBoxLivePrograms.Controls.Add(ButtonShowObsWebSocketPassword);
            GroupBoxLivePrograms.Controls.Add(LabelObsWebSocketPasswordHelp);
            //
            // GroupBoxLivePrograms
            //
            GroupBoxLivePrograms.BackColor = RockTheme.Card;
            GroupBoxLivePrograms.Size = new Size(1016, 244);
            GroupBoxLivePrograms.Location = new Point(8, 8);
            GroupBoxLivePrograms.Title = Strings.Get("ApplicationSettings_GroupBoxLivePrograms_Title");
            GroupBoxLivePrograms.Name = "GroupBoxLivePrograms";
            GroupBoxLivePrograms.TabIndex = 207;
            //
            // LabelObsStudioPath
            //
            LabelObsStudioPath.Location = new Point(20, 48);
            LabelObsStudioPath.Size = new Size(300, 28);
            LabelObsStudioPath.AutoEllipsis = true;
            LabelObsStudioPath.TextAlign = ContentAlignment.MiddleLeft;
            LabelObsStudioPath.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelObsStudioPath.BackColor = RockTheme.Card;
            LabelObsStudioPath.ForeColor = RockTheme.Label;
            LabelObsStudioPath.Text = Strings.Get("ApplicationSettings_LabelObsStudioPath_Text");
            LabelObsStudioPath.Name = "LabelObsStudioPath";
            LabelObsStudioPath.TabIndex = 208;
            //
            // TextBoxObsStudioPath
            //
            TextBoxObsStudioPath.Location = new Point(330, 48);
            TextBoxObsStudioPath.Size = new Size(520, 28);
            TextBoxObsStudioPath.BackColor = Color.White;
            TextBoxObsStudioPath.ForeColor = Color.Black;
            TextBoxObsStudioPath.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxObsStudioPath.Name = "TextBoxObsStudioPath";
            TextBoxObsStudioPath.TabIndex = 209;
            //
            // LabelOpenLpPath
            //
            LabelOpenLpPath.Location = new Point(20, 88);
            LabelOpenLpPath.Size = new Size(300, 28);
            LabelOpenLpPath.AutoEllipsis = true;
            LabelOpenLpPath.TextAlign = ContentAlignment.MiddleLeft;
            LabelOpenLpPath.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelOpenLpPath.BackColor = RockTheme.Card;
            LabelOpenLpPath.ForeColor = RockTheme.Label;
            LabelOpenLpPath.Text = Strings.Get("ApplicationSettings_LabelOpenLpPath_Text");
            LabelOpenLpPath.Name = "LabelOpenLpPath";
            LabelOpenLpPath.TabIndex = 210;
            //
            // TextBoxOpenLpPath
            //
            TextBoxOpenLpPath.Location = new Point(330, 88);
            TextBoxOpenLpPath.Size = new Size(520, 28);
            TextBoxOpenLpPath.BackColor = Color.White;
            TextBoxOpenLpPath.ForeColor = Color.Black;
            TextBoxOpenLpPath.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxOpenLpPath.Name = "TextBoxOpenLpPath";
            TextBoxOpenLpPath.TabIndex = 211;
            //
            // LabelObsWebSocketPassword
            //
            LabelObsWebSocketPassword.Location = new Point(20, 128);
            LabelObsWebSocketPassword.Size = new Size(300, 28);
            LabelObsWebSocketPassword.AutoEllipsis = true;
            LabelObsWebSocketPassword.TextAlign = ContentAlignment.MiddleLeft;
            LabelObsWebSocketPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelObsWebSocketPassword.BackColor = RockTheme.Card;
            LabelObsWebSocketPassword.ForeColor = RockTheme.Label;
            LabelObsWebSocketPassword.Text = Strings.Get("ApplicationSettings_LabelObsWebSocketPassword_Text");
            LabelObsWebSocketPassword.Name = "LabelObsWebSocketPassword";
            LabelObsWebSocketPassword.TabIndex = 212;
            //
            // TextBoxObsWebSocketPassword
            //
            TextBoxObsWebSocketPassword.Location = new Point(330, 128);
            TextBoxObsWebSocketPassword.Size = new Size(520, 28);
            TextBoxObsWebSocketPassword.BackColor = Color.White;
            TextBoxObsWebSocketPassword.ForeColor = Color.Black;
            TextBoxObsWebSocketPassword.UseSystemPasswordChar = true;
            TextBoxObsWebSocketPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxObsWebSocketPassword.Name = "TextBoxObsWebSocketPassword";
            TextBoxObsWebSocketPassword.TabIndex = 213;
            //
            // ButtonShowObsWebSocketPassword
            //
            ButtonShowObsWebSocketPassword.Location = new Point(860, 128);
            ButtonShowObsWebSocketPassword.Size = new Size(44, 28);
            ButtonShowObsWebSocketPassword.Tag = "TextBoxObsWebSocketPassword";
            ButtonShowObsWebSocketPassword.TabStop = false;
            ButtonShowObsWebSocketPassword.Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonShowObsWebSocketPassword.FlatStyle = FlatStyle.Flat;
            ButtonShowObsWebSocketPassword.CenterText = true;
            ButtonShowObsWebSocketPassword.IsLight = true;
            ButtonShowObsWebSocketPassword.ForeColor = RockTheme.Header;
            ButtonShowObsWebSocketPassword.UseVisualStyleBackColor = false;
            ButtonShowObsWebSocketPassword.AccessibleName = Strings.Get("ApplicationSettings_ButtonShowObsWebSocketPassword_AccessibleName");
            ButtonShowObsWebSocketPassword.Text = string.Empty;
            ButtonShowObsWebSocketPassword.Name = "ButtonShowObsWebSocketPassword";
            ButtonShowObsWebSocketPassword.TabIndex = 214;
            //
            // LabelObsWebSocketPasswordHelp
            //
            LabelObsWebSocketPasswordHelp.Location = new Point(20, 168);
            LabelObsWebSocketPasswordHelp.Size = new Size(900, 56);
            LabelObsWebSocketPasswordHelp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelObsWebSocketPasswordHelp.BackColor = RockTheme.Card;
            LabelObsWebSocketPasswordHelp.ForeColor = RockTheme.Label;
            LabelObsWebSocketPasswordHelp.Text = Strings.Get("ApplicationSettings_LabelObsWebSocketPasswordHelp_Text");
            LabelObsWebSocketPasswordHelp.Name = "LabelObsWebSocketPasswordHelp";
            LabelObsWebSocketPasswordHelp.TabIndex = 215;
            groupBox3.Controls.Add(label1);
            groupBox3.Controls.Add(TextBoxPathToCalendarWordDocuments);
            groupBox3.Controls.Add(label71);
            groupBox3.Controls.Add(TextBoxPathToMonthlyCalendarBackgrounds);
            groupBox3.Controls.Add(label13);
            groupBox3.Controls.Add(TextBoxPathToSermonNotes);
            groupBox3.Controls.Add(label16);
            groupBox3.Controls.Add(TextBoxPathToSermonPowerPoints);
            groupBox3.Controls.Add(label19);
            groupBox3.Controls.Add(TextBoxPathToSermonPowerPointSlideBackground);
            groupBox3.Controls.Add(label17);
            groupBox3.Controls.Add(TextBoxPathToAnnouncementsPowerPoints);
            groupBox3.Controls.Add(label18);
            groupBox3.Controls.Add(TextBoxPathToPrayerRequestsPowerPoints);
            groupBox3.Controls.Add(label20);
            groupBox3.Controls.Add(TextBoxPathToPrayerRequestPowerPointSlideBackground);
            //
            // groupBox3
            //
            groupBox3.BackColor = RockTheme.Card;
            groupBox3.Size = new Size(1016, 376);
            groupBox3.Location = new Point(8, 264);
            groupBox3.Title = Strings.Get("ApplicationSettings_groupBox3_Title");
            groupBox3.Name = "groupBox3";
            groupBox3.TabIndex = 216;
            //
            // label1
            //
            label1.Location = new Point(20, 48);
            label1.Size = new Size(300, 28);
            label1.AutoEllipsis = true;
            label1.TextAlign = ContentAlignment.MiddleLeft;
            label1.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.BackColor = RockTheme.Card;
            label1.ForeColor = RockTheme.Label;
            label1.Text = Strings.Get("ApplicationSettings_label1_Text");
            label1.Name = "label1";
            label1.TabIndex = 217;
            //
            // TextBoxPathToCalendarWordDocuments
            //
            TextBoxPathToCalendarWordDocuments.Location = new Point(330, 48);
            TextBoxPathToCalendarWordDocuments.Size = new Size(520, 28);
            TextBoxPathToCalendarWordDocuments.BackColor = Color.White;
            TextBoxPathToCalendarWordDocuments.ForeColor = Color.Black;
            TextBoxPathToCalendarWordDocuments.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToCalendarWordDocuments.Name = "TextBoxPathToCalendarWordDocuments";
            TextBoxPathToCalendarWordDocuments.TabIndex = 218;
            //
            // label71
            //
            label71.Location = new Point(20, 88);
            label71.Size = new Size(300, 28);
            label71.AutoEllipsis = true;
            label71.TextAlign = ContentAlignment.MiddleLeft;
            label71.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label71.BackColor = RockTheme.Card;
            label71.ForeColor = RockTheme.Label;
            label71.Text = Strings.Get("ApplicationSettings_label71_Text");
            label71.Name = "label71";
            label71.TabIndex = 219;
            //
            // TextBoxPathToMonthlyCalendarBackgrounds
            //
            TextBoxPathToMonthlyCalendarBackgrounds.Location = new Point(330, 88);
            TextBoxPathToMonthlyCalendarBackgrounds.Size = new Size(520, 28);
            TextBoxPathToMonthlyCalendarBackgrounds.BackColor = Color.White;
            TextBoxPathToMonthlyCalendarBackgrounds.ForeColor = Color.Black;
            TextBoxPathToMonthlyCalendarBackgrounds.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToMonthlyCalendarBackgrounds.Name = "TextBoxPathToMonthlyCalendarBackgrounds";
            TextBoxPathToMonthlyCalendarBackgrounds.TabIndex = 220;
            //
            // label13
            //
            label13.Location = new Point(20, 128);
            label13.Size = new Size(300, 28);
            label13.AutoEllipsis = true;
            label13.TextAlign = ContentAlignment.MiddleLeft;
            label13.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label13.BackColor = RockTheme.Card;
            label13.ForeColor = RockTheme.Label;
            label13.Text = Strings.Get("ApplicationSettings_label13_Text");
            label13.Name = "label13";
            label13.TabIndex = 221;
            //
            // TextBoxPathToSermonNotes
            //
            TextBoxPathToSermonNotes.Location = new Point(330, 128);
            TextBoxPathToSermonNotes.Size = new Size(520, 28);
            TextBoxPathToSermonNotes.BackColor = Color.White;
            TextBoxPathToSermonNotes.ForeColor = Color.Black;
            TextBoxPathToSermonNotes.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToSermonNotes.Name = "TextBoxPathToSermonNotes";
            TextBoxPathToSermonNotes.TabIndex = 222;
            //
            // label16
            //
            label16.Location = new Point(20, 168);
            label16.Size = new Size(300, 28);
            label16.AutoEllipsis = true;
            label16.TextAlign = ContentAlignment.MiddleLeft;
            label16.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label16.BackColor = RockTheme.Card;
            label16.ForeColor = RockTheme.Label;
            label16.Text = Strings.Get("ApplicationSettings_label16_Text");
            label16.Name = "label16";
            label16.TabIndex = 223;
            //
            // TextBoxPathToSermonPowerPoints
            //
            TextBoxPathToSermonPowerPoints.Location = new Point(330, 168);
            TextBoxPathToSermonPowerPoints.Size = new Size(520, 28);
            TextBoxPathToSermonPowerPoints.BackColor = Color.White;
            TextBoxPathToSermonPowerPoints.ForeColor = Color.Black;
            TextBoxPathToSermonPowerPoints.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToSermonPowerPoints.Name = "TextBoxPathToSermonPowerPoints";
            TextBoxPathToSermonPowerPoints.TabIndex = 224;
            //
            // label19
            //
            label19.Location = new Point(20, 208);
            label19.Size = new Size(300, 28);
            label19.AutoEllipsis = true;
            label19.TextAlign = ContentAlignment.MiddleLeft;
            label19.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label19.BackColor = RockTheme.Card;
            label19.ForeColor = RockTheme.Label;
            label19.Text = Strings.Get("ApplicationSettings_label19_Text");
            label19.Name = "label19";
            label19.TabIndex = 225;
            //
            // TextBoxPathToSermonPowerPointSlideBackground
            //
            TextBoxPathToSermonPowerPointSlideBackground.Location = new Point(330, 208);
            TextBoxPathToSermonPowerPointSlideBackground.Size = new Size(520, 28);
            TextBoxPathToSermonPowerPointSlideBackground.BackColor = Color.White;
            TextBoxPathToSermonPowerPointSlideBackground.ForeColor = Color.Black;
            TextBoxPathToSermonPowerPointSlideBackground.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToSermonPowerPointSlideBackground.Name = "TextBoxPathToSermonPowerPointSlideBackground";
            TextBoxPathToSermonPowerPointSlideBackground.TabIndex = 226;
            //
            // label17
            //
            label17.Location = new Point(20, 248);
            label17.Size = new Size(300, 28);
            label17.AutoEllipsis = true;
            label17.TextAlign = ContentAlignment.MiddleLeft;
            label17.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label17.BackColor = RockTheme.Card;
            label17.ForeColor = RockTheme.Label;
            label17.Text = Strings.Get("ApplicationSettings_label17_Text");
            label17.Name = "label17";
            label17.TabIndex = 227;
            //
            // TextBoxPathToAnnouncementsPowerPoints
            //
            TextBoxPathToAnnouncementsPowerPoints.Location = new Point(330, 248);
            TextBoxPathToAnnouncementsPowerPoints.Size = new Size(520, 28);
            TextBoxPathToAnnouncementsPowerPoints.BackColor = Color.White;
            TextBoxPathToAnnouncementsPowerPoints.ForeColor = Color.Black;
            TextBoxPathToAnnouncementsPowerPoints.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToAnnouncementsPowerPoints.Name = "TextBoxPathToAnnouncementsPowerPoints";
            TextBoxPathToAnnouncementsPowerPoints.TabIndex = 228;
            //
            // label18
            //
            label18.Location = new Point(20, 288);
            label18.Size = new Size(300, 28);
            label18.AutoEllipsis = true;
            label18.TextAlign = ContentAlignment.MiddleLeft;
            label18.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label18.BackColor = RockTheme.Card;
            label18.ForeColor = RockTheme.Label;
            label18.Text = Strings.Get("ApplicationSettings_label18_Text");
            label18.Name = "label18";
            label18.TabIndex = 229;
            //
            // TextBoxPathToPrayerRequestsPowerPoints
            //
            TextBoxPathToPrayerRequestsPowerPoints.Location = new Point(330, 288);
            TextBoxPathToPrayerRequestsPowerPoints.Size = new Size(520, 28);
            TextBoxPathToPrayerRequestsPowerPoints.BackColor = Color.White;
            TextBoxPathToPrayerRequestsPowerPoints.ForeColor = Color.Black;
            TextBoxPathToPrayerRequestsPowerPoints.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToPrayerRequestsPowerPoints.Name = "TextBoxPathToPrayerRequestsPowerPoints";
            TextBoxPathToPrayerRequestsPowerPoints.TabIndex = 230;
            //
            // label20
            //
            label20.Location = new Point(20, 328);
            label20.Size = new Size(300, 28);
            label20.AutoEllipsis = true;
            label20.TextAlign = ContentAlignment.MiddleLeft;
            label20.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label20.BackColor = RockTheme.Card;
            label20.ForeColor = RockTheme.Label;
            label20.Text = Strings.Get("ApplicationSettings_label20_Text");
            label20.Name = "label20";
            label20.TabIndex = 231;
            //
            // TextBoxPathToPrayerRequestPowerPointSlideBackground
            //
            TextBoxPathToPrayerRequestPowerPointSlideBackground.Location = new Point(330, 328);
            TextBoxPathToPrayerRequestPowerPointSlideBackground.Size = new Size(520, 28);
            TextBoxPathToPrayerRequestPowerPointSlideBackground.BackColor = Color.White;
            TextBoxPathToPrayerRequestPowerPointSlideBackground.ForeColor = Color.Black;
            TextBoxPathToPrayerRequestPowerPointSlideBackground.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxPathToPrayerRequestPowerPointSlideBackground.Name = "TextBoxPathToPrayerRequestPowerPointSlideBackground";
            TextBoxPathToPrayerRequestPowerPointSlideBackground.TabIndex = 232;
            TabPageKiosk.Controls.Add(PanelKiosk);
            //
            // TabPageKiosk
            //
            TabPageKiosk.AutoScroll = true;
            TabPageKiosk.BackColor = RockTheme.Page;
            TabPageKiosk.Padding = new Padding(8);
            TabPageKiosk.Text = Strings.Get("ApplicationSettings_TabPageKiosk_Text");
            TabPageKiosk.Name = "TabPageKiosk";
            TabPageKiosk.TabIndex = 233;
            PanelKiosk.Controls.Add(label81);
            PanelKiosk.Controls.Add(CheckBoxKioskMode);
            PanelKiosk.Controls.Add(label80);
            PanelKiosk.Controls.Add(ComboBoxVirtualKeyboardSize);
            //
            // PanelKiosk
            //
            PanelKiosk.Dock = DockStyle.Fill;
            PanelKiosk.AutoScroll = true;
            PanelKiosk.BackColor = RockTheme.Page;
            PanelKiosk.Name = "PanelKiosk";
            PanelKiosk.TabIndex = 234;
            //
            // label81
            //
            label81.Location = new Point(16, 16);
            label81.Size = new Size(900, 32);
            label81.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label81.ForeColor = RockTheme.Label;
            label81.Text = Strings.Get("ApplicationSettings_label81_Text");
            label81.Name = "label81";
            label81.TabIndex = 235;
            //
            // CheckBoxKioskMode
            //
            CheckBoxKioskMode.Location = new Point(16, 52);
            CheckBoxKioskMode.Size = new Size(900, 32);
            CheckBoxKioskMode.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxKioskMode.ForeColor = RockTheme.Label;
            CheckBoxKioskMode.Text = "Kiosk mode on this PC";
            CheckBoxKioskMode.Name = "CheckBoxKioskMode";
            CheckBoxKioskMode.TabIndex = 236;
            //
            // label80
            //
            label80.Location = new Point(16, 100);
            label80.Size = new Size(300, 28);
            label80.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label80.ForeColor = RockTheme.Label;
            label80.Text = Strings.Get("ApplicationSettings_label80_Text");
            label80.Name = "label80";
            label80.TabIndex = 237;
            //
            // ComboBoxVirtualKeyboardSize
            //
            ComboBoxVirtualKeyboardSize.Location = new Point(330, 96);
            ComboBoxVirtualKeyboardSize.Size = new Size(300, 28);
            ComboBoxVirtualKeyboardSize.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxVirtualKeyboardSize.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxVirtualKeyboardSize.Name = "ComboBoxVirtualKeyboardSize";
            ComboBoxVirtualKeyboardSize.TabIndex = 238;
            TabPageTools.Controls.Add(PanelTools);
            //
            // TabPageTools
            //
            TabPageTools.AutoScroll = true;
            TabPageTools.BackColor = RockTheme.Page;
            TabPageTools.Padding = new Padding(8);
            TabPageTools.Text = Strings.Get("ApplicationSettings_TabPageTools_Text");
            TabPageTools.Name = "TabPageTools";
            TabPageTools.TabIndex = 239;
            PanelTools.Controls.Add(ButtonGuidedSetup);
            PanelTools.Controls.Add(ButtonWallCalendar);
            PanelTools.Controls.Add(ButtonVoice);
            PanelTools.Controls.Add(ButtonPrinter);
            PanelTools.Controls.Add(ButtonEnterLicense);
            PanelTools.Controls.Add(ButtonImportCsv);
            PanelTools.Controls.Add(ButtonMediaLibrary);
            PanelTools.Controls.Add(groupBox10);
            //
            // PanelTools
            //
            PanelTools.Dock = DockStyle.Fill;
            PanelTools.AutoScroll = true;
            PanelTools.BackColor = RockTheme.Page;
            PanelTools.Name = "PanelTools";
            PanelTools.TabIndex = 240;
            //
            // ButtonGuidedSetup
            //
            ButtonGuidedSetup.Location = new Point(20, 16);
            ButtonGuidedSetup.Size = new Size(260, 40);
            ButtonGuidedSetup.Font = new Font("Segoe UI Semibold", 12F);
            ButtonGuidedSetup.CenterText = true;
            ButtonGuidedSetup.Text = Strings.Get("ApplicationSettings_ButtonGuidedSetup_Text");
            ButtonGuidedSetup.AccessibleName = Strings.Get("ApplicationSettings_ButtonGuidedSetup_Text");
            ButtonGuidedSetup.Name = "ButtonGuidedSetup";
            ButtonGuidedSetup.TabIndex = 241;
            ButtonGuidedSetup.Click += ButtonGuidedSetup_Click;
            //
            // ButtonWallCalendar
            //
            ButtonWallCalendar.Location = new Point(290, 16);
            ButtonWallCalendar.Size = new Size(260, 40);
            ButtonWallCalendar.Font = new Font("Segoe UI Semibold", 12F);
            ButtonWallCalendar.CenterText = true;
            ButtonWallCalendar.Text = Strings.Get("ApplicationSettings_ButtonWallCalendar_Text");
            ButtonWallCalendar.AccessibleName = Strings.Get("ApplicationSettings_ButtonWallCalendar_Text");
            ButtonWallCalendar.Name = "ButtonWallCalendar";
            ButtonWallCalendar.TabIndex = 242;
            ButtonWallCalendar.Click += ButtonWallCalendar_Click;
            //
            // ButtonVoice
            //
            ButtonVoice.Location = new Point(560, 16);
            ButtonVoice.Size = new Size(260, 40);
            ButtonVoice.Font = new Font("Segoe UI Semibold", 12F);
            ButtonVoice.CenterText = true;
            ButtonVoice.Text = Strings.Get("ApplicationSettings_ButtonVoice_Text");
            ButtonVoice.AccessibleName = Strings.Get("ApplicationSettings_ButtonVoice_Text");
            ButtonVoice.Name = "ButtonVoice";
            ButtonVoice.TabIndex = 243;
            ButtonVoice.Click += ButtonVoice_Click;
            //
            // ButtonPrinter
            //
            ButtonPrinter.Location = new Point(20, 68);
            ButtonPrinter.Size = new Size(260, 40);
            ButtonPrinter.Font = new Font("Segoe UI Semibold", 12F);
            ButtonPrinter.CenterText = true;
            ButtonPrinter.Text = Strings.Get("ApplicationSettings_ButtonPrinter_Text");
            ButtonPrinter.AccessibleName = Strings.Get("ApplicationSettings_ButtonPrinter_Text");
            ButtonPrinter.Name = "ButtonPrinter";
            ButtonPrinter.TabIndex = 244;
            ButtonPrinter.Click += ButtonPrinter_Click;
            //
            // ButtonEnterLicense
            //
            ButtonEnterLicense.Location = new Point(290, 68);
            ButtonEnterLicense.Size = new Size(260, 40);
            ButtonEnterLicense.Font = new Font("Segoe UI Semibold", 12F);
            ButtonEnterLicense.CenterText = true;
            ButtonEnterLicense.Text = Strings.Get("ApplicationSettings_ButtonEnterLicense_Text");
            ButtonEnterLicense.AccessibleName = Strings.Get("ApplicationSettings_ButtonEnterLicense_Text");
            ButtonEnterLicense.Name = "ButtonEnterLicense";
            ButtonEnterLicense.TabIndex = 245;
            ButtonEnterLicense.Click += ButtonEnterLicense_Click;
            //
            // ButtonImportCsv
            //
            ButtonImportCsv.Location = new Point(560, 68);
            ButtonImportCsv.Size = new Size(260, 40);
            ButtonImportCsv.Font = new Font("Segoe UI Semibold", 12F);
            ButtonImportCsv.CenterText = true;
            ButtonImportCsv.IsLight = true;
            ButtonImportCsv.ForeColor = RockTheme.Header;
            ButtonImportCsv.UseVisualStyleBackColor = false;
            ButtonImportCsv.Text = Strings.Get("ApplicationSettings_ButtonImportCsv_Text");
            ButtonImportCsv.AccessibleName = Strings.Get("ApplicationSettings_ButtonImportCsv_Text");
            ButtonImportCsv.Name = "ButtonImportCsv";
            ButtonImportCsv.TabIndex = 246;
            ButtonImportCsv.Click += ButtonImportCsv_Click;
            //
            // ButtonMediaLibrary
            //
            ButtonMediaLibrary.Location = new Point(20, 120);
            ButtonMediaLibrary.Size = new Size(260, 40);
            ButtonMediaLibrary.Font = new Font("Segoe UI Semibold", 12F);
            ButtonMediaLibrary.CenterText = true;
            ButtonMediaLibrary.IsLight = true;
            ButtonMediaLibrary.ForeColor = RockTheme.Header;
            ButtonMediaLibrary.UseVisualStyleBackColor = false;
            ButtonMediaLibrary.Text = Strings.Get("ApplicationSettings_ButtonMediaLibrary_Text");
            ButtonMediaLibrary.AccessibleName = Strings.Get("ApplicationSettings_ButtonMediaLibrary_Text");
            ButtonMediaLibrary.Name = "ButtonMediaLibrary";
            ButtonMediaLibrary.TabIndex = 247;
            ButtonMediaLibrary.Click += ButtonMediaLibrary_Click;
            groupBox10.Controls.Add(ButtonNewChurch);
            groupBox10.Controls.Add(ButtonEditChurch);
            groupBox10.Controls.Add(ButtonUseBuiltInChurch);
            groupBox10.Controls.Add(ButtonCreateEmptyDatabase);
            //
            // groupBox10
            //
            groupBox10.BackColor = RockTheme.Card;
            groupBox10.Size = new Size(1016, 160);
            groupBox10.Location = new Point(8, 172);
            groupBox10.Title = Strings.Get("ApplicationSettings_groupBox10_Title");
            groupBox10.Name = "groupBox10";
            groupBox10.TabIndex = 248;
            //
            // ButtonNewChurch
            //
            ButtonNewChurch.Location = new Point(20, 48);
            ButtonNewChurch.Size = new Size(260, 40);
            ButtonNewChurch.Font = new Font("Segoe UI Semibold", 12F);
            ButtonNewChurch.CenterText = true;
            ButtonNewChurch.Text = Strings.Get("ApplicationSettings_ButtonNewChurch_Text");
            ButtonNewChurch.AccessibleName = Strings.Get("ApplicationSettings_ButtonNewChurch_Text");
            ButtonNewChurch.Name = "ButtonNewChurch";
            ButtonNewChurch.TabIndex = 249;
            ButtonNewChurch.Click += ButtonNewChurch_Click;
            //
            // ButtonEditChurch
            //
            ButtonEditChurch.Location = new Point(290, 48);
            ButtonEditChurch.Size = new Size(260, 40);
            ButtonEditChurch.Font = new Font("Segoe UI Semibold", 12F);
            ButtonEditChurch.CenterText = true;
            ButtonEditChurch.Text = Strings.Get("ApplicationSettings_ButtonEditChurch_Text");
            ButtonEditChurch.AccessibleName = Strings.Get("ApplicationSettings_ButtonEditChurch_Text");
            ButtonEditChurch.Name = "ButtonEditChurch";
            ButtonEditChurch.TabIndex = 250;
            ButtonEditChurch.Click += ButtonEditChurch_Click;
            //
            // ButtonUseBuiltInChurch
            //
            ButtonUseBuiltInChurch.Location = new Point(560, 48);
            ButtonUseBuiltInChurch.Size = new Size(260, 40);
            ButtonUseBuiltInChurch.Font = new Font("Segoe UI Semibold", 12F);
            ButtonUseBuiltInChurch.CenterText = true;
            ButtonUseBuiltInChurch.Text = Strings.Get("ApplicationSettings_ButtonUseBuiltInChurch_Text");
            ButtonUseBuiltInChurch.AccessibleName = Strings.Get("ApplicationSettings_ButtonUseBuiltInChurch_Text");
            ButtonUseBuiltInChurch.Name = "ButtonUseBuiltInChurch";
            ButtonUseBuiltInChurch.TabIndex = 251;
            ButtonUseBuiltInChurch.Click += ButtonUseBuiltInChurch_Click;
            //
            // ButtonCreateEmptyDatabase
            //
            ButtonCreateEmptyDatabase.Location = new Point(20, 100);
            ButtonCreateEmptyDatabase.Size = new Size(260, 40);
            ButtonCreateEmptyDatabase.Font = new Font("Segoe UI Semibold", 12F);
            ButtonCreateEmptyDatabase.CenterText = true;
            ButtonCreateEmptyDatabase.Text = Strings.Get("ApplicationSettings_ButtonCreateEmptyDatabase_Text");
            ButtonCreateEmptyDatabase.AccessibleName = Strings.Get("ApplicationSettings_ButtonCreateEmptyDatabase_Text");
            ButtonCreateEmptyDatabase.Name = "ButtonCreateEmptyDatabase";
            ButtonCreateEmptyDatabase.TabIndex = 252;
            ButtonCreateEmptyDatabase.Click += ButtonCreateEmptyDatabase_Click;
            TabPageDiagnostics.Controls.Add(PanelDiagnostics);
            //
            // TabPageDiagnostics
            //
            TabPageDiagnostics.AutoScroll = true;
            TabPageDiagnostics.BackColor = RockTheme.Page;
            TabPageDiagnostics.Padding = new Padding(8);
            TabPageDiagnostics.Text = Strings.Get("ApplicationSettings_TabPageDiagnostics_Text");
            TabPageDiagnostics.Name = "TabPageDiagnostics";
            TabPageDiagnostics.TabIndex = 253;
            PanelDiagnostics.Controls.Add(CardDiagnostics);
            //
            // PanelDiagnostics
            //
            PanelDiagnostics.Dock = DockStyle.Fill;
            PanelDiagnostics.AutoScroll = true;
            PanelDiagnostics.BackColor = RockTheme.Page;
            PanelDiagnostics.Name = "PanelDiagnostics";
            PanelDiagnostics.TabIndex = 254;
            CardDiagnostics.Controls.Add(ToggleCheckForUpdatesAtStartup);
            CardDiagnostics.Controls.Add(ButtonCheckForUpdates);
            CardDiagnostics.Controls.Add(ButtonViewLog);
            CardDiagnostics.Controls.Add(ButtonOpenLogFolder);
            CardDiagnostics.Controls.Add(LabelSendErrorReportsTo);
            CardDiagnostics.Controls.Add(TextBoxSendErrorReportsTo);
            //
            // CardDiagnostics
            //
            CardDiagnostics.BackColor = RockTheme.Card;
            CardDiagnostics.Size = new Size(1016, 288);
            CardDiagnostics.Location = new Point(8, 8);
            CardDiagnostics.Title = Strings.Get("ApplicationSettings_CardDiagnostics_Title");
            CardDiagnostics.Name = "CardDiagnostics";
            CardDiagnostics.TabIndex = 255;
            //
            // ToggleCheckForUpdatesAtStartup
            //
            ToggleCheckForUpdatesAtStartup.Size = new Size(900, 32);
            ToggleCheckForUpdatesAtStartup.ForeColor = RockTheme.Label;
            ToggleCheckForUpdatesAtStartup.Location = new Point(20, 56);
            ToggleCheckForUpdatesAtStartup.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleCheckForUpdatesAtStartup.Text = "Check for updates when LorleVel™ starts";
            ToggleCheckForUpdatesAtStartup.Name = "ToggleCheckForUpdatesAtStartup";
            ToggleCheckForUpdatesAtStartup.TabIndex = 256;
            //
            // ButtonCheckForUpdates
            //
            ButtonCheckForUpdates.Font = new Font("Segoe UI Semibold", 12F);
            ButtonCheckForUpdates.CenterText = true;
            ButtonCheckForUpdates.IsLight = true;
            ButtonCheckForUpdates.ForeColor = RockTheme.Header;
            ButtonCheckForUpdates.UseVisualStyleBackColor = false;
            ButtonCheckForUpdates.Location = new Point(20, 120);
            ButtonCheckForUpdates.Size = new Size(240, 40);
            ButtonCheckForUpdates.Text = Strings.Get("ApplicationSettings_ButtonCheckForUpdates_Text");
            ButtonCheckForUpdates.AccessibleName = Strings.Get("ApplicationSettings_ButtonCheckForUpdates_Text");
            ButtonCheckForUpdates.Name = "ButtonCheckForUpdates";
            ButtonCheckForUpdates.TabIndex = 257;
            ButtonCheckForUpdates.Click += ButtonCheckForUpdates_Click;
            //
            // ButtonViewLog
            //
            ButtonViewLog.Font = new Font("Segoe UI Semibold", 12F);
            ButtonViewLog.CenterText = true;
            ButtonViewLog.IsLight = true;
            ButtonViewLog.ForeColor = RockTheme.Header;
            ButtonViewLog.UseVisualStyleBackColor = false;
            ButtonViewLog.Location = new Point(270, 120);
            ButtonViewLog.Size = new Size(250, 40);
            ButtonViewLog.Text = Strings.Get("ApplicationSettings_ButtonViewLog_Text");
            ButtonViewLog.AccessibleName = Strings.Get("ApplicationSettings_ButtonViewLog_Text");
            ButtonViewLog.Name = "ButtonViewLog";
            ButtonViewLog.TabIndex = 258;
            ButtonViewLog.Click += ButtonViewLog_Click;
            //
            // ButtonOpenLogFolder
            //
            ButtonOpenLogFolder.Size = new Size(260, 40);
            ButtonOpenLogFolder.Font = new Font("Segoe UI Semibold", 12F);
            ButtonOpenLogFolder.CenterText = true;
            ButtonOpenLogFolder.IsLight = true;
            ButtonOpenLogFolder.ForeColor = RockTheme.Header;
            ButtonOpenLogFolder.UseVisualStyleBackColor = false;
            ButtonOpenLogFolder.Location = new Point(20, 180);
            ButtonOpenLogFolder.Text = Strings.Get("ApplicationSettings_ButtonOpenLogFolder_Text");
            ButtonOpenLogFolder.AccessibleName = Strings.Get("ApplicationSettings_ButtonOpenLogFolder_Text");
            ButtonOpenLogFolder.Name = "ButtonOpenLogFolder";
            ButtonOpenLogFolder.TabIndex = 259;
            ButtonOpenLogFolder.Click += ButtonOpenLogFolder_Click;
            //
            // LabelSendErrorReportsTo
            //
            LabelSendErrorReportsTo.Size = new Size(300, 28);
            LabelSendErrorReportsTo.AutoEllipsis = true;
            LabelSendErrorReportsTo.TextAlign = ContentAlignment.MiddleLeft;
            LabelSendErrorReportsTo.Location = new Point(20, 240);
            LabelSendErrorReportsTo.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelSendErrorReportsTo.BackColor = RockTheme.Card;
            LabelSendErrorReportsTo.ForeColor = RockTheme.Label;
            LabelSendErrorReportsTo.Text = Strings.Get("ApplicationSettings_LabelSendErrorReportsTo_Text");
            LabelSendErrorReportsTo.Name = "LabelSendErrorReportsTo";
            LabelSendErrorReportsTo.TabIndex = 260;
            //
            // TextBoxSendErrorReportsTo
            //
            TextBoxSendErrorReportsTo.Size = new Size(520, 28);
            TextBoxSendErrorReportsTo.BackColor = Color.White;
            TextBoxSendErrorReportsTo.ForeColor = Color.Black;
            TextBoxSendErrorReportsTo.Location = new Point(330, 240);
            TextBoxSendErrorReportsTo.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxSendErrorReportsTo.Name = "TextBoxSendErrorReportsTo";
            TextBoxSendErrorReportsTo.TabIndex = 261;
            TabPageClerkDocuments.Controls.Add(ClerkDocumentsSettings);
            //
            // TabPageClerkDocuments
            //
            TabPageClerkDocuments.AutoScroll = true;
            TabPageClerkDocuments.BackColor = RockTheme.Page;
            TabPageClerkDocuments.Padding = new Padding(8);
            TabPageClerkDocuments.Text = Strings.Get("ApplicationSettings_TabPageClerkDocuments_Text");
            TabPageClerkDocuments.Name = "TabPageClerkDocuments";
            TabPageClerkDocuments.TabIndex = 262;
            //
            // ClerkDocumentsSettings
            //
            ClerkDocumentsSettings.Dock = DockStyle.Fill;
            ClerkDocumentsSettings.Name = "ClerkDocumentsSettings";
            ClerkDocumentsSettings.TabIndex = 263;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Controls.Add(LabelLanguage);
            RockHeaderBar.Controls.Add(ComboBoxUiLanguage);
            //
            // RockHeaderBar
            //
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Size = new Size(1064, 72);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.TabIndex = 264;
            //
            // LabelBrand
            //
            LabelBrand.Location = new Point(20, 20);
            LabelBrand.Size = new Size(200, 32);
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = Color.White;
            LabelBrand.Text = Strings.Get("ApplicationSettings_LabelBrand_Text");
            LabelBrand.Name = "LabelBrand";
            LabelBrand.TabIndex = 265;
            //
            // LabelPageTitle
            //
            LabelPageTitle.Location = new Point(230, 20);
            LabelPageTitle.Size = new Size(400, 32);
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F);
            LabelPageTitle.ForeColor = Color.White;
            LabelPageTitle.Text = Strings.Get("ApplicationSettings_LabelPageTitle_Text");
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.TabIndex = 266;
            //
            // LabelLanguage
            //
            LabelLanguage.Location = new Point(640, 24);
            LabelLanguage.Size = new Size(140, 28);
            LabelLanguage.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelLanguage.ForeColor = Color.White;
            LabelLanguage.TextAlign = ContentAlignment.MiddleRight;
            LabelLanguage.Text = Strings.Get("ApplicationSettings_LabelLanguage_Text");
            LabelLanguage.Name = "LabelLanguage";
            LabelLanguage.TabIndex = 267;
            //
            // ComboBoxUiLanguage
            //
            ComboBoxUiLanguage.Location = new Point(790, 22);
            ComboBoxUiLanguage.Size = new Size(240, 28);
            ComboBoxUiLanguage.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxUiLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxUiLanguage.Name = "ComboBoxUiLanguage";
            ComboBoxUiLanguage.TabIndex = 268;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonLoadSettings);
            RockBottomBar.Controls.Add(ButtonLoadFromFile);
            RockBottomBar.Controls.Add(ButtonSaveToFile);
            RockBottomBar.Controls.Add(ButtonSaveSettings);
            RockBottomBar.Controls.Add(ButtonClose);
            //
            // RockBottomBar
            //
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Size = new Size(1064, 72);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.TabIndex = 269;
            //
            // ButtonModuleHelp
            //
            ButtonModuleHelp.Location = new Point(12, 16);
            ButtonModuleHelp.Size = new Size(164, 40);
            ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 12F);
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.IsLight = true;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Text = Strings.Get("ApplicationSettings_ButtonModuleHelp_Text");
            ButtonModuleHelp.AccessibleName = Strings.Get("ApplicationSettings_ButtonModuleHelp_Text");
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.TabIndex = 270;
            ButtonModuleHelp.Click += ButtonModuleHelp_Click;
            //
            // ButtonLoadSettings
            //
            ButtonLoadSettings.Location = new Point(184, 16);
            ButtonLoadSettings.Size = new Size(164, 40);
            ButtonLoadSettings.Font = new Font("Segoe UI Semibold", 12F);
            ButtonLoadSettings.CenterText = true;
            ButtonLoadSettings.IsLight = true;
            ButtonLoadSettings.UseVisualStyleBackColor = false;
            ButtonLoadSettings.Text = Strings.Get("ApplicationSettings_ButtonLoadSettings_Text");
            ButtonLoadSettings.AccessibleName = Strings.Get("ApplicationSettings_ButtonLoadSettings_Text");
            ButtonLoadSettings.Name = "ButtonLoadSettings";
            ButtonLoadSettings.TabIndex = 271;
            ButtonLoadSettings.Click += ButtonLoadSettings_Click;
            //
            // ButtonLoadFromFile
            //
            ButtonLoadFromFile.Location = new Point(356, 16);
            ButtonLoadFromFile.Size = new Size(164, 40);
            ButtonLoadFromFile.Font = new Font("Segoe UI Semibold", 12F);
            ButtonLoadFromFile.CenterText = true;
            ButtonLoadFromFile.IsLight = true;
            ButtonLoadFromFile.UseVisualStyleBackColor = false;
            ButtonLoadFromFile.Text = Strings.Get("ApplicationSettings_ButtonLoadFromFile_Text");
            ButtonLoadFromFile.AccessibleName = Strings.Get("ApplicationSettings_ButtonLoadFromFile_Text");
            ButtonLoadFromFile.Name = "ButtonLoadFromFile";
            ButtonLoadFromFile.TabIndex = 272;
            ButtonLoadFromFile.Click += ButtonLoadFromFile_Click;
            //
            // ButtonSaveToFile
            //
            ButtonSaveToFile.Location = new Point(528, 16);
            ButtonSaveToFile.Size = new Size(164, 40);
            ButtonSaveToFile.Font = new Font("Segoe UI Semibold", 12F);
            ButtonSaveToFile.CenterText = true;
            ButtonSaveToFile.IsLight = true;
            ButtonSaveToFile.UseVisualStyleBackColor = false;
            ButtonSaveToFile.Text = Strings.Get("ApplicationSettings_ButtonSaveToFile_Text");
            ButtonSaveToFile.AccessibleName = Strings.Get("ApplicationSettings_ButtonSaveToFile_Text");
            ButtonSaveToFile.Name = "ButtonSaveToFile";
            ButtonSaveToFile.TabIndex = 273;
            ButtonSaveToFile.Click += ButtonSaveToFile_Click;
            //
            // ButtonSaveSettings
            //
            ButtonSaveSettings.Location = new Point(700, 16);
            ButtonSaveSettings.Size = new Size(164, 40);
            ButtonSaveSettings.Font = new Font("Segoe UI Semibold", 12F);
            ButtonSaveSettings.CenterText = true;
            ButtonSaveSettings.IsLight = false;
            ButtonSaveSettings.UseVisualStyleBackColor = false;
            ButtonSaveSettings.Text = Strings.Get("ApplicationSettings_ButtonSaveSettings_Text");
            ButtonSaveSettings.AccessibleName = Strings.Get("ApplicationSettings_ButtonSaveSettings_Text");
            ButtonSaveSettings.Name = "ButtonSaveSettings";
            ButtonSaveSettings.TabIndex = 274;
            ButtonSaveSettings.Click += ButtonSaveSettings_Click;
            //
            // ButtonClose
            //
            ButtonClose.Location = new Point(872, 16);
            ButtonClose.Size = new Size(164, 40);
            ButtonClose.Font = new Font("Segoe UI Semibold", 12F);
            ButtonClose.CenterText = true;
            ButtonClose.IsLight = true;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Text = Strings.Get("ApplicationSettings_ButtonClose_Text");
            ButtonClose.AccessibleName = Strings.Get("ApplicationSettings_ButtonClose_Text");
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Click += (_, _) => Close();
            ButtonClose.TabIndex = 275;
            //
            // FormApplicationSettings
            //
            AutoScaleMode = AutoScaleMode.None;
            BackColor = RockTheme.Page;
            ClientSize = new Size(1064, 900);
            Controls.Add(PanelBody);
            Controls.Add(RockHeaderBar);
            Controls.Add(RockBottomBar);
            Name = "FormApplicationSettings";
            Text = Strings.Get("ApplicationSettings_Form_Text");
            ToolTipSettings = new ToolTip(components);
            RockBottomBar.ResumeLayout(false);
            RockHeaderBar.ResumeLayout(false);
            TabPageClerkDocuments.ResumeLayout(false);
            CardDiagnostics.ResumeLayout(false);
            PanelDiagnostics.ResumeLayout(false);
            TabPageDiagnostics.ResumeLayout(false);
            groupBox10.ResumeLayout(false);
            PanelTools.ResumeLayout(false);
            TabPageTools.ResumeLayout(false);
            PanelKiosk.ResumeLayout(false);
            TabPageKiosk.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            GroupBoxLivePrograms.ResumeLayout(false);
            PanelFiles.ResumeLayout(false);
            TabPageFiles.ResumeLayout(false);
            GroupBoxVimeo.ResumeLayout(false);
            TabPageVimeo.ResumeLayout(false);
            GroupBoxFacebook.ResumeLayout(false);
            TabPageFacebook.ResumeLayout(false);
            GroupBoxYouTube.ResumeLayout(false);
            TabPageYouTube.ResumeLayout(false);
            groupBox5.ResumeLayout(false);
            TabPageMuxCom.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            PanelStream.ResumeLayout(false);
            TabPageStream.ResumeLayout(false);
            GroupBoxStripeGiving.ResumeLayout(false);
            TabPageOfferingSettings.ResumeLayout(false);
            GroupBoxGrokAmountOcr.ResumeLayout(false);
            GroupBoxXai.ResumeLayout(false);
            TabPageOffering.ResumeLayout(false);
            GroupBoxGoogleCalendar.ResumeLayout(false);
            TabPageGoogle.ResumeLayout(false);
            GroupBoxNotifications.ResumeLayout(false);
            TabPageNotifications.ResumeLayout(false);
            GroupBoxBrevo.ResumeLayout(false);
            TabPageBrevo.ResumeLayout(false);
            GroupBoxTwilio.ResumeLayout(false);
            TabPageTwilio.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            TabPageMail.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            TabPageWordPress.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            TabPageDatabase.ResumeLayout(false);
            TabsAccounts.ResumeLayout(false);
            TabPageAccounts.ResumeLayout(false);
            GrouBoxMinistryInformation.ResumeLayout(false);
            TabPageChurch.ResumeLayout(false);
            TabsSettings.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds the Live Stream Mailbox card under the company information card.
        /// </summary>
        private void AddLiveStreamMailboxCard()
        {
            System.Drawing.Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            GroupBoxLiveStreamMailbox = new RockCardPanel
            {
                Name = "GroupBoxLiveStreamMailbox", BackColor = RockTheme.Card,
                Location = new Point(8, groupBox3.Bottom + 12), Size = new Size(1016, 200),
                Title = Strings.Get("ApplicationSettings_GroupBoxLiveStreamMailbox_Title")
            };
            LabelLiveStreamPptMailbox = NewLiveStreamMailboxLabel("LabelLiveStreamPptMailbox", new Point(20, 56), 470, inputFont);
            LabelLiveStreamPptMailbox.Text = Strings.Get("ApplicationSettings_LabelLiveStreamPptMailbox_Text");
            TextBoxLiveStreamPptMailbox = new TextBox
            {
                Name = "TextBoxLiveStreamPptMailbox", BackColor = Color.White, ForeColor = Color.Black,
                Font = inputFont, Location = new Point(20, 80), Size = new Size(470, 28)
            };
            LabelLiveStreamPptMailboxPassword = NewLiveStreamMailboxLabel("LabelLiveStreamPptMailboxPassword", new Point(510, 56), 490, inputFont);
            LabelLiveStreamPptMailboxPassword.Text = Strings.Get("ApplicationSettings_LabelLiveStreamPptMailboxPassword_Text");
            TextBoxLiveStreamPptMailboxPassword = new TextBox
            {
                Name = "TextBoxLiveStreamPptMailboxPassword", BackColor = Color.White, ForeColor = Color.Black,
                Font = inputFont, Location = new Point(510, 80), Size = new Size(430, 28),
                PasswordChar = '●', UseSystemPasswordChar = true
            };
            ButtonShowLiveStreamPptMailboxPassword = new RockPillButton
            {
                Name = "ButtonShowLiveStreamPptMailboxPassword",
                AccessibleName = Strings.Get("ApplicationSettings_ButtonShowLiveStreamPptMailboxPassword_AccessibleName"),
                CenterText = true, FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = RockTheme.Header, IsLight = true, Location = new Point(950, 80), Size = new Size(44, 28),
                TabStop = false, Tag = "TextBoxLiveStreamPptMailboxPassword", Text = string.Empty, UseVisualStyleBackColor = false
            };
            LabelLiveStreamPptMailboxHelp = NewLiveStreamMailboxLabel("LabelLiveStreamPptMailboxHelp", new Point(20, 120), 976, inputFont);
            LabelLiveStreamPptMailboxHelp.Size = new Size(976, 64);
            LabelLiveStreamPptMailboxHelp.Text = Strings.Get("ApplicationSettings_LabelLiveStreamPptMailboxHelp_Text");
            GroupBoxLiveStreamMailbox.Controls.Add(LabelLiveStreamPptMailbox);
            GroupBoxLiveStreamMailbox.Controls.Add(TextBoxLiveStreamPptMailbox);
            GroupBoxLiveStreamMailbox.Controls.Add(LabelLiveStreamPptMailboxPassword);
            GroupBoxLiveStreamMailbox.Controls.Add(TextBoxLiveStreamPptMailboxPassword);
            GroupBoxLiveStreamMailbox.Controls.Add(ButtonShowLiveStreamPptMailboxPassword);
            GroupBoxLiveStreamMailbox.Controls.Add(LabelLiveStreamPptMailboxHelp);
            PanelFiles.Controls.Add(GroupBoxLiveStreamMailbox);
            LorleVelToolTips.Set(GroupBoxLiveStreamMailbox, "ApplicationSettings_GroupBoxLiveStreamMailbox_ToolTip");
            LorleVelToolTips.Set(LabelLiveStreamPptMailbox, "ApplicationSettings_LabelLiveStreamPptMailbox_ToolTip");
            LorleVelToolTips.Set(TextBoxLiveStreamPptMailbox, "ApplicationSettings_TextBoxLiveStreamPptMailbox_ToolTip");
            LorleVelToolTips.Set(LabelLiveStreamPptMailboxPassword, "ApplicationSettings_LabelLiveStreamPptMailboxPassword_ToolTip");
            LorleVelToolTips.Set(TextBoxLiveStreamPptMailboxPassword, "ApplicationSettings_TextBoxLiveStreamPptMailboxPassword_ToolTip");
            LorleVelToolTips.Set(LabelLiveStreamPptMailboxHelp, "ApplicationSettings_LabelLiveStreamPptMailboxHelp_ToolTip");
            ButtonShowLiveStreamPptMailboxPassword.Click += ButtonShowSecret_Click;
            SecretEye.Bind(this, new Button[] { ButtonShowLiveStreamPptMailboxPassword });
        }

        /// <summary>
        /// Builds one of the Live Stream Mailbox labels, which all share the same plain look.
        /// </summary>
        static Label NewLiveStreamMailboxLabel(string name, Point location, int width, Font font)
        {
            return new Label
            {
                Name = name, AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card,
                ForeColor = RockTheme.Label, Font = font, Location = location, Size = new Size(width, 24)
            };
        }

        /// <summary>
        /// Shows the saved Live Stream Mailbox address and its saved E-mail Service app password.
        /// </summary>
        void ShowLiveStreamMailbox()
        {
            if (TextBoxLiveStreamPptMailbox == null || TextBoxLiveStreamPptMailboxPassword == null
                || LabelLiveStreamPptMailboxPassword == null) { return; }
            TextBoxLiveStreamPptMailbox.Text = UserSettings?.LiveStreamPptMailbox ?? string.Empty;
            string churchMailbox = ChurchTenantService.Instance.MinistrySmtpUser;
            // Blank settings quietly mean the church mailbox, so the box can tell who is in effect.
            TextBoxLiveStreamPptMailbox.PlaceholderText = string.IsNullOrWhiteSpace(churchMailbox)
                ? Strings.Get("ApplicationSettings_LiveStreamPptMailboxNoFallback_Placeholder")
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("ApplicationSettings_LiveStreamPptMailboxFallback_Placeholder"), churchMailbox);
            _revealedSecrets.Remove(TextBoxLiveStreamPptMailboxPassword);
            TextBoxLiveStreamPptMailboxPassword.Text = string.Empty;
            bool hasPassword = !string.IsNullOrEmpty(UserSettings?.LiveStreamPptMailboxPassword);
            LabelLiveStreamPptMailboxPassword.Text = Strings.Get(hasPassword
                ? "ApplicationSettings_LiveStreamPptMailboxPasswordSaved_Text"
                : "ApplicationSettings_LabelLiveStreamPptMailboxPassword_Text");
        }

        /// <summary>
        /// Reads the Live Stream Mailbox fields back into the settings. A blank mailbox means
        /// the church mailbox and a blank password means that the password is kept as is.
        /// </summary>
        void ReadLiveStreamMailboxIntoSettings()
        {
            if (UserSettings == null || TextBoxLiveStreamPptMailbox == null
                || TextBoxLiveStreamPptMailboxPassword == null) { return; }
            UserSettings.LiveStreamPptMailbox = TextBoxLiveStreamPptMailbox.Text.Trim();
            string password = EditedSecretText(TextBoxLiveStreamPptMailboxPassword);
            if (!string.IsNullOrEmpty(password))
            {
                UserSettings.LiveStreamPptMailboxPassword = password;
                SimpleFileLogger.LogInfo("App Settings: a new Live Stream PowerPoints mailbox password was typed for "
                    + MailboxForLog(UserSettings.LiveStreamPptMailbox) + ".");
            }
        }

        /// <summary>
        /// Names the saved Live Stream PowerPoints mailbox for the log, leaving the password out.
        /// </summary>
        static string MailboxForLog(string address)
        {
            return string.IsNullOrWhiteSpace(address) ? "(blank address: church mailbox)" : address.Trim();
        }

        /// <summary>
        /// Adds the Outreach network accounts screen: the share toggle, the network code box
        /// with its Test and Send now buttons, the Apply button, and a status line.
        /// </summary>
        private void AddOutreachNetworkCard()
        {
            if (!OperatingSystem.IsWindows()) { return; }
            System.Drawing.Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            TabPageOutreachNetwork = new TabPage
            {
                Name = "TabPageOutreachNetwork", AutoScroll = true, BackColor = RockTheme.Page,
                Text = NetworkText.Get("TabTitle")
            };
            int panelTop = 24;

            CardOutreachNetwork = new RockCardPanel
            {
                Name = "CardOutreachNetwork", BackColor = RockTheme.Card,
                Location = new Point(24, panelTop), Size = new Size(980, 336),
                Title = NetworkText.Get("CardTitle")
            };
            ToggleShareCoverage = new RockToggle
            {
                Name = "ToggleShareCoverage", AutoSize = false, BackColor = RockTheme.Card,
                ForeColor = RockTheme.Label, Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(24, 56), Size = new Size(920, 48),
                Text = NetworkText.Get("Toggle")
            };
            LabelNetworkJoinCode = new Label
            {
                Name = "LabelNetworkJoinCode", AutoSize = false, Location = new Point(24, 120), Size = new Size(220, 32),
                Font = inputFont, ForeColor = RockTheme.Label, BackColor = RockTheme.Card,
                TextAlign = ContentAlignment.MiddleLeft, Text = NetworkText.Get("JoinLabel")
            };
            TextBoxNetworkJoinCode = new TextBox
            {
                Name = "TextBoxNetworkJoinCode", Location = new Point(250, 120), Size = new Size(260, 32),
                Font = inputFont, MaxLength = 32, CharacterCasing = CharacterCasing.Upper,
                PlaceholderText = "SWN-XXXX-XXXX-XXXX"
            };
            ButtonTestNetwork = new RockPillButton
            {
                Name = "ButtonTestNetwork", Text = NetworkText.Get("Test"),
                CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(524, 112, 260, 48)
            };
            ButtonSendCoverageNow = new RockPillButton
            {
                Name = "ButtonSendCoverageNow", Text = NetworkText.Get("SendNow"),
                CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(24, 172, 260, 48)
            };
            ButtonApplyJoinCode = new RockPillButton
            {
                Name = "ButtonApplyJoinCode", Text = NetworkText.Get("Apply"),
                CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(24, 268, 260, 48)
            };
            LabelNetworkStatus = new Label
            {
                Name = "LabelNetworkStatus", AutoSize = false, Location = new Point(300, 172), Size = new Size(650, 80),
                Font = inputFont, ForeColor = RockTheme.Label, BackColor = RockTheme.Card
            };
            CardOutreachNetwork.Controls.Add(ToggleShareCoverage);
            CardOutreachNetwork.Controls.Add(LabelNetworkJoinCode);
            CardOutreachNetwork.Controls.Add(TextBoxNetworkJoinCode);
            CardOutreachNetwork.Controls.Add(ButtonTestNetwork);
            CardOutreachNetwork.Controls.Add(ButtonSendCoverageNow);
            CardOutreachNetwork.Controls.Add(ButtonApplyJoinCode);
            CardOutreachNetwork.Controls.Add(LabelNetworkStatus);
            TabPageOutreachNetwork.Controls.Add(CardOutreachNetwork);
            TabsAccounts.Controls.Add(TabPageOutreachNetwork);
            LorleVelToolTips.SetWords(CardOutreachNetwork, NetworkText.Get("CardTip"));
            LorleVelToolTips.SetWords(ToggleShareCoverage, NetworkText.Get("ToggleTip"));
            LorleVelToolTips.SetWords(LabelNetworkJoinCode, NetworkText.Get("JoinTip"));
            LorleVelToolTips.SetWords(TextBoxNetworkJoinCode, NetworkText.Get("JoinTip"));
            LorleVelToolTips.SetWords(ButtonTestNetwork, NetworkText.Get("TestTip"));
            LorleVelToolTips.SetWords(ButtonSendCoverageNow, NetworkText.Get("SendNowTip"));
            LorleVelToolTips.SetWords(ButtonApplyJoinCode, NetworkText.Get("ApplyTip"));
            LorleVelToolTips.SetWords(LabelNetworkStatus, NetworkText.Get("StatusTip"));
            _networkLoading = true;
            ToggleShareCoverage.Checked = CanvassNetwork.Enabled;
            _networkLoading = false;
            ShowNetworkStatus(string.Empty);
            ToggleShareCoverage.CheckedChanged += (_, _) =>
            {
                if (_networkLoading) { return; }
                if (!CanvassNetwork.SetEnabled(ToggleShareCoverage.Checked))
                {
                    ShowNetworkStatus(NetworkText.Get("CouldNotSave"));
                    return;
                }
                ShowNetworkStatus(string.Empty);
            };
            ButtonTestNetwork.Click += async (_, _) =>
                await RunNetworkAsync(() => CanvassNetwork.TestAsync(TextBoxNetworkJoinCode.Text), clearCode: true);
            ButtonSendCoverageNow.Click += async (_, _) =>
                await RunNetworkAsync(CanvassNetwork.SendAllNowAsync);
            ButtonApplyJoinCode.Click += (_, _) => OpenJoinCodeApplication();
        }

        /// <summary>
        /// Shows the form used to apply for a join code, filled with the church details
        /// taken from the form.
        /// </summary>
        private void OpenJoinCodeApplication()
        {
            try
            {
                CanvassNetwork.JoinRequest details = new()
                {
                    Church = TextBoxMinistryName.Text, City = TextBoxMinistryCity.Text,
                    State = ComboBoxMinistryStateProvince.Text, Phone = TextBoxMinistryPhone.Text,
                    Email = TextBoxMinistryEmail.Text, Website = TextBoxMinistryWebsite.Text
                };
                using FormNetworkJoinRequest form = new(details);
                if (OwnedDialog.ShowDialogInFront(this, form) == DialogResult.OK)
                {
                    ShowNetworkStatus(NetworkText.Get("ApplySent"));
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("Outreach network join code application form did not open.", error);
                ShowNetworkStatus(NetworkText.Get("CouldNotReach"));
            }
        }

        /// <summary>
        /// Runs a network action with the buttons turned off, then shows its outcome.
        /// </summary>
        private async Task RunNetworkAsync(Func<Task<CanvassNetwork.Outcome>> work, bool clearCode = false)
        {
            if (ButtonTestNetwork == null || ButtonSendCoverageNow == null) { return; }
            ButtonTestNetwork.Enabled = false;
            ButtonSendCoverageNow.Enabled = false;
            ShowNetworkStatus(NetworkText.Get("Working"));
            try
            {
                CanvassNetwork.Outcome outcome = await work();
                if (clearCode && outcome.Ok && TextBoxNetworkJoinCode != null) { TextBoxNetworkJoinCode.Text = string.Empty; }
                ShowNetworkStatus(outcome.Message);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("Outreach network button did not finish.", error);
                ShowNetworkStatus(NetworkText.Get("CouldNotReach"));
            }
            finally
            {
                if (!IsDisposed)
                {
                    ButtonTestNetwork.Enabled = true;
                    ButtonSendCoverageNow.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Shows the join state and the result of the last network action.
        /// </summary>
        private void ShowNetworkStatus(string lastResult)
        {
            if (LabelNetworkStatus == null || IsDisposed) { return; }
            string standing = CanvassNetwork.Joined
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, NetworkText.Get("StatusJoined"), CanvassNetwork.ChurchName, CanvassNetwork.QueuedCount)
                : NetworkText.Get("StatusNotJoined");
            LabelNetworkStatus.Text = lastResult.Length > 0 ? lastResult + Environment.NewLine + standing : standing;
        }

        /// <summary>
        /// Adds the Phone photos & tiles card under the Kiosk card, with the port spinner, the firewall
        /// button, and a live status line underneath.
        /// </summary>
        private void AddPhonePhotosCard()
        {
            System.Drawing.Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            int cardTop = 16;
            foreach (Control existing in PanelKiosk.Controls) { cardTop = Math.Max(cardTop, existing.Bottom + 20); }
            RockCardPanel card = new()
            {
                Name = "GroupBoxPhonePhotos", BackColor = RockTheme.Card, Location = new Point(8, cardTop),
                Size = new Size(990, 260), Title = Strings.Get("ApplicationSettings_GroupBoxPhonePhotos_Title")
            };

            Label portLabel = NewCameraLabel("LabelPhonePagePort", new Point(20, 66), 300, inputFont);
            portLabel.Text = Strings.Get("ApplicationSettings_LabelPhonePagePort_Text");
            NumericPhonePagePort = new NumericUpDown
            {
                Name = "NumericPhonePagePort", Font = inputFont, Minimum = 1024, Maximum = 65530, Value = 48231,
                Location = new Point(330, 62), Size = new Size(140, 30)
            };
            RockPillButton firewallButton = new()
            {
                Name = "ButtonAllowPhonesFirewall", CenterText = true, Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = RockTheme.Header,
                IsLight = true, Location = new Point(490, 58), Size = new Size(380, 40),
                Text = Strings.Get("ApplicationSettings_ButtonAllowPhonesFirewall_Text"), UseVisualStyleBackColor = false
            };
            firewallButton.Click += ButtonAllowPhonesFirewall_Click;

            LabelPhonePhotosStatus = NewCameraLabel("LabelPhonePhotosStatus", new Point(20, 112), 950, inputFont);
            LabelPhonePhotosStatus.Size = new Size(950, 52);
            Label helpLabel = NewCameraLabel("LabelPhonePhotosHelp", new Point(20, 168), 950, inputFont);
            helpLabel.Size = new Size(950, 76);
            helpLabel.ForeColor = System.Drawing.Color.DimGray;
            helpLabel.Text = Strings.Get("ApplicationSettings_LabelPhonePhotosHelp_Text");

            card.Controls.Add(portLabel);
            card.Controls.Add(NumericPhonePagePort);
            card.Controls.Add(firewallButton);
            card.Controls.Add(LabelPhonePhotosStatus);
            card.Controls.Add(helpLabel);
            PanelKiosk.Controls.Add(card);
            LorleVelToolTips.Set(card, "ApplicationSettings_GroupBoxPhonePhotos_ToolTip");
            LorleVelToolTips.Set(portLabel, "ApplicationSettings_LabelPhonePagePort_ToolTip");
            LorleVelToolTips.Set(NumericPhonePagePort, "ApplicationSettings_NumericPhonePagePort_ToolTip");
            LorleVelToolTips.Set(firewallButton, "ApplicationSettings_ButtonAllowPhonesFirewall_ToolTip");
            LorleVelToolTips.Set(LabelPhonePhotosStatus, "ApplicationSettings_LabelPhonePhotosStatus_ToolTip");
            LorleVelToolTips.Set(helpLabel, "ApplicationSettings_LabelPhonePhotosHelp_ToolTip");
        }

        /// <summary>
        /// Shows the saved port, made whole by MediaPhoneRules, beside the address already known.
        /// </summary>
        private void ShowPhonePhotos()
        {
            if (NumericPhonePagePort == null || LabelPhonePhotosStatus == null) { return; }
            int port = MediaPhoneRules.FirstPort(UserSettings?.PhonePagePort ?? 48231);
            NumericPhonePagePort.Value = Math.Clamp(port, (int)NumericPhonePagePort.Minimum, (int)NumericPhonePagePort.Maximum);
            LabelPhonePhotosStatus.ForeColor = RockTheme.Label;
            LabelPhonePhotosStatus.Text = NetworkLine();
        }

        /// <summary>
        /// Keeps the spinner's number in the saved field; the form's Save carries it to disk.
        /// </summary>
        private void ReadPhonePhotosIntoSettings()
        {
            if (UserSettings != null && NumericPhonePagePort != null)
                UserSettings.PhonePagePort = MediaPhoneRules.FirstPort((int)NumericPhonePagePort.Value);
        }

        /// <summary>
        /// Says which Wi-Fi or Ethernet address the link will reach, or that there is none at all.
        /// </summary>
        private static string NetworkLine()
        {
            System.Net.IPAddress address = MediaPhoneRules.ChooseLanAddress();
            return address == null
                ? Strings.Get("PhonePhoto_NoNetwork")
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("PhonePhoto_ThisComputerNetwork"), MediaPhoneRules.NetworkHint(address));
        }

        /// <summary>
        /// Adds the firewall rule for the phone page port, then repeats the network line.
        /// </summary>
        private void ButtonAllowPhonesFirewall_Click(object sender, EventArgs e)
        {
            if (NumericPhonePagePort == null || LabelPhonePhotosStatus == null) { return; }
            int port = MediaPhoneRules.FirstPort((int)NumericPhonePagePort.Value);
            bool ok = PhonePageFirewall.EnsureRule(port, true);
            LabelPhonePhotosStatus.ForeColor = ok ? RockTheme.Label : RockTheme.Danger;
            LabelPhonePhotosStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get(ok ? "ApplicationSettings_PhoneFirewallAdded_Text" : "ApplicationSettings_PhoneFirewallNotAdded_Text"),
                MediaPhoneRules.FirewallPorts(port)) + " " + NetworkLine();
        }
    }
}
