namespace System.Runtime.CompilerServices;

internal static class ConditionalWeakTableTryAdd
{
    /// <summary>
    /// net48 lacks ConditionalWeakTable.TryAdd: adds the key unless it is already there.
    /// </summary>
    public static bool TryAdd<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
        where TKey : class
        where TValue : class
    {
        lock (table)
        {
            if (table.TryGetValue(key, out _)) return false;
            table.Add(key, value);
            return true;
        }
    }
}
