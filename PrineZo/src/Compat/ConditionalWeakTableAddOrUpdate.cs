namespace System.Runtime.CompilerServices;

internal static class ConditionalWeakTableAddOrUpdate
{
    /// <summary>
    /// net48 lacks ConditionalWeakTable.AddOrUpdate: sets the key's value, adding it when absent.
    /// </summary>
    public static void AddOrUpdate<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
        where TKey : class
        where TValue : class
    {
        lock (table)
        {
            table.Remove(key);
            table.Add(key, value);
        }
    }
}
