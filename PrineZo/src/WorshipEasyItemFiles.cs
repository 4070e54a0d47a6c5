/*
 * Builds the map of deck files handed to EasyWorship and copies plan rows' own files into a target
 * folder. Map starts from the three role decks and adds one "generated:<id>" entry per definition.
 * Each entry either reuses a role's file or scans the definition's output folder for the newest
 * .pptx. Place gathers up to three candidate paths per row, skips duplicates and missing files,
 * and copies the rest under prefix-title names. Copy failures are logged and skipped, so the
 * returned list holds only names that were written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PrineZo
{
    public static class WorshipEasyItemFiles
    {
        /// <summary>
        /// Returns deck file paths keyed by deck role, plus one "generated:" entry per definition.
        /// The sermon, prayer and calendar sources reuse the matching role's file; any other
        /// definition uses the newest deck in its output folder.
        /// </summary>
        public static Dictionary<string, string> Map(WorshipDecks decks, IReadOnlyList<GeneratedDeckDefinition> definitions)
        {
            // Keys compare case-insensitively, and a null decks object leaves all three role
            // entries as empty strings rather than missing.
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["announcements"] = decks?.Announcements ?? string.Empty,
                ["prayer"] = decks?.Prayer ?? string.Empty,
                ["speaker"] = decks?.Sermon ?? string.Empty
            };
            if (definitions == null)
            {
                return map;
            }

            foreach (GeneratedDeckDefinition deck in definitions)
            {
                // The source is trimmed and compared case-insensitively, so " Prayer " reuses the
                // prayer deck's path. Only the three role keys are read here, never an earlier
                // generated entry.
                string source = (deck.Source ?? string.Empty).Trim();
                string file = source.Equals("check-email", StringComparison.OrdinalIgnoreCase)
                    ? map["speaker"]
                    : source.Equals("prayer", StringComparison.OrdinalIgnoreCase)
                        ? map["prayer"]
                        : source.Equals("calendar", StringComparison.OrdinalIgnoreCase)
                            ? map["announcements"]
                            : NewestDeck(deck.OutputFolder);
                // The id is formatted with the invariant culture, so DeckId 7 becomes
                // "generated:7". Two definitions sharing an id leave the later one's file in the
                // map.
                map["generated:" + deck.DeckId.ToString(CultureInfo.InvariantCulture)] = file;
            }
            return map;
        }

        /// <summary>
        /// Returns an empty string for a blank or missing folder, or when it holds no .pptx files.
        /// </summary>
        private static string NewestDeck(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return string.Empty;
            }

            string newest = string.Empty;
            DateTime when = DateTime.MinValue;
            foreach (string path in Directory.GetFiles(folder, "*.pptx"))
            {
                DateTime changed = File.GetLastWriteTimeUtc(path);
                // Using >= means that, on equal UTC write times, the file enumerated later wins.
                // Comparing UTC keeps clock changes from reordering files.
                if (changed >= when)
                {
                    when = changed;
                    newest = path;
                }
            }
            return newest;
        }

        /// <summary>
        /// Copies a line's own files into the folder, named with the order prefix and the line's
        /// title ("04-Welcome.jpg"): the file its fields name, its video, or a note that is a path.
        /// Returns the names written; empty when the line has no file on this PC.
        /// </summary>
        public static IReadOnlyList<string> Place(WorshipPlanItem item, string folder, string prefix)
        {
            List<string> placed = new List<string>();
            // A null item or a missing folder yields an empty list without touching the disk.
            if (item == null || string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return placed;
            }

            // Order matters: the field's file comes first, then the video reference, then a
            // path-like note. The first file copied gets the plain name and later ones get
            // numbers.
            List<string> sources = new List<string>();
            string file = FieldFile(item.ItemJson);
            if (file.Length > 0) sources.Add(file);
            string video = (item.Video?.Reference ?? string.Empty).Trim();
            if (video.Length > 0) sources.Add(video);
            if (LooksLikePath(item.Note)) sources.Add(item.Note.Trim());

            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string source in sources)
            {
                // A repeated path (compared case-insensitively) or a file absent on this PC is
                // skipped without consuming a number.
                if (!seen.Add(source) || !File.Exists(source))
                {
                    continue;
                }
                // The number comes from successful copies. With prefix "04" and title "Welcome",
                // the first copy is "04-Welcome.jpg" and the second "04-Welcome 2.mp4".
                string suffix = placed.Count == 0 ? string.Empty : " " + (placed.Count + 1).ToString(CultureInfo.InvariantCulture);
                string name = prefix + "-" + Safe(item.Title) + suffix + Path.GetExtension(source);
                try
                {
                    // Overwriting lets a repeated run replace its earlier copies instead of
                    // failing.
                    File.Copy(source, Path.Combine(folder, name), true);
                    placed.Add(name);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Only I/O and access errors are caught. The loop moves on, so one blocked
                    // file does not stop the others.
                    SimpleFileLogger.LogWarning("A plan file was not copied to the EasyWorship folder. " + ex.Message);
                }
            }
            return placed;
        }

        /// <summary>
        /// Reads the "file" key from a flat string-to-string JSON object. Malformed JSON, or any
        /// non-string value, raises JsonException and gives an empty string.
        /// </summary>
        private static string FieldFile(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return string.Empty;
            }
            try
            {
                Dictionary<string, string> values = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(json);
                return values != null && values.TryGetValue("file", out string value) ? (value ?? string.Empty).Trim() : string.Empty;
            }
            catch (System.Text.Json.JsonException)
            {
                return string.Empty;
            }
        }

        private static bool LooksLikePath(string note)
        {
            string text = (note ?? string.Empty).Trim();
            // The text must be longer than two characters and contain a slash, backslash or colon.
            // "C:\a.mp4" qualifies and "Hi" does not; Place still requires the file to exist.
            return text.Length > 2 && (text.Contains('\\', StringComparison.Ordinal)
                || text.Contains('/', StringComparison.Ordinal) || text.Contains(':', StringComparison.Ordinal));
        }

        private static string Safe(string title)
        {
            // A blank title becomes "item" before it is made file-safe.
            return ProPresenterProFile.SafeFile(string.IsNullOrWhiteSpace(title) ? "item" : title);
        }
    }
}
