/*
 * Keeps public website form submissions in a MySQL queue table and moves them from 'Pending' to
 * 'Approved', 'Rejected' or 'Closed'. It also keeps the approval and arrival-notice flags on
 * prayer requests and facility reservations. Each public method opens the shared
 * MelronorConnection, runs one statement and disconnects in its finally block. The Ensure* helpers
 * and FindWebsiteFormByIdentity connect and disconnect on their own, so they are called before the
 * caller connects, never while its connection is in use. Forms are matched by message identity,
 * prayer forms follow their prayer_requests row, and the media_imported flag tracks approved media
 * apart from status.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Website form queue: prayer, facility and <c>Announcement</c> requests held until staff
    /// approve, reject or close them. Attached media stays listed on the queue row until the
    /// PrineZo user marks it imported.
    /// </summary>
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Every prayer text already on file (active <c>prayer_requests</c> plus any request
        /// waiting for approval), so the website form can recognise an identical submission.
        /// Rows tied to a class or a notification, and rows marked moved, are excluded.
        /// </summary>
        public List<string> GetPrayerSummariesForDuplicateCheck()
        {
            var summaries = new List<string>();
            EnsurePrayerApprovalColumns();
            // On a failed connection the caller gets an empty list, which reads the same as "no
            // prayers on file".
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return summaries;
            }

            try
            {
                // A pending request counts even though it is still inactive, so a resubmission is
                // caught before staff decide. The third condition lets a NULL approval_status
                // through, because NULL <> 'Moved' alone would drop it.
                const string sql = @"
                    SELECT summarized_prayer_request
                    FROM prayer_requests
                    WHERE (active = 1 OR approval_status = 'Pending')
                      AND (class_id IS NULL OR class_id = 0)
                      AND (notification_id IS NULL OR notification_id = 0)
                      AND (approval_status IS NULL OR approval_status <> 'Moved');";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Rows are added as they are read, so if reading fails part way the list
                        // returned holds the rows read so far.
                        summaries.Add(ReadString(reader, "summarized_prayer_request"));
                    }
                }
            }
            catch (Exception exception)
            {
                // The error is logged but not raised, so a failed read yields an empty or partial
                // list rather than an exception.
                SimpleFileLogger.LogError("Prayer summaries could not be read.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return summaries;
        }

        /// <summary>
        /// Approve or reject a prayer request written by the public prayer form. Only a pending
        /// request changes, so a decision already made is never overridden. A rejected request
        /// stays on file with <c>approval_status = 'Rejected'</c> and is set inactive instead of
        /// being deleted.
        /// </summary>
        public bool SetPrayerApproval(int id, bool approve)
        {
            // Ids of zero or below are rejected without touching the database.
            if (id <= 0)
            {
                return false;
            }

            // This connects and disconnects on its own, so it runs before this method's own
            // connection is opened.
            EnsurePrayerApprovalColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The approval_status = 'Pending' guard makes a second call on the same id update
                // no row and return false.
                const string sql = @"
                    UPDATE prayer_requests
                    SET approval_status = @status, active = @active, date_updated = @updated
                    WHERE id = @id AND approval_status = 'Pending';";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", approve ? "Approved" : "Rejected");
                    // The bool maps straight to active: an approved request becomes active and a
                    // rejected one inactive, so a rejected row drops out of the active listing.
                    command.Parameters.AddWithValue("@active", approve);
                    command.Parameters.AddWithValue("@updated", DateTime.Now);
                    command.Parameters.AddWithValue("@id", id);
                    // True only when exactly the pending row was found and changed. A missing id
                    // and an already decided request both give false.
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A prayer request could not be approved.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Marks the arrival notice of a prayer request as sent.
        /// </summary>
        public void MarkPrayerNoticeSent(int id)
        {
            if (id <= 0)
            {
                return;
            }

            EnsurePrayerApprovalColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // No status guard here: the flag is set whatever the request's approval state, and
                // repeating the call is harmless.
                const string sql = "UPDATE prayer_requests SET arrival_notice_sent = 1 WHERE id = @id;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A prayer arrival notice could not be marked sent.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Queues one website form and returns its queue id. A non-blank identity that is already
        /// on file returns the existing row's id instead of inserting again. Zero means the form
        /// could not be queued.
        /// </summary>
        public int InsertWebsiteForm(WebsiteFormQueueItem item, string identity)
        {
            EnsureWebsiteFormTable();
            // Surrounding spaces are trimmed, so " abc " and "abc" count as the same identity both
            // here and in the stored row.
            string normalized = (identity ?? string.Empty).Trim();
            if (normalized.Length > 0)
            {
                // This lookup runs before the connection below is opened, because it opens and
                // closes its own.
                int existing = FindWebsiteFormByIdentity(normalized);
                if (existing > 0)
                {
                    return existing;
                }
            }

            // A failed connection returns 0, which callers can tell apart from any real
            // AUTO_INCREMENT id because those start at 1.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                const string sql = @"
                    INSERT INTO website_form_queue (
                        form_kind, status, message_identity, subject, title, body,
                        submitter_name, submitter_email, prayer_request_id,
                        calendar_event_id, facility_id, facility_reservation_id, facility_name,
                        event_on, payload, media_files, notice_sent)
                    VALUES (
                        @kind, 'Pending', @identity, @subject, @title, @body,
                        @name, @email, @prayerId,
                        @calendarId, @facilityId, @reservationId, @facilityName,
                        @eventOn, @payload, @mediaFiles, @noticeSent);";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@kind", item.Kind ?? string.Empty);
                    // A blank identity is stored as NULL. MySQL lets a unique index hold many
                    // NULLs, so forms without an identity are never merged.
                    command.Parameters.AddWithValue("@identity", normalized.Length == 0 ? (object)DBNull.Value : normalized);
                    command.Parameters.AddWithValue("@subject", item.Subject ?? string.Empty);
                    // Only the title is cut, to its VARCHAR(255) width. The other text fields go
                    // in as given, apart from null becoming "".
                    command.Parameters.AddWithValue("@title", TrimQueue(item.Title, 255));
                    command.Parameters.AddWithValue("@body", item.Body ?? string.Empty);
                    command.Parameters.AddWithValue("@name", item.SubmitterName ?? string.Empty);
                    command.Parameters.AddWithValue("@email", item.SubmitterEmail ?? string.Empty);
                    // Ids of zero or below are stored as NULL, and ReadQueueItem turns NULL back
                    // into 0, so the round trip keeps 0.
                    command.Parameters.AddWithValue("@prayerId", item.PrayerRequestId > 0 ? (object)item.PrayerRequestId : DBNull.Value);
                    command.Parameters.AddWithValue("@calendarId", string.IsNullOrWhiteSpace(item.CalendarEventId) ? (object)DBNull.Value : item.CalendarEventId);
                    command.Parameters.AddWithValue("@facilityId", item.FacilityId > 0 ? (object)item.FacilityId : DBNull.Value);
                    command.Parameters.AddWithValue("@reservationId", item.FacilityReservationId > 0 ? (object)item.FacilityReservationId : DBNull.Value);
                    command.Parameters.AddWithValue("@facilityName", item.FacilityName ?? string.Empty);
                    // Only the date part is kept, matching the DATE column. 14:30 on a given day
                    // is stored as that day.
                    command.Parameters.AddWithValue("@eventOn", item.EventOn.HasValue ? (object)item.EventOn.Value.Date : DBNull.Value);
                    command.Parameters.AddWithValue("@payload", item.Payload ?? string.Empty);
                    command.Parameters.AddWithValue("@mediaFiles", string.IsNullOrWhiteSpace(item.MediaFiles) ? (object)DBNull.Value : item.MediaFiles);
                    command.Parameters.AddWithValue("@noticeSent", item.NoticeSent);
                    command.ExecuteNonQuery();
                    // LastInsertedId is a long and is cast to int, which matches the INT
                    // AUTO_INCREMENT id column.
                    return (int)command.LastInsertedId;
                }
            }
            catch (MySqlException exception) when (exception.ErrorCode == MySqlErrorCode.DuplicateKeyEntry)
            {
                // Another writer inserted the same identity between the lookup above and this
                // insert, so the unique key rejected the row. That row's id is returned, and with
                // no identity there is nothing to look up, so the result is 0.
                return normalized.Length == 0 ? 0 : FindWebsiteFormByIdentity(normalized);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A website form could not be queued.", exception);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The queue state for a form, by its unique identity (the form's own message id).
        /// "Pending" while waiting for staff, "Approved" once it is live, "Rejected" if staff
        /// said no, "" if the form is not on file or could not be read.
        /// </summary>
        public string WebsiteFormStatus(string identity)
        {
            // Two round trips: the identity is turned into an id first, and a blank or unknown
            // identity stops here with "".
            int id = FindWebsiteFormByIdentity(identity);
            if (id <= 0)
            {
                return string.Empty;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return string.Empty;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT status FROM website_form_queue WHERE id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    // A NULL status from the read becomes "", the same value used for "not on
                    // file".
                    return MemberFieldRead.Text(command) ?? string.Empty;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A website form status could not be read.", exception);
                return string.Empty;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Pending forms for staff review. Prayer forms are left out because they are decided
        /// through SetPrayerApproval and SetWebsiteFormStatusForPrayer.
        /// </summary>
        public List<WebsiteFormQueueItem> GetPendingWebsiteForms()
        {
            return GetWebsiteForms("status = 'Pending' AND form_kind <> 'Prayer'");
        }

        /// <summary>
        /// Approved forms that carry media the PrineZo user has not yet imported.
        /// </summary>
        public List<WebsiteFormQueueItem> ListApprovedFormsWithMedia()
        {
            // A media_files value of two characters or fewer counts as no media, as does NULL.
            // Rows drop out of this list once MarkWebsiteFormMediaImported sets media_imported.
            return GetWebsiteForms(
                "status = 'Approved' AND media_imported = 0 AND media_files IS NOT NULL AND CHAR_LENGTH(media_files) > 2");
        }

        /// <summary>
        /// The media carried by the most recent website form for a prayer request. formId comes
        /// back too, so the caller can mark the same queue row's media as added.
        /// </summary>
        public string MediaFilesForPrayer(int prayerId, out int formId)
        {
            formId = 0;
            if (prayerId <= 0)
            {
                return string.Empty;
            }

            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return string.Empty;
            }

            try
            {
                // Several queue rows can point at one prayer. Ordering by id descending and taking
                // one picks the one inserted last.
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT id, media_files
                    FROM website_form_queue
                    WHERE prayer_request_id = @id
                    ORDER BY id DESC
                    LIMIT 1;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", prayerId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        // With no matching row, formId stays 0 and the result is "", so the caller
                        // has nothing to mark.
                        if (!reader.Read())
                        {
                            return string.Empty;
                        }
                        // formId is set before the media is read, so the caller gets the row id
                        // together with its media.
                        formId = reader.GetInt32("id");
                        return ReadString(reader, "media_files");
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Prayer form media could not be read.", exception);
                // formId is reset because it may already have been set before the failure.
                formId = 0;
                return string.Empty;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Approves or rejects the pending queue rows of a website prayer, so they stop
        /// reading as still being held.
        /// </summary>
        public void SetWebsiteFormStatusForPrayer(int prayerId, bool approve)
        {
            if (prayerId <= 0)
            {
                return;
            }

            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Every pending row for the prayer changes in one statement. Rows already decided
                // keep their status, and reviewed_at and reviewed_by_user_id are left untouched.
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE website_form_queue
                    SET status = @status
                    WHERE prayer_request_id = @id AND status = 'Pending';", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", approve ? "Approved" : "Rejected");
                    command.Parameters.AddWithValue("@id", prayerId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A prayer form status could not be updated.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Records that a form's media has been imported or deliberately skipped. This does not
        /// change the queue row's status.
        /// </summary>
        public bool MarkWebsiteFormMediaImported(int formId)
        {
            // Ids of zero or below return false without connecting.
            if (formId <= 0)
            {
                return false;
            }
            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE website_form_queue SET media_imported = 1 WHERE id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", formId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Form media could not be marked added.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Approved Announcement submissions for the slide engine, one item per submission.
        /// </summary>
        public List<AnnouncementSlideItem> ListApprovedAnnouncements()
        {
            List<AnnouncementSlideItem> items = new List<AnnouncementSlideItem>();
            // Rows come in GetWebsiteForms order, newest submission first, and each becomes one
            // slide item. The facility name fills Place.
            foreach (WebsiteFormQueueItem queued in GetWebsiteForms("status = 'Approved' AND form_kind = 'Announcement'"))
            {
                items.Add(new AnnouncementSlideItem
                {
                    Title = queued.Title,
                    Body = queued.Body,
                    EventOn = queued.EventOn,
                    Place = queued.FacilityName,
                    FacilityId = queued.FacilityId,
                    FacilityReservationId = queued.FacilityReservationId,
                    CalendarEventId = queued.CalendarEventId
                });
            }

            return items;
        }

        /// <summary>
        /// Stores a dispatch state inside a queued form's JSON payload. It is a read-modify-write
        /// over two connections: the row is loaded, its payload parsed and changed, then the whole
        /// payload column is written back. False means the id is unknown or the write failed.
        /// </summary>
        public bool MarkNotificationCloudDispatch(int id, string state)
        {
            WebsiteFormQueueItem item = GetWebsiteForm(id);
            if (item == null)
            {
                return false;
            }

            // The row is read through GetWebsiteForm, which has already disconnected, so the
            // update below opens a fresh connection. No status check is made, so a row of any
            // status can be changed.
            QueuedNotificationPayload payload = QueuedNotificationPayload.FromJson(item.Payload);
            // A null state is stored as "" so the serialised payload always holds a string.
            payload.CloudDispatch = state ?? string.Empty;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The payload column is replaced whole with the re-serialised object.
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE website_form_queue SET payload = @payload WHERE id = @id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@payload", payload.ToJson());
                    command.Parameters.AddWithValue("@id", id);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A notification could not be handed to LorleVel™.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Closes a request so it leaves the worklist while staying on file (status 'Closed',
        /// distinct from 'Rejected' and from 'Approved'). Only a pending row closes, so staff
        /// decisions already made survive.
        /// </summary>
        public bool SetWebsiteFormClosed(int id, int userId)
        {
            if (id <= 0)
            {
                return false;
            }

            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string sql = @"
                    UPDATE website_form_queue
                    SET status = @status, reviewed_at = @reviewed, reviewed_by_user_id = @userId
                    WHERE id = @id AND status = 'Pending';";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", "Closed");
                    command.Parameters.AddWithValue("@reviewed", DateTime.Now);
                    command.Parameters.AddWithValue("@userId", userId > 0 ? (object)userId : DBNull.Value);
                    command.Parameters.AddWithValue("@id", id);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A website form could not be closed.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Closes a pending queue row inside the caller's transaction and returns true when the row
        /// ends up 'Closed'. Unlike SetWebsiteFormClosed it neither connects nor disconnects, so
        /// the caller must have MelronorConnection open with this transaction active.
        /// </summary>
        private bool SetQueueClosed(int id, int userId, MySqlTransaction transaction)
        {
            const string sql = @"
                UPDATE website_form_queue
                SET status = @status, reviewed_at = @reviewed, reviewed_by_user_id = @userId
                WHERE id = @id AND status = 'Pending';";
            // The transaction is attached to the command so the update commits or rolls back with
            // the caller's other work.
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@status", "Closed");
                command.Parameters.AddWithValue("@reviewed", DateTime.Now);
                command.Parameters.AddWithValue("@userId", userId > 0 ? (object)userId : DBNull.Value);
                command.Parameters.AddWithValue("@id", id);
                // A changed row means it was pending and is now closed.
                if (command.ExecuteNonQuery() > 0)
                {
                    return true;
                }
                // No row changed: the row is missing, already closed or decided otherwise. Its
                // current status is read within the same transaction to tell these apart.
                using (MySqlCommand status = new MySqlCommand(
                    "SELECT status FROM website_form_queue WHERE id = @id LIMIT 1", MelronorConnection, transaction))
                {
                    status.Parameters.AddWithValue("@id", id);
                    // A row already 'Closed' (matched without regard to case) counts as success,
                    // so closing twice is true. An approved, rejected or missing row gives false.
                    return string.Equals(
                        MemberFieldRead.Text(status), "Closed", StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Records a staff decision on a queued public form. Only a PENDING form is
        /// changed - the row always remains on file, so nothing submitted is ever lost; the
        /// status just decides whether it goes live (Approved) or stays off the screens (Rejected).
        /// </summary>
        public bool SetWebsiteFormApproval(int id, bool approve, int userId)
        {
            if (id <= 0)
            {
                return false;
            }

            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string sql = @"
                    UPDATE website_form_queue
                    SET status = @status, reviewed_at = @reviewed, reviewed_by_user_id = @userId
                    WHERE id = @id AND status = 'Pending';";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", approve ? "Approved" : "Rejected");
                    command.Parameters.AddWithValue("@reviewed", DateTime.Now);
                    command.Parameters.AddWithValue("@userId", userId > 0 ? (object)userId : DBNull.Value);
                    command.Parameters.AddWithValue("@id", id);
                    // False when the id is missing or the row is no longer pending, so a second
                    // decision never overwrites the first.
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A website form could not be approved.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Loads one queue row by id, or null when the id is zero or below or no row matches.
        /// </summary>
        public WebsiteFormQueueItem GetWebsiteForm(int id)
        {
            if (id <= 0)
            {
                return null;
            }
            // The id is an int formatted with the invariant culture, so the filter text is plain
            // digits with no group separators.
            List<WebsiteFormQueueItem> items = GetWebsiteForms("id = " + id.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return items.Count == 0 ? null : items[0];
        }

        public void MarkWebsiteFormNoticeSent(int id)
        {
            if (id <= 0)
            {
                return;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Sets the flag whatever the row's status. An unknown id changes nothing and is
                // not reported.
                using (MySqlCommand command = new MySqlCommand("UPDATE website_form_queue SET notice_sent = 1 WHERE id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A website form notice could not be marked sent.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Ids and names of the active facilities, for the announcement editor's "At" box.
        /// </summary>
        public List<(int Id, string Name)> ListFacilityNames()
        {
            // Facilities come in the order MySQL returns them, since the query has no ORDER BY.
            List<(int Id, string Name)> items = new List<(int Id, string Name)>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return items;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT facility_id, facility_name FROM facilities WHERE is_active = 1;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        items.Add((reader.GetInt32("facility_id"), ReadString(reader, "facility_name")));
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Facility names could not be read for an announcement.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return items;
        }

        /// <summary>
        /// Sends an arrival notice for each pending facility reservation not yet announced, then
        /// marks it sent. Only rows whose writer stored arrival_notice_sent = 0 are picked up. The
        /// column default of 1 counts every other row, including rows present when the column is
        /// added, as already notified.
        /// </summary>
        public void NotifyUnsentFacilityRequests()
        {
            EnsureFacilityNoticeColumn();
            // The waiting rows are all collected first and the connection closed. The reader is
            // therefore finished before any update runs, and no connection is held while notices
            // are sent.
            List<(int Id, string Title)> waiting = new List<(int, string)>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT reservation_id, title
                    FROM facility_reservations
                    WHERE status = 'Pending' AND arrival_notice_sent = 0;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        waiting.Add((reader.GetInt32("reservation_id"), ReadString(reader, "title")));
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Facility requests waiting for a notice could not be read.", exception);
                DisconnectFromMySqlDatabase();
                return;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Each reservation is sent and marked on its own, so a failure on one row does not
            // undo the rows already marked.
            foreach ((int id, string title) in waiting)
            {
                // A blank title falls back to the generic label, so the notice always has text.
                if (FormArrivalNotice.TrySend("Facility request", string.IsNullOrWhiteSpace(title) ? "Facility request" : title))
                {
                    // If reconnecting fails, the run stops there. The rows not yet marked,
                    // including this one whose notice was just sent, keep 0 and are picked up
                    // again on the next run.
                    if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                    {
                        return;
                    }
                    try
                    {
                        using (MySqlCommand update = new MySqlCommand(
                            "UPDATE facility_reservations SET arrival_notice_sent = 1 WHERE reservation_id = @id;",
                            MelronorConnection))
                        {
                            update.Parameters.AddWithValue("@id", id);
                            update.ExecuteNonQuery();
                        }
                    }
                    catch (Exception exception)
                    {
                        SimpleFileLogger.LogError("A facility arrival notice could not be marked sent.", exception);
                    }
                    finally
                    {
                        DisconnectFromMySqlDatabase();
                    }
                }
                // If the notice could not be sent, the row stays unmarked and is
                // tried again on the next run.
            }
        }

        /// <summary>
        /// Makes sure prayer_requests exists and has the approval columns. It is called at the
        /// start of every prayer method in this file, before that method connects.
        /// </summary>
        public void EnsurePrayerApprovalColumns()
        {
            // The table has to exist before columns can be added to it.
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Existing rows get these defaults when a column is added, so prayers already on
                // file read as approved and already notified. Only a writer that sets 'Pending'
                // and 0 puts a request into the approval flow.
                AddColumnIfMissing("prayer_requests", "approval_status", "VARCHAR(20) NOT NULL DEFAULT 'Approved'");
                AddColumnIfMissing("prayer_requests", "arrival_notice_sent", "TINYINT(1) NOT NULL DEFAULT 1");
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Adds the notice flag to facility_reservations if it is missing. Its default of 1 means
        /// rows present when the column is added are not announced.
        /// </summary>
        private void EnsureFacilityNoticeColumn()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                AddColumnIfMissing("facility_reservations", "arrival_notice_sent", "TINYINT(1) NOT NULL DEFAULT 1");
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates website_form_queue if it is missing and adds the media columns. This runs at the
        /// start of most queue methods, and errors are only logged, so a failure here shows up
        /// later as a failed query.
        /// </summary>
        private void EnsureWebsiteFormTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The unique key on message_identity is what raises the duplicate-key error that
                // InsertWebsiteForm catches.
                const string sql = @"
                    CREATE TABLE IF NOT EXISTS website_form_queue (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        form_kind VARCHAR(40) NOT NULL,
                        status VARCHAR(20) NOT NULL DEFAULT 'Pending',
                        message_identity VARCHAR(255) NULL,
                        subject VARCHAR(255) NULL,
                        title VARCHAR(255) NULL,
                        body TEXT NULL,
                        submitter_name VARCHAR(255) NULL,
                        submitter_email VARCHAR(255) NULL,
                        prayer_request_id INT NULL,
                        calendar_event_id VARCHAR(255) NULL,
                        facility_id INT NULL,
                        facility_reservation_id INT NULL,
                        facility_name VARCHAR(255) NULL,
                        event_on DATE NULL,
                        payload TEXT NULL,
                        notice_sent TINYINT(1) NOT NULL DEFAULT 0,
                        submitted_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        reviewed_at DATETIME NULL,
                        reviewed_by_user_id INT NULL,
                        UNIQUE KEY uq_website_form_identity (message_identity)
                    );";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    TryEnsureTable(command);
                    // The media columns are added apart from CREATE TABLE, so a queue table
                    // already present without them still gets them. media_imported defaults to 0,
                    // which makes approved media show as not yet imported.
                    AddColumnIfMissing("website_form_queue", "media_files", "TEXT NULL");
                    AddColumnIfMissing("website_form_queue", "media_imported", "TINYINT(1) NOT NULL DEFAULT 0");
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("The website form queue could not be created.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the queue id stored for an identity, or 0 when it is blank, not found or
        /// unreadable. Callers treat every one of these cases as "not on file".
        /// </summary>
        private int FindWebsiteFormByIdentity(string identity)
        {
            // The identity is trimmed the same way as in InsertWebsiteForm, so lookups match
            // stored values.
            string normalized = (identity ?? string.Empty).Trim();
            if (normalized.Length == 0)
            {
                return 0;
            }

            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT id FROM website_form_queue WHERE message_identity = @identity LIMIT 1;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@identity", normalized);
                    object result = command.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches and DBNull for a NULL id. Both
                    // map to 0.
                    return result == null || result == DBNull.Value
                        ? 0
                        : Convert.ToInt32(result, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A website form identity could not be read.", exception);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Shared reader for every queue listing. The where text is put into the SQL as given, so
        /// callers pass fixed conditions or, as GetWebsiteForm does, a formatted integer. Results
        /// are newest first, with id breaking ties between rows sharing a submitted_at.
        /// </summary>
        private List<WebsiteFormQueueItem> GetWebsiteForms(string where)
        {
            List<WebsiteFormQueueItem> items = new List<WebsiteFormQueueItem>();
            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return items;
            }

            try
            {
                // Every column read in ReadQueueItem must be listed here. message_identity,
                // reviewed_at and reviewed_by_user_id are not selected, so they stay unset on the
                // item.
                string sql = @"
                    SELECT id, form_kind, status, subject, title, body, submitter_name, submitter_email,
                           prayer_request_id, calendar_event_id, facility_id, facility_reservation_id,
                           facility_name, event_on, payload, media_files, notice_sent, submitted_at
                    FROM website_form_queue
                    WHERE " + where + @"
                    ORDER BY submitted_at DESC, id DESC;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        items.Add(ReadQueueItem(reader));
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Website forms could not be read.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return items;
        }

        private static WebsiteFormQueueItem ReadQueueItem(MySqlDataReader reader)
        {
            DateTime? eventOn = null;
            int eventIndex = reader.GetOrdinal("event_on");
            if (!reader.IsDBNull(eventIndex))
            {
                eventOn = reader.GetDateTime(eventIndex).Date;
            }

            // NULL integers become 0, NULL text is read through ReadString, a NULL notice_sent
            // becomes false and a NULL submitted_at becomes DateTime.MinValue. As in
            // InsertWebsiteForm, an id of 0 means "none".
            return new WebsiteFormQueueItem
            {
                Id = reader.GetInt32("id"),
                Kind = ReadString(reader, "form_kind"),
                Status = ReadString(reader, "status"),
                Subject = ReadString(reader, "subject"),
                Title = ReadString(reader, "title"),
                Body = ReadString(reader, "body"),
                SubmitterName = ReadString(reader, "submitter_name"),
                SubmitterEmail = ReadString(reader, "submitter_email"),
                PrayerRequestId = reader.IsDBNull(reader.GetOrdinal("prayer_request_id")) ? 0 : reader.GetInt32("prayer_request_id"),
                CalendarEventId = ReadString(reader, "calendar_event_id"),
                FacilityId = reader.IsDBNull(reader.GetOrdinal("facility_id")) ? 0 : reader.GetInt32("facility_id"),
                FacilityReservationId = reader.IsDBNull(reader.GetOrdinal("facility_reservation_id")) ? 0 : reader.GetInt32("facility_reservation_id"),
                FacilityName = ReadString(reader, "facility_name"),
                EventOn = eventOn,
                Payload = ReadString(reader, "payload"),
                MediaFiles = ReadString(reader, "media_files"),
                NoticeSent = !reader.IsDBNull(reader.GetOrdinal("notice_sent")) && reader.GetBoolean("notice_sent"),
                SubmittedAt = reader.IsDBNull(reader.GetOrdinal("submitted_at")) ? DateTime.MinValue : reader.GetDateTime("submitted_at")
            };
        }

        /// <summary>
        /// Adds a column only when both names are in the lists below. Any other name returns
        /// quietly without changing the schema, so a new column must also be added to
        /// IsQueueColumn. It uses MelronorConnection as it stands, so the caller must already be
        /// connected.
        /// </summary>
        private void AddColumnIfMissing(string tableName, string columnName, string definition)
        {
            // The table and column checks are made separately, so any listed column is allowed on
            // any listed table.
            if (!IsQueueTable(tableName) || !IsQueueColumn(columnName))
            {
                return;
            }
            TryAddColumn(MelronorConnection, tableName, columnName, definition);
        }

        private static bool IsQueueTable(string tableName)
        {
            return tableName == "prayer_requests"
                || tableName == "facility_reservations"
                || tableName == "website_form_queue";
        }

        /// <summary>
        /// These four are the only column names that AddColumnIfMissing will ever add.
        /// </summary>
        private static bool IsQueueColumn(string columnName)
        {
            return columnName == "approval_status"
                || columnName == "arrival_notice_sent"
                || columnName == "media_files"
                || columnName == "media_imported";
        }

        /// <summary>
        /// Cuts text to at most max characters and turns null into "". For example, "abcdef" with
        /// max 4 gives "abcd".
        /// </summary>
        private static string TrimQueue(string value, int max)
        {
            string clean = value ?? string.Empty;
            return clean.Length <= max ? clean : clean.Substring(0, max);
        }
    }
}
