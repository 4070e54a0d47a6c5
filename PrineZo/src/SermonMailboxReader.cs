/*
 * Reads a sermon email from the active church's mailbox over IMAP. Read connects with SSL, signs
 * in, opens the inbox read-only, searches for subjects containing "Sermon" and downloads the
 * newest 25 matches. A summary of each match is handed to SermonEmailSelection.Choose, which picks
 * one, optionally for a given service date. Problems come back as SermonInboxResult.Problem values
 * with a kind and status rather than as exceptions; each problem is logged and, when given, passed
 * to the progress callback. Approval lookups and recording are best-effort and never stop an email
 * from being offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading;
using MailKit;
using MailKit.Net.Imap;
using MimeKit;

namespace PrineZo
{
    /// <summary>
    /// Results are init-only. A Problem result carries only kind, status and mailbox, so Body and
    /// Title are empty.
    /// </summary>
    public sealed class SermonInboxResult
    {
        public bool Found { get; init; }
        public string Body { get; init; } = string.Empty;
        public string Title { get; init; } = string.Empty;
        public string Mailbox { get; init; } = string.Empty;
        public string Status { get; init; } = string.Empty;
        public SermonReadKind Kind { get; init; }
        public DateTime? ServiceDate { get; init; }
        public DateTime? Received { get; init; }
        public MimeMessage Message { get; init; }

        public static SermonInboxResult Problem(SermonReadKind kind, string status, string mailbox)
        {
            // Null status or mailbox becomes an empty string.
            return new SermonInboxResult { Found = false, Kind = kind, Status = status ?? string.Empty, Mailbox = mailbox ?? string.Empty };
        }
    }

    /// <summary>Read-only inbox access for the sermon importer.</summary>
    public static class SermonMailboxReader
    {
        public static SermonInboxResult ReadNewest(Action<string> progress = null)
        {
            return Read(progress, null);
        }

        public static SermonInboxResult ReadForServiceDate(DateTime serviceDate, Action<string> progress = null)
        {
            // The time of day is dropped, so 9 March 18:30 is searched as 9 March.
            return Read(progress, serviceDate.Date);
        }

        /// <summary>
        /// The kind and status are discarded, so a false return does not say why.
        /// </summary>
        public static bool TryForDate(DateTime serviceDate, out string body)
        {
            SermonInboxResult result = ReadForServiceDate(serviceDate);
            body = result.Found ? result.Body : string.Empty;
            return result.Found;
        }

        public static bool TryLatest(out DateTime serviceDate, out string body)
        {
            SermonInboxResult result = ReadNewest();
            // A found email without a service date also counts as failure here.
            if (!result.Found || !result.ServiceDate.HasValue)
            {
                serviceDate = default;
                body = string.Empty;
                return false;
            }
            serviceDate = result.ServiceDate.Value.Date;
            body = result.Body;
            return true;
        }

        private static SermonInboxResult Read(Action<string> progress, DateTime? serviceDate)
        {
            FormsMailboxLogin login = FormsMailboxLogin.ForActiveChurch();
            // When the login is not ready, no connection is attempted.
            if (!login.IsReady)
            {
                string status = Strings.Get("SermonMail_NotReady");
                progress?.Invoke(status);
                SimpleFileLogger.LogWarning(SermonEmailSelection.NotReadyLog(login.Address, login.Host, login.Port), null);
                return SermonInboxResult.Problem(SermonReadKind.NotReady, status, login.Address);
            }
            progress?.Invoke(string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_Checking"), login.Address));
            try
            {
                using ImapClient client = new ImapClient();
                // Timeout is in milliseconds: 30 seconds for each operation.
                client.Timeout = 30000;
                // The third argument asks MailKit to use SSL from the start of the connection.
                client.Connect(login.Host, login.Port, true);
                client.Authenticate(login.Address, login.Password);
                IMailFolder inbox = client.Inbox;
                if (inbox == null) return Fail(login, SermonReadKind.Failed, "Error retrieving email: the inbox could not be opened.", progress, null);
                // Opened read-only, so fetching messages leaves their flags unchanged.
                inbox.Open(FolderAccess.ReadOnly);
                IList<UniqueId> ids = inbox.Search(MailKit.Search.SearchQuery.SubjectContains("Sermon"));
                // Sorted by UID ascending, then the last 25 are kept. With 40 matches, positions
                // 16 to 40 remain, and the one with the lowest of those UIDs gets rank 0.
                List<UniqueId> candidates = ids.OrderBy(id => id.Id).TakeLast(25).ToList();
                List<SermonMailPiece> pieces = new List<SermonMailPiece>(candidates.Count);
                // Kept parallel to pieces, so pick.Index maps the choice back to its message.
                List<MimeMessage> messages = new List<MimeMessage>(candidates.Count);
                for (int i = 0; i < candidates.Count; i++)
                {
                    MimeMessage message = inbox.GetMessage(candidates[i]);
                    messages.Add(message);
                    pieces.Add(new SermonMailPiece
                    {
                        Subject = message.Subject ?? string.Empty,
                        From = message.From?.ToString() ?? string.Empty,
                        Received = message.Date,
                        NewerRank = i,
                        TextBody = message.TextBody ?? string.Empty,
                        HtmlBody = message.HtmlBody ?? string.Empty,
                        Rejected = IsRejected(message)
                    });
                }
                // inbox.Count is the total number of messages in the inbox, not just the matches.
                SermonEmailPick pick = SermonEmailSelection.Choose(pieces, login.Address, inbox.Count, serviceDate);
                if (!pick.Found)
                {
                    SimpleFileLogger.LogWarning(pick.Log, null);
                    progress?.Invoke(pick.Status);
                    return SermonInboxResult.Problem(pick.Kind, pick.Status, login.Address);
                }
                if (pick.SkippedLog.Length > 0) SimpleFileLogger.LogWarning(pick.SkippedLog, null);
                MimeMessage chosen = messages[pick.Index];
                // Recorded only after a successful pick, and before the result is returned.
                Remember(chosen, pick.Body);
                return new SermonInboxResult
                {
                    Found = true,
                    Kind = SermonReadKind.Found,
                    Body = pick.Body,
                    Title = pick.Title,
                    ServiceDate = pick.ServiceDate,
                    Received = pick.Received,
                    Mailbox = login.Address,
                    Message = chosen
                };
            }
            catch (MailKit.Security.AuthenticationException ex)
            {
                return Fail(login, SermonReadKind.SignInFailed, login.SignInFailedMessage, progress, ex);
            }
            catch (Exception ex)
            {
                // The password is removed from the exception text before it is shown or logged.
                string status = "Error retrieving email: " + FormsMailboxLogin.WithoutSecret(ex.Message, login.Password);
                return Fail(login, SermonReadKind.Failed, status, progress, ex);
            }
        }

        private static SermonInboxResult Fail(FormsMailboxLogin login, SermonReadKind kind, string status, Action<string> progress,
            Exception ex)
        {
            SimpleFileLogger.LogWarning(SermonEmailSelection.FailureLog(login.Address, login.Host, login.Port, ex), ex);
            progress?.Invoke(status);
            return SermonInboxResult.Problem(kind, status, login.Address);
        }

        /// <summary>
        /// Only an exact "Rejected" status excludes an email. If the lookup fails, the email is
        /// treated as not rejected and stays on offer.
        /// </summary>
        private static bool IsRejected(MimeMessage message)
        {
            try
            {
                string identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
                string status = PrineZoDatabase.Instance.WebsiteFormStatus(identity);
                return string.Equals(status, "Rejected", StringComparison.Ordinal);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Sermon email was not used. Sermon email approval could not be read. The email is still offered. Subject: " + (message.Subject ?? string.Empty), ex);
                return false;
            }
        }

        /// <summary>
        /// A failure to record is logged and swallowed, so the chosen email is still returned.
        /// </summary>
        private static void Remember(MimeMessage message, string body)
        {
            try { WebsiteFormIntake.SermonMayBeUsed(message, body); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Sermon email was not used. Sermon email approval could not be recorded. The email is still offered. Subject: " + (message.Subject ?? string.Empty), ex);
            }
        }
    }
}
