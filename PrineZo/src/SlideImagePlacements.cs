/*
 * Names the six image placements on a slide and maps each to the opening sentence and default
 * aspect ratio of an editor prompt. IsKnown checks a value against the list, while OpeningSentence
 * and DefaultAspect fall back to the background wording and 16:9 for anything they do not match.
 */
namespace PrineZo
{
    /// <summary>The placements an image can be slotted into on a slide.</summary>
    public static class SlideImagePlacements
    {
        public const string Background = "background";
        public const string Standalone = "standalone";
        public const string TextLeft = "text-left";
        public const string TextRight = "text-right";
        public const string TextTop = "text-top";
        public const string TextBottom = "text-bottom";

        /// <summary>
        /// The placements IsKnown accepts; a new constant must be added here to be accepted.
        /// </summary>
        public static readonly string[] All = { Background, Standalone, TextLeft, TextRight, TextTop, TextBottom };

        /// <summary>
        /// The match is ordinal and case-sensitive, so "Background" or null are not known.
        /// </summary>
        public static bool IsKnown(string placement)
        {
            foreach (string known in All)
                if (string.Equals(known, placement, StringComparison.Ordinal))
                    return true;
            return false;
        }

        /// <summary>The opening sentence of the editor's prompt, one per placement.</summary>
        public static string OpeningSentence(string placement)
        {
            // Background, null and any unknown value all get the background sentence.
            return placement switch
            {
                Standalone => "This is a standalone image for a PowerPoint slide.",
                TextLeft => "This is a smaller image for a PowerPoint slide, with the text on the left.",
                TextRight => "This is a smaller image for a PowerPoint slide, with the text on the right.",
                TextTop => "This is a smaller image for a PowerPoint slide, with the text on the top.",
                TextBottom => "This is a smaller image for a PowerPoint slide, with the text on the bottom.",
                _ => "This is a background image for a PowerPoint slide."
            };
        }

        /// <summary>The aspect ratio the prompt asks for by default.</summary>
        public static string DefaultAspect(string placement)
        {
            // Side-by-side text gets a tall 3:4 image, text above or below a wide 2:1 strip, and
            // every other value 16:9.
            return placement switch
            {
                TextLeft or TextRight => "3:4",
                TextTop or TextBottom => "2:1",
                _ => "16:9"
            };
        }
    }
}
