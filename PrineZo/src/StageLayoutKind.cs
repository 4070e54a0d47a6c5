using System;

namespace PrineZo
{
    /// <summary>Fixed stage layout names. Aspects stay on the preset itself.</summary>
    public static class StageLayoutKind
    {
        public const string Classic = "classic";
        public const string Side = "side";
        public const string Stack = "stack";

        /// <summary>
        /// Side and stack count as band layouts; names match without regard to case, and classic or
        /// an unknown name does not.
        /// </summary>
        public static bool IsBand(string kind) =>
            string.Equals(kind, Side, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(kind, Stack, StringComparison.OrdinalIgnoreCase);
    }
}
