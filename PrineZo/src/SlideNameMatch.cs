using System;
using System.Collections.Generic;
using System.Text;

namespace PrineZo;

/// <summary>
/// Result of pairing a title with the slide library.
/// <see cref="Slide"/> is null when nothing matched.
/// </summary>
public sealed class SlideNameHit
{
    public SlideMatchKind Kind { get; init; }
    public SlideDescriptor Slide { get; init; }
    public double Score { get; init; }
}

/// <summary>
/// Name matching of a title against the slide library.
///
/// A title earns Exact when its normalized text equals the normalized name
/// of a slide or one of its aliases. Anything short of that is Close, and
/// only when the best score across the name and every alias clears
/// <see cref="Cutoff"/>; below it the result is None.
///
/// Score is a token-wise Dice coefficient over letter bigrams, which rewards
/// shared letters and character pairs rather than counting edits.
/// </summary>
public static class SlideNameMatch
{
    /// <summary>Minimum score that earns a Close match. Below it
    /// <see cref="SlideMatchKind.None"/> is reported.</summary>
    public const double Cutoff = 0.80;

    /// <summary>Classify <paramref name="title"/> against the library.
    /// Exact is decided before scoring.</summary>
    public static SlideNameHit Match(string title, IEnumerable<SlideDescriptor> slides)
    {
        SlideDescriptor exact = null;
        SlideDescriptor best = null;
        var bestScore = 0.0;
        foreach (var slide in slides ?? System.Array.Empty<SlideDescriptor>())
        {
            if (slide == null) continue;
            // The first exact hit ends the scan, so fuzzy scores of earlier slides no longer
            // matter.
            if (IsExact(title, slide)) { exact = slide; break; }

            var score = Math.Max(Score(title, slide.Name), BestAlias(title, slide));
            // A strict comparison means ties keep the earlier slide.
            if (score > bestScore) { bestScore = score; best = slide; }
        }

        if (exact != null)
        {
            return new SlideNameHit { Kind = SlideMatchKind.Exact, Slide = exact, Score = 1.0 };
        }

        if (best != null && bestScore >= Cutoff)
        {
            return new SlideNameHit { Kind = SlideMatchKind.Close, Slide = best, Score = bestScore };
        }

        // None still carries the best score seen, with Slide left null.
        return new SlideNameHit { Kind = SlideMatchKind.None, Score = bestScore };
    }

    /// <summary>True only for a non-empty title that, after normalization,
    /// equals the slide's name or one of its aliases.</summary>
    public static bool IsExact(string title, SlideDescriptor slide)
    {
        var normalizedTitle = Normalize(title);
        // A title that normalizes to nothing is never exact, even against a name that also
        // normalizes to nothing.
        if (normalizedTitle.Length == 0) return false;
        if (normalizedTitle == Normalize(slide.Name)) return true;
        foreach (var alias in slide.Aliases)
        {
            if (normalizedTitle == Normalize(alias)) return true;
        }

        return false;
    }

    /// <summary>0..1 similarity between two names. Each token of the left
    /// name claims its best unclaimed counterpart on the right by
    /// letter-bigram Dice; the summed scores are scaled by
    /// 2 / (left tokens + right tokens).</summary>
    public static double Score(string left, string right)
    {
        var leftTokens = Tokens(left);
        var rightTokens = Tokens(right);
        // A side with no letters or digits scores 0.
        if (leftTokens.Count == 0 || rightTokens.Count == 0) return 0;

        var claimed = new bool[rightTokens.Count];
        var score = 0.0;
        foreach (var token in leftTokens)
        {
            // Matching is greedy in left-token order, so swapping the arguments can change the
            // score.
            var best = -1;
            var bestRun = 0.0;
            for (var i = 0; i < rightTokens.Count; i++)
            {
                if (claimed[i]) continue;
                var run = BigramDice(token, rightTokens[i]);
                if (run > bestRun) { bestRun = run; best = i; }
            }

            // A token sharing no letter pairs claims nothing and adds nothing.
            if (best >= 0 && bestRun > 0)
            {
                claimed[best] = true;
                score += bestRun;
            }
        }

        // "grace" against "amazing grace" gives 2 × 1 / (1 + 2) ≈ 0.67, below the cutoff.
        return 2.0 * score / (leftTokens.Count + rightTokens.Count);
    }

    private static double BestAlias(string title, SlideDescriptor slide)
    {
        var best = 0.0;
        foreach (var alias in slide.Aliases)
        {
            best = Math.Max(best, Score(title, alias));
        }

        return best;
    }

    /// <summary>Lowercase, alphanumerics only, single ASCII spaces, no
    /// leading or trailing spaces.</summary>
    private static string Normalize(string text) => string.Join(' ', Tokens(text));

    /// <summary>Maximal runs of lowercase ASCII letters and digits. Everything
    /// else - spaces, hyphens, apostrophes, punctuation - is a separator and
    /// disappears, so "Thursday Diner" and "thursday-diner" share a token list.</summary>
    private static List<string> Tokens(string text)
    {
        var result = new List<string>();
        var current = new StringBuilder();
        // Only ASCII letters and digits survive. Accented and other non-ASCII letters act as
        // separators.
        var source = (text ?? string.Empty).ToLowerInvariant();
        for (var i = 0; i < source.Length; i++)
        {
            var c = source[i];
            if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
            {
                current.Append(c);
            }
            else if (current.Length > 0)
            {
                result.Add(current.ToString());
                current.Clear();
            }
        }

        if (current.Length > 0) result.Add(current.ToString());
        return result;
    }

    /// <summary>Dice coefficient over adjacent letter pairs: each pair of the
    /// left token claims an unclaimed equal pair on the right, counted as
    /// 2 * matched / (left pairs + right pairs).</summary>
    private static double BigramDice(string left, string right)
    {
        // Identical tokens score 1 without building pairs, which also covers equal one-letter
        // tokens.
        if (left == right) return 1;
        var lg = Grams(left);
        var rg = Grams(right);
        if (lg.Count == 0 || rg.Count == 0) return 0;

        var matched = 0;
        var pool = new List<string>(rg);
        foreach (var g in lg)
        {
            var at = pool.IndexOf(g);
            // Removing the matched pair counts a repeated pair only as often as it appears on both
            // sides. "night" against "nite" shares only "ni": 2 × 1 / (4 + 3) ≈ 0.29.
            if (at >= 0) { matched++; pool.RemoveAt(at); }
        }

        return 2.0 * matched / (lg.Count + rg.Count);
    }

    private static List<string> Grams(string text)
    {
        var result = new List<string>();
        if (text.Length < 2)
        {
            // A one-character token becomes a single gram, so it can still match an equal lone
            // character.
            if (text.Length == 1) result.Add(text);
            return result;
        }

        for (var i = 0; i < text.Length - 1; i++) result.Add(text.Substring(i, 2));
        return result;
    }
}
