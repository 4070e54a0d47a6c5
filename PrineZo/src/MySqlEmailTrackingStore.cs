/*
 * Stores email send tracking in MySQL: sends, their recipients, tracked links, clicks, suppressed
 * addresses, a single settings row, remembered event keys, and scheduled resends with their
 * per-recipient bodies. Every public member runs its work through Use, which takes a lock,
 * connects the shared database connection, creates any missing tables, runs the work and
 * disconnects; a failed connection or any exception thrown by the work turns into a fallback value
 * instead of an error. Send and recipient rows are written at send time. MarkSent, MarkFailed and
 * the provider and own-event paths then move recipient status and record opens and clicks, and
 * each event is first checked against its hashed dedupe key so a repeat is ignored. Report methods
 * load raw rows and pass them to EmailTrackingMath. A resend moves from scheduled to due and then
 * to finished or cancelled, and its stored bodies are deleted when it ends.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;
using LorleVel.HostedDb;

namespace PrineZo {
    // Mail send tracking.
    public sealed class MySqlEmailTrackingStore : IEmailTrackingStore {
        /// <summary>
        /// Serializes every Use call on this instance, because all work runs on the one shared
        /// PrineZoDatabase.MelronorConnection, which is connected and disconnected around each
        /// call.
        /// </summary>
        private readonly object _gate = new object();

        /// <summary>
        /// One row per send. Other tables refer to a send by its public_id string, with no foreign
        /// keys. parent_public_id is empty for an original send and holds the parent's id for a
        /// resend. Its default of '' lets Ensure add the column to an email_sends table that
        /// already has rows.
        /// </summary>
        public const string CreateSendsSql =
            "CREATE TABLE IF NOT EXISTS email_sends (" +
            "send_id INT AUTO_INCREMENT PRIMARY KEY, public_id VARCHAR(40) NOT NULL, " +
            "kind VARCHAR(32) NOT NULL, subject VARCHAR(500) NOT NULL, external_ref VARCHAR(120) NOT NULL, " +
            "created_utc DATETIME NOT NULL, tracking_mode VARCHAR(16) NOT NULL, " +
            "parent_public_id VARCHAR(40) NOT NULL DEFAULT '', " +
            "UNIQUE KEY uq_email_sends_public (public_id), KEY ix_email_sends_created (created_utc)) " +
            "ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// One row per recipient of a send. SaveRecipient starts each row as 'pending' with empty
        /// message_id and detail. The time columns stay NULL until MarkSent or an event fills them,
        /// and the counters start at 0. The message_id and email indexes serve the fallback lookups
        /// in Find.
        /// </summary>
        public const string CreateRecipientsSql =
            "CREATE TABLE IF NOT EXISTS email_send_recipients (" +
            "recipient_id INT AUTO_INCREMENT PRIMARY KEY, public_id VARCHAR(40) NOT NULL, " +
            "send_public_id VARCHAR(40) NOT NULL, person_id INT NULL, email VARCHAR(320) NOT NULL, " +
            "display_name VARCHAR(200) NOT NULL, message_id VARCHAR(180) NOT NULL, status VARCHAR(16) NOT NULL, " +
            "detail VARCHAR(300) NOT NULL, sent_utc DATETIME NULL, delivered_utc DATETIME NULL, " +
            "bounced_utc DATETIME NULL, opened TINYINT NOT NULL DEFAULT 0, open_count INT NOT NULL DEFAULT 0, " +
            "first_open_utc DATETIME NULL, last_open_utc DATETIME NULL, UNIQUE KEY uq_email_recip_public (public_id), " +
            "KEY ix_email_recip_send (send_public_id), KEY ix_email_recip_email (email), KEY ix_email_recip_message (message_id)) " +
            "ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// Tracked URLs of a send. NoteClick looks a URL up here when a click carries only a link
        /// id.
        /// </summary>
        public const string CreateLinksSql =
            "CREATE TABLE IF NOT EXISTS email_send_links (" +
            "link_id INT AUTO_INCREMENT PRIMARY KEY, public_id VARCHAR(40) NOT NULL, " +
            "send_public_id VARCHAR(40) NOT NULL, url VARCHAR(2000) NOT NULL, " +
            "UNIQUE KEY uq_email_link_public (public_id), KEY ix_email_link_send (send_public_id)) " +
            "ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// One row per click with no unique key, so every repeated click is counted. The URL is
        /// copied onto each click, so reports can read it without going back to email_send_links.
        /// </summary>
        public const string CreateClicksSql =
            "CREATE TABLE IF NOT EXISTS email_link_clicks (" +
            "click_id INT AUTO_INCREMENT PRIMARY KEY, send_public_id VARCHAR(40) NOT NULL, " +
            "recipient_public_id VARCHAR(40) NOT NULL, link_public_id VARCHAR(40) NOT NULL, url VARCHAR(2000) NOT NULL, " +
            "clicked_utc DATETIME NOT NULL, KEY ix_email_clicks_send (send_public_id), KEY ix_email_clicks_recip (recipient_public_id)) " +
            "ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// Keyed by the normalized address, so each address has at most one row; a repeat
        /// suppression overwrites its reason and time.
        /// </summary>
        public const string CreateSuppressionsSql =
            "CREATE TABLE IF NOT EXISTS email_suppressions (" +
            "email VARCHAR(320) NOT NULL PRIMARY KEY, reason VARCHAR(40) NOT NULL, suppressed_utc DATETIME NOT NULL) " +
            "ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// Holds a single row with id 1, which carries both the tracking switch and the
        /// link-signing secret.
        /// </summary>
        public const string CreateSettingsSql =
            "CREATE TABLE IF NOT EXISTS email_tracking_settings (id TINYINT NOT NULL PRIMARY KEY, " +
            "tracking_enabled TINYINT NOT NULL, secret VARCHAR(200) NOT NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// event_key holds the SHA-256 of a dedupe key as 64 hex characters (32 bytes), which
        /// exactly fills CHAR(64) whatever the length of the original key.
        /// </summary>
        public const string CreateEventsSql =
            "CREATE TABLE IF NOT EXISTS email_tracking_events (" +
            "event_key CHAR(64) NOT NULL PRIMARY KEY, received_utc DATETIME NOT NULL) " +
            "ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// send_public_id is the primary key, so an original send can have at most one schedule,
        /// whatever its status. The (status, due_utc) index matches the filter used in DueResends.
        /// </summary>
        public const string CreateResendsSql =
            "CREATE TABLE IF NOT EXISTS email_resend_schedules (" +
            "send_public_id VARCHAR(40) NOT NULL PRIMARY KEY, due_utc DATETIME NOT NULL, " +
            "audience VARCHAR(16) NOT NULL, subject VARCHAR(500) NOT NULL, status VARCHAR(16) NOT NULL, " +
            "resend_public_id VARCHAR(40) NOT NULL, created_utc DATETIME NOT NULL, " +
            "KEY ix_email_resend_due (status, due_utc)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// One stored body per recipient, keyed by recipient id. Rows exist only while a schedule
        /// is pending, because TryCancelResend and FinishResend delete them.
        /// </summary>
        public const string CreateResendBodiesSql =
            "CREATE TABLE IF NOT EXISTS email_resend_bodies (" +
            "recipient_public_id VARCHAR(40) NOT NULL PRIMARY KEY, send_public_id VARCHAR(40) NOT NULL, " +
            "is_html TINYINT NOT NULL, body MEDIUMTEXT NOT NULL, " +
            "KEY ix_email_resend_body_send (send_public_id)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// Reads the switch from the settings row. A missing row, a NULL value, or an unreachable
        /// database (fallback true) all count as enabled.
        /// </summary>
        public bool TrackingEnabled {
            get {
                return Use(c => {
                    using (var command = new MySqlCommand("SELECT tracking_enabled FROM email_tracking_settings WHERE id = 1", c)) {
                        var value = MemberFieldRead.Value(command);
                        // Treating no value as enabled means tracking is on before any settings
                        // row has been written.
                        return value == null || value == DBNull.Value || Convert.ToInt32(value) != 0;
                    }
                }, true);
            }
            set {
                Use(c => {
                    // ReadSecret runs first so the row exists with a real secret. If the row was
                    // missing, ReadSecret inserts it with tracking on, the insert below then hits
                    // the duplicate key, and only tracking_enabled is updated, so the secret is
                    // never replaced.
                    var secret = ReadSecret(c);
                    using (var command = new MySqlCommand(
                        "INSERT INTO email_tracking_settings (id, tracking_enabled, secret) VALUES (1, @enabled, @secret) " +
                        "ON DUPLICATE KEY UPDATE tracking_enabled = @enabled", c)) {
                        command.Parameters.AddWithValue("@enabled", value ? 1 : 0);
                        command.Parameters.AddWithValue("@secret", secret);
                        command.ExecuteNonQuery();
                    }
                    return true;
                }, false);
            }
        }

        /// <summary>
        /// Returns the stored secret, creating it on first use. It returns an empty string when the
        /// database cannot be reached.
        /// </summary>
        public string Secret() {
            return Use(c => ReadSecret(c), string.Empty);
        }

        /// <summary>
        /// Inserts one send row, cutting text to the column widths. PublicId is not cut; if it
        /// repeats an existing id, the unique key rejects the insert, and Use logs the exception
        /// and swallows it.
        /// </summary>
        public void SaveSend(EmailSendRecord send) {
            Use(c => {
                using (var command = new MySqlCommand(
                    "INSERT INTO email_sends (public_id, kind, subject, external_ref, created_utc, tracking_mode, parent_public_id) " +
                    "VALUES (@public, @kind, @subject, @ref, @created, @mode, @parent)", c)) {
                    command.Parameters.AddWithValue("@public", send.PublicId);
                    // Enums are stored by name. ReadSend parses them back and maps an unknown name
                    // to Other or LogOnly.
                    command.Parameters.AddWithValue("@kind", send.Kind.ToString());
                    command.Parameters.AddWithValue("@subject", Trim(send.Subject, 500));
                    command.Parameters.AddWithValue("@ref", Trim(send.ExternalRef, 120));
                    command.Parameters.AddWithValue("@created", send.CreatedUtc);
                    command.Parameters.AddWithValue("@mode", send.Mode.ToString());
                    command.Parameters.AddWithValue("@parent", Trim(send.ParentPublicId, 40));
                    command.ExecuteNonQuery();
                }
                return true;
            }, false);
        }

        /// <summary>
        /// Inserts a recipient in its starting state: empty message id, status 'pending' and empty
        /// detail. MarkSent or MarkFailed later change these values.
        /// </summary>
        public void SaveRecipient(EmailRecipientRecord recipient) {
            Use(c => {
                using (var command = new MySqlCommand(
                    "INSERT INTO email_send_recipients (public_id, send_public_id, person_id, email, display_name, message_id, status, detail) " +
                    "VALUES (@public, @send, @person, @email, @name, '', 'pending', '')", c)) {
                    command.Parameters.AddWithValue("@public", recipient.PublicId);
                    command.Parameters.AddWithValue("@send", recipient.SendPublicId);
                    // The cast boxes a null int? to a null object, so the ?? can swap in
                    // DBNull.Value and a missing person is stored as SQL NULL.
                    command.Parameters.AddWithValue("@person", (object)recipient.PersonId ?? DBNull.Value);
                    command.Parameters.AddWithValue("@email", Trim(recipient.Email, 320));
                    command.Parameters.AddWithValue("@name", Trim(recipient.DisplayName, 200));
                    command.ExecuteNonQuery();
                }
                return true;
            }, false);
        }

        /// <summary>
        /// Inserts one tracked link, with the URL cut to 2000 characters to fit its column.
        /// </summary>
        public void SaveLink(EmailLinkRecord link) {
            Use(c => {
                using (var command = new MySqlCommand(
                    "INSERT INTO email_send_links (public_id, send_public_id, url) VALUES (@public, @send, @url)", c)) {
                    command.Parameters.AddWithValue("@public", link.PublicId);
                    command.Parameters.AddWithValue("@send", link.SendPublicId);
                    command.Parameters.AddWithValue("@url", Trim(link.Url, 2000));
                    command.ExecuteNonQuery();
                }
                return true;
            }, false);
        }

        /// <summary>
        /// A blank or null address is never suppressed and is answered without a query. When the
        /// database is unreachable the fallback is false, so the address reads as not suppressed.
        /// </summary>
        public bool IsSuppressed(string email) {
            var key = Normalize(email);
            if (key.Length == 0) {
                return false;
            }
            return Use(c => {
                using (var command = new MySqlCommand("SELECT 1 FROM email_suppressions WHERE email = @email", c)) {
                    command.Parameters.AddWithValue("@email", key);
                    // ExecuteScalar returns null when no row matches, so any returned value means
                    // the address is on the list.
                    return command.ExecuteScalar() != null;
                }
            }, false);
        }

        /// <summary>
        /// Blank addresses are ignored. Anything else is written through the same upsert that
        /// provider unsubscribe events use.
        /// </summary>
        public void Suppress(string email, string reason, DateTime utc) {
            var key = Normalize(email);
            if (key.Length == 0) {
                return;
            }
            Use(c => {
                WriteSuppression(c, key, reason, utc);
                return true;
            }, false);
        }

        // One suppression write, shared with provider suppression events that already arrive
        // holding an open connection.
        private static void WriteSuppression(MySqlConnection connection, string email, string reason, DateTime utc) {
            // Normalizes again because ApplyProvider passes raw addresses taken from the event or
            // the recipient row.
            var key = Normalize(email);
            if (key.Length == 0) {
                return;
            }
            using (var command = new MySqlCommand(
                "INSERT INTO email_suppressions (email, reason, suppressed_utc) VALUES (@email, @reason, @at) " +
                "ON DUPLICATE KEY UPDATE reason = @reason, suppressed_utc = @at", connection)) {
                command.Parameters.AddWithValue("@email", key);
                command.Parameters.AddWithValue("@reason", Trim(reason, 40));
                command.Parameters.AddWithValue("@at", utc);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Records the provider's message id, which Find later uses to match events, and the send
        /// time. The CASE keeps 'delivered' or 'bounced' when a provider event arrived before this
        /// call. For example, a row already 'delivered' stays 'delivered', while a 'pending' row
        /// becomes 'sent'.
        /// </summary>
        public void MarkSent(string recipientPublicId, string messageId, DateTime utc) {
            Use(c => {
                using (var command = new MySqlCommand(
                    "UPDATE email_send_recipients SET message_id = @message, sent_utc = @at, " +
                    "status = CASE WHEN status IN ('delivered', 'bounced') THEN status ELSE 'sent' END WHERE public_id = @public", c)) {
                    command.Parameters.AddWithValue("@message", Trim(messageId, 180));
                    command.Parameters.AddWithValue("@at", utc);
                    command.Parameters.AddWithValue("@public", recipientPublicId);
                    command.ExecuteNonQuery();
                }
                return true;
            }, false);
        }

        /// <summary>
        /// Sets the status to 'failed' whatever it was before, and stores the error detail cut to
        /// 300 characters.
        /// </summary>
        public void MarkFailed(string recipientPublicId, string detail, DateTime utc) {
            Use(c => {
                using (var command = new MySqlCommand(
                    "UPDATE email_send_recipients SET status = 'failed', detail = @detail WHERE public_id = @public", c)) {
                    command.Parameters.AddWithValue("@detail", Trim(detail, 300));
                    command.Parameters.AddWithValue("@public", recipientPublicId);
                    command.ExecuteNonQuery();
                }
                return true;
            }, false);
        }

        /// <summary>
        /// Returns false for a repeated event, for an open or click while tracking is off, for an
        /// unmatched recipient, or for a database failure; it returns true when the event was
        /// applied.
        /// </summary>
        public bool ApplyProviderEvent(EmailProviderEvent providerEvent) {
            return Use(c => ApplyProvider(c, providerEvent), false);
        }

        /// <summary>
        /// Same outcome rules as ApplyProviderEvent, for events raised by this system's own
        /// tracking links.
        /// </summary>
        public bool ApplyOwn(EmailOwnEvent ownEvent) {
            return Use(c => ApplyOwnEvent(c, ownEvent), false);
        }

        /// <summary>
        /// Child rows go first because each child delete chooses its rows by a subquery over
        /// email_sends; deleting sends first would leave those children unmatched for good. Event
        /// keys are aged by their own received time instead. Each statement runs on its own, so a
        /// failure partway leaves the earlier deletes done.
        /// </summary>
        public void DeleteOlderThan(DateTime cutoffUtc) {
            Use(c => {
                Execute(c, "DELETE FROM email_link_clicks WHERE send_public_id IN (SELECT public_id FROM email_sends WHERE created_utc < @cut)", cutoffUtc);
                Execute(c, "DELETE FROM email_send_links WHERE send_public_id IN (SELECT public_id FROM email_sends WHERE created_utc < @cut)", cutoffUtc);
                Execute(c, "DELETE FROM email_send_recipients WHERE send_public_id IN (SELECT public_id FROM email_sends WHERE created_utc < @cut)", cutoffUtc);
                Execute(c, "DELETE FROM email_tracking_events WHERE received_utc < @cut", cutoffUtc);
                Execute(c, "DELETE FROM email_resend_bodies WHERE send_public_id IN (SELECT public_id FROM email_sends WHERE created_utc < @cut)", cutoffUtc);
                Execute(c, "DELETE FROM email_resend_schedules WHERE send_public_id IN (SELECT public_id FROM email_sends WHERE created_utc < @cut)", cutoffUtc);
                Execute(c, "DELETE FROM email_sends WHERE created_utc < @cut", cutoffUtc);
                return true;
            }, false);
        }

        /// <summary>
        /// Loads the sends created in the range, then IncludeLinked adds their parents and resends.
        /// Recipients are loaded for that widened set, and every click in the table is loaded
        /// regardless of send. The range and kind are then passed to Summarize.
        /// </summary>
        public IReadOnlyList<EmailSendSummary> Sends(DateTime fromUtc, DateTime toUtc, EmailSendKind? kind) {
            return Use(c => {
                var sends = LoadSends(c, fromUtc, toUtc);
                IncludeLinked(c, sends);
                var recipients = LoadRecipients(c, sends.Select(send => send.PublicId));
                // A null send id makes LoadClicks read the whole click table.
                var clicks = LoadClicks(c, null);
                return EmailTrackingMath.Summarize(sends, recipients, clicks, fromUtc, toUtc, kind);
            }, Array.Empty<EmailSendSummary>());
        }

        /// <summary>
        /// Loads only the clicks of this send and lets EmailTrackingMath rank them, keeping up to
        /// take entries.
        /// </summary>
        public IReadOnlyList<EmailLinkTotal> TopLinks(string sendPublicId, int take) {
            return Use(c => {
                var clicks = LoadClicks(c, sendPublicId);
                return EmailTrackingMath.TopLinks(clicks, sendPublicId, take);
            }, Array.Empty<EmailLinkTotal>());
        }

        /// <summary>
        /// Loads every send, because LoadSends clamps MinValue and MaxValue to database-safe
        /// bounds, then passes all recipients and clicks to PersonHistory to match the query.
        /// </summary>
        public IReadOnlyList<EmailPersonRow> PersonHistory(string query) {
            return Use(c => {
                var sends = LoadSends(c, DateTime.MinValue, DateTime.MaxValue);
                var recipients = LoadRecipients(c, sends.Select(send => send.PublicId));
                var clicks = LoadClicks(c, null);
                return EmailTrackingMath.PersonHistory(sends, recipients, clicks, query);
            }, Array.Empty<EmailPersonRow>());
        }

        // Export rows for a time span, optionally one category and one person, with that
        // category's title supplied by the caller.
        public IReadOnlyList<EmailExportRow> Export(DateTime fromUtc, DateTime toUtc,
            EmailSendKind? kind, string personQuery, Func<EmailSendKind, string> typeName, string resendType = null) {
            // Query returns default(T), which is null here, when Use falls back, so the ?? turns
            // that into an empty array. Unlike Sends, this path does not call IncludeLinked.
            return Query(fromUtc, toUtc, (sends, recipients, clicks) =>
                EmailTrackingMath.Export(sends, recipients, clicks, fromUtc, toUtc, kind, personQuery, typeName, resendType)) ?? Array.Empty<EmailExportRow>();
        }

        /// <summary>
        /// Refuses when the send is unknown, when its kind is not allowed a resend, when the send
        /// is itself a resend (non-empty parent), when a schedule already exists, or when no copy
        /// names a recipient. On success it writes one schedule row plus one body row for each copy
        /// that names a recipient.
        /// </summary>
        public bool TryScheduleResend(EmailResendSchedule schedule, IReadOnlyList<EmailResendCopy> copies) {
            return Use(c => {
                var send = LoadSend(c, schedule.SendPublicId);
                if (send == null || !EmailResendRules.Allows(send.Kind) || send.ParentPublicId.Length > 0) {
                    return false;
                }
                // Any existing schedule blocks a new one, including a cancelled or sent one,
                // because the primary key allows only one row per send.
                if (LoadSchedule(c, schedule.SendPublicId) != null) {
                    return false;
                }
                // Requires at least one usable copy. For example, copies whose recipient ids are
                // all empty are refused before anything is written.
                if (copies == null || !copies.Any(copy => !string.IsNullOrEmpty(copy.RecipientPublicId))) {
                    return false;
                }
                using (var command = new MySqlCommand(
                    "INSERT INTO email_resend_schedules (send_public_id, due_utc, audience, subject, status, resend_public_id, created_utc) " +
                    "VALUES (@send, @due, @audience, @subject, @status, '', @created)", c)) {
                    command.Parameters.AddWithValue("@send", schedule.SendPublicId);
                    command.Parameters.AddWithValue("@due", schedule.DueUtc);
                    command.Parameters.AddWithValue("@audience", schedule.Audience.ToString());
                    command.Parameters.AddWithValue("@subject", Trim(schedule.Subject, 500));
                    command.Parameters.AddWithValue("@status", "scheduled");
                    command.Parameters.AddWithValue("@created", schedule.CreatedUtc);
                    command.ExecuteNonQuery();
                }
                // Copies without a recipient id are skipped, matching the check above. A null body
                // is stored as empty text because the column is NOT NULL.
                foreach (var copy in copies) {
                    if (string.IsNullOrEmpty(copy.RecipientPublicId)) {
                        continue;
                    }
                    using (var command = new MySqlCommand(
                        "INSERT INTO email_resend_bodies (recipient_public_id, send_public_id, is_html, body) " +
                        "VALUES (@recipient, @send, @html, @body)", c)) {
                        command.Parameters.AddWithValue("@recipient", copy.RecipientPublicId);
                        command.Parameters.AddWithValue("@send", schedule.SendPublicId);
                        command.Parameters.AddWithValue("@html", copy.IsHtml ? 1 : 0);
                        command.Parameters.AddWithValue("@body", copy.Body ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }, false);
        }

        /// <summary>
        /// Only a schedule still in 'scheduled' can be cancelled. Cancelling keeps the row, marked
        /// 'cancelled', which still blocks a later TryScheduleResend, and deletes the stored
        /// bodies.
        /// </summary>
        public bool TryCancelResend(string sendPublicId) {
            return Use(c => {
                var schedule = LoadSchedule(c, sendPublicId);
                if (schedule == null || schedule.Status != "scheduled") {
                    return false;
                }
                using (var command = new MySqlCommand(
                    "UPDATE email_resend_schedules SET status = @status WHERE send_public_id = @send", c)) {
                    command.Parameters.AddWithValue("@status", "cancelled");
                    command.Parameters.AddWithValue("@send", sendPublicId);
                    command.ExecuteNonQuery();
                }
                DeleteBodies(c, sendPublicId);
                return true;
            }, false);
        }

        /// <summary>
        /// Returns null when no schedule exists or when the database cannot be reached.
        /// </summary>
        public EmailResendSchedule ResendSchedule(string sendPublicId) {
            return Use(c => LoadSchedule(c, sendPublicId), null);
        }

        /// <summary>
        /// Returns every schedule still 'scheduled' whose due time is at or before utcNow, so
        /// overdue schedules are included as well as those exactly due.
        /// </summary>
        public IReadOnlyList<EmailResendSchedule> DueResends(DateTime utcNow) {
            return Use<IReadOnlyList<EmailResendSchedule>>(c => {
                var results = new List<EmailResendSchedule>();
                using (var command = new MySqlCommand(
                    "SELECT send_public_id, due_utc, audience, subject, status, resend_public_id, created_utc " +
                    "FROM email_resend_schedules WHERE status = @status AND due_utc <= @due", c)) {
                    command.Parameters.AddWithValue("@status", "scheduled");
                    command.Parameters.AddWithValue("@due", utcNow);
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            results.Add(ReadSchedule(reader));
                        }
                    }
                }
                return results;
            }, Array.Empty<EmailResendSchedule>());
        }

        /// <summary>
        /// Returns the stored bodies for a send's resend; the list is empty once the schedule has
        /// been cancelled or finished.
        /// </summary>
        public IReadOnlyList<EmailResendCopy> ResendCopies(string sendPublicId) {
            return Use<IReadOnlyList<EmailResendCopy>>(c => LoadCopies(c, sendPublicId), Array.Empty<EmailResendCopy>());
        }

        /// <summary>
        /// Marks the schedule 'sent' whatever its current status, records the new send's id cut to
        /// 40 characters, and removes the stored bodies, which are no longer needed.
        /// </summary>
        public void FinishResend(string sendPublicId, string resendPublicId) {
            Use(c => {
                using (var command = new MySqlCommand(
                    "UPDATE email_resend_schedules SET status = @status, resend_public_id = @resend WHERE send_public_id = @send", c)) {
                    command.Parameters.AddWithValue("@status", "sent");
                    command.Parameters.AddWithValue("@resend", Trim(resendPublicId, 40));
                    command.Parameters.AddWithValue("@send", sendPublicId);
                    command.ExecuteNonQuery();
                }
                DeleteBodies(c, sendPublicId);
                return true;
            }, false);
        }

        /// <summary>
        /// An empty or null id returns null without touching the database.
        /// </summary>
        public EmailSendRecord FindSend(string publicId) {
            if (string.IsNullOrEmpty(publicId)) {
                return null;
            }
            return Use(c => LoadSend(c, publicId), null);
        }

        /// <summary>
        /// Loads the recipients of one send through the same loader the reports use.
        /// </summary>
        public IReadOnlyList<EmailRecipientRecord> RecipientsFor(string sendPublicId) {
            return Use<IReadOnlyList<EmailRecipientRecord>>(c => LoadRecipients(c, new[] { sendPublicId }), Array.Empty<EmailRecipientRecord>());
        }

        /// <summary>
        /// Returns each recipient that clicked at least once, listed once. Clicks stored with an
        /// empty recipient id are left out.
        /// </summary>
        public IReadOnlyList<string> ClickedRecipientIds(string sendPublicId) {
            return Use<IReadOnlyList<string>>(c => {
                var ids = new List<string>();
                using (var command = new MySqlCommand(
                    "SELECT DISTINCT recipient_public_id FROM email_link_clicks WHERE send_public_id = @send AND recipient_public_id <> ''", c)) {
                    command.Parameters.AddWithValue("@send", sendPublicId);
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            ids.Add(reader.GetString(0));
                        }
                    }
                }
                return ids;
            }, Array.Empty<string>());
        }

        /// <summary>
        /// Shared loader for Export: sends in range, their recipients and all clicks, handed to
        /// build on one connection.
        /// </summary>
        private T Query<T>(DateTime fromUtc, DateTime toUtc,
            Func<List<EmailSendRecord>, List<EmailRecipientRecord>, List<EmailClickRecord>, T> build) {
            return Use(c => {
                var sends = LoadSends(c, fromUtc, toUtc);
                var recipients = LoadRecipients(c, sends.Select(send => send.PublicId));
                var clicks = LoadClicks(c, null);
                return build(sends, recipients, clicks);
            }, default(T));
        }

        /// <summary>
        /// Remember runs before the tracking check, so an open or click received while tracking is
        /// off is still stored as seen. Replaying it later returns false even if tracking has been
        /// turned back on.
        /// </summary>
        private bool ApplyProvider(MySqlConnection connection, EmailProviderEvent providerEvent) {
            if (!Remember(connection, providerEvent.DedupeKey)) {
                return false;
            }
            // Only opens and clicks depend on the switch; deliveries, bounces and unsubscribes
            // always apply.
            if ((providerEvent.Kind == EmailProviderEventKind.Opened || providerEvent.Kind == EmailProviderEventKind.Clicked) && !ReadEnabled(connection)) {
                return false;
            }
            // The recipient is looked up before the unsubscribe branch so the suppression can use
            // the stored address rather than the event's.
            var recipient = Find(connection, providerEvent.RecipientPublicId, providerEvent.SendPublicId, providerEvent.Email, providerEvent.MessageId);
            if (providerEvent.Kind == EmailProviderEventKind.Unsubscribed) {
                // An unsubscribe is applied even without a matching recipient, using the event's
                // own address. It returns false only when neither address is available.
                var who = recipient?.Email ?? providerEvent.Email;
                if (!string.IsNullOrEmpty(who)) {
                    WriteSuppression(connection, who, "provider", providerEvent.OccurredUtc);
                }
                return !string.IsNullOrEmpty(who);
            }
            if (recipient == null) {
                return false;
            }
            if (providerEvent.Kind == EmailProviderEventKind.Delivered) {
                using (var command = new MySqlCommand(
                    "UPDATE email_send_recipients SET delivered_utc = COALESCE(delivered_utc, @at), " +
                    "status = CASE WHEN status = 'bounced' THEN status ELSE 'delivered' END WHERE public_id = @public", connection)) {
                    command.Parameters.AddWithValue("@at", providerEvent.OccurredUtc);
                    command.Parameters.AddWithValue("@public", recipient.PublicId);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            if (providerEvent.Kind == EmailProviderEventKind.Bounced) {
                using (var command = new MySqlCommand(
                    "UPDATE email_send_recipients SET bounced_utc = COALESCE(bounced_utc, @at), status = 'bounced' WHERE public_id = @public", connection)) {
                    command.Parameters.AddWithValue("@at", providerEvent.OccurredUtc);
                    command.Parameters.AddWithValue("@public", recipient.PublicId);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            if (providerEvent.Kind == EmailProviderEventKind.Opened) {
                NoteOpen(connection, recipient.PublicId, providerEvent.OccurredUtc);
                return true;
            }
            if (providerEvent.Kind == EmailProviderEventKind.Clicked) {
                // Provider clicks have no link id, so an empty one is passed and the URL comes
                // from the event.
                NoteClick(connection, recipient.SendPublicId, recipient.PublicId, string.Empty, providerEvent.Link, providerEvent.OccurredUtc);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own events name their kind as the strings "open", "click" and "unsubscribe". Find gets
        /// empty email and message id, so only the recipient public id can match.
        /// </summary>
        private bool ApplyOwnEvent(MySqlConnection connection, EmailOwnEvent ownEvent) {
            if (!Remember(connection, ownEvent.DedupeKey)) {
                return false;
            }
            if ((ownEvent.Kind == "open" || ownEvent.Kind == "click") && !ReadEnabled(connection)) {
                return false;
            }
            var recipient = Find(connection, ownEvent.RecipientPublicId, ownEvent.SendPublicId, string.Empty, string.Empty);
            if (ownEvent.Kind == "unsubscribe") {
                // Unlike provider unsubscribes, an own unsubscribe with no matching recipient is
                // rejected, because the event carries no address of its own.
                if (recipient == null) {
                    return false;
                }
                WriteSuppression(connection, recipient.Email, "unsubscribe", ownEvent.AtUtc);
                return true;
            }
            if (recipient == null) {
                return false;
            }
            if (ownEvent.Kind == "open") {
                NoteOpen(connection, recipient.PublicId, ownEvent.AtUtc);
                return true;
            }
            if (ownEvent.Kind == "click") {
                NoteClick(connection, recipient.SendPublicId, recipient.PublicId, ownEvent.LinkPublicId, ownEvent.Url, ownEvent.AtUtc);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every open adds one to open_count. first_open_utc and last_open_utc keep the earliest
        /// and latest times, so events that arrive out of order still give the right range. For
        /// example, with a first open at 10:05, an event at 10:00 moves the first open to 10:00 and
        /// leaves the last open unchanged.
        /// </summary>
        private static void NoteOpen(MySqlConnection connection, string recipientPublicId, DateTime when) {
            using (var command = new MySqlCommand(
                "UPDATE email_send_recipients SET opened = 1, open_count = open_count + 1, " +
                "first_open_utc = CASE WHEN first_open_utc IS NULL OR first_open_utc > @at THEN @at ELSE first_open_utc END, " +
                "last_open_utc = CASE WHEN last_open_utc IS NULL OR last_open_utc < @at THEN @at ELSE last_open_utc END " +
                "WHERE public_id = @public", connection)) {
                command.Parameters.AddWithValue("@at", when);
                command.Parameters.AddWithValue("@public", recipientPublicId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Uses the URL from the event. When that is empty and a link id is given, the URL is
        /// looked up in email_send_links; if the link is not found, the click is still stored with
        /// an empty URL.
        /// </summary>
        private static void NoteClick(MySqlConnection connection, string sendPublicId, string recipientPublicId, string linkPublicId, string url, DateTime when) {
            var address = url ?? string.Empty;
            if (address.Length == 0 && linkPublicId.Length > 0) {
                using (var lookup = new MySqlCommand("SELECT url FROM email_send_links WHERE public_id = @public", connection)) {
                    lookup.Parameters.AddWithValue("@public", linkPublicId);
                    address = MemberFieldRead.Text(lookup) ?? string.Empty;
                }
            }
            using (var command = new MySqlCommand(
                "INSERT INTO email_link_clicks (send_public_id, recipient_public_id, link_public_id, url, clicked_utc) " +
                "VALUES (@send, @recipient, @link, @url, @at)", connection)) {
                command.Parameters.AddWithValue("@send", sendPublicId);
                command.Parameters.AddWithValue("@recipient", recipientPublicId);
                command.Parameters.AddWithValue("@link", linkPublicId ?? string.Empty);
                command.Parameters.AddWithValue("@url", Trim(address, 2000));
                command.Parameters.AddWithValue("@at", when);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns true only the first time a key is seen. INSERT IGNORE affects zero rows when the
        /// hash is already stored. An empty or null key returns false, so an event without a key is
        /// never applied.
        /// </summary>
        private static bool Remember(MySqlConnection connection, string key) {
            if (string.IsNullOrEmpty(key)) {
                return false;
            }
            // Hashing gives a fixed 64-character key whatever the length of the dedupe key.
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
            using (var command = new MySqlCommand(
                "INSERT IGNORE INTO email_tracking_events (event_key, received_utc) VALUES (@key, @at)", connection)) {
                command.Parameters.AddWithValue("@key", hash);
                command.Parameters.AddWithValue("@at", DateTime.UtcNow);
                return command.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Tries three matches in order: the recipient public id; then the send id plus email; then
        /// the message id plus email. Each is tried only if the earlier ones found nothing and its
        /// inputs are non-empty. For example, an event with no recipient id but with a message id
        /// and an email is matched by the third rule.
        /// </summary>
        private static EmailRecipientRecord Find(MySqlConnection connection, string recipientPublicId, string sendPublicId, string email, string messageId) {
            if (recipientPublicId.Length > 0) {
                var found = ReadRecipient(connection, "public_id = @id", "@id", recipientPublicId);
                if (found != null) {
                    return found;
                }
            }
            if (sendPublicId.Length > 0 && email.Length > 0) {
                // The stored address is lowercased in SQL and the input is normalized, so the
                // comparison ignores case.
                var found = ReadRecipient(connection, "send_public_id = @send AND LOWER(email) = @email", "@send", sendPublicId, "@email", Normalize(email));
                if (found != null) {
                    return found;
                }
            }
            if (messageId.Length > 0 && email.Length > 0) {
                return ReadRecipient(connection, "message_id = @message AND LOWER(email) = @email", "@message", messageId, "@email", Normalize(email));
            }
            return null;
        }

        /// <summary>
        /// where is a fixed fragment from Find; values are bound from pairs, read as alternating
        /// name and value. A trailing unpaired element is ignored by the loop bound. Only the first
        /// matching row is returned, without the time columns.
        /// </summary>
        private static EmailRecipientRecord ReadRecipient(MySqlConnection connection, string where, params string[] pairs) {
            using (var command = new MySqlCommand(
                "SELECT public_id, send_public_id, person_id, email, display_name, message_id, status, opened, open_count " +
                "FROM email_send_recipients WHERE " + where + " LIMIT 1", connection)) {
                for (var i = 0; i + 1 < pairs.Length; i += 2) {
                    command.Parameters.AddWithValue(pairs[i], pairs[i + 1]);
                }
                using (var reader = command.ExecuteReader()) {
                    if (!reader.Read()) {
                        return null;
                    }
                    return new EmailRecipientRecord {
                        PublicId = reader.GetString(0),
                        SendPublicId = reader.GetString(1),
                        PersonId = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        Email = reader.GetString(3),
                        DisplayName = reader.GetString(4),
                        MessageId = reader.GetString(5),
                        Status = reader.GetString(6),
                        Opened = reader.GetInt32(7) != 0,
                        OpenCount = reader.GetInt32(8)
                    };
                }
            }
        }

        /// <summary>
        /// The range includes both ends. DateTime.MinValue and years above 9000 are swapped for
        /// fixed in-range bounds, because MySQL DATETIME cannot hold year 1 or the very end of
        /// DateTime's range.
        /// </summary>
        private static List<EmailSendRecord> LoadSends(MySqlConnection connection, DateTime fromUtc, DateTime toUtc) {
            var results = new List<EmailSendRecord>();
            using (var command = new MySqlCommand(
                "SELECT public_id, kind, subject, external_ref, created_utc, tracking_mode, parent_public_id " +
                "FROM email_sends WHERE created_utc >= @from AND created_utc <= @to", connection)) {
                command.Parameters.AddWithValue("@from", fromUtc == DateTime.MinValue ? new DateTime(2000, 1, 1) : fromUtc);
                command.Parameters.AddWithValue("@to", toUtc.Year > 9000 ? new DateTime(9999, 1, 1) : toUtc);
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        results.Add(ReadSend(reader));
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Widens the list in two passes. First it adds any parent of a loaded resend that is not
        /// already present. Then it adds the resends of every known send, including the parents
        /// just added. For example, if only resend R falls in range, its parent P is added, and
        /// then any other resend of P is added as well.
        /// </summary>
        private static void IncludeLinked(MySqlConnection connection, List<EmailSendRecord> sends) {
            var known = new HashSet<string>(sends.Select(send => send.PublicId), StringComparer.Ordinal);
            var parents = sends.Select(send => send.ParentPublicId).Where(id => id.Length > 0).Distinct(StringComparer.Ordinal).ToList();
            foreach (var parentId in parents) {
                if (known.Contains(parentId)) {
                    continue;
                }
                var parent = LoadSend(connection, parentId);
                if (parent != null) {
                    sends.Add(parent);
                    known.Add(parent.PublicId);
                }
            }
            // Pull each known send's resends in as well, so a resend created outside the selected
            // date span still counts with its parent.
            foreach (var parentId in known.ToList()) {
                // The loop runs over a ToList snapshot because known grows inside it. Resends
                // added here are not searched for resends of their own.
                List<EmailSendRecord> resends;
                using (var command = new MySqlCommand(
                    "SELECT public_id, kind, subject, external_ref, created_utc, tracking_mode, parent_public_id " +
                    "FROM email_sends WHERE parent_public_id = @parent", connection)) {
                    command.Parameters.AddWithValue("@parent", parentId);
                    using (var reader = command.ExecuteReader()) {
                        resends = new List<EmailSendRecord>();
                        while (reader.Read()) {
                            resends.Add(ReadSend(reader));
                        }
                    }
                }
                foreach (var resend in resends) {
                    // HashSet.Add returns false for a send already in the list, so no send is
                    // added twice.
                    if (known.Add(resend.PublicId)) {
                        sends.Add(resend);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the send with this public id, or null when there is none.
        /// </summary>
        private static EmailSendRecord LoadSend(MySqlConnection connection, string publicId) {
            using (var command = new MySqlCommand(
                "SELECT public_id, kind, subject, external_ref, created_utc, tracking_mode, parent_public_id " +
                "FROM email_sends WHERE public_id = @public LIMIT 1", connection)) {
                command.Parameters.AddWithValue("@public", publicId);
                using (var reader = command.ExecuteReader()) {
                    return reader.Read() ? ReadSend(reader) : null;
                }
            }
        }

        /// <summary>
        /// Unknown kind or mode names fall back to Other and LogOnly. DATETIME values come back
        /// without a kind, so they are marked UTC. The FieldCount and NULL checks give an empty
        /// parent id when the column is absent or NULL.
        /// </summary>
        private static EmailSendRecord ReadSend(MySqlDataReader reader) {
            return new EmailSendRecord {
                PublicId = reader.GetString(0),
                Kind = Enum.TryParse<EmailSendKind>(reader.GetString(1), out var kind) ? kind : EmailSendKind.Other,
                Subject = reader.GetString(2),
                ExternalRef = reader.GetString(3),
                CreatedUtc = DateTime.SpecifyKind(reader.GetDateTime(4), DateTimeKind.Utc),
                Mode = Enum.TryParse<EmailTrackingMode>(reader.GetString(5), out var mode) ? mode : EmailTrackingMode.LogOnly,
                ParentPublicId = reader.FieldCount > 6 && !reader.IsDBNull(6) ? reader.GetString(6) : string.Empty
            };
        }

        /// <summary>
        /// Returns the one schedule for a send, or null when there is none.
        /// </summary>
        private static EmailResendSchedule LoadSchedule(MySqlConnection connection, string sendPublicId) {
            using (var command = new MySqlCommand(
                "SELECT send_public_id, due_utc, audience, subject, status, resend_public_id, created_utc " +
                "FROM email_resend_schedules WHERE send_public_id = @send LIMIT 1", connection)) {
                command.Parameters.AddWithValue("@send", sendPublicId);
                using (var reader = command.ExecuteReader()) {
                    return reader.Read() ? ReadSchedule(reader) : null;
                }
            }
        }

        /// <summary>
        /// An unknown audience name falls back to EmailResendRules.DefaultAudience. Both times are
        /// marked UTC, as in ReadSend.
        /// </summary>
        private static EmailResendSchedule ReadSchedule(MySqlDataReader reader) {
            return new EmailResendSchedule {
                SendPublicId = reader.GetString(0),
                DueUtc = DateTime.SpecifyKind(reader.GetDateTime(1), DateTimeKind.Utc),
                Audience = Enum.TryParse<EmailResendAudience>(reader.GetString(2), out var audience) ? audience : EmailResendRules.DefaultAudience,
                Subject = reader.GetString(3),
                Status = reader.GetString(4),
                ResendPublicId = reader.GetString(5),
                CreatedUtc = DateTime.SpecifyKind(reader.GetDateTime(6), DateTimeKind.Utc)
            };
        }

        /// <summary>
        /// Reads all stored bodies for a send, turning is_html back into a bool.
        /// </summary>
        private static List<EmailResendCopy> LoadCopies(MySqlConnection connection, string sendPublicId) {
            var results = new List<EmailResendCopy>();
            using (var command = new MySqlCommand(
                "SELECT recipient_public_id, send_public_id, is_html, body FROM email_resend_bodies WHERE send_public_id = @send", connection)) {
                command.Parameters.AddWithValue("@send", sendPublicId);
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        results.Add(new EmailResendCopy {
                            RecipientPublicId = reader.GetString(0),
                            SendPublicId = reader.GetString(1),
                            IsHtml = reader.GetInt32(2) != 0,
                            Body = reader.GetString(3)
                        });
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Removes a send's stored bodies; used when a schedule is cancelled or finished.
        /// </summary>
        private static void DeleteBodies(MySqlConnection connection, string sendPublicId) {
            using (var command = new MySqlCommand("DELETE FROM email_resend_bodies WHERE send_public_id = @send", connection)) {
                command.Parameters.AddWithValue("@send", sendPublicId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs one query per send id, so N sends cost N round trips. An empty id list returns an
        /// empty list without any query.
        /// </summary>
        private static List<EmailRecipientRecord> LoadRecipients(MySqlConnection connection, IEnumerable<string> sendIds) {
            var results = new List<EmailRecipientRecord>();
            foreach (var sendId in sendIds) {
                using (var command = new MySqlCommand(
                    "SELECT public_id, send_public_id, person_id, email, display_name, message_id, status, " +
                    "sent_utc, delivered_utc, bounced_utc, opened, open_count, first_open_utc, last_open_utc " +
                    "FROM email_send_recipients WHERE send_public_id = @send", connection)) {
                    command.Parameters.AddWithValue("@send", sendId);
                    using (var reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            results.Add(new EmailRecipientRecord {
                                PublicId = reader.GetString(0),
                                SendPublicId = reader.GetString(1),
                                PersonId = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                                Email = reader.GetString(3),
                                DisplayName = reader.GetString(4),
                                MessageId = reader.GetString(5),
                                Status = reader.GetString(6),
                                SentUtc = Time(reader, 7),
                                DeliveredUtc = Time(reader, 8),
                                BouncedUtc = Time(reader, 9),
                                Opened = reader.GetInt32(10) != 0,
                                OpenCount = reader.GetInt32(11),
                                FirstOpenUtc = Time(reader, 12),
                                LastOpenUtc = Time(reader, 13)
                            });
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// A null or empty send id reads every click in the table; otherwise only that send's
        /// clicks are read.
        /// </summary>
        private static List<EmailClickRecord> LoadClicks(MySqlConnection connection, string sendPublicId) {
            var results = new List<EmailClickRecord>();
            var sql = "SELECT send_public_id, recipient_public_id, link_public_id, url, clicked_utc FROM email_link_clicks";
            if (!string.IsNullOrEmpty(sendPublicId)) {
                sql += " WHERE send_public_id = @send";
            }
            using (var command = new MySqlCommand(sql, connection)) {
                if (!string.IsNullOrEmpty(sendPublicId)) {
                    command.Parameters.AddWithValue("@send", sendPublicId);
                }
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        results.Add(new EmailClickRecord {
                            SendPublicId = reader.GetString(0),
                            RecipientPublicId = reader.GetString(1),
                            LinkPublicId = reader.GetString(2),
                            Url = reader.GetString(3),
                            ClickedUtc = DateTime.SpecifyKind(reader.GetDateTime(4), DateTimeKind.Utc)
                        });
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Maps SQL NULL to null and marks other values as UTC.
        /// </summary>
        private static DateTime? Time(MySqlDataReader reader, int ordinal) {
            return reader.IsDBNull(ordinal) ? (DateTime?)null : DateTime.SpecifyKind(reader.GetDateTime(ordinal), DateTimeKind.Utc);
        }

        private static void Execute(MySqlConnection connection, string sql, DateTime cutoffUtc) {
            using (var command = new MySqlCommand(sql, connection)) {
                command.Parameters.AddWithValue("@cut", cutoffUtc);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same rule as the TrackingEnabled getter, but it runs on the connection the event path
        /// already holds, so event handling does not go through Use again while inside it.
        /// </summary>
        private static bool ReadEnabled(MySqlConnection connection) {
            using (var command = new MySqlCommand("SELECT tracking_enabled FROM email_tracking_settings WHERE id = 1", connection)) {
                var value = MemberFieldRead.Value(command);
                return value == null || value == DBNull.Value || Convert.ToInt32(value) != 0;
            }
        }

        private static string ReadSecret(MySqlConnection connection) {
            // Created once, never regenerated: rotating the key would break every link already sent.
            var current = ReadStoredSecret(connection);
            if (current.Length > 0) {
                return current;
            }
            // A new secret is 32 random bytes from the cryptographic generator, encoded with
            // EmailTrackToken.Base64Url. The row is created with tracking on.
            var created = EmailTrackToken.Base64Url(RandomNumberGenerator.GetBytes(32));
            using (var command = new MySqlCommand(
                "INSERT INTO email_tracking_settings (id, tracking_enabled, secret) VALUES (1, 1, @created)", connection)) {
                command.Parameters.AddWithValue("@created", created);
                command.ExecuteNonQuery();
            }
            // Reads the value back rather than returning created, so the caller gets exactly what
            // is stored.
            return ReadStoredSecret(connection);
        }

        // The reader is told not to decrypt while this runs, so the stored value comes back as it is.
        private static string ReadStoredSecret(MySqlConnection connection) {
            // The previous flag is restored in finally, so a caller that already set it keeps its
            // setting even if the read throws.
            var previous = MemberFieldSession.SuppressDecrypt.Value;
            MemberFieldSession.SuppressDecrypt.Value = true;
            try {
                using (var command = new MySqlCommand("SELECT secret FROM email_tracking_settings WHERE id = 1", connection))
                using (var reader = command.ExecuteReader()) {
                    if (!reader.Read() || reader.IsDBNull(0)) {
                        return string.Empty;
                    }
                    return reader.GetString(0);
                }
            } finally {
                MemberFieldSession.SuppressDecrypt.Value = previous;
            }
        }

        /// <summary>
        /// If the connection cannot be made, it returns the fallback without logging. Otherwise it
        /// runs Ensure and the work inside try, logs any exception and returns the fallback, and
        /// always disconnects. Ensure runs on every call, so the CREATE IF NOT EXISTS statements
        /// run each time.
        /// </summary>
        private T Use<T>(Func<MySqlConnection, T> work, T fallback) {
            lock (_gate) {
                var db = PrineZoDatabase.Instance;
                if (!db.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) {
                    return fallback;
                }
                try {
                    Ensure(PrineZoDatabase.MelronorConnection);
                    return work(PrineZoDatabase.MelronorConnection);
                } catch (Exception exception) {
                    SimpleFileLogger.LogError("Email tracking could not use the church database.", exception);
                    return fallback;
                } finally {
                    db.DisconnectFromMySqlDatabase();
                }
            }
        }

        /// <summary>
        /// Creates the tables outside Use, without the _gate lock. It returns quietly when
        /// connecting fails or no connection is set, and logs any creation error without
        /// rethrowing.
        /// </summary>
        public static void EnsureSchema() {
            var db = PrineZoDatabase.Instance;
            if (!db.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization) || PrineZoDatabase.MelronorConnection == null) {
                return;
            }
            try {
                Ensure(PrineZoDatabase.MelronorConnection);
            } catch (Exception exception) {
                SimpleFileLogger.LogError("Email tracking tables were not created.", exception);
            } finally {
                db.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Runs the nine CREATE statements through TryEnsureTable. It then calls TryAddColumn for
        /// parent_public_id, for an email_sends table that was created without that column.
        /// </summary>
        private static void Ensure(MySqlConnection connection) {
            foreach (var sql in new[] { CreateSendsSql, CreateRecipientsSql, CreateLinksSql, CreateClicksSql, CreateSuppressionsSql, CreateSettingsSql, CreateEventsSql, CreateResendsSql, CreateResendBodiesSql }) {
                using (var command = new MySqlCommand(sql, connection)) {
                    PrineZoDatabase.TryEnsureTable(command);
                }
            }
            PrineZoDatabase.TryAddColumn(connection, "email_sends", "parent_public_id", "VARCHAR(40) NOT NULL DEFAULT ''");
        }

        /// <summary>
        /// Null becomes empty; surrounding spaces are removed and letters lowercased, so addresses
        /// that differ only in case or padding share one suppression row.
        /// </summary>
        private static string Normalize(string email) {
            return (email ?? string.Empty).Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Null becomes empty and longer text is cut to max characters. For example, a
        /// 350-character detail with max 300 keeps its first 300 characters.
        /// </summary>
        private static string Trim(string value, int max) {
            var text = value ?? string.Empty;
            return text.Length > max ? text.Substring(0, max) : text;
        }
    }
}
