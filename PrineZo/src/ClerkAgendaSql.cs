/*
 * Holds the SQL text for the Clerk agenda and motion screens as static methods that each return a
 * fixed string, leaving it to callers to bind parameters such as @meeting, @kind and @day and to
 * run the statement. Most statements take a @meeting parameter. Each statement that reads or
 * changes clerk_meetings or clerk_documents skips rows whose deleted_at is set. Alongside them sit
 * a time zone resolver that tries two stored ids and then the machine zone, a motion suggestion
 * shape, and value shapes for a filed-document draft and for seeded type and duty rows.
 */
using System;

namespace PrineZo
{
    /// <summary>
    /// A proposed motion outcome: Method and AgendaIndex start at -1, outside any zero-based index,
    /// and the text fields start empty rather than null, so readers need no null checks on them.
    /// </summary>
    public sealed class ClerkMotionSuggestion
    {
        public int Result { get; init; }
        public int Method { get; init; } = -1;
        public string ReferredTo { get; init; } = string.Empty;
        public int AgendaIndex { get; init; } = -1;
        public string Wording { get; init; } = string.Empty;
        public string Maker { get; init; } = string.Empty;
        public string Seconder { get; init; } = string.Empty;
        /// <summary>
        /// The vote counts are nullable, so a missing count stays distinct from a count of zero.
        /// </summary>
        public int? VotesYes { get; init; }
        public int? VotesNo { get; init; }
        /// <summary>
        /// Always false, whatever the other fields hold, so a suggestion never reports itself as
        /// confirmed.
        /// </summary>
        public bool Confirmed => false;
    }

    /// <summary>SQL text for the Clerk agenda and motion screens.</summary>
    public static class ClerkAgendaSql
    {
        /// <summary>
        /// Each method builds a verbatim literal, so the line breaks and leading spaces are kept in
        /// the text; SQL ignores them.
        /// </summary>
        public static string Templates() => @"
                SELECT template_id, label_key, custom_label, parliamentary_authority, is_seeded, is_active
                FROM clerk_agenda_templates
                ORDER BY template_id;";

        /// <summary>
        /// Rows come back in template_item_id order, not sort_order, so anything that needs display
        /// order has to sort by sort_order itself.
        /// </summary>
        public static string TemplateItems() => @"
                SELECT template_item_id, template_id, section_code, sort_order, label_key, custom_label,
                       item_type, standing_source, always_show, is_active
                FROM clerk_agenda_template_items
                WHERE template_id = @template
                ORDER BY template_item_id;";

        public static string AgendaItems() => @"
                SELECT item_id, meeting_id, section_code, sort_order, title, label_key, item_type, source,
                       standing_source, source_ref_id, document_id, carried_from_motion_id
                FROM clerk_meeting_agenda_items
                WHERE meeting_id = @meeting
                ORDER BY item_id;";

        /// <summary>
        /// Returns every motion of the meeting as one flat list in motion_id order; amendments
        /// arrive as ordinary rows that point to their parent through parent_motion_id.
        /// </summary>
        public static string MotionsForMeeting() => @"
                SELECT motion_id, meeting_id, agenda_item_id, parent_motion_id, sort_order,
                       original_text, final_text, made_by_person_id, made_by_text,
                       seconded_by_person_id, seconded_by_text, no_second, discussion_note,
                       vote_method, result, referred_to, votes_yes, votes_no, votes_abstain,
                       quorum_state, quorum_voting_present, quorum_needed, source, confirmed
                FROM clerk_meeting_motions
                WHERE meeting_id = @meeting
                ORDER BY motion_id;";

        public static string OpenMotions() => @"
                SELECT o.motion_id, o.original_text, o.final_text, o.result, o.referred_to, o.confirmed,
                       m.meeting_id AS source_meeting, m.meeting_date
                FROM clerk_meeting_motions o
                JOIN clerk_meetings m ON m.meeting_id = o.meeting_id
                WHERE o.carried_to_meeting_id IS NULL
                  AND o.meeting_id <> @meeting
                  AND m.kind_type_id = @kind
                  AND m.deleted_at IS NULL
                  AND m.meeting_date <= @day
                ORDER BY m.meeting_date, o.motion_id;";

        /// <summary>
        /// A soft-deleted meeting yields no row, exactly like an id that does not exist.
        /// </summary>
        public static string OneMeeting() => @"
                SELECT meeting_id, kind_type_id, meeting_date, start_time, place,
                       roll_approved_at, present_count, voting_present_count, quorum_needed
                FROM clerk_meetings
                WHERE meeting_id = @meeting AND deleted_at IS NULL;";

        /// <summary>Previous meetings of the same kind, latest first.</summary>
        public static string EarlierMeetings() => @"
                SELECT meeting_id, meeting_date
                FROM clerk_meetings
                WHERE kind_type_id = @kind
                  AND deleted_at IS NULL
                  AND meeting_date <= @day
                  AND meeting_id <> @meeting
                ORDER BY meeting_date DESC, meeting_id DESC;";

