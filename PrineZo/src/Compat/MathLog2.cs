/*
 * Computes the base-2 logarithm through Math.Log(x, 2.0), so Log2(8) gives 3 within rounding.
 */
namespace System;

/// <summary>net48 lacks Math.Log2.</summary>
internal static class MathLog2
{
    extension(Math)
    {
        public static double Log2(double x) => Math.Log(x, 2.0);
    }
}
