/*
 * Applies the approval rules for prayer lists: it decides pending rows, queues copies from a class
 * or group list to the church list and back, and switches a row's class privacy. Each method that
 * changes rows first rejects bad ids and runs the Ensure helpers. It then opens the shared
 * connection and does its reads, its writes and, except in QueueListCopy, a permission check on
 * that one connection through the private helpers, closing it in finally. Results come back as
 * ClassGroupPrayerOutcome values, and unexpected exceptions are logged as warnings and returned as
 * Failed. Both queue methods insert copies as inactive Pending rows linked by source_request_id; a
 * copy goes live once DecideOwnedPrayer approves it.
 */
#nullable disable
using MySqlConnector;

namespace PrineZo;

public partial class PrineZoDatabase
{
    // Approves or rejects a class, group or church prayer request that is still pending.
    public ClassGroupPrayerOutcome
        DecideOwnedPrayer(int id, int personId, bool approve)
    {
        // A personId of 0 or less is accepted only when the current user is staff or admin; that
        // user's permission check then passes without a person. The same personId is stored in
        // approved_by_person_id.
        if (id <= 0 ||
            (personId <= 0 && !PrayerApprovers.CurrentIsStaffOrAdmin()))
            return ClassGroupPrayerOutcome.NotAllowed;

        EnsurePrayerApprovalColumns();
        EnsurePrayerRequestsPeopleTable();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return ClassGroupPrayerOutcome.Failed;

        try
        {
            var line = ReadOwnedRow(id);
            if (line == null)
                return ClassGroupPrayerOutcome.Missing;
            var owner = ReadOwner(id);

            // A row that has already been decided returns Missing, the same as an absent row.
            if (owner.Status != "Pending")
                return ClassGroupPrayerOutcome.Missing;
            if (!PersonMayApprove(owner.Kind, owner.OwnerId, personId))
                return ClassGroupPrayerOutcome.NotAllowed;

            // The WHERE repeats the Pending test. If another decision lands between the read and
            // this update, no row changes and the method returns Missing. approved_by_person_id is
            // recorded for rejections too.
            using (var command = new MySqlCommand(
                       @"UPDATE prayer_requests
                      SET approval_status = @status, active = @active, date_updated = @updated,
                          approved_by_person_id = @person
                      WHERE id = @id AND approval_status = 'Pending'",
                       MelronorConnection))
            {
                command.Parameters.AddWithValue("@status",
                    approve ? "Approved" : "Rejected");
                command.Parameters.AddWithValue("@active", approve);
                command.Parameters.AddWithValue("@updated", DateTime.Now);
                command.Parameters.AddWithValue("@person", personId);
                command.Parameters.AddWithValue("@id", id);
                if (command.ExecuteNonQuery() == 0)
                    return ClassGroupPrayerOutcome.Missing;
            }

            // The church prayer comes off the church list when a class or group copy
            // of it is approved.
            if (approve && owner.SourceId > 0 && owner.Kind != "Church")
                RetireChurchSource(owner.SourceId);

            return ClassGroupPrayerOutcome.Ok;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "A class or group prayer request could not be approved.", error);
            return ClassGroupPrayerOutcome.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    // Queues a copy of a class or group prayer for approval on the church list.
    public ClassGroupPrayerOutcome
        QueueChurchCopy(int sourceId, int personId)
    {
        if (sourceId <= 0 ||
            (personId <= 0 && !PrayerApprovers.CurrentIsStaffOrAdmin()))
            return ClassGroupPrayerOutcome.NotAllowed;

        EnsurePrayerRequestsPeopleTable();
        EnsurePrayerApprovalColumns();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return ClassGroupPrayerOutcome.Failed;

        try
        {
            // The pending check runs before the source is read, so a second request while a copy
            // is waiting returns AlreadyWaiting.
            if (PendingCopyExists(sourceId))
                return ClassGroupPrayerOutcome.AlreadyWaiting;

            var source = ReadFullRow(sourceId);
            var owner = ReadListOwner(sourceId);
            // Only an approved, active class or group row can be sent; anything else returns
            // Missing.
            if (source == null || owner.Status != "Approved" || !owner.Active)
                return ClassGroupPrayerOutcome.Missing;
            if (owner.Kind != "Class" && owner.Kind != "Group")
                return ClassGroupPrayerOutcome.Missing;

            if (!PersonMayApprove(owner.Kind, owner.OwnerId, personId))
                return ClassGroupPrayerOutcome.NotAllowed;

            bool slides = ClassGroupPrayerRules.SlidesOnChurchCopy(
                source.Value.IncludeInPowerPoint, source.Value.StaffOnly, source.Value.ClassPrivate);

            // The copy is inserted as a church row with no owner ids, inactive and Pending, linked
            // back through sourceId. Its private flag is copied from the source, and its slide
            // flag comes from SlidesOnChurchCopy.
            using var command = new MySqlCommand(InsertOwnedSql(), MelronorConnection);
            AddOwnedParameters(command, source.Value, "Church", 0, source.Value.ClassPrivate,
                slides, sourceId, false, "Pending");
            try
            {
                command.ExecuteNonQuery();
            }
            catch (MySqlException duplicate) when (duplicate.ErrorCode == MySqlErrorCode.DuplicateKeyEntry)
            {
                // Only a duplicate-key error is handled here, by linking to the church row that
                // already has the wording. Any other database error goes to the outer catch and
                // returns Failed.
                return LinkExistingChurchCopy(sourceId, source.Value.SummarizedPrayerRequest, duplicate);
            }
            return ClassGroupPrayerOutcome.Ok;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "A prayer request could not be sent to the church list.", error);
            return ClassGroupPrayerOutcome.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    // Queues a copy of a church prayer for approval on a class or group list.
    public ClassGroupPrayerOutcome
        QueueListCopy(int sourceId, string kind, int ownerId)
    {
        // Bad input returns Missing here rather than NotAllowed, and this method checks no person.
        if (sourceId <= 0 || ownerId <= 0 ||
            (kind != "Class" && kind != "Group"))
            return ClassGroupPrayerOutcome.Missing;

        EnsurePrayerApprovalColumns();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return ClassGroupPrayerOutcome.Failed;

        try
        {
            if (PendingCopyExists(sourceId))
                return ClassGroupPrayerOutcome.AlreadyWaiting;

            var source = ReadFullRow(sourceId);
            var owner = ReadListOwner(sourceId);
            // The source must be an approved, active church row.
            if (source == null || owner.Status != "Approved" || !owner.Active ||
                owner.Kind != "Church")
                return ClassGroupPrayerOutcome.Missing;

            using var command = new MySqlCommand(InsertOwnedSql(), MelronorConnection);
            // A list copy is never put on the slides, whatever the source's setting. A
            // duplicate-key error is not handled separately here, so it goes to the outer catch
            // and returns Failed.
            AddOwnedParameters(command, source.Value, kind, ownerId, source.Value.ClassPrivate, false,
                sourceId, false, "Pending");
            command.ExecuteNonQuery();
            return ClassGroupPrayerOutcome.Ok;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "A prayer request could not be sent to a class or group.", error);
            return ClassGroupPrayerOutcome.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    public ClassGroupPrayerOutcome
        SetOwnedPrivate(int id, int personId, bool classPrivate)
    {
        // Same rule as DecideOwnedPrayer: a personId of 0 or less is accepted only for staff or
        // admin users.
        if (id <= 0 ||
            (personId <= 0 && !PrayerApprovers.CurrentIsStaffOrAdmin()))
            return ClassGroupPrayerOutcome.NotAllowed;

        EnsurePrayerRequestsPeopleTable();
        EnsurePrayerApprovalColumns();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return ClassGroupPrayerOutcome.Failed;

        try
        {
            // A missing row reads with an empty kind and so returns Missing.
            var owner = ReadListOwner(id);
            if (owner.Kind != "Class" && owner.Kind != "Group")
                return ClassGroupPrayerOutcome.Missing;
            if (!PersonMayApprove(owner.Kind, owner.OwnerId, personId))
                return ClassGroupPrayerOutcome.NotAllowed;

            // Setting private also clears include_in_powerpoint, while clearing private leaves the
            // slide flag as it was. The update does not check approval_status, so it applies to
            // pending and approved rows alike.
            using (var command = new MySqlCommand(
                       @"UPDATE prayer_requests
                      SET class_private = @private,
                          include_in_powerpoint = CASE WHEN @private = 1 THEN 0 ELSE include_in_powerpoint END,
                          date_updated = @updated
                      WHERE id = @id", MelronorConnection))
            {
                command.Parameters.AddWithValue("@private", classPrivate);
                command.Parameters.AddWithValue("@updated", DateTime.Now);
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }

            if (classPrivate)
            {
                // Do not leave an older pending copy able to reach the church list
                // after the source becomes private.
                using var command = new MySqlCommand(
                    @"UPDATE prayer_requests
                          SET class_private = 1, include_in_powerpoint = 0, date_updated = @updated
                          WHERE source_request_id = @id AND approval_status = 'Pending'", MelronorConnection);
                command.Parameters.AddWithValue("@updated", DateTime.Now);
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }

            return ClassGroupPrayerOutcome.Ok;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "A prayer request privacy switch could not be saved.", error);
            return ClassGroupPrayerOutcome.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    // Checks the teacher or leader rule on a connection of its own.
    public bool PersonMayApproveList(string kind, int ownerId, int personId)
    {
        // Unlike the other methods, this one requires a positive personId even for staff or admin
        // users, because it returns false before PersonMayApprove is reached. PersonMayApprove
        // needs an open connection, so this method opens one around it, and any error is treated
        // as not allowed.
        if (personId <= 0 || ownerId <= 0)
            return false;
        EnsurePrayerRequestsPeopleTable();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            return false;
        try { return PersonMayApprove(kind, ownerId, personId); }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning(
                "A class or group prayer approver could not be checked.", error);
            return false;
        }
        finally { DisconnectFromMySqlDatabase(); }
    }

    // Whether the person teaches the class, asked on the connection that is already open.
    public bool PersonTeachesClass(int classId, int personId)
    {
        // Returns false without querying when there is no connection object; it never opens one
        // itself.
        if (classId <= 0 || personId <= 0 || MelronorConnection == null)
            return false;
        using var command = new MySqlCommand(
            "SELECT COUNT(*) FROM sunday_school_teachers WHERE class_id = @classId AND person_id = @personId",
            MelronorConnection);
        command.Parameters.AddWithValue("@classId", classId);
        command.Parameters.AddWithValue("@personId", personId);
        return Convert.ToInt32(command.ExecuteScalar()) > 0;
    }
}
