namespace PrineZo
{
    /// <summary>
    /// Printed bulletin layout codes.
    /// </summary>
    public static class BulletinFormats
    {
        public const string Single = "single";
        public const string BiFold = "bifold";
        public const string TriFold = "trifold";
        public const string Booklet = "booklet";

        /// <summary>Returns the known format code, or the single-sheet code otherwise.</summary>
        public static string Normalize(string format)
        {
            if (string.Equals(format, BiFold, System.StringComparison.Ordinal)) return BiFold;
            if (string.Equals(format, TriFold, System.StringComparison.Ordinal)) return TriFold;
            if (string.Equals(format, Booklet, System.StringComparison.Ordinal)) return Booklet;
            return Single;
        }

        /// <summary>
        /// True for every format except the booklet.
        /// </summary>
        public static bool IsFixed(string format)
        {
            return !string.Equals(Normalize(format), Booklet, System.StringComparison.Ordinal);
        }
    }
}
