/*
 * Reads and writes prayer_requests rows that belong to a class list, a group list or the church
 * list. A row is a class row when class_id is set, a group row when notification_id is set, and a
 * church row when both are NULL or 0. ListOwnedPrayers and DuplicateSummaries open and close their
 * own connection. The other helpers run their commands on MelronorConnection without opening or
 * closing it, so callers must already hold it open and close it afterwards. Copies between lists
 * point back to their origin through source_request_id, and approval_status carries the Pending,
 * Approved, Rejected and Moved states used by these queries.
 */
using MySqlConnector;

namespace PrineZo;

public partial class PrineZoDatabase
{
    /// <summary>
    /// Returns the lines of one list: a group list when kind is "Group", otherwise a class list.
    /// When waiting is true it returns Pending rows; otherwise it returns Approved rows that are
    /// also active. An ownerId of 0 or less returns an empty list without touching the database.
    /// Example: kind "Group", ownerId 12, waiting false selects rows with notification_id = 12, no
    /// class_id, approval_status 'Approved' and active = 1.
    /// </summary>
    private List<ClassGroupPrayerLine> ListOwnedPrayers(
        string kind, int ownerId, bool waiting)
    {
        var list = new List<ClassGroupPrayerLine>();
        if (ownerId <= 0)
            return list;

        // The approval columns are checked before this method opens its own connection.
        EnsurePrayerApprovalColumns();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return list;
        try
        {
            // Each condition requires the other owner column to be NULL or 0, so a row that
            // carries both ids matches neither list.
            string owner = kind == "Group"
                ? "notification_id = @owner AND (class_id IS NULL OR class_id = 0)"
                : "class_id = @owner AND (notification_id IS NULL OR notification_id = 0)";
            string state = waiting
                ? "approval_status = 'Pending'"
                : "approval_status = 'Approved' AND active = 1";

            // Rows sort newest first, and id DESC orders rows that share the same date_submitted.
            using var command = new MySqlCommand(
                "SELECT id, summarized_prayer_request, prayer_request, " +
                "class_private, staff_only, include_in_powerpoint, source_request_id " +
                "FROM prayer_requests WHERE " + owner + " AND " + state +
                " ORDER BY date_submitted DESC, id DESC", MelronorConnection);
            command.Parameters.AddWithValue("@owner", ownerId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                // IncludeOnHandout is set to true on every line read. SourceRequestId is 0 when
                // the row is not a copy.
                list.Add(new ClassGroupPrayerLine
                {
                    Id = reader.GetInt32("id"),
                    Summary = ReadPrayerText(reader, "summarized_prayer_request"),
                    Full = ReadPrayerText(reader, "prayer_request"),
                    ClassPrivate = ReadPrayerFlag(reader, "class_private"),
                    StaffOnly = ReadPrayerFlag(reader, "staff_only"),
                    IncludeInPresentation = ReadPrayerFlag(
                        reader, "include_in_powerpoint"),
                    SourceRequestId = reader.IsDBNull(
                        reader.GetOrdinal("source_request_id")) ? 0 :
                        reader.GetInt32("source_request_id"),
                    IncludeOnHandout = true
                });
            }
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "A class or group prayer list could not be read.", error);
            // If a read fails partway, the rows already added are dropped, so callers see the same
            // empty list as for a list with no rows.
            list.Clear();
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
        return list;
    }

