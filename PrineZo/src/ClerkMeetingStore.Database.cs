/*
 * Reads and writes clerk meetings, meeting-kind defaults, links from documents to meetings, and
 * the calendar events offered or dismissed as meeting suggestions, all through MySQL commands on
 * MelronorConnection. Most public methods follow the same order: a permission check
 * (ViewerMayRead, FilerMayWrite or EditorMayWrite), then EnsureSchema and Open, then the work
 * inside try, with errors logged and turned into an empty result, false or a message key, and
 * DisconnectFromMySqlDatabase in finally. The private helpers KindIsMeeting, StoredKindId,
 * MeetingKindCode and ReadKindSettingsOpen do not open a connection, so they are called only
 * inside those try blocks, where one is already open. LoadMeetingCache runs five listing methods
 * one after another, and each opens and closes its own connection. ReadText, ReadInt and ReadTime
 * turn NULL and loosely typed columns into empty strings, nulls or parsed values.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;
using PrineZo.Database;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Meetings backed by the Church Document System. A clerk records the date,
    /// place, and quorum for a meeting; the documents filed to it are its record.
    /// </summary>
    public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Maps one recipient row. Nullable columns fall back to null (slot label), 0 (person, role
        /// and team ids) or an empty string. type_code, recipient_kind, recipient_id and sort_order
        /// are read directly, so a NULL in any of them throws. The person name is built from three
        /// optional name parts through MemberFieldRead.PreferredOrFullName.
        /// </summary>
        private static ClerkRecipientRow ReadRecipient(MySqlDataReader reader)
        {
            return new ClerkRecipientRow
            {
                RecipientId = reader.GetInt32("recipient_id"),
                TypeCode = reader.GetString("type_code"),
                SlotLabel = reader.IsDBNull(reader.GetOrdinal("slot_label")) ? null : reader.GetString("slot_label"),
                PersonId = reader.IsDBNull(reader.GetOrdinal("person_id")) ? 0 : reader.GetInt32("person_id"),
                PersonName = MemberFieldRead.PreferredOrFullName(ReadOptionalText(reader, "preferred_name"), ReadOptionalText(reader, "first_name"), ReadOptionalText(reader, "last_name")),
                RoleId = reader.IsDBNull(reader.GetOrdinal("role_id")) ? 0 : reader.GetInt32("role_id"),
                RoleName = reader.IsDBNull(reader.GetOrdinal("role_name")) ? string.Empty : reader.GetString("role_name"),
                TeamId = reader.IsDBNull(reader.GetOrdinal("team_id")) ? 0 : reader.GetInt32("team_id"),
                TeamName = reader.IsDBNull(reader.GetOrdinal("team_name")) ? string.Empty : reader.GetString("team_name"),
                Email = reader.IsDBNull(reader.GetOrdinal("recipient_email")) ? string.Empty : reader.GetString("recipient_email"),
                Kind = reader.GetString("recipient_kind"),
                SortOrder = reader.GetInt32("sort_order")
            };
        }

        /// <summary>
        /// True when the server refused a statement because it exceeded the allowed packet size.
        /// </summary>
        private static bool IsPacketTooLarge(Exception ex)
        {
            // Walks the InnerException chain, so a refusal wrapped in another exception is still
            // found. For example, an exception whose inner exception is a MySqlException numbered
            // 1153 returns true on the second pass.
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is MySqlException mysql && mysql.Number == 1153)
                {
                    return true;
                }
                // Falls back to finding max_allowed_packet in the message text, ignoring case, for
                // errors that do not carry that number. A null Message is treated as empty.
                if ((current.Message ?? string.Empty).Contains("max_allowed_packet", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any non-zero integer counts as true. A NULL column makes Convert.ToInt32 throw, which is
        /// why ListMeetings checks IsDBNull before calling this.
        /// </summary>
        private static bool Flag(MySqlDataReader reader, string column)
        {
            return Convert.ToInt32(reader[column]) != 0;
        }

        /// <summary>
        /// Matches the two codes ignoring case. Anything else, including null or an empty string,
        /// becomes yearly: "Monthly" gives "monthly", and "weekly" gives "yearly".
        /// </summary>
        private static string NormalizeRecurrence(string code)
        {
            if (string.Equals(code, "monthly", StringComparison.OrdinalIgnoreCase))
            {
                return "monthly";
            }
            if (string.Equals(code, "per_meeting", StringComparison.OrdinalIgnoreCase))
            {
                return "per_meeting";
            }
            return "yearly";
        }

        /// <summary>
        /// Only 1 to 12 pass, so 0 and 13 both become null.
        /// </summary>
        private static int? MonthOrNull(int month)
        {
            return month >= 1 && month <= 12 ? (int?)month : null;
        }

        /// <summary>
        /// Checks only the range 1 to 31, not the length of any month, so 31 passes even where the
        /// month is shorter.
        /// </summary>
        private static int? DayOrNull(int day)
        {
            return day >= 1 && day <= 31 ? (int?)day : null;
        }

        /// <summary>
        /// Runs a statement that has no parameters and returns no result on the current connection.
        /// Opening and closing the connection are left to the caller.
        /// </summary>
        private void Execute(string sql)
        {
            using (var command = new MySqlCommand(sql, MelronorConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The meetings the viewer may read, optionally narrowed by <paramref name="upcoming"/>.
        /// </summary>
        public List<ClerkMeetingRow> ListMeetings(bool? upcoming)
        {
            // A read denial, a schema or connection failure, and an exception all give an empty or
            // partial list, the same as having no meetings.
            List<ClerkMeetingRow> rows = new List<ClerkMeetingRow>();
            string deny;
            // The denial reason in deny is discarded. The conditions short-circuit, so Open is
            // attempted only after the read check and EnsureSchema both succeed.
            if (!ViewerMayRead(out deny) || !EnsureSchema() || !Open())
            {
                return rows;
            }
            try
            {
                // The SQL text is chosen from the same upcoming flag that decides whether @today
                // is bound. With null, no parameter is added at all.
                string sql = ClerkListSql.Meetings(upcoming);
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    if (upcoming.HasValue)
                    {
                        command.Parameters.AddWithValue("@today", DateTime.Today);
                    }
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // custom_label stays null rather than empty when the column is NULL,
                            // so DisplayLabel can tell a missing label from a blank one. The kind
                            // label comes from the ClerkDoc_Type_ prefix and the type code.
                            string code = ReadText(reader, "type_code");
                            string custom = reader.IsDBNull(reader.GetOrdinal("custom_label")) ? null : ReadText(reader, "custom_label");
                            // QuorumMode and Status fall back to 0 when NULL, while QuorumValue,
                            // the two present counts and the stored quorum stay null. QuorumMet is
                            // three-valued: null when nothing was recorded, otherwise Flag's
                            // result. The event key and title are trimmed and are empty when NULL.
                            rows.Add(new ClerkMeetingRow
                            {
                                MeetingId = reader.GetInt32("meeting_id"),
                                KindTypeId = reader.GetInt32("kind_type_id"),
                                KindCode = code,
                                KindLabel = ClerkDocumentCatalog.DisplayLabel("ClerkDoc_Type_", code, custom),
                                MeetingDate = reader.GetDateTime("meeting_date"),
                                StartTime = ReadTime(reader, "start_time"),
                                Place = ReadText(reader, "place"),
                                QuorumMode = ReadInt(reader, "quorum_mode") ?? 0,
                                QuorumValue = ReadInt(reader, "quorum_value"),
                                SubmitUntil = reader.IsDBNull(reader.GetOrdinal("submit_until")) ? (DateTime?)null : reader.GetDateTime("submit_until"),
                                Status = ReadInt(reader, "status") ?? 0,
                                PresentCount = ReadInt(reader, "present_count"),
                                VotingPresentCount = ReadInt(reader, "voting_present_count"),
                                QuorumNeededStored = ReadInt(reader, "quorum_needed"),
                                QuorumMet = reader.IsDBNull(reader.GetOrdinal("quorum_met")) ? (bool?)null : Flag(reader, "quorum_met"),
                                CalendarEventKey = ReadText(reader, "calendar_event_key").Trim(),
                                Title = ReadText(reader, "meeting_title").Trim()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows read before the failure stay in the list and are still returned.
                SimpleFileLogger.LogError("Clerk meetings could not be listed.", ex);
            }
            finally
            {
                // Runs on both success and failure, so the connection opened above is always
                // released.
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        /// <summary>
        /// Records a new meeting or updates an existing one.
        /// </summary>
        public bool SaveMeeting(ClerkMeetingEdit edit, out string messageKey, out int meetingId)
        {
            // Both outs are set first, so every early return leaves defined values.
            messageKey = string.Empty;
            meetingId = 0;
            // FilerMayWrite fills messageKey itself when it refuses.
            if (!FilerMayWrite(out messageKey))
            {
                return false;
            }
            CurrentUser user = UserContext.Current;
            // A signed-in user with a positive id is required, because that id is bound as @user
            // on both insert and update.
            if (user == null || user.UserId <= 0)
            {
                messageKey = "ClerkFile_NeedSignIn";
                return false;
            }
            // The kind is checked before any database work, and again below against the database.
            if (edit.KindTypeId <= 0)
            {
                messageKey = "ClerkMeet_NeedKind";
                return false;
            }
            // Unlike the listing methods, a schema or connection failure here is reported through
            // a message key.
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                // For a new meeting, the first argument to MaySaveKind is true.
                // storedKindIsMeeting is looked up only when editing an existing meeting with a
                // kind not flagged as a meeting kind. It is true when that stored meeting already
                // has this same kind id, since StoredKindId returns 0 for a missing or deleted
                // meeting and KindTypeId is positive here.
                bool kindIsMeeting = KindIsMeeting(edit.KindTypeId);
                bool storedKindIsMeeting = false;
                if (!kindIsMeeting && edit.MeetingId > 0)
                {
                    storedKindIsMeeting = StoredKindId(edit.MeetingId) == edit.KindTypeId;
                }
                if (!ClerkMeetingRules.MaySaveKind(edit.MeetingId <= 0, kindIsMeeting, storedKindIsMeeting))
                {
                    messageKey = "ClerkMeet_NeedKind";
                    return false;
                }
                // The place is trimmed and capped at 500 characters, so a 620-character entry
                // keeps its first 500.
                string place = (edit.Place ?? string.Empty).Trim();
                if (place.Length > 500)
                {
                    place = place.Substring(0, 500);
                }
                // Only 1 keeps quorum mode 1; any other value, such as 2 or -1, is stored as 0.
                int mode = edit.QuorumMode == 1 ? 1 : 0;
                int status = edit.Status;
                // A status outside 0 to 3 is reset to 0, so -1 and 7 both save as 0.
                if (status < 0 || status > 3)
                {
                    status = 0;
                }
                // A MeetingId of zero or less means a new row. Otherwise the update path runs with
                // @id bound after the shared parameters.
                if (edit.MeetingId <= 0)
                {
                    using (MySqlCommand insert = new MySqlCommand(ClerkListSql.InsertMeeting(), MelronorConnection))
                    {
                        BindMeeting(insert, edit, place, mode, status, user.UserId);
                        insert.ExecuteNonQuery();
                        // LastInsertedId is a long and is cast to int. Success is judged by
                        // getting a positive id back.
                        meetingId = (int)insert.LastInsertedId;
                        return meetingId > 0;
                    }
                }
                using (MySqlCommand update = new MySqlCommand(ClerkListSql.UpdateMeeting(), MelronorConnection))
                {
                    BindMeeting(update, edit, place, mode, status, user.UserId);
                    update.Parameters.AddWithValue("@id", edit.MeetingId);
                    // When the update reports no affected rows, for example for an id that matches
                    // no row, the save is reported as failed.
                    if (update.ExecuteNonQuery() < 1)
                    {
                        messageKey = "ClerkMeet_SaveFailed";
                        return false;
                    }
                    meetingId = edit.MeetingId;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any error overwrites messageKey with the save-failed key, even one that happened
                // after the insert had run.
                SimpleFileLogger.LogError("A clerk meeting could not be saved.", ex);
                messageKey = "ClerkMeet_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Defaults for a new meeting of a kind: the kind's stored settings, with a missing place
        /// or start time taken from the kind's most recent meetings.
        /// </summary>
        public ClerkMeetingPrefill PrefillMeeting(int typeId)
        {
            // This empty prefill is what callers get for a non-positive type id, an unavailable
            // database or an error. No permission check is made here.
            ClerkMeetingPrefill result = new ClerkMeetingPrefill();
            if (typeId <= 0 || !EnsureSchema() || !Open())
            {
                return result;
            }
            try
            {
                // Reads the kind's stored defaults on the connection that is already open. A kind
                // with no settings row gives settings with only TypeId set, which means an empty
                // place and no start.
                ClerkMeetingKindSettings settings = ReadKindSettingsOpen(typeId);
                string place = settings.Place;
                TimeSpan? start = settings.Start;
                // Looks at no more than the 30 newest meetings of this kind that are not deleted,
                // newest date first, with meeting_id breaking ties.
                const string sql = @"
                    SELECT place, start_time
                    FROM clerk_meetings
                    WHERE kind_type_id = @kind AND deleted_at IS NULL
                    ORDER BY meeting_date DESC, meeting_id DESC
                    LIMIT 30;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@kind", typeId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each missing field is taken from the first row that has it, so place
                            // and start can come from different meetings. Example: the newest
                            // meeting has place Hall and no start, and the next has 19:00, which
                            // gives Hall and 19:00. A start that ReadTime cannot parse counts as
                            // missing.
                            if (place.Length == 0)
                            {
                                place = ReadText(reader, "place").Trim();
                            }
                            if (start == null)
                            {
                                start = ReadTime(reader, "start_time");
                            }
                            // Stops reading once both fields are filled, so fewer than 30 rows may
                            // be read.
                            if (place.Length > 0 && start != null)
                            {
                                break;
                            }
                        }
                    }
                }
                // Quorum mode and value always come from the kind's settings, never from earlier
                // meetings. Result is replaced only after reading succeeds, so a failure part way
                // leaves the empty prefill.
                result = new ClerkMeetingPrefill
                {
                    Place = place,
                    Start = start,
                    QuorumMode = settings.QuorumMode,
                    QuorumValue = settings.QuorumValue
                };
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk meeting kind could not be prefilled.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Opens its own connection around ReadKindSettingsOpen, with no permission check. A
        /// non-positive id, an unavailable database and an error all give settings with only TypeId
        /// set.
        /// </summary>
        public ClerkMeetingKindSettings ReadKindSettings(int typeId)
        {
            if (typeId <= 0 || !EnsureSchema() || !Open())
            {
                return new ClerkMeetingKindSettings { TypeId = typeId };
            }
            try
            {
                return ReadKindSettingsOpen(typeId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Meeting kind defaults could not be read.", ex);
                return new ClerkMeetingKindSettings { TypeId = typeId };
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Stores a meeting kind's defaults and calendar title words; needs editor rights.</summary>
        public bool SaveKindSettings(ClerkMeetingKindSettings settings, out string messageKey)
        {
            // messageKey is cleared first, and EditorMayWrite fills it when it refuses.
            messageKey = string.Empty;
            if (!EditorMayWrite(out messageKey))
            {
                return false;
            }
            if (settings.TypeId <= 0)
            {
                messageKey = "ClerkSettings_NeedKind";
                return false;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                // A type that does not exist, or is not flagged as a meeting kind, is refused with
                // the same key as a missing type id.
                if (!KindIsMeeting(settings.TypeId))
                {
                    messageKey = "ClerkSettings_NeedKind";
                    return false;
                }
                string place = (settings.Place ?? string.Empty).Trim();
                if (place.Length > 500)
                {
                    place = place.Substring(0, 500);
                }
                // Calendar title words are trimmed and capped at 500 characters, like the place.
                string words = (settings.CalendarWords ?? string.Empty).Trim();
                if (words.Length > 500)
                {
                    words = words.Substring(0, 500);
                }
                int mode = settings.QuorumMode == 1 ? 1 : 0;
                // When the insert hits an existing unique key, every column is overwritten with
                // the new values. Saving with a blank place or no start therefore clears the
                // stored default instead of keeping the old one.
                const string sql = @"
                    INSERT INTO clerk_meeting_kind_settings
                        (type_id, quorum_mode, quorum_value, default_place, default_start, calendar_title_words)
                    VALUES
                        (@type, @mode, @value, @place, @start, @words)
                    ON DUPLICATE KEY UPDATE
                        quorum_mode = @mode,
                        quorum_value = @value,
                        default_place = @place,
                        default_start = @start,
                        calendar_title_words = @words;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@type", settings.TypeId);
                    command.Parameters.AddWithValue("@mode", mode);
                    // Missing values and empty strings are stored as NULL. ReadKindSettingsOpen
                    // reads them back as null or empty strings.
                    command.Parameters.AddWithValue("@value", settings.QuorumValue.HasValue ? (object)settings.QuorumValue.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@place", place.Length == 0 ? (object)DBNull.Value : place);
                    command.Parameters.AddWithValue("@start", settings.Start.HasValue ? (object)settings.Start.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@words", words.Length == 0 ? (object)DBNull.Value : words);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Meeting kind defaults could not be saved.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Documents that carry a free-text meeting name but are not yet linked to a meeting.
        /// </summary>
        public List<ClerkUnlinkedDocument> ListUnlinkedDocuments()
        {
            // Lists documents that are not deleted, have no meeting_id and have a meeting_name.
            // Denial or failure gives an empty list, and an error part way gives a partial one.
            List<ClerkUnlinkedDocument> rows = new List<ClerkUnlinkedDocument>();
            string deny;
            if (!ViewerMayRead(out deny) || !EnsureSchema() || !Open())
            {
                return rows;
            }
            try
            {
                const string sql = @"
                    SELECT document_id, meeting_name, document_date
                    FROM clerk_documents
                    WHERE deleted_at IS NULL AND meeting_id IS NULL AND meeting_name IS NOT NULL;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(new ClerkUnlinkedDocument(reader.GetInt32("document_id"), ReadText(reader, "meeting_name"), reader.GetDateTime("document_date")));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Unlinked clerk documents could not be listed.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        /// <summary>
        /// Files existing documents to a meeting. Only rows not already linked are touched, so a
        /// chosen meeting never overwrites one that is already in place.
        /// </summary>
        public int LinkDocuments(IReadOnlyList<int> documentIds, int meetingId, out string messageKey)
        {
            // The permission check comes before argument checks, so a denied user gets
            // FilerMayWrite's key even when the arguments are bad.
            messageKey = string.Empty;
            if (!FilerMayWrite(out messageKey))
            {
                return 0;
            }
            // A non-positive meeting id, a null list and an empty list all give the same
            // need-meeting key.
            if (meetingId <= 0 || documentIds == null || documentIds.Count == 0)
            {
                messageKey = "ClerkLink_NeedMeeting";
                return 0;
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return 0;
            }
            MySqlTransaction transaction = null;
            try
            {
                // The kind code is looked up before the transaction starts. It is empty when the
                // meeting is missing or deleted, or when its kind row cannot be joined, and then
                // nothing is changed.
                string kindCode = MeetingKindCode(meetingId);
                if (kindCode.Length == 0)
                {
                    messageKey = "ClerkLink_NeedMeeting";
                    return 0;
                }
                // All updates share one transaction, so an error on a later id rolls back the
                // links already made for earlier ids.
                transaction = MelronorConnection.BeginTransaction();
                int linked = 0;
                const string sql = @"
                    UPDATE clerk_documents
                    SET meeting_id = @meeting, meeting_type_code = @code
                    WHERE document_id = @id AND deleted_at IS NULL AND meeting_id IS NULL;";
                // Ids of zero or less are skipped. A repeated id matches nothing the second time
                // because its meeting_id is no longer NULL, so [5, 5, 0] links at most one
                // document.
                foreach (int id in documentIds)
                {
                    if (id <= 0)
                    {
                        continue;
                    }
                    using (MySqlCommand update = new MySqlCommand(sql, MelronorConnection, transaction))
                    {
                        update.Parameters.AddWithValue("@meeting", meetingId);
                        update.Parameters.AddWithValue("@code", kindCode);
                        update.Parameters.AddWithValue("@id", id);
                        // Adds the affected-row count, so ids that are deleted, already linked or
                        // unknown add 0. The return value is the number of documents actually
                        // linked.
                        linked += update.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
                return linked;
            }
            catch (Exception ex)
            {
                // The transaction is still null if the error came before BeginTransaction, for
                // example in MeetingKindCode.
                RollbackQuiet(transaction);
                SimpleFileLogger.LogError("Clerk documents could not be linked to a meeting.", ex);
                messageKey = "ClerkDoc_SaveFailed";
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// How many active members there are, or null when they cannot be counted.
        /// </summary>
        public int? CountVotingMembers()
        {
            // Counts through ChurchMembers.Instance, not through this class's connection, with no
            // permission, schema or Open step. A null id set and an error both give null, while an
            // empty set gives 0.
            try
            {
                HashSet<int> voting = ChurchMembers.Instance.ListActivePersonIds();
                return voting == null ? (int?)null : voting.Count;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Voting members could not be counted.", ex);
                return null;
            }
        }

        /// <summary>
        /// Expects an open connection and leaves closing it to the caller. A missing row gives
        /// settings with only TypeId set, and NULL columns read as 0 for quorum mode, null for
        /// value and start, and empty strings for place and words.
        /// </summary>
        private ClerkMeetingKindSettings ReadKindSettingsOpen(int typeId)
        {
            const string sql = @"
                SELECT quorum_mode, quorum_value, default_place, default_start, calendar_title_words
                FROM clerk_meeting_kind_settings
                WHERE type_id = @type
                LIMIT 1;";
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue("@type", typeId);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return new ClerkMeetingKindSettings { TypeId = typeId };
                    }
                    return new ClerkMeetingKindSettings
                    {
                        TypeId = typeId,
                        QuorumMode = ReadInt(reader, "quorum_mode") ?? 0,
                        QuorumValue = ReadInt(reader, "quorum_value"),
                        Place = ReadText(reader, "default_place").Trim(),
                        Start = ReadTime(reader, "default_start"),
                        CalendarWords = ReadText(reader, "calendar_title_words").Trim()
                    };
                }
            }
        }

        /// <summary>
        /// Returns false when the type id has no row, as well as when its flag is 0.
        /// </summary>
        private bool KindIsMeeting(int typeId)
        {
            const string sql = @"
                SELECT is_meeting_kind
                FROM clerk_document_types
                WHERE type_id = @type
                LIMIT 1;";
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue("@type", typeId);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    return reader.Read() && Flag(reader, "is_meeting_kind");
                }
            }
        }

        /// <summary>
        /// Returns the trimmed type code of a meeting that is not deleted. It returns an empty
        /// string when no such meeting exists or its type row is missing.
        /// </summary>
        private string MeetingKindCode(int meetingId)
        {
            const string sql = @"
                SELECT t.type_code
                FROM clerk_meetings m
                JOIN clerk_document_types t ON t.type_id = m.kind_type_id
                WHERE m.meeting_id = @id AND m.deleted_at IS NULL
                LIMIT 1;";
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", meetingId);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    return reader.Read() ? ReadText(reader, "type_code").Trim() : string.Empty;
                }
            }
        }

        private static void BindMeeting(MySqlCommand command, ClerkMeetingEdit edit, string place, int mode, int status, int userId)
        {
            command.Parameters.AddWithValue("@kind", edit.KindTypeId);
            command.Parameters.AddWithValue("@date", edit.MeetingDate.Date);
            command.Parameters.AddWithValue("@start", edit.StartTime.HasValue ? (object)edit.StartTime.Value : DBNull.Value);
            command.Parameters.AddWithValue("@place", place.Length == 0 ? (object)DBNull.Value : place);
            command.Parameters.AddWithValue("@mode", mode);
            command.Parameters.AddWithValue("@value", edit.QuorumValue.HasValue ? (object)edit.QuorumValue.Value : DBNull.Value);
            command.Parameters.AddWithValue("@until", edit.SubmitUntil.HasValue ? (object)edit.SubmitUntil.Value.Date : DBNull.Value);
            command.Parameters.AddWithValue("@status", status);
            command.Parameters.AddWithValue("@user", userId);
            // The event key and title are trimmed and capped at 255 characters, so a 300-character
            // title keeps its first 255.
            string eventKey = (edit.CalendarEventKey ?? string.Empty).Trim();
            if (eventKey.Length > 255)
            {
                eventKey = eventKey.Substring(0, 255);
            }
            command.Parameters.AddWithValue("@eventKey", eventKey.Length == 0 ? (object)DBNull.Value : eventKey);
            string title = (edit.Title ?? string.Empty).Trim();
            if (title.Length > 255)
            {
                title = title.Substring(0, 255);
            }
            command.Parameters.AddWithValue("@title", title.Length == 0 ? (object)DBNull.Value : title);
        }

        /// <summary>
        /// Returns 0 for a meeting that is missing or deleted, or whose kind is NULL.
        /// </summary>
        private int StoredKindId(int meetingId)
        {
            const string sql = @"
                SELECT kind_type_id
                FROM clerk_meetings
                WHERE meeting_id = @id AND deleted_at IS NULL
                LIMIT 1;";
            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", meetingId);
                object value = command.ExecuteScalar();
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Meetings, kinds, calendar title words and calendar event keys, loaded together.
        /// </summary>
        public ClerkMeetingCache LoadMeetingCache()
        {
            // Each of the five calls checks read permission and opens and closes its own
            // connection, and a failure in one leaves only its part empty. Passing null to
            // ListMeetings means no @today parameter is bound.
            return new ClerkMeetingCache
            {
                Meetings = ListMeetings(null),
                Types = ListTypes(),
                CalendarWords = ListCalendarWords(),
                DismissedEventKeys = ListDismissedCalendarEvents(),
                CalendarEventKeys = ListCalendarEventKeys()
            };
        }

        /// <summary>
        /// The calendar title words stored for each meeting kind, by type id.
        /// </summary>
        public Dictionary<int, string> ListCalendarWords()
        {
            Dictionary<int, string> words = new Dictionary<int, string>();
            string deny;
            if (!ViewerMayRead(out deny) || !EnsureSchema() || !Open())
            {
                return words;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(ClerkListSql.CalendarWords(), MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Type ids of zero or less are skipped. If a type id appears twice,
                            // the later row's words replace the earlier ones.
                            int typeId = reader.GetInt32("type_id");
                            if (typeId > 0)
                            {
                                words[typeId] = ReadText(reader, "calendar_title_words").Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Calendar title words could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return words;
        }

        /// <summary>
        /// The calendar event keys already tied to a meeting.
        /// </summary>
        public List<string> ListCalendarEventKeys()
        {
            List<string> keys = new List<string>();
            string deny;
            if (!ViewerMayRead(out deny) || !EnsureSchema() || !Open())
            {
                return keys;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(ClerkListSql.CalendarEventKeys(), MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Blank or NULL keys are dropped; repeated keys are kept as they come.
                            string key = ReadText(reader, "calendar_event_key").Trim();
                            if (key.Length > 0)
                            {
                                keys.Add(key);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Calendar event ids could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return keys;
        }

        /// <summary>
        /// The calendar events a clerk has dismissed as meeting suggestions.
        /// </summary>
        public List<string> ListDismissedCalendarEvents()
        {
            List<string> keys = new List<string>();
            string deny;
            if (!ViewerMayRead(out deny) || !EnsureSchema() || !Open())
            {
                return keys;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(ClerkListSql.DismissedCalendarEvents(), MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Blank or NULL keys are dropped; repeated keys are kept as they come.
                            string key = ReadText(reader, "event_key").Trim();
                            if (key.Length > 0)
                            {
                                keys.Add(key);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Dismissed calendar events could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return keys;
        }

        /// <summary>
        /// Stops a calendar event from being offered as a meeting suggestion.
        /// </summary>
        public bool DismissCalendarEvent(string eventKey, out string messageKey)
        {
            messageKey = string.Empty;
            // The key is trimmed before the permission check, but checked for emptiness only after
            // it. A denied user therefore gets FilerMayWrite's key even for a blank key.
            string key = (eventKey ?? string.Empty).Trim();
            if (!FilerMayWrite(out messageKey))
            {
                return false;
            }
            if (key.Length == 0)
            {
                messageKey = "ClerkMeet_NeedSuggestion";
                return false;
            }
            // Capped at 255 characters, the same limit BindMeeting applies to a meeting's event
            // key.
            if (key.Length > 255)
            {
                key = key.Substring(0, 255);
            }
            if (!EnsureSchema() || !Open())
            {
                messageKey = "ClerkDoc_DatabaseUnavailable";
                return false;
            }
            try
            {
                using (MySqlCommand insert = new MySqlCommand(ClerkListSql.InsertDismissedCalendarEvent(), MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@eventKey", key);
                    // Success is reported once the statement runs, whatever row count it returns.
                    insert.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A calendar suggestion could not be dismissed.", ex);
                messageKey = "ClerkMeet_SaveFailed";
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// A NULL and an empty string both come back as an empty string, so callers cannot tell
        /// them apart.
        /// </summary>
        private static string ReadText(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        /// <summary>
        /// A string column is trimmed and parsed, so " 12 " gives 12 and "abc" gives null. Other
        /// types go through Convert.ToInt32, which rounds decimals (3.6 becomes 4) and throws on
        /// values outside the int range.
        /// </summary>
        private static int? ReadInt(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }
            object value = reader.GetValue(ordinal);
            string text = value as string;
            if (text != null)
            {
                int parsed;
                return int.TryParse(text.Trim(), out parsed) ? (int?)parsed : null;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Accepts a TIME value as a TimeSpan, a DATETIME reduced to its time of day, or text such
        /// as "19:30", which gives 19:30:00. Anything else, and text that does not parse, gives
        /// null.
        /// </summary>
        private static TimeSpan? ReadTime(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }
            object value = reader.GetValue(ordinal);
            if (value is TimeSpan time)
            {
                return time;
            }
            if (value is DateTime stamp)
            {
                return stamp.TimeOfDay;
            }
            string text = value as string;
            TimeSpan parsed;
            if (text != null && TimeSpan.TryParse(text.Trim(), out parsed))
            {
                return parsed;
            }
            return null;
        }

        /// <summary>
        /// Lets index-creating statements be run again without failing when the index already
        /// exists. Any other MySQL error, and every non-MySQL exception, still propagates to the
        /// caller.
        /// </summary>
        private void TryAddIndex(string sql)
        {
            try
            {
                Execute(sql);
            }
            catch (MySqlException ex) when (ex.Number == 1061)
            {
                // An index of that name already exists.
            }
        }
    }
}
