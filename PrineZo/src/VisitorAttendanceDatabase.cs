/*
 * Records visitor check-ins in a MySQL table and reads them back per visitor or per calendar day.
 * The record and read methods each first call CreateVisitorAttendanceTable, which connects,
 * creates the table if absent and disconnects. Only then do they open the connection they use
 * themselves. RecordVisitorAttendance writes the attendance row and, optionally, the visitor's
 * running visit count in people inside one transaction. The read methods map rows into
 * VisitorAttendance values, and GetVisitorsForDate also builds a partial person record from the
 * joined people row.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public class VisitorAttendanceDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Failures are logged and swallowed, and a failed connection just returns, so callers
        /// proceed regardless.
        /// </summary>
        public void CreateVisitorAttendanceTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // visitor_person_id must match an existing people.PersonId, and deleting that
                // person cascades to their attendance rows. The attendance_date default applies
                // only to inserts that omit the column, which RecordVisitorAttendance never does.
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS visitor_attendance (
                        attendance_id INT AUTO_INCREMENT PRIMARY KEY,
                        visitor_person_id INT NOT NULL,
                        attendance_date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        please_contact BOOLEAN DEFAULT FALSE,
                        comments TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        FOREIGN KEY (visitor_person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";
                using (MySqlCommand cmd = new MySqlCommand(createTableQuery, MelronorConnection))
                {
                    TryEnsureTable(cmd);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating visitor_attendance table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// One visitor_attendance row: AttendanceDate is the visit time supplied by the caller,
        /// while CreatedAt is set by the database when the row is written.
        /// </summary>
        public struct VisitorAttendance
        {
            public int AttendanceId { get; set; }
            public int VisitorPersonId { get; set; }
            public DateTime AttendanceDate { get; set; }
            public bool PleaseContact { get; set; }
            public string Comments { get; set; }
            public DateTime CreatedAt { get; set; }
        }

        /// <summary>
        /// Inserts the attendance and, when incrementVisitCount is true, adds one to the visitor's
        /// NumberOfVisits and sets LastAttendanceDate, then commits. Returns the new attendance_id,
        /// or -1 if the connection cannot be opened or the insert throws before the id is read.
        /// </summary>
        public int RecordVisitorAttendance(VisitorAttendance attendance, bool incrementVisitCount = true)
        {
            CreateVisitorAttendanceTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            int newAttendanceId = -1;
            try
            {
                // If either command throws, the transaction is disposed without Commit and rolled
                // back, so the attendance row and the visit-count change are kept together or not
                // at all.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    // 1. Insert into visitor_attendance
                    string insertQuery = @"
                        INSERT INTO visitor_attendance (
                            visitor_person_id, attendance_date, please_contact, comments, created_at
                        ) VALUES (
                            @personId, @date, @contact, @comments, CURRENT_TIMESTAMP
                        );";
                    using (MySqlCommand cmd = new MySqlCommand(insertQuery, MelronorConnection, transaction))
                    {
                        cmd.Parameters.AddWithValue("@personId", attendance.VisitorPersonId);
                        cmd.Parameters.AddWithValue("@date", attendance.AttendanceDate);
                        cmd.Parameters.AddWithValue("@contact", attendance.PleaseContact);
                        cmd.Parameters.AddWithValue("@comments", attendance.Comments ?? (object)DBNull.Value);
                        cmd.ExecuteNonQuery();
                        newAttendanceId = (int)cmd.LastInsertedId;
                    }

                    // 2. Update people table
                    if (incrementVisitCount)
                    {
                        // COALESCE turns a NULL count into 0 before adding, so a visitor with
                        // NumberOfVisits NULL ends with 1 and one with 4 ends with 5.
                        // LastAttendanceDate takes the attendance's own date, not the current
                        // time, so a back-dated entry stores that earlier date.
                        string updateQuery = @"
                            UPDATE people 
                            SET NumberOfVisits = COALESCE(NumberOfVisits, 0) + 1,
                                LastAttendanceDate = @date
                            WHERE PersonId = @personId;";
                        using (MySqlCommand cmd = new MySqlCommand(updateQuery, MelronorConnection, transaction))
                        {
                            cmd.Parameters.AddWithValue("@personId", attendance.VisitorPersonId);
                            cmd.Parameters.AddWithValue("@date", attendance.AttendanceDate);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // Nothing is persisted before this point; with incrementVisitCount false only
                    // the insert is committed.
                    transaction.Commit();
                }

                PrineZoMain.Instance.PromptForResponse("Visitor Recorded", "Visitor attendance recorded successfully.", "Continue");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error recording visitor attendance", ex);
                OwnedDialog.ShowMessage("Error recording visitor attendance: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return newAttendanceId;
        }

        /// <summary>
        /// Returns up to limit attendances for one visitor, newest attendance_date first; with the
        /// default of 10, an eleventh and older visit is left out. A failed connection gives an
        /// empty list, and rows read before an exception are kept.
        /// </summary>
        public List<VisitorAttendance> GetAttendanceHistoryForVisitor(int personId, int limit = 10)
        {
            var results = new List<VisitorAttendance>();

            CreateVisitorAttendanceTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return results;

            try
            {
                string query = @"
                    SELECT * FROM visitor_attendance
                    WHERE visitor_person_id = @personId
                    ORDER BY attendance_date DESC
                    LIMIT @limit;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    // LIMIT is bound as a parameter, so limit reaches MySQL as a value; 0 returns
                    // no rows.
                    cmd.Parameters.AddWithValue("@limit", limit);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var attendance = new VisitorAttendance
                            {
                                AttendanceId = reader.GetInt32("attendance_id"),
                                VisitorPersonId = reader.GetInt32("visitor_person_id"),
                                AttendanceDate = reader.GetDateTime("attendance_date"),
                                PleaseContact = reader.GetBoolean("please_contact"),
                                Comments = reader.IsDBNull(reader.GetOrdinal("comments")) ? null : reader.GetString("comments"),
                                CreatedAt = reader.GetDateTime("created_at")
                            };
                            results.Add(attendance);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving visitor attendance history", ex);
                OwnedDialog.ShowMessage("Error retrieving visitor attendance history: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return results;
        }

        /// <summary>
        /// Lists each attendance on the calendar day of date, newest time first, paired with the
        /// visitor's name and portrait. The INNER JOIN drops attendance rows without a matching
        /// people row.
        /// </summary>
        public List<(PeopleDatabase.Person Person, VisitorAttendance Attendance)> GetVisitorsForDate(DateTime date)
        {
            var results = new List<(PeopleDatabase.Person, VisitorAttendance)>();

            CreateVisitorAttendanceTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return results;

            try
            {
                string query = @"
                    SELECT va.*, p.*
                    FROM visitor_attendance va
                    INNER JOIN people p ON va.visitor_person_id = p.PersonId
                    WHERE DATE(va.attendance_date) = DATE(@date)
                    ORDER BY va.attendance_date DESC;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    // The time part is stripped here and DATE() strips it from each stored value,
                    // so any time on a day matches that whole day. For example, attendances at
                    // 09:15 and 17:40 both match a date of 12:00 on the same day.
                    cmd.Parameters.AddWithValue("@date", date.Date);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var attendance = new VisitorAttendance
                            {
                                AttendanceId = reader.GetInt32("attendance_id"),
                                VisitorPersonId = reader.GetInt32("visitor_person_id"),
                                AttendanceDate = reader.GetDateTime("attendance_date"),
                                PleaseContact = reader.GetBoolean("please_contact"),
                                Comments = reader.IsDBNull(reader.GetOrdinal("comments")) ? null : reader.GetString("comments"),
                                CreatedAt = reader.GetDateTime("created_at")
                            };

                            // Only the id, names and portrait come from the joined columns; other
                            // Person members keep their default values. Portrait may be NULL, so
                            // it is checked before casting the raw value to a byte array.
                            var person = new PeopleDatabase.Person
                            {
                                PersonId = reader.GetInt32("PersonId"),
                                FirstName = reader.GetString("FirstName"),
                                LastName = reader.GetString("LastName"),
                                Portrait = reader.IsDBNull(reader.GetOrdinal("Portrait")) ? null : (byte[])reader["Portrait"]
                            };

                            results.Add((person, attendance));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving visitors for date", ex);
                OwnedDialog.ShowMessage("Error retrieving visitors for date: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return results;
        }
    }
}
