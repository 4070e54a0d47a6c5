using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// net48's HashSet does not implement the read-only set view of .NET 5 (IReadOnlySet); the program's
/// own code, which names HashSet from inside the PrineZo namespaces, gets this one, which does.
/// </summary>
public class HashSet<T> : System.Collections.Generic.HashSet<T>, IReadOnlySet<T>
{
    public HashSet() { }
    public HashSet(IEqualityComparer<T> comparer) : base(comparer) { }
    public HashSet(IEnumerable<T> collection) : base(collection) { }
    public HashSet(IEnumerable<T> collection, IEqualityComparer<T> comparer) : base(collection, comparer) { }
}
