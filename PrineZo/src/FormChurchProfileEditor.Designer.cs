using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    partial class FormChurchProfileEditor
    {
        private System.ComponentModel.IContainer components = null;

        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private FlowLayoutPanel PanelChurch;
        private Label LabelChurch;
        private ComboBox ComboBoxChurch;
        private TabControl TabsProfile;
        private TabPage TabPageChurch;
        private TabPage TabPageWebsite;
        private TabPage TabPageMail;
        private TabPage TabPageCampuses;
        private TabPage TabPagePictures;
        private TabPage TabPageDatabase;
        private TextBox TextBoxChurchName;
        private TextBox TextBoxShortName;
        private ComboBox ComboBoxTimeZone;
        private TextBox TextBoxFolder;
        private TextBox TextBoxWelcome;
        private TextBox TextBoxVisitor;
        private TextBox TextBoxStaffLabel;
        private TextBox TextBoxWebsite;
        private TextBox TextBoxWordPress;
        private TextBox TextBoxSermonPage;
        private TextBox TextBoxWatchPage;
        private TextBox TextBoxAnnouncementsUrl;
        private TextBox TextBoxNotificationUrl;
        private TextBox TextBoxCalendarId;
        private TextBox TextBoxEmailDomain;
        private TextBox TextBoxInfoEmail;
        private TextBox TextBoxInfoName;
        private TextBox TextBoxSermonEmail;
        private TextBox TextBoxNotificationsEmail;
        private TextBox TextBoxSmtpHost;
        private TextBox TextBoxSmtpPort;
        private ListBox ListBoxCampuses;
        private TextBox TextBoxCampusName;
        private ComboBox ComboBoxCampusZone;
        private TextBox TextBoxCampusState;
        private TextBox TextBoxCampusPostal;
        private TextBox TextBoxCampusCountry;
        private CheckBox CheckBoxCampusPrimary;
        private RockPillButton ButtonAddCampus;
        private RockPillButton ButtonUpdateCampus;
        private RockPillButton ButtonRemoveCampus;
        private TextBox TextBoxImagesFolder;
        private TextBox TextBoxLogoPath;
        private RockPillButton ButtonBrowseLogo;
        private Label LabelPicturesNote;
        private TextBox TextBoxDatabaseServer;
        private TextBox TextBoxDatabaseName;
        private TextBox TextBoxDatabaseUser;
        private TextBox TextBoxDatabasePassword;
        private Label LabelStatus;
        private FlowLayoutPanel PanelButtons;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonClose;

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
            PanelChurch = new FlowLayoutPanel();
            LabelChurch = new Label();
            ComboBoxChurch = new ComboBox();
            TabsProfile = new TabControl();
            TabPageChurch = new TabPage();
            TabPageWebsite = new TabPage();
            TabPageMail = new TabPage();
            TabPageCampuses = new TabPage();
            TabPagePictures = new TabPage();
            TabPageDatabase = new TabPage();
            TextBoxChurchName = new TextBox();
            TextBoxShortName = new TextBox();
            ComboBoxTimeZone = new ComboBox();
            TextBoxFolder = new TextBox();
            TextBoxWelcome = new TextBox();
            TextBoxVisitor = new TextBox();
            TextBoxStaffLabel = new TextBox();
            TextBoxWebsite = new TextBox();
            TextBoxWordPress = new TextBox();
            TextBoxSermonPage = new TextBox();
            TextBoxWatchPage = new TextBox();
            TextBoxAnnouncementsUrl = new TextBox();
            TextBoxNotificationUrl = new TextBox();
            TextBoxCalendarId = new TextBox();
            TextBoxEmailDomain = new TextBox();
            TextBoxInfoEmail = new TextBox();
            TextBoxInfoName = new TextBox();
            TextBoxSermonEmail = new TextBox();
            TextBoxNotificationsEmail = new TextBox();
            TextBoxSmtpHost = new TextBox();
            TextBoxSmtpPort = new TextBox();
            ListBoxCampuses = new ListBox();
            TextBoxCampusName = new TextBox();
            ComboBoxCampusZone = new ComboBox();
            TextBoxCampusState = new TextBox();
            TextBoxCampusPostal = new TextBox();
            TextBoxCampusCountry = new TextBox();
            CheckBoxCampusPrimary = new CheckBox();
            ButtonAddCampus = new RockPillButton();
            ButtonUpdateCampus = new RockPillButton();
            ButtonRemoveCampus = new RockPillButton();
            TextBoxImagesFolder = new TextBox();
            TextBoxLogoPath = new TextBox();
            ButtonBrowseLogo = new RockPillButton();
            LabelPicturesNote = new Label();
            TextBoxDatabaseServer = new TextBox();
            TextBoxDatabaseName = new TextBox();
            TextBoxDatabaseUser = new TextBox();
            TextBoxDatabasePassword = new TextBox();
            LabelStatus = new Label();
            PanelButtons = new FlowLayoutPanel();
            ButtonSave = new RockPillButton();
            ButtonClose = new RockPillButton();
            SuspendLayout();

            Font fieldFont = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);

            // Header
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(900, 64);
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(240, 32);
            LabelBrand.Text = Strings.Get("ChurchProfileEditor_LabelBrand_Text");
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(280, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(600, 40);
            LabelPageTitle.Text = Strings.Get("ChurchProfileEditor_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            // Church picker
            PanelChurch.Dock = DockStyle.Top;
            PanelChurch.Name = "PanelChurch";
            PanelChurch.Padding = new Padding(12, 8, 12, 4);
            PanelChurch.Size = new Size(900, 48);
            LabelChurch.AutoSize = true;
            LabelChurch.Font = fieldFont;
            LabelChurch.ForeColor = RockTheme.Label;
            LabelChurch.Margin = new Padding(3, 6, 8, 3);
            LabelChurch.Name = "LabelChurch";
            LabelChurch.Text = Strings.Get("ChurchProfileEditor_LabelChurch_Text");
            ComboBoxChurch.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxChurch.Font = fieldFont;
            ComboBoxChurch.Name = "ComboBoxChurch";
            ComboBoxChurch.Size = new Size(600, 29);
            PanelChurch.Controls.Add(LabelChurch);
            PanelChurch.Controls.Add(ComboBoxChurch);

            // Tabs
            TabsProfile.Dock = DockStyle.Fill;
            TabsProfile.Font = fieldFont;
            TabsProfile.Name = "TabsProfile";
            TabPageChurch.Name = "TabPageChurch";
            TabPageChurch.Text = Strings.Get("ChurchProfileEditor_TabPageChurch_Text");
            TabPageWebsite.Name = "TabPageWebsite";
            TabPageWebsite.Text = Strings.Get("ChurchProfileEditor_TabPageWebsite_Text");
            TabPageMail.Name = "TabPageMail";
            TabPageMail.Text = Strings.Get("ChurchProfileEditor_TabPageMail_Text");
            TabPageCampuses.Name = "TabPageCampuses";
            TabPageCampuses.Text = Strings.Get("ChurchProfileEditor_TabPageCampuses_Text");
            TabPagePictures.Name = "TabPagePictures";
            TabPagePictures.Text = Strings.Get("ChurchProfileEditor_TabPagePictures_Text");
            TabPageDatabase.Name = "TabPageDatabase";
            TabPageDatabase.Text = Strings.Get("ChurchProfileEditor_TabPageDatabase_Text");
            TabsProfile.TabPages.Add(TabPageChurch);
            TabsProfile.TabPages.Add(TabPageWebsite);
            TabsProfile.TabPages.Add(TabPageMail);
            TabsProfile.TabPages.Add(TabPageCampuses);
            TabsProfile.TabPages.Add(TabPagePictures);
            TabsProfile.TabPages.Add(TabPageDatabase);

            TextBoxFolder.ReadOnly = true;
            ComboBoxTimeZone.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxCampusZone.DropDownStyle = ComboBoxStyle.DropDownList;
            TextBoxImagesFolder.ReadOnly = true;
            TextBoxDatabasePassword.UseSystemPasswordChar = true;
            TextBoxChurchName.Name = "TextBoxChurchName";
            TextBoxShortName.Name = "TextBoxShortName";
            ComboBoxTimeZone.Name = "ComboBoxTimeZone";
            TextBoxFolder.Name = "TextBoxFolder";
            TextBoxWelcome.Name = "TextBoxWelcome";
            TextBoxVisitor.Name = "TextBoxVisitor";
            TextBoxStaffLabel.Name = "TextBoxStaffLabel";
            TextBoxWebsite.Name = "TextBoxWebsite";
            TextBoxWordPress.Name = "TextBoxWordPress";
            TextBoxSermonPage.Name = "TextBoxSermonPage";
            TextBoxWatchPage.Name = "TextBoxWatchPage";
            TextBoxAnnouncementsUrl.Name = "TextBoxAnnouncementsUrl";
            TextBoxNotificationUrl.Name = "TextBoxNotificationUrl";
            TextBoxCalendarId.Name = "TextBoxCalendarId";
            TextBoxEmailDomain.Name = "TextBoxEmailDomain";
            TextBoxInfoEmail.Name = "TextBoxInfoEmail";
            TextBoxInfoName.Name = "TextBoxInfoName";
            TextBoxSermonEmail.Name = "TextBoxSermonEmail";
            TextBoxNotificationsEmail.Name = "TextBoxNotificationsEmail";
            TextBoxSmtpHost.Name = "TextBoxSmtpHost";
            TextBoxSmtpPort.Name = "TextBoxSmtpPort";
            TextBoxCampusName.Name = "TextBoxCampusName";
            ComboBoxCampusZone.Name = "ComboBoxCampusZone";
            TextBoxCampusState.Name = "TextBoxCampusState";
            TextBoxCampusPostal.Name = "TextBoxCampusPostal";
            TextBoxCampusCountry.Name = "TextBoxCampusCountry";
            TextBoxImagesFolder.Name = "TextBoxImagesFolder";
            TextBoxLogoPath.Name = "TextBoxLogoPath";
            TextBoxDatabaseServer.Name = "TextBoxDatabaseServer";
            TextBoxDatabaseName.Name = "TextBoxDatabaseName";
            TextBoxDatabaseUser.Name = "TextBoxDatabaseUser";
            TextBoxDatabasePassword.Name = "TextBoxDatabasePassword";

            // Each page is one column of label and field rows.
            FieldRows(TabPageChurch, fieldFont,
                "ChurchProfileEditor_LabelChurchName_Text", TextBoxChurchName,
                "ChurchProfileEditor_LabelShortName_Text", TextBoxShortName,
                "ChurchProfileEditor_LabelTimeZone_Text", ComboBoxTimeZone,
                "ChurchProfileEditor_LabelFolder_Text", TextBoxFolder,
                "ChurchProfileEditor_LabelWelcome_Text", TextBoxWelcome,
                "ChurchProfileEditor_LabelVisitor_Text", TextBoxVisitor,
                "ChurchProfileEditor_LabelStaffLabel_Text", TextBoxStaffLabel,
                "ChurchProfileEditor_LabelChurchNote_Text", null);
            FieldRows(TabPageWebsite, fieldFont,
                "ChurchProfileEditor_LabelWebsite_Text", TextBoxWebsite,
                "ChurchProfileEditor_LabelWordPress_Text", TextBoxWordPress,
                "ChurchProfileEditor_LabelSermonPage_Text", TextBoxSermonPage,
                "ChurchProfileEditor_LabelWatchPage_Text", TextBoxWatchPage,
                "ChurchProfileEditor_LabelAnnouncementsUrl_Text", TextBoxAnnouncementsUrl,
                "ChurchProfileEditor_LabelNotificationUrl_Text", TextBoxNotificationUrl,
                "ChurchProfileEditor_LabelCalendarId_Text", TextBoxCalendarId,
                "ChurchProfileEditor_LabelWebsiteNote_Text", null);
            FieldRows(TabPageMail, fieldFont,
                "ChurchProfileEditor_LabelEmailDomain_Text", TextBoxEmailDomain,
                "ChurchProfileEditor_LabelInfoEmail_Text", TextBoxInfoEmail,
                "ChurchProfileEditor_LabelInfoName_Text", TextBoxInfoName,
                "ChurchProfileEditor_LabelSermonEmail_Text", TextBoxSermonEmail,
                "ChurchProfileEditor_LabelNotificationsEmail_Text", TextBoxNotificationsEmail,
                "ChurchProfileEditor_LabelSmtpHost_Text", TextBoxSmtpHost,
                "ChurchProfileEditor_LabelSmtpPort_Text", TextBoxSmtpPort,
                "ChurchProfileEditor_LabelMailNote_Text", null);

            ListBoxCampuses.Font = fieldFont;
            ListBoxCampuses.Name = "ListBoxCampuses";
            ListBoxCampuses.Size = new Size(820, 120);
            CheckBoxCampusPrimary.AutoSize = true;
            CheckBoxCampusPrimary.Name = "CheckBoxCampusPrimary";
            CheckBoxCampusPrimary.Text = Strings.Get("ChurchProfileEditor_CheckBoxCampusPrimary_Text");
            Pill(ButtonAddCampus, "ButtonAddCampus", "ChurchProfileEditor_ButtonAddCampus_Text", false);
            Pill(ButtonUpdateCampus, "ButtonUpdateCampus", "ChurchProfileEditor_ButtonUpdateCampus_Text", false);
            Pill(ButtonRemoveCampus, "ButtonRemoveCampus", "ChurchProfileEditor_ButtonRemoveCampus_Text", false);
            FlowLayoutPanel campusButtons = new FlowLayoutPanel { AutoSize = true, Name = "PanelCampusButtons" };
            campusButtons.Controls.Add(ButtonAddCampus);
            campusButtons.Controls.Add(ButtonUpdateCampus);
            campusButtons.Controls.Add(ButtonRemoveCampus);
            FlowLayoutPanel campusColumn = FieldRows(TabPageCampuses, fieldFont,
                "ChurchProfileEditor_LabelCampusNote_Text", null,
                "ChurchProfileEditor_LabelCampusName_Text", TextBoxCampusName,
                "ChurchProfileEditor_LabelCampusZone_Text", ComboBoxCampusZone,
                "ChurchProfileEditor_LabelCampusState_Text", TextBoxCampusState,
                "ChurchProfileEditor_LabelCampusPostal_Text", TextBoxCampusPostal,
                "ChurchProfileEditor_LabelCampusCountry_Text", TextBoxCampusCountry);
            campusColumn.Controls.Add(CheckBoxCampusPrimary);
            campusColumn.Controls.Add(campusButtons);
            campusColumn.Controls.Add(ListBoxCampuses);
            campusColumn.Controls.SetChildIndex(ListBoxCampuses, 1);

            Pill(ButtonBrowseLogo, "ButtonBrowseLogo", "ChurchProfileEditor_ButtonBrowseLogo_Text", false);
            LabelPicturesNote.AutoSize = true;
            LabelPicturesNote.ForeColor = RockTheme.Label;
            LabelPicturesNote.MaximumSize = new Size(820, 0);
            LabelPicturesNote.Name = "LabelPicturesNote";
            FlowLayoutPanel picturesColumn = FieldRows(TabPagePictures, fieldFont,
                "ChurchProfileEditor_LabelImagesFolder_Text", TextBoxImagesFolder,
                "ChurchProfileEditor_LabelLogoPath_Text", TextBoxLogoPath);
            picturesColumn.Controls.Add(ButtonBrowseLogo);
            picturesColumn.Controls.Add(LabelPicturesNote);

            FieldRows(TabPageDatabase, fieldFont,
                "ChurchProfileEditor_LabelDatabaseServer_Text", TextBoxDatabaseServer,
                "ChurchProfileEditor_LabelDatabaseName_Text", TextBoxDatabaseName,
                "ChurchProfileEditor_LabelDatabaseUser_Text", TextBoxDatabaseUser,
                "ChurchProfileEditor_LabelDatabasePassword_Text", TextBoxDatabasePassword);

            // Status and buttons
            LabelStatus.Dock = DockStyle.Bottom;
            LabelStatus.Font = fieldFont;
            LabelStatus.ForeColor = RockTheme.Label;
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Padding = new Padding(12, 0, 12, 0);
            LabelStatus.Size = new Size(900, 48);
            PanelButtons.Dock = DockStyle.Bottom;
            PanelButtons.FlowDirection = FlowDirection.RightToLeft;
            PanelButtons.Name = "PanelButtons";
            PanelButtons.Padding = new Padding(12, 6, 12, 6);
            PanelButtons.Size = new Size(900, 60);
            Pill(ButtonClose, "ButtonClose", "ChurchProfileEditor_ButtonClose_Text", false);
            Pill(ButtonSave, "ButtonSave", "ChurchProfileEditor_ButtonSave_Text", true);
            PanelButtons.Controls.Add(ButtonClose);
            PanelButtons.Controls.Add(ButtonSave);

            AutoScaleMode = AutoScaleMode.None;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(900, 720);
            Controls.Add(TabsProfile);
            Controls.Add(PanelChurch);
            Controls.Add(RockHeaderBar);
            Controls.Add(LabelStatus);
            Controls.Add(PanelButtons);
            Font = fieldFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormChurchProfileEditor";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("ChurchProfileEditor_Form_Text");
            ResumeLayout(false);
        }

        /// <summary>
        /// Lays a page out as one scrolling column: each label key is followed by its field (a
        /// null field leaves the label as a note). Returns the column so more can be added.
        /// </summary>
        private static FlowLayoutPanel FieldRows(TabPage page, Font font, params object[] rows)
        {
            FlowLayoutPanel column = new FlowLayoutPanel
            {
                AutoScroll = true,
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                Padding = new Padding(12),
                WrapContents = false
            };
            for (int i = 0; i + 1 < rows.Length; i += 2)
            {
                string key = (string)rows[i];
                Control field = (Control)rows[i + 1];
                column.Controls.Add(new Label
                {
                    AutoSize = true,
                    Font = font,
                    ForeColor = RockTheme.Label,
                    MaximumSize = new Size(820, 0),
                    Margin = new Padding(3, field == null ? 3 : 8, 3, 0),
                    Name = key.Replace("ChurchProfileEditor_", string.Empty).Replace("_Text", string.Empty),
                    Text = Strings.Get(key)
                });
                if (field == null) continue;
                field.Font = font;
                field.Size = new Size(field is ComboBox ? 600 : 820, 29);
                column.Controls.Add(field);
            }
            page.Controls.Add(column);
            return column;
        }

        private static void Pill(RockPillButton button, string name, string textKey, bool primary)
        {
            button.AutoSize = false;
            button.CenterText = true;
            button.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            button.IsPrimary = primary;
            button.IsLight = !primary;
            button.Name = name;
            button.Size = new Size(200, 40);
            button.Text = Strings.Get(textKey);
            button.UseVisualStyleBackColor = false;
        }
    }
}
