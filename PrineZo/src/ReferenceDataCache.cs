/*
 * Holds process-wide values under string keys, with one lock guarding the shared dictionary.
 * GetOrLoad first tries TryGet, then runs the loader outside the lock and stores the result only
 * when the loader sets Store, so two callers missing at once may both load and the later write
 * wins. Expired entries are removed lazily when read, while Invalidate and InvalidateAll drop
 * entries early.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Tiny in-memory read-through cache keyed by a fixed string.
    /// </summary>
    public static class ReferenceDataCache
    {
        public const string Facilities = "facilities";
        public const string Rooms = "rooms";
        public const string Roles = "roles";
        public const string GroupChoices = "group-choices";
        public const string TeamNames = "team-names";

        public static readonly TimeSpan ShortTtl = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan TeamNameTtl = TimeSpan.FromSeconds(60);

        private static readonly object Gate = new object();
        private static readonly Dictionary<string, Entry> _entries =
            new Dictionary<string, Entry>(StringComparer.Ordinal);

        private sealed class Entry
        {
            public object Value { get; init; }
            public DateTime ExpiresUtc { get; init; }
        }

        /// <summary>Returns a cached value or loads it with <paramref name="load"/> and caches
        /// it for <paramref name="ttl"/>. Loaders may return Store=false to decline caching.</summary>
        public static T GetOrLoad<T>(string key, TimeSpan ttl, Func<CacheLoad<T>> load)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("A reference list needs a name.", nameof(key));
            if (load == null) throw new ArgumentNullException(nameof(load));

            if (TryGet<T>(key, out T existing))
                return existing;

            // The loader runs without holding Gate, so a slow load does not block other readers,
            // but concurrent misses can call it more than once.
            CacheLoad<T> fresh = load();
            if (fresh.Store)
            {
                lock (Gate)
                {
                    // A ttl of zero or less falls back to ShortTtl, so TimeSpan.Zero caches the
                    // value for two minutes.
                    _entries[key] = new Entry
                    {
                        Value = fresh.Value,
                        ExpiresUtc = DateTime.UtcNow.Add(ttl <= TimeSpan.Zero ? ShortTtl : ttl)
                    };
                }
            }
            return fresh.Value;
        }

        public static bool TryGet<T>(string key, out T value)
        {
            value = default;
            if (string.IsNullOrEmpty(key)) return false;
            lock (Gate)
            {
                if (!_entries.TryGetValue(key, out Entry entry)) return false;
                // Expiry is inclusive: an entry whose ExpiresUtc equals the current time counts as
                // expired and is removed on this read.
                if (entry.ExpiresUtc <= DateTime.UtcNow)
                {
                    _entries.Remove(key);
                    return false;
                }
                // A stored null, or a value of another type, reports a miss without eviction, so
                // GetOrLoad then reloads and overwrites it.
                if (entry.Value is T typed)
                {
                    value = typed;
                    return true;
                }
            }
            return false;
        }

        public static void Invalidate(string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            lock (Gate) _entries.Remove(key);
        }

        public static void InvalidateAll()
        {
            lock (Gate) _entries.Clear();
        }
    }
}
