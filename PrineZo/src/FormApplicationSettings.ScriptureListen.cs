/*
 * Builds a settings card that lists the microphones, keeps the saved choice selected, shows a live
 * input level and runs a short speech test; a second part adds a sign-in security tab to the
 * accounts tabs. Device listing, opening the microphone and the test all run on pool threads, and
 * every result goes back to the UI thread through BeginInvoke, which is dropped once the form is
 * disposed or has no handle. The _scriptureBinding flag is set whenever the code itself fills the
 * list, selects an item or saves the choice, so selection and settings events from those steps are
 * ignored. A test takes over the microphone while it runs and restarts the level meter when it
 * ends.
 */
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The live scripture input card.
    /// </summary>
    public partial class FormApplicationSettings
    {
        private void AddScriptureListenCard()
        {
            // One font object is shared by the labels and the combo box.
            var labelFont = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);

            // Scripture sits below Live Stream Mailbox when that card is there.
            int top = GroupBoxLiveStreamMailbox != null ? GroupBoxLiveStreamMailbox.Bottom + 12 : groupBox3.Bottom + 12;
            GroupBoxScriptureListen = new PrineZo.UI.RockCardPanel
            {
                Name = "GroupBoxScriptureListen",
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, top),
                Size = new Size(1016, 230),
                Title = Strings.Get("ApplicationSettings_GroupBoxScriptureListen_Title")
            };

            LabelScriptureListenInput = new Label
            {
                Name = "LabelScriptureListenInput",
                AutoSize = false,
                AutoEllipsis = true,
                BackColor = PrineZo.UI.RockTheme.Card,
                ForeColor = PrineZo.UI.RockTheme.Label,
                Font = labelFont,
                Location = new Point(20, 48),
                Size = new Size(700, 24),
                Text = Strings.Get("ApplicationSettings_LabelScriptureListenInput_Text")
            };

            // DropDownList means the user can only choose a listed device and cannot type a name.
            ComboScriptureListen = new ComboBox
            {
                Name = "ComboScriptureListen",
                DropDownStyle = ComboBoxStyle.DropDownList,
                BackColor = Color.White,
                ForeColor = Color.Black,
                Font = labelFont,
                Location = new Point(20, 78),
                Size = new Size(460, 32)
            };

            ButtonScriptureListenTest = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonScriptureListenTest",
                Text = Strings.Get("ScriptureListen_Test"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 12F),
                Location = new Point(850, 76),
                Size = new Size(146, 36)
            };

            // Starts at level 0 until the first meter callback arrives.
            LabelScriptureListenLevel = new Label
            {
                Name = "LabelScriptureListenLevel",
                AutoSize = false,
                BackColor = PrineZo.UI.RockTheme.Card,
                ForeColor = Color.FromArgb(17, 17, 17),
                Font = labelFont,
                Location = new Point(490, 80),
                Size = new Size(150, 28),
                Text = Strings.Get("ScriptureListen_Level") + " 0"
            };

            // The 0 to 100 range matches the clamp in OnScriptureMeter.
            ProgressScriptureListen = new ProgressBar
            {
                Name = "ProgressScriptureListen",
                Minimum = 0,
                Maximum = 100,
                Style = ProgressBarStyle.Continuous,
                Location = new Point(644, 86),
                Size = new Size(196, 18)
            };

            LabelScriptureListenStatus = new Label
            {
                Name = "LabelScriptureListenStatus",
                AutoSize = false,
                AutoEllipsis = true,
                BackColor = PrineZo.UI.RockTheme.Card,
                ForeColor = Color.Black,
                Font = labelFont,
                Location = new Point(20, 164),
                Size = new Size(970, 52),
                Text = Strings.Get("ScriptureListen_Listing")
            };

            GroupBoxScriptureListen.Controls.Add(LabelScriptureListenInput);
            GroupBoxScriptureListen.Controls.Add(ComboScriptureListen);
            GroupBoxScriptureListen.Controls.Add(ButtonScriptureListenTest);
            GroupBoxScriptureListen.Controls.Add(LabelScriptureListenLevel);
            GroupBoxScriptureListen.Controls.Add(ProgressScriptureListen);
            GroupBoxScriptureListen.Controls.Add(LabelScriptureListenStatus);
            PanelFiles.Controls.Add(GroupBoxScriptureListen);

            LorleVelToolTips.Set(GroupBoxScriptureListen, "ApplicationSettings_GroupBoxScriptureListen_ToolTip");
            LorleVelToolTips.Set(LabelScriptureListenInput, "ApplicationSettings_LabelScriptureListenInput_ToolTip");
            LorleVelToolTips.Set(ComboScriptureListen, "ApplicationSettings_ComboScriptureListen_ToolTip");
            LorleVelToolTips.Set(ButtonScriptureListenTest, "ApplicationSettings_ButtonScriptureListenTest_ToolTip");
            LorleVelToolTips.Set(LabelScriptureListenLevel, "ApplicationSettings_LabelScriptureListenLevel_ToolTip");
            LorleVelToolTips.Set(ProgressScriptureListen, "ApplicationSettings_ProgressScriptureListen_ToolTip");
            LorleVelToolTips.Set(LabelScriptureListenStatus, "ApplicationSettings_LabelScriptureListenStatus_ToolTip");

            // Changes made by the code itself are filtered out in the handler through
            // _scriptureBinding.
            ComboScriptureListen.SelectedIndexChanged += (_, _) => OnScriptureDevicePicked();
            ButtonScriptureListenTest.Click += (_, _) => BeginScriptureTest();

            // These handlers are removed again in Disposed, so the hub and the settings never call
            // into a disposed form.
            ScriptureCaptureHub.Failed += OnScriptureCaptureFailed;
            ScriptureListenSettings.Changed += OnScriptureSettingsChanged;

            // If the background listing finished before the window handle existed, it could not
            // post its result, so the stored list is shown here.
            Load += (_, _) =>
            {
                if (_pendingScriptureDevices != null)
                {
                    ShowScriptureDevices(_pendingScriptureDevices);
                }
            };

            // ApplySavedScriptureDevice starts the meter only when the form is visible, so a
            // device chosen before the form was shown starts its meter here.
            Shown += (_, _) =>
            {
                if (ComboScriptureListen?.SelectedItem is ScriptureCaptureDevice)
                {
                    StartScriptureMeter();
                }
            };

            // Cancels a running test and releases the microphone that this form holds in the hub.
            Disposed += (_, _) =>
            {
                ScriptureListenSettings.Changed -= OnScriptureSettingsChanged;
                ScriptureCaptureHub.Failed -= OnScriptureCaptureFailed;
                _scriptureTest?.Cancel();
                StopScriptureMeter();
            };

            // The microphones are listed in the background, so the form opens at once with the rows still empty.
            LoadScriptureDevices();
        }

        /// <summary>
        /// Lists the microphones off the UI thread and hands them to the form with BeginInvoke,
        /// but only if its window is still there to take the answer.
        /// </summary>
        private void LoadScriptureDevices()
        {
            Task.Run(() =>
            {
                // The listing is bounded so a slow audio stack cannot hold this page up.
                IReadOnlyList<ScriptureCaptureDevice> devices = ScriptureCaptureDevices.ListWithin(TimeSpan.FromSeconds(4));
                // Stored before the checks below so that the Load handler can show the list when
                // there is no handle yet to post to.
                _pendingScriptureDevices = devices;
                if (IsDisposed)
                {
                    return;
                }
                // With no handle, nothing is posted here, and the Load handler shows the stored
                // list instead.
                if (IsHandleCreated)
                {
                    try
                    {
                        BeginInvoke(new Action(() => ShowScriptureDevices(devices)));
                    }
                    catch (InvalidOperationException)
                    {
                        // The form closed while the microphones were being listed.
                    }
                }
            });
        }

        private void ShowScriptureDevices(IReadOnlyList<ScriptureCaptureDevice> devices)
        {
            // Can run after disposal when a post was queued just before the form closed.
            if (IsDisposed || ComboScriptureListen == null || LabelScriptureListenStatus == null)
            {
                return;
            }

            // A private copy is kept because ApplySavedScriptureDevice searches it by id.
            _scriptureDevices = new List<ScriptureCaptureDevice>(devices);
            // Clearing and refilling the items raises SelectedIndexChanged, and the flag keeps
            // that from saving a choice.
            _scriptureBinding = true;
            try
            {
                ComboScriptureListen.Items.Clear();
                foreach (ScriptureCaptureDevice device in _scriptureDevices)
                {
                    ComboScriptureListen.Items.Add(device);
                }
            }
            finally
            {
                _scriptureBinding = false;
            }

            // Filling the items clears any selection, so the saved device is selected again
            // afterward.
            ApplySavedScriptureDevice();
        }

        /// <summary>
        /// Puts the saved microphone on screen. If it cannot be found the status line says so instead.
        /// </summary>
        private void ApplySavedScriptureDevice()
        {
            if (ComboScriptureListen == null || LabelScriptureListenStatus == null)
            {
                return;
            }

            (string Id, string Name) = ScriptureListenSettings.Read();
            // Ids are compared exactly and case-sensitively; FindIndex gives -1 when no listed
            // device has the saved id.
            int index = _scriptureDevices.FindIndex(device => string.Equals(device.Id, Id, StringComparison.Ordinal));
            _scriptureBinding = true;
            try
            {
                // An index of -1 clears the selection, and the flag stops this change from saving
                // anything.
                ComboScriptureListen.SelectedIndex = index;
            }
            finally
            {
                _scriptureBinding = false;
            }

            if (index < 0)
            {
                // The meter is stopped because the form no longer shows a selected device for it.
                StopScriptureMeter();
                // Three cases: a saved name of "Desk Mic" that is not listed gives the missing
                // message with that name; no saved name and no devices gives the no-devices
                // message; no saved name with devices listed leaves the line blank.
                LabelScriptureListenStatus.Text = Name.Length > 0 ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_DeviceMissing"), Name) : _scriptureDevices.Count == 0 ? Strings.Get("ScriptureListen_NoDevices") : string.Empty;
                if (Name.Length > 0)
                {
                    SimpleFileLogger.LogWarning("Live scripture device missing. " + Name + ".");
                }
                return;
            }

            LabelScriptureListenStatus.Text = string.Empty;
            // A hidden form does not open the microphone; the Shown handler starts it later.
            if (Visible)
            {
                StartScriptureMeter();
            }
        }

        /// <summary>
        /// The saved input changed. Follow it so the pages agree.
        /// </summary>
        private void OnScriptureSettingsChanged()
        {
            // Changed can be raised from any thread, so the work is queued onto the UI thread.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            try
            {
                BeginInvoke(new Action(() =>
                {
                    if (_scriptureBinding)
                    {
                        // This page is setting the choice itself.
                        return;
                    }
                    // Selects the newly saved device, which also starts the meter or shows the
                    // missing message.
                    ApplySavedScriptureDevice();
                }));
            }
            catch (InvalidOperationException)
            {
                // The form closed between the handle test and this hand-off.
            }
        }

        /// <summary>
        /// A person chose a microphone. Save it and start the meter on it.
        /// </summary>
        private void OnScriptureDevicePicked()
        {
            // Ignores changes made by the code itself and a cleared selection.
            if (_scriptureBinding || !(ComboScriptureListen?.SelectedItem is ScriptureCaptureDevice device))
            {
                return;
            }

            // The flag is up while Save runs, so a Changed event raised during it is ignored.
            _scriptureBinding = true;
            try
            {
                ScriptureListenSettings.Save(device.Id, device.Name);
            }
            finally
            {
                _scriptureBinding = false;
            }

            if (LabelScriptureListenStatus != null)
            {
                LabelScriptureListenStatus.Text = string.Empty;
            }
            // Opens the newly chosen device so the meter follows it.
            StartScriptureMeter();
        }

        /// <summary>
        /// Opens the microphone and lets the session publish its level to the meter.
        /// </summary>
        private void StartScriptureMeter()
        {
            // The id and name are read here on the UI thread, because the pool thread below must
            // not touch the combo box.
            if (IsDisposed || !(ComboScriptureListen?.SelectedItem is ScriptureCaptureDevice device))
            {
                return;
            }

            string id = device.Id;
            string name = device.Name;
            // The outer task waits on the inner one, so neither this form nor the thread that
            // asked is blocked while the device opens.
            Task.Run(() =>
            {
                try
                {
                    // Opening can block, so it gets five seconds before the page says it timed out.
                    Task open = Task.Run(() => { ScriptureCaptureHub.Listen(this, id, OnScriptureMeter); });
                    // After five seconds the page reports a timeout, but the inner task is not
                    // cancelled. If Listen throws before then, Wait rethrows it wrapped in an
                    // AggregateException, which the catch below logs and shows.
                    bool ready = open.Wait(TimeSpan.FromSeconds(5));
                    if (!ready)
                    {
                        SimpleFileLogger.LogWarning("Live scripture device did not open in time. " + name + ".");
                        PostScripture(() => ShowScriptureProblem(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_OpenTimeout"), name)));
                        return;
                    }

                    // Reached only after the task has completed, so this confirms the open before
                    // it is logged.
                    open.GetAwaiter().GetResult();
                    SimpleFileLogger.LogInfo("Live scripture device opened. " + name + ".");
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Live scripture device did not open. " + name + ". " + exception.Message, exception);
                    PostScripture(() => ShowScriptureProblem(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_DeviceMissing"), name)));
                }
            });
        }

        private void StopScriptureMeter()
        {
            // Released on a pool thread without waiting, so closing or switching devices does not
            // block the UI on the audio stack.
            Task.Run(() => ScriptureCaptureHub.Unlisten(this));
        }

        /// <summary>
        /// The microphone stopped or could not be reopened. The page says which one.
        /// </summary>
        private void OnScriptureCaptureFailed(Exception exception)
        {
            ScriptureCaptureDevice device = ComboScriptureListen?.SelectedItem as ScriptureCaptureDevice;
            // With nothing selected, the exception's message is shown in place of a device name.
            string name = device != null ? device.Name : exception.Message;
            PostScripture(() => ShowScriptureProblem(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_DeviceMissing"), name)));
        }

        /// <summary>
        /// Shows the microphone level on the meter.
        /// </summary>
        private void OnScriptureMeter(float[] samples, int level)
        {
            // The ProgressBar throws for values outside 0 to 100, so a level of 130 shows as 100
            // and -5 shows as 0.
            int shown = Math.Clamp(level, 0, 100);
            PostScripture(() =>
            {
                if (ProgressScriptureListen == null || LabelScriptureListenLevel == null)
                {
                    return;
                }
                ProgressScriptureListen.Value = shown;
                LabelScriptureListenLevel.Text = Strings.Get("ScriptureListen_Level") + " " + shown.ToString(System.Globalization.CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// Test can take a while, so the button cannot be pressed again while it is still listening.
        /// </summary>
        private void BeginScriptureTest()
        {
            // _scriptureTesting stays set from the start of a test until EndScriptureTest, so a
            // second click is ignored.
            if (_scriptureTesting || ButtonScriptureListenTest == null || LabelScriptureListenStatus == null)
            {
                return;
            }

            if (!(ComboScriptureListen?.SelectedItem is ScriptureCaptureDevice device))
            {
                // With no device selected, the status names the saved device as missing, or asks
                // for a device when none was ever saved.
                string remembered = ScriptureListenSettings.Read().DeviceName;
                LabelScriptureListenStatus.Text = remembered.Length > 0 ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_DeviceMissing"), remembered) : Strings.Get("ScriptureListen_NoDevice");
                return;
            }

            var transcriber = new ChurchScriptureTranscriber();
            // The check runs before any audio is opened, so a missing key never takes over the
            // microphone.
            if (!transcriber.KeyReady)
            {
                // Logged so a test that sends nothing can be told apart from a silent microphone.
                SimpleFileLogger.LogWarning("Live scripture speech request was not sent. Accounts, AI Services has no xAI key.");
                LabelScriptureListenStatus.Text = Strings.Get("ScriptureListen_NeedKey");
                return;
            }

            _scriptureTesting = true;
            ButtonScriptureListenTest.Enabled = false;
            LabelScriptureListenStatus.Text = Strings.Get("ScriptureListen_Testing");
            SimpleFileLogger.LogInfo("Live scripture test started. Device " + device.Name + ".");
            // Any earlier token source is cancelled before the new one replaces it, and the
            // Disposed handler cancels this one.
            _scriptureTest?.Cancel();
            var life = new System.Threading.CancellationTokenSource();
            _scriptureTest = life;

            string id = device.Id;
            string name = device.Name;
            // Progress<int> captures the UI synchronization context when it is created here, so
            // these updates run on the UI thread.
            var progress = new Progress<int>(shown =>
            {
                if (ProgressScriptureListen == null || LabelScriptureListenLevel == null)
                {
                    return;
                }
                ProgressScriptureListen.Value = Math.Clamp(shown, 0, 100);
                LabelScriptureListenLevel.Text = Strings.Get("ScriptureListen_Level") + " " + shown.ToString(System.Globalization.CultureInfo.InvariantCulture);
            });

            Task.Run(async () =>
            {
                try
                {
                    // ConfigureAwait(false) lets the rest run on the pool, and the result goes
                    // back to the UI thread through PostScripture.
                    string heard = await ScriptureListenProbe.HearAsync(id, transcriber, progress, life.Token).ConfigureAwait(false);
                    PostScripture(() => ShowScriptureHeard(heard));
                }
                catch (TimeoutException)
                {
                    SimpleFileLogger.LogWarning("Live scripture device did not open in time. " + name + ".");
                    PostScripture(() => ShowScriptureProblem(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_OpenTimeout"), name)));
                }
                catch (Exception exception) when (!(exception is OperationCanceledException))
                {
                    SimpleFileLogger.LogError("Live scripture test failed. " + name + ". " + exception.Message, exception);
                    PostScripture(() => ShowScriptureProblem(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_DeviceMissing"), name)));
                }
                finally
                {
                    // Posted on success, failure and cancellation alike, so the button is always
                    // enabled again while the form is alive.
                    PostScripture(EndScriptureTest);
                }
            });
        }

        private void ShowScriptureHeard(string heard)
        {
            if (LabelScriptureListenStatus == null)
            {
                return;
            }

            // Null and whitespace-only results both count as silence.
            string text = (heard ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                LabelScriptureListenStatus.Text = Strings.Get("ScriptureListen_TestSilent");
                SimpleFileLogger.LogInfo("Live scripture test heard nothing.");
                return;
            }

            // The trimmed text is placed into the localized heard message.
            LabelScriptureListenStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ScriptureListen_TestHeard"), text);
            SimpleFileLogger.LogInfo("Live scripture test heard. " + text);
        }

        private void ShowScriptureProblem(string message)
        {
            if (LabelScriptureListenStatus != null)
            {
                LabelScriptureListenStatus.Text = message;
            }
        }

        private void EndScriptureTest()
        {
            _scriptureTesting = false;
            if (ButtonScriptureListenTest != null)
            {
                ButtonScriptureListenTest.Enabled = true;
            }
            // The meter is not restarted on a hidden or disposed form.
            if (!IsDisposed && Visible)
            {
                // Test owned the microphone while it ran. Put the meter back on it.
                StartScriptureMeter();
            }
        }

        private void PostScripture(Action action)
        {
            // BeginInvoke needs a live window handle, so work for a closed or not yet created form
            // is dropped.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            // BeginInvoke hands the work to the UI thread without waiting for it.
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The form closed between the handle test and this hand-off.
            }
        }
    }

    /// <summary>
    /// The sign-in security tab under the accounts tabs.
    /// </summary>
    public partial class FormApplicationSettings
    {
        /// <summary>
        /// Adds the sign-in security tab with its card below the website sign-in codes.
        /// </summary>
        private void AddSignInSecurityCard()
        {
            // The tabs are given a fixed size of 168 by 36 for every accounts tab.
            TabsAccounts.ItemSize = new Size(168, 36);

            _signInSecurityPage = new TabPage
            {
                Name = "TabPageSignInSecurity",
                Text = Strings.Get("SignInSecurity_Tab"),
                BackColor = PrineZo.UI.RockTheme.Page,
                Padding = new Padding(12),
                AutoScroll = true
            };
            LorleVelToolTips.Set(_signInSecurityPage, "ApplicationSettings_TabPageSignInSecurity_ToolTip");

            // This location is replaced once the sign-in codes section reports where it ends.
            _signInSecurityCard = new PrineZo.UI.RockCardPanel
            {
                Name = "CardSignInSecurity",
                Title = Strings.Get("SignInSecurity_CardTitle"),
                Location = new Point(16, 16),
                Size = new Size(980, 240)
            };

            _signInSecurityBody = new Label
            {
                Name = "LabelSignInSecurityBody",
                Text = Strings.Get("SignInSecurity_CardBody"),
                Font = new Font("Segoe UI", 12F),
                ForeColor = PrineZo.UI.RockTheme.Label,
                AutoEllipsis = false,
                Location = new Point(16, 48),
                Size = new Size(940, 72)
            };

            // A second, fixed-height note sits below the body text inside the card.
            _signInSecurityRoles = new Label
            {
                Name = "LabelSignInSecurityRoles",
                Text = Strings.Get("SignInSecurity_RolesNote"),
                Font = new Font("Segoe UI", 12F),
                ForeColor = PrineZo.UI.RockTheme.Label,
                AutoEllipsis = false,
                Location = new Point(16, 124),
                Size = new Size(940, 48)
            };

            _signInSecurityOpen = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonSignInSecurity",
                Text = Strings.Get("SignInSecurity_Open"),
                Font = new Font("Segoe UI Semibold", 12F),
                Location = new Point(16, 180),
                Size = new Size(320, 44),
                CenterText = true,
                IsLight = true
            };
            LorleVelToolTips.Set(_signInSecurityOpen, "ApplicationSettings_ButtonSignInSecurity_ToolTip");
            _signInSecurityOpen.Click += ButtonSignInSecurity_Click;

            _signInSecurityCard.Controls.Add(_signInSecurityBody);
            _signInSecurityCard.Controls.Add(_signInSecurityRoles);
            _signInSecurityCard.Controls.Add(_signInSecurityOpen);

            // The sign-in codes section is given the page first and returns the top for this card,
            // so the card sits below it.
            int cardTop = AddWebsiteSignInCodes(_signInSecurityPage);
            _signInSecurityCard.Location = new Point(16, cardTop);

            _signInSecurityPage.Controls.Add(_signInSecurityCard);
            // The page is added after the existing accounts tabs, so it appears last.
            TabsAccounts.TabPages.Add(_signInSecurityPage);
        }
    }
}
