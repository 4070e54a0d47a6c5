/*
 * Edits a list of stage layout presets in a dialog with a scrolling settings column on the left
 * and a live preview on the right, then saves them through StageLayoutDatabase. The presets live
 * in _presets, whose order matches the preset combo's items, and Selected() maps the combo's index
 * back to a profile. Control events copy every setting into the selected profile through
 * RememberKind and RememberLook, then redraw the preview. ShowSelected does the reverse with the
 * _filling flag set, so those events cannot write a half-loaded profile back. RefreshPreview
 * renders songs from StagePreviewSong.Samples slide by slide, and PagePreview splits slides whose
 * chords overflow the preview box into pages that the previous and next buttons step through.
 */
using System.Globalization;

namespace PrineZo;

internal sealed class FormStageLayout : Form
{
    /// <summary>
    /// Item for the use-for combo. The combo shows Text through ToString, and Name is what gets
    /// stored in a profile's ServiceName. The first item built in FillLists has an empty Name, so a
    /// profile with an empty ServiceName selects that entry.
    /// </summary>
    private sealed class ServiceChoice
    {
        public ServiceChoice(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Pixel sizes shared by LayoutForm, RowHeight and FitHeightToContent. ScreenHeightMarginPx and
    /// ScreenWidthMarginPx also serve as minimum widths for preset buttons, captions, readouts and
    /// number boxes, so changing a screen margin changes those widths too.
    /// </summary>
    private const int LayoutPadPx = 8;
    private const int LayoutGapPx = 6;
    private const int MinRowHeightPx = 32;
    private const int RowFontExtraPx = 12;
    private const int ScreenWidthMarginPx = 48;
    private const int ScreenHeightMarginPx = 72;
    /// <summary>
    /// Bounds for the starting client width. MinStartWidthPx is also the window's minimum width set
    /// in InitializeComponent, and a third of it (240) is the narrowest settings column that
    /// LayoutForm's fallback allows.
    /// </summary>
    private const int MinStartWidthPx = 720;
    private const int MaxStartWidthPx = 1200;
    /// <summary>
    /// True only for the form built by OpenForScreenCheck. In that case LoadBook uses two built-in
    /// presets instead of the database, and SavePresets reports success without writing anything.
    /// </summary>
    private readonly bool _sample;
    private readonly string _serviceName;
    /// <summary>
    /// Index i here is item i of _preset. AddPreset and ResetSelected keep the two lists in step,
    /// and LoadBook guarantees at least one entry, so Selected() can always fall back to index 0.
    /// </summary>
    private readonly List<StageLayoutProfile> _presets = new();
    /// <summary>
    /// Handed to every database save and cleared after a save that returns Saved.
    /// </summary>
    private readonly List<int> _deletedRowIds = new();
    private readonly List<StagePreviewSong> _songs = StagePreviewSong.Samples();
    /// <summary>
    /// Whether the preset store was reachable when loaded. While it is false, SavePresets refuses
    /// to write and the banner in _unreachable is shown.
    /// </summary>
    private bool _reached = true;
    /// <summary>
    /// Set while code, not the user, is changing controls. The preset, song, kind and look handlers
    /// all return early while it is set, so loading one profile cannot overwrite it with values
    /// from another.
    /// </summary>
    private bool _filling;
    /// <summary>
    /// Preview position: _song is the sample song index, _slide is the slide within it, and
    /// _chordPage is the chord page within that slide. _chordPages is the page count that
    /// PagePreview found for the current slide and is at least 1.
    /// </summary>
    private int _song;
    private int _slide;
    private int _chordPage;
    private int _chordPages = 1;
    private readonly ComboBox _preset;
    private readonly PrineZo.UI.RockPillButton _newPreset;
    private readonly PrineZo.UI.RockPillButton _rename;
    private readonly ComboBox _useFor;
    private readonly Label _useForCaption;
    private readonly Label _fontCaption;
    private readonly Label _widthCaption;
    private readonly Label _currentSizeCaption;
    private readonly Label _nextSizeCaption;
    private readonly Label _currentColorCaption;
    private readonly Label _nextColorCaption;
    private readonly Label _nowLabelCaption;
    private readonly Label _nextLabelCaption;
    private readonly Label _backgroundCaption;
    private readonly Label _pedalNextCaption;
    private readonly Label _pedalBackCaption;
    private readonly CheckBox _usePedal;
    private readonly Panel _settings;
    private readonly Label _unreachable;
    private readonly RadioButton _classic;
    private readonly RadioButton _side;
    private readonly RadioButton _stack;
    private readonly TrackBar _width;
    private readonly Label _widthValue;
    private readonly ComboBox _font;
    private readonly NumericUpDown _currentSize;
    private readonly Label _currentValue;
    private readonly NumericUpDown _nextSize;
    private readonly Label _nextValue;
    private readonly StageChordLook _chordLook;
    private readonly CheckBox _nextBold;
    private readonly CheckBox _capitals;
    private readonly ComboBox _currentColor;
    private readonly ComboBox _nextColor;
    private readonly ComboBox _nowLabel;
    private readonly ComboBox _nextLabel;
    private readonly ComboBox _background;
    private readonly CheckBox _showSection;
    private readonly CheckBox _showCount;
    private readonly CheckBox _showClock;
    private readonly CheckBox _showNextSong;
    private readonly CheckBox _showCountdown;
    private readonly CheckBox _showAdvanced;
    private readonly CheckBox _showMessage;
    private readonly CheckBox _showBackground;
    private readonly ComboBox _pedalNext;
    private readonly ComboBox _pedalBack;
    private readonly PrineZo.UI.RockPillButton _pedalTest;
    private readonly Label _heard;
    private readonly CheckBox _debounce;
    private readonly StageBandSurface _preview;
    private readonly ComboBox _previewSong;
    private readonly PrineZo.UI.RockPillButton _previous;
    private readonly PrineZo.UI.RockPillButton _nextSlide;
    private readonly PrineZo.UI.RockPillButton _save;
    private readonly PrineZo.UI.RockPillButton _reset;
    private readonly PrineZo.UI.RockPillButton _help;
    private readonly PrineZo.UI.RockPillButton _close;

    /// <summary>
    /// Modal entry point. A null service name becomes empty, and the using block disposes the
    /// dialog once ShowDialogInFront returns.
    /// </summary>
    internal static void Show(Form owner, string serviceName)
    {
        using var dialog = new FormStageLayout(false, serviceName ?? string.Empty);
        OwnedDialog.ShowDialogInFront(owner, dialog);
    }

    /// <summary>Dev screenshot only; not wired to normal navigation.</summary>
    internal static FormStageLayout OpenForScreenCheck()
    {
        // Sample mode with a fixed service name. The form is returned unshown, and the caller owns
        // it and must dispose it.
        return new FormStageLayout(true, "Sunday morning");
    }

    /// <summary>
    /// An exact, case-sensitive "side" or "stack" checks that radio, and any other text, including
    /// null, checks classic. Because _filling is false after construction, the check change runs
    /// RememberKind, which writes the kind into the selected profile and redraws the preview.
    /// </summary>
    internal void SelectKindForScreenshot(string kind)
    {
        if (string.Equals(kind, "side", StringComparison.Ordinal))
        {
            _side.Checked = true;
            return;
        }
        if (string.Equals(kind, "stack", StringComparison.Ordinal))
        {
            _stack.Checked = true;
            return;
        }
        _classic.Checked = true;
    }

    private void ShowStageSideForScreenshot_Click(object sender, EventArgs e)
    {
        SelectKindForScreenshot("side");
    }

    private void ShowStageStackForScreenshot_Click(object sender, EventArgs e)
    {
        SelectKindForScreenshot("stack");
    }

    private FormStageLayout(bool sample, string serviceName)
    {
        InitializeComponent();
        _sample = sample;
        _serviceName = serviceName ?? string.Empty;
        Name = "FormStageLayout";
        Text = Strings.Get("Stage_LayoutTitle");
        Font = new("Segoe UI", 11f);
        BackColor = Color.White;
        ForeColor = Color.Black;
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Font;
        // Falls back to a 1280 by 720 area when there is no primary screen.
        var work = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1280, 720);
        // The width is the work area less 48, clamped to 720–1200, and the height is the work area
        // less 72. For a 1920 by 1040 work area this gives 1200 by 968. FitHeightToContent may
        // later shrink the height but never grows it.
        ClientSize = new Size(Math.Clamp(work.Width - ScreenWidthMarginPx, MinStartWidthPx, MaxStartWidthPx), work.Height - ScreenHeightMarginPx);
        _settings = new() { Name = "PanelStageLayoutSettings", AutoScroll = true, BackColor = Color.White, ForeColor = Color.Black };
        _preset = Combo("ComboStagePreset", "Stage_LayoutPreset_ToolTip");
        _newPreset = Pill("ButtonStagePresetNew", "Stage_LayoutNew", "Stage_LayoutNew_ToolTip", Color.FromArgb(29, 78, 216));
        _rename = Pill("ButtonStagePresetRename", "Stage_LayoutRename", "Stage_LayoutRename_ToolTip", Color.FromArgb(29, 78, 216));
        _useForCaption = Caption("LabelStageUseFor", "Stage_CaptionUseFor");
        _useFor = Combo("ComboStageUseFor", "Stage_LayoutUseFor_ToolTip");
        // AutoSize is off so that LayoutForm alone sets the banner's height, which is a row when
        // visible and zero when hidden.
        _unreachable = new() { Name = "LabelStageLayoutUnreachable", ForeColor = Color.Black, BackColor = Color.FromArgb(255, 210, 63), TextAlign = ContentAlignment.MiddleLeft, AutoSize = false };

        _classic = Option("RadioStageClassic", "Stage_LayoutClassic", "Stage_LayoutClassic_ToolTip");
        _side = Option("RadioStageSide", "Stage_LayoutSide", "Stage_LayoutSide_ToolTip");
        _stack = Option("RadioStageStack", "Stage_LayoutStack", "Stage_LayoutStack_ToolTip");
        _widthCaption = Caption("LabelStageWidth", "Stage_CaptionWidth");
        // The width slider runs from 30 to 80 percent. ShowSelected clamps stored widths into this
        // range before setting Value.
        _width = Slider("SliderStageWidth", "Stage_LayoutWidth_ToolTip", 30, 80);
        _widthValue = ValueLabel("LabelStageWidthValue");
        _fontCaption = Caption("LabelStageFont", "Stage_CaptionFont");
        _font = Combo("ComboStageFont", "Stage_LayoutFont_ToolTip");
        _currentSizeCaption = Caption("LabelStageCurrentSize", "Stage_CaptionCurrentSize");
        _currentSize = PointsBox("NumericStageCurrentSize", "Stage_LayoutCurrentSize_ToolTip");
        _currentValue = ValueLabel("LabelStageCurrentValue");
        _nextSizeCaption = Caption("LabelStageNextSize", "Stage_CaptionNextSize");
        _nextSize = PointsBox("NumericStageNextSize", "Stage_LayoutNextSize_ToolTip");
        _nextValue = ValueLabel("LabelStageNextValue");
        _chordLook = new() { Name = "StageChordLook" };
        _nextBold = Flag("CheckStageNextBold", "Stage_LayoutNextBold", "Stage_LayoutNextBold_ToolTip");
        _capitals = Flag("CheckStageCapitals", "Stage_LayoutCapitals", "Stage_LayoutCapitals_ToolTip");
        _currentColorCaption = Caption("LabelStageCurrentColor", "Stage_CaptionCurrentColor");
        _currentColor = Combo("ComboStageCurrentColor", "Stage_LayoutCurrentColor_ToolTip");
        _nextColorCaption = Caption("LabelStageNextColor", "Stage_CaptionNextColor");
        _nextColor = Combo("ComboStageNextColor", "Stage_LayoutNextColor_ToolTip");
        _nowLabelCaption = Caption("LabelStageNowLabel", "Stage_CaptionNowLabel");
        _nowLabel = Combo("ComboStageNowLabel", "Stage_LayoutNowLabel_ToolTip");
        _nextLabelCaption = Caption("LabelStageNextLabel", "Stage_CaptionNextLabel");
        _nextLabel = Combo("ComboStageNextLabel", "Stage_LayoutNextLabelColor_ToolTip");
        _backgroundCaption = Caption("LabelStageBackground", "Stage_CaptionBackground");
        _background = Combo("ComboStageBackground", "Stage_LayoutBackground_ToolTip");
        _showSection = Flag("CheckStageShowSection", "Stage_LayoutShowSection", "Stage_LayoutShowSection_ToolTip");
        _showCount = Flag("CheckStageShowCount", "Stage_LayoutShowCount", "Stage_LayoutShowCount_ToolTip");
        _showClock = Flag("CheckStageShowClock", "Stage_LayoutShowClock", "Stage_LayoutShowClock_ToolTip");
        _showNextSong = Flag("CheckStageShowNextSong", "Stage_LayoutShowNextSong", "Stage_LayoutShowNextSong_ToolTip");
        _showCountdown = Flag("CheckStageShowCountdown", "Stage_LayoutShowCountdown", "Stage_LayoutShowCountdown_ToolTip");
        _showAdvanced = Flag("CheckStageShowAdvanced", "Stage_LayoutShowAdvanced", "Stage_LayoutShowAdvanced_ToolTip");
        _showMessage = Flag("CheckStageShowMessage", "Stage_LayoutShowMessage", "Stage_LayoutShowMessage_ToolTip");
        _showBackground = Flag("CheckStageShowBackground", "Stage_LayoutShowBackground", "Stage_LayoutShowBackground_ToolTip");
        _usePedal = Flag("CheckStageUsePedal", "Stage_LayoutUsePedal", "Stage_LayoutUsePedal_ToolTip");
        _pedalNextCaption = Caption("LabelStagePedalNext", "Stage_CaptionPedalNext");
        _pedalNext = Combo("ComboStagePedalNext", "Stage_LayoutPedalNext_ToolTip");
        _pedalBackCaption = Caption("LabelStagePedalBack", "Stage_CaptionPedalBack");
        _pedalBack = Combo("ComboStagePedalBack", "Stage_LayoutPedalBack_ToolTip");
        _pedalTest = Pill("ButtonStagePedalTest", "Stage_LayoutPedalTest", "Stage_LayoutPedalTest_ToolTip", Color.FromArgb(255, 210, 63));
        _pedalTest.ForeColor = Color.Black;
        _heard = ValueLabel("LabelStagePedalHeard");
        _debounce = Flag("CheckStageDebounce", "Stage_LayoutDebounce", "Stage_LayoutDebounce_ToolTip");

        _preview = new() { Name = "PreviewStageLayout" };
        _previewSong = Combo("ComboStagePreviewSong", "Stage_LayoutPreviewSong_ToolTip");
        _previous = Pill("ButtonStagePreviewPrevious", "Stage_LayoutPreviewPrevious", "Stage_LayoutPreviewPrevious_ToolTip", Color.FromArgb(29, 78, 216));
        _nextSlide = Pill("ButtonStagePreviewNext", "Stage_LayoutPreviewNext", "Stage_LayoutPreviewNext_ToolTip", Color.FromArgb(29, 78, 216));
        _save = Pill("ButtonStageLayoutSave", "Stage_LayoutSave", "Stage_LayoutSave_ToolTip", Color.FromArgb(22, 163, 74));
        _reset = Pill("ButtonStageLayoutReset", "Stage_LayoutReset", "Stage_LayoutReset_ToolTip", Color.FromArgb(29, 78, 216));
        // Passing Color.Empty makes Pill skip SetChromeFace. The help button then clears its face
        // with null and is marked as a danger button instead.
        _help = Pill("ButtonStageLayoutHelp", "Stage_LayoutHelp", "Stage_LayoutHelp_ToolTip", Color.Empty);
        _help.SetChromeFace(null);
        _help.IsDanger = true;
        _close = Pill("ButtonStageLayoutClose", "Stage_LayoutClose", "Stage_LayoutClose_ToolTip", Color.FromArgb(51, 65, 85));
        // Settings controls go into the scrolling panel, while the preview, its song picker, the
        // step buttons and the bottom buttons sit directly on the form. LayoutForm positions both
        // groups.
        Controls.Add(_settings);
        _settings.Controls.Add(_preset); _settings.Controls.Add(_newPreset); _settings.Controls.Add(_rename);
        _settings.Controls.Add(_useForCaption); _settings.Controls.Add(_useFor); _settings.Controls.Add(_unreachable);
        _settings.Controls.Add(_classic); _settings.Controls.Add(_side); _settings.Controls.Add(_stack);
        _settings.Controls.Add(_widthCaption); _settings.Controls.Add(_width); _settings.Controls.Add(_widthValue);
        _settings.Controls.Add(_fontCaption); _settings.Controls.Add(_font);
        _settings.Controls.Add(_currentSizeCaption); _settings.Controls.Add(_currentSize); _settings.Controls.Add(_currentValue);
        _settings.Controls.Add(_nextSizeCaption); _settings.Controls.Add(_nextSize); _settings.Controls.Add(_nextValue);
        _settings.Controls.Add(_chordLook);
        _settings.Controls.Add(_nextBold); _settings.Controls.Add(_capitals);
        _settings.Controls.Add(_currentColorCaption); _settings.Controls.Add(_currentColor);
        _settings.Controls.Add(_nextColorCaption); _settings.Controls.Add(_nextColor);
        _settings.Controls.Add(_nowLabelCaption); _settings.Controls.Add(_nowLabel);
        _settings.Controls.Add(_nextLabelCaption); _settings.Controls.Add(_nextLabel);
        _settings.Controls.Add(_backgroundCaption); _settings.Controls.Add(_background);
        _settings.Controls.Add(_showSection); _settings.Controls.Add(_showCount); _settings.Controls.Add(_showClock); _settings.Controls.Add(_showNextSong);
        _settings.Controls.Add(_showCountdown); _settings.Controls.Add(_showAdvanced); _settings.Controls.Add(_showMessage); _settings.Controls.Add(_showBackground);
        _settings.Controls.Add(_usePedal);
        _settings.Controls.Add(_pedalNextCaption); _settings.Controls.Add(_pedalNext);
        _settings.Controls.Add(_pedalBackCaption); _settings.Controls.Add(_pedalBack);
        _settings.Controls.Add(_pedalTest); _settings.Controls.Add(_heard); _settings.Controls.Add(_debounce);
        Controls.Add(_preview); Controls.Add(_previewSong); Controls.Add(_previous); Controls.Add(_nextSlide);
        Controls.Add(_save); Controls.Add(_reset); Controls.Add(_help); Controls.Add(_close);

        _newPreset.Click += (_, _) => AddPreset();
        _rename.Click += (_, _) => RenamePreset();
        // Only a preset change reloads every control. The guard stops FillLists, AddPreset and
        // RenamePreset, which set the index themselves, from triggering a reload part-way through
        // their own work.
        _preset.SelectedIndexChanged += (_, _) => { if (!_filling) ShowSelected(); };
        // A radio raises CheckedChanged both when it is cleared and when it is set, so only the
        // radio that became checked stores the kind. Otherwise each switch would write twice.
        _classic.CheckedChanged += (_, _) => { if (_classic.Checked) RememberKind(); };
        _side.CheckedChanged += (_, _) => { if (_side.Checked) RememberKind(); };
        _stack.CheckedChanged += (_, _) => { if (_stack.Checked) RememberKind(); };
        // Each of these handlers writes the whole profile back through RememberLook, not just its
        // own field. That also makes a single change store the current state of every other
        // control.
        _width.ValueChanged += (_, _) => RememberLook();
        _currentSize.ValueChanged += (_, _) => RememberLook();
        _nextSize.ValueChanged += (_, _) => RememberLook();
        _chordLook.LookChanged += (_, _) => RememberLook();
        _font.SelectedIndexChanged += (_, _) => RememberLook();
        _nextBold.CheckedChanged += (_, _) => RememberLook();
        _capitals.CheckedChanged += (_, _) => RememberLook();
        _currentColor.SelectedIndexChanged += (_, _) => RememberLook();
        _nextColor.SelectedIndexChanged += (_, _) => RememberLook();
        _nowLabel.SelectedIndexChanged += (_, _) => RememberLook();
        _nextLabel.SelectedIndexChanged += (_, _) => RememberLook();
        _background.SelectedIndexChanged += (_, _) => RememberLook();
        _showSection.CheckedChanged += (_, _) => RememberLook();
        _showCount.CheckedChanged += (_, _) => RememberLook();
        _showClock.CheckedChanged += (_, _) => RememberLook();
        _showNextSong.CheckedChanged += (_, _) => RememberLook();
        _showCountdown.CheckedChanged += (_, _) => RememberLook();
        _showAdvanced.CheckedChanged += (_, _) => RememberLook();
        _showMessage.CheckedChanged += (_, _) => RememberLook();
        _showBackground.CheckedChanged += (_, _) => RememberLook();
        _useFor.SelectedIndexChanged += (_, _) => RememberLook();
        _usePedal.CheckedChanged += (_, _) => RememberLook();
        _pedalNext.SelectedIndexChanged += (_, _) => RememberLook();
        _pedalBack.SelectedIndexChanged += (_, _) => RememberLook();
        _debounce.CheckedChanged += (_, _) => RememberLook();
        _pedalTest.Click += (_, _) => ArmPedalTest();
        // Picking another sample song restarts at its first slide and first chord page. A
        // SelectedIndex of -1 maps to song 0.
        _previewSong.SelectedIndexChanged += (_, _) =>
        {
            if (_filling)
            {
                return;
            }
            _song = Math.Max(0, _previewSong.SelectedIndex);
            _slide = 0;
            _chordPage = 0;
            RefreshPreview();
        };
        _previous.Click += (_, _) => StepPreview(-1);
        _nextSlide.Click += (_, _) => StepPreview(1);
        _save.Click += (_, _) => SavePresets();
        _reset.Click += (_, _) => ResetSelected();
        _help.Click += (_, _) => OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutHelpBody"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        _close.Click += (_, _) => Close();
        PrineZo.UI.LorleVelToolTips.Attach(this);
        // LoadBook fills _presets and _reached, which FillLists needs to choose the active preset.
        // FillLists ends in ShowSelected, which loads the controls and draws the first preview.
        LoadBook();
        FillLists();
        // The handler is attached only after the presets exist, so the ClientSize assignment above
        // cannot run LayoutForm or RefreshPreview on an empty preset list.
        Resize += (_, _) =>
        {
            LayoutForm();
            RefreshPreview();
        };
        // LayoutForm must run before FitHeightToContent, because the fit reads the
        // AutoScrollMinSize that LayoutForm sets. If the fit changes the height, Resize lays out
        // and previews again.
        LayoutForm();
        FitHeightToContent(work);
        RefreshPreview();
    }

