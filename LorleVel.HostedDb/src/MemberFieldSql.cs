/*
 * Rewrites SQL statements and their named parameters so that columns which MemberColumnPolicy
 * counts as member information are written encrypted and matched through blind-index columns,
 * using regular expressions over the statement text rather than a parser. Rewrite is the entry
 * point. It normalizes parameter names and lets passthrough statements and unrecognized kinds
 * through unchanged. It then turns SELECT LIKEs on information columns into in-memory filters,
 * encrypts INSERT, REPLACE and UPDATE SET values while adding blind-index columns, and swaps WHERE
 * equality on information columns for blind-index equality. A snapshot of the incoming parameters
 * keeps plaintext readable after ciphertext replaces it. The Like method then applies the returned
 * filters to rows.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace LorleVel.HostedDb;

public static class MemberFieldSql
{
    /// <summary>
    /// Only letters count, so a statement starting with a comment or parenthesis yields an empty
    /// word and is not passthrough.
    /// </summary>
    private static readonly Regex LeadingWord = new(@"^[A-Za-z]+", RegexOptions.CultureInvariant);
    /// <summary>
    /// The column may be qualified and backticked; the right side must be a named parameter or a
    /// single-quoted literal with '' escapes, so a LIKE against a column or a function call is not
    /// matched and stays as written.
    /// </summary>
    private static readonly Regex LikePattern = new(
        @"(?<col>(?:`?[A-Za-z_][\w]*`?\s*\.\s*)?`?[A-Za-z_][\w]*`?)\s+(?<not>NOT\s+)?LIKE\s+(?<rhs>@\w+|'(?:''|[^'])*')",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private static readonly Regex LowerTrim = new(
        @"LOWER\s*\(\s*TRIM\s*\(\s*(?:IFNULL\s*\(\s*)?(?<col>(?:`?[A-Za-z_][\w]*`?\s*\.\s*)?`?[A-Za-z_][\w]*`?)(?:\s*,\s*(?:''|""""))?\s*\)+\s*=\s*LOWER\s*\(\s*(?<trim>TRIM\s*\(\s*)?(?<rhs>@\w+|'(?:''|[^'])*')\s*\)(?(trim)\s*\))",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    /// <summary>
    /// The right side is a named parameter, a quoted literal or an optionally negative decimal
    /// number; the column pattern needs a leading letter or underscore, so a generated 1=1 is never
    /// matched.
    /// </summary>
    private static readonly Regex Equality = new(
        @"(?<col>(?:`?[A-Za-z_][\w]*`?\s*\.\s*)?`?[A-Za-z_][\w]*`?)\s*(?<op>=)\s*(?<rhs>@\w+|'(?:''|[^'])*'|-?\d+(?:\.\d+)?)",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    /// <summary>
    /// The column group ends at the first ')'; the value group skips quoted text and balanced
    /// parentheses, so a function call stays inside the value list.
    /// </summary>
    private static readonly Regex InsertShape = new(
        @"\b(?:INSERT|REPLACE)\s+(?:IGNORE\s+)?INTO\s+`?(?<table>[A-Za-z_][\w]*)`?\s*\((?<cols>.*?)\)\s*VALUES\s*\((?<vals>(?:'(?:''|\\.|[^'\\])*'|[^()']|\((?<depth>)|\)(?<-depth>))*(?(depth)(?!)))\)",
        RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
    /// <summary>
    /// Lazily takes everything after the first SET up to the first WHERE, or to the end of the
    /// statement when there is none.
    /// </summary>
    private static readonly Regex UpdateSet = new(
        @"\bSET\b(?<set>.*?)(?=\bWHERE\b|$)",
        RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);

    /// <summary>
    /// A null statement is treated as empty. Any mention of information_schema, wherever it
    /// appears, makes the statement passthrough; otherwise the leading keyword decides, e.g. "
    /// show tables" gives SHOW and true.
    /// </summary>
    public static bool IsPassthrough(string sql)
    {
        var text = sql ?? string.Empty;
        if (text.Contains("information_schema", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var word = LeadingWord.Match(text.TrimStart()).Value.ToUpperInvariant();
        return word is "CREATE" or "ALTER" or "DROP" or "SHOW" or "SET" or "USE" or "DESCRIBE" or "DESC"
            or "BEGIN" or "COMMIT" or "ROLLBACK" or "SAVEPOINT" or "START" or "TRUNCATE" or "RENAME"
            or "OPTIMIZE" or "ANALYZE" or "REVOKE" or "GRANT" or "LOCK" or "UNLOCK" or "CALL" or "FLUSH";
    }

    /// <summary>
    /// Returns the leading DML keyword in upper case, or an empty string for anything else, such as
    /// a statement opening with WITH, which Rewrite then leaves untouched.
    /// </summary>
    public static string Kind(string sql)
    {
        var match = Regex.Match((sql ?? string.Empty).TrimStart(), @"^(INSERT|REPLACE|UPDATE|DELETE|SELECT)\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        return match.Success ? match.Groups[1].Value.ToUpperInvariant() : string.Empty;
    }

    /// <summary>
    /// Decides from column names alone: the policy is asked with no data type and no schema. INSERT
    /// and REPLACE use the column list, and UPDATE uses the SET targets.
    /// </summary>
    public static bool WritesInformation(string sql)
    {
        var kind = Kind(sql);
        if (kind is not ("INSERT" or "REPLACE" or "UPDATE"))
        {
            return false;
        }

        foreach (var name in TargetColumns(sql ?? string.Empty, kind))
        {
            if (MemberColumnPolicy.IsInformation(name, null))
            {
                return true;
            }
        }

        return false;
    }

    public static MemberFieldRewrite Rewrite(string sql, IReadOnlyDictionary<string, object>? named,
        IMemberSchema? schema, MemberFieldKeys? keys)
    {
        if (keys is null)
        {
            throw new MemberFieldException("The member data key is not on this PC.");
        }

        var parameters = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        if (named is not null)
        {
            foreach (var pair in named)
            {
                var key = pair.Key.StartsWith('@') ? pair.Key : "@" + pair.Key;
                parameters[key] = pair.Value;
            }
        }

        var text = sql ?? string.Empty;
        if (IsPassthrough(text))
        {
            // Even unchanged statements return the normalized parameter copy, never the caller's
            // dictionary.
            return Finish(text, parameters, Array.Empty<MemberFieldLikeFilter>());
        }

        var kind = Kind(text);
        if (kind.Length == 0)
        {
            return Finish(text, parameters, Array.Empty<MemberFieldLikeFilter>());
        }

        // Snapshot taken before any encryption: the insert and update steps overwrite entries in
        // parameters with ciphertext, and the WHERE step and LIKE filters must still read the
        // plaintext for the same names.
        var originals = new Dictionary<string, object?>(parameters, StringComparer.OrdinalIgnoreCase);
        // Checked before any rewriting, and NOT LIKE counts too, since no row filter can follow a
        // write.
        if ((kind is "UPDATE" or "DELETE") && HasInformationLike(text, schema))
        {
            throw new MemberFieldException("Member field encryption cannot apply LIKE on an update or delete.");
        }

        var filters = new List<MemberFieldLikeFilter>();
        if (kind == "SELECT")
        {
            // Only SELECT produces LIKE filters; the caller must apply them to the returned rows.
            text = ReplaceLikes(text, schema, originals, filters);
        }

        if (kind is "INSERT" or "REPLACE")
        {
            text = RewriteInsert(text, schema, keys, parameters, originals);
        }
        else if (kind == "UPDATE")
        {
            text = RewriteUpdateSet(text, schema, keys, parameters, originals);
        }

        // Runs for every recognized kind, after the value rewrites, so a WHERE inside an INSERT
        // ... SELECT is rewritten as well.
        text = RewriteWhere(text, schema, keys, parameters, originals);
        return Finish(text, parameters, filters);
    }

    /// <summary>
    /// Translates a SQL LIKE pattern into an anchored regular expression: % becomes .*, _ becomes
    /// ., and a backslash makes the next character literal, while a trailing lone backslash is
    /// itself literal. Matching ignores case, and Singleline lets % span line breaks. Example:
    /// "a\_%" becomes ^a_.*$, matching "a_bc" but not "abc".
    /// </summary>
    public static bool Like(string text, string pattern)
    {
        var value = text ?? string.Empty;
        var builder = new StringBuilder("^");
        var raw = pattern ?? string.Empty;
        for (var i = 0; i < raw.Length; i++)
        {
            var c = raw[i];
            if (c == '\\' && i + 1 < raw.Length)
            {
                builder.Append(Regex.Escape(raw[i + 1].ToString()));
                i++;
            }
            else if (c == '%')
            {
                builder.Append(".*");
            }
            else if (c == '_')
            {
                builder.Append('.');
            }
            else
            {
                builder.Append(Regex.Escape(c.ToString()));
            }
        }
        builder.Append('$');
        return Regex.IsMatch(value, builder.ToString(),
            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
    }

    private static MemberFieldRewrite Finish(string sql, Dictionary<string, object?> parameters,
        IReadOnlyList<MemberFieldLikeFilter> filters)
    {
        return new MemberFieldRewrite
        {
            Sql = sql,
            Parameters = parameters,
            LikeFilters = filters,
        };
    }

    /// <summary>
    /// NOT LIKE matches count here as well, since the not group is not inspected.
    /// </summary>
    private static bool HasInformationLike(string sql, IMemberSchema? schema)
    {
        foreach (Match match in LikePattern.Matches(sql))
        {
            if (TryInformation(match.Groups["col"].Value, schema, out _, out _, out _))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each positive LIKE on an information column is replaced by 1=1, which keeps the surrounding
    /// AND chain valid, and its column and plaintext pattern are recorded as a filter. A null or
    /// missing parameter yields an empty pattern. NOT LIKE and LIKEs on other columns are left as
    /// written.
    /// </summary>
    private static string ReplaceLikes(string sql, IMemberSchema? schema,
        Dictionary<string, object?> originals, List<MemberFieldLikeFilter> filters)
    {
        return LikePattern.Replace(sql, match =>
        {
            if (match.Groups["not"].Success || !TryInformation(match.Groups["col"].Value, schema, out _, out var column, out _))
            {
                return match.Value;
            }
            // The filter can only narrow the rows the SQL returns, so it cannot stand in for a LIKE
            // beside an OR, nor for one that a LIMIT counts rows past; such statements are refused.
            if (UnderOr(sql, match.Index) || IndexOfWord(sql, "LIMIT") >= 0)
            {
                throw new MemberFieldException("Member field encryption cannot apply LIKE beside OR or with LIMIT.");
            }
            filters.Add(new MemberFieldLikeFilter
            {
                Column = column,
                Pattern = ReadText(match.Groups["rhs"].Value, originals),
            });
            return "1=1";
        });
    }

    /// <summary>
    /// Reads the table, the column list and the first value list after VALUES, pairs them by
    /// position up to the shorter list, and ignores surplus entries on either side.
    /// </summary>
    private static string RewriteInsert(string sql, IMemberSchema? schema, MemberFieldKeys keys,
        Dictionary<string, object?> parameters, Dictionary<string, object?> originals)
    {
        var match = InsertShape.Match(sql);
        if (!match.Success)
        {
            return sql;
        }

        var table = match.Groups["table"].Value;
        var columns = SplitList(match.Groups["cols"].Value);
        var values = SplitList(match.Groups["vals"].Value);
        var count = Math.Min(columns.Count, values.Count);
        var extraColumns = new List<string>();
        var extraValues = new List<string>();
        for (var i = 0; i < count; i++)
        {
            var column = MemberColumnPolicy.Unwrap(columns[i]);
            if (!IsInformationNamed(table, column, schema, out var hasBlind, out var binary))
            {
                continue;
            }

            // The plaintext comes from the snapshot, a quoted literal or a number; only a named
            // parameter gets its bound value replaced with ciphertext, while literal text stays in
            // the SQL as written.
            var value = ReadParameter(values[i], originals);
            if (values[i].StartsWith('@'))
            {
                parameters[Normalize(values[i])] = EncryptValue(column, value, binary, keys);
            }

            // A blind index needs a blind column for this table in the schema and a non-binary
            // column. A value that is already an envelope is skipped, because its plaintext is not
            // at hand.
            if (hasBlind && !binary && !IsEnvelopeValue(value))
            {
                // Yields @bidx_email, or @bidx_email_2 and so on when that name is already taken.
                var blindName = UniqueParameter(parameters, "@bidx_" + column);
                parameters[blindName] = MemberFieldCipher.BlindIndex(keys, column,
                    MemberFieldCipher.Canonical(column, value));
                extraColumns.Add(MemberColumnPolicy.BlindColumn(column));
                extraValues.Add(blindName);
            }
        }

        if (extraColumns.Count == 0)
        {
            return sql;
        }

        // Both groups are trimmed at the end and extended, e.g. (email) VALUES (@e) becomes
        // (email, plus the blind column) VALUES (@e, @bidx_email).
        var columnText = match.Groups["cols"].Value.TrimEnd() + ", " + string.Join(", ", extraColumns);
        var valueText = match.Groups["vals"].Value.TrimEnd() + ", " + string.Join(", ", extraValues);
        var colStart = match.Groups["cols"].Index;
        var colLen = match.Groups["cols"].Length;
        var valStart = match.Groups["vals"].Index;
        var valLen = match.Groups["vals"].Length;
        // All four indexes come from the original string, so the pieces are cut from it in order
        // and joined once.
        return sql[..colStart] + columnText + sql[(colStart + colLen)..valStart] + valueText + sql[(valStart + valLen)..];
    }

    /// <summary>
    /// No table is passed to the schema lookup, so a column of that name in any table decides
    /// whether it is information and whether a blind column exists.
    /// </summary>
    private static string RewriteUpdateSet(string sql, IMemberSchema? schema, MemberFieldKeys keys,
        Dictionary<string, object?> parameters, Dictionary<string, object?> originals)
    {
        var match = UpdateSet.Match(sql);
        if (!match.Success)
        {
            return sql;
        }

        var setText = match.Groups["set"].Value;
        var parts = SplitList(setText);
        var extra = new List<string>();
        for (var i = 0; i < parts.Count; i++)
        {
            if (!TryAssignment(parts[i], out var column, out var rhs))
            {
                continue;
            }
            if (!IsInformationNamed(null, column, schema, out var hasBlind, out var binary))
            {
                continue;
            }

            var value = ReadParameter(rhs, originals);
            if (rhs.StartsWith('@'))
            {
                parameters[Normalize(rhs)] = EncryptValue(column, value, binary, keys);
            }

            if (hasBlind && !binary && !IsEnvelopeValue(value))
            {
                var blindName = UniqueParameter(parameters, "@bidx_" + column);
                parameters[blindName] = MemberFieldCipher.BlindIndex(keys, column,
                    MemberFieldCipher.Canonical(column, value));
                extra.Add(MemberColumnPolicy.BlindColumn(column) + " = " + blindName);
            }
        }

        if (extra.Count == 0)
        {
            return sql;
        }

        // The SET text ends just before WHERE or at the end of the statement, so the extra
        // assignments land before any WHERE clause, a space apart from it.
        var replacement = setText.TrimEnd() + ", " + string.Join(", ", extra) + " ";
        return sql[..match.Groups["set"].Index] + replacement + sql[(match.Groups["set"].Index + match.Groups["set"].Length)..];
    }

    /// <summary>
    /// Everything from the first whole-word WHERE onward is rewritten, including any later clauses
    /// or subqueries in that tail; statements without WHERE are returned unchanged.
    /// </summary>
    private static string RewriteWhere(string sql, IMemberSchema? schema, MemberFieldKeys keys,
        Dictionary<string, object?> parameters, Dictionary<string, object?> originals)
    {
        var whereAt = IndexOfWord(sql, "WHERE");
        if (whereAt < 0)
        {
            return sql;
        }

        var prefix = sql[..whereAt];
        var tail = sql[whereAt..];
        // LowerTrim runs first; its output, "blind column = @bidx_...", is then scanned by
        // Equality too and rewritten again only if the policy counts that blind column as
        // information.
        tail = LowerTrim.Replace(tail, match => BlindComparison(
            match.Groups["col"].Value, match.Groups["rhs"].Value, schema, keys, parameters, originals, match.Value));
        tail = Equality.Replace(tail, match =>
        {
            // A match whose column starts right after '!', '<' or '>' is returned unchanged.
            if (match.Index > 0 && (tail[match.Index - 1] == '!' || tail[match.Index - 1] == '<' || tail[match.Index - 1] == '>'))
            {
                return match.Value;
            }
            return BlindComparison(match.Groups["col"].Value, match.Groups["rhs"].Value, schema, keys, parameters,
                originals, match.Value);
        });
        return prefix + tail;
    }

    private static string BlindComparison(string rawColumn, string rhs, IMemberSchema? schema,
        MemberFieldKeys keys, Dictionary<string, object?> parameters, Dictionary<string, object?> originals,
        string originalText)
    {
        if (!TryInformation(rawColumn, schema, out var qualifier, out var column, out _))
        {
            return originalText;
        }
        var value = ReadParameter(rhs, originals);
        if (IsEnvelopeValue(value))
        {
            return originalText;
        }
        var blindName = UniqueParameter(parameters, "@bidx_" + column);
        parameters[blindName] = MemberFieldCipher.BlindIndex(keys, column, MemberFieldCipher.Canonical(column, value));
        return (string.IsNullOrEmpty(qualifier) ? MemberColumnPolicy.BlindColumn(column) : qualifier + MemberColumnPolicy.BlindColumn(column))
               + " = " + blindName;
    }

    /// <summary>
    /// Splits an optional qualifier off the raw column, e.g. `m`.`email` trims to m`.`email, whose
    /// last dot gives the qualifier "m." once backticks are removed. The qualifier is mapped to a
    /// table name before the schema lookup.
    /// </summary>
    private static bool TryInformation(string rawColumn, IMemberSchema? schema,
        out string qualifier, out string column, out bool binary)
    {
        qualifier = string.Empty;
        column = MemberColumnPolicy.Unwrap(rawColumn);
        binary = false;

        var raw = rawColumn.Trim().Trim('`');
        var dot = raw.LastIndexOf('.');
        if (dot > 0)
        {
            qualifier = raw[..(dot + 1)].Replace("`", string.Empty, StringComparison.Ordinal);
        }
        var table = TableOf(qualifier, schema);
        return IsInformationNamed(table, column, schema, out _, out binary);
    }

    /// <summary>
    /// binary starts from the name heuristic and is refined by the first schema column with this
    /// name and table; hasBlind is set when the schema holds the matching blind column. With no
    /// table given, any table matches, and with no schema the policy sees a null data type.
    /// </summary>
    private static bool IsInformationNamed(string? table, string column, IMemberSchema? schema,
        out bool hasBlind, out bool binary)
    {
        hasBlind = false;
        binary = MemberColumnPolicy.LikelyBinary(column);
        string? dataType = null;
        if (schema is not null)
        {
            foreach (var info in schema.Columns)
            {
                if (!info.Name.Equals(column, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(table) && !info.Table.Equals(table, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                dataType = info.DataType;
                binary = MemberColumnPolicy.IsBinaryType(info.DataType) || MemberColumnPolicy.LikelyBinary(column);
                break;
            }

            var blind = MemberColumnPolicy.BlindColumn(column);
            foreach (var info in schema.Columns)
            {
                if (!info.Name.Equals(blind, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(table) && !info.Table.Equals(table, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                hasBlind = true;
                break;
            }
        }

        return MemberColumnPolicy.IsInformation(column, dataType);
    }

    /// <summary>
    /// Strips the trailing dot and returns the schema's spelling of a matching table. An alias not
    /// in the schema comes back as written, so the later lookups filtered by that table find no
    /// column.
    /// </summary>
    private static string? TableOf(string qualifier, IMemberSchema? schema)
    {
        if (string.IsNullOrEmpty(qualifier))
        {
            return null;
        }
        var name = qualifier.TrimEnd('.');
        if (schema is null)
        {
            return name;
        }
        foreach (var info in schema.Columns)
        {
            if (info.Table.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return info.Table;
            }
        }
        return name;
    }

    /// <summary>
    /// Null and DBNull pass through unchanged. Byte arrays are encrypted as bytes only for binary
    /// columns; every other value is first turned into text.
    /// </summary>
    private static object? EncryptValue(string column, object? value, bool binary, MemberFieldKeys keys)
    {
        if (value is null || value is DBNull)
        {
            return value;
        }
        if (binary && value is byte[] bytes)
        {
            return MemberFieldCipher.EncryptBytes(bytes, keys);
        }
        return MemberFieldCipher.Encrypt(MemberFieldCipher.PlainText(value), keys);
    }

    private static bool IsEnvelopeValue(object? value)
    {
        return value is string text && MemberFieldCipher.IsEnvelope(text);
    }

    /// <summary>
    /// A parameter not in the snapshot reads as null. A quoted literal loses its outer quotes and
    /// has '' unescaped, e.g. 'O''Brien' gives O'Brien. A number parses to decimal, and anything
    /// else is returned as trimmed text.
    /// </summary>
    private static object? ReadParameter(string rhs, Dictionary<string, object?> originals)
    {
        var trimmed = rhs.Trim();
        if (trimmed.StartsWith('@'))
        {
            return originals.TryGetValue(Normalize(trimmed), out var value) ? value : null;
        }
        if (trimmed.Length >= 2 && trimmed.StartsWith('\''))
        {
            return trimmed[1..^1].Replace("''", "'", StringComparison.Ordinal);
        }
        if (decimal.TryParse(trimmed, NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
        {
            return number;
        }
        return trimmed;
    }

    private static string ReadText(string rhs, Dictionary<string, object?> originals)
    {
        var value = ReadParameter(rhs, originals);
        return value is null or DBNull ? string.Empty : MemberFieldCipher.PlainText(value);
    }

    private static string Normalize(string name)
    {
        var clean = name.Trim();
        return clean.StartsWith('@') ? clean : "@" + clean;
    }

    /// <summary>
    /// Tries the preferred name, then suffixes _2 to _999, then _x.
    /// </summary>
    private static string UniqueParameter(Dictionary<string, object?> parameters, string preferred)
    {
        var name = Normalize(preferred);
        if (!parameters.ContainsKey(name))
        {
            return name;
        }
        for (var i = 2; i < 1000; i++)
        {
            var candidate = name + "_" + i.ToString(CultureInfo.InvariantCulture);
            if (!parameters.ContainsKey(candidate))
            {
                return candidate;
            }
        }
        return name + "_x";
    }

    private static bool TryAssignment(string assignment, out string column, out string rhs)
    {
        column = string.Empty;
        rhs = string.Empty;
        var eq = assignment.IndexOf('=');
        if (eq <= 0)
        {
            return false;
        }
        column = MemberColumnPolicy.Unwrap(assignment[..eq]);
        rhs = assignment[(eq + 1)..].Trim();
        return column.Length > 0 && rhs.Length > 0;
    }

    /// <summary>
    /// Uses the same regexes as the rewrites, so WritesInformation sees exactly the columns the
    /// rewrites would inspect.
    /// </summary>
    private static List<string> TargetColumns(string sql, string kind)
    {
        var names = new List<string>();
        if (kind is "INSERT" or "REPLACE")
        {
            var match = InsertShape.Match(sql);
            if (!match.Success)
            {
                return names;
            }
            foreach (var raw in SplitList(match.Groups["cols"].Value))
            {
                names.Add(MemberColumnPolicy.Unwrap(raw));
            }
            return names;
        }

        var set = UpdateSet.Match(sql);
        if (!set.Success)
        {
            return names;
        }
        foreach (var part in SplitList(set.Groups["set"].Value))
        {
            if (TryAssignment(part, out var column, out _))
            {
                names.Add(column);
            }
        }
        return names;
    }

    private static List<string> SplitList(string text)
    {
        var parts = new List<string>();
        var sb = new StringBuilder();
        var depth = 0;
        var single = false;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (c == '\'' && !single)
            {
                single = true;
                sb.Append(c);
                continue;
            }
            if (c == '\'' && single)
            {
                sb.Append(c);
                if (i + 1 < text.Length && text[i + 1] == '\'')
                {
                    sb.Append('\'');
                    i++;
                    continue;
                }
                single = false;
                continue;
            }
            if (!single)
            {
                if (c == '(' || c == ')')
                {
                    depth += c == '(' ? 1 : -1;
                    sb.Append(c);
                    continue;
                }
            }
            if (!single && depth == 0 && c == ',')
            {
                parts.Add(sb.ToString().Trim());
                sb.Clear();
                continue;
            }
            sb.Append(c);
        }
        if (sb.Length > 0)
        {
            parts.Add(sb.ToString().Trim());
        }
        return parts;
    }

    /// <summary>
    /// Returns the index of the first case-insensitive whole-word occurrence, or -1. The word
    /// becomes part of a regular expression, so callers pass plain letters.
    /// </summary>
    private static int IndexOfWord(string sql, string word)
    {
        var match = Regex.Match(sql, @"\b" + word + @"\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        return match.Success ? match.Index : -1;
    }

    /// <summary>
    /// Whether an OR stands in the same parentheses as the text at the index or in any that hold
    /// them; an OR in quoted text or in parentheses beside them does not count.
    /// </summary>
    private static bool UnderOr(string sql, int at)
    {
        // Records a parenthesis depth for each character, or -1 inside quoted text. An OR counts
        // when its depth equals the lowest depth on the span between it and the index. For "a LIKE
        // @p AND (b=1 OR c=2)" the OR sits at depth 1 but the span dips to 0, so it does not
        // count; for "(a LIKE @p OR b=1)" both sit at 1, so it counts.
        var depths = new int[sql.Length];
        var depth = 0;
        var single = false;
        for (var i = 0; i < sql.Length; i++)
        {
            if (sql[i] == '\'')
            {
                // A doubled quote toggles twice and so leaves the state unchanged.
                single = !single;
            }
            else if (!single && (sql[i] == '(' || sql[i] == ')'))
            {
                depth += sql[i] == '(' ? 1 : -1;
            }
            depths[i] = single ? -1 : depth;
        }
        foreach (Match word in Regex.Matches(sql, @"\bOR\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
        {
            var low = int.MaxValue;
            for (var i = Math.Min(at, word.Index); i <= Math.Max(at, word.Index); i++)
            {
                if (depths[i] >= 0) low = Math.Min(low, depths[i]);
            }
            if (depths[word.Index] == low)
            {
                return true;
            }
        }
        return false;
    }
}
