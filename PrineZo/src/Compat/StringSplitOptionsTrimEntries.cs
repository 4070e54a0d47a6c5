namespace System;

/// <summary>
/// net48 lacks StringSplitOptions.TrimEntries (and its Split refuses the flag): TrimEntries is a
/// marker that routes the call to a split that trims each entry, then drops empty ones when
/// RemoveEmptyEntries is also given.
/// </summary>
internal static class StringSplitOptionsTrimEntries
{
    extension(StringSplitOptions)
    {
        public static TrimmedSplitOptions TrimEntries => new(StringSplitOptions.None);
    }

    extension(string text)
    {
        public string[] Split(char separator, TrimmedSplitOptions options) => text.Split(new[] { separator }, options);

        public string[] Split(char[] separator, TrimmedSplitOptions options)
        {
            var parts = new List<string>();
            foreach (var part in text.Split(separator, StringSplitOptions.None))
            {
                var trimmed = part.Trim();
                if (trimmed.Length > 0 || (options.Options & StringSplitOptions.RemoveEmptyEntries) == 0)
                {
                    parts.Add(trimmed);
                }
            }

            return parts.ToArray();
        }
    }
}

/// <summary>StringSplitOptions together with TrimEntries.</summary>
internal readonly struct TrimmedSplitOptions
{
    public TrimmedSplitOptions(StringSplitOptions options) => Options = options;

    public StringSplitOptions Options { get; }

    public static TrimmedSplitOptions operator |(TrimmedSplitOptions left, StringSplitOptions right) => new(left.Options | right);

    public static TrimmedSplitOptions operator |(StringSplitOptions left, TrimmedSplitOptions right) => new(left | right.Options);
}
