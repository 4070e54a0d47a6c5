/*
 * Holds one immutable piece of a minutes draft: its kind, text, nesting level and marker. The
 * constructor turns null strings into empty ones and clamps a negative level, such as -2, to 0.
 */
namespace PrineZo
{
    /// <summary>One editable piece of a minutes draft.</summary>
    public sealed class MinutesBlock
    {
        public MinutesBlock(MinutesBlockKind kind, string text,
                            int level = 0, string marker = "")
        {
            Kind = kind;
            Text = text ?? string.Empty;
            Level = level < 0 ? 0 : level;
            Marker = marker ?? string.Empty;
        }

        public MinutesBlockKind Kind { get; }
        public string Text { get; }
        public int Level { get; }
        public string Marker { get; }
    }
}
