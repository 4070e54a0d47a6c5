/*
 * Builds a zipped schedule archive (.ewsx) from a worship plan and its slide decks, and reads one
 * back. The archive holds a SQLite main.db and a Media folder. TryWrite finds the songs database,
 * either in the saved folder or, only when none is saved, in the default folders. It checks the
 * library format with Inspect, then calls WriteSchedule, which builds main.db in a temp folder,
 * adds one presentation row per plan item through AddItem and zips the result. A missing library,
 * an unknown format or any exception sends control to FinishFallback, which writes the dated
 * folder instead. One shared log list gathers messages along every path and is returned in the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace PrineZo;

/// <summary>
/// Writes a .ewsx schedule that points at libraries already on the computer.
/// Library rows are read. Nothing under the library folder is written to.
/// </summary>
public static class EasyWorshipScheduleBuilder
{
    /// <summary>
    /// Returns what was written. A fallback result carries the dated folder.
    /// </summary>
    public static EasyWorshipScheduleResult TryWrite(
        WorshipPlan plan,
        WorshipDecks decks,
        string libraryFolder,
        string outputRoot,
        IReadOnlyList<string>? defaultFolders = null)
    {
        // Collects every message for the result. The success path writes them as info, and
        // FinishFallback writes them as warnings.
        var log = new List<string>();
        var root = OutputRoot(outputRoot);
        var defaults = defaultFolders ?? EasyWorshipLibraryLocation.DefaultFolders();
        // A null library folder counts as blank, which is what decides below whether the default
        // folders are searched.
        var folder = (libraryFolder ?? string.Empty).Trim();
        var songsDb = folder.Length == 0
            ? string.Empty
            : EasyWorshipLibraryLocation.FindSongsDb(folder);
        // The default folders are tried only when no folder was saved. A saved folder with no
        // songs database goes straight to the fallback without trying them.
        if (songsDb.Length == 0 && folder.Length == 0)
        {
            // The first candidate that yields a songs database wins, so the order of the defaults
            // is their priority.
            foreach (var candidate in defaults)
            {
                songsDb = EasyWorshipLibraryLocation.FindSongsDb(candidate);
                if (songsDb.Length > 0)
                {
                    log.Add("EasyWorship library: " + songsDb);
                    break;
                }
            }
        }

        // Reached when the saved folder had no songs database, or when no default folder had one.
        if (songsDb.Length == 0)
        {
            log.Add("EasyWorship was not found. " +
                    "Looked in the saved folder and " + defaults.Count.ToString(CultureInfo.InvariantCulture) + " usual folders.");
            foreach (var candidate in defaults)
            {
                log.Add("Usual folder: " + candidate);
            }

            return FinishFallback(plan, decks, root, log, EasyWorshipScheduleOutcome.LibraryMissing);
        }

        // Inspect is given the directory that holds the songs database, which may be below the
        // saved folder rather than the folder itself.
        var inspection = EasyWorshipLibrary.Inspect(Path.GetDirectoryName(songsDb));
        if (!inspection.KnownFormat)
        {
            // Never write main.db when the folder is not a song library.
            log.Add("EasyWorship library format was not recognized at " + songsDb + " (" + inspection.Reason + "). " +
                    "Expected a song table with a title column. Format lorlevel-ewsx-1.");
            return FinishFallback(plan, decks, root, log, EasyWorshipScheduleOutcome.FormatUnknown);
        }

        // Any exception from reading the library, building main.db or zipping also returns
        // FormatUnknown, so that outcome covers I/O failures as well.
        try
        {
            // WriteSchedule appends its own messages to the same log before this success line is
            // added.
            var written = WriteSchedule(plan, decks, songsDb, root, log);
            log.Add("Wrote " + written + " with format lorlevel-ewsx-1, minimum EasyWorship 6.5.1.0. " +
                    "This file has not been opened in EasyWorship.");
            foreach (var line in log)
            {
                SimpleFileLogger.LogInfo(line);
            }

            return new EasyWorshipScheduleResult
            {
                Outcome = EasyWorshipScheduleOutcome.WroteSchedule,
                Path = written,
                Log = log,
            };
        }
        catch (Exception exception)
        {
            log.Add("The EasyWorship schedule was not written. " + exception.Message);
            SimpleFileLogger.LogError("The EasyWorship schedule was not written.", exception);
            return FinishFallback(plan, decks, root, log, EasyWorshipScheduleOutcome.FormatUnknown);
        }
    }

    /// <summary>
    /// Reads a schedule archive back. Presentation text is not parsed from RTF.
    /// </summary>
    public static EasyWorshipScheduleDocument Read(string path)
    {
        // The "N" GUID format gives 32 hex digits with no dashes, so each call gets its own
        // extraction folder and parallel reads do not collide.
        var extracted = Path.Combine(Path.GetTempPath(), "lorlevel-ewsx-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(extracted);
        try
        {
            // If extraction throws, the finally block still removes the temp folder and the
            // exception reaches the caller.
            ZipFile.ExtractToDirectory(path, extracted);
            var info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var items = new List<EasyWorshipScheduleItem>();
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(extracted, "main.db")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT name, value FROM info;";
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Keys ignore case, and a repeated name overwrites the earlier value.
                        info[reader.GetString(0)] = reader.GetString(1);
                    }
                }

                // Rows are gathered in sort order first, so each FirstSlide query runs only after
                // this reader has been disposed.
                var rows = new List<(string Uid, int Order, string Kind, string Title, string Ccli, long? Song, string Media)>();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT uid, sort_order, item_kind, title, ccli, song_id, media_file FROM presentation ORDER BY sort_order;";
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Only song_id may be NULL and maps to null. The other columns are read as
                        // strings, which relies on the NOT NULL defaults that WriteSchedule
                        // declares.
                        rows.Add((reader.GetString(0), reader.GetInt32(1), reader.GetString(2), reader.GetString(3), reader.GetString(4), reader.IsDBNull(5) ? null : reader.GetInt64(5), reader.GetString(6)));
                    }
                }

                foreach (var row in rows)
                {
                    items.Add(new EasyWorshipScheduleItem
                    {
                        SortOrder = row.Order,
                        ItemKind = row.Kind,
                        Title = row.Title,
                        Ccli = row.Ccli,
                        SongId = row.Song,
                        MediaFile = row.Media,
                        Rtf = FirstSlide(connection, row.Uid),
                    });
                }
            }

            // Lists only top-level file names in Media, not full paths or subfolders.
            var mediaFolder = Path.Combine(extracted, "Media");
            var media = new List<string>();
            if (Directory.Exists(mediaFolder))
            {
                foreach (var file in Directory.GetFiles(mediaFolder))
                {
                    media.Add(Path.GetFileName(file));
                }
            }

            return new EasyWorshipScheduleDocument { Info = info, Items = items, Media = media };
        }
        finally
        {
            try
            {
                // A cleanup failure is only logged, so it neither replaces the returned document
                // nor hides an earlier exception.
                Directory.Delete(extracted, true);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("Could not remove the temporary EasyWorship schedule. " + exception.Message);
            }
        }
    }

    /// <summary>
    /// Returns the slot 0 body, which is the RTF that ToRtf wrote. Slots 1 and 2 are not read.
    /// </summary>
    private static string FirstSlide(SqliteConnection connection, string uid)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT body FROM \"resource-text\" WHERE presentation_uid = $uid AND slot = 0;";
        command.Parameters.AddWithValue("$uid", uid);
        // When no slot 0 row exists, ExecuteScalar returns null, and the result becomes an empty
        // string.
        return Convert.ToString(command.ExecuteScalar(), CultureInfo.InvariantCulture) ?? string.Empty;
    }

    private static EasyWorshipScheduleResult FinishFallback(
        WorshipPlan plan,
        WorshipDecks decks,
        string root,
        List<string> log,
        EasyWorshipScheduleOutcome outcome)
    {
        // Every fallback outcome tries to write the dated folder, whatever caused it.
        log.Add("Falling back to the dated EasyWorship folder and the order of service.");
        // DeckPaths passes only the deck files for the kinds that appear in the plan.
        var folder = EasyWorshipFolderWriter.Write(root, plan, DeckPaths(plan, decks), null);
        // The writer returns an empty path when it wrote nothing. That empty value is still
        // returned as Folder.
        log.Add(folder.Length == 0 ? "The dated folder was not written." : "Dated folder: " + folder);
        foreach (var line in log)
        {
            SimpleFileLogger.LogWarning(line);
        }

        return new EasyWorshipScheduleResult
        {
            Outcome = outcome,
            Folder = folder,
            Log = log,
        };
    }

    private static string WriteSchedule(WorshipPlan plan, WorshipDecks decks, string songsDb, string root, List<string> log)
    {
        // The library is only read here. Its songs are matched in memory by AddItem.
        var songs = EasyWorshipLibrary.ReadSongs(songsDb);
        log.Add("Read " + songs.Count.ToString(CultureInfo.InvariantCulture) + " songs from " + songsDb + " without writing to it.");
        Directory.CreateDirectory(root);
        // The name depends only on the service date (today when the plan is null) and the service
        // name, so writing the same service again targets the same file.
        var fileBase = ProPresenterProFile.SafeFile(WorshipPlaylistDecision.PlaylistName(plan?.ServiceDate ?? DateTime.Today, plan?.ServiceName));
        var output = Path.Combine(root, fileBase + ".ewsx");
        // main.db and Media are built in a unique temp folder and zipped from there, so the output
        // folder only ever receives the finished archive.
        var scratch = Path.Combine(Path.GetTempPath(), "lorlevel-ewsx-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(scratch);
        var database = Path.Combine(scratch, "main.db");
        var mediaFolder = Path.Combine(scratch, "Media");
        Directory.CreateDirectory(mediaFolder);
        try
        {
            // With Pooling=False, disposing the connection releases main.db, so the folder can be
            // zipped and deleted afterwards.
            using (var connection = new SqliteConnection("Data Source=" + database + ";Pooling=False"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // presentation holds one row per item, keyed by uid. "resource-text" holds its
                    // slides, keyed by presentation_uid and slot. The resource_* tables are
                    // created and left empty.
                    command.CommandText =
                        "CREATE TABLE info (\r\n" +
                        "  name TEXT PRIMARY KEY,\r\n" +
                        "  value TEXT NOT NULL\r\n" +
                        ");\r\n" +
                        "CREATE TABLE presentation (\r\n" +
                        "  uid TEXT PRIMARY KEY,\r\n" +
                        "  sort_order INTEGER NOT NULL,\r\n" +
                        "  item_kind TEXT NOT NULL,\r\n" +
                        "  title TEXT NOT NULL,\r\n" +
                        "  author TEXT NOT NULL DEFAULT '',\r\n" +
                        "  copyright TEXT NOT NULL DEFAULT '',\r\n" +
                        "  copyright_administrator TEXT NOT NULL DEFAULT '',\r\n" +
                        "  ccli TEXT NOT NULL DEFAULT '',\r\n" +
                        "  song_id INTEGER,\r\n" +
                        "  theme TEXT NOT NULL DEFAULT '',\r\n" +
                        "  media_file TEXT NOT NULL DEFAULT ''\r\n" +
                        ");\r\n" +
                        "CREATE TABLE \"resource-text\" (\r\n" +
                        "  id INTEGER PRIMARY KEY,\r\n" +
                        "  presentation_uid TEXT NOT NULL,\r\n" +
                        "  slot INTEGER NOT NULL,\r\n" +
                        "  body TEXT NOT NULL\r\n" +
                        ");\r\n" +
                        "CREATE TABLE resource_audio (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);\r\n" +
                        "CREATE TABLE resource_color (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);\r\n" +
                        "CREATE TABLE resource_dvd (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);\r\n" +
                        "CREATE TABLE resource_image (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);\r\n" +
                        "CREATE TABLE resource_video (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);\r\n" +
                        "CREATE TABLE resource_web (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);";
                    command.ExecuteNonQuery();
                    // These three info rows are what Read returns in Info.
                    InsertInfo(connection, "format_id", "lorlevel-ewsx-1");
                    InsertInfo(connection, "minimum_version", "6.5.1.0");
                    InsertInfo(connection, "application_version", "6.5.1.0");
                    var copied = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    // Items are renumbered from 1 after a stable sort. For example, SortOrder
                    // values 10, 10, 30 become orders 1, 2, 3, and the two tied items keep their
                    // plan order.
                    var order = 1;
                    foreach (var item in (plan?.Items ?? new List<WorshipPlanItem>()).OrderBy(row => row.SortOrder))
                    {
                        AddItem(connection, item, decks, songs, mediaFolder, copied, order, log);
                        order++;
                    }
                }
            }

            // ZipFile.CreateFromDirectory throws when the destination already exists, so an
            // earlier archive for the same service is removed first.
            if (File.Exists(output))
            {
                File.Delete(output);
            }

            // With includeBaseDirectory false, main.db and Media sit at the archive root, where
            // Read looks for them.
            ZipFile.CreateFromDirectory(scratch, output, CompressionLevel.Optimal, false);
            return output;
        }
        finally
        {
            try
            {
                // Runs whether zipping succeeded or threw. A failure to delete is only logged.
                Directory.Delete(scratch, true);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("Could not remove the temporary EasyWorship schedule. " + exception.Message);
            }
        }
    }

    private static void AddItem(
        SqliteConnection connection,
        WorshipPlanItem item,
        WorshipDecks decks,
        IReadOnlyList<EasyWorshipLibrarySong> songs,
        string mediaFolder,
        Dictionary<string, string> copied,
        int order,
        List<string> log)
    {
        // Each item starts as TEXT with its title as the slide words, and the branches below
        // override only what they find.
        var kind = WorshipItemKinds.Normalize(item.Kind);
        var title = (item.Title ?? string.Empty).Trim();
        // A fresh uid links this presentation row to its three slide rows.
        var uid = Guid.NewGuid().ToString("N");
        var itemKind = "TEXT";
        var author = string.Empty;
        var copyright = string.Empty;
        var ccli = (item.CcliNumber ?? string.Empty).Trim();
        long? song = null;
        var media = string.Empty;
        var words = title;

        if (kind == "song")
        {
            // Title and CCLI tie the item to the library song.
            itemKind = "CONTENT_SONG";
            // The log message below treats viaTitle as true when the title matched but the CCLI
            // did not.
            var matched = EasyWorshipLibrary.Match(songs, title, ccli, out var viaTitle);
            if (matched is null)
            {
                log.Add("Song was not in the EasyWorship library: " + title);
            }
            else
            {
                song = matched.Id;
                author = matched.Author;
                copyright = matched.Copyright;
                if (matched.Ccli.Length > 0)
                {
                    ccli = matched.Ccli;
                }

                if (matched.Words.Length > 0)
                {
                    words = matched.Words;
                }

                log.Add("Matched song " + matched.Id.ToString(CultureInfo.InvariantCulture) + " " + matched.Title + (viaTitle ? " (title matched, CCLI did not)" : string.Empty));
            }
        }
        else if (kind == "video")
        {
            // Copy only a real local file into Media. URLs stay as text on the presentation row.
            var source = item.Video is not null && File.Exists(item.Video.Reference) ? item.Video.Reference : string.Empty;
            // A video reference that is not an existing local file keeps the TEXT kind, with the
            // reference as slide words, or the title when there is no video.
            if (source.Length > 0)
            {
                itemKind = "CONTENT_PRESENTATION";
                media = CopyMedia(source, mediaFolder, order, title, copied);
                log.Add("Copied video " + media);
            }
            else
            {
                words = item.Video?.Reference ?? title;
                log.Add("Video stays a link or a note: " + title);
            }
        }
        else if (kind == "announcements" || kind == "prayer" || kind == "speaker")
        {
            // DeckPath maps "speaker" to the Sermon deck through its final return.
            var path = DeckPath(decks, kind);
            // Only .ppt and .pptx files that exist are copied. The item otherwise stays TEXT with
            // no media.
            if (IsPowerPoint(path) && File.Exists(path))
            {
                // Machine-specific preview PDFs must not land under Media. PowerPoint only.
                itemKind = "CONTENT_PRESENTATION";
                media = CopyMedia(path, mediaFolder, order, title, copied);
                log.Add("Copied PowerPoint " + media);
            }
            else if (path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                // Rendered previews are not PowerPoint and stay out of the schedule archive.
                log.Add("Preview PDF was not copied: " + path);
            }
            else
            {
                log.Add("No PowerPoint for " + kind + ".");
            }
        }
        else
        {
            // Other kinds hand file placement to WorshipEasyItemFiles with a two-digit order
            // prefix. Only the first returned name is stored in media_file.
            var files = WorshipEasyItemFiles.Place(item, mediaFolder, order.ToString("00", CultureInfo.InvariantCulture));
            if (files.Count > 0)
            {
                itemKind = "CONTENT_PRESENTATION";
                media = files[0];
                log.Add("Wrote " + string.Join(", ", files));
            }
        }

        using (var command = connection.CreateCommand())
        {
            command.CommandText = "INSERT INTO presentation (uid, sort_order, item_kind, title, author, copyright, ccli, song_id, media_file)\r\n" +
                                  "VALUES ($uid, $order, $kind, $title, $author, $copyright, $ccli, $song, $media);";
            command.Parameters.AddWithValue("$uid", uid);
            command.Parameters.AddWithValue("$order", order);
            command.Parameters.AddWithValue("$kind", itemKind);
            command.Parameters.AddWithValue("$title", title);
            command.Parameters.AddWithValue("$author", author);
            command.Parameters.AddWithValue("$copyright", copyright);
            command.Parameters.AddWithValue("$ccli", ccli);
            // Unmatched songs and items that are not songs store NULL here, which Read turns back
            // into a null SongId.
            command.Parameters.AddWithValue("$song", song is null ? DBNull.Value : song.Value);
            command.Parameters.AddWithValue("$media", media);
            command.ExecuteNonQuery();
            // Every item gets exactly three slides: slot 0 holds the RTF words, slot 1 holds the
            // item kind and slot 2 is empty.
            InsertSlide(connection, uid, 0, ToRtf(words));
            InsertSlide(connection, uid, 1, itemKind);
            InsertSlide(connection, uid, 2, string.Empty);
        }
    }

    private static void InsertInfo(SqliteConnection connection, string name, string value)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "INSERT INTO info (name, value) VALUES ($name, $value);";
        command.Parameters.AddWithValue("$name", name);
        command.Parameters.AddWithValue("$value", value);
        command.ExecuteNonQuery();
    }

    private static void InsertSlide(SqliteConnection connection, string uid, int slot, string body)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "INSERT INTO \"resource-text\" (presentation_uid, slot, body) VALUES ($uid, $slot, $body);";
        command.Parameters.AddWithValue("$uid", uid);
        command.Parameters.AddWithValue("$slot", slot);
        command.Parameters.AddWithValue("$body", body);
        command.ExecuteNonQuery();
    }

    private static string CopyMedia(string source, string mediaFolder, int order, string title, Dictionary<string, string> copied)
    {
        // Announcement and prayer files are often the same path; do not name two copies.
        if (copied.TryGetValue(source, out var existing))
        {
            return existing;
        }

        // For example, order 3 with a source ending .pptx gives "03-" plus SafeFile of the title
        // plus ".pptx". Two items whose title and order collide would overwrite, since overwrite
        // is true.
        var name = order.ToString("00", CultureInfo.InvariantCulture) + "-" + ProPresenterProFile.SafeFile(title) + Path.GetExtension(source);
        File.Copy(source, Path.Combine(mediaFolder, name), true);
        copied[source] = name;
        return name;
    }

    private static string ToRtf(string text)
    {
        // One slide body per item. No lyric text parsing. Line breaks become par breaks.
        var value = text ?? string.Empty;
        // Text that already starts with an RTF header, after leading whitespace, is stored
        // unchanged.
        if (value.TrimStart().StartsWith("{\\rtf", StringComparison.OrdinalIgnoreCase))
        {
            return value;
        }

        // Backslashes are escaped first so that the backslashes added for braces and \par are not
        // doubled. CRLF is replaced before LF so that it yields a single \par. For example, "a{b}"
        // followed by a newline and "c" becomes {\rtf1\ansi a\{b\}\par c}.
        var escaped = value
            .Replace("\\", "\\\\", StringComparison.Ordinal)
            .Replace("{", "\\{", StringComparison.Ordinal)
            .Replace("}", "\\}", StringComparison.Ordinal)
            .Replace("\r\n", "\\par ", StringComparison.Ordinal)
            .Replace("\n", "\\par ", StringComparison.Ordinal);
        return "{\\rtf1\\ansi " + escaped + "}";
    }

    private static bool IsPowerPoint(string path)
    {
        // Only the extension is checked. Whether the file exists is checked by the caller.
        var extension = Path.GetExtension(path ?? string.Empty);
        // Never emit .pdf in the schedule.
        return extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase) ||
               extension.Equals(".ppt", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Any kind other than announcements or prayer gets the Sermon path. A null decks object, or a
    /// missing path, gives an empty string.
    /// </summary>
    private static string DeckPath(WorshipDecks decks, string kind)
    {
        if (decks is null)
        {
            return string.Empty;
        }

        if (kind == "announcements")
        {
            return decks.Announcements ?? string.Empty;
        }

        if (kind == "prayer")
        {
            return decks.Prayer ?? string.Empty;
        }

        return decks.Sermon ?? string.Empty;
    }

    /// <summary>
    /// Only kinds present in the plan get an entry, and an entry's value may be null when that deck
    /// is unset.
    /// </summary>
    private static Dictionary<string, string> DeckPaths(WorshipPlan plan, WorshipDecks decks)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (plan?.Items is null || decks is null)
        {
            return result;
        }

        foreach (var item in plan.Items)
        {
            var kind = WorshipItemKinds.Normalize(item.Kind);
            if (kind == "announcements")
            {
                result[kind] = decks.Announcements;
            }
            else if (kind == "prayer")
            {
                result[kind] = decks.Prayer;
            }
            else if (kind == "speaker")
            {
                result[kind] = decks.Sermon;
            }
        }

        return result;
    }

    /// <summary>
    /// A blank output root falls back to worship-output under the application data directory.
    /// </summary>
    private static string OutputRoot(string outputRoot)
    {
        var folder = (outputRoot ?? string.Empty).Trim();
        if (folder.Length > 0)
        {
            return folder;
        }

        return Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-output");
    }
}
