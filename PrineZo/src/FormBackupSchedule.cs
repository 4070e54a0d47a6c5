/*
 * A dialog for editing the active tenant's scheduled backup. It covers on/off, daily or weekly
 * frequency, weekday and time, the main folder, extra copy locations, how many backups of each
 * generation to keep, and the backup password with a remember option. When the form is shown it
 * reads the stored schedule, fills the controls and the working location list, and only then turns
 * on the preview of kept backup files. Save checks the password fields, passes any typed password
 * to BackupPasswordMemory, reads the stored schedule again, overwrites the fields this form owns
 * and writes it back. ShowSample builds a display-only instance whose storage-touching handlers
 * return early.
 */
using PrineZo.UI;
using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormBackupSchedule : Form
    {
        /// <summary>
        /// Working list of extra locations. Each ListViewLocations item's Tag points at one of
        /// these objects, so checking an item edits the entry directly. Save copies the entries
        /// into a fresh list.
        /// </summary>
        private readonly List<BackupLocation> _locations = new List<BackupLocation>();

        /// <summary>
        /// Set only by ShowSample. It makes Shown, the location and browse handlers, Save, Forget
        /// and the preview return without touching storage.
        /// </summary>
        private bool _sample;
        /// <summary>
        /// Stays false until Shown has filled every control. The retention and folder TextChanged
        /// handlers fire while the constructor and Shown set values, and RefreshBackupList ignores
        /// them until this is set.
        /// </summary>
        private bool _listReady;
        /// <summary>
        /// True while ShowLocations rebuilds the list. ItemChecked and SelectedIndexChanged, raised
        /// by adding items, then neither overwrite Enabled nor refresh the preview.
        /// </summary>
        private bool _filling;
        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockHeaderBar HeaderBar;
        private Label LabelHeader;
        private PrineZo.UI.RockCardPanel CardSchedule;
        private Label LabelExplain;
        private PrineZo.UI.RockToggle CheckBoxEnabled;
        private Label LabelFrequency;
        private ComboBox ComboBoxFrequency;
        private Label LabelWeekday;
        private ComboBox ComboBoxWeekday;
        private Label LabelRunAfter;
        private NumericUpDown NumericHour;
        private NumericUpDown NumericMinute;
        private Label LabelFolder;
        private TextBox TextBoxFolder;
        private PrineZo.UI.RockPillButton ButtonBrowse;
        private Label LabelLocations;
        private ListView ListViewLocations;
        private PrineZo.UI.RockPillButton ButtonAddLocation;
        private PrineZo.UI.RockPillButton ButtonRemoveLocation;
        private Label LabelDaily;
        private ComboBox ComboBoxDaily;
        private Label LabelWeekly;
        private ComboBox ComboBoxWeekly;
        private Label LabelMonthly;
        private ComboBox ComboBoxMonthly;
        private Label LabelPassword;
        private TextBox TextBoxPassword;
        private Label LabelConfirm;
        private TextBox TextBoxConfirm;
        private PrineZo.UI.RockToggle CheckBoxRemember;
        private Label LabelHint;
        private Label LabelLast;
        private ListView ListViewBackups;
        private PrineZo.UI.RockBottomBar BottomBar;
        private PrineZo.UI.RockPillButton ButtonSave;
        private PrineZo.UI.RockPillButton ButtonClose;
        private PrineZo.UI.RockPillButton ButtonForget;
        
        public FormBackupSchedule()
        {
            // Must run first, because every statement below uses controls it creates, including
            // ButtonClose's font.
            InitializeComponent();

            PrineZo.UI.LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The help button sits at x 308 to 428, between ButtonForget (16 to 296) and
            // ButtonSave (from 436) in the bottom bar.
            RockPillButton helpButton = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("Vbs_ButtonHelp"),
                IsDanger = true,
                CenterText = true,
                Font = ButtonClose.Font,
                Location = new Point(308, 12),
                Size = new Size(120, 48)
            };
            PrineZo.UI.LorleVelToolTips.Set(helpButton, "BackupSchedule_ButtonHelp_ToolTip", false);
            helpButton.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(
                this,
                Strings.BackupSchedule_Form_Text,
                Strings.Get("BackupSchedule_HelpBody"));
            BottomBar.Controls.Add(helpButton);
            RockBottomBarLayout.Remember(helpButton);

            // Index 0 means daily and index 1 means weekly. Shown and Save both map the schedule's
            // Frequency through this order.
            ComboBoxFrequency.Items.Add(Strings.Backup_Daily);
            ComboBoxFrequency.Items.Add(Strings.Backup_Weekly);
            // DayNames starts with Sunday, so the stored Weekday is a Sunday-based index into this
            // list.
            foreach (string day in CultureInfo.CurrentUICulture.DateTimeFormat.DayNames)
                ComboBoxWeekday.Items.Add(day);
            NumericHour.Minimum = 0;
            NumericHour.Maximum = 23;
            NumericMinute.Minimum = 0;
            NumericMinute.Maximum = 59;

            // Starting retention counts of 7, 4 and 12. Shown replaces them with the stored
            // values.
            FillCount(ComboBoxDaily, BackupRetention.DailyPresets, 7);
            FillCount(ComboBoxWeekly, BackupRetention.WeeklyPresets, 4);
            FillCount(ComboBoxMonthly, BackupRetention.MonthlyPresets, 12);

            ListViewBackups.Columns.Add(Strings.Backup_ColumnDate, 200);
            ListViewBackups.Columns.Add(Strings.Backup_ColumnType, 120);
            ListViewBackups.Columns.Add(Strings.Backup_ColumnFile, 360);
            ListViewLocations.Columns.Add(Strings.BackupSchedule_LabelFolder_Text, 250);
            ListViewLocations.Columns.Add(Strings.Backup_LocationStatus, 140);
            // These handlers fire during setup too, but RefreshBackupList returns until _listReady
            // is set.
            ComboBoxDaily.TextChanged += (_, _) => RefreshBackupList();
            ComboBoxWeekly.TextChanged += (_, _) => RefreshBackupList();
            ComboBoxMonthly.TextChanged += (_, _) => RefreshBackupList();
            TextBoxFolder.TextChanged += (_, _) => RefreshBackupList();
        }

        /// <summary>
        /// Fills a new form with fixed example values and no storage reads. Because _sample is set,
        /// Shown returns at once and these values stay on screen.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            FormBackupSchedule form = new FormBackupSchedule();
            form._sample = true;
            form.ComboBoxFrequency.SelectedIndex = 0;
            form.ComboBoxWeekday.SelectedIndex = 0;
            form.TextBoxFolder.Text = @"D:\LorleVel Backups";
            form.NumericHour.Value = 2;
            form._locations.Add(new BackupLocation
            {
                Path = @"E:\LorleVel Backups",
                Enabled = true,
                LastResult = "ok",
                LastRunUtc = "2026-10-11T06:00:00.0000000Z"
            });
            form._locations.Add(new BackupLocation
            {
                Path = @"D:\LorleVel Backups",
                Enabled = true,
                LastResult = "missing",
                LastRunUtc = "2026-10-11T06:00:00.0000000Z"
            });
            form.ShowLocations();
            // Refills the retention boxes with the same defaults the constructor used.
            FillCount(form.ComboBoxDaily, BackupRetention.DailyPresets, 7);
            FillCount(form.ComboBoxWeekly, BackupRetention.WeeklyPresets, 4);
            FillCount(form.ComboBoxMonthly, BackupRetention.MonthlyPresets, 12);
            form.LabelLast.Text = Strings.ApplicationSettings_LabelBackupStatus_Text;
            form.ListViewBackups.Items.Add(new ListViewItem(new[] { "2026-10-11 2:00 AM", Strings.Backup_TypeDaily, "grace-2026-10-11-0200.swbak" }));
            form.ListViewBackups.Items.Add(new ListViewItem(new[] { "2026-10-04 2:00 AM", Strings.Backup_TypeWeekly, "grace-2026-10-04-0200.swbak" }));
            form.ListViewBackups.Items.Add(new ListViewItem(new[] { "2026-09-30 2:00 AM", Strings.Backup_TypeMonthly, "grace-2026-09-30-0200.swbak" }));
            ScreenshotSampleWindow.Show(form, owner);
        }

        /// <summary>
        /// Loads the active tenant's schedule into the controls. The clamps guard against stored
        /// values out of range: Hour 25 shows as 23, and Weekday 9 with seven day names shows as
        /// index 6. Math.Max keeps the upper bound at least 0, because Math.Clamp throws when min
        /// exceeds max.
        /// </summary>
        private void FormBackupSchedule_Shown(object sender, EventArgs e)
        {
            if (_sample)
                return;
            BackupSchedule schedule = BackupScheduleStore.Read(ChurchTenantService.Instance.ActiveTenantId);
            CheckBoxEnabled.Checked = schedule.Enabled;
            // Any Frequency other than "weekly", in any letter case, shows as daily.
            ComboBoxFrequency.SelectedIndex = string.Equals(schedule.Frequency, "weekly",
                StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            ComboBoxWeekday.SelectedIndex = Math.Clamp(schedule.Weekday, 0, Math.Max(0, ComboBoxWeekday.Items.Count - 1));
            NumericHour.Value = Math.Clamp(schedule.Hour, 0, 23);
            NumericMinute.Value = Math.Clamp(schedule.Minute, 0, 59);
            FillCount(ComboBoxDaily, BackupRetention.DailyPresets, schedule.DailyKeep);
            FillCount(ComboBoxWeekly, BackupRetention.WeeklyPresets, schedule.WeeklyKeep);
            FillCount(ComboBoxMonthly, BackupRetention.MonthlyPresets, schedule.MonthlyKeep);
            // An empty stored folder shows BackupNames.DefaultFolder() instead.
            TextBoxFolder.Text = schedule.Folder.Length == 0 ? BackupNames.DefaultFolder() : schedule.Folder;
            _locations.Clear();
            // Runs before Locations is enumerated, so any changes it makes to the schedule appear
            // in the list.
            BackupLocationCopy.AdoptLegacy(schedule);
            foreach (BackupLocation location in schedule.Locations)
            {
                // Null entries and blank paths are dropped from the working list.
                if (location != null && !string.IsNullOrWhiteSpace(location.Path))
                    _locations.Add(location);
            }
            ShowLocations();
            LabelLast.Text = DatabaseBackupText.LastLine(schedule);
            PrefillSavedPassword(schedule.Enabled);
            // Set only after every control is filled, followed by one explicit refresh that builds
            // the preview.
            _listReady = true;
            RefreshBackupList();
            ActiveControl = CheckBoxEnabled;
        }


        /// <summary>Prefills the saved password and sets the Remember toggle's starting state.</summary>
        private void PrefillSavedPassword(bool scheduleEnabled)
        {
            // Both boxes receive the saved value, so Save's match check passes when the user
            // changes nothing.
            string saved = BackupPasswordMemory.ReadActive();
            if (saved.Length > 0)
            {
                TextBoxPassword.Text = saved;
                TextBoxConfirm.Text = saved;
            }
            // The starting state comes from whether the schedule is enabled and whether a saved
            // password was found.
            CheckBoxRemember.Checked = BackupPasswordMemory.StartsChecked(scheduleEnabled, saved.Length > 0);
        }

        /// <summary>
        /// Turning the schedule on forces Remember on, because Save refuses an enabled schedule
        /// without it. Turning the schedule off leaves Remember as it is.
        /// </summary>
        private void CheckBoxEnabled_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxEnabled.Checked)
                CheckBoxRemember.Checked = true;
        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            BrowseInto(TextBoxFolder);
        }
        
        /// <summary>
        /// Rejects a folder that SameFolder matches against the main folder or an existing
        /// location, reporting this in LabelLast. A new location starts enabled. Selecting the new
        /// last item raises SelectedIndexChanged after _filling is cleared, so the preview switches
        /// to that folder.
        /// </summary>
        private void ButtonAddLocation_Click(object sender, EventArgs e)
        {
            if (_sample)
                return;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                    return;
                string path = dialog.SelectedPath.Trim();
                if (path.Length == 0)
                    return;
                if (BackupLocationCopy.SameFolder(TextBoxFolder.Text, path)
                    || _locations.Exists(item => BackupLocationCopy.SameFolder(item.Path, path)))
                {
                    LabelLast.Text = Strings.Backup_LocationDuplicate;
                    return;
                }
                _locations.Add(new BackupLocation { Path = path, Enabled = true });
                ShowLocations();
                if (ListViewLocations.Items.Count > 0)
                    ListViewLocations.Items[ListViewLocations.Items.Count - 1].Selected = true;
            }
        }
        
        /// <summary>
        /// Removes the entry behind the first selected item. The rebuilt list has no selection, so
        /// the refresh falls back to the main folder.
        /// </summary>
        private void ButtonRemoveLocation_Click(object sender, EventArgs e)
        {
            if (_sample || ListViewLocations.SelectedItems.Count == 0)
                return;
            BackupLocation location = ListViewLocations.SelectedItems[0].Tag as BackupLocation;
            if (location != null)
                _locations.Remove(location);
            ShowLocations();
            RefreshBackupList();
        }
        
        /// <summary>
        /// Writes the check state straight into the tagged BackupLocation. Nothing is stored until
        /// Save.
        /// </summary>
        private void ListViewLocations_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (_sample || _filling || e.Item == null)
                return;
            BackupLocation location = e.Item.Tag as BackupLocation;
            if (location != null)
                location.Enabled = e.Item.Checked;
        }
        
        private void ListViewLocations_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_sample || _filling || !_listReady)
                return;
            RefreshBackupList();
        }
        
        /// <summary>
        /// The dialog starts in the box's current folder only if that directory exists. On OK the
        /// box text is replaced, which also raises TextChanged and its own refresh.
        /// </summary>
        private void BrowseInto(TextBox box)
        {
            if (_sample)
                return;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (Directory.Exists(box.Text))
                    dialog.SelectedPath = box.Text;
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                {
                    box.Text = dialog.SelectedPath;
                    RefreshBackupList();
                }
            }
        }

        /// <summary>
        /// Checks run in this order, and each failure writes a message to LabelLast and stops:
        /// folder present, passwords match, Remember on, a password available, and the password
        /// kept.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (_sample)
                return;
            if (CheckBoxEnabled.Checked && TextBoxFolder.Text.Trim().Length == 0)
            {
                LabelLast.Text = Strings.Backup_FolderMissing;
                return;
            }

            // The comparison is ordinal, so letter case matters. On a mismatch both boxes are
            // cleared so the user retypes both.
            bool typed = TextBoxPassword.Text.Length > 0 || TextBoxConfirm.Text.Length > 0;
            if (typed && !string.Equals(TextBoxPassword.Text, TextBoxConfirm.Text, StringComparison.Ordinal))
            {
                LabelLast.Text = Strings.Backup_PasswordMismatch;
                TextBoxPassword.Text = string.Empty;
                TextBoxConfirm.Text = string.Empty;
                return;
            }
            // An enabled schedule requires Remember. CheckBoxEnabled_CheckedChanged normally keeps
            // this on.
            if (CheckBoxEnabled.Checked && !CheckBoxRemember.Checked)
            {
                LabelLast.Text = Strings.Backup_ScheduleNeedsRemember;
                return;
            }
            // When nothing is typed and no password is saved for the active church, an enabled
            // schedule is refused.
            bool remembered = BackupPasswordMemory.SavedForActiveChurch();
            if (CheckBoxEnabled.Checked && TextBoxPassword.Text.Length == 0 && !remembered)
            {
                LabelLast.Text = Strings.Backup_NoPasswordStored;
                return;
            }
            // Runs only when a password was typed, passing the Remember choice along. On failure
            // nothing is written to the schedule.
            if (TextBoxPassword.Text.Length > 0
                && !BackupPasswordMemory.TryKeep(CheckBoxRemember.Checked, TextBoxPassword.Text))
            {
                LabelLast.Text = Strings.Backup_Failed;
                return;
            }
            // The boxes are cleared before the schedule is written, so a failed TrySave leaves
            // them empty.
            TextBoxPassword.Text = string.Empty;
            TextBoxConfirm.Text = string.Empty;

            // Reads the stored schedule again so that fields this form does not set keep their
            // stored values.
            BackupSchedule schedule = BackupScheduleStore.Read(ChurchTenantService.Instance.ActiveTenantId);
            schedule.Enabled = CheckBoxEnabled.Checked;
            schedule.Frequency = ComboBoxFrequency.SelectedIndex == 1 ? "weekly" : "daily";
            // A SelectedIndex of -1, meaning nothing selected, is stored as 0.
            schedule.Weekday = ComboBoxWeekday.SelectedIndex < 0 ? 0 : ComboBoxWeekday.SelectedIndex;
            schedule.Hour = (int)NumericHour.Value;
            schedule.Minute = (int)NumericMinute.Value;
            // Uses the same fallback counts as the preview, so the saved values match what the
            // list showed.
            schedule.DailyKeep = BackupRetention.ParseCount(ComboBoxDaily.Text, 7);
            schedule.WeeklyKeep = BackupRetention.ParseCount(ComboBoxWeekly.Text, 4);
            schedule.MonthlyKeep = BackupRetention.ParseCount(ComboBoxMonthly.Text, 12);
            schedule.Folder = TextBoxFolder.Text.Trim();
            // SecondFolder is cleared, so extra folders are carried only in Locations.
            schedule.SecondFolder = string.Empty;
            schedule.Locations = new List<BackupLocation>();
            // Copies each entry with a trimmed path, skipping blanks. LastResult and LastRunUtc
            // carry over unchanged.
            foreach (BackupLocation location in _locations)
            {
                if (location == null || string.IsNullOrWhiteSpace(location.Path))
                    continue;
                schedule.Locations.Add(new BackupLocation
                {
                    Path = location.Path.Trim(),
                    Enabled = location.Enabled,
                    LastResult = location.LastResult,
                    LastRunUtc = location.LastRunUtc
                });
            }
            if (!BackupScheduleStore.TrySave(ChurchTenantService.Instance.ActiveTenantId, schedule))
            {
                LabelLast.Text = Strings.Backup_Failed;
                return;
            }
            // OK is returned only after TrySave succeeds.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Removes the remembered password. Only on success are the boxes and Remember cleared. A
        /// failure leaves them as they were.
        /// </summary>
        private void ButtonForget_Click(object sender, EventArgs e)
        {
            if (_sample)
                return;
            if (!BackupPasswordMemory.TryForget())
            {
                LabelLast.Text = Strings.Backup_Failed;
                return;
            }
            TextBoxPassword.Text = string.Empty;
            TextBoxConfirm.Text = string.Empty;
            CheckBoxRemember.Checked = false;
            LabelLast.Text = Strings.Backup_PasswordForgotten;
        }

        /// <summary>
        /// Rebuilds the box with the presets in order, appends the clamped value if it is not one
        /// of them, and shows it as the text. For example, presets 3, 7 and 14 with a value
        /// clamping to 10 give the items 3, 7, 14, 10 and the text 10. Clearing first keeps
        /// repeated calls from duplicating items.
        /// </summary>
        private static void FillCount(ComboBox box, int[] presets, int value)
        {
            box.Items.Clear();
            int clamped = BackupRetention.ClampCount(value);
            bool found = false;
            foreach (int preset in presets)
            {
                box.Items.Add(preset.ToString(CultureInfo.CurrentCulture));
                if (preset == clamped)
                    found = true;
            }
            if (!found)
                box.Items.Add(clamped.ToString(CultureInfo.CurrentCulture));
            box.Text = clamped.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Rebuilds the list from _locations. Checked is set after Add, and the ItemChecked it
        /// raises is ignored because _filling is true. The finally block resets _filling and ends
        /// the update even if an item fails.
        /// </summary>
        private void ShowLocations()
        {
            _filling = true;
            ListViewLocations.BeginUpdate();
            ListViewLocations.Items.Clear();
            try
            {
                foreach (BackupLocation location in _locations)
                {
                    ListViewItem item = new ListViewItem(location.Path);
                    item.Tag = location;
                    item.SubItems.Add(StatusText(location));
                    ListViewLocations.Items.Add(item);
                    item.Checked = location.Enabled;
                }
            }
            finally
            {
                ListViewLocations.EndUpdate();
                _filling = false;
            }
        }

        /// <summary>
        /// Only "ok" shows a time. LastRunUtc is parsed with round-trip style and converted to
        /// local time, and if parsing fails the raw string is shown. Null or unknown results show
        /// the not-yet text.
        /// </summary>
        private static string StatusText(BackupLocation location)
        {
            if (string.Equals(location.LastResult, "ok", StringComparison.Ordinal))
            {
                string when = location.LastRunUtc;
                if (DateTime.TryParse(location.LastRunUtc, CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind, out DateTime parsed))
                {
                    when = parsed.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
                }
                return string.Format(CultureInfo.CurrentCulture, Strings.Backup_LocationOk, when);
            }
            if (string.Equals(location.LastResult, "missing", StringComparison.Ordinal))
                return Strings.Backup_LocationMissing;
            if (string.Equals(location.LastResult, "failed", StringComparison.Ordinal))
                return Strings.Backup_LocationFailed;
            return Strings.Backup_LocationNotYet;
        }
        
        /// <summary>
        /// Previews which backups the retention counts would keep. Exactly one selected location
        /// replaces the main folder, and several selected leave the main folder in use. An empty
        /// result shows a single placeholder row. The early return inside try still reaches
        /// EndUpdate through finally.
        /// </summary>
        private void RefreshBackupList()
        {
            if (_sample || !_listReady)
                return;

            // A single selected location overrides the main folder.
            string folder = TextBoxFolder.Text.Trim();
            if (ListViewLocations.SelectedItems.Count == 1)
            {
                BackupLocation selected = ListViewLocations.SelectedItems[0].Tag as BackupLocation;
                if (selected != null)
                    folder = selected.Path;
            }

            ListViewBackups.BeginUpdate();
            ListViewBackups.Items.Clear();
            try
            {
                string church = ChurchTenantService.Instance.ChurchNameOrDefault;
                IReadOnlyList<BackupKeptFile> kept = DatabaseBackupService.ListKept(
                    folder,
                    church,
                    BackupRetention.ParseCount(ComboBoxDaily.Text, 7),
                    BackupRetention.ParseCount(ComboBoxWeekly.Text, 4),
                    BackupRetention.ParseCount(ComboBoxMonthly.Text, 12));
                if (kept.Count == 0)
                {
                    ListViewBackups.Items.Add(new ListViewItem(new[]
                    {
                        Strings.Backup_ListEmpty,
                        string.Empty,
                        string.Empty
                    }));
                    return;
                }
                foreach (BackupKeptFile file in kept)
                {
                    ListViewBackups.Items.Add(new ListViewItem(new[]
                    {
                        file.LocalTime.ToString("g", CultureInfo.CurrentCulture),
                        GenerationText(file.Generation),
                        Path.GetFileName(file.Path)
                    }));
                }
            }
            finally
            {
                ListViewBackups.EndUpdate();
            }
        }
        
        /// <summary>
        /// Anything other than "weekly" or "monthly", including null, is shown as daily.
        /// </summary>
        private static string GenerationText(string generation)
        {
            if (string.Equals(generation, "weekly", StringComparison.Ordinal))
                return Strings.Backup_TypeWeekly;
            if (string.Equals(generation, "monthly", StringComparison.Ordinal))
                return Strings.Backup_TypeMonthly;
            return Strings.Backup_TypeDaily;
        }

        /// <summary>
        /// Also reached with Escape, because the form's CancelButton is ButtonClose.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Disposes the designer component container, if one exists, before the base form cleans
        /// up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, lays them out in the header, card and bottom bar, and wires the
        /// handlers, including Shown. The retention boxes keep the editable drop-down style, so a
        /// typed count reaches ParseCount. Frequency and weekday are drop-down lists only. Hour and
        /// minute ranges are set later in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            HeaderBar = new RockHeaderBar();
            LabelHeader = new Label();
            CardSchedule = new RockCardPanel();
            LabelExplain = new Label();
            CheckBoxEnabled = new RockToggle();
            LabelFrequency = new Label();
            ComboBoxFrequency = new ComboBox();
            LabelWeekday = new Label();
            ComboBoxWeekday = new ComboBox();
            LabelRunAfter = new Label();
            NumericHour = new NumericUpDown();
            NumericMinute = new NumericUpDown();
            LabelFolder = new Label();
            TextBoxFolder = new TextBox();
            ButtonBrowse = new RockPillButton();
            LabelLocations = new Label();
            ListViewLocations = new ListView();
            ButtonAddLocation = new RockPillButton();
            ButtonRemoveLocation = new RockPillButton();
            LabelDaily = new Label();
            ComboBoxDaily = new ComboBox();
            LabelWeekly = new Label();
            ComboBoxWeekly = new ComboBox();
            LabelMonthly = new Label();
            ComboBoxMonthly = new ComboBox();
            LabelPassword = new Label();
            TextBoxPassword = new TextBox();
            LabelConfirm = new Label();
            TextBoxConfirm = new TextBox();
            CheckBoxRemember = new RockToggle();
            LabelHint = new Label();
            LabelLast = new Label();
            ListViewBackups = new ListView();
            BottomBar = new RockBottomBar();
            ButtonSave = new RockPillButton();
            ButtonClose = new RockPillButton();
            ButtonForget = new RockPillButton();
            HeaderBar.SuspendLayout();
            CardSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)NumericHour).BeginInit();
            ((System.ComponentModel.ISupportInitialize)NumericMinute).BeginInit();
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
            LabelHeader.Text = Strings.BackupSchedule_LabelHeader_Text;
            // 
            // CardSchedule
            // 
            CardSchedule.BackColor = Color.FromArgb(243, 247, 254);
            CardSchedule.Controls.Add(LabelExplain);
            CardSchedule.Controls.Add(CheckBoxEnabled);
            CardSchedule.Controls.Add(LabelFrequency);
            CardSchedule.Controls.Add(ComboBoxFrequency);
            CardSchedule.Controls.Add(LabelWeekday);
            CardSchedule.Controls.Add(ComboBoxWeekday);
            CardSchedule.Controls.Add(LabelRunAfter);
            CardSchedule.Controls.Add(NumericHour);
            CardSchedule.Controls.Add(NumericMinute);
            CardSchedule.Controls.Add(LabelFolder);
            CardSchedule.Controls.Add(TextBoxFolder);
            CardSchedule.Controls.Add(ButtonBrowse);
            CardSchedule.Controls.Add(LabelLocations);
            CardSchedule.Controls.Add(ListViewLocations);
            CardSchedule.Controls.Add(ButtonAddLocation);
            CardSchedule.Controls.Add(ButtonRemoveLocation);
            CardSchedule.Controls.Add(LabelDaily);
            CardSchedule.Controls.Add(ComboBoxDaily);
            CardSchedule.Controls.Add(LabelWeekly);
            CardSchedule.Controls.Add(ComboBoxWeekly);
            CardSchedule.Controls.Add(LabelMonthly);
            CardSchedule.Controls.Add(ComboBoxMonthly);
            CardSchedule.Controls.Add(LabelPassword);
            CardSchedule.Controls.Add(TextBoxPassword);
            CardSchedule.Controls.Add(LabelConfirm);
            CardSchedule.Controls.Add(TextBoxConfirm);
            CardSchedule.Controls.Add(CheckBoxRemember);
            CardSchedule.Controls.Add(LabelHint);
            CardSchedule.Controls.Add(LabelLast);
            CardSchedule.Controls.Add(ListViewBackups);
            CardSchedule.Location = new Point(16, 84);
            CardSchedule.Name = "CardSchedule";
            CardSchedule.Size = new Size(728, 680);
            CardSchedule.Title = Strings.BackupSchedule_Card_Title;
            // 
            // LabelExplain
            // 
            LabelExplain.Font = new Font("Segoe UI", 12F);
            LabelExplain.Location = new Point(16, 48);
            LabelExplain.Name = "LabelExplain";
            LabelExplain.Size = new Size(696, 48);
            LabelExplain.Text = Strings.BackupSchedule_LabelExplain_Text;
            // 
            // CheckBoxEnabled
            // 
            CheckBoxEnabled.Font = new Font("Segoe UI", 12F);
            CheckBoxEnabled.Location = new Point(16, 100);
            CheckBoxEnabled.Name = "CheckBoxEnabled";
            CheckBoxEnabled.Size = new Size(500, 32);
            CheckBoxEnabled.Text = Strings.Backup_ScheduleOn;
            CheckBoxEnabled.CheckedChanged += CheckBoxEnabled_CheckedChanged;
            // 
            // LabelFrequency
            // 
            LabelFrequency.Font = new Font("Segoe UI", 12F);
            LabelFrequency.Location = new Point(16, 144);
            LabelFrequency.Name = "LabelFrequency";
            LabelFrequency.Size = new Size(150, 28);
            LabelFrequency.Text = Strings.BackupSchedule_LabelFrequency_Text;
            // 
            // ComboBoxFrequency
            // 
            ComboBoxFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFrequency.Font = new Font("Segoe UI", 12F);
            ComboBoxFrequency.Location = new Point(176, 140);
            ComboBoxFrequency.Name = "ComboBoxFrequency";
            ComboBoxFrequency.Size = new Size(160, 29);
            // 
            // LabelWeekday
            // 
            LabelWeekday.Font = new Font("Segoe UI", 12F);
            LabelWeekday.Location = new Point(352, 144);
            LabelWeekday.Name = "LabelWeekday";
            LabelWeekday.Size = new Size(80, 28);
            LabelWeekday.Text = Strings.BackupSchedule_LabelWeekday_Text;
            // 
            // ComboBoxWeekday
            // 
            ComboBoxWeekday.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxWeekday.Font = new Font("Segoe UI", 12F);
            ComboBoxWeekday.Location = new Point(440, 140);
            ComboBoxWeekday.Name = "ComboBoxWeekday";
            ComboBoxWeekday.Size = new Size(200, 29);
            // 
            // LabelRunAfter
            // 
            LabelRunAfter.Font = new Font("Segoe UI", 12F);
            LabelRunAfter.Location = new Point(16, 184);
            LabelRunAfter.Name = "LabelRunAfter";
            LabelRunAfter.Size = new Size(150, 28);
            LabelRunAfter.Text = Strings.BackupSchedule_LabelRunAfter_Text;
            // 
            // NumericHour
            // 
            NumericHour.Font = new Font("Segoe UI", 12F);
            NumericHour.Location = new Point(176, 180);
            NumericHour.Name = "NumericHour";
            NumericHour.Size = new Size(70, 29);
            // 
            // NumericMinute
            // 
            NumericMinute.Font = new Font("Segoe UI", 12F);
            NumericMinute.Location = new Point(256, 180);
            NumericMinute.Name = "NumericMinute";
            NumericMinute.Size = new Size(70, 29);
            // 
            // LabelFolder
            // 
            LabelFolder.Font = new Font("Segoe UI", 12F);
            LabelFolder.Location = new Point(16, 224);
            LabelFolder.Name = "LabelFolder";
            LabelFolder.Size = new Size(150, 28);
            LabelFolder.Text = Strings.BackupSchedule_LabelFolder_Text;
            // 
            // TextBoxFolder
            // 
            TextBoxFolder.Font = new Font("Segoe UI", 12F);
            TextBoxFolder.Location = new Point(176, 220);
            TextBoxFolder.Name = "TextBoxFolder";
            TextBoxFolder.Size = new Size(400, 29);
            // 
            // ButtonBrowse
            // 
            ButtonBrowse.AutoSize = false;
            ButtonBrowse.CenterText = true;
            ButtonBrowse.Font = new Font("Segoe UI Semibold", 11F);
            ButtonBrowse.IsLight = true;
            ButtonBrowse.Location = new Point(584, 216);
            ButtonBrowse.Name = "ButtonBrowse";
            ButtonBrowse.Size = new Size(120, 36);
            ButtonBrowse.Text = Strings.BackupSchedule_ButtonBrowse_Text;
            ButtonBrowse.Click += ButtonBrowse_Click;
            // 
            // LabelLocations
            // 
            LabelLocations.Font = new Font("Segoe UI", 12F);
            LabelLocations.Location = new Point(16, 264);
            LabelLocations.Name = "LabelLocations";
            LabelLocations.Size = new Size(150, 28);
            LabelLocations.Text = Strings.Backup_Locations;
            // 
            // ListViewLocations
            // 
            ListViewLocations.CheckBoxes = true;
            ListViewLocations.Font = new Font("Segoe UI", 11F);
            ListViewLocations.FullRowSelect = true;
            ListViewLocations.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            ListViewLocations.Location = new Point(176, 260);
            ListViewLocations.Name = "ListViewLocations";
            ListViewLocations.Size = new Size(400, 100);
            ListViewLocations.View = View.Details;
            ListViewLocations.ItemChecked += ListViewLocations_ItemChecked;
            ListViewLocations.SelectedIndexChanged += ListViewLocations_SelectedIndexChanged;
            // 
            // ButtonAddLocation
            // 
            ButtonAddLocation.AutoSize = false;
            ButtonAddLocation.CenterText = true;
            ButtonAddLocation.Font = new Font("Segoe UI Semibold", 11F);
            ButtonAddLocation.IsLight = true;
            ButtonAddLocation.Location = new Point(584, 260);
            ButtonAddLocation.Name = "ButtonAddLocation";
            ButtonAddLocation.Size = new Size(120, 36);
            ButtonAddLocation.Text = Strings.Backup_AddLocation;
            ButtonAddLocation.Click += ButtonAddLocation_Click;
            // 
            // ButtonRemoveLocation
            // 
            ButtonRemoveLocation.AutoSize = false;
            ButtonRemoveLocation.CenterText = true;
            ButtonRemoveLocation.Font = new Font("Segoe UI Semibold", 11F);
            ButtonRemoveLocation.IsLight = true;
            ButtonRemoveLocation.Location = new Point(584, 308);
            ButtonRemoveLocation.Name = "ButtonRemoveLocation";
            ButtonRemoveLocation.Size = new Size(120, 36);
            ButtonRemoveLocation.Text = Strings.Backup_RemoveLocation;
            ButtonRemoveLocation.Click += ButtonRemoveLocation_Click;
            // 
            // LabelDaily
            // 
            LabelDaily.Font = new Font("Segoe UI", 12F);
            LabelDaily.Location = new Point(16, 372);
            LabelDaily.Name = "LabelDaily";
            LabelDaily.Size = new Size(100, 28);
            LabelDaily.Text = Strings.Backup_TypeDaily;
            // 
            // ComboBoxDaily
            // 
            ComboBoxDaily.Font = new Font("Segoe UI", 12F);
            ComboBoxDaily.Location = new Point(120, 368);
            ComboBoxDaily.Name = "ComboBoxDaily";
            ComboBoxDaily.Size = new Size(72, 29);
            // 
            // LabelWeekly
            // 
            LabelWeekly.Font = new Font("Segoe UI", 12F);
            LabelWeekly.Location = new Point(208, 372);
            LabelWeekly.Name = "LabelWeekly";
            LabelWeekly.Size = new Size(110, 28);
            LabelWeekly.Text = Strings.Backup_TypeWeekly;
            // 
            // ComboBoxWeekly
            // 
            ComboBoxWeekly.Font = new Font("Segoe UI", 12F);
            ComboBoxWeekly.Location = new Point(322, 368);
            ComboBoxWeekly.Name = "ComboBoxWeekly";
            ComboBoxWeekly.Size = new Size(72, 29);
            // 
            // LabelMonthly
            // 
            LabelMonthly.Font = new Font("Segoe UI", 12F);
            LabelMonthly.Location = new Point(410, 372);
            LabelMonthly.Name = "LabelMonthly";
            LabelMonthly.Size = new Size(110, 28);
            LabelMonthly.Text = Strings.Backup_TypeMonthly;
            // 
            // ComboBoxMonthly
            // 
            ComboBoxMonthly.Font = new Font("Segoe UI", 12F);
            ComboBoxMonthly.Location = new Point(524, 368);
            ComboBoxMonthly.Name = "ComboBoxMonthly";
            ComboBoxMonthly.Size = new Size(72, 29);
            // 
            // LabelPassword
            // 
            LabelPassword.Font = new Font("Segoe UI", 12F);
            LabelPassword.Location = new Point(16, 408);
            LabelPassword.Name = "LabelPassword";
            LabelPassword.Size = new Size(150, 28);
            LabelPassword.Text = Strings.BackupSchedule_LabelPassword_Text;
            // 
            // TextBoxPassword
            // 
            TextBoxPassword.Font = new Font("Segoe UI", 12F);
            TextBoxPassword.Location = new Point(176, 404);
            TextBoxPassword.Name = "TextBoxPassword";
            TextBoxPassword.Size = new Size(420, 29);
            TextBoxPassword.UseSystemPasswordChar = true;
            // 
            // LabelConfirm
            // 
            LabelConfirm.Font = new Font("Segoe UI", 12F);
            LabelConfirm.Location = new Point(16, 444);
            LabelConfirm.Name = "LabelConfirm";
            LabelConfirm.Size = new Size(150, 28);
            LabelConfirm.Text = Strings.BackupSchedule_LabelConfirm_Text;
            // 
            // TextBoxConfirm
            // 
            TextBoxConfirm.Font = new Font("Segoe UI", 12F);
            TextBoxConfirm.Location = new Point(176, 440);
            TextBoxConfirm.Name = "TextBoxConfirm";
            TextBoxConfirm.Size = new Size(420, 29);
            TextBoxConfirm.UseSystemPasswordChar = true;
            // 
            // CheckBoxRemember
            // 
            CheckBoxRemember.Font = new Font("Segoe UI", 12F);
            CheckBoxRemember.Location = new Point(16, 476);
            CheckBoxRemember.Name = "CheckBoxRemember";
            CheckBoxRemember.Size = new Size(696, 28);
            CheckBoxRemember.Text = Strings.Backup_RememberPassword;
            // 
            // LabelHint
            // 
            LabelHint.Font = new Font("Segoe UI", 11F);
            LabelHint.Location = new Point(16, 508);
            LabelHint.Name = "LabelHint";
            LabelHint.Size = new Size(696, 20);
            LabelHint.Text = Strings.Backup_WriteDownPassword;
            // 
            // LabelLast
            // 
            LabelLast.Font = new Font("Segoe UI", 12F);
            LabelLast.Location = new Point(16, 530);
            LabelLast.Name = "LabelLast";
            LabelLast.Size = new Size(696, 42);
            LabelLast.Text = "";
            // 
            // ListViewBackups
            // 
            ListViewBackups.Font = new Font("Segoe UI", 11F);
            ListViewBackups.FullRowSelect = true;
            ListViewBackups.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            ListViewBackups.Location = new Point(16, 576);
            ListViewBackups.Name = "ListViewBackups";
            ListViewBackups.Size = new Size(696, 88);
            ListViewBackups.View = View.Details;
            // 
            // BottomBar
            // 
            BottomBar.BackColor = Color.FromArgb(15, 37, 71);
            BottomBar.Controls.Add(ButtonSave);
            BottomBar.Controls.Add(ButtonClose);
            BottomBar.Controls.Add(ButtonForget);
            BottomBar.Dock = DockStyle.Bottom;
            BottomBar.Location = new Point(0, 780);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new Size(760, 72);
            // 
            // ButtonSave
            // 
            ButtonSave.AutoSize = false;
            ButtonSave.CenterText = true;
            ButtonSave.Font = new Font("Segoe UI Semibold", 14F);
            ButtonSave.IsPrimary = true;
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
            ButtonClose.Font = new Font("Segoe UI Semibold", 14F);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(608, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(140, 48);
            ButtonClose.Text = Strings.BackupSchedule_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // ButtonForget
            // 
            ButtonForget.AutoSize = false;
            ButtonForget.CenterText = true;
            ButtonForget.Font = new Font("Segoe UI Semibold", 12F);
            ButtonForget.IsLight = true;
            ButtonForget.Location = new Point(16, 12);
            ButtonForget.Name = "ButtonForget";
            ButtonForget.Size = new Size(280, 48);
            ButtonForget.Text = Strings.Backup_ForgetPassword;
            ButtonForget.Click += ButtonForget_Click;
            // 
            // FormBackupSchedule
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(233, 239, 248);
            CancelButton = ButtonClose;
            ClientSize = new Size(760, 852);
            Controls.Add(CardSchedule);
            Controls.Add(HeaderBar);
            Controls.Add(BottomBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBackupSchedule";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.BackupSchedule_Form_Text;
            Shown += FormBackupSchedule_Shown;
            ((System.ComponentModel.ISupportInitialize)NumericHour).EndInit();
            ((System.ComponentModel.ISupportInitialize)NumericMinute).EndInit();
            HeaderBar.ResumeLayout(false);
            CardSchedule.ResumeLayout(false);
            CardSchedule.PerformLayout();
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