        public static string PrepSettings() => @"
                SELECT step_id, is_active, sort_order, notice_days
                FROM clerk_prep_step_settings
                ORDER BY step_id;";

        /// <summary>
        /// Only steps that have a stored row for this meeting come back; a step listed by
        /// PrepSettings with no row here has no done flag at all.
        /// </summary>
        public static string MeetingPrep() => @"
                SELECT step_id, done
                FROM clerk_meeting_prep_steps
                WHERE meeting_id = @meeting;";

        public static string Dismissals() => @"
                SELECT motion_id, document_id
                FROM clerk_agenda_dismissals
                WHERE meeting_id = @meeting;";

        public static string AgendaDocuments() => @"
                SELECT item_id, document_id
                FROM clerk_agenda_item_documents
                WHERE meeting_id = @meeting;";

        public static string AgendaSettings() => @"
                SELECT default_vote_method, notice_days, motion_reader
                FROM clerk_agenda_settings
                WHERE settings_id = @id;";

        /// <summary>
        /// A MySQL-style upsert: the first save inserts row 1, and later saves overwrite the same
        /// three columns, so repeated saves never add rows.
        /// </summary>
        public static string SaveAgendaSettings() => @"
                INSERT INTO clerk_agenda_settings (settings_id, default_vote_method, notice_days, motion_reader)
                VALUES (1, @method, @days, @reader)
                ON DUPLICATE KEY UPDATE default_vote_method = @method, notice_days = @days, motion_reader = @reader;";

        /// <summary>Later meetings of the same kind, earliest first.</summary>
        public static string LaterMeetings() => @"
                SELECT meeting_id, meeting_date
                FROM clerk_meetings
                WHERE kind_type_id = @kind
                  AND deleted_at IS NULL
                  AND meeting_date >= @day
                  AND meeting_id <> @meeting
                ORDER BY meeting_date, meeting_id;";

        /// <summary>
        /// A soft-deleted meeting is left unchanged, so the affected-row count is zero in that
        /// case.
        /// </summary>
        public static string SetMeetingStatus() => @"
                UPDATE clerk_meetings
                SET status = @status
                WHERE meeting_id = @meeting AND deleted_at IS NULL;";

        /// <summary>
        /// Both ids must match, so a motion id that belongs to another meeting deletes nothing.
        /// </summary>
        public static string DeleteMotion() => @"
                DELETE FROM clerk_meeting_motions
                WHERE motion_id = @motion AND meeting_id = @meeting;";

        public static string SetAgendaItemType() => @"
                UPDATE clerk_meeting_agenda_items
                SET item_type = @type
                WHERE item_id = @item AND meeting_id = @meeting;";

        public static string MotionQuorum() => @"
                SELECT motion_id, quorum_state
                FROM clerk_meeting_motions
                WHERE meeting_id = @meeting;";

        /// <summary>
        /// The state, the voting-present count and the needed count are written in one statement,
        /// so the three columns always come from the same call.
        /// </summary>
        public static string UpdateMotionQuorum() => @"
                UPDATE clerk_meeting_motions
                SET quorum_state = @state, quorum_voting_present = @present, quorum_needed = @needed
                WHERE motion_id = @motion AND meeting_id = @meeting;";

        /// <summary>The files filed on a meeting that have not been deleted.</summary>
        public static string MeetingFiles() => @"
                SELECT document_id, type_code, title, original_file_name, granola_note_id
                FROM clerk_documents
                WHERE meeting_id = @meeting AND deleted_at IS NULL;";

        /// <summary>Replaces a filed document's file, its label and its date.</summary>
        public static string ReplaceDocumentFile() => @"
                UPDATE clerk_documents
                SET title = @title, document_date = @date, original_file_name = @fileName,
                    mime_type = @mime, file_size = @size, checksum = @checksum, file_data = @data
                WHERE document_id = @id AND deleted_at IS NULL;";

        public static string AgendaItemKind() => @"
                SELECT section_code, standing_source
                FROM clerk_meeting_agenda_items
                WHERE item_id = @item AND meeting_id = @meeting;";

        public static string MarkMinutesApproved() => @"
                UPDATE clerk_documents
                SET approved_at = @day, approved_in_meeting_id = @approver, approved_by_motion_id = @motion
                WHERE document_id = @id AND deleted_at IS NULL;";

        /// <summary>
        /// Matches on the motion rather than on a document id, so every live document that motion
        /// approved loses all three approval columns at once.
        /// </summary>
        public static string ClearMinutesApproval() => @"
                UPDATE clerk_documents
                SET approved_at = NULL, approved_in_meeting_id = NULL, approved_by_motion_id = NULL
                WHERE approved_by_motion_id = @motion AND deleted_at IS NULL;";

        /// <summary>
        /// Sets the confirmation fields, the source and the quorum snapshot in one statement, and
        /// applies only when both the motion id and the meeting id match.
        /// </summary>
        public static string ConfirmMotion() => @"
                UPDATE clerk_meeting_motions
                SET confirmed = @confirmed, confirmed_by = @reviewer, confirmed_at = @confirmedAt,
                    source = @source,
                    quorum_state = @quorum, quorum_voting_present = @present, quorum_needed = @needed
                WHERE motion_id = @motion AND meeting_id = @meeting;";
    }

