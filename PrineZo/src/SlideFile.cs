/*
 * Parses slide files written in a small YAML subset into a tree of SlideYamlMap, SlideYamlList and
 * SlideYamlScalar nodes, and supplies the wording for the messages that parsing and checking
 * report. SlideYaml.Parse normalizes line endings and drops tabbed, document-marker, comment-only
 * and blank lines. It records each remaining line's indent, then ParseBlock, ParseMap and
 * ParseList walk that list with one index passed by ref, each consuming lines at a single indent.
 * Values written after a key or dash go through ParseFlow, which handles quoted text and inline {
 * } and [ ] forms. Syntax problems are collected as SlideDiagnostic errors next to whatever tree
 * could be built, and SlideTexts looks up translated wording with an English fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PrineZo
{
    /// <summary>Wording for messages the slide parser and checker return. Parsing makes no windows.</summary>
    public static class SlideTexts
    {
        /// <summary>
        /// Fill("SlideFile_V07", "Two fields are named '{0}'.", "title") with no translation gives
        /// "Two fields are named 'title'.".
        /// </summary>
        private static string Fill(string key, string english, params string[] args)
        {
            string text = Strings.Get(key);
            // Strings.Get returns the key itself when no translation has it; the English text is used then.
            if (string.IsNullOrWhiteSpace(text) || text == key)
            {
                text = english;
            }
            // With no arguments the text is returned unformatted, so braces in it are left as
            // written.
            return args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }

        public static string Format(string format)
        {
            return Fill("SlideFile_V01",
                "This slide file is format {0}. LorleVel™ reads slide/1. Please update LorleVel™ or the file.",
                format);
        }

        public static string NeedName()
        {
            return Fill("SlideFile_V02", "The slide needs a name.");
        }

        public static string MissingPptx(string baseName, string purpose)
        {
            return Fill("SlideFile_V03",
                "Can't find {0}.pptx next to {0}.slide in slides/{1}.", baseName, purpose);
        }

        public static string BadFileName()
        {
            return Fill("SlideFile_V04",
                "Use lowercase letters, numbers and hyphens, up to 40 characters.");
        }

        public static string Unknown(int line, string word, string closest)
        {
            return Fill("SlideFile_V05",
                "Line {0}: '{1}' isn't a slide keyword. Did you mean '{2}'?",
                line.ToString(), word, closest);
        }

        public static string BadType(string field)
        {
            return Fill("SlideFile_V06Type",
                "Field '{0}': type must be text, number, date or image.", field);
        }

        public static string BadSource(string field)
        {
            return Fill("SlideFile_V06Source",
                "Field '{0}': source must be manual, group, calendar, date-rule, sermon, headcount or ai-background.", field);
        }

        public static string DuplicateField(string field)
        {
            return Fill("SlideFile_V07", "Two fields are named '{0}'.", field);
        }

        public static string MissingBox(string box)
        {
            return Fill("SlideFile_V08", "The slide has no box named '{0}'.", box);
        }

        public static string OffSlide(string field)
        {
            return Fill("SlideFile_V09", "Field '{0}' is placed off the slide.", field);
        }

        public static string NeedAnchor(string field)
        {
            return Fill("SlideFile_NeedAnchor",
                "Field '{0}' needs a box or a place on the slide.", field);
        }

        public static string MissingGroup(string group, string matches)
        {
            return Fill("SlideFile_V10",
                "There is no group named '{0}'. Close matches: {1}.", group, matches);
        }

        public static string NeedPrompt(string field)
        {
            return Fill("SlideFile_V11",
                "Field '{0}' needs a prompt so we can ask for it.", field);
        }

        public static string MissingBackground(string path)
        {
            return Fill("SlideFile_V12", "Background file not found: {0}.", path);
        }

        public static string BackgroundChoice()
        {
            return Fill("SlideFile_V12Choice",
                "Background uses a tag or a file, not both.");
        }

        public static string BadMonth(string key)
        {
            return Fill("SlideFile_V13", "'{0}' isn't a month.", key);
        }

        public static string Shrink(int weeks, int percent)
        {
            return Fill("SlideFile_V14",
                "Not all {0} weeks fit. Text was shrunk to {1}%. Check this slide.",
                weeks.ToString(), percent.ToString());
        }

        public static string GroupCount(string group, string when, int count, int min, int max)
        {
            // The key is chosen by count: count 1 with min 2 and max 3 uses the singular form "G
            // on W has 1 worker (expected 2–3)." Any other count, including 0, uses the plural
            // form.
            return count == 1
                ? Fill("SlideFile_V15One",
                    "{0} on {1} has 1 worker (expected {2}–{3}).", group, when, min.ToString(), max.ToString())
                : Fill("SlideFile_V15Many",
                    "{0} on {1} has {2} workers (expected {3}–{4}).",
                    group, when, count.ToString(), min.ToString(), max.ToString());
        }

        public static string Required(string slide, string prompt)
        {
            return Fill("SlideFile_V16", "{0}: {1} is required.", slide, prompt);
        }

        public static string TooLong(string field, int count)
        {
            return Fill("SlideFile_V17", "{0} is {1} characters. It may not fit.", field, count.ToString());
        }

        public static string SermonDate(string sermon, string deck)
        {
            return Fill("SlideFile_V18",
                "The sermon form is dated {0}, but this deck is for {1}. Use it anyway?", sermon, deck);
        }

        public static string Tabs(int line)
        {
            return Fill("SlideFile_V19Tabs", "Line {0}: use spaces, not tabs.", line.ToString());
        }

        public static string YesNo(int line)
        {
            return Fill("SlideFile_V19Yes", "Line {0}: Write yes or no.", line.ToString());
        }

        public static string Purpose(string baseName)
        {
            return Fill("SlideFile_V20",
                "Put {0}.slide in a purpose folder, such as slides/announcements.", baseName);
        }

        public static string AiStub()
        {
            return Fill("SlideFile_AiStub",
                "No picture provider is set up. A picture was not suggested.");
        }

        public static string AiOff()
        {
            return Fill("SlideFile_AiOff", "Slide pictures are turned off for this church.");
        }

        public static string PhoneInbox()
        {
            return Fill("SlideFile_PhoneInbox",
                "The phone file waits in the inbox until it has a tag.");
        }
    }

    /// <summary>A node in the small YAML subset a slide file uses.</summary>
    public abstract class SlideYamlNode
    {
        /// <summary>
        /// The 1-based line of the source file where the node starts, used to place diagnostics.
        /// </summary>
        public int Line { get; init; }
    }

    public sealed class SlideYamlScalar : SlideYamlNode
    {
        public string Value { get; init; } = string.Empty;
    }

    public sealed class SlideYamlList : SlideYamlNode
    {
        public IReadOnlyList<SlideYamlNode> Items { get; init; } = Array.Empty<SlideYamlNode>();
    }

    public readonly struct SlideYamlEntry
    {
        public string Key { get; init; }
        /// <summary>
        /// This is the key's line. For a block value it differs from Value.Line, which is the line
        /// where the nested block starts.
        /// </summary>
        public int Line { get; init; }
        public SlideYamlNode Value { get; init; }
    }

    public sealed class SlideYamlMap : SlideYamlNode
    {
        public IReadOnlyList<SlideYamlEntry> Entries { get; init; } = Array.Empty<SlideYamlEntry>();

        /// <summary>
        /// The scan is linear and the first matching entry wins when a key repeats. On a miss it
        /// returns false with an empty scalar, so value is never null.
        /// </summary>
        public bool Try(string key, out SlideYamlNode value)
        {
            foreach (SlideYamlEntry entry in Entries)
            {
                if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                {
                    value = entry.Value;
                    return true;
                }
            }
            value = new SlideYamlScalar();
            return false;
        }
    }

    public sealed class SlideYamlParse
    {
        /// <summary>
        /// Root is null when the file had no lines or did not start with a map. Errors may be
        /// non-empty even when Root is set.
        /// </summary>
        public SlideYamlMap Root { get; init; }
        public IReadOnlyList<SlideDiagnostic> Errors { get; init; } = Array.Empty<SlideDiagnostic>();
    }

    /// <summary>
    /// Reads the small YAML subset a slide file uses: nested maps, one list level, plain scalars,
    /// quoted scalars, and flow { } and [ ] forms. Line numbers are kept for the checker.
    /// </summary>
    public static class SlideYaml
    {
        public static SlideYamlParse Parse(string text)
        {
            List<SlideDiagnostic> errors = new List<SlideDiagnostic>();
            // CRLF is replaced first, so "a\r\nb" becomes one break; a lone CR is turned into a
            // break afterwards.
            string source = (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n');
            string[] rawLines = source.Split('\n');
            List<RawLine> lines = new List<RawLine>();
            for (int i = 0; i < rawLines.Length; i++)
            {
                // Numbers are taken before any line is dropped, so diagnostics match the file as
                // written.
                int number = i + 1;
                string raw = rawLines[i];
                // A tabbed line is reported and left out completely, so its content is missing
                // from the tree.
                if (raw.Contains('\t', StringComparison.Ordinal))
                {
                    errors.Add(SlideDiagnostic.Error("V-19", number, SlideTexts.Tabs(number)));
                    continue;
                }
                // Lines starting with --- or ... after leading spaces are refused, since a slide
                // file holds one document.
                if (raw.TrimStart(' ').StartsWith("---", StringComparison.Ordinal)
                    || raw.TrimStart(' ').StartsWith("...", StringComparison.Ordinal))
                {
                    errors.Add(SlideDiagnostic.Error("V-19", number,
                        "Line " + number + ": one slide file is one document."));
                    continue;
                }
                // The comment is stripped before the blank check, so a line holding only "  #
                // note" is dropped.
                string body = StripComment(raw, number, errors);
                if (body.Trim().Length == 0)
                {
                    continue;
                }
                int indent = 0;
                while (indent < body.Length && body[indent] == ' ')
                {
                    indent++;
                }
                // An odd indent such as 3 spaces is reported, but the line is still kept at indent
                // 3.
                if (indent % 2 != 0)
                {
                    errors.Add(SlideDiagnostic.Error("V-19", number,
                        "Line " + number + ": indent by 2 spaces."));
                }
                lines.Add(new RawLine(number, indent, body.Substring(indent).Trim()));
            }
            // An empty or comment-only file yields only the name diagnostic and a null Root.
            if (lines.Count == 0)
            {
                errors.Add(SlideDiagnostic.Error("V-02", 1, SlideTexts.NeedName()));
                return new SlideYamlParse { Errors = errors };
            }
            int index = 0;
            // The first line's indent becomes the top level, so a file indented evenly throughout
            // still parses.
            SlideYamlNode node = ParseBlock(lines, ref index, lines[0].Indent, errors);
            // Leftover lines end the parse. For "a: 1" followed by "  b: 2", the inline value ends
            // the entry, ParseMap stops at indent 2, and this error is reported; later lines are
            // not read.
            if (index < lines.Count)
            {
                errors.Add(SlideDiagnostic.Error("V-19", lines[index].Number,
                    "Line " + lines[index].Number + ": indent by 2 spaces."));
            }
            // A top-level list yields no map, and the file is reported as needing a name.
            SlideYamlMap root = node as SlideYamlMap;
            if (root == null)
            {
                errors.Add(SlideDiagnostic.Error("V-02", lines[0].Number, SlideTexts.NeedName()));
                return new SlideYamlParse { Errors = errors };
            }
            return new SlideYamlParse { Root = root, Errors = errors };
        }

        /// <summary>
        /// The first line decides the kind: a leading '-' starts a list, anything else a map.
        /// Callers check the index before calling; the guard returns an empty scalar.
        /// </summary>
        private static SlideYamlNode ParseBlock(List<RawLine> lines, ref int index, int indent,
            List<SlideDiagnostic> errors)
        {
            if (index >= lines.Count)
            {
                return new SlideYamlScalar { Line = 1, Value = string.Empty };
            }
            if (lines[index].Text.StartsWith("-", StringComparison.Ordinal))
            {
                return ParseList(lines, ref index, indent, errors);
            }
            return ParseMap(lines, ref index, indent, errors);
        }

        private static SlideYamlMap ParseMap(List<RawLine> lines, ref int index, int indent,
            List<SlideDiagnostic> errors)
        {
            // The map keeps only lines at exactly this indent that are not dashes, and stops at
            // the first line that is shallower, deeper or a list item.
            int start = lines[index].Number;
            List<SlideYamlEntry> entries = new List<SlideYamlEntry>();
            while (index < lines.Count && lines[index].Indent == indent
                && !lines[index].Text.StartsWith("-", StringComparison.Ordinal))
            {
                RawLine line = lines[index];
                // The index moves past the key line before ReadValue, so ReadValue looks at the
                // line after it. A key that fails TrySplitKey still consumes its line.
                index++;
                SlideYamlNode value;
                string key;
                string rest;
                if (!TrySplitKey(line, errors, out key, out rest))
                {
                    continue;
                }
                value = ReadValue(rest, line, lines, ref index, indent, errors);
                // Duplicate keys are all kept in order; Try later returns the first one.
                entries.Add(new SlideYamlEntry { Key = key, Line = line.Number, Value = value });
            }
            return new SlideYamlMap { Line = start, Entries = entries };
        }

        private static SlideYamlList ParseList(List<RawLine> lines, ref int index, int indent,
            List<SlideDiagnostic> errors)
        {
            int start = lines[index].Number;
            List<SlideYamlNode> items = new List<SlideYamlNode>();
            while (index < lines.Count && lines[index].Indent == indent
                && lines[index].Text.StartsWith("-", StringComparison.Ordinal))
            {
                RawLine line = lines[index];
                index++;
                // "-" gives an empty rest, and "- x" and "-x" both give "x".
                string rest = line.Text.Length == 1 ? string.Empty : line.Text.Substring(1).Trim();
                if (rest.Length == 0)
                {
                    if (index < lines.Count && lines[index].Indent > indent)
                    {
                        // A bare dash with deeper lines under it takes its nested block's indent
                        // from the next line.
                        items.Add(ParseBlock(lines, ref index, lines[index].Indent, errors));
                    }
                    else
                    {
                        items.Add(new SlideYamlScalar { Line = line.Number, Value = string.Empty });
                    }
                    continue;
                }
                if (LooksLikeKey(rest))
                {
                    // A map item such as "- name: kids-monthly".
                    List<RawLine> inner = new List<RawLine>
                    {
                        new RawLine(line.Number, indent + 2, rest)
                    };
                    // The text after the dash becomes the first line of a map at indent + 2. "-
                    // name: a" at indent 2 followed by "    role: b" at indent 4 gives a map with
                    // name and role.
                    int innerIndent = indent + 2;
                    while (index < lines.Count && lines[index].Indent >= innerIndent
                        && !(lines[index].Indent == indent
                            && lines[index].Text.StartsWith("-", StringComparison.Ordinal)))
                    {
                        inner.Add(lines[index]);
                        index++;
                    }
                    int innerIndex = 0;
                    // The gathered lines are parsed as their own list with a fresh index, so the
                    // outer index has already moved past all of them.
                    items.Add(ParseMap(inner, ref innerIndex, innerIndent, errors));
                    if (innerIndex < inner.Count)
                    {
                        // Leftover inner lines are reported and not returned to the outer list, so
                        // their content is dropped.
                        errors.Add(SlideDiagnostic.Error("V-19", inner[innerIndex].Number,
                            "Line " + inner[innerIndex].Number + ": indent by 2 spaces."));
                    }
                    continue;
                }
                // Other items, such as plain words, quoted text and { } or [ ] forms, are parsed
                // inline.
                items.Add(ParseFlow(rest, line.Number, errors));
            }
            return new SlideYamlList { Line = start, Items = items };
        }

        private static SlideYamlNode ReadValue(string rest, RawLine line, List<RawLine> lines,
            ref int index, int indent, List<SlideDiagnostic> errors)
        {
            if (rest.Length > 0)
            {
                return ParseFlow(rest, line.Number, errors);
            }
            // The value sits on following lines, or the block is simply empty.
            if (index < lines.Count && lines[index].Indent > indent)
            {
                return ParseBlock(lines, ref index, lines[index].Indent, errors);
            }
            // For "title:" followed by a line at the same indent, the value is an empty scalar on
            // the key's line.
            return new SlideYamlScalar { Line = line.Number, Value = string.Empty };
        }

        private static bool TrySplitKey(RawLine line, List<SlideDiagnostic> errors,
            out string key, out string rest)
        {
            key = string.Empty;
            rest = string.Empty;
            string body = line.Text;
            // YAML anchors, aliases and tags are not supported; such a line is reported and
            // skipped.
            if (body.StartsWith('&') || body.StartsWith('*') || body.StartsWith('!'))
            {
                errors.Add(SlideDiagnostic.Error("V-19", line.Number, SlideTexts.YesNo(line.Number)));
                return false;
            }
            // The first colon splits the line, so "time: 10:30" gives key "time" and rest "10:30".
            // A colon at position 0 or no colon at all is reported.
            int colon = body.IndexOf(':');
            if (colon <= 0)
            {
                errors.Add(SlideDiagnostic.Error("V-05", line.Number,
                    SlideTexts.Unknown(line.Number, body, "name")));
                return false;
            }
            key = body.Substring(0, colon).Trim();
            rest = body.Substring(colon + 1).Trim();
            // A key with a space, such as "my title: x", is refused.
            if (key.Length == 0 || key.Contains(' ', StringComparison.Ordinal))
            {
                errors.Add(SlideDiagnostic.Error("V-05", line.Number,
                    SlideTexts.Unknown(line.Number, key, "name")));
                return false;
            }
            return true;
        }

        private static bool LooksLikeKey(string text)
        {
            // "name: a" and "name:" count as keys, but "10:30", "a b: c" and text starting with a
            // quote or bracket do not.
            if (text.StartsWith('{') || text.StartsWith('[') || text.StartsWith('"'))
            {
                return false;
            }
            int colon = text.IndexOf(':');
            return colon > 0 && (colon == text.Length - 1 || text[colon + 1] == ' ')
                && !text.Substring(0, colon).Contains(' ', StringComparison.Ordinal);
        }

        private static SlideYamlNode ParseFlow(string text, int line, List<SlideDiagnostic> errors)
        {
            string value = text.Trim();
            if (value.StartsWith('"'))
            {
                return new SlideYamlScalar { Line = line, Value = ReadQuoted(value, line, errors) };
            }
            if (value.StartsWith('{'))
            {
                return ParseFlowMap(value, line, errors);
            }
            if (value.StartsWith('['))
            {
                return ParseFlowList(value, line, errors);
            }
            // Plain text holding both ':' and a space, such as "Meet at: noon", is reported but
            // still kept as written. "10:30" has no space and passes.
            if (value.Contains(':', StringComparison.Ordinal) && value.Contains(' ', StringComparison.Ordinal))
            {
                errors.Add(SlideDiagnostic.Error("V-19", line,
                    "Line " + line + ": put text that contains : in double quotes."));
            }
            return new SlideYamlScalar { Line = line, Value = value };
        }

        private static SlideYamlMap ParseFlowMap(string text, int line, List<SlideDiagnostic> errors)
        {
            List<SlideYamlEntry> entries = new List<SlideYamlEntry>();
            // The check runs on trimmed text, so the closing brace must be the last character.
            // Without it the map stays empty.
            if (!text.EndsWith('}'))
            {
                errors.Add(SlideDiagnostic.Error("V-19", line, "Line " + line + ": a { list needs a closing }."));
                return new SlideYamlMap { Line = line, Entries = entries };
            }
            string body = text.Substring(1, text.Length - 2).Trim();
            // "{ size: 24, place: [1, 2] }" splits into "size: 24" and "place: [1, 2]". The inner
            // comma sits at depth 1, so "place" becomes a list of "1" and "2". Empty parts from
            // "{}" or trailing commas are skipped.
            foreach (string part in SplitFlow(body))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                int colon = part.IndexOf(':');
                if (colon <= 0)
                {
                    errors.Add(SlideDiagnostic.Error("V-05", line,
                        SlideTexts.Unknown(line, part, "name")));
                    continue;
                }
                string key = part.Substring(0, colon).Trim();
                string value = part.Substring(colon + 1).Trim();
                // Every entry of an inline map gets the same line number, since the whole map sits
                // on one line.
                entries.Add(new SlideYamlEntry { Key = key, Line = line, Value = ParseFlow(value, line, errors) });
            }
            return new SlideYamlMap { Line = line, Entries = entries };
        }

        private static SlideYamlList ParseFlowList(string text, int line, List<SlideDiagnostic> errors)
        {
            List<SlideYamlNode> items = new List<SlideYamlNode>();
            // As with maps, the closing bracket must end the trimmed text, or the list stays
            // empty.
            if (!text.EndsWith(']'))
            {
                errors.Add(SlideDiagnostic.Error("V-19", line, "Line " + line + ": a [ list needs a closing ]."));
                return new SlideYamlList { Line = line, Items = items };
            }
            string body = text.Substring(1, text.Length - 2).Trim();
            foreach (string part in SplitFlow(body))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                items.Add(ParseFlow(part, line, errors));
            }
            return new SlideYamlList { Line = line, Items = items };
        }

        /// <summary>
        /// Depth tracks brackets outside quotes, and a quote preceded by a backslash does not
        /// toggle. "a, \"b, c\", [d, e]" splits into "a", "\"b, c\"" and "[d, e]". The result
        /// always has at least one part, possibly empty.
        /// </summary>
        private static List<string> SplitFlow(string body)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (c == '"' && (i == 0 || body[i - 1] != '\\'))
                {
                    quoted = !quoted;
                }
                if (quoted)
                {
                    continue;
                }
                if (c == '[' || c == '{')
                {
                    depth++;
                }
                else if (c == ']' || c == '}')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    parts.Add(body.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            parts.Add(body.Substring(start).Trim());
            return parts;
        }

        private static string ReadQuoted(string text, int line, List<SlideDiagnostic> errors)
        {
            StringBuilder value = new StringBuilder();
            bool closed = false;
            // Scanning starts at 1 to skip the opening quote.
            for (int i = 1; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[i + 1];
                    // "\n" becomes a newline and any other escaped character is kept as itself, so
                    // "\"" yields a quote. A backslash that is the last character is kept
                    // literally.
                    value.Append(next == 'n' ? '\n' : next);
                    i++;
                    continue;
                }
                if (c == '"')
                {
                    closed = true;
                    // Non-space text after the closing quote is reported and dropped.
                    if (text.Substring(i + 1).Trim().Length > 0)
                    {
                        errors.Add(SlideDiagnostic.Error("V-19", line,
                            "Line " + line + ": put text that contains : in double quotes."));
                    }
                    break;
                }
                value.Append(c);
            }
            if (!closed)
            {
                // An unclosed quote keeps everything after the opening quote as the value.
                errors.Add(SlideDiagnostic.Error("V-19", line,
                    "Line " + line + ": a quote was not closed."));
            }
            return value.ToString();
        }

        private static string StripComment(string line, int number, List<SlideDiagnostic> errors)
        {
            // A '#' outside double quotes starts a comment, so title: "Room #2" # main becomes
            // title: "Room #2" followed by a space. Trailing spaces are trimmed later.
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                if (c == '#' && !quoted)
                {
                    return line.Substring(0, i);
                }
            }
            if (quoted)
            {
                // An odd number of quotes is reported, but the whole line is returned because no
                // comment could be found.
                errors.Add(SlideDiagnostic.Error("V-19", number,
                    "Line " + number + ": a quote was not closed."));
            }
            return line;
        }

        /// <summary>One non-empty line, with its indent already counted.</summary>
        private readonly struct RawLine
        {
            public RawLine(int number, int indent, string text)
            {
                Number = number;
                Indent = indent;
                Text = text;
            }

            public int Number { get; }
            public int Indent { get; }
            public string Text { get; }
        }
    }
}
