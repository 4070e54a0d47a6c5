/*
 * Stores each church's backup places, schedule and retention as JSON and keeps the values in
 * range. ResticBackupSettingsStore reads and writes one file per church. Parse and ToJson both
 * pass through Normalize, which trims text, fixes ranges and derives ExternalKind. ResticFailures
 * is the single logging path for copy failures and makes sure every line carries the prefix.
 */
using System;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// A settings bag for serialisation; the initial values apply to any property missing from the
    /// JSON.
    /// </summary>
    public sealed class ResticBackupSettings
    {
        public bool UseB2 { get; set; }

        public bool UseUsb { get; set; }

        public bool UseLocal { get; set; }

        public bool UseLan { get; set; }

        public bool UseExternal { get; set; }

        /// <summary>
        /// Recomputed by Normalize from the other settings, so a stored value is replaced.
        /// </summary>
        public string ExternalKind { get; set; } = string.Empty;

        /// <summary>Which S3-style service holds the copies.</summary>
        public string S3Provider { get; set; } = "backblaze";

        public string B2Bucket { get; set; } = string.Empty;

        public string B2KeyId { get; set; } = string.Empty;

        public string B2Endpoint { get; set; } = string.Empty;

        public string UsbPath { get; set; } = string.Empty;

        public string LocalPath { get; set; } = string.Empty;

        public string LanPath { get; set; } = string.Empty;

        public string SftpHost { get; set; } = string.Empty;

        /// <summary>
        /// Normalize resets any port outside 1 to 65535 to 22.
        /// </summary>
        public int SftpPort { get; set; } = 22;

        public string SftpUser { get; set; } = string.Empty;

        public string SftpFolder { get; set; } = string.Empty;

        public string NetworkUser { get; set; } = string.Empty;

        /// <summary>
        /// Passed through ChurchBackupPlan.NormalizeScope on every parse and every save.
        /// </summary>
        public string Scope { get; set; } = "all";

        /// <summary>Daily, Weekly, or Monthly. An unrecognized value falls back to Daily.</summary>
        public string Frequency { get; set; } = "daily";

        /// <summary>
        /// Clamped to 0–23 by Normalize, so for example 25 becomes 23; Minute is clamped to 0–59.
        /// </summary>
        public int Hour { get; set; } = 2;

        public int Minute { get; set; }

        /// <summary>
        /// When true, PruneAsync chooses exact snapshot ids to forget; when false, restic's own
        /// count-based policy applies.
        /// </summary>
        public bool KeepTagged { get; set; } = true;

        public string LastRunUtc { get; set; } = string.Empty;

        public string LastTag { get; set; } = string.Empty;

        public string LastResult { get; set; } = string.Empty;

        /// <summary>How many daily, weekly, and monthly copies are kept.</summary>
        public int DailyKeep { get; set; } = 7;

        public int WeeklyKeep { get; set; } = 4;

        public int MonthlyKeep { get; set; } = 12;
    }

    public static class ResticBackupSettingsStore
    {
        /// <summary>
        /// Case-insensitive reads accept property names in any casing; writes use camelCase and are
        /// indented.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
        };

        /// <summary>
        /// Invariant culture keeps the number free of locale formatting; church 12 gives
        /// "restic-backup-12.json".
        /// </summary>
        public static string FileName(int churchId) => "restic-backup-" + churchId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".json";

        public static ResticBackupSettings Read(int churchId)
        {
            try
            {
                // NewestExisting chooses the path to read. When no file is there, defaults are
                // returned.
                var path = PrineZoDataFolder.NewestExisting(FileName(churchId));
                return File.Exists(path) ? Parse(File.ReadAllText(path)) : new ResticBackupSettings();
            }
            catch (Exception exception)
            {
                // A corrupt or unreadable file is logged and replaced with defaults instead of
                // failing the caller.
                ResticFailures.Log("the saved places could not be read.", exception);
                return new ResticBackupSettings();
            }
        }

        public static ResticBackupSettings Parse(string json)
        {
            // Blank text returns defaults directly, without calling Normalize.
            if (string.IsNullOrWhiteSpace(json)) return new ResticBackupSettings();
            var settings = JsonSerializer.Deserialize<ResticBackupSettings>(json, JsonOptions);
            // A JSON null literal deserialises to null and falls back to defaults.
            return Normalize(settings ?? new ResticBackupSettings());
        }

        public static string ToJson(ResticBackupSettings settings) =>
            JsonSerializer.Serialize(Normalize(settings ?? new ResticBackupSettings()), JsonOptions);

        public static bool TrySave(int churchId, ResticBackupSettings settings)
        {
            try
            {
                // Returns whatever TryWriteText reports. Exceptions are logged and count as false.
                return PrineZoDataFolder.TryWriteText(FileName(churchId), ToJson(settings));
            }
            catch (Exception exception)
            {
                ResticFailures.Log("the places could not be saved.", exception);
                return false;
            }
        }

        /// <summary>
        /// Mutates and returns the same instance. Null strings become empty and are trimmed, and
        /// ExternalKind is derived after the paths and scope are cleaned.
        /// </summary>
        public static ResticBackupSettings Normalize(ResticBackupSettings settings)
        {
            settings.B2Bucket = (settings.B2Bucket ?? string.Empty).Trim();
            settings.B2KeyId = (settings.B2KeyId ?? string.Empty).Trim();
            settings.B2Endpoint = (settings.B2Endpoint ?? string.Empty).Trim();
            settings.UsbPath = (settings.UsbPath ?? string.Empty).Trim();
            settings.LocalPath = (settings.LocalPath ?? string.Empty).Trim();
            settings.LanPath = (settings.LanPath ?? string.Empty).Trim();
            settings.Scope = ChurchBackupPlan.NormalizeScope(settings.Scope);
            settings.S3Provider = S3Providers.Normalize(settings.S3Provider);
            settings.SftpHost = (settings.SftpHost ?? string.Empty).Trim();
            settings.SftpUser = (settings.SftpUser ?? string.Empty).Trim();
            settings.SftpFolder = (settings.SftpFolder ?? string.Empty).Trim();
            settings.NetworkUser = (settings.NetworkUser ?? string.Empty).Trim();
            settings.LastRunUtc = (settings.LastRunUtc ?? string.Empty).Trim();
            settings.LastTag = (settings.LastTag ?? string.Empty).Trim();
            settings.LastResult = (settings.LastResult ?? string.Empty).Trim();
            settings.Frequency = NormalizeFrequency(settings.Frequency);
            settings.ExternalKind = ChurchBackupPlan.ExternalKind(settings);
            settings.Hour = Math.Clamp(settings.Hour, 0, 23);
            settings.Minute = Math.Clamp(settings.Minute, 0, 59);
            if (settings.SftpPort < 1 || settings.SftpPort > 65535) settings.SftpPort = 22;
            // Turning on B2 or LAN also turns UseExternal on, but nothing here ever turns it off.
            if (settings.UseB2 || settings.UseLan) settings.UseExternal = true;
            // Each keep count goes through BackupRetention.ClampCount independently.
            settings.DailyKeep = BackupRetention.ClampCount(settings.DailyKeep);
            settings.WeeklyKeep = BackupRetention.ClampCount(settings.WeeklyKeep);
            settings.MonthlyKeep = BackupRetention.ClampCount(settings.MonthlyKeep);
            return settings;
        }

        private static string NormalizeFrequency(string? frequency)
        {
            var value = (frequency ?? string.Empty).Trim().ToLowerInvariant();
            // Ignores case and surrounding spaces, so " Weekly " becomes "weekly"; anything else
            // becomes "daily".
            return value is "weekly" or "monthly" ? value : "daily";
        }
    }

    /// <summary>
    /// The single place the app writes to the copy's own log, so the sentence
    /// that marks a failure as an expected one cannot drift between the places
    /// that report it.
    /// </summary>
    public static class ResticFailures
    {
        /// <summary>The prefix every logged copy failure carries.</summary>
        public const string LogPrefix = "Database copy:";

        /// <summary>True when a log line is one of the app's expected failures.</summary>
        public static bool IsExpected(string? message) =>
            message is not null && message.Contains(LogPrefix, StringComparison.Ordinal);

        /// <summary>
        /// Adds the prefix only when it is missing, so it is never doubled. For example, "the copy
        /// did not finish." becomes "Database copy: the copy did not finish."
        /// </summary>
        public static void Log(string sentence, Exception? exception = null)
        {
            // A null sentence becomes empty, so the logged line is just the prefix.
            var message = sentence ?? string.Empty;
            if (!message.Contains(LogPrefix, StringComparison.Ordinal)) message = "Database copy: " + message;
            SimpleFileLogger.WriteWarning(message, exception);
        }
    }
}
