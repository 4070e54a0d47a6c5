using System.IO;

namespace PrineZo;

/// <summary>One available deck artifact in ownership order.</summary>
/// <remarks>
/// A generated shared-cache deck is <see cref="Materialized"/>. Its cache file clock belongs to
/// the copy, not to the editable work. The shared revision finds the newest edit.
/// </remarks>
public readonly record struct DeckCopy
{
    public string Path { get; init; }
    public string Role { get; init; }
    /// <summary>
    /// Lower rank means closer ownership and wins ties; Cached always uses 2.
    /// </summary>
    public int Rank { get; init; }
    public bool Materialized { get; init; }
    /// <summary>
    /// Zero on a cached copy means the source time is unknown; it is never replaced by the file
    /// clock.
    /// </summary>
    public long SourceTicks { get; init; }
    /// <summary>
    /// Values below zero are treated as zero when a copy is considered.
    /// </summary>
    public int Revision { get; init; }

    /// <summary>An on-disk source whose own file clock is authoritative.</summary>
    public static DeckCopy OnDisk(string path, string role, int rank) =>
        new DeckCopy { Path = path ?? string.Empty, Role = role, Rank = rank, Materialized = false };

    /// <summary>A shared cache copy whose clock would understate the source.</summary>
    public static DeckCopy Cached(string path, long sourceTicks, int revision) =>
        new DeckCopy { Path = path ?? string.Empty, Role = "shared cache", Rank = 2, Materialized = true, SourceTicks = sourceTicks, Revision = revision };
}
