/*
 * Builds and runs a settings page for three backup jobs: the church database, the website files
 * and the website database. Each job has its own card of matching controls, and a password card
 * and an actions card sit alongside them. Each job card's controls are grouped into a JobBoxes
 * record so that one set of helpers fills, wires, shows and saves all three. Stored settings come
 * in through Reload and go out through SaveAll, which any user change triggers and which rewrites
 * both schedule stores from the controls. While code itself sets control values, the _filling flag
 * is raised so those changes do not loop back into SaveAll. The Back up now buttons save first,
 * get the password, run the job in a progress dialog, record the result and then redraw the status
 * rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Settings view for the backup jobs; admin rights, read through IsAdmin, gate the editing
    /// controls and the run buttons.
    /// </summary>
    public class AccountBackupsView : UserControl
    {
        /// <summary>
        /// Groups the controls of one job card so FillChoices, Wire, ShowWebsite, SaveAll and the
        /// other helpers can work on any of the three cards alike.
        /// </summary>
        private sealed class JobBoxes
        {
            public CheckBox On;
            public ComboBox Schedule;
            public ComboBox Hour;
            public ComboBox Minute;
            public ComboBox Weekday;
            public ComboBox MonthDay;
            public ComboBox Daily;
            public ComboBox Weekly;
            public ComboBox Monthly;
            /// <summary>
            /// Null for the church database and website database cards, and every use checks for
            /// null first; on the files card index 0 means content and index 1 means full.
            /// </summary>
            public ComboBox Include;
            /// <summary>
            /// Folder rows in display order; each row's check mark becomes the Enabled or Checked
            /// flag of the stored place.
            /// </summary>
            public CustomControls.LargeCheckListBox Folders;
            /// <summary>
            /// Shows the last run, or an on or off text, as built by StatusText.
            /// </summary>
            public Label Status;
            /// <summary>
            /// True for the two website cards: it adds the fifth schedule choice, with-database,
            /// and selects the website wording in StatusText.
            /// </summary>
            public bool Website;
        }

        /// <summary>
        /// Raised while code fills controls from stored values or rebuilds lists. Every change
        /// handler and SaveAll return early while it is set, so programmatic changes are not saved
        /// back. Each method that sets it restores false in a finally block.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Church database card, saved through BackupScheduleStore.
        /// </summary>
        private JobBoxes _data;
        /// <summary>
        /// Website files card, saved as the Files job of WebsiteBackupScheduleStore.
        /// </summary>
        private JobBoxes _files;
        /// <summary>
        /// Website database card, saved as the Database job of WebsiteBackupScheduleStore.
        /// </summary>
        private JobBoxes _web;

        private IContainer components;
        private RockCardPanel CardPassword;
        private Label LabelPassword;
        private TextBox TextPassword;
        private Label LabelConfirm;
        private TextBox TextConfirm;
        private CheckBox CheckRemember;
        private RockPillButton ButtonForget;
        private Label LabelHint;
        private RockCardPanel CardData;
        private Label LabelDataExplain;
        private CheckBox CheckDataOn;
        private Label LabelDataSchedule;
        private ComboBox ComboDataSchedule;
        private Label LabelDataTime;
        private ComboBox ComboDataHour;
        private ComboBox ComboDataMinute;
        private ComboBox ComboDataWeekday;
        private ComboBox ComboDataMonthDay;
        private Label LabelDataKeep;
        private Label LabelDataDaily;
        private ComboBox ComboDataDaily;
        private Label LabelDataWeekly;
        private ComboBox ComboDataWeekly;
        private Label LabelDataMonthly;
        private ComboBox ComboDataMonthly;
        private Label LabelDataFolders;
        private CustomControls.LargeCheckListBox ListDataFolders;
        private RockPillButton ButtonDataAdd;
        private RockPillButton ButtonDataRemove;
        private RockPillButton ButtonDataNow;
        private Label LabelDataStatus;
        private RockCardPanel CardFiles;
        private Label LabelFilesExplain;
        private CheckBox CheckFilesOn;
        private Label LabelFilesSchedule;
        private ComboBox ComboFilesSchedule;
        private Label LabelFilesTime;
        private ComboBox ComboFilesHour;
        private ComboBox ComboFilesMinute;
        private ComboBox ComboFilesWeekday;
        private ComboBox ComboFilesMonthDay;
        private Label LabelFilesKeep;
        private Label LabelFilesDaily;
        private ComboBox ComboFilesDaily;
        private Label LabelFilesWeekly;
        private ComboBox ComboFilesWeekly;
        private Label LabelFilesMonthly;
        private ComboBox ComboFilesMonthly;
        private Label LabelFilesInclude;
        private ComboBox ComboFilesInclude;
        private Label LabelFilesFolders;
        private CustomControls.LargeCheckListBox ListFilesFolders;
        private RockPillButton ButtonFilesAdd;
        private RockPillButton ButtonFilesRemove;
        private RockPillButton ButtonFilesNow;
        private Label LabelFilesStatus;
        private RockCardPanel CardWeb;
        private Label LabelWebExplain;
        private CheckBox CheckWebOn;
        private Label LabelWebSchedule;
        private ComboBox ComboWebSchedule;
        private Label LabelWebTime;
        private ComboBox ComboWebHour;
        private ComboBox ComboWebMinute;
        private ComboBox ComboWebWeekday;
        private ComboBox ComboWebMonthDay;
        private Label LabelWebKeep;
        private Label LabelWebDaily;
        private ComboBox ComboWebDaily;
        private Label LabelWebWeekly;
        private ComboBox ComboWebWeekly;
        private Label LabelWebMonthly;
        private ComboBox ComboWebMonthly;
        private Label LabelWebFolders;
        private CustomControls.LargeCheckListBox ListWebFolders;
        private RockPillButton ButtonWebAdd;
        private RockPillButton ButtonWebRemove;
        private RockPillButton ButtonWebNow;
        private Label LabelWebStatus;
        private RockCardPanel CardActions;
        private Label LabelManual;
        private LinkLabel LinkManual;
        private RockPillButton ButtonLog;
        private RockPillButton ButtonRestore;
        private RockPillButton ButtonOpenFolder;
        private RockPillButton ButtonTest;
        private RockPillButton ButtonHosting;

        /// <summary>
        /// InitializeComponent must run first because Boxes groups the controls it creates. The
        /// lists are filled before Wire attaches handlers, and stored values are loaded only when
        /// Load fires and calls Reload.
        /// </summary>
        public AccountBackupsView()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            _data = Boxes(CheckDataOn, ComboDataSchedule, ComboDataHour, ComboDataMinute, ComboDataWeekday, ComboDataMonthDay,
                ComboDataDaily, ComboDataWeekly, ComboDataMonthly, null, ListDataFolders, LabelDataStatus, false);
            _files = Boxes(CheckFilesOn, ComboFilesSchedule, ComboFilesHour, ComboFilesMinute, ComboFilesWeekday, ComboFilesMonthDay,
                ComboFilesDaily, ComboFilesWeekly, ComboFilesMonthly, ComboFilesInclude, ListFilesFolders, LabelFilesStatus, true);
            _web = Boxes(CheckWebOn, ComboWebSchedule, ComboWebHour, ComboWebMinute, ComboWebWeekday, ComboWebMonthDay,
                ComboWebDaily, ComboWebWeekly, ComboWebMonthly, null, ListWebFolders, LabelWebStatus, true);
            // FillChoices adds the list items whose indexes FrequencyOf, MinuteOf and the other
            // index-based helpers read back.
            FillChoices(_data);
            FillChoices(_files);
            FillChoices(_web);
            Wire(_data); Wire(_files); Wire(_web);
            // Leaving either password box, or toggling the remember box, tries to store the typed
            // password through RememberTyped.
            TextPassword.Leave += delegate { RememberTyped(); };
            TextConfirm.Leave += delegate { RememberTyped(); };
            CheckRemember.CheckedChanged += delegate { RememberTyped(); };
            Load += delegate { Reload(); };
        }

        /// <summary>
        /// Rebuilds the culture-dependent lists after a language change. Clearing a list resets its
        /// selection, which raises SelectedIndexChanged; _filling keeps those events from saving a
        /// cleared schedule as never.
        /// </summary>
        public void ApplyLanguage()
        {
            _filling = true;
            try
            {
                ApplyLanguage(_data);
                ApplyLanguage(_files);
                ApplyLanguage(_web);
            }
            finally { _filling = false; }
        }

        /// <summary>
        /// Loads the whole page for the active church tenant: the remembered password into both
        /// boxes, the church schedule, both website jobs, the hosting button and the admin lock.
        /// Any exception is logged, and the controls keep whatever was filled before it was thrown.
        /// </summary>
        public void Reload()
        {
            _filling = true;
            try
            {
                string remembered = BackupPasswordMemory.ReadActive();
                TextPassword.Text = remembered;
                TextConfirm.Text = remembered;
                // BackupPasswordMemory decides the remember box's starting state from whether a
                // password is stored.
                CheckRemember.Checked = BackupPasswordMemory.StartsChecked(false, remembered.Length > 0);
                LabelHint.Text = Strings.AccountBackups_PasswordHint;
                int id = ChurchTenantService.Instance.ActiveTenantId;
                BackupSchedule church = BackupScheduleStore.Read(id);
                var jobs = WebsiteBackupScheduleStore.ReadJobs(id);
                // Each website job is passed with the church schedule to EnsurePlaces before it is
                // shown, so the folder lists are drawn from the places as that store leaves them.
                WebsiteBackupScheduleStore.EnsurePlaces(jobs.Files, church);
                WebsiteBackupScheduleStore.EnsurePlaces(jobs.Database, church);
                ShowChurch(church);
                ShowWebsite(_files, jobs.Files);
                ShowWebsite(_web, jobs.Database);
                // The hosting button is visible only when the saved database placement reads as
                // hosted.
                bool hosted = LocalDatabaseChoice.IsHostedInUse(LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath));
                ButtonHosting.Visible = hosted;
                ApplyAdmin();
            }
            catch (Exception ex)
            {
                // BackupPrivacy.PublicError supplies the exception text that goes into the log.
                SimpleFileLogger.LogError("Backups could not be read. " + BackupPrivacy.PublicError(ex));
            }
            finally { _filling = false; }
        }

        // Forget the remembered backup password.
        private void ButtonForget_Click(object sender, EventArgs e)
        {
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            // When TryForget fails, the boxes keep their text and only the hint changes.
            if (!BackupPasswordMemory.TryForget()) { LabelHint.Text = Strings.Backup_Failed; return; }
            // Unchecking CheckRemember below raises CheckedChanged, but RememberTyped returns at
            // once because the box is then unchecked.
            TextPassword.Text = string.Empty;
            TextConfirm.Text = string.Empty;
            CheckRemember.Checked = false;
            LabelHint.Text = Strings.AccountBackups_PasswordHint;
        }

        /// <summary>
        /// Each card's add and remove buttons share AddFolder and RemoveFolder and pass their own
        /// JobBoxes.
        /// </summary>
        private void ButtonDataAdd_Click(object sender, EventArgs e) { AddFolder(_data); }
        private void ButtonDataRemove_Click(object sender, EventArgs e) { RemoveFolder(_data); }
        private void ButtonFilesAdd_Click(object sender, EventArgs e) { AddFolder(_files); }
        private void ButtonFilesRemove_Click(object sender, EventArgs e) { RemoveFolder(_files); }
        private void ButtonWebAdd_Click(object sender, EventArgs e) { AddFolder(_web); }
        private void ButtonWebRemove_Click(object sender, EventArgs e) { RemoveFolder(_web); }

        /// <summary>
        /// Runs the church database backup now. The order of steps matters: admin check, password,
        /// then SaveAll, so the stored schedule holds the on-screen folders before it is read back
        /// for the target folder and for FinishSuccessfulBackup.
        /// </summary>
        private void ButtonDataNow_Click(object sender, EventArgs e)
        {
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            string password;
            if (!TryPassword(out password)) return;
            SaveAll();
            int id = ChurchTenantService.Instance.ActiveTenantId;
            BackupSchedule schedule = BackupScheduleStore.Read(id);
            // An empty Folder means no checked row was saved, so the default backup folder is
            // used.
            string folder = schedule.Folder.Length > 0 ? schedule.Folder : BackupNames.DefaultFolder();
            try { System.IO.Directory.CreateDirectory(folder); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open the backup folder. " + BackupPrivacy.PublicError(ex));
                Warn(Strings.Backup_OpenFolderFailed);
                return;
            }
            string church = ChurchTenantService.Instance.ChurchNameOrDefault;
            // The file name comes from BackupNames, given the church name and the local time, and
            // is placed inside that folder.
            string path = System.IO.Path.Combine(folder, BackupNames.FileName(church, DateTime.Now));
            string connection = ChurchTenantService.Instance.ActiveConnectionString;
            Form owner = FindForm();
            // Without a connection string or an owning form there is nothing to run, so the method
            // warns and stops before any dialog opens.
            if (connection.Length == 0 || owner == null) { Warn(Strings.Backup_Failed); return; }
            // The dialog hands the delegate the password it ends up using. The delegate passes
            // that password to BackupAsync together with the progress sink and the cancellation
            // token.
            BackupWorkResult result = FormBackupProgress.RunWithPassword(owner, password,
                delegate(string typed, IProgress<BackupProgress> progress, CancellationToken token)
                { return DatabaseBackupService.BackupAsync(connection, church, path, typed, progress, token, 600000); }, null);
            // The schedule is read again after the dialog closes, so the result fields are set on
            // the stored state as it stands at that point.
            schedule = BackupScheduleStore.Read(id);
            // The round-trip format with the invariant culture keeps the UTC time readable
            // whatever the user's culture.
            schedule.LastRunUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            schedule.LastResult = ResultName(result);
            // LastFile names the new file only on success; a cancelled or failed run clears it.
            schedule.LastFile = result.Kind == BackupWorkKind.Ok ? path : string.Empty;
            BackupScheduleStore.TrySave(id, schedule);
            if (result.Kind == BackupWorkKind.Ok)
            {
                // FinishSuccessfulBackup works from the saved schedule, and any paths it reports
                // as problems are shown together in one notice.
                BackupCopyReport report = DatabaseBackupService.FinishSuccessfulBackup(schedule, path, church);
                if (report.HasProblem) BackupLocationNotice.Warn(owner, report.ProblemPaths);
                // The site files ride along; a site error never turns the database result red.
                WebsiteBackupWork.RunWithDatabase(owner, password);
            }
            // All three status rows are redrawn from the stores, so each row reflects what the
            // stores hold after this run.
            ShowChurch(BackupScheduleStore.Read(id));
            var jobs = WebsiteBackupScheduleStore.ReadJobs(id);
            ShowWebsite(_files, jobs.Files);
            ShowWebsite(_web, jobs.Database);
        }

        /// <summary>
        /// The files card runs the Files job and the website database card runs the Database job,
        /// both through RunWebsite.
        /// </summary>
        private void ButtonFilesNow_Click(object sender, EventArgs e) { RunWebsite(true); }
        private void ButtonWebNow_Click(object sender, EventArgs e) { RunWebsite(false); }

        /// <summary>
        /// Shows the backup log to admins as a dialog owned by this view's form; nothing happens
        /// when the view has no form.
        /// </summary>
        private void ButtonLog_Click(object sender, EventArgs e)
        {
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            Form owner = FindForm();
            if (owner == null) return;
            using (var form = new FormBackupLog()) { OwnedDialog.Show(owner, form); }
        }

        private void ButtonRestore_Click(object sender, EventArgs e) { RestoreSavedFile(); }

        /// <summary>Restore a saved backup file.</summary>
        public void RestoreSavedFile()
        {
            // Admins only. The file dialog accepts only an existing file matching the backup
            // filter, and cancelling it ends the method.
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            Form owner = FindForm();
            if (owner == null) return;
            using (var dialog = new OpenFileDialog { Filter = Strings.Backup_FileFilter, CheckFileExists = true })
            {
                if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK) return;
                using (var form = new FormLocalRestore(dialog.FileName)) { OwnedDialog.Show(owner, form); }
                // After the restore dialog closes, the church status row is redrawn from the
                // stored schedule.
                ShowChurch(BackupScheduleStore.Read(ChurchTenantService.Instance.ActiveTenantId));
            }
        }

        /// <summary>
        /// Opens the church backup folder in Explorer, creating it first so Explorer has a folder
        /// to show. This handler has no admin check, and ApplyAdmin leaves the button enabled for
        /// every user.
        /// </summary>
        private void ButtonOpenFolder_Click(object sender, EventArgs e)
        {
            BackupSchedule schedule = BackupScheduleStore.Read(ChurchTenantService.Instance.ActiveTenantId);
            string folder = schedule.Folder.Length > 0 ? schedule.Folder : BackupNames.DefaultFolder();
            try
            {
                System.IO.Directory.CreateDirectory(folder);
                System.Diagnostics.Process.Start("explorer.exe", folder);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open the backup folder. " + BackupPrivacy.PublicError(ex));
                Warn(Strings.Backup_OpenFolderFailed);
            }
        }

        /// <summary>
        /// Tests the website connection with the church's stored WordPress login. The button is
        /// disabled during the await so the test cannot start twice. ConfigureAwait(true) resumes
        /// on the UI thread, and each step after the await checks IsDisposed because the view may
        /// have closed in the meantime.
        /// </summary>
        private async void ButtonTest_Click(object sender, EventArgs e)
        {
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            int id = ChurchTenantService.Instance.ActiveTenantId;
            string url = ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty;
            ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadForChurch(id);
            ButtonTest.Enabled = false;
            try
            {
                WebsiteBackupReply reply = await WebsiteBackupClient.CheckAsync(
                    url, login.Username, login.AppPassword).ConfigureAwait(true);
                if (IsDisposed) return;
                // An empty readiness code means the check passed; any other code is logged and
                // shown through BackupLog.DetailText.
                string code = WebsiteBackupClient.ReadinessCode(reply);
                // The stored app password is redacted from the logged detail before it is written.
                if (code.Length > 0)
                    SimpleFileLogger.WriteWarning("Website backup: the connection test did not pass. Status " +
                        reply.Status.ToString(CultureInfo.InvariantCulture) + ". Version " + reply.Version + ". " +
                        WebsiteBackupClient.Redact(reply.LogDetail, login.AppPassword));
                Warn(code.Length == 0 ? Strings.WebsiteBackup_TestOk : BackupLog.DetailText(code));
            }
            catch (OperationCanceledException) { if (!IsDisposed) Warn(Strings.Backup_Cancelled); }
            catch (Exception ex)
            {
                // Any other failure is logged with its exception and reported to the user as
                // unreachable.
                SimpleFileLogger.WriteWarning("Website backup: the connection test did not finish.", ex);
                if (!IsDisposed) Warn(Strings.WebsiteBackup_Unreachable);
            }
            finally { if (!IsDisposed) ButtonTest.Enabled = true; }
        }

        /// <summary>
        /// Shows the hosted backups dialog; Reload makes this button visible only when the database
        /// is hosted.
        /// </summary>
        private void ButtonHosting_Click(object sender, EventArgs e)
        {
            Form owner = FindForm();
            if (owner == null) return;
            using (var form = new FormHostedBackups()) { OwnedDialog.Show(owner, form); }
        }

        private void LinkManual_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the user manual at the section named by this string.
            HelpForms.UserManualPdf.OpenSection("Database backup");
        }

        // Run the server copy now and show what happened on the Backups row.
        private void RunWebsite(bool files)
        {
            // Follows the same order as ButtonDataNow: admin check, password, SaveAll, then run.
            // The schedule object comes from a fresh ReadJobs, so it carries the settings just
            // saved.
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            string password;
            if (!TryPassword(out password)) return;
            SaveAll();
            Form owner = FindForm();
            if (owner == null) return;
            int id = ChurchTenantService.Instance.ActiveTenantId;
            var jobs = WebsiteBackupScheduleStore.ReadJobs(id);
            WebsiteBackupSchedule schedule = files ? jobs.Files : jobs.Database;
            // PromptThenRun is given the website form title; the delegate runs the chosen job with
            // the password the dialog hands back.
            BackupWorkResult result = FormBackupProgress.PromptThenRun(owner, password,
                delegate(string typed, IProgress<BackupProgress> progress, CancellationToken token)
                { return WebsiteBackupWork.RunAsync(schedule, typed, progress, token); },
                Strings.WebsiteBackup_Form);
            schedule.LastRunUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            schedule.LastResult = ResultName(result);
            // On success the result's Detail is stored as the last file; otherwise the last file
            // is cleared.
            schedule.LastFile = result.Kind == BackupWorkKind.Ok ? result.Detail : string.Empty;
            // Only this one job is saved back; both jobs are then reread to redraw their rows.
            WebsiteBackupScheduleStore.TrySave(id, schedule);
            if (result.Kind == BackupWorkKind.Ok && result.ProblemPaths.Count > 0)
                BackupLocationNotice.Warn(owner, result.ProblemPaths);
            jobs = WebsiteBackupScheduleStore.ReadJobs(id);
            ShowWebsite(_files, jobs.Files);
            ShowWebsite(_web, jobs.Database);
        }

        // Pick a folder to keep these copies in.
        private void AddFolder(JobBoxes job)
        {
            // Admins only. The chosen path is trimmed and compared case-insensitively with every
            // row. A match puts the duplicate text on the card's status row and adds nothing.
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            using (var dialog = new FolderBrowserDialog())
            {
                Form owner = FindForm();
                if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK) return;
                if (string.IsNullOrWhiteSpace(dialog.SelectedPath)) return;
                string folder = dialog.SelectedPath.Trim();
                for (int i = 0; i < job.Folders.Items.Count; i++)
                {
                    if (!string.Equals(Convert.ToString(job.Folders.Items[i]), folder, StringComparison.OrdinalIgnoreCase)) continue;
                    job.Status.Text = Strings.Backup_LocationDuplicate;
                    return;
                }
                // A new folder starts checked and is saved at once.
                job.Folders.AddChecked(folder, true);
                SaveAll();
            }
        }

        // Remove the highlighted folder from the list.
        private void RemoveFolder(JobBoxes job)
        {
            // Removes the highlighted row, not the checked ones; when nothing is selected (index
            // -1), nothing happens.
            if (!IsAdmin()) { Warn(Strings.Backup_AdminRequired); return; }
            int selected = job.Folders.SelectedIndex;
            if (selected < 0) return;
            job.Folders.RemoveCheckedAt(selected);
            SaveAll();
        }

        // Write the current choices to the stored schedules.
        private void SaveAll()
        {
            // Nothing is written while controls are being filled or while demo capture is applied.
            // This also keeps out of the stores the substituted paths that PictureFolder shows in
            // that mode.
            if (_filling || DemoCaptureMinistry.IsApplied) return;
            int id = ChurchTenantService.Instance.ActiveTenantId;
            // The stored schedule is read first and only the fields set below are replaced, so its
            // other fields keep their stored values.
            BackupSchedule schedule = BackupScheduleStore.Read(id);
            schedule.Enabled = _data.On.Checked;
            schedule.Frequency = FrequencyOf(_data);
            schedule.Hour = IndexOrZero(_data.Hour);
            schedule.Minute = MinuteOf(_data);
            schedule.Weekday = IndexOrZero(_data.Weekday);
            // Month day is stored 1-based: list index 0 is day 1 and index 27 is day 28; no
            // selection stores 1.
            schedule.MonthDay = _data.MonthDay.SelectedIndex < 0 ? 1 : _data.MonthDay.SelectedIndex + 1;
            // Retention counts come from the combo text, which the user can type. ParseCount
            // receives 7, 4 and 12, the same values SelectCount uses as fallbacks when showing
            // them.
            schedule.DailyKeep = BackupRetention.ParseCount(_data.Daily.Text, 7);
            schedule.WeeklyKeep = BackupRetention.ParseCount(_data.Weekly.Text, 4);
            schedule.MonthlyKeep = BackupRetention.ParseCount(_data.Monthly.Text, 12);
            WriteChurchFolders(schedule, _data.Folders);
            BackupScheduleStore.TrySave(id, schedule);
            // Both website jobs are read, overwritten from their cards and then saved together by
            // one TrySaveJobs call.
            var jobs = WebsiteBackupScheduleStore.ReadJobs(id);
            WriteWebsite(jobs.Files, _files, true);
            WriteWebsite(jobs.Database, _web, false);
            WebsiteBackupScheduleStore.TrySaveJobs(id, jobs);
        }

        /// <summary>
        /// Gives the path to show in a folder list. In demo capture mode it is the path mapped by
        /// DemoCapturePaths. Otherwise it is the trimmed path, or the default backup folder when
        /// the path is blank, so an empty string yields the default row.
        /// </summary>
        private static string PictureFolder(string path)
        {
            return DemoCaptureMinistry.IsApplied
                ? DemoCapturePaths.ForPicture(path)
                : string.IsNullOrWhiteSpace(path) ? BackupNames.DefaultFolder() : path.Trim();
        }

        /// <summary>
        /// Fills the church card from a stored schedule under _filling. The single Folder is listed
        /// first and checked. Each Location follows in order, skipping nulls, blanks and paths
        /// already listed (compared case-insensitively).
        /// </summary>
        private void ShowChurch(BackupSchedule schedule)
        {
            _filling = true;
            try
            {
                _data.On.Checked = schedule.Enabled;
                SelectFrequency(_data, BackupScheduleRules.NormalizeFrequency(schedule.Frequency));
                SelectIndex(_data.Hour, Math.Clamp(schedule.Hour, 0, 23));
                SelectMinute(_data, schedule.Minute);
                SelectIndex(_data.Weekday, Math.Clamp(schedule.Weekday, 0, 6));
                // MonthDay is clamped to 1..28 to match the 28 list items, then made 0-based: a
                // stored 31 selects index 27, which is day 28.
                SelectIndex(_data.MonthDay, Math.Clamp(schedule.MonthDay, 1, 28) - 1);
                SelectCount(_data.Daily, schedule.DailyKeep, 7);
                SelectCount(_data.Weekly, schedule.WeeklyKeep, 4);
                SelectCount(_data.Monthly, schedule.MonthlyKeep, 12);
                _data.Folders.ClearChecked();
                // AdoptLegacy is applied to the schedule before its Folder and Locations are read
                // into the list.
                BackupLocationCopy.AdoptLegacy(schedule);
                HashSet<string> shown = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (!string.IsNullOrWhiteSpace(schedule.Folder))
                {
                    string path = PictureFolder(schedule.Folder);
                    _data.Folders.AddChecked(path, true);
                    shown.Add(path);
                }
                foreach (BackupLocation place in schedule.Locations)
                {
                    if (place == null || string.IsNullOrWhiteSpace(place.Path)) continue;
                    string path = PictureFolder(place.Path);
                    if (!shown.Add(path)) continue;
                    _data.Folders.AddChecked(path, place.Enabled);
                }
                // An empty list gets one checked row for the default folder, so this card always
                // shows at least one place.
                if (_data.Folders.Items.Count == 0)
                    _data.Folders.AddChecked(PictureFolder(string.Empty), true);
                // Visibility must be set here because the schedule handler, which normally calls
                // ApplyFrequency, returns early under _filling.
                ApplyFrequency(_data);
                _data.Status.Text = StatusText(schedule.Enabled, schedule.LastResult, schedule.LastRunUtc, schedule.LastFile, false);
            }
            finally { _filling = false; }
        }

        /// <summary>
        /// Does the same as ShowChurch for a website job. Places come from schedule.Places in
        /// order, deduplicated case-insensitively, each with its own Checked flag; no place is
        /// singled out as the first.
        /// </summary>
        private void ShowWebsite(JobBoxes job, WebsiteBackupSchedule schedule)
        {
            _filling = true;
            try
            {
                job.On.Checked = schedule.Enabled;
                SelectFrequency(job, WebsiteBackupRules.NormalizeFrequency(schedule.Frequency));
                SelectIndex(job.Hour, Math.Clamp(schedule.Hour, 0, 23));
                SelectMinute(job, schedule.Minute);
                SelectIndex(job.Weekday, Math.Clamp(schedule.Weekday, 0, 6));
                SelectIndex(job.MonthDay, Math.Clamp(schedule.MonthDay < 1 ? 1 : schedule.MonthDay, 1, 28) - 1);
                SelectCount(job.Daily, schedule.DailyKeep, 7);
                SelectCount(job.Weekly, schedule.WeeklyKeep, 4);
                SelectCount(job.Monthly, schedule.MonthlyKeep, 12);
                if (job.Include != null)
                    job.Include.SelectedIndex = WebsiteBackupRules.NormalizeInclude(schedule.Include) == "full" ? 1 : 0;
                job.Folders.ClearChecked();
                HashSet<string> shown = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (WebsiteBackupPlace place in schedule.Places)
                {
                    if (place == null || string.IsNullOrWhiteSpace(place.Path)) continue;
                    string path = PictureFolder(place.Path);
                    if (!shown.Add(path)) continue;
                    job.Folders.AddChecked(path, place.Checked);
                }
                if (job.Folders.Items.Count == 0)
                    job.Folders.AddChecked(PictureFolder(string.Empty), true);
                ApplyFrequency(job);
                job.Status.Text = StatusText(schedule.Enabled, schedule.LastResult, schedule.LastRunUtc, schedule.LastFile, true);
            }
            finally { _filling = false; }
        }

        // The church picture keeps its first checked copy as the old single place.
        private static void WriteChurchFolders(BackupSchedule schedule, CustomControls.LargeCheckListBox list)
        {
            // Example: rows D:\A unchecked, E:\B checked and F:\C checked give Folder E:\B and
            // Locations A (off) and C (on). ShowChurch then lists E:\B first, so after a reload
            // the first checked row moves to the top. With no checked row, Folder is empty and
            // every row goes to Locations.
            List<Tuple<string, bool>> rows = Rows(list);
            string first = string.Empty;
            foreach (Tuple<string, bool> row in rows) { if (row.Item2) { first = row.Item1; break; } }
            schedule.Folder = first;
            // SecondFolder is always cleared; every extra place is kept in Locations.
            schedule.SecondFolder = string.Empty;
            schedule.Locations = new List<BackupLocation>();
            foreach (Tuple<string, bool> row in rows)
            {
                // Checked rows equal to the first, ignoring case, are left out of Locations, since
                // Folder already holds them.
                if (row.Item2 && string.Equals(row.Item1, first, StringComparison.OrdinalIgnoreCase)) continue;
                schedule.Locations.Add(new BackupLocation { Path = row.Item1, Enabled = row.Item2 });
            }
        }

        /// <summary>
        /// Copies one website card into its stored job; files tells whether this is the files job,
        /// which decides the include value.
        /// </summary>
        private static void WriteWebsite(WebsiteBackupSchedule schedule, JobBoxes job, bool files)
        {
            schedule.Enabled = job.On.Checked;
            schedule.Frequency = FrequencyOf(job);
            schedule.Hour = IndexOrZero(job.Hour);
            schedule.Minute = MinuteOf(job);
            schedule.Weekday = IndexOrZero(job.Weekday);
            schedule.MonthDay = job.MonthDay.SelectedIndex < 0 ? 1 : job.MonthDay.SelectedIndex + 1;
            schedule.DailyKeep = BackupRetention.ParseCount(job.Daily.Text, 7);
            schedule.WeeklyKeep = BackupRetention.ParseCount(job.Weekly.Text, 4);
            schedule.MonthlyKeep = BackupRetention.ParseCount(job.Monthly.Text, 12);
            // The files job stores full (index 1) or content; the database job always stores
            // database.
            schedule.Include = files ? (job.Include != null && job.Include.SelectedIndex == 1 ? "full" : "content") : "database";
            schedule.Places = new List<WebsiteBackupPlace>();
            // Every non-blank row is stored in list order with its check mark.
            foreach (Tuple<string, bool> row in Rows(job.Folders))
                schedule.Places.Add(new WebsiteBackupPlace { Path = row.Item1, Checked = row.Item2 });
        }

        // Remember what is typed once the two boxes match.
        private void RememberTyped()
        {
            // Does nothing while filling, when remember is off or when the first box is empty. A
            // mismatch only updates the hint. A match stores the password and restores the normal
            // hint, or shows the failure text if storing fails.
            if (_filling || !CheckRemember.Checked || TextPassword.Text.Length == 0) return;
            if (!string.Equals(TextPassword.Text, TextConfirm.Text, StringComparison.Ordinal))
            {
                LabelHint.Text = Strings.AccountBackups_PasswordMismatch;
                return;
            }
            LabelHint.Text = BackupPasswordMemory.TryKeep(true, TextPassword.Text)
                ? Strings.AccountBackups_PasswordHint : Strings.Backup_Failed;
        }

        /// <summary>
        /// Gets the password for a run. Text in either box takes precedence over the stored
        /// password and the two boxes must match exactly (ordinal comparison). With remember
        /// checked, the password is stored first, and a failed store stops the run. With both boxes
        /// empty, the remembered password is used; if none is stored, the user is warned and false
        /// is returned.
        /// </summary>
        private bool TryPassword(out string password)
        {
            password = string.Empty;
            bool typed = TextPassword.Text.Length > 0 || TextConfirm.Text.Length > 0;
            if (typed && !string.Equals(TextPassword.Text, TextConfirm.Text, StringComparison.Ordinal))
            {
                LabelHint.Text = Strings.AccountBackups_PasswordMismatch;
                Warn(Strings.AccountBackups_PasswordMismatch);
                return false;
            }
            if (typed)
            {
                password = TextPassword.Text;
                if (CheckRemember.Checked && !BackupPasswordMemory.TryKeep(true, password))
                {
                    Warn(Strings.Backup_Failed);
                    return false;
                }
                return password.Length > 0;
            }
            password = BackupPasswordMemory.ReadActive();
            if (password.Length == 0) { Warn(Strings.WebsiteBackup_NeedPassword); return false; }
            return true;
        }

        /// <summary>
        /// Keeps the selected indexes across the rebuild. Each index is put back only if it still
        /// lies inside the new list.
        /// </summary>
        private void ApplyLanguage(JobBoxes job)
        {
            int schedule = job.Schedule.SelectedIndex;
            int weekday = job.Weekday.SelectedIndex;
            // A missing include box counts as index 0; the restore below is skipped anyway by its
            // own null check.
            int include = job.Include == null ? 0 : job.Include.SelectedIndex;
            job.Schedule.Items.Clear();
            job.Weekday.Items.Clear();
            if (job.Include != null) job.Include.Items.Clear();
            FillLanguageChoices(job);
            if (schedule >= 0 && schedule < job.Schedule.Items.Count) job.Schedule.SelectedIndex = schedule;
            if (weekday >= 0 && weekday < job.Weekday.Items.Count) job.Weekday.SelectedIndex = weekday;
            if (job.Include != null && include >= 0 && include < job.Include.Items.Count) job.Include.SelectedIndex = include;
        }

        /// <summary>
        /// Fills every list once: the culture-dependent lists, days 1 to 28, hours 00 to 23,
        /// quarter-hour minutes and the retention presets. The minute items must stay in this order
        /// because MinuteOf and SelectMinute map indexes 0 to 3 to 0, 15, 30 and 45.
        /// </summary>
        private void FillChoices(JobBoxes job)
        {
            FillLanguageChoices(job);
            for (int day = 1; day <= 28; day++) job.MonthDay.Items.Add(day.ToString(CultureInfo.CurrentCulture));
            for (int hour = 0; hour < 24; hour++) job.Hour.Items.Add(hour.ToString("00", CultureInfo.CurrentCulture));
            job.Minute.Items.Add("00");
            job.Minute.Items.Add("15");
            job.Minute.Items.Add("30");
            job.Minute.Items.Add("45");
            FillCount(job.Daily, BackupRetention.DailyPresets);
            FillCount(job.Weekly, BackupRetention.WeeklyPresets);
            FillCount(job.Monthly, BackupRetention.MonthlyPresets);
        }

        /// <summary>
        /// The schedule items must stay in the order FrequencyOf and SelectFrequency expect: never,
        /// daily, weekly, monthly, then with-database on website cards only.
        /// </summary>
        private static void FillLanguageChoices(JobBoxes job)
        {
            job.Schedule.Items.Add(Strings.WebsiteBackup_Never);
            job.Schedule.Items.Add(Strings.Backup_Daily);
            job.Schedule.Items.Add(Strings.Backup_Weekly);
            job.Schedule.Items.Add(Strings.Backup_TypeMonthly);
            if (job.Website) job.Schedule.Items.Add(Strings.WebsiteBackup_WithDatabase);
            // DayNames starts with Sunday, so a stored weekday of 0 selects Sunday.
            foreach (string day in CultureInfo.CurrentUICulture.DateTimeFormat.DayNames)
                job.Weekday.Items.Add(day);
            if (job.Include != null)
            {
                job.Include.Items.Add(Strings.AccountBackups_WpContent);
                job.Include.Items.Add(Strings.AccountBackups_FullSite);
            }
        }

        /// <summary>
        /// Hooks one card's controls so that any user change is saved at once; every handler checks
        /// _filling first.
        /// </summary>
        private void Wire(JobBoxes job)
        {
            job.On.CheckedChanged += delegate { if (!_filling) SaveAll(); };
            job.Schedule.SelectedIndexChanged += delegate
            {
                if (_filling) return;
                // Choosing any schedule other than never switches the job on. When On was off,
                // that change raises CheckedChanged, which saves; the SaveAll below covers the
                // case where On was already checked.
                if (FrequencyOf(job) != "never") job.On.Checked = true;
                ApplyFrequency(job);
                SaveAll();
            };
            EventHandler save = delegate { if (!_filling) SaveAll(); };
            job.Hour.SelectedIndexChanged += save;
            job.Minute.SelectedIndexChanged += save;
            job.Weekday.SelectedIndexChanged += save;
            job.MonthDay.SelectedIndexChanged += save;
            // The retention boxes accept typing, so these handlers save on each text change.
            job.Daily.TextChanged += save;
            job.Weekly.TextChanged += save;
            job.Monthly.TextChanged += save;
            if (job.Include != null) job.Include.SelectedIndexChanged += save;
            job.Folders.ItemCheck += delegate
            {
                if (_filling) return;
                // BeginInvoke posts SaveAll to run after this handler returns, so Rows reads the
                // check marks as they stand then rather than from inside the ItemCheck event.
                BeginInvoke(new Action(SaveAll));
            };
        }

        /// <summary>
        /// Shows the weekday box only for weekly and the month-day box only for monthly; hour and
        /// minute stay visible for every choice.
        /// </summary>
        private static void ApplyFrequency(JobBoxes job)
        {
            string frequency = FrequencyOf(job);
            job.Weekday.Visible = frequency == "weekly";
            job.MonthDay.Visible = frequency == "monthly";
        }

        /// <summary>
        /// Maps the schedule list index to the stored frequency text; no selection (-1) and index 0
        /// both give never.
        /// </summary>
        private static string FrequencyOf(JobBoxes job)
        {
            switch (job.Schedule.SelectedIndex)
            {
                case 2: return "weekly";
                case 3: return "monthly";
                case 4: return "with-database";
                case 1: return "daily";
                default: return "never";
            }
        }

        /// <summary>
        /// Does the reverse of FrequencyOf. with-database maps to 4 only on website cards, so on
        /// the church card it selects never, like any unknown value; the item-count check falls
        /// back to 0 if the list is shorter.
        /// </summary>
        private static void SelectFrequency(JobBoxes job, string frequency)
        {
            int selected = frequency == "daily" ? 1 : frequency == "weekly" ? 2 : frequency == "monthly" ? 3
                : frequency == "with-database" && job.Website ? 4 : 0;
            if (selected >= job.Schedule.Items.Count) selected = 0;
            job.Schedule.SelectedIndex = selected;
        }

        /// <summary>
        /// Enables or disables every editing control and run button according to admin rights; the
        /// open folder button stays enabled for all users.
        /// </summary>
        private void ApplyAdmin()
        {
            bool admin = IsAdmin();
            TextPassword.Enabled = admin;
            TextConfirm.Enabled = admin;
            CheckRemember.Enabled = admin;
            ButtonForget.Enabled = admin;
            SetJobEnabled(_data, admin);
            SetJobEnabled(_files, admin);
            SetJobEnabled(_web, admin);
            ButtonDataAdd.Enabled = admin;
            ButtonDataRemove.Enabled = admin;
            ButtonFilesAdd.Enabled = admin;
            ButtonFilesRemove.Enabled = admin;
            ButtonWebAdd.Enabled = admin;
            ButtonWebRemove.Enabled = admin;
            ButtonDataNow.Enabled = admin;
            ButtonFilesNow.Enabled = admin;
            ButtonWebNow.Enabled = admin;
            ButtonLog.Enabled = admin;
            ButtonRestore.Enabled = admin;
            ButtonTest.Enabled = admin;
            ButtonOpenFolder.Enabled = true;
        }

        private static void SetJobEnabled(JobBoxes job, bool admin)
        {
            job.On.Enabled = admin;
            job.Schedule.Enabled = admin;
            job.Hour.Enabled = admin;
            job.Minute.Enabled = admin;
            job.Weekday.Enabled = admin;
            job.MonthDay.Enabled = admin;
            job.Daily.Enabled = admin;
            job.Weekly.Enabled = admin;
            job.Monthly.Enabled = admin;
            if (job.Include != null) job.Include.Enabled = admin;
            job.Folders.Enabled = admin;
        }

        /// <summary>
        /// Shows a warning box owned by this view, titled with the Backups tab text.
        /// </summary>
        private void Warn(string message)
        {
            OwnedDialog.ShowMessage(this, message, Strings.AccountBackups_Tab, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// When a last run is recorded, the line comes from DatabaseBackupText.LastLine, given a
        /// temporary BackupSchedule carrying the three result fields. Without a recorded run,
        /// website cards show their on or off text, and the church card shows the same default
        /// status text in both states.
        /// </summary>
        private static string StatusText(bool enabled, string lastResult, string lastRunUtc, string lastFile, bool website)
        {
            return lastRunUtc.Length > 0
                ? DatabaseBackupText.LastLine(new BackupSchedule { LastResult = lastResult, LastRunUtc = lastRunUtc, LastFile = lastFile })
                : enabled ? (website ? Strings.WebsiteBackup_Enable : Strings.ApplicationSettings_LabelBackupStatus_Text)
                : (website ? Strings.WebsiteBackup_StatusOff : Strings.ApplicationSettings_LabelBackupStatus_Text);
        }

        /// <summary>
        /// Maps a run result to the stored text ok, cancelled or failed; any kind other than Ok or
        /// Cancelled counts as failed.
        /// </summary>
        private static string ResultName(BackupWorkResult result)
        {
            return result.Kind == BackupWorkKind.Ok ? "ok"
                : result.Kind == BackupWorkKind.Cancelled ? "cancelled" : "failed";
        }

        /// <summary>
        /// Indexes 0, 1, 2 and 3 give 0, 15, 30 and 45 minutes; no selection gives 0.
        /// </summary>
        private static int MinuteOf(JobBoxes job)
        {
            switch (job.Minute.SelectedIndex) { case 1: return 15; case 2: return 30; case 3: return 45; default: return 0; }
        }

        /// <summary>
        /// The stored minute is first snapped by WebsiteBackupRules; any snapped value other than
        /// 15, 30 or 45 selects 00.
        /// </summary>
        private static void SelectMinute(JobBoxes job, int minute)
        {
            int snapped = WebsiteBackupRules.SnapMinute(minute);
            job.Minute.SelectedIndex = snapped == 15 ? 1 : snapped == 30 ? 2 : snapped == 45 ? 3 : 0;
        }

        /// <summary>
        /// Selects a clamped index, so a stored hour of 30 on the 24-item hour box selects 23. An
        /// empty list is left alone, since no index would be valid.
        /// </summary>
        private static void SelectIndex(ComboBox box, int index)
        {
            if (box.Items.Count == 0) return;
            box.SelectedIndex = Math.Clamp(index, 0, box.Items.Count - 1);
        }

        /// <summary>
        /// No selection is stored as 0, the first item.
        /// </summary>
        private static int IndexOrZero(ComboBox box) { return box.SelectedIndex >= 0 ? box.SelectedIndex : 0; }

        private static void FillCount(ComboBox box, int[] presets)
        {
            foreach (int value in presets) box.Items.Add(value.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// A negative count shows the fallback. A count found among the presets is selected; any
        /// other count is written as text, which the DropDown style allows. Example: a stored 10
        /// with no preset of 10 appears as typed text 10.
        /// </summary>
        private static void SelectCount(ComboBox box, int count, int fallback)
        {
            string text = (count < 0 ? fallback : count).ToString(CultureInfo.CurrentCulture);
            int found = box.FindStringExact(text);
            if (found >= 0) box.SelectedIndex = found;
            else box.Text = text;
        }

        /// <summary>
        /// Reads a folder list into (path, checked) pairs in display order, trimming each path and
        /// skipping blank rows.
        /// </summary>
        private static List<Tuple<string, bool>> Rows(CustomControls.LargeCheckListBox list)
        {
            List<Tuple<string, bool>> rows = new List<Tuple<string, bool>>();
            for (int i = 0; i < list.Items.Count; i++)
            {
                string path = (Convert.ToString(list.Items[i]) ?? string.Empty).Trim();
                if (path.Length == 0) continue;
                rows.Add(new Tuple<string, bool>(path, list.GetItemChecked(i)));
            }
            return rows;
        }

        /// <summary>
        /// With no current user context, the user counts as not admin.
        /// </summary>
        private static bool IsAdmin()
        {
            return Security.UserContext.Current?.IsAdmin ?? false;
        }

        /// <summary>
        /// Groups one card's controls; include is null for cards without an include choice.
        /// </summary>
        private static JobBoxes Boxes(CheckBox on, ComboBox schedule, ComboBox hour, ComboBox minute, ComboBox weekday,
            ComboBox monthDay, ComboBox daily, ComboBox weekly, ComboBox monthly, ComboBox include,
            CustomControls.LargeCheckListBox folders, Label status, bool website)
        {
            return new JobBoxes { On = on, Schedule = schedule, Hour = hour, Minute = minute, Weekday = weekday,
                MonthDay = monthDay, Daily = daily, Weekly = weekly, Monthly = monthly, Include = include,
                Folders = folders, Status = status, Website = website };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each call creates a new Font object.
        /// </summary>
        private static Font UiFont(float size)
        {
            return new Font("Segoe UI", size, FontStyle.Regular, GraphicsUnit.Point, 0);
        }

        private static Font SemiboldFont(float size)
        {
            return new Font("Segoe UI Semibold", size, FontStyle.Regular, GraphicsUnit.Point, 0);
        }

        /// <summary>
        /// Sets position, name and size; a child's position is relative to the card that holds it.
        /// </summary>
        private static void Place(Control control, string name, int x, int y, int width, int height)
        {
            control.Location = new Point(x, y);
            control.Name = name;
            control.Size = new Size(width, height);
        }

        /// <summary>
        /// Adds the children, then places the card at x 8 with width 960; y and height vary per
        /// card.
        /// </summary>
        private static void SetupCard(RockCardPanel card, string name, string title, int y, int height, params Control[] children)
        {
            card.BackColor = RockTheme.Card;
            card.Controls.AddRange(children);
            Place(card, name, 8, y, 960, height);
            card.Title = title;
        }

        private static void SetupLabel(Label label, string name, string text, float size, int x, int y, int width, int height)
        {
            label.AutoEllipsis = true;
            label.Font = UiFont(size);
            label.ForeColor = RockTheme.Label;
            Place(label, name, x, y, width, height);
            label.Text = text;
        }

        /// <summary>
        /// Every combo is 32 pixels high. DropDownList allows only listed items, while DropDown
        /// also accepts typed text.
        /// </summary>
        private static void SetupCombo(ComboBox box, string name, ComboBoxStyle style, int x, int y, int width)
        {
            box.DropDownStyle = style;
            box.Font = UiFont(11F);
            Place(box, name, x, y, width, 32);
        }

        /// <summary>
        /// primary selects the filled style and otherwise the light style is used; the click
        /// handler is attached here.
        /// </summary>
        private static void SetupButton(RockPillButton button, string name, string text, bool primary,
            int x, int y, int width, int height, EventHandler click)
        {
            button.AutoSize = false;
            button.CenterText = true;
            button.Font = SemiboldFont(11F);
            if (primary) button.IsPrimary = true;
            else button.IsLight = true;
            Place(button, name, x, y, width, height);
            button.Text = text;
            button.Click += click;
        }

        /// <summary>
        /// All three toggles share one position because each sits inside its own card.
        /// </summary>
        private static void SetupToggle(CheckBox toggle, string name)
        {
            toggle.AutoSize = false;
            toggle.Font = SemiboldFont(14F);
            Place(toggle, name, 16, 88, 168, 44);
            toggle.Text = Strings.AccountBackups_On;
        }

        /// <summary>
        /// All three folder lists share one position inside their cards. Turning IntegralHeight off
        /// keeps the list at exactly 88 pixels, two rows of height 44.
        /// </summary>
        private static void SetupFolderList(CustomControls.LargeCheckListBox list, string name)
        {
            list.Font = UiFont(11F);
            list.IntegralHeight = false;
            list.ItemHeight = 44;
            Place(list, name, 16, 208, 680, 88);
        }

        /// <summary>
        /// Creates every control, then stacks five cards down the page at y 8, 192, 556, 920 and
        /// 1284 inside a scrolling view of 1008 by 1540. Layout is suspended on the view and on
        /// each card while children are added, and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            CardPassword = new RockCardPanel();
            LabelPassword = new Label();
            TextPassword = new TextBox();
            LabelConfirm = new Label();
            TextConfirm = new TextBox();
            CheckRemember = new CheckBox();
            ButtonForget = new RockPillButton();
            LabelHint = new Label();
            CardData = new RockCardPanel();
            LabelDataExplain = new Label();
            CheckDataOn = new RockToggle();
            LabelDataSchedule = new Label();
            ComboDataSchedule = new ComboBox();
            LabelDataTime = new Label();
            ComboDataHour = new ComboBox();
            ComboDataMinute = new ComboBox();
            ComboDataWeekday = new ComboBox();
            ComboDataMonthDay = new ComboBox();
            LabelDataKeep = new Label();
            LabelDataDaily = new Label();
            ComboDataDaily = new ComboBox();
            LabelDataWeekly = new Label();
            ComboDataWeekly = new ComboBox();
            LabelDataMonthly = new Label();
            ComboDataMonthly = new ComboBox();
            LabelDataFolders = new Label();
            ListDataFolders = new CustomControls.LargeCheckListBox();
            ButtonDataAdd = new RockPillButton();
            ButtonDataRemove = new RockPillButton();
            ButtonDataNow = new RockPillButton();
            LabelDataStatus = new Label();
            CardFiles = new RockCardPanel();
            LabelFilesExplain = new Label();
            CheckFilesOn = new RockToggle();
            LabelFilesSchedule = new Label();
            ComboFilesSchedule = new ComboBox();
            LabelFilesTime = new Label();
            ComboFilesHour = new ComboBox();
            ComboFilesMinute = new ComboBox();
            ComboFilesWeekday = new ComboBox();
            ComboFilesMonthDay = new ComboBox();
            LabelFilesKeep = new Label();
            LabelFilesDaily = new Label();
            ComboFilesDaily = new ComboBox();
            LabelFilesWeekly = new Label();
            ComboFilesWeekly = new ComboBox();
            LabelFilesMonthly = new Label();
            ComboFilesMonthly = new ComboBox();
            LabelFilesInclude = new Label();
            ComboFilesInclude = new ComboBox();
            LabelFilesFolders = new Label();
            ListFilesFolders = new CustomControls.LargeCheckListBox();
            ButtonFilesAdd = new RockPillButton();
            ButtonFilesRemove = new RockPillButton();
            ButtonFilesNow = new RockPillButton();
            LabelFilesStatus = new Label();
            CardWeb = new RockCardPanel();
            LabelWebExplain = new Label();
            CheckWebOn = new RockToggle();
            LabelWebSchedule = new Label();
            ComboWebSchedule = new ComboBox();
            LabelWebTime = new Label();
            ComboWebHour = new ComboBox();
            ComboWebMinute = new ComboBox();
            ComboWebWeekday = new ComboBox();
            ComboWebMonthDay = new ComboBox();
            LabelWebKeep = new Label();
            LabelWebDaily = new Label();
            ComboWebDaily = new ComboBox();
            LabelWebWeekly = new Label();
            ComboWebWeekly = new ComboBox();
            LabelWebMonthly = new Label();
            ComboWebMonthly = new ComboBox();
            LabelWebFolders = new Label();
            ListWebFolders = new CustomControls.LargeCheckListBox();
            ButtonWebAdd = new RockPillButton();
            ButtonWebRemove = new RockPillButton();
            ButtonWebNow = new RockPillButton();
            LabelWebStatus = new Label();
            CardActions = new RockCardPanel();
            LabelManual = new Label();
            LinkManual = new LinkLabel();
            ButtonLog = new RockPillButton();
            ButtonRestore = new RockPillButton();
            ButtonOpenFolder = new RockPillButton();
            ButtonTest = new RockPillButton();
            ButtonHosting = new RockPillButton();
            SuspendLayout();
            CardPassword.SuspendLayout();
            CardData.SuspendLayout();
            CardFiles.SuspendLayout();
            CardWeb.SuspendLayout();
            CardActions.SuspendLayout();

            // Password card
            SetupCard(CardPassword, "CardPassword", Strings.AccountBackups_Password, 8, 176,
                LabelPassword, TextPassword, LabelConfirm, TextConfirm, CheckRemember, ButtonForget, LabelHint);
            SetupLabel(LabelPassword, "LabelPassword", Strings.AccountBackups_Password, 12F, 16, 48, 160, 28);
            TextPassword.Font = UiFont(12F);
            Place(TextPassword, "TextPassword", 184, 44, 220, 32);
            TextPassword.UseSystemPasswordChar = true;
            SetupLabel(LabelConfirm, "LabelConfirm", Strings.AccountBackups_Confirm, 12F, 420, 48, 150, 28);
            TextConfirm.Font = UiFont(12F);
            Place(TextConfirm, "TextConfirm", 580, 44, 360, 32);
            TextConfirm.UseSystemPasswordChar = true;
            CheckRemember.Font = UiFont(11F);
            Place(CheckRemember, "CheckRemember", 16, 92, 560, 32);
            CheckRemember.Text = Strings.AccountBackups_Remember;
            SetupButton(ButtonForget, "ButtonForget", Strings.AccountBackups_Forget, false, 592, 88, 348, 36, ButtonForget_Click);
            SetupLabel(LabelHint, "LabelHint", Strings.AccountBackups_PasswordHint, 11F, 16, 132, 924, 40);

            // Church database card
            SetupCard(CardData, "CardData", Strings.AccountBackups_CardData, 192, 356,
                LabelDataExplain, CheckDataOn, LabelDataSchedule, ComboDataSchedule, LabelDataTime, ComboDataHour,
                ComboDataMinute, ComboDataWeekday, ComboDataMonthDay, LabelDataKeep, LabelDataDaily, ComboDataDaily,
                LabelDataWeekly, ComboDataWeekly, LabelDataMonthly, ComboDataMonthly, LabelDataFolders, ListDataFolders,
                ButtonDataAdd, ButtonDataRemove, ButtonDataNow, LabelDataStatus);
            SetupLabel(LabelDataExplain, "LabelDataExplain", Strings.AccountBackups_DataExplain, 12F, 16, 44, 924, 32);
            SetupToggle(CheckDataOn, "CheckDataOn");
            SetupLabel(LabelDataSchedule, "LabelDataSchedule", Strings.AccountBackups_Schedule, 12F, 192, 92, 96, 28);
            SetupCombo(ComboDataSchedule, "ComboDataSchedule", ComboBoxStyle.DropDownList, 296, 88, 232);
            ComboDataSchedule.DropDownWidth = 420;
            SetupLabel(LabelDataTime, "LabelDataTime", Strings.AccountBackups_Time, 12F, 536, 92, 52, 28);
            SetupCombo(ComboDataHour, "ComboDataHour", ComboBoxStyle.DropDownList, 596, 88, 64);
            SetupCombo(ComboDataMinute, "ComboDataMinute", ComboBoxStyle.DropDownList, 668, 88, 64);
            SetupCombo(ComboDataWeekday, "ComboDataWeekday", ComboBoxStyle.DropDownList, 740, 88, 136);
            SetupCombo(ComboDataMonthDay, "ComboDataMonthDay", ComboBoxStyle.DropDownList, 884, 88, 56);
            SetupLabel(LabelDataKeep, "LabelDataKeep", Strings.AccountBackups_Keep, 12F, 16, 140, 188, 28);
            SetupLabel(LabelDataDaily, "LabelDataDaily", Strings.AccountBackups_Daily, 12F, 212, 140, 70, 28);
            SetupCombo(ComboDataDaily, "ComboDataDaily", ComboBoxStyle.DropDown, 290, 136, 64);
            SetupLabel(LabelDataWeekly, "LabelDataWeekly", Strings.AccountBackups_Weekly, 12F, 362, 140, 80, 28);
            SetupCombo(ComboDataWeekly, "ComboDataWeekly", ComboBoxStyle.DropDown, 450, 136, 64);
            SetupLabel(LabelDataMonthly, "LabelDataMonthly", Strings.AccountBackups_Monthly, 12F, 522, 140, 90, 28);
            SetupCombo(ComboDataMonthly, "ComboDataMonthly", ComboBoxStyle.DropDown, 620, 136, 64);
            SetupLabel(LabelDataFolders, "LabelDataFolders", Strings.AccountBackups_Folders, 12F, 16, 180, 400, 24);
            SetupFolderList(ListDataFolders, "ListDataFolders");
            SetupButton(ButtonDataAdd, "ButtonDataAdd", Strings.AccountBackups_AddFolder, false, 712, 208, 228, 32, ButtonDataAdd_Click);
            SetupButton(ButtonDataRemove, "ButtonDataRemove", Strings.AccountBackups_Remove, false, 712, 248, 228, 32, ButtonDataRemove_Click);
            SetupButton(ButtonDataNow, "ButtonDataNow", Strings.AccountBackups_BackUpNow, true, 16, 308, 240, 40, ButtonDataNow_Click);
            SetupLabel(LabelDataStatus, "LabelDataStatus", Strings.ApplicationSettings_LabelBackupStatus_Text, 11F, 272, 308, 668, 40);

            // Website files card
            SetupCard(CardFiles, "CardFiles", Strings.AccountBackups_CardFiles, 556, 356,
                LabelFilesExplain, CheckFilesOn, LabelFilesSchedule, ComboFilesSchedule, LabelFilesTime, ComboFilesHour,
                ComboFilesMinute, ComboFilesWeekday, ComboFilesMonthDay, LabelFilesKeep, LabelFilesDaily, ComboFilesDaily,
                LabelFilesWeekly, ComboFilesWeekly, LabelFilesMonthly, ComboFilesMonthly, LabelFilesInclude, ComboFilesInclude,
                LabelFilesFolders, ListFilesFolders, ButtonFilesAdd, ButtonFilesRemove, ButtonFilesNow, LabelFilesStatus);
            SetupLabel(LabelFilesExplain, "LabelFilesExplain", Strings.AccountBackups_FilesExplain, 12F, 16, 44, 924, 32);
            SetupToggle(CheckFilesOn, "CheckFilesOn");
            SetupLabel(LabelFilesSchedule, "LabelFilesSchedule", Strings.AccountBackups_Schedule, 12F, 192, 92, 96, 28);
            SetupCombo(ComboFilesSchedule, "ComboFilesSchedule", ComboBoxStyle.DropDownList, 296, 88, 232);
            ComboFilesSchedule.DropDownWidth = 420;
            SetupLabel(LabelFilesTime, "LabelFilesTime", Strings.AccountBackups_Time, 12F, 536, 92, 52, 28);
            SetupCombo(ComboFilesHour, "ComboFilesHour", ComboBoxStyle.DropDownList, 596, 88, 64);
            SetupCombo(ComboFilesMinute, "ComboFilesMinute", ComboBoxStyle.DropDownList, 668, 88, 64);
            SetupCombo(ComboFilesWeekday, "ComboFilesWeekday", ComboBoxStyle.DropDownList, 740, 88, 136);
            SetupCombo(ComboFilesMonthDay, "ComboFilesMonthDay", ComboBoxStyle.DropDownList, 884, 88, 56);
            SetupLabel(LabelFilesKeep, "LabelFilesKeep", Strings.AccountBackups_Keep, 12F, 16, 140, 188, 28);
            SetupLabel(LabelFilesDaily, "LabelFilesDaily", Strings.AccountBackups_Daily, 12F, 212, 140, 70, 28);
            SetupCombo(ComboFilesDaily, "ComboFilesDaily", ComboBoxStyle.DropDown, 290, 136, 64);
            SetupLabel(LabelFilesWeekly, "LabelFilesWeekly", Strings.AccountBackups_Weekly, 12F, 362, 140, 80, 28);
            SetupCombo(ComboFilesWeekly, "ComboFilesWeekly", ComboBoxStyle.DropDown, 450, 136, 64);
            SetupLabel(LabelFilesMonthly, "LabelFilesMonthly", Strings.AccountBackups_Monthly, 12F, 522, 140, 90, 28);
            SetupCombo(ComboFilesMonthly, "ComboFilesMonthly", ComboBoxStyle.DropDown, 620, 136, 64);
            SetupLabel(LabelFilesInclude, "LabelFilesInclude", Strings.AccountBackups_Include, 12F, 692, 140, 70, 28);
            SetupCombo(ComboFilesInclude, "ComboFilesInclude", ComboBoxStyle.DropDownList, 770, 136, 170);
            SetupLabel(LabelFilesFolders, "LabelFilesFolders", Strings.AccountBackups_Folders, 12F, 16, 180, 400, 24);
            SetupFolderList(ListFilesFolders, "ListFilesFolders");
            SetupButton(ButtonFilesAdd, "ButtonFilesAdd", Strings.AccountBackups_AddFolder, false, 712, 208, 228, 32, ButtonFilesAdd_Click);
            SetupButton(ButtonFilesRemove, "ButtonFilesRemove", Strings.AccountBackups_Remove, false, 712, 248, 228, 32, ButtonFilesRemove_Click);
            SetupButton(ButtonFilesNow, "ButtonFilesNow", Strings.AccountBackups_BackUpNow, true, 16, 308, 240, 40, ButtonFilesNow_Click);
            SetupLabel(LabelFilesStatus, "LabelFilesStatus", Strings.ApplicationSettings_LabelBackupStatus_Text, 11F, 272, 308, 668, 40);

            // Website database card
            SetupCard(CardWeb, "CardWeb", Strings.AccountBackups_CardDatabase, 920, 356,
                LabelWebExplain, CheckWebOn, LabelWebSchedule, ComboWebSchedule, LabelWebTime, ComboWebHour,
                ComboWebMinute, ComboWebWeekday, ComboWebMonthDay, LabelWebKeep, LabelWebDaily, ComboWebDaily,
                LabelWebWeekly, ComboWebWeekly, LabelWebMonthly, ComboWebMonthly, LabelWebFolders, ListWebFolders,
                ButtonWebAdd, ButtonWebRemove, ButtonWebNow, LabelWebStatus);
            SetupLabel(LabelWebExplain, "LabelWebExplain", Strings.AccountBackups_WebDbExplain, 12F, 16, 44, 924, 32);
            SetupToggle(CheckWebOn, "CheckWebOn");
            SetupLabel(LabelWebSchedule, "LabelWebSchedule", Strings.AccountBackups_Schedule, 12F, 192, 92, 96, 28);
            SetupCombo(ComboWebSchedule, "ComboWebSchedule", ComboBoxStyle.DropDownList, 296, 88, 232);
            ComboWebSchedule.DropDownWidth = 420;
            SetupLabel(LabelWebTime, "LabelWebTime", Strings.AccountBackups_Time, 12F, 536, 92, 52, 28);
            SetupCombo(ComboWebHour, "ComboWebHour", ComboBoxStyle.DropDownList, 596, 88, 64);
            SetupCombo(ComboWebMinute, "ComboWebMinute", ComboBoxStyle.DropDownList, 668, 88, 64);
            SetupCombo(ComboWebWeekday, "ComboWebWeekday", ComboBoxStyle.DropDownList, 740, 88, 136);
            SetupCombo(ComboWebMonthDay, "ComboWebMonthDay", ComboBoxStyle.DropDownList, 884, 88, 56);
            SetupLabel(LabelWebKeep, "LabelWebKeep", Strings.AccountBackups_Keep, 12F, 16, 140, 188, 28);
            SetupLabel(LabelWebDaily, "LabelWebDaily", Strings.AccountBackups_Daily, 12F, 212, 140, 70, 28);
            SetupCombo(ComboWebDaily, "ComboWebDaily", ComboBoxStyle.DropDown, 290, 136, 64);
            SetupLabel(LabelWebWeekly, "LabelWebWeekly", Strings.AccountBackups_Weekly, 12F, 362, 140, 80, 28);
            SetupCombo(ComboWebWeekly, "ComboWebWeekly", ComboBoxStyle.DropDown, 450, 136, 64);
            SetupLabel(LabelWebMonthly, "LabelWebMonthly", Strings.AccountBackups_Monthly, 12F, 522, 140, 90, 28);
            SetupCombo(ComboWebMonthly, "ComboWebMonthly", ComboBoxStyle.DropDown, 620, 136, 64);
            SetupLabel(LabelWebFolders, "LabelWebFolders", Strings.AccountBackups_Folders, 12F, 16, 180, 400, 24);
            SetupFolderList(ListWebFolders, "ListWebFolders");
            SetupButton(ButtonWebAdd, "ButtonWebAdd", Strings.AccountBackups_AddFolder, false, 712, 208, 228, 32, ButtonWebAdd_Click);
            SetupButton(ButtonWebRemove, "ButtonWebRemove", Strings.AccountBackups_Remove, false, 712, 248, 228, 32, ButtonWebRemove_Click);
            SetupButton(ButtonWebNow, "ButtonWebNow", Strings.AccountBackups_BackUpNow, true, 16, 308, 240, 40, ButtonWebNow_Click);
            SetupLabel(LabelWebStatus, "LabelWebStatus", Strings.ApplicationSettings_LabelBackupStatus_Text, 11F, 272, 308, 668, 40);

            // Actions card
            SetupCard(CardActions, "CardActions", Strings.AccountBackups_Log, 1284, 248,
                LabelManual, LinkManual, ButtonLog, ButtonRestore, ButtonOpenFolder, ButtonTest, ButtonHosting);
            SetupLabel(LabelManual, "LabelManual", Strings.AccountBackups_Manual, 11F, 16, 48, 924, 48);
            LinkManual.AutoEllipsis = true;
            LinkManual.Font = UiFont(12F);
            Place(LinkManual, "LinkManual", 16, 100, 400, 28);
            LinkManual.TabStop = true;
            LinkManual.Text = Strings.AccountBackups_ManualLink;
            LinkManual.LinkClicked += LinkManual_LinkClicked;
            SetupButton(ButtonLog, "ButtonLog", Strings.AccountBackups_Log, false, 16, 140, 220, 40, ButtonLog_Click);
            SetupButton(ButtonRestore, "ButtonRestore", Strings.AccountBackups_Restore, true, 248, 140, 280, 40, ButtonRestore_Click);
            SetupButton(ButtonOpenFolder, "ButtonOpenFolder", Strings.AccountBackups_OpenFolder, false, 540, 140, 280, 40, ButtonOpenFolder_Click);
            SetupButton(ButtonTest, "ButtonTest", Strings.AccountBackups_Test, false, 16, 192, 280, 40, ButtonTest_Click);
            SetupButton(ButtonHosting, "ButtonHosting", Strings.AccountBackups_Hosting, false, 308, 192, 420, 40, ButtonHosting_Click);

            // View
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = RockTheme.Page;
            Controls.Add(CardActions);
            Controls.Add(CardWeb);
            Controls.Add(CardFiles);
            Controls.Add(CardData);
            Controls.Add(CardPassword);
            Name = "AccountBackupsView";
            Size = new Size(1008, 1540);
            CardPassword.ResumeLayout(false);
            CardPassword.PerformLayout();
            CardData.ResumeLayout(false);
            CardData.PerformLayout();
            CardFiles.ResumeLayout(false);
            CardFiles.PerformLayout();
            CardWeb.ResumeLayout(false);
            CardWeb.PerformLayout();
            CardActions.ResumeLayout(false);
            CardActions.PerformLayout();
            ResumeLayout(false);
        }
    }
}
