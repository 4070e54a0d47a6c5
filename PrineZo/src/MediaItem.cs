/*
 * Describes one library photo or video with its tags. Every property is init-only except Rights,
 * which stays settable. To change a field, the code builds a copy: WithTags and
 * WithStorageLocation each create a new MediaItem that carries over every property except the one
 * they replace. The copy and the original point at the same byte arrays, so altering the bytes of
 * one shows in the other.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One media item as the library sees it — a single photo or video — with its
    /// tags attached.
    /// </summary>
    public sealed class MediaItem
    {
        public int Id { get; init; }
        public string Title { get; init; } = "";
        public string Kind { get; init; } = "Photo";
        public string FileName { get; init; } = "";
        public string MimeType { get; init; } = "";
        public int Width { get; init; }
        public int Height { get; init; }
        public long FileSize { get; init; }
        public int? DurationSeconds { get; init; }
        public string StorageKind { get; init; } = "Database";
        /// <summary>
        /// WithStorageLocation replaces only this value and turns a null path into an empty string;
        /// StorageKind is carried over unchanged, so the copy keeps its old storage kind.
        /// </summary>
        public string StorageLocation { get; init; } = "";
        public string Source { get; init; } = "File";
        public string SourceUrl { get; init; } = "";
        /// <summary>
        /// ImageData and Thumbnail default to empty arrays, so callers can read Length without a
        /// null check.
        /// </summary>
        public byte[] ImageData { get; init; } = Array.Empty<byte>();
        public byte[] Thumbnail { get; init; } = Array.Empty<byte>();
        public string UploadedBy { get; init; } = "";
        public DateTime CreatedAt { get; init; }
        public DateTime? UpdatedAt { get; init; }
        public string Notes { get; init; } = "";

        // Rights and source — where this item came from and what it may be
        // used for.
        public MediaRights Rights { get; set; } = new MediaRights();

        /// <summary>The same item with its tags attached, for browsing.</summary>
        public MediaItem WithTags(IReadOnlyList<string> tags) => new()
        {
            Id = Id,
            Title = Title,
            Kind = Kind,
            FileName = FileName,
            MimeType = MimeType,
            Width = Width,
            Height = Height,
            FileSize = FileSize,
            DurationSeconds = DurationSeconds,
            StorageKind = StorageKind,
            StorageLocation = StorageLocation,
            Source = Source,
            SourceUrl = SourceUrl,
            ImageData = ImageData,
            Thumbnail = Thumbnail,
            UploadedBy = UploadedBy,
            CreatedAt = CreatedAt,
            UpdatedAt = UpdatedAt,
            Notes = Notes,
            Rights = Rights,
            Tags = tags ?? Array.Empty<string>()
        };

        /// <summary>Copy of this item with <see cref="StorageLocation"/> replaced.</summary>
        public MediaItem WithStorageLocation(string path) => new()
        {
            Id = Id,
            Title = Title,
            Kind = Kind,
            FileName = FileName,
            MimeType = MimeType,
            Width = Width,
            Height = Height,
            FileSize = FileSize,
            DurationSeconds = DurationSeconds,
            StorageKind = StorageKind,
            StorageLocation = path ?? string.Empty,
            Source = Source,
            SourceUrl = SourceUrl,
            ImageData = ImageData,
            Thumbnail = Thumbnail,
            UploadedBy = UploadedBy,
            CreatedAt = CreatedAt,
            UpdatedAt = UpdatedAt,
            Notes = Notes,
            Rights = Rights,
            Tags = Tags
        };

        /// <summary>
        /// WithTags swaps in the given list, or an empty array when given null, while
        /// WithStorageLocation carries the list over as is. Any new property must also be copied in
        /// both With methods, or copies fall back to its default.
        /// </summary>
        public IReadOnlyList<string> Tags { get; init; } = Array.Empty<string>();
    }
}
