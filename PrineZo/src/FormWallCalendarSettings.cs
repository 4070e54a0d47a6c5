/*
 * Edits the wall calendar choices kept in FormApplicationSettings.Instance. The constructor runs
 * LoadChoices, which fills the controls from UserSettings or from a fresh SettingsData when that
 * is null. SaveChoices builds a new SettingsData from the controls and hands it to
 * SaveWallCalendarSettings. The _loading flag mutes the control event handlers while code sets
 * values, and _ready blocks live overlay changes until construction ends. ListBoxDisplays and _ids
 * are parallel lists, so a selected row index is also an index into _ids. The open/close button
 * follows WallCalendarHost through its static OpenStateChanged event.
 */
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Wall calendar choices: which display, timing, view, theme, wallpaper, overlay and font.
/// Theme preview opens the live lobby; Save stores choices on this PC.
/// </summary>
public partial class FormWallCalendarSettings : Form
{
    /// <summary>
    /// Display ids in the same order as ListBoxDisplays rows. FillDisplays clears and rebuilds both
    /// together so the indexes stay matched.
    /// </summary>
    private readonly List<string> _ids = new List<string>();
    private string _savedId = "";
    private string _fontName = "";
    private bool _fontBold;
    private bool _fontItalic;
    /// <summary>
    /// True while code writes control values, so the ValueChanged and SelectedIndexChanged handlers
    /// skip their work.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Becomes true only after LoadChoices has run in the constructor. The overlay handler checks
    /// it so that loading the stored value does not call SetOverlayOpacity.
    /// </summary>
    private bool _ready;
    /// <summary>
    /// When true, the font size follows the selected screen and is saved as 0. It is loaded as true
    /// when the stored size is 0 or less, and it is cleared by a manual size edit or by a different
    /// size chosen in the font dialog.
    /// </summary>
    private bool _sizeIsAutomatic = true;
    private int _savedFontSize;
    /// <summary>
    /// Overlay value last loaded or saved. OnFormClosing sets the live calendar back to this value
    /// when the slider has moved since then.
    /// </summary>
    private int _savedOverlay = 70;
    /// <summary>
    /// Font created for the preview label, kept here so that the next preview, or closing the form,
    /// disposes it.
    /// </summary>
    private Font? _previewFont;

    public FormWallCalendarSettings()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        // The handler is removed in FormClosed so the static host event stops calling into a
        // closed form.
        WallCalendarHost.OpenStateChanged += Host_OpenStateChanged;
        FormClosed += delegate
        {
            WallCalendarHost.OpenStateChanged -= Host_OpenStateChanged;
            ReplacePreviewFont(null);
        };

