/*
 * Persists recap settings and the list of service recap records as indented JSON files in one
 * folder, either FolderOverride or a folder under ApplicationData. One lock guards every read and
 * write, and SaveRecord reads, updates and rewrites the whole list while holding it, so saves
 * within this process cannot drop each other's records. The public loads fall back to defaults or
 * an empty list on I/O, access or JSON errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>Owns the local recap settings and record index.</summary>
    public static class ServiceRecapStore
    {
        /// <summary>
        /// When non-blank, replaces the default folder for both files.
        /// </summary>
        public static string FolderOverride { get; set; }
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { WriteIndented = true };
        private static readonly object Gate = new object();

        public static ServiceRecapSettings LoadSettings()
        {
            lock (Gate)
            {
                try
                {
                    string path = Path.Combine(Folder(), "settings.json");
                    if (!File.Exists(path)) return ServiceRecapSettings.CreateDefault();
                    var value = JsonSerializer.Deserialize<ServiceRecapSettings>(File.ReadAllText(path), Json);
                    if (value == null) return ServiceRecapSettings.CreateDefault();
                    // The language passes through ServiceRecapLanguage.Normalize, and a missing
                    // backup key becomes empty, so callers never receive it as null.
                    value.RecapLanguage = ServiceRecapLanguage.Normalize(value.RecapLanguage);
                    value.BackupApiKey = value.BackupApiKey ?? string.Empty;
                    return value;
                }
                catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
                {
                    return ServiceRecapSettings.CreateDefault();
                }
            }
        }

        /// <summary>
        /// Unlike the loads, this method lets I/O errors propagate; a null argument writes the
        /// default settings.
        /// </summary>
        public static void SaveSettings(ServiceRecapSettings settings)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Folder());
                File.WriteAllText(Path.Combine(Folder(), "settings.json"),
                    JsonSerializer.Serialize(settings ?? ServiceRecapSettings.CreateDefault(), Json));
            }
        }

        public static List<ServiceRecapRecord> LoadRecords()
        {
            lock (Gate)
            {
                try
                {
                    string path = Path.Combine(Folder(), "services.json");
                    if (!File.Exists(path)) return new List<ServiceRecapRecord>();
                    return JsonSerializer.Deserialize<List<ServiceRecapRecord>>(File.ReadAllText(path), Json) ?? new List<ServiceRecapRecord>();
                }
                catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
                {
                    return new List<ServiceRecapRecord>();
                }
            }
        }

        /// <summary>
        /// Records without a ServiceId are ignored. A record whose ServiceId matches exactly
        /// (ordinal, case-sensitive) replaces the old entry in place, and a new one is inserted at
        /// the front, so new ids sit first.
        /// </summary>
        public static void SaveRecord(ServiceRecapRecord record)
        {
            if (record == null || string.IsNullOrWhiteSpace(record.ServiceId)) return;
            lock (Gate)
            {
                // Uses the unlocked reader because Gate is already held. A read error propagates
                // here instead of yielding an empty list, so a damaged file is not overwritten
                // with only this record.
                List<ServiceRecapRecord> existing = LoadUnlocked();
                int index = existing.FindIndex(item => string.Equals(item.ServiceId, record.ServiceId, StringComparison.Ordinal));
                if (index >= 0) existing[index] = record; else existing.Insert(0, record);
                Directory.CreateDirectory(Folder());
                File.WriteAllText(Path.Combine(Folder(), "services.json"), JsonSerializer.Serialize(existing, Json));
            }
        }

        /// <summary>
        /// Returns the first record whose Status is not "discarded". Because new ids go to the
        /// front, this is the most recently added open record, though a replaced record keeps its
        /// old position.
        /// </summary>
        public static ServiceRecapRecord LatestOpen()
        {
            foreach (ServiceRecapRecord record in LoadRecords())
                if (!string.Equals(record.Status, "discarded", StringComparison.OrdinalIgnoreCase)) return record;
            return null;
        }

        private static List<ServiceRecapRecord> LoadUnlocked()
        {
            try
            {
                string path = Path.Combine(Folder(), "services.json");
                if (!File.Exists(path)) return new List<ServiceRecapRecord>();
                return JsonSerializer.Deserialize<List<ServiceRecapRecord>>(File.ReadAllText(path), Json) ?? new List<ServiceRecapRecord>();
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
                throw;
            }
        }

        private static string Folder()
        {
            if (!string.IsNullOrWhiteSpace(FolderOverride)) return FolderOverride;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorleVel", "service-recap");
        }
    }
}
