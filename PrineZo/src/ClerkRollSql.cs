namespace PrineZo;

/// <summary>
/// SQL text for the clerk's meeting roll, kept in one place. Static strings, parameters only.
/// </summary>
public static class ClerkRollSql
{
    /// <summary>
    /// Person ids of prospects, read on their own so the caller can tell them apart from members on
    /// the roll.
    /// </summary>
    public static string ProspectPersonIds() =>
        "SELECT person_id FROM prospects;";

    /// <summary>
    /// Person ids of people not yet confirmed, read on their own like the prospects.
    /// </summary>
    public static string UnconfirmedPersonIds() =>
        "SELECT person_id FROM unconfirmed_people;";

    /// <summary>
    /// Only people with an active church membership row; any nonzero IsActive counts as active, so
    /// a flag stored as 1 or -1 both qualify.
    /// </summary>
    public static string ActiveMembers() => """
                SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.BirthDate
                FROM people p
                INNER JOIN ChurchMembers cm ON cm.PersonId = p.PersonId
                WHERE cm.IsActive <> 0;
                """;

    /// <summary>
    /// One printed sign-in sheet for a meeting, with its side and page counts, blank write-in lines
    /// and who printed it.
    /// </summary>
    public static string InsertLayout() => """
                INSERT INTO clerk_signin_layouts
                    (meeting_id, sides, pages, writein_lines, printed_by)
                VALUES
                    (@meeting, @sides, @pages, @writeins, @user);
                """;

    /// <summary>
    /// One named row of a printed sheet; voting_snapshot keeps the voting status as printed, so
    /// later membership changes do not alter what the sheet showed.
    /// </summary>
    public static string InsertSlot() => """
                INSERT INTO clerk_signin_slots
                    (layout_id, side_index, slot_index, person_id, display_name, voting_snapshot)
                VALUES
                    (@layout, @side, @slot, @person, @name, @voting);
                """;

    /// <summary>A blank write-in row on the roll sheet — no person, name or voting snapshot.</summary>
    public static string InsertWriteInSlot() => """
                INSERT INTO clerk_signin_slots
                    (layout_id, side_index, slot_index, person_id, display_name, voting_snapshot)
                VALUES
                    (@layout, @side, @slot, NULL, NULL, NULL);
                """;

    /// <summary>Every sign-in sheet printed for a meeting, oldest first.</summary>
    public static string LayoutsForMeeting() => """
                SELECT layout_id, sides, pages
                FROM clerk_signin_layouts
                WHERE meeting_id = @meeting
                ORDER BY layout_id;
                """;

    /// <summary>Clears a layout's slots.</summary>
    public static string DeleteSlots() =>
        "DELETE FROM clerk_signin_slots WHERE layout_id = @layout;";

    /// <summary>
    /// The meeting id guard means a layout id from another meeting deletes nothing. Slots reference
    /// the layout, so DeleteSlots is meant to run before this.
    /// </summary>
    public static string DeleteLayout() =>
        "DELETE FROM clerk_signin_layouts WHERE layout_id = @layout AND meeting_id = @meeting;";

    /// <summary>Every roll scan stored for a meeting, oldest first.</summary>
    public static string ScansForMeeting() => """
                SELECT scan_id, file_data, checksum, read_status, original_file_name
                FROM clerk_roll_scans
                WHERE meeting_id = @meeting
                ORDER BY scan_id;
                """;

    /// <summary>Visible clerk documents of a meeting, earliest first.</summary>
    public static string MeetingDocuments() => """
                SELECT document_id, type_code
                FROM clerk_documents
                WHERE meeting_id = @meeting AND deleted_at IS NULL
                ORDER BY document_id;
                """;

    /// <summary>A new clerk document row for a meeting, with its file, title, date and uploader.</summary>
    public static string InsertRollDocument() => """
                INSERT INTO clerk_documents
                    (type_code, title, document_date, meeting_name, meeting_id, meeting_type_code,
                     original_file_name, mime_type, file_size, checksum, file_data, uploaded_by, uploaded_by_name)
                VALUES
                    (@code, @title, @date, @meetingName, @meetingId, @meetingType,
                     @fileName, @mime, @size, @checksum, @data, @user, @userName);
                """;

    /// <summary>Puts a new file into an existing document (its id kept) — never a deleted one.</summary>
    public static string ReplaceDocumentFile() => """
                UPDATE clerk_documents
                SET title = @title,
                    document_date = @date,
                    meeting_type_code = @meetingType,
                    original_file_name = @fileName,
                    mime_type = @mime,
                    file_size = @size,
                    checksum = @checksum,
                    file_data = @data
                WHERE document_id = @id AND deleted_at IS NULL;
                """;

    /// <summary>Hides a document instead of deleting it, recording who hid it.</summary>
    public static string HideDocument() => """
                UPDATE clerk_documents
                SET deleted_at = CURRENT_TIMESTAMP, deleted_by = @user
                WHERE document_id = @id AND deleted_at IS NULL;
                """;

