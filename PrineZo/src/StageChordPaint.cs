using System;

namespace PrineZo
{
    /// <summary>
    /// Shared projector type for every stage layout, designed against the classic 1920x1080 stage.
    /// </summary>
    public static class StageChordPaint
    {
        /// <summary>The classic stage projector chord size as a font size in points.</summary>
        public const int Points = 32;

        /// <summary>The stage composition the type was designed against.</summary>
        public const int ReferenceWidth = 1920;
        public const int ReferenceHeight = 1080;

        /// <summary>The classic lyric well.</summary>
        public const int WellWidth = 1800;
        public const int WellHeight = 480;

        /// <summary>
        /// The saved point size for the current or next chord line on this stage layout.
        /// </summary>
        public static int PointsFor(StageLayoutProfile profile, bool current)
        {
            // A null profile reads the classic layout's sizes; otherwise a copy is read so the
            // caller's profile is never touched.
            StageLayoutProfile layout = profile == null ? StageLayoutProfile.Classic() : profile.Copy();
            return current ? layout.CurrentChordSizePt : layout.NextChordSizePt;
        }

        /// <summary>
        /// Converts a saved point size to projector pixels for the given surface. Unset sizes fall
        /// back to <see cref="Points"/>; every size is kept between 12 and 160.
        /// </summary>
        public static float Pixels(int points, int width, int height)
        {
            // Zero or negative means unset and falls back to 32 points; 200 becomes 160 and 8
            // becomes 12 before scaling to the surface.
            int value = points <= 0 ? Points : points;
            value = Math.Clamp(value, 12, 160);
            return StageBandFit.DrawPixels(value, width, height);
        }
    }
}
