namespace System;

// net48 has no string.Concat over spans (it came with .NET Core 3.0).
internal static class StringConcatSpansCompat
{
    extension(string)
    {
        public static string Concat(ReadOnlySpan<char> first, ReadOnlySpan<char> second, ReadOnlySpan<char> third)
        {
            return string.Concat(first.ToString(), second.ToString(), third.ToString());
        }
    }
}
