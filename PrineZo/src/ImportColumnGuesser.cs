/*
 * Proposes a field for each column of a parsed file, using the field list ImportCatalog gives the
 * chosen import type. Guess collects up to twelve distinct non-blank values per column and calls
 * GuessColumn. GuessColumn takes a saved mapping as it is; otherwise it scores the header with
 * MatchHeader and the sample values with MatchValues, then picks between the two. A strong header
 * or an email or money pattern scores 3, and a weak header or a phone, date or full-name pattern
 * scores 2. The chosen score sets the confidence, and every result carries a reason and up to
 * three sample values.
 */
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>One column and the field the parser thinks it is.</summary>
public sealed class ImportColumnGuess
{
    /// <summary>
    /// These defaults describe an unmapped column, so a guess with nothing set reads as Skip with
    /// no confidence.
    /// </summary>
    public string Header { get; init; } = string.Empty;
    public string FieldId { get; init; } = "Ignore";
    public string Caption { get; init; } = ImportCatalog.IgnoreCaption;
    public MembershipGuessConfidence Confidence { get; init; } = MembershipGuessConfidence.None;

    /// <summary>One plain reason per choice, so the user can see what was unclear.</summary>
    public string Reason { get; init; } = string.Empty;

    /// <summary>Up to three non-blank sample values, shortened for the mapping grid.</summary>
    public string SampleText { get; init; } = string.Empty;

    /// <summary>
    /// The hint joins confidence and reason, for example High - Header matches Email. With no
    /// confidence it shows only the reason, and with no reason only the level.
    /// </summary>
    public string Hint
    {
        get
        {
            string level = Confidence switch
            {
                MembershipGuessConfidence.High => "High",
                MembershipGuessConfidence.Medium => "Medium",
                MembershipGuessConfidence.Low => "Low",
                _ => string.Empty,
            };
            if (level.Length == 0)
                return Reason;
            if (Reason.Length == 0)
                return level;
            return level + " - " + Reason;
        }
    }
}

/// <summary>
/// Guesses which of the selected importer's fields each CSV column is, from the
/// header name and the first rows of data. A guess is a starting point, so every
/// choice here carries a reason the screen can show.
/// </summary>
public static class ImportColumnGuesser
{
    /// <summary>One guess for every column in the file, using the columns the selected importer offers.</summary>
    public static IReadOnlyList<ImportColumnGuess> Guess(ImportKind kind, MembershipCsvFile file,
        IReadOnlyDictionary<string, string>? saved = null)
    {
        List<ImportColumnGuess> guesses = new List<ImportColumnGuess>();
        // A null file gives an empty list rather than an exception.
        if (file == null)
            return guesses;

        ImportTypeInfo type = ImportCatalog.Find(kind);
        for (int column = 0; column < file.Headers.Count; column++)
        {
            // Samples are gathered down the whole column until twelve distinct, trimmed, non-blank
            // values are found. Rows too short for this column are skipped. Duplicates are
            // compared case-sensitively.
            List<string> samples = new List<string>();
            foreach (IReadOnlyList<string> row in file.Rows)
            {
                if (column >= row.Count)
                    continue;
                string cell = row[column].Trim();
                if (cell.Length == 0 || samples.Contains(cell))
                    continue;
                samples.Add(cell);
                if (samples.Count >= 12)
                    break;
            }

            string header = file.Headers[column];
            string? savedId = null;
            // Saved mappings are keyed by the normalised header, and the stored value is passed on
            // as a field id.
            if (saved != null && saved.TryGetValue(MembershipText.HeaderKey(header), out string? savedCaption))
                savedId = savedCaption;
            guesses.Add(GuessColumn(type, header, samples, savedId));
        }
        return guesses;
    }

