/*
 * Saves image and video attachments from form mail into a fresh folder under local application
 * data. Capture returns their records as JSON to be stored on the inbox item, and Read turns that
 * JSON back into a list, yielding an empty list for blank or malformed input. Import later sends
 * each file that still exists through video or image preparation into the media library inbox,
 * with a credit line. Size caps are enforced while decoding, so an oversized attachment is
 * rejected before it is fully written.
 */
using MimeKit;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Photos and videos sent with website forms are saved on this machine, and their stored paths
/// can later be imported into the media library inbox.
/// </summary>
public static class WebsiteFormMedia
{
    public static string Capture(MimeMessage? message)
    {
        if (message == null)
        {
            return string.Empty;
        }

        try
        {
            // Each call gets a new GUID folder, which is created only when TrySave finds a
            // qualifying part.
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "PrineZo",
                "MediaLibrary",
                "forms",
                Guid.NewGuid().ToString("N"));
            var saved = new List<FormMediaFile>();
            foreach (var entity in message.BodyParts)
            {
                // Entities that are not MimePart are skipped.
                if (entity is not MimePart part)
                {
                    continue;
                }

                if (TrySave(part, folder, out var file))
                {
                    saved.Add(file);
                }
            }

            // No saved media gives an empty string, which Read treats as an empty list.
            return saved.Count == 0 ? string.Empty : JsonSerializer.Serialize(saved);
        }
        catch (Exception ex)
        {
            // Any failure is logged and reported as no media, so the calling queue method still
            // inserts its item.
            SimpleFileLogger.LogError("A website form attachment could not be saved.", ex);
            return string.Empty;
        }
    }

    public static IReadOnlyList<FormMediaFile> Read(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return Array.Empty<FormMediaFile>();
        }

        try
        {
            // A JSON null gives an empty list instead of null.
            return JsonSerializer.Deserialize<List<FormMediaFile>>(json) ?? new List<FormMediaFile>();
        }
        catch (JsonException)
        {
            return Array.Empty<FormMediaFile>();
        }
    }

    /// <summary>
    /// The credit is the trimmed name, or the email when the name is empty. The reason is
    /// "Submitted by " plus the credit, with the email after a space when both are present, and a
    /// final period; it is empty when neither is given.
    /// </summary>
    public static int Import(IReadOnlyList<FormMediaFile>? files, string submitterName, string submitterEmail)
    {
        if (files == null || files.Count == 0)
        {
            return 0;
        }

        var name = (submitterName ?? "").Trim();
        var email = (submitterEmail ?? "").Trim();
        var credit = name.Length > 0 ? name : email;
        var reason = credit.Length == 0 ? "" : "Submitted by " + credit + (email.Length > 0 && name.Length > 0 ? " " + email : "") + ".";

        var added = 0;
        foreach (var file in files)
        {
            // Null entries, blank paths and files no longer on disk are skipped without counting.
            if (file == null || string.IsNullOrWhiteSpace(file.Path) || !File.Exists(file.Path))
            {
                continue;
            }

            // Video is decided from the path; anything else is tried as an image, and files that
            // fail preparation are skipped.
            if (MediaVideoPrep.IsVideoFile(file.Path))
            {
                if (!MediaVideoPrep.TryPrepareFile(file.Path, out var video, out _))
                {
                    continue;
                }

                // Only inbox adds that return a positive id are counted.
                if (MediaLibraryDatabase.Instance.AddReferenceToInbox(video, "Video", credit, reason, "Email form", "") > 0)
                {
                    added++;
                }
            }
            else if (MediaImagePrep.TryPrepare(file.Path, out var image, out _))
            {
                if (MediaLibraryDatabase.Instance.AddImageToInbox(image, "Photo", credit, reason, "Email form", "") > 0)
                {
                    added++;
                }
            }
        }

        return added;
    }

    private static bool TrySave(MimePart part, string folder, out FormMediaFile saved)
    {
        saved = new FormMediaFile();
        // The name is reduced to its last path segment; a blank name becomes "attachment", which
        // has no extension.
        var fileName = string.IsNullOrWhiteSpace(part.FileName) ? "attachment" : Path.GetFileName(part.FileName);
        var type = part.ContentType?.MediaType ?? "";
        // A part qualifies by its top-level media type or by its file extension; anything else is
        // skipped.
        var isVideo = type.Equals("video", StringComparison.OrdinalIgnoreCase) || MediaVideoPrep.IsVideoFile(fileName);
        var isImage = type.Equals("image", StringComparison.OrdinalIgnoreCase) || MediaImagePrep.IsImageFile(fileName);
        if (!isVideo && !isImage)
        {
            return false;
        }

        // Videos may be up to 209715200 bytes and images up to 12582912 bytes.
        var maxBytes = isVideo ? 209715200L : 12582912L;
        Directory.CreateDirectory(folder);
        // The stored name is a new GUID plus the original extension, so attachments with the same
        // name do not collide.
        var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(fileName));
        long size;
        try
        {
            using (var target = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var limited = new LimitedWriteStream(target, maxBytes))
            {
                // Going over the cap throws IOException from LimitedWriteStream; the handler below
                // deletes the partial file and returns false.
                part.Content.DecodeTo(limited);
                size = limited.Written;
            }
        }
        catch (IOException)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            return false;
        }

        // An attachment that decodes to zero bytes is deleted and not listed.
        if (size <= 0)
        {
            File.Delete(path);
            return false;
        }

        // When ContentType is missing, MimeType falls back to a default chosen by the video flag.
        saved = new FormMediaFile
        {
            FileName = fileName,
            MimeType = part.ContentType?.MimeType ?? (isVideo ? "video/mp4" : "image/jpeg"),
            Path = path,
            Size = size,
        };
        return true;
    }

    /// <summary>
    /// A write-only wrapper that checks before each write. With a cap of 10, Written 8 and a write
    /// of 4, it throws before any of those 4 bytes reach the file, so the file never goes over the
    /// cap.
    /// </summary>
    private sealed class LimitedWriteStream : Stream
    {
        private readonly Stream _inner;
        private readonly long _max;
        public LimitedWriteStream(Stream inner, long max)
        {
            _inner = inner;
            _max = max;
        }

        public long Written { get; private set; }
        public override bool CanWrite => true;
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (Written + count > _max)
            {
                throw new IOException("The attachment is over the size limit.");
            }

            _inner.Write(buffer, offset, count);
            Written += count;
        }

        public override void Flush()
        {
            _inner.Flush();
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        /// <summary>
        /// Length and Position report bytes written; reading, seeking and resizing are not
        /// supported.
        /// </summary>
        public override long Length => Written;
        public override long Position { get => Written; set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}

/// <summary>
/// The record that Capture serializes and Read deserializes; Path is the full local path of the
/// saved copy.
/// </summary>
public sealed class FormMediaFile
{
    public string FileName { get; set; } = "";
    public string MimeType { get; set; } = "";
    public string Path { get; set; } = "";
    public long Size { get; set; }
}
