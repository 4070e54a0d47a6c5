using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    partial class FormResticBackups
    {
        private System.ComponentModel.IContainer components;
        private RockTabControl TabsCopies;
        private TabPage TabPageCopies;
        private RockCardPanel CardCopies;
        private Label LabelPassword;
        private TextBox TextPassword;
        private CheckBox CheckRemember;
        private Label LabelPlace;
        private ComboBox ComboPlace;
        private RockPillButton ButtonList;
        private Label LabelTag;
        private TextBox TextTag;
        private RockPillButton ButtonBackupNow;
        private ListView ListCopies;
        private ColumnHeader ColumnDate;
        private ColumnHeader ColumnName;
        private ColumnHeader ColumnId;
        private RadioButton RadioCurrent;
        private RadioButton RadioNew;
        private TextBox TextNewName;
        private RockPillButton ButtonRestore;
        private RockPillButton ButtonExport;
        private RockPillButton ButtonDelete;
        private Label LabelStatus;
        private TabPage TabPagePlaces;
        private RockCardPanel CardPlaces;
        private CheckBox CheckLocal;
        private TextBox TextLocalPath;
        private RockPillButton ButtonBrowseLocal;
        private CheckBox CheckUsb;
        private TextBox TextUsbPath;
        private RockPillButton ButtonBrowseUsb;
        private CheckBox CheckExternal;
        private ComboBox ComboKind;
        private Panel PanelNetwork;
        private Label LabelLanPath;
        private TextBox TextLanPath;
        private Label LabelNetworkUser;
        private TextBox TextNetworkUser;
        private Label LabelNetworkPassword;
        private TextBox TextNetworkPassword;
        private Panel PanelBucket;
        private Label LabelProvider;
        private ComboBox ComboProvider;
        private Label LabelBucket;
        private TextBox TextBucket;
        private Label LabelEndpoint;
        private TextBox TextEndpoint;
        private Label LabelB2KeyId;
        private TextBox TextB2KeyId;
        private Label LabelB2AppKey;
        private TextBox TextB2AppKey;
        private Panel PanelSftp;
        private Label LabelSftpHost;
        private TextBox TextSftpHost;
        private Label LabelSftpPort;
        private NumericUpDown NumericSftpPort;
        private Label LabelSftpUser;
        private TextBox TextSftpUser;
        private Label LabelSftpFolder;
        private TextBox TextSftpFolder;
        private Label LabelSftpPassword;
        private TextBox TextSftpPassword;
        private Label LabelFrequency;
        private ComboBox ComboFrequency;
        private Label LabelTime;
        private NumericUpDown NumericHour;
        private NumericUpDown NumericMinute;
        private Label LabelKeep;
        private Label LabelDaily;
        private ComboBox ComboDaily;
        private Label LabelWeekly;
        private ComboBox ComboWeekly;
        private Label LabelMonthly;
        private ComboBox ComboMonthly;
        private Label LabelScheduleNote;
        private Label LabelPlacesStatus;
        private RockBottomBar BottomBar;
        private RockPillButton ButtonBackups;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private static void Place(Control control, string name, int x, int y, int width, int height)
        {
            control.Location = new Point(x, y);
            control.Name = name;
            control.Size = new Size(width, height);
        }

        private static void SetupLabel(Label label, string name, string text, int x, int y, int width)
        {
            label.AutoEllipsis = true;
            label.Font = new Font("Segoe UI", 12F);
            label.ForeColor = RockTheme.Label;
            Place(label, name, x, y, width, 28);
            label.Text = text;
        }

        private static void SetupBox(Control box, string name, int x, int y, int width)
        {
            box.Font = new Font("Segoe UI", 12F);
            Place(box, name, x, y, width, 32);
        }

        private static void SetupButton(RockPillButton button, string name, string text, bool primary, int x, int y, int width, System.EventHandler click)
        {
            button.AutoSize = false;
            button.CenterText = true;
            button.Font = new Font("Segoe UI Semibold", 12F);
            if (primary) button.IsPrimary = true;
            else button.IsLight = true;
            Place(button, name, x, y, width, 40);
            button.Text = text;
            button.Click += click;
        }

        private void InitializeComponent()
        {
            TabsCopies = new RockTabControl();
            TabPageCopies = new TabPage();
            CardCopies = new RockCardPanel();
            LabelPassword = new Label();
            TextPassword = new TextBox();
            CheckRemember = new CheckBox();
            LabelPlace = new Label();
            ComboPlace = new ComboBox();
            ButtonList = new RockPillButton();
            LabelTag = new Label();
            TextTag = new TextBox();
            ButtonBackupNow = new RockPillButton();
            ListCopies = new ListView();
            ColumnDate = new ColumnHeader();
            ColumnName = new ColumnHeader();
            ColumnId = new ColumnHeader();
            RadioCurrent = new RadioButton();
            RadioNew = new RadioButton();
            TextNewName = new TextBox();
            ButtonRestore = new RockPillButton();
            ButtonExport = new RockPillButton();
            ButtonDelete = new RockPillButton();
            LabelStatus = new Label();
            TabPagePlaces = new TabPage();
            CardPlaces = new RockCardPanel();
            CheckLocal = new CheckBox();
            TextLocalPath = new TextBox();
            ButtonBrowseLocal = new RockPillButton();
            CheckUsb = new CheckBox();
            TextUsbPath = new TextBox();
            ButtonBrowseUsb = new RockPillButton();
            CheckExternal = new CheckBox();
            ComboKind = new ComboBox();
            PanelNetwork = new Panel();
            LabelLanPath = new Label();
            TextLanPath = new TextBox();
            LabelNetworkUser = new Label();
            TextNetworkUser = new TextBox();
            LabelNetworkPassword = new Label();
            TextNetworkPassword = new TextBox();
            PanelBucket = new Panel();
            LabelProvider = new Label();
            ComboProvider = new ComboBox();
            LabelBucket = new Label();
            TextBucket = new TextBox();
            LabelEndpoint = new Label();
            TextEndpoint = new TextBox();
            LabelB2KeyId = new Label();
            TextB2KeyId = new TextBox();
            LabelB2AppKey = new Label();
            TextB2AppKey = new TextBox();
            PanelSftp = new Panel();
            LabelSftpHost = new Label();
            TextSftpHost = new TextBox();
            LabelSftpPort = new Label();
            NumericSftpPort = new NumericUpDown();
            LabelSftpUser = new Label();
            TextSftpUser = new TextBox();
            LabelSftpFolder = new Label();
            TextSftpFolder = new TextBox();
            LabelSftpPassword = new Label();
            TextSftpPassword = new TextBox();
            LabelFrequency = new Label();
            ComboFrequency = new ComboBox();
            LabelTime = new Label();
            NumericHour = new NumericUpDown();
            NumericMinute = new NumericUpDown();
            LabelKeep = new Label();
            LabelDaily = new Label();
            ComboDaily = new ComboBox();
            LabelWeekly = new Label();
            ComboWeekly = new ComboBox();
            LabelMonthly = new Label();
            ComboMonthly = new ComboBox();
            LabelScheduleNote = new Label();
            LabelPlacesStatus = new Label();
            BottomBar = new RockBottomBar();
            ButtonBackups = new RockPillButton();
            ButtonSave = new RockPillButton();
            ButtonClose = new RockPillButton();
            TabsCopies.SuspendLayout();
            CardCopies.SuspendLayout();
            CardPlaces.SuspendLayout();
            BottomBar.SuspendLayout();
            SuspendLayout();
            //
            // TabsCopies
            //
            TabsCopies.Controls.Add(TabPageCopies);
            TabsCopies.Controls.Add(TabPagePlaces);
            Place(TabsCopies, "TabsCopies", 0, 0, 1040, 720);
            TabPageCopies.BackColor = RockTheme.Page;
            TabPageCopies.Controls.Add(CardCopies);
            TabPageCopies.Name = "TabPageCopies";
            TabPageCopies.Text = Strings.Get("ResticBackups_TabPageCopies_Text");
            TabPagePlaces.BackColor = RockTheme.Page;
            TabPagePlaces.Controls.Add(CardPlaces);
            TabPagePlaces.Name = "TabPagePlaces";
            TabPagePlaces.Text = Strings.Get("ResticBackups_TabPagePlaces_Text");
            //
            // CardCopies
            //
            CardCopies.BackColor = RockTheme.Card;
            CardCopies.Controls.AddRange(new Control[] { LabelPassword, TextPassword, CheckRemember, LabelPlace, ComboPlace, ButtonList,
                LabelTag, TextTag, ButtonBackupNow, ListCopies, RadioCurrent, RadioNew, TextNewName, ButtonRestore, ButtonExport,
                ButtonDelete, LabelStatus });
            Place(CardCopies, "CardCopies", 8, 8, 1008, 640);
            CardCopies.Title = Strings.Get("ResticBackups_CardCopies_Title");
            SetupLabel(LabelPassword, "LabelPassword", Strings.Get("ResticBackups_LabelPassword_Text"), 16, 52, 200);
            SetupBox(TextPassword, "TextPassword", 220, 48, 300);
            TextPassword.UseSystemPasswordChar = true;
            CheckRemember.Font = new Font("Segoe UI", 11F);
            Place(CheckRemember, "CheckRemember", 540, 48, 452, 32);
            CheckRemember.Text = Strings.Get("ResticBackups_CheckRemember_Text");
            SetupLabel(LabelPlace, "LabelPlace", Strings.Get("ResticBackups_LabelPlace_Text"), 16, 100, 200);
            SetupBox(ComboPlace, "ComboPlace", 220, 96, 440);
            ComboPlace.DropDownStyle = ComboBoxStyle.DropDownList;
            SetupButton(ButtonList, "ButtonList", Strings.Get("ResticBackups_ButtonList_Text"), false, 680, 92, 220, ButtonList_Click);
            SetupLabel(LabelTag, "LabelTag", Strings.Get("ResticBackups_LabelTag_Text"), 16, 148, 200);
            SetupBox(TextTag, "TextTag", 220, 144, 440);
            SetupButton(ButtonBackupNow, "ButtonBackupNow", Strings.Get("ResticBackups_ButtonBackupNow_Text"), true, 680, 140, 220, ButtonBackupNow_Click);
            ListCopies.Columns.AddRange(new ColumnHeader[] { ColumnDate, ColumnName, ColumnId });
            ListCopies.Font = new Font("Segoe UI", 12F);
            ListCopies.FullRowSelect = true;
            ListCopies.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            ListCopies.HideSelection = false;
            ListCopies.MultiSelect = false;
            ListCopies.View = View.Details;
            Place(ListCopies, "ListCopies", 16, 196, 976, 232);
            ColumnDate.Text = Strings.Get("ResticBackups_ColumnDate_Text");
            ColumnDate.Width = 240;
            ColumnName.Text = Strings.Get("ResticBackups_ColumnName_Text");
            ColumnName.Width = 480;
            ColumnId.Text = Strings.Get("ResticBackups_ColumnId_Text");
            ColumnId.Width = 200;
            RadioCurrent.Checked = true;
            RadioCurrent.Font = new Font("Segoe UI", 12F);
            Place(RadioCurrent, "RadioCurrent", 16, 440, 976, 28);
            RadioCurrent.Text = Strings.Get("ResticBackups_RadioCurrent_Text");
            RadioNew.Font = new Font("Segoe UI", 12F);
            Place(RadioNew, "RadioNew", 16, 474, 420, 28);
            RadioNew.Text = Strings.Get("ResticBackups_RadioNew_Text");
            SetupBox(TextNewName, "TextNewName", 440, 472, 300);
            SetupButton(ButtonRestore, "ButtonRestore", Strings.Get("ResticBackups_ButtonRestore_Text"), true, 16, 520, 200, ButtonRestore_Click);
            SetupButton(ButtonExport, "ButtonExport", Strings.Get("ResticBackups_ButtonExport_Text"), false, 228, 520, 200, ButtonExport_Click);
            SetupButton(ButtonDelete, "ButtonDelete", Strings.Get("ResticBackups_ButtonDelete_Text"), false, 440, 520, 200, ButtonDelete_Click);
            LabelStatus.Font = new Font("Segoe UI", 12F);
            LabelStatus.ForeColor = RockTheme.Label;
            Place(LabelStatus, "LabelStatus", 16, 572, 976, 56);
            //
            // CardPlaces
            //
            CardPlaces.BackColor = RockTheme.Card;
            CardPlaces.Controls.AddRange(new Control[] { CheckLocal, TextLocalPath, ButtonBrowseLocal, CheckUsb, TextUsbPath, ButtonBrowseUsb,
                CheckExternal, ComboKind, PanelNetwork, PanelBucket, PanelSftp, LabelFrequency, ComboFrequency, LabelTime, NumericHour,
                NumericMinute, LabelKeep, LabelDaily, ComboDaily, LabelWeekly, ComboWeekly, LabelMonthly, ComboMonthly,
                LabelScheduleNote, LabelPlacesStatus });
            Place(CardPlaces, "CardPlaces", 8, 8, 1008, 640);
            CardPlaces.Title = Strings.Get("ResticBackups_CardPlaces_Title");
            CheckLocal.Font = new Font("Segoe UI", 12F);
            Place(CheckLocal, "CheckLocal", 16, 48, 200, 32);
            CheckLocal.Text = Strings.Get("ResticBackups_CheckLocal_Text");
            SetupBox(TextLocalPath, "TextLocalPath", 220, 48, 600);
            SetupButton(ButtonBrowseLocal, "ButtonBrowseLocal", Strings.BackupSchedule_ButtonBrowse_Text, false, 836, 44, 156, ButtonBrowseLocal_Click);
            CheckUsb.Font = new Font("Segoe UI", 12F);
            Place(CheckUsb, "CheckUsb", 16, 92, 200, 32);
            CheckUsb.Text = Strings.Get("ResticBackups_CheckUsb_Text");
            SetupBox(TextUsbPath, "TextUsbPath", 220, 92, 600);
            SetupButton(ButtonBrowseUsb, "ButtonBrowseUsb", Strings.BackupSchedule_ButtonBrowse_Text, false, 836, 88, 156, ButtonBrowseUsb_Click);
            CheckExternal.Font = new Font("Segoe UI", 12F);
            Place(CheckExternal, "CheckExternal", 16, 136, 200, 32);
            CheckExternal.Text = Strings.Get("ResticBackups_CheckExternal_Text");
            SetupBox(ComboKind, "ComboKind", 220, 136, 300);
            ComboKind.DropDownStyle = ComboBoxStyle.DropDownList;
            //
            // PanelNetwork, PanelBucket, PanelSftp: one shows, for the off-site kind chosen
            //
            PanelNetwork.Controls.AddRange(new Control[] { LabelLanPath, TextLanPath, LabelNetworkUser, TextNetworkUser, LabelNetworkPassword, TextNetworkPassword });
            Place(PanelNetwork, "PanelNetwork", 16, 180, 976, 132);
            SetupLabel(LabelLanPath, "LabelLanPath", Strings.Get("ResticBackups_LabelLanPath_Text"), 0, 4, 200);
            SetupBox(TextLanPath, "TextLanPath", 204, 0, 600);
            SetupLabel(LabelNetworkUser, "LabelNetworkUser", Strings.Get("ResticBackups_LabelUser_Text"), 0, 48, 200);
            SetupBox(TextNetworkUser, "TextNetworkUser", 204, 44, 240);
            SetupLabel(LabelNetworkPassword, "LabelNetworkPassword", Strings.Get("ResticBackups_LabelPlacePassword_Text"), 460, 48, 150);
            SetupBox(TextNetworkPassword, "TextNetworkPassword", 614, 44, 240);
            TextNetworkPassword.UseSystemPasswordChar = true;
            PanelBucket.Controls.AddRange(new Control[] { LabelProvider, ComboProvider, LabelBucket, TextBucket, LabelEndpoint, TextEndpoint,
                LabelB2KeyId, TextB2KeyId, LabelB2AppKey, TextB2AppKey });
            Place(PanelBucket, "PanelBucket", 16, 180, 976, 132);
            SetupLabel(LabelProvider, "LabelProvider", Strings.Get("ResticBackups_LabelProvider_Text"), 0, 4, 200);
            SetupBox(ComboProvider, "ComboProvider", 204, 0, 240);
            ComboProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            SetupLabel(LabelBucket, "LabelBucket", Strings.Get("ResticBackups_LabelBucket_Text"), 460, 4, 150);
            SetupBox(TextBucket, "TextBucket", 614, 0, 300);
            SetupLabel(LabelEndpoint, "LabelEndpoint", Strings.Get("ResticBackups_LabelEndpoint_Text"), 0, 48, 200);
            SetupBox(TextEndpoint, "TextEndpoint", 204, 44, 710);
            SetupLabel(LabelB2KeyId, "LabelB2KeyId", Strings.Get("ResticBackups_LabelB2KeyId_Text"), 0, 92, 200);
            SetupBox(TextB2KeyId, "TextB2KeyId", 204, 88, 240);
            SetupLabel(LabelB2AppKey, "LabelB2AppKey", Strings.Get("ResticBackups_LabelB2AppKey_Text"), 460, 92, 150);
            SetupBox(TextB2AppKey, "TextB2AppKey", 614, 88, 300);
            TextB2AppKey.UseSystemPasswordChar = true;
            PanelSftp.Controls.AddRange(new Control[] { LabelSftpHost, TextSftpHost, LabelSftpPort, NumericSftpPort, LabelSftpUser, TextSftpUser,
                LabelSftpFolder, TextSftpFolder, LabelSftpPassword, TextSftpPassword });
            Place(PanelSftp, "PanelSftp", 16, 180, 976, 132);
            SetupLabel(LabelSftpHost, "LabelSftpHost", Strings.Get("ResticBackups_LabelSftpHost_Text"), 0, 4, 200);
            SetupBox(TextSftpHost, "TextSftpHost", 204, 0, 240);
            SetupLabel(LabelSftpPort, "LabelSftpPort", Strings.Get("ResticBackups_LabelSftpPort_Text"), 460, 4, 150);
            SetupBox(NumericSftpPort, "NumericSftpPort", 614, 0, 120);
            NumericSftpPort.Minimum = 1;
            NumericSftpPort.Maximum = 65535;
            SetupLabel(LabelSftpUser, "LabelSftpUser", Strings.Get("ResticBackups_LabelUser_Text"), 0, 48, 200);
            SetupBox(TextSftpUser, "TextSftpUser", 204, 44, 240);
            SetupLabel(LabelSftpFolder, "LabelSftpFolder", Strings.Get("ResticBackups_LabelSftpFolder_Text"), 460, 48, 150);
            SetupBox(TextSftpFolder, "TextSftpFolder", 614, 44, 300);
            SetupLabel(LabelSftpPassword, "LabelSftpPassword", Strings.Get("ResticBackups_LabelPlacePassword_Text"), 0, 92, 200);
            SetupBox(TextSftpPassword, "TextSftpPassword", 204, 88, 240);
            TextSftpPassword.UseSystemPasswordChar = true;
            //
            // Schedule and keep counts
            //
            SetupLabel(LabelFrequency, "LabelFrequency", Strings.Get("ResticBackups_LabelFrequency_Text"), 16, 332, 200);
            SetupBox(ComboFrequency, "ComboFrequency", 220, 328, 200);
            ComboFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
            SetupLabel(LabelTime, "LabelTime", Strings.BackupSchedule_LabelRunAfter_Text, 440, 332, 120);
            SetupBox(NumericHour, "NumericHour", 564, 328, 70);
            NumericHour.Maximum = 23;
            SetupBox(NumericMinute, "NumericMinute", 644, 328, 70);
            NumericMinute.Maximum = 59;
            SetupLabel(LabelKeep, "LabelKeep", Strings.BackupSchedule_LabelKeep_Text, 16, 380, 200);
            SetupLabel(LabelDaily, "LabelDaily", Strings.Backup_Daily, 220, 380, 80);
            SetupBox(ComboDaily, "ComboDaily", 300, 376, 90);
            SetupLabel(LabelWeekly, "LabelWeekly", Strings.Backup_Weekly, 410, 380, 80);
            SetupBox(ComboWeekly, "ComboWeekly", 490, 376, 90);
            SetupLabel(LabelMonthly, "LabelMonthly", Strings.Backup_TypeMonthly, 600, 380, 90);
            SetupBox(ComboMonthly, "ComboMonthly", 690, 376, 90);
            LabelScheduleNote.Font = new Font("Segoe UI", 11F);
            LabelScheduleNote.ForeColor = RockTheme.Label;
            Place(LabelScheduleNote, "LabelScheduleNote", 16, 424, 976, 48);
            LabelScheduleNote.Text = Strings.Get("ResticBackups_LabelScheduleNote_Text");
            LabelPlacesStatus.Font = new Font("Segoe UI", 12F);
            LabelPlacesStatus.ForeColor = RockTheme.Label;
            Place(LabelPlacesStatus, "LabelPlacesStatus", 16, 484, 976, 56);
            //
            // BottomBar
            //
            BottomBar.BackColor = Color.FromArgb(15, 37, 71);
            BottomBar.Controls.AddRange(new Control[] { ButtonBackups, ButtonSave, ButtonClose });
            Place(BottomBar, "BottomBar", 0, 720, 1040, 80);
            SetupButton(ButtonBackups, "ButtonBackups", Strings.Get("ResticBackups_ButtonBackups_Text"), false, 16, 16, 220, ButtonBackups_Click);
            ButtonBackups.Height = 48;
            SetupButton(ButtonSave, "ButtonSave", Strings.Get("ResticBackups_ButtonSave_Text"), true, 696, 16, 160, ButtonSave_Click);
            ButtonSave.Font = new Font("Segoe UI Semibold", 14F);
            ButtonSave.Height = 48;
            SetupButton(ButtonClose, "ButtonClose", Strings.HostedBackups_ButtonClose_Text, false, 868, 16, 160, ButtonClose_Click);
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 14F);
            ButtonClose.Height = 48;
            //
            // FormResticBackups
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1040, 800);
            Controls.Add(TabsCopies);
            Controls.Add(BottomBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormResticBackups";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("ResticBackups_Form_Text");
            Shown += FormResticBackups_Shown;
            FormClosing += FormResticBackups_FormClosing;
            TabsCopies.ResumeLayout(false);
            CardCopies.ResumeLayout(false);
            CardPlaces.ResumeLayout(false);
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
