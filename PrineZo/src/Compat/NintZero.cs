namespace System;

// net48 has no nint.Zero (native integers carry IntPtr's members only from .NET 7).
internal static class NintZeroCompat
{
    extension(nint)
    {
        public static nint Zero => 0;
    }
}
