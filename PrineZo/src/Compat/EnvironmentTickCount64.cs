using System.Diagnostics;

namespace System;

/// <summary>net48 lacks Environment.TickCount64: milliseconds on the monotonic clock.</summary>
internal static class EnvironmentTickCount64
{
    extension(Environment)
    {
        public static long TickCount64 => Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
    }
}
