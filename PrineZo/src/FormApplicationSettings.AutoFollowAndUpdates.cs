/*
 * Builds two settings cards inside the application settings form and adds a handful of button
 * handlers. The first card is for auto-follow: it sits below the kiosk controls and edits a
 * `_followSettings` object loaded from storage, with `_followDeviceNames` mirroring the device
 * combo. A `PresenterFollowAudio` listener drives the level meter and is restarted whenever the
 * device changes. The test button records four seconds from that listener and sends the audio for
 * transcription. The second card, below the diagnostics card, edits the after-hours update window:
 * `ShowAutoUpdateSettings` fills its controls, `PutAutoUpdateSettings` stores them, and
 * `RefreshAutoUpdateStatus` keeps the warning text and enabled state in step. The remaining
 * handlers open the backup, password and key dialogs, or show them as screenshot samples.
 */
using System.Globalization;

namespace PrineZo;

public partial class FormApplicationSettings : Form
{
  /// <summary>
  /// Places the card 24 pixels below the lowest bottom edge of the controls already in
  /// `PanelKiosk`. For example, children ending at 500 put it at y 524, and with no children it
  /// sits at 24. Controls added to `PanelKiosk` after this call are not taken into account.
  /// </summary>
  private void AddAutoFollowCard()
  {
    int startY = 0;
    foreach (Control control in PanelKiosk.Controls)
    {
      startY = Math.Max(startY, control.Bottom);
    }

    Panel panel = new Panel
    {
      Name = "PanelAutoFollow",
      Location = new Point(16, startY + 24),
      Size = new Size(940, 680),
      BackColor = PrineZo.UI.RockTheme.Page
    };
    panel.Controls.Add(FollowLabel("LabelAutoFollowTitle", "Presenter_AutoFollowCard", 12, 8, 900, 32, true));
    panel.Controls.Add(FollowLabel("LabelAutoFollowIntro", "Presenter_AutoFollowIntro", 12, 44, 900, 100, false));
    panel.Controls.Add(FollowLabel("LabelAutoFollowDevice", "Presenter_AutoFollowDevice", 12, 152, 900, 28, true));
    _followDevice = new ComboBox
    {
      Name = "ComboAutoFollowDevice",
      DropDownStyle = ComboBoxStyle.DropDownList,
      Font = new Font("Segoe UI", 12F),
      ForeColor = Color.Black,
      BackColor = Color.White,
      Location = new Point(12, 184),
      Size = new Size(520, 32)
    };
    PrineZo.UI.LorleVelToolTips.Set(_followDevice, "Presenter_AutoFollowDevice_ToolTip");
    // Device changes go through `FollowDeviceChanged`, which does nothing while `_followLoading`
    // is set, so filling the list from code does not restart the meter.
    _followDevice.SelectedIndexChanged += (_, _) => FollowDeviceChanged();
    panel.Controls.Add(_followDevice);
    _followMeter = new PresenterLevelMeter
    {
      Name = "MeterAutoFollow",
      Font = new Font("Segoe UI Semibold", 11F),
      Location = new Point(548, 184),
      Size = new Size(360, 32)
    };
    PrineZo.UI.LorleVelToolTips.Set(_followMeter, "Presenter_AutoFollowMeter_ToolTip");
    panel.Controls.Add(_followMeter);
    panel.Controls.Add(FollowPill("ButtonAutoFollowDevices", "Presenter_AutoFollowRefresh",
      "Presenter_AutoFollowRefresh_ToolTip", 12, 228, Color.FromArgb(29, 78, 216), RefreshFollowDevices));
    panel.Controls.Add(FollowLabel("LabelAutoFollowService", "Presenter_AutoFollowService", 12, 284, 900, 28, true));
    _followSpeech = new Label
    {
      Name = "LabelAutoFollowSpeech",
      Font = new Font("Segoe UI", 12F),
      ForeColor = Color.Black,
      BackColor = Color.White,
      Location = new Point(12, 316),
      Size = new Size(900, 88),
      TextAlign = ContentAlignment.MiddleLeft
    };
    PrineZo.UI.LorleVelToolTips.Set(_followSpeech, "Presenter_AutoFollowService_ToolTip");
    panel.Controls.Add(_followSpeech);
    // The lambda drops the returned task, so the click returns at once while the test goes on
    // across its awaits.
    panel.Controls.Add(FollowPill("ButtonAutoFollowTest", "Presenter_AutoFollowTest",
      "Presenter_AutoFollowTest_ToolTip", 12, 416, Color.FromArgb(124, 58, 237), () => TestFollowAsync()));
    _followResult = new Label
    {
      Name = "LabelAutoFollowResult",
      Font = new Font("Segoe UI", 12F),
      ForeColor = Color.Black,
      BackColor = Color.FromArgb(255, 210, 63),
      Location = new Point(250, 416),
      Size = new Size(660, 72),
      TextAlign = ContentAlignment.MiddleLeft
    };
    panel.Controls.Add(_followResult);
    panel.Controls.Add(FollowLabel("LabelAutoFollowOverride", "Presenter_AutoFollowOverride", 12, 500, 900, 28, true));
    _followOverride = new ComboBox
    {
      Name = "ComboAutoFollowOverride",
      DropDownStyle = ComboBoxStyle.DropDownList,
      Font = new Font("Segoe UI", 12F),
      ForeColor = Color.Black,
      BackColor = Color.White,
      Location = new Point(12, 532),
      Size = new Size(520, 32)
    };
    PrineZo.UI.LorleVelToolTips.Set(_followOverride, "Presenter_AutoFollowOverride_ToolTip");
    // Item order is relied on elsewhere: index 0 maps to "off" and index 1 to "pause" in both
    // `LoadAutoFollowCard` and `SaveAutoFollow`.
    _followOverride.Items.Add(Strings.Get("Presenter_OverrideOff"));
    _followOverride.Items.Add(Strings.Get("Presenter_OverridePause"));
    panel.Controls.Add(_followOverride);
    panel.Controls.Add(FollowPill("ButtonAutoFollowSave", "Presenter_AutoFollowSave",
      "Presenter_AutoFollowSave_ToolTip", 12, 580, Color.FromArgb(22, 163, 74), SaveAutoFollow));
    PanelKiosk.Controls.Add(panel);
    // Disposes any running listener when the form closes, so audio capture does not outlive the
    // window.
    FormClosed += (_, _) => StopFollowMeter();
    // Needs every combo and label field assigned above, since loading writes into them.
    LoadAutoFollowCard();
  }

