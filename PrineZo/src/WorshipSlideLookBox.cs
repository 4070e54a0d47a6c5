/*
 * Builds the Looks editor for one kind of slide, songs or scripture, and keeps a live preview of
 * the result. The constructor creates every field, and song-only fields stay null in scripture
 * mode. LoadLook fills the fields while _filling is set, and Read turns them back into a
 * WorshipSlideLook in which blank or "default" fields mean inherit. Place lays every control out
 * by hand for the current width, and for wide song editors it puts the preview beside the
 * settings; it then sizes the box to the bottom of what it placed. PaintSample resolves the read
 * look against the saved defaults and draws it, using a picture or video frame cached by path.
 * Season suggestions for a plan date load in the background and are dropped once a newer request
 * has started.
 */
using System.Drawing.Text;
using System.Globalization;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Looks fields for songs and scripture, each with help tooltips.</summary>
internal sealed partial class WorshipSlideLookBox : UserControl
{
    /// <summary>
    /// Grey ink for a size combo whose text is the default hint rather than a parseable size. Text
    /// boxes show their hint through PlaceholderText instead.
    /// </summary>
    static readonly Color HintInk = Color.FromArgb(75, 85, 99);

    /// <summary>
    /// Fixed at construction. In scripture mode the song-only style and credit fields below are
    /// left null, and the layout and read code test those fields for null rather than testing this
    /// flag.
    /// </summary>
    readonly bool _scripture;
    readonly Label _backgroundLabel;
    readonly ComboBox _background;
    readonly RockPillButton _color;
    readonly TextBox _path;
    readonly RockPillButton _media;
    readonly Label _fontLabel;
    readonly ComboBox _font;
    readonly Label _sizeLabel;
    readonly ComboBox _size;
    readonly RockPillButton _textColor;
    readonly Label _textColorLabel;
    readonly Panel _sample;
    readonly RockPillButton _saveDefault;
    readonly RockPillButton? _applyAll;
    /// <summary>
    /// Present only for songs. Its layout changes call Place, and its content changes repaint the
    /// preview through RefreshSample.
    /// </summary>
    readonly HymnalCardGroup? _hymnal;
    /// <summary>
    /// Set by OfferSeasonBackgrounds. PlaceSuggest keeps the suggestion row hidden while this is
    /// null.
    /// </summary>
    DateTime? _planDate;
    /// <summary>
    /// Counts suggestion requests. LoadSuggestions drops its results when this has moved past the
    /// number it started with, so only the latest plan date's suggestions appear.
    /// </summary>
    int _suggestRequest;
    /// <summary>
    /// Created on first use by EnsureSuggestHost. Until then PlaceSuggest adds no height.
    /// </summary>
    Panel? _suggestHost;
    Label? _suggestLabel;
    readonly List<RockPillButton> _suggestButtons = new();

    /// <summary>
    /// Song-only style fields, null in scripture mode. The one exception is _maskLabel/_mask, which
    /// both modes create.
    /// </summary>
    readonly Label? _boldLabel;
    readonly ComboBox? _bold;
    readonly Label? _outlineLabel;
    readonly ComboBox? _outline;
    readonly RockPillButton? _outlineColor;
    readonly Label? _outlineColorLabel;
    readonly Label? _widthLabel;
    readonly TextBox? _outlineWidth;
    readonly Label? _shadowLabel;
    readonly ComboBox? _shadow;
    readonly Label? _maskLabel;
    readonly TextBox? _mask;
    readonly Label? _spacingLabel;
    readonly TextBox? _spacing;
    readonly Label? _creditHeading;
    readonly Label? _creditFontLabel;
    readonly ComboBox? _creditFont;
    readonly Label? _creditSizeLabel;
    readonly ComboBox? _creditSize;
    readonly RockPillButton? _creditColor;
    readonly Label? _creditColorLabel;
    readonly Label? _creditBoldLabel;
    readonly ComboBox? _creditBold;
    readonly Label? _creditOutlineLabel;
    readonly ComboBox? _creditOutline;
    readonly Label? _creditShadowLabel;
    readonly ComboBox? _creditShadow;

    /// <summary>
    /// Holds either the "#RRGGBB" colour or the file path. Read uses it only for the colour kind
    /// and reads the path box for picture and video.
    /// </summary>
    string _backgroundValue = string.Empty;
    /// <summary>
    /// These are "#RRGGBB" strings set from colour dialogs or a loaded look, and an empty string
    /// means inherit. The swatches show the resolved colour, not this raw value.
    /// </summary>
    string _fontColor = string.Empty;
    string _outlineHex = string.Empty;
    string _creditHex = string.Empty;
    /// <summary>
    /// True while code sets fields itself. Change handlers then skip clearing _backgroundValue and
    /// skip repainting the preview.
    /// </summary>
    bool _filling;
    /// <summary>
    /// True during ScaleControl. OnResize, the hymnal layout handler and height fitting skip their
    /// work, so manual layout does not run against half-scaled bounds.
    /// </summary>
    bool _scaling;
    /// <summary>
    /// Re-entrancy guard for Place. SetBounds, Height changes and hymnal layout events raise events
    /// that would call Place again from inside itself.
    /// </summary>
    bool _placing;
    /// <summary>
    /// Stays false until the constructor has added all controls. Place returns at once before that.
    /// </summary>
    bool _ready;

    /// <summary>
    /// Preview providers set by UseSongPreview. They are called on each paint, so the sample
    /// follows the current item without being pushed new text.
    /// </summary>
    Func<string>? _sampleLyrics;
    Func<string>? _sampleTitle;
    Func<string?>? _sampleSlide;
    Func<bool>? _sampleFree;
    Func<bool>? _sampleFirst;
    /// <summary>
    /// _samplePath is the cache key for _samplePicture, and an empty path means no picture.
    /// _sampleWave is a generation number: any pending video-frame grab from an older generation
    /// throws its frame away.
    /// </summary>
    string _samplePath = string.Empty;
    Image? _samplePicture;
    int _sampleWave;

