/*
 * Keeps sermon note bodies in one JSON file per active church, one row per Worship Sunday keyed by
 * its yyyy-MM-dd date. Each public method takes the lock and calls Read, so every lookup sees the
 * file as it is now, and Save rewrites the whole file after changing one row. Read sets
 * _readFailed, which Save checks right after reading so that a file that exists but cannot be read
 * is never replaced. A successful Save then notifies WorshipSermonArrival with the stored body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// Sermon notes keyed by Worship Sunday, in the data folder.
    /// </summary>
    public sealed class SermonNotesStore
    {
        private readonly string _path;
        /// <summary>
        /// Guards the read-modify-write in Save and the shared _readFailed flag, which Read resets
        /// on every call.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Set by Read when the file exists but could not be read, so Save does not overwrite it.
        /// </summary>
        private bool _readFailed;

        public SermonNotesStore(string path)
        {
            _path = path ?? string.Empty;
        }

        [SupportedOSPlatform("windows")]
        public static SermonNotesStore ForActiveChurch()
        {
            string dir = Path.Combine(LocalDatabaseSettings.DataDirectory, "sermons");
            // The active tenant id, formatted with the invariant culture, names the file, so each
            // church's notes are kept apart.
            string file = ChurchTenantService.Instance.ActiveTenantId.ToString(CultureInfo.InvariantCulture) + ".json";
            return new SermonNotesStore(Path.Combine(dir, file));
        }

        public bool Save(DateTime serviceDate, string body)
        {
            lock (_gate)
            {
                FileModel data = Read();
                // This check must follow Read, because Read clears the flag first; without it an
                // I/O or access failure would leave an empty model, and the write would drop every
                // other row.
                if (_readFailed) return false;
                string key = Key(serviceDate);
                // Only the first row with this key is updated; a new row is added only when none
                // exists.
                SermonRow row = data.Sermons.FirstOrDefault(item => item.ServiceDate == key);
                if (row == null)
                {
                    row = new SermonRow { ServiceDate = key };
                    data.Sermons.Add(row);
                }
                // A null body is stored as empty, and TryGet and the newest lookups skip blank
                // bodies, so saving empty text hides that Sunday.
                row.Body = body ?? string.Empty;
                row.SavedUtc = DateTime.UtcNow;
                bool saved = PrineZoDataFolder.TryWriteExact(_path, JsonSerializer.Serialize(data, JsonOptions()));
                // Subscribers hear about the save only after the write succeeded, and they get the
                // stored body, not a null.
                if (saved)
                    WorshipSermonArrival.NotifySaved(serviceDate, row.Body);
                return saved;
            }
        }

        public bool TryGet(DateTime serviceDate, out string body)
        {
            lock (_gate)
            {
                string key = Key(serviceDate);
                // A row whose body is blank counts as missing, so false is returned and body is
                // empty.
                SermonRow row = Read().Sermons.FirstOrDefault(item =>
                    item.ServiceDate == key && !string.IsNullOrWhiteSpace(item.Body));
                body = row?.Body ?? string.Empty;
                return row != null;
            }
        }

        public bool TryNewest(out DateTime serviceDate, out string body)
        {
            return TryNewestDetail(out serviceDate, out body, out _);
        }

        /// <summary>Latest saved notes by Worship Sunday, with when they were saved.</summary>
        public bool TryNewestDetail(out DateTime serviceDate, out string body, out DateTime savedUtc)
        {
            lock (_gate)
            {
                SermonRow chosen = null;
                DateTime chosenDate = DateTime.MinValue;
                foreach (SermonRow row in Read().Sermons)
                {
                    if (string.IsNullOrWhiteSpace(row.Body)) continue;
                    if (!DateTime.TryParseExact(row.ServiceDate, "yyyy-MM-dd",
                            CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)) continue;
                    // A later date wins; for rows with the same date, the later SavedUtc wins.
                    if (chosen == null || date.Date > chosenDate || (date.Date == chosenDate && row.SavedUtc > chosen.SavedUtc))
                    {
                        chosen = row;
                        chosenDate = date.Date;
                    }
                }
                if (chosen == null)
                {
                    serviceDate = DateTime.MinValue;
                    body = string.Empty;
                    savedUtc = default;
                    return false;
                }
                serviceDate = chosenDate;
                body = chosen.Body;
                savedUtc = chosen.SavedUtc;
                return true;
            }
        }

        /// <summary>
        /// Earliest saved sermon from today through the upcoming Sunday; if none,
        /// fall back to the newest sermon saved for a date before today.
        /// </summary>
        public bool TryNextOrNewest(DateTime today, out DateTime serviceDate, out string body)
        {
            lock (_gate)
            {
                // Only dates from today through this Sunday, both inclusive, count as upcoming;
                // later dates fall through both branches and are ignored.
                DateTime upcomingSunday = SermonVerseList.NextSunday(today);
                SermonRow upcomingRow = null;
                DateTime upcomingDate = DateTime.MaxValue;
                SermonRow previousRow = null;
                DateTime previousDate = DateTime.MinValue;

                foreach (SermonRow row in Read().Sermons)
                {
                    if (string.IsNullOrWhiteSpace(row.Body)) continue;
                    if (!DateTime.TryParseExact(row.ServiceDate, "yyyy-MM-dd",
                            CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)) continue;
                    if (date.Date >= today.Date && date.Date <= upcomingSunday)
                    {
                        // Among upcoming rows the earliest date wins, so a sermon saved for today
                        // is chosen over one for the coming Sunday.
                        if (upcomingRow == null || date.Date < upcomingDate
                            || (date.Date == upcomingDate && row.SavedUtc > upcomingRow.SavedUtc))
                        {
                            upcomingRow = row;
                            upcomingDate = date.Date;
                        }
                        continue;
                    }
                    if (date.Date < today.Date)
                    {
                        if (previousRow == null || date.Date > previousDate
                            || (date.Date == previousDate && row.SavedUtc > previousRow.SavedUtc))
                        {
                            previousRow = row;
                            previousDate = date.Date;
                        }
                    }
                }

                SermonRow chosen = upcomingRow ?? previousRow;
                if (chosen == null)
                {
                    serviceDate = DateTime.MinValue;
                    body = string.Empty;
                    return false;
                }
                // The date comes from the winning bucket's stored date, so it has no time of day.
                serviceDate = upcomingRow != null ? upcomingDate : previousDate;
                body = chosen.Body;
                return true;
            }
        }

        private FileModel Read()
        {
            // Cleared first so the flag describes only this read.
            _readFailed = false;
            try
            {
                string path = PrineZoDataFolder.ResolveReadPath(_path);
                // A missing file is not a failure: Read returns an empty model and the first Save
                // creates the file.
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return new FileModel();
                return JsonSerializer.Deserialize<FileModel>(File.ReadAllText(path), JsonOptions()) ?? new FileModel();
            }
            catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
            {
                // A malformed JSON file leaves the flag false and reads as empty, so the next Save
                // replaces it with only the rows built from then on.
                _readFailed = ex is not JsonException;
                return new FileModel();
            }
        }

        /// <summary>
        /// The time of day is dropped: 5 July 2026 at 10:30 becomes "2026-07-05", so any time on
        /// that day finds the same row.
        /// </summary>
        private static string Key(DateTime serviceDate)
            => serviceDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private static JsonSerializerOptions JsonOptions() => new() { WriteIndented = true };

        private sealed class FileModel
        {
            public List<SermonRow> Sermons { get; set; } = new();
        }

        private sealed class SermonRow
        {
            public string ServiceDate { get; set; } = string.Empty;
            /// <summary>
            /// Breaks ties between rows with the same service date in the newest and upcoming
            /// lookups.
            /// </summary>
            public DateTime SavedUtc { get; set; }
            public string Body { get; set; } = string.Empty;
        }
    }
}
