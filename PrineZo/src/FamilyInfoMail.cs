using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// The one place that sends family info e-mails. It goes through BrevoEmail and never duplicates
    /// the Brevo call. Tests swap in SendOverride so the suite never calls Brevo.
    /// </summary>
    internal static class FamilyInfoMail
    {
        /// <summary>Test seam: when set, every to / subject / plain body goes here instead of Brevo.</summary>
        internal static Action<string, string, string>? SendOverride { get; set; }

        /// <summary>
        /// Send failures are logged, not thrown, so a caller's decision or database write is never
        /// undone by a mail that could not go out.
        /// </summary>
        public static void TrySend(string to, string subject, string body)
        {
            string address = (to ?? string.Empty).Trim();
            // A blank address or subject is dropped silently; the override never sees it either.
            if (address.Length == 0 || string.IsNullOrWhiteSpace(subject))
            {
                return;
            }

            if (SendOverride != null)
            {
                SendOverride(address, subject.Trim(), body ?? string.Empty);
                return;
            }

            try
            {
                // Blocks on the async send so the caller returns only after Brevo has answered or
                // the error is logged.
                BrevoEmail.Instance.SendChurchNotificationAsync(
                    subject.Trim(),
                    new List<string> { address },
                    body ?? string.Empty).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A family info email could not be sent.", ex);
            }
        }
    }
}