  private void LoadAutoFollowCard()
  {
    // Replaces the in-memory settings with the stored ones; later edits collect in this object
    // until `SaveAutoFollow` writes it.
    _followSettings = PresenterAutoFollowSettings.Load();
    // Filling the devices may start the meter through `FollowDeviceChanged` before the override
    // choice is shown.
    RefreshFollowDevices();
    _followLoading = true;
    if (_followOverride != null)
      _followOverride.SelectedIndex = PresenterAutoFollowOverride.Normalize(_followSettings.Override) == "pause"
        ? 1 : 0;
    _followLoading = false;
    ShowFollowSpeech();
    if (_followResult != null) _followResult.Text = string.Empty;
  }

  private void ShowFollowSpeech()
  {
    if (_followSpeech == null) return;
    _followSpeech.Text = PresenterFollowSpeech.CurrentSentence();
  }

  private void RefreshFollowDevices()
  {
    if (_followDevice == null) return;
    _followLoading = true;
    // `_followDeviceNames` and the combo items stay index-aligned, except the no-device
    // placeholder, which is added only to the combo.
    _followDeviceNames.Clear();
    _followDevice.Items.Clear();
    IReadOnlyList<string> names = Array.Empty<string>();
    // Off Windows the list stays empty and the placeholder branch runs.
    if (OperatingSystem.IsWindows()) names = PresenterFollowAudio.DeviceNames();
    foreach (var name in names)
    {
      _followDeviceNames.Add(name);
      _followDevice.Items.Add(name);
    }
    // With no real device the meter is stopped and nothing is stored, so `_followSettings` keeps
    // whatever device it held until `KeepFollowDevice` runs.
    if (_followDevice.Items.Count == 0)
    {
      _followDevice.Items.Add(Strings.Get("Presenter_AutoFollowNoDevice"));
      _followDevice.SelectedIndex = 0;
      _followLoading = false;
      StopFollowMeter();
      return;
    }
    // The stored name wins, compared case-insensitively, then the stored index if in range, then
    // the first device. Example: name "Mic A" with list ["Mic B", "mic a"] gives 1; an absent name
    // with index 2 in a two-entry list gives 0.
    int selected = _followDeviceNames.FindIndex(name => string.Equals(name, _followSettings.DeviceName, StringComparison.OrdinalIgnoreCase));
    if (selected < 0 && _followSettings.DeviceIndex >= 0 && _followSettings.DeviceIndex < _followDeviceNames.Count)
      selected = _followSettings.DeviceIndex;
    // This fires `SelectedIndexChanged`, but `_followLoading` is still true, so the handler
    // returns; `FollowDeviceChanged` is then called once explicitly after the flag clears.
    _followDevice.SelectedIndex = selected < 0 ? 0 : selected;
    _followLoading = false;
    FollowDeviceChanged();
  }

