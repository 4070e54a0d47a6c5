/*
 * A Windows Forms dialog that edits one church's restic copy places, repository password, schedule
 * and keep counts, and runs backup, list, restore, export and delete through ResticBackupService.
 * When shown, it loads the stored settings and the saved password, builds the place list, and
 * lists copies when a place and a password are there. Each copy action first passes Ready, then
 * builds a ResticJob in Job on the UI thread and hands it to RunAsync, which runs it off the UI
 * thread while _busy blocks other actions and closing. Job reads the stored settings, not the
 * fields, so edits count only after Save. Failures become words in FailureText.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    // Database copies, opened from App settings and the membership import: the church's restic
    // copies in the places of ResticBackupSettings, each made, listed, put back, exported and
    // deleted through ResticBackupService. The Backups window (FormAccountBackups: the .swbak
    // files, their schedule and restore) is one button away.
    public partial class FormResticBackups : Form
    {
        /// <summary>The off-site kinds in the order ComboKind lists them.</summary>
        private static readonly string[] Kinds = { ChurchBackupPlan.Network, ChurchBackupPlan.Bucket, ChurchBackupPlan.Sftp };

        /// <summary>
        /// Same order as the ComboFrequency items added in the constructor, so a combo index maps
        /// straight to the stored word; an unknown stored word shows as the first entry, daily.
        /// </summary>
        private static readonly string[] Frequencies = { "daily", "weekly", "monthly" };

        /// <summary>Set while restic runs; every action and Close wait for it to clear.</summary>
        private bool _busy;

        /// <summary>
        /// Shows the form modally through OwnedDialog and disposes it once the dialog returns.
        /// </summary>
        public static DialogResult Open(IWin32Window owner)
        {
            using var form = new FormResticBackups();
            return OwnedDialog.Show(owner, form);
        }

        public FormResticBackups()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Items go in the order of Kinds and S3Providers.Ids, so a combo's SelectedIndex
            // indexes those arrays directly in ShowSettings, ReadSettings and ShowKind.
            foreach (string kind in Kinds) ComboKind.Items.Add(Strings.Get("ResticBackups_Kind_" + kind));
            foreach (string provider in S3Providers.Ids) ComboProvider.Items.Add(Strings.Get("ResticBackups_Provider_" + provider));
            ComboFrequency.Items.AddRange(new object[] { Strings.Backup_Daily, Strings.Backup_Weekly, Strings.Backup_TypeMonthly });
            // The keep-count combos are editable presets; ReadSettings parses whatever text ends
            // up in them.
            foreach (int count in BackupRetention.DailyPresets) ComboDaily.Items.Add(count.ToString(CultureInfo.CurrentCulture));
            foreach (int count in BackupRetention.WeeklyPresets) ComboWeekly.Items.Add(count.ToString(CultureInfo.CurrentCulture));
            foreach (int count in BackupRetention.MonthlyPresets) ComboMonthly.Items.Add(count.ToString(CultureInfo.CurrentCulture));
            // Both the kind choice and the external box re-run ShowKind, so the visible panel
            // follows either change.
            ComboKind.SelectedIndexChanged += delegate { ShowKind(); };
            CheckExternal.CheckedChanged += delegate { ShowKind(); };
        }

        /// <summary>
        /// Read on every use, so each save or job takes the tenant active at that moment.
        /// </summary>
        private static int ChurchId => ChurchTenantService.Instance.ActiveTenantId;

        /// <summary>
        /// Fields are shown before FillPlaces so the place list and the controls come from the same
        /// settings. Remember starts checked only when a password is on file, since Save keeps one
        /// only while Remember is on.
        /// </summary>
        private async void FormResticBackups_Shown(object sender, EventArgs e)
        {
            ResticBackupSettings settings = ResticBackupSettingsStore.Read(ChurchId);
            ShowSettings(settings);
            string saved = ChurchSecretStore.Read(ChurchSecretStore.ResticRepoPassword, ChurchId);
            TextPassword.Text = saved;
            CheckRemember.Checked = saved.Length > 0;
            NewTag();
            FillPlaces(settings);
            LabelStatus.Text = ComboPlace.Items.Count == 0 ? Strings.Get("ResticBackups_NeedPlace") : string.Empty;
            // Copies are listed at once only when there is a place and a saved password; otherwise
            // the user lists them after typing one.
            if (ComboPlace.Items.Count > 0 && saved.Length > 0) await ListCopiesAsync();
        }

        private void FormResticBackups_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels any close, including from the title bar, while a restic job is running.
            if (_busy) e.Cancel = true;
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            if (!_busy) Close();
        }

        private void ButtonBackups_Click(object sender, EventArgs e)
        {
            using var form = new FormAccountBackups();
            OwnedDialog.Show(this, form);
        }

        private void ButtonBrowseLocal_Click(object sender, EventArgs e) { BrowseInto(TextLocalPath); }

        private void ButtonBrowseUsb_Click(object sender, EventArgs e) { BrowseInto(TextUsbPath); }

        private void BrowseInto(TextBox box)
        {
            using var dialog = new FolderBrowserDialog();
            // Starts the browser in the typed folder only when that folder exists.
            if (System.IO.Directory.Exists(box.Text)) dialog.SelectedPath = box.Text;
            if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK) box.Text = dialog.SelectedPath;
        }

        // ---- Places, password and schedule ------------------------------

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // No saving while a job runs, since RunAsync's job has already read the settings and
            // secrets.
            if (_busy) return;
            int id = ChurchId;
            ResticBackupSettings settings = ReadSettings();
            // If the settings cannot be written, no secret is written either and the boxes keep
            // what was typed.
            if (!ResticBackupSettingsStore.TrySave(id, settings))
            {
                LabelPlacesStatus.Text = Strings.Get("ResticBackups_StatusSaveFailed");
                return;
            }

            // A blank password box keeps what is on file; the copy password is kept only while
            // Remember is on, since the scheduled copy reads it from there.
            bool kept = (TextSftpPassword.Text.Length == 0 || ChurchSecretStore.TrySave(ChurchSecretStore.ResticSftpPassword, id, TextSftpPassword.Text))
                & (TextNetworkPassword.Text.Length == 0 || ChurchSecretStore.TrySave(ChurchSecretStore.ResticNetworkPassword, id, TextNetworkPassword.Text))
                & ChurchSecretStore.TrySave(ChurchSecretStore.ResticRepoPassword, id, CheckRemember.Checked ? TextPassword.Text : string.Empty);
            // The & above, not &&, makes every secret save run even when an earlier one fails.
            // Both password boxes are emptied whether or not their saves worked.
            TextSftpPassword.Text = string.Empty;
            TextNetworkPassword.Text = string.Empty;

            // A blank key box keeps the key on file, and wrote counts as true then.
            string typed = TextB2AppKey.Text;
            bool wrote = typed.Length == 0 || ChurchSecretStore.TrySave(ChurchSecretStore.ResticB2ApplicationKey, id, typed);
            // The status comes from whether a key was typed and written, with a note added when
            // any password save failed.
            LabelPlacesStatus.Text = Strings.Get(ResticApplicationKeyPrompt.SaveStatusResource(typed, wrote))
                + (kept ? string.Empty : " " + Strings.Get("ResticBackups_StatusPasswordsFailed"));
            // A key that could not be set down stays in the box, so it can be saved again.
            if (!ResticApplicationKeyPrompt.CloseShouldStayOpen(typed, wrote)) TextB2AppKey.Text = string.Empty;
            // The key box and the place list are refreshed from the new state; FillPlaces selects
            // the first place again.
            ShowKeyBox();
            FillPlaces(settings);
        }

        private void ShowSettings(ResticBackupSettings settings)
        {
            // Each control is set from the stored value, and ShowKeyBox and ShowKind run last so
            // the key box and the panels match what was loaded.
            CheckLocal.Checked = settings.UseLocal;
            TextLocalPath.Text = settings.LocalPath;
            CheckUsb.Checked = settings.UseUsb;
            TextUsbPath.Text = settings.UsbPath;
            // The external box is on when any of the three stored flags is set.
            CheckExternal.Checked = settings.UseExternal || settings.UseB2 || settings.UseLan;
            // A kind not found in Kinds gives index -1, so nothing is selected and ShowKind hides
            // every kind panel.
            ComboKind.SelectedIndex = Array.IndexOf(Kinds, ChurchBackupPlan.ExternalKind(settings));
            TextLanPath.Text = settings.LanPath;
            TextNetworkUser.Text = settings.NetworkUser;
            ComboProvider.SelectedIndex = Array.IndexOf(S3Providers.Ids, S3Providers.Normalize(settings.S3Provider));
            TextBucket.Text = settings.B2Bucket;
            TextEndpoint.Text = settings.B2Endpoint;
            TextB2KeyId.Text = settings.B2KeyId;
            TextSftpHost.Text = settings.SftpHost;
            // The stored numbers are clamped into range before they reach the numeric controls,
            // for example port 0 becomes 1 and hour 30 becomes 23.
            NumericSftpPort.Value = Math.Clamp(settings.SftpPort, 1, 65535);
            TextSftpUser.Text = settings.SftpUser;
            TextSftpFolder.Text = settings.SftpFolder;
            ComboFrequency.SelectedIndex = Math.Max(0, Array.IndexOf(Frequencies, settings.Frequency));
            NumericHour.Value = Math.Clamp(settings.Hour, 0, 23);
            NumericMinute.Value = Math.Clamp(settings.Minute, 0, 59);
            ComboDaily.Text = settings.DailyKeep.ToString(CultureInfo.CurrentCulture);
            ComboWeekly.Text = settings.WeeklyKeep.ToString(CultureInfo.CurrentCulture);
            ComboMonthly.Text = settings.MonthlyKeep.ToString(CultureInfo.CurrentCulture);
            ShowKeyBox();
            ShowKind();
        }

        /// <summary>
        /// The stored settings with this window's fields put over them, so the last-run fields and
        /// the scope it does not show are kept.
        /// </summary>
        private ResticBackupSettings ReadSettings()
        {
            // Starting from a fresh read keeps every stored field this window does not edit.
            ResticBackupSettings settings = ResticBackupSettingsStore.Read(ChurchId);
            settings.UseLocal = CheckLocal.Checked;
            settings.LocalPath = TextLocalPath.Text;
            settings.UseUsb = CheckUsb.Checked;
            settings.UsbPath = TextUsbPath.Text;
            // With no kind selected, the stored kind stays.
            string kind = ComboKind.SelectedIndex >= 0 ? Kinds[ComboKind.SelectedIndex] : ChurchBackupPlan.ExternalKind(settings);
            settings.ExternalKind = kind;
            settings.UseExternal = CheckExternal.Checked;
            // UseB2 and UseLan follow from the box and the kind. For example, with external on and
            // kind Bucket, UseB2 is true and UseLan false. With external off, both are false,
            // while ExternalKind still keeps the chosen kind.
            settings.UseB2 = CheckExternal.Checked && kind == ChurchBackupPlan.Bucket;
            settings.UseLan = CheckExternal.Checked && kind == ChurchBackupPlan.Network;
            settings.LanPath = TextLanPath.Text;
            settings.NetworkUser = TextNetworkUser.Text;
            // With no provider selected, the stored provider stays.
            if (ComboProvider.SelectedIndex >= 0) settings.S3Provider = S3Providers.Ids[ComboProvider.SelectedIndex];
            settings.B2Bucket = TextBucket.Text;
            settings.B2Endpoint = TextEndpoint.Text;
            settings.B2KeyId = TextB2KeyId.Text;
            settings.SftpHost = TextSftpHost.Text;
            settings.SftpPort = (int)NumericSftpPort.Value;
            settings.SftpUser = TextSftpUser.Text;
            settings.SftpFolder = TextSftpFolder.Text;
            // Math.Max turns an empty selection, -1, into daily.
            settings.Frequency = Frequencies[Math.Max(0, ComboFrequency.SelectedIndex)];
            settings.Hour = (int)NumericHour.Value;
            settings.Minute = (int)NumericMinute.Value;
            // Typed counts that ParseCount cannot read fall back to the given defaults.
            settings.DailyKeep = BackupRetention.ParseCount(ComboDaily.Text, BackupRetention.DefaultDaily);
            settings.WeeklyKeep = BackupRetention.ParseCount(ComboWeekly.Text, BackupRetention.DefaultWeekly);
            settings.MonthlyKeep = BackupRetention.ParseCount(ComboMonthly.Text, BackupRetention.DefaultMonthly);
            return settings;
        }

        private void ShowKind()
        {
            // No kind selected gives an empty kind, which matches none of the three panels.
            string kind = ComboKind.SelectedIndex >= 0 ? Kinds[ComboKind.SelectedIndex] : string.Empty;
            ComboKind.Enabled = CheckExternal.Checked;
            PanelNetwork.Visible = CheckExternal.Checked && kind == ChurchBackupPlan.Network;
            PanelBucket.Visible = CheckExternal.Checked && kind == ChurchBackupPlan.Bucket;
            PanelSftp.Visible = CheckExternal.Checked && kind == ChurchBackupPlan.Sftp;
        }

        /// <summary>The key box never shows a saved key: it says one is on file, or asks for one.</summary>
        private void ShowKeyBox()
        {
            // Only whether a key is on file is used; the key itself never reaches the box.
            bool stored = ResticApplicationKeyPrompt.IsStored(ChurchSecretStore.Read(ChurchSecretStore.ResticB2ApplicationKey, ChurchId));
            string placeholder = ResticApplicationKeyPrompt.PlaceholderResource(stored);
            // An empty resource name leaves the box without a placeholder.
            TextB2AppKey.PlaceholderText = placeholder.Length == 0 ? string.Empty : Strings.Get(placeholder);
            LorleVelToolTips.Set(TextB2AppKey, ResticApplicationKeyPrompt.ToolTipResource(stored), true);
        }

        private void FillPlaces(ResticBackupSettings settings)
        {
            // Rebuilt from the given settings and selects the first place. With no place the index
            // stays at -1, which Ready reports as places.
            ComboPlace.Items.Clear();
            foreach (ResticDestination place in ResticPlan.Destinations(settings, ChurchId)) ComboPlace.Items.Add(new PlaceItem(place));
            if (ComboPlace.Items.Count > 0) ComboPlace.SelectedIndex = 0;
        }

        /// <summary>
        /// Wraps a destination so the combo shows its Caption while Job can still read its Id.
        /// </summary>
        private sealed class PlaceItem
        {
            public PlaceItem(ResticDestination place) { Place = place; }

            public ResticDestination Place { get; }

            public override string ToString() => Place.Caption;
        }

        // ---- The copies -------------------------------------------------

        private async void ButtonList_Click(object sender, EventArgs e)
        {
            // The password is discarded here because ListCopiesAsync reads the box itself.
            if (Ready(out _)) await ListCopiesAsync();
        }

        private async void ButtonBackupNow_Click(object sender, EventArgs e)
        {
            if (!Ready(out string password)) return;
            // A copy made here holds the church database; its name marks it as kept apart from
            // the scheduled copies the keep counts prune.
            ResticJob job = Job(password, string.Empty, TextTag.Text, "church", null);
            // RunAsync turns any exception into a failed result, so the result is checked and not
            // caught here.
            ResticWorkResult result = await RunAsync(token => ResticBackupService.BackupAsync(job, token));
            if (!result.Ok)
            {
                LabelStatus.Text = FailureText(result);
                return;
            }
            // A new time tag is set only after success, so a failed copy keeps the tag that was
            // typed.
            NewTag();
            await ListCopiesAsync();
            // Places lists the ids of the places that took the copy; a place that did not is
            // named in Detail.
            var names = ResticPlan.Destinations(job.Settings, job.ChurchId)
                .Where(place => result.Places.Split(',').Contains(place.Id)).Select(place => place.Caption);
            // Places holds comma-separated place ids. For example, "local,usb" names those two
            // places' captions joined by ", ". Detail other than "saved" is added after them.
            LabelStatus.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_StatusBackedUp"), string.Join(", ", names))
                + (result.Detail == "saved" ? string.Empty : " " + result.Detail);
        }

        private async void ButtonRestore_Click(object sender, EventArgs e)
        {
            // SelectedCopy has already put a message in the status when no copy is chosen.
            ResticSnapshotRow copy = SelectedCopy();
            if (copy == null || !Ready(out string password)) return;
            bool intoNew = RadioNew.Checked;
            string newName = TextNewName.Text.Trim();
            // The new name is checked before the sign-in prompt, so a bad name does not cost a
            // sign-in.
            if (intoNew && !SqlScript.IsSafeDatabaseName(newName))
            {
                LabelStatus.Text = Strings.Backup_NewNameNeeded;
                return;
            }

            // As every restore here: a fresh administrator sign-in and the typed word RESTORE.
            string refused = await FormRestoreConfirm.AskAdministratorAsync(this);
            // A null result lets the restore go on. An empty string stops it with no message, and
            // any other text is shown.
            if (refused != null)
            {
                if (refused.Length > 0) LabelStatus.Text = refused;
                return;
            }

            // The connection is read here, on the UI thread, before the lambda that the worker
            // runs captures it.
            string connection = ChurchTenantService.Instance.ActiveConnectionString;
            // The service always takes a safety copy of the database in use first. Into a new
            // database only the church data is put back, and the one in use is left as it is.
            string scope = intoNew ? "church" : BackupTags.Contains(string.Join(",", copy.Tags));
            // ApplyDump is set only for a new database; null leaves the service's own restore
            // path.
            Func<string, CancellationToken, Task<BackupWorkResult>> apply = intoNew
                ? (sql, token) => ResticBackupService.ApplyIntoNewDatabaseAsync(connection, newName, sql, token)
                : null;
            // The time uses the invariant culture so the tag's digits and separators do not change
            // with the user's locale.
            string tag = string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_SafetyTag"), DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            ResticJob job = Job(password, copy.Id, tag, scope, apply);
            ResticWorkResult result = await RunAsync(token => ResticBackupService.RestoreAsync(job, token));
            if (!result.Ok)
            {
                LabelStatus.Text = FailureText(result);
                return;
            }
            // The shared connection is released only after the database in use was overwritten; a
            // new database leaves it alone.
            if (!intoNew) PrineZoDatabase.ReleaseSharedConnection();
            await ListCopiesAsync();
            // The fixed wording shows for the detail "restored"; any other detail is shown as it
            // is.
            LabelStatus.Text = intoNew
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_StatusRestoredNew"), newName)
                : result.Detail == "restored" ? Strings.Get("ResticBackups_StatusRestored") : result.Detail;
        }

        private async void ButtonExport_Click(object sender, EventArgs e)
        {
            ResticSnapshotRow copy = SelectedCopy();
            if (copy == null || !Ready(out string password)) return;
            ResticJob job = Job(password, copy.Id, string.Empty, string.Empty, null);
            ResticWorkResult result = await RunAsync(token => ResticBackupService.ExportAsync(job, token));
            if (!result.Ok)
            {
                LabelStatus.Text = FailureText(result);
                return;
            }
            LabelStatus.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_StatusExported"), result.ExportFolder);
            try
            {
                // The status already names the folder, so a failure to open Explorer is only
                // logged.
                System.Diagnostics.Process.Start("explorer.exe", result.ExportFolder);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open the exported copy's folder. " + BackupPrivacy.PublicError(ex));
            }
        }

        private async void ButtonDelete_Click(object sender, EventArgs e)
        {
            ResticSnapshotRow copy = SelectedCopy();
            if (copy == null || !Ready(out string password)) return;
            // Falls back to the short id in the question when the tags give no display name.
            string name = BackupTags.Display(string.Join(",", copy.Tags));
            if (OwnedDialog.ShowMessage(this,
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_ConfirmDelete"), name.Length > 0 ? name : copy.ShortId),
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }
            ResticJob job = Job(password, copy.Id, string.Empty, string.Empty, null);
            ResticWorkResult result = await RunAsync(token => ResticBackupService.DeleteAsync(job, token));
            if (!result.Ok)
            {
                LabelStatus.Text = FailureText(result);
                return;
            }
            // Re-lists before the status is set, because listing writes its own status that this
            // one replaces.
            await ListCopiesAsync();
            LabelStatus.Text = Strings.Get("ResticBackups_StatusDeleted");
        }

        private async Task ListCopiesAsync()
        {
            // Cleared first, so a failed listing leaves an empty list and not copies from an
            // earlier place.
            ListCopies.Items.Clear();
            // Not guarded by Ready, so the Shown handler can call it. The callers in this window
            // call it only after their own RunAsync has finished.
            ResticJob job = Job(Password(), string.Empty, string.Empty, string.Empty, null);
            ResticWorkResult result = await RunAsync(token => ResticBackupService.ListAsync(job, token));
            if (!result.Ok)
            {
                // A place restic has not written to yet simply holds no copy.
                LabelStatus.Text = ResticPlan.NeedsInit(result.Detail) ? Strings.Get("ResticBackups_StatusNoCopies") : FailureText(result);
                return;
            }
            foreach (ResticSnapshotRow row in result.Snapshots)
            {
                // Snapshot times are turned into local time and shown in the short "g" date and
                // time pattern.
                var item = new ListViewItem(row.Time.ToLocalTime().ToString("g", CultureInfo.CurrentCulture));
                item.SubItems.Add(BackupTags.Display(string.Join(",", row.Tags)));
                item.SubItems.Add(row.ShortId);
                // The row rides on the item's Tag so SelectedCopy can hand it back.
                item.Tag = row;
                ListCopies.Items.Add(item);
            }
            LabelStatus.Text = result.Snapshots.Count == 0
                ? Strings.Get("ResticBackups_StatusNoCopies")
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_StatusListed"), result.Snapshots.Count);
        }

        /// <summary>Whether restic, a password and a saved place are there; says which is missing when not.</summary>
        private bool Ready(out string password)
        {
            // The password is set before the busy check so the out value is assigned on every
            // path.
            password = Password();
            if (_busy) return false;
            // Checks run in order: restic installed, password typed, place chosen. Only the first
            // missing one is reported, in the same words FailureText gives the service's reasons.
            string missing = ResticLocator.FindInstalled().Found ? string.Empty : "program";
            if (missing.Length == 0 && password.Length == 0) missing = "password";
            if (missing.Length == 0 && ComboPlace.SelectedIndex < 0) missing = "places";
            if (missing.Length == 0) return true;
            LabelStatus.Text = FailureText(ResticWorkResult.Fail(missing));
            return false;
        }

        private ResticSnapshotRow SelectedCopy()
        {
            // The as cast gives null if the Tag holds something other than a row.
            if (ListCopies.SelectedItems.Count > 0) return ListCopies.SelectedItems[0].Tag as ResticSnapshotRow;
            LabelStatus.Text = Strings.Get("ResticBackups_SelectCopy");
            return null;
        }

        private string Password() => TextPassword.Text;

        private void NewTag()
        {
            TextTag.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_ManualTag"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
        }

        /// <summary>One job on the saved settings and the place chosen, with the secrets kept on this PC.</summary>
        private ResticJob Job(string password, string snapshot, string tag, string scope,
            Func<string, CancellationToken, Task<BackupWorkResult>> apply)
        {
            // The settings come from the store, not from the fields. Unsaved edits do not reach a
            // job, while DestinationId comes from the current place choice and is empty when none
            // is chosen.
            int id = ChurchId;
            // Hosted is decided from the placement file's trimmed text, and only a hosted choice
            // reads the hosted API key.
            bool hosted = LocalDatabaseChoice.IsHostedChoice(LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath));
            return new ResticJob
            {
                IsAdmin = UserContext.Current?.IsAdmin == true,
                ChurchId = id,
                Settings = ResticBackupSettingsStore.Read(id),
                DestinationId = (ComboPlace.SelectedItem as PlaceItem)?.Place.Id ?? string.Empty,
                SnapshotId = snapshot,
                Tag = tag,
                Scope = scope,
                PartTag = scope.Length == 0 ? string.Empty : BackupTags.PartFor(scope),
                Password = password,
                B2ApplicationKey = ChurchSecretStore.Read(ChurchSecretStore.ResticB2ApplicationKey, id),
                SftpPassword = ChurchSecretStore.Read(ChurchSecretStore.ResticSftpPassword, id),
                NetworkPassword = ChurchSecretStore.Read(ChurchSecretStore.ResticNetworkPassword, id),
                Executable = ResticLocator.FindInstalled().ExecutablePath,
                ConnectionString = ChurchTenantService.Instance.ActiveConnectionString,
                Hosted = hosted,
                HostedApiKey = hosted ? HostedDatabaseSettings.Read()?.ApiKey ?? string.Empty : string.Empty,
                ApplyDump = apply,
            };
        }

        /// <summary>
        /// Sets _busy, disables the buttons and shows the working text before the work starts. The
        /// finally clears them on success, on failure and on exception, and it runs back on the UI
        /// thread after the await.
        /// </summary>
        private async Task<ResticWorkResult> RunAsync(Func<CancellationToken, Task<ResticWorkResult>> work)
        {
            _busy = true;
            SetBusy(true);
            LabelStatus.Text = Strings.Get("ResticBackups_StatusWorking");
            try
            {
                // The work runs on the thread pool, so it must use only the job built beforehand
                // and not the controls. The token passed cannot be cancelled.
                return await Task.Run(() => work(CancellationToken.None));
            }
            catch (Exception ex)
            {
                ResticFailures.Log("the copy did not finish.", ex);
                // The full exception goes to the log, and only BackupPrivacy's public form reaches
                // the status text.
                return ResticWorkResult.Fail(BackupPrivacy.PublicError(ex));
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        private void SetBusy(bool busy)
        {
            // Only these buttons are disabled; the fields stay editable during a job, and closing
            // is blocked by _busy in FormClosing.
            foreach (Control control in new Control[] { ButtonList, ButtonBackupNow, ButtonRestore, ButtonExport, ButtonDelete, ButtonSave, ButtonClose, ButtonBackups })
            {
                control.Enabled = !busy;
            }
            UseWaitCursor = busy;
        }

        /// <summary>What a copy that did not happen says: the service's short reasons in words, else restic's own text.</summary>
        private static string FailureText(ResticWorkResult result)
        {
            // Cancellation is checked before Detail. Known short reasons map to their own strings,
            // and any other detail is put into the general failure text as it is.
            if (result.Cancelled) return Strings.Backup_Cancelled;
            switch (result.Detail)
            {
                case "admin": return Strings.Backup_AdminRequired;
                case "password": return Strings.Get("ResticBackups_NeedPassword");
                case "program": return Strings.Get("ResticBackups_NoRestic");
                case "places": return Strings.Get("ResticBackups_NeedPlace");
                case "tag": return Strings.Get("ResticBackups_NeedTag");
                default: return string.Format(CultureInfo.CurrentCulture, Strings.Get("ResticBackups_StatusFailed"), result.Detail);
            }
        }
    }
}
