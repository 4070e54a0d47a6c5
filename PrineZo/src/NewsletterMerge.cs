/*
 * Replaces brace-wrapped tags such as {FirstName} in a template with values from a fixed six-entry
 * table built from NewsletterMergeFields and per-language fallback wording. ForRecipient combines
 * one recipient with church-wide fields, LanguageCode maps the app's language to a code, and Apply
 * uses both. Unknown tags are removed and the spacing they leave is tidied.
 */
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Resolves the finite set of allowed merge tags in a content template.
/// Templates may choose only one of these exact field names, so there is no
/// expression language or reflection.
/// </summary>
public static class NewsletterMerge
{
    /// <summary>
    /// A tag name must start with a letter followed by letters or digits, so "{First Name}" stays
    /// literal text.
    /// </summary>
    private static readonly Regex Tag = new(@"\{([A-Za-z][A-Za-z0-9]*)\}", RegexOptions.Compiled);

    /// <summary>
    /// Spanish is checked first, then Portuguese, then Korean, so the earliest set flag wins.
    /// </summary>
    public static string LanguageCode()
    {
        if (AppLanguage.UsingSpanish) return "es";
        if (AppLanguage.UsingPortuguese) return "pt";
        if (AppLanguage.UsingKorean) return "ko";
        return "en";
    }

    public static string Apply(string? wording, NewsletterMergeFields? fields, string languageCode)
    {
        string value = wording ?? string.Empty;
        // Null fields become an all-empty set, so every tag takes its fallback or empty text.
        NewsletterMergeFields source = fields ?? new NewsletterMergeFields();
        Dictionary<string, string> map = Values(source, languageCode);
        string merged = Tag.Replace(value, match =>
        {
            string name = match.Groups[1].Value;
            // Lookup is case-sensitive, so "{firstname}" and any unknown name become an empty
            // string.
            return map.TryGetValue(name, out string? resolved) ? resolved : string.Empty;
        });
        // Spacing left behind by tags that resolved to nothing is tidied up.
        merged = Regex.Replace(merged, @"[ \t]{2,}", " ");
        // Example: "Dear {LastName}\r\n  Hi" with no last name becomes "Dear \r\n Hi", then
        // "Dear\n Hi" here, then "Dear\nHi" on the next line.
        merged = Regex.Replace(merged, @"[ \t]+\r?\n", "\n");
        merged = Regex.Replace(merged, @"\r?\n[ \t]+", "\n");
        return merged.Trim();
    }

    /// <summary>
    /// Names come only from the recipient, and the other fields only from church; either argument
    /// may be null.
    /// </summary>
    public static NewsletterMergeFields ForRecipient(NewsletterMergeFields church, NewsletterRecipient? recipient)
        => new()
        {
            FirstName = recipient?.FirstName ?? string.Empty,
            LastName = recipient?.LastName ?? string.Empty,
            ChurchName = church?.ChurchName ?? string.Empty,
            ServiceTimes = church?.ServiceTimes ?? string.Empty,
            WebsiteUrl = church?.WebsiteUrl ?? string.Empty,
            StaffName = church?.StaffName ?? string.Empty
        };

    /// <summary>
    /// LastName alone has no fallback, so an empty last name makes its tag vanish.
    /// </summary>
    private static Dictionary<string, string> Values(NewsletterMergeFields fields, string languageCode)
    {
        string language = Normalize(languageCode);
        return new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["FirstName"] = Or(fields.FirstName, FirstNameFallback(language)),
            ["LastName"] = (fields.LastName ?? string.Empty).Trim(),
            ["ChurchName"] = Or(fields.ChurchName, ChurchNameFallback(language)),
            ["ServiceTimes"] = Or(fields.ServiceTimes, ServiceTimesFallback(language)),
            ["WebsiteUrl"] = Or(fields.WebsiteUrl, WebsiteFallback(language)),
            ["StaffName"] = Or(fields.StaffName, StaffFallback(language))
        };
    }

    /// <summary>
    /// Whitespace-only or null counts as empty and gives the fallback.
    /// </summary>
    private static string Or(string value, string fallback)
    {
        string trimmed = (value ?? string.Empty).Trim();
        return trimmed.Length > 0 ? trimmed : fallback;
    }

    /// <summary>
    /// Any code starting with "pt" maps to "pt", e.g. "PT-br"; otherwise only exact es, ko or en
    /// survive, so "es-MX" becomes "en".
    /// </summary>
    private static string Normalize(string languageCode)
    {
        string language = (languageCode ?? string.Empty).Trim().ToLowerInvariant();
        if (language.StartsWith("pt", StringComparison.Ordinal)) return "pt";
        return language is "es" or "ko" or "en" ? language : "en";
    }

    private static string FirstNameFallback(string language) => language switch
    { "es" => "amigo", "pt" => "amigo", "ko" => "성도", _ => "there" };

    private static string ChurchNameFallback(string language) => language switch
    { "es" => "nuestra iglesia", "pt" => "nossa igreja", "ko" => "우리 교회", _ => "our church" };

    private static string ServiceTimesFallback(string language) => language switch
    { "es" => "nuestros horarios de culto habituales", "pt" => "nossos horários habituais de culto", "ko" => "평소 예배 시간", _ => "our usual service times" };

    private static string WebsiteFallback(string language) => language switch
    { "es" => "el sitio web de nuestra iglesia", "pt" => "o site da nossa igreja", "ko" => "우리 교회 웹사이트", _ => "our church website" };

    private static string StaffFallback(string language) => language switch
    { "es" => "un miembro de nuestro personal", "pt" => "um membro da nossa equipe", "ko" => "우리 교역자", _ => "a member of our staff" };
}
