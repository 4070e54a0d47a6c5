namespace System.Security.Cryptography;

/// <summary>net48's IncrementalHash takes arrays only; the span overload the program calls.</summary>
internal static class IncrementalHashAppendSpan
{
    public static void AppendData(this IncrementalHash hash, ReadOnlySpan<byte> data)
    {
        hash.AppendData(data.ToArray());
    }
}