    /// <summary>
    /// The control order matters: _sample is created after the field handlers that invalidate it,
    /// and _ready is set only once everything is added.
    /// </summary>
    public WorshipSlideLookBox(bool scripture)
    {
        InitializeComponent();
        LabelCreditHeading.Text = Strings.Get("Worship_CreditHeading");
        _creditHeading = LabelCreditHeading;
        TableCopyrightHost.Visible = !scripture;
        _scripture = scripture;
        Name = scripture ? "ScriptureSlideLook" : "SongSlideLook";
        BackColor = RockTheme.Page;
        Font = new("Segoe UI", 11F);
        // Keeps construction from counting as user edits in any handler that fires before the
        // initial selection below.
        _filling = true;

        _backgroundLabel = new()
        {
            Name = "LabelSlideBackground",
            Text = Strings.Get("Worship_SlideBackground"),
            AutoSize = false,
            ForeColor = Color.Black,
            BackColor = RockTheme.Page,
            Font = new("Segoe UI", 12F, FontStyle.Bold)
        };
        _background = new()
        {
            Name = "ComboSlideBackground",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new("Segoe UI", 11F)
        };
        _background.Items.Add(Strings.Get("Worship_SlideBackgroundDefault"));
        _background.Items.Add(Strings.Get("Worship_SlideBackgroundColor"));
        _background.Items.Add(Strings.Get("Worship_SlideBackgroundPicture"));
        _background.Items.Add(Strings.Get("Worship_SlideBackgroundVideo"));
        LorleVelToolTips.Set(_background, "Worship_SlideBackground_ToolTip", false);
        // Only a user change of kind clears the stored colour or path, so the previous kind's
        // value is not carried over. LoadLook and ApplyLibraryBackground set _filling, which keeps
        // the value they have just set.
        _background.SelectedIndexChanged += (_, _) =>
        {
            if (!_filling)
                _backgroundValue = string.Empty;
            ShowBackgroundRow();
            _sample.Invalidate();
        };

        _color = MakeButton("ButtonSlideColor", "Worship_SlideColor", "Worship_SlideColor_ToolTip",
            Color.FromArgb(29, 78, 216), Color.White);
        _color.Click += (_, _) => PickColor(true);

        _path = new() { Name = "TextSlidePath", Font = new("Segoe UI", 11F) };
        LorleVelToolTips.Set(_path, "Worship_SlidePath_ToolTip", false);
        // Typing a path also updates _backgroundValue, but Read takes picture and video paths from
        // the box text itself.
        _path.TextChanged += (_, _) =>
        {
            if (!_filling)
            {
                _backgroundValue = _path.Text ?? string.Empty;
                _sample.Invalidate();
            }
        };

        _media = MakeButton("ButtonSlideMedia", "Worship_SlideMedia", "Worship_SlideMedia_ToolTip",
            Color.FromArgb(29, 78, 216), Color.White);
        _media.Click += async (_, _) => await PickMedia();

        _fontLabel = new()
        {
            Name = "LabelSlideFont",
            Text = Strings.Get("Worship_SlideFont"),
            AutoSize = false,
            ForeColor = Color.Black,
            BackColor = RockTheme.Page,
            Font = new("Segoe UI", 9F)
        };
        _font = new()
        {
            Name = "ComboSlideFont",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new("Segoe UI", 11F)
        };
        _font.Items.Add(Strings.Get("Worship_SlideFontDefault"));
        // Index 0 is the "default" entry and installed families follow it. Read therefore treats
        // only an index above 0 as an explicit family.
        foreach (var family in InstalledFamilies())
            _font.Items.Add(family);
        LorleVelToolTips.Set(_font, "Worship_SlideFont_ToolTip", false);
        _font.SelectedIndexChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

        _sizeLabel = new()
        {
            Name = "LabelSlideSize",
            Text = Strings.Get("Worship_SlideSize"),
            AutoSize = false,
            ForeColor = Color.Black,
            BackColor = RockTheme.Page,
            Font = new("Segoe UI", 9F)
        };
        // An editable combo: typed text is parsed as points, and an empty or unparseable value
        // means inherit.
        _size = PointSizeBox("ComboSlideSize", "Worship_SlideSize_ToolTip", SongPointSizes.Lyric);
        _textColor = MakeButton("ButtonSlideTextColor", "Worship_SlideTextColor", "Worship_SlideTextColor_ToolTip",
            Color.FromArgb(17, 24, 39), Color.White);
        _textColor.Click += (_, _) => PickColor(false);
        // An empty label paired with the text-colour button. PlaceRow can then give the button a
        // label row and line it up with the size combo.
        _textColorLabel = new() { Name = "LabelSlideTextColor", Text = string.Empty, AutoSize = false, BackColor = RockTheme.Page };

        // Song mode builds the lyric style block and the credit style block. Their labels and
        // combos are set here and nowhere else.
        if (!scripture)
        {
            _boldLabel = StyleLabel("LabelSlideBold", "Worship_SlideBold");
            _bold = StyleCombo("ComboSlideBold", "Worship_SlideBold_ToolTip");

            _outlineLabel = StyleLabel("LabelSlideOutline", "Worship_SlideOutline");
            _outline = StyleCombo("ComboSlideOutline", "Worship_SlideOutline_ToolTip");

            _outlineColor = MakeButton("ButtonSlideOutlineColor", "Worship_SlideOutlineColor", "Worship_SlideOutlineColor_ToolTip",
                Color.FromArgb(17, 24, 39), Color.White);
            _outlineColor.Click += (_, _) => PickOutlineColor();
            _outlineColorLabel = new() { Name = "LabelSlideOutlineColor", Text = string.Empty, AutoSize = false, BackColor = RockTheme.Page };

            _widthLabel = StyleLabel("LabelSlideOutlineWidth", "Worship_SlideOutlineWidth");
            _outlineWidth = new() { Name = "TextSlideOutlineWidth", Font = new("Segoe UI", 11F) };
            LorleVelToolTips.Set(_outlineWidth, "Worship_SlideOutlineWidth_ToolTip", false);
            _outlineWidth.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            _shadowLabel = StyleLabel("LabelSlideShadow", "Worship_SlideShadow");
            _shadow = StyleCombo("ComboSlideShadow", "Worship_SlideShadow_ToolTip");
            _maskLabel = StyleLabel("LabelSlideMask", "Worship_SlideMask");
            _mask = new()
            {
                Name = "TextSlideMask", Font = new("Segoe UI", 11F),
                ForeColor = Color.Black, BackColor = Color.White
            };
            LorleVelToolTips.Set(_mask, "Worship_SlideMask_ToolTip", false);
            _mask.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            _spacingLabel = StyleLabel("LabelSlideSpacing", "Worship_SlideSpacing");
            _spacing = new() { Name = "TextSlideSpacing", Font = new("Segoe UI", 11F) };
            LorleVelToolTips.Set(_spacing, "Worship_SlideSpacing_ToolTip", false);
            _spacing.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            _creditFontLabel = StyleLabel("LabelCreditFont", "Worship_CreditFont");
            _creditFont = new()
            {
                Name = "ComboCreditFont",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new("Segoe UI", 11F)
            };
            _creditFont.Items.Add(Strings.Get("Worship_SlideFontDefault"));
            foreach (var family in InstalledFamilies())
                _creditFont.Items.Add(family);
            LorleVelToolTips.Set(_creditFont, "Worship_CreditFont_ToolTip", false);
            _creditFont.SelectedIndexChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            _creditSizeLabel = StyleLabel("LabelCreditSize", "Worship_CreditSize");
            _creditSize = PointSizeBox("ComboCreditSize", "Worship_CreditSize_ToolTip", SongPointSizes.Credit);
            _creditColor = MakeButton("ButtonCreditColor", "Worship_CreditColor", "Worship_CreditColor_ToolTip",
                Color.FromArgb(17, 24, 39), Color.White);
            _creditColor.Click += (_, _) => PickCreditColor();
            _creditColorLabel = new() { Name = "LabelCreditColorSpacer", Text = string.Empty, AutoSize = false, BackColor = RockTheme.Page };

            _creditBoldLabel = StyleLabel("LabelCreditBold", "Worship_CreditBold");
            _creditBold = StyleCombo("ComboCreditBold", "Worship_CreditBold_ToolTip");

            _creditOutlineLabel = StyleLabel("LabelCreditOutline", "Worship_CreditOutline");
            _creditOutline = StyleCombo("ComboCreditOutline", "Worship_CreditOutline_ToolTip");

            _creditShadowLabel = StyleLabel("LabelCreditShadow", "Worship_CreditShadow");
            _creditShadow = StyleCombo("ComboCreditShadow", "Worship_CreditShadow_ToolTip");
        }
        else
        {
            // Scripture has no outline colour or credit fields. The mask is its only style field,
            // and it is added separately because AddSongStyle needs every song field.
            _outlineColorLabel = null;
            _creditColorLabel = null;
            _maskLabel = StyleLabel("LabelSlideMask", "Worship_SlideMask");
            _mask = new()
            {
                Name = "TextSlideMask", Font = new("Segoe UI", 11F),
                ForeColor = Color.Black, BackColor = Color.White
            };
            LorleVelToolTips.Set(_mask, "Worship_SlideMask_ToolTip", false);
            _mask.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };
        }

        // The preview panel. Its dark backdrop shows until PaintSample draws over it.
        _sample = new() { Name = "PanelSlideSample", BackColor = Color.FromArgb(17, 24, 39) };
        if (!scripture)
        {
            // The hymnal group gets RefreshSample so that its changes repaint the preview. Its
            // layout changes reflow the box, unless Place or DPI scaling is already running.
            _hymnal = new(RefreshSample);
            _hymnal.LayoutChanged += (_, _) =>
            {
                if (!_placing && !_scaling)
                    Place();
            };
        }
        CreditDisplay.Changed += (_, _) => _sample.Invalidate();
        _sample.Paint += (_, e) => PaintSample(e.Graphics);
        // Disposing releases the cached picture and bumps the wave, so a frame grab still running
        // then disposes its frame instead of storing it.
        Disposed += (_, _) => ReleaseSample();

        _saveDefault = MakeButton("ButtonSlideSaveDefault", "Worship_SlideSaveDefault", "Worship_SlideSaveDefault_ToolTip",
            Color.FromArgb(22, 163, 74), Color.White);
        _saveDefault.Click += (_, _) => SaveDefault();

        if (!scripture)
        {
            _applyAll = MakeButton("ButtonApplyShadowAll", "Worship_ApplyShadowAll", "Worship_ApplyShadowAll_ToolTip",
                Color.FromArgb(17, 24, 39), Color.White);
            _applyAll.Click += (_, _) => ApplyShadowToAll();
        }
        else
        {
            _applyAll = null;
        }

        // Positions come from SetBounds in PlaceControls, not from the order controls are added
        // here.
        Controls.Add(_backgroundLabel);
        Controls.Add(_background);
        Controls.Add(_color);
        Controls.Add(_path);
        Controls.Add(_media);
        Controls.Add(_fontLabel);
        Controls.Add(_font);
        Controls.Add(_sizeLabel);
        Controls.Add(_size);
        Controls.Add(_textColor);
        Controls.Add(_textColorLabel);
        AddSongStyle();
        AddCreditStyle();
        // Needed only in scripture mode: there AddSongStyle returns early because the other song
        // fields are null, so the mask would otherwise never be added.
        if (_scripture && _maskLabel != null && _mask != null)
        {
            Controls.Add(_maskLabel);
            Controls.Add(_mask);
        }
        Controls.Add(_sample);
        if (_hymnal != null)
            Controls.Add(_hymnal);
        Controls.Add(_saveDefault);
        if (_applyAll != null)
            Controls.Add(_applyAll);

