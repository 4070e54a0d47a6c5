/*
 * Sends generated files and clerk documents by email through Brevo, and turns each attempt into a
 * SendOutcome that both a dialog and the log can use. SendFiles is the hub: it parses the
 * recipient and picks a Reply-To from the signed-in person. It then sends a PowerPoint-and-PDF set
 * as two emails, shrinks or links an oversized single PowerPoint, or checks size, asks the person,
 * reads the files and sends once. Each nested SendFiles call turns off the route that made it, so
 * the nesting ends. Other helpers check sender identity, set message headers, label MIME types,
 * redact SMTP transcripts and find queue ids.
 */
using MimeKit;
using MimeKit.Utils;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>Emails files made by ministry screens through Brevo.</summary>
    public static class MinistryOutboundMail
    {
        /// <summary>
        /// Threshold for the large-attachment warning and prompt: 20 × 1024 × 1024 = 20,971,520
        /// bytes. A total exactly equal to it still counts as small, because SizeWarning only warns
        /// when the bytes exceed it.
        /// </summary>
        public const long LargeAttachmentBytes = 20L * 1024 * 1024;

        /// <summary>Describes the route a message takes when a person's own address is the recipient.</summary>
        public const string MyEmailRoute = "My email changes only the recipient. LorleVel still sends through Brevo from the same verified sender as error reports. It does not use a second account or a relay.";

        /// <summary>The part after @ in a mailbox, or an empty string.</summary>
        public static string DomainOf(string mailbox)
        {
            string value = (mailbox ?? string.Empty).Trim();
            int at = value.LastIndexOf('@');
            // No @ (at is -1), or an @ as the last character ("name@", where at equals Length -
            // 1), leaves no domain, so empty is returned instead of taking a substring past the
            // end.
            if (at < 0 || at >= value.Length - 1)
            {
                return string.Empty;
            }
            return value.Substring(at + 1);
        }

        /// <summary>Validates the From, To and Reply-To addresses before a message is composed.</summary>
        public static bool TryIdentity(string ministryEmail, string smtpUser, string recipient, string replyToRaw, out string from, out string to, out string replyTo, out string error)
        {
            // The outputs start empty because out parameters must be assigned before every return.
            from = string.Empty;
            to = string.Empty;
            replyTo = string.Empty;

            // The verified sender comes from CalendarMailDelivery, which also sets error when it
            // refuses; that error is returned unchanged.
            if (!CalendarMailDelivery.TryVerifiedFrom(ministryEmail, smtpUser, out from, out error))
            {
                return false;
            }
            string fromDomain = DomainOf(from);
            string userDomain = DomainOf(smtpUser);
            if (fromDomain.Length == 0 || fromDomain.IndexOf('.') < 0 || !string.Equals(fromDomain, userDomain, StringComparison.OrdinalIgnoreCase))
            {
                from = string.Empty;
                error = "The From address is not a mailbox on the authenticated domain, so the message was not sent.";
                return false;
            }
            // The recipient is checked only after the sender, so a bad From is the error reported
            // even when the recipient is also bad.
            if (!CalendarMailDelivery.TryRecipient(recipient, out to, out error))
            {
                from = string.Empty;
                return false;
            }
            string replyBox;
            string replyName;
            // Reply-To is optional: a blank or unparsable value leaves replyTo empty, and the
            // method still succeeds.
            if (CalendarMailDelivery.TryMailbox(replyToRaw, out replyBox, out replyName))
            {
                replyTo = replyBox;
            }
            // error was last set by TryRecipient, so it is cleared explicitly before reporting
            // success.
            error = string.Empty;
            return true;
        }

        /// <summary>Gives a file its media type, from its ending or else from the saved pair.</summary>
        public static void MimeForFile(string path, string mediaType, string mediaSubtype, out string type, out string subtype)
        {
            // The extension is lowercased with the invariant culture, so "Slides.PPTX" matches
            // ".pptx". A null path becomes empty and falls to the default branch.
            switch (Path.GetExtension(path ?? string.Empty).ToLowerInvariant())
            {
                case ".pptx":
                    type = "application";
                    subtype = "vnd.openxmlformats-officedocument.presentationml.presentation";
                    break;
                case ".ppt":
                    type = "application";
                    subtype = "vnd.ms-powerpoint";
                    break;
                case ".pdf":
                    type = "application";
                    subtype = "pdf";
                    break;
                case ".docx":
                    type = "application";
                    subtype = "vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;
                case ".doc":
                    type = "application";
                    subtype = "msword";
                    break;
                case ".xlsx":
                    type = "application";
                    subtype = "vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;
                case ".txt":
                    type = "text";
                    subtype = "plain";
                    break;
                // Unknown extensions fall back to the saved pair when both parts are non-empty and
                // free of slashes and whitespace. For example, ("text", "csv") for notes.csv gives
                // text/csv; otherwise the result is application/octet-stream.
                default:
                    if (IsMimeToken(mediaType) && IsMimeToken(mediaSubtype))
                    {
                        type = mediaType.Trim();
                        subtype = mediaSubtype.Trim();
                        // return rather than break skips the octet-stream assignment below and
                        // keeps the trimmed saved pair.
                        return;
                    }
                    type = "application";
                    subtype = "octet-stream";
                    break;
            }
        }

        /// <summary>
        /// Joins the resolved pair as "type/subtype". For example, "report.pdf" gives
        /// "application/pdf" whatever pair was saved. AttachmentNote uses it for the send log.
        /// </summary>
        public static string MimeLabel(string path, string mediaType, string mediaSubtype)
        {
            MimeForFile(path, mediaType, mediaSubtype, out string type, out string subtype);
            return type + "/" + subtype;
        }

        /// <summary>
        /// Sums the sizes of the files that exist right now. Blank or missing paths add nothing,
        /// and a null list gives 0. The total is a long, so several large files cannot overflow an
        /// int.
        /// </summary>
        public static long TotalFileBytes(IEnumerable<string> paths)
        {
            long total = 0;
            if (paths == null)
            {
                return 0;
            }
            foreach (string path in paths)
            {
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    continue;
                }
                total += new FileInfo(path).Length;
            }
            return total;
        }

        /// <summary>
        /// Builds the size list that BrevoMailSize uses for its limit checks, skipping blank or
        /// missing paths so they never count. A file is marked as PDF by a .pdf ending in any case,
        /// or by a saved subtype of pdf.
        /// </summary>
        private static List<BrevoMailSize.MailFileSize> FileSizes(IReadOnlyList<OutgoingFile> files)
        {
            List<BrevoMailSize.MailFileSize> sizes = new List<BrevoMailSize.MailFileSize>();
            if (files == null)
            {
                return sizes;
            }
            foreach (OutgoingFile file in files)
            {
                if (string.IsNullOrWhiteSpace(file.Path) || !File.Exists(file.Path))
                {
                    continue;
                }
                bool isPdf = file.Path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file.MediaSubtype, "pdf", StringComparison.OrdinalIgnoreCase);
                sizes.Add(new BrevoMailSize.MailFileSize(Path.GetFileName(file.Path), new FileInfo(file.Path).Length, isPdf));
            }
            return sizes;
        }

        /// <summary>A note for a message whose attachments are larger than about 20 MB.</summary>
        public static string SizeWarning(long bytes)
        {
            // Only totals strictly above LargeAttachmentBytes produce a warning. An empty string
            // means no warning, and callers test its Length.
            if (bytes <= LargeAttachmentBytes)
            {
                return string.Empty;
            }
            // Bytes are shown in mebibytes (1024 × 1024) with one decimal, in the invariant
            // culture. For example, 25,000,000 bytes gives 25000000 / 1048576 = 23.84, shown as
            // "23.8".
            string mb = (bytes / 1048576.0).ToString("0.0", CultureInfo.InvariantCulture);
            return "The attachments are " + mb + " MB. Gmail and other providers often reject mail larger than about 20 MB.";
        }

        /// <summary>True when the message is small enough, or when the person asks to go ahead anyway.</summary>
        public static bool PersonAllowsLargeAttachments(long bytes)
        {
            // The warning text doubles as the test: empty means the total is within the limit, and
            // no prompt is shown.
            string warning = SizeWarning(bytes);
            if (warning.Length == 0)
            {
                return true;
            }
            // Without a main window instance there is nobody to ask, so the send goes ahead.
            if (PrineZoMain.Instance == null)
            {
                return true;
            }
            string answer = PrineZoMain.Instance.PromptForResponse("Large attachment", warning + " Send anyway?",
                "Send", false, string.Empty, "Cancel", false);
            // Only the exact button text "Send", compared ordinally, allows the send; any other
            // answer counts as a refusal.
            return string.Equals(answer, "Send", StringComparison.Ordinal);
        }

        /// <summary>The headers that decide who the message appears to be from, who it goes to, and where a reply lands.</summary>
        public static void ApplyDeliveryHeaders(MimeMessage message, string displayName, string from, string to, string replyTo, DateTimeOffset sentAt)
        {
            // One mailbox object serves as both From and Sender, so the two headers always match.
            // A null display name becomes empty.
            MailboxAddress sender = new MailboxAddress(displayName ?? string.Empty, from);
            // Each address list is cleared before adding, so calling this again on the same
            // message replaces the addresses instead of adding to them.
            message.From.Clear();
            message.From.Add(sender);
            message.Sender = sender;
            message.To.Clear();
            message.To.Add(new MailboxAddress(string.Empty, to));
            message.ReplyTo.Clear();
            // A blank replyTo leaves Reply-To empty after the clear, so replies go to the From
            // address.
            if (!string.IsNullOrWhiteSpace(replyTo))
            {
                message.ReplyTo.Add(new MailboxAddress(string.Empty, replyTo));
            }
            message.Date = sentAt;
            // The Message-Id is generated with the From domain found by DomainOf, so each id names
            // the sending domain.
            message.MessageId = MimeUtils.GenerateMessageId(DomainOf(from));
        }

        /// <summary>Removes the password, the login and attachment data from an SMTP conversation.</summary>
        public static string RedactTranscript(string transcript, string password, string user)
        {
            // Secrets are replaced before any line parsing, so a password that appears anywhere in
            // the text, even in a server reply, becomes [redacted].
            string text = ReplaceSecret(transcript ?? string.Empty, password);
            if (!string.IsNullOrEmpty(password))
            {
                // A non-empty password is also removed in its Base64 form and in SASL PLAIN form,
                // which is Base64 of NUL, user, NUL, password. UTF-8 and ASCII are both tried
                // because they give different bytes, and so different Base64, when the password or
                // user holds non-ASCII characters. A null user is treated as empty.
                text = ReplaceSecret(text, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password)));
                string plainUser = user ?? string.Empty;
                text = ReplaceSecret(text, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes('\0' + plainUser + '\0' + password)));
                text = ReplaceSecret(text, Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes('\0' + plainUser + '\0' + password)));
            }

            List<string> lines = new List<string>();
            // State for the line-by-line pass. authPromptPending means the next bare client token
            // is treated as a credential. inData, dataHeadersDone and attachmentMarked track the
            // message body between DATA and the lone dot.
            bool authPromptPending = false;
            bool inData = false;
            bool dataHeadersDone = false;
            bool attachmentMarked = false;

            // CRLF and lone CR are turned into LF first, so one Split handles every line ending;
            // the result is joined back with Environment.NewLine.
            string normalized = text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
            foreach (string rawLine in normalized.Split('\n'))
            {
                string line = rawLine;
                // An AUTH line keeps its first three words and hides the rest, so "C: AUTH PLAIN
                // abc123" becomes "C: AUTH PLAIN [redacted]". With fewer than four words, such as
                // "C: AUTH LOGIN", the line is kept, and the answers that follow are caught by the
                // prompt rule.
                if (line.StartsWith("C: AUTH", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = line.Split(' ');
                    line = parts.Length >= 4 ? parts[0] + ' ' + parts[1] + ' ' + parts[2] + " [redacted]" : line;
                    authPromptPending = true;
                    inData = false;
                    lines.Add(line);
                    continue;
                }
                // A server line containing 334 anywhere marks that the server is asking for a
                // credential, so the next bare client token is hidden.
                if (line.StartsWith("S: ", StringComparison.Ordinal) && line.Contains("334", StringComparison.Ordinal))
                {
                    authPromptPending = true;
                    lines.Add(line);
                    continue;
                }
                if (authPromptPending && line.StartsWith("C: ", StringComparison.Ordinal))
                {
                    // A client reply is hidden when it is one word and not a known SMTP verb.
                    // Example: after a 334 prompt, "C: abc123" becomes "C: [redacted]", while "C:
                    // QUIT" clears the pending state and is kept. The state stays set after a
                    // hidden reply, so a second answer is hidden as well.
                    string candidate = line.Substring(3).Trim();
                    if (candidate.Length > 0 && candidate.IndexOf(' ') < 0 && !IsSmtpCommand(candidate))
                    {
                        lines.Add("C: [redacted]");
                        continue;
                    }
                    authPromptPending = false;
                }
                // DATA starts a message body. Header lines are kept until the first empty client
                // line; after that, long Base64 lines are collapsed.
                if (line.StartsWith("C: DATA", StringComparison.OrdinalIgnoreCase))
                {
                    inData = true;
                    dataHeadersDone = false;
                    attachmentMarked = false;
                    lines.Add(line);
                    continue;
                }
                // A client line holding only a dot ends the body, as in SMTP, and later lines are
                // handled normally again.
                if (inData && line == "C: .")
                {
                    inData = false;
                    lines.Add(line);
                    continue;
                }
                if (inData && line.StartsWith("C: ", StringComparison.Ordinal))
                {
                    string payload = line.Length > 3 ? line.Substring(3) : string.Empty;
                    // Before the blank line every header line is kept, so long encoded header
                    // values are never mistaken for attachment data.
                    if (!dataHeadersDone)
                    {
                        if (payload.Length == 0)
                        {
                            dataHeadersDone = true;
                        }
                        lines.Add(line);
                        continue;
                    }
                    // After the headers, Base64-looking lines are dropped and replaced by one
                    // marker per DATA block. attachmentMarked stops repeat markers, even when text
                    // lines come between two attachments.
                    if (IsBase64Payload(payload))
                    {
                        if (!attachmentMarked)
                        {
                            lines.Add("C: [attachment data omitted]");
                            attachmentMarked = true;
                        }
                        continue;
                    }
                    lines.Add(line);
                    continue;
                }
                // Server replies and all other lines pass through unchanged, apart from the secret
                // replacement done earlier.
                lines.Add(line);
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>The last queue id a server reported in the conversation.</summary>
        public static string LastQueueId(string text)
        {
            // Finds every case-insensitive "OK id=" and hands the text from that point on to
            // CalendarMailDelivery.ServerId. The last non-empty id wins, so when two messages were
            // accepted the second id is returned.
            string value = text ?? string.Empty;
            string last = string.Empty;
            int index = 0;
            while (index < value.Length)
            {
                int at = value.IndexOf("OK id=", index, StringComparison.OrdinalIgnoreCase);
                if (at < 0)
                {
                    break;
                }
                string id = CalendarMailDelivery.ServerId(value.Substring(at));
                if (id.Length > 0)
                {
                    last = id;
                }
                // Moving past the matched marker guarantees progress, so the loop always ends. A
                // null or empty text returns empty.
                index = at + "OK id=".Length;
            }
            return last;
        }

        /// <summary>Sends a test message with no attachment.</summary>
        public static SendOutcome SendTest(string recipient)
        {
            // Goes through SendFiles with an empty file list and every option on.
            return SendFiles("Test email", recipient, "LorleVel test email",
                "This is a LorleVel test message with no attachment.",
                Array.Empty<OutgoingFile>(), askAboutLargeAttachments: true, allowPairSplit: true, allowLargePowerPoint: true);
        }

        /// <summary>A test that also sends a small attachment, so a limit on mixed content shows before a person is caught out.</summary>
        public static SettingsTestResult SendSettingsProbe(string recipient)
        {
            SendOutcome plain = SendTest(recipient);
            // When the plain message was refused because of the sender, the attachment test is not
            // attempted. It is reported as not sent, carrying the plain result's text, recipient
            // and From.
            if (!plain.Accepted && BrevoEmail.IsSenderRefusal(plain.UserText))
            {
                SendOutcome skipped = new SendOutcome
                {
                    UserText = "The message with an attachment was not sent. " + plain.UserText,
                    Recipient = plain.Recipient,
                    From = plain.From
                };
                return new SettingsTestResult(plain, skipped);
            }
            // A GUID in "N" form gives each run its own temp file name, so two tests cannot
            // overwrite each other's attachment.
            string path = Path.Combine(Path.GetTempPath(), "lorlevel-mail-test-" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                File.WriteAllText(path, "LorleVel mail test attachment." + Environment.NewLine);
                // The second send carries a small file marked text/plain, so a refusal of messages
                // with attachments shows up during the test.
                SendOutcome withAttachment = SendFiles("Mail settings test", recipient,
                    "LorleVel test email with an attachment",
                    "This LorleVel test message has a small text attachment.",
                    new[] { new OutgoingFile(path, "text", "plain") },
                    askAboutLargeAttachments: true, allowPairSplit: true, allowLargePowerPoint: true);
                return new SettingsTestResult(plain, withAttachment);
            }
            finally
            {
                // The temp file is removed whether the send succeeded or threw. A failed delete is
                // logged and swallowed, so cleanup never replaces the test result.
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (Exception cleanupException)
                {
                    SimpleFileLogger.LogInfo("The mail test attachment was left in the temp folder. " + cleanupException.Message);
                }
            }
        }

        /// <summary>
        /// Runs SendFiles on the thread pool with its default options: large attachments are asked
        /// about, and the PowerPoint routes stay on.
        /// </summary>
        public static Task<SendOutcome> SendFilesAsync(string kind, string recipient, string subject, string textBody, IReadOnlyList<OutgoingFile> files)
        {
            return Task.Run(() => SendFiles(kind, recipient, subject, textBody, files));
        }

        /// <summary>Sends a church clerk document to the listed addresses, with copies, and replies going to the signed-in person.</summary>
        public static async Task<SendOutcome> SendClerkDocumentAsync(string subject, string textBody, IReadOnlyList<string> to, IReadOnlyList<string> copy, string fileName, byte[] bytes, string mimeType, IReadOnlyList<ClerkDocumentFile> moreFiles = null)
        {
            // Three facts go to ClerkDocumentsAccess.MaySend: whether the user is an admin,
            // whether the developer screen is allowed, and whether there is Send access to
            // ClerkDocuments. A null user counts as neither admin nor developer. The check comes
            // before any input is validated.
            CurrentUser user = PrineZo.Security.UserContext.Current;
            if (!ClerkDocumentsAccess.MaySend(user?.IsAdmin ?? false, PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false), ScreenAccessRuntime.Has("ClerkDocuments", ScreenAccessLevel.Send)))
            {
                return new SendOutcome { UserText = Strings.Get("ClerkEmail_SendDenied") };
            }
            List<string> recipients = new List<string>();
            string bad;
            string badText;
            // Passing recipients as both the target and the already-list drops repeats inside To,
            // ignoring case. The first unparsable entry stops the send and is named in the result.
            if (!CollectMailboxes(to, recipients, recipients, out bad, out badText))
            {
                return new SendOutcome { UserText = badText, Recipient = bad };
            }
            // Blank entries are skipped, so a To list of only blanks reaches here with no
            // addresses.
            if (recipients.Count == 0)
            {
                return new SendOutcome { UserText = Strings.Get("ClerkEmail_NeedAddress") };
            }
            List<string> carbon = new List<string>();
            // Copies are checked against the To list, so an address in both To and Cc gets a
            // single To copy; repeats within the copy list are dropped too.
            if (!CollectMailboxes(copy, carbon, recipients, out bad, out badText))
            {
                return new SendOutcome { UserText = badText, Recipient = bad };
            }

            // A subject is required after trimming; the error result names the first To address.
            string theSubject = (subject ?? string.Empty).Trim();
            if (theSubject.Length == 0)
            {
                return new SendOutcome { UserText = Strings.Get("ClerkEmail_NeedSubject"), Recipient = recipients[0] };
            }
            // A null file body becomes an empty array. Unlike the extra files, the main attachment
            // is kept even when it is empty.
            byte[] data = bytes ?? Array.Empty<byte>();
            // One case-insensitive set is shared by every attachment, so UniqueCopyName sees each
            // name already used in this message.
            HashSet<string> usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string attachmentName = ClerkDocumentCatalog.UniqueCopyName(fileName, usedNames);
            List<BrevoAttachment> attachments = new List<BrevoAttachment> { new BrevoAttachment(attachmentName, data) };
            long totalBytes = data.Length;
            if (moreFiles != null)
            {
                foreach (ClerkDocumentFile extra in moreFiles)
                {
                    byte[] extraData = extra.Data ?? Array.Empty<byte>();
                    // Extra files with no bytes are skipped and add nothing to the total.
                    if (extraData.Length == 0)
                    {
                        continue;
                    }
                    string extraName = ClerkDocumentCatalog.UniqueCopyName(extra.FileName, usedNames);
                    attachments.Add(new BrevoAttachment(extraName, extraData));
                    totalBytes += extraData.Length;
                }
            }
            string replyBox;
            string replyName;
            // Reply-To is the signed-in person's mailbox when it can be read and parsed; otherwise
            // the message goes without one.
            string replyInbox = SignedInReplyTo();
            string replyTo = string.Empty;
            if (replyInbox.Length > 0 && CalendarMailDelivery.TryMailbox(replyInbox, out replyBox, out replyName))
            {
                replyTo = replyBox;
            }

            // The size note is computed from the bytes actually attached, extras included, and is
            // carried on every result below.
            string size = SizeWarning(totalBytes);
            // The main file counts as PDF by its final name or by a MIME type containing pdf.
            // Extras are judged by name only, since they have no type here.
            bool isPdf = attachmentName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) || (mimeType ?? string.Empty).Contains("pdf", StringComparison.OrdinalIgnoreCase);
            List<BrevoMailSize.MailFileSize> sizes = new List<BrevoMailSize.MailFileSize> { new BrevoMailSize.MailFileSize(attachmentName, data.Length, isPdf) };
            for (int index = 1; index < attachments.Count; index++)
            {
                BrevoAttachment extra = attachments[index];
                bool extraPdf = extra.Name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
                sizes.Add(new BrevoMailSize.MailFileSize(extra.Name, extra.Bytes.Length, extraPdf));
            }
            string blocked;
            // Brevo size limits are checked before sending. A blocked message returns the reason
            // with no send attempted.
            if (BrevoMailSize.TryBlock(theSubject, textBody, sizes, out blocked))
            {
                return new SendOutcome { UserText = blocked, Recipient = string.Join(", ", recipients), ReplyTo = replyTo, SizeWarning = size };
            }

            BrevoSendResult result;
            try
            {
                // An empty Reply-To and an empty copy list are passed as null.
                // ConfigureAwait(false) lets the rest of the method run without returning to the
                // caller's context.
                result = await BrevoEmail.Instance.SendAsync(theSubject, recipients, textBody ?? string.Empty, false, attachments, replyTo.Length == 0 ? null : replyTo, null, carbon.Count == 0 ? null : carbon).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Any exception is logged with its details; the person sees only the general
                // failure text.
                SimpleFileLogger.LogError("Church Clerk email was not sent.", exception);
                return new SendOutcome { UserText = Strings.Get("ClerkEmail_SendFailed"), Recipient = string.Join(", ", recipients), ReplyTo = replyTo, SizeWarning = size };
            }

            string theRecipient = string.Join(", ", recipients);
            // A queued result is reported before acceptance is checked, and counts as waiting
            // rather than failed.
            if (result.Queued)
            {
                SimpleFileLogger.LogInfo("Church Clerk email is waiting to send. To: " + theRecipient + (string.IsNullOrWhiteSpace(result.Detail) ? string.Empty : " " + result.Detail.Trim()));
                string queuedWords = Strings.Get("ClerkEmail_Queued");
                return new SendOutcome { Queued = true, UserText = queuedWords, From = result.FromEmail ?? string.Empty, ReplyTo = replyTo, Recipient = theRecipient, SizeWarning = size };
            }
            string messageId = result.MessageId ?? string.Empty;
            string fromEmail = result.FromEmail ?? string.Empty;
            // Brevo's detail goes only to the log; the person sees the general failure text.
            if (!result.Accepted)
            {
                SimpleFileLogger.LogInfo("Church Clerk email was not accepted. To: " + theRecipient + " From: " + fromEmail + " Reply-To: " + (replyTo.Length == 0 ? "(none)" : replyTo) + (string.IsNullOrWhiteSpace(result.Detail) ? string.Empty : " " + result.Detail.Trim()));
                return new SendOutcome { UserText = Strings.Get("ClerkEmail_SendFailed"), From = fromEmail, ReplyTo = replyTo, Recipient = theRecipient, SizeWarning = size };
            }
            SimpleFileLogger.LogInfo("Church Clerk email accepted by Brevo. To: " + theRecipient + " From: " + fromEmail + " Reply-To: " + (replyTo.Length == 0 ? "(none)" : replyTo) + " Message-Id: " + (messageId.Length == 0 ? "(none)" : messageId));
            // The id is inserted by a literal replace of {0}, so other braces in the localized
            // text cannot break formatting. Without an id, the plain sent text is used.
            string sentWords = messageId.Length == 0 ? Strings.Get("ClerkEmail_SentPlain") : Strings.Get("ClerkEmail_Sent").Replace("{0}", messageId);
            return new SendOutcome { Accepted = true, UserText = sentWords, QueueId = messageId, MessageId = messageId, From = fromEmail, ReplyTo = replyTo, Recipient = theRecipient, SizeWarning = size };
        }

        /// <summary>
        /// Parses each non-blank entry into its mailbox and appends it to target unless target or
        /// already holds it, ignoring case. On the first bad entry it returns false with that
        /// entry, trimmed, and the localized error; entries added before it stay in target. A null
        /// source adds nothing and succeeds.
        /// </summary>
        private static bool CollectMailboxes(IReadOnlyList<string> source, List<string> target, IReadOnlyList<string> already, out string bad, out string badText)
        {
            bad = string.Empty;
            badText = string.Empty;
            if (source == null)
            {
                return true;
            }
            foreach (string item in source)
            {
                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }
                string box;
                string name;
                if (!CalendarMailDelivery.TryMailbox(item, out box, out name))
                {
                    bad = item.Trim();
                    badText = Strings.Get("ClerkEmail_BadAddress").Replace("{0}", bad);
                    return false;
                }
                if (!HasMailbox(target, box) && !HasMailbox(already, box))
                {
                    target.Add(box);
                }
            }
            return true;
        }

        private static bool HasMailbox(IReadOnlyList<string> addresses, string mailbox)
        {
            foreach (string item in addresses)
            {
                if (string.Equals(item, mailbox, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queued wins over the other titles, so a message waiting to send shows the offline title.
        /// A null outcome, or one that was not accepted, gets failedTitle.
        /// </summary>
        public static string OutcomeTitle(SendOutcome outcome, string acceptedTitle, string failedTitle)
        {
            if (outcome != null && outcome.Queued)
            {
                return Strings.Offline_EmailTitle;
            }
            if (outcome == null || !outcome.Accepted)
            {
                return failedTitle;
            }
            return acceptedTitle;
        }

        /// <summary>
        /// The main send path, which returns an outcome in every case and catches read and send
        /// errors. The defaults ask about large files and allow the PowerPoint routes; nested calls
        /// turn off the route that led to them.
        /// </summary>
        public static SendOutcome SendFiles(string kind, string recipient, string subject, string textBody, IReadOnlyList<OutgoingFile> files, bool askAboutLargeAttachments = true, bool allowPairSplit = true, bool allowLargePowerPoint = true)
        {
            string to;
            // The signed-in address and the size note are read once up front, so the results below
            // can carry them.
            string signedIn = SignedInReplyTo();
            // A null file list is treated as no files.
            IReadOnlyList<OutgoingFile> sent = files ?? Array.Empty<OutgoingFile>();
            long bytes = TotalFileBytes(sent.Select(item => item.Path));
            string size = SizeWarning(bytes);

            // The recipient is parsed first. A bad address is logged with the kind and returned
            // with the recipient as typed, or empty when null.
            if (!CalendarMailDelivery.TryRecipient(recipient, out to, out string recipientError))
            {
                SimpleFileLogger.LogInfo((kind ?? "Email") + " was not sent. " + recipientError);
                return new SendOutcome { UserText = recipientError, Recipient = recipient ?? string.Empty };
            }

            // The reply reaches the person who made the run, but only when that address is a real mailbox.
            string replyTo = string.Empty;
            if (CalendarMailDelivery.TryMailbox(signedIn, out string replyBox, out string replyName))
            {
                replyTo = replyBox;
            }

            List<BrevoMailSize.MailFileSize> sizes = FileSizes(sent);
            // A PowerPoint-and-PDF pair always goes out as two emails, each with its own subject,
            // and SeparateOutcome merges the two results. The nested calls skip the prompt and
            // cannot split again, but they may still shrink or link a large PowerPoint.
            if (allowPairSplit && BrevoMailSize.IsPowerPointPdfPair(sizes))
            {
                string powerPointSubject = BrevoMailSize.PowerPointSubject(subject, Strings.Get("Brevo_SubjectPowerPoint"));
                string pdfSubject = BrevoMailSize.PdfSubject(subject, Strings.Get("Brevo_SubjectPdf"));
                // Example: the subject "Easter service" with the body "Easter service." matches
                // once the trailing dot is removed. The comparison is case-sensitive, so "easter
                // service" would not match.
                string theBody = textBody ?? string.Empty;
                // When the body only repeats the subject, each email uses its own subject as its body.
                bool bodyWasSubject = string.Equals(theBody.Trim().TrimEnd('.'), (subject ?? string.Empty).Trim(), StringComparison.Ordinal);
                SimpleFileLogger.LogInfo((kind ?? "Email") + " is sending the PowerPoint and the PDF as two emails. PowerPoint subject: " + powerPointSubject + " PDF subject: " + pdfSubject);
                SendOutcome powerPoint = SendFiles(kind ?? "Email", to, powerPointSubject, bodyWasSubject ? powerPointSubject : theBody, PowerPointAttachments(sent), false, allowPairSplit: false, allowLargePowerPoint: true);
                SendOutcome pdf = SendFiles(kind ?? "Email", to, pdfSubject, bodyWasSubject ? pdfSubject : theBody, PdfAttachments(sent), false, allowPairSplit: false, allowLargePowerPoint: true);
                // The merged outcome keeps the flags, text and ids from SeparateOutcome, but
                // always names the parsed recipient and the Reply-To chosen here.
                SendOutcome pair = SeparateOutcome(powerPoint, pdf);
                return new SendOutcome
                {
                    Accepted = pair.Accepted,
                    Declined = pair.Declined,
                    Queued = pair.Queued,
                    UserText = pair.UserText,
                    QueueId = pair.QueueId,
                    MessageId = pair.MessageId,
                    From = pair.From,
                    ReplyTo = replyTo,
                    Recipient = to,
                    SizeWarning = pair.SizeWarning
                };
            }
            // Otherwise BrevoMailSize may plan a split that sends only the parts that fit, and
            // split says which parts to send. Its log is redacted before it is written.
            if (allowPairSplit && BrevoMailSize.TryPlanPowerPointPdfSplit(subject, textBody, sizes, Strings.Get("Brevo_SubjectPowerPoint"), Strings.Get("Brevo_SubjectPdf"), out BrevoMailSize.PowerPointPdfSplit split))
            {
                SimpleFileLogger.LogInfo(ErrorReport.Redact(split.Log, null));
                SendOutcome powerPoint = null;
                SendOutcome pdf = null;
                // A part the plan leaves out is never sent, and its outcome stays null, which
                // PairSplitOutcome reads as not sent.
                if (split.SendPowerPoint)
                {
                    powerPoint = SendFiles(kind, to,
                        BrevoMailSize.SubjectWithSuffix(subject, Strings.Get("Brevo_SubjectPowerPoint")), textBody,
                        PowerPointAttachments(sent), false, allowPairSplit: false, allowLargePowerPoint: true);
                }
                if (split.SendPdf)
                {
                    pdf = SendFiles(kind, to,
                        BrevoMailSize.SubjectWithSuffix(subject, Strings.Get("Brevo_SubjectPdf")), textBody,
                        PdfAttachments(sent), false, allowPairSplit: false, allowLargePowerPoint: true);
                }
                SendOutcome pair = PairSplitOutcome(split.SendPowerPoint, split.SendPdf, powerPoint, pdf);
                // An empty recipient, for example when the plan sent neither part, is replaced
                // with the recipient and Reply-To from this call.
                if (pair.Recipient.Length == 0)
                {
                    return new SendOutcome
                    {
                        Accepted = pair.Accepted,
                        Declined = pair.Declined,
                        Queued = pair.Queued,
                        UserText = pair.UserText,
                        QueueId = pair.QueueId,
                        MessageId = pair.MessageId,
                        From = pair.From,
                        ReplyTo = replyTo,
                        Recipient = to,
                        SizeWarning = pair.SizeWarning
                    };
                }
                return pair;
            }
            // A single PowerPoint that OversizedFileLog reports on goes to the shrink-or-link
            // route instead of being blocked. A non-null log means too large, and null means it
            // fits.
            if (allowLargePowerPoint && sent.Count == 1 && BrevoMailSize.IsPowerPointName(sent[0].Path)
                && BrevoMailSize.OversizedFileLog(subject, textBody, sizes) != null)
            {
                return SendLargePowerPoint(kind ?? "Email", to, replyTo, subject, textBody ?? string.Empty, sent[0], sizes);
            }
            string bodyMessage;
            // Anything else over Brevo's limits is refused here with the reason text.
            if (BrevoMailSize.TryBlock(subject, textBody, sizes, out bodyMessage))
            {
                return new SendOutcome { UserText = bodyMessage, Recipient = to, ReplyTo = replyTo };
            }

            // Every file must still exist at send time. The first missing one stops the whole
            // send, and its path goes to the log.
            foreach (OutgoingFile file in sent)
            {
                if (string.IsNullOrWhiteSpace(file.Path) || !File.Exists(file.Path))
                {
                    string text = "An attachment is missing, so the message was not sent.";
                    SimpleFileLogger.LogInfo(text + " " + (file.Path ?? string.Empty));
                    return new SendOutcome { UserText = text, Recipient = to, ReplyTo = replyTo, SizeWarning = size };
                }
            }

            // The prompt comes after every check that needs no person, so nobody is asked about a
            // message that would be refused anyway. A refusal sets Declined and leaves UserText
            // empty.
            if (askAboutLargeAttachments && !PersonAllowsLargeAttachments(bytes))
            {
                SimpleFileLogger.LogInfo((kind ?? "Email") + " was not sent. " + size);
                return new SendOutcome { Declined = true, SizeWarning = size, Recipient = to, ReplyTo = replyTo };
            }

            // All files are read into memory before sending. If any read fails, nothing is sent
            // and the exception message is shown.
            List<BrevoAttachment> payload = new List<BrevoAttachment>();
            try
            {
                foreach (OutgoingFile file in sent)
                {
                    payload.Add(new BrevoAttachment(Path.GetFileName(file.Path), File.ReadAllBytes(file.Path)));
                }
            }
            catch (Exception exception)
            {
                string text = "An attachment could not be read, so the message was not sent. " + (exception.Message ?? string.Empty).Trim();
                SimpleFileLogger.LogInfo(text);
                return new SendOutcome { UserText = text, Recipient = to, ReplyTo = replyTo, SizeWarning = size };
            }

            BrevoSendResult result;
            try
            {
                // The async send starts on the thread pool while this thread blocks on GetResult,
                // so the send's continuations never need the blocked calling context.
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException.
                result = Task.Run(() => BrevoEmail.Instance.SendAsync(
                    subject,
                    new List<string> { to },
                    textBody ?? string.Empty,
                    false,
                    payload,
                    replyTo.Length == 0 ? null : replyTo)).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                // The innermost exception's message is shown; if it is blank, a fixed sentence is
                // used instead.
                string detail = exception.GetBaseException().Message;
                if (string.IsNullOrWhiteSpace(detail))
                {
                    detail = "The message was not sent.";
                }
                SimpleFileLogger.LogInfo((kind ?? "Email") + " was not sent. " + detail);
                return new SendOutcome { UserText = detail, Recipient = to, ReplyTo = replyTo, SizeWarning = size };
            }

            if (result.Queued)
            {
                // Queued mail uses Brevo's detail when there is one, and otherwise the standard
                // offline text.
                string queued = string.IsNullOrWhiteSpace(result.Detail) ? Strings.Offline_EmailQueued : result.Detail;
                SimpleFileLogger.LogInfo((kind ?? "Email") + " is waiting to send. To: " + to);
                return new SendOutcome
                {
                    Queued = true,
                    UserText = queued,
                    From = result.FromEmail ?? string.Empty,
                    ReplyTo = replyTo,
                    Recipient = to,
                    SizeWarning = size
                };
            }

            string messageId = result.MessageId ?? string.Empty;
            string fromEmail = result.FromEmail ?? string.Empty;
            // The log line lists each attachment's name, MIME type and size, the route text and,
            // on refusal, Brevo's detail, so one line shows how the message left.
            string attachmentNote = AttachmentNote(sent);
            string line = (kind ?? "Email").Trim() + (result.Accepted ? " accepted by Brevo." : " was not accepted.")
                + " To: " + to + " From: " + fromEmail + " Reply-To: " + (replyTo.Length == 0 ? "(none)" : replyTo)
                + " Message-Id: " + (messageId.Length == 0 ? "(none)" : messageId)
                + " Transport: Brevo API Route: " + MyEmailRoute + " Attachments: " + attachmentNote + (size.Length == 0 ? string.Empty : " " + size)
                + (result.Accepted ? string.Empty : " " + (result.Detail ?? string.Empty));
            SimpleFileLogger.LogInfo(line);

            // Acceptance by Brevo is reported as accepted, not as delivered.
            string userText = result.Accepted
                ? AcceptedText(messageId, size)
                : (string.IsNullOrWhiteSpace(result.Detail) ? "Brevo did not accept the message." : result.Detail);
            // QueueId and MessageId both hold Brevo's message id, so callers reading either one
            // get the same value.
            return new SendOutcome
            {
                Accepted = result.Accepted,
                UserText = userText,
                QueueId = messageId,
                MessageId = messageId,
                From = fromEmail,
                ReplyTo = replyTo,
                Recipient = to,
                SizeWarning = size
            };
        }

        /// <summary>Emails the same files to each address, one email each.</summary>
        public static SendOutcome SendToEach(string kind, IReadOnlyList<string> recipients, string subject, string textBody, IReadOnlyList<OutgoingFile> files)
        {
            // Addresses are parsed and deduplicated, ignoring case, before anything is sent. A bad
            // entry anywhere stops the run with nothing sent, and each mailbox gets at most one
            // email.
            List<string> boxes = new List<string>();
            if (recipients != null)
            {
                foreach (string entry in recipients)
                {
                    string value = (entry ?? string.Empty).Trim();
                    if (value.Length == 0)
                    {
                        continue;
                    }
                    string entryError;
                    if (!CalendarMailDelivery.TryRecipient(value, out string parsed, out entryError))
                    {
                        // A bad address stops the run and names that entry.
                        return new SendOutcome { UserText = entryError, Recipient = value };
                    }
                    if (!boxes.Exists(item => string.Equals(item, parsed, StringComparison.OrdinalIgnoreCase)))
                    {
                        boxes.Add(parsed);
                    }
                }
            }
            // Blank entries are skipped, so a list of only blanks gets the enter-an-address text.
            if (boxes.Count == 0)
            {
                return new SendOutcome { UserText = "Enter an email address." };
            }

            IReadOnlyList<OutgoingFile> sent = files ?? Array.Empty<OutgoingFile>();
            long bytes = TotalFileBytes(sent.Select(item => item.Path));
            List<BrevoMailSize.MailFileSize> sizes = FileSizes(sent);
            // Only whether a split is planned matters here. The plan itself is discarded, and each
            // SendFiles call plans again for its own recipient.
            bool split = BrevoMailSize.TryPlanPowerPointPdfSplit(subject, textBody, sizes, Strings.Get("Brevo_SubjectPowerPoint"), Strings.Get("Brevo_SubjectPdf"), out _);
            // A split send is measured per part, so the whole set is not measured here.
            if (!split && BrevoMailSize.TryBlock(subject, textBody, sizes, out string blocked))
            {
                return new SendOutcome { UserText = blocked, Recipient = string.Join(", ", boxes) };
            }
            // The person is asked once for the whole run, before any send, rather than once per
            // address.
            if (!split && !PersonAllowsLargeAttachments(bytes))
            {
                return new SendOutcome { Declined = true, SizeWarning = SizeWarning(bytes), Recipient = string.Join(", ", boxes) };
            }

            SendOutcome last = new SendOutcome();
            List<string> failed = new List<string>();
            int sentCount = 0;
            foreach (string box in boxes)
            {
                // Each address goes through SendFiles without the prompt; pair splitting and the
                // PowerPoint routes stay on.
                last = SendFiles(kind, box, subject, textBody, sent, false);
                // A declined send stops the run at once and returns that result, even when earlier
                // addresses were already sent.
                if (last.Declined)
                {
                    return last;
                }
                // Through Went, a queued message counts as sent.
                if (Went(last))
                {
                    sentCount++;
                }
                else
                {
                    failed.Add(box);
                }
            }
            // With no failures, the result is accepted and shows the last email's text. When there
            // were several addresses it is prefixed with the count, e.g. "Sent to 3 addresses.
            // ...".
            if (failed.Count == 0)
            {
                string allText = boxes.Count == 1
                    ? last.UserText
                    : "Sent to " + sentCount.ToString(CultureInfo.InvariantCulture) + " addresses. " + last.UserText;
                return new SendOutcome { Accepted = true, UserText = allText, Recipient = string.Join(", ", boxes), SizeWarning = last.SizeWarning, MessageId = last.MessageId, QueueId = last.QueueId, From = last.From, ReplyTo = last.ReplyTo };
            }
            return new SendOutcome
            {
                Accepted = false,
                UserText = "Sent to " + sentCount.ToString(CultureInfo.InvariantCulture) + ". Not sent to " + string.Join(", ", failed) + ". " + last.UserText,
                Recipient = string.Join(", ", boxes),
                SizeWarning = last.SizeWarning
            };
        }

        /// <summary>What a split send tells the person, once each part has been tried.</summary>
        public static SendOutcome PairSplitOutcome(bool sendPowerPoint, bool sendPdf, SendOutcome powerPoint, SendOutcome pdf)
        {
            // The text is chosen from which parts the plan allowed and which of those went. A part
            // went when it was accepted or queued and not declined.
            bool powerPointWent = Went(powerPoint);
            bool pdfWent = Went(pdf);
            string text;
            // In the caller, neither part is sent in this case, so both outcomes are null.
            if (!sendPowerPoint && !sendPdf)
            {
                text = Strings.Get("Brevo_BothFilesTooLarge");
            }
            else if (sendPowerPoint && !sendPdf)
            {
                // The failure text of the part that did not go fills the {0} slot of the localized
                // sentence.
                text = powerPointWent
                    ? Strings.Get("Brevo_PdfTooLargePowerPointSent")
                    : string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_PdfTooLargePowerPointNotSent"), Failure(powerPoint));
            }
            else if (!sendPowerPoint && sendPdf)
            {
                text = pdfWent
                    ? Strings.Get("Brevo_PowerPointTooLargePdfSent")
                    : string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_PowerPointTooLargePdfNotSent"), Failure(pdf));
            }
            else if (powerPointWent && pdfWent)
            {
                text = Strings.Get("Brevo_SentAsTwoEmails");
            }
            else if (powerPointWent)
            {
                text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_SplitPdfNotSent"), Failure(pdf));
            }
            else if (pdfWent)
            {
                text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_SplitPowerPointNotSent"), Failure(powerPoint));
            }
            else
            {
                // When both parts failed, their failure texts are joined unless they are
                // identical, so the same error appears only once.
                string failure = Failure(powerPoint);
                string pdfFailure = Failure(pdf);
                if (pdfFailure.Length > 0 && !string.Equals(pdfFailure, failure, StringComparison.Ordinal))
                {
                    failure = failure.Length == 0 ? pdfFailure : failure + " " + pdfFailure;
                }
                text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_SplitNeitherSent"), failure);
            }

            // Acceptance of either part outranks waiting. Queued is reported only when nothing was
            // accepted, and Declined only when nothing was accepted or queued.
            bool accepted = powerPoint?.Accepted == true || pdf?.Accepted == true;
            bool queued = powerPoint?.Queued == true || pdf?.Queued == true;
            // The offline sentence is added once, and only when nothing was accepted.
            if (queued && !accepted)
            {
                string waiting = Strings.Get("Offline_EmailQueued");
                if (!text.Contains(waiting, StringComparison.Ordinal))
                {
                    text = text.Trim() + " " + waiting;
                }
            }
            // Sender, Reply-To and recipient come from the PowerPoint outcome when there is one,
            // and otherwise from the PDF outcome. This result carries no size warning and no
            // notice.
            SendOutcome template = powerPoint ?? pdf;
            return new SendOutcome
            {
                Accepted = accepted,
                Declined = !accepted && !queued && (powerPoint?.Declined == true || pdf?.Declined == true),
                Queued = queued && !accepted,
                UserText = text.Trim(),
                QueueId = JoinIds(powerPoint?.QueueId, pdf?.QueueId),
                MessageId = JoinIds(powerPoint?.MessageId, pdf?.MessageId),
                From = template?.From ?? string.Empty,
                ReplyTo = template?.ReplyTo ?? string.Empty,
                Recipient = template?.Recipient ?? string.Empty
            };
        }

        /// <summary>
        /// Merges the results of a PowerPoint-and-PDF pair where both parts were tried, choosing
        /// the text by which parts went.
        /// </summary>
        public static SendOutcome SeparateOutcome(SendOutcome powerPoint, SendOutcome pdf)
        {
            bool powerPointWent = Went(powerPoint);
            bool pdfWent = Went(pdf);
            string text;
            if (powerPointWent && pdfWent)
            {
                text = Strings.Get("Brevo_SentSeparately");
            }
            else if (powerPointWent)
            {
                text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_SeparatePdfNotSent"), Failure(pdf));
            }
            else if (pdfWent)
            {
                text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_SeparatePowerPointNotSent"), Failure(powerPoint));
            }
            else
            {
                string failure = Failure(powerPoint);
                string pdfFailure = Failure(pdf);
                if (pdfFailure.Length > 0 && !string.Equals(pdfFailure, failure, StringComparison.Ordinal))
                {
                    failure = failure.Length == 0 ? pdfFailure : failure + " " + pdfFailure;
                }
                text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_SeparateNeitherSent"), failure);
            }

            // A notice from shrinking or linking the PowerPoint is appended when that part went,
            // so the person learns the file was changed or linked.
            string shrunk = (powerPoint?.Notice ?? string.Empty).Trim();
            if (powerPointWent && shrunk.Length > 0)
            {
                text = text.Trim() + " " + shrunk;
            }
            bool accepted = powerPoint?.Accepted == true || pdf?.Accepted == true;
            bool queued = powerPoint?.Queued == true || pdf?.Queued == true;
            // Unlike PairSplitOutcome, this adds the offline sentence when either part was queued,
            // even if the other was accepted.
            if (queued)
            {
                string waiting = Strings.Get("Offline_EmailQueued");
                if (!text.Contains(waiting, StringComparison.Ordinal))
                {
                    text = text.Trim() + " " + waiting;
                }
            }
            // The first non-empty size note is kept, preferring the PowerPoint part.
            string size = powerPoint?.SizeWarning ?? string.Empty;
            if (size.Length == 0)
            {
                size = pdf?.SizeWarning ?? string.Empty;
            }
            SendOutcome template = powerPoint ?? pdf;
            return new SendOutcome
            {
                Accepted = accepted,
                Declined = !accepted && !queued && (powerPoint?.Declined == true || pdf?.Declined == true),
                Queued = queued && !accepted,
                UserText = text.Trim(),
                QueueId = JoinIds(powerPoint?.QueueId, pdf?.QueueId),
                MessageId = JoinIds(powerPoint?.MessageId, pdf?.MessageId),
                From = template?.From ?? string.Empty,
                ReplyTo = template?.ReplyTo ?? string.Empty,
                Recipient = template?.Recipient ?? string.Empty,
                SizeWarning = size
            };
        }

        /// <summary>
        /// For a single oversized PowerPoint, it first shrinks the pictures in a copy and sends the
        /// copy if it now fits; otherwise it uploads the original and emails a link. The nested
        /// sends turn off splitting and this route, so they cannot come back here.
        /// </summary>
        private static SendOutcome SendLargePowerPoint(string kind, string to, string replyTo, string subject, string textBody, OutgoingFile file, IReadOnlyList<BrevoMailSize.MailFileSize> sizes)
        {
            // The oversize reason is redacted and logged, so the log explains why the file was
            // changed.
            string reason = BrevoMailSize.OversizedFileLog(subject, textBody, sizes) ?? string.Empty;
            SimpleFileLogger.LogInfo(ErrorReport.Redact(reason + Environment.NewLine + "Shrinking the pictures in an email copy of the PowerPoint.", null));

            // A failed shrink is logged as a warning, and the link route is tried.
            if (PowerPointEmailShrink.TryShrinkCopy(file.Path, out PowerPointEmailShrink.ShrinkResult shrunk, out string shrinkProblem))
            {
                try
                {
                    OutgoingFile copy = new OutgoingFile(shrunk.CopyPath, file.MediaType, file.MediaSubtype);
                    string body = JoinBody(textBody, Strings.Get("Brevo_PowerPointShrunkBody"));
                    // The copy is measured together with the longer body, because OversizedFileLog
                    // is given the body as well.
                    List<BrevoMailSize.MailFileSize> copySizes = FileSizes(new[] { copy });
                    bool fits = BrevoMailSize.OversizedFileLog(subject, body, copySizes) == null;
                    SimpleFileLogger.LogInfo(kind + " PowerPoint email copy. Original: " + file.Path
                        + " Before bytes: " + shrunk.BeforeBytes.ToString(CultureInfo.InvariantCulture)
                        + " After bytes: " + shrunk.AfterBytes.ToString(CultureInfo.InvariantCulture)
                        + " Pictures shrunk: " + shrunk.PicturesShrunk.ToString(CultureInfo.InvariantCulture)
                        + " Fits: " + (fits ? "True" : "False"));
                    // A copy that still does not fit is dropped, and the link route below is used.
                    if (fits)
                    {
                        SendOutcome sent = SendFiles(kind, to, subject, body, new[] { copy }, false, allowPairSplit: false, allowLargePowerPoint: false);
                        // A failed send of the shrunk copy is returned as it is; the link route is
                        // not tried after a send failure.
                        if (!Went(sent))
                        {
                            return sent;
                        }
                        // The notice gives the size before and after, in MegaBytes form, and
                        // WithNotice puts it in front of the result text.
                        string noticeText = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_PowerPointShrunk"), MegaBytes(shrunk.BeforeBytes), MegaBytes(shrunk.AfterBytes));
                        return WithNotice(sent, noticeText);
                    }
                }
                finally
                {
                    // The copy is deleted in every case. This is safe after a send because
                    // SendFiles reads the file fully before it returns.
                    PowerPointEmailShrink.DeleteCopy(shrunk.CopyPath);
                }
            }
            else
            {
                SimpleFileLogger.LogWarning(ErrorReport.Redact(shrinkProblem, null));
            }

            // On upload failure the person sees only the failure code inside the localized text;
            // the fuller words go to the log after redaction.
            if (!EmailFileLink.TryUpload(file.Path, out EmailFileLink.Link link, out string failureWords, out string failureCode))
            {
                SimpleFileLogger.LogWarning(ErrorReport.Redact(failureWords, null));
                return new SendOutcome { UserText = string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_PowerPointUploadFailed"), failureCode).Trim(), Recipient = to, ReplyTo = replyTo };
            }

            SimpleFileLogger.LogInfo(kind + " PowerPoint uploaded to the church website for an email link. File: " + file.Path + " Days: " + link.Days.ToString(CultureInfo.InvariantCulture));
            string linkBody = JoinBody(textBody, string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_PowerPointLinkBody"), link.Url, link.Days));
            // The link email has no attachment; its body carries link.Url and link.Days.
            SendOutcome sentLink = SendFiles(kind, to, subject, linkBody, Array.Empty<OutgoingFile>(), false, allowPairSplit: false, allowLargePowerPoint: false);
            if (!Went(sentLink))
            {
                return sentLink;
            }
            return WithNotice(sentLink, string.Format(CultureInfo.CurrentCulture, Strings.Get("Brevo_PowerPointLinked"), link.Days));
        }

        /// <summary>
        /// Trailing space is removed from the body and the note is trimmed, then the two are joined
        /// by one blank line with CRLF. Example: "See attached. " and "Link below" give "See
        /// attached.\r\n\r\nLink below". An empty note returns the body, and an empty body returns
        /// the note.
        /// </summary>
        public static string JoinBody(string body, string note)
        {
            string text = (body ?? string.Empty).TrimEnd();
            string extra = (note ?? string.Empty).Trim();
            if (extra.Length == 0)
            {
                return text;
            }
            if (text.Length != 0)
            {
                return text + "\r\n\r\n" + extra;
            }
            return extra;
        }

        /// <summary>
        /// Negative sizes show as 0.0 MB. It uses the current culture, so some locales show a
        /// decimal comma; 5,242,880 bytes gives "5.0 MB".
        /// </summary>
        public static string MegaBytes(long bytes)
        {
            return (Math.Max(0L, bytes) / 1048576.0).ToString("0.0", CultureInfo.CurrentCulture) + " MB";
        }

        /// <summary>
        /// Copies every field, puts the notice in front of UserText and keeps it in Notice, where
        /// SeparateOutcome finds it.
        /// </summary>
        private static SendOutcome WithNotice(SendOutcome outcome, string notice)
        {
            return new SendOutcome
            {
                Accepted = outcome.Accepted,
                Declined = outcome.Declined,
                Queued = outcome.Queued,
                UserText = (notice + " " + outcome.UserText).Trim(),
                QueueId = outcome.QueueId,
                MessageId = outcome.MessageId,
                From = outcome.From,
                ReplyTo = outcome.ReplyTo,
                Recipient = outcome.Recipient,
                SizeWarning = outcome.SizeWarning,
                Transcript = outcome.Transcript,
                Notice = notice
            };
        }

        /// <summary>
        /// A null or declined outcome never counts; one that is accepted or queued does.
        /// </summary>
        private static bool Went(SendOutcome outcome)
        {
            return outcome != null && !outcome.Declined && (outcome.Accepted || outcome.Queued);
        }

        /// <summary>
        /// The trimmed user text of a part, or empty when the outcome is null.
        /// </summary>
        private static string Failure(SendOutcome outcome)
        {
            return (outcome?.UserText ?? string.Empty).Trim();
        }

        /// <summary>
        /// Joins two ids with "; ", dropping blanks and a repeat: ("a", "a") gives "a", ("", "b")
        /// gives "b", and ("a", "b") gives "a; b".
        /// </summary>
        private static string JoinIds(string first, string second)
        {
            string a = (first ?? string.Empty).Trim();
            string b = (second ?? string.Empty).Trim();
            if (a.Length == 0)
            {
                return b;
            }
            if (b.Length == 0 || string.Equals(a, b, StringComparison.Ordinal))
            {
                return a;
            }
            return a + "; " + b;
        }

        /// <summary>
        /// Keeps only the files BrevoMailSize names as PowerPoint, in their original order.
        /// </summary>
        private static List<OutgoingFile> PowerPointAttachments(IReadOnlyList<OutgoingFile> files)
        {
            List<OutgoingFile> result = new List<OutgoingFile>();
            foreach (OutgoingFile file in files)
            {
                if (BrevoMailSize.IsPowerPointName(file.Path))
                {
                    result.Add(file);
                }
            }
            return result;
        }

        /// <summary>
        /// PowerPoint files are excluded first, so no file can land in both the PowerPoint and PDF
        /// emails. A PDF is matched by its ending or by its saved subtype.
        /// </summary>
        private static List<OutgoingFile> PdfAttachments(IReadOnlyList<OutgoingFile> files)
        {
            List<OutgoingFile> result = new List<OutgoingFile>();
            foreach (OutgoingFile file in files)
            {
                if (BrevoMailSize.IsPowerPointName(file.Path))
                {
                    continue;
                }
                if (file.Path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file.MediaSubtype, "pdf", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the accepted text. A blank id shows as (none), and a size note is appended when
        /// there is one.
        /// </summary>
        public static string AcceptedText(string messageId, string sizeWarning)
        {
            string id = string.IsNullOrWhiteSpace(messageId) ? "(none)" : messageId.Trim();
            string text = "Brevo accepted the message. Message id " + id + ". The same id is in today's LorleVel log.";
            if (!string.IsNullOrWhiteSpace(sizeWarning))
            {
                text += " " + sizeWarning.Trim();
            }
            return text;
        }

        /// <summary>
        /// Any error reading the signed-in email is logged and turned into an empty string, so the
        /// mail still goes, without Reply-To.
        /// </summary>
        private static string SignedInReplyTo()
        {
            try
            {
                return EmailPrefill.SignedInPersonEmail();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the signed-in person's email for Reply-To.", exception);
                return string.Empty;
            }
        }

        /// <summary>
        /// Summarises files as "name type/subtype N bytes", joined by "; ", e.g. "a.pdf
        /// application/pdf 1024 bytes". A missing file shows 0 bytes, and an empty list gives
        /// "(none)".
        /// </summary>
        private static string AttachmentNote(IReadOnlyList<OutgoingFile> files)
        {
            if (files.Count == 0)
            {
                return "(none)";
            }
            List<string> parts = new List<string>();
            foreach (OutgoingFile file in files)
            {
                long length = File.Exists(file.Path) ? new FileInfo(file.Path).Length : 0;
                parts.Add(Path.GetFileName(file.Path) + " " + MimeLabel(file.Path, file.MediaType, file.MediaSubtype) + " " + length.ToString(CultureInfo.InvariantCulture) + " bytes");
            }
            return string.Join("; ", parts);
        }

        /// <summary>
        /// Replaces every occurrence ordinally. A null or empty secret leaves the text as is, since
        /// string.Replace rejects an empty search string.
        /// </summary>
        private static string ReplaceSecret(string text, string secret)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(secret))
            {
                return text ?? string.Empty;
            }
            return text.Replace(secret, "[redacted]", StringComparison.Ordinal);
        }

        /// <summary>
        /// A token is accepted when, after trimming, it is non-empty and has no slash or
        /// whitespace: "vnd.ms-excel" passes, while "text/plain" and "" fail.
        /// </summary>
        private static bool IsMimeToken(string token)
        {
            string value = (token ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                return false;
            }
            foreach (char character in value)
            {
                if (character == '/' || char.IsWhiteSpace(character))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares the first word, ignoring case, with a fixed list of SMTP verbs. A client
        /// command after an AUTH prompt is therefore kept, while a bare token is hidden.
        /// </summary>
        private static bool IsSmtpCommand(string payload)
        {
            string value = (payload ?? string.Empty).Trim();
            int space = value.IndexOf(' ');
            if (space > 0)
            {
                value = value.Substring(0, space);
            }
            return value.Equals("EHLO", StringComparison.OrdinalIgnoreCase)
                || value.Equals("HELO", StringComparison.OrdinalIgnoreCase)
                || value.Equals("MAIL", StringComparison.OrdinalIgnoreCase)
                || value.Equals("RCPT", StringComparison.OrdinalIgnoreCase)
                || value.Equals("DATA", StringComparison.OrdinalIgnoreCase)
                || value.Equals("RSET", StringComparison.OrdinalIgnoreCase)
                || value.Equals("QUIT", StringComparison.OrdinalIgnoreCase)
                || value.Equals("STARTTLS", StringComparison.OrdinalIgnoreCase)
                || value.Equals("NOOP", StringComparison.OrdinalIgnoreCase)
                || value.Equals("VRFY", StringComparison.OrdinalIgnoreCase)
                || value.Equals("HELP", StringComparison.OrdinalIgnoreCase)
                || value.Equals("AUTH", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A line counts as Base64 data only when it has at least 40 characters and every one is a
        /// letter, a digit, +, / or =. Shorter lines are always kept.
        /// </summary>
        private static bool IsBase64Payload(string payload)
        {
            string value = (payload ?? string.Empty).Trim();
            if (value.Length < 40)
            {
                return false;
            }
            foreach (char character in value)
            {
                bool allowed = char.IsLetterOrDigit(character) || character == '+' || character == '/' || character == '=';
                if (!allowed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A file to attach, with its saved media pair; the constructor turns null values into
        /// empty strings.
        /// </summary>
        public readonly struct OutgoingFile
        {
            public OutgoingFile(string path, string mediaType, string mediaSubtype)
            {
                Path = path ?? string.Empty;
                MediaType = mediaType ?? string.Empty;
                MediaSubtype = mediaSubtype ?? string.Empty;
            }

            public string Path { get; }
            public string MediaType { get; }
            public string MediaSubtype { get; }
        }

        /// <summary>What happened, in a shape a dialog and the log can both use.</summary>
        public sealed class SendOutcome
        {
            /// <summary>
            /// Accepted means Brevo took the message, Queued means it is waiting to send, and
            /// Declined means the person refused the size prompt, or a merged part did. Properties
            /// are init-only, so outcomes are built once and copied to change them, as WithNotice
            /// does.
            /// </summary>
            public bool Accepted { get; init; }
            public bool Declined { get; init; }
            public bool Queued { get; init; }
            public string UserText { get; init; } = string.Empty;
            public string QueueId { get; init; } = string.Empty;
            public string MessageId { get; init; } = string.Empty;
            public string From { get; init; } = string.Empty;
            public string ReplyTo { get; init; } = string.Empty;
            public string Recipient { get; init; } = string.Empty;
            public string SizeWarning { get; init; } = string.Empty;
            public string Transcript { get; init; } = string.Empty;
            public string Notice { get; init; } = string.Empty;
        }

        /// <summary>The test with and without an attachment, shown together.</summary>
        public sealed class SettingsTestResult
        {
            /// <summary>
            /// Null results become empty outcomes, so UserText and Accepted never need null checks.
            /// </summary>
            public SettingsTestResult(SendOutcome plain, SendOutcome withAttachment)
            {
                Plain = plain ?? new SendOutcome();
                WithAttachment = withAttachment ?? new SendOutcome();
            }

            public SendOutcome Plain { get; }
            public SendOutcome WithAttachment { get; }

            public string UserText => "Small message: " + (Plain.UserText ?? string.Empty).Trim()
                + Environment.NewLine + Environment.NewLine
                + "With an attachment: " + (WithAttachment.UserText ?? string.Empty).Trim();

            /// <summary>
            /// Both sends must be accepted, so a queued or skipped attachment test makes the whole
            /// test not accepted.
            /// </summary>
            public bool Accepted => Plain.Accepted && WithAttachment.Accepted;
        }
    }
}