    /// <summary>A saved mapping wins. Otherwise the name and the values are compared.</summary>
    public static ImportColumnGuess GuessColumn(ImportTypeInfo type, string header,
        IReadOnlyList<string> samples, string? savedFieldId = null)
    {
        // A null sample list is treated as empty, and a null type falls back to Giving history.
        if (samples == null)
            samples = Array.Empty<string>();
        if (type == null)
            type = ImportCatalog.Find(ImportKind.Giving);

        string sample = SampleText(samples);

        // A saved id wins outright at High confidence. An id the type lacks comes back from
        // FindField as the type's first field, which for catalog types is Skip.
        if (!string.IsNullOrEmpty(savedFieldId))
        {
            ImportFieldDefinition saved = FindField(type, savedFieldId);
            return new ImportColumnGuess
            {
                Header = header ?? string.Empty,
                FieldId = saved.Id,
                Caption = saved.Caption,
                Confidence = MembershipGuessConfidence.High,
                Reason = "Saved mapping",
                SampleText = sample,
            };
        }

        MatchHeader(type, header, out ImportFieldDefinition headerField, out int headerScore,
            out string headerReason);
        MatchValues(type, samples, out ImportFieldDefinition valueField, out int valueScore,
            out string valueReason);

        ImportFieldDefinition chosen = FindField(type, "Ignore");
        int score = 0;
        string reason = "No match";

        // Values override a matching header only when all of these hold: the header scored at
        // least 2, the values scored 3 (email or money), the values point to a different field,
        // there are at least two samples, and every sample fits, not just most. For example, a
        // Phone header in a giving file matches Cell phone, but if every sample has an email
        // shape, the column becomes Email.
        if (headerScore >= 2 && valueScore >= 3 && valueField.Id != headerField.Id
            && samples.Count >= 2 && AllMatch(samples, valueField.ValueKind))
        {
            chosen = valueField;
            score = 3;
            reason = valueReason;
        }
        else if (headerScore >= valueScore && headerScore >= 1)
        {
            chosen = headerField;
            score = headerScore;
            reason = headerReason;
        }
        else if (valueScore >= 1)
        {
            chosen = valueField;
            score = valueScore;
            reason = valueReason;
        }

        // The tag fallback needs a non-blank header, and ImportTagText.LooksLikeYesColumn decides
        // whether the values are yes-style marks. Types without a Tags field get Skip here,
        // because FindField then returns the Ignore field.
        if (score <= 0 || chosen.Id == "Ignore")
        {
            ImportFieldDefinition tags = FindField(type, "Tags");
            if (tags.Id == "Tags" && ImportTagText.LooksLikeYesColumn(samples)
                && !string.IsNullOrWhiteSpace(header))
            {
                return new ImportColumnGuess
                {
                    Header = header ?? string.Empty,
                    FieldId = "Tags",
                    Caption = tags.Caption,
                    Confidence = MembershipGuessConfidence.Medium,
                    Reason = "Yes or X marks the tag named in the header",
                    SampleText = sample,
                };
            }

            return new ImportColumnGuess
            {
                Header = header ?? string.Empty,
                FieldId = "Ignore",
                Caption = ImportCatalog.IgnoreCaption,
                Confidence = MembershipGuessConfidence.None,
                Reason = "No match",
                SampleText = sample,
            };
        }

        // A score of 3 gives High, 2 gives Medium, and anything else gives Low.
        MembershipGuessConfidence confidence = score >= 3
            ? MembershipGuessConfidence.High
            : score == 2 ? MembershipGuessConfidence.Medium : MembershipGuessConfidence.Low;
        return new ImportColumnGuess
        {
            Header = header ?? string.Empty,
            FieldId = chosen.Id,
            Caption = chosen.Caption,
            Confidence = confidence,
            Reason = reason,
            SampleText = sample,
        };
    }

