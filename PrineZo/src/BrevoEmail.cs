/*
 * Sends transactional mail through Brevo's REST API and turns each outcome into a BrevoSendResult
 * instead of letting an exception escape. SendAsync runs a fixed chain of checks before it builds
 * a JSON payload and posts it: test run, recipients, API key, sender address, size, reachability,
 * and a sender check against Brevo's senders and domains lists. A send counts as accepted only
 * when Brevo returns a message id. When the network is down, the mail goes to MailOutbox instead
 * and the result is marked Queued. SendChurchNotificationAsync wraps SendAsync for callers that
 * want a bool and optional dialogs, and a static cache shared by all calls remembers one allowed
 * sender for ten minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace PrineZo
{
    /// <summary>
    /// Every field is static, so the Instance object and the static helpers share the same sender
    /// cache and the same constants.
    /// </summary>
    public class BrevoEmail
    {
        /// <summary>
        /// Set on the first read of Instance; nothing else assigns it.
        /// </summary>
        private static BrevoEmail _instance = null;
        private const string ApiUrl = "https://api.brevo.com/v3/smtp/email";
        /// <summary>
        /// Both list URLs ask for at most 50 rows from the first row, which is why ReadSenderStatus
        /// treats a senders list of 50 rows as possibly incomplete.
        /// </summary>
        private const string SendersUrl = "https://api.brevo.com/v3/senders?limit=50&offset=0";
        private const string DomainsUrl = "https://api.brevo.com/v3/senders/domains?limit=50&offset=0";
        /// <summary>Where the Brevo API key and sender addresses are set.</summary>
        public const string SettingsLocation = "App Settings > Accounts > Brevo";
        /// <summary>
        /// Lock for the four cache fields below; TryCachedAllowed and RememberAllowed touch them
        /// only inside this lock, so a check never sees an entry that is only half written.
        /// </summary>
        private static readonly object SenderCacheGate = new object();
        /// <summary>
        /// The one From address the cache covers; the cache holds a single entry, so storing a
        /// second address replaces the first.
        /// </summary>
        private static string _cachedFrom = string.Empty;
        /// <summary>
        /// Ordinal hash of the API key the cached answer was read with, so a changed key misses the
        /// cache without the key itself being kept in this field.
        /// </summary>
        private static int _cachedKeyHash;
        /// <summary>
        /// End of the ten-minute window set by RememberAllowed, compared against DateTime.UtcNow.
        /// </summary>
        private static DateTime _cachedUntilUtc;
        /// <summary>
        /// False until the first Allowed answer; only Allowed is ever stored, never Blocked or
        /// Unknown.
        /// </summary>
        private static bool _cachedAllowed;

        /// <summary>
        /// Creates the shared object lazily on the first read and returns that same object
        /// afterwards.
        /// </summary>
        public static BrevoEmail Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new BrevoEmail();
                return _instance;
            }
        }

        /// <summary>
        /// Read again on every access rather than stored, so each send uses whatever the tenant
        /// service returns at that moment.
        /// </summary>
        private static string FromEmail => ChurchTenantService.Instance.BrevoFromEmail;

        /// <summary>
        /// A null or blank value here is replaced by a fixed fallback name inside SendAsync.
        /// </summary>
        private static string FromName => ChurchTenantService.Instance.DisplayName;

        /// <summary>
        /// Returns a bool over SendAsync. It packs at most one attachment, always asks for offline
        /// queuing, and returns true for both an accepted and a queued mail. A caller that needs to
        /// tell these apart should pass failureDetail and test it with WasQueued.
        /// </summary>
        public async Task<bool> SendChurchNotificationAsync(
            string emailSubject,
            List<string> recipientEmails,
            string notificationBody,
            bool isHtml = false,
            bool showErrors = true,
            string attachmentName = null,
            byte[] attachmentBytes = null,
            string replyToEmail = null,
            string replyToName = null,
            ICollection<string> failureDetail = null,
            IReadOnlyList<string> copyTo = null,
            string textAlternative = null)
        {
            List<BrevoAttachment> attachments = new List<BrevoAttachment>();
            // An empty byte array counts as no attachment, so no empty attachment entry is built;
            // the name is passed even when it is null.
            if (attachmentBytes != null && attachmentBytes.Length > 0)
            {
                attachments.Add(new BrevoAttachment(attachmentName, attachmentBytes));
            }

            // The two nulls are tags and headers, and true is queueWhenOffline, so this path never
            // adds tracking fields and always falls back to the outbox when offline.
            BrevoSendResult result = await SendAsync(
                emailSubject,
                recipientEmails,
                notificationBody,
                isHtml,
                attachments,
                replyToEmail,
                replyToName,
                copyTo,
                null,
                null,
                true,
                textAlternative).ConfigureAwait(false);

            if (result.Accepted)
            {
                return true;
            }

            // Reached for queued and refused mail alike, so the collection also receives the
            // queued text; WasQueued depends on finding exactly that text here.
            failureDetail?.Add(result.Detail);

            if (result.Queued)
            {
                // A queued notice is still saved for an internet connection; report it as such.
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(result.Detail, Strings.Offline_EmailTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // True because the mail was kept for a later attempt, even though Brevo has not
                // received it yet.
                return true;
            }

            if (showErrors)
            {
                // A hard refusal: the dialog shows the same detail that went into failureDetail.
                OwnedDialog.ShowMessage(result.Detail, "Email not sent", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// True when a set of failure details includes a mail that was saved for later sending
        /// rather than a hard refusal. Lets a caller that still reports an attachment to the
        /// user say what actually happened.
        /// </summary>
        public static bool WasQueued(IEnumerable<string> details)
        {
            if (details == null)
            {
                return false;
            }

            // Matching is ordinal and exact, so a detail that only contains the queued text inside
            // a longer sentence does not count.
            foreach (string detail in details)
            {
                if (string.Equals(detail, Strings.Offline_EmailQueued, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends a Brevo transactional email and reports what actually happened, without showing
        /// a dialog.
        /// </summary>
        public async Task<BrevoSendResult> SendAsync(
            string subject,
            IReadOnlyList<string> recipients,
            string body,
            bool isHtml = false,
            IReadOnlyList<BrevoAttachment> attachments = null,
            string replyToEmail = null,
            string replyToName = null,
            IReadOnlyList<string> copyTo = null,
            IReadOnlyList<string> tags = null,
            IReadOnlyDictionary<string, string> headers = null,
            bool queueWhenOffline = true,
            string textAlternative = null)
        {
            // A demo never sends mail to a real person. Refuse before Brevo is reached.
            if (TestRun.IsActive)
            {
                // The refusal carries empty sender fields because the From address has not been
                // read at this point.
                string blocked = Strings.Get("TestRun_EmailBlocked");
                SimpleFileLogger.LogInfo(blocked);
                return Refuse(blocked, string.Empty, string.Empty);
            }

            // Recipients are checked before anything else so "no recipient" is always the same
            // answer, whether or not the rest of the setup is complete.
            JArray to = new JArray();
            if (recipients != null)
            {
                // Blank entries are skipped and the rest trimmed; a list holding one blank entry
                // and one padded address gives a to array with a single trimmed entry.
                foreach (string recipient in recipients)
                {
                    if (string.IsNullOrWhiteSpace(recipient))
                    {
                        continue;
                    }
                    to.Add(new JObject { ["email"] = recipient.Trim() });
                }
            }
            if (to.Count == 0)
            {
                return Refuse("At least one recipient is required.", string.Empty, string.Empty);
            }

            string apiKey = MelronorIntegrationDefaults.EffectiveBrevoApiKey;
            // An empty key ends the send with settings guidance before any network call is made.
            if (apiKey.Length == 0)
            {
                return Refuse(MissingKeyText(), string.Empty, string.Empty);
            }

            string fromEmail = (FromEmail ?? string.Empty).Trim();
            string fromName = (FromName ?? string.Empty).Trim();
            string _;
            // TryMailbox both checks and normalizes the address: on success fromEmail is replaced
            // by the mailbox it returns, and that form is what the sender check, the payload and
            // the log use.
            if (!CalendarMailDelivery.TryMailbox(fromEmail, out fromEmail, out _))
            {
                return Refuse(MissingSenderText(), fromEmail, fromName);
            }
            if (fromName.Length == 0)
            {
                // Fixed display name used when the tenant has none, so the sender object never
                // carries an empty name.
                fromName = "LorleVel";
            }

            // A mail over the size Brevo accepts would be refused, or lost to a mail client.
            // Stop it here rather than reporting a send that never happened.
            if (BrevoMailSize.TryBlock(subject, body, BrevoMailSize.FromAttachments(attachments), out string tooLarge))
            {
                // Size is judged before the offline check, so an oversize mail is never put in the
                // outbox only to fail again later.
                LogOutcome(false, to, fromEmail, string.Empty, tooLarge);
                return Refuse(tooLarge, fromEmail, fromName);
            }

            // Offline mail is queued before the sender check, which needs Brevo, so a queued mail
            // has not been checked against the senders list. With queueWhenOffline false the post
            // is still attempted here, and a network failure is handled in the catch block.
            if (queueWhenOffline && !InternetReachability.LooksOnline())
            {
                return QueueOrRefuse(
                    subject, recipients, body, isHtml, attachments, replyToEmail, replyToName,
                    copyTo, tags, headers, to, fromEmail, fromName, textAlternative);
            }

            // Only Blocked stops the send. Unknown, which comes from lists that could not be read
            // or do not settle the question, lets the post go ahead and leaves the final answer to
            // Brevo.
            BrevoSenderStatus sender = await ReadSenderAsync(apiKey, fromEmail).ConfigureAwait(false);
            if (sender == BrevoSenderStatus.Blocked)
            {
                string blockedSender = UnverifiedSenderText(fromEmail);
                LogOutcome(false, to, fromEmail, string.Empty, blockedSender);
                return Refuse(blockedSender, fromEmail, fromName);
            }

            JObject payload = new JObject
            {
                ["sender"] = new JObject { ["name"] = fromName, ["email"] = fromEmail },
                ["to"] = to,
                ["subject"] = subject ?? string.Empty
            };

            if (isHtml)
            {
                // HTML mail sends htmlContent and adds textContent only when a non-blank text
                // alternative is given.
                payload["htmlContent"] = body ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(textAlternative))
                {
                    // The readable version a plain-text mail client shows. Brevo stores the
                    // two and delivers them as one mail, not two.
                    payload["textContent"] = textAlternative;
                }
            }
            else
            {
                // Plain mail sends the body as textContent; textAlternative is ignored in this
                // branch.
                payload["textContent"] = body ?? string.Empty;
            }

            JArray attachmentArray = AttachmentArray(attachments);
            if (attachmentArray.Count > 0)
            {
                payload["attachment"] = attachmentArray;
            }

            // An empty or invalid reply-to address is dropped without refusing the mail, and a
            // reply-to name is only added next to a valid address.
            if (CalendarMailDelivery.TryMailbox(replyToEmail ?? string.Empty, out string replyToMailbox, out _))
            {
                JObject replyTo = new JObject { ["email"] = replyToMailbox };
                if (!string.IsNullOrWhiteSpace(replyToName))
                {
                    replyTo["name"] = replyToName.Trim();
                }
                payload["replyTo"] = replyTo;
            }

            // Copy addresses that repeat a main recipient are removed in CopyArray, so no one is
            // listed in both to and cc.
            JArray copyRecipients = CopyArray(copyTo, to);
            if (copyRecipients.Count > 0)
            {
                payload["cc"] = copyRecipients;
            }

            ApplyTrackingFields(payload, tags, headers);

            try
            {
                // A new client for each send with a 60-second timeout; a timeout surfaces as an
                // exception and is handled by the catch block below.
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ApiUrl))
                {
                    // TryAddWithoutValidation lets the custom api-key header through without
                    // HttpClient's header format checks.
                    request.Headers.TryAddWithoutValidation("api-key", apiKey);
                    request.Headers.TryAddWithoutValidation("accept", "application/json");
                    request.Content = new StringContent(payload.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        string responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // Both conditions are needed: a 2xx reply without a readable messageId is
                        // reported as not sent, so an accepted result always carries an id.
                        if (response.IsSuccessStatusCode && TryReadMessageId(responseBody, out string messageId))
                        {
                            // A full round trip succeeded, so InternetReachability is told the
                            // connection works.
                            InternetReachability.Remember(true);
                            string detail = "Brevo accepted the message. Message id " + messageId + ".";
                            LogOutcome(true, to, fromEmail, messageId, string.Empty);
                            return new BrevoSendResult
                            {
                                Accepted = true,
                                MessageId = messageId,
                                Detail = detail,
                                FromEmail = fromEmail,
                                FromName = fromName
                            };
                        }

                        // Separates a success status without an id from a real refusal, whose body
                        // PlainRejection turns into guidance.
                        string rejection = response.IsSuccessStatusCode
                            ? "Brevo did not return a message id, so the message was not counted as sent."
                            : PlainRejection(responseBody);
                        LogOutcome(false, to, fromEmail, string.Empty, rejection);
                        return Refuse(rejection, fromEmail, fromName);
                    }
                }
            }
            catch (Exception exception)
            {
                // Only exceptions InternetReachability classes as network failures lead to
                // queuing; any other exception becomes a not-sent detail carrying the exception
                // message.
                bool networkFailure = InternetReachability.IsNetworkFailure(exception);
                if (networkFailure)
                {
                    InternetReachability.Remember(false);
                    if (queueWhenOffline)
                    {
                        // The server could not be reached, so keep the mail rather than lose it.
                        return QueueOrRefuse(
                            subject, recipients, body, isHtml, attachments, replyToEmail, replyToName,
                            copyTo, tags, headers, to, fromEmail, fromName, textAlternative);
                    }
                }

                // With queuing turned off, a network failure still reports the queued text and
                // sets NetworkFailure, while Queued stays false.
                string detail = networkFailure
                    ? Strings.Offline_EmailQueued
                    : "The message was not sent. " + (exception.Message ?? string.Empty).Trim();
                LogOutcome(false, to, fromEmail, string.Empty, detail);
                return Refuse(detail, fromEmail, fromName, networkFailure);
            }
        }

        /// <summary>
        /// Saves the mail for a later attempt, and says so clearly.
        /// </summary>
        private static BrevoSendResult QueueOrRefuse(
            string subject,
            IReadOnlyList<string> recipients,
            string body,
            bool isHtml,
            IReadOnlyList<BrevoAttachment> attachments,
            string replyToEmail,
            string replyToName,
            IReadOnlyList<string> copyTo,
            IReadOnlyList<string> tags,
            IReadOnlyDictionary<string, string> headers,
            JArray to,
            string fromEmail,
            string fromName,
            string textAlternative = null)
        {
            // Copies each input into new lists and a new dictionary, so the saved mail holds its
            // own collections rather than the caller's. Recipients are filtered and trimmed like
            // the to array, but copy addresses, tags and headers are copied as given. TextBody is
            // kept only for HTML mail with a non-blank alternative, the same rule SendAsync uses.
            QueuedMail queued = new QueuedMail
            {
                Subject = subject ?? string.Empty,
                Recipients = recipients == null
                    ? new List<string>()
                    : recipients.Where(item => !string.IsNullOrWhiteSpace(item)).Select(item => item.Trim()).ToList(),
                Body = body ?? string.Empty,
                IsHtml = isHtml,
                TextBody = (isHtml && !string.IsNullOrWhiteSpace(textAlternative)) ? textAlternative : null,
                ReplyToEmail = replyToEmail,
                ReplyToName = replyToName,
                CopyTo = copyTo == null ? new List<string>() : copyTo.ToList(),
                Tags = tags == null ? new List<string>() : tags.ToList(),
                Headers = headers == null ? new Dictionary<string, string>() : headers.ToDictionary(pair => pair.Key, pair => pair.Value),
                Attachments = attachments == null ? new List<BrevoAttachment>() : attachments.ToList()
            };

            string text = Strings.Offline_EmailQueued;
            // When the outbox refuses the mail, a not-saved text is returned as a refusal
            // with NetworkFailure set. Callers must look at Queued, not only at the text, to know
            // if the mail was kept.
            if (MailOutbox.TryEnqueue(queued))
            {
                // Logged as not accepted because Brevo has not seen it; the result has Queued true
                // and Accepted false.
                LogOutcome(false, to, fromEmail, string.Empty, text);
                return new BrevoSendResult { Queued = true, Detail = text, FromEmail = fromEmail, FromName = fromName };
            }

            string notSaved = "The message was not sent, and it could not be saved for later sending.";
            LogOutcome(false, to, fromEmail, string.Empty, notSaved);
            // The outbox would not take the mail, so it is lost; NetworkFailure is set while
            // Queued stays false.
            return Refuse(notSaved, fromEmail, fromName, networkFailure: true);
        }

        /// <summary>
        /// Adds tags and headers that name and track the mail. Brevo uses the tags on a
        /// message to group delivery and bounce events, so a delivery problem can be traced
        /// back to what was sent.
        /// </summary>
        public static void ApplyTrackingFields(JObject payload, IReadOnlyList<string> tags, IReadOnlyDictionary<string, string> headers)
        {
            // Blank tags are dropped and the rest trimmed; if nothing remains, no tags key is
            // written, so an all-blank list leaves the payload unchanged.
            if (tags != null)
            {
                JArray tagArray = new JArray();
                foreach (string tag in tags)
                {
                    if (!string.IsNullOrWhiteSpace(tag))
                    {
                        tagArray.Add(tag.Trim());
                    }
                }
                if (tagArray.Count > 0)
                {
                    payload["tags"] = tagArray;
                }
            }

            if (headers != null)
            {
                JObject headerObject = new JObject();
                foreach (KeyValuePair<string, string> header in headers)
                {
                    // Headers with a blank name or a null value are skipped; if none remain, no
                    // headers key is added.
                    if (!string.IsNullOrWhiteSpace(header.Key) && header.Value != null)
                    {
                        headerObject[header.Key] = header.Value;
                    }
                }
                if (headerObject.Count > 0)
                {
                    payload["headers"] = headerObject;
                }
            }
        }

        /// <summary>
        /// Succeeds only when the body is a JSON object whose messageId is non-blank after
        /// trimming, and returns that trimmed id. An empty body, malformed JSON or a missing id all
        /// give false with messageId left empty.
        /// </summary>
        public static bool TryReadMessageId(string responseBody, out string messageId)
        {
            messageId = string.Empty;
            if (string.IsNullOrWhiteSpace(responseBody))
            {
                return false;
            }

            try
            {
                // Malformed input makes JObject.Parse throw a JsonReaderException, a kind of
                // JsonException, which is caught below.
                JObject response = JObject.Parse(responseBody);
                string id = (response["messageId"]?.ToString() ?? string.Empty).Trim();
                if (id.Length == 0)
                {
                    return false;
                }
                messageId = id;
                return true;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// The answer for a refusal, in words a person can act on.
        /// </summary>
        public static string PlainRejection(string responseBody)
        {
            // Brevo's own message is read once, then lowercased for the tests below while the
            // original casing is kept for display.
            string brevo = ReadBrevoMessage(responseBody);
            string lower = brevo.ToLowerInvariant();

            // Checked first, so a message such as "Sender is blocked" gets the blocked wording
            // even though it also mentions the sender. The order of the tests decides which advice
            // wins when more than one phrase matches.
            if (lower.Contains("blocked"))
            {
                return "Brevo blocked this message. The sender is not allowed to send. Open " +
                       SettingsLocation + ". In Brevo, open Senders and verify the From address, then try again. " +
                       "Brevo said: " + brevo;
            }

            if (IsInvalidSender(lower))
            {
                return "Brevo refused the sender. The From address is not a verified sender. Open " +
                       SettingsLocation + ". In Brevo, open Senders, verify that address, and authenticate the " +
                       "domain, then try again. Brevo said: " + brevo;
            }

            if (lower.Contains("not yet activated"))
            {
                return "Brevo has not activated sending for this account, so the message was not sent. " +
                       "Brevo said: " + brevo;
            }

            // An empty or unreadable body gives the short sentence with nothing appended.
            if (brevo.Length == 0)
            {
                return "Brevo did not accept the message.";
            }

            return "Brevo did not accept the message. " + brevo;
        }

        /// <summary>
        /// True when a not-sent detail is about the sender, not the message.
        /// </summary>
        public static bool IsSenderRefusal(string detail)
        {
            // The phrases match the texts built by UnverifiedSenderText and by the first two
            // branches of PlainRejection, once lowercased; rewording those texts needs the same
            // change here, or sender refusals stop being recognized.
            string lower = (detail ?? string.Empty).ToLowerInvariant();
            return lower.Contains("not a verified brevo sender")
                || lower.Contains("refused the sender")
                || lower.Contains("blocked this message")
                || lower.Contains("not allowed to send");
        }

        /// <summary>
        /// Reads the account's senders and domains and decides whether the From address may
        /// send.
        /// </summary>
        public static BrevoSenderStatus ReadSenderStatus(string fromEmail, string sendersBody, string domainsBody, out string reason)
        {
            reason = string.Empty;
            // An address that TryMailbox rejects is Blocked at once, without reading either list.
            if (!CalendarMailDelivery.TryMailbox(fromEmail ?? string.Empty, out string from, out _))
            {
                reason = UnverifiedSenderText(fromEmail ?? string.Empty);
                return BrevoSenderStatus.Blocked;
            }

            // A null, blank or non-JSON body, or one without the array, counts as unknown rather
            // than as an empty list; that difference later decides between Blocked and Unknown.
            bool sendersKnown = TryReadSenders(sendersBody, out List<(string Email, bool Active)> senders);
            bool domainsKnown = TryReadDomains(domainsBody, out List<(string Domain, bool Authenticated)> domains);

            bool matchingSender = false;
            bool matchingSenderCanSend = false;
            if (sendersKnown)
            {
                // Every matching row is visited, comparing addresses without regard to case; an
                // active row sets matchingSender and an inactive one sets matchingSenderCanSend.
                foreach ((string Email, bool Active) sender in senders)
                {
                    string email = sender.Email;
                    bool active = sender.Active;
                    if (!string.Equals(email, from, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (active)
                    {
                        matchingSender = true;
                    }
                    else
                    {
                        matchingSenderCanSend = true;
                    }
                }
            }

            // One active matching row is enough, even when an inactive duplicate of the same
            // address also appears.
            if (matchingSender)
            {
                return BrevoSenderStatus.Allowed;
            }

            // With no active sender row, an authenticated domain for the address can still allow
            // it.
            string domain = MinistryOutboundMail.DomainOf(from);
            bool domainAllowed = false;
            if (domainsKnown && domain.Length > 0)
            {
                foreach ((string Domain, bool Authenticated) entry in domains)
                {
                    string name = entry.Domain;
                    bool authenticated = entry.Authenticated;
                    // Only an authenticated row naming the same domain counts; an unauthenticated
                    // match is passed over and the loop keeps looking.
                    if (authenticated && string.Equals(name, domain, StringComparison.OrdinalIgnoreCase))
                    {
                        domainAllowed = true;
                        break;
                    }
                }
            }

            if (domainAllowed)
            {
                return BrevoSenderStatus.Allowed;
            }

            // The lists are cut off at 50 rows, so an address that is not in a full list may
            // still be verified.
            if (sendersKnown && senders.Count >= 50 && !matchingSenderCanSend)
            {
                // Example: 50 sender rows read, none matching the address, no authenticated
                // domain, so the result is Unknown. A matching inactive row skips this, because
                // the address was found and is not active.
                return BrevoSenderStatus.Unknown;
            }

            // Example: a 3-row senders list without the address plus a readable domains list
            // without its authenticated domain gives Blocked here, since
            // DomainCouldStillAllow(true) is false. If the domains body was null, the test fails
            // unless an inactive matching row exists, and the result falls through to Unknown.
            if (sendersKnown)
            {
                // Brevo answered and this address is not a verified sender.
                if (matchingSenderCanSend || !DomainCouldStillAllow(domainsKnown))
                {
                    reason = UnverifiedSenderText(from);
                    return BrevoSenderStatus.Blocked;
                }
            }

            if (sendersKnown && domainsKnown)
            {
                reason = UnverifiedSenderText(from);
                return BrevoSenderStatus.Blocked;
            }

            // Unknown covers lists that could not be read; SendAsync treats it as permission to
            // try the post.
            return BrevoSenderStatus.Unknown;
        }

        public static string MissingKeyText()
            => "No Brevo API key is set, so the message was not sent. Set it under " + SettingsLocation + ".";

        public static string MissingSenderText()
            => "No verified Brevo sender is set, so the message was not sent. Set Ministry Email or the church " +
               "Info address in App Settings. Then confirm that address is a verified sender under " + SettingsLocation + ".";

        public static string UnverifiedSenderText(string fromEmail)
        {
            string shown = (fromEmail ?? string.Empty).Trim();
            string prefix = shown.Length == 0 ? "The From address" : "The From address " + shown;
            return prefix + " is not a verified Brevo sender, so the message was not sent. Open " +
                   SettingsLocation + ". In Brevo, verify that sender or authenticate its domain. Brevo can " +
                   "accept mail from an unverified sender and then block it.";
        }

        /// <summary>
        /// True only when the domains list could not be read, so an authenticated domain might
        /// still exist.
        /// </summary>
        private static bool DomainCouldStillAllow(bool domainsKnown) => !domainsKnown;

        /// <summary>
        /// Reads Brevo's verified senders and domains with the same API key the send will
        /// use. An allowed answer is kept for a few minutes.
        /// </summary>
        private static async Task<BrevoSenderStatus> ReadSenderAsync(string apiKey, string fromEmail)
        {
            // A cached Allowed skips both GET calls; a Blocked or Unknown answer is always read
            // again on the next send.
            if (TryCachedAllowed(apiKey, fromEmail))
            {
                return BrevoSenderStatus.Allowed;
            }

            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                {
                    // The two GETs run one after the other on the same client, each under the
                    // 20-second timeout.
                    string senders = await GetJsonAsync(client, apiKey, SendersUrl).ConfigureAwait(false);
                    string domains = await GetJsonAsync(client, apiKey, DomainsUrl).ConfigureAwait(false);
                    // The reason is discarded; SendAsync builds its own refusal text with
                    // UnverifiedSenderText.
                    BrevoSenderStatus status = ReadSenderStatus(fromEmail, senders, domains, out string _);
                    if (status == BrevoSenderStatus.Allowed)
                    {
                        RememberAllowed(apiKey, fromEmail);
                    }
                    return status;
                }
            }
            catch (Exception exception)
            {
                // Any exception here, a timeout included, gives Unknown, so a failed check never
                // blocks a send by itself.
                SimpleFileLogger.LogInfo("Brevo sender check could not be read. " + (exception.Message ?? string.Empty).Trim());
                return BrevoSenderStatus.Unknown;
            }
        }

        private static async Task<string> GetJsonAsync(HttpClient client, string apiKey, string url)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.TryAddWithoutValidation("api-key", apiKey);
                request.Headers.TryAddWithoutValidation("accept", "application/json");
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // A non-success reply returns null, which TryArray treats as an unread list.
                    return response.IsSuccessStatusCode ? body : null;
                }
            }
        }

        private static bool TryCachedAllowed(string apiKey, string fromEmail)
        {
            lock (SenderCacheGate)
            {
                // All four must hold: a stored Allowed, the same address ignoring case, the same
                // ordinal key hash, and a current time before the expiry.
                return _cachedAllowed
                    && string.Equals(_cachedFrom, fromEmail, StringComparison.OrdinalIgnoreCase)
                    && _cachedKeyHash == apiKey.GetHashCode(StringComparison.Ordinal)
                    && DateTime.UtcNow < _cachedUntilUtc;
            }
        }

        private static void RememberAllowed(string apiKey, string fromEmail)
        {
            lock (SenderCacheGate)
            {
                _cachedAllowed = true;
                _cachedFrom = fromEmail;
                _cachedKeyHash = apiKey.GetHashCode(StringComparison.Ordinal);
                // Ten minutes from now; after that, the next send reads both lists again.
                _cachedUntilUtc = DateTime.UtcNow.AddMinutes(10);
            }
        }

        private static JArray AttachmentArray(IReadOnlyList<BrevoAttachment> attachments)
        {
            JArray array = new JArray();
            if (attachments == null)
            {
                return array;
            }

            foreach (BrevoAttachment attachment in attachments)
            {
                // Null or empty byte arrays are skipped; the remaining bytes are sent as Base64
                // text under the given name.
                if (attachment.Bytes == null || attachment.Bytes.Length == 0)
                {
                    continue;
                }
                array.Add(new JObject
                {
                    ["name"] = attachment.Name,
                    ["content"] = Convert.ToBase64String(attachment.Bytes)
                });
            }
            return array;
        }

        private static JArray CopyArray(IReadOnlyList<string> copyTo, JArray to)
        {
            JArray array = new JArray();
            if (copyTo == null)
            {
                return array;
            }

            // seen starts with every to address, so a copy address that repeats a recipient in any
            // letter case is dropped, and Add returning false also drops repeats within copyTo.
            // Example: a main recipient plus a copy list holding the same address in capitals and
            // one new address gives a cc array with only the new address.
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (JObject recipient in to)
            {
                string address = recipient["email"]?.ToString() ?? string.Empty;
                if (address.Length > 0)
                {
                    seen.Add(address);
                }
            }

            foreach (string candidate in copyTo)
            {
                // Invalid copy addresses are skipped silently, and the normalized mailbox from
                // TryMailbox is what gets compared and sent.
                if (!CalendarMailDelivery.TryMailbox(candidate ?? string.Empty, out string mailbox, out _)
                    || !seen.Add(mailbox))
                {
                    continue;
                }
                array.Add(new JObject { ["email"] = mailbox });
            }
            return array;
        }

        private static bool TryReadSenders(string body, out List<(string Email, bool Active)> senders)
        {
            senders = new List<(string Email, bool Active)>();
            // TryArray only sets rows when it returns true, so this null test is a second guard.
            if (!TryArray(body, "senders", out JArray rows) || rows == null)
            {
                return false;
            }

            foreach (JToken item in rows)
            {
                if (!(item is JObject row))
                {
                    continue;
                }

                // Rows that are not objects or have no email are skipped, but the list still
                // counts as read.
                string email = (row["email"]?.ToString() ?? string.Empty).Trim();
                if (email.Length == 0)
                {
                    continue;
                }

                bool active = IsTrue(row["active"]);
                senders.Add((email, active));
            }

            return true;
        }

        private static bool TryReadDomains(string body, out List<(string Domain, bool Authenticated)> domains)
        {
            domains = new List<(string Domain, bool Authenticated)>();
            if (!TryArray(body, "domains", out JArray rows) || rows == null)
            {
                return false;
            }

            foreach (JToken item in rows)
            {
                if (!(item is JObject row))
                {
                    continue;
                }

                // Reads domain_name and falls back to domain only when domain_name is absent from
                // the row.
                string name = (row["domain_name"]?.ToString() ?? row["domain"]?.ToString() ?? string.Empty).Trim();
                if (name.Length == 0)
                {
                    continue;
                }

                bool authenticated = IsTrue(row["authenticated"]);
                domains.Add((name, authenticated));
            }

            return true;
        }

        private static bool IsTrue(JToken token)
        {
            // Accepts several forms Brevo fields may take: true, any nonzero integer such as 2, or
            // the text "true" in any case or "1". Null, a missing token, false, 0 and text like
            // "yes" all give false.
            if (token == null || token.Type == JTokenType.Null)
            {
                return false;
            }
            if (token.Type == JTokenType.Boolean)
            {
                return token.Value<bool>();
            }
            if (token.Type == JTokenType.Integer)
            {
                return token.Value<long>() != 0;
            }
            string text = token.ToString().Trim();
            return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1";
        }

        private static bool TryArray(string body, string property, out JArray rows)
        {
            rows = null;
            if (string.IsNullOrWhiteSpace(body))
            {
                return false;
            }
            try
            {
                JObject root = JObject.Parse(body);
                // A JSON root that is an array makes JObject.Parse throw and is caught below; a
                // root object without the property, or with a non-array value, gives false.
                if (!(root[property] is JArray array))
                {
                    return false;
                }
                rows = array;
                return true;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }

        private static string ReadBrevoMessage(string responseBody)
        {
            string raw = (responseBody ?? string.Empty).Trim();
            if (raw.Length == 0)
            {
                return string.Empty;
            }

            try
            {
                JObject response = JObject.Parse(raw);
                // Prefers the human-readable message field and falls back to the short code field.
                string message = (response["message"]?.ToString() ?? string.Empty).Trim();
                if (message.Length == 0)
                {
                    // Brevo also returns a short status 'code' such as invalid_parameter.
                    message = (response["code"]?.ToString() ?? string.Empty).Trim();
                }
                return TrimForScreen(message);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                // A body that is not JSON, such as an HTML error page, is shown as raw text,
                // flattened and cut to size.
                return TrimForScreen(raw);
            }
        }

        private static string TrimForScreen(string text)
        {
            // Line breaks become spaces so the text stays on one line in dialogs and in the log.
            string clean = (text ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ').Trim();
            const int max = 400;
            // Example: a 450-character message keeps its first 400 characters, and any trailing
            // spaces are removed.
            return clean.Length <= max ? clean : clean.Substring(0, max).TrimEnd();
        }

        private static bool IsInvalidSender(string lower)
        {
            // Brevo answers these in more than one spelling.
            if (lower.Contains("invalid sender") || lower.Contains("sender email is not valid") || lower.Contains("sender is not valid"))
            {
                return true;
            }
            // The fallback needs "sender" plus one of the other phrases, so "the sender address is
            // unverified" matches but "address not valid" alone does not.
            return lower.Contains("sender") && (lower.Contains("not valid") || lower.Contains("not verified") || lower.Contains("unverified") || lower.Contains("invalid"));
        }

        private static BrevoSendResult Refuse(string detail, string fromEmail, string fromName, bool networkFailure = false)
        {
            // Null texts become empty strings, so callers can read Detail and the sender fields
            // without null checks; Queued keeps its default.
            return new BrevoSendResult
            {
                Accepted = false,
                Detail = detail ?? string.Empty,
                FromEmail = fromEmail ?? string.Empty,
                FromName = fromName ?? string.Empty,
                NetworkFailure = networkFailure
            };
        }

        private static void LogOutcome(bool accepted, JArray to, string fromEmail, string messageId, string detail)
        {
            try
            {
                List<string> addresses = new List<string>();
                foreach (JToken recipient in to)
                {
                    // Only the main recipients are listed in the log; cc addresses are not
                    // included.
                    string address = recipient["email"]?.ToString() ?? string.Empty;
                    if (address.Length > 0)
                    {
                        addresses.Add(address);
                    }
                }

                // Placeholder text stands in when there is no id, which includes every refusal and
                // queued mail.
                string trackingId = string.IsNullOrWhiteSpace(messageId) ? "(none)" : messageId.Trim();
                string line = (accepted ? "Email accepted by Brevo." : "Email was not accepted by Brevo."
                    ) + " To: " + string.Join(", ", addresses)
                    + " From: " + fromEmail
                    + " Message-Id: " + trackingId
                    + " Transport: Brevo API"
                    + (detail.Length == 0 ? string.Empty : " " + detail);
                // The whole line passes through ErrorReport.Redact with the secrets supplied by
                // ErrorReportMailer before it reaches the log.
                SimpleFileLogger.LogInfo(ErrorReport.Redact(line, ErrorReportMailer.SecretsForRedaction()));
            }
            catch
            {
                // Any failure while building or redacting the line, a null detail included, falls
                // back to a fixed line that names no addresses.
                SimpleFileLogger.LogInfo(accepted ? "Email accepted by Brevo." : "Email was not accepted by Brevo.");
            }
        }
    }
}
