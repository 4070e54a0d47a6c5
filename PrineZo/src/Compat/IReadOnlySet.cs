namespace System.Collections.Generic;

/// <summary>
/// net48 lacks the read-only set view of .NET 5; the members the program calls.
/// </summary>
public interface IReadOnlySet<T> : IReadOnlyCollection<T>
{
    bool Contains(T item);
}
