/*
 * Reads, updates and deletes rows of the authorized_pickup and children MySQL tables through the
 * shared MelronorConnection. Almost every public method follows one shape: make sure the table
 * exists, connect, run parameterized commands, log and show a dialog on an exception, disconnect,
 * and only then show a confirmation prompt. The link between a pickup person and children is kept
 * as comma separated id text in authorized_pickup.child_ids, which the two static helpers parse.
 * LinkChildOntoAuthorizedPickups appends a child to those lists, and DeleteChildRow strips the
 * child out inside one transaction before removing the child row.
 */
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using MySqlConnector;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns every pickup row sorted by last name, then first name. On a failed connection
        /// the list is empty, and on a read error the rows read so far are still returned.
        /// </summary>
        public List<AuthorizedPickup> ReturnAllAuthorizedPickups()
        {
            //we will return list
            List<AuthorizedPickup> returnList = new List<AuthorizedPickup>();

            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return returnList; }

            try
            {
                // Column order matters because every read below is by ordinal. Ordinals 8 and 9
                // (id, person_id) are not read in this loop; the reader is then handed to
                // ApplyPickupLinkColumns.
                var selectStr = "SELECT first_name, last_name, phone, email, relationship, child_ids, creation_date, photo, id, person_id FROM authorized_pickup;";
                MySqlCommand command = new MySqlCommand(selectStr, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    AuthorizedPickup nextPickup = new AuthorizedPickup();
                    // Each column is copied only when it is not NULL, so a NULL column leaves the
                    // AuthorizedPickup default in place.
                    if (!reader.IsDBNull(0)) { nextPickup.FirstName = reader.GetString(0); }
                    if (!reader.IsDBNull(1)) { nextPickup.LastName = reader.GetString(1); }
                    if (!reader.IsDBNull(2)) { nextPickup.Phone = reader.GetString(2); }
                    if (!reader.IsDBNull(3)) { nextPickup.Email = reader.GetString(3); }
                    if (!reader.IsDBNull(4)) { nextPickup.Relationship = reader.GetString(4); }
                    if (!reader.IsDBNull(5)) { nextPickup.ChildIDs = reader.GetString(5); }
                    if (!reader.IsDBNull(6)) { nextPickup.CreationDate = reader.GetDateTime(6); }
                    // The photo blob is read as a raw byte array and turned into an Image by
                    // ByteArrayToJpegImage.
                    if (!reader.IsDBNull(7)) { nextPickup.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(7)); }
                    ApplyPickupLinkColumns(reader, ref nextPickup);
                    returnList.Add(nextPickup);
                }
                // Closing the reader frees the connection before DisconnectFromMySqlDatabase runs.
                reader.Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Return all authorized pickups from database Error", ex);
                OwnedDialog.ShowMessage("Return all authorized pickups from database Error: " + ex.Message);
            }

            // Reached whether or not the query threw, because the catch block does not return.
            DisconnectFromMySqlDatabase();

            // Sorting happens in memory after the connection is closed. For example, Smith Ann,
            // Jones Bob and Smith Al come back as Jones Bob, Smith Al, Smith Ann.
            returnList = returnList.OrderBy(a => a.LastName).ThenBy(a => a.FirstName).ToList();

            return returnList;
        }

        /// <summary>
        /// Overwrites one child row, matched by its id, with the values from the Child object. If
        /// ID is zero or less, a dialog is shown and nothing is written.
        /// </summary>
        public void UpdateChild(Child child)
        {
            CreateChildrenTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            // The id check comes after connecting, so this early exit has to disconnect itself.
            if (child.ID <= 0)
            {
                OwnedDialog.ShowMessage("Update child in database Error: the child id is missing, so the row was not changed.");
                DisconnectFromMySqlDatabase();
                return;
            }

            try
            {
                // Every listed column is written, so any field left unset on child overwrites what
                // the row held. The photo column is not part of this statement and keeps its
                // value.
                var updateChildStr = "UPDATE children SET child_first_name = @childFirstName, child_last_name = @childLastName, child_birth_date = @childBirthDate, child_gender = @childGender, authorized_pickup_ids = @authorizedPickupIds, checked_in = @checkedIn, checked_out = @checkedOut, date_checked_in = @dateCheckedIn, date_checked_out = @dateCheckedOut, room_name = @roomName, room_location = @roomLocation, teacher_first_name = @teacherFirstName, teacher_last_name = @teacherLastName, allergies = @allergies, medical = @medical, matching_number = @matchingNumber, creation_date = @creationDate, person_id = @personId, sunday_school_class_id = @classId WHERE id = @childId;";
                MySqlCommand command = new MySqlCommand(updateChildStr, MelronorConnection);
                command.Parameters.AddWithValue("@childFirstName", child.ChildFirstName);
                command.Parameters.AddWithValue("@childLastName", child.ChildLastName);
                // Dates go through SqlDate before binding, while creation_date further down is
                // bound as it is.
                command.Parameters.AddWithValue("@childBirthDate", SqlDate(child.ChildBirthDate));
                command.Parameters.AddWithValue("@childGender", child.ChildGender);
                command.Parameters.AddWithValue("@authorizedPickupIds", child.AuthorizedPickupIds);
                command.Parameters.AddWithValue("@checkedIn", child.CheckedIn);
                command.Parameters.AddWithValue("@checkedOut", child.CheckedOut);
                command.Parameters.AddWithValue("@dateCheckedIn", SqlDate(child.DateCheckedIn));
                command.Parameters.AddWithValue("@dateCheckedOut", SqlDate(child.DateCheckedOut));
                command.Parameters.AddWithValue("@roomName", child.RoomName);
                command.Parameters.AddWithValue("@roomLocation", child.RoomLocation);
                command.Parameters.AddWithValue("@teacherFirstName", child.TeacherFirstName);
                command.Parameters.AddWithValue("@teacherLastName", child.TeacherLastName);
                command.Parameters.AddWithValue("@allergies", child.Allergies);
                command.Parameters.AddWithValue("@medical", child.Medical);
                command.Parameters.AddWithValue("@matchingNumber", child.MatchingNumber);
                command.Parameters.AddWithValue("@creationDate", child.CreationDate);
                // A person id of zero or less is stored as NULL instead of a number. The class id
                // on the next line follows the same rule.
                command.Parameters.AddWithValue("@personId", child.PersonId > 0 ? child.PersonId : DBNull.Value);
                command.Parameters.AddWithValue("@classId", child.SundaySchoolClassId > 0 ? child.SundaySchoolClassId : DBNull.Value);
                command.Parameters.AddWithValue("@childId", child.ID);
                // The affected row count is not read, so an id that matches no row raises no
                // message.
                command.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update child in database Error", ex);
                OwnedDialog.ShowMessage("Update child in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Replaces only the photo of the child with the given id. Ids of zero or less return
        /// before any table or connection work.
        /// </summary>
        public void UpdateChildPhoto(int childId, Image childPhoto)
        {
            if (childId <= 0) { return; }

            CreateChildrenTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                string childPhotoStr = "UPDATE children SET photo = @photo WHERE id = @childId;";
                using (var childPhotoCommand = new MySqlCommand(childPhotoStr, MelronorConnection))
                {
                    childPhotoCommand.Parameters.AddWithValue("@childId", childId);
                    // The image is encoded by ImageToByteArray before binding, and the column
                    // receives those bytes as a blob.
                    childPhotoCommand.Parameters.AddWithValue("@photo", ImageToByteArray(childPhoto, 90L));
                    childPhotoCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update child photo in database Error", ex);
                OwnedDialog.ShowMessage("Update child photo in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();

        }

        /// <summary>
        /// Writes only the authorized_pickup_ids text of one child. The pickup rows' own child_ids
        /// lists are left unchanged.
        /// </summary>
        public void UpdateChildAuthorizedPickupIds(int childId, string authorizedPickupIds)
        {
            if (childId <= 0) { return; }

            CreateChildrenTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                using (var command = new MySqlCommand(
                    "UPDATE children SET authorized_pickup_ids = @authorizedPickupIds WHERE id = @childId;",
                    MelronorConnection))
                {
                    // A null list is stored as an empty string, so this path never writes NULL
                    // into the column.
                    command.Parameters.AddWithValue("@authorizedPickupIds", authorizedPickupIds ?? string.Empty);
                    command.Parameters.AddWithValue("@childId", childId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update child pickup list Error", ex);
                OwnedDialog.ShowMessage("Update child pickup list Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        // Returns true when childIds already contains childId.
        private static bool AuthorizedPickupListsChild(string? childIds, int childId)
        {
            // Tokens are trimmed and parsed one by one, and blanks and non numbers are skipped.
            // Example: childIds "3, 7,x" with childId 7 splits into "3", " 7" and "x"; the second
            // trims to 7 and matches, giving true. A childId of zero or less, or empty text, gives
            // false at once.
            if (childId <= 0 || string.IsNullOrWhiteSpace(childIds)) { return false; }

            string[] ids = childIds.Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                int idValue;
                if (int.TryParse(ids[i].Trim(), out idValue) && idValue == childId) { return true; }
            }

            return false;
        }

        // Adds childId to a comma separated pickup row, keeping positive ids only once.
        private static string AppendAuthorizedPickupChildId(string? childIds, int childId)
        {
            // Rebuilds the list in its original order, dropping invalid, non positive and repeated
            // ids, then adds childId at the end. Example: "5,abc,5, 2" with childId 9 becomes 5,
            // 2, 9 and is returned as "5,2,9"; with childId 2 it stays "5,2".
            List<int> idList = new List<int>();

            //collect any valid ids already on the pickup row
            if (!string.IsNullOrWhiteSpace(childIds))
            {
                string[] ids = childIds.Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    int idValue;
                    if (int.TryParse(ids[i].Trim(), out idValue) && idValue > 0 && !idList.Contains(idValue)) { idList.Add(idValue); }
                }
            }

            //add the child once
            if (!idList.Contains(childId)) { idList.Add(childId); }

            // Joined with bare commas and no spaces, which both helpers parse back after trimming.
            // childId itself is not checked for being positive here;
            // LinkChildOntoAuthorizedPickups rejects a childId of zero or less before calling.
            return String.Join(",", idList);
        }

        // Links a child onto the given authorized pickup people.
        public void LinkChildOntoAuthorizedPickups(IReadOnlyList<int> pickupIds, int childId)
        {
            // A null or empty id list, or a child id of zero or less, ends the call before any
            // database work, so no prompts appear.
            if (pickupIds == null || pickupIds.Count == 0 || childId <= 0) { return; }

            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            // Declared outside the try so the names survive to the prompt loop that runs after
            // disconnecting.
            List<string> updatedNames = new List<string>();
            try
            {
                List<string> parameterNames = new List<string>();
                // Holds the pickups that still need this child, together with their already merged
                // child_ids text. This lets the updates run after the reader is closed, since a
                // MySqlConnector connection cannot run a second command while a reader is open.
                List<(int PickupId, string FullName, string ChildIds)> pickupsToUpdate = new List<(int PickupId, string FullName, string ChildIds)>();

                // The command starts with empty text because the parameters are added first and
                // the IN list is built from their names.
                using (var selectCommand = new MySqlCommand(string.Empty, MelronorConnection))
                {
                    // Build one named parameter per selected pickup id.
                    for (int i = 0; i < pickupIds.Count; i++)
                    {
                        // Names are numbered by position. For example, ids 4 and 8 give @pickupId0
                        // and @pickupId1 and the text id IN (@pickupId0, @pickupId1), so the
                        // values stay bound as parameters rather than being pasted into the SQL.
                        string parameterName = "@pickupId" + i;
                        parameterNames.Add(parameterName);
                        selectCommand.Parameters.AddWithValue(parameterName, pickupIds[i]);
                    }

                    selectCommand.CommandText = "SELECT id, first_name, last_name, child_ids FROM authorized_pickup WHERE id IN (" + String.Join(", ", parameterNames) + ");";

                    // A repeated id in pickupIds still yields its row only once, because IN
                    // matches each stored row a single time.
                    using (var reader = selectCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a NULL or non positive id are skipped.
                            int pickupId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                            if (pickupId <= 0) { continue; }

                            string childIds = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);

                            // Skip pickups already authorized for this child.
                            if (AuthorizedPickupListsChild(childIds, childId)) { continue; }

                            string firstName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            string lastName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                            // Trim removes the space left when one name part is missing, so a
                            // pickup with only a last name shows as that name alone.
                            string fullName = (firstName + " " + lastName).Trim();
                            // The new text is computed now from the value just read, then written
                            // in the loop below.
                            pickupsToUpdate.Add((pickupId, fullName, AppendAuthorizedPickupChildId(childIds, childId)));
                        }
                    }
                }

                // Each update runs on its own, outside any transaction, so rows written before a
                // failure keep their change.
                foreach (var pickupToUpdate in pickupsToUpdate)
                {
                    using (var command = new MySqlCommand("UPDATE authorized_pickup SET child_ids = @childIds WHERE id = @pickupId;", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@childIds", pickupToUpdate.ChildIds);
                        command.Parameters.AddWithValue("@pickupId", pickupToUpdate.PickupId);
                        // A name is recorded only when the update reports an affected row. An
                        // empty name falls back to a generic label.
                        if (command.ExecuteNonQuery() > 0) { updatedNames.Add(String.IsNullOrWhiteSpace(pickupToUpdate.FullName) ? "Authorized pickup" : pickupToUpdate.FullName); }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update authorized pickup in database Error", ex);
                OwnedDialog.ShowMessage("Update authorized pickup in database Error: " + ex.Message);
                // Clearing the names means no confirmation prompt is shown after an error, even
                // for rows already written.
                updatedNames.Clear();
            }

            DisconnectFromMySqlDatabase();

            // One prompt per updated pickup is shown, and only after the connection has been
            // closed.
            foreach (string updatedName in updatedNames)
            {
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Updated", updatedName + " updated in database.", "Continue", false, "", "", false, "", false);
            }
        }

        /// <summary>
        /// Sets the photo on every child row whose first and last names both match. Names are not a
        /// key, so two children with the same names both receive the image.
        /// </summary>
        public void UpdateChildPhoto(string childFirstName, string childLastName, Image childPhoto)
        {
            bool updateSucceeded = false;

            CreateChildrenTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                var childPhotoStr = "UPDATE children SET photo = @photo WHERE child_first_name = @childFirstName AND child_last_name = @childLastName;";
                MySqlCommand childPhotoCommand = new MySqlCommand(childPhotoStr, MelronorConnection);
                childPhotoCommand.Parameters.AddWithValue("@childFirstName", childFirstName);
                childPhotoCommand.Parameters.AddWithValue("@childLastName", childLastName);
                childPhotoCommand.Parameters.AddWithValue("@photo", ImageToByteArray(childPhoto, 90L));
                childPhotoCommand.ExecuteNonQuery();
                // Set as soon as the statement runs without throwing, even when no row matched, so
                // the prompt can report an update that changed nothing.
                updateSucceeded = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update child photo in database Error", ex);
                OwnedDialog.ShowMessage("Update child photo in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();

            if (updateSucceeded)
            {
                PrineZoMain.Instance.PromptForResponse("Update Child Photo", childFirstName + " " + childLastName + " photo updated in database.", "Continue", false, "", "", false, "", false);
            }
        }

        /// <summary>
        /// Saves one pickup row, choosing how to find it by ID. Above zero, the row is matched by
        /// id and its names are rewritten too. Otherwise it is matched by first and last name,
        /// every matching row is updated, and the names stay as they are.
        /// </summary>
        public void UpdateAuthorizedPickup(AuthorizedPickup authorizedPickup)
        {
            bool updateSucceeded = false;

            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                // A null or empty byte result means there is no new photo. The photo column is
                // then left out of the SET list, so the stored photo is kept rather than cleared.
                byte[] pickupPhotoBytes = ImageToByteArray(authorizedPickup.Photo, 90L);
                bool hasPickupPhoto = pickupPhotoBytes != null && pickupPhotoBytes.Length > 0;
                string photoCommandPart = hasPickupPhoto ? ", photo = @photo" : string.Empty;
                // Example: ID 14 with a photo yields the id form ending in ", photo = @photo WHERE
                // id = @pickupId". ID 0 without a photo yields the name form with no photo
                // assignment.
                string authorizedStr = authorizedPickup.ID > 0
                    ? "UPDATE authorized_pickup SET first_name = @firstName, last_name = @lastName, phone = @phone, email = @email, relationship = @relationship, child_ids = @childIds, creation_date = @creationDate, person_id = @personId" + photoCommandPart + " WHERE id = @pickupId;"
                    : "UPDATE authorized_pickup SET phone = @phone, email = @email, relationship = @relationship, child_ids = @childIds, creation_date = @creationDate, person_id = @personId" + photoCommandPart + " WHERE first_name = @firstName AND last_name = @lastName;";
                MySqlCommand command = new MySqlCommand(authorizedStr, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", authorizedPickup.FirstName);
                command.Parameters.AddWithValue("@lastName", authorizedPickup.LastName);
                command.Parameters.AddWithValue("@phone", authorizedPickup.Phone);
                command.Parameters.AddWithValue("@email", authorizedPickup.Email);
                command.Parameters.AddWithValue("@relationship", authorizedPickup.Relationship);
                command.Parameters.AddWithValue("@childIds", authorizedPickup.ChildIDs);
                command.Parameters.AddWithValue("@creationDate", authorizedPickup.CreationDate);
                // Person ids of zero or less are stored as NULL.
                command.Parameters.AddWithValue("@personId", authorizedPickup.PersonId > 0 ? authorizedPickup.PersonId : DBNull.Value);
                // The @photo parameter is bound only when the SQL text contains it.
                if (hasPickupPhoto)
                    command.Parameters.AddWithValue("@photo", pickupPhotoBytes);
                command.Parameters.AddWithValue("@pickupId", authorizedPickup.ID);
                command.ExecuteNonQuery();
                updateSucceeded = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update authorized pickup in database Error", ex);
                OwnedDialog.ShowMessage("Update authorized pickup in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            if (updateSucceeded)
            {
                string updatedPickupName = authorizedPickup.FirstName + " " + authorizedPickup.LastName;
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Updated", updatedPickupName + " updated in database.", "Continue", false, "", "", false, "", false);
            }
        }

        /// <summary>
        /// Replaces the photo on every pickup row with the given names, but only when the image
        /// encodes to some bytes. With no bytes, nothing is written and no prompt appears.
        /// </summary>
        public void UpdateAuthorizedPickupPhoto(string firstName, string lastName, Image authorizedPickupPhoto)
        {
            bool updateSucceeded = false;

            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                byte[] pickupPhotoBytes = ImageToByteArray(authorizedPickupPhoto, 90L);
                if (pickupPhotoBytes != null && pickupPhotoBytes.Length > 0)
                {
                    var photoUpdateStr = "UPDATE authorized_pickup SET photo = @photo WHERE first_name = @firstName AND last_name = @lastName;";
                    MySqlCommand command = new MySqlCommand(photoUpdateStr, MelronorConnection);
                    command.Parameters.AddWithValue("@firstName", firstName);
                    command.Parameters.AddWithValue("@lastName", lastName);
                    command.Parameters.AddWithValue("@photo", pickupPhotoBytes);
                    command.ExecuteNonQuery();
                    updateSucceeded = true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update authorized pickup photo in database Error", ex);
                OwnedDialog.ShowMessage("Update authorized pickup photo in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();

            if (updateSucceeded)
            {
                PrineZoMain.Instance.PromptForResponse("Update Authorized Person Photo", firstName + " " + lastName + " photo updated in database.", "Continue", false, "", "", false, "", false);
            }

        }

        //delete a child
        public void DeleteChild(string childFirstName, string childLastName)
        {
            // Deletes every child row whose two names both match, in one statement. Unlike
            // DeleteChildRow, it does not edit authorized_pickup.child_ids.
            bool deleteSucceeded = false;

            CreateChildrenTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                var removeChildStr = "DELETE FROM children WHERE child_first_name = @childFirstName AND child_last_name = @childLastName;";
                MySqlCommand command = new MySqlCommand(removeChildStr, MelronorConnection);
                command.Parameters.AddWithValue("@childFirstName", childFirstName);
                command.Parameters.AddWithValue("@childLastName", childLastName);
                command.ExecuteNonQuery();
                // Success means only that the statement ran, so a name pair that matches no row
                // still gets the removed prompt.
                deleteSucceeded = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Remove child from database Error", ex);
                OwnedDialog.ShowMessage("Remove child from database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            if (deleteSucceeded)
            {
                string removedChildName = childFirstName + " " + childLastName;
                PrineZoMain.Instance.PromptForResponse("Child Removed", removedChildName + " removed from database.", "Continue", false, "", "", false, "", false);
            }
        }

        // Deletes a child row by its database id.
        public bool DeleteChildById(int childId)
        {
            // Passes on DeleteChildRow's result: true only when a row was deleted and the
            // transaction committed.
            return DeleteChildRow(childId);
        }

        /// <summary>
        /// Answers whether a person id is still referenced by another child or by any pickup. Every
        /// uncertain case, including a missing id, no connection or a query error, returns true, so
        /// callers see the person as in use.
        /// </summary>
        public bool PersonStillUsedByCheckIn(int personId, int exceptChildId)
        {
            //without a person id there is nothing to count
            if (personId <= 0) { return true; }

            CreateChildrenTable();
            CreateAuthorizedPickupTable();

            //assume the person is in use when the database cannot be checked
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("Child links: the database could not be reached.", null);
                return true;
            }

            try
            {
                //every other child still pointing at this person
                using (var childCommand = new MySqlCommand("SELECT COUNT(*) FROM children WHERE person_id = @personId AND id <> @childId;", MelronorConnection))
                {
                    childCommand.Parameters.AddWithValue("@personId", personId);
                    childCommand.Parameters.AddWithValue("@childId", exceptChildId);
                    // Returns after the first query when another child already links the person,
                    // so the pickup count only runs when none does. Example: person 12 linked only
                    // by child 5, called with exceptChildId 5, counts zero here and moves on.
                    if (Convert.ToInt64(childCommand.ExecuteScalar()) > 0) { return true; }

                    //every authorized pickup still pointing at this person
                    using (var guardCommand = new MySqlCommand("SELECT COUNT(*) FROM authorized_pickup WHERE person_id = @personId;", MelronorConnection))
                    {
                        guardCommand.Parameters.AddWithValue("@personId", personId);
                        // COUNT(*) comes back as an object, so Convert.ToInt64 turns it into a
                        // number before the comparison; a zero count gives false.
                        return Convert.ToInt64(guardCommand.ExecuteScalar()) > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Child links could not be counted for person " + personId + ".", ex);
                return true;
            }
            finally
            {
                // The finally block disconnects on every path that got a connection, including
                // both returns inside the using blocks.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes one child by id and removes that id from every pickup's child_ids list, all
        /// inside one transaction. It logs warnings rather than showing dialogs, and reports the
        /// outcome as a bool.
        /// </summary>
        private bool DeleteChildRow(int childId)
        {
            if (childId <= 0) { return false; }

            CreateChildrenTable();
            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("Delete child: the database could not be reached.", null);
                return false;
            }

            bool deleteSucceeded = false;
            MySqlTransaction? transaction = null;
            try
            {
                //one transaction so the pickup cleanup and the delete succeed together
                transaction = MelronorConnection.BeginTransaction();

                //every pickup that still lists this child
                List<(int pickupId, string childIds)> linkedPickups = new List<(int pickupId, string childIds)>();
                // Selects every non empty list, and AuthorizedPickupListsChild decides in code
                // which ones name the child. Each command is given the transaction, which
                // MySqlConnector requires for commands on a connection with an open transaction.
                using (var selectCommand = new MySqlCommand("SELECT id, child_ids FROM authorized_pickup WHERE child_ids IS NOT NULL AND child_ids <> '';", MelronorConnection, transaction))
                {
                    using (var reader = selectCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int pickupId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                            string childIds = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            if (pickupId > 0 && AuthorizedPickupListsChild(childIds, childId)) { linkedPickups.Add((pickupId, childIds)); }
                        }
                    }
                }

                //strip the deleted child id back out of each pickup
                foreach (var linkedPickup in linkedPickups)
                {
                    // Parses with the same rules as the helpers: trimmed, non numeric and non
                    // positive tokens are dropped, and the deleted id is removed. Example: "4,
                    // 9,x,9" with childId 9 keeps only 4 and is written back as "4".
                    List<string> keptIds = new List<string>();
                    foreach (string idText in linkedPickup.childIds.Split(','))
                    {
                        int idValue;
                        if (int.TryParse(idText.Trim(), out idValue) && idValue > 0 && idValue != childId) { keptIds.Add(idValue.ToString()); }
                    }
                    // These updates run after the reader above is closed, since the connection
                    // cannot run them while the reader is open.
                    using (var updateCommand = new MySqlCommand("UPDATE authorized_pickup SET child_ids = @childIds WHERE id = @pickupId;", MelronorConnection, transaction))
                    {
                        updateCommand.Parameters.AddWithValue("@childIds", String.Join(",", keptIds));
                        updateCommand.Parameters.AddWithValue("@pickupId", linkedPickup.pickupId);
                        updateCommand.ExecuteNonQuery();
                    }
                }

                //delete the child's line in the database
                using (var command = new MySqlCommand("DELETE FROM children WHERE id = @childId;", MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@childId", childId);
                    // Only an actually deleted row counts as success. A missing id still commits
                    // the pickup cleanup but returns false.
                    deleteSucceeded = command.ExecuteNonQuery() > 0;
                }

                transaction.Commit();
            }
            catch (Exception ex)
            {
                deleteSucceeded = false;
                // Rollback has its own try, so a failure while rolling back is logged and does not
                // hide the original exception, which is logged next.
                try { transaction?.Rollback(); } catch (Exception rollbackEx) { SimpleFileLogger.LogWarning("Delete child: the change could not be rolled back.", rollbackEx); }
                SimpleFileLogger.LogWarning("Delete child " + childId + " failed.", ex);
            }
            finally
            {
                // Disposing the transaction and then disconnecting runs on success and failure
                // alike.
                transaction?.Dispose();
                DisconnectFromMySqlDatabase();
            }

            return deleteSucceeded;
        }

        //delete an authorized pickup
        public void DeleteAuthorizedPickup(string firstName, string lastName)
        {
            // Removes every pickup row whose two names both match. Children's
            // authorized_pickup_ids text is not touched here.
            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                var removeAuthorizedStr = "DELETE FROM authorized_pickup WHERE first_name = @firstName AND last_name = @lastName;";
                MySqlCommand command = new MySqlCommand(removeAuthorizedStr, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.ExecuteNonQuery();
                // The prompt is shown inside the try, before disconnecting, whenever the statement
                // runs without throwing, even when no row matched.
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Removed", "Authorized pickup person removed from database.", "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Delete authorized pickup from database Error", ex);
                OwnedDialog.ShowMessage("Delete authorized pickup from database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        //does child already exist in database
        public bool DoesChildAlreadyExist(string childFirstName, string childLastName)
        {
            // Returns true when at least one row has both names. A failed connection or a query
            // error also returns false, so false can mean the check did not run.
            CreateChildrenTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                var childStr = "SELECT * FROM children WHERE child_first_name = @childFirstName AND child_last_name = @childLastName;";
                MySqlCommand command = new MySqlCommand(childStr, MelronorConnection);
                command.Parameters.AddWithValue("@childFirstName", childFirstName);
                command.Parameters.AddWithValue("@childLastName", childLastName);
                MySqlDataReader reader = command.ExecuteReader();
                // HasRows is enough, so no row is actually read. This branch closes the reader and
                // disconnects itself before returning early.
                if (reader.HasRows)
                {
                    reader.Close();
                    DisconnectFromMySqlDatabase();
                    return true;
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Check if child already exists in database Error", ex);
                OwnedDialog.ShowMessage("Check if child already exists in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            return false;
        }

        //get an authorized pickup by name
        public AuthorizedPickup FindAuthorizedPickupByName(string firstName, string lastName)
        {
            // A fresh, empty AuthorizedPickup is returned when the connection fails, nothing
            // matches or the query throws.
            AuthorizedPickup returnAuthorized = new AuthorizedPickup();

            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return returnAuthorized; }

            try
            {
                var authorizedStr = "SELECT first_name, last_name, phone, email, relationship, child_ids, creation_date, photo, id, person_id FROM authorized_pickup WHERE first_name = @firstName AND last_name = @lastName;";
                MySqlCommand command = new MySqlCommand(authorizedStr, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);
                MySqlDataReader reader = command.ExecuteReader();
                // When several rows share the names, each one overwrites the fields in turn, so
                // the last row read wins. Its NULL columns, though, leave the values from earlier
                // rows in place.
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0)) { returnAuthorized.FirstName = reader.GetString(0); }
                    if (!reader.IsDBNull(1)) { returnAuthorized.LastName = reader.GetString(1); }
                    if (!reader.IsDBNull(2)) { returnAuthorized.Phone = reader.GetString(2); }
                    if (!reader.IsDBNull(3)) { returnAuthorized.Email = reader.GetString(3); }
                    if (!reader.IsDBNull(4)) { returnAuthorized.Relationship = reader.GetString(4); }
                    if (!reader.IsDBNull(5)) { returnAuthorized.ChildIDs = reader.GetString(5); }
                    if (!reader.IsDBNull(6)) { returnAuthorized.CreationDate = reader.GetDateTime(6); }
                    if (!reader.IsDBNull(7)) { returnAuthorized.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(7)); }
                    // As in ReturnAllAuthorizedPickups, the reader and the object go to
                    // ApplyPickupLinkColumns after the first eight columns; ref lets that call
                    // work on this method's variable.
                    ApplyPickupLinkColumns(reader, ref returnAuthorized);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Find authorized pickup by name in database Error", ex);
                OwnedDialog.ShowMessage("Find authorized pickup by name in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            return returnAuthorized;
        }

        //does authorized already exist in database
        public bool DoesAuthorizedPickupAlreadyExist(string firstName, string lastName)
        {
            // Works like DoesChildAlreadyExist for the authorized_pickup table: true when any row
            // has both names, false when there is no row, no connection or an error.
            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                var authorizedStr = "SELECT * FROM authorized_pickup WHERE first_name = @firstName AND last_name = @lastName;";
                MySqlCommand command = new MySqlCommand(authorizedStr, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);
                MySqlDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    reader.Close();
                    DisconnectFromMySqlDatabase();
                    return true;
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Check if authorized pickup already exists in database Error", ex);
                OwnedDialog.ShowMessage("Check if authorized pickup already exists in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            return false;
        }

    }

}
