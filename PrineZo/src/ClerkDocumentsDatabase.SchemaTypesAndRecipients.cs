/*
 * Stores clerk document kinds, their default mail recipients and the approval marks on meeting
 * minutes, and creates or upgrades every clerk table before any read or write. Public methods call
 * EnsureSchema, which opens and closes the connection itself, then call Open again for their own
 * work and disconnect in a finally block. Edits are refused with a message key before the database
 * is touched. The minutes helpers run on a connection their caller has already opened, and they
 * rely on the same MelronorConnection that the schema and list methods share.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;

namespace PrineZo
{
    public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
    {
        public static ClerkDocumentsDatabase Instance => _instance;

        /// <summary>
        /// Keeps the minutes approval in step with the applied motion.
        /// Minutes of the previous meeting are marked approved in the
        /// meeting where the motion carried; a reversal clears the mark.
        /// </summary>
        private void ApplyMinutesApproval(ClerkMotionEdit edit, int result, int motionId)
        {
            try
            {
                // The -1 and 0 defaults are only placeholders, because the method returns early
                // when no agenda row is found and both values are always overwritten before use.
                int section = -1;
                int standingSource = 0;
                using (var agenda = new MySqlCommand(ClerkAgendaSql.AgendaItemKind(), MelronorConnection))
                {
                    agenda.Parameters.AddWithValue("@item", edit.AgendaItemId);
                    agenda.Parameters.AddWithValue("@meeting", edit.MeetingId);
                    using var row = agenda.ExecuteReader();
                    // If the item does not belong to the meeting, no row comes back and nothing is
                    // marked or cleared.
                    if (!row.Read()) return;
                    section = Code(row, "section_code");
                    standingSource = Code(row, "standing_source");
                }
                // Minutes are governed either by agenda section 2 or by a standing item whose
                // source code is 1. Either one is enough.
                bool governsMinutes = section == 2 || standingSource == 1;

                int effect = ClerkAgendaRules.MinutesApprovalEffect(edit.Confirmed,
                    edit.ParentMotionId > 0, governsMinutes, result == 1);
                if (effect == 0) return;
                if (effect == 2) { ClearMinutesApproval(motionId); return; }
                // Marking records the motion id on each document, so a motion without a real id
                // cannot be marked and the call stops here.
                if (motionId <= 0) return;

                // The meeting where the motion carried supplies the approval date. The meeting
                // before it, found through PreviousMeetingId, is the one whose minutes are
                // approved.
                var approvedIn = ReadMeetingSnap(edit.MeetingId);
                if (approvedIn == null) return;
                int reporting = PreviousMeetingId(approvedIn);
                if (reporting <= 0) return;

                // Document ids are gathered into a list first, and the reader is closed before any
                // update runs, because the connection cannot run a second command while a reader
                // on it is still open.
                var minutesFiles = new List<int>();
                using (var files = new MySqlCommand(ClerkAgendaSql.MeetingFiles(), MelronorConnection))
                {
                    files.Parameters.AddWithValue("@meeting", reporting);
                    using var row = files.ExecuteReader();
                    while (row.Read())
                        if (string.Equals(ReadText(row, "type_code"), "minutes", StringComparison.Ordinal))
                            minutesFiles.Add(row.GetInt32("document_id"));
                }
                // Each minutes file of the reporting meeting gets the same approval date,
                // approving meeting and motion. A meeting with no minutes file ends with no update
                // at all.
                foreach (int documentId in minutesFiles)
                    using (var mark = new MySqlCommand(ClerkAgendaSql.MarkMinutesApproved(), MelronorConnection))
                    {
                        // Only the date part is stored, which matches the DATE column approved_at.
                        mark.Parameters.AddWithValue("@day", approvedIn.MeetingDate.Date);
                        mark.Parameters.AddWithValue("@approver", edit.MeetingId);
                        mark.Parameters.AddWithValue("@motion", motionId);
                        mark.Parameters.AddWithValue("@id", documentId);
                        mark.ExecuteNonQuery();
                    }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Minutes approval was not stored.", ex); }
        }

        /// <summary>
        /// Removes the approval mark from every document that this motion approved. Ids of zero or
        /// less are ignored. Exceptions are not caught here, so they reach the caller's handler.
        /// </summary>
        private void ClearMinutesApproval(int motionId)
        {
            if (motionId <= 0) return;
            using var command = new MySqlCommand(ClerkAgendaSql.ClearMinutesApproval(), MelronorConnection);
            command.Parameters.AddWithValue("@motion", motionId);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// The meeting of the same kind held next; on the same date the
        /// lower meeting_id wins.
        /// </summary>
        private int NextMeetingId(MeetingSnap snap)
        {
            int best = 0;
            DateTime bestDate = DateTime.MaxValue;
            using var command = new MySqlCommand(ClerkAgendaSql.LaterMeetings(), MelronorConnection);
            command.Parameters.AddWithValue("@kind", snap.KindTypeId);
            command.Parameters.AddWithValue("@day", snap.MeetingDate.Date);
            command.Parameters.AddWithValue("@meeting", snap.MeetingId);
            using var row = command.ExecuteReader();
            while (row.Read())
            {
                int id = row.GetInt32("meeting_id");
                DateTime date = row.GetDateTime("meeting_date").Date;
                // These checks do not depend on how the LaterMeetings query filters its rows, so a
                // row on an earlier date, or on the same date with a lower or equal id, is never
                // picked.
                if (date < snap.MeetingDate.Date) continue;
                if (date == snap.MeetingDate.Date && id <= snap.MeetingId) continue;
                // The first row that passes becomes the best so far. After that a row replaces it
                // only with an earlier date, or with the same date and a lower id, so the order of
                // rows does not change the result.
                if (best == 0 || date < bestDate || (date == bestDate && id < best))
                {
                    bestDate = date;
                    best = id;
                }
            }
            return best;
        }

        /// <summary>
        /// A null authorization string is passed on as empty rather than null.
        /// </summary>
        private bool Open() => ConnectToMySqlDatabase(ConnectionAuthorization ?? string.Empty);

        /// <summary>
        /// Creates every clerk table if it is missing, adds columns and indexes that older installs
        /// lack, widens text columns, and seeds defaults. The result is cached per authorization
        /// string, so later calls with the same non-empty key return true without touching the
        /// database.
        /// </summary>
        public bool EnsureSchema()
        {
            string key = ConnectionAuthorization ?? string.Empty;
            // An empty key is never cached, so without an authorization string the whole schema
            // pass runs on every call.
            if (key.Length > 0 && string.Equals(_schemaConnection, key, StringComparison.Ordinal))
                return true;

            if (!Open()) return false;
            try
            {
                // Each CREATE TABLE IF NOT EXISTS leaves an existing table as it is. New columns
                // for older tables therefore come from the TryAddColumn calls further down, not
                // from these definitions.
                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_document_types (
                        type_id INT AUTO_INCREMENT PRIMARY KEY,
                        type_code VARCHAR(50) NOT NULL UNIQUE,
                        custom_label VARCHAR(150) NULL,
                        sort_order INT NOT NULL DEFAULT 0,
                        requires_meeting TINYINT(1) NOT NULL DEFAULT 0,
                        requires_member TINYINT(1) NOT NULL DEFAULT 0,
                        is_seeded TINYINT(1) NOT NULL DEFAULT 0,
                        is_active TINYINT(1) NOT NULL DEFAULT 1
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_document_type_recipients (
                        recipient_id INT AUTO_INCREMENT PRIMARY KEY,
                        type_code VARCHAR(50) NOT NULL,
                        slot_label VARCHAR(150) NULL,
                        person_id INT NULL,
                        role_id INT NULL,
                        team_id INT NULL,
                        recipient_email VARCHAR(254) NULL,
                        recipient_kind VARCHAR(20) NOT NULL DEFAULT 'to',
                        sort_order INT NOT NULL DEFAULT 0,
                        KEY idx_clerk_type_recipients_type (type_code)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_documents (
                        document_id INT AUTO_INCREMENT PRIMARY KEY,
                        type_code VARCHAR(50) NOT NULL,
                        title VARCHAR(255) NOT NULL,
                        document_date DATE NOT NULL,
                        meeting_name VARCHAR(255) NULL,
                        member_id INT NULL,
                        original_file_name VARCHAR(255) NOT NULL,
                        mime_type VARCHAR(100) NOT NULL,
                        file_size BIGINT NOT NULL,
                        checksum CHAR(64) NOT NULL,
                        file_data LONGBLOB NOT NULL,
                        uploaded_by INT NOT NULL,
                        uploaded_by_name VARCHAR(150) NOT NULL,
                        uploaded_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        deleted_at DATETIME NULL,
                        deleted_by INT NULL,
                        KEY idx_clerk_docs_type_date (type_code, document_date),
                        KEY idx_clerk_docs_member (member_id),
                        KEY idx_clerk_docs_checksum (checksum),
                        KEY idx_clerk_docs_deleted (deleted_at)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_document_attachments (
                        attachment_id INT AUTO_INCREMENT PRIMARY KEY,
                        document_id INT NOT NULL,
                        attachment_role VARCHAR(30) NOT NULL,
                        label VARCHAR(255) NULL,
                        original_file_name VARCHAR(255) NOT NULL,
                        mime_type VARCHAR(100) NOT NULL,
                        file_size BIGINT NOT NULL,
                        checksum CHAR(64) NOT NULL,
                        file_data LONGBLOB NOT NULL,
                        sort_order INT NOT NULL DEFAULT 0,
                        uploaded_by INT NOT NULL,
                        uploaded_by_name VARCHAR(150) NOT NULL,
                        uploaded_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        deleted_at DATETIME NULL,
                        deleted_by INT NULL,
                        KEY idx_clerk_attach_document (document_id),
                        KEY idx_clerk_attach_checksum (checksum),
                        KEY idx_clerk_attach_deleted (deleted_at)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_settings (
                        settings_id INT NOT NULL PRIMARY KEY,
                        setting_value VARCHAR(255) NOT NULL
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                // Runs right after clerk_settings is known to exist, so the key migration always
                // finds its table.
                MigrateClerkSettingsKey();

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_granola_settings (
                        settings_id INT NOT NULL PRIMARY KEY,
                        api_key_cipher VARCHAR(2000) NOT NULL,
                        key_last4 VARCHAR(255) NOT NULL,
                        folder_name VARCHAR(500) NOT NULL,
                        include_transcript TINYINT(1) NOT NULL DEFAULT 1
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_document_audit (
                        audit_id INT AUTO_INCREMENT PRIMARY KEY,
                        document_id INT NOT NULL,
                        action VARCHAR(20) NOT NULL,
                        actor_user_id INT NOT NULL,
                        title VARCHAR(255) NULL,
                        occurred_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        KEY idx_clerk_audit_doc (document_id),
                        KEY idx_clerk_audit_time (occurred_at)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                // Called only after the audit table is certain to exist.
                MemberFieldProtection.WidenCopiedTable(MelronorConnection, "clerk_document_audit");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_document_sends (
                        send_id INT AUTO_INCREMENT PRIMARY KEY,
                        document_id INT NOT NULL,
                        sent_by INT NOT NULL,
                        sent_by_name VARCHAR(150) NOT NULL,
                        sent_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        recipients_to TEXT NOT NULL,
                        recipients_cc TEXT NULL,
                        subject VARCHAR(255) NOT NULL,
                        brevo_message_id VARCHAR(100) NULL,
                        KEY idx_clerk_sends_document (document_id),
                        KEY idx_clerk_sends_sent_at (sent_at)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_checklist_duties (
                        duty_id INT AUTO_INCREMENT PRIMARY KEY,
                        duty_code VARCHAR(50) NOT NULL UNIQUE,
                        custom_label VARCHAR(150) NULL,
                        related_type_code VARCHAR(50) NULL,
                        recurrence_code VARCHAR(30) NOT NULL DEFAULT 'yearly',
                        due_month TINYINT NULL,
                        due_day TINYINT NULL,
                        sort_order INT NOT NULL DEFAULT 0,
                        is_seeded TINYINT(1) NOT NULL DEFAULT 0,
                        is_active TINYINT(1) NOT NULL DEFAULT 1
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_checklist_status (
                        status_id INT AUTO_INCREMENT PRIMARY KEY,
                        duty_code VARCHAR(50) NOT NULL,
                        period_year INT NOT NULL,
                        period_month TINYINT NOT NULL DEFAULT 0,
                        status_code VARCHAR(20) NOT NULL,
                        updated_by INT NOT NULL,
                        updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
                        UNIQUE KEY uk_clerk_checklist (duty_code, period_year, period_month)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                // These add, on tables created earlier, the columns that the CREATE statements
                // above already list for fresh installs. They must follow the CREATE statements so
                // that the table is there to alter.
                TryAddColumn(MelronorConnection, "clerk_document_types", "custom_label", "VARCHAR(150) NULL");
                TryAddColumn(MelronorConnection, "clerk_document_types", "requires_meeting", "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "clerk_document_types", "requires_member", "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "clerk_document_types", "is_seeded", "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "clerk_document_types", "is_active", "TINYINT(1) NOT NULL DEFAULT 1");
                TryAddColumn(MelronorConnection, "clerk_document_type_recipients", "slot_label", "VARCHAR(150) NULL");
                TryAddColumn(MelronorConnection, "clerk_document_type_recipients", "person_id", "INT NULL");
                TryAddColumn(MelronorConnection, "clerk_document_type_recipients", "role_id", "INT NULL");
                TryAddColumn(MelronorConnection, "clerk_document_type_recipients", "team_id", "INT NULL");
                TryAddColumn(MelronorConnection, "clerk_document_type_recipients", "recipient_email", "VARCHAR(254) NULL");
                TryAddColumn(MelronorConnection, "clerk_checklist_duties", "custom_label", "VARCHAR(150) NULL");
                TryAddColumn(MelronorConnection, "clerk_checklist_duties", "related_type_code", "VARCHAR(50) NULL");
                TryAddColumn(MelronorConnection, "clerk_checklist_duties", "due_month", "TINYINT NULL");
                TryAddColumn(MelronorConnection, "clerk_checklist_duties", "due_day", "TINYINT NULL");

                // NULL periods are set to 0 before the column becomes NOT NULL, so the ALTER on
                // the next line does not meet rows that would break the new rule. The zero also
                // fits the unique key on duty, year and month.
                Execute("UPDATE clerk_checklist_status SET period_month = 0 WHERE period_month IS NULL;");
                Execute("ALTER TABLE clerk_checklist_status MODIFY period_month TINYINT NOT NULL DEFAULT 0;");
                TryAddColumn(MelronorConnection, "clerk_documents", "deleted_at", "DATETIME NULL");
                TryAddColumn(MelronorConnection, "clerk_documents", "deleted_by", "INT NULL");
                TryAddColumn(MelronorConnection, "clerk_documents", "granola_note_id", "VARCHAR(255) NULL");
                // The widening runs only after the column has been added, so it works on both old
                // and new installs.
                WidenGranolaNoteId();
                TryAddColumn(MelronorConnection, "clerk_documents", "granola_web_url", "VARCHAR(500) NULL");
                TryAddColumn(MelronorConnection, "clerk_documents", "meeting_type_code", "VARCHAR(255) NULL");
                WidenMeetingTypeCode();
                TryAddColumn(MelronorConnection, "clerk_document_types", "is_meeting_kind", "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "clerk_documents", "meeting_id", "INT NULL");
                TryAddColumn(MelronorConnection, "clerk_documents", "approved_at", "DATE NULL");
                TryAddColumn(MelronorConnection, "clerk_documents", "approved_in_meeting_id", "INT NULL");
                TryAddColumn(MelronorConnection, "clerk_documents", "approved_by_motion_id", "INT NULL");
                // Comes after meeting_id is added to clerk_documents, because the index needs that
                // column.
                TryAddIndex("CREATE INDEX idx_clerk_docs_meeting ON clerk_documents (meeting_id);");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_meetings (
                        meeting_id INT AUTO_INCREMENT PRIMARY KEY,
                        kind_type_id INT NOT NULL,
                        meeting_date DATE NOT NULL,
                        start_time TIME NULL,
                        place VARCHAR(500) NULL,
                        quorum_mode TINYINT NOT NULL DEFAULT 0,
                        quorum_value INT NULL,
                        submit_until DATE NULL,
                        status TINYINT NOT NULL DEFAULT 0,
                        roll_approved_at DATETIME NULL,
                        roll_approved_by INT NULL,
                        present_count INT NULL,
                        voting_present_count INT NULL,
                        voting_on_rolls INT NULL,
                        quorum_needed INT NULL,
                        quorum_met TINYINT(1) NULL,
                        created_by INT NOT NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        deleted_at DATETIME NULL,
                        deleted_by INT NULL,
                        KEY idx_meet_date (meeting_date),
                        KEY idx_meet_kind (kind_type_id)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_meeting_kind_settings (
                        type_id INT NOT NULL PRIMARY KEY,
                        quorum_mode TINYINT NOT NULL DEFAULT 0,
                        quorum_value INT NULL,
                        default_place VARCHAR(500) NULL,
                        default_start TIME NULL,
                        calendar_title_words VARCHAR(500) NULL
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                // These columns are added right after clerk_meetings is created, for installs
                // whose meetings table came before them.
                TryAddColumn(MelronorConnection, "clerk_meetings", "calendar_event_key", "VARCHAR(255) NULL");
                TryAddColumn(MelronorConnection, "clerk_meetings", "meeting_title", "VARCHAR(255) NULL");
                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_calendar_dismissals (
                        dismissal_id INT AUTO_INCREMENT PRIMARY KEY,
                        event_key VARCHAR(255) NOT NULL,
                        dismissed_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                WidenHostedText("clerk_meetings");
                WidenHostedText("clerk_meeting_kind_settings");
                WidenHostedText("clerk_calendar_dismissals");
                WidenDocumentTypeLabel();
                // The roll, agenda and seed steps run after all the clerk tables and columns above
                // exist. The default seeding is last.
                EnsureRollTables();
                EnsureAgendaTables();
                SeedAgenda();

                SeedDefaults();
                // The key is cached only after every step has succeeded, so a step that throws
                // makes the next call try the whole pass again.
                _schemaConnection = key;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Clerk document tables were not created.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns every document kind, inactive ones included, sorted by sort order and then code.
        /// On any failure the rows read so far are returned, possibly none.
        /// </summary>
        public List<ClerkDocumentTypeRow> ListTypes()
        {
            var rows = new List<ClerkDocumentTypeRow>();
            if (!EnsureSchema() || !Open()) return rows;

            try
            {
                using var command = new MySqlCommand(@"
                    SELECT t.type_id, t.type_code, t.custom_label, t.sort_order, t.requires_meeting, t.requires_member,
                           t.is_meeting_kind, t.is_seeded, t.is_active,
                           (SELECT COUNT(*) FROM clerk_documents d WHERE d.type_code = t.type_code) AS document_count
                    FROM clerk_document_types t
                    ORDER BY t.sort_order, t.type_code;", MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string code = reader.GetString("type_code");
                    string custom = reader.IsDBNull(reader.GetOrdinal("custom_label")) ? null : reader.GetString("custom_label");
                    rows.Add(new ClerkDocumentTypeRow
                    {
                        Code = code,
                        CustomLabel = custom,
                        Label = ClerkDocumentCatalog.DisplayLabel("ClerkDoc_Type_", code, custom),
                        SortOrder = reader.GetInt32("sort_order"),
                        RequiresMeeting = Flag(reader, "requires_meeting"),
                        RequiresMember = Flag(reader, "requires_member"),
                        TypeId = reader.GetInt32("type_id"),
                        IsMeetingKind = Flag(reader, "is_meeting_kind"),
                        IsSeeded = Flag(reader, "is_seeded"),
                        IsActive = Flag(reader, "is_active"),
                        DocumentCount = reader.GetInt32("document_count")
                    });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk document kinds could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return rows;
        }

        /// <summary>
        /// Creates a new kind when ExistingCode is blank, or else updates that kind. It returns
        /// false with a message key when the caller may not write, the name is empty, the database
        /// cannot be reached, a kind in use would be deactivated, or an exception occurs.
        /// </summary>
        public bool SaveType(ClerkTypeEdit edit, out string messageKey, out string savedCode)
        {
            messageKey = string.Empty;
            savedCode = string.Empty;
            if (!EditorMayWrite(out messageKey)) return false;

            string label = (edit.Label ?? string.Empty).Trim();
            // The trimmed Label must not be empty for either path, even though the update path
            // stores edit.CustomLabel.
            if (label.Length == 0)
            {
                messageKey = "ClerkDoc_NeedName";
                return false;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                string code = string.IsNullOrWhiteSpace(edit.ExistingCode) ? null : edit.ExistingCode.Trim();
                // A kind that still has documents cannot be switched off. Deactivating an unused
                // kind, or saving a used kind that stays active, goes through.
                if (code != null && !edit.Active && DocumentCount(code) > 0)
                {
                    messageKey = "ClerkDoc_TypeInUse";
                    return false;
                }
                if (code == null)
                {
                    // The code is built from the label and then made unique within
                    // clerk_document_types. The result is the code returned through savedCode.
                    code = UniqueCode("clerk_document_types", "type_code", ClerkDocumentCatalog.CodeFromLabel(label));
                    using var command = new MySqlCommand(@"
                        INSERT INTO clerk_document_types
                            (type_code, custom_label, sort_order, requires_meeting, requires_member, is_meeting_kind, is_seeded, is_active)
                        VALUES (@code, @label, @sort, @meeting, @member, @kind, 0, @active);", MelronorConnection);
                    BindType(command, code, label, edit);
                    command.ExecuteNonQuery();
                    savedCode = code;
                    return true;
                }

                using var update = new MySqlCommand(@"
                    UPDATE clerk_document_types
                    SET custom_label = @label,
                        sort_order = @sort,
                        requires_meeting = @meeting,
                        requires_member = @member,
                        is_meeting_kind = @kind,
                        is_active = @active
                    WHERE type_code = @code;", MelronorConnection);
                // The update binds edit.CustomLabel, not the trimmed Label, as custom_label.
                // is_seeded is never changed here.
                BindType(update, code, edit.CustomLabel, edit);
                savedCode = code;
                // savedCode is set even when no row matches, so a false result with an empty
                // messageKey means no row with that code was updated.
                return update.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk document kind could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns the default recipients of one document kind, sorted by sort order and then id. A
        /// blank code gives an empty list without touching the database.
        /// </summary>
        public List<ClerkRecipientRow> ListRecipients(string typeCode)
        {
            var rows = new List<ClerkRecipientRow>();
            if (string.IsNullOrWhiteSpace(typeCode) || !EnsureSchema() || !Open()) return rows;

            try
            {
                using var command = new MySqlCommand(@"
                    SELECT r.recipient_id, r.type_code, r.slot_label, r.person_id, r.role_id, r.team_id,
                           r.recipient_email, r.recipient_kind, r.sort_order,
                           p.PreferredName AS preferred_name,
                           p.FirstName AS first_name,
                           p.LastName AS last_name,
                           roles.name AS role_name,
                           teams.name AS team_name
                    FROM clerk_document_type_recipients r
                    LEFT JOIN people p ON p.PersonId = r.person_id
                    LEFT JOIN roles ON roles.role_id = r.role_id
                    LEFT JOIN teams ON teams.team_id = r.team_id
                    WHERE r.type_code = @code
                    ORDER BY r.sort_order, r.recipient_id;", MelronorConnection);
                command.Parameters.AddWithValue("@code", typeCode.Trim());
                using var reader = command.ExecuteReader();
                while (reader.Read()) rows.Add(ReadRecipient(reader));
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk recipients could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return rows;
        }

        /// <summary>
        /// Inserts a recipient when RecipientId is zero or less, or else updates that row. The new
        /// or existing id is returned through recipientId. Every refusal before the try block, and
        /// a failed update, is logged with its message key.
        /// </summary>
        public bool SaveRecipient(ClerkRecipientEdit edit, out string messageKey, out int recipientId)
        {
            messageKey = string.Empty;
            recipientId = 0;
            if (!EditorMayWrite(out messageKey))
            {
                LogRecipientRefusal(messageKey);
                return false;
            }
            if (string.IsNullOrWhiteSpace(edit.TypeCode))
            {
                messageKey = "ClerkDoc_SelectType";
                LogRecipientRefusal(messageKey);
                return false;
            }

            string email = (edit.Email ?? string.Empty).Trim();
            // At least one target must be present: person, role, team, email or slot label. So an
            // empty email is allowed as long as another target is set.
            if (!ClerkDocumentCatalog.HasRecipientTarget(edit.PersonId, edit.RoleId, edit.TeamId, email, edit.SlotLabel))
            {
                messageKey = "ClerkDoc_NeedRecipient";
                LogRecipientRefusal(messageKey);
                return false;
            }
            // An email is checked for form only when one was given.
            if (email.Length > 0 && !ClerkDocumentCatalog.IsEmailAddress(email))
            {
                messageKey = "ClerkDoc_BadEmail";
                LogRecipientRefusal(messageKey);
                return false;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                LogRecipientRefusal(messageKey);
                return false;
            }

            try
            {
                // Only "cc", in any letter case, gives a copy recipient. Null or any other value
                // becomes "to".
                string kind = string.Equals(edit.Kind, "cc", StringComparison.OrdinalIgnoreCase) ? "cc" : "to";
                if (edit.RecipientId <= 0)
                {
                    using var insert = new MySqlCommand(@"
                        INSERT INTO clerk_document_type_recipients
                            (type_code, slot_label, person_id, role_id, team_id, recipient_email, recipient_kind, sort_order)
                        VALUES (@code, @slot, @person, @role, @team, @email, @kind, @sort);", MelronorConnection);
                    BindRecipient(insert, edit, email, kind);
                    insert.ExecuteNonQuery();
                    // LAST_INSERT_ID is kept per connection in MySQL, so asking on the same
                    // connection right after the insert gives this insert's id.
                    using var last = new MySqlCommand("SELECT LAST_INSERT_ID();", MelronorConnection);
                    recipientId = Convert.ToInt32(last.ExecuteScalar());
                    return true;
                }

                using var update = new MySqlCommand(@"
                    UPDATE clerk_document_type_recipients
                    SET type_code = @code,
                        slot_label = @slot,
                        person_id = @person,
                        role_id = @role,
                        team_id = @team,
                        recipient_email = @email,
                        recipient_kind = @kind,
                        sort_order = @sort
                    WHERE recipient_id = @id;", MelronorConnection);
                update.Parameters.AddWithValue("@id", edit.RecipientId);
                BindRecipient(update, edit, email, kind);
                // Zero affected rows is taken as a missing recipient and reported as a save
                // failure.
                if (update.ExecuteNonQuery() <= 0)
                {
                    messageKey = "ClerkDoc_SaveFailed";
                    LogRecipientRefusal(messageKey);
                    return false;
                }
                recipientId = edit.RecipientId;
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are written to the general error log rather than through
                // LogRecipientRefusal.
                SimpleFileLogger.LogError("A clerk recipient could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }
    }
}
