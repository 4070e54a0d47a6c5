namespace PrineZo;

/// <summary>A validated video reference, ready to be written to the media library.</summary>
public sealed class PreparedMediaReference
{
    /// <summary>
    /// Zero for web addresses, since their size is never read.
    /// </summary>
    public long FileSize { get; init; }
    /// <summary>
    /// Null when the length is unknown, which is always the case for web addresses and for
    /// containers other than MP4 and MOV.
    /// </summary>
    public int? DurationSeconds { get; init; }
    public string FileName { get; init; } = "";
    public string Title { get; init; } = "";
    public string MimeType { get; init; } = "";
    public byte[] Thumbnail { get; init; } = Array.Empty<byte>();
    /// <summary>
    /// Either File or Url; readers such as MediaDragFiles compare it without regard to case.
    /// </summary>
    public string StorageKind { get; init; } = "File";
    public string StorageLocation { get; init; } = "";
}
