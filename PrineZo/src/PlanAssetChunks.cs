namespace PrineZo;

/// <summary>
/// How a stored slide asset is cut into bounded chunks and joined again, so no
/// single message has to hold a whole file.
/// </summary>
public static class PlanAssetChunks
{
    /// <summary>Bytes per chunk, a mebibyte apiece.</summary>
    public const int ChunkBytes = 1_048_576;

    /// <summary>The chunks a payload is cut into, in order.</summary>
    public static IReadOnlyList<byte[]> Split(byte[] data)
    {
        // A null payload is treated as empty.
        byte[] payload = data ?? Array.Empty<byte>();
        if (payload.Length == 0)
        {
            // An empty payload still gives one empty chunk, so the receiver always gets at least
            // one message.
            return new[] { Array.Empty<byte>() };
        }

        // Ceiling division. For example 2,500,000 bytes gives 3 chunks: 1,048,576, 1,048,576 and
        // 402,848.
        int count = (payload.Length + ChunkBytes - 1) / ChunkBytes;
        var chunks = new List<byte[]>(count);
        for (int at = 0; at < count; at++)
        {
            int offset = at * ChunkBytes;
            // Only the last chunk can be shorter than ChunkBytes.
            int length = Math.Min(ChunkBytes, payload.Length - offset);
            byte[] part = new byte[length];
            Buffer.BlockCopy(payload, offset, part, 0, length);
            chunks.Add(part);
        }

        return chunks;
    }

    /// <summary>What the chunks become when joined in order.</summary>
    public static byte[] Join(IReadOnlyList<byte[]>? chunks)
    {
        if (chunks == null || chunks.Count == 0)
        {
            return Array.Empty<byte>();
        }

        int length = 0;
        foreach (byte[] part in chunks)
        {
            // A null chunk counts as zero bytes.
            length += part?.Length ?? 0;
        }

        byte[] joined = new byte[length];
        int at = 0;
        foreach (byte[] part in chunks)
        {
            // Null and empty chunks are skipped, so joining one empty chunk gives an empty array,
            // which undoes Split of an empty payload.
            if (part == null || part.Length == 0)
            {
                continue;
            }

            Buffer.BlockCopy(part, 0, joined, at, part.Length);
            at += part.Length;
        }

        return joined;
    }
}
