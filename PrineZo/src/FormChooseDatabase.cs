/*
 * Lets the user choose where the church database lives: install it on this PC, reuse a copy
 * already here, type their own server, sign up for the hosted service, or load a saved settings
 * file. Each path checks `_pictureOnly` and `_busy`, calls `SetBusy` to disable the buttons, and
 * runs slow work through `Task.Run` or an awaited helper. It closes with `DialogResult.OK` only
 * after `LocalDatabaseStartup.CanOpenActive()` confirms the new database opens. `AcceptSwitch`
 * gates the install, saved-login, own-server and hosted sign-up paths, and on a no it restores the
 * placement read in the constructor. `LabelStatus` carries every outcome that leaves the form
 * open, and the `finally` blocks reset the busy state only when the form is still alive and not
 * closing with OK.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormChooseDatabase : Form
    {
        /// <summary>
        /// Set while one long operation runs. Every action except the two own-server button
        /// handlers checks it on entry, and `TestOwnServerAsync` checks it for them. Callers that
        /// chain into another guarded method must clear it first, or the second method returns at
        /// once.
        /// </summary>
        private bool _busy;
        /// <summary>True when this choice page was only opened to take a help picture.</summary>
        private bool _pictureOnly;
        // The placement named in the settings when this choice page opened. Kept so decline puts it back.
        private readonly string _placementAtOpen;

        /// <summary>
        /// `InitializeComponent` must run first because `AddLoadSettingsFileButton` adds its button
        /// to `CardChoice`. The three Attach/Apply calls then run with that extra button already in
        /// the control tree.
        /// </summary>
        public FormChooseDatabase()
        {
            InitializeComponent();
            AddLoadSettingsFileButton();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            FieldHelpButtons.Attach(this);
            // Read once here and kept unchanged, so `AcceptSwitch` can put this exact value back
            // whenever a switch is declined later.
            _placementAtOpen = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
            // Setup already chose Hosted: point at the button that finishes sign-up.
            if (LocalDatabaseChoice.IsHostedChoice(_placementAtOpen))
            {
                // Replaces the designer's default status text only in this case. The user still
                // has to press the hosted button; nothing starts automatically.
                LabelStatus.Text = "Hosted by LorleVel™ was chosen during setup. Press Hosted by LorleVel™ to finish sign-up.";
            }
        }

        /// <summary>Shows the first-run database choice over the translucent sample screen so the help can explain it.</summary>
        public static void ShowSample(Form owner)
        {
            // A real instance is built so the picture matches the live form.
            var sample = new FormChooseDatabase();
            // Set before showing so every click handler except Help ignores presses on the sample.
            sample._pictureOnly = true;
            ScreenshotSampleWindow.Show(sample, owner);
        }

        /// <summary>Looks for a database already on this PC, then uses it or installs one.</summary>
        private async void ButtonInstall_Click(object sender, EventArgs e)
        {
            // Ignored in the sample window and while another operation runs.
            if (_pictureOnly || _busy) return;
            // Marks Install as the chosen button and brings the intro text back in front of the
            // own-server fields.
            HighlightChoice(ButtonInstall);
            ShowIntro();

            // Look for a copy already on this PC before starting an install.
            _busy = true;
            // Disables the choice buttons during the check; the `_busy` flag alone would leave
            // them looking pressable.
            SetBusy(true);
            LabelStatus.Text = "Checking for a database already on this PC.";
            // `Refresh` paints the new text immediately, before the await below hands control
            // back.
            LabelStatus.Refresh();
            // Defaults used if the check throws: no secret, no service, and the failure flag set.
            bool checkFailed = false;
            LocalDatabaseSecret? saved = null;
            bool servicePresent = false;
            try
            {
                // Re-reads the settings so that `SecretPath` reflects their current values.
                LocalDatabaseSettings.Refresh();
                // Reads the saved secret off the UI thread.
                saved = await Task.Run(() => LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath));
                // The service check runs only when no secret was saved. With a secret,
                // `servicePresent` stays false, so the next call gets (true, false).
                if (saved is null) servicePresent = await Task.Run(LocalDatabaseStartup.HasLocalDatabaseService);
            }
            catch (Exception ex)
            {
                // The error is logged and the method stops below without installing anything.
                SimpleFileLogger.LogError("Could not check for a database already on this PC.", ex);
                checkFailed = true;
            }
            // The form was closed while the check ran: back out quietly.
            if (IsDisposed) return;
            // Cleared before the dialogs and the chained calls, because `UseSavedLocalLoginAsync`
            // and `InstallOnThisPcAsync` both return at once if `_busy` is still set.
            _busy = false;
            SetBusy(false);
            if (checkFailed)
            {
                // A failed check never falls through to an install.
                LabelStatus.Text = "LorleVel™ could not check whether a database is already on this PC. Nothing was installed.";
                return;
            }
            // Whether a copy counts as already here is decided from the two flags alone; when it
            // does not, the code skips straight to the install at the end.
            if (ExistingLocalDatabaseUse.IsAlreadyOnThisPc(saved is not null, servicePresent))
            {
                // A copy is already here: let the user say whether to use it.
                string answer = OwnedDialog.ShowChoice(
                    this,
                    "LorleVel™ found a database already on this PC. Use it?",
                    "This PC",
                    "Use this database",
                    "Cancel");
                // The user's button text and both flags together choose the next step.
                switch (ExistingLocalDatabaseUse.AfterThisPcClick(saved is not null, servicePresent, answer))
                {
                    // The user declined to use the copy; nothing is changed.
                    case ExistingLocalDatabaseUse.ThisPcStep.LeaveUnchanged:
                        LabelStatus.Text = "The database already on this PC was left unchanged.";
                        return;
                    case ExistingLocalDatabaseUse.ThisPcStep.ReportMissingLogin:
                        // The service is here but no sign-in was saved with it: ask for the fields.
                        LabelStatus.Text = "LorleVel™ found a database on this PC, but the saved sign-in is missing. Use Church's own server to type the server, database, user, and password.";
                        // The service exists without a saved sign-in, so the own-server fields
                        // open with this PC's address filled in.
                        ShowOwnServer(prefillLocalhost: true);
                        return;
                    case ExistingLocalDatabaseUse.ThisPcStep.OpenSavedLogin:
                        // Try the saved login before changing placement.
                        await UseSavedLocalLoginAsync(saved);
                        // `saved` is passed on so the login is tested before any placement is
                        // written.
                        return;
                    // Any step not listed above is handled like LeaveUnchanged.
                    default:
                        LabelStatus.Text = "The database already on this PC was left unchanged.";
                        return;
                }
            }
            // Reached only when no existing copy was found.
            await InstallOnThisPcAsync();
        }

        /// <summary>The service is already on this PC. Open LorleVel using the login saved with it.</summary>
        private async Task UseSavedLocalLoginAsync(LocalDatabaseSecret? saved)
        {
            // Same re-entry guard as the other long operations.
            if (_busy) return;
            // A null secret and an empty connection string take the same missing-login path below.
            string connection = saved?.ToConnectionString() ?? "";
            if (connection.Length == 0)
            {
                LabelStatus.Text = "LorleVel™ found a database on this PC, but the saved sign-in is missing. Use Church's own server to type the server, database, user, and password.";
                ShowOwnServer(prefillLocalhost: true);
                return;
            }
            // `_busy` is set only after the empty-string check, so that early return leaves
            // nothing to reset.
            _busy = true;
            SetBusy(true);
            LabelStatus.Text = "Testing…";
            LabelStatus.Refresh();
            try
            {
                // The probe runs off the UI thread; a non-null result is shown as the failure
                // text.
                string? reason = await Task.Run(() => DatabaseConnectionProbe.TryOpen(connection));
                if (reason is not null)
                {
                    // Do not change the place before the login works.
                    LabelStatus.Text = reason;
                    ShowOwnServer(prefillLocalhost: true);
                    return;
                }
                // A declined switch returns here. `AcceptSwitch` has already restored the
                // placement, and the `finally` clears busy.
                if (!AcceptSwitch(Strings.ChooseDatabase_ButtonInstall_Text)) return;
                // A failed write shows a warning and returns before any connection state is
                // touched.
                if (!LocalDatabaseSettings.WritePlacement("Local"))
                {
                    OwnedDialog.ShowMessage(this, "LorleVel™ could not save this on this PC. Nothing was changed.", "This PC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The built-in-church mark is set only when the active tenant id is 1.
                if (ChurchTenantService.Instance.ActiveTenantId == 1)
                {
                    LocalDatabaseSettings.MarkBuiltInChurchUsesLocal();
                }
            // Drops the shared connection and re-reads settings so `CanOpenActive` tests the
            // placement just written, not a connection opened earlier.
            PrineZoDatabase.ReleaseSharedConnection();
            LocalDatabaseSettings.Refresh();
            // Only a database that really opens lets the form close with OK.
            if (LocalDatabaseStartup.CanOpenActive())
            {
                // Records the working connection before the form closes.
                LocalDatabaseStartup.NoteOpenedConnection();
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            // The placement stays written as Local, and the fields open so the user can type a
            // working sign-in.
            LabelStatus.Text = "LorleVel™ opened the saved database, but startup still cannot use it. Type the server, database, user, and password under Church's own server.";
            ShowOwnServer(prefillLocalhost: true);
            }
            finally
            {
                // A closed form has nothing left to reset.
                if (!IsDisposed && DialogResult != DialogResult.OK)
                {
                    // Skipped when the form closed with OK; once closed, there are no enabled
                    // buttons left to restore.
                    _busy = false;
                    SetBusy(false);
                }
            }
        }

        /// <summary>Runs the elevated helper that installs the database on this PC, then opens it if it can.</summary>
        private async Task InstallOnThisPcAsync()
        {
            // Returns without doing anything if another operation is still marked busy.
            if (_busy) return;
            _busy = true;
            SetBusy(true);
            LabelStatus.Text = "Windows will ask for permission once. LorleVel™ will then download and install the database. This can take a few minutes.";
            // The message for exit code 4 is prepared up front and reused in the catch, so a
            // thrown launch still leaves readable status text.
            int helperResult = 4;
            string message = LocalDatabaseChoice.MessageForExitCode(helperResult);
            try
            {
                // The elevated helper runs off the UI thread, and its exit code and text replace
                // the defaults.
                var outcome = await Task.Run(LocalDatabaseStartup.LaunchElevatedHelper);
                helperResult = outcome.ExitCode;
                message = outcome.StatusText;
            }
            catch (Exception)
            {
                helperResult = 4;
                message = LocalDatabaseChoice.MessageForExitCode(helperResult);
            }
            // Settings are re-read after the helper so the checks below use current values.
            LocalDatabaseSettings.Refresh();
            // Busy is cleared before the confirm dialog, so a decline at the next check needs no
            // extra reset.
            _busy = false;
            SetBusy(false);
            // Only close once the installed database really opens.
            if (helperResult == 0)
            {
                if (!AcceptSwitch(Strings.ChooseDatabase_ButtonInstall_Text)) return;
                LocalDatabaseSettings.MarkBuiltInChurchUsesLocal();
                // If the database still will not open, the mark set just above is cleared. Control
                // then falls through to the own-server check and the helper's message, as for a
                // failed exit code.
                if (LocalDatabaseStartup.CanOpenActive())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                // The installed database still does not open: undo the mark.
                LocalDatabaseSettings.ClearBuiltInChurchUsesLocal();
            }
            // Offer the own-server fields when the helper's result calls for them.
            if (LocalDatabaseChoice.ShouldAskForExistingServer(helperResult))
            {
                // Whether the fields open depends only on the exit code; the same code can still
                // show its message without opening them.
                ShowOwnServer(prefillLocalhost: true);
            }
            // Set last, so the helper's text remains the visible status whether or not the fields
            // were opened.
            LabelStatus.Text = message;
        }

        /// <summary>Shows the fields for the church's own server.</summary>
        private void ButtonServer_Click(object sender, EventArgs e)
        {
            // No `HighlightChoice` call is needed here because `ShowOwnServer` makes the server
            // button primary itself.
            if (_pictureOnly || _busy) return;
            // With no prefill, focus goes to the server box and any text already typed is kept.
            ShowOwnServer(prefillLocalhost: false);
        }

        /// <summary>Free until pressed. Shows the hosted-service page — never automatic.</summary>
        private async void ButtonHosted_Click(object sender, EventArgs e)
        {
            // Unlike Install, this path starts no background work before showing its dialogs.
            if (_pictureOnly || _busy) return;
            HighlightChoice(ButtonHosted);
            ShowIntro();
            // When a copy here could be moved, ask first what to do with it.
            if (OfferHostedMove)
            {
                // The keep-or-move dialog is disposed when this block ends, on every branch.
                using (var choice = new FormHostedKeepChoice())
                {
                    // Closing the dialog without OK counts as Cancel. Only the declined text is
                    // set here; this branch does not call `RestorePlacement`.
                    if (OwnedDialog.ShowDialogInFront(this, choice) != DialogResult.OK
                        || choice.Choice == FormHostedKeepChoice.ChoiceKind.Cancel)
                    {
                        LabelStatus.Text = Strings.DatabaseSwitch_Declined;
                        return;
                    }
                    // The move path skips `AcceptSwitch` and sign-up; `RunHostedMoveAsync` decides
                    // whether the form closes.
                    if (choice.Choice == FormHostedKeepChoice.ChoiceKind.Move)
                    {
                        await RunHostedMoveAsync();
                        return;
                    }
                }
            }
            // Any other keep choice, or `OfferHostedMove` being false, reaches the confirm step
            // and then sign-up.
            if (!AcceptSwitch(Strings.ChooseDatabase_ButtonHosted_Text)) return;
            using (var signup = new FormHostedSignup())
            {
                // A sign-up dialog returning OK is not enough; the active database must also open.
                if (OwnedDialog.ShowDialogInFront(this, signup) == DialogResult.OK && LocalDatabaseStartup.CanOpenActive())
                {
                    LocalDatabaseStartup.NoteOpenedConnection();
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                // The form stays open so the user can press the hosted button again.
                LabelStatus.Text = "Hosted by LorleVel™ is not open yet. Finish sign-up, then press Test Connection on that screen.";
            }
        }

        /// <summary>
        /// Explicit close with Cancel; no settings are touched.
        /// </summary>
        private void ButtonExit_Click(object sender, EventArgs e)
        {
            // Exit is ignored while an operation runs, so the form cannot close in the middle of a
            // task.
            if (_pictureOnly || _busy) return;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Only the sample mode is checked here; `TestOwnServerAsync` applies the busy guard.
        /// </summary>
        private async void ButtonTestConnection_Click(object sender, EventArgs e)
        {
            if (_pictureOnly) return;
            // Test only; nothing is saved or switched.
            await TestOwnServerAsync(saveOnSuccess: false);
        }

        /// <summary>
        /// The same test as above, but a success goes on to save and switch.
        /// </summary>
        private async void ButtonUseServer_Click(object sender, EventArgs e)
        {
            if (_pictureOnly) return;
            await TestOwnServerAsync(saveOnSuccess: true);
        }

        /// <summary>Tests the typed connection and, on request, saves it.</summary>
        private async Task TestOwnServerAsync(bool saveOnSuccess)
        {
            // Re-entry guard shared by both own-server buttons.
            if (_busy) return;
            _busy = true;
            SetBusy(true);
            LabelStatus.Text = "Testing…";
            LabelStatus.Refresh();
            try
            {
                // The text boxes are read on the UI thread, before `Task.Run`, because the worker
                // thread must not touch controls.
                OwnServerSecret secret = ReadOwnServer();
                string? failure = await Task.Run(() => DatabaseConnectionProbe.TryOpen(secret.ToConnectionString()));
                // Any failure text from the probe becomes the status, and nothing is saved.
                if (failure is not null) { LabelStatus.Text = failure; return; }
                // Test Connection ends here on success.
                if (!saveOnSuccess)
                {
                    LabelStatus.Text = "The connection worked.";
                    return;
                }
                // Confirm comes after a successful test, so a server that does not connect never
                // prompts.
                if (!AcceptSwitch(Strings.ChooseDatabase_ButtonServer_Text)) return;
                // A failed save changes nothing and leaves the form open.
                if (!OwnServerSettings.TrySaveChoice(secret))
                {
                    OwnedDialog.ShowMessage(this, "LorleVel™ could not save this on this PC. Nothing was changed.", "Church's own server", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Drop the shared connection so the next open uses the saved server.
                PrineZoDatabase.ReleaseSharedConnection();
                // The save succeeded but the database still does not open, so the form stays open
                // with the hint below.
                if (LocalDatabaseStartup.CanOpenActive())
                {
                    LocalDatabaseStartup.NoteOpenedConnection();
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                LabelStatus.Text = "LorleVel™ still cannot open the database. Check the server, port, database, user, and password.";
            }
            finally
            {
                // A closed form has nothing left to reset.
                if (!IsDisposed && DialogResult != DialogResult.OK)
                {
                    // Re-enables the buttons when the form is still open and did not close with
                    // OK.
                    _busy = false;
                    SetBusy(false);
                }
            }
        }

        /// <summary>General help for the choice itself.</summary>
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Checks only `_busy`, so help still opens in the sample window. The help body reuses
            // the intro text shown in `LabelBody`.
            if (_busy) return;
            FormGeneralHelp.Show(
                this,
                Strings.ChooseDatabase_HelpTitle,
                Strings.ChooseDatabase_LabelBody_Text,
                "Where LorleVel™ keeps the database");
        }

        /// <summary>
        /// `LabelBody` (24,56, 1160×280) and `PanelOwnServer` (16,52, 1176×300) overlap inside
        /// `CardChoice`. Visibility and z-order are both set so only one shows and sits on top.
        /// </summary>
        private void ShowIntro()
        {
            PanelOwnServer.Visible = false;
            PanelOwnServer.SendToBack();
            LabelBody.Visible = true;
            LabelBody.BringToFront();
        }

        /// <summary>Primary on the pressed choice; the others revert to Light. Exactly one is primary at once.</summary>
        private void HighlightChoice(RockPillButton selected)
        {
            // Example: passing `ButtonHosted` sets Install false, Server false, Hosted true.
            ButtonInstall.IsPrimary = ReferenceEquals(selected, ButtonInstall);
            ButtonServer.IsPrimary = ReferenceEquals(selected, ButtonServer);
            ButtonHosted.IsPrimary = ReferenceEquals(selected, ButtonHosted);
        }

        /// <summary>
        /// Every call makes the server button primary and swaps the intro text for the fields.
        /// </summary>
        private void ShowOwnServer(bool prefillLocalhost)
        {
            HighlightChoice(ButtonServer);
            LabelBody.Visible = false;
            PanelOwnServer.Visible = true;
            PanelOwnServer.BringToFront();
            // Prefill happens only when the server box is blank after trimming, so text the user
            // typed is never overwritten.
            if (prefillLocalhost && TextBoxOwnServer.Text.Trim().Length == 0)
            {
                // Nothing typed yet: suggest the service on this PC.
                TextBoxOwnServer.Text = "127.0.0.1";
                TextBoxOwnPort.Text = "3306";
                // Focus skips past the filled server and port boxes to the user box.
                ActiveControl = TextBoxOwnUser;
            }
            else
            {
                // With no prefill, focus starts at the server box.
                ActiveControl = TextBoxOwnServer;
            }
        }

        /// <summary>
        /// Builds the secret from the boxes, falling back to port 3306 when the port text is
        /// unusable.
        /// </summary>
        private OwnServerSecret ReadOwnServer()
        {
            int port = 3306;
            // A failed parse sets `port` to 0. For example, "abc" gives 0 and then 3306 on the
            // next line, "70000" also becomes 3306, and "3307" is kept.
            int.TryParse(TextBoxOwnPort.Text.Trim(), out port);
            if (port <= 0 || port > 65535) port = 3306;
            // The password is taken as typed, while every other field is trimmed.
            return new OwnServerSecret
            {
                // Saved for the church being served.
                TenantId = ChurchTenantService.Instance.ActiveTenantId,
                Server = TextBoxOwnServer.Text.Trim(),
                Port = port,
                Database = TextBoxOwnDatabase.Text.Trim(),
                User = TextBoxOwnUser.Text.Trim(),
                Password = TextBoxOwnPassword.Text,
            };
        }

        /// <summary>Asks for confirmation when ConfirmBeforeSwitch is set; a no puts back the placement found at open.</summary>
        private bool AcceptSwitch(string destination)
        {
            // Returns true without asking when `ConfirmBeforeSwitch` is off; otherwise the user's
            // answer in the confirm dialog decides.
            if (!ConfirmBeforeSwitch || DatabaseSwitchConfirm.Allow(this, destination)) return true;
            // A no writes back the placement read when the form opened, then shows the declined
            // text.
            HostedDatabaseMove.RestorePlacement(_placementAtOpen);
            LabelStatus.Text = Strings.DatabaseSwitch_Declined;
            return false;
        }

        /// <summary>Moves the data here to the hosted database, reporting progress on this page.</summary>
        private async Task RunHostedMoveAsync()
        {
            // Re-entry guard; the busy state is reset in the `finally` below.
            if (_busy) return;
            _busy = true;
            SetBusy(true);
            // The `Progress` is created on the UI thread, so its callback runs there and can set
            // the label directly.
            var progress = new Progress<string>(text =>
            {
                // Progress reports arriving after the form closed are dropped.
                if (IsDisposed) return;
                LabelStatus.Text = text;
                LabelStatus.Refresh();
            });
            try
            {
                var result = await HostedDatabaseMove.RunAsync(this, progress);
                // The form may have closed while the move was awaited.
                if (IsDisposed) return;
                LabelStatus.Text = result.Message;
                var icon = result.Kind == HostedDatabaseMove.Outcome.Failed
                    ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
                // Declined shows its message only in the status label; Failed gets a warning box
                // and other outcomes an information box.
                if (result.Kind != HostedDatabaseMove.Outcome.Declined)
                {
                    OwnedDialog.ShowMessage(this, result.Message, Strings.HostedKeep_Form_Text, MessageBoxButtons.OK, icon);
                }
                // Only a Switched result whose database opens closes the form; any other result
                // leaves it open with the message shown.
                if (result.Kind == HostedDatabaseMove.Outcome.Switched && LocalDatabaseStartup.CanOpenActive())
                {
                    LocalDatabaseStartup.NoteOpenedConnection();
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            finally
            {
                // Same reset rule as the other operations: only for a live form that is not
                // closing with OK.
                if (!IsDisposed && DialogResult != DialogResult.OK)
                {
                    _busy = false;
                    SetBusy(false);
                }
            }
        }

        /// <summary>Load Settings File button, added in code and shown only when no switch confirmation is asked.</summary>
        private readonly RockPillButton ButtonLoadSettingsFile = new();

        /// <summary>
        /// Placed at (24,404) with height 52, so it sits between `LabelBody`, which ends at y 336,
        /// and `LabelStatus`, which starts at y 468.
        /// </summary>
        private void AddLoadSettingsFileButton()
        {
            ButtonLoadSettingsFile.Name = "ButtonLoadSettingsFile";
            ButtonLoadSettingsFile.AutoSize = false;
            ButtonLoadSettingsFile.CenterText = true;
            ButtonLoadSettingsFile.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonLoadSettingsFile.IsLight = true;
            ButtonLoadSettingsFile.Location = new System.Drawing.Point(24, 404);
            ButtonLoadSettingsFile.Size = new System.Drawing.Size(420, 52);
            ButtonLoadSettingsFile.TabIndex = 5;
            ButtonLoadSettingsFile.Text = Strings.Get("ChooseDatabase_ButtonLoadSettingsFile_Text");
            ButtonLoadSettingsFile.Click += ButtonLoadSettingsFile_Click;
            // Added to `CardChoice`, so it shares the card with the intro text and status label.
            CardChoice.Controls.Add(ButtonLoadSettingsFile);
            LorleVelToolTips.Set(ButtonLoadSettingsFile, "ChooseDatabase_ButtonLoadSettingsFile_ToolTip", centerTooltip: false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set here rather than in the constructor because a caller can only assign
            // `ConfirmBeforeSwitch` after construction, and at construction the property is still
            // false.
            ButtonLoadSettingsFile.Visible = !ConfirmBeforeSwitch;
        }

        private void ButtonLoadSettingsFile_Click(object? sender, EventArgs e)
        {
            // Same guard as the other choices; a cancelled file dialog returns before any state
            // changes.
            if (_pictureOnly || _busy) return;
            string title = Strings.Get("PreSignInLoad_Title");
            string path;
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*";
                dialog.Title = title;
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                path = dialog.FileName;
            }
            string content;
            // A read failure is logged with the path and shown as a warning, and nothing is
            // imported.
            try { content = System.IO.File.ReadAllText(path); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Load Settings File: could not read " + path + " before sign-in.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("PreSignInLoad_CouldNotRead"), title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The first open has no password; only a NeedsPassword result prompts and reopens with
            // the entered text.
            SettingsFileOpen opened = SettingsFile.Open(content, null);
            if (opened.Kind == SettingsFileKind.NeedsPassword)
            {
                // Ask for the file password here.
                if (!SettingsFilePasswordPrompt.TryAsk(this, confirm: false, out string entered)) return;
                opened = SettingsFile.Open(content, entered);
            }
            // A wrong password is logged and reported, and nothing is imported.
            if (opened.Kind == SettingsFileKind.Rejected)
            {
                SimpleFileLogger.LogWarning("Load Settings File: the file password did not match for " + path
                    + " before sign-in. Nothing was imported.", null);
                OwnedDialog.ShowMessage(this, Strings.SettingsFile_PasswordRejected, title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Invalid files and files that cannot be applied are both rejected here, and the kind
            // is written to the log.
            if (opened.Kind == SettingsFileKind.Invalid || !opened.CanApply)
            {
                SimpleFileLogger.LogWarning("Load Settings File: " + path
                    + " is not a LorleVel settings file or is damaged (" + opened.Kind + "). Nothing was imported.", null);
                OwnedDialog.ShowMessage(this, Strings.SettingsFile_Invalid, title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Legacy plaintext files get a warning but still continue to the import.
            if (opened.Kind == SettingsFileKind.LegacyPlaintext)
            {
                OwnedDialog.ShowMessage(this, Strings.SettingsFile_LegacyWarning,
                    title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Busy is set only after every dialog above. The import below runs synchronously on
            // the UI thread, so the wait cursor and `Refresh` show the status before it blocks.
            _busy = true;
            SetBusy(true);
            UseWaitCursor = true;
            LabelStatus.Text = Strings.Get("PreSignInLoad_Applying");
            LabelStatus.Refresh();
            try
            {
                PreSignInImportResult imported;
                try
                {
                    // A throwing import is logged and reported, and the `finally` re-enables the
                    // form.
                    imported = FormApplicationSettings.Instance.ImportSettingsFileBeforeSignIn(opened, path);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Load Settings File: applying " + path + " before sign-in failed.", ex);
                    LabelStatus.Text = Strings.Get("PreSignInLoad_Failed");
                    OwnedDialog.ShowMessage(this, Strings.Get("PreSignInLoad_Failed"), title,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Reopen with what the file saved before reporting.
                PrineZoDatabase.ReleaseSharedConnection();
                // Settings are re-read and the workspace is prepared for the current tenant before
                // `CanOpenActive`, so the check sees what the file just applied.
                LocalDatabaseSettings.Refresh();
                ChurchDatabaseBootstrap.PrepareWorkspace(ChurchTenantService.Instance.Current);
                bool canOpen = LocalDatabaseStartup.CanOpenActive();
                string report = imported.Report.Describe();
                // A database problem is appended after a blank line to the import report.
                if (imported.DatabaseProblem.Length > 0)
                {
                    report += Environment.NewLine + Environment.NewLine
                        + string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Strings.Get("PreSignInLoad_DatabaseProblem"), imported.DatabaseProblem);
                }
                // The report box uses a warning icon when the report is not complete, even though
                // the connection worked.
                if (canOpen)
                {
                    LocalDatabaseStartup.NoteOpenedConnection();
                    OwnedDialog.ShowMessage(this,
                        report + Environment.NewLine + Environment.NewLine + Strings.Get("PreSignInLoad_Connected"),
                        title, MessageBoxButtons.OK,
                        imported.Report.IsComplete ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // The settings stay applied but the form remains open, with the not-connected
                    // text in both the status and the box.
                    SimpleFileLogger.LogWarning("Load Settings File: " + path
                        + " was applied, but the church database still does not open on this PC.", null);
                    LabelStatus.Text = Strings.Get("PreSignInLoad_NotConnected");
                    OwnedDialog.ShowMessage(this,
                        report + Environment.NewLine + Environment.NewLine + Strings.Get("PreSignInLoad_NotConnected"),
                        title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // This `finally` also clears the wait cursor that only this handler sets.
                if (!IsDisposed && DialogResult != DialogResult.OK)
                {
                    UseWaitCursor = false;
                    _busy = false;
                    SetBusy(false);
                }
            }
        }

        /// <summary>
        /// Toggles seven buttons together. `ButtonHelp` is left enabled, but its handler ignores
        /// presses while `_busy` is set.
        /// </summary>
        private void SetBusy(bool busy)
        {
            ButtonLoadSettingsFile.Enabled = !busy;
            ButtonInstall.Enabled = !busy;
            ButtonServer.Enabled = !busy;
            ButtonHosted.Enabled = !busy;
            ButtonExit.Enabled = !busy;
            ButtonTestConnection.Enabled = !busy;
            ButtonUseServer.Enabled = !busy;
        }
    }
}
