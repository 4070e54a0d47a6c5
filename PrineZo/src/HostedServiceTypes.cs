using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>One nightly backup of the church's hosted database (GET /v1/backups).</summary>
public sealed class HostedBackupItem
{
    public string Id { get; set; } = string.Empty;
    public DateTime TakenAtUtc { get; set; }
    public long SizeBytes { get; set; }
}

/// <summary>The church's hosted subscription as the Service reports it (GET /v1/subscription).</summary>
public sealed class HostedSubscriptionInfo
{
    public string Status { get; set; } = string.Empty;
    public bool RestoreAllowed { get; set; }
    public bool ExportOffered { get; set; }
    public bool ReadOnly { get; set; }
    public bool DatabaseDeleted { get; set; }
}

/// <summary>A restore job on the Service (POST /v1/restores, GET /v1/restores/{id}).</summary>
public sealed class HostedRestoreInfo
{
    public string Id { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public bool Switched { get; set; }
    public string NewDatabase { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
}

/// <summary>One restic snapshot of the hosted tenant (GET /v1/restic/snapshots).</summary>
public sealed class HostedResticSnapshot
{
    public string Id { get; set; } = string.Empty;
    public DateTime TimeUtc { get; set; }
    public string Tag { get; set; } = string.Empty;
    public string CatalogChurchId { get; set; } = string.Empty;
    public List<string> Paths { get; set; } = new();
}

/// <summary>A restore from a restic snapshot (POST /v1/restic/restores).</summary>
public sealed class HostedResticRestore
{
    public string Id { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
}

/// <summary>One snapshot a restic repository lists (<c>restic snapshots --json</c>).</summary>
public sealed class ResticSnapshotRow
{
    public string Id { get; set; } = string.Empty;
    public string ShortId { get; set; } = string.Empty;
    public DateTime Time { get; set; }
    public IReadOnlyList<string> Paths { get; set; } = Array.Empty<string>();
    public IReadOnlyList<string> Tags { get; set; } = Array.Empty<string>();
}
