/*
 * Builds parts of the application settings dialog in code: a card for website sign-in codes and
 * office sign-out timing, a sound card with one output list and test button per screen, a stage
 * layout card, and the speech engine lists. Several builders place their card below the lowest
 * control already in PanelKiosk, so the order they run in decides where each card lands. Sound
 * choices flow from UserSettings into the per-screen lists through ShowSoundDevices and back
 * through ReadSoundDevicesIntoSettings. _soundLists and the test player and reader fields are
 * shared by the card builder, the test button handler and StopSoundTest. The speech engine boxes
 * mirror the AI draft and follow choices announced by Voice Support.
 */
using Microsoft.VisualBasic;
using NAudio.Wave;
using Newtonsoft.Json;
using PdfiumViewer;
using OBSWebsocketDotNet;
using PrineZo.Media;
using PrineZo.Security;
using PrineZo.Services;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo;

public partial class FormApplicationSettings : Form
{
    private static FormApplicationSettings _instance = new();
    private static bool first_time = true;

    /// <summary>
    /// Wraps a TimeSpan so a list can show it as a clock time in the current culture's short time
    /// pattern, for example 13:30 shows as 1:30 PM under en-US.
    /// </summary>
    private sealed class TimeChoice
    {
        public TimeChoice(TimeSpan value) { Value = value; }
        public TimeSpan Value { get; }
        /// <summary>
        /// Adding the span to today's midnight turns it into a DateTime so the "t" format applies;
        /// a span of 24 hours or more rolls into a later day and only its clock part shows.
        /// </summary>
        public override string ToString() => DateTime.Today.Add(Value).ToString("t", System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Lays the card out top-down, because each control's position is taken from the bottom of the
    /// one above it. Returns the card's bottom plus 16, so the caller can place the next card; a
    /// card at Y 16 that ends up 400 high returns 432.
    /// </summary>
    private int AddWebsiteSignInCodes(TabPage page)
    {
        var card = new RockCardPanel
        {
            Name = "CardWebsiteSignInCodes",
            Title = Strings.Get("SignInSecurity_WebsiteCodes_Title"),
            Location = new Point(16, 16),
            Size = new Size(980, 248)
        };

        var labelSecret = new Label
        {
            Name = "LabelSecondStepSecret",
            Text = Strings.Get("Settings_SecondStepSecret_Text"),
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            AutoSize = true,
            AutoEllipsis = false,
            Location = new Point(16, 56),
            MaximumSize = new Size(280, 0)
        };
        // Kept in a field so the save, show, send and check handlers can read it; the system
        // password character keeps the secret masked on screen.
        _secondStepSecret = new TextBox
        {
            Name = "TextSecondStepSecret",
            Location = new Point(300, 52),
            Size = new Size(640, 28),
            Font = new Font("Segoe UI", 12F),
            UseSystemPasswordChar = true
        };
        LorleVelToolTips.Set(_secondStepSecret, "ApplicationSettings_SecondStepSecret_ToolTip");

        var labelSecretNote = new Label
        {
            Name = "LabelSecondStepSecretNote",
            Text = Strings.Get("Settings_SecondStepSecretNote"),
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            AutoSize = true,
            AutoEllipsis = false,
            Location = new Point(16, 96),
            MaximumSize = new Size(940, 0)
        };

        // Each pill is sized to its own text by SecretPill; all five get their final position in
        // the wrapping loop below.
        var saveSecret = SecretPill("ButtonSaveSecondStepSecret", Strings.Get("Settings_ButtonSaveSecondStepSecret_Text"), "Settings_ButtonSaveSecondStepSecret_ToolTip");
        saveSecret.Location = new Point(16, 168);
        saveSecret.Click += (_, _) => SaveSecondStepSecret();
        var showSecret = SecretPill("ButtonShowSecondStepSecret", Strings.Get("Settings_ButtonShowSecondStepSecret_Text"), "Settings_ButtonShowSecondStepSecret_ToolTip");
        showSecret.Click += (_, _) => ShowSecondStepSecret();
        var sendSecret = SecretPill("ButtonSendSecondStepSecret", Strings.Get("Settings_ButtonSendSecondStepSecret_Text"), "Settings_ButtonSendSecondStepSecret_ToolTip");
        sendSecret.Click += (_, _) => SendSecondStepSecret();
        var checkSecret = SecretPill("ButtonCheckSecondStepSecret", Strings.Get("Settings_ButtonCheckSecondStepSecret_Text"), "Settings_ButtonCheckSecondStepSecret_ToolTip");
        checkSecret.Click += (_, _) => CheckSecondStepSecret();
        var fixPermissions = SecretPill("ButtonFixWebsitePermissions", Strings.Get("WebsiteGrant_ButtonFix"), "WebsiteGrant_ButtonFix_ToolTip");
        fixPermissions.Click += (_, _) => SelfHostedWebsiteGrantSync.FixNow(this);

        // Measuring at 280 wide with unbounded height lets a long translation wrap onto more
        // lines; AutoSize is then turned off so the measured size stays fixed.
        var measuredLabel = labelSecret.GetPreferredSize(new Size(280, 0));
        labelSecret.AutoSize = false;
        labelSecret.Size = measuredLabel;
        // The row is as tall as the taller of the label and the text box.
        int secondStepHeight = Math.Max(measuredLabel.Height, _secondStepSecret.Height);
        // Centres the text box against the label: a 60 high label and a 28 high box give an offset
        // of (60 - 28) / 2 = 16. Math.Max keeps the box at the label's top when the label is
        // shorter.
        _secondStepSecret.Top = labelSecret.Top + Math.Max(0, (secondStepHeight - _secondStepSecret.Height) / 2);

        var measuredNote = labelSecretNote.GetPreferredSize(new Size(940, 0));
        labelSecretNote.AutoSize = false;
        // At least 24 high, so the row keeps its space even when the note text is short or empty.
        labelSecretNote.Size = new Size(940, Math.Max(24, measuredNote.Height));
        labelSecretNote.Top = labelSecret.Top + secondStepHeight + 12;
        int secondStepButtonY = labelSecretNote.Bottom + 12;
        const int buttonGap = 16;
        int x = buttonGap;
        int secondStepRowY = secondStepButtonY;
        int bottomY = secondStepButtonY;
        // Places the buttons left to right with a 12 pixel gap and wraps to a new row 8 below the
        // lowest button so far when the next one would cross the card width minus 16. The x >
        // buttonGap test lets the first button of a row stay there even if it is too wide, so
        // wrapping never produces an empty row. With a 980 wide card and five 200 wide buttons,
        // the lefts are 16, 228, 440 and 652; the fifth would start at 864 and end at 1064, which
        // is past 964, so it wraps.
        foreach (var button in new[] { saveSecret, showSecret, sendSecret, checkSecret, fixPermissions })
        {
            if (x > buttonGap && x + button.Width > card.Width - buttonGap)
            {
                x = buttonGap;
                secondStepRowY = bottomY + 8;
            }
            button.Location = new Point(x, secondStepRowY);
            x = button.Right + 12;
            bottomY = Math.Max(bottomY, button.Bottom);
        }

        // The office sign-out section starts 20 below the lowest button row, wherever the wrapping
        // left it.
        int rhythmY = bottomY + 20;
        var labelOfficeSignOut = new Label
        {
            Name = "LabelOfficeSignOut",
            Text = Strings.Get("SignInSecurity_OfficeSignOut_Title"),
            Font = new Font("Segoe UI Semibold", 14F),
            ForeColor = RockTheme.Label,
            AutoSize = false,
            AutoEllipsis = false,
            Location = new Point(16, rhythmY)
        };
        var measuredOfficeSignOut = labelOfficeSignOut.GetPreferredSize(new Size(940, 0));
        labelOfficeSignOut.Size = new Size(940, Math.Max(24, measuredOfficeSignOut.Height));

        _staffOfficePc = new CheckBox
        {
            Name = "CheckBoxStaffOfficePc",
            AutoSize = false,
            Location = new Point(16, labelOfficeSignOut.Bottom + 12),
            Font = new Font("Segoe UI", 12F),
            Text = Strings.Get("Newsletter_StaffOffice")
        };
        var measuredOfficeBox = _staffOfficePc.GetPreferredSize(new Size(940, 0));
        // The check box is kept at least 240 wide and 24 high, even when its measured text is
        // smaller.
        _staffOfficePc.Size = new Size(Math.Max(240, measuredOfficeBox.Width), Math.Max(24, measuredOfficeBox.Height));
        LorleVelToolTips.Set(_staffOfficePc, "ApplicationSettings_StaffOfficePc_ToolTip");

        var labelOfficeMinutes = new Label
        {
            AutoSize = false,
            AutoEllipsis = false,
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            Location = new Point(16, _staffOfficePc.Bottom + 12),
            Text = Strings.Get("Newsletter_OfficeMinutes")
        };
        var measuredOfficeMinutes = labelOfficeMinutes.GetPreferredSize(new Size(900, 0));
        labelOfficeMinutes.AutoSize = false;
        labelOfficeMinutes.Size = new Size(900, Math.Max(20, measuredOfficeMinutes.Height));
        // Both minute boxes start with the text 60; they are positioned under their measured
        // labels, so a label that wraps pushes its box down.
        _officeMinutes = new TextBox
        {
            Name = "TextOfficeMinutes",
            Location = new Point(16, labelOfficeMinutes.Bottom + 4),
            Size = new Size(80, 28),
            Font = new Font("Segoe UI", 12F),
            Text = "60"
        };
        LorleVelToolTips.Set(_officeMinutes, "ApplicationSettings_OfficeMinutes_ToolTip");

        var labelOfficeWarning = new Label
        {
            AutoSize = true,
            AutoEllipsis = false,
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            Location = new Point(16, _officeMinutes.Bottom + 12),
            Text = Strings.Get("Newsletter_OfficeWarning")
        };
        var measuredOfficeWarning = labelOfficeWarning.GetPreferredSize(new Size(900, 0));
        labelOfficeWarning.AutoSize = false;
        labelOfficeWarning.Size = new Size(900, Math.Max(20, measuredOfficeWarning.Height));
        _officeWarning = new TextBox
        {
            Name = "TextOfficeWarning",
            Location = new Point(16, labelOfficeWarning.Bottom + 4),
            Size = new Size(80, 28),
            Font = new Font("Segoe UI", 12F),
            Text = "60"
        };
        LorleVelToolTips.Set(_officeWarning, "ApplicationSettings_OfficeWarning_ToolTip");

        card.Controls.Add(labelSecret);
        card.Controls.Add(_secondStepSecret);
        card.Controls.Add(labelSecretNote);
        card.Controls.Add(saveSecret);
        card.Controls.Add(showSecret);
        card.Controls.Add(sendSecret);
        card.Controls.Add(checkSecret);
        card.Controls.Add(fixPermissions);
        card.Controls.Add(labelOfficeSignOut);
        card.Controls.Add(_staffOfficePc);
        card.Controls.Add(labelOfficeMinutes);
        card.Controls.Add(_officeMinutes);
        card.Controls.Add(labelOfficeWarning);
        card.Controls.Add(_officeWarning);
        // The card height is recomputed from the last control, so the 248 set at creation only
        // holds until the layout is measured.
        card.Height = _officeWarning.Bottom + 16;
        page.Controls.Add(card);
        return card.Bottom + 16;
    }

    /// <summary>
    /// Builds a light pill button whose width is the single-line text width plus 36, never below
    /// 200, and whose height is fixed at 44. NoPrefix measures an ampersand in a translation as a
    /// literal character.
    /// </summary>
    private static RockPillButton SecretPill(string name, string text, string tooltip)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = text,
            Font = new Font("Segoe UI Semibold", 12F),
            CenterText = true,
            IsLight = true
        };
        // Unbounded limits together with SingleLine give the width of the text on one line, with
        // no wrapping.
        var measured = TextRenderer.MeasureText(
            text,
            button.Font,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        button.Size = new Size(Math.Max(200, measured.Width + 36), 44);
        LorleVelToolTips.Set(button, tooltip);
        return button;
    }

