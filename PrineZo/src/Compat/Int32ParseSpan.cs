using System.Globalization;

namespace System;

// net48 has no int.Parse over a span (it came with .NET Core 2.1).
internal static class Int32ParseSpanCompat
{
    extension(int)
    {
        public static int Parse(ReadOnlySpan<char> s, NumberStyles style, IFormatProvider provider)
        {
            return int.Parse(s.ToString(), style, provider);
        }
    }
}
