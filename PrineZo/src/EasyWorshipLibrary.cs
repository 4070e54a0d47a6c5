/*
 * Finds an EasyWorship song library on disk, checks its layout and reads its songs and lyrics for
 * import. EasyWorshipLibraryLocation ranks candidate data folders under the public documents and
 * public profile roots and probes for Songs.db from several starting points. Inspect uses that
 * path to report whether the song table and title column exist and how many rows it holds.
 * ReadSongs then selects only the optional columns present and joins lyrics from SongWords.db in
 * the same folder, and Match picks one song by title and CCLI digits. Every database is opened
 * through OpenReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace PrineZo
{
    /// <summary>
    /// One song as EasyWorship has it, with lyrics when the companion
    /// words database carries them.
    /// </summary>
    public sealed class EasyWorshipLibrarySong
    {
        /// <summary>
        /// The rowid of the song table as read by ReadSongs; FillWords matches word.song_id against
        /// this value.
        /// </summary>
        public long Id { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Author { get; init; } = string.Empty;
        public string Copyright { get; init; } = string.Empty;
        public string Ccli { get; init; } = string.Empty;
        /// <summary>
        /// Stays empty unless a SongWords.db beside Songs.db has a row whose song_id equals Id.
        /// </summary>
        public string Words { get; init; } = string.Empty;
    }

    /// <summary>
    /// What the chosen folder actually holds. A version EasyWorship has
    /// reorganised is reported as one rather than treated as wrong.
    /// </summary>
    public sealed class EasyWorshipLibraryInspection
    {
        /// <summary>
        /// True only on the path where Inspect reports "Ready"; every other outcome leaves it
        /// false.
        /// </summary>
        public bool KnownFormat { get; init; }
        public int SongCount { get; init; }
        public string SongsDb { get; init; } = string.Empty;
        /// <summary>
        /// Inspect sets one of Empty, MissingFile, NoSongTable, NoTitleColumn, CannotOpen or Ready;
        /// Empty is also the value a fresh instance carries.
        /// </summary>
        public string Reason { get; init; } = "Empty";
    }

    /// <summary>
    /// One finished schedule export.
    /// </summary>
    public sealed class EasyWorshipScheduleResult
    {
        public EasyWorshipScheduleOutcome Outcome { get; init; }
        public string Path { get; init; } = string.Empty;
        public string Folder { get; init; } = string.Empty;
        public IReadOnlyList<string> Log { get; init; } = Array.Empty<string>();
    }

    public sealed class EasyWorshipScheduleItem
    {
        public int SortOrder { get; init; }
        public string ItemKind { get; init; } = string.Empty;
        public long? SongId { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Ccli { get; init; } = string.Empty;
        public string MediaFile { get; init; } = string.Empty;
        /// <summary>The item's own RTF.</summary>
        public string Rtf { get; init; } = string.Empty;
    }

    public sealed class EasyWorshipScheduleDocument
    {
        /// <summary>
        /// Defaults to empty collections, so a document built without them reads as empty rather
        /// than null.
        /// </summary>
        public IReadOnlyDictionary<string, string> Info { get; init; } =
            new Dictionary<string, string>();
        public IReadOnlyList<EasyWorshipScheduleItem> Items { get; init; } =
            Array.Empty<EasyWorshipScheduleItem>();
        public IReadOnlyList<string> Media { get; init; } = Array.Empty<string>();
    }

    /// <summary>
    /// Where an EasyWorship library may live. Ranking rather than a
    /// single guess: every candidate under Public Documents and the
    /// public profile is checked.
    /// </summary>
    public static class EasyWorshipLibraryLocation
    {
        public static IReadOnlyList<string> DefaultFolders()
        {
            var publicDocuments = Environment.GetFolderPath(
                Environment.SpecialFolder.CommonDocuments);
            // The public profile is taken as the parent of CommonDocuments; when that folder is
            // blank the profile root is left empty and CandidateFolders skips it.
            var publicProfile = string.IsNullOrWhiteSpace(publicDocuments)
                ? string.Empty
                : Path.GetFullPath(Path.Combine(publicDocuments, ".."));
            return CandidateFolders(publicProfile, publicDocuments);
        }

        /// <summary>
        /// The ranked candidates for a given pair of roots, each listed
        /// once. Kept apart from the machine's own profile so every
        /// layout can be exercised without needing each one installed.
        /// </summary>
        public static IReadOnlyList<string> CandidateFolders(
            string publicProfile, string publicDocuments)
        {
            // The first two layouts differ only in letter case, so after the case-insensitive
            // check below each root contributes three folders, and two distinct roots give six.
            string[] layouts =
            {
                Path.Combine("Softouch", "Easyworship", "Default", "v6.1",
                    "Databases", "Data"),
                Path.Combine("Softouch", "EasyWorship", "Default", "v6.1",
                    "Databases", "Data"),
                Path.Combine("Softouch", "EasyWorship", "Default", "Databases", "Data"),
                Path.Combine("Softouch", "EasyWorship", "Default", "6.1",
                    "Databases", "Data")
            };
            var folders = new List<string>();
            // Public Documents is walked before the profile, so its candidates rank first in the
            // returned list.
            foreach (var root in new[] { publicDocuments, publicProfile })
            {
                if (string.IsNullOrWhiteSpace(root))
                    continue;
                foreach (var layout in layouts)
                {
                    // GetFullPath normalises each path before the duplicate check, so equal
                    // folders spelt differently in case collapse into one entry.
                    var candidate = Path.GetFullPath(Path.Combine(root, layout));
                    if (!folders.Contains(candidate, StringComparer.OrdinalIgnoreCase))
                        folders.Add(candidate);
                }
            }
            return folders;
        }

        /// <summary>
        /// Songs.db whichever way the folder was chosen: the folder
        /// itself, its Databases root, the Data folder, the version
        /// folder, or the profile root. Empty when none of those holds one.
        /// </summary>
        public static string FindSongsDb(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
                return string.Empty;
            // Probed in this order and the first file that exists wins, so a Songs.db directly in
            // the chosen folder beats any deeper copy.
            string[] probes =
            {
                "Songs.db",
                Path.Combine("Databases", "Data", "Songs.db"),
                Path.Combine("Data", "Songs.db"),
                Path.Combine("v6.1", "Databases", "Data", "Songs.db"),
                Path.Combine("Default", "v6.1", "Databases", "Data", "Songs.db")
            };
            foreach (var probe in probes)
            {
                var candidate = Path.Combine(folder, probe);
                if (File.Exists(candidate))
                    return candidate;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Reads an EasyWorship song library for import, read-only, so
    /// nothing is ever written to EasyWorship's own files.
    /// </summary>
    public static class EasyWorshipLibrary
    {
        /// <summary>
        /// Opened read-only and with query_only set.
        /// </summary>
        public static SqliteConnection OpenReadOnly(string songsDb)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = songsDb,
                Mode = SqliteOpenMode.ReadOnly
            };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            using (var pragma = connection.CreateCommand())
            {
                pragma.CommandText = "PRAGMA query_only = ON;";
                pragma.ExecuteNonQuery();
            }
            // The connection is returned open, and the caller owns it and must dispose it, as
            // Inspect and ReadSongs do with using blocks.
            return connection;
        }

        public static EasyWorshipLibraryInspection Inspect(string folder)
        {
            var songsDb = EasyWorshipLibraryLocation.FindSongsDb(folder);
            // With no Songs.db found, a blank folder is reported as Empty and any other folder as
            // MissingFile; SongsDb stays empty in both cases.
            if (songsDb.Length == 0)
                return new EasyWorshipLibraryInspection
                {
                    Reason = string.IsNullOrWhiteSpace(folder)
                        ? "Empty" : "MissingFile"
                };
            try
            {
                using (var connection = OpenReadOnly(songsDb))
                {
                    // The table and column checks run before the count, so a database from another
                    // program is reported by its reason instead of failing on the SELECT.
                    if (!HasTable(connection, "song"))
                        return new EasyWorshipLibraryInspection
                        {
                            SongsDb = songsDb,
                            Reason = "NoSongTable"
                        };
                    if (!HasColumn(connection, "song", "title"))
                        return new EasyWorshipLibraryInspection
                        {
                            SongsDb = songsDb,
                            Reason = "NoTitleColumn"
                        };
                    using (var count = connection.CreateCommand())
                    {
                        count.CommandText = "SELECT COUNT(*) FROM song;";
                        var songs = Convert.ToInt32(
                            count.ExecuteScalar(), CultureInfo.InvariantCulture);
                        return new EasyWorshipLibraryInspection
                        {
                            KnownFormat = true,
                            SongsDb = songsDb,
                            SongCount = songs,
                            Reason = "Ready"
                        };
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure while opening or querying is logged and turned into CannotOpen, so
                // Inspect returns an inspection instead of throwing.
                SimpleFileLogger.LogWarning(
                    "Could not read the EasyWorship song library. " + error.Message);
                return new EasyWorshipLibraryInspection
                {
                    SongsDb = songsDb,
                    Reason = "CannotOpen"
                };
            }
        }

        public static IReadOnlyList<EasyWorshipLibrarySong> ReadSongs(string songsDb)
        {
            var songs = new List<EasyWorshipLibrarySong>();
            using (var connection = OpenReadOnly(songsDb))
            {
                // Optional columns are only named when they exist, so
                // every version reads through the columns it has.
                var hasAuthor = HasColumn(connection, "song", "author");
                var hasCopyright = HasColumn(connection, "song", "copyright");
                var hasVendorId = HasColumn(connection, "song", "vendor_id");
                var sql = new StringBuilder("SELECT rowid, title");
                if (hasAuthor) sql.Append(", author");
                if (hasCopyright) sql.Append(", copyright");
                if (hasVendorId) sql.Append(", vendor_id");
                sql.Append(" FROM song;");
                using (var select = connection.CreateCommand())
                {
                    select.CommandText = sql.ToString();
                    using var reader = select.ExecuteReader();
                    while (reader.Read())
                    {
                        songs.Add(new EasyWorshipLibrarySong
                        {
                            Id = reader.GetInt64(0),
                            Title = Cell(reader, 1),
                            Author = hasAuthor ? Cell(reader, 2) : string.Empty,
                            Copyright = hasCopyright ? Cell(reader, hasAuthor ? 3 : 2) : string.Empty,
                            Ccli = hasVendorId ? Cell(reader, 1 + (hasAuthor ? 1 : 0)
                                + (hasCopyright ? 1 : 0) + 1) : string.Empty
                        });
                    }
                    // The reader is closed first because FillWords closes the songs connection
                    // before it opens the words database.
                    reader.Close();
                    // SongWords.db is looked for in the same folder as Songs.db; when it is
                    // absent, the songs come back without words.
                    FillWords(connection, songs,
                        Path.Combine(Path.GetDirectoryName(songsDb) ?? string.Empty, "SongWords.db"));
                    return songs;
                }
            }
        }

        /// <summary>
        /// The library song with the given title. When a CCLI number is
        /// given, the copy with that number is preferred; when none of
        /// the copies has it, the first in library order is returned and
        /// <paramref name="ccliDiffered"/> says so.
        /// </summary>
        public static EasyWorshipLibrarySong Match(
            IReadOnlyList<EasyWorshipLibrarySong> songs, string title, string ccli,
            out bool ccliDiffered)
        {
            ccliDiffered = false;
            // Titles are compared trimmed and without regard to case; a blank title matches
            // nothing and gives null.
            var wanted = (title ?? string.Empty).Trim();
            if (wanted.Length == 0)
                return null;
            List<EasyWorshipLibrarySong> byTitle = new();
            foreach (var song in songs)
                if (string.Equals(song.Title.Trim(), wanted,
                        StringComparison.OrdinalIgnoreCase))
                    byTitle.Add(song);
            if (byTitle.Count == 0)
                return null;
            var wantedCcli = Digits(ccli);
            // With no digits in the wanted CCLI, the first title match in library order wins and
            // ccliDiffered stays false.
            if (wantedCcli.Length == 0)
                return byTitle[0];
            // Only digits are compared, so "CCLI #1234" and "1234" count as the same number.
            foreach (var song in byTitle)
                if (Digits(song.Ccli) == wantedCcli)
                    return song;
            // Reached when no copy with the title carries the wanted number; the first copy is
            // still returned, with the flag set so the caller can report the mismatch.
            ccliDiffered = true;
            return byTitle[0];
        }

        /// <summary>
        /// Joins the words database when it is there, and leaves every
        /// song untouched when it is not.
        /// </summary>
        private static void FillWords(SqliteConnection songsConnection,
            List<EasyWorshipLibrarySong> songs, string wordsDb)
        {
            // The early return comes before the songs connection is closed, so a missing words
            // file leaves that connection to the caller's using block.
            if (!File.Exists(wordsDb))
                return;
            try
            {
                // The songs database is closed before the words one is
                // opened.
                songsConnection.Close();
                using var connection = OpenReadOnly(wordsDb);
                if (!HasTable(connection, "word") || !HasColumn(connection, "word", "words") ||
                    !HasColumn(connection, "word", "song_id"))
                    return;
                // Keyed by song_id; when several rows share an id, the last one read replaces the
                // earlier ones.
                var text = new Dictionary<long, string>();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT song_id, words FROM word;";
                using var reader = command.ExecuteReader();
                // Rows with a null song_id are skipped because they cannot be matched to a song.
                while (reader.Read())
                    if (!reader.IsDBNull(0))
                        text[Convert.ToInt64(reader.GetValue(0), CultureInfo.InvariantCulture)] = Cell(reader, 1);
                // The properties are init-only, so each matched song is replaced by a new instance
                // that copies its fields and adds Words.
                for (var index = 0; index < songs.Count; index++)
                    if (text.TryGetValue(songs[index].Id, out var words))
                        songs[index] = new EasyWorshipLibrarySong
                        {
                            Id = songs[index].Id,
                            Title = songs[index].Title,
                            Author = songs[index].Author,
                            Copyright = songs[index].Copyright,
                            Ccli = songs[index].Ccli,
                            Words = words
                        };
            }
            catch (Exception error)
            {
                // A failure is logged and the songs keep whatever state they had; because
                // replacement happens only after all rows are read, a read error leaves every song
                // without words.
                SimpleFileLogger.LogWarning(
                    "SongWords.db was not read. " + error.Message);
            }
        }

        private static bool HasTable(SqliteConnection connection, string table)
        {
            using var command = connection.CreateCommand();
            // The table name is passed as a bound parameter; ExecuteScalar gives null when
            // sqlite_master has no matching row.
            command.CommandText =
                "SELECT 1 FROM sqlite_master WHERE type = 'table' AND name = $name;";
            command.Parameters.AddWithValue("$name", table);
            return command.ExecuteScalar() != null;
        }

        private static bool HasColumn(SqliteConnection connection,
            string table, string column)
        {
            using var command = connection.CreateCommand();
            command.CommandText = "PRAGMA table_info(" + table + ");";
            using var reader = command.ExecuteReader();
            while (reader.Read())
                if (string.Equals(reader.GetString(1), column,
                        StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        /// <summary>
        /// A cell as text; a blob cell is read as UTF-8.
        /// </summary>
        private static string Cell(SqliteDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
                return string.Empty;
            var value = reader.GetValue(ordinal);
            // Text stored as a blob is decoded as UTF-8; other values go through the invariant
            // culture so numbers are written without local separators.
            if (value is byte[] bytes)
                return Encoding.UTF8.GetString(bytes);
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static string Digits(string value)
        {
            var builder = new StringBuilder();
            foreach (var character in value ?? string.Empty)
                if (char.IsDigit(character))
                    builder.Append(character);
            return builder.ToString();
        }
    }
}
