/*
 * Maps a freely typed song key onto the picker's fixed list of major and minor keys, and builds
 * the picker list so that a stored key outside that list still appears. Normalize collapses the
 * spacing, then compares a folded form of the input with each choice and with each half of a
 * slashed choice. Fold lowercases the key, turns sharp and flat marks and words into # and b,
 * turns minor into m, drops major and whitespace, and keeps single slashes. ReplaceWord makes the
 * whole-word swaps that Fold relies on, and the class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// What the editor's Key choices show, and which form a typed key is saved in.
    /// </summary>
    public static class SongKeys
    {
        /// <summary>The keys the picker offers, major then minor.</summary>
        public static readonly string[] Choices =
        {
            "C",  "C♯/D♭",  "D",  "E♭", "E", "F", "F♯/G♭", "G",  "A♭", "A", "B♭", "B",
            "Cm", "C♯m/D♭m", "Dm", "E♭m","Em","Fm","F♯m/G♭m","Gm", "A♭m","Am","B♭m","Bm",
        };

        /// <summary>
        /// The picker for the editor: always at least what was stored, so a song keyed with an odd mark is not blanked by just opening it.
        /// </summary>
        public static IReadOnlyList<string> WithStored(string? stored)
        {
            // A fresh list is built on each call, so adding the stored key never changes Choices
            // itself.
            var list = new List<string>(Choices);
            string extra = (stored ?? string.Empty).Trim();
            if (extra.Length == 0)
                return list;
            foreach (string choice in list)
            {
                // The match ignores case, so a stored "cm" finds "Cm" and does not add a second
                // entry.
                if (string.Equals(choice, extra, System.StringComparison.OrdinalIgnoreCase))
                    return list;
            }

            list.Add(extra);
            return list;
        }

        /// <summary>
        /// Matches a typed key to one of the choices, so Gb reads as F♯/G♭; a key that matches none is kept with its spacing collapsed.
        /// </summary>
        public static string Normalize(string? stored)
        {
            string collapsed = Collapse(stored);
            if (collapsed.Length == 0)
                return string.Empty;

            string folded = Fold(collapsed);
            // Fold can leave nothing, as "major" folds to "", and then the collapsed text is kept
            // as it was typed.
            if (folded.Length == 0)
                return collapsed;

            foreach (string choice in Choices)
            {
                // "F#/Gb" folds to "f#/gb", so it matches the whole choice "F♯/G♭".
                if (Fold(choice) == folded)
                    return choice;
                // Each half of a slashed choice is tried too: "G flat minor" folds to "gbm", the
                // same as the "G♭m" half, so it returns "F♯m/G♭m".
                int slash = choice.IndexOf('/');
                if (slash > 0 && (Fold(choice.Substring(0, slash)) == folded
                    || Fold(choice.Substring(slash + 1)) == folded))
                    return choice;
            }

            return collapsed;
        }

        private static string Collapse(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;
            // Splitting with a null separator splits on any whitespace, so "  E   flat " becomes
            // "E flat".
            return string.Join(' ',
                text.Split((char[]?)null, System.StringSplitOptions.RemoveEmptyEntries));
        }

        private static string Fold(string value)
        {
            string text = value.Trim().ToLowerInvariant()
                .Replace('♯', '#').Replace('♭', 'b');
            text = ReplaceWord(text, "sharp", "#");
            text = ReplaceWord(text, "flat", "b");
            text = ReplaceWord(text, "minor", "m");
            // Major is removed outright, so "C major" folds to "c" and matches "C".
            text = ReplaceWord(text, "major", string.Empty);

            var builder = new StringBuilder(text.Length);
            bool sawSlash = false;
            foreach (char c in text)
            {
                if (char.IsWhiteSpace(c))
                    continue;
                if (c == '/')
                {
                    // Only the first slash of a run is kept, and never a leading one: "F# // Gb"
                    // folds to "f#/gb".
                    if (!sawSlash && builder.Length > 0)
                    {
                        sawSlash = true;
                        builder.Append(c);
                    }

                    continue;
                }

                sawSlash = false;
                builder.Append(c);
            }

            string result = builder.ToString();
            // A trailing slash that is left over, as in "gb/", is dropped.
            return result.Trim('/');
        }

        private static string ReplaceWord(string text, string word, string replacement)
        {
            int index = 0;
            while (index < text.Length)
            {
                int found = text.IndexOf(word, index, System.StringComparison.Ordinal);
                if (found < 0)
                    return text;

                int end = found + word.Length;
                bool left = found == 0 || !char.IsLetter(text[found - 1]);
                bool right = end >= text.Length || !char.IsLetter(text[end]);
                // The word must not touch a letter on either side, so "sharps" or "flatten" is
                // left alone and the search moves past it.
                if (!left || !right)
                {
                    index = found + word.Length;
                    continue;
                }

                // One space before the word is removed with it, so "c sharp" becomes "c#".
                int start = found > 0 && char.IsWhiteSpace(text[found - 1])
                    ? found - 1 : found;
                text = string.Concat(
                    text.AsSpan(0, start),
                    replacement.AsSpan(),
                    text.AsSpan(end));
                // The search resumes after the inserted text, so a replacement is never scanned
                // again.
                index = start + replacement.Length;
            }

            return text;
        }
    }
}
