/*
 * Builds and runs the card on the Kiosk page that lists this PC's monitors, each with a role
 * dropdown, and adds the first-gift card and the hardware-video toggle. AddThisPcDisplaysCard
 * creates the controls and defers filling to the form's Load, where RefreshThisPcDisplays matches
 * connected displays against the saved store and builds rows through AddRow. Saving reads the rows
 * back through their Tag and dropdown, validates, builds a config and hands it to PcDisplayHost.
 * Shared fields carry state between handlers: _displaySample freezes the card once sample data is
 * shown, _kioskTouchOk links the touch check to saving, and _loadingHardware silences the toggle
 * handler during loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {

        // ---- This PC's displays --------------------------------------------------

        /// <summary>Add the PC Displays card to the Kiosk page - one row per connected
        /// physical monitor, a dropdown for its part in the room, and the
        /// identify / check-touch / display-schedule buttons.</summary>
        private void AddThisPcDisplaysCard()
        {
            // PanelKiosk is scrolled, so the card goes BELOW the existing cards.
            var bottom = 0;
            // The card is placed 24 px below the lowest existing child; for example, if the last
            // card ends at 600, this one starts at 624.
            foreach (Control ctl in PanelKiosk.Controls) bottom = Math.Max(bottom, ctl.Bottom);
            bottom += 24;

            // The card is a fixed 940 by 520 and all children use absolute positions inside it:
            // rows at 156 to 316, buttons at 324, toggles at 380, and save and reset at 440 down
            // to 484.
            _displayCard = new Panel
            {
                Name = "PanelThisPcDisplays",
                Location = new Point(16, bottom),
                Size = new Size(940, 520),
                BackColor = RockTheme.Page
            };
            _displayTitle = new Label
            {
                Name = "LabelPcDisplaysTitle",
                Text = Strings.Get("PcDisplays_CardTitle"),
                Font = new Font("Segoe UI Semibold", 16F),
                Location = new Point(12, 8),
                Size = new Size(900, 32)
            };
            _displayCard.Controls.Add(_displayTitle);

            _displayStatus = new Label { Name = "LabelPcDisplayStatus", Location = new Point(12, 44), Size = new Size(900, 48) };
            // The validation label holds either the "need two" message from a refresh or the
            // joined issue lines from SaveDisplays.
            _displayValidation = new Label { Name = "LabelPcDisplayValidation", Location = new Point(12, 96), Size = new Size(900, 56), ForeColor = Color.DarkRed };

            // One row per connected physical output.
            _displayRows = new FlowLayoutPanel
            {
                Location = new Point(12, 156),
                Size = new Size(910, 160),
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true
            };

            // Pill takes name, string key, left, top and width. Buttons are spaced 12 px apart: 12
            // + 220 + 12 gives 244, and 244 + 240 + 12 gives 496.
            _displayIdentify = Pill("ButtonPcDisplaysIdentify", "PcDisplays_Identify", 12, 324, 220);
            // Identify is given only the form and does not read the rows or the sample flag.
            _displayIdentify.Click += (_, __) => PcDisplayHost.Identify(this);
            _displayTouch = Pill("ButtonPcDisplaysCheckTouch", "PcDisplays_CheckTouch", 244, 324, 240);
            _displayTouch.Click += (_, __) => CheckDisplayTouch();
            _displayEdit = Pill("ButtonPcDisplaysEditSchedule", "PcDisplays_EditSchedule", 496, 324, 200);
            _displayEdit.Click += (_, __) => EditDisplaySchedule();

            // The three per-PC choices: start at sign-in, keep the mouse, display schedule.
            _displayStart = ToggleAt("PcDisplays_StartAtSignIn", 12, 380);
            // The toggles are 280 wide and start at 12, 320 and 640.
            _displayMouse = ToggleAt("PcDisplays_KeepMouse", 320, 380);
            _displayScheduleToggle = ToggleAt("PcDisplays_Schedule", 640, 380);

            // Save is the card's primary pill, and refresh or damaged-file handling turns it on or
            // off.
            _displaySave = Pill("ButtonPcDisplaysSaveStart", "PcDisplays_SaveStart", 12, 440, 280);
            _displaySave.IsPrimary = true;
            _displaySave.Click += (_, __) => SaveDisplays();
            _displayReset = Pill("ButtonPcDisplaysReset", "PcDisplays_Reset", 304, 440, 220);
            _displayReset.Click += (_, __) => ResetDisplays();

            _displayCard.Controls.Add(_displayStatus);
            _displayCard.Controls.Add(_displayValidation);
            _displayCard.Controls.Add(_displayRows);
            _displayCard.Controls.Add(_displayIdentify);
            _displayCard.Controls.Add(_displayTouch);
            _displayCard.Controls.Add(_displayEdit);
            _displayCard.Controls.Add(_displayStart);
            _displayCard.Controls.Add(_displayMouse);
            _displayCard.Controls.Add(_displayScheduleToggle);
            _displayCard.Controls.Add(_displaySave);
            _displayCard.Controls.Add(_displayReset);
            // The card is added to PanelKiosk last, so the bottom scan above saw only the cards
            // that were already there.
            PanelKiosk.Controls.Add(_displayCard);

            // Fill at show, not here.
            Load += (_, __) => RefreshThisPcDisplays();
        }

        /// <summary>The sample shots: the shape of the card with sample monitors -
        /// one row per output, touch marked, issues shown - fed through the same
        /// row builder the live card uses.</summary>
        private void ShowThisPcDisplaysForScreenshot_Click(object sender, EventArgs e) => ShowDisplaySample(false);
        /// <summary>
        /// Both sample handlers use the same method. False shows a valid layout, and true shows two
        /// Kiosk picks with the validation message.
        /// </summary>
        private void ShowThisPcDisplaysValidationForScreenshot_Click(object sender, EventArgs e) => ShowDisplaySample(true);

        /// <summary>Fill the card with a plausible sample setup.
        /// twoKiosks shows the "only one Kiosk monitor" state instead.</summary>
        public void ShowDisplaySample(bool twoKiosks)
        {
            // Once this flag is set, refresh, save, reset and the touch check all return at once,
            // so sample rows are neither overwritten nor saved. Nothing shown here clears it.
            _displaySample = true;
            ShowKioskPage();
            // The row panel exists only after AddThisPcDisplaysCard has run, hence the null checks
            // throughout.
            _displayRows?.Controls.Clear();
            // Kiosk touch counts as proven only in the single-Kiosk sample.
            _kioskTouchOk = !twoKiosks;

            // The sample schedule turns displays on from 07:00 to 21:00 on weekdays and from 07:00
            // to 13:00 on Sunday, with the Kiosk role listed to blank.
            _displaySchedule = new PcDisplaySchedule
            {
                Enabled = true,
                BlankRoles = new List<string> { "Kiosk" },
                On = new List<PcDisplayHours>
                {
                    new() { Days = new List<string> { "Mon", "Tue", "Wed", "Thu", "Fri" }, From = "07:00", To = "21:00" },
                    new() { Days = new List<string> { "Sun" }, From = "07:00", To = "13:00" }
                }
            };
            // The toggles are checked individually because any of them may be null if the card was
            // never built.
            if (_displayStart != null) _displayStart.Checked = true;
            if (_displayMouse != null) _displayMouse.Checked = true;
            if (_displayScheduleToggle != null) _displayScheduleToggle.Checked = true;

            // Two Kiosk picks means two Kiosks - the validation names them.
            AddRow(Sample("Dell U2422H (left)", "1920×1080", false, 1),
                twoKiosks ? "Kiosk" : "Staff");
            // With twoKiosks true, rows 1 and 3 are both Kiosk, which is the state the validation
            // text below describes.
            AddRow(Sample("Dell U2422H (right)", "1920×1080", false, 2), "Staff");
            AddRow(Sample("Elo 24″ touch", "1920×1080", true, 3), "Kiosk");

            // The status format string is filled with the touch monitor's name, as StatusFrom does
            // for a running Kiosk.
            if (_displayStatus != null) _displayStatus.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PcDisplays_RunningKiosk"), "Elo 24″ touch");
            // The sample writes its validation text directly and does not call
            // ThisPcDisplaysRules.
            if (_displayValidation != null) _displayValidation.Text = twoKiosks ? Strings.Get("PcDisplays_OneKiosk") : string.Empty;
            if (_displaySave != null) _displaySave.Enabled = true;
            if (_displayCard != null) PanelKiosk.ScrollControlIntoView(_displayCard);
        }

        /// <summary>Re-read the monitors, the running state and the validation - fresh
        /// at every show of the Applications window.</summary>
        private void RefreshThisPcDisplays()
        {
            // Because the sample flag is checked first, a later Load cannot replace sample rows
            // with live ones.
            if (_displaySample) return;                 // the sample card keeps itself
            if (_displayRows == null) return;
            _displayRows.Controls.Clear();

            // Connected displays and the saved file are both read fresh on every refresh.
            var live = PcDisplayHost.ReadLive();
            var load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());

            // A damaged file must be reported as such, not shown as "not set up here".
            if (load.Kind == ThisPcDisplaysLoadKind.Damaged)
            {
                // The rows were already cleared above, so a damaged file leaves an empty list, a
                // message, and Save disabled.
                SetStatus(Strings.Get("PcDisplays_Damaged"));
                SetValidation(string.Empty);
                if (_displaySave != null) _displaySave.Enabled = false;
                return;
            }

            // Any load result other than Ok or Damaged is treated like no configuration.
            var config = load.Kind == ThisPcDisplaysLoadKind.Ok ? load.Config : null;
            if (config == null) SetStatus(Strings.Get("PcDisplays_NotSetUp"));

            // Only a saved result of "OK", in any letter case, counts as proven touch. With no
            // config, the null result compares unequal, so the flag is false.
            _kioskTouchOk = string.Equals(config?.TouchMappingCheck.Result, "OK", StringComparison.OrdinalIgnoreCase);
            _displaySchedule = config?.DisplaySchedule ?? new PcDisplaySchedule();
            if (_displayStart != null) _displayStart.Checked = config?.StartAtSignIn ?? false;
            // With no config, start-at-sign-in defaults to off and keep-mouse defaults to on,
            // matching the defaults SaveDisplays uses.
            if (_displayMouse != null) _displayMouse.Checked = config?.KeepMouseOnStaffMonitor ?? true;
            if (_displayScheduleToggle != null) _displayScheduleToggle.Checked = _displaySchedule.Enabled;

            // Saved monitors that match a connected display.
            var shown = new List<PcMonitorRecord>();
            // This first pass records which saved monitors match a connected display, so the last
            // pass can list the ones that do not.
            if (config != null)
                foreach (var match in EdidMatcher.Match(config.Monitors, live))
                {
                    // Saved entries without a live match are left out here and shown greyed below.
                    if (match.Live == null) continue;
                    shown.Add(match.Saved);
                }
            // Every connected display, with its saved role or not used.
            foreach (var display in live)
            {
                // Each connected display is matched against all saved monitors on its own. If
                // several match, the last match's role is used; if none match, the row defaults to
                // NotUsed.
                var role = "NotUsed";
                if (config != null)
                    foreach (var match in EdidMatcher.Match(config.Monitors, new[] { display }))
                        if (match.Live != null) role = match.Saved.Role;
                // Rows appear in the order the live list gives them.
                AddRow(display, role);
            }
            // Last, anything saved that no longer matches a connected display.
            if (config != null)
                foreach (var saved in config.Monitors)
                    if (!shown.Exists(item => ReferenceEquals(item, saved)))
                    {
                        // A disconnected monitor gets Number 0, which AddRow shows as a dash.
                        // Bounds is not set here, and the touch check skips rows without a
                        // positive width.
                        var greyed = new LiveDisplay
                        {
                            Number = 0,
                            FriendlyName = saved.FriendlyName,
                            Resolution = Strings.Get("PcDisplays_NotConnected"),
                            Identity = saved.Identity
                        };
                        // Greyed rows keep a dropdown and a LiveDisplay Tag, so SaveDisplays still
                        // writes them unless they are set to NotUsed.
                        AddRow(greyed, saved.Role);
                    }

            // Only connected displays count, so one live monitor plus any number of saved but
            // disconnected ones still disables Save.
            if (live.Count < 2)
            {
                SetValidation(Strings.Get("PcDisplays_NeedTwo"));
                if (_displaySave != null) _displaySave.Enabled = false;
            }
            else
            {
                SetValidation(string.Empty);
                if (_displaySave != null) _displaySave.Enabled = true;
                // Without a config, the NotSetUp status set earlier stays in place.
                if (config != null) SetStatus(StatusFrom(config));
            }
        }

        /// <summary>Validate, then hand the assignment to the display host to save
        /// and apply.</summary>
        private void SaveDisplays()
        {
            if (_displaySample) return;
            var choices = CurrentChoices();
            var schedule = CopySchedule(_displaySchedule);
            // The enabled flag comes from the toggle at save time, not from what the schedule
            // editor returned.
            schedule.Enabled = _displayScheduleToggle?.Checked ?? false;

            // Errors and warnings are both shown, but only CanSave decides whether saving goes on.
            // On failure the label keeps the issues.
            var result = ThisPcDisplaysRules.Validate(choices, schedule);
            SetValidation(JoinIssues(result.Errors.Concat(result.Warnings)));
            if (!result.CanSave) return;

            // Rows are read in list order, and rows set to NotUsed are left out.
            var monitors = new List<PcMonitorRecord>();
            if (_displayRows != null)
                foreach (Control ctl in _displayRows.Controls)
                {
                    // Only panels tagged with a LiveDisplay are rows, the same test used by
                    // CurrentChoices and the touch check.
                    if (ctl is not Panel row || row.Tag is not LiveDisplay display) continue;
                    var role = SelectedRole(row);
                    if (!string.Equals(role, "NotUsed", StringComparison.OrdinalIgnoreCase))
                        monitors.Add(new PcMonitorRecord
                        {
                            Role = role,
                            EdidManufacturer = display.Identity.Manufacturer,
                            EdidModel = display.Identity.Model,
                            EdidSerial = display.Identity.Serial,
                            Connector = display.Identity.Connector,
                            FriendlyName = display.FriendlyName
                        });
                }

            // The config records schema version 1 and this machine's name.
            var config = new ThisPcDisplaysConfig
            {
                SchemaVersion = 1,
                PcName = Environment.MachineName,
                Monitors = monitors,
                TouchMappingCheck = new PcTouchMappingCheck
                {
                    // Only claimed when this edit proved the Kiosk monitor's touch.
                    LastVerified = _kioskTouchOk ? DateTimeOffset.Now : null,
                    Result = _kioskTouchOk ? "OK" : ""
                },
                StartAtSignIn = _displayStart?.Checked ?? false,
                KeepMouseOnStaffMonitor = _displayMouse?.Checked ?? true,
                DisplaySchedule = schedule
            };
            // The host saves and applies the config. The status is then rebuilt from the new
            // config, which checks which role processes are running.
            PcDisplayHost.ApplySaved(config, this);
            SetStatus(StatusFrom(config));
        }

        /// <summary>Reset this PC's displays - confirmed.</summary>
        private void ResetDisplays()
        {
            if (_displaySample) return;
            // A declined confirmation leaves everything unchanged.
            if (!FormPcDisplayReset.Confirm(this)) return;
            PcDisplayHost.ResetThisPc();
            // The in-memory schedule and touch proof are cleared before the refresh, because a
            // missing config would otherwise leave them as they were.
            _displaySchedule = new PcDisplaySchedule();
            _kioskTouchOk = false;
            RefreshThisPcDisplays();
            // The status is set after the refresh, replacing whatever the refresh showed.
            SetStatus(Strings.Get("PcDisplays_NotSetUp"));
        }

        private void EditDisplaySchedule()
        {
            // A null result means the editor was cancelled, and the current schedule is kept.
            var edited = FormPcDisplaySchedule.Edit(this, _displaySchedule);
            if (edited == null) return;
            // The toggle, not the editor, owns the enabled flag.
            edited.Enabled = _displayScheduleToggle?.Checked ?? false;
            _displaySchedule = edited;
        }

        /// <summary>Check touch on each Kiosk or Calendar monitor. Wrong-monitor taps
        /// are reported.</summary>
        private void CheckDisplayTouch()
        {
            if (_displaySample) return;
            if (_displayRows == null) return;
            foreach (Control ctl in _displayRows.Controls)
            {
                if (ctl is not Panel row || row.Tag is not LiveDisplay display) continue;
                // Rows without a positive width are skipped, such as disconnected monitors whose
                // bounds are unset.
                if (display.Bounds.Width <= 0) continue;
                var role = SelectedRole(row);
                // Staff and NotUsed rows are never probed, and each Kiosk or Calendar row is
                // probed in turn.
                if (!ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Kiosk) && !ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Calendar)) continue;
                var outcome = PcDisplayHost.CheckTouch(this, display);
                // Only a Kiosk monitor's result counts for the Kiosk touch check.
                if (ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Kiosk)) _kioskTouchOk = outcome == PcTouchProbe.Ok;
                // An Ok outcome shows no message. Only wrong-monitor and mouse-like taps open a
                // result dialog.
                if (outcome == PcTouchProbe.WrongMonitor)
                    FormPcDisplayTouchResult.Show(this, Strings.Get("PcDisplays_TapWrong"));
                else if (outcome == PcTouchProbe.MouseLike)
                    FormPcDisplayTouchResult.Show(this, Strings.Get("PcDisplays_MouseLike"));
            }
        }

        // ---- Row helpers ----------------------------------------------------------

        /// <summary>The roles the dropdowns show right now.</summary>
        private List<PcDisplayChoice> CurrentChoices()
        {
            // Non-Kiosk rows always report touch as confirmed, and every Kiosk row shares the
            // single _kioskTouchOk flag.
            var result = new List<PcDisplayChoice>();
            if (_displayRows == null) return result;
            foreach (Control ctl in _displayRows.Controls)
            {
                if (ctl is not Panel row || row.Tag is not LiveDisplay display) continue;
                var role = SelectedRole(row);
                result.Add(new PcDisplayChoice
                {
                    Role = role,
                    KioskTouchConfirmed = !ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Kiosk) || _kioskTouchOk,
                    Identity = display.Identity
                });
            }
            return result;
        }

        /// <summary>One physical output: number, name, size, touch badge, and its
        /// dropdown - Staff, Kiosk, Calendar, or Not used here.</summary>
        private void AddRow(LiveDisplay display, string role)
        {
            if (_displayRows == null) return;
            // The Tag carries the LiveDisplay, and save, touch check and CurrentChoices find rows
            // through it.
            var row = new Panel { Size = new Size(880, 36), Tag = display };
            // Number 0 is shown as a dash, which marks a saved monitor that is not connected.
            row.Controls.Add(new Label { Text = display.Number > 0 ? display.Number.ToString(CultureInfo.CurrentCulture) : "—", Location = new Point(0, 6), Size = new Size(36, 24) });
            row.Controls.Add(new Label { Text = display.FriendlyName, Location = new Point(40, 6), Size = new Size(280, 24) });
            row.Controls.Add(new Label { Text = display.Resolution, Location = new Point(330, 6), Size = new Size(120, 24) });
            if (display.Touch)
                row.Controls.Add(new Label { Text = Strings.Get("PcDisplays_TouchBadge"), Location = new Point(460, 6), Size = new Size(80, 24) });
            // DropDownList limits the choice to the four items below.
            var combo = new ComboBox { Name = "ComboDisplayRole", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(550, 2), Size = new Size(220, 28) };
            LorleVelToolTips.Set(combo, "ApplicationSettings_ComboDisplayRole_ToolTip", false);
            // The item order must match RoleIndex: Staff 0, Kiosk 1, Calendar 2, NotUsed 3.
            combo.Items.Add(new RoleItem("Staff", Strings.Get("PcDisplays_RoleStaff")));
            combo.Items.Add(new RoleItem("Kiosk", Strings.Get("PcDisplays_RoleKiosk")));
            combo.Items.Add(new RoleItem("Calendar", Strings.Get("PcDisplays_RoleCalendar")));
            combo.Items.Add(new RoleItem("NotUsed", Strings.Get("PcDisplays_RoleUnused")));
            combo.SelectedIndex = RoleIndex(role);
            row.Controls.Add(combo);
            _displayRows.Controls.Add(row);
        }

        /// <summary>
        /// Kiosk and Calendar are tested through IsRole. "notused" maps to 3 because case is
        /// ignored, and any other value, including null, falls back to Staff at index 0.
        /// </summary>
        private static int RoleIndex(string role)
        {
            if (ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Kiosk)) return 1;
            if (ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Calendar)) return 2;
            return string.Equals(role, "NotUsed", StringComparison.OrdinalIgnoreCase) ? 3 : 0;
        }

        /// <summary>
        /// This takes the first combo holding a RoleItem in the row, so a row without one reads as
        /// Staff.
        /// </summary>
        private static string SelectedRole(Panel row)
        {
            foreach (Control ctl in row.Controls)
                if (ctl is ComboBox combo && combo.SelectedItem is RoleItem item) return item.Code;
            return "Staff";
        }

        /// <summary>What is running right now, in plain words.</summary>
        private static string StatusFrom(ThisPcDisplaysConfig config)
        {
            // A monitor is listed only when its role's process is running, so two Kiosk monitors
            // with Kiosk running both appear.
            var running = new List<RolePlacement>();
            foreach (var monitor in config.Monitors)
            {
                if (ThisPcDisplaysConfig.IsRole(monitor.Role, PcDisplayRole.Kiosk) && PcDisplayHost.IsRoleProcessRunning(PcDisplayRole.Kiosk))
                    running.Add(new RolePlacement { Role = PcDisplayRole.Kiosk, FriendlyName = monitor.FriendlyName });
                if (ThisPcDisplaysConfig.IsRole(monitor.Role, PcDisplayRole.Calendar) && PcDisplayHost.IsRoleProcessRunning(PcDisplayRole.Calendar))
                    running.Add(new RolePlacement { Role = PcDisplayRole.Calendar, FriendlyName = monitor.FriendlyName });
            }
            if (running.Count == 0) return Strings.Get("PcDisplays_NoneRunning");
            // Each running placement becomes its own localized sentence, and the sentences are
            // joined with commas.
            return string.Join(", ", running.Select(item => string.Format(CultureInfo.CurrentCulture,
                Strings.Get(item.Role == PcDisplayRole.Kiosk ? "PcDisplays_RunningKiosk" : "PcDisplays_RunningCalendar"),
                item.FriendlyName)));
        }

        /// <summary>Engine validation strings → translated sentences, joined for the
        /// validation label.</summary>
        private static string JoinIssues(IEnumerable<string> english)
        {
            var lines = new List<string>();
            // Each engine message is mapped to a resource key first and then translated, one line
            // per issue.
            foreach (var item in english) lines.Add(Strings.Get(PcDisplayIssues.Key(item)));
            return string.Join(Environment.NewLine, lines);
        }

        private void SetStatus(string text) { if (_displayStatus != null) _displayStatus.Text = text; }
        private void SetValidation(string text) { if (_displayValidation != null) _displayValidation.Text = text; }

        /// <summary>
        /// Sample identities differ only by serial, for example SAMPLE3 for row 3. Bounds is a
        /// non-zero 800 by 600.
        /// </summary>
        private static LiveDisplay Sample(string name, string resolution, bool touch, int number)
            => new()
            {
                Number = number,
                FriendlyName = name,
                Resolution = resolution,
                Touch = touch,
                Bounds = new System.Drawing.Rectangle(0, 0, 800, 600),
                Identity = EdidIdentity.Create("DEL", "U2422H", "SAMPLE" + number.ToString(CultureInfo.InvariantCulture), string.Empty)
            };

        /// <summary>A copy of the schedule, so validating and saving leave the card's
        /// own schedule untouched.</summary>
        private static PcDisplaySchedule CopySchedule(PcDisplaySchedule source) => new()
        {
            Enabled = source.Enabled,
            BlankRoles = new List<string>(source.BlankRoles),
            On = source.On.ConvertAll(row => new PcDisplayHours { Days = new List<string>(row.Days), From = row.From, To = row.To })
        };

        /// <summary>Every button in the card is the rounded pill.</summary>
        private static RockPillButton Pill(string name, string key, int left, int top, int width)
        {
            // Every pill is 44 px high with centred text, and only the width varies.
            var button = new RockPillButton
            {
                Name = name,
                Text = Strings.Get(key),
                Location = new Point(left, top),
                Size = new Size(width, 44),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 11F)
            };
            // All pills share one tooltip key.
            LorleVelToolTips.Set(button, "ApplicationSettings_Pill_ToolTip", false);
            return button;
        }

        /// <summary>One of the card's per-PC choices.</summary>
        private static RockToggle ToggleAt(string key, int left, int top)
        {
            var toggle = new RockToggle
            {
                Text = Strings.Get(key),
                Location = new Point(left, top),
                Size = new Size(280, 48),
                Font = new Font("Segoe UI Semibold", 11F)
            };
            // All toggles share one tooltip key and a fixed 280 by 48 size.
            LorleVelToolTips.Set(toggle, "ApplicationSettings_ToggleAt_ToolTip", false);
            return toggle;
        }

        // ---- First-time giver thank-you -------------------------------------------
        private void AddFirstGiftCard()
        {
            // Move Stripe Giving below the new card.
            GroupBoxStripeGiving.Location = new Point(8, 1090);

            // The card runs from 8 to 1088, and the Stripe group is moved to 1090, just below it.
            _firstGiftCard = new RockCardPanel
            {
                Name = "CardFirstGiftThanks",
                Title = Strings.Get("FirstGift_CardTitle"),
                Location = new Point(8, 8),
                Size = new Size(1008, 1080)
            };
            // The settings control sits below the card's title area.
            _firstGiftSettings = new FirstGiftThanksSettingsControl { Location = new Point(12, 44) };
            _firstGiftCard.Controls.Add(_firstGiftSettings);
            TabPageOfferingSettings.Controls.Add(_firstGiftCard);
            // The minimum scroll height of 1400 makes room for the tall card plus the Stripe
            // group.
            TabPageOfferingSettings.AutoScrollMinSize = new Size(0, 1400);
        }
        private void ShowOfferingGivingSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // The card is built on first use only, and later clicks reuse it.
                if (_firstGiftCard == null) AddFirstGiftCard();
                // The outer tab is selected before the inner one so the offering page is visible
                // before scrolling.
                TabsSettings.SelectedTab = TabPageAccounts;
                TabsAccounts.SelectedTab = TabPageOfferingSettings;
                if (_firstGiftCard != null)
                    TabPageOfferingSettings.ScrollControlIntoView(_firstGiftCard);
                // Pin the capture language while the settings are open.
                FormManualScreenshotCapture.PinCaptureLanguage();
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the click never raises an error to the
                // user.
                SimpleFileLogger.LogError("First-time giver thank-you did not open for the picture.", ex);
            }
        }

        // ---- The hardware-video choice -------------------------------------------

        private void AddHardwareVideoToggle()
        {
            // The toggle starts checked until ShowHardwareVideoToggle loads the saved preference.
            _hardwareVideo = new RockToggle
            {
                Name = "ToggleHardwareVideo",
                Text = Strings.Get("ApplicationSettings_ToggleHardwareVideo_Text"),
                Checked = true,
                BackColor = RockTheme.Card,
                ForeColor = Color.Black,
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new Point(536, 120),
                Size = new Size(420, 48)
            };
            LorleVelToolTips.Set(_hardwareVideo, "ApplicationSettings_ToggleHardwareVideo_ToolTip", false);
            // Every user change goes to HardwareVideo_CheckedChanged.
            _hardwareVideo.CheckedChanged += HardwareVideo_CheckedChanged;
            CardDiagnostics.Controls.Add(_hardwareVideo);
        }

        private void ShowHardwareVideoToggle()
        {
            if (_hardwareVideo == null || UserSettings == null) return;
            // The flag stops the change handler from applying the preference while it is being
            // loaded. The finally block clears it even if the assignment throws.
            _loadingHardware = true;
            try { _hardwareVideo.Checked = UserSettings.UseHardwareVideoAcceleration; }
            finally { _loadingHardware = false; }
        }

        private void ReadHardwareVideoToggle()
        {
            if (_hardwareVideo == null || UserSettings == null) return;
            // This only writes the toggle back to the settings object; applying the choice happens
            // in the change handler.
            UserSettings.UseHardwareVideoAcceleration = _hardwareVideo.Checked;
        }

        /// <summary>The hardware-video choice, applied now: the graphics device follows
        /// it, and turning hardware off retires the shared WebView2 environment.</summary>
        private void HardwareVideo_CheckedChanged(object sender, EventArgs e)
        {
            // The handler skips programmatic loads, so only user changes reach the graphics
            // device.
            if (_loadingHardware || _hardwareVideo == null) return;
            // The preference is applied on every change, but the shared WebView2 environment is
            // retired only when hardware is turned off.
            GraphicsDeviceSession.Current.ApplyPreference(_hardwareVideo.Checked);
            if (!_hardwareVideo.Checked)
                SharedWebViewEnvironment.Retire();
        }
    }
}
