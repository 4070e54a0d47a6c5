namespace System.Runtime.CompilerServices;

/// <summary>
/// net48's RuntimeHelpers lacks GetSubArray, which the compiler calls for array ranges (a[1..]). This
/// type stands in front of the runtime's one in this assembly, so it hands on OffsetToStringData too.
/// </summary>
internal static class RuntimeHelpers
{
    public static int OffsetToStringData { get; } = (int)typeof(object).Assembly
        .GetType("System.Runtime.CompilerServices.RuntimeHelpers")!
        .GetProperty("OffsetToStringData")!
        .GetValue(null)!;

    public static T[] GetSubArray<T>(T[] array, Range range)
    {
        if (array is null)
        {
            throw new ArgumentNullException(nameof(array));
        }

        var (offset, length) = range.GetOffsetAndLength(array.Length);
        var result = new T[length];
        Array.Copy(array, offset, result, 0, length);
        return result;
    }
}
