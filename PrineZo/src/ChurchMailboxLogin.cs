/*
 * Builds the active church's mailbox login and explains what is missing when it cannot be used.
 * ForActiveChurch runs MigrateLegacyPasswordOnce first, so a password copied from the old store is
 * already there when ReadPassword looks for it. It then takes the stored mailbox address, or falls
 * back to the church's SMTP user name, and hands both to the constructor with host and port. The
 * constructor trims and normalizes them. IsReady and MissingSettingMessage check the same three
 * settings in the same order, so the message names the first one that blocks login.
 */
using System;
using System.Threading;
namespace PrineZo
{
    public readonly struct ChurchMailboxLogin
    {
        public ChurchMailboxLogin(string? address, string? password, string? host, int port, bool storedAddress)
        {
            Address = (address ?? string.Empty).Trim();
            Password = password ?? string.Empty;
            Host = (host ?? string.Empty).Trim();
            // Any port outside 1 to 65535 becomes 993. For example, 0 or 70000 gives 993, while
            // 143 is kept.
            Port = port > 0 && port <= 65535 ? port : 993;
            HasStoredAddress = storedAddress;
        }
        public string Address { get; }
        public string Password { get; }
        public string Host { get; }
        public int Port { get; }
        public bool HasStoredAddress { get; }
        /// <summary>
        /// Only the '@' is checked in the address. The password must be more than whitespace, and
        /// the trimmed host must not be empty.
        /// </summary>
        public bool IsReady =>
            Address.Contains('@', StringComparison.Ordinal)
            && !string.IsNullOrWhiteSpace(Password)
            && Host.Length > 0;

        /// <summary>
        /// Plain words for the Log board. Password is never shown.
        /// </summary>
        public string Describe()
        {
            string address = Address.Length == 0 ? "(none)" : Address;
            // HasStoredAddress tells whether Address came from the church mailbox setting or from
            // the fallback chosen in ForActiveChurch.
            string from = HasStoredAddress
                ? "Church mailbox address"
                : "Ministry Email (Church mailbox is blank)";
            string password = Password.Length == 0
                ? "no Church mailbox password saved"
                : "Church mailbox password saved";
            return "Church mailbox: " + address + " from " + from + "; " + password + " on " + Host + ":" + Port + ".";
        }
        /// <summary>Plain words for a person in the app when login is blocked.</summary>
        public string MissingSettingMessage()
        {
            // An empty result means nothing blocks login.
            if (IsReady) return string.Empty;
            if (!Address.Contains('@', StringComparison.Ordinal))
                return Strings.Get("Worship_InboxChurchNoAddress");
            if (string.IsNullOrWhiteSpace(Password))
                return Strings.Get("Worship_InboxChurchNoPassword");
            // By this point only the host can be missing; the address is put into the text so the
            // reader knows which mailbox is meant.
            return string.Format(Thread.CurrentThread.CurrentCulture,
                Strings.Get("Worship_InboxChurchNoHost"),
                Address);
        }
        /// <summary>
        /// Start with the Church mailbox login. A blank address falls back to
        /// the old Ministry Email login for the same church.
        /// </summary>
        public static ChurchMailboxLogin ForActiveChurch()
        {
            // This runs before ReadPassword so that a password copied here is read in the same
            // call.
            MigrateLegacyPasswordOnce();
            ChurchTenantService church = ChurchTenantService.Instance;
            string storedAddress = church.ChurchMailboxAddress;
            string address = storedAddress.Length > 0
                ? storedAddress
                : (church.MinistrySmtpUser ?? string.Empty).Trim();
            return new ChurchMailboxLogin(
                address,
                ReadPassword(),
                church.FormsImapHost,
                church.FormsImapPort,
                storedAddress.Length > 0);
        }
        /// <summary>
        /// Church mailbox password for this church.
        /// </summary>
        public static string ReadPassword() =>
            FormsMailboxLogin.ReadForChurch("church-mailbox-password");
        /// <summary>
        /// One time copy from the old Sermon Notes password. Keeps the same password.
        /// </summary>
        public static void MigrateLegacyPasswordOnce()
        {
            try
            {
                ChurchTenantService church = ChurchTenantService.Instance;
                if (church.ChurchMailboxPasswordMigrated) return;
                int ownerId = FormsMailboxLogin.OwnerChurchId();
                // Starts true so the flag is also set when nothing needs copying, either because a
                // password is already saved or because there is no old one. Only a failed save
                // leaves it false, and the copy is tried again on the next call.
                bool saved = true;
                if (ReadPassword().Length == 0)
                {
                    string legacy = church.LegacyMailboxPassword ?? string.Empty;
                    if (legacy.Length > 0)
                    {
                        saved = ChurchSecretStore.TrySave("church-mailbox-password", ownerId, legacy);
                        if (saved)
                            SimpleFileLogger.LogInfo("Copied the old Sermon Notes password into the Church mailbox password once. The password is not in this log.");
                    }
                }
                if (saved)
                    church.MarkChurchMailboxPasswordMigrated();
            }
            catch (Exception ex)
            {
                // On any exception the flag is not set, so the next call tries the copy again.
                SimpleFileLogger.LogWarning("The old Sermon Notes password was not copied into the Church mailbox. " + ex.Message, null);
            }
        }
    }
}
