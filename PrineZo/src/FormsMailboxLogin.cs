using System;

namespace PrineZo
{
    /// <summary>The sign-in every list over the church's forms mailbox uses.</summary>
    public readonly struct FormsMailboxLogin
    {
        public FormsMailboxLogin(string address, string password, string host, int port)
        {
            Address = (address ?? string.Empty).Trim();
            Password = password ?? string.Empty;
            Host = (host ?? string.Empty).Trim();
            // Ports outside 1–65535, including zero and negative values, fall back to 993.
            Port = port > 0 && port <= 65535 ? port : 993;
        }

        public string Address { get; }
        public string Password { get; }
        public string Host { get; }
        public int Port { get; }

        public bool IsReady =>
            Address.Contains('@', StringComparison.Ordinal)
            && !string.IsNullOrWhiteSpace(Password)
            && Host.Length > 0;

        public string SignInFailedMessage =>
            "Mailbox sign-in failed for " + Address + " on " + Host + ":" + Port;

        public static FormsMailboxLogin ForActiveChurch()
        {
            ChurchTenantService service = ChurchTenantService.Instance;
            return new FormsMailboxLogin(
                service.FormsMailboxAddress, ReadPassword(), service.FormsImapHost, service.FormsImapPort);
        }

        /// <summary>True when a password has been kept for this database's church.</summary>
        public static bool HasPassword() => ReadPassword().Length > 0;

        /// <summary>The church the password is kept under.</summary>
        public static int OwnerChurchId()
        {
            // Any exception while reading the current church, as well as a non-positive id, falls
            // back to the active church.
            try
            {
                int current = ChurchTenantService.Instance.Current.Id;
                if (current > 0)
                    return current;
            }
            catch (Exception)
            {
                // Fall through to the active church below.
            }

            return ActiveOrBuiltIn();
        }

        /// <summary>
        /// The mailbox password for the active church. See
        /// <see cref="ChurchSecretCodec.ChoosePassword"/>.
        /// </summary>
        public static string ReadPassword()
        {
            return ReadForChurch("forms-mailbox-password");
        }

        /// <summary>
        /// One church's secret for a given kind, read under the owning church
        /// and, where that differs, under the active one as a fallback.
        /// </summary>
        public static string ReadForChurch(string kind)
        {
            int owner = OwnerChurchId();
            int pinned = ActiveOrBuiltIn();
            string owned = ChurchSecretStore.Read(kind, owner);
            // When the owner and the active church are the same, the secret is read once and
            // passed as both values.
            string fallback = owner == pinned ? owned : ChurchSecretStore.Read(kind, pinned);
            return ChurchSecretCodec.ChoosePassword(owner, pinned, owned, fallback);
        }

        /// <summary>
        /// An error message with the password taken out of it, for
        /// logging. Mail servers may echo what was sent back in their replies.
        /// </summary>
        public static string WithoutSecret(string message, string secret)
        {
            string text = message ?? string.Empty;
            string password = (secret ?? string.Empty).Trim();
            // Passwords shorter than 8 characters are not replaced, so that common short strings
            // in the message are left unchanged.
            if (password.Length < 8 || text.IndexOf(password, StringComparison.Ordinal) < 0)
                return text;
            return text.Replace(password, "[password]", StringComparison.Ordinal);
        }

        private static int ActiveOrBuiltIn()
        {
            try
            {
                int active = ChurchTenantService.Instance.ActiveTenantId;
                // Church 1 is the fallback whenever no positive active id can be read.
                return active > 0 ? active : 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
