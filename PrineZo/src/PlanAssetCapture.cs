using System.IO;
using System.Security.Cryptography;

namespace PrineZo;

/// <summary>
/// One captured save of a worship plan file, with the digest of the exact bytes read.
/// </summary>
public sealed class PlanAssetCapture
{
    private static readonly object SessionGate = new();
    private static string _session = Guid.NewGuid().ToString("N");
    /// <summary>
    /// Counter for the current session; the first capture after BeginSession gets 1, so zero stays
    /// free to mean unstamped.
    /// </summary>
    private static int _nextSequence;

    /// <summary>
    /// The capture session currently assigning sequence numbers.
    /// </summary>
    public static string CurrentSession
    {
        get
        {
            lock (SessionGate)
            {
                return _session;
            }
        }
    }

    /// <summary>
    /// Starts a new capture session and restarts its sequence numbers.
    /// </summary>
    public static void BeginSession()
    {
        lock (SessionGate)
        {
            _session = Guid.NewGuid().ToString("N");
            _nextSequence = 0;
        }
    }

    /// <summary>
    /// True only when both reads came from the same stable file snapshot.
    /// </summary>
    public bool Consistent { get; init; }

    /// <summary>
    /// Exact bytes captured from the [file].
    /// </summary>
    public byte[] Bytes { get; init; } = Array.Empty<byte>();

    /// <summary>
    /// SHA-256 of Bytes.
    /// Empty for a missing, unreadable, or changing file.
    /// </summary>
    public string Sha256 { get; init; } = string.Empty;

    /// <summary>
    /// File timestamp that belonged to the snapshot.
    /// Zero when the capture failed.
    /// </summary>
    public long SourceTicks { get; init; }

    /// <summary>
    /// Plan revision recorded with the source.
    /// </summary>
    public int Revision { get; init; }

    /// <summary>
    /// Logical publish sequence assigned while the file was consistent.
    /// Zero means the capture failed and the item is left unstamped.
    /// </summary>
    public int Sequence { get; init; }

    /// <summary>
    /// Capture session that assigned Sequence.
    /// </summary>
    public string Session { get; init; } = string.Empty;

    /// <summary>
    /// Sanitized name safe to send as [assetName].
    /// </summary>
    public string FileName { get; init; } = string.Empty;

    /// <summary>
    /// True when the timestamp and length did not change across the read and the number of
    /// bytes read matches the length.
    /// </summary>
    public static bool SameFile(
        long ticksBefore,
        long lengthBefore,
        long ticksAfter,
        long lengthAfter,
        long byteCount)
    {
        // Zero ticks means no usable timestamp, so it never counts as a stable file.
        return ticksBefore > 0 &&
               ticksBefore == ticksAfter &&
               lengthBefore == lengthAfter &&
               byteCount == lengthBefore;
    }

    /// <summary>
    /// Read the file twice, hash the copy, and verify the path still refers to the same file.
    /// </summary>
    public static PlanAssetCapture Take(string path, int revision)
    {
        string source = (path ?? string.Empty).Trim();
        string name = PlanAssetIdentity.FileNameOf(source);
        if (source.Length == 0 || name.Length == 0 || !File.Exists(source))
        {
            return new PlanAssetCapture { FileName = name };
        }

        try
        {
            long before = File.GetLastWriteTimeUtc(source).Ticks;
            long lengthBefore = new FileInfo(source).Length;
            // The file is read twice and both copies must match byte for byte; an editor still
            // saving would make them differ.
            byte[] bytes = File.ReadAllBytes(source);
            byte[] verify = File.ReadAllBytes(source);
            long after = File.GetLastWriteTimeUtc(source).Ticks;
            long lengthAfter = new FileInfo(source).Length;
            // Any disagreement in time, length or content gives an unstamped capture with only the
            // name, never a partial one.
            if (!SameFile(before, lengthBefore, after, lengthAfter, bytes.Length) ||
                verify.Length != bytes.Length ||
                !bytes.AsSpan().SequenceEqual(verify))
            {
                return new PlanAssetCapture { FileName = name };
            }

            byte[] hash = SHA256.HashData(bytes);
            string sha = Convert.ToHexString(hash).ToLowerInvariant();
            if (sha.Length != 64)
            {
                return new PlanAssetCapture { FileName = name };
            }

            int sequence;
            string session;
            // The sequence is taken only after the bytes proved stable, so failed captures use up
            // no number.
            lock (SessionGate)
            {
                // Sequence and session are read under one lock, so a BeginSession in between
                // cannot pair a new number with the old session.
                sequence = ++_nextSequence;
                session = _session;
            }

            return new PlanAssetCapture
            {
                Consistent = true,
                Bytes = bytes,
                Sha256 = sha,
                SourceTicks = before,
                Revision = Math.Max(0, revision),
                Sequence = sequence,
                Session = session,
                FileName = name
            };
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning(
                "A worship plan file could not be captured for upload. " + ex.Message,
                null);
            return new PlanAssetCapture { FileName = name };
        }
    }
}

/// <summary>
/// Decides whether an already landed publish outranks an incoming one.
/// </summary>
public static class PlanAssetPublishOrder
{
    /// <summary>
    /// True when the landed state is kept over the incoming one.
    /// An unstamped incoming save is never refused.
    /// </summary>
    public static bool Keeps(int landedSequence, int incomingSequence)
    {
        // Without sessions, an equal or higher landed sequence wins: landed 3 against incoming 3
        // keeps the landed state.
        return Keeps(string.Empty, landedSequence, string.Empty, incomingSequence);
    }

    /// <summary>
    /// Handheld sequence numbers are scoped by the session that saved them.
    /// A different session advances the plan instead of losing its first save.
    /// </summary>
    public static bool Keeps(
        string landedSession,
        int landedSequence,
        string incomingSession,
        int incomingSequence)
    {
        // Unstamped saves from older data or failed captures always go through.
        if (incomingSequence <= 0)
        {
            return false;
        }

        string landed = (landedSession ?? string.Empty).Trim();
        string incoming = (incomingSession ?? string.Empty).Trim();
        // A different incoming session always wins, because its counter restarted at 1 and would
        // otherwise lose to a higher landed number; a blank incoming session falls through to the
        // plain number compare.
        if (incoming.Length > 0 && !string.Equals(landed, incoming, StringComparison.Ordinal))
        {
            return false;
        }

        return landedSequence >= incomingSequence;
    }
}
