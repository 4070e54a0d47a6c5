using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>
/// Batch id and capture file names for the current capture batch. Kept in memory only, not
/// written to disk.
/// </summary>
public static class CaptureBatchRecord
{
    /// <summary>The batch id, a timestamp stamped by <see cref="Begin"/>; empty until a batch starts.</summary>
    public static string CurrentId { get; private set; } = string.Empty;

    private static readonly List<string> _files = new();

    public static IReadOnlyList<string> Files => _files;

    /// <summary>Clears the file list and sets <see cref="CurrentId"/> to now.</summary>
    public static void Begin()
    {
        // Second resolution only, so two Begin calls in the same second give the same id. Calling
        // Begin again drops every file recorded under the earlier batch.
        CurrentId = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        _files.Clear();
    }

    /// <summary>One saved capture artifact. Starts a batch when none is running. Blank names and
    /// names already recorded are ignored.</summary>
    public static void Remember(string? fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName)) return;
        if (CurrentId.Length == 0)
            Begin();
        // The duplicate check ignores case. "Shot.png" after "shot.png" is dropped, and the first
        // spelling is the one kept.
        if (!_files.Any(f => string.Equals(f, fileName!, StringComparison.OrdinalIgnoreCase)))
            _files.Add(fileName!);
    }

    /// <summary>Forgets the batch and its id for tests.</summary>
    public static void ResetForTests()
    {
        CurrentId = string.Empty;
        _files.Clear();
    }
}