  private void FollowDeviceChanged()
  {
    if (_followLoading) return;
    KeepFollowDevice();
    StartFollowMeter();
  }

  /// <summary>
  /// Copies the combo choice into `_followSettings`. An empty name list, the placeholder, or an
  /// out-of-range index all store -1 and an empty name, which `StartFollowMeter` and
  /// `TestFollowAsync` read as no device.
  /// </summary>
  private void KeepFollowDevice()
  {
    if (_followDevice == null || _followDeviceNames.Count == 0)
    {
      _followSettings.DeviceIndex = -1;
      _followSettings.DeviceName = string.Empty;
      return;
    }
    int i = _followDevice.SelectedIndex;
    if (i < 0 || i >= _followDeviceNames.Count)
    {
      _followSettings.DeviceIndex = -1;
      _followSettings.DeviceName = string.Empty;
      return;
    }
    _followSettings.DeviceIndex = i;
    _followSettings.DeviceName = _followDeviceNames[i];
  }

  private void SaveAutoFollow()
  {
    KeepFollowDevice();
    if (_followOverride != null)
      _followSettings.Override = _followOverride.SelectedIndex == 1 ? "pause"
        : "off";
    // Saves the whole object, including the device just kept, then shows the "saved" message.
    PresenterAutoFollowSettings.Save(_followSettings);
    ShowFollowSpeech();
    if (_followResult != null) _followResult.Text = Strings.Get("Presenter_AutoFollowSaved");
  }

