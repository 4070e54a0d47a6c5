namespace PrineZo;

using System;
using System.Collections.Generic;

/// <summary>Background files on the LorleVel WordPress site (wp-admin → Backgrounds).</summary>
public sealed class OnlineBackgroundAsset {
    public string FileName { get; init; } = "";
    // What the site called this file before an admin rename. The same bytes
    // keep arriving under the old name, so the library can recognize their existing row.
    public string PreviousFileName { get; init; } = "";
    public string Source { get; init; } = "";
    public string PixabayId { get; init; } = "";

    // Pixabay, Pexels, and Mixkit ids for the same file. Empty on files that came from
    // somewhere else and had no id to record.
    public IReadOnlyList<string> CatalogIds { get; init; } = Array.Empty<string>();

    public string Url { get; init; } = "";
    public string ThumbUrl { get; init; } = "";

    // The web player's preview source. Clips only.
    public string PreviewUrl { get; init; } = "";
    public long Bytes { get; init; }
    public string Sha256 { get; init; } = "";
    public int Width { get; init; }
    public int Height { get; init; }
    public double? LengthSeconds { get; init; }
    public byte[] Thumb { get; set; }

    // Site season keys such as spring, easter, and christmas. Empty when the file is all year.
    public IReadOnlyList<string> Seasons { get; init; } = Array.Empty<string>();

    public bool IsVideo => MediaVideoPrep.IsVideoFile(FileName);
    public int SyntheticId => OnlineBackgroundNames.SyntheticId(FileName);
    public string CreditTag => OnlineBackgroundNames.CreditTag(Source);
    public string CreditLine => OnlineBackgroundNames.CreditLine(Source, PixabayId);
    public IReadOnlyList<string> LibraryTags => OnlineBackgroundNames.LibraryTags(Source);
    public MediaRights LibraryRights => OnlineBackgroundNames.LibraryRights(Source, PixabayId);

    public MediaItem ToMediaItem() {
        int? length = null;
        if (LengthSeconds.HasValue) {
            // Half seconds round away from zero, so 2.5 becomes 3; negatives are clamped to 0.
            length = (int)Math.Round(LengthSeconds.Value, MidpointRounding.AwayFromZero);
            if (length < 0) {
                length = 0;
            }
        }
        // Website cards use a negative synthetic id and Database storage with an empty location,
        // so IsOnThisPc treats them as present.
        return new MediaItem {
            Id = SyntheticId,
            Title = OnlineBackgroundNames.TitleFromFileName(FileName),
            Kind = "Background",
            FileName = FileName,
            MimeType = IsVideo ? "video/mp4" : "image/jpeg",
            Width = Width,
            Height = Height,
            FileSize = Bytes,
            DurationSeconds = length,
            StorageKind = "Database",
            StorageLocation = "",
            Source = "Url",
            SourceUrl = Url,
            Thumbnail = Thumb ?? Array.Empty<byte>(),
            Notes = OnlineBackgroundNames.LibraryNotes(CreditLine),
            Tags = LibraryTags,
            Rights = LibraryRights,
            CreatedAt = DateTime.UtcNow
        };
    }
}

public sealed class OnlineBackgroundManifest {
    public int Version { get; init; }
    public string Generated { get; init; } = "";
    public IReadOnlyList<OnlineBackgroundAsset> Assets { get; init; } = Array.Empty<OnlineBackgroundAsset>();
}

/// <summary>
/// Same shape as the manifest plus an Offline flag.
/// </summary>
public sealed class OnlineBackgroundSnapshot {
    public int Version { get; init; }
    public bool Offline { get; init; }
    public string Generated { get; init; } = "";
    public IReadOnlyList<OnlineBackgroundAsset> Assets { get; init; } = Array.Empty<OnlineBackgroundAsset>();
}
