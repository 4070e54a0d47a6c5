namespace System;

/// <summary>net48 lacks MathF; the members the program calls, on float.</summary>
internal static class MathF
{
    public const float PI = (float)Math.PI;

    public static float Sin(float x) => (float)Math.Sin(x);

    public static float Cos(float x) => (float)Math.Cos(x);
}
