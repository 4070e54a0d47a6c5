using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormWebsiteBackup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            HeaderBar = new RockHeaderBar();
            LabelHeader = new Label();
            CardWebsite = new RockCardPanel();
            CheckEnabled = new RockToggle();
            LabelFrequency = new Label();
            ComboFrequency = new ComboBox();
            LabelWeekday = new Label();
            ComboWeekday = new ComboBox();
            LabelMonthDay = new Label();
            ComboMonthDay = new ComboBox();
            LabelTime = new Label();
            ComboHour = new ComboBox();
            ComboMinute = new ComboBox();
            LabelInclude = new Label();
            ComboInclude = new ComboBox();
            LabelSensitive = new Label();
            LabelLocations = new Label();
            ListLocations = new CheckedListBox();
            LabelHint = new Label();
            LabelDaily = new Label();
            ComboDaily = new ComboBox();
            LabelWeekly = new Label();
            ComboWeekly = new ComboBox();
            LabelMonthly = new Label();
            ComboMonthly = new ComboBox();
            LabelLast = new Label();
            BottomBar = new RockBottomBar();
            ButtonSave = new RockPillButton();
            ButtonClose = new RockPillButton();
            HeaderBar.SuspendLayout();
            CardWebsite.SuspendLayout();
            BottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // HeaderBar
            // 
            HeaderBar.BackColor = Color.FromArgb(15, 37, 71);
            HeaderBar.Controls.Add(LabelHeader);
            HeaderBar.Dock = DockStyle.Top;
            HeaderBar.ForeColor = Color.White;
            HeaderBar.Location = new Point(0, 0);
            HeaderBar.Name = "HeaderBar";
            HeaderBar.Size = new Size(760, 72);
            // 
            // LabelHeader
            // 
            LabelHeader.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Bold);
            LabelHeader.ForeColor = Color.White;
            LabelHeader.Location = new Point(24, 16);
            LabelHeader.Name = "LabelHeader";
            LabelHeader.Size = new Size(712, 40);
            LabelHeader.Text = Strings.WebsiteBackup_Header;
            // 
            // CardWebsite
            // 
            CardWebsite.BackColor = Color.FromArgb(243, 247, 254);
            CardWebsite.Controls.Add(CheckEnabled);
            CardWebsite.Controls.Add(LabelFrequency);
            CardWebsite.Controls.Add(ComboFrequency);
            CardWebsite.Controls.Add(LabelWeekday);
            CardWebsite.Controls.Add(ComboWeekday);
            CardWebsite.Controls.Add(LabelMonthDay);
            CardWebsite.Controls.Add(ComboMonthDay);
            CardWebsite.Controls.Add(LabelTime);
            CardWebsite.Controls.Add(ComboHour);
            CardWebsite.Controls.Add(ComboMinute);
            CardWebsite.Controls.Add(LabelInclude);
            CardWebsite.Controls.Add(ComboInclude);
            CardWebsite.Controls.Add(LabelSensitive);
            CardWebsite.Controls.Add(LabelLocations);
            CardWebsite.Controls.Add(ListLocations);
            CardWebsite.Controls.Add(LabelHint);
            CardWebsite.Controls.Add(LabelDaily);
            CardWebsite.Controls.Add(ComboDaily);
            CardWebsite.Controls.Add(LabelWeekly);
            CardWebsite.Controls.Add(ComboWeekly);
            CardWebsite.Controls.Add(LabelMonthly);
            CardWebsite.Controls.Add(ComboMonthly);
            CardWebsite.Controls.Add(LabelLast);
            CardWebsite.Location = new Point(16, 84);
            CardWebsite.Name = "CardWebsite";
            CardWebsite.Size = new Size(728, 560);
            CardWebsite.Title = Strings.WebsiteBackup_Card;
            // 
            // CheckEnabled
            // 
            CheckEnabled.AutoSize = false;
            CheckEnabled.Font = new Font("Segoe UI Semibold", 14F);
            CheckEnabled.Location = new Point(16, 48);
            CheckEnabled.Name = "CheckEnabled";
            CheckEnabled.Size = new Size(640, 48);
            CheckEnabled.Text = Strings.WebsiteBackup_Enable;
            // 
            // LabelFrequency
            // 
            LabelFrequency.Location = new Point(16, 96);
            LabelFrequency.Name = "LabelFrequency";
            LabelFrequency.Size = new Size(160, 28);
            LabelFrequency.Text = Strings.WebsiteBackup_Frequency;
            // 
            // ComboFrequency
            // 
            ComboFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboFrequency.Location = new Point(184, 92);
            ComboFrequency.Name = "ComboFrequency";
            ComboFrequency.Size = new Size(520, 32);
            // 
            // LabelWeekday
            // 
            LabelWeekday.Location = new Point(16, 144);
            LabelWeekday.Name = "LabelWeekday";
            LabelWeekday.Size = new Size(160, 28);
            LabelWeekday.Text = Strings.WebsiteBackup_Day;
            // 
            // ComboWeekday
            // 
            ComboWeekday.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboWeekday.Location = new Point(184, 140);
            ComboWeekday.Name = "ComboWeekday";
            ComboWeekday.Size = new Size(200, 32);
            // 
            // LabelMonthDay
            // 
            LabelMonthDay.Location = new Point(400, 144);
            LabelMonthDay.Name = "LabelMonthDay";
            LabelMonthDay.Size = new Size(120, 28);
            LabelMonthDay.Text = Strings.WebsiteBackup_MonthDay;
            // 
            // ComboMonthDay
            // 
            ComboMonthDay.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboMonthDay.Location = new Point(528, 140);
            ComboMonthDay.Name = "ComboMonthDay";
            ComboMonthDay.Size = new Size(176, 32);
            // 
            // LabelTime
            // 
            LabelTime.Location = new Point(16, 192);
            LabelTime.Name = "LabelTime";
            LabelTime.Size = new Size(160, 28);
            LabelTime.Text = Strings.WebsiteBackup_Time;
            // 
            // ComboHour
            // 
            ComboHour.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboHour.Location = new Point(184, 188);
            ComboHour.Name = "ComboHour";
            ComboHour.Size = new Size(120, 32);
            // 
            // ComboMinute
            // 
            ComboMinute.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboMinute.Location = new Point(316, 188);
            ComboMinute.Name = "ComboMinute";
            ComboMinute.Size = new Size(120, 32);
            // 
            // LabelInclude
            // 
            LabelInclude.Location = new Point(16, 240);
            LabelInclude.Name = "LabelInclude";
            LabelInclude.Size = new Size(160, 28);
            LabelInclude.Text = Strings.WebsiteBackup_Include;
            // 
            // ComboInclude
            // 
            ComboInclude.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboInclude.Location = new Point(184, 236);
            ComboInclude.Name = "ComboInclude";
            ComboInclude.Size = new Size(520, 32);
            // 
            // LabelSensitive
            // 
            LabelSensitive.Location = new Point(184, 276);
            LabelSensitive.Name = "LabelSensitive";
            LabelSensitive.Size = new Size(520, 40);
            LabelSensitive.Text = Strings.WebsiteBackup_Sensitive;
            // 
            // LabelLocations
            // 
            LabelLocations.Location = new Point(16, 328);
            LabelLocations.Name = "LabelLocations";
            LabelLocations.Size = new Size(160, 28);
            LabelLocations.Text = Strings.WebsiteBackup_Locations;
            // 
            // ListLocations
            // 
            ListLocations.CheckOnClick = true;
            ListLocations.Location = new Point(184, 324);
            ListLocations.Name = "ListLocations";
            ListLocations.Size = new Size(360, 96);
            // 
            // LabelHint
            // 
            LabelHint.Location = new Point(184, 424);
            LabelHint.Name = "LabelHint";
            LabelHint.Size = new Size(520, 28);
            LabelHint.Text = Strings.WebsiteBackup_LocationsHint;
            // 
            // LabelDaily
            // 
            LabelDaily.Location = new Point(16, 468);
            LabelDaily.Name = "LabelDaily";
            LabelDaily.Size = new Size(160, 28);
            LabelDaily.Text = Strings.Backup_TypeDaily;
            // 
            // ComboDaily
            // 
            ComboDaily.Location = new Point(184, 464);
            ComboDaily.Name = "ComboDaily";
            ComboDaily.Size = new Size(120, 32);
            // 
            // LabelWeekly
            // 
            LabelWeekly.Location = new Point(312, 468);
            LabelWeekly.Name = "LabelWeekly";
            LabelWeekly.Size = new Size(100, 28);
            LabelWeekly.Text = Strings.Backup_TypeWeekly;
            // 
            // ComboWeekly
            // 
            ComboWeekly.Location = new Point(424, 464);
            ComboWeekly.Name = "ComboWeekly";
            ComboWeekly.Size = new Size(112, 32);
            // 
            // LabelMonthly
            // 
            LabelMonthly.Location = new Point(548, 468);
            LabelMonthly.Name = "LabelMonthly";
            LabelMonthly.Size = new Size(72, 28);
            LabelMonthly.Text = Strings.Backup_TypeMonthly;
            // 
            // ComboMonthly
            // 
            ComboMonthly.Location = new Point(624, 464);
            ComboMonthly.Name = "ComboMonthly";
            ComboMonthly.Size = new Size(80, 32);
            // 
            // LabelLast
            // 
            LabelLast.Location = new Point(16, 508);
            LabelLast.Name = "LabelLast";
            LabelLast.Size = new Size(696, 40);
            LabelLast.Text = Strings.WebsiteBackup_StatusOff;
            // 
            // BottomBar
            // 
            BottomBar.Controls.Add(ButtonSave);
            BottomBar.Controls.Add(ButtonClose);
            BottomBar.Dock = DockStyle.Bottom;
            BottomBar.Location = new Point(0, 656);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new Size(760, 72);
            // 
            // ButtonSave
            // 
            ButtonSave.AutoSize = false;
            ButtonSave.CenterText = true;
            ButtonSave.Font = new Font("Segoe UI Semibold", 12F);
            ButtonSave.Location = new Point(436, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new Size(160, 48);
            ButtonSave.Text = Strings.BackupSchedule_ButtonSave_Text;
            ButtonSave.Click += ButtonSave_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.AutoSize = false;
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 12F);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(608, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(140, 48);
            ButtonClose.Text = Strings.BackupSchedule_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // FormWebsiteBackup
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(233, 239, 248);
            CancelButton = ButtonClose;
            ClientSize = new Size(760, 728);
            Controls.Add(CardWebsite);
            Controls.Add(HeaderBar);
            Controls.Add(BottomBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormWebsiteBackup";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.WebsiteBackup_Form;
            HeaderBar.ResumeLayout(false);
            CardWebsite.ResumeLayout(false);
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private RockHeaderBar HeaderBar;
        private Label LabelHeader;
        private RockCardPanel CardWebsite;
        private CheckBox CheckEnabled;
        private Label LabelFrequency;
        private ComboBox ComboFrequency;
        private Label LabelWeekday;
        private ComboBox ComboWeekday;
        private Label LabelMonthDay;
        private ComboBox ComboMonthDay;
        private Label LabelTime;
        private ComboBox ComboHour;
        private ComboBox ComboMinute;
        private Label LabelInclude;
        private ComboBox ComboInclude;
        private Label LabelSensitive;
        private Label LabelLocations;
        private CheckedListBox ListLocations;
        private Label LabelHint;
        private Label LabelDaily;
        private ComboBox ComboDaily;
        private ComboBox ComboWeekly;
        private ComboBox ComboMonthly;
        private Label LabelWeekly;
        private Label LabelMonthly;
        private Label LabelLast;
        private RockBottomBar BottomBar;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonClose;
    }
}