    /// <summary>
    /// Opens sign-in security only for an administrator; when there is no current user, the
    /// null-conditional check also counts as not an admin.
    /// </summary>
    private void ButtonSignInSecurity_Click(object sender, EventArgs e)
    {
        if (UserContext.Current?.IsAdmin != true)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("SignInSecurity_NotAdmin"),
                Strings.Get("SignInSecurity_Title"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // The using declaration disposes the security form when this method returns.
        using var form = new FormSignInSecurity();
        OwnedDialog.Show(this, form);
    }

    // The three sound lists are added through code, like the camera controls,
    // so the designer never parses the per device Windows identifiers.
    private void AddSoundCard()
    {
        var font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        // Starts at 16 and moves to 20 below the lowest control already in PanelKiosk, so the
        // sound card stacks under the cards added before it.
        int top = 16;
        foreach (Control existing in PanelKiosk.Controls)
            top = Math.Max(top, existing.Bottom + 20);
        GroupBoxSound = new RockCardPanel
        {
            Name = "GroupBoxSound",
            BackColor = RockTheme.Card,
            Location = new Point(8, top),
            Size = new Size(990, 330),
            Title = Strings.Get("ApplicationSettings_GroupBoxSound_Title"),
        };
        int rowY = 60;
        // One row per screen in this fixed order, 56 pixels apart, so the rows sit at Y 60, 116
        // and 172. The enum name builds both the control names and the string keys, for example
        // LabelSoundKiosk and ApplicationSettings_LabelSoundKiosk_Text.
        foreach (SoundScreen screen in new[] { SoundScreen.Staff, SoundScreen.Kiosk, SoundScreen.Calendar })
        {
            string key = screen.ToString();
            var label = NewCameraLabel("LabelSound" + key, new Point(20, rowY + 6), 300, font);
            label.Text = Strings.Get("ApplicationSettings_LabelSound" + key + "_Text");
            var list = new ComboBox
            {
                Name = "ComboBoxSound" + key,
                DropDownStyle = ComboBoxStyle.DropDownList,
                BackColor = Color.White,
                ForeColor = Color.Black,
                Font = font,
                Location = new Point(330, rowY + 2),
                Size = new Size(440, 30),
                Tag = screen,
            };
            var test = new RockPillButton
            {
                Name = "ButtonTestSound" + key,
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
                ForeColor = RockTheme.Header,
                IsLight = true,
                Location = new Point(786, rowY),
                Size = new Size(184, 40),
                Tag = screen,
                Text = Strings.Get("ApplicationSettings_ButtonTestSound_Text"),
                UseVisualStyleBackColor = false,
            };
            test.Click += ButtonTestSound_Click;
            GroupBoxSound.Controls.Add(label);
            GroupBoxSound.Controls.Add(list);
            GroupBoxSound.Controls.Add(test);
            // Hovering any of these three controls shows its own help.
            LorleVelToolTips.Set(label, "ApplicationSettings_LabelSound" + key + "_ToolTip");
            LorleVelToolTips.Set(list, "ApplicationSettings_ComboBoxSound" + key + "_ToolTip");
            LorleVelToolTips.Set(test, "ApplicationSettings_ButtonTestSound" + key + "_ToolTip");
            // Keyed by screen; the indexer replaces any entry an earlier run left for the same
            // screen.
            _soundLists[screen] = list;
            _soundTests[screen] = test;
            rowY += 56;
        }

        // After three rows rowY is 228, so the status line sits at 232 and the help text at 264.
        LabelSoundStatus = NewCameraLabel("LabelSoundStatus", new Point(20, rowY + 4), 950, font);
        LabelSoundStatus.Size = new Size(950, 28);
        LabelSoundStatus.Text = string.Empty;

        var help = NewCameraLabel("LabelSoundHelp", new Point(20, rowY + 36), 950, font);
        help.Size = new Size(950, 72);
        help.ForeColor = Color.DimGray;
        help.Text = Strings.Get("ApplicationSettings_LabelSoundHelp_Text");

        GroupBoxSound.Controls.Add(LabelSoundStatus);
        GroupBoxSound.Controls.Add(help);
        // The card height follows the help text so that nothing is clipped.
        GroupBoxSound.Height = help.Bottom + 16;
        PanelKiosk.Controls.Add(GroupBoxSound);
        // The card itself, and its status and help lines, get their help here.
        LorleVelToolTips.Set(GroupBoxSound, "ApplicationSettings_GroupBoxSound_ToolTip");
        LorleVelToolTips.Set(LabelSoundStatus, "ApplicationSettings_LabelSoundStatus_ToolTip");
        LorleVelToolTips.Set(help, "ApplicationSettings_LabelSoundHelp_ToolTip");

        // The test clip belongs to this dialog, so leaving it stops the clip in
        // the middle and gives its device back. FormClosed always runs, on OK,
        // on Cancel, and when the cashier presses the close button.
        FormClosed += (_, _) => StopSoundTest();
    }

    // Fills each screen's three entries: Follow Windows, then every output
    // Windows can talk through right now, then any saved device that is missing.
    private void ShowSoundDevices()
    {
        // There is nothing to fill until AddSoundCard has created the lists.
        if (_soundLists.Count == 0)
            return;
        // A single device snapshot feeds both the list entries and the connected ids, so the index
        // that SelectedIndex returns lines up with the entries added below.
        var devices = SoundRouting.ListDevices();
        var connected = new List<string>();
        foreach (var device in devices)
            connected.Add(device.Id);
        foreach (var pair in _soundLists)
        {
            var list = pair.Value;
            string saved = SavedSoundDevice(pair.Key);
            // BeginUpdate and EndUpdate hold back redrawing while the list is cleared and rebuilt.
            list.BeginUpdate();
            list.Items.Clear();
            // Follow Windows is always entry 0 and carries an empty id.
            list.Items.Add(new SoundChoice(string.Empty, Strings.Get("ApplicationSettings_SoundWindowsDefault_Text")));
            foreach (var device in devices)
                list.Items.Add(new SoundChoice(device.Id, device.Name));
            int selected = SoundRoutePlan.SelectedIndex(saved, connected);
            // A negative index is treated as the saved device not being among the connected ones.
            if (selected < 0)
            {
                // The saved device is not plugged in. Keep its name visible so
                // opening this dialog never silently loses the cashier's choice.
                list.Items.Add(new SoundChoice(saved.Trim(), Strings.Get("ApplicationSettings_SoundNotConnected_Text")));
                // The added entry carries the trimmed saved id, so ChosenSoundDevice still returns
                // it and saving the dialog keeps the choice.
                selected = list.Items.Count - 1;
            }
            list.SelectedIndex = selected;
            list.EndUpdate();
        }
        // Clears any earlier test result, because the lists now show a fresh device snapshot.
        if (LabelSoundStatus is not null)
            LabelSoundStatus.Text = string.Empty;
    }

    /// <summary>
    /// Staff is the default arm, so any screen other than Kiosk and Calendar reads the staff
    /// setting. Missing settings or a null value give "", which is the id for Follow Windows.
    /// </summary>
    private string SavedSoundDevice(SoundScreen screen) => screen switch
    {
        SoundScreen.Kiosk => UserSettings?.SoundDeviceKiosk ?? string.Empty,
        SoundScreen.Calendar => UserSettings?.SoundDeviceCalendar ?? string.Empty,
        _ => UserSettings?.SoundDeviceStaff ?? string.Empty,
    };

    /// <summary>
    /// Prefers the entry currently selected in the list, and falls back to the saved value when the
    /// list does not exist or nothing is selected.
    /// </summary>
    private string ChosenSoundDevice(SoundScreen screen)
    {
        if (_soundLists.TryGetValue(screen, out var list) && list.SelectedItem is SoundChoice choice)
            return choice.Id;
        return SavedSoundDevice(screen);
    }

    // Copies the three lists into UserSettings. Follow Windows stores "", so a
    // cashier who once picked a device can come back and follow Windows again.
    private void ReadSoundDevicesIntoSettings()
    {
        // Without settings or lists nothing is copied, so the saved values stay as they are.
        if (UserSettings is null || _soundLists.Count == 0)
            return;
        UserSettings.SoundDeviceStaff = ChosenSoundDevice(SoundScreen.Staff);
        UserSettings.SoundDeviceKiosk = ChosenSoundDevice(SoundScreen.Kiosk);
        UserSettings.SoundDeviceCalendar = ChosenSoundDevice(SoundScreen.Calendar);
    }

    // Plays a Windows voice phrase on the output the cashier just chose.
    private async void ButtonTestSound_Click(object sender, EventArgs e)
    {
        var button = sender as Control;
        // The screen comes from the Tag that AddSoundCard set on the button.
        if (button?.Tag is not SoundScreen screen || LabelSoundStatus is null)
            return;
        // Stops any clip already playing, so only one test player and reader are held at a time.
        StopSoundTest();
        string deviceId = ChosenSoundDevice(screen);
        string deviceName = _soundLists[screen].SelectedItem?.ToString() ?? string.Empty;
        string phrase = Strings.Get("ApplicationSettings_SoundTestPhrase" + screen + "_Text");
        // The button stays disabled while the clip is rendered, so a second click cannot start
        // another render; the finally block turns it back on.
        button.Enabled = false;
        LabelSoundStatus.ForeColor = RockTheme.Label;
        // Shows the selected entry's text, which is the Follow Windows text, a device name or the
        // not-connected text.
        LabelSoundStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
            Strings.Get("ApplicationSettings_SoundTestPlaying_Text"), deviceName);
        try
        {
            // Windows renders the clip on a background thread.
            byte[] wav = await Task.Run(() => SpeechOutService.WindowsWav(phrase));
            // The dialog may have closed during the await; returning here avoids touching disposed
            // controls.
            if (IsDisposed)
                return;
            // A null result means no clip was rendered, so the test reports failure.
            if (wav is null)
            {
                LabelSoundStatus.ForeColor = RockTheme.Danger;
                LabelSoundStatus.Text = Strings.Get("ApplicationSettings_SoundTestFailed_Text");
                return;
            }
            // Only a specific device can be missing; an empty id follows Windows.
            if (deviceId.Length > 0)
            {
                // The player falls back to Windows if the device is gone, so say so first.
                var route = SoundRoutePlan.Resolve(deviceId, IdsConnectedNow());
                if (route.Missing)
                {
                    SimpleFileLogger.LogWarning("Sound: Test Sound for " + screen + " found the chosen device is not connected. The Windows default device is used.");
                    LabelSoundStatus.Text = Strings.Get("ApplicationSettings_SoundTestMissing_Text");
                }
            }
            // The reader and player are kept in fields so StopSoundTest can stop and release them
            // on the next test or when the form closes. The method returns after Play without
            // waiting for the clip to end.
            _soundTestReader = new WaveFileReader(new MemoryStream(wav));
            _soundTestPlayer = SoundRouting.CreatePlayer(screen, deviceId);
            _soundTestPlayer.Init(_soundTestReader);
            _soundTestPlayer.Play();
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.Runtime.InteropServices.COMException
            or FormatException or IOException)
        {
            SimpleFileLogger.LogWarning("Sound: Test Sound for " + screen + " could not play.", ex);
            // Releases whatever player or reader was already created before the failure.
            StopSoundTest();
            LabelSoundStatus.ForeColor = RockTheme.Danger;
            LabelSoundStatus.Text = Strings.Get("ApplicationSettings_SoundTestFailed_Text");
        }
        finally
        {
            // The button may already be disposed if the dialog closed during the await.
            if (!button.IsDisposed)
                button.Enabled = true;
        }
    }

