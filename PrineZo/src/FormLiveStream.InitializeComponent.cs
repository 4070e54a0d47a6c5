/*
 * Builds the two-tab form, suspending layout until every control is configured.
 */
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormLiveStream : Form
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            RockBottomBar = new RockBottomBar();
            ButtonCloseLiveStream = new RockPillButton();
            ButtonLiveStreamHelp = new RockPillButton();
            TabsLiveStream = new TabControl();
            TabLiveStream = new TabPage();
            TabLiveRecap = new TabPage();
            PanelBody = new Panel();
            PanelPresentationMissing = new Panel();
            LabelPresentationMissing = new Label();
            FlowMissingActions = new FlowLayoutPanel();
            ButtonFindOpenLp = new RockPillButton();
            ButtonDownloadPresentation = new RockPillButton();
            ButtonCheckPresentationAgain = new RockPillButton();
            PanelLeft = new Panel();
            PanelPreview = new Panel();
            WebView2LiveStream = new Microsoft.Web.WebView2.WinForms.WebView2();
            PictureBoxChurchLogo = new PictureBox();
            PictureBoxLiveStreamingIndicator = new PictureBox();
            ScriptureListen = new ScriptureListenPanel();
            PanelScriptureObs = new Panel();
            LabelScriptureObsScene = new Label();
            TextScriptureObsScene = new TextBox();
            LabelScriptureObsSource = new Label();
            TextScriptureObsSource = new TextBox();
            FlowScriptureObsButtons = new FlowLayoutPanel();
            ButtonScripturePrevious = new RockPillButton();
            ButtonScriptureNext = new RockPillButton();
            ButtonScriptureHide = new RockPillButton();
            LabelScriptureSlide = new Label();
            LabelScriptureSlideCharacters = new Label();
            NumberScriptureSlideCharacters = new NumericUpDown();
            ComboScriptureLiveTranslation = new ComboBox();
            PanelRight = new Panel();
            LabelLiveStreamSteps = new Label();
            PanelServiceRow = new Panel();
            LabelActiveStreamService = new Label();
            ComboBoxActiveStreamProvider = new ComboBox();
            LabelObsSyncStatusBeside = new Label();
            FlowStreamSteps = new FlowLayoutPanel();
            PanelObsStatusGap = new Panel();
            LabelObsSyncStatus = new Label();
            ButtonOpenOpenLP = new RockPillButton();
            ButtonOpenPowerPoints = new RockPillButton();
            ButtonOpenObsStudio = new RockPillButton();
            ButtonSendStreamSettings = new RockPillButton();
            ButtonStartStreaming = new RockPillButton();
            ButtonMonitorStream = new RockPillButton();
            ButtonWebsiteLiveStream = new RockPillButton();
            ButtonSaveStreamToWebsite = new RockPillButton();
            PanelPresentationChoice = new Panel();
            LabelPresentationSoftware = new Label();
            ComboBoxPresentationSoftware = new ComboBox();
            ButtonProPresenterSetup = new RockPillButton();
            LabelPresentationNote = new Label();
            PanelPauseObsRow = new Panel();
            ButtonPauseObsScenes = new RockPillButton();
            LabelObsScenePaused = new Label();
            LabelObsSceneLastSwitch = new Label();
            LabelObsSceneWarning = new Label();
            ButtonShowNextService = new RockPillButton();
            PanelPauseServiceRow = new Panel();
            ButtonPauseServiceOrder = new RockPillButton();
            LabelServiceOrderPaused = new Label();
            ProgressBarOpenPowerPoints = new ProgressBar();
            TextBoxOpenPowerPoints = new TextBox();
            ButtonStopStreaming = new RockPillButton();
            RecapEditor = new ServiceRecapEditor();
            ToolTipLiveStream = new ToolTip(components);

            RockHeaderBar.SuspendLayout();
            RockBottomBar.SuspendLayout();
            TabsLiveStream.SuspendLayout();
            TabLiveStream.SuspendLayout();
            TabLiveRecap.SuspendLayout();
            PanelBody.SuspendLayout();
            PanelPresentationMissing.SuspendLayout();
            FlowMissingActions.SuspendLayout();
            PanelLeft.SuspendLayout();
            PanelPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)WebView2LiveStream).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxChurchLogo).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxLiveStreamingIndicator).BeginInit();
            PanelScriptureObs.SuspendLayout();
            FlowScriptureObsButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)NumberScriptureSlideCharacters).BeginInit();
            PanelRight.SuspendLayout();
            PanelServiceRow.SuspendLayout();
            FlowStreamSteps.SuspendLayout();
            PanelPresentationChoice.SuspendLayout();
            PanelPauseObsRow.SuspendLayout();
            PanelPauseServiceRow.SuspendLayout();
            SuspendLayout();

            // RockHeaderBar
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1287, 64);
            RockHeaderBar.TabIndex = 0;

            // LabelBrand
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.LiveStream_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            // LabelPageTitle
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(1017, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.LiveStream_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            // RockBottomBar
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonCloseLiveStream);
            RockBottomBar.Controls.Add(ButtonLiveStreamHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 788);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1287, 72);
            RockBottomBar.TabIndex = 2;

            // ButtonCloseLiveStream
            ButtonCloseLiveStream.BackColor = Color.WhiteSmoke;
            ButtonCloseLiveStream.CenterText = true;
            ButtonCloseLiveStream.FlatStyle = FlatStyle.Popup;
            ButtonCloseLiveStream.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonCloseLiveStream.ForeColor = RockTheme.Header;
            ButtonCloseLiveStream.IsLight = true;
            ButtonCloseLiveStream.Location = new Point(1111, 12);
            ButtonCloseLiveStream.Name = "ButtonCloseLiveStream";
            ButtonCloseLiveStream.Size = new Size(160, 48);
            ButtonCloseLiveStream.TabIndex = 235;
            ButtonCloseLiveStream.Text = Strings.LiveStream_ButtonCloseLiveStream_Text;
            ToolTipLiveStream.SetToolTip(ButtonCloseLiveStream, Strings.LiveStream_ButtonCloseLiveStream_ToolTip);
            ButtonCloseLiveStream.UseVisualStyleBackColor = false;
            ButtonCloseLiveStream.Click += ButtonLiveStreamClose_Click;

            // ButtonLiveStreamHelp
            ButtonLiveStreamHelp.AccessibleName = Strings.LiveStream_ButtonLiveStreamHelp_AccessibleName;
            ButtonLiveStreamHelp.BackColor = Color.WhiteSmoke;
            ButtonLiveStreamHelp.CenterText = true;
            ButtonLiveStreamHelp.FlatAppearance.BorderSize = 0;
            ButtonLiveStreamHelp.FlatStyle = FlatStyle.Flat;
            ButtonLiveStreamHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonLiveStreamHelp.ForeColor = RockTheme.Danger;
            ButtonLiveStreamHelp.IsDanger = true;
            ButtonLiveStreamHelp.Location = new Point(979, 12);
            ButtonLiveStreamHelp.Name = "ButtonLiveStreamHelp";
            ButtonLiveStreamHelp.Size = new Size(120, 48);
            ButtonLiveStreamHelp.TabIndex = 247;
            ButtonLiveStreamHelp.TabStop = false;
            ButtonLiveStreamHelp.Text = Strings.LiveStream_ButtonLiveStreamHelp_Text;
            ButtonLiveStreamHelp.UseVisualStyleBackColor = false;
            ButtonLiveStreamHelp.Click += ButtonLiveStreamHelp_Click;

            // TabsLiveStream
            TabsLiveStream.Controls.Add(TabLiveStream);
            TabsLiveStream.Controls.Add(TabLiveRecap);
            TabsLiveStream.Dock = DockStyle.Fill;
            TabsLiveStream.Location = new Point(0, 64);
            TabsLiveStream.Name = "TabsLiveStream";
            TabsLiveStream.SelectedIndex = 0;
            TabsLiveStream.ShowToolTips = true;
            TabsLiveStream.Size = new Size(1287, 724);
            TabsLiveStream.TabIndex = 3;

            // TabLiveStream
            TabLiveStream.BackColor = RockTheme.Page;
            TabLiveStream.Controls.Add(PanelBody);
            TabLiveStream.Location = new Point(4, 29);
            TabLiveStream.Name = "TabLiveStream";
            TabLiveStream.Padding = new Padding(0);
            TabLiveStream.Size = new Size(1279, 691);
            TabLiveStream.TabIndex = 0;
            TabLiveStream.Text = "Stream";

            // TabLiveRecap
            TabLiveRecap.BackColor = RockTheme.Page;
            TabLiveRecap.Controls.Add(RecapEditor);
            TabLiveRecap.Location = new Point(4, 29);
            TabLiveRecap.Name = "TabLiveRecap";
            TabLiveRecap.Size = new Size(1279, 691);
            TabLiveRecap.TabIndex = 1;
            TabLiveRecap.Text = "Recap";

            // RecapEditor
            RecapEditor.Dock = DockStyle.Fill;
            RecapEditor.Location = new Point(0, 0);
            RecapEditor.Name = "RecapEditor";
            RecapEditor.Size = new Size(1279, 691);
            RecapEditor.TabIndex = 0;

            // PanelBody
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(PanelRight);
            PanelBody.Controls.Add(PanelLeft);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 0);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1279, 691);
            PanelBody.TabIndex = 1;

            // PanelPresentationMissing
            PanelPresentationMissing.AutoSize = true;
            PanelPresentationMissing.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            PanelPresentationMissing.BackColor = RockTheme.Card;
            PanelPresentationMissing.Controls.Add(LabelPresentationMissing);
            PanelPresentationMissing.Controls.Add(FlowMissingActions);
            PanelPresentationMissing.Margin = new Padding(0, 8, 0, 0);
            PanelPresentationMissing.MinimumSize = new Size(632, 120);
            PanelPresentationMissing.Name = "PanelPresentationMissing";
            PanelPresentationMissing.Padding = new Padding(16, 8, 16, 8);
            PanelPresentationMissing.Size = new Size(632, 120);
            PanelPresentationMissing.TabIndex = 250;
            PanelPresentationMissing.Visible = false;

            // LabelPresentationMissing
            LabelPresentationMissing.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Point);
            LabelPresentationMissing.ForeColor = RockTheme.Danger;
            LabelPresentationMissing.Location = new Point(0, 2);
            LabelPresentationMissing.Name = "LabelPresentationMissing";
            LabelPresentationMissing.Size = new Size(600, 36);
            LabelPresentationMissing.Text = Strings.FreeShow_NotInstalled;
            LabelPresentationMissing.TextAlign = ContentAlignment.MiddleLeft;

            // FlowMissingActions
            FlowMissingActions.Controls.Add(ButtonFindOpenLp);
            FlowMissingActions.Controls.Add(ButtonDownloadPresentation);
            FlowMissingActions.Controls.Add(ButtonCheckPresentationAgain);
            FlowMissingActions.AutoSize = true;
            FlowMissingActions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowMissingActions.FlowDirection = FlowDirection.LeftToRight;
            FlowMissingActions.Location = new Point(0, 44);
            FlowMissingActions.MaximumSize = new Size(600, 240);
            FlowMissingActions.Name = "FlowMissingActions";
            FlowMissingActions.Size = new Size(600, 56);
            FlowMissingActions.WrapContents = true;

            // ButtonFindOpenLp
            ButtonFindOpenLp.CenterText = true;
            ButtonFindOpenLp.FlatStyle = FlatStyle.Flat;
            ButtonFindOpenLp.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonFindOpenLp.ForeColor = RockTheme.Header;
            ButtonFindOpenLp.IsLight = true;
            ButtonFindOpenLp.Margin = new Padding(0, 0, 16, 0);
            ButtonFindOpenLp.Name = "ButtonFindOpenLp";
            ButtonFindOpenLp.Size = new Size(260, 48);
            ButtonFindOpenLp.Text = Strings.OpenLp_ButtonFind_Text;
            ButtonFindOpenLp.UseVisualStyleBackColor = false;
            ButtonFindOpenLp.Visible = false;
            ButtonFindOpenLp.Click += ButtonFindOpenLp_Click;

            // ButtonDownloadPresentation
            ButtonDownloadPresentation.CenterText = true;
            ButtonDownloadPresentation.FlatStyle = FlatStyle.Flat;
            ButtonDownloadPresentation.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonDownloadPresentation.ForeColor = Color.White;
            ButtonDownloadPresentation.IsPrimary = true;
            ButtonDownloadPresentation.Margin = new Padding(0, 0, 16, 0);
            ButtonDownloadPresentation.Name = "ButtonDownloadPresentation";
            ButtonDownloadPresentation.Size = new Size(520, 48);
            ButtonDownloadPresentation.Text = Strings.FreeShow_ButtonDownload_Text;
            ButtonDownloadPresentation.UseVisualStyleBackColor = false;
            ButtonDownloadPresentation.Visible = false;
            ButtonDownloadPresentation.Click += ButtonDownloadPresentation_Click;

            // ButtonCheckPresentationAgain
            ButtonCheckPresentationAgain.CenterText = true;
            ButtonCheckPresentationAgain.FlatStyle = FlatStyle.Flat;
            ButtonCheckPresentationAgain.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonCheckPresentationAgain.ForeColor = RockTheme.Header;
            ButtonCheckPresentationAgain.IsLight = true;
            ButtonCheckPresentationAgain.Margin = new Padding(0);
            ButtonCheckPresentationAgain.Name = "ButtonCheckPresentationAgain";
            ButtonCheckPresentationAgain.Size = new Size(200, 48);
            ButtonCheckPresentationAgain.Text = Strings.FreeShow_ButtonCheckAgain_Text;
            ButtonCheckPresentationAgain.UseVisualStyleBackColor = false;
            ButtonCheckPresentationAgain.Visible = false;
            ButtonCheckPresentationAgain.Click += ButtonCheckPresentationAgain_Click;

            // PanelLeft (Dock: 3 = Left)
            PanelLeft.Controls.Add(PanelScriptureObs);
            PanelLeft.Controls.Add(ScriptureListen);
            PanelLeft.Controls.Add(PanelPreview);
            PanelLeft.Dock = DockStyle.Left;
            PanelLeft.Location = new Point(0, 0);
            PanelLeft.Name = "PanelLeft";
            PanelLeft.Padding = new Padding(16, 16, 16, 0);
            PanelLeft.Size = new Size(632, 691);
            PanelLeft.TabIndex = 0;

            // PanelPreview
            PanelPreview.Controls.Add(PictureBoxLiveStreamingIndicator);
            PanelPreview.Controls.Add(WebView2LiveStream);
            PanelPreview.Controls.Add(PictureBoxChurchLogo);
            PanelPreview.Dock = DockStyle.Top;
            PanelPreview.Location = new Point(16, 16);
            PanelPreview.Name = "PanelPreview";
            PanelPreview.Size = new Size(600, 204);
            PanelPreview.TabIndex = 0;

            // WebView2LiveStream
            WebView2LiveStream.AllowExternalDrop = true;
            WebView2LiveStream.BackColor = SystemColors.AppWorkspace;
            WebView2LiveStream.CreationProperties = null;
            WebView2LiveStream.DefaultBackgroundColor = System.Drawing.Color.White;
            WebView2LiveStream.Dock = DockStyle.Fill;
            WebView2LiveStream.Location = new Point(0, 0);
            WebView2LiveStream.Name = "WebView2LiveStream";
            WebView2LiveStream.Size = new Size(600, 204);
            WebView2LiveStream.TabIndex = 236;
            ToolTipLiveStream.SetToolTip(WebView2LiveStream, Strings.LiveStream_WebView2LiveStream_ToolTip);
            WebView2LiveStream.Visible = false;
            WebView2LiveStream.ZoomFactor = 1D;

            // PictureBoxChurchLogo
            PictureBoxChurchLogo.Dock = DockStyle.Fill;
            PictureBoxChurchLogo.Image = Properties.Resources.MuxLogo;
            PictureBoxChurchLogo.Location = new Point(0, 0);
            PictureBoxChurchLogo.Name = "PictureBoxChurchLogo";
            PictureBoxChurchLogo.Size = new Size(600, 204);
            PictureBoxChurchLogo.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxChurchLogo.TabIndex = 239;
            PictureBoxChurchLogo.TabStop = false;

            // PictureBoxLiveStreamingIndicator
            PictureBoxLiveStreamingIndicator.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            PictureBoxLiveStreamingIndicator.BackColor = Color.Red;
            PictureBoxLiveStreamingIndicator.Image = Properties.Resources.Live;
            PictureBoxLiveStreamingIndicator.Location = new Point(500, 8);
            PictureBoxLiveStreamingIndicator.Name = "PictureBoxLiveStreamingIndicator";
            PictureBoxLiveStreamingIndicator.Size = new Size(84, 36);
            PictureBoxLiveStreamingIndicator.SizeMode = PictureBoxSizeMode.StretchImage;
            PictureBoxLiveStreamingIndicator.TabIndex = 241;
            PictureBoxLiveStreamingIndicator.TabStop = false;
            PictureBoxLiveStreamingIndicator.Visible = false;

            // ScriptureListen
            ScriptureListen.Dock = DockStyle.Top;
            ScriptureListen.Location = new Point(16, 220);
            ScriptureListen.Name = "ScriptureListen";
            ScriptureListen.Size = new Size(600, 404);
            ScriptureListen.TabIndex = 1;

            // PanelScriptureObs
            PanelScriptureObs.BackColor = RockTheme.Page;
            PanelScriptureObs.Controls.Add(LabelScriptureObsScene);
            PanelScriptureObs.Controls.Add(TextScriptureObsScene);
            PanelScriptureObs.Controls.Add(LabelScriptureObsSource);
            PanelScriptureObs.Controls.Add(TextScriptureObsSource);
            PanelScriptureObs.Controls.Add(FlowScriptureObsButtons);
            PanelScriptureObs.Dock = DockStyle.Top;
            PanelScriptureObs.Location = new Point(16, 624);
            PanelScriptureObs.Name = "PanelScriptureObs";
            PanelScriptureObs.Size = new Size(600, 67);
            PanelScriptureObs.TabIndex = 2;

            LabelScriptureObsScene.AutoEllipsis = true;
            LabelScriptureObsScene.Font = new Font("Segoe UI", 10F);
            LabelScriptureObsScene.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureObsScene.Location = new Point(0, 0);
            LabelScriptureObsScene.Name = "LabelScriptureObsScene";
            LabelScriptureObsScene.Size = new Size(112, 26);
            LabelScriptureObsScene.Text = "OBS scene";
            LabelScriptureObsScene.TextAlign = ContentAlignment.MiddleLeft;

            TextScriptureObsScene.BackColor = Color.White;
            TextScriptureObsScene.Font = new Font("Segoe UI", 10F);
            TextScriptureObsScene.ForeColor = Color.Black;
            TextScriptureObsScene.Location = new Point(116, 0);
            TextScriptureObsScene.Name = "TextScriptureObsScene";
            TextScriptureObsScene.Size = new Size(176, 26);

            LabelScriptureObsSource.AutoEllipsis = true;
            LabelScriptureObsSource.Font = new Font("Segoe UI", 10F);
            LabelScriptureObsSource.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureObsSource.Location = new Point(300, 0);
            LabelScriptureObsSource.Name = "LabelScriptureObsSource";
            LabelScriptureObsSource.Size = new Size(112, 26);
            LabelScriptureObsSource.Text = "OBS source";
            LabelScriptureObsSource.TextAlign = ContentAlignment.MiddleLeft;

            TextScriptureObsSource.BackColor = Color.White;
            TextScriptureObsSource.Font = new Font("Segoe UI", 10F);
            TextScriptureObsSource.ForeColor = Color.Black;
            TextScriptureObsSource.Location = new Point(416, 0);
            TextScriptureObsSource.Name = "TextScriptureObsSource";
            TextScriptureObsSource.Size = new Size(184, 26);

            // FlowScriptureObsButtons
            FlowScriptureObsButtons.Controls.Add(ButtonScripturePrevious);
            FlowScriptureObsButtons.Controls.Add(ButtonScriptureNext);
            FlowScriptureObsButtons.Controls.Add(ButtonScriptureHide);
            FlowScriptureObsButtons.Controls.Add(LabelScriptureSlide);
            FlowScriptureObsButtons.Controls.Add(LabelScriptureSlideCharacters);
            FlowScriptureObsButtons.Controls.Add(NumberScriptureSlideCharacters);
            FlowScriptureObsButtons.Controls.Add(ComboScriptureLiveTranslation);
            FlowScriptureObsButtons.FlowDirection = FlowDirection.LeftToRight;
            FlowScriptureObsButtons.Location = new Point(0, 28);
            FlowScriptureObsButtons.Margin = new Padding(0);
            FlowScriptureObsButtons.Name = "FlowScriptureObsButtons";
            FlowScriptureObsButtons.Size = new Size(600, 39);
            FlowScriptureObsButtons.WrapContents = false;

            ButtonScripturePrevious.AutoSize = true;
            ButtonScripturePrevious.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonScripturePrevious.CenterText = true;
            ButtonScripturePrevious.Font = new Font("Segoe UI Semibold", 10F);
            ButtonScripturePrevious.IsLight = true;
            ButtonScripturePrevious.Margin = new Padding(0, 2, 2, 0);
            ButtonScripturePrevious.Name = "ButtonScripturePrevious";
            ButtonScripturePrevious.Size = new Size(88, 34);
            ButtonScripturePrevious.Text = "Previous";

            ButtonScriptureNext.AutoSize = true;
            ButtonScriptureNext.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonScriptureNext.CenterText = true;
            ButtonScriptureNext.Font = new Font("Segoe UI Semibold", 10F);
            ButtonScriptureNext.IsPrimary = true;
            ButtonScriptureNext.Margin = new Padding(0, 2, 2, 0);
            ButtonScriptureNext.Name = "ButtonScriptureNext";
            ButtonScriptureNext.Size = new Size(88, 34);
            ButtonScriptureNext.Text = "Next";

            ButtonScriptureHide.AutoSize = true;
            ButtonScriptureHide.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonScriptureHide.CenterText = true;
            ButtonScriptureHide.Font = new Font("Segoe UI Semibold", 10F);
            ButtonScriptureHide.IsDanger = true;
            ButtonScriptureHide.Margin = new Padding(0, 2, 2, 0);
            ButtonScriptureHide.Name = "ButtonScriptureHide";
            ButtonScriptureHide.Size = new Size(88, 34);
            ButtonScriptureHide.Text = "Hide";

            LabelScriptureSlide.AutoSize = true;
            LabelScriptureSlide.Font = new Font("Segoe UI", 10F);
            LabelScriptureSlide.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureSlide.Margin = new Padding(0, 8, 0, 0);
            LabelScriptureSlide.Name = "LabelScriptureSlide";
            LabelScriptureSlide.TextAlign = ContentAlignment.MiddleLeft;

            LabelScriptureSlideCharacters.AutoSize = false;
            LabelScriptureSlideCharacters.Font = new Font("Segoe UI", 10F);
            LabelScriptureSlideCharacters.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureSlideCharacters.Margin = new Padding(8, 1, 4, 0);
            LabelScriptureSlideCharacters.Name = "LabelScriptureSlideCharacters";
            LabelScriptureSlideCharacters.Size = new Size(104, 36);
            LabelScriptureSlideCharacters.Text = "Characters per\r\nslide";
            LabelScriptureSlideCharacters.TextAlign = ContentAlignment.MiddleLeft;

            NumberScriptureSlideCharacters.BackColor = Color.White;
            NumberScriptureSlideCharacters.Font = new Font("Segoe UI", 10F);
            NumberScriptureSlideCharacters.ForeColor = Color.FromArgb(17, 17, 17);
            NumberScriptureSlideCharacters.Margin = new Padding(0, 6, 0, 0);
            NumberScriptureSlideCharacters.Maximum = 1000;
            NumberScriptureSlideCharacters.Minimum = 50;
            NumberScriptureSlideCharacters.Name = "NumberScriptureSlideCharacters";
            NumberScriptureSlideCharacters.Size = new Size(64, 26);
            NumberScriptureSlideCharacters.TextAlign = HorizontalAlignment.Center;
            NumberScriptureSlideCharacters.Value = 200;

            ComboScriptureLiveTranslation.BackColor = Color.White;
            ComboScriptureLiveTranslation.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboScriptureLiveTranslation.FlatStyle = FlatStyle.Flat;
            ComboScriptureLiveTranslation.Font = new Font("Segoe UI", 10F);
            ComboScriptureLiveTranslation.ForeColor = Color.FromArgb(17, 17, 17);
            ComboScriptureLiveTranslation.Items.AddRange(new object[] { "KJV", "ASV", "WEB", "BSB", "YLT", "Darby", "Webster", "LSV" });
            ComboScriptureLiveTranslation.Margin = new Padding(8, 6, 0, 0);
            ComboScriptureLiveTranslation.MaxDropDownItems = 8;
            ComboScriptureLiveTranslation.Name = "ComboScriptureLiveTranslation";
            ComboScriptureLiveTranslation.Size = new Size(84, 26);
            ComboScriptureLiveTranslation.TabIndex = 3;

            // PanelRight (Dock: 5 = Fill)
            PanelRight.Controls.Add(FlowStreamSteps);
            PanelRight.Controls.Add(PanelServiceRow);
            PanelRight.Controls.Add(LabelLiveStreamSteps);
            PanelRight.Controls.Add(ButtonStopStreaming);
            PanelRight.Dock = DockStyle.Fill;
            PanelRight.Location = new Point(632, 0);
            PanelRight.Name = "PanelRight";
            PanelRight.Padding = new Padding(0, 16, 15, 8);
            PanelRight.Size = new Size(647, 691);
            PanelRight.TabIndex = 1;

            // LabelLiveStreamSteps
            LabelLiveStreamSteps.BackColor = RockTheme.Page;
            LabelLiveStreamSteps.Dock = DockStyle.Top;
            LabelLiveStreamSteps.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
            LabelLiveStreamSteps.ForeColor = RockTheme.Label;
            LabelLiveStreamSteps.Location = new Point(0, 16);
            LabelLiveStreamSteps.Name = "LabelLiveStreamSteps";
            LabelLiveStreamSteps.Size = new Size(632, 72);
            LabelLiveStreamSteps.TabIndex = 249;
            LabelLiveStreamSteps.Text = Strings.LiveStream_LabelLiveStreamSteps_Text;

            // PanelServiceRow
            PanelServiceRow.Controls.Add(LabelActiveStreamService);
            PanelServiceRow.Controls.Add(ComboBoxActiveStreamProvider);
            PanelServiceRow.Controls.Add(LabelObsSyncStatusBeside);
            PanelServiceRow.Dock = DockStyle.Top;
            PanelServiceRow.Location = new Point(0, 88);
            PanelServiceRow.Name = "PanelServiceRow";
            PanelServiceRow.Size = new Size(632, 64);

            // LabelActiveStreamService
            LabelActiveStreamService.AutoSize = true;
            LabelActiveStreamService.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
            LabelActiveStreamService.Location = new Point(0, 8);
            LabelActiveStreamService.Name = "LabelActiveStreamService";
            LabelActiveStreamService.Size = new Size(168, 25);
            LabelActiveStreamService.Text = Strings.LiveStream_LabelActiveStreamService_Text;

            // ComboBoxActiveStreamProvider
            ComboBoxActiveStreamProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxActiveStreamProvider.Font = new Font("Segoe UI", 11F);
            ComboBoxActiveStreamProvider.Location = new Point(0, 32);
            ComboBoxActiveStreamProvider.Name = "ComboBoxActiveStreamProvider";
            ComboBoxActiveStreamProvider.Size = new Size(400, 28);

            // LabelObsSyncStatusBeside
            LabelObsSyncStatusBeside.AutoEllipsis = false;
            LabelObsSyncStatusBeside.AutoSize = false;
            LabelObsSyncStatusBeside.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            LabelObsSyncStatusBeside.ForeColor = Color.DarkGreen;
            LabelObsSyncStatusBeside.Location = new Point(416, 28);
            LabelObsSyncStatusBeside.Name = "LabelObsSyncStatusBeside";
            LabelObsSyncStatusBeside.Size = new Size(214, 36);
            LabelObsSyncStatusBeside.TextAlign = ContentAlignment.TopLeft;
            LabelObsSyncStatusBeside.Visible = false;

            // FlowStreamSteps (Dock: 5 = Fill)
            FlowStreamSteps.AutoScroll = false;
            FlowStreamSteps.Controls.Add(PanelObsStatusGap);
            FlowStreamSteps.Controls.Add(LabelObsSyncStatus);
            FlowStreamSteps.Controls.Add(ButtonOpenOpenLP);
            FlowStreamSteps.Controls.Add(ButtonOpenPowerPoints);
            FlowStreamSteps.Controls.Add(ButtonOpenObsStudio);
            FlowStreamSteps.Controls.Add(ButtonSendStreamSettings);
            FlowStreamSteps.Controls.Add(ButtonStartStreaming);
            FlowStreamSteps.Controls.Add(ButtonMonitorStream);
            FlowStreamSteps.Controls.Add(ButtonWebsiteLiveStream);
            FlowStreamSteps.Controls.Add(ButtonSaveStreamToWebsite);
            FlowStreamSteps.Controls.Add(PanelPresentationChoice);
            FlowStreamSteps.Controls.Add(ButtonProPresenterSetup);
            FlowStreamSteps.Controls.Add(LabelPresentationNote);
            FlowStreamSteps.Controls.Add(PanelPauseObsRow);
            FlowStreamSteps.Controls.Add(LabelObsSceneLastSwitch);
            FlowStreamSteps.Controls.Add(LabelObsSceneWarning);
            FlowStreamSteps.Controls.Add(ButtonShowNextService);
            FlowStreamSteps.Controls.Add(PanelPauseServiceRow);
            FlowStreamSteps.Controls.Add(ProgressBarOpenPowerPoints);
            FlowStreamSteps.Controls.Add(TextBoxOpenPowerPoints);
            FlowStreamSteps.Controls.Add(PanelPresentationMissing);
            FlowStreamSteps.Dock = DockStyle.Fill;
            FlowStreamSteps.FlowDirection = FlowDirection.TopDown;
            FlowStreamSteps.Location = new Point(0, 152);
            FlowStreamSteps.Name = "FlowStreamSteps";
            FlowStreamSteps.Size = new Size(632, 531);
            FlowStreamSteps.WrapContents = false;

            // PanelObsStatusGap
            PanelObsStatusGap.Margin = new Padding(0);
            PanelObsStatusGap.Name = "PanelObsStatusGap";
            PanelObsStatusGap.Size = new Size(632, 16);

            // LabelObsSyncStatus
            LabelObsSyncStatus.AutoEllipsis = false;
            LabelObsSyncStatus.AutoSize = true;
            LabelObsSyncStatus.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            LabelObsSyncStatus.ForeColor = Color.DarkGreen;
            LabelObsSyncStatus.Margin = new Padding(0, 0, 0, 8);
            LabelObsSyncStatus.MaximumSize = new Size(632, 400);
            LabelObsSyncStatus.Name = "LabelObsSyncStatus";
            LabelObsSyncStatus.TextAlign = ContentAlignment.TopLeft;
            LabelObsSyncStatus.Visible = false;

            // ButtonOpenOpenLP
            ButtonOpenOpenLP.BackColor = Color.WhiteSmoke;
            ButtonOpenOpenLP.CenterText = true;
            ButtonOpenOpenLP.FlatStyle = FlatStyle.Popup;
            ButtonOpenOpenLP.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonOpenOpenLP.ForeColor = RockTheme.Header;
            ButtonOpenOpenLP.IsLight = true;
            ButtonOpenOpenLP.Margin = new Padding(0, 0, 0, 8);
            ButtonOpenOpenLP.Name = "ButtonOpenOpenLP";
            ButtonOpenOpenLP.Size = new Size(632, 48);
            ButtonOpenOpenLP.TabIndex = 243;
            ButtonOpenOpenLP.Text = Strings.LiveStream_ButtonOpenOpenLP_Text;
            ToolTipLiveStream.SetToolTip(ButtonOpenOpenLP, Strings.LiveStream_ButtonOpenOpenLP_ToolTip);
            ButtonOpenOpenLP.UseVisualStyleBackColor = false;
            ButtonOpenOpenLP.Click += ButtonOpenOpenLP_Click;

            // ButtonOpenPowerPoints
            ButtonOpenPowerPoints.BackColor = Color.WhiteSmoke;
            ButtonOpenPowerPoints.CenterText = true;
            ButtonOpenPowerPoints.Enabled = false;
            ButtonOpenPowerPoints.FlatStyle = FlatStyle.Popup;
            ButtonOpenPowerPoints.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonOpenPowerPoints.ForeColor = RockTheme.Header;
            ButtonOpenPowerPoints.IsLight = true;
            ButtonOpenPowerPoints.Margin = new Padding(0, 0, 0, 8);
            ButtonOpenPowerPoints.Name = "ButtonOpenPowerPoints";
            ButtonOpenPowerPoints.Size = new Size(632, 48);
            ButtonOpenPowerPoints.TabIndex = 244;
            ButtonOpenPowerPoints.Text = Strings.LiveStream_ButtonOpenPowerPoints_Text;
            ToolTipLiveStream.SetToolTip(ButtonOpenPowerPoints, Strings.LiveStream_ButtonOpenPowerPoints_ToolTip);
            ButtonOpenPowerPoints.UseVisualStyleBackColor = false;
            ButtonOpenPowerPoints.Click += ButtonOpenPowerPoints_Click;

            // ButtonOpenObsStudio
            ButtonOpenObsStudio.BackColor = Color.WhiteSmoke;
            ButtonOpenObsStudio.CenterText = true;
            ButtonOpenObsStudio.Enabled = false;
            ButtonOpenObsStudio.FlatStyle = FlatStyle.Popup;
            ButtonOpenObsStudio.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonOpenObsStudio.ForeColor = RockTheme.Header;
            ButtonOpenObsStudio.IsLight = true;
            ButtonOpenObsStudio.Margin = new Padding(0, 0, 0, 8);
            ButtonOpenObsStudio.Name = "ButtonOpenObsStudio";
            ButtonOpenObsStudio.Size = new Size(632, 48);
            ButtonOpenObsStudio.TabIndex = 234;
            ButtonOpenObsStudio.Text = Strings.LiveStream_ButtonOpenObsStudio_Text;
            ToolTipLiveStream.SetToolTip(ButtonOpenObsStudio, Strings.LiveStream_ButtonOpenObsStudio_ToolTip);
            ButtonOpenObsStudio.UseVisualStyleBackColor = false;
            ButtonOpenObsStudio.Click += ButtonObsStudio_Click;

            // ButtonSendStreamSettings
            ButtonSendStreamSettings.BackColor = Color.WhiteSmoke;
            ButtonSendStreamSettings.CenterText = true;
            ButtonSendStreamSettings.FlatStyle = FlatStyle.Popup;
            ButtonSendStreamSettings.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSendStreamSettings.ForeColor = RockTheme.Header;
            ButtonSendStreamSettings.IsLight = true;
            ButtonSendStreamSettings.Margin = new Padding(0, 0, 0, 8);
            ButtonSendStreamSettings.Name = "ButtonSendStreamSettings";
            ButtonSendStreamSettings.Size = new Size(632, 48);
            ButtonSendStreamSettings.TabIndex = 246;
            ButtonSendStreamSettings.Text = Strings.LiveStream_ButtonSendStreamSettings_Text;
            ToolTipLiveStream.SetToolTip(ButtonSendStreamSettings, Strings.LiveStream_ButtonSendStreamSettings_ToolTip);
            ButtonSendStreamSettings.UseVisualStyleBackColor = false;
            ButtonSendStreamSettings.Click += ButtonSendStreamSettings_Click;

            // ButtonStartStreaming
            ButtonStartStreaming.BackColor = Color.WhiteSmoke;
            ButtonStartStreaming.CenterText = true;
            ButtonStartStreaming.Enabled = false;
            ButtonStartStreaming.FlatStyle = FlatStyle.Popup;
            ButtonStartStreaming.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonStartStreaming.ForeColor = RockTheme.Header;
            ButtonStartStreaming.IsLight = true;
            ButtonStartStreaming.Margin = new Padding(0, 0, 0, 8);
            ButtonStartStreaming.Name = "ButtonStartStreaming";
            ButtonStartStreaming.Size = new Size(632, 48);
            ButtonStartStreaming.TabIndex = 237;
            ButtonStartStreaming.Text = Strings.LiveStream_ButtonStartStreaming_Text;
            ToolTipLiveStream.SetToolTip(ButtonStartStreaming, Strings.LiveStream_ButtonStartStreaming_ToolTip);
            ButtonStartStreaming.UseVisualStyleBackColor = false;
            ButtonStartStreaming.Click += ButtonStartStreaming_Click;

            // ButtonMonitorStream
            ButtonMonitorStream.BackColor = Color.WhiteSmoke;
            ButtonMonitorStream.CenterText = true;
            ButtonMonitorStream.Enabled = false;
            ButtonMonitorStream.FlatStyle = FlatStyle.Popup;
            ButtonMonitorStream.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonMonitorStream.ForeColor = RockTheme.Header;
            ButtonMonitorStream.IsLight = true;
            ButtonMonitorStream.Margin = new Padding(0, 0, 0, 8);
            ButtonMonitorStream.Name = "ButtonMonitorStream";
            ButtonMonitorStream.Size = new Size(632, 48);
            ButtonMonitorStream.TabIndex = 233;
            ButtonMonitorStream.Text = Strings.LiveStream_ButtonMonitorStream_Text;
            ToolTipLiveStream.SetToolTip(ButtonMonitorStream, Strings.LiveStream_ButtonMonitorStream_ToolTip);
            ButtonMonitorStream.UseVisualStyleBackColor = false;
            ButtonMonitorStream.Click += ButtonMonitorStream_Click;

            // ButtonWebsiteLiveStream
            ButtonWebsiteLiveStream.BackColor = Color.WhiteSmoke;
            ButtonWebsiteLiveStream.CenterText = true;
            ButtonWebsiteLiveStream.FlatStyle = FlatStyle.Popup;
            ButtonWebsiteLiveStream.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonWebsiteLiveStream.ForeColor = RockTheme.Header;
            ButtonWebsiteLiveStream.IsLight = true;
            ButtonWebsiteLiveStream.Margin = new Padding(0, 0, 0, 8);
            ButtonWebsiteLiveStream.Name = "ButtonWebsiteLiveStream";
            ButtonWebsiteLiveStream.Size = new Size(632, 48);
            ButtonWebsiteLiveStream.TabIndex = 245;
            ButtonWebsiteLiveStream.Text = Strings.LiveStream_ButtonWebsiteLiveStream_Text;
            ToolTipLiveStream.SetToolTip(ButtonWebsiteLiveStream, Strings.LiveStream_ButtonWebsiteLiveStream_ToolTip);
            ButtonWebsiteLiveStream.UseVisualStyleBackColor = false;
            ButtonWebsiteLiveStream.Click += ButtonWebsiteLiveStream_Click;

            // ButtonSaveStreamToWebsite
            ButtonSaveStreamToWebsite.BackColor = Color.WhiteSmoke;
            ButtonSaveStreamToWebsite.CenterText = true;
            ButtonSaveStreamToWebsite.FlatStyle = FlatStyle.Popup;
            ButtonSaveStreamToWebsite.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSaveStreamToWebsite.ForeColor = Color.White;
            ButtonSaveStreamToWebsite.IsPrimary = true;
            ButtonSaveStreamToWebsite.Margin = new Padding(0, 0, 0, 8);
            ButtonSaveStreamToWebsite.Name = "ButtonSaveStreamToWebsite";
            ButtonSaveStreamToWebsite.Size = new Size(632, 48);
            ButtonSaveStreamToWebsite.TabIndex = 242;
            ButtonSaveStreamToWebsite.Text = Strings.LiveStream_ButtonSaveStreamToWebsite_Text;
            ToolTipLiveStream.SetToolTip(ButtonSaveStreamToWebsite, Strings.LiveStream_ButtonSaveStreamToWebsite_ToolTip);
            ButtonSaveStreamToWebsite.UseVisualStyleBackColor = false;
            ButtonSaveStreamToWebsite.Click += ButtonSaveStreamToWebsite_Click;

            // PanelPresentationChoice
            PanelPresentationChoice.Controls.Add(LabelPresentationSoftware);
            PanelPresentationChoice.Controls.Add(ComboBoxPresentationSoftware);
            PanelPresentationChoice.Margin = new Padding(0);
            PanelPresentationChoice.Name = "PanelPresentationChoice";
            PanelPresentationChoice.Size = new Size(632, 40);
            PanelPresentationChoice.TabIndex = 249;

            // LabelPresentationSoftware
            LabelPresentationSoftware.AutoSize = true;
            LabelPresentationSoftware.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            LabelPresentationSoftware.ForeColor = RockTheme.Label;
            LabelPresentationSoftware.Location = new Point(0, 0);
            LabelPresentationSoftware.Name = "LabelPresentationSoftware";
            LabelPresentationSoftware.Size = new Size(340, 28);
            LabelPresentationSoftware.Text = Strings.LiveStream_LabelPresentationSoftware_Text;

            // ComboBoxPresentationSoftware
            ComboBoxPresentationSoftware.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxPresentationSoftware.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            ComboBoxPresentationSoftware.Location = new Point(352, 0);
            ComboBoxPresentationSoftware.Name = "ComboBoxPresentationSoftware";
            ComboBoxPresentationSoftware.Size = new Size(280, 32);
            ComboBoxPresentationSoftware.TabIndex = 249;
            ToolTipLiveStream.SetToolTip(ComboBoxPresentationSoftware, Strings.LiveStream_ComboBoxPresentationSoftware_ToolTip);
            ComboBoxPresentationSoftware.SelectedIndexChanged += ComboBoxPresentationSoftware_SelectedIndexChanged;

            // ButtonProPresenterSetup
            ButtonProPresenterSetup.BackColor = Color.WhiteSmoke;
            ButtonProPresenterSetup.CenterText = true;
            ButtonProPresenterSetup.FlatStyle = FlatStyle.Popup;
            ButtonProPresenterSetup.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonProPresenterSetup.ForeColor = RockTheme.Header;
            ButtonProPresenterSetup.IsLight = true;
            ButtonProPresenterSetup.Margin = new Padding(0, 0, 0, 8);
            ButtonProPresenterSetup.Name = "ButtonProPresenterSetup";
            ButtonProPresenterSetup.Size = new Size(632, 48);
            ButtonProPresenterSetup.TabIndex = 244;
            ButtonProPresenterSetup.Text = Strings.LiveStream_ButtonProPresenterSetup_Text;
            ToolTipLiveStream.SetToolTip(ButtonProPresenterSetup, Strings.LiveStream_ButtonProPresenterSetup_ToolTip);
            ButtonProPresenterSetup.UseVisualStyleBackColor = false;
            ButtonProPresenterSetup.Click += ButtonProPresenterSetup_Click;

            // LabelPresentationNote
            LabelPresentationNote.AutoSize = true;
            LabelPresentationNote.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point);
            LabelPresentationNote.ForeColor = RockTheme.Label;
            LabelPresentationNote.Margin = new Padding(0, 0, 0, 8);
            LabelPresentationNote.MaximumSize = new Size(632, 120);
            LabelPresentationNote.MinimumSize = new Size(632, 0);
            LabelPresentationNote.Name = "LabelPresentationNote";
            LabelPresentationNote.Text = Strings.LiveStream_PresentationFreeShowScenesNote;
            LabelPresentationNote.TextAlign = ContentAlignment.TopLeft;

            // PanelPauseObsRow
            PanelPauseObsRow.Controls.Add(ButtonPauseObsScenes);
            PanelPauseObsRow.Controls.Add(LabelObsScenePaused);
            PanelPauseObsRow.Margin = new Padding(0, 0, 0, 8);
            PanelPauseObsRow.Name = "PanelPauseObsRow";
            PanelPauseObsRow.Size = new Size(632, 48);
            PanelPauseObsRow.Visible = false;

            // ButtonPauseObsScenes
            ButtonPauseObsScenes.CenterText = true;
            ButtonPauseObsScenes.FlatStyle = FlatStyle.Flat;
            ButtonPauseObsScenes.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonPauseObsScenes.ForeColor = RockTheme.Header;
            ButtonPauseObsScenes.IsLight = true;
            ButtonPauseObsScenes.Location = new Point(0, 0);
            ButtonPauseObsScenes.Name = "ButtonPauseObsScenes";
            ButtonPauseObsScenes.Size = new Size(340, 48);
            ButtonPauseObsScenes.Text = Strings.LiveStream_ButtonPauseObsScenes_Text;
            ButtonPauseObsScenes.UseVisualStyleBackColor = false;
            ButtonPauseObsScenes.Visible = false;
            ButtonPauseObsScenes.Click += ButtonPauseObsScenes_Click;

            // LabelObsScenePaused
            LabelObsScenePaused.BackColor = Color.FromArgb(180, 83, 9);
            LabelObsScenePaused.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold);
            LabelObsScenePaused.ForeColor = Color.White;
            LabelObsScenePaused.Location = new Point(352, 0);
            LabelObsScenePaused.Name = "LabelObsScenePaused";
            LabelObsScenePaused.Size = new Size(280, 48);
            LabelObsScenePaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;
            LabelObsScenePaused.TextAlign = ContentAlignment.MiddleCenter;
            LabelObsScenePaused.Visible = false;

            // LabelObsSceneLastSwitch
            LabelObsSceneLastSwitch.Font = new Font("Segoe UI", 11F);
            LabelObsSceneLastSwitch.ForeColor = RockTheme.Label;
            LabelObsSceneLastSwitch.Margin = new Padding(0, 0, 0, 8);
            LabelObsSceneLastSwitch.Name = "LabelObsSceneLastSwitch";
            LabelObsSceneLastSwitch.Size = new Size(632, 44);
            LabelObsSceneLastSwitch.TextAlign = ContentAlignment.TopLeft;
            LabelObsSceneLastSwitch.Visible = false;

            // LabelObsSceneWarning
            LabelObsSceneWarning.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            LabelObsSceneWarning.ForeColor = RockTheme.Danger;
            LabelObsSceneWarning.Margin = new Padding(0, 0, 0, 8);
            LabelObsSceneWarning.Name = "LabelObsSceneWarning";
            LabelObsSceneWarning.Size = new Size(632, 40);
            LabelObsSceneWarning.Visible = false;

            // ButtonShowNextService
            ButtonShowNextService.CenterText = true;
            ButtonShowNextService.Font = new Font("Segoe UI Semibold", 15F);
            ButtonShowNextService.IsLight = true;
            ButtonShowNextService.Margin = new Padding(0, 0, 0, 8);
            ButtonShowNextService.Name = "ButtonShowNextService";
            ButtonShowNextService.Size = new Size(400, 48);
            ButtonShowNextService.Text = "Show next service item";
            ButtonShowNextService.Visible = false;

            // PanelPauseServiceRow
            PanelPauseServiceRow.Controls.Add(ButtonPauseServiceOrder);
            PanelPauseServiceRow.Controls.Add(LabelServiceOrderPaused);
            PanelPauseServiceRow.Margin = new Padding(0, 0, 0, 8);
            PanelPauseServiceRow.Name = "PanelPauseServiceRow";
            PanelPauseServiceRow.Size = new Size(632, 48);
            PanelPauseServiceRow.Visible = false;

            // ButtonPauseServiceOrder
            ButtonPauseServiceOrder.CenterText = true;
            ButtonPauseServiceOrder.FlatStyle = FlatStyle.Flat;
            ButtonPauseServiceOrder.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonPauseServiceOrder.ForeColor = RockTheme.Header;
            ButtonPauseServiceOrder.IsLight = true;
            ButtonPauseServiceOrder.Location = new Point(0, 0);
            ButtonPauseServiceOrder.Name = "ButtonPauseServiceOrder";
            ButtonPauseServiceOrder.Size = new Size(340, 48);
            ButtonPauseServiceOrder.Text = Strings.LiveStream_ButtonPauseServiceOrder_Text;
            ButtonPauseServiceOrder.UseVisualStyleBackColor = false;
            ButtonPauseServiceOrder.Visible = false;
            ButtonPauseServiceOrder.Click += ButtonPauseServiceOrder_Click;

            // LabelServiceOrderPaused
            LabelServiceOrderPaused.BackColor = Color.FromArgb(180, 83, 9);
            LabelServiceOrderPaused.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold);
            LabelServiceOrderPaused.ForeColor = Color.White;
            LabelServiceOrderPaused.Location = new Point(352, 0);
            LabelServiceOrderPaused.Name = "LabelServiceOrderPaused";
            LabelServiceOrderPaused.Size = new Size(280, 48);
            LabelServiceOrderPaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;
            LabelServiceOrderPaused.TextAlign = ContentAlignment.MiddleCenter;
            LabelServiceOrderPaused.Visible = false;

            // ProgressBarOpenPowerPoints
            ProgressBarOpenPowerPoints.Margin = new Padding(0, 0, 0, 6);
            ProgressBarOpenPowerPoints.Name = "ProgressBarOpenPowerPoints";
            ProgressBarOpenPowerPoints.Size = new Size(632, 18);
            ProgressBarOpenPowerPoints.TabIndex = 246;
            ProgressBarOpenPowerPoints.Visible = false;

            // TextBoxOpenPowerPoints
            TextBoxOpenPowerPoints.Enabled = false;
            TextBoxOpenPowerPoints.Font = new Font("Segoe UI Emoji", 12F);
            TextBoxOpenPowerPoints.Margin = new Padding(0, 0, 0, 8);
            TextBoxOpenPowerPoints.Multiline = true;
            TextBoxOpenPowerPoints.Name = "TextBoxOpenPowerPoints";
            TextBoxOpenPowerPoints.Size = new Size(632, 40);
            TextBoxOpenPowerPoints.TabIndex = 248;
            TextBoxOpenPowerPoints.TabStop = false;
            TextBoxOpenPowerPoints.Visible = false;

            // ButtonStopStreaming (hidden button in PanelRight)
            ButtonStopStreaming.BackColor = Color.WhiteSmoke;
            ButtonStopStreaming.CenterText = true;
            ButtonStopStreaming.Enabled = false;
            ButtonStopStreaming.FlatStyle = FlatStyle.Popup;
            ButtonStopStreaming.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonStopStreaming.ForeColor = RockTheme.Header;
            ButtonStopStreaming.IsLight = true;
            ButtonStopStreaming.Location = new Point(0, 0);
            ButtonStopStreaming.Name = "ButtonStopStreaming";
            ButtonStopStreaming.Size = new Size(200, 48);
            ButtonStopStreaming.TabIndex = 238;
            ButtonStopStreaming.TabStop = false;
            ButtonStopStreaming.Text = Strings.LiveStream_ButtonStopStreaming_Text;
            ToolTipLiveStream.SetToolTip(ButtonStopStreaming, Strings.LiveStream_ButtonStopStreaming_ToolTip);
            ButtonStopStreaming.UseVisualStyleBackColor = false;
            ButtonStopStreaming.Visible = false;

            // ToolTipLiveStream
            ToolTipLiveStream.ToolTipTitle = "Live Stream Tool Tip";

            // FormLiveStream
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(1287, 860);
            Controls.Add(TabsLiveStream);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLiveStream";
            ShowIcon = false;
            Text = Strings.LiveStream_Form_Text;

            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            TabsLiveStream.ResumeLayout(false);
            TabLiveStream.ResumeLayout(false);
            TabLiveRecap.ResumeLayout(false);
            PanelPresentationMissing.ResumeLayout(false);
            FlowMissingActions.ResumeLayout(false);
            PanelPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)WebView2LiveStream).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxChurchLogo).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxLiveStreamingIndicator).EndInit();
            ((System.ComponentModel.ISupportInitialize)NumberScriptureSlideCharacters).EndInit();
            FlowScriptureObsButtons.ResumeLayout(false);
            FlowScriptureObsButtons.PerformLayout();
            PanelScriptureObs.ResumeLayout(false);
            PanelScriptureObs.PerformLayout();
            PanelLeft.ResumeLayout(false);
            PanelServiceRow.ResumeLayout(false);
            PanelServiceRow.PerformLayout();
            PanelPresentationChoice.ResumeLayout(false);
            PanelPauseObsRow.ResumeLayout(false);
            PanelPauseServiceRow.ResumeLayout(false);
            FlowStreamSteps.ResumeLayout(false);
            FlowStreamSteps.PerformLayout();
            PanelRight.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
