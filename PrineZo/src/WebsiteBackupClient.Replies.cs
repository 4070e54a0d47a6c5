using System;

namespace PrineZo
{
    /// <summary>What one call to the website reported. Every field has a safe default.</summary>
    public sealed class WebsiteBackupReply
    {
        public bool Ok { get; init; }

        /// <summary>
        /// Zero is read by WebsiteArchive as no answer having arrived.
        /// </summary>
        public int Status { get; init; }

        public long Bytes { get; init; }

        public string Message { get; init; } = "";

        public string JobId { get; init; } = "";

        public string JobStatus { get; init; } = "";

        public string Error { get; init; } = "";

        public string Version { get; init; } = "";

        public bool VersionChecked { get; init; }

        public bool TimedOut { get; init; }

        public string Phase { get; init; } = "";

        public string LogDetail { get; init; } = "";
    }

    /// <summary>One piece of a staged archive, with the archive's total size.</summary>
    public sealed class WebsiteBackupChunk
    {
        public bool Ok { get; init; }

        public int Status { get; init; }

        public string Message { get; init; } = "";

        /// <summary>
        /// Total size of the whole archive, not of this piece; the downloader stops once its offset
        /// reaches it.
        /// </summary>
        public long Total { get; init; }

        public byte[] Bytes { get; init; } = Array.Empty<byte>();
    }
}
