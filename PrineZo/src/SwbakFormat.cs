/*
 * Writes and reads a password-protected backup file made of a 35-byte header, a run of AES-GCM
 * frames and a zero end byte. WriteAsync gzips the SQL stream into FrameWriter, which cuts the
 * compressed bytes into 256 KiB frames numbered from 1, then appends an optional settings frame
 * and the manifest frame, whose SqlSha256 is the hash of the uncompressed SQL. Each frame's nonce
 * is the header's 8-byte prefix plus the frame's counter, and the key comes from PBKDF2-SHA256
 * over the password with the header's salt and iteration count. Open decrypts every frame and
 * gathers the SQL frames into a temp gzip file, ReadManifest decrypts only the manifest frame, and
 * VerifyAsync re-hashes the SQL that Open yields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    public static partial class SwbakFormat
    {
        /// <summary>PBKDF2-SHA256 iterations used for real backups.</summary>
        public const int ProductionIterations = 600_000;

        /// <summary>
        /// ReadHeaderFields accepts only this exact version and KDF byte; a file carrying any other
        /// value is refused.
        /// </summary>
        private const ushort FormatVersion = 1;
        private const byte KdfPbkdf2Sha256 = 1;
        /// <summary>
        /// Open decrypts and then ignores any other type byte, and 0 is read as the end marker, so
        /// no real frame may use 0.
        /// </summary>
        private const byte FrameSql = 1;
        private const byte FrameManifest = 2;
        private const byte FrameSettings = 3;
        private const byte FrameEnd = 0;

        // Magic + 2 version + 1 KDF + 4 iterations + 16 salt + 8 nonce prefix.
        private const int HeaderLength = 35;
        /// <summary>
        /// AES-GCM tag size in bytes; the same value also sizes the 16-byte salt.
        /// </summary>
        private const int TagLength = 16;

        /// <summary>
        /// Plaintext size of each full SQL frame, counted in gzip output bytes rather than SQL
        /// bytes; only the last SQL frame, written by FrameWriter.Flush, may be shorter.
        /// </summary>
        private const int ChunkPlainBytes = 256 * 1024;

        /// <summary>
        /// Properties are written in camelCase and matched without regard to case when read back.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
        };

        /// <summary>
        /// Writes a backup to <paramref name="path"/> atomically: the file appears complete or not at all.
        /// If <paramref name="settings"/> is non-empty, it is encrypted as its own frame
        /// before the final manifest, under the same password.
        /// </summary>
        public static async Task WriteAsync(
            string path,
            string password,
            BackupManifest manifest,
            Stream sql,
            int iterations,
            CancellationToken cancellationToken,
            ReadOnlyMemory<byte> settings = default)
        {
            if (string.IsNullOrEmpty(password))
                throw new InvalidOperationException("A backup needs a password.");
            // The count is stored in the header and readers reject values below 1, so the same
            // limit is checked here.
            if (iterations < 1)
                throw new ArgumentOutOfRangeException(nameof(iterations));

            // All writing goes to the .partial sibling; the real path is touched only after every
            // frame and the end byte are flushed.
            var partial = path + ".partial";
            // GetFullPath lets a bare file name still yield its folder; a null folder, as for a
            // root path, falls back to the current directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)) ?? ".");
            // Fresh 16-byte salt per file, stored at header offsets 11 to 26, so the same password
            // gives a different key in each file.
            var salt = RandomNumberGenerator.GetBytes(TagLength);
            // Random 8-byte nonce prefix; each frame's nonce appends its 4-byte counter to it.
            var noncePrefix = RandomNumberGenerator.GetBytes(8);
            var key = DeriveKey(password, salt, iterations);
            try
            {
                // FileShare.None keeps other processes from opening the partial file while it is
                // written.
                using var output = new FileStream(partial, FileMode.Create, FileAccess.Write, FileShare.None);
                WriteHeader(output, iterations, salt, noncePrefix);

                using var hash = SHA256.Create();
                // FrameWriter numbers SQL frames from 1; the later frames carry on from
                // NextCounter so that no nonce repeats under this key.
                var frames = new FrameWriter(output, key, noncePrefix);
                // leaveOpen keeps FrameWriter usable after this block disposes the gzip stream;
                // disposing is what writes the final compressed bytes and the gzip trailer into
                // it.
                using (var gzip = new GZipStream(frames, CompressionLevel.Optimal, leaveOpen: true))
                {
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = await sql.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // The hash covers the uncompressed SQL, which is what VerifyAsync hashes
                        // again after decompressing.
                        hash.TransformBlock(buffer, 0, read, null, 0);
                        await gzip.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                    }
                    hash.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
                }
                // Must follow the gzip block, since it emits the last, possibly short, SQL frame
                // holding the trailer. Example: 600 KiB of gzip output gives frames of 256, 256
                // and 88 KiB with counters 1, 2 and 3, and NextCounter becomes 4.
                frames.Flush();
                // The caller's manifest object is updated in place; the hash is only known once
                // every SQL byte is read, which is why the manifest frame goes last.
                manifest.SqlSha256 = Convert.ToHexString(hash.Hash ?? Array.Empty<byte>()).ToLowerInvariant();

                var counter = frames.NextCounter;
                // Following the example above, settings take counter 4 and the manifest 5; without
                // settings the manifest takes 4.
                if (!settings.IsEmpty)
                {
                    WriteFrame(output, key, noncePrefix, counter, FrameSettings, settings.Span);
                    counter++;
                }
                var manifestJson = JsonSerializer.SerializeToUtf8Bytes(manifest, JsonOptions);
                WriteFrame(output, key, noncePrefix, counter, FrameManifest, manifestJson);
                // A single zero byte tells both readers to stop before reading anything more as a
                // frame.
                output.WriteByte(FrameEnd);
                await output.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                // On any failure, including cancellation, the partial file is removed and the key
                // wiped before the exception goes on.
                TryDelete(partial);
                CryptographicOperations.ZeroMemory(key);
                throw;
            }
            CryptographicOperations.ZeroMemory(key);

            // File.Move without overwrite throws when the target exists, so an older backup at the
            // same path is removed first.
            if (File.Exists(path)) File.Delete(path);
            File.Move(partial, path);
        }

        /// <summary>Reads the manifest, which is small and still encrypted as its own final frame.</summary>
        public static BackupManifest ReadManifest(string path, string password)
        {
            // ReadHeader derives the key with the file's own salt and iteration count, so this
            // costs one full PBKDF2 run.
            using var input = OpenInput(path);
            var (key, noncePrefix) = ReadHeader(input, password);
            try
            {
                return ReadManifestFrame(input, key, noncePrefix);
            }
            finally
            {
                CryptographicOperations.ZeroMemory(key);
            }
        }

        /// <summary>Re-hashes the SQL without importing it. True when the stored hash still matches.</summary>
        public static async Task<bool> VerifyAsync(string path, string password, CancellationToken cancellationToken)
        {
            // Open decrypts every frame first, so a wrong password or an altered frame throws from
            // here instead of returning false.
            using var opened = Open(path, password);
            using var hash = SHA256.Create();
            var buffer = new byte[64 * 1024];
            int read;
            while ((read = await opened.Sql.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken).ConfigureAwait(false)) > 0)
            {
                hash.TransformBlock(buffer, 0, read, null, 0);
            }
            hash.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            var actual = Convert.ToHexString(hash.Hash ?? Array.Empty<byte>()).ToLowerInvariant();
            // Both sides are lowercase hex, the form WriteAsync stored, so an ordinal compare
            // matches equal hashes.
            return string.Equals(actual, opened.Manifest.SqlSha256, StringComparison.Ordinal);
        }

        /// <summary>Opens the SQL for reading. Dispose the result; it deletes its decrypted temp file.</summary>
        public static SwbakRead Open(string path, string password)
        {
            // The input is closed when Open returns; the returned reader works only from the temp
            // file.
            using var input = OpenInput(path);
            var (key, noncePrefix) = ReadHeader(input, password);
            try
            {
                // A GUID name keeps separate opens from sharing a temp file; the file receives the
                // SQL frames back to back, which together form one gzip stream.
                var tempPath = Path.Combine(Path.GetTempPath(), "lorlevel-bak-" + Guid.NewGuid().ToString("N") + ".gz");
                BackupManifest? manifest = null;
                var settings = Array.Empty<byte>();
                try
                {
                    using (var temp = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // Frames are handled in file order; the counter stored in each frame
                        // rebuilds its nonce.
                        while (true)
                        {
                            var type = input.ReadByte();
                            // End of file without the end byte also stops the loop; a missing
                            // manifest is caught below.
                            if (type < 0) break;
                            if (type == FrameEnd) break;

                            var length = ReadInt32(input);
                            var cipher = new byte[length];
                            ReadExact(input, cipher);
                            var tag = new byte[TagLength];
                            ReadExact(input, tag);
                            var counter = ReadUInt32(input);
                            // Frames of every type are decrypted, so a wrong password fails on the
                            // first frame read.
                            var plain = Decrypt(key, noncePrefix, counter, cipher, tag);
                            if (type == FrameSql)
                                temp.Write(plain);
                            else if (type == FrameManifest)
                                manifest = JsonSerializer.Deserialize<BackupManifest>(plain, JsonOptions);
                            else if (type == FrameSettings)
                                settings = plain;
                        }
                    }
                    // Null covers both a missing manifest frame and JSON that deserializes to
                    // null.
                    if (manifest == null || string.IsNullOrWhiteSpace(manifest.SqlSha256))
                        throw new InvalidDataException("The backup file has no description.");

                    // The returned reader gets both streams; gzip decompresses as the caller
                    // reads.
                    var deflate = new FileStream(tempPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    var gzip = new GZipStream(deflate, CompressionMode.Decompress);
                    return new SwbakRead(manifest, gzip, tempPath, settings);
                }
                catch
                {
                    // Removes the temp file only when Open fails; on success the returned reader
                    // takes it over.
                    TryDelete(tempPath);
                    throw;
                }
            }
            finally
            {
                // Runs on success too: all decryption is finished by now and the returned stream
                // needs no key.
                CryptographicOperations.ZeroMemory(key);
            }
        }

        /// <summary>
        /// Walks the frames up to the first manifest frame and decrypts only that one.
        /// </summary>
        private static BackupManifest ReadManifestFrame(FileStream input, byte[] key, byte[] noncePrefix)
        {
            while (true)
            {
                var type = input.ReadByte();
                if (type < 0 || type == FrameEnd) break;
                var length = ReadInt32(input);
                if (type == FrameSql)
                {
                    // Skip the large SQL body by seeking past it and its tag/counter.
                    input.Position += length + TagLength + 4;
                    continue;
                }
                // Other non-SQL frames, such as settings, are read in full but never decrypted.
                var cipher = new byte[length];
                ReadExact(input, cipher);
                var tag = new byte[TagLength];
                ReadExact(input, tag);
                var counter = ReadUInt32(input);
                if (type == FrameManifest)
                {
                    var plain = Decrypt(key, noncePrefix, counter, cipher, tag);
                    var m = JsonSerializer.Deserialize<BackupManifest>(plain, JsonOptions);
                    if (m == null) throw new InvalidDataException("The backup file has no description.");
                    return m;
                }
            }
            // Reached at end of file or at the end byte with no manifest frame seen.
            throw new InvalidDataException("The backup file has no description.");
        }

        private static void WriteHeader(Stream output, int iterations, byte[] salt, byte[] noncePrefix)
        {
            // Layout: magic at 0 to 3, little-endian version at 4 to 5, KDF byte at 6,
            // little-endian iterations at 7 to 10, salt at 11 to 26, nonce prefix at 27 to 34.
            Span<byte> header = stackalloc byte[HeaderLength];
            header[0] = (byte)'S'; header[1] = (byte)'W'; header[2] = (byte)'B'; header[3] = (byte)'K';
            System.Buffers.Binary.BinaryPrimitives.WriteUInt16LittleEndian(header.Slice(4, 2), FormatVersion);
            header[6] = KdfPbkdf2Sha256;
            System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(header.Slice(7, 4), iterations);
            salt.CopyTo(header.Slice(11, TagLength));
            noncePrefix.CopyTo(header.Slice(27, 8));
            output.Write(header);
        }

        private static (byte[] Key, byte[] NoncePrefix) ReadHeader(FileStream input, string password)
        {
            // Header fields are checked before the password, so a file that is not a backup is
            // reported as such even with an empty password.
            var (_, noncePrefix, iterations, salt) = ReadHeaderFields(input);
            if (string.IsNullOrEmpty(password)) throw new InvalidOperationException("A backup needs a password.");

            var key = DeriveKey(password, salt, iterations);
            return (key, noncePrefix);
        }

        private static (byte[] Key, byte[] NoncePrefix, int Iterations, byte[] Salt) ReadHeaderFields(FileStream input)
        {
            var header = new byte[HeaderLength];
            // A file shorter than 35 bytes fails here as damaged.
            ReadExact(input, header);
            if (header[0] != 'S' || header[1] != 'W' || header[2] != 'B' || header[3] != 'K')
                throw new InvalidDataException("That file is not a LorleVel™ backup.");
            var version = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(header.AsSpan(4, 2));
            if (version != FormatVersion || header[6] != KdfPbkdf2Sha256)
                throw new InvalidDataException("That backup was written by a newer LorleVel™.");
            var iterations = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(7, 4));
            // The count drives PBKDF2, which needs at least one iteration.
            if (iterations < 1) throw new InvalidDataException("That backup file is damaged.");

            var salt = header.AsSpan(11, TagLength).ToArray();
            var noncePrefix = header.AsSpan(27, 8).ToArray();
            return (Array.Empty<byte>(), noncePrefix, iterations, salt);
        }

        private static byte[] Decrypt(byte[] key, byte[] noncePrefix, uint counter, byte[] cipher, byte[] tag)
        {
            // GCM adds no padding, so the plaintext is exactly as long as the ciphertext.
            var plain = new byte[cipher.Length];
            try
            {
                using var gcm = new AesGcm(key, TagLength);
                gcm.Decrypt(Nonce(noncePrefix, counter), cipher, tag, plain);
                return plain;
            }
            catch (AuthenticationTagMismatchException)
            {
                // The usual case: the wrong password.
                throw new InvalidDataException("That password did not open the backup.");
            }
        }

        /// <summary>
        /// Writes one encrypted frame in the layout the readers expect: type byte, 4-byte
        /// little-endian cipher length, ciphertext, 16-byte tag, 4-byte little-endian counter.
        /// The counter also makes the frame's nonce, so each counter is used once per file.
        /// </summary>
        private static void WriteFrame(Stream output, byte[] key, byte[] noncePrefix, uint counter, byte type, ReadOnlySpan<byte> plain)
        {
            // The ciphertext matches the plaintext length and the 16-byte tag is written after it
            // separately.
            var cipher = new byte[plain.Length];
            var tag = new byte[TagLength];
            using (var gcm = new AesGcm(key, TagLength))
            {
                gcm.Encrypt(Nonce(noncePrefix, counter), plain, cipher, tag);
            }
            // One 4-byte scratch array holds the length first and the counter after.
            var four = new byte[4];
            output.WriteByte(type);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(four, cipher.Length);
            output.Write(four, 0, 4);
            output.Write(cipher, 0, cipher.Length);
            output.Write(tag, 0, tag.Length);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32LittleEndian(four, counter);
            output.Write(four, 0, 4);
        }

        /// <summary>
        /// Builds the 12-byte GCM nonce from the 8-byte prefix and the counter in big-endian order.
        /// Example: counter 3 fills bytes 8 to 11 with 00 00 00 03.
        /// </summary>
        private static byte[] Nonce(byte[] noncePrefix, uint counter)
        {
            var nonce = new byte[12];
            noncePrefix.CopyTo(nonce, 0);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(nonce.AsSpan(8, 4), counter);
            return nonce;
        }

        /// <summary>
        /// Produces a 32-byte key, so AesGcm runs as AES-256; the password is taken as its UTF-8
        /// bytes.
        /// </summary>
        private static byte[] DeriveKey(string password, byte[] salt, int iterations)
            => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, iterations, HashAlgorithmName.SHA256, 32);

        private static FileStream OpenInput(string path)
            => new(path, FileMode.Open, FileAccess.Read, FileShare.Read);

        private static int ReadInt32(Stream input)
        {
            var b = new byte[4];
            ReadExact(input, b);
            return System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(b);
        }

        private static uint ReadUInt32(Stream input)
        {
            var b = new byte[4];
            ReadExact(input, b);
            return System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(b);
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so it loops; a zero return means the file
        /// ended partway through a field.
        /// </summary>
        private static void ReadExact(Stream input, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = input.Read(buffer, read, buffer.Length - read);
                if (n == 0) throw new InvalidDataException("That backup file is damaged.");
                read += n;
            }
        }

        /// <summary>
        /// Errors are swallowed so that cleanup never hides the exception that led to it.
        /// </summary>
        private static void TryDelete(string path)
        {
            try { if (File.Exists(path)) File.Delete(path); } catch (Exception) { }
        }

        /// <summary>
        /// Accepts SQL chunks and encrypts each one as soon as a full chunk is buffered, so memory
        /// stays bounded no matter how large the data behind the backup grows.
        /// </summary>
        private sealed class FrameWriter : Stream
        {
            private readonly Stream _output;
            private readonly byte[] _key;
            private readonly byte[] _noncePrefix;
            /// <summary>
            /// Holds at most one chunk of gzip output; _filled counts its used bytes.
            /// </summary>
            private readonly byte[] _pending = new byte[ChunkPlainBytes];
            private int _filled;
            /// <summary>
            /// Counter for the next SQL frame; starts at 1 and rises by one per frame written.
            /// </summary>
            private uint _counter = 1;

            public FrameWriter(Stream output, byte[] key, byte[] noncePrefix)
            {
                _output = output;
                _key = key;
                _noncePrefix = noncePrefix;
            }

            /// <summary>
            /// WriteAsync reads this after the last Flush to number the frames that follow.
            /// </summary>
            public uint NextCounter => _counter;

            public override bool CanWrite => true;
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Example: with 200 KiB pending, a 100 KiB write takes 56 KiB, writes a full
                // frame, then keeps the other 44 KiB pending.
                while (count > 0)
                {
                    var room = _pending.Length - _filled;
                    var take = Math.Min(room, count);
                    Buffer.BlockCopy(buffer, offset, _pending, _filled, take);
                    _filled += take;
                    offset += take;
                    count -= take;
                    if (_filled == _pending.Length) FlushPending();
                }
            }

            public override void Flush()
            {
                // Skips an empty buffer so that no zero-length frame is written.
                if (_filled > 0) FlushPending();
            }

            private void FlushPending()
            {
                // Each frame goes straight to the file stream, ahead of any later settings and
                // manifest frames.
                WriteFrame(_output, _key, _noncePrefix, _counter, FrameSql, _pending.AsSpan(0, _filled));
                _counter++;
                _filled = 0;
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
