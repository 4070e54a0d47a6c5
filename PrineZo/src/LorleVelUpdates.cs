/*
 * Checks a remote manifest for a newer version of the program, offers it on a suitable window,
 * then downloads the installer and checks its hash and its publisher before handing it to a waiter
 * process and exiting. Launch, background and manual checks all fetch through FetchManifestAsync
 * while holding the single-permit Gate, so only one fetch runs at a time. UnattendedUpdate's
 * screen rules decide whether a found update is offered on the current window, offered on the
 * sign-in window, or only noted as pending. PresentOffer shows the question, and on OK Apply runs
 * DownloadAndLaunchAsync on a pool thread behind a modal progress dialog. DownloadAndVerifyAsync
 * is the silent variant: it stages a verified installer at a given path and runs nothing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public static class LorleVelUpdates
    {
        /// <summary>
        /// Passed to UpdateInstallerHandoff.Start as Setup's command line, so Setup runs silently
        /// and neither restarts the machine nor restarts applications.
        /// </summary>
        public const string InstallerArguments = "/SILENT /NORESTART /NORESTARTAPPLICATIONS";

        /// <summary>
        /// Every version comparison in this class starts from this value, and callers log "unknown"
        /// when it comes back null.
        /// </summary>
        public static Version CurrentVersion()
        {
            return UpdateManifest.Normalize(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// The watchdog process returns before starting timers. Timers start even when the
        /// startup-check setting is off. When an offer is allowed before sign-in, the check runs
        /// synchronously on the calling thread so the offer can appear over the splash; otherwise
        /// it is left to a background task.
        /// </summary>
        public static void BeginStartupCheck()
        {
            if (PcDisplayLaunch.IsWatchdog(Environment.GetCommandLineArgs())) return;

            UnattendedUpdate.StartTimers();

            if (!StartupCheckIsOn()) return;

            if (UnattendedUpdate.MayOfferBeforeSignIn())
            {
                OfferAtLaunch();
                return;
            }

            BeginBackgroundCheck();
        }

        private static void OfferAtLaunch()
        {
            // The time logged in the finally block includes any time the user spends on the offer
            // dialog and on Apply, not just the fetch.
            var watch = Stopwatch.StartNew();
            try
            {
                // Waits at most 30 seconds for a check already in progress, then hands off to a
                // background check, which waits with no limit, so launch is not held longer.
                if (!Gate.Wait(TimeSpan.FromSeconds(30)))
                {
                    SimpleFileLogger.LogInfo("The startup update check waited on another check and will try in the background.");
                    BeginBackgroundCheck();
                    return;
                }
                UpdateManifest manifest;
                // Gate is released right after the fetch, before any dialog opens, so an offer
                // left on screen does not block other checks.
                try { manifest = FetchManifestAsync().GetAwaiter().GetResult(); }
                finally { Gate.Release(); }
                if (manifest == null) return;

                Version current = CurrentVersion();
                // At launch an up-to-date result ends silently; only a manual check shows an
                // up-to-date message.
                if (!UpdateManifest.IsNewer(current, manifest.Version)) return;

                SimpleFileLogger.LogInfo("LorleVel " + manifest.VersionText + " is available. This assembly is "
                    + (current?.ToString() ?? "unknown") + ".");

                // The update is recorded as pending before the permission re-check, so it is
                // remembered even when this path does not show it.
                UnattendedUpdate.NotePending(manifest);

                // Re-checked because the fetch can take up to 20 seconds per host, and the sign-in
                // state may have changed meanwhile.
                if (!UnattendedUpdate.MayOfferBeforeSignIn()) return;

                // Another path may have offered already, or the user may sign in now.
                if (!UnattendedUpdate.TryClaimOffer(manifest)) return;

                // Language and font are applied before the offer form is built, so its strings and
                // font follow the saved setting.
                AppLanguage.ApplySaved();
                KoreanUiFont.Install();
                // Make sure the startup splash has the user's language before we show
                // the offer over it. Otherwise the splash is still on what the OS uses.
                StartupSplash.ApplyLanguage();
                // PresentOffer closes the startup splash, so whether it was up is captured first
                // and the splash is reopened afterwards, on the failing path as well as the normal
                // one.
                bool splashWasUp = StartupSplash.IsUp;

                try
                {
                    PresentOffer(null, manifest);
                }
                catch
                {
                    if (splashWasUp) StartupSplash.OpenAgain(Environment.GetCommandLineArgs());
                    // The rethrown exception reaches the outer catch blocks, which log it.
                    throw;
                }
                if (splashWasUp) StartupSplash.OpenAgain(Environment.GetCommandLineArgs());
            }
            catch (Exception ex) when (IsOffline(ex))
            {
                // Offline failures are logged separately from other errors, and nothing is shown
                // to the user at launch.
                SimpleFileLogger.LogInfo("The update check could not reach the download host. " + ex.Message);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogInfo("The update check failed. " + ex.Message);
            }
            finally
            {
                watch.Stop();
                // Lets a slow start be read without attaching a debugger ("why is it slow").
                SimpleFileLogger.LogInfo("Update check finished (" + watch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms).");
            }
        }

        public static void BeginBackgroundCheck()
        {
            // The task is discarded because CheckAsync catches and logs its own exceptions.
            _ = Task.Run(() => CheckAsync(manual: false, owner: null));
        }

        /// <summary>Show the offer on this window, if this screen may prompt.</summary>
        public static void OfferNow(Form owner, UpdateManifest manifest)
        {
            // Differs from OfferBeforeSignIn only in the permission checked; a missing or closed
            // owner quietly skips the offer.
            if (owner == null || owner.IsDisposed || !UnattendedUpdate.MayPromptHere())
            {
                return;
            }
            PresentOffer(owner, manifest);
        }

        /// <summary>Show the offer on this window while nobody is signed in, if that is allowed.</summary>
        public static void OfferBeforeSignIn(Form owner, UpdateManifest manifest)
        {
            if (owner == null || owner.IsDisposed || !UnattendedUpdate.MayOfferBeforeSignIn())
            {
                return;
            }
            PresentOffer(owner, manifest);
        }

        public static void BeginManualCheck(Form owner)
        {
            if (owner == null || owner.IsDisposed) return;
            // Runs off the UI thread; the results (offer, up to date, offline) come back to the
            // owner through Deliver.
            _ = Task.Run(() => CheckAsync(manual: true, owner: owner));
        }

        public static bool StartupCheckIsOn()
        {
            try
            {
                return Properties.Settings.Default.CheckForUpdatesAtStartup;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogInfo("The startup update setting could not be read. " + ex.Message);
                // A settings read failure defaults to checking, so a damaged settings store does
                // not turn update checks off.
                return true;
            }
        }

        /// <summary>Where the verified installer is kept. The same name every time, so the
        /// file is written under a temporary name first and only moved here once its hash
        /// matches — a half-written download never sits where it would be run.</summary>
        public static string InstallerPath(string versionText)
        {
            return Path.Combine(Path.GetTempPath(), UpdateManifest.InstallerFileName(versionText));
        }

        private static async Task CheckAsync(bool manual, Form owner)
        {
            // Unlike OfferAtLaunch, Gate is held for the whole check, including Deliver, which on
            // the background path can poll for a window for up to five minutes.
            await Gate.WaitAsync().ConfigureAwait(false);
            var watch = Stopwatch.StartNew();
            try
            {
                var manifest = await FetchManifestAsync().ConfigureAwait(false);
                if (manifest == null) return;

                var current = CurrentVersion();
                if (!UpdateManifest.IsNewer(current, manifest.Version))
                {
                    // Only a manual check reports up to date, and only when it has an owner window
                    // to show it on.
                    if (manual && owner != null) Deliver(owner, () => ShowUpToDate(owner));
                    return;
                }

                SimpleFileLogger.LogInfo("LorleVel " + manifest.VersionText + " is available. This assembly is "
                    + (current?.ToString() ?? "unknown") + ".");

                if (manual && owner != null)
                {
                    // A manual check skips NotePending and the screen rules: the offer goes
                    // straight to the window that asked.
                    Deliver(owner, () => PresentOffer(owner, manifest));
                    return;
                }

                // Noted before the screen rules decide, so an update that is not shown here is
                // still recorded.
                UnattendedUpdate.NotePending(manifest);

                // This screen may not show the question itself.
                if (!UnattendedUpdate.MayPromptHere())
                {
                    // On a screen that may not prompt, the sign-in window is the one other place
                    // the offer can go.
                    if (UnattendedUpdate.MayOfferBeforeSignIn())
                    {
                        SimpleFileLogger.LogInfo("Update " + manifest.VersionText
                            + " will be offered on the sign-in window.");
                        UnattendedUpdate.OfferOnSignInScreen(UnattendedUpdate.FindSignInForm());
                        return;
                    }

                    // Kiosk or wall calendar: stay on the login picture. Staff and administrators see it when they sign in.
                    SimpleFileLogger.LogInfo("Update " + manifest.VersionText
                        + " was not offered on this screen (Kiosk or Wall calendar). "
                        + "Staff and administrators see Update available after they sign in.");
                    return;
                }

                // Only the caller that claims the offer posts it, so the same update is not
                // offered twice. MayPromptHere is checked again on the UI thread because the
                // screen may change before the posted action runs.
                if (UnattendedUpdate.TryClaimOffer(manifest))
                {
                    Deliver(null, () =>
                    {
                        if (UnattendedUpdate.MayPromptHere())
                        {
                            PresentOffer(null, manifest);
                        }
                    });
                }
            }
            catch (Exception ex) when (IsOffline(ex))
            {
                SimpleFileLogger.LogInfo("The update check could not reach the download host. " + ex.Message);
                // Only a manual check shows the offline message. Other errors below are logged,
                // even for a manual check, and show nothing.
                if (manual && owner != null) Deliver(owner, () => ShowOffline(owner));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogInfo("The update check failed. " + ex.Message);
            }
            finally
            {
                watch.Stop();
                SimpleFileLogger.LogInfo("Update check finished (" + watch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms).");
                // Released last, after logging, so the next waiting check starts only when this
                // one has fully finished.
                Gate.Release();
            }
        }

        /// <summary>Read latest.json from the first host that answers. The hash in the file
        /// is what proves the download, so it does not depend on which host served it.</summary>
        internal static async Task<UpdateManifest> FetchManifestAsync()
        {
            // Hosts are tried in order. Each attempt has its own 20-second limit covering both the
            // headers and the body.
            string[] candidates = new string[]
            {
                "https://downloads.vendor.example/latest.json",
                "https://vendor.example/updates/latest.json"
            };
            // If any host returned a body, even one that could not be parsed, the method returns
            // null rather than throwing. For example, first host 503 and second host unreadable
            // JSON returns null, while both hosts unreachable throws the last transport error.
            Exception transportError = null;
            bool sawBody = false;

            foreach (string address in candidates)
            {
                try
                {
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
                    using var response = await Http.GetAsync(address, timeout.Token).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        SimpleFileLogger.LogInfo("The update check could not read " + address + " ("
                            + ((int)response.StatusCode) + ").");
                        // A failed status is turned into an HttpRequestException, so IsOffline
                        // classifies it with connection failures if no host returns a body.
                        transportError = new HttpRequestException(
                            "The update check could not read " + address + " (" + ((int)response.StatusCode) + ").");
                        continue;
                    }

                    string text = await response.Content.ReadAsStringAsync(timeout.Token).ConfigureAwait(false);
                    sawBody = true;
                    // A null manifest is rejected even when TryParse reports success.
                    if (!UpdateManifest.TryParse(text, out var manifest, out string problem) || manifest == null)
                    {
                        SimpleFileLogger.LogInfo("The update manifest at " + address + " could not be read. "
                            + problem);
                        continue;
                    }
                    // The first usable manifest wins, and later hosts are not asked.
                    return manifest;
                }
                catch (Exception ex) when (IsOffline(ex))
                {
                    transportError = ex;
                    SimpleFileLogger.LogInfo("The update check could not reach " + address + ". " + ex.Message);
                }
            }

            if (transportError != null && !sawBody) throw transportError;
            return null;
        }

        /// <summary>
        /// Reached on a UI thread through Deliver, or on the startup thread from OfferAtLaunch. The
        /// version is re-checked because the manifest may have waited in a queue.
        /// </summary>
        private static void PresentOffer(Form owner, UpdateManifest manifest)
        {
            Version current = CurrentVersion();
            if (!UpdateManifest.IsNewer(current, manifest.Version))
            {
                SimpleFileLogger.LogInfo("Update " + manifest.VersionText
                    + " was not offered. This assembly is " + (current?.ToString() ?? "unknown") + ".");
                return;
            }

            Form parent = OfferOwner(owner);
            // Without an owner the dialog is still shown unowned, but only on an STA thread, which
            // WinForms dialogs require; otherwise the offer is dropped and logged.
            if (parent == null && Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                SimpleFileLogger.LogInfo("An update is available, but no window was open to show it.");
                return;
            }

            // The notes for the current UI culture are combined with the available text, and with
            // the required text when the manifest marks this version as required.
            string notes = UpdateManifest.ComposePrompt(
                manifest.NotesFor(CultureInfo.CurrentUICulture),
                Strings.Update_Available_Text, manifest.IsRequiredFor(CurrentVersion()),
                Strings.Update_Required_Text);

            // Take the sign-in and startup splashes off the screen first, so the offer is
            // the one the user sees rather than a window opened behind them.
            SignInSplash.CloseAndWait(2000);
            StartupSplash.Close();
            using var offer = new FormUpdateOffer();
            offer.SetNotes(notes);
            KoreanUiFont.Apply(offer);
            // Owned by whichever form is foremost, so it cannot disappear behind the one
            // it interrupts.
            DialogResult answer = OwnedDialog.Show(parent, offer);
            // Any answer but OK, including closing the window, counts as postponed; nothing is
            // downloaded.
            if (answer != DialogResult.OK)
            {
                SimpleFileLogger.LogInfo("Update " + manifest.VersionText + " was postponed.");
                return;
            }
            // Apply receives the same parent, which may be null, so the progress dialog can be
            // unowned.
            Apply(parent, manifest);
        }

        /// <summary>
        /// Apply maps Installed to DialogResult.OK and every other value to Cancel; NotVerified is
        /// the only value that leads to a message for the user.
        /// </summary>
        private enum UpdateApplyResult
        {
            Installed,
            Cancelled,
            NotVerified,
            Failed,
        }

        private static void Apply(Form owner, UpdateManifest manifest)
        {
            // The using declarations dispose the dialog and the token source only after Show
            // returns and the work task has been awaited.
            using var progress = new FormUpdateProgress();
            using var cancel = new CancellationTokenSource();
            // The progress dialog's cancel request cancels the token observed by
            // DownloadAndLaunchAsync and DownloadAsync.
            progress.CancelRequested += (_, _) => cancel.Cancel();
            // Starts as Failed, so a dialog that closes without Shown ever firing counts as a
            // failure.
            UpdateApplyResult result = UpdateApplyResult.Failed;
            Task work = null;
            // The work starts on Shown, so CloseWith always has a visible dialog to close. result
            // and work are captured by closures and read once the modal Show returns.
            progress.Shown += (_, _) => work = Task.Run(async () =>
            {
                try
                {
                    result = await DownloadAndLaunchAsync(manifest, progress, cancel.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    result = UpdateApplyResult.Cancelled;
                }
                catch (Exception ex) when (IsOffline(ex))
                {
                    SimpleFileLogger.LogInfo("The update could not be downloaded. " + ex.Message);
                    result = UpdateApplyResult.Failed;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogInfo("The update could not be installed. " + ex.Message);
                    result = UpdateApplyResult.Failed;
                }
                finally
                {
                    // The progress dialog is closed on every outcome, which is what lets the modal
                    // Show below return.
                    DialogResult close = result == UpdateApplyResult.Installed
                        ? DialogResult.OK
                        : DialogResult.Cancel;
                    progress.CloseWith(close);
                }
            });

            OwnedDialog.Show(owner, progress);
            // work is null when Shown never fired. Otherwise waiting observes any exception that
            // escaped the task's own handlers.
            try { work?.GetAwaiter().GetResult(); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogInfo("The update could not be installed. " + ex.Message);
                result = UpdateApplyResult.Failed;
            }

            // Failures and cancellations are only logged. Only a failed hash or publisher check
            // tells the user, and only when the owner window still exists.
            if (result == UpdateApplyResult.NotVerified && owner != null && !owner.IsDisposed)
            {
                OwnedDialog.ShowMessage(owner, Strings.Update_NotVerified_Text, Strings.Update_Form_Text,
                    MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        /// <summary>Falls back to PrineZo.exe in the application folder when the host process is not an .exe.</summary>
        private static string ThisExe()
        {
            // A null ProcessPath becomes an empty string, which fails the extension test and takes
            // the fallback path.
            string processPath = Environment.ProcessPath ?? string.Empty;
            if (processPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                return processPath;
            }
            return Path.Combine(AppContext.BaseDirectory, "PrineZo.exe");
        }

        private static async Task<UpdateApplyResult> DownloadAndLaunchAsync(
            UpdateManifest manifest,
            FormUpdateProgress progress,
            CancellationToken cancellationToken)
        {
            Version current = CurrentVersion();
            if (!UpdateManifest.IsNewer(current, manifest.Version))
            {
                SimpleFileLogger.LogInfo("Update " + manifest.VersionText + " was not installed. This assembly is already "
                    + (current?.ToString() ?? "unknown") + ".");
                // An already-current program returns Cancelled, which produces no message.
                return UpdateApplyResult.Cancelled;
            }

            // The partial file is deleted in finally unless it has been renamed. Blanking it after
            // the move keeps the finally block away from the installer.
            string partial = Path.Combine(Path.GetTempPath(), "LorleVel-Setup-" + manifest.VersionText + ".download");
            string installer = InstallerPath(manifest.VersionText);
            try
            {
                // The bar moves from 0 to at most 99 while downloading (DownloadAsync caps it) and
                // reaches 100 only when the check begins.
                progress.Report(0, Strings.Update_Downloading_Text);
                string hash = await DownloadAsync(manifest, partial,
                    percent => progress.Report(percent, Strings.Update_Downloading_Text),
                    cancellationToken).ConfigureAwait(false);

                progress.Report(100, Strings.Update_Checking_Text);
                if (!UpdateHash.Matches(manifest.Sha256, hash))
                {
                    SimpleFileLogger.LogInfo("The update hash did not match. The installer was not run.");
                    return UpdateApplyResult.NotVerified;
                }

                // File.Move without overwrite fails if the target exists, so an earlier installer
                // of the same version is removed first.
                if (File.Exists(installer)) File.Delete(installer);
                File.Move(partial, installer);
                partial = "";

                // The installer must carry a publisher accepted against the running program's own
                // publisher; on a mismatch it is deleted before anything runs.
                string installerPublisher = AuthenticodePublisher.SubjectOf(installer);
                string installedPublisher = AuthenticodePublisher.SubjectOf(Environment.ProcessPath);
                if (!AuthenticodePublisher.PublisherAccepted(installedPublisher, installerPublisher))
                {
                    SimpleFileLogger.LogInfo("The update publisher did not match the running program. "
                        + "The installer was not run.");
                    TryDelete(installer);
                    return UpdateApplyResult.NotVerified;
                }

                // Hand the installer to a helper that waits for this process to exit,
                // then starts Setup.
                if (!UpdateInstallerHandoff.Start(installer, InstallerArguments,
                    ThisExe(), Path.GetTempPath()))
                {
                    // A handoff that does not start leaves the verified installer in place and
                    // only logs, since Failed shows no message.
                    SimpleFileLogger.LogInfo("The update waiter did not start. The installer was not run.");
                    return UpdateApplyResult.Failed;
                }

                SimpleFileLogger.LogInfo("Handed " + installer + " to the update waiter. "
                    + "LorleVel is closing so Setup can replace PrineZo.exe.");

                // Release PrineZo.exe immediately so Setup can replace it.
                Environment.Exit(0);
                return UpdateApplyResult.Installed;
            }
            catch (OperationCanceledException)
            {
                // Cancellation anywhere in the download or the checks returns Cancelled. Other
                // exceptions propagate to Apply's handlers.
                return UpdateApplyResult.Cancelled;
            }
            finally
            {
                if (!string.IsNullOrEmpty(partial)) TryDelete(partial);
            }
        }

        /// <summary>Download the installer and prove it matches latest.json and the running
        /// program's publisher, without asking anyone. Either the proof works and the
        /// installer is left at the destination, or the file is gone and nothing was run.
        /// </summary>
        internal static async Task<StageResult> DownloadAndVerifyAsync(
            UpdateManifest manifest, string destination, CancellationToken cancellationToken)
        {
            // The partial file sits beside the destination, so the final move stays within one
            // folder.
            string partial = destination + ".download";
            try
            {
                // Called with no progress callback, because nobody is watching.
                string hash = await DownloadAsync(manifest, partial, null, cancellationToken).ConfigureAwait(false);
                if (!UpdateHash.Matches(manifest.Sha256, hash))
                {
                    SimpleFileLogger.WriteWarning("After-hours update: the download SHA-256 did not match latest.json. The file was deleted.");
                    return StageResult.NotVerified;
                }

                // overwrite replaces an installer staged earlier at the same destination.
                File.Move(partial, destination, overwrite: true);
                partial = "";

                string installerPublisher = AuthenticodePublisher.SubjectOf(destination);
                string installedPublisher = AuthenticodePublisher.SubjectOf(Environment.ProcessPath);
                if (!AuthenticodePublisher.PublisherAccepted(installedPublisher, installerPublisher))
                {
                    SimpleFileLogger.WriteWarning("After-hours update: the download is not signed by the same publisher as this LorleVel. The file was deleted.");
                    TryDelete(destination);
                    return StageResult.NotVerified;
                }

                return StageResult.Verified;
            }
            catch (Exception ex) when (IsOffline(ex))
            {
                SimpleFileLogger.WriteWarning("After-hours update: the installer download did not finish.", ex);
                return StageResult.Offline;
            }
            finally
            {
                if (!string.IsNullOrEmpty(partial)) TryDelete(partial);
            }
        }

        /// <summary>
        /// Streams the body with ResponseHeadersRead, so the installer is not buffered in memory.
        /// The SHA-256 is computed as each chunk is written, so the file is not read twice. The
        /// shared client's 15-minute timeout bounds the whole download.
        /// </summary>
        private static async Task<string> DownloadAsync(
            UpdateManifest manifest,
            string destination,
            Action<int> report,
            CancellationToken cancellationToken)
        {
            Uri from;
            using (var response = await Http.GetAsync(manifest.Url, HttpCompletionOption.ResponseHeadersRead,
                cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();

                // After redirects, RequestMessage holds the final address, so the host check
                // applies to where the file actually came from. The exception is thrown before the
                // output file is created, and it is not an offline type.
                from = response.RequestMessage?.RequestUri ?? manifest.Url;
                if (!UpdateManifest.IsInstallerUrl(from.AbsoluteUri, manifest.VersionText, out _))
                {
                    throw new InvalidDataException("The update download left the LorleVel download host.");
                }

                long? length = response.Content.Headers.ContentLength;
                using var input = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
                // FileMode.Create truncates any leftover partial file, and FileShare.None keeps
                // others from opening it during the download.
                using var output = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None);
                using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);

                byte[] buffer = new byte[81920];
                long total = 0;
                while (true)
                {
                    int read = await input.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken).ConfigureAwait(false);
                    if (read == 0) break;
                    await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                    hash.AppendData(buffer.AsSpan(0, read));
                    total += read;
                    // The multiplication is done in long, so large files cannot overflow. For
                    // example, 5,000,000 of 10,000,000 bytes gives 50, and percent stays at or
                    // below 99. An unknown or zero length reports -1.
                    int percent = length.HasValue && length.Value > 0
                        ? (int)Math.Min(99, (total * 100) / length.Value)
                        : -1;
                    report?.Invoke(percent);
                }
                await output.FlushAsync(cancellationToken).ConfigureAwait(false);
                // ToHexString gives uppercase hex, so it is lowercased before UpdateHash.Matches
                // compares it with the manifest.
                return Convert.ToHexString(hash.GetHashAndReset()).ToLowerInvariant();
            }
        }

        private static void ShowUpToDate(Form owner)
        {
            // The owner can close between BeginInvoke and this call, so it is checked again here.
            if (owner.IsDisposed) return;
            OwnedDialog.ShowMessage(owner, Strings.Update_UpToDate_Text, Strings.Update_Form_Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        private static void ShowOffline(Form owner)
        {
            // Same re-check as ShowUpToDate, for a window closed before this queued call ran.
            if (owner.IsDisposed) return;
            OwnedDialog.ShowMessage(owner, Strings.Update_Offline_Text, Strings.Update_Form_Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>Runs the action on the supplied form's thread, or the first window that appears.</summary>
        private static void Deliver(Form preferred, Action action)
        {
            // BeginInvoke needs a live handle. Without one, this polls on the calling thread for
            // up to 600 × 500 ms = five minutes for any open form, then logs and drops the action.
            if (preferred != null && !preferred.IsDisposed && preferred.IsHandleCreated)
            {
                preferred.BeginInvoke(action);
                return;
            }

            for (int attempt = 0; attempt < 600; attempt++)
            {
                var form = TryOpenForm();
                if (form != null && !form.IsDisposed && form.IsHandleCreated)
                {
                    // The action runs later, on that form's UI thread; this call does not wait for
                    // it.
                    form.BeginInvoke(action);
                    return;
                }
                Thread.Sleep(500);
            }

            SimpleFileLogger.LogInfo("An update is available, but no window was open to show it.");
        }

        /// <summary>
        /// Never iterate Application.OpenForms across threads — during sign-in the form list
        /// changes and .NET throws "Collection was modified". Only the last form is read.
        /// </summary>
        private static Form TryOpenForm()
        {
            try
            {
                int count = Application.OpenForms.Count;
                // Returns null when no form is open or when the collection changes during the
                // read.
                if (count == 0) return null;
                return Application.OpenForms[count - 1];
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private static Form ActiveForm()
        {
            return TryOpenForm();
        }

        /// <summary>
        /// The startup splash is never used as owner because PresentOffer closes it. Null means the
        /// dialog is shown unowned.
        /// </summary>
        private static Form OfferOwner(Form owner)
        {
            if (owner != null && !owner.IsDisposed && owner is not FormStartupSplash)
            {
                return owner;
            }

            Form active = ActiveForm();
            if (active != null && !active.IsDisposed && active is not FormStartupSplash)
            {
                return active;
            }

            return null;
        }

        private static bool IsOffline(Exception ex)
        {
            // TaskCanceledException also covers HttpClient timeouts. IOException includes file
            // errors while the download is written, so those are logged as failed downloads too.
            return ex is HttpRequestException || ex is TaskCanceledException || ex is IOException;
        }

        /// <summary>
        /// Exposes the same classification to other classes in the assembly.
        /// </summary>
        internal static bool IsOfflineError(Exception ex)
        {
            return IsOffline(ex);
        }

        private static void TryDelete(string path)
        {
            // A file that cannot be removed is logged and left in place; no error reaches the
            // caller.
            try { if (File.Exists(path)) File.Delete(path); }
            catch (Exception ex) { SimpleFileLogger.LogInfo("The update file could not be removed. " + ex.Message); }
        }

        private static HttpClient CreateClient()
        {
            // One shared client for the process. The 15-minute timeout bounds installer downloads,
            // while manifest reads are also cut off by their own 20-second token.
            var client = new HttpClient { Timeout = TimeSpan.FromMinutes(15) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel-Update");
            return client;
        }

        private static readonly HttpClient Http = CreateClient();

        /// <summary>
        /// One permit: at most one manifest check runs at a time. OfferAtLaunch holds it only for
        /// the fetch, while CheckAsync holds it to the end.
        /// </summary>
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
    }
}
