/*
 * Cleans list-item text by trimming it and peeling off any leading run of markers from a fixed
 * character set; WithBullet then puts back one standard Bullet and a space.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public static class PrintedListText
    {
        public const char Bullet = '•';

        public const string BulletFont = "Arial";

        private static readonly HashSet<char> Markers = new HashSet<char>
        {
            '*', '-', '>', '·', '‒', '–', '—', '•', '‣', '⁃', '∙', '▪', '▫', '■', '□', '●', '◦', '►', '▸', '\uF0A7', '\uF0B7', '\uFFFD'
        };

        public static string StripLeadingMarker(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            string result = text.Trim();
            while (result.Length > 0 && Markers.Contains(result[0])) result = result.Substring(1).TrimStart();
            return result;
        }

        public static string WithBullet(string text)
        {
            string stripped = StripLeadingMarker(text);
            // Text made only of markers or whitespace returns empty rather than a lone bullet.
            return stripped.Length == 0 ? string.Empty : Bullet + " " + stripped;
        }
    }
}