  /// <summary>
  /// Checks run in order: device present, speech service ready, listener running. The first check
  /// to fail writes its message and ends the test.
  /// </summary>
  private async Task TestFollowAsync()
  {
    KeepFollowDevice();
    ShowFollowSpeech();
    if (_followResult == null) return;
    if (_followSettings.DeviceIndex < 0 || !OperatingSystem.IsWindows())
    {
      _followResult.Text = Strings.Get("Presenter_AutoFollowNoDevice");
      return;
    }
    var (choice, ai, _) = PresenterFollowSpeech.Current();
    // When the service is not ready, the result explains why, using the choice and the display
    // name of `ai`.
    if (!choice.Ready)
    {
      _followResult.Text = PresenterFollowSpeech.Sentence(choice, ai.DisplayName);
      return;
    }
    _followResult.Text = Strings.Get("Presenter_AutoFollowTesting");
    // Starts the meter only if no listener exists; the second check catches a start that failed or
    // was skipped.
    if (_followListen == null) StartFollowMeter();
    if (_followListen == null)
    {
      _followResult.Text = Strings.Get("Presenter_AutoFollowNoDevice");
      return;
    }
    // The four-second wait lets the form close meanwhile, so every await is followed by an
    // `IsDisposed` check before labels are touched.
    byte[] heard = await HearFollowWindowAsync();
    if (IsDisposed || _followResult == null) return;
    // `PresenterFollowSpeech.HeardNothing` decides whether the capture counts as silence; if so,
    // nothing is sent for transcription.
    if (PresenterFollowSpeech.HeardNothing(heard))
    {
      _followResult.Text = Strings.Get("Presenter_AutoFollowSilent");
      return;
    }
    try
    {
      // Wraps the raw PCM capture in a WAV container, passing 16000 as the sample rate.
      var (ok, text, note) = await PresenterFollowSpeech.TranscribeAsync(PresenterCloudSpeech.WavFromPcm(heard, 16000));
      if (IsDisposed || _followResult == null) return;
      if (!ok)
      {
        // A failure with a note shows the note; one without a note shows the generic cloud failure
        // text.
        _followResult.Text = string.IsNullOrEmpty(note) ? Strings.Get("Presenter_AutoFollowCloudFailed") : note;
        return;
      }
      // An empty transcript gives the "no words" text; otherwise the text fills the "heard" format
      // string.
      _followResult.Text = text.Length == 0 ? Strings.Get("Presenter_AutoFollowNoWords")
        : string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_AutoFollowHeard"), text);
    }
    catch (Exception ex)
    {
      // Only the exception message is logged; the user sees the generic cloud failure text if the
      // form still exists.
      SimpleFileLogger.LogWarning("Auto-follow test did not finish. " + ex.Message);
      if (!IsDisposed && _followResult != null)
        _followResult.Text = Strings.Get("Presenter_AutoFollowCloudFailed");
    }
  }

  /// <summary>
  /// Subscribes to `Samples` for four seconds and then joins the chunks in arrival order. Example:
  /// chunks of 3200 and 6400 bytes give a 9600-byte array, with the second copied at offset 3200.
  /// Without a listener it returns an empty array.
  /// </summary>
  private async Task<byte[]> HearFollowWindowAsync()
  {
    var listen = _followListen;
    if (listen == null) return Array.Empty<byte>();
    var pieces = new List<byte[]>();
    // The lock covers both adding and joining, so a chunk arriving while the array is built cannot
    // change the list mid-loop.
    void Collect(byte[] samples) { lock (pieces) pieces.Add(samples); }
    listen.Samples += Collect;
    try
    {
      await Task.Delay(TimeSpan.FromSeconds(4));
    }
    finally
    {
      // Unsubscribing in `finally` removes the handler even if the delay throws.
      listen.Samples -= Collect;
    }
    lock (pieces)
    {
      int total = 0;
      foreach (var piece in pieces) total += piece.Length;
      byte[] all = new byte[total];
      int at = 0;
      foreach (var piece in pieces)
      {
        Buffer.BlockCopy(piece, 0, all, at, piece.Length);
        at += piece.Length;
      }
      return all;
    }
  }

  private void StartFollowMeter()
  {
    // Stopping first keeps at most one listener alive. The meter is not started during a
    // `ScreenCheckSession`, off Windows, or when no device is stored.
    StopFollowMeter();
    if (ScreenCheckSession.IsActive || !OperatingSystem.IsWindows() || _followSettings.DeviceIndex < 0) return;
    try
    {
      _followListen = new PresenterFollowAudio();
      _followListen.Level += percent =>
      {
        if (IsDisposed || _followMeter == null) return;
        // `Level` can be raised off the UI thread, so updates are marshalled with `BeginInvoke`.
        // The `InvalidOperationException` raised when the window handle is gone is ignored.
        try { BeginInvoke(new Action(() => { if (!IsDisposed) _followMeter?.SetLevel(percent); })); }
        catch (InvalidOperationException) { }
      };
      _followListen.Start(_followSettings.DeviceIndex, 4000);
    }
    catch (Exception ex)
    {
      SimpleFileLogger.LogWarning("Auto-follow meter did not start. " + ex.Message);
      // Disposes a listener that was created but failed to start and clears the field, so
      // `TestFollowAsync` sees null.
      StopFollowMeter();
    }
  }

