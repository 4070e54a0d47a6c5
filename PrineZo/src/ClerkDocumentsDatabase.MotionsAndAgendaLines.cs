/*
 * Reads and writes clerk meeting records (motions, agenda lines, attached files, prep steps and
 * calendar checks) through MySqlConnector commands on the shared MelronorConnection. Most public
 * methods follow one pattern. They first check the ids, then require FilerMayWrite (or
 * ViewerMayRead for listing files), EnsureSchema and Open, and return false, an empty result or 0
 * when any of these fails. They catch exceptions, log them through SimpleFileLogger and return a
 * failure value instead of throwing. Most updates and deletes match the meeting id as well as the
 * row id, so a row from another meeting is left alone. The private helpers pick an agenda
 * template, copy its items into a meeting and add a financial line.
 */
using System.Data;
using LorleVel.HostedDb;

namespace PrineZo;

public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase {

    public bool SaveMotion(ClerkMotionEdit edit, out int motionId) {
        motionId = 0;
        // A null text becomes empty, so text that is only whitespace fails the length check below.
        string cleaned = (edit.OriginalText ?? string.Empty).Trim();
        if (edit.MeetingId <= 0 || edit.AgendaItemId <= 0 || cleaned.Length == 0) return false;
        // The permission, schema and connection checks run only after the cheap input checks, so
        // bad input never opens a connection.
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        Security.CurrentUser? user = Security.UserContext.Current;
        if (user == null || user.UserId <= 0) return false;
        int result = edit.NoSecond ? 7 : edit.Result;
        if (result < 0 || result > 7) result = 0;
        try {
            if (edit.MotionId <= 0) {
                using MySqlConnector.MySqlCommand insert = new(@"
                        INSERT INTO clerk_meeting_motions
                            (meeting_id, agenda_item_id, parent_motion_id, original_text, final_text,
                             made_by_person_id, made_by_text, seconded_by_person_id, seconded_by_text, no_second,
                             discussion_note, vote_method, result, referred_to, votes_yes, votes_no, votes_abstain,
                             quorum_state, quorum_voting_present, quorum_needed, source, confirmed, confirmed_by, confirmed_at)
                        VALUES
                            (@meeting, @item, @parent, @original, @final,
                             @makerId, @maker, @secondId, @second, @noSecond,
                             @note, @method, @result, @referred, @yes, @no, @abstain,
                             @quorum, @present, @needed, @source, @confirmed, @reviewer, @confirmedAt);", MelronorConnection);
                // The insert and the update both get their shared parameters from the same
                // BindMotion call, so a column added to one SQL text needs matching handling
                // there.
                BindMotion(insert, edit, cleaned, result, user.UserId);
                insert.ExecuteNonQuery();
                // LastInsertedId is a long, and the cast assumes the id fits in an int.
                motionId = (int)insert.LastInsertedId;
            }
            else {
                using MySqlConnector.MySqlCommand update = new(@"
                        UPDATE clerk_meeting_motions
                        SET original_text = @original, final_text = @final,
                            made_by_person_id = @makerId, made_by_text = @maker,
                            seconded_by_person_id = @secondId, seconded_by_text = @second, no_second = @noSecond,
                            discussion_note = @note, vote_method = @method, result = @result, referred_to = @referred,
                            votes_yes = @yes, votes_no = @no, votes_abstain = @abstain,
                            quorum_state = @quorum, quorum_voting_present = @present, quorum_needed = @needed,
                            confirmed = @confirmed, confirmed_by = @reviewer, confirmed_at = @confirmedAt
                        WHERE motion_id = @motion AND meeting_id = @meeting;", MelronorConnection);
                BindMotion(update, edit, cleaned, result, user.UserId);
                // The WHERE clause also requires meeting_id, so a motion id from another meeting
                // changes nothing. The affected-row count is not checked, so motionId is still
                // reported as edit.MotionId.
                update.Parameters.AddWithValue("@motion", edit.MotionId);
                update.ExecuteNonQuery();
                motionId = edit.MotionId;
            }
            // The parent's final_text is rewritten only when the result is 1 and a parent is set,
            // and only if the parent belongs to the same meeting.
            if (edit.ParentMotionId > 0 && result == 1) {
                using MySqlConnector.MySqlCommand parent = new(@"
                        UPDATE clerk_meeting_motions
                        SET final_text = @final
                        WHERE motion_id = @parent AND meeting_id = @meeting;", MelronorConnection);
                // The new parent wording is built from this motion's cleaned original text, not
                // from the parent's current text.
                parent.Parameters.AddWithValue("@final", ClerkAgendaRules.WordingAfterAmendment(string.Empty, cleaned, true));
                parent.Parameters.AddWithValue("@parent", edit.ParentMotionId);
                parent.Parameters.AddWithValue("@meeting", edit.MeetingId);
                parent.ExecuteNonQuery();
            }
            // Runs after both insert and update, with the normalized result and the final motion
            // id.
            ApplyMinutesApproval(edit, result, motionId);
            return motionId > 0;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("A motion was not saved.", ex); return false; }
    }

    /// <summary>
    /// Deletes through ClerkAgendaSql.DeleteMotion with the motion and meeting ids. When no row is
    /// affected, it returns false and leaves minutes approval alone.
    /// </summary>
    public bool DeleteMotion(int meetingId, int motionId) {
        if (meetingId <= 0 || motionId <= 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        try {
            using MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.DeleteMotion(), MelronorConnection);
            cmd.Parameters.AddWithValue("@motion", motionId);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            if (cmd.ExecuteNonQuery() <= 0) return false;
            // A failure to clear minutes approval is only logged. The motion stays deleted and the
            // method still returns true.
            try { ClearMinutesApproval(motionId); }
            catch (Exception ex) { SimpleFileLogger.LogError("Minutes approval was not cleared.", ex); }
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("A motion was not removed.", ex); return false; }
    }

    /// <summary>
    /// itemType is written as given, with no range check. Returns true only when a row changed.
    /// </summary>
    public bool SetAgendaItemType(int meetingId, int itemId, int itemType) {
        if (meetingId <= 0 || itemId <= 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        try {
            using MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.SetAgendaItemType(), MelronorConnection);
            cmd.Parameters.AddWithValue("@type", itemType);
            cmd.Parameters.AddWithValue("@item", itemId);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            return cmd.ExecuteNonQuery() > 0;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("An agenda line was not marked.", ex); return false; }
    }

    /// <summary>
    /// Sets the meeting status to 2. It then makes sure the next meeting, found from this meeting's
    /// snapshot, has an agenda.
    /// </summary>
    public bool CloseMeeting(int meetingId) {
        if (meetingId <= 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        try {
            // The block disposes the status command before the snapshot read and the agenda
            // commands run on the same connection.
            using (MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.SetMeetingStatus(), MelronorConnection)) {
                cmd.Parameters.AddWithValue("@status", 2);
                cmd.Parameters.AddWithValue("@meeting", meetingId);
                // An unknown meeting changes no row, so it returns false before any next-meeting
                // work.
                if (cmd.ExecuteNonQuery() <= 0) return false;
            }
            // No snapshot, or a next id of 0, still returns true because the status is already
            // saved. An exception from here on returns false, but the status change stays.
            MeetingSnap? snap = ReadMeetingSnap(meetingId);
            int nextId = snap == null ? 0 : NextMeetingId(snap);
            if (nextId > 0) EnsureMeetingAgenda(nextId);
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("The meeting was not closed.", ex); return false; }
    }

    /// <summary>
    /// Only Open is checked here, with no permission or schema check. Motions whose quorum_state is
    /// 3 are collected first, then each gets the same recomputed state and the new counts.
    /// </summary>
    public void RefreshUnconfirmedVotes(int meetingId, int? votingPresent, int? needed) {
        if (meetingId <= 0 || !Open()) return;
        try {
            var ids = new List<int>();
            // The reader is closed by this block before the update loop, because the connection
            // cannot run other commands while a reader is open.
            using (MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.MotionQuorum(), MelronorConnection)) {
                cmd.Parameters.AddWithValue("@meeting", meetingId);
                using MySqlConnector.MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read()) {
                    int state = Code(reader, "quorum_state");
                    if (state != 3) continue;
                    ids.Add(reader.GetInt32("motion_id"));
                }
            }
            // Computed once because every collected motion shares state 3 and the same inputs.
            int next = ClerkAgendaRules.NextQuorum(3, true, votingPresent, needed);
            foreach (int id in ids) {
                using MySqlConnector.MySqlCommand upd = new(ClerkAgendaSql.UpdateMotionQuorum(), MelronorConnection);
                upd.Parameters.AddWithValue("@state", next);
                // A missing count is stored as SQL NULL rather than 0.
                upd.Parameters.AddWithValue("@present", votingPresent.HasValue ? votingPresent.Value : DBNull.Value);
                upd.Parameters.AddWithValue("@needed", needed.HasValue ? needed.Value : DBNull.Value);
                upd.Parameters.AddWithValue("@motion", id);
                upd.Parameters.AddWithValue("@meeting", meetingId);
                upd.ExecuteNonQuery();
            }
        }
        catch (Exception ex) { SimpleFileLogger.LogError("Unconfirmed votes were not updated after the roll.", ex); }
    }

    /// <summary>
    /// Uses the read permission rather than the write permission. After an exception, rows already
    /// read stay in the returned list.
    /// </summary>
    public List<ClerkMeetingFile> ListMeetingFiles(int meetingId) {
        var list = new List<ClerkMeetingFile>();
        if (meetingId <= 0 || !ViewerMayRead(out string _) || !EnsureSchema() || !Open()) return list;
        try {
            using MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.MeetingFiles(), MelronorConnection);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            using MySqlConnector.MySqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read()) {
                list.Add(new ClerkMeetingFile {
                    DocumentId = reader.GetInt32("document_id"),
                    TypeCode = ReadText(reader, "type_code"),
                    Title = ReadText(reader, "title"),
                    FileName = ReadText(reader, "original_file_name"),
                    GranolaNoteId = ReadText(reader, "granola_note_id"),
                });
            }
        }
        catch (Exception ex) { SimpleFileLogger.LogError("Meeting files could not be read.", ex); }
        // The list is empty rather than null when the gate fails or nothing matches.
        return list;
    }

    /// <summary>
    /// Replaces a stored file's bytes and metadata in one UPDATE. Empty data, a non-positive id, or
    /// a file name that TryFileType rejects returns false before any command is built.
    /// </summary>
    public bool ReplaceDocumentBytes(int documentId, string title, DateTime date, string fileName, byte[] data) {
        if (documentId <= 0 || data == null || data.Length == 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        if (!ClerkDocumentCatalog.TryFileType(fileName, out string mime)) return false;
        try {
            using MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.ReplaceDocumentFile(), MelronorConnection);
            // A null title is stored as an empty string.
            cmd.Parameters.AddWithValue("@title", (title ?? string.Empty).Trim());
            // Only the calendar day is kept, so 14:30 on a date is stored as midnight of that
            // date.
            cmd.Parameters.AddWithValue("@date", date.Date);
            cmd.Parameters.AddWithValue("@fileName", fileName);
            cmd.Parameters.AddWithValue("@mime", mime);
            // Size and checksum are both computed from the same byte array being stored, so they
            // stay consistent with the blob.
            cmd.Parameters.AddWithValue("@size", (long)data.Length);
            cmd.Parameters.AddWithValue("@checksum", ClerkDocumentCatalog.Checksum(data));
            // The parameter is typed as LongBlob explicitly instead of being inferred from the
            // byte array.
            cmd.Parameters.Add("@data", MySqlConnector.MySqlDbType.LongBlob).Value = data;
            cmd.Parameters.AddWithValue("@id", documentId);
            return cmd.ExecuteNonQuery() > 0;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("A filed document was not replaced.", ex); return false; }
    }

    /// <summary>
    /// Missing counts become 0 in the outputs. met is computed from the nullable snapshot values,
    /// so a missing count is not treated as a real 0, and met is true only when QuorumState returns
    /// 1.
    /// </summary>
    public bool TryMeetingAttendance(int meetingId, out int present, out int votingPresent, out int needed, out bool approved, out bool met) {
        present = 0; votingPresent = 0; needed = 0; approved = false; met = false;
        if (meetingId <= 0 || !EnsureSchema() || !Open()) return false;
        try {
            MeetingSnap? snap = ReadMeetingSnap(meetingId);
            if (snap == null) return false;
            approved = snap.RollApproved;
            present = snap.Present ?? 0;
            votingPresent = snap.VotingPresent ?? 0;
            needed = snap.QuorumNeeded ?? 0;
            met = ClerkAgendaRules.QuorumState(approved, snap.VotingPresent, snap.QuorumNeeded) == 1;
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("The attendance line could not be read.", ex); return false; }
    }

    /// <summary>
    /// Adds a line in section 7 with item type 2, source 4 and standing_source 0, then renumbers
    /// the whole meeting.
    /// </summary>
    public bool AddManualAgendaItem(int meetingId, string title) {
        string cleaned = (title ?? string.Empty).Trim();
        if (meetingId <= 0 || cleaned.Length == 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        try {
            using MySqlConnector.MySqlCommand cmd = new(@"
                    INSERT INTO clerk_meeting_agenda_items
                        (meeting_id, section_code, sort_order, title, item_type, source, standing_source)
                    VALUES
                        (@meeting, @section, @sort, @title, @type, @source, 0);", MelronorConnection);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            cmd.Parameters.AddWithValue("@section", 7);
            // The sort value is prepared before the insert, and RenumberMeeting afterwards resets
            // the final order.
            cmd.Parameters.AddWithValue("@sort", PrepareMeetingSort(meetingId, 7));
            cmd.Parameters.AddWithValue("@title", cleaned);
            cmd.Parameters.AddWithValue("@type", 2);
            cmd.Parameters.AddWithValue("@source", 4);
            cmd.ExecuteNonQuery();
            RenumberMeeting(meetingId);
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("An agenda line was not added.", ex); return false; }
    }

    /// <summary>
    /// Removes an agenda line unless StaysOnAgenda holds for its section. It first records
    /// dismissals for the carried motion and every distinct related document. Then it deletes the
    /// item's motions, its document links and finally the item itself. Returns true only when the
    /// item row is deleted.
    /// </summary>
    public bool RemoveAgendaItem(int meetingId, int itemId) {
        if (meetingId <= 0 || itemId <= 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        try {
            int carried = 0;
            // -1 is only a starting value and is always replaced by the read below before it is
            // used.
            int section = -1;
            int reportDoc = 0;
            using (MySqlConnector.MySqlCommand read = new(@"
                    SELECT section_code, carried_from_motion_id, source_ref_id
                    FROM clerk_meeting_agenda_items
                    WHERE item_id = @item AND meeting_id = @meeting;", MelronorConnection)) {
                read.Parameters.AddWithValue("@item", itemId);
                read.Parameters.AddWithValue("@meeting", meetingId);
                using MySqlConnector.MySqlDataReader reader = read.ExecuteReader();
                // An item that is missing or belongs to another meeting returns false before
                // anything is recorded or deleted.
                if (!reader.Read()) return false;
                section = Code(reader, "section_code");
                carried = ReadInt(reader, "carried_from_motion_id") ?? 0;
                reportDoc = ReadInt(reader, "source_ref_id") ?? 0;
            }
            if (ClerkAgendaRules.StaysOnAgenda(section)) return false;
            var documents = new List<int>();
            if (reportDoc > 0) documents.Add(reportDoc);
            using (MySqlConnector.MySqlCommand docs = new("SELECT document_id FROM clerk_agenda_item_documents WHERE item_id = @item AND meeting_id = @meeting;", MelronorConnection)) {
                docs.Parameters.AddWithValue("@item", itemId);
                docs.Parameters.AddWithValue("@meeting", meetingId);
                using MySqlConnector.MySqlDataReader reader = docs.ExecuteReader();
                while (reader.Read()) {
                    int docRef = ReadInt(reader, "document_id") ?? 0;
                    // Skips ids already listed, so a report document that is also linked gets only
                    // one dismissal.
                    if (docRef > 0 && !documents.Contains(docRef)) documents.Add(docRef);
                }
            }
            // Dismissals are recorded before any delete, while the ids are still known.
            if (carried > 0) RememberDismissal(meetingId, carried, 0);
            foreach (int docRef in documents) RememberDismissal(meetingId, 0, docRef);
            // Child rows are removed before the agenda row, so no motion or link is left pointing
            // at a missing item.
            using (MySqlConnector.MySqlCommand delMotion = new("DELETE FROM clerk_meeting_motions WHERE agenda_item_id = @item AND meeting_id = @meeting;", MelronorConnection)) {
                delMotion.Parameters.AddWithValue("@item", itemId);
                delMotion.Parameters.AddWithValue("@meeting", meetingId);
                delMotion.ExecuteNonQuery();
            }
            using (MySqlConnector.MySqlCommand delDoc = new("DELETE FROM clerk_agenda_item_documents WHERE item_id = @item AND meeting_id = @meeting;", MelronorConnection)) {
                delDoc.Parameters.AddWithValue("@item", itemId);
                delDoc.Parameters.AddWithValue("@meeting", meetingId);
                delDoc.ExecuteNonQuery();
            }
            using MySqlConnector.MySqlCommand del = new("DELETE FROM clerk_meeting_agenda_items WHERE item_id = @item AND meeting_id = @meeting;", MelronorConnection);
            del.Parameters.AddWithValue("@item", itemId);
            del.Parameters.AddWithValue("@meeting", meetingId);
            return del.ExecuteNonQuery() > 0;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("An agenda line was not removed.", ex); return false; }
    }

    /// <summary>
    /// Builds (id, sort) pairs from the meeting's agenda and lets SwapSort exchange the item with
    /// its neighbour above or below in clerk_meeting_agenda_items.
    /// </summary>
    public bool MoveAgendaItem(int meetingId, int itemId, bool up) {
        List<ClerkAgendaItemRow> rows = ListMeetingAgenda(meetingId);
        return SwapSort(rows.ConvertAll(row => (row.ItemId, row.Sort)), itemId, up, "clerk_meeting_agenda_items", "item_id");
    }

    /// <summary>
    /// Sets the item's single document_id column, replacing any earlier value. This is separate
    /// from the link rows in clerk_agenda_item_documents.
    /// </summary>
    public bool AttachAgendaDocument(int meetingId, int itemId, int documentId) {
        if (meetingId <= 0 || itemId <= 0 || documentId <= 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        try {
            using MySqlConnector.MySqlCommand attach = new(@"
                    UPDATE clerk_meeting_agenda_items
                    SET document_id = @document
                    WHERE item_id = @item AND meeting_id = @meeting;", MelronorConnection);
            attach.Parameters.AddWithValue("@document", documentId);
            attach.Parameters.AddWithValue("@item", itemId);
            attach.Parameters.AddWithValue("@meeting", meetingId);
            return attach.ExecuteNonQuery() > 0;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("The report was not attached to the agenda.", ex); return false; }
    }

    /// <summary>
    /// Returns the ids of steps whose done flag is 1. A NULL flag reads as 0 through Code and
    /// counts as not done.
    /// </summary>
    public HashSet<int> ReadPrepDone(int meetingId) {
        var done = new HashSet<int>();
        if (meetingId <= 0 || !EnsureSchema() || !Open()) return done;
        try {
            using MySqlConnector.MySqlCommand cmd = new(ClerkAgendaSql.MeetingPrep(), MelronorConnection);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            using MySqlConnector.MySqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read()) if (Code(reader, "done") == 1) done.Add(reader.GetInt32("step_id"));
        }
        catch (Exception ex) { SimpleFileLogger.LogError("Prep progress could not be read.", ex); }
        return done;
    }

    /// <summary>
    /// Upserts one step row per meeting and step. Step 0 is allowed. It returns true after the
    /// statement runs, whether it inserted or updated.
    /// </summary>
    public bool MarkPrepStep(int meetingId, int stepId, bool done) {
        if (meetingId <= 0 || stepId < 0) return false;
        if (!FilerMayWrite(out string _) || !EnsureSchema() || !Open()) return false;
        // With no signed-in user, the id is 0 and done_by is stored as NULL.
        int userId = Security.UserContext.Current?.UserId ?? 0;
        try {
            using MySqlConnector.MySqlCommand cmd = new(@"
                    INSERT INTO clerk_meeting_prep_steps (meeting_id, step_id, done, done_by, done_at)
                    VALUES (@meeting, @step, @done, @user, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE done = @done, done_by = @user, done_at = CURRENT_TIMESTAMP;", MelronorConnection);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            cmd.Parameters.AddWithValue("@step", stepId);
            cmd.Parameters.AddWithValue("@done", done ? 1 : 0);
            cmd.Parameters.AddWithValue("@user", userId > 0 ? userId : DBNull.Value);
            cmd.ExecuteNonQuery();
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("A prep step was not saved.", ex); return false; }
    }

    /// <summary>
    /// Needs no write permission. It skips deleted meetings but still returns true when no row
    /// matched.
    /// </summary>
    public bool SetCalendarState(int meetingId, int state) {
        if (meetingId <= 0 || !EnsureSchema() || !Open()) return false;
        try {
            using MySqlConnector.MySqlCommand cmd = new(@"
                    UPDATE clerk_meetings
                    SET calendar_state = @state, calendar_checked_at = CURRENT_TIMESTAMP
                    WHERE meeting_id = @meeting AND deleted_at IS NULL;", MelronorConnection);
            cmd.Parameters.AddWithValue("@state", state);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            cmd.ExecuteNonQuery();
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("The calendar check was not saved.", ex); return false; }
    }

    /// <summary>
    /// Unlike TryMeetingAttendance, it keeps missing counts as null, so callers can tell "unknown"
    /// from 0.
    /// </summary>
    public bool TryMeetingQuorum(int meetingId, out bool rollApproved, out int? votingPresent, out int? needed) {
        rollApproved = false;
        votingPresent = null;
        needed = null;
        if (meetingId <= 0 || !EnsureSchema() || !Open()) return false;
        try {
            MeetingSnap? snap = ReadMeetingSnap(meetingId);
            if (snap == null) return false;
            rollApproved = snap.RollApproved;
            votingPresent = snap.VotingPresent;
            needed = snap.QuorumNeeded;
            return true;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("The meeting quorum could not be read.", ex); return false; }
    }

    /// <summary>
    /// Returns 0 for a missing meeting, a NULL state or an error alike. Unlike SetCalendarState, it
    /// does not filter out deleted meetings.
    /// </summary>
    public int ReadCalendarState(int meetingId) {
        if (meetingId <= 0 || !EnsureSchema() || !Open()) return 0;
        try {
            using MySqlConnector.MySqlCommand cmd = new("SELECT calendar_state FROM clerk_meetings WHERE meeting_id = @meeting;", MelronorConnection);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            object? value = cmd.ExecuteScalar();
            if (value == null || value == DBNull.Value) return 0;
            return Convert.ToInt32(value);
        }
        catch (Exception ex) { SimpleFileLogger.LogError("The calendar check could not be read.", ex); return 0; }
    }

    /// <summary>
    /// Inserts settings for steps 0 to 5 only where the step is missing, so running it again adds
    /// nothing. sort_order equals the step id, and only step 4 gets notice_days 7, the rest NULL.
    /// </summary>
    private void SeedPrepSteps() {
        for (int step = 0; step <= 5; step++) {
            using MySqlConnector.MySqlCommand cmd = new(@"
                    INSERT INTO clerk_prep_step_settings (step_id, is_active, sort_order, notice_days)
                    SELECT @step, 1, @step, @days
                    WHERE NOT EXISTS (SELECT 1 FROM clerk_prep_step_settings WHERE step_id = @step);", MelronorConnection);
            cmd.Parameters.AddWithValue("@step", step);
            cmd.Parameters.AddWithValue("@days", step == 4 ? 7 : DBNull.Value);
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns the lowest template_id that is both seeded and active, or 0 when none is.
    /// </summary>
    private int SeededTemplateId() {
        using MySqlConnector.MySqlCommand cmd = new("SELECT template_id, is_seeded, is_active FROM clerk_agenda_templates ORDER BY template_id;", MelronorConnection);
        using MySqlConnector.MySqlDataReader reader = cmd.ExecuteReader();
        while (reader.Read()) {
            if (Code(reader, "is_seeded") == 1 && Code(reader, "is_active") == 1) return reader.GetInt32("template_id");
        }
        return 0;
    }

    /// <summary>
    /// Counts active rows in C#. A NULL flag reads as 0 and is not counted.
    /// </summary>
    private int TemplateItemCount(int templateId) {
        using MySqlConnector.MySqlCommand cmd = new("SELECT is_active FROM clerk_agenda_template_items WHERE template_id = @template;", MelronorConnection);
        cmd.Parameters.AddWithValue("@template", templateId);
        using MySqlConnector.MySqlDataReader reader = cmd.ExecuteReader();
        int count = 0;
        while (reader.Read()) if (Code(reader, "is_active") == 1) count++;
        return count;
    }

    /// <summary>
    /// Turns a NULL or missing integer into 0, so every flag and code check treats NULL like 0.
    /// </summary>
    private static int Code(MySqlConnector.MySqlDataReader reader, string column) {
        return ReadInt(reader, column) ?? 0;
    }

    private int AgendaCount(int meetingId) {
        using MySqlConnector.MySqlCommand cmd = new("SELECT COUNT(*) FROM clerk_meeting_agenda_items WHERE meeting_id = @meeting;", MelronorConnection);
        cmd.Parameters.AddWithValue("@meeting", meetingId);
        return Convert.ToInt32(cmd.ExecuteScalar());
    }

    /// <summary>
    /// A kind with no template of its own (id 0 or less) falls back to the seeded template, which
    /// may itself be 0.
    /// </summary>
    private int TemplateForKind(int kindTypeId) {
        int templateId = ReadKindTemplate(kindTypeId);
        if (templateId > 0) return templateId;
        return SeededTemplateId();
    }

    /// <summary>
    /// A template id of 0 or less adds nothing, not even the financial line. Otherwise it copies
    /// each template item with source 0, then adds one financial line in section 3 and renumbers.
    /// </summary>
    private void CopyTemplate(int meetingId, int templateId) {
        if (templateId <= 0) return;
        foreach (ClerkTemplateItemRow row in ListTemplateItems(templateId)) {
            using MySqlConnector.MySqlCommand cmd = new(@"
                    INSERT INTO clerk_meeting_agenda_items
                        (meeting_id, section_code, sort_order, title, label_key, item_type, source, standing_source)
                    VALUES
                        (@meeting, @section, @sort, @title, @key, @type, @source, @standing);", MelronorConnection);
            cmd.Parameters.AddWithValue("@meeting", meetingId);
            cmd.Parameters.AddWithValue("@section", row.Section);
            cmd.Parameters.AddWithValue("@sort", row.Sort);
            // The custom label wins as the title. Without one, the label key is used, and an empty
            // key is stored as NULL.
            cmd.Parameters.AddWithValue("@title", row.CustomLabel.Length == 0 ? row.LabelKey : row.CustomLabel);
            cmd.Parameters.AddWithValue("@key", row.LabelKey.Length == 0 ? DBNull.Value : row.LabelKey);
            cmd.Parameters.AddWithValue("@type", row.ItemType);
            cmd.Parameters.AddWithValue("@source", 0);
            cmd.Parameters.AddWithValue("@standing", row.Standing);
            cmd.ExecuteNonQuery();
        }
        // This line is added after the template items, so a template that already holds a
        // financial line ends up with a second one.
        using var finance = new MySqlConnector.MySqlCommand(@"
                INSERT INTO clerk_meeting_agenda_items
                    (meeting_id, section_code, sort_order, title, label_key, item_type, source, standing_source)
                VALUES
                    (@meeting, @section, @sort, @title, @key, @type, @source, @standing);", MelronorConnection);
        finance.Parameters.AddWithValue("@meeting", meetingId);
        // Sort is taken from PrepareMeetingSort for section 3, and RenumberMeeting then sets the
        // final order.
        finance.Parameters.AddWithValue("@sort", PrepareMeetingSort(meetingId, 3));
        finance.Parameters.AddWithValue("@section", 3);
        finance.Parameters.AddWithValue("@title", "ClerkAgenda_Financial");
        finance.Parameters.AddWithValue("@key", "ClerkAgenda_Financial");
        finance.Parameters.AddWithValue("@type", 1);
        finance.Parameters.AddWithValue("@source", 0);
        finance.Parameters.AddWithValue("@standing", 2);
        finance.ExecuteNonQuery();
        RenumberMeeting(meetingId);
    }
}