    /// <summary>A strong header name wins over a weak one.</summary>
    static void MatchHeader(ImportTypeInfo type, string header, out ImportFieldDefinition field,
        out int score, out string reason)
    {
        // Every strong name across all fields is tried before any weak name, so a strong match in
        // a later field beats a weak match in an earlier one. Within each pass, the first field in
        // list order wins.
        string key = MembershipText.HeaderKey(header);
        field = FindField(type, "Ignore");
        score = 0;
        reason = string.Empty;
        // A header that normalises to nothing is left unmatched.
        if (key.Length == 0)
            return;

        foreach (ImportFieldDefinition candidate in type.Fields)
        {
            if (Contains(candidate.StrongHeaders, key))
            {
                field = candidate;
                score = 3;
                reason = "Header matches " + candidate.Caption;
                return;
            }
        }

        foreach (ImportFieldDefinition candidate in type.Fields)
        {
            if (Contains(candidate.WeakHeaders, key))
            {
                field = candidate;
                score = 2;
                reason = "Header matches " + candidate.Caption;
                return;
            }
        }
    }

    /// <summary>Looks at the first rows, and only in an order that does not guess too much.</summary>
    static void MatchValues(ImportTypeInfo type, IReadOnlyList<string> samples,
        out ImportFieldDefinition field, out int score, out string reason)
    {
        field = FindField(type, "Ignore");
        score = 0;
        reason = string.Empty;

        // Patterns are tried in a fixed order: email, money, phone, date, full name. The first
        // pattern that most samples fit, and that the type has a field for, wins. If the type
        // lacks that kind of field, the next pattern is tried.
        if (Mostly(samples, LooksLikeEmail) && TryKind(type, ImportValueKind.Email, out ImportFieldDefinition email))
        {
            field = email;
            score = 3;
            reason = "Sample values look like email";
            return;
        }
        if (Mostly(samples, LooksLikeMoney) && TryKind(type, ImportValueKind.Money, out ImportFieldDefinition money))
        {
            field = money;
            score = 3;
            reason = "Sample values look like amounts";
            return;
        }
        if (Mostly(samples, LooksLikePhone) && TryKind(type, ImportValueKind.Phone, out ImportFieldDefinition phone))
        {
            field = phone;
            score = 2;
            reason = "Sample values look like phone numbers";
            return;
        }
        if (Mostly(samples, IsDate) && TryKind(type, ImportValueKind.Date, out ImportFieldDefinition date))
        {
            field = date;
            score = 2;
            reason = "Sample values look like dates";
            return;
        }
        if (Mostly(samples, LooksLikeFullName) && TryKind(type, ImportValueKind.FullName, out ImportFieldDefinition name))
        {
            field = name;
            score = 2;
            reason = "Sample values look like full names";
        }
    }

    /// <summary>
    /// This returns the first field in list order with the given kind. If none exists, it reports
    /// false and hands back the Ignore fallback.
    /// </summary>
    static bool TryKind(ImportTypeInfo type, ImportValueKind kind, out ImportFieldDefinition field)
    {
        foreach (ImportFieldDefinition candidate in type.Fields)
        {
            if (candidate.ValueKind == kind)
            {
                field = candidate;
                return true;
            }
        }

        field = FindField(type, "Ignore");
        return false;
    }

