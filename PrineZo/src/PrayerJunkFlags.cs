/*
 * Screens a prayer request for three signs of junk: a web address, text that looks like random
 * typing, and a summary matching another request. Evaluate runs the checks in that fixed order and
 * returns the matching flag keys, which Join turns into one display string. LinkSpans uses the
 * same address pattern to report where each address sits in a text. Summary comparisons go through
 * Normalize, so differences in case and spacing don't stop a duplicate match.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PrineZo
{
    // Unfinished / spam detection for prayer request screening.
    public static class PrayerJunkFlags
    {
        // Flag keys; Join combines them into one comma-separated string.
        public const string Link = "Link";
        public const string Gibberish = "Gibberish";
        public const string Duplicate = "Duplicate";

        private static readonly Regex WebAddress = new Regex(
            "https?://|www\\.|\\b[a-z0-9-]+\\.(com|net|org|info|biz|church)\\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // A long run of consonants with no vowel is nearly never a real prayer request.
        private static readonly Regex ConsonantRun = new Regex(
            "[bcdfghjklmnpqrstvwxyz]{6,}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // otherSummaries: the shortened text of the other requests to compare against.
        public static IReadOnlyList<string> Evaluate(string summary, string full, IEnumerable<string> otherSummaries)
        {
            List<string> flags = new List<string>();
            // Link check covers the summary and the full request together.
            string fullText = ((summary ?? string.Empty) + "\n" + (full ?? string.Empty)).Trim();

            // The newline join means a summary ending in a word and a full text starting with
            // ".com" can't fuse into one address, because the newline is not in the name class.
            if (WebAddress.IsMatch(fullText))
            {
                flags.Add(Link);
            }

            // Gibberish is judged on the summary only.
            if (LooksLikeGibberish(summary))
            {
                flags.Add(Gibberish);
            }

            if (IsDuplicate(summary, otherSummaries))
            {
                flags.Add(Duplicate);
            }

            // Returns an empty list when nothing matches. Flags that apply always come in the
            // order Link, Gibberish, Duplicate.
            return flags;
        }

        public static IReadOnlyList<(int Start, int Length)> LinkSpans(string text)
        {
            List<(int Start, int Length)> spans = new List<(int Start, int Length)>();
            if (string.IsNullOrEmpty(text))
            {
                return spans;
            }

            // Each match becomes its (Index, Length) in the original string, so a caller can
            // locate the exact characters.
            foreach (Match match in WebAddress.Matches(text))
            {
                spans.Add((match.Index, match.Length));
            }

            return spans;
        }

        public static string Join(IReadOnlyList<string> flags)
        {
            return flags == null || flags.Count == 0 ? string.Empty : string.Join(", ", flags);
        }

        public static bool IsDuplicate(string summary, IEnumerable<string> otherSummaries)
        {
            string needle = Normalize(summary);
            // A blank summary never counts as a duplicate, even when other blank summaries exist.
            if (needle.Length == 0 || otherSummaries == null)
            {
                return false;
            }

            int matches = 0;
            // Every entry is compared, including one equal to this request's own summary, so the
            // caller must leave that one out or the request matches itself.
            foreach (string other in otherSummaries)
            {
                if (string.Equals(Normalize(other), needle, System.StringComparison.Ordinal))
                {
                    matches++;
                }
            }

            return matches > 0;
        }

        public static bool LooksLikeGibberish(string summary)
        {
            string text = (summary ?? string.Empty).Trim();
            // Anything shorter than six characters after trimming is never flagged, so "ok" or
            // "pray" passes.
            if (text.Length < 6)
            {
                return false;
            }

            // Keyboard-mash runs are obvious.
            string lower = text.ToLowerInvariant();
            if (lower.Contains("asdf", System.StringComparison.Ordinal) ||
                lower.Contains("qwert", System.StringComparison.Ordinal) ||
                lower.Contains("zxcv", System.StringComparison.Ordinal))
            {
                return true;
            }

            // Same character five times in a row ("aaaaaaa").
            if (HasRepeatedCharacter(text))
            {
                return true;
            }

            // The class includes y, so "rhythm" (r, h, y, t, h, m, six letters) counts as
            // gibberish here.
            if (ConsonantRun.IsMatch(text))
            {
                return true;
            }

            // Very few vowels across an otherwise long string reads as random characters.
            int letters = 0;
            int vowels = 0;
            foreach (char c in text)
            {
                if (!char.IsLetter(c))
                {
                    continue;
                }

                letters++;
                switch (char.ToLowerInvariant(c))
                {
                    case 'a':
                    case 'e':
                    case 'i':
                    case 'o':
                    case 'u':
                    // y counts as a vowel here, even though ConsonantRun treats it as a consonant.
                    case 'y':
                        vowels++;
                        break;
                }
            }

            // True when vowels are under a fifth of the letters. With 10 letters and 1 vowel, 5 <
            // 10 is flagged; with 2 vowels, 10 < 10 is not. Below 8 letters the ratio is ignored.
            return letters >= 8 && vowels * 5 < letters;
        }

        public static string Normalize(string value)
        {
            string trimmed = (value ?? string.Empty).Trim().ToLowerInvariant();
            // Every whitespace run, newlines included, collapses to one space, so "Pray  for\nJo "
            // becomes "pray for jo".
            return Regex.Replace(trimmed, "\\s+", " ");
        }

        private static bool HasRepeatedCharacter(string text)
        {
            int run = 1;
            for (int i = 1; i < text.Length; i++)
            {
                // Case is ignored and whitespace never extends a run, so "AaAaA" counts as five
                // but five spaces don't. Digits and punctuation do count.
                if (char.ToLowerInvariant(text[i]) == char.ToLowerInvariant(text[i - 1]) && !char.IsWhiteSpace(text[i]))
                {
                    run++;
                    if (run >= 5)
                    {
                        return true;
                    }
                }
                else
                {
                    // Any break resets the count to 1, because the current character starts a new
                    // run.
                    run = 1;
                }
            }

            return false;
        }
    }
}