        LoadChoices();
        // Set after LoadChoices so that the slider assignment made during loading never reaches
        // the live wall calendar.
        _ready = true;
    }

    /// <summary>
    /// Runs on every close path, including ButtonClose. Because SaveChoices updates _savedOverlay,
    /// a saved value is left in place and only an unsaved slider move is undone.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Undo the live overlay preview when it was not saved.
        if (TrackBarOverlay.Value != _savedOverlay)
        {
            WallCalendarHost.SetOverlayOpacity(_savedOverlay);
        }

        base.OnFormClosing(e);
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // Checks the host state again once the window is visible; LoadChoices already set the text
        // during construction.
        RefreshOpenButton();
    }

    private void Host_OpenStateChanged(object? sender, EventArgs e)
    {
        // Also close may come from the wall screen; keep this window truthful.
        if (IsDisposed || Disposing)
        {
            return;
        }

        // The event can be raised off the UI thread. BeginInvoke queues the refresh on the form's
        // thread without blocking whoever raised it.
        if (InvokeRequired)
        {
            BeginInvoke(new Action(RefreshOpenButton));
            return;
        }

        RefreshOpenButton();
    }

    private void LoadChoices()
    {
        _loading = true;
        var data = FormApplicationSettings.Instance.UserSettings
            ?? new FormApplicationSettings.SettingsData();

        _savedId = data.WallCalendarDisplayId ?? "";
        _fontName = data.WallCalendarFontName ?? "";
        _fontBold = data.WallCalendarFontBold;
        _fontItalic = data.WallCalendarFontItalic;
        _savedFontSize = data.WallCalendarFontSize;
        _sizeIsAutomatic = _savedFontSize <= 0;
        // Clamp replaces an out-of-range value instead of pinning it to a limit. For example, 0
        // idle minutes becomes 3 and 500 refresh minutes becomes 5.
        NumericUpDownIdle.Value = Clamp(data.WallCalendarIdleMinutes, 1, 180, 3);
        NumericUpDownRefresh.Value = Clamp(data.WallCalendarRefreshMinutes, 1, 180, 5);
        if (data.WallCalendarWeekView)
        {
            RadioButtonWeek.Checked = true;
        }
        else
        {
            RadioButtonMonth.Checked = true;
        }

        CheckBoxStart.Checked = data.WallCalendarStartWithPrineZo;
        // Any normalized value other than "Dark" or "Windows" checks Light.
        var theme = WallCalendarTheme.Normalize(data.WallCalendarTheme);
        if (theme == "Dark")
        {
            RadioButtonDark.Checked = true;
        }
        else if (theme == "Windows")
        {
            RadioButtonWindows.Checked = true;
        }
        else
        {
            RadioButtonLight.Checked = true;
        }

        TextBoxWallpaper.Text = data.WallCalendarWallpaperPath ?? "";
        _savedOverlay = WallCalendarTheme.NormalizeOverlay(data.WallCalendarOverlayOpacity);
        // This assignment fires TrackBarOverlay_ValueChanged, which returns early because _loading
        // is true.
        TrackBarOverlay.Value = _savedOverlay;
        // Called directly because ValueChanged does not fire when the stored value equals the
        // designer's 70, and because the enabled state depends on the wallpaper text set above.
        ShowOverlay();

        var fit = WallCalendarWallpaper.NormalizeFit(data.WallCalendarWallpaperFit);
        var fitIndex = ComboBoxWallpaperFit.FindStringExact(fit);
        // A fit name not found in the list selects index 0, "Fill".
        ComboBoxWallpaperFit.SelectedIndex = fitIndex < 0 ? 0 : fitIndex;

        // FillDisplays must come before ShowFont, since an automatic size reads the selected
        // screen. The selection change it causes is skipped while _loading is true.
        FillDisplays();
        ShowFont();
        _loading = false;
        RefreshOpenButton();
    }

    /// <summary>Lists saved + connected displays and picks the saved one.</summary>
    private void FillDisplays()
    {
        ListBoxDisplays.Items.Clear();
        _ids.Clear();

        // An empty saved id counts as connected, so the warning row appears only for a real id
        // whose display is absent.
        var savedConnected = string.IsNullOrWhiteSpace(_savedId) || WallDisplays.IsConnected(_savedId);
        if (!string.IsNullOrWhiteSpace(_savedId) && !savedConnected)
        {
            // This placeholder row is index 0 and its _ids entry keeps the saved id, so saving
            // with it selected keeps that id.
            ListBoxDisplays.Items.Add("Saved display is not connected");
            _ids.Add(_savedId);
            LabelSaved.Text = "The saved display is not plugged in. The wall calendar uses the primary display until that screen is connected or you choose another.";
        }
        else
        {
            LabelSaved.Text = "";
        }

        // pick stays 0 when no connected id matches. For example, a missing saved display with two
        // screens connected gives three rows, and the placeholder row is selected.
        var pick = 0;
        var all = WallDisplays.Connected();
        for (var i = 0; i < all.Count; i++)
        {
            ListBoxDisplays.Items.Add(all[i].ListText);
            _ids.Add(all[i].Id);
            if (string.Equals(all[i].Id, _savedId, StringComparison.OrdinalIgnoreCase))
            {
                pick = ListBoxDisplays.Items.Count - 1;
            }
        }

        // With no rows, nothing is selected and SelectedScreen falls back to the primary screen.
        if (ListBoxDisplays.Items.Count > 0)
        {
            ListBoxDisplays.SelectedIndex = pick;
        }
    }

    /// <summary>Button reads "Open wall calendar" or "Close wall calendar".</summary>
    private void RefreshOpenButton()
    {
        // This can run through BeginInvoke after the form or the button has been disposed.
        if (IsDisposed || Disposing || ButtonOpenDisplay.IsDisposed)
        {
            return;
        }

        ButtonOpenDisplay.Text = WallCalendarHost.IsOpen
            ? "Close wall calendar"
            : "Open wall calendar";
    }

    private void ButtonIdentify_Click(object? sender, EventArgs e)
    {
        FormWallCalendarIdentify.FlashAll();
    }

    private void ButtonSave_Click(object? sender, EventArgs e)
    {
        // Saving first means ApplySavedSettings reads the new values.
        SaveChoices();
        if (WallCalendarHost.IsOpen)
        {
            // Apply the saved choices to the open wall calendar.
            WallCalendarHost.ApplySavedSettings();
        }
    }

        private void ButtonOpenDisplay_Click(object? sender, EventArgs e)
    {
        if (WallCalendarHost.IsOpen)
        {
            WallCalendarHost.Close();
            RefreshOpenButton();
            return;
        }

        // Open with the checked choices, saved, same as Save.
        SaveChoices();
        // The choices stay saved even when Open fails, and the button text is left as it was.
        if (!WallCalendarHost.Open())
        {
            return;
        }

        RefreshOpenButton();
    }

    private const string HelpText =
        "Wall Calendar" + "\r\n\r\n" +
        "Display chooses the lobby screen. Identify flashes that display's Windows number. The choice is saved by the monitor itself. Return to this month after, and Refresh every, are in minutes. Open on Month or Week. Start when LorleVel™ opens shows the lobby calendar after sign-in.\r\n\r\n" +
        "Look sets Light, Dark, or Match Windows, a wallpaper, overlay opacity, and the font.\r\n\r\n" +
        "Touch opens the Windows setting that ties a USB touch screen to a display. Open wall calendar shows the lobby. Save stores these choices. Close leaves them as they were.";
    private void ButtonModuleHelp_Click(object? sender, EventArgs e)
    {
        FormGeneralHelp.Show(this, "Wall Calendar Help", HelpText, "Wall Calendar", null, null);
    }

    private void ButtonClose_Click(object? sender, EventArgs e)
    {
        Close();
    }

    // They preview a theme. If the wall calendar already shows that theme,
    // bring it forward instead of switching again.
    private void ShowLightCalendarSample_Click(object? sender, EventArgs e)
    {
        if (WallCalendarHost.IsOpen && WallCalendarHost.IsShowing(WallCalendarTheme.Light))
        {
            WallCalendarHost.BringAboveUserSettings();
            return;
        }

        if (!WallCalendarHost.IsOpen && !WallCalendarHost.Open())
        {
            return;
        }

        WallCalendarHost.ShowPalette(WallCalendarTheme.Light);
        WallCalendarHost.BringAboveUserSettings();
    }

    private void ShowDarkCalendarSample_Click(object? sender, EventArgs e)
    {
        if (WallCalendarHost.IsOpen && WallCalendarHost.IsShowing(WallCalendarTheme.Dark))
        {
            WallCalendarHost.BringAboveUserSettings();
            return;
        }

        if (!WallCalendarHost.IsOpen && !WallCalendarHost.Open())
        {
            return;
        }

        WallCalendarHost.ShowPalette(WallCalendarTheme.Dark);
        WallCalendarHost.BringAboveUserSettings();
    }

    private void ButtonCalibrateTouch_Click(object? sender, EventArgs e)
    {
        // A null result means the Windows setting opened. Any other result is text that is shown
        // to the user.
        var failure = WallCalendarTouchSetup.Open(null, null);
        if (failure is null)
        {
            return;
        }

        OwnedDialog.ShowMessage(
            this,
            failure,
            "Touch screen",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
    }

    /// <summary>
    /// Awaiting the picker keeps the UI responsive. A null choice leaves the current path
    /// unchanged.
    /// </summary>
    private async void ButtonWallpaperBrowse_Click(object? sender, EventArgs e)
    {
        // Library media only: pick here, then save. No file dialog here.
        var choice = await MediaLibraryPicture.ChooseAsync(
            this,
            sender as Button,
            false,
            true);
        if (choice is null)
        {
            return;
        }

        TextBoxWallpaper.Text = choice.Path;
        // A new path enables the overlay controls.
        ShowOverlay();
    }

    private void ButtonWallpaperClear_Click(object? sender, EventArgs e)
    {
        TextBoxWallpaper.Text = "";
        // Clearing the path disables the overlay controls; the slider keeps its value.
        ShowOverlay();
    }

    private void TrackBarOverlay_ValueChanged(object? sender, EventArgs e)
    {
        ShowOverlay();
        // The percent label updates even during load, but the live host is only told after
        // construction.
        if (_loading || !_ready)
        {
            return;
        }

        WallCalendarHost.SetOverlayOpacity(TrackBarOverlay.Value);
    }

    private void ShowOverlay()
    {
        LabelOverlayPercent.Text = TrackBarOverlay.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) + "%";
        bool hasWallpaper = !string.IsNullOrWhiteSpace(TextBoxWallpaper.Text);
        LabelOverlay.Enabled = hasWallpaper;
        TrackBarOverlay.Enabled = hasWallpaper;
        LabelOverlayPercent.Enabled = hasWallpaper;
    }

        private void ListBoxDisplays_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Only an automatic size follows a change of display; a fixed size stays as it is.
        if (_loading || !_sizeIsAutomatic)
        {
            return;
        }

        ShowFont();
    }

    private void NumericUpDownFontSize_ValueChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        // Reached only by edits made outside ShowFont and loading. Any such edit makes the size
        // fixed at that value.
        _sizeIsAutomatic = false;
        _savedFontSize = (int)NumericUpDownFontSize.Value;
        UpdatePreview();
    }

    private void ButtonChooseFont_Click(object? sender, EventArgs e)
    {
        using var dialog = new FontDialog();
        dialog.ShowColor = false;
        dialog.ShowEffects = false;
        dialog.FontMustExist = true;
        dialog.MinSize = 8;
        dialog.MaxSize = 96;

        // The dialog opens on the current name, size and style; `using` disposes this font when
        // the method ends.
        using var current = WallCalendarFonts.Create(
            _fontName,
            (float)NumericUpDownFontSize.Value,
            WallCalendarFonts.EventStyle(_fontBold, _fontItalic));
        dialog.Font = current;

        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
        {
            return;
        }

        var chosen = dialog.Font;
        // The size is rounded away from zero and then clamped, so 10.5 points becomes 11.
        var chosenSize = WallCalendarFonts.Clamp((int)Math.Round(chosen.SizeInPoints, MidpointRounding.AwayFromZero));
        var sizeChanged = chosenSize != (int)NumericUpDownFontSize.Value;
        _fontName = chosen.FontFamily?.Name ?? "";
        _fontBold = chosen.Bold;
        _fontItalic = chosen.Italic;
        // An automatic size survives only when the dialog size equals the shown one. For example,
        // with automatic 14 shown, choosing 14 stays automatic, while choosing 18 fixes the size
        // at 18.
        if (!_sizeIsAutomatic || sizeChanged)
        {
            _sizeIsAutomatic = false;
            _savedFontSize = chosenSize;
        }

        // Dispose only if Windows Forms returned a different object.
        if (!ReferenceEquals(chosen, current))
        {
            chosen.Dispose();
        }

        ShowFont();
    }

    private void ShowFont()
    {
        // An automatic size comes from the selected screen's height and DPI; a fixed size is
        // clamped first.
        var size = _sizeIsAutomatic
            ? WallCalendarFonts.DefaultEventPoints(SelectedHeight(), SelectedDpi())
            : WallCalendarFonts.Clamp(_savedFontSize);
        // The old flag is saved and restored so the write below is not treated as a user edit, and
        // a call made during load leaves _loading true afterwards.
        var oldLoading = _loading;
        _loading = true;
        NumericUpDownFontSize.Value = size;
        _loading = oldLoading;
        UpdatePreview();
    }

    private void UpdatePreview()
    {
        // The preview never exceeds 16 points. A size of 40 previews at 16, while 12 previews at
        // 12.
        var size = Math.Min(16F, (float)NumericUpDownFontSize.Value);
        var preview = WallCalendarFonts.Create(
            _fontName,
            size,
            WallCalendarFonts.EventStyle(_fontBold, _fontItalic));
        // On the first call _previewFont is null, so the label's designer font is the one
        // disposed. Later calls dispose the previous preview.
        var old = _previewFont ?? LabelFontPreview.Font;
        LabelFontPreview.Font = preview;
        _previewFont = preview;
        if (old is not null && !ReferenceEquals(old, preview))
        {
            old.Dispose();
        }
    }

    /// <summary>
    /// Swaps the tracked preview font and disposes the previous one unless it is the same object.
    /// The label's Font is not touched here.
    /// </summary>
    private void ReplacePreviewFont(Font? font)
    {
        var old = _previewFont;
        _previewFont = font;
        if (old is not null && !ReferenceEquals(old, font))
        {
            old.Dispose();
        }
    }

    private int SelectedHeight()
    {
        var screen = SelectedScreen();
        // Uses 1080 pixels when no screen is found.
        return screen is null ? 1080 : screen.Bounds.Height;
    }

    private int SelectedDpi()
    {
        return WallCalendarFonts.DpiForScreen(SelectedScreen());
    }

    private Screen? SelectedScreen()
    {
        var pick = ListBoxDisplays.SelectedIndex;
        // No selection, or an index beyond _ids, gives an empty id. ScreenFor's result is used, or
        // else the primary screen.
        var id = pick >= 0 && pick < _ids.Count ? _ids[pick] : "";
        return WallDisplays.ScreenFor(id) ?? Screen.PrimaryScreen;
    }

    private void SaveChoices()
    {
        // Starts from the saved id, so saving with no row selected keeps the previous id.
        var id = _savedId;
        var pick = ListBoxDisplays.SelectedIndex;
        if (pick >= 0 && pick < _ids.Count)
        {
            id = _ids[pick];
        }

        // Size 0 marks an automatic size, which LoadChoices reads back as automatic. Theme is
        // stored as "Dark", "Windows" or otherwise "Light".
        var data = new FormApplicationSettings.SettingsData
        {
            WallCalendarDisplayId = id ?? "",
            WallCalendarIdleMinutes = (int)NumericUpDownIdle.Value,
            WallCalendarRefreshMinutes = (int)NumericUpDownRefresh.Value,
            WallCalendarWeekView = RadioButtonWeek.Checked,
            WallCalendarStartWithPrineZo = CheckBoxStart.Checked,
            WallCalendarWallpaperPath = TextBoxWallpaper.Text.Trim(),
            WallCalendarWallpaperFit = WallCalendarWallpaper.NormalizeFit(ComboBoxWallpaperFit.Text),
            WallCalendarFontName = _fontName ?? "",
            WallCalendarFontSize = _sizeIsAutomatic ? 0 : (int)NumericUpDownFontSize.Value,
            WallCalendarFontBold = _fontBold,
            WallCalendarFontItalic = _fontItalic,
            WallCalendarTheme = RadioButtonDark.Checked
                ? "Dark"
                : RadioButtonWindows.Checked ? "Windows" : "Light",
            WallCalendarOverlayOpacity = WallCalendarTheme.NormalizeOverlay(TrackBarOverlay.Value)
        };
        FormApplicationSettings.Instance.SaveWallCalendarSettings(data);
        // The saved overlay is now the one kept on close.
        _savedId = data.WallCalendarDisplayId;
        _savedOverlay = data.WallCalendarOverlayOpacity;
        // Rebuilding after the save drops the "not connected" row once a connected display has
        // been saved, and reselects the saved display.
        FillDisplays();
    }

    private static decimal Clamp(int value, int low, int high, int fallback)
    {
        // Returns the fallback rather than the nearest bound, and the int result widens to decimal
        // for NumericUpDown.Value.
        if (value < low || value > high)
        {
            value = fallback;
        }

        return value;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the tracked preview font when the form is disposed.
            ReplacePreviewFont(null);
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }
}
