/*
 * Provides the database operations behind the clerk documents screen: listing and reading stored
 * documents, replacing a document's main file, working out email recipients, logging sends, and
 * keeping checklist marks and duties. Every operation follows the same sequence. It first runs a
 * permission check, then calls EnsureSchema and Open on the shared MelronorConnection, runs
 * parameterised MySQL commands, and always calls DisconnectFromMySqlDatabase in a finally block.
 * Failures are logged with SimpleFileLogger and reported through a message key or an empty list
 * rather than thrown. The private email helpers run their queries on the connection that
 * TryResolveRecipients has already opened, so they must only be called while that connection is
 * open.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Editing settings, filing and marking the checklist all use the same create/edit rule in
        /// MayChangeRows. They differ only in which denial message key the caller receives.
        /// </summary>
        private static bool EditorMayWrite(out string messageKey)
        {
            return MayChangeRows(out messageKey, "ClerkDoc_SettingsDenied");
        }

        private static bool FilerMayWrite(out string messageKey)
        {
            return MayChangeRows(out messageKey, "ClerkFile_FileDenied");
        }

        private static bool MarkerMayWrite(out string messageKey)
        {
            return MayChangeRows(out messageKey, "ClerkChecklist_MarkDenied");
        }

        /// <summary>
        /// Combines three inputs for ClerkDocumentsAccess.MayView: the admin flag, the
        /// developer-screen rule and the screen's View grant. A missing current user counts as
        /// neither admin nor developer. On success messageKey is empty; on refusal it is
        /// "ClerkFind_ViewDenied".
        /// </summary>
        private static bool ViewerMayRead(out string messageKey)
        {
            PrineZo.Security.CurrentUser current = PrineZo.Security.UserContext.Current;
            bool permitted = PrineZo.Security.ClerkDocumentsAccess.MayView(
                current?.IsAdmin == true,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(current?.IsDeveloper == true),
                PrineZo.Security.ScreenAccessRuntime.Has(
                    "ClerkDocuments",
                    PrineZo.Security.ScreenAccessLevel.View));
            messageKey = permitted ? string.Empty : "ClerkFind_ViewDenied";
            return permitted;
        }

        /// <summary>
        /// Same pattern as ViewerMayRead, but uses the Send screen level and
        /// ClerkDocumentsAccess.MaySend, with "ClerkEmail_SendDenied" on refusal.
        /// </summary>
        private static bool SenderMaySend(out string messageKey)
        {
            PrineZo.Security.CurrentUser current = PrineZo.Security.UserContext.Current;
            bool permitted = PrineZo.Security.ClerkDocumentsAccess.MaySend(
                current?.IsAdmin == true,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(current?.IsDeveloper == true),
                PrineZo.Security.ScreenAccessRuntime.Has(
                    "ClerkDocuments",
                    PrineZo.Security.ScreenAccessLevel.Send));
            messageKey = permitted ? string.Empty : "ClerkEmail_SendDenied";
            return permitted;
        }

        /// <summary>
        /// Shared write check that passes the CreateEdit screen grant to
        /// ClerkDocumentsAccess.MayEditSettings. deniedKey lets each caller keep its own refusal
        /// message, and messageKey stays empty when the check passes.
        /// </summary>
        private static bool MayChangeRows(out string messageKey, string deniedKey)
        {
            PrineZo.Security.CurrentUser current = PrineZo.Security.UserContext.Current;
            bool permitted = PrineZo.Security.ClerkDocumentsAccess.MayEditSettings(
                current?.IsAdmin == true,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(current?.IsDeveloper == true),
                PrineZo.Security.ScreenAccessRuntime.Has(
                    "ClerkDocuments",
                    PrineZo.Security.ScreenAccessLevel.CreateEdit));
            messageKey = permitted ? string.Empty : deniedKey;
            return permitted;
        }

        /// <summary>
        /// Returns an empty list on refusal or when the database cannot be opened, so callers
        /// cannot tell "no rows" from "no access" by the result alone.
        /// </summary>
        public List<ClerkDocumentRow> ListDocuments(ClerkDocumentQuery query = null)
        {
            List<ClerkDocumentRow> list = new List<ClerkDocumentRow>();
            if (!ViewerMayRead(out _))
            {
                return list;
            }
            if (!EnsureSchema() || !Open())
            {
                return list;
            }
            try
            {
                string typeCode = (query?.TypeCode ?? string.Empty).Trim();
                // Negative or missing member and meeting ids are clamped to 0, which turns that
                // filter off below. For example, MemberId -3 gives hasMember false and no @member
                // parameter.
                int memberId = query == null || query.MemberId < 0 ? 0 : query.MemberId;
                int meetingId = query == null || query.MeetingId < 0 ? 0 : query.MeetingId;
                DateTime fromDate = new DateTime(1900, 1, 1);
                DateTime toDate = new DateTime(2200, 12, 31);
                // Any non-null query switches date filtering on, even when it carries no dates.
                // The range then comes entirely from ClerkDocumentCatalog.OrderRange.
                bool hasDateRange = query != null;
                if (hasDateRange)
                {
                    ClerkDocumentCatalog.OrderRange(query.StartDate, query.EndDate, out fromDate, out toDate);
                }
                bool hasType = typeCode.Length > 0;
                bool hasMember = memberId > 0;
                bool hasMeeting = meetingId > 0;
                // The SQL text depends on the four flags, and each parameter below is only added
                // when its flag is set, so the two must stay in step.
                string sql = ClerkListSql.Documents(hasType, hasMember, hasMeeting, hasDateRange);
                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                if (hasType)
                {
                    cmd.Parameters.AddWithValue("@code", typeCode);
                }
                if (hasMember)
                {
                    cmd.Parameters.AddWithValue("@member", memberId);
                }
                if (hasMeeting)
                {
                    cmd.Parameters.AddWithValue("@meeting", meetingId);
                }
                if (hasDateRange)
                {
                    cmd.Parameters.AddWithValue("@start", fromDate);
                    cmd.Parameters.AddWithValue("@end", toDate);
                }

                // The keyword is never sent to SQL. It only takes effect through InRetrieval, and
                // only when hasDateRange is true.
                string keyword = query?.Keyword ?? string.Empty;
                using MySqlDataReader r = cmd.ExecuteReader();
                while (r.Read())
                {
                    string code = r.GetString("type_code");
                    // A NULL custom_label becomes null rather than empty, and DisplayLabel
                    // receives it that way along with the "ClerkDoc_Type_" prefix.
                    string custom = r.IsDBNull(r.GetOrdinal("custom_label")) ? null : r.GetString("custom_label");
                    ClerkDocumentRow row = new ClerkDocumentRow
                    {
                        DocumentId = r.GetInt32("document_id"),
                        TypeCode = code,
                        TypeLabel = ClerkDocumentCatalog.DisplayLabel("ClerkDoc_Type_", code, custom),
                        Title = r.GetString("title"),
                        DocumentDate = r.GetDateTime("document_date"),
                        MeetingName = r.IsDBNull(r.GetOrdinal("meeting_name")) ? string.Empty : r.GetString("meeting_name"),
                        MemberId = r.IsDBNull(r.GetOrdinal("member_id")) ? 0 : r.GetInt32("member_id"),
                        MemberName = r.IsDBNull(r.GetOrdinal("member_name")) ? string.Empty : r.GetString("member_name"),
                        OriginalFileName = r.GetString("original_file_name"),
                        MeetingId = r.IsDBNull(r.GetOrdinal("meeting_id")) ? 0 : r.GetInt32("meeting_id"),
                        ApprovedAt = r.IsDBNull(r.GetOrdinal("approved_at")) ? null : r.GetDateTime("approved_at"),
                        ApprovedInMeetingId = r.IsDBNull(r.GetOrdinal("approved_in_meeting_id")) ? 0 : r.GetInt32("approved_in_meeting_id"),
                        AttachmentCount = r.IsDBNull(r.GetOrdinal("attachment_count")) ? 0 : Convert.ToInt32(r["attachment_count"])
                    };
                    // Rows are filtered a second time in memory. With no query every row returned
                    // by SQL is kept; otherwise a row stays only if InRetrieval accepts it against
                    // the type, date range, member and keyword.
                    if (!hasDateRange
                        || ClerkDocumentCatalog.InRetrieval(
                            row.DocumentDate,
                            row.TypeCode,
                            row.TypeLabel,
                            row.Title,
                            row.MeetingName,
                            row.OriginalFileName,
                            row.MemberId,
                            typeCode,
                            fromDate,
                            toDate,
                            memberId,
                            keyword))
                    {
                        list.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an error, the rows read before the failure are still returned.
                SimpleFileLogger.LogError("Clerk documents could not be listed.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        /// <summary>
        /// file is always set, even on failure, so callers never see a null. It holds an empty
        /// ClerkDocumentFile unless the read succeeds.
        /// </summary>
        public bool TryReadFile(int documentId, out ClerkDocumentFile file, out string messageKey)
        {
            file = new ClerkDocumentFile();
            if (!ViewerMayRead(out messageKey))
            {
                return false;
            }
            // A non-positive id short-circuits before EnsureSchema and Open run. It gets its own
            // message key so that a missing selection is not reported as a database outage.
            if (documentId <= 0 || !EnsureSchema() || !Open())
            {
                messageKey = documentId <= 0 ? "ClerkFile_SelectRow" : "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    SELECT title, original_file_name, mime_type, file_data
                    FROM clerk_documents
                    WHERE document_id = @id AND deleted_at IS NULL
                    LIMIT 1;", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", documentId);
                using MySqlDataReader r = cmd.ExecuteReader();
                // Soft-deleted rows are excluded by the query. A row whose file_data is NULL is
                // treated the same as a missing row.
                if (!r.Read() || r.IsDBNull(r.GetOrdinal("file_data")))
                {
                    messageKey = "ClerkFind_Missing";
                    return false;
                }
                file = new ClerkDocumentFile
                {
                    DocumentId = documentId,
                    Title = r.GetString("title"),
                    FileName = r.GetString("original_file_name"),
                    MimeType = r.GetString("mime_type"),
                    Data = (byte[])r.GetValue(r.GetOrdinal("file_data"))
                };
                messageKey = string.Empty;
                // Reaching this point with a zero-length blob returns false with an empty message
                // key.
                return file.Data.Length > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk document could not be read.", ex);
                messageKey = "ClerkFind_OpenFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Replaces only the main file of a live document. Attachments are untouched, but their
        /// sizes count toward the size cap.
        /// </summary>
        public bool TryReplaceMainFile(int documentId, byte[] data, out string messageKey)
        {
            if (!FilerMayWrite(out messageKey))
            {
                return false;
            }
            if (documentId <= 0 || data == null || data.Length == 0 || !EnsureSchema() || !Open())
            {
                messageKey = documentId <= 0 ? "ClerkFile_SelectRow" : "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                // Adds up the sizes of the live attachments so the cap applies to the whole
                // bundle. For example, attachments of 2 MB and 3 MB plus a 4 MB new file are
                // checked as 9 MB.
                long attachmentBytes = 0;
                using (MySqlCommand measureCmd = new MySqlCommand(
                    "SELECT file_size FROM clerk_document_attachments WHERE document_id = @id AND deleted_at IS NULL",
                    MelronorConnection))
                {
                    measureCmd.Parameters.AddWithValue("@id", documentId);
                    using MySqlDataReader ar = measureCmd.ExecuteReader();
                    while (ar.Read())
                    {
                        attachmentBytes += ReadHostedLong(ar, "file_size");
                    }
                }

                // The fixed name "minutes.pdf" and the cap from ReadCapBytesOpen are passed in.
                // The cap is read while this connection is still open.
                if (!ClerkDocumentCatalog.TryAcceptBundle(
                        data.Length + attachmentBytes,
                        "minutes.pdf",
                        null,
                        ReadCapBytesOpen(),
                        out messageKey,
                        out _))
                {
                    return false;
                }

                long size = data.Length;
                // The size and checksum are stored together with the new data so that all three
                // describe the same bytes.
                string checksum = ClerkDocumentCatalog.Checksum(data);
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    UPDATE clerk_documents
                    SET file_data = @data, file_size = @size, checksum = @checksum
                    WHERE document_id = @id AND deleted_at IS NULL;", MelronorConnection);
                cmd.Parameters.AddWithValue("@data", data);
                cmd.Parameters.AddWithValue("@size", size);
                cmd.Parameters.AddWithValue("@checksum", checksum);
                cmd.Parameters.AddWithValue("@id", documentId);
                // Any count other than exactly one updated row is reported as a missing document,
                // which covers both an unknown id and a soft-deleted one.
                if (cmd.ExecuteNonQuery() != 1)
                {
                    messageKey = "ClerkFind_Missing";
                    return false;
                }
                messageKey = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk minutes file could not be updated.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Checks the Send grant first. TryReadFile then checks the View grant as well, so the
        /// caller needs both.
        /// </summary>
        public bool TryReadFileForSend(int documentId, out ClerkDocumentFile file, out string messageKey)
        {
            file = new ClerkDocumentFile();
            if (!SenderMaySend(out messageKey))
            {
                return false;
            }
            return TryReadFile(documentId, out file, out messageKey);
        }

        /// <summary>
        /// Returns true with empty lists when the type code is blank or has no configured
        /// recipients. Lookups that fail along the way still return true, but with the
        /// "ClerkEmail_RecipientsPartial" message key.
        /// </summary>
        public bool TryResolveRecipients(string typeCode, out List<string> to, out List<string> copy, out string messageKey)
        {
            to = new List<string>();
            copy = new List<string>();
            if (!SenderMaySend(out messageKey))
            {
                return false;
            }
            messageKey = string.Empty;

            string code = (typeCode ?? string.Empty).Trim();
            if (code.Length == 0)
            {
                return true;
            }

            // ListRecipients and the deceased-person list are both fetched before Open is called
            // here. The email lookups below depend on the connection opened afterwards.
            List<ClerkRecipientRow> rows = ListRecipients(code);
            if (rows.Count == 0)
            {
                return true;
            }

            var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            if (!Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            bool partial = false;
            try
            {
                System.Collections.Generic.HashSet<string> seenTo = new(System.StringComparer.OrdinalIgnoreCase);
                System.Collections.Generic.HashSet<string> seenCopy = new(System.StringComparer.OrdinalIgnoreCase);
                foreach (ClerkRecipientRow row in rows)
                {
                    // Only a Kind of "cc" (in any case) sends a row to the copy list. Every other
                    // value, including null, goes to the to list.
                    bool isCopy = string.Equals(row.Kind, "cc", System.StringComparison.OrdinalIgnoreCase);
                    List<string> bucket = isCopy ? copy : to;
                    System.Collections.Generic.HashSet<string> seen = isCopy ? seenCopy : seenTo;

                    // Each recipient row can contribute a person, a role's users, a team's members
                    // and a literal address, collected in that order. A failed lookup marks the
                    // result partial but does not stop the loop.
                    if (!TryPersonEmail(row.PersonId, deceased, out string personEmail)) partial = true;
                    AddAddress(seen, bucket, personEmail);
                    if (!TryRoleEmails(row.RoleId, deceased, out List<string> roleEmails)) partial = true;
                    foreach (string address in roleEmails) AddAddress(seen, bucket, address);
                    if (!TryTeamEmails(row.TeamId, deceased, out List<string> teamEmails)) partial = true;
                    foreach (string address in teamEmails) AddAddress(seen, bucket, address);
                    AddAddress(seen, bucket, row.Email);
                }
                // Runs only when the loop finishes. If an exception is thrown mid-loop, the lists
                // keep what was already added and this step is skipped.
                ClerkDocumentCatalog.DropCopiesAlreadyOnTo(to, copy);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Clerk email addresses could not be resolved.", ex);
                partial = true;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            if (partial)
            {
                messageKey = "ClerkEmail_RecipientsPartial";
            }
            return true;
        }

        /// <summary>
        /// Writes one audit row for a send that has already happened. It does not send anything
        /// itself.
        /// </summary>
        public bool RecordSend(int documentId, string recipientsTo, string recipientsCc, string subject, string brevoMessageId, out string messageKey)
        {
            messageKey = string.Empty;
            if (!SenderMaySend(out messageKey))
            {
                return false;
            }
            PrineZo.Security.CurrentUser current = PrineZo.Security.UserContext.Current;
            int userId = current?.UserId ?? 0;
            // A missing document id and a missing signed-in user share the "ClerkEmail_NeedSignIn"
            // key.
            if (documentId <= 0 || userId <= 0)
            {
                messageKey = "ClerkEmail_NeedSignIn";
                return false;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                // A blank username is stored as "Clerk". Text fields are trimmed and cut to
                // length: the name to 150 characters, the subject to 255 (a 300-character subject
                // keeps its first 255) and the message id to 100. The to and cc lists are not cut.
                string senderName = (current?.Username ?? string.Empty).Trim();
                if (senderName.Length == 0) senderName = "Clerk";
                if (senderName.Length > 150) senderName = senderName[..150];
                string toStored = (recipientsTo ?? string.Empty).Trim();
                string ccStored = (recipientsCc ?? string.Empty).Trim();
                string subjectStored = (subject ?? string.Empty).Trim();
                if (subjectStored.Length > 255) subjectStored = subjectStored[..255];
                string brevoStored = (brevoMessageId ?? string.Empty).Trim();
                if (brevoStored.Length > 100) brevoStored = brevoStored[..100];

                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    INSERT INTO clerk_document_sends
                        (document_id, sent_by, sent_by_name, recipients_to, recipients_cc, subject, brevo_message_id)
                    VALUES
                        (@id, @by, @name, @to, @cc, @subject, @brevo);", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", documentId);
                cmd.Parameters.AddWithValue("@by", userId);
                cmd.Parameters.AddWithValue("@name", senderName);
                cmd.Parameters.AddWithValue("@to", toStored);
                // Empty cc and message-id values are stored as NULL instead of empty strings.
                cmd.Parameters.AddWithValue("@cc", ccStored.Length == 0 ? (object)DBNull.Value : ccStored);
                cmd.Parameters.AddWithValue("@subject", subjectStored);
                cmd.Parameters.AddWithValue("@brevo", brevoStored.Length == 0 ? (object)DBNull.Value : brevoStored);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk send could not be recorded.", ex);
                messageKey = "ClerkEmail_LogFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Only addresses that CalendarMailDelivery.TryMailbox accepts are added, and it is the
        /// parsed form that is de-duplicated. Raw text that fails parsing, including null turned
        /// into an empty string, is silently dropped.
        /// </summary>
        private static void AddAddress(System.Collections.Generic.HashSet<string> seen, List<string> target, string raw)
        {
            if (!CalendarMailDelivery.TryMailbox(raw ?? string.Empty, out string address, out _))
            {
                return;
            }
            // HashSet.Add returns false for a value already present, which keeps the first
            // occurrence and its position in the list.
            if (seen.Add(address))
            {
                target.Add(address);
            }
        }

        /// <summary>
        /// Uses the caller's open connection. Returns false only when the query throws. A skipped,
        /// unknown or NULL-email person returns true with an empty email.
        /// </summary>
        private bool TryPersonEmail(int personId, System.Collections.Generic.IReadOnlySet<int> deceased, out string email)
        {
            email = string.Empty;
            // Non-positive ids, and people that PersonStatus.IsActive rejects against the deceased
            // set, are skipped without a query.
            if (personId <= 0 || !PersonStatus.IsActive(personId, deceased)) return true;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "SELECT Email FROM people WHERE PersonId = @id LIMIT 1;", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", personId);
                using MySqlDataReader r = cmd.ExecuteReader();
                if (!r.Read() || r.IsDBNull(0)) return true;
                email = r.GetString(0);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A person's email could not be read for a clerk send.", ex);
                return false;
            }
        }

        /// <summary>
        /// Collects the emails of active users holding the role. Each person is also filtered
        /// through PersonStatus.IsActive. A NULL PersonId is passed to it as 0.
        /// </summary>
        private bool TryRoleEmails(int roleId, System.Collections.Generic.IReadOnlySet<int> deceased, out List<string> emails)
        {
            emails = new List<string>();
            if (roleId <= 0) return true;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    SELECT p.PersonId, p.Email
                    FROM users u
                    INNER JOIN people p ON p.PersonId = u.person_id
                    WHERE u.role_id = @id AND u.is_active = 1;", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", roleId);
                using MySqlDataReader r = cmd.ExecuteReader();
                while (r.Read())
                {
                    int personId = r.IsDBNull(0) ? 0 : r.GetInt32(0);
                    if (!PersonStatus.IsActive(personId, deceased)) continue;
                    // NULL emails are added as empty strings and left to AddAddress to reject.
                    emails.Add(r.IsDBNull(1) ? string.Empty : r.GetString(1));
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A role's email addresses could not be read for a clerk send.", ex);
                return false;
            }
        }

        /// <summary>
        /// Works like TryRoleEmails, but over team membership. There is no is_active filter on
        /// users here, so only PersonStatus.IsActive decides who is included.
        /// </summary>
        private bool TryTeamEmails(int teamId, System.Collections.Generic.IReadOnlySet<int> deceased, out List<string> emails)
        {
            emails = new List<string>();
            if (teamId <= 0) return true;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    SELECT p.PersonId, p.Email
                    FROM team_members m
                    INNER JOIN people p ON p.PersonId = m.person_id
                    WHERE m.team_id = @id;", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", teamId);
                using MySqlDataReader r = cmd.ExecuteReader();
                while (r.Read())
                {
                    int personId = r.IsDBNull(0) ? 0 : r.GetInt32(0);
                    if (!PersonStatus.IsActive(personId, deceased)) continue;
                    emails.Add(r.IsDBNull(1) ? string.Empty : r.GetString(1));
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A team's email addresses could not be read for a clerk send.", ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the mapping row outright rather than soft-deleting it.
        /// </summary>
        public bool RemoveRecipient(int recipientId, out string messageKey)
        {
            messageKey = string.Empty;
            // A single branch handles both refusal and a bad id. A refusal has already set a
            // non-empty key, so "ClerkDoc_SelectRecipient" fills in only for the bad-id case.
            if (!EditorMayWrite(out messageKey) || recipientId <= 0)
            {
                if (messageKey.Length == 0)
                {
                    messageKey = "ClerkDoc_SelectRecipient";
                }
                SimpleFileLogger.LogWarning("A clerk recipient was not removed. " + messageKey, null);
                return false;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                SimpleFileLogger.LogWarning("A clerk recipient was not removed. " + messageKey, null);
                return false;
            }
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "DELETE FROM clerk_document_type_recipients WHERE recipient_id = @id;", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", recipientId);
                // Zero deleted rows, such as an id that no longer exists, is reported as a save
                // failure.
                if (cmd.ExecuteNonQuery() <= 0)
                {
                    messageKey = "ClerkDoc_SaveFailed";
                    LogRecipientRefusal(messageKey);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk recipient could not be removed.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns an empty list when access is refused, the database is unavailable or the query
        /// fails. A failure partway through keeps the rows already read.
        /// </summary>
        public List<ClerkChecklistMark> ListChecklistMarks(int year)
        {
            List<ClerkChecklistMark> list = new List<ClerkChecklistMark>();
            if (!ViewerMayRead(out _) || !EnsureSchema() || !Open())
            {
                return list;
            }
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    SELECT duty_code, period_month, status_code
                    FROM clerk_checklist_status
                    WHERE period_year = @year;", MelronorConnection);
                cmd.Parameters.AddWithValue("@year", year);
                using MySqlDataReader r = cmd.ExecuteReader();
                while (r.Read())
                {
                    list.Add(new ClerkChecklistMark
                    {
                        DutyCode = r.GetString("duty_code"),
                        PeriodMonth = r.IsDBNull(r.GetOrdinal("period_month")) ? 0 : Convert.ToInt32(r["period_month"]),
                        StatusCode = r.IsDBNull(r.GetOrdinal("status_code")) ? "not_started" : r.GetString("status_code")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Clerk checklist marks could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        /// <summary>
        /// Input is validated before the permission check. The duty code must be non-blank, the
        /// status must pass IsStatusCode, and the month must be from 0 to 12; the year is not
        /// range-checked.
        /// </summary>
        public bool SaveChecklistStatus(string dutyCode, int periodYear, int periodMonth, string statusCode, out string messageKey)
        {
            messageKey = string.Empty;
            string code = (dutyCode ?? string.Empty).Trim();
            if (code.Length == 0 || !ClerkDocumentCatalog.IsStatusCode(statusCode) || periodMonth < 0 || periodMonth > 12)
            {
                messageKey = "ClerkChecklist_MarkFailed";
                return false;
            }
            if (!MarkerMayWrite(out messageKey))
            {
                return false;
            }
            // Needs a signed-in user id because the row records who changed it in updated_by.
            int userId = PrineZo.Security.UserContext.Current?.UserId ?? 0;
            if (userId <= 0)
            {
                messageKey = "ClerkFile_NeedSignIn";
                return false;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    INSERT INTO clerk_checklist_status
                        (duty_code, period_year, period_month, status_code, updated_by)
                    VALUES (@code, @year, @month, @status, @user)
                    ON DUPLICATE KEY UPDATE status_code = @status, updated_by = @user;", MelronorConnection);
                cmd.Parameters.AddWithValue("@code", code);
                cmd.Parameters.AddWithValue("@year", periodYear);
                cmd.Parameters.AddWithValue("@month", periodMonth);
                cmd.Parameters.AddWithValue("@status", statusCode);
                cmd.Parameters.AddWithValue("@user", userId);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk checklist mark could not be saved.", ex);
                messageKey = "ClerkChecklist_MarkFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads every duty, active or not, ordered by sort_order and then by code so that ties
        /// come out in a stable order.
        /// </summary>
        public List<ClerkDutyRow> ListDuties()
        {
            List<ClerkDutyRow> list = new List<ClerkDutyRow>();
            if (!EnsureSchema() || !Open())
            {
                return list;
            }
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    @"
                    SELECT duty_code, custom_label, related_type_code, recurrence_code, due_month, due_day,
                           sort_order, is_seeded, is_active
                    FROM clerk_checklist_duties
                    ORDER BY sort_order, duty_code;", MelronorConnection);
                using MySqlDataReader r = cmd.ExecuteReader();
                while (r.Read())
                {
                    string code = r.GetString("duty_code");
                    string custom = r.IsDBNull(r.GetOrdinal("custom_label")) ? null : r.GetString("custom_label");
                    list.Add(new ClerkDutyRow
                    {
                        Code = code,
                        CustomLabel = custom,
                        Label = ClerkDocumentCatalog.DisplayLabel("ClerkDoc_Duty_", code, custom),
                        RelatedTypeCode = r.IsDBNull(r.GetOrdinal("related_type_code")) ? string.Empty : r.GetString("related_type_code"),
                        RecurrenceCode = r.GetString("recurrence_code"),
                        DueMonth = r.IsDBNull(r.GetOrdinal("due_month")) ? 0 : Convert.ToInt32(r["due_month"]),
                        DueDay = r.IsDBNull(r.GetOrdinal("due_day")) ? 0 : Convert.ToInt32(r["due_day"]),
                        SortOrder = r.GetInt32("sort_order"),
                        IsSeeded = Flag(r, "is_seeded"),
                        IsActive = Flag(r, "is_active")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Clerk checklist duties could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        /// <summary>
        /// A blank or missing ExistingCode creates a new duty; otherwise the duty with that code is
        /// updated. A non-blank label is required in both cases.
        /// </summary>
        public bool SaveDuty(ClerkDutyEdit edit, out string messageKey, out string savedCode)
        {
            messageKey = string.Empty;
            savedCode = string.Empty;
            if (!EditorMayWrite(out messageKey))
            {
                return false;
            }
            string label = (edit.Label ?? string.Empty).Trim();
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
                // Month and day are kept only where the recurrence uses them. Month survives only
                // for "yearly", and day is dropped for "per_meeting". For example, a "per_meeting"
                // duty with DueMonth 5 and DueDay 10 stores NULL for both.
                string recurrence = NormalizeRecurrence(edit.RecurrenceCode);
                int? month = recurrence == "yearly" ? MonthOrNull(edit.DueMonth) : null;
                int? day = recurrence == "per_meeting" ? null : DayOrNull(edit.DueDay);
                string related = string.IsNullOrWhiteSpace(edit.RelatedTypeCode) ? null : edit.RelatedTypeCode.Trim();
                string code = string.IsNullOrWhiteSpace(edit.ExistingCode) ? null : edit.ExistingCode.Trim();

                if (code == null)
                {
                    // The new code comes from the label and is made unique against existing duty
                    // codes. New duties are always stored with is_seeded 0.
                    code = UniqueCode("clerk_checklist_duties", "duty_code", ClerkDocumentCatalog.CodeFromLabel(label));
                    using MySqlCommand insert = new MySqlCommand(
                        @"
                        INSERT INTO clerk_checklist_duties
                            (duty_code, custom_label, related_type_code, recurrence_code, due_month, due_day, sort_order, is_seeded, is_active)
                        VALUES (@code, @label, @related, @recurrence, @month, @day, @sort, 0, @active);", MelronorConnection);
                    BindDuty(insert, code, label, related, recurrence, month, day, edit);
                    insert.ExecuteNonQuery();
                    savedCode = code;
                    return true;
                }

                using MySqlCommand update = new MySqlCommand(
                    @"
                    UPDATE clerk_checklist_duties
                    SET custom_label = @label,
                        related_type_code = @related,
                        recurrence_code = @recurrence,
                        due_month = @month,
                        due_day = @day,
                        sort_order = @sort,
                        is_active = @active
                    WHERE duty_code = @code;", MelronorConnection);
                // On update, @label is bound from edit.CustomLabel.
                BindDuty(update, code, edit.CustomLabel, related, recurrence, month, day, edit);
                // savedCode is set before the update runs, so it holds the code even when no row
                // matched and the method returns false.
                savedCode = code;
                return update.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk checklist duty could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