        // _ready is set before the initial selections so that the background combo's handler can
        // lay out. _filling keeps those selections from clearing the background value or
        // repainting early.
        _ready = true;
        _filling = true;
        _background.SelectedIndex = 0;
        _font.SelectedIndex = 0;
        if (_creditFont != null)
            _creditFont.SelectedIndex = 0;
        _filling = false;
        // Fills the default hints, paints the swatches with resolved colours and does the first
        // layout.
        ShowSizeCue();
        PaintSwatches();
        ShowBackgroundRow();
    }

    /// <summary>Fill the fields from a saved look.</summary>
    public void LoadLook(WorshipSlideLook? look)
    {
        // A null look is treated as an empty one, so every field shows its inherited default.
        var value = look ?? new WorshipSlideLook();
        // The background value is stored before the kind is selected. The kind combo's handler
        // would clear it if _filling were not set.
        _filling = true;
        _backgroundValue = value.Background ?? string.Empty;
        _fontColor = value.FontColor ?? string.Empty;
        _background.SelectedIndex = KindIndex(value.BackgroundKind);
        // The path box shows the stored background only for file kinds. A colour stays in
        // _backgroundValue and appears only on the swatch.
        _path.Text = value.BackgroundKind is "picture" or "video" ? value.Background : string.Empty;
        // A stored value shows as the number; an empty box shows the default as grey help.
        _size.Text = value.FontPoints > 0
            ? value.FontPoints.ToString("0.##", CultureInfo.CurrentCulture)
            : string.Empty;
        // The search starts at 1 to skip the default entry and compares without case, so "arial"
        // selects "Arial". If no family matches, including an empty or uninstalled family, index 0
        // stays selected and Read returns an empty family.
        var fontIndex = 0;
        var wanted = (value.FontFamily ?? string.Empty).Trim();
        for (var i = 1; i < _font.Items.Count; i++)
        {
            if (string.Equals(_font.Items[i]?.ToString(), wanted, StringComparison.OrdinalIgnoreCase))
            {
                fontIndex = i;
                break;
            }
        }
        _font.SelectedIndex = fontIndex;

        // SelectFlag maps the stored flag to an item: 1 selects On, 0 selects Off, and anything
        // else selects Default.
        SelectFlag(_bold, value.Bold);
        SelectFlag(_outline, value.Outline);
        SelectFlag(_shadow, value.Shadow);
        // A negative mask means inherit and leaves the box empty so the hint shows. Values above
        // 100 are clamped, so 140 shows "100".
        if (_mask != null)
            _mask.Text = value.Mask >= 0
                ? Math.Min(100, value.Mask).ToString(CultureInfo.CurrentCulture)
                : string.Empty;
        _outlineHex = value.OutlineColor ?? string.Empty;
        if (_outlineWidth != null)
            _outlineWidth.Text = value.OutlineWidth > 0
                ? value.OutlineWidth.ToString("0.##", CultureInfo.CurrentCulture)
                : string.Empty;
        if (_spacing != null)
            _spacing.Text = value.LineSpacing > 0
                ? value.LineSpacing.ToString("0.##", CultureInfo.CurrentCulture)
                : string.Empty;

        // A look with no credit block loads as an empty style, so the credit fields show their
        // defaults.
        var credit = value.Credit ?? new SongCreditStyle();
        _creditHex = credit.Color ?? string.Empty;
        if (_creditSize != null)
            _creditSize.Text = credit.Points > 0
                ? credit.Points.ToString("0.##", CultureInfo.CurrentCulture)
                : string.Empty;
        SelectFamily(_creditFont, credit.FontFamily);
        SelectFlag(_creditBold, credit.Bold);
        SelectFlag(_creditOutline, credit.Outline);
        SelectFlag(_creditShadow, credit.Shadow);

        // Hints are applied only after filling: SetHint writes hint text into any size combo left
        // empty, and that text must not be read as a loaded value.
        _filling = false;
        ShowSizeCue();
        PaintSwatches();
        ShowBackgroundRow();
        _sample.Invalidate();
    }

    /// <summary>Build a look from the fields.</summary>
    public WorshipSlideLook Read()
    {
        // The background depends on the kind: a colour comes from _backgroundValue, picture and
        // video use the trimmed path box, and Default stores nothing.
        var kind = KindValue();
        var background = kind switch
        {
            "color" => _backgroundValue,
            "picture" or "video" => (_path.Text ?? string.Empty).Trim(),
            _ => string.Empty
        };
        var fontFamily = _font.SelectedIndex > 0 ? _font.SelectedItem?.ToString() ?? string.Empty : string.Empty;
        // A size that fails to parse, or is not positive, is stored as 0, which means inherit.
        SongPointSizes.TryPoints(_size.Text, out var point);
        return new()
        {
            BackgroundKind = kind,
            Background = background,
            FontFamily = fontFamily,
            FontPoints = point > 0 ? point : 0,
            FontColor = _fontColor,
            Bold = FlagOf(_bold),
            Outline = FlagOf(_outline),
            Shadow = FlagOf(_shadow),
            Mask = MaskOf(_mask),
            OutlineColor = _outlineHex,
            OutlineWidth = NumberOf(_outlineWidth),
            LineSpacing = NumberOf(_spacing),
            Credit = ReadCredit()
        };
    }

    /// <summary>
    /// Returns null in scripture mode, where there is no credit font combo. It also returns null
    /// when no credit field overrides anything, so the look carries no empty credit block.
    /// </summary>
    SongCreditStyle? ReadCredit()
    {
        if (_creditFont == null)
            return null;
        var style = new SongCreditStyle
        {
            FontFamily = _creditFont.SelectedIndex > 0 ? _creditFont.SelectedItem?.ToString() ?? string.Empty : string.Empty,
            Points = NumberOf(_creditSize),
            Color = _creditHex,
            Bold = FlagOf(_creditBold),
            Outline = FlagOf(_creditOutline),
            Shadow = FlagOf(_creditShadow)
        };
        return style.HasOverride() ? style : null;
    }

    /// <summary>
    /// Raises _scaling during base scaling so that OnResize and hymnal layout events skip Place.
    /// The finally block clears the flag even if scaling throws.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        _scaling = true;
        try { base.ScaleControl(factor, specified); }
        finally { _scaling = false; }
    }

    /// <summary>
    /// Relayouts on every resize except before construction ends, during DPI scaling, and while a
    /// layout is already running.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (_ready && !_scaling && !_placing)
            Place();
    }

    /// <summary>Re-flow labels, swatches, suggestions, and the preview to the width.</summary>
    void Place()
    {
        if (!_ready || _placing)
            return;
        _placing = true;
        try
        {
            PlaceControls();
        }
        finally
        {
            _placing = false;
        }
    }

    /// <summary>
    /// Stacks controls from the top, moving y down by each control's height plus a gap. The width
    /// never goes below 120. For example, the background label takes 22 pixels and its combo 32
    /// plus a 4-pixel gap, so the next row starts at 58.
    /// </summary>
    void PlaceControls()
    {
        var width = Math.Max(120, ClientSize.Width);
        var y = 0;
        // In scripture mode the empty label paired with the text-colour button is hidden. The
        // stacked layout places the button beside the size combo instead.
        if (_scripture)
            _textColorLabel.Visible = false;

        _backgroundLabel.SetBounds(0, y, width, 22);
        y += 22;
        _background.SetBounds(0, y, width, 32);
        y += 36;
        // Combo indexes: 1 is a colour, while 2 (picture) and 3 (video) share the path box and the
        // library button. Default shows neither row.
        var colorKind = _background.SelectedIndex == 1;
        var fileKind = _background.SelectedIndex >= 2;
        _color.Visible = colorKind;
        _path.Visible = fileKind;
        _media.Visible = fileKind;
        if (colorKind)
        {
            _color.SetBounds(0, y, Math.Min(220, width), 40);
            y += 48;
        }
        else if (fileKind)
        {
            _path.SetBounds(0, y, width, 32);
            y += 36;
            _media.SetBounds(0, y, Math.Min(280, width), 40);
            y += 48;
        }
        // The season suggestion row sits under the background row and returns y unchanged while it
        // is hidden.
        y = PlaceSuggest(width, y);

        _fontLabel.SetBounds(0, y, width, 22);
        y += 22;
        _font.SetBounds(0, y, width, 32);
        y += 36;
        // A wide song editor switches to the side-by-side layout, which places every control
        // again, including the save row. The stacked bounds set above are then overwritten, and
        // the method returns early.
        if (PlaceLyricPreviewBeside(width, 0))
        {
            FitSongEditorHeight();
            return;
        }
        // The size combo takes the left half and the colour button the right. The button starts 4
        // pixels higher and is 40 tall, so it centres beside the 32-tall combo. At width 600, left
        // is 292 and the button sits at x 300 with width 300.
        _sizeLabel.SetBounds(0, y, width / 2, 22);
        y += 22;
        var left = Math.Max(80, width / 2 - 8);
        _size.SetBounds(0, y, left, 32);
        _textColor.SetBounds(left + 8, y - 4, Math.Max(80, width - left - 8), 40);
        y += 48;
        if (_bold != null && _boldLabel != null)
        {
            _boldLabel.SetBounds(0, y, width, 22);
            y += 22;
            _bold.SetBounds(0, y, Math.Min(280, width), 32);
            y += 40;
        }
        if (_outline != null && _outlineLabel != null)
        {
            _outlineLabel.SetBounds(0, y, width, 22);
            y += 22;
            _outline.SetBounds(0, y, Math.Min(280, width), 32);
            y += 40;
        }
        if (_outlineColor != null && _widthLabel != null && _outlineWidth != null)
        {
            _outlineColor.SetBounds(0, y, Math.Min(220, width), 40);
            y += 48;
            _widthLabel.SetBounds(0, y, width, 22);
            y += 22;
            _outlineWidth.SetBounds(0, y, Math.Min(160, width), 32);
            y += 40;
        }
        // Shadow and mask share a row once the width reaches 460. At width 500: the shadow column
        // is 280 wide, the mask column starts at 296 with width 204, and the mask box is capped at
        // 160.
        if (_shadow != null && _shadowLabel != null && _mask != null && _maskLabel != null && width >= 460)
        {
            var leftWidth = Math.Min(280, width);
            var x = leftWidth + 16;
            var rightWidth = Math.Max(120, width - x);
            _shadowLabel.SetBounds(0, y, leftWidth, 22);
            _maskLabel.SetBounds(x, y, rightWidth, 22);
            y += 22;
            _shadow.SetBounds(0, y, leftWidth, 32);
            _mask.SetBounds(x, y, Math.Min(160, rightWidth), 32);
            y += 40;
        }
        else
        {
            if (_shadow != null && _shadowLabel != null)
            {
                _shadowLabel.SetBounds(0, y, width, 22);
                y += 22;
                _shadow.SetBounds(0, y, Math.Min(280, width), 32);
                y += 40;
            }
            if (_mask != null && _maskLabel != null)
            {
                _maskLabel.SetBounds(0, y, width, 22);
                y += 22;
                _mask.SetBounds(0, y, Math.Min(160, width), 32);
                y += 40;
            }
        }
        if (_spacing != null && _spacingLabel != null)
        {
            _spacingLabel.SetBounds(0, y, width, 22);
            y += 22;
            _spacing.SetBounds(0, y, Math.Min(160, width), 32);
            y += 40;
        }

        // The credit block is laid out only when every credit control exists, which is only in
        // song mode.
        if (_creditHeading != null && _creditFont != null && _creditFontLabel != null && _creditSize != null && _creditSizeLabel != null
            && _creditColor != null && _creditBold != null && _creditBoldLabel != null && _creditOutline != null && _creditOutlineLabel != null
            && _creditShadow != null && _creditShadowLabel != null)
        {
            PlaceCopyrightHost(width, ref y);
            _creditFontLabel.SetBounds(0, y, width, 22);
            y += 22;
            _creditFont.SetBounds(0, y, width, 32);
            y += 36;
            _creditSizeLabel.SetBounds(0, y, width / 2, 22);
            y += 22;
            var creditLeft = Math.Max(80, width / 2 - 8);
            _creditSize.SetBounds(0, y, creditLeft, 32);
            _creditColor.SetBounds(creditLeft + 8, y - 4, Math.Max(80, width - creditLeft - 8), 40);
            y += 48;
            // Three equal columns with 8-pixel gaps. At width 616 each column is 200 wide and
            // starts at 0, 208 and 416, and the last column takes whatever width remains.
            var columnWidth = Math.Max(80, (width - 16) / 3);
            _creditBoldLabel.SetBounds(0, y, columnWidth, 22);
            _creditOutlineLabel.SetBounds(columnWidth + 8, y, columnWidth, 22);
            _creditShadowLabel.SetBounds((columnWidth + 8) * 2, y, Math.Max(80, width - (columnWidth + 8) * 2), 22);
            y += 22;
            _creditBold.SetBounds(0, y, columnWidth, 32);
            _creditOutline.SetBounds(columnWidth + 8, y, columnWidth, 32);
            _creditShadow.SetBounds((columnWidth + 8) * 2, y, Math.Max(80, width - (columnWidth + 8) * 2), 32);
            y += 40;
        }

        var previewHeight = _scripture ? 120 : 160;
        if (previewHeight < 72)
            previewHeight = 72;
        _sample.SetBounds(0, y, width, previewHeight);
        y += previewHeight + 8;
        // The hymnal goes under the preview and the save row under the hymnal. The box is then
        // resized to the bottom of what was placed.
        y = PlaceSongHymnal(width, y);

        PlaceSaveRow(width, y);
        FitContentHeight();
    }

    /// <summary>
    /// Returns y unchanged when there is no hymnal. Otherwise the hymnal gets its preferred height
    /// for the given width, at least 80 wide, and is brought to the front so no control placed
    /// earlier covers it.
    /// </summary>
    int PlaceSongHymnal(int width, int y, int x = 0)
    {
        if (_hymnal == null)
            return y;
        var height = _hymnal.PreferredHeight(Math.Max(80, width));
        _hymnal.SetBounds(x, y, Math.Max(80, width), height);
        _hymnal.Visible = true;
        _hymnal.BringToFront();
        return y + height;
    }

    /// <summary>
    /// Apply-all sits beside the save button when at least 240 pixels remain; otherwise it drops 52
    /// pixels below. At width 500 the save button is 280 wide and only 204 pixels remain, so
    /// apply-all goes underneath, 420 wide.
    /// </summary>
    void PlaceSaveRow(int width, int y)
    {
        var saveWidth = Math.Min(280, width);
        _saveDefault.SetBounds(0, y, saveWidth, 44);
        if (_applyAll == null)
            return;
        var applyX = saveWidth + 16;
        var applyWidth = width - applyX;
        if (applyWidth >= 240)
            _applyAll.SetBounds(applyX, y, applyWidth, 44);
        else
            _applyAll.SetBounds(0, y + 52, Math.Min(420, width), 44);
    }

    /// <summary>
    /// Used only for song editors at least 700 wide. The preview width is 32% of the width, kept
    /// between 220 and 360. At width 900: the preview is 288 wide, the settings get 600, and the
    /// preview is max(144, 288×9/16 = 162) = 162 tall. The save row goes below whichever column is
    /// taller, the settings or the preview with the hymnal under it.
    /// </summary>
    bool PlaceLyricPreviewBeside(int width, int y)
    {
        if (_scripture || width < 700 || _bold == null || _boldLabel == null)
            return false;
        var previewWidth = Math.Max(220, Math.Min(360, width * 32 / 100));
        var settingsWidth = width - previewWidth - 12;
        var previewHeight = Math.Max(144, previewWidth * 9 / 16);
        var settingsBottom = PlaceCompactSongSettings(settingsWidth, y);
        _sample.SetBounds(settingsWidth + 12, y, previewWidth, previewHeight);
        var hymnalBottom = PlaceSongHymnal(previewWidth, y + previewHeight + 8, settingsWidth + 12);
        var hostBottom = Math.Max(settingsBottom, hymnalBottom) + 8;
        PlaceSaveRow(settingsWidth, hostBottom);
        return true;
    }

    /// <summary>
    /// A denser layout for the settings column. The background label sits beside its combo at up to
    /// a quarter of the width, and the other fields flow in rows of label-over-box through
    /// PlaceRow. The credit block comes last.
    /// </summary>
    int PlaceCompactSongSettings(int width, int y)
    {
        var backgroundLabelWidth = Math.Min(130, width / 4);
        _backgroundLabel.SetBounds(0, y, backgroundLabelWidth, 28);
        _background.SetBounds(backgroundLabelWidth + 8, y, Math.Max(80, width - backgroundLabelWidth - 8), 28);
        y += 36;
        var colorKind = _background.SelectedIndex == 1;
        var fileKind = _background.SelectedIndex >= 2;
        _color.Visible = colorKind;
        _path.Visible = fileKind;
        _media.Visible = fileKind;
        if (colorKind)
        {
            _color.SetBounds(0, y, Math.Min(180, width), 32);
            y += 40;
        }
        else if (fileKind)
        {
            _path.SetBounds(0, y, width, 28);
            y += 32;
            _media.SetBounds(0, y, Math.Min(220, width), 32);
            y += 40;
        }
        y = PlaceSuggest(width, y);
        y = PlaceRow(width, y,
            (_fontLabel, _font),
            (_sizeLabel, _size),
            (_textColorLabel, _textColor));
        var fields = new List<(Label Label, Control Box)>();
        if (_boldLabel != null && _bold != null)
            fields.Add((_boldLabel, _bold));
        if (_outlineLabel != null && _outline != null)
            fields.Add((_outlineLabel, _outline));
        if (_outlineColor != null && _outlineColorLabel != null)
            fields.Add((_outlineColorLabel, _outlineColor));
        if (_widthLabel != null && _outlineWidth != null)
            fields.Add((_widthLabel, _outlineWidth));
        if (_shadowLabel != null && _shadow != null)
            fields.Add((_shadowLabel, _shadow));
        if (_maskLabel != null && _mask != null)
            fields.Add((_maskLabel, _mask));
        if (_spacingLabel != null && _spacing != null)
            fields.Add((_spacingLabel, _spacing));
        y = PlaceRow(width, y, fields.ToArray());
        PlaceCredit(width, ref y);
        return y;
    }

    /// <summary>Fit several labels and controls on a row without picking awkward line breaks.</summary>
    static int PlaceRow(int width, int y, params (Label Label, Control Box)[] fields)
    {
        if (fields.Length == 0)
            return y;
        const int gap = 8;
        const int labelHeight = 18;
        const int boxHeight = 28;
        var spaceWidth = Math.Max(56, width);
        var needs = new int[fields.Length];
        for (var i = 0; i < fields.Length; i++)
        {
            var labelWidth = string.IsNullOrWhiteSpace(fields[i].Label.Text)
                ? 0
                : TextRenderer.MeasureText(fields[i].Label.Text, fields[i].Label.Font).Width + 8;
            needs[i] = Math.Max(72, Math.Max(labelWidth, FieldMinWidth(fields[i].Box)));
        }
        var index = 0;
        while (index < fields.Length)
        {
            var take = 1;
            // A field wider than the row is clamped to the row's width. Since take starts at 1,
            // every pass places at least one field, so the loop always moves forward.
            var used = Math.Min(spaceWidth, needs[index]);
            while (index + take < fields.Length)
            {
                var next = used + gap + needs[index + take];
                if (next > spaceWidth)
                    break;
                used = next;
                take++;
            }
            // Example at width 400 with needs of 120, 100 and 150: all three fit (386 used), the
            // slack of 14 gives 4 extra each, and the widths come out as 124, 104 and a final
            // field stretched to 156.
            var slack = Math.Max(0, spaceWidth - used);
            var widen = slack / take;
            var x = 0;
            for (var step = 0; step < take; step++)
            {
                var fieldWidth = Math.Min(spaceWidth, needs[index + step] + widen);
                if (step == take - 1)
                    fieldWidth = Math.Max(Math.Min(spaceWidth, needs[index + step]), spaceWidth - x);
                fields[index + step].Label.SetBounds(x, y, fieldWidth, labelHeight);
                fields[index + step].Box.SetBounds(x, y + labelHeight, fieldWidth, boxHeight);
                x += fieldWidth + gap;
            }
            y += labelHeight + boxHeight + 8;
            index += take;
        }
        return y;
    }

    /// <summary>
    /// Numeric fields are measured with the default hint formatted around "1.25", so a typical hint
    /// fits. Font combos are measured with a long family name. Combos get extra padding for their
    /// drop-down button. Buttons fit their own text, and anything else gets 88.
    /// </summary>
    static int FieldMinWidth(Control box)
    {
        var name = box.Name ?? string.Empty;
        var padding = box is ComboBox ? 28 : 12;
        if (name is "ComboSlideSize" or "ComboCreditSize" or "TextSlideOutlineWidth" or "TextSlideSpacing" or "TextSlideMask")
        {
            var hint = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_StyleDefaultHint"), "1.25");
            return TextRenderer.MeasureText(hint, box.Font).Width + padding;
        }
        if (name is "ComboSlideFont" or "ComboCreditFont")
            return TextRenderer.MeasureText("Segoe UI Semibold", box.Font).Width + padding;
        if (box is Button button && !string.IsNullOrWhiteSpace(button.Text))
            return TextRenderer.MeasureText(button.Text, button.Font).Width + 16;
        return 88;
    }

    /// <summary>Leave room for the copyright table at the top of whichever tab is visible.</summary>
    void PlaceCopyrightHost(int width, ref int y)
    {
        if (!TableCopyrightHost.Visible)
            return;
        TableCopyrightHost.SetBounds(0, y, Math.Max(120, width), TableCopyrightHost.Height);
        TableCopyrightHost.BringToFront();
        y += TableCopyrightHost.Height + 8;
    }

    void PlaceCredit(int width, ref int y)
    {
        if (_creditHeading == null || _creditFont == null || _creditFontLabel == null || _creditSize == null
            || _creditSizeLabel == null || _creditColor == null || _creditBold == null || _creditBoldLabel == null
            || _creditOutline == null || _creditOutlineLabel == null || _creditShadow == null || _creditShadowLabel == null)
            return;
        PlaceCopyrightHost(width, ref y);
        if (_creditColorLabel == null)
            return;
        y = PlaceRow(width, y,
            (_creditFontLabel, _creditFont),
            (_creditSizeLabel, _creditSize),
            (_creditColorLabel, _creditColor),
            (_creditBoldLabel, _creditBold),
            (_creditOutlineLabel, _creditOutline),
            (_creditShadowLabel, _creditShadow));
    }

    /// <summary>The height this box wants, for a panel that lets it grow taller.</summary>
    internal int ContentHeight()
    {
        Place();
        return FittedBottom();
    }

    /// <summary>Size the box to the bottom of its placed controls.</summary>
    void FitSongEditorHeight()
    {
        if (_scaling)
            return;
        var height = FittedBottom();
        if (height > 80 && Height != height)
            Height = height;
    }

    void FitContentHeight() => FitSongEditorHeight();

    /// <summary>
    /// Takes the lowest of the save button, the apply-all button (which may sit below it) and a
    /// visible hymnal (which can reach lower in the side layout), then adds an 8-pixel margin.
    /// </summary>
    int FittedBottom()
    {
        var bottom = _saveDefault.Bottom;
        if (_applyAll != null)
            bottom = Math.Max(bottom, _applyAll.Bottom);
        if (_hymnal != null && _hymnal.Visible)
            bottom = Math.Max(bottom, _hymnal.Bottom);
        return bottom + 8;
    }

    /// <summary>
    /// The visible background rows depend on the selected kind, so any change to the kind or the
    /// suggestions needs a relayout and a repaint.
    /// </summary>
    void ShowBackgroundRow()
    {
        Place();
        _sample.Invalidate();
    }

    /// <summary>
    /// Resolves an empty look against the saved defaults for this mode to find the values a blank
    /// field would inherit. Those values are shown as hints in the size, outline width, spacing and
    /// mask fields. The credit size hint comes from the saved credit defaults.
    /// </summary>
    void ShowSizeCue()
    {
        var (song, scripture) = WorshipSlideDefaults.Load();
        var basis = _scripture ? scripture : song;
        var effective = WorshipSlideLook.Resolve(new WorshipSlideLook(), basis, _scripture, !_scripture);
        SetHint(_size, effective.FontPoints.ToString("0.##", CultureInfo.CurrentCulture));
        SetHint(_outlineWidth, effective.OutlineWidth.ToString("0.##", CultureInfo.CurrentCulture));
        SetHint(_spacing, effective.LineSpacing.ToString("0.##", CultureInfo.CurrentCulture));
        SetHint(_mask, effective.Mask.ToString(CultureInfo.CurrentCulture));
        var credit = SongCreditStyle.Resolve(WorshipSlideDefaults.LoadCredit());
        SetHint(_creditSize, credit.Points.ToString("0.##", CultureInfo.CurrentCulture));
    }

    /// <summary>Show the built-in default as grey help text.</summary>
    static void SetHint(Control? box, string value)
    {
        if (box == null)
            return;
        var hint = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_StyleDefaultHint"), value);
        if (box is ComboBox combo)
        {
            if (!SongPointSizes.TryPoints(combo.Text, out _))
                combo.Text = hint;
            combo.ForeColor = SongPointSizes.TryPoints(combo.Text, out _) ? Color.Black : HintInk;
        }
        else if (box is TextBox text)
        {
            text.PlaceholderText = hint;
        }
    }

    /// <summary>
    /// Swatches show the effective colour after resolving the current fields against the saved
    /// defaults, so a field set to inherit shows the inherited colour. The credit colour is merged
    /// over the saved credit defaults.
    /// </summary>
    void PaintSwatches()
    {
        var (song, scripture) = WorshipSlideDefaults.Load();
        var basis = _scripture ? scripture : song;
        var effective = WorshipSlideLook.Resolve(Read(), basis, _scripture, !_scripture);
        FillSwatch(_textColor, effective.FontColor);
        if (_outlineColor != null)
            FillSwatch(_outlineColor, effective.OutlineColor);
        if (_creditColor != null)
        {
            var credit = SongCreditStyle.Merge(effective.Credit, WorshipSlideDefaults.LoadCredit());
            FillSwatch(_creditColor, credit.Color);
        }
    }

    /// <summary>
    /// The label ink comes from InkFor for the resolved face colour. UseSwatchEdge is applied
    /// before the face is set.
    /// </summary>
    static void FillSwatch(RockPillButton button, string? hex)
    {
        var colour = WorshipSlideLook.ToColor(hex);
        button.UseSwatchEdge();
        button.ForeColor = WorshipSlideLook.InkFor(colour);
        button.SetChromeFace(colour);
    }

    /// <summary>Use the current item's words and title in the preview.</summary>
    public void UseSongPreview(Func<string>? lyrics, Func<string>? title, Func<string?>? slide = null,
        Func<bool>? lyricFree = null, Func<bool>? firstSung = null)
    {
        _sampleLyrics = lyrics;
        _sampleTitle = title;
        _sampleSlide = slide;
        _sampleFree = lyricFree;
        _sampleFirst = firstSung;
        _sample.Invalidate();
    }

    /// <summary>Repaint the preview.</summary>
    public void RefreshSample() => _sample.Invalidate();

    /// <summary>
    /// Chooses the body text. When the lyric-free provider reports true, the body is empty and no
    /// credit is built. Without a lyrics provider, the localized sample line is used. Otherwise a
    /// non-empty uploaded slide wins, and failing that the first slide is taken from the lyrics and
    /// title.
    /// </summary>
    void PaintSample(Graphics graphics)
    {
        var look = Read();
        var (song, scripture) = WorshipSlideDefaults.Load();
        var effective = WorshipSlideLook.Resolve(look, _scripture ? scripture : song, _scripture, !_scripture);
        var showSongCredit = _sampleFree?.Invoke() ?? false;
        var uploadedSlide = _sampleSlide?.Invoke();
        var body = showSongCredit
            ? string.Empty
            : _sampleLyrics == null
                ? Strings.Get("Worship_SlideSampleLine")
                : !string.IsNullOrEmpty(uploadedSlide)
                    ? uploadedSlide
                    : SongLyricSlides.FirstSlideBody(_sampleLyrics(), _sampleTitle?.Invoke());
        // FitToBox may split the body into pages. The first non-empty page is drawn, falling back
        // to the unsplit body.
        var pages = WorshipSlidePaint.FitToBox(
            new[] { new WorshipSlidePage { Body = body } }, effective, _scripture);
        var sampleBody = pages.Count > 0 && !string.IsNullOrWhiteSpace(pages[0].Body)
            ? pages[0].Body
            : body;

        // Every non-empty page body goes to SharedBodyPixels, which returns one body size for all
        // of them. If every page is blank, the drawn body is used alone.
        var sampleBodies = new List<string>();
        foreach (var page in pages)
        {
            if (!string.IsNullOrWhiteSpace(page.Body))
                sampleBodies.Add(page.Body);
        }
        if (sampleBodies.Count == 0)
            sampleBodies.Add(sampleBody);

        var creditText = string.Empty;
        var freeSample = string.Empty;
        SongCreditStyle? creditStyle = null;
        // Song credits use the look's credit style merged over the saved defaults. The sample text
        // is built from localized sample strings and fixed numbers, with the style's licence used
        // when it is non-empty.
        if (!_scripture && !showSongCredit)
        {
            creditStyle = SongCreditStyle.Merge(look.Credit, WorshipSlideDefaults.LoadCredit());
            var creditDisplay = CreditDisplay.Read();
            freeSample = SongCredits.Format(
                Strings.Get("Worship_CreditSampleTitle"),
                Strings.Get("Worship_CreditSampleWriters"),
                Strings.Get("Worship_CreditSampleCopyright"),
                "22025",
                creditStyle.License.Length > 0 ? creditStyle.License : "1234567",
                creditDisplay);
            // A missing first-sung provider counts as the first card. The credit is drawn when the
            // display is set to show on every card, or when this is the first card.
            var first = _sampleFirst == null || _sampleFirst();
            if (creditDisplay.EveryCard || first)
                creditText = freeSample;
        }
        // Body sizing is measured with the formatted credit even on cards that do not draw it.
        var bodyFreeText = freeSample.Length > 0 ? freeSample : creditText;
        float? sharedBody = null;
        if (sampleBodies.Count > 0)
        {
            sharedBody = WorshipSlidePaint.SharedBodyPixels(
                graphics, _sample.ClientRectangle, sampleBodies, string.Empty,
                effective, bodyFreeText, creditStyle);
        }
        WorshipSlidePaint.Draw(graphics, _sample.ClientRectangle, sampleBody, string.Empty,
            effective, PictureFor(effective), sharedBody, creditText, creditStyle);
    }

    /// <summary>
    /// The sample's background picture: the picture file itself, or a frame grabbed from the
    /// video. A new file is read once; a video frame arrives later and repaints the sample.
    /// </summary>
    Image? PictureFor(WorshipSlideLook look)
    {
        // Only picture and video kinds have a path. An unchanged path, compared without case,
        // returns the cache, which also covers the empty path returning null.
        string kind = look?.BackgroundKind ?? string.Empty;
        string path = kind is "picture" or "video" ? (look!.Background ?? string.Empty).Trim() : string.Empty;
        if (string.Equals(_samplePath, path, StringComparison.OrdinalIgnoreCase)) return _samplePicture;
        // A new path first disposes the old picture and bumps the wave. A video returns null now
        // and repaints once its frame arrives; a picture loads at once.
        ReleaseSample();
        if (path.Length == 0) return null;
        _samplePath = path;
        if (kind == "video") RequestVideoFrame(path);
        else _samplePicture = WallCalendarWallpaper.TryLoad(path);
        return _samplePicture;
    }

    void RequestVideoFrame(string path)
    {
        // The wave is captured, and this grab only applies while no newer path or release has
        // bumped it.
        var wave = ++_sampleWave;
        _ = Task.Run(async () =>
        {
            // The 640×360 frame is grabbed off the UI thread. A frame that arrives after disposal,
            // or after the wave has moved on, is disposed so it is not leaked.
            var frame = await WorshipVideoFrame.TryGrabAsync(path, 640, 360).ConfigureAwait(false);
            if (frame == null || IsDisposed || wave != _sampleWave)
            {
                frame?.Dispose();
                return;
            }
            try
            {
                // Marshals to the UI thread, then checks disposal, the wave and the path again,
                // because any of them can change between the worker's check and this callback. The
                // old picture is disposed only after the new frame replaces it.
                BeginInvoke(() =>
                {
                    if (IsDisposed || wave != _sampleWave
                        || !string.Equals(_samplePath, path, StringComparison.OrdinalIgnoreCase))
                    {
                        frame.Dispose();
                        return;
                    }
                    var old = _samplePicture;
                    _samplePicture = frame;
                    old?.Dispose();
                    _sample.Invalidate();
                });
            }
            catch (InvalidOperationException)
            {
                // BeginInvoke throws this when the control has no window handle, for example while
                // it is being torn down. The frame is disposed here instead.
                frame.Dispose();
            }
        });
    }

    void ReleaseSample()
    {
        // Bumping the wave makes any grab still running drop its result rather than install a
        // picture for a path that was released.
        _sampleWave++;
        _samplePicture?.Dispose();
        _samplePicture = null;
        _samplePath = string.Empty;
    }

    void PickColor(bool background)
    {
        using var dialog = new ColorDialog();
        if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
            return;
        // Formats an uppercase "#RRGGBB" string and drops alpha. For example, R 29, G 78, B 216
        // gives "#1D4ED8". Picking a background colour does not change the selected kind.
        var hex = "#" + dialog.Color.R.ToString("X2", CultureInfo.InvariantCulture)
                      + dialog.Color.G.ToString("X2", CultureInfo.InvariantCulture)
                      + dialog.Color.B.ToString("X2", CultureInfo.InvariantCulture);
        if (background)
            _backgroundValue = hex;
        else
            _fontColor = hex;
        PaintSwatches();
        _sample.Invalidate();
    }

    async Task PickMedia()
    {
        var owner = FindForm();
        // The library picker needs an owning form. A null pick means the user cancelled, and
        // nothing changes.
        if (owner == null)
            return;
        var pick = await MediaLibraryOpen.ChooseAsync(owner, _media,
            new MediaLibraryPick { Worship = true, PlanDate = _planDate });
        if (pick == null)
            return;
        ApplyLibraryBackground(pick);
    }

    /// <summary>Offer season backgrounds already in the library for a plan date.</summary>
    internal void OfferSeasonBackgrounds(DateTime planDate)
    {
        // Stores only the date part. Each call takes a new request number, so a slower earlier
        // load cannot overwrite a newer one.
        _planDate = planDate.Date;
        var request = ++_suggestRequest;
        _ = LoadSuggestions(request);
    }

    async Task LoadSuggestions(int request)
    {
        if (_planDate == null)
            return;
        var date = _planDate.Value;
        var book = await MediaSeasonDatabase.Instance.LoadAsync();
        // The season key comes from the date, and the caption comes from the matching season in
        // the loaded book, compared without case. With no match, the caption stays empty.
        var key = ChurchSeasonRules.ForDate(date);
        var caption = string.Empty;
        foreach (var season in book.Seasons)
        {
            if (season.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                caption = ChurchSeasonRules.Caption(season);
                break;
            }
        }
        // The library is searched on a worker thread, and only when the season database was
        // reached and the date maps to a season.
        var found = book.Reached && key.Length > 0
            ? await Task.Run(() => SeasonBackgrounds(key, book.Tags))
            : new List<MediaItem>();
        // Results are dropped if the box was disposed or a newer request started while loading.
        // The UI update is marshalled when needed and checked again on the UI thread.
        if (IsDisposed || request != _suggestRequest)
            return;
        if (InvokeRequired)
            BeginInvoke(() => { if (!IsDisposed && request == _suggestRequest) ShowSuggestions(book.Reached, caption, found); });
        else
            ShowSuggestions(book.Reached, caption, found);
    }

    /// <summary>Backgrounds the library or server list can tell are the given season.</summary>
    static List<MediaItem> SeasonBackgrounds(string key, IReadOnlyDictionary<int, string[]> tags)
    {
        // Runs on a worker thread. Search order is background, then photo, then video, and it
        // stops at 6 items, so earlier kinds fill the list first. Any failure is logged, and the
        // items found before it are returned.
        var found = new List<MediaItem>();
        try
        {
            OnlineBackgroundSnapshot? catalog = null;
            // The online snapshot is optional. Without one, season tags come from the library item
            // alone.
            if (MediaCatalogWarm.TryOnline(out var snapshot))
                catalog = snapshot;
            foreach (var kind in new[] { "Background", "Photo", "Video" })
            {
                foreach (var item in MediaLibraryDatabase.Instance.Search(null, kind, out _))
                {
                    var seasons = CatalogSeasonTags.SeasonsFor(item, catalog?.Assets);
                    if (!ChurchSeasonRules.Shows(key, item.Id, tags, seasons))
                        continue;
                    found.Add(item);
                    if (found.Count >= 6)
                        return found;
                }
            }
        }
        catch (Exception exc)
        {
            SimpleFileLogger.LogWarning("Season backgrounds were not listed.", exc);
        }
        return found;
    }

    void ShowSuggestions(bool reached, string caption, List<MediaItem> found)
    {
        EnsureSuggestHost();
        if (_suggestLabel == null)
            return;
        // Old suggestion buttons are removed and disposed before new ones are built, so repeated
        // plan dates do not pile up controls.
        foreach (var old in _suggestButtons)
        {
            _suggestHost?.Controls.Remove(old);
            old.Dispose();
        }
        _suggestButtons.Clear();
        // An unreachable database shows a notice with no buttons. An empty caption clears both the
        // text and the found list, which hides the row because PlaceSuggest needs non-empty label
        // text.
        if (!reached)
            _suggestLabel.Text = Strings.Get("Media_SeasonUnreachable");
        else if (caption.Length == 0)
        {
            _suggestLabel.Text = string.Empty;
            found.Clear();
        }
        else
        {
            _suggestLabel.Text = string.Format(CultureInfo.CurrentCulture,
                Strings.Get("Media_SeasonSuggest"), caption);
        }
        foreach (var item in found)
        {
            // A blank title falls back to the file name. Labels longer than 22 characters keep 21
            // and gain an ellipsis, so a 30-character title shows as 22 characters.
            var label = item.Title.Trim();
            if (label.Length == 0)
                label = item.FileName;
            if (label.Length > 22)
                label = label[..21] + "…";
            // The id is copied per item, so each button's click handler loads its own library
            // item.
            var id = item.Id;
            var button = new RockPillButton
            {
                Name = "ButtonSeasonSuggest" + id.ToString(CultureInfo.InvariantCulture),
                Text = label,
                CenterText = true,
                ForeColor = Color.White,
                Font = new("Segoe UI", 10F)
            };
            button.SetChromeFace(Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(button, "Media_SeasonSuggest_ToolTip", false);
            button.Click += async (_, _) => await ApplySuggested(id);
            _suggestHost?.Controls.Add(button);
            _suggestButtons.Add(button);
        }
        ShowBackgroundRow();
    }

    void EnsureSuggestHost()
    {
        // Created on first use and kept hidden until PlaceSuggest shows it.
        if (_suggestHost != null)
            return;
        _suggestHost = new()
        {
            Name = "PanelSeasonSuggest",
            BackColor = RockTheme.Page,
            Visible = false
        };
        _suggestLabel = new()
        {
            Name = "LabelSeasonSuggest",
            Font = new("Segoe UI", 11F),
            ForeColor = Color.Black,
            BackColor = RockTheme.Page,
            AutoEllipsis = true
        };
        _suggestHost.Controls.Add(_suggestLabel);
        Controls.Add(_suggestHost);
    }

    int PlaceSuggest(int width, int y)
    {
        // Shown only when a plan date is set, the label has text and the current look has no
        // background file. Once a file is chosen, the suggestions step aside.
        var show = _suggestHost != null && _suggestLabel != null && _planDate != null
                   && _suggestLabel.Text.Length > 0 && !WorshipSlideBackground.HasFile(Read());
        if (_suggestHost == null || _suggestLabel == null || !show)
        {
            if (_suggestHost != null)
            {
                _suggestHost.Visible = false;
                // A hidden host is also shrunk to zero, so it cannot cover fields placed at the
                // top.
                _suggestHost.SetBounds(0, 0, 0, 0);
            }
            return y;
        }
        _suggestHost.Visible = true;
        _suggestHost.SetBounds(0, y, width, 36);
        _suggestLabel.SetBounds(0, 0, width, 24);
        var x = 0;
        var rowY = 26;
        foreach (var button in _suggestButtons)
        {
            // Each button is its text width plus 28, kept between 88 and 160. A button wraps to a
            // new row, 36 pixels lower, when it would pass the width, unless it is first in its
            // row. At width 300, three 150-wide buttons end up on three rows.
            var buttonWidth = Math.Min(160,
                Math.Max(88, TextRenderer.MeasureText(button.Text, button.Font).Width + 28));
            if (x > 0 && x + buttonWidth > width)
            {
                x = 0;
                rowY += 36;
            }
            button.SetBounds(x, rowY, buttonWidth, 32);
            x += buttonWidth + 8;
        }
        // The host is 28 tall when there are no buttons, just the label. With buttons it reaches
        // the last row plus 36.
        var height = _suggestButtons.Count == 0 ? 28 : rowY + 36;
        _suggestHost.SetBounds(0, y, width, height);
        return y + height + 8;
    }

    async Task ApplySuggested(int id)
    {
        // The library lookup runs off the UI thread. Nothing changes if the item is gone or the
        // box was disposed meanwhile.
        var item = await Task.Run(() => MediaLibraryDatabase.Instance.Get(id));
        if (item == null || IsDisposed)
            return;
        ApplyLibraryBackground(item);
    }

    void ApplyLibraryBackground(MediaItem item)
    {
        var file = WorshipSlideBackground.FileFor(item);
        // Ignored unless the item maps to a file that exists on disk.
        if (file.Length == 0 || !File.Exists(file))
            return;
        // A file counts as video when either the item's kind or the file name says so. That
        // selects index 3 rather than 2.
        var video = string.Equals(item.Kind, "Video", StringComparison.OrdinalIgnoreCase)
                    || WorshipVideoRules.IsVideoFile(file);
        // Without _filling, the kind change would clear the path that the following lines set.
        _filling = true;
        _background.SelectedIndex = video ? 3 : 2;
        _path.Text = file;
        _backgroundValue = file;
        _filling = false;
        ShowBackgroundRow();
        _sample.Invalidate();
    }

    void ApplyShadowToAll()
    {
        var owner = FindForm();
        var (song, _) = WorshipSlideDefaults.Load();
        // Chosen derives the shadow and mask from the current fields over the saved song defaults.
        // They are copied to every song only after the confirmation, which shows the song count.
        var (shadow, mask) = SongShadowApply.Chosen(Read(), song);
        var songs = WorshipPlannerDatabase.Instance.ListSongs();
        var question = string.Format(CultureInfo.CurrentCulture,
            Strings.Get("Worship_ApplyShadowAll_Confirm"), songs.Count);
        var choice = OwnedDialog.ShowMessage(owner, question,
            Strings.Get("Worship_ApplyShadowAll"),
            MessageBoxButtons.YesNo, MessageBoxIcon.None);
        if (choice != DialogResult.Yes)
            return;
        var saved = 0;
        foreach (var item in songs)
        {
            // Each song is saved on its own, and only successful saves are counted. The log then
            // records how many of the listed songs changed.
            SongShadowApply.CopyOnto(item, shadow, mask);
            if (WorshipPlannerDatabase.Instance.SaveSong(item))
                saved++;
        }
        SimpleFileLogger.LogInfo(
            "Lyric shadow applied to " + saved.ToString(CultureInfo.InvariantCulture) + " of "
            + songs.Count.ToString(CultureInfo.InvariantCulture)
            + " songs. Shadow " + (shadow == 1 ? "on" : "off") + ", mask "
            + mask.ToString(CultureInfo.InvariantCulture) + "%.");
    }

    void SaveDefault()
    {
        var look = Read();
        // Only this mode's defaults change; the other mode's stored defaults are saved back
        // unchanged. KeepingInheritedStyle is given the current stored defaults for this mode.
        var (song, scripture) = WorshipSlideDefaults.Load();
        bool ok;
        string info;
        if (_scripture)
        {
            ok = WorshipSlideDefaults.Save(song, look.KeepingInheritedStyle(scripture));
            info = "Worship_SlideSaveDefaultScripture";
        }
        else
        {
            // The song credit is saved only after the song look saves. The credit stored is the
            // merged effective style, and the licence is copied from the stored credit because the
            // form has no licence field.
            ok = WorshipSlideDefaults.Save(look.KeepingInheritedStyle(song), scripture);
            if (ok)
            {
                var existing = WorshipSlideDefaults.LoadCredit();
                var effective = SongCreditStyle.Merge(look.Credit, existing);
                ok = WorshipSlideDefaults.SaveCredit(new()
                {
                    License = existing.License,
                    FontFamily = effective.FontFamily,
                    Points = effective.Points,
                    Color = effective.Color,
                    Bold = effective.Bold,
                    Outline = effective.Outline,
                    Shadow = effective.Shadow
                });
            }
            info = "Worship_SlideSaveDefaultSongs";
        }
        // One message reports the result, with a warning icon on failure.
        var message = Strings.Get(ok ? info : "Worship_SlideSaveDefaultFailed");
        OwnedDialog.ShowMessage(FindForm(), message, Strings.Get("Worship_SlideSaveDefault"),
            MessageBoxButtons.OK, ok ? MessageBoxIcon.None : MessageBoxIcon.Warning);
    }

    void PickOutlineColor()
    {
        using var dialog = new ColorDialog();
        if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
            return;
        // Same "#RRGGBB" format as PickColor, for example "#1D4ED8".
        _outlineHex = "#" + dialog.Color.R.ToString("X2", CultureInfo.InvariantCulture)
                          + dialog.Color.G.ToString("X2", CultureInfo.InvariantCulture)
                          + dialog.Color.B.ToString("X2", CultureInfo.InvariantCulture);
        PaintSwatches();
        _sample.Invalidate();
    }

    void AddSongStyle()
    {
        // Returns in scripture mode, where these fields are null.
        if (_boldLabel == null || _bold == null || _outlineLabel == null || _outline == null
            || _outlineColor == null || _widthLabel == null || _outlineWidth == null
            || _shadowLabel == null || _shadow == null || _maskLabel == null || _mask == null
            || _spacingLabel == null || _spacing == null)
            return;
        Controls.Add(_boldLabel);
        Controls.Add(_bold);
        Controls.Add(_outlineLabel);
        Controls.Add(_outline);
        Controls.Add(_outlineColor);
        if (_outlineColorLabel != null)
            Controls.Add(_outlineColorLabel);
        Controls.Add(_widthLabel);
        Controls.Add(_outlineWidth);
        Controls.Add(_shadowLabel);
        Controls.Add(_shadow);
        Controls.Add(_maskLabel);
        Controls.Add(_mask);
        Controls.Add(_spacingLabel);
        Controls.Add(_spacing);
    }

    void AddCreditStyle()
    {
        // Returns in scripture mode, where the credit fields are null.
        if (_creditHeading == null || _creditFontLabel == null || _creditFont == null || _creditSizeLabel == null
            || _creditSize == null || _creditColor == null || _creditBoldLabel == null || _creditBold == null
            || _creditOutlineLabel == null || _creditOutline == null || _creditShadowLabel == null || _creditShadow == null)
            return;
        Controls.Add(_creditFontLabel);
        Controls.Add(_creditFont);
        Controls.Add(_creditSizeLabel);
        Controls.Add(_creditSize);
        Controls.Add(_creditColor);
        if (_creditColorLabel != null)
            Controls.Add(_creditColorLabel);
        Controls.Add(_creditBoldLabel);
        Controls.Add(_creditBold);
        Controls.Add(_creditOutlineLabel);
        Controls.Add(_creditOutline);
        Controls.Add(_creditShadowLabel);
        Controls.Add(_creditShadow);
    }

    void PickCreditColor()
    {
        using var dialog = new ColorDialog();
        if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
            return;
        // Same "#RRGGBB" format as PickColor. The swatch then shows it through PaintSwatches.
        _creditHex = "#" + dialog.Color.R.ToString("X2", CultureInfo.InvariantCulture)
                          + dialog.Color.G.ToString("X2", CultureInfo.InvariantCulture)
                          + dialog.Color.B.ToString("X2", CultureInfo.InvariantCulture);
        PaintSwatches();
        _sample.Invalidate();
    }

    static void SelectFamily(ComboBox? combo, string? family)
    {
        if (combo == null)
            return;
        // Same case-insensitive search as LoadLook's font lookup. An empty or unknown family
        // selects the default entry at index 0.
        var index = 0;
        var wanted = (family ?? string.Empty).Trim();
        for (var i = 1; i < combo.Items.Count; i++)
        {
            if (string.Equals(combo.Items[i]?.ToString(), wanted, StringComparison.OrdinalIgnoreCase))
            {
                index = i;
                break;
            }
        }
        combo.SelectedIndex = index;
    }

    ComboBox PointSizeBox(string name, string tipKey, double[] sizes)
    {
        // The combo is editable, so any size can be typed. The listed sizes are whole numbers
        // formatted with invariant rules, so 36.0 shows as "36".
        var box = new ComboBox
        {
            Name = name,
            DropDownStyle = ComboBoxStyle.DropDown,
            AutoCompleteMode = AutoCompleteMode.None,
            Font = new("Segoe UI", 10F)
        };
        foreach (var size in sizes)
            box.Items.Add(size.ToString("0", CultureInfo.InvariantCulture));
        LorleVelToolTips.Set(box, tipKey, false);
        // Text that parses as a size turns black, and anything else, including the hint, stays
        // grey.
        box.TextChanged += (_, _) =>
        {
            box.ForeColor = SongPointSizes.TryPoints(box.Text, out _) ? Color.Black : HintInk;
            if (!_filling)
                _sample.Invalidate();
        };
        // On entry, hint text is selected so typing replaces it. On leave, an empty or invalid
        // entry gets its hint back.
        box.Enter += (_, _) => { if (!SongPointSizes.TryPoints(box.Text, out _)) box.SelectAll(); };
        box.Leave += (_, _) => ShowSizeCue();
        return box;
    }

    static Label StyleLabel(string name, string textKey) => new()
    {
        Name = name,
        Text = Strings.Get(textKey),
        AutoSize = false,
        ForeColor = Color.Black,
        BackColor = RockTheme.Page,
        Font = new("Segoe UI", 9F)
    };

    /// <summary>
    /// Items are Default (0), On (1) and Off (2). The index is set before the handler is attached,
    /// so creating the combo does not repaint.
    /// </summary>
    ComboBox StyleCombo(string name, string tipKey)
    {
        var combo = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Font = new("Segoe UI", 11F) };
        combo.Items.Add(Strings.Get("Worship_StyleDefault"));
        combo.Items.Add(Strings.Get("Worship_StyleOn"));
        combo.Items.Add(Strings.Get("Worship_StyleOff"));
        combo.SelectedIndex = 0;
        LorleVelToolTips.Set(combo, tipKey, false);
        combo.SelectedIndexChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };
        return combo;
    }

    /// <summary>
    /// Maps 1 to On, 0 to Off and anything else to Default. For example, -1 selects index 0.
    /// </summary>
    static void SelectFlag(ComboBox? combo, int flag)
    {
        if (combo != null)
            combo.SelectedIndex = flag == 1 ? 1 : flag == 0 ? 2 : 0;
    }

    /// <summary>
    /// The inverse of SelectFlag: On gives 1, Off gives 0, and Default or a missing combo gives -1
    /// (inherit).
    /// </summary>
    static int FlagOf(ComboBox? combo) =>
        combo is { SelectedIndex: > 0 } ? combo.SelectedIndex == 1 ? 1 : 0 : -1;

    static int MaskOf(TextBox? box)
    {
        if (box == null)
            return -1;
        // A trailing "%" is allowed, so "85%" reads as 85. Parsing tries the current culture, then
        // invariant. Blank, unparseable or negative input gives -1 (inherit), and values above 100
        // become 100.
        var text = (box.Text ?? string.Empty).Trim().TrimEnd('%');
        if (text.Length == 0)
            return -1;
        if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var value)
            && !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return -1;
        return value < 0 ? -1 : Math.Min(100, value);
    }

    static double NumberOf(Control? box)
    {
        if (box == null)
            return 0;
        var text = (box.Text ?? string.Empty).Trim();
        if (text.Length == 0)
            return 0;
        // Text that fails under the current culture is retried with invariant rules, so "1.5"
        // still reads as 1.5 where the comma is the decimal mark. Zero, negative or unparseable
        // values give 0, which means inherit.
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) && value > 0)
            return value;
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value > 0
            ? value : 0;
    }

    /// <summary>
    /// The inverse of KindIndex. Index 0, the default entry, stores an empty kind.
    /// </summary>
    string KindValue() => _background.SelectedIndex switch
    {
        1 => "color",
        2 => "picture",
        3 => "video",
        _ => string.Empty
    };

    /// <summary>
    /// Trimmed and lowercased first, so "Picture " selects 2. Unknown or null kinds select the
    /// default entry.
    /// </summary>
    static int KindIndex(string kind) => (kind ?? string.Empty).Trim().ToLowerInvariant() switch
    {
        "color" => 1,
        "picture" => 2,
        "video" => 3,
        _ => 0
    };

    static RockPillButton MakeButton(string name, string textKey, string tipKey, Color face, Color ink)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = Strings.Get(textKey),
            CenterText = true,
            Font = new("Segoe UI Semibold", 11F),
            ForeColor = ink
        };
        button.SetChromeFace(face);
        LorleVelToolTips.Set(button, tipKey, false);
        return button;
    }

    /// <summary>Installed typeface names, for Looks comboboxes.</summary>
    internal static List<string> InstalledFamilies()
    {
        // Empty family names are skipped. If listing fails with one of the caught errors, the
        // warning is logged and the names gathered so far are still sorted and returned.
        var names = new List<string>();
        try
        {
            using var installed = new InstalledFontCollection();
            foreach (var family in installed.Families)
            {
                var name = family.Name ?? string.Empty;
                if (name.Length > 0)
                    names.Add(name);
            }
        }
        catch (Exception exc) when (exc is ArgumentException or System.Runtime.InteropServices.ExternalException
                                       or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Installed fonts could not be listed. " + exc.Message);
        }
        // Sorted without case under the current culture. Both font combos list the families after
        // their default entry in this order.
        names.Sort(StringComparer.CurrentCultureIgnoreCase);
        return names;
    }
}
