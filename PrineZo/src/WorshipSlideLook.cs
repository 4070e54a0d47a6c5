/*
 * Holds the style settings for one worship surface (background, font, bold, outline and shadow
 * switches, mask, outline color and width, line spacing, alignment, credit style), where -1, 0 or
 * an empty string mean "unset, inherit". Looks are read from JSON through the private Saved shape
 * (Parse) or from an item's key/value text (FromItem), and written back through ToJson or
 * WriteItem. Resolve layers an item look over a church look and fills any gaps with built-in
 * defaults. The With… and KeepingInheritedStyle methods return altered copies through Copy. The
 * remaining helpers turn a look into CSS strings, GDI+ styles and colors, and pixel sizes scaled
 * from a 1080-line slide.
 */
using System.Drawing;
using System.Globalization;
using System.Text.Json;

namespace PrineZo;

/// <summary>Typography and background choices for one worship surface.</summary>
public sealed class WorshipSlideLook
{
    /// <summary>
    /// Mask opacity that Resolve uses, through PickMask, when neither look sets a mask and the
    /// surface is a lyric card or scripture: a 40% black overlay.
    /// </summary>
    public const int DefaultLyricMask = 40;
    /// <summary>
    /// Reference height used for percent-to-point conversion, outline scaling and pixel scaling: a
    /// surface 540 lines tall gets a scale of 0.5.
    /// </summary>
    public const double LegacySlideHeight = 1080;
    /// <summary>
    /// Pixels per inch of the reference slide; with 72 points per inch, 1pt is 96/72 px.
    /// </summary>
    public const double LegacyDpi = 96;
    // The lyric card's authored geometry: its type sits in a 1080-line frame
    // that the viewport then scales (CSS reads these in card-height pixels).
    public const int OutlineDesignHeight = 1080;
    /// <summary>
    /// Drop distance in CSS pixels, applied to both x and y in LyricShadowCss.
    /// </summary>
    public const int ShadowOffset = 2;

    /// <summary>Stored size, resolved to points. 0 means automatic.</summary>
    public double FontPoints { get; init; }
    /// <summary>
    /// Empty means inherit; Resolve infers "color" when the kind is blank and the background starts
    /// with '#'.
    /// </summary>
    public string BackgroundKind { get; init; } = string.Empty;
    public string Background { get; init; } = string.Empty;
    public string FontFamily { get; init; } = string.Empty;
    public string FontColor { get; init; } = string.Empty;
    /// <summary>
    /// Bold, Outline and Shadow are tri-state: -1 unset, 0 off, 1 on. Only 0 and 1 survive saving.
    /// </summary>
    public int Bold { get; init; } = -1;
    public int Outline { get; init; } = -1;
    public int Shadow { get; init; } = -1;
    /// <summary>
    /// -1 inherits; 0 to 100 is the opacity percentage of a black overlay, and 0 draws none.
    /// </summary>
    public int Mask { get; init; } = -1;
    public string OutlineColor { get; init; } = string.Empty;
    /// <summary>
    /// Zero inherits; once resolved, it is a width in pixels on a 1080-line design that
    /// OutlinePixels scales down for shorter surfaces.
    /// </summary>
    public double OutlineWidth { get; init; }
    /// <summary>
    /// Line-height multiplier, where zero inherits; Resolve and LyricCss default it to 1.25 and
    /// clamp it to 0.8–3.0.
    /// </summary>
    public double LineSpacing { get; init; }
    /// <summary>
    /// Normalized to "left", "right", "center" or empty; the readers treat empty as center.
    /// </summary>
    public string Align { get; init; } = string.Empty;
    /// <summary>
    /// Null when no credit field overrides anything; Resolve takes the item credit whole rather
    /// than merging it field by field.
    /// </summary>
    public SongCreditStyle? Credit { get; init; }

    /// <summary>Automatic lyric size: 6.5% of a 1080-line slide (about 70px),
    /// 5.5% for scripture.</summary>
    public static double AutomaticPoints(bool scripture) =>
        PointsFromPercent(scripture ? 5.5 : 6.5);

