using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormAnnouncements : Form
    {
        #region Implementation
        /// <summary>
        /// Builds the layout; layouts stay suspended until all children are added.
        /// </summary>
        private void InitializeComponent()
        {
            RockBottomBar = new UI.RockBottomBar();
            ProgressBarEmailAnnouncementsToMelronorInfo = new System.Windows.Forms.ProgressBar();
            ButtonViewAnnouncements = new UI.RockPillButton();
            ButtonEditAnnouncementsPowerPoint = new UI.RockPillButton();
            ButtonAnnouncementsHelp = new UI.RockPillButton();
            ButtonCloseAnnouncements = new UI.RockPillButton();
            ButtonEmailAnnouncements = new UI.RockPillButton();
            ButtonEmailAnnouncementsPowerPoint = new UI.RockPillButton();
            ButtonEmailAnnouncementsPdf = new UI.RockPillButton();
            PictureBoxViewAnnouncementsIcon = new System.Windows.Forms.PictureBox();
            PictureBoxEmailAnnouncementsIcon = new System.Windows.Forms.PictureBox();
            ButtonCreateAnnouncements = new UI.RockPillButton();
            PictureBoxCreateAnnouncementsIcon = new System.Windows.Forms.PictureBox();
            ProgressBarCreateAnnouncements = new System.Windows.Forms.ProgressBar();
            GroupBoxEmailCalendar = new UI.RockCardPanel();
            ButtonChurchEmail = new UI.RockPillButton();
            label10 = new System.Windows.Forms.Label();
            TextBoxAnnouncementsEmail = new System.Windows.Forms.TextBox();
            ButtonExportAsPdf = new UI.RockPillButton();
            PictureBoxExportAsPdf = new System.Windows.Forms.PictureBox();
            ButtonUploadPdfToChurchWebsite = new UI.RockPillButton();
            PictureBoxUploadPdfToChurchWebsite = new System.Windows.Forms.PictureBox();
            ButtonTeamsSchedules = new UI.RockPillButton();
            ButtonSlideFiles = new UI.RockPillButton();
            LabelTeamSlides = new System.Windows.Forms.Label();
            CheckBoxSlideNursery = new UI.RockToggle();
            CheckBoxSlideSecurity = new UI.RockToggle();
            CheckBoxSlideDeacons = new UI.RockToggle();
            CheckBoxSlideTrustees = new UI.RockToggle();
            CheckBoxSlideStaff = new UI.RockToggle();
            CheckBoxSlideMilitary = new UI.RockToggle();
            ButtonRecurringSlides = new UI.RockPillButton();
            ButtonUpcomingEvents = new UI.RockPillButton();
            ButtonHeadcount = new UI.RockPillButton();
            ButtonPreview = new UI.RockPillButton();
            ButtonCreateBulletin = new UI.RockPillButton();
            GroupBoxSlides = new UI.RockCardPanel();
            ((System.ComponentModel.ISupportInitialize)PictureBoxViewAnnouncementsIcon).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxEmailAnnouncementsIcon).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxCreateAnnouncementsIcon).BeginInit();
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).SuspendLayout();
            ((System.Windows.Forms.Control)GroupBoxSlides).SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureBoxExportAsPdf).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxUploadPdfToChurchWebsite).BeginInit();
            SuspendLayout();
            // 
            // ProgressBarEmailAnnouncementsToMelronorInfo
            // 
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).BackColor = Color.FromArgb(255, 255, 192);
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).ForeColor = Color.FromArgb(0, 192, 0);
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).Location = new Point(32, 248);
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).Name = "ProgressBarEmailAnnouncementsToMelronorInfo";
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).Size = new System.Drawing.Size(272, 20);
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).TabIndex = 209;
            ((System.Windows.Forms.Control)ProgressBarEmailAnnouncementsToMelronorInfo).Visible = false;
            // 
            // ButtonViewAnnouncements
            // 
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonViewAnnouncements).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonViewAnnouncements).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).Location = new Point(328, 12);
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).Name = "ButtonViewAnnouncements";
            ((UI.RockPillButton)ButtonViewAnnouncements).CenterText = true; ((UI.RockPillButton)ButtonViewAnnouncements).IsLight = true;
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).TabIndex = 210;
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).Text = Strings.Announcements_ButtonViewAnnouncements_Text;
            ((System.Windows.Forms.ButtonBase)ButtonViewAnnouncements).TextAlign = ContentAlignment.TopLeft;
            ((System.Windows.Forms.ButtonBase)ButtonViewAnnouncements).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonViewAnnouncements).Click += ButtonViewAnnouncements_Click;
            // 
            // ButtonEditAnnouncementsPowerPoint
            // 
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonEditAnnouncementsPowerPoint).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonEditAnnouncementsPowerPoint).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).Location = new Point(640, 12);
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).Name = "ButtonEditAnnouncementsPowerPoint";
            ((UI.RockPillButton)ButtonEditAnnouncementsPowerPoint).CenterText = true; ((UI.RockPillButton)ButtonEditAnnouncementsPowerPoint).IsLight = true;
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).TabIndex = 259;
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).Text = Strings.Announcements_ButtonEditAnnouncementsPowerPoint_Text;
            ((System.Windows.Forms.ButtonBase)ButtonEditAnnouncementsPowerPoint).TextAlign = ContentAlignment.MiddleCenter;
            ((System.Windows.Forms.ButtonBase)ButtonEditAnnouncementsPowerPoint).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonEditAnnouncementsPowerPoint).Click += ButtonEditAnnouncementsPowerPoint_Click;
            // 
            // ButtonAnnouncementsHelp
            // 
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).BackColor = Color.WhiteSmoke;
            ((System.Windows.Forms.ButtonBase)ButtonAnnouncementsHelp).FlatAppearance.BorderSize = 0;
            ((System.Windows.Forms.ButtonBase)ButtonAnnouncementsHelp).FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).ForeColor = Color.White;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).Location = new Point(944, 12);
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).Name = "ButtonAnnouncementsHelp";
            ((UI.RockPillButton)ButtonAnnouncementsHelp).CenterText = true; ((UI.RockPillButton)ButtonAnnouncementsHelp).IsDanger = true;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).ForeColor = UI.RockTheme.Danger;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).AccessibleName = Strings.Announcements_ButtonAnnouncementsHelp_AccessibleName;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).TabStop = false;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).Text = Strings.Announcements_ButtonAnnouncementsHelp_Text;
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).Size = new System.Drawing.Size(120, 48);
            ((System.Windows.Forms.Control)ButtonAnnouncementsHelp).TabIndex = 249;
            ((System.Windows.Forms.ButtonBase)ButtonAnnouncementsHelp).UseVisualStyleBackColor = false;
            // 
            // ButtonCloseAnnouncements
            // 
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).BackColor = Color.WhiteSmoke;
            ((System.Windows.Forms.ButtonBase)ButtonCloseAnnouncements).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).ForeColor = Color.DimGray;
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).Location = new Point(1076, 12);
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).Name = "ButtonCloseAnnouncements";
            ((UI.RockPillButton)ButtonCloseAnnouncements).CenterText = true; ((UI.RockPillButton)ButtonCloseAnnouncements).IsLight = true;
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).Size = new System.Drawing.Size(160, 48);
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).TabIndex = 248;
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).Text = Strings.Announcements_ButtonCloseAnnouncements_Text;
            ((System.Windows.Forms.ButtonBase)ButtonCloseAnnouncements).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonCloseAnnouncements).Click += ButtonCloseAnnouncements_Click;
            // 
            // ButtonEmailAnnouncements
            // 
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncements).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncements).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Location = new Point(324, 88);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Margin = new System.Windows.Forms.Padding(0);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Name = "ButtonEmailAnnouncements";
            ((UI.RockPillButton)ButtonEmailAnnouncements).CenterText = true; ((UI.RockPillButton)ButtonEmailAnnouncements).IsLight = true;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Size = new System.Drawing.Size(416, 48);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).TabIndex = 250;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Text = Strings.Announcements_ButtonEmailAnnouncements_Text;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncements).TextAlign = ContentAlignment.MiddleCenter;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncements).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Visible = false;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncements).Click += ButtonEmailAnnouncements_Click;
            // 
            // ButtonEmailAnnouncementsPowerPoint
            // 
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncementsPowerPoint).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncementsPowerPoint).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).Location = new Point(324, 88);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).Name = "ButtonEmailAnnouncementsPowerPoint";
            ((UI.RockPillButton)ButtonEmailAnnouncementsPowerPoint).CenterText = true; ((UI.RockPillButton)ButtonEmailAnnouncementsPowerPoint).IsLight = true;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).Size = new System.Drawing.Size(200, 48);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).TabIndex = 262;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).Text = Strings.Announcements_ButtonEmailAnnouncementsPowerPoint_Text;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncementsPowerPoint).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPowerPoint).Click += ButtonEmailAnnouncementsPowerPoint_Click;
            // 
            // ButtonEmailAnnouncementsPdf
            // 
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncementsPdf).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncementsPdf).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).Location = new Point(540, 88);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).Name = "ButtonEmailAnnouncementsPdf";
            ((UI.RockPillButton)ButtonEmailAnnouncementsPdf).CenterText = true; ((UI.RockPillButton)ButtonEmailAnnouncementsPdf).IsLight = true;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).Size = new System.Drawing.Size(200, 48);
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).TabIndex = 263;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).Text = Strings.Announcements_ButtonEmailAnnouncementsPdf_Text;
            ((System.Windows.Forms.ButtonBase)ButtonEmailAnnouncementsPdf).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonEmailAnnouncementsPdf).Click += ButtonEmailAnnouncementsPdf_Click;
            // 
            // PictureBoxViewAnnouncementsIcon
            // 
            PictureBoxViewAnnouncementsIcon.Image = Properties.Resources.document_view;
            ((System.Windows.Forms.Control)PictureBoxViewAnnouncementsIcon).Location = new Point(42, 302);
            ((System.Windows.Forms.Control)PictureBoxViewAnnouncementsIcon).Name = "PictureBoxViewAnnouncementsIcon";
            ((System.Windows.Forms.Control)PictureBoxViewAnnouncementsIcon).Size = new System.Drawing.Size(106, 99);
            PictureBoxViewAnnouncementsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            ((System.Windows.Forms.Control)PictureBoxViewAnnouncementsIcon).Visible = false;
            PictureBoxViewAnnouncementsIcon.TabIndex = 251;
            PictureBoxViewAnnouncementsIcon.TabStop = false;
            ((System.Windows.Forms.Control)PictureBoxViewAnnouncementsIcon).Click += PictureBoxViewAnnouncementsIcon_Click;
            // 
            // PictureBoxEmailAnnouncementsIcon
            // 
            PictureBoxEmailAnnouncementsIcon.Image = Properties.Resources._3bdd1b4d0702181aa67f7168ca729e2d;
            ((System.Windows.Forms.Control)PictureBoxEmailAnnouncementsIcon).Location = new Point(32, 144);
            ((System.Windows.Forms.Control)PictureBoxEmailAnnouncementsIcon).Name = "PictureBoxEmailAnnouncementsIcon";
            ((System.Windows.Forms.Control)PictureBoxEmailAnnouncementsIcon).Size = new System.Drawing.Size(96, 102);
            PictureBoxEmailAnnouncementsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            ((System.Windows.Forms.Control)PictureBoxEmailAnnouncementsIcon).Visible = false;
            PictureBoxEmailAnnouncementsIcon.TabIndex = 252;
            PictureBoxEmailAnnouncementsIcon.TabStop = false;
            ((System.Windows.Forms.Control)PictureBoxEmailAnnouncementsIcon).Click += PictureBoxEmailAnnouncementsIcon_Click;
            // 
            // ButtonCreateAnnouncements
            // 
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonCreateAnnouncements).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonCreateAnnouncements).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Location = new Point(16, 12);
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Name = "ButtonCreateAnnouncements";
            ((UI.RockPillButton)ButtonCreateAnnouncements).CenterText = true; ((UI.RockPillButton)ButtonCreateAnnouncements).IsPrimary = true;
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).ForeColor = Color.White;
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Padding = new System.Windows.Forms.Padding(150, 0, 0, 0);
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).TabIndex = 253;
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Text = Strings.Announcements_ButtonCreateAnnouncements_Text;
            ((System.Windows.Forms.ButtonBase)ButtonCreateAnnouncements).TextAlign = ContentAlignment.TopLeft;
            ((System.Windows.Forms.ButtonBase)ButtonCreateAnnouncements).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonCreateAnnouncements).Click += ButtonCreateAnnouncements_Click;
            // 
            // PictureBoxCreateAnnouncementsIcon
            // 
            PictureBoxCreateAnnouncementsIcon.Image = Properties.Resources.Untitled1;
            ((System.Windows.Forms.Control)PictureBoxCreateAnnouncementsIcon).Location = new Point(42, 23);
            ((System.Windows.Forms.Control)PictureBoxCreateAnnouncementsIcon).Name = "PictureBoxCreateAnnouncementsIcon";
            ((System.Windows.Forms.Control)PictureBoxCreateAnnouncementsIcon).Size = new System.Drawing.Size(106, 94);
            PictureBoxCreateAnnouncementsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            ((System.Windows.Forms.Control)PictureBoxCreateAnnouncementsIcon).Visible = false;
            PictureBoxCreateAnnouncementsIcon.TabIndex = 254;
            PictureBoxCreateAnnouncementsIcon.TabStop = false;
            ((System.Windows.Forms.Control)PictureBoxCreateAnnouncementsIcon).Click += PictureBoxCreateAnnouncementsIcon_Click;
            // 
            // ProgressBarCreateAnnouncements
            // 
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).BackColor = Color.FromArgb(255, 255, 192);
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).ForeColor = Color.FromArgb(0, 192, 0);
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).Location = new Point(42, 123);
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).Name = "ProgressBarCreateAnnouncements";
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).Size = new System.Drawing.Size(272, 20);
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).TabIndex = 255;
            ((System.Windows.Forms.Control)ProgressBarCreateAnnouncements).Visible = false;
            // 
            // GroupBoxEmailCalendar
            // 
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).BackColor = UI.RockTheme.Card;
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(PictureBoxUploadPdfToChurchWebsite);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(ButtonUploadPdfToChurchWebsite);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(ButtonChurchEmail);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(label10);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(TextBoxAnnouncementsEmail);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(PictureBoxEmailAnnouncementsIcon);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(ProgressBarEmailAnnouncementsToMelronorInfo);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(ButtonEmailAnnouncements);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(ButtonEmailAnnouncementsPowerPoint);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Controls.Add(ButtonEmailAnnouncementsPdf);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Font = new Font("Segoe UI", 20F);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Location = new Point(16, 76);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Name = "GroupBoxEmailCalendar";
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).Size = new System.Drawing.Size(1216, 160);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).TabIndex = 256;
            GroupBoxEmailCalendar.TabStop = false;
            GroupBoxEmailCalendar.Title = Strings.Announcements_GroupBoxEmailCalendar_Title; GroupBoxEmailCalendar.CompactTitle = true;
            // 
            // ButtonChurchEmail
            // 
            ((System.Windows.Forms.Control)ButtonChurchEmail).BackColor = Color.WhiteSmoke;
            ((System.Windows.Forms.ButtonBase)ButtonChurchEmail).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonChurchEmail).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonChurchEmail).ForeColor = Color.White;
            ((System.Windows.Forms.Control)ButtonChurchEmail).Location = new Point(16, 88);
            ((System.Windows.Forms.Control)ButtonChurchEmail).Name = "ButtonChurchEmail";
            ((UI.RockPillButton)ButtonChurchEmail).CenterText = true; ((UI.RockPillButton)ButtonChurchEmail).IsLight = true;
            ((System.Windows.Forms.Control)ButtonChurchEmail).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonChurchEmail).Size = new System.Drawing.Size(220, 48);
            ((System.Windows.Forms.Control)ButtonChurchEmail).TabIndex = 239;
            ((System.Windows.Forms.Control)ButtonChurchEmail).Text = Strings.Announcements_ButtonChurchEmail_Text;
            ((System.Windows.Forms.ButtonBase)ButtonChurchEmail).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonChurchEmail).Click += ButtonChurchEmail_Click;
            // 
            // label10
            // 
            ((System.Windows.Forms.Control)label10).AutoSize = true;
            ((System.Windows.Forms.Control)label10).Font = new Font("Segoe UI", 12F);
            ((System.Windows.Forms.Control)label10).ForeColor = Color.Black;
            ((System.Windows.Forms.Control)label10).Location = new Point(16, 42);
            ((System.Windows.Forms.Control)label10).Name = "label10";
            ((System.Windows.Forms.Control)label10).Size = new System.Drawing.Size(121, 30);
            ((System.Windows.Forms.Control)label10).TabIndex = 7;
            ((System.Windows.Forms.Control)label10).Text = Strings.Announcements_label10_Text;
            // 
            // TextBoxAnnouncementsEmail
            // 
            ((System.Windows.Forms.Control)TextBoxAnnouncementsEmail).Font = new Font("Segoe UI", 16F);
            ((System.Windows.Forms.Control)TextBoxAnnouncementsEmail).Location = new Point(168, 36);
            ((System.Windows.Forms.TextBoxBase)TextBoxAnnouncementsEmail).Multiline = true;
            ((System.Windows.Forms.Control)TextBoxAnnouncementsEmail).Name = "TextBoxAnnouncementsEmail";
            ((System.Windows.Forms.Control)TextBoxAnnouncementsEmail).Size = new System.Drawing.Size(1032, 36);
            ((System.Windows.Forms.Control)TextBoxAnnouncementsEmail).TabIndex = 0;
            // 
            // ButtonExportAsPdf
            // 
            ((System.Windows.Forms.Control)ButtonExportAsPdf).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonExportAsPdf).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonExportAsPdf).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonExportAsPdf).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonExportAsPdf).Location = new Point(952, 12);
            ((System.Windows.Forms.Control)ButtonExportAsPdf).Name = "ButtonExportAsPdf";
            ((UI.RockPillButton)ButtonExportAsPdf).CenterText = true; ((UI.RockPillButton)ButtonExportAsPdf).IsLight = true;
            ((System.Windows.Forms.Control)ButtonExportAsPdf).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonExportAsPdf).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonExportAsPdf).TabIndex = 257;
            ((System.Windows.Forms.Control)ButtonExportAsPdf).Text = Strings.Announcements_ButtonExportAsPdf_Text;
            ((System.Windows.Forms.ButtonBase)ButtonExportAsPdf).TextAlign = ContentAlignment.TopLeft;
            ((System.Windows.Forms.ButtonBase)ButtonExportAsPdf).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonExportAsPdf).Click += ButtonExportAsPdf_Click;
            // 
            // PictureBoxExportAsPdf
            // 
            PictureBoxExportAsPdf.Image = Properties.Resources.adobe_pdf_icon_logo_png_transparent;
            ((System.Windows.Forms.Control)PictureBoxExportAsPdf).Location = new Point(42, 162);
            ((System.Windows.Forms.Control)PictureBoxExportAsPdf).Name = "PictureBoxExportAsPdf";
            ((System.Windows.Forms.Control)PictureBoxExportAsPdf).Size = new System.Drawing.Size(106, 99);
            PictureBoxExportAsPdf.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            ((System.Windows.Forms.Control)PictureBoxExportAsPdf).Visible = false;
            PictureBoxExportAsPdf.TabIndex = 258;
            PictureBoxExportAsPdf.TabStop = false;
            ((System.Windows.Forms.Control)PictureBoxExportAsPdf).Click += PictureBoxExportAsPdf_Click;
            // 
            // ButtonUploadPdfToChurchWebsite
            // 
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonUploadPdfToChurchWebsite).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonUploadPdfToChurchWebsite).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Location = new Point(860, 88);
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Name = "ButtonUploadPdfToChurchWebsite";
            ((UI.RockPillButton)ButtonUploadPdfToChurchWebsite).CenterText = true; ((UI.RockPillButton)ButtonUploadPdfToChurchWebsite).IsLight = true;
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Padding = new System.Windows.Forms.Padding(150, 0, 0, 0);
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Size = new System.Drawing.Size(340, 48);
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).TabIndex = 253;
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Text = Strings.Announcements_ButtonUploadPdfToChurchWebsite_Text;
            ((System.Windows.Forms.ButtonBase)ButtonUploadPdfToChurchWebsite).TextAlign = ContentAlignment.TopLeft;
            ((System.Windows.Forms.ButtonBase)ButtonUploadPdfToChurchWebsite).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonUploadPdfToChurchWebsite).Click += ButtonUploadPdfToChurchWebsite_Click;
            // 
            // PictureBoxUploadPdfToChurchWebsite
            // 
            PictureBoxUploadPdfToChurchWebsite.Image = Properties.Resources.grok_image_03507abf_e3a0_4d4f_90a6_93703938ad0a;
            ((System.Windows.Forms.Control)PictureBoxUploadPdfToChurchWebsite).Location = new Point(32, 290);
            ((System.Windows.Forms.Control)PictureBoxUploadPdfToChurchWebsite).Name = "PictureBoxUploadPdfToChurchWebsite";
            ((System.Windows.Forms.Control)PictureBoxUploadPdfToChurchWebsite).Size = new System.Drawing.Size(106, 99);
            PictureBoxUploadPdfToChurchWebsite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            ((System.Windows.Forms.Control)PictureBoxUploadPdfToChurchWebsite).Visible = false;
            PictureBoxUploadPdfToChurchWebsite.TabIndex = 259;
            PictureBoxUploadPdfToChurchWebsite.TabStop = false;
            ((System.Windows.Forms.Control)PictureBoxUploadPdfToChurchWebsite).Click += PictureBoxUploadPdfToChurchWebsite_Click;
            // 
            // ButtonTeamsSchedules
            // 
            ButtonTeamsSchedules.CenterText = true;
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((UI.RockPillButton)ButtonTeamsSchedules).IsLight = true;
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).Location = new Point(248, 8);
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).Name = "ButtonTeamsSchedules";
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).TabIndex = 268;
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).Text = Strings.Teams_Open_Text;
            ((System.Windows.Forms.Control)ButtonTeamsSchedules).Click += ButtonTeamsSchedules_Click;
            // 
            // ButtonSlideFiles
            // 
            ButtonSlideFiles.CenterText = true;
            ((System.Windows.Forms.Control)ButtonSlideFiles).Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((UI.RockPillButton)ButtonSlideFiles).IsLight = true;
            ((System.Windows.Forms.Control)ButtonSlideFiles).Location = new Point(536, 8);
            ((System.Windows.Forms.Control)ButtonSlideFiles).Name = "ButtonSlideFiles";
            ((System.Windows.Forms.Control)ButtonSlideFiles).Size = new System.Drawing.Size(168, 48);
            ((System.Windows.Forms.Control)ButtonSlideFiles).TabIndex = 269;
            ((System.Windows.Forms.Control)ButtonSlideFiles).Text = Strings.Get("Announcements_ButtonSlideFiles_Text");
            ((System.Windows.Forms.Control)ButtonSlideFiles).Click += ButtonSlideFiles_Click;
            // 
            // LabelTeamSlides
            // 
            ((System.Windows.Forms.Control)LabelTeamSlides).Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)LabelTeamSlides).Location = new Point(16, 90);
            ((System.Windows.Forms.Control)LabelTeamSlides).Name = "LabelTeamSlides";
            ((System.Windows.Forms.Control)LabelTeamSlides).Size = new System.Drawing.Size(1184, 22);
            ((System.Windows.Forms.Control)LabelTeamSlides).TabIndex = 269;
            ((System.Windows.Forms.Control)LabelTeamSlides).Text = Strings.Announcements_TeamSlidesHint_Text;
            // 
            // CheckBoxSlideNursery
            // 
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).Location = new Point(16, 116);
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).Name = "CheckBoxSlideNursery";
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).Size = new System.Drawing.Size(280, 40);
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).TabIndex = 270;
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).Tag = "nursery";
            ((System.Windows.Forms.Control)CheckBoxSlideNursery).Text = Strings.Nursery_Form_Text;
            CheckBoxSlideNursery.CheckedChanged += TeamSlide_CheckedChanged;
            // 
            // CheckBoxSlideSecurity
            // 
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).Location = new Point(468, 116);
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).Name = "CheckBoxSlideSecurity";
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).Size = new System.Drawing.Size(280, 40);
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).TabIndex = 271;
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).Tag = "security";
            ((System.Windows.Forms.Control)CheckBoxSlideSecurity).Text = Strings.Security_Form_Text;
            CheckBoxSlideSecurity.CheckedChanged += TeamSlide_CheckedChanged;
            // 
            // CheckBoxSlideDeacons
            // 
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).Location = new Point(920, 116);
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).Name = "CheckBoxSlideDeacons";
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).Size = new System.Drawing.Size(280, 40);
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).TabIndex = 272;
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).Tag = "deacons";
            ((System.Windows.Forms.Control)CheckBoxSlideDeacons).Text = Strings.Deacon_Form_Text;
            CheckBoxSlideDeacons.CheckedChanged += TeamSlide_CheckedChanged;
            // 
            // CheckBoxSlideTrustees
            // 
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).Location = new Point(16, 164);
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).Name = "CheckBoxSlideTrustees";
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).Size = new System.Drawing.Size(280, 40);
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).TabIndex = 273;
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).Tag = "trustees";
            ((System.Windows.Forms.Control)CheckBoxSlideTrustees).Text = Strings.Trustee_Form_Text;
            CheckBoxSlideTrustees.CheckedChanged += TeamSlide_CheckedChanged;
            // 
            // CheckBoxSlideStaff
            // 
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).Location = new Point(468, 164);
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).Name = "CheckBoxSlideStaff";
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).Size = new System.Drawing.Size(280, 40);
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).TabIndex = 274;
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).Tag = "staff";
            ((System.Windows.Forms.Control)CheckBoxSlideStaff).Text = Strings.Staff_Form_Text;
            CheckBoxSlideStaff.CheckedChanged += TeamSlide_CheckedChanged;
            // 
            // CheckBoxSlideMilitary
            // 
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).Location = new Point(920, 164);
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).Name = "CheckBoxSlideMilitary";
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).Size = new System.Drawing.Size(280, 40);
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).TabIndex = 275;
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).Tag = "military";
            ((System.Windows.Forms.Control)CheckBoxSlideMilitary).Text = Strings.Military_Form_Text;
            CheckBoxSlideMilitary.CheckedChanged += TeamSlide_CheckedChanged;
            // 
            // ButtonRecurringSlides
            // 
            ((System.Windows.Forms.Control)ButtonRecurringSlides).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonRecurringSlides).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonRecurringSlides).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonRecurringSlides).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonRecurringSlides).Location = new Point(16, 36);
            ((System.Windows.Forms.Control)ButtonRecurringSlides).Name = "ButtonRecurringSlides";
            ((UI.RockPillButton)ButtonRecurringSlides).CenterText = true; ((UI.RockPillButton)ButtonRecurringSlides).IsLight = true;
            ((System.Windows.Forms.Control)ButtonRecurringSlides).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonRecurringSlides).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonRecurringSlides).TabIndex = 263;
            ((System.Windows.Forms.Control)ButtonRecurringSlides).Text = Strings.Announcements_ButtonRecurringSlides_Text;
            ((System.Windows.Forms.ButtonBase)ButtonRecurringSlides).TextAlign = ContentAlignment.MiddleCenter;
            ((System.Windows.Forms.ButtonBase)ButtonRecurringSlides).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonRecurringSlides).Click += ButtonRecurringSlides_Click;
            // 
            // ButtonUpcomingEvents
            // 
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonUpcomingEvents).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonUpcomingEvents).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).Location = new Point(468, 36);
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).Name = "ButtonUpcomingEvents";
            ((UI.RockPillButton)ButtonUpcomingEvents).CenterText = true; ((UI.RockPillButton)ButtonUpcomingEvents).IsLight = true;
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).TabIndex = 264;
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).Text = Strings.Announcements_ButtonUpcomingEvents_Text;
            ((System.Windows.Forms.ButtonBase)ButtonUpcomingEvents).TextAlign = ContentAlignment.MiddleCenter;
            ((System.Windows.Forms.ButtonBase)ButtonUpcomingEvents).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonUpcomingEvents).Click += ButtonUpcomingEvents_Click;
            // 
            // ButtonHeadcount
            // 
            ((System.Windows.Forms.Control)ButtonHeadcount).BackColor = Color.NavajoWhite;
            ((System.Windows.Forms.ButtonBase)ButtonHeadcount).FlatAppearance.MouseDownBackColor = Color.Black;
            ((System.Windows.Forms.ButtonBase)ButtonHeadcount).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonHeadcount).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonHeadcount).Location = new Point(920, 36);
            ((System.Windows.Forms.Control)ButtonHeadcount).Name = "ButtonHeadcount";
            ((UI.RockPillButton)ButtonHeadcount).CenterText = true; ((UI.RockPillButton)ButtonHeadcount).IsLight = true;
            ((System.Windows.Forms.Control)ButtonHeadcount).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonHeadcount).Size = new System.Drawing.Size(280, 48);
            ((System.Windows.Forms.Control)ButtonHeadcount).TabIndex = 265;
            ((System.Windows.Forms.Control)ButtonHeadcount).Text = Strings.Announcements_ButtonHeadcount_Text;
            ((System.Windows.Forms.ButtonBase)ButtonHeadcount).TextAlign = ContentAlignment.MiddleCenter;
            ((System.Windows.Forms.ButtonBase)ButtonHeadcount).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonHeadcount).Click += ButtonHeadcount_Click;
            // 
            // ButtonPreview
            // 
            ((System.Windows.Forms.ButtonBase)ButtonPreview).FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ((System.Windows.Forms.Control)ButtonPreview).Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)ButtonPreview).ForeColor = UI.RockTheme.Header;
            ((UI.RockPillButton)ButtonPreview).IsLight = true;
            ((System.Windows.Forms.Control)ButtonPreview).Location = new Point(16, 12);
            ((System.Windows.Forms.Control)ButtonPreview).Name = "ButtonPreview";
            ((UI.RockPillButton)ButtonPreview).CenterText = true;
            ((System.Windows.Forms.Control)ButtonPreview).Size = new System.Drawing.Size(220, 48);
            ((System.Windows.Forms.Control)ButtonPreview).TabIndex = 266;
            ((System.Windows.Forms.Control)ButtonPreview).Text = Strings.Announcements_ButtonPreview_Text;
            ((System.Windows.Forms.ButtonBase)ButtonPreview).UseVisualStyleBackColor = false;
            ((System.Windows.Forms.Control)ButtonPreview).Click += ButtonPreview_Click;
            // 
            // ButtonCreateBulletin
            // 
            ButtonCreateBulletin.CenterText = true;
            ((System.Windows.Forms.Control)ButtonCreateBulletin).Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((UI.RockPillButton)ButtonCreateBulletin).IsLight = true;
            ((System.Windows.Forms.Control)ButtonCreateBulletin).ForeColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)ButtonCreateBulletin).Location = new Point(588, 12);
            ((System.Windows.Forms.Control)ButtonCreateBulletin).Name = "ButtonCreateBulletin";
            ((System.Windows.Forms.Control)ButtonCreateBulletin).Size = new System.Drawing.Size(168, 48);
            ((System.Windows.Forms.Control)ButtonCreateBulletin).TabIndex = 276;
            ((System.Windows.Forms.Control)ButtonCreateBulletin).Text = Strings.Get("Announcements_ButtonCreateBulletin_Text");
            ((System.Windows.Forms.Control)ButtonCreateBulletin).Click += ButtonCreateBulletin_Click;
            // 
            // GroupBoxSlides
            // 
            ((System.Windows.Forms.Control)GroupBoxSlides).BackColor = UI.RockTheme.Card;
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(LabelTeamSlides);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(CheckBoxSlideNursery);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(CheckBoxSlideSecurity);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(CheckBoxSlideDeacons);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(CheckBoxSlideTrustees);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(CheckBoxSlideStaff);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(CheckBoxSlideMilitary);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(ButtonRecurringSlides);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(ButtonUpcomingEvents);
            ((System.Windows.Forms.Control)GroupBoxSlides).Controls.Add(ButtonHeadcount);
            ((System.Windows.Forms.Control)GroupBoxSlides).Font = new Font("Segoe UI", 20F);
            ((System.Windows.Forms.Control)GroupBoxSlides).Location = new Point(16, 252);
            ((System.Windows.Forms.Control)GroupBoxSlides).Name = "GroupBoxSlides";
            ((System.Windows.Forms.Control)GroupBoxSlides).Size = new System.Drawing.Size(1216, 224);
            ((System.Windows.Forms.Control)GroupBoxSlides).TabIndex = 267;
            GroupBoxSlides.TabStop = false;
            GroupBoxSlides.Title = Strings.Announcements_GroupBoxSlides_Title; GroupBoxSlides.CompactTitle = true;
            RockHeaderBar = new UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            ((System.Windows.Forms.Control)RockHeaderBar).SuspendLayout();
            ((System.Windows.Forms.Control)PanelBody).SuspendLayout();
            ((System.Windows.Forms.Control)RockBottomBar).SuspendLayout();
            // 
            // RockHeaderBar
            // 
            ((System.Windows.Forms.Control)RockHeaderBar).BackColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)RockHeaderBar).Controls.Add(LabelBrand);
            ((System.Windows.Forms.Control)RockHeaderBar).Controls.Add(ButtonTeamsSchedules);
            ((System.Windows.Forms.Control)RockHeaderBar).Controls.Add(ButtonSlideFiles);
            ((System.Windows.Forms.Control)RockHeaderBar).Controls.Add(LabelPageTitle);
            ((System.Windows.Forms.Control)RockHeaderBar).Dock = System.Windows.Forms.DockStyle.Top;
            ((System.Windows.Forms.Control)RockHeaderBar).ForeColor = UI.RockTheme.HeaderText;
            ((System.Windows.Forms.Control)RockHeaderBar).Location = new Point(0, 0);
            ((System.Windows.Forms.Control)RockHeaderBar).Name = "RockHeaderBar";
            ((System.Windows.Forms.Control)RockHeaderBar).Size = new System.Drawing.Size(1248, 64);
            ((System.Windows.Forms.Control)RockHeaderBar).TabIndex = 0;
            // 
            // LabelBrand
            // 
            ((System.Windows.Forms.Control)LabelBrand).BackColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)LabelBrand).Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)LabelBrand).ForeColor = UI.RockTheme.HeaderText;
            ((System.Windows.Forms.Control)LabelBrand).Location = new Point(20, 16);
            ((System.Windows.Forms.Control)LabelBrand).Name = "LabelBrand";
            ((System.Windows.Forms.Control)LabelBrand).Size = new System.Drawing.Size(220, 32);
            ((System.Windows.Forms.Control)LabelBrand).TabIndex = 0;
            ((System.Windows.Forms.Control)LabelBrand).Text = Strings.Announcements_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            ((System.Windows.Forms.Control)LabelPageTitle).BackColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)LabelPageTitle).Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ((System.Windows.Forms.Control)LabelPageTitle).ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.AutoEllipsis = true;
            ((System.Windows.Forms.Control)LabelPageTitle).Location = new Point(712, 14);
            ((System.Windows.Forms.Control)LabelPageTitle).Name = "LabelPageTitle";
            ((System.Windows.Forms.Control)LabelPageTitle).Size = new System.Drawing.Size(520, 36);
            ((System.Windows.Forms.Control)LabelPageTitle).TabIndex = 1;
            ((System.Windows.Forms.Control)LabelPageTitle).Text = Strings.Announcements_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            ((System.Windows.Forms.Control)PanelBody).BackColor = UI.RockTheme.Page;
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(GroupBoxSlides);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(PictureBoxExportAsPdf);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(ButtonExportAsPdf);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(GroupBoxEmailCalendar);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(ProgressBarCreateAnnouncements);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(PictureBoxCreateAnnouncementsIcon);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(ButtonCreateAnnouncements);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(PictureBoxViewAnnouncementsIcon);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(ButtonEditAnnouncementsPowerPoint);
            ((System.Windows.Forms.Control)PanelBody).Controls.Add(ButtonViewAnnouncements);
            ((System.Windows.Forms.Control)PanelBody).Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.Windows.Forms.Control)PanelBody).Location = new Point(0, 64);
            ((System.Windows.Forms.Control)PanelBody).Name = "PanelBody";
            ((System.Windows.Forms.Control)PanelBody).Size = new System.Drawing.Size(1248, 488);
            ((System.Windows.Forms.Control)PanelBody).TabIndex = 1;
            // 
            // RockBottomBar
            // 
            ((System.Windows.Forms.Control)RockBottomBar).BackColor = UI.RockTheme.Header;
            ((System.Windows.Forms.Control)RockBottomBar).Controls.Add(ButtonCloseAnnouncements);
            ((System.Windows.Forms.Control)RockBottomBar).Controls.Add(ButtonPreview);
            ((System.Windows.Forms.Control)RockBottomBar).Controls.Add(ButtonCreateBulletin);
            ((System.Windows.Forms.Control)RockBottomBar).Controls.Add(ButtonAnnouncementsHelp);
            ((System.Windows.Forms.Control)RockBottomBar).Dock = System.Windows.Forms.DockStyle.Bottom;
            ((System.Windows.Forms.Control)RockBottomBar).ForeColor = UI.RockTheme.HeaderText;
            ((System.Windows.Forms.Control)RockBottomBar).Location = new Point(0, 552);
            ((System.Windows.Forms.Control)RockBottomBar).Name = "RockBottomBar";
            ((System.Windows.Forms.Control)RockBottomBar).Size = new System.Drawing.Size(1248, 72);
            ((System.Windows.Forms.Control)RockBottomBar).TabIndex = 2;
            // 
            // FormAnnouncements
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            ClientSize = new Size(1248, 624);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAnnouncements";
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ActiveControl = TextBoxAnnouncementsEmail;
            Text = Strings.Announcements_Form_Text;
            ((System.ComponentModel.ISupportInitialize)PictureBoxViewAnnouncementsIcon).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxEmailAnnouncementsIcon).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxCreateAnnouncementsIcon).EndInit();
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).ResumeLayout(false);
            ((System.Windows.Forms.Control)GroupBoxEmailCalendar).PerformLayout();
            ((System.Windows.Forms.Control)GroupBoxSlides).ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)PictureBoxExportAsPdf).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxUploadPdfToChurchWebsite).EndInit();
            ((System.Windows.Forms.Control)RockHeaderBar).ResumeLayout(false);
            ((System.Windows.Forms.Control)PanelBody).ResumeLayout(false);
            ((System.Windows.Forms.Control)RockBottomBar).ResumeLayout(false);
            ((System.Windows.Forms.Control)PanelBody).PerformLayout();
            ResumeLayout(false);
        }

        #endregion

    }
}
