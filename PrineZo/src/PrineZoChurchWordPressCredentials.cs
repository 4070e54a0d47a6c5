/*
 * Keeps one WordPress username and application password per church in one file encrypted with
 * Windows DPAPI at machine scope, and folds in logins left in plain application settings. Each
 * read decrypts the file into a list of ChurchWordPressLogin rows and picks one by church id. Each
 * save re-reads the whole list, replaces one row through Upsert, then re-encrypts and writes
 * everything back. ChurchWordPressLoginFile holds the JSON rules, including reading the older
 * one-object layout as a church-0 row and handing that row to any church asked for while it is the
 * only row. A login found only in settings is moved into the file when the open church is read or
 * saved, and settings are cleared only once the file holds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using PrineZo.Properties;

namespace PrineZo
{
    /// <summary>
    /// One WordPress Application Password per church (`ChurchId` in the encrypted file).
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class ChurchWordPressCredentialStore
    {
        /// <summary>
        /// Extra entropy for DPAPI; reads must pass the same bytes or Unprotect fails and
        /// ReadChurches returns an empty list.
        /// </summary>
        static readonly byte[] Entropy = Encoding.UTF8.GetBytes("PrineZo-wordpress-login-v1");

        public readonly struct Login
        {
            public Login(string username, string appPassword)
            {
                // The username is trimmed here; the app password is only null-guarded.
                Username = (username ?? string.Empty).Trim();
                AppPassword = appPassword ?? string.Empty;
            }

            public string Username { get; }

            public string AppPassword { get; }

            /// <summary>
            /// Either part alone counts, so a username without a password is still a login; a
            /// password of only spaces does not count.
            /// </summary>
            public bool HasLogin =>
                Username.Length > 0 || AppPassword.Trim().Length > 0;
        }

        public readonly struct StoredLogin
        {
            /// <summary>
            /// Unlike Login, this keeps the username as stored, without trimming.
            /// </summary>
            public StoredLogin(int churchId, string username, string appPassword)
            {
                ChurchId = churchId;
                Username = username ?? string.Empty;
                AppPassword = appPassword ?? string.Empty;
            }

            public int ChurchId { get; }

            public string Username { get; }

            public string AppPassword { get; }
        }

        /// <summary>
        /// Saves pass the same file name to PrineZoDataFolder, so reads and writes refer to one
        /// logical file.
        /// </summary>
        public static string FilePath => PrineZoDataFolder.NewestExisting("wordpress-login.bin");

        /// <summary>Login for the open church; moves a plain-settings login into the store.</summary>
        public static Login ReadActive()
        {
            // A row in the encrypted file wins over plain settings, and finding one also clears
            // any leftover settings copy.
            Login stored = ReadStored();
            if (stored.HasLogin)
            {
                ClearPlainSettings();
                return stored;
            }

            Login legacy = ReadPlainSettings();
            if (!legacy.HasLogin)
                return legacy;

            // Settings are cleared only after the move succeeds; if the save fails, the login is
            // still returned and stays in settings for the next call to try again.
            if (TrySaveForChurch(ActiveChurchId(), legacy.Username, legacy.AppPassword))
                ClearPlainSettings();
            return legacy;
        }

        /// <summary>
        /// The stored login for one church; the open church reads through <see cref="ReadActive"/>.
        /// </summary>
        public static Login ReadForChurch(int churchId)
        {
            // The open church goes through ReadActive so that a login kept only in settings is
            // found and moved; other churches are read straight from the file.
            if (churchId == ActiveChurchId())
                return ReadActive();
            try
            {
                ChurchWordPressLogin channel = ChurchWordPressLoginFile.ForChurch(
                    ReadChurches(), churchId);
                return new Login(channel.Username, channel.AppPassword);
            }
            catch (Exception)
            {
                return new Login(string.Empty, string.Empty);
            }
        }

        /// <summary>Login for the open church without moving or clearing anything.</summary>
        public static Login PeekActive()
        {
            // Same precedence as ReadActive: the file row first, then settings.
            Login stored = ReadStored();
            if (stored.HasLogin)
                return stored;
            return ReadPlainSettings();
        }

        /// <summary>Every saved login, across all churches.</summary>
        public static IReadOnlyList<StoredLogin> ReadEveryChurch()
        {
            List<StoredLogin> found = new();
            foreach (ChurchWordPressLogin login in ReadChurches())
            {
                // Empty rows are skipped; a legacy church-0 row is listed with ChurchId 0.
                if (login is null || !login.HasLogin)
                    continue;
                found.Add(new StoredLogin(login.ChurchId, login.Username, login.AppPassword));
            }
            return found;
        }

        /// <summary>Saves for the open church; falls back to plain settings.</summary>
        public static bool TrySaveActive(string username, string appPassword)
        {
            Login login = new(username, appPassword);
            // On success the settings copy is cleared. On failure the login goes to plain settings
            // instead and false is returned, so it is still remembered but not in the encrypted
            // file.
            if (TrySaveForChurch(ActiveChurchId(), login.Username, login.AppPassword))
            {
                ClearPlainSettings();
                return true;
            }
            try
            {
                Settings.Default.WordPressUsername = login.Username;
                Settings.Default.WordPressAppPassword = login.AppPassword;
                Settings.Default.Save();
            }
            catch (Exception)
            {
            }
            return false;
        }

        static int ActiveChurchId()
        {
            // If the tenant service throws, church 1 is used.
            try { return ChurchTenantService.Instance.ActiveTenantId; }
            catch (Exception) { return 1; }
        }

        static Login ReadStored()
        {
            try
            {
                // ForChurch may return a copy of a lone legacy row relabelled with the active
                // church, so a pre-church file still yields a login.
                ChurchWordPressLogin channel = ChurchWordPressLoginFile.ForChurch(
                    ReadChurches(),
                    ActiveChurchId());
                return new Login(channel.Username, channel.AppPassword);
            }
            catch (Exception)
            {
                return new Login(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Replaces only this church's row; every other church is re-written untouched.
        /// Church id 0 is never saved in this file.
        /// </summary>
        public static bool TrySaveForChurch(int churchId, string username, string appPassword)
        {
            // The Login constructor trims the username and turns nulls into empty strings before
            // the row is built.
            Login login = new(username, appPassword);
            try
            {
                ChurchWordPressLogin incoming = new()
                {
                    ChurchId = churchId,
                    Username = login.Username,
                    AppPassword = login.AppPassword,
                };
                // Upsert drops any church-0 legacy row and all empty rows, so the first save
                // finishes the migration, and saving an empty login for a church removes that
                // church's row.
                List<ChurchWordPressLogin> updated = ChurchWordPressLoginFile.Upsert(
                    ReadChurches(), incoming);
                // When no rows remain, the name goes to TrySupersede instead of an empty list
                // being encrypted and written.
                if (updated.Count == 0)
                    return PrineZoDataFolder.TrySupersede("wordpress-login.bin");

                byte[] plain = Encoding.UTF8.GetBytes(
                    ChurchWordPressLoginFile.Serialize(updated));
                // LocalMachine scope ties decryption to this computer rather than to the current
                // Windows user.
                byte[] sealedBytes = ProtectedData.Protect(plain, Entropy, DataProtectionScope.LocalMachine);
                return PrineZoDataFolder.TryWriteBytes("wordpress-login.bin", sealedBytes);
            }
            catch (Exception)
            {
                return false;
            }
        }

        static List<ChurchWordPressLogin> ReadChurches()
        {
            try
            {
                // A missing file, a DPAPI failure or unreadable JSON each end in an empty list,
                // which every caller treats as no saved logins.
                if (!File.Exists(FilePath))
                    return new List<ChurchWordPressLogin>();
                byte[] sealedBytes = File.ReadAllBytes(FilePath);
                byte[] plain = ProtectedData.Unprotect(sealedBytes, Entropy, DataProtectionScope.LocalMachine);
                return ChurchWordPressLoginFile.Deserialize(Encoding.UTF8.GetString(plain));
            }
            catch (Exception)
            {
                return new List<ChurchWordPressLogin>();
            }
        }

        static Login ReadPlainSettings()
        {
            try
            {
                // Any exception from the settings store gives an empty login.
                return new Login(
                    Settings.Default.WordPressUsername,
                    Settings.Default.WordPressAppPassword);
            }
            catch (Exception)
            {
                return new Login(string.Empty, string.Empty);
            }
        }

        static void ClearPlainSettings()
        {
            try
            {
                string user = Settings.Default.WordPressUsername ?? string.Empty;
                string pass = Settings.Default.WordPressAppPassword ?? string.Empty;
                // When both settings are already empty nothing is saved, so repeated reads do not
                // rewrite settings.
                if (user.Length == 0 && pass.Length == 0)
                    return;
                Settings.Default.WordPressUsername = string.Empty;
                Settings.Default.WordPressAppPassword = string.Empty;
                Settings.Default.Save();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// One remembered WordPress login for a single church;
    /// see <see cref="ChurchWordPressCredentialStore"/>.
    /// </summary>
    public sealed class ChurchWordPressLogin
    {
        /// <summary>
        /// 0 marks a row read from the older single-login file; such rows are never written back.
        /// </summary>
        public int ChurchId { get; set; }

        public string Username { get; set; } = string.Empty;

        public string AppPassword { get; set; } = string.Empty;

        /// <summary>
        /// Computed on each read and kept out of the JSON.
        /// </summary>
        [JsonIgnore]
        public bool HasLogin =>
            !string.IsNullOrWhiteSpace(Username) || !string.IsNullOrWhiteSpace(AppPassword);
    }

    /// <summary>
    /// Pure JSON shape for the per-church WordPress login file.
    /// </summary>
    public static class ChurchWordPressLoginFile
    {
        static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = false,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        /// <summary>
        /// The file's top level is an object with a Churches array; Deserialize uses that array to
        /// tell the current layout from the old one.
        /// </summary>
        sealed class Envelope
        {
            public List<ChurchWordPressLogin> Churches { get; set; } = new();
        }

        /// <summary>Only logins that were set, and only for real churches.</summary>
        public static string Serialize(IReadOnlyList<ChurchWordPressLogin> churches)
        {
            List<ChurchWordPressLogin> kept = new();
            if (churches != null)
            {
                foreach (ChurchWordPressLogin login in churches)
                {
                    // Null rows, empty rows and church-0 rows are dropped on write, so a legacy
                    // row never survives a save.
                    if (login is null || !login.HasLogin || login.ChurchId == 0)
                        continue;
                    kept.Add(Clone(login));
                }
            }
            Envelope envelope = new() { Churches = kept };
            return JsonSerializer.Serialize(envelope, JsonOptions);
        }

        /// <summary>Also reads a file written before this store knew churches existed.</summary>
        public static List<ChurchWordPressLogin> Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new List<ChurchWordPressLogin>();
            try
            {
                using JsonDocument document = JsonDocument.Parse(json);
                JsonElement root = document.RootElement;
                // The Churches property must exist and be an array; otherwise the text is read as
                // the old single-object layout.
                if (root.TryGetProperty("Churches", out JsonElement churches)
                    && churches.ValueKind == JsonValueKind.Array)
                {
                    // After the shape check the whole text is deserialized again into the
                    // envelope, and null entries are dropped.
                    Envelope envelope = JsonSerializer.Deserialize<Envelope>(json, JsonOptions);
                    List<ChurchWordPressLogin> kept = new();
                    if (envelope?.Churches != null)
                    {
                        foreach (ChurchWordPressLogin login in envelope.Churches)
                        {
                            if (login != null)
                                kept.Add(login);
                        }
                    }
                    return kept;
                }
                // Any other object is read as one login: {"Username":"u","AppPassword":"p"}
                // becomes a single church-0 row.
                ChurchWordPressLogin single = JsonSerializer.Deserialize<ChurchWordPressLogin>(json, JsonOptions);
                if (single is null)
                    return new List<ChurchWordPressLogin>();
                // Which church it belonged to is unknown; it is kept as church 0.
                single.ChurchId = 0;
                return new List<ChurchWordPressLogin> { single };
            }
            catch (JsonException)
            {
                // Malformed JSON gives an empty list instead of throwing.
                return new List<ChurchWordPressLogin>();
            }
        }

        /// <summary>
        /// Never falls back to another church's row; only a lone legacy row
        /// (church 0) is carried over to the church asked for.
        /// </summary>
        public static ChurchWordPressLogin ForChurch(
            IReadOnlyList<ChurchWordPressLogin> churches,
            int churchId)
        {
            if (churches != null)
            {
                foreach (ChurchWordPressLogin login in churches)
                {
                    // An exact church match wins and is returned as a copy, so callers cannot
                    // change the list through it.
                    if (login is not null && login.ChurchId == churchId)
                        return Clone(login);
                }
                // A lone row from the older single-login file.
                if (churches.Count == 1
                    && churches[0] is not null
                    && churches[0].ChurchId == 0)
                {
                    // Only a list holding exactly one row, with id 0, is relabelled; with two or
                    // more rows nothing is reassigned.
                    ChurchWordPressLogin migrated = Clone(churches[0]);
                    migrated.ChurchId = churchId;
                    return migrated;
                }
            }
            // No match gives an empty login tagged with the church asked for, never null.
            return new ChurchWordPressLogin { ChurchId = churchId };
        }

        /// <summary>
        /// Builds a fresh list by removing the incoming church's old row, church-0 rows and empty
        /// rows, then appending the incoming row if it has a login and a nonzero id. Existing rows
        /// 0, 2 and 3 plus an incoming row for 2 give 3 followed by the new 2.
        /// </summary>
        public static List<ChurchWordPressLogin> Upsert(
            IReadOnlyList<ChurchWordPressLogin> existing,
            ChurchWordPressLogin incoming)
        {
            List<ChurchWordPressLogin> kept = new();
            if (existing != null && incoming != null)
            {
                foreach (ChurchWordPressLogin login in existing)
                {
                    if (login is null || login.ChurchId == 0
                        || login.ChurchId == incoming.ChurchId)
                        continue;
                    if (login.HasLogin)
                        kept.Add(Clone(login));
                }
            }
            else if (existing != null)
            {
                // With no incoming row, the existing list is only cleaned of church-0 and empty
                // rows.
                foreach (ChurchWordPressLogin login in existing)
                {
                    if (login is null || login.ChurchId == 0)
                        continue;
                    if (login.HasLogin)
                        kept.Add(Clone(login));
                }
            }

            if (incoming != null && incoming.HasLogin
                && incoming.ChurchId != 0)
                kept.Add(Clone(incoming));

            return kept;
        }

        /// <summary>
        /// Copies turn null strings into empty ones.
        /// </summary>
        static ChurchWordPressLogin Clone(ChurchWordPressLogin source) =>
            new()
            {
                ChurchId = source.ChurchId,
                Username = source.Username ?? string.Empty,
                AppPassword = source.AppPassword ?? string.Empty,
            };
    }
}
