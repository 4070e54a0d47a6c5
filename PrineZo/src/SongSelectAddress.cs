using System;

namespace PrineZo
{
    /// <summary>
    /// What the CCLI SongSelect address bar holds, by what it was asked to hand.
    /// Pure (no Windows Forms) and here rather than nested in the hosting shell,
    /// so the rule is reachable by the unit tests a nested type is not.
    /// </summary>
    public static class SongSelectAddress
    {
        /// <summary>Where the address bar starts: search results when a title is
        /// on screen, the catalogue home when the field is empty.</summary>
        public static string ForQuery(string query)
        {
            string text = (query ?? string.Empty).Trim();
            // The term is escaped as a URI data string, so "Holy & True" becomes
            // "Holy%20%26%20True".
            return text.Length == 0 ? Home : SearchBase + Uri.EscapeDataString(text);
        }

        public const string Home = "https://songselect.ccli.com/";
        private const string SearchBase = "https://songselect.ccli.com/search/results?search=";
    }
}
