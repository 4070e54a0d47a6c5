namespace PrineZo;

/// <summary>The format tokens, names shown to the operator, and their parsing. A malformed or
/// missing token is not an error — <see cref="Parse"/> falls back to <see cref="SermonFormat.Points"/>.</summary>
public static class SermonFormatInfo
{
    /// <summary>The structure words exactly as a command must carry them.</summary>
    public static string Token(SermonFormat format) => format switch
    {
        SermonFormat.Expository => "Expository",
        SermonFormat.Narrative => "Narrative",
        SermonFormat.Topical => "Topical",
        SermonFormat.Series => "Series",
        SermonFormat.Devotional => "Devotional",
        _ => "Points"
    };

    /// <summary>The translated labels.</summary>
    public static string Display(SermonFormat format) => format switch
    {
        SermonFormat.Expository => Strings.SermonFormat_Expository,
        SermonFormat.Narrative => Strings.SermonFormat_Narrative,
        SermonFormat.Topical => Strings.SermonFormat_Topical,
        SermonFormat.Series => Strings.SermonFormat_Series,
        SermonFormat.Devotional => Strings.SermonFormat_Devotional,
        _ => Strings.SermonFormat_Points
    };

    /// <summary>Reads a token or an English name, then a few loose words.
    /// Anything else is <see cref="SermonFormat.Points"/>.</summary>
    public static SermonFormat Parse(string? value)
    {
        string tried = (value ?? string.Empty).Trim();
        // Empty or blank input falls straight to Points, skipping the matching below.
        if (tried.Length == 0) return SermonFormat.Points;
        foreach (SermonFormat format in All)
        {
            // Exact matches come first, so a word that both matches exactly and holds a loose word
            // resolves by exact name.
            if (tried.Equals(Token(format), StringComparison.OrdinalIgnoreCase)
                || tried.Equals(EnglishName(format), StringComparison.OrdinalIgnoreCase))
            {
                return format;
            }
        }
        // The loose checks run in this order, so text holding both "topic" and "series" becomes
        // Topical.
        if (tried.Contains("expositor", StringComparison.OrdinalIgnoreCase)) return SermonFormat.Expository;
        if (tried.Contains("narrat", StringComparison.OrdinalIgnoreCase) || tried.Contains("story", StringComparison.OrdinalIgnoreCase)) return SermonFormat.Narrative;
        if (tried.Contains("topic", StringComparison.OrdinalIgnoreCase)) return SermonFormat.Topical;
        if (tried.Contains("series", StringComparison.OrdinalIgnoreCase)) return SermonFormat.Series;
        if (tried.Contains("devotion", StringComparison.OrdinalIgnoreCase)) return SermonFormat.Devotional;
        return SermonFormat.Points;
    }

    /// <summary>Every format, in the order the form is filled in.</summary>
    public static readonly SermonFormat[] All =
    [
        SermonFormat.Points, SermonFormat.Expository, SermonFormat.Narrative,
        SermonFormat.Topical, SermonFormat.Series, SermonFormat.Devotional
    ];

    /// <summary>
    /// These English names are matched only by Parse; they are never shown.
    /// </summary>
    private static string EnglishName(SermonFormat format) => format switch
    {
        SermonFormat.Expository => "Expository verse-by-verse",
        SermonFormat.Narrative => "Narrative/story",
        SermonFormat.Topical => "Topical",
        SermonFormat.Series => "Series",
        SermonFormat.Devotional => "Short devotional",
        _ => "Points"
    };
}
