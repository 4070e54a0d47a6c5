/*
 * Holds one submitted media entry whose properties are all init-only, so they are set once in an
 * object initializer and cannot be reassigned afterwards.
 */
using System;

namespace PrineZo
{
    public sealed class MediaInboxItem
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
        public string StorageLocation { get; init; } = "";
        /// <summary>
        /// Defaults to "Phone", while MediaItem defaults Source to "File", so an initializer that
        /// omits Source gets a different value on each type.
        /// </summary>
        public string Source { get; init; } = "Phone";
        public string SourceUrl { get; init; } = "";
        /// <summary>
        /// Both byte arrays start empty rather than null.
        /// </summary>
        public byte[] ImageData { get; init; } = Array.Empty<byte>();
        public byte[] Thumbnail { get; init; } = Array.Empty<byte>();
        public string SubmittedBy { get; init; } = "";
        public DateTime CreatedAt { get; init; }
        public string Notes { get; init; } = "";
        public string Tags { get; init; } = "";
    }
}
