/*
 * Stores and reads visitor records in MySQL, maps VbsEventDraft objects to and from command
 * parameters and reader rows, and creates and reads the tables behind visitor welcome messages and
 * follow-up work. Each public method first makes sure its tables exist through CreateVisitorsTable
 * or EnsureVisitorWelcomeSchema. Both of those open and close the connection themselves, so
 * callers run them before opening the shared MelronorConnection for their own statement and close
 * it again afterward. The visitor methods log failures and show them in a dialog, then return an
 * empty or partial list, null or false. The schema and welcome methods only log, and
 * ListVisitorPeople logs and rethrows.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Fills the event parameters for an insert or update whose SQL uses these names. Text
        /// values pass through Cut, so they arrive trimmed and no longer than the stated length.
        /// When the fee is off, both amounts are sent as 0 whatever the draft holds. Ids of zero or
        /// below are sent as SQL NULL rather than as 0.
        /// </summary>
        private static void BindEvent(MySqlCommand command, VbsEventDraft draft)
        {
            command.Parameters.AddWithValue("@kind", Cut(draft.Kind, 20));
            command.Parameters.AddWithValue("@name", Cut(draft.Name, 150));
            command.Parameters.AddWithValue("@start", draft.StartDate.Date);
            command.Parameters.AddWithValue("@end", draft.EndDate.Date);
            command.Parameters.AddWithValue("@dailyStart", draft.DailyStart);
            command.Parameters.AddWithValue("@dailyEnd", draft.DailyEnd);
            command.Parameters.AddWithValue("@location", Cut(draft.Location, 200));
            // Sent as 1 or 0 rather than as a bool, matching how ReadEvent reads the flag back
            // with GetInt32 and treats any non-zero value as true.
            command.Parameters.AddWithValue("@feeOn", draft.FeeEnabled != false ? 1 : 0);
            command.Parameters.AddWithValue("@fee", draft.FeeEnabled ? draft.FeeCents : 0);
            command.Parameters.AddWithValue("@max", draft.FeeEnabled ? draft.FamilyMaxCents : 0);
            // The cast to object lets both branches of the conditional share a type, so a missing
            // link is stored as NULL instead of as the number 0.
            command.Parameters.AddWithValue("@copied", draft.CopiedFromId > 0 ? (object)draft.CopiedFromId : DBNull.Value);
            command.Parameters.AddWithValue("@church", draft.ChurchEventId > 0 ? (object)draft.ChurchEventId : DBNull.Value);
        }

        /// <summary>
        /// Maps a row by column position, so the SELECT that produced the reader must list its
        /// columns in exactly this order: id, kind, name, start, end, daily start, daily end,
        /// location, fee flag, fee, family max, copied-from id and church event id.
        /// </summary>
        private static VbsEventDraft ReadEvent(MySqlDataReader reader)
        {
            return new VbsEventDraft
            {
                EventId = reader.GetInt32(0),
                Kind = reader.GetString(1),
                Name = reader.GetString(2),
                StartDate = reader.GetDateTime(3),
                EndDate = reader.GetDateTime(4),
                DailyStart = reader.GetTimeSpan(5),
                DailyEnd = reader.GetTimeSpan(6),
                Location = reader.GetString(7),
                FeeEnabled = reader.GetInt32(8) != 0,
                FeeCents = reader.GetInt32(9),
                FamilyMaxCents = reader.GetInt32(10),
                CopiedFromId = reader.GetInt32(11),
                ChurchEventId = reader.GetInt32(12)
            };
        }

        /// <summary>
        /// Turns null into an empty string, trims the value, then keeps at most max characters. For
        /// example, "  Summer Camp  " with max 5 is trimmed to "Summer Camp" and comes back as
        /// "Summe". A value already within the limit is returned trimmed but otherwise unchanged.
        /// </summary>
        private static string Cut(string value, int max)
        {
            string trimmed = (value ?? string.Empty).Trim();
            return trimmed.Length <= max ? trimmed : trimmed.Substring(0, max);
        }

        /// <summary>
        /// Inserts a new visitor row. The auto-increment id is not read back, so visitor.ID is left
        /// as it was. If the connection cannot be opened, the method returns without any message.
        /// </summary>
        public void CreateVisitor(Visitor visitor)
        {
            // Runs before this method connects because CreateVisitorsTable ends by calling
            // DisconnectFromMySqlDatabase, which would otherwise close the connection opened
            // below.
            CreateVisitorsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO visitors (person_id, please_contact, attendance_date, last_attendance_date, first_attendance_date, number_visits, comments, how_heard)
                    VALUES (@personId, @pleaseContact, @attendanceDate, @lastAttendanceDate, @firstAttendanceDate, @numberOfVisits, @comments, @howHeard);", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", visitor.PersonId);
                    command.Parameters.AddWithValue("@pleaseContact", visitor.PleaseContact);
                    command.Parameters.AddWithValue("@attendanceDate", visitor.AttendanceDate);
                    command.Parameters.AddWithValue("@lastAttendanceDate", visitor.LastAttendanceDate);
                    command.Parameters.AddWithValue("@firstAttendanceDate", visitor.FirstAttendanceDate);
                    command.Parameters.AddWithValue("@numberOfVisits", visitor.NumberOfVisits);
                    // Null comments and how-heard text are stored as empty strings, so readers see
                    // the same value whether the field was never set or was cleared.
                    command.Parameters.AddWithValue("@comments", visitor.Comments ?? string.Empty);
                    command.Parameters.AddWithValue("@howHeard", visitor.HowHeard ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Create Visitor Error", ex);
                OwnedDialog.ShowMessage("Create Visitor Error: " + ex.Message);
            }

            // Reached on both success and failure, because the catch block does not rethrow.
            DisconnectFromMySqlDatabase();

        }

        /// <summary>
        /// Overwrites every stored field of the row whose id equals visitor.ID. An ID that matches
        /// no row changes nothing and raises no error.
        /// </summary>
        public void UpdateVisitor(Visitor visitor)
        {
            CreateVisitorsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE visitors
                    SET person_id = @personId,
                        please_contact = @pleaseContact,
                        attendance_date = @attendanceDate,
                        last_attendance_date = @lastAttendanceDate,
                        first_attendance_date = @firstAttendanceDate,
                        number_visits = @numberOfVisits,
                        comments = @comments,
                        how_heard = @howHeard
                    WHERE id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", visitor.PersonId);
                    command.Parameters.AddWithValue("@pleaseContact", visitor.PleaseContact);
                    command.Parameters.AddWithValue("@attendanceDate", visitor.AttendanceDate);
                    command.Parameters.AddWithValue("@lastAttendanceDate", visitor.LastAttendanceDate);
                    command.Parameters.AddWithValue("@firstAttendanceDate", visitor.FirstAttendanceDate);
                    command.Parameters.AddWithValue("@numberOfVisits", visitor.NumberOfVisits);
                    command.Parameters.AddWithValue("@comments", visitor.Comments ?? string.Empty);
                    command.Parameters.AddWithValue("@howHeard", visitor.HowHeard ?? string.Empty);
                    command.Parameters.AddWithValue("@id", visitor.ID);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update Visitor Error", ex);
                OwnedDialog.ShowMessage("Update Visitor Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();


        }

        /// <summary>
        /// Returns every visitor row. If the read fails partway, the rows read before the error are
        /// still returned after the message is shown.
        /// </summary>
        public List<Visitor> GetAllVisitors()
        {
            CreateVisitorsTable();
            var visitors = new List<Visitor>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return visitors;
            try
            {
                // SELECT * works here because ReadVisitorFromQuery finds each column by name
                // rather than by position.
                string sqlQuery = "SELECT * FROM visitors;";
                using (MySqlCommand command = new MySqlCommand(sqlQuery, MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        visitors.Add(ReadVisitorFromQuery(reader));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Get All Visitors Error", ex);
                OwnedDialog.ShowMessage("Get All Visitors Error: " + ex.Message);
            }
            DisconnectFromMySqlDatabase();
            return visitors;
        }

        /// <summary>
        /// Pairs each visitor's person_id with the matching people row. Unlike the other visitor
        /// methods, a failure is logged and then rethrown to the caller, and the finally block
        /// still closes the connection first.
        /// </summary>
        public List<VisitorPersonLink> ListVisitorPeople()
        {
            CreateVisitorsTable();
            List<VisitorPersonLink> links = new List<VisitorPersonLink>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return links;
            try
            {
                // The LEFT JOIN keeps visitors with no matching people row. For those rows the
                // joined columns come back NULL, and the loop below turns them into a blank
                // Person.
                string query = @"
SELECT v.person_id AS VisitorPersonId,
       p.PersonId AS LinkedPersonId,
       p.FamilyId,
       p.FirstName,
       p.LastName,
       p.CellPhone,
       p.Email,
       p.Comments
FROM visitors v
LEFT JOIN people p ON p.PersonId = v.person_id";

                using (MySqlCommand command = new MySqlCommand(query, MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns are read by their aliases, and NULL becomes 0. For example, a
                        // visitor with person_id 12 and no people row yields VisitorPersonId 12
                        // and LinkedPersonId 0.
                        int visitorPersonId = reader.IsDBNull(reader.GetOrdinal("VisitorPersonId")) ? 0 : reader.GetInt32(reader.GetOrdinal("VisitorPersonId"));
                        int linkedPersonId = reader.IsDBNull(reader.GetOrdinal("LinkedPersonId")) ? 0 : reader.GetInt32(reader.GetOrdinal("LinkedPersonId"));

                        PeopleDatabase.Person person = new PeopleDatabase.Person();
                        // A Person is filled only when the join found a row. Otherwise the
                        // default-constructed Person is attached, so every link has a non-null
                        // Person.
                        if (linkedPersonId > 0)
                        {
                            person.PersonId = linkedPersonId;
                            person.FamilyId = reader.IsDBNull(reader.GetOrdinal("FamilyId")) ? 0 : reader.GetInt32(reader.GetOrdinal("FamilyId"));
                            person.FirstName = ReadJoinedString(reader, "FirstName");
                            person.LastName = ReadJoinedString(reader, "LastName");
                            person.CellPhone = ReadJoinedString(reader, "CellPhone");
                            person.Email = ReadJoinedString(reader, "Email");
                            person.Comments = ReadJoinedString(reader, "Comments");
                        }

                        links.Add(new VisitorPersonLink { VisitorPersonId = visitorPersonId, Person = person });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Get All Visitors Error", ex);
                throw;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return links;
        }

        /// <summary>
        /// Reads a column that may be NULL because of the LEFT JOIN, returning an empty string in
        /// that case.
        /// </summary>
        private static string ReadJoinedString(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        /// <summary>
        /// Finds a visitor through the linked person's name. The INNER JOIN skips visitors with no
        /// people row.
        /// </summary>
        public Visitor? FindVisitorByName(string firstName, string lastName)
        {
            CreateVisitorsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return null;
            Visitor? visitor = null;
            try
            {
                // Both sides are trimmed and lowered, so " ann " matches "Ann". When several
                // people share the name, ORDER BY and LIMIT 1 pick the one with the lowest
                // PersonId. The columns are listed by name and include how_heard, which
                // ReadVisitorFromQuery reads by name.
                string query = @"
SELECT v.id, v.person_id, v.please_contact, v.attendance_date, v.last_attendance_date,
       v.first_attendance_date, v.number_visits, v.comments, v.how_heard
FROM visitors v
INNER JOIN people p ON p.PersonId = v.person_id
WHERE LOWER(TRIM(p.FirstName)) = LOWER(TRIM(@FirstName))
  AND LOWER(TRIM(p.LastName)) = LOWER(TRIM(@LastName))
ORDER BY p.PersonId
LIMIT 1";
                using (MySqlCommand command = new MySqlCommand(query, MelronorConnection))
                {
                    // Null names are sent as empty strings. An empty name then matches only people
                    // whose trimmed name is also empty.
                    command.Parameters.AddWithValue("@FirstName", firstName ?? string.Empty);
                    command.Parameters.AddWithValue("@LastName", lastName ?? string.Empty);
                    using (MySqlDataReader dataReader = command.ExecuteReader())
                    {
                        if (dataReader.Read())
                            visitor = ReadVisitorFromQuery(dataReader);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Find Visitor Error", ex);
                OwnedDialog.ShowMessage("Find Visitor Error: " + ex.Message);
            }
            DisconnectFromMySqlDatabase();
            return visitor;
        }

        /// <summary>
        /// Returns null for ids of zero or below before creating tables or connecting. Otherwise it
        /// returns the first visitor row for that person, or null when there is none or the query
        /// fails.
        /// </summary>
        public Visitor? FindVisitorByPersonId(int personId)
        {
            if (personId <= 0)
                return null;
            CreateVisitorsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return null;
            Visitor? visitor = null;
            try
            {
                string query = "SELECT * FROM visitors WHERE person_id = @personId LIMIT 1;";
                using (MySqlCommand command = new MySqlCommand(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", personId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                            visitor = ReadVisitorFromQuery(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Find Visitor Error", ex);
                OwnedDialog.ShowMessage("Find Visitor Error: " + ex.Message);
            }
            DisconnectFromMySqlDatabase();
            return visitor;
        }

        /// <summary>
        /// Builds a Visitor from the current row by column name, so it works with SELECT * and with
        /// the explicit column list in FindVisitorByName. NULL flags become false, NULL counts
        /// become 0 and NULL text becomes empty. NULL dates become today's date at midnight, so a
        /// missing date cannot be told apart from a visit recorded today.
        /// </summary>
        private static Visitor ReadVisitorFromQuery(MySqlDataReader reader)
        {
            // id and person_id are read without a NULL check; the visitors table declares them as
            // the primary key and NOT NULL.
            int idOrd = reader.GetOrdinal("id");
            int personIdOrd = reader.GetOrdinal("person_id");
            int pleaseOrd = reader.GetOrdinal("please_contact");
            int attendOrd = reader.GetOrdinal("attendance_date");
            int lastOrd = reader.GetOrdinal("last_attendance_date");
            int firstOrd = reader.GetOrdinal("first_attendance_date");
            int visitsOrd = reader.GetOrdinal("number_visits");
            int commentsOrd = reader.GetOrdinal("comments");
            return new Visitor
            {
                ID = reader.GetInt32(idOrd),
                PersonId = reader.GetInt32(personIdOrd),
                PleaseContact = !reader.IsDBNull(pleaseOrd) && reader.GetBoolean(pleaseOrd),
                AttendanceDate = reader.IsDBNull(attendOrd) ? DateTime.Now.Date : reader.GetDateTime(attendOrd),
                FirstAttendanceDate = reader.IsDBNull(firstOrd) ? DateTime.Now.Date : reader.GetDateTime(firstOrd),
                LastAttendanceDate = reader.IsDBNull(lastOrd) ? DateTime.Now.Date : reader.GetDateTime(lastOrd),
                NumberOfVisits = reader.IsDBNull(visitsOrd) ? 0 : reader.GetInt32(visitsOrd),
                Comments = reader.IsDBNull(commentsOrd) ? string.Empty : reader.GetString(commentsOrd),
                HowHeard = ReadOptionalString(reader, "how_heard")
            };
        }

        /// <summary>
        /// Returns an empty string either when the column value is NULL or when the result has no
        /// column of that name. In the second case GetOrdinal throws IndexOutOfRangeException,
        /// which is caught here.
        /// </summary>
        private static string ReadOptionalString(MySqlDataReader reader, string column)
        {
            try
            {
                int ord = reader.GetOrdinal(column);
                return reader.IsDBNull(ord) ? string.Empty : reader.GetString(ord);
            }
            catch (IndexOutOfRangeException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true whenever the DELETE runs without an exception, including when no row had
        /// that id. It returns false when the connection cannot be opened or the statement fails.
        /// </summary>
        public bool DeleteVisitor(int visitorID)
        {
            bool result = false;
            CreateVisitorsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;
            try
            {
                string deleteQuery = "DELETE FROM visitors WHERE id = @visitorID;";
                using (MySqlCommand command = new MySqlCommand(deleteQuery, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@visitorID", visitorID);
                    command.ExecuteNonQuery();
                }
                result = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Delete Visitor Error", ex);
                OwnedDialog.ShowMessage("Delete Visitor Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();
            return result;
        }
        /// <summary>
        /// Creates the visitors table when it is missing and adds how_heard to tables created
        /// without it. The families and people tables are ensured first because the foreign key on
        /// person_id references people(PersonId). Errors are only logged, so callers go on to their
        /// own statement either way.
        /// </summary>
        public void CreateVisitorsTable()
        {
            FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
            PeopleDatabase.Instance.CreatePeopleTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;
            try
            {
                // ON DELETE CASCADE removes a person's visitor rows when that person is deleted
                // from people. how_heard is not part of this definition; the TryAddColumn call
                // below supplies it.
                string sqlCommand = @"
                    CREATE TABLE IF NOT EXISTS visitors (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL,
                        please_contact BOOL DEFAULT FALSE,
                        attendance_date DATETIME,
                        last_attendance_date DATETIME,
                        first_attendance_date DATETIME,
                        number_visits INT DEFAULT 0,
                        comments TEXT,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                using (MySqlCommand command = new MySqlCommand(sqlCommand, MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // Runs on every call so that existing tables get the column too. New tables get it
                // here as well, since the CREATE statement leaves it out.
                TryAddColumn(MelronorConnection, "visitors", "how_heard", "VARCHAR(100) NULL");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Create visitors table in database Error", ex);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Creates the welcome, consent, enrollment, send-log and follow-up tables, adds columns to
        /// tables made before those columns existed, seeds the single settings row and then calls
        /// SeedWelcomeSteps on the still-open connection. Every statement after the first connect
        /// shares one try block. Apart from the nullable person_id change, which has its own try, a
        /// failure stops the remaining statements, is logged, and the finally block still
        /// disconnects.
        /// </summary>
        public void EnsureVisitorWelcomeSchema()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;
            try
            {
                // The CREATE already includes repeat_followup. The TryAddColumn after it covers
                // settings tables created before that column was part of the definition.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_welcome_settings (id INT NOT NULL PRIMARY KEY,email_enabled TINYINT(1) NOT NULL DEFAULT 1,sms_enabled TINYINT(1) NOT NULL DEFAULT 1,channel_mode VARCHAR(32) NOT NULL DEFAULT 'Both',service_times VARCHAR(255) NULL,staff_name VARCHAR(120) NULL,postal_address VARCHAR(500) NULL,unsubscribe_note VARCHAR(500) NULL,repeat_followup TINYINT(1) NOT NULL DEFAULT 1) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));
                TryAddColumn(MelronorConnection, "visitor_welcome_settings", "repeat_followup",
                    "TINYINT(1) NOT NULL DEFAULT 1");

                // The key on (channel, step_number) allows one stored row per channel and step.
                // ReadVisitorWelcomeSteps relies on that when it keys rows as channel:number.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_welcome_steps (channel VARCHAR(16) NOT NULL,step_number INT NOT NULL,enabled TINYINT(1) NOT NULL DEFAULT 1,delay_days INT NOT NULL DEFAULT 0,delay_hours INT NOT NULL DEFAULT 0,anchor VARCHAR(16) NOT NULL DEFAULT 'Visit',send_hour INT NULL,send_minute INT NULL,subject TEXT NULL,body TEXT NULL,template_version INT NOT NULL DEFAULT 1,is_custom TINYINT(1) NOT NULL DEFAULT 0,PRIMARY KEY (channel, step_number)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_consent (person_id INT NOT NULL,channel VARCHAR(16) NOT NULL,opted_in TINYINT(1) NOT NULL DEFAULT 0,consented_at DATETIME NULL,consent_source VARCHAR(32) NULL,revoked_at DATETIME NULL,PRIMARY KEY (person_id, channel)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // The unique key on (channel, contact_key) allows one enrollment per contact on
                // each channel. next_step starts at 1 and fail_count at 0.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_welcome_enrollments (enrollment_id INT AUTO_INCREMENT PRIMARY KEY,person_id INT NOT NULL,channel VARCHAR(16) NOT NULL,contact_key VARCHAR(255) NOT NULL,status VARCHAR(32) NOT NULL,stop_reason VARCHAR(64) NULL,next_step INT NOT NULL DEFAULT 1,next_send_at DATETIME NULL,visit_at DATETIME NULL,enrolled_at DATETIME NOT NULL,last_sent_at DATETIME NULL,source VARCHAR(32) NULL,fail_count INT NOT NULL DEFAULT 0,UNIQUE KEY uq_welcome_contact (channel, contact_key)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_welcome_sends (send_id INT AUTO_INCREMENT PRIMARY KEY,enrollment_id INT NOT NULL,person_id INT NOT NULL,channel VARCHAR(16) NOT NULL,step_number INT NOT NULL,template_version INT NOT NULL,rendered_subject TEXT NULL,rendered_body TEXT NULL,recipient VARCHAR(255) NULL,status VARCHAR(32) NOT NULL,sent_at DATETIME NOT NULL,provider_id VARCHAR(128) NULL,detail VARCHAR(500) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // The unique key on person_id allows at most one follow-up row per person. The
                // columns added below extend older tables with the same fields.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_followup (followup_id INT AUTO_INCREMENT PRIMARY KEY,person_id INT NOT NULL,status VARCHAR(32) NOT NULL,assigned_user_id INT NULL,assigned_name VARCHAR(120) NULL,snooze_until DATETIME NULL,call_done_at DATETIME NULL,call_done_by VARCHAR(120) NULL,call_note VARCHAR(500) NULL,created_at DATETIME NOT NULL,notified_at DATETIME NULL,source VARCHAR(32) NULL,UNIQUE KEY uq_followup_person (person_id)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));
                TryAddColumn(MelronorConnection, "visitor_followup", "source", "VARCHAR(32) NULL");
                TryAddColumn(MelronorConnection, "visitor_followup", "snooze_kind", "VARCHAR(16) NULL");
                TryAddColumn(MelronorConnection, "visitor_followup", "done_channel", "VARCHAR(16) NULL");

                TryAddColumn(MelronorConnection, "visitor_followup", "display_name", "VARCHAR(200) NULL");
                TryAddColumn(MelronorConnection, "visitor_followup", "place_line", "VARCHAR(300) NULL");
                TryAddColumn(MelronorConnection, "visitor_followup", "contact_phone", "VARCHAR(40) NULL");
                TryAddColumn(MelronorConnection, "visitor_followup", "canvass_stop_id", "INT NULL");
                // Makes person_id nullable so a follow-up row can exist without a person. This
                // runs in its own try so that a failure is logged as a warning and the remaining
                // tables are still created.
                try
                {
                    using (MySqlCommand loosen = new MySqlCommand(
                        "ALTER TABLE visitor_followup MODIFY person_id INT NULL", MelronorConnection))
                        loosen.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("A canvass follow-up can stay off the member directory. person_id was left as it is.", ex);
                }
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_followup_history (history_id INT AUTO_INCREMENT PRIMARY KEY,followup_id INT NOT NULL,person_id INT NOT NULL,channel VARCHAR(16) NOT NULL,kind VARCHAR(16) NOT NULL,note VARCHAR(500) NULL,actor VARCHAR(120) NULL,happened_at DATETIME NOT NULL,KEY idx_followup_history (followup_id, happened_at)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS visitor_followup_recipients (recipient_id INT AUTO_INCREMENT PRIMARY KEY,display_name VARCHAR(120) NOT NULL,email VARCHAR(255) NOT NULL,is_pastor TINYINT(1) NOT NULL DEFAULT 0) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // Inserts settings row 1 only when it is missing, so repeated calls never
                // duplicate it or overwrite saved values. SaveVisitorWelcomeSettings updates only
                // id 1 and relies on this row existing.
                using (MySqlCommand seed = new MySqlCommand(
                    "INSERT INTO visitor_welcome_settings (id, email_enabled, sms_enabled, channel_mode) SELECT 1, 1, 1, 'Both' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM visitor_welcome_settings WHERE id = 1)", MelronorConnection))
                    seed.ExecuteNonQuery();

                SeedWelcomeSteps();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Visitor welcome tables were not created.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the saved settings from row 1. When the connection fails, the row is missing or
        /// the read throws, it returns a new VisitorWelcomeSettings with whatever defaults that
        /// type sets. The schema is ensured before this method connects because
        /// EnsureVisitorWelcomeSchema disconnects in its finally block.
        /// </summary>
        public VisitorWelcomeSettings ReadVisitorWelcomeSettings()
        {
            VisitorWelcomeSettings settings = new VisitorWelcomeSettings();
            EnsureVisitorWelcomeSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return settings;
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT * FROM visitor_welcome_settings WHERE id = 1", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // The default passed to ReadBool is true, matching the column defaults of
                        // 1 in the CREATE statement.
                        settings.EmailEnabled = ReadBool(reader, "email_enabled", true);
                        settings.SmsEnabled = ReadBool(reader, "sms_enabled", true);
                        settings.ChannelMode = ReadString(reader, "channel_mode");
                        // An empty channel mode is treated as "Both", the same fallback the column
                        // default and SaveVisitorWelcomeSettings use.
                        if (settings.ChannelMode.Length == 0)
                            settings.ChannelMode = "Both";
                        settings.ServiceTimes = ReadString(reader, "service_times");
                        settings.StaffName = ReadString(reader, "staff_name");
                        settings.PostalAddress = ReadString(reader, "postal_address");
                        settings.UnsubscribeNote = ReadString(reader, "unsubscribe_note");
                        settings.RepeatFollowUp = ReadBool(reader, "repeat_followup", true);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Visitor welcome settings could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return settings;
        }

        /// <summary>
        /// Writes the settings into row 1. A null argument is replaced by a new default settings
        /// object, so calling with null resets the stored values to those defaults. Failures are
        /// logged but not shown or returned.
        /// </summary>
        public void SaveVisitorWelcomeSettings(VisitorWelcomeSettings settings)
        {
            if (settings == null)
                settings = new VisitorWelcomeSettings();
            EnsureVisitorWelcomeSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE visitor_welcome_settings SET email_enabled=@email, sms_enabled=@sms, channel_mode=@mode, service_times=@times, staff_name=@staff, postal_address=@postal, unsubscribe_note=@note, repeat_followup=@repeat WHERE id = 1", MelronorConnection))
                {
                    // Booleans are stored as 1 or 0 to match the TINYINT(1) columns.
                    command.Parameters.AddWithValue("@email", settings.EmailEnabled != false ? 1 : 0);
                    command.Parameters.AddWithValue("@sms", settings.SmsEnabled != false ? 1 : 0);
                    // A blank mode is stored as "Both". Any other value is trimmed but not checked
                    // against a list, so whatever text is given is saved.
                    command.Parameters.AddWithValue("@mode", string.IsNullOrWhiteSpace(settings.ChannelMode) ? "Both" : settings.ChannelMode.Trim());
                    command.Parameters.AddWithValue("@times", settings.ServiceTimes ?? string.Empty);
                    command.Parameters.AddWithValue("@staff", settings.StaffName ?? string.Empty);
                    command.Parameters.AddWithValue("@postal", settings.PostalAddress ?? string.Empty);
                    command.Parameters.AddWithValue("@note", settings.UnsubscribeNote ?? string.Empty);
                    command.Parameters.AddWithValue("@repeat", settings.RepeatFollowUp != false ? 1 : 0);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Visitor welcome settings could not be saved.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Eight steps in order. A saved custom message comes back as the person wrote it; a saved default is
        /// overwritten with the current text, so the editor always shows what will actually be sent.</summary>
        public List<VisitorWelcomeTemplate> ReadVisitorWelcomeSteps(string languageCode)
        {
            // Keys are "channel:number" compared without regard to case, so "Email:1" and
            // "email:1" land on the same entry and a later row replaces an earlier one. If the
            // connection fails, the dictionary stays empty and every step below falls back to
            // built-in text.
            Dictionary<string, VisitorWelcomeTemplate> saved = new Dictionary<string, VisitorWelcomeTemplate>(StringComparer.OrdinalIgnoreCase);
            EnsureVisitorWelcomeSchema();
            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    using (MySqlCommand command = new MySqlCommand("SELECT * FROM visitor_welcome_steps", MelronorConnection))
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            VisitorWelcomeTemplate row = ReadStep(reader);
                            saved[row.Channel + ":" + row.StepNumber.ToString()] = row;
                        }
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Visitor welcome steps could not be read.", ex);
                }
                finally
                {
                    DisconnectFromMySqlDatabase();
                }
            }

            // Always produces email steps 1 to 4 followed by sms steps 1 to 4. Saved rows for any
            // other channel or step number are left out.
            List<VisitorWelcomeTemplate> result = new List<VisitorWelcomeTemplate>();
            foreach (string channel in new string[] { "email", "sms" })
            {
                for (int number = 1; number <= 4; number++)
                {
                    VisitorWelcomeTemplate step;
                    if (!saved.TryGetValue(channel + ":" + number.ToString(), out step))
                    {
                        // A step with no saved row is built from scratch for the requested
                        // language by BuiltInStep.
                        step = BuiltInStep(channel, number, languageCode);
                    }
                    else if (!step.IsCustom)
                    {
                        // Only the subject and body are refreshed; the saved row's other fields,
                        // such as delays, are kept. For example, a saved non-custom sms step 2
                        // keeps its own settings but gets the text from TextFor("sms", 2,
                        // languageCode).
                        VisitorWelcomeDefaultText fresh = VisitorWelcomeCopy.TextFor(channel, number, languageCode);
                        step.Subject = fresh.Subject;
                        step.Body = fresh.Body;
                    }
                    result.Add(step);
                }
            }
            return result;
        }
    }
}
