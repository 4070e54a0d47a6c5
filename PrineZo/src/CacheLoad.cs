/*
 * A small immutable result pairing a value with a flag saying whether it should be stored.
 */
namespace PrineZo;

public readonly struct CacheLoad<T>
{
    public bool Store { get; init; }
    public T? Value { get; init; }

    public static CacheLoad<T> Keep(T? value) => new() { Store = true, Value = value };
    public static CacheLoad<T> Skip(T? value) => new() { Store = false, Value = value };
}
