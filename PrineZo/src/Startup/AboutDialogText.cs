using System;

namespace PrineZo
{
    /// <summary>
    /// Text for the About window. The main menu's version line ("Version: … Built: … File version: …")
    /// is one line; the About window shows each part on its own line.
    /// </summary>
    public static class AboutDialogText
    {
        private static readonly string[] Parts = { "Built:", "File version:" };

        /// <summary>
        /// Breaks the version line before "Built:" and "File version:". The English words are kept,
        /// so the caller can swap "File version:" for the localized label afterwards.
        /// </summary>
        public static string VersionLines(string versionInfo)
        {
            string text = (versionInfo ?? string.Empty).Trim();
            foreach (string part in Parts)
            {
                int at = text.IndexOf(" " + part, StringComparison.Ordinal);
                if (at >= 0)
                    text = text.Substring(0, at) + Environment.NewLine + text.Substring(at + 1);
            }
            return text;
        }
    }
}
