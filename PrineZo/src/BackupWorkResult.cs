using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// The outcome of a backup or restore: what happened, a detail (a path, a database name or a
/// message), the backup's manifest when one was read or written, the safety copy made before a
/// restore, and the backup places that could not be written.
/// </summary>
public sealed class BackupWorkResult
{
    public BackupWorkKind Kind { get; private set; }
    public string Detail { get; private set; } = string.Empty;
    public BackupManifest? Manifest { get; private set; }
    public string? SafetyPath { get; private set; }
    public List<string> ProblemPaths { get; } = new List<string>();

    public static BackupWorkResult Make(BackupWorkKind kind, string detail, BackupManifest? manifest = null, string? safetyPath = null) =>
        new BackupWorkResult { Kind = kind, Detail = detail ?? string.Empty, Manifest = manifest, SafetyPath = safetyPath };
}

/// <summary>One line of the backup log: when, what kind, where, how big, the result and its detail.</summary>
public sealed class BackupLogEntry
{
    public string Id { get; set; } = string.Empty;
    public System.DateTime Utc { get; set; }
    public string Kind { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public long Bytes { get; set; }
    public string Result { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
}
