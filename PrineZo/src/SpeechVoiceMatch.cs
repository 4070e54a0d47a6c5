/*
 * Picks a Windows speech voice name for a language code from a list of installed voices. Choose
 * normalizes the code and asks PreferredCulture for one exact culture to look for. It returns the
 * first enabled, named voice with that culture; failing that, it returns the first voice whose
 * culture equals the language or starts with it plus a hyphen, else null.
 */
namespace PrineZo;

public static class SpeechVoiceMatch
{
    public readonly record struct Voice(string Name, string CultureName, bool Enabled);

    public static string? Choose(IReadOnlyList<Voice>? voices, string? languageCode)
    {
        if (voices is null || voices.Count == 0)
        {
            return null;
        }

        var language = (languageCode ?? string.Empty).Trim();
        // Any Portuguese code, such as "pt-PT", becomes "pt" so it prefers "pt-BR".
        if (language.StartsWith("pt", StringComparison.OrdinalIgnoreCase))
        {
            language = "pt";
        }

        if (language.Length == 0)
        {
            language = "en";
        }

        var preferredCulture = PreferredCulture(language);
        string? fallback = null;
        foreach (var voice in voices)
        {
            if (!voice.Enabled || string.IsNullOrWhiteSpace(voice.Name))
            {
                continue;
            }

            var culture = (voice.CultureName ?? string.Empty).Trim();
            if (string.Equals(culture, preferredCulture, StringComparison.OrdinalIgnoreCase))
            {
                return voice.Name;
            }

            // Only the first loose match is kept, and an exact preferred culture later still wins:
            // for "es", voices es-ES then es-US give es-US.
            if (fallback is null && CultureMatches(culture, language))
            {
                fallback = voice.Name;
            }
        }

        return fallback;
    }

    private static string PreferredCulture(string language)
    {
        if (string.Equals(language, "es", StringComparison.OrdinalIgnoreCase))
        {
            return "es-US";
        }

        if (string.Equals(language, "ko", StringComparison.OrdinalIgnoreCase))
        {
            return "ko-KR";
        }

        if (string.Equals(language, "pt", StringComparison.OrdinalIgnoreCase))
        {
            return "pt-BR";
        }

        // English prefers en-US; any other language without an entry here prefers its own code.
        if (string.Equals(language, "en", StringComparison.OrdinalIgnoreCase)
            || language.StartsWith("en-", StringComparison.OrdinalIgnoreCase))
        {
            return "en-US";
        }

        // For "fr" this looks for exactly "fr", and CultureMatches then accepts "fr-FR" as the
        // fallback.
        return language;
    }

    private static bool CultureMatches(string culture, string language)
    {
        return string.Equals(culture, language, StringComparison.OrdinalIgnoreCase)
            || culture.StartsWith(language + "-", StringComparison.OrdinalIgnoreCase);
    }
}
