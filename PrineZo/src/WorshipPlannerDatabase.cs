/*
 * Stores the worship song library and the service plans in MySQL through the shared connection of
 * PrineZoDatabase, and callers reach it through the Instance singleton. Most public methods first
 * call EnsureSchema, which creates or widens the tables and then disconnects. Each then opens its
 * own connection, runs parameterized SQL, logs and swallows any exception, and disconnects in a
 * finally block. Songs are soft-deleted through removed_at, and SongSelect page links and credits
 * blocks are cleaned from them as they are read. Plans are keyed by date and service name and
 * carry a revision number, and TrySavePlan and TryPatchItem check it under row locks in a
 * transaction so a stale edit is refused instead of written over a newer one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Each method that connects pairs ConnectToMySqlDatabase with DisconnectFromMySqlDatabase in a
    /// finally block, so a method can't call another connecting method while its own connection is
    /// open. Lookups that connect on their own therefore run before a method connects
    /// (RefusesDuplicateCcli in SaveSong) or after it disconnects (ItemsFor and ReadPlanById in the
    /// plan readers).
    /// </summary>
    public sealed class WorshipPlannerDatabase : PrineZoDatabase
    {
        /// <summary>
        /// How many times TrySavePlan runs its whole transaction when MySQL reports an error that
        /// WorshipPlanSaveAttach.ShouldRetry accepts. The error from the last attempt is not
        /// retried and goes to the general failure path.
        /// </summary>
        private const int SavePlanAttempts = 3;

        /// <summary>
        /// Created once when the type is initialized, so all callers share one instance and,
        /// through it, the static MelronorConnection.
        /// </summary>
        private static readonly WorshipPlannerDatabase InstanceValue = new WorshipPlannerDatabase();

        public static WorshipPlannerDatabase Instance => InstanceValue;

        /// <summary>
        /// Can be called any number of times. CREATE TABLE IF NOT EXISTS leaves an existing table
        /// as it is, so the TryAddColumn calls below are what give existing tables the columns the
        /// queries in this class read. The method connects and disconnects on its own, which is why
        /// callers invoke it before opening their own connection. A failure is only logged, so the
        /// caller goes on and meets the missing table or column in its own query.
        /// </summary>
        public void EnsureSchema()
        {
            // A failed connection skips all schema work without logging anything here.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Rows are not deleted from this table. removed_at marks a song as removed, and
                // NULL means the song is active.
                Execute(@"CREATE TABLE IF NOT EXISTS worship_songs (
                    song_id INT AUTO_INCREMENT PRIMARY KEY,
                    title VARCHAR(255) NOT NULL,
                    author VARCHAR(255) NOT NULL DEFAULT '',
                    ccli_number VARCHAR(32) NOT NULL DEFAULT '',
                    song_key VARCHAR(32) NOT NULL DEFAULT '',
                    notes TEXT NULL,
                    updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    removed_at DATETIME NULL
                )");

                // The unique key on service_date and service_name lets only one plan own each
                // service slot. TrySavePlan relies on it to turn a racing insert of the same slot
                // into a duplicate-key error.
                Execute(@"CREATE TABLE IF NOT EXISTS worship_plans (
                    plan_id INT AUTO_INCREMENT PRIMARY KEY,
                    service_date DATE NOT NULL,
                    service_name VARCHAR(120) NOT NULL,
                    done TINYINT NOT NULL DEFAULT 0,
                    count_copies TINYINT NOT NULL DEFAULT 0,
                    count_streaming TINYINT NOT NULL DEFAULT 0,
                    count_other TINYINT NOT NULL DEFAULT 0,
                    updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    UNIQUE KEY worship_plan_service (service_date, service_name)
                )");

                // Items point to their plan through an indexed plan_id only, with no foreign key,
                // so removing a plan means deleting its items explicitly, as DeletePlan and
                // TrySavePlan do.
                Execute(@"CREATE TABLE IF NOT EXISTS worship_plan_items (
                    item_id INT AUTO_INCREMENT PRIMARY KEY,
                    plan_id INT NOT NULL,
                    sort_order INT NOT NULL,
                    kind VARCHAR(32) NOT NULL,
                    title VARCHAR(255) NOT NULL DEFAULT '',
                    note TEXT NULL,
                    song_id INT NOT NULL DEFAULT 0,
                    person_id INT NOT NULL DEFAULT 0,
                    scripture VARCHAR(255) NOT NULL DEFAULT '',
                    song_key VARCHAR(32) NOT NULL DEFAULT '',
                    ccli_number VARCHAR(32) NOT NULL DEFAULT '',
                    start_minutes INT NULL,
                    KEY worship_plan_items_plan (plan_id)
                )");

                // Runs even though start_minutes is already in the CREATE statement, so a
                // worship_plan_items table that existed without the column gains it. removed_at on
                // worship_songs is handled the same way below.
                TryAddColumn(MelronorConnection, "worship_plan_items", "start_minutes", "INT NULL");
                TryAddColumn(MelronorConnection, "worship_plan_items", "video_json", "TEXT NULL");
                TryAddColumn(MelronorConnection, "worship_plan_items", "item_json", "TEXT NULL");
                TryAddColumn(MelronorConnection, "worship_plan_items", "generated_deck_id", "INT NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "worship_plan_items", "duration_seconds", "INT NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "worship_songs", "lyrics", "MEDIUMTEXT NULL");
                TryAddColumn(MelronorConnection, "worship_songs", "removed_at", "DATETIME NULL");
                TryAddColumn(MelronorConnection, "worship_songs", "slide_style", "MEDIUMTEXT NULL");
                TryAddColumn(MelronorConnection, "worship_songs", "copyright", "VARCHAR(512) NOT NULL DEFAULT ''");
                TryAddColumn(MelronorConnection, "worship_songs", "stage_chords", "MEDIUMTEXT NULL");
                TryAddColumn(MelronorConnection, "worship_songs", "show_chords", "TINYINT NOT NULL DEFAULT 1");
                // The new revision column defaults to 1, the same value RevisionColumn and
                // LockServiceSlot assume for a NULL revision.
                TryAddColumn(MelronorConnection, "worship_plans", "revision", "INT NOT NULL DEFAULT 1");
                TryAddColumn(MelronorConnection, "worship_plans", "series_json", "TEXT NULL");
                // The companion tables are set up on the same open connection before the finally
                // block disconnects it.
                SongArrangementDatabase.Instance.EnsureOn(MelronorConnection);
                WorshipPlanAssetDatabase.Instance.EnsureOn(MelronorConnection);
                WorshipServiceTemplateDatabase.Instance.EnsureOn(MelronorConnection);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not create the worship planner tables.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Active songs only; removed songs are filtered out in SQL.
        /// </summary>
        public List<WorshipSong> ListSongs()
        {
            return ListSongs(false);
        }

        public List<WorshipSong> ListSongs(bool includeRemoved)
        {
            // Must run before connecting, because EnsureSchema ends by disconnecting the shared
            // connection.
            EnsureSchema();

            List<WorshipSong> songs = new List<WorshipSong>();
            // A failed connection returns the empty list.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return songs;
            }

            try
            {
                // last_used is the latest service date of a done plan that contains the song, or
                // NULL when no done plan uses it; plans not marked done don't count. The removed
                // filter is appended only when includeRemoved is false.
                string sql = @"SELECT s.song_id, s.title, s.author, s.ccli_number, s.song_key, s.notes, s.lyrics, s.slide_style, s.copyright, s.stage_chords, s.show_chords, s.removed_at,
                    (SELECT MAX(p.service_date) FROM worship_plan_items i
                        JOIN worship_plans p ON p.plan_id = i.plan_id
                        WHERE i.song_id = s.song_id AND p.done = 1) AS last_used
                    FROM worship_songs s" + (includeRemoved ? string.Empty : " WHERE s.removed_at IS NULL") + " ORDER BY s.title";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    // Holds the songs whose text changed during cleaning. They can't be written
                    // inside the read loop, because the connection is busy with the open reader
                    // until its using block ends.
                    List<WorshipSong> cleaned = new List<WorshipSong>();
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string storedLyrics = reader.IsDBNull(reader.GetOrdinal("lyrics"))
                                ? string.Empty
                                : reader.GetString("lyrics");
                            string storedCopyright = reader.IsDBNull(reader.GetOrdinal("copyright"))
                                ? string.Empty
                                : reader.GetString("copyright");
                            // Page links are removed first, so the credits split sees lyrics
                            // without them.
                            string withoutLinks = SongSelectLyrics.WithoutPageLinks(storedLyrics);
                            SongSelectCredits.Lift trailing = SongSelectCredits.Separate(withoutLinks);
                            string lyricsWithoutCredits = trailing.Lyrics;
                            string copyrightCleaned = storedCopyright;
                            if (trailing.Copyright.Length > 0 && string.IsNullOrWhiteSpace(copyrightCleaned))
                            {
                                copyrightCleaned = trailing.Copyright;
                            }

                            WorshipSong song = new WorshipSong
                            {
                                SongId = reader.GetInt32("song_id"),
                                Title = reader.GetString("title"),
                                Author = reader.GetString("author"),
                                CcliNumber = reader.GetString("ccli_number"),
                                SongKey = reader.GetString("song_key")
                            };
                            song.Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? string.Empty : reader.GetString("notes");
                            song.Lyrics = lyricsWithoutCredits;
                            song.SlideStyle = reader.IsDBNull(reader.GetOrdinal("slide_style")) ? string.Empty : reader.GetString("slide_style");
                            song.Copyright = copyrightCleaned;
                            song.StageChords = StageChordColumn(reader);
                            song.ShowChords = ShowChordColumn(reader);
                            song.LastUsed = reader.IsDBNull(reader.GetOrdinal("last_used")) ? (DateTime?)null : reader.GetDateTime("last_used");
                            song.Removed = !reader.IsDBNull(reader.GetOrdinal("removed_at"));
                            songs.Add(song);

                            // The full original lyrics go to the log whenever a credits block was
                            // lifted out, so the removed text can still be found there.
                            if (trailing.Removed.Length > 0)
                            {
                                SimpleFileLogger.LogWarning(
                                    "Moved a SongSelect credits block out of the lyrics for song " + song.SongId.ToString(CultureInfo.InvariantCulture)
                                    + " \"" + song.Title + "\". Other lyric lines were kept. The original lyrics were:\n" + storedLyrics,
                                    null);
                            }

                            // The comparison is ordinal, so any change made by cleaning, even in
                            // whitespace or letter case, triggers a write-back.
                            if (!string.Equals(storedLyrics, lyricsWithoutCredits, StringComparison.Ordinal)
                                || !string.Equals(storedCopyright, copyrightCleaned, StringComparison.Ordinal))
                            {
                                cleaned.Add(song);
                            }
                        }
                    }

                    // Runs after the reader's using block has closed it, on the connection that is
                    // still open here.
                    StoreCleanedLyrics(cleaned);
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list worship songs.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return songs;
        }

        private void StoreCleanedLyrics(List<WorshipSong> songs)
        {
            foreach (WorshipSong song in songs)
            {
                if (song.SongId <= 0)
                {
                    continue;
                }

                try
                {
                    using MySqlCommand command = new MySqlCommand(
                        "UPDATE worship_songs SET lyrics = @lyrics, copyright = @copyright WHERE song_id = @id",
                        MelronorConnection);
                    command.Parameters.AddWithValue("@lyrics", song.Lyrics ?? string.Empty);
                    command.Parameters.AddWithValue("@copyright", song.Copyright ?? string.Empty);
                    command.Parameters.AddWithValue("@id", song.SongId);
                    command.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogWarning(
                        "Could not store cleaned lyrics for song " + song.SongId + ". " + exception.Message,
                        null);
                }
            }
        }

        /// <summary>
        /// Inserts the song when SongId is zero or less and otherwise updates that row; after an
        /// insert the new id is written into song.SongId. Returns false for a null song, a blank
        /// title, a CCLI number already held by another song, a failed connection, an update that
        /// matched no row, or any database error. The update leaves removed_at alone, so saving a
        /// removed song keeps it removed.
        /// </summary>
        public bool SaveSong(WorshipSong song)
        {
            if (song == null || string.IsNullOrWhiteSpace(song.Title))
            {
                return false;
            }

            // Checked before connecting, because RefusesDuplicateCcli reads through FindSong and
            // ListSongsByCcli, which open and close the connection themselves.
            if (RefusesDuplicateCcli(song))
            {
                return false;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // A zero or negative id means the song has not been stored yet.
                if (song.SongId <= 0)
                {
                    using (MySqlCommand insert = new MySqlCommand(
                        @"INSERT INTO worship_songs (title, author, ccli_number, song_key, notes, lyrics, slide_style, copyright, stage_chords, show_chords, updated_at)
                        VALUES (@title, @author, @ccli, @songKey, @notes, @lyrics, @style, @copyright, @chords, @show, @updated)",
                        MelronorConnection))
                    {
                        BindSong(insert, song);
                        insert.ExecuteNonQuery();
                        // LastInsertedId is the auto-increment song_id MySQL assigned to this
                        // insert; a positive value means the insert worked.
                        song.SongId = (int)insert.LastInsertedId;
                        return song.SongId > 0;
                    }
                }

                using MySqlCommand update = new MySqlCommand(
                    @"UPDATE worship_songs
                    SET title = @title, author = @author, ccli_number = @ccli, song_key = @songKey, notes = @notes, lyrics = @lyrics, slide_style = @style, copyright = @copyright, stage_chords = @chords, show_chords = @show, updated_at = @updated
                    WHERE song_id = @id",
                    MelronorConnection);
                BindSong(update, song);
                update.Parameters.AddWithValue("@id", song.SongId);
                // Zero affected rows means no song has this id.
                return update.ExecuteNonQuery() > 0;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not save a worship song.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Soft delete: sets removed_at to the local time instead of deleting the row, so plans
        /// that refer to the song id still find it and RestoreSong can undo the removal. Returns
        /// false when the id is not positive, the song doesn't exist, the song is already removed,
        /// or the database fails.
        /// </summary>
        public bool DeleteSong(int songId)
        {
            if (songId <= 0)
            {
                return false;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Title and CCLI number are read only so the info log line can name the song.
                string title = string.Empty;
                string ccli = string.Empty;
                using (MySqlCommand lookup = new MySqlCommand(
                    "SELECT title, ccli_number FROM worship_songs WHERE song_id = @id AND removed_at IS NULL",
                    MelronorConnection))
                {
                    lookup.Parameters.AddWithValue("@id", songId);
                    using MySqlDataReader reader = lookup.ExecuteReader();
                    // No active row with this id: the song is either missing or already removed.
                    if (!reader.Read())
                    {
                        return false;
                    }

                    title = reader.GetString("title");
                    ccli = reader.IsDBNull(reader.GetOrdinal("ccli_number")) ? string.Empty : reader.GetString("ccli_number");
                }

                using MySqlCommand command = new MySqlCommand(
                    "UPDATE worship_songs SET removed_at = @when WHERE song_id = @id AND removed_at IS NULL",
                    MelronorConnection);
                command.Parameters.AddWithValue("@when", DateTime.Now);
                command.Parameters.AddWithValue("@id", songId);
                // The removed_at IS NULL condition repeats the lookup's check. If another removal
                // landed between the two statements, this update affects no row and the method
                // reports false.
                if (command.ExecuteNonQuery() <= 0)
                {
                    return false;
                }

                SimpleFileLogger.LogInfo(
                    "Removed song from the library. song_id=" + songId.ToString(CultureInfo.InvariantCulture)
                    + " title=\"" + title + "\" ccli=" + ccli);
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not remove a worship song from the library.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Loads one song by id, including a removed one, with the same cleaning as ListSongs
        /// through ReadSong, but the cleaned text is not written back. Returns null for a
        /// non-positive id, a missing row, a failed connection or an error.
        /// </summary>
        public WorshipSong FindSong(int songId)
        {
            if (songId <= 0)
            {
                return null;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    @"SELECT s.song_id, s.title, s.author, s.ccli_number, s.song_key, s.notes, s.lyrics, s.slide_style, s.copyright, s.stage_chords, s.show_chords, s.removed_at,
                    (SELECT MAX(p.service_date) FROM worship_plan_items i
                        JOIN worship_plans p ON p.plan_id = i.plan_id
                        WHERE i.song_id = s.song_id AND p.done = 1) AS last_used
                    FROM worship_songs s
                    WHERE s.song_id = @id",
                    MelronorConnection);
                command.Parameters.AddWithValue("@id", songId);
                using MySqlDataReader reader = command.ExecuteReader();
                // The reader is positioned on the single row before ReadSong maps it.
                return reader.Read() ? ReadSong(reader) : null;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read a worship song.", exception);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Picks one song from every row with this CCLI number, preferring an active song and then
        /// the lowest id. Returns null when nothing matches or the number is blank.
        /// </summary>
        public WorshipSong FindSongByCcli(string ccli)
        {
            return ChooseCcliMatch(ListSongsByCcli(ccli), ccli);
        }

        /// <summary>
        /// Finds songs whose CCLI number equals the given one after trimming both sides, removed
        /// songs included. A blank or null number returns an empty list without touching the
        /// database.
        /// </summary>
        public List<WorshipSong> ListSongsByCcli(string ccli)
        {
            List<WorshipSong> matches = new List<WorshipSong>();
            // Trimmed here, and TRIM in SQL trims the stored value, so surrounding spaces on
            // either side don't prevent a match.
            string wanted = (ccli ?? string.Empty).Trim();
            if (wanted.Length == 0)
            {
                return matches;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return matches;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    @"SELECT s.song_id, s.title, s.author, s.ccli_number, s.song_key, s.notes, s.lyrics, s.slide_style, s.copyright, s.stage_chords, s.show_chords, s.removed_at,
                    (SELECT MAX(p.service_date) FROM worship_plan_items i
                        JOIN worship_plans p ON p.plan_id = i.plan_id
                        WHERE i.song_id = s.song_id AND p.done = 1) AS last_used
                    FROM worship_songs s
                    WHERE TRIM(s.ccli_number) = @ccli
                    ORDER BY (s.removed_at IS NULL) DESC, s.song_id",
                    MelronorConnection);
                // In the ORDER BY, (removed_at IS NULL) is 1 for active songs, so DESC puts them
                // ahead of removed ones, and ties fall back to ascending song_id.
                command.Parameters.AddWithValue("@ccli", wanted);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    matches.Add(ReadSong(reader));
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not find a worship song by CCLI number.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return matches;
        }

        /// <summary>
        /// Returns true, and logs a warning, when saving this song would put its CCLI number on a
        /// second song. song must not be null. The method connects through FindSong and
        /// ListSongsByCcli, so call it only while no connection is open.
        /// </summary>
        public bool RefusesDuplicateCcli(WorshipSong song)
        {
            // A blank number never conflicts.
            string ccli = (song.CcliNumber ?? string.Empty).Trim();
            if (ccli.Length == 0)
            {
                return false;
            }

            // For a song already stored, SongCcliOwnership.AlreadyStoresThisNumber is asked about
            // its stored number first, and a true answer lets the save through before any other
            // holder is searched.
            if (song.SongId > 0)
            {
                WorshipSong stored = FindSong(song.SongId);
                if (stored != null && SongCcliOwnership.AlreadyStoresThisNumber(song.SongId, stored.CcliNumber, ccli))
                {
                    return false;
                }
            }

            // ListSongsByCcli is passed as the lookup that SongCcliOwnership.FindHolder uses; a
            // non-null result is the song that blocks this save.
            WorshipSong holder = SongCcliOwnership.FindHolder(null, ccli, song.Title, song.SongId, ListSongsByCcli);
            if (holder == null)
            {
                return false;
            }

            SimpleFileLogger.LogWarning(
                "Did not save \"" + song.Title + "\". CCLI " + ccli + " is already stored on \"" + holder.Title + "\".",
                null);
            return true;
        }

        /// <summary>
        /// Clears removed_at to bring a removed song back. A song that exists and is already active
        /// counts as success and is not written; a missing song, a non-positive id or an error
        /// returns false.
        /// </summary>
        public bool RestoreSong(int songId)
        {
            if (songId <= 0)
            {
                return false;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                string title = string.Empty;
                string ccli = string.Empty;
                bool wasRemoved = false;
                using (MySqlCommand lookup = new MySqlCommand(
                    "SELECT title, ccli_number, removed_at FROM worship_songs WHERE song_id = @id",
                    MelronorConnection))
                {
                    lookup.Parameters.AddWithValue("@id", songId);
                    using MySqlDataReader reader = lookup.ExecuteReader();
                    if (!reader.Read())
                    {
                        return false;
                    }

                    title = reader.GetString("title");
                    ccli = reader.IsDBNull(reader.GetOrdinal("ccli_number")) ? string.Empty : reader.GetString("ccli_number");
                    wasRemoved = !reader.IsDBNull(reader.GetOrdinal("removed_at"));
                }

                // Already active: nothing to write and nothing to log.
                if (!wasRemoved)
                {
                    return true;
                }

                using MySqlCommand command = new MySqlCommand(
                    "UPDATE worship_songs SET removed_at = NULL WHERE song_id = @id AND removed_at IS NOT NULL",
                    MelronorConnection);
                command.Parameters.AddWithValue("@id", songId);
                // removed_at IS NOT NULL in the update means that if another restore lands between
                // the lookup and this write, this call reports false and doesn't log a second
                // restore.
                if (command.ExecuteNonQuery() <= 0)
                {
                    return false;
                }

                SimpleFileLogger.LogInfo(
                    "Restored song to the library. song_id=" + songId.ToString(CultureInfo.InvariantCulture)
                    + " title=\"" + title + "\" ccli=" + ccli);
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not restore a worship song to the library.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Picks the best song with exactly this CCLI number from any list. Both sides are trimmed
        /// and compared ordinally, so letter case must match, and null songs or songs without a
        /// positive id are ignored. Example: songs 7 (removed), 9 (active) and 4 (active) all
        /// match. best becomes 7, then 9 because an active song beats a removed one, then 4 because
        /// it is also active and has the lower id.
        /// </summary>
        public static WorshipSong ChooseCcliMatch(IEnumerable<WorshipSong> songs, string ccli)
        {
            string normalized = (ccli ?? string.Empty).Trim();
            // A blank number or a null list gives null without looking at any song.
            if (normalized.Length == 0 || songs == null)
            {
                return null;
            }

            WorshipSong best = null;
            foreach (WorshipSong song in songs)
            {
                if (song == null || song.SongId <= 0)
                {
                    continue;
                }

                if (!string.Equals((song.CcliNumber ?? string.Empty).Trim(), normalized, StringComparison.Ordinal))
                {
                    continue;
                }

                if (best == null || PreferCcliMatch(song, best))
                {
                    best = song;
                }
            }

            return best;
        }

        /// <summary>
        /// True when candidate should replace current. An active song beats a removed one, and
        /// between two songs of the same state the lower id wins; an equal id keeps current.
        /// </summary>
        private static bool PreferCcliMatch(WorshipSong candidate, WorshipSong current)
        {
            if (candidate.Removed != current.Removed)
            {
                return !candidate.Removed;
            }

            return candidate.SongId < current.SongId;
        }

        private static WorshipSong ReadSong(MySqlDataReader reader)
        {
            string storedLyrics = reader.IsDBNull(reader.GetOrdinal("lyrics"))
                ? string.Empty
                : reader.GetString("lyrics");
            string storedCopyright = reader.IsDBNull(reader.GetOrdinal("copyright"))
                ? string.Empty
                : reader.GetString("copyright");
            string withoutLinks = SongSelectLyrics.WithoutPageLinks(storedLyrics);
            SongSelectCredits.Lift trailing = SongSelectCredits.Separate(withoutLinks);
            WorshipSong song = new WorshipSong
            {
                SongId = reader.GetInt32("song_id"),
                Title = reader.GetString("title"),
                Author = reader.GetString("author"),
                CcliNumber = reader.GetString("ccli_number"),
                SongKey = reader.GetString("song_key")
            };
            song.Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? string.Empty : reader.GetString("notes");
            song.Lyrics = trailing.Lyrics;
            song.SlideStyle = reader.IsDBNull(reader.GetOrdinal("slide_style")) ? string.Empty : reader.GetString("slide_style");
            song.Copyright = trailing.Copyright.Length > 0 && string.IsNullOrWhiteSpace(storedCopyright)
                ? trailing.Copyright
                : storedCopyright;
            song.StageChords = StageChordColumn(reader);
            song.ShowChords = ShowChordColumn(reader);
            song.LastUsed = reader.IsDBNull(reader.GetOrdinal("last_used"))
                ? (DateTime?)null
                : reader.GetDateTime("last_used");
            song.Removed = !reader.IsDBNull(reader.GetOrdinal("removed_at"));
            return song;
        }

        /// <summary>
        /// Lists each distinct date and service name of plans that have an item pointing at this
        /// song, done or not, oldest first. An error gives an empty list instead of a partial one.
        /// </summary>
        public List<SongPlanUse> PlansUsingSong(int songId)
        {
            List<SongPlanUse> uses = new List<SongPlanUse>();
            // A non-positive id returns the empty list without running EnsureSchema or connecting.
            if (songId <= 0)
            {
                return uses;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return uses;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    @"SELECT DISTINCT p.service_date, p.service_name
                    FROM worship_plan_items i
                    JOIN worship_plans p ON p.plan_id = i.plan_id
                    WHERE i.song_id = @id
                    ORDER BY p.service_date, p.service_name",
                    MelronorConnection);
                command.Parameters.AddWithValue("@id", songId);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    uses.Add(new SongPlanUse(reader.GetDateTime("service_date"), reader.GetString("service_name")));
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list the plans that use a song.", exception);
                uses.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return uses;
        }

        /// <summary>
        /// Returns all plans on the given calendar day, sorted by service name, each with its
        /// items. Items are read only after this connection is closed, because ItemsFor opens and
        /// closes its own connection for each plan.
        /// </summary>
        public List<WorshipPlan> PlansForDate(DateTime serviceDate)
        {
            EnsureSchema();

            List<WorshipPlan> plans = new List<WorshipPlan>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return plans;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    "SELECT plan_id, service_date, service_name, done, count_copies, count_streaming, count_other, revision, series_json FROM worship_plans WHERE service_date = @day ORDER BY service_name",
                    MelronorConnection);
                // Only the date part of serviceDate is compared, so any time of day matches the
                // whole day.
                command.Parameters.AddWithValue("@day", serviceDate.Date);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    plans.Add(ReadPlan(reader));
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list worship plans.", exception);
                // Clearing makes a failed read return no plans instead of a partial set, and the
                // item loop below then has nothing to do.
                plans.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Runs after the finally block has disconnected, one ItemsFor connection per plan.
            foreach (WorshipPlan plan in plans)
            {
                plan.Items = ItemsFor(plan.PlanId);
            }

            return plans;
        }

        /// <summary>
        /// Chooses the plan named Sunday morning, in any letter case, on that day, or else the
        /// first plan by service name. Example: plans Evening and sunday MORNING give the second
        /// one; plans Evening and Youth give Evening. Returns null when the day has no plan.
        /// </summary>
        public WorshipPlan FirstForDate(DateTime serviceDate)
        {
            List<WorshipPlan> plans = PlansForDate(serviceDate);
            if (plans.Count == 0)
            {
                return null;
            }

            foreach (WorshipPlan plan in plans)
            {
                if (string.Equals(plan.ServiceName, "Sunday morning", StringComparison.OrdinalIgnoreCase))
                {
                    return plan;
                }
            }

            return plans[0];
        }

        /// <summary>
        /// Finds the most recent plan strictly before the given day; when several plans share that
        /// date the highest plan_id wins. Only the id is read here, and the full plan with its
        /// items is loaded by ReadPlanById after this connection closes.
        /// </summary>
        public WorshipPlan LatestBefore(DateTime serviceDate)
        {
            EnsureSchema();
            int planId = 0;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    "SELECT plan_id FROM worship_plans WHERE service_date < @day ORDER BY service_date DESC, plan_id DESC LIMIT 1",
                    MelronorConnection);
                // The comparison is strict and on the date only, so plans on serviceDate's own day
                // are excluded.
                command.Parameters.AddWithValue("@day", serviceDate.Date);
                object value = command.ExecuteScalar();
                if (value == null || value == DBNull.Value)
                {
                    return null;
                }

                planId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the previous worship plan.", exception);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // ReadPlanById connects on its own, which is why it is called outside the try and
            // after the finally block.
            return planId > 0 ? ReadPlanById(planId) : null;
        }

        /// <summary>
        /// Both ends are inclusive and compared as dates only, results ordered by date and then
        /// service name, each plan with its items.
        /// </summary>
        public List<WorshipPlan> PlansBetween(DateTime from, DateTime through)
        {
            EnsureSchema();

            List<WorshipPlan> plans = new List<WorshipPlan>();
            // An end before the start returns an empty list without querying, though EnsureSchema
            // has already run by then.
            if (through.Date < from.Date || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return plans;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    "SELECT plan_id, service_date, service_name, done, count_copies, count_streaming, count_other, revision, series_json FROM worship_plans WHERE service_date >= @from AND service_date <= @through ORDER BY service_date, service_name",
                    MelronorConnection);
                command.Parameters.AddWithValue("@from", from.Date);
                command.Parameters.AddWithValue("@through", through.Date);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    plans.Add(ReadPlan(reader));
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list worship plans.", exception);
                // Any error returns a new empty list, and the item loading below is skipped.
                return new List<WorshipPlan>();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            foreach (WorshipPlan plan in plans)
            {
                plan.Items = ItemsFor(plan.PlanId);
            }

            return plans;
        }

        /// <summary>
        /// Returns the newest plan marked done, with equal dates decided by the highest plan_id.
        /// Unlike the other plan readers it reads only the plan row, so Items is not loaded here.
        /// </summary>
        public WorshipPlan LatestDone()
        {
            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    "SELECT plan_id, service_date, service_name, done, count_copies, count_streaming, count_other, revision, series_json FROM worship_plans WHERE done = 1 ORDER BY service_date DESC, plan_id DESC LIMIT 1",
                    MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                return reader.Read() ? ReadPlan(reader) : null;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the last finished worship plan.", exception);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Every plan, oldest date first and then by service name, each with its items. Item
        /// loading costs one extra connection and query per plan through ItemsFor.
        /// </summary>
        public List<WorshipPlan> AllPlans()
        {
            EnsureSchema();

            List<WorshipPlan> plans = new List<WorshipPlan>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return plans;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    "SELECT plan_id, service_date, service_name, done, count_copies, count_streaming, count_other, revision, series_json FROM worship_plans ORDER BY service_date, service_name",
                    MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    plans.Add(ReadPlan(reader));
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list worship plans.", exception);
                return new List<WorshipPlan>();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            foreach (WorshipPlan plan in plans)
            {
                plan.Items = ItemsFor(plan.PlanId);
            }

            return plans;
        }

        /// <summary>
        /// Lists plans newest date first, with an item count from a correlated subquery instead of
        /// loading the items themselves. An error gives an empty list.
        /// </summary>
        public List<WorshipPlanSummary> ListSummaries()
        {
            EnsureSchema();

            List<WorshipPlanSummary> summaries = new List<WorshipPlanSummary>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return summaries;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    @"SELECT p.plan_id, p.service_date, p.service_name,
                    (SELECT COUNT(*) FROM worship_plan_items i WHERE i.plan_id = p.plan_id) AS item_count
                    FROM worship_plans p
                    ORDER BY p.service_date DESC, p.service_name",
                    MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    summaries.Add(new WorshipPlanSummary
                    {
                        PlanId = reader.GetInt32("plan_id"),
                        ServiceDate = reader.GetDateTime("service_date"),
                        ServiceName = reader.IsDBNull(reader.GetOrdinal("service_name")) ? string.Empty : reader.GetString("service_name"),
                        ItemCount = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("item_count")), CultureInfo.InvariantCulture)
                    });
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list saved worship plans.", exception);
                return new List<WorshipPlanSummary>();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return summaries;
        }

        /// <summary>
        /// Null for a non-positive id. EnsureSchema runs here because ReadPlanById doesn't call it.
        /// </summary>
        public WorshipPlan PlanById(int planId)
        {
            if (planId <= 0)
            {
                return null;
            }

            EnsureSchema();
            return ReadPlanById(planId);
        }

        /// <summary>
        /// Permanently deletes the plan stored for this date and trimmed service name, its items
        /// first and then the plan row, as two separate statements. Returns false for a blank
        /// service name, no matching plan, a failed connection or an error. Once the plan is found
        /// it returns true without checking affected row counts, and unlike TrySavePlan it doesn't
        /// raise AppDataChanged.
        /// </summary>
        public bool DeletePlan(DateTime day, string service)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                return false;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                int planId = 0;
                using (MySqlCommand find = new MySqlCommand(
                    "SELECT plan_id FROM worship_plans WHERE service_date = @day AND service_name = @name",
                    MelronorConnection))
                {
                    find.Parameters.AddWithValue("@day", day.Date);
                    find.Parameters.AddWithValue("@name", service.Trim());
                    object value = find.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                    {
                        planId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    }
                }

                // No plan holds this date and service, so nothing is deleted.
                if (planId <= 0)
                {
                    return false;
                }

                using (MySqlCommand deleteItems = new MySqlCommand(
                    "DELETE FROM worship_plan_items WHERE plan_id = @id", MelronorConnection))
                {
                    deleteItems.Parameters.AddWithValue("@id", planId);
                    deleteItems.ExecuteNonQuery();
                }

                using MySqlCommand deletePlan = new MySqlCommand(
                    "DELETE FROM worship_plans WHERE plan_id = @id", MelronorConnection);
                deletePlan.Parameters.AddWithValue("@id", planId);
                deletePlan.ExecuteNonQuery();
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not delete a worship plan.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// A plain save without force. The conflict details are discarded, so a refused stale save
        /// looks the same as any other failure to this caller.
        /// </summary>
        public bool SavePlan(WorshipPlan plan)
        {
            return TrySavePlan(plan, false, out _, out _, out _);
        }

        /// <summary>
        /// conflict tells a refused save (newer revision or service owned by another plan) apart
        /// from an error or bad input.
        /// </summary>
        public bool TrySavePlan(WorshipPlan plan, bool force, out bool conflict)
        {
            return TrySavePlan(plan, force, out conflict, out _, out _);
        }

        /// <summary>
        /// Saves a plan and its items in one transaction, retried up to SavePlanAttempts times for
        /// errors that WorshipPlanSaveAttach.ShouldRetry accepts. The service slot row is locked,
        /// WorshipPlanSaveAttach.Decide chooses between conflict, update and insert, and then all
        /// items are deleted and inserted again in list order. For an update the revision is
        /// advanced by a compare-and-set. On success plan.PlanId, plan.Revision and every item's
        /// ItemId and SortOrder hold the stored values, and AppDataChanged is raised.
        /// </summary>
        public bool TrySavePlan(WorshipPlan plan, bool force, out bool conflict, out WorshipPlanSaveAttach.Reason reason, out int otherPlanId)
        {
            conflict = false;
            reason = WorshipPlanSaveAttach.Reason.None;
            otherPlanId = 0;
            // The outputs are set before this check, so even a rejected plan reports no conflict
            // and reason None.
            if (plan == null || string.IsNullOrWhiteSpace(plan.ServiceName))
            {
                return false;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            // restorePlanId, restoreRevision and restoreItemIds hold the plan's id, revision and
            // item ids from before this call. A retried attempt or a thrown error puts them back,
            // so the next attempt starts from the caller's values instead of ids from rolled-back
            // rows.
            bool saved = false;
            int[] restoreItemIds = null;
            int restoreRevision = plan.Revision;
            int restorePlanId = plan.PlanId;
            bool restorePlanAttempt = false;
            try
            {
                int[] itemIds = new int[plan.Items.Count];
                for (int i = 0; i < plan.Items.Count; i++)
                {
                    itemIds[i] = plan.Items[i].ItemId;
                }

                int expectedRevision = plan.Revision;
                restoreItemIds = itemIds;
                restoreRevision = expectedRevision;
                // From here a thrown error restores the snapshot. A conflict return doesn't, so
                // the plan keeps any id and revision adopted from the stored row.
                restorePlanAttempt = true;
                int nextRevision = expectedRevision;
                int updatedRevision = 0;
                int claimRevision = 0;
                bool updatedExistingPlan = false;
                // Each attempt starts a new transaction and resets every per-attempt output, so
                // values from an earlier attempt don't carry into the next one.
                for (int attempt = 0; attempt < SavePlanAttempts; attempt++)
                {
                    nextRevision = expectedRevision;
                    updatedRevision = 0;
                    claimRevision = 0;
                    updatedExistingPlan = false;
                    conflict = false;
                    reason = WorshipPlanSaveAttach.Reason.None;
                    otherPlanId = 0;
                    try
                    {
                        // Gap and next locks serialize the date/service claim, and the plan
                        // row is locked only after any conflicting insert has gone away.
                        using (MySqlCommand isolation = PlanCommand(
                            "SET TRANSACTION ISOLATION LEVEL REPEATABLE READ", null))
                        {
                            // Without GLOBAL or SESSION this MySQL statement applies only to the
                            // next transaction, so it must run just before BeginTransaction and is
                            // repeated on every attempt.
                            isolation.ExecuteNonQuery();
                        }

                        // Returning from inside this block disposes the transaction without
                        // Commit, which rolls back every write made so far in this attempt.
                        using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                        {
                            bool insertedPlan = false;
                            // At most two passes. The second one happens only after a
                            // duplicate-key error on pass 0 shows that another save claimed the
                            // slot in between.
                            for (int pass = 0; pass < 2 && !insertedPlan && !updatedExistingPlan; pass++)
                            {
                                // slot is (0, 0) when no plan holds this date and service yet;
                                // otherwise it is the holder's id and stored revision, and its row
                                // is now locked.
                                ServiceSlot slot = LockServiceSlot(plan, transaction);
                                WorshipPlanSaveAttach.Choice choice = WorshipPlanSaveAttach.Decide(
                                    plan.PlanId, plan.Revision, slot.PlanId, slot.Revision, force);
                                // A conflict writes nothing. The reason tells a service owned by
                                // another plan apart from a newer stored revision.
                                if (choice.Kind == WorshipPlanSaveAttach.Kind.Conflict)
                                {
                                    int requestedPlanId = plan.PlanId;
                                    reason = WorshipPlanSaveAttach.ReasonOf(requestedPlanId, choice.PlanId, choice.Kind);
                                    otherPlanId = choice.PlanId;
                                    conflict = true;
                                    if (reason == WorshipPlanSaveAttach.Reason.ServiceOwned)
                                    {
                                        SimpleFileLogger.LogWarning(
                                            "A worship plan was not saved because that service already belongs to plan " + choice.PlanId.ToString(CultureInfo.InvariantCulture) + ".",
                                            null);
                                    }
                                    else
                                    {
                                        // A new plan that lost to a stored one takes over that
                                        // plan's id, so the caller can reload it or force-save
                                        // against it.
                                        if (requestedPlanId <= 0 && choice.PlanId > 0)
                                        {
                                            plan.PlanId = choice.PlanId;
                                        }

                                        SimpleFileLogger.LogWarning(
                                            "A worship plan was not saved because a newer revision is already stored. Plan " + choice.PlanId.ToString(CultureInfo.InvariantCulture),
                                            null);
                                    }

                                    return false;
                                }

                                // Update attaches the plan to the stored row and takes over its
                                // revision when Decide sets AdoptRevision.
                                if (choice.Kind == WorshipPlanSaveAttach.Kind.Update)
                                {
                                    plan.PlanId = choice.PlanId;
                                    if (choice.AdoptRevision)
                                    {
                                        plan.Revision = choice.Revision;
                                    }

                                    // A revision sync or share delivery can commit an edit
                                    // between the old revision probe and this write. Stop this
                                    // stale edit instead of applying it to the newer plan.
                                    try
                                    {
                                        if (!TryUpdateExistingPlan(plan, force, transaction, out conflict, out updatedRevision, out claimRevision))
                                        {
                                            // TryUpdateExistingPlan has already set conflict to
                                            // true, and a refusal here is always reported as a
                                            // newer revision.
                                            reason = WorshipPlanSaveAttach.Reason.NewerRevision;
                                            otherPlanId = plan.PlanId;
                                            return false;
                                        }

                                        updatedExistingPlan = true;
                                    }
                                    catch (MySqlException raced) when (
                                        pass == 0 && WorshipPlanSaveAttach.IsServiceDuplicate(raced.Number, raced.Message))
                                    {
                                        // A sync or admitted share can insert after the locking
                                        // read. Loop once so the normal revision choice reads
                                        // that committed row.
                                    }
                                    // After a swallowed duplicate-key error updatedExistingPlan is
                                    // still false, so the loop runs its second pass and reads the
                                    // slot again. A duplicate on the second pass is not caught
                                    // here and leaves through the outer catches.
                                    continue;
                                }

                                try
                                {
                                    using MySqlCommand insert = PlanCommand(@"INSERT INTO worship_plans
                                    (service_date, service_name, done, count_copies, count_streaming, count_other, revision, series_json, updated_at)
                                    VALUES (@day, @name, @done, @copies, @streaming, @other, 1, @series, @updated)", transaction);
                                    BindPlan(insert, plan);
                                    insert.ExecuteNonQuery();
                                    // A new plan starts at revision 1, the literal in the INSERT
                                    // above.
                                    plan.PlanId = (int)insert.LastInsertedId;
                                    nextRevision = 1;
                                    insertedPlan = true;
                                }
                                catch (MySqlException claimed) when (
                                    pass == 0 && WorshipPlanSaveAttach.IsServiceDuplicate(claimed.Number, claimed.Message))
                                {
                                    // Another save claimed the service first. Loop once to lock
                                    // that stored row and retake the save-or-merge decision.
                                }
                            }

                            // Both passes ended without attaching the plan. This exception doesn't
                            // match the retry filter, which takes only MySqlException, so it
                            // reaches the outer catch.
                            if (!insertedPlan && !updatedExistingPlan)
                            {
                                throw new InvalidOperationException("The worship plan could not be attached to its service.");
                            }

                            // Items are replaced as a whole: the old rows are deleted and the
                            // current list is inserted again, so item ids change on every save.
                            using (MySqlCommand deleteItems = PlanCommand(
                                "DELETE FROM worship_plan_items WHERE plan_id = @id", transaction))
                            {
                                deleteItems.Parameters.AddWithValue("@id", plan.PlanId);
                                deleteItems.ExecuteNonQuery();
                            }

                            // Sort orders are renumbered 1, 2, 3 in list order, whatever SortOrder
                            // the items had before. UpdateVideoJson later finds a video item by
                            // this number.
                            int sortOrder = 1;
                            int[] insertedItemIds = new int[plan.Items.Count];
                            int itemIndex = 0;
                            foreach (WorshipPlanItem item in plan.Items)
                            {
                                // ItemJson is scrubbed through PlanAssetIdentity, and a cached
                                // video path is cleared before storing. These changes stay on the
                                // in-memory items even if the save then fails.
                                item.ItemJson = PlanAssetIdentity.Scrub(item.ItemJson);
                                if (item.Video != null && PlanAssetIdentity.IsCachePath(item.Video.Reference))
                                {
                                    item.Video.Reference = string.Empty;
                                }

                                item.SortOrder = sortOrder++;
                                using MySqlCommand insert = PlanCommand(@"INSERT INTO worship_plan_items
                            (plan_id, sort_order, kind, title, note, song_id, person_id, scripture, song_key, ccli_number, start_minutes, arrangement_id, video_json, item_json, generated_deck_id, duration_seconds)
                            VALUES (@plan, @order, @kind, @title, @note, @song, @person, @scripture, @songKey, @ccli, @start, @arrangement, @video, @itemJson, @deck, @duration)", transaction);
                                insert.Parameters.AddWithValue("@plan", plan.PlanId);
                                insert.Parameters.AddWithValue("@order", item.SortOrder);
                                insert.Parameters.AddWithValue("@kind", WorshipItemKinds.Normalize(item.Kind));
                                insert.Parameters.AddWithValue("@title", (item.Title ?? string.Empty).Trim());
                                insert.Parameters.AddWithValue("@note", (item.Note ?? string.Empty).Trim());
                                insert.Parameters.AddWithValue("@song", item.SongId);
                                insert.Parameters.AddWithValue("@person", item.PersonId);
                                insert.Parameters.AddWithValue("@scripture", (item.Scripture ?? string.Empty).Trim());
                                insert.Parameters.AddWithValue("@songKey", (item.SongKey ?? string.Empty).Trim());
                                insert.Parameters.AddWithValue("@ccli", (item.CcliNumber ?? string.Empty).Trim());
                                // A start time that ServiceOrderClock can't turn into minutes is
                                // stored as NULL.
                                int? startMinutes = ServiceOrderClock.ToMinutes(item.StartTime);
                                insert.Parameters.AddWithValue("@start", startMinutes.HasValue ? (object)startMinutes.Value : DBNull.Value);
                                // A non-positive arrangement id is stored as 0.
                                insert.Parameters.AddWithValue("@arrangement", item.ArrangementId > 0 ? item.ArrangementId : 0);
                                string videoJson = WorshipVideo.ToJson(item.Video);
                                // Empty video JSON and blank item JSON are both stored as NULL.
                                insert.Parameters.AddWithValue("@video", videoJson.Length > 0 ? (object)videoJson : DBNull.Value);
                                insert.Parameters.AddWithValue("@itemJson", string.IsNullOrWhiteSpace(item.ItemJson) ? (object)DBNull.Value : item.ItemJson);
                                insert.Parameters.AddWithValue("@deck", item.GeneratedDeckId);
                                insert.Parameters.AddWithValue("@duration", item.DurationSeconds);
                                insert.ExecuteNonQuery();
                                // New ids are held aside and copied onto the items only after
                                // Commit, so a rollback never leaves items pointing at discarded
                                // rows.
                                insertedItemIds[itemIndex++] = (int)insert.LastInsertedId;
                            }

                            // TryUpdateExistingPlan changed the plan columns but not revision, and
                            // this compare-and-set is what advances it. Example: plan revision 4
                            // and stored revision 4 give claimRevision 4 and updatedRevision 5, so
                            // the row moves from 4 to 5. If the revision changed in between, no
                            // row matches and the save is refused and rolled back.
                            if (updatedExistingPlan)
                            {
                                using MySqlCommand claim = PlanCommand(
                                    "UPDATE worship_plans SET revision = @next, updated_at = @updated WHERE plan_id = @plan AND revision = @expected",
                                    transaction);
                                claim.Parameters.AddWithValue("@next", updatedRevision);
                                claim.Parameters.AddWithValue("@updated", DateTime.Now);
                                claim.Parameters.AddWithValue("@plan", plan.PlanId);
                                claim.Parameters.AddWithValue("@expected", claimRevision);
                                if (claim.ExecuteNonQuery() == 0)
                                {
                                    conflict = true;
                                    reason = WorshipPlanSaveAttach.Reason.NewerRevision;
                                    otherPlanId = plan.PlanId;
                                    SimpleFileLogger.LogWarning(
                                        "A worship plan was not saved because its revision changed. Plan " + plan.PlanId.ToString(CultureInfo.InvariantCulture),
                                        null);
                                    return false;
                                }

                                nextRevision = updatedRevision;
                            }

                            transaction.Commit();
                            for (int i = 0; i < insertedItemIds.Length; i++)
                            {
                                plan.Items[i].ItemId = insertedItemIds[i];
                            }
                        }

                        // Set only after the transaction committed: 1 for an inserted plan,
                        // otherwise the claimed revision.
                        plan.Revision = nextRevision;
                        restorePlanAttempt = false;
                        saved = true;
                        return true;
                    }
                    catch (MySqlException exception) when (
                        WorshipPlanSaveAttach.ShouldRetry(exception.Number, exception.Message)
                        && attempt + 1 < SavePlanAttempts)
                    {
                        // Puts the plan back to the caller's id, revision and item ids before the
                        // next attempt. On the last attempt the filter fails and the error goes to
                        // the outer catch instead.
                        RestorePlanAttempt(plan, restorePlanId, restoreRevision, restoreItemIds);
                        SimpleFileLogger.LogWarning(
                            "A worship plan save will try again after a lock wait. Error " + exception.Number.ToString(CultureInfo.InvariantCulture) + ".",
                            null);
                    }
                }

                return false;
            }
            catch (Exception exception)
            {
                // restoreItemIds is null only if the exception came before the snapshot was taken,
                // when nothing on the plan had been changed yet.
                if (restorePlanAttempt && restoreItemIds != null)
                {
                    RestorePlanAttempt(plan, restorePlanId, restoreRevision, restoreItemIds);
                }

                SimpleFileLogger.LogError("Could not save a worship plan.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                // Raised after disconnecting, and only for a committed save.
                if (saved)
                {
                    AppDataChanged.Raise(AppDataArea.Worship);
                }
            }
        }

        /// <summary>
        /// Collects the email addresses of members of any team whose name contains worship or
        /// media, in any letter case. Addresses are trimmed, and NULL or blank ones are skipped.
        /// DISTINCT works on the stored values in SQL, before trimming. On an error the addresses
        /// read before it are returned.
        /// </summary>
        public List<string> WorshipAndMediaEmails()
        {
            EnsureSchema();

            List<string> emails = new List<string>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return emails;
            }

            try
            {
                const string sql = @"SELECT DISTINCT p.Email
                    FROM teams t
                    JOIN team_members m ON m.team_id = t.team_id
                    JOIN people p ON p.PersonId = m.person_id
                    WHERE LOWER(t.name) LIKE '%worship%' OR LOWER(t.name) LIKE '%media%'";

                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                    {
                        string email = reader.GetString(0).Trim();
                        if (email.Length > 0)
                        {
                            emails.Add(email);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read worship and media email addresses.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return emails;
        }

        // A group share is keyed by its notification id; a team share stays keyed by team_id.

        public List<string> EmailsForShare(string kind, int id)
        {
            // A non-positive id returns an empty list without connecting.
            if (id <= 0)
            {
                return new List<string>();
            }

            string sql = string.Equals(kind, "group", StringComparison.OrdinalIgnoreCase)
                ? @"SELECT DISTINCT p.Email
                    FROM notification_group_members m
                    JOIN people p ON p.PersonId = m.PersonId
                    WHERE m.NotificationId = @id"
                : @"SELECT DISTINCT p.Email
                    FROM team_members m
                    JOIN people p ON p.PersonId = m.person_id
                    WHERE m.team_id = @id";
            return ReadEmails(sql, id);
        }

        private List<string> ReadEmails(string sql, int id)
        {
            List<string> emails = new List<string>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return emails;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@id", id);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    if (reader.IsDBNull(0))
                    {
                        continue;
                    }

                    string email = reader.GetString(0).Trim();
                    if (email.Length > 0 && !emails.Contains(email, StringComparer.OrdinalIgnoreCase))
                    {
                        emails.Add(email);
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read email addresses for a worship plan share.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return emails;
        }

        /// <summary>
        /// Loads one plan row and then its items. Returns null when the row is missing, the
        /// connection fails or the read fails. It doesn't call EnsureSchema, so its public callers
        /// do that first.
        /// </summary>
        private WorshipPlan ReadPlanById(int planId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            WorshipPlan plan = null;
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT plan_id, service_date, service_name, done, count_copies, count_streaming, count_other, revision, series_json FROM worship_plans WHERE plan_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", planId);
                    using MySqlDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        plan = ReadPlan(reader);
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read a worship plan.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            if (plan != null)
            {
                plan.Items = ItemsFor(plan.PlanId);
            }

            return plan;
        }

        // Reads items for a plan in its stored order.

        private List<WorshipPlanItem> ItemsFor(int planId)
        {
            // Opens its own connection, so callers invoke it only after closing theirs. Rows with
            // equal sort_order are ordered by item_id. On an error the items read before it are
            // returned.
            List<WorshipPlanItem> items = new List<WorshipPlanItem>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return items;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"SELECT item_id, sort_order, kind, title, note, song_id, person_id, scripture, song_key, ccli_number, start_minutes, arrangement_id, video_json, item_json, generated_deck_id, duration_seconds
                      FROM worship_plan_items WHERE plan_id = @id ORDER BY sort_order, item_id", MelronorConnection);
                command.Parameters.AddWithValue("@id", planId);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Columns that may be absent or NULL go through the ReadOptional helpers,
                    // which give 0 or an empty string; a NULL arrangement_id reads as 0.
                    items.Add(new WorshipPlanItem
                    {
                        ItemId = reader.GetInt32("item_id"),
                        SortOrder = reader.GetInt32("sort_order"),
                        Kind = reader.GetString("kind"),
                        Title = reader.GetString("title"),
                        Note = reader.IsDBNull(reader.GetOrdinal("note")) ? string.Empty : reader.GetString("note"),
                        SongId = reader.GetInt32("song_id"),
                        PersonId = reader.GetInt32("person_id"),
                        Scripture = reader.GetString("scripture"),
                        SongKey = reader.GetString("song_key"),
                        ArrangementId = reader.IsDBNull(reader.GetOrdinal("arrangement_id")) ? 0 : reader.GetInt32("arrangement_id"),
                        CcliNumber = reader.GetString("ccli_number"),
                        StartTime = ServiceOrderClock.FromMinutes(ReadStartMinutes(reader)),
                        Video = WorshipVideo.FromJson(ReadOptionalString(reader, "video_json")),
                        ItemJson = ReadOptionalString(reader, "item_json"),
                        GeneratedDeckId = ReadOptionalInt(reader, "generated_deck_id"),
                        DurationSeconds = ReadOptionalInt(reader, "duration_seconds")
                    });
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read worship plan items.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return items;
        }

        /// <summary>
        /// Maps one worship_plans row. The TINYINT flags become true for any non-zero value, and
        /// revision and series_json go through helpers that accept a missing or NULL column. Items
        /// are not read here.
        /// </summary>
        private static WorshipPlan ReadPlan(MySqlDataReader reader)
        {
            return new WorshipPlan
            {
                PlanId = reader.GetInt32("plan_id"),
                ServiceDate = reader.GetDateTime("service_date"),
                ServiceName = reader.GetString("service_name"),
                Done = reader.GetInt32("done") != 0,
                CountCopies = reader.GetInt32("count_copies") != 0,
                CountStreaming = reader.GetInt32("count_streaming") != 0,
                CountOther = reader.GetInt32("count_other") != 0,
                Revision = RevisionColumn(reader),
                SeriesJson = SeriesColumn(reader)
            };
        }

        /// <summary>
        /// Returns the stored revision without locking it. A non-positive id, a missing plan, a
        /// failed connection or an error all return 0.
        /// </summary>
        public int RevisionOf(int planId)
        {
            if (planId <= 0)
            {
                return 0;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                return RevisionOfOpen(planId);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read a worship plan revision.", exception);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Replaces one item's item_json and advances the plan's revision by one, but only when the
        /// stored revision equals expectedRevision. Example: expected 3 with stored 3 writes the
        /// JSON and returns revision 4. Stored 5 is refused with conflict true, and stored 2 is
        /// refused with conflict false. On any refusal revision stays expectedRevision, and
        /// conflict stays false for bad ids, a missing plan or an item that isn't in that plan.
        /// </summary>
        public bool TryPatchItem(int planId, int itemId, string itemJson, int expectedRevision, out int revision, out bool conflict)
        {
            revision = expectedRevision;
            conflict = false;
            // expectedRevision must be positive, since stored revisions start at 1.
            if (planId <= 0 || itemId <= 0 || expectedRevision <= 0)
            {
                return false;
            }

            // Scrubbed before connecting; an empty result is stored as NULL.
            string stored = PlanAssetIdentity.Scrub(itemJson);
            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlCommand isolation = PlanCommand("SET TRANSACTION ISOLATION LEVEL REPEATABLE READ", null))
                {
                    isolation.ExecuteNonQuery();
                }

                using MySqlTransaction transaction = MelronorConnection.BeginTransaction();
                // Locks the plan row for the rest of the transaction, so no other save can change
                // its revision between this check and the advance below.
                int storedRevision = RevisionOfOpen(planId, transaction, true);
                if (storedRevision <= 0)
                {
                    // 0 means the plan doesn't exist.
                    return false;
                }

                if (storedRevision != expectedRevision)
                {
                    // Only a newer stored revision counts as a conflict; an older one is a plain
                    // refusal.
                    conflict = storedRevision > expectedRevision;
                    if (conflict)
                    {
                        SimpleFileLogger.LogWarning(
                            "A worship plan file was stored, and the plan line was left as the newer revision has it. Plan " + planId.ToString(CultureInfo.InvariantCulture),
                            null);
                    }

                    return false;
                }

                using (MySqlCommand write = PlanCommand(
                    "UPDATE worship_plan_items SET item_json = @json WHERE plan_id = @plan AND item_id = @item",
                    transaction))
                {
                    write.Parameters.AddWithValue("@json", stored.Length > 0 ? (object)stored : DBNull.Value);
                    write.Parameters.AddWithValue("@plan", planId);
                    write.Parameters.AddWithValue("@item", itemId);
                    // No row means the item id doesn't belong to this plan. Returning disposes the
                    // transaction without Commit, so nothing is kept.
                    if (write.ExecuteNonQuery() == 0)
                    {
                        return false;
                    }
                }

                int next = expectedRevision + 1;
                using (MySqlCommand advance = PlanCommand(
                    "UPDATE worship_plans SET revision = @next, updated_at = @updated WHERE plan_id = @plan AND revision = @expected",
                    transaction))
                {
                    advance.Parameters.AddWithValue("@next", next);
                    advance.Parameters.AddWithValue("@updated", DateTime.Now);
                    advance.Parameters.AddWithValue("@plan", planId);
                    advance.Parameters.AddWithValue("@expected", expectedRevision);
                    // A compare-and-set on the revision. With the row already locked it matches in
                    // the normal case, and a miss is reported as a conflict.
                    if (advance.ExecuteNonQuery() == 0)
                    {
                        conflict = true;
                        return false;
                    }
                }

                transaction.Commit();
                revision = next;
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not store a worship plan file on its line.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Puts back the id, revision and item ids captured before a save attempt. Only as many
        /// items as both lists hold are touched, so a list that changed length doesn't throw.
        /// SortOrder, ItemJson and video references changed during the attempt are not put back.
        /// </summary>
        private static void RestorePlanAttempt(WorshipPlan plan, int planId, int revision, int[] itemIds)
        {
            plan.PlanId = planId;
            plan.Revision = revision;
            if (itemIds == null)
            {
                return;
            }

            int count = Math.Min(itemIds.Length, plan.Items.Count);
            for (int i = 0; i < count; i++)
            {
                plan.Items[i].ItemId = itemIds[i];
            }
        }

        /// <summary>
        /// A locking read of the plan that owns this date and trimmed service name, inside the save
        /// transaction. A NULL revision reads as 1, the column default. The reader is disposed when
        /// the method returns, before the caller sends its next command on the connection.
        /// </summary>
        private static ServiceSlot LockServiceSlot(WorshipPlan plan, MySqlTransaction transaction)
        {
            using MySqlCommand find = PlanCommand(
                "SELECT plan_id, revision FROM worship_plans WHERE service_date = @day AND service_name = @name FOR UPDATE",
                transaction);
            find.Parameters.AddWithValue("@day", plan.ServiceDate.Date);
            find.Parameters.AddWithValue("@name", plan.ServiceName.Trim());
            using MySqlDataReader reader = find.ExecuteReader();
            if (!reader.Read())
            {
                return new ServiceSlot(0, 0);
            }

            int revision = reader.IsDBNull(reader.GetOrdinal("revision")) ? 1 : reader.GetInt32("revision");
            return new ServiceSlot(reader.GetInt32("plan_id"), revision);
        }

        /// <summary>
        /// Rewrites the plan row's fields, though not its revision, under a lock, and outputs
        /// nextRevision and claimRevision for the caller's later revision claim. expected is the
        /// plan's revision, or the stored one when the plan has none. Without force a stored
        /// revision above expected is refused, and one below expected also fails because the
        /// UPDATE's WHERE revision = expected then matches no row. With force the stored revision
        /// is the base; for example, stored 7, plan 4 and force give claim 7 and next 8.
        /// </summary>
        private bool TryUpdateExistingPlan(
            WorshipPlan plan, bool force, MySqlTransaction transaction, out bool conflict, out int nextRevision, out int claimRevision)
        {
            conflict = false;
            nextRevision = 0;
            claimRevision = 0;
            int stored = RevisionOfOpen(plan.PlanId, transaction, true);
            int expected = plan.Revision > 0 ? plan.Revision : stored;
            if (!force && stored > expected)
            {
                conflict = true;
                SimpleFileLogger.LogWarning(
                    "A worship plan was not saved because a newer revision is already stored. Plan " + plan.PlanId.ToString(CultureInfo.InvariantCulture),
                    null);
                return false;
            }

            nextRevision = (force ? stored : expected) + 1;
            // Keeps the revision at 1 or more, for instance when the base revision is negative.
            if (nextRevision < 1)
            {
                nextRevision = 1;
            }

            claimRevision = force ? stored : expected;

            using MySqlCommand update = PlanCommand(
                @"UPDATE worship_plans
                SET service_date = @day, service_name = @name, done = @done, count_copies = @copies,
                    count_streaming = @streaming, count_other = @other, series_json = @series, updated_at = @updated
                WHERE plan_id = @id AND revision = @expected",
                transaction);
            BindPlan(update, plan);
            update.Parameters.AddWithValue("@id", plan.PlanId);
            update.Parameters.AddWithValue("@expected", force ? stored : expected);
            if (update.ExecuteNonQuery() == 0)
            {
                conflict = true;
                SimpleFileLogger.LogWarning(
                    "A worship plan was not saved because its revision changed. Plan " + plan.PlanId.ToString(CultureInfo.InvariantCulture),
                    null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// An unlocked read outside any transaction, as RevisionOf uses it.
        /// </summary>
        private int RevisionOfOpen(int planId)
        {
            return RevisionOfOpen(planId, null, false);
        }

        /// <summary>
        /// Reads one plan's revision, optionally with FOR UPDATE inside the given transaction. The
        /// value comes through MemberFieldRead.Value, and NULL or no row gives 0.
        /// </summary>
        private int RevisionOfOpen(int planId, MySqlTransaction transaction, bool lockRow)
        {
            string sql = lockRow
                ? "SELECT revision FROM worship_plans WHERE plan_id = @id FOR UPDATE"
                : "SELECT revision FROM worship_plans WHERE plan_id = @id";
            using MySqlCommand command = PlanCommand(sql, transaction);
            command.Parameters.AddWithValue("@id", planId);
            object value = MemberFieldRead.Value(command);
            if (value == null || value == DBNull.Value)
            {
                return 0;
            }

            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates a command on the shared connection and adds it to the transaction when one is
        /// given. MySqlConnector rejects a command on a connection with an active transaction
        /// unless its Transaction property is set, so every statement inside the save transactions
        /// goes through here.
        /// </summary>
        private static MySqlCommand PlanCommand(string sql, MySqlTransaction transaction)
        {
            MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
            if (transaction != null)
            {
                command.Transaction = transaction;
            }

            return command;
        }

        /// <summary>
        /// The result of LockServiceSlot; (0, 0) means no plan holds the slot.
        /// </summary>
        private readonly record struct ServiceSlot(int PlanId, int Revision);

        /// <summary>
        /// A missing column, caught through GetOrdinal's IndexOutOfRangeException, and a NULL value
        /// both read as revision 1, the column default.
        /// </summary>
        private static int RevisionColumn(MySqlDataReader reader)
        {
            try
            {
                int ordinal = reader.GetOrdinal("revision");
                return reader.IsDBNull(ordinal) ? 1 : reader.GetInt32(ordinal);
            }
            catch (IndexOutOfRangeException)
            {
                return 1;
            }
        }

        /// <summary>
        /// A missing or NULL series_json reads as an empty string, and BindPlan stores an empty
        /// string back as NULL.
        /// </summary>
        private static string SeriesColumn(MySqlDataReader reader)
        {
            try
            {
                int ordinal = reader.GetOrdinal("series_json");
                return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
            }
            catch (IndexOutOfRangeException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A missing or NULL column reads as an empty string, and BindSong stores empty chords back
        /// as NULL, so reading and saving again leaves the column as it was.
        /// </summary>
        private static string StageChordColumn(MySqlDataReader reader)
        {
            try
            {
                int ordinal = reader.GetOrdinal("stage_chords");
                return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
            }
            catch (IndexOutOfRangeException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Chords are shown by default: a missing or NULL column gives true, and otherwise
        /// SongEditorSong.ShowFromStored interprets the stored value.
        /// </summary>
        private static bool ShowChordColumn(MySqlDataReader reader)
        {
            try
            {
                int ordinal = reader.GetOrdinal("show_chords");
                return reader.IsDBNull(ordinal) ? true : SongEditorSong.ShowFromStored(reader.GetValue(ordinal));
            }
            catch (IndexOutOfRangeException)
            {
                return true;
            }
        }

        private static void BindSong(MySqlCommand cmd, WorshipSong song)
        {
            cmd.Parameters.AddWithValue("@title", song.Title.Trim());
            cmd.Parameters.AddWithValue("@author", (song.Author ?? string.Empty).Trim());
            cmd.Parameters.AddWithValue("@ccli", (song.CcliNumber ?? string.Empty).Trim());
            cmd.Parameters.AddWithValue("@songKey", (song.SongKey ?? string.Empty).Trim());
            cmd.Parameters.AddWithValue("@notes", (song.Notes ?? string.Empty).Trim());
            cmd.Parameters.AddWithValue("@lyrics", song.Lyrics ?? string.Empty);
            cmd.Parameters.AddWithValue("@style", song.SlideStyle ?? string.Empty);
            cmd.Parameters.AddWithValue("@copyright", (song.Copyright ?? string.Empty).Trim());
            cmd.Parameters.AddWithValue("@chords", string.IsNullOrEmpty(song.StageChords) ? (object)DBNull.Value : song.StageChords);
            // Any value other than false stores 1, matching the column default of showing chords.
            cmd.Parameters.AddWithValue("@show", song.ShowChords != false ? 1 : 0);
            cmd.Parameters.AddWithValue("@updated", DateTime.Now);
        }

        /// <summary>
        /// Binds the plan fields shared by the plan insert and the update. The date loses its time
        /// part and the service name is trimmed, so plan.ServiceName must be non-null, as
        /// TrySavePlan checks. Revision is never bound here: the INSERT uses the literal 1 and the
        /// update leaves the column alone.
        /// </summary>
        private static void BindPlan(MySqlCommand cmd, WorshipPlan plan)
        {
            cmd.Parameters.AddWithValue("@day", plan.ServiceDate.Date);
            cmd.Parameters.AddWithValue("@name", plan.ServiceName.Trim());
            cmd.Parameters.AddWithValue("@done", plan.Done ? 1 : 0);
            cmd.Parameters.AddWithValue("@copies", plan.CountCopies ? 1 : 0);
            cmd.Parameters.AddWithValue("@streaming", plan.CountStreaming ? 1 : 0);
            cmd.Parameters.AddWithValue("@other", plan.CountOther ? 1 : 0);
            string series = plan.SeriesJson ?? string.Empty;
            cmd.Parameters.AddWithValue("@series", series.Length == 0 ? (object)DBNull.Value : series);
            cmd.Parameters.AddWithValue("@updated", DateTime.Now);
        }

        /// <summary>
        /// Rewrites video_json for the video item at a given sort position without advancing the
        /// plan's revision. Only an item of kind video matches, and sort orders start at 1 as
        /// TrySavePlan numbers them. Blank JSON is stored as NULL, and false means no such item, a
        /// failed connection or an error.
        /// </summary>
        public bool UpdateVideoJson(int planId, int sortOrder, string videoJson)
        {
            if (planId <= 0 || sortOrder <= 0)
            {
                return false;
            }

            EnsureSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using MySqlCommand command = new MySqlCommand(
                    "UPDATE worship_plan_items SET video_json = @video WHERE plan_id = @plan AND sort_order = @order AND kind = @kind",
                    MelronorConnection);
                command.Parameters.AddWithValue("@video", string.IsNullOrWhiteSpace(videoJson) ? (object)DBNull.Value : videoJson);
                command.Parameters.AddWithValue("@plan", planId);
                command.Parameters.AddWithValue("@order", sortOrder);
                command.Parameters.AddWithValue("@kind", "video");
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not store a worship video status.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// NULL or an unavailable column gives null, which ItemsFor passes to
        /// ServiceOrderClock.FromMinutes.
        /// </summary>
        private static int? ReadStartMinutes(MySqlDataReader reader)
        {
            int ordinal;
            try
            {
                ordinal = reader.GetOrdinal("start_minutes");
            }
            catch (Exception)
            {
                return null;
            }

            // The ordinal check guards against a negative index before IsDBNull and GetInt32 use
            // it.
            return ordinal >= 0 && !reader.IsDBNull(ordinal) ? (int?)reader.GetInt32(ordinal) : null;
        }

        /// <summary>
        /// A missing column, a NULL value or any read error gives 0.
        /// </summary>
        private static int ReadOptionalInt(MySqlDataReader reader, string column)
        {
            try
            {
                int ordinal = reader.GetOrdinal(column);
                return reader.IsDBNull(ordinal) ? 0 : reader.GetInt32(ordinal);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// A missing column, a NULL value or any read error gives an empty string.
        /// </summary>
        private static string ReadOptionalString(MySqlDataReader reader, string column)
        {
            try
            {
                int ordinal = reader.GetOrdinal(column);
                return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps one DDL statement in a command on the shared connection and hands it to the base
        /// class's TryEnsureTable.
        /// </summary>
        private void Execute(string sql)
        {
            using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
            TryEnsureTable(command);
        }
    }
}