    /// <summary>Shrink the window to the stacked column so the preview is not stranded by empty screen.</summary>
    private void FitHeightToContent(Rectangle work)
    {
        // The wanted height is the settings content height plus two gaps, one button row, and the
        // top and bottom pad. With content 900 and row 32 this is 900 + 12 + 32 + 16 = 960.
        int rowH = RowHeight();
        int wanted = _settings.AutoScrollMinSize.Height + 2 * LayoutGapPx + rowH + (2 * LayoutPadPx);
        int maxH = work.Height - ScreenHeightMarginPx;
        // Capped at the height the constructor started with, and applied only when smaller, so
        // this step can only shrink the window.
        int target = Math.Min(wanted, maxH);
        if (target >= ClientSize.Height)
        {
            return;
        }
        ClientSize = new(ClientSize.Width, target);
    }

    /// <summary>
    /// Row height follows the form font: Font.Height plus 12, but never under 32. A font 25 px tall
    /// gives 37, and one 18 px tall gives 32.
    /// </summary>
    private int RowHeight()
    {
        return Math.Max(MinRowHeightPx, Font.Height + RowFontExtraPx);
    }

    /// <summary>
    /// This pairs with ArmPedalTest, the only other place in this class that calls ArmProbe.
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        /* The form owns the pedal probe; never leave the desk hook arming a dead form. */
        StagePedalHook.ArmProbe(null);
        base.OnFormClosed(e);
    }

