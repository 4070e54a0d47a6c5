/*
 * Returns true for any double that is neither NaN nor infinite.
 */
namespace System;

/// <summary>net48 lacks double.IsFinite.</summary>
internal static class DoubleIsFinite
{
    extension(double)
    {
        public static bool IsFinite(double d) => !double.IsNaN(d) && !double.IsInfinity(d);
    }
}