  private void StopFollowMeter()
  {
    var old = _followListen;
    // The field is cleared before disposal, so nothing reading `_followListen` gets a disposed
    // instance.
    _followListen = null;
    if (old != null) old.Dispose();
  }

  private static Label FollowLabel(string name, string key, int x, int y, int width, int height, bool strong)
  {
    return new Label
    {
      Name = name,
      Text = Strings.Get(key),
      Font = new Font(strong ? "Segoe UI Semibold" : "Segoe UI", strong && height > 28 ? 16F : 12F),
      ForeColor = Color.Black,
      BackColor = PrineZo.UI.RockTheme.Page,
      Location = new Point(x, y),
      Size = new Size(width, height)
    };
  }

  private static PrineZo.UI.RockPillButton FollowPill(string name, string textKey, string tipKey, int x, int y, Color face, Action click)
  {
    var button = new PrineZo.UI.RockPillButton
    {
      Name = name,
      Text = Strings.Get(textKey),
      CenterText = true,
      ForeColor = Color.White,
      Location = new Point(x, y),
      Size = new Size(220, 44)
    };
    button.SetChromeFace(face);
    PrineZo.UI.LorleVelToolTips.Set(button, tipKey);
    // The click handler ignores the event arguments and just runs the given action.
    button.Click += (_, _) => click();
    return button;
  }

  private void AddAutoUpdateCard()
  {
    // This one font instance is shared by every label and combo made through `NewAutoUpdateLabel`
    // and `NewTimeCombo`.
    Font font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);

    // Lets the diagnostics panel scroll to a card placed below its current content.
    PanelDiagnostics.AutoScroll = true;
    CardAutomaticUpdates = new PrineZo.UI.RockCardPanel
    {
      Name = "CardAutomaticUpdates",
      BackColor = PrineZo.UI.RockTheme.Card,
      Location = new Point(24, CardDiagnostics.Bottom + 16),
      Size = new Size(980, 300),
      Title = Strings.Get("AutoUpdate_Card_Title")
    };
    ToggleInstallUpdatesAfterHours = new PrineZo.UI.RockToggle
    {
      Name = "ToggleInstallUpdatesAfterHours",
      AutoSize = false,
      BackColor = PrineZo.UI.RockTheme.Card,
      ForeColor = PrineZo.UI.RockTheme.Label,
      Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
      Location = new Point(24, 56),
      Size = new Size(920, 48),
      Text = Strings.Get("AutoUpdate_Toggle_Text")
    };
    LabelAutoUpdateFrom = NewAutoUpdateLabel("LabelAutoUpdateFrom", new Point(24, ClearSavedWidth), 110, font);
    LabelAutoUpdateFrom.Text = Strings.Get("AutoUpdate_From_Text");
    ComboBoxAutoUpdateFrom = NewTimeCombo("ComboBoxAutoUpdateFrom", new Point(140, 116), font);
    LabelAutoUpdateTo = NewAutoUpdateLabel("LabelAutoUpdateTo", new Point(340, ClearSavedWidth), 70, font);
    LabelAutoUpdateTo.Text = Strings.Get("AutoUpdate_To_Text");
    LabelAutoUpdateTo.TextAlign = ContentAlignment.MiddleCenter;
    ComboBoxAutoUpdateTo = NewTimeCombo("ComboBoxAutoUpdateTo", new Point(416, 116), font);
    LabelUpdateAvailableNote = NewAutoUpdateLabel("LabelUpdateAvailableNote", new Point(620, ClearSavedWidth), 330, font);
    LabelUpdateAvailableNote.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
    LabelUpdateAvailableNote.ForeColor = PrineZo.UI.RockTheme.Header;
    LabelUpdateAvailableNote.TextAlign = ContentAlignment.MiddleRight;
    // Hidden until `RefreshUpdateAvailableNote` finds a pending update for a signed-in staff
    // member.
    LabelUpdateAvailableNote.Visible = false;
    LabelAutoUpdateHelp = NewAutoUpdateLabel("LabelAutoUpdateHelp", new Point(24, 164),
      930, font);
    LabelAutoUpdateHelp.Size = new Size(930, 76);
    LabelAutoUpdateHelp.AutoEllipsis = false;
    LabelAutoUpdateHelp.Text = Strings.Get("AutoUpdate_Help_Text");
    LabelAutoUpdateStatus = NewAutoUpdateLabel("LabelAutoUpdateStatus", new Point(24, 248), 930, font);
    LabelAutoUpdateStatus.Size = new Size(930, 44);
    LabelAutoUpdateStatus.AutoEllipsis = false;
    LabelAutoUpdateStatus.ForeColor = Color.FromArgb(160, 60, 0);