    /// <summary>
    /// Every path produces at least one preset: two built-in ones in sample mode, the stored
    /// presets, or a single Classic() when the store returns none. An empty book still passes its
    /// Reached flag into _reached.
    /// </summary>
    private void LoadBook()
    {
        if (_sample)
        {
            _presets.Add(StageLayoutProfile.Classic());
            var side = StageLayoutProfile.Classic();
            // The second sample preset is a Classic copy that is renamed and switched to the side
            // kind, so both layout families can be shown.
            side.Name = "Band";
            side.Kind = "side";
            _presets.Add(side);
            _reached = true;
            return;
        }
        var book = StageLayoutDatabase.Instance.Load();
        _reached = book.Reached;
        if (book.Presets.Count == 0)
        {
            _presets.Add(StageLayoutProfile.Classic());
            return;
        }
        _presets.AddRange(book.Presets);
    }

    /// <summary>
    /// Rebuilds every list with _filling set, so the SelectedIndex changes below run neither
    /// ShowSelected nor RememberLook. ShowSelected runs once at the end, after the flag is cleared.
    /// </summary>
    private void FillLists()
    {
        _filling = true;
        _preset.Items.Clear();
        foreach (var preset in _presets)
        {
            _preset.Items.Add(preset.Name);
        }
        // A provisional choice; the preset chosen for the service replaces it further down.
        _preset.SelectedIndex = 0;
        _useFor.Items.Clear();
        // Item 0 has an empty name, which is the value a profile stores when it applies to all
        // services.
        _useFor.Items.Add(new ServiceChoice(string.Empty, Strings.Get("Stage_LayoutAllServices")));
        foreach (var service in ServiceNames())
        {
            _useFor.Items.Add(new ServiceChoice(service, service));
        }
        /* Keep a customised service name visible even if it is not in the list. */
        if (!string.IsNullOrWhiteSpace(_serviceName))
        {
            var found = false;
            for (var i = 0; i < _useFor.Items.Count; i++)
            {
                // The comparison ignores case, as SelectService does, so "sunday" finds an
                // existing "Sunday" and no duplicate entry is added.
                if (_useFor.Items[i] is ServiceChoice choice
                    && string.Equals(choice.Name, _serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                _useFor.Items.Add(new ServiceChoice(_serviceName, _serviceName));
            }
        }
        _font.Items.Clear();
        // A fixed font list. A profile family not in it is displayed as the first entry by
        // SelectFont, and the next RememberLook stores that first entry in its place.
        foreach (var family in new[] { "Segoe UI", "Segoe UI Semibold", "Arial", "Calibri", "Verdana", "Tahoma" })
        {
            _font.Items.Add(family);
        }
        // Both label-color combos draw from the same swatch set.
        FillSwatches(_currentColor, StagePalette.CurrentInks);
        FillSwatches(_nextColor, StagePalette.NextInks);
        FillSwatches(_nowLabel, StagePalette.LabelInks);
        FillSwatches(_nextLabel, StagePalette.LabelInks);
        FillSwatches(_background, StagePalette.Backgrounds);
        _pedalNext.Items.Clear();
        _pedalBack.Items.Clear();
        // Both pedal lists show captions in StagePedalKeys.Names order. KeyName maps a caption
        // back to its key name by walking that same order.
        foreach (var name in StagePedalKeys.Names)
        {
            _pedalNext.Items.Add(StagePedalKeys.Caption(name));
            _pedalBack.Items.Add(StagePedalKeys.Caption(name));
        }
        _previewSong.Items.Clear();
        foreach (var song in _songs)
        {
            _previewSong.Items.Add(song.Title);
        }
        // _filling is still set, so the song handler does not run and _song keeps its starting
        // value of 0.
        _previewSong.SelectedIndex = 0;
        _unreachable.Text = _reached ? string.Empty : Strings.Get("Stage_LayoutUnreachable");
        _unreachable.Visible = !_reached;
        // The book picks a preset for this service, and its position is found by an ordinal Id
        // match. If no Id matches, the first preset stays selected.
        var active = new StageLayoutBook(_reached, _presets).Choose(_serviceName);
        int wanted = 0;
        for (var i = 0; i < _presets.Count; i++)
        {
            if (string.Equals(_presets[i].Id, active.Id, StringComparison.Ordinal))
            {
                wanted = i;
                break;
            }
        }
        _preset.SelectedIndex = wanted;
        _filling = false;
        ShowSelected();
    }

    /// <summary>
    /// Copies the selected profile into every control with _filling set, then redraws the preview
    /// once at the end instead of once per control.
    /// </summary>
    private void ShowSelected()
    {
        var profile = Selected();
        _filling = true;
        // Classic is checked for any kind that StageLayoutKind.IsBand rejects. Side and stack each
        // need an exact, case-sensitive match.
        _classic.Checked = !StageLayoutKind.IsBand(profile.Kind);
        _side.Checked = string.Equals(profile.Kind, "side", StringComparison.Ordinal);
        _stack.Checked = string.Equals(profile.Kind, "stack", StringComparison.Ordinal);
        // Stored values outside a control's range are clamped for display: a width of 90 shows as
        // 80, and a size of 200 shows as 160. The width readout uses the clamped slider value,
        // while the point readouts use the profile's own numbers.
        _width.Value = Math.Clamp(profile.CurrentWidthPercent, _width.Minimum, _width.Maximum);
        _currentSize.Value = PointValue(profile.CurrentSizePt, _currentSize);
        _nextSize.Value = PointValue(profile.NextSizePt, _nextSize);
        _widthValue.Text = _width.Value.ToString(CultureInfo.CurrentCulture) + "%";
        _currentValue.Text = PointText(profile.CurrentSizePt);
        _nextValue.Text = PointText(profile.NextSizePt);
        _chordLook.ShowProfile(profile);
        SelectFont(profile.FontFamily);
        _nextBold.Checked = profile.NextBold;
        _capitals.Checked = profile.SectionCapitals;
        SelectSwatch(_currentColor, profile.CurrentColor);
        SelectSwatch(_nextColor, profile.NextColor);
        SelectSwatch(_nowLabel, profile.NowLabelColor);
        SelectSwatch(_nextLabel, profile.NextLabelColor);
        SelectSwatch(_background, profile.BackgroundColor);
        _showSection.Checked = profile.ShowSection;
        _showCount.Checked = profile.ShowSlideCount;
        _showClock.Checked = profile.ShowClock;
        _showNextSong.Checked = profile.ShowNextSong;
        _showCountdown.Checked = profile.ShowCountdown;
        _showAdvanced.Checked = profile.ShowAdvancedBy;
        _showMessage.Checked = profile.ShowOperatorMessage;
        _showBackground.Checked = profile.ShowSongBackground;
        SelectService(StageLayoutUseFor.ServiceName(profile, _serviceName, false));
        _usePedal.Checked = profile.UsePedal;
        SelectKey(_pedalNext, profile.PedalNext);
        SelectKey(_pedalBack, profile.PedalBack);
        _debounce.Checked = profile.Debounce;
        // Any key heard while a previous preset was shown is cleared from the pedal test readout.
        _heard.Text = Strings.Get("Stage_LayoutPedalHeardNone");
        _filling = false;
        RefreshPreview();
    }

    /// <summary>
    /// Stores the checked radio as the kind. Stack wins over side, and classic is written when
    /// neither of them is checked.
    /// </summary>
    private void RememberKind()
    {
        if (_filling)
        {
            return;
        }
        var profile = Selected();
        profile.Kind = _stack.Checked ? "stack" : _side.Checked ? "side" : "classic";
        RefreshPreview();
    }

    /// <summary>
    /// Writes every control into the selected profile at once. Clamp runs before the three readouts
    /// are refreshed, so they show the values as clamped, and the preview is redrawn last.
    /// </summary>
    private void RememberLook()
    {
        if (_filling)
        {
            return;
        }
        var profile = Selected();
        profile.CurrentWidthPercent = _width.Value;
        profile.CurrentSizePt = (int)_currentSize.Value;
        profile.NextSizePt = (int)_nextSize.Value;
        _chordLook.Read(profile);
        // When no font is selected, Segoe UI is stored.
        profile.FontFamily = _font.SelectedItem as string ?? "Segoe UI";
        profile.NextBold = _nextBold.Checked;
        profile.SectionCapitals = _capitals.Checked;
        profile.CurrentColor = SwatchId(_currentColor);
        profile.NextColor = SwatchId(_nextColor);
        // This call comes after the current and next colors are written, so it runs against the
        // updated colors rather than the old ones.
        _chordLook.RefreshUnresolved(profile);
        profile.NowLabelColor = SwatchId(_nowLabel);
        profile.NextLabelColor = SwatchId(_nextLabel);
        profile.BackgroundColor = SwatchId(_background);
        profile.ShowSection = _showSection.Checked;
        profile.ShowSlideCount = _showCount.Checked;
        profile.ShowClock = _showClock.Checked;
        profile.ShowNextSong = _showNextSong.Checked;
        profile.ShowCountdown = _showCountdown.Checked;
        profile.ShowAdvancedBy = _showAdvanced.Checked;
        profile.ShowOperatorMessage = _showMessage.Checked;
        profile.ShowSongBackground = _showBackground.Checked;
        // Both the all-services item and an empty selection store an empty service name.
        profile.ServiceName = (_useFor.SelectedItem as ServiceChoice)?.Name ?? string.Empty;
        profile.UsePedal = _usePedal.Checked;
        profile.PedalNext = KeyName(_pedalNext);
        profile.PedalBack = KeyName(_pedalBack);
        profile.Debounce = _debounce.Checked;
        profile.Clamp();
        _widthValue.Text = profile.CurrentWidthPercent.ToString(CultureInfo.CurrentCulture) + "%";
        _currentValue.Text = PointText(profile.CurrentSizePt);
        _nextValue.Text = PointText(profile.NextSizePt);
        RefreshPreview();
    }

    /// <summary>
    /// Builds a StageViewSnapshot for the current sample slide and turns it, with the selected
    /// profile, into StageBandContent. It then pages the chords, shows the result on the preview
    /// surface, and updates the step buttons.
    /// </summary>
    private void RefreshPreview()
    {
        // Clamping here absorbs any overshoot from StepPreview. For example, stepping forward on
        // the last slide of a three-slide song sets _slide to 3, which is clamped back to 2.
        var song = _songs[Math.Clamp(_song, 0, _songs.Count - 1)];
        _slide = Math.Clamp(_slide, 0, song.Slides.Length - 1);
        // On the last slide, nextSlide equals _slide and hasNext is false, so the snapshot's next
        // words and chords are empty.
        var nextSlide = Math.Min(song.Slides.Length - 1, _slide + 1);
        var hasNext = _slide + 1 < song.Slides.Length;
        var snapshot = new StageViewSnapshot
        {
            CurrentTitle = song.Title,
            CurrentKind = song.Kind,
            CurrentSlideIndex = _slide,
            CurrentSlideCount = song.Slides.Length,
            CurrentSlidesReady = true,
            CurrentLyrics = song.Slides[_slide],
            CurrentSection = song.Sections[_slide],
            CurrentStageChords = ChordAt(song, _slide),
            HasNextSlide = hasNext,
            NextSlideTitle = song.Title,
            NextSlideWords = hasNext ? song.Slides[nextSlide] : string.Empty,
            NextStageChords = hasNext ? ChordAt(song, nextSlide) : string.Empty,
            NextSongTitle = song.LaterSong,
            ClockText = DateTime.Now.ToString("t", CultureInfo.CurrentCulture),
            HasServiceStart = true,
            CountdownClock = "12:00",
            OperatorMessage = Strings.Get("Stage_LayoutSampleMessage"),
            ShowsSlide = true
        };
        var profile = Selected();
        // Unlike the snapshot, the next-words line shows the following song's title when this is
        // the last slide.
        var nextWords = hasNext ? song.Slides[nextSlide] : song.LaterSong;
        var nextSection = hasNext ? song.Sections[nextSlide] : string.Empty;
        var content = StageBandContent.From(
            snapshot,
            profile,
            nextWords,
            nextSection,
            PedalLine(profile),
            AdvanceLine(),
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_UntilService"), snapshot.CountdownClock),
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_NextSongLine"), song.LaterSong),
            profile.ShowSongBackground ? "#1E293B" : string.Empty,
            true,
            true);
        // PagePreview measures the surface's word boxes and copies its card fonts, so the surface
        // is shown with this content first. PagePreview then trims the content to one chord page,
        // and the second Show draws that trimmed content.
        _preview.Show(content, profile);
        PagePreview(content);
        _preview.Show(content, profile);
        // Previous is enabled while an earlier chord page or slide exists. Next is enabled while a
        // later chord page or a next slide exists.
        _previous.Enabled = _slide > 0 || _chordPage > 0;
        _nextSlide.Enabled = hasNext || _chordPage + 1 < _chordPages;
    }

    /// <summary>
    /// Splits the current slide's chords into pages that fit the current words box and swaps in the
    /// page at _chordPage. For the next slide, only the first page that fits is kept. Either part
    /// is skipped when its box is 1 px or smaller or it has no chords; a skipped current part
    /// resets _chordPage to 0.
    /// </summary>
    private void PagePreview(StageBandContent content)
    {
        _chordPages = 1;
        var now = _preview.CurrentWordsBox();
        if (now.Width > 1
            && now.Height > 1
            && SongStageChart.HasChords(content.CurrentChords))
        {
            // This method disposes the two fonts it receives as soon as the split is done.
            _preview.CopyCardFonts(true, out var cf, out var cb);
            var seed = new WorshipSlidePage
            {
                Body = content.CurrentBody,
                StageChords = content.CurrentChords,
                LyricFree = content.CurrentBody.Trim().Length == 0
            };
            var pages = SongStageChart.SplitToFit(new[] { seed }, cf, cb, now.Width, now.Height);
            cf.Dispose();
            cb.Dispose();
            _chordPages = Math.Max(1, pages.Count);
            // Clamping is how a backward step lands on the last page. StepPreview sets _chordPage
            // to int.MaxValue, and with 3 pages that becomes 2.
            _chordPage = Math.Clamp(_chordPage, 0, _chordPages - 1);
            if (pages.Count > 0)
            {
                var page = pages[_chordPage];
                content.CurrentBody = page.Body ?? string.Empty;
                content.CurrentChords = page.StageChords ?? string.Empty;
            }
        }
        else
        {
            _chordPage = 0;
        }
        var nb = _preview.NextWordsBox();
        if (nb.Width > 1 && nb.Height > 1 && SongStageChart.HasChords(content.NextChords))
        {
            _preview.CopyCardFonts(false, out var nf, out var ncb);
            var nseed = new WorshipSlidePage
            {
                Body = content.NextBody,
                StageChords = content.NextChords,
                LyricFree = content.NextBody.Trim().Length == 0
            };
            var npages = SongStageChart.SplitToFit(new[] { nseed }, nf, ncb, nb.Width, nb.Height);
            nf.Dispose();
            ncb.Dispose();
            if (npages.Count > 0)
            {
                content.NextBody = npages[0].Body ?? string.Empty;
                content.NextChords = npages[0].StageChords ?? string.Empty;
            }
        }
    }

    /* Which lines this slide carries; blank when there is no chord data. */
    private static string ChordAt(StagePreviewSong song, int slide)
    {
        if (song.Chords == null || slide < 0 || slide >= song.Chords.Length)
        {
            return string.Empty;
        }
        return song.Chords[slide] ?? string.Empty;
    }

    /// <summary>
    /// Moves through chord pages before slides. Forward takes the next page if one exists, backward
    /// the previous one, and only then does the slide change. Moving back a slide sets _chordPage
    /// to int.MaxValue, so PagePreview clamps it to that slide's last page, while moving forward
    /// starts at page 0. Stepping back from slide 0, page 0 does nothing.
    /// </summary>
    private void StepPreview(int delta)
    {
        if (delta > 0 && _chordPage + 1 < _chordPages)
        {
            _chordPage++;
            RefreshPreview();
            return;
        }
        if (delta < 0 && _chordPage > 0)
        {
            _chordPage--;
            RefreshPreview();
            return;
        }
        if (_slide + delta < 0)
        {
            return;
        }
        _slide += delta;
        _chordPage = delta < 0 ? int.MaxValue : 0;
        RefreshPreview();
    }

    /// <summary>
    /// Copies the selected preset under a new name and appends it to both _presets and the combo,
    /// so their indexes stay aligned. It then selects the copy and loads it into the controls.
    /// </summary>
    private void AddPreset()
    {
        var name = FormStagePresetName.Ask(this, Strings.Get("Stage_LayoutNew"), Strings.Get("Stage_LayoutNamePrompt"), NextName());
        // A null or blank answer adds nothing.
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }
        // The clash check ignores case and surrounding spaces and excludes no preset.
        if (NameTaken(name, null))
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutNameTaken"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        var profile = Selected().Copy();
        // A new Id in the N format (32 hex digits) keeps FillLists' Id match from picking the
        // source preset instead. RowId and UpdatedUnix are zeroed so the copy carries none of the
        // source's stored values.
        profile.Id = Guid.NewGuid().ToString("N");
        profile.Name = name.Trim();
        profile.RowId = 0;
        profile.UpdatedUnix = 0;
        profile.ServiceName = StageLayoutUseFor.ServiceName(profile, _serviceName, true);
        _presets.Add(profile);
        // _filling stops the index change from running ShowSelected, which is called once
        // explicitly afterwards.
        _filling = true;
        _preset.Items.Add(profile.Name);
        _preset.SelectedIndex = _preset.Items.Count - 1;
        _filling = false;
        ShowSelected();
    }

    /// <summary>
    /// Renames the selected preset in place. Excluding the preset itself from the clash check lets
    /// it keep its own name with different case or spacing, such as "Band" to "band".
    /// </summary>
    private void RenamePreset()
    {
        var profile = Selected();
        var name = FormStagePresetName.Ask(this, Strings.Get("Stage_LayoutRename"), Strings.Get("Stage_LayoutNamePrompt"), profile.Name);
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }
        if (NameTaken(name, profile))
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutNameTaken"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        profile.Name = name.Trim();
        _filling = true;
        // This runs under _filling, so any selection event the item replacement raises does not
        // reload the controls.
        _preset.Items[_preset.SelectedIndex] = profile.Name;
        _filling = false;
    }

