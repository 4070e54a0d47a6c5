namespace PrineZo;

/// <summary>
/// One fund name and amount read from an envelope or check.
/// </summary>
public sealed class OfferingOcrFundLine
{
    public string FundName { get; init; } = string.Empty;
    public decimal Amount { get; init; }
}

/// <summary>
/// Suggestions read from a scanned check or envelope; the string and list properties default to
/// empty, never null.
/// </summary>
public sealed class OfferingOcrResult
{
    public bool Read { get; init; }
    /// <summary>
    /// Null when no amount was suggested.
    /// </summary>
    public decimal? SuggestedAmount { get; init; }
    public string RawText { get; init; } = string.Empty;
    public string SuggestedName { get; init; } = string.Empty;
    public IReadOnlyList<string> SuggestedNames { get; init; } = Array.Empty<string>();
    public string SuggestedCheckNumber { get; init; } = string.Empty;
    public IReadOnlyList<OfferingOcrFundLine> SuggestedFunds { get; init; } = Array.Empty<OfferingOcrFundLine>();
    public string Message { get; init; } = string.Empty;
}

/// <summary>
/// Reads amounts from typed or recognized text of a check or envelope.
/// </summary>
public static class OfferingOcr
{
    private static readonly System.Text.RegularExpressions.Regex MoneyRegex = new(
        @"\$\s*\d{1,3}(?:,\d{3})*(?:\.\d{2})?(?!\d)|\$\s*\d+(?:\.\d{2})?(?!\d)|(?<![\d.,])\d{1,3}(?:,\d{3})*\.\d{2}(?!\d)|(?<![\d.,])\d+\.\d{2}(?!\d)",
        System.Text.RegularExpressions.RegexOptions.CultureInvariant);

    // A check number ends its line, alone or after "No." or "#".
    private static readonly System.Text.RegularExpressions.Regex CheckNumberRegex = new(
        @"(?:\bNo\.?|#|^)[ \t]*(\d{3,6})[ \t]*$",
        System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);

    /// <summary>
    /// A positive dollar amount with at most two decimals: "25", "25.00", "$1,234.56". Blank,
    /// zero, negative or other text is refused.
    /// </summary>
    public static bool TryParseAmount(string? text, out decimal amount)
    {
        amount = 0m;
        // Dollar signs are dropped before parsing, so "$25" reads the same on any culture.
        string value = (text ?? string.Empty).Replace("$", string.Empty).Trim();
        if (value.Length == 0)
        {
            return false;
        }

        if (!decimal.TryParse(value, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.CurrentCulture, out decimal parsed)
            && !decimal.TryParse(value, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out parsed))
        {
            return false;
        }

        if (parsed <= 0m || decimal.Round(parsed, 2) != parsed)
        {
            return false;
        }

        amount = parsed;
        return true;
    }

    /// <summary>
    /// Suggests the gift amount in recognized text: the first figure written with a dollar sign,
    /// else the first figure with cents. Nothing is suggested when no figure is found. The check number
    /// is the first line-ending number after "No.", "#" or alone; each line without figures may be a name,
    /// and so may the words before the check number on its line, as a printed check sets them side by side.
    /// </summary>
    public static OfferingOcrResult InterpretRecognizedText(string? text)
    {
        string raw = text ?? string.Empty;
        decimal? withSign = null;
        decimal? withCents = null;
        foreach (System.Text.RegularExpressions.Match match in MoneyRegex.Matches(raw))
        {
            if (!TryParseAmount(match.Value.Replace(" ", string.Empty), out decimal figure))
            {
                continue;
            }

            if (match.Value.StartsWith("$", StringComparison.Ordinal))
            {
                withSign ??= figure;
            }
            else
            {
                withCents ??= figure;
            }
        }

        decimal? suggested = withSign ?? withCents;
        System.Text.RegularExpressions.Match number = CheckNumberRegex.Match(raw);
        string beforeNumber = number.Success ? raw.Substring(0, number.Index).Split('\n').Last() : string.Empty;
        return new OfferingOcrResult
        {
            Read = raw.Trim().Length > 0,
            RawText = raw,
            SuggestedAmount = suggested,
            SuggestedCheckNumber = number.Success ? number.Groups[1].Value : string.Empty,
            SuggestedNames = raw.Split('\n').Append(beforeNumber).Select(line => line.Trim()).Where(line => line.Length > 0 && !line.Any(char.IsDigit)).ToList(),
        };
    }
}
