/*
 * Stores worship plan files in MySQL, keyed by their lowercase hex SHA-256. Each file has one
 * header row in worship_plan_assets, and its content is split into rows of up to 1 MiB in
 * worship_plan_asset_chunks, keyed by asset id and chunk index. StoreFile and StoreCaptured ensure
 * the schema, then either reuse the row that has the same hash or insert a header followed by the
 * chunks; if anything fails after the insert, both are deleted. TryCopyTo joins the chunks in
 * index order into a ".part" file, checks its hash, moves it into place and restores the stored
 * write time. Each public call opens and closes its own connection, and the private helpers use
 * that open connection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using MySqlConnector;

namespace PrineZo
{
    public sealed class WorshipPlanAssetDatabase : PrineZoDatabase
    {
        private static readonly WorshipPlanAssetDatabase InstanceValue = new WorshipPlanAssetDatabase();
        public static WorshipPlanAssetDatabase Instance { get { return InstanceValue; } }

        /// <summary>
        /// Both tables use IF NOT EXISTS, so this can run on every call. The unique key on sha256
        /// allows at most one header per hash, and the chunk primary key rejects a second row with
        /// the same index. Errors from Execute are not caught here.
        /// </summary>
        public void EnsureOn(MySqlConnection connection)
        {
            Execute(connection, @"CREATE TABLE IF NOT EXISTS worship_plan_assets (
                asset_id INT NOT NULL AUTO_INCREMENT,
                sha256 CHAR(64) NOT NULL,
                file_name VARCHAR(255) NOT NULL,
                mime VARCHAR(120) NOT NULL DEFAULT '',
                byte_length BIGINT NOT NULL DEFAULT 0,
                chunk_bytes INT NOT NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                PRIMARY KEY (asset_id),
                UNIQUE KEY uq_worship_plan_asset_sha (sha256)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4");
            // source_utc is added separately so that an existing table also gets it. It holds UTC
            // DateTime ticks, and 0 means unknown, which KeepSourceTime ignores.
            TryAddColumn(connection, "worship_plan_assets", "source_utc", "BIGINT NOT NULL DEFAULT 0");
            Execute(connection, @"CREATE TABLE IF NOT EXISTS worship_plan_asset_chunks (
                asset_id INT NOT NULL,
                chunk_index INT NOT NULL,
                chunk_bytes MEDIUMBLOB NOT NULL,
                PRIMARY KEY (asset_id, chunk_index),
                KEY idx_worship_plan_asset_chunks_asset (asset_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4");
        }

        /// <summary>
        /// Returns an empty ref for a missing or unreadable file, the hash and name without an id
        /// when the connection or the store fails, the existing id when the hash is already stored,
        /// and a new id after a verified store.
        /// </summary>
        public PlanAssetRef StoreFile(string path, string sha256 = null)
        {
            string p = (path ?? string.Empty).Trim();
            if (p.Length == 0 || !File.Exists(p)) return new PlanAssetRef();
            string sha = (sha256 ?? string.Empty).Trim().ToLowerInvariant();
            // A supplied hash is accepted by its length and checked against the bytes stored. Anything other than 64 characters
            // makes the file be hashed here, and an unreadable file yields an empty hash.
            if (sha.Length != 64) sha = Hash(p);
            // Returns before any schema or connection work.
            if (sha.Length != 64) return new PlanAssetRef();
            string name = PlanAssetIdentity.FileNameOf(p);
            // EnsureSchema uses its own short connection and only logs its errors, so a schema
            // failure shows up as an exception in the try below.
            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return new PlanAssetRef { Sha256 = sha, FileName = name };
            int assetId = 0;
            try
            {
                // A match on the hash is reused whatever its stored name, and the returned
                // FileName is the one from this call, not the stored one.
                int existing = FindId(sha);
                if (existing > 0) return new PlanAssetRef { AssetId = existing, Sha256 = sha, FileName = name };
                FileInfo info = new FileInfo(p);
                // The write time is stored as ticks so that TryCopyTo can give the copied file the
                // same time.
                long sourceUtc = File.GetLastWriteTimeUtc(p).Ticks;
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO worship_plan_assets
                    (sha256, file_name, mime, byte_length, chunk_bytes, source_utc)
                    VALUES (@sha, @name, @mime, @length, @chunk, @source)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@sha", sha);
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@mime", Mime(name));
                    // The length is taken now, but the bytes are read later, which is why the hash
                    // of the written bytes is compared below.
                    command.Parameters.AddWithValue("@length", info.Length);
                    // This value must match the buffer size in WriteChunks, which is what actually
                    // sets the chunk size.
                    command.Parameters.AddWithValue("@chunk", 1048576);
                    command.Parameters.AddWithValue("@source", sourceUtc);
                    command.ExecuteNonQuery();
                    assetId = (int)command.LastInsertedId;
                }
                // A mismatch comes from the file changing during the copy or from a wrong hash
                // passed in by the caller. Either way, the exception sends control to the catch,
                // which deletes the header and the chunks.
                if (!string.Equals(WriteHashedChunks(assetId, p), sha, StringComparison.Ordinal))
                    throw new InvalidDataException("A worship plan file did not match its SHA-256 while it was stored: " + sha);
                return new PlanAssetRef { AssetId = assetId, Sha256 = sha, FileName = name };
            }
            catch (Exception exception)
            {
                // assetId is set only after the header insert, so there is something to delete
                // only from then on. Chunks are deleted before their header, and a cleanup failure
                // is logged without hiding the original error.
                if (assetId > 0)
                {
                    try
                    {
                        using (MySqlCommand command = new MySqlCommand("DELETE FROM worship_plan_asset_chunks WHERE asset_id = @id", MelronorConnection))
                        { command.Parameters.AddWithValue("@id", assetId); command.ExecuteNonQuery(); }
                        using (MySqlCommand command = new MySqlCommand("DELETE FROM worship_plan_assets WHERE asset_id = @id", MelronorConnection))
                        { command.Parameters.AddWithValue("@id", assetId); command.ExecuteNonQuery(); }
                    }
                    catch (Exception cleanup) { SimpleFileLogger.LogError("Could not remove a partial worship plan file.", cleanup); }
                }
                SimpleFileLogger.LogError("Could not store a worship plan file.", exception);
                return new PlanAssetRef { Sha256 = sha, FileName = name };
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Works from bytes already in memory. Unlike StoreFile, it checks the hash against the
        /// bytes before touching the database, and because WriteChunks writes those same bytes, no
        /// check is needed after writing. A wrong or missing hash returns a ref that carries only
        /// the file name.
        /// </summary>
        public PlanAssetRef StoreCaptured(PlanAssetCapture capture)
        {
            if (capture == null || !capture.Consistent || capture.Bytes == null || (capture.Sha256 ?? string.Empty).Length != 64)
                return new PlanAssetRef();
            string sha = capture.Sha256.Trim().ToLowerInvariant();
            string actual;
            try
            {
                // Convert.ToHexString gives uppercase hex, so it is lowered to compare with the
                // lowered hash passed in.
                actual = Convert.ToHexString(SHA256.HashData(capture.Bytes)).ToLowerInvariant();
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return new PlanAssetRef { FileName = capture.FileName };
            }
            if (!string.Equals(actual, sha, StringComparison.Ordinal))
                return new PlanAssetRef { FileName = capture.FileName };
            string name = PlanAssetIdentity.FileNameOf(capture.FileName);
            // A capture whose name reduces to nothing is not stored, and only the hash is
            // returned.
            if (name.Length == 0) return new PlanAssetRef { Sha256 = sha };
            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return new PlanAssetRef { Sha256 = sha, FileName = name };
            int assetId = 0;
            try
            {
                int existing = FindId(sha);
                if (existing > 0) return new PlanAssetRef { AssetId = existing, Sha256 = sha, FileName = name };
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO worship_plan_assets
                    (sha256, file_name, mime, byte_length, chunk_bytes, source_utc)
                    VALUES (@sha, @name, @mime, @length, @chunk, @source)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@sha", sha);
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@mime", Mime(name));
                    command.Parameters.AddWithValue("@length", (long)capture.Bytes.Length);
                    command.Parameters.AddWithValue("@chunk", 1048576);
                    // The capture's own ticks become source_utc, since there is no file on disk to
                    // read a time from.
                    command.Parameters.AddWithValue("@source", capture.SourceTicks);
                    command.ExecuteNonQuery();
                    assetId = (int)command.LastInsertedId;
                }
                WriteChunks(assetId, capture.Bytes);
                return new PlanAssetRef { AssetId = assetId, Sha256 = sha, FileName = name };
            }
            catch (Exception exception)
            {
                if (assetId > 0)
                {
                    try
                    {
                        using (MySqlCommand command = new MySqlCommand("DELETE FROM worship_plan_asset_chunks WHERE asset_id = @id", MelronorConnection))
                        { command.Parameters.AddWithValue("@id", assetId); command.ExecuteNonQuery(); }
                        using (MySqlCommand command = new MySqlCommand("DELETE FROM worship_plan_assets WHERE asset_id = @id", MelronorConnection))
                        { command.Parameters.AddWithValue("@id", assetId); command.ExecuteNonQuery(); }
                    }
                    catch (Exception cleanup) { SimpleFileLogger.LogError("Could not remove a partial worship plan file.", cleanup); }
                }
                SimpleFileLogger.LogError("Could not store a worship plan file.", exception);
                return new PlanAssetRef { Sha256 = sha, FileName = name };
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns false for a bad hash or path, no connection, an unknown hash, a content mismatch
        /// or any error. The destination is only replaced after the joined file passes the check.
        /// </summary>
        public bool TryCopyTo(string sha256, string destination)
        {
            string sha = (sha256 ?? string.Empty).Trim().ToLowerInvariant();
            string path = (destination ?? string.Empty).Trim();
            if (sha.Length != 64 || path.Length == 0) return false;
            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            // The file is built beside the destination, so "C:\plans\a.pptx" is built as
            // "C:\plans\a.pptx.part" and then moved over any existing file of that name.
            string temporary = path + ".part";
            try
            {
                int id = FindId(sha);
                if (id <= 0) return false;
                // The time is read before the chunks, and an unknown time comes back as 0, which
                // leaves the file time as written.
                long sourceUtc = SourceUtc(id);
                string folder = Path.GetDirectoryName(path);
                // For a bare file name, the folder is empty and no directory is created.
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                // Chunks are appended in chunk_index order. A zero-byte asset has one empty chunk,
                // so it produces an empty file.
                using (MySqlCommand command = new MySqlCommand("SELECT chunk_index, chunk_bytes FROM worship_plan_asset_chunks WHERE asset_id = @id ORDER BY chunk_index", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    using (FileStream output = new FileStream(temporary, FileMode.Create, FileAccess.Write, FileShare.None))
                        while (reader.Read())
                        {
                            byte[] bytes = (byte[])reader["chunk_bytes"];
                            output.Write(bytes, 0, bytes.Length);
                        }
                }
                // When PlanAssetCache.Matches rejects the temporary file, that file is deleted and
                // the destination is left as it was.
                if (!PlanAssetCache.Matches(temporary, sha))
                {
                    File.Delete(temporary);
                    SimpleFileLogger.LogWarning("A worship plan file did not match its stored SHA-256: " + sha);
                    return false;
                }
                File.Move(temporary, path, true);
                KeepSourceTime(path, sourceUtc);
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not copy a worship plan file to this PC.", exception);
                // Only an IOException during this cleanup is ignored.
                try { if (File.Exists(temporary)) File.Delete(temporary); } catch (IOException) { }
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Opens and closes its own connection. If that connection fails, nothing happens, and
        /// table errors are only logged, so callers go on either way.
        /// </summary>
        private void EnsureSchema()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try { EnsureOn(MelronorConnection); }
            catch (Exception exception) { SimpleFileLogger.LogError("Could not create the worship plan file tables.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Skips a blank path, a missing file, and ticks of 0 or less. A positive value is read as
        /// UTC ticks, such as the value from File.GetLastWriteTimeUtc(...).Ticks stored by
        /// StoreFile.
        /// </summary>
        public static void KeepSourceTime(string path, long sourceTicks)
        {
            string full = (path ?? string.Empty).Trim();
            if (full.Length == 0 || sourceTicks <= 0 || !File.Exists(full)) return;
            File.SetLastWriteTimeUtc(full, new DateTime(sourceTicks, DateTimeKind.Utc));
        }

        /// <summary>
        /// NULL and the listed conversion or MySQL errors give 0, meaning unknown. Other exceptions
        /// reach the caller's catch.
        /// </summary>
        private long SourceUtc(int id)
        {
            try
            {
                using (MySqlCommand command = new MySqlCommand("SELECT source_utc FROM worship_plan_assets WHERE asset_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    object value = command.ExecuteScalar();
                    if (value == null || value == DBNull.Value) return 0L;
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exception) when (exception is MySqlException || exception is InvalidCastException || exception is FormatException || exception is OverflowException)
            {
                SimpleFileLogger.LogWarning("A worship plan file has no stored source time. " + exception.Message);
                return 0L;
            }
        }

        /// <summary>
        /// Returns 0 when no header has the hash; the unique key on sha256 means there is at most
        /// one match.
        /// </summary>
        private int FindId(string sha)
        {
            using (MySqlCommand command = new MySqlCommand("SELECT asset_id FROM worship_plan_assets WHERE sha256 = @sha", MelronorConnection))
            {
                command.Parameters.AddWithValue("@sha", sha);
                object value = command.ExecuteScalar();
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        private void WriteChunks(int assetId, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                WriteChunks(assetId, stream);
        }

        /// <summary>
        /// Writes the chunks of a file and returns the SHA-256 of exactly the bytes written.
        /// </summary>
        private string WriteHashedChunks(int assetId, string path)
        {
            // The CryptoStream hashes each byte as WriteChunks reads it. Once a read reaches end
            // of file, it completes the final block, so hasher.Hash is set when WriteChunks
            // returns.
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (SHA256 hasher = SHA256.Create())
            using (CryptoStream stream = new CryptoStream(file, hasher, CryptoStreamMode.Read))
            {
                WriteChunks(assetId, stream);
                return Convert.ToHexString(hasher.Hash).ToLowerInvariant();
            }
        }

        /// <summary>
        /// A null array is treated as empty, which still produces one empty chunk.
        /// </summary>
        private void WriteChunks(int assetId, byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes ?? Array.Empty<byte>(), false))
                WriteChunks(assetId, stream);
        }

        private void WriteChunks(int assetId, Stream stream)
        {
            // 1048576 bytes is 1 MiB, which fits in a MEDIUMBLOB column.
            byte[] buffer = new byte[1048576];
            int index = 0, read;
            // Read may return fewer bytes than the buffer holds, so a chunk is sized to what was
            // read; a 2.5 MiB file read in full blocks gives chunks 0 and 1 of 1 MiB and chunk 2
            // of 0.5 MiB.
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // The buffer is reused on the next read, so each chunk gets its own copy.
                byte[] chunk = new byte[read];
                Buffer.BlockCopy(buffer, 0, chunk, 0, read);
                using (MySqlCommand command = new MySqlCommand("INSERT INTO worship_plan_asset_chunks (asset_id, chunk_index, chunk_bytes) VALUES (@id, @index, @bytes)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", assetId);
                    command.Parameters.AddWithValue("@index", index);
                    command.Parameters.Add("@bytes", MySqlDbType.Blob).Value = chunk;
                    command.ExecuteNonQuery();
                    index++;
                }
            }
            // An empty stream still gets one chunk row at index 0.
            if (index == 0)
                using (MySqlCommand command = new MySqlCommand("INSERT INTO worship_plan_asset_chunks (asset_id, chunk_index, chunk_bytes) VALUES (@id, 0, @bytes)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", assetId);
                    command.Parameters.Add("@bytes", MySqlDbType.Blob).Value = Array.Empty<byte>();
                    command.ExecuteNonQuery();
                }
        }

        /// <summary>
        /// Returns lowercase hex. Only read and access errors give an empty string; any other
        /// exception propagates.
        /// </summary>
        private static string Hash(string path)
        {
            try { using (FileStream stream = File.OpenRead(path)) return Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant(); }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            { SimpleFileLogger.LogWarning("A worship plan file could not be read. " + exception.Message); return string.Empty; }
        }

        private static void Execute(MySqlConnection connection, string sql)
        { using (MySqlCommand command = new MySqlCommand(sql, connection)) command.ExecuteNonQuery(); }

        /// <summary>
        /// Matches the extension without regard to case, so "Plan.PDF" gives application/pdf, and
        /// an unknown or missing extension gives application/octet-stream.
        /// </summary>
        private static string Mime(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            if (extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase))
                return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
            if (extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase)) return "application/pdf";
            if (extension.Equals(".png", StringComparison.OrdinalIgnoreCase)) return "image/png";
            if (extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)) return "image/jpeg";
            if (extension.Equals(".mp4", StringComparison.OrdinalIgnoreCase)) return "video/mp4";
            if (extension.Equals(".mp3", StringComparison.OrdinalIgnoreCase)) return "audio/mpeg";
            return "application/octet-stream";
        }
    }
}