    /// <summary>
    /// Replaces the selected preset with Classic() defaults but keeps its name, service, Id, RowId
    /// and UpdatedUnix. The new object takes the old one's slot in _presets, and ShowSelected
    /// reloads the controls.
    /// </summary>
    private void ResetSelected()
    {
        var old = Selected();
        var name = old.Name;
        var service = old.ServiceName;
        var id = old.Id;
        var row = old.RowId;
        var updated = old.UpdatedUnix;
        var fresh = StageLayoutProfile.Classic();
        fresh.Id = id;
        fresh.Name = name;
        fresh.ServiceName = service;
        fresh.RowId = row;
        fresh.UpdatedUnix = updated;
        // An index of -1 maps to 0, matching the fallback in Selected().
        var index = Math.Max(0, _preset.SelectedIndex);
        _presets[index] = fresh;
        ShowSelected();
    }

    /// <summary>
    /// Flushes the controls into the selected profile and stops early in sample mode or while the
    /// store is unreachable. It then tries a normal save, offers a forced save on conflict, and
    /// reports whichever result came last.
    /// </summary>
    private void SavePresets()
    {
        RememberLook();
        if (_sample)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutSaved"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (!_reached)
        {
            _unreachable.Visible = true;
            _unreachable.Text = Strings.Get("Stage_LayoutUnreachable");
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The first attempt passes false. The same call with true runs only after the user answers
        // Yes to the conflict prompt.
        var result = StageLayoutDatabase.Instance.Save(_presets, _deletedRowIds, false);
        if (result == StageLayoutSaveResult.Conflict)
        {
            var replace = OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutConflict"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (replace != DialogResult.Yes)
            {
                return;
            }
            result = StageLayoutDatabase.Instance.Save(_presets, _deletedRowIds, true);
        }
        // These checks apply to whichever attempt ran last, so a forced save can still end with
        // the name-taken, unreachable or failure message.
        if (result == StageLayoutSaveResult.NameTaken)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutNameTaken"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (result == StageLayoutSaveResult.Unreachable)
        {
            _unreachable.Visible = true;
            _unreachable.Text = Strings.Get("Stage_LayoutUnreachable");
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        if (result != StageLayoutSaveResult.Saved)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutSaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // Only a Saved result reaches this point. The store is treated as reachable again, pending
        // row deletions are cleared, the banner hides, and the presenter receives the saved
        // presets.
        _reached = true;
        _deletedRowIds.Clear();
        _unreachable.Visible = false;
        FormPresenterService.ApplyStageLayout(new StageLayoutBook(true, _presets));
        OwnedDialog.ShowMessage(this, Strings.Get("Stage_LayoutSaved"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Registers a probe that reports the next key the pedal hook hears. The label update is posted
    /// with BeginInvoke so it runs on the form's own thread whichever thread calls back. IsDisposed
    /// is checked both before posting and when the posted work runs, and BeginInvoke's
    /// InvalidOperationException, raised when no window handle exists, is swallowed.
    /// </summary>
    private void ArmPedalTest()
    {
        _heard.Text = Strings.Get("Stage_LayoutPedalListening");
        StagePedalHook.ArmProbe(key =>
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                BeginInvoke(() =>
                {
                    if (IsDisposed)
                    {
                        return;
                    }
                    // The raw key is cast to Keys, and its enum name is turned into the pedal
                    // caption shown in the label.
                    _heard.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_LayoutPedalHeard"), StagePedalKeys.Caption(((Keys)key).ToString()));
                });
            }
            catch (InvalidOperationException)
            {
            }
        });
    }

    /// <summary>
    /// Any out-of-range index, including -1 for no selection, returns the first preset. LoadBook
    /// guarantees that one exists.
    /// </summary>
    private StageLayoutProfile Selected()
    {
        var index = _preset.SelectedIndex;
        if (index < 0 || index >= _presets.Count)
        {
            return _presets[0];
        }
        return _presets[index];
    }

    /// <summary>
    /// Compares names case-insensitively against the trimmed candidate. except is matched by
    /// reference, so only that exact object is skipped.
    /// </summary>
    private bool NameTaken(string name, StageLayoutProfile except)
    {
        foreach (var preset in _presets)
        {
            if (!ReferenceEquals(preset, except) && string.Equals(preset.Name, name.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The suggested name is the localized prefix plus one more than the preset count, so with two
    /// presets the suffix is 3. If that name already exists, NameTaken rejects it after the prompt.
    /// </summary>
    private string NextName()
    {
        return Strings.Get("Stage_LayoutNewName") + " " + (_presets.Count + 1).ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Fills the band pedal line with the captions for the profile's next and back keys.
    /// </summary>
    private static string PedalLine(StageLayoutProfile profile)
    {
        return string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("Stage_BandPedal"),
            StagePedalKeys.Caption(profile.PedalNext),
            StagePedalKeys.Caption(profile.PedalBack));
    }

    /// <summary>
    /// Fills the advanced-by line with the localized operator wording.
    /// </summary>
    private static string AdvanceLine()
    {
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Stage_BandAdvanced"), Strings.Get("Stage_BandByOperator"));
    }

    /// <summary>
    /// Places every control from the client size: a settings column of about 58 percent on the
    /// left, the preview on the rest, and a button row under the column. Settings rows stack down
    /// from y, each adding one row height and a gap, and the final y becomes the panel's scroll
    /// height.
    /// </summary>
    private void LayoutForm()
    {
        const int pad = LayoutPadPx;
        const int gap = LayoutGapPx;
        int row = RowHeight();
        // For a 1200 px client: workW is 1184, colW is 686, and previewW is 1184 - 686 - 8 = 490.
        int workW = Math.Max(240, ClientSize.Width - pad * 2);
        int colW = Math.Max(280, workW * 58 / 100);
        int previewW = workW - colW - pad;
        // Narrow fallback: with workW 400, colW 280 leaves only 112 for the preview. previewW then
        // becomes min(180, max(120, 133)) = 133, and colW becomes max(240, 400 - 133 - 8) = 259.
        if (previewW < 180)
        {
            previewW = Math.Min(180, Math.Max(120, workW / 3));
            colW = Math.Max(MinStartWidthPx / 3, workW - previewW - pad);
        }
        // fullH is the y of the bottom button row: the client height less the pad and one row. The
        // settings panel ends a gap above it.
        int fullH = Math.Max(row, ClientSize.Height - pad - row);
        _settings.SetBounds(0, 0, colW + pad, Math.Max(row * 2, fullH - gap));
        // This width comes from the panel's client width, which narrows when the panel's vertical
        // scroll bar appears.
        int width = Math.Max(200, _settings.ClientSize.Width - pad * 2);
        int label = Math.Min(168, Math.Max(96, width / 3));
        int y = pad;
        // Each preset button gets a quarter of the usable width, kept between 72 and 128 px. With
        // width 660, btn is 128 and the preset combo gets 660 - 256 - 12 = 392.
        int btn = Math.Max(ScreenHeightMarginPx, Math.Min(128, (width - gap * 2) / 4));
        int presetW = Math.Max(80, width - btn * 2 - gap * 2);
        _preset.SetBounds(pad, y, presetW, row);
        _newPreset.SetBounds(pad + presetW + gap, y, btn, row);
        _rename.SetBounds(pad + presetW + gap + btn + gap, y, btn, row);
        y += row + gap;
        PlaceCaption(_useForCaption, _useFor, pad, y, width, label, row);
        y += row + gap;
        // A hidden banner gets zero height and y does not advance, so the rows below close up.
        _unreachable.SetBounds(pad, y, width, _unreachable.Visible ? row : 0);
        if (_unreachable.Visible)
        {
            y += row + gap;
        }
        // Three radio columns, where the last one takes the remainder so the row ends exactly at
        // width. With width 660, each column is 216.
        var three = Math.Max(40, (width - gap * 2) / 3);
        _classic.SetBounds(pad, y, three, row);
        _side.SetBounds(pad + three + gap, y, three, row);
        _stack.SetBounds(pad + (three + gap) * 2, y, Math.Max(40, width - (three + gap) * 2), row);
        y += row + gap;
        // pct is the width readout column. The slider takes whatever remains between the caption
        // and that readout.
        const int pct = 56;
        _widthCaption.SetBounds(pad, y, label, row);
        _width.SetBounds(pad + label, y, Math.Max(40, width - label - pct), row);
        _widthValue.SetBounds(pad + width - pct, y, pct, row);
        y += row + gap;
        _fontCaption.SetBounds(pad, y, label, row);
        _font.SetBounds(pad + label, y, Math.Max(40, width - label), row);
        y += row + gap;
        PlacePoints(_currentSizeCaption, _currentSize, _currentValue, pad, y, width, label, row);
        y += row + gap;
        PlacePoints(_nextSizeCaption, _nextSize, _nextValue, pad, y, width, label, row);
        y += row + gap;
        // The chord look area spans three rows and the two gaps between them.
        var sampleH = row * 3 + gap * 2;
        _chordLook.SetBounds(pad, y, width, sampleH);
        y += sampleH + gap;
        _nextBold.SetBounds(pad, y, width / 2, row);
        _capitals.SetBounds(pad + width / 2, y, width / 2, row);
        y += row + gap;
        // Paired rows split the width in half. With width 660, half is 327 and cap is min(168,
        // 163) = 163, and PlaceCaption then trims each caption to a third of half, which is 109.
        int half = Math.Max(40, (width - gap) / 2);
        int cap = Math.Min(label, Math.Max(ScreenHeightMarginPx, half / 2));
        PlacePair(_currentColorCaption, _currentColor, _nextColorCaption, _nextColor, pad, y, half, cap, gap, row);
        y += row + gap;
        PlacePair(_nowLabelCaption, _nowLabel, _nextLabelCaption, _nextLabel, pad, y, half, cap, gap, row);
        y += row + gap;
        // The background pair uses only the left half of its row.
        PlaceCaption(_backgroundCaption, _background, pad, y, half, cap, row);
        y += row + gap;
        var cellW = width / 2;
        var checks = new[] { _showSection, _showCount, _showClock, _showNextSong };
        var moreChecks = new[] { _showCountdown, _showAdvanced, _showMessage, _showBackground };
        // Two columns of four checkboxes each, with rows packed without gaps; a single gap follows
        // the block.
        for (var i = 0; i < checks.Length; i++)
        {
            checks[i].SetBounds(pad, y, cellW, row);
            moreChecks[i].SetBounds(pad + cellW, y, width - cellW, row);
            y += row;
        }
        y += gap;
        _usePedal.SetBounds(pad, y, width, row);
        y += row + gap;
        PlacePair(_pedalNextCaption, _pedalNext, _pedalBackCaption, _pedalBack, pad, y, half, cap, gap, row);
        y += row + gap;
        var testW = Math.Min(220, Math.Max(96, width / 2));
        _pedalTest.SetBounds(pad, y, testW, row);
        _heard.SetBounds(pad + testW + gap, y, Math.Max(40, width - testW - gap), row);
        y += row + gap;
        _debounce.SetBounds(pad, y, width, row);
        y += row + pad;
        // A width of 0 means the panel scrolls only vertically. This height is what
        // FitHeightToContent reads.
        _settings.AutoScrollMinSize = new Size(0, y);
        var bottomW = Math.Max(240, _settings.Width - pad * 2);
        // The bottom row is five equal slots across the column: Save, a double-width Reset, Help,
        // and Close, which also takes any rounding leftover. With bottomW 678, each slot is 132
        // and Reset is 270.
        var buttonW = Math.Max(56, (bottomW - gap * 3) / 5);
        _save.SetBounds(pad, fullH, buttonW, row);
        _reset.SetBounds(pad + buttonW + gap, fullH, buttonW * 2 + gap, row);
        _help.SetBounds(pad + buttonW * 3 + gap * 2, fullH, buttonW, row);
        _close.SetBounds(pad + buttonW * 4 + gap * 3, fullH, Math.Max(buttonW, bottomW - (buttonW * 4 + gap * 3)), row);
        // The preview starts a gap to the right of the settings panel and reaches the client edge
        // less the pad, at least 120 px wide.
        int colRight = _settings.Right + gap;
        previewW = Math.Max(120, ClientSize.Width - colRight - pad);
        int colBottom = fullH - gap;
        // Its height leaves one row and a gap beneath it for the song picker and step buttons,
        // ending a gap above the bottom row.
        _preview.SetBounds(colRight, pad, previewW, Math.Max(80, colBottom - row - gap - pad));
        int previewY = _preview.Bottom + gap;
        // Each step button is a third of previewW less 72, kept between 56 and 100 px. The song
        // list gets the rest.
        int songW = Math.Min(100, Math.Max(56, (previewW - 60 - gap * 2) / 3));
        int songListW = Math.Max(40, previewW - songW * 2 - gap * 2);
        _previewSong.SetBounds(colRight, previewY, songListW, row);
        _previous.SetBounds(colRight + songListW + gap, previewY, songW, row);
        // The Next button is cut to the space left before the right pad, but never below 40 px.
        _nextSlide.SetBounds(_previous.Right + gap, previewY, Math.Min(songW, Math.Max(40, ClientSize.Width - pad - (_previous.Right + gap))), row);
    }

    /// <summary>
    /// The number box fills the space between the caption and the 72 px readout, capped at 120.
    /// Below 64 it still takes that space, but never less than 48. With width 660 and caption 168,
    /// the box is 120, and the readout sits flush with the row's right end.
    /// </summary>
    private static void PlacePoints(Label caption, NumericUpDown box, Label value, int x, int y, int width, int captionW, int row)
    {
        const int readoutW = ScreenHeightMarginPx;
        var boxW = width - captionW - readoutW;
        if (boxW > 120)
        {
            boxW = 120;
        }
        if (boxW < 64)
        {
            boxW = Math.Max(ScreenWidthMarginPx, width - captionW - readoutW);
        }
        caption.SetBounds(x, y, captionW, row);
        box.SetBounds(x + captionW, y, boxW, row);
        value.SetBounds(x + width - readoutW, y, readoutW, row);
    }

    /// <summary>
    /// Fits a stored size into the box's range so that setting Value cannot throw. For example, 200
    /// becomes 160 and 8 becomes 12.
    /// </summary>
    private static decimal PointValue(int points, NumericUpDown box)
    {
        return Math.Clamp(points, (int)box.Minimum, (int)box.Maximum);
    }

    private static string PointText(int points)
    {
        return points.ToString(CultureInfo.CurrentCulture) + " pt";
    }

    /// <summary>
    /// Whole-point sizes from 12 to 160, in the form's font.
    /// </summary>
    private NumericUpDown PointsBox(string name, string tipKey)
    {
        var box = new NumericUpDown
        {
            Name = name,
            Minimum = 12,
            Maximum = 160,
            Increment = 1,
            DecimalPlaces = 0,
            ThousandsSeparator = false,
            Font = Font,
            ForeColor = Color.Black,
            BackColor = Color.White,
            TextAlign = HorizontalAlignment.Right
        };
        PrineZo.UI.LorleVelToolTips.Set(box, tipKey, false);
        return box;
    }

    /// <summary>
    /// The caption width is captionW, but no more than a third of the row unless that third is
    /// under 72. The box fills the rest and is at least 40 px wide.
    /// </summary>
    private static void PlaceCaption(Label caption, Control box, int x, int y, int width, int captionW, int row)
    {
        var captionCells = Math.Min(captionW, Math.Max(ScreenHeightMarginPx, width / 3));
        caption.SetBounds(x, y, captionCells, row);
        box.SetBounds(x + captionCells, y, Math.Max(40, width - captionCells), row);
    }

    /// <summary>
    /// Two caption-and-box pairs side by side, with the right pair starting half plus gap to the
    /// right.
    /// </summary>
    private static void PlacePair(Label leftCaption, Control left, Label rightCaption, Control right, int x, int y, int half, int captionW, int gap, int row)
    {
        PlaceCaption(leftCaption, left, x, y, half, captionW, row);
        PlaceCaption(rightCaption, right, x + half + gap, y, half, captionW, row);
    }

    /// <summary>Service names the way the worship planner knows them.</summary>
    private static List<string> ServiceNames()
    {
        // Blank entries are skipped and names are trimmed. Any exception clears what was already
        // collected, so a partial list is not used, and an empty result falls back to three
        // localized default service names.
        var names = new List<string>();
        try
        {
            foreach (var service in WorshipPlannerSettings.Load(null).Services)
            {
                if (!string.IsNullOrWhiteSpace(service))
                {
                    names.Add(service.Trim());
                }
            }
        }
        catch (Exception)
        {
            names.Clear();
        }
        if (names.Count == 0)
        {
            names.Add(Strings.Get("Worship_DefaultService"));
            names.Add(Strings.Get("Headcount_ServiceEvening"));
            names.Add(Strings.Get("Headcount_ServiceWednesday"));
        }
        return names;
    }

    /// <summary>
    /// An exact, case-sensitive lookup. A family missing from the list selects the first entry.
    /// </summary>
    private void SelectFont(string family)
    {
        var index = _font.Items.IndexOf(family);
        _font.SelectedIndex = index >= 0 ? index : 0;
    }

    /// <summary>
    /// Matches Name case-insensitively. With no match, item 0, the all-services entry, is selected.
    /// </summary>
    private void SelectService(string service)
    {
        for (var i = 0; i < _useFor.Items.Count; i++)
        {
            if (_useFor.Items[i] is ServiceChoice choice
                && string.Equals(choice.Name, service, StringComparison.OrdinalIgnoreCase))
            {
                _useFor.SelectedIndex = i;
                return;
            }
        }
        _useFor.SelectedIndex = 0;
    }

    /// <summary>
    /// Looks up the caption of the stored key name. An unknown name selects the first key in the
    /// list.
    /// </summary>
    private static void SelectKey(ComboBox box, string name)
    {
        var wanted = StagePedalKeys.Caption(name);
        var index = box.Items.IndexOf(wanted);
        box.SelectedIndex = index >= 0 ? index : 0;
    }

    /// <summary>
    /// The reverse of SelectKey: it returns the name whose caption equals the selected text,
    /// compared ordinally. With nothing selected or no match, it returns PageDown.
    /// </summary>
    private static string KeyName(ComboBox box)
    {
        var wanted = box.SelectedItem as string ?? string.Empty;
        for (var i = 0; i < StagePedalKeys.Names.Length; i++)
        {
            if (string.Equals(StagePedalKeys.Caption(StagePedalKeys.Names[i]), wanted, StringComparison.Ordinal))
            {
                return StagePedalKeys.Names[i];
            }
        }
        return "PageDown";
    }

    /// <summary>
    /// Each item carries the swatch Id and a localized name from SwatchText.
    /// </summary>
    private static void FillSwatches(ComboBox box, StageSwatch[] swatches)
    {
        box.Items.Clear();
        foreach (var swatch in swatches)
        {
            box.Items.Add(new SwatchChoice(swatch.Id, SwatchText(swatch.Id)));
        }
    }

    /// <summary>
    /// The Id match ignores case. With no match the first swatch is chosen, and an empty list is
    /// left unselected.
    /// </summary>
    private static void SelectSwatch(ComboBox box, string id)
    {
        for (var i = 0; i < box.Items.Count; i++)
        {
            if (box.Items[i] is SwatchChoice choice && string.Equals(choice.Id, id, StringComparison.OrdinalIgnoreCase))
            {
                box.SelectedIndex = i;
                return;
            }
        }
        if (box.Items.Count > 0)
        {
            box.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Returns an empty Id when nothing is selected.
    /// </summary>
    private static string SwatchId(ComboBox box)
    {
        return (box.SelectedItem as SwatchChoice)?.Id ?? string.Empty;
    }

    /// <summary>
    /// Six known Ids get localized names, and any other Id is shown as it is.
    /// </summary>
    private static string SwatchText(string id)
    {
        return id switch
        {
            "white" => Strings.Get("Stage_ColorWhite"),
            "yellow" => Strings.Get("Stage_ColorYellow"),
            "light-gray" => Strings.Get("Stage_ColorGray"),
            "light-blue" => Strings.Get("Stage_ColorBlue"),
            "black" => Strings.Get("Stage_ColorBlack"),
            "navy" => Strings.Get("Stage_ColorNavy"),
            _ => id
        };
    }

    /// <summary>
    /// DropDownList stops typed text, so SelectedItem is either one of the added items or null.
    /// </summary>
    private ComboBox Combo(string name, string tipKey)
    {
        var box = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Font = Font, ForeColor = Color.Black, BackColor = Color.White, IntegralHeight = false };
        PrineZo.UI.LorleVelToolTips.Set(box, tipKey, false);
        return box;
    }

    private CheckBox Flag(string name, string textKey, string tipKey)
    {
        var box = new CheckBox { Name = name, Text = Strings.Get(textKey), Font = Font, ForeColor = Color.Black, BackColor = Color.White };
        PrineZo.UI.LorleVelToolTips.Set(box, tipKey, false);
        return box;
    }

    private RadioButton Option(string name, string textKey, string tipKey)
    {
        var option = new RadioButton { Name = name, Text = Strings.Get(textKey), Font = Font, ForeColor = Color.Black, BackColor = Color.White };
        PrineZo.UI.LorleVelToolTips.Set(option, tipKey, false);
        return option;
    }

    private TrackBar Slider(string name, string tipKey, int minimum, int maximum)
    {
        var slider = new TrackBar { Name = name, Minimum = minimum, Maximum = maximum, TickFrequency = 5, BackColor = Color.White };
        PrineZo.UI.LorleVelToolTips.Set(slider, tipKey, false);
        return slider;
    }

    /// <summary>
    /// Color.Empty keeps the button's default face, and any other color is applied with
    /// SetChromeFace. Each pill gets its own semibold font instead of the form font.
    /// </summary>
    private PrineZo.UI.RockPillButton Pill(string name, string textKey, string tipKey, Color face)
    {
        var button = new PrineZo.UI.RockPillButton { Name = name, Text = Strings.Get(textKey), CenterText = true, Font = new("Segoe UI Semibold", 11f), ForeColor = Color.White };
        if (face != Color.Empty)
        {
            button.SetChromeFace(face);
        }
        PrineZo.UI.LorleVelToolTips.Set(button, tipKey, false);
        return button;
    }

    private Label Caption(string name, string textKey)
    {
        return new Label { Name = name, Text = Strings.Get(textKey), Font = Font, ForeColor = Color.Black, BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, AutoSize = false };
    }

    private Label ValueLabel(string name)
    {
        return new Label { Name = name, Font = Font, ForeColor = Color.Black, BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, AutoSize = false };
    }

    /// <summary>
    /// Sets only the minimum window size: MinStartWidthPx wide and 560 tall.
    /// </summary>
    private void InitializeComponent()
    {
        MinimumSize = new(MinStartWidthPx, 560);
    }

    /// <summary>
    /// Item for the color combos. Id is what a profile stores, and Text is what the combo shows
    /// through ToString.
    /// </summary>
    private sealed class SwatchChoice
    {
        public SwatchChoice(string id, string text)
        {
            Id = id;
            Text = text;
        }

        public string Id { get; }

        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
