using System;
using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    /// <summary>
    /// How the usage notice is set to slides: the line under a lyric card that names the song.
    /// </summary>
    /// <remarks>
    /// A song keeps its own and a church keeps a default; a blank on a song falls through to
    /// the church.
    /// </remarks>
    public sealed class SongCreditStyle
    {
        /// <summary>The licence line shown in the notice.</summary>
        public string License { get; init; } = string.Empty;

        /// <summary>Blank means the built-in font.</summary>
        public string FontFamily { get; init; } = string.Empty;

        /// <summary>Blank or zero means the built-in size.</summary>
        public double Points { get; init; }

        /// <summary>Blank means the built-in colour.</summary>
        public string Color { get; init; } = string.Empty;

        /// <summary>-1 means not set; 0 or 1 is a chosen value.</summary>
        public int Bold { get; init; } = -1;

        /// <summary>-1 means not set; 0 or 1 is a chosen value.</summary>
        public int Outline { get; init; } = -1;

        /// <summary>-1 means not set; 0 or 1 is a chosen value.</summary>
        public int Shadow { get; init; } = -1;

        /// <summary>
        /// The notice in use, with every value filled in.
        /// </summary>
        /// <remarks>
        /// The size is capped at 300 points, and a chosen colour is normalised the same way every
        /// other colour in the app is.
        /// </remarks>
        public static SongCreditStyle Resolve(SongCreditStyle? style)
        {
            // A null style resolves to every built-in value.
            SongCreditStyle source = style ?? new SongCreditStyle();
            // Zero or negative sizes use 18 points; sizes above 300 are cut to 300, so 450 becomes
            // 300.
            double points = source.Points > 0 ? source.Points : 18;
            if (points > 300)
                points = 300;

            string color = string.IsNullOrWhiteSpace(source.Color)
                ? "#F4F4F4"
                : WorshipSlideLook.NormalizeColor(source.Color);

            // Values other than 0 or 1, including the unset -1, fall back to the built-in: off for
            // bold and outline, on for shadow.
            return new SongCreditStyle
            {
                License = (source.License ?? string.Empty).Trim(),
                FontFamily = string.IsNullOrWhiteSpace(source.FontFamily) ? "Segoe UI" : source.FontFamily.Trim(),
                Points = points,
                Color = color,
                Bold = source.Bold is 0 or 1 ? source.Bold : 0,
                Outline = source.Outline is 0 or 1 ? source.Outline : 0,
                Shadow = source.Shadow is 0 or 1 ? source.Shadow : 1,
            };
        }

        /// <summary>
        /// Overlays a song's notice on the church's, field by field. A value the song left blank
        /// falls through to the church's.
        /// </summary>
        public static SongCreditStyle Merge(SongCreditStyle? song, SongCreditStyle? church)
        {
            SongCreditStyle chosen = song ?? new SongCreditStyle();
            SongCreditStyle parent = church ?? new SongCreditStyle();
            // Points fall through when the song's is zero or less; Resolve then fills in anything
            // the church also left blank.
            return Resolve(new SongCreditStyle
            {
                License = First(chosen.License, parent.License),
                FontFamily = First(chosen.FontFamily, parent.FontFamily),
                Points = chosen.Points > 0 ? chosen.Points : parent.Points,
                Color = First(chosen.Color, parent.Color),
                Bold = Pick(chosen.Bold, parent.Bold, 0),
                Outline = Pick(chosen.Outline, parent.Outline, 0),
                Shadow = Pick(chosen.Shadow, parent.Shadow, 1),
            });
        }

        private static string First(string chosen, string parent)
        {
            if (!string.IsNullOrWhiteSpace(chosen))
                return chosen.Trim();
            return (parent ?? string.Empty).Trim();
        }

        /// <summary>
        /// The song's 0 or 1 wins, then the church's, so a song can switch a flag off that the
        /// church switched on.
        /// </summary>
        private static int Pick(int chosen, int parent, int builtIn)
        {
            if (chosen is 0 or 1)
                return chosen;
            if (parent is 0 or 1)
                return parent;
            return builtIn;
        }

        /// <summary>True when any of the notice has been set rather than left to the default.</summary>
        public bool HasOverride() =>
            !string.IsNullOrWhiteSpace(FontFamily) || Points > 0 || !string.IsNullOrWhiteSpace(Color)
            || Bold is 0 or 1 || Outline is 0 or 1 || Shadow is 0 or 1;
    }
}
