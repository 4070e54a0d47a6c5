/*
 * Reads, adds and hides the supporting files that sit beside a clerk document's signed PDF in the
 * hosted MySQL tables. It also holds the private helpers that migrate the attachment-size cap
 * setting, seed default types and duties, and bind parameters for type, recipient and duty edits.
 * The public methods pass a permission gate, call EnsureSchema and Open, query MelronorConnection
 * and disconnect in a finally block. The private helpers query MelronorConnection directly and do
 * not open it themselves. Supporting files are ordered by sort_order, then attachment_id, and
 * every attachment read here skips rows whose deleted_at is set. Adding files totals the bytes
 * already stored, checks the new batch against the cap in clerk_settings row 1 through
 * ClerkDocumentCatalog, and then inserts the files in one transaction.
 */
using MySqlConnector;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// Keeps the clerk's desk in the hosted church database. Document records and recipient lists live
    /// in the connected database; file bytes used for email travel in RAM only.
    /// </summary>
    public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
    {
        /// <summary>The signed PDF comes first with attachment id 0, then the supporting files in their saved order.</summary>
        public List<ClerkDocumentPart> ListParts(int documentId)
        {
            // The list is also the failure result. A refused viewer, a non-positive id, a failed
            // schema check or connection, a missing or deleted parent record and any exception all
            // yield an empty list, so callers cannot tell these cases apart.
            List<ClerkDocumentPart> parts = new List<ClerkDocumentPart>();
            if (!ViewerMayRead(out _) || documentId <= 0) return parts;
            if (!EnsureSchema() || !Open()) return parts;

            try
            {
                // The parent row supplies part 0, with Role and Label left unset. If the document
                // is missing or soft-deleted the method returns at once with no parts, and the
                // finally block still disconnects.
                using (MySqlCommand parent = new MySqlCommand(@"
                    SELECT original_file_name, mime_type, file_size
                    FROM clerk_documents
                    WHERE document_id = @id AND deleted_at IS NULL
                    LIMIT 1;", MelronorConnection))
                {
                    parent.Parameters.AddWithValue("@id", documentId);
                    using (MySqlDataReader reader = parent.ExecuteReader())
                    {
                        if (!reader.Read()) return parts;
                        parts.Add(new ClerkDocumentPart
                        {
                            DocumentId = documentId,
                            AttachmentId = 0,
                            FileName = reader.GetString("original_file_name"),
                            MimeType = reader.GetString("mime_type"),
                            Size = ReadHostedLong(reader, "file_size")
                        });
                    }
                }

                // The query has no ORDER BY, so each part keeps its sort order beside it and is
                // ordered in memory after the reader closes.
                List<(int Order, ClerkDocumentPart Part)> supporting = new List<(int Order, ClerkDocumentPart Part)>();
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT attachment_id, attachment_role, label, original_file_name, mime_type, file_size, sort_order
                    FROM clerk_document_attachments
                    WHERE document_id = @id AND deleted_at IS NULL;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", documentId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // ReadHostedLong turns a NULL sort_order into 0, so such rows sort
                            // first. A NULL label becomes an empty string here.
                            supporting.Add(((int)ReadHostedLong(reader, "sort_order"), new ClerkDocumentPart
                            {
                                DocumentId = documentId,
                                AttachmentId = reader.GetInt32("attachment_id"),
                                Role = reader.GetString("attachment_role"),
                                Label = reader.IsDBNull(reader.GetOrdinal("label")) ? string.Empty : reader.GetString("label"),
                                FileName = reader.GetString("original_file_name"),
                                MimeType = reader.GetString("mime_type"),
                                Size = ReadHostedLong(reader, "file_size")
                            }));
                        }
                    }
                }
                // Ties on sort_order fall back to attachment_id. For example, (order 1, id 9),
                // (order 0, id 12) and (order 1, id 7) come out as 12, 7, 9.
                supporting.Sort((left, right) =>
                {
                    int compare = left.Order.CompareTo(right.Order);
                    return compare == 0 ? left.Part.AttachmentId.CompareTo(right.Part.AttachmentId) : compare;
                });
                foreach ((int _, ClerkDocumentPart part) in supporting) parts.Add(part);
                return parts;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Clerk attachments could not be listed.", ex);
                // Parts gathered before the failure are dropped, so a partial list is never
                // returned.
                parts.Clear();
                return parts;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Opens either the signed PDF or one attachment. Attachment id 0 keeps the main PDF.</summary>
        public bool TryReadPart(int documentId, int attachmentId, out ClerkDocumentFile file, out string messageKey)
        {
            // Any id of zero or below goes to TryReadFile for the signed PDF; the checks below
            // apply only to supporting files.
            if (attachmentId <= 0) return TryReadFile(documentId, out file, out messageKey);

            // The out parameter gets an empty file first, so every early return leaves it
            // assigned.
            file = new ClerkDocumentFile();
            if (!ViewerMayRead(out messageKey)) return false;
            if (documentId <= 0 || !EnsureSchema() || !Open())
            { messageKey = "ClerkDoc_DatabaseUnavailable"; return false; }

            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT original_file_name, mime_type, file_data
                    FROM clerk_document_attachments
                    WHERE attachment_id = @id AND document_id = @doc AND deleted_at IS NULL
                    LIMIT 1;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", attachmentId);
                    command.Parameters.AddWithValue("@doc", documentId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        // The row must also match documentId, so an attachment id from another
                        // document is not found. An unknown, deleted or foreign row and a NULL
                        // blob all report ClerkFind_Missing.
                        if (!reader.Read() || reader.IsDBNull(reader.GetOrdinal("file_data")))
                        { messageKey = "ClerkFind_Missing"; return false; }

                        file = new ClerkDocumentFile
                        {
                            DocumentId = documentId,
                            FileName = reader.GetString("original_file_name"),
                            MimeType = reader.GetString("mime_type"),
                            Data = (byte[])reader.GetValue(reader.GetOrdinal("file_data"))
                        };
                        messageKey = string.Empty;
                        // A stored but zero-length blob yields false while the message key stays
                        // empty.
                        return file.Data.Length > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk attachment could not be read.", ex);
                messageKey = "ClerkFind_OpenFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Supporting files with data, in the order the clerk saved them.</summary>
        public bool TryReadAttachmentsForSend(int documentId, out List<ClerkDocumentFile> files, out string messageKey)
        {
            files = new List<ClerkDocumentFile>();
            if (!SenderMaySend(out messageKey)) return false;
            if (documentId <= 0 || !EnsureSchema() || !Open())
            { messageKey = "ClerkDoc_DatabaseUnavailable"; return false; }

            try
            {
                // As in ListParts, the files are ordered in memory, and the tuple carries
                // attachment_id for the tie-break.
                List<(int Order, int AttachmentId, ClerkDocumentFile File)> supporting = new List<(int, int, ClerkDocumentFile)>();
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT attachment_id, sort_order, original_file_name, mime_type, file_data
                    FROM clerk_document_attachments
                    WHERE document_id = @id AND deleted_at IS NULL;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", documentId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a NULL or zero-length blob are skipped rather than failing
                            // the call. The list can therefore be shorter than the attachment
                            // count, or empty, while the method still returns true.
                            if (reader.IsDBNull(reader.GetOrdinal("file_data"))) continue;
                            byte[] data = (byte[])reader.GetValue(reader.GetOrdinal("file_data"));
                            if (data.Length == 0) continue;
                            supporting.Add(((int)ReadHostedLong(reader, "sort_order"), reader.GetInt32("attachment_id"),
                                new ClerkDocumentFile
                                {
                                    DocumentId = documentId,
                                    FileName = reader.GetString("original_file_name"),
                                    MimeType = reader.GetString("mime_type"),
                                    Data = data
                                }));
                        }
                    }
                }
                supporting.Sort((left, right) =>
                {
                    int compare = left.Order.CompareTo(right.Order);
                    return compare == 0 ? left.AttachmentId.CompareTo(right.AttachmentId) : compare;
                });
                foreach ((int _, int _, ClerkDocumentFile file) in supporting) files.Add(file);
                messageKey = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Clerk attachments could not be read for email.", ex);
                messageKey = "ClerkEmail_SendFailed";
                // Any read failure clears the list, so callers get no partial set of files.
                files.Clear();
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Saved in one transaction. File and record travel together.</summary>
        public bool AddAttachments(int documentId, IReadOnlyList<ClerkAttachmentSave> files, out string messageKey, out string namedFile)
        {
            // Both out values are defined before any early return. namedFile is later filled
            // either by TryAcceptBundle or, after an exception, with the name of the file being
            // processed.
            messageKey = string.Empty;
            namedFile = string.Empty;
            if (!FilerMayWrite(out messageKey)) return false;

            CurrentUser user = UserContext.Current;
            if (user == null || user.UserId <= 0)
            { messageKey = "ClerkFile_NeedSignIn"; return false; }
            if (files == null || files.Count == 0 || documentId <= 0 || !EnsureSchema() || !Open())
            {
                // A null or empty list maps to ClerkFile_NeedFile. Any other failure here (bad id,
                // schema, connection) maps to ClerkDoc_DatabaseUnavailable.
                messageKey = files == null || files.Count == 0 ? "ClerkFile_NeedFile" : "ClerkDoc_DatabaseUnavailable";
                return false;
            }

            // Until the insert loop starts, an exception is reported against the first file's
            // name.
            string processingName = files[0].OriginalFileName ?? string.Empty;
            MySqlTransaction transaction = null;
            try
            {
                // bundle starts as the main PDF's size and grows by each live attachment's size,
                // giving the bytes already stored. A missing or deleted document ends here with
                // ClerkFind_Missing, before any transaction exists.
                long bundle;
                using (MySqlCommand parentCommand = new MySqlCommand(@"
                    SELECT file_size
                    FROM clerk_documents
                    WHERE document_id = @id AND deleted_at IS NULL
                    LIMIT 1;", MelronorConnection))
                {
                    parentCommand.Parameters.AddWithValue("@id", documentId);
                    using (MySqlDataReader reader = parentCommand.ExecuteReader())
                    {
                        if (!reader.Read()) { messageKey = "ClerkFind_Missing"; return false; }
                        bundle = ReadHostedLong(reader, "file_size");
                    }
                }

                // nextOrder starts at -1, so a document with no attachments gives firstOrder 0.
                // For example, existing orders 0, 1 and 4 give firstOrder 5, two new files get 5
                // and 6, and gaps are not refilled.
                int nextOrder = -1;
                using (MySqlCommand supportingCommand = new MySqlCommand(@"
                    SELECT file_size, sort_order
                    FROM clerk_document_attachments
                    WHERE document_id = @id AND deleted_at IS NULL;", MelronorConnection))
                {
                    supportingCommand.Parameters.AddWithValue("@id", documentId);
                    using (MySqlDataReader reader = supportingCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            bundle += ReadHostedLong(reader, "file_size");
                            int order = (int)ReadHostedLong(reader, "sort_order");
                            if (order > nextOrder) nextOrder = order;
                        }
                    }
                }

                int firstOrder = nextOrder + 1;
                // Only names and sizes go to the bundle check, and a null FileData counts as 0
                // bytes. A refusal returns with the key and file name chosen by TryAcceptBundle
                // before anything is written.
                List<ClerkDocumentCatalog.ClerkPendingFile> pending =
                    new List<ClerkDocumentCatalog.ClerkPendingFile>(files.Count);
                foreach (ClerkAttachmentSave file in files)
                    pending.Add(new ClerkDocumentCatalog.ClerkPendingFile(
                        file.OriginalFileName ?? string.Empty, file.FileData?.Length ?? 0L));
                if (!ClerkDocumentCatalog.TryAcceptBundle(bundle, string.Empty, pending,
                    ReadCapBytesOpen(), out messageKey, out namedFile))
                    return false;

                string userName = user.Username ?? string.Empty;
                // The uploader name is cut to its first 150 characters before it is stored.
                if (userName.Length > 150) userName = userName.Substring(0, 150);
                // The transaction begins only after every check, so the reads above run outside
                // it. Each insert is bound to it and Commit runs after the last file, so one
                // failing file leaves none of the batch saved.
                transaction = MelronorConnection.BeginTransaction();
                for (int index = 0; index < files.Count; index++)
                {
                    // processingName is updated before each insert so the catch block can report
                    // which file was being written.
                    processingName = files[index].OriginalFileName ?? string.Empty;
                    InsertAttachment(transaction, documentId, files[index], firstOrder + index, user.UserId, userName);
                }
                transaction.Commit();
                namedFile = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                // transaction is still null when the failure came before BeginTransaction, and
                // RollbackQuiet then does nothing. A packet-size error gets its own key;
                // everything else, including InsertAttachment's refusal of a file, becomes
                // ClerkDoc_SaveFailed.
                RollbackQuiet(transaction);
                namedFile = processingName;
                SimpleFileLogger.LogError("Clerk attachments could not be added.", ex);
                messageKey = IsPacketTooLarge(ex) ? "ClerkFile_PacketTooBig" : "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Hides one supporting file by stamping deleted_at and deleted_by; the row and its bytes
        /// stay in the table but drop out of every read above. Attachment id 0 or below names the
        /// main PDF and is refused with ClerkAttach_MainStays before any permission check.
        /// </summary>
        public bool SoftDeleteAttachment(int documentId, int attachmentId, out string messageKey)
        {
            messageKey = string.Empty;
            if (attachmentId <= 0)
            { messageKey = "ClerkAttach_MainStays"; return false; }
            if (!FilerMayWrite(out messageKey)) return false;

            CurrentUser user = UserContext.Current;
            if (user == null || user.UserId <= 0)
            { messageKey = "ClerkFile_NeedSignIn"; return false; }
            if (documentId <= 0 || !EnsureSchema() || !Open())
            { messageKey = "ClerkDoc_DatabaseUnavailable"; return false; }

            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE clerk_document_attachments
                    SET deleted_at = CURRENT_TIMESTAMP, deleted_by = @user
                    WHERE attachment_id = @id AND document_id = @doc AND deleted_at IS NULL;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@user", user.UserId);
                    command.Parameters.AddWithValue("@id", attachmentId);
                    command.Parameters.AddWithValue("@doc", documentId);
                    // Zero affected rows means the attachment was unknown, belonged to another
                    // document or was already hidden, and all of these report ClerkDoc_SaveFailed.
                    // Hiding the same attachment twice therefore fails the second time.
                    if (command.ExecuteNonQuery() > 0) return true;
                    messageKey = "ClerkDoc_SaveFailed";
                    return false;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk attachment could not be hidden.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Moves the total-attachment cap from a key/value clerk_settings table to one keyed by
        /// settings_id, where the cap lives in row 1. The first branch runs while the table still
        /// has the old shape. It reads the value before the rename, keeps the old table as
        /// clerk_settings_legacy and creates a fresh table. The second branch fills row 1 from the
        /// legacy table when both tables exist but row 1 is absent.
        /// </summary>
        private void MigrateClerkSettingsKey()
        {
            bool wrongShape = TableHasColumn("clerk_settings", "setting_key")
                && !TableHasColumn("clerk_settings", "settings_id");
            if (wrongShape)
            {
                string previous = ReadLegacyCapValue("clerk_settings");
                Execute("RENAME TABLE clerk_settings TO clerk_settings_legacy");
                Execute(@"
                    CREATE TABLE IF NOT EXISTS clerk_settings (
                        settings_id INT NOT NULL PRIMARY KEY,
                        setting_value VARCHAR(255) NOT NULL
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                InsertMigratedCap(previous);
                return;
            }

            if (TableHasColumn("clerk_settings_legacy", "setting_key")
                && TableHasColumn("clerk_settings", "settings_id")
                && !CapRowExists())
            {
                InsertMigratedCap(ReadLegacyCapValue("clerk_settings_legacy"));
            }
        }

        /// <summary>
        /// Looks only in the current database's information_schema. A missing table reads the same
        /// as a missing column, giving false.
        /// </summary>
        private bool TableHasColumn(string table, string column)
        {
            using (MySqlCommand command = new MySqlCommand(@"
                SELECT COLUMN_NAME
                FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = @table
                  AND COLUMN_NAME = @column
                LIMIT 1", MelronorConnection))
            {
                command.Parameters.AddWithValue("@table", table);
                command.Parameters.AddWithValue("@column", column);
                using (MySqlDataReader reader = command.ExecuteReader())
                    return reader.Read();
            }
        }

        /// <summary>
        /// Prefers the value stored under attachment_total_bytes. Without that key it falls back to
        /// the first row read, and with no rows it returns null. NULL keys or values are read as
        /// empty strings.
        /// </summary>
        private string ReadLegacyCapValue(string table)
        {
            string sql = "SELECT setting_key, setting_value FROM " + table;
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                string fallback = null;
                while (reader.Read())
                {
                    string key = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                    string value = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                    if (fallback == null) fallback = value;
                    if (key.Equals("attachment_total_bytes", StringComparison.Ordinal)) return value;
                }
                return fallback;
            }
        }

        /// <summary>
        /// Tells whether row 1, the only row the cap is read from, is already present.
        /// </summary>
        private bool CapRowExists()
        {
            using (MySqlCommand command = new MySqlCommand(@"
                SELECT settings_id
                FROM clerk_settings
                WHERE settings_id = 1
                LIMIT 1", MelronorConnection))
            using (MySqlDataReader reader = command.ExecuteReader())
                return reader.Read();
        }

        /// <summary>
        /// Blank or non-integer text is dropped and no row is written. A parsed value passes
        /// through ClampTotalCapBytes first, so the migrated cap is the clamped number, not the raw
        /// legacy text.
        /// </summary>
        private void InsertMigratedCap(string stored)
        {
            if (string.IsNullOrWhiteSpace(stored)) return;
            if (!long.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out long cap)) return;
            cap = ClerkDocumentCatalog.ClampTotalCapBytes(cap);
            using (MySqlCommand command = new MySqlCommand(
                       "INSERT INTO clerk_settings (settings_id, setting_value) VALUES (1, @value)",
                       MelronorConnection))
            {
                command.Parameters.AddWithValue("@value", cap.ToString(CultureInfo.InvariantCulture));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Needs the connection already open, as it is inside AddAttachments. Blank, unparsable or
        /// unreadable settings all fall back to DefaultTotalCapBytes and a parsed value is clamped,
        /// so this method does not throw.
        /// </summary>
        private long ReadCapBytesOpen()
        {
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT setting_value
                    FROM clerk_settings
                    WHERE settings_id = 1
                    LIMIT 1;", MelronorConnection))
                {
                    string stored = MemberFieldRead.Text(command);
                    if (string.IsNullOrWhiteSpace(stored)) return ClerkDocumentCatalog.DefaultTotalCapBytes;
                    return long.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out long cap)
                        ? ClerkDocumentCatalog.ClampTotalCapBytes(cap) : ClerkDocumentCatalog.DefaultTotalCapBytes;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The clerk attachment total could not be read.", ex);
                return ClerkDocumentCatalog.DefaultTotalCapBytes;
            }
        }

        /// <summary>
        /// Accepts several runtime types for a numeric column. NULL becomes 0, long and int are
        /// used as they are, numeric text such as "1024" is parsed, and any other value, for
        /// example a decimal, goes through Convert.ToInt64.
        /// </summary>
        private static long ReadHostedLong(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal)) return 0;
            object value = reader.GetValue(ordinal);
            if (value is long longValue) return longValue;
            if (value is int intValue) return intValue;
            if (value is string text && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed))
                return parsed;
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs inside the caller's transaction. It throws InvalidOperationException for an unknown
        /// file type, an empty file or one above 33554432 bytes, with the cleaned file name as the
        /// message, or "attachment" when that name is empty. AddAttachments catches this and rolls
        /// back the batch.
        /// </summary>
        private void InsertAttachment(MySqlTransaction transaction, int documentId, ClerkAttachmentSave file,
            int sortOrder, int userId, string userName)
        {
            string fileName = RestrictedDocumentRules.SafeFileName(file.OriginalFileName);
            byte[] bytes = file.FileData ?? Array.Empty<byte>();
            if (!ClerkDocumentCatalog.TryFileType(fileName, out string mimeType) || bytes.Length == 0 || bytes.Length > 33554432)
                throw new InvalidOperationException(fileName.Length == 0 ? "attachment" : fileName);

            // The label is trimmed and cut to 255 characters. An empty label is stored as NULL,
            // which ListParts reads back as an empty string.
            string label = (file.Label ?? string.Empty).Trim();
            if (label.Length > 255) label = label.Substring(0, 255);
            using (MySqlCommand command = new MySqlCommand(@"
                INSERT INTO clerk_document_attachments
                    (document_id, attachment_role, label, original_file_name, mime_type,
                     file_size, checksum, file_data, sort_order, uploaded_by, uploaded_by_name)
                VALUES
                    (@doc, @role, @label, @fileName, @mime,
                     @size, @checksum, @data, @sort, @user, @userName);", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@doc", documentId);
                command.Parameters.AddWithValue("@role", ClerkDocumentCatalog.NormalizeRole(file.Role));
                command.Parameters.AddWithValue("@label", label.Length > 0 ? (object)label : DBNull.Value);
                command.Parameters.AddWithValue("@fileName", fileName);
                command.Parameters.AddWithValue("@mime", mimeType);
                command.Parameters.AddWithValue("@size", (long)bytes.Length);
                // The role is normalized, a checksum of the bytes is stored beside them, and the
                // blob is bound explicitly as LongBlob rather than left to type inference.
                command.Parameters.AddWithValue("@checksum", ClerkDocumentCatalog.Checksum(bytes));
                command.Parameters.Add("@data", MySqlDbType.LongBlob).Value = bytes;
                command.Parameters.AddWithValue("@sort", sortOrder);
                command.Parameters.AddWithValue("@user", userId);
                command.Parameters.AddWithValue("@userName", userName);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rollback errors are logged and swallowed, so the caller's own error handling and return
        /// value are kept.
        /// </summary>
        private static void RollbackQuiet(MySqlTransaction transaction)
        {
            if (transaction == null) return;
            try { transaction.Rollback(); }
            catch (Exception ex)
            { SimpleFileLogger.LogError("A clerk document transaction could not be rolled back.", ex); }
        }

        // ---------- behind the scenes ----------

        /// <summary>Only adds missing default rows. Renamed rows stay as the clerk left them.</summary>
        private void SeedDefaults()
        {
            // Each insert selects its values only when no row with the same code exists, so a
            // second run adds nothing and existing rows are not touched. New rows get a NULL
            // custom label and are marked seeded and active.
            foreach (ClerkSeedType seed in ClerkDocumentCatalog.Types)
            {
                const string sql = @"
                INSERT INTO clerk_document_types
                    (type_code, custom_label, sort_order, requires_meeting, requires_member, is_meeting_kind, is_seeded, is_active)
                SELECT @code, NULL, @sort, @meeting, @member, @kind, 1, 1
                WHERE NOT EXISTS (SELECT 1 FROM clerk_document_types WHERE type_code = @code);";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@code", seed.Code);
                    command.Parameters.AddWithValue("@sort", seed.SortOrder);
                    command.Parameters.AddWithValue("@meeting", seed.RequiresMeeting ? 1 : 0);
                    command.Parameters.AddWithValue("@member", seed.RequiresMember ? 1 : 0);
                    command.Parameters.AddWithValue("@kind", seed.IsMeetingKind ? 1 : 0);
                    command.ExecuteNonQuery();
                }
            }

            // Duties are seeded the same way. An absent related type, due month or due day is
            // written as NULL.
            foreach (ClerkSeedDuty seed in ClerkDocumentCatalog.Duties)
            {
                const string sql = @"
                INSERT INTO clerk_checklist_duties
                    (duty_code, custom_label, related_type_code, recurrence_code, due_month, due_day, sort_order, is_seeded, is_active)
                SELECT @code, NULL, @related, @recurrence, @month, @day, @sort, 1, 1
                WHERE NOT EXISTS (SELECT 1 FROM clerk_checklist_duties WHERE duty_code = @code);";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@code", seed.Code);
                    command.Parameters.AddWithValue("@related", seed.RelatedTypeCode ?? (object)DBNull.Value);
                    command.Parameters.AddWithValue("@recurrence", seed.RecurrenceCode);
                    command.Parameters.AddWithValue("@month", seed.DueMonth ?? (object)DBNull.Value);
                    command.Parameters.AddWithValue("@day", seed.DueDay ?? (object)DBNull.Value);
                    command.Parameters.AddWithValue("@sort", seed.SortOrder);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Documents filed under this type.</summary>
        private int DocumentCount(string typeCode)
        {
            // The count has no deleted_at filter, so soft-deleted documents of the type are
            // counted too. A null scalar is read as 0.
            using (MySqlCommand command = new MySqlCommand(
                       "SELECT COUNT(*) FROM clerk_documents WHERE type_code = @code;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@code", typeCode);
                return Convert.ToInt32(command.ExecuteScalar() ?? 0);
            }
        }
        private string UniqueCode(string table, string column, string stem)
        {
            // Returns stem if it is free, otherwise tries stem_2, stem_3 and so on, trimming the
            // stem so the suffixed code fits in 50 characters. For example, a taken 52-character
            // stem becomes its first 48 characters plus "_2", while a free stem is returned at its
            // own length.
            string code = stem;
            int suffix = 2;
            while (CodeExists(table, column, code))
            {
                string text = "_" + suffix;
                int room = 50 - text.Length;
                string root = stem.Length > room ? stem.Substring(0, room) : stem;
                code = root + text;
                suffix++;
            }
            return code;
        }

        private bool CodeExists(string table, string column, string code)
        {
            // Any count above zero for the given table and column means the code is taken; only
            // the code value is bound as a parameter.
            string sql = "SELECT COUNT(*) FROM " + table + " WHERE " + column + " = @code;";
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue("@code", code);
                return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
            }
        }

        /// <summary>
        /// Blank custom labels are stored as NULL and others are trimmed. Booleans become 1 or 0
        /// for the integer flag columns.
        /// </summary>
        private static void BindType(MySqlCommand command, string code, string customLabel, ClerkTypeEdit edit)
        {
            command.Parameters.AddWithValue("@code", code);
            command.Parameters.AddWithValue("@label", !string.IsNullOrWhiteSpace(customLabel) ? customLabel.Trim() : (object)DBNull.Value);
            command.Parameters.AddWithValue("@sort", edit.SortOrder);
            command.Parameters.AddWithValue("@meeting", edit.RequiresMeeting ? 1 : 0);
            command.Parameters.AddWithValue("@member", edit.RequiresMember ? 1 : 0);
            command.Parameters.AddWithValue("@kind", edit.IsMeetingKind ? 1 : 0);
            command.Parameters.AddWithValue("@active", edit.Active ? 1 : 0);
        }

        /// <summary>
        /// Ids of zero or below become NULL, as does an empty email. TypeCode and email are
        /// dereferenced, so neither may be null.
        /// </summary>
        private static void BindRecipient(MySqlCommand command, ClerkRecipientEdit edit, string email, string kind)
        {
            command.Parameters.AddWithValue("@code", edit.TypeCode.Trim());
            command.Parameters.AddWithValue("@slot", !string.IsNullOrWhiteSpace(edit.SlotLabel) ? edit.SlotLabel.Trim() : (object)DBNull.Value);
            command.Parameters.AddWithValue("@person", edit.PersonId > 0 ? (object)edit.PersonId : DBNull.Value);
            command.Parameters.AddWithValue("@role", edit.RoleId > 0 ? (object)edit.RoleId : DBNull.Value);
            command.Parameters.AddWithValue("@team", edit.TeamId > 0 ? (object)edit.TeamId : DBNull.Value);
            command.Parameters.AddWithValue("@email", email.Length > 0 ? email : (object)DBNull.Value);
            command.Parameters.AddWithValue("@kind", kind);
            command.Parameters.AddWithValue("@sort", edit.SortOrder);
        }

        /// <summary>
        /// A null related type, month or day maps to NULL, and a blank label also becomes NULL.
        /// </summary>
        private static void BindDuty(MySqlCommand command, string code, string customLabel, string related,
            string recurrence, int? month, int? day, ClerkDutyEdit edit)
        {
            command.Parameters.AddWithValue("@code", code);
            command.Parameters.AddWithValue("@label", !string.IsNullOrWhiteSpace(customLabel) ? customLabel.Trim() : (object)DBNull.Value);
            command.Parameters.AddWithValue("@related", related ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@recurrence", recurrence);
            command.Parameters.AddWithValue("@month", month ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@day", day ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@sort", edit.SortOrder);
            command.Parameters.AddWithValue("@active", edit.Active ? 1 : 0);
        }

        /// <summary>
        /// Unlike the label handling in ListParts, a NULL column here comes back as null rather
        /// than an empty string.
        /// </summary>
        private static string ReadOptionalText(MySqlDataReader reader, string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? null : reader.GetString(column);
        }

        /// <summary>
        /// Only the message key is appended to the warning, and no exception is passed.
        /// </summary>
        private static void LogRecipientRefusal(string messageKey)
        {
            SimpleFileLogger.LogWarning("A clerk recipient change was refused. " + messageKey, null);
        }
    }
}
