/*
 * Keeps one encrypted file per secret kind, each holding rows that pair a church id with a value,
 * so every church can have its own secret of each kind. Reads decrypt the file at the path
 * PrineZoDataFolder.NewestExisting picks, using Windows DPAPI through TryUnprotect, and parse it
 * with ChurchSecretCodec. Saves reload all rows, replace the target church's row and re-encrypt
 * the whole set. Unknown kinds and caught failures read as empty or save as false.
 */
using System.Security.Cryptography;
using System.Text;

namespace PrineZo
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static class ChurchSecretStore
    {
        public const string FormsMailboxPassword = "forms-mailbox-password";
        public const string ChurchMailboxPassword = "church-mailbox-password";
        public const string NotificationPin = "notification-pin";
        public const string AnnouncementsApiKey = "announcements-api-key";
        public const string BackupPassword = "backup-password";
        public const string ResticRepoPassword = "restic-repo-password";
        public const string ResticB2ApplicationKey = "restic-b2-application-key";
        public const string ResticSftpPassword = "restic-sftp-password";
        public const string WebsiteSftpPassword = "website-sftp-password";
        public const string ResticNetworkPassword = "restic-network-password";
        public const string ResticLorleVelKey = "restic-lorlevel-key";
        public const string TithelyPublicKey = "tithely-public-key";
        public const string TithelyPrivateKey = "tithely-private-key";
        public const string SecondStepSecret = "second-step-secret";

        /// <summary>
        /// Exposes the same fourteen kinds that IsKnown accepts.
        /// </summary>
        public static IReadOnlyList<string> ExportKinds => KnownKinds;

        /// <summary>
        /// True only when a non-empty value is stored for that church; an unknown kind or an
        /// unreadable file counts as absent.
        /// </summary>
        public static bool Has(string kind, int churchId) => Read(kind, churchId).Length > 0;

        public static string ReadActive(string kind) => Read(kind, ActiveChurchId());

        public static string Read(string kind, int churchId)
        {
            if (!IsKnown(kind))
            {
                return string.Empty;
            }

            // Rows are scanned in file order, so if one church id appears twice the first row
            // wins; a null value reads as empty.
            foreach (var row in ReadRows(kind))
            {
                if (row.ChurchId == churchId)
                {
                    return row.Value ?? string.Empty;
                }
            }

            return string.Empty;
        }

        public static IReadOnlyList<(int ChurchId, string Value)> ReadAll(string kind)
        {
            var values = new List<(int ChurchId, string Value)>();
            if (!IsKnown(kind))
            {
                return values;
            }

            foreach (var row in ReadRows(kind))
            {
                // Rows with null or empty values are dropped, so the list holds only churches with
                // a real secret.
                if (!string.IsNullOrEmpty(row.Value))
                {
                    values.Add((row.ChurchId, row.Value));
                }
            }

            return values;
        }

        public static bool TrySaveActive(string kind, string value) => TrySave(kind, ActiveChurchId(), value);

        public static bool TrySave(string kind, int churchId, string value)
        {
            if (!IsKnown(kind))
            {
                return false;
            }

            // ChurchSecretCodec.PasswordToStore decides what counts as empty; an empty result
            // means the church's row is removed rather than saved.
            var normalized = ChurchSecretCodec.PasswordToStore(value);
            try
            {
                var existingPath = PathFor(kind);
                if (File.Exists(existingPath))
                {
                    // An existing file that cannot be decrypted aborts the save, so a write never
                    // replaces rows it could not read.
                    if (!TryUnprotect(kind, File.ReadAllBytes(existingPath), out var existing, out _)) return false;
                    ChurchSecretCodec.Deserialize(Encoding.UTF8.GetString(existing));
                }
                // All other churches' rows are kept; only the target church's rows are dropped,
                // and at most one row is re-added for it.
                var rows = ReadRows(kind).Where(row => row.ChurchId != churchId).ToList();
                if (normalized.Length > 0)
                {
                    rows.Add(new ChurchSecretRow { ChurchId = churchId, Value = normalized });
                }

                var name = FileName(kind);
                // With no rows left, the file is superseded through PrineZoDataFolder instead of
                // writing an empty encrypted set.
                if (rows.Count == 0)
                {
                    return PrineZoDataFolder.TrySupersede(name);
                }

                var payload = Encoding.UTF8.GetBytes(ChurchSecretCodec.Serialize(rows));
                // The whole row set is encrypted with the per-kind entropy and the scope chosen by
                // Scope, so reads must use identical entropy and scope to decrypt it.
                var protected_ = ProtectedData.Protect(payload, Entropy(kind), Scope(kind));
                return PrineZoDataFolder.TryWriteBytes(name, protected_);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static int ActiveChurchId()
        {
            // Falls back to church id 1 if the tenant service throws, so the active helpers still
            // address a church.
            try { return ChurchTenantService.Instance.ActiveTenantId; } catch (Exception) { return 1; }
        }

        private static bool IsKnown(string kind)
        {
            // Matching is ordinal, so kind names must match the constants exactly, including case.
            return KnownKinds.Contains(kind, StringComparer.Ordinal);
        }

        public static string FileName(string kind) => kind + ".bin";

        private static string PathFor(string kind) => PrineZoDataFolder.NewestExisting(FileName(kind));

        /// <summary>
        /// For example, the kind notification-pin yields the UTF-8 bytes of
        /// LorleVel-notification-pin-v1; changing this text makes existing files undecryptable.
        /// </summary>
        private static byte[] Entropy(string kind) => Encoding.UTF8.GetBytes("LorleVel-" + kind + "-v1");

        private static DataProtectionScope Scope(string kind) =>
            UsesCurrentUserScope(kind) ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;

        /// <summary>
        /// Seven backup and SFTP related kinds are tied to the Windows user account; the other
        /// seven listed kinds use LocalMachine scope.
        /// </summary>
        public static bool UsesCurrentUserScope(string kind) =>
            string.Equals(kind, BackupPassword, StringComparison.Ordinal)
            || string.Equals(kind, ResticRepoPassword, StringComparison.Ordinal)
            || string.Equals(kind, ResticB2ApplicationKey, StringComparison.Ordinal)
            || string.Equals(kind, ResticSftpPassword, StringComparison.Ordinal)
            || string.Equals(kind, WebsiteSftpPassword, StringComparison.Ordinal)
            || string.Equals(kind, ResticNetworkPassword, StringComparison.Ordinal)
            || string.Equals(kind, ResticLorleVelKey, StringComparison.Ordinal);

        private static List<ChurchSecretRow> ReadRows(string kind)
        {
            try
            {
                var path = PathFor(kind);
                if (!File.Exists(path))
                {
                    return new List<ChurchSecretRow>();
                }

                var protected_ = File.ReadAllBytes(path);
                byte[] payload;
                bool shouldUpgradeToMachineScope;
                // A decrypt failure reads as no rows rather than throwing.
                if (!TryUnprotect(kind, protected_, out payload, out shouldUpgradeToMachineScope)) return new List<ChurchSecretRow>();
                // When the fallback decrypt succeeded, the file is rewritten under CurrentUser
                // scope as a side effect of reading.
                if (shouldUpgradeToMachineScope) TryRewriteCurrentUser(kind, payload);
                return ChurchSecretCodec.Deserialize(Encoding.UTF8.GetString(payload));
            }
            catch (Exception)
            {
                return new List<ChurchSecretRow>();
            }
        }

        /// <summary>
        /// Tries the kind's normal scope first; only BackupPassword gets a second attempt under
        /// LocalMachine, which sets the out flag so the caller re-protects it under CurrentUser.
        /// </summary>
        private static bool TryUnprotect(string kind, byte[] protectedBytes, out byte[] plain, out bool rewriteAsCurrentUser)
        {
            rewriteAsCurrentUser = false;
            plain = Array.Empty<byte>();
            try { plain = ProtectedData.Unprotect(protectedBytes, Entropy(kind), Scope(kind)); return true; }
            catch (Exception) { if (!string.Equals(kind, ChurchSecretStore.BackupPassword, StringComparison.Ordinal)) return false; }
            try { plain = ProtectedData.Unprotect(protectedBytes, Entropy(kind), DataProtectionScope.LocalMachine); rewriteAsCurrentUser = true; return true; }
            catch (Exception) { return false; }
        }

        private static void TryRewriteCurrentUser(string kind, byte[] plain)
        {
            try
            {
                var reprotected = ProtectedData.Protect(plain, Entropy(kind), DataProtectionScope.CurrentUser);
                // Failures here are swallowed, so a failed rewrite leaves the old file and the
                // next read attempts the rewrite again.
                PrineZoDataFolder.TryWriteBytes(FileName(kind), reprotected);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Any kind not in this list is refused by every public read and save.
        /// </summary>
        private static readonly string[] KnownKinds =
        [
            FormsMailboxPassword,
            ChurchMailboxPassword,
            NotificationPin,
            AnnouncementsApiKey,
            BackupPassword,
            ResticRepoPassword,
            ResticB2ApplicationKey,
            ResticSftpPassword,
            WebsiteSftpPassword,
            ResticNetworkPassword,
            ResticLorleVelKey,
            TithelyPublicKey,
            TithelyPrivateKey,
            SecondStepSecret
        ];
    }
}