    /// <summary>
    /// Collects the summaries of rows on the given class or group list plus all church rows,
    /// leaving out Rejected and Moved rows, so new wording can be compared against them. Because
    /// AND binds tighter than OR, the WHERE reads as (own list OR church row) AND status allowed,
    /// and a NULL approval_status counts as allowed. On an error the method logs it and returns
    /// whatever was read before the failure.
    /// </summary>
    private List<string> DuplicateSummaries(string kind, int ownerId)
    {
        var list = new List<string>();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return list;
        try
        {
            string own = kind == "Group"
                ? "((notification_id = @owner AND (class_id IS NULL OR class_id = 0)) OR "
                : "((class_id = @owner AND (notification_id IS NULL OR notification_id = 0)) OR ";
            using var command = new MySqlCommand(
                "SELECT summarized_prayer_request FROM prayer_requests WHERE " +
                own + "(class_id IS NULL OR class_id = 0) AND " +
                "(notification_id IS NULL OR notification_id = 0)) AND " +
                "(approval_status IS NULL OR approval_status NOT IN ('Rejected', 'Moved'))",
                MelronorConnection);
            command.Parameters.AddWithValue("@owner", ownerId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
                list.Add(ReadPrayerText(reader, "summarized_prayer_request"));
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "Prayer summaries for a duplicate check could not be read.", error);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
        return list;
    }

    /// <summary>
    /// Needs an open connection for the class and group checks. Staff or admins may act on any
    /// list. For a class, the person must teach it or pass PrayerPersonOnOpenConnection. For a
    /// group, the person must be a member whose IsLeader is nonzero. Any other kind, including
    /// "Church", is refused for everyone who is not staff or admin.
    /// </summary>
    private bool PersonMayApprove(string kind, int ownerId, int personId)
    {
        if (PrayerApprovers.CurrentIsStaffOrAdmin())
            return true;
        if (kind == "Class")
        {
            return PersonTeachesClass(ownerId, personId) ||
                   PrayerPersonOnOpenConnection("class", ownerId, personId);
        }
        if (kind == "Group")
        {
            using var command = new MySqlCommand(
                "SELECT COUNT(*) FROM notification_group_members WHERE " +
                "NotificationId = @id AND PersonId = @person AND IsLeader <> 0",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", ownerId);
            command.Parameters.AddWithValue("@person", personId);
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }
        return false;
    }

    /// <summary>
    /// Runs after inserting a church copy failed with a duplicate key. It scans church rows other
    /// than the source, highest id first, for a summary equal to the source's after trimming and
    /// ignoring case. If one is found, it links that row to the source and returns AlreadyOnChurch.
    /// If none is found, it logs a warning that the wording is saved on another list and returns
    /// SameTextElsewhere.
    /// </summary>
    private ClassGroupPrayerOutcome LinkExistingChurchCopy(
        int sourceId, string? summary, MySqlException duplicate)
    {
        string text = (summary ?? string.Empty).Trim();
        int existing = 0;
        bool existingIsApproved = false;

        using (var command = new MySqlCommand(
                   @"SELECT id, summarized_prayer_request, approval_status, active FROM prayer_requests
                  WHERE id <> @source AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0)
                  ORDER BY id DESC", MelronorConnection))
        {
            command.Parameters.AddWithValue("@source", sourceId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (string.Equals(ReadPrayerText(reader, "summarized_prayer_request").Trim(),
                                  text,
                                  StringComparison.OrdinalIgnoreCase))
                {
                    existing = reader.GetInt32("id");
                    string status = reader.IsDBNull(reader.GetOrdinal("approval_status"))
                        ? string.Empty
                        : reader.GetString("approval_status");
                    existingIsApproved =
                        status == "Approved" &&
                        ReadPrayerFlag(reader, "active");
                    // The first match, which has the highest id, is the one used.
                    break;
                }
            }
        }

        if (existing <= 0)
        {
            SimpleFileLogger.LogWarning(
                $"Prayer request {sourceId} was not sent to the church list: the same wording is already saved on another class or group list, and idx_summarized_prayer_request allows each wording only once.",
                duplicate);
            return ClassGroupPrayerOutcome.SameTextElsewhere;
        }

        // A row that is already Approved and active keeps its status and only gains the link. Any
        // other row goes back to Pending and inactive, so it must be approved again.
        using (var command = new MySqlCommand(
                   existingIsApproved
                       ? "UPDATE prayer_requests SET source_request_id = @source, date_updated = NOW() WHERE id = @id"
                       : "UPDATE prayer_requests SET source_request_id = @source, approval_status = 'Pending', active = 0, date_updated = NOW() WHERE id = @id",
                   MelronorConnection))
        {
            command.Parameters.AddWithValue("@source", sourceId);
            command.Parameters.AddWithValue("@id", existing);
            command.ExecuteNonQuery();
        }

        SimpleFileLogger.LogWarning(
            $"Prayer request {sourceId} was already on the church list as request {existing} ({(existingIsApproved ? "approved" : "now waiting for approval")}); linked it instead of adding a second copy.",
            null);
        return ClassGroupPrayerOutcome.AlreadyOnChurch;
    }

    /// <summary>
    /// True when any Pending row on any list already points at this source. Both queue methods use
    /// this to avoid creating a second waiting copy.
    /// </summary>
    private bool PendingCopyExists(int sourceId)
    {
        using var command = new MySqlCommand(
            "SELECT COUNT(*) FROM prayer_requests WHERE " +
            "source_request_id = @id AND approval_status = 'Pending'",
            MelronorConnection);
        command.Parameters.AddWithValue("@id", sourceId);
        return Convert.ToInt32(command.ExecuteScalar()) > 0;
    }

    /// <summary>
    /// Marks the church row as Moved, inactive and off the slides. The owner conditions in the
    /// WHERE mean that an id belonging to a class or group row changes nothing.
    /// </summary>
    private void RetireChurchSource(int sourceId)
    {
        using var command = new MySqlCommand(
            @"UPDATE prayer_requests
                  SET active = 0, approval_status = @moved, include_in_powerpoint = 0, date_updated = @updated
                  WHERE id = @id AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0)",
            MelronorConnection);
        command.Parameters.AddWithValue("@moved", "Moved");
        command.Parameters.AddWithValue("@updated", DateTime.Now);
        command.Parameters.AddWithValue("@id", sourceId);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Only checks that the id exists; the returned line carries nothing but that id.
    /// </summary>
    private ClassGroupPrayerLine? ReadOwnedRow(int id)
    {
        using var command = new MySqlCommand(
            "SELECT id FROM prayer_requests WHERE id = @id", MelronorConnection);
        command.Parameters.AddWithValue("@id", id);
        object? value = command.ExecuteScalar();
        if (value == null || value == DBNull.Value)
            return null;
        return new ClassGroupPrayerLine { Id = id };
    }

    /// <summary>
    /// Kind comes from the owner columns first: class_id &gt; 0 gives "Class", otherwise
    /// notification_id &gt; 0 gives "Group". Otherwise it uses the stored approver_kind, or
    /// "Church" when that is blank. Example: class_id NULL and notification_id 7 give ("Group", 7,
    /// source, status). A missing row gives an empty kind and status with zero ids, which the
    /// approval methods turn into Missing.
    /// </summary>
    private (string Kind, int OwnerId, int SourceId, string Status) ReadOwner(int id)
    {
        using var command = new MySqlCommand(
            @"SELECT class_id, notification_id, approver_kind, approval_status, source_request_id
                  FROM prayer_requests WHERE id = @id", MelronorConnection);
        command.Parameters.AddWithValue("@id", id);
        using var reader = command.ExecuteReader();
        if (!reader.Read())
            return (string.Empty, 0, 0, string.Empty);

        int classId = reader.IsDBNull(reader.GetOrdinal("class_id")) ? 0 : reader.GetInt32("class_id");
        int groupId = reader.IsDBNull(reader.GetOrdinal("notification_id")) ? 0 : reader.GetInt32("notification_id");
        string kind = ReadPrayerText(reader, "approver_kind");
        if (classId > 0)
            kind = "Class";
        else if (groupId > 0)
            kind = "Group";
        else if (string.IsNullOrWhiteSpace(kind))
            kind = "Church";

        int sourceId = reader.IsDBNull(reader.GetOrdinal("source_request_id")) ? 0 : reader.GetInt32("source_request_id");
        return (kind, classId > 0 ? classId : groupId, sourceId,
            ReadPrayerText(reader, "approval_status"));
    }

    /// <summary>
    /// ReadOwner disposes its reader when it returns, which frees the connection for this second
    /// command. A row counts as active only when the value is non-NULL and nonzero.
    /// </summary>
    private (string Kind, int OwnerId, string Status, bool Active) ReadListOwner(int id)
    {
        var owner = ReadOwner(id);
        using var command = new MySqlCommand(
            "SELECT active FROM prayer_requests WHERE id = @id", MelronorConnection);
        command.Parameters.AddWithValue("@id", id);
        object? value = MemberFieldRead.Value(command);
        bool active = value != null && value != DBNull.Value && Convert.ToInt32(value) != 0;
        return (owner.Kind, owner.OwnerId, owner.Status, active);
    }

    /// <summary>
    /// Copies the submitter and text columns for building a copy of the row. Both dates are set to
    /// now, so a copy inserted from this value takes the current time as its submitted date, not
    /// the source's.
    /// </summary>
    private PrayerRequest? ReadFullRow(int id)
    {
        using var command = new MySqlCommand(
            @"SELECT submitter_firstname, submitter_lastname, email, phone,
                         summarized_prayer_request, prayer_request, include_in_powerpoint, staff_only, class_private
                  FROM prayer_requests WHERE id = @id", MelronorConnection);
        command.Parameters.AddWithValue("@id", id);
        using var reader = command.ExecuteReader();
        if (!reader.Read())
            return null;

        return new PrayerRequest
        {
            Id = id,
            FirstName = ReadPrayerText(reader, "submitter_firstname"),
            LastName = ReadPrayerText(reader, "submitter_lastname"),
            Email = ReadPrayerText(reader, "email"),
            Phone = ReadPrayerText(reader, "phone"),
            SummarizedPrayerRequest = ReadPrayerText(reader, "summarized_prayer_request"),
            FullPrayerRequest = ReadPrayerText(reader, "prayer_request"),
            IncludeInPowerPoint = ReadPrayerFlag(reader, "include_in_powerpoint"),
            StaffOnly = ReadPrayerFlag(reader, "staff_only"),
            ClassPrivate = ReadPrayerFlag(reader, "class_private"),
            DateSubmitted = DateTime.Now,
            DateUpdated = DateTime.Now
        };
    }

    /// <summary>
    /// Each inserted row starts unanswered, with arrival_notice_sent already set to 1 and no
    /// approver.
    /// </summary>
    private static string InsertOwnedSql() =>
        @"INSERT INTO prayer_requests (
                        submitter_firstname, submitter_lastname, email, phone,
                        summarized_prayer_request, prayer_request,
                        date_submitted, date_updated,
                        include_in_powerpoint, staff_only, answered, active,
                        approval_status, arrival_notice_sent,
                        class_id, notification_id, approver_kind, class_private,
                        approved_by_person_id, source_request_id)
                     VALUES (
                        @firstName, @lastName, @email, @phone,
                        @summary, @full,
                        @submitted, @updated,
                        @slides, @staffOnly, 0, @active,
                        @status, 1,
                        @classId, @groupId, @kind, @private,
                        NULL, @source)";

    /// <summary>
    /// Maps kind and ownerId onto the two owner columns: "Class" fills class_id, "Group" fills
    /// notification_id, and any other kind, such as "Church", leaves both NULL. An ownerId of 0
    /// also leaves both NULL. Null text fields are stored as empty strings, an unset DateSubmitted
    /// becomes now, and a sourceId of 0 or less stores NULL.
    /// </summary>
    private static void AddOwnedParameters(
        MySqlCommand command, PrayerRequest prayer, string kind, int ownerId,
        bool classPrivate, bool slides, int sourceId, bool active, string status)
    {
        int classId = kind == "Class" ? ownerId : 0;
        int groupId = kind == "Group" ? ownerId : 0;
        command.Parameters.AddWithValue("@firstName", prayer.FirstName ?? string.Empty);
        command.Parameters.AddWithValue("@lastName", prayer.LastName ?? string.Empty);
        command.Parameters.AddWithValue("@email", prayer.Email ?? string.Empty);
        command.Parameters.AddWithValue("@phone", prayer.Phone ?? string.Empty);
        command.Parameters.AddWithValue("@summary", prayer.SummarizedPrayerRequest ?? string.Empty);
        command.Parameters.AddWithValue("@full", prayer.FullPrayerRequest ?? string.Empty);
        command.Parameters.AddWithValue("@submitted",
            prayer.DateSubmitted == default ? DateTime.Now : prayer.DateSubmitted);
        command.Parameters.AddWithValue("@updated", DateTime.Now);
        command.Parameters.AddWithValue("@slides", slides);
        command.Parameters.AddWithValue("@staffOnly", prayer.StaffOnly);
        command.Parameters.AddWithValue("@active", active);
        command.Parameters.AddWithValue("@status", status);
        command.Parameters.AddWithValue("@classId", classId > 0 ? classId : DBNull.Value);
        command.Parameters.AddWithValue("@groupId", groupId > 0 ? groupId : DBNull.Value);
        command.Parameters.AddWithValue("@kind", kind);
        command.Parameters.AddWithValue("@private", classPrivate);
        command.Parameters.AddWithValue("@source", sourceId > 0 ? sourceId : DBNull.Value);
    }

    // NULL columns read as empty text and as false.
    private static string ReadPrayerText(MySqlDataReader reader, string column)
    {
        int ordinal = reader.GetOrdinal(column);
        return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
    }

    private static bool ReadPrayerFlag(MySqlDataReader reader, string column)
    {
        int ordinal = reader.GetOrdinal(column);
        return !reader.IsDBNull(ordinal) && reader.GetBoolean(ordinal);
    }
}
