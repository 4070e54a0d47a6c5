/*
 * Two fixed RGB colors, a green and a blue, shared as read-only values.
 */
namespace PrineZo;

using System.Drawing;

public static class MediaCapsuleColors {
    public static readonly Color SaveGreen = Color.FromArgb(21, 128, 61);
    public static readonly Color ViewBlue = Color.FromArgb(29, 78, 216);
}