    /// <summary>Resolves a time zone id to a .NET time zone for the Calendar tab's event dates and times.</summary>
    public static class ClerkCalendarZone
    {
        /// <summary>The zone to read calendar instants in: the Church Profile's first, then Google's for that same calendar, then whatever the machine runs.</summary>
        public static TimeZoneInfo Choose(string? churchTimeZoneId, string? googleCalendarTimeZoneId, TimeZoneInfo? local)
        {
            // Example: a blank church id fails at once, so a Google id such as America/Chicago is
            // tried next, either directly or through its converted Windows name.
            if (TryResolve(churchTimeZoneId, out var fromChurch)) return fromChurch;
            if (TryResolve(googleCalendarTimeZoneId, out var fromGoogle)) return fromGoogle;
            // When neither id resolves and no local zone is given, UTC is used, so the result is
            // never null.
            return local ?? TimeZoneInfo.Utc;
        }

        /// <summary>True when the id names a zone this machine can use.</summary>
        public static bool TryUse(string? id)
        {
            // Runs the same lookup chain as Choose and throws the zone away.
            return TryResolve(id, out _);
        }

        /// <summary>The IANA id of a zone, or the zone's own id when it has no IANA counterpart.</summary>
        public static string IanaId(TimeZoneInfo? zone)
        {
            // A null zone maps to UTC's own id.
            if (zone == null) return TimeZoneInfo.Utc.Id;

            // When the id is already in IANA form, as on Linux, the Windows-to-IANA conversion
            // fails and the final return hands the id back unchanged.
            if (TimeZoneInfo.TryConvertWindowsIdToIanaId(zone.Id, out var ianaId) && !string.IsNullOrWhiteSpace(ianaId))
            {
                return ianaId;
            }

            return zone.Id;
        }

        /// <summary>Tries the id as given, then translated from IANA to Windows, then from Windows to IANA.</summary>
        private static bool TryResolve(string? id, out TimeZoneInfo zone)
        {
            // The out value starts as UTC so it is always assigned; it holds a real lookup result
            // only when the method returns true.
            zone = TimeZoneInfo.Utc;
            var trimmed = (id ?? string.Empty).Trim();
            // Null, empty and whitespace-only ids all fail here, before any lookup is tried.
            if (trimmed.Length == 0) return false;

            // The direct lookup comes first because the platform may accept the id as written. The
            // two conversions only run when that fails.
            if (TryFind(trimmed, out zone)) return true;

            // When the conversion succeeds, windowsId is non-null, which is what the
            // null-forgiving operator relies on.
            if (TimeZoneInfo.TryConvertIanaIdToWindowsId(trimmed, out var windowsId) && TryFind(windowsId!, out zone))
            {
                return true;
            }

            if (TimeZoneInfo.TryConvertWindowsIdToIanaId(trimmed, out var ianaId) && TryFind(ianaId!, out zone))
            {
                return true;
            }

            return false;
        }

        private static bool TryFind(string id, out TimeZoneInfo zone)
        {
            zone = TimeZoneInfo.Utc;
            // Guards against a conversion that succeeded yet produced a blank id.
            if (string.IsNullOrWhiteSpace(id)) return false;

            // Only the not-found and invalid-zone exceptions turn into false; any other exception
            // from the lookup reaches the caller.
            try
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById(id);
                return true;
            }
            catch (TimeZoneNotFoundException)
            {
                return false;
            }
            catch (InvalidTimeZoneException)
            {
                return false;
            }
        }
    }

    /// <summary>The pieces of a filed document read back together.</summary>
    public readonly record struct ClerkFileDraft(
        string TypeCode,
        DateTime DocumentDate,
        string Meeting,
        string Title,
        bool TitleTouched,
        bool Carryover,
        bool ClearMember,
        bool ClearFile);

    /// <summary>One row of the recordkeeping vocabulary.</summary>
    public readonly struct ClerkSeedType
    {
        /// <summary>
        /// The flags tell whether a document of this type needs a meeting or a member, and whether
        /// the code itself names a kind of meeting.
        /// </summary>
        public string Code { get; init; }
        public int SortOrder { get; init; }
        public bool RequiresMeeting { get; init; }
        public bool RequiresMember { get; init; }
        public bool IsMeetingKind { get; init; }
    }

    /// <summary>One row of the filing-duty defaults.</summary>
    public readonly struct ClerkSeedDuty
    {
        public string Code { get; init; }
        public string? RelatedTypeCode { get; init; }
        public string RecurrenceCode { get; init; }
        /// <summary>
        /// DueMonth and DueDay are nullable, so a duty can have no fixed due date; nothing here
        /// checks that the two together form a real calendar date.
        /// </summary>
        public int? DueMonth { get; init; }
        public int? DueDay { get; init; }
        public int SortOrder { get; init; }
    }
}