    CardAutomaticUpdates.Controls.Add(ToggleInstallUpdatesAfterHours);
    CardAutomaticUpdates.Controls.Add(LabelAutoUpdateFrom);
    CardAutomaticUpdates.Controls.Add(ComboBoxAutoUpdateFrom);
    CardAutomaticUpdates.Controls.Add(LabelAutoUpdateTo);
    CardAutomaticUpdates.Controls.Add(ComboBoxAutoUpdateTo);
    CardAutomaticUpdates.Controls.Add(LabelUpdateAvailableNote);
    CardAutomaticUpdates.Controls.Add(LabelAutoUpdateHelp);
    CardAutomaticUpdates.Controls.Add(LabelAutoUpdateStatus);
    PanelDiagnostics.Controls.Add(CardAutomaticUpdates);
    PrineZo.UI.LorleVelToolTips.Set(CardAutomaticUpdates, "AutoUpdate_Card_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(ToggleInstallUpdatesAfterHours, "AutoUpdate_Toggle_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(LabelAutoUpdateFrom, "AutoUpdate_From_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(ComboBoxAutoUpdateFrom, "AutoUpdate_From_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(LabelAutoUpdateTo, "AutoUpdate_To_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(ComboBoxAutoUpdateTo, "AutoUpdate_To_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(LabelUpdateAvailableNote, "Update_AvailableNote_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(LabelAutoUpdateHelp, "AutoUpdate_Help_ToolTip");
    PrineZo.UI.LorleVelToolTips.Set(LabelAutoUpdateStatus, "AutoUpdate_Status_ToolTip");
    // Any change to the toggle or either time re-evaluates the warning and the enabled state.
    ToggleInstallUpdatesAfterHours.CheckedChanged += (_, _) => RefreshAutoUpdateStatus();
    ComboBoxAutoUpdateFrom.SelectedIndexChanged += (_, _) => RefreshAutoUpdateStatus();
    ComboBoxAutoUpdateTo.SelectedIndexChanged += (_, _) => RefreshAutoUpdateStatus();
    UnattendedUpdate.PendingChanged += OnAutoUpdatePendingChanged;
    // `PendingChanged` is static, so unsubscribing on `Disposed` stops it from holding and calling
    // a closed form.
    Disposed += (_, _) => UnattendedUpdate.PendingChanged -= OnAutoUpdatePendingChanged;
  }

  private void ShowAutoUpdateSettings()
  {
    // Returns quietly if the card was never built.
    if (ToggleInstallUpdatesAfterHours == null || ComboBoxAutoUpdateFrom == null || ComboBoxAutoUpdateTo == null) return;
    ToggleInstallUpdatesAfterHours.Checked = UnattendedUpdate.AutoInstallIsOn();
    // `SelectTime` appends a stored time that is not in the list, so off-list values still show.
    UnattendedUpdate.ReadWindow(out var start, out var end);
    SelectTime(ComboBoxAutoUpdateFrom, start);
    SelectTime(ComboBoxAutoUpdateTo, end);
    // The assignments above already fire the handlers when a value changes; this call covers the
    // case where nothing changed.
    RefreshAutoUpdateStatus();
  }

  private void PutAutoUpdateSettings()
  {
    if (ToggleInstallUpdatesAfterHours == null || ComboBoxAutoUpdateFrom == null || ComboBoxAutoUpdateTo == null) return;
    bool after = ToggleInstallUpdatesAfterHours.Checked;
    // With nothing selected, "02:00" and "04:00" are used; formatting first lets the comparison
    // with stored strings be exact and ordinal.
    string from = UpdateWindow.Format(SelectedTime(ComboBoxAutoUpdateFrom, "02:00"));
    string to = UpdateWindow.Format(SelectedTime(ComboBoxAutoUpdateTo, "04:00"));
    bool changed;
    try
    {
      // `changed` is computed before writing. If reading the stored values throws, the change is
      // assumed, so the log line is still written.
      changed = Properties.Settings.Default.AutoUpdateAfterHours != after
        || !string.Equals(Properties.Settings.Default.AutoUpdateWindowStart, from, StringComparison.Ordinal)
        || !string.Equals(Properties.Settings.Default.AutoUpdateWindowEnd, to, StringComparison.Ordinal);
    }
    catch (Exception) { changed = true; }
    PutSetting("AutoUpdateAfterHours", after);
    PutSetting("AutoUpdateWindowStart", from);
    PutSetting("AutoUpdateWindowEnd", to);
    // Logs only real changes, along with the machine name.
    if (changed)
      SimpleFileLogger.LogInfo("App Settings: Install updates automatically after hours is "
        + (after ? "on" : "off") + ", " + from + " to " + to + ", PC " + Environment.MachineName + ".");
  }

  private void RefreshAutoUpdateStatus()
  {
    if (LabelAutoUpdateStatus == null || ToggleInstallUpdatesAfterHours == null
      || ComboBoxAutoUpdateFrom == null || ComboBoxAutoUpdateTo == null) return;
    string message = "";
    // The status message appears only while the toggle is on. Equal times show the same-times text
    // and skip the task check; otherwise a missing task shows its text. Example: 02:00 to 02:00
    // gives the same-times message.
    if (ToggleInstallUpdatesAfterHours.Checked)
    {
      var start = SelectedTime(ComboBoxAutoUpdateFrom, "02:00");
      var end = SelectedTime(ComboBoxAutoUpdateTo, "04:00");
      if (start == end)
      {
        message = Strings.Get("AutoUpdate_SameTimes_Text");
      }
      else if (!UnattendedUpdate.TaskInstalled())
      {
        message = Strings.Get("AutoUpdate_TaskMissing_Text");
      }
    }
    LabelAutoUpdateStatus.Text = message;
    // An empty message hides the label, and both time combos are editable only while the toggle is
    // on.
    LabelAutoUpdateStatus.Visible = message.Length > 0;
    ComboBoxAutoUpdateFrom.Enabled = ToggleInstallUpdatesAfterHours.Checked;
    ComboBoxAutoUpdateTo.Enabled = ToggleInstallUpdatesAfterHours.Checked;
    RefreshUpdateAvailableNote();
  }

  private void RefreshUpdateAvailableNote()
  {
    if (LabelUpdateAvailableNote == null) return;
    var manifest = UnattendedUpdate.Pending;
    // Shows the version note only when an update is pending and `UnattendedUpdate.StaffSignedIn`
    // is true.
    bool show = manifest != null && UnattendedUpdate.StaffSignedIn();
    LabelUpdateAvailableNote.Visible = show;
    LabelUpdateAvailableNote.Text = show && manifest != null
      ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
          Strings.Get("Update_AvailableNote_Text"), manifest.VersionText)
      : string.Empty;
  }

  private void OnAutoUpdatePendingChanged(object sender, EventArgs e)
  {
    // The event may come from any thread. `BeginInvoke` needs a window handle, so calls before the
    // handle exists or after disposal are dropped.
    if (IsDisposed || !IsHandleCreated) return;
    BeginInvoke(new Action(RefreshUpdateAvailableNote));
  }

  private static Label NewAutoUpdateLabel(string name, Point location, int width, Font font)
  {
    return new Label
    {
      Name = name,
      AutoSize = false,
      AutoEllipsis = true,
      BackColor = PrineZo.UI.RockTheme.Card,
      ForeColor = PrineZo.UI.RockTheme.Label,
      Font = font,
      Location = location,
      Size = new Size(width, 28)
    };
  }

  private static ComboBox NewTimeCombo(string name, Point location, Font font)
  {
    ComboBox combo = new ComboBox
    {
      Name = name,
      BackColor = Color.White,
      ForeColor = Color.Black,
      DropDownStyle = ComboBoxStyle.DropDownList,
      Font = font,
      Location = location,
      Size = new Size(180, 33)
    };
    // Items are `TimeChoice` wrappers in the order `UpdateWindow.Choices` yields them;
    // `SelectTime` and `SelectedTime` depend on that type.
    foreach (TimeSpan time in UpdateWindow.Choices())
    {
      combo.Items.Add(new TimeChoice(time));
    }
    return combo;
  }

  private static void SelectTime(ComboBox combo, TimeSpan time)
  {
    // Linear search for an equal `TimeSpan`; the first match is selected.
    for (int i = 0; i < combo.Items.Count; i++)
    {
      if (combo.Items[i] is TimeChoice choice && choice.Value == time)
      {
        combo.SelectedIndex = i;
        return;
      }
    }
    combo.Items.Add(new TimeChoice(time));
    combo.SelectedIndex = combo.Items.Count - 1;
  }

  private static TimeSpan SelectedTime(ComboBox combo, string fallback)
  {
    // Any selection that is not a `TimeChoice`, including none, falls back to parsing the default
    // string.
    return combo.SelectedItem is TimeChoice choice
      ? choice.Value
      : UpdateWindow.ParseOr(fallback, fallback);
  }

  public void ShowBackupsTab()
  {
    // Switches the outer tab, then the inner one, so the database copies button is on a visible
    // page before it is scrolled into view.
    TabsSettings.SelectedTab = TabPageAccounts;
    TabsAccounts.SelectedTab = TabPageDatabase;
    ScreenshotCaptureLayout.BringIntoView(this, "ButtonDatabaseCopies");
  }

  private void ShowBackupsForScreenshot_Click(object sender, EventArgs e)
  {
    ShowBackupsTab();
    // Forces a synchronous repaint so the switched tabs are drawn at once.
    Update();
  }

  private void ShowHostingBackupsForScreenshot_Click(object sender, EventArgs e)
  {
    FormHostedBackups dialog = new FormHostedBackups();
    ScreenshotSampleWindow.Show(dialog, this);
  }

  private void ShowSaveToFilePasswordForScreenshot_Click(object sender, EventArgs e)
  {
    FormSaveToFilePassword dialog = new FormSaveToFilePassword();
    ScreenshotSampleWindow.Show(dialog, this);
  }

  private void ShowLoadFromFilePasswordForScreenshot_Click(object sender, EventArgs e)
  {
    FormLoadFromFilePassword dialog = new FormLoadFromFilePassword();
    ScreenshotSampleWindow.Show(dialog, this);
  }

  private void ButtonDatabaseCopies_Click(object sender, EventArgs e)
  {
    // Users who fail `DatabaseAdmin` get no dialog and no message.
    if (!DatabaseAdmin())
    {
      return;
    }

    FormResticBackups.Open(this);
  }

  private void ApplyDatabaseCopiesButton()
  {
    bool allowed = DatabaseAdmin();
    ButtonDatabaseCopies.Enabled = allowed;
    // Disables the button for non-admins and swaps its tooltip to the text for that state.
    PrineZo.UI.LorleVelToolTips.Set(ButtonDatabaseCopies,
      allowed ? "ApplicationSettings_ButtonDatabaseCopies_ToolTip" : "ApplicationSettings_ButtonDatabaseCopies_OffToolTip", true);
  }

  private void ButtonMemberFieldKey_Click(object sender, EventArgs e)
  {
    // The `using` block disposes the modal dialog once it closes.
    using (FormMemberFieldKey dialog = new FormMemberFieldKey())
    {
      OwnedDialog.ShowDialogInFront(this, dialog);
    }
  }

  private void ShowMemberFieldKeyForScreenshot_Click(object sender, EventArgs e)
  {
    FormMemberFieldKey dialog = new FormMemberFieldKey();
    ScreenshotSampleWindow.Show(dialog, this);
  }
}
