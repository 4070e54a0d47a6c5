/*
 * A status window for the presentation PC that fetches service packages from a hosted service,
 * applies the chosen one to a local folder and starts the presentation program. On load it either
 * pulls right away, when today is a pull day, or shows the package recorded in the state file,
 * then starts a one-minute timer. Each tick uses PresentationPullRules to decide whether to pull.
 * PullAsync does the main work: list packages, refill the combo, choose one, decide whether to
 * apply it, download, apply, save state, launch. Settings and state are reloaded from
 * PresentationPcFile at each step rather than cached. The _busy and _filling flags keep pulls from
 * overlapping and keep code-made selections out of the saved staff choice.
 */
using System.Globalization;
using Microsoft.Win32;
using PrineZo.UI;
using LorleVel.HostedDb;

namespace PrineZo
{
    /// <summary>
    /// Apart from the package list, nothing persistent is kept in fields: each pull, tick and
    /// selection re-reads settings and state from PresentationPcFile, so edits written between
    /// ticks are picked up.
    /// </summary>
    public sealed class FormPresentationStatus : Form
    {
        /// <summary>
        /// The main status line. PaintState sets white text on red when offline, and black on white
        /// otherwise.
        /// </summary>
        readonly Label _status;
        /// <summary>
        /// Hidden until the "Banner" decision in PullAsync shows it. ShowOffline, the
        /// unchanged-package path and a completed apply all hide it again.
        /// </summary>
        readonly Label _banner;
        /// <summary>
        /// Shows the next scheduled check time that PaintNext computes from the pull time setting.
        /// </summary>
        readonly Label _next;
        /// <summary>
        /// Combo items line up by index with _packages, because FillServices adds one label per
        /// package in list order. RememberChoice and PullAsync both depend on combo index i meaning
        /// _packages[i].
        /// </summary>
        readonly ComboBox _services;
        readonly RockPillButton _latest;
        readonly RockPillButton _folder;
        readonly System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Set for the whole of PullAsync, so a timer tick or button click arriving during one of
        /// its awaits returns at once instead of starting a second pull. It is cleared in finally,
        /// even when the pull throws.
        /// </summary>
        bool _busy;
        /// <summary>
        /// Set while the combo selection is changed in code, so that change is not saved as a
        /// staff choice.
        /// </summary>
        bool _filling;
        /// <summary>
        /// True only for OpenForScreenshot. Load then shows fixed text and returns before the timer
        /// starts, and PullAsync returns at once.
        /// </summary>
        readonly bool _sample;
        /// <summary>
        /// Replaced as a whole by each successful list call. It starts empty, so Choose returns
        /// null and RememberChoice ignores selections until a list arrives.
        /// </summary>
        List<ServicePackageSummary> _packages = new List<ServicePackageSummary>();

        public FormPresentationStatus() : this(false) { }

        public static FormPresentationStatus OpenForScreenshot()
        {
            return new FormPresentationStatus(true);
        }

