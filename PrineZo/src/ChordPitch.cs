/*
 * Recognises chord symbols and chord-only lines, and moves chords or a song key by semitones,
 * working on pitch classes 0 to 11 with C at 0. TryNote reads one letter with an optional sharp or
 * flat and advances a shared index. IsSuffix checks the chord quality text after the root, and an
 * optional slash bass must end the token. ServiceSteps gives the shortest signed shift between two
 * keys, SpellingFor picks sharp or flat names, and ShiftKey, TransposeLine and TransposeToken
 * apply a shift through Spell.
 */
using System.Text;

namespace PrineZo;

public static class ChordPitch
{
    public const string Sharps = "sharps";
    public const string Flats = "flats";

    public static bool IsChordToken(string token)
    {
        string value = (token ?? string.Empty).Trim();
        if (value.Length == 0) return false;
        if (value.Equals("NC", StringComparison.OrdinalIgnoreCase)
            || value.Equals("N.C.", StringComparison.OrdinalIgnoreCase)) return true;

        int index = 0;
        // Both TryNote calls move index past the note, so the suffix is exactly the text between
        // the root and the slash or the end. For "G7/B" the suffix is "7" and the bass "B" must
        // reach the end of the token, so "C/" or "C/Bx" fail.
        if (!TryNote(value, ref index, out _)) return false;
        int slash = value.IndexOf('/', index);
        string suffix = slash < 0 ? value[index..] : value[index..slash];
        if (!IsSuffix(suffix)) return false;
        if (slash < 0) return true;
        int after = slash + 1;
        return TryNote(value, ref after, out _) && after == value.Length;
    }

    public static bool IsChordLine(string line)
    {
        string value = (line ?? string.Empty).Trim();
        if (value.Length == 0) return false;
        string[] tokens = value.Split((char[])null!, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length == 0) return false;
        // Every whitespace-separated word must be a chord, so a single lyric word such as
        // "Amazing" makes the whole line a non-chord line.
        foreach (string token in tokens) if (!IsChordToken(token)) return false;
        return true;
    }

    public static int ServiceSteps(string fromKey, string serviceKey)
    {
        if (string.IsNullOrWhiteSpace(serviceKey)) return 0;
        if (!TryKeyPitch(fromKey, out int from) || !TryKeyPitch(serviceKey, out int service)) return 0;
        // The difference is folded into -5..6 so the shortest way is taken. From G (7) to E (4) it
        // starts as -3, becomes 9 after the modulo fix, then -3 again because 9 is above 6.
        int steps = service - from;
        steps %= 12;
        if (steps < 0) steps += 12;
        if (steps > 6) steps -= 12;
        return steps;
    }

    public static string SpellingFor(string key)
    {
        string value = SongKeys.Normalize(key);
        if (value.Length == 0) value = key ?? string.Empty;
        int sharp = value.IndexOfAny(new[] { '#', '♯' });
        int flat = value.IndexOfAny(new[] { '♭' });
        // An ASCII 'b' counts as a flat only right after a letter, so "Bb" is flat-spelled while a
        // plain "B" is not. The earlier of flat and sharp wins, and with neither the result is
        // sharps.
        if (flat < 0)
            for (int index = 0; index < value.Length; index++)
                if (value[index] == 'b' && index > 0 && char.IsLetter(value[index - 1])) { flat = index; break; }
        if (flat >= 0 && (sharp < 0 || flat < sharp)) return Flats;
        return Sharps;
    }

    public static string ShiftKey(string key, int steps, string spelling)
    {
        // A key that cannot be read comes back trimmed but otherwise unchanged. A minor key keeps
        // its m, so "Am" shifted by 2 with sharps becomes "Bm" before normalising.
        if (!TryKeyPitch(key, out int pitch)) return (key ?? string.Empty).Trim();
        bool minor = IsMinor(key);
        string next = Spell(pitch + steps, spelling);
        if (minor) next += "m";
        return SongKeys.Normalize(next);
    }

    public static string TransposeLine(string line, int steps, string spelling)
    {
        string value = line ?? string.Empty;
        if (value.Length == 0) return string.Empty;
        var result = new StringBuilder(value.Length + 8);
        int index = 0;
        while (index < value.Length)
        {
            if (char.IsWhiteSpace(value[index])) { result.Append(value[index]); index++; continue; }
            int end = index;
            while (end < value.Length && !char.IsWhiteSpace(value[end])) end++;
            string word = value[index..end];
            // Any word that parses as a chord is transposed, including a single letter such as
            // "A"; other words pass through unchanged.
            result.Append(IsChordToken(word) ? TransposeToken(word, steps, spelling) : word);
            index = end;
        }
        return result.ToString();
    }

    public static string TransposeToken(string token, int steps, string spelling)
    {
        string value = (token ?? string.Empty).Trim();
        if (value.Length == 0 || value.Equals("NC", StringComparison.OrdinalIgnoreCase)
            || value.Equals("N.C.", StringComparison.OrdinalIgnoreCase)) return value;
        int index = 0;
        if (!TryNote(value, ref index, out int pitch)) return value;
        int slash = value.IndexOf('/', index);
        string suffix = slash < 0 ? value[index..] : value[index..slash];
        // The suffix is kept verbatim and only the root and bass are respelled, so "Bb7/D" up 2
        // with flats gives "C7/E". An invalid bass returns the token untouched.
        string root = Spell(pitch + steps, spelling);
        if (slash < 0) return root + suffix;
        int after = slash + 1;
        if (!TryNote(value, ref after, out int bass) || after != value.Length) return value;
        return root + suffix + "/" + Spell(bass + steps, spelling);
    }

