/*
 * Adds a presentation PC settings card to the kiosk panel, loads saved settings into it, writes
 * them back, and starts device pairing with a hosted service. AddPresentationPcCard builds the
 * controls and keeps them in fields, then calls LoadPresentationPc. Loading sets the software
 * combo and calls UpdateProFields, which shows or hides the program and ProPresenter rows and
 * fills default folder and executable values. ReadPresentationCard turns the controls back into a
 * PresentationPcSettings, and both SavePresentationPc and RegisterPresentationPc use it.
 * Registration saves first, posts a pairing request, stores the returned pairing id and hands off
 * to WatchPairing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;
using LorleVel.HostedDb;

namespace PrineZo;

public partial class FormApplicationSettings : Form
{
    /// <summary>
    /// Place the card from the controls already in PanelKiosk, so this must run after the kiosk
    /// tiles exist. The fields assigned here are null until it runs, which is why the later methods
    /// check each one before use.
    /// </summary>
    private void AddPresentationPcCard()
    {
        // topLimit ends as the lowest Bottom among existing children. Tiles ending at 300 and 420
        // put the card at y = 444, and an empty panel puts it at y = 24.
        int topLimit = 0;
        foreach (Control tile in PanelKiosk.Controls)
            topLimit = Math.Max(topLimit, tile.Bottom);

        Panel panel = new() { Name = "PanelPresentationPc", Location = new Point(16, topLimit + 24), Size = new Size(940, 1100), BackColor = RockTheme.Page };
        panel.Controls.Add(new Label { Text = Strings.Get("PresPc_CardTitle"), Font = new Font("Segoe UI Semibold", 16F), ForeColor = Color.Black, Location = new Point(12, 8), Size = new Size(900, 32) });
        _presEnable = new CheckBox { Name = "CheckPresentationPc", Text = Strings.Get("PresPc_Enable"), AutoSize = true, ForeColor = Color.Black, Location = new Point(12, 48) };
        LorleVelToolTips.Set(_presEnable, "PresPc_Enable_ToolTip");
        panel.Controls.Add(_presEnable);

        panel.Controls.Add(LabelAt("PresPc_Software", 12, 84));
        // OwnerDrawFixed hands item painting to DrawPresentationSoftware, which greys out the
        // entries that can't be chosen yet.
        _presSoftware = new ComboBox { Name = "ComboPresentationPcSoftware", DropDownStyle = ComboBoxStyle.DropDownList, DrawMode = DrawMode.OwnerDrawFixed, Location = new Point(280, 80), Size = new Size(420, 32) };
        LorleVelToolTips.Set(_presSoftware, "PresPc_Software_ToolTip");
        // Item order is fixed at 0 LorleVel, 1 EasyWorship, 2 ProPresenter and 3–4 not selectable.
        // The index checks in the draw handler, KeepSavedSoftware, SelectedPresentationSoftware
        // and LoadPresentationPc all depend on this order.
        _presSoftware.Items.Add(Strings.Get("PresPc_SoftwareLorleVel"));
        _presSoftware.Items.Add("EasyWorship");
        _presSoftware.Items.Add("ProPresenter");
        _presSoftware.Items.Add("FreeShow — " + Strings.Get("PresPc_Later"));
        _presSoftware.Items.Add("OpenLP — " + Strings.Get("PresPc_Later"));
        _presSoftware.DrawItem += DrawPresentationSoftware;
        // The handler is attached before SelectedIndex is set to 0, so that assignment already
        // runs KeepSavedSoftware and UpdateProFields while the later controls are still null.
        _presSoftware.SelectedIndexChanged += (_, _) => KeepSavedSoftware();
        _presSoftware.SelectedIndex = 0;
        panel.Controls.Add(_presSoftware);

        panel.Controls.Add(LabelAt("PresPc_Folder", 12, 124));
        _presFolder = PresentationTextBox("TextPresentationFolder", "PresPc_Folder_ToolTip", 280, 120, 480);
        panel.Controls.Add(_presFolder);
        panel.Controls.Add(PresentationBrowse("ButtonPresentationFolder", "PresPc_Browse", "PresPc_Browse_ToolTip", 770, 116, () => BrowseInto(_presFolder)));

        // The label, box and button of each toggled row are kept in fields so UpdateProFields can
        // change their Visible flags together.
        _presExeLabel = LabelAt("PresPc_Exe", 12, 168); _presExeLabel.Name = "LabelPresentationExe"; panel.Controls.Add(_presExeLabel);
        _presExe = PresentationTextBox("TextPresentationExe", "PresPc_Exe_ToolTip", 280, 164, 480); panel.Controls.Add(_presExe);
        _presExeButton = PresentationBrowse("ButtonPresentationExe", "PresPc_BrowseExe", "PresPc_BrowseExe_ToolTip", 770, 160, BrowseExe); panel.Controls.Add(_presExeButton);
        _presMethodLabel = LabelAt("PresPc_Method", 12, 212); _presMethodLabel.Name = "LabelPresentationMethod"; panel.Controls.Add(_presMethodLabel);
        _presMethod = new ComboBox { Name = "ComboPresentationMethod", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(280, 208), Size = new Size(420, 32) };
        LorleVelToolTips.Set(_presMethod, "PresPc_Method_ToolTip");
        // ReadPresentationCard stores index 1 as "PackagedPro" and every other index as
        // "LocalApi".
        _presMethod.Items.Add(Strings.Get("PresPc_MethodLocal")); _presMethod.Items.Add(Strings.Get("PresPc_MethodPro")); _presMethod.SelectedIndex = 0;
        panel.Controls.Add(_presMethod);
        _presLibraryLabel = LabelAt("PresPc_Library", 12, 256); _presLibraryLabel.Name = "LabelPresentationLibrary"; panel.Controls.Add(_presLibraryLabel);
        _presLibrary = PresentationTextBox("TextPresentationLibrary", "PresPc_Library_ToolTip", 280, 252, 480); panel.Controls.Add(_presLibrary);
        _presLibraryButton = PresentationBrowse("ButtonPresentationLibrary", "PresPc_BrowseLibrary", "PresPc_BrowseLibrary_ToolTip", 770, 248, () => BrowseInto(_presLibrary)); panel.Controls.Add(_presLibraryButton);

        panel.Controls.Add(LabelAt("PresPc_PullTime", 12, 300));
        _presTime = PresentationTextBox("TextPresentationPullTime", "PresPc_PullTime_ToolTip", 280, 296, ClearSavedWidth);
        panel.Controls.Add(_presTime);
        // LoadPresentationPc and ReadPresentationCard reach the day boxes only through _presDays
        // and a DayOfWeek Tag. A box that isn't in that collection, or has no such tag, is neither
        // loaded nor saved.
        panel.Controls.Add(PresentationDayBox("CheckPullSun", "PresPc_DaySun", "PresPc_DaySun_ToolTip", 12, 344));
        panel.Controls.Add(PresentationDayBox("CheckPullMon", "PresPc_DayMon", "PresPc_DayMon_ToolTip", 150, 344));
        panel.Controls.Add(PresentationDayBox("CheckPullTue", "PresPc_DayTue", "PresPc_DayTue_ToolTip", 288, 344));
        panel.Controls.Add(PresentationDayBox("CheckPullWed", "PresPc_DayWed", "PresPc_DayWed_ToolTip", 426, 344));
        panel.Controls.Add(PresentationDayBox("CheckPullThu", "PresPc_DayThu", "PresPc_DayThu_ToolTip", 564, 344));
        panel.Controls.Add(PresentationDayBox("CheckPullFri", "PresPc_DayFri", "PresPc_DayFri_ToolTip", 12, 380));
        panel.Controls.Add(PresentationDayBox("CheckPullSat", "PresPc_DaySat", "PresPc_DaySat_ToolTip", 150, 380));
        panel.Controls.Add(LabelAt("PresPc_KeepDays", 12, 424));
        // The 1–90 range and the value 7 hold only until LoadPresentationPc replaces them with the
        // saved keep days.
        _presKeep = new NumericUpDown { Name = "NumberPresentationKeepDays", Location = new Point(280, 420), Size = new Size(80, 32), Minimum = 1, Maximum = 90, Value = 7 };
        LorleVelToolTips.Set(_presKeep, "PresPc_KeepDays_ToolTip");
        panel.Controls.Add(_presKeep);
        panel.Controls.Add(PresentationPill("ButtonPresentationSave", "PresPc_Save", "PresPc_Save_ToolTip", 12, 468, Color.FromArgb(22, 163, 74), SavePresentationPc));
        // The register, unregister, signup, approve, revoke and purge actions are async. Track
        // receives their tasks, so the click handlers return without awaiting.
        _presRegister = PresentationPill("ButtonPresentationRegister", "PresPc_Register", "PresPc_Register_ToolTip", 200, 468, Color.FromArgb(124, 58, 237), () => Track(RegisterPresentationPc()));
        panel.Controls.Add(_presRegister);
        panel.Controls.Add(PresentationPill("ButtonPresentationUnregister", "PresPc_Unregister", "PresPc_Unregister_ToolTip", 460, 468, Color.FromArgb(185, 28, 28), () => Track(UnregisterPresentationPc())));
        _presNote = new Label { Name = "LabelPresentationNote", ForeColor = Color.Black, BackColor = Color.FromArgb(255, 210, 63), Location = new Point(12, 516), Size = new Size(900, 56) };
        panel.Controls.Add(_presNote);

        panel.Controls.Add(LabelAt("PresPc_ChurchName", 12, 584));
        _presChurchName = PresentationTextBox("TextPresentationChurchName", "PresPc_ChurchName_ToolTip", 280, 580, 280);
        panel.Controls.Add(_presChurchName);
        panel.Controls.Add(LabelAt("PresPc_Email", 12, 624));
        _presEmail = PresentationTextBox("TextPresentationEmail", "PresPc_Email_ToolTip", 280, 620, 280);
        panel.Controls.Add(_presEmail);
        _presSignup = PresentationPill("ButtonPresentationPackagesOnly", "PresPc_PackagesOnly", "PresPc_PackagesOnly_ToolTip", 580, 612, Color.FromArgb(124, 58, 237), () => Track(SignupPackagesOnly()));
        panel.Controls.Add(_presSignup);

        panel.Controls.Add(PresentationPill("ButtonPresentationStartup", "PresPc_Startup", "PresPc_Startup_ToolTip", 12, 668, Color.FromArgb(22, 163, 74), CreatePresentationStartup));
        panel.Controls.Add(PresentationPill("ButtonPresentationWake", "PresPc_Wake", "PresPc_Wake_ToolTip", 280, 668, Color.FromArgb(59, 130, 246), CreatePresentationWake));

        panel.Controls.Add(LabelAt("PresPc_Code", 12, 720));
        _presCode = PresentationTextBox("TextPresentationPairingCode", "PresPc_Code_ToolTip", 280, 716, 160);
        panel.Controls.Add(_presCode);
        panel.Controls.Add(PresentationPill("ButtonPresentationApprove", "PresPc_Approve", "PresPc_Approve_ToolTip", 460, 712, Color.FromArgb(124, 58, 237), () => Track(ApprovePresentationPc())));
        panel.Controls.Add(LabelAt("PresPc_Devices", 12, 764));
        _presDevices = new ListBox { Name = "ListPresentationDevices", Location = new Point(12, 796), Size = new Size(700, 160) };
        LorleVelToolTips.Set(_presDevices, "PresPc_Devices_ToolTip");
        panel.Controls.Add(_presDevices);
        panel.Controls.Add(PresentationPill("ButtonPresentationRevoke", "PresPc_Revoke", "PresPc_Revoke_ToolTip", 730, 796, Color.FromArgb(185, 28, 28), () => Track(RevokePresentationPc())));
        panel.Controls.Add(PresentationPill("ButtonPresentationPurge", "PresPc_Purge", "PresPc_Purge_ToolTip", 730, 852, Color.FromArgb(185, 28, 28), () => Track(PurgePresentationPackages())));
        panel.Controls.Add(new Label { Text = Strings.Get("PresPc_Guide"), ForeColor = Color.Black, Location = new Point(12, 980), Size = new Size(900, 100) });

        // The card is added before loading, so every default set above is overwritten by the saved
        // values.
        PanelKiosk.Controls.Add(panel);
        LoadPresentationPc();
    }

    private void DrawPresentationSoftware(object sender, DrawItemEventArgs e)
    {
        // An index of -1 means there is no item to paint, and returning here avoids reading
        // Items[-1].
        if (e.Index < 0 || _presSoftware == null) { return; }
        // Items at index 3 and above are painted grey whether or not they are selected, so the
        // selection highlight never appears on them.
        bool disabled = e.Index >= 3;
        Color bg = disabled ? Color.FromArgb(229, 231, 235) : e.State.HasFlag(DrawItemState.Selected) ? Color.FromArgb(219, 234, 254) : Color.White;
        Color fg = disabled ? Color.FromArgb(55, 65, 81) : Color.Black;
        using var brush = new SolidBrush(bg);
        e.Graphics.FillRectangle(brush, e.Bounds);
        TextRenderer.DrawText(e.Graphics, _presSoftware.Items[e.Index]?.ToString(), e.Font, e.Bounds, fg, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
    }

    private void KeepSavedSoftware()
    {
        if (_presSoftware == null) { return; }
        // Choosing index 3 or 4 snaps back to the last valid choice. Setting SelectedIndex raises
        // SelectedIndexChanged again and re-enters this method with that valid index, which
        // records it and reruns UpdateProFields. For example, going from 2 to 4 restores 2.
        if (_presSoftware.SelectedIndex >= 3)
        {
            _presSoftware.SelectedIndex = _presSoftwareKeep;
            Note(Strings.Get("PresPc_LaterNote"));
            return;
        }
        // _presSoftwareKeep only ever holds 0, 1 or 2, or the value restored from it, so reverting
        // always lands on a valid entry.
        _presSoftwareKeep = _presSoftware.SelectedIndex;
        UpdateProFields();
    }

    private string SelectedPresentationSoftware()
    {
        if (_presSoftware == null) { return "LorleVel"; }
        // Index-to-name mapping must match the item order added in AddPresentationPcCard; anything
        // other than 1 or 2 (including -1 for no selection) falls back to "LorleVel".
        return _presSoftware.SelectedIndex switch { 1 => "EasyWorship", 2 => "ProPresenter", _ => "LorleVel" };
    }

    private void UpdateProFields()
    {
        string software = SelectedPresentationSoftware();
        // Two separate rules drive the rows: one covers the method and library rows, the other the
        // program-to-open row.
        bool show = PresentationPcSoftware.ShowsProPresenterFields(software);
        bool showProgram = PresentationPcSoftware.ShowsProgramToOpen(software);
        if (_presExeLabel != null) { _presExeLabel.Visible = showProgram; }
        if (_presExe != null) { _presExe.Visible = showProgram; }
        if (_presExeButton != null) { _presExeButton.Visible = showProgram; }
        ApplyPresentationDefaults(software);
        if (_presMethodLabel != null) { _presMethodLabel.Visible = show; }
        if (_presMethod != null) { _presMethod.Visible = show; }
        if (_presLibraryLabel != null) { _presLibraryLabel.Visible = show; }
        if (_presLibrary != null) { _presLibrary.Visible = show; }
        if (_presLibraryButton != null) { _presLibraryButton.Visible = show; }
    }

    private void ApplyPresentationDefaults(string software)
    {
        // The folder is replaced only when its text is one that IsAutomaticFolder recognises. A
        // folder the user typed survives a switch of software.
        if (_presFolder != null && PresentationPcSoftware.IsAutomaticFolder(_presFolder.Text))
        {
            _presFolder.Text = PresentationPcSoftware.DefaultFolder(software);
        }
        // Software with no program to open leaves the executable box empty. Switching back to a
        // program-based option therefore finds it blank and runs detection again.
        if (!PresentationPcSoftware.ShowsProgramToOpen(software))
        {
            if (_presExe != null) { _presExe.Text = string.Empty; }
            return;
        }
        // Detection fills the box only when it is blank, so a path the user typed is never
        // overwritten. A failed detection leaves it empty.
        if (_presExe != null && string.IsNullOrWhiteSpace(_presExe.Text)) { _presExe.Text = DetectPresentationExecutable(software) ?? string.Empty; }
    }

    private static string? DetectPresentationExecutable(string software)
    {
        // ProPresenter is looked up among installed programs first, then in the fixed Program
        // Files paths. EasyWorship uses only the fixed paths, and any other name returns null.
        if (string.Equals(software, "ProPresenter", StringComparison.Ordinal)) { return InstalledDesktopPrograms.FindProPresenter() ?? FirstExisting(ProPresenterInstallPaths()); }
        if (string.Equals(software, "EasyWorship", StringComparison.Ordinal)) { return FirstExisting(EasyWorshipInstallPaths()); }
        return null;
    }

    private static IEnumerable<string> EasyWorshipInstallPaths()
    {
        // The order of these paths decides which one wins when both exist: the ProgramFiles copy
        // is found before the ProgramFilesX86 one.
        yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "EasyWorship", "EasyWorship.exe");
        yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "EasyWorship", "EasyWorship.exe");
    }

    private static IEnumerable<string> ProPresenterInstallPaths()
    {
        yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Renewed Vision", "ProPresenter", "ProPresenter.exe");
        yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Renewed Vision", "ProPresenter", "ProPresenter.exe");
    }

    private static string? FirstExisting(IEnumerable<string> paths)
    {
        foreach (string path in paths)
        {
            // Blank paths are skipped, and an exception on one path is swallowed so the remaining
            // candidates are still tried. Null means none of them exists.
            try { if (!string.IsNullOrWhiteSpace(path) && File.Exists(path)) { return path; } }
            catch (Exception) { }
        }
        return null;
    }

    private void LoadPresentationPc()
    {
        PresentationPcSettings settings = PresentationPcFile.LoadSettings(null);
        if (_presEnable != null) { _presEnable.Checked = settings.Enabled; }
        if (_presFolder != null) { _presFolder.Text = settings.ServiceFolder; }
        if (_presExe != null) { _presExe.Text = settings.ExecutablePath; }
        if (_presSoftware != null)
        {
            string canonical = PresentationPcSoftware.Canonical(settings.Software);
            // The canonical name maps to the combo index, and any unrecognised or empty name
            // selects 0.
            _presSoftware.SelectedIndex = string.Equals(canonical, "EasyWorship", StringComparison.Ordinal) ? 1 : string.Equals(canonical, "ProPresenter", StringComparison.Ordinal) ? 2 : 0;
            // Recording the loaded index makes later reverts in KeepSavedSoftware return to the
            // saved software, not to the initial 0.
            _presSoftwareKeep = _presSoftware.SelectedIndex;
        }
        // Only a canonical "PackagedPro" selects the second method, and every other stored value
        // shows the first.
        if (_presMethod != null) { _presMethod.SelectedIndex = PresentationProMethod.Canonical(settings.ProMethod) == "PackagedPro" ? 1 : 0; }
        if (_presLibrary != null) { _presLibrary.Text = settings.LibraryFolder; }
        if (_presChurchName != null) { _presChurchName.Text = settings.ChurchName ?? string.Empty; }
        if (_presEmail != null) { _presEmail.Text = settings.ContactEmail ?? string.Empty; }
        // A blank saved pull time is shown as 07:00.
        if (_presTime != null) { _presTime.Text = string.IsNullOrWhiteSpace(settings.PullTime) ? "07:00" : settings.PullTime; }
        if (_presKeep != null) { _presKeep.Value = ServicePackagePurgeRules.ClampKeepDays(settings.KeepDays); }
        // Each day box is checked exactly when its tagged DayOfWeek appears in the parsed saved
        // days, so boxes not listed are unchecked.
        IReadOnlyList<DayOfWeek> days = PresentationPullClock.Days(settings.PullDays);
        foreach (CheckBox day in _presDays)
        {
            if (day.Tag is DayOfWeek name) { day.Checked = days.Contains(name); }
        }
        // This call also runs when the loaded index equals the current one and
        // SelectedIndexChanged doesn't fire. It also refills defaults after the executable text
        // set above.
        UpdateProFields();
    }

    private PresentationPcSettings ReadPresentationCard()
    {
        // Building on the saved file keeps properties the card doesn't show, such as
        // ServiceBaseUrl, when the result is saved again.
        PresentationPcSettings settings = PresentationPcFile.LoadSettings(null);
        settings.Enabled = _presEnable != null && _presEnable.Checked;
        settings.Software = SelectedPresentationSoftware();
        settings.ServiceFolder = _presFolder?.Text.Trim() ?? string.Empty;
        // A blank or automatic folder is stored as the concrete default folder for the chosen
        // software.
        if (string.IsNullOrWhiteSpace(settings.ServiceFolder) || PresentationPcSoftware.IsAutomaticFolder(settings.ServiceFolder)) { settings.ServiceFolder = PresentationPcSoftware.DefaultFolder(settings.Software); }
        // The executable path is saved only for software that opens a program, and is stored empty
        // otherwise.
        settings.ExecutablePath = PresentationPcSoftware.ShowsProgramToOpen(settings.Software) ? _presExe?.Text.Trim() ?? string.Empty : string.Empty;
        settings.ProMethod = _presMethod != null && _presMethod.SelectedIndex == 1 ? "PackagedPro" : "LocalApi";
        settings.LibraryFolder = _presLibrary?.Text.Trim() ?? string.Empty;
        // The ?? keeps the saved name or email only when the control doesn't exist. An existing
        // box that is empty saves an empty string.
        settings.ChurchName = _presChurchName?.Text.Trim() ?? settings.ChurchName;
        settings.ContactEmail = _presEmail?.Text.Trim() ?? settings.ContactEmail;
        // The time text is parsed and rewritten as two-digit hours and minutes, so a 7 h 5 min
        // value is stored as "07:05".
        settings.PullTime = PresentationPullClock.Time(_presTime?.Text).ToString("hh\\:mm", CultureInfo.InvariantCulture);
        settings.KeepDays = _presKeep == null ? 7 : (int)_presKeep.Value;
        // Pull days are rebuilt from the checked boxes as DayOfWeek names, such as "Sunday". With
        // no boxes checked, an empty list is stored.
        settings.PullDays = new List<string>();
        foreach (CheckBox day in _presDays)
        {
            if (day.Checked && day.Tag is DayOfWeek name) { settings.PullDays.Add(name.ToString()); }
        }
        // A base URL is filled only when none is saved. It comes from the hosted database
        // settings, and a fixed address is used when that read returns null or throws.
        if (string.IsNullOrWhiteSpace(settings.ServiceBaseUrl))
        {
            try { settings.ServiceBaseUrl = HostedDatabaseSettings.Read()?.ServiceBaseUrl ?? "https://hosted-service.example"; }
            catch (Exception) { settings.ServiceBaseUrl = "https://hosted-service.example"; }
        }
        return settings;
    }

    private void SavePresentationPc()
    {
        // Exceptions from SaveSettings are not caught here, so the note and the keep-days push run
        // only after a successful save.
        PresentationPcSettings settings = ReadPresentationCard();
        PresentationPcFile.SaveSettings(settings, null);
        Note(Strings.Get("PresPc_Saved"));
        Track(PushKeepDays(settings));
    }

    private async Task RegisterPresentationPc()
    {
        // The button is disabled to block a second request while one is running. The finally block
        // re-enables it on every exit, including early returns.
        if (_presRegister != null) { _presRegister.Enabled = false; }
        Note(Strings.Get("PresPc_Contacting"));
        try
        {
            PresentationPcSettings settings = ReadPresentationCard();
            try { PresentationPcFile.SaveSettings(settings, null); }
            catch (Exception save)
            {
                SimpleFileLogger.LogError("Presentation PC settings were not saved.", save);
                Note(string.Format(CultureInfo.CurrentCulture, Strings.Get("PresPc_SaveFailed"), PresentationPcFile.SettingsPath()));
                return;
            }
            // Registration stops only when the card is disabled and no package access is
            // available. Either condition alone lets it continue.
            if (!settings.Enabled && !PresentationPackageAccess.TryGet(out _))
            {
                Note(Strings.Get("PresPc_NotHosted"));
                return;
            }
            // A trailing slash is trimmed before the base URL goes to PackageHttp and into the log
            // lines.
            string baseUrl = string.IsNullOrWhiteSpace(settings.ServiceBaseUrl) ? "https://hosted-service.example" : settings.ServiceBaseUrl.TrimEnd('/');
            // The request body carries only the machine name, as deviceName.
            string body = JsonSerializer.Serialize(new { deviceName = Environment.MachineName });
            using HttpClient http = PackageHttp(baseUrl);
            SimpleFileLogger.LogInfo("Presentation register contacting " + baseUrl);
            using StringContent content = new(body, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await http.PostAsync("v1/packages/pairing/start", content).ConfigureAwait(true);
            // The body is read before the status check but parsed only on success. On failure,
            // only the numeric status is shown.
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
            SimpleFileLogger.LogInfo("Presentation register " + baseUrl + " status " + ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture));
            if (!response.IsSuccessStatusCode)
            {
                Note(string.Format(CultureInfo.CurrentCulture, Strings.Get("PresPc_RegisterHttp"), ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture)));
                return;
            }
            using JsonDocument json = JsonDocument.Parse(text);
            // The reply must have both "code" and "pairingId". If either is missing, the reply is
            // reported as bad.
            if (!json.RootElement.TryGetProperty("code", out JsonElement codeElement) || !json.RootElement.TryGetProperty("pairingId", out JsonElement idElement))
            {
                Note(Strings.Get("PresPc_RegisterBadReply"));
                return;
            }
            // GetString throws when a property isn't a JSON string, and the general catch below
            // reports that as a bad reply.
            string code = codeElement.GetString() ?? string.Empty;
            string pairingId = idElement.GetString() ?? string.Empty;
            // The code must be exactly six characters and the pairing id non-empty before anything
            // is stored.
            if (code.Length != 6 || pairingId.Length == 0)
            {
                Note(Strings.Get("PresPc_RegisterBadReply"));
                return;
            }
            // "expiresUtc" is optional. When it is missing or not a date, the expiry shown is ten
            // minutes from now, in local time.
            DateTime expires = json.RootElement.TryGetProperty("expiresUtc", out JsonElement expiresElement) && expiresElement.TryGetDateTime(out DateTime utc) ? utc.ToLocalTime() : DateTime.Now.AddMinutes(10);
            // Only the pairing id is persisted. The code is only shown to the user, and if the
            // save fails the code is never shown.
            PresentationDeviceSecret secret = new() { PairingId = pairingId };
            if (!PresentationDeviceFile.TrySave(secret))
            {
                Note(string.Format(CultureInfo.CurrentCulture, Strings.Get("PresPc_SaveFailed"), "presentation-device.bin"));
                return;
            }
            Note(string.Format(CultureInfo.CurrentCulture, Strings.Get("PresPc_CodeReady"), code, expires.ToString("h:mm tt", CultureInfo.CurrentCulture)));
            // WatchPairing is handed to Track and not awaited, so this method returns and the
            // finally block re-enables the button while pairing is still watched.
            Track(WatchPairing(baseUrl, pairingId));
        }
        catch (Exception error) when (error is TaskCanceledException || error is OperationCanceledException)
        {
            SimpleFileLogger.LogError("Presentation register timed out.", error);
            Note(Strings.Get("PresPc_RegisterTimeout"));
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("Presentation PC registration did not start.", error);
            Note(Strings.Get("PresPc_RegisterBadReply"));
        }
        finally
        {
            if (_presRegister != null) { _presRegister.Enabled = true; }
        }
    }
}
