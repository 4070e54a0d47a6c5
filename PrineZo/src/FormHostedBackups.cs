/*
 * Builds the hosted-data dialog and runs its five actions: listing nightly backups, restoring one,
 * downloading a full export, and moving the data to or from a database on this PC. Each action is
 * an async handler that checks and sets the shared _busy flag, calls SetBusy to lock the other
 * buttons, reports in LabelStatus, and clears both in a finally block. RefreshAsync decides from
 * the placement setting, the stored API key and the subscription whether the list, Restore and
 * Export are offered, and ShowHostingOff is the shared off state. Restore and the move to this PC
 * change stored settings only after the remote work reports success.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    // Owner-facing plain-English home for the hosted side of the data:
    // the nightly backups, a one-off restore, a full download of the
    // church's hosted data, and moving the data back and forth between
    // the hosted database and one on this building's own PC.
    // Every action runs beside the screen, with a status line that
    // says what happened.
    public class FormHostedBackups : Form
    {
        /// <summary>
        /// Shared re-entry guard: every click handler and RefreshAsync return at once while it is
        /// set, and whichever handler set it clears it in finally, so a second click during an
        /// await can't start overlapping work.
        /// </summary>
        private bool _busy;

        private System.ComponentModel.IContainer? components = null;
        private RockHeaderBar HeaderBar;
        private Label LabelHeader;
        private RockCardPanel CardBackups;
        /// <summary>
        /// Details view with two columns; its rows are rebuilt on each refresh and carry the backup
        /// id in Tag for Restore.
        /// </summary>
        private ListView ListBackups;
        private ColumnHeader ColumnDate;
        private ColumnHeader ColumnSize;
        /// <summary>
        /// The one place each action reports its outcome, using fixed sentences, service error text
        /// or the move result's message.
        /// </summary>
        private Label LabelStatus;
        private RockPillButton ButtonRefresh;
        private RockPillButton ButtonRestore;
        private RockPillButton ButtonExport;
        private RockPillButton ButtonMoveHosted;
        private Label LabelExplainHosted;
        private RockPillButton ButtonMoveLocal;
        private Label LabelExplainLocal;
        private RockBottomBar BottomBar;
        private RockPillButton ButtonClose;

        public FormHostedBackups()
        {
            // Has to run first, because the help button below copies ButtonClose's font and is
            // added to BottomBar, both created here.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this); // Alt+letter accelerators

            // The button that opens the standard help screen for this screen.
            var ButtonHelp = new RockPillButton
            {
                Name = "ButtonHelp", Text = Strings.Get("Vbs_ButtonHelp"), IsDanger = true, CenterText = true,
                Font = ButtonClose.Font, Location = new Point(616, 16), Size = new Size(160, 48)
            };
            LorleVelToolTips.Set(ButtonHelp, "HostedBackups_ButtonHelp_ToolTip", false);
            // The help body is looked up by key on each click, and the help screen is shown with
            // this form as its owner.
            ButtonHelp.Click += (_, _) => HelpForms.FormGeneralHelp.Show(this, Strings.HostedBackups_Form_Text, Strings.Get("HostedBackups_HelpBody"));
            // At x 616 and 160 wide the button ends at 776, leaving a 12-pixel gap before
            // ButtonClose at 788 in the same bar.
            BottomBar.Controls.Add(ButtonHelp);
        }

        /// <summary>
        /// Runs once the form is on screen, so the window paints before RefreshAsync makes its
        /// first service call.
        /// </summary>
        private async void FormHostedBackups_Shown(object? sender, EventArgs e)
        {
            // While a screenshot session is open, the hosted side is shown as off.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                // ShowHostingOff only disables the list, Restore and Export, so both move buttons
                // stay usable in this state.
                ShowHostingOff(Strings.HostedBackups_NotInUse);
                ActiveControl = ButtonMoveHosted;
                return;
            }

            // The list gets focus first; RefreshAsync may then move it to ButtonMoveHosted or
            // ButtonExport depending on what it finds.
            ActiveControl = ListBackups;
            await RefreshAsync();
        }

        // ---- Restore (asks for sign-in and a confirmation) --------------

        private async void ButtonRefresh_Click(object? sender, EventArgs e) => await RefreshAsync();

        /// <summary>
        /// Checks run in order: busy, a selected row, the confirmation dialog, an administrator
        /// sign-in, then the stored API key; the busy state and the service call start only after
        /// all of them pass.
        /// </summary>
        private async void ButtonRestore_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            if (ListBackups.SelectedItems.Count == 0)
            {
                LabelStatus.Text = "Select a backup, then press Restore.";
                return;
            }

            // MultiSelect is off, so index 0 is the only selected row; its Tag holds the id stored
            // by RefreshAsync, and a non-string tag becomes an empty id.
            var backupId = ListBackups.SelectedItems[0].Tag as string ?? string.Empty;
            // The confirmation form lives until the method ends, because its username, password,
            // code and confirmation text are read after it closes.
            using var confirm = new FormRestoreConfirm();
            if (OwnedDialog.ShowDialogInFront(this, confirm) != DialogResult.OK)
            {
                return;
            }

            // A restore needs a fresh sign-in by an administrator.
            var user = await AuthService.Instance.LoginAsync(confirm.Username, confirm.Password, confirm.Code, false);
            // A null user and a user without admin rights both stop here; the service's own
            // failure text is shown when it has one, otherwise a generic sentence.
            if (user == null || !user.IsAdmin)
            {
                var failure = string.IsNullOrWhiteSpace(AuthService.Instance.LastLoginFailure)
                    ? "An administrator sign-in is required before a restore."
                    : AuthService.Instance.LastLoginFailure;
                OwnedDialog.ShowMessage(this, failure, Strings.HostedBackups_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A missing settings record or an empty key leaves the status asking for sign-in and
            // starts nothing.
            var secret = HostedDatabaseSettings.Read();
            if (secret == null || secret.ApiKey.Length == 0)
            {
                LabelStatus.Text = Strings.HostedBackups_NeedSignIn;
                return;
            }

            _busy = true;
            SetBusy(true);
            try
            {
                LabelStatus.Text = "Starting the restore…";
                // A null job or an empty job id means no restore was started, and the method
                // leaves through finally without polling.
                var job = await HostedServiceClient.StartRestoreAsync(secret.ApiKey, backupId, confirm.Confirmation);
                if (job == null || job.Id.Length == 0)
                {
                    LabelStatus.Text = "LorleVel™ did not start the restore.";
                    return;
                }

                // The service does the restore; this PC asks for its state
                // every few seconds, for up to three minutes.
                var latest = job;
                // Sixty polls, each followed by a 3-second delay unless it sees a final state: 60
                // × 3 s is about 180 s plus request time, after which the loop ends whatever the
                // state.
                for (var attempt = 0; attempt < 60; attempt++)
                {
                    // A poll that returns null keeps the last known state, so the status line and
                    // the checks below still have a job to read.
                    latest = await HostedServiceClient.GetRestoreAsync(secret.ApiKey, job.Id) ?? latest;
                    LabelStatus.Text = "Restore: " + (latest.State.Length == 0 ? "working" : latest.State);
                    // Stops early on a switch or on a Failed or Completed state, compared without
                    // regard to case; Completed without Switched still falls through to the error
                    // text below.
                    if (latest.Switched
                        || string.Equals(latest.State, "Failed", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(latest.State, "Completed", StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }

                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(3));
                }

                // Only a switch that names the new database changes anything locally: the name is
                // stored in the hosted settings and the shared connection is released.
                if (latest != null && latest.Switched && latest.NewDatabase.Length > 0)
                {
                    HostedDatabaseSettings.UpdateDatabaseName(latest.NewDatabase);
                    PrineZoDatabase.ReleaseSharedConnection();
                    LabelStatus.Text = "The restore switched to the new copy. The previous copy is kept for 7 days. Restart LorleVel™ so every screen uses it.";
                    return;
                }

                // Timed out or failed: the service's error text when it sent one, otherwise a note
                // that the database in use stayed in place.
                LabelStatus.Text = latest != null && latest.Error.Length > 0
                    ? latest.Error
                    : "The restore did not switch. The database in use was left in place.";
            }
            catch (Exception)
            {
                // Any exception from starting or polling the restore ends here with a fixed
                // sentence; the exception text is not shown.
                LabelStatus.Text = "The restore did not finish. The database in use was left in place.";
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        // ---- Download a full dump (this church's data, saved here) ------

        private async void ButtonExport_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            // Export needs only the stored API key; no sign-in or subscription check is made here.
            var secret = HostedDatabaseSettings.Read();
            if (secret == null || secret.ApiKey.Length == 0)
            {
                LabelStatus.Text = Strings.HostedBackups_NeedSignIn;
                return;
            }

            _busy = true;
            SetBusy(true);
            try
            {
                // The whole export is held in memory before the save dialog opens, so cancelling
                // the dialog discards it and writes nothing.
                var bytes = await HostedServiceClient.DownloadExportAsync(secret.ApiKey);
                if (bytes == null || bytes.Length == 0)
                {
                    LabelStatus.Text = "LorleVel™ could not prepare an export. If the database was already removed, there is nothing left to download.";
                    return;
                }

                using var dialog = new SaveFileDialog
                {
                    FileName = "lorlevel-export.sql",
                    Filter = "SQL files (*.sql)|*.sql|All files (*.*)|*.*"
                };
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                // WriteAllBytesAsync creates or overwrites the chosen file; an I/O failure lands
                // in the catch and reports that the export was not saved.
                await System.IO.File.WriteAllBytesAsync(dialog.FileName, bytes);
                LabelStatus.Text = "The export was saved.";
            }
            catch (Exception)
            {
                LabelStatus.Text = "The export was not saved.";
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        // ---- Move the live church data to LorleVel™ ---------------------

        private async void ButtonMoveHosted_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            // This action goes busy without any checks of its own and hands this form and the
            // progress reporter to HostedDatabaseMove.RunAsync.
            _busy = true;
            SetBusy(true);
            // Progress<string> is created on the UI thread, so each report is posted back to it
            // and may set the label; Refresh repaints at once instead of waiting for the next
            // paint.
            var progress = new Progress<string>(text =>
            {
                LabelStatus.Text = text;
                LabelStatus.Refresh();
            });
            try
            {
                var result = await HostedDatabaseMove.RunAsync(this, progress);
                LabelStatus.Text = result.Message;
                // A cancelled move only updates the status line; every other outcome also shows
                // the message in a dialog, with a warning icon for Failed and an information icon
                // otherwise.
                if (result.Kind == HostedDatabaseMove.Outcome.Cancelled)
                {
                    // Nothing happened, so there is nothing to report back.
                    return;
                }

                OwnedDialog.ShowMessage(
                    this,
                    result.Message,
                    Strings.HostedBackups_Form_Text,
                    MessageBoxButtons.OK,
                    result.Kind == HostedDatabaseMove.Outcome.Failed
                        ? MessageBoxIcon.Warning
                        : MessageBoxIcon.Information);
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        private async void ButtonMoveLocal_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            // Both connection strings are read up front, but the local one is checked first, so a
            // PC with neither gets the install message.
            var local = LocalDatabaseSettings.TryReadConnectionString();
            var hosted = HostedDatabaseSettings.TryReadConnectionString();
            if (string.IsNullOrWhiteSpace(local))
            {
                // The database has to be on this PC before its data can
                // be brought back here.
                LabelStatus.Text = "Install the database on this PC before moving hosted data here.";
                return;
            }

            if (string.IsNullOrWhiteSpace(hosted))
            {
                LabelStatus.Text = Strings.HostedBackups_NeedSignIn;
                return;
            }

            // Only an explicit Yes continues; No or closing the box changes nothing.
            var go = OwnedDialog.ShowMessage(
                this,
                Strings.HostedBackups_ConfirmMoveLocal,
                Strings.HostedBackups_Form_Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);
            if (go != DialogResult.Yes)
            {
                return;
            }

            _busy = true;
            SetBusy(true);
            LabelStatus.Text = "Copying to this PC…";
            try
            {
                // If the copy returns no error, the data is all here; only
                // then is the choice saved, so a failed copy leaves the old
                // setting in place.
                var error = await System.Threading.Tasks.Task.Run(() => ChurchDatabaseTransfer.Copy(hosted!, local!));
                // The copy runs on a pool thread via Task.Run so the form keeps painting; the
                // null-forgiving marks rest on the two blank checks above, and a non-null return
                // is an error message shown as it is.
                if (error != null)
                {
                    LabelStatus.Text = error;
                    return;
                }

                // On a false return the two steps after it are skipped, and both a dialog and the
                // status line say so.
                if (!LocalDatabaseSettings.WritePlacement("Local"))
                {
                    OwnedDialog.ShowMessage(
                        this,
                        "LorleVel™ could not save this on this PC. Nothing was changed.",
                        Strings.HostedBackups_Form_Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    LabelStatus.Text = "LorleVel™ could not save this on this PC. Nothing was changed.";
                    return;
                }

                // Reached only after both the copy and the placement write succeeded.
                LocalDatabaseSettings.MarkBuiltInChurchUsesLocal();
                PrineZoDatabase.ReleaseSharedConnection();
                LabelStatus.Text = "The copy finished. This PC now opens the database on this computer. Restart LorleVel™ so every screen uses it.";
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        /// <summary>
        /// Ignored while an action runs, when SetBusy has also disabled it; it is the form's
        /// CancelButton, so Escape reaches it too.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            Close();
        }

        // ---- Reading the list -------------------------------------------

        private async System.Threading.Tasks.Task RefreshAsync()
        {
            // A refresh asked for during another action is dropped, not queued.
            if (_busy)
            {
                return;
            }

            var secret = HostedDatabaseSettings.Read();
            // Rows are cleared before any check, so every off state below also leaves the list
            // empty.
            ListBackups.Items.Clear();

            // When LorleVel™ is not the copy in use, the hosted list,
            // Restore and Download are switched off.
            var elsewhere = LocalDatabaseChoice.IsHostedInUse(LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath));
            // When IsHostedInUse returns false for the trimmed placement text, the off state is
            // shown and no service call is made.
            if (!elsewhere)
            {
                ShowHostingOff(Strings.HostedBackups_NotInUse);
                ActiveControl = ButtonMoveHosted;
                return;
            }

            if (secret == null || secret.ApiKey.Length == 0)
            {
                ShowHostingOff(Strings.HostedBackups_NeedSignIn);
                ActiveControl = ButtonMoveHosted;
                return;
            }

            // Back on, in case the last state left them off. The "off" state
            // points at what to use instead; when Restore can run there is
            // nothing to point at.
            LorleVelToolTips.Set(ButtonRestore, "HostedBackups_ButtonRestore_ToolTip", true);
            LorleVelToolTips.Set(ButtonExport, "HostedBackups_ButtonExport_ToolTip", true);

            // SetBusy(true) disables Restore and Export, the lines below then set them from the
            // subscription, and SetBusy(false) in finally leaves those values alone.
            _busy = true;
            SetBusy(true);
            try
            {
                var subscription = await HostedServiceClient.GetSubscriptionAsync(secret.ApiKey);
                // paid is true only when the subscription was read, allows restore and still has
                // its database; the list and Restore follow it directly.
                var paid = subscription != null && subscription.RestoreAllowed && !subscription.DatabaseDeleted;

                ListBackups.Visible = paid;
                ButtonRestore.Enabled = paid;

                // The subscription says whether the full download is still
                // offered; once the database is removed, there is nothing
                // left to download. When the subscription could not be read,
                // the button stays enabled.
                ButtonExport.Enabled = subscription == null || subscription.ExportOffered;
                // A deleted database overrides ExportOffered and ends the refresh before the
                // backup list is requested.
                if (subscription != null && subscription.DatabaseDeleted)
                {
                    LabelStatus.Text = "The hosted database was removed. There is nothing left to export.";
                    ButtonExport.Enabled = false;
                    return;
                }

                if (!paid)
                {
                    // The read-only note is added only when the subscription was read and reports
                    // ReadOnly; focus then goes to Export as the action still open.
                    var grace = subscription != null && subscription.ReadOnly ? " The database is read-only." : string.Empty;
                    LabelStatus.Text = "The hosted subscription is not paid, so Restore is hidden. You can still download a final export." + grace;
                    ActiveControl = ButtonExport;
                    return;
                }

                // The backup list is requested only on the paid path, after the subscription
                // checks above.
                var backups = await HostedServiceClient.ListBackupsAsync(secret.ApiKey);
                foreach (var backup in backups)
                {
                    // Times arrive in UTC and are shown in this PC's local time as yyyy-MM-dd
                    // HH:mm.
                    var when = backup.TakenAtUtc.ToLocalTime();
                    var item = new ListViewItem(when.ToString("yyyy-MM-dd HH:mm"));
                    item.SubItems.Add(FormatSize(backup.SizeBytes));
                    item.Tag = backup.Id;
                    ListBackups.Items.Add(item);
                }

                // 0 gives the overnight note, 1 gives "1 nightly backup." and 3 gives "3 nightly
                // backups.".
                LabelStatus.Text = backups.Count == 0
                    ? "No nightly backup is listed yet. The first one is taken overnight."
                    : backups.Count + " nightly backup" + (backups.Count == 1 ? string.Empty : "s") + ".";
                ActiveControl = ListBackups;
            }
            catch (Exception)
            {
                // Either service call can end here; the list and buttons keep whatever was set
                // before the failure.
                LabelStatus.Text = "LorleVel™ could not read the hosted backups.";
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        // The list, Restore, and Download are switched off whenever LorleVel™ is not the copy in
        // use - a screenshot session, or this PC's own database - and the tool tips say why.
        private void ShowHostingOff(string reason)
        {
            // Refresh and both move buttons are left as they are, and the tool tips switch to the
            // off-state keys that say why.
            ListBackups.Visible = false;
            ButtonRestore.Enabled = false;
            ButtonExport.Enabled = false;
            LabelStatus.Text = reason;
            LorleVelToolTips.Set(ButtonRestore, "HostedBackups_RestoreOff_ToolTip", true);
            LorleVelToolTips.Set(ButtonExport, "HostedBackups_ExportOff_ToolTip", true);
        }

        private void SetBusy(bool busy)
        {
            // Busy disables every action button, but clearing it re-enables only Refresh, the two
            // moves and Close, because Restore and Export depend on the subscription and are set
            // by RefreshAsync or ShowHostingOff.
            ButtonRefresh.Enabled = !busy;
            ButtonMoveHosted.Enabled = !busy;
            ButtonMoveLocal.Enabled = !busy;
            ButtonClose.Enabled = !busy;
            if (busy)
            {
                ButtonRestore.Enabled = false;
                ButtonExport.Enabled = false;
            }
        }

        /// <summary>
        /// One decimal in binary units: 512 gives "512 bytes", 1536 gives "1.5 KB", 5242880 gives
        /// "5.0 MB"; anything under 1024, negatives included, takes the first branch, and the
        /// decimal mark follows the current culture.
        /// </summary>
        private static string FormatSize(long bytes)
        {
            if (bytes < 1024)
            {
                return bytes + " bytes";
            }

            if (bytes < 1024L * 1024)
            {
                return (bytes / 1024.0).ToString("0.0") + " KB";
            }

            return (bytes / (1024.0 * 1024.0)).ToString("0.0") + " MB";
        }

        /// <summary>
        /// The container is disposed only on an explicit dispose; the base form then disposes its
        /// own controls.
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
        /// Lays out a fixed 960×820 dialog: header at 0–88, the card from 100 to 720 and the bottom
        /// bar from 740 to 820, with layout suspended while controls are added and resumed once at
        /// the end; AutoScaleMode.Dpi against a 96-DPI base scales it on higher-DPI screens.
        /// </summary>
        private void InitializeComponent()
        {
            HeaderBar = new RockHeaderBar();
            LabelHeader = new Label();
            CardBackups = new RockCardPanel();
            ListBackups = new ListView();
            ColumnDate = new ColumnHeader();
            ColumnSize = new ColumnHeader();
            LabelStatus = new Label();
            ButtonRefresh = new RockPillButton();
            ButtonRestore = new RockPillButton();
            ButtonExport = new RockPillButton();
            ButtonMoveHosted = new RockPillButton();
            LabelExplainHosted = new Label();
            ButtonMoveLocal = new RockPillButton();
            LabelExplainLocal = new Label();
            BottomBar = new RockBottomBar();
            ButtonClose = new RockPillButton();
            HeaderBar.SuspendLayout();
            CardBackups.SuspendLayout();
            BottomBar.SuspendLayout();
            SuspendLayout();
            //
            // HeaderBar
            //
            HeaderBar.BackColor = Color.FromArgb(15, 37, 71);
            HeaderBar.Controls.Add(LabelHeader);
            HeaderBar.ForeColor = Color.White;
            HeaderBar.Location = new Point(0, 0);
            HeaderBar.Name = "HeaderBar";
            HeaderBar.Size = new Size(960, 88);
            //
            // LabelHeader
            //
            LabelHeader.AutoSize = false;
            LabelHeader.Font = new Font("Segoe UI Semibold", 22F, FontStyle.Bold);
            LabelHeader.ForeColor = Color.White;
            LabelHeader.Location = new Point(24, 22);
            LabelHeader.Name = "LabelHeader";
            LabelHeader.Size = new Size(912, 44);
            LabelHeader.Text = Strings.HostedBackups_Form_Text;
            //
            // CardBackups
            //
            CardBackups.BackColor = Color.FromArgb(243, 247, 254);
            CardBackups.Controls.Add(ListBackups);
            CardBackups.Controls.Add(LabelStatus);
            CardBackups.Controls.Add(ButtonRefresh);
            CardBackups.Controls.Add(ButtonRestore);
            CardBackups.Controls.Add(ButtonExport);
            CardBackups.Controls.Add(ButtonMoveHosted);
            CardBackups.Controls.Add(LabelExplainHosted);
            CardBackups.Controls.Add(ButtonMoveLocal);
            CardBackups.Controls.Add(LabelExplainLocal);
            CardBackups.Location = new Point(16, 100);
            CardBackups.Name = "CardBackups";
            CardBackups.Size = new Size(928, 620);
            CardBackups.Title = Strings.HostedBackups_CardBackups_Title;
            //
            // ListBackups
            //
            ListBackups.Columns.AddRange(new ColumnHeader[] { ColumnDate, ColumnSize });
            ListBackups.Font = new Font("Segoe UI", 12F);
            ListBackups.FullRowSelect = true;
            ListBackups.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            ListBackups.Location = new Point(16, 52);
            ListBackups.MultiSelect = false;
            ListBackups.Name = "ListBackups";
            ListBackups.Size = new Size(896, 168);
            ListBackups.View = View.Details;
            //
            // ColumnDate
            //
            ColumnDate.Text = Strings.HostedBackups_ColumnDate_Text;
            ColumnDate.Width = 420;
            //
            // ColumnSize
            //
            ColumnSize.Text = Strings.HostedBackups_ColumnSize_Text;
            ColumnSize.Width = 200;
            //
            // LabelStatus
            //
            LabelStatus.Font = new Font("Segoe UI", 12F);
            LabelStatus.Location = new Point(16, 232);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new Size(896, 64);
            LabelStatus.Text = Strings.HostedBackups_LabelStatus_Text;
            //
            // ButtonRefresh
            //
            ButtonRefresh.AutoSize = false;
            ButtonRefresh.CenterText = true;
            ButtonRefresh.Font = new Font("Segoe UI Semibold", 12F);
            ButtonRefresh.IsLight = true;
            ButtonRefresh.Location = new Point(16, 308);
            ButtonRefresh.Name = "ButtonRefresh";
            ButtonRefresh.Size = new Size(200, 40);
            ButtonRefresh.Text = Strings.HostedBackups_ButtonRefresh_Text;
            ButtonRefresh.Click += ButtonRefresh_Click;
            //
            // ButtonRestore
            //
            ButtonRestore.AutoSize = false;
            ButtonRestore.CenterText = true;
            ButtonRestore.Font = new Font("Segoe UI Semibold", 12F);
            ButtonRestore.IsPrimary = true;
            ButtonRestore.Location = new Point(228, 308);
            ButtonRestore.Name = "ButtonRestore";
            ButtonRestore.Size = new Size(200, 40);
            ButtonRestore.Text = Strings.HostedBackups_ButtonRestore_Text;
            ButtonRestore.Click += ButtonRestore_Click;
            //
            // ButtonExport
            //
            ButtonExport.AutoSize = false;
            ButtonExport.CenterText = true;
            ButtonExport.Font = new Font("Segoe UI Semibold", 12F);
            ButtonExport.IsLight = true;
            ButtonExport.Location = new Point(440, 308);
            ButtonExport.Name = "ButtonExport";
            ButtonExport.Size = new Size(280, 40);
            ButtonExport.Text = Strings.HostedBackups_ButtonExport_Text;
            ButtonExport.Click += ButtonExport_Click;
            //
            // ButtonMoveHosted
            //
            ButtonMoveHosted.AutoSize = false;
            ButtonMoveHosted.CenterText = true;
            ButtonMoveHosted.Font = new Font("Segoe UI Semibold", 12F);
            ButtonMoveHosted.IsLight = true;
            //
            // LabelExplainHosted
            //
            LabelExplainHosted.Font = new Font("Segoe UI", 11F);
            LabelExplainHosted.Location = new Point(16, 364);
            LabelExplainHosted.Name = "LabelExplainHosted";
            LabelExplainHosted.Size = new Size(896, 36);
            LabelExplainHosted.Text = Strings.HostedBackups_ExplainMoveHosted;
            ButtonMoveHosted.Location = new Point(16, 408);
            ButtonMoveHosted.Name = "ButtonMoveHosted";
            ButtonMoveHosted.Size = new Size(896, 40);
            ButtonMoveHosted.Text = Strings.HostedBackups_ButtonMoveHosted_Text;
            ButtonMoveHosted.Click += ButtonMoveHosted_Click;
            //
            // ButtonMoveLocal
            //
            ButtonMoveLocal.AutoSize = false;
            ButtonMoveLocal.CenterText = true;
            ButtonMoveLocal.Font = new Font("Segoe UI Semibold", 12F);
            ButtonMoveLocal.IsLight = true;
            //
            // LabelExplainLocal
            //
            LabelExplainLocal.Font = new Font("Segoe UI", 11F);
            LabelExplainLocal.Location = new Point(16, 460);
            LabelExplainLocal.Name = "LabelExplainLocal";
            LabelExplainLocal.Size = new Size(896, 36);
            LabelExplainLocal.Text = Strings.HostedBackups_ExplainMoveLocal;
            ButtonMoveLocal.Location = new Point(16, 504);
            ButtonMoveLocal.Name = "ButtonMoveLocal";
            ButtonMoveLocal.Size = new Size(896, 40);
            ButtonMoveLocal.Text = Strings.HostedBackups_ButtonMoveLocal_Text;
            ButtonMoveLocal.Click += ButtonMoveLocal_Click;
            //
            // BottomBar
            //
            BottomBar.BackColor = Color.FromArgb(15, 37, 71);
            BottomBar.Controls.Add(ButtonClose);
            BottomBar.Location = new Point(0, 740);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new Size(960, 80);
            //
            // ButtonClose
            //
            ButtonClose.AutoSize = false;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 14F);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(788, 16);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.HostedBackups_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormHostedBackups
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(233, 239, 248);
            CancelButton = ButtonClose;
            ClientSize = new Size(960, 820);
            Controls.Add(HeaderBar);
            Controls.Add(CardBackups);
            Controls.Add(BottomBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormHostedBackups";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.HostedBackups_Form_Text;
            Shown += FormHostedBackups_Shown;
            HeaderBar.ResumeLayout(false);
            CardBackups.ResumeLayout(false);
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