    /// <summary>Turns a legacy percentage of the slide height into points.
    /// Values of 20 or more are taken as points already and only rounded.
    /// Converted sizes never fall below 8pt.</summary>
    public static double PointsFromPercent(double percent)
    {
        // Non-positive, NaN or infinite input yields 0, which every caller reads as "automatic
        // size".
        if (percent <= 0 || double.IsNaN(percent) || double.IsInfinity(percent))
        {
            return 0;
        }
        // A percentage of 20 would already be 216px, so larger values are read as stored points:
        // 36 stays 36, and 20.5 rounds away from zero to 21.
        if (percent >= 20)
        {
            return Math.Round(percent, MidpointRounding.AwayFromZero);
        }
        // Example: 6.5% gives 70.2px, times 72/96 gives 52.65, which rounds to 53pt; 0.5% gives
        // 4.05, which rounds to 4 and is lifted to 8.
        var pixelSize = LegacySlideHeight * percent / 100d;
        return Math.Max(8, Math.Round(pixelSize * 72d / LegacyDpi, MidpointRounding.AwayFromZero));
    }

    /// <summary>
    /// Blank, malformed or mistyped JSON gives an all-unset look instead of throwing. A literal
    /// "null" deserializes to null, which FromSaved also maps to an empty look.
    /// </summary>
    public static WorshipSlideLook Parse(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return new WorshipSlideLook();
        }
        try
        {
            return FromSaved(JsonSerializer.Deserialize<Saved>(json));
        }
        catch (JsonException)
        {
            return new WorshipSlideLook();
        }
    }

    /// <summary>Settings saved beside one item. Missing keys inherit.</summary>
    public static WorshipSlideLook FromItem(string? itemJson) => new()
    {
        BackgroundKind = WorshipItemCapture.Get(itemJson, "backgroundKind").Trim(),
        Background = WorshipItemCapture.Get(itemJson, "background").Trim(),
        FontFamily = WorshipItemCapture.Get(itemJson, "fontFamily").Trim(),
        FontPoints = StoredPoints(
            WorshipItemCapture.Get(itemJson, "fontPoints"),
            WorshipItemCapture.Get(itemJson, "fontPercent")),
        FontColor = WorshipItemCapture.Get(itemJson, "fontColor").Trim(),
        Bold = Flag(WorshipItemCapture.Get(itemJson, "bold")),
        Outline = Flag(WorshipItemCapture.Get(itemJson, "outline")),
        Shadow = Flag(WorshipItemCapture.Get(itemJson, "shadow")),
        Mask = MaskValue(WorshipItemCapture.Get(itemJson, "mask")),
        OutlineColor = WorshipItemCapture.Get(itemJson, "outlineColor").Trim(),
        OutlineWidth = Percent(WorshipItemCapture.Get(itemJson, "outlineWidth")),
        LineSpacing = Percent(WorshipItemCapture.Get(itemJson, "lineSpacing")),
        Credit = CreditFrom(
            WorshipItemCapture.Get(itemJson, "creditFont"),
            WorshipItemCapture.Get(itemJson, "creditPoints"),
            WorshipItemCapture.Get(itemJson, "creditColor"),
            WorshipItemCapture.Get(itemJson, "creditBold"),
            WorshipItemCapture.Get(itemJson, "creditOutline"),
            WorshipItemCapture.Get(itemJson, "creditShadow"))
    };

    /// <summary>
    /// Goes through ToSaved, so unset flags are written as null and an unset mask and blank
    /// alignment are left out of the output.
    /// </summary>
    public string ToJson() => JsonSerializer.Serialize(ToSaved());

    /// <summary>Church defaults, then item overrides, with legacy guesses.</summary>
    public static WorshipSlideLook Resolve(
        WorshipSlideLook? item = null, WorshipSlideLook? fallback = null, bool scripture = false,
        bool lyricCards = false)
    {
        // A missing item or church look acts as all-unset, so calling Resolve() with no arguments
        // returns the pure defaults.
        var chosen = item ?? new WorshipSlideLook();
        var church = fallback ?? new WorshipSlideLook();
        // First prefers the trimmed item value and falls back to the church value; whitespace-only
        // counts as unset.
        var kind = First(chosen.BackgroundKind, church.BackgroundKind);
        var background = First(chosen.Background, church.Background);
        // A bare "#112233" background with no kind is taken as a solid color.
        if (kind.Length == 0 && background.StartsWith('#'))
        {
            kind = "color";
        }
        // Item points win when positive; if both looks are unset, the automatic size applies: 53pt
        // for lyrics, 45pt for scripture.
        var points = chosen.FontPoints > 0 ? chosen.FontPoints : church.FontPoints;
        if (points <= 0)
        {
            points = AutomaticPoints(scripture);
        }
        // Example: the item is unset and the church holds 4, so 4 is clamped to 3.0.
        var spacing = chosen.LineSpacing > 0 ? chosen.LineSpacing : church.LineSpacing;
        if (spacing <= 0)
        {
            spacing = 1.25;
        }
        spacing = Math.Clamp(spacing, 0.8, 3.0);
        // An unset width defaults to 2 and is capped at 12, so a church width of 20 resolves to
        // 12.
        var routeOutline = chosen.OutlineWidth > 0 ? chosen.OutlineWidth : church.OutlineWidth;
        if (routeOutline <= 0) routeOutline = 2;
        routeOutline = Math.Clamp(routeOutline, 0, 12);
        // Defaults: "Segoe UI Semibold", white text, black outline color, bold and outline off,
        // shadow on, and a mask of 40 for lyric cards or scripture, else 0. Alignment may stay
        // empty, which renders as center.
        return new WorshipSlideLook
        {
            BackgroundKind = kind,
            Background = background,
            FontFamily = First(chosen.FontFamily, First(church.FontFamily, "Segoe UI Semibold")),
            FontPoints = points,
            FontColor = NormalizeColor(First(chosen.FontColor, First(church.FontColor, "#FFFFFF"))),
            Bold = PickFlag(chosen.Bold, church.Bold, 0),
            Outline = PickFlag(chosen.Outline, church.Outline, 0),
            Shadow = PickFlag(chosen.Shadow, church.Shadow, 1),
            Mask = PickMask(chosen.Mask, church.Mask, lyricCards || scripture),
            OutlineColor = NormalizeColor(First(chosen.OutlineColor, First(church.OutlineColor, "#000000"))),
            OutlineWidth = routeOutline,
            LineSpacing = spacing,
            Align = NormalizeAlign(First(chosen.Align, church.Align)),
            Credit = chosen.Credit ?? church.Credit
        };
    }

    /// <summary>
    /// Replaces only the background pair; a null argument becomes empty, meaning inherit.
    /// </summary>
    public WorshipSlideLook WithBackground(string kind, string background) => Copy(
        kind ?? string.Empty, background ?? string.Empty, Bold, Outline, Shadow, Mask,
        OutlineColor, OutlineWidth, LineSpacing);

    /// <summary>Lyric alignment sits beside the block toggles, so it saves and
    /// resolves on its own track.</summary>
    public WorshipSlideLook WithAlign(string align)
    {
        // An unrecognized or blank value becomes an explicit "center", so the copy never falls
        // back to the existing alignment through Copy's null check.
        var normal = NormalizeAlign(align);
        return Copy(
            BackgroundKind, Background, Bold, Outline, Shadow, Mask, OutlineColor,
            OutlineWidth, LineSpacing, align: normal.Length == 0 ? "center" : normal);
    }

    /// <summary>Fills every style field this look leaves unset from the
    /// church look, keeping the background and alignment as they are.</summary>
    public WorshipSlideLook KeepingInheritedStyle(WorshipSlideLook? church)
    {
        // Only the three flags, mask, outline color, outline width and spacing are filled per
        // field. Font family, size, color and credit pass through Copy unchanged, and a field the
        // church also leaves unset stays unset.
        var fallback = church ?? new WorshipSlideLook();
        return Copy(
            BackgroundKind, Background,
            Bold < 0 ? fallback.Bold : Bold,
            Outline < 0 ? fallback.Outline : Outline,
            Shadow < 0 ? fallback.Shadow : Shadow,
            Mask < 0 ? fallback.Mask : Mask,
            string.IsNullOrWhiteSpace(OutlineColor) ? fallback.OutlineColor : OutlineColor,
            OutlineWidth > 0 ? OutlineWidth : fallback.OutlineWidth,
            LineSpacing > 0 ? LineSpacing : fallback.LineSpacing);
    }

    /// <summary>Sets shadow and mask together, keeping every other field.</summary>
    public WorshipSlideLook WithShadowAndMask(int shadow, int mask)
    {
        // Any positive value switches the shadow on, and anything else, including -1, switches it
        // off explicitly.
        var shadowFlag = shadow > 0 ? 1 : 0;
        // Clamped to 0–100; a negative value becomes 0 (no overlay), not -1, so this method cannot
        // restore inheritance.
        var maskValue = mask < 0 ? 0 : mask > 100 ? 100 : mask;
        return Copy(
            BackgroundKind, Background, Bold, Outline, shadowFlag, maskValue,
            OutlineColor, OutlineWidth, LineSpacing);
    }

    /// <summary>The route editor saves the whole block together; a negative
    /// flag, a blank color, or a width or spacing of zero or less keeps the
    /// current value.</summary>
    public WorshipSlideLook WithStyle(
        int bold, int outline, int shadow, string outlineColor,
        double outlineWidth, double lineSpacing) => Copy(
            BackgroundKind, Background,
            bold < 0 ? Bold : bold,
            outline < 0 ? Outline : outline,
            shadow < 0 ? Shadow : shadow,
            Mask,
            string.IsNullOrWhiteSpace(outlineColor) ? OutlineColor : outlineColor,
            outlineWidth > 0 ? outlineWidth : OutlineWidth,
            lineSpacing > 0 ? lineSpacing : LineSpacing);

    /// <summary>CSS for the lyric weight, line height, outline color and
    /// shadow. The stroke width is written as zero here.</summary>
    public string LyricCss()
    {
        // Only an explicit 1 draws an outline; -1 behaves as off, matching Resolve's default.
        var outlined = Outline > 0;
        // Repeats Resolve's default and clamp so an unresolved look still renders a sensible line
        // height.
        var spacing = LineSpacing > 0 ? LineSpacing : 1.25;
        if (spacing < 0.8)
        {
            spacing = 0.8;
        }
        if (spacing > 3.0)
        {
            spacing = 3.0;
        }
        // A blank color falls back to black, and an unparsable one becomes white through
        // NormalizeColor.
        var color = NormalizeColor(string.IsNullOrWhiteSpace(OutlineColor) ? "#000000" : OutlineColor);
        // Both branches use a zero stroke width; only the color changes, and it is transparent
        // when the outline is off.
        var stroke = outlined ? $"0px {color}" : "0 transparent";
        // Example with bold on, spacing 1.25, shadow on and outline off:
        // "font-weight:700;line-height:1.25;paint-order:stroke fill;-webkit-text-stroke:0
        // transparent;text-shadow:2px 2px 0 rgba(0,0,0,0.7451)". The paint-order setting draws the
        // stroke beneath the fill.
        return
            $"font-weight:{LyricWeightCss()};" +
            $"line-height:{spacing.ToString("0.##", CultureInfo.InvariantCulture)};" +
            "paint-order:stroke fill;" +
            $"-webkit-text-stroke:{stroke};" +
            $"text-shadow:{LyricShadowCss()}";
    }

    /// <summary>The outline is stored in design-height pixels, while the
    /// surface that draws it measures its own height. A surface shorter than
    /// the design height scales the width down with it. A value the scale
    /// cannot read falls back to a 2px width.</summary>
    public static double OutlinePixels(double storedWidth, double surfaceHeight)
    {
        // A zero, negative, NaN or infinite stored width falls back to 2px.
        var width = storedWidth > 0 && !double.IsNaN(storedWidth) && !double.IsInfinity(storedWidth)
            ? storedWidth : 2.0;
        // Surfaces at or above 1080 lines, and a non-positive height, leave the width unscaled, so
        // it is never enlarged. Example: 3px on 540 lines gives 1.5px; on 270 lines it gives 0.75,
        // which is lifted to 1.
        if (surfaceHeight > 0 && surfaceHeight < LegacySlideHeight)
        {
            // Never below one pixel.
            width = Math.Max(1.0, width * surfaceHeight / LegacySlideHeight);
        }
        return width;
    }

    /// <summary>The drop-shadow alpha in 0-255 terms shared by every surface.
    /// An outlined lyric gets a slightly lighter shadow.</summary>
    public static int ShadowInkAlpha(bool withOutline) => withOutline ? 170 : 190;

    /// <summary>The lyric shadow is a paint-only black drop; it is "none" only
    /// when the shadow is switched off.</summary>
    public string LyricShadowCss()
    {
        // Only an explicit 0 removes the shadow; an unset -1 still draws one, matching Resolve's
        // default of 1.
        if (Shadow == 0) return "none";
        // 190/255 formats as "0.7451", and with an outline 170/255 formats as "0.6667".
        var ink = (ShadowInkAlpha(Outline > 0) / 255d).ToString("0.####", CultureInfo.InvariantCulture);
        return $"{ShadowOffset}px {ShadowOffset}px 0 rgba(0,0,0,{ink})";
    }

    /// <summary>
    /// Only an explicit 1 is bold; -1 renders at normal weight, as does 0.
    /// </summary>
    public string LyricWeightCss() => Bold > 0 ? "700" : "400";

    /// <summary>
    /// Uses the same rule as LyricWeightCss so GDI+ drawing and CSS agree on weight.
    /// </summary>
    public FontStyle LyricFontStyle() => Bold > 0 ? FontStyle.Bold : FontStyle.Regular;

    /// <summary>
    /// Maps CSS-style names to GDI+ alignment; empty or unknown values center the text.
    /// </summary>
    public StringAlignment WordAlign()
    {
        var name = NormalizeAlign(Align);
        if (name.Equals("left", StringComparison.Ordinal)) return StringAlignment.Near;
        if (name.Equals("right", StringComparison.Ordinal)) return StringAlignment.Far;
        return StringAlignment.Center;
    }

    /// <summary>
    /// Normalizes the name and defaults to "center", so the CSS always has a valid text-align
    /// value.
    /// </summary>
    public string WordAlignCss()
    {
        var name = NormalizeAlign(Align);
        return name.Length == 0 ? "center" : name;
    }

    /// <summary>
    /// Returns an empty string when unset or 0, meaning no overlay. Example: 40 gives
    /// "rgba(0,0,0,0.40)", and values above 100 are capped at full black.
    /// </summary>
    public string MaskColorCss()
    {
        if (Mask <= 0)
        {
            return string.Empty;
        }
        var percent = Mask > 100 ? 100 : Mask;
        var alpha = (percent / 100d).ToString("0.00", CultureInfo.InvariantCulture);
        return $"rgba(0,0,0,{alpha})";
    }

    /// <summary>Stable signature of the page style plus alignment.</summary>
    public string StyleKey() => PageStyleKey() + "|" + WordAlignCss();

    /// <summary>Every field the paginator reads, minus alignment, which the
    /// card layout recentres live.</summary>
    public string PageStyleKey() =>
        Bold.ToString(CultureInfo.InvariantCulture) + "|" +
        Outline.ToString(CultureInfo.InvariantCulture) + "|" +
        Shadow.ToString(CultureInfo.InvariantCulture) + "|" +
        Mask.ToString(CultureInfo.InvariantCulture) + "|" +
        (OutlineColor ?? string.Empty) + "|" +
        OutlineWidth.ToString("0.##", CultureInfo.InvariantCulture) + "|" +
        LineSpacing.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// Writes the same keys FromItem reads. Through Put, a blank value deletes its key, so an
    /// absent key means inherit; alignment is not touched here.
    /// </summary>
    public void WriteItem(Dictionary<string, string> map)
    {
        Put(map, "backgroundKind", BackgroundKind);
        Put(map, "background", Background);
        Put(map, "fontFamily", FontFamily);
        // Formatted with at most two decimals in the invariant culture (52.654 is written as
        // "52.65"); an unset size removes the key.
        Put(map, "fontPoints", FontPoints > 0
            ? FontPoints.ToString("0.##", CultureInfo.InvariantCulture)
            : string.Empty);
        // Older percent rows stay readable, while rewritten rows use points.
        map.Remove("fontPercent");
        Put(map, "fontColor", FontColor);
        Put(map, "bold", FlagText(Bold));
        Put(map, "outline", FlagText(Outline));
        Put(map, "shadow", FlagText(Shadow));
        // An unset mask removes the key; any other value is clamped to 0–100 before writing.
        Put(map, "mask", Mask >= 0 ? ClampMask(Mask).ToString(CultureInfo.InvariantCulture) : string.Empty);
        Put(map, "outlineColor", OutlineColor);
        Put(map, "outlineWidth", OutlineWidth > 0
            ? OutlineWidth.ToString("0.##", CultureInfo.InvariantCulture)
            : string.Empty);
        Put(map, "lineSpacing", LineSpacing > 0
            ? LineSpacing.ToString("0.##", CultureInfo.InvariantCulture)
            : string.Empty);
        // Clears every credit key when there is no credit override, so stale credit settings do
        // not linger in the map.
        WriteCredit(map, Credit);
    }

    /// <summary>
    /// Every With… method builds its result here. Font family, points, color and credit always come
    /// from this instance, null strings become empty, and a null align keeps the current one.
    /// </summary>
    private WorshipSlideLook Copy(
        string kind, string background, int bold, int outline, int shadow, int mask,
        string outlineColor, double outlineWidth, double lineSpacing, string? align = null) => new()
        {
            BackgroundKind = kind ?? string.Empty,
            Background = background ?? string.Empty,
            FontFamily = FontFamily,
            FontPoints = FontPoints,
            FontColor = FontColor,
            Bold = bold,
            Outline = outline,
            Shadow = shadow,
            Mask = mask,
            OutlineColor = outlineColor ?? string.Empty,
            OutlineWidth = outlineWidth,
            LineSpacing = lineSpacing,
            Align = align ?? Align,
            Credit = Credit
        };

    /// <summary>
    /// Whitespace-only counts as blank and removes the key; other values are stored trimmed.
    /// </summary>
    private static void Put(Dictionary<string, string> map, string key, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            map.Remove(key);
            return;
        }
        map[key] = value.Trim();
    }

    /// <summary>
    /// Values other than 0 or 1 in a flag become null. An unset mask and a blank alignment become
    /// null and are omitted by the JsonIgnore attributes on Saved, and a null credit writes empty,
    /// 0 or null fields.
    /// </summary>
    private Saved ToSaved() => new()
    {
        BackgroundKind = BackgroundKind ?? string.Empty,
        Background = Background ?? string.Empty,
        FontFamily = FontFamily ?? string.Empty,
        FontPoints = FontPoints,
        FontColor = FontColor ?? string.Empty,
        Bold = Bold is 0 or 1 ? Bold : null,
        Outline = Outline is 0 or 1 ? Outline : null,
        Shadow = Shadow is 0 or 1 ? Shadow : null,
        Mask = Mask < 0 ? null : ClampMask(Mask),
        OutlineColor = OutlineColor ?? string.Empty,
        OutlineWidth = OutlineWidth,
        LineSpacing = LineSpacing,
        Align = string.IsNullOrWhiteSpace(Align) ? null : NormalizeAlign(Align),
        CreditFont = Credit?.FontFamily ?? string.Empty,
        CreditPoints = Credit?.Points ?? 0,
        CreditColor = Credit?.Color ?? string.Empty,
        CreditBold = Credit?.Bold is 0 or 1 ? Credit.Bold : null,
        CreditOutline = Credit?.Outline is 0 or 1 ? Credit.Outline : null,
        CreditShadow = Credit?.Shadow is 0 or 1 ? Credit.Shadow : null
    };

    /// <summary>
    /// Zero FontPoints falls back to the legacy FontPercent. Negative widths and spacings become 0
    /// (inherit). Credit flags go through FlagText and back through Flag in CreditFrom, so only 0
    /// or 1 survive.
    /// </summary>
    private static WorshipSlideLook FromSaved(Saved? saved)
    {
        if (saved == null)
        {
            return new WorshipSlideLook();
        }
        return new WorshipSlideLook
        {
            BackgroundKind = (saved.BackgroundKind ?? string.Empty).Trim(),
            Background = (saved.Background ?? string.Empty).Trim(),
            FontFamily = (saved.FontFamily ?? string.Empty).Trim(),
            FontPoints = saved.FontPoints > 0 ? saved.FontPoints : PointsFromPercent(saved.FontPercent),
            FontColor = (saved.FontColor ?? string.Empty).Trim(),
            Bold = SavedFlag(saved.Bold),
            Outline = SavedFlag(saved.Outline),
            Shadow = SavedFlag(saved.Shadow),
            Mask = saved.Mask is > -1 and int mask ? ClampMask(mask) : -1,
            OutlineColor = (saved.OutlineColor ?? string.Empty).Trim(),
            OutlineWidth = saved.OutlineWidth > 0 ? saved.OutlineWidth : 0,
            LineSpacing = saved.LineSpacing > 0 ? saved.LineSpacing : 0,
            Align = NormalizeAlign(saved.Align),
            Credit = CreditFrom(
                saved.CreditFont,
                saved.CreditPoints.ToString(CultureInfo.InvariantCulture),
                saved.CreditColor,
                FlagText(SavedFlag(saved.CreditBold)),
                FlagText(SavedFlag(saved.CreditOutline)),
                FlagText(SavedFlag(saved.CreditShadow)))
        };
    }

    /// <summary>
    /// The points key wins; otherwise a legacy percent is converted. Example: no fontPoints and a
    /// fontPercent of "6.5" gives 53pt.
    /// </summary>
    private static double StoredPoints(string pointsRaw, string percentRaw)
    {
        var points = Percent(pointsRaw);
        return points > 0 ? points : PointsFromPercent(Percent(percentRaw));
    }

    /// <summary>
    /// A null or out-of-range saved flag reads back as -1, meaning inherit.
    /// </summary>
    private static int SavedFlag(int? value) => value is 0 or 1 ? value.Value : -1;

    /// <summary>
    /// Accepts "1", "0", "true" or "false" in any case, after trimming; anything else, such as
    /// "yes", is -1 (unset).
    /// </summary>
    private static int Flag(string raw)
    {
        var value = (raw ?? string.Empty).Trim();
        if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
        if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
        return -1;
    }

    /// <summary>
    /// Resolve passes lyricCards || scripture as the last argument, so scripture also gets the 40%
    /// default.
    /// </summary>
    private static int PickMask(int chosen, int church, bool lyricCards)
    {
        if (chosen >= 0) return ClampMask(chosen);
        if (church >= 0) return ClampMask(church);
        return lyricCards ? DefaultLyricMask : 0;
    }

    /// <summary>
    /// Keeps a mask inside 0–100: -5 becomes 0 and 150 becomes 100.
    /// </summary>
    private static int ClampMask(int value)
    {
        if (value < 0)
        {
            return 0;
        }
        if (value > 100)
        {
            return 100;
        }
        return value;
    }

    /// <summary>
    /// Blank, non-integer or negative text reads as -1 (inherit) rather than 0; "150" is clamped to
    /// 100.
    /// </summary>
    private static int MaskValue(string raw)
    {
        var value = (raw ?? string.Empty).Trim();
        if (value.Length == 0 ||
            !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ||
            parsed < 0)
        {
            return -1;
        }
        return ClampMask(parsed);
    }

    /// <summary>
    /// The item flag wins if it is 0 or 1, then the church flag, then the given default.
    /// </summary>
    private static int PickFlag(int chosen, int church, int fallback)
    {
        if (chosen is 0 or 1) return chosen;
        if (church is 0 or 1) return church;
        return fallback;
    }

    /// <summary>
    /// Unset flags become an empty string, which Put turns into a removed key.
    /// </summary>
    private static string FlagText(int value) =>
        value is 0 or 1 ? value.ToString(CultureInfo.InvariantCulture) : string.Empty;

    /// <summary>
    /// Points reuse the positive-number parser, so text that is not a positive number leaves the
    /// size at 0. The style is returned only when HasOverride is true for it, and null otherwise.
    /// </summary>
    private static SongCreditStyle? CreditFrom(
        string? font, string? points, string? color, string? bold, string? outline, string? shadow)
    {
        var style = new SongCreditStyle
        {
            FontFamily = (font ?? string.Empty).Trim(),
            Points = Percent(points ?? string.Empty),
            Color = (color ?? string.Empty).Trim(),
            Bold = Flag(bold),
            Outline = Flag(outline),
            Shadow = Flag(shadow)
        };
        return style.HasOverride() ? style : null;
    }

    /// <summary>
    /// Each key is written or removed independently through Put, so a credit that sets only a color
    /// leaves the other credit keys absent.
    /// </summary>
    private static void WriteCredit(Dictionary<string, string> map, SongCreditStyle? credit)
    {
        if (credit == null || !credit.HasOverride())
        {
            Put(map, "creditFont", string.Empty);
            Put(map, "creditPoints", string.Empty);
            Put(map, "creditColor", string.Empty);
            Put(map, "creditBold", string.Empty);
            Put(map, "creditOutline", string.Empty);
            Put(map, "creditShadow", string.Empty);
            return;
        }
        Put(map, "creditFont", credit.FontFamily);
        Put(map, "creditPoints", credit.Points > 0
            ? credit.Points.ToString("0.##", CultureInfo.InvariantCulture)
            : string.Empty);
        Put(map, "creditColor", credit.Color);
        Put(map, "creditBold", FlagText(credit.Bold));
        Put(map, "creditOutline", FlagText(credit.Outline));
        Put(map, "creditShadow", FlagText(credit.Shadow));
    }

    /// <summary>
    /// Parses any positive invariant-culture number, not only percentages: points, widths and
    /// spacings use it too. Unparsable, zero or negative text yields 0.
    /// </summary>
    private static double Percent(string raw) =>
        double.TryParse((raw ?? string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            && value > 0 ? value : 0;

    /// <summary>
    /// Case-insensitive and trimmed, so "Left " becomes "left"; any other word becomes empty.
    /// </summary>
    private static string NormalizeAlign(string? raw)
    {
        var value = (raw ?? string.Empty).Trim();
        if (value.Equals("left", StringComparison.OrdinalIgnoreCase)) return "left";
        if (value.Equals("right", StringComparison.OrdinalIgnoreCase)) return "right";
        if (value.Equals("center", StringComparison.OrdinalIgnoreCase)) return "center";
        return string.Empty;
    }

    /// <summary>
    /// A null or whitespace-only preferred value falls through to the trimmed fallback.
    /// </summary>
    private static string First(string? preferred, string? fallback)
    {
        var first = (preferred ?? string.Empty).Trim();
        return first.Length > 0 ? first : (fallback ?? string.Empty).Trim();
    }

    /// <summary>#RRGGBB. Accepts the short #RGB form and tolerates a missing
    /// hash; anything else becomes white.</summary>
    public static string NormalizeColor(string raw)
    {
        // Blank input becomes white, as does any value that fails the later checks.
        var value = (raw ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            return "#FFFFFF";
        }
        // A missing hash is added first, so "fff" becomes "#fff" and is then expanded to
        // "#ffffff".
        if (!value.StartsWith('#'))
        {
            value = "#" + value;
        }
        // #RGB is expanded so every reader sees the same six-digit form.
        if (value.Length == 4)
        {
            value = "#" + value[1] + value[1] + value[2] + value[2] + value[3] + value[3];
        }
        // Only exactly six hex digits pass, so "#12345G" or "#1234" becomes white.
        if (value.Length != 7 || !int.TryParse(
            value.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
        {
            return "#FFFFFF";
        }
        // Returned in upper case so equal colors compare equal as strings.
        return value.ToUpperInvariant();
    }

    /// <summary>
    /// NormalizeColor guarantees six hex digits, so this Parse cannot fail. Example: "#FF8000"
    /// gives R 255, G 128, B 0, fully opaque.
    /// </summary>
    public static Color ToColor(string raw)
    {
        var value = NormalizeColor(raw);
        var rgb = int.Parse(value.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
    }

    /// <summary>Black or white, whichever pairs better with a face color.</summary>
    public static Color InkFor(Color face)
    {
        // Rec. 601 luma. A middling color should not guess black merely because
        // it is not literally white.
        var luma = (0.299 * face.R) + (0.587 * face.G) + (0.114 * face.B);
        // White (luma 255) and yellow (about 226) get black ink; pure red (about 76) gets white
        // ink.
        return luma >= 150 ? Color.Black : Color.White;
    }

    /// <summary>Points resolved to pixels on a drawing surface scaled from a
    /// 1080-line slide; an unset size uses the automatic lyric size.</summary>
    public static float PixelsForPoints(double points, float slideHeight, float dpi)
    {
        // An unset or unreadable size falls back to the automatic lyric size, 53pt.
        var pts = points > 0 && !double.IsNaN(points) && !double.IsInfinity(points)
            ? points
            : AutomaticPoints(false);
        // A height of 1 or less is treated as the reference slide height, with a scale of 1.
        var scale = slideHeight > 1 ? slideHeight / LegacySlideHeight : 1;
        // Example: 53pt on a 720-line surface is 53 × 96/72 = 70.67px, times 0.667, about 47.1px.
        // The 8 × scale floor keeps very small sizes readable.
        var em = (float)Math.Max(8 * scale, pts * LegacyDpi / 72d * scale);
        // The result is never below one pixel.
        return em < 1 ? 1 : em;
    }

    /// <summary>The shrink-to-fit floor: 18px at 1080 lines, scaled to the
    /// slide. A surface under 140 lines tall uses an 8px floor instead, and
    /// the result is never below 4px.</summary>
    public static float MinimumPixels(float slideHeight)
    {
        // Uses the same scale rule as PixelsForPoints, so a height of 1 or less gives an 18px
        // floor.
        var scale = slideHeight > 1 ? slideHeight / LegacySlideHeight : 1;
        // Example: 1080 lines give 18px and 540 give 9px. A 120-line surface uses the 8px base, 8
        // × 0.111 ≈ 0.89, which is lifted to 4.
        var floor = slideHeight > 1 && slideHeight < 140 ? (double)8 : 18;
        var px = (float)(floor * scale);
        return px < 4 ? 4 : px;
    }

    /// <summary>
    /// JSON shape written by ToJson and read by Parse, with property names as declared. Nullable
    /// flags let an absent value read back as -1 through SavedFlag, and FontPercent is read only as
    /// a legacy fallback when FontPoints is 0.
    /// </summary>
    private sealed class Saved
    {
        public string BackgroundKind { get; set; } = string.Empty;
        public string Background { get; set; } = string.Empty;
        public string FontFamily { get; set; } = string.Empty;
        public double FontPoints { get; set; }
        public double FontPercent { get; set; }
        public string FontColor { get; set; } = string.Empty;
        public int? Bold { get; set; }
        public int? Outline { get; set; }
        public int? Shadow { get; set; }
        // Written only when set; an absent value means automatic.
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public int? Mask { get; set; }
        public string OutlineColor { get; set; } = string.Empty;
        public double OutlineWidth { get; set; }
        public double LineSpacing { get; set; }
        /// <summary>
        /// Omitted when null, so a blank alignment leaves no key in the JSON.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public string? Align { get; set; }
        public string CreditFont { get; set; } = string.Empty;
        public double CreditPoints { get; set; }
        public string CreditColor { get; set; } = string.Empty;
        public int? CreditBold { get; set; }
        public int? CreditOutline { get; set; }
        public int? CreditShadow { get; set; }
    }
}
