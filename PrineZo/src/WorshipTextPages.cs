/*
 * Breaks text into projector pages. Wrap first turns each paragraph into lines no wider than the
 * width, then Split stacks those lines by their measured height and starts a new page when the
 * next line would overflow. The one measure callback supplies both width and height, so both
 * passes agree on a single font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// Text for one projector page at a time. Words wrap to the width, and a
    /// line that would run past the bottom starts the next page instead.
    /// </summary>
    public static class WorshipTextPages
    {
        public static IReadOnlyList<string> Split(string text, int width, int height, Func<string, Size> measure)
        {
            int widthLimit = Math.Max(1, width);
            int heightLimit = Math.Max(1, height);
            List<string> lines = Wrap(text, widthLimit, measure);
            var pages = new List<string>();
            var current = new StringBuilder();
            int used = 0;

            foreach (string line in lines)
            {
                // A blank line is measured as a space, so it still takes one line's height.
                int lineHeight = Math.Max(1, measure(line.Length == 0 ? " " : line).Height);
                if (current.Length > 0 && used + lineHeight > heightLimit)
                {
                    pages.Add(current.ToString().TrimEnd());
                    current.Clear();
                    used = 0;
                }
                if (current.Length > 0) current.AppendLine();
                current.Append(line);
                used = used + lineHeight;
            }
            if (current.Length > 0) pages.Add(current.ToString().TrimEnd());
            // Empty text still yields one empty page, never none.
            if (pages.Count == 0) pages.Add(string.Empty);
            return pages;
        }

        private static List<string> Wrap(string text, int width, Func<string, Size> measure)
        {
            var lines = new List<string>();
            string normalised = (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
            foreach (string paragraph in normalised.Split('\n'))
            {
                string current = paragraph.TrimEnd();
                if (current.Length == 0)
                {
                    lines.Add(string.Empty);
                    continue;
                }
                string line = string.Empty;
                foreach (string word in current.Split(' '))
                {
                    // Runs of spaces collapse here; a word wider than the width stays whole on a
                    // line of its own.
                    if (word.Length == 0) continue;
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && measure(candidate).Width > width)
                    {
                        lines.Add(line);
                        line = word;
                        continue;
                    }
                    line = candidate;
                }
                if (line.Length > 0) lines.Add(line);
            }
            return lines;
        }
    }
}
