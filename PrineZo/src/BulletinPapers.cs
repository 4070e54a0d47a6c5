/*
 * Maps a paper code to one of three known codes by exact, case-sensitive match; anything else,
 * including null, an empty string or "A4", becomes letter.
 */
using System;

namespace PrineZo
{
    /// <summary>
    /// Usable paper codes for printed church bulletins.
    /// </summary>
    public static class BulletinPapers
    {
        public const string Letter = "letter";
        public const string Legal = "legal";
        public const string A4 = "a4";

        public static string Normalize(string paper)
        {
            if (string.Equals(paper, Legal, StringComparison.Ordinal)) return Legal;
            if (string.Equals(paper, A4, StringComparison.Ordinal)) return A4;
            return Letter;
        }
    }
}