    /// <summary>
    /// This is false for an empty list and for any kind other than email, money or phone, so only
    /// those kinds can pass this check.
    /// </summary>
    static bool AllMatch(IReadOnlyList<string> samples, ImportValueKind kind)
    {
        if (samples.Count == 0)
            return false;
        foreach (string value in samples)
        {
            bool ok = kind switch
            {
                ImportValueKind.Email => LooksLikeEmail(value),
                ImportValueKind.Money => LooksLikeMoney(value),
                ImportValueKind.Phone => LooksLikePhone(value),
                _ => false,
            };
            if (!ok)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Both sides go through MembershipText.HeaderKey, so catalog names are compared in the same
    /// normalised form as the file's header.
    /// </summary>
    static bool Contains(string[] keys, string key)
    {
        if (keys == null)
            return false;
        foreach (string candidate in keys)
        {
            if (MembershipText.HeaderKey(candidate) == key)
                return true;
        }
        return false;
    }

    /// <summary>
    /// This never returns null. It falls back to the type's first field, or to a new Ignore field
    /// if the list is empty.
    /// </summary>
    static ImportFieldDefinition FindField(ImportTypeInfo type, string id)
    {
        foreach (ImportFieldDefinition field in type.Fields)
        {
            if (field.Id == id)
                return field;
        }
        if (type.Fields.Count > 0)
            return type.Fields[0];
        return new ImportFieldDefinition
        {
            Id = "Ignore",
            Caption = ImportCatalog.IgnoreCaption,
        };
    }

    static bool IsDate(string value)
    {
        return ImportDates.TryParse(value, out _);
    }

    /// <summary>
    /// True when at least 60 percent pass: with 5 samples, 3 passes give 15 &gt;= 15. With 12
    /// samples, 8 are needed, since 7 give 35 &lt; 36.
    /// </summary>
    static bool Mostly(IReadOnlyList<string> samples, Func<string, bool> test)
    {
        if (samples.Count == 0)
            return false;
        int passes = 0;
        foreach (string value in samples)
        {
            if (test(value))
                passes++;
        }
        return passes * 5 >= samples.Count * 3;
    }

    static bool LooksLikeEmail(string value)
    {
        int at = value.IndexOf('@');
        if (at <= 0 || at >= value.Length - 1)
            return false;
        if (value.IndexOf(' ') >= 0)
            return false;
        int dot = value.IndexOf('.', at + 1);
        return dot > at + 1 && dot < value.Length - 1;
    }

    /// <summary>
    /// One leading dollar sign is removed, then exactly two decimals are required, with or without
    /// thousands commas. $1,234.50 and 1234.50 pass; 12.5 and 1,234 fail.
    /// </summary>
    static bool LooksLikeMoney(string value)
    {
        string trimmed = value.Trim();
        if (trimmed.StartsWith("$", StringComparison.Ordinal))
            trimmed = trimmed.Substring(1).Trim();
        return Regex.IsMatch(trimmed, @"^\d{1,3}(,\d{3})*(\.\d{2})$")
            || Regex.IsMatch(trimmed, @"^\d+\.\d{2}$");
    }

    /// <summary>
    /// Five digits, or five then a dash and four, are rejected first. Otherwise only digits, white
    /// space and + ( ) - . / may appear, and the digit count must be 7 to 15, so (555) 123-4567
    /// passes with 10 digits.
    /// </summary>
    static bool LooksLikePhone(string value)
    {
        string trimmed = value.Trim();
        if (Regex.IsMatch(trimmed, @"^\d{5}(-\d{4})?$"))
            return false;

        int digits = 0;
        foreach (char c in value)
        {
            if (char.IsDigit(c))
            {
                digits++;
                continue;
            }
            if (char.IsWhiteSpace(c) || "+()-./".IndexOf(c) >= 0)
                continue;
            return false;
        }
        return digits >= 7 && digits <= 15;
    }

    /// <summary>
    /// The value needs two to five space-separated parts, each with a letter, and no digits or @
    /// anywhere.
    /// </summary>
    static bool LooksLikeFullName(string value)
    {
        if (value.IndexOf('@') >= 0)
            return false;
        foreach (char c in value)
        {
            if (char.IsDigit(c))
                return false;
        }

        string[] parts = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2 || parts.Length > 5)
            return false;
        foreach (string part in parts)
        {
            if (!part.Any(char.IsLetter))
                return false;
        }
        return true;
    }

    /// <summary>Up to three of the non-blank values, shortened so the grid stays readable.</summary>
    static string SampleText(IReadOnlyList<string> samples)
    {
        // Only the first three values are shown, and anything over 40 characters is cut to 37 plus
        // ..., which makes 40.
        List<string> shown = new List<string>();
        foreach (string value in samples)
        {
            if (shown.Count == 3)
                break;
            string text = value.Length > 40 ? value.Substring(0, 37) + "..." : value;
            shown.Add(text);
        }
        return string.Join(" | ", shown);
    }
}
