/*
 * Lets the user view and edit the active church's website backup schedule. The constructor fills
 * every choice list, and OnShown then copies the stored schedule into the controls. Save builds a
 * new schedule from the controls and stores it. Small switch helpers translate between combo
 * indexes and stored values, so the order of items added in the constructor must match those
 * switches. ApplyFrequency shows the day and time pickers that suit the chosen frequency. The
 * _sample flag makes loading, saving and that show/hide logic do nothing.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Settings form for the active church's website backup schedule:
    /// frequency, time, what to include, the backup locations and how many
    /// daily, weekly and monthly copies to keep.
    /// </summary>
    public partial class FormWebsiteBackup : Form
    {
        /// <summary>
        /// Set only by ShowSample; when true the form never reads or writes a schedule and keeps
        /// every control visible.
        /// </summary>
        private bool _sample;

        public FormWebsiteBackup()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Frequency choices
            ComboFrequency.Items.Add(Strings.WebsiteBackup_Never);
            // Item positions are fixed: 0 never, 1 daily, 2 weekly, 3 monthly, 4 with-database,
            // matching FrequencyValue and FrequencyIndex.
            ComboFrequency.Items.Add(Strings.Backup_Daily);
            ComboFrequency.Items.Add(Strings.Backup_Weekly);
            ComboFrequency.Items.Add(Strings.Backup_TypeMonthly);
            ComboFrequency.Items.Add(Strings.WebsiteBackup_WithDatabase);

            // Weekday names come from the culture (Sunday first, as .NET
            // arranges them).
            foreach (string day in System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.DayNames)
            {
                // The selected index is saved as Weekday unchanged, so stored values follow
                // DayNames order.
                ComboWeekday.Items.Add(day);
            }

            // Only days 1 to 28 are offered, which exist in every month. LoadSchedule clamps a
            // stored 31 to 28, which gives index 27.
            for (int day = 1; day <= 28; day++)
            {
                ComboMonthDay.Items.Add(day.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }

            // The index equals the hour, so Load and Save use it directly with no lookup.
            for (int hour = 0; hour < 24; hour++)
            {
                ComboHour.Items.Add(hour.ToString("00", System.Globalization.CultureInfo.CurrentCulture));
            }

            // Positions 0 to 3 stand for 0, 15, 30 and 45 minutes, matching MinuteValue and
            // MinuteIndex.
            ComboMinute.Items.Add("00");
            ComboMinute.Items.Add("15");
            ComboMinute.Items.Add("30");
            ComboMinute.Items.Add("45");

            // Positions 0 database, 1 uploads and 2 full match IncludeValue and IncludeIndex.
            ComboInclude.Items.Add(Strings.WebsiteBackup_ScopeDatabase);
            ComboInclude.Items.Add(Strings.WebsiteBackup_ScopeUploads);
            ComboInclude.Items.Add(Strings.WebsiteBackup_ScopeFull);

            // The defaults 7, 4 and 12 are the same fallbacks ButtonSave_Click passes to
            // ParseCount.
            FillCount(ComboDaily, BackupRetention.DailyPresets, 7);
            FillCount(ComboWeekly, BackupRetention.WeeklyPresets, 4);
            FillCount(ComboMonthly, BackupRetention.MonthlyPresets, 12);

            // Hooked after the items exist, so each frequency change re-runs the visibility rules.
            ComboFrequency.SelectedIndexChanged += (_, _) => ApplyFrequency();
        }

        /// <summary>
        /// _sample is set before any SelectedIndex, so the change event's ApplyFrequency call
        /// returns early and all pickers stay visible. Index 2 means weekly, and hour index 2 means
        /// 02.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            var screenshot = new FormWebsiteBackup();
            screenshot._sample = true;
            screenshot.CheckEnabled.Checked = false;
            screenshot.ComboFrequency.SelectedIndex = 2;
            screenshot.ComboWeekday.SelectedIndex = 0;
            screenshot.ComboMonthDay.SelectedIndex = 0;
            screenshot.ComboHour.SelectedIndex = 2;
            screenshot.ComboMinute.SelectedIndex = 0;
            screenshot.ComboInclude.SelectedIndex = 0;
            screenshot.ListLocations.Items.Add("D:\\LorleVel Backups", true);
            screenshot.ListLocations.Items.Add("E:\\LorleVel Backups", false);
            screenshot.LabelLast.Text = Strings.WebsiteBackup_StatusOff;
            screenshot.ApplyFrequency();
            ScreenshotSampleWindow.Show(screenshot, owner);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A sample keeps its fixed values instead of loading the stored schedule.
            if (_sample)
            {
                return;
            }
            LoadSchedule();
        }

        private void LoadSchedule()
        {
            // Both the website schedule and the database schedule are read for the same church,
            // and both go to EnsurePlaces before the places list is built.
            int churchId = ChurchTenantService.Instance.ActiveTenantId;
            WebsiteBackupSchedule schedule = WebsiteBackupScheduleStore.Read(churchId);
            BackupSchedule databaseSchedule = BackupScheduleStore.Read(churchId);
            WebsiteBackupScheduleStore.EnsurePlaces(schedule, databaseSchedule);

            CheckEnabled.Checked = schedule.Enabled;
            ComboFrequency.SelectedIndex = FrequencyIndex(schedule.Frequency);
            // Keeps the stored weekday inside the list; a stored 9 with seven names becomes 6.
            ComboWeekday.SelectedIndex = Math.Clamp(schedule.Weekday, 0, Math.Max(0, ComboWeekday.Items.Count - 1));
            // Converts the 1-based day to a 0-based index; a stored 0 becomes day 1, which is
            // index 0.
            ComboMonthDay.SelectedIndex = Math.Clamp(schedule.MonthDay, 1, 28) - 1;
            ComboHour.SelectedIndex = Math.Clamp(schedule.Hour, 0, 23);
            ComboMinute.SelectedIndex = MinuteIndex(schedule.Minute);
            ComboInclude.SelectedIndex = IncludeIndex(schedule.Include);
            // These use Text rather than SelectedIndex, so a count that is not among the presets
            // still shows.
            ComboDaily.Text = schedule.DailyKeep.ToString(System.Globalization.CultureInfo.CurrentCulture);
            ComboWeekly.Text = schedule.WeeklyKeep.ToString(System.Globalization.CultureInfo.CurrentCulture);
            ComboMonthly.Text = schedule.MonthlyKeep.ToString(System.Globalization.CultureInfo.CurrentCulture);

            // The places are rebuilt from the schedule with their checked state; ButtonSave_Click
            // reads them back in this order.
            ListLocations.Items.Clear();
            foreach (WebsiteBackupPlace place in schedule.Places)
            {
                ListLocations.Items.Add(place.Path, place.Checked);
            }

            LabelLast.Text = WebsiteBackupWork.StatusLine(schedule);
            // Called directly so visibility matches the loaded frequency even if no index change
            // event fired.
            ApplyFrequency();
        }

        private void ButtonSave_Click(object? sender, EventArgs e)
        {
            if (_sample)
            {
                return;
            }

            // Builds a new schedule from the controls. Math.Max turns an unselected index of -1
            // into 0, and ParseCount falls back to 7, 4 or 12 for the typed counts.
            var schedule = new WebsiteBackupSchedule
            {
                Enabled = CheckEnabled.Checked,
                Frequency = FrequencyValue(),
                Weekday = Math.Max(0, ComboWeekday.SelectedIndex),
                MonthDay = ComboMonthDay.SelectedIndex + 1,
                Hour = Math.Max(0, ComboHour.SelectedIndex),
                Minute = MinuteValue(),
                Include = IncludeValue(),
                DailyKeep = BackupRetention.ParseCount(ComboDaily.Text, 7),
                WeeklyKeep = BackupRetention.ParseCount(ComboWeekly.Text, 4),
                MonthlyKeep = BackupRetention.ParseCount(ComboMonthly.Text, 12)
            };
            // Each list row becomes a place; a null item gives an empty path.
            for (int i = 0; i < ListLocations.Items.Count; i++)
            {
                schedule.Places.Add(new WebsiteBackupPlace
                {
                    Path = ListLocations.Items[i]?.ToString() ?? string.Empty,
                    Checked = ListLocations.GetItemChecked(i)
                });
            }
            // On failure the warning shows and the status line keeps its old text. On success the
            // form stays open and the status is recomputed from the saved schedule.
            if (!WebsiteBackupScheduleStore.TrySave(ChurchTenantService.Instance.ActiveTenantId, schedule))
            {
                MessageBox.Show(this, "The website backup schedule could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            LabelLast.Text = WebsiteBackupWork.StatusLine(schedule);
        }

        private void ButtonClose_Click(object? sender, EventArgs e)
        {
            Close();
        }

        // -------------------------------------------------------------
        // Option mapping
        // -------------------------------------------------------------

        private void ApplyFrequency()
        {
            if (_sample)
            {
                return;
            }
            string frequency = FrequencyValue();
            // Only the three timed frequencies show the hour and minute; "never" and
            // "with-database" hide them. For weekly, the weekday and time show while the month day
            // hides.
            bool automatic = frequency == "daily" || frequency == "weekly" || frequency == "monthly";
            LabelWeekday.Visible = frequency == "weekly";
            ComboWeekday.Visible = frequency == "weekly";
            LabelMonthDay.Visible = frequency == "monthly";
            ComboMonthDay.Visible = frequency == "monthly";
            LabelTime.Visible = automatic;
            ComboHour.Visible = automatic;
            ComboMinute.Visible = automatic;
        }

        /// <summary>
        /// Index -1 or any unknown index maps to "never".
        /// </summary>
        private string FrequencyValue() => ComboFrequency.SelectedIndex switch
        {
            1 => "daily",
            2 => "weekly",
            3 => "monthly",
            4 => "with-database",
            _ => "never"
        };

        /// <summary>
        /// Normalizes the stored text first, so any unrecognised value selects index 0, "never".
        /// </summary>
        private static int FrequencyIndex(string frequency) => WebsiteBackupRules.NormalizeFrequency(frequency) switch
        {
            "daily" => 1,
            "weekly" => 2,
            "monthly" => 3,
            "with-database" => 4,
            _ => 0
        };

        /// <summary>
        /// An unselected include maps to "database".
        /// </summary>
        private string IncludeValue() => ComboInclude.SelectedIndex switch
        {
            1 => "uploads",
            2 => "full",
            _ => "database"
        };

        /// <summary>
        /// Unrecognised include values select index 0, "database".
        /// </summary>
        private static int IncludeIndex(string include) => WebsiteBackupRules.NormalizeInclude(include) switch
        {
            "uploads" => 1,
            "full" => 2,
            _ => 0
        };

        private int MinuteValue() => ComboMinute.SelectedIndex switch
        {
            1 => 15,
            2 => 30,
            3 => 45,
            _ => 0
        };

        /// <summary>
        /// The minute is snapped first, and any result other than 15, 30 or 45 selects index 0.
        /// </summary>
        private static int MinuteIndex(int minute) => WebsiteBackupRules.SnapMinute(minute) switch
        {
            15 => 1,
            30 => 2,
            45 => 3,
            _ => 0
        };

        /// <summary>
        /// Adds the presets and then sets Text, so the shown default need not be one of the
        /// presets.
        /// </summary>
        private static void FillCount(ComboBox box, int[] presets, int selected)
        {
            foreach (int item in presets)
            {
                box.Items.Add(item.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }
            box.Text = selected.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