    /// <summary>Removes every attachment of a document.</summary>
    public static string DeleteAttachments() =>
        "DELETE FROM clerk_document_attachments WHERE document_id = @id;";

    /// <summary>The newest sign-in sheet for a meeting.</summary>
    public static string LatestLayout() => """
                SELECT layout_id, sides, pages, writein_lines
                FROM clerk_signin_layouts
                WHERE meeting_id = @meeting
                ORDER BY layout_id DESC
                LIMIT 1;
                """;

    /// <summary>
    /// Slots in print order, side first and then position, so rebuilding the sheet gives the same
    /// order it was printed in.
    /// </summary>
    public static string SlotsForLayout() => """
                SELECT side_index, slot_index, person_id, display_name, voting_snapshot
                FROM clerk_signin_slots
                WHERE layout_id = @layout
                ORDER BY side_index, slot_index;
                """;

    /// <summary>
    /// A stored roll scan with its file bytes and checksum; read_status starts at whatever the
    /// caller passes and is moved on by UpdateScanStatus.
    /// </summary>
    public static string InsertScan() => """
                INSERT INTO clerk_roll_scans
                    (meeting_id, source, mime_type, file_size, checksum, file_data, read_status, original_file_name, uploaded_by)
                VALUES
                    (@meeting, @source, @mime, @size, @checksum, @data, @status, @fileName, @user);
                """;

    /// <summary>
    /// Guarded by the meeting as well as the scan id, so a scan id from another meeting changes
    /// nothing.
    /// </summary>
    public static string UpdateScanStatus() => """
                UPDATE clerk_roll_scans
                SET read_status = @status
                WHERE scan_id = @id AND meeting_id = @meeting;
                """;

    /// <summary>Clears a meeting's roll entries, so a re-roll stacks no duplicate entries — scans and the sheet's own rows remain.</summary>
    public static string ClearEntries() =>
        "DELETE FROM clerk_roll_entries WHERE meeting_id = @meeting;";

    /// <summary>
    /// A roll entry for a known person; needs_review and reviewed_by record whether the clerk still
    /// has to confirm how the entry was read.
    /// </summary>
    public static string InsertMemberEntry() => """
                INSERT INTO clerk_roll_entries
                    (meeting_id, person_id, written_name, is_visitor, is_voting, present, source, needs_review, reviewed_by)
                VALUES
                    (@meeting, @person, @name, @visitor, @voting, @present, @source, @review, @reviewedBy);
                """;

    /// <summary>A guest/visitor row the clerk added — no person id, never the voting list.</summary>
    public static string InsertWriteInEntry() => """
                INSERT INTO clerk_roll_entries
                    (meeting_id, person_id, written_name, is_visitor, is_voting, present, source, needs_review, reviewed_by)
                VALUES
                    (@meeting, NULL, @name, 1, 0, @present, @source, @review, @reviewedBy);
                """;

    /// <summary>
    /// Entries still needing review come first, then the rest in insertion order, so the clerk sees
    /// open questions at the top.
    /// </summary>
    public static string EntriesForMeeting() => """
                SELECT entry_id, person_id, written_name, is_visitor, is_voting, present, source, needs_review, reviewed_by
                FROM clerk_roll_entries
                WHERE meeting_id = @meeting
                ORDER BY needs_review DESC, entry_id;
                """;

    /// <summary>Updates one roll entry by hand, guarded by its meeting.</summary>
    public static string SetEntry() => """
                UPDATE clerk_roll_entries
                SET present = @present,
                    needs_review = @review,
                    written_name = @name,
                    is_voting = @voting,
                    reviewed_by = @user
                WHERE entry_id = @id AND meeting_id = @meeting;
                """;

    /// <summary>
    /// One row at most; a deleted meeting returns no row, which reads the same as a meeting that
    /// does not exist. A null roll_approved_at means the roll is not approved.
    /// </summary>
    public static string RollApproved() => """
                SELECT roll_approved_at
                FROM clerk_meetings
                WHERE meeting_id = @meeting AND deleted_at IS NULL
                LIMIT 1;
                """;

    /// <summary>Records the roll approval, the counts and the quorum result on the meeting's own row.</summary>
    public static string ApproveMeeting() => """
                UPDATE clerk_meetings
                SET roll_approved_at = @when,
                    roll_approved_by = @user,
                    present_count = @present,
                    voting_present_count = @votingPresent,
                    voting_on_rolls = @votingOnRolls,
                    quorum_needed = @needed,
                    quorum_met = @met
                WHERE meeting_id = @meeting AND deleted_at IS NULL;
                """;

    /// <summary>Clears the roll approval of a meeting so it can be approved again.</summary>
    public static string ReopenMeeting() => """
                UPDATE clerk_meetings
                SET roll_approved_at = NULL,
                    roll_approved_by = NULL
                WHERE meeting_id = @meeting AND deleted_at IS NULL;
                """;

    /// <summary>One audit row for a clerk document.</summary>
    public static string InsertAudit() => """
                INSERT INTO clerk_document_audit
                    (document_id, action, actor_user_id, title)
                VALUES
                    (@id, @action, @user, @title);
                """;
}
