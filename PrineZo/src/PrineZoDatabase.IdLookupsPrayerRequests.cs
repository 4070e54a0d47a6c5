/*
 * Reads, updates and deletes single rows in the birthday, anniversary, authorized pickup and
 * prayer request tables, and builds the filtered prayer lists, all through the shared MySQL
 * connection. Most public methods share one shape: reject a non-positive id, call a table or
 * column setup helper, open the connection with ConnectToMySqlDatabase, run one parameterized
 * command, then call DisconnectFromMySqlDatabase. Readers return a default object, 0, -1, false or
 * an empty list when the id is rejected, the connection fails or the query throws, so callers
 * cannot tell a missing row from a failure. Birthday and anniversary rows are mapped by column
 * name through ReadBirthdayRow and ReadAnniversary. Failures are logged, and most write paths also
 * show them in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using MySqlConnector;
using PrineZo;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        public void DeleteBirthdayById(int birthdayId)
        {
            // A non-positive id returns at once, with no prompt and no database work.
            if (birthdayId <= 0) return;
            // The link helper is called before this method opens its own connection, so whatever
            // it does is finished before the delete starts.
            EnsureBirthdayPersonLink();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM birthdays WHERE id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", birthdayId);
                    cmd.ExecuteNonQuery();
                    PrineZoMain.Instance.PromptForResponse("Database Response", "Birthday deleted successfully.", "Continue");
                }
            }
            catch (Exception ex)
            {
                // The error is logged and also shown to the user, and the finally block still
                // disconnects.
                SimpleFileLogger.LogError("Delete birthday by id Error", ex);
                OwnedDialog.ShowMessage("Delete birthday by id Error: " + ex.Message);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the anniversary row in which the person is either the husband or the wife. ORDER
        /// BY id LIMIT 1 picks the lowest id when several rows match. For example, if person 7 is
        /// the husband in row 12 and the wife in row 30, the result is 12. The result is 0 for a
        /// rejected id, no match, a failed connection or an exception, and 0 works as "none"
        /// because valid ids here are positive.
        /// </summary>
        public int FindAnniversaryIdByPersonId(int personId)
        {
            if (personId <= 0) return 0;
            EnsureAnniversaryPersonLink();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT id FROM anniversaries WHERE husband_person_id = @personId OR wife_person_id = @personId ORDER BY id LIMIT 1;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    object scalar = cmd.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches and DBNull when the selected id
                    // is NULL, and both mean "none".
                    if (scalar == null || scalar == DBNull.Value) return 0;
                    return Convert.ToInt32(scalar);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read an anniversary by person id.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Never returns null. When the id is rejected, the connection fails or no row matches, the
        /// caller gets a freshly constructed Anniversary. Callers should compare the returned ID
        /// with the requested one before they trust the fields.
        /// </summary>
        public Anniversary GetAnniversaryById(int anniversaryId)
        {
            Anniversary anniversary = new Anniversary();
            if (anniversaryId <= 0) return anniversary;
            EnsureAnniversaryPersonLink();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return anniversary;

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT id, husband_person_id, wife_person_id, last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar FROM anniversaries WHERE id = @id;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", anniversaryId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // ReadAnniversary finds columns by name, so the order of the SELECT list
                        // does not matter. Only the first row is read, and id is unique in
                        // practice because the WHERE clause filters on it.
                        if (reader.Read()) ReadAnniversary(reader, ref anniversary);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read an anniversary by id.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return anniversary;
        }

        /// <summary>
        /// Deletes one anniversary after ClearFamilyAnniversariesForCouple has been given the same
        /// id.
        /// </summary>
        public void DeleteAnniversaryById(int anniversaryId)
        {
            if (anniversaryId <= 0) return;
            EnsureAnniversaryPersonLink();
            // This runs before the connection below is opened, so its work is done before the
            // anniversary row is removed. It also runs even if that connection then fails.
            ClearFamilyAnniversariesForCouple(anniversaryId);

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM anniversaries WHERE id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", anniversaryId);
                    cmd.ExecuteNonQuery();
                    PrineZoMain.Instance.PromptForResponse("Database Response", "Anniversary deleted successfully.", "Continue");
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Delete anniversary by id Error", ex);
                OwnedDialog.ShowMessage("Delete anniversary by id Error: " + ex.Message);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public void DeleteAuthorizedPickupById(int pickupId)
        {
            if (pickupId <= 0) return;
            // The table helper runs before connecting, as in the other methods here.
            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM authorized_pickup WHERE id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", pickupId);
                    cmd.ExecuteNonQuery();
                    // The confirmation is shown inside the using block, so it appears only when
                    // ExecuteNonQuery did not throw.
                    PrineZoMain.Instance.PromptForResponse("Authorized Pickup Removed", "Authorized pickup person removed from database.", "Continue");
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Delete authorized pickup by id Error", ex);
                OwnedDialog.ShowMessage("Delete authorized pickup by id Error: " + ex.Message);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the pickup record linked to a person, choosing the lowest id when several share
        /// that person_id. An empty AuthorizedPickup comes back for a rejected id, a failed
        /// connection, no match or an exception, and a failure is logged but not shown.
        /// </summary>
        public AuthorizedPickup ReturnAuthorizedPickupByPersonId(int personId)
        {
            AuthorizedPickup pickup = new AuthorizedPickup();
            if (personId <= 0) return pickup;
            CreateAuthorizedPickupTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return pickup;

            try
            {
                // Columns are read by position below, so this SELECT list order has to stay in
                // step with indexes 0 through 9. The id and person_id at positions 8 and 9 are
                // left to ApplyPickupLinkColumns.
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT first_name, last_name, phone, email, relationship, child_ids, creation_date, photo, id, person_id FROM authorized_pickup WHERE person_id = @personId ORDER BY id LIMIT 1;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0)) pickup.FirstName = reader.GetString(0);
                            if (!reader.IsDBNull(1)) pickup.LastName = reader.GetString(1);
                            if (!reader.IsDBNull(2)) pickup.Phone = reader.GetString(2);
                            if (!reader.IsDBNull(3)) pickup.Email = reader.GetString(3);
                            if (!reader.IsDBNull(4)) pickup.Relationship = reader.GetString(4);
                            if (!reader.IsDBNull(5)) pickup.ChildIDs = reader.GetString(5);
                            if (!reader.IsDBNull(6)) pickup.CreationDate = reader.GetDateTime(6);
                            // The cast requires the photo column to come back as a byte array. A
                            // non-binary value would throw, which the catch would log, and the
                            // fields already set would be kept.
                            if (!reader.IsDBNull(7)) pickup.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(7));
                            ApplyPickupLinkColumns(reader, ref pickup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Find authorized pickup by person id Error", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return pickup;
        }


        private Birthday ReadBirthday(string sql, int id)
        {
            Birthday birthday = new Birthday();
            if (id <= 0) return birthday;
            EnsureBirthdayPersonLink();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return birthday;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", id);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read()) ReadBirthdayRow(reader, ref birthday);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read a birthday by id.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return birthday;
        }

        /// <summary>
        /// Maps a row by column name, so a query may leave columns out. A missing or NULL id,
        /// person_id or name becomes 0 or an empty string, while a missing date or flag leaves that
        /// property as it was.
        /// </summary>
        internal static void ReadBirthdayRow(MySqlDataReader reader, ref Birthday birthday)
        {
            birthday.ID = OptionalInt(reader, "id");
            birthday.PersonId = OptionalInt(reader, "person_id");
            birthday.FirstName = OptionalText(reader, "first_name");
            birthday.LastName = OptionalText(reader, "last_name");
            int birthDateIndex = ColumnOrdinal(reader, "birth_date");
            if (birthDateIndex >= 0 && !reader.IsDBNull(birthDateIndex)) birthday.BirthDate = reader.GetDateTime(birthDateIndex);
            int includeIndex = ColumnOrdinal(reader, "include_in_calendar");
            if (includeIndex >= 0 && !reader.IsDBNull(includeIndex)) birthday.IncludeInCalendar = reader.GetBoolean(includeIndex);
        }

        /// <summary>
        /// Follows the same name-based rules as ReadBirthdayRow. Integer and text columns that are
        /// missing or NULL become 0 or an empty string, while the date and the calendar flag keep
        /// their prior values.
        /// </summary>
        internal static void ReadAnniversary(MySqlDataReader reader, ref Anniversary anniversary)
        {
            anniversary.ID = OptionalInt(reader, "id");
            anniversary.HusbandPersonId = OptionalInt(reader, "husband_person_id");
            anniversary.WifePersonId = OptionalInt(reader, "wife_person_id");
            anniversary.LastName = OptionalText(reader, "last_name");
            anniversary.HusbandFirstName = OptionalText(reader, "first_name_husband");
            anniversary.WifeFirstName = OptionalText(reader, "first_name_wife");
            int anniversaryDateIndex = ColumnOrdinal(reader, "anniversary_date");
            if (anniversaryDateIndex >= 0 && !reader.IsDBNull(anniversaryDateIndex)) anniversary.AnniversaryDate = reader.GetDateTime(anniversaryDateIndex);
            int includeIndex = ColumnOrdinal(reader, "include_in_calendar");
            if (includeIndex >= 0 && !reader.IsDBNull(includeIndex)) anniversary.IncludeInCalendar = reader.GetBoolean(includeIndex);
        }
        private static int OptionalInt(MySqlDataReader reader, string column)
        {
            // A negative ordinal means the reader has no column with this name.
            int index = ColumnOrdinal(reader, column);
            if (index < 0 || reader.IsDBNull(index)) return 0;
            return reader.GetInt32(index);
        }
        private static string OptionalText(MySqlDataReader reader, string column)
        {
            int index = ColumnOrdinal(reader, column);
            // Returns an empty string rather than null, so callers can use the text without a null
            // check.
            if (index < 0 || reader.IsDBNull(index)) return string.Empty;
            return reader.GetString(index);
        }

        /// <summary>
        /// Builds the prayer list for one class or one group. The kind must be exactly "Class" or
        /// "Group", case-sensitive, or an empty list comes back. Rows marked Rejected or Moved are
        /// excluded in every view, and the view adds its own filter. Results are ordered newest
        /// submission first, with the higher id first on equal dates.
        /// </summary>
        public List<PrayerRequest> GetListPrayerRequests(string kind, int ownerId, PrayerListView view)
        {
            var list = new List<PrayerRequest>();
            if (ownerId <= 0 || (kind != "Class" && kind != "Group")) return list;
            EnsurePrayerApprovalColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return list;
            try
            {
                // Only one of two fixed column names is placed into the SQL text, and the owner
                // value itself stays a parameter.
                string ownerColumn = kind == "Class" ? "class_id = @owner" : "notification_id = @owner";

                // The explicit IS NULL is needed because NULL NOT IN (...) evaluates to unknown in
                // SQL. Without it, rows that never received an approval status would drop out of
                // every view.
                string unresolved = "(approval_status IS NULL OR approval_status NOT IN ('Rejected', 'Moved'))";

                // Active shows live rows plus Pending ones waiting for approval. Closed shows
                // inactive or answered rows that are not Pending. Any other view value adds no
                // filter. For example, a row with active 0 and status Pending appears under Active
                // but not under Closed.
                string viewClause =
                    view == PrayerListView.Active ? "(active = 1 OR approval_status = 'Pending')" :
                    view == PrayerListView.Closed ? "(active = 0 OR answered = 1) AND (approval_status IS NULL OR approval_status <> 'Pending')" :
                    "1 = 1";

                string sql = "SELECT id, submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active FROM prayer_requests WHERE " + ownerColumn + " AND " + unresolved + " AND " + viewClause + " ORDER BY date_submitted DESC, id DESC";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@owner", ownerId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            PrayerRequest request = new PrayerRequest();
                            if (!reader.IsDBNull(0)) request.Id = reader.GetInt32(0);
                            if (!reader.IsDBNull(1)) request.FirstName = reader.GetString(1);
                            if (!reader.IsDBNull(2)) request.LastName = reader.GetString(2);
                            if (!reader.IsDBNull(3)) request.Email = reader.GetString(3);
                            if (!reader.IsDBNull(4)) request.Phone = reader.GetString(4);
                            if (!reader.IsDBNull(5)) request.SummarizedPrayerRequest = reader.GetString(5);
                            if (!reader.IsDBNull(6)) request.FullPrayerRequest = reader.GetString(6);
                            if (!reader.IsDBNull(7)) request.DateSubmitted = reader.GetDateTime(7);
                            if (!reader.IsDBNull(8)) request.DateUpdated = reader.GetDateTime(8);
                            // The four flag columns go through ReadFlag by position rather than
                            // GetBoolean.
                            request.IncludeInPowerPoint = ReadFlag(reader, 9);
                            request.StaffOnly = ReadFlag(reader, 10);
                            request.Answered = ReadFlag(reader, 11);
                            request.Active = ReadFlag(reader, 12);
                            list.Add(request);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures go to ReportPrayerQuery, and any rows already read before the error are
                // still returned.
                ReportPrayerQuery("A class or group prayer list could not be read for Prayer Requests.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        /// <summary>
        /// Detaches a request from its class or group by clearing both owner columns, and marks it
        /// with approver_kind "Church" and the current local time. Returns true only when the id
        /// matched a row that had a nonzero class_id or notification_id. A row already off every
        /// class and group list is left as it is and gives false.
        /// </summary>
        public bool MovePrayerToChurchList(int id)
        {
            if (id <= 0) return false;
            EnsurePrayerApprovalColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // MySQL evaluates single-table SET assignments left to right, and later ones see
                // earlier results. The active CASE therefore has to come before approval_status
                // changes, or it would see 'Approved' and never activate. Example: a row with
                // class_id 4, status Pending and active 0 becomes class_id NULL, status Approved,
                // active 1. A row that is already Approved keeps its active value.
                const string update =
                    "UPDATE prayer_requests\r\n" +
                    "                      SET active = CASE WHEN approval_status = 'Pending' THEN 1 ELSE active END,\r\n" +
                    "                          approval_status = CASE WHEN approval_status = 'Pending' THEN 'Approved' ELSE approval_status END,\r\n" +
                    "                          class_id = NULL, notification_id = NULL, approver_kind = @church, date_updated = @now\r\n" +
                    "                      WHERE id = @id AND ((class_id IS NOT NULL AND class_id <> 0) OR (notification_id IS NOT NULL AND notification_id <> 0))";
                using (MySqlCommand cmd = new MySqlCommand(update, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@church", "Church");
                    cmd.Parameters.AddWithValue("@now", DateTime.Now);
                    cmd.Parameters.AddWithValue("@id", id);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                // This is logged as a warning only, with no dialog, and the caller sees false.
                SimpleFileLogger.LogWarning("A prayer request could not be moved to the church list.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes by id with no range check. The success prompt is shown only after disconnecting,
        /// and only when no exception occurred.
        /// </summary>
        public void DeletePrayerRequest(int prayerRequestID)
        {
            bool deleted = false;

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                string text = "DELETE FROM prayer_requests WHERE id = @prayerRequestID;";
                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@prayerRequestID", prayerRequestID);
                mySqlCommand.ExecuteNonQuery();
                deleted = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Delete Prayer Request Error", ex);
                OwnedDialog.ShowMessage("Delete Prayer Request Error: " + ex.Message);
            }

            // Because the catch does not rethrow, this disconnect runs on both the success and the
            // error path.
            DisconnectFromMySqlDatabase();

            if (deleted)
            {
                PrineZoMain.Instance.PromptForResponse("Database Response", "Prayer request deleted successfully.", "Continue");
            }
        }

        /// <summary>
        /// Inserts a request, or updates it when the insert hits one of the table's unique keys. On
        /// that path only the full text, date_updated, the flags and active are overwritten. The
        /// stored names, email, phone, summary and date_submitted are kept. Null properties are
        /// passed as they are, unlike UpdatePrayerRequestById.
        /// </summary>
        public void SavePrayerRequest(PrayerRequest prayerRequest)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                string text = "INSERT INTO prayer_requests (submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active) VALUES (@firstName, @lastName, @email, @phone, @summarizedPrayerRequest, @prayerRequest, @dateSubmitted, @dateUpdated, @includeInPowerpoint, @staffOnly, @answered, @active) ON DUPLICATE KEY UPDATE prayer_request = VALUES(prayer_request), date_updated = VALUES(date_updated), include_in_powerpoint = VALUES(include_in_powerpoint), staff_only = VALUES(staff_only), answered = VALUES(answered), active = VALUES(active);";
                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@firstName", prayerRequest.FirstName);
                mySqlCommand.Parameters.AddWithValue("@lastName", prayerRequest.LastName);
                mySqlCommand.Parameters.AddWithValue("@email", prayerRequest.Email);
                mySqlCommand.Parameters.AddWithValue("@phone", prayerRequest.Phone);
                mySqlCommand.Parameters.AddWithValue("@summarizedPrayerRequest", prayerRequest.SummarizedPrayerRequest);
                mySqlCommand.Parameters.AddWithValue("@prayerRequest", prayerRequest.FullPrayerRequest);
                mySqlCommand.Parameters.AddWithValue("@dateSubmitted", prayerRequest.DateSubmitted);
                mySqlCommand.Parameters.AddWithValue("@dateUpdated", prayerRequest.DateUpdated);
                mySqlCommand.Parameters.AddWithValue("@includeInPowerpoint", prayerRequest.IncludeInPowerPoint);
                mySqlCommand.Parameters.AddWithValue("@staffOnly", prayerRequest.StaffOnly);
                mySqlCommand.Parameters.AddWithValue("@answered", prayerRequest.Answered);
                mySqlCommand.Parameters.AddWithValue("@active", prayerRequest.Active);
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Save prayer request in database Error", ex);
                OwnedDialog.ShowMessage("Save prayer request in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Matches by summary text rather than id, so every row with exactly this summary is
        /// changed. The defaults mark a request answered and inactive, and date_updated is left
        /// untouched, unlike the by-id variant.
        /// </summary>
        public void MarkPrayerRequestAnswered(string summarizedPrayerRequest, bool answered = true, bool active = false)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                string text = "UPDATE prayer_requests SET answered = @answered, active = @active WHERE summarized_prayer_request = @summarizedPrayerRequest;";
                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@answered", answered);
                mySqlCommand.Parameters.AddWithValue("@active", active);
                mySqlCommand.Parameters.AddWithValue("@summarizedPrayerRequest", summarizedPrayerRequest);
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Mark prayer request answered in database Error", ex);
                OwnedDialog.ShowMessage("Mark prayer request answered in database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Overwrites every editable column of one row but leaves date_submitted as it is. Null
        /// strings are stored as empty strings. Returns true only when ExecuteNonQuery reports at
        /// least one row, so it is false for an unknown id, a rejected id, a failed connection or
        /// an error.
        /// </summary>
        public bool UpdatePrayerRequestById(PrayerRequest prayerRequest)
        {
            if (prayerRequest.Id <= 0) return false;
            CreatePrayerRequestsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            bool updated = false;
            try
            {
                string text = "UPDATE prayer_requests SET submitter_firstname = @firstName, submitter_lastname = @lastName, email = @email, phone = @phone, summarized_prayer_request = @summarizedPrayerRequest, prayer_request = @prayerRequest, date_updated = @dateUpdated, include_in_powerpoint = @includeInPowerpoint, staff_only = @staffOnly, answered = @answered, active = @active WHERE id = @id;";
                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@firstName", prayerRequest.FirstName ?? string.Empty);
                mySqlCommand.Parameters.AddWithValue("@lastName", prayerRequest.LastName ?? string.Empty);
                mySqlCommand.Parameters.AddWithValue("@email", prayerRequest.Email ?? string.Empty);
                mySqlCommand.Parameters.AddWithValue("@phone", prayerRequest.Phone ?? string.Empty);
                mySqlCommand.Parameters.AddWithValue("@summarizedPrayerRequest", prayerRequest.SummarizedPrayerRequest ?? string.Empty);
                mySqlCommand.Parameters.AddWithValue("@prayerRequest", prayerRequest.FullPrayerRequest ?? string.Empty);
                mySqlCommand.Parameters.AddWithValue("@dateUpdated", prayerRequest.DateUpdated);
                mySqlCommand.Parameters.AddWithValue("@includeInPowerpoint", prayerRequest.IncludeInPowerPoint);
                mySqlCommand.Parameters.AddWithValue("@staffOnly", prayerRequest.StaffOnly);
                mySqlCommand.Parameters.AddWithValue("@answered", prayerRequest.Answered);
                mySqlCommand.Parameters.AddWithValue("@active", prayerRequest.Active);
                mySqlCommand.Parameters.AddWithValue("@id", prayerRequest.Id);
                updated = mySqlCommand.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update prayer request by ID Error", ex);
                OwnedDialog.ShowMessage("Update prayer request by ID Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            return updated;
        }

        /// <summary>
        /// Non-positive ids are ignored. date_updated is stamped with the local time of this call,
        /// not a value taken from the caller.
        /// </summary>
        public void MarkPrayerRequestAnsweredById(int prayerRequestId, bool answered = true, bool active = false)
        {
            if (prayerRequestId <= 0) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                string text = "UPDATE prayer_requests SET answered = @answered, active = @active, date_updated = @dateUpdated WHERE id = @id;";
                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@answered", answered);
                mySqlCommand.Parameters.AddWithValue("@active", active);
                mySqlCommand.Parameters.AddWithValue("@dateUpdated", DateTime.Now);
                mySqlCommand.Parameters.AddWithValue("@id", prayerRequestId);
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Mark prayer request answered by ID Error", ex);
                OwnedDialog.ShowMessage("Mark prayer request answered by ID Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Returns the new row id, or -1 when the request is a duplicate, the connection fails or
        /// the insert throws.
        /// </summary>
        public int CreateNewPrayerRequest(PrayerRequest prayerRequest)
        {
            int newId = -1;
            CreatePrayerRequestsTable();

            // DoesPrayerRequestExist opens and closes its own connection, so that check finishes
            // before this method connects. A duplicate means the same summary, first name, last
            // name and phone.
            if (DoesPrayerRequestExist(prayerRequest) == true)
            {
                OwnedDialog.ShowMessage("This prayer request already exists in the database.");
                return newId;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return newId;

            try
            {
                string text = "INSERT INTO prayer_requests (submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active) VALUES (@firstName, @lastName, @email, @phone, @summarizedPrayerRequest, @prayerRequest, @dateSubmitted, @dateUpdated, @includeInPowerpoint, @staffOnly, @answered, @active);";
                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@firstName", prayerRequest.FirstName);
                mySqlCommand.Parameters.AddWithValue("@lastName", prayerRequest.LastName);
                mySqlCommand.Parameters.AddWithValue("@email", prayerRequest.Email);
                mySqlCommand.Parameters.AddWithValue("@phone", prayerRequest.Phone);
                mySqlCommand.Parameters.AddWithValue("@summarizedPrayerRequest", prayerRequest.SummarizedPrayerRequest);
                mySqlCommand.Parameters.AddWithValue("@prayerRequest", prayerRequest.FullPrayerRequest);
                mySqlCommand.Parameters.AddWithValue("@dateSubmitted", prayerRequest.DateSubmitted);
                mySqlCommand.Parameters.AddWithValue("@dateUpdated", prayerRequest.DateUpdated);
                mySqlCommand.Parameters.AddWithValue("@includeInPowerpoint", prayerRequest.IncludeInPowerPoint);
                mySqlCommand.Parameters.AddWithValue("@staffOnly", prayerRequest.StaffOnly);
                mySqlCommand.Parameters.AddWithValue("@answered", prayerRequest.Answered);
                mySqlCommand.Parameters.AddWithValue("@active", prayerRequest.Active);
                mySqlCommand.ExecuteNonQuery();
                // LastInsertedId is a long, and it is narrowed to int here for the return value.
                newId = (int)mySqlCommand.LastInsertedId;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Create new prayer request in database Error", ex);
                OwnedDialog.ShowMessage("Create new prayer request in database Error: " + ex.Message);
                return newId;
            }

            DisconnectFromMySqlDatabase();
            return newId;
        }

        /// <summary>
        /// Counts rows whose summary, first name, last name and phone all equal the request's
        /// values. In SQL, = NULL is never true, so a request with any of these four set to null is
        /// never found. The method also returns false after an error, which CreateNewPrayerRequest
        /// treats the same as "not found".
        /// </summary>
        public bool DoesPrayerRequestExist(PrayerRequest prayerRequest)
        {
            bool exists = false;
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return exists;

            try
            {
                string text = "SELECT COUNT(*) FROM prayer_requests WHERE summarized_prayer_request = @summarizedPrayerRequest AND submitter_firstname = @firstName AND submitter_lastname = @lastName AND phone = @phone;";

                MySqlCommand mySqlCommand = new MySqlCommand(text, MelronorConnection);
                mySqlCommand.Parameters.AddWithValue("@summarizedPrayerRequest", prayerRequest.SummarizedPrayerRequest);
                mySqlCommand.Parameters.AddWithValue("@firstName", prayerRequest.FirstName);
                mySqlCommand.Parameters.AddWithValue("@lastName", prayerRequest.LastName);
                mySqlCommand.Parameters.AddWithValue("@phone", prayerRequest.Phone);

                // COUNT(*) always returns one row, so the scalar is never null here.
                int count = Convert.ToInt32(mySqlCommand.ExecuteScalar());

                if (count > 0)
                {
                    exists = true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Does prayer request exist in database Error", ex);
                OwnedDialog.ShowMessage("Does prayer request exist in database Error: " + ex.Message);
                return exists;
            }

            DisconnectFromMySqlDatabase();
            return exists;
        }
    }
}