        /// <summary>
        /// Layout uses absolute pixel positions inside a fixed 960 by 560 client area, so moving or
        /// resizing one control means checking its neighbours' coordinates by hand.
        /// </summary>
        FormPresentationStatus(bool sample)
        {
            _sample = sample;
            Text = Strings.Get("PresStatus_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(960, 560);
            MinimumSize = new Size(960, 560);
            BackColor = Color.White;
            Font = new Font("Segoe UI", 12F);
            var title = new Label
            {
                Text = Strings.Get("PresStatus_Title"),
                Font = new Font("Segoe UI Semibold", 20F),
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(24, 16),
                Size = new Size(900, 40)
            };
            _status = new Label
            {
                Name = "LabelPresentationStatus",
                Font = new Font("Segoe UI Semibold", 18F),
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(24, 68),
                Size = new Size(912, 110)
            };
            _banner = new Label
            {
                Name = "LabelPresentationBanner",
                Font = new Font("Segoe UI Semibold", 14F),
                ForeColor = Color.Black,
                BackColor = Color.FromArgb(255, 210, 63),
                Location = new Point(24, 190),
                Size = new Size(912, 72),
                Visible = false
            };
            var servicePrompt = new Label
            {
                Text = Strings.Get("PresStatus_Service"),
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(24, 276),
                Size = new Size(200, 32)
            };
            _services = new ComboBox
            {
                Name = "ComboPresentationService",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(230, 272),
                Size = new Size(700, 36),
                Font = new Font("Segoe UI", 14F)
            };
            LorleVelToolTips.Set(_services, "PresStatus_Service_ToolTip");
            // Setting SelectedIndex in code also raises this event. _filling is set then, so only a
            // staff pick writes the choice to the state file.
            _services.SelectedIndexChanged += (_, _) => RememberChoice();
            _latest = new RockPillButton
            {
                Name = "ButtonGetLatest",
                Text = Strings.Get("PresStatus_GetLatest"),
                IsPrimary = true,
                ForeColor = Color.White,
                CenterText = true,
                Location = new Point(24, 340),
                Size = new Size(280, 48)
            };
            LorleVelToolTips.Set(_latest, "PresStatus_GetLatest_ToolTip");
            // A forced pull: it skips the reload rules and the unchanged-hash check, so the chosen
            // package is downloaded and applied even when it matches the current one.
            _latest.Click += async (_, _) => await PullAsync(true);
            _folder = new RockPillButton
            {
                Name = "ButtonOpenServiceFolder",
                Text = Strings.Get("PresStatus_OpenFolder"),
                IsPrimary = true,
                ForeColor = Color.White,
                CenterText = true,
                Location = new Point(320, 340),
                Size = new Size(280, 48)
            };
            LorleVelToolTips.Set(_folder, "PresStatus_OpenFolder_ToolTip");
            _folder.Click += (_, _) => OpenFolder();
            _next = new Label
            {
                ForeColor = Color.Black,
                BackColor = Color.FromArgb(255, 210, 63),
                Location = new Point(24, 408),
                Size = new Size(912, 48),
                Font = new Font("Segoe UI Semibold", 12F)
            };
            Controls.Add(title);
            Controls.Add(_status);
            Controls.Add(_banner);
            Controls.Add(servicePrompt);
            Controls.Add(_services);
            Controls.Add(_latest);
            Controls.Add(_folder);
            Controls.Add(_next);
            // 60000 ms is one minute. Each tick re-evaluates the schedule from scratch rather than
            // counting down to a stored time.
            _timer = new System.Windows.Forms.Timer { Interval = 60000 };
            _timer.Tick += async (_, _) => await OnTickAsync();
            // The timer is started only after this first pull or state display has finished, and
            // never in sample mode, so the first tick cannot overlap the startup work.
            Load += async (_, _) =>
            {
                if (_sample) { ShowScreenshotSample(); return; }
                PlaceNearOwner();
                if (PresentationPullRules.IsPullDay(Days(), DateTime.Now))
                {
                    PaintState(Strings.Get("PresStatus_Updating"), false);
                    await PullAsync(false);
                }
                else
                {
                    var state = PresentationPcFile.LoadState();
                    // With no recorded hash, no package has ever been applied here, so there is
                    // nothing ready to show.
                    if (string.IsNullOrWhiteSpace(state.Sha256))
                    {
                        ShowOffline(state, Strings.Get("PresStatus_NoPackage"));
                    }
                    else
                    {
                        // A missing or unreadable start time falls back to today, and a missing
                        // build time to now, so the ready text can always be formatted.
                        PaintState(string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_Ready"), PresentationServiceSelection.ListLabel(ParseLocal(state.ServiceStartLocal) ?? DateTime.Today, state.ServiceName), state.BuiltBy, (ParseLocal(state.BuiltLocal) ?? DateTime.Now).ToString("M/d/yyyy h:mm tt", CultureInfo.CurrentCulture)), false);
                        PaintNext(PresentationPcFile.LoadSettings());
                    }
                }
                _timer.Start();
            };
            // Stopping the timer here keeps a tick from running a pull against a closed form.
            FormClosed += (_, _) => _timer.Stop();
        }

        /// <summary>
        /// The fixed sample text leaves _packages empty, so no state is ever written from this
        /// view.
        /// </summary>
        void ShowScreenshotSample()
        {
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_Ready"), "11/16/2026 Sunday morning", "Planner", "11/15/2026 4:00 PM");
            PaintState(_status.Text, false);
            _services.Items.Add("11/16/2026 Sunday morning");
            // This raises SelectedIndexChanged, but RememberChoice's bounds check against the
            // empty _packages returns before anything is saved.
            _services.SelectedIndex = 0;
            _next.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_NextCheck"), "11/16/2026 8:00 AM");
        }

        /// <summary>
        /// Offsets the window 40 pixels right and 80 down from the owner's top-left corner: an
        /// owner at (100, 50) puts this form at (140, 130). It does nothing when there is no owner.
        /// </summary>
        void PlaceNearOwner()
        {
            if (Owner == null) return;
            Location = new Point(Owner.Left + 40, Owner.Top + 80);
        }

        /// <summary>
        /// The clock rule is checked first and leads to a forced pull. Otherwise the detect rule
        /// may lead to an unforced pull. At most one pull runs per tick, and a tick with no pull
        /// only refreshes the next-check text.
        /// </summary>
        async Task OnTickAsync()
        {
            var settings = PresentationPcFile.LoadSettings();
            var state = PresentationPcFile.LoadState();
            bool due = PresentationPullRules.IsPullDay(Days(), DateTime.Now);
            // The last pull time is read from the state file. ParseLocal gives null when that
            // value is absent or unreadable.
            if (PresentationPullRules.DueAtClock(due, PresentationPullClock.Time(settings.PullTime), DateTime.Now, ParseLocal(state.LastPullLocal)))
            {
                await PullAsync(true);
                return;
            }
            if (PresentationPullRules.DueDetect(due, DateTime.Now, ParseLocal(state.ServiceStartLocal), ParseLocal(state.LastDetectLocal)))
            {
                await PullAsync(false);
                return;
            }
            PaintNext(settings);
        }

        async Task PullAsync(bool force)
        {
            if (_sample) return;
            if (_busy) return;
            _busy = true;
            try
            {
                var settings = PresentationPcFile.LoadSettings();
                var state = PresentationPcFile.LoadState();
                // Refreshed before any early return, so the next-check line stays current even
                // when the pull then fails.
                PaintNext(settings);
                PresentationDeviceSecret? secret;
                // Any exception while reading the device file is treated as having no secret,
                // which leads to the offline display below.
                try { secret = PresentationDeviceFile.Read(); }
                catch (Exception) { secret = null; }
                // Without both a token and a key nothing is requested from the network. The form
                // shows the last good date if there is one.
                if (secret == null || string.IsNullOrWhiteSpace(secret.Token) || string.IsNullOrWhiteSpace(secret.ChurchKeyBase64))
                {
                    ShowOffline(state, Strings.Get("PresStatus_NoPackage"));
                    return;
                }
                // A blank base URL in settings falls back to a built-in address.
                string baseUrl = string.IsNullOrWhiteSpace(settings.ServiceBaseUrl) ? "https://hosted.example" : settings.ServiceBaseUrl;
                // _packages is replaced before FillServices runs, so the rebuilt combo items match
                // the new list index for index.
                var packages = await PresentationPackageClient.ListAsync(baseUrl, secret.Token); _packages = packages.ToList();
                FillServices();
                var chosen = Choose(state);
                if (chosen == null)
                {
                    ShowOffline(state, Strings.Get("PresStatus_NoPackage"));
                    return;
                }
                // _filling guards this code-made selection so it is not saved as a staff choice.
                _filling = true;
                try { _services.SelectedIndex = _packages.IndexOf(chosen); }
                finally { _filling = false; }
                // Hashes are compared ignoring case, so the same digest written in upper-case or
                // lower-case hex counts as unchanged.
                bool updated = !string.Equals(chosen.Sha256, state.Sha256, StringComparison.OrdinalIgnoreCase);
                bool within = InWindow(chosen);
                bool open = PresentationProgramWatch.IsOpen(settings.Software);
                bool had = !string.IsNullOrWhiteSpace(state.Sha256);
                // A forced pull, or a PC that has never applied a package, always gets "Apply"
                // without asking the reload rules. Only the "Banner" result is checked by name:
                // any other result falls through to the unchanged test and then to the download.
                string decision = force || !had ? "Apply" : PresentationReloadRules.Decide(updated, open, within);
                if (string.Equals(decision, "Banner", StringComparison.Ordinal))
                {
                    // Shows the chosen package's label and builder. ShowReady takes the build time
                    // from the saved state when it has one. The banner then names who built the
                    // chosen package and when. Nothing is downloaded on this path.
                    ShowReady(chosen, state);
                    _banner.Visible = true;
                    _banner.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_Banner"), chosen.BuiltBy, chosen.CreatedUtc.ToLocalTime().ToString("M/d/yyyy h:mm tt", CultureInfo.CurrentCulture));
                    // Written in the round-trip "o" format with the invariant culture, so
                    // ParseLocal reads it back the same way on any machine culture.
                    state.LastDetectLocal = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                    PresentationPcFile.SaveState(state);
                    return;
                }
                // Not forced and the hash is unchanged: only the detect time is recorded.
                if (!force && !updated)
                {
                    ShowReady(chosen, state);
                    _banner.Visible = false;
                    state.LastDetectLocal = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                    PresentationPcFile.SaveState(state);
                    return;
                }
                PaintState(Strings.Get("PresStatus_Updating"), false);
                var downloaded = await PresentationPackageClient.DownloadAsync(baseUrl, secret.Token, chosen.Id);
                // Staff may pick another service while the download runs. That choice is kept in
                // every save below.
                var latest = PresentationPcFile.LoadState();
                state.ChosenServiceDate = latest.ChosenServiceDate;
                state.ChosenServiceName = latest.ChosenServiceName;
                // The download result is a four-part tuple. A non-empty fourth part marks a
                // failure, and the bytes are not used.
                var data = downloaded.Item1;
                var signature = downloaded.Item2;
                var sha256 = downloaded.Item3;
                string packageError = downloaded.Item4;
                if (packageError.Length > 0)
                {
                    ShowOffline(state, Strings.Get("PresStatus_Failed"));
                    return;
                }
                byte[] key;
                // A key that is not valid base64 gives the failed display without touching the
                // service folder or the state file.
                try { key = Convert.FromBase64String(secret.ChurchKeyBase64); }
                catch (FormatException) { ShowOffline(state, Strings.Get("PresStatus_Failed")); return; }
                string folder = settings.ServiceFolder;
                // The same default folder that OpenFolder uses, so "Open folder" finds what was
                // applied here.
                if (string.IsNullOrWhiteSpace(folder)) folder = Path.Combine(PrineZoDataFolder.MachineDirectory, "presentation-service");
                // When applying fails, only UsingLastGood is saved. The previous hash, package
                // fields and LastGoodDate stay, so ShowOffline can still name the last good
                // service date.
                if (!PresentationPackageApply.TryApply(folder, data, signature, key, sha256, out var applied, out _))
                {
                    state.UsingLastGood = true;
                    PresentationPcFile.SaveState(state);
                    ShowOffline(state, Strings.Get("PresStatus_Failed"));
                    return;
                }
                // Every package field is written from the chosen summary plus the downloaded hash.
                // LastDetectLocal is set equal to LastPullLocal, so the detect rule sees both as
                // just done.
                state.PackageId = chosen.Id;
                state.Sha256 = sha256;
                state.ServiceDate = chosen.ServiceDate;
                state.ServiceName = chosen.ServiceName;
                state.ServiceStartLocal = chosen.ServiceStartLocal;
                state.BuiltBy = chosen.BuiltBy;
                state.BuiltLocal = chosen.CreatedUtc.ToLocalTime().ToString("o", CultureInfo.InvariantCulture);
                state.LastPullLocal = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                state.LastDetectLocal = state.LastPullLocal;
                state.UsingLastGood = false;
                state.LastGoodDate = chosen.ServiceDate;
                PresentationPcFile.SaveState(state);
                // State is saved before launching, so the record of the new package stands even if
                // the launch step fails. Launch logs its own file and process errors.
                Launch(settings, applied, folder);
                ShowReady(chosen, state);
                _banner.Visible = false;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a failed list or download call, is logged. The
                // offline view is built from a fresh load of the state file, not from the partly
                // changed local copy.
                SimpleFileLogger.LogError("The Presentation PC could not get the service package.", ex);
                ShowOffline(PresentationPcFile.LoadState(), Strings.Get("PresStatus_Failed"));
            }
            finally
            {
                _busy = false;
            }
        }

        void Launch(PresentationPcSettings settings, ServicePackageManifest? manifest, string root)
        {
            // A non-blank method in settings overrides the manifest's method. With no manifest and
            // a blank setting, the method stays that blank setting.
            string method = manifest == null ? settings.ProMethod : PresentationProMethod.Canonical(manifest.ProMethod);
            if (!string.IsNullOrWhiteSpace(settings.ProMethod)) method = PresentationProMethod.Canonical(settings.ProMethod);
            // For LorleVel the planner opens on the service date instead of starting an outside
            // program. When the manifest date is missing or cannot be parsed, today is used.
            if (string.Equals(PresentationPcSoftware.Canonical(settings.Software), "LorleVel", StringComparison.Ordinal))
            {
                DateTime date = DateTime.Today;
                if (manifest != null && DateTime.TryParse(manifest.ServiceDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var when)) date = when.Date;
                FormWorshipPlanner.ShowPlannerForDate(this, date);
                return;
            }
            // Always false here, so Plan is always asked with this flag off.
            bool file = false;
            string current = Path.Combine(root, "current");
            // Plan returns three flags in order: copy .pro files, media, and open the folder.
            var choice = PresentationLaunchChoice.Plan(settings.Software, method, file);
            bool copy = choice.Item1;
            bool media = choice.Item2;
            bool opened = choice.Item3;
            // Copying needs all three: the flag, an existing "current" folder and a configured
            // library folder.
            if (copy && Directory.Exists(current) && !string.IsNullOrWhiteSpace(settings.LibraryFolder))
            {
                try
                {
                    Directory.CreateDirectory(settings.LibraryFolder);
                    // Files from every subfolder are flattened into the library folder by file
                    // name and overwrite what is there. Two files with the same name in different
                    // subfolders leave only the one copied last.
                    foreach (var item in Directory.EnumerateFiles(current, "*.pro", SearchOption.AllDirectories))
                        File.Copy(item, Path.Combine(settings.LibraryFolder, Path.GetFileName(item)), true);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The .pro files were not copied into the ProPresenter library.", ex);
                    // A failed copy falls back to opening the service folder so the files can
                    // still be reached by hand.
                    opened = true;
                }
            }
            // The media flag always forces the folder to open as well.
            if (media) opened = true;
            if (opened && Directory.Exists(current))
            {
                try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(current) { UseShellExecute = true }); }
                catch (Exception ex) { SimpleFileLogger.LogError("The service folder was not opened.", ex); }
            }
            string exe = settings.ExecutablePath;
            // A blank executable setting falls back to FindEasyWorship, and to an empty path when
            // that returns null, which skips the start below.
            if (string.IsNullOrWhiteSpace(exe)) exe = PresentationLauncher.FindEasyWorship() ?? string.Empty;
            // The program is started only when the path exists and IsOpen reports it is not
            // already running, so repeated pulls do not start extra copies.
            if (exe.Length > 0 && File.Exists(exe) && !PresentationProgramWatch.IsOpen(settings.Software))
            {
                try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exe) { UseShellExecute = true }); }
                catch (Exception ex) { SimpleFileLogger.LogError("The presentation program was not started.", ex); }
            }
        }

        void FillServices()
        {
            // The current selection is kept by its label text, because indexes change when the
            // list is rebuilt.
            string selected = _services.SelectedItem as string ?? string.Empty;
            _services.Items.Clear();
            // Packages without a readable start time are labelled with today's date.
            foreach (var item in _packages) _services.Items.Add(PresentationServiceSelection.ListLabel(ParseLocal(item.ServiceStartLocal) ?? DateTime.Today, item.ServiceName));
            if (_services.Items.Count == 0) return;
            int index = 0;
            // The loop does not stop at the first match, so when two packages share a label the
            // later one is selected. When no label matches, index 0 is used.
            for (int i = 0; i < _packages.Count; i++) if (string.Equals(LabelOf(_packages[i]), selected, StringComparison.Ordinal)) index = i;
            _filling = true;
            try { _services.SelectedIndex = index; }
            finally { _filling = false; }
        }

        /// <summary>
        /// Picks in this order: the staff choice saved in state, matched exactly on both date and
        /// name; then the package whose start is closest to now; then the first package. It returns
        /// null only when the list is empty.
        /// </summary>
        ServicePackageSummary? Choose(PresentationPcState state)
        {
            if (_packages.Count == 0) return null;
            if (!string.IsNullOrWhiteSpace(state.ChosenServiceDate))
            {
                foreach (var item in _packages)
                    if (string.Equals(item.ServiceDate, state.ChosenServiceDate, StringComparison.Ordinal)
                        && string.Equals(item.ServiceName, state.ChosenServiceName, StringComparison.Ordinal)) return item;
            }
            var whens = new List<PlannerServiceWhen>();
            // A missing start time counts as today for the closeness test.
            foreach (var item in _packages) whens.Add(new PlannerServiceWhen(item.ServiceDate, item.ServiceName, ParseLocal(item.ServiceStartLocal) ?? DateTime.Today));
            var best = PresentationServiceSelection.Closest(whens, DateTime.Now);
            // When Closest finds nothing, or its result matches no package exactly, the first
            // package in the list is used.
            if (best == null) return _packages[0];
            foreach (var item in _packages)
                if (string.Equals(item.ServiceDate, best.Value.ServiceDateIso, StringComparison.Ordinal)
                    && string.Equals(item.ServiceName, best.Value.ServiceName, StringComparison.Ordinal)) return item;
            return _packages[0];
        }

        void RememberChoice()
        {
            // Code-made selections are skipped. So is any index outside _packages, as in the
            // screenshot sample, where the combo has an item but the list is empty.
            if (_filling) return;
            if (_services.SelectedIndex < 0 || _services.SelectedIndex >= _packages.Count) return;
            var item = _packages[_services.SelectedIndex];
            // The state is reloaded just before saving so only the two choice fields change. This
            // is the value PullAsync re-reads after its download.
            var state = PresentationPcFile.LoadState();
            state.ChosenServiceDate = item.ServiceDate;
            state.ChosenServiceName = item.ServiceName;
            PresentationPcFile.SaveState(state);
        }

        void ShowReady(ServicePackageSummary package, PresentationPcState state)
        {
            // The saved build time comes first. The package's UTC creation time, converted to
            // local, is used only when the state has none.
            var created = ParseLocal(state.BuiltLocal) ?? package.CreatedUtc.ToLocalTime();
            var service = ParseLocal(package.ServiceStartLocal) ?? created;
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_Ready"), PresentationServiceSelection.ListLabel(service, package.ServiceName), package.BuiltBy, created.ToString("M/d/yyyy h:mm tt", CultureInfo.CurrentCulture));
            PaintState(_status.Text, false);
        }

        void ShowOffline(PresentationPcState state, string fallback)
        {
            _banner.Visible = false;
            // The last good date is parsed with the invariant culture and shown as M/d/yyyy in
            // that culture. When it is blank or unreadable, the caller's fallback text is shown
            // instead. Both cases use the red offline colours.
            if (!string.IsNullOrWhiteSpace(state.LastGoodDate) && DateTime.TryParse(state.LastGoodDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                PaintState(string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_Offline"), date.ToString("M/d/yyyy", CultureInfo.InvariantCulture)), true);
                return;
            }
            PaintState(fallback, true);
        }

        void PaintState(string text, bool offline)
        {
            _status.Text = text;
            _status.ForeColor = offline ? Color.White : Color.Black;
            _status.BackColor = offline ? Color.FromArgb(185, 28, 28) : Color.White;
        }

        /// <summary>
        /// Uses today's pull time, or tomorrow's once that time has passed. With a 6:00 pull time,
        /// at 5:00 it shows today 6:00, and at 7:30, or at exactly 6:00, it shows tomorrow 6:00.
        /// Pull days are not taken into account.
        /// </summary>
        void PaintNext(PresentationPcSettings settings)
        {
            var time = PresentationPullClock.Time(settings.PullTime);
            var next = DateTime.Today + time;
            if (next <= DateTime.Now) next = next.AddDays(1);
            _next.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PresStatus_NextCheck"), next.ToString("M/d/yyyy h:mm tt", CultureInfo.CurrentCulture));
            _next.ForeColor = Color.Black;
        }

        void OpenFolder()
        {
            var settings = PresentationPcFile.LoadSettings();
            string baseFolder = string.IsNullOrWhiteSpace(settings.ServiceFolder) ? Path.Combine(PrineZoDataFolder.MachineDirectory, "presentation-service") : settings.ServiceFolder;
            string root = Path.Combine(baseFolder, "current");
            // The "current" subfolder is opened when it exists, otherwise the base folder. Nothing
            // happens when neither exists.
            string folder = Directory.Exists(root) ? root : baseFolder;
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return;
            try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folder) { UseShellExecute = true }); }
            catch (Exception ex) { SimpleFileLogger.LogError("The service folder was not opened.", ex); }
        }

        bool InWindow(ServicePackageSummary package)
        {
            var start = ParseLocal(package.ServiceStartLocal);
            // A package without a readable start time never counts as being inside the service
            // window.
            return start.HasValue && PresentationServiceSelection.InServiceWindow(start.Value, DateTime.Now);
        }

        static string LabelOf(ServicePackageSummary package)
        {
            // Builds labels with the same formula FillServices uses, so the selection match
            // compares like with like.
            return PresentationServiceSelection.ListLabel(ParseLocal(package.ServiceStartLocal) ?? DateTime.Today, package.ServiceName);
        }

        IReadOnlyList<DayOfWeek> Days()
        {
            // Reads the settings file on every call, so changes to pull days take effect on the
            // next check.
            return PresentationPullClock.Days(PresentationPcFile.LoadSettings().PullDays);
        }

        static DateTime? ParseLocal(string text)
        {
            // RoundtripKind keeps the kind that the text states. Null, empty or unreadable input
            // gives null.
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value)) return null;
            // Text with a UTC marker such as a trailing "Z" is converted to local time. Local or
            // unspecified times are returned unchanged.
            return value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
        }
    }
}
