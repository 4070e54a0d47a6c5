namespace PrineZo;

/// <summary>
/// SQL for the clerk meeting and document lists.
/// Every query names its exact columns.
/// </summary>
public static class ClerkListSql
{

    /// <summary>
    /// Loads meetings, newest first, for the Meeting records tab,
    /// narrowed to upcoming (<paramref name="upcoming"/> true) or
    /// past meetings; null loads every meeting.  Each row keeps its
    /// kind code and label alongside the meeting columns.
    /// Deleted meetings are left out.
    /// </summary>
    public static string Meetings(bool? upcoming)
    {
        System.Text.StringBuilder sql = new();
        sql.Append(@"
                    SELECT m.meeting_id, m.kind_type_id, t.type_code, t.custom_label, m.meeting_date, m.start_time,
                           m.place, m.quorum_mode, m.quorum_value, m.submit_until, m.status,
                           m.present_count, m.voting_present_count, m.quorum_needed, m.quorum_met,
                           m.calendar_event_key, m.meeting_title
                    FROM clerk_meetings m
                    JOIN clerk_document_types t ON t.type_id = m.kind_type_id
                    WHERE m.deleted_at IS NULL");
        // Null adds no date filter, so every meeting that isn't deleted is listed.
        if (upcoming is true)
        {
            // Today's meetings count as upcoming, so each meeting falls on exactly one side of
            // @today.
            sql.Append(" AND m.meeting_date >= @today");
        }
        else if (upcoming is false)
        {
            sql.Append(" AND m.meeting_date < @today");
        }
        // The id breaks ties between meetings on the same day, which keeps the order stable from
        // one load to the next.
        sql.Append(" ORDER BY m.meeting_date DESC, m.meeting_id DESC;");
        return sql.ToString();
    }

    /// <summary>
    /// Saves a new meeting, stamping who it was made by.
    /// </summary>
    public static string InsertMeeting() => @"
                    INSERT INTO clerk_meetings
                        (kind_type_id, meeting_date, start_time, place, quorum_mode, quorum_value,
                         submit_until, status, created_by, calendar_event_key, meeting_title)
                    VALUES
                        (@kind, @date, @start, @place, @mode, @value, @until, @status, @user, @eventKey, @title);";

    /// <summary>
    /// Rewrites an existing meeting's fields.  Deleted
    /// meetings cannot be changed.
    /// </summary>
    public static string UpdateMeeting() => @"
                    UPDATE clerk_meetings
                    SET kind_type_id = @kind,
                        meeting_date = @date,
                        start_time = @start,
                        place = @place,
                        quorum_mode = @mode,
                        quorum_value = @value,
                        submit_until = @until,
                        status = @status,
                        calendar_event_key = @eventKey,
                        meeting_title = @title
                    WHERE meeting_id = @id AND deleted_at IS NULL;";

    /// <summary>
    /// Every event key stored on a meeting.
    /// </summary>
    public static string CalendarEventKeys() => @"
                    SELECT calendar_event_key
                    FROM clerk_meetings;";

    /// <summary>
    /// Every kind with its calendar word list.
    /// </summary>
    public static string CalendarWords() => @"
                    SELECT type_id, calendar_title_words
                    FROM clerk_meeting_kind_settings;";

    /// <summary>
    /// Event keys the user said never to show again.
    /// </summary>
    public static string DismissedCalendarEvents() => @"
                    SELECT event_key
                    FROM clerk_calendar_dismissals;";

    /// <summary>
    /// Remembers a calendar event the user declined.
    /// </summary>
    public static string InsertDismissedCalendarEvent() => @"
                    INSERT INTO clerk_calendar_dismissals (event_key)
                    VALUES (@eventKey);";

    /// <summary>
    /// Builds the document query with only the narrowing that was
    /// asked for.  Newest documents first, then the highest id.
    /// Soft deleted rows are left out.
    /// </summary>
    public static string Documents(bool hasType, bool hasMember, bool hasMeeting, bool hasDates)
    {
        System.Text.StringBuilder sql = new();
        // The kind label comes from a LEFT JOIN, so a document whose type code has no match in the
        // types table is still listed, with a null label.
        sql.Append(@"
                    SELECT d.document_id, d.type_code, t.custom_label, d.title, d.document_date,
                           d.meeting_name, d.meeting_id, d.member_id, d.original_file_name,
                           d.approved_at, d.approved_in_meeting_id,
                           (SELECT COUNT(*) FROM clerk_document_attachments a
                             WHERE a.document_id = d.document_id AND a.deleted_at IS NULL) AS attachment_count,
                           CASE
                               WHEN TRIM(IFNULL(p.PreferredName, '')) <> '' THEN TRIM(p.PreferredName)
                               ELSE TRIM(CONCAT(IFNULL(p.FirstName, ''), ' ', IFNULL(p.LastName, '')))
                           END AS member_name
                    FROM clerk_documents d
                    LEFT JOIN clerk_document_types t ON t.type_code = d.type_code
                    LEFT JOIN people p ON p.PersonId = d.member_id
                    WHERE d.deleted_at IS NULL");
        // Each flag adds its own condition, and the caller must bind the matching parameter only
        // when that flag is set.
        if (hasType)
        {
            sql.Append(" AND d.type_code = @code");
        }
        if (hasMember)
        {
            sql.Append(" AND d.member_id = @member");
        }
        if (hasMeeting)
        {
            sql.Append(" AND d.meeting_id = @meeting");
        }
        if (hasDates)
        {
            // Both ends are inclusive, so a document dated exactly @start or @end is listed.
            sql.Append(" AND d.document_date >= @start AND d.document_date <= @end");
        }
        // The document id breaks ties between documents with the same date.
        sql.Append(" ORDER BY d.document_date DESC, d.document_id DESC;");
        return sql.ToString();
    }
}