    private static readonly string[] SharpNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
    private static readonly string[] FlatNames = { "C", "Db", "D", "Eb", "E", "F", "Gb", "G", "Ab", "A", "Bb", "B" };
    private static readonly int[] LetterPitch = { 9, 11, 0, 2, 4, 5, 7 };

    private static string Spell(int pitch, string spelling)
    {
        // Wraps any integer, including negatives from downward shifts: 11 + 3 gives 2 ("D"), and
        // -1 gives 11 ("B").
        int value = pitch % 12;
        if (value < 0) value += 12;
        bool flats = string.Equals(spelling, Flats, StringComparison.OrdinalIgnoreCase);
        return (flats ? FlatNames : SharpNames)[value];
    }

    private static bool TryKeyPitch(string key, out int pitch)
    {
        pitch = 0;
        string value = SongKeys.Normalize(key);
        if (value.Length == 0) return false;
        // Only the part before any slash counts, and a trailing minor m is removed. The remaining
        // root must be consumed entirely, so "C#m" gives 1 but "C#x" fails.
        string root = value.Split('/')[0].Trim();
        if (IsMinorName(root)) root = root[..^1];
        int index = 0;
        return TryNote(root, ref index, out pitch) && index == root.Length;
    }

    private static bool IsMinor(string key)
    {
        string value = SongKeys.Normalize(key);
        if (value.Length == 0) return false;
        return IsMinorName(value.Split('/')[0].Trim());
    }

    private static bool IsMinorName(string name)
    {
        // A trailing m or M marks a minor name only if everything before it is one whole note, so
        // "Em" and "Ebm" qualify while "m" or "Csusm" do not.
        if (name.Length < 2 || (name[^1] != 'm' && name[^1] != 'M')) return false;
        string root = name[..^1];
        int index = 0;
        return TryNote(root, ref index, out _) && index == root.Length;
    }

    private static bool TryNote(string text, ref int index, out int pitch)
    {
        pitch = 0;
        if (index >= text.Length) return false;
        char letter = char.ToUpperInvariant(text[index]);
        if (letter is < 'A' or > 'G') return false;
        index++;
        int shift = 0;
        if (index < text.Length && (text[index] == '#' || text[index] == '♯')) { shift = 1; index++; }
        else if (index < text.Length && (text[index] == 'b' || text[index] == '♭')) { shift = -1; index++; }
        // Accidentals can push past the octave, so the value is wrapped: "Cb" gives -1 then 11,
        // and "B#" gives 12 then 0.
        pitch = LetterPitch[letter - 'A'] + shift;
        pitch %= 12;
        if (pitch < 0) pitch += 12;
        return true;
    }

    private static bool IsSuffix(string suffix)
    {
        if (suffix.Length == 0) return true;
        if (suffix.Length > 24) return false;
        int index = 0;
        while (index < suffix.Length)
        {
            if (suffix[index] == '(')
            {
                int close = suffix.IndexOf(')', index + 1);
                if (close <= index + 1) return false;
                if (!Parentheses(suffix[(index + 1)..close])) return false;
                index = close + 1;
                continue;
            }
            if (char.IsDigit(suffix[index])) { index++; continue; }
            // An accidental counts only when digits follow it, covering alterations such as "b9"
            // or "#11". A bare "b" or "#" falls through to the final rejection.
            if (IsAccidental(suffix[index]) && index + 1 < suffix.Length && char.IsDigit(suffix[index + 1])) { index += 2; while (index < suffix.Length && char.IsDigit(suffix[index])) index++; continue; }
            // Multi-letter words are tried before the single 'm' and 'M' marks; otherwise "maj7"
            // would consume 'm' and then fail on 'a'. Matching ignores case, and "m7b5" reads as
            // m, 7, b5.
            if (Take(suffix, ref index, "maj") || Take(suffix, ref index, "min") || Take(suffix, ref index, "dim")
                || Take(suffix, ref index, "aug") || Take(suffix, ref index, "sus") || Take(suffix, ref index, "add")) continue;
            char c = suffix[index];
            if (c is '+' or '-' or 'M' or 'm' or '°' or 'ø' or 'Δ') { index++; continue; }
            return false;
        }
        return true;
    }

    private static bool Parentheses(string inside)
    {
        if (inside.Length == 0 || inside.Length > 16) return false;
        foreach (char c in inside)
            if (!char.IsLetterOrDigit(c) && c != ' ' && c != '#' && c != '+' && c != '-' && c != 'b' && c != '♭' && c != '♯') return false;
        return true;
    }

    private static bool IsAccidental(char c) => c is '#' or 'b' or '♭' or '♯';

    private static bool Take(string text, ref int index, string word)
    {
        if (index + word.Length > text.Length) return false;
        if (!text.AsSpan(index, word.Length).Equals(word.AsSpan(), StringComparison.OrdinalIgnoreCase)) return false;
        index += word.Length;
        return true;
    }
}
