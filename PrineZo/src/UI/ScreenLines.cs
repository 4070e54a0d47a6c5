namespace PrineZo.UI;

/// <summary>Keeps display text in the line form a multi-line TextBox expects; the display mixes \n
/// and \r\n within one string.</summary>
public static class ScreenLines
{
    public static string Normalize(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        // Existing \r\n pairs are collapsed first so they do not become \r\r\n. A lone \r is left
        // unchanged.
        return text.Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace("\n", "\r\n", StringComparison.Ordinal);
    }
}
