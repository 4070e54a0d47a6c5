namespace PrineZo;

/// <summary>
/// One step of a chunked transfer of a stored slide asset.
/// </summary>
public sealed class PlanAssetNotice
{
    /// <summary>True once the whole asset is available.</summary>
    public bool Ready { get; init; }

    /// <summary>True when the asset could not be carried, so the operator can be told what to fix.</summary>
    public bool Failed { get; init; }

    /// <summary>The asset as listed, holding its storage id and digest.</summary>
    public PlanAssetRef Asset { get; init; } = new();

    /// <summary>The file name the picture is listed under.</summary>
    public string FileName { get; init; } = string.Empty;

    /// <summary>
    /// The asset's local copy, set once it is stored.
    /// </summary>
    public string CachePath { get; init; } = string.Empty;

    /// <summary>The session this step belongs to.</summary>
    public string Session { get; init; } = string.Empty;

    /// <summary>The listed source file's last write, so a replaced picture is asked for again.</summary>
    public long SourceTicks { get; init; }

    /// <summary>
    /// The library revision last read for this service item's picture.
    /// </summary>
    public int Revision { get; init; }

    /// <summary>
    /// Which step of the transfer this is.
    /// </summary>
    public int Sequence { get; init; }

    /// <summary>
    /// The digest the asset's chunks are checked against.
    /// </summary>
    public string Sha256 { get; init; } = string.Empty;
}

/// <summary>
/// One server-owned asset as the planned-slides surface names it: its storage id and the
/// digest its stored copy is checked against.
/// </summary>
public sealed class PlanAssetRef
{
    /// <summary>
    /// Zero or below means the asset has not been stored.
    /// </summary>
    public int AssetId { get; init; }

    /// <summary>
    /// Expected as the 64-character hex form of a SHA-256 digest.
    /// </summary>
    public string Sha256 { get; init; } = string.Empty;

    public string FileName { get; init; } = string.Empty;

    /// <summary>
    /// Only the length is checked, not whether the characters are hex.
    /// </summary>
    public bool Stored => Sha256.Length == 64 && AssetId > 0;
}
