/*
 * Stores benevolence requests in MySQL and moves them from filing through decision to payment. A
 * validated draft becomes a Pending request with its attachment rows and a "submitted" history
 * row. A decision updates that request only while it is still waiting, and when the outcome
 * creates aid it also writes one benevolence_aid row. Marking a payment then fills in that aid
 * row's pay fields. Each public method, once past its input checks, calls EnsureBenevolenceSchema,
 * opens the shared MelronorConnection and closes it in a finally block, and the private helpers
 * run their commands on that open connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using MySqlConnector;

namespace PrineZo
{
    // Benevolence & grants: a request turned in (by a staff member or a member at the kiosk) becomes
    // a row a benevolence team approves or declines, and approving one writes the matching row in
    // the aid log. The kind of help asked for is kept with the request.
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns the new request id, the id already filed for the same mail identity, or 0 when
        /// the draft is rejected, the connection can't be opened or a step throws. Errors are
        /// logged rather than thrown.
        /// </summary>
        public int InsertBenevolenceRequest(BenevolenceDraft draft, string mailIdentity, IReadOnlyList<string> files)
        {
            // Any non-empty result from BenevolenceRules.Validate rejects the draft before the
            // schema check or any connection work.
            if (draft == null || BenevolenceRules.Validate(draft).Length > 0) return 0;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                // A null or blank identity becomes empty, which means the request has no mail
                // source: no duplicate lookup is made and mail_identity is stored as NULL.
                string identity = (mailIdentity ?? string.Empty).Trim();
                // A mail that was recorded before (a watcher that crashed between this insert and its bookkeeping)
                // returns the remembered request rather than filing it again.
                if (identity.Length > 0)
                {
                    int existing = BenevolenceIdForMail(identity);
                    if (existing > 0) return existing;
                }
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO benevolence_requests
(summary, assigned_person_id, status, created_at, recipient_person_id, requester_name, phone, email, help_kind, needed_on, amount_requested, notes, fund_name, source, mail_identity)
VALUES (@summary, NULL, @status, @created, @person, @name, @phone, @email, @kind, @needed, @amount, @notes, @fund, @source, @mail)", MelronorConnection))
                {
                    // The timestamp is held once so the request row and its "submitted" history
                    // row carry exactly the same time.
                    DateTime createdAt = DateTime.Now;
                    // Trim strips surrounding whitespace first and then cuts to the length given,
                    // so a 250-character summary keeps its first 200 characters.
                    command.Parameters.AddWithValue("@summary", Trim(BenevolenceRules.Summary(draft), 200));
                    command.Parameters.AddWithValue("@status", "Pending");
                    command.Parameters.AddWithValue("@created", createdAt);
                    // A person id of 0 or less means no linked person and is stored as NULL. The
                    // readers turn that NULL back into 0.
                    command.Parameters.AddWithValue("@person", draft.RecipientPersonId > 0 ? draft.RecipientPersonId : (object)DBNull.Value);
                    command.Parameters.AddWithValue("@name", Trim(draft.Name, 200));
                    command.Parameters.AddWithValue("@phone", Trim(draft.Phone, 50));
                    command.Parameters.AddWithValue("@email", Trim(draft.Email, 254));
                    // The help kind is stored trimmed and lowercased, so " Rent " and "rent" are
                    // saved the same way.
                    command.Parameters.AddWithValue("@kind", draft.Kind.Trim().ToLowerInvariant());
                    // Only the date part is kept, so any time of day on NeededOn is dropped.
                    command.Parameters.AddWithValue("@needed", draft.NeededOn.HasValue ? draft.NeededOn.Value.Date : (object)DBNull.Value);
                    command.Parameters.AddWithValue("@amount", draft.Amount);
                    command.Parameters.AddWithValue("@notes", draft.Notes ?? string.Empty);
                    command.Parameters.AddWithValue("@fund", Trim(draft.Fund, 120));
                    command.Parameters.AddWithValue("@source", Trim(draft.Source, 20));
                    // An empty identity is stored as NULL. That is one of the two states
                    // RememberBenevolenceMail is allowed to fill in later.
                    command.Parameters.AddWithValue("@mail", identity.Length == 0 ? (object)DBNull.Value : Trim(identity, 255));
                    command.ExecuteNonQuery();
                    // LastInsertedId is a long and is narrowed to the int id used everywhere else
                    // in this class.
                    int requestId = (int)command.LastInsertedId;
                    // Attachments are written on the same open connection, so this must happen
                    // before the finally block disconnects.
                    SaveBenevolenceFiles(requestId, files);
                    // The history row is best effort: if it fails the error is logged and the
                    // request id is still returned. Its actor is the requester's name and its
                    // amount is the amount requested.
                    try { InsertBenevolenceEvent(requestId, createdAt, "submitted", draft.Name, 0, draft.Amount, string.Empty, draft.Source, string.Empty, string.Empty); } catch (Exception exception) { SimpleFileLogger.LogError("A benevolence history row could not be saved.", exception); }
                    return requestId;
                }
            }
            catch (Exception exception) { SimpleFileLogger.LogError("A benevolence request could not be saved.", exception); return 0; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        // Has a request been filed for this mail item? Lets the mailbox watcher tell "never seen it"
        // from "seen it, but the bookkeeping write failed last time" and so never files one twice.
        public bool BenevolenceMailExists(string mailIdentity)
        {
            // Identities are trimmed here the same way as on insert, so lookups match what was
            // stored. An empty identity answers false without touching the database.
            string identity = (mailIdentity ?? string.Empty).Trim();
            if (identity.Length == 0) return false;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            // There is no catch here, so a query error reaches the caller, though the connection
            // is still closed by the finally block.
            try { return BenevolenceIdForMail(identity) > 0; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Reports whether a row with this id exists, whatever its status. Ids of 0 or less answer
        /// false without a query, and query errors are not caught here.
        /// </summary>
        public bool BenevolenceRequestExists(int requestId)
        {
            if (requestId <= 0) return false;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand("SELECT request_id FROM benevolence_requests WHERE request_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", requestId);
                    object value = command.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches, and DBNull would only come
                    // from a NULL column value, so both count as absent.
                    return value != null && value != DBNull.Value;
                }
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        // Remembers which mail item produced a request, so the watcher can see "already handled" at once
        // instead of waiting for its next sweep of the table.
        public void RememberBenevolenceMail(int requestId, string mailIdentity)
        {
            string identity = (mailIdentity ?? string.Empty).Trim();
            if (requestId <= 0 || identity.Length == 0) return;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // Only an empty or NULL identity is filled in, so an identity already recorded,
                // for example by the insert itself, is never replaced by a later call. Failures
                // are logged, not thrown.
                using (MySqlCommand command = new MySqlCommand("UPDATE benevolence_requests SET mail_identity = @mail WHERE request_id = @id AND (mail_identity IS NULL OR mail_identity = '')", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@mail", Trim(identity, 255));
                    command.Parameters.AddWithValue("@id", requestId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception) { SimpleFileLogger.LogError("A benevolence mail identity could not be saved.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Lists requests in the three waiting statuses, the same set DecideBenevolence's update
        /// accepts. They come oldest first, with request_id breaking ties on equal created_at. If
        /// reading fails partway, the rows already read are still returned.
        /// </summary>
        public List<BenevolenceRequestEntry> ListWaitingBenevolence()
        {
            var entries = new List<BenevolenceRequestEntry>();
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return entries;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"SELECT request_id, summary, recipient_person_id, requester_name, phone, email,
help_kind, needed_on, amount_requested, notes, fund_name, status, decision_note, created_at
FROM benevolence_requests WHERE status IN ('Pending', 'NeedsInfo', 'SentBack') ORDER BY created_at, request_id", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                    while (reader.Read()) entries.Add(ReadBenevolenceRequest(reader));
            }
            catch (Exception exception) { SimpleFileLogger.LogError("Waiting benevolence requests could not be read.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
            return entries;
        }

        // What has been given before, by whom and when — linked by the person when the request named one,
        // otherwise by the name exactly as it was typed at the time.
        public List<BenevolenceAidEntry> ListBenevolenceHistory(int personId, string name)
        {
            // An empty list is returned when the connection fails, and a partial one if reading
            // throws after some rows.
            var entries = new List<BenevolenceAidEntry>();
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return entries;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"SELECT aid_id, request_id, recipient_person_id, recipient_name, help_kind, aid_date, amount,
approver_name, fund_name, pay_method, pay_detail
FROM benevolence_aid WHERE (@person > 0 AND recipient_person_id = @person) OR (@person <= 0 AND recipient_name = @name)
ORDER BY aid_date, aid_id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@person", personId);
                    command.Parameters.AddWithValue("@name", (name ?? string.Empty).Trim());
                    using (MySqlDataReader reader = command.ExecuteReader()) while (reader.Read()) entries.Add(ReadBenevolenceAid(reader));
                }
            }
            catch (Exception exception) { SimpleFileLogger.LogError("Benevolence history could not be read.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
            return entries;
        }

        /// <summary>
        /// Returns the whole aid log ordered by aid date, with aid_id breaking ties. Errors are
        /// logged and leave whatever rows were read before them.
        /// </summary>
        public List<BenevolenceAidEntry> ListBenevolenceAid()
        {
            var entries = new List<BenevolenceAidEntry>();
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return entries;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"SELECT aid_id, request_id, recipient_person_id, recipient_name, help_kind, aid_date, amount, approver_name, fund_name,
pay_method, pay_detail FROM benevolence_aid ORDER BY aid_date, aid_id", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader()) while (reader.Read()) entries.Add(ReadBenevolenceAid(reader));
            }
            catch (Exception exception) { SimpleFileLogger.LogError("The benevolence aid log could not be read.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
            return entries;
        }

        // Applies a decision in one statement that only touches a request still waiting, so two
        // people deciding at once can't both write it — the second one finds nothing to update.
        public bool DecideBenevolence(int requestId, BenevolenceOutcome outcome, int userId, string approverName)
        {
            // Only a request id above 0 and an outcome marked Ok go any further, so a failed
            // outcome never reaches the database.
            if (requestId <= 0 || outcome == null || !outcome.Ok) return false;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                BenevolenceRequestEntry request = null;
                // The current row is read first, both to check its status and to copy its
                // recipient, name, kind, needed-on date and fund into the aid row.
                using (MySqlCommand read = new MySqlCommand(@"SELECT request_id, summary, recipient_person_id, requester_name, phone, email,
help_kind, needed_on, amount_requested, notes, fund_name, status, decision_note, created_at FROM benevolence_requests WHERE request_id = @id", MelronorConnection))
                {
                    read.Parameters.AddWithValue("@id", requestId);
                    using (MySqlDataReader reader = read.ExecuteReader())
                        if (reader.Read()) request = ReadBenevolenceRequest(reader);
                }
                // A missing or already decided request returns false here without attempting the
                // update.
                if (request == null || !BenevolenceStatus.StillWaiting(request.Status)) return false;

                DateTime decidedAt = DateTime.Now;
                // The conditional update is what makes deciding race-safe.
                using (MySqlCommand command = new MySqlCommand(@"UPDATE benevolence_requests
SET status = @status, decision_note = @note, amount_approved = @amount, decided_by_user_id = @user, decided_at = @when, approver_name = @approver
WHERE request_id = @id AND status IN ('Pending', 'NeedsInfo', 'SentBack')", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", outcome.Status);
                    command.Parameters.AddWithValue("@note", outcome.Note ?? string.Empty);
                    // amount_approved is written only for outcomes that create aid; otherwise it
                    // is NULL, and ListBenevolenceLog's COALESCE then looks at the aid row or
                    // falls back to 0.
                    command.Parameters.AddWithValue("@amount", outcome.CreatesAid ? outcome.Amount : (object)DBNull.Value);
                    // A user id of 0 or less is stored as NULL rather than as a fake user.
                    command.Parameters.AddWithValue("@user", userId > 0 ? userId : (object)DBNull.Value);
                    command.Parameters.AddWithValue("@when", decidedAt);
                    command.Parameters.AddWithValue("@approver", Trim(approverName, 200));
                    command.Parameters.AddWithValue("@id", requestId);
                    // Zero affected rows means the request left the waiting set after it was read.
                    // The method returns false with no aid row and no history row written.
                    if (command.ExecuteNonQuery() == 0) return false;

                    if (outcome.CreatesAid)
                    {
                        try
                        {
                            using (MySqlCommand aid = new MySqlCommand(@"INSERT INTO benevolence_aid
(request_id, recipient_person_id, recipient_name, help_kind, aid_date, amount, approved_by_user_id, approver_name, fund_name)
VALUES (@id, @person, @name, @kind, @day, @amount, @user, @approver, @fund)", MelronorConnection))
                            {
                                aid.Parameters.AddWithValue("@id", requestId);
                                aid.Parameters.AddWithValue("@person", request.RecipientPersonId > 0 ? request.RecipientPersonId : (object)DBNull.Value);
                                aid.Parameters.AddWithValue("@name", Trim(request.Name, 200));
                                aid.Parameters.AddWithValue("@kind", request.Kind);
                                // The aid is dated on the requested needed-on day when there is
                                // one, otherwise on today's date. A request needed a week out is
                                // logged on that later day, not on the decision day.
                                aid.Parameters.AddWithValue("@day", (request.NeededOn ?? DateTime.Today).Date);
                                aid.Parameters.AddWithValue("@amount", outcome.Amount);
                                aid.Parameters.AddWithValue("@user", userId > 0 ? userId : (object)DBNull.Value);
                                aid.Parameters.AddWithValue("@approver", Trim(approverName, 200));
                                aid.Parameters.AddWithValue("@fund", Trim(request.Fund, 120));
                                aid.ExecuteNonQuery();
                            }
                        }
                        catch (Exception exception)
                        {
                            // An approved request with no aid row would look given when it never was, so the
                            // decision is backed out rather than left half written.
                            SimpleFileLogger.LogError("An approved benevolence gift could not be logged.", exception);
                            // Restores the status read before the update and clears the approved
                            // amount and decision time, then reports failure. If this revert
                            // itself throws, the outer catch logs it and returns false.
                            using (MySqlCommand revert = new MySqlCommand("UPDATE benevolence_requests SET status = @status, amount_approved = NULL, decided_at = NULL WHERE request_id = @id", MelronorConnection))
                            {
                                revert.Parameters.AddWithValue("@status", request.Status);
                                revert.Parameters.AddWithValue("@id", requestId);
                                revert.ExecuteNonQuery();
                                return false;
                            }
                        }
                    }
                    try
                    {
                        // BenevolenceEvent.ForStatus picks the history event type for the new
                        // status. An empty result means no history row is written for that status.
                        string type = BenevolenceEvent.ForStatus(outcome.Status);
                        // The amount is recorded in history only when aid was created, so declines
                        // and send-backs carry a NULL amount.
                        if (type.Length > 0) InsertBenevolenceEvent(requestId, decidedAt, type, approverName, userId, outcome.CreatesAid ? outcome.Amount : (decimal?)null, outcome.Note, string.Empty, string.Empty, string.Empty);
                    }
                    catch (Exception exception) { SimpleFileLogger.LogError("A benevolence decision was saved without its history row.", exception); }
                    // True means the status changed and, for aid outcomes, the aid row exists. A
                    // failed history row does not change this result.
                    return true;
                }
            }
            catch (Exception exception) { SimpleFileLogger.LogError("A benevolence decision could not be saved.", exception); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        // Records how an approved gift was paid. Saying what you spent is not editing what was given,
        // so this only fills in the pay_* fields and leaves amount and date alone.
        public bool MarkBenevolencePayment(int aidId, string method, string detail, int userId = 0, string actorName = null)
        {
            // The method must be one of three exact lowercase values after trimming, so "Check" or
            // "cash" returns false before any connection work.
            if (aidId <= 0) return false;
            string clean = (method ?? string.Empty).Trim();
            if (clean != "check" && clean != "gift_card" && clean != "vendor") return false;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                int requestId = 0;
                // The owning request id is looked up so the "paid" history row attaches to the
                // request. An aid id with no row returns false here.
                using (MySqlCommand read = new MySqlCommand("SELECT request_id FROM benevolence_aid WHERE aid_id = @id", MelronorConnection))
                {
                    read.Parameters.AddWithValue("@id", aidId);
                    object value = read.ExecuteScalar();
                    if (value == null || value == DBNull.Value) return false;
                    requestId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                DateTime paidAt = DateTime.Now;
                // Nothing stops a second call from overwriting earlier pay fields and paid_at, and
                // each successful call adds another "paid" history row.
                using (MySqlCommand command = new MySqlCommand("UPDATE benevolence_aid SET pay_method = @method, pay_detail = @detail, paid_at = @when, paid_by_user_id = @user, paid_by_name = @actor WHERE aid_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@method", clean);
                    command.Parameters.AddWithValue("@detail", Trim(detail, 200));
                    command.Parameters.AddWithValue("@when", paidAt);
                    command.Parameters.AddWithValue("@user", userId > 0 ? userId : (object)DBNull.Value);
                    command.Parameters.AddWithValue("@actor", Trim(actorName, 200));
                    command.Parameters.AddWithValue("@id", aidId);
                    if (command.ExecuteNonQuery() == 0) return false;
                    // The raw detail is passed on, and InsertBenevolenceEvent trims it to the same
                    // 200 characters stored on the aid row.
                    try { InsertBenevolenceEvent(requestId, paidAt, "paid", actorName, userId, null, string.Empty, string.Empty, clean, detail); } catch (Exception exception) { SimpleFileLogger.LogError("A benevolence payment was saved without its history row.", exception); }
                    return true;
                }
            }
            catch (Exception exception) { SimpleFileLogger.LogError("A benevolence payment could not be saved.", exception); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        // Every request ever filed, paid or not. The audit view, so a decision on its own is here too;
        // payment details are joined onto their gift when there is one.
        public List<BenevolenceLogEntry> ListBenevolenceLog()
        {
            var entries = new List<BenevolenceLogEntry>();
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return entries;
            try
            {
                // The LEFT JOIN keeps requests that have no aid row, and each matching aid row
                // yields its own output row. For the approved amount, the request's own value
                // wins, then the aid amount, then 0, so a declined request with no gift shows 0.
                using (MySqlCommand command = new MySqlCommand(@"SELECT r.request_id, r.recipient_person_id, r.requester_name, r.help_kind, r.created_at,
r.amount_requested, COALESCE(r.amount_approved, a.amount, 0) AS amount_approved, r.status, r.approver_name, r.fund_name, r.notes,
a.aid_id, a.pay_method, a.pay_detail
FROM benevolence_requests r LEFT JOIN benevolence_aid a ON a.request_id = r.request_id
ORDER BY r.created_at, r.request_id", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                    while (reader.Read()) entries.Add(ReadBenevolenceLog(reader));
            }
            catch (Exception exception) { SimpleFileLogger.LogError("The benevolence aid log could not be read.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
            return entries;
        }

        /// <summary>
        /// A request id of 0 or less returns an empty list without a query.
        /// </summary>
        public List<BenevolenceHistoryEvent> ListBenevolenceEvents(int requestId)
        {
            var entries = new List<BenevolenceHistoryEvent>();
            if (requestId <= 0) return entries;
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return entries;
            try
            {
                // Events are ordered by time, with event_id breaking ties when two events share a
                // timestamp.
                using (MySqlCommand command = new MySqlCommand(@"SELECT event_id, request_id, occurred_at, event_type, actor_name, amount, note, source, pay_method, pay_detail
FROM benevolence_history WHERE request_id = @id ORDER BY occurred_at, event_id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", requestId);
                    using (MySqlDataReader reader = command.ExecuteReader()) while (reader.Read()) entries.Add(ReadBenevolenceEvent(reader));
                }
            }
            catch (Exception exception) { SimpleFileLogger.LogError("Benevolence history could not be read.", exception); }
            finally { DisconnectFromMySqlDatabase(); }
            return entries;
        }

        /// <summary>
        /// Runs on the connection its caller already opened and lets any query error reach that
        /// caller. LIMIT 1 returns a single id even if several rows share an identity, and 0 means
        /// none.
        /// </summary>
        private int BenevolenceIdForMail(string identity)
        {
            using (MySqlCommand command = new MySqlCommand("SELECT request_id FROM benevolence_requests WHERE mail_identity = @mail LIMIT 1", MelronorConnection))
            {
                command.Parameters.AddWithValue("@mail", identity);
                object value = command.ExecuteScalar();
                return value != null && value != DBNull.Value ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
            }
        }

        /// <summary>
        /// Each non-blank path becomes one attachment row, and null or blank entries are skipped.
        /// The name is the last path segment, so a path ending in "docs\bill.pdf" stores
        /// "bill.pdf", with the full path cut to 500 characters.
        /// </summary>
        private void SaveBenevolenceFiles(int requestId, IReadOnlyList<string> files)
        {
            if (requestId <= 0 || files == null) return;
            foreach (string file in files)
            {
                string trimmed = (file ?? string.Empty).Trim();
                if (trimmed.Length == 0) continue;
                using (MySqlCommand command = new MySqlCommand("INSERT INTO benevolence_attachments (request_id, file_name, stored_path) VALUES (@id, @name, @path)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", requestId);
                    command.Parameters.AddWithValue("@name", Trim(Path.GetFileName(trimmed), 255));
                    command.Parameters.AddWithValue("@path", Trim(trimmed, 500));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Adds a column only when information_schema shows it missing from the current database,
        /// so running it again does nothing.
        /// </summary>
        private void EnsureBenevolenceColumn(string table, string column, string definition)
        {
            // Only these two table names pass, which limits the table the ALTER below can target.
            if (table != "benevolence_requests" && table != "benevolence_aid") return;
            using (MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME = @column", MelronorConnection))
            {
                command.Parameters.AddWithValue("@table", table);
                command.Parameters.AddWithValue("@column", column);
                object value = command.ExecuteScalar();
                if (value != null && value != DBNull.Value && Convert.ToInt32(value, CultureInfo.InvariantCulture) > 0) return;
            }
            // Table and column names can't be bound as parameters, so the DDL text is built by
            // joining the strings.
            using (MySqlCommand command = new MySqlCommand("ALTER TABLE " + table + " ADD COLUMN " + column + " " + definition, MelronorConnection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds history rows from existing request and aid data. Each of the three inserts skips
        /// requests that already have that kind of event, so running it again adds nothing new.
        /// </summary>
        private void BackfillBenevolenceHistory()
        {
            // A "submitted" row takes the request's created_at, requester and requested amount. A
            // NULL source is recorded as "staff".
            using (MySqlCommand command = new MySqlCommand(@"INSERT INTO benevolence_history (request_id, occurred_at, event_type, actor_name, amount, note, source)
SELECT r.request_id, r.created_at, 'submitted', r.requester_name, r.amount_requested, '', IFNULL(r.source, 'staff')
FROM benevolence_requests r WHERE NOT EXISTS (SELECT 1 FROM benevolence_history h WHERE h.request_id = r.request_id AND h.event_type = 'submitted')", MelronorConnection))
                command.ExecuteNonQuery();
            // A decision row uses decided_at, or created_at when that is NULL. The CASE maps each
            // decided status to the lowercase event type, for example NeedsInfo to "info".
            using (MySqlCommand command = new MySqlCommand(@"INSERT INTO benevolence_history (request_id, occurred_at, event_type, actor_name, actor_user_id, amount, note)
SELECT r.request_id, IFNULL(r.decided_at, r.created_at), CASE r.status WHEN 'Approved' THEN 'approved' WHEN 'Declined' THEN 'declined' WHEN 'NeedsInfo' THEN 'info' WHEN 'SentBack' THEN 'sentback' ELSE '' END,
r.approver_name, r.decided_by_user_id, r.amount_approved, IFNULL(r.decision_note, '')
FROM benevolence_requests r WHERE r.status IN ('Approved', 'Declined', 'NeedsInfo', 'SentBack') AND NOT EXISTS (SELECT 1 FROM benevolence_history h WHERE h.request_id = r.request_id AND h.event_type IN ('approved', 'declined', 'info', 'sentback'))", MelronorConnection))
                command.ExecuteNonQuery();
            // "paid" rows come only from aid rows with one of the three accepted pay methods. They
            // are timed at paid_at, or at the aid date when paid_at is missing.
            using (MySqlCommand command = new MySqlCommand(@"INSERT INTO benevolence_history (request_id, occurred_at, event_type, actor_name, actor_user_id, pay_method, pay_detail)
SELECT a.request_id, IFNULL(a.paid_at, a.aid_date), 'paid', IFNULL(a.paid_by_name, ''), a.paid_by_user_id, a.pay_method, IFNULL(a.pay_detail, '')
FROM benevolence_aid a WHERE a.pay_method IN ('check', 'gift_card', 'vendor') AND NOT EXISTS (SELECT 1 FROM benevolence_history h WHERE h.request_id = a.request_id AND h.event_type = 'paid')", MelronorConnection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes nothing for a request id of 0 or less or a blank event type. Errors are thrown to
        /// the caller, which each public caller wraps so a failed history row is only logged.
        /// </summary>
        private void InsertBenevolenceEvent(int requestId, DateTime when, string eventType, string actorName, int userId, decimal? amount, string note, string source, string payMethod, string payDetail)
        {
            if (requestId <= 0 || string.IsNullOrWhiteSpace(eventType)) return;
            using (MySqlCommand command = new MySqlCommand(@"INSERT INTO benevolence_history (request_id, occurred_at, event_type, actor_name, actor_user_id, amount, note, source, pay_method, pay_detail)
VALUES (@id, @when, @type, @actor, @user, @amount, @note, @source, @pay, @detail)", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", requestId);
                command.Parameters.AddWithValue("@when", when);
                command.Parameters.AddWithValue("@type", Trim(eventType, 32));
                command.Parameters.AddWithValue("@actor", Trim(actorName, 200));
                // As elsewhere, a user id of 0 or less and a missing amount are stored as NULL,
                // and the text fields are cut to their column lengths.
                command.Parameters.AddWithValue("@user", userId > 0 ? userId : (object)DBNull.Value);
                command.Parameters.AddWithValue("@amount", amount.HasValue ? amount.Value : (object)DBNull.Value);
                command.Parameters.AddWithValue("@note", note ?? string.Empty);
                command.Parameters.AddWithValue("@source", Trim(source, 20));
                command.Parameters.AddWithValue("@pay", Trim(payMethod, 32));
                command.Parameters.AddWithValue("@detail", Trim(payDetail, 200));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads columns by name, so any SELECT feeding it must include every column used here.
        /// GetOrdinal throws for a missing one. A NULL person id becomes 0 and a NULL created_at
        /// becomes DateTime.MinValue.
        /// </summary>
        private static BenevolenceRequestEntry ReadBenevolenceRequest(MySqlDataReader reader)
        {
            return new BenevolenceRequestEntry
            {
                RequestId = ReadInt(reader, "request_id"),
                Summary = ReadString(reader, "summary"),
                RecipientPersonId = ReadNullableInt(reader, "recipient_person_id") ?? 0,
                Name = ReadString(reader, "requester_name"),
                Phone = ReadString(reader, "phone"),
                Email = ReadString(reader, "email"),
                Kind = ReadString(reader, "help_kind"),
                NeededOn = ReadDate(reader, "needed_on"),
                AmountRequested = ReadMoney(reader, "amount_requested"),
                Notes = ReadString(reader, "notes"),
                Fund = ReadString(reader, "fund_name"),
                Status = ReadString(reader, "status"),
                DecisionNote = ReadString(reader, "decision_note"),
                CreatedAt = ReadDate(reader, "created_at") ?? DateTime.MinValue
            };
        }

        /// <summary>
        /// The aid_id and pay columns come from the LEFT JOIN, so a request with no gift reads
        /// AidId as 0.
        /// </summary>
        private static BenevolenceLogEntry ReadBenevolenceLog(MySqlDataReader reader)
        {
            return new BenevolenceLogEntry
            {
                RequestId = ReadInt(reader, "request_id"),
                AidId = ReadNullableInt(reader, "aid_id") ?? 0,
                RecipientPersonId = ReadNullableInt(reader, "recipient_person_id") ?? 0,
                RecipientName = ReadString(reader, "requester_name"),
                HelpKind = ReadString(reader, "help_kind"),
                RequestedOn = ReadDate(reader, "created_at") ?? DateTime.MinValue,
                AmountRequested = ReadMoney(reader, "amount_requested"),
                AmountApproved = ReadMoney(reader, "amount_approved"),
                Status = ReadString(reader, "status"),
                ApproverName = ReadString(reader, "approver_name"),
                FundName = ReadString(reader, "fund_name"),
                Notes = ReadString(reader, "notes"),
                PayMethod = ReadString(reader, "pay_method"),
                PayDetail = ReadString(reader, "pay_detail")
            };
        }

        /// <summary>
        /// Amount stays nullable so an event with no amount, such as a decline or a payment, can be
        /// told apart from a zero amount.
        /// </summary>
        private static BenevolenceHistoryEvent ReadBenevolenceEvent(MySqlDataReader reader)
        {
            return new BenevolenceHistoryEvent
            {
                EventId = ReadInt(reader, "event_id"),
                RequestId = ReadInt(reader, "request_id"),
                OccurredAt = ReadDate(reader, "occurred_at") ?? DateTime.MinValue,
                EventType = ReadString(reader, "event_type"),
                ActorName = ReadString(reader, "actor_name"),
                Amount = ReadNullableMoney(reader, "amount"),
                Note = ReadString(reader, "note"),
                Source = ReadString(reader, "source"),
                PayMethod = ReadString(reader, "pay_method"),
                PayDetail = ReadString(reader, "pay_detail")
            };
        }

        /// <summary>
        /// Maps one benevolence_aid row. A NULL person id becomes 0 and a NULL aid date becomes
        /// DateTime.MinValue.
        /// </summary>
        private static BenevolenceAidEntry ReadBenevolenceAid(MySqlDataReader reader)
        {
            return new BenevolenceAidEntry
            {
                AidId = ReadInt(reader, "aid_id"),
                RequestId = ReadInt(reader, "request_id"),
                RecipientPersonId = ReadNullableInt(reader, "recipient_person_id") ?? 0,
                RecipientName = ReadString(reader, "recipient_name"),
                HelpKind = ReadString(reader, "help_kind"),
                AidDate = ReadDate(reader, "aid_date") ?? DateTime.MinValue,
                Amount = ReadMoney(reader, "amount"),
                ApproverName = ReadString(reader, "approver_name"),
                FundName = ReadString(reader, "fund_name"),
                PayMethod = ReadString(reader, "pay_method"),
                PayDetail = ReadString(reader, "pay_detail")
            };
        }

        /// <summary>
        /// A NULL amount reads as 0m, so callers can't tell "none" from zero; ReadNullableMoney
        /// keeps that difference.
        /// </summary>
        private static decimal ReadMoney(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? 0m : reader.GetDecimal(ordinal);
        }

        private static decimal? ReadNullableMoney(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? null : (decimal?)reader.GetDecimal(ordinal);
        }

        /// <summary>
        /// Null becomes empty, surrounding whitespace is removed, then the text is cut to max
        /// characters, so "  abcdef " with max 3 gives "abc". It never returns null.
        /// </summary>
        private static string Trim(string value, int max)
        {
            string clean = (value ?? string.Empty).Trim();
            return clean.Length > max ? clean.Substring(0, max) : clean;
        }
    }
}
