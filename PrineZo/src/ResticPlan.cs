/*
 * Builds the list of restic repositories for one church from the backup settings, builds the
 * argument list for each restic command, and reads restic's JSON snapshot list back into rows.
 * Every repository ends in a church-<id> folder, so churches that share a drive or bucket get
 * separate repositories. The argument builders return plain, unquoted lists; quoting is left to
 * whoever turns them into a command line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The places a church's copies go and the restic command lines for each step.
    /// </summary>
    public static class ResticPlan
    {
        /// <summary>Every place the settings turn on that is filled in, in the order they are copied to.</summary>
        public static IReadOnlyList<ResticDestination> Destinations(ResticBackupSettings settings, int churchId)
        {
            // A null settings object gives an empty list.
            var places = new List<ResticDestination>();
            if (settings is null) return places;
            // Invariant culture keeps the digits plain; a churchId of 12 gives church-12.
            var folder = "church-" + churchId.ToString(CultureInfo.InvariantCulture);
            // Each place needs both its switch and a non-empty path. For example, a LocalPath of
            // D:\Backups gives D:\Backups\church-12.
            if (settings.UseLocal && settings.LocalPath.Length > 0)
                places.Add(new ResticDestination { Id = "local", Caption = "This computer", Repository = Path.Combine(settings.LocalPath, folder) });
            if (settings.UseUsb && settings.UsbPath.Length > 0)
                places.Add(new ResticDestination { Id = "usb", Caption = "USB drive", Repository = Path.Combine(settings.UsbPath, folder) });
            // With no off-site switch on, only the local and USB places are returned.
            if (!settings.UseExternal && !settings.UseB2 && !settings.UseLan) return places;

            // ExternalKind picks a single off-site kind, so at most one network folder, SFTP
            // server or bucket is added, and it comes after the local places.
            var kind = ChurchBackupPlan.ExternalKind(settings);
            if (kind == ChurchBackupPlan.Network && settings.LanPath.Length > 0)
            {
                places.Add(new ResticDestination { Id = "lan", Caption = "Network folder", Repository = Path.Combine(settings.LanPath, folder) });
            }
            else if (kind == ChurchBackupPlan.Sftp && settings.SftpHost.Length > 0 && settings.SftpUser.Length > 0)
            {
                var path = settings.SftpFolder.Trim('/');
                places.Add(new ResticDestination
                {
                    Id = "sftp",
                    Caption = "SFTP server",
                    IsSftp = true,
                    Repository = "sftp://" + settings.SftpUser + "@" + settings.SftpHost + ":" + settings.SftpPort.ToString(CultureInfo.InvariantCulture)
                        + "/" + (path.Length == 0 ? folder : path + "/" + folder),
                });
            }
            else if (kind == ChurchBackupPlan.Bucket && settings.B2Bucket.Length > 0)
            {
                // An explicit endpoint wins over the address of the chosen S3 provider.
                var address = settings.B2Endpoint.Length > 0 ? settings.B2Endpoint : S3Providers.AddressFor(settings.S3Provider);
                if (address.Length > 0 && !address.Contains("://")) address = "https://" + address;
                // With an address, the bucket is reached as s3:<address>/<bucket>/church-12, with
                // trailing slashes dropped from the address. With no address, it takes the
                // b2:<bucket>:church-12 form, and UseS3 records which form was used.
                places.Add(new ResticDestination
                {
                    Id = "bucket",
                    Caption = "Bucket " + settings.B2Bucket,
                    IsB2 = true,
                    UseS3 = address.Length > 0,
                    Repository = address.Length > 0
                        ? "s3:" + address.TrimEnd('/') + "/" + settings.B2Bucket + "/" + folder
                        : "b2:" + settings.B2Bucket + ":" + folder,
                });
            }
            return places;
        }

        /// <summary>A tag restic can keep as one tag: trimmed, not blank, with no comma or control character.</summary>
        public static bool TryNormalizeTag(string tag, out string normalized)
        {
            // Null becomes empty. For example, " sunday " normalizes to sunday and passes, while
            // "a,b" fails because the comma would make it more than one tag.
            normalized = (tag ?? string.Empty).Trim();
            if (normalized.Length == 0 || normalized.IndexOf(',') >= 0) return false;
            foreach (var c in normalized)
            {
                // Any control character, such as a tab or newline, rejects the tag.
                if (char.IsControl(c)) return false;
            }
            return true;
        }

        /// <summary>
        /// --json makes restic print the list that ParseSnapshots reads.
        /// </summary>
        public static IReadOnlyList<string> SnapshotArguments(string repository) =>
            new[] { "-r", repository, "snapshots", "--json" };

        public static IReadOnlyList<string> InitArguments(string repository) =>
            new[] { "-r", repository, "init" };

        public static IReadOnlyList<string> BackupArguments(string repository, string source, string tag, string partTag)
        {
            // The main tag is always added. A part tag, when given, is trimmed and added as a
            // second tag, so ParseSnapshots can filter on it later.
            var arguments = new List<string> { "-r", repository, "backup", source, "--tag", tag };
            if (!string.IsNullOrWhiteSpace(partTag))
            {
                arguments.Add("--tag");
                arguments.Add(partTag.Trim());
            }
            return arguments;
        }

        /// <summary>
        /// The counts are written with invariant culture. Daily 7, weekly 4 and monthly 12 give
        /// --keep-daily 7 --keep-weekly 4 --keep-monthly 12, followed by --prune.
        /// </summary>
        public static IReadOnlyList<string> ForgetArguments(string repository, int daily, int weekly, int monthly) =>
            new[]
            {
                "-r", repository, "forget",
                "--keep-daily", daily.ToString(CultureInfo.InvariantCulture),
                "--keep-weekly", weekly.ToString(CultureInfo.InvariantCulture),
                "--keep-monthly", monthly.ToString(CultureInfo.InvariantCulture),
                "--prune",
            };

        public static IReadOnlyList<string> ForgetIdsArguments(string repository, IEnumerable<string> snapshotIds)
        {
            var arguments = new List<string> { "-r", repository, "forget", "--prune" };
            // A null id list adds nothing; blank ids are skipped and the others are trimmed.
            foreach (var id in snapshotIds ?? Array.Empty<string>())
            {
                if (!string.IsNullOrWhiteSpace(id)) arguments.Add(id.Trim());
            }
            return arguments;
        }

        public static IReadOnlyList<string> RestoreArguments(string repository, string snapshotId, string target) =>
            new[] { "-r", repository, "restore", snapshotId, "--target", target };

        /// <summary>True when restic says there is no repository at the place yet.</summary>
        public static bool NeedsInit(string standardError)
        {
            // Null error text counts as no match.
            var text = standardError ?? string.Empty;
            // Matches a case-insensitive substring of any of three restic error phrases.
            return text.IndexOf("Is there a repository at the following location", StringComparison.OrdinalIgnoreCase) >= 0
                || text.IndexOf("repository does not exist", StringComparison.OrdinalIgnoreCase) >= 0
                || text.IndexOf("unable to open config file", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Reads <c>restic snapshots --json</c>, newest first. A part tag keeps only the copies
        /// carrying it; null keeps them all. Output that is not a JSON list gives no rows.
        /// </summary>
        public static IReadOnlyList<ResticSnapshotRow> ParseSnapshots(string json, string partTag)
        {
            var rows = new List<ResticSnapshotRow>();
            // Blank output gives no rows without trying to parse it.
            if (string.IsNullOrWhiteSpace(json)) return rows;
            try
            {
                using var document = JsonDocument.Parse(json);
                if (document.RootElement.ValueKind != JsonValueKind.Array) return rows;
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    // Entries that are not objects, or that have no id, are skipped.
                    if (item.ValueKind != JsonValueKind.Object) continue;
                    var id = Text(item, "id");
                    if (id.Length == 0) continue;
                    var tags = Texts(item, "tags");
                    // The tag must match exactly and case-sensitively; an empty part tag keeps
                    // every row.
                    if (!string.IsNullOrEmpty(partTag) && !tags.Contains(partTag)) continue;
                    DateTime time;
                    // A missing or unparsable time leaves DateTime.MinValue, which sorts to the
                    // end of the newest-first list; parsed times are converted to UTC.
                    DateTime.TryParse(Text(item, "time"), CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
                    var shortId = Text(item, "short_id");
                    // Without a short_id, the first eight characters of the id stand in, and an id
                    // shorter than eight is used whole.
                    rows.Add(new ResticSnapshotRow
                    {
                        Id = id,
                        ShortId = shortId.Length > 0 ? shortId : id.Substring(0, Math.Min(8, id.Length)),
                        Time = DateTime.SpecifyKind(time, DateTimeKind.Utc),
                        Paths = Texts(item, "paths"),
                        Tags = tags,
                    });
                }
            }
            catch (JsonException)
            {
                // Malformed JSON discards any rows already collected.
                return new List<ResticSnapshotRow>();
            }
            // Sorts descending by time, so the newest copy comes first.
            rows.Sort((a, b) => b.Time.CompareTo(a.Time));
            return rows;
        }

        /// <summary>
        /// A property that is missing or is not a string reads as empty.
        /// </summary>
        private static string Text(JsonElement item, string name) =>
            item.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() ?? string.Empty : string.Empty;

        /// <summary>
        /// Non-string array entries are skipped; a missing or non-array property gives an empty
        /// list.
        /// </summary>
        private static List<string> Texts(JsonElement item, string name)
        {
            var list = new List<string>();
            if (!item.TryGetProperty(name, out var value) || value.ValueKind != JsonValueKind.Array) return list;
            foreach (var one in value.EnumerateArray())
            {
                if (one.ValueKind == JsonValueKind.String) list.Add(one.GetString() ?? string.Empty);
            }
            return list;
        }
    }
}
