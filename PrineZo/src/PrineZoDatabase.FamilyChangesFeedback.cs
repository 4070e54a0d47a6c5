/*
 * Handles family change requests and feedback reports against the shared MelronorConnection. The
 * public entry points open the connection themselves and close it in a finally block. The private
 * helpers that take a MySqlTransaction expect the caller to have the connection open already, and
 * run inside the caller's transaction when one is passed. A request's status changes only while it
 * is still 'Pending'. A draft is applied by dispatching on its Kind to helpers that insert people,
 * children, details and pickup rows. The link between a pickup and a child is kept in two
 * comma-separated id lists, one on each side, and the helpers update both lists together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using LorleVel.Tithely;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Creates member_area_invites when it is missing. The unique key on TokenHash lets each
        /// hash appear in only one row, so inserting a second row with the same hash fails. If the
        /// connection cannot be opened, the method returns silently. Any error is logged rather
        /// than thrown, and the connection is closed in every case.
        /// </summary>
        void EnsureMemberInviteTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS member_area_invites (
                        InviteId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        PersonId INT NOT NULL,
                        TokenHash CHAR(64) NOT NULL,
                        ExpiresAt DATETIME NOT NULL,
                        UsedAt DATETIME NULL,
                        CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        UNIQUE KEY uq_member_invite_token (TokenHash)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection))
                {
                    TryEnsureTable(command);
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Member invite table was not created.", error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads a request's current Status on the connection that is already open, without
        /// connecting. A missing row or a NULL value comes back as an empty string. When a
        /// transaction is passed, the read runs inside it and so sees that transaction's own
        /// uncommitted update.
        /// </summary>
        string FamilyChangeStatus(int requestId, MySqlTransaction transaction)
        {
            using (var command = transaction == null
                ? new MySqlCommand("SELECT Status FROM family_change_requests WHERE RequestId = @id LIMIT 1", MelronorConnection)
                : new MySqlCommand("SELECT Status FROM family_change_requests WHERE RequestId = @id LIMIT 1", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@id", requestId);
                return MemberFieldRead.Text(command) ?? string.Empty;
            }
        }

        /// <summary>
        /// Standalone form: it opens the connection, runs the transactionless overload, and turns
        /// any exception into a logged false. The connection is always closed afterwards.
        /// </summary>
        bool SetFamilyChangeStatus(int requestId, string status)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                return SetFamilyChangeStatus(requestId, status, null);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("A family change status was not saved.", error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Only a row still marked 'Pending' is updated, so a request that is already decided is
        /// never changed. When no row changes, the current status is read back, and the result is
        /// true if it already equals the requested value. This makes repeating the call harmless.
        /// Example: request 7 is Pending, and "Closed" updates it and returns true. A second
        /// "Closed" updates nothing, reads "Closed" and still returns true. If request 7 were
        /// "Approved", the call returns false.
        /// </summary>
        bool SetFamilyChangeStatus(int requestId, string status, MySqlTransaction transaction)
        {
            using (var command = transaction == null
                ? new MySqlCommand("UPDATE family_change_requests SET Status = @status WHERE RequestId = @id AND Status = 'Pending'", MelronorConnection)
                : new MySqlCommand("UPDATE family_change_requests SET Status = @status WHERE RequestId = @id AND Status = 'Pending'", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@status", status);
                command.Parameters.AddWithValue("@id", requestId);
                if (command.ExecuteNonQuery() > 0)
                {
                    return true;
                }

                return FamilyChangeStatus(requestId, transaction) == status;
            }
        }

        /// <summary>
        /// Convenience overload for callers without a preferred name; it passes null for that name.
        /// </summary>
        public bool TryFindFamilyPersonMatches(string first, string last, int householdId, out List<FamilyPersonHit> hits)
        {
            return TryFindFamilyPersonMatches(first, null, last, householdId, out hits);
        }

        /// <summary>
        /// hits is set to an empty list first, so the out value is never null. The method reads
        /// every person's names outside any transaction and hands them to FamilyPersonMatch.Find. A
        /// true result with an empty list means no match was found. A false result means the check
        /// could not run.
        /// </summary>
        public bool TryFindFamilyPersonMatches(string first, string preferred, string last, int householdId, out List<FamilyPersonHit> hits)
        {
            hits = new List<FamilyPersonHit>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                hits = FamilyPersonMatch.Find(first, preferred, last, householdId, ReadPeopleNames(null));
                return true;
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Family names could not be read for a duplicate check.", error);
                hits = new List<FamilyPersonHit>();
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool CloseFamilyInfoQuiet(int requestId, int queueId, int userId)
        {
            // Non-positive ids are rejected before any schema call or connection.
            if (requestId <= 0 || queueId <= 0)
            {
                return false;
            }

            // These schema calls run before this method opens its own connection.
            EnsureFamilyChangeTable();
            EnsureWebsiteFormTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            MySqlTransaction transaction = null;
            try
            {
                // Status and queue row move together; a lost queue update must not strand the request as Pending.
                transaction = MelronorConnection.BeginTransaction();
                // Fails when the request is neither Pending nor already Closed. The rollback then
                // leaves the queue row untouched.
                if (!SetFamilyChangeStatus(requestId, "Closed", transaction))
                {
                    transaction.Rollback();
                    return false;
                }

                // If the queue row cannot be closed, the rollback also undoes the status change
                // made just above.
                if (!SetQueueClosed(queueId, userId, transaction))
                {
                    transaction.Rollback();
                    return false;
                }

                transaction.Commit();
                return true;
            }
            catch (Exception error)
            {
                // The rollback can throw too, and transaction is still null if BeginTransaction
                // threw. Wrapping it here means the original error is still logged and false is
                // returned.
                try
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                }
                catch (Exception rollbackError)
                {
                    SimpleFileLogger.LogError("A family close could not be rolled back.", rollbackError);
                }

                SimpleFileLogger.LogError("A family request could not be closed.", error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Closes only the request row, with no transaction and no queue update. The same
        /// Pending-only rule applies through SetFamilyChangeStatus.
        /// </summary>
        public bool CloseFamilyChange(int requestId)
        {
            if (requestId <= 0)
            {
                return false;
            }

            EnsureFamilyChangeTable();
            return SetFamilyChangeStatus(requestId, "Closed");
        }

        /// <summary>
        /// Applies one draft inside the caller's transaction. For kinds that add a person, the plan
        /// decides the path. UseExisting only links the chosen person. AddAnyway skips the
        /// duplicate check. Any other decision re-runs the name match against all people as seen
        /// inside this transaction, and refuses when any hit exists. Kinds that pass these checks
        /// continue to the dispatch by Kind below.
        /// </summary>
        bool ApplyFamilyChange(FamilyInfoDraft draft, MySqlTransaction transaction, FamilyAddPlan plan)
        {
            if (FamilyPersonMatch.AddsPerson(draft.Kind))
            {
                if (plan.Decision == FamilyAddDecision.UseExisting)
                {
                    return LinkExistingPerson(draft, plan.ExistingPersonId, transaction);
                }

                if (plan.Decision != FamilyAddDecision.AddAnyway)
                {
                    List<FamilyPersonHit> matches = FamilyPersonMatch.Find(
                        draft.First,
                        draft.Preferred,
                        draft.Last,
                        draft.FamilyId,
                        ReadPeopleNames(transaction));
                    if (matches.Count > 0)
                    {
                        return false;
                    }
                }
            }

            // Add Child, Add Adult and Pickup Photo are applied without a child row.
            if (draft.Kind == "AddChild")
            {
                return AddChildFromRequest(draft, transaction);
            }

            if (draft.Kind == "AddAdult")
            {
                return AddAdultFromRequest(draft, transaction);
            }

            if (draft.Kind == "PickupPhoto")
            {
                return ApplyPickupPhoto(draft, transaction);
            }

            // The remaining kinds need the child's row in children. The join makes sure that
            // person belongs to draft.FamilyId, so a child from another family yields 0 and the
            // method returns false.
            int childRowId = ChildRowForPerson(draft.ChildPersonId, draft.FamilyId, transaction);
            if (childRowId <= 0)
            {
                return false;
            }

            if (draft.Kind == "Notes")
            {
                return UpdateChildNotes(draft, childRowId, transaction);
            }

            if (draft.Kind == "AddPickup")
            {
                return AddPickupFromRequest(draft, childRowId, transaction);
            }

            // Any Kind not matched above ends here and returns false, because the && stops before
            // a removal is attempted.
            return draft.Kind == "RemovePickup" && RemovePickupFromRequest(draft, childRowId, transaction);
        }

        /// <summary>
        /// Inserts a person with FamilyRole 'Adult' after the name rules allow it. The family must
        /// exist as seen inside the transaction, so the person is never attached to a missing
        /// FamilyId. Email and CellPhone are stored empty. Names are cut to 80 characters, and a
        /// birth date not in yyyy-MM-dd form becomes NULL.
        /// </summary>
        bool AddAdultFromRequest(FamilyInfoDraft draft, MySqlTransaction transaction)
        {
            if (!PersonNameRules.AllowSave(draft.First, draft.Last, "Family info add adult", 0, false))
            {
                return false;
            }

            using (var existing = new MySqlCommand("SELECT FamilyId FROM families WHERE FamilyId = @id LIMIT 1", MelronorConnection, transaction))
            {
                existing.Parameters.AddWithValue("@id", draft.FamilyId);
                if (existing.ExecuteScalar() == null)
                {
                    return false;
                }
            }

            DateTime? birth = BirthOrNull(draft.BirthDate);
            using (var command = new MySqlCommand(@"
                INSERT INTO people (FamilyId, FirstName, LastName, PreferredName, FamilyRole, BirthDate, Email, CellPhone, CreatedAt)
                VALUES (@family, @first, @last, @preferred, 'Adult', @birth, '', '', CURRENT_TIMESTAMP)", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@family", draft.FamilyId);
                command.Parameters.AddWithValue("@first", TrimTo(draft.First, 80));
                command.Parameters.AddWithValue("@last", TrimTo(draft.Last, 80));
                command.Parameters.AddWithValue("@preferred", TrimTo(draft.Preferred, 80));
                command.Parameters.AddWithValue("@birth", birth.HasValue ? (object)birth.Value : DBNull.Value);
                command.ExecuteNonQuery();
                // Success is judged by the generated key rather than by the affected-row count.
                return command.LastInsertedId > 0;
            }
        }
        /// <summary>
        /// Adds a child in three writes inside the caller's transaction: a people row with role
        /// 'Child', a children row pointing to it through person_id, and a child_details upsert. If
        /// a later write throws, the caller's rollback discards the earlier ones. The children
        /// insert's row count is not checked.
        /// </summary>
        bool AddChildFromRequest(FamilyInfoDraft draft, MySqlTransaction transaction)
        {
            if (!PersonNameRules.AllowSave(draft.First, draft.Last, "Family info add child", 0, false))
            {
                return false;
            }

            using (var existing = new MySqlCommand("SELECT FamilyId FROM families WHERE FamilyId = @id LIMIT 1", MelronorConnection, transaction))
            {
                existing.Parameters.AddWithValue("@id", draft.FamilyId);
                if (existing.ExecuteScalar() == null)
                {
                    return false;
                }
            }

            DateTime? birth = BirthOrNull(draft.BirthDate);
            int personId;
            using (var person = new MySqlCommand(@"
                INSERT INTO people (FamilyId, FirstName, LastName, PreferredName, FamilyRole, BirthDate, Email, CellPhone, CreatedAt)
                VALUES (@family, @first, @last, @preferred, 'Child', @birth, '', '', CURRENT_TIMESTAMP)", MelronorConnection, transaction))
            {
                person.Parameters.AddWithValue("@family", draft.FamilyId);
                person.Parameters.AddWithValue("@first", TrimTo(draft.First, 80));
                person.Parameters.AddWithValue("@last", TrimTo(draft.Last, 80));
                person.Parameters.AddWithValue("@preferred", TrimTo(draft.Preferred, 80));
                person.Parameters.AddWithValue("@birth", birth.HasValue ? (object)birth.Value : DBNull.Value);
                person.ExecuteNonQuery();
                // LastInsertedId is a long and is narrowed to int here. A value of 0 or less stops
                // the method before any children row is written.
                personId = (int)person.LastInsertedId;
            }

            if (personId <= 0)
            {
                return false;
            }

            // Allergies and medical text are cut to 255 characters once and reused, so children
            // and child_details store the same text.
            string allergies = TrimTo(draft.Allergies, 255);
            string medical = TrimTo(draft.Medical, 255);
            using (var child = new MySqlCommand(@"
                INSERT INTO children (child_first_name, child_last_name, child_birth_date, allergies, medical, person_id, creation_date, checked_in, checked_out)
                VALUES (@first, @last, @birth, @allergies, @medical, @person, @created, 0, 0)", MelronorConnection, transaction))
            {
                child.Parameters.AddWithValue("@first", TrimTo(draft.First, 80));
                child.Parameters.AddWithValue("@last", TrimTo(draft.Last, 80));
                child.Parameters.AddWithValue("@birth", birth.HasValue ? (object)birth.Value : DBNull.Value);
                child.Parameters.AddWithValue("@allergies", allergies);
                child.Parameters.AddWithValue("@medical", medical);
                child.Parameters.AddWithValue("@person", personId);
                // creation_date comes from the local clock, while people.CreatedAt is set by the
                // server's CURRENT_TIMESTAMP.
                child.Parameters.AddWithValue("@created", DateTime.Now);
                child.ExecuteNonQuery();
            }

            // When a child_details row already collides on a unique key, only allergies and
            // medical are overwritten, and grade_or_class and room keep their values.
            using (var details = new MySqlCommand(@"
                INSERT INTO child_details (person_id, allergies, medical, grade_or_class, room)
                VALUES (@person, @allergies, @medical, '', '')
                ON DUPLICATE KEY UPDATE allergies = VALUES(allergies), medical = VALUES(medical)", MelronorConnection, transaction))
            {
                details.Parameters.AddWithValue("@person", personId);
                details.Parameters.AddWithValue("@allergies", allergies);
                details.Parameters.AddWithValue("@medical", medical);
                details.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// Writes the same trimmed notes to the children row, found by row id, and to
        /// child_details, found by person id. The method returns true whenever no exception occurs,
        /// even if the children update matched no row.
        /// </summary>
        bool UpdateChildNotes(FamilyInfoDraft draft, int childRowId, MySqlTransaction transaction)
        {
            string allergies = TrimTo(draft.Allergies, 255);
            string medical = TrimTo(draft.Medical, 255);
            using (var command = new MySqlCommand(
                "UPDATE children SET allergies = @allergies, medical = @medical WHERE id = @id",
                MelronorConnection,
                transaction))
            {
                command.Parameters.AddWithValue("@allergies", allergies);
                command.Parameters.AddWithValue("@medical", medical);
                command.Parameters.AddWithValue("@id", childRowId);
                command.ExecuteNonQuery();
            }

            using (var details = new MySqlCommand(@"
                INSERT INTO child_details (person_id, allergies, medical, grade_or_class, room)
                VALUES (@person, @allergies, @medical, '', '')
                ON DUPLICATE KEY UPDATE allergies = VALUES(allergies), medical = VALUES(medical)", MelronorConnection, transaction))
            {
                details.Parameters.AddWithValue("@person", draft.ChildPersonId);
                details.Parameters.AddWithValue("@allergies", allergies);
                details.Parameters.AddWithValue("@medical", medical);
                details.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// Creates a pickup row linked to this one child, then appends the new id to the child's
        /// authorized_pickup_ids. The photo comes from the request row, and a missing or empty
        /// photo is stored as NULL. Example: the child's list is "4,9" and the new pickup id is 12,
        /// so the list becomes "4,9,12". An empty list becomes just "12".
        /// </summary>
        bool AddPickupFromRequest(FamilyInfoDraft draft, int childRowId, MySqlTransaction transaction)
        {
            byte[] photo = ReadPickupPhoto(draft.RequestId, transaction);
            int pickupId;
            using (var add = new MySqlCommand(@"
                INSERT INTO authorized_pickup (first_name, last_name, phone, email, relationship, child_ids, creation_date, photo)
                VALUES (@first, @last, @phone, '', @relationship, @childIds, @created, @photo)", MelronorConnection, transaction))
            {
                add.Parameters.AddWithValue("@first", TrimTo(draft.First, 80));
                add.Parameters.AddWithValue("@last", TrimTo(draft.Last, 80));
                add.Parameters.AddWithValue("@phone", TrimTo(draft.Phone, 40));
                add.Parameters.AddWithValue("@relationship", TrimTo(draft.Relationship, 80));
                add.Parameters.AddWithValue("@childIds", childRowId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                add.Parameters.AddWithValue("@created", DateTime.Now);
                add.Parameters.AddWithValue("@photo", photo != null && photo.Length > 0 ? (object)photo : DBNull.Value);
                add.ExecuteNonQuery();
                pickupId = (int)add.LastInsertedId;
            }

            if (pickupId <= 0)
            {
                return false;
            }

            string ids = ChildPickupIds(childRowId, transaction);
            // A blank list takes the new id alone so no leading comma appears, and the old list is
            // trimmed before ", id" is appended.
            string next = string.IsNullOrWhiteSpace(ids)
                ? pickupId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                : ids.Trim() + "," + pickupId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return SetChildPickupIds(childRowId, next, transaction);
        }

        /// <summary>
        /// Replaces the photo on an existing pickup row. It fails when the request holds no photo
        /// or PickupId is not positive. Otherwise it returns true only when the update reports an
        /// affected row.
        /// </summary>
        bool ApplyPickupPhoto(FamilyInfoDraft draft, MySqlTransaction transaction)
        {
            byte[] photo = ReadPickupPhoto(draft.RequestId, transaction);
            if (photo == null || draft.PickupId <= 0)
            {
                return false;
            }

            using (var command = new MySqlCommand(
                "UPDATE authorized_pickup SET photo = @photo WHERE id = @id",
                MelronorConnection,
                transaction))
            {
                command.Parameters.AddWithValue("@photo", photo);
                command.Parameters.AddWithValue("@id", draft.PickupId);
                return command.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Returns the request's PickupPhoto bytes. It returns null for a non-positive id, a
        /// missing row, a non-byte value or an empty blob. Any exception also yields null without
        /// logging, so callers see the same result for a read error and for no photo.
        /// </summary>
        byte[] ReadPickupPhoto(int requestId, MySqlTransaction transaction)
        {
            if (requestId <= 0)
            {
                return null;
            }

            try
            {
                using (var command = new MySqlCommand("SELECT PickupPhoto FROM family_change_requests WHERE RequestId = @id LIMIT 1", MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@id", requestId);
                    byte[] bytes = MemberFieldRead.Value(command) as byte[];
                    return bytes != null && bytes.Length > 0 ? bytes : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Breaks the link between one pickup and one child on both sides. Each side must already
        /// list the other, or the method returns false with nothing changed. Example: pickup 12 has
        /// child_ids "3,5" and child row 5 has "4,12". Pickup 12 becomes "3" and the child becomes
        /// "4". Had the pickup listed only "5", its row would be deleted instead.
        /// </summary>
        bool RemovePickupFromRequest(FamilyInfoDraft draft, int childRowId, MySqlTransaction transaction)
        {
            string childId = childRowId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string pickupId = draft.PickupId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string childIds = ChildPickupIds(childRowId, transaction);
            if (!SplitIds(childIds).Contains(pickupId))
            {
                return false;
            }

            string pickupName;
            // pickupName holds the pickup's child_ids list, not a name.
            using (var read = new MySqlCommand("SELECT child_ids FROM authorized_pickup WHERE id = @id LIMIT 1", MelronorConnection, transaction))
            {
                read.Parameters.AddWithValue("@id", draft.PickupId);
                pickupName = MemberFieldRead.Text(read) ?? string.Empty;
            }

            if (!SplitIds(pickupName).Contains(childId))
            {
                return false;
            }

            List<string> pickupParts = SplitIds(pickupName);
            // SplitIds has already removed duplicates, so this single Remove takes the id out
            // completely.
            pickupParts.Remove(childId);
            // A pickup left with no children is deleted rather than kept with an empty list.
            if (pickupParts.Count == 0)
            {
                using (var delete = new MySqlCommand("DELETE FROM authorized_pickup WHERE id = @id", MelronorConnection, transaction))
                {
                    delete.Parameters.AddWithValue("@id", draft.PickupId);
                    delete.ExecuteNonQuery();
                }
            }
            else
            {
                using (var update = new MySqlCommand("UPDATE authorized_pickup SET child_ids = @ids WHERE id = @id", MelronorConnection, transaction))
                {
                    update.Parameters.AddWithValue("@ids", string.Join(",", pickupParts));
                    update.Parameters.AddWithValue("@id", draft.PickupId);
                    update.ExecuteNonQuery();
                }
            }

            List<string> childParts = SplitIds(childIds);
            childParts.Remove(pickupId);
            return SetChildPickupIds(childRowId, string.Join(",", childParts), transaction);
        }

        /// <summary>
        /// Returns children.id for the person only when that person's FamilyId matches the given
        /// one. Otherwise it returns 0, which callers treat as failure.
        /// </summary>
        int ChildRowForPerson(int personId, int familyId, MySqlTransaction transaction)
        {
            using (var command = new MySqlCommand(@"
                SELECT c.id
                FROM children c
                INNER JOIN people p ON p.PersonId = c.person_id
                WHERE c.person_id = @person AND p.FamilyId = @family
                LIMIT 1", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@person", personId);
                command.Parameters.AddWithValue("@family", familyId);
                object value = command.ExecuteScalar();
                return value == null || value == DBNull.Value
                    ? 0
                    : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns the child's pickup id list, or an empty string when the value is NULL or the row
        /// is missing.
        /// </summary>
        string ChildPickupIds(int childRowId, MySqlTransaction transaction)
        {
            using (var command = new MySqlCommand("SELECT authorized_pickup_ids FROM children WHERE id = @id LIMIT 1", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@id", childRowId);
                return MemberFieldRead.Text(command) ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns true whenever no exception occurs, even if no row matched. A null list is stored
        /// as an empty string.
        /// </summary>
        bool SetChildPickupIds(int childRowId, string ids, MySqlTransaction transaction)
        {
            using (var command = new MySqlCommand("UPDATE children SET authorized_pickup_ids = @ids WHERE id = @id", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@ids", ids ?? string.Empty);
                command.Parameters.AddWithValue("@id", childRowId);
                command.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// Creates no person. It records LinkedPersonId on the request, and only while the request
        /// is still Pending. It returns false when the id is not positive, the person does not
        /// exist, or the request is no longer Pending.
        /// </summary>
        bool LinkExistingPerson(FamilyInfoDraft draft, int personId, MySqlTransaction transaction)
        {
            if (personId <= 0)
            {
                return false;
            }

            using (var exists = new MySqlCommand("SELECT PersonId FROM people WHERE PersonId = @id LIMIT 1", MelronorConnection, transaction))
            {
                exists.Parameters.AddWithValue("@id", personId);
                if (exists.ExecuteScalar() == null)
                {
                    return false;
                }
            }

            using (var link = new MySqlCommand("UPDATE family_change_requests SET LinkedPersonId = @person WHERE RequestId = @id AND Status = 'Pending'", MelronorConnection, transaction))
            {
                link.Parameters.AddWithValue("@person", personId);
                link.Parameters.AddWithValue("@id", draft.RequestId);
                return link.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Columns are read by position: 0 is the person id, 1 the family id, 2 the first name, 3
        /// the last name and 4 the preferred name. PeopleNameSql must keep that order. NULL ids
        /// become 0 and NULL names become empty strings. With a null transaction, the read runs
        /// outside any transaction.
        /// </summary>
        List<FamilyPersonRow> ReadPeopleNames(MySqlTransaction transaction)
        {
            var rows = new List<FamilyPersonRow>();
            using (var command = transaction == null
                ? new MySqlCommand(PeopleNameSql, MelronorConnection)
                : new MySqlCommand(PeopleNameSql, MelronorConnection, transaction))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int person = reader.IsDBNull(0)
                        ? 0
                        : Convert.ToInt32(reader.GetValue(0), System.Globalization.CultureInfo.InvariantCulture);
                    int householdId = reader.IsDBNull(1)
                        ? 0
                        : Convert.ToInt32(reader.GetValue(1), System.Globalization.CultureInfo.InvariantCulture);
                    rows.Add(new FamilyPersonRow
                    {
                        PersonId = person,
                        FamilyId = householdId,
                        First = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                        Last = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                        Preferred = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                    });
                }

                return rows;
            }
        }

        /// <summary>
        /// Splits a comma list, trims each entry, and drops empty entries and repeats while keeping
        /// first-seen order. Example: " 4, 9,,4 " gives ["4","9"], and null gives an empty list.
        /// </summary>
        static List<string> SplitIds(string csv)
        {
            List<string> ids = new List<string>();
            foreach (string raw in (csv ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (raw.Length > 0 && !ids.Contains(raw))
                {
                    ids.Add(raw);
                }
            }

            return ids;
        }

        /// <summary>
        /// Accepts only the exact yyyy-MM-dd form with invariant culture. Single-digit months or
        /// days, other separators, empty text and null all give null.
        /// </summary>
        static DateTime? BirthOrNull(string text)
        {
            if (DateTime.TryParseExact(text, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime parsed))
            {
                return parsed;
            }

            return null;
        }

        /// <summary>
        /// Null becomes an empty string. The text is trimmed first and then cut to max characters.
        /// Example: "  Anna  " with max 80 gives "Anna", and a 100-character value keeps its first
        /// 80 characters.
        /// </summary>
        static string TrimTo(string value, int max)
        {
            string text = (value ?? string.Empty).Trim();
            return text.Length <= max ? text : text.Substring(0, max);
        }

        /// <summary>Holds feedback reports and per-user warning preferences in the church database.</summary>
        public void EnsureFeedbackSchema()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            // ListFeedbackDevelopers and InsertFeedbackReport call this method first, so each of
            // those calls also runs a separate connect, create-if-missing and disconnect cycle
            // before its own query.
            try
            {
                using (var create = new MySqlCommand("CREATE TABLE IF NOT EXISTS feedback_reports (report_id INT AUTO_INCREMENT PRIMARY KEY, created_at DATETIME NOT NULL, kind VARCHAR(16) NOT NULL, title TEXT NOT NULL, description TEXT NULL, steps_to_reproduce TEXT NULL, expected_result TEXT NULL, app_version VARCHAR(64) NULL, windows_version VARCHAR(160) NULL, language_name VARCHAR(80) NULL, church_name VARCHAR(200) NULL, submitter_name VARCHAR(200) NULL, submitter_email VARCHAR(254) NULL, screenshot_count INT NOT NULL DEFAULT 0, emailed TINYINT NOT NULL DEFAULT 0, saved_locally TINYINT NOT NULL DEFAULT 0)", MelronorConnection))
                {
                    TryEnsureTable(create);
                }

                using (var pref = new MySqlCommand("CREATE TABLE IF NOT EXISTS feedback_privacy (user_id INT NOT NULL PRIMARY KEY, hide_warning TINYINT NOT NULL DEFAULT 0)", MelronorConnection))
                {
                    TryEnsureTable(pref);
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Feedback tables were not created.", error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Lists developer accounts with their e-mail addresses.</summary>
        public List<FeedbackDeveloper> ListFeedbackDevelopers()
        {
            // The list is created up front, so a failed connection or query returns an empty list
            // rather than null. Callers cannot tell that case apart from having no developers.
            List<FeedbackDeveloper> rows = new List<FeedbackDeveloper>();
            EnsureFeedbackSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return rows;
            }

            try
            {
                // The LEFT JOIN keeps developers with no linked person, and IFNULL gives them an
                // empty person_email.
                using (var query = new MySqlCommand("SELECT u.user_id, u.username, IFNULL(p.Email, '') AS person_email FROM users u LEFT JOIN people p ON p.PersonId = u.person_id WHERE u.is_developer = 1 ORDER BY u.username", MelronorConnection))
                using (MySqlDataReader reader = query.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new FeedbackDeveloper
                        {
                            UserId = reader.GetInt32("user_id"),
                            Username = reader.IsDBNull(reader.GetOrdinal("username")) ? string.Empty : reader.GetString("username"),
                            PersonEmail = reader.IsDBNull(reader.GetOrdinal("person_email")) ? string.Empty : reader.GetString("person_email"),
                        });
                    }
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Developers for a feedback report could not be read.", error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return rows;
        }

        /// <summary>Stores a submitted report; screenshots and uploads are not stored here.</summary>
        public bool InsertFeedbackReport(FeedbackMessage message, int screenshotCount, bool emailed, bool savedLocally)
        {
            // A null message is rejected before the schema check or any connection.
            if (message == null)
            {
                return false;
            }

            EnsureFeedbackSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (var insert = new MySqlCommand("INSERT INTO feedback_reports (created_at, kind, title, description, steps_to_reproduce, expected_result, app_version, windows_version, language_name, church_name, submitter_name, submitter_email, screenshot_count, emailed, saved_locally) VALUES (@created, @kind, @title, @description, @steps, @expected, @version, @windows, @language, @church, @user, @email, @shots, @emailed, @local)", MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@created", DateTime.Now);
                    // Any kind other than Feature is stored as "bug".
                    insert.Parameters.AddWithValue("@kind", message.Kind == FeedbackKind.Feature ? "feature" : "bug");
                    insert.Parameters.AddWithValue("@title", message.Title ?? string.Empty);
                    insert.Parameters.AddWithValue("@description", message.Description ?? string.Empty);
                    insert.Parameters.AddWithValue("@steps", message.Steps ?? string.Empty);
                    insert.Parameters.AddWithValue("@expected", message.Expected ?? string.Empty);
                    // Identity may be null; each of its fields then falls back to an empty string.
                    insert.Parameters.AddWithValue("@version", message.Identity?.AppVersion ?? string.Empty);
                    insert.Parameters.AddWithValue("@windows", message.Identity?.WindowsVersion ?? string.Empty);
                    insert.Parameters.AddWithValue("@language", message.Identity?.Language ?? string.Empty);
                    insert.Parameters.AddWithValue("@church", message.Identity?.ChurchName ?? string.Empty);
                    insert.Parameters.AddWithValue("@user", message.Identity?.UserName ?? string.Empty);
                    insert.Parameters.AddWithValue("@email", message.Identity?.Email ?? string.Empty);
                    // A negative screenshot count is clamped to 0.
                    insert.Parameters.AddWithValue("@shots", Math.Max(0, screenshotCount));
                    // The booleans are stored as 1 or 0 to fit the TINYINT columns.
                    insert.Parameters.AddWithValue("@emailed", emailed ? 1 : 0);
                    insert.Parameters.AddWithValue("@local", savedLocally ? 1 : 0);
                    return insert.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("The feedback report was not stored.", error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
