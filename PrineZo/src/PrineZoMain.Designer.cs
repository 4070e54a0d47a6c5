namespace PrineZo
{
    using System.Drawing;
    using System.Windows.Forms;
    using PrineZo.UI;

    /// <summary>
    /// Main shell form: header bar on top, 3-column card button grid in the centre,
    /// bottom bar at the bottom.
    /// </summary>
    public sealed partial class PrineZoMain : Form
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            // ── RockHeaderBar (Tier-1 chrome, 94px) ──────────────────────
            RockHeaderBar = new RockHeaderBar();
            LabelVerseOfTheDay = new RockVerseLabel();
            FlowHeaderLeft = new FlowLayoutPanel();
            PictureBoxChurchLogo = new PictureBox();
            LabelMinistryName = new Label();
            PanelRefreshHost = new Panel();
            ButtonReloadForm = new RockPillButton();
            LabelFormsMailboxWarning = new Label();
            PictureBoxPrineZoLogo = new PictureBox();
            LabelAppName = new Label();
            PictureBoxHeaderGraphic = new PictureBox();

            // ── Main frame ───────────────────────────────────────────────
            TableMainFrame = new TableLayoutPanel();
            TableMainMenu = new TableLayoutPanel();

            // ── Menu card buttons ────────────────────────────────────────
            ButtonMainVisitor = new RockCardButton();
            ButtonMainMonthlyCalendar = new RockCardButton();
            ButtonMainAnnoucements = new RockCardButton();
            ButtonMainChildCheckin = new RockCardButton();
            ButtonMainPrayerRequests = new RockCardButton();
            ButtonMainSermonNotes = new RockCardButton();
            ButtonPeople = new RockCardButton();
            ButtonDirectory = new RockCardButton();
            ButtonMainFacilities = new RockCardButton();
            ButtonMainContact = new RockCardButton();
            ButtonMainNotifications = new RockCardButton();
            ButtonSundaySchoolClasses = new RockCardButton();
            ButtonLiveStream = new RockCardButton();
            ButtonMainWebsite = new RockCardButton();
            TableBrandHelp = new TableLayoutPanel();
            ButtonPrineZoWordmark = new RockCardButton();
            ButtonHelp = new RockCardButton();
            ContextMenuStripHelp = new ContextMenuStrip(components);
            MenuItemOpenHelp = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemInstallWebsitePlugin = new System.Windows.Forms.ToolStripMenuItem();
            MenuItemEnterLicense = new System.Windows.Forms.ToolStripMenuItem();
            ButtonMainMediaLibrary = new RockCardButton();

            // ── Church Clerk + Developer pair ──────────────────────────
            TableClerkDeveloper = new TableLayoutPanel();
            ButtonChurchClerk = new RockCardButton();
            ButtonDeveloper = new RockCardButton();
            ButtonFeedback = new RockCardButton();

            // ── RockBottomBar (Tier-2 status bar, 58px) ──────────────────
            RockBottomBar = new RockBottomBar();
            FlowBottomPills = new FlowLayoutPanel();
            PictureBoxSignedInUser = new PictureBox();
            LabelLoggedInUserName = new Label();
            ButtonLogIn = new RockPillButton();
            ButtonChangePassword = new RockPillButton();
            ButtonSettings = new RockPillButton();
            ButtonOffering = new RockPillButton();
            ButtonExpenses = new RockPillButton();
            ButtonApplicationSettings = new RockPillButton();
            PanelExitHost = new Panel();
            ButtonClose = new RockPillButton();

            ToolTip = new ToolTip(components);

            // ── RockHeaderBar layout ─────────────────────────────────────
            RockHeaderBar.SuspendLayout();

            // FlowHeaderLeft: logo + ministry-name text. Container-class layout.
            FlowHeaderLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureBoxChurchLogo).BeginInit();
            PanelRefreshHost.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureBoxPrineZoLogo).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxHeaderGraphic).BeginInit();
            TableMainFrame.SuspendLayout();
            TableMainMenu.SuspendLayout();
            TableBrandHelp.SuspendLayout();
            ContextMenuStripHelp.SuspendLayout();
            TableClerkDeveloper.SuspendLayout();
            RockBottomBar.SuspendLayout();
            FlowBottomPills.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureBoxSignedInUser).BeginInit();
            PanelExitHost.SuspendLayout();
            SuspendLayout();

            PictureBoxChurchLogo.BackColor = Color.FromArgb(15, 37, 71);
            PictureBoxChurchLogo.Location = new Point(8, 8);
            PictureBoxChurchLogo.Margin = new Padding(0, 0, 8, 0);
            PictureBoxChurchLogo.Name = "PictureBoxChurchLogo";
            PictureBoxChurchLogo.Size = new Size(84, 84);
            PictureBoxChurchLogo.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxChurchLogo.TabIndex = 4;
            PictureBoxChurchLogo.TabStop = false;
            PictureBoxChurchLogo.Cursor = Cursors.Hand;
            PictureBoxChurchLogo.Click += PictureBoxChurchLogo_Click;

            LabelMinistryName.AutoEllipsis = true;
            LabelMinistryName.BackColor = Color.FromArgb(15, 37, 71);
            LabelMinistryName.Cursor = Cursors.Hand;
            LabelMinistryName.Font = new Font("Segoe UI Semibold", 15F);
            LabelMinistryName.ForeColor = Color.White;
            LabelMinistryName.Location = new Point(100, 22);
            LabelMinistryName.Margin = new Padding(0, 14, 8, 14);
            LabelMinistryName.MaximumSize = new Size(220, 0);
            LabelMinistryName.Name = "LabelMinistryName";
            LabelMinistryName.Size = new Size(210, 56);
            LabelMinistryName.TabIndex = 7;
            LabelMinistryName.TextAlign = ContentAlignment.MiddleLeft;
            LabelMinistryName.Visible = false;
            LabelMinistryName.Click += PictureBoxChurchLogo_Click;

            FlowHeaderLeft.AutoSize = true;
            FlowHeaderLeft.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowHeaderLeft.BackColor = Color.FromArgb(15, 37, 71);
            FlowHeaderLeft.Dock = DockStyle.Left;
            FlowHeaderLeft.MaximumSize = new Size(360, 0);
            FlowHeaderLeft.WrapContents = false;
            FlowHeaderLeft.Padding = new Padding(8, 8, 4, 8);
            FlowHeaderLeft.Margin = new Padding(0);
            FlowHeaderLeft.Controls.Add(PictureBoxChurchLogo);
            FlowHeaderLeft.Controls.Add(LabelMinistryName);
            FlowHeaderLeft.Location = new Point(0, 0);
            FlowHeaderLeft.Name = "FlowHeaderLeft";
            FlowHeaderLeft.Size = new Size(322, 58);
            FlowHeaderLeft.TabIndex = 6;
            FlowHeaderLeft.ResumeLayout(false);

            // PanelRefreshHost — wrapper around ButtonReloadForm, docked to
            // the right edge of the header.
            PanelRefreshHost.BackColor = Color.FromArgb(15, 37, 71);
            PanelRefreshHost.Controls.Add(ButtonReloadForm);
            PanelRefreshHost.Dock = DockStyle.Right;
            PanelRefreshHost.Margin = new Padding(0);
            PanelRefreshHost.Location = new Point(1193, 0);
            PanelRefreshHost.Name = "PanelRefreshHost";
            PanelRefreshHost.Size = new Size(88, 58);
            PanelRefreshHost.TabIndex = 9;

            // ButtonReloadForm
            ButtonReloadForm.AccessibleName = "Refresh";
            ButtonReloadForm.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonReloadForm.BackColor = Color.FromArgb(15, 37, 71);
            ButtonReloadForm.FlatStyle = FlatStyle.Flat;
            ButtonReloadForm.Font = new Font("Segoe UI Semibold", 11F);
            ButtonReloadForm.ForeColor = Color.White;
            ButtonReloadForm.Icon = Properties.Resources.LucideRefreshCw;
            ButtonReloadForm.Location = new Point(12, 18);
            ButtonReloadForm.Name = "ButtonReloadForm";
            ButtonReloadForm.Size = new Size(64, 64);
            ButtonReloadForm.TabIndex = 5;
            ToolTip.SetToolTip(ButtonReloadForm, "Refresh the main menu.");
            ButtonReloadForm.UseMnemonic = false;
            ButtonReloadForm.UseVisualStyleBackColor = false;
            ButtonReloadForm.Click += ButtonReloadForm_Click;

            // LabelFormsMailboxWarning
            LabelFormsMailboxWarning.BackColor = Color.FromArgb(254, 226, 168);
            LabelFormsMailboxWarning.Dock = DockStyle.Bottom;
            LabelFormsMailboxWarning.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFormsMailboxWarning.ForeColor = Color.FromArgb(120, 53, 15);
            LabelFormsMailboxWarning.Location = new Point(0, 58);
            LabelFormsMailboxWarning.Name = "LabelFormsMailboxWarning";
            LabelFormsMailboxWarning.Padding = new Padding(12, 4, 12, 4);
            LabelFormsMailboxWarning.Size = new Size(1281, 36);
            LabelFormsMailboxWarning.TabIndex = 10;
            LabelFormsMailboxWarning.Text = "Website forms are not arriving: offline";
            LabelFormsMailboxWarning.TextAlign = ContentAlignment.MiddleLeft;
            LabelFormsMailboxWarning.Visible = false;

            // PictureBoxPrineZoLogo — hidden.
            PictureBoxPrineZoLogo.BackColor = Color.FromArgb(15, 37, 71);
            PictureBoxPrineZoLogo.Image = Properties.Resources.PrineZoLogo;
            PictureBoxPrineZoLogo.Location = new Point(0, 0);
            PictureBoxPrineZoLogo.Name = "PictureBoxPrineZoLogo";
            PictureBoxPrineZoLogo.Size = new Size(36, 36);
            PictureBoxPrineZoLogo.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxPrineZoLogo.TabIndex = 1;
            PictureBoxPrineZoLogo.TabStop = false;
            PictureBoxPrineZoLogo.Visible = false;
            PictureBoxPrineZoLogo.Click += PictureBoxPrineZoLogo_Click;

            // LabelAppName — hidden.
            LabelAppName.AutoSize = true;
            LabelAppName.Font = new Font("Segoe UI Semibold", 18F);
            LabelAppName.Location = new Point(0, 0);
            LabelAppName.Name = "LabelAppName";
            LabelAppName.Size = new Size(356, 32);
            LabelAppName.TabIndex = 2;
            LabelAppName.Text = "LorleVel™ Ministry Management";
            LabelAppName.Visible = false;

            // PictureBoxHeaderGraphic — hidden banner slot.
            PictureBoxHeaderGraphic.BackColor = Color.FromArgb(15, 37, 71);
            PictureBoxHeaderGraphic.Image = Properties.Resources.MelronorHeaderGraphic;
            PictureBoxHeaderGraphic.Location = new Point(0, 0);
            PictureBoxHeaderGraphic.Name = "PictureBoxHeaderGraphic";
            PictureBoxHeaderGraphic.Size = new Size(120, 56);
            PictureBoxHeaderGraphic.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxHeaderGraphic.TabIndex = 3;
            PictureBoxHeaderGraphic.TabStop = false;
            PictureBoxHeaderGraphic.Visible = false;
            PictureBoxHeaderGraphic.Click += PictureBoxChurchLogo_Click;

            // LabelVerseOfTheDay — RockVerseLabel
            LabelVerseOfTheDay.BackColor = Color.FromArgb(15, 37, 71);
            LabelVerseOfTheDay.Dock = DockStyle.Fill;
            LabelVerseOfTheDay.Font = new Font("Segoe UI", 13F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            LabelVerseOfTheDay.ForeColor = Color.White;
            LabelVerseOfTheDay.Location = new Point(322, 0);
            LabelVerseOfTheDay.Margin = new Padding(8, 6, 8, 6);
            LabelVerseOfTheDay.MaximumSize = new Size(650, 0);
            LabelVerseOfTheDay.Name = "LabelVerseOfTheDay";
            LabelVerseOfTheDay.Padding = new Padding(8, 4, 8, 4);
            LabelVerseOfTheDay.Size = new Size(650, 58);
            LabelVerseOfTheDay.TabIndex = 8;
            LabelVerseOfTheDay.TextAlign = ContentAlignment.MiddleCenter;

            // RockHeaderBar — Dock the inner controls so the chrome resizes
            // gracefully with content (verse text up to 650 px wide, refresh
            // pill on the right).
            RockHeaderBar.BackColor = Color.FromArgb(15, 37, 71);
            RockHeaderBar.Controls.Add(LabelVerseOfTheDay);
            RockHeaderBar.Controls.Add(FlowHeaderLeft);
            RockHeaderBar.Controls.Add(PanelRefreshHost);
            RockHeaderBar.Controls.Add(LabelFormsMailboxWarning);
            RockHeaderBar.Dock = DockStyle.Fill;
            RockHeaderBar.ForeColor = Color.White;
            RockHeaderBar.Location = new Point(3, 3);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1281, 94);
            RockHeaderBar.TabIndex = 0;
            RockHeaderBar.ResumeLayout(false);
            RockHeaderBar.PerformLayout();

            // ── TableMainFrame ────────────────────────────────────────────
            TableMainFrame.BackColor = Color.FromArgb(233, 239, 248);
            TableMainFrame.ColumnCount = 1;
            TableMainFrame.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            TableMainFrame.Controls.Add(TableMainMenu, 0, 1);
            TableMainFrame.Controls.Add(RockBottomBar, 0, 2);
            TableMainFrame.Controls.Add(RockHeaderBar, 0, 0);
            TableMainFrame.Dock = DockStyle.Fill;
            TableMainFrame.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            TableMainFrame.Location = new Point(0, 0);
            TableMainFrame.Name = "TableMainFrame";
            TableMainFrame.Margin = new Padding(0);
            TableMainFrame.RowCount = 3;
            TableMainFrame.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            TableMainFrame.RowStyles.Add(new RowStyle(SizeType.Percent, 844F));
            TableMainFrame.RowStyles.Add(new RowStyle(SizeType.Percent, 64F));
            TableMainFrame.Size = new Size(1287, 1008);
            TableMainFrame.TabIndex = 0;

            // ── TableMainMenu — 3-col × 6-row grid of RockCardButtons ────
            TableMainMenu.BackColor = Color.FromArgb(233, 239, 248);
            TableMainMenu.ColumnCount = 3;
            TableMainMenu.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            TableMainMenu.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            TableMainMenu.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            TableMainMenu.Controls.Add(ButtonMainVisitor, 0, 0);
            TableMainMenu.Controls.Add(ButtonMainMonthlyCalendar, 1, 0);
            TableMainMenu.Controls.Add(ButtonMainAnnoucements, 2, 0);
            TableMainMenu.Controls.Add(ButtonMainChildCheckin, 0, 1);
            TableMainMenu.Controls.Add(ButtonMainPrayerRequests, 1, 1);
            TableMainMenu.Controls.Add(ButtonMainSermonNotes, 2, 1);
            TableMainMenu.Controls.Add(ButtonPeople, 0, 2);
            TableMainMenu.Controls.Add(ButtonDirectory, 1, 2);
            TableMainMenu.Controls.Add(ButtonMainFacilities, 2, 2);
            TableMainMenu.Controls.Add(ButtonMainContact, 0, 3);
            TableMainMenu.Controls.Add(ButtonMainNotifications, 1, 3);
            TableMainMenu.Controls.Add(ButtonSundaySchoolClasses, 2, 3);
            TableMainMenu.Controls.Add(ButtonLiveStream, 0, 4);
            TableMainMenu.Controls.Add(ButtonMainWebsite, 1, 4);
            TableMainMenu.Controls.Add(TableBrandHelp, 2, 4);
            TableMainMenu.Controls.Add(ButtonMainMediaLibrary, 0, 5);
            TableMainMenu.Controls.Add(TableClerkDeveloper, 1, 5);
            TableMainMenu.Controls.Add(ButtonFeedback, 2, 5);
            TableMainMenu.Dock = DockStyle.Fill;
            TableMainMenu.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            TableMainMenu.Location = new Point(3, 103);
            TableMainMenu.Name = "TableMainMenu";
            TableMainMenu.Padding = new Padding(16);
            TableMainMenu.RowCount = 6;
            TableMainMenu.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66667F));
            TableMainMenu.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66667F));
            TableMainMenu.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66667F));
            TableMainMenu.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66667F));
            TableMainMenu.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66667F));
            TableMainMenu.RowStyles.Add(new RowStyle(SizeType.Percent, 16.66667F));
            TableMainMenu.Size = new Size(1281, 838);
            TableMainMenu.TabIndex = 1;

            // ── Card buttons row 1: Visitor / Calendar / Announcements ───
            ButtonMainVisitor.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainVisitor.Dock = DockStyle.Fill;
            ButtonMainVisitor.FlatStyle = FlatStyle.Flat;
            ButtonMainVisitor.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainVisitor.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainVisitor.Icon = Properties.Resources.LucideUserPlus;
            ButtonMainVisitor.Location = new Point(24, 24);
            ButtonMainVisitor.Margin = new Padding(8);
            ButtonMainVisitor.Name = "ButtonMainVisitor";
            ButtonMainVisitor.Size = new Size(400, 118);
            ButtonMainVisitor.TabIndex = 10;
            ButtonMainVisitor.Text = "Visitor";
            ToolTip.SetToolTip(ButtonMainVisitor, "Register and print name tags for visitors.");
            ButtonMainVisitor.UseMnemonic = false;
            ButtonMainVisitor.UseVisualStyleBackColor = false;
            ButtonMainVisitor.Click += ButtonMainVisitor_Click;

            ButtonMainMonthlyCalendar.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainMonthlyCalendar.Dock = DockStyle.Fill;
            ButtonMainMonthlyCalendar.FlatStyle = FlatStyle.Flat;
            ButtonMainMonthlyCalendar.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainMonthlyCalendar.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainMonthlyCalendar.Icon = Properties.Resources.LucideCalendar;
            ButtonMainMonthlyCalendar.Location = new Point(440, 24);
            ButtonMainMonthlyCalendar.Margin = new Padding(8);
            ButtonMainMonthlyCalendar.Name = "ButtonMainMonthlyCalendar";
            ButtonMainMonthlyCalendar.Size = new Size(400, 118);
            ButtonMainMonthlyCalendar.TabIndex = 11;
            ButtonMainMonthlyCalendar.Text = "Calendar";
            ToolTip.SetToolTip(ButtonMainMonthlyCalendar, "Generate the monthly calendar from Google calendar, add birthdays and anniversaries to calendar.");
            ButtonMainMonthlyCalendar.UseMnemonic = false;
            ButtonMainMonthlyCalendar.UseVisualStyleBackColor = false;
            ButtonMainMonthlyCalendar.Click += ButtonMonthlyCalendar_Click;

            ButtonMainAnnoucements.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainAnnoucements.Dock = DockStyle.Fill;
            ButtonMainAnnoucements.FlatStyle = FlatStyle.Flat;
            ButtonMainAnnoucements.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainAnnoucements.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainAnnoucements.Icon = Properties.Resources.LucideMegaphone;
            ButtonMainAnnoucements.Location = new Point(856, 24);
            ButtonMainAnnoucements.Margin = new Padding(8);
            ButtonMainAnnoucements.Name = "ButtonMainAnnoucements";
            ButtonMainAnnoucements.Size = new Size(401, 118);
            ButtonMainAnnoucements.TabIndex = 12;
            ButtonMainAnnoucements.Text = "Announcements";
            ToolTip.SetToolTip(ButtonMainAnnoucements, "Create an event or announcement for the bulletin, website, or overhead announcements.");
            ButtonMainAnnoucements.UseMnemonic = false;
            ButtonMainAnnoucements.UseVisualStyleBackColor = false;
            ButtonMainAnnoucements.Click += ButtonMainAnnoucements_Click;

            // Row 2: Child Check-in / Prayer Requests / Sermon Notes
            ButtonMainChildCheckin.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainChildCheckin.Dock = DockStyle.Fill;
            ButtonMainChildCheckin.FlatStyle = FlatStyle.Flat;
            ButtonMainChildCheckin.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainChildCheckin.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainChildCheckin.Icon = Properties.Resources.LucideBaby;
            ButtonMainChildCheckin.Location = new Point(24, 158);
            ButtonMainChildCheckin.Margin = new Padding(8);
            ButtonMainChildCheckin.Name = "ButtonMainChildCheckin";
            ButtonMainChildCheckin.Size = new Size(400, 118);
            ButtonMainChildCheckin.TabIndex = 13;
            ButtonMainChildCheckin.Text = "Children";
            ToolTip.SetToolTip(ButtonMainChildCheckin, "Register, check in/out child, print name tags.");
            ButtonMainChildCheckin.UseMnemonic = false;
            ButtonMainChildCheckin.UseVisualStyleBackColor = false;
            ButtonMainChildCheckin.Click += ButtonMainChildCheckin_Click;

            ButtonMainPrayerRequests.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainPrayerRequests.Dock = DockStyle.Fill;
            ButtonMainPrayerRequests.FlatStyle = FlatStyle.Flat;
            ButtonMainPrayerRequests.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainPrayerRequests.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainPrayerRequests.Icon = Properties.Resources.LucideHeartHandshake;
            ButtonMainPrayerRequests.Location = new Point(440, 158);
            ButtonMainPrayerRequests.Margin = new Padding(8);
            ButtonMainPrayerRequests.Name = "ButtonMainPrayerRequests";
            ButtonMainPrayerRequests.Size = new Size(400, 118);
            ButtonMainPrayerRequests.TabIndex = 14;
            ButtonMainPrayerRequests.Text = "Prayer Requests";
            ToolTip.SetToolTip(ButtonMainPrayerRequests, "Generate prayer requests PowerPoint, view, add, change or delete prayer requests.");
            ButtonMainPrayerRequests.UseMnemonic = false;
            ButtonMainPrayerRequests.UseVisualStyleBackColor = false;
            ButtonMainPrayerRequests.Click += ButtonMainPrayerRequests_Click;

            ButtonMainSermonNotes.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainSermonNotes.Dock = DockStyle.Fill;
            ButtonMainSermonNotes.FlatStyle = FlatStyle.Flat;
            ButtonMainSermonNotes.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainSermonNotes.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainSermonNotes.Icon = Properties.Resources.LucideBookOpen;
            ButtonMainSermonNotes.Location = new Point(856, 158);
            ButtonMainSermonNotes.Margin = new Padding(8);
            ButtonMainSermonNotes.Name = "ButtonMainSermonNotes";
            ButtonMainSermonNotes.Size = new Size(401, 118);
            ButtonMainSermonNotes.TabIndex = 15;
            ButtonMainSermonNotes.Text = "Sermon Notes";
            ButtonMainSermonNotes.UseMnemonic = false;
            ButtonMainSermonNotes.UseVisualStyleBackColor = false;
            ButtonMainSermonNotes.Click += ButtonMainSermonNotes_Click;

            // Row 3: People / Church Directory / Facilities
            ButtonPeople.BackColor = Color.FromArgb(233, 239, 248);
            ButtonPeople.Dock = DockStyle.Fill;
            ButtonPeople.FlatStyle = FlatStyle.Flat;
            ButtonPeople.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPeople.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonPeople.Icon = Properties.Resources.LucideUsers;
            ButtonPeople.Location = new Point(24, 292);
            ButtonPeople.Margin = new Padding(8);
            ButtonPeople.Name = "ButtonPeople";
            ButtonPeople.Size = new Size(400, 118);
            ButtonPeople.TabIndex = 16;
            ButtonPeople.Text = "People";
            ButtonPeople.UseMnemonic = false;
            ButtonPeople.UseVisualStyleBackColor = false;
            ButtonPeople.Click += ButtonPeople_Click;

            ButtonDirectory.BackColor = Color.FromArgb(233, 239, 248);
            ButtonDirectory.Dock = DockStyle.Fill;
            ButtonDirectory.FlatStyle = FlatStyle.Flat;
            ButtonDirectory.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonDirectory.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonDirectory.Icon = Properties.Resources.LucideBookUser;
            ButtonDirectory.Location = new Point(440, 292);
            ButtonDirectory.Margin = new Padding(8);
            ButtonDirectory.Name = "ButtonDirectory";
            ButtonDirectory.Size = new Size(400, 118);
            ButtonDirectory.TabIndex = 17;
            ButtonDirectory.Text = "Church Directory";
            ButtonDirectory.UseMnemonic = false;
            ButtonDirectory.UseVisualStyleBackColor = false;
            ButtonDirectory.Click += ButtonDirectory_Click;

            ButtonMainFacilities.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainFacilities.Dock = DockStyle.Fill;
            ButtonMainFacilities.FlatStyle = FlatStyle.Flat;
            ButtonMainFacilities.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainFacilities.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainFacilities.Icon = Properties.Resources.LucideBuilding;
            ButtonMainFacilities.Location = new Point(856, 292);
            ButtonMainFacilities.Margin = new Padding(8);
            ButtonMainFacilities.Name = "ButtonMainFacilities";
            ButtonMainFacilities.Size = new Size(401, 118);
            ButtonMainFacilities.TabIndex = 18;
            ButtonMainFacilities.Text = "Facilities";
            ButtonMainFacilities.UseMnemonic = false;
            ButtonMainFacilities.UseVisualStyleBackColor = false;
            ButtonMainFacilities.Click += ButtonMainFacilities_Click;

            // Row 4 — Contact Us / Notifications / Sunday School
            ButtonMainContact.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainContact.Dock = DockStyle.Fill;
            ButtonMainContact.FlatStyle = FlatStyle.Flat;
            ButtonMainContact.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainContact.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainContact.Icon = Properties.Resources.LucideMail;
            ButtonMainContact.Location = new Point(24, 426);
            ButtonMainContact.Margin = new Padding(8);
            ButtonMainContact.Name = "ButtonMainContact";
            ButtonMainContact.Size = new Size(400, 118);
            ButtonMainContact.TabIndex = 19;
            ButtonMainContact.Text = "Contact Us";
            ButtonMainContact.UseMnemonic = false;
            ButtonMainContact.UseVisualStyleBackColor = false;
            ButtonMainContact.Click += ButtonMainContact_Click;

            ButtonMainNotifications.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainNotifications.Dock = DockStyle.Fill;
            ButtonMainNotifications.FlatStyle = FlatStyle.Flat;
            ButtonMainNotifications.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainNotifications.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainNotifications.Icon = Properties.Resources.LucideBell;
            ButtonMainNotifications.Location = new Point(440, 426);
            ButtonMainNotifications.Margin = new Padding(8);
            ButtonMainNotifications.Name = "ButtonMainNotifications";
            ButtonMainNotifications.Size = new Size(400, 118);
            ButtonMainNotifications.TabIndex = 20;
            ButtonMainNotifications.Text = "Notifications";
            ButtonMainNotifications.UseMnemonic = false;
            ButtonMainNotifications.UseVisualStyleBackColor = false;
            ButtonMainNotifications.Click += ButtonMainNotifications_Click;

            ButtonSundaySchoolClasses.BackColor = Color.FromArgb(233, 239, 248);
            ButtonSundaySchoolClasses.Dock = DockStyle.Fill;
            ButtonSundaySchoolClasses.FlatStyle = FlatStyle.Flat;
            ButtonSundaySchoolClasses.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSundaySchoolClasses.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonSundaySchoolClasses.Icon = Properties.Resources.LucideGraduationCap;
            ButtonSundaySchoolClasses.Location = new Point(856, 426);
            ButtonSundaySchoolClasses.Margin = new Padding(8);
            ButtonSundaySchoolClasses.Name = "ButtonSundaySchoolClasses";
            ButtonSundaySchoolClasses.Size = new Size(401, 118);
            ButtonSundaySchoolClasses.TabIndex = 21;
            ButtonSundaySchoolClasses.Text = "Sunday School";
            ButtonSundaySchoolClasses.UseMnemonic = false;
            ButtonSundaySchoolClasses.UseVisualStyleBackColor = false;
            ButtonSundaySchoolClasses.Click += ButtonSundaySchoolClasses_Click;

            // Row 5 — Live Stream / Visit Church Website / Brand + Help
            ButtonLiveStream.BackColor = Color.FromArgb(233, 239, 248);
            ButtonLiveStream.Dock = DockStyle.Fill;
            ButtonLiveStream.FlatStyle = FlatStyle.Flat;
            ButtonLiveStream.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonLiveStream.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonLiveStream.Icon = Properties.Resources.LucideVideo;
            ButtonLiveStream.Location = new Point(24, 560);
            ButtonLiveStream.Margin = new Padding(8);
            ButtonLiveStream.Name = "ButtonLiveStream";
            ButtonLiveStream.Size = new Size(400, 118);
            ButtonLiveStream.TabIndex = 22;
            ButtonLiveStream.Text = "Live Stream";
            ToolTip.SetToolTip(ButtonLiveStream, "Start, monitor, control, and stop live stream to Internet and local drive.");
            ButtonLiveStream.UseMnemonic = false;
            ButtonLiveStream.UseVisualStyleBackColor = false;
            ButtonLiveStream.Click += ButtonLiveStream_Click;

            ButtonMainWebsite.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainWebsite.Dock = DockStyle.Fill;
            ButtonMainWebsite.FlatStyle = FlatStyle.Flat;
            ButtonMainWebsite.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainWebsite.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainWebsite.Icon = Properties.Resources.LucideGlobe;
            ButtonMainWebsite.Location = new Point(440, 560);
            ButtonMainWebsite.Margin = new Padding(8);
            ButtonMainWebsite.Name = "ButtonMainWebsite";
            ButtonMainWebsite.Size = new Size(400, 118);
            ButtonMainWebsite.TabIndex = 23;
            ButtonMainWebsite.Text = "Visit Church Website";
            ToolTip.SetToolTip(ButtonMainWebsite, "Open a browser and navigate to the church webiste landing page.");
            ButtonMainWebsite.UseMnemonic = false;
            ButtonMainWebsite.UseVisualStyleBackColor = false;
            ButtonMainWebsite.Click += ButtonMainWebsite_Click;

            // ── Combined Brand + Help cell (row 4, col 2) ────────────────
            TableBrandHelp.BackColor = Color.FromArgb(233, 239, 248);
            TableBrandHelp.ColumnCount = 2;
            TableBrandHelp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            TableBrandHelp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            TableBrandHelp.Controls.Add(ButtonPrineZoWordmark, 0, 0);
            TableBrandHelp.Controls.Add(ButtonHelp, 1, 0);
            TableBrandHelp.Dock = DockStyle.Fill;
            TableBrandHelp.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            TableBrandHelp.Location = new Point(848, 552);
            TableBrandHelp.Margin = new Padding(0);
            TableBrandHelp.Name = "TableBrandHelp";
            TableBrandHelp.RowCount = 1;
            TableBrandHelp.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            TableBrandHelp.Size = new Size(417, 134);
            TableBrandHelp.TabIndex = 27;

            ButtonPrineZoWordmark.BackColor = Color.FromArgb(233, 239, 248);
            ButtonPrineZoWordmark.CenterText = true;
            ButtonPrineZoWordmark.Dock = DockStyle.Fill;
            ButtonPrineZoWordmark.FlatStyle = FlatStyle.Flat;
            ButtonPrineZoWordmark.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPrineZoWordmark.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonPrineZoWordmark.Location = new Point(8, 8);
            ButtonPrineZoWordmark.Margin = new Padding(8);
            ButtonPrineZoWordmark.Name = "ButtonPrineZoWordmark";
            ButtonPrineZoWordmark.Size = new Size(192, 118);
            ButtonPrineZoWordmark.Subtitle = "MINISTRY MANAGEMENT SOFTWARE";
            ButtonPrineZoWordmark.TabIndex = 24;
            ButtonPrineZoWordmark.Text = "LorleVel™";
            ToolTip.SetToolTip(ButtonPrineZoWordmark, "About this application.");
            ButtonPrineZoWordmark.UseMnemonic = false;
            ButtonPrineZoWordmark.UseVisualStyleBackColor = false;
            ButtonPrineZoWordmark.Click += PictureBoxPrineZoLogo_Click;

            ButtonHelp.BackColor = Color.FromArgb(233, 239, 248);
            ButtonHelp.ContextMenuStrip = ContextMenuStripHelp;
            ButtonHelp.CenterText = true;
            ButtonHelp.Dock = DockStyle.Fill;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ButtonHelp.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(216, 8);
            ButtonHelp.Margin = new Padding(8);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(193, 118);
            ButtonHelp.TabIndex = 26;
            ButtonHelp.Text = "Help";
            ButtonHelp.UseMnemonic = false;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;

            ContextMenuStripHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                MenuItemOpenHelp,
                MenuItemInstallWebsitePlugin,
                MenuItemEnterLicense
            });
            ContextMenuStripHelp.Name = "ContextMenuStripHelp";
            ContextMenuStripHelp.Size = new Size(217, 70);

            MenuItemOpenHelp.Name = "MenuItemOpenHelp";
            MenuItemOpenHelp.Size = new Size(216, 22);
            MenuItemOpenHelp.Text = "Open help";
            MenuItemOpenHelp.Click += ButtonHelp_Click;

            MenuItemInstallWebsitePlugin.Name = "MenuItemInstallWebsitePlugin";
            MenuItemInstallWebsitePlugin.Size = new Size(216, 22);
            MenuItemInstallWebsitePlugin.Text = "Install the Website Plugin…";
            MenuItemInstallWebsitePlugin.Click += MenuItemInstallWebsitePlugin_Click;

            MenuItemEnterLicense.Name = "MenuItemEnterLicense";
            MenuItemEnterLicense.Size = new Size(216, 22);
            MenuItemEnterLicense.Text = "Enter license";
            MenuItemEnterLicense.Click += MenuItemEnterLicense_Click;

            // ButtonMainMediaLibrary
            ButtonMainMediaLibrary.BackColor = Color.FromArgb(233, 239, 248);
            ButtonMainMediaLibrary.Dock = DockStyle.Fill;
            ButtonMainMediaLibrary.FlatStyle = FlatStyle.Flat;
            ButtonMainMediaLibrary.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainMediaLibrary.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonMainMediaLibrary.Icon = Properties.Resources.LucideBookOpen;
            ButtonMainMediaLibrary.Location = new Point(24, 694);
            ButtonMainMediaLibrary.Margin = new Padding(8);
            ButtonMainMediaLibrary.Name = "ButtonMainMediaLibrary";
            ButtonMainMediaLibrary.Size = new Size(400, 120);
            ButtonMainMediaLibrary.TabIndex = 28;
            ButtonMainMediaLibrary.Text = "Worship & Media";
            ToolTip.SetToolTip(ButtonMainMediaLibrary, "Opens the worship planner or the media library. The main menu stays open.");
            ButtonMainMediaLibrary.UseMnemonic = false;
            ButtonMainMediaLibrary.UseVisualStyleBackColor = false;
            ButtonMainMediaLibrary.Click += ButtonMainMediaLibrary_Click;

            // ── Church Clerk + Developer pair (row 5, col 1) ────────────
            TableClerkDeveloper.BackColor = Color.FromArgb(233, 239, 248);
            TableClerkDeveloper.ColumnCount = 2;
            TableClerkDeveloper.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            TableClerkDeveloper.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            TableClerkDeveloper.Controls.Add(ButtonChurchClerk, 0, 0);
            TableClerkDeveloper.Controls.Add(ButtonDeveloper, 1, 0);
            TableClerkDeveloper.Dock = DockStyle.Fill;
            TableClerkDeveloper.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            TableClerkDeveloper.Location = new Point(432, 686);
            TableClerkDeveloper.Margin = new Padding(0);
            TableClerkDeveloper.Name = "TableClerkDeveloper";
            TableClerkDeveloper.RowCount = 1;
            TableClerkDeveloper.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            TableClerkDeveloper.Size = new Size(416, 136);
            TableClerkDeveloper.TabIndex = 29;

            ButtonChurchClerk.BackColor = Color.FromArgb(233, 239, 248);
            ButtonChurchClerk.Dock = DockStyle.Fill;
            ButtonChurchClerk.FlatStyle = FlatStyle.Flat;
            ButtonChurchClerk.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonChurchClerk.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonChurchClerk.Icon = Properties.Resources.LucideUser;
            ButtonChurchClerk.Location = new Point(8, 8);
            ButtonChurchClerk.Margin = new Padding(8);
            ButtonChurchClerk.Name = "ButtonChurchClerk";
            ButtonChurchClerk.Size = new Size(192, 120);
            ButtonChurchClerk.TabIndex = 29;
            ButtonChurchClerk.Text = "Church \r\nClerk";
            ToolTip.SetToolTip(ButtonChurchClerk, "Open Church Clerk to set who receives official documents and which duties are due.");
            ButtonChurchClerk.UseMnemonic = false;
            ButtonChurchClerk.UseVisualStyleBackColor = false;
            ButtonChurchClerk.Visible = false;
            ButtonChurchClerk.Click += ButtonChurchClerk_Click;

            ButtonDeveloper.BackColor = Color.FromArgb(233, 239, 248);
            ButtonDeveloper.Dock = DockStyle.Fill;
            ButtonDeveloper.FlatStyle = FlatStyle.Flat;
            ButtonDeveloper.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonDeveloper.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonDeveloper.Icon = Properties.Resources.LucideSettings;
            ButtonDeveloper.Location = new Point(216, 8);
            ButtonDeveloper.Margin = new Padding(8);
            ButtonDeveloper.Name = "ButtonDeveloper";
            ButtonDeveloper.Size = new Size(192, 120);
            ButtonDeveloper.TabIndex = 30;
            ButtonDeveloper.Text = "Devel\r\n-oper";
            ToolTip.SetToolTip(ButtonDeveloper, "Developer tools for this account.");
            ButtonDeveloper.UseMnemonic = false;
            ButtonDeveloper.UseVisualStyleBackColor = false;
            ButtonDeveloper.Visible = false;
            ButtonDeveloper.Click += ButtonDeveloper_Click;

            // ButtonFeedback
            ButtonFeedback.BackColor = Color.FromArgb(233, 239, 248);
            ButtonFeedback.Dock = DockStyle.Fill;
            ButtonFeedback.FlatStyle = FlatStyle.Flat;
            ButtonFeedback.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonFeedback.ForeColor = Color.FromArgb(15, 23, 42);
            ButtonFeedback.Icon = Properties.Resources.LucideBell;
            ButtonFeedback.Location = new Point(856, 694);
            ButtonFeedback.Margin = new Padding(8);
            ButtonFeedback.Name = "ButtonFeedback";
            ButtonFeedback.Size = new Size(401, 120);
            ButtonFeedback.TabIndex = 30;
            ButtonFeedback.Text = "Report a Bug / Request a Feature";
            ToolTip.SetToolTip(ButtonFeedback, "Send a bug or a feature request to the developers.");
            ButtonFeedback.UseMnemonic = false;
            ButtonFeedback.UseVisualStyleBackColor = false;
            ButtonFeedback.Visible = false;
            ButtonFeedback.Click += ButtonFeedback_Click;

            // ── RockBottomBar (Tier-2 status bar) ────────────────────────
            RockBottomBar.BackColor = Color.FromArgb(15, 37, 71);
            RockBottomBar.Controls.Add(FlowBottomPills);
            RockBottomBar.Controls.Add(PanelExitHost);
            RockBottomBar.Dock = DockStyle.Fill;
            RockBottomBar.ForeColor = Color.White;
            RockBottomBar.Location = new Point(3, 947);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1281, 58);
            RockBottomBar.TabIndex = 2;

            // FlowBottomPills
            FlowBottomPills.BackColor = Color.FromArgb(15, 37, 71);
            FlowBottomPills.Controls.Add(PictureBoxSignedInUser);
            FlowBottomPills.Controls.Add(LabelLoggedInUserName);
            FlowBottomPills.Controls.Add(ButtonLogIn);
            FlowBottomPills.Controls.Add(ButtonChangePassword);
            FlowBottomPills.Controls.Add(ButtonSettings);
            FlowBottomPills.Controls.Add(ButtonOffering);
            FlowBottomPills.Controls.Add(ButtonExpenses);
            FlowBottomPills.Controls.Add(ButtonApplicationSettings);
            FlowBottomPills.Dock = DockStyle.Fill;
            FlowBottomPills.Location = new Point(0, 0);
            FlowBottomPills.Margin = new Padding(0);
            FlowBottomPills.Name = "FlowBottomPills";
            FlowBottomPills.Padding = new Padding(8, 13, 8, 13);
            FlowBottomPills.WrapContents = false;
            FlowBottomPills.Size = new Size(1161, 58);
            FlowBottomPills.TabIndex = 37;

            PictureBoxSignedInUser.BackColor = Color.FromArgb(15, 37, 71);
            PictureBoxSignedInUser.Image = Properties.Resources.LucideUser;
            PictureBoxSignedInUser.Location = new Point(16, 17);
            PictureBoxSignedInUser.Margin = new Padding(8, 4, 6, 4);
            PictureBoxSignedInUser.Name = "PictureBoxSignedInUser";
            PictureBoxSignedInUser.Size = new Size(28, 28);
            PictureBoxSignedInUser.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxSignedInUser.TabIndex = 30;
            PictureBoxSignedInUser.TabStop = false;

            LabelLoggedInUserName.AutoEllipsis = true;
            LabelLoggedInUserName.BackColor = Color.FromArgb(15, 37, 71);
            LabelLoggedInUserName.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelLoggedInUserName.ForeColor = Color.White;
            LabelLoggedInUserName.Location = new Point(50, 20);
            LabelLoggedInUserName.Margin = new Padding(0, 7, 12, 7);
            LabelLoggedInUserName.Name = "LabelLoggedInUserName";
            LabelLoggedInUserName.Size = new Size(110, 22);
            LabelLoggedInUserName.TabIndex = 31;
            LabelLoggedInUserName.Text = "Logged Out";
            LabelLoggedInUserName.TextAlign = ContentAlignment.MiddleLeft;

            ButtonLogIn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonLogIn.BackColor = Color.FromArgb(15, 37, 71);
            ButtonLogIn.FlatStyle = FlatStyle.Flat;
            ButtonLogIn.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonLogIn.ForeColor = Color.White;
            ButtonLogIn.Icon = Properties.Resources.LucideLogIn;
            ButtonLogIn.Location = new Point(174, 13);
            ButtonLogIn.Margin = new Padding(2, 0, 2, 0);
            ButtonLogIn.Name = "ButtonLogIn";
            ButtonLogIn.Size = new Size(152, 38);
            ButtonLogIn.TabIndex = 32;
            ButtonLogIn.Text = "Login";
            ButtonLogIn.UseMnemonic = false;
            ButtonLogIn.UseVisualStyleBackColor = false;
            ButtonLogIn.Click += ButtonLogIn_Click;

            ButtonChangePassword.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonChangePassword.BackColor = Color.FromArgb(15, 37, 71);
            ButtonChangePassword.Enabled = false;
            ButtonChangePassword.FlatStyle = FlatStyle.Flat;
            ButtonChangePassword.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonChangePassword.ForeColor = Color.White;
            ButtonChangePassword.Icon = Properties.Resources.LucideKeyRound;
            ButtonChangePassword.Location = new Point(330, 13);
            ButtonChangePassword.Margin = new Padding(2, 0, 2, 0);
            ButtonChangePassword.Name = "ButtonChangePassword";
            ButtonChangePassword.Size = new Size(208, 38);
            ButtonChangePassword.TabIndex = 33;
            ButtonChangePassword.Text = "Change Password";
            ButtonChangePassword.UseMnemonic = false;
            ButtonChangePassword.UseVisualStyleBackColor = false;
            ButtonChangePassword.Click += ButtonChangePassword_Click;

            ButtonSettings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonSettings.BackColor = Color.FromArgb(15, 37, 71);
            ButtonSettings.FlatStyle = FlatStyle.Flat;
            ButtonSettings.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSettings.ForeColor = Color.White;
            ButtonSettings.Icon = Properties.Resources.LucideUserCog;
            ButtonSettings.Location = new Point(542, 13);
            ButtonSettings.Margin = new Padding(2, 0, 2, 0);
            ButtonSettings.Name = "ButtonSettings";
            ButtonSettings.Size = new Size(216, 38);
            ButtonSettings.TabIndex = 34;
            ButtonSettings.Text = "Manage Users";
            ButtonSettings.UseMnemonic = false;
            ButtonSettings.UseVisualStyleBackColor = false;
            ButtonSettings.Click += ButtonUserManagement_Click;

            ButtonOffering.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonOffering.BackColor = Color.FromArgb(15, 37, 71);
            ButtonOffering.FlatStyle = FlatStyle.Flat;
            ButtonOffering.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonOffering.ForeColor = Color.White;
            ButtonOffering.Icon = Properties.Resources.LucideHandCoins;
            ButtonOffering.Location = new Point(762, 13);
            ButtonOffering.Margin = new Padding(2, 0, 2, 0);
            ButtonOffering.Name = "ButtonOffering";
            ButtonOffering.Size = new Size(108, 38);
            ButtonOffering.TabIndex = 38;
            ButtonOffering.Text = "Offering";
            ButtonOffering.UseMnemonic = false;
            ButtonOffering.UseVisualStyleBackColor = false;
            ButtonOffering.Click += ButtonOffering_Click;

            ButtonExpenses.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonExpenses.BackColor = Color.FromArgb(15, 37, 71);
            ButtonExpenses.FlatStyle = FlatStyle.Flat;
            ButtonExpenses.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonExpenses.ForeColor = Color.White;
            ButtonExpenses.Icon = Properties.Resources.LucideReceipt;
            ButtonExpenses.Location = new Point(874, 13);
            ButtonExpenses.Margin = new Padding(2, 0, 2, 0);
            ButtonExpenses.Name = "ButtonExpenses";
            ButtonExpenses.Size = new Size(120, 38);
            ButtonExpenses.TabIndex = 39;
            ButtonExpenses.Text = "Expenses";
            ButtonExpenses.UseMnemonic = false;
            ButtonExpenses.UseVisualStyleBackColor = false;
            ButtonExpenses.Click += ButtonExpenses_Click;

            ButtonApplicationSettings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonApplicationSettings.BackColor = Color.FromArgb(15, 37, 71);
            ButtonApplicationSettings.FlatStyle = FlatStyle.Flat;
            ButtonApplicationSettings.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonApplicationSettings.ForeColor = Color.White;
            ButtonApplicationSettings.Icon = Properties.Resources.LucideSettings;
            ButtonApplicationSettings.Location = new Point(998, 13);
            ButtonApplicationSettings.Margin = new Padding(2, 0, 2, 0);
            ButtonApplicationSettings.Name = "ButtonApplicationSettings";
            ButtonApplicationSettings.Size = new Size(148, 38);
            ButtonApplicationSettings.TabIndex = 35;
            ButtonApplicationSettings.Text = "App Settings";
            ButtonApplicationSettings.UseMnemonic = false;
            ButtonApplicationSettings.UseVisualStyleBackColor = false;
            ButtonApplicationSettings.Click += ButtonApplicationSettings_Click;

            // PanelExitHost
            PanelExitHost.BackColor = Color.FromArgb(15, 37, 71);
            PanelExitHost.Dock = DockStyle.Right;
            PanelExitHost.Location = new Point(1161, 0);
            PanelExitHost.Margin = new Padding(0);
            PanelExitHost.Name = "PanelExitHost";
            PanelExitHost.Size = new Size(120, 58);
            PanelExitHost.TabIndex = 40;

            // ButtonClose (Exit)
            ButtonClose.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonClose.BackColor = Color.FromArgb(15, 37, 71);
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.Icon = Properties.Resources.LucideLogOut;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new Point(12, 14);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(100, 38);
            ButtonClose.TabIndex = 36;
            ButtonClose.Text = "Exit";
            ToolTip.SetToolTip(ButtonClose, "Close and exit the program.");
            ButtonClose.UseMnemonic = false;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            PanelExitHost.Controls.Add(ButtonClose);

            // ── Form ─────────────────────────────────────────────────────
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(233, 239, 248);
            ClientSize = new Size(1287, 1008);
            Controls.Add(TableMainFrame);
            Name = "PrineZoMain";
            Text = "LorleVel™: Ministry Management Software";

            ((System.ComponentModel.ISupportInitialize)PictureBoxChurchLogo).EndInit();
            PanelRefreshHost.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)PictureBoxPrineZoLogo).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBoxHeaderGraphic).EndInit();
            TableMainFrame.ResumeLayout(false);
            TableMainMenu.ResumeLayout(false);
            TableBrandHelp.ResumeLayout(false);
            ContextMenuStripHelp.ResumeLayout(false);
            TableClerkDeveloper.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            FlowBottomPills.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)PictureBoxSignedInUser).EndInit();
            PanelExitHost.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