    /// <summary>
    /// Takes a fresh device list at click time, because devices can be plugged in or removed after
    /// the lists were filled.
    /// </summary>
    private static List<string> IdsConnectedNow()
    {
        var ids = new List<string>();
        foreach (var device in SoundRouting.ListDevices())
            ids.Add(device.Id);
        return ids;
    }

    /// <summary>
    /// A Stop failure is logged and disposal still goes on. Nulling the fields makes repeated calls
    /// harmless and lets the next test start clean. The player is disposed before the reader it
    /// reads from.
    /// </summary>
    private void StopSoundTest()
    {
        try { _soundTestPlayer?.Stop(); } catch (InvalidOperationException ex)
        {
            SimpleFileLogger.LogWarning("Sound: the Test Sound player could not be stopped.", ex);
        }
        _soundTestPlayer?.Dispose();
        _soundTestPlayer = null;
        _soundTestReader?.Dispose();
        _soundTestReader = null;
    }

    private void AddStageLayoutCard()
    {
        // Stacks the card 24 pixels below the lowest control already in PanelKiosk.
        int top = 0;
        foreach (Control existing in PanelKiosk.Controls)
            top = Math.Max(top, existing.Bottom);
        var card = new Panel
        {
            Name = "PanelStageLayout",
            Location = new Point(16, top + 24),
            Size = new Size(940, ClearSavedWidth),
            BackColor = RockTheme.Page
        };
        var heading = new Label
        {
            Name = "LabelStageLayoutCard",
            Text = Strings.Get("Stage_LayoutTitle"),
            Font = new Font("Segoe UI Semibold", 16F),
            ForeColor = Color.Black,
            BackColor = RockTheme.Page,
            Location = new Point(12, 8),
            Size = new Size(900, 32)
        };
        var button = new RockPillButton
        {
            Name = "ButtonOpenStageLayout",
            Text = Strings.Get("Stage_LayoutButton"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
            Location = new Point(12, 52),
            Size = new Size(220, 44)
        };
        button.SetChromeFace(Color.FromArgb(29, 78, 216));
        LorleVelToolTips.Set(button, "Stage_LayoutButton_ToolTip");
        // Opens the stage layout dialog, owned by this form, with an empty string argument.
        button.Click += (_, _) => FormStageLayout.Show(this, string.Empty);
        card.Controls.Add(heading);
        card.Controls.Add(button);
        PanelKiosk.Controls.Add(card);
    }

    // The AI Services speech lists hold the choices in the order DictationEngines and
    // AnnouncementEngines map, with the texts Voice Support gives its own lists. A choice made
    // here goes into the AI draft, which Save Settings keeps.
    private void WireSpeechEngineLists()
    {
        // Both lists get the same two entries in the same order, so indexes 0 and 1 mean the same
        // engines in each; only the announcement list gets a third entry, at index 2.
        object[] engines = { Strings.Get("VoiceSupport_EngineWindows_Text"), Strings.Get("VoiceSupport_EngineProvider_Text") };
        ComboBoxDictationEngine.Items.AddRange(engines);
        ComboBoxAnnouncementEngine.Items.AddRange(engines);
        ComboBoxAnnouncementEngine.Items.Add(Strings.Get("VoiceSupport_EnginePiper_Text"));
        // Showing the draft's own choice changes nothing, so only a different choice is kept.
        ComboBoxDictationEngine.SelectedIndexChanged += (_, _) =>
        {
            if (ComboBoxDictationEngine.SelectedIndex != DictationEngines.ToCombo(_aiDraft.DictationEngine))
                _aiDraft.DictationEngine = DictationEngines.FromCombo(ComboBoxDictationEngine.SelectedIndex);
        };
        // Applies the same guard to the announcement list; FromCombo turns the index back into the
        // draft's engine value.
        ComboBoxAnnouncementEngine.SelectedIndexChanged += (_, _) =>
        {
            if (ComboBoxAnnouncementEngine.SelectedIndex != AnnouncementEngines.ToCombo(_aiDraft.AnnouncementEngine))
                _aiDraft.AnnouncementEngine = AnnouncementEngines.FromCombo(ComboBoxAnnouncementEngine.SelectedIndex);
        };
    }

    /// <summary>Shows the AI draft's speech in and speech out choices in their lists.</summary>
    private void ShowSpeechEngines()
    {
        // Setting SelectedIndex raises the handlers wired above, and their guard sees the draft's
        // own choice and leaves the draft alone. WireSpeechEngineLists must have filled the items
        // first, or an index past the item count throws ArgumentOutOfRangeException.
        ComboBoxDictationEngine.SelectedIndex = DictationEngines.ToCombo(_aiDraft.DictationEngine);
        ComboBoxAnnouncementEngine.SelectedIndex = AnnouncementEngines.ToCombo(_aiDraft.AnnouncementEngine);
    }

    // Voice Support announces a speech choice while this dialog stays open, so
    // each of these boxes is kept in step as it happens. Voice Support owns this
    // announcement, so the dialog only removes the handler when it is disposed.
    private void WireVoiceEngineSync()
    {
        // Each call adds one more subscription, so this must run only once per dialog.
        VoiceEngineChoice.Changed += VoiceEngineChoice_Changed;
        Disposed += (_, _) => VoiceEngineChoice.Changed -= VoiceEngineChoice_Changed;
    }

    /// <summary>
    /// Refreshes the box that matches the event kind. Annunciation refreshes only the announcement
    /// box, Dictation refreshes only the dictation box, and any other kind refreshes both.
    /// </summary>
    private void VoiceEngineChoice_Changed(object sender, VoiceEngineChangedEventArgs e)
    {
        if (IsDisposed || _aiDraft is null)
            // Nothing to keep in step with once the dialog has closed.
            return;
        if (InvokeRequired)
        {
            // The event may be raised on another thread; BeginInvoke runs the handler again later
            // on the UI thread, where the IsDisposed check is repeated.
            BeginInvoke(() => VoiceEngineChoice_Changed(sender, e));
            return;
        }
        // Each box is filled only when its kind of speech may have changed.
        try
        {
            if (e.Kind != VoiceEngineKind.Annunciation)
            {
                // The choice saved by Voice Support overwrites the draft before the box is set, so
                // the SelectedIndexChanged guard sees a match and keeps it.
                _aiDraft.DictationEngine = VoiceEngineChoice.ReadDictation();
                ComboBoxDictationEngine.SelectedIndex = DictationEngines.ToCombo(_aiDraft.DictationEngine);
            }
            if (e.Kind != VoiceEngineKind.Dictation)
            {
                _aiDraft.AnnouncementEngine = VoiceEngineChoice.ReadAnnunciation();
                ComboBoxAnnouncementEngine.SelectedIndex = AnnouncementEngines.ToCombo(_aiDraft.AnnouncementEngine);
            }
        }
        catch (Exception ex)
        {
            // This only tidies up the picture while the form stays open, so a
            // failure is left in the log with never a dialog.
            SimpleFileLogger.LogWarning("App Settings could not show the speech choice saved on Voice Support.", ex);
        }
    }
}
