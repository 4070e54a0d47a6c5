/*
 * Reads children and authorized pickup people from the MySQL tables children and
 * authorized_pickup, and turns each row into a Child or AuthorizedPickup object. Every method
 * follows the same order. It makes sure the table exists, opens the shared MelronorConnection with
 * ConnectionAuthorization, runs a parameterized SELECT and copies each non-NULL column by its
 * ordinal. It then passes the same reader row to a link-columns helper and disconnects. Errors
 * raised while querying are logged to a file and shown in a dialog, not thrown, so callers get an
 * empty or partly filled result. The id lookups take a comma-separated id string and turn it into
 * one IN parameter per entry.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Looks up a child by exact first and last name and returns one Child object. The object
        /// starts with default values and is filled from every matching row. The caller cannot tell
        /// "no match", "connection failed" and "query failed" apart, because all three return a
        /// Child whose properties were never set.
        /// </summary>
        public Child ReturnChild(string childFirstName, string childLastName, bool includePhoto = true)
        {
            // The object is created before any database work, so even the failure paths have
            // something to return.
            Child child = new();

            // The table check runs before connecting and outside the try block, so any exception
            // from it reaches the caller instead of the log-and-dialog handler below.
            CreateChildrenTable();

            // When the connection cannot be opened, the query, the error handling and the
            // disconnect are all skipped, and the untouched Child is returned.
            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    // The choice of columns moves the trailing ordinals. With the photo, photo is
                    // 17, sunday_school_class_id 18, id 19 and person_id 20. Without it,
                    // sunday_school_class_id is 17, id 18 and person_id 19. The read loop fetches
                    // 17 and 18 only inside its includePhoto branch.
                    string photoColumn = includePhoto ? "photo, sunday_school_class_id, id, person_id" : "sunday_school_class_id, id, person_id";

                    // Only fixed column text is concatenated into the SQL. The two name values are
                    // bound through parameters below, so quotes or other SQL characters in a name
                    // are passed as data.
                    string query = "SELECT child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, " + photoColumn + " FROM children WHERE child_first_name = @childFirstName AND child_last_name = @childLastName;";

                    using (MySqlCommand command = new(query, MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@childFirstName", childFirstName);
                        command.Parameters.AddWithValue("@childLastName", childLastName);

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            // Every matching row writes into the same child object instead of a
                            // new one. With two rows for one name, the second row's non-NULL
                            // values overwrite the first's, but a NULL in the second row leaves
                            // the first row's value in place. The result can mix fields from both
                            // rows.
                            while (reader.Read())
                            {
                                // Each IsDBNull guard leaves the property at its default when the
                                // column is NULL. The ordinals 0 to 16 follow the order of the
                                // SELECT list, so reordering that list means renumbering every
                                // read below.
                                if (!reader.IsDBNull(0))
                                {
                                    child.ChildFirstName = reader.GetString(0);
                                }

                                if (!reader.IsDBNull(1))
                                {
                                    child.ChildLastName = reader.GetString(1);
                                }

                                if (!reader.IsDBNull(2))
                                {
                                    child.ChildBirthDate = reader.GetDateTime(2);
                                }

                                if (!reader.IsDBNull(3))
                                {
                                    child.ChildGender = reader.GetString(3);
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    child.AuthorizedPickupIds = reader.GetString(4);
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    child.CheckedIn = reader.GetBoolean(5);
                                }

                                if (!reader.IsDBNull(6))
                                {
                                    child.CheckedOut = reader.GetBoolean(6);
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    child.DateCheckedIn = reader.GetDateTime(7);
                                }

                                if (!reader.IsDBNull(8))
                                {
                                    child.DateCheckedOut = reader.GetDateTime(8);
                                }

                                if (!reader.IsDBNull(9))
                                {
                                    child.RoomName = reader.GetString(9);
                                }

                                if (!reader.IsDBNull(10))
                                {
                                    child.RoomLocation = reader.GetString(10);
                                }

                                if (!reader.IsDBNull(11))
                                {
                                    child.TeacherFirstName = reader.GetString(11);
                                }

                                if (!reader.IsDBNull(12))
                                {
                                    child.TeacherLastName = reader.GetString(12);
                                }

                                if (!reader.IsDBNull(13))
                                {
                                    child.Allergies = reader.GetString(13);
                                }

                                if (!reader.IsDBNull(14))
                                {
                                    child.Medical = reader.GetString(14);
                                }

                                if (!reader.IsDBNull(15))
                                {
                                    // matching_number is read as a 32-bit integer, and a NULL
                                    // leaves MatchingNumber at its default.
                                    child.MatchingNumber = reader.GetInt32(15);
                                }

                                if (!reader.IsDBNull(16))
                                {
                                    child.CreationDate = reader.GetDateTime(16);
                                }

                                // These ordinals only hold when photo was selected. The
                                // includePhoto check keeps the loop from reading
                                // sunday_school_class_id as if it were photo bytes.
                                if (includePhoto)
                                {
                                    if (!reader.IsDBNull(17))
                                    {
                                        // The photo column holds raw bytes. GetValue returns them
                                        // as an object, the cast turns them into byte[], and
                                        // ByteArrayToJpegImage converts them to the image type
                                        // Photo holds.
                                        child.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(17));
                                    }

                                    if (!reader.IsDBNull(18))
                                    {
                                        // sunday_school_class_id sits at 18 only when photo is at
                                        // 17, which is why this read sits inside the includePhoto
                                        // branch.
                                        child.SundaySchoolClassId = reader.GetInt32(18);
                                    }
                                }

                                // The helper gets the reader still positioned on the current row,
                                // plus the child by ref. It runs once per row, after the fixed
                                // columns are copied.
                                ApplyChildLinkColumns(reader, ref child);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged with its stack, its message is shown to the user,
                    // and it is not rethrown. Any fields set before the failure stay on the
                    // returned child.
                    SimpleFileLogger.LogError("Return a child based on name from the database Error", ex);
                    OwnedDialog.ShowMessage("Return a child based on name from the database Error: " + ex.Message);
                }

                // The disconnect sits after the try/catch, so it runs both after success and after
                // a caught failure, but only when the connection was opened.
                DisconnectFromMySqlDatabase();
            }

            return child;
        }

        /// <summary>
        /// Returns a new Child for every row whose checked_in column equals 1. It returns an empty
        /// list when nothing matches or the connection fails, and a partial list when an error
        /// stops the read partway.
        /// </summary>
        public List<Child> ReturnAllCheckedInChildren()
        {
            List<Child> childrenList = new();

            CreateChildrenTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    // The query has no parameters. photo is always selected here, so photo is
                    // ordinal 17, id 18 and person_id 19. That differs from ReturnChild when
                    // includePhoto is false.
                    string query = "SELECT child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, photo, id, person_id FROM children WHERE checked_in = 1;";

                    using (MySqlCommand command = new(query, MelronorConnection))
                    {
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            // Unlike ReturnChild, each row gets its own Child, so values never
                            // carry over between rows.
                            while (reader.Read())
                            {
                                Child child = new();

                                if (!reader.IsDBNull(0))
                                {
                                    child.ChildFirstName = reader.GetString(0);
                                }

                                if (!reader.IsDBNull(1))
                                {
                                    child.ChildLastName = reader.GetString(1);
                                }

                                if (!reader.IsDBNull(2))
                                {
                                    child.ChildBirthDate = reader.GetDateTime(2);
                                }

                                if (!reader.IsDBNull(3))
                                {
                                    child.ChildGender = reader.GetString(3);
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    child.AuthorizedPickupIds = reader.GetString(4);
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    child.CheckedIn = reader.GetBoolean(5);
                                }

                                if (!reader.IsDBNull(6))
                                {
                                    child.CheckedOut = reader.GetBoolean(6);
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    child.DateCheckedIn = reader.GetDateTime(7);
                                }

                                if (!reader.IsDBNull(8))
                                {
                                    child.DateCheckedOut = reader.GetDateTime(8);
                                }

                                if (!reader.IsDBNull(9))
                                {
                                    child.RoomName = reader.GetString(9);
                                }

                                if (!reader.IsDBNull(10))
                                {
                                    child.RoomLocation = reader.GetString(10);
                                }

                                if (!reader.IsDBNull(11))
                                {
                                    child.TeacherFirstName = reader.GetString(11);
                                }

                                if (!reader.IsDBNull(12))
                                {
                                    child.TeacherLastName = reader.GetString(12);
                                }

                                if (!reader.IsDBNull(13))
                                {
                                    child.Allergies = reader.GetString(13);
                                }

                                if (!reader.IsDBNull(14))
                                {
                                    child.Medical = reader.GetString(14);
                                }

                                if (!reader.IsDBNull(15))
                                {
                                    child.MatchingNumber = reader.GetInt32(15);
                                }

                                if (!reader.IsDBNull(16))
                                {
                                    child.CreationDate = reader.GetDateTime(16);
                                }

                                // Every row here includes photo, so no includePhoto check is
                                // needed before reading ordinal 17.
                                if (!reader.IsDBNull(17))
                                {
                                    child.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(17));
                                }

                                // The link columns are applied before the child is added, so each
                                // list entry is complete before the next row is read.
                                ApplyChildLinkColumns(reader, ref child);

                                childrenList.Add(child);
                            }

                            // The reader is closed explicitly before the using block disposes of
                            // it.
                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Children added before the exception stay in the list, so a caught failure
                    // can return a partial set with no other sign beyond the log and the dialog.
                    SimpleFileLogger.LogError("Return all checked-in children in the database Error", ex);
                    OwnedDialog.ShowMessage("Return all checked-in children in the database Error: " + ex.Message);
                }

                DisconnectFromMySqlDatabase();
            }

            return childrenList;
        }

        /// <summary>
        /// Works the same as ReturnAllCheckedInChildren. The only difference is the filter,
        /// checked_out = 1, so the column reads and ordinals are identical.
        /// </summary>
        public List<Child> ReturnAllCheckedOutChildren()
        {
            List<Child> childrenList = new();

            CreateChildrenTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    // photo is always at ordinal 17, followed by id at 18 and person_id at 19,
                    // which ApplyChildLinkColumns receives through the reader.
                    string query = "SELECT child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, photo, id, person_id FROM children WHERE checked_out = 1;";

                    using (MySqlCommand command = new(query, MelronorConnection))
                    {
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A fresh Child per row keeps one row's NULLs from inheriting
                                // another row's values.
                                Child child = new();

                                if (!reader.IsDBNull(0))
                                {
                                    child.ChildFirstName = reader.GetString(0);
                                }

                                if (!reader.IsDBNull(1))
                                {
                                    child.ChildLastName = reader.GetString(1);
                                }

                                if (!reader.IsDBNull(2))
                                {
                                    child.ChildBirthDate = reader.GetDateTime(2);
                                }

                                if (!reader.IsDBNull(3))
                                {
                                    child.ChildGender = reader.GetString(3);
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    child.AuthorizedPickupIds = reader.GetString(4);
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    child.CheckedIn = reader.GetBoolean(5);
                                }

                                if (!reader.IsDBNull(6))
                                {
                                    child.CheckedOut = reader.GetBoolean(6);
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    child.DateCheckedIn = reader.GetDateTime(7);
                                }

                                if (!reader.IsDBNull(8))
                                {
                                    child.DateCheckedOut = reader.GetDateTime(8);
                                }

                                if (!reader.IsDBNull(9))
                                {
                                    child.RoomName = reader.GetString(9);
                                }

                                if (!reader.IsDBNull(10))
                                {
                                    child.RoomLocation = reader.GetString(10);
                                }

                                if (!reader.IsDBNull(11))
                                {
                                    child.TeacherFirstName = reader.GetString(11);
                                }

                                if (!reader.IsDBNull(12))
                                {
                                    child.TeacherLastName = reader.GetString(12);
                                }

                                if (!reader.IsDBNull(13))
                                {
                                    child.Allergies = reader.GetString(13);
                                }

                                if (!reader.IsDBNull(14))
                                {
                                    child.Medical = reader.GetString(14);
                                }

                                if (!reader.IsDBNull(15))
                                {
                                    child.MatchingNumber = reader.GetInt32(15);
                                }

                                if (!reader.IsDBNull(16))
                                {
                                    child.CreationDate = reader.GetDateTime(16);
                                }

                                if (!reader.IsDBNull(17))
                                {
                                    child.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(17));
                                }

                                ApplyChildLinkColumns(reader, ref child);

                                // Only rows read without error reach this add. A failure during
                                // the read loop leaves the earlier rows in the list.
                                childrenList.Add(child);
                            }

                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is reported but not rethrown, and the disconnect below still runs.
                    SimpleFileLogger.LogError("Return all checked out children in the database Error", ex);
                    OwnedDialog.ShowMessage("Return all checked out children in the database Error: " + ex.Message);
                }

                DisconnectFromMySqlDatabase();
            }

            return childrenList;
        }

        /// <summary>
        /// Loads the authorized pickup rows whose id appears in a comma-separated list and returns
        /// them ordered by last name, then first name. Ids that match no row are skipped without
        /// any error.
        /// </summary>
        public List<AuthorizedPickup> ReturnAuthorizedPickupsFromIDs(string ids, bool includePhoto = true)
        {
            // An empty or whitespace id list (i.e. no authorized pickups) is valid: the query below
            // would produce the invalid SQL "IN ()", so just return the empty list.
            if (string.IsNullOrWhiteSpace(ids))
            {
                return new List<AuthorizedPickup>();
            }

            List<AuthorizedPickup> authorizedPickupsList = new();

            // The table check comes after the empty-input return, so an empty id list never
            // touches the database.
            CreateAuthorizedPickupTable();

            // This early return skips both the disconnect and the final sort. That is harmless
            // because the list is still empty.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return authorizedPickupsList;
            }

            try
            {
                // Build parameterized query: id IN (@id0,@id1,...)
                string[] idArray = ids.Split(',');
                // One placeholder is generated for each comma-separated entry. For "3, 7,12",
                // idArray is ["3"," 7","12"] and parameters becomes "@id0,@id1,@id2".
                string parameters = string.Join(",", Enumerable.Range(0, idArray.Length).Select(i => $"@id{i}"));
                // With the photo, photo is ordinal 7, id 8 and person_id 9. Without it, id moves
                // to 7 and person_id to 8.
                string photoColumn = includePhoto ? "photo, " : string.Empty;
                // Only the fixed column names and the generated placeholder names are interpolated
                // into the SQL. The id values themselves are always bound as parameters.
                string query = $"SELECT first_name, last_name, phone, email, relationship, child_ids, creation_date, {photoColumn}id, person_id FROM authorized_pickup WHERE id IN ({parameters})";

                using (MySqlCommand command = new(query, MelronorConnection))
                {
                    for (int i = 0; i < idArray.Length; i++)
                    {
                        // Trimming makes " 7" bind as "7". A repeated id such as "5,5" creates two
                        // parameters, but IN still returns that row once.
                        command.Parameters.AddWithValue($"@id{i}", idArray[i].Trim());
                    }

                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AuthorizedPickup authorizedPickup = new();

                            if (!reader.IsDBNull(0))
                            {
                                authorizedPickup.FirstName = reader.GetString(0);
                            }

                            if (!reader.IsDBNull(1))
                            {
                                authorizedPickup.LastName = reader.GetString(1);
                            }

                            if (!reader.IsDBNull(2))
                            {
                                authorizedPickup.Phone = reader.GetString(2);
                            }

                            if (!reader.IsDBNull(3))
                            {
                                authorizedPickup.Email = reader.GetString(3);
                            }

                            if (!reader.IsDBNull(4))
                            {
                                authorizedPickup.Relationship = reader.GetString(4);
                            }

                            if (!reader.IsDBNull(5))
                            {
                                authorizedPickup.ChildIDs = reader.GetString(5);
                            }

                            if (!reader.IsDBNull(6))
                            {
                                authorizedPickup.CreationDate = reader.GetDateTime(6);
                            }

                            // Ordinal 7 is the photo bytes only when includePhoto is true.
                            // Otherwise it is the id column, so both conditions must hold before
                            // the cast to byte[].
                            if (includePhoto && !reader.IsDBNull(7))
                            {
                                authorizedPickup.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(7));
                            }

                            // The helper reads from the current row, where id and person_id are at
                            // 8 and 9 with the photo and at 7 and 8 without it.
                            ApplyPickupLinkColumns(reader, ref authorizedPickup);

                            authorizedPickupsList.Add(authorizedPickup);
                        }

                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and shown but not rethrown. Rows read before the failure
                // stay in the list and are still sorted below.
                SimpleFileLogger.LogError("Return all authorized pickups by ID from the database Error", ex);
                OwnedDialog.ShowMessage("Return all authorized pickups by ID from the database Error: " + ex.Message);
            }

            // The disconnect runs after both success and a caught failure. The sort that follows
            // uses only the in-memory list.
            DisconnectFromMySqlDatabase();

            // Sort the list by Last Name, then First Name
            authorizedPickupsList = authorizedPickupsList.OrderBy(a => a.LastName).ThenBy(a => a.FirstName).ToList();

            // OrderBy is stable, so pickups with the same last and first names keep the order the
            // database returned them in. The default string comparer puts a null name before any
            // non-null one.
            return authorizedPickupsList;
        }

        /// <summary>
        /// Loads the children whose id appears in a comma-separated list, one new Child per
        /// matching row, in the order the database returns them. Ids with no matching row are
        /// skipped.
        /// </summary>
        public List<Child> ReturnChildrenFromIDs(string ids)
        {
            List<Child> childrenList = new();

            CreateChildrenTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    // Build parameterized query from comma-separated IDs
                    string[] idArray = (ids ?? string.Empty).Split(',');
                    // A null ids becomes an empty string, and splitting that gives [""]. The query
                    // therefore runs with a single @id0 bound to an empty string. For "4,9" the
                    // placeholders are "@id0,@id1".
                    string parameters = string.Join(",", Enumerable.Range(0, idArray.Length).Select(i => $"@id{i}"));
                    // photo is always selected, so photo is ordinal 17, id 18 and person_id 19,
                    // the same layout as the checked-in and checked-out queries.
                    string query = "SELECT child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, photo, id, person_id FROM children WHERE id IN (" + parameters + ");";

                    using (MySqlCommand command = new(query, MelronorConnection))
                    {
                        for (int i = 0; i < idArray.Length; i++)
                        {
                            // Each entry is trimmed before binding, so spaces after the commas do
                            // not stop a match.
                            command.Parameters.AddWithValue($"@id{i}", idArray[i].Trim());
                        }

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Each row builds its own Child, so NULL columns keep their
                                // defaults instead of an earlier row's values.
                                Child child = new();

                                if (!reader.IsDBNull(0))
                                {
                                    child.ChildFirstName = reader.GetString(0);
                                }

                                if (!reader.IsDBNull(1))
                                {
                                    child.ChildLastName = reader.GetString(1);
                                }

                                if (!reader.IsDBNull(2))
                                {
                                    child.ChildBirthDate = reader.GetDateTime(2);
                                }

                                if (!reader.IsDBNull(3))
                                {
                                    child.ChildGender = reader.GetString(3);
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    child.AuthorizedPickupIds = reader.GetString(4);
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    child.CheckedIn = reader.GetBoolean(5);
                                }

                                if (!reader.IsDBNull(6))
                                {
                                    child.CheckedOut = reader.GetBoolean(6);
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    child.DateCheckedIn = reader.GetDateTime(7);
                                }

                                if (!reader.IsDBNull(8))
                                {
                                    child.DateCheckedOut = reader.GetDateTime(8);
                                }

                                if (!reader.IsDBNull(9))
                                {
                                    child.RoomName = reader.GetString(9);
                                }

                                if (!reader.IsDBNull(10))
                                {
                                    child.RoomLocation = reader.GetString(10);
                                }

                                if (!reader.IsDBNull(11))
                                {
                                    child.TeacherFirstName = reader.GetString(11);
                                }

                                if (!reader.IsDBNull(12))
                                {
                                    child.TeacherLastName = reader.GetString(12);
                                }

                                if (!reader.IsDBNull(13))
                                {
                                    child.Allergies = reader.GetString(13);
                                }

                                if (!reader.IsDBNull(14))
                                {
                                    child.Medical = reader.GetString(14);
                                }

                                if (!reader.IsDBNull(15))
                                {
                                    child.MatchingNumber = reader.GetInt32(15);
                                }

                                if (!reader.IsDBNull(16))
                                {
                                    child.CreationDate = reader.GetDateTime(16);
                                }

                                if (!reader.IsDBNull(17))
                                {
                                    child.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(17));
                                }

                                // The link-column helper runs while the reader is still on this
                                // row, before the child is added.
                                ApplyChildLinkColumns(reader, ref child);

                                childrenList.Add(child);
                            }

                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A caught error keeps the children already added, and the method still
                    // disconnects and returns the list.
                    SimpleFileLogger.LogError("Return all children by ID's from the database Error", ex);
                    OwnedDialog.ShowMessage("Return all children by ID's from the database Error: " + ex.Message);
                }

                DisconnectFromMySqlDatabase();
            }

            return childrenList;
        }

        /// <summary>
        /// Looks up one authorized pickup by exact first and last name. A new AuthorizedPickup is
        /// returned when there is no match or the connection fails. When several rows match, their
        /// values are merged into the same object.
        /// </summary>
        public AuthorizedPickup ReturnAuthorizedPickup(string firstName, string lastName)
        {
            AuthorizedPickup authorizedPickup = new();

            CreateAuthorizedPickupTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    // id is the first column here, unlike in ReturnAuthorizedPickupsFromIDs, so
                    // every ordinal below is shifted by one: photo is 8 and person_id 9. The names
                    // are bound as parameters.
                    string query = "SELECT id, first_name, last_name, phone, email, relationship, child_ids, creation_date, photo, person_id FROM authorized_pickup WHERE first_name = @firstName AND last_name = @lastName;";

                    using (MySqlCommand command = new(query, MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@firstName", firstName);
                        command.Parameters.AddWithValue("@lastName", lastName);

                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            // Every matching row writes into the same object. A later row's
                            // non-NULL values replace the earlier ones, and its NULLs leave the
                            // earlier ones in place.
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    // This method sets ID itself from ordinal 0.
                                    // ReturnAuthorizedPickupsFromIDs leaves id to its position
                                    // near the end of the row.
                                    authorizedPickup.ID = reader.GetInt32(0);
                                }

                                if (!reader.IsDBNull(1))
                                {
                                    authorizedPickup.FirstName = reader.GetString(1);
                                }

                                if (!reader.IsDBNull(2))
                                {
                                    authorizedPickup.LastName = reader.GetString(2);
                                }

                                if (!reader.IsDBNull(3))
                                {
                                    authorizedPickup.Phone = reader.GetString(3);
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    authorizedPickup.Email = reader.GetString(4);
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    authorizedPickup.Relationship = reader.GetString(5);
                                }

                                if (!reader.IsDBNull(6))
                                {
                                    authorizedPickup.ChildIDs = reader.GetString(6);
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    authorizedPickup.CreationDate = reader.GetDateTime(7);
                                }

                                if (!reader.IsDBNull(8))
                                {
                                    // The photo bytes at ordinal 8 are cast to byte[] and
                                    // converted with ByteArrayToJpegImage. A NULL photo leaves
                                    // Photo at its default.
                                    authorizedPickup.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(8));
                                }

                                // The helper sees id at ordinal 0 and person_id at 9 in this
                                // query's layout.
                                ApplyPickupLinkColumns(reader, ref authorizedPickup);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and shown but not rethrown. Fields set from rows read
                    // before the failure stay on the returned object.
                    SimpleFileLogger.LogError("Return authorized pickup by name from database Error", ex);
                    OwnedDialog.ShowMessage("Return authorized pickup by name from database Error: " + ex.Message);
                }

                DisconnectFromMySqlDatabase();
            }

            // A failed connection skips the disconnect, and the default object is returned
            // unchanged.
            return authorizedPickup;
        }
    }
}
