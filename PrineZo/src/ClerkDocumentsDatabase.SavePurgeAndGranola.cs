/*
 * Keeps clerk documents in MySQL, with each file's bytes and checksum in the document row. It
 * checks for duplicates by checksum and by note id, validates a new document and writes it with
 * its attachments in one transaction, and hides or permanently purges rows, writing an audit row
 * on purge. It also reads and stores the attachment size cap, widens a few columns in place, and
 * manages a single Granola settings row whose key is sealed before it is stored. Public methods
 * check who may act, then call EnsureSchema and Open, and most end with
 * DisconnectFromMySqlDatabase in a finally block. Private helpers ending in "Open" use
 * MelronorConnection as it stands and never close it, so they only run between those two calls.
 * Most failures are logged and returned as a message key, though several readers let exceptions
 * reach the caller.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Database work for <see cref="ClerkDocument"/>.
    ///
    /// A document's file is kept in <c>clerk_documents</c> itself, as a
    /// <c>LONGBLOB</c> in the same row as its name and details, together with
    /// a SHA-256 checksum taken over those same bytes.
    /// </summary>
    public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Reports whether a <c>clerk_documents</c> row already holds a file with this
        /// SHA-256 checksum. When it does, the title tells the caller which
        /// record it is, so a scan is never entered twice.
        /// </summary>
        public bool TryFindChecksum(string checksum, out string title)
        {
            // The out value is set before any early return, so every false result leaves the title
            // empty.
            title = string.Empty;

            // A null checksum becomes empty and fails the length test. A SHA-256 digest written as
            // hex has 64 characters, so any other length is rejected without touching the
            // database.
            string needle = (checksum ?? string.Empty).Trim();
            if (needle.Length != 64)
                return false;

            // Open is not attempted when EnsureSchema fails. Both failures return false, so a
            // caller cannot tell an unavailable database from no match.
            if (!EnsureSchema() || !Open())
                return false;

            try
            {
                // Soft-deleted rows are left out, so a hidden copy does not block a new upload.
                // ORDER BY document_id with LIMIT 1 means that when several live rows share a
                // checksum, the one with the lowest id is reported.
                const string sql =
                    @"SELECT title
                      FROM clerk_documents
                      WHERE checksum = @checksum AND deleted_at IS NULL
                      ORDER BY document_id
                      LIMIT 1;";

                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                cmd.Parameters.AddWithValue("@checksum", needle);

                // A null result is treated as no matching row.
                string? found = MemberFieldRead.Text(cmd);
                if (found == null)
                    return false;

                title = found;
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as "not found", so the caller goes on as if
                // the checksum were new.
                SimpleFileLogger.LogError("A clerk document checksum could not be checked.", ex);
                return false;
            }
            finally
            {
                // The finally block runs on every path out of the try, including the early return
                // when nothing is found.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves a new clerk document being typed in.
        ///
        /// The combined size of the document and its attachments is checked
        /// against the stored cap first, then the document row and every
        /// attachment are written in one transaction.
        /// </summary>
        public bool SaveDocument(
            ClerkDocumentSave edit,
            out string messageKey,
            out int documentId,
            out string namedFile)
        {
            // All three out values are defined before the first check, so each refusal below only
            // has to set messageKey.
            messageKey = string.Empty;
            documentId = 0;
            namedFile = string.Empty;

            // FilerMayWrite fills messageKey itself when it refuses, so the key is passed through
            // unchanged.
            if (!FilerMayWrite(out messageKey))
                return false;

            // The signed-in user's id and name are written to uploaded_by and uploaded_by_name
            // later. A missing user or a non-positive id stops the save here.
            PrineZo.Security.CurrentUser? user = PrineZo.Security.UserContext.Current;
            if (user == null || user.UserId <= 0)
            {
                messageKey = "ClerkFile_NeedSignIn";
                return false;
            }

            // A whitespace-only title counts as missing. A longer title is cut to its first 255
            // characters, so a 300-character title keeps characters 1 to 255.
            string title = (edit.Title ?? string.Empty).Trim();
            if (title.Length == 0)
            {
                messageKey = "ClerkFile_NeedTitle";
                return false;
            }

            if (title.Length > 255)
                title = title.Substring(0, 255);

            // The name is passed through SafeFileName before any check. An empty result counts the
            // same as missing file data.
            string fileName = RestrictedDocumentRules.SafeFileName(edit.OriginalFileName);

            if (edit.FileData == null || edit.FileData.Length == 0 || fileName.Length == 0)
            {
                messageKey = "ClerkFile_NeedFile";
                return false;
            }

            // This limit applies to the main file alone: 32 * 1024 * 1024 is 33,554,432 bytes, and
            // a file of exactly that size passes. The combined total with attachments is checked
            // later against the stored cap.
            if (edit.FileData.Length > 32 * 1024 * 1024)
            {
                messageKey = "ClerkFile_TooBig";
                return false;
            }

            // The MIME type stored with the row comes from TryFileType on the cleaned name. A name
            // it rejects stops the save before a connection is opened.
            if (!ClerkDocumentCatalog.TryFileType(fileName, out string mimeType))
            {
                messageKey = "ClerkFile_BadType";
                return false;
            }

            // Every check up to here needs no database. From here on, the finally block below
            // disconnects on every path.
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                // What this document kind needs has to be true before the row.
                bool requiresMeeting;
                bool requiresMember;

                // A missing type code and an inactive kind both end in the same
                // ClerkDoc_SelectType message.
                const string kindSql =
                    @"SELECT requires_meeting, requires_member, is_active
                      FROM clerk_document_types
                      WHERE type_code = @code
                      LIMIT 1;";

                // The reader lives in its own block so it is disposed before the next command
                // runs. MySqlConnector allows only one open reader per connection.
                using (MySqlCommand kindCmd = new MySqlCommand(kindSql, MelronorConnection))
                {
                    // A null type code becomes an empty string, which the lookup treats like any
                    // other code.
                    kindCmd.Parameters.AddWithValue("@code", (edit.TypeCode ?? string.Empty).Trim());

                    using MySqlDataReader kindReader = kindCmd.ExecuteReader();
                    if (!kindReader.Read() || !Flag(kindReader, "is_active"))
                    {
                        messageKey = "ClerkDoc_SelectType";
                        return false;
                    }

                    requiresMeeting = Flag(kindReader, "requires_meeting");
                    requiresMember = Flag(kindReader, "requires_member");
                }

                // The meeting name is trimmed before the requirement check, so whitespace alone
                // counts as missing. It is truncated only after that check passes.
                string meetingName = (edit.MeetingName ?? string.Empty).Trim();

                if (requiresMeeting && meetingName.Length == 0)
                {
                    messageKey = "ClerkFile_NeedMeeting";
                    return false;
                }

                // A member id of zero or less counts as no member. The same rule writes NULL for
                // it in the insert.
                if (requiresMember && edit.MemberId <= 0)
                {
                    messageKey = "ClerkFile_NeedMember";
                    return false;
                }

                if (meetingName.Length > 255)
                    meetingName = meetingName.Substring(0, 255);

                // The checksum covers the main file's bytes only, not the attachments.
                string checksum = ClerkDocumentCatalog.Checksum(edit.FileData);

                string userName = user.Username ?? string.Empty;
                if (userName.Length > 150)
                    userName = userName.Substring(0, 150);

                // A null attachment list is treated as empty, so later loops and counts need no
                // null checks.
                IReadOnlyList<ClerkAttachmentSave> attachments = edit.Attachments ?? Array.Empty<ClerkAttachmentSave>();

                // The combined size is checked before any row is written.
                List<ClerkDocumentCatalog.ClerkPendingFile> pending = new List<ClerkDocumentCatalog.ClerkPendingFile>(attachments.Count);
                // Only each attachment's name and length go to the bundle check. An attachment
                // with null data counts as 0 bytes.
                foreach (ClerkAttachmentSave attachment in attachments)
                {
                    pending.Add(new ClerkDocumentCatalog.ClerkPendingFile(
                        attachment.OriginalFileName ?? string.Empty,
                        attachment.FileData == null ? 0L : attachment.FileData.LongLength));
                }

                // The cap is read on the already-open connection. When TryAcceptBundle refuses,
                // its messageKey and namedFile out values become this method's answer.
                long capBytes = ReadCapBytesOpen();
                if (!ClerkDocumentCatalog.TryAcceptBundle(edit.FileData.Length, fileName, pending, capBytes, out messageKey, out namedFile))
                    return false;

                // A Granola scan may bring the note id for its records. A note already on file
                // is turned away here, before anything is written, so a meeting is never filed
                // twice.
                string granolaNoteId = (edit.GranolaNoteId ?? string.Empty).Trim();
                // The note id is cut to 255 characters before the lookup, so the lookup matches
                // the value that would be stored.
                if (granolaNoteId.Length > 255)
                    granolaNoteId = granolaNoteId.Substring(0, 255);

                // This lookup runs before the transaction begins. The filed date is returned
                // unpadded, month first: month 3, day 7 give "3/7/" followed by the year.
                if (granolaNoteId.Length > 0 && FindGranolaOpen(granolaNoteId, out DateTime alreadyFiled))
                {
                    messageKey = "ClerkGranola_AlreadyFiled";
                    namedFile = alreadyFiled.Month + "/" + alreadyFiled.Day + "/" + alreadyFiled.Year;
                    return false;
                }

                // namedPart follows whichever file is being written, so the catch below can report
                // it. It starts as the main file.
                string namedPart = fileName;
                MySqlTransaction? transaction = null;

                try
                {
                    // The document row and all its attachments are written inside this
                    // transaction, so a failure on any attachment also removes the document row.
                    transaction = MelronorConnection.BeginTransaction();

                    // The link is cut to 500 characters and the meeting type to 50. In the insert,
                    // an empty value of either becomes NULL.
                    string granolaLink = (edit.GranolaWebUrl ?? string.Empty).Trim();
                    if (granolaLink.Length > 500)
                        granolaLink = granolaLink.Substring(0, 500);

                    string meetingType = (edit.MeetingTypeCode ?? string.Empty).Trim();
                    if (meetingType.Length > 50)
                        meetingType = meetingType.Substring(0, 50);

                    const string insertSql =
                        @"INSERT INTO clerk_documents
                            (type_code, title, document_date, meeting_name, meeting_id, member_id,
                             original_file_name, mime_type, file_size, checksum, file_data,
                             uploaded_by, uploaded_by_name, granola_note_id, granola_web_url, meeting_type_code)
                        VALUES
                            (@code, @title, @date, @meeting, @meetingId, @member,
                             @fileName, @mime, @size, @checksum, @data,
                             @user, @userName, @note, @url, @meetingType);";

                    using (MySqlCommand cmd = new MySqlCommand(insertSql, MelronorConnection, transaction))
                    {
                        cmd.Parameters.AddWithValue("@code", edit.TypeCode.Trim());
                        cmd.Parameters.AddWithValue("@title", title);
                        // The time of day is dropped, so only the calendar date is stored.
                        cmd.Parameters.AddWithValue("@date", edit.DocumentDate.Date);
                        // Empty names and non-positive ids are stored as NULL, not as empty
                        // strings or zero.
                        cmd.Parameters.AddWithValue("@meeting", meetingName.Length == 0 ? (object)DBNull.Value : meetingName);
                        cmd.Parameters.AddWithValue("@meetingId", edit.MeetingId <= 0 ? (object)DBNull.Value : edit.MeetingId);
                        cmd.Parameters.AddWithValue("@member", edit.MemberId <= 0 ? (object)DBNull.Value : edit.MemberId);
                        cmd.Parameters.AddWithValue("@fileName", fileName);
                        cmd.Parameters.AddWithValue("@mime", mimeType);
                        cmd.Parameters.AddWithValue("@size", (long)edit.FileData.Length);
                        cmd.Parameters.AddWithValue("@checksum", checksum);
                        // The file bytes are bound with an explicit LongBlob type rather than a
                        // type inferred by AddWithValue.
                        cmd.Parameters.Add("@data", MySqlDbType.LongBlob).Value = edit.FileData;
                        cmd.Parameters.AddWithValue("@user", user.UserId);
                        cmd.Parameters.AddWithValue("@userName", userName);
                        cmd.Parameters.AddWithValue("@note", granolaNoteId.Length == 0 ? (object)DBNull.Value : granolaNoteId);
                        cmd.Parameters.AddWithValue("@url", granolaLink.Length == 0 ? (object)DBNull.Value : granolaLink);
                        cmd.Parameters.AddWithValue("@meetingType", meetingType.Length == 0 ? (object)DBNull.Value : meetingType);
                        cmd.ExecuteNonQuery();

                        // LastInsertedId is the auto-increment id of the row just inserted,
                        // narrowed to int here.
                        documentId = (int)cmd.LastInsertedId;
                    }

                    // A non-positive id rolls the transaction back before any attachment is
                    // written.
                    if (documentId <= 0)
                    {
                        transaction.Rollback();
                        messageKey = "ClerkDoc_SaveFailed";
                        return false;
                    }

                    // Each attachment gets its list index as its position. namedPart is set before
                    // each insert, so an exception names the attachment that failed.
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        namedPart = attachments[i].OriginalFileName ?? string.Empty;
                        InsertAttachment(transaction, documentId, attachments[i], i, user.UserId, userName);
                    }

                    // namedFile is cleared only once the commit has succeeded.
                    transaction.Commit();
                    namedFile = string.Empty;
                    return true;
                }
                catch (Exception ex)
                {
                    // The transaction can still be null here if BeginTransaction threw. documentId
                    // is reset so the caller never sees the id of a row that was rolled back.
                    RollbackQuiet(transaction);
                    documentId = 0;
                    namedFile = namedPart;

                    SimpleFileLogger.LogError("A clerk document could not be saved.", ex);
                    // A separate message key is chosen when IsPacketTooLarge recognises the
                    // exception, so an oversized write is reported apart from other failures.
                    messageKey = IsPacketTooLarge(ex) ? "ClerkFile_PacketTooBig" : "ClerkDoc_SaveFailed";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // This outer handler catches failures that happen before the transaction, such as
                // the kind lookup, the cap read or the note check.
                SimpleFileLogger.LogError("A clerk document could not be saved.", ex);
                messageKey = IsPacketTooLarge(ex) ? "ClerkFile_PacketTooBig" : "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Soft delete. Nothing is gone: the row and its file stay.
        /// </summary>
        public bool SoftDelete(int documentId, out string messageKey)
        {
            // Unlike Purge, this method goes through FilerMayWrite, the same check used for
            // saving.
            messageKey = string.Empty;

            if (!FilerMayWrite(out messageKey))
                return false;

            PrineZo.Security.CurrentUser? user = PrineZo.Security.UserContext.Current;
            if (user == null || user.UserId <= 0)
            {
                messageKey = "ClerkFile_NeedSignIn";
                return false;
            }

            // The document id is tested first, so an invalid id never opens a connection. The
            // message is then chosen by testing the id again.
            if (documentId <= 0 || !EnsureSchema() || !Open())
            {
                messageKey = documentId <= 0 ? "ClerkFile_SelectRow" : "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                // The deleted_at IS NULL condition makes this a one-time change. Hiding an
                // already-hidden or unknown id updates no rows.
                const string sql =
                    @"UPDATE clerk_documents
                      SET deleted_at = CURRENT_TIMESTAMP, deleted_by = @user
                      WHERE document_id = @id AND deleted_at IS NULL;";

                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                cmd.Parameters.AddWithValue("@user", user.UserId);
                cmd.Parameters.AddWithValue("@id", documentId);

                // Zero affected rows, whether the row is already hidden or does not exist, is
                // reported as ClerkDoc_SaveFailed.
                if (cmd.ExecuteNonQuery() > 0)
                    return true;

                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk document could not be hidden.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes the document on file and every section in it.
        /// <para>
        /// Attached files and send records are removed first, then the document
        /// itself, inside one transaction, so nothing is left without its parent.
        /// </para>
        /// </summary>
        public bool Purge(int documentId, out string messageKey)
        {
            messageKey = string.Empty;

            // Purge does not call FilerMayWrite. It depends only on the signed-in user and on
            // MayPurge below.
            PrineZo.Security.CurrentUser? user = PrineZo.Security.UserContext.Current;
            if (user == null || user.UserId <= 0)
            {
                messageKey = "ClerkFile_NeedSignIn";
                return false;
            }

            // MayPurge receives the user's admin flag and whether the developer screen is open to
            // the user.
            if (!PrineZo.Security.ClerkDocumentsAccess.MayPurge(
                    user.IsAdmin,
                    PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(user.IsDeveloper)))
            {
                messageKey = "ClerkPurge_Denied";
                return false;
            }

            if (documentId <= 0 || !EnsureSchema() || !Open())
            {
                messageKey = documentId <= 0 ? "ClerkFile_SelectRow" : "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            // The transaction is declared outside the try so that the catch can roll back whatever
            // was started.
            MySqlTransaction? transaction = null;

            try
            {
                transaction = MelronorConnection.BeginTransaction();

                // The title is read inside the same transaction before any delete, because the row
                // will be gone when the audit is written.
                string title = ReadPurgeTitle(transaction, documentId);

                ExecutePurge(transaction, PurgeSendsSql, documentId);
                ExecutePurge(transaction, PurgeAttachmentsSql, documentId);
                // Only the third statement's row count decides success. The first two may remove
                // no rows when the document had no sends or attachments.
                int removed = ExecutePurge(transaction, PurgeDocumentSql, documentId);

                // If the document row itself was not removed, the rollback also restores anything
                // the first two statements deleted.
                if (removed <= 0)
                {
                    RollbackQuiet(transaction);
                    messageKey = "ClerkPurge_Failed";
                    return false;
                }

                // The audit row is written in the same transaction, so the audit row and the
                // deletion are committed together or not at all.
                WritePurgeAudit(transaction, documentId, user.UserId, title);

                transaction.Commit();

                // The log line is written only after the commit, using the local clock and a
                // culture-invariant format.
                SimpleFileLogger.LogInfo(
                    "Clerk document " + documentId + " was permanently deleted by user " + user.UserId +
                    " at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ".");

                return true;
            }
            catch (Exception ex)
            {
                RollbackQuiet(transaction);
                SimpleFileLogger.LogError("A clerk document could not be permanently deleted.", ex);
                messageKey = "ClerkPurge_Failed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The title the row carried, kept in the audit once it is gone.</summary>
        private string ReadPurgeTitle(MySqlTransaction transaction, int documentId)
        {
            // There is no deleted_at filter, so a hidden document still gives its title for the
            // audit.
            const string sql = "SELECT title FROM clerk_documents WHERE document_id = @id";

            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection, transaction);
            cmd.Parameters.AddWithValue("@id", documentId);

            using MySqlDataReader reader = cmd.ExecuteReader();
            // A missing row or a NULL title gives an empty string, which the audit stores as is.
            if (!reader.Read() || reader.IsDBNull(0))
                return string.Empty;

            return reader.GetString(0);
        }

        /// <summary>
        /// Writes one audit row with the action fixed as "purge", the acting user, and the title
        /// captured before the delete.
        /// </summary>
        private void WritePurgeAudit(MySqlTransaction transaction, int documentId, int userId, string title)
        {
            const string sql =
                @"INSERT INTO clerk_document_audit (document_id, action, actor_user_id, title)
                  VALUES (@id, @action, @user, @title)";

            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection, transaction);
            cmd.Parameters.AddWithValue("@id", documentId);
            cmd.Parameters.AddWithValue("@action", "purge");
            cmd.Parameters.AddWithValue("@user", userId);
            cmd.Parameters.AddWithValue("@title", title ?? string.Empty);
            cmd.ExecuteNonQuery();
        }

        private int ExecutePurge(MySqlTransaction transaction, string sql, int documentId)
        {
            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection, transaction);
            cmd.Parameters.AddWithValue("@id", documentId);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the cap in whole megabytes, clamped to the range 1 to 100, and 100 when the
        /// database is unavailable. This method has no catch, so a read failure reaches the caller.
        /// </summary>
        public int ReadAttachmentCapMegabytes()
        {
            if (!EnsureSchema() || !Open())
                return 100;

            try
            {
                long capBytes = ReadCapBytesOpen();
                // Integer division truncates: 52,428,800 bytes gives 50, and 500,000 bytes gives
                // 0, which the next check raises to 1.
                int megabytes = (int)(capBytes / (1024L * 1024L));

                if (megabytes < 1)
                    return 1;

                // Anything above 100 is reported as 100. A stored cap of 200 MB reads back as 100.
                return megabytes > 100
                    ? 100
                    : megabytes;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Widens the hosted text columns of a copied table. A failure is logged
        /// and the existing rows stay as they are.
        /// </summary>
        private void WidenHostedText(string table)
        {
            try
            {
                // Any exception from WidenCopiedTable is caught below, so a failed widening does
                // not stop the caller.
                MemberFieldProtection.WidenCopiedTable(MelronorConnection, table);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Hosted text on " + table + " was not widened. Existing rows stay.", ex);
            }
        }

        /// <summary>
        /// Reads the declared size of <c>clerk_documents.meeting_type_code</c> and
        /// widens it only when it is below 255. A failure is logged and the
        /// existing documents stay.
        /// </summary>
        private void WidenMeetingTypeCode()
        {
            try
            {
                const string readSql =
                    @"SELECT CHARACTER_MAXIMUM_LENGTH
                    FROM information_schema.COLUMNS
                    WHERE TABLE_SCHEMA = DATABASE()
                      AND TABLE_NAME = 'clerk_documents'
                      AND COLUMN_NAME = 'meeting_type_code';";

                using MySqlCommand readCmd = new MySqlCommand(readSql, MelronorConnection);

                // CHARACTER_MAXIMUM_LENGTH is NULL for non-text types, and no row comes back when
                // the column is absent. Both cases return without changes.
                object? result = readCmd.ExecuteScalar();

                if (result == null || Convert.IsDBNull(result))
                    return;

                if (!long.TryParse(Convert.ToString(result, CultureInfo.InvariantCulture), out long current))
                    return;

                // Only a length from 1 to 254 is altered. For example, 50 becomes 255, while 255
                // or more is left alone.
                if (current > 0 && current < 255)
                    Execute("ALTER TABLE clerk_documents MODIFY meeting_type_code VARCHAR(255) NULL;");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("meeting_type_code was not widened. Existing documents stay.", ex);
            }
        }

        /// <summary>
        /// Reads the declared type of <c>clerk_document_types.custom_label</c>
        /// and widens it to MEDIUMTEXT only when it is still varchar.
        /// </summary>
        private void WidenDocumentTypeLabel()
        {
            try
            {
                const string readSql =
                    @"SELECT DATA_TYPE
                      FROM information_schema.COLUMNS
                      WHERE TABLE_SCHEMA = DATABASE()
                        AND TABLE_NAME = 'clerk_document_types'
                        AND COLUMN_NAME = 'custom_label';";

                using MySqlCommand readCmd = new MySqlCommand(readSql, MelronorConnection);

                // Convert.ToString gives an empty string when no row comes back, so a missing
                // column is left untouched.
                string current = Convert.ToString(readCmd.ExecuteScalar()) ?? string.Empty;

                // The comparison ignores case, so "VARCHAR" also matches. Any other data type
                // means the column has already been changed, and nothing is done.
                if (!string.Equals(current, "varchar", StringComparison.OrdinalIgnoreCase))
                    return;

                Execute("ALTER TABLE clerk_document_types MODIFY custom_label MEDIUMTEXT NULL;");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The document kind label was not widened. Existing kinds stay.", ex);
            }
        }

        /// <summary>
        /// Reads the declared size of <c>clerk_documents.granola_note_id</c> and widens it only
        /// when it is below 255, the length a Granola note id is kept at.
        /// </summary>
        private void WidenGranolaNoteId()
        {
            // Follows the same length rule as WidenMeetingTypeCode, but has no try block, so a
            // failure here reaches the caller.
            const string readSql =
                @"SELECT CHARACTER_MAXIMUM_LENGTH
                  FROM information_schema.COLUMNS
                  WHERE TABLE_SCHEMA = DATABASE()
                    AND TABLE_NAME = 'clerk_documents'
                    AND COLUMN_NAME = 'granola_note_id';";

            using MySqlCommand readCmd = new MySqlCommand(readSql, MelronorConnection);

            object? result = readCmd.ExecuteScalar();

            if (result == null || Convert.IsDBNull(result))
                return;

            if (!long.TryParse(Convert.ToString(result, CultureInfo.InvariantCulture), out long current))
                return;

            if (current > 0 && current < 255)
                Execute("ALTER TABLE clerk_documents MODIFY granola_note_id VARCHAR(255) NULL;");
        }

        public bool SaveAttachmentCapMegabytes(int megabytes, out string messageKey)
        {
            // MayChangeRows uses the given key, ClerkFile_FileDenied, when it refuses.
            if (!MayChangeRows(out messageKey, "ClerkFile_FileDenied"))
                return false;

            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                // The requested megabytes are clamped by ClampTotalCapMegabytes. Its result is
                // stored as culture-invariant digits in the setting value.
                long capBytes = ClerkDocumentCatalog.ClampTotalCapMegabytes(megabytes);

                // The upsert keeps a single settings row with id 1. A first save inserts it, and
                // later saves overwrite the value.
                const string sql =
                    @"INSERT INTO clerk_settings (settings_id, setting_value)
                      VALUES (1, @value)
                      ON DUPLICATE KEY UPDATE setting_value = @value;";

                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                cmd.Parameters.AddWithValue("@value", capBytes.ToString(CultureInfo.InvariantCulture));
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The clerk attachment total could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads what the Granola connection holds. The stored key comes
        /// back as a flag and its last four characters, never the key itself,
        /// so a screen that fills on open cannot put the key onto a page.
        /// An empty result is returned when the database or the row is not
        /// there, which every caller treats the same as not connected.
        /// </summary>
        public ClerkGranolaSettings ReadGranolaSettings()
        {
            // When the database is unavailable, a new default settings object is returned. Read
            // errors are not caught and reach the caller.
            ClerkGranolaSettings settings = new ClerkGranolaSettings();

            if (!EnsureSchema() || !Open())
                return settings;

            try
            {
                return ReadGranolaOpen();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads the stored Granola key unsealed. The caller uses it to
        /// call the Granola service and does not keep it beyond the call.
        /// An empty string means there is no key, or that it could not
        /// be read back under the current password.
        /// </summary>
        public string ReadGranolaKey()
        {
            if (!EnsureSchema() || !Open())
                return string.Empty;

            try
            {
                // The seal secret is worked out while the connection is still open, because
                // GranolaSealSecret may fall back to the open connection's database name.
                string cipher = ReadGranolaCipherOpen();
                return ClerkApiKeySeal.Open(cipher, GranolaSealSecret());
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves a Granola key, the folder name, and the transcript toggle.
        /// The key is sealed with the database's member-field password
        /// before it is written.
        /// </summary>
        public bool SaveGranolaKey(string apiKey, string folderName, bool includeTranscript, out string messageKey)
        {
            // These key and option writes are guarded by EditorMayWrite rather than FilerMayWrite.
            // The key's shape is checked before any connection is opened.
            if (!EditorMayWrite(out messageKey))
                return false;

            if (!ClerkApiKeySeal.LooksLikeKey(apiKey))
            {
                messageKey = "ClerkGranola_BadKey";
                return false;
            }

            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                // An empty cipher is treated as a failed seal, for example when GranolaSealSecret
                // finds no secret. Nothing is written in that case.
                string cipher = ClerkApiKeySeal.Protect(apiKey, GranolaSealSecret());
                if (cipher.Length == 0)
                {
                    messageKey = "ClerkGranola_SealFailed";
                    return false;
                }

                // The last four characters come from the plain key before it is discarded, so
                // screens can show them without unsealing.
                WriteGranolaOpen(cipher, ClerkApiKeySeal.LastFour(apiKey), folderName, includeTranscript);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Granola key could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves the folder name and the transcript toggle without touching
        /// the stored key, so the settings screen can change either one
        /// without needing the key read back out to leave it in place.
        /// </summary>
        public bool SaveGranolaOptions(string folderName, bool includeTranscript, out string messageKey)
        {
            if (!EditorMayWrite(out messageKey))
                return false;

            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                // The stored cipher and last-four marker are read and written back unchanged. When
                // no row exists yet, both are empty, and the upsert creates a row with no key.
                ClerkGranolaSettings current = ReadGranolaOpen();
                string cipher = ReadGranolaCipherOpen();

                WriteGranolaOpen(cipher, current.Last4, folderName, includeTranscript);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Granola settings could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes the stored Granola key and its last-four marker, leaving
        /// the folder name and the transcript toggle as they were.
        /// </summary>
        public bool ClearGranolaKey(out string messageKey)
        {
            if (!EditorMayWrite(out messageKey))
                return false;

            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            try
            {
                // Empty strings replace the cipher and marker, so ReadGranolaOpen will report
                // HasKey as false from then on.
                ClerkGranolaSettings current = ReadGranolaOpen();
                WriteGranolaOpen(string.Empty, string.Empty, current.FolderName, current.IncludeTranscript);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Granola key could not be removed.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reports whether a live document already carries this Granola note id, and when it
        /// was filed. What a filer sees when a note is scanned the second time.
        /// </summary>
        public bool TryFindGranolaNote(string noteId, out DateTime filedOn)
        {
            filedOn = DateTime.MinValue;

            // A whitespace-only id is rejected before a connection is opened. A real id is
            // trimmed, but unlike SaveDocument it is not cut to 255 characters.
            if (string.IsNullOrWhiteSpace(noteId))
                return false;

            if (!EnsureSchema() || !Open())
                return false;

            try
            {
                return FindGranolaOpen(noteId.Trim(), out filedOn);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads the Granola settings off an already-open connection.
        /// No key is returned, only its flag and last four.
        /// </summary>
        private ClerkGranolaSettings ReadGranolaOpen()
        {
            const string sql =
                @"SELECT key_last4, folder_name, include_transcript, api_key_cipher
                FROM clerk_granola_settings
                WHERE settings_id = 1
                LIMIT 1;";

            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
            using MySqlDataReader reader = cmd.ExecuteReader();

            // When there is no settings row, defaults are returned, the same as
            // ReadGranolaSettings gives when the database is down.
            if (!reader.Read())
                return new ClerkGranolaSettings();

            string last4 = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
            string folder = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
            // The toggle is read as text so that a numeric or text column both work.
            string toggle = reader.IsDBNull(2)
                ? string.Empty
                : (Convert.ToString(reader.GetValue(2)) ?? string.Empty);

            // Only "0" or "false", in any case, turn transcripts off. NULL, empty, "1" or any
            // other value leave them on.
            bool include = toggle.Length == 0 ||
                !(toggle == "0" || toggle.Equals("false", StringComparison.OrdinalIgnoreCase));

            string cipher = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);

            return new ClerkGranolaSettings
            {
                HasKey = cipher.Trim().Length > 0,
                Last4 = last4.Trim(),
                FolderName = folder.Trim(),
                IncludeTranscript = include
            };
        }

        /// <summary>
        /// Reads the stored sealed key off an already-open connection.
        /// </summary>
        private string ReadGranolaCipherOpen()
        {
            const string sql =
                @"SELECT api_key_cipher
                FROM clerk_granola_settings
                WHERE settings_id = 1
                LIMIT 1;";

            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
            using MySqlDataReader reader = cmd.ExecuteReader();

            // No row and a NULL column both give an empty string, which callers treat as no key.
            if (!reader.Read() || reader.IsDBNull(0))
                return string.Empty;

            return reader.GetString(0);
        }

        /// <summary>
        /// Writes the Granola settings row off an already-open connection.
        /// </summary>
        private void WriteGranolaOpen(string cipher, string last4, string folderName, bool includeTranscript)
        {
            // The folder name is trimmed and cut to 150 characters, and the marker is cut to 8,
            // before the upsert.
            string folder = (folderName ?? string.Empty).Trim();
            if (folder.Length > 150)
                folder = folder.Substring(0, 150);

            if (last4.Length > 8)
                last4 = last4.Substring(0, 8);

            // Every call overwrites all four columns of row 1, so callers pass back any values
            // they mean to keep unchanged.
            const string sql =
                @"INSERT INTO clerk_granola_settings
                    (settings_id, api_key_cipher, key_last4, folder_name, include_transcript)
                VALUES
                    (1, @cipher, @last4, @folder, @transcript)
                ON DUPLICATE KEY UPDATE
                    api_key_cipher = @cipher,
                    key_last4 = @last4,
                    folder_name = @folder,
                    include_transcript = @transcript;";

            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
            cmd.Parameters.AddWithValue("@cipher", cipher ?? string.Empty);
            cmd.Parameters.AddWithValue("@last4", last4 ?? string.Empty);
            cmd.Parameters.AddWithValue("@folder", folder);
            // The toggle is stored as 1 or 0, both of which ReadGranolaOpen maps back to the same
            // bool.
            cmd.Parameters.AddWithValue("@transcript", includeTranscript ? 1 : 0);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Looks for a live document carrying this note id, off an already-open connection.
        /// </summary>
        private bool FindGranolaOpen(string noteId, out DateTime filedOn)
        {
            filedOn = DateTime.MinValue;

            // Only live documents count. With no ORDER BY, which match is returned among several
            // is not fixed.
            const string sql =
                @"SELECT document_id, document_date
                FROM clerk_documents
                WHERE deleted_at IS NULL
                  AND granola_note_id = @note
                LIMIT 1;";

            using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
            cmd.Parameters.AddWithValue("@note", noteId);

            using MySqlDataReader reader = cmd.ExecuteReader();
            if (!reader.Read())
                return false;

            // A NULL document_date is reported as today's date.
            filedOn = reader.IsDBNull(1) ? DateTime.Today : reader.GetDateTime(1);
            return true;
        }

        /// <summary>
        /// The password that seals a Granola key, taken from the same place
        /// member fields are protected: the local connection string first,
        /// then the key the hosted store holds for the database. An empty string
        /// means neither is available, and then nothing is sealed or opened.
        /// </summary>
        private string GranolaSealSecret()
        {
            // A missing connection string is treated as empty, so both sources below are still
            // tried in order.
            string auth = PrineZoDatabase.ConnectionAuthorization ?? string.Empty;

            // A password taken from the connection string takes precedence over the hosted store.
            string secret = ClerkApiKeySeal.PasswordFromConnectionString(auth);
            if (secret.Length > 0)
                return secret;

            string databaseName = string.Empty;

            // A connection string the builder cannot parse leaves the database name empty, and the
            // lookup falls back to the connection.
            try
            {
                if (auth.Length > 0)
                    databaseName = new MySqlConnectionStringBuilder(auth).Database ?? string.Empty;
            }
            catch (Exception)
            {
                databaseName = string.Empty;
            }

            // The open connection's database name is used only when the connection string gave
            // none.
            if (databaseName.Length == 0 && MelronorConnection != null)
                databaseName = MelronorConnection.Database ?? string.Empty;

            // When the hosted store has keys for this database, their Aes bytes, Base64-encoded,
            // become the seal password.
            LorleVel.HostedDb.MemberFieldKeys? keys = MemberFieldKeyStore.TryRead(databaseName);
            if (keys != null)
                return Convert.ToBase64String(keys.Aes);

            return string.Empty;
        }
    }
}
