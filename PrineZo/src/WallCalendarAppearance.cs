using System.Runtime.CompilerServices;
using SD = System.Drawing;

namespace PrineZo;

/// <summary>
/// The user-set look of the weekly wall-calendar display: the picture, the font, the theme, the tint and
/// the timing, all saved per user.
/// </summary>
/// <remarks>
/// A value type, so two settings bundles of equal content compare equal.
/// </remarks>
public readonly record struct WallCalendarAppearance(
    string WallpaperPath,
    string WallpaperFit,
    string FontName,
    int FontSize,
    bool FontBold,
    bool FontItalic,
    string Theme,
    int OverlayOpacity,
    bool WeekView,
    int IdleMinutes,
    int RefreshMinutes,
    string DisplayId)
{
    /// <summary>The wall-calendar settings of the current user profile, trimmed of stray whitespace.</summary>
    public static WallCalendarAppearance FromUserConfig()
    {
        // FromStored does the trimming and normalizing, so both entry points give the same values
        // for the same settings.
        var s = Properties.Settings.Default;
        return FromStored(
            s.WallCalendarWallpaperPath,
            s.WallCalendarWallpaperFit,
            s.WallCalendarFontName,
            s.WallCalendarFontSize,
            s.WallCalendarFontBold,
            s.WallCalendarFontItalic,
            s.WallCalendarTheme,
            s.WallCalendarOverlayOpacity,
            s.WallCalendarWeekView,
            s.WallCalendarIdleMinutes,
            s.WallCalendarRefreshMinutes,
            s.WallCalendarDisplayId);
    }

    /// <summary>The same, from raw values, so a unit test can build one without a running profile.</summary>
    public static WallCalendarAppearance FromStored(
        string? wallpaperPath,
        string? wallpaperFit,
        string? fontName,
        int fontSize,
        bool fontBold,
        bool fontItalic,
        string? theme,
        int overlayOpacity,
        bool weekView,
        int idleMinutes,
        int refreshMinutes,
        string? displayId) =>
        new(
            WallpaperPath: wallpaperPath?.Trim() ?? string.Empty,
            WallpaperFit: WallCalendarWallpaper.NormalizeFit(wallpaperFit),
            FontName: fontName?.Trim() ?? string.Empty,
            FontSize: fontSize,
            FontBold: fontBold,
            FontItalic: fontItalic,
            Theme: theme?.Trim() ?? string.Empty,
            OverlayOpacity: WallCalendarTheme.NormalizeOverlay(overlayOpacity),
            WeekView: weekView,
            IdleMinutes: idleMinutes,
            RefreshMinutes: refreshMinutes,
            DisplayId: displayId?.Trim() ?? string.Empty);
}
