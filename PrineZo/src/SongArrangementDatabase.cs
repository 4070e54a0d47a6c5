/*
 * Keeps song arrangements, and the files attached to them, in two MySQL tables reached through one
 * shared instance. Each public method opens the inherited connection with ConnectToMySqlDatabase,
 * works on MelronorConnection and closes it in a finally block, so no connection stays open
 * between calls. List and Save first call EnsureOn, which creates both tables and adds
 * arrangement_id to worship_plan_items. On the call that creates the arrangements table, it also
 * seeds default arrangements from song keys. Remove and the file methods skip EnsureOn, so a
 * missing table shows up as a logged error. Errors come back as an empty list, false or null
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// A song can have more than one valid order: a full version, a short version, an
    /// acoustic set, and the same again in a different key. Until now the key lived on
    /// the song row itself, so there was one answer even when there should be several.
    ///
    /// An arrangement may have BPM too, but BPM is optional: a song with no click track
    /// has none, so nothing is forced here.
    /// </summary>
    public sealed class SongArrangementDatabase : PrineZoDatabase
    {
        /// <summary>
        /// The single instance that Instance returns, built once when the class is initialized.
        /// </summary>
        private static readonly SongArrangementDatabase InstanceValue = new SongArrangementDatabase();

        public static SongArrangementDatabase Instance
        {
            get
            {
                return InstanceValue;
            }
        }

        /// <summary>
        /// Called at the start of List and Save so the tables exist before they are read. Both
        /// statements use IF NOT EXISTS and the migration runs only when the arrangements table
        /// is first created, so running this repeatedly adds nothing new.
        /// </summary>
        public void EnsureOn(MySqlConnection connection)
        {
            // Checked before the CREATE below, because once that statement runs the table exists
            // either way and nothing else records that this call was the first.
            bool arrangementsCreated = TableExists(connection, "worship_song_arrangements") == false;
            Execute(connection, @"CREATE TABLE IF NOT EXISTS worship_song_arrangements (
                arrangement_id INT NOT NULL AUTO_INCREMENT,
                song_id INT NOT NULL,
                name VARCHAR(80) NOT NULL DEFAULT '',
                song_key VARCHAR(32) NOT NULL DEFAULT '',
                bpm INT NULL,
                notes VARCHAR(1000) NULL,
                sort_order INT NOT NULL DEFAULT 0,
                updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                PRIMARY KEY (arrangement_id),
                KEY idx_song_arrangements_song (song_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4");

            // File rows point to arrangements only through arrangement_id and there is no foreign
            // key, so the database removes nothing when an arrangement goes; Remove deletes these
            // rows itself.
            Execute(connection, @"CREATE TABLE IF NOT EXISTS worship_arrangement_files (
                file_id INT NOT NULL AUTO_INCREMENT,
                arrangement_id INT NOT NULL,
                label VARCHAR(40) NOT NULL DEFAULT '',
                file_name VARCHAR(255) NOT NULL,
                mime_type VARCHAR(100) NOT NULL DEFAULT '',
                file_size BIGINT NOT NULL DEFAULT 0,
                storage_kind VARCHAR(20) NOT NULL DEFAULT 'Database',
                file_data MEDIUMBLOB NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                PRIMARY KEY (file_id),
                KEY idx_worship_arrangement_files (arrangement_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4");

            // Existing plan items get arrangement_id 0, a value no arrangement row holds, because
            // AUTO_INCREMENT ids start at 1.
            PrineZoDatabase.TryAddColumn(connection, "worship_plan_items", "arrangement_id", "INT NOT NULL DEFAULT 0");
            // Seeding happens only on the call that created the arrangements table. If it throws,
            // the caller's catch logs it, and later calls find the table present and do not seed
            // again.
            if (arrangementsCreated)
            {
                MigrateDefaults(connection);
            }
        }

        /// <summary>
        /// Returns one song's arrangements ordered by sort_order, then id. Save always inserts
        /// sort_order 0, so rows it created come back in creation order. A song id of 0 or less, an
        /// unreachable database or any error gives an empty list.
        /// </summary>
        public List<SongArrangement> List(int songId)
        {
            List<SongArrangement> rows = new List<SongArrangement>();
            // The id test runs first, so an invalid id never opens a connection.
            if (songId <= 0 || ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return rows;
            }

            try
            {
                // Runs inside the try, so a failure to create tables is logged and yields an empty
                // list instead of escaping.
                EnsureOn(MelronorConnection);
                using (MySqlCommand cmd = new MySqlCommand(@"
                    SELECT arrangement_id, song_id, name, song_key, bpm, notes
                    FROM worship_song_arrangements
                    WHERE song_id = @id
                    ORDER BY sort_order, arrangement_id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", songId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(ReadArrangement(reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read song arrangements.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return rows;
        }

        /// <summary>
        /// Inserts when ArrangementId is 0 or less and otherwise updates the matching row. Returns
        /// false for a null row, a song id of 0 or less, a blank name, no connection or a database
        /// error. On success the trimmed name, key and notes are copied back onto row, and a new
        /// row also gets its generated ArrangementId.
        /// </summary>
        public bool Save(SongArrangement row)
        {
            if (row == null || row.SongId <= 0 || string.IsNullOrWhiteSpace(row.Name))
            {
                return false;
            }
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return false;
            }

            try
            {
                EnsureOn(MelronorConnection);
                // After trimming, the text is cut to the 80- and 32-character column widths; a
                // 90-character name, for example, keeps its first 80 characters.
                string name = row.Name.Trim();
                if (name.Length > 80)
                {
                    name = name.Substring(0, 80);
                }
                string key = (row.SongKey ?? string.Empty).Trim();
                if (key.Length > 32)
                {
                    key = key.Substring(0, 32);
                }
                string notes = (row.Notes ?? string.Empty).Trim();
                // A missing or non-positive BPM is stored as NULL: Bpm 0 or -5 writes NULL, while
                // Bpm 72 writes 72. The row's own Bpm is left as it was.
                object bpm = row.Bpm.HasValue && row.Bpm.Value > 0 ? (object)row.Bpm.Value : DBNull.Value;

                if (row.ArrangementId <= 0)
                {
                    using (MySqlCommand cmd = new MySqlCommand(@"
                        INSERT INTO worship_song_arrangements (song_id, name, song_key, bpm, notes, sort_order)
                        VALUES (@song, @name, @key, @bpm, @notes, 0);", MelronorConnection))
                    {
                        cmd.Parameters.AddWithValue("@song", row.SongId);
                        cmd.Parameters.AddWithValue("@name", name);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@bpm", bpm);
                        cmd.Parameters.AddWithValue("@notes", notes);
                        cmd.ExecuteNonQuery();
                        // Written back so the next Save of the same object takes the update branch
                        // instead of inserting a second row.
                        row.ArrangementId = (int)cmd.LastInsertedId;
                    }
                }
                else
                {
                    // Because of the song_id condition, an id that belongs to another song matches
                    // no row. The affected count is not read, so that case still returns true.
                    using (MySqlCommand cmd = new MySqlCommand(@"
                        UPDATE worship_song_arrangements
                        SET name = @name, song_key = @key, bpm = @bpm, notes = @notes, updated_at = CURRENT_TIMESTAMP
                        WHERE arrangement_id = @id AND song_id = @song;", MelronorConnection))
                    {
                        cmd.Parameters.AddWithValue("@name", name);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@bpm", bpm);
                        cmd.Parameters.AddWithValue("@notes", notes);
                        cmd.Parameters.AddWithValue("@id", row.ArrangementId);
                        cmd.Parameters.AddWithValue("@song", row.SongId);
                        cmd.ExecuteNonQuery();
                    }
                }
                // Runs only after the statement succeeded, so on failure the caller's object keeps
                // its original text.
                row.Name = name;
                row.SongKey = key;
                row.Notes = notes;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save a song arrangement.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes the arrangement's file rows, then the arrangement row, and returns true only
        /// when the arrangement row was removed. An id that has files but no arrangement loses the
        /// files and still returns false.
        /// </summary>
        public bool Remove(int arrangementId)
        {
            if (arrangementId <= 0 || ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return false;
            }

            try
            {
                // Runs before the arrangement delete; if it throws, the arrangement row is left
                // untouched.
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM worship_arrangement_files WHERE arrangement_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", arrangementId);
                    cmd.ExecuteNonQuery();
                }
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM worship_song_arrangements WHERE arrangement_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", arrangementId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not remove a song arrangement.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads only file metadata: file_data is left out of the SELECT, so listing never loads
        /// the stored bytes. Rows come back in file_id order. An invalid id, no connection or an
        /// error gives an empty list.
        /// </summary>
        public List<ArrangementFile> ListFiles(int arrangementId)
        {
            List<ArrangementFile> rows = new List<ArrangementFile>();
            if (arrangementId <= 0 || ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return rows;
            }

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    SELECT file_id, arrangement_id, label, file_name, mime_type, file_size
                    FROM worship_arrangement_files
                    WHERE arrangement_id = @id
                    ORDER BY file_id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", arrangementId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(new ArrangementFile
                            {
                                FileId = reader.GetInt32("file_id"),
                                ArrangementId = reader.GetInt32("arrangement_id"),
                                Label = reader.GetString("label"),
                                FileName = reader.GetString("file_name"),
                                MimeType = reader.GetString("mime_type"),
                                Size = reader.GetInt64("file_size")
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read arrangement files.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        /// <summary>
        /// Stores one file's bytes in the database row itself, marked with storage_kind 'Database'.
        /// Some input is refused before any connection: an id of 0 or less, null or empty bytes,
        /// more than 12,582,912 bytes (12 × 1024 × 1024, under MEDIUMBLOB's 16 MiB limit), or a
        /// name that SongArrangementRules.AllowedFile refuses.
        /// </summary>
        public bool SaveFile(int arrangementId, string label, string fileName, string mimeType, byte[] bytes)
        {
            if (arrangementId <= 0 || bytes == null || bytes.Length == 0 || bytes.Length > 12582912)
            {
                return false;
            }
            if (SongArrangementRules.AllowedFile(fileName) == false || ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return false;
            }

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    INSERT INTO worship_arrangement_files
                        (arrangement_id, label, file_name, mime_type, file_size, storage_kind, file_data)
                    VALUES (@id, @label, @name, @mime, @size, 'Database', @data);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", arrangementId);
                    cmd.Parameters.AddWithValue("@label", (label ?? string.Empty).Trim());
                    // Only the last path segment is kept, so "charts/lead.pdf" is stored as
                    // "lead.pdf".
                    cmd.Parameters.AddWithValue("@name", System.IO.Path.GetFileName(fileName));
                    cmd.Parameters.AddWithValue("@mime", (mimeType ?? string.Empty).Trim());
                    // The size is taken from the byte array rather than from the caller, so
                    // file_size matches the stored data.
                    cmd.Parameters.AddWithValue("@size", bytes.Length);
                    cmd.Parameters.AddWithValue("@data", bytes);
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not store an arrangement file.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the name, MIME type and bytes of one file. It returns null for an id of 0 or
        /// less, no connection, no matching row, NULL file_data or a database error.
        /// </summary>
        public (string FileName, string MimeType, byte[] Bytes)? ReadFile(int fileId)
        {
            if (fileId <= 0 || ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return null;
            }

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT file_name, mime_type, file_data FROM worship_arrangement_files WHERE file_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", fileId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // file_data is a nullable column, so the NULL check has to come before the
                        // byte[] cast below.
                        if (reader.Read() == false || reader.IsDBNull(reader.GetOrdinal("file_data")))
                        {
                            return null;
                        }
                        return (reader.GetString("file_name"), reader.GetString("mime_type"), (byte[])reader["file_data"]);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read an arrangement file.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns true only when a row was actually deleted, so an unknown id gives false.
        /// </summary>
        public bool RemoveFile(int fileId)
        {
            if (fileId <= 0 || ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return false;
            }
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM worship_arrangement_files WHERE file_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", fileId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not remove an arrangement file.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Runs only when EnsureOn has just created the arrangements table; the NOT EXISTS test keeps it from adding a second default
        /// to a song that already has any arrangement.
        /// </summary>
        private static void MigrateDefaults(MySqlConnection connection)
        {
            // A song that already carries a key gets one matching arrangement, so nothing
            // that worked before stops working and every attachment has somewhere to go.
            Execute(connection, @"
                INSERT INTO worship_song_arrangements (song_id, name, song_key, bpm, notes, sort_order)
                SELECT s.song_id, 'Default', TRIM(s.song_key), NULL, '', 0
                FROM worship_songs s
                WHERE TRIM(s.song_key) <> ''
                  AND NOT EXISTS (
                    SELECT 1 FROM worship_song_arrangements a WHERE a.song_id = s.song_id
                  );");
        }

        /// <summary>
        /// Maps a row that has the columns List selects. A NULL bpm becomes a null Bpm and NULL
        /// notes become an empty string; of these columns, only those two allow NULL.
        /// </summary>
        private static SongArrangement ReadArrangement(MySqlDataReader reader)
        {
            return new SongArrangement
            {
                ArrangementId = reader.GetInt32("arrangement_id"),
                SongId = reader.GetInt32("song_id"),
                Name = reader.GetString("name"),
                SongKey = reader.GetString("song_key"),
                Bpm = reader.IsDBNull(reader.GetOrdinal("bpm")) ? (int?)null : reader.GetInt32("bpm"),
                Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? string.Empty : reader.GetString("notes")
            };
        }

        /// <summary>
        /// Looks only in the schema the connection is currently using (DATABASE()), so a table with
        /// the same name in another schema does not count.
        /// </summary>
        private static bool TableExists(MySqlConnection connection, string table)
        {
            using (MySqlCommand cmd = new MySqlCommand(
                "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @name;", connection))
            {
                cmd.Parameters.AddWithValue("@name", table);
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Runs a statement with no parameters; in this class it is only given the fixed schema and
        /// migration SQL.
        /// </summary>
        private static void Execute(MySqlConnection connection, string sql)
        {
            using (MySqlCommand cmd = new MySqlCommand(sql, connection))
            {
                cmd.ExecuteNonQuery();
            }
        }
    }
}
