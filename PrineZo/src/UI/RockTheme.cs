/*
 * Holds the shared colors and two size constants used by the Rock controls; every member is a
 * static readonly Color or a const, so the values are fixed for the whole run.
 */
using System.Drawing;

namespace PrineZo.UI;

/// <summary>
/// Shared palette: blue title bar, light-blue canvas, near-white cards, blue controls.
/// </summary>
public static class RockTheme
{
    /// <summary>
    /// Fallback background for the tab control, tab strip and toggle, and the idle tab header fill.
    /// </summary>
    public static readonly Color Page = Color.FromArgb(233, 239, 248);
    /// <summary>
    /// Dark color used for tab-strip borders and the strip's baseline.
    /// </summary>
    public static readonly Color Header = Color.FromArgb(15, 37, 71);
    public static readonly Color HeaderText = Color.White;

    /// <summary>
    /// Fill for tab pages, the tab panel and the selected tab header.
    /// </summary>
    public static readonly Color Card = Color.FromArgb(243, 247, 254);
    public static readonly Color CardHover = Color.White;
    public static readonly Color CardPressed = Color.FromArgb(228, 236, 247);
    /// <summary>
    /// Panel and tab header border color.
    /// </summary>
    public static readonly Color CardBorder = Color.FromArgb(226, 232, 240);
    public static readonly Color Label = Color.FromArgb(15, 23, 42);
    /// <summary>
    /// Doubles as the track fill of a disabled switch and the color of disabled text.
    /// </summary>
    public static readonly Color LabelDisabled = Color.FromArgb(148, 163, 184);
    /// <summary>Secondary text such as field captions (#64748b).</summary>
    public static readonly Color LabelMuted = Color.FromArgb(100, 116, 139);

    /// <summary>Icon accent (#1e40af).</summary>
    public static readonly Color Icon = Color.FromArgb(30, 64, 175);
    public static readonly Color IconTile = Color.White;

    /// <summary>Pale red fill for destructive actions.</summary>
    public static readonly Color DangerFill = Color.FromArgb(254, 242, 242);
    public static readonly Color DangerHover = Color.FromArgb(253, 232, 232);
    public static readonly Color DangerPressed = Color.FromArgb(251, 213, 213);
    /// <summary>Red text for destructive actions.</summary>
    public static readonly Color Danger = Color.FromArgb(220, 38, 38);

    /// <summary>Default title-bar nav pill.</summary>
    public static readonly Color Pill = Color.FromArgb(29, 58, 102);
    public static readonly Color PillHover = Color.FromArgb(39, 72, 117);
    public static readonly Color PillPressed = Color.FromArgb(22, 44, 78);
    public static readonly Color PillIcon = Color.FromArgb(147, 197, 253);

    /// <summary>Pale blue title-bar pill.</summary>
    public static readonly Color LightPill = Color.FromArgb(191, 219, 254);
    public static readonly Color LightPillHover = Color.FromArgb(219, 234, 254);
    public static readonly Color LightPillPressed = Color.FromArgb(147, 197, 253);
    /// <summary>Border on title-bar pale pills.</summary>
    public static readonly Color LightPillBorder = Color.FromArgb(147, 197, 253);

    /// <summary>
    /// Selected-tab underline, the checked switch track and the toggle focus ring.
    /// </summary>
    public static readonly Color Primary = Color.FromArgb(59, 130, 246);
    public static readonly Color PrimaryHover = Color.FromArgb(96, 165, 250);
    public static readonly Color PrimaryPressed = Color.FromArgb(37, 99, 235);
    public const int CardRadius = 12;
    public const int IconTileSize = 64;
}
