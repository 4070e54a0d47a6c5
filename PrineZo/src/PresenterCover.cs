using System.Drawing;

namespace PrineZo;

// Whether a cover is in use and how strong it is, in one place. Saved values
// outside 0..255 are held to that range.
public static class PresenterCover
{
    public static int Strength(int alpha)
    {
        // Out of range values clamp: -10 gives 0 and 300 gives 255.
        return Math.Clamp(alpha, 0, 255);
    }

    // Clear when there is no cover, Solid at full strength, otherwise Partial.
    public static PresenterCoverKind Kind(int alpha)
    {
        int strength = Strength(alpha);
        if (strength <= 0)
        {
            return PresenterCoverKind.Clear;
        }
        return strength >= 255 ? PresenterCoverKind.Solid : PresenterCoverKind.Partial;
    }

    // The cover laid over what is there, as one opaque colour. 0 is the colour
    // unchanged, 255 the cover itself.
    public static Color Blend(Color under, Color cover, int strength)
    {
        int s = Strength(strength);
        if (s <= 0)
        {
            // The result is always opaque, even when the colour underneath had alpha.
            return Color.FromArgb(255, under);
        }
        if (s >= 255)
        {
            return Color.FromArgb(255, cover);
        }
        int keep = 255 - s;
        // A weighted average with integer division: cover 255 over 0 at 128 gives 128.
        int r = (cover.R * s + under.R * keep) / 255;
        int g = (cover.G * s + under.G * keep) / 255;
        int b = (cover.B * s + under.B * keep) / 255;
        return Color.FromArgb(255, r, g, b);
    }
}
